using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace cytaRio.Shared.Inspectra;

[Serializable]
public enum InspectraWindow
{
    // Don't use TypeConverter here because the text is always in English
    // if we use TypeConverter the language of XML export would depend
    // on the current UI language
    // So the TypeConverter is only used to display the value to the user
    // Language is determined currently by Thread.CurrentThread.CurrentUICulture;

    [Description("Hamming")]
    Hamming,
    /// <summary>
    /// The Description text is written to export, so it must stay in English regardless of UI
    /// culture.
    /// </summary>
    [Description("Bartlett")]
    Bartlett,
    [Description("Blackman")]
    Blackman,
    [Description("BlackmanHarris")]
    BlackmanHarris,
    [Description("Hanning")]
    Hanning,
    /// <summary>
    /// The member is Rectangle but its exported text is Rectangular; changing either one alters a
    /// different persisted or exported form.
    /// </summary>
    [Description("Rectangular")]
    Rectangle,
    [Description("Flattop")]
    Flattop,

    // Members named by the parts that use this enum; new values follow the stored ones.
    Cosine = 7,
    Flat = Flattop,
    Gauss = 8,
    Kayser = 9,

}
