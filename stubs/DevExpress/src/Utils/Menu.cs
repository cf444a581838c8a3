// Stands in for DevExpress.Utils.Menu (DevExpress WinForms): menu items shown through a Windows Forms ContextMenuStrip.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Menu
{
    public class DXMenuItem
    {
        public DXMenuItem() : this("") { }
        public DXMenuItem(string caption) { Caption = caption; }
        public DXMenuItem(string caption, EventHandler click) : this(caption) { if (click != null) Click += click; }
        public DXMenuItem(string caption, EventHandler click, Image image) : this(caption, click) { Image = image; }
        public DXMenuItem(string caption, EventHandler click, Image image, Image imageDisabled) : this(caption, click, image) { }

        public event EventHandler Click;
        public string Caption { get; set; }
        public Image Image { get; set; }
        public Image SvgImage { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool BeginGroup { get; set; }
        public object Tag { get; set; }
        public KeyShortcut Shortcut { get; set; } = KeyShortcut.Empty;
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public DXSubMenuItem Collection { get; internal set; }

        public void GenerateClickEvent() => OnClick();
        protected virtual void OnClick() => Click?.Invoke(this, EventArgs.Empty);

        internal virtual ToolStripItem CreateToolStripItem()
        {
            var item = new ToolStripMenuItem(Caption, Image, (s, e) => OnClick()) { Enabled = Enabled, Tag = this };
            if (Shortcut != null && Shortcut.IsExist) item.ShortcutKeyDisplayString = Shortcut.ToString();
            if (Appearance.Options.UseFont) item.Font = Appearance.Font;
            return item;
        }
    }

    public class DXMenuCheckItem : DXMenuItem
    {
        public DXMenuCheckItem() { }
        public DXMenuCheckItem(string caption) : base(caption) { }
        public DXMenuCheckItem(string caption, bool check) : base(caption) { Checked = check; }
        public DXMenuCheckItem(string caption, bool check, Image image, EventHandler checkedChanged) : base(caption, null, image) { Checked = check; if (checkedChanged != null) CheckedChanged += checkedChanged; }
        public event EventHandler CheckedChanged;
        bool check;
        public bool Checked { get => check; set { if (check == value) return; check = value; CheckedChanged?.Invoke(this, EventArgs.Empty); } }
        protected override void OnClick() { Checked = !Checked; base.OnClick(); }
        internal override ToolStripItem CreateToolStripItem()
        {
            var item = (ToolStripMenuItem)base.CreateToolStripItem();
            item.Checked = Checked;
            return item;
        }
    }

    public class DXMenuItemCollection : Collection<DXMenuItem>
    {
        readonly DXSubMenuItem owner;
        public DXMenuItemCollection(DXSubMenuItem owner) { this.owner = owner; }
        public void AddRange(IEnumerable<DXMenuItem> items) { foreach (var i in items) Add(i); }
        public DXMenuItem Find(string caption) { foreach (var i in this) if (i.Caption == caption) return i; return null; }
        protected override void InsertItem(int index, DXMenuItem item) { item.Collection = owner; base.InsertItem(index, item); }
    }

    public class DXSubMenuItem : DXMenuItem
    {
        public DXSubMenuItem() { Items = new DXMenuItemCollection(this); }
        public DXSubMenuItem(string caption) : base(caption) { Items = new DXMenuItemCollection(this); }
        public DXSubMenuItem(string caption, EventHandler click) : base(caption, click) { Items = new DXMenuItemCollection(this); }
        public DXMenuItemCollection Items { get; }
        public event EventHandler BeforePopup;

        internal override ToolStripItem CreateToolStripItem()
        {
            var item = (ToolStripMenuItem)base.CreateToolStripItem();
            FillItems(item.DropDownItems, Items);
            return item;
        }

        internal static void FillItems(ToolStripItemCollection target, IEnumerable<DXMenuItem> items)
        {
            foreach (var i in items)
            {
                if (!i.Visible) continue;
                if (i.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
                target.Add(i.CreateToolStripItem());
            }
        }

        internal void RaiseBeforePopup() => BeforePopup?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>A popup menu of DXMenuItems.</summary>
    public class DXPopupMenu : DXSubMenuItem
    {
        public DXPopupMenu() { }
        public DXPopupMenu(EventHandler beforePopup) { if (beforePopup != null) BeforePopup += beforePopup; }
        public event EventHandler CloseUp;
        public MenuViewType MenuViewType { get; set; }

        /// <summary>Shows the menu at a point of <paramref name="control"/>.</summary>
        internal bool WasShown { get; private set; }
        public void ShowPopup(Control control, Point pos)
        {
            WasShown = true;
            RaiseBeforePopup();
            var strip = new ContextMenuStrip();
            FillItems(strip.Items, Items);
            if (strip.Items.Count == 0) { strip.Dispose(); return; }
            strip.Closed += (s, e) => CloseUp?.Invoke(this, EventArgs.Empty);
            strip.Show(control, pos);
        }
    }

    public enum MenuViewType { Menu, Toolbar, RibbonMiniToolbar }
}
