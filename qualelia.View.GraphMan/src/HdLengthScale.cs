/*
 * Holds a visible length window as Start and Stop in scale units and turns it into tick divisions,
 * labels and gap-free pixel intervals for an HdLengthAxis. CreateDivisions picks a tick interval
 * from the span, reads product ranges and gaps from the axis, and caches the precision, format
 * string and ranges that the FormatValue overloads use later. Until CreateDivisions has run,
 * labels fall back to the base Scale formatting. Drag, the Zoom overloads, Goto, Advance,
 * AdvanceFixed and SetSpan move or resize the window; all of them except Drag end in ValidateSpan,
 * which clamps the span to minSpan and maxSpan. The ITimeScale members convert between local date
 * times and lengths through the manager's length axis.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using qualelia.HD.Client.Interfaces;
using qualelia.View.Utility;
using qualelia.View.GraphMan.Utility;
using qualelia.Logging;
using HDAPI = qualelia.HD.Client.Interfaces;

namespace qualelia.View.GraphMan
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;
    using DoubleEx = qualelia.View.Utility.DoubleEx;
    /// <summary>
    /// Length scale in thousandths of a display unit (Factor 1000), with Start and Stop in those
    /// units. Builds tick divisions that restart their labels in each product range.
    /// </summary>
    internal class HdLengthScale : Scale, ITimeScale
    {
        /// <summary>
        /// One display unit is 1000 scale units, so a constructor span of 2.5 gives Stop 2500.
        /// </summary>
        public const int Factor = 1000;

        /// <summary>
        /// Writing Start or Stop directly bypasses ValidateSpan, so the span limits are only
        /// enforced by the methods that call it.
        /// </summary>
        public long Start;

        public long Stop;

        /// <summary>
        /// Pixel intervals of the axis between gaps. Filled only when product ranges exist.
        /// </summary>
        public List<KeyValuePair<float, float>> NoGapRangesPx { get; } = new List<KeyValuePair<float, float>>();
    

        /// <summary>
        /// Limits applied by ValidateSpan. They start at 1 and Int64.MaxValue until
        /// ValidateSpan(lbMin, lbMax, align) sets them.
        /// </summary>
        long minSpan;

        long maxSpan;

        /// <summary>
        /// Decimal count cached by CreateDivisions and added to extraPrecision in FormatValue.
        /// </summary>
        int basePrecision;

        /// <summary>
        /// Stays empty until CreateDivisions runs; while empty, FormatValue defers to the base
        /// Scale formatting.
        /// </summary>
        string baseFormatString = string.Empty;

        /// <summary>
        /// Escaped custom TimeSpan format for delta times; formatDate below is the DateTime format
        /// for absolute times.
        /// </summary>
        const string formatSpan = "hh\\:mm\\:ss\\.fff";
        const string formatDate = "HH:mm:ss.fff";

        /// <summary>
        /// Replaced with the axis list on every successful CreateDivisions call and read by
        /// FormatValue to map positions to product-relative values.
        /// </summary>
        List<ProductRangeInfo> productRanges = new List<ProductRangeInfo>();

        /// <summary>
        /// Span is in display units and is truncated to whole scale units, e.g. 1.5 gives Stop
        /// 1500.
        /// </summary>
        public HdLengthScale(double span)
        {
            Start = 0;
            Stop = (long)(span * Factor);
            minSpan = 1;
            maxSpan = Int64.MaxValue;
        }

        /// <summary>
        /// Compares only direction and both edges; span limits and cached formats are not compared.
        /// </summary>
        public override bool IsEqualRange(Scale scale)
        {
            HdLengthScale hdScale = scale as HdLengthScale;
            return hdScale != null && hdScale.bReverse == this.bReverse && hdScale.Start == this.Start && hdScale.Stop == this.Stop;
        }

        /// <summary>
        /// The constructor span is overwritten by the initializer's Start and Stop. Cached
        /// precision, format string and product ranges are not copied, so the clone formats through
        /// the base Scale until its own CreateDivisions call.
        /// </summary>
        public override Scale Clone()
        {
            return new HdLengthScale(Span / Factor)
            {
                bReverse = bReverse,
                minSpan = minSpan,
                maxSpan = maxSpan,
                Start = Start,
                Stop = Stop
            };
        }

        #region Scale Members

        /// <summary>
        /// Exposes Start and Stop as the generic Scale range.
        /// </summary>
        public override double X
        {
            get { return Start; }
        }

        public override double Y
        {
            get { return Stop; }
        }

        public long Span
        {
            get { return (Stop - Start); }
        }

        /// <summary>
        /// A forcedPrecision of zero or more replaces basePrecision plus extraPrecision.
        /// </summary>
        public override string FormatValue(double value, int extraPrecision, int forcedPrecision = -1)
        {
            if (string.IsNullOrEmpty(baseFormatString))
                return base.FormatValue(value, extraPrecision, forcedPrecision);
            // The outer format inserts the precision, e.g. "{{0:f{0}}}m" with 2 gives "{0:f2}m".
            return String.Format(String.Format(baseFormatString, forcedPrecision >= 0 ? forcedPrecision : basePrecision + extraPrecision), value);
        }

        /// <summary>
        /// Returns an empty array, clears the product ranges and leaves tickPercentage at 0 when
        /// the axis is not an HdLengthAxis or has no pixels.
        /// </summary>
        public override Division[] CreateDivisions(Axis axis, int pixelRange, out int iStart, out double tickPercentage)
        {
            bReverse = axis.Reverse;
            iStart = 0;

            HdLengthAxis hdAxis = axis as HdLengthAxis;

            if (hdAxis == null || pixelRange == 0)
            {
                iStart = 0;
                tickPercentage = 0.0;
                productRanges.Clear();
                return new Division[0];
            }


            // Tick interval: span 37 gives exp 1, coef 3.7 and an interval of 10*0.5 = 5 with
            // precision 0. Span 1.5 gives coef 1.5 and an interval of 0.25 with precision 2.
            double interv = 1;
            double span = Span / ((double)Factor);

            int exp = (int)Math.Floor(Math.Log10(span));

            double coef = span / Math.Pow(10, exp);

            interv *= span / coef;

            int basePrecision = 1 - exp; // one extra decimal

            // A coef of 6 or more keeps the interval at one power of ten and drops a decimal, e.g.
            // span 700 gives exp 2, coef 7, interval 100 and precision 1 - 2 - 1 = -2.
            if (coef <= 1.25)
            {
                interv *= 0.1;
            }
            else if (coef < 2.5)
            {
                interv *= 0.25;
                basePrecision++;
            }
            else if (coef < 6)
            {
                interv *= 0.5;
            }
            else
            {
                basePrecision--;
            }

            // A negative precision is not a valid format, so large spans fall back to 0.
            basePrecision = Math.Max(0, basePrecision);

            // Fraction of the span covered by one tick, e.g. 5 / 37 is about 0.135.
            tickPercentage = interv / span;
            this.basePrecision = basePrecision;
            productRanges = hdAxis.ProductRanges;
            // The doubled braces survive the first String.Format, and the axis unit is appended
            // after the number.
            baseFormatString = "{{0:f{0}}}" + hdAxis.Unit;
            string formatString = String.Format(baseFormatString, basePrecision);

            // From here on the interval is in scale units, not display units.
            interv *= Factor;

            // posLength is a scale position and valueLength the label value in scale units; they
            // differ by a range's offset inside product ranges.
            double posLength = 0;
            double valueLength = 0;

            List<Division> divsList = new List<Division>();

            if (productRanges.Count > 0)
            {
                //first range
                ProductRangeInfo range = productRanges[0];
                // Labels before the first range count back from its StartRel. Values below zero
                // are shown as "?".
                valueLength = Math.Ceiling((Start - range.Start + range.StartRel) / interv) * interv;
                posLength = range.Start + (valueLength - range.StartRel);
                // Example: Start 0, range Start 2000, StartRel 500 and interval 1000 give
                // valueLength -1000 and posLength 500, labelled "?"; then 0 at 1500; 2500 passes
                // the range start and ends the loop.
                while (posLength <= range.Start)
                {
                    if (posLength >= Start && posLength <= Stop)
                    {
                        // The pixel position from LengthToPixel is truncated to int.
                        divsList.Add(new Division((int)(hdAxis.LengthToPixel((long)(posLength), this, false)),
                            valueLength < 0 ? "?" : TextFormatter.RemoveZeros(String.Format(formatString, valueLength / Factor))));
                    }
                    valueLength += interv;
                    posLength += interv;
                }

                // A tick at exactly a range's Stop is still drawn, because the loop test is
                // inclusive.
                foreach (ProductRangeInfo prodRange in productRanges)
                {

                    // Each product range restarts its tick labels at the first interval multiple
                    // of its own StartRel.
                    valueLength = Math.Ceiling((prodRange.StartRel) / interv) * interv;
                    posLength = prodRange.Start + (valueLength - prodRange.StartRel);
                    // Example: StartRel 1200 and interval 500 give a first label of 1500 placed
                    // 300 units after the range Start.
                    while (posLength <= prodRange.Stop)
                    {
                        if (posLength >= Start && posLength <= Stop)
                        {
                            divsList.Add(new Division((int)(hdAxis.LengthToPixel((long)(posLength), this, false)),
                                TextFormatter.RemoveZeros(String.Format(formatString, valueLength / Factor))));
                        }
                        valueLength += interv;
                        posLength += interv;
                    }
                }

                // Goes on past the last range with continuous values up to Stop.
                while (posLength <= Stop)
                {
                    if (posLength >= Start && posLength <= Stop)
                    {
                        divsList.Add(new Division((int)(hdAxis.LengthToPixel((long)(posLength), this, false)),
                            TextFormatter.RemoveZeros(String.Format(formatString, valueLength / Factor))));
                    }
                    valueLength += interv;
                    posLength += interv;
                }
            }

            // With no product ranges, posLength and valueLength are both 0, so this reduces to
            // Stop.
            posLength = Stop + valueLength - posLength;

            // Example without ranges: Stop 37000 and interval 5000 give iStart ceil(7.4) = 8.
            if (interv != 0)
                iStart = (int)Math.Ceiling(posLength / interv);
            else
                iStart = 0;

            // Rebuilt on every call and left empty when there are no product ranges.
            NoGapRangesPx.Clear();
            if (productRanges.Count > 0)
            {
                if (hdAxis.Gaps.Count == 0)
                {
                    // With no gaps, a single interval covers the whole window.
                    float end = hdAxis.LengthToPixel(Stop, this, false);
                    float start = hdAxis.LengthToPixel(Start, this, false);
                    NoGapRangesPx.Add(new KeyValuePair<float, float>(start, end));
                }
                else
                {
                    float start = hdAxis.LengthToPixel(Start, this, false);
                    // Each gap closes the current interval, and the next interval starts at that
                    // gap's pixel.
                    foreach (long gap in hdAxis.Gaps)
                    {
                        float end = hdAxis.LengthToPixel(gap, this, false);
                        // Each interval is shortened by the gap width on the side that depends on
                        // the axis direction.
                        NoGapRangesPx.Add(new KeyValuePair<float, float>(start, end + (hdAxis.Flipped ? hdAxis.GapWidthPx : -hdAxis.GapWidthPx)));
                        start = end;
                    }
                    float last = hdAxis.LengthToPixel(Stop, this, false);
                    NoGapRangesPx.Add(new KeyValuePair<float, float>(start, last));
                }
            }

            // The list is built in ascending length and returned reversed.
            var divs = new Division[divsList.Count];
            // Example: a list built as a, b, c is returned as c, b, a.
            for (int i = 0; i < divsList.Count; i++)
            {
                divs[divs.Length - 1 - i] = divsList[i];
            }
            return divs;
        }

        /// <summary>
        /// Clears labels that would overlap the next division. The last pair is compared against
        /// the width of the last label, not its position.
        /// </summary>
        public static void HideDivisions(Graphics gfx, Axis axis, Scale.Division[] divisions)
        {
            Font font = axis.gdi.fontAxis;
            var hdAxis = axis as HdLengthAxis;

            // Each adjacent pair is compared by half label widths around their positions, measured
            // one pixel narrower. Only the first label of an overlapping pair is cleared; the
            // flipped branch tests the opposite direction.
            for (int i = 0; i < divisions.Length - 1; i++)
            {
                Scale.Division divFirst = divisions[i];
                Scale.Division divSecond = divisions[i + 1];

                float first = gfx.MeasureString(divFirst.Text, font).Width - 1;
                float second = gfx.MeasureString(divSecond.Text, font).Width - 1;

                if (hdAxis != null && hdAxis.Flipped)
                {
                    if (divFirst.Pos + (first / 2) > divSecond.Pos - (second / 2))
                        divFirst.Text = string.Empty;
                }
                else
                {
                    if (divFirst.Pos - (first / 2) < divSecond.Pos + (second / 2))
                        divFirst.Text = string.Empty;
                }
            }

            // Fewer than two divisions leave no final pair to test.
            if (divisions.Length <= 1)
                return;

            {
                Scale.Division divFirst = divisions[divisions.Length - 2];
                Scale.Division divSecond = divisions[divisions.Length - 1];

                float first = gfx.MeasureString(divFirst.Text, font).Width - 1;
                float second = gfx.MeasureString(divSecond.Text, font).Width - 1;

                if (hdAxis != null && hdAxis.Flipped)
                {
                    if (divFirst.Pos + (first / 2) > second)
                        divFirst.Text = string.Empty;
                }
                else
                {
                    if (divFirst.Pos - (first / 2) < second)
                        divFirst.Text = string.Empty;
                }
            }
        }

        #endregion

        /// <summary>
        /// Maps Min to Front and Max to Back, so the edge that Zoom kept fixed also stays fixed
        /// when the span is clamped; any other position centres.
        /// </summary>
        private void ValidateSpan(ZoomPosition position)
        {
            HDAPI.HdLengthAlign align = HDAPI.HdLengthAlign.Center;
            switch (position)
            {
                case ZoomPosition.Min:
                    align = HDAPI.HdLengthAlign.Front;
                    break;
                case ZoomPosition.Max:
                    align = HDAPI.HdLengthAlign.Back;
                    break;
            }

            ValidateSpan(align);
        }

        /// <summary>
        /// Span outside [minSpan, maxSpan] is set to the violated limit. The edge that stays fixed
        /// depends on align.
        /// </summary>
        private void ValidateSpan(HDAPI.HdLengthAlign align)
        {
            // Stays 0 while the span is within the limits, which makes the method return without
            // change.
            long invalidDuration = 0;
            if (Span > maxSpan)
            {
                invalidDuration = maxSpan;
            }
            else if (Span < minSpan)
            {
                invalidDuration = minSpan;
            }

            if (invalidDuration <= 0)
                return;

            switch (align)
            {
                // extend right
                case HDAPI.HdLengthAlign.Front:
                    Stop = Start + invalidDuration;
                    break;
                default:
                case HDAPI.HdLengthAlign.Center:
                    // Example: Start 0, Stop 10 and minSpan 50 give middle 5, half 25, and a new
                    // window from -20 to 30.
                    long middle = (Start + Stop) >> 1;
                    // Halving the duration rounds an odd limit down by one unit.
                    invalidDuration >>= 1;
                    Start = middle - invalidDuration;
                    Stop = middle + invalidDuration;
                    break;
                // extend left
                case HDAPI.HdLengthAlign.Back:
                    Start = Stop - invalidDuration;
                    break;
            }
        }

        /// <summary>
        /// Both limits are replaced on each call. The result tells whether clamping changed the
        /// span. lbMin is multiplied as a long.
        /// </summary>
        public bool ValidateSpan(int lbMin, int lbMax, HDAPI.HdLengthAlign align)
        {
            long oldSpan = this.Span;

            // Example: lbMin 2 and lbMax 50 give minSpan 5 and maxSpan 100000.
            minSpan = Math.Max(1, lbMax / 10);
            maxSpan = Math.Max(100, lbMin * 50000L);

            ValidateSpan(align);

            return oldSpan != this.Span;
        }

        /// <summary>
        /// Start and Stop move by the same amount, so the span is kept and no limits are checked.
        /// Example: delta 10, span 1000 and pixelRange 500 on an unreversed scale give a shift of
        /// -20.
        /// </summary>
        public override bool Drag(int delta, int pixelRange)
        {
            if (!bReverse)
                delta = -delta;

            // Converts pixels to scale units. The multiplication happens before the division to
            // keep precision, and a pixelRange of 0 throws.
            long shift = (delta * (Stop - Start)) / pixelRange;

            Start += shift;
            Stop += shift;

            return true;
        }

        public override void Zoom(double delta, ZoomPosition position)
        {
            // Each zoom step changes the span by 3 percent of delta. Min keeps Start fixed, Max
            // keeps Stop fixed.
            long durationShift = (long)(delta * 0.03 * (Stop - Start));

            switch (position)
            {
                case ZoomPosition.Min:
                    Stop += durationShift;
                    break;
                case ZoomPosition.Max:
                    Start -= durationShift;
                    break;
                default:
                    durationShift >>= 1;
                    Start -= durationShift;
                    Stop += durationShift;
                    break;
            }

            ValidateSpan(position);
        }

        /// <summary>
        /// from and to are fractions of the current span; Floor and Ceiling widen the selection to
        /// whole units, e.g. Start 100, span 1000, 0.25 and 0.5 give 350 to 600. This overload
        /// changes and returns this scale.
        /// </summary>
        public override Scale Zoom(double from, double to)
        {
            long nStart = Start + (long)Math.Floor(Span * from);
            long nStop = Start + (long)Math.Ceiling(Span * to);

            Start = nStart;
            Stop = nStop;

            ValidateSpan(ZoomPosition.Center);

            return this;
        }

        /// <summary>
        /// Works on a clone, so this scale is left unchanged and the result is clamped with the
        /// given zoom position.
        /// </summary>
        public Scale Zoom(double from, double to, ZoomPosition position)
        {
            HdLengthScale newScale = (HdLengthScale)Clone();

            long nStart = Start + (long)Math.Floor(Span * from);
            long nStop = Start + (long)Math.Ceiling(Span * to);

            newScale.Start = nStart;
            newScale.Stop = nStop;

            newScale.ValidateSpan(position);

            return newScale;
        }

        /// <summary>
        /// Places stamp at the right edge and keeps the span.
        /// </summary>
        public void Advance(long stamp)
        {
            Goto(stamp, HDAPI.HdLengthAlign.Back);
        }

        internal void AdvanceFixed(long lengthRef)
        {
            long start;
            // Jumps forward by whole spans. For example, Stop 100, Span 50 and lengthRef 260 give
            // nr 3 and a new Start of 250.
            if (lengthRef < Stop + Span)
            {
                // When lengthRef falls inside the next span, the new page simply starts at the
                // current Stop.
                start = Stop;
            }
            else
            {
                int nr = (int)((lengthRef - Stop) / Span);
                start = Stop + nr * Span;
            }
            Goto(start, HDAPI.HdLengthAlign.Front);
        }

        /// <summary>
        /// In the centre case an odd span loses one unit, e.g. span 5 gives stamp - 2 to stamp + 2,
        /// before ValidateSpan checks the limits.
        /// </summary>
        public void Goto(long stamp, HDAPI.HdLengthAlign align)
        {
            long span = Span;
            switch (align)
            {
                case HDAPI.HdLengthAlign.Front:
                    Start = stamp;
                    Stop = stamp + span;
                    break;
                case HDAPI.HdLengthAlign.Center:
                    Start = stamp - span / 2;
                    Stop = stamp + span / 2;
                    break;
                case HDAPI.HdLengthAlign.Back:
                    Start = stamp - span;
                    Stop = stamp;
                    break;
            }

            ValidateSpan(align);
        }

        /// <summary>
        /// The new span is clamped by ValidateSpan with the same alignment that decided which edge
        /// stayed fixed.
        /// </summary>
        public void SetSpan(long value, HDAPI.HdLengthAlign align)
        {
            switch (align)
            {
                case HDAPI.HdLengthAlign.Front:
                    Stop = Start + value;
                    break;
                case HDAPI.HdLengthAlign.Center:
                    long mid = (Start + Stop) / 2;
                    Start = mid - value / 2;
                    Stop = mid + value / 2;
                    break;
                case HDAPI.HdLengthAlign.Back:
                    Start = Stop - value;
                    break;
            }

            ValidateSpan(align);
        }


        /// <summary>
        /// The preference is in scale units, so it is divided by Factor for the constructor.
        /// Missing elements keep the defaults. The limits are loaded before SetSpan, so the saved
        /// span is clamped against the saved limits.
        /// </summary>
        public static HdLengthScale LoadFromXml(XmlNode xmlIn)
        {
            HdLengthScale scale = new HdLengthScale(((double)Preferences.HdAxis.LengthSpan)/Factor);

            scale.minSpan = XmlHelper.LoadElementInt64(xmlIn, "minSpan", scale.minSpan);
            scale.maxSpan = XmlHelper.LoadElementInt64(xmlIn, "maxSpan", scale.maxSpan);
            scale.Stop = XmlHelper.LoadElementInt64(xmlIn, "Stop", scale.Stop);
            // Stop is read before Span and the span is applied Back-aligned, so the saved Stop
            // stays fixed.
            scale.SetSpan(XmlHelper.LoadElementInt64(xmlIn, "Span", scale.Span), HDAPI.HdLengthAlign.Back);

            return scale;
        }

        /// <summary>
        /// Writes the span and both limits.
        /// </summary>
        public override void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "Span", this.Span);
            XmlHelper.AddElement(xmlOut, "minSpan", this.minSpan);
            XmlHelper.AddElement(xmlOut, "maxSpan", this.maxSpan);
        }

        /// <summary>
        /// A delta adds a day prefix beyond 24 hours and a leading minus for negative values. An
        /// absolute stamp is converted from server to local time; zero or negative absolute stamps
        /// give an empty string.
        /// </summary>
        public string FormatTime(GraphManager manager, long timestamp, bool asDelta)
        {
            string result = String.Empty;

            if (asDelta)
            {
                if (timestamp < 0)
                    result += "-";
                result += (new TimeSpan(timestamp)).ToString((Math.Abs(timestamp) > TimeSpan.FromHours(24).Ticks ? "d\\ " : String.Empty) + formatSpan);
            }
            else if (timestamp > 0)
            {
                result = new DateTime(ScaleTime.ServerToLocal(manager, timestamp)).ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + formatDate);
            }

            return result;
        }

        /// <summary>
        /// Deltas are divided by Factor before formatting. For absolute values, NaN or infinity
        /// shows the whole span, and a finite position with no product ranges returns an empty
        /// string.
        /// </summary>
        public string FormatValue(GraphManager manager, long timestamp, double scalePos, int extraPrecision, bool asDelta, int forcedPrecision)
        {
            string result = String.Empty;

            if (asDelta)
            {
                if (DoubleEx.IsNaNOrInfinity(scalePos))
                {
                    result = "-";
                }
                else
                {
                    result = FormatValue(scalePos / Factor, extraPrecision, forcedPrecision);
                }
            }
            else
            {
                if (DoubleEx.IsNaNOrInfinity(scalePos))
                {
                    result = FormatValue(Span / Factor, extraPrecision, forcedPrecision);
                }

                else if (productRanges.Count > 0)
                {
                    double valueScale = -1;
                    // scalePos is relative to the window start. Example: range Start 2000 and
                    // StartRel 500 map posScale 2600 to 1100, shown as 1.1 plus the unit.
                    double posScale = Start + scalePos;
                    // Lengths outside the product ranges are extrapolated from the nearest range
                    // edge. A length inside a gap between ranges stays -1 and shows "?".
                    if (posScale < productRanges[0].Start)
                    {
                        valueScale = productRanges[0].StartRel - (productRanges[0].Start - (posScale));
                    }
                    else if (posScale > productRanges[productRanges.Count - 1].Stop)
                    {
                        valueScale = productRanges[productRanges.Count - 1].StopRel + (posScale - productRanges[productRanges.Count - 1].Stop);
                    }
                    else
                    {
                        foreach (ProductRangeInfo prodinfo in productRanges)
                        {
                            if (posScale >= prodinfo.Start && posScale <= prodinfo.Stop)
                            {
                                valueScale = prodinfo.StartRel + (posScale - prodinfo.Start);
                                break;
                            }
                        }
                    }
                    result = valueScale < 0 ? "?" : FormatValue(valueScale / Factor, extraPrecision, forcedPrecision);
                }
            }

            return result;
        }

        #region ITimeScale Members

        /// <summary>
        /// The axis YTicks are server ticks; they are converted to local time and marked as Local.
        /// </summary>
        public DateTime GetReferenceLocalTime(GraphManager manager)
        {
            return new DateTime(ScaleTime.ServerToLocal(manager, (manager.XAxis as HdLengthAxis).YTicks), DateTimeKind.Local);
        }

        public void SetReferenceLocalTime(GraphManager manager, DateTime val)
        {
            SetReferenceLocalTime(manager, val, HDAPI.HdLengthAlign.Back);
        }

        /// <summary>
        /// The local time is converted to server ticks and then to a length; a negative length
        /// leaves the window unmoved.
        /// </summary>
        public void SetReferenceLocalTime(GraphManager manager, DateTime val, HDAPI.HdLengthAlign align)
        {
            long ticks = ScaleTime.LocalToServer(manager, val.Ticks);
            long lengthRef = (manager.XAxis as HdLengthAxis).TimeToLength(ticks);
            if (lengthRef >= 0)
                Goto(lengthRef, align);
        }

        #endregion
    }
}
