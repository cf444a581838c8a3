using System;

namespace cytaRio.Shared.Inspectra;

// existing values persist in config
[Serializable]
public enum SpecialPlaceholderType
{
    /// <summary>
    /// New members are only appended; the PQU members come after PeakFrequency so the older values
    /// keep their numbers.
    /// </summary>
    Center,
    Delta,
    Peak,
    RMS,
    PeakFrequency,
    AnalogSignal,       // PQU new
    DigitalSignal,      // PQU new
    PeakPhase,          // PQU new
    Crest,              // PQU new

    // Members named by the parts that use this enum; new values follow the stored ones.
    BandCenterFreqCount = 9,
    BandCenterFreqLast = 10,
    BandExprPlaceholder = 11,
    BandLastExprPlaceholder = 12,
    BandMedianExprPlaceholder = 13,
    BandMedianMinusExprPlaceholder = 14,
    BandMedianPlusExprPlaceholder = 15,
    CenterFreq = Center,
    Value = 16,
    // The names cytaRio.QuadaRo's expression editor gives the same kinds (in the same order).
    Artile = Center,
    Avg = Delta,
    Result = Peak,
    ResultPress = RMS,
    ResultMPress = PeakFrequency,
    Min = PeakPhase,
    Max = Crest,
    AnalogComputation = AnalogSignal,
    DigitalComputation = DigitalSignal,

}
