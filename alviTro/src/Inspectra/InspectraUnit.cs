/*
 * Lists every measurement unit as one enum whose numbers come from declaration order. The first
 * 134 members take 0 to 133 implicitly, in groups: plain units, micrometer, pascal, meter, then
 * the same units with Log in the name. From Angular on, members carry explicit numbers up to 176,
 * plus some aliases. Each implicit member has a Description attribute with a fixed English text
 * kept apart from its name; the explicit run has none. Several names share one value, so parsing a
 * name and formatting its value back need not return the same name.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace cytaRio.Shared.Inspectra;

// existing values will persist in config
[Serializable]
public enum InspectraUnit
{
    // Don't use TypeConverter here because the text is always in English
    // if we use TypeConverter the language of XML export would depend
    // on the current UI language
    // So the TypeConverter is only used to display the value to the user
    // Language is determined currently by Thread.CurrentThread.CurrentUICulture;

    [Description("Mils")]
    mils,
    /// <summary>
    /// mils above is 0 and mm is 1. Each member down to meterSec2Squared counts on by one, so a
    /// member's position is its number.
    /// </summary>
    [Description("Mm")]
    mm,
    [Description("MmDIVsec2")]
    mmPerSec2,
    [Description("MmDIVsec")]
    mmPerSec,
    [Description("InDIVsec")]
    inPerSec,
    [Description("G")]
    g,
    [Description("MilsSquared")]
    milsSquared,
    [Description("InDIVsecSquared")]
    inPerSecSquared,
    [Description("GSquared")]
    gSquared,
    [Description("MmSquared")]
    mmSquared,
    [Description("MmDIVsecSquared")]
    mmPerSecSquared,
    [Description("MmDIVsec2Squared")]
    mmPerSec2Squared,
    /// <summary>
    /// UnitOfInputSignal is 12 and its nine variants are 13 to 21. Their Log forms repeat the same
    /// order at 82 to 91.
    /// </summary>
    [Description("UnitOfInputSignal")]
    UnitOfInputSignal,
    [Description("UnitOfInputSignalsec")]
    UnitOfInputSignalSec,
    [Description("UnitOfInputSignalsec2")]
    UnitOfInputSignalSec2,
    [Description("UnitOfInputSignalDIVsec")]
    UnitOfInputSignalPerSec,
    [Description("UnitOfInputSignalDIVsec2")]
    UnitOfInputSignalPerSec2,
    [Description("UnitOfInputSignalsecSquared")]
    UnitOfInputSignalSecSquared,
    [Description("UnitOfInputSignalsec2Squared")]
    UnitOfInputSignalSec2Squared,
    [Description("UnitOfInputSignalDIVsecSquared")]
    UnitOfInputSignalPerSecSquared,
    [Description("UnitOfInputSignalDIVsec2Squared")]
    UnitOfInputSignalPerSec2Squared,
    [Description("UnitOfInputSignalSquared")]
    UnitOfInputSignalSquared,
    /// <summary>
    /// inch is 22. The explicit Inch near the end is 149, a different value that differs only in
    /// letter case, so names must be matched case-sensitively to keep the two apart.
    /// </summary>
    [Description("Inch")]
    inch,
    [Description("InchDIVsec2")]
    inchPerSec2,
    [Description("MilsDIVsec")]
    milsPerSec,
    [Description("MilsDIVsec2")]
    milsPerSec2,
    [Description("Inchsec")]
    inchSec,
    [Description("Inchsec2")]
    inchSec2,
    [Description("Milssec")]
    milsSec,
    [Description("Milssec2")]
    milsSec2,
    [Description("Mmsec")]
    mmSec,
    [Description("Mmsec2")]
    mmSec2,
    [Description("InchSquared")]
    inchSquared,
    [Description("InchDIVsec2Squared")]
    inchPerSec2Squared,
    [Description("MilsDIVsecSquared")]
    milsPerSecSquared,
    [Description("MilsDIVsec2Squared")]
    milsPerSec2Squared,
    [Description("InchsecSquared")]
    inchSecSquared,
    [Description("Inchsec2Squared")]
    inchSec2Squared,
    [Description("MilssecSquared")]
    milsSecSquared,
    [Description("Milssec2Squared")]
    milsSec2Squared,
    [Description("MmsecSquared")]
    mmSecSquared,
    [Description("Mmsec2Squared")]
    mmSec2Squared,
    /// <summary>
    /// mPerSec is 42 and m is 43. Descriptions spell Per as DIV, as in MDIVSec for mPerSec.
    /// </summary>
    [Description("MDIVSec")]
    mPerSec,
    [Description("M")]
    m,
    [Description("Custom")]
    Custom,
    /// <summary>
    /// hz is 45, and rpm below is 46. The aliases Hertz, Hz and RPM at the end reuse these two
    /// numbers instead of adding new ones.
    /// </summary>
    [Description("Hz")]
    hz,
    [Description("RPM")]
    rpm,
    [Description("UnitOfOrderSignal")]
    UnitOfOrderSignal,
    [Description("UnitOfLengthSignal")]
    UnitOfLengthSignal,    
    /// <summary>
    /// Unitless is 49 and ends the first plain group. Custom through Unitless (44 to 49) have no
    /// Log counterpart further down.
    /// </summary>
    [Description("Unitless")]
    Unitless,

    /// <summary>
    /// The micrometer group holds 50 to 59. The meter group at 62 to 69 lacks a plain and a PerSec
    /// member, because m (43) and mPerSec (42) already cover those.
    /// </summary>
    [Description("MicroMeter")]
    micrometer,
    [Description("MicroMeterDIVSec")]
    micrometerPerSec,
    [Description("MicroMeterDIVSec2")]
    micrometerPerSec2,
    [Description("MicroMeterSec")]
    micrometerSec,
    [Description("MicroMeterSec2")]
    micrometerSec2,
    [Description("MicroMeterSquared")]
    micrometerSquared,
    [Description("MicroMeterDIVSecSquared")]
    micrometerPerSecSquared,
    [Description("MicroMeterDIVSec2Squared")]
    micrometerPerSec2Squared,
    [Description("MicroMeterSecSquared")]
    micrometerSecSquared,
    [Description("MicroMeterSec2Squared")]
    micrometerSec2Squared,

    /// <summary>
    /// pa is 60 and paSquared is 61. Their Log forms are 124 and 125.
    /// </summary>
    [Description("Pa")]
    pa,
    [Description("PaSquared")]
    paSquared,

    [Description("MeterDIVSec2")]
    meterPerSec2,
    [Description("MeterSec")]
    meterSec,
    [Description("MeterSec2")]
    meterSec2,
    [Description("MeterSquared")]
    meterSquared,
    [Description("MeterDIVSecSquared")]
    meterPerSecSquared,
    [Description("MeterDIVSec2Squared")]
    meterPerSec2Squared,
    [Description("MeterSecSquared")]
    meterSecSquared,
    [Description("MeterSec2Squared")]
    meterSec2Squared,

    /// <summary>
    /// The Log members repeat the groups above in the same order, with Log placed before Squared in
    /// each name. For members 0 to 43 the Log form is 70 higher, for example mils 0 → milsLog 70
    /// and m 43 → mLog 113. Members 44 to 49 are skipped, so from micrometer on the gap is 64, for
    /// example micrometer 50 → micrometerLog 114.
    /// </summary>
    [Description("MilsLog")]
    milsLog,
    [Description("MmLog")]
    mmLog,
    [Description("MmDIVsec2Log")]
    mmPerSec2Log,
    [Description("MmDIVsecLog")]
    mmPerSecLog,
    [Description("InDIVsecLog")]
    inPerSecLog,
    [Description("GLog")]
    gLog,
    [Description("MilsLogSquared")]
    milsLogSquared,
    [Description("InDIVsecLogSquared")]
    inPerSecLogSquared,
    [Description("GLogSquared")]
    gLogSquared,
    [Description("MmLogSquared")]
    mmLogSquared,
    [Description("MmDIVsecLogSquared")]
    mmPerSecLogSquared,
    [Description("MmDIVsec2LogSquared")]
    mmPerSec2LogSquared,
    [Description("UnitOfInputSignalLog")]
    UnitOfInputSignalLog,
    [Description("UnitOfInputSignalsecLog")]
    UnitOfInputSignalSecLog,
    [Description("UnitOfInputSignalsec2Log")]
    UnitOfInputSignalSec2Log,
    [Description("UnitOfInputSignalDIVsecLog")]
    UnitOfInputSignalPerSecLog,
    [Description("UnitOfInputSignalDIVsec2Log")]
    UnitOfInputSignalPerSec2Log,
    [Description("UnitOfInputSignalsecLogSquared")]
    UnitOfInputSignalSecLogSquared,
    [Description("UnitOfInputSignalsec2LogSquared")]
    UnitOfInputSignalSec2LogSquared,
    [Description("UnitOfInputSignalDIVsecLogSquared")]
    UnitOfInputSignalPerSecLogSquared,
    [Description("UnitOfInputSignalDIVsec2LogSquared")]
    UnitOfInputSignalPerSec2LogSquared,
    [Description("UnitOfInputSignalLogSquared")]
    UnitOfInputSignalLogSquared,
    [Description("InchLog")]
    inchLog,
    [Description("InchDIVsec2Log")]
    inchPerSec2Log,
    [Description("MilsDIVsecLog")]
    milsPerSecLog,
    [Description("MilsDIVsec2Log")]
    milsPerSec2Log,
    [Description("InchsecLog")]
    inchSecLog,
    [Description("Inchsec2Log")]
    inchSec2Log,
    [Description("MilssecLog")]
    milsSecLog,
    [Description("Milssec2Log")]
    milsSec2Log,
    [Description("MmsecLog")]
    mmSecLog,
    [Description("Mmsec2Log")]
    mmSec2Log,
    [Description("InchLogSquared")]
    inchLogSquared,
    [Description("InchDIVsec2LogSquared")]
    inchPerSec2LogSquared,
    [Description("MilsDIVsecLogSquared")]
    milsPerSecLogSquared,
    [Description("MilsDIVsec2LogSquared")]
    milsPerSec2LogSquared,
    [Description("InchsecLogSquared")]
    inchSecLogSquared,
    [Description("Inchsec2LogSquared")]
    inchSec2LogSquared,
    [Description("MilssecLogSquared")]
    milsSecLogSquared,
    [Description("Milssec2LogSquared")]
    milsSec2LogSquared,
    [Description("MmsecLogSquared")]
    mmSecLogSquared,
    [Description("Mmsec2LogSquared")]
    mmSec2LogSquared,
    [Description("MDIVSecLog")]
    mPerSecLog,
    [Description("MLog")]
    mLog,

    [Description("MicroMeterLog")]
    micrometerLog,
    [Description("MicroMeterDIVSecLog")]
    micrometerPerSecLog,
    [Description("MicroMeterDIVSec2Log")]
    micrometerPerSec2Log,
    [Description("MicroMeterSecLog")]
    micrometerSecLog,
    [Description("MicroMeterSec2Log")]
    micrometerSec2Log,
    [Description("MicroMeterLogSquared")]
    micrometerLogSquared,
    [Description("MicroMeterDIVSecLogSquared")]
    micrometerPerSecLogSquared,
    [Description("MicroMeterDIVSec2LogSquared")]
    micrometerPerSec2LogSquared,
    [Description("MicroMeterSecLogSquared")]
    micrometerSecLogSquared,
    [Description("MicroMeterSec2LogSquared")]
    micrometerSec2LogSquared,

    [Description("PaLog")]
    paLog,
    [Description("PaLogSquared")]
    paLogSquared,

    [Description("MeterDIVSec2Log")]
    meterPerSec2Log,
    [Description("MeterSecLog")]
    meterSecLog,
    [Description("MeterSec2Log")]
    meterSec2Log,
    [Description("MeterLogSquared")]
    meterLogSquared,
    [Description("MeterDIVSecLogSquared")]
    meterPerSecLogSquared,
    [Description("MeterDIVSec2LogSquared")]
    meterPerSec2LogSquared,
    [Description("MeterSecLogSquared")]
    meterSecLogSquared,
    /// <summary>
    /// meterSec2Squared is 133, the last implicit number. Adding one member anywhere above shifts
    /// every later member by one. That would make this member 134, the same value as Angular, and
    /// C# accepts that silently as an alias.
    /// </summary>
    [Description("MeterSec2LogSquared")]
    meterSec2LogSquared,

    // Members named by the parts that use this enum; new values follow the stored ones.
    Angular = 134,
    /// <summary>
    /// Angular above is 134 and Automatic is 135. From here on each number is written out, so these
    /// values stay put even if members above move.
    /// </summary>
    Automatic = 135,
    CPM = 136,
    Cycle = 137,
    Decibel = 138,
    /// <summary>
    /// Default is 140 and External is 142. No member holds 139 or 141.
    /// </summary>
    Default = 140,
    External = 142,
    ExternalDivGain = 143,
    ExternalMulGain = 144,
    FREQ_Hz = 145,
    Feet = 146,
    FiftyHz = 147,
    /// <summary>
    /// Hertz and Hz equal hz (45), and RPM equals rpm (46). Enum.Parse of "Hertz" yields 45, but
    /// formatting 45 may print hz, Hertz or Hz, because .NET does not fix which name it returns for
    /// duplicate values.
    /// </summary>
    Hertz = hz,
    HertzInCpm = 148,
    Hz = hz,
    /// <summary>
    /// Inch is 149, separate from inch at 22.
    /// </summary>
    Inch = 149,
    KMPH = 150,
    Kilometre = 151,
    Kmh = 152,
    Knots = 153,
    Linear = 154,
    MS = 155,
    M_S = 156,
    /// <summary>
    /// Meter (157) and Metre (159) are distinct from each other and from m (43).
    /// </summary>
    Meter = 157,
    MeterPerSecond = 158,
    Metre = 159,
    Mph = 160,
    /// <summary>
    /// None is 161, not 0. A default-initialised InspectraUnit holds 0, which is mils.
    /// </summary>
    None = 161,
    Numerical = 162,
    OneOverMinute = 163,
    OrderSignalUnit = 164,
    RPM = rpm,
    RPS = 165,
    Radian = 166,
    Rps = 167,
    SPEED_METER_MIN = 168,
    SPEED_METER_SEC = 169,
    SPEED_RAD = 170,
    Sample = 171,
    Second = 172,
    SpeedSignal = 173,
    Unknown = 174,
    m_s2 = 175,
    /// <summary>
    /// mm_s is 176, the highest value. A member appended after it without a number would get 177.
    /// </summary>
    mm_s = 176,

}
