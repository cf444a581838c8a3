// Stands in for the DevExpress.XtraEditors editors (DevExpress WinForms): BaseEdit, TextEdit, ButtonEdit, CheckEdit, SpinEdit,
// RadioGroup, HyperLinkEdit, MemoEdit and ListBoxControl, built on Windows Forms TextBox, Button, CheckBox, RadioButton and ListBox.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
    /// <summary>Base of the editors: an EditValue, the repository item as Properties, and the events that go to it.</summary>
    [ToolboxItem(false)]
    public class BaseEdit : Control
    {
        readonly RepositoryItem properties;
        object editValue;
        BaseEditViewInfo viewInfo;

        public BaseEdit()
        {
            properties = CreateRepositoryItem();
            properties.OwnerEdit = this;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            BackColor = SystemColors.Window;
            Size = new Size(100, 20);
        }

        protected virtual RepositoryItem CreateRepositoryItem()
        {
            var info = EditorRegistrationInfo.Default.Editors[EditorTypeName];
            if (info?.PropertiesType == null)   // not registered: the item of the nearest registered base editor
                foreach (var i in EditorRegistrationInfo.Default.Editors)
                    if (i.EditorType != null && i.EditorType.IsAssignableFrom(GetType()) && (info?.EditorType == null || info.EditorType.IsAssignableFrom(i.EditorType))) info = i;
            return info?.PropertiesType != null ? (RepositoryItem)Activator.CreateInstance(info.PropertiesType) : new RepositoryItem();
        }

        public virtual string EditorTypeName => "BaseEdit";
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RepositoryItem Properties => properties;
        public bool IsModified { get; set; }
        public string ErrorText { get; set; } = "";
        public ErrorIconAlignment ErrorIconAlignment { get; set; }
        public bool InGrid { get; internal set; }
        public virtual bool IsPopupOpen => false;
        public bool ReadOnly { get => Properties.ReadOnly; set { Properties.ReadOnly = value; OnPropertiesChanged(); } }
        public BorderStyles BorderStyle { get => Properties.BorderStyle; set => Properties.BorderStyle = value; }
        public string ToolTip { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public ToolTipController ToolTipController { get; set; }
        public bool ShowToolTips { get; set; } = true;
        public BaseEditViewInfo GetViewInfo() => ViewInfo;
        public object OldEditValue { get; private set; }
        /// <summary>The editor's Tag is its repository item's (an in-place editor gets its column item's by Assign).</summary>
        public new object Tag { get => Properties.Tag; set => Properties.Tag = value; }
        public BaseEditViewInfo ViewInfo
        {
            get
            {
                if (viewInfo == null) viewInfo = EditorRegistrationInfo.Default.Editors[EditorTypeName]?.CreateViewInfo(Properties) ?? new BaseEditViewInfo(Properties);
                viewInfo.EditValue = EditValue;
                viewInfo.Bounds = ClientRectangle;
                viewInfo.Appearance.Assign(Properties.Appearance);
                if (!viewInfo.Appearance.Options.UseForeColor) viewInfo.Appearance.ForeColor = ForeColor;
                if (!viewInfo.Appearance.Options.UseFont) viewInfo.Appearance.Font = Font;
                return viewInfo;
            }
        }

        public event EventHandler EditValueChanged { add => Properties.EditValueChanged += value; remove => Properties.EditValueChanged -= value; }
        public event ChangingEventHandler EditValueChanging { add => Properties.EditValueChanging += value; remove => Properties.EditValueChanging -= value; }
        public event CustomDisplayTextEventHandler CustomDisplayText { add => Properties.CustomDisplayText += value; remove => Properties.CustomDisplayText -= value; }
        public event ConvertEditValueEventHandler ParseEditValue { add => Properties.ParseEditValue += value; remove => Properties.ParseEditValue -= value; }
        public event ConvertEditValueEventHandler FormatEditValue { add => Properties.FormatEditValue += value; remove => Properties.FormatEditValue -= value; }
        public event InvalidValueExceptionEventHandler InvalidValue;
        public event EventHandler Modified;

        [Bindable(true)]
        public virtual object EditValue
        {
            get => editValue;
            set => SetEditValueCore(value);
        }

        /// <summary>The value change itself (typing goes here, past an overridden EditValue setter).</summary>
        internal void SetEditValueCore(object value, bool keepOldEditValue = false)
        {
            if (Equals(editValue, value)) return;
            var e = new ChangingEventArgs(editValue, value);
            if (!Properties.RaiseEditValueChanging(this, e)) { UpdateDisplayText(); return; }
            if (!keepOldEditValue) OldEditValue = editValue;
            editValue = e.NewValue;
            OnEditValueChanged();
        }
        internal void SetEditValueQuiet(object value) { editValue = value; UpdateDisplayText(); }

        protected virtual void OnEditValueChanged()
        {
            IsModified = true;
            UpdateDisplayText();
            Modified?.Invoke(this, EventArgs.Empty);
            Properties.RaiseEditValueChanged(this);
        }

        public override string Text { get => Properties.GetDisplayText(EditValue); set => EditValue = value; }
        public virtual string DisplayText => Properties.GetDisplayText(EditValue);

        protected internal virtual void UpdateDisplayText() => Invalidate();
        protected internal virtual void OnPropertiesChanged() { viewInfo = null; UpdateDisplayText(); }
        internal virtual void SelectAllOnFocus() { }
        public virtual void SelectAll() { }
        public virtual void Reset() => EditValue = null;
        public virtual bool DoValidate()
        {
            var e = new CancelEventArgs();
            Properties.RaiseValidating(this, e);
            if (e.Cancel) InvalidValue?.Invoke(this, new InvalidValueExceptionEventArgs(ErrorText, null, EditValue));
            return !e.Cancel;
        }
        public bool DoValidate(PopupCloseMode mode) => DoValidate();
        public virtual void SendKey(Message msg, KeyEventArgs e) { }
        public virtual void SendMouse(MouseEventArgs e) { }
        public Size CalcBestSize() => PreferredSize;
        public void RefreshEditValue() => UpdateDisplayText();

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            PaintValue(e.Graphics);
        }

        internal virtual void PaintValue(Graphics g)
        {
            using (var cache = new GraphicsCache(g))
            {
                var vi = ViewInfo;
                vi.Painter.Draw(new ControlGraphicsInfoArgs(vi, cache, ClientRectangle));
            }
            if (BorderStyle != BorderStyles.NoBorder && !InGrid) ControlPaint.DrawBorder(g, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }

        protected override void OnEnter(EventArgs e) { base.OnEnter(e); Properties.RaiseEnter(this); }
        protected override void OnLeave(EventArgs e) { base.OnLeave(e); Properties.RaiseLeave(this); }
        protected override void OnClick(EventArgs e) { base.OnClick(e); Properties.RaiseClick(this, e); }
        protected override void OnDoubleClick(EventArgs e) { base.OnDoubleClick(e); Properties.RaiseDoubleClick(this, e); }
        protected override void OnKeyDown(KeyEventArgs e) { base.OnKeyDown(e); Properties.RaiseKeyDown(this, e); }
        protected override void OnKeyUp(KeyEventArgs e) { base.OnKeyUp(e); Properties.RaiseKeyUp(this, e); }
        protected override void OnKeyPress(KeyPressEventArgs e) { base.OnKeyPress(e); Properties.RaiseKeyPress(this, e); }
        protected override void OnMouseDown(MouseEventArgs e) { base.OnMouseDown(e); Properties.RaiseMouseDown(this, e); }
        protected override void OnMouseWheel(MouseEventArgs e) { base.OnMouseWheel(e); Properties.RaiseMouseWheel(this, e); }
        protected override void OnMouseUp(MouseEventArgs e) { base.OnMouseUp(e); Properties.RaiseMouseUp(this, e); }
        protected override void OnValidating(CancelEventArgs e) { base.OnValidating(e); if (!e.Cancel) e.Cancel = !DoValidate(); }

        /// <summary>Hands child controls' keys and mouse clicks to the editor's own events.</summary>
        internal void ForwardEvents(Control child)
        {
            child.KeyDown += (s, e) => OnKeyDown(e);
            child.KeyUp += (s, e) => OnKeyUp(e);
            child.KeyPress += (s, e) => OnKeyPress(e);
            child.MouseDown += (s, e) => OnMouseDown(e);
            child.MouseUp += (s, e) => OnMouseUp(e);
            child.Click += (s, e) => OnClick(e);
            child.DoubleClick += (s, e) => OnDoubleClick(e);
            child.MouseMove += (s, e) => OnMouseMove(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && properties.OwnerEdit == this) properties.OwnerEdit = null;
            base.Dispose(disposing);
        }
    }

    /// <summary>The text box an editor types into.</summary>
    public class TextBoxMaskBox : TextBox
    {
        public TextBoxMaskBox() { BorderStyle = System.Windows.Forms.BorderStyle.None; }
        public TextBoxMaskBox(TextEdit owner) : this() { OwnerEdit = owner; }
        public TextEdit OwnerEdit { get; internal set; }
        public object EditValue { get => OwnerEdit?.EditValue; set { if (OwnerEdit != null) OwnerEdit.EditValue = value; } }
        public event EventHandler ValueChanged;
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); ValueChanged?.Invoke(this, e); }
    }

    /// <summary>A one-line text editor (TextBox inside).</summary>
    public class TextEdit : BaseEdit
    {
        TextBoxMaskBox maskBox;
        bool updating, selectionSet, typed;

        public TextEdit()
        {
            maskBox = CreateMaskBoxInstance();
            maskBox.OwnerEdit = this;
            maskBox.Dock = DockStyle.Fill;
            maskBox.ValueChanged += (s, e) => { if (!updating) OnMaskBox_ValueChanged(s, e); };
            maskBox.Enter += (s, e) => { if (!InGrid && !selectionSet && Properties is RepositoryItemTextEdit) maskBox.SelectAll(); };
            ForwardEvents(maskBox);
            maskBox.LostFocus += (s, e) => OnLostFocus(e); // the editor loses the focus with its text box
            Controls.Add(maskBox);
            Padding = new Padding(2, 3, 2, 1);
            ApplyProperties();
        }

        public override string EditorTypeName => "TextEdit";
        public new RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)base.Properties;
        public TextBoxMaskBox MaskBox => maskBox;
        protected virtual TextBoxMaskBox CreateMaskBoxInstance() => new TextBoxMaskBox();
        public int SelectionStart { get => maskBox.SelectionStart; set { selectionSet = true; maskBox.SelectionStart = value; } }
        public int SelectionLength { get => maskBox.SelectionLength; set { selectionSet = true; maskBox.SelectionLength = value; } }
        public string SelectedText { get => maskBox.SelectedText; set => maskBox.SelectedText = value; }
        public override string Text { get => maskBox.Text; set { maskBox.Text = value ?? ""; } }
        public bool CanUndo => maskBox.CanUndo;
        public void Undo() => maskBox.Undo();
        public void Copy() => maskBox.Copy();
        public void Paste() => maskBox.Paste();
        public void Cut() => maskBox.Cut();
        public void DeselectAll() => maskBox.DeselectAll();
        public override void SelectAll() => maskBox.SelectAll();
        public void Select(int start, int length) { selectionSet = true; maskBox.Select(start, length); }
        public void ScrollToCaret() => maskBox.ScrollToCaret();
        internal override void SelectAllOnFocus() { maskBox.Focus(); maskBox.SelectAll(); }
        public override bool Focused => base.Focused || maskBox.Focused;
        public new bool Focus() => maskBox.Visible ? maskBox.Focus() : base.Focus();
        internal bool TextBoxVisible => maskBox.Visible;

        protected virtual void OnMaskBox_ValueChanged(object sender, EventArgs e)
        {
            // DevExpress puts the typed text into EditValue and runs ParseEditorValue only on
            // validation; an editor outside this library that overrides ParseEditorValue relies on that.
            if (GetType().GetMethod(nameof(ParseEditorValue), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).DeclaringType.Assembly != typeof(TextEdit).Assembly)
            {
                bool keepOld = typed; // OldEditValue stays the value from before the first key
                typed = updating = true;
                try { SetEditValueCore(maskBox.Text, keepOld); } finally { updating = false; }
            }
            else
                ParseEditorValue();
            IsModified = true;
            OnTextChanged(EventArgs.Empty);
        }

        /// <summary>Text typed since the last validation is parsed here, once, by the editor's ParseEditorValue.</summary>
        public override bool DoValidate()
        {
            if (typed) { typed = false; ParseEditorValue(); }
            return base.DoValidate();
        }

        /// <summary>Takes the typed text into EditValue, in the value's type where the text parses.</summary>
        protected virtual void ParseEditorValue()
        {
            object v = Properties.DoParse(maskBox.Text);
            if (v is string s) v = ConvertText(s, EditValue);
            updating = true;
            try { EditValue = v; } finally { updating = false; }
        }

        internal static object ConvertText(string s, object old)
        {
            if (old == null || old is string || old == DBNull.Value) return s;
            try
            {
                if (old is DateTime) return DateTime.Parse(s, CultureInfo.CurrentCulture);
                if (old is TimeSpan) return TimeSpan.Parse(s, CultureInfo.CurrentCulture);
                if (old.GetType().IsEnum) return Enum.Parse(old.GetType(), s);
                if (old is IConvertible) return Convert.ChangeType(s, old.GetType(), CultureInfo.CurrentCulture);
            }
            catch (Exception) { }
            return s;
        }

        protected internal override void UpdateDisplayText()
        {
            if (updating) return;
            updating = true;
            try
            {
                string t = Properties.GetDisplayText(EditValue);
                if (maskBox.Text != t) maskBox.Text = t;
            }
            finally { updating = false; }
            Invalidate();
        }

        protected internal override void OnPropertiesChanged() { ApplyProperties(); base.OnPropertiesChanged(); }

        internal virtual void ApplyProperties()
        {
            var p = Properties;
            if (maskBox == null || p == null) return;
            maskBox.ReadOnly = p.ReadOnly || TextEditStyleOf() == TextEditStyles.DisableTextEditor;
            maskBox.Visible = TextEditStyleOf() != TextEditStyles.HideTextEditor;
            maskBox.MaxLength = p.MaxLength > 0 ? p.MaxLength : 32767;
            maskBox.CharacterCasing = p.CharacterCasing;
            maskBox.PasswordChar = p.PasswordChar;
            maskBox.UseSystemPasswordChar = p.UseSystemPasswordChar;
            maskBox.HideSelection = p.HideSelection;
            if (p.Appearance.Options.UseFont) maskBox.Font = p.Appearance.Font;
            if (p.Appearance.Options.UseForeColor) maskBox.ForeColor = p.Appearance.ForeColor;
            if (p.Appearance.Options.UseBackColor) { maskBox.BackColor = p.Appearance.BackColor; BackColor = p.Appearance.BackColor; }
            maskBox.TextAlign = p.Appearance.TextOptions.HAlignment == HorzAlignment.Far ? HorizontalAlignment.Right : p.Appearance.TextOptions.HAlignment == HorzAlignment.Center ? HorizontalAlignment.Center : HorizontalAlignment.Left;
        }
        internal virtual TextEditStyles TextEditStyleOf() => TextEditStyles.Standard;

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); if (maskBox.Visible) maskBox.Focus(); }
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); maskBox.Font = Font; }

        internal override void PaintValue(Graphics g)
        {
            if (!maskBox.Visible) base.PaintValue(g);
            else if (BorderStyle != BorderStyles.NoBorder && !InGrid) ControlPaint.DrawBorder(g, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() { MaskBox.Multiline = true; MaskBox.AcceptsReturn = true; MaskBox.ScrollBars = ScrollBars.Vertical; Size = new Size(100, 96); }
        public override string EditorTypeName => "MemoEdit";
        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;
        public string[] Lines { get => MaskBox.Lines; set => MaskBox.Lines = value; }
    }

    /// <summary>A text editor with buttons (Windows Forms Buttons at its side).</summary>
    public class ButtonEdit : TextEdit
    {
        readonly List<EditorButtonView> buttons = new List<EditorButtonView>();

        public ButtonEdit()
        {
            Properties.Buttons.Changed += (s, e) => BuildButtons();
            BuildButtons();
        }

        public override string EditorTypeName => "ButtonEdit";
        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;
        public event ButtonPressedEventHandler ButtonClick { add => Properties.ButtonClick += value; remove => Properties.ButtonClick -= value; }
        public event ButtonPressedEventHandler ButtonPressed { add => Properties.ButtonPressed += value; remove => Properties.ButtonPressed -= value; }

        internal override TextEditStyles TextEditStyleOf() => Properties?.TextEditStyle ?? TextEditStyles.Standard;
        protected internal override void OnPropertiesChanged() { base.OnPropertiesChanged(); BuildButtons(); }

        void BuildButtons()
        {
            if (Properties == null) return;
            foreach (var b in buttons) { Controls.Remove(b); b.Dispose(); }
            buttons.Clear();
            foreach (EditorButton eb in Properties.Buttons)
            {
                if (!eb.Visible) continue;
                var b = new EditorButtonView(eb)
                {
                    Width = eb.Width > 0 ? eb.Width : 18,
                    Dock = eb.IsLeft ? DockStyle.Left : DockStyle.Right,
                    Enabled = eb.Enabled,
                };
                b.MouseDown += (s, e) => { if (e.Button == MouseButtons.Left) Properties.RaiseButtonPressed(this, new ButtonPressedEventArgs(eb)); };
                b.MouseDown += (s, e) => OnMouseDown(e); // the buttons are part of the editor: a press is the editor's MouseDown too
                b.Click += (s, e) => OnClickButton(new EditorButtonObjectInfoArgs(eb, Properties.Appearance) { Bounds = b.Bounds });
                buttons.Add(b);
                Controls.Add(b);
                b.SendToBack();
            }
            MaskBox.BringToFront();
        }

        protected virtual void OnClickButton(EditorButtonObjectInfoArgs buttonInfo)
        {
            if (Properties.ReadOnly && !(this is PopupBaseEdit)) return;
            Properties.RaiseButtonClick(this, new ButtonPressedEventArgs(buttonInfo.Button));
        }
        public void PerformClick(EditorButton button) => OnClickButton(new EditorButtonObjectInfoArgs(button, Properties.Appearance));

        internal Rectangle ButtonsBounds => buttons.Count == 0 ? Rectangle.Empty : buttons.Select(b => b.Bounds).Aggregate(Rectangle.Union);
        internal override void PaintValue(Graphics g)
        {
            if (!TextBoxVisible && ViewInfo is ButtonEditViewInfo bv) bv.ButtonBounds = ButtonsBounds;
            base.PaintValue(g);
        }
    }

    /// <summary>One editor button: drawn as a push button with its image or glyph.</summary>
    internal class EditorButtonView : Control
    {
        readonly EditorButton button;
        bool pressed;
        public EditorButtonView(EditorButton button) { this.button = button; SetStyle(ControlStyles.Selectable, false); SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true); }
        protected override void OnMouseDown(MouseEventArgs e) { pressed = true; Invalidate(); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { pressed = false; Invalidate(); base.OnMouseUp(e); }
        protected override void OnPaint(PaintEventArgs e)
        {
            ControlPaint.DrawButton(e.Graphics, ClientRectangle, !Enabled ? ButtonState.Inactive : pressed ? ButtonState.Pushed : ButtonState.Normal);
            var img = button.Image;
            if (img != null) e.Graphics.DrawImage(img, (Width - img.Width) / 2, (Height - img.Height) / 2, img.Width, img.Height);
            else TextRenderer.DrawText(e.Graphics, button.GlyphText, Font, ClientRectangle, Enabled ? SystemColors.ControlText : SystemColors.GrayText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
        }
    }

    /// <summary>A check box editor.</summary>
    public class CheckEdit : BaseEdit
    {
        readonly CheckBox box = new CheckBox { Dock = DockStyle.Fill, AutoSize = false };
        bool updating;

        public CheckEdit()
        {
            SetStyle(ControlStyles.UserPaint, false);
            ResetBackColor();
            box.CheckStateChanged += (s, e) => { if (!updating) EditValue = Properties.GetValueByState(box.CheckState); };
            ForwardEvents(box);
            Controls.Add(box);
            EditValue = false;
            UpdateDisplayText();
        }
        public override string EditorTypeName => "CheckEdit";
        public new RepositoryItemCheckEdit Properties => (RepositoryItemCheckEdit)base.Properties;
        public bool Checked { get => CheckState == CheckState.Checked; set => CheckState = value ? CheckState.Checked : CheckState.Unchecked; }
        public CheckState CheckState { get => Properties.GetCheckState(EditValue); set => EditValue = Properties.GetValueByState(value); }
        public override string Text { get => Properties.Caption; set { Properties.Caption = value; box.Text = value; } }
        public event EventHandler CheckedChanged { add => Properties.CheckedChanged += value; remove => Properties.CheckedChanged -= value; }
        public event EventHandler CheckStateChanged { add => Properties.CheckStateChanged += value; remove => Properties.CheckStateChanged -= value; }
        protected override void OnEditValueChanged() { base.OnEditValueChanged(); Properties.RaiseCheckedChanged(this); }
        protected internal override void UpdateDisplayText()
        {
            if (box == null) return;
            updating = true;
            try
            {
                box.ThreeState = Properties.AllowGrayed;
                box.CheckState = Properties.GetCheckState(EditValue);
                box.Text = Properties.Caption;
                box.Enabled = !Properties.ReadOnly;
                box.CheckAlign = box.TextAlign = Properties.GlyphAlignment == HorzAlignment.Center && string.IsNullOrEmpty(Properties.Caption) ? ContentAlignment.MiddleCenter : Properties.GlyphAlignment == HorzAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
                if (Properties.Appearance.Options.UseFont) box.Font = Properties.Appearance.Font;
                if (Properties.Appearance.Options.UseForeColor) box.ForeColor = Properties.Appearance.ForeColor;
            }
            finally { updating = false; }
        }
        internal override void PaintValue(Graphics g) { }
        public void Toggle() => EditValue = Properties.GetNextValue(EditValue);
    }

    /// <summary>A numeric editor with spin buttons.</summary>
    public class SpinEdit : ButtonEdit
    {
        public SpinEdit() { EditValue = 0m; }
        public override string EditorTypeName => "SpinEdit";
        public new RepositoryItemSpinEdit Properties => (RepositoryItemSpinEdit)base.Properties;
        public decimal Value { get { try { return Convert.ToDecimal(EditValue ?? 0m); } catch (Exception) { return 0m; } } set => EditValue = Properties.Clamp(value); }
        public event EventHandler ValueChanged { add => Properties.EditValueChanged += value; remove => Properties.EditValueChanged -= value; }
        protected override void OnClickButton(EditorButtonObjectInfoArgs buttonInfo)
        {
            base.OnClickButton(buttonInfo);
            if (Properties.ReadOnly) return;
            if (buttonInfo.Button.Kind == ButtonPredefines.SpinUp || buttonInfo.Button.Kind == ButtonPredefines.Plus) Value += Properties.Increment;
            else if (buttonInfo.Button.Kind == ButtonPredefines.SpinDown || buttonInfo.Button.Kind == ButtonPredefines.Minus) Value -= Properties.Increment;
        }
        protected override void ParseEditorValue()
        {
            if (decimal.TryParse(MaskBox.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal d)) SetEditValueFromText(Properties.IsFloatValue ? d : Math.Round(d));
        }
        void SetEditValueFromText(decimal d) { if (!Equals(EditValue, d)) { var save = MaskBox.SelectionStart; EditValue = d; MaskBox.SelectionStart = Math.Min(save, MaskBox.Text.Length); } }
        protected override void OnMouseWheel(MouseEventArgs e) { base.OnMouseWheel(e); if (!Properties.ReadOnly && Focused) Value += e.Delta > 0 ? Properties.Increment : -Properties.Increment; }
    }

    /// <summary>A group of radio buttons.</summary>
    public class RadioGroup : BaseEdit
    {
        readonly FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
        bool updating;
        public RadioGroup() { SetStyle(ControlStyles.UserPaint, false); Controls.Add(panel); Properties.PropertiesChanged += (s, e) => Rebuild(); }
        public override string EditorTypeName => "RadioGroup";
        public new RepositoryItemRadioGroup Properties => (RepositoryItemRadioGroup)base.Properties;
        public int SelectedIndex { get => Properties.Items.GetItemIndexByValue(EditValue); set => EditValue = value >= 0 && value < Properties.Items.Count ? Properties.Items[value].Value : null; }
        public event EventHandler SelectedIndexChanged { add => Properties.EditValueChanged += value; remove => Properties.EditValueChanged -= value; }
        protected override void OnCreateControl() { base.OnCreateControl(); Rebuild(); }
        void Rebuild()
        {
            panel.Controls.Clear();
            panel.FlowDirection = Properties.Columns == 1 ? FlowDirection.TopDown : FlowDirection.LeftToRight;
            foreach (var item in Properties.Items)
            {
                var rb = new RadioButton { Text = item.Description, Tag = item, AutoSize = true, Enabled = item.Enabled && !Properties.ReadOnly };
                rb.CheckedChanged += (s, e) => { if (!updating && rb.Checked) EditValue = item.Value; };
                panel.Controls.Add(rb);
            }
            UpdateDisplayText();
        }
        protected internal override void UpdateDisplayText()
        {
            updating = true;
            try { foreach (RadioButton rb in panel.Controls) rb.Checked = Equals(((RadioGroupItem)rb.Tag).Value, EditValue); }
            finally { updating = false; }
        }
        internal override void PaintValue(Graphics g) { }
    }

    /// <summary>A text editor that shows its value as a link and opens it on click.</summary>
    public class HyperLinkEdit : ButtonEdit
    {
        public HyperLinkEdit() { MaskBox.ForeColor = Color.Blue; MaskBox.Font = new Font(Font, FontStyle.Underline); MaskBox.Cursor = Cursors.Hand; MaskBox.Click += (s, e) => { if (Properties.SingleClick) ShowBrowser(); }; MaskBox.DoubleClick += (s, e) => ShowBrowser(); }
        public override string EditorTypeName => "HyperLinkEdit";
        public new RepositoryItemHyperLinkEdit Properties => (RepositoryItemHyperLinkEdit)base.Properties;
        public event OpenLinkEventHandler OpenLink { add => Properties.OpenLink += value; remove => Properties.OpenLink -= value; }
        public void ShowBrowser() => Properties.RaiseOpenLink(this, new OpenLinkEventArgs(EditValue));
    }

    public class ListBoxDrawItemEventArgs : EventArgs
    {
        internal Action defaultDraw;
        public ListBoxDrawItemEventArgs(GraphicsCache cache, AppearanceObject appearance, Rectangle bounds, object item, int index, DrawItemState state)
        { Cache = cache; Appearance = appearance; Bounds = bounds; Item = item; Index = index; State = state; }
        public GraphicsCache Cache { get; }
        public Graphics Graphics => Cache?.Graphics;
        public AppearanceObject Appearance { get; }
        public Rectangle Bounds { get; }
        public object Item { get; }
        public int Index { get; }
        public DrawItemState State { get; }
        public bool Handled { get; set; }
        public void DefaultDraw() { defaultDraw?.Invoke(); Handled = true; }
    }
    public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);

    public class CustomItemDisplayTextEventArgs : EventArgs
    {
        public CustomItemDisplayTextEventArgs(object item, string displayText) { Item = item; Value = item; DisplayText = displayText; }
        public object Item { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }
    public delegate void CustomItemDisplayTextEventHandler(object sender, CustomItemDisplayTextEventArgs e);

    public enum ContextImageAlignment { Near, Far }

    /// <summary>A list box whose items can be drawn through DrawItem (ListBoxDrawItemEventArgs).</summary>
    public class ListBoxControl : ListBox
    {
        ListBoxDrawItemEventHandler drawItem;
        public ListBoxControl() { IntegralHeight = false; }
        public int ItemCount => Items.Count;
        public bool HotTrackItems { get; set; }
        public SortOrder SortOrder { get => Sorted ? SortOrder.Ascending : SortOrder.None; set => Sorted = value != SortOrder.None; }
        public BaseListBoxViewInfo GetViewInfo() => ViewInfo;
        public new event ListBoxDrawItemEventHandler DrawItem { add { drawItem += value; DrawMode = DrawMode.OwnerDrawFixed; } remove => drawItem -= value; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public event CustomItemDisplayTextEventHandler CustomItemDisplayText;
        public BaseListBoxViewInfo ViewInfo => new BaseListBoxViewInfo(this);
        public int IndexFromPoint(int x, int y) => IndexFromPoint(new Point(x, y));
        public object GetItem(int index) => index >= 0 && index < Items.Count ? Items[index] : null;
        protected override void OnFormat(ListControlConvertEventArgs e)
        {
            base.OnFormat(e);
            if (CustomItemDisplayText == null) return;
            var a = new CustomItemDisplayTextEventArgs(e.ListItem, Convert.ToString(e.Value));
            CustomItemDisplayText(this, a);
            e.Value = a.DisplayText;
        }
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (drawItem == null || e.Index < 0) { base.OnDrawItem(e); return; }
            using (var cache = new GraphicsCache(e.Graphics))
            {
                var a = new AppearanceObject(Appearance);
                bool sel = (e.State & DrawItemState.Selected) != 0;
                a.BackColor = sel ? SystemColors.Highlight : BackColor;
                a.ForeColor = sel ? SystemColors.HighlightText : ForeColor;
                a.Font = Font;
                var args = new ListBoxDrawItemEventArgs(cache, a, e.Bounds, Items[e.Index], e.Index, e.State);
                args.defaultDraw = () => DefaultDrawItem(args);
                drawItem(this, args);
                if (!args.Handled) DefaultDrawItem(args);
            }
        }
        internal void DefaultDrawItem(ListBoxDrawItemEventArgs e)
        {
            e.Appearance.FillRectangle(e.Cache, e.Bounds);
            e.Appearance.DrawString(e.Cache, GetItemText(e.Item), Rectangle.Inflate(e.Bounds, -2, 0));
        }
    }
}
