/*
 * Maps positive values onto a pixel axis through the internal coordinate −log10(value), so larger
 * values land nearer the low internal bound. Public minimums therefore pair with internal
 * maximums: the constructors, SetRange, SetExtremeRange and the Min, Max and extreme properties
 * all swap ends. ValidateRange keeps the internal window valid and raises FireScaled on every
 * change, and range changes rescale ratio so the pixel span stays the same. Ticks are built per
 * decade in CalcTicks and labelled by Format.
 */
using System;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    public class ScaleLogInverted : ScaleDouble
    {
        /// <summary>
        /// Values at or below MIN, or at or above MAX, are clamped to the matching internal bound,
        /// LIN_MAX or LIN_MIN.
        /// </summary>
        const double MIN = 1e-9;
        const double MAX = 1e9;
        const double LIN_MIN = -9;
        const double LIN_MAX = 9;
        /// <summary>
        /// Maximum window width in decades. It is larger than the 18 decades between LIN_MIN and
        /// LIN_MAX.
        /// </summary>
        const double LIN_MAX_RANGE = 1e7;

        int pixMin;
        double ratio;
        protected double min, max;
        double minExtreme, maxExtreme;

        /// <summary>
        /// The value −9 linearizes to LIN_MAX and Double.MaxValue to LIN_MIN, so the default
        /// extremes cover internal −9 to 9, which is values from 1e-9 to 1e9.
        /// </summary>
        public ScaleLogInverted(double min, double max):
            this(LIN_MIN, Double.MaxValue, min, max)
        {
        }

        public ScaleLogInverted(double minExtreme, double maxExtreme, double min, double max)
        {
            // The public minimum becomes the internal maximum, because negating the logarithm
            // reverses order.
            this.maxExtreme = Linearize(minExtreme);
            this.minExtreme = Linearize(maxExtreme);

            ValidateExtremes();

            this.max = Linearize(min);
            this.min = Linearize(max);

            ValidateRange();
        }

        /// <summary>
        /// For example, 100 gives −2 and 0.01 gives 2. Zero and negative values fall in the first
        /// branch and give 9.
        /// </summary>
        protected double Linearize(double d)
        {
            if (d <= MIN)
                return LIN_MAX;
            if (d >= MAX)
                return LIN_MIN;
            return -Math.Log10(d);
        }

        /// <summary>
        /// Inverse of Linearize, with bounds clamped the same way: 2 gives 0.01, and −9 or lower
        /// gives 1e9.
        /// </summary>
        protected double DeLinearize(double d)
        {
            if (d <= LIN_MIN)
                return MAX;
            if (d >= LIN_MAX)
                return MIN;
            return Math.Pow(10, -d);
        }

        void ValidateExtremes()
        {
            if (DoubleEx.IsNaNOrInfinity(minExtreme))
                minExtreme = LIN_MIN;
            if (DoubleEx.IsNaNOrInfinity(maxExtreme))
                maxExtreme = LIN_MAX;
        }

        /// <summary>
        /// Clamps the internal width to between MIN_RANGE and LIN_MAX_RANGE, then shifts the window
        /// into the internal extremes without changing its width. Min is checked first, and
        /// listeners are always notified.
        /// </summary>
        void ValidateRange()
        {
            double oldRange = max - min;
            double range = oldRange;
            if (oldRange > LIN_MAX_RANGE)
            {
                range = LIN_MAX_RANGE;
                max = min + LIN_MAX_RANGE;
            }
            else if (oldRange < MIN_RANGE)
            {
                range = MIN_RANGE;
                double m = min + oldRange / 2;
                min = m - MIN_RANGE / 2;
                max = m + MIN_RANGE / 2;
            }

            if (min < minExtreme)
            {
                min = minExtreme;
                max = minExtreme + range;
            }
            else if (max > maxExtreme)
            {
                max = maxExtreme;
                min = maxExtreme - range;
            }
            FireScaled();
        }

        public override ScaleDouble Clone()
        {
            // The constructor validates placeholder zeros, then the initializer overwrites all six
            // internal fields.
            return new ScaleLogInverted(0, 0) { minExtreme = minExtreme, maxExtreme = maxExtreme, min = min, max = max, pixMin = pixMin, ratio = ratio };
        }

        public override ScaleType Type
        {
            get { return ScaleType.LogarithmicInverted; }
        }

        /// <summary>
        /// Each public property reads the opposite internal field, so MinExtreme and Min are the
        /// smallest values.
        /// </summary>
        public override double MinExtreme
        {
            get { return DeLinearize(maxExtreme); }
        }

        public override double MaxExtreme
        {
            get { return DeLinearize(minExtreme); }
        }

        public override double Min
        {
            get { return DeLinearize(max); }
        }

        public override double Max
        {
            get { return DeLinearize(min); }
        }

        public override double Ratio
        {
            get { return ratio; }
        }

        /// <summary>
        /// The pixel span is captured before the bounds change, so ratio can be rescaled to keep
        /// it.
        /// </summary>
        public override void SetRange(double newMin, double newMax)
        {
            double oldPixRange = ratio * (max - min);

            // Swapped assignment: newMin 0.01 becomes max 2, and newMax 100 becomes min −2.
            max = Linearize(newMin);
            min = Linearize(newMax);

            ValidateRange();

            ratio = oldPixRange / (max - min);
        }

        public override void SetExtremeRange(double newMin, double newMax)
        {
            maxExtreme = Linearize(newMin);
            minExtreme = Linearize(newMax);

            // The pixel span is taken from the window before validation against the new extremes.
            double oldPixRange = ratio * (max - min);
            ValidateExtremes();
            ValidateRange();
            ratio = oldPixRange / (max - min);
        }

        /// <summary>
        /// Fractions are measured from the internal min, which is the largest value. Otherwise this
        /// matches the decibel zoom. Returns false when the arguments are rejected or when
        /// validation leaves the window unchanged.
        /// </summary>
        public override bool Zoom(double fctZoomCenter, double fctZoom)
        {
            // fctZoomCenter between 0 and 1, fctZoom between 0.5 and 2
            if (fctZoomCenter < 0 || fctZoomCenter > 1 || fctZoom < 0.5 || fctZoom > 2)
                return false;

            double newRange = (max - min) * fctZoom;
            if (newRange < MIN_RANGE)
                return false;

            double pivot = min + (max - min) * fctZoomCenter;
            if (newRange > maxExtreme - minExtreme)
                newRange = maxExtreme - minExtreme;
            double oldMin = min;
            double oldMax = max;

            min = pivot - newRange * fctZoomCenter;
            max = min + newRange;

            ValidateRange();
            // Zoom could not be made since range was the same --> no beautifying!
            if (oldMin == min && oldMax == max)
                return false;

            ratio *= (oldMax - oldMin) / (max - min);

            return true;
        }

        public override bool Zoom(double fctZoom)
        {
            // fctZoom between 0.5 and 2
            if (fctZoom < 0.5 || fctZoom > 2)
                return false;

            double newRange = (max - min) * fctZoom;
            if (newRange < MIN_RANGE)
                return false;

            if (newRange > maxExtreme - minExtreme)
                newRange = maxExtreme - minExtreme;

            double oldMax = max;
            double oldMin = min;

            // Holding the internal max fixed keeps the smallest visible value in place.
            min = max - newRange;

            ValidateRange();

            // Zoom could not be made since range was the same --> no beautifying!
            if (oldMin == min && oldMax == max)
                return false;

            ratio *= (oldMax - oldMin) / (max - min);

            return true;
        }

        /// <summary>
        /// Converts pixels to values, then to internal coordinates, and orders them so either drag
        /// direction works.
        /// </summary>
        public override void Zoom(int pixFrom, int pixTo)
        {
            double d1 = Linearize(TransformToScale(pixFrom));
            double d2 = Linearize(TransformToScale(pixTo));
            double oldPixRange = ratio * (max - min);
            min = (d1 < d2) ? d1 : d2;
            max = (d1 < d2) ? d2 : d1;
            ValidateRange();

            ratio = oldPixRange / (max - min);
        }

        public override void ZoomByValues(double minInput, double maxInput)
        {
            // Values are linearized and then ordered. The smaller internal coordinate, which is
            // the larger value, becomes min.
            double pixMinInput = Linearize(minInput);
            double pixMaxInput = Linearize(maxInput);
            double oldPixRange = ratio * (max - min);
            min = (pixMinInput < pixMaxInput) ? pixMinInput : pixMaxInput;
            max = (pixMinInput < pixMaxInput) ? pixMaxInput : pixMinInput;
            ValidateRange();

            ratio = oldPixRange / (max - min);
        }

        /// <summary>
        /// Moves both bounds by the internal distance between the two pixels, without updating
        /// ratio. Returns whether validation allowed a move.
        /// </summary>
        public override bool Pan(int pixFrom, int pixTo)
        {
            double oldMin = min;
            double oldMax = max;
            double d1 = Linearize(TransformToScale(pixFrom));
            double d2 = Linearize(TransformToScale(pixTo));
            min += d1 - d2;
            max += d1 - d2;
            ValidateRange();
            return (min != oldMin || max != oldMax);
        }

        public override void UpdatePixelRatio(int pixMin, int pixMax)
        {
            this.pixMin = pixMin;
            ratio = (pixMax - pixMin) / (max - min);
        }

        /// <summary>
        /// Walks decades from floor(min) and adds ticks at multiples of a step within each decade.
        /// A candidate's coordinate, log10(factor), equals Linearize(1/factor), so it is placed at
        /// the pixel of 1/factor and stores factor as its value.
        /// </summary>
        public override DoubleTickList CalcTicks(Axis axis)
        {
            DoubleTickList list = new DoubleTickList();
            if (axis.Control.PixelRange == 0)
                return list;

            double factorMajor;
            // The step is chosen from the width in decades: above 5 it is 10, so only decade
            // starts; 3 to 5 gives 2; 1 to 3 gives 1; below 1 it is 5 or 2.5 times the width's
            // power of ten.
            double range = max - min;
            int exp = (int)Math.Floor(Math.Log10(range));
            double magnitude = Math.Pow(10, exp);
            if (range > 5)
                factorMajor = 10;
            else if (range >= 3)
                factorMajor = 2;
            else if (range >= 1)
                factorMajor = 1;
            else if (range > 5 * magnitude)
                factorMajor = 5 * magnitude;
            else
                factorMajor = 2.5 * magnitude;

            bool sentinelAdded = false;
            // For min −2 and max 1, the width is 3 and the step 2. Ticks are 0.01, 0.03, 0.05 and
            // so on, up to 10; then 30 exceeds max, becomes the sentinel and ends both loops.
            for (double i = Math.Floor(min); !sentinelAdded && i <= max + 1; ++i)
            {
                double mag = Math.Pow(10, i);
                // When the step is finer than one decade, the first decade starts at the step
                // multiple at or below 10^min instead of at 1, which skips steps that lie before
                // min.
                double startFactor = (i == Math.Floor(min) && factorMajor < 1)
                    ? (int)Math.Floor((Math.Pow(10, min) / mag) / factorMajor) * factorMajor
                    : 1;

                for (double relFactor = startFactor; relFactor < 10; relFactor += factorMajor)
                {
                    double factor = mag * relFactor;
                    double factorInv = 1 / factor;
                    double log10 = Math.Log10(factor);
                    if (log10 >= min)
                    {
                        // The first candidate past max is kept as an undrawn tick, so Format has a
                        // next value for the last visible tick.
                        if (log10 > max)
                        {
                            DoubleTick tick = new DoubleTick(TransformToPixel(factorInv), factor);
                            tick.drawTick = false;
                            list.ticks.Add(tick);
                            sentinelAdded = true;
                            break;
                        }

                        DoubleTick major = new DoubleTick(TransformToPixel(factorInv), factor);
                        list.ticks.Add(major);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Labels each tick from its gap to the next tick, then drops the final tick.
        /// </summary>
        public override void Format(Axis axis)
        {
            DoubleTickList list = axis.Layout.TickList;
            Notation notation = axis.Layout.Notation;

            if (list.ticks.Count > 0)
            {
                for (int i = 0; i < list.ticks.Count - 1; ++i)
                {
                    DoubleTick tick = list.ticks[i];
                    DoubleTick nextTick = list.ticks[i + 1];

                    // Decide scentific or standard
                    bool scientific;
                    // In automatic notation, values below 1e-5 or at least 1e6 are labelled in
                    // scientific form.
                    if (notation == Notation.Standard)
                        scientific = false;
                    else if (notation == Notation.Scientific)
                        scientific = true;
                    else
                        scientific = (tick.value < 1e-5 || tick.value >= 1e6);

                    int decimals = 0;
                    double diff = nextTick.value - tick.value;

                    // A gap within 1e-9 of 2.5 times its power of ten earns one extra decimal. For
                    // example, 0.25 does, and 0.2 does not.
                    double rest = diff - 2.5 * Math.Pow(10, Math.Floor(Math.Log10(diff)));
                    if ((rest >= 0 && rest <= MIN) || (rest >= -MIN && rest <= 0))
                        ++decimals;

                    // In scientific form, the gap is divided by the next tick's value minus 10^min
                    // before decimals are counted.
                    if (scientific)
                        diff /= nextTick.value - Math.Pow(10, min);

                    // Finer gaps need more decimals. A gap of 0.02 gives 0 − (−2) = 2.
                    decimals = Math.Max(0, decimals - (int)Math.Floor(Math.Log10(diff)));
                    tick.text = scientific
                        ? FormatScientific(tick.value, decimals)
                        : FormatStandard(tick.value, decimals);
                }
                // The final tick is removed after labelling, because it was only used as nextTick
                // for the tick before it.
                list.ticks.RemoveAt(list.ticks.Count - 1);
            }

        }

        public override int TransformToPixelWithoutLimit(double value)
        {
            return (int)(Math.Floor((Linearize(value) - min) * ratio) + pixMin);
        }

        /// <summary>
        /// Floors the offset from the internal min in pixels. Results beyond ±16000 become the base
        /// class's pixel limits.
        /// </summary>
        public override int TransformToPixel(double value)
        {
            double d = Math.Floor((Linearize(value) - min) * ratio) + pixMin;
            if ((d > 16000)) return MAX_PIX_LIMIT;
            else if (d < -16000) return MIN_PIX_LIMIT;
            else return (int)d;
        }

        public override double TransformToContinuousPixel(double value)
        {
            return ((Linearize(value) - min) * ratio + pixMin);
        }

        public override int[] TransformToPixel(double[] values)
        {
            int[] pixValues = new int[values.Length];
            for (int i = 0; i < values.Length; ++i)
            {
                double d = Math.Floor((Linearize(values[i]) - min) * ratio) + pixMin;
                if (d > 16000) pixValues[i] = MAX_PIX_LIMIT;
                else if (d < -16000) pixValues[i] = MIN_PIX_LIMIT;
                else pixValues[i] = (int)d;
            }
            return pixValues;
        }

        public override int[] TransformToPixelWithoutLimit(double[] values)
        {

            int[] pixValues = new int[values.Length];
            for (int i = 0; i < values.Length; ++i)
            {
                double d = Math.Floor((Linearize(values[i]) - min) * ratio) + pixMin;
                pixValues[i] = (int)d;
            }
            return pixValues;
        }

        /// <summary>
        /// The 0.5 maps the pixel to its centre, and DeLinearize turns the internal coordinate back
        /// into a value.
        /// </summary>
        public override double TransformToScale(int pixValue)
        {
            return DeLinearize(min + (0.5 + pixValue - pixMin) / ratio);
        }

        public override double TransformToScaleFromContinuousPixel(double pixValue)
        {
            return DeLinearize((min + (pixValue - pixMin) / ratio));
        }

        /// <summary>
        /// True only for another ScaleLogInverted whose six internal fields are all exactly equal.
        /// </summary>
        public override bool EqualsNotOverride(ScaleDouble scaleDouble)
        {
            ScaleLogInverted scale = scaleDouble as ScaleLogInverted;
            if (scale == null)
                return false;

            return
                min == scale.min &&
                max == scale.max &&
                ratio == scale.ratio &&
                pixMin == scale.pixMin &&
                minExtreme == scale.minExtreme &&
                maxExtreme == scale.maxExtreme;
        }
    }
}
