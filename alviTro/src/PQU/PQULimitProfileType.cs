using System.ComponentModel;

namespace cytaRio.Shared.PQU;

// existing values persist in config
public enum PQULimitProfileType
{
    /// <summary>
    /// Descriptions read PQURelative and PQUAbsolute, the same texts used by the harmonic type
    /// enum.
    /// </summary>
    [Description("PQURelative")]
    RelativeHarmonic,
    [Description("PQUAbsolute")]
    AbsoluteHarmonic
}
