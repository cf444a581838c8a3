using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Average compares against the learned average spectrum; MinMax takes lower and upper limits
    /// from the learned minimum and maximum.
    /// </summary>
    [Serializable]
    /// <summary>
    /// Reference used for setting Limits based on teach output
    /// </summary>
    public enum InspectraTeachReferenceForLimits
    {
        [Description("AverageReferenceSpectrum")]
        Average,

        [Description("MinMaxReference_LowerUpper")]
        MinMax,

        // Members named by the parts that use this enum; new values follow the stored ones.
        Avg = 2,
        Default = 3,
        Go = 4,
        Max = 5,
        Peak = 6,
        RMS = 7,

    }
}
