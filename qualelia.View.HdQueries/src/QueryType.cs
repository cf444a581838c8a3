namespace qualelia.View.HdQueries
{
    /// <summary>
    /// The kind of query the editors work on. QueryControl spells the event kind "Events",
    /// the other files "Event": both name the same member.
    /// </summary>
    public enum QueryType
    {
        Event,
        TimePeriod,
        Events = Event,
        // The event table opens the query dialogs with this name for its event queries.
        Value = Event
    }
}
