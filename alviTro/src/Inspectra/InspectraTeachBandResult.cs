using System;

using cytaRio.Shared.Channel;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Spectrum Teach class implements abstract BandResult.
    /// </summary>
    /// <seealso cref="InspectraBandResult" />
    [Serializable]
    public class InspectraTeachBandResult : InspectraBandResult, ITeachBandresult
    {
        private TeachReferenceValues referenceValues;

        public InspectraTeachBandResult(int bandNumber) : base(bandNumber)
        {
            // Starts with NaN references, which the Active properties read as not taught.
            referenceValues = new TeachReferenceValues(true);
        }

        /// <summary>
        /// Gets the monitoring mode. Peak or Rms.
        /// </summary>
        /// <value>
        /// The monitoring mode.
        /// </value>
        public InspectraTeachMonitoringMode MonitoringMode
        {
            get
            {
                if (eventResults.Count > 0)
                {
                    // The mode is taken from the first event result only, through the spectrum
                    // event number table that the limits below use as well.
                    return SpectrumTeachEventNumbers.Instance.GetTeachMonitoringMode(eventResults[0].EventNumber);
                }
                // With no event results the mode falls back to PeakOrMaximum.
                return InspectraTeachMonitoringMode.PeakOrMaximum;
            }
        }

        /// <summary>
        /// TeachReferenceValues is a struct, so this getter returns a copy; changes to that copy do
        /// not reach this instance, use the Reference properties instead.
        /// </summary>
        public TeachReferenceValues ReferenceValues
        {
            get
            {
                return referenceValues;
            }

            set
             {
                referenceValues = value;
            }
        }

        /// <summary>
        /// Gets the result value which is monitored. Rms or Peak depending on the current monitoring mode.
        /// </summary>
        public double MonitoredValue
        {
            get
            {
                // The value read follows the monitoring mode, so it changes when the first event
                // result changes.
                return GetValue(MonitoredFunction);
            }
        }

        /// <summary>
        /// Gets the monitored function.
        /// </summary>
        /// <value>
        /// The monitored function..
        /// </value>
        public InspectraAnalogSignalFunction MonitoredFunction
        {
            get
            {
                return MonitoringModeToAnalogFunction.GetMonitoredAnalogFunction(MonitoringMode,
                    ProfileBaseType.SpectrumTeach);
            }
        }


        public bool ReferenceMinActive
        {
            get
            {
                // A reference counts as taught only when finite; NaN and infinity both mean not
                // taught.
                return !DoubleEx.IsNaNOrInfinity(referenceValues.ReferenceMin);
            }
        }

        public bool ReferenceMaxActive
        {
            get
            {
                return !DoubleEx.IsNaNOrInfinity(referenceValues.ReferenceMax);
            }
        }

        public bool ReferenceAvgActive
        {
            get
            {
                return !DoubleEx.IsNaNOrInfinity(referenceValues.ReferenceAvg);
            }
        }

        /// <summary>
        /// Gets or sets the ReferenceMin.
        /// </summary>
        /// <value>
        /// The ReferenceMin.
        /// </value>
        public double ReferenceMin
        {
            get { return referenceValues.ReferenceMin; }
            // Writes to the field itself, so the stored struct changes.
            set { referenceValues.ReferenceMin = value; }
        }

        /// <summary>
        /// Gets or sets the ReferenceMax.
        /// </summary>
        /// <value>
        /// The ReferenceMax.
        /// </value>
        public double ReferenceMax
        {
            get { return referenceValues.ReferenceMax; }
            set { referenceValues.ReferenceMax = value; }
        }

        /// <summary>
        /// Gets or sets the ReferenceAvg.
        /// </summary>
        /// <value>
        /// The ReferenceAvg.
        /// </value>
        public double ReferenceAvg
        {
            get { return referenceValues.ReferenceAvg; }
            set { referenceValues.ReferenceAvg = value; }
        }

        public double GetUpperAlarmLimit(InspectraEventMode mode)
        {
            int eventNumber = SpectrumTeachEventNumbers.Instance.GetEventNumber(mode,
                                  MonitoringMode, true);
            EventResult limitResult = GetEventResult(eventNumber);
            // A missing event result gives NaN, which the difference helpers treat as no limit.
            return limitResult != null ? limitResult.Limit : double.NaN;
        }
        
        public double GetLowerAlarmLimit(InspectraEventMode mode)
        {
            int eventNumber = SpectrumTeachEventNumbers.Instance.GetEventNumber(mode,
                                  MonitoringMode, false);
            EventResult limitResult = GetEventResult(eventNumber);
            return limitResult != null ? limitResult.Limit : double.NaN;
        }

        /// <summary>
        /// Same lookup as GetUpperAlarmLimit; the true flag selects the alarm limit.
        /// </summary>
        public double GetAlertAlarmAlarmLimit(InspectraEventMode mode)
        {
            int eventNumber = SpectrumTeachEventNumbers.Instance.GetEventNumber(mode,
                                  MonitoringMode, true);
            EventResult limitResult = GetEventResult(eventNumber);
            return limitResult != null ? limitResult.Limit : double.NaN;
        }

        public override void CloneHelp(BandResult clone)
        {
            base.CloneHelp(clone);

            InspectraTeachBandResult inspectraBandResult = clone as InspectraTeachBandResult;
            if (inspectraBandResult == null)
            {
                return;
            }

            // Struct assignment copies the three values, so clone and original do not share
            // references.
            inspectraBandResult.ReferenceValues = referenceValues;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public override BandResult Clone()
        {
            InspectraTeachBandResult clone = new InspectraTeachBandResult(bandNumber);
            CloneHelp(clone);
            return clone;
        }

        public override void ResetResultValues()
        {
            base.ResetResultValues();

            // A reset also drops the taught references back to NaN, not only the measured values.
            referenceValues = new TeachReferenceValues(true);
        }
    }
}
