using System;
using System.ComponentModel;

namespace cytaRio.Shared.PQU;

// existing values persist in config
[Serializable]
public enum PQUHarmonicType
{
    /// <summary>
    /// Relative is 0; the order must match stored values.
    /// </summary>
    [Description("PQURelative")]
    Relative,
    [Description("PQUAbsolute")]
    Absolute
}
