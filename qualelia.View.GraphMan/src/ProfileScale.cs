/*
 * Shows tick values as lengths by dividing them by a scale factor and appending a unit such as mm.
 * It reuses LimitedScaleTime's window, limits, drag and zoom, but lays out its own divisions: it
 * snaps the span to whole pixels, then picks a step of a tenth, quarter, half or whole power of
 * ten for the visible range. The division step also sets basePrecision, which FormatValue reads.
 */
namespace qualelia.View.GraphMan
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using qualelia.View.GraphMan.Utility;

    internal class ProfileScale : LimitedScaleTime
    {
        /// <summary>
        /// Field defaults are replaced by every constructor, which always assigns scale and unit.
        /// </summary>
        private readonly double scale = 1000.0;
        private readonly string unit = "mm";

        public ProfileScale(TimeSpan span, GraphManager manager, double scale, string unit)
            : base(span, 0, span.Ticks, manager)
        {
            this.bRelative = true;
            this.scale = scale;
            this.unit = unit;
        }

        /// <summary>
        /// Copy constructor used by Clone; the base constructor resets reference to xMax, so the
        /// copied reference has to be set afterwards.
        /// </summary>
        protected ProfileScale(ProfileScale source) 
            : base(source.spanSoll, source.xMin, source.xMax, null)
        { 
            this.reference = source.reference;
            this.bReverse = source.bReverse;
            this.bRelative = source.bRelative;
            this.lastPos = source.lastPos;
            this.scale = source.scale;
            this.unit = source.unit;
        }

        public override Scale Clone()
        {
            return new ProfileScale(this);
        }

        public override string FormatValue(GraphManager manager, long timestamp, double scalePos, int extraPrecision, bool asDelta, int forcedPrecision)
        {
            // Values are tick counts divided by scale; with scale 1000, 2500 becomes 2.5. Unlike
            // the base, precision is not capped.
            double fTimeStamp = timestamp / scale;
            int prec = forcedPrecision >= 0 ? forcedPrecision : this.basePrecision + extraPrecision;
            return fTimeStamp.ToString("f" + prec.ToString()) + " " + this.unit;
        }

        public override Scale.Division[] CreateDivisions(Axis axis, int pixelRange, out int iStart, out double tickPercentage)
        {
            if (pixelRange == 0)
            {
                iStart = 0;
                tickPercentage = 0.0;
                return Array.Empty<Scale.Division>();
            }

            // span rounds spanSoll down to a multiple of pixelRange; spanSoll 1005 over 100 pixels
            // gives 1000, and reference is moved back by the 5 ticks left over.
            long span = this.spanSoll.Ticks / pixelRange * pixelRange;
            if (span != this.spanIst.Ticks)
            {
                this.reference -= this.spanSoll.Ticks - span;
            }

            return this.CreateLengthDivisions(axis, pixelRange, out iStart, out tickPercentage);
        }

        private Scale.Division[] CreateLengthDivisions(Axis axis, int pixelRange, out int iStart, out double tickPercentage)
        {
            this.bReverse = axis.Reverse;

            if (pixelRange == 0)
            {
                iStart = 0;
                tickPercentage = 0.0;
                return Array.Empty<Scale.Division>();
            }

            List<Scale.Division> divisionList = new List<Scale.Division>();

            // Rounds the span to whole ticks per pixel, as the base layout does.
            this.ticksPerPixel = this.spanSoll.Ticks / pixelRange;
            this.spanIst = new TimeSpan(this.ticksPerPixel * pixelRange);

            double totalSpan = 1;

            // max/min visible
            double maxvs = this.YTicks / this.scale;
            // minvs and maxvs are the visible range in display units.
            double minvs = this.XTicks / this.scale;

            // the range length
            double r = Math.Abs(maxvs - minvs);
            // r is normally between pow(10,x) and 10*pow(10,x+1)
            int exp = (int)Math.Floor(Math.Log10(r));
            // normalized lies in [1, 10); for r = 37, exp is 1 and normalized 3.7.
            double normalized = r / Math.Pow(10, exp);

            // totalSpan becomes 10 to the power exp before the scaling below picks the final step.
            totalSpan *= r / normalized;

            // Decimals needed for the step, adjusted below: r = 37 gives step 5 with 0 decimals; r
            // = 0.2 gives exp -1, normalized 2, step 0.025 and 3 decimals.
            int subdiv = 1 - exp;

            if (normalized <= 1.25)
            {
                totalSpan *= 0.1;
            }
            else if (normalized < 2.50)
            {
                totalSpan *= 0.25;
                subdiv += 1;
            }
            else if (normalized < 6)
            {
                totalSpan *= 0.5;
            }
            else
            {
                subdiv -= 1;
            }

            // Large ranges would give a negative count, so it is floored at zero decimals.
            subdiv = Math.Max(0, subdiv);

            // step of the main major divisions
            // no minor divisions as its too time consuming to generate
            int majorStep = 1;
            // With majorStep 1, minorStep % majorStep is always 0, so every division gets a label.
            int minorStep = 0;

            // First step multiple at or above the lowest visible value.
            double startDiv = totalSpan * Math.Ceiling(minvs / totalSpan);
            // Fraction of the visible range one step covers: a step of 5 over r = 37 gives about
            // 0.135.
            tickPercentage = (float)(totalSpan / r);

            // Stored so FormatValue uses the same decimals as the labels.
            this.basePrecision = subdiv;
            string format = "f" + this.basePrecision.ToString(CultureInfo.InvariantCulture);

            int lastPos = int.MaxValue;

            for (double d = startDiv; d <= maxvs; d += totalSpan)
            {
                if (d >= minvs)
                {
                    // add division
                    double dblPos = pixelRange * (d - minvs)/r;

                    // Without reversal positions grow with the value, so the list comes out in
                    // increasing order.
                    int iPos = this.bReverse
                             ? (int)(pixelRange - dblPos)
                             : (int)dblPos;

                    // Steps that land on the same pixel are added once.
                    if (iPos != lastPos)
                    {
                        lastPos = iPos;

                        bool isMinor = ((minorStep % majorStep) != 0);

                        string text = isMinor
                                    ? string.Empty
                                    : d.ToString(format);

                        divisionList.Add(new Scale.Division(iPos, TextFormatter.RemoveZeros(text), isMinor));
                    }
                }

                minorStep++;
            }

            // iStart is the number of the first step multiple, ceil(minvs / totalSpan); a zero
            // step gives 0.
            if (totalSpan != 0)
            {
                iStart = (int)Math.Ceiling(minvs / totalSpan);
            }
            else
            {
                iStart = 0;
            }

            return divisionList.ToArray();
        }
    }
}
