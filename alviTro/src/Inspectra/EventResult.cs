/*
 * Stores the outcome of one event: a boolean state, its limit, dead band, time and the X position
 * held in AboveLimitX, where -1 means no position is stored. ResetResultValues clears only the
 * state and ResetLimitAlgorithm only the position, so limit, dead band, time and metadata validity
 * survive both resets.
 */
using System;

namespace cytaRio.Shared.Inspectra 
{
	/// <summary>
	/// • eventNumber
	/// </summary>
	[Serializable]
	public class EventResult 
	{
		#region Variables

		private int eventNumber;
		private bool val;
		private double limit;
		private double deadBand;
		private double time;
		private long aboveLimitX;
        private bool validMetadata;
		#endregion

		#region Constructors

		public EventResult(int eventNumber, bool validMetadata = true) 
		{
			this.eventNumber	= eventNumber;
			this.val			= false;
			// -1 is the empty value for AboveLimitX; ResetLimitAlgorithm restores it.
			this.aboveLimitX	= -1;
            this.validMetadata = validMetadata;
		}

        public bool ValidMetadata { get { return validMetadata; } set { validMetadata = value; } }
		#endregion

		#region Properties
        /// <summary>
        /// eventnumber
        /// </summary>
        public int EventNumber
		{
			get { return eventNumber; }
			set { eventNumber = value; }
		}

        public long AboveLimitX
		{
			get { return aboveLimitX; }
			set { aboveLimitX = value; }
		}

        public bool Value 
		{
			get { return val; }
			set { val = value; }
		}

        public double Limit
		{
			get { return limit; }
			set { limit = value; }
		}

        public double DeadBand
		{
			get { return deadBand; }
			set { deadBand = value; }
		}

	    /// <summary>
	    /// Time property. We did not use the real 'time', but rather the seconds part of the X value
	    /// </summary>
        public double Time
		{
			get { return time; }
			set { time = value; }
		}
        
		#endregion

		#region Methods

        public void ResetResultValues()
		{
			this.val	= false;
		}

        public void ResetLimitAlgorithm()
		{
			this.aboveLimitX = -1;
		}

		public EventResult Clone()
		{
			// The constructor sets ValidMetadata to true by default, so the initializer must copy
			// validMetadata afterwards to keep a false value.
			return new EventResult(this.eventNumber)
			           	{
			           		val = this.val,
			           		limit = this.limit,
			           		deadBand = this.deadBand,
			           		time = this.time,
			           		aboveLimitX = this.aboveLimitX,
							validMetadata = this.validMetadata,
			           	};
		}


		#endregion
	}
}
