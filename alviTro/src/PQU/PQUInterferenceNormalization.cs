/*
 * Lists three normalization modes, numbered 0 (RelativeFundamental, the default value) to 2
 * (Absolute) by declaration order.
 */
using System;
using System.ComponentModel;

namespace cytaRio.Shared.PQU;

// existing values persist in config
[Serializable]
public enum PQUInterferenceNormalization
{
    [Description("PQUNormalizationRelativeFundamental")]
    RelativeFundamental,
    [Description("PQUNormalizationRelativeRMS")]
    RelativeRMS,
    [Description("PQUNormalizationAbsolute")]
    Absolute
}
