namespace qualelia.View.GraphMan
{
    /// <summary>How channels are added to the graph</summary>
    public enum AddChannelMode
    {
        /// <summary>
        /// Auto leaves the choice among the other three placements to the graph.
        /// </summary>
        Auto,
        NewGraph,
        NewYAxis,
        SingleYAxis,
        Default = Auto
    }

    /// <summary>Anchoring of a marker</summary>
    public enum AnchorMarker
    {
        None,
        OnXAxis,
        OnLeftRightPosition
    }

    /// <summary>Kind of axis</summary>
    public enum AxisType
    {
        /// <summary>
        /// Time, Length and Frequency are x-axis kinds; Y, YScope, Z and Color carry values.
        /// </summary>
        Y,
        Time,
        Length,
        Frequency,
        Z,
        FixedTime,
        /// <summary>
        /// The Scope variants pair with YScope for a fixed scope-style display.
        /// </summary>
        FixedTimeScope,
        YScope,
        Color,
        /// <summary>
        /// Plr kinds belong to the PlrXAxisMode time and length modes.
        /// </summary>
        PlrTime,
        PlrLength,
        TimeLimited,
        /// <summary>
        /// Length axis for HD channels.
        /// </summary>
        HdLength,
        Profile
    }

    /// <summary>Paint style of a channel</summary>
    public enum ChannelPaintStyle
    {
        /// <summary>
        /// Text styles draw strings rather than lines or symbols; the filled variants fill below or
        /// above the line.
        /// </summary>
        Line,
        FilledLine,
        Text,
        TriangleUp,
        TriangleDown,
        TriangleLeft,
        TriangleRight,
        Diamond,
        Square,
        Circle,
        FilledLineBottom,
        FilledLineTop,
        TextBold,
        TextItalic,
        TextBoldItalic,
        FilledArea,
        FilledAreaPealingOnly,
        Symbol,
        SymbolCrossHorizontal,
        SymbolCrossVertical,
        SymbolEllipse,
        SymbolFilledEllipse,
        SymbolPlus,
        SymbolSquare,
        SymbolFilledSquare
    }

    /// <summary>How dropped channels are distributed</summary>
    public enum DropChannelsMode
    {
        /// <summary>
        /// Mirrors AddChannelMode for channels dropped onto the graph.
        /// </summary>
        Auto,
        GraphForEach,
        YAxisForEach,
        SingleYAxis
    }

    /// <summary>Target of a drop operation</summary>
    public enum DropTarget
    {
        Default,
        SeparateGraphs,
        SingleYAxis,
        MultiYAxes,
        /// <summary>
        /// Returned when the drop location cannot accept channels.
        /// </summary>
        Invalid
    }

    /// <summary>Kind of graph</summary>
    public enum GraphType
    {
        /// <summary>
        /// YT plots values over time, YL over length; T2D and L2D are two-dimensional variants of
        /// the same.
        /// </summary>
        YT,
        YL,
        T2D,
        L2D,
        T = YT,
        undefined = -1
    }

    /// <summary>Layout direction</summary>
    public enum LayoutType
    {
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop,
        Vertical = LeftToRight,
        Horizonal = BottomToTop
    }

    /// <summary>Format of the legend</summary>
    public enum LegendFormat
    {
        Names,
        /// <summary>
        /// The values are shown with the default formatting.
        /// </summary>
        NamesAndValuesWithDefaultFormatting,
        Custom,
        /// <summary>
        /// The values are shown with the format configured by the user.
        /// </summary>
        NamesAndValuesWithCustomFormatting,
        TextSignal
    }

    /// <summary>Style of the legend</summary>
    public enum LegendStyle
    {
        Transparent,
        Opaque,
        /// <summary>
        /// The legend keeps its settings but is not drawn.
        /// </summary>
        Invisible
    }

    /// <summary>Scroll mode of a length axis</summary>
    public enum PlrLengthScrollMode
    {
        /// <summary>
        /// Fixed modes keep the axis range and clear, grow, scroll or step it when the data reaches
        /// the end.
        /// </summary>
        Scroll,
        FixedClear,
        FixedIncrease,
        FixedScroll,
        FixedIncrement
    }

    /// <summary>Mode of the x-axis</summary>
    public enum PlrXAxisMode
    {
        Time,
        Length
    }

    /// <summary>Direction of a zoom</summary>
    public enum ZoomDirection
    {
        /// <summary>
        /// None is -1, so that Show, the default, can be 0.
        /// </summary>
        None = -1,
        Show = 0,
        Up = 1,
        Down = 2
    }

    /// <summary>Position of a zoom</summary>
    public enum ZoomPosition
    {
        /// <summary>
        /// Point held in place while zooming: the range start, the middle or the end.
        /// </summary>
        Min,
        Center,
        Max,
        Begin = Min,
        End = Max,
        Right = Min,
        Left = Max
    }

    /// <summary>Cursors of the graph</summary>
    public enum qualeliaCursors
    {
        /// <summary>
        /// Cursors shown for dragging channels, axes and markers; MarkerX1 and MarkerX2 belong to
        /// the two marker lines.
        /// </summary>
        DragAnalog,
        DragDigital,
        DragAxisHorz,
        DragAxisVert,
        DragYAxis,
        Scale,
        DragCopy,
        MarkerX1,
        MarkerX2
    }

    /// <summary>
    /// timeRef is the new reference timestamp the view advances to.
    /// </summary>
    public delegate void TimeAdvanceHandler(long timeRef);
}
