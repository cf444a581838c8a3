using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public enum InspectraOrderMode
    {
        /// <summary>
        /// Order analysis references a rotation speed or a travelled length.
        /// </summary>
        [Description("Speed")]
        Speed,

        [Description("Length")]
        Length,

        // Members named by the parts that use this enum; new values follow the stored ones.
        FFT = 2,
        FixedLength = 3,
        FixedSamples = 4,
        Order = 5,
        Position = 6,
        RPM = 7,
        Revolution = 8,
        Samples = 9,
        SpeedChannel = 10,
        Time = 11,

    }
}
