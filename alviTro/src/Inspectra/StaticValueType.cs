using System.ComponentModel;

namespace cytaRio.Shared.Inspectra;

// existing values persist in config
public enum StaticValueType
{
    /// <summary>
    /// Numbers must match stored configs, so members are appended only.
    /// </summary>
    [Description("Numeric")]
    Numeric,
    [Description("Digital")]
    Digital,
    [Description("Text")]
    Text,

    // Members named by the parts that use this enum; new values follow the stored ones.
    Boolean = Digital,
    Decimal = 3,
    Double = Numeric,

}
