/*
 * Selects the spectrum type: the eight described members count implicitly from Displacement 0 to
 * DoubleIntegration 7, and the appended names are pinned from 8 to 20.
 */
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
        /// An unset value of this type is 0, which reads as Displacement.
        /// </summary>
        [Description("Displacement")]
        Displacement = 0,
        
        [Description("Velocity")]
        Velocity,

        [Description("Acceleration")]
        Acceleration,

        [Description("NoIntegration")]
        NoIntegration,

        [Description("SingleDifferentiation")]
        SingleDifferentiation,

        [Description("DoubleDifferentiation")]
        DoubleDifferentiation,

        [Description("SingleIntegration")]
        SingleIntegration,

        [Description("DoubleIntegration")]
        DoubleIntegration,

        // Members named by the parts that use this enum; new values follow the stored ones.
        AbsoluteSpectrum = 8,
        /// <summary>
        /// Acceleration2 (9), Displacement2 (11) and Velocity2 (20) are separate values, not
        /// aliases of Acceleration (2), Displacement (0) or Velocity (1).
        /// </summary>
        Acceleration2 = 9,
        Custom = 10,
        Displacement2 = 11,
        Off = 12,
        PowerSpectralDensity = 13,
        RMS = 14,
        RMSValueSpectrum = 15,
        RoughnessGradient = 16,
        RoughnessSection = 17,
        RoughnessSpectrum = 18,
        Spectrum = 19,
        Velocity2 = 20,

    }
}
