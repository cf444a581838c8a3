using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public enum InspectraEvaluationAveragingType
    {
        /// <summary>
        /// Average combines all values in the window, while the two others keep a single value
        /// taken at the end or the start.
        /// </summary>
        [Description("Average")]
        Average = 0,
        [Description("SampledOnceAtEnd")]
        SampledOnceAtEnd = 1,
        [Description("SampledOnceAtStart")]
        SampledOnceAtStart = 2,

        // Members named by the parts that use this enum; new values follow the stored ones.
        AveragedEverySample = 3,
        ConfigurationAverage = 4,
        LogAverage = 5,
        None = 6,
        Rms = 7,

    }

}
