using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public enum InspectraTriggerMode
    {
        /// <summary>
        /// SingleTrigger is 0; append new modes at the end to keep stored numbers unchanged.
        /// </summary>
        [Description("SingleTrigger")]
        SingleTrigger = 0,
        [Description("StartAndStopTrigger")]
        StartAndStopTrigger,
        [Description("Periodic")]
        Periodic,
        /// <summary>
        /// Triggers after a travelled length instead of a time period.
        /// </summary>
        [Description("LengthTrigger")]
        LengthTrigger,

        // Members named by the parts that use this enum; new values follow the stored ones.
        Dependent = 4,
        Double = 5,
        None = 6,
        Variable = 7,

    }
}
