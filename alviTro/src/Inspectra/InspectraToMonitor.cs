using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public enum InspectraToMonitor
    {
        /// <summary>
        /// Peak is 0 and the default; the rest are numbered implicitly.
        /// </summary>
        [Description("Inspectra.Peak")]
        Peak = 0,

        [Description("Inspectra.RMS")]
        RMS,

        [Description("Inspectra.Other")]
        Other,

        [Description("Inspectra.Combination")]
        Combination,

        /// <summary>
        /// Added at the end, so earlier stored values keep their meaning.
        /// </summary>
        [Description("Inspectra.PercentualDifference")]
        PercentualDifference,

        // Members named by the parts that use this enum; new values follow the stored ones.
        Level = 5,
        Max = 6,

    }
}
