/*
 * Holds a data value (x, y) found on a marker, its pixel location, a small diamond glyph and an
 * optional label box, and paints them. Setting Location rebuilds the diamond, so the glyph always
 * follows the position, with a size fixed at construction. The subclasses add view-specific data:
 * amplitude for contour views, an extra value for slices and a record index for scatter views.
 * StackMarkerValue and MarkersInSidebandsResult are separate holders; the latter scales a value by
 * a harmonic factor.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace qualelia.View.FFT
{
    public class MarkerValue
    {
        private Point location;
        private readonly GraphicsPath diamond;

        public double x;
        public double y;
        public string text;
        public Rectangle rText;
        public Color Color;
        public IMarker Marker;
        /// <summary>
        /// Half-width of the diamond in pixels: 3 by default, 5 when bBig is set.
        /// </summary>
        protected int size;
        private const int defaultSize = 3;
        private const int bigSize = 5;


        public MarkerValue(double x, double y, int px_x, int px_y, Color color, IMarker marker, bool bBig)
        {
            // Size has to be set before Location, because the Location setter reads it to build
            // the diamond.
            size = bBig ? bigSize : defaultSize;
            text = "";
            diamond = new GraphicsPath();
            this.x = x;
            this.y = y;
            Location = new Point(px_x, px_y);
            this.Color = color;
            Marker = marker;
        }

        public void Paint(Graphics gfx, Brush brush, Pen pen, bool checkPointOnMarkerLine = true)
        {
            // With the check on, Marker must be non-null; the glyph is skipped when its location
            // lies outside the marker's painted span.
            if (checkPointOnMarkerLine && !Marker.PointOnMarkerLine(location))
            {
                return;
            }
            // int.MaxValue in either coordinate marks a location that is not drawn.
            if (location.X == int.MaxValue || location.Y == int.MaxValue)
            {
                return;
            }
            // The catch rethrows unchanged, so GDI+ errors still reach the caller.
            try
            {
                gfx.FillPath(brush, diamond);
                gfx.DrawPath(pen, diamond);
            }
            catch (Exception)
            {
                throw;
            }
            
        }

        /// <summary>
        /// Same as Paint without the marker-line check.
        /// </summary>
        public void PaintContour(Graphics gfx, Brush brush, Pen pen)
        {
            if (location.X == int.MaxValue || location.Y == int.MaxValue)
            {
                return;
            }
            
            try
            {
              gfx.FillPath(brush, diamond);
              gfx.DrawPath(pen, diamond);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public Point Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
                // Five points, the last repeating the first to close the outline; for location
                // (40,60) and size 3 they are (37,60), (40,63), (43,60), (40,57), (37,60).
                Point[] p = new Point[5];
                p[0] = new Point(value.X - size, value.Y);
                p[1] = new Point(value.X, value.Y + size);
                p[2] = new Point(value.X + size, value.Y);
                p[3] = new Point(value.X, value.Y - size);
                p[4] = new Point(value.X - size, value.Y);
                diamond.Reset();
                diamond.AddLines(p);
            }
        }

        public void PaintLabel(Graphics gfx, Brush textBrush, Brush backBrush, Pen forePen, Font font, bool paintAlways = false)
        {
            // Unlike Paint, a null Marker is tolerated here, and paintAlways skips the span check
            // altogether.
            if (!paintAlways && Marker != null && !Marker.PointOnMarkerLine(location))
            {
                return;
            }

            // The leader runs from the location to the middle of the box edge facing it; for
            // example location X 80 with rText.X 100 goes to the left edge.
            gfx.DrawLine(forePen, location, new Point(location.X < rText.X ? rText.Left : rText.Right, rText.Top + rText.Height / 2));
            gfx.FillRectangle(backBrush, rText);
            gfx.DrawString(text, font, textBrush, rText.Location);
            gfx.DrawRectangle(forePen, rText);
        }
    }

    public class SpectrumMarkerValue : MarkerValue
    {
        public SpectrumMarkerValue(double x_frequency, double y_amplitude, int px_x, int px_y, Color color, IMarker marker)
            : base(x_frequency, y_amplitude, px_x, px_y, color, marker, false)
        {
        }
    }

    public class ContourMarkerValue : MarkerValue
    {
        public double Amplitude;

        public ContourMarkerValue(double x_frequency, double y_plane, double amplitude,
            int px_x, int px_y, Color color, IMarker marker, bool bBig)
            : base(x_frequency, y_plane, px_x, px_y, color, marker, bBig)
        {
            Amplitude = amplitude;
        }
        public SpectrumMarkerValue GetSpectrumMarkerValue()
        {
            // Uses Amplitude as the spectrum y value; the diamond sits at pixel (0,0) until
            // Location is set.
            return new SpectrumMarkerValue(x, Amplitude, 0, 0, Color, Marker);
        }
    }

    public class DummySliceMarkerValue : MarkerValue
    {
        public DummySliceMarkerValue(Color color, IMarker marker)
            : base(double.NaN, 0, 0, 0, color, marker, false)
        {
        }
    }

    public class SliceMarkerValue : MarkerValue
    {
        public double OtherValue;

        public SliceMarkerValue(double x, double y, int px_x, int px_y, double othervalue, Color color, IMarker marker)
            : base(x, y, px_x, px_y, color, marker, false)
        {
            OtherValue = othervalue;
        }
    }

    public class ScatterMarkerValue : MarkerValue
    {
        public int Record;

        public ScatterMarkerValue(double x, double y, int px_x, int px_y, int record, Color color, IMarker marker)
            : base(x, y, px_x, px_y, color, marker, false)
        {
            Record = record;
        }
    }

    public class StackMarkerValue
    {
        public double X;
        public IMarker Marker;

        public StackMarkerValue(double x, IMarker marker)
        {
            X = x;
            Marker = marker;
        }
    }

    public class MarkersInSidebandsResult
    {
        public MarkerDefinition MarkerDefinition;
        public double MarkerValue;
        public int HarmonicFactor;

        public MarkersInSidebandsResult(MarkerDefinition markerDefinition, double markerValue, int harmonicFactor)
        {
            MarkerDefinition = markerDefinition;
            MarkerValue = markerValue;
            HarmonicFactor = harmonicFactor;
        }

        public double SpecificMarkerValue
        {
            get
            {
                // A factor above 1 multiplies and one below -1 divides by its magnitude; -1
                // through 1 leave the value unchanged. For example 50 with factor 3 gives 150, and
                // with -2 gives 25.
                if (HarmonicFactor > 1)
                {
                    return MarkerValue * HarmonicFactor;
                }
                else if (HarmonicFactor < -1)
                {
                    return MarkerValue / -HarmonicFactor;
                }
                return MarkerValue;
            }
        }
    }
}
