/*
 * Turns a list of band results into a double array of the same length, with one value per result.
 * ConvertWithDifferenceCurve writes how far each result lies from its teach reference or its alarm
 * limit, as a DifferenceConfig chooses, and leaves the arithmetic to DifferenceValueHelp.
 * ConvertWithoutDifferenceCurve writes the measured value itself. In both methods an index that is
 * skipped keeps the array default of 0.0, so each position still lines up with its entry in the
 * input list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace cytaRio.Shared.Inspectra.CurveData
{
    public static class CurveDataConverter
    {
        /// <summary>
        /// Converts a list of BandResult to a double-array with the value selected by the given
        /// InspectraAnalogSignalFunction. If a BandResult is null, the value 0.0 is set to the corresponding double value.
        /// </summary>
        /// <param name="l">the list of BandResult</param>
        /// <param name="bandCurveFunction">the InspectraAnalogSignalFunction that determines the value converted from BandResult to double</param>
        /// <param name="dc">the difference configuration</param>
        /// <returns>a double-array with the converted values</returns>
        public static double[] ConvertWithDifferenceCurve(List<BandResult> l,
            InspectraAnalogSignalFunction bandCurveFunction,
            DifferenceConfig dc, InspectraEventMode eventMode, InspectraTeachReferenceForLimits reference)
        {
            // The array is allocated at full length up front, so a skipped entry still takes its
            // slot with 0.0. An empty list gives an empty array.
            var doubleList = new double[l.Count];
            for (var i = 0; i < l.Count; ++i)
            {
                var br = l[i];
                if (br == null)
                    continue;
                // The teach interface is required only for EndOfTeach.
                var btr = l[i] as ITeachBandresult;
                // A result without the teach interface has no reference to compare against, so
                // under EndOfTeach it stays 0.0. Under any other reference it is still converted.
                if (btr == null && dc.Reference == DifferenceReference.EndOfTeach)
                    continue;
                // In either mode, a teach result that monitors a different function than the one
                // requested stays 0.0, so only results that belong to this curve contribute.
                if (btr != null && !Equals(btr.MonitoredFunction, bandCurveFunction))
                    continue;


                // This flag is passed to the alarm-limit helper to say whether the result comes
                // from an in-cycle band.
                var inCycle = (br is IncycleBandResult);
                double dValue;
                if (dc.Reference == DifferenceReference.EndOfTeach)
                {
                    // This holds because the check above skips every null btr whenever the
                    // reference is EndOfTeach.
                    Debug.Assert(btr != null, "btr != null");
                    dValue = DifferenceValueHelp.GetDifferenceValue_Reference(btr,
                        eventMode, reference, dc.EnablePercentage, dc.OnlyExceededLimits);
                }
                else
                {
                    var currentAnalogValue = br.GetValue(bandCurveFunction);
                    // The current value is read for the requested function, while the limit side
                    // is named by the function that the mapping returns for it. Both go to the
                    // helper, together with the result as its event-result source.
                    var monitoredAnalogFunction = AnalogFunctionToMonitoringMode.GetMonitoredAnalogFunction(bandCurveFunction);
                    IEventResultGetter ir = br;
                    dValue = DifferenceValueHelp.GetDifferenceValue_AlarmLimit(inCycle,
                        currentAnalogValue, monitoredAnalogFunction, ir, 
                        eventMode,  dc.EnablePercentage, dc.OnlyExceededLimits);
                }

                // The absolute value is a sub-option of limit-only mode: the band settings page
                // offers EnableAbsoluteValues only while OnlyExceededLimits is checked.
                if (dc.EnableAbsoluteValues && dc.OnlyExceededLimits)
                    dValue = Math.Abs(dValue);

                doubleList[i] = dValue;
            }

            return doubleList;
        }

        public static double[] ConvertWithoutDifferenceCurve(List<BandResult> l, InspectraAnalogSignalFunction bandCurveFunction)
        {
            var doubleList = new double[l.Count];
            // Invalid yields an all-zero array as long as the list.
            if (bandCurveFunction == InspectraAnalogSignalFunction.Invalid)
                return doubleList;
            // Peak and CycleMaximum read the same Peak field, gated by PeakActive. An inactive
            // peak leaves 0.0.
            if (bandCurveFunction == InspectraAnalogSignalFunction.Peak ||
                bandCurveFunction == InspectraAnalogSignalFunction.CycleMaximum)
            {
                for (var i = 0; i < l.Count; ++i)
                {
                    var br = l[i];
                    if (br == null)
                        continue;
                    if (br.PeakActive)
                    {
                        doubleList[i] = br.Peak;
                    }
                }
            }
            else if (bandCurveFunction == InspectraAnalogSignalFunction.PeakFrequency ||
                     bandCurveFunction == InspectraAnalogSignalFunction.CycleMaximumPosition)
            {
                // PeakFrequency and CycleMaximumPosition both read PeakPosition, gated by
                // PeakPositionActive.
                for (var i = 0; i < l.Count; ++i)
                {
                    var br = l[i];
                    if (br == null)
                        continue;
                    if (br.PeakPositionActive)
                    {
                        doubleList[i] = br.PeakPosition;
                    }
                }
            }
            else if (bandCurveFunction == InspectraAnalogSignalFunction.RMSFreq ||
                     bandCurveFunction == InspectraAnalogSignalFunction.CycleRMS)
            {
                // RMSFreq and CycleRMS both read RMS, gated by RMSActive.
                for (var i = 0; i < l.Count; ++i)
                {
                    var br = l[i];
                    if (br == null)
                        continue;
                    if (br.RMSActive)
                    {
                        doubleList[i] = br.RMS;
                    }
                }
            }
            else
            {
                // Every other function goes through the generic IsActive and GetValue pair, called
                // with that function.
                for (var i = 0; i < l.Count; ++i)
                {
                    var br = l[i];
                    if (br == null)
                        continue;
                    if (br.IsActive(bandCurveFunction))
                    {
                        doubleList[i] = br.GetValue(bandCurveFunction);
                    }
                }
            }

            return doubleList;
        }
    }
}
