// Stands in for DevExpress.Utils (DevExpress WinForms): appearances, enums, tooltips, image collections.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True = 0, False = 1, Default = 2 }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum WordWrap { Default, Wrap, NoWrap }
    public enum Trimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }
    public enum FormatType { None, Numeric, DateTime, Custom }
    public enum EditorShowMode { Default, MouseDown, MouseUp, Click, MouseDownFocused }
    public enum ToolTipAnchor { Default, Cursor, Object }
    public enum ToolTipType { Default, Standard, SuperTip, Flyout }
    public enum ToolTipLocation { Default, Fixed, BottomLeft, BottomCenter, BottomRight, TopLeft, TopCenter, TopRight, LeftTop, LeftCenter, LeftBottom, RightTop, RightCenter, RightBottom }
    public enum ToolTipIconType { None, Application, Asterisk, Error, Exclamation, Hand, Information, Question, Warning, WindLogo }

    /// <summary>Formats a value for display (Numeric/DateTime/Custom with a .NET format string).</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";
        public IFormatProvider Format { get; set; }

        public string GetDisplayText(object value)
        {
            if (value == null || value == DBNull.Value) return "";
            if (!string.IsNullOrEmpty(FormatString) && value is IFormattable f)
                return FormatString.Contains("{") ? string.Format(Format, FormatString, value) : f.ToString(FormatString, Format);
            return Convert.ToString(value);
        }
    }

    public class TextOptions
    {
        public static readonly TextOptions DefaultOptionsNoWrap = new TextOptions { WordWrap = WordWrap.NoWrap };
        public static readonly TextOptions DefaultOptionsMultiLine = new TextOptions { WordWrap = WordWrap.Wrap, VAlignment = VertAlignment.Top };
        public StringFormat GetStringFormat(TextOptions defaultOptions)
        {
            var t = new TextOptions { HAlignment = HAlignment, VAlignment = VAlignment, WordWrap = WordWrap == WordWrap.Default ? defaultOptions.WordWrap : WordWrap, Trimming = Trimming };
            if (t.VAlignment == VertAlignment.Default) t.VAlignment = defaultOptions.VAlignment;
            return t.GetStringFormat();
        }
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
        public WordWrap WordWrap { get; set; }
        public Trimming Trimming { get; set; }

        public StringFormat GetStringFormat()
        {
            var sf = new StringFormat(StringFormatFlags.NoWrap) { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter };
            if (WordWrap == WordWrap.Wrap) sf.FormatFlags = 0;
            sf.Alignment = HAlignment == HorzAlignment.Center ? StringAlignment.Center : HAlignment == HorzAlignment.Far ? StringAlignment.Far : StringAlignment.Near;
            if (VAlignment == VertAlignment.Top) sf.LineAlignment = StringAlignment.Near;
            else if (VAlignment == VertAlignment.Bottom) sf.LineAlignment = StringAlignment.Far;
            return sf;
        }
    }

    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseTextOptions { get; set; }
        public bool UseBorderColor { get; set; }
    }

    /// <summary>Colours, font and text layout of one visual element.</summary>
    public class AppearanceObject : IDisposable
    {
        Color backColor = Color.Empty, foreColor = Color.Empty, borderColor = Color.Empty;
        Font font;

        public AppearanceObject() { }
        public AppearanceObject(AppearanceObject source) { if (source != null) Assign(source); }

        public event EventHandler Changed;
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
        public Color BackColor { get => backColor; set { backColor = value; Options.UseBackColor = !value.IsEmpty; OnChanged(); } }
        public Color BackColor2 { get; set; } = Color.Empty;
        public Color ForeColor { get => foreColor; set { foreColor = value; Options.UseForeColor = !value.IsEmpty; OnChanged(); } }
        public Color BorderColor { get => borderColor; set { borderColor = value; Options.UseBorderColor = !value.IsEmpty; OnChanged(); } }
        public Font Font { get => font ?? Control.DefaultFont; set { font = value; Options.UseFont = value != null; OnChanged(); } }
        public Image Image { get; set; }
        public HorzAlignment HAlignment { get => TextOptions.HAlignment; set => TextOptions.HAlignment = value; }

        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        public virtual void Assign(AppearanceObject source)
        {
            backColor = source.backColor; foreColor = source.foreColor; borderColor = source.borderColor; font = source.font;
            BackColor2 = source.BackColor2; Image = source.Image;
            Options.UseBackColor = source.Options.UseBackColor; Options.UseForeColor = source.Options.UseForeColor;
            Options.UseFont = source.Options.UseFont; Options.UseTextOptions = source.Options.UseTextOptions;
            TextOptions.HAlignment = source.TextOptions.HAlignment; TextOptions.VAlignment = source.TextOptions.VAlignment;
            TextOptions.WordWrap = source.TextOptions.WordWrap;
            OnChanged();
        }

        /// <summary>Takes over the values set in <paramref name="source"/>.</summary>
        public void Combine(AppearanceObject source)
        {
            if (source == null) return;
            if (source.Options.UseBackColor) BackColor = source.BackColor;
            if (source.Options.UseForeColor) ForeColor = source.ForeColor;
            if (source.Options.UseFont) Font = source.Font;
            if (source.Options.UseTextOptions || source.TextOptions.HAlignment != HorzAlignment.Default) TextOptions.HAlignment = source.TextOptions.HAlignment;
        }

        public void Reset() { backColor = foreColor = borderColor = Color.Empty; font = null; Options.UseBackColor = Options.UseForeColor = Options.UseFont = false; OnChanged(); }
        public object Clone() => new AppearanceObject(this);
        public StringFormat GetStringFormat() => TextOptions.GetStringFormat();
        public StringFormat GetStringFormat(TextOptions defaultOptions) => TextOptions.GetStringFormat(defaultOptions);
        public static Font DefaultFont => Control.DefaultFont;
        public void DrawBackground(Drawing.GraphicsCache cache, Rectangle bounds) => FillRectangle(cache, bounds);
        public void DrawBackground(Graphics g, Drawing.GraphicsCache cache, Rectangle bounds) => FillRectangle(cache, bounds);
        public Color GetForeColor() => foreColor.IsEmpty ? SystemColors.WindowText : foreColor;
        public Color GetBackColor() => backColor.IsEmpty ? SystemColors.Window : backColor;
        public Font GetFont() => Font;
        public Brush GetBackBrush(Drawing.GraphicsCache cache) => new SolidBrush(GetBackColor());
        public Brush GetForeBrush(Drawing.GraphicsCache cache) => new SolidBrush(GetForeColor());

        public void FillRectangle(Drawing.GraphicsCache cache, Rectangle bounds)
        {
            using (var b = new SolidBrush(GetBackColor())) cache.Graphics.FillRectangle(b, bounds);
        }

        public void DrawString(Drawing.GraphicsCache cache, string text, Rectangle bounds) => DrawString(cache, text, bounds, GetStringFormat());
        public void DrawString(Drawing.GraphicsCache cache, string text, Rectangle bounds, StringFormat format)
        {
            using (var b = new SolidBrush(GetForeColor())) cache.Graphics.DrawString(text ?? "", Font, b, bounds, format);
        }
        public void DrawString(Drawing.GraphicsCache cache, string text, Rectangle bounds, Brush foreBrush)
        {
            cache.Graphics.DrawString(text ?? "", Font, foreBrush, bounds, GetStringFormat());
        }

        public SizeF CalcTextSize(Graphics g, string text, int width) => g.MeasureString(text ?? "", Font, width);
        public void Dispose() { }
    }

    public static class AppearanceHelper
    {
        /// <summary>Fills <paramref name="target"/> from the first appearance in the list that sets each value, then from the defaults.</summary>
        public static void Combine(AppearanceObject target, AppearanceObject[] sources, AppearanceDefault defaults = null)
        {
            target.Reset();
            for (int i = sources.Length - 1; i >= 0; i--) target.Combine(sources[i]);
            if (defaults == null) return;
            if (!target.Options.UseForeColor) target.ForeColor = defaults.ForeColor;
            if (!target.Options.UseBackColor) target.BackColor = defaults.BackColor;
            if (!target.Options.UseFont && defaults.Font != null) target.Font = defaults.Font;
        }
        public static void Combine(AppearanceObject target, AppearanceObject[] sources) => Combine(target, sources, null);
    }

    public class SerializableAppearanceObject : AppearanceObject
    {
        public SerializableAppearanceObject() { }
        public SerializableAppearanceObject(AppearanceObject source) : base(source) { }
    }

    public class AppearanceDefault
    {
        public AppearanceDefault() { }
        public AppearanceDefault(Color foreColor, Color backColor) { ForeColor = foreColor; BackColor = backColor; }
        public AppearanceDefault(Color foreColor, Color backColor, HorzAlignment hAlignment) : this(foreColor, backColor) { HAlignment = hAlignment; }
        public AppearanceDefault(Color foreColor, Color backColor, Color borderColor) : this(foreColor, backColor) { BorderColor = borderColor; }
        public AppearanceDefault(Color foreColor, Color backColor, Color borderColor, Font font) : this(foreColor, backColor, borderColor) { Font = font; }
        public Color BorderColor { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public HorzAlignment HAlignment { get; set; }
        public Font Font { get; set; }
    }

    /// <summary>Keyboard shortcut of a menu item or editor button.</summary>
    public class KeyShortcut
    {
        public static readonly KeyShortcut Empty = new KeyShortcut(Keys.None);
        public KeyShortcut() : this(Keys.None) { }
        public KeyShortcut(Keys key) { Key = key; }
        public Keys Key { get; }
        public bool IsExist => Key != Keys.None;
        public override string ToString() => IsExist ? new KeysConverter().ConvertToString(Key) : "";
    }

    public class ToolTipItem { public string Text { get; set; } public Image Image { get; set; } }
    public class ToolTipTitleItem : ToolTipItem { }

    public class SuperToolTip
    {
        public List<ToolTipItem> Items { get; } = new List<ToolTipItem>();
        public bool AllowHtmlText { get; set; }
        public int MaxWidth { get; set; }
        public void Setup(SuperToolTipSetupArgs args)
        {
            Items.Clear();
            if (!string.IsNullOrEmpty(args.Title.Text)) Items.Add(new ToolTipTitleItem { Text = args.Title.Text });
            if (!string.IsNullOrEmpty(args.Contents.Text)) Items.Add(new ToolTipItem { Text = args.Contents.Text });
        }
        public override string ToString() => string.Join(Environment.NewLine, Items.ConvertAll(i => i.Text));
    }

    public class SuperToolTipSetupArgs
    {
        public ToolTipItem Title { get; } = new ToolTipTitleItem();
        public ToolTipItem Contents { get; } = new ToolTipItem();
    }

    /// <summary>Images kept by index (an ImageList that keeps the images' own sizes).</summary>
    public class ImageCollection : Component
    {
        public ImageCollection() { }
        public ImageCollection(IContainer container) { container?.Add(this); }
        public Size ImageSize { get; set; } = new Size(16, 16);
        public ImageCollectionImages Images { get; } = new ImageCollectionImages();
        public Color TransparentColor { get; set; }
        public void AddImage(Image image) => Images.Add(image);
        public void AddImage(Image image, string name) => Images.Add(image, name);
        public void BeginInit() { }
        public void EndInit() { }
        public static Image GetImageListImage(object images, int index)
        {
            if (index < 0) return null;
            if (images is ImageCollection ic) return index < ic.Images.Count ? ic.Images[index] : null;
            if (images is ImageList il) return index < il.Images.Count ? il.Images[index] : null;
            return null;
        }
        public static bool IsImageListImageExists(object images, int index) => GetImageListImage(images, index) != null;
    }

    public class ImageCollectionImages : List<Image>
    {
        readonly List<string> keys = new List<string>();
        public new void Add(Image image) { base.Add(image); keys.Add(""); }
        public void Add(Image image, string name) { base.Add(image); keys.Add(name ?? ""); }
        public Image this[string name] { get { int i = keys.IndexOf(name); return i < 0 ? null : this[i]; } }
        public void SetKeyName(int index, string name) { while (keys.Count <= index) keys.Add(""); keys[index] = name; }
        public IList<string> Keys => keys;
    }

    public class DXMouseEventArgs : MouseEventArgs
    {
        public DXMouseEventArgs(MouseButtons buttons, int clicks, int x, int y, int delta) : base(buttons, clicks, x, y, delta) { }
        public DXMouseEventArgs(MouseEventArgs e) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta) { }
        public bool Handled { get; set; }
        public static DXMouseEventArgs GetMouseArgs(MouseEventArgs e) => e as DXMouseEventArgs ?? new DXMouseEventArgs(e);
        public static DXMouseEventArgs GetMouseArgs(Control control, EventArgs e)
        {
            if (e is MouseEventArgs me) return GetMouseArgs(me);
            Point p = control == null ? Control.MousePosition : control.PointToClient(Control.MousePosition);
            return new DXMouseEventArgs(Control.MouseButtons, 1, p.X, p.Y, 0);
        }
    }
}
