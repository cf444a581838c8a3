using System;
using System.Collections.Generic;

using cytaRio.Shared.Channel;

// ReSharper disable once CheckNamespace

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Abstract base class of specific band result classes such as IncycleBandResult.
    /// </summary>
    /// <seealso cref="IEventResultGetter" />
    [Serializable]
    public abstract class BandResult : IEventResultGetter
    {
        #region Member variables

        /// <summary>
        /// The band number in 'dat' file (Band01 etc.).
        /// </summary>
        protected int bandNumber;

        /// <summary>
        /// List of EventResult objects with signal, alarms limits and results.
        /// </summary>
        protected List<EventResult> eventResults;

        /// <summary>
        /// The center of the band in Hertz (Narrow Band Analysis).
        /// </summary>
        private double center;

        /// <summary>
        /// The delta of the band in Hertz  (Narrow Band Analysis).
        /// </summary>
        private double delta;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="BandResult" /> class.
        /// </summary>
        /// <param name="bandNumber">The band number.</param>
        protected BandResult(int bandNumber)
        {
            // The band number is kept as given; no range check is made, so the BAND01...32 range
            // is up to the caller.
            this.bandNumber = bandNumber;
            // Starts empty so AddEventResult and GetEventResult never meet a null list;
            // GetEventResult then returns null for every event number.
            eventResults = new List<EventResult>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the band number BAND01...32.
        /// </summary>
        /// <value>
        /// The band number.
        /// </value>
        public int BandNumber
        {
            get { return bandNumber; }
            set { bandNumber = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="BandResult" /> result is ready.
        /// </summary>
        /// <value>
        /// <c>true</c> if finished; otherwise, <c>false</c>.
        /// </value>
        public virtual bool Finished
        {
            // The base class always reports finished; subclasses override this when a result can
            // be incomplete.
            get { return true; }
        }

        /// <summary>
        /// Gets the lower monitored limit in Hertz  (Narrow Band Analysis).
        /// </summary>
        /// <value>
        /// The lower.
        /// </value>
        public virtual double Lower
        {
            // Lower and Upper are symmetric around center, for example center 100 Hz and delta 5
            // Hz give 95 Hz to 105 Hz.
            get { return center - delta; }
        }

        /// <summary>
        /// Gets the upper monitored limit in Hertz  (Narrow Band Analysis).
        /// </summary>
        /// <value>
        /// The upper.
        /// </value>
        public virtual double Upper
        {
            get { return center + delta; }
        }

        /// <summary>
        /// Gets the center of the band (Narrow Band Analysis).
        /// </summary>
        /// <value>
        /// The center.
        /// </value>
        public virtual double Center
        {
            get { return center; }
        }

        /// <summary>
        ///  The center of the band (Narrow Band Analysis).
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetCenter(double value)
        {
            center = value;
        }

        /// <summary>
        /// Gets the delta of the band (Narrow Band Analysis).
        /// </summary>
        /// <value>
        /// The delta.
        /// </value>
        public virtual double Delta
        {
            get { return delta; }
        }

        /// <summary>
        ///  The delta of the band (Narrow Band Analysis).
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetDelta(double value)
        {
            delta = value;
        }

        /// <summary>
        /// Gets the <see cref="EventResult" /> results (signal, limits and results).
        /// </summary>
        /// <value>
        /// The event results.
        /// </value>
        public List<EventResult> EventResults
        {
            get { return eventResults; }
        }

        #endregion

        /// <summary>
        /// Adds an instance of <see cref="EventResult" /> to the eventResults collection.
        /// </summary>
        /// <param name="eventResult">The event result.</param>
        public void AddEventResult(EventResult eventResult)
        {
            // Duplicates are not rejected; with two results of the same event number
            // GetEventResult returns only the first added.
            eventResults.Add(eventResult);
        }

        /// <summary>
        /// Gets the event result of a given event number. It searches the eventResults collection.
        /// </summary>
        /// <param name="eventNumber">The event number.</param>
        /// <returns></returns>
        public EventResult GetEventResult(int eventNumber)
        {
            // A linear search in insertion order, so the first match wins.
            foreach (var eventResult in eventResults)
            {
                if (eventResult.EventNumber == eventNumber)
                {
                    return eventResult;
                }
            }
            // Null means no event result with this number; callers in DifferenceValueHelp turn it
            // into a limit of 0.0 or NaN.
            return null;
        }

        /// <summary>
        /// Resets the result values (peak, rms etc.) by setting them to zero. 
        /// </summary>
        public virtual void ResetResultValues()
        {
            foreach (var eventResult in eventResults)
            {
                // Each event result clears its own values; subclasses call this base first and
                // then clear their own fields.
                eventResult.ResetResultValues();
            }
        }

        /// <summary>
        /// Resets the limit algorithm if it is an instance of DigitalLimitAlgorithmBase.
        /// </summary>
        public void ResetDigitalLimitAlgorithm()
        {
            foreach (var eventResult in eventResults)
            {
                eventResult.ResetLimitAlgorithm();
            }
        }

        /// <summary>
        /// Does the cloning, by clearing event results and cloning each event result item and add this to the clone object.
        /// </summary>
        /// <param name="clone">The clone.</param>
        public virtual void CloneHelp(BandResult clone)
        {
            // A new list is assigned so the clone never shares the list, or the added items, with
            // this instance.
            clone.eventResults = new List<EventResult>();
            foreach (var eventResult in eventResults)
            {
                // Each item is cloned, so later changes to this instance's event results do not
                // show in the clone.
                EventResult eventResultClone = eventResult.Clone();
                clone.eventResults.Add(eventResultClone);
            }
            // Center and delta are private here, so only this base method can copy them; band
            // number comes from the clone's constructor.
            clone.center = center;
            clone.delta = delta;
        }

        /// <summary>
        /// Compare function BandResult items by center value (Incycle Analysis).
        /// </summary>
        /// <param name="x">First result.</param>
        /// <param name="y">Second result.</param>
        /// <returns></returns>
        public static int CompareByCenter(BandResult x, BandResult y)
        {
            // A null on either side counts as equal, so a null entry is not moved relative to its
            // neighbours by a sort.
            if (x == null || y == null)
            {
                return 0;
            }
            int result = x.Center.CompareTo(y.Center);
            // Equal centers fall back to band number so bands with the same center still get a
            // fixed order, for example center 50 with bands 3 and 1 gives band 1 first.
            return result != 0 ? result : x.BandNumber.CompareTo(y.BandNumber);
        }

        /// <summary>
        /// Gets the value of a given analog signal function (i.e. Peak, Rms etc.).
        /// </summary>
        /// <param name="function">The analog signal function to search for.</param>
        /// <returns></returns>
        public abstract double GetValue(InspectraAnalogSignalFunction function);

        /// <summary>
        /// Sets the value of a given analog signal function (i.e. Peak, Rms etc.).
        /// </summary>
        /// <param name="function">The analog signal function to set.</param>
        /// <param name="value">The value.</param>
        public abstract void SetValue(InspectraAnalogSignalFunction function, double value);

        /// <summary>
        /// Determines whether the given analog signal function is active (i.e. Peak, Rms etc.).
        /// </summary>
        /// <param name="function">The analog signal function to check.</param>
        /// <returns>
        ///   <c>true</c> if the specified function is active; otherwise, <c>false</c>.
        /// </returns>
        public abstract bool IsActive(InspectraAnalogSignalFunction function);

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns></returns>
        public abstract BandResult Clone();

        #region Abstract Properties

        /// <summary>
        /// Gets or sets the peak value.
        /// </summary>
        /// <value>
        /// The peak.
        /// </value>
        public abstract double Peak { get; set; }

        /// <summary>
        /// Gets / sets the peak position.
        /// </summary>
        /// <value>
        /// The peak frequency.
        /// </value>
        public abstract double PeakPosition { get; set; }

        /// <summary>
        /// Gets or sets the result value for the rms.
        /// </summary>
        /// <value>
        /// The rms.
        /// </value>
        public abstract double RMS { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether peak is available.
        /// </summary>
        /// <value>
        ///   <c>true</c> if peak is active; otherwise, <c>false</c>.
        /// </value>
        public abstract bool PeakActive { get; set; }

        /// <summary>
        /// Gets / sets a value indicating whether peak position is available.
        /// </summary>
        /// <value>
        /// <c>true</c> if peak position is active; otherwise, <c>false</c>.
        /// </value>
        public abstract bool PeakPositionActive { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether rms is available.
        /// </summary>
        /// <value>
        ///   <c>true</c> if rms is active; otherwise, <c>false</c>.
        /// </value>
        public abstract bool RMSActive { get; set; }

        #endregion
    }
}
