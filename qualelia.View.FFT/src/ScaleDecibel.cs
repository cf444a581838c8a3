/*
 * Maps amplitude values onto a pixel axis on a decibel scale and keeps the visible window valid
 * while it is zoomed, panned or resized. Each value is converted to 20·log10 decibels on the way
 * in and converted back on the way out, and every bound and pixel calculation is done in decibels.
 * Every change to the window goes through ValidateRange, which clamps the width, shifts the window
 * inside the extremes and then raises FireScaled. Most range changes keep the old pixel span,
 * ratio·(max−min), and recompute ratio from it. CalcTicks builds ticks in decibels and Format
 * labels them afterwards.
 */
using System;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    public class ScaleDecibel : ScaleDouble
    {
        /// <summary>
        /// The decibel floor: 20·log10 of an amplitude below 10^(−180/20) = 1e-9 is replaced by
        /// this value.
        /// </summary>
        const double LIN_ZERO = -180;
        const double LIN_MAX = 7600;

        /// <summary>
        /// Widest allowed window width, in decibels, enforced by ValidateRange.
        /// </summary>
        const double LIN_MAX_RANGE = 600;
        /// <summary>
        /// pixMin is the pixel at the window's low edge, and ratio is pixels per decibel; together
        /// they turn a decibel offset from min into a pixel.
        /// </summary>
        int pixMin;
        double ratio;
        /// <summary>
        /// Window and extremes are stored in decibels, not in amplitude; the public properties
        /// convert back.
        /// </summary>
        protected double min, max;
        double minExtreme, maxExtreme;

        /// <summary>
        /// Uses the decibel floor as the lower extreme. Double.MaxValue linearizes to a finite
        /// value of about 6185 dB, so ValidateExtremes leaves it unchanged.
        /// </summary>
        public ScaleDecibel(double min, double max) :
            this(LIN_ZERO, Double.MaxValue, min, max)
        {
        }

        /// <summary>
        /// Extremes are set and repaired before the window, because ValidateRange clamps min and
        /// max against them.
        /// </summary>
        public ScaleDecibel(double minExtreme, double maxExtreme, double min, double max)
        {
            this.minExtreme = Linearize(minExtreme);
            this.maxExtreme = Linearize(maxExtreme);

            ValidateExtremes();

            this.min = Linearize(min);
            this.max = Linearize(max);

            ValidateRange();
        }

        protected double Linearize(double d)
        {
            return LinearizeStatic(d);
        }

        /// <summary>
        /// Amplitudes below 1e-9, which includes zero and negative values, return −180 before Log10
        /// is called. For example, 0.001 becomes −60 dB and 1 becomes 0 dB.
        /// </summary>
        public static double LinearizeStatic(double d)
        {
            const double factor = 20;

            if (d < Math.Pow(10, LIN_ZERO / factor))
                return LIN_ZERO;
            return factor * Math.Log10(d);
        }

        /// <summary>
        /// Inverse of Linearize: −60 dB gives 0.001. The floor is not undone, so −180 comes back as
        /// 1e-9.
        /// </summary>
        protected double DeLinearize(double d)
        {
            return Math.Pow(10, d / 20);
        }

        public static double DeLinearizeStatic(double d)
        {
            return Math.Pow(10, d / 20);
        }

        /// <summary>
        /// Replaces a NaN or infinite extreme with a default.
        /// </summary>
        void ValidateExtremes()
        {
            if (DoubleEx.IsNaNOrInfinity(minExtreme))
                minExtreme = LIN_ZERO;
            if (DoubleEx.IsNaNOrInfinity(maxExtreme))
                maxExtreme = LIN_MAX;
        }

        /// <summary>
        /// Keeps the width between MIN_RANGE and 600 dB, then shifts the window without changing
        /// its width so it starts at minExtreme or ends at maxExtreme. Min is checked first, so
        /// only one side is corrected. For example, min −100 and max 600 is 700 wide, so max
        /// becomes 500. A window narrower than MIN_RANGE is widened evenly around its midpoint.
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
            // Listeners are notified on every call, even when nothing changed.
            FireScaled();
        }

        public override ScaleDouble Clone()
        {
            // The constructor first runs validation on placeholder zeros, then the initializer
            // overwrites all six fields with this instance's values, including ratio and pixMin.
            return new ScaleDecibel(0, 0) { minExtreme = minExtreme, maxExtreme = maxExtreme, min = min, max = max, pixMin = pixMin, ratio = ratio };
        }

        public override ScaleType Type
        {
            get { return ScaleType.DecibelAmpl; }
        }

        /// <summary>
        /// The extreme and window properties return amplitudes, not decibels.
        /// </summary>
        public override double MinExtreme
        {
            get { return DeLinearize(minExtreme); }
        }

        public override double MaxExtreme
        {
            get { return DeLinearize(maxExtreme); }
        }

        public override double Min
        {
            get { return DeLinearize(min); }
        }

        public override double Max
        {
            get { return DeLinearize(max); }
        }

        public override double Ratio
        {
            get { return ratio; }
        }

        /// <summary>
        /// The pixel span is captured before the bounds change. Ratio is then rescaled so the same
        /// pixels cover the new window: 200 pixels over 100 dB give 2 px/dB, and over a new 50 dB
        /// window they give 4 px/dB.
        /// </summary>
        public override void SetRange(double newMin, double newMax)
        {
            double oldPixRange = ratio * (max - min);
            min = Linearize(newMin);
            max = Linearize(newMax);
            ValidateRange();
            ratio = oldPixRange / (max - min);
        }

        public override void SetExtremeRange(double newMin, double newMax)
        {
            minExtreme = Linearize(newMin);
            maxExtreme = Linearize(newMax);

            // The pixel span is taken from the window before validation, because clamping the
            // window against the new extremes can change its width.
            double oldPixRange = ratio * (max - min);
            ValidateExtremes();
            ValidateRange();
            ratio = oldPixRange / (max - min);
        }

        /// <summary>
        /// Zooms around a point given as a fraction of the window. Returns false for out-of-range
        /// factors, a width below MIN_RANGE, or a result that validation leaves unchanged.
        /// </summary>
        public override bool Zoom(double fctZoomCenter, double fctZoom)
        {
            // fctZoomCenter between 0 and 1, fctZoom between 0.5 and 2
            if (fctZoomCenter < 0 || fctZoomCenter > 1 || fctZoom < 0.5 || fctZoom > 2)
                return false;

            double newRange = (max - min) * fctZoom;
            if (newRange < MIN_RANGE)
                return false;

            // The pivot stays at the same fraction of the window. For example, min −100, max −20,
            // centre 0.5 and factor 0.5 give a pivot of −60 and a new window of −80 to −40.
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

            // Scaling ratio by old width over new width keeps the window's pixel span unchanged.
            ratio *= (oldMax - oldMin) / (max - min);

            return true;
        }

        /// <summary>
        /// Zooms with max held fixed, so only the lower bound moves.
        /// </summary>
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

            min = max - newRange;

            ValidateRange();

            // Zoom could not be made since range was the same --> no beautifying!
            if (oldMin == min && oldMax == max)
                return false;

            ratio *= (oldMax - oldMin) / (max - min);

            return true;
        }

        /// <summary>
        /// Converts both pixels to decibels through the current mapping, and orders them so either
        /// drag direction works.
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

        /// <summary>
        /// Same as the pixel zoom, but the bounds are given as amplitudes.
        /// </summary>
        public override void ZoomByValues(double minInput, double maxInput)
        {
            double pixMinInput = Linearize(minInput);
            double pixMaxInput = Linearize(maxInput);
            double oldPixRange = ratio * (max - min);
            min = (pixMinInput < pixMaxInput) ? pixMinInput : pixMaxInput;
            max = (pixMinInput < pixMaxInput) ? pixMaxInput : pixMinInput;
            ValidateRange();

            ratio = oldPixRange / (max - min);
        }

        /// <summary>
        /// Shifts both bounds by the decibel distance between the two pixels, opposite to the drag.
        /// Ratio is not updated. Returns whether validation let the window move.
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
            // Subtracts in integers, then divides by the decibel width to get pixels per decibel.
            ratio = (pixMax - pixMin) / (max - min);
        }

        /// <summary>
        /// Ticks are placed at multiples of a step in decibels. Tick values stay in decibels; the
        /// pixel position is found by converting to amplitude and back.
        /// </summary>
        public override DoubleTickList CalcTicks(Axis axis)
        {
            DoubleTickList list = new DoubleTickList();
            if (axis.Control.PixelRange == 0)
                return list;

            double min = this.min;
            double max = this.max;
            double newRange = max - min;
            int intervalCount = 8;

            // The step starts at 20 dB and is halved until it is at most a tenth of... rather, at
            // most one eighth of the window. For a 60 dB window, dist is 7.5, so the step goes 20,
            // 10, 5.
            double dist = newRange / intervalCount;
            double factorMajor = 20;
            if (newRange < 0)
                return list;
            while (factorMajor > dist)
                factorMajor /= 2;

            // When the window width is zero, dist is zero and halving only stops once the step
            // underflows to 0.0; returning here avoids an endless tick loop.
            if (factorMajor == 0.0) return list;

            // The first tick is the smallest multiple of the step that is not below min. For
            // example, min −63 with step 5 gives −60.
            double d = Math.Ceiling(min / factorMajor) * factorMajor;
            for (; d <= max; d += factorMajor)
            {
                DoubleTick major = new DoubleTick(TransformToPixel(DeLinearize(d)), d);
                list.ticks.Add(major);
            }

            // This tick lies one step past max and is not drawn. It gives Format a next value for
            // the last visible tick, and Format removes it afterwards.
            DoubleTick last = new DoubleTick(TransformToPixel(DeLinearize(d)), d);
            last.drawTick = false;
            list.ticks.Add(last);

            return list;
        }

        /// <summary>
        /// Labels each tick from its gap to the next tick. Only Notation.Scientific switches to
        /// scientific form; every other notation uses standard form.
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
                    if (notation == Notation.Standard)
                        scientific = false;
                    else if (notation == Notation.Scientific)
                        scientific = true;
                    else
                        scientific = false;

                    int decimals = 0;
                    double diff = nextTick.value - tick.value;

                    // Measures how far the gap is from 2.5 times its power of ten. A gap of 2.5
                    // gives rest 0, which earns one extra decimal; a gap of 5 gives rest 2.5,
                    // which does not.
                    double rest = diff - 2.5 * Math.Pow(10, Math.Floor(Math.Log10(diff)));

                    const double factor = 20;

                    double limit = Math.Pow(10, LIN_ZERO / factor);

                    if ((rest >= 0 && rest <= limit) || (rest >= -limit && rest <= 0))
                        ++decimals;

                    // In scientific form, the gap is expressed relative to the power of ten of the
                    // larger tick magnitude.
                    if (scientific)
                        diff /= Math.Pow(10, Math.Floor(Math.Log10(Math.Max(Math.Abs(tick.value), Math.Abs(nextTick.value)))));

                    // Finer gaps get more decimals. A gap of 2.5 gives 1 − 0 = 1 and is formatted
                    // with 3 decimals in standard form; a gap of 5 gives 0 and is formatted with
                    // 2.
                    decimals = Math.Max(0, decimals - (int)Math.Floor(Math.Log10(diff)));
                    tick.text = scientific
                        ? FormatScientific(tick.value, decimals)
                        : FormatStandard(tick.value, decimals + 2);
                }
                // Removes the trailing sentinel; by this point it has already served as nextTick
                // for the last label.
                list.ticks.RemoveAt(list.ticks.Count - 1);


            }

        }

        /// <summary>
        /// Floors the offset from min in pixels. Results beyond ±16000 become the base class's
        /// pixel limits.
        /// </summary>
        public override int TransformToPixel(double value)
        {
            double d = Math.Floor((Linearize(value) - min) * ratio) + pixMin;
            if ((d > 16000)) return MAX_PIX_LIMIT;
            else if (d < -16000) return MIN_PIX_LIMIT;
            else return (int)d;
        }

        public override int TransformToPixelWithoutLimit(double value)
        {
            return (int)(Math.Floor((Linearize(value) - min) * ratio) + pixMin);
        }

        /// <summary>
        /// Same mapping as TransformToPixel, without flooring or limits.
        /// </summary>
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
        /// The 0.5 maps the pixel to its centre before converting back to amplitude.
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
        /// True only for another ScaleDecibel whose six stored fields are all exactly equal.
        /// </summary>
        public override bool EqualsNotOverride(ScaleDouble scaleDouble)
        {
            ScaleDecibel scale = scaleDouble as ScaleDecibel;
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
