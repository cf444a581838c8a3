using System;

using cytaRio.Shared.Channel;

// ReSharper disable once CheckNamespace

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Narrow Band Analysis class implements abstract BandResult.
    /// </summary>
    /// <seealso cref="BandResult" />
    [Serializable]
    public class InspectraBandResult : BandResult
    {
        private double peak;
        private double rms;
        private double peakFreq;
        private double peakPhase;
        private double crest;

        private bool peakActive;
        private bool rmsActive;
        private bool peakFreqActive;
        private bool peakPhaseActive;
        private bool crestActive;

        public InspectraBandResult(int bandNumber) : base(bandNumber)
        {
        }

        /// <summary>
        /// Narrow band result; only the five functions below are stored and every other function
        /// gives 0.
        /// </summary>
        public override double GetValue(InspectraAnalogSignalFunction function)
        {


            switch (function)
            {
                case InspectraAnalogSignalFunction.Peak:
                    return peak;
                case InspectraAnalogSignalFunction.RMSFreq:
                    return rms;
                case InspectraAnalogSignalFunction.PeakFrequency:
                    return peakFreq;
                case InspectraAnalogSignalFunction.PeakPhaseFreq:
                    return peakPhase;
                case InspectraAnalogSignalFunction.CrestFreq:
                    return crest;
            }
            return 0;
        }

        /// <summary>
        /// Setting a value also marks the function active; unknown functions are ignored with no
        /// effect.
        /// </summary>
        public override void SetValue(InspectraAnalogSignalFunction function, double value)
        {
            switch (function)
            {
                case InspectraAnalogSignalFunction.Peak:
                    peak = value;
                    peakActive = true;
                    break;
                case InspectraAnalogSignalFunction.RMSFreq:
                    rms = value;
                    rmsActive = true;
                    break;
                case InspectraAnalogSignalFunction.PeakFrequency:
                    peakFreq = value;
                    peakFreqActive = true;
                    break;
                case InspectraAnalogSignalFunction.CrestFreq:
                    crest = value;
                    crestActive = true;
                    break;
                case InspectraAnalogSignalFunction.PeakPhaseFreq:
                    peakPhase = value;
                    peakPhaseActive = true;
                    break;
            }
        }

        /// <summary>
        /// Unknown functions report inactive.
        /// </summary>
        public override bool IsActive(InspectraAnalogSignalFunction function)
        {
            switch (function)
            {
                case InspectraAnalogSignalFunction.Peak:
                    return peakActive;
                case InspectraAnalogSignalFunction.RMSFreq:
                    return rmsActive;
                case InspectraAnalogSignalFunction.PeakFrequency:
                    return peakFreqActive;
                case InspectraAnalogSignalFunction.CrestFreq:
                    return crestActive;
                case InspectraAnalogSignalFunction.PeakPhaseFreq:
                    return peakPhaseActive;
            }
            return false;
        }

        /// <summary>
        /// Gets or sets the result Peak value between Lower and Upper (Narrow Band Analysis).
        /// </summary>
        /// <value>
        /// The peak.
        /// </value>
        public override double Peak
        {
            get { return peak; }
            set { peak = value; }
        }

        /// <summary>
        /// Gets or sets the result RMS value between Lower and Upper (Narrow Band Analysis).
        /// </summary>
        /// <value>
        /// The rms.
        /// </value>
        public override double RMS
        {
            get { return rms; }
            set { rms = value; }
        }

        /// <summary>
        /// Gets or sets the result PeakFrequency value between Lower and Upper (Narrow Band Analysis).
        /// </summary>
        /// <value>
        /// The peak frequency value.
        /// </value>
        public double PeakFreq
        {
            get { return peakFreq; }
            set { peakFreq = value; }
        }

        /// <summary>
        /// Gets or sets the result PeakFrequency value between Lower and Upper (Narrow Band Analysis).
        /// </summary>
        /// <value>
        /// The peak frequency value.
        /// </value>
        public override double PeakPosition
        {
            // PeakPosition and PeakFreq share one field, so setting either changes both.
            get { return peakFreq; }
            set { peakFreq = value; }
        }

        /// <summary>
        /// Gets or sets the result Crest value between Lower and Upper (Narrow Band Analysis).
        /// </summary>
        /// <value>
        /// The crest.
        /// </value>
        public double Crest
        {
            get { return crest; }
            set { crest = value; }
        }

        /// <summary>
        /// Gets or sets the result Peak Phase value between Lower and Upper (Narrow Band Analysis).
        /// </summary>
        /// <value>
        /// The value of the peak phase.
        /// </value>
        public double PeakPhase
        {
            get { return peakPhase; }
            set { peakPhase = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Peak is active (Narrow Band Analysis).
        /// </summary>
        /// <value>
        ///   <c>true</c> if peak is active; otherwise, <c>false</c>.
        /// </value>
        public override bool PeakActive
        {
            get { return peakActive; }
            set { peakActive = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether PeakFrequency is active (Narrow Band Analysis).
        /// </summary>
        /// <value>
        /// <c>true</c> if PeakFrequency is active; otherwise, <c>false</c>.
        /// </value>
        public bool PeakFreqActive
        {
            get { return peakFreqActive; }
            set { peakFreqActive = value; }
        }

        /// <summary>
        /// Gets a value indicating whether [PeakPosition] active [PeakFreq] (Narrow Band Analysis).
        /// </summary>
        /// <value>
        /// <c>true</c> if [peak frequency active]; otherwise, <c>false</c>.
        /// </value>
        public override bool PeakPositionActive
        {
            // Goes through PeakFreqActive, so both flags are always one value.
            get { return PeakFreqActive; }
            set { PeakFreqActive = value; }
        }

        /// <summary>
        /// Gets a value indicating whether RMS is active (Narrow Band Analysis).
        /// </summary>
        /// <value>
        ///   <c>true</c> if rms is active; otherwise, <c>false</c>.
        /// </value>
        public override bool RMSActive
        {
            get { return rmsActive; }
            set { rmsActive = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether crest is available (Narrow Band Analysis).
        /// </summary>
        /// <value>
        /// <c>true</c> if crest is active; otherwise, <c>false</c>.
        /// </value>
        public bool CrestActive
        {
            get { return crestActive; }
            set { crestActive = value; }
        }


        /// <summary>
        /// Gets or sets a value indicating whether PeakPhase is active (Narrow Band Analysis).
        /// </summary>
        /// <value>
        /// <c>true</c> if peak phase is active; otherwise, <c>false</c>.
        /// </value>
        public bool PeakPhaseActive
        {
            get { return peakPhaseActive; }
            set { peakPhaseActive = value; }
        }

        /// <summary>
        /// Resets the result values (peak, rms etc.) by setting them to zero. These values are also the result values of an analysis run.
        /// </summary>
        /// <seealso cref="BandResult.ResetResultValues()" />
        public override void ResetResultValues()
        {
            // Only the values are cleared; the active flags are kept, so IsActive stays true after
            // a reset.
            base.ResetResultValues();
            Peak = 0.0;
            PeakFreq = 0.0;
            RMS = 0.0;
            PeakPhase = 0.0;
            Crest = 0.0;
        }

        /// <summary>
        /// Makes a deep copy of the object.
        /// </summary>
        /// <param name="clone">The clone.</param>
        public override void CloneHelp(BandResult clone)
        {
            // The base copies event results, center and delta before the narrow band fields.
            base.CloneHelp(clone);

            // A clone of another type only receives the base fields.
            InspectraBandResult inspectraBandResult = clone as InspectraBandResult;
            if (inspectraBandResult == null)
            {
                return;
            }

            inspectraBandResult.peak = peak;
            inspectraBandResult.rms = rms;
            inspectraBandResult.peakFreq = peakFreq;
            inspectraBandResult.crest = crest;
            inspectraBandResult.peakPhase = peakPhase;
            inspectraBandResult.peakActive = peakActive;
            inspectraBandResult.peakFreqActive = peakFreqActive;
            inspectraBandResult.rmsActive = rmsActive;
            inspectraBandResult.crestActive = crestActive;
            inspectraBandResult.peakPhaseActive = peakPhaseActive;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public override BandResult Clone()
        {
            // Only band number goes through the constructor; all other state comes from CloneHelp.
            InspectraBandResult clone = new InspectraBandResult(bandNumber);
            CloneHelp(clone);
            return clone;
        }
    }
}
