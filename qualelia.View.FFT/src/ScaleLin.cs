using qualelia.View.Utility;
using System;
using System.Linq;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Scale implementation for linear scaling of double scales.
    /// </summary>
    public class ScaleLin : ScaleDouble
    {
        #region private members
        /// <summary>
        /// First pixel of the axis as set by UpdatePixelRatio. Transforms measure pixel offsets
        /// from here.
        /// </summary>
        private int pixMin;
        /// <summary>
        /// Pixels per value unit. It stays 0 until UpdatePixelRatio runs, so pixel transforms are
        /// not meaningful before then.
        /// </summary>
        private double ratio = 0;

        /// <summary>
        /// Visible window. ValidateRange keeps it at least MIN_RANGE wide and inside the extremes.
        /// </summary>
        private double min, max;
        /// <summary>
        /// Outer limits that zooming and panning may not leave.
        /// </summary>
        private double minExtreme, maxExtreme;
        #endregion

        #region consructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="min">minimum value of the scale</param>
        /// <param name="max">maximum value of the scale</param>
        public ScaleLin(double min, double max) : this(double.MinValue, double.MaxValue, min, max)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="minExtreme">minimum extreme value of the scale</param>
        /// <param name="maxExtreme">maximum extreme value of the scale</param>
        /// <param name="min">mimimum value of the scale</param>
        /// <param name="max">maximum value of the scale</param>
        public ScaleLin(double minExtreme, double maxExtreme, double min, double max)
        {
            // Extremes are stored and validated before the range, because ValidateRange clamps min
            // and max against them.
            this.minExtreme = minExtreme;
            this.maxExtreme = maxExtreme;
            ValidateExtremes();

            this.min = min;
            this.max = max;
            ValidateRange();
        }
        #endregion

        #region private methods
        private void ValidateExtremes()
        {
            // NaN or infinite limits fall back to the widest finite double values, so later
            // subtraction stays finite.
            if (DoubleEx.IsNaNOrInfinity(minExtreme))
                minExtreme = double.MinValue;
            if (DoubleEx.IsNaNOrInfinity(maxExtreme))
                maxExtreme = double.MaxValue;

            // some sanity checks
            if (maxExtreme - minExtreme < MIN_RANGE)
            {
                // A too-narrow pair of limits is widened upward from minExtreme. Only when
                // minExtreme is already double.MaxValue is it widened downward, so the sum cannot
                // overflow.
                if (minExtreme < double.MaxValue)
                    maxExtreme = minExtreme + MIN_RANGE;
                else
                    minExtreme = maxExtreme - MIN_RANGE;
            }
        }

        /// <summary>
        /// This method mustn't be called outside the Constructor, because the rules not to allow max>maxExtreme and min<minExtreme stop working outside the Constructor.
        /// </summary>
        private void ValidateRange()
        {
            // realRange is the width the window keeps after the checks below. The extreme clamp
            // reuses it so shifting the window never changes its width.
            double range = max - min;
            double realRange = range;

            if (range > MAX_RANGE)
            {
                // An oversized window is recentred on its old middle with a width of 1E30 (5E29 on
                // each side).
                realRange = MAX_RANGE;

                double center = min + range / 2.0;
                min = center - 5E29;
                max = center + 5E29;
            }
            else if (range < MIN_RANGE)
            {
                // A window narrower than MIN_RANGE is recentred with a width of 1E-6. Example: min
                // 3 and max 3 become 2.9999995 and 3.0000005.
                realRange = MIN_RANGE;

                double center = min + range / 2.0;
                min = center - 5E-7;
                max = center + 5E-7;
            }

            // Only one side is corrected, min first. The window is shifted, not cut, so it keeps
            // realRange.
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

            // Listeners are notified after every validation, including the one in the constructor.
            FireScaled();
        }
        #endregion

        #region public methods
        public override ScaleDouble Clone()
        {
            // The constructor validates the bounds again and fires Scaled. The pixel mapping is
            // copied afterwards so it is not lost.
            return new ScaleLin(minExtreme, maxExtreme, min, max) { pixMin = this.pixMin, ratio = this.ratio };
        }
        #endregion


        #region public properties
        /// <summary>
        /// Returns the type of the Scale (e.g. DoubleScaleLinear)
        /// </summary>
        public override ScaleType Type
        {
            get { return ScaleType.Linear; }
        }

        /// <summary>
        /// Returns the minimum extreme value of the scale.
        /// </summary>
        public override double MinExtreme
        {
            get { return minExtreme; }
        }

        /// <summary>
        /// Returns the maximum extreme value of the scale.
        /// </summary>
        public override double MaxExtreme
        {
            get { return maxExtreme; }
        }

        /// <summary>
        /// Returns the minimum boundary of the scale.
        /// </summary>
        public override double Min
        {
            get { return min; }
        }

        /// <summary>
        /// Returns the maximum boundary of the scale.
        /// </summary>
        public override double Max
        {
            get { return max; }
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
            // The pixel length of the axis is kept. Pixel length is the old ratio times the old
            // span, and the new ratio is that length over the new span. Example: ratio 2 over span
            // 100 is 200 px; a new span of 50 gives ratio 4.
            double pixRange = ratio * (max - min);
            min = newMin;
            max = newMax;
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
            minExtreme = newMin;
            maxExtreme = newMax;
            // Pixel length is taken before validation changes min and max.
            double pixRange = ratio * (max - min);

            // Extremes first, so ValidateRange clamps the current window against the new limits.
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
            // One step zooms by at most a factor of 2 either way. The centre is a fraction of the
            // window, from 0 (min) to 1 (max).
            if (fctZoomCenter < 0 || fctZoomCenter > 1 || fctZoom < 0.5 || fctZoom > 2)
                return false;

            // A factor below 1 narrows the window (zoom in); above 1 widens it.
            double newRange = (max - min) * fctZoom;
            if (newRange < MIN_RANGE)
                return false;

            // The value under the zoom centre keeps its relative position. Example: window 0..100,
            // centre 0.25, factor 0.5 gives 12.5..62.5, and 25 stays a quarter of the way in.
            double center = min + (max - min) * fctZoomCenter;
            // The window may not grow wider than the extremes allow.
            if (newRange > maxExtreme - minExtreme)
                newRange = maxExtreme - minExtreme;

            double oldMin = min, oldMax = max;
            min = center - newRange * fctZoomCenter;
            max = min + newRange;

            ValidateRange();

            // Returns false when validation left the window unchanged, for example when already
            // fully zoomed out.
            if (oldMin == min && oldMax == max)
                return false;

            // Ratio scales inversely with the span, so the axis keeps its pixel length.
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

            double oldMax = max, oldMin = min;
            // This overload keeps max fixed and moves only min.
            min = max - newRange;

            ValidateRange();

            // Both bounds are compared, since the extreme clamp may move max.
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
            // TransformToScale reads the centre of each pixel.
            double from = TransformToScale(pixFrom);
            double to = TransformToScale(pixTo);
            double pixRange = ratio * (max - min);
            // Bounds are ordered so a drag in either direction gives a valid window.
            min = @from < to ? @from : to;
            max = @from < to ? to : @from;
            ValidateRange();

            // Runs on the bounds as ValidateRange left them.
            if (max - min < MIN_RANGE)
            {
                min = min + (max - min - MIN_RANGE) / 2.0;
                // Uses the min that was just reassigned, so this span is measured after the shift.
                max = min + (max - min + MIN_RANGE) / 2.0;
            }

            // Pixel length kept as in SetRange.
            ratio = pixRange / (max - min);
        }

        /// <summary>
        /// Zooms the scale.
        /// </summary>
        /// <param name="minInput">start value to zoom</param>
        /// <param name="maxInput">end value to zoom</param>
        public override void ZoomByValues(double minInput, double maxInput)
        {
            // Same as the pixel overload, but the bounds are given as scale values.
            double from = minInput;
            double to = maxInput;
            double pixRange = ratio * (max - min);
            min = @from < to ? @from : to;
            max = @from < to ? to : @from;
            ValidateRange();

            if (max - min < MIN_RANGE)
            {
                min = min + (max - min - MIN_RANGE) / 2.0;
                max = min + (max - min + MIN_RANGE) / 2.0;
            }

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

            double from = TransformToScale(pixFrom);
            double to = TransformToScale(pixTo);

            // The window moves by the value distance the pointer travelled, in the opposite
            // direction, so the content follows the pointer. Example: dragging from value 10 to
            // value 12 lowers both bounds by 2.
            min += from - to;
            max += from - to;

            // Clamping can stop the pan at an extreme, which then shows up as an unchanged window.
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
            // Pixel count over value span. Example: 500 px for span 100 gives ratio 5. A zero span
            // would give an infinite ratio, which ValidateRange prevents.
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

            double range = max - min;
            // Splits the span into mantissa rem in [1, 10) and distance = 10^exp. The branches
            // below pick a step of 0.1, 0.25, 0.5 or 1 times that decade. Example: span 37 gives
            // exp 1, rem 3.7 and distance 10, then a step of 5.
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

            // The first tick is the smallest multiple of the step at or above min, so ticks fall
            // on round values.
            double value = distance * Math.Ceiling(min / distance);
            while (value <= max)
            {
                list.ticks.Add(new DoubleTick(TransformToPixel(value), value));
                value += distance;
            }

            // Number of tick intervals across the span. Format uses it to rebuild the step from
            // the current bounds.
            list.linTickFct = range / distance;

            return list;
        }

        /// <summary>
        /// Formats the DoubleTicks contained in the list
        /// </summary>
        /// <param name="axis">the axis holding the list with the ticks</param>
        public override void Format(Axis axis)
        {
            // Tick values are labelled in place. The list is expected to come from CalcTicks.
            DoubleTickList list = axis.Layout.TickList;

            AxisTime axisTime = axis as AxisTime;
            if (axisTime != null && axisTime.CurrentAxisTimeType == AxisTimeType.TimeStamps)
            {
                AxisTime at = (AxisTime)axis;
                foreach (DoubleTick dt in list.ticks)
                {
                    // Time-stamp axes label ticks as real times instead of numbers.
                    dt.text = at.GetRealTimeStringByAxisTime(dt.value);
                }
            }
            else
            {
                Notation not = axis.Layout.Notation;

                // The step is rebuilt from the current span and the stored interval count.
                double newTickDistance = (max - min) / list.linTickFct;
                // Index of the first tick counted from zero in whole steps. A zero step yields
                // index 0 instead of dividing by zero.
                list.linStartIndex = newTickDistance == 0 ? 0 : (int)Math.Ceiling(min / newTickDistance);

                bool scientific;
                if (not == Notation.Scientific)
                    scientific = true;
                else if (not == Notation.Standard)
                    scientific = false;
                else
                    scientific = Math.Abs(min) > 100000 || Math.Abs(max) > 100000 || max - min < 0.0001;

                int round;
                if (scientific)
                    round = -(int)Math.Floor(Math.Log10(newTickDistance / Math.Max(Math.Abs(min), Math.Abs(max))));
                else
                    round = -(int)Math.Floor(Math.Log10(newTickDistance)) + 1;
                // Steps of 10 or more would give negative digit counts, so they are clamped to 0.
                round = Math.Max(0, round);

                AxisTime axisTime2 = axis as AxisTime;
                if (axisTime2 != null && axisTime2.CurrentAxisTimeType == AxisTimeType.SortSignal)
                {
                    foreach (DoubleTick dt in list.ticks)
                    {
                        // Sorted-signal axes map the axis position to the signal value before
                        // labelling.
                        double value = axisTime2.GetSignalValueByAxisValue(dt.value);
                        dt.text = scientific ? FormatScientific(value, round) : FormatStandard(value, round);
                    }
                }
                else
                {
                    foreach (DoubleTick dt in list.ticks)
                        dt.text = scientific ? FormatScientific(dt.value, round) : FormatStandard(dt.value, round);
                }
            }
        }

        /// <summary>
        /// Transforms a value of the scale to the corresponding pixel.
        /// </summary>
        /// <param name="value">value to transform</param>
        /// <returns>Pixel</returns>
        public override int TransformToPixel(double value)
        {
            // Floor rather than a cast, so values left of min round consistently toward lower
            // pixels.
            double d = (Math.Floor((value - min) * ratio) + pixMin);
            int res;
            // Pixels beyond ±16000 are replaced by the limit constants so far-off values do not
            // reach the int cast unbounded.
            if (d > 16000.0)
                res = MAX_PIX_LIMIT;
            else if (d < -16000.0)
                res = MIN_PIX_LIMIT;
            else
                res = (int)d;

            return res;
        }

        /// <summary>
        /// No clamping: callers must pass values whose pixel position fits in an int.
        /// </summary>
        public override int TransformToPixelWithoutLimit(double value)
        {
            // Same mapping as TransformToPixel without the ±16000 limit.
            int res = (int)(Math.Floor((value - min) * ratio) + pixMin);

            return res;
        }

        /// <summary>
        /// Transforms a value of the scale to the corresponding pixel.
        /// </summary>
        /// <param name="value">value to transform</param>
        /// <returns>Pixel</returns>
        public override double TransformToContinuousPixel(double value)
        {
            // Unrounded pixel position, for drawing that needs subpixel accuracy.
            return (value - min) * ratio + pixMin;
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
                double d = (Math.Floor((values[i] - min) * ratio) + pixMin);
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
        /// Per-element form without limits; the same int range rule applies.
        /// </summary>
        public override int[] TransformToPixelWithoutLimit(double[] values)
        {
            int[] pixelResult = new int[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                double d = (Math.Floor((values[i] - min) * ratio) + pixMin);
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
            // Adds half a pixel so the result is the value at the pixel's centre, not its left
            // edge.
            return min + (0.5 + pixValue - pixMin) / ratio;
        }

        public override double TransformToScaleFromContinuousPixel(double pixValue)
        {
            // Exact inverse of TransformToContinuousPixel.
            return min + (pixValue - pixMin) / ratio;
        }

        /// <summary>
        /// Compares the scale with another scale of the same type.
        /// </summary>
        /// <param name="scaleDouble"></param>
        /// <returns></returns>
        public override bool EqualsNotOverride(ScaleDouble scaleDouble)
        {
            ScaleLin scale = scaleDouble as ScaleLin;
            if (scale == null)
                return false;

            // Exact double comparison: the scales count as equal only if every stored field
            // matches bit for bit.
            return min == scale.Min &&
                    max == scale.max &&
                    ratio == scale.ratio &&
                    pixMin == scale.pixMin &&
                    minExtreme == scale.minExtreme &&
                    maxExtreme == scale.maxExtreme;
        }

        #endregion
    }
}
