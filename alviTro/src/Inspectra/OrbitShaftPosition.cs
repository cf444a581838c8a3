using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace cytaRio.Shared.Inspectra;

// existing values persist in config
[Serializable]
public enum OrbitShaftPosition
{
    /// <summary>
    /// Center is 0 and is the value an older config lacking this setting reads as.
    /// </summary>
    [Description("Center")]
    Center,
    [Description("Top")]
    Top,
    [Description("Bottom")]
    Bottom,

    // Members named by the parts that use this enum; new values follow the stored ones.
    KeyPhasorPosition = 3,

}
