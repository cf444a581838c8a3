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
    }

}
