/*
 * Numbers the configuration properties in separate ranges: None is 0, spectrum-profile properties
 * count up implicitly from 100 to 122, analog-signal-profile properties from 1000 to 1003, and
 * later names continue at 1004 through 1009.
 */
using System;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Enumeration of configuration properties.
    /// </summary>
    [Serializable]
    public enum InspectraConfigProperty
    {
        None = 0,
        
        #region Spectrum Profile properties

        /// <summary>
        /// Each member after this one takes the next integer, so inserting a line here would shift
        /// every later value in the region, e.g. FrequencyUnitInCPM from 122 to 123.
        /// </summary>
        SensorType = 100,
        SensorUnit,
        SpectrumType,
        MultiplicationFactor,
        SpeedType,
        SpectrumUnit,
        SpeedSignalUnit,
        OrderEnable,
        OrderMode,
        OrderResolution,        
        OrderSamplesPerRevolution,
        OrderPulsesPerRevolution,        
        NrSamples,
        NrLines,
        Overlap,
        SuppressDC,
        RemoveLinearTrend,
        WindowType,
        Normalized,
        SpectrumMethod,        
        AveragingType,
        NumberOfAverages,
        FrequencyUnitInCPM,

        #endregion

        #region Analog Signal Profile properties

        PreprocessingProfile = 1000,
        DeltaFrequency,
        MaxFrequency,
        UpdateRate,

        #endregion

        // Members named by the parts that use this enum; new values follow the stored ones.
        AcquisitionRateIntervalFactor = 1004,
        FrequencyResolution = 1005,
        General = 1006,
        MaxFrequencyAxis = 1007,
        /// <summary>
        /// These three aliases reuse the values of NrLines (113), NrSamples (112) and Overlap
        /// (114).
        /// </summary>
        NumberOfLines = NrLines,
        NumberOfSamples = NrSamples,
        OverlapPercentage = Overlap,
        Unknown = 1008,
        VisualUpdateRate = 1009,

    }
    
}
