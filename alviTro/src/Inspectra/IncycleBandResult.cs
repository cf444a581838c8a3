using System;

using cytaRio.Shared.Channel;

// ReSharper disable once CheckNamespace

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// InCycle analysis class implements abstract BandResult.
    /// </summary>
    /// <seealso cref="BandResult" />
    [Serializable]
    public class IncycleBandResult : BandResult
    {
        #region Member variables

        /// <summary>
        /// Minimum value.
        /// </summary>
        private double min;

        /// <summary>
        /// Minimum position.
        /// </summary>
        private double minPosition;

        /// <summary>
        /// Maximum value.
        /// </summary>
        private double max;

        /// <summary>
        /// Maximum position.
        /// </summary>
        private double maxPosition;

        /// <summary>
        /// Average value.
        /// </summary>
        private double average;

        /// <summary>
        /// The RMS value.
        /// </summary>
        private double rms;

        /// <summary>
        /// The standard deviation value.
        /// </summary>
        private double std;

        /// <summary>
        /// The change value.
        /// </summary>
        private double change;

        /// <summary>
        /// The minimum maximum range value.
        /// </summary>
        private double minMaxRange;

        /// <summary>
        /// The minimum active.
        /// </summary>
        private bool minActive;

        /// <summary>
        /// The maximum active.
        /// </summary>
        private bool maxActive;

        /// <summary>
        /// The minimum position active.
        /// </summary>
        private bool minPositionActive;

        /// <summary>
        /// The maximum position active.
        /// </summary>
        private bool maxPositionActive;

        /// <summary>
        /// The average active.
        /// </summary>
        private bool averageActive;

        /// <summary>
        /// The rms active.
        /// </summary>
        private bool rmsActive;

        /// <summary>
        /// The standard deviation active.
        /// </summary>
        private bool stdActive;

        /// <summary>
        /// The change active.
        /// </summary>
        private bool changeActive;

        /// <summary>
        /// The minimum maximum range value active.
        /// </summary>
        private bool minMaxRangeActive;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="IncycleBandResult" /> class.
        /// </summary>
        /// <param name="bandNumber">The band number.</param>
        public IncycleBandResult(int bandNumber) : base(bandNumber)
        {
        }

        #endregion

        #region Properties      

        /// <summary>
        /// Gets or sets the result Peak value between Lower and Upper (InCycle Analysis).
        /// </summary>
        /// <value>
        /// The maximum.
        /// </value>
        public override double Peak
        {
            // Peak and Maximum share one field, so setting either changes the other.
            get { return max; }
            set { max = value; }
        }

        /// <summary>
        /// Gets or sets the result position of Peak value between Lower and Upper (InCycle Analysis).
        /// </summary>
        /// <value>
        /// The peak.
        /// </value>
        public override double PeakPosition
        {
            // Peak position is the maximum position.
            get { return maxPosition; }
            set { maxPosition = value; }
        }

        /// <summary>
        /// Gets or sets the result RMS value between Lower and Upper (Impact Analysis).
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
        /// Gets or sets a value indicating whether Peak is available (InCycle Analysis).
        /// </summary>
        /// <value>
        /// <c>true</c> if peak is active; otherwise, <c>false</c>.
        /// </value>
        public override bool PeakActive
        {
            get { return maxActive; }
            set { maxActive = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether position of Peak is available  (Impact Analysis).
        /// </summary>
        /// <value>
        ///   <c>true</c> if peak frequency is active; otherwise, <c>false</c>.
        /// </value>
        public override bool PeakPositionActive
        {
            get { return maxPositionActive; }
            set { maxPositionActive = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether RMS is available (Impact Analysis).
        /// </summary>
        /// <value>
        /// <c>true</c> if rms is active; otherwise, <c>false</c>.
        /// </value>
        public override bool RMSActive
        {
            get { return rmsActive; }
            set { rmsActive = value; }
        }

        #endregion

        /// <summary>
        /// Gets the value of a given analog signal function (i.e. Peak, Rms etc.)
        /// </summary>
        /// <param name="function">The function.</param>
        /// <returns></returns>
        public override double GetValue(InspectraAnalogSignalFunction function)
        {
            // Any function outside the cycle set gives 0.
            switch (function)
            {
                case InspectraAnalogSignalFunction.CycleMinimum:
                    return min;
                case InspectraAnalogSignalFunction.CycleMaximum:
                    return max;
                case InspectraAnalogSignalFunction.CycleMinimumPosition:
                    return minPosition;
                case InspectraAnalogSignalFunction.CycleMaximumPosition:
                    return maxPosition;
                case InspectraAnalogSignalFunction.CycleAverage:
                    return average;
                case InspectraAnalogSignalFunction.CycleRMS:
                    return rms;
                case InspectraAnalogSignalFunction.CycleStandardDeviation:
                    return std;
                case InspectraAnalogSignalFunction.CycleChange:
                    return change;
                case InspectraAnalogSignalFunction.CycleMinMaxRange:
                    return minMaxRange;
            }
            return 0;
        }

        /// <summary>
        /// Sets the value of a given analog signal function (i.e. Peak, Rms etc.)
        /// </summary>
        /// <param name="function">The function.</param>
        /// <param name="value">The value.</param>
        public override void SetValue(InspectraAnalogSignalFunction function, double value)
        {
            // The first two checks form one if/else pair; the following ifs return early, so only
            // one function is set per call.
            if (function == InspectraAnalogSignalFunction.CycleMinimum)
            {
                minActive = true;
                min = value;
            }
            else if (function == InspectraAnalogSignalFunction.CycleMaximum)
            {
                maxActive = true;
                max = value;
            }
            // Reached also after minimum or maximum was set; the checks below then fail because
            // the function differs.
            if (function == InspectraAnalogSignalFunction.CycleMinimumPosition)
            {
                minPositionActive = true;
                minPosition = value;
                return;
            }
            if (function == InspectraAnalogSignalFunction.CycleMaximumPosition)
            {
                maxPositionActive = true;
                maxPosition = value;
                return;
            }
            if (function == InspectraAnalogSignalFunction.CycleAverage)
            {
                averageActive = true;
                average = value;
                return;
            }
            if (function == InspectraAnalogSignalFunction.CycleRMS)
            {
                rmsActive = true;
                rms = value;
                return;
            }
            if (function == InspectraAnalogSignalFunction.CycleStandardDeviation)
            {
                stdActive = true;
                std = value;
                return;
            }
            if (function == InspectraAnalogSignalFunction.CycleChange)
            {
                changeActive = true;
                change = value;
                return;
            }
            if (function == InspectraAnalogSignalFunction.CycleMinMaxRange)
            {
                minMaxRangeActive = true;
                minMaxRange = value;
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
            // Unknown functions report inactive.
            switch (function)
            {
                case InspectraAnalogSignalFunction.CycleMinimum:
                    return minActive;
                case InspectraAnalogSignalFunction.CycleMaximum:
                    return maxActive;
                case InspectraAnalogSignalFunction.CycleMinimumPosition:
                    return minPositionActive;
                case InspectraAnalogSignalFunction.CycleMaximumPosition:
                    return maxPositionActive;
                case InspectraAnalogSignalFunction.CycleAverage:
                    return averageActive;
                case InspectraAnalogSignalFunction.CycleRMS:
                    return rmsActive;
                case InspectraAnalogSignalFunction.CycleStandardDeviation:
                    return stdActive;
                case InspectraAnalogSignalFunction.CycleChange:
                    return changeActive;
                case InspectraAnalogSignalFunction.CycleMinMaxRange:
                    return minMaxRangeActive;
            }
            return false;
        }

        /// <summary>
        /// Resets the result values (peak, rms etc.) by setting them to zero.
        /// </summary>
        public override void ResetResultValues()
        {
            base.ResetResultValues();

            // Positions are zeroed, and their active flags are cleared, like all other
            // values.
            min = 0.0;
            max = 0.0;
            minPosition = 0.0;
            maxPosition = 0.0;
            average = 0.0;
            rms = 0.0;
            std = 0.0;
            change = 0.0;
            minMaxRange = 0.0;
            minActive = false;
            maxActive = false;
            minPositionActive = false;
            maxPositionActive = false;
            averageActive = false;
            rmsActive = false;
            stdActive = false;
            changeActive = false;
            minMaxRangeActive = false;
        }

        /// <summary>
        /// Makes a deep copy of the object.
        /// </summary>
        /// <param name="clone">The clone.</param>
        public override void CloneHelp(BandResult clone)
        {
            // The base copies event results, center and delta before the cycle fields.
            base.CloneHelp(clone);

            // A clone of another type only receives the base fields.
            IncycleBandResult incycleBandResult = clone as IncycleBandResult;
            if (incycleBandResult == null)
            {
                return;
            }

            incycleBandResult.min = min;
            incycleBandResult.max = max;
            incycleBandResult.minPosition = minPosition;
            incycleBandResult.maxPosition = maxPosition;
            incycleBandResult.average = average;
            incycleBandResult.rms = rms;
            incycleBandResult.std = std;
            incycleBandResult.change = change;
            incycleBandResult.minMaxRange = minMaxRange;
            incycleBandResult.minActive = minActive;
            incycleBandResult.maxActive = maxActive;
            incycleBandResult.minPositionActive = minPositionActive;
            incycleBandResult.maxPositionActive = maxPositionActive;
            incycleBandResult.averageActive = averageActive;
            incycleBandResult.rmsActive = rmsActive;
            incycleBandResult.stdActive = stdActive;
            incycleBandResult.changeActive = changeActive;
            incycleBandResult.minMaxRangeActive = minMaxRangeActive;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public override BandResult Clone()
        {
            // Only band number goes through the constructor; all other state comes from CloneHelp.
            IncycleBandResult clone = new IncycleBandResult(bandNumber);
            CloneHelp(clone);
            return clone;
        }
    }
}
