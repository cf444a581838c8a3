using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace cytaRio.Shared.Inspectra;

// existing values persist in config
[Serializable]
[Obfuscation(Exclude = true)]
public enum OrbitOffsetType
{
    [Description("Manual")]
    Manual,
    [Description("CenterAutomatically")]
    CenterAutomatically,

    // Members named by the parts that use this enum; new values follow the stored ones.
    Centered = 2,

}
