/*
 * Gives each analog signal function a fixed integer and, for members up to 20009, a Description
 * text key. The numbers fall in three ranges: 0 to 84 with no gaps, Invalid alone at 10000, and a
 * block from 20000 to 20070. Every member states its number, so moving a line changes no value,
 * but changing a number changes what a stored value reads back as. Several members share one
 * description text, so looking up a member from its text does not always give a single answer.
 */
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// No underlying type is declared, so the enum is backed by int, and the highest value, 20070,
    /// fits with room to spare.
    /// </summary>
    [System.Serializable]
    public enum InspectraAnalogSignalFunction
    {
        /// <summary>
        /// Minimum is 0, so a field of this type that is never set reads as Minimum, not as
        /// Invalid.
        /// </summary>
        [Description("Inspectra.Minimum")]
        Minimum = 0,

        [Description("Inspectra.Maximum")]        
        Maximum =  1,

        [Description("Inspectra.Average")]        
        Average = 2,

        /// <summary>
        /// RMSFreq and RMSTime share one description, so the text alone does not tell them apart.
        /// </summary>
        [Description("Inspectra.RMS")]        
        RMSFreq = 3,

        [Description("Inspectra.Crest")]        
        Crest = 4,

        [Description("Inspectra.Peak")]        
        Peak = 5,

        /// <summary>
        /// The key here is PeakFreq while the member is PeakFrequency, so a search by member name
        /// does not match the key text.
        /// </summary>
        [Description("Inspectra.PeakFreq")]        
        PeakFrequency = 6,

        /// <summary>
        /// A search over Enum.GetValues, which returns members in ascending order, reaches RMSFreq
        /// (3) before RMSTime (7), so a text lookup that stops at the first match gives RMSFreq.
        /// </summary>
        [Description("Inspectra.RMS")]        
        RMSTime = 7,

        [Description("Inspectra.PeakToPeak")]        
        PeakToPeak = 8,

        [Description("Inspectra.Skewness")]        
        Skewness = 9,

        [Description("Inspectra.Kurtosis")]        
        Kurtosis = 10,

        [Description("Inspectra.Imbalance")]        
        Imbalance = 11,

        [Description("Inspectra.Blade")]        
        Blade = 12,

        [Description("Inspectra.BladeRubbing")]        
        BladeRubbing = 13,

        [Description("Inspectra.FlowTurbulence")]        
        FlowTurbulence = 14,

        [Description("Inspectra.SidebandPeakRatio")]        
        SidebandPeakRatio = 15,

        [Description("Inspectra.SidebandRMSRatio")]        
        SidebandRMSRatio = 16,

        /// <summary>
        /// From here to SidebandRightRMS the member names start with Sideband, but the keys put the
        /// side first, such as CenterBandPeak and LeftSidebandPeak.
        /// </summary>
        [Description("Inspectra.CenterBandPeak")]        
        SidebandCenterPeak = 17,

        [Description("Inspectra.CenterBandRMS")]        
        SidebandCenterRMS = 18,

        [Description("Inspectra.LeftSidebandPeak")]        
        SidebandLeftPeak = 19,

        [Description("Inspectra.LeftSidebandRMS")]        
        SidebandLeftRMS = 20,

        [Description("Inspectra.RightSidebandPeak")]        
        SidebandRightPeak = 21,

        [Description("Inspectra.RightSidebandRMS")]        
        SidebandRightRMS = 22,

        /// <summary>
        /// Speed and InternalSpeed share one description, so a list keyed by description shows the
        /// same text twice.
        /// </summary>
        [Description("Inspectra.Speed")]        
        Speed = 23,

        [Description("Inspectra.Speed")]        
        InternalSpeed = 24,

        [Description("Inspectra.Reserved")]        
        Reserved = 25,

        [Description("Inspectra.EventPeak")]        
        EventPeak = 26,

        [Description("Inspectra.EventRMS")]        
        EventRMS = 27,

        /// <summary>
        /// The Orbit members do not form one block: 28 to 35 here, 39 and 40 further on, and 71 and
        /// 72 near the end, so a range check of 28 to 35 misses the later four.
        /// </summary>
        [Description("Inspectra.OrbitX")]        
        OrbitX = 28,

        [Description("Inspectra.OrbitY")]        
        OrbitY = 29,

        [Description("Inspectra.OrbitCenterX")]        
        OrbitCenterX = 30,

        [Description("Inspectra.OrbitCenterY")]        
        OrbitCenterY = 31,

        /// <summary>
        /// The key drops the Orbit prefix and reads Inspectra.PeakToPeakMax, which differs from
        /// Inspectra.PeakToPeak used by PeakToPeak at 8.
        /// </summary>
        [Description("Inspectra.PeakToPeakMax")]        
        OrbitPeakToPeakMax = 32,

        [Description("Inspectra.Eccentricity")]        
        OrbitEccentricity = 33,

        [Description("Inspectra.DistanceToClearance")]        
        OrbitDistanceToClearance = 34,

        [Description("Inspectra.RotationCounter")]        
        OrbitRotationCounter = 35,

        [Description("Inspectra.Combination")]        
        CombinationValue = 36,

        [Description("Inspectra.CombinationEvent")]        
        CombinationEvent = 37,

        [Description("Inspectra.ModuleEvent")]        
        ModuleEvent = 38,

        [Description("Inspectra.PeakToPeakMaxAngle")]        
        OrbitPeakToPeakMaxAngle = 39,

        [Description("Inspectra.PeakToPeakMaxShaftAngle")]        
        OrbitPeakToPeakMaxShaftAngle = 40,

        /// <summary>
        /// From here on the Teach values hold teach-in results; several reuse the Incycle
        /// descriptions of the Cycle values.
        /// </summary>
        [Description("InspectraConditionSignal")]        
        TeachConditionNumber = 41,

        /// <summary>
        /// Keys from TeachConditionNumber through TeachOverallDeltaRMS have no dot after Inspectra,
        /// except Inspectra.PercentualDifferenceEvent at 45, so code that matches keys by prefix
        /// must accept both forms.
        /// </summary>
        [Description("InspectraNumberLearned")]        
        TeachNumberLearned = 42,

        [Description("InspectraBandCenterFrequency")]        
        TeachBandCenterFrequency = 43,

        [Description("InspectraPercentualDifference")]        
        TeachPercentualDifference = 44,

        [Description("Inspectra.PercentualDifferenceEvent")]        
        TeachEventPercentualDifference = 45,

        [Description("InspectraAbsoluteDelta")]        
        TeachAbsoluteDelta = 46,

        [Description("InspectraRelativeDelta")]        
        TeachRelativeDelta = 47,

        [Description("InspectraTeachPeak")]        
        TeachPeakOrMaximum = 48,

        [Description("InspectraTeachRMS")]        
        TeachRMS = 49,

        [Description("InspectraProcessConditionValue")]        
        ProcessConditionValue = 50,

        /// <summary>
        /// CycleCounter (51) and CycleDuration (52) sit among the Teach values, before the Cycle
        /// block that starts at 54.
        /// </summary>
        [Description("InspectraCycleCounter")]        
        CycleCounter = 51,

        [Description("InspectraCycleDuration")]        
        CycleDuration = 52,

        [Description("InspectraOverallDeltaRMS")]        
        TeachOverallDeltaRMS = 53,

        /// <summary>
        /// Cycle values are computed per cycle and Teach values from the learned reference, even
        /// where the descriptions match.
        /// </summary>
        [Description("IncycleMinimum")]        
        CycleMinimum = 54,

        /// <summary>
        /// The Teach block from 63 to 69 follows this block but has no counterpart for CycleMaximum
        /// or CycleRMS, so the gap between a Cycle member and its Teach twin varies: CycleMinimum
        /// 54 to TeachMinimum 63 is 9, CycleAverage 58 to TeachAverage 66 is 8, and
        /// CycleStandardDeviation 60 to TeachStandardDeviation 67 is 7.
        /// </summary>
        [Description("IncycleMaximum")]        
        CycleMaximum = 55,

        [Description("IncycleMinimumPosition")]        
        CycleMinimumPosition = 56,

        [Description("IncycleMaximumPosition")]        
        CycleMaximumPosition = 57,

        [Description("IncycleAverage")]        
        CycleAverage = 58,

        [Description("IncycleRMS")]        
        CycleRMS = 59,

        [Description("IncycleStandardDeviation")]        
        CycleStandardDeviation = 60,

        [Description("IncycleMinMaxRange")]        
        CycleMinMaxRange = 61,

        [Description("IncycleChange")]        
        CycleChange = 62,

        /// <summary>
        /// Same description as CycleMinimum; display text cannot tell them apart.
        /// </summary>
        [Description("IncycleMinimum")]        
        TeachMinimum = 63,

        [Description("IncycleMinimumPosition")]        
        TeachMinimumPosition = 64,

        [Description("IncycleMaximumPosition")]        
        TeachMaximumPosition = 65,

        [Description("IncycleAverage")]        
        TeachAverage = 66,

        [Description("IncycleStandardDeviation")]        
        TeachStandardDeviation = 67,

        [Description("IncycleMinMaxRange")]        
        TeachMinMaxRange = 68,

        [Description("IncycleChange")]        
        TeachChange = 69,

        [Description("IncycleTeachAreaCenter")]        
        TeachBandCenter = 70,

        /// <summary>
        /// From here through UpperLimit at 84 the keys are bare names, with no Inspectra or Incycle
        /// prefix.
        /// </summary>
        [Description("OrbitPeakToPeakX")]        
        OrbitPeakToPeakX = 71,

        [Description("OrbitPeakToPeakY")]        
        OrbitPeakToPeakY = 72,

        [Description("Computation")]        
        Computation = 73,

        [Description("AI")]        
        AI = 74,

        [Description("SpectrumCounter")]
        SpectrumCounter = 75,

        [Description("PeakPhaseFreq")]
        PeakPhaseFreq = 76,

        [Description("CrestFreq")]
        CrestFreq = 77,

        [Description("TeachAbsoluteDifference")] 
        TeachAbsoluteDifference = 78,

        [Description("TeachLastLearningTime")]
        TeachLastLearningTime = 79,

        [Description("SignalInfoDuringLearning")]
        SignalInfoDuringLearning = 80,

        /// <summary>
        /// AlertLimit to UpperLimit, 81 to 84, close the range with no gaps; a new function
        /// appended there would take 85, well below Invalid.
        /// </summary>
        [Description("AlertLimit")]
        AlertLimit = 81,

        [Description("AlarmLimit")]
        AlarmLimit = 82,

        [Description("LowerLimit")]
        LowerLimit = 83,

        [Description("UpperLimit")]
        UpperLimit = 84,

        /// <summary>
        /// Invalid sits apart at 10000, so adding new functions after 84 does not collide with it.
        /// </summary>
        [Description("Invalid")]        
        Invalid = 10000,

        /// <summary>
        /// The Statistics1 block starts at 20000; its numbers must stay fixed, since saved
        /// configurations store them.
        /// </summary>
        [Description("Statistics1_RMSAcc")]        
        Statistics1_RMSAcc = 20000,

        /// <summary>
        /// The Statistics1 block has ten members, 20000 to 20009, each with a key equal to its
        /// name.
        /// </summary>
        [Description("Statistics1_RMSVel")]        
        Statistics1_RMSVel = 20001,

        [Description("Statistics1_PkAcc")]        
        Statistics1_PkAcc = 20002,

        [Description("Statistics1_PkVel")]        
        Statistics1_PkVel = 20003,

        [Description("Statistics1_PkPkAcc")]        
        Statistics1_PkPkAcc = 20004,

        [Description("Statistics1_PkPkVel")]        
        Statistics1_PkPkVel = 20005,

        [Description("Statistics1_CrstFctr")]        
        Statistics1_CrstFctr = 20006,

        [Description("Statistics1_Acc2_10000")]        
        Statistics1_Acc2_10000 = 20007,

        [Description("Statistics1_Vel2_1000")]        
        Statistics1_Vel2_1000 = 20008,

        [Description("Statistics1_Acc500_10000")]        
        Statistics1_Acc500_10000 = 20009,

        // Members named by the parts that use this enum; new values follow the stored ones.
        BandActorMarksFrequency = 20010,
        /// <summary>
        /// This member and every one after it, up to 20070, has no Description attribute, so
        /// reading that attribute finds none for them. Their numbers follow the ordinal,
        /// case-sensitive order of their names, which puts the lower-case members last.
        /// </summary>
        BandActorMarksMagnitude = 20011,
        BandActorMarksMagnitudeFrequency = 20012,
        BandCrestFactor = 20013,
        BandFreqAtPeak = 20014,
        BandPeak = 20015,
        BandPeakToPeak = 20016,
        BandRMS = 20017,
        /// <summary>
        /// The Cycle...Value members here have their own numbers, separate from CycleMaximum at 55
        /// and its neighbours, even where the names are close.
        /// </summary>
        CycleAbsoluteMaximumValue = 20018,
        CycleAmplitude = 20019,
        CycleAverageSlopeValue = 20020,
        CycleAverageValue = 20021,
        CycleCurveLo = 20022,
        CycleCurveLoNeg = 20023,
        CycleCurveLoPos = 20024,
        CycleCurveMax = 20025,
        CycleCurveMe = 20026,
        CycleCurveMin = 20027,
        CycleCurveUp = 20028,
        CycleCurveUpNeg = 20029,
        CycleCurveUpPos = 20030,
        CycleIntegralValue = 20031,
        CycleMaximumSlopeValue = 20032,
        CycleMaximumValue = 20033,
        CycleMinimumValue = 20034,
        CycleRootMeanSquareValue = 20035,
        CycleSignal = 20036,
        CycleStandardDeviationValue = 20037,
        DATA1 = 20038,
        Default = 20039,
        GeneralBandActorMarksMagnitudeFrequency = 20040,
        LineIndex = 20041,
        /// <summary>
        /// NONE (20042) and None (20043) differ only in case and are separate members. Neither is
        /// 0, so neither is the default value, which stays Minimum.
        /// </summary>
        NONE = 20042,
        None = 20043,
        NotUsed = 20044,
        PreCalculatedBandCurve = 20045,
        ShaftPositionActorMarksFrequency = 20046,
        ShaftPositionActorMarksMagnitude = 20047,
        ShaftPositionActorMarksMagnitudeFrequency = 20048,
        ShaftSpeedActorMarksFrequency = 20049,
        ShaftSpeedActorMarksMagnitude = 20050,
        ShaftSpeedActorMarksMagnitudeFrequency = 20051,
        Spectrum = 20052,
        SpectrumAmplitude = 20053,
        SpectrumCurveLo = 20054,
        SpectrumCurveLoNeg = 20055,
        SpectrumCurveMe = 20056,
        SpectrumCurveUp = 20057,
        SpectrumCurveUpPos = 20058,
        SynchronizationChannel = 20059,
        /// <summary>
        /// Undefined (20060) and Unknown (20061) are ordinary members of this block, not Invalid at
        /// 10000, so a check for Invalid does not catch them.
        /// </summary>
        Undefined = 20060,
        Unknown = 20061,
        /// <summary>
        /// The short names from avg to std each have their own number here, apart from CycleAverage
        /// at 58 and the rest of the 54 to 62 block.
        /// </summary>
        avg = 20062,
        chg = 20063,
        max = 20064,
        max_pos = 20065,
        min = 20066,
        min_pos = 20067,
        rms = 20068,
        rng = 20069,
        /// <summary>
        /// std at 20070 is the highest value; the next member added after it would take 20071.
        /// </summary>
        std = 20070,

    }
}
