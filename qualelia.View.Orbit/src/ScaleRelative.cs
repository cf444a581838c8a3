/*
 * Maps a value window [min, max] onto pixels with the same validation, zoom, pan and transform
 * logic as ScaleLin, but does not calculate ticks. CalcTicks takes the ticks stored in the axis
 * settings, keeps those whose position lies inside the window, places them with TransformToPixel
 * and labels them through the view host. The formatting methods are therefore empty. As in
 * ScaleLin, ratio is pixels per value unit and stays 0 until UpdatePixelRatio or Clone sets it.
 */
using qualelia.Client.View;
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace qualelia.View.Orbit
{
    internal class ScaleRelative : ScaleDouble
    {
        /// <summary>
        /// Pixel coordinate of min, added in each pixel transform and subtracted in
        /// TransformToScale.
        /// </summary>
        private int pixMin;
        /// <summary>
        /// Pixels per value unit; the range setters and zoom methods rescale it so the window keeps
        /// its pixel width.
        /// </summary>
        private double ratio;
        private double min;
        private double max;
        private double minExtreme;
        private double maxExtreme;

        public ScaleRelative(double min, double max)
        {
            // With the whole double range as extremes, only the span limits in ValidateRange
            // apply.
            this.minExtreme = Double.MinValue;
            this.maxExtreme = Double.MaxValue;

            this.min = min;
            this.max = max;
            ValidateRange();
        }

        public ScaleRelative(double minExtreme, double maxExtreme, double min, double max)
        {
            this.minExtreme = minExtreme;
            this.maxExtreme = maxExtreme;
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
            // Non-finite extremes fall back to the full double range; the width check below then
            // widens upward unless minExtreme is already Double.MaxValue.
            if (DoubleEx.IsNaNOrInfinity(maxExtreme))
                maxExtreme = Double.MaxValue;
            //min and max extreme are always at least MIN_RANGE apart
            if ((maxExtreme - minExtreme) < MIN_RANGE)
            {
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
            double range = range_old;
            //range supposed to be < MAX_RANGE
            if (range_old > MAX_RANGE)
            {
                range = MAX_RANGE;
                double center = min + (range_old / 2.0);
                min = center - (MAX_RANGE / 2.0);
                max = center + (MAX_RANGE / 2.0);
            }
            //range supposed to be > MIN_RANGE
            else if (range_old < MIN_RANGE)
            {
                range = MIN_RANGE;
                // Too large or too small spans are resized around the old center before the window
                // is shifted inside the extremes, lower bound first, keeping the resized span.
                double center = min + (range_old / 2.0);
                min = center - (MIN_RANGE / 2.0);
                max = center + (MIN_RANGE / 2.0);
            }

            //range supposed to be != 0
            if (max == min)
            {
                // Reached when rounding at large magnitudes leaves a zero span; later code divides
                // by max - min.
                max = min + 1.0;
            }

            //check for overflow
            if (min < minExtreme)
            {
                min = minExtreme;
                max = min + range;
            }
            else if (max > maxExtreme)
            {
                max = maxExtreme;
                min = max - range;
            }

            // Runs after every validation, including the one in each constructor.
            FireScaled();
        }


        public override ScaleDouble Clone()
        {
            // The constructor leaves pixMin and ratio at 0, so they are copied afterwards.
            return new ScaleRelative(this.minExtreme, this.maxExtreme, this.min, this.max)
            {
                pixMin = this.pixMin,
                ratio = this.ratio
            };
        }

        //specify scaletype
        public override ScaleType Type
        {
            get { return ScaleType.Relative; }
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
            // The old pixel width is kept: ratio 2 over 0 to 100 is 200 pixels, so 0 to 50 gives
            // ratio 4.
            ratio = oldvaluespan / (max - min);
        }

        public override void SetExtremeRange(double newMin, double newMax)
        {
            this.minExtreme = newMin; this.maxExtreme = newMax;
            //ratio changes
            double oldvaluespan = this.ratio * (this.max - this.min);
            // The pixel width was measured before new extremes and validation could move min and
            // max.
            ValidateExtremes();
            ValidateRange();
            this.ratio = oldvaluespan / (this.max - this.min);
        }

        //zoom axis with specified center and factor
        public override bool Zoom(double fctZoomCenter, double fctZoom)
        {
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

            // The value at fraction fctZoomCenter keeps its place; rejected inputs, too small
            // spans and windows that validation leaves unchanged return false without touching
            // ratio.
            double oldValueCenter = min + (currValueSpan * fctZoomCenter);
            if (newValueSpan > (this.maxExtreme - this.minExtreme))
            {
                newValueSpan = this.maxExtreme - this.minExtreme;
            }

            //set new values
            double old_min = min;
            double old_max = max;
            min = oldValueCenter - (newValueSpan * fctZoomCenter);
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
            // Converted with the current min and ratio, before the window changes.
            double valueFrom = TransformToScale(pixFrom);
            double valueTo = TransformToScale(pixTo);
            double oldpixelvaluespan = this.ratio * (this.max - this.min);
            this.min = (valueFrom < valueTo) ? valueFrom : valueTo;
            this.max = (valueFrom > valueTo) ? valueFrom : valueTo;
            ValidateRange();
            this.ratio = oldpixelvaluespan / (this.max - this.min);
        }

        public override void ZoomByValues(double minInput, double maxInput)
        {
            double valueFrom = minInput;
            double valueTo = maxInput;
            double oldpixelvaluespan = this.ratio * (this.max - this.min);
            // Endpoints are ordered, so either argument order gives the same window.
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
            double valueFrom = TransformToScale(pixFrom);
            double valueTo = TransformToScale(pixTo);
            // The window shifts by (pixFrom - pixTo) / ratio, so the content follows the pointer;
            // the span and ratio stay the same.
            min += (valueFrom - valueTo);
            max += (valueFrom - valueTo);
            ValidateRange();

            //ratio stays the same

            //return true if range actually changed
            return ((min != old_min) || (max != old_max));
        }

        public override void UpdatePixelRatio(int pixMin, int pixMax)
        {
            this.pixMin = pixMin;
            // The pixel extent is divided by the current span: pixels 10 to 410 over 0 to 100 give
            // ratio 4.
            this.ratio = (double)(pixMax - pixMin) / (max - min);
        }

        public override DoubleTickList CalcTicks(Axis axis)
        {
            AxisBase axisBase = axis as AxisBase; // the settings' tick list stays unchanged, a clone is filled
            var host = axis.Manager.View.Host;
            // Needs axis to be an AxisBase, since the as-cast gives null otherwise; the ticks come
            // from its settings rather than from the window span.
            DoubleTickList ticklist = axisBase.CreateSettings().TickList;
            DoubleTickList newList = ticklist.Clone();
            newList.ticks.Clear();
            for (var i = 0; i < ticklist.ticks.Count; i++)
            {
                var tick = ticklist.ticks[i];
                // Bounds are inclusive and ticks keep the order of the settings list; & evaluates
                // both comparisons but gives the same result as &&.
                if (tick.RelativePosition <= max & tick.RelativePosition >= min)
                {
                    // The label is resolved through the view host on each call, and the tick is
                    // placed with the current min, ratio and pixMin.
                    var label = tick.Label.GetDisplayString(host);
                    DoubleTick newTick = new DoubleTick(TransformToPixel(tick.RelativePosition), tick.RelativePosition, label);
                    newList.ticks.Add(newTick);
                }
            }
            return newList;
        }

        /// <summary>
        /// Empty because CalcTicks already takes its labels from the settings; decimalPlaces is
        /// ignored.
        /// </summary>
        public override void FormatWithPrecision(Axis axis, int decimalPlaces)
        {
        }

        /// <summary>
        /// Empty for the same reason.
        /// </summary>
        public override void Format(Axis axis)
        {
        }

        //Transformation of double values to pixel values:
        public override int TransformToPixel(double value)
        {
            // Floors, then replaces results beyond ±16000 with the pixel limit constants, as in
            // ScaleLin.
            double val = (Math.Floor((value - this.min) * ratio)) + pixMin;
            return (val > 16000) ? MAX_PIX_LIMIT :
                (val < -16000) ? MIN_PIX_LIMIT :
                (int)val;
        }
        public override double TransformToContinuousPixel(double value)
        {
            // No flooring or clamping, so the result can be fractional or lie beyond ±16000.
            double val = (((value - this.min) * ratio)) + pixMin;
            return val;
        }
        public override int[] TransformToPixel(double[] values)
        {
            int[] ret = new int[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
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
                // past its end.
                double val = (Math.Floor((values[i + iStart] - this.min) * ratio)) + pixMin;
                ret[i] = (val > 16000) ? MAX_PIX_LIMIT :
                    (val < -16000) ? MIN_PIX_LIMIT :
                    (int)val;
            }
            return ret;
        }
        //Transformation of pixel values to double:
        public override double TransformToScale(int pixValue)
        {
            // Inverse of TransformToPixel; the 0.5 aims at the middle of the pixel.
            return min + ((0.5 + pixValue - this.pixMin) / ratio);
        }
    }
}
