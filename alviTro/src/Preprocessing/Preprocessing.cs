#region IDE generated using statements

using System;
using System.Collections.Generic;
using System.ComponentModel;
using qualelia;
using cytaRio.Shared;
using cytaRio.Shared.Preprocessing;
using cytaRio.Shared.PQU;

#endregion

namespace cytaRio.Shared.Preprocessing
{
	[Serializable]
	public enum PreprocessType
	{
		/// <summary>
		/// Description keys are shared with SpecificPreprocessType; the two enums use different
		/// numbers for Envelope and DownSample, so convert by name, not by value.
		/// </summary>
		[Description("NoPreprocessing")] None = 0,
		[Description("Filter")] Filter = 1,
		[Description("Envelope")] Envelope = 2,
		[Description("DownSample")] DownSample = 3,
	}

	[Serializable]
	public enum SpecificPreprocessType
	{
		/// <summary>
		/// Filter in PreprocessType is split here into the four filter selectivities, which shifts
		/// DownSample to 6.
		/// </summary>
		[Description("NoPreprocessing")] None = 0,
		[Description("Envelope")] Envelope = 1,
		[Description("LowPass")] LowPass = 2,
		[Description("HighPass")] HighPass = 3,
		[Description("BandPass")] BandPass = 4,
		[Description("BandStop")] BandStop = 5,
		[Description("DownSample")] DownSample = 6,

		// Members named by the parts that use this enum; new values follow the stored ones.
		Bandpass = BandPass,
		Bandstop = BandStop,
		Downsample = DownSample,
		Filtering = 7,
		Highpass = HighPass,
		Lowpass = LowPass,
		NoDefined = 8,
		RawData = 9,
		Unknown = 10,

	}

	[Serializable]
	public enum FilterSelectivity
	{
		LowPass,
		HighPass,
		BandPass,
		BandStop
	}

	[Serializable]
	public enum FilterApproximation
	{
		[Description("Butterworth")] Butterworth,
		[Description("Chebyshev")] Chebyshev,
		[Description("Elliptic")] Elliptic,
		[Description("InvChebyshev")] InvChebyshev
	}

	[Serializable]
	public enum FilterImplementation
	{
		[Description("IIR")] IIR,
		[Description("FIR")] FIR
	}

	[Serializable]
	public enum FilterWindow
	{
		[Description("Rectangular")] Rectangular,
		[Description("Bartlett")] Bartlett,
		[Description("Blackman")] Blackman,
		[Description("Hamming")] Hamming,
		[Description("Hanning")] Hanning,
		[Description("Kaiser")] Kaiser,
		[Description("BlackmanHarris")] BlackmanHarris,
		[Description("Flattop")] Flattop
	}

	/// <summary>
	/// Inspectra API: Represents the available configuration paths for preprocessing in Inspectra.
	/// </summary>
	[Serializable]
	public enum PreprocessConfigurationType
	{
		[Description("Simple")] Simple = 0,
		[Description("Advanced")] Advanced = 1,

		// Members named by the parts that use this enum; new values follow the stored ones.
		Public = 2,
		Standard = 3,
		UserDefined = 4,

	}

	/// <summary>
	/// Inspectra API: Represents the number of steps for preprocessing in Inspectra.
	/// </summary>
	[Serializable]
	public enum InspectraNumberOfSteps
	{
		[Description("None")] None = 0,
		/// <summary>
		/// The value equals the step count, so casting to int gives the number of steps directly.
		/// </summary>
		[Description("1Step")] OneStep = 1,
		[Description("2Steps")] TwoSteps = 2,
		[Description("3Steps")] ThreeSteps = 3,
		[Description("4Steps")] FourSteps = 4,
		[Description("5Steps")] FiveSteps = 5
	}

	/// <summary>
	/// Represents the different types of resampling operations.
	/// </summary>
	public enum InspectraResampling
	{
		/// <summary>
		/// Represents the "None" option in an enumeration.
		/// </summary>
		NoResampling = 0,

		/// <summary>
		/// Represents the "FanSubSampling" option in an enumeration.
		/// </summary>
		FanSubSampling = 1
	}

	/// <summary>
	/// Provides the output data of a preprocessing step for debugging.
	/// </summary>
	internal interface IDebugOutputRetriever
	{
		/// <summary>
		/// Output of the last preprocessing run, exposed only inside this assembly for inspection.
		/// </summary>
		double[] Output { get; }
	}

	/// <summary>
	/// Editor for the Inspectra preprocessing settings.
	/// </summary>
	public interface IInspectraPreprocessingEditor
	{
		object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value);
	}

	/// <summary>
	/// Contains all functions common to PQM and Analyzer.
	/// </summary>
	public interface IPreprocessing
	{
		/// <summary>
		/// Any preprocessors are selected that down sample the signal?
		/// </summary>
		bool AnyDownSampling { get; }

		/// <summary>
		/// Any preprocessors are selected that filter the signal?
		/// </summary>
		bool AnyFiltering { get; }

		/// <summary>
		/// Any preprocessors are selected that envelope the signal?
		/// </summary>
		bool AnyEnveloping { get; }

		/// <summary>
		/// Is this preprecessor specified?
		/// </summary>
		/// <param name="name">Name of the preprocessor.</param>
		bool IsUsingPreprocessor(string name);

		/// <summary>
		/// Gets a list with the used preprocessors.
		/// </summary>
		/// <param name="bPublicOnly"></param>
		List<string> GetUsedPreprocessors(bool bPublicOnly);

		/// <summary>
		/// This preprocessor is not used anymore.
		/// </summary>
		/// <param name="name">Name of the preprocessor.</param>
		void DoNotUsePreprocessor(string name);
	}

	/// <summary>
	/// Contains all functions common to PQM and Analyzer.
	/// </summary>
	public interface IPreprocessingContext
	{
		/// <summary>
		/// Gives users shared access to the manager and protection settings.
		/// </summary>
		PreprocessManager PreprocessManager { get; }
		IProtectionManager ProtectionManager { get; }
		/// <summary>
		/// Each entry is queried and told about preprocessors, through IPreprocessing, when
		/// preprocessors are used or dropped.
		/// </summary>
		List<IPreprocessing> PreprocessingUsers { get; }
	}

	public interface IRangeProvider
	{
		/// <summary>
		/// Time span of the current snapshot that range-dependent settings read.
		/// </summary>
		TimeRange SnapshotRange { get; }
	}

	public interface ISimpleValidationReporter
	{
		/// <summary>
		/// Collects messages instead of throwing, so several problems can be reported at once.
		/// </summary>
		void AddErrorMessage(string message);
	}
}
