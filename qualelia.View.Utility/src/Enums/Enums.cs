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
        Default,
        Online,
        Play
    }

    public enum StyleModes
    {
        All,
        Live,
        Alarm,
        Query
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
