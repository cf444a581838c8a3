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
        MinMax
    }
}
