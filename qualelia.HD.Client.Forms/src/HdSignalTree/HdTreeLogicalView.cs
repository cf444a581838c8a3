namespace qualelia.HD.Client.Forms.HdSignalTree
{
    /// <summary>
    /// The depths of the HD signal tree's logical view (store, group, period or event, field), as
    /// the levels to expand to with ExpandAll.
    /// </summary>
    public enum HdTreeLogicalView
    {
        Stores = 0,
        Groups = 1,
        PerformanceData = 2,
        Events = 3
    }
}
