/*
 * Wraps one repetitive inspection result and hands out the values a curve plot draws for it.
 * GetCycleData returns either the resampled cycle values or a band curve that CurveDataConverter
 * builds from the result's band results, with or without a difference curve. It keeps the last
 * converted band curve together with the inputs that produced it, so repeated calls with matching
 * inputs skip the conversion. GetCycleDataLength supplies the lengths of the zero-filled arrays
 * returned when there is nothing to convert.
 */
using qualelia.Client.View;
using qualelia.Logging;
using qualelia.View.Orbit.Properties;
using cytaRio.Shared;
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.Utility;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.Inspectra.CurveData;
using System.Drawing;
using Point = System.Drawing.Point;

namespace qualelia.View.Orbit
{
    /// <summary>
    /// input class containing the result and data to be displayed
    /// </summary>
    internal class CurveData
    {
        /// <summary>
        /// Inputs of the last band-curve conversion, which GetCycleData compares to decide whether
        /// cachedBandCurveData can be returned. cachedDc stays null until the first conversion, so
        /// the first band-curve call always converts.
        /// </summary>
        private cytaRio.Shared.Inspectra.CurveData.DifferenceConfig cachedDc = null;
        private double[] cachedBandCurveData = null;
        private InspectraAnalogSignalFunction cachedBandCurveFunction = InspectraAnalogSignalFunction.NotUsed;
        private InspectraEventMode cachedEventMode;
        private InspectraTeachReferenceForLimits cachedReferenceForLimits;

        public CurveData(InspectraRepetitiveResult result)
        {
            Result = result;
        }

        public InspectraRepetitiveResult Result { get; }
        public InspectraOrbitResult OrbitResult => Result as InspectraOrbitResult;
        /// <summary>
        /// Both casts give null when Result is of another kind; a null CycleResult makes
        /// GetCycleData return an empty array and GetCycleDataLength return 0.
        /// </summary>
        public InspectraCycleResult CycleResult => Result as InspectraCycleResult;

        public double[] GetCycleData(bool bBandCurve, InspectraAnalogSignalFunction bandCurveFunction, DifferenceConfig dc, InspectraEventMode eventMode, InspectraTeachReferenceForLimits referenceForLimits)
        {
            // GetCycleDataLength returns 0 when there is no CycleResult, so this array is empty.
            if (CycleResult == null)
                return new double[GetCycleDataLength(bBandCurve)];

            if (!bBandCurve)
            {
                // Returned as the property yields it; the cache is not involved for resampled
                // values.
                return CycleResult.ResampledValues;
            }
            else
            {
                if (bandCurveFunction == InspectraAnalogSignalFunction.NotUsed)
                {
                    // Zero-filled array as long as the band results list, or empty when there is
                    // no list.
                    return new double[GetCycleDataLength(true)];
                }

                //check cache
                if (cachedBandCurveFunction == bandCurveFunction &&
                    cachedDc != null &&
                    dc.EqualsNotOverride(cachedDc) &&
                    (!dc.Enable || (Equals(cachedEventMode, eventMode) && Equals(cachedReferenceForLimits, referenceForLimits))))
                {
                    // Every caller that hits the cache receives the same array instance.
                    return cachedBandCurveData;
                }

                var bandResults = CycleResult.FeatureResults?.BandResults;
                // GetCycleDataLength(true) is also 0 here, so this returns an empty array.
                if (bandResults == null)
                    return new double[GetCycleDataLength(true)];

                double[] convertedData;
                if (dc.Enable)
                {
                    convertedData = CurveDataConverter.ConvertWithDifferenceCurve(bandResults, bandCurveFunction, dc, eventMode, referenceForLimits);
                }
                else
                {
                    convertedData = CurveDataConverter.ConvertWithoutDifferenceCurve(bandResults, bandCurveFunction);
                }

                //save to cache
                cachedBandCurveFunction = bandCurveFunction;
                cachedBandCurveData = convertedData;
                cachedEventMode = eventMode;
                cachedReferenceForLimits = referenceForLimits;
                // The clone is what later dc arguments are compared against with
                // EqualsNotOverride.
                cachedDc = dc.Clone();

                return convertedData;
            }
        }

        public int GetCycleDataLength(bool bBandCurve)
        {
            if (!bBandCurve)
            {
                if (CycleResult != null)
                    return CycleResult.ResampledValues.Length;
            }
            else
            {
                var bandResults = CycleResult?.FeatureResults?.BandResults;
                if (bandResults != null)
                    return bandResults.Count;
            }
            return 0;
        }

    }

}
