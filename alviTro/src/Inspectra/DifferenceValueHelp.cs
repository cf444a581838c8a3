/*
 * Computes, for display, how far a teach band result's monitored value lies from its alarm limits
 * or its taught reference values, either as a plain difference or as a percentage. Each method
 * turns the event mode, the monitoring mode and an upper-or-lower flag into an event number
 * through TeachEventNumbers. It looks that number up in the band's event results and reads its
 * Limit. Some cases are handed to PercentualDifference or AbsoluteDifference, and the rest
 * subtract inline. Nothing is cached, so every call reads the band's current values.
 */
using cytaRio.Shared.Channel;

// ReSharper disable once CheckNamespace

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Different help extension class for several difference values used for display
    /// </summary>
    public static class DifferenceValueHelp
    {
        /// <summary>
        /// Gets the biggest percentual difference following the current monitoring mode.
        /// The limits for Lower and Upper alarm are used and the monitored difference is returned.
        /// 'Amplitude signal' is not used,
        /// Spectrum Teach: uses Upper Group and Lower Group
        /// </summary>
        /// <param name="br">The BandResult.</param>
        public static double GetBiggestPercentualDifferenceLowerUpper(ITeachBandresult br)
        {
            // The type test picks the event number table: the incycle one when br is an
            // IncycleBandResult, the other one for any other band result.
            var tEvNum = TeachEventNumbers.GetInstance(br is IncycleBandResult);
            // False asks for the lower limit's event number, and the call below with true asks for
            // the upper one.
            int lowerEventNumber = tEvNum.GetEventNumber(
                InspectraEventMode.LowerUpper,
                br.MonitoringMode,
                false);
            int upperEventNumber = tEvNum.GetEventNumber(
                InspectraEventMode.LowerUpper,
                br.MonitoringMode,
                true);

            // For a BandResult both lookups walk its event results in order, take the first with a
            // matching event number, and give null when none matches.
            EventResult lowerEventResult = br.GetEventResult(lowerEventNumber);
            EventResult upperEventResult = br.GetEventResult(upperEventNumber);
            // A missing limit event counts here as a limit of 0.0, whereas the private limit
            // getters further down return NaN for the same case.
            double lowerLimit = lowerEventResult != null ? lowerEventResult.Limit : 0.0;
            double upperLimit = upperEventResult != null ? upperEventResult.Limit : 0.0;
            // The monitored value is the result the band's monitoring mode selects. How it is set
            // against the two limits is left to PercentualDifference.
            return PercentualDifference.GetBiggestPercentualDifferenceLowerUpper(br.MonitoredValue, lowerLimit,
                upperLimit);
        }

        /// <summary>
        /// Gets the percentual difference following the current monitoring mode
        /// and the alert alarm limit.
        /// 'Amplitude signal' is not used,
        /// Spectrum Teach: uses Upper Group and Lower Group
        /// </summary>
        /// <param name="br">The BandResult.</param>
        /// <param name="bAlertFalseAlarmTrue">if set to <c>true</c> use alarm limit.</param>
        /// <returns></returns>
        public static double GetPercentualDifferenceAlertAlarm(ITeachBandresult br, bool bAlertFalseAlarmTrue)
        {
            var tEvNum = TeachEventNumbers.GetInstance(br is IncycleBandResult);
            // The caller's flag is passed straight through as the upper flag, so true selects the
            // alarm limit's event number and false the alert limit's.
            int eventNumber = tEvNum.GetEventNumber(
                InspectraEventMode.AlertAlarm,
                br.MonitoringMode,
                bAlertFalseAlarmTrue);
            EventResult eventResult = br.GetEventResult(eventNumber);

            // As in the lower/upper case, a missing event yields a limit of 0.0, which is still
            // handed on to the percentage calculation.
            double limit = eventResult != null ? eventResult.Limit : 0.0;
            return PercentualDifference.GetPercentualDifferenceAlertAlarm(br.MonitoredValue, limit);
        }


        /// <summary>
        /// Gets the percentual difference following the current monitoring mode.
        /// </summary>
        /// <param name="br">The BandResult.</param>
        /// <param name="eventMode">The event mode.</param>
        /// <returns></returns>
        public static double GetPercentualDifferenceForSignal(ITeachBandresult br, InspectraEventMode eventMode)
        {
            // Only AlertAlarm uses a single limit, and then always the alarm one. Any other event
            // mode falls to the lower/upper pair.
            return eventMode == InspectraEventMode.AlertAlarm
                ? GetPercentualDifferenceAlertAlarm(br, true)
                : GetBiggestPercentualDifferenceLowerUpper(br);
        }

        /// <summary>
        /// Gets the biggest absolute difference following the current monitoring mode.
        /// The limits for Lower and Upper alarm are used and the monitored difference is returned.
        /// 'Amplitude signal' is not used,
        /// Spectrum Teach: uses Upper Group and Lower Group
        /// </summary>
        /// <param name="br">The BandResult.</param>
        public static double GetBiggestAbsoluteDifferenceLowerUpper(ITeachBandresult br)
        {
            // Mirrors the percentual lower/upper lookup above step for step. Only the final
            // combination goes to AbsoluteDifference instead.
            var tEvNum = TeachEventNumbers.GetInstance(br is IncycleBandResult);
            int lowerEventNumber = tEvNum.GetEventNumber(
                InspectraEventMode.LowerUpper,
                br.MonitoringMode,
                false);
            int upperEventNumber = tEvNum.GetEventNumber(
                InspectraEventMode.LowerUpper,
                br.MonitoringMode,
                true);

            EventResult lowerEventResult = br.GetEventResult(lowerEventNumber);
            EventResult upperEventResult = br.GetEventResult(upperEventNumber);
            double lowerLimit = lowerEventResult != null ? lowerEventResult.Limit : 0.0;
            double upperLimit = upperEventResult != null ? upperEventResult.Limit : 0.0;
            // Which of the two limits counts as the biggest difference is decided inside
            // AbsoluteDifference, not here.
            return AbsoluteDifference.GetBiggestAbsoluteDifferenceLowerUpper(br.MonitoredValue, lowerLimit,
                upperLimit);
        }


        /// <summary>
        /// Gets the absolute difference following the current monitoring mode
        /// and the alert alarm limit.
        /// 'Amplitude signal' is not used,
        /// Spectrum Teach: uses Upper Group and Lower Group
        /// </summary>
        /// <param name="br">The BandResult.</param>
        /// <param name="bAlertFalseAlarmTrue">if set to <c>true</c> use alarm limit.</param>
        /// <returns></returns>
        public static double GetAbsoluteDifferenceAlertAlarm(ITeachBandresult br, bool bAlertFalseAlarmTrue)
        {
            var tEvNum = TeachEventNumbers.GetInstance(br is IncycleBandResult);
            int eventNumber = tEvNum.GetEventNumber(
                InspectraEventMode.AlertAlarm,
                br.MonitoringMode,
                bAlertFalseAlarmTrue);
            EventResult eventResult = br.GetEventResult(eventNumber);

            double limit = eventResult != null ? eventResult.Limit : 0.0;
            // Absolute counterpart of GetPercentualDifferenceAlertAlarm, where a missing event
            // again becomes a 0.0 limit.
            return AbsoluteDifference.GetAbsoluteDifferenceAlertAlarm(br.MonitoredValue, limit);
        }

        /// <summary>
        /// Gets the absolute difference following the current monitoring mode.
        /// </summary>
        /// <param name="br">The BandResult.</param>
        /// <param name="eventMode">The event mode.</param>
        /// <returns></returns>
        public static double GetAbsoluteDifferenceForSignal(ITeachBandresult br, InspectraEventMode eventMode)
        {
            // Same dispatch as GetPercentualDifferenceForSignal: AlertAlarm uses the alarm limit,
            // and every other mode uses the lower/upper pair.
            return eventMode == InspectraEventMode.AlertAlarm
                ? GetAbsoluteDifferenceAlertAlarm(br, true)
                : GetBiggestAbsoluteDifferenceLowerUpper(br);
        }

        /// <summary>
        /// Gets the difference value of the monitored value and the reference values.
        /// </summary>
        /// <param name="br">The BandResult.</param>
        /// <param name="eventMode">The event mode.</param>
        /// <param name="referenceForLimits">The reference value.</param>
        /// <param name="bPercentage">if set to <c>true</c> get percentage difference value.</param>
        /// <param name="bOnlyExceededLimits">if set to <c>true</c> only exceeded difference values have a non zero value.</param>
        /// <returns></returns>
        public static double GetDifferenceValue_Reference(ITeachBandresult br, InspectraEventMode eventMode,
            InspectraTeachReferenceForLimits referenceForLimits, bool bPercentage, bool bOnlyExceededLimits)
        {
            // A NaN or infinite monitored value skips every branch and ends at the final return of
            // 0.0.
            double monitoredValue = br.MonitoredValue;
            if (!DoubleEx.IsNaNOrInfinity(monitoredValue))
            {
                if (bPercentage)
                {
                    // In percentage mode only LowerUpper and AlertAlarm are handled. Any other
                    // event mode returns 0.0.
                    if (eventMode == InspectraEventMode.LowerUpper)
                    {
                        if (referenceForLimits == InspectraTeachReferenceForLimits.Average)
                        {
                            // An InspectraTeachBandResult starts its references as NaN, because
                            // TeachReferenceValues built with true sets all three to NaN. Such a
                            // band therefore gives 0.0 here until an average has been set.
                            if (!DoubleEx.IsNaNOrInfinity(br.ReferenceAvg))
                            {
                                // Without the exceeded filter the difference to the average is
                                // returned even when the value sits inside the limits.
                                if (!bOnlyExceededLimits)
                                {
                                    return PercentualDifference.GetPercentualDifference(monitoredValue,
                                        br.ReferenceAvg);
                                }
                                // With the filter the result is still measured against the
                                // average, but it is reported only when the value lies outside an
                                // alarm limit. A limit whose event is missing is NaN and never
                                // counts as crossed.
                                double lowerLimit = GetLowerAlarmLimit(br, eventMode);
                                if (!DoubleEx.IsNaNOrInfinity(lowerLimit) && monitoredValue < lowerLimit)
                                {
                                    return PercentualDifference.GetPercentualDifference(monitoredValue,
                                        br.ReferenceAvg);
                                }
                                double upperLimit = GetUpperAlarmLimit(br, eventMode);
                                if (!DoubleEx.IsNaNOrInfinity(upperLimit) && monitoredValue > upperLimit)
                                {
                                    return PercentualDifference.GetPercentualDifference(monitoredValue,
                                        br.ReferenceAvg);
                                }
                            }
                        }
                        else if (referenceForLimits == InspectraTeachReferenceForLimits.MinMax)
                        {
                            // Max is tested before min, so the value is measured against whichever
                            // reference bound it crosses. Inside the min to max range this branch
                            // falls through to 0.0, whatever bOnlyExceededLimits is.
                            if (!DoubleEx.IsNaNOrInfinity(br.ReferenceMax) && monitoredValue > br.ReferenceMax)
                            {
                                return PercentualDifference.GetPercentualDifference(monitoredValue,
                                    br.ReferenceMax);
                            }
                            if (!DoubleEx.IsNaNOrInfinity(br.ReferenceMin) && monitoredValue < br.ReferenceMin)
                            {
                                return PercentualDifference.GetPercentualDifference(monitoredValue,
                                    br.ReferenceMin);
                            }
                        }
                    }
                    else if (eventMode == InspectraEventMode.AlertAlarm)
                    {
                        // diffPerc stays 0.0 when the chosen reference is unavailable. MinMax
                        // measures against ReferenceMax only.
                        double diffPerc = 0.0;
                        if (referenceForLimits == InspectraTeachReferenceForLimits.Average)
                        {
                            if (!DoubleEx.IsNaNOrInfinity(br.ReferenceAvg))
                            {
                                diffPerc = PercentualDifference.GetPercentualDifference(monitoredValue,
                                    br.ReferenceAvg);
                            }
                        }
                        else if (referenceForLimits == InspectraTeachReferenceForLimits.MinMax &&
                                 !DoubleEx.IsNaNOrInfinity(br.ReferenceMax))
                        {
                            diffPerc = PercentualDifference.GetPercentualDifference(monitoredValue,
                                br.ReferenceMax);
                        }

                        // With the filter only differences greater than zero are returned. Zero or
                        // negative ones end at 0.0.
                        if (!bOnlyExceededLimits || diffPerc > 0.0)
                        {
                            return diffPerc;
                        }
                    }
                }
                else
                {
                    // In absolute mode LowerUpper is handled here, and every other event mode goes
                    // to the else branch below.
                    if (eventMode == InspectraEventMode.LowerUpper)
                    {
                        if (referenceForLimits == InspectraTeachReferenceForLimits.Average)
                        {
                            if (!DoubleEx.IsNaNOrInfinity(br.ReferenceAvg))
                            {
                                if (!bOnlyExceededLimits)
                                {
                                    // Example: with an average of 10, monitored 12 gives 2 and
                                    // monitored 8 gives -2.
                                    return monitoredValue - br.ReferenceAvg;
                                }
                                // Same alarm-limit gate as in the percentage branch, using the
                                // band's own limit events.
                                double lowerLimit = GetLowerAlarmLimit(br, eventMode);
                                if (!DoubleEx.IsNaNOrInfinity(lowerLimit) && monitoredValue < lowerLimit)
                                {
                                    return monitoredValue - br.ReferenceAvg;
                                }
                                double upperLimit = GetUpperAlarmLimit(br, eventMode);
                                if (!DoubleEx.IsNaNOrInfinity(upperLimit) && monitoredValue > upperLimit)
                                {
                                    return monitoredValue - br.ReferenceAvg;
                                }
                            }
                        }
                        else if (referenceForLimits == InspectraTeachReferenceForLimits.MinMax)
                        {
                            // Example with min 8 and max 10: monitored 12 gives 2, 7 gives -1 and
                            // 9 gives 0. The result is returned without checking
                            // bOnlyExceededLimits, since inside the range it is 0.0 anyway.
                            double diff = 0.0;
                            if (!DoubleEx.IsNaNOrInfinity(br.ReferenceMax) && monitoredValue > br.ReferenceMax)
                            {
                                diff = monitoredValue - br.ReferenceMax;
                            }
                            else if (!DoubleEx.IsNaNOrInfinity(br.ReferenceMin) && monitoredValue < br.ReferenceMin)
                            {
                                diff = monitoredValue - br.ReferenceMin;
                            }
                            return diff;
                        }
                    }
                    else 
                    {
                        // Reached for AlertAlarm and for any other mode that is not LowerUpper.
                        double diff = 0.0;
                        if (referenceForLimits == InspectraTeachReferenceForLimits.Average)
                        {
                            if (!DoubleEx.IsNaNOrInfinity(br.ReferenceAvg))
                            {
                                diff = monitoredValue - br.ReferenceAvg;
                            }
                        }
                        else if (referenceForLimits == InspectraTeachReferenceForLimits.MinMax &&
                                 !DoubleEx.IsNaNOrInfinity(br.ReferenceMax))
                        {
                            diff = monitoredValue - br.ReferenceMax;
                        }
                        // Example with average 10: monitored 11 returns 1 either way. Monitored 9
                        // returns -1 only when bOnlyExceededLimits is false, and 0.0 otherwise.
                        if (!bOnlyExceededLimits || diff > 0.0)
                        {
                            return diff;
                        }
                    }
                }
            }

            return 0.0;
        }

        /// <summary>
        /// Gets the difference value of the monitored value and the alarm limits.
        /// </summary>
        /// <param name="bCycle">if set to <c>true</c> an incycle band result is used.</param>
        /// <param name="monitoredValue">The monitored value.</param>
        /// <param name="m">The monitoring mode.</param>
        /// <param name="g">The group.</param>
        /// <param name="eventMode">The event mode.</param>
        /// <param name="bPercentage">if set to <c>true</c> get percentage difference value.</param>
        /// <param name="bOnlyExceededLimits">if set to <c>true</c> only exceeded difference values have a non zero value.</param>
        /// <returns></returns>
        public static double GetDifferenceValue_AlarmLimit(bool bCycle,
     double monitoredValue, InspectraTeachMonitoringMode m, IEventResultGetter g,
            InspectraEventMode eventMode, bool bPercentage, bool bOnlyExceededLimits)
        {
            // This overload takes the monitored value, monitoring mode and limit source
            // separately, so any IEventResultGetter, such as a BandResult, can supply the limits.
            // bCycle chooses the event number table.
            if (!DoubleEx.IsNaNOrInfinity(monitoredValue))
            {
                double diffValue = 0.0;
                // lower records that the value fell below the lower limit, so the filter at the
                // end knows which sign counts as exceeded.
                bool lower = false;
                if (bPercentage)
                {
                    // Percentage mode handles only LowerUpper and AlertAlarm. Another mode leaves
                    // diffValue at 0.0.
                    if (eventMode == InspectraEventMode.LowerUpper)
                    {
                        double lower_alarm_limit = GetLowerAlarmLimit(bCycle, m, g, eventMode);
                        double upper_alarm_limit = GetUpperAlarmLimit(bCycle, m, g, eventMode);

                        // The upper limit is tested first. A NaN limit, which means its event is
                        // missing, never counts as crossed.
                        if (!DoubleEx.IsNaNOrInfinity(upper_alarm_limit) &&
                                       monitoredValue > upper_alarm_limit)
                        {
                            diffValue = PercentualDifference.GetPercentualDifference(monitoredValue, upper_alarm_limit);
                        }
                        else if (!DoubleEx.IsNaNOrInfinity(lower_alarm_limit) && 
                                            monitoredValue < lower_alarm_limit)
                        {
                            diffValue = PercentualDifference.GetPercentualDifference(monitoredValue, lower_alarm_limit);
                            lower = true;
                        }
                    }
                    else if (eventMode == InspectraEventMode.AlertAlarm)
                    {
                        // In AlertAlarm mode the alarm limit alone is used, and the difference is
                        // taken whether the value is above or below it.
                        double alert_alarm_alarm_limit = GetAlertAlarmAlarmLimit(bCycle, m, g, eventMode);
                        if (!DoubleEx.IsNaNOrInfinity(alert_alarm_alarm_limit))
                        {
                            diffValue = PercentualDifference.GetPercentualDifference(monitoredValue, alert_alarm_alarm_limit);
                        }
                    }
                }
                else
                {
                    if (eventMode == InspectraEventMode.LowerUpper)
                    {
                        double lower_alarm_limit = GetLowerAlarmLimit(bCycle, m, g, eventMode);
                        double upper_alarm_limit = GetUpperAlarmLimit(bCycle, m, g, eventMode);

                        if (!DoubleEx.IsNaNOrInfinity(upper_alarm_limit) &&
                                       monitoredValue > upper_alarm_limit)
                        {
                            // Example with limits 2 and 8: monitored 9 gives 1, monitored 1 gives
                            // -1 with lower set, and monitored 5 leaves 0.0.
                            diffValue = monitoredValue - upper_alarm_limit;
                        }
                        else if (!DoubleEx.IsNaNOrInfinity(lower_alarm_limit) &&
                                        monitoredValue < lower_alarm_limit)
                        {
                            diffValue = monitoredValue - lower_alarm_limit;
                            lower = true;
                        }
                    }
                    else
                    {
                        // Any event mode other than LowerUpper uses the alarm limit here.
                        double alert_alarm_alarm_limit = GetAlertAlarmAlarmLimit(bCycle, m, g, eventMode);
                        if (!DoubleEx.IsNaNOrInfinity(alert_alarm_alarm_limit))
                        {
                            diffValue = monitoredValue - alert_alarm_alarm_limit;
                        }
                    }
                }
                // With the filter, a lower-limit result passes only when negative, and any other
                // result only when positive. For AlertAlarm with a limit of 6, monitored 5 gives
                // -1, which is dropped to 0.0.
                if (!bOnlyExceededLimits || (lower && diffValue < 0.0) || (!lower && diffValue > 0.0))
                {
                    return diffValue;
                }
            }

            return 0.0;
        }

        /// <summary>
        /// Both getters that read from an ITeachBandresult return NaN instead of 0.0 when the limit
        /// event is missing. The callers' NaN checks then treat that side as having no limit.
        /// </summary>
        private static double GetUpperAlarmLimit(ITeachBandresult br,  InspectraEventMode mode)
        {
            int eventNumber = TeachEventNumbers.GetInstance(br is IncycleBandResult).GetEventNumber(mode,
                                  br.MonitoringMode, true);
            EventResult limitResult = br.GetEventResult(eventNumber);
            return limitResult != null ? limitResult.Limit : double.NaN;
        }

        private static double GetLowerAlarmLimit(ITeachBandresult br, InspectraEventMode mode)
        {
            int eventNumber = TeachEventNumbers.GetInstance(br is IncycleBandResult).GetEventNumber(mode,
                                  br.MonitoringMode, false);
            EventResult limitResult = br.GetEventResult(eventNumber);
            return limitResult != null ? limitResult.Limit : double.NaN;
        }


        /// <summary>
        /// These overloads repeat the lookup with an explicit table flag, monitoring mode and event
        /// source instead of reading them from a band result.
        /// </summary>
        private static double GetUpperAlarmLimit(bool bCycle, InspectraTeachMonitoringMode m, IEventResultGetter g, InspectraEventMode mode)
        {
            int eventNumber = TeachEventNumbers.GetInstance(bCycle).GetEventNumber(mode,
                                  m, true);
            EventResult limitResult = g.GetEventResult(eventNumber);
            return limitResult != null ? limitResult.Limit : double.NaN;
        }

        private static double GetLowerAlarmLimit(bool bCycle, InspectraTeachMonitoringMode m, IEventResultGetter g, InspectraEventMode mode)
        {
            int eventNumber = TeachEventNumbers.GetInstance(bCycle).GetEventNumber(mode,
                                  m, false);
            EventResult limitResult = g.GetEventResult(eventNumber);
            return limitResult != null ? limitResult.Limit : double.NaN;
        }

        /// <summary>
        /// Same lookup as GetUpperAlarmLimit with the upper flag set. Called with AlertAlarm, that
        /// flag selects the alarm limit's event number.
        /// </summary>
        private static double GetAlertAlarmAlarmLimit(bool bCycle, InspectraTeachMonitoringMode m, IEventResultGetter g, InspectraEventMode mode)
        {
            int eventNumber = TeachEventNumbers.GetInstance(bCycle).GetEventNumber(mode,
                                  m, true);
            EventResult limitResult = g.GetEventResult(eventNumber);
            return limitResult != null ? limitResult.Limit : double.NaN;
        }
    }
}
