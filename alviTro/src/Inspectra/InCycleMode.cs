using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    public enum InCycleMode
    {
        /// <summary>
        /// TimeSynchronousAveraging is 0 and the default.
        /// </summary>
        [Description("TSA")]
        TimeSynchronousAveraging = 0,

        [Description("Vector")]
        Vector,

        // Members named by the parts that use this enum; new values follow the stored ones.
        Cycle = 2,
        Timestamp = TimeSynchronousAveraging,
        TSA = TimeSynchronousAveraging,

        
    }
}
