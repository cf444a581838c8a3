using qualelia.View.Utility;
using System;
using System.Linq;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Scale implementation for linear and inverted scaling of double scales.
    /// </summary>
    public class ScaleLinInverted : ScaleDouble
    {
        /// <summary>
        /// The window is stored as reciprocals of values. Inputs at or beyond LIN_MIN or LIN_MAX
        /// are pinned to the opposite limit.
        /// </summary>
        private const double MIN = 1.0E-09;
        private const double MAX = 1000000000.0;
        private const double LIN_MIN = 1.0E-09;
        private const double LIN_MAX = 1000000000.0;
        /// <summary>
        /// The visible window spans at most 1E7 in reciprocal units.
        /// </summary>
        private const double LIN_MAX_RANGE = 10000000.0;

        #region private members
        private int pixMin;
        private double ratio = 0;

        /// <summary>
        /// Visible window in reciprocal space. Because 1/x reverses order, min holds the reciprocal
        /// of the largest shown value.
        /// </summary>
        private protected double min, max;
        /// <summary>
        /// Reciprocal extremes, swapped in the same way.
        /// </summary>
        private double minExtreme, maxExtreme;
        #endregion

        #region consructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="min">minimum value of the scale</param>
        /// <param name="max">maximum value of the scale</param>
        public ScaleLinInverted(double min, double max) : this(LIN_MIN, double.MaxValue, min, max)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="minExtreme">minimum extreme value of the scale</param>
        /// <param name="maxExtreme">maximum extreme value of the scale</param>
        /// <param name="min">mimimum value of the scale</param>
        /// <param name="max">maximum value of the scale</param>
        public ScaleLinInverted(double minExtreme, double maxExtreme, double min, double max)
        {
            // Min and max arguments are swapped on storage because taking reciprocals reverses
            // their order.
            this.maxExtreme = Linearize(minExtreme);
            this.minExtreme = Linearize(maxExtreme);
            ValidateExtremes();

            this.max = Linearize(min);
            this.min = Linearize(max);
            ValidateRange();
        }
        #endregion

        #region private methods
        /// <summary>
        /// Values at or below 1E-09, including zero and negatives, map to 1E9. Values at or above
        /// 1E9 map to 1E-09. Example: 4 maps to 0.25.
        /// </summary>
        protected double Linearize(double d)
        {
            if (d <= LIN_MIN)
            {
                return LIN_MAX;
            }
            if (d >= LIN_MAX)
            {
                return LIN_MIN;
            }
            return 1.0 / d;
        }

        /// <summary>
        /// The reciprocal undoes itself, so this mirrors Linearize.
        /// </summary>
        protected double DeLinearize(double d)
        {
            // same as Linearize(double d)
            if (d <= LIN_MIN)
            {
                return LIN_MAX;
            }
            if (d >= LIN_MAX)
            {
                return LIN_MIN;
            }
            return 1.0 / d;
        }

        /// <summary>
        /// Unlike the linear scale, there is no minimum width check for the extremes.
        /// </summary>
        private void ValidateExtremes()
        {
            if (DoubleEx.IsNaNOrInfinity(minExtreme))
                minExtreme = LIN_MIN;
            if (DoubleEx.IsNaNOrInfinity(maxExtreme))
                maxExtreme = LIN_MAX;
        }

        /// <summary>
        /// This method mustn't be called outside the Constructor, because the rules not to allow max>maxExtreme and min<minExtreme stop working outside the Constructor.
        /// </summary>
        private void ValidateRange()
        {
            double range = max - min;
            double realRange = range;
            if (range > LIN_MAX_RANGE)
            {
                realRange = LIN_MAX_RANGE;

                // An oversized window keeps its min and is cut at min + 1E7, instead of being
                // recentred.
                max = min + LIN_MAX_RANGE;
            }
            else if (range < MIN_RANGE)
            {
                realRange = MIN_RANGE;

                // A window narrower than MIN_RANGE is recentred with a width of 1E-6 reciprocal
                // units.
                double center = min + range / 2.0;
                min = center - 5E-7;
                max = center + 5E-7;
            }

            // The window is shifted inside the extremes, keeping its width; min is checked first.
            if (min < minExtreme)
            {
                min = minExtreme;
                max = minExtreme + realRange;
            }
            else if (max > maxExtreme)
            {
                max = maxExtreme;
                min = maxExtreme - realRange;
            }

            FireScaled();
        }
        #endregion

        #region public methods
        public override ScaleDouble Clone()
        {
            // Fields are already reciprocals, so they are assigned directly instead of being
            // converted again through the constructor.
            return new ScaleLinInverted(0, 0)
            {
                minExtreme = minExtreme,
                maxExtreme = maxExtreme,
                min = min,
                max = max,
                pixMin = this.pixMin,
                ratio = this.ratio
            };
        }
        #endregion


        #region public properties
        /// <summary>
        /// Returns the type of the Scale (e.g. ScaleLinInverted)
        /// </summary>
        public override ScaleType Type
        {
            get { return ScaleType.LinearInverted; }
        }

        /// <summary>
        /// Returns the minimum extreme value of the scale.
        /// </summary>
        public override double MinExtreme
        {
            // Internal max and min are read crosswise, so the user-facing minimum is the
            // reciprocal of the internal maximum.
            get { return DeLinearize(maxExtreme); }
        }

        /// <summary>
        /// Returns the maximum extreme value of the scale.
        /// </summary>
        public override double MaxExtreme
        {
            get { return DeLinearize(minExtreme); }
        }

        /// <summary>
        /// Returns the minimum boundary of the scale.
        /// </summary>
        public override double Min
        {
            // Min returns the smallest shown value, which is the reciprocal of the internal max.
            get { return DeLinearize(max); }
        }

        /// <summary>
        /// Returns the maximum boundary of the scale.
        /// </summary>
        public override double Max
        {
            get { return DeLinearize(min); }
        }

        /// <summary>
        ///  Returns the value per pixel ratio of the scale.
        /// </summary>
        public override double Ratio
        {
            get { return ratio; }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Sets the range of the scale (new start, end of the scale).
        /// </summary>
        /// <param name="newMin">minimum boundary of the scale</param>
        /// <param name="newMax">maximum boundary of the scale</param>
        public override void SetRange(double newMin, double newMax)
        {
            // Pixel length is kept across the change, as in the other scales.
            double pixRange = ratio * (max - min);
            // Arguments are swapped because the reciprocal reverses order.
            max = Linearize(newMin);
            min = Linearize(newMax);
            ValidateRange();
            ratio = pixRange / (max - min);
        }

        /// <summary>
        /// Sets the extreme range of the scale (new start, end of the scale)
        /// </summary>
        /// <param name="newMin">minimum extreme value of the scale</param>
        /// <param name="newMax">maximum extreme value of the scale</param>
        public override void SetExtremeRange(double newMin, double newMax)
        {
            // Extremes are swapped the same way; the pixel length is taken before validation.
            maxExtreme = Linearize(newMin);
            minExtreme = Linearize(newMax);
            double pixRange = ratio * (max - min);

            ValidateExtremes();
            ValidateRange();

            ratio = pixRange / (max - min);
        }

        /// <summary>
        /// Zooms the scale.
        /// </summary>
        /// <param name="fctZoomCenter"></param>
        /// <param name="fctZoom"></param>
        /// <returns></returns>
        public override bool Zoom(double fctZoomCenter, double fctZoom)
        {
            if (fctZoomCenter < 0 || fctZoomCenter > 1 || fctZoom < 0.5 || fctZoom > 2)
                return false;

            double newRange = (max - min) * fctZoom;
            if (newRange < MIN_RANGE)
                return false;

            // Zoom works on reciprocal units; the point under the centre fraction keeps its
            // relative position in that space.
            double center = min + (max - min) * fctZoomCenter;
            if (newRange > maxExtreme - minExtreme)
                newRange = maxExtreme - minExtreme;

            double oldMin = min, oldMax = max;
            min = center - newRange * fctZoomCenter;
            max = min + newRange;

            ValidateRange();

            // Returns false when validation undid the zoom.
            if (oldMin == min && oldMax == max)
                return false;

            ratio *= (oldMax - oldMin) / (max - min);
            return true;
        }

        /// <summary>
        /// Zooms the scale.
        /// </summary>
        /// <param name="fctZoom"></param>
        /// <returns></returns>
        public override bool Zoom(double fctZoom)
        {
            if (fctZoom < 0.5 || fctZoom > 2)
                return false;

            double newRange = (max - min) * fctZoom;
            if (newRange < MIN_RANGE)
                return false;

            if (newRange > maxExtreme - minExtreme)
                newRange = maxExtreme - minExtreme;

            double oldMin = min, oldMax = max;
            // Keeps the internal max fixed, which is the smallest shown value.
            min = max - newRange;

            ValidateRange();

            if (oldMin == min && oldMax == max)
                return false;

            ratio *= (oldMax - oldMin) / (max - min);
            return true;
        }

        /// <summary>
        /// Zooms the scale.
        /// </summary>
        /// <param name="pixFrom">start pixel to zoom</param>
        /// <param name="pixTo">end pixel to zoom</param>
        public override void Zoom(int pixFrom, int pixTo)
        {
            // Pixel positions are read back as values and then taken to reciprocals.
            double from = Linearize(TransformToScale(pixFrom));
            double to = Linearize(TransformToScale(pixTo));
            double pixRange = ratio * (max - min);
            // Ordering happens after the reciprocal, so the reversed order needs no special
            // handling.
            min = @from < to ? @from : to;
            max = @from < to ? to : @from;
            ValidateRange();
            ratio = pixRange / (max - min);
        }

        /// <summary>
        /// Zooms the scale.
        /// </summary>
        /// <param name="minInput">start value to zoom</param>
        /// <param name="maxInput">end value to zoom</param>
        public override void ZoomByValues(double minInput, double maxInput)
        {
            double from = Linearize(minInput);
            double to = Linearize(maxInput);
            double pixRange = ratio * (max - min);
            min = @from < to ? @from : to;
            max = @from < to ? to : @from;
            ValidateRange();

            ratio = pixRange / (max - min);
        }

        /// <summary>
        /// Pans within the scale.
        /// </summary>
        /// <param name="pixFrom">start of new origin (pixel)</param>
        /// <param name="pixTo">end of new origin (pixel)</param>
        /// <returns></returns>
        public override bool Pan(int pixFrom, int pixTo)
        {
            double oldMin = min, oldMax = max;

            // The pan offset is measured in reciprocal units.
            double from = Linearize(TransformToScale(pixFrom));
            double to = Linearize(TransformToScale(pixTo));

            min += from - to;
            max += from - to;

            ValidateRange();

            return !(min == oldMin && max == oldMax);
        }

        /// <summary>
        /// Recalculates the pixelRange/ranges ration (after the pixelRange has changed).
        /// </summary>
        /// <param name="pixMin">start pixel of the scale</param>
        /// <param name="pixMax">end pixel of the scale</param>
        public override void UpdatePixelRatio(int pixMin, int pixMax)
        {
            this.pixMin = pixMin;
            // Pixel count over the span in reciprocal units.
            this.ratio = (double)(pixMax - pixMin) / (max - min);
        }

        /// <summary>
        /// Computes the DoubleTickCalculator which can compute the ticks of the scale according to start and end value
        /// </summary>
        /// <param name="axis">the axis of the scale</param>
        /// <returns></returns>
        public override DoubleTickList CalcTicks(Axis axis)
        {
            DoubleTickList list = new DoubleTickList();

            // No ticks while the axis has no pixel extent.
            if (axis.Control.PixelRange == 0)
                return list;

            // Same decade-and-mantissa step as the linear scale, applied to reciprocal units.
            // Ticks are therefore evenly spaced on screen.
            double range = max - min;
            int exp = (int)Math.Floor(Math.Log10(range));
            double rem = range / Math.Pow(10, exp);
            double distance = range / rem;

            // calc ticks
            if (rem <= 1.25)
                distance *= 0.1;
            else if (rem < 2.5)
                distance *= 0.25;
            else if (rem < 6)
                distance *= 0.5;

            // The first tick is the smallest step multiple at or above the internal min.
            double value = distance * Math.Ceiling(min / distance);
            while (value <= max)
            {
                // The tick value holds the reciprocal. DeLinearize turns it into a value so that
                // TransformToPixel can take it back to reciprocal space.
                list.ticks.Add(new DoubleTick(TransformToPixel(DeLinearize(value)), value));
                value += distance;
            }

            // Number of tick intervals across the span.
            list.linTickFct = range / distance;

            return list;
        }

        /// <summary>
        /// Formats the DoubleTicks contained in the list
        /// </summary>
        /// <param name="axis">the axis holding the list with the ticks</param>
        public override void Format(Axis axis)
        {
            DoubleTickList list = axis.Layout.TickList;
            Notation not = axis.Layout.Notation;

            bool scientific;
            if (list.ticks.Count > 0)
            {
                // Every tick except the last gets a label; the last only sets the gap for its
                // predecessor.
                for (int i = 0; i < list.ticks.Count - 1; ++i)
                {
                    DoubleTick dt = list.ticks[i];
                    DoubleTick dt2 = list.ticks[i + 1];

                    if (not == Notation.Standard)
                        scientific = false;
                    else if (not == Notation.Scientific)
                        scientific = true;
                    else
                        scientific = dt.value < 0.00001 || dt.value >= 1000000.0;

                    int round = 0;

                    double range = dt2.value - dt.value;
                    // A gap of 2.5 times a power of ten gets one extra digit, matched within
                    // 1E-09.
                    double fraction = range - 2.5 * (Math.Pow(10.0, Math.Floor(Math.Log10(range))));
                    // compute a proper value for round such that the closest ticks are discriminated
                    if ((fraction >= 0 && fraction <= 1.0E-09) || (fraction >= -1.0E-09 && fraction <= 0))
                    {
                        round++;
                    }

                    // In scientific form the gap is divided by the power of ten of the next
                    // tick's value.
                    if (scientific)
                        range /= Math.Pow(10.0, Math.Floor(Math.Log10(Math.Abs(dt2.value))));

                    // Gaps of 10 or more would give negative digit counts, which are clamped to 0.
                    round = Math.Max(0, round - (int)Math.Floor(Math.Log10(range)));
                    dt.text = scientific ? FormatScientific(dt.value, round) : FormatStandard(dt.value, round);
                }

                // The last tick is removed after labelling.
                list.ticks.RemoveAt(list.ticks.Count - 1);
            }
        }

        /// <summary>
        /// Transforms a value of the scale to the corresponding pixel.
        /// </summary>
        /// <param name="value">value to transform</param>
        /// <returns>Pixel</returns>
        public override int TransformToPixelWithoutLimit(double value)
        {
            // Values are taken to reciprocals before mapping. No ±16000 limit, so the result must
            // fit in an int.
            int res = (int)(Math.Floor((Linearize(value) - min) * ratio) + pixMin);

            return res;
        }

        /// <summary>
        /// Transforms a value of the scale to the corresponding pixel.
        /// </summary>
        /// <param name="value">value to transform</param>
        /// <returns>Pixel</returns>
        public override int TransformToPixel(double value)
        {
            // Pixels beyond ±16000 are replaced by the limit constants.
            double d = (Math.Floor((Linearize(value) - min) * ratio) + pixMin);
            int res;
            if (d > 16000.0)
                res = MAX_PIX_LIMIT;
            else if (d < -16000.0)
                res = MIN_PIX_LIMIT;
            else
                res = (int)d;

            return res;
        }

        /// <summary>
        /// Transforms a value of the scale to the corresponding pixel.
        /// </summary>
        /// <param name="value">value to transform</param>
        /// <returns>Pixel</returns>
        public override double TransformToContinuousPixel(double value)
        {
            return (Linearize(value) - min) * ratio + pixMin;
        }

        /// <summary>
        /// Transforms values to the pixel representation in the scale.
        /// </summary>
        /// <param name="values">values to transform</param>
        /// <returns>pixel representations of the value</returns>
        public override int[] TransformToPixel(double[] values)
        {
            int[] pixelResult = new int[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // Per-element form of TransformToPixel with the same limits.
                double d = (Math.Floor((Linearize(values[i]) - min) * ratio) + pixMin);
                if (d > 16000.0)
                    pixelResult[i] = MAX_PIX_LIMIT;
                else if (d < -16000.0)
                    pixelResult[i] = MIN_PIX_LIMIT;
                else
                    pixelResult[i] = (int)d;
            }
            return pixelResult;
        }

        /// <summary>
        /// Per-element form without limits.
        /// </summary>
        public override int[] TransformToPixelWithoutLimit(double[] values)
        {
            int[] pixelResult = new int[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                double d = (Math.Floor((Linearize(values[i]) - min) * ratio) + pixMin);
                pixelResult[i] = (int)d;
            }
            return pixelResult;
        }

        /// <summary>
        /// Transforms a pixel representation of a scale value to the scale value.
        /// </summary>
        /// <param name="pixValue">pixel value</param>
        /// <returns>actual scale value</returns>
        public override double TransformToScale(int pixValue)
        {
            // Half a pixel is added so the result is the value at the pixel's centre, then
            // converted back from the reciprocal.
            return DeLinearize(min + (0.5 + pixValue - pixMin) / ratio);
        }

        public override double TransformToScaleFromContinuousPixel(double pixValue)
        {
            // Exact inverse of TransformToContinuousPixel.
            return DeLinearize(min + (pixValue - pixMin) / ratio);
        }

        /// <summary>
        /// Compares the scale with another scale of the same type.
        /// </summary>
        /// <param name="scaleDouble"></param>
        /// <returns></returns>
        public override bool EqualsNotOverride(ScaleDouble scaleDouble)
        {
            ScaleLinInverted scale = scaleDouble as ScaleLinInverted;
            if (scale == null)
                return false;

            // Compares the reciprocal fields exactly.
            return min == scale.min &&
                    max == scale.max &&
                    ratio == scale.ratio &&
                    pixMin == scale.pixMin &&
                    minExtreme == scale.minExtreme &&
                    maxExtreme == scale.maxExtreme;
        }

        #endregion
    }
}
