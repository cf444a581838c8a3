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
        Vector
        
    }
}
