namespace qualelia.HD.Common.Query
{
    /// <summary>
    /// Determines how a signal and its data will be aggregated into a single value.
    /// If Min/Max/Avg is chosen in a composite query and there is a signal range, the value will be chosen from the signal range.
    /// </summary>
    public enum AggregateType
    {
        /// Automatic aggregation is done as follows:
        /// If Min/Max/Avg is chosen in a composite query and there is a signal range, the value will be chosen from the signal range.
        /// If Min/Max/Avg is chosen in a composite query and there is no signal range, the value will be chosen from the signal which is in the TABLE_RANGE cylce or last signal/event with highest priority.
        /// In all other cases 'Data: Last in Cycle' will be applied.
        None,

        /// Each signal in the query is expanded to a separate line/record with the same cycle time as the more complex query. So the values of the signal are not aggregated at all.
        All,

        /// Multiple signals can be linked to one value type.  Aggregate functions can be applied to these signals
        Any,

        /// Signals value type is calculated as average about defined time range.  Meaningfull only for ANALOG signals
        Avg,

        /// Signals value type is calculated as minimum about defined time range. Meaningfull only for ANALOG signals.
        Min,

        /// Signals value type is calculated as maximum about defined time range. Meaningfull only for ANALOG signals.
        Max,

        /// Signals value type is calculated as count about defined time range. Meaningfull only for TEXT__ signals.
        Count,

        /// The value of a sub-query over the events of another signal.
        Sub
    }
}
