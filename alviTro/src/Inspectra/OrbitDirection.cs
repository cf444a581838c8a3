using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace cytaRio.Shared.Inspectra;


// existing values will persist in config
[Serializable]
public enum OrbitDirection
{

    /// <summary>
    /// Clockwise is 0, which is the value a config without this setting reads back as.
    /// </summary>
    [Description("Clockwise")]
    Clockwise,
    [Description("CounterClockwise")]
    CounterClockwise
}
