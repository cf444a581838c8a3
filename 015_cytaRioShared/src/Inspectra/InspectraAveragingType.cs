using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public enum InspectraAveragingType
    {
        /// <summary>
        /// Members after None are numbered implicitly from 1, so inserting one in between shifts
        /// every stored value after it.
        /// </summary>
        [Description("InspectraNone")]
        None = 0,
        [Description("InspectraLinear")]
        Linear,
        [Description("InspectraExponential")]
        Exponential,
        [Description("InspectraPeakHold")]
        Peak,
        [Description("InspectraMinimumHold")]
        Minimum
    }
}
