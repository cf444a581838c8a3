using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    public enum InspectraFrequencyUnit
    {
        [Description("Hz")]
        Hz = 0,
        [Description("Order")]
        Order,
        /// <summary>
        /// CPM is counts per minute, so 1 Hz equals 60 CPM.
        /// </summary>
        [Description("CountsPerMinute")]
        CPM, 
        [Description("SecondAbbreviation")]
        Seconds,
        /// <summary>
        /// Empty means no unit is shown.
        /// </summary>
        [Description("None")]
        Empty,

        // Members named by the parts that use this enum; new values follow the stored ones.
        Quefrency = 5,
        Samples = 6,

    }
}
