namespace cytaRio.Shared.Inspectra.CurveData
{
    public enum DifferenceReference
    {
        /// <summary>
        /// ReferenceCurve is 0 and is the default when nothing is set.
        /// </summary>
        ReferenceCurve,
        AlarmLimit
    }
}
