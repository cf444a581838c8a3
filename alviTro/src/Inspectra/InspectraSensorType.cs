using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public enum InspectraSensorType
    {
        /// <summary>
        /// NotSpecified is the default 0 for profiles that set no sensor type.
        /// </summary>
        [Description("NotSpecified")]
        NotSpecified = 0,

        [Description("Displacement")]
        Displacement = 1,

        [Description("Velocity")]
        Velocity = 2,

        /// <summary>
        /// Explicit values let stored sensor types stay readable after reordering.
        /// </summary>
        [Description("Acceleration")]
        Acceleration = 3,

        [Description("Other")]
        Other = 4,

        // Members named by the parts that use this enum; new values follow the stored ones.
        BalancedMicrophone = 5,
        KulITeST = 6,
        Off = NotSpecified,

    }
}
