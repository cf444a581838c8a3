// Stands in for DevExpress.Utils.Drawing (DevExpress WinForms): graphics cache, object info args and painters, drawn with GDI+ / ControlPaint.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Drawing
{
    [Flags]
    public enum ObjectState { Normal = 0, Hot = 1, Pressed = 2, Disabled = 4, Selected = 8 }
    public enum SizeGripPosition { RightBottom, LeftBottom, RightTop, LeftTop }
    public enum IndicatorKind { Header, Row, Band, RowFooter, Footer }

    /// <summary>Graphics plus cached brushes and pens.</summary>
    public class GraphicsCache : IDisposable
    {
        readonly Dictionary<Color, SolidBrush> brushes = new Dictionary<Color, SolidBrush>();
        readonly Dictionary<Color, Pen> pens = new Dictionary<Color, Pen>();

        public GraphicsCache(Graphics g) { Graphics = g; }
        public GraphicsCache(PaintEventArgs e) : this(e.Graphics) { PaintArgs = e; }
        public GraphicsCache(DXPaintEventArgs e) : this(e.Graphics) { }

        public Graphics Graphics { get; set; }
        public PaintEventArgs PaintArgs { get; }
        public Rectangle ClipRectangle => Rectangle.Round(Graphics.ClipBounds);

        public SolidBrush GetSolidBrush(Color color)
        {
            if (!brushes.TryGetValue(color, out var b)) brushes[color] = b = new SolidBrush(color);
            return b;
        }
        public Pen GetPen(Color color)
        {
            if (!pens.TryGetValue(color, out var p)) pens[color] = p = new Pen(color);
            return p;
        }
        public Pen GetPen(Color color, int width) => new Pen(color, width);
        public Font GetFont(Font font, FontStyle style) => new Font(font, style);

        public void FillRectangle(Brush brush, Rectangle r) => Graphics.FillRectangle(brush, r);
        public void FillRectangle(Color color, Rectangle r) => Graphics.FillRectangle(GetSolidBrush(color), r);
        public void FillRectangle(Brush brush, RectangleF r) => Graphics.FillRectangle(brush, r);
        public void DrawRectangle(Pen pen, Rectangle r) => Graphics.DrawRectangle(pen, r);
        public void DrawLine(Pen pen, Point a, Point b) => Graphics.DrawLine(pen, a, b);
        public void DrawImage(Image image, Rectangle r) => Graphics.DrawImage(image, r);
        public void DrawImage(Image image, Point p) => Graphics.DrawImage(image, p);
        public void DrawImage(Image image, int x, int y) => Graphics.DrawImage(image, x, y);
        public void DrawString(string text, Font font, Brush brush, Rectangle r, StringFormat format) => Graphics.DrawString(text ?? "", font, brush, r, format);
        public void DrawString(string text, Font font, Brush brush, RectangleF r, StringFormat format) => Graphics.DrawString(text ?? "", font, brush, r, format);
        public void DrawString(string text, Font font, Brush brush, Rectangle r) => Graphics.DrawString(text ?? "", font, brush, r);
        public void DrawString(string text, Font font, Color color, Rectangle r, StringFormat format) => Graphics.DrawString(text ?? "", font, GetSolidBrush(color), r, format);
        public SizeF CalcTextSize(string text, Font font, StringFormat format, int maxWidth) => Graphics.MeasureString(text ?? "", font, maxWidth, format);
        public void Dispose()
        {
            foreach (var b in brushes.Values) b.Dispose();
            foreach (var p in pens.Values) p.Dispose();
            brushes.Clear(); pens.Clear();
        }
    }

    public class DXPaintEventArgs : PaintEventArgs
    {
        public DXPaintEventArgs(PaintEventArgs e) : base(e.Graphics, e.ClipRectangle) { }
    }

    /// <summary>Hands out a graphics to draw or measure on outside of paint events.</summary>
    public class GraphicsInfo
    {
        static readonly GraphicsInfo def = new GraphicsInfo();
        Bitmap bitmap;
        int count;
        public static GraphicsInfo Default => def;
        public GraphicsCache Cache { get; private set; }
        public Graphics Graphics => Cache?.Graphics;
        public Graphics AddGraphics(Graphics g)
        {
            if (count++ == 0)
            {
                if (g == null) { bitmap = new Bitmap(1, 1); g = Graphics.FromImage(bitmap); }
                Cache = new GraphicsCache(g);
            }
            return Cache.Graphics;
        }
        public void ReleaseGraphics()
        {
            if (count == 0 || --count > 0) return;
            if (bitmap != null) { Cache.Graphics.Dispose(); bitmap.Dispose(); bitmap = null; }
            Cache.Dispose(); Cache = null;
        }
    }

    public class ObjectInfoArgs
    {
        GraphicsCache cache;
        public ObjectInfoArgs() { }
        public ObjectInfoArgs(GraphicsCache cache) { this.cache = cache; }
        public ObjectInfoArgs(GraphicsCache cache, Rectangle bounds, ObjectState state) { this.cache = cache; Bounds = bounds; State = state; }
        public Rectangle Bounds { get; set; }
        public ObjectState State { get; set; }
        public GraphicsCache Cache { get => cache; set => cache = value; }
        public Graphics Graphics { get => cache?.Graphics; set => cache = value == null ? null : new GraphicsCache(value); }
        public object LookAndFeel { get; set; }
        public bool RightToLeft { get; set; }
        public virtual void OffsetContent(int x, int y) => Bounds = new Rectangle(Bounds.X + x, Bounds.Y + y, Bounds.Width, Bounds.Height);
    }

    public class StyleObjectInfoArgs : ObjectInfoArgs
    {
        public StyleObjectInfoArgs() { }
        public StyleObjectInfoArgs(GraphicsCache cache) : base(cache) { }
        public StyleObjectInfoArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance) : base(cache, bounds, ObjectState.Normal) { SetAppearance(appearance); }
        public StyleObjectInfoArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, ObjectState state) : base(cache, bounds, state) { SetAppearance(appearance); }
        public AppearanceObject Appearance { get; private set; } = new AppearanceObject();
        public void SetAppearance(AppearanceObject appearance) { Appearance = appearance ?? new AppearanceObject(); }
        public string Caption { get; set; }
    }

    public class HeaderObjectInfoArgs : StyleObjectInfoArgs
    {
        public Rectangle CaptionRect { get; set; }
    }

    public class IndicatorObjectInfoArgs : StyleObjectInfoArgs
    {
        public IndicatorObjectInfoArgs() { }
        public IndicatorObjectInfoArgs(Rectangle bounds, AppearanceObject appearance) : base(null, bounds, appearance) { }
        public int ImageIndex { get; set; } = -1;
        public string DisplayText { get; set; }
        public object ImageCollection { get; set; }
        public IndicatorKind Kind { get; set; }
        public bool IsRowIndicator => Kind == IndicatorKind.Row;
    }

    public class OpenCloseButtonInfoArgs : StyleObjectInfoArgs
    {
        public OpenCloseButtonInfoArgs(GraphicsCache cache) : base(cache) { }
        public OpenCloseButtonInfoArgs(GraphicsCache cache, Rectangle bounds, bool opened, AppearanceObject backAppearance, ObjectState state) : base(cache, bounds, backAppearance, state) { Opened = opened; }
        public bool Opened { get; set; }
    }


    public class CheckObjectInfoArgs : StyleObjectInfoArgs
    {
        public CheckObjectInfoArgs(AppearanceObject appearance) { SetAppearance(appearance); }
        public CheckState CheckState { get; set; }
        public HorzAlignment GlyphAlignment { get; set; }
        public DevExpress.XtraEditors.Controls.CheckStyles CheckStyle { get; set; }
        public bool AllowGrayed { get; set; }
        public Rectangle GlyphRect { get; set; }
        public Rectangle CaptionRect { get; set; }
    }

    public class SortedShapeObjectInfoArgs : StyleObjectInfoArgs
    {
        public bool Ascending { get; set; }
    }

    /// <summary>Draws one kind of object from its info args.</summary>
    public class ObjectPainter
    {
        public virtual void DrawObject(ObjectInfoArgs e)
        {
            if (e?.Graphics == null) return;
            if (e is StyleObjectInfoArgs s)
            {
                if (s.Appearance.Options.UseBackColor) s.Appearance.FillRectangle(e.Cache, e.Bounds);
                if (!string.IsNullOrEmpty(s.Caption)) s.Appearance.DrawString(e.Cache, s.Caption, e.Bounds);
            }
        }
        public virtual Rectangle CalcObjectMinBounds(ObjectInfoArgs e) => new Rectangle(e.Bounds.Location, new Size(16, 16));
        public virtual Rectangle CalcObjectBounds(ObjectInfoArgs e) => e.Bounds;
        public virtual Rectangle GetObjectClientRectangle(ObjectInfoArgs e) => e.Bounds;
        public virtual Rectangle CalcBoundsByClientRectangle(ObjectInfoArgs e, Rectangle client) => client;
        public static void DrawObject(GraphicsCache cache, ObjectPainter painter, ObjectInfoArgs info)
        {
            if (cache != null) info.Cache = cache;
            painter.DrawObject(info);
        }
    }

    public class StyleObjectPainter : ObjectPainter { }

    public class CheckObjectPainter : ObjectPainter
    {
        internal static Rectangle CalcGlyph(Rectangle bounds, HorzAlignment alignment)
        {
            var size = new Size(13, 13);
            int x = alignment == HorzAlignment.Center ? bounds.X + (bounds.Width - size.Width) / 2
                : alignment == HorzAlignment.Far ? bounds.Right - size.Width - 2 : bounds.X + 2;
            return new Rectangle(x, bounds.Y + (bounds.Height - size.Height) / 2, size.Width, size.Height);
        }
        public override void DrawObject(ObjectInfoArgs e)
        {
            if (!(e is CheckObjectInfoArgs c) || e.Graphics == null) return;
            var glyph = CalcGlyph(e.Bounds, c.GlyphAlignment);
            c.GlyphRect = glyph;
            ButtonState st = c.CheckState == CheckState.Checked ? ButtonState.Checked : ButtonState.Normal;
            if ((e.State & ObjectState.Disabled) != 0) st |= ButtonState.Inactive;
            if (c.CheckStyle == DevExpress.XtraEditors.Controls.CheckStyles.Radio) ControlPaint.DrawRadioButton(e.Graphics, glyph, st);
            else if (c.CheckState == CheckState.Indeterminate) ControlPaint.DrawMixedCheckBox(e.Graphics, glyph, ButtonState.Checked);
            else ControlPaint.DrawCheckBox(e.Graphics, glyph, st | ButtonState.Flat);
            if (!string.IsNullOrEmpty(c.Caption))
            {
                var r = new Rectangle(glyph.Right + 3, e.Bounds.Y, Math.Max(0, e.Bounds.Right - glyph.Right - 3), e.Bounds.Height);
                c.CaptionRect = r;
                c.Appearance.DrawString(e.Cache, c.Caption, r);
            }
        }
        public override Rectangle CalcObjectMinBounds(ObjectInfoArgs e) => new Rectangle(e.Bounds.Location, new Size(17, 17));
    }

    public static class CheckPainterHelper
    {
        public static CheckObjectPainter GetPainter(object lookAndFeel) => new CheckObjectPainter();
        public static CheckObjectPainter GetPainter(object lookAndFeel, DevExpress.XtraEditors.Controls.CheckStyles style) => new CheckObjectPainter();
    }

    public class OpenCloseButtonObjectPainter : ObjectPainter
    {
        public override void DrawObject(ObjectInfoArgs e)
        {
            if (e?.Graphics == null) return;
            var r = e.Bounds;
            var box = new Rectangle(r.X + (r.Width - 9) / 2, r.Y + (r.Height - 9) / 2, 8, 8);
            e.Graphics.FillRectangle(Brushes.White, box);
            e.Graphics.DrawRectangle(Pens.Gray, box);
            int my = box.Y + 4, mx = box.X + 4;
            e.Graphics.DrawLine(Pens.Black, box.X + 2, my, box.Right - 2, my);
            if (!(e is OpenCloseButtonInfoArgs o && o.Opened)) e.Graphics.DrawLine(Pens.Black, mx, box.Y + 2, mx, box.Bottom - 2);
        }
        public override Rectangle CalcObjectMinBounds(ObjectInfoArgs e) => new Rectangle(e.Bounds.Location, new Size(11, 11));
    }

    public class SortedShapeObjectPainter : ObjectPainter
    {
        public override void DrawObject(ObjectInfoArgs e)
        {
            if (e?.Graphics == null) return;
            var r = e.Bounds;
            int cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2;
            Point[] pts = e is SortedShapeObjectInfoArgs s && s.Ascending
                ? new[] { new Point(cx - 4, cy + 2), new Point(cx + 4, cy + 2), new Point(cx, cy - 2) }
                : new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) };
            e.Graphics.FillPolygon(Brushes.DimGray, pts);
        }
        public override Rectangle CalcObjectMinBounds(ObjectInfoArgs e) => new Rectangle(e.Bounds.Location, new Size(9, 9));
    }

    public class WindowsXPSortedShapeObjectPainter : SortedShapeObjectPainter { }

    public class IndicatorObjectPainter : ObjectPainter
    {
        public override void DrawObject(ObjectInfoArgs e)
        {
            if (e?.Graphics == null) return;
            e.Graphics.FillRectangle(SystemBrushes.Control, e.Bounds);
            ControlPaint.DrawBorder3D(e.Graphics, e.Bounds, Border3DStyle.Etched, Border3DSide.Right | Border3DSide.Bottom);
            if (e is IndicatorObjectInfoArgs ia)
            {
                var img = ImageCollection.GetImageListImage(ia.ImageCollection, ia.ImageIndex);
                if (img != null) e.Graphics.DrawImage(img, e.Bounds.X + (e.Bounds.Width - img.Width) / 2, e.Bounds.Y + (e.Bounds.Height - img.Height) / 2);
                if (!string.IsNullOrEmpty(ia.DisplayText)) ia.Appearance.DrawString(e.Cache, ia.DisplayText, e.Bounds);
            }
        }
    }

    public class HeaderObjectPainter : ObjectPainter
    {
        public override void DrawObject(ObjectInfoArgs e)
        {
            if (e?.Graphics == null) return;
            e.Graphics.FillRectangle(SystemBrushes.Control, e.Bounds);
            ControlPaint.DrawBorder3D(e.Graphics, e.Bounds, Border3DStyle.Etched, Border3DSide.Right | Border3DSide.Bottom);
            if (e is StyleObjectInfoArgs s && !string.IsNullOrEmpty(s.Caption))
                s.Appearance.DrawString(e.Cache, s.Caption, Rectangle.Inflate(e.Bounds, -3, 0));
        }
    }
}
