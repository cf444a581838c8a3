using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Spectrum input selection between time, speed, length.
    /// </summary>
    [Serializable]
    public enum InspectraInputMode
    {
        /// <summary>
        /// Time is the first member and therefore the default value 0 when nothing is set.
        /// </summary>
        [Description("InputTime")]
        Time,

        [Description("InputSpeed")]
        Speed,

        [Description("InputLength")]
        Length,

        // Members named by the parts that use this enum; new values follow the stored ones.
        Block = 3,
        None = 4,
        OrderTracking = 5,
        TimeSignal = 6,

    }
}
