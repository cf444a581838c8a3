/*
 * Lays out and paints one axis strip of a graph: tick marks, numeric labels, the axis line and an
 * optional zoom arrow image. OnLayout reads pixelRange, so SetDrawingLimits has to run before it.
 * OnLayout then measures the axis font, asks the Scale for divisions and blanks labels that would
 * overlap. OnPaint draws the divisions that OnLayout stored. The base class holds the state these
 * steps share and the overlap-hiding pass, AxisLayoutInLine supplies the label extents and the
 * drawing, and Drag and the zoom-arrow members turn mouse input into Scale calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using qualelia.Logging;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Base for axis layouts; subclasses decide the strip thickness, the pixel range and how labels
    /// are drawn, while the shared label-hiding pass relies on GetDivisionRects from the subclass.
    /// </summary>
    public abstract class AxisLayout
    {
        protected Axis axis;
        /// <summary>
        /// bAlignLeftOrTop puts the axis line at the near edge of the strip with ticks and text
        /// growing away from it; when false the whole arrangement is mirrored to the far edge.
        /// </summary>
        protected bool bAlignLeftOrTop; protected bool bVertical;
        /// <summary>
        /// -1 means no zoom arrow is shown; any other value is both a ZoomDirection and an index
        /// into the zoom image lists.
        /// </summary>
        protected internal int zoomArrowIndex;
        /// <summary>
        /// pixelRange is the usable length along the axis, set by SetDrawingLimits as the inner
        /// size minus one, and is the coordinate range handed to the Scale.
        /// </summary>
        protected internal int drawingOffset; public int pixelRange;
        protected GdiResources gdi; protected Size sizeFont;
        protected int tickSize;
        /// <summary>
        /// Filled by OnLayout with a length scale's pixel ranges; when it holds such a list,
        /// DrawNormalized draws the axis line only across those ranges.
        /// </summary>
        protected object tag;

        /// <summary>
        /// Produced by OnLayout; the overlap pass blanks Text in place, and a blank Text makes
        /// OnPaint draw only a tick.
        /// </summary>
        public Scale.Division[] divisions;

        public abstract int OnLayout(Graphics gfx, Scale scale);
        public abstract void SetDrawingLimits(Rectangle rectOuter, Rectangle rectInner);

        public abstract void OnPaint(Graphics gfx, Rectangle rect);

        public abstract AxisLayout Clone();

        protected AxisLayout(Axis axis, bool bVertical, bool bAlignLeftOrTop)
        {
            this.axis = axis;
            this.bVertical = bVertical;
            this.bAlignLeftOrTop = bAlignLeftOrTop;
            gdi = axis.gdi;
            zoomArrowIndex = -1;
        }

        public bool IsVertical { get { return bVertical; } }

        /// <summary>
        /// The returned sizes are index-aligned with divisions, which GetDivisionRects relies on;
        /// width is only ever raised to the widest label.
        /// </summary>
        protected List<SizeF> CalculateWidth(Graphics gfx, ref float width)
        {
            List<SizeF> sizes = new List<SizeF>(divisions.Length);
            foreach (Scale.Division d in divisions)
            {
                SizeF size = gfx.MeasureString(d.Text, gdi.fontAxis);
                width = Math.Max(width, size.Width);
                sizes.Add(size);
            }

            return sizes;
        }

        /// <summary>
        /// CalculateWidth needs to be called before this function!
        /// </summary>
        /// <param name="divSizes"></param>
        protected virtual PointF[] GetDivisionRects(List<SizeF> divSizes)
        {
            // Returning no extents makes HideOverlappingDivisionTexts stop early, so a layout
            // without an override never hides labels.
            return Array.Empty<PointF>();
        }

        /// <summary>
        /// Tolerance for the overlap tests: two labels count as colliding only when one intrudes
        /// more than this many pixels into the other.
        /// </summary>
        protected const float MaxOverlap = 4.0f; //pixels

        /// <summary>
        /// Hide the number texts that are too close to each other
        /// </summary>
        protected void HideOverlappingDivisionTexts(List<SizeF> divSizes)
        {
            // With zero or one division there is nothing to collide with.
            if (divSizes.Count <= 1) return;
            PointF[] points = GetDivisionRects(divSizes);
            if (points.Length == 0) return;
            // Labels after the first nonblank one are compared against its extent. If all are
            // blank, there is nothing to hide.
            int first = 0;
            while (first < divisions.Length)
            {
                if (!string.IsNullOrEmpty(divisions[first].Text))
                    break;
                ++first;
            }
            if (first >= divisions.Length) return;
            // Starting lastLeft at the first label's own X makes that label's test come out as
            // zero, so it is never hidden by the left-neighbour test.
            float lastLeft = points[first].X;
            // lastImportant is the index of the last kept AlwaysVisible label; nextImportant is
            // the next AlwaysVisible label ahead, so ordinary labels also give way to the priority
            // label that follows them.
            int lastImportant = -1;
            int nextImportant = GetNextPriorityDiv(first + 1);
            for (int i = 0; i < divisions.Length; i++)
            {
                Scale.Division d = divisions[i];
                PointF r = points[i];
                if (string.IsNullOrEmpty(d.Text))
                    continue;
                if (d.AlwaysVisible)
                {
                    //hide this one if it overlaps the last important one
                    if (lastImportant >= 0 && r.X - points[lastImportant].Y > MaxOverlap)
                    {
                        d.Text = string.Empty;
                        continue;
                    }
                    lastImportant = i;
                    nextImportant = GetNextPriorityDiv(i + 1);
                }
                else if (r.X - lastLeft > MaxOverlap || (nextImportant >= 0 && points[nextImportant].X - r.Y > MaxOverlap))
                {
                    // An ordinary label is dropped when it runs into the previous kept label or
                    // into the next AlwaysVisible one. Example with points from a decreasing axis:
                    // previous left edge 120, current right edge 126, so 126 - 120 = 6 > 4 and the
                    // label is hidden.
                    d.Text = string.Empty;
                    continue;
                }
                // Only kept labels advance lastLeft, so the next label is measured against the
                // last visible one, not against a blanked neighbour.
                lastLeft = r.Y;
            }
        }

        /// <summary>
        /// Returns -1 when no AlwaysVisible division follows, which turns off the look-ahead test
        /// in the hiding loop.
        /// </summary>
        protected int GetNextPriorityDiv(int startIndex)
        {
            for (int i = startIndex; i < divisions.Length; i++)
                if (divisions[i].AlwaysVisible) return i;
            return -1;
        }

        /// <summary>
        /// The mouse movement along the axis direction only is forwarded; a zero movement returns
        /// false without touching the scale.
        /// </summary>
        public virtual bool Drag(Scale scale, Point from, Point to)
        {
            int delta = bVertical ? to.Y - from.Y : to.X - from.X;
            if (delta != 0)
            {
                return scale.Drag(delta, pixelRange);
            }

            return false;
        }

        /// <summary>
        /// Only meaningful when zoomArrowIndex is not -1.
        /// </summary>
        public ZoomDirection ZoomDirection { get { return (ZoomDirection)zoomArrowIndex; } }

        /// <summary>
        /// Hit area of the zoom arrow; it matches where DrawNormalized puts the image, at (2, 2) on
        /// a vertical axis and 37 pixels in from the end on a horizontal one.
        /// </summary>
        public virtual Rectangle RectZoom
        {
            get
            {
                if (bVertical)
                    return new Rectangle(2, 2, 17, 35);
                else
                    return new Rectangle(pixelRange - 2 - 35, 2, 35, 17);
            }
        }

        /// <summary>
        /// Returns whether the index changed, so the caller can tell if the arrow's appearance
        /// differs from before.
        /// </summary>
        public bool SetZoomDirection(ZoomDirection newDirection)
        {
            int index = (int)newDirection;
            if (index == zoomArrowIndex) return false;
            zoomArrowIndex = index;
            return true;
        }
    }

    /// <summary>
    /// Axis drawn as a line with ticks and labels beside it, thickness derived from the font
    /// height.
    /// </summary>
    public class AxisLayoutInLine : AxisLayout
    {
        public AxisLayoutInLine(Axis axis, bool bVertical, bool bAlignLeftOrTop) : base(axis, bVertical, bAlignLeftOrTop) { }

        /// <summary>
        /// Draws in a frame where the axis runs along x for a horizontal axis and along y for a
        /// vertical one, with rect.Height always being the strip thickness, because OnPaint swaps
        /// width and height for vertical axes.
        /// </summary>
        private void DrawNormalized(Graphics gfx, Rectangle rect)
        {
            int right = rect.Height;
            // Minor ticks are two thirds of a major tick; with tickSize 4 a major tick spans 4
            // pixels and a minor one 2 (4 * 2 / 3 in integer math).
            int minorBegin = bAlignLeftOrTop ? tickSize * 2 / 3 : right - tickSize * 2 / 3;
            int majorBegin = bAlignLeftOrTop ? tickSize : right - tickSize;
            int axisPos = bAlignLeftOrTop ? 0 : right - 1;
            // When aligned to the far edge the text is placed a font height plus a tick away from
            // that edge, so it sits just inside the tick.
            int textAxisDist = bAlignLeftOrTop ? tickSize : right - sizeFont.Height - tickSize;

            StringFormat sf = new StringFormat { Alignment = StringAlignment.Center };
            Brush brush = gdi.brushText; // default
            // Labels of a Y axis take the axis custom color, otherwise the color of its first
            // channel; any other axis uses the default text brush.
            if (axis is YAxis)
            {
                YAxis ya = (YAxis)axis;
                if (ya.Config.UseCustomColor)
                    brush = gdi.GetCustomBrush(ya.Config.CustomColor);
                else if (ya.channelRefs.Count > 0)
                    brush = gdi.brushChannel[ya.channelRefs[0].ColorIndex];
            }
            // Labels may stick out half a tick past either end of the axis before they are
            // re-anchored.
            int halfTickSize = (int)(tickSize / 2.0f);
            if (bVertical)
            {
                //save
                Matrix backup = gfx.Transform;
                // Labels are rotated -90 degrees so they read upwards along a vertical axis.
                Matrix m = new Matrix();
                m.Rotate(-90, MatrixOrder.Append);

                foreach (Scale.Division d in divisions)
                {
                    int pos = d.Pos;
                    if (d.Text.Length > 0)
                    {
                        gfx.DrawLine(gdi.penAxis, majorBegin, pos, axisPos, pos);
                        SizeF textSizeF = gfx.MeasureString(d.Text, gdi.fontAxis);
                        // The rotation turns Far into text running down from the anchor and Near
                        // into text running up, so a label that would spill past the top is pinned
                        // at the top and grows downward, and one past the bottom is pinned at the
                        // bottom and grows upward.
                        if (pos - textSizeF.Width / 2.0f < -halfTickSize)
                        {
                            sf.Alignment = StringAlignment.Far;
                            pos = -halfTickSize;
                        }
                        else if (pos + textSizeF.Width / 2.0f > pixelRange + halfTickSize)
                        {
                            sf.Alignment = StringAlignment.Near;
                            pos = pixelRange + halfTickSize;
                        }
                        else
                        {
                            sf.Alignment = StringAlignment.Center;
                        }
                        // The matrix starts from the bare rotation rather than the current
                        // transform, which is why the strip offset rect.Left and rect.Top is added
                        // explicitly; restoring backup afterwards keeps the next line drawing
                        // unrotated.
                        Matrix mat = m.Clone();
                        mat.Translate(textAxisDist + rect.Left, pos + rect.Top, MatrixOrder.Append);
                        gfx.Transform = mat;
                        gfx.DrawString(d.Text, gdi.fontAxis, brush, 0, 0, sf);
                        gfx.Transform = backup;
                    }
                    else if (!d.Minor)
                        gfx.DrawLine(gdi.penAxis, majorBegin, pos, axisPos, pos);
                    else
                        gfx.DrawLine(gdi.penAxis, minorBegin, pos, axisPos, pos);
                }

                // A segmented axis draws its line only across its segments, leaving gaps between
                // them.
                ISegmentedAxis segmentedAxis = axis as ISegmentedAxis;
                if (segmentedAxis != null)
                {
                    foreach (ScaleSegment s in segmentedAxis.GetScaleSegments())
                    {
                        gfx.DrawLine(gdi.penAxis, axisPos, s.pixelBegin, axisPos, s.pixelEnd);
                    }
                }
                else if (axis is HdLengthAxis)
                {
                    List<KeyValuePair<float, float>> pairs = tag as List<KeyValuePair<float, float>>;
                    if (pairs != null)
                    {
                        foreach (KeyValuePair<float, float> pair in pairs)
                        {
                            gfx.DrawLine(gdi.penAxis, axisPos, pair.Key, axisPos, pair.Value);
                        }
                    }
                }
                else
                    gfx.DrawLine(gdi.penAxis, axisPos, 0, axisPos, pixelRange);

                // The arrow image sits at (2, 2), the same spot RectZoom reports.
                if (zoomArrowIndex >= 0)
                    gfx.DrawImageUnscaled(GdiResources.zoomVertical.Images[zoomArrowIndex],
                        2, 2);
            }
            else
            {
                foreach (Scale.Division d in divisions)
                {
                    int pos = d.Pos;
                    if (d.Text.Length > 0)
                    {
                        gfx.DrawLine(gdi.penAxis, pos, majorBegin, pos, axisPos);
                        SizeF textSizeF = gfx.MeasureString(d.Text, gdi.fontAxis);
                        // A label that would spill past the left end is pinned there and grows
                        // rightward (Near), and one past the right end is pinned there and grows
                        // leftward (Far); the others stay centred on their tick.
                        if (pos - textSizeF.Width / 2.0f < -halfTickSize)
                        {
                            sf.Alignment = StringAlignment.Near;
                            pos = -halfTickSize;
                        }
                        else if (pos + textSizeF.Width / 2.0f > pixelRange + halfTickSize)
                        {
                            sf.Alignment = StringAlignment.Far;
                            pos = pixelRange + halfTickSize;
                        }
                        else
                        {
                            sf.Alignment = StringAlignment.Center;
                        }
                        gfx.DrawString(d.Text, gdi.fontAxis, brush, pos, textAxisDist, sf);
                    }
                    else if (!d.Minor)
                        gfx.DrawLine(gdi.penAxis, pos, majorBegin, pos, axisPos);
                    else
                        gfx.DrawLine(gdi.penAxis, pos, minorBegin, pos, axisPos);
                }

                // Same line rules as the vertical branch, except that tag is used whenever it
                // holds a range list, without checking the axis type.
                ISegmentedAxis segmentedAxis = axis as ISegmentedAxis;
                if (segmentedAxis != null)
                {
                    foreach (ScaleSegment s in segmentedAxis.GetScaleSegments())
                    {
                        gfx.DrawLine(gdi.penAxis, s.pixelBegin, axisPos, s.pixelEnd, axisPos);
                    }
                }
                else
                {
                    List<KeyValuePair<float, float>> pairs = tag as List<KeyValuePair<float, float>>;
                    if (pairs != null)
                    {
                        foreach (KeyValuePair<float, float> pair in pairs)
                        {
                            gfx.DrawLine(gdi.penAxis, pair.Key, axisPos, pair.Value, axisPos);
                        }
                    }
                    else
                        gfx.DrawLine(gdi.penAxis, 0, axisPos, pixelRange, axisPos);
                }

                // Drawn 37 pixels in from the end so the 35-pixel image keeps a 2-pixel margin,
                // matching RectZoom.
                if (zoomArrowIndex >= 0)
                    gfx.DrawImageUnscaled(GdiResources.zoom.Images[zoomArrowIndex],
                        pixelRange - 35 - 2, 2);
            }
        }

        /// <summary>
        /// For a vertical axis drawingOffset is 1 - height; with an inner height of 101 this gives
        /// pixelRange 100 and drawingOffset -100, while a horizontal axis always gets offset 0.
        /// </summary>
        public override void SetDrawingLimits(Rectangle rectOuter, Rectangle rectInner)
        {
            if (bVertical)
            {
                pixelRange = rectInner.Height - 1;
                drawingOffset = 1 + rectInner.Top - rectInner.Bottom;
            }
            else
            {
                pixelRange = rectInner.Width - 1;
                drawingOffset = 0;
            }
        }

        public override int OnLayout(Graphics gfx, Scale scale)
        {
            // Metrics of a single digit set the tick length, half the digit width, which
            // DrawNormalized uses for tick and text placement.
            sizeFont = gfx.MeasureString("0", gdi.fontAxis).ToSize();
            tickSize = sizeFont.Width / 2;

            // The divisions replace any earlier ones; the out values are not used here.
            divisions = scale.CreateDivisions(axis, pixelRange, out _, out _);

            float width = sizeFont.Width; // width needed
            var divSizes = CalculateWidth(gfx, ref width);
            // Overlap hiding needs at least two labels; HideOverlappingDivisionTexts also checks
            // this itself.
            if (divisions.Length > 1)
            {
                HideOverlappingDivisionTexts(divSizes);
            }
            // A length scale can hide more divisions and supplies its pixel ranges, which
            // DrawNormalized then uses to draw the axis line piecewise.
            if (scale is HdLengthScale lengthScale)
            {
                HdLengthScale.HideDivisions(gfx, axis, divisions);
                tag = lengthScale.NoGapRangesPx;
            }

            // The returned strip thickness is one and a half font heights; with a 14-pixel font
            // this is 21.
            return sizeFont.Height * 3 / 2;
        }

        /// <summary>
        /// CalculateWidth needs to be called before this function!
        /// </summary>
        /// <param name="divSizes"></param>
        protected override PointF[] GetDivisionRects(List<SizeF> divSizes)
        {
            int count = divisions.Length;
            PointF[] points = new PointF[count];
            //first see if the divisions are increasing or decreasing
            if (!(count > 1 && divisions[0].Pos < divisions[count - 1].Pos))
            {
                // Decreasing positions, the order a non-reversed time axis produces, store (right
                // edge, left edge) directly; the first and last labels are pushed back inside
                // 0..pixelRange the way DrawNormalized re-anchors them. Example: pixelRange 200,
                // first label at 195 with width 20 gives 205 > 200, so it is stored as (200, 180).
                for (int i = 0; i < count; i++)
                {
                    Scale.Division d = divisions[i];
                    float halfWidth = divSizes[i].Width / 2f;
                    float right, left;
                    if (i == 0 && d.Pos + halfWidth > pixelRange)
                    {
                        right = pixelRange;
                        left = pixelRange - 2 * halfWidth;
                    }
                    else if (i == count - 1 && d.Pos - halfWidth < 0)
                    {
                        right = halfWidth * 2;
                        left = 0;
                    }
                    else
                    {
                        right = d.Pos + halfWidth;
                        left = d.Pos - halfWidth;
                    }
                    points[i] = new PointF(right, left);
                }
            }
            else
            {
                // Increasing positions are clamped the same way at the opposite ends.
                for (int i = 0; i < count; i++)
                {
                    Scale.Division d = divisions[i];
                    float halfWidth = divSizes[i].Width / 2f;
                    float right, left;
                    if (i == 0 && d.Pos - halfWidth < 0)
                    {
                        right = 0;
                        left = halfWidth * 2;
                    }
                    else if (i == count - 1 && d.Pos + halfWidth > pixelRange)
                    {
                        right = pixelRange - halfWidth * 2;
                        left = pixelRange;
                    }
                    else
                    {
                        right = d.Pos - halfWidth;
                        left = d.Pos + halfWidth;
                    }
                    // Negating both edges turns increasing order into the decreasing case, so one
                    // comparison rule, X of the current minus Y of the previous, works in both
                    // directions: a previous right edge at 110 and a current left edge at 104 give
                    // -104 - (-110) = 6 > 4, an overlap.
                    points[i] = new PointF(-right, -left);
                }
            }

            return points;
        }

        public override void OnPaint(Graphics gfx, Rectangle rect)
        {
            // Only a rectangle with both sides zero is skipped; a zero-width but tall rectangle is
            // still painted.
            if (rect.Width == 0 && rect.Height == 0)
            {
                garroVik.DebugFormat("AxisLayoutInLine tried to paint empty rectangle {0}", rect);
                return;
            }

            try
            {
                // save old matrix
                var backup = gfx.Transform;

                // Shifting the transform lets all drawing below use coordinates relative to the
                // strip's own corner.
                if (rect.Left != 0 || rect.Top != 0)
                {
                    var matrix = gfx.Transform.Clone();
                    matrix.Translate(rect.Left, rect.Top);
                    gfx.Transform = matrix;
                }

                gfx.FillRectangle(gdi.brushBackground, 0, 0, rect.Width, rect.Height);
                // A vertical strip swaps width and height so DrawNormalized can treat Height as
                // the thickness in both orientations.
                if (bVertical)
                    DrawNormalized(gfx, new Rectangle(rect.X, rect.Y, rect.Height, rect.Width));
                else
                    DrawNormalized(gfx, rect);

                gfx.Transform = backup;
            }
            catch (Exception exc)
            {
                // Paint failures are logged with the owning manager's name and not rethrown.
                garroVik.DebugFormat("{0}: AxisLayoutInLine.OnPaint for rect {1} failed with error {2}", axis.Manager.Name, rect, exc);
            }
        }

        /// <summary>
        /// Divisions, font metrics, tick size and tag are not copied, so the clone needs its own
        /// OnLayout before its labels can be drawn.
        /// </summary>
        public override AxisLayout Clone()
        {
            AxisLayoutInLine l = new AxisLayoutInLine(axis, bVertical, bAlignLeftOrTop)
            {
                drawingOffset = drawingOffset,
                pixelRange = pixelRange,
                zoomArrowIndex = zoomArrowIndex
            };
            return l;
        }

    }
}
