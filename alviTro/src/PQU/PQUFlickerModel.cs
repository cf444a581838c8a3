using System;
using System.ComponentModel;

namespace cytaRio.Shared.PQU;

// existing values persist in config
[Serializable]
public enum PQUFlickerModel
{
    /// <summary>
    /// The Description texts begin with three percent signs as written; changing them changes the
    /// lookup text.
    /// </summary>
    [Description("%%%120V")]
    Flicker120,
    [Description("%%%230V")]
    Flicker230
}
