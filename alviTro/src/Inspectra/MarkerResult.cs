/*
 * Holds one marker's result as a marker number, a frequency and a value, where a reset zeroes only
 * the value and a clone copies all three fields.
 */
using System;

namespace cytaRio.Shared.Inspectra
{
	/// <summary>
	/// • markerNumber
	/// </summary>
	[Serializable]
	public class MarkerResult
	{
		#region Variables

		private int markerNumber;
		private double freq, val;

		#endregion
		
		#region Constructors

		public MarkerResult(int markerNumber)
		{
			this.markerNumber = markerNumber;
		}

		#endregion
		
		#region Properties

        public int MarkerNumber 
		{
			get { return markerNumber; }
			set { markerNumber = value; }
		}

        public double Freq
		{
			get { return freq; }
			set { freq = value; }
		}

        public double Value 
		{
			get { return val; }
			set { val = value; }
		}
		#endregion
		
		#region Methods

        public void ResetResultValues()
		{
			// Only the value is cleared; the frequency keeps its last value.
			this.val = 0;
		}

		/// <summary>
		/// Returns a new instance with copied fields, so resetting the clone leaves the source's
		/// value unchanged.
		/// </summary>
		public MarkerResult Clone()
		{
			return new MarkerResult(this.markerNumber)
			       	{
			       		freq = this.freq,
			       		val = this.val,
			       	};
		}


		#endregion
	}
}
