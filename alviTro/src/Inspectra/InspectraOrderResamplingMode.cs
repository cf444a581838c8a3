using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public enum InspectraOrderResamplingMode
    {
        /// <summary>
        /// None is the default value 0 and means no resampling.
        /// </summary>
        [Description("None")]
        None,

        [Description("Standard")]
        Standard,

        [Description("Dynamic")]
        Dynamic,

        // Members named by the parts that use this enum; new values follow the stored ones.
        No = None,
        Speed = 3,
        Time = 4,

    }
}
