using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    public enum InCycleSamplingMethod
    {
        /// <summary>
        /// Values are fixed explicitly, so they can be persisted.
        /// </summary>
        [Description("SampleOnce")]
        SampleOnce = 0,

        [Description("Average")]
        Average = 1,

        [Description("PeakHold")]
        PeakHold = 2,

        [Description("MinimumHold")]
        MinimumHold = 3,

        // Members named by the parts that use this enum; new values follow the stored ones.
        Fastest = 4,

    }

}
