/*
 * Provides a time scale whose visible window, ending at reference and spanSoll ticks long, is kept
 * inside the limits xMin..xMax. In relative mode the divisions are labelled with seconds elapsed
 * since xMin, using a step picked from fixed ladders so about twelve or fewer divisions fit the
 * view. CreateDivisions also stores basePrecision, which the FormatValue overloads read
 * afterwards, so value text follows the last layout. Drag, both Zoom overloads and SetReference
 * all clamp reference to xMin + span .. xMax.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;
    /// <summary>
    /// Time scale bounded by xMin and xMax, in ticks; with Relative off, divisions and formatting
    /// fall back to ScaleTime.
    /// </summary>
    [Serializable]
    public class LimitedScaleTime : ScaleTime
    {
        /// <summary>
        /// xMin and xMax are the lowest and highest times the window may reach, in ticks.
        /// </summary>
        protected long xMin;
        protected long xMax;

        protected bool bRelative;
        /// <summary>
        /// Number of decimals for seconds labels, chosen during CreateDivisions and reused by
        /// FormatValue.
        /// </summary>
        protected int basePrecision;

        public override int SetReference(long newRef)
        {
            // make sure the span fits within limits
            newRef = Math.Max(xMin + SpanSoll.Ticks, Math.Min(xMax, newRef));
            // Clamping: with xMin 0, xMax 1000 and a span of 300, a request of 100 becomes 300 and
            // 1200 becomes 1000. The lower bound is applied last, so it wins if the span exceeds
            // the limits.
            return base.SetReference(newRef);
        }

        /// <summary>
        /// Setting the span also resets spanIst, so the actual span matches until the next
        /// CreateDivisions rounds it to whole pixels.
        /// </summary>
        public override TimeSpan SpanSoll
        {
            get
            {
                return spanSoll;
            }
            set
            {
                spanSoll = spanIst = value;
            }
        }

        public void SetLimits(long xMin, long xMax)
        {
            this.xMin = xMin;
            this.xMax = xMax;
            // New limits move the window to their end.
            reference = xMax;
            // A span wider than the limits is cut to the full range; for example limits 0..500
            // with a span of 800 leave a span of 500.
            if (spanSoll.Ticks > xMax - xMin)
            {
                spanSoll = spanIst = TimeSpan.FromTicks(xMax - xMin);
            }
        }

        public bool Relative { get { return bRelative; } set { bRelative = value; } }

        /// <summary>
        /// Without explicit limits the range is 0..span, so the whole span is visible at once.
        /// </summary>
        public LimitedScaleTime(TimeSpan span, GraphManager manager)
            : this(span, 0, span.Ticks, manager) { }

        public LimitedScaleTime(TimeSpan span, long xMin, long xMax, GraphManager manager) 
            : base(span, manager)
        {
            spanSoll = spanIst = span;
            // The constructor defaults to relative labelling and one tick per pixel until the
            // first layout.
            ticksPerPixel = 1;
            SetLimits(xMin, xMax);
            bRelative = true;
        }

        /// <summary>
        /// Relative mode is not part of the comparison.
        /// </summary>
        public override bool Equals(Object o)
        {
            LimitedScaleTime s2 = o as LimitedScaleTime;
            return s2 != null &&
                s2.spanSoll == spanSoll &&
                s2.bReverse == bReverse &&
                s2.reference == reference &&
                s2.xMin == xMin && s2.xMax == xMax;
        }

        public override bool IsEqualRange(Scale scale)
        {
            LimitedScaleTime s2 = scale as LimitedScaleTime;
            return s2 != null &&
                s2.spanSoll == spanSoll &&
                s2.bReverse == bReverse &&
                s2.reference == reference &&
                s2.xMin == xMin && s2.xMax == xMax;
        }

        /// <summary>
        /// The casts to object stop the null checks from calling this operator again;
        /// ReferenceEquals also covers two nulls.
        /// </summary>
        public static bool operator ==(LimitedScaleTime s1, LimitedScaleTime s2)
        {
            if (ReferenceEquals(s1, s2)) return true;

            if ((object)s1 == null || (object)s2 == null)
                return false;

            return s1.Equals(s2);
        }

        public static bool operator !=(LimitedScaleTime s1, LimitedScaleTime s2)
        {
            return !(s1 == s2);
        }

        /// <summary>
        /// Equal scales share reference, so hashing on its truncated value agrees with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)reference;
        }

        public override Scale.Division[] CreateDivisions(Axis axis, int pixelRange, out int iStart, out double tickPercentage)
        {
            if (!bRelative)
            {
                return base.CreateDivisions(axis, pixelRange, out iStart, out tickPercentage);
            }

            // The axis direction is latched here and read by Drag and the position math below.
            bReverse = axis.Reverse;

            if (pixelRange == 0)
            {
                iStart = 0;
                tickPercentage = 0.0;
                return Array.Empty<Scale.Division>();
            }

            List<Scale.Division> divisionList = new List<Scale.Division>();

            // Integer division rounds the span down to whole ticks per pixel: spanSoll 1,000,005
            // ticks over 100 pixels gives 10,000 per pixel and spanIst 1,000,000.
            ticksPerPixel = spanSoll.Ticks / pixelRange;
            spanIst = new TimeSpan(ticksPerPixel * pixelRange);

            // if extremely small range, just use the full range
            if (ticksPerPixel == 0)
            {
                // With fewer ticks than pixels the rounded span would be zero, so the requested
                // span is used and the position division below stays nonzero.
                spanIst = spanSoll;
            }

            // Elapsed time from xMin to the right edge of the window; labels count down from here.
            TimeSpan span = TimeSpan.FromTicks(reference - xMin);

            // determine rounding
            basePrecision = 0;
            TimeSpan spanEnd, divStep, spanStart;
            if (spanIst < TimeSpan.FromSeconds(10))
            {
                // round on 12 milliseconds
                double msStep = spanIst.TotalMilliseconds / 12;
                // Step ladder: a twelfth of the span is rounded up to the next step, and
                // basePrecision is the number of second decimals that step needs. Example: spanIst
                // 2 s gives 166.7 ms, so the step is 250 ms with 2 decimals.
                if (msStep <= 1.0 / 1000)
                {
                    msStep = 1.0 / 1000;
                    basePrecision = 6;
                }
                else if (msStep <= 5.0 / 1000)
                {
                    msStep = 5.0 / 1000;
                    basePrecision = 6;
                }
                else if (msStep <= 10.0 / 1000)
                {
                    msStep = 10.0 / 1000;
                    basePrecision = 5;
                }
                else if (msStep <= 50.0 / 1000)
                {
                    msStep = 50.0 / 1000;
                    basePrecision = 5;
                }
                else if (msStep <= 100.0 / 1000)
                {
                    msStep = 100.0 / 1000;
                    basePrecision = 4;
                }
                else if (msStep <= 500.0 / 1000)
                {
                    msStep = 500.0 / 1000;
                    basePrecision = 4;
                }
                else if (msStep <= 1.0)
                {
                    msStep = 1.0;
                    basePrecision = 3;
                }
                else if (msStep <= 5.0)
                {
                    msStep = 5.0;
                    basePrecision = 3;
                }
                else if (msStep <= 10.0)
                {
                    msStep = 10.0;
                    basePrecision = 2;
                }
                else if (msStep <= 50.0)
                {
                    msStep = 50.0;
                    basePrecision = 2;
                }
                else if (msStep <= 100.0)
                {
                    msStep = 100.0;
                    basePrecision = 1;
                }
                else if (msStep <= 250.0)
                {
                    msStep = 250.0;
                    basePrecision = 2;
                }
                else // </= 500
                {
                    msStep = 500.0;
                    basePrecision = 1;
                }

                // The first label is span rounded down to the step: 3.4567 s with a 250 ms step
                // keeps 3 s, then 456 ms becomes 250, so the start is 3.25 s.
                spanStart = new TimeSpan(span.Days, span.Hours, span.Minutes, span.Seconds);
                int iMsStep = (int)msStep;
                if (iMsStep >= 1)
                {
                    spanStart = TimeSpan.FromTicks(spanStart.Ticks +
                         span.Milliseconds / iMsStep * iMsStep * TimeSpan.TicksPerMillisecond);
                    divStep = TimeSpan.FromMilliseconds(msStep);
                }
                else
                {
                    // Steps below one millisecond are aligned in microseconds, ten ticks each.
                    int iMicroStep = (int)(msStep * 1000);
                    long spanMicroSec = (span.Ticks - spanStart.Ticks) / (TimeSpan.TicksPerMillisecond / 1000);
                    spanStart = TimeSpan.FromTicks(spanStart.Ticks +
                        spanMicroSec / iMicroStep * iMicroStep * (TimeSpan.TicksPerMillisecond / 1000));
                    divStep = TimeSpan.FromTicks((long)(msStep * TimeSpan.TicksPerMillisecond));
                }
            }
            else if (spanIst < TimeSpan.FromSeconds(360))
            {
                // round on 12 seconds
                int intStep = (int)spanIst.TotalSeconds / 12;
                // For 120 s a twelfth is 10, giving a 10-second step; spans from 10 s to under 6
                // minutes use 1, 5, 10 or 30 seconds.
                if (intStep <= 1)
                    intStep = 1;
                else if (intStep <= 5)
                    intStep = 5;
                else if (intStep <= 10)
                    intStep = 10;
                else // up to 30
                    intStep = 30;

                // Rounding the seconds field down to the step keeps labels on whole step multiples
                // within the minute.
                spanStart = new TimeSpan(span.Days, span.Hours, span.Minutes, span.Seconds / intStep * intStep);
                divStep = TimeSpan.FromSeconds(intStep);
            }
            else if (spanIst < TimeSpan.FromHours(6))
            {
                // round on 12 minutes
                int intStep = (int)spanIst.TotalMinutes / 12;
                // Spans from 6 minutes to under 6 hours step by 1, 5, 10 or 30 minutes.
                if (intStep <= 1)
                    intStep = 1;
                else if (intStep <= 5)
                    intStep = 5;
                else if (intStep <= 10)
                    intStep = 10;
                else // up to 30
                    intStep = 30;

                spanStart = new TimeSpan(span.Days, span.Hours, span.Minutes / intStep * intStep, 0);
                divStep = TimeSpan.FromMinutes(intStep);
            }
            else if (spanIst < TimeSpan.FromDays(6))
            {
                // round on 12 hours
                int intStep = (int)spanIst.TotalHours / 12;
                // Spans from 6 hours to under 6 days step by 1, 2, 4 or 12 hours; 48 hours gives a
                // twelfth of 4, so the step is 4 hours.
                if (intStep <= 1)
                    intStep = 1;
                else if (intStep <= 2)
                    intStep = 2;
                else if (intStep <= 4)
                    intStep = 4;
                else // up to 12
                    intStep = 12;

                spanStart = new TimeSpan(span.Days, span.Hours / intStep * intStep, 0, 0);
                divStep = TimeSpan.FromHours(intStep);
            }
            else
            {
                // round on 12 days
                int intStep = (int)spanIst.TotalDays / 12;
                // Longer spans step by 1, 2, 4, 7 or 14 days, aligned on the day count.
                if (intStep <= 1)
                    intStep = 1;
                else if (intStep <= 2)
                    intStep = 2;
                else if (intStep <= 4)
                    intStep = 4;
                else if (intStep <= 7)
                    intStep = 7;
                else // up to 14
                    intStep = 14;

                spanStart = new TimeSpan(span.Days / intStep * intStep, 0, 0, 0);
                divStep = TimeSpan.FromDays(intStep);
            }

            // Fraction of the view one step covers; 250 ms of 2 s gives 0.125.
            tickPercentage = (double)divStep.Ticks / spanIst.Ticks;

            try
            {
                // spanEnd is the elapsed time at the left edge; if the subtraction overflows, only
                // labels at or after span can be produced.
                spanEnd = span - spanSoll;
            }
            catch (Exception)
            {
                spanEnd = span;
            }

            CultureInfo info = CultureInfo.CurrentCulture;
            while (spanStart >= spanEnd)
            {
                // Pixel distance of the label from the right edge. Example: span 3.4567 s, label
                // 3.25 s, spanIst 2 s and pixelRange 200 give 20, so a non-reversed axis places it
                // at 180.
                double dblPos = (int)(pixelRange * (span - spanStart).Ticks / spanIst.Ticks);
                // Not reversed, the right edge is the latest time, so the list comes out in
                // decreasing pixel order.
                int iPos = bReverse
                         ? (int)dblPos
                         : (int)(pixelRange - dblPos);

                // Labels are elapsed seconds with basePrecision decimals in the current culture,
                // such as 3.25.
                divisionList.Add(new Scale.Division(iPos, spanStart.TotalSeconds.ToString("f" + basePrecision.ToString(), info)));

                spanStart -= divStep;
            }

            if (divStep.Ticks < TimeSpan.TicksPerMillisecond)
            {
                // iStart is the position of the first label within its enclosing unit, counted in
                // steps and taken from the largest nonzero part of divStep; a 456 ms component
                // with a 250 ms step gives 1.
                iStart = (int)Math.Ceiling(
                    (double)((span.Ticks - ((span.Ticks / TimeSpan.TicksPerMillisecond) * TimeSpan.TicksPerMillisecond)) /
                    divStep.Ticks));
            }
            else if (divStep.Milliseconds != 0)
            {
                iStart = (int)Math.Ceiling((double)(span.Milliseconds / divStep.Milliseconds));
            }
            else if (divStep.Seconds != 0)
            {
                iStart = (int)Math.Ceiling((double)(span.Seconds / divStep.Seconds));
            }
            else if (divStep.Minutes != 0)
            {
                iStart = (int)Math.Ceiling((double)(span.Minutes / divStep.Minutes));
            }
            else if (divStep.Hours != 0)
            {
                iStart = (int)Math.Ceiling((double)(span.Hours / divStep.Hours));
            }
            else if (divStep.Days != 0)
            {
                iStart = (int)Math.Ceiling((double)(span.Days / divStep.Days));
            }
            else
            {
                iStart = 0;
            }

            return divisionList.ToArray();
        }

        public override bool Drag(int delta, int pixelRange)
        {
            if (bReverse)
                delta *= -1;

            // Pixels become ticks: delta 10 over 100 pixels of a 1,000,000-tick span moves 100,000
            // ticks, and subtracting it means dragging right shows earlier times.
            long change = delta * spanIst.Ticks / pixelRange;
            long newRef = Math.Max(xMin + spanIst.Ticks, Math.Min(xMax, reference - change));

            // Returning false at a limit tells the caller nothing moved.
            if (newRef == reference) return false;

            reference = newRef;
            lastPos = reference;

            return true;
        }

        /// <summary>
        /// Each unit of delta changes the span by 3% of its current value: a span of 1,000,000
        /// ticks with delta 2 grows by 60,000. The span is capped at the full range and floored at
        /// MinimumRange.
        /// </summary>
        public override void Zoom(double delta, ZoomPosition position)
        {
            TimeSpan oldSpanSoll = spanSoll;

            // make sure we can't make the span too small
            long dSpan = (long)(delta * 0.03 * spanSoll.Ticks);
            spanSoll = TimeSpan.FromTicks(Math.Min(spanSoll.Ticks + dSpan, xMax - xMin));
            if (spanSoll < MinimumRange)
                spanSoll = MinimumRange;

            // Begin keeps the window's start fixed by moving reference with the span change, End
            // keeps reference, and Center moves reference by half the change.
            switch (position)
            {
                case (ZoomPosition.Begin):
                    reference += (spanSoll.Ticks - oldSpanSoll.Ticks);
                    break;
                case (ZoomPosition.End):
                    break;
                case (ZoomPosition.Center):
                    {
                        reference -= (oldSpanSoll.Ticks - spanSoll.Ticks) / 2;
                        break;
                    }
                default:
                    break;
            }

            // make sure the span fits within limits
            if (reference < xMin + spanSoll.Ticks)
                reference = xMin + spanSoll.Ticks;
            else if (reference > xMax)
                reference = xMax;

            // Keeps lastPos in step with the clamped reference, as Drag does.
            lastPos = reference;
        }

        /// <summary>
        /// from and to are fractions of the current span; from 0.25 and to 0.75 over 1,000,000
        /// ticks give a 500,000-tick span ending at XTicks + 750,000.
        /// </summary>
        public override Scale Zoom(double from, double to)
        {
            TimeSpan oldSpanSoll = spanSoll;

            // make sure we can't make the span too small
            spanSoll = TimeSpan.FromTicks(Math.Min((long)((to - from) * spanSoll.Ticks), xMax - xMin));
            if (spanSoll < MinimumRange)
            {
                // When the selection is below MinimumRange, the end fraction moves out by half the
                // shortfall, measured against the old span.
                double delta = (double)(MinimumRange.Ticks - spanSoll.Ticks) / oldSpanSoll.Ticks / 2;
                spanSoll = MinimumRange;
                to += delta;
            }

            reference = XTicks + (long)(to * spanIst.Ticks);

            // make sure the span fits within limits
            if (reference < xMin + spanSoll.Ticks)
                reference = xMin + spanSoll.Ticks;
            else if (reference > xMax)
                reference = xMax;

            lastPos = reference;

            // The scale is changed in place and returned.
            return this;
        }

        public override Scale Clone()
        {
            // The constructor's SetLimits moves reference to xMax, so the initializer restores the
            // source's reference afterwards.
            LimitedScaleTime ls = new LimitedScaleTime(spanSoll, xMin, xMax, null)
            {
                reference = reference,
                bReverse = bReverse,
                bRelative = bRelative,
                lastPos = lastPos
            };
            return ls;
        }

        public override string FormatValue(GraphManager manager, long timestamp, double scalePos, int extraPrecision, bool asDelta, int forcedPrecision)
        {
            if (!bRelative)
            {
                return base.FormatValue(manager, timestamp, scalePos, extraPrecision, asDelta, forcedPrecision);
            }

            // Precision is capped at 6 decimals, the microsecond level the finest step uses.
            int prec = Math.Min(6, forcedPrecision >= 0 ? forcedPrecision : basePrecision + extraPrecision);
            return TimeSpan.FromTicks(timestamp).TotalSeconds.ToString("f" + prec);
        }

        public override string FormatValue(double value, int extraPrecision, int forcedPrecision = -1)
        {
            if (!bRelative)
            {
                return base.FormatValue(value, extraPrecision, forcedPrecision);
            }

            int prec = Math.Min(6, forcedPrecision >= 0 ? forcedPrecision : basePrecision + extraPrecision);
            return value.ToString("f" + prec) + " s";
        }

        /// <summary>
        /// Only the Relative flag is written; span and limits are not.
        /// </summary>
        public override void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "Relative", bRelative);
        }

        /// <summary>
        /// Loading rebuilds the scale from Timespan alone, so the limits come back as 0..span with
        /// the window at its end, and Relative defaults to true.
        /// </summary>
        public static LimitedScaleTime LoadFromXml(XmlNode axisNode, GraphManager manager)
        {
            var ls = new LimitedScaleTime(TimeSpan.FromTicks(
                long.Parse(axisNode["Timespan"].InnerText)), manager)
            {
                Relative = XmlHelper.LoadElementBool(axisNode, "Relative", true),
            };

            return ls;
        }
    }
}
