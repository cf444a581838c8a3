using qualelia.View.Utility;
using System;
using System.Linq;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Scale implementation for logarithmic scaling of double scales.
    /// </summary>
    public class ScaleLog : ScaleDouble
    {
        /// <summary>
        /// The scale stores log10 of values. Inputs below ZERO are pinned to LIN_ZERO, which equals
        /// log10(ZERO).
        /// </summary>
        private const double ZERO = 1.0E-09;
        private const double LIN_ZERO = -9;
        /// <summary>
        /// Upper fallback for the maximum extreme, in decades.
        /// </summary>
        private const double LIN_MAX = 380;
        /// <summary>
        /// The visible window spans at most 30 decades.
        /// </summary>
        private const double LIN_MAX_RANGE = 30;

        #region private members
        /// <summary>
        /// First pixel of the axis as set by UpdatePixelRatio.
        /// </summary>
        private int pixMin;
        /// <summary>
        /// Pixels per decade. It stays 0 until UpdatePixelRatio runs.
        /// </summary>
        private double ratio = 0;

        /// <summary>
        /// Visible window in decades, not in values.
        /// </summary>
        protected double min, max;
        /// <summary>
        /// Outer limits in decades.
        /// </summary>
        private double minExtreme, maxExtreme;
        #endregion

        #region consructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="min">minimum value of the scale</param>
        /// <param name="max">maximum value of the scale</param>
        public ScaleLog(double min, double max) : this(LIN_ZERO, double.MaxValue, min, max)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="minExtreme">minimum extreme value of the scale</param>
        /// <param name="maxExtreme">maximum extreme value of the scale</param>
        /// <param name="min">mimimum value of the scale</param>
        /// <param name="max">maximum value of the scale</param>
        public ScaleLog(double minExtreme, double maxExtreme, double min, double max)
        {
            // All stored fields are converted to log space first; the validation below works in
            // decades.
            this.minExtreme = Linearize(minExtreme);
            this.maxExtreme = Linearize(maxExtreme);
            ValidateExtremes();

            this.min = Linearize(min);
            this.max = Linearize(max);
            ValidateRange();
        }
        #endregion

        #region private methods
        protected double Linearize(double d)
        {
            return LinearizeStatic(d);
        }

        public static double LinearizeStatic(double d)
        {
            // Zero, negative and tiny values map to -9 instead of the NaN or negative infinity
            // that Math.Log10 would return.
            if (d < ZERO)
                return -9;

            return Math.Log10(d);
        }

        protected double DeLinearize(double d)
        {
            return DeLinearizeStatic(d);
        }
        public static double DeLinearizeStatic(double d)
        {
            // Inverse of LinearizeStatic for values at or above ZERO. Every value below ZERO comes
            // back as ZERO.
            return Math.Pow(10.0, d);
        }

        /// <summary>
        /// Unlike the linear scale, there is no minimum width check for the extremes.
        /// </summary>
        private void ValidateExtremes()
        {
            if (DoubleEx.IsNaNOrInfinity(minExtreme))
                minExtreme = LIN_ZERO;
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
            // An oversized window keeps its min and is cut at max = min + 30 decades, instead of
            // being recentred.
            if (range > LIN_MAX_RANGE)
            {
                realRange = LIN_MAX_RANGE;

                max = min + LIN_MAX_RANGE;
            }
            else if (range < MIN_RANGE)
            {
                realRange = MIN_RANGE;

                // A window narrower than MIN_RANGE decades is recentred with a width of 1E-6
                // decades.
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

            // Listeners are notified after every validation.
            FireScaled();
        }
        #endregion

        #region public methods
        public override ScaleDouble Clone()
        {
            // Fields are already in log space, so they are assigned directly instead of being
            // passed through the constructor, which would linearize them twice. The constructor
            // still fires Scaled once.
            return new ScaleLog(0, 0)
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
        /// Returns the type of the Scale (e.g. ScaleLog)
        /// </summary>
        public override ScaleType Type
        {
            get { return ScaleType.Logarithmic; }
        }

        /// <summary>
        /// Returns the minimum extreme value of the scale.
        /// </summary>
        public override double MinExtreme
        {
            // Extremes and bounds are returned as values by undoing the log.
            get { return DeLinearize(minExtreme); }
        }

        /// <summary>
        /// Returns the maximum extreme value of the scale.
        /// </summary>
        public override double MaxExtreme
        {
            get { return DeLinearize(maxExtreme); }
        }

        /// <summary>
        /// Returns the minimum boundary of the scale.
        /// </summary>
        public override double Min
        {
            get { return DeLinearize(min); }
        }

        /// <summary>
        /// Returns the maximum boundary of the scale.
        /// </summary>
        public override double Max
        {
            get { return DeLinearize(max); }
        }

        /// <summary>
        /// Returns the value per pixel ratio of the scale.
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
            // Pixel length is kept: old ratio times old span in decades, divided by the new span.
            double pixRange = ratio * (max - min);
            min = Linearize(newMin);
            max = Linearize(newMax);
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
            // New limits are linearized before validation, and the pixel length is taken before
            // the window moves.
            minExtreme = Linearize(newMin);
            maxExtreme = Linearize(newMax);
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
            // Same zoom rules as the linear scale, applied to decades. A factor of 0.5 halves the
            // number of visible decades.
            if (fctZoomCenter < 0 || fctZoomCenter > 1 || fctZoom < 0.5 || fctZoom > 2)
                return false;

            double newRange = (max - min) * fctZoom;
            if (newRange < MIN_RANGE)
            {
                return false;
            }

            // The decade position under the zoom centre keeps its relative place in the window.
            double center = min + (max - min) * fctZoomCenter;
            if (newRange > maxExtreme - minExtreme)
            {
                newRange = maxExtreme - minExtreme;
            }

            double oldMin = min, oldMax = max;
            min = center - newRange * fctZoomCenter;
            max = min + newRange;

            ValidateRange();

            // Returns false when validation undid the zoom.
            if (oldMin == min && oldMax == max)
                return false;

            // Ratio scales inversely with the span in decades.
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
            {
                return false;
            }

            if (newRange > maxExtreme - minExtreme)
            {
                newRange = maxExtreme - minExtreme;
            }

            double oldMax = max, oldMin = min;
            // Keeps max fixed and moves only the lower bound.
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
            // Pixel positions are read back as values and then taken to decades, so the window is
            // set in log space.
            double from = Linearize(TransformToScale(pixFrom));
            double to = Linearize(TransformToScale(pixTo));
            // Pixel length is captured before the window changes.
            double pixRange = ratio * (max - min);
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
            // Bounds given as values; nonpositive ones are pinned to -9 decades by Linearize.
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

            // The pan offset is measured in decades, so the same drag shifts by the same factor at
            // any zoom level.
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
            // Pixel count over the visible number of decades.
            this.pixMin = pixMin;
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

            double distance;
            // Span in decades. At 1 decade or more the step is a mantissa increment within each
            // decade: 10 gives one tick per decade, 2 gives 1,3,5,7,9, and 1 gives 1 to 9.
            double range = max - min;
            int exp = (int)Math.Floor(Math.Log10(range));
            // Below one decade the step comes from the span's own decade. Example: span 0.3 gives
            // pow 0.1; 0.5 is not below 0.3, so the step is 0.25.
            double pow = Math.Pow(10, exp);

            // calc ticks
            if (range > 5.0)
                distance = 10.0;
            else if (range >= 3.0)
                distance = 2.0;
            else if (range >= 1.0)
                distance = 1.0;
            else if (range > 5.0 * pow)
                distance = 5.0 * pow;
            else
                distance = 2.5 * pow;

            // Walks every decade from the one containing min until the hidden tick past max is added.
            double startExp = Math.Floor(min);
            for (double exponent = Math.Floor(min); exponent <= max + 1 && (list.ticks.Count == 0 || list.ticks[list.ticks.Count - 1].drawTick); exponent++)
            {
                double baseValue = Math.Pow(10.0, exponent);
                double factor = 1.0;
                // Fine steps start near min in the first decade, at a multiple of the step just
                // below it, instead of at mantissa 1.
                if (exponent == startExp && distance < 1.0)
                {
                    factor = Math.Pow(10.0, min) / baseValue;
                    factor = (int)(Math.Floor(factor / distance)) * distance;
                }
                while (factor < 10.0)
                {
                    double value = baseValue * factor;
                    double linValue = Math.Log10(value);
                    // Ticks below min are skipped.
                    if (linValue >= min)
                    {
                        if (linValue <= max)
                        {
                            DoubleTick dt = new DoubleTick(TransformToPixel(value), value);
                            list.ticks.Add(dt);
                        }
                        else
                        {
                            // The first value past max is kept as a hidden tick and ends the
                            // decade. Format needs it as the neighbour of the last visible tick
                            // and then drops it.
                            DoubleTick dt = new DoubleTick(TransformToPixel(value), value);
                            dt.drawTick = false;
                            list.ticks.Add(dt);
                            break;
                        }
                    }
                    factor = factor + distance;
                }
            }
            // The decade above max adds at most the hidden tick, because its first value already exceeds max.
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

            // Every tick except the last gets a label. The last is only the neighbour that sets
            // the previous tick's spacing.
            if (list.ticks.Count > 0)
            {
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

                    // Digits follow the gap to the next tick, so neighbouring labels differ.
                    int round = 0;

                    double range = dt2.value - dt.value;
                    // A gap of 2.5 times a power of ten needs one extra digit. The match allows
                    // for a rounding error of 1E-09. Example: gap 0.25 has floor(log10) = -1, so
                    // round is 1 + 1 = 2.
                    double fraction = range - 2.5 * (Math.Pow(10.0, Math.Floor(Math.Log10(range))));
                    if ((fraction >= 0 && fraction <= 1.0E-09) || (fraction >= -1.0E-09 && fraction <= 0))			// compute a proper value for round such that the closest ticks are discriminated
                        round++;				// special case: 2,5 * 10^x

                    if (scientific)
                        range /= dt2.value - Math.Pow(10.0, min);

                    // Gaps of 10 or more would give negative digit counts, which are clamped to 0.
                    round = Math.Max(0, round - (int)Math.Floor(Math.Log10(range)));
                    dt.text = scientific ? FormatScientific(dt.value, round) : FormatStandard(dt.value, round);
                }

                // The list always loses its last entry after labelling, whether or not it was the
                // hidden tick.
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
            // Values are taken to decades before mapping. No ±16000 limit, so the result must fit
            // in an int.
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
            // Unrounded pixel position in log space.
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
            // Half a pixel is added so the result is the value at the pixel's centre, then taken
            // back from decades.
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
            ScaleLog scale = scaleDouble as ScaleLog;
            if (scale == null)
                return false;

            // Compares the log-space fields exactly.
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
