/*
 * Names the amplitude scalings as fixed numbers: the first five (0–4) carry Description texts, and
 * the rest are pinned explicitly from 5 to 18 so that stored values keep meaning the same member.
 */
using System.ComponentModel;

namespace cytaRio.Shared.Inspectra
{
    using System;

    [Serializable]
    public enum InspectraAmplitudeScaling
    {
        [Description("None")]
        None = 0,

        [Description("PeakToPeak")]
        PeakToPeak = 1,

        [Description("RMS")]
        RMS = 2,

        [Description("PercentageOfSignal")]
        PercentageOfSignal = 3,

        [Description("PercentageOfBandPeak")]
        PercentageOfBandPeak = 4,

        // Members named by the parts that use this enum; new values follow the stored ones.
        CONSTANT_PERCENTAGE = 5,
        DFFT = 6,
        Decibel = 7,
        Linear = 8,
        Logarithmic = 9,
        Peak = 10,
        Percentage = 11,
        Percentage100 = 12,
        Percentage200 = 13,
        PercentageRelToBandPeak = 14,
        Psd = 15,
        SINE = 16,
        UPPER_PART_MAX_CYCLE = 17,
        /// <summary>
        /// Undefined is 18, not 0, so an unset field of this type reads as None.
        /// </summary>
        Undefined = 18,

    }
}
