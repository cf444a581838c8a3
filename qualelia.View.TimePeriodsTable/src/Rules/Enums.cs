namespace qualelia.View.TimePeriodsTable.Rules
{
    /// <summary>
    /// When a command rule sends its command by itself for a new live period.
    /// </summary>
    public enum AutoTriggerType
    {
        None,
        StartTime,
        EndTime,
        StartTimeAndEndTime
    }
}

namespace qualelia.View.TimePeriodsTable
{
    /// <summary>
    /// How the span added before/after a period sent with a row command is measured.
    /// </summary>
    public enum OffsetMode
    {
        None,
        Seconds,
        Minutes,
        Hours,
        Percentage
    }
}
