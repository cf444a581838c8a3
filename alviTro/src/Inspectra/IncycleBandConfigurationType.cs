using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Type of band configuration
    /// </summary>
    public enum IncycleBandConfigurationType
    {
        /// <summary>
        /// None is 0, so no bands exist until a type is chosen.
        /// </summary>
        [Description("None")]
        None = 0,

        [Description("Equidistant")]
        Equidistant,

        /// <summary>
        /// Band widths grow logarithmically along the axis; Custom takes the user-defined bands.
        /// </summary>
        [Description("LogarithmicWidths")]
        LogarithmicWidths,

        [Description("Custom")]
        Custom,

        // Members named by the parts that use this enum; new values follow the stored ones.
        CustomStart = 4,
        DefaultBands = 5,
        Fixed = 6,
        MultipleMaster = 7,
        Off = None,
        OneBandOneSample = 8,
        SingleMaster = 9,
        Slave = 10,
        StaticSlaveTrigger = 11,

    }
}
