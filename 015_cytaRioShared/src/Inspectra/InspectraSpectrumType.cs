using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    //  Spectrum type selection.
    /// </summary>
    [Serializable]
    public enum InspectraSpectrumType
    {
        /// <summary>
        /// Displacement is 0; later members are numbered implicitly, so insert new ones only at the
        /// end to keep saved values meaning the same.
        /// </summary>
        [Description("Displacement")]
        Displacement = 0,
        
        [Description("Velocity")]
        Velocity,

        [Description("Acceleration")]
        Acceleration,

        /// <summary>
        /// From here on the types describe the operation applied to the signal instead of the
        /// target quantity.
        /// </summary>
        [Description("NoIntegration")]
        NoIntegration,

        [Description("SingleDifferentiation")]
        SingleDifferentiation,

        [Description("DoubleDifferentiation")]
        DoubleDifferentiation,

        [Description("SingleIntegration")]
        SingleIntegration,

        [Description("DoubleIntegration")]
        DoubleIntegration
    }
}
