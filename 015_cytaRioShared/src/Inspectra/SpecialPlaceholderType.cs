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
    Crest               // PQU new
}
