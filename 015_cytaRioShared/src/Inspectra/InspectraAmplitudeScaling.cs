using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    using System;

    /// <summary>
    /// Stored values are the explicit numbers, so renumbering changes the meaning of saved
    /// profiles.
    /// </summary>
    [Serializable]
    public enum InspectraAmplitudeScaling
    {
        [Description("None")]
        None = 0,

        [Description("PeakToPeak")]
        PeakToPeak = 1,

        [Description("RMS")]
        RMS = 2,

        [Description("PercentageOfSignal")]
        PercentageOfSignal = 3,

        [Description("PercentageOfBandPeak")]
        PercentageOfBandPeak = 4
    }
}
