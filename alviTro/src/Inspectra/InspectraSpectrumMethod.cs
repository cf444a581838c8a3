using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Spectrum processing method.
    /// </summary>
    [Serializable]
    public enum InspectraSpectrumMethod
    {
        [Description("InspectraMagnitude")]
        Magnitude = 0,

        [Description("InspectraPower")]
        Power = 1,

        [Description("InspectraCepstrum")]
        Cepstrum = 2,

        [Description("InspectraPowerCepstrum")]
        PowerCepstrum = 3,

        // Members named by the parts that use this enum; new values follow the stored ones.
        AmplitudeSpectrum = 4,
        CrossPowerSpectrumDensity = 5,
        EnergySpectrum = 6,
        FFT_Based = 7,
        MaximumValue = 8,
        MinimumValue = 9,
        PowerSpectrumWithEstimator = 10,
        Spectrum = 11,
        SpectrumWithEstimator = 12,
        ZeroCrossing = 13,

    }
}
