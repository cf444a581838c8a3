using System;
using System.Runtime.InteropServices;

namespace cytaRio.Shared.Preprocessing.ParksMcClellan
{
    internal class FilterCoefficientsRetriever
    {
        private const int REMEZ_ERRNOMEM = -1;
        private const int REMEZ_WARNMAXITER = +1;
        private const int REMEZ_NOERR = 0;

        public static int MaxIterations = 30;
        public static int GridSizeDensity = 32;

        /// <summary>
        ///  returns the FIR coefficients of the lowpass filter
        /// </summary>
        ///
        /// <remarks>
        ///    h is the FIR coefficient
        /// </remarks>
        /// <remarks>order is order of the FIR filter</remarks>
        /// <param name="normalizedCornerFreq">normalized Frequency fc/fs</param>
        public static double[] RetrieveLowPassFIR(int order, double normalizedCornerFreq)
        {
            // The native routine fills h in place, so its length sets the number of taps: order 30
            // gives 31 coefficients.
            var tapnum = order + 1;
            var h = new double[tapnum];

            // Corner frequencies outside (0, 0.5) return an all-zero array instead of failing; 0.5
            // is Nyquist in fc/fs units.
            if (normalizedCornerFreq <= 0.0 || normalizedCornerFreq >= 0.5)
                return h;

            const int numBand = 2;

            var arraySize = numBand * 2;

            var bands = new double[arraySize];
            var des = new double[arraySize];

            // If no valid transition zone can be found, the caller also gets the all-zero array.
            if (!GetLimits(normalizedCornerFreq, order, false, 0.0, out var lowerLimitOfRejectZone, out var upperLimitOfRejectZone))
                return h;

            // Band edges come in pairs with one desired amplitude per edge: passband 0 to the zone
            // start at gain 1, stopband from the zone end to Nyquist at gain 0.
            bands[0] = 0.0;
            des[0] = 1.0; // Amplitude in passband
            bands[1] = lowerLimitOfRejectZone;
            des[1] = 1.0;
            bands[2] = upperLimitOfRejectZone;
            des[2] = 0;
            bands[3] = 0.5;
            des[3] = 0.0;

            // One weight per band, not per edge, so both bands count equally in the error.
            var weight = new double[numBand];

            for (var i = 0; i < numBand; ++i)
                weight[i] = 1.0;

            // The return code of remez is ignored, so a run that hits MaxIterations still returns
            // whatever coefficients it produced.
            NativeFilterFunctions.remez(h, tapnum, numBand, bands, des, weight, (int)remez_filter_type.REMEZ_FILTER_BANDPASS, GridSizeDensity, MaxIterations);

            return h;
        }


        /// <summary>
        /// Determines the FIR filter coefficients for a bandpass filter.
        /// </summary>
        /// <param name="normalizedCornerFreq1">Normalized frequency fl/fs </param>
        /// <param name="normalizedCornerFreq2">Normalized frequency fu/fs</param>
        /// <param name="bHilbert">true, if hilbert (phase of 90 degrees)</param>
        public static double[] RetrieveBandPassFIR(int order, double normalizedCornerFreq1, double normalizedCornerFreq2, bool bHilbert)
        {
            // As in the lowpass, the tap count is order + 1 and failure yields zeros.
            var numTaps = order + 1;
            var h = new double[numTaps];

            const int numBand = 3;

            var arraySize = numBand * 2;

            var bands = new double[arraySize];
            var des = new double[arraySize];

            //get low frequency limit
            if (!GetLimits(normalizedCornerFreq1, order, true, 0.0, out var w1, out var w2))
                return h;

            //get high frequency limit
            if (!GetLimits(normalizedCornerFreq2, order, true, w2, out var w3, out var w4))
                return h;

            // Three bands: stop below w1, pass from w2 to w3, stop from w4 up to Nyquist.
            bands[0] = 0.0;
            des[0] = 0;
            bands[1] = w1;
            des[1] = 0;
            bands[2] = w2;
            des[2] = 1.0;
            bands[3] = w3;
            des[3] = 1.0;
            bands[4] = w4;
            des[4] = 0;
            bands[5] = 0.5;
            des[5] = 0.0;

            var weight = new double[numBand];

            for (var i = 0; i < numBand; ++i)
                weight[i] = 1.0;

            // The Hilbert type uses the same band layout but asks remez for a 90 degree phase
            // shift.
            var type = bHilbert ? remez_filter_type.REMEZ_FILTER_HILBERT : remez_filter_type.REMEZ_FILTER_BANDPASS;
            NativeFilterFunctions.remez(h, numTaps, numBand, bands, des, weight, (int)type, GridSizeDensity, MaxIterations);

            return h;
        }

        /// <summary>
        /// Gets low and high limits for a Parks-McClellan.
        /// </summary>
        /// <param name="normalizedCornerFreq">The normalized corner freq.</param>
        /// <param name="order">The order.</param>
        /// <param name="previousUpperLimit">The previous upper limit.</param>
        /// <param name="lowerLimit">The low frequency limit.</param>
        /// <param name="upperLimit">The high frequency limit.</param>
        protected static bool GetLimits(double normalizedCornerFreq, int order, bool bLimitZone, double previousUpperLimit, out double lowerLimit, out double upperLimit)
        {
            // The outputs are zeroed first so every false return leaves defined values.
            lowerLimit = 0;
            upperLimit = 0;

            if (previousUpperLimit >= 0.5)
                return false;

            // The zone width depends on the distance from fs/4 (0.25). At fc = 0.1 the distance is
            // 0.15, so (0.15*12 + 0.10*500)*0.15/100 = 0.0777.
            var normFreqDiffFromFsDiv4 = Math.Abs(0.25 - normalizedCornerFreq);

            var limitingZone = (normFreqDiffFromFsDiv4 * (12.0) + (0.25 - normFreqDiffFromFsDiv4) * 500) * normFreqDiffFromFsDiv4 / 100;

            // The width is floored at 0.01, so the check below only matters if the result is NaN.
            limitingZone = Math.Max(0.01, limitingZone);

            if (limitingZone <= 0.0)
                return false;

            if (bLimitZone)
            {
                //additional factor depends on the order, the corner frequency isn't much touched for higher orders,
                //so the width of the zone can be decreased with higher orders

                var additionalScaling = 0.2 * Math.Max(0.5, (1 + 1.5 * Math.Log10(60.0 / order)));
                limitingZone *= additionalScaling;
                limitingZone = Math.Max(0.01, limitingZone);
            }

            // One third of the zone lies below the corner and two thirds above it; the floors keep
            // both edges above 0.
            lowerLimit = Math.Max(0.001, normalizedCornerFreq - limitingZone / 3);
            upperLimit = Math.Max(0.002, normalizedCornerFreq + (2 * limitingZone) / 3);

            if (upperLimit <= lowerLimit)
                return false;

            //if there is an additional frequency limit before the border frequencies, use the upper limit to shift them
            if (previousUpperLimit >= lowerLimit)
            {
                lowerLimit = previousUpperLimit + 0.0001;

                if (upperLimit <= previousUpperLimit || upperLimit <= lowerLimit)
                    upperLimit = lowerLimit + 0.0001;
            }

            // If the shift goes past Nyquist, the zone is placed between the previous limit and
            // 0.5, and its upper edge halfway to 0.5.
            if (lowerLimit >= 0.5)
            {
                lowerLimit = (previousUpperLimit + 0.5) / 2;
                upperLimit = (lowerLimit + 0.5) / 2;
            }

            // The upper edge must stay strictly below 0.5, or the final stopband would have zero
            // width.
            if (upperLimit >= 0.5)
                upperLimit = (lowerLimit + 0.5) / 2;

            return true;
        }

        /// <summary>
        /// Cdecl import from the native DLL. The array lengths must match numband as noted per
        /// parameter, because the native side trusts them.
        /// </summary>
        [DllImport("qualeliaThreadSafeNativeFFT.dll", EntryPoint = "remez", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 remez([Out] double[] h,
                [In] Int32 numtaps,
                [In] Int32 numband,
                [In] double[] bands /* numband * 2 elements */,
                [In] double[] des /* numband * 2 elements */,
                [In] double[] weight /* numband elements */,
                [In] remez_filter_type type,
                [In] Int32 grid_density,
                [In] Int32 max_iterations);

        #region "Parks-McClellan"
        /// <summary>
        /// The member order must match the native enum, since the values are passed as integers.
        /// </summary>
        enum remez_filter_type
        {
            REMEZ_FILTER_BANDPASS,
            REMEZ_FILTER_DIFFERENTIATOR,
            REMEZ_FILTER_HILBERT
        }
        #endregion
    }
}
