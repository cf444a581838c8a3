using System.ComponentModel;

namespace cytaRio.Shared.Inspectra;

// existing values persist in config
public enum PlaceholderValueType
{
    /// <summary>
    /// The Any_ members follow the three plain types so that Numeric, Digital and Text keep their
    /// stored numbers 0 to 2.
    /// </summary>
    [Description("Numeric")]
    Numeric,
    [Description("Digital")]
    Digital,
    [Description("Text")]
    Text,
    /// <summary>
    /// The Description reads Double while the member reads Numeric; the Description is what the
    /// user sees.
    /// </summary>
    [Description("AnyDefaultValueDouble")]
    Any_DefaultValueNumeric,
    [Description("AnyDefaultValueDigital")]
    Any_DefaultValueDigital,
    [Description("AnyDefaultValueText")]
    Any_DefaultValueText,

    // Members named by the parts that use this enum; new values follow the stored ones.
    BIT = 6,
    BYT38 = 7,
    BYTE = 8,
    Boolean = Digital,
    DWORD = 9,
    Double = Numeric,
    FLOAT = 10,
    Integer = 11,
    Password = 12,
    SecuredString = 13,
    String = Text,
    WORD = 14,

}
