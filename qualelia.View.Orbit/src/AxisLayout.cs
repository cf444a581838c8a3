/*
 * Lays out and paints one axis band of an orbit view: tick positions and labels come from the
 * axis's current scale, and the band's thickness is measured from label sizes. DoLayout in each
 * subclass rebuilds the tick list, formats its labels, then runs InternalLayout, which measures
 * labels, thins crowded labels on linear scales and blanks colliding ones through CheckTicks.
 * Paint reads the tickSize and textWidth fields that InternalLayout stores, so DoLayout must run
 * before Paint whenever ticks or fonts change. Paint fills the band, draws a white strip between
 * the pixel images of the main axis's minimum-circle offset and its negation, then draws the axis
 * line, ticks and labels for the band's side.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace qualelia.View.Orbit
{
    /// <summary>
    /// Shared layout and painting for an axis; subclasses supply the parent axis and the way tick
    /// labels are formatted.
    /// </summary>
    internal abstract class AxisLayout
    {
        /// <summary>
        /// Length of a tick mark in pixels, half the width of the "]" glyph; set by InternalLayout
        /// and used by Paint.
        /// </summary>
        private int tickSize;
        /// <summary>
        /// Label extent along the axis that Paint centres horizontal labels on a vertical band
        /// with: the character height for a single nameless vertical axis, otherwise the widest
        /// label.
        /// </summary>
        private int textWidth;
        /// <summary>
        /// Replaced on every DoLayout by the scale's freshly computed ticks.
        /// </summary>
        protected DoubleTickList tickList;

        public abstract Axis Parent { get; }

        public AxisLayout(
            Orientation align,
            Position pos,
            bool flipped,
            Notation notation,
            int colorIndex)
        {
            Position = pos;
            Align = align;
            Flipped = flipped;
            Notation = notation;
            ColorIndex = colorIndex;

            tickList = new DoubleTickList();
        }

        public abstract bool DoLayout(Graphics gfx);

        /// <summary>
        /// Blanks tick labels that would overlap a label already accepted, walking ticks in list
        /// order so earlier labels win.
        /// </summary>
        protected void CheckTicks(Graphics gfx)
        {
            // With no ticks there is nothing to collide, and no unit label is added either.
            if (tickList.ticks.Count < 1) return;
            PointF range = new PointF();
            Font f = Parent.Manager.Res.scaledFontAxis.ActualFont;
            List<PointF> list = new List<PointF>();
            int first = 0;
            int last = Parent.Control.PixelRange;
            bool printLabel;

            if (Parent is AxisBase)
                printLabel = (Parent as AxisBase).CreateSettings().bShowLabel;
            else
                printLabel = (Parent as AxisValue).CreateSettings().LabelType != AxisValueLabelType.None;

            // The bracketed unit label goes in as a pseudo tick at index 0 with no tick mark, so
            // it claims its space first: at the far end of a horizontal axis, pixel 0 of a
            // vertical one.
            if (printLabel && (!string.IsNullOrEmpty(Label)))
            {
                DoubleTick plotTick = new DoubleTick(
                    (Parent.Layout.Align == Orientation.Horizontal) ? last : first,
                    double.NaN,
                    "t");
                plotTick.UpdateFixedLabel("[" + Label + "]");
                plotTick.drawTick = false;
                tickList.ticks.Insert(0, plotTick);
            }

            foreach (DoubleTick dt in tickList.ticks)
            {
                if (dt.Visible == false)
                    continue;

                float width;

                // Only horizontal labels on a vertical axis use their height as extent along the
                // axis; every other label runs along the axis.
                if (Parent.Layout.Align == Orientation.Horizontal || (!IsSingleNamelessVertical()))
                    width = gfx.MeasureString(dt.FixedLabel, f).Width;
                else
                    width = gfx.MeasureString(dt.FixedLabel, f).Height;

                // Centres the label on the tick, then clamps it inside 0..PixelRange. Example:
                // range 200, width 40, pos 190 gives max(0,170)=170, min(160,170)=160, so the span
                // is 160..200.
                range.X = Math.Min((last - width), Math.Max(first, dt.pos - width / 2));
                range.Y = range.X + width;

                // A label is accepted only if its span overlaps no span already accepted; spans
                // touching at an edge do not count as overlapping.
                int res = list.FindIndex(delegate(PointF r) { return (r.X < range.Y) && (r.Y > range.X); });
                if (res >= 0)
                {
                    dt.UpdateFixedLabel("");
                    // When the collision is with the first accepted span and Label is set, the
                    // tick mark is hidden too, not only its text.
                    if (res == 0 && (!string.IsNullOrEmpty(Label)))
                        dt.drawTick = false;
                }
                else
                    list.Add(range);
            }
        }

        /// <summary>
        /// Measures labels, thins and blanks them, stores tickSize and textWidth for Paint, and
        /// returns the band thickness in pixels across the axis.
        /// </summary>
        protected int InternalLayout(Graphics gfx)
        {
            Font f = Parent.Manager.Res.scaledFontAxis.ActualFont;
            SizeF size = gfx.MeasureString("]", f);
            Size oneChar = size.ToSize();
            tickSize = oneChar.Width / 2;
            List<DoubleTick> l = tickList.ticks;

            // Here labels are drawn horizontally beside a vertical axis, so the band must be as
            // wide as the widest label.
            if (IsSingleNamelessVertical())
            {
                // Floor of two character widths keeps the band usable when every label is short or
                // empty.
                float maxWidth = oneChar.Width * 2;
                foreach (DoubleTick dt in l)
                {
                    float t = maxWidth;
                    size = gfx.MeasureString(dt.FixedLabel, f);
                    maxWidth = Math.Max(t, size.Width);
                }

                if (Parent.CurrentScale is ScaleLin && (l).Count > 1)
                {
                    // Pixel spacing between linear ticks; labels need about 0.8 of a line height
                    // each, so skip is how many ticks share one label slot.
                    int ticksDist = (int)Math.Abs(Parent.Control.PixelRange / tickList.linTickFct);
                    int skip = (int)Math.Ceiling(oneChar.Height * 0.8 / ticksDist);
                    if (skip > 1)
                    {
                        // The counter counts down from linStartIndex and only ticks where it is a
                        // multiple of skip keep their label. Example: start 2, skip 2 gives
                        // 2,1,0,-1,-2, keeping the first, third and fifth.
                        int i = tickList.linStartIndex;
                        foreach (DoubleTick dt in l)
                            if (i-- % skip != 0) dt.UpdateFixedLabel("");
                    }
                }

                CheckTicks(gfx);

                // Horizontal labels occupy one line height along the vertical axis, which Paint
                // uses to centre them on their ticks.
                textWidth = oneChar.Height;
                return (int)Math.Ceiling(maxWidth + tickSize);
            }

            // Labels run along the axis here, so their widths set how much axis length each needs,
            // starting from one character width.
            float maxHeight = oneChar.Width;
            foreach (DoubleTick dt in tickList.ticks)
            {
                float t = maxHeight;
                size = gfx.MeasureString(dt.FixedLabel, f);
                maxHeight = Math.Max(t, size.Width);
            }

            if (Parent.CurrentScale is ScaleLin && (l).Count > 1)
            {
                // Unlike the branch above, the 0.8 factor shrinks the available tick spacing
                // rather than the label extent.
                int ticksDist = (int)Math.Abs(Parent.Control.PixelRange / tickList.linTickFct * 0.8);
                int skip = (int)Math.Ceiling(maxHeight / ticksDist);
                if (skip > 1)
                {
                    int i = tickList.linStartIndex;
                    foreach (DoubleTick dt in l)
                        if (i-- % skip != 0) dt.UpdateFixedLabel("");
                }
            }

            CheckTicks(gfx);

            textWidth = (int)Math.Ceiling(maxHeight);
            // Band thickness across the axis is one text line plus the tick mark plus one pixel.
            return oneChar.Height + tickSize + 1;
        }

        public int ColorIndex
        {
            get;
            set;
        }

        public Orientation Align
        {
            get;
            set;
        }

        public Position Position
        {
            get;
            set;
        }

        public Notation Notation
        {
            get;
            set;
        }

        public bool Flipped
        {
            get;
            set;
        }

        public DoubleTickList TickList
        {
            get { return tickList; }
        }

        public string Label
        {
            get;
            set;
        } = "";

        /// <summary>
        /// True for a vertical axis that IsAlone reports as alone and that has no Label; such an
        /// axis gets horizontal labels and a wider band.
        /// </summary>
        public bool IsSingleNamelessVertical()
        {
            return Align == Orientation.Vertical && Parent.IsAlone() && String.IsNullOrEmpty(Label);
        }

        /// <summary>
        /// Centres a span of the given width on pos, clamped to 0..PixelRange. Example: range 200,
        /// width 30: pos 5 gives 0, pos 195 gives 170, pos 100 gives 85.
        /// </summary>
        private int CalcTextPos(int pos, int width)
        {
            int last = Parent.Control.PixelRange;

            if (pos - width / 2 < 0)
                return 0;
            else if (last - pos < width / 2)
                return last - width;
            return pos - width / 2;
        }

        /// <summary>
        /// Saves the three quality settings, draws with fast non-antialiased settings, and restores
        /// them at the end so other painters on the same Graphics are unaffected.
        /// </summary>
        public virtual void Paint(Graphics gfx, Rectangle clientRect)
        {
            CompositingQuality sq = gfx.CompositingQuality;
            InterpolationMode im = gfx.InterpolationMode;
            SmoothingMode sm = gfx.SmoothingMode;

            gfx.CompositingQuality = CompositingQuality.HighSpeed;
            gfx.InterpolationMode = InterpolationMode.Low;
            gfx.SmoothingMode = SmoothingMode.None;

            ResourceManager rM = Parent.Manager.ResManager;
            ResourceSettings set = Parent.Manager.Res;

            // Labels and title use the palette colour at ColorIndex when it is non-negative,
            // otherwise the foreground colour; tick marks and the axis line always use the
            // foreground colour.
            Brush title = rM.ManagedBrush((ColorIndex >= 0) ? set.colorPool[ColorIndex] : set.foreColor, false);
            Pen ttick = rM.ManagedPen((ColorIndex >= 0) ? set.colorPool[ColorIndex] : set.foreColor);
            Pen tick = rM.ManagedPen(set.foreColor);
            Font f = set.scaledFontAxis.ActualFont;

            gfx.FillRectangle(rM.ManagedBrush(set.backColor, false), clientRect);

            int left = clientRect.Left;
            // Right and bottom are the last pixel inside the rectangle, so lines drawn on them
            // stay visible.
            int right = clientRect.Right - 1;
            int top = clientRect.Top;
            int bottom = clientRect.Bottom - 1;

            if (Align == Orientation.Horizontal)
            {
                // The offset of the minimum circle from the centre and its negation map to two
                // pixels; the white strip spans between them whatever their order.
                double d = Parent.Manager.AcManager.MainAxis.MinCircleValueToUse - Parent.Manager.AcManager.MainAxis.CenterValueToUse;
                int minCircle = Parent.CurrentScale.TransformToPixel(d);
                int maxCircle = Parent.CurrentScale.TransformToPixel(-d);
                int circleWidth = Math.Abs(maxCircle - minCircle);
                int circleHeight = clientRect.Width;

                gfx.FillRectangle(rM
                    .ManagedBrush(Color.White, false), new Rectangle(
                        left + Math.Min(minCircle, maxCircle),
                        top,
                        circleWidth,
                        circleHeight));

                // Band below the plot: axis line on the top edge, ticks hanging down, labels under
                // the ticks.
                if (Position == Position.BottomRight)
                {
                    gfx.DrawLine(tick, left, top, right, top);
                    foreach (DoubleTick dt in tickList.ticks)
                    {
                        if (dt.drawTick)
                            gfx.DrawLine(tick, left + dt.pos, top, left + dt.pos, top + tickSize);
                        gfx.DrawString(dt.FixedLabel, f, title,
                            left + CalcTextPos(dt.pos, (int)gfx.MeasureString(dt.FixedLabel, f).Width),
                                   top + tickSize - 1);
                    }
                }
                else
                {
                    // Band above the plot: axis line on the bottom edge, ticks pointing up, labels
                    // from the top edge.
                    gfx.DrawLine(tick, left, bottom, right, bottom);
                    foreach (DoubleTick dt in tickList.ticks)
                    {
                        if (dt.drawTick)
                            gfx.DrawLine(tick, left + dt.pos, bottom - tickSize, left + dt.pos, bottom);
                        gfx.DrawString(dt.FixedLabel, f, title,
                            left + CalcTextPos(dt.pos, (int)gfx.MeasureString(dt.FixedLabel, f).Width), top);
                    }
                }
            }
            else /* vertical */
            {
                double d = Parent.Manager.AcManager.MainAxis.MinCircleValueToUse - Parent.Manager.AcManager.MainAxis.CenterValueToUse;
                int minCircle = Parent.CurrentScale.TransformToPixel(d);
                int maxCircle = Parent.CurrentScale.TransformToPixel(-d);
                int circleWidth = clientRect.Width;
                int circleHeight = Math.Abs(maxCircle - minCircle);

                gfx.FillRectangle(rM.ManagedBrush(Color.White, false), new Rectangle(
                        left,
                        top + Math.Min(minCircle, maxCircle),
                        circleWidth,
                        circleHeight));

                if (Position == Position.TopLeft)
                {
                    gfx.DrawLine(tick, right, top, right, bottom);
                    // The band sits left of the plot, so the axis line is on its right edge and
                    // ticks point left.
                    if (IsSingleNamelessVertical())
                        foreach (DoubleTick dt in tickList.ticks)
                        {
                            if (dt.drawTick)
                                gfx.DrawLine(tick, right, top + dt.pos, right - tickSize, top + dt.pos);
                            gfx.DrawString(dt.FixedLabel, f, title,
                                left,
                                top + CalcTextPos(dt.pos, textWidth));
                        }
                    else
                    {
                        // Rotated labels need a per-label transform; the original is kept so each
                        // label starts from it and it is restored afterwards.
                        Matrix saveM = gfx.Transform;
                        foreach (DoubleTick dt in tickList.ticks)
                        {
                            if (dt.drawTick)
                                gfx.DrawLine(tick, right, top + dt.pos, right - tickSize, top + dt.pos);
                            if (dt.FixedLabel.Length > 0)
                            {
                                int w = (int)gfx.MeasureString(dt.FixedLabel, f).Width;

                                Matrix rotate = saveM.Clone();
                                // With Prepend, the rotation applies first and the translation
                                // second, so the text origin lands at the lower end of its centred
                                // span and the text runs upward after the 270-degree turn.
                                rotate.Translate(
                                    left + (int)(0.125 * f.Height),
                                    top + CalcTextPos(dt.pos, w) + w,
                                    MatrixOrder.Prepend);
                                rotate.Rotate(270, MatrixOrder.Prepend);
                                gfx.Transform = rotate;
                                gfx.DrawString(dt.FixedLabel, f, title, 0, 0);
                            }
                            // Restoring after every tick, labelled or not, leaves the next tick's
                            // line drawn with the original transform.
                            gfx.Transform = saveM;
                        }
                    }
                }
                else
                {
                    // The band sits right of the plot: axis line on its left edge, ticks pointing
                    // right, labels placed past the tick length.
                    gfx.DrawLine(tick, left, top, left, bottom);
                    if (IsSingleNamelessVertical())
                        foreach (DoubleTick dt in tickList.ticks)
                        {
                            if (dt.drawTick)
                                gfx.DrawLine(tick, left, top + dt.pos, left + tickSize, top + dt.pos);
                            gfx.DrawString(dt.FixedLabel, f, title,
                                left + tickSize + 1,
                                top + CalcTextPos(dt.pos, textWidth));
                        }
                    else
                    {
                        Matrix saveM = gfx.Transform;
                        foreach (DoubleTick dt in tickList.ticks)
                        {
                            if (dt.drawTick)
                                gfx.DrawLine(tick, left, top + dt.pos, left + tickSize, top + dt.pos);
                            if (dt.FixedLabel.Length > 0)
                            {
                                int w = (int)gfx.MeasureString(dt.FixedLabel, f).Width;

                                Matrix rotate = saveM.Clone();
                                rotate.Translate(
                                    left + (int)(0.125 * f.Height) + tickSize,
                                    top + CalcTextPos(dt.pos, w) + w,
                                    MatrixOrder.Prepend);
                                rotate.Rotate(270, MatrixOrder.Prepend);
                                gfx.Transform = rotate;
                                gfx.DrawString(dt.FixedLabel, f, title, 0, 0);
                                gfx.Transform = saveM;
                            }
                        }
                    }
                }
            }

            gfx.CompositingQuality = sq;
            gfx.InterpolationMode = im;
            gfx.SmoothingMode = sm;
        }
    }

    /// <summary>
    /// Layout for a value axis; labels are formatted to the axis's DecimalPlaces.
    /// </summary>
    internal class AxisValueLayout : AxisLayout
    {
        private readonly AxisValue parent;

        public AxisValueLayout(AxisValue parent,
                               Orientation align,
                               Position pos,
                               bool flipped,
                               Notation notation,
                               int colorIndex)
            : base(align, pos, flipped, notation, colorIndex)
        {
            this.parent = parent;
        }

        public override Axis Parent
        {
            get
            {
                return parent;
            }
        }

        public override bool DoLayout(Graphics gfx)
        {
            tickList = parent.CurrentScale.CalcTicks(parent);
            parent.CurrentScale.FormatWithPrecision(parent, parent.DecimalPlaces);

            // C# evaluates the left operand first, so LocalWidth is read before SetLocaLWidth runs
            // and the result is true when the width it returns differs from that earlier value.
            return !(parent.Control.LocalWidth == parent.Control.SetLocaLWidth(InternalLayout(gfx)));
        }
    }

    /// <summary>
    /// Layout for a base axis; labels use the scale's plain Format rather than a fixed precision.
    /// </summary>
    internal class AxisBaseLayout : AxisLayout
    {
        private readonly AxisBase parent;

        public AxisBaseLayout(AxisBase parent,
                              Orientation align,
                              Position pos,
                              bool flipped,
                              Notation notation,
                              int colorIndex)
            : base(align, pos, flipped, notation, colorIndex)
        {
            this.parent = parent;
        }

        public override Axis Parent
        {
            get
            {
                return parent;
            }
        }

        public override bool DoLayout(Graphics gfx)
        {
            tickList = parent.CurrentScale.CalcTicks(parent);
            // Formats the new ticks before InternalLayout measures them, since measuring and
            // blanking work on the formatted labels.
            parent.CurrentScale.Format(parent);

            return !(parent.Control.LocalWidth == parent.Control.SetLocaLWidth(InternalLayout(gfx)));
        }
    }
}
