/*
 * Maps server timestamps to pixels along a time axis built from recorded time segments, with a
 * fixed gap of SegmentGap pixels between them. CreateDivisions derives ticksPerPixel from the
 * requested span (spanSoll) and the pixel range. It then rebuilds the scale segments by walking
 * the axis's XSegment buffer backwards from the reference, which sits at the right edge, and
 * finally emits labelled tick divisions for each segment. SetReference moves the reference in
 * whole-pixel steps and snaps it to segment boundaries. GetTimestampAtPixel, GetPixelAtTimestamp
 * and XTicks read the segments built by the last CreateDivisions call, so that call must run first
 * for their results to match the current span. XSegment is one time interval with inclusive
 * bounds.
 */
namespace qualelia.View.GraphMan
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;
    using TimeRange = qualelia.Client.Data.TimeRange;
    using qualelia.View.GraphMan.Common;
    using qualelia.View.Utility;
    using System;
    using qualelia.View.GraphMan.Traverse;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;

    [Serializable]
    internal class SegmentedScaleTime : Scale, IXScale, ITimeScale
    {
        /// <summary>
        /// Starts with the reference at the current local time converted to server time.
        /// ticksPerPixel starts at 1 so that SetReference and Drag can divide by it before
        /// CreateDivisions has set the real value.
        /// </summary>
        public SegmentedScaleTime(System.TimeSpan span, GraphManager manager)
        {
            this.reference = ScaleTime.LocalToServer(manager, DateTime.Now.Ticks);
            this.lastPos = this.reference;
            this.spanSoll = span;
            this.ticksPerPixel = 1L;
        }

        // Methods
        protected ScaleSegment CreateScaleSegment(long end, int pixel, XSegment segment, out bool bFull)
        {
            // The new scale segment ends at time end, drawn at pixel pixel. bFull comes back true
            // when the segment reaches pixel 0 and so fills everything to its left.
            ScaleSegment segment2 = new ScaleSegment
            {
                xSegment = segment,
                xEnd = end,
                pixelEnd = pixel
            };
            // A null segment always counts as full. Otherwise the segment's duration in pixels is
            // compared with the free width. For example, with 1000 ticks per pixel, pixel 500, end
            // 300000 and Begin 100000, the duration is 200 pixels. That is less than 500, so the
            // segment is not full and starts at pixel 300.
            if (((segment == null) ? this.axis.PixelRange : (((double) (end - segment.Begin)) / ((double) this.ticksPerPixel))) >= pixel || (segment == null))
            {
                bFull = true;
                segment2.pixelBegin = 0;
                // A full segment is clipped at pixel 0, so its start time is whatever time lies
                // exactly pixel pixels before end.
                segment2.xBegin = segment2.xEnd - (pixel * this.ticksPerPixel);
            }
            else
            {
                bFull = false;
                // The integer division truncates to whole pixels, which rounds the begin pixel up
                // toward the end.
                segment2.pixelBegin = (int) (pixel - ((end - segment.Begin) / this.ticksPerPixel));
                segment2.xBegin = segment.Begin;
            }
            return segment2;
        }

        public override bool Drag(int delta, int pixelRange)
        {
            if (this.bReverse)
            {
                delta *= -1;
            }
            // Converts the pixel delta to ticks using the actual span. For example, delta 10 with
            // a 60 s spanIst over 600 pixels gives 10,000,000 ticks, which is 1 s. Subtracting it
            // means a positive drag moves the view back in time. SetReference then snaps the
            // result.
            long deltaTicks = (delta * this.spanIst.Ticks) / ((long) pixelRange);
            this.SetReference(this.reference - deltaTicks);
            return true;
        }

        public override bool Equals(object o)
        {
            SegmentedScaleTime time = o as SegmentedScaleTime;
            // Two scales are equal when their span, direction and reference match. lastPos and the
            // pixel mapping are not compared.
            return (((time != null) && (time.spanSoll == this.spanSoll)) && ((time.bReverse == this.bReverse) && (time.reference == this.reference)));
        }

        public override bool IsEqualRange(Scale scale)
        {
            SegmentedScaleTime time = scale as SegmentedScaleTime;
            // Same test as Equals but ignoring the reference, so two scales showing different
            // moments can still share a range.
            return ((time != null) && (time.spanSoll == this.spanSoll) && (time.bReverse == this.bReverse));
        }

        public string FormatTime(GraphManager manager, long timestamp, bool asDelta)
        {
            return this.FormatValue(manager, timestamp, 0.0, 0, asDelta, -1);
        }

        public virtual string FormatValue(GraphManager manager, long timestamp, double scalePos, int extraPrecision, bool asDelta, int forcedPrecision)
        {
            // Only absolute timestamps get the server-to-local conversion. Deltas are durations
            // and must not be shifted.
            if (!asDelta)
            {
                timestamp = ScaleTime.ServerToLocal(manager, timestamp);
            }
            return this.tickCalc.FormatValue(timestamp, extraPrecision, asDelta, forcedPrecision);
        }

        public override string FormatValue(double value, int extraPrecision, int forcedPrecision = -1)
        {
            // Precision is capped at 6 decimals. For example, BasePrecision 2 plus extraPrecision
            // 1 gives "f3", so 1.5 prints as "1.500s".
            int prec = Math.Min(6, (forcedPrecision >= 0 ? forcedPrecision : this.tickCalc.BasePrecision + extraPrecision));
            return value.ToString("f" + prec.ToString()) + "s";
        }

        public DateTime GetReferenceLocalTime(GraphManager manager)
        {
            return new DateTime(ScaleTime.ServerToLocal(manager, this.reference));
        }

        public override int GetHashCode()
        {
            // Uses only the reference, which stays consistent with Equals because equal scales
            // always share a reference.
            return (int) this.reference;
        }

        public static SegmentedScaleTime LoadFromXml(XmlNode axisNode, GraphManager manager)
        {
            // Only the span is stored, matching SaveToXml. The reference restarts at the current
            // time through the constructor.
            System.TimeSpan span = System.TimeSpan.FromTicks(long.Parse(axisNode["Timespan"].InnerText));
            return new SegmentedScaleTime(span, manager);
        }

        public static bool operator ==(SegmentedScaleTime s1, SegmentedScaleTime s2)
        {
            // The reference check first covers two nulls. The next check avoids calling Equals on
            // a null left operand.
            if ((object) s1 == (object) s2)
            {
                return true;
            }
            if (((object) s1 == null) || ((object) s2 == null))
            {
                return false;
            }
            return s1.Equals(s2);
        }

        public static bool operator !=(SegmentedScaleTime s1, SegmentedScaleTime s2)
        {
            return !(s1 == s2);
        }

        public override Scale.Division[] CreateDivisions(Axis axis, int pixelRange, out int iStart, out double tickPercentage)
        {
            // Caches the axis and its direction for the later pixel and timestamp conversions and
            // for SetReference.
            this.axis = (axis as PlrXAxis);
            bReverse = axis.Reverse;
            if (pixelRange == 0)
            {
                iStart = 0;
                tickPercentage = 0.0;
                return new Scale.Division[0];
            }
            // Integer division, so the actual span can come out slightly shorter than the
            // requested one. For example, 600,000,000 ticks over 700 pixels gives 857,142 ticks
            // per pixel and an actual span of 599,999,400 ticks.
            ticksPerPixel = this.spanSoll.Ticks / pixelRange;
            spanIst = new TimeSpan(this.ticksPerPixel * pixelRange);

            // exiting if ticksPerPixel==0
            if (this.ticksPerPixel == 0)
            {
                // Reached when the requested span has fewer ticks than there are pixels.
                iStart = 0;
                tickPercentage = 0.0;
                return new Scale.Division[0];
            }

            // Needs ticksPerPixel set above, because every segment boundary is computed from it.
            this.CreateScaleSegments();
            List<Scale.Division> list = new List<Scale.Division>();
            DateTime dateTime = new DateTime(ScaleTime.ServerToLocal(axis.Manager, this.reference));
            bool addDate = false;
            bool twoDigitYear = false;
            if (this.axis != null)
            {
                addDate = this.axis.ShowDate;
                twoDigitYear = this.axis.TwoDigitYears;
            }
            // Picks the tick step and label format from the local time of the reference and the
            // actual span.
            this.tickCalc.CalculateTicks(dateTime, this.spanIst, addDate, twoDigitYear);
            TimeSpan tick = this.tickCalc.Tick;
            DateTime val = this.tickCalc.Val;
            // The share of the visible span covered by one tick step.
            tickPercentage = ((double)tick.Ticks) / ((double)this.spanIst.Ticks);
            try
            {
                // The first tick expressed as a count of whole tick steps since DateTime zero.
                iStart = (int)(val.Ticks / tick.Ticks);
                foreach (ScaleSegment segment in this.scaleSegments)
                {
                    long localEnd = ScaleTime.ServerToLocal(axis.Manager, segment.xEnd);
                    DateTime t2 = new DateTime(localEnd);
                    // The first candidate label is the segment's local end rounded down to a
                    // multiple of the tick step.
                    val = new DateTime((localEnd / tick.Ticks) * tick.Ticks);
                    DateTime tEnd = t2 - System.TimeSpan.FromTicks(segment.xEnd - segment.xBegin);
                    // Walks backwards one tick step at a time until it passes the segment's local
                    // start.
                    while (val >= tEnd)
                    {
                        val = this.tickCalc.Round(val);
                        // The pixel is measured back from the segment's end pixel. Under reverse
                        // it is mirrored across the range.
                        long pixelsFromEnd = (t2 - val).Ticks / this.ticksPerPixel;
                        double pixelFromLeft = (int)(segment.pixelEnd - pixelsFromEnd);
                        int pixel = bReverse ? (int)(pixelRange - pixelFromLeft) : (int)pixelFromLeft;
                        string text = val.ToString(this.tickCalc.TimeFormatStr);
                        if (this.tickCalc.AddDate)
                        {
                            text =
                                val.ToString(
                                    this.tickCalc.TwoDigitYear
                                        ? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Replace("yyyy", "yy")
                                        : "d") + " " + text;
                        }
                        list.Add(new Scale.Division(pixel, text));
                        val -= tick;

                    }
                    // Mirrors the stored segment bounds after the labels are placed. Under
                    // reverse, GetTimestampAtPixel and GetPixelAtTimestamp therefore work with
                    // pixelBegin greater than pixelEnd.
                    if (bReverse)
                    {
                        segment.pixelBegin = pixelRange - segment.pixelBegin;
                        segment.pixelEnd = pixelRange - segment.pixelEnd;
                    }

                }
            }
            catch (Exception)
            {
                // Divisions collected before the exception are still returned.
                iStart = 0;
            }
            return list.ToArray();
        }

        /// <summary>
        /// The time hidden by one SegmentGap, at the current resolution.
        /// </summary>
        public long GetTicksInGap() { return SegmentGap * ticksPerPixel; }

        // ignore queued new time due to invalid packages. If reference changed, this should be updated
        public int SetReference(long newRef)
        {
            // Returns how many whole pixels the reference advanced, or -PixelRange when the
            // reference was set directly. Moves are rounded down to whole pixels. For example,
            // with 1000 ticks per pixel, a reference of 5,000,000 and a newRef of 5,002,500, the
            // shift is 2 and the reference becomes 5,002,000. lastPos keeps the exact 5,002,500.
            SimpleRingBuffer<XSegment> xSegments;
            long pixelShift;
            // With no segments there is nothing to snap to, so only the pixel-aligned shift
            // applies.
            if ((this.axis == null) || (this.axis.SegmentBuffer == null) || (this.axis.SegmentBuffer.Count == 0))
            {
                // increase by timespan in ticks, which are multiple of the ticksPerPixel
                pixelShift = ((newRef - this.reference) / this.ticksPerPixel);
                this.reference += pixelShift * this.ticksPerPixel;
                // if there is one xsegment added, the reference will be updated
                this.lastPos = newRef;
                return (int)pixelShift;
            }
            xSegments = this.axis.SegmentBuffer;
            // Gets the segment holding newRef, or the latest one ending before it. If newRef
            // precedes every segment, it gets index 0.
            int segmentIndex = GetSegmentIndex(newRef, xSegments, false);

            // updated lastPos if there is a segment added (or the last segment is already finished)
            // note: update and recheck lastPos in this function
            // note: ensure newRef definetly after reference afterwards
            if (segmentIndex >= 0)
            {
                XSegment seg = xSegments[segmentIndex];

                // normal case
                if (seg.Contains(newRef) && seg.Contains(reference))
                {
                    // make sure increase by timespan in ticks, which are multiple of the ticksPerPixel
                    pixelShift = ((newRef - this.reference) / this.ticksPerPixel);
                    // new reference time must be multiple of the ticksPerPixel
                    this.reference += pixelShift * this.ticksPerPixel;
                    this.lastPos = newRef;
                    return (int)pixelShift;
                }
                // newRef lies outside the found segment, so it is clamped to a segment boundary
                // before the reference is set.
                if (!seg.Contains(newRef))
                {
                    // reference out of range
                    if (segmentIndex == xSegments.Count - 1)
                    {
                        // Past the end of a finished last segment, the view cannot move further
                        // than that segment's end.
                        if (seg.Finished)
                        {
                            newRef = seg.End;
                            lastPos = newRef;
                            if (newRef == this.reference)
                            {
                                return 0;
                            }
                            // The step stays incremental only when moving forward inside the
                            // segment the reference already occupies. Otherwise control falls
                            // through to the direct set below.
                            if ((newRef > this.reference) && seg.Contains(reference))
                            {
                                // make sure increase by timespan in ticks, which are multiple of the ticksPerPixel
                                pixelShift = ((newRef - this.reference) / this.ticksPerPixel);
                                // new reference time must be multiple of the ticksPerPixel
                                this.reference += pixelShift * this.ticksPerPixel;
                                return (int)pixelShift;
                            }
                        }
                    }
                    else
                    {
                        // Moving forward snaps to the start of the following segment. Otherwise
                        // the reference snaps to the end of the found segment.
                        if (newRef > this.reference)
                        {
                            seg = xSegments[segmentIndex + 1];
                            newRef = seg.Begin;
                        }
                        else
                        {
                            newRef = seg.End;
                        }
                    }
                }
            }
            // A direct set with no pixel alignment. It is also reached when newRef and the
            // reference lie in different segments, or when newRef is beyond an unfinished last
            // segment.
            this.reference = newRef;
            this.lastPos = newRef;
            return -this.axis.PixelRange;
        }

        private static int GetSegmentIndex(long x, SimpleRingBuffer<XSegment> xSegments, bool bAlignNext)
        {
            if (xSegments == null)
            {
                return -1;
            }
            for (int i = xSegments.Count - 1; i >= 0; i--)
            {
                XSegment segment = xSegments[i];
                if (segment.Contains(x))
                {
                    return i;
                }
                if (x > segment.End)
                {
                    if (bAlignNext && (i < (xSegments.Count - 1)))
                    {
                        return i + 1;
                    }
                    return i;
                }
            }
            if (xSegments.Count > 0)
            {
                return 0;
            }
            return -1;
        }

        internal long GetTimestampAtPixel(int pixel)
        {
            // Without segments, this is the time at the left edge, reference minus spanSoll.
            if (this.scaleSegments.Count == 0)
            {
                return XTicks;
            }
            // Pixel bounds were mirrored by CreateDivisions, so every comparison below is flipped.
            if (bReverse) // do other way around
            {
                ScaleSegment seg;
                for (int i = 0; i < scaleSegments.Count; ++i)
                {
                    seg = this.scaleSegments[i];
                    if (pixel <= seg.pixelBegin)
                    {
                        if (pixel < seg.pixelEnd)
                        {
                            return seg.xEnd + this.ticksPerPixel * (seg.pixelEnd - pixel);
                        }
                        return seg.xBegin + this.ticksPerPixel * (seg.pixelBegin - pixel);
                    }
                }
                seg = this.scaleSegments[this.scaleSegments.Count - 1];
                return seg.xBegin - this.ticksPerPixel * (pixel - seg.pixelBegin);

            }
            else
            {
                // Segments are stored from right to left, so the first one whose pixelBegin is at
                // or left of pixel is the match. A pixel right of that segment's end, whether in a
                // gap or past the edge, is extrapolated from xEnd. For example, pixelBegin 300,
                // xBegin 100000, 1000 ticks per pixel and pixel 350 give 150000.
                ScaleSegment seg;
                for (int i = 0; i < scaleSegments.Count; ++i)
                {
                    seg = this.scaleSegments[i];
                    if (pixel >= seg.pixelBegin)
                    {
                        if (pixel > seg.pixelEnd)
                        {
                            return seg.xEnd + this.ticksPerPixel * (pixel - seg.pixelEnd);
                        }
                        return seg.xBegin + this.ticksPerPixel * (pixel - seg.pixelBegin);
                    }
                }
                seg = this.scaleSegments[this.scaleSegments.Count - 1];
                // A pixel left of every segment is extrapolated backwards from the oldest segment.
                return seg.xBegin - this.ticksPerPixel * (seg.pixelBegin - pixel);
            }
        }

        /// <summary>
        /// Returns fractional pixels. The tick difference is divided as an integer first, so
        /// positions still snap to whole pixels.
        /// </summary>
        internal double GetPixelAtTimestamp(long timestamp)
        {
            if (scaleSegments.Count == 0)
                return 0;
            int reverseFactor = (bReverse) ? -1 : 1; // if reverse, mirror around the center
            for (int i = 0; i < scaleSegments.Count; ++i)
            {
                ScaleSegment seg = scaleSegments[i];
                // A timestamp not caught by a newer segment but later than this one's end lies in
                // the gap, or past the right edge for index 0. It is placed 10 pixels beyond the
                // segment end, in the middle of the 20-pixel gap.
                if (timestamp > seg.xEnd)
                {
                    return seg.pixelEnd + 10 * reverseFactor;
                }
                if (timestamp >= seg.xBegin)
                {
                    return seg.pixelBegin + (timestamp - seg.xBegin) / ticksPerPixel * reverseFactor;
                }
            }
            // Times older than every segment sit 10 pixels before the oldest segment's start.
            return scaleSegments[scaleSegments.Count - 1].pixelBegin - 10 * reverseFactor;
        }



        /// <summary>
        /// Returns the list object itself, whose contents are rebuilt by each CreateDivisions.
        /// </summary>
        internal List<ScaleSegment> GetScaleSegments()
        {
            return scaleSegments;
        }

        // rewritten time string calculation to reduce step time
        protected void CreateScaleSegments()
        {
            // Needs axis set by CreateDivisions. Index 0 always ends at the reference on the right
            // edge, and each later entry lies further left and earlier.
            this.scaleSegments.Clear();
            SimpleRingBuffer<XSegment> xSegments = this.axis.SegmentBuffer;

            int segmentIndex = GetSegmentIndex(this.reference, xSegments, false);
            // No buffered segments, so a single segment covers the whole width, ending at the
            // reference.
            if (segmentIndex < 0)
            {
                bool bFull;
                this.scaleSegments.Add(CreateScaleSegment(this.reference, this.axis.PixelRange, null, out bFull));
                return;
            }
            XSegment segment = xSegments[segmentIndex];
            bool isFirstSegmentEmpty;
            ScaleSegment item = CreateScaleSegment(this.reference, this.axis.PixelRange, segment, out isFirstSegmentEmpty);
            this.scaleSegments.Add(item);
            // Keeps adding segments to the left until one reaches pixel 0.
            while (!isFirstSegmentEmpty)
            {
                if (segmentIndex > 0)
                {
                    segment = xSegments[--segmentIndex];
                    // The older segment ends SegmentGap pixels left of the previous begin. For
                    // example, with the previous begin at 300, it ends at pixel 280.
                    item = CreateScaleSegment(segment.End, item.pixelBegin - SegmentGap, segment, out isFirstSegmentEmpty);
                    this.scaleSegments.Add(item);
                }
                else
                {
                    var pixelEnd = item.pixelBegin - SegmentGap;
                    // Once the buffer is exhausted, a filler covers the rest. It ends one gap's
                    // worth of ticks before the previous begin, so the time behind the gap is
                    // skipped. A null segment is always full, so the loop stops here.
                    item = CreateScaleSegment(item.xBegin - (this.ticksPerPixel * SegmentGap), pixelEnd, null, out isFirstSegmentEmpty);
                    this.scaleSegments.Add(item);
                }
            }
        }

        public override Scale Clone()
        {
            // Copies span, reference, lastPos and direction. It then rebuilds divisions when an
            // axis is known, so the copy also gets ticksPerPixel and segments.
            SegmentedScaleTime time = new SegmentedScaleTime(this.spanSoll, null);
            time.reference = this.reference;
            time.lastPos = this.lastPos;
            time.bReverse = bReverse;
            if (this.axis != null)
            {
                time.CreateDivisions(this.axis, this.axis.PixelRange, out _, out _);
            }
            return time;
        }

        public override Scale Zoom(double from, double to)
        {
            // from and to are fractions of the pixel range. For example, 0.25 to 0.75 of a 60 s
            // span gives a new span of 30 s.
            System.TimeSpan span = System.TimeSpan.FromTicks((long) ((to - from) *this.spanSoll.Ticks));
            if (span < MinimumRange)
            {
                // Widens symmetrically, half the shortfall on each side, as a fraction of the old
                // span.
                double widening = ((double) (MinimumRange.Ticks - span.Ticks)) / ((double) this.spanSoll.Ticks) /2.0;
                span = MinimumRange;
                from -= widening;
                to += widening;
            }
            if (span == spanSoll && span == MinimumRange && Math.Abs(to - from) != 1) // issue: if at max zoom level, cannot zoom further.
            {
                // The span is already at the minimum, so the scale is returned unchanged.
                return this;
            }
            this.spanSoll = span;
            double toPixel = to * this.axis.PixelRange;
            // The right end of the selection becomes the new right edge. The lookup uses the old
            // ticksPerPixel and segments, because CreateDivisions has not yet run for the new
            // span.
            this.reference = this.GetTimestampAtPixel(bReverse ? (int) (axis.PixelRange - toPixel) : (int)toPixel);
            this.lastPos = this.reference;
            return this;
        }

        public override void Zoom(double delta, ZoomPosition position)
        {
            // Each delta unit changes the span by 3%. For example, delta 2 lengthens a 60 s span
            // by 3.6 s.
            long ticks = (long) ((delta * 0.03) *this.spanSoll.Ticks);
            this.spanSoll = System.TimeSpan.FromTicks(this.spanSoll.Ticks + ticks);
            if (this.spanSoll < MinimumRange)
            {
                this.spanSoll = MinimumRange;
            }
        }

        public override void SaveToXml(XmlWriter xmlOut)
        {
            // Persists only the span, which is the single value LoadFromXml reads back.
            XmlHelper.AddElement(xmlOut, "Timespan", this.spanSoll.Ticks);
        }

        public void SetReferenceLocalTime(GraphManager manager, DateTime val)
        {
            this.SetReference(ScaleTime.LocalToServer(manager, val.Ticks));
        }


        // Properties
        public virtual System.TimeSpan SpanIst
        {
            get
            {
                // The span actually shown after ticksPerPixel rounding. It is only set by
                // CreateDivisions.
                return this.spanIst;
            }
        }

        public virtual System.TimeSpan SpanSoll
        {
            get
            {
                return this.spanSoll;
            }
            set
            {
                // Clamped to the minimum of 3000 ticks, which is 0.3 ms.
                if (value < MinimumRange)
                {
                    this.spanSoll = MinimumRange;
                }
                else
                {
                    this.spanSoll = value;
                }
            }
        }

        public override double X
        {
            get
            {
                return 0.0;
            }
        }

        public virtual long XTicks
        {
            get
            {
                // The time at the left edge. The last segment is the oldest, because segments are
                // added going back in time.
                if (this.scaleSegments.Count == 0)
                {
                    return (this.reference - this.spanSoll.Ticks);
                }
                return this.scaleSegments[this.scaleSegments.Count - 1].xBegin;
            }
        }

        public override double Y
        {
            get
            {
                // The actual span in microseconds.
                return (this.spanIst.TotalMilliseconds * 1000.0);
            }
        }

        public long YTicks
        {
            get
            {
                return this.reference;
            }
        }

        public long Reference => reference;

        public long LastPosition => lastPos;

        // Fields
        protected long reference;

        /// <summary>
        /// Pixels left blank between adjacent segments.
        /// </summary>
        protected const int SegmentGap = 20;
        protected System.TimeSpan spanIst;

        protected System.TimeSpan spanSoll;
        /// <summary>
        /// The last requested reference, which may lie between pixel steps, unlike reference.
        /// </summary>
        protected long lastPos;
        protected TimeTickCalculator tickCalc = new TimeTickCalculator();
        protected PlrXAxis axis;
        protected long ticksPerPixel;
        /// <summary>
        /// Index 0 is the newest, rightmost segment. The list is rebuilt by CreateScaleSegments.
        /// </summary>
        private readonly List<ScaleSegment> scaleSegments = new List<ScaleSegment>();
        private static System.TimeSpan MinimumRange = System.TimeSpan.FromTicks(3000L);
    }

    public class XSegment
    {
        /// <summary>
        /// Begin and End are inclusive bounds, used by Contains. A new segment starts with zero
        /// length at startTime.
        /// </summary>
        public long Begin;
        public long End;
        public bool Finished;
        public bool ShowGap;

        public XSegment(long startTime)
        {
            this.End = this.Begin = startTime;
            this.Finished = false;
            this.ShowGap = true;
        }

        // Methods
        public bool Contains(long x)
        {
            return ((x >= this.Begin) && (x <= this.End));
        }

        // Properties
        public long TimeRange
        {
            get
            {
                // The duration in ticks. It is zero for a segment that has only just been created.
                return (this.End - this.Begin);
            }
        }
    }
}
