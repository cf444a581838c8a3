using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    public enum InSpectraONNXInputType
    {
        /// <summary>
        /// The model is fed either the FFT values or the band and characteristic values.
        /// </summary>
        [Description("FFTValues")]
        FFTValues = 0,

        [Description("BandAndCharacteristicValues")]
        BandValuesAndCharacteristicValues = 1,

        // Members named by the parts that use this enum; new values follow the stored ones.
        CustomSignalBased = 2,
        RawSignalBased = 3,

    }
}
