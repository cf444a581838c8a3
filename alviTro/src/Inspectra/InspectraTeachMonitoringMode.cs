/*
 * Lists the quantities a teach can monitor: nine described modes counted implicitly from
 * PeakOrMaximum 0 to Change 8, then names pinned from 9 to 16.
 */
using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public enum InspectraTeachMonitoringMode
    {
        [Description("Inspectra.Maximum")]
        PeakOrMaximum = 0,

        [Description("Inspectra.RMS")]
        RMS,

        [Description("IncycleMinimum")]
        Minimum,

        [Description("IncycleMinimumPosition")]
        MinimumPosition,

        [Description("IncycleMaximumPosition")]
        MaximumPosition,

        [Description("IncycleAverage")]
        Average,

        [Description("IncycleStandardDeviation")]
        StandardDeviation,

        [Description("IncycleMinMaxRange")]
        MinMaxRange,

        /// <summary>
        /// Change is 8, and the explicit values below start at 9, so none of them collides with a
        /// described mode.
        /// </summary>
        [Description("IncycleChange")]
        Change,

        // Members named by the parts that use this enum; new values follow the stored ones.
        Filter = 9,
        FilterReference = 10,
        FilterUnit2 = 11,
        MaxLimit = 12,
        MaxOfMinAndMaxLimits = 13,
        MinLimit = 14,
        /// <summary>
        /// Peak is an alias for PeakOrMaximum (0), so both compare equal and parse to the same
        /// value.
        /// </summary>
        Peak = PeakOrMaximum,
        Raw = 15,
        RmsDeviationFromBandReference = 16,

    }

}
