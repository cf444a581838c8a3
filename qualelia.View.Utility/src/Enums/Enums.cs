namespace qualelia.View.Utility.Enums
{
    /// <summary>
    /// The program a view runs in.
    /// </summary>
    public enum HostType
    {
        View,
        PLR,
        Offline,
        UsedAsControl,
        Analyst,
        Analyzer,
        ClientTrend,
        FullWriter,
        VariableControl,
        ICONS,
        ICONSLIGHT,
        HDViewer,
        EventMonitor,
        QualeliaReporting
    }

    public enum PlayMode
    {
        Live,
        Alarm,
        AlarmPareto,
        Pause,
        Offline,
        Query,
        Default = Live,
        Online = Live,
        Play = Live
    }

    /// <summary>
    /// The table modes a colour rule applies in; the rule's modes are and-ed with the current one.
    /// </summary>
    [System.Flags]
    public enum StyleModes
    {
        Live = 1,
        Alarm = 2,
        Query = 4,
        All = Live | Alarm | Query
    }

    public enum GridSelectedRowDisplayStyle
    {
        None,
        Frame,
        Solid,
        FullRow,
        ShowScrollMarker
    }

    /// <summary>
    /// What an offline drop on a table does with the dropped signal.
    /// </summary>
    public enum OfflineDragAndDropMethod
    {
        Automatic,
        EventTrigger,
        EventAcknowledge,
        EventLabel,
        EventField
    }

    /// <summary>
    /// The predefined colour lists.
    /// </summary>
    public enum CLDefaultType
    {
        CLDTspectrum,
        CLDTgreen,
        CLDTiba,
        CLDTgreytored,
        CLDTredtogrey
    }
}
