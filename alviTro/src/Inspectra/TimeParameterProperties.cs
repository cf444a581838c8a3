/*
 * Holds the eight flags that switch the speed signal, spectrum counter and input-signal statistics
 * on or off, with a two-flag constructor, a field-by-field equality check and a copy. The
 * parameterless constructor leaves every flag false. A new flag has to be added to the two-flag
 * constructor, EqualsNotOverride and Clone to keep construction, equality and copying complete.
 */
using System;

namespace cytaRio.Shared.Inspectra 
{
	/// <summary>
	/// This class holds the definitions used by the statistics calculator. It contains the
	/// flags indicating which statistics should be calculated.
	/// </summary>
	[Serializable]
	public class TimeParameterProperties 
	{
		public bool SpeedSignalActive;
		public bool SpectrumCounterActive;
		public bool InputSignalMinimumActive;
		public bool InputSignalMaximumActive;
		public bool InputSignalRMSActive;
		public bool InputSignalAverageActive;
		public bool InputSignalCrestActive;
		public bool InputSignalPeakToPeakActive;
        
        
		/// <summary>
		/// Default constructor
		/// </summary>
		public TimeParameterProperties()
		{}

		
	    /// <summary>
		/// Create flags with these inputs.
		/// </summary>
		/// <param name="bInputsActive"></param>
		/// <param name="bSpeedActive"></param>
		public TimeParameterProperties(bool bInputsActive, bool bSpeedActive)
		{
			// Only SpeedSignalActive follows bSpeedActive; the other seven flags, including
			// SpectrumCounterActive, follow bInputsActive, so (true, false) enables every input
			// statistic and the spectrum counter but not the speed signal.
			this.SpeedSignalActive			= bSpeedActive;
			this.SpectrumCounterActive		= bInputsActive;
			this.InputSignalMinimumActive	= bInputsActive;
			this.InputSignalMaximumActive	= bInputsActive;
			this.InputSignalRMSActive		= bInputsActive;
			this.InputSignalAverageActive	= bInputsActive;
			this.InputSignalCrestActive		= bInputsActive;
			this.InputSignalPeakToPeakActive= bInputsActive;
		}
        
        
        
		#region Clone
        /// <summary>
        /// Equality to another instance
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
		public bool EqualsNotOverride(TimeParameterProperties other)
		{
			// Compares all eight flags; the check order differs from the field order but covers
			// the same set, and other must not be null.
			return
			this.InputSignalMinimumActive	== other.InputSignalMinimumActive	&&
			this.InputSignalMaximumActive	== other.InputSignalMaximumActive	&&
			this.InputSignalRMSActive		== other.InputSignalRMSActive		&&
			this.InputSignalAverageActive	== other.InputSignalAverageActive	&&
			this.InputSignalCrestActive		== other.InputSignalCrestActive		&&
			this.SpeedSignalActive			== other.SpeedSignalActive			&&
			this.InputSignalPeakToPeakActive== other.InputSignalPeakToPeakActive&&
			this.SpectrumCounterActive		== other.SpectrumCounterActive;
		}

        /// <summary>
        /// Deep copy
        /// </summary>
        /// <returns></returns>
		public TimeParameterProperties Clone()
		{
			// Copying every bool field gives a fully independent instance, since the class holds
			// no references.
			TimeParameterProperties clone = new TimeParameterProperties();
			clone.SpeedSignalActive				= this.SpeedSignalActive;
			clone.InputSignalMinimumActive		= this.InputSignalMinimumActive;
			clone.InputSignalMaximumActive		= this.InputSignalMaximumActive;
			clone.InputSignalRMSActive			= this.InputSignalRMSActive;
			clone.InputSignalAverageActive		= this.InputSignalAverageActive;
			clone.InputSignalCrestActive		= this.InputSignalCrestActive;
			clone.InputSignalPeakToPeakActive	= this.InputSignalPeakToPeakActive;
			clone.SpectrumCounterActive			= this.SpectrumCounterActive;
			
			return clone;
		}
		#endregion

	}
}
