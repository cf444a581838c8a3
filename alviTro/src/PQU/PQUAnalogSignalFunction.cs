/*
 * Lists the analog signal functions, each tagged with a Description text and an XMLName text.
 * Numbers run implicitly from Eff at 0 to FlickerInstant230 at 26. After that each block counts up
 * from an explicit anchor at 30, 60, 900 or 1000. Several members share one XMLName text, so that
 * text alone does not identify a member; the member name or number does.
 */
using System;
using System.ComponentModel;

namespace cytaRio.Shared.PQU;

// existing values persist in config
[Serializable]
public enum PQUAnalogSignalFunction
{
    /// <summary>
    /// Eff is 0, so a default-initialised value is Eff. Its XMLName text is RMS, not its member
    /// name.
    /// </summary>
    [Description("PQUEff")]
    [XMLName("RMS")]
    Eff,

    [Description("PQUPhaseAngle")]
    [XMLName("Phase")]
    Phase,

    [Description("PQUPeak")]
    [XMLName("Peak")]
    Peak,

    [Description("PQURect")]
    [XMLName("Rectified")]
    Rect,

    [Description("PQUForm")]
    [XMLName("Form")]
    Form,

    [Description("PQUCrest")]
    [XMLName("Crest")]
    Crest,

    [Description("PQUFrequency")]
    [XMLName("Frequency")]
    Frequency,


    [Description("PQUFundamental")]
    [XMLName("Fundamental")]
    Fundamental,

    [Description("PQUTHD")]
    [XMLName("THD")]
    THD,

    /// <summary>
    /// HarmonicRelative (9) and HarmonicAbsolute (11) share the XMLName Harmonic.
    /// InterharmonicRelative (10) and InterharmonicAbsolute (12) share Interharmonic. That text
    /// therefore does not carry the relative or absolute choice.
    /// </summary>
    [Description("PQURelativeHarmonic")]
    [XMLName("Harmonic")]
    HarmonicRelative,

    [Description("PQURelativeInterharmonic")]
    [XMLName("Interharmonic")]
    InterharmonicRelative,

    [Description("PQUAbsoluteHarmonic")]
    [XMLName("Harmonic")]
    HarmonicAbsolute,

    [Description("PQUAbsoluteInterharmonic")]
    [XMLName("Interharmonic")]
    InterharmonicAbsolute,

    [Description("PQUActivePower")]
    [XMLName("Power")]
    ActivePower,

    [Description("PQUReactivePowerUnsigned")]
    [XMLName("PowerVAr")]
    ReactivePowerUnsigned,

    [Description("PQUReactivePowerSigned")]
    [XMLName("PowerVArSgn")]
    ReactivePowerSigned,

    [Description("PQUApparentPower")]
    [XMLName("PowerVA")]
    ApparentPower,

    [Description("PQUActiveEnergy")]
    [XMLName("Energy")]
    ActiveEnergy,

    [Description("PQUReactiveEnergyUnsigned")]
    [XMLName("EnergyVAr")]
    ReactiveEnergyUnsigned,

    [Description("PQUReactiveEnergySigned")]
    [XMLName("EnergyVArSgn")]
    ReactiveEnergySigned,

    [Description("PQUApparentEnergy")]
    [XMLName("EnergyVA")]
    ApparentEnergy,

    [Description("PQUCosinusPhi")]
    [XMLName("CosPhi")]
    CosinusPhi,

    [Description("PQUPowerFactor")]
    [XMLName("PowerFactor")]
    PowerFactor,

    /// <summary>
    /// Flicker120 (23) and Flicker230 (24) share the XMLName Flicker. FlickerInstant120 (25) and
    /// FlickerInstant230 (26) share FlickerInst, so the 120 or 230 choice lives only in the member.
    /// </summary>
    [Description("PQUFlicker120")]
    [XMLName("Flicker")]
    Flicker120,

    [Description("PQUFlicker230")]
    [XMLName("Flicker")]
    Flicker230,

    [Description("PQUFlickerInstantaneous120")]
    [XMLName("FlickerInst")]
    FlickerInstant120,

    /// <summary>
    /// FlickerInstant230 is 26 and the next member is pinned at 30, so 27 to 29 hold no member.
    /// </summary>
    [Description("PQUFlickerInstantaneous230")]
    [XMLName("FlickerInst")]
    FlickerInstant230,

    // The symmetric power components
    [Description("PQUSymmPositiveAbs")]
    [XMLName("PositiveSequenceAbs")]
    SymmPositiveAbs = 30,

    /// <summary>
    /// The symmetric block runs from SymmPositiveAbs at 30 through SymmZeroRatio at 37.
    /// </summary>
    [Description("PQUSymmPositivePhase")]
    [XMLName("PositiveSequencePhase")]
    SymmPositivePhase,

    [Description("PQUSymmNegativeAbs")]
    [XMLName("NegativeSequenceAbs")]
    SymmNegativeAbs,

    [Description("PQUSymmNegativePhase")]
    [XMLName("NegativeSequencePhase")]
    SymmNegativePhase,

    [Description("PQUSymmZeroAbs")]
    [XMLName("ZeroSequenceAbs")]
    SymmZeroAbs,

    [Description("PQUSymmZeroPhase")]
    [XMLName("ZeroSequencePhase")]
    SymmZeroPhase,

    [Description("PQUSymmNegativeRatio")]
    [XMLName("NegativeSequenceRatio")]
    SymmNegativeRatio,

    [Description("PQUSymmZeroRatio")]
    [XMLName("ZeroSequenceRatio")]
    SymmZeroRatio,

    // -----------
    // Interference spectra
    [Description("PQUTIF")]
    [XMLName("TIF")]
    TIF,

    /// <summary>
    /// TIF is 38, THFF 39, Linear 40 and Square 41. All four share the XMLName TIF.
    /// </summary>
    [Description("PQUTHFF")]
    [XMLName("TIF")]
    THFF,

    [Description("PQULinear")]
    [XMLName("TIF")]
    Linear,

    [Description("PQUSquare")]
    [XMLName("TIF")]
    Square,
    // -----------

    [Description("PQUActivePowerPeak")]
    [XMLName("Peak")]
    ActivePowerPeak,

    /// <summary>
    /// ActivePowerPeak above is 42 and shares the XMLName Peak with Peak (2). MainsSignalling is 43
    /// and CommutationNotches is 44.
    /// </summary>
    [Description("PQUMainsSignalling")]
    [XMLName("MainsSignalling")]
    MainsSignalling,

    [Description("PQUCommutationNotches")]
    [XMLName("CommutationNotches")]
    CommutationNotches,

    /// <summary>
    /// EventDip through EventRVC hold 45 to 49 here. The same names in PQUDigitalSignalFunction
    /// hold 7 to 11, so casting a number from one enum to the other gives a different member.
    /// </summary>
    [Description("PQUEventDip")]
    [XMLName("PQEvent_Dip")]
    EventDip,

    [Description("PQUEventSwell")]
    [XMLName("PQEvent_Swell")]
    EventSwell,

    [Description("PQUEventDrop")]
    [XMLName("PQEvent_Drop")]
    EventDrop,

    [Description("PQUEventMS")]
    [XMLName("PQEvent_MS")]
    EventMS,

    [Description("PQUEventRVC")]
    [XMLName("PQEvent_RVC")]
    EventRVC,

    /// <summary>
    /// DistortionPower is pinned at 60, leaving 50 to 59 unassigned. DistortionEnergy follows at
    /// 61.
    /// </summary>
    [Description("PQUDistortionPower")]
    [XMLName("PowerVArDist")]
    DistortionPower = 60,

    [Description("PQUDistortionEnergy")]
    [XMLName("EnergyVArDist")]
    DistortionEnergy,

    /// <summary>
    /// RisingFrameCounter is 900 and Debug follows at 901.
    /// </summary>
    [Description("PQURisingFrameCounter")]
    [XMLName("RisingFrameCounter")]
    RisingFrameCounter = 900,

    [Description("PQUDebug")]
    [XMLName("Debug")]
    Debug,

    /// <summary>
    /// Invalid is pinned at 1000, so members added before it leave it unchanged. A member appended
    /// after it without a number would get 1001.
    /// </summary>
    [Description("PQUInvalid")]
    [XMLName("Invalid")]
    Invalid = 1000
}
