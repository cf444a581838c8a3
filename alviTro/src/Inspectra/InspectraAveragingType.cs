/*
 * Names the averaging types: five described modes numbered 0–4, then extra names pinned from 5 to
 * 16.
 */
using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public enum InspectraAveragingType
    {
        [Description("InspectraNone")]
        None = 0,
        [Description("InspectraLinear")]
        Linear,
        [Description("InspectraExponential")]
        Exponential,
        [Description("InspectraPeakHold")]
        Peak,
        [Description("InspectraMinimumHold")]
        Minimum,

        // Members named by the parts that use this enum; new values follow the stored ones.
        ArithmicAverage = 5,
        Average = 6,
        Averaging = 7,
        Custom = 8,
        Fixed = 9,
        Mean = 10,
        Median = 11,
        /// <summary>
        /// NoAveraging and Off share value 0 with None, so they compare equal, and Enum.ToString on
        /// 0 may return any of the three names.
        /// </summary>
        NoAveraging = None,
        NoCorrection = 12,
        Off = None,
        OrderExponential = 13,
        TimeBase = 14,
        TimeExponential = 15,
        Trimmed = 16,

    }
}
