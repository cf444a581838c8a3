using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using qualelia.Utility;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public enum AnalogDigital
    {
        [Description("Analog")]
        Analog = 0,

        [Description("Digital")]
        Digital = 1,
    };

    [Serializable]
    public enum BandEventStatus
    {
        /// <summary> None Band Result Valid and none of the thresholds is exceeded</summary>
        InActive = 0,

        /// <summary> One of the Limits is exceeded, negative flank</summary>
        ActiveLow = 1,

        /// <summary> One of the Limits is exceeded, positive flank</summary>
        ActiveHigh = 2,

        // Names the parts use for these states.
        ACTIVE = ActiveHigh,
        BreachedLimit = ActiveHigh,
        DETECTED = ActiveLow,
        NOTACTIVE = InActive,
        Nothing = InActive,
        Passive = InActive,
        WithinLimits = InActive,

    };

    [Serializable]
    public enum BandEventType
    {
        /// <summary> ALARM</summary>
        [Description("Inspectra.Alarm")]
        ALARM = 0,

        /// <summary> ALERT</summary>
        [Description("Inspectra.Alert")]
        ALERT = 1,

        /// <summary> LOW</summary>
        [Description("Inspectra.Low")]
        LOW = 2,

        /// <summary> UPPER</summary>
        [Description("Inspectra.Upp")]
        UPP = 3,

        // Members named by the parts that use this enum; new values follow the stored ones.
        Alarm = ALARM,
        Alert = ALERT,
        AlertWarningLower = 4,
        Lower = LOW,
        Max = 5,
        Min = 6,
        RAW_HighEvent = 7,
        RAW_HighOccurence = 8,
        RAW_LowEvent = 9,
        RAW_LowOccurence = 10,
        RMSDevMax = 11,
        RMSDevMin = 12,
        Upper = UPP,

    };

    [Serializable]
    public enum BandEventTypeForView
    {
        /// <summary> only show ALARM</summary>
        ALARM = 0,

        /// <summary> only show ALERT</summary>
        ALERT = 1,
    };

    [Serializable]
    [System.Reflection.Obfuscation]
    public enum ConfigureFromOutsideEnum
    {
        [Description("ConfigureFromOutside")]
        ConfigureFromOutside = 0,

        // Members named by the parts that use this enum; new values follow the stored ones.
        COFO = 1,

    };

    [System.Reflection.Obfuscation]
    public interface IBandWithFunction
    {
        InspectraAnalogSignalFunction Function { get; }
    }

    public interface IResultWithFunctionValues
    {
        double GetValue(InspectraAnalogSignalFunction f);
    }

    [Serializable]
    [System.Reflection.Obfuscation]
    public enum CalculationsEnabled
    {
        /// <summary>
        /// ALWAYS calculates unconditionally; SIGNAL makes the calculation depend on a signal.
        /// </summary>
        ALWAYS = 0,

        SIGNAL = 1,
    };

    public interface IResultEnableCalculations
    {
        /// <summary> Indicates that data has been merged from multiple signals (ABring calculation)</summary>
        bool IsABringDownResult { get; set; }

        /// <summary> Indicates that no result was calculated and no 'old' results should be kept. This is for the result
        /// archive</summary>
        bool NoResultAndNotHoldingValues { get; set; }

        /// <summary> Indicates that the calculation was disabled and 'old' results should be held until the calculation is
        /// enabled again</summary>
        bool CalculationsDisabled { get; set; }
    }

    public interface IOrderVibrationIterator
    {
        /// <summary>
        /// x is a sample index within RangeBegin to RangeEnd at the given Timebase.
        /// </summary>
        double GetValue(long x);

        int Timebase { get; }

        long RangeBegin { get; }

        long RangeEnd { get; }
    }

    public interface IOrderSpeedIterator
    {
        double GetAnalogOrderValue(long x);

        bool GetDigitalOrderValue(long x);

        /// <summary>
        /// The Next methods advance an internal position, unlike the indexed getters.
        /// </summary>
        double NextAnalogValue();

        bool NextDigitalValue();

        int Timebase { get; }

        long RangeBegin { get; }

        long RangeEnd { get; }
    }

    public interface IBandMetadata
    {
        string GetNameOfBand(int bandNumber);

        bool TeachBands { get; }

        /// <summary>
        /// gets (or sets) a list with meta data
        /// </summary>
        List<BandMetadata> BandMetadata { get; set; }
    }

    public interface INameAndNumber
    {
        string Name { get; }
        int Number { get; }
        bool IsUsed { get; }
        /// <summary>
        /// Numbers identify bands or markers within a profile.
        /// </summary>
        ExpressionInfo GetExpressionInfo(SpecialPlaceholderType placeholderType);
    }

    /// <summary>
    /// Represents all objects that can return envelopes.
    /// </summary>
    public interface IBandWithPosition
    {
        /// <summary>
        /// Position of this band (left, right, center)
        /// </summary>
        BandPosition Position { get; }
    }

    [Serializable]
    public enum BandPosition
    {
        Left = 0,

        Right = 1,

        Center = 2,
    }

    public interface IResultWithInput
    {
        /// <summary>
        /// Gets the input data from all files.
        /// </summary>
        CInputWithTimeParameters[] InputData { get; }

        /// <summary>
        /// Gets information about the last input sample
        /// </summary>
        CInputWithTimeParameters LastInputData { get; }

        /// <summary>
        /// Gets information about the first input sample.
        /// </summary>
        CInputWithTimeParameters FirstInputData { get; }
    }

    public interface IAvailableResults
    {
        /// <summary>
        /// Each getter takes a band or marker number, which is resolved against idValues.
        /// </summary>
        double GetBandCenter(RetrievedIdsAndValues idValues, int bandNr);

        double GetBandDelta(RetrievedIdsAndValues idValues, int bandNr);

        double GetBandPeak(RetrievedIdsAndValues idValues, int bandNr);

        double GetBandRMS(RetrievedIdsAndValues idValues, int bandNr);

        double GetBandPeakFrequency(RetrievedIdsAndValues idValues, int bandNr);

        double GetBandPeakPhase(RetrievedIdsAndValues idValues, int bandNr);

        double GetBandCrest(RetrievedIdsAndValues idValues, int bandNr);

        double GetMarkerCenter(RetrievedIdsAndValues idValues, int markerNr);

        double GetSpeed();
    }

    public interface ICombinationCalculator
    {
        void CalculateCombinationResults(List<CombinationResult> combinationResults, IAvailableResults ar, RetrievedIdsAndValues idValues);
    }

    public enum EnvelopeSource
    {
        Spectrum = 0,

        Cycle = 1
    }

    public enum EnvelopeType
    {
        // Minimum line
        Lower = 0,

        // Average line or time
        Average = 1,

        // Maximum line
        Upper = 2
    }

    public interface IResultWithArray
    {
        double[] ResultArray { get; set; }
    }

    public interface IResultWithFeatures
    {
        FeatureResults FeatureResults { get; set; }
    }

    public interface IFFTViewBackwards
    {
        List<SpectrumProfileAndInputs> GetProfileAndInputs(out SpectrumProfileAndInputs mainProfileAndInputs);
        void UpdateProfileAndInputs(List<SpectrumProfileAndInputs> profileAndInputs);
    }

    public interface IResultWithHelpSignals
    {
        MonitoredSignalData[] HelpSignalData { get; }
    }

    public interface IAIProfile
    {
        AIModelWithMetadata ModelWithMetadata { get; }

        int NumberOfAvailableInputs { get; }

        int NumberOfRequiredInputs { get; }

        /// <summary>
        /// Gets the name of an input (0-based index).
        /// If the input is not available, null will be returned.
        /// </summary>
        string GetInputName(int index);
    }

    public interface IAIMetadataReader
    {
        /// <summary>
        /// Parse failures are reported through error instead of an exception.
        /// </summary>
        AIMetadata ReadMetadata(byte[] bytes, out string error);
    }

    public interface IEventModeGetter
    {
        InspectraEventMode EventMode { get; }

        bool IsReadOnly { get; }
    }

    public interface IEventResultGetter
    {
        EventResult GetEventResult(int eventNumber);
    }

    public static class Averaging
    {
        /// <summary>
        /// The fixed window for signal averaging, in samples.
        /// </summary>
        public const int NrSamplesForSignalAveraging = 10;
    }

    /// <summary>
    /// Stores the type of the value that has been set into the expression placeholder.
    /// Used for forwarding and modifing the value
    /// </summary>
    public enum DynamicConstantType
    {
        SignalPlaceholder = 0,
        Center = 1,
        Delta = 2,
        BandResultPeak = 3,
        BandResultRMS = 4,
        BandResultPeakFrequency = 5,
        BandResultPeakPhase = 6,
        BandResultCrest = 7,
        SpeedPlaceholder = 8,
    }
}
