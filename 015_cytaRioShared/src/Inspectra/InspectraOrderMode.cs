using System;
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    [Serializable]
    public enum InspectraOrderMode
    {
        /// <summary>
        /// Order analysis references a rotation speed or a travelled length.
        /// </summary>
        [Description("Speed")]
        Speed,

        [Description("Length")]
        Length
    }
}
