// The icons that the other parts call and that the two generated slices (Icons.cs, Images.cs) lack,
// in the same form: a method per icon that loads its snake_case file name through AssemblyStreamHelper
// (G). Only the icons that a caller asks with a scaling mode take one.
using System.Drawing;
using M = qualelia.MiraToScalingModes;

namespace qualelia.Icons.Gui.All
{
    public partial class Images
    {
        static Image G(string name, int size, M scalingMode = M.NearestAvailableSize) => AssemblyStreamHelper.GetGuiImage(name, size, scalingMode);

        public static Image AlarmBellFilledRed(int size = 16) => G("alarm_bell_filled_red", size);
        public static Image AlignTextCenter(int size = 16) => G("align_text_center", size);
        public static Image AlignTextLeft(int size = 16) => G("align_text_left", size);
        public static Image AlignTextRight(int size = 16) => G("align_text_right", size);
        public static Image AxisGrabAxisMove(int size = 16) => G("axis_grab_axis_move", size);
        public static Image AxisX(int size = 16) => G("axis_x", size);
        public static Image AxisXAdd(int size = 16) => G("axis_x_add", size);
        public static Image AxisY(int size = 16) => G("axis_y", size);
        public static Image AxisYAdd(int size = 16) => G("axis_y_add", size);
        public static Image AxisZ(int size = 16) => G("axis_z", size);
        public static Image BoxSquareOutline(int size = 16) => G("box_square_outline", size);
        public static Image ChangeReplace(int size = 16) => G("change_replace", size);
        public static Image CheckmarkAutoAckGreen(int size = 16) => G("checkmark_auto_ack_green", size);
        public static Image CheckmarkGreen(int size = 16, M scalingMode = M.NearestAvailableSize) => G("checkmark_green", size, scalingMode);
        public static Image CircleCheckFilledGreen(int size = 16) => G("circle_check_filled_green", size);
        public static Image CircleCrossFilledGray(int size = 16) => G("circle_cross_filled_gray", size);
        public static Image CircleCrossFilledRed(int size = 16) => G("circle_cross_filled_red", size);
        public static Image CircleDotsFilledGray(int size = 16) => G("circle_dots_filled_gray", size);
        public static Image CircleDotsFilledGreen(int size = 16) => G("circle_dots_filled_green", size);
        public static Image CirclePlusFilledGray(int size = 16) => G("circle_plus_filled_gray", size);
        public static Image CirclePlusFilledGreen(int size = 16) => G("circle_plus_filled_green", size);
        public static Image CircleView(int size = 16) => G("circle_view", size);
        public static Image CircleWarningFilledRed(int size = 16) => G("circle_warning_filled_red", size);
        public static Image CollapseAll(int size = 16) => G("collapse_all", size);
        public static Image ColorScheme(int size = 16) => G("color_scheme", size);
        public static Image Columns(int size = 16) => G("columns", size);
        public static Image Command(int size = 16) => G("command", size);
        public static Image CommentSpeechBubbleChat(int size = 16) => G("comment_speech_bubble_chat", size);
        public static Image Contour(int size = 16) => G("contour", size);
        public static Image ControlPlayBackward(int size = 16) => G("control_play_backward", size);
        public static Image ControlPlayBackwardBottom(int size = 16) => G("control_play_backward_bottom", size);
        public static Image ControlPlayBackwardTop(int size = 16) => G("control_play_backward_top", size);
        public static Image ControlPlayForward(int size = 16) => G("control_play_forward", size);
        public static Image ControlSkipBackward(int size = 16) => G("control_skip_backward", size);
        public static Image ControlSkipForward(int size = 16) => G("control_skip_forward", size);
        public static Image ControlSkipForwardBottom(int size = 16) => G("control_skip_forward_bottom", size);
        public static Image ControlSkipForwardTop(int size = 16) => G("control_skip_forward_top", size);
        public static Image Copy(int size = 16) => G("copy", size);
        public static Image CrossGrey(int size = 16) => G("cross_grey", size);
        public static Image CrossRed(int size = 16) => G("cross_red", size);
        public static Image Cut(int size = 16) => G("cut", size);
        public static Image CycleView(int size = 16) => G("cycle_view", size);
        public static Image DatabaseClock(int size = 16) => G("database_clock", size);
        public static Image DocumentNew(int size = 16) => G("document_new", size);
        public static Image Edit(int size = 16) => G("edit", size);
        public static Image Equal(int size = 16) => G("equal", size);
        public static Image ExpandAll(int size = 16) => G("expand_all", size);
        public static Image Export(int size = 16) => G("export", size);
        public static Image EyeInvisibleInactive(int size = 16) => G("eye_invisible_inactive", size);
        public static Image EyeVisibleInactive(int size = 16) => G("eye_visible_inactive", size);
        public static Image FileDocumentAdd(int size = 16) => G("file_document_add", size);
        public static Image FileDocumentDelete(int size = 16) => G("file_document_delete", size);
        public static Image FolderOpen(int size = 16) => G("folder_open", size);
        public static Image GraphFolderOffline(int size = 16) => G("graph_folder_offline", size);
        public static Image GreaterThan(int size = 16) => G("greater_than", size);
        public static Image GreaterThanOrEqual(int size = 16) => G("greater_than_or_equal", size);
        public static Image GridRaster(int size = 16) => G("grid_raster", size);
        public static Image GridRasterFilledBlue(int size = 16) => G("grid_raster_filled_blue", size);
        public static Image GroupUngroup(int size = 16) => G("group_ungroup", size);
        public static Image Import(int size = 16) => G("import", size);
        public static Image IncomingEvent(int size = 16) => G("incoming_event", size);
        public static Image InspectraExpert(int size = 16) => G("inspectra_expert", size);
        public static Image InspectraTeach(int size = 16) => G("inspectra_teach", size);
        public static Image LessThan(int size = 16) => G("less_than", size);
        public static Image LessThanOrEqual(int size = 16) => G("less_than_or_equal", size);
        public static Image MarkerMoveRed(int size = 16) => G("marker_move_red", size);
        public static Image MarkersBase(int size = 16) => G("markers_base", size);
        public static Image NotEqual(int size = 16) => G("not_equal", size);
        public static Image OrderSpectrum(int size = 16) => G("order_spectrum", size);
        public static Image OscillationView(int size = 16) => G("oscillation_view", size);
        public static Image OutgoingEvent(int size = 16) => G("outgoing_event", size);
        public static Image PairXY(int size = 16) => G("pair_xy", size);
        public static Image Parallel(int size = 16) => G("parallel", size);
        public static Image ParetoDiagram(int size = 16) => G("pareto_diagram", size);
        public static Image Paste(int size = 16) => G("paste", size);
        public static Image PauseOutline(int size = 16) => G("pause_outline", size);
        public static Image PieChart(int size = 16) => G("pie_chart", size);
        public static Image PlusGreen(int size = 16) => G("plus_green", size);
        public static Image Refresh(int size = 16) => G("refresh", size);
        public static Image SaveDisk(int size = 16) => G("save_disk", size);
        public static Image ScheduleCalendarDate(int size = 16) => G("schedule_calendar_date", size);
        public static Image Search(int size = 16) => G("search", size);
        public static Image ServerHd(int size = 16) => G("server_hd", size);
        public static Image SettingsGearsGray(int size = 16) => G("settings_gears_gray", size);
        public static Image SignalTreeUnfolded(int size = 16) => G("signal_tree_unfolded", size);
        public static Image SignalTreeUnfoldedGray(int size = 16) => G("signal_tree_unfolded_gray", size);
        public static Image SqlPlay(int size = 16) => G("sql_play", size);
        public static Image SqlQuestionmark(int size = 16) => G("sql_questionmark", size);
        public static Image StarOrange(int size = 16, M scalingMode = M.NearestAvailableSize) => G("star_orange", size, scalingMode);
        public static Image StartPlayOutline(int size = 16) => G("start_play_outline", size);
        public static Image Symbol(int size = 16, M scalingMode = M.NearestAvailableSize) => G("symbol", size, scalingMode);
        public static Image Table(int size = 16) => G("table", size);
        public static Image TableArrowReset(int size = 16) => G("table_arrow_reset", size);
        public static Image TableAutoselectDisable(int size = 16) => G("table_autoselect_disable", size);
        public static Image TableAutoselectEnable(int size = 16) => G("table_autoselect_enable", size);
        public static Image TableClock(int size = 16) => G("table_clock", size);
        public static Image TableFlash(int size = 16) => G("table_flash", size);
        public static Image TableNew(int size = 16) => G("table_new", size);
        public static Image TextBeginsWith(int size = 16) => G("text_begins_with", size);
        public static Image TextContains(int size = 16) => G("text_contains", size);
        public static Image TextEndsWith(int size = 16) => G("text_ends_with", size);
        public static Image TextNotBeginsWith(int size = 16) => G("text_not_begins_with", size);
        public static Image TextNotContains(int size = 16) => G("text_not_contains", size);
        public static Image TextNotEndsWith(int size = 16) => G("text_not_ends_with", size);
        public static Image ZoomExpand(int size = 16) => G("zoom_expand", size);
        public static Image ZoomIn(int size = 16) => G("zoom_in", size);
        public static Image ZoomOut(int size = 16) => G("zoom_out", size);
        public static Image ZoomOutAll(int size = 16) => G("zoom_out_all", size);
    }

    public partial class Ico
    {
        static Icon G(string name, int size, M scalingMode = M.NearestAvailableSize) => AssemblyStreamHelper.GetGuiIcon(name, size, scalingMode);

        public static Icon AlarmBellFilledOrange(int size = 16) => G("alarm_bell_filled_orange", size);
        public static Icon AlarmBellFilledRed(int size = 16) => G("alarm_bell_filled_red", size);
        public static Icon ChartGraph(int size = 16) => G("chart_graph", size);
        public static Icon CircleCrossFilledRed(int size = 16) => G("circle_cross_filled_red", size);
        public static Icon Fx(int size = 16) => G("fx", size);
        public static Icon Parallel(int size = 16) => G("parallel", size);
        public static Icon ParetoDiagram(int size = 16) => G("pareto_diagram", size);
        public static Icon SqlQuestionmark(int size = 16) => G("sql_questionmark", size);
    }
}

namespace qualelia.Icons.Gui.Standard
{
    public partial class Images
    {
        static Image G(string name, int size, M scalingMode = M.NearestAvailableSize) => AssemblyStreamHelper.GetGuiImage(name, size, scalingMode);

        public static Image ArrowDown(int size = 16) => G("arrow_down", size);
        public static Image ArrowLeft(int size = 16) => G("arrow_left", size);
        public static Image ArrowRight(int size = 16) => G("arrow_right", size);
        public static Image ArrowUp(int size = 16) => G("arrow_up", size);
        public static Image CollapseAll(int size = 16) => G("collapse_all", size);
        public static Image Copy(int size = 16) => G("copy", size);
        public static Image Delete(int size = 16) => G("delete", size);
        public static Image Duplicate(int size = 16) => G("duplicate", size);
        public static Image Error(int size = 16, M scalingMode = M.NearestAvailableSize) => G("error", size, scalingMode);
        public static Image ExpandAll(int size = 16) => G("expand_all", size);
        public static Image Export(int size = 16) => G("export", size);
        public static Image FFT(int size = 16) => G("fft", size);
        public static Image Filter(int size = 16) => G("filter", size);
        public static Image HDTrendGraph(int size = 16) => G("hd_trend_graph", size);
        public static Image Import(int size = 16) => G("import", size);
        public static Image Info(int size = 16) => G("info", size);
        public static Image Invisible(int size = 16) => G("invisible", size);
        public static Image Orbit(int size = 16) => G("orbit", size);
        public static Image PDASignalTree(int size = 16) => G("pda_signal_tree", size);
        public static Image Paste(int size = 16) => G("paste", size);
        public static Image Picture(int size = 16) => G("picture", size);
        public static Image Plus(int size = 16) => G("plus", size);
        public static Image Print(int size = 16) => G("print", size);
        public static Image Refresh(int size = 16) => G("refresh", size);
        public static Image Save(int size = 16) => G("save", size);
        public static Image Settings(int size = 16) => G("settings", size);
        public static Image SignalTree(int size = 16) => G("signal_tree", size);
        public static Image Trash(int size = 16) => G("trash", size);
        public static Image TrendGraph(int size = 16) => G("trend_graph", size);
        public static Image Visible(int size = 16) => G("visible", size);
        public static Image Warning(int size = 16, M scalingMode = M.NearestAvailableSize) => G("warning", size, scalingMode);
    }

    public partial class Ico
    {
        static Icon G(string name, int size, M scalingMode = M.NearestAvailableSize) => AssemblyStreamHelper.GetGuiIcon(name, size, scalingMode);

        public static Icon Settings(int size = 16) => G("settings", size);
    }
}

namespace qualelia.Icons.SystemTray
{
    public static partial class Images
    {
        public static Image QualeliaAnalyzerBorder1px(int size = 16) => AssemblyStreamHelper.GetSystemTrayImage("qualelia_analyzer_border_1px", size, M.NearestAvailableSize);
    }

    public static class Ico
    {
        public static Icon CytaRio(int size = 16) => AssemblyStreamHelper.GetSystemTrayIcon("cyta_rio", size, M.NearestAvailableSize);
    }
}
