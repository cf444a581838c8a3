namespace qualelia.View.GraphMan
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;
    using TimeRange = qualelia.Client.Data.TimeRange;
    using System;
    using qualelia.View.GraphMan.Traverse;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;

    using qualelia.Client.Data;
    using View.GraphMan.Common;
    using View.GraphMan.Utility;
    using View.Utility;

    /// <summary>
    /// Defines the <see cref="LengthScaleSegment" />.
    /// </summary>
    class LengthScaleSegment : ScaleSegment
    {
        /// <summary>
        /// Gets the lengthSegment.
        /// </summary>
        public XLengthSegment lengthSegment => (XLengthSegment)xSegment;

        /// <summary>
        /// The lengthBegin.
        /// </summary>
        public double lengthBegin;

        /// <summary>
        /// The lengthEnd.
        /// </summary>
        public double lengthEnd;
    }
    /// <summary>
    /// Defines the <see cref="SegmentedScaleLength" />.
    /// </summary>
    [Serializable]
    class SegmentedScaleLength : Scale, IXScale
    {
        /// <summary>
        /// Gets the XTicks.
        /// </summary>
        public virtual long XTicks => scaleSegments.Count == 0
                    ? reference - (long)(spanSoll * TimeSpan.TicksPerSecond)
                    : scaleSegments[scaleSegments.Count - 1].xBegin;

        /// <summary>
        /// Gets the YTicks.
        /// </summary>
        public long YTicks => reference;

        /// <summary>
        /// Gets the Reference.
        /// </summary>
        public long Reference => reference;

        /// <summary>
        /// Gets the LastPosition.
        /// </summary>
        public long LastPosition => lastPos;

        /// <summary>
        /// Gets or sets the ReferenceLength.
        /// </summary>
        public double ReferenceLength { get => refLength; set => refLength = value; }

        /// <summary>
        /// Gets or sets the SpanSoll.
        /// </summary>
        public double SpanSoll
        {
            get => spanSoll;

            // Span values below MinimumRange are raised to it, so lengthPerPixel never becomes
            // zero from a zero span.
            set => spanSoll = value < MinimumRange ? MinimumRange : value;
        }

        /// <summary>
        /// Gets the X.
        /// </summary>
        public override double X => scaleSegments.Count == 0
                    ? 0
                    : ((LengthScaleSegment)scaleSegments[scaleSegments.Count - 1]).lengthBegin;

        /// <summary>
        /// Gets the Y.
        /// </summary>
        public override double Y => refLength;

        /// <summary>
        /// The reference.
        /// </summary>
        protected long reference, lastPos;
        /// <summary>
        /// The refLength.
        /// </summary>
        protected double refLength;
        /// <summary>
        /// The spanSoll.
        /// </summary>
        protected double spanSoll;
        /// <summary>
        /// The axis.
        /// </summary>
        protected PlrLengthAxis axis;
        /// <summary>
        /// The lengthPerPixel.
        /// </summary>
        protected double lengthPerPixel;

        private readonly List<ScaleSegment> scaleSegments = new List<ScaleSegment>();
        /// <summary>
        /// Width in pixels of the visual gap drawn between segments that have ShowGap set.
        /// </summary>
        public const int SegmentGap = 20;
        /// <summary>
        /// The MinimumRange.
        /// </summary>
        private const float MinimumRange = 0.1f;

        /// <summary>
        /// The baseFormatString.
        /// </summary>
        protected string baseFormatString = string.Empty;
        /// <summary>
        /// The basePrecision.
        /// </summary>
        protected int basePrecision;

        /// <summary>
        /// Initializes a new instance of the <see cref="SegmentedScaleLength"/> class.
        /// </summary>
        /// <param name="span">The span<see cref="double"/>.</param>
        /// <param name="manager">The manager<see cref="GraphManager"/>.</param>
        public SegmentedScaleLength(double span, GraphManager manager)
        {
            // The reference starts at the current local time converted to server time, so a new
            // scale begins at "now".
            reference = ScaleTime.LocalToServer(manager, DateTime.Now.Ticks);
            lastPos = reference;
            refLength = span;
            spanSoll = span;
            lengthPerPixel = 1;
        }

        /// <summary>
        /// The Equals.
        /// </summary>
        /// <param name="o">The o<see cref="object"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool Equals(object o)
        {
            var s = o as SegmentedScaleLength;
            if (s is null)
            {
                return false;
            }

            // Equality ignores lastPos, the axis and the segment list; only range, direction and
            // reference count.
            return s.spanSoll == spanSoll && s.bReverse == bReverse && s.reference == reference && s.refLength == refLength;
        }

        /// <summary>
        /// The IsEqualRange.
        /// </summary>
        /// <param name="scale">The scale<see cref="Scale"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool IsEqualRange(Scale scale)
        {
            if (!(scale is SegmentedScaleLength s))
            {
                return false;
            }

            return s.spanSoll == spanSoll && s.bReverse == bReverse;
        }

        /// <summary>
        /// The ==.
        /// </summary>
        /// <param name="s1">The s1<see cref="SegmentedScaleLength"/>.</param>
        /// <param name="s2">The s2<see cref="SegmentedScaleLength"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public static bool operator ==(SegmentedScaleLength s1, SegmentedScaleLength s2)
        {
            if ((object)s1 == s2)
            {
                return true;
            }

            if ((object)s1 == null || (object)s2 == null)
            {
                return false;
            }

            return s1.Equals(s2);
        }

        /// <summary>
        /// The !=.
        /// </summary>
        /// <param name="s1">The s1<see cref="SegmentedScaleLength"/>.</param>
        /// <param name="s2">The s2<see cref="SegmentedScaleLength"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public static bool operator !=(SegmentedScaleLength s1, SegmentedScaleLength s2)
        {
            return !(s1 == s2);
        }

        /// <summary>
        /// The GetHashCode.
        /// </summary>
        /// <returns>The <see cref="int"/>.</returns>
        public override int GetHashCode()
        {
            // Truncating the tick count is enough for hashing; equal scales share a reference, so
            // their hashes match.
            return (int)reference;
        }

        /// <summary>
        /// The GetLengthInGap.
        /// </summary>
        /// <returns>The <see cref="double"/>.</returns>
        public double GetLengthInGap()
        {
            // Length that a gap covers, e.g. 20 px at 0.5 per px gives 10.
            return SegmentGap * lengthPerPixel;
        }

        /// <summary>
        /// The CreateScaleSegment.
        /// </summary>
        /// <param name="end">The end<see cref="long"/>.</param>
        /// <param name="endLength">The endLength<see cref="double"/>.</param>
        /// <param name="pixel">The pixel<see cref="int"/>.</param>
        /// <param name="segment">The segment<see cref="XLengthSegment"/>.</param>
        /// <param name="bFull">The bFull<see cref="bool"/>.</param>
        /// <returns>The <see cref="LengthScaleSegment"/>.</returns>
        protected LengthScaleSegment CreateScaleSegment(long end, double endLength, int pixel, XLengthSegment segment, out bool bFull)
        {
            var ls = new LengthScaleSegment();
            ls.xEnd = end;
            ls.lengthEnd = endLength;
            ls.pixelEnd = pixel;

            // Pixel width the data segment would need from its begin up to endLength. With no data
            // segment the full axis width is assumed, so the scale segment always fills the rest.
            double segmentPixelCount = segment == null ? axis.PixelRange : (endLength - segment.BeginVal) / lengthPerPixel;

            // The segment reaches the left edge, or its begin lies beyond endLength; in either
            // case it is cut at pixel 0 and nothing more is needed to its left.
            if (segmentPixelCount >= pixel || segmentPixelCount < 0)
            {
                //we need some segments before
                bFull = true;
                ls.pixelBegin = 0;
                ls.lengthBegin = ls.lengthEnd - (pixel * lengthPerPixel);

                if (segment == null)
                {
                    // Without data the left timestamp is a guess of spanSoll seconds back.
                    ls.xBegin = end - (long)(spanSoll * TimeSpan.TicksPerSecond);
                }
                else
                {
                    ls.xBegin = GetEstimatedTimestampForLength(ls.lengthBegin, segment);
                }
            }
            else
            {
                //last segment in the image, segment begins in middle of chart
                bFull = false;
                // Example: pixel 800, endLength 50, BeginVal 30, 0.1 per px gives 800 - 200 = 600
                // as the left pixel.
                ls.pixelBegin = (int)(pixel - ((endLength - segment.BeginVal) / lengthPerPixel));
                ls.lengthBegin = segment.BeginVal;
                ls.xBegin = segment.Begin;
            }

            ls.xSegment = segment;

            return ls;
        }

        /// <summary>
        /// The GetScaleSegments.
        /// </summary>
        /// <returns>The <see cref="List{ScaleSegment}"/>.</returns>
        internal List<ScaleSegment> GetScaleSegments()
        {
            return scaleSegments;
        }

        /// <summary>
        /// The CreateScaleSegments.
        /// </summary>
        protected void CreateScaleSegments()
        {
            scaleSegments.Clear();
            // A zero-width axis yields no segments; callers must handle an empty list.
            if (axis.PixelRange <= 0)
            {
                return;
            }

            var xSegments = axis.SegmentBuffer;

            //Search the first one after what we need (from the end)
            int ind = GetSegmentIndex(reference, xSegments, false);
            if (ind < 0)
            {
                //not found: probably to the right, no segments are available!
                scaleSegments.Add(CreateScaleSegment(reference, refLength, axis.PixelRange, null, out bool _));
                return;
            }

            var curSegment = xSegments[ind] as XLengthSegment;
            var ls = CreateScaleSegment(reference, refLength, axis.PixelRange, curSegment, out bool bFull);
            scaleSegments.Add(ls);

            // Adds scale segments to the left until one reaches pixel 0. Each step moves left by
            // the gap width, or by 1 px when no gap is shown.
            while (!bFull)
            {
                if (ind <= 0)
                {
                    // this is the first one...
                    scaleSegments.Add(CreateScaleSegment(ls.xBegin - 200000000, ls.lengthBegin - (lengthPerPixel * SegmentGap), ls.pixelBegin - SegmentGap, null, out bFull));
                }
                else
                {
                    ind--;
                    curSegment = xSegments[ind] as XLengthSegment;
                    ls = CreateScaleSegment(curSegment.End, curSegment.EndVal, curSegment.ShowGap ? ls.pixelBegin - SegmentGap : ls.pixelBegin - 1, curSegment, out bFull);
                    scaleSegments.Add(ls);
                }
            }
        }

        /// <summary>
        /// The GetSegmentIndex.
        /// </summary>
        /// <param name="x">The x<see cref="long"/>.</param>
        /// <param name="xSegments">The xSegments<see cref="SimpleRingBuffer{XSegment}"/>.</param>
        /// <param name="bAlignNext">The bAlignNext<see cref="bool"/>.</param>
        /// <returns>The <see cref="int"/>.</returns>
        private static int GetSegmentIndex(long x, SimpleRingBuffer<XSegment> xSegments, bool bAlignNext)
        {
            if (xSegments == null)
            {
                return -1;
            }

            // Searches newest to oldest. Returns the segment holding x, else the nearest one
            // ending before x (or the next one after it when bAlignNext is set), else -1 when x
            // lies before all segments.
            for (int i = xSegments.Count - 1; i >= 0; i--)
            {
                var segment = xSegments[i];
                if (segment.Contains(x))
                {
                    return i;
                }

                if (x > segment.End)
                {
                    if (bAlignNext && i < xSegments.Count - 1)
                    {
                        return i + 1;
                    }

                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// The InternalGetExactTimestampForLength.
        /// </summary>
        /// <param name="length">The length<see cref="double"/>.</param>
        /// <param name="xBegin">The xBegin<see cref="long"/>.</param>
        /// <param name="xEnd">The xEnd<see cref="long"/>.</param>
        /// <returns>The <see cref="long"/>.</returns>
        private long InternalGetExactTimestampForLength(double length, long xBegin, long xEnd)
        {
            if (xBegin == xEnd)
            {
                return xBegin;
            }

            long last = xBegin;

            var data = axis.GetLengthData();
            if (data is null)
            {
                return last;
            }

            var range = new TimeRange(xBegin, xEnd);
            var iterator = data.Read(ref range);
            if (iterator is null)
            {
                return last;
            }

            // Samples are compared as float, so the length is cast to float to let the equality
            // test match stored values.
            var l = (float)length;
            while (!iterator.IsEob())
            {
                // Returns the last timestamp whose length is still below the target, so the result
                // never runs past the target length.
                if (iterator.CurrentDouble > l)
                {
                    return last;
                }

                if (iterator.CurrentDouble == l)
                {
                    return iterator.CurrentX;
                }

                last = iterator.CurrentX;
                iterator.NextPoint();
            }

            return last;
        }

        /// <summary>
        /// The GetExactTimestampForLength.
        /// </summary>
        /// <param name="length">The length<see cref="double"/>.</param>
        /// <param name="segment">The segment<see cref="LengthScaleSegment"/>.</param>
        /// <returns>The <see cref="long"/>.</returns>
        internal long GetExactTimestampForLength(double length, LengthScaleSegment segment)
        {
            if (segment.xSegment == null)
            {
                return InternalGetExactTimestampForLength(length, segment.xBegin, segment.xEnd);
            }

            var tsList = segment.lengthSegment.Timestamps;
            // Timestamps holds one entry per whole length unit from BeginVal, so the offset
            // truncated to int indexes it; e.g. BeginVal 10, length 13.7 gives index 3.
            int index = (int)(length - segment.lengthSegment.BeginVal);
            if (index < 0)
            {
                return segment.xBegin;
            }

            if (index < tsList.Count)
            {
                if (index < tsList.Count - 1)
                {
                    // Within a unit step the raw length data between the two stored timestamps is
                    // searched for a closer match.
                    return InternalGetExactTimestampForLength(length, tsList[index], tsList[index + 1]);
                }

                return tsList[index];
            }

            return segment.xEnd;
        }

        /// <summary>
        /// The GetEstimatedTimestampForLength.
        /// </summary>
        /// <param name="length">The length<see cref="double"/>.</param>
        /// <param name="segment">The segment<see cref="XLengthSegment"/>.</param>
        /// <returns>The <see cref="long"/>.</returns>
        internal static long GetEstimatedTimestampForLength(double length, XLengthSegment segment)
        {
            var tsList = segment.Timestamps;
            // Fast lookup with whole-unit resolution only, clamped to the segment's begin and end.
            int index = (int)(length - segment.BeginVal);
            if (index < 0)
            {
                return segment.Begin;
            }

            if (index < tsList.Count)
            {
                return tsList[index];
            }

            return segment.End;
        }

        /// <summary>
        /// The GetLengthAndTimestampAt.
        /// </summary>
        /// <param name="pixel">The pixel<see cref="int"/>.</param>
        /// <param name="l">The l<see cref="double"/>.</param>
        /// <param name="x">The x<see cref="long"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        internal bool GetLengthAndTimestampAt(int pixel, out double l, out long x)
        {
            if (scaleSegments.Count == 0)
            {
                l = 0;
                x = 0;
                return false;
            }

            // In reverse mode the pixels count from the other side, so the tests against
            // pixelBegin and pixelEnd flip. This relies on CreateDivisions having already mirrored
            // the stored pixels.
            if (bReverse)
            {
                for (int i = 0; i < scaleSegments.Count; i++)
                {
                    var segment = (LengthScaleSegment)scaleSegments[i];
                    if (pixel <= segment.pixelBegin)
                    {
                        if (pixel < segment.pixelEnd)
                        {
                            l = segment.lengthEnd;
                            x = segment.xEnd;
                        }
                        else
                        {
                            l = segment.lengthBegin + ((segment.pixelBegin - pixel) * lengthPerPixel);
                            x = GetExactTimestampForLength(l, segment);
                        }

                        return true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < scaleSegments.Count; i++)
                {
                    var segment = (LengthScaleSegment)scaleSegments[i];
                    if (pixel >= segment.pixelBegin)
                    {
                        // A pixel inside the gap right of this segment snaps to the segment's end.
                        if (pixel > segment.pixelEnd)
                        {
                            l = segment.lengthEnd;
                            x = segment.xEnd;
                        }
                        else
                        {
                            l = segment.lengthBegin + ((pixel - segment.pixelBegin) * lengthPerPixel);
                            x = GetExactTimestampForLength(l, segment);
                        }

                        return true;
                    }
                }
            }

            // A pixel left of every segment maps to the leftmost begin, and false is returned.
            l = ((LengthScaleSegment)scaleSegments[scaleSegments.Count - 1]).lengthBegin;
            x = scaleSegments[scaleSegments.Count - 1].xBegin;
            return false;
        }

        /// <summary>
        /// The GetLengthAndSegmentBeginAt.
        /// </summary>
        /// <param name="pixel">The pixel<see cref="int"/>.</param>
        /// <param name="l">The l<see cref="double"/>.</param>
        /// <param name="x">The x<see cref="long"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        internal bool GetLengthAndSegmentBeginAt(int pixel, out double l, out long x)
        {
            // Same search as GetLengthAndTimestampAt, but x is the begin of the data segment, or
            // the scale segment's begin when there is no data.
            if (scaleSegments.Count == 0)
            {
                l = 0;
                x = 0;
                return false;
            }

            if (bReverse)
            {
                for (int i = 0; i < scaleSegments.Count; i++)
                {
                    var segment = (LengthScaleSegment)scaleSegments[i];
                    if (pixel <= segment.pixelBegin)
                    {
                        l = pixel < segment.pixelEnd ? segment.lengthEnd : segment.lengthBegin + ((segment.pixelBegin - pixel) * lengthPerPixel);
                        x = segment.lengthSegment != null ? segment.lengthSegment.Begin : segment.xBegin;
                        return true;
                    }
                }
            }
            else
            {
                for (int i = 0; i < scaleSegments.Count; i++)
                {
                    var segment = scaleSegments[i] as LengthScaleSegment;
                    if (pixel >= segment.pixelBegin)
                    {
                        l = pixel > segment.pixelEnd ? segment.lengthEnd : segment.lengthBegin + ((pixel - segment.pixelBegin) * lengthPerPixel);
                        x = segment.lengthSegment != null ? segment.lengthSegment.Begin : segment.xBegin;
                        return true;
                    }
                }
            }

            l = ((LengthScaleSegment)scaleSegments[scaleSegments.Count - 1]).lengthBegin;
            x = scaleSegments[scaleSegments.Count - 1].xBegin;
            return false;
        }

        /// <summary>
        /// The CreateDivisions.
        /// </summary>
        /// <param name="axis">The axis<see cref="Axis"/>.</param>
        /// <param name="pixelRange">The pixelRange<see cref="int"/>.</param>
        /// <param name="iStart">The iStart<see cref="int"/>.</param>
        /// <param name="tickPercentage">The tickPercentage<see cref="double"/>.</param>
        /// <returns>The <see cref="Division[]"/>.</returns>
        public override Division[] CreateDivisions(Axis axis, int pixelRange, out int iStart, out double tickPercentage)
        {
            this.axis = axis as PlrLengthAxis;
            bReverse = axis.Reverse;

            if (pixelRange == 0)
            {
                iStart = 0;
                tickPercentage = 0;
                return Array.Empty<Division>();
            }

            // The axis must be set before CreateScaleSegments, which reads its pixel range and
            // buffer.
            lengthPerPixel = spanSoll / pixelRange;
            CreateScaleSegments();

            var result = new List<Division>();

            double division = 1; //normalized, so [0...1] is the full length
            double range = spanSoll;

            // Picks a tick step from the span's order of magnitude. Example: span 37 gives log 1,
            // scale 3.7, so the step is 10 * 0.5 = 5 with 0 decimals.
            int log = (int)Math.Floor(Math.Log10(range));
            double scale = range / Math.Pow(10, log);

            division *= range / scale; //so we don't have to normalize at the end again

            int precision = 1 - log;

            if (scale <= 1.25)
            {
                division *= 0.1;
            }
            else if (scale < 2.5)
            {
                division *= 0.25;
                precision++;
            }
            else if (scale < 6)
            {
                division *= 0.5;
            }
            else
            {
                precision--;
            }

            if (precision < 0)
            {
                precision = 0;
            }

            tickPercentage = division / range;

            basePrecision = precision;
            // Builds a format template with a placeholder for the precision, e.g. "{0:f2} m" once
            // the precision 2 is filled in.
            baseFormatString = "{{0:f{0}}} " + this.axis.Config.LengthUnit;
            string refDateTime = string.Format(baseFormatString, precision);

            foreach (var segment in scaleSegments.OfType<LengthScaleSegment>())
            {
                double startVal = segment.lengthBegin;
                // Values within a hundredth of a pixel of zero are set to zero, so a "-0" label
                // never appears.
                if (Math.Abs(startVal) < lengthPerPixel / 100)
                {
                    startVal = 0;
                }

                var endVal = segment.lengthEnd;
                // Labels are placed at whole multiples of the step, walking down from the segment
                // end.
                double divEnd = division * Math.Floor(segment.lengthEnd / division);

                while (divEnd >= startVal)
                {
                    double p = (int)(segment.pixelEnd - ((endVal - divEnd) / lengthPerPixel));
                    int pixel = bReverse ? (int)(pixelRange - p) : (int)p;
                    string value = string.Format(refDateTime, divEnd);
                    result.Add(new Division(pixel, TextFormatter.RemoveZeros(value)));
                    divEnd -= division;
                }

                //we already did the reverse, so here we need to correct again!
                if (bReverse)
                {
                    // Segment pixels are mirrored after the labels so that the later pixel lookups
                    // work in reverse coordinates; calling this twice without rebuilding would
                    // mirror them back.
                    segment.pixelBegin = pixelRange - segment.pixelBegin;
                    segment.pixelEnd = pixelRange - segment.pixelEnd;
                }
            }

            if (division != 0)
            {
                //make first starting on the next smaller large division
                //(so not the value left of the reference, but the next bigger one)
                iStart = (int)Math.Ceiling(refLength / division); //start with label LEFT to ref point!!
            }
            else
            {
                iStart = 0;
            }

            return result.ToArray();
        }

        /// <summary>
        /// The SetReference.
        /// </summary>
        /// <param name="axis">The axis<see cref="PlrLengthAxis"/>.</param>
        /// <param name="newRef">The newRef<see cref="long"/>.</param>
        /// <param name="newRefLength">The newRefLength<see cref="double"/>.</param>
        /// <returns>The <see cref="int"/>.</returns>
        public int SetReference(PlrLengthAxis axis, long newRef, double newRefLength)
        {
            this.axis = axis;
            var xSegments = axis.SegmentBuffer;
            int index = GetSegmentIndex(newRef, xSegments, false);
            if (index >= 0)
            {
                XLengthSegment segment = (XLengthSegment)xSegments[index];
                // Moving within the same data segment: the shift is rounded to whole pixels and
                // the returned delta is in pixels, so refLength stays on the pixel grid.
                if (segment.Contains(newRef) && segment.Contains(reference))
                {
                    int delta = (int)((newRefLength - refLength) / lengthPerPixel);
                    refLength += delta * lengthPerPixel;
                    reference = newRef;
                    return delta;
                }

                if (!segment.Contains(newRef))
                {
                    if (index == xSegments.Count - 1)
                    {
                        // Past the end of a finished last segment the reference clamps to its end.
                        if (segment.Finished)
                        {
                            newRef = segment.End;
                            newRefLength = segment.EndVal;
                            if (newRefLength == refLength)
                            {
                                return 0;
                            }

                            if (newRefLength > refLength && segment.Contains(reference))
                            {
                                int delta = (int)((newRefLength - refLength) / lengthPerPixel);
                                refLength += delta * lengthPerPixel;
                                reference = newRef;
                                return delta;
                            }
                        }

                        // not found or non-finished: probably to the right, no segments are available!
                    }
                    else if (newRef > reference)
                    {
                        // A point inside the gap snaps to the next segment's begin when moving
                        // forward and to this segment's end when moving back.
                        segment = (XLengthSegment)xSegments[index + 1];
                        newRef = segment.Begin;
                        newRefLength = segment.BeginVal;
                    }
                    else
                    {
                        newRef = segment.End;
                        newRefLength = segment.EndVal;
                    }
                }
            }

            // go take the new ref
            reference = newRef;
            refLength = newRefLength;
            // A jump is reported as a full axis width, so callers redraw everything.
            return -axis.PixelRange;        // as if we moved far to the right
        }

        /// <summary>
        /// The UpdateTimeReference.
        /// </summary>
        /// <param name="newRef">The newRef<see cref="long"/>.</param>
        public void UpdateTimeReference(long newRef)
        {
            reference = newRef;
            if (scaleSegments.Count > 0)
            {
                // Only the rightmost scale segment's end follows the reference; the rest stays
                // until the next rebuild.
                scaleSegments[0].xEnd = newRef;
            }
        }

        /// <summary>
        /// The UpdateLastPosition.
        /// </summary>
        /// <param name="lastPos">The lastPos<see cref="long"/>.</param>
        public void UpdateLastPosition(long lastPos)
        {
            this.lastPos = lastPos;
        }

        /// <summary>
        /// The Drag.
        /// </summary>
        /// <param name="delta">The delta<see cref="int"/>.</param>
        /// <param name="pixelRange">The pixelRange<see cref="int"/>.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool Drag(int delta, int pixelRange)
        {
            if (bReverse)
            {
                delta *= -1;
            }

            // Pixel shift converted to length; a positive value means the view moves back.
            var l = delta * spanSoll / pixelRange;

            if (l > 0)
            {
                // we're dragging backwards: go to first pos: calc segment and pos
                GetLengthAndTimestampAt(bReverse ? delta : pixelRange - delta, out double nl, out long nr);
                SetReference(axis, nr, nl);
                lastPos = reference;
                return true;
            }

            // we're moving to the right... calc relative time for reference
            int index = GetSegmentIndex(reference, axis.SegmentBuffer, false);
            if (index < 0)
            {
                //no segments: use default walking
                SetReference(axis, reference, refLength - l);
                lastPos = reference;
                return true;
            }

            var segment = (XLengthSegment)axis.SegmentBuffer[index];

            double length = refLength - l;
            long timestampTicks;
            if (length <= segment.EndVal)
            {
                // simple case, still in same segment
                timestampTicks = GetEstimatedTimestampForLength(length, segment);
                SetReference(axis, timestampTicks, length);
                lastPos = reference;
                return true;
            }

            // search through the next segments
            for (index++; index < axis.SegmentBuffer.Count; index++)
            {
                // Steps over segment boundaries using the remaining length and the gap widths.
                length -= segment.EndVal;
                if (segment.ShowGap)
                {
                    length -= SegmentGap * lengthPerPixel;
                }

                segment = (XLengthSegment)axis.SegmentBuffer[index];
                if (length <= segment.BeginVal)
                {
                    SetReference(axis, segment.Begin, segment.BeginVal);
                    lastPos = reference;
                    return true;
                }

                if (length <= segment.EndVal)
                {
                    timestampTicks = GetEstimatedTimestampForLength(length, segment);
                    SetReference(axis, timestampTicks, length);
                    lastPos = reference;
                    return true;
                }
            }

            SetReference(axis, segment.End, segment.EndVal);
            lastPos = reference;
            return true;
        }

        /// <summary>
        /// The Zoom.
        /// </summary>
        /// <param name="delta">The delta<see cref="double"/>.</param>
        /// <param name="position">The position<see cref="ZoomPosition"/>.</param>
        public override void Zoom(double delta, ZoomPosition position)
        {
            // Each zoom step changes the span by 3% per unit of delta; e.g. span 100 and delta 1
            // gives 103.
            double d = delta * 0.03 * spanSoll;
            spanSoll += d;
            if (spanSoll < MinimumRange)
            {
                spanSoll = MinimumRange;
            }

            // In Shift mode the right edge stays fixed; in the other modes the reference moves
            // with the span.
            if (axis.Config.LengthScrollMode != PlrLengthScrollMode.FixedScroll)
            {
                refLength += d;
            }
        }

        /// <summary>
        /// The Zoom.
        /// </summary>
        /// <param name="from">The from<see cref="double"/>.</param>
        /// <param name="to">The to<see cref="double"/>.</param>
        /// <returns>The <see cref="Scale"/>.</returns>
        public override Scale Zoom(double from, double to)
        {
            // from and to are fractions of the axis width; the new right edge is found with the
            // old pixel mapping, before the segments are rebuilt.
            spanSoll = (to - from) * spanSoll;
            if (spanSoll < MinimumRange)
            {
                spanSoll = MinimumRange;
            }

            var pixel = to * axis.PixelRange;
            GetLengthAndTimestampAt(bReverse ? (int)(axis.PixelRange - pixel) : (int)pixel, out refLength, out reference);
            lastPos = reference;
            return this;
        }

        /// <summary>
        /// The Clone.
        /// </summary>
        /// <returns>The <see cref="Scale"/>.</returns>
        public override Scale Clone()
        {
            // A null manager is passed to the constructor, and the copied fields replace the
            // reference it sets.
            var scale = new SegmentedScaleLength(spanSoll, null)
            {
                reference = reference,
                lastPos = lastPos,
                refLength = refLength,
                bReverse = bReverse
            };

            if (axis == null)
            {
                return scale;
            }

            scale.CreateDivisions(axis, axis.PixelRange, out int _, out double _);
            return scale;
        }

        /// <summary>
        /// The FormatValue.
        /// </summary>
        /// <param name="value">The value<see cref="double"/>.</param>
        /// <param name="extraPrecision">The extraPrecision<see cref="int"/>.</param>
        /// <param name="forcedPrecision">The forcedPrecision<see cref="int"/>.</param>
        /// <returns>The <see cref="string"/>.</returns>
        public override string FormatValue(double value, int extraPrecision, int forcedPrecision = -1)
        {
            if (string.IsNullOrEmpty(baseFormatString))
            {
                return base.FormatValue(value, extraPrecision, forcedPrecision);
            }

            // Precision is filled in first, then the value, e.g. precision 1 and 2.34 give "2.3
            // m".
            return string.Format(string.Format(baseFormatString, forcedPrecision >= 0 ? forcedPrecision : basePrecision + extraPrecision), value);
        }

        /// <summary>
        /// The SaveToXml.
        /// </summary>
        /// <param name="xmlOut">The xmlOut<see cref="XmlWriter"/>.</param>
        public override void SaveToXml(XmlWriter xmlOut)
        {
            // Only the span is saved; the reference starts again from the current time on load.
            XmlHelper.AddElement(xmlOut, "LengthRange", spanSoll);
        }

        /// <summary>
        /// The LoadFromXml.
        /// </summary>
        /// <param name="axisNode">The axisNode<see cref="XmlNode"/>.</param>
        /// <param name="manager">The manager<see cref="GraphManager"/>.</param>
        /// <returns>The <see cref="SegmentedScaleLength"/>.</returns>
        public static SegmentedScaleLength LoadFromXml(XmlNode axisNode, GraphManager manager)
        {
            return new SegmentedScaleLength(
                XmlHelper.LoadElementDouble(axisNode, "LengthRange", Preferences.PlrXAxis.LengthRange.DefaultValue), manager);
        }
    }
}
