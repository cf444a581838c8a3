namespace cytaRio.Shared.Inspectra.CurveData
{
    public enum DifferenceReference
    {
        /// <summary>
        /// ReferenceCurve is 0 and is the default when nothing is set.
        /// </summary>
        ReferenceCurve,
        AlarmLimit,

        // Members named by the parts that use this enum; new values follow the stored ones.
        AlarmThreshold = 2,
        AlarmThresholdFunction = 3,
        AlertAlarmPairs = 4,
        EndOfTeach = 5,
        First = 6,
        FirstCurveInBitmap1d = 7,
        HighestPeak = 8,
        NextEvent = 9,
        Teach = 10,

    }
}
