using System;

using cytaRio.Shared.Channel;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Analog input class implements abstract BandResult.
    /// </summary>
    /// <seealso cref="BandResult" />
    [Serializable]
    public class InspectraAIBandResult : BandResult
    {
        #region Member variables

        /// <summary>
        /// The value
        /// </summary>
        private double val;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="InspectraAIBandResult" /> class.
        /// </summary>
        /// <param name="bandNumber">The band number.</param>
        public InspectraAIBandResult(int bandNumber) : base(bandNumber)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InspectraAIBandResult" /> class.
        /// </summary>
        /// <param name="bandNumber">The band number.</param>
        /// <param name="val">The result value.</param>
        public InspectraAIBandResult(int bandNumber, double val) : base(bandNumber)
        {
            // The value is stored without marking anything; AI is always active for this class.
            this.val = val;
        }

        #endregion

        /// <summary>
        /// Gets the value of a given analog signal function (i.e. Peak, Rms etc.)
        /// </summary>
        /// <param name="function">The function.</param>
        /// <returns></returns>
        public override double GetValue(InspectraAnalogSignalFunction function)
        {
            // Only the AI function holds a value; every other function gives 0.0.
            if (function == InspectraAnalogSignalFunction.AI)
            {
                return val;
            }
            return 0.0;
        }

        /// <summary>
        /// Sets the value of a given analog signal function (i.e. Peak, Rms etc.)
        /// </summary>
        /// <param name="function">The function.</param>
        /// <param name="value">The value.</param>
        public override void SetValue(InspectraAnalogSignalFunction function, double value)
        {
            // Any other function is ignored.
            if (function == InspectraAnalogSignalFunction.AI)
            {
                val = value;
            }
        }

        /// <summary>
        /// Determines whether the given analog signal function is active (i.e. Peak, Rms etc.)
        /// </summary>
        /// <param name="function">The function.</param>
        /// <returns>
        ///   <c>true</c> if the specified function is active; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsActive(InspectraAnalogSignalFunction function)
        {
            // AI is always active, even before a value is set or after a reset.
            return function == InspectraAnalogSignalFunction.AI;
        }

        /// <summary>
        /// Gets / sets the result Peak value (not used in this class).
        /// </summary>
        /// <value>
        /// The peak.
        /// </value>
        public override double Peak
        {
            // NaN marks that peak is not measured for analog inputs; the setter discards the
            // value.
            get { return double.NaN; }
            set {  }
        }

        /// <summary>
        /// Gets / sets the result RMS value (not used in this class).
        /// </summary>
        /// <value>
        /// The rms.
        /// </value>
        public override double RMS
        {
            // NaN like Peak; values written here are lost.
            get { return double.NaN; }
            set {  }
        }

        /// <summary>
        /// Gets / sets a value indicating whether Peak is active  (not used in this class).
        /// </summary>
        /// <value>
        ///   <c>true</c> if peak is active; otherwise, <c>false</c>.
        /// </value>
        public override bool PeakActive
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Gets / sets the result Peakfrequency value (not used in this class).
        /// </summary>
        /// <value>
        /// The peak position.
        /// </value>
        public override double PeakPosition
        {
            // NaN; a position is not stored for analog inputs.
            get { return double.NaN; }
            set { }
        }

        /// <summary>
        /// Gets a value indicating whether PeakFrequency is available (not used in this class).
        /// </summary>
        /// <value>
        ///   <c>true</c> if Peakfrequency is active; otherwise, <c>false</c>.
        /// </value>
        public override bool PeakPositionActive
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Gets / sets a value indicating whether RMS is active (not used in this class).
        /// </summary>
        /// <value>
        ///   <c>true</c> if RMS is active; otherwise, <c>false</c>.
        /// </value>
        public override bool RMSActive
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// Resets the result values (peak, rms etc.) by setting them to zero.
        /// </summary>
        public override void ResetResultValues()
        {
            base.ResetResultValues();

            // The base clears the event results first, then the single value is zeroed.
            val = 0.0;
        }

        /// <summary>
        /// Makes a deep copy of the object.
        /// </summary>
        /// <param name="clone">The clone.</param>
        public override void CloneHelp(BandResult clone)
        {
            base.CloneHelp(clone);

            InspectraAIBandResult inspectraAIBandResult = clone as InspectraAIBandResult;
            if (inspectraAIBandResult == null)
            {
                return;
            }

            // The AI value is the only field copied beyond the base ones.
            inspectraAIBandResult.val = val;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public override BandResult Clone()
        {
            // The value is set by CloneHelp, not by the constructor.
            InspectraAIBandResult clone = new InspectraAIBandResult(bandNumber);
            CloneHelp(clone);
            return clone;
        }
    }
}
