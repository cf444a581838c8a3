// Stands in for DevExpress.XtraEditors.Repository (DevExpress WinForms): repository items — the settings of an editor kind,
// used by grid columns to show and edit cells and by the editors as their Properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Registrator;

namespace DevExpress.XtraEditors.Repository
{
    public enum ExportMode { Default, Value, DisplayText }
    public enum CalendarView { Default, Classic, Vista, TouchUI, Fluent }
    public enum VistaCalendarViewStyle { Default, MonthView, YearView, YearsGroupView, CenturyView, All }

    public class RepositoryItem : Component, ISupportInitialize
    {
        int lockCount;
        public RepositoryItem() { }

        public virtual string EditorTypeName => "BaseEdit";
        public string Name { get; set; } = "";
        public object Tag { get; set; }
        public bool ReadOnly { get; set; }
        public bool Enabled { get; set; } = true;
        public bool AllowFocused { get; set; } = true;
        public bool AutoHeight { get; set; } = true;
        public BorderStyles BorderStyle { get; set; }
        public ExportMode ExportMode { get; set; }
        public string NullText { get; set; } = "";
        public DefaultBoolean AllowHtmlDraw { get; set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public BaseEdit OwnerEdit { get; internal set; }
        public bool IsLockUpdate => lockCount > 0;
        public bool IsDisposed { get; private set; }
        protected override void Dispose(bool disposing) { IsDisposed = true; base.Dispose(disposing); }
        public bool IsLoading => false;
        public object LookAndFeel { get; } = DevExpress.LookAndFeel.UserLookAndFeel.Default;

        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;
        public event CustomDisplayTextEventHandler CustomDisplayText;
        public event ConvertEditValueEventHandler ParseEditValue;
        public event ConvertEditValueEventHandler FormatEditValue;
        public event CancelEventHandler Validating;
        public event EventHandler Enter;
        public event EventHandler Leave;
        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event KeyPressEventHandler KeyPress;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event EventHandler PropertiesChanged;
        public event MouseEventHandler MouseWheel;
        internal void RaiseMouseWheel(object s, MouseEventArgs e) => MouseWheel?.Invoke(s, e);
        /// <summary>The painter of this item's editor kind.</summary>
        public DevExpress.XtraEditors.Drawing.BaseEditPainter Painter => EditorClassInfo?.Painter;
        /// <summary>Drops every handler of the item's events.</summary>
        public void ResetEvents()
        {
            EditValueChanged = null; EditValueChanging = null; CustomDisplayText = null; ParseEditValue = null; FormatEditValue = null;
            Validating = null; Enter = null; Leave = null; Click = null; DoubleClick = null; KeyDown = null; KeyUp = null; KeyPress = null;
            MouseDown = null; MouseUp = null; MouseWheel = null; PropertiesChanged = null;
        }

        internal void RaiseEditValueChanged(object sender) => EditValueChanged?.Invoke(sender, EventArgs.Empty);
        internal bool RaiseEditValueChanging(object sender, ChangingEventArgs e) { EditValueChanging?.Invoke(sender, e); return !e.Cancel; }
        internal void RaiseValidating(object sender, CancelEventArgs e) => Validating?.Invoke(sender, e);
        internal void RaiseEnter(object s) => Enter?.Invoke(s, EventArgs.Empty);
        internal void RaiseLeave(object s) => Leave?.Invoke(s, EventArgs.Empty);
        internal void RaiseClick(object s, EventArgs e) => Click?.Invoke(s, e);
        internal void RaiseDoubleClick(object s, EventArgs e) => DoubleClick?.Invoke(s, e);
        internal void RaiseKeyDown(object s, KeyEventArgs e) => KeyDown?.Invoke(s, e);
        internal void RaiseKeyUp(object s, KeyEventArgs e) => KeyUp?.Invoke(s, e);
        internal void RaiseKeyPress(object s, KeyPressEventArgs e) => KeyPress?.Invoke(s, e);
        internal void RaiseMouseDown(object s, MouseEventArgs e) => MouseDown?.Invoke(s, e);
        internal void RaiseMouseUp(object s, MouseEventArgs e) => MouseUp?.Invoke(s, e);
        internal object DoParse(object value) { if (ParseEditValue == null) return value; var e = new ConvertEditValueEventArgs(value); ParseEditValue(this, e); return e.Value; }
        internal object DoFormat(object value) { if (FormatEditValue == null) return value; var e = new ConvertEditValueEventArgs(value); FormatEditValue(this, e); return e.Value; }

        public virtual void BeginUpdate() => lockCount++;
        public virtual void EndUpdate() { if (lockCount > 0 && --lockCount == 0) OnPropertiesChanged(); }
        public void CancelUpdate() { if (lockCount > 0) lockCount--; }
        public void BeginInit() => lockCount++;
        public void EndInit() => EndUpdate();
        public void LockEvents() => lockCount++;
        public void UnLockEvents() => CancelUpdate();
        protected virtual void OnPropertiesChanged() { PropertiesChanged?.Invoke(this, EventArgs.Empty); OwnerEdit?.OnPropertiesChanged(); }
        protected void RaisePropertiesChanged() => OnPropertiesChanged();

        /// <summary>The text a cell or editor shows for a value.</summary>
        public virtual string GetDisplayText(object editValue) => GetDisplayText(DisplayFormat, editValue);
        public virtual string GetDisplayText(FormatInfo format, object editValue)
        {
            editValue = DoFormat(editValue);
            string text = editValue == null || editValue == DBNull.Value ? NullText : GetDisplayTextCore(format, editValue);
            if (CustomDisplayText != null)
            {
                var e = new CustomDisplayTextEventArgs(editValue, text);
                CustomDisplayText(this, e);
                text = e.DisplayText;
            }
            return text ?? "";
        }
        protected virtual string GetDisplayTextCore(FormatInfo format, object editValue) => format.GetDisplayText(editValue);

        /// <summary>An editor of this item's kind (registered by EditorTypeName), with these settings.</summary>
        public virtual BaseEdit CreateEditor()
        {
            var info = EditorRegistrationInfo.Default.Editors[EditorTypeName];
            BaseEdit edit = info?.EditorType != null ? (BaseEdit)Activator.CreateInstance(info.EditorType) : CreateDefaultEditor();
            edit.Properties.Assign(this);
            return edit;
        }
        internal virtual BaseEdit CreateDefaultEditor() => new TextEdit();
        public EditorClassInfo EditorClassInfo => EditorRegistrationInfo.Default.Editors[EditorTypeName];
        /// <summary>A view info of this item, to draw a value the way the editor shows it.</summary>
        public virtual DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo() =>
            EditorClassInfo?.CreateViewInfo(this) ?? new DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo(this);

        public virtual void Assign(RepositoryItem item)
        {
            if (item == null || item == this) return;
            BeginUpdate();
            Name = item.Name; Tag = item.Tag; ReadOnly = item.ReadOnly; AllowFocused = item.AllowFocused; AutoHeight = item.AutoHeight;
            BorderStyle = item.BorderStyle; ExportMode = item.ExportMode; NullText = item.NullText;
            DisplayFormat.FormatType = item.DisplayFormat.FormatType; DisplayFormat.FormatString = item.DisplayFormat.FormatString;
            EditFormat.FormatType = item.EditFormat.FormatType; EditFormat.FormatString = item.EditFormat.FormatString;
            Appearance.Assign(item.Appearance);
            EditValueChanged = item.EditValueChanged; EditValueChanging = item.EditValueChanging; CustomDisplayText = item.CustomDisplayText;
            ParseEditValue = item.ParseEditValue; FormatEditValue = item.FormatEditValue; Validating = item.Validating;
            Enter = item.Enter; Leave = item.Leave; Click = item.Click; DoubleClick = item.DoubleClick;
            KeyDown = item.KeyDown; KeyUp = item.KeyUp; KeyPress = item.KeyPress; MouseDown = item.MouseDown; MouseUp = item.MouseUp;
            lockCount--;
        }

        public virtual RepositoryItem Clone()
        {
            var item = (RepositoryItem)Activator.CreateInstance(GetType());
            item.Assign(this);
            return item;
        }
    }

    public class RepositoryItemCollection : CollectionBase, IEnumerable<RepositoryItem>
    {
        public RepositoryItem this[int index] => (RepositoryItem)List[index];
        public RepositoryItem this[string name] { get { foreach (RepositoryItem i in List) if (i.Name == name) return i; return null; } }
        public int Add(RepositoryItem item) => List.Contains(item) ? List.IndexOf(item) : List.Add(item);
        public RepositoryItem Add(string editorTypeName)
        {
            var info = EditorRegistrationInfo.Default.Editors[editorTypeName];
            var item = info?.PropertiesType != null ? (RepositoryItem)Activator.CreateInstance(info.PropertiesType) : new RepositoryItemTextEdit();
            Add(item);
            return item;
        }
        public void AddRange(RepositoryItem[] items) { foreach (var i in items) Add(i); }
        public void Remove(RepositoryItem item) => List.Remove(item);
        public bool Contains(RepositoryItem item) => List.Contains(item);
        public int IndexOf(RepositoryItem item) => List.IndexOf(item);
        IEnumerator<RepositoryItem> IEnumerable<RepositoryItem>.GetEnumerator() { foreach (RepositoryItem i in List) yield return i; }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public override string EditorTypeName => "TextEdit";
        public MaskProperties Mask { get; } = new MaskProperties();
        public MaskSettings MaskSettings => new MaskSettings(Mask);
        public int MaxLength { get; set; }
        public CharacterCasing CharacterCasing { get; set; }
        public char PasswordChar { get; set; }
        public bool UseSystemPasswordChar { get; set; }
        public bool ValidateOnEnterKey { get; set; }
        public DefaultBoolean AllowNullInput { get; set; }
        public string NullValuePrompt { get; set; } = "";
        public bool HideSelection { get; set; } = true;
        public HorzAlignment ContextImageAlignment { get; set; }
        public Image ContextImage { get; set; }
        public ContextImageOptions ContextImageOptions { get; } = new ContextImageOptions();
        internal override BaseEdit CreateDefaultEditor() => new TextEdit();
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemTextEdit t)
            {
                Mask.MaskType = t.Mask.MaskType; Mask.EditMask = t.Mask.EditMask; Mask.UseMaskAsDisplayFormat = t.Mask.UseMaskAsDisplayFormat;
                MaxLength = t.MaxLength; CharacterCasing = t.CharacterCasing; PasswordChar = t.PasswordChar; UseSystemPasswordChar = t.UseSystemPasswordChar;
                ValidateOnEnterKey = t.ValidateOnEnterKey; AllowNullInput = t.AllowNullInput; NullValuePrompt = t.NullValuePrompt; HideSelection = t.HideSelection;
            }
        }
        protected override string GetDisplayTextCore(FormatInfo format, object editValue)
        {
            if (Mask.UseMaskAsDisplayFormat && editValue is IFormattable f && !string.IsNullOrEmpty(Mask.EditMask) && Mask.MaskType != MaskType.RegEx && Mask.MaskType != MaskType.Regular && Mask.MaskType != MaskType.Simple)
                try { return f.ToString(Mask.EditMask, CultureInfo.CurrentCulture); } catch (FormatException) { }
            if (PasswordChar != '\0' || UseSystemPasswordChar) return new string(PasswordChar == '\0' ? '●' : PasswordChar, Convert.ToString(editValue).Length);
            return base.GetDisplayTextCore(format, editValue);
        }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public RepositoryItemButtonEdit() { Buttons.Add(new EditorButton()); }
        public override string EditorTypeName => "ButtonEdit";
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public virtual TextEditStyles TextEditStyle { get; set; }
        public BorderStyles ButtonsStyle { get; set; }
        public int ActionButtonIndex { get; set; }
        public event ButtonPressedEventHandler ButtonClick;
        public event ButtonPressedEventHandler ButtonPressed;
        internal void RaiseButtonClick(object sender, ButtonPressedEventArgs e) => ButtonClick?.Invoke(sender, e);
        internal void RaiseButtonPressed(object sender, ButtonPressedEventArgs e) => ButtonPressed?.Invoke(sender, e);
        internal override BaseEdit CreateDefaultEditor() => new ButtonEdit();
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemButtonEdit b)
            {
                Buttons.Assign(b.Buttons);
                TextEditStyle = b.TextEditStyle;
                ButtonClick = b.ButtonClick; ButtonPressed = b.ButtonPressed;
            }
        }
    }

    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        public RepositoryItemPopupBase() { Buttons[0].Kind = ButtonPredefines.Combo; }
        public override string EditorTypeName => "PopupBaseEdit";
        public bool CloseOnOuterMouseClick { get; set; } = true;
        public bool PopupSizeable { get; set; } = true;
        public ShowDropDown ShowDropDown { get; set; } = ShowDropDown.SingleClick;
        public bool ShowPopupCloseButton { get; set; } = true;
        public Size PopupFormSize { get; set; } = Size.Empty;
        public Size PopupFormMinSize { get; set; } = Size.Empty;
        public int PopupFormWidth { get => PopupFormSize.Width; set => PopupFormSize = new Size(value, PopupFormSize.Height); }
        public virtual bool ImmediatePopup { get; set; }
        public KeyShortcut CloseUpKey { get; set; } = new KeyShortcut(Keys.F4);
        public DefaultBoolean AllowDropDownWhenReadOnly { get; set; }
        public event CancelEventHandler QueryPopUp;
        public event EventHandler BeforePopup;
        internal void RaiseBeforePopup(object sender) => BeforePopup?.Invoke(sender, EventArgs.Empty);
        public event EventHandler Popup;
        public event CloseUpEventHandler CloseUp;
        public event ClosedEventHandler Closed;
        public event CancelEventHandler QueryCloseUp;
        internal bool RaiseQueryPopUp(object sender) { var e = new CancelEventArgs(); QueryPopUp?.Invoke(sender, e); return !e.Cancel; }
        internal void RaisePopup(object sender) => Popup?.Invoke(sender, EventArgs.Empty);
        internal void RaiseCloseUp(object sender, CloseUpEventArgs e) => CloseUp?.Invoke(sender, e);
        internal void RaiseClosed(object sender, ClosedEventArgs e) => Closed?.Invoke(sender, e);
        internal bool RaiseQueryCloseUp(object sender) { var e = new CancelEventArgs(); QueryCloseUp?.Invoke(sender, e); return !e.Cancel; }
        internal override BaseEdit CreateDefaultEditor() => new PopupBaseEdit();
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemPopupBase p)
            {
                CloseOnOuterMouseClick = p.CloseOnOuterMouseClick; PopupSizeable = p.PopupSizeable; ShowDropDown = p.ShowDropDown;
                PopupFormSize = p.PopupFormSize; PopupFormMinSize = p.PopupFormMinSize; ShowPopupCloseButton = p.ShowPopupCloseButton;
                QueryPopUp = p.QueryPopUp; BeforePopup = p.BeforePopup; Popup = p.Popup; CloseUp = p.CloseUp; Closed = p.Closed; QueryCloseUp = p.QueryCloseUp;
            }
        }
    }
    public enum ShowDropDown { Never, SingleClick, DoubleClick }
    /// <summary>The image a text editor shows beside its text.</summary>
    public class ContextImageOptions { public Image Image { get; set; } public ContextImageAlignment Alignment { get; set; } }

    public class RepositoryItemPopupContainerEdit : RepositoryItemPopupBase
    {
        public override string EditorTypeName => "PopupContainerEdit";
        public PopupContainerControl PopupControl { get; set; }
        public event QueryResultValueEventHandler QueryResultValue;
        public event QueryDisplayTextEventHandler QueryDisplayText;
        internal object RaiseQueryResultValue(object sender, object value) { var e = new QueryResultValueEventArgs(value); QueryResultValue?.Invoke(sender, e); return e.Value; }
        internal bool HasQueryDisplayText => QueryDisplayText != null;
        internal string RaiseQueryDisplayText(object sender, object value, string text) { var e = new QueryDisplayTextEventArgs(value, text); QueryDisplayText?.Invoke(sender, e); return e.DisplayText; }
        internal override BaseEdit CreateDefaultEditor() => new PopupContainerEdit();
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemPopupContainerEdit p) { PopupControl = p.PopupControl; QueryResultValue = p.QueryResultValue; QueryDisplayText = p.QueryDisplayText; }
        }
        public override string GetDisplayText(FormatInfo format, object editValue)
        {
            string text = base.GetDisplayText(format, editValue);
            return QueryDisplayText != null ? RaiseQueryDisplayText(this, editValue, text) : text;
        }
    }

    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        public RepositoryItemComboBox() { Items = CreateItemCollection(); }
        public override string EditorTypeName => "ComboBoxEdit";
        public ComboBoxItemCollection Items { get; }
        protected virtual ComboBoxItemCollection CreateItemCollection() => new ComboBoxItemCollection();
        public int DropDownRows { get; set; } = 7;
        public int DropDownItemHeight { get; set; }
        public bool Sorted { get; set; }
        public bool AutoComplete { get; set; } = true;
        public bool HotTrackItems { get; set; } = true;
        public event ListBoxDrawItemEventHandler DrawItem;
        public event ListBoxDrawItemEventHandler DropDownCustomDrawItem;
        public event CustomItemDisplayTextEventHandler CustomItemDisplayText;
        public event EventHandler SelectedIndexChanged;
        public event EventHandler SelectedValueChanged;
        internal void RaiseSelectedIndexChanged(object sender) { SelectedIndexChanged?.Invoke(sender, EventArgs.Empty); SelectedValueChanged?.Invoke(sender, EventArgs.Empty); }
        internal bool HasDrawItem => DrawItem != null || DropDownCustomDrawItem != null || GetType() != typeof(RepositoryItemComboBox);
        protected internal virtual void RaiseDropDownCustomDrawItem(ListBoxDrawItemEventArgs e) { DropDownCustomDrawItem?.Invoke(OwnerEdit ?? (object)this, e); if (!e.Handled) DrawItem?.Invoke(OwnerEdit ?? (object)this, e); }
        internal string GetItemText(object item)
        {
            string text = item is ImageComboBoxItem ic ? ic.Description : Convert.ToString(item);
            if (CustomItemDisplayText == null) return text;
            var e = new CustomItemDisplayTextEventArgs(item, text);
            CustomItemDisplayText(this, e);
            return e.DisplayText;
        }
        internal override BaseEdit CreateDefaultEditor() => new ComboBoxEdit();
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemComboBox c)
            {
                Items.Assign(c.Items); DropDownRows = c.DropDownRows; Sorted = c.Sorted;
                DrawItem = c.DrawItem; DropDownCustomDrawItem = c.DropDownCustomDrawItem; CustomItemDisplayText = c.CustomItemDisplayText;
                SelectedIndexChanged = c.SelectedIndexChanged; SelectedValueChanged = c.SelectedValueChanged;
            }
        }
    }

    public class RepositoryItemImageComboBox : RepositoryItemComboBox
    {
        public override string EditorTypeName => "ImageComboBoxEdit";
        public new ImageComboBoxItemCollection Items => (ImageComboBoxItemCollection)base.Items;
        protected override ComboBoxItemCollection CreateItemCollection() => new ImageComboBoxItemCollection();
        public object SmallImages { get; set; }
        public object LargeImages { get; set; }
        public HorzAlignment GlyphAlignment { get; set; }
        internal override BaseEdit CreateDefaultEditor() => new ImageComboBoxEdit();
        protected override string GetDisplayTextCore(FormatInfo format, object editValue)
        {
            var item = Items.GetItem(editValue);
            return item != null ? item.Description : base.GetDisplayTextCore(format, editValue);
        }
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemImageComboBox c) { SmallImages = c.SmallImages; LargeImages = c.LargeImages; GlyphAlignment = c.GlyphAlignment; }
        }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        public override string EditorTypeName => "CheckEdit";
        public string Caption { get; set; } = "";
        public object ValueChecked { get; set; } = true;
        public object ValueUnchecked { get; set; } = false;
        public object ValueGrayed { get; set; }
        public bool AllowGrayed { get; set; }
        public CheckStyles CheckStyle { get; set; }
        public StyleIndeterminate NullStyle { get; set; } = StyleIndeterminate.Grayed;
        public HorzAlignment GlyphAlignment { get; set; }
        public CheckBoxOptions CheckBoxOptions { get; } = new CheckBoxOptions();
        public Image PictureChecked { get; set; }
        public Image PictureUnchecked { get; set; }
        public Image PictureGrayed { get; set; }
        public bool FullFocusRect { get; set; }
        public CheckEditImageOptions ImageOptions { get; } = new CheckEditImageOptions();
        public event EventHandler CheckedChanged;
        public event EventHandler CheckStateChanged;
        internal void RaiseCheckedChanged(object sender) { CheckedChanged?.Invoke(sender, EventArgs.Empty); CheckStateChanged?.Invoke(sender, EventArgs.Empty); }
        internal override BaseEdit CreateDefaultEditor() => new CheckEdit();

        public CheckState GetCheckState(object value)
        {
            if (Equals(value, ValueChecked) || value is bool b && b && ValueChecked is bool) return CheckState.Checked;
            if (Equals(value, ValueUnchecked) || value is bool b2 && !b2 && ValueUnchecked is bool) return CheckState.Unchecked;
            if (value == null || value == DBNull.Value) return NullStyle == StyleIndeterminate.Unchecked ? CheckState.Unchecked : NullStyle == StyleIndeterminate.Checked ? CheckState.Checked : CheckState.Indeterminate;
            return AllowGrayed && Equals(value, ValueGrayed) ? CheckState.Indeterminate : CheckState.Unchecked;
        }
        public bool IsChecked(object value) => GetCheckState(value) == CheckState.Checked;
        public object GetValueByState(CheckState state) => state == CheckState.Checked ? ValueChecked : state == CheckState.Unchecked ? ValueUnchecked : ValueGrayed;
        public object GetNextValue(object value)
        {
            var s = GetCheckState(value);
            if (AllowGrayed) return GetValueByState(s == CheckState.Unchecked ? CheckState.Checked : s == CheckState.Checked ? CheckState.Indeterminate : CheckState.Unchecked);
            return GetValueByState(s == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked);
        }
        protected override string GetDisplayTextCore(FormatInfo format, object editValue) => GetCheckState(editValue) == CheckState.Checked ? "Checked" : GetCheckState(editValue) == CheckState.Unchecked ? "Unchecked" : "Indeterminate";
                public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemCheckEdit c)
            {
                Caption = c.Caption; ValueChecked = c.ValueChecked; ValueUnchecked = c.ValueUnchecked; ValueGrayed = c.ValueGrayed; AllowGrayed = c.AllowGrayed;
                CheckStyle = c.CheckStyle; NullStyle = c.NullStyle; GlyphAlignment = c.GlyphAlignment; CheckBoxOptions.Style = c.CheckBoxOptions.Style;
                CheckedChanged = c.CheckedChanged; CheckStateChanged = c.CheckStateChanged;
            }
        }
    }

    public class CheckEditImageOptions
    {
        public Image ImageChecked { get; set; }
        public Image ImageUnchecked { get; set; }
        public Image ImageGrayed { get; set; }
        public object Images { get; set; }
    }

    public class CheckBoxOptions { public CheckBoxStyle Style { get; set; } }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemSpinEdit() { Buttons[0].Kind = ButtonPredefines.SpinUp; Buttons.Add(new EditorButton(ButtonPredefines.SpinDown)); }
        public override string EditorTypeName => "SpinEdit";
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public decimal Increment { get; set; } = 1;
        public bool IsFloatValue { get; set; } = true;
        internal override BaseEdit CreateDefaultEditor() => new SpinEdit();
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemSpinEdit s) { MinValue = s.MinValue; MaxValue = s.MaxValue; Increment = s.Increment; IsFloatValue = s.IsFloatValue; }
        }
        internal decimal Clamp(decimal v) => MaxValue > MinValue ? Math.Max(MinValue, Math.Min(MaxValue, v)) : v;
    }

    public class RepositoryItemDateEdit : RepositoryItemPopupBase
    {
        public RepositoryItemDateEdit() { DisplayFormat.FormatType = FormatType.DateTime; DisplayFormat.FormatString = "d"; }
        public override string EditorTypeName => "DateEdit";
        public DateTime MinValue { get; set; } = DateTime.MinValue;
        public DateTime MaxValue { get; set; } = DateTime.MinValue;
        public DefaultBoolean CalendarTimeEditing { get; set; }
        public DefaultBoolean VistaDisplayMode { get; set; }
        public CalendarView CalendarView { get; set; }
        public VistaCalendarViewStyle VistaCalendarViewStyle { get; set; }
        public DefaultBoolean ShowOk { get; set; }
        public DefaultBoolean ShowMonthNavigationButtons { get; set; }
        public DefaultBoolean HighlightTodayCell { get; set; }
        public bool HighlightHolidays { get; set; } = true;
        public object NullDate { get; set; }
        public string EditMask { get => Mask.EditMask; set => Mask.EditMask = value; }
        private RepositoryItemDateEdit calendarTimeProperties;
        public RepositoryItemDateEdit CalendarTimeProperties => calendarTimeProperties ??= new RepositoryItemDateEdit();
        internal override BaseEdit CreateDefaultEditor() => new DateEdit();
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemDateEdit d) { MinValue = d.MinValue; MaxValue = d.MaxValue; CalendarTimeEditing = d.CalendarTimeEditing; }
        }
    }

    public class RepositoryItemRadioGroup : RepositoryItem
    {
        public override string EditorTypeName => "RadioGroup";
        public RadioGroupItemCollection Items { get; } = new RadioGroupItemCollection();
        public int Columns { get; set; }
        public HorzAlignment GlyphAlignment { get; set; }
        internal override BaseEdit CreateDefaultEditor() => new RadioGroup();
        protected override string GetDisplayTextCore(FormatInfo format, object editValue) => Items.FirstOrDefault(i => Equals(i.Value, editValue))?.Description ?? base.GetDisplayTextCore(format, editValue);
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            if (item is RepositoryItemRadioGroup r) { Items.Clear(); Items.AddRange(r.Items); Columns = r.Columns; }
        }
    }

    public class RepositoryItemHyperLinkEdit : RepositoryItemButtonEdit
    {
        public RepositoryItemHyperLinkEdit() { Buttons.Clear(); }
        public override string EditorTypeName => "HyperLinkEdit";
        public bool SingleClick { get; set; }
        public Color LinkColor { get; set; } = Color.Blue;
        public string Caption { get; set; }
        public KeyShortcut StartKey { get; set; } = KeyShortcut.Empty;
        public AccessibleRole AccessibleRole { get; set; }
        public event OpenLinkEventHandler OpenLink;
        internal void RaiseOpenLink(object sender, OpenLinkEventArgs e)
        {
            OpenLink?.Invoke(sender, e);
            if (!e.Handled && e.EditValue != null) try { System.Diagnostics.Process.Start(e.EditValue.ToString()); } catch (Exception) { }
        }
        internal override BaseEdit CreateDefaultEditor() => new HyperLinkEdit();
        public override void Assign(RepositoryItem item) { base.Assign(item); if (item is RepositoryItemHyperLinkEdit h) { SingleClick = h.SingleClick; OpenLink = h.OpenLink; } }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        public override string EditorTypeName => "MemoEdit";
        public ScrollBars ScrollBars { get; set; }
        public bool WordWrap { get; set; } = true;
        internal override BaseEdit CreateDefaultEditor() => new MemoEdit();
    }
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, DateTime, DateTimeAdvancingCaret, Numeric, RegEx, Regular, Simple, Custom, TimeSpan, DateOnly, TimeOnly }
    public enum AutoCompleteType { Default, None, Strong, Optimistic }

    public class MaskProperties
    {
        public MaskType MaskType { get; set; }
        public string EditMask { get; set; } = "";
        public bool UseMaskAsDisplayFormat { get; set; }
        public AutoCompleteType AutoComplete { get; set; }
        public CultureInfo Culture { get; set; }
    }

    /// <summary>The newer mask settings API over the same mask: Set("mask", text) sets the edit mask.</summary>
    public class MaskSettings
    {
        readonly MaskProperties mask;
        public MaskSettings(MaskProperties mask) { this.mask = mask; }
        public void Set(string name, object value) { if (name == "mask") mask.EditMask = value as string ?? ""; }
    }
}
