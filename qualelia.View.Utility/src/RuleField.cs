namespace qualelia.View.Utility
{
    /// <summary>
    /// The row field a rule expression of a table view (events, time periods) compares.
    /// </summary>
    public enum RuleField
    {
        Event,
        Trigger,
        Ack,
        Comment,
        Priority,
        Folder,
        Name,
        Store,
        Custom,
        TimePeriod,
        StartTime,
        EndTime,
        StartTrigger,
        StopTrigger,
        StoreName,
        TimePeriodConfigName,
        InfoField,
        Comment1,
        Comment2
    }
}
