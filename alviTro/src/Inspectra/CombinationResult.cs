/*
 * Holds the result of one combination: a numeric value plus the event results that belong to it,
 * kept both in insertion order and indexed by event number. AddEventResult fills both collections
 * together, GetEventResult reads the index, and the two reset methods walk the list. Clone
 * rebuilds both collections from cloned events, so the copy shares no EventResult with the source.
 */
using System;
using System.Collections.Generic;

namespace cytaRio.Shared.Inspectra
{
	/// <summary>
	/// • combinationNumber
	/// • value
	/// </summary>
	[Serializable]
	public class CombinationResult
	{
		#region Variables

		private int combinationNumber;
		private double val;

		/// <summary>
		/// The list and the dictionary hold the same instances; in this class only AddEventResult
		/// and Clone write to them.
		/// </summary>
		private List<EventResult> eventResults;
		private Dictionary<int, EventResult> eventResultsDictionary;

		#endregion
		
		#region Constructors

		public CombinationResult(int combinationNumber)
		{
			this.combinationNumber = combinationNumber;

			this.eventResultsDictionary = new Dictionary<int, EventResult>();
            this.eventResults = new List<EventResult>();
		}

		#endregion
		
		#region Properties

        public int CombinationNumber 
		{
			get { return combinationNumber; }
			set { combinationNumber = value; }
		}

        public double Value 
		{
			get { return val; }
			set { val = value; }
		}

        public List<EventResult> EventResults 
		{
			get { return this.eventResults; }
		}
		#endregion
		
		#region Methods

		public void AddEventResult(EventResult eventResult)
		{
			this.eventResults.Add(eventResult);
			// A repeated EventNumber makes Dictionary.Add throw ArgumentException, so event
			// numbers must be unique within one combination.
			this.eventResultsDictionary.Add(eventResult.EventNumber, eventResult);
		}

		public EventResult GetEventResult(int eventNumber)
		{
			EventResult er;
			// TryGetValue leaves er null when the number is unknown, so callers get null rather
			// than an exception.
			this.eventResultsDictionary.TryGetValue(eventNumber, out er);
			return er;
		}

		public void ResetResultValues()
		{
			this.val = 0;
			foreach(EventResult er in eventResults)
				er.ResetResultValues();
		}

        public void ResetDigitalLimitAlgorithm()
        {
            foreach (EventResult er in eventResults)
                er.ResetLimitAlgorithm();
        }

		public CombinationResult Clone()
		{
			CombinationResult result = new CombinationResult(this.combinationNumber);

			result.val					= this.val;
			result.eventResults			= new List<EventResult>();
			result.eventResultsDictionary	= new Dictionary<int, EventResult>();
			foreach(EventResult er in this.eventResults)
			{
				EventResult erClone = er.Clone();
				result.eventResults.Add(erClone);
				result.eventResultsDictionary.Add(er.EventNumber, erClone);
			}

			return result;
		}


		#endregion
	}
}
