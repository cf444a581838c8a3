// Stands in for DevExpress.XtraEditors.Controls (DevExpress WinForms): editor buttons, item collections, enums and editor events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public enum PopupCloseMode { Normal, Cancel, Immediate, CloseUpKey, ButtonClick }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, Ellipsis, Combo, Delete, OK, Plus, Minus, Redo, Undo, SpinUp, SpinDown, SpinLeft, SpinRight, DropDown, Search, Clear, Separator }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum CheckBoxStyle { Default, Custom, SvgCheckBox1, SvgCheckBox2, SvgRadio1, SvgRadio2, SvgStar1, SvgFlag1, SvgHeart1, SvgThumb1, SvgToggle1, SvgLock1 }
    public enum CheckStyles { Standard, Radio, UserDefined, Style1, Style2, Style3, Style4, Style5, Style6, Style7, Style8, Style9, Style10, Style11, Style12, Style13, Style14, Style15, Style16 }
    public enum StyleIndeterminate { Inactive, InactiveChecked, Unchecked, Checked, Grayed }
    public enum ExceptionMode { DisplayError, ThrowException, NoAction, Ignore }
    public enum ImageLocation { Default, MiddleLeft, MiddleCenter, MiddleRight, TopCenter, BottomCenter }

    public class EditorButtonImageOptions
    {
        public Image Image { get; set; }
        public ImageLocation Location { get; set; }
        public object ImageList { get; set; }
        public int ImageIndex { get; set; } = -1;
        public object SvgImage { get; set; }
    }

    /// <summary>A button on a ButtonEdit.</summary>
    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public EditorButton(ButtonPredefines kind, string caption) : this(kind) { Caption = caption; }
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, HorzAlignment imageAlignment, Image image)
            : this(kind, caption) { Width = width; Enabled = enabled; Visible = visible; IsLeft = isLeft; Image = image; }
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, HorzAlignment imageAlignment, Image image, KeyShortcut shortcut, SerializableAppearanceObject appearance, string toolTip, object tag, SuperToolTip superTip, bool enableImageTransparency)
            : this(kind, caption, width, enabled, visible, isLeft, imageAlignment, image) { Shortcut = shortcut; ToolTip = toolTip; Tag = tag; SuperTip = superTip; }
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, EditorButtonImageOptions imageOptions, KeyShortcut shortcut, SerializableAppearanceObject appearance, SerializableAppearanceObject appearanceHovered, SerializableAppearanceObject appearancePressed, SerializableAppearanceObject appearanceDisabled, string toolTip, object tag, SuperToolTip superTip, ToolTipAnchor toolTipAnchor)
            : this(kind, caption) { Width = width; Enabled = enabled; Visible = visible; IsLeft = isLeft; if (imageOptions != null) { ImageOptions.Image = imageOptions.Image; ImageOptions.ImageIndex = imageOptions.ImageIndex; ImageOptions.ImageList = imageOptions.ImageList; } Shortcut = shortcut; ToolTip = toolTip; Tag = tag; SuperTip = superTip; }
        public EditorButton(object tag, ButtonPredefines kind) : this(kind) { Tag = tag; }
        public EditorButton(ButtonPredefines kind, Image image, SuperToolTip superTip) : this(kind) { Image = image; SuperTip = superTip; }

        internal event EventHandler Changed;
        ButtonPredefines kind;
        string caption = "";
        bool visible = true, enabled = true;
        Image image;
        public ButtonPredefines Kind { get => kind; set { kind = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public string Caption { get => caption; set { caption = value ?? ""; Changed?.Invoke(this, EventArgs.Empty); } }
        public bool Visible { get => visible; set { visible = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public bool Enabled { get => enabled; set { enabled = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public Image Image { get => image ?? ImageOptions.Image; set { image = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public int Width { get; set; } = -1;
        public bool IsLeft { get; set; }
        public bool IsDefaultButton { get; set; }
        public string ToolTip { get; set; }
        public object Tag { get; set; }
        public SuperToolTip SuperTip { get; set; }
        public KeyShortcut Shortcut { get; set; } = KeyShortcut.Empty;
        public EditorButtonImageOptions ImageOptions { get; } = new EditorButtonImageOptions();
        public SerializableAppearanceObject Appearance { get; } = new SerializableAppearanceObject();
        public int Index => Collection?.IndexOf(this) ?? -1;
        public EditorButtonCollection Collection { get; internal set; }
        internal string GlyphText
        {
            get
            {
                if (!string.IsNullOrEmpty(Caption) && (Kind == ButtonPredefines.Glyph || Image == null)) return Caption;
                switch (Kind)
                {
                    case ButtonPredefines.Close: case ButtonPredefines.Delete: case ButtonPredefines.Clear: return "×";
                    case ButtonPredefines.Combo: case ButtonPredefines.DropDown: case ButtonPredefines.Down: case ButtonPredefines.SpinDown: return "▾";
                    case ButtonPredefines.Up: case ButtonPredefines.SpinUp: return "▴";
                    case ButtonPredefines.Left: case ButtonPredefines.SpinLeft: return "◂";
                    case ButtonPredefines.Right: case ButtonPredefines.SpinRight: return "▸";
                    case ButtonPredefines.Plus: return "+";
                    case ButtonPredefines.Minus: return "−";
                    case ButtonPredefines.OK: return "✓";
                    case ButtonPredefines.Search: return "⌕";
                    case ButtonPredefines.Glyph: return "";
                    default: return "…";
                }
            }
        }
    }

    public class EditorButtonCollection : CollectionBase, IEnumerable<EditorButton>
    {
        internal event EventHandler Changed;
        public EditorButton this[int index] => (EditorButton)List[index];
        public int Add(EditorButton button) => List.Add(button);
        public void AddRange(EditorButton[] buttons) { foreach (var b in buttons) List.Add(b); }
        public void Insert(int index, EditorButton button) => List.Insert(index, button);
        public void Remove(EditorButton button) => List.Remove(button);
        public bool Contains(EditorButton button) => List.Contains(button);
        public int IndexOf(EditorButton button) => List.IndexOf(button);
        public void Assign(EditorButtonCollection source)
        {
            InnerList.Clear();
            foreach (EditorButton b in source) { b.Collection = this; InnerList.Add(b); }
            Changed?.Invoke(this, EventArgs.Empty);
        }
        protected override void OnInsertComplete(int index, object value) { var b = (EditorButton)value; b.Collection = this; b.Changed += (s, e) => Changed?.Invoke(this, e); Changed?.Invoke(this, EventArgs.Empty); }
        protected override void OnRemoveComplete(int index, object value) => Changed?.Invoke(this, EventArgs.Empty);
        protected override void OnClearComplete() => Changed?.Invoke(this, EventArgs.Empty);
        IEnumerator<EditorButton> IEnumerable<EditorButton>.GetEnumerator() { foreach (EditorButton b in List) yield return b; }
    }

    public class ComboBoxItem
    {
        public ComboBoxItem() { }
        public ComboBoxItem(object value) { Value = value; }
        public object Value { get; set; }
        public override string ToString() => Convert.ToString(Value);
    }

    public class ComboBoxItemCollection : CollectionBase, IEnumerable<object>
    {
        internal event EventHandler Changed;
        int lockCount;
        public object this[int index] { get => List[index]; set => List[index] = value; }
        public int Add(object item) => List.Add(item);
        public void AddRange(object[] items) { BeginUpdate(); foreach (var i in items) List.Add(i); EndUpdate(); }
        public void AddRange(ICollection items) { BeginUpdate(); foreach (var i in items) List.Add(i); EndUpdate(); }
        public void Insert(int index, object item) => List.Insert(index, item);
        public void Remove(object item) => List.Remove(item);
        public bool Contains(object item) => List.Contains(item);
        public int IndexOf(object item) => List.IndexOf(item);
        public void BeginUpdate() => lockCount++;
        public void EndUpdate() { if (--lockCount <= 0) { lockCount = 0; Changed?.Invoke(this, EventArgs.Empty); } }
        public void Assign(ComboBoxItemCollection source) { BeginUpdate(); InnerList.Clear(); foreach (var i in source) InnerList.Add(i); EndUpdate(); }
        protected override void OnInsertComplete(int index, object value) { if (lockCount == 0) Changed?.Invoke(this, EventArgs.Empty); }
        protected override void OnRemoveComplete(int index, object value) { if (lockCount == 0) Changed?.Invoke(this, EventArgs.Empty); }
        protected override void OnClearComplete() { if (lockCount == 0) Changed?.Invoke(this, EventArgs.Empty); }
        protected override void OnSetComplete(int index, object oldValue, object newValue) { if (lockCount == 0) Changed?.Invoke(this, EventArgs.Empty); }
        IEnumerator<object> IEnumerable<object>.GetEnumerator() { foreach (var o in List) yield return o; }
    }

    public class ImageComboBoxItem
    {
        public ImageComboBoxItem() { }
        public ImageComboBoxItem(object value) { Value = value; Description = Convert.ToString(value); }
        public ImageComboBoxItem(object value, int imageIndex) : this(value) { ImageIndex = imageIndex; }
        public ImageComboBoxItem(string description, object value) { Description = description; Value = value; }
        public ImageComboBoxItem(string description, int imageIndex) { Description = description; ImageIndex = imageIndex; Value = description; }
        public ImageComboBoxItem(string description, object value, int imageIndex) : this(description, value) { ImageIndex = imageIndex; }
        public string Description { get; set; } = "";
        public object Value { get; set; }
        public int ImageIndex { get; set; } = -1;
        public object Tag { get; set; }
        public override string ToString() => Description;
    }

    public class ImageComboBoxItemCollection : ComboBoxItemCollection
    {
        public new ImageComboBoxItem this[int index] { get => (ImageComboBoxItem)base[index]; set => base[index] = value; }
        public int Add(ImageComboBoxItem item) => base.Add(item);
        public void AddRange(ImageComboBoxItem[] items) => base.AddRange(items);
        public void Add(string description, object value, int imageIndex) => base.Add(new ImageComboBoxItem(description, value, imageIndex));
        public ImageComboBoxItem GetItem(object value) { foreach (ImageComboBoxItem i in this) if (Equals(i.Value, value)) return i; return null; }
        public void AddEnum(Type enumType) { foreach (var v in Enum.GetValues(enumType)) Add(new ImageComboBoxItem(v.ToString(), v)); }
        public void AddEnum<T>() => AddEnum(typeof(T));
    }

    public class RadioGroupItem
    {
        public RadioGroupItem() { }
        public RadioGroupItem(object value, string description) { Value = value; Description = description; }
        public RadioGroupItem(object value, string description, bool enabled) : this(value, description) { Enabled = enabled; }
        public object Value { get; set; }
        public string Description { get; set; } = "";
        public bool Enabled { get; set; } = true;
        public object Tag { get; set; }
        public override string ToString() => Description;
    }

    public class RadioGroupItemCollection : List<RadioGroupItem>
    {
        public void Add(object value, string description) => Add(new RadioGroupItem(value, description));
        public int GetItemIndexByValue(object value) => FindIndex(i => Equals(i.Value, value));
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }
    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ChangingEventArgs : CancelEventArgs
    {
        public ChangingEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public ChangingEventArgs(object oldValue, object newValue, bool cancel) : this(oldValue, newValue) { Cancel = cancel; }
        public object OldValue { get; }
        public object NewValue { get; set; }
    }
    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

    public class CloseUpEventArgs : EventArgs
    {
        public CloseUpEventArgs(object value) : this(value, true) { }
        public CloseUpEventArgs(object value, bool accept) : this(value, accept, PopupCloseMode.Normal) { }
        public CloseUpEventArgs(object value, bool accept, PopupCloseMode closeMode) { Value = value; AcceptValue = accept; CloseMode = closeMode; }
        public object Value { get; set; }
        public bool AcceptValue { get; set; }
        public PopupCloseMode CloseMode { get; }
    }
    public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

    public class ClosedEventArgs : EventArgs
    {
        public ClosedEventArgs(PopupCloseMode closeMode) { CloseMode = closeMode; }
        public PopupCloseMode CloseMode { get; }
    }
    public delegate void ClosedEventHandler(object sender, ClosedEventArgs e);

    public class CustomDisplayTextEventArgs : EventArgs
    {
        public CustomDisplayTextEventArgs(object value, string displayText) { Value = value; DisplayText = displayText; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }
    public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);

    public class QueryDisplayTextEventArgs : EventArgs
    {
        public QueryDisplayTextEventArgs(object editValue, string displayText) { EditValue = editValue; DisplayText = displayText; }
        public object EditValue { get; }
        public string DisplayText { get; set; }
    }
    public delegate void QueryDisplayTextEventHandler(object sender, QueryDisplayTextEventArgs e);

    public class QueryResultValueEventArgs : EventArgs
    {
        public QueryResultValueEventArgs() { }
        public QueryResultValueEventArgs(object value) { Value = value; }
        public object Value { get; set; }
    }
    public delegate void QueryResultValueEventHandler(object sender, QueryResultValueEventArgs e);

    public class BaseContainerValidateEditorEventArgs : EventArgs
    {
        public BaseContainerValidateEditorEventArgs(object value) { Value = value; }
        public object Value { get; set; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; } = "";
    }
    public delegate void BaseContainerValidateEditorEventHandler(object sender, BaseContainerValidateEditorEventArgs e);

    public class InvalidValueExceptionEventArgs : EventArgs
    {
        public InvalidValueExceptionEventArgs(string errorText, Exception exception, object value) { ErrorText = errorText; Exception = exception; Value = value; }
        public InvalidValueExceptionEventArgs(string errorText, Exception exception) : this(errorText, exception, null) { }
        public string ErrorText { get; set; }
        public Exception Exception { get; }
        public object Value { get; }
        public ExceptionMode ExceptionMode { get; set; } = ExceptionMode.DisplayError;
        public string WindowCaption { get; set; } = "Error";
        public string WindowText => ErrorText;
    }
    public delegate void InvalidValueExceptionEventHandler(object sender, InvalidValueExceptionEventArgs e);

    public class ConvertEditValueEventArgs : EventArgs
    {
        public ConvertEditValueEventArgs(object value) { Value = value; }
        public object Value { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void ConvertEditValueEventHandler(object sender, ConvertEditValueEventArgs e);

    public class OpenLinkEventArgs : EventArgs
    {
        public OpenLinkEventArgs(object editValue) { EditValue = editValue; }
        public object EditValue { get; set; }
        public bool Handled { get; set; }
    }
    public delegate void OpenLinkEventHandler(object sender, OpenLinkEventArgs e);
}
