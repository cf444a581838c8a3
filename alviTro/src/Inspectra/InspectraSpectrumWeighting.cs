using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Spectrum weighting method
    /// </summary>
    [Serializable]
    public enum InspectraSpectrumWeighting
    {
        /// <summary>
        /// None is 0; the rest are numbered implicitly in declaration order.
        /// </summary>
        [Description("None")]
        None = 0,

        [Description("AWeighting")]
        AWeighting,

        [Description("BWeighting")]
        BWeighting,

        [Description("CWeighting")]
        CWeighting,

        [Description("DWeighting")]
        DWeighting,

        /// <summary>
        /// The body and hand-arm members weight for human exposure rather than for acoustics.
        /// </summary>
        [Description("BodyVerticalWeighting")]
        BodyVertical,

        [Description("BodyHorizontalWeighting")]
        BodyHorizontal,

        [Description("HandArmWeighting")]
        HandArm,

        // Members named by the parts that use this enum; new values follow the stored ones.
        NoSpectrumWeighting = None,
        Unweighted = None,

    }
}
