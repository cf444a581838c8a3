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
        PowerCepstrum = 3
    }
}
