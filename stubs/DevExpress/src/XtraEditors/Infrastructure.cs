// Stands in for DevExpress.XtraEditors.Registrator, .ViewInfo, .Drawing and DevExpress.Accessibility (DevExpress WinForms):
// the editor registry (editor/repository-item pairs by name), view infos and painters that draw an editor's value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Registrator
{
    public enum EditImageIndexes { TextEdit, ButtonEdit, ComboBoxEdit, CheckEdit, DateEdit, SpinEdit, MemoEdit, PopupContainerEdit, ImageComboBoxEdit, CalcEdit, ColorEdit, HyperLinkEdit, RadioGroup, LookUpEdit, PictureEdit, ImageEdit, MRUEdit, TimeEdit, TrackBar, ProgressBar, MarqueeProgressBar }

    [AttributeUsage(AttributeTargets.Class)]
    public class UserRepositoryItemAttribute : Attribute
    {
        public UserRepositoryItemAttribute(string registerMethodName) { RegisterMethodName = registerMethodName; }
        public string RegisterMethodName { get; }
    }

    public class EditorClassInfo
    {
        public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, BaseEditPainter painter, bool designTimeVisible)
        { Name = name; EditorType = editorType; PropertiesType = propertiesType; ViewInfoType = viewInfoType; Painter = painter; DesignTimeVisible = designTimeVisible; }
        public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, BaseEditPainter painter, bool designTimeVisible, EditImageIndexes imageIndex)
            : this(name, editorType, propertiesType, viewInfoType, painter, designTimeVisible) { ImageIndex = imageIndex; }
        public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, BaseEditPainter painter, bool designTimeVisible, EditImageIndexes imageIndex, Type accessibleType)
            : this(name, editorType, propertiesType, viewInfoType, painter, designTimeVisible, imageIndex) { AccessibleType = accessibleType; }
        public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, BaseEditPainter painter, bool designTimeVisible, Image image, Type accessibleType)
            : this(name, editorType, propertiesType, viewInfoType, painter, designTimeVisible) { Image = image; AccessibleType = accessibleType; }
        public string Name { get; }
        public Type EditorType { get; }
        public Type PropertiesType { get; }
        public Type ViewInfoType { get; }
        public BaseEditPainter Painter { get; }
        public bool DesignTimeVisible { get; }
        public EditImageIndexes ImageIndex { get; }
        public Image Image { get; }
        public Type AccessibleType { get; }
        public BaseEdit CreateEditor() => EditorType != null ? (BaseEdit)Activator.CreateInstance(EditorType) : new TextEdit();
        public BaseEditViewInfo CreateViewInfo(RepositoryItem item) =>
            ViewInfoType != null ? (BaseEditViewInfo)Activator.CreateInstance(ViewInfoType, item) : new BaseEditViewInfo(item);
    }

    public class EditorClassInfoCollection : List<EditorClassInfo>
    {
        public EditorClassInfo this[string name] => Find(i => i.Name == name);
        public new void Add(EditorClassInfo info) { RemoveAll(i => i.Name == info.Name); base.Add(info); }
        public bool Contains(string name) => this[name] != null;
    }

    /// <summary>The editors known by name: the standard ones, and those registered by the program.</summary>
    public class EditorRegistrationInfo
    {
        static EditorRegistrationInfo def;
        public static EditorRegistrationInfo Default
        {
            get
            {
                if (def != null) return def;
                def = new EditorRegistrationInfo();
                var e = def.Editors;
                e.Add(new EditorClassInfo("TextEdit", typeof(TextEdit), typeof(RepositoryItemTextEdit), typeof(TextEditViewInfo), new TextEditPainter(), true));
                e.Add(new EditorClassInfo("ButtonEdit", typeof(ButtonEdit), typeof(RepositoryItemButtonEdit), typeof(ButtonEditViewInfo), new ButtonEditPainter(), true));
                e.Add(new EditorClassInfo("PopupBaseEdit", typeof(PopupBaseEdit), typeof(RepositoryItemPopupBase), typeof(PopupBaseEditViewInfo), new ButtonEditPainter(), false));
                e.Add(new EditorClassInfo("PopupContainerEdit", typeof(PopupContainerEdit), typeof(RepositoryItemPopupContainerEdit), typeof(PopupBaseEditViewInfo), new ButtonEditPainter(), true));
                e.Add(new EditorClassInfo("ComboBoxEdit", typeof(ComboBoxEdit), typeof(RepositoryItemComboBox), typeof(ComboBoxViewInfo), new ButtonEditPainter(), true));
                e.Add(new EditorClassInfo("ImageComboBoxEdit", typeof(ImageComboBoxEdit), typeof(RepositoryItemImageComboBox), typeof(ComboBoxViewInfo), new ButtonEditPainter(), true));
                e.Add(new EditorClassInfo("CheckEdit", typeof(CheckEdit), typeof(RepositoryItemCheckEdit), typeof(CheckEditViewInfo), new CheckEditPainter(), true));
                e.Add(new EditorClassInfo("SpinEdit", typeof(SpinEdit), typeof(RepositoryItemSpinEdit), typeof(ButtonEditViewInfo), new ButtonEditPainter(), true));
                e.Add(new EditorClassInfo("DateEdit", typeof(DateEdit), typeof(RepositoryItemDateEdit), typeof(PopupBaseEditViewInfo), new ButtonEditPainter(), true));
                e.Add(new EditorClassInfo("RadioGroup", typeof(RadioGroup), typeof(RepositoryItemRadioGroup), typeof(BaseEditViewInfo), new BaseEditPainter(), true));
                e.Add(new EditorClassInfo("HyperLinkEdit", typeof(HyperLinkEdit), typeof(RepositoryItemHyperLinkEdit), typeof(ButtonEditViewInfo), new ButtonEditPainter(), true));
                e.Add(new EditorClassInfo("MemoEdit", typeof(MemoEdit), typeof(RepositoryItemMemoEdit), typeof(TextEditViewInfo), new TextEditPainter(), true));
                return def;
            }
        }
        public EditorClassInfoCollection Editors { get; } = new EditorClassInfoCollection();
    }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    /// <summary>What an editor draws: value, display text, bounds and appearance.</summary>
    public class BaseEditViewInfo
    {
        public BaseEditViewInfo(RepositoryItem item) { Item = item; }
        public RepositoryItem Item { get; }
        public BaseEdit OwnerEdit => Item?.OwnerEdit;
        public virtual object EditValue { get; set; }
        public virtual string DisplayText { get => displayText ?? Item?.GetDisplayText(EditValue) ?? Convert.ToString(EditValue); set => displayText = value; }
        string displayText;
        public Rectangle Bounds { get; set; }
        public Rectangle ClientRect { get => clientRect.IsEmpty ? Bounds : clientRect; set => clientRect = value; }
        Rectangle clientRect;
        public Rectangle ContentRect => ClientRect;
        public AppearanceObject Appearance { get; set; } = new AppearanceObject();
        public AppearanceObject PaintAppearance => Appearance;
        public ObjectState State { get; set; }
        public bool Focused { get; set; }
        public object Tag { get; set; }
        public BaseEditPainter Painter => Registrator.EditorRegistrationInfo.Default.Editors[Item?.EditorTypeName ?? ""]?.Painter ?? new BaseEditPainter();
        public virtual void CalcViewInfo(Graphics g) { }
        public void CalcViewInfo() => CalcViewInfo((Graphics)null);
        public virtual void CalcViewInfo(Graphics g, MouseButtons buttons, Point mousePosition, Rectangle bounds) { Bounds = bounds; }
        public virtual void UpdateBoundValues(object lastValue) { }
    }

    public class TextEditViewInfo : BaseEditViewInfo
    {
        public TextEditViewInfo(RepositoryItem item) : base(item) { }
        public Image ContextImage { get; set; }
        public ContextImageAlignment ContextImageAlignment { get; set; }
    }

    public class ButtonEditViewInfo : TextEditViewInfo
    {
        public ButtonEditViewInfo(RepositoryItem item) : base(item) { }
        protected virtual bool IsDrawButtons => true;
        internal bool DrawButtons => IsDrawButtons;
        public Rectangle ButtonBounds { get; set; }
    }

    public class PopupBaseEditViewInfo : ButtonEditViewInfo { public PopupBaseEditViewInfo(RepositoryItem item) : base(item) { } }
    public class ComboBoxViewInfo : PopupBaseEditViewInfo { public ComboBoxViewInfo(RepositoryItem item) : base(item) { } }

    public class CheckEditViewInfo : BaseEditViewInfo
    {
        public CheckEditViewInfo(RepositoryItem item) : base(item) { checkInfo = new CheckObjectInfoArgs(Appearance); }
        public new RepositoryItemCheckEdit Item => (RepositoryItemCheckEdit)base.Item;
        readonly CheckObjectInfoArgs checkInfo;
        /// <summary>Calculated like the editor's: the glyph rectangle follows the bounds before any paint (centred by default in a grid cell).</summary>
        public CheckObjectInfoArgs CheckInfo
        {
            get { if (!Bounds.IsEmpty) checkInfo.GlyphRect = CheckObjectPainter.CalcGlyph(Bounds, Item?.GlyphAlignment == HorzAlignment.Default && OwnerEdit?.InGrid == true ? HorzAlignment.Center : Item?.GlyphAlignment ?? HorzAlignment.Center); return checkInfo; }
        }
        public CheckState CheckState => Item?.GetCheckState(EditValue) ?? CheckState.Unchecked;
    }

    public class BaseListBoxViewInfo
    {
        public class ItemInfo
        {
            public int Index { get; set; }
            public object Item { get; set; }
            public string Text { get; set; }
            public Rectangle Bounds { get; set; }
            public DrawItemState State { get; set; }
        }
        public BaseListBoxViewInfo(ListBoxControl owner)
        {
            Owner = owner;
            if (owner == null || owner.Items.Count == 0) return;
            for (int i = Math.Max(0, owner.TopIndex); i < owner.Items.Count; i++)
            {
                var r = owner.GetItemRectangle(i);
                if (r.Top > owner.ClientSize.Height) break;
                VisibleItems.Add(new ItemInfo { Index = i, Item = owner.Items[i], Text = owner.GetItemText(owner.Items[i]), Bounds = r, State = owner.SelectedIndex == i ? DrawItemState.Selected : DrawItemState.None });
            }
        }
        public List<ItemInfo> VisibleItems { get; } = new List<ItemInfo>();
        public ItemInfo GetItemInfoByPoint(Point pt) => VisibleItems.Find(i => i.Bounds.Contains(pt));
        public ListBoxControl Owner { get; }
        public int ItemHeight => Owner?.ItemHeight ?? 16;
        public Rectangle ContentRect => Owner?.ClientRectangle ?? Rectangle.Empty;
    }
}

namespace DevExpress.XtraEditors.Drawing
{
    public class ControlGraphicsInfoArgs
    {
        public ControlGraphicsInfoArgs(BaseEditViewInfo viewInfo, GraphicsCache cache, Rectangle bounds) { ViewInfo = viewInfo; Cache = cache; Bounds = bounds; }
        public BaseEditViewInfo ViewInfo { get; }
        public GraphicsCache Cache { get; }
        public Graphics Graphics => Cache?.Graphics;
        public Rectangle Bounds { get; }
    }

    public class EditorButtonObjectInfoArgs : StyleObjectInfoArgs
    {
        public EditorButtonObjectInfoArgs(EditorButton button, AppearanceObject appearance) : base(null, Rectangle.Empty, appearance) { Button = button; }
        public EditorButtonObjectInfoArgs(GraphicsCache cache, EditorButton button, AppearanceObject appearance) : this(button, appearance) { Cache = cache; }
        public EditorButton Button { get; }
        public bool Transparent { get; set; }
    }

    /// <summary>Draws an editor's value: background and text (DrawText is the usual override).</summary>
    public class BaseEditPainter
    {
        public virtual void Draw(ControlGraphicsInfoArgs info)
        {
            if (info?.Graphics == null) return;
            DrawContent(info);
        }
        protected virtual void DrawContent(ControlGraphicsInfoArgs info) => DrawText(info);
        protected virtual void DrawText(ControlGraphicsInfoArgs info)
        {
            var a = info.ViewInfo.Appearance;
            var r = Rectangle.Inflate(info.Bounds, -2, 0);
            if (info.ViewInfo is ButtonEditViewInfo bv && bv.DrawButtons && !bv.ButtonBounds.IsEmpty) r.Width = Math.Max(0, bv.ButtonBounds.Left - r.Left);
            a.DrawString(info.Cache, info.ViewInfo.DisplayText, r);
        }
    }

    public class TextEditPainter : BaseEditPainter { }
    public class ButtonEditPainter : TextEditPainter { }

    public class CheckEditPainter : BaseEditPainter
    {
        protected override void DrawContent(ControlGraphicsInfoArgs info)
        {
            if (!(info.ViewInfo is CheckEditViewInfo cv)) { base.DrawContent(info); return; }
            cv.CheckInfo.Cache = info.Cache;
            cv.CheckInfo.Bounds = info.Bounds;
            cv.CheckInfo.CheckState = cv.CheckState;
            cv.CheckInfo.GlyphAlignment = cv.Item.GlyphAlignment;
            cv.CheckInfo.Caption = cv.Item.Caption;
            var img = cv.CheckState == CheckState.Checked ? cv.Item.ImageOptions.ImageChecked ?? cv.Item.PictureChecked : cv.CheckState == CheckState.Unchecked ? cv.Item.ImageOptions.ImageUnchecked ?? cv.Item.PictureUnchecked : cv.Item.ImageOptions.ImageGrayed ?? cv.Item.PictureGrayed;
            if (img != null) { var b = info.Bounds; info.Graphics.DrawImage(img, b.X + (b.Width - img.Width) / 2, b.Y + (b.Height - img.Height) / 2, img.Width, img.Height); return; }
            new CheckObjectPainter().DrawObject(cv.CheckInfo);
        }
    }
}

namespace DevExpress.Accessibility
{
    public class BaseAccessible { }
    public class BaseEditAccessible : BaseAccessible { public BaseEditAccessible(RepositoryItem item) { } }
    public class ButtonEditAccessible : BaseEditAccessible { public ButtonEditAccessible(RepositoryItem item) : base(item) { } }
    public class PopupEditAccessible : ButtonEditAccessible { public PopupEditAccessible(RepositoryItem item) : base(item) { } }
}
