/*
 * Draws one channel of a graph plotted against length, or its text, by walking data iterators and
 * passing positions and values to an IPainter. The caller sets InvalidRange and, if needed,
 * ShiftStartPoint first. Init then builds the value, text, dynamic color and dynamic width
 * iterators for one channel and dimension. Iterate then uses whichever of those iterators exist to
 * pick a drawing loop. The numeric loops stop at the length axis' reference position and can
 * redraw every sample individually when DrawSingleSamples is set. The text loop maps each text
 * time onto the length axis.
 */
using System;
using System.Linq;
using qualelia.Client.Data;
using qualelia.Logging;

namespace qualelia.View.GraphMan
{
    using TimeRange = qualelia.Client.Data.TimeRange;
    internal class GraphPainterIteratorHdLength : IGraphPainterIterator
    {
        readonly Graph graph;

        /// <summary>
        /// Range of time to redraw; Init reads data only for this range, widened backwards by
        /// startShiftLength.
        /// </summary>
        TimeRange invalidRange;

        /// <summary>
        /// Distance in length units that Init moves the read start back before InvalidRange.Begin;
        /// set by ShiftStartPoint.
        /// </summary>
        long startShiftLength;

        /// <summary>
        /// Iterators built by Init; only the ones that exist decide which drawing loop Iterate
        /// runs.
        /// </summary>
        HdLengthIterator itValue;

        HdLengthIterator itColor;

        HdLengthIterator itWidth;

        HdTextIterator itTextValue;

        public GraphPainterIteratorHdLength(Graph graph)
        {
            this.graph = graph;
        }

        #region IGraphPainterIterator Members

        public TimeRange InvalidRange
        {
            get { return invalidRange; }
            set
            {
                invalidRange.Begin = value.Begin;
                // Forces the range to be at least one millisecond (10000 ticks) long; e.g. Begin =
                // End = 500 gives End = 10500, so an empty or reversed range still reads data.
                invalidRange.End = Math.Max(value.End, value.Begin + TimeSpan.FromMilliseconds(1).Ticks);
            }
        }

        public bool DrawSingleSamples { get; set; }

        public TimeRange HardRange
        {
            // Reports an unbounded range and ignores assignments, so no hard limit applies to this
            // iterator.
            get { return new TimeRange(Int64.MinValue, Int64.MaxValue); }
            set { }
        }

        public long XReference
        {
            // Always Int64.MaxValue, and assignments are ignored; the numeric loops read their
            // reference from the graph's length axis.
            get { return Int64.MaxValue; }
            set { }
        }

        public void ShiftStartPoint(double xSize)
        {
            // The fractional part of xSize is dropped by the cast.
            startShiftLength = (long)xSize;
        }

        public bool Init(ChannelRef chanRef, int dimIndex)
        {
            // Cleared first so iterators from a previous channel are not kept when this channel
            // yields no data.
            itValue = null;
            itColor = null;
            itWidth = null;
            itTextValue = null;

            TimeRange tempRange = new TimeRange(invalidRange.Begin, invalidRange.End);

            if (!chanRef.IsText)
            {
                HdLengthChannelData data;

                if (chanRef.IsVector)
                {
                    HdVectorChannelRef vecChanRef = chanRef as HdVectorChannelRef;

                    data = vecChanRef?.GetData(dimIndex) as HdLengthChannelData;
                }
                else
                {
                    data = chanRef.GetData() as HdLengthChannelData;
                }

                var it = data?.HdLengthIterator;
                if (it != null)
                {
                    // Finds the sample at the start time, steps back startShiftLength in length,
                    // and uses that sample's time as the new read start. For example, a shift of
                    // 200 starts reading 200 length units before the visible start, so the line
                    // enters from the left edge.
                    it.GotoX(tempRange.Begin);
                    it.GotoL(it.L - startShiftLength);

                    tempRange.Begin = it.X;

                    // Read may adjust tempRange, and the style iterators below read with the
                    // adjusted range.
                    itValue = data.Read(ref tempRange) as HdLengthIterator;
                }
            }
            else
            {
                ITextChannelData data = chanRef.GetTextData();
                if (data != null)
                {
                    // Text data is read over the unshifted range, because only the numeric branch
                    // moves tempRange.Begin.
                    itTextValue = data.Read(tempRange) as HdTextIterator;
                }
            }

            // Copied before the color read, because that read may change tempRange; width then
            // reads with the same range color got.
            TimeRange tempRangeStyle = tempRange;

            IChannelData dataDyn;
            dataDyn = chanRef.GetDynamicColorData();
            if (dataDyn != null)
            {
                itColor = dataDyn.Read(ref tempRange) as HdLengthIterator;
            }

            dataDyn = chanRef.GetDynamicWidthData();
            if (dataDyn != null)
            {
                itWidth = dataDyn.Read(ref tempRangeStyle) as HdLengthIterator;
            }

            // Style iterators alone are not enough: the channel is only drawable with a value or
            // text iterator.
            return (itValue != null) || (itTextValue != null);
        }


        public void Iterate(IPainter painter)
        {
            if (itValue != null)
            {
                if (itColor != null && itWidth != null) //styles
                    IterateNumericDynStyle(painter);
                else if (itWidth != null)
                {
                    IterateNumericDynWidth(painter);
                }
                else if (itColor != null)
                {
                    IterateNumericDynColor(painter);
                }
                else
                {
                    IterateNumeric(painter);
                }
            }
            else if (itTextValue != null && itColor == null)
                IterateText(painter);
        }

        void IterateNumeric(IPainter painter)
        {
            long xReference;

            if (graph?.xAxis != null)
            {
                xReference = (graph.xAxis as HdLengthAxis).LengthReference;
            }
            else
            {
                xReference = Int64.MaxValue;
            }

            long currentX = itValue.CurrentX;

            // Draws each point up to the axis reference position; without an axis the reference is
            // Int64.MaxValue and everything is drawn.
            while (!itValue.IsEob() && (itValue.CurrentLong <= xReference))
            {
                painter.DrawPoint(itValue.CurrentLong, itValue.CurrentDouble);
                itValue.NextPoint();
            }

            // If the walk stopped at a point past the reference, one more point is drawn at the
            // reference with that point's value, so the line reaches the reference position and
            // stops there.
            if (itValue.CurrentLong > xReference)
            {
                painter.DrawPoint(xReference, itValue.CurrentDouble);
            }

            if (!DrawSingleSamples)
                return;

            // Draw separate samples
            itValue.GotoX(currentX);
            while (!itValue.IsEob() && (itValue.CurrentLong <= xReference))
            {
                painter.DrawSample(itValue.CurrentLong, itValue.CurrentDouble);
                itValue.Next();
            }

        }

        void IterateNumericDynStyle(IPainter painter)
        {
            long xReference;

            if (graph?.xAxis != null)
            {
                xReference = (graph.xAxis as HdLengthAxis).LengthReference;
            }
            else
            {
                xReference = Int64.MaxValue;
            }

            long currentX = itValue.CurrentX;

            // Flags mark which style iterator holds the change being applied, so only that
            // iterator is advanced once the change is drawn.
            bool moveColor = true;

            bool moveWidth = true;

            int colValue = (int)itColor.CurrentDouble;

            int widValue = (int)itWidth.CurrentDouble;

            painter.SetStyle(colValue, widValue);

            // xDyn is the position of the next style change; at the start it is whichever of color
            // or width comes first.
            long xDyn = Math.Min(itColor.CurrentLong, itWidth.CurrentLong);

            while (!itValue.IsEob() && (itValue.CurrentLong <= xReference))
            {
                // Handles every style change at or before the current sample; several changes can
                // be applied before this sample is drawn.
                while (itValue.CurrentLong >= xDyn)
                {
                    // A change within one Lengthbase before the sample is moved onto the sample.
                    // For example, with Lengthbase 10 and a sample at 100, a change at 95 is drawn
                    // at 100, while a change at 80 stays at 80.
                    if (xDyn > itValue.CurrentLong - itValue.Lengthbase)
                        xDyn = itValue.CurrentLong;
                    // Draws the point once in the old style to end that segment, then again in the
                    // new style to start the next one at the same spot.
                    painter.DrawPoint(xDyn, itValue.CurrentDouble);
                    // Replace color
                    painter.SetStyle(colValue, widValue);
                    painter.DrawPoint(xDyn, itValue.CurrentDouble);

                    if (moveColor)
                    {
                        moveColor = false;
                        itColor.NextPoint();
                    }

                    if (moveWidth)
                    {
                        moveWidth = false;
                        itWidth.NextPoint();
                    }

                    // Int64.MaxValue means no further change, which ends the inner loop. The
                    // search below walks color points and moves width forward up to each color
                    // position. It stops at the first width or color value that differs from the
                    // current one, so the search runs only while the color iterator still has
                    // points.
                    xDyn = Int64.MaxValue;
                    while (!itColor.IsEob())
                    {
                        while (!itWidth.IsEob() && (itColor.CurrentLong >= itWidth.CurrentLong))
                        {
                            if ((int)itWidth.CurrentDouble != widValue)
                            {
                                moveWidth = true;
                                break;
                            }
                            itWidth.NextPoint();
                        }

                        // determine if values are different
                        moveColor = !(itColor.IsEob() || ((int)itColor.CurrentDouble == colValue));

                        // When both change, the earlier position wins and the other flag is
                        // cleared so that iterator is not advanced. At an equal position both
                        // values are taken together.
                        if (moveColor && moveWidth)
                        {
                            if (itColor.CurrentLong < itWidth.CurrentLong)
                            {
                                moveWidth = false;
                            }
                            else if (itColor.CurrentLong > itWidth.CurrentLong)
                            {
                                moveColor = false;
                            }
                            else
                            {
                                xDyn = itColor.CurrentLong;

                                colValue = (int)itColor.CurrentDouble;
                                widValue = (int)itWidth.CurrentDouble;

                                break;
                            }
                        }

                        if (moveColor)
                        {
                            xDyn = itColor.CurrentLong;
                            colValue = (int)itColor.CurrentDouble;
                            break;
                        }

                        if (moveWidth)
                        {
                            xDyn = itWidth.CurrentLong;
                            widValue = (int)itWidth.CurrentDouble;
                            break;
                        }

                        itColor.NextPoint(); // go to next point
                    }
                }
                painter.DrawPoint(itValue.CurrentLong, itValue.CurrentDouble);
                itValue.NextPoint();
            }

            if (itValue.CurrentLong > xReference)
            {
                painter.DrawPoint(xReference, itValue.CurrentDouble);
            }

            if (!DrawSingleSamples)
                return;

            // Draw separate samples
            itValue.GotoX(currentX);

            itColor.GotoX(currentX);
            itWidth.GotoX(currentX);

            while (!itValue.IsEob() && (itValue.CurrentLong <= xReference))
            {
                // Each sample takes the color and width in effect at its time. The painter's style
                // is left unchanged when both iterators are exhausted.
                itColor.GotoX(itValue.CurrentX);
                itWidth.GotoX(itValue.CurrentX);

                if (!itColor.IsEob() && !itWidth.IsEob())
                {
                    painter.SetStyle((int)itColor.CurrentDouble, (int)itWidth.CurrentDouble);
                }
                else if (!itColor.IsEob())
                {
                    painter.SetColor((int)itColor.CurrentDouble);
                }
                else if (!itWidth.IsEob())
                {
                    painter.SetWidth((int)itWidth.CurrentDouble);
                }

                painter.DrawSample(itValue.CurrentLong, itValue.CurrentDouble);
                itValue.Next();
            }
        }

        void IterateNumericDynWidth(IPainter painter)
        {
            long xReference;

            if (graph?.xAxis != null)
            {
                xReference = (graph.xAxis as HdLengthAxis).LengthReference;
            }
            else
            {
                xReference = Int64.MaxValue;
            }

            long currentX = itValue.CurrentX;

            // xDyn is the position of the next width change and dynValue its width. Widths equal
            // to the current one are skipped, so only real changes split the line.
            long xDyn = itWidth.CurrentLong;
            int dynValue = (int)itWidth.CurrentDouble;

            painter.SetWidth(dynValue);

            while (!itValue.IsEob() && (itValue.CurrentLong <= xReference))
            {
                while (itValue.CurrentLong >= xDyn)
                {
                    // Same snapping as the combined loop: a change less than one Lengthbase before
                    // the sample is moved onto it.
                    if (xDyn > itValue.CurrentLong - itValue.Lengthbase)
                        xDyn = itValue.CurrentLong;
                    painter.DrawPoint(xDyn, itValue.CurrentDouble);
                    // Replace color
                    painter.SetWidth(dynValue);
                    painter.DrawPoint(xDyn, itValue.CurrentDouble);

                    // Moves past the change just applied, then searches for the next different
                    // width. If none is found, xDyn stays Int64.MaxValue and the rest of the line
                    // keeps this width.
                    itWidth.NextPoint();

                    // Search for next change
                    xDyn = Int64.MaxValue;
                    while (!itWidth.IsEob())
                    {
                        if ((int)itWidth.CurrentDouble != dynValue)
                        {
                            xDyn = itWidth.CurrentLong;
                            dynValue = (int)itWidth.CurrentDouble;
                            break;
                        }
                        itWidth.NextPoint();
                    }
                }

                painter.DrawPoint(itValue.CurrentLong, itValue.CurrentDouble);
                itValue.NextPoint();
            }

            if (itValue.CurrentLong > xReference)
            {
                painter.DrawPoint(xReference, itValue.CurrentDouble);
            }

            if (!DrawSingleSamples)
                return;

            // Draw separate samples
            itValue.GotoX(currentX);

            itWidth.GotoX(currentX);

            while (!itValue.IsEob() && (itValue.CurrentLong <= xReference))
            {
                // The width in effect at each sample is applied before it is drawn. Past the last
                // width point, the last width set stays.
                itWidth.GotoX(itValue.CurrentX);
                if (!itWidth.IsEob())
                {
                    painter.SetWidth((int)itWidth.CurrentDouble);
                }

                painter.DrawSample(itValue.CurrentLong, itValue.CurrentDouble);
                itValue.Next();
            }
        }

        void IterateNumericDynColor(IPainter painter)
        {
            long xReference;

            if (graph?.xAxis != null)
            {
                xReference = (graph.xAxis as HdLengthAxis).LengthReference;
            }
            else
            {
                xReference = Int64.MaxValue;
            }

            long currentX = itValue.CurrentX;

            // Same scheme as the width-only loop, applied to color: xDyn is the next position
            // where the color value actually changes.
            long xDyn = itColor.CurrentLong;
            int dynValue = (int)itColor.CurrentDouble;

            painter.SetColor(dynValue);

            while (!itValue.IsEob() && (itValue.CurrentLong <= xReference))
            {
                while (itValue.CurrentLong >= xDyn)
                {
                    if (xDyn > itValue.CurrentLong - itValue.Lengthbase)
                        xDyn = itValue.CurrentLong;
                    painter.DrawPoint(xDyn, itValue.CurrentDouble);
                    // Replace color
                    painter.SetColor(dynValue);
                    painter.DrawPoint(xDyn, itValue.CurrentDouble);

                    itColor.NextPoint();

                    // Search for next change
                    xDyn = Int64.MaxValue;
                    while (!itColor.IsEob())
                    {
                        if ((int)itColor.CurrentDouble != dynValue)
                        {
                            xDyn = itColor.CurrentLong;
                            dynValue = (int)itColor.CurrentDouble;
                            break;
                        }
                        itColor.NextPoint();
                    }
                }

                painter.DrawPoint(itValue.CurrentLong, itValue.CurrentDouble);
                itValue.NextPoint();
            }

            if (itValue.CurrentLong > xReference)
            {
                painter.DrawPoint(xReference, itValue.CurrentDouble);
            }

            if (!DrawSingleSamples)
                return;

            // Draw separate samples
            itValue.GotoX(currentX);

            itColor.GotoX(currentX);

            while (!itValue.IsEob() && (itValue.CurrentLong <= xReference))
            {
                // The color in effect at each sample is applied before it is drawn.
                itColor.GotoX(itValue.CurrentX);
                if (!itColor.IsEob())
                {
                    painter.SetColor((int)itColor.CurrentDouble);
                }

                painter.DrawSample(itValue.CurrentLong, itValue.CurrentDouble);
                itValue.Next();
            }
        }

        void IterateText(IPainter painter)
        {
            // Text needs a length axis to convert times; without one nothing is drawn.
            HdLengthAxis axis = graph?.xAxis as HdLengthAxis;

            if(axis == null)
                return;

            while (!itTextValue.IsEob())
            {
                long l = axis.TimeToLength(itTextValue.CurrentX);
                // Text whose time maps to a negative length is skipped.
                if (l >= 0)
                    painter.DrawText(l, itTextValue.CurrentValue);
                itTextValue.Next();
            }
        }

        #endregion
    }
}
