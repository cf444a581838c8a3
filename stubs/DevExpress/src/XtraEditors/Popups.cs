// Stands in for the DevExpress.XtraEditors popup editors and DevExpress.XtraEditors.Popup forms (DevExpress WinForms):
// PopupBaseEdit, PopupContainerEdit/Control, ComboBoxEdit, ImageComboBoxEdit, DateEdit and FlyoutPanel, whose popups are
// borderless Windows Forms forms holding a ListBox, a MonthCalendar or the user's control.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils.Win;

namespace DevExpress.XtraEditors
{
    /// <summary>A button editor that opens a popup form below itself.</summary>
    public class PopupBaseEdit : ButtonEdit
    {
        PopupBaseForm popupForm;
        bool popupOpen;

        public override string EditorTypeName => "PopupBaseEdit";
        public new RepositoryItemPopupBase Properties => (RepositoryItemPopupBase)base.Properties;
        public PopupBaseForm PopupForm => popupForm;
        public override bool IsPopupOpen => popupOpen;
        public event CancelEventHandler QueryPopUp { add => Properties.QueryPopUp += value; remove => Properties.QueryPopUp -= value; }
        public event EventHandler Popup { add => Properties.Popup += value; remove => Properties.Popup -= value; }
        public event CloseUpEventHandler CloseUp { add => Properties.CloseUp += value; remove => Properties.CloseUp -= value; }
        public event ClosedEventHandler Closed { add => Properties.Closed += value; remove => Properties.Closed -= value; }
        public event CancelEventHandler QueryCloseUp { add => Properties.QueryCloseUp += value; remove => Properties.QueryCloseUp -= value; }

        protected virtual PopupBaseForm CreatePopupForm() => null;

        public virtual void ShowPopup()
        {
            if (popupOpen || (Properties.ReadOnly && Properties.AllowDropDownWhenReadOnly != DefaultBoolean.True)) return;
            if (!Properties.RaiseQueryPopUp(this)) return;
            Properties.RaiseBeforePopup(this);
            if (popupForm == null || popupForm.IsDisposed) popupForm = CreatePopupForm();
            if (popupForm == null) return;
            popupOpen = true;
            popupForm.ShowPopupForm();
            Properties.RaisePopup(this);
            OnPopupShown();
        }

        public void ClosePopup() => ClosePopup(PopupCloseMode.Normal);
        public void CancelPopup() => ClosePopup(PopupCloseMode.Cancel);

        /// <summary>Closes the popup; unless cancelled, its ResultValue (after CloseUp) becomes the EditValue.</summary>
        protected virtual void ClosePopup(PopupCloseMode closeMode)
        {
            if (!popupOpen || popupForm == null || !popupForm.Visible) return; // not open before its form shows (a close from OnBeforeShowPopup)
            if (closeMode != PopupCloseMode.Cancel && !Properties.RaiseQueryCloseUp(this)) return;
            popupOpen = false;
            object value = popupForm.ResultValue;
            popupForm.HidePopupForm();
            var e = new CloseUpEventArgs(value, closeMode != PopupCloseMode.Cancel, closeMode);
            Properties.RaiseCloseUp(this, e);
            if (e.AcceptValue) { EditValue = e.Value; IsModified = true; }
            OnPopupClosed(closeMode);
            Properties.RaiseClosed(this, new ClosedEventArgs(closeMode));
            if (!IsDisposed) Focus();
        }
        internal void ClosePopupInternal(PopupCloseMode mode) => ClosePopup(mode);

        protected virtual void OnPopupShown() { }
        protected virtual void OnPopupClosed(PopupCloseMode closeMode) { }

        protected override void OnClickButton(EditorButtonObjectInfoArgs buttonInfo)
        {
            base.OnClickButton(buttonInfo);
            var k = buttonInfo.Button.Kind;
            if (buttonInfo.Button.IsDefaultButton || k == ButtonPredefines.Combo || k == ButtonPredefines.DropDown || k == ButtonPredefines.Down || buttonInfo.Button.Index == 0 && k == ButtonPredefines.Ellipsis)
            {
                if (popupOpen) ClosePopup(PopupCloseMode.ButtonClick); else ShowPopup();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled) return;
            if (e.KeyCode == Keys.F4 || e.Alt && e.KeyCode == Keys.Down) { if (popupOpen) ClosePopup(); else ShowPopup(); e.Handled = true; }
            else if (popupOpen && e.KeyCode == Keys.Escape) { CancelPopup(); e.Handled = true; }
            else if (popupOpen && e.KeyCode == Keys.Enter) { ClosePopup(); e.Handled = true; }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left && !TextBoxVisible2 && Properties.ShowDropDown == ShowDropDown.SingleClick && !popupOpen) ShowPopup();
        }
        bool TextBoxVisible2 => TextBoxVisible && Properties.TextEditStyle == TextEditStyles.Standard;

        protected override void Dispose(bool disposing) { if (disposing) popupForm?.Dispose(); base.Dispose(disposing); }
    }

    /// <summary>The panel a PopupContainerEdit shows as its popup.</summary>
    public class PopupContainerControl : Panel, ISupportInitialize
    {
        public PopupContainerControl() { BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle; Visible = false; }
        public PopupContainerEdit OwnerEdit { get; internal set; }
        public void BeginInit() { }
        public void EndInit() { }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class PopupContainerEdit : PopupBaseEdit
    {
        public override string EditorTypeName => "PopupContainerEdit";
        public new RepositoryItemPopupContainerEdit Properties => (RepositoryItemPopupContainerEdit)base.Properties;
        public event QueryResultValueEventHandler QueryResultValue { add => Properties.QueryResultValue += value; remove => Properties.QueryResultValue -= value; }
        public event QueryDisplayTextEventHandler QueryDisplayText { add => Properties.QueryDisplayText += value; remove => Properties.QueryDisplayText -= value; }
        protected override PopupBaseForm CreatePopupForm() => Properties.PopupControl == null ? null : new PopupContainerForm(this);
    }

    /// <summary>A drop-down list editor.</summary>
    public class ComboBoxEdit : PopupBaseEdit
    {
        public override string EditorTypeName => "ComboBoxEdit";
        public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)base.Properties;
        public event EventHandler SelectedIndexChanged { add => Properties.SelectedIndexChanged += value; remove => Properties.SelectedIndexChanged -= value; }
        public event EventHandler SelectedValueChanged { add => Properties.SelectedValueChanged += value; remove => Properties.SelectedValueChanged -= value; }
        public event ListBoxDrawItemEventHandler DrawItem { add => Properties.DrawItem += value; remove => Properties.DrawItem -= value; }

        public virtual int SelectedIndex
        {
            get => IndexOfValue(EditValue);
            set => EditValue = value >= 0 && value < Properties.Items.Count ? ValueOf(Properties.Items[value]) : null;
        }
        public virtual object SelectedItem
        {
            get { int i = SelectedIndex; return i >= 0 ? Properties.Items[i] : EditValue; }
            set => EditValue = ValueOf(value);
        }
        internal virtual object ValueOf(object item) => item;
        internal virtual int IndexOfValue(object value) => Properties.Items.IndexOf(value);
        // Typed text that leaves the selected entry as it was (none) is no selection change.
        protected override void OnEditValueChanged() { base.OnEditValueChanged(); if (IndexOfValue(OldEditValue) != SelectedIndex) Properties.RaiseSelectedIndexChanged(this); }
        protected override PopupBaseForm CreatePopupForm() => new PopupListBoxForm(this);
        public new PopupListBoxForm PopupForm => base.PopupForm as PopupListBoxForm;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || IsPopupOpen || Properties.ReadOnly) return;
            if (e.KeyCode == Keys.Down && SelectedIndex < Properties.Items.Count - 1) { SelectedIndex++; e.Handled = true; }
            else if (e.KeyCode == Keys.Up && SelectedIndex > 0) { SelectedIndex--; e.Handled = true; }
        }
    }

    public class ImageComboBoxEdit : ComboBoxEdit
    {
        public override string EditorTypeName => "ImageComboBoxEdit";
        public new RepositoryItemImageComboBox Properties => (RepositoryItemImageComboBox)base.Properties;
        public new ImageComboBoxItem SelectedItem { get => base.SelectedItem as ImageComboBoxItem; set => base.SelectedItem = value; }
        internal override object ValueOf(object item) => item is ImageComboBoxItem i ? i.Value : item;
        internal override int IndexOfValue(object value) { var it = Properties.Items.GetItem(value); return it == null ? -1 : Properties.Items.IndexOf(it); }
    }

    /// <summary>A date editor with a calendar popup.</summary>
    public class DateEdit : PopupBaseEdit
    {
        public override string EditorTypeName => "DateEdit";
        public new RepositoryItemDateEdit Properties => (RepositoryItemDateEdit)base.Properties;
        public DateTime DateTime { get => EditValue is DateTime d ? d : DateTime.MinValue; set => EditValue = value; }
        public event EventHandler DateTimeChanged { add => Properties.EditValueChanged += value; remove => Properties.EditValueChanged -= value; }
        protected override PopupBaseForm CreatePopupForm() => new PopupDateEditForm(this);
        protected override void ParseEditorValue()
        {
            if (DateTime.TryParse(MaskBox.Text, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime d)) EditValue = d;
            else if (MaskBox.Text.Length == 0) EditValue = null;
        }
    }

    /// <summary>A panel shown as a popup beside its owner control.</summary>
    public class FlyoutPanel : Panel
    {
        Form host;
        public FlyoutPanel() { Visible = false; BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle; }
        public Control OwnerControl { get; set; }
        public FlyoutPanelOptions Options { get; } = new FlyoutPanelOptions();
        public bool IsPopupOpen => host != null && host.Visible;
        public event EventHandler Shown;
        public event EventHandler Hidden;
        public bool ShowPopup() { ShowPopupCore(); return true; }
        public bool ShowPopup(bool immediate) => ShowPopup();
        public bool HidePopup() { HidePopupCore(); return true; }
        public bool HidePopup(bool immediate) => HidePopup();
        void ShowPopupCore()
        {
            if (IsPopupOpen) return;
            host = new Form { FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Size = Size };
            var owner = OwnerControl ?? Parent;
            Point p = Options.Location;
            if (owner != null)
            {
                var scr = owner.PointToScreen(Point.Empty);
                switch (Options.AnchorType)
                {
                    case PopupToolWindowAnchor.Bottom: p = new Point(scr.X, scr.Y + owner.Height - Height); break;
                    case PopupToolWindowAnchor.Right: p = new Point(scr.X + owner.Width - Width, scr.Y); break;
                    case PopupToolWindowAnchor.Manual: p = owner.PointToScreen(Options.Location); break;
                    case PopupToolWindowAnchor.Center: p = new Point(scr.X + (owner.Width - Width) / 2, scr.Y + (owner.Height - Height) / 2); break;
                    default: p = scr; break;
                }
            }
            host.Location = p;
            Parent?.Controls.Remove(this);
            Dock = DockStyle.Fill;
            Visible = true;
            host.Controls.Add(this);
            if (Options.CloseOnOuterClick) host.Deactivate += (s, e) => HidePopupCore();
            host.Show(owner?.FindForm());
            Shown?.Invoke(this, EventArgs.Empty);
        }
        void HidePopupCore()
        {
            if (host == null) return;
            var h = host; host = null;
            h.Controls.Remove(this);
            Visible = false;
            h.Hide(); h.Dispose();
            Hidden?.Invoke(this, EventArgs.Empty);
        }
    }

    public class FlyoutPanelOptions
    {
        public Point Location { get; set; }
        public bool CloseOnOuterClick { get; set; }
        public PopupToolWindowAnchor AnchorType { get; set; }
    }
}

namespace DevExpress.Utils.Win
{
    public enum PopupToolWindowAnchor { Top, Bottom, Left, Right, Center, TopLeft, TopRight, BottomLeft, BottomRight, Manual }
    /// <summary>While SuppressClosePopupForm is set, a popup form stays open when it loses the focus.</summary>
    public static class PopupHelper { public static bool SuppressClosePopupForm { get; set; } }
}

namespace DevExpress.XtraEditors.Popup
{
    /// <summary>The popup window of a popup editor: opens below the editor, closes on an outside click.</summary>
    public class PopupBaseForm : Form
    {
        bool closing;
        public PopupBaseForm(PopupBaseEdit ownerEdit)
        {
            OwnerEdit = ownerEdit;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
            ControlBox = false;
            Text = "";
        }
        public PopupBaseEdit OwnerEdit { get; }
        public RepositoryItemPopupBase Properties => OwnerEdit?.Properties;
        public virtual object ResultValue => OwnerEdit?.EditValue;
        public DevExpress.Utils.Drawing.SizeGripPosition SizeGripPosition { get; set; }

        protected virtual void OnBeforeShowPopup() { }
        protected virtual Size CalcFormSizeCore()
        {
            var p = Properties;
            var size = p != null && !p.PopupFormSize.IsEmpty ? p.PopupFormSize : new Size(Math.Max(OwnerEdit?.Width ?? 150, 150), 200);
            if (p != null && !p.PopupFormMinSize.IsEmpty) size = new Size(Math.Max(size.Width, p.PopupFormMinSize.Width), Math.Max(size.Height, p.PopupFormMinSize.Height));
            return size;
        }
        public Size CalcFormSize() => CalcFormSizeCore();
        /// <summary>The form size that gives the content the given size.</summary>
        protected Size CalcFormSize(Size contentSize) => new Size(contentSize.Width + Padding.Horizontal, contentSize.Height + Padding.Vertical);

        public virtual void ShowPopupForm()
        {
            OnBeforeShowPopup();
            Size = CalcFormSizeCore();
            if (OwnerEdit != null && OwnerEdit.IsHandleCreated)
            {
                var scr = OwnerEdit.PointToScreen(new Point(0, OwnerEdit.Height));
                var area = Screen.FromControl(OwnerEdit).WorkingArea;
                if (scr.Y + Height > area.Bottom) scr.Y = Math.Max(area.Top, scr.Y - OwnerEdit.Height - Height);
                if (scr.X + Width > area.Right) scr.X = Math.Max(area.Left, area.Right - Width);
                Location = scr;
            }
            closing = false;
            var owner = OwnerEdit?.FindForm();
            if (owner != null && owner != this) { if (Owner != owner) Owner = owner; }
            Show();
            Activate();
        }

        public virtual void HidePopupForm() { closing = true; Hide(); }
        public virtual void ClosePopup(PopupCloseMode closeMode) => OwnerEdit?.ClosePopupInternal(closeMode);
        public void ClosePopup() => ClosePopup(PopupCloseMode.Normal);
        public void CancelPopup() => ClosePopup(PopupCloseMode.Cancel);

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            OnOuterClick();
        }
        void OnOuterClick()
        {
            if (!closing && Visible && !DevExpress.Utils.Win.PopupHelper.SuppressClosePopupForm && (Properties == null || Properties.CloseOnOuterMouseClick)) BeginInvoke((Action)(() => { if (Visible) ClosePopup(PopupCloseMode.Normal); }));
        }

        // Without a window manager (Xvfb) no window gets activated, so no Deactivate comes: a mouse
        // press in another window of the program closes the popup as well (not on the editor, whose
        // button toggles it, nor in a drop-down menu or a modal dialog opened over the editor's form).
        OuterClickFilter outerClick;
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible) Application.AddMessageFilter(outerClick ?? (outerClick = new OuterClickFilter(this)));
            else if (outerClick != null) Application.RemoveMessageFilter(outerClick);
        }
        sealed class OuterClickFilter : IMessageFilter
        {
            readonly PopupBaseForm popup;
            public OuterClickFilter(PopupBaseForm popup) { this.popup = popup; }
            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg != 0x201 && m.Msg != 0x204 && m.Msg != 0x207 && m.Msg != 0xA1) return false; // button down, client or caption
                var c = Control.FromChildHandle(m.HWnd);
                var f = c?.FindForm();
                var edit = popup.OwnerEdit;
                if (c == null || f == null || f == popup || edit != null && (c == edit || edit.Contains(c)) || f.Modal && f != edit?.FindForm()) return false;
                popup.OnOuterClick();
                return false;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled) return;
            if (e.KeyCode == Keys.Escape) { ClosePopup(PopupCloseMode.Cancel); e.Handled = true; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }
    }

    public class SizeGripObjectInfoArgs : DevExpress.Utils.Drawing.ObjectInfoArgs
    {
        public DevExpress.Utils.Drawing.SizeGripPosition GripPosition { get; set; }
    }

    /// <summary>Where the parts of a sizeable popup lie.</summary>
    public class SimplePopupBaseSizeableFormViewInfo
    {
        readonly PopupBaseSizeableForm form;
        internal SimplePopupBaseSizeableFormViewInfo(PopupBaseSizeableForm form) { this.form = form; }
        public Rectangle Bounds => form.ClientRectangle;
        public Rectangle SizeBarRect => new Rectangle(0, form.ClientSize.Height - 12, form.ClientSize.Width, 12);
        public Rectangle SizeGripRect => new Rectangle(form.ClientSize.Width - 12, form.ClientSize.Height - 12, 12, 12);
        public Rectangle CloseButtonRect => form.Properties != null && form.Properties.ShowPopupCloseButton ? new Rectangle(1, form.ClientSize.Height - 12, 12, 12) : Rectangle.Empty;
        public SizeGripObjectInfoArgs GripObjectInfo => new SizeGripObjectInfoArgs { Bounds = SizeGripRect, GripPosition = form.SizeGripPosition };
        public Rectangle ContentRect => new Rectangle(1, 1, form.ClientSize.Width - 2, form.ClientSize.Height - 13);
    }

    /// <summary>A popup window with a size grip (and a close button when the item asks for one).</summary>
    public class PopupBaseSizeableForm : PopupBaseForm
    {
        public PopupBaseSizeableForm(PopupBaseEdit ownerEdit) : base(ownerEdit)
        {
            Padding = new Padding(1, 1, 1, 12);
            ResizeRedraw = true;
            ViewInfo = new SimplePopupBaseSizeableFormViewInfo(this);
        }
        public SimplePopupBaseSizeableFormViewInfo ViewInfo { get; }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (ViewInfo.CloseButtonRect.Contains(e.Location)) ClosePopup(PopupCloseMode.Cancel);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawSizeGrip(e.Graphics, BackColor, ClientSize.Width - 12, ClientSize.Height - 12, 12, 12);
            var close = ViewInfo.CloseButtonRect;
            if (!close.IsEmpty) { e.Graphics.DrawLine(SystemPens.ControlText, close.Left + 3, close.Top + 3, close.Right - 3, close.Bottom - 3); e.Graphics.DrawLine(SystemPens.ControlText, close.Right - 3, close.Top + 3, close.Left + 3, close.Bottom - 3); }
        }
        protected override void WndProc(ref Message m)
        {
            const int WM_NCHITTEST = 0x84, HTBOTTOMRIGHT = 17;
            base.WndProc(ref m);
            if (m.Msg == WM_NCHITTEST)
            {
                var p = PointToClient(new Point(unchecked((short)(long)m.LParam), unchecked((short)((long)m.LParam >> 16))));
                if (p.X >= ClientSize.Width - 12 && p.Y >= ClientSize.Height - 12) m.Result = (IntPtr)HTBOTTOMRIGHT;
            }
        }
    }

    /// <summary>The popup of a PopupContainerEdit: hosts its PopupContainerControl.</summary>
    public class PopupContainerForm : PopupBaseSizeableForm
    {
        public PopupContainerForm(PopupContainerEdit ownerEdit) : base(ownerEdit) { }
        public new PopupContainerEdit OwnerEdit => (PopupContainerEdit)base.OwnerEdit;
        public new RepositoryItemPopupContainerEdit Properties => OwnerEdit?.Properties;
        public PopupContainerControl Control => Properties?.PopupControl;
        public override object ResultValue => Properties == null ? base.ResultValue : Properties.RaiseQueryResultValue(OwnerEdit, OwnerEdit.EditValue);
        protected override Size CalcFormSizeCore()
        {
            var c = Control;
            if (c == null) return base.CalcFormSizeCore();
            var s = c.Size;
            if (Properties != null && !Properties.PopupFormSize.IsEmpty) s = Properties.PopupFormSize;
            return new Size(s.Width + Padding.Horizontal, s.Height + Padding.Vertical);
        }
        public override void ShowPopupForm()
        {
            var c = Control;
            if (c != null)
            {
                c.OwnerEdit = OwnerEdit;
                c.Parent?.Controls.Remove(c);
                c.Dock = DockStyle.Fill;
                c.Visible = true;
                Controls.Add(c);
            }
            base.ShowPopupForm();
        }
        public override void HidePopupForm()
        {
            base.HidePopupForm();
            var c = Control;
            if (c != null && c.Parent == this) { Controls.Remove(c); c.Visible = false; }
        }
    }

    /// <summary>The drop-down list of a ComboBoxEdit.</summary>
    public class PopupListBoxForm : PopupBaseForm
    {
        readonly PopupListBox list = new PopupListBox { Dock = DockStyle.Fill, BorderStyle = System.Windows.Forms.BorderStyle.None };
        object result;
        public PopupListBoxForm(ComboBoxEdit ownerEdit) : base(ownerEdit)
        {
            Padding = new Padding(1);
            Controls.Add(list);
            list.Click += (s, e) => { if (list.SelectedIndex >= 0) { result = Edit.ValueOf(list.SelectedItem); ClosePopup(PopupCloseMode.Normal); } };
            list.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter && list.SelectedIndex >= 0) { result = Edit.ValueOf(list.SelectedItem); ClosePopup(PopupCloseMode.Normal); } };
            list.Format += (s, e) => e.Value = Edit.Properties.GetItemText(e.ListItem);
            if (ownerEdit.Properties.HasDrawItem)
                list.DrawItem += (s, e) => Edit.Properties.RaiseDropDownCustomDrawItem(e);
        }
        ComboBoxEdit Edit => (ComboBoxEdit)OwnerEdit;
        public PopupListBox ListBox => list;
        public override object ResultValue => result;
        protected override void OnBeforeShowPopup()
        {
            base.OnBeforeShowPopup();
            list.Items.Clear();
            foreach (var i in Edit.Properties.Items) list.Items.Add(i);
            list.SelectedIndex = Edit.SelectedIndex < list.Items.Count ? Edit.SelectedIndex : -1;
            result = OwnerEdit.EditValue;
        }
        protected override Size CalcFormSizeCore()
        {
            int rows = Math.Max(1, Math.Min(Edit.Properties.DropDownRows, Math.Max(1, Edit.Properties.Items.Count)));
            int h = (Edit.Properties.DropDownItemHeight > 0 ? Edit.Properties.DropDownItemHeight : list.ItemHeight) * rows + 4;
            if (Edit.Properties.DropDownItemHeight > 0) list.ItemHeight = Edit.Properties.DropDownItemHeight;
            return new Size(Math.Max(OwnerEdit.Width, 60), h);
        }
    }

    /// <summary>The calendar popup of a DateEdit.</summary>
    public class PopupDateEditForm : PopupBaseForm
    {
        readonly MonthCalendar calendar = new MonthCalendar { MaxSelectionCount = 1, Dock = DockStyle.Fill };
        object result;
        public PopupDateEditForm(DateEdit ownerEdit) : base(ownerEdit)
        {
            Controls.Add(calendar);
            calendar.DateSelected += (s, e) =>
            {
                var old = OwnerEdit.EditValue is DateTime d ? d : DateTime.MinValue;
                result = e.Start.Date + old.TimeOfDay;
                ClosePopup(PopupCloseMode.Normal);
            };
        }
        public override object ResultValue => result;
        protected override void OnBeforeShowPopup()
        {
            result = OwnerEdit.EditValue;
            if (OwnerEdit.EditValue is DateTime d && d >= calendar.MinDate && d <= calendar.MaxDate) calendar.SetDate(d);
        }
        protected override Size CalcFormSizeCore() => calendar.SingleMonthSize + new Size(2, 2);
    }

    public class PopupListBox : ListBoxControl { }
}
