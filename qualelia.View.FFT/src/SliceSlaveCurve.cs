/*
 * Slice curve built from marker values. UpdateData stores a new SliceSlaveCurveData in paintData,
 * or in pausedPaintData while the manager is paused. GetVisibleExtremes scans the samples inside
 * the base-axis scale. VisibleValueAt interpolates linearly between neighbouring samples, and
 * GetValuesAt interpolates spectrum and marker values with one shared fraction. Base values map to
 * sample indices as (base - 1) / deltaBase, so sample 0 sits at base value 1.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace qualelia.View.FFT
{
    public class SliceSlaveCurve : SlaveCurve
    {
        public SliceSlaveCurve(SliceManager sliceManager, SlaveCurveSettings settings)
            : base(sliceManager, settings)
        {
        }

        public void UpdateData(List<MarkerValue> markerValues)
        {
            if (!slaveManager.Paused)
                paintData = new SliceSlaveCurveData(slaveManager as SliceManager, markerValues);
            else
                pausedPaintData = new SliceSlaveCurveData(slaveManager as SliceManager, markerValues);
        }

        public static SliceSlaveCurve LoadFromXml(SliceManager manager, XmlNode node)
        {
            var tempSettings = new SlaveCurveSettings(Guid.Empty);
            var settings = SlaveCurveSettings.LoadFromXml(tempSettings, node);
            var curve = new SliceSlaveCurve(manager, settings);
            return curve;
        }

        public override bool GetVisibleExtremes(out double min, out double max)
        {
            max = double.NegativeInfinity;
            min = double.PositiveInfinity;
            bool ok = false;
            var abScale = slaveManager.AbManager.BaseAxis.CurrentScale;
            if (paintData == null) return false;
            var arr = paintData.GetData();
            // The lower index is floored and the upper one ceiled, so partly visible cells at both
            // edges count; both are clamped to 0..Length-1. For example, scale 3.5..5.2 with delta
            // 1 gives floor(2.5) = 2 and ceil(4.2) = 5.
            int lower = Math.Max(0, Math.Min(arr.Length - 1, (int)Math.Floor((abScale.Min - 1) / paintData.GetDeltaBase())));
            int upper = Math.Max(0, Math.Min(arr.Length - 1, (int)Math.Ceiling((abScale.Max - 1) / paintData.GetDeltaBase())));
            // With an empty array both indices clamp to 0, so this check is what keeps arr[0] from
            // being read.
            if (arr.Length != 0)
            {
                for (int i = lower; i <= upper; i++)
                {
                    min = Math.Min(min, arr[i]);
                    max = Math.Max(max, arr[i]);
                    ok = true;
                }
            }
            // ok is true only when at least one sample was scanned.
            return ok;
        }

        public override double VisibleValueAt(double baseValue, ScaleType scaleType)
        {
            double value = double.NaN;
            if (paintData != null)
            {
                var data = paintData;
                var arr = data.GetData();

                // The cast truncates toward zero, so a base value just below 1, such as 0.5 with
                // delta 1, also gives index 0.
                int index = (int)((baseValue - 1) / data.GetDeltaBase());
                // The index is shifted down by the plane count setting minus the number of records
                // with data for this curve. For example, 10 planes with 7 records gives an offset
                // of 3, so index 5 reads arr[2].
                int indexOffset = slaveManager.View.GetPlaneCountSetting() - slaveManager.View.GetNbOfRecordsWithData(GetCurveId());
                int iPaintData = index - indexOffset;

                if (iPaintData >= 0 && iPaintData < arr.Length)
                {
                    // The last sample has no right neighbour to interpolate with, so its raw value
                    // is returned.
                    if (iPaintData == arr.Length - 1)
                    {
                        value = arr[arr.Length - 1];
                    }
                    else
                    {
                        // fraction is how far baseValue lies past the position index * delta + 1,
                        // measured in deltas. For example, delta 2 and base 4 give index 1,
                        // position 3 and fraction 0.5, so the value lies halfway between the two
                        // samples.
                        double fraction = (baseValue - (index * data.GetDeltaBase() + 1)) / data.GetDeltaBase();
                        value = arr[iPaintData] + (fraction * (arr[iPaintData + 1] - arr[iPaintData]));
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Works like VisibleValueAt, but the caller supplies the offset. Both out values stay NaN
        /// when there is no paint data or the shifted index falls outside the spectrum data.
        /// </summary>
        public void GetValuesAt(double baseValue, int offset, out double spectrumValue, out double markervalue)
        {
            spectrumValue = double.NaN;
            markervalue = double.NaN;
            if (paintData != null)
            {
                var data = paintData as SliceSlaveCurveData;
                var spectrumData = data.GetValuesOfSpectrum();
                int index = (int)((baseValue - 1) / data.GetDeltaBase());
                int iPaintData = index - offset;

                // Only the spectrum array length is checked; marker values are read at the same
                // indices.
                if (iPaintData >= 0 && iPaintData < spectrumData.Length)
                {
                    if (iPaintData == spectrumData.Length - 1)
                    {
                        spectrumValue = spectrumData[spectrumData.Length - 1];
                        markervalue = data.GetValueOfTheMarker(spectrumData.Length - 1);
                    }
                    else
                    {
                        double fraction = (baseValue - (index * data.GetDeltaBase() + 1)) / data.GetDeltaBase();
                        spectrumValue = spectrumData[iPaintData] + (fraction * (spectrumData[iPaintData + 1] - spectrumData[iPaintData]));
                        var markerValueOne = data.GetValueOfTheMarker(iPaintData);
                        // The marker value is interpolated with the same fraction as the spectrum
                        // value, so both belong to the same base position.
                        markervalue = markerValueOne + (fraction * (data.GetValueOfTheMarker(iPaintData + 1) - markerValueOne));
                    }
                }
            }
        }
    }
}
