/*
 * Holds one marker line's geometry, style and frequency settings for an FFT view, and paints the
 * line, its grippers and its label with GDI+. The endpoints p1/p2 and gripper rectangles r1/r2 are
 * public fields assigned from outside the class. Paint copies them into paintedP1/paintedP2 and
 * lets the stack layer shift them for non-harmonic markers. PaintLabel and PointOnMarkerLine read
 * those painted endpoints, so Paint should run first in a frame for label clipping to use current
 * positions. The HGAP and VGAP gaps are read from the owning MarkerManager.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using qualelia.View.FFT.Tracking;

namespace qualelia.View.FFT
{
    public class Marker : IMarker
    {
        public MarkerType MarkerType;
        public TrackingData TrackingData;
        public bool IsInspectra;
        /// <summary>
        /// Read from the manager on every access, so all markers of one manager share the same gap;
        /// PaintLabel uses it as the horizontal room between the label box and its leader line.
        /// </summary>
        public int HGAP
        {
            get
            {
                return markerManager.HGAP;
            }
        }
        public int VGAP
        {
            get
            {
                return markerManager.VGAP;
            }
        }
        public DashStyle DashStyle;
        public bool Bold;
        public Color Color;
        public double Factor;
        public double OffsetFactor;
        public MarkerHarmonicsMode Mode;
        public Point p1;
        public Point p2;
        public Point paintedP1;
        public Point paintedP2;
        public Rectangle r1;
        public Rectangle r2;
        public bool showText;
        public bool gapLeft;
        public String text;
        public Rectangle rText;
        public int labelLevel;
        public Guid Id;
        public bool Collapsed;
        public int HarmonicMultiplier;
        public int SidebandMultiplier;
        private readonly MarkerManager markerManager;
        public bool IsMainInteractive
        {
            get
            {
                return this.MarkerType == MarkerType.InteractiveMainMarker;
            }
        }
        public bool IsMainTracking
        {
            get
            {
                return this.MarkerType == MarkerType.TrackingMainMarker;
            }
        }
        public bool IsHarmonic
        {
            get
            {
                // Values -1, 0 and 1 all count as not harmonic; only a magnitude of 2 or more
                // does.
                return HarmonicMultiplier > 1 || HarmonicMultiplier < -1;
            }
        }
        public bool IsSideBand
        {
            get
            {
                // NaN also counts as a sideband here, because NaN != 0 is true.
                return OffsetFactor != 0;
            }
        }
        public Utility.DynValueSettings FundamentalFrequency { get; set; }
        public Utility.DynValueSettings OffSet { get; set; }
        public Marker(MarkerManager m, Guid id, bool collapsed, MarkerType markerType, bool showText)
        {
            markerManager = m;
            Id = id;

            // Both settings and Factor start as NaN, so any arithmetic on them yields NaN until
            // real values are assigned.
            FundamentalFrequency = new Utility.DynValueSettings(double.NaN);
            OffSet = new Utility.DynValueSettings(double.NaN);
            FundamentalFrequency.ChannelId = "";

            Factor = double.NaN;
            OffsetFactor = 0;
            this.MarkerType = markerType;
            // Only tracking main markers get a TrackingData; for every other type it stays null.
            if (markerType == MarkerType.TrackingMainMarker)
            {
                TrackingData = new TrackingData();
            }
            this.showText = showText;
            Collapsed = collapsed;
        }

        /// <summary>
        /// False only when both the offset and the fundamental frequency report themselves static.
        /// </summary>
        public bool DependsOnSpeedOrDynamicSidebandOffset()
        {
            return !OffSet.IsStatic() || !FundamentalFrequency.IsStatic();
        }

        /// <summary>
        /// Swaps X and Y of both endpoints and both gripper rectangles, transposing the geometry;
        /// for example p1 (10,200) becomes (200,10). The flag it sets tells PaintLabel which
        /// coordinate of p1 to use.
        /// </summary>
        public void FlipAlign()
        {
            p1 = new Point(p1.Y, p1.X);
            p2 = new Point(p2.Y, p2.X);
            r1 = new Rectangle(r1.Y, r1.X, r1.Height, r1.Width);
            r2 = new Rectangle(r2.Y, r2.X, r2.Height, r2.Width);
            bMarkerPointsFlipped = true;
        }

        public void Paint(Graphics gfx, Brush brush, Pen pen, MarkerTriangleStackLayer markerStackLayer, out int pixelShift)
        {
            // Grippers are drawn only for the interactive main marker.
            if (IsMainInteractive)
            {
                gfx.FillRectangle(brush, r1);
                gfx.FillRectangle(brush, r2);
            }
            paintedP1 = p1;
            paintedP2 = p2;
            // Only non-harmonic markers go through the stack layer, which may move the painted
            // endpoints and report a shift; harmonics keep p1/p2 as they are and report a shift of
            // 0. p1/p2 themselves are never changed, so each paint starts from the unshifted
            // positions.
            if (HarmonicMultiplier >= -1 && HarmonicMultiplier <= 1)
            {
                markerStackLayer.ChangeMarkerPoints(this, ref paintedP1, ref paintedP2, out pixelShift);
            }
            else
            {
                pixelShift = 0;
            }
            gfx.DrawLine(pen, paintedP1, paintedP2);
        }

        public void PaintMarkerGripperOnly(Graphics gfx, Brush brush, Pen pen)
        {
            if (IsMainInteractive)
            {
                gfx.FillRectangle(brush, r1);
                gfx.FillRectangle(brush, r2);
            }
        }

        public bool bMarkerPointsFlipped = false;
        public void PaintLabel(Graphics gfx, Brush textBrush, Brush backBrush, Pen forePen, Font font, bool gfxTranslated, bool bContour)
        {
            if (showText && !string.IsNullOrEmpty(text))
            {
                Rectangle drawRect;
                if (gfxTranslated)
                {
                    // In translated graphics the box is drawn at the origin with width and height
                    // swapped, matching the rotated coordinate system.
                    drawRect = new Rectangle(0, 0, rText.Height, rText.Width);
                }
                else
                {
                    drawRect = rText;
                }

                int midY = drawRect.Y + (drawRect.Height / 2);

                if(bContour)
                {
                    // Takes p1.X after FlipAlign and p1.Y otherwise as the coordinate where the
                    // leader meets the box edge.
                    int xp1 = bMarkerPointsFlipped ? p1.X : p1.Y;
                    if (gfxTranslated)
                    {
                        // Measured from the right edge of rText in translated space; for example
                        // Right 300 and xp1 120 give 180.
                        xp1 = rText.Right - xp1;
                    }

                    // In contour mode the leader is drawn without checking PointOnMarkerLine.
                    if (gapLeft)
                    {
                        Point vertex = new Point(drawRect.Left + HGAP, midY);
                        gfx.DrawLine(forePen, new Point(drawRect.Left, xp1), vertex);
                    }
                    else
                    {
                        Point vertex = new Point(drawRect.Right - HGAP, midY);
                        gfx.DrawLine(forePen, vertex, new Point(drawRect.Right, xp1));
                    }
                }
                else
                {
                    //we jump to left/right, down a bit and then to the graph
                    int endY = midY + 3;
                    if (gapLeft)
                    {
                        Point vertex = new Point(drawRect.Left + HGAP, midY);
                        // Relies on paintedP1/paintedP2 from the last Paint; if the vertex lies
                        // outside the painted span, neither the leader nor the box is drawn.
                        if (PointOnMarkerLine(vertex))
                        {
                            gfx.DrawLine(forePen, new Point(drawRect.Left, endY), vertex);
                        }
                        else
                            return; //don't draw at all
                    }
                    else
                    {
                        Point vertex = new Point(drawRect.Right - HGAP, midY);
                        if (PointOnMarkerLine(vertex))
                        {
                            gfx.DrawLine(forePen, vertex, new Point(drawRect.Right, endY));
                        }
                        else
                            return; //don't draw at all
                    }
                }

                // Shrinks the box by the gap and, for a left gap, shifts it right so the leader
                // sits in the freed space; for example X 50, width 120 and HGAP 10 become X 60,
                // width 110.
                drawRect.Width -= HGAP;
                drawRect.X += gapLeft? HGAP: 0;

                gfx.FillRectangle(backBrush, drawRect);
                gfx.DrawString(text, font, textBrush, drawRect.Location);
                gfx.DrawRectangle(forePen, drawRect);
            }
        }

        #region IMarker Members

        public Color GetColor()
        {
            return Color;
        }

        public Point GetP1()
        {
            return p1;
        }

        public Point GetP2()
        {
            return p2;
        }

        /// <summary>
        /// Only the coordinate along the line's axis is tested, with both ends inclusive and the
        /// endpoint order ignored. For a vertical painted line (100,20)-(100,300), the point
        /// (5,150) returns true because only its Y is checked.
        /// </summary>
        public bool PointOnMarkerLine(Point point)
        {
            //returns true when the point can be displayed along the marker
            //so when one of the Points falls along the line
            if (paintedP1.X == paintedP2.X)
            {
                //marker is vertical
                if (paintedP1.Y < paintedP2.Y)
                {
                    return (point.Y >= paintedP1.Y && point.Y <= paintedP2.Y);
                }
                return (point.Y >= paintedP2.Y && point.Y <= paintedP1.Y);
            }
            // Any non-vertical line, even a slanted one, is tested by its X range alone.
            if (paintedP1.X < paintedP2.X)
            {
                return (point.X >= paintedP1.X && point.X <= paintedP2.X);
            }
            return (point.X >= paintedP2.X && point.X <= paintedP1.X);
        }

        public Guid GetGuid()
        {
            return Id;
        }

        public double GetHarmonicMultiplier()
        {
            // The int multiplier is widened to double.
            return HarmonicMultiplier;
        }

        public double GetOffsetFactor()
        {
            return OffsetFactor;
        }
        #endregion
    }
}
