/*
 * Maps a linear value window [min, max] onto pixel positions, and builds and labels the axis ticks
 * for that window. Every change to the window goes through ValidateRange, which keeps the span
 * between MIN_RANGE and MAX_RANGE, shifts the window back inside the extremes and then calls
 * FireScaled. The field ratio holds pixels per value unit. UpdatePixelRatio sets it from a pixel
 * extent, SetRange and the zoom methods rescale it so the window keeps its pixel width, and Pan
 * leaves it unchanged. CalcTicks fills a tick list whose linTickFct FormatWithPrecision later
 * reads, so ticks are calculated before they are formatted.
 */
using qualelia.Client.View;
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace qualelia.View.Orbit
{
    internal class ScaleLin:ScaleDouble
    {
        /// <summary>
        /// Pixel coordinate of min; it is added after scaling in every pixel transform and
        /// subtracted in TransformToScale.
        /// </summary>
        private int pixMin;
        /// <summary>
        /// Pixels per value unit; it stays 0 until UpdatePixelRatio or Clone sets it, and every
        /// transform multiplies or divides by it.
        /// </summary>
        private double ratio;
        private double min;
        private double max;
        /// <summary>
        /// Hard bounds that ValidateRange shifts the window [min, max] back inside.
        /// </summary>
        private double minExtreme;
        private double maxExtreme;

        public ScaleLin(double min, double max)
        {
            // With the whole double range as extremes, only the span limits in ValidateRange can
            // move min and max.
            this.minExtreme = Double.MinValue;
            this.maxExtreme = Double.MaxValue;

            this.min = min;
            this.max = max;
            ValidateRange();
        }

        public ScaleLin(double minExtreme, double maxExtreme, double min, double max)
        {
            this.minExtreme = minExtreme;
            this.maxExtreme = maxExtreme;
            // Extremes are repaired before the window is validated, because ValidateRange clamps
            // against them.
            ValidateExtremes();

            this.min = min;
            this.max = max;
            ValidateRange();
        }

        private void ValidateExtremes()
        {
            //check for impossible values
            if (DoubleEx.IsNaNOrInfinity(minExtreme))
                minExtreme = Double.MinValue;
            // NaN or infinite extremes are replaced by the full double range.
            if (DoubleEx.IsNaNOrInfinity(maxExtreme))
                maxExtreme = Double.MaxValue;
            //min and max extreme are always at least MIN_RANGE apart
            if ((maxExtreme - minExtreme) < MIN_RANGE)
            {
                // Widens upward from minExtreme, or downward when minExtreme is already
                // Double.MaxValue and the upper end cannot grow.
                if (minExtreme < Double.MaxValue)
                    maxExtreme = minExtreme + MIN_RANGE;
                else
                    minExtreme = maxExtreme - MIN_RANGE;
            }
        }

        private void ValidateRange()
        {
            //check for too big or too small ranges
            double range_old = max - min;
            // range is the span the window keeps when it is shifted inside the extremes below.
            double range = range_old;
            //range supposed to be < MAX_RANGE
            if (range_old > MAX_RANGE)
            {
                range = MAX_RANGE;
                // Resizing keeps the old center: if MAX_RANGE were 4, a window of 0 to 10 would
                // become 3 to 7.
                double center = min + (range_old / 2.0);
                min = center - (MAX_RANGE / 2.0);
                max = center + (MAX_RANGE / 2.0);
            }
            //range supposed to be > MIN_RANGE
            else if (range_old < MIN_RANGE)
            {
                range = MIN_RANGE;
                double center = min + (range_old / 2.0);
                min = center - (MIN_RANGE / 2.0);
                max = center + (MIN_RANGE / 2.0);
            }

            //range supposed to be != 0
            if (max == min)
            {
                // Reached when the span is still zero after the branches above, for example when
                // half of MIN_RANGE is lost to rounding at large magnitudes; later code divides by
                // max - min.
                max = min + 1.0;
            }

            //check for overflow
            if (min < minExtreme)
            {
                // The lower bound is checked first, and maxExtreme only when min was in bounds;
                // the window is shifted keeping its span, so 0 to 10 with minExtreme 5 becomes 5
                // to 15.
                min = minExtreme;
                max = min + range;
            }
            else if (max > maxExtreme)
            {
                max = maxExtreme;
                min = max - range;
            }

            // Called at the end of every validation, including the one in each constructor.
            FireScaled();
        }

        public override ScaleDouble Clone()
        {
            // The constructor revalidates the copied window and leaves pixMin and ratio at 0, so
            // they are copied afterwards.
            return new ScaleLin(this.minExtreme, this.maxExtreme, this.min, this.max)
            {
                pixMin = this.pixMin,
                ratio = this.ratio
            };
        }

        //specify scaletype
        public override ScaleType Type
        {
            get { return ScaleType.Linear; }
        }

        //return minimum extreme
        public override double MinExtreme
        {
            get { return minExtreme; }
        }

        //return maximum extreme
        public override double MaxExtreme
        {
            get { return maxExtreme; }
        }

        //return minimum scale value
        public override double Min
        {
            get { return min; }
        }

        //return maximum scale value
        public override double Max
        {
            get { return max; }
        }

        //return a value representing the # of pixels per unit of value_space
        public override double GetPixelRatio()
        {
            return (ratio);
        }

        public override void SetRange(double newMin, double newMax)
        {
            //ratio changes
            double oldvaluespan = this.ratio * (this.max - this.min);
            this.min = newMin; this.max = newMax;
            ValidateRange();
            // Dividing the old pixel width by the validated span keeps the window's pixel extent:
            // ratio 2 over 0 to 100 is 200 pixels, so a new range of 0 to 50 gives ratio 4.
            this.ratio = oldvaluespan / (this.max - this.min);
        }

        public override void SetExtremeRange(double newMin, double newMax)
        {
            this.minExtreme = newMin; this.maxExtreme = newMax;
            //ratio changes
            double oldvaluespan = this.ratio * (this.max - this.min);
            // The pixel width is measured before validation because new extremes can move min and
            // max.
            ValidateExtremes();
            ValidateRange();
            this.ratio = oldvaluespan / (this.max - this.min);
        }

        //zoom axis with specified center and factor
        public override bool Zoom(double fctZoomCenter, double fctZoom)
        {
            // Only factors from 0.5 to 2 and centers given as a fraction 0 to 1 of the window are
            // accepted; a factor below 1 narrows the window.
            if (fctZoomCenter < 0 || fctZoomCenter > 1 || fctZoom < 0.5 || fctZoom > 2)
            {
                return false;
            }

            //adjust fct
            double currValueSpan = (max - min);
            double newValueSpan = currValueSpan * fctZoom;

            //prevent too small ranges 
            if (newValueSpan < MIN_RANGE)
                return (false);

            // The value at fraction fctZoomCenter stays at that fraction: window 0 to 100, center
            // 0.25 and factor 0.5 give span 50, anchor 25, min 12.5 and max 62.5.
            double oldValueCenter = min + (currValueSpan * fctZoomCenter);
            // The span is capped at the width between the extremes, so zooming out stops at the
            // full extreme range.
            if (newValueSpan > (this.maxExtreme - this.minExtreme))
            {
                newValueSpan = this.maxExtreme - this.minExtreme;
            }

            //set new values
            double old_min = min;
            double old_max = max;
            min = oldValueCenter - (newValueSpan * fctZoomCenter);
            // If validation leaves min and max as they were, false is returned and ratio is kept;
            // otherwise ratio is multiplied by old span over new span, doubling in the example
            // above.
            max = min + newValueSpan;


            //check for overflow
            ValidateRange();

            //if the scale has not changed, do not adjust pixel ratio
            if (old_min == min && old_max == max)
                return (false);

            //adjust pixel ratio
            ratio *= ((old_max - old_min) / (max - min));

            return (true);
        }

        public override void Zoom(int pixFrom, int pixTo)
        {
            // Both pixels are converted with the current min and ratio, so this has to happen
            // before the window changes.
            double valueFrom = TransformToScale(pixFrom);
            double valueTo = TransformToScale(pixTo);
            double oldpixelvaluespan = this.ratio * (this.max - this.min);
            // The endpoints are ordered, so a selection dragged in either direction gives the same
            // window.
            this.min = (valueFrom < valueTo) ? valueFrom : valueTo;
            this.max = (valueFrom > valueTo) ? valueFrom : valueTo;
            ValidateRange();
            // As in SetRange, the old pixel width is kept, so the selected values are stretched
            // across it.
            this.ratio = oldpixelvaluespan / (this.max - this.min);
        }

        public override void ZoomByValues(double minInput, double maxInput)
        {
            double valueFrom = minInput;
            double valueTo = maxInput;
            // Same as the pixel overload but with value endpoints; ratio is rescaled so the pixel
            // width stays as before.
            double oldpixelvaluespan = this.ratio * (this.max - this.min);
            this.min = (valueFrom < valueTo) ? valueFrom : valueTo;
            this.max = (valueFrom > valueTo) ? valueFrom : valueTo;
            ValidateRange();
            this.ratio = oldpixelvaluespan / (this.max - this.min);
        }

        //pan from pixel pos to pixel pos
        public override bool Pan(int pixFrom, int pixTo)
        {
            //adjust range
            double old_min = min;
            double old_max = max;
            // The shift equals (pixFrom - pixTo) / ratio: dragging from pixel 100 to 120 at ratio
            // 2 moves the window down by 10, so the content follows the pointer to the right.
            double valueFrom = TransformToScale(pixFrom);
            double valueTo = TransformToScale(pixTo);
            min += (valueFrom - valueTo);
            max += (valueFrom - valueTo);
            // Panning keeps the span, so validation only shifts the window back inside the
            // extremes; at a bound the pan is cut short or has no effect, and false is returned.
            ValidateRange();

            //ratio stays the same

            //return true if range actually changed
            return ((min != old_min) || (max != old_max));
        }

        public override void UpdatePixelRatio(int pixMin, int pixMax)
        {
            this.pixMin = pixMin;
            // Example: pixels 10 to 410 over the window 0 to 100 give pixMin 10 and ratio 4.
            this.ratio = (double)(pixMax - pixMin) / (max - min);
        }

        public override DoubleTickList CalcTicks(Axis axis)
        {
            DoubleTickList ticklist = new DoubleTickList();
            // With no pixel extent an empty list is returned.
            if (axis.Control.PixelRange == 0)
                return ticklist;

            AxisValue av = axis as AxisValue;
            // Without an AxisValue the circle and center values are 0, so no band is excluded and
            // values pass through untransformed.
            double minCircleValue = av != null ? av.MinCircleValueToUse : 0;
            double centerValue = av != null ? av.CenterValueToUse : 0;
            double max_value = GetTransformedValue(av, max);
            double min_value = GetTransformedValue(av, min);
            // c = |minCircleValue - centerValue| defines a band from -c to c around zero; its
            // overlap with the window is left out of the span that sets the step size.
            double center_min_value = Math.Abs(minCircleValue - centerValue);
            double center_max_value = -center_min_value;

            // Example: window -10 to 10 with c = 2 gives an overlap of 4 and a range of 16.
            double overlap = Math.Max(0, Math.Min(center_min_value, max) - Math.Max(min, center_max_value));
            double range = max - min - overlap;
            if (range <= 0)
                return ticklist;

            //get logarithmic scale by integer rounding:
            int logscale = (int)Math.Floor(Math.Log10(range));
            //get value in between 1 and 10:
            double pow1 = range / Math.Pow(10, logscale);
            //get step distance in linear coordinates:
            double step = (range / pow1);

            // pow1 lies in [1, 10) and step starts at 10^logscale; the factors below give about 5
            // to 12 steps per range. Example: range 37 has logscale 1, pow1 3.7 and step 5, and
            // range 120 has pow1 1.2 and step 10.
            if (pow1 <= 1.25)
                step *= 0.1;
            else if (pow1 < 2.5)
                step *= 0.25;
            else if (pow1 < 6)
                step *= 0.5;



            // An empty list is returned when no positive step was found.
            if (step <= 0)
                return ticklist;
            //find out which ticks are visible in the interval:

            //PlusValues:
            double threshold = GetDetransformedValue(av, minCircleValue, true);
            // Positive ticks are counted in transformed values from minCircleValue, or from
            // min_value when the window starts above it, at low_v + i·step for i below the
            // truncated count; low_v 0, max 37 and step 5 give 7.4, so ticks 0 to 30. Positions
            // use the detransformed value and labels the transformed one.
            if (max > threshold)
            {
                double low_v = minCircleValue;
                if (min > 0 && min_value > low_v)
                    low_v = min_value;
                double mid = (max_value - low_v) / step;
                for (int i = 0; i < (int)mid; i++)
                {
                    double val = low_v + (step * i);
                    double detransformedValue = GetDetransformedValue(av, val, true);
                    DoubleTick tick = new DoubleTick(
                        TransformToPixel(detransformedValue),
                        detransformedValue,
                        val.ToString());
                    ticklist.ticks.Add(tick);
                }
            }

            //MinusValues:
            threshold = -Math.Abs(GetDetransformedValue(av, minCircleValue, false));
            // The negative side mirrors this on magnitudes, starting at minCircleValue or at
            // |max_value| when the whole window is negative, and each value is detransformed and
            // negated for placement.
            if (min < threshold)
            {
                double low_v = minCircleValue;
                if (max<0 && Math.Abs(max_value) > low_v)
                    low_v = Math.Abs(max_value);
                double mid = (Math.Abs(min_value) - low_v) / step;
                for (int i = 0; i < (int)(mid); i++)
                {
                    double val = low_v + (step * i);
                    double detransformedValue = -Math.Abs(GetDetransformedValue(av, val, false));

                    // With a center value the label shows the transformed magnitude; otherwise it
                    // shows the negative value itself.
                    DoubleTick tick = new DoubleTick(
                        TransformToPixel(detransformedValue),
                        detransformedValue,
                        (av != null && av.EnableCenterValue ? val : detransformedValue).ToString());
                    ticklist.ticks.Add(tick);
                }
            }
            // linTickFct is the range divided by the step, the number of intervals;
            // FormatWithPrecision divides the window span by it to get the step back.
            ticklist.linTickFct = range / step;
            return ticklist;
        }

        public override double GetTransformedValue(AxisValue axisValue, double v)
        {
            if (axisValue != null && axisValue.EnableCenterValue)
            {
                return Math.Abs(v) + axisValue.CenterValue;
            }
            else
            {
                return v;
            }
        }

        public override double GetDetransformedValue(AxisValue axisValue, double transformedValue, bool bPositiveResult)
        {
            if (axisValue == null || !axisValue.EnableCenterValue)
            {
                return transformedValue;
            }
            else
            {
                var denormalized = Math.Abs(transformedValue - axisValue.CenterValue);
                return bPositiveResult ? denormalized : -denormalized;
            }
        }

        //perform standard formatting onto the tick list:
        public override void FormatWithPrecision(Axis axis, int decimalPlaces)
        {
            // Relies on CalcTicks having filled the layout's tick list, since linTickFct comes
            // from it.
            DoubleTickList ticklist = axis.Layout.TickList;

            //calc start step nr:
            Notation notation = axis.Layout.Notation;

            // This range equals the tick step when no band was excluded; linStartIndex is the
            // first step multiple at or above min, so min 3 with step 5 gives 1.
            double range = (max - min) / ticklist.linTickFct;
            ticklist.linStartIndex = (range == 0) ? 0 : (int)Math.Ceiling(min / range);

            // Automatic notation uses scientific form when either bound exceeds 1E+5 in magnitude
            // or the span is below 1E-4.
            bool use_scientific;
            if (notation == Notation.Scientific) { use_scientific = true; }
            else if (notation == Notation.Standard) { use_scientific = false; }
            else { use_scientific = (Math.Abs(min) > 1E+5 || Math.Abs(max) > 1E+5 || (max - min) < 1E-4); }
            int exp;
            if (use_scientific)
            {
                // In scientific form the digits needed follow the step relative to the largest
                // magnitude: step 10 with max 1E+6 gives exp 5.
                exp = -(int)Math.Floor(Math.Log10(range / Math.Max(Math.Abs(min), Math.Abs(max))));
            }
            else
            {
                // Standard form shows one digit past the step's leading digit: step 5 gives exp 1
                // and step 0.25 gives exp 2; negative results are clamped to 0 below.
                exp = -(int)Math.Floor(Math.Log10(range)) + 1;
            }
            exp = Math.Max(0, exp);


            // AxisBase ticks are labelled from their raw position, while AxisValue ticks below are
            // transformed through the center value first.
            if (axis is AxisBase)
            {
                foreach (DoubleTick tick in ticklist.ticks)
                {
                    // Any decimalPlaces other than -1 replaces the automatic digits with
                    // fixed-point formatting.
                    if (decimalPlaces != -1)
                    {
                        tick.UpdateFixedLabel(tick.RelativePosition.ToString("f" + decimalPlaces.ToString()));
                    }
                    else
                    {
                        tick.UpdateFixedLabel(use_scientific ?
                              FormatScientific(tick.RelativePosition, exp) :
                              FormatStandard(tick.RelativePosition, exp));
                    }
                }
            }
            else
            {
                AxisValue av = axis as AxisValue;
                if (av != null)
                {
                    bool format0 = av.CreateSettings().bLabelZero;
                    foreach (DoubleTick tick in ticklist.ticks)
                    {
                        // Ticks at NaN keep their existing labels.
                        if (double.IsNaN(tick.RelativePosition))
                            continue;

                        // Rounding to 10 places lets a position that is zero up to rounding noise
                        // take the zero label.
                        if (format0 && Math.Round(tick.RelativePosition, 10) == 0)
                        {
                            tick.UpdateFixedLabel(av.labelZero);
                            continue;
                        }

                        double value = GetTransformedValue(av, tick.RelativePosition);
                        if (decimalPlaces != -1)
                        {
                            tick.UpdateFixedLabel(value.ToString("f" + decimalPlaces.ToString()));
                        }
                        else
                        {
                            tick.UpdateFixedLabel(use_scientific ?
                                  FormatScientific(value, exp) :
                                  FormatStandard(value, exp));
                        }
                    }
                }
            }
        }

        public override void Format(Axis axis)
        {
            // -1 selects the automatic precision.
            this.FormatWithPrecision(axis, -1);
        }

        //Transformation of double values to pixel values:
        public override int TransformToPixel(double value)
        {
            // Math.Floor rounds toward negative infinity, and results beyond ±16000 become the
            // pixel limit constants before the int cast; min 0, ratio 4, pixMin 10 and value 2.3
            // give floor(9.2) + 10 = 19.
            double val = (Math.Floor((value - this.min) * ratio)) + pixMin;
            return (val > 16000) ? MAX_PIX_LIMIT :
                (val < -16000) ? MIN_PIX_LIMIT :
                (int)val;
        }
        public override double TransformToContinuousPixel(double value)
        {
            // Same mapping without flooring or clamping, so the result can be fractional or lie
            // beyond ±16000.
            double val = (((value - this.min) * ratio)) + pixMin;
            return val;
        }
        public override int[] TransformToPixel(double[] values)
        {
            int[] ret = new int[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                // Same mapping and clamping as the single-value overload, applied element by
                // element.
                double val = (Math.Floor((values[i] - this.min) * ratio)) + pixMin;
                ret[i] = (val > 16000) ? MAX_PIX_LIMIT :
                    (val < -16000) ? MIN_PIX_LIMIT :
                    (int)val;
            }
            return ret;
        }
        public override int[] TransformToPixel(List<double> values, int iStart, int count)
        {
            int[] ret = new int[count];
            for (int i = 0; i < count; i++)
            {
                // Reads values[iStart] through values[iStart + count - 1]; the list indexer throws
                // if that runs past its end.
                double val = (Math.Floor((values[iStart + i] - this.min) * ratio)) + pixMin;
                ret[i] = (val > 16000) ? MAX_PIX_LIMIT :
                    (val < -16000) ? MIN_PIX_LIMIT :
                    (int)val;
            }
            return ret;
        }
        //Transformation of pixel values to double:
        public override double TransformToScale(int pixValue)
        {
            // Inverse of TransformToPixel, with 0.5 aiming at the middle of the pixel: pixel 19
            // with min 0, ratio 4 and pixMin 10 gives 2.375, which maps back to pixel 19.
            return min + ((0.5 + pixValue - this.pixMin) / ratio);
        }
    }
}
