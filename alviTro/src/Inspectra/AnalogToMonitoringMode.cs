/*
 * Translates between analog signal functions and teach monitoring modes, in both directions.
 * AnalogFunctionToMonitoringMode folds functions into modes: Peak and CycleMaximum merge into
 * PeakOrMaximum, and RMSFreq and CycleRMS merge into RMS. MonitoringModeToAnalogFunction maps a
 * mode either to its Teach-prefixed function or, using the profile type, back to a monitored
 * function. A round trip returns the original value for the one-to-one cycle functions. For the
 * merged pairs it returns whichever member the profile type selects.
 */
namespace cytaRio.Shared.Inspectra
{
    public static class AnalogFunctionToMonitoringMode
    {

        /// <summary>
        /// Returns the monitoring mode that a monitored analog function belongs to. Teach-prefixed
        /// functions and any other value without a case reach the PeakOrMaximum fallback at the
        /// end.
        /// </summary>
        public static InspectraTeachMonitoringMode GetMonitoredAnalogFunction(InspectraAnalogSignalFunction monitoredFunction)
        {
            switch (monitoredFunction)
            {
                // Both values land on one mode, so which of the two was given is lost here. The
                // reverse mapping recovers it only from the profile type.
                case InspectraAnalogSignalFunction.Peak:
                case InspectraAnalogSignalFunction.CycleMaximum:
                    return InspectraTeachMonitoringMode.PeakOrMaximum;

                // The RMS pair works the same way: CycleRMS comes back only for a CycleTeach
                // profile, and RMSFreq for any other.
                case InspectraAnalogSignalFunction.RMSFreq:
                case InspectraAnalogSignalFunction.CycleRMS:
                    return InspectraTeachMonitoringMode.RMS;

                case InspectraAnalogSignalFunction.CycleMinimum:
                    return InspectraTeachMonitoringMode.Minimum;
                case InspectraAnalogSignalFunction.CycleMinimumPosition:
                    return InspectraTeachMonitoringMode.MinimumPosition;
                case InspectraAnalogSignalFunction.CycleMaximumPosition:
                    return InspectraTeachMonitoringMode.MaximumPosition;
                case InspectraAnalogSignalFunction.CycleAverage:
                    return InspectraTeachMonitoringMode.Average;
                case InspectraAnalogSignalFunction.CycleStandardDeviation:
                    return InspectraTeachMonitoringMode.StandardDeviation;
                case InspectraAnalogSignalFunction.CycleMinMaxRange:
                    return InspectraTeachMonitoringMode.MinMaxRange;
                case InspectraAnalogSignalFunction.CycleChange:
                    return InspectraTeachMonitoringMode.Change;
            }
            // Reached for every function value that has no case above.
            return InspectraTeachMonitoringMode.PeakOrMaximum;
        }

    }


    public static class MonitoringModeToAnalogFunction
    {
        /// <summary>
        /// Picks the Teach-prefixed analog function for a monitoring mode. A mode without a case
        /// returns Peak, which is not one of the Teach-prefixed values.
        /// </summary>
        public static InspectraAnalogSignalFunction GetAnalogFunctionForSignal(InspectraTeachMonitoringMode monitoringMode, ProfileBaseType profileType)
        {
            switch (monitoringMode)
            {
                case InspectraTeachMonitoringMode.PeakOrMaximum:
                    return InspectraAnalogSignalFunction.TeachPeakOrMaximum;
                case InspectraTeachMonitoringMode.RMS:
                    return InspectraAnalogSignalFunction.TeachRMS;
                case InspectraTeachMonitoringMode.Minimum:
                    return InspectraAnalogSignalFunction.TeachMinimum;
                case InspectraTeachMonitoringMode.MinimumPosition:
                    return InspectraAnalogSignalFunction.TeachMinimumPosition;
                case InspectraTeachMonitoringMode.MaximumPosition:
                    return InspectraAnalogSignalFunction.TeachMaximumPosition;
                case InspectraTeachMonitoringMode.Average:
                    return InspectraAnalogSignalFunction.TeachAverage;
                case InspectraTeachMonitoringMode.StandardDeviation:
                    return InspectraAnalogSignalFunction.TeachStandardDeviation;
                case InspectraTeachMonitoringMode.MinMaxRange:
                    return InspectraAnalogSignalFunction.TeachMinMaxRange;
                case InspectraTeachMonitoringMode.Change:
                    return InspectraAnalogSignalFunction.TeachChange;
            }
            return InspectraAnalogSignalFunction.Peak;
        }

        /// <summary>
        /// Inverse of AnalogFunctionToMonitoringMode.GetMonitoredAnalogFunction. For example,
        /// PeakOrMaximum gives CycleMaximum with a CycleTeach profile and Peak with any other
        /// profile type. The other listed modes always give their Cycle-prefixed function whatever
        /// the profile, and an unlisted mode falls back to Peak.
        /// </summary>
        public static InspectraAnalogSignalFunction GetMonitoredAnalogFunction(InspectraTeachMonitoringMode monitoringMode, ProfileBaseType profileType)
        {
            // Only CycleTeach counts as cycle here; every other ProfileBaseType value, Computation
            // included, selects the non-cycle functions.
            bool bCycle = profileType == ProfileBaseType.CycleTeach;
            if (InspectraTeachMonitoringMode.PeakOrMaximum == monitoringMode)
            {
                return bCycle ? InspectraAnalogSignalFunction.CycleMaximum : InspectraAnalogSignalFunction.Peak;
            }
            if (InspectraTeachMonitoringMode.RMS == monitoringMode)
            {
                return bCycle ? InspectraAnalogSignalFunction.CycleRMS : InspectraAnalogSignalFunction.RMSFreq;
            }
            if (InspectraTeachMonitoringMode.Minimum == monitoringMode)
            {
                return InspectraAnalogSignalFunction.CycleMinimum;
            }
            if (InspectraTeachMonitoringMode.MinimumPosition == monitoringMode)
            {
                return InspectraAnalogSignalFunction.CycleMinimumPosition;
            }
            if (InspectraTeachMonitoringMode.MaximumPosition == monitoringMode)
            {
                return InspectraAnalogSignalFunction.CycleMaximumPosition;
            }
            if (InspectraTeachMonitoringMode.Average == monitoringMode)
            {
                return InspectraAnalogSignalFunction.CycleAverage;
            }
            if (InspectraTeachMonitoringMode.StandardDeviation == monitoringMode)
            {
                return InspectraAnalogSignalFunction.CycleStandardDeviation;
            }
            if (InspectraTeachMonitoringMode.MinMaxRange == monitoringMode)
            {
                return InspectraAnalogSignalFunction.CycleMinMaxRange;
            }
            if (InspectraTeachMonitoringMode.Change == monitoringMode)
            {
                return InspectraAnalogSignalFunction.CycleChange;
            }
            return InspectraAnalogSignalFunction.Peak;
        }

    }
}
