/*
 * Draws one orbit curve across a stack of planes, one plane per call. Add keeps a rolling window
 * of per-plane paint data, holding at most PlaneCount entries and dropping the oldest. The public
 * Paint lines that window up so the newest entry lands on the last plane. The private Paint then
 * draws the orbit trace, plus the reference circles, rotation arrow and centerline on the last
 * plane only, then keyphasor, speed-step and sensor marks. Every plot coordinate goes through
 * AxisBaseScale and AxisValueScale, with x and y pixels swapped when the base axis is vertical,
 * and drawing exceptions are logged instead of thrown.
 */
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Logging;
using cytaRio.Shared.Inspectra;

namespace qualelia.View.Orbit
{
    class OrbitPainter : Painter
    {
        /// <summary>
        /// Ordered oldest first: Add removes from index 0 and appends at the end, and Paint indexes
        /// into it relative to the plane count.
        /// </summary>
        protected List<OrbitPaintInfo> paintInfos;

        /// <summary>
        /// Multiples of half the orbit diameter. Indexes 0 to 3 are concentric circles, index 4
        /// also gets six spoke lines, and index 5 becomes the arrow arc. For a diameter of 10 the
        /// radii are 5, 3.75, 2.5, 1.25, 6.25 and 5.625.
        /// </summary>
        private static readonly float[] circleFactors = { 1.0f, 0.75f, 0.50f, 0.25f, 1.25f, 1.125f };
        /// <summary>
        /// Radial span of the sensor marks as multiples of the orbit radius: X and Y run from 1.04r
        /// to 1.20r, and the keyphasor mark runs from r to 1.05r.
        /// </summary>
        private const float sensorXYKFactorStart = 1.04f;
        private const float sensorXYFactorEnd = 1.20f;
        private const float sensorKFactorEnd = 1.05f;

        public OrbitPainter(Manager manager, ItemCurve curve)
            : base(manager, curve)
        {
            paintInfos = new List<OrbitPaintInfo>();
        }

        public static OrbitPainter Create(Manager manager, ItemCurve curve)
        {
            return new OrbitPainter(manager, curve);
        }

        protected SpecificOrbitSettings SpecificOrbitSettings =>
            this.curve.Settings.SpecificSettings as SpecificOrbitSettings;

        /// <summary>
        /// When PlaneCount is positive, the loop trims from the front until there is room for one
        /// more, so the count never exceeds PlaneCount after the add. With PlaneCount 3 and 3
        /// entries, one is removed and one appended. With PlaneCount 0 or less nothing is trimmed.
        /// </summary>
        public override void Add(CurveData curveData)
        {
            if (manager.LayoutManager.PlaneCount > 0)
                while (paintInfos.Count >= manager.LayoutManager.PlaneCount)
                    paintInfos.RemoveAt(0);
            paintInfos.Add(OrbitPaintInfo.Create(curveData, ImproveIsometricVisibility));
        }

        public override void Clear()
        {
            paintInfos.Clear();
        }

        protected bool ShowCenterline => this.SpecificOrbitSettings.ShowCenterline;

        /// <summary>
        /// Time-base averaging always hides the keyphasor, whatever the setting. The
        /// null-conditional chain means a curve without orbit client info simply falls through to
        /// the setting.
        /// </summary>
        protected bool ShowKeyphasor
        {
            get
            {
                var orbitInfo = (curve?.ClientInfo as OrbitClientInfo)?.OrbitInfo;
                var props = orbitInfo?.CalculationProperties;
                if (props != null && props.AveragingType == InspectraAveragingType.TimeBase)
                    return false;
                return this.SpecificOrbitSettings.ShowKeyphasor;
            }
        }

        /// <summary>
        /// SpeedStepBuffer returns a list for every non-orbit curve, so the null check only matters
        /// when an ItemOrbitCurve's own buffer is null.
        /// </summary>
        protected bool ShowSpeedSteps => this.SpecificOrbitSettings.EnableSpeedSteps && this.SpeedStepBuffer != null;

        protected bool ShowSpeedStepLabels =>
            this.SpecificOrbitSettings.ShowSpeedStepLabels && this.SpeedStepBuffer != null;

        /// <summary>
        /// Non-orbit curves get a fresh empty list on every read, so the speed-step loops draw
        /// nothing for them.
        /// </summary>
        protected List<SpeedStepPoint> SpeedStepBuffer
        {
            get
            {
                if (this.curve is ItemOrbitCurve orbitCurve)
                    return orbitCurve.SpeedStepBuffer;
                return new List<SpeedStepPoint>();
            }
        }

        protected bool ShowSensors => this.SpecificOrbitSettings.ShowSensors;

        protected Pen CenterlinePen => manager.ResManager.ManagedPen(CenterlineColor, CenterlinePenWidth);
        protected Brush CenterlineBrush => manager.ResManager.ManagedBrush(CenterlineColor, false, 0);
        protected Brush CenterlineInvertedBrush
        {
            get
            {
                // Inverts each RGB channel and forces full opacity, e.g. (255, 0, 0) becomes (0,
                // 255, 255). This is used for the dot at the newest centerline point.
                Color c = Color.FromArgb(255, CenterlineColor.R ^ 255, CenterlineColor.G ^ 255, CenterlineColor.B ^ 255);
                return manager.ResManager.ManagedBrush(c, false, 0);
            }
        }
        protected Brush KeyphasorBrush => manager.ResManager.ManagedBrush(KeyphasorColor, false, 0);
        protected Brush SpeedStepBrush => manager.ResManager.ManagedBrush(SpeedStepColor, false, 0);
        protected Pen SpeedStepPen => manager.ResManager.ManagedPen(SpeedStepColor, SpeedStepPenWidth);
        protected Pen SensorPen => manager.ResManager.ManagedPen(Color.Black, 11);
        protected Brush SensorBrush => manager.ResManager.ManagedBrush(Color.Black, false);
        protected Pen BackgroundCirclePen => manager.ResManager.ManagedPen(PrintHelper.Lighten(Color.Black), 1);

        /// <summary>
        /// Returns black when the curve's own ColorIndex is negative or the centerline index is
        /// past the end of colorPool; otherwise looks the centerline index up in the pool.
        /// </summary>
        protected Color CenterlineColor
        {
            get
            {
                int colorIndex = this.SpecificOrbitSettings.ColorIndexCenterline;
                if (curve.ColorIndex < 0 || colorIndex >= manager.Res.colorPool.Length)
                    return Color.Black;
                else
                    return manager.Res.colorPool[colorIndex];
            }
        }

        protected int CenterlinePenWidth => this.SpecificOrbitSettings.PenWidthCenterline;

        /// <summary>
        /// Same fallback rule as CenterlineColor, applied to the keyphasor color index.
        /// </summary>
        protected Color KeyphasorColor
        {
            get
            {
                int colorIndex = this.SpecificOrbitSettings.ColorIndexKeyphasor;
                if (curve.ColorIndex < 0 || colorIndex >= manager.Res.colorPool.Length)
                    return Color.Black;
                else
                    return manager.Res.colorPool[colorIndex];
            }
        }

        protected int KeyphasorPenWidth => this.SpecificOrbitSettings.PenWidthKeyphasor;

        protected int SpeedStepPenWidth => this.SpecificOrbitSettings.PenwidthSpeedsteps;

        /// <summary>
        /// Same fallback rule as CenterlineColor, applied to the speed-step color index.
        /// </summary>
        protected Color SpeedStepColor
        {
            get
            {
                int colorIndex = this.SpecificOrbitSettings.ColorIndexSpeedSteps;
                if (curve.ColorIndex < 0 || colorIndex >= manager.Res.colorPool.Length)
                    return Color.Black;
                else
                    return manager.Res.colorPool[colorIndex];
            }
        }

        /// <summary>
        /// Shifts the plane index by Count minus PlaneCount so the newest entry is drawn on the
        /// last plane. With PlaneCount 4 and 2 entries, the offset is -2: planes 0 and 1 map to -2
        /// and -1 and are skipped, plane 2 draws entry 0 and plane 3 draws entry 1. The unshifted
        /// index is kept for last-plane detection and pen choice.
        /// </summary>
        public override void Paint(Graphics gfx, int zIndex) //called for each plane
        {
            int originalzIndex = zIndex;
            zIndex += paintInfos.Count - manager.LayoutManager.PlaneCount;

            if (curve.IsActive())
            {
                if (zIndex >= 0 && zIndex < paintInfos.Count)
                {
                    try
                    {
                        Paint(gfx, paintInfos[zIndex], originalzIndex);
                    }
                    catch (OverflowException) { garroVik.Log(Level.Debug, "Orbit view: Painter.Paint -> OverflowException"); }
                }
            }
        }

        /// <summary>
        /// Returns early when either axis is missing. Drawing order sets the stacking, so later
        /// marks sit on top of the trace. Any exception is logged at debug level, which leaves that
        /// plane partly drawn.
        /// </summary>
        private void Paint(Graphics gfx, OrbitPaintInfo info, int originalzIndex)
        {
            if (AxisValue == null || AxisBase == null)
                return;
            try
            {
                bool bLastPlane = ((manager.LayoutManager.PlaneCount - 1) == originalzIndex);
                if (ShowOrbitOrCircle)
                    PaintOrbit(gfx, info, originalzIndex);
                if (bLastPlane)
                    PaintCircles(gfx, info.Diameter, info.Direction, manager.General.showAllCircles); //always draw circles for last plane

                if (bLastPlane && ShowCenterline)
                    PaintCenterline(gfx, curve.Buffer);
                if (ShowKeyphasor)
                    PaintKeyphasor(gfx, info);
                if (ShowSpeedSteps)
                {
                    // Labels go down before the dots, so the dots are painted over the text.
                    if (ShowSpeedStepLabels)
                        PaintSpeedLabels(gfx, SpeedStepBuffer);
                    PaintSpeedSteps(gfx, SpeedStepBuffer);
                }
                if (ShowSensors)
                    PaintSensors(gfx, info);
            }
            catch (Exception ex)
            {
                garroVik.DebugFormat("Exception during painting in the Orbit View: {0}", ex);
            }
        }

        //constant line thickness
        private void PaintCircles(Graphics gfx, double diameter, PaintDirection direction, bool bShowAllCircles)
        {
            // With a vertical base axis, every rectangle and line below swaps its x and y roles.
            bool baseVert = manager.LayoutManager.BaseAlign == Orientation.Vertical;
            double r = (diameter / 2);
            for (int i = 0; i < circleFactors.Length; i++)
            {
                double factor = circleFactors[i];
                double ar = factor * r;

                // Chooses which of +ar and -ar becomes the rectangle's corner coordinate,
                // depending on whether the axis flip setting matches the orientation.
                int top = AxisValueScale.TransformToPixel(AxisValue.Flipped == baseVert ? ar : -ar);
                int left = AxisBaseScale.TransformToPixel(AxisBase.Flipped == baseVert ? -ar : ar);
                // Sizes come from the continuous pixel distance across the full diameter. Math.Abs
                // keeps them positive on flipped axes.
                int width = (int)Math.Round(Math.Abs(AxisBaseScale.TransformToContinuousPixel(ar) - AxisBaseScale.TransformToContinuousPixel(-ar)));
                int height = (int)Math.Round(Math.Abs(AxisValueScale.TransformToContinuousPixel(ar) - AxisValueScale.TransformToContinuousPixel(-ar)));
                Rectangle rectangle;
                if (!baseVert)
                    rectangle = new Rectangle(left, top, width, height);
                else
                    rectangle = new Rectangle(top, left, height, width);
                // Index 0 is the full-diameter circle drawn with CirclePen. Indexes 1 to 4 appear
                // only when showAllCircles is set and use the lighter background pen. Zero-sized
                // rectangles are skipped.
                if (i != 5) //last circle: draw arrow instead
                {
                    bool big = (i == 0);
                    if ((bShowAllCircles || big) && rectangle.Width > 0 && rectangle.Height > 0)
                        gfx.DrawEllipse(big ? CirclePen : BackgroundCirclePen, rectangle);
                }
                else
                {
                    ArrowPainter.PaintArrow(gfx, direction, rectangle, BackgroundCirclePen);
                }
                // At index 4 (1.25r), six lines cross the zero point at 0, 30 and on up to 150
                // degrees. Each spans plus or minus the circle's full pixel width and height, so
                // it reaches twice that circle's pixel radius.
                if (i == 4) //speed step pointers
                {
                    int zeri = AxisBaseScale.TransformToPixel(0);
                    int zerr = AxisValueScale.TransformToPixel(0);
                    for (int j = 0; j < 6; j++)
                    {
                        // Converts j times 30 degrees to radians; j = 3 gives pi/2, a line along
                        // the value axis.
                        double angle = (Math.PI) * j * 30 / 180.0;
                        int dx = (int)(width * Math.Cos(angle));
                        int dy = (int)(height * Math.Sin(angle));
                        int x1 = dx + zeri;
                        int y1 = dy + zerr;
                        int x2 = -dx + zeri;
                        int y2 = -dy + zerr;
                        if (!baseVert)
                            gfx.DrawLine(BackgroundCirclePen, new Point(x1, y1), new Point(x2, y2));
                        else
                            gfx.DrawLine(BackgroundCirclePen, new Point(y1, x1), new Point(y2, x2));
                    }
                }
            }
        }

        /// <summary>
        /// Returns when there are no samples or the x and y arrays differ in length.
        /// </summary>
        private void PaintOrbit(Graphics gfx, OrbitPaintInfo info, int originalzIndex)
        {
            double[] xs = info.XValues;
            double[] ys = info.YValues;
            if (xs.Length == 0 || xs.Length != ys.Length)
                return;
            bool baseVert = manager.LayoutManager.BaseAlign == Orientation.Vertical;
            PointF[] p;
            // Four samples give 3 points here, leaving the trace open at the keyphasor dot. The
            // other branch gives 5 points, with p[4] repeating p[0] through the modulo.
            if (ShowKeyphasor) //if keyphasing shown, dont connect last point to first
            {
                p = new PointF[xs.Length - 1];
                for (int i = 0; i < xs.Length - 1; ++i)
                {
                    int x = AxisBaseScale.TransformToPixel(xs[i]);
                    int y = AxisValueScale.TransformToPixel(ys[i]);
                    p[i] = baseVert ? new PointF(y, x) : new PointF(x, y);
                }
            }
            else
            {
                p = new PointF[xs.Length + 1];
                for (int i = 0; i < xs.Length + 1; ++i)
                {
                    int x = AxisBaseScale.TransformToPixel(xs[i % xs.Length]);
                    int y = AxisValueScale.TransformToPixel(ys[i % ys.Length]);
                    p[i] = baseVert ? new PointF(y, x) : new PointF(x, y);
                }
            }
            // A single sample with the keyphasor shown yields an empty array.
            if (p.Length == 0)
                return;
            // The fill comes first so the outline is drawn over it.
            if (ImproveIsometricVisibility)
                gfx.FillPolygon(GetChartBrush(), p);
            gfx.DrawLines(GetMainPen(originalzIndex), p);
        }

        /// <summary>
        /// Uses the whole curve buffer, one center point per entry, and draws a polyline only when
        /// there are at least two. It then marks the last center with a dot of radius pen width +
        /// 1, so width 2 gives a 6 by 6 circle. A result that is not an InspectraOrbitResult makes
        /// the property access throw, which the calling Paint catches and logs.
        /// </summary>
        private void PaintCenterline(Graphics gfx, LinkedList<CurveData> list)
        {
            if (list.Count == 0)
                return;
            bool baseVert = manager.LayoutManager.BaseAlign == Orientation.Vertical;
            PointF[] p = new PointF[list.Count];
            int i = 0;
            foreach (CurveData curveData in list)
            {
                int x = AxisBaseScale.TransformToPixel((curveData.Result as InspectraOrbitResult).CenterX);
                int y = AxisValueScale.TransformToPixel((curveData.Result as InspectraOrbitResult).CenterY);
                p[i] = baseVert ? new PointF(y, x) : new PointF(x, y);
                ++i;
            }
            if (p.Length > 1)
                gfx.DrawLines(CenterlinePen, p);
            int r = CenterlinePenWidth + 1;
            Point pos = new Point((int)p[p.Length - 1].X, (int)p[p.Length - 1].Y);
            pos.Offset(-r, -r);
            gfx.FillEllipse(CenterlineInvertedBrush, new Rectangle(pos, new Size(2 * r, 2 * r)));
        }

        /// <summary>
        /// Marks the first sample with a dot of radius ceil(width / 2); width 3 gives r = 2 and a 4
        /// by 4 circle.
        /// </summary>
        private void PaintKeyphasor(Graphics gfx, OrbitPaintInfo info)
        {
            if (info.XValues.Length != info.YValues.Length)
                return;
            if (info.XValues.Length == 0)
                return;
            bool baseVert = manager.LayoutManager.BaseAlign == Orientation.Vertical;
            int r = (int)Math.Ceiling((KeyphasorPenWidth / 2.0));
            int x1 = AxisBaseScale.TransformToPixel(info.XValues[0]);
            int y1 = AxisValueScale.TransformToPixel(info.YValues[0]);
            Point pos = baseVert ? new Point(y1, x1) : new Point(x1, y1);
            pos.Offset(-r, -r);
            gfx.FillEllipse(KeyphasorBrush, new Rectangle(pos, new Size(2 * r, 2 * r)));
        }

        /// <summary>
        /// For each step that has both neighbouring results, interpolates linearly between the
        /// lower and upper orbit centers by Fraction. With f = 0.25, lower x 0 and upper x 4, x0 is
        /// 1. Steps missing either result are skipped.
        /// </summary>
        private void PaintSpeedSteps(Graphics gfx, List<SpeedStepPoint> points)
        {
            bool baseVert = manager.LayoutManager.BaseAlign == Orientation.Vertical;
            int r = (int)Math.Ceiling((SpeedStepPenWidth / 2.0));

            //calculate point on upper orbit plane
            for (int i = 0; i < points.Count; i++)
            {
                SpeedStepPoint speedStepPoint = points[i];
                if (speedStepPoint.LowerResult != null && speedStepPoint.UpperResult != null)
                {
                    double f = speedStepPoint.Fraction;
                    double x1 = speedStepPoint.LowerResult.CenterX;
                    double y1 = speedStepPoint.LowerResult.CenterY;
                    double x2 = speedStepPoint.UpperResult.CenterX;
                    double y2 = speedStepPoint.UpperResult.CenterY;
                    float x0 = (float)(f * x2 + (1 - f) * x1);
                    float y0 = (float)(f * y2 + (1 - f) * y1);

                    int x1pix = AxisBaseScale.TransformToPixel(x0);
                    int y1pix = AxisValueScale.TransformToPixel(y0);
                    Point pos = baseVert ? new Point(y1pix, x1pix) : new Point(x1pix, y1pix);
                    pos.Offset(-r, -r);
                    gfx.FillEllipse(SpeedStepBrush, new Rectangle(pos, new Size(2 * r, 2 * r)));
                }
            }
        }

        /// <summary>
        /// Uses the same interpolation as PaintSpeedSteps. The text starts 6 pixels along the base
        /// direction from the dot position, also shifted by -r. A speed of 1500 is written as
        /// "1500.00 RPM". The font is created per call and disposed at the end.
        /// </summary>
        private void PaintSpeedLabels(Graphics gfx, List<SpeedStepPoint> points)
        {
            bool baseVert = manager.LayoutManager.BaseAlign == Orientation.Vertical;
            int r = (int)Math.Ceiling((SpeedStepPenWidth / 2.0));
            Font font = new Font("Arial", 10);
            //calculate point on upper orbit plane
            for (int i = 0; i < points.Count; i++)
            {
                SpeedStepPoint speedStepPoint = points[i];
                if (speedStepPoint.LowerResult != null && speedStepPoint.UpperResult != null)
                {
                    double f = speedStepPoint.Fraction;
                    double lowerX = speedStepPoint.LowerResult.CenterX;
                    double lowerY = speedStepPoint.LowerResult.CenterY;
                    double upperX = speedStepPoint.UpperResult.CenterX;
                    double upperY = speedStepPoint.UpperResult.CenterY;
                    float sx = (float)(f * upperX + (1 - f) * lowerX);
                    float sy = (float)(f * upperY + (1 - f) * lowerY);

                    int xpix = AxisBaseScale.TransformToPixel(sx);
                    int ypix = AxisValueScale.TransformToPixel(sy);
                    Point pos = baseVert ? new Point(ypix + 6, xpix) : new Point(xpix + 6, ypix);
                    pos.Offset(-r, -r);

                    string label = speedStepPoint.Speed.ToString("f2") + " RPM";

                    gfx.DrawString(label, font, SpeedStepBrush, pos);
                }
            }
            font.Dispose();
        }

        /// <summary>
        /// With diameter 10 (r = 5), the X and Y marks run from 5.2 to 6.0 in plot units and the
        /// keyphasor mark from 5 to 5.25. Y and keyphasor angles are offset by 90 degrees, and only
        /// the keyphasor mark is drawn as an untitled tick.
        /// </summary>
        private void PaintSensors(Graphics gfx, OrbitPaintInfo info)
        {
            double r = info.Diameter / 2;
            double startXYRadius = sensorXYKFactorStart * r;
            double endXYRadius = sensorXYFactorEnd * r;
            double startKeyRadius = r;
            double endKeyRadius = sensorKFactorEnd * r;
            PaintSensor(gfx, info.AngleX, startXYRadius, endXYRadius, false, "X");
            PaintSensor(gfx, info.AngleY + 90, startXYRadius, endXYRadius, false, "Y");
            PaintSensor(gfx, info.AngleKeyPhasor + 90, startKeyRadius, endKeyRadius, true, "");
        }

        //angle in degrees, startRadius and endRadius in units used in orbit plot, using transform
        private void PaintSensor(Graphics gfx, double angle, double startRadius, double endRadius, bool bTick, string text)
        {
            //convert to radians
            angle = angle * Math.PI / 180.0;
            //normalize to [0, 2*PI]
            if (angle > 2 * Math.PI)
                angle -= 2 * Math.PI;
            // Start and end points lie on the same ray from the origin, in plot units, before
            // conversion to pixels.
            double startx = Math.Cos(angle) * startRadius;
            double starty = Math.Sin(angle) * startRadius;
            float px = AxisBaseScale.TransformToPixel(startx);
            float py = AxisValueScale.TransformToPixel(starty);

            double endx = Math.Cos(angle) * endRadius;
            double endy = Math.Sin(angle) * endRadius;
            float px2 = AxisBaseScale.TransformToPixel(endx);
            float py2 = AxisValueScale.TransformToPixel(endy);

            // The pen's width is changed only for the tick and put back right after drawing, so
            // the change does not persist on the pen object.
            Pen origPen = SensorPen;
            float origWidth = origPen.Width;
            if (bTick)
            {
                // The tick width is twice the segment's pixel length, clamped to 1 through 300; a
                // 4-pixel segment gives width 8.
                double diff = Math.Sqrt(Math.Pow(px - px2, 2) + Math.Pow(py - py2, 2));
                origPen.Width = (float)Math.Min(300.0, Math.Max(1.0, 2.0 * diff));
            }
            gfx.DrawLine(origPen, px, py, px2, py2);
            origPen.Width = origWidth;
            if (!string.IsNullOrEmpty(text))
            {
                Font font = new Font("Arial", 15);
                SizeF size = gfx.MeasureString(text, font);
                RectangleF textRect;
                // The label is placed by the ray's angle with a 5-pixel gap: 45 to 135 degrees
                // puts it above the end point, -45 to 45 to the right, 135 to 225 to the left, and
                // anything else below. An angle of 0 puts "X" right of its mark.
                if (angle >= 0.25 * Math.PI && angle <= 0.75 * Math.PI)
                {
                    textRect = new RectangleF(px2 - size.Width / 2, py2 - 5 - size.Height, size.Width, size.Height);
                }
                else if (angle >= -0.25 * Math.PI && angle <= 0.25 * Math.PI)
                {
                    textRect = new RectangleF(px2 + 5, py2 - size.Height / 2, size.Width, size.Height);
                }
                else if (angle >= 0.75 * Math.PI && angle <= 1.25 * Math.PI)
                {
                    textRect = new RectangleF(px2 - 5 - size.Width, py2 - size.Height / 2, size.Width, size.Height);
                }
                else
                {
                    textRect = new RectangleF(px2 - size.Width / 2, py2 + 5, size.Width, size.Height);
                }
                gfx.DrawString(text, font, SensorBrush, textRect);
                font.Dispose();
            }
        }
    }

    /// <summary>
    /// Draws the rotation indicator: a short arc near the top of the given rectangle with a
    /// two-stroke arrowhead at the end that matches the direction.
    /// </summary>
    internal class ArrowPainter
    {
        internal static void PaintArrow(Graphics gfx, PaintDirection direction, Rectangle rectangle, Pen p)
        {
            // GDI+ measures angles clockwise from +x, so start -80 with sweep -20 covers -80 to
            // -100 degrees, just above the center. The arrowhead below is drawn even when this arc
            // is skipped.
            if (rectangle.Width > 0 && rectangle.Height > 0)
                gfx.DrawArc(p, rectangle, -80, -20);
            // These are the offsets from the center to the arc end at 80 degrees from horizontal.
            // The half sizes use integer division.
            float wh = (float)(rectangle.Width / 2 * Math.Cos(80.0 * Math.PI / 180));
            float ht = (float)(rectangle.Height / 2 * Math.Sin(80.0 * Math.PI / 180));
            float length = 10;
            // Clockwise puts the two 10-pixel strokes at the right end of the arc; the other
            // branch puts them at the left end, mirrored.
            if (direction == PaintDirection.Clockwise)
            {
                PointF p2 = new PointF(rectangle.Left + rectangle.Width / 2 + wh, rectangle.Top + rectangle.Height / 2 - ht);
                PointF d2 = new PointF(p2.X - (float)(length * Math.Cos(40.0 * Math.PI / 180)), p2.Y - (float)(length * Math.Sin(40.0 * Math.PI / 180)));
                gfx.DrawLine(p, p2, d2);
                PointF r2 = new PointF(p2.X - (float)(length * Math.Cos(20.0 * Math.PI / 180)), p2.Y + (float)(length * Math.Sin(20.0 * Math.PI / 180)));
                gfx.DrawLine(p, p2, r2);
            }
            else
            {
                PointF d2 = new PointF(rectangle.Left + rectangle.Width / 2 - wh, rectangle.Top + rectangle.Height / 2 - ht);
                PointF p2 = new PointF(d2.X + (float)(length * Math.Cos(40.0 * Math.PI / 180)), d2.Y - (float)(length * Math.Sin(40.0 * Math.PI / 180)));
                gfx.DrawLine(p, d2, p2);
                PointF d = new PointF(d2.X + (float)(length * Math.Cos(20.0 * Math.PI / 180)), d2.Y + (float)(length * Math.Sin(20.0 * Math.PI / 180)));
                gfx.DrawLine(p, d2, d);
            }
        }
    }
}
