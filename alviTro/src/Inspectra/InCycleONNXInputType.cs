using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    public enum InCycleONNXInputType
    {
        /// <summary>
        /// The model is fed either the raw sampled values or the band values.
        /// </summary>
        [Description("SampledValues")]
        SampledValues = 0,

        [Description("BandValues")]
        BandValues = 1,

        // Members named by the parts that use this enum; new values follow the stored ones.
        Bitmap = 2,
        ShapeAreaResults = 3,

    }
}
