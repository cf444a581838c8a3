/*
 * Gathers marker shapes in one winding-mode GraphicsPath and fills them all with one FillPath
 * call. Subclasses only add their geometry around a centre point, sized by
 * ChannelPainterSymbol.HalfWidth. Paint can run repeatedly, Clear starts a new batch, and after
 * Dispose the path is null, so the instance can't be used again.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace qualelia.View.GraphMan
{
    internal abstract class SymbolPainter : IDisposable
    {
        protected GraphicsPath path;
        protected bool bSmooth;

        public abstract void AddSymbol(int x, int y);

        protected SymbolPainter()
        {
            // Winding fill makes overlapping markers fill as a union, where alternate fill would
            // leave their overlaps empty.
            path = new GraphicsPath(FillMode.Winding);
            bSmooth = true;
        }

        /// <summary>
        /// Antialiasing is switched on only for smoothed shapes, and the previous mode is restored
        /// afterwards.
        /// </summary>
        public void Paint(Graphics g, Brush fillBrush)
        {
            SmoothingMode state = g.SmoothingMode;
            if (bSmooth)
                g.SmoothingMode = SmoothingMode.AntiAlias;
            g.FillPath(fillBrush, path);
            if (bSmooth)
                g.SmoothingMode = state;
        }

        /// <summary>
        /// Replaces the path so markers that were already painted are not filled again.
        /// </summary>
        public void Clear()
        {
            path.Dispose();
            path = new GraphicsPath(FillMode.Winding);
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (path != null)
            {
                path.Dispose();
                path = null;
            }
        }

        #endregion
    }

    #region derived classes
    internal class SymbolPainterSquare : SymbolPainter
    {
        public SymbolPainterSquare()
        {
            bSmooth = false; // no smoothing for squares ...
        }

        public override void AddSymbol(int x, int y)
        {
            // An 8×8 axis-aligned square from (x-4, y-4) with integer corners.
            path.AddRectangle(new Rectangle(x - ChannelPainterSymbol.HalfWidth, y - ChannelPainterSymbol.HalfWidth, 2 * ChannelPainterSymbol.HalfWidth, 2 * ChannelPainterSymbol.HalfWidth));
        }
    }

    internal class SymbolPainterDiamond : SymbolPainter
    {
        public SymbolPainterDiamond()
        {
        }

        public override void AddSymbol(int x, int y)
        {
            // Diamond vertices top, right, bottom, left, 4 pixels from the centre.
            Point[] points = new Point[] { 
                new Point(x, y - ChannelPainterSymbol.HalfWidth), 
                new Point(x + ChannelPainterSymbol.HalfWidth, y), 
                new Point(x, y + ChannelPainterSymbol.HalfWidth), 
                new Point(x - ChannelPainterSymbol.HalfWidth, y)};
            path.AddPolygon(points);
        }
    }

    internal class SymbolPainterCircle : SymbolPainter
    {
        public SymbolPainterCircle()
        {
        }

        public override void AddSymbol(int x, int y)
        {
            path.AddEllipse(x - ChannelPainterSymbol.HalfWidth, y - ChannelPainterSymbol.HalfWidth, 2 * ChannelPainterSymbol.HalfWidth, 2 * ChannelPainterSymbol.HalfWidth);
        }
    }

    internal class SymbolPainterTriangle : SymbolPainter
    {
        /// <summary>
        /// Vertex offsets from the centre, fixed once per style and layout.
        /// </summary>
        Point p1, p2, p3;

        public SymbolPainterTriangle(ChannelPaintStyle style, bool bHorizontal)
        {
            // Vertical layout rotates the styles: TriangleLeft there uses the upward shape with
            // its apex at (0,-4), since device y grows downward.
            if (bHorizontal && style == ChannelPaintStyle.TriangleUp ||
                !bHorizontal && style == ChannelPaintStyle.TriangleLeft)
            {
                p1 = new Point(0, -ChannelPainterSymbol.HalfWidth);
                p2 = new Point(ChannelPainterSymbol.HalfWidth, ChannelPainterSymbol.HalfWidth);
                p3 = new Point(-ChannelPainterSymbol.HalfWidth, ChannelPainterSymbol.HalfWidth);
            }
            else if (bHorizontal && style == ChannelPaintStyle.TriangleDown ||
                !bHorizontal && style == ChannelPaintStyle.TriangleRight)
            {
                p1 = new Point(-ChannelPainterSymbol.HalfWidth, -ChannelPainterSymbol.HalfWidth);
                p2 = new Point(ChannelPainterSymbol.HalfWidth, -ChannelPainterSymbol.HalfWidth);
                p3 = new Point(0, ChannelPainterSymbol.HalfWidth);
            }
            else if (bHorizontal && style == ChannelPaintStyle.TriangleLeft ||
                !bHorizontal && style == ChannelPaintStyle.TriangleDown)
            {
                p1 = new Point(-ChannelPainterSymbol.HalfWidth, 0);
                p2 = new Point(ChannelPainterSymbol.HalfWidth, -ChannelPainterSymbol.HalfWidth);
                p3 = new Point(ChannelPainterSymbol.HalfWidth, ChannelPainterSymbol.HalfWidth);
            }
            else
            {
                // Covers horizontal TriangleRight and vertical TriangleUp: apex at (+4, 0), base
                // at x-4.
                p1 = new Point(ChannelPainterSymbol.HalfWidth, 0);
                p2 = new Point(-ChannelPainterSymbol.HalfWidth, ChannelPainterSymbol.HalfWidth);
                p3 = new Point(-ChannelPainterSymbol.HalfWidth, -ChannelPainterSymbol.HalfWidth);
            }
        }

        public override void AddSymbol(int x, int y)
        {
            // Shifts the stored offsets to the marker's centre.
            Point[] points = new Point[] { 
                new Point(p1.X + x, p1.Y + y), 
                new Point(p2.X + x, p2.Y + y), 
                new Point(p3.X + x, p3.Y + y)};
            path.AddPolygon(points);
        }
    }
    #endregion derived classes
}
