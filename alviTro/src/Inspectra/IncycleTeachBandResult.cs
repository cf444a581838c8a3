/*
 * A cycle-teach band result that adds teach reference values (min, max, average) and a fixed
 * finished flag to the in-cycle band result. The monitoring mode is derived from the first event
 * result's number through CycleTeachEventNumbers, and that mode drives both the monitored value
 * and the event numbers used to look up alarm limits. A reference value counts as active only
 * while it is finite, so ResetResultValues, which sets all three to NaN, leaves none active.
 */
using System;
using Utility.Globalization;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// • bandNumber
    /// </summary>
    [Serializable]
    public class IncycleTeachBandResult : IncycleBandResult, ITeachBandresult
    {
        private TeachReferenceValues referenceValues;
        private bool bFinished;

        #region Constructors

        public IncycleTeachBandResult(int bandNumber, TeachReferenceValues r, bool bFinished)
            : base(bandNumber)
        {
            referenceValues = r;
            this.bFinished = bFinished;
        }
        #endregion

        /// <summary>
        /// Set at construction; nothing in this class changes bFinished afterwards.
        /// </summary>
        public override bool Finished
        {
            get { return bFinished; }
        }

        public InspectraTeachMonitoringMode MonitoringMode
        {
            get
            {
                // With no event results the mode falls back to PeakOrMaximum; otherwise only the
                // first event's number decides it, so the order of eventResults matters.
                return this.eventResults.Count <= 0 ? InspectraTeachMonitoringMode.PeakOrMaximum : CycleTeachEventNumbers.Instance.GetTeachMonitoringMode(eventResults[0].EventNumber);
            }
        }

        public TeachReferenceValues ReferenceValues
        {
            get { return referenceValues; }
            set { referenceValues = value; }
        }

        public InspectraAnalogSignalFunction MonitoredFunction
        {
            // Always maps with the CycleTeach profile type, so only the monitoring mode varies the
            // result.
            get { return MonitoringModeToAnalogFunction.GetMonitoredAnalogFunction(MonitoringMode, ProfileBaseType.CycleTeach); }
        }

        public double MonitoredValue
        {
            get { return GetValue(MonitoredFunction); }
        }

        public bool ReferenceMinActive
        {
            // NaN and both infinities mean the reference is unset; e.g. ReferenceMin 2.5 is
            // active, NaN is not.
            get { return !DoubleEx.IsNaNOrInfinity(referenceValues.ReferenceMin); }
        }

        public bool ReferenceMaxActive
        {
            get { return !DoubleEx.IsNaNOrInfinity(referenceValues.ReferenceMax); }
        }

        public bool ReferenceAvgActive
        {
            get { return !DoubleEx.IsNaNOrInfinity(referenceValues.ReferenceAvg); }
        }

        public double ReferenceMin
        {
            get { return referenceValues.ReferenceMin; }
            set { referenceValues.ReferenceMin = value; }
        }


        public double ReferenceMax
        {
            get { return referenceValues.ReferenceMax; }
            set { referenceValues.ReferenceMax = value; }
        }

        public double ReferenceAvg
        {
            get { return referenceValues.ReferenceAvg; }
            set { referenceValues.ReferenceAvg = value; }
        }

        /// <summary>
        /// Gives event result, which holds the alarm limit that triggers the teachbase alarm 
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public double GetUpperAlarmLimit(InspectraEventMode mode)
        {
            
            // The last argument selects the upper (true) or lower (false) event number for the
            // mode; when no event result has that number the method returns 0 instead of a limit.
            EventResult er = GetEventResult(CycleTeachEventNumbers.Instance.GetEventNumber(mode, this.MonitoringMode, true));
            return er != null ? er.Limit : 0;
        }

        public double GetLowerAlarmLimit(InspectraEventMode mode)
        {
            EventResult er = GetEventResult(CycleTeachEventNumbers.Instance.GetEventNumber(mode, this.MonitoringMode, false));
            return er != null ? er.Limit : 0;
        }

        public double GetAlertAlarmAlarmLimit(InspectraEventMode mode)
        {
            EventResult er = GetEventResult(CycleTeachEventNumbers.Instance.GetEventNumber(mode, this.MonitoringMode, true));
            return er != null ? er.Limit : 0;
        }

        /// <summary>
        /// Helper implementation of Clone method.
        /// </summary>
        /// <param name="clone"></param>
        public override void CloneHelp(BandResult clone)
        {
            base.CloneHelp(clone);

            // Base data is copied first; if clone is another BandResult type, only that base data
            // is copied.
            IncycleTeachBandResult cloneResult = clone as IncycleTeachBandResult;
            if (cloneResult == null)
                return;

            cloneResult.ReferenceValues = this.referenceValues;
        }

        /// <summary>
        /// Clone method returns a copy of the band result. This assumes that the derived classes have deep copy constructors
        /// and that the deep copy methods are overridden as well.
        /// </summary>
        /// <returns></returns>
        public override BandResult Clone()
        {
            // The constructor already receives referenceValues and bFinished; CloneHelp then
            // copies the base data and assigns ReferenceValues again.
            IncycleTeachBandResult result = new IncycleTeachBandResult(bandNumber, referenceValues, bFinished);
            CloneHelp(result);

            return result;
        }

        public override void ResetResultValues()
        {
            base.ResetResultValues();
            ReferenceMin = Double.NaN;
            ReferenceMax = Double.NaN;
            ReferenceAvg = Double.NaN;
        }
    }
}
