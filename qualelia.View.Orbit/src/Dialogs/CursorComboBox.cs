/*
 * An owner-drawn combo box that paints each entry either as an image from its image list or as a
 * small cursor symbol in CursorColor: a square, a downward or upward triangle, or a horizontal
 * dashed line. OnDrawItem draws the image when the item's ImageIndex is zero or more, and
 * otherwise calls PaintItem, which centres the symbol in the item bounds. CursorComboItem holds
 * each entry's choice, and its constructors pair the drawing type with a matching line style.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Drawing2D = System.Drawing.Drawing2D;

namespace qualelia.View.Orbit.Dialogs
{
    class CursorComboBox : ComboBox
    {
        /// <summary>
        /// Half the symbol's side in pixels; a centre of (50,10) gives a square from (46,6) to
        /// (54,14).
        /// </summary>
        const int SymbolWidth = 4;
        ImageList imgs = new ImageList();

        public CursorComboBox()
            : base()
        {
            // Owner-draw fixed mode makes the control raise OnDrawItem for every entry, so the
            // symbols replace plain text.
            this.DrawMode = DrawMode.OwnerDrawFixed;
        }
        public ImageList ImageList
        {
            get { return imgs; }
            set { imgs = value; }
        }

        public Color CursorColor { get; set; }
              

        public void PaintItem(Graphics g, Rectangle rect, CursorComboItem item)
        {
            // Saved so the antialiasing switched on for line items is undone at the end.
            Drawing2D.SmoothingMode sm = g.SmoothingMode;
            // Width / 2 is integer division before the float conversion, so a width of 61 puts the
            // centre 30 pixels in.
            float x = rect.X + rect.Width / 2;
            float y = rect.Y + rect.Height / 2;
            Drawing2D.GraphicsPath p = new Drawing2D.GraphicsPath();
            switch (item.CursorDrawing)
            {
                case CursorDrawingType.Rectangle:
                    p.AddRectangle(new RectangleF(x - SymbolWidth, y - SymbolWidth, SymbolWidth * 2, SymbolWidth * 2));
                    break;
                case CursorDrawingType.TriangleDown:
                    p.AddPolygon(new PointF[] { 
                        new PointF(x - SymbolWidth, y - SymbolWidth),
                        new PointF(x + SymbolWidth, y - SymbolWidth),
                        new PointF(x, y + SymbolWidth) });
                    break;
                case CursorDrawingType.TriangleUp:
                    p.AddPolygon(new PointF[] { 
                        new PointF(x, y - SymbolWidth),
                        new PointF(x + SymbolWidth, y + SymbolWidth),
                        new PointF(x - SymbolWidth, y + SymbolWidth) });
                    break;
                default:
                    // Line items and other types get no path, so the fill below is skipped for
                    // them.
                    p = null;
                    g.SmoothingMode = Drawing2D.SmoothingMode.AntiAlias;
                    break;
            }

            // A line item whose style is None falls through both branches and draws nothing.
            if (item.CursorDrawing == CursorDrawingType.LineStyle && item.LineStyle != DashStyleExtended.None)
            {
                using (Pen pen = new Pen(CursorColor))
                {
                    Drawing2D.DashStyle style = DashStyleGetter.GetDashStyle(item.LineStyle);
                    pen.DashStyle = style;
                    pen.Width = 3;
                    // The graphics state is saved before clipping so the 3-pixel pen stays inside
                    // this item, and later drawing is not clipped.
                    Drawing2D.GraphicsState state = g.Save();
                    g.SetClip(rect);
                    g.DrawLine(pen, (float)rect.Left, y, (float)rect.Right, y);
                    g.Restore(state);
                }
            }
            else if (p != null)
            {
                using (SolidBrush sb = new SolidBrush(CursorColor))
                {
                    g.FillPath(sb, p);
                }
            }

            g.SmoothingMode = sm;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            e.DrawFocusRectangle();

            // An index of -1 gets only the background and the focus rectangle.
            if (e.Index >= 0)
            {
                CursorComboItem item = Items[e.Index] as CursorComboItem;
                if (item != null)
                {
                    if (item.ImageIndex >= 0)
                    {
                        // Centres the image horizontally: left edge plus half the item width minus
                        // half the image width, aligned to the top.
                        ImageList.Draw(e.Graphics, e.Bounds.Left + e.Bounds.Width / 2 - imgs.ImageSize.Width / 2, e.Bounds.Top, item.ImageIndex);
                    }
                    else
                    {
                        PaintItem(e.Graphics, e.Bounds, item);
                    }
                }
            }
            base.OnDrawItem(e);
        }

    }

    class CursorComboItem
    {
        public Color Color { get; set; } = Color.White;
        /// <summary>
        /// A value of -1 means no image, so OnDrawItem falls back to PaintItem.
        /// </summary>
        public int ImageIndex { get; set; } = -1;

        public CursorComboItem()
        {
        }

        public CursorComboItem(CursorDrawingType cursorDrawing)
        {
            CursorDrawing = cursorDrawing;
            LineStyle = DashStyleExtended.None;
        }

        public CursorComboItem(DashStyleExtended lineStyle)
        {
            CursorDrawing = CursorDrawingType.LineStyle;
            LineStyle = lineStyle;
        }

        public CursorComboItem(int imageIndex, CursorDrawingType cursorDrawing)
        {
            ImageIndex = imageIndex;
            CursorDrawing = cursorDrawing;
            LineStyle = DashStyleExtended.None;
        }

        public CursorDrawingType CursorDrawing
        {
            get;
            set;
        }
        public DashStyleExtended LineStyle
        {
            get;
            set;
        }
    }

}
