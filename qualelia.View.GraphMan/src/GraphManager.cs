/*
 * Hosts a stack of trend graphs that share one x axis, with two grid markers, optional custom
 * markers, a marker value grid, a toolbar, context menus, channel drag and drop, layout
 * persistence and printing, and keeps them in step as time advances. Time comes in through
 * AdvanceTime. It applies dynamic signal visibility, moves the x axis, and then refreshes value
 * legends, the marker grid and a signal-driven orientation. DoLayout decides marker grid
 * visibility and places the toolbar, and InternalLayout sizes every graph in two phases and
 * settles which graph carries the x axis line. Live mode is gated by a suspend counter, so
 * SuspendRealTime and ResumeRealTime must be paired around every reconfiguration, splitter or
 * marker drag, dialog and layout. All settings live in a per-view preference clone, which
 * SaveToXml and LoadFromXml round-trip together with the axis and each graph.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.Logging;
using qualelia.View.GraphMan.Common;
using qualelia.View.GraphMan.Traverse;
using qualelia.View.GraphMan.Traverse.LengthBased;
using qualelia.View.GraphMan.Traverse.TimeBased;
using qualelia.View.GraphMan.Utility;
using qualelia.View.Properties;
using qualelia.View.Utility;
using qualelia.Utility;
using DevExpress.Charts.Native;
using static qualelia.View.GraphMan.GraphManager;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Icons;
using System.ComponentModel;

namespace qualelia.View.GraphMan
{
    using XmlHelper = qualelia.View.Utility.XmlHelper;
    /// <summary>
    /// Stacked trend graphs sharing one x axis, with two grid markers (X1, X2), optional custom
    /// markers, a marker value grid below a splitter, a toolbar and context menus. Live mode is a
    /// saved flag (savedRealtime) plus a suspend counter (counterRT); the effective flag bRealTime
    /// follows savedRealtime only while the counter is zero.
    /// </summary>
    public partial class GraphManager : CustomPrintControl, IMultiSourceView2, IView3, IControlView, IViewWithProperties2, IInteractiveView, IScaledView, IViewWithUnits
    {
        /// <summary>
        /// The channel whose text feeds the TextSignal legend format. At most one is held:
        /// AddCustomLegendTextChannel creates it and RemoveCustomLegendTextChannel disposes it.
        /// GetChannels adds its id to the view's channel list, next to the graph channels.
        /// </summary>
        internal ChannelRef CustomLegendTextChannel { get; set; }

        #region Fields

        /// <summary>
        /// Effective marker grid mode. It starts from the config, but DoLayout forces Never while
        /// no channel supports values, so it can differ from graphManConfig.MarkerGridVisibility.
        /// The toolbar button and the context menu read this field, not the config.
        /// </summary>
        private MarkerGridVisibility markerGridVisibility = MarkerGridVisibility.Always;

        /// <summary>
        /// Returned by the virtual ViewType property, which a derived manager can override to
        /// report another id.
        /// </summary>
        public const string PluginViewType = "TrendGraph";

        /// <summary>
        /// Backing field of ProviderId. The constructor writes it directly, so the lock on
        /// providers -2 and -3 in the ProviderId setter does not stop the first assignment.
        /// </summary>
        protected int graphManProvider;

        /// <summary>
        /// Fonts, brushes and pens used for drawing. They are rebuilt from the config on Config
        /// assignment and after loading, swapped for print colours in CreatePrintResources, and
        /// rebuilt for the screen in RestoreResources.
        /// </summary>
        public GdiResources Gdi;

        /// <summary>
        /// The one x axis shared by all graphs. CreateGraph creates it on the first graph when it
        /// is still null.
        /// </summary>
        private XAxis xAxis;
        internal IXAxisCreator xAxisCreator;
        /// <summary>
        /// Graphs in list order. Horizontal layouts use this order on screen, and
        /// CalculateRequiredHeight walks it reversed for vertical ones. RestoreFixedHeights matches
        /// saved heights to graphs by index, so the list must not change during printing.
        /// </summary>
        public List<Graph> Graphs;
        /// <summary>
        /// Also used for a hidden graph at the very start of the list, because the margin starts at
        /// this value before any visible graph has been seen. Example: hidden, hidden, visible
        /// reserves 1 + 7 px before the first visible graph.
        /// </summary>
        const int HEIGHT_1eHIDDEN = 1;
        const int HEIGHT_neHIDDEN = 7;

        #region config

        /// <summary>
        /// Per-view clone of the graph preferences. Config returns it, and every setting read in
        /// this class goes through it.
        /// </summary>
        protected PrefGraphMan graphManConfig;
        /// <summary>
        /// Per-view clone of the print preferences. It is round-tripped in layouts, and
        /// CreatePrintResources takes background, chart, axis and grid colours from it.
        /// </summary>
        protected PrefPrint printConfig;

        #endregion
        #region flags

        /// <summary>
        /// PLR mode selects the PLR preferences in GetPreferences and a PLR x axis in
        /// CreateDefaultXAxis. It also lays out in the constructor, offers the traversing-vector
        /// conversion in the context menu, and stops AddChannel from rejecting text channels.
        /// </summary>
        internal bool PlrMode;
        /// <summary>
        /// Analyzer mode keeps the idle timer from starting and hides the signal-bars menu item.
        /// </summary>
        internal bool AnalyzerMode;

        #endregion

        /// <summary>
        /// Created in the constructor for the view host. Dispose and DeleteAllChannels bracket
        /// channel disposal between its BeginRemoveReferences and EndRemoveReferences calls.
        /// </summary>
        protected IDelayedDataProvider2 dataProvider;
        /// <summary>
        /// Toolbar button visibility, keyed by the string Tag each button gets in
        /// InitializeToolbar. UpdateToolBarButtons shows a tagged button that has no entry, and
        /// SaveToXml writes every entry under ToolbarButtonsVisibility.
        /// </summary>
        protected Dictionary<string, bool> toolbarButtonVisibility;

        /// <summary>
        /// Set at the start of Dispose. InternalLayout, the Hidden setter and the idle timer tick
        /// check it to stop working on a torn-down view.
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// Legend and tooltip text generators, both reading from the marker grid. A null format
        /// string turns each off, as ApplyCustomLegendSettings shows. X2 marker moves update
        /// legends only while one of them is valid.
        /// </summary>
        protected GraphLegendTextGenerator customLegend;
        protected GraphLegendTextGenerator customLegendTooltip;

        #endregion

        #region Props

        /// <summary>
        /// Assigning Config replaces the whole preference object and reapplies it: GDI resources,
        /// legend settings, layout, orientation binding and idle timer. SetScaleFactor assigns a
        /// modified clone, and ShowToolbar assigns the same object again, only to rerun this
        /// setter.
        /// </summary>
        public PrefGraphMan Config
        {
            get { return graphManConfig; }
            set
            {
                // Live updates are held off during the whole reconfiguration, so AdvanceTime
                // cannot run against half-applied settings. ResumeRealTime at the end must stay
                // paired with this call.
                SuspendRealTime();
                graphManConfig = value;

                // Taken from the new config. DoLayout below may still force it to Never when no
                // channel supports values.
                markerGridVisibility = graphManConfig.MarkerGridVisibility;

                markerGrid.UpdateConfig();

                // GDI resources must be rebuilt before layout, because DoLayout measures with the
                // axis font size held in Gdi.
                using (Graphics gfx = CreateGraphics())
                    Gdi.CreateResources(graphManConfig, gfx, true);
                // Runs before DoLayout, so the legend text generators already hold their new
                // format strings when the legends are laid out.
                ApplyCustomLegendSettings();
                DoLayout();
                // Graph contents are told to pick up the rebuilt GDI resources, as
                // CreatePrintResources and RestoreResources also do after rebuilding Gdi.
                foreach (var g in Graphs)
                    g.content.UpdateGdiResources();
                // While marker X1 is hidden, legends are driven by pixel codes rather than a
                // marker position: -1 for name-only legends and -2 for value legends.
                if (!gridMarkers[0].Visible)
                {
                    UpdateLegends(graphManConfig.LegendFormat == LegendFormat.Names ? -1 : -2, false);
                }
                // Legends are repainted whether or not X1 is visible, since fonts and formats may
                // have changed.
                InvalidateLegends();

                // Reapplies the configured LayoutMode. This may switch the orientation to the
                // value the signal currently holds, and the LayoutType setter then lays out again.
                AddDynamicOrientationChannel();
                // LayoutTypeChanged is raised here whether or not the orientation changed. The
                // LayoutType setter reached through the line above raises it too.
                OnLayoutTypeChanged();

                // The idle timer exists only after the first pause. A zero MaxIdleTime means never
                // return to live mode automatically.
                if (idleCheckTimer != null)
                {
                    if (idleCheckTimer.Enabled && graphManConfig.MaxIdleTime.TotalSeconds == 0.0)
                        StopIdleTimer();
                    if (!idleCheckTimer.Enabled && graphManConfig.MaxIdleTime.TotalSeconds > 0.0)
                        StartIdleTimer();
                }
                ResumeRealTime();
            }
        }

        /// <summary>
        /// Brings the text-signal subscription and both legend text generators in line with
        /// graphManConfig. The Config setter calls it, and so does LoadFromXml near its end, after
        /// the legend format has been read.
        /// </summary>
        private void ApplyCustomLegendSettings()
        {
            // A text-signal channel is subscribed only when a signal id is set and the format is
            // TextSignal. In every other case any existing subscription is released.
            if (!string.IsNullOrEmpty(graphManConfig.CustomLegendTextSignalId)
                   && graphManConfig.LegendFormat == LegendFormat.TextSignal)
            {
                AddCustomLegendTextChannel(graphManConfig.CustomLegendTextSignalId);
            }
            else
            {
                RemoveCustomLegendTextChannel();
            }
            if (graphManConfig.LegendFormat == LegendFormat.Custom)
            {
                // A null format string turns custom legend text off. An empty string keeps it on,
                // so the text signal can fill it in.
                CustomLegend.SetFormatString(graphManConfig.CustomLegendString);
            }
            else if (graphManConfig.LegendFormat == LegendFormat.TextSignal)
            {
                CustomLegend.SetFormatString(string.Empty);
            }
            else
            {
                CustomLegend.SetFormatString(null); // do not use custom legend text
            }

            // The tooltip generator does not depend on the legend format. It is on only while
            // UseCustomTooltip is set, and a null string turns it off.
            CustomLegendTooltip.SetFormatString(graphManConfig.UseCustomTooltip ? graphManConfig.CustomTooltipString : null);
        }
        /// <summary>
        /// Example: with channel A held, asking for A returns false and keeps the existing
        /// subscription. Asking for B returns true, and AddCustomLegendTextChannel then replaces A
        /// with B.
        /// </summary>
        protected bool CanAddCustomLegendTextChannel(string id)
        {
            if (string.IsNullOrEmpty(id))
                return false;
            // Re-adding the same id is a no-op, so the existing channel is not disposed and
            // created again.
            if (CustomLegendTextChannel?.Id == id)
                return false;
            return true;
        }
        /// <summary>
        /// The channel is created with this view's host and current ProviderId, the same way
        /// AddChannel creates graph channels.
        /// </summary>
        protected virtual void AddCustomLegendTextChannel(string id)
        {
            if (!CanAddCustomLegendTextChannel(id))
                return;

            // At most one text-signal channel is held; the old one is disposed before it is
            // replaced.
            RemoveCustomLegendTextChannel();

            CustomLegendTextChannel = ChannelRef.CreateChannelRef(id, ViewHost, ProviderId);            
        }

        /// <summary>
        /// Does nothing when no channel is held, so callers need not check first. Clearing the
        /// property stops GetChannels and UpdateCustomLegendTextSignalFormat from using the
        /// disposed channel.
        /// </summary>
        protected void RemoveCustomLegendTextChannel()
        {
            if (CustomLegendTextChannel == null)
                return;
            CustomLegendTextChannel.Dispose();
            CustomLegendTextChannel = null;
        }

        /// <summary>
        /// Binds DynamicLayoutType to the configured LayoutMode through the view's data provider,
        /// then applies its current value through the LayoutType setter, which lays out.
        /// AdvanceLayout later updates the value on each time step.
        /// </summary>
        protected virtual void AddDynamicOrientationChannel()
        {
            DynamicLayoutType.ApplyConfiguration(Config.LayoutMode, -1, DataProvider);
            // The layout type follows the dynamic value's current value, which comes from a signal
            // when LayoutMode.UseChannel is set and from the default otherwise.
            LayoutType = (LayoutType)(int)DynamicLayoutType.CurrentValue;
        }

        /// <summary>
        /// Undoes the binding made in AddDynamicOrientationChannel. The null-conditional call does
        /// nothing when DynamicLayoutType is not set.
        /// </summary>
        protected virtual void RemoveDynamicSignalOrientation()
        {
            DynamicLayoutType?.Remove(dataProvider);
        }

        /// <summary>
        /// Source of the per-view config clone made in the constructor. It is virtual, so a derived
        /// manager can supply other preferences.
        /// </summary>
        protected virtual PrefGraphMan GetPreferences()
        {
            if (PlrMode)
                return Preferences.PlrGraphMan;
            return Preferences.GraphMan;
        }

        /// <summary>
        /// Provider id used to create every channel of this view. It is also the index into the
        /// advance array in AdvanceTime(AdvanceInfo[]) and the key for ProviderType.
        /// </summary>
        public int ProviderId
        {
            get { return graphManProvider; }
            set
            {
                // Providers -2 and -3 are fixed once set by the constructor: later assignments are
                // ignored, so those views never switch source.
                if (graphManProvider == HdProviderId || graphManProvider == -3) return;
                graphManProvider = value;
            }
        }
        /// <summary>
        /// Used from outside to give graph titles a background colour. Titles whose colour was set
        /// explicitly are left as they are.
        /// </summary>
        public void UpdateGraphTitleBackgroundColor(Color color)
        {
            Graphs.ForEach(x =>
            {
                // Only graphs whose title background is still transparent take the new color;
                // explicit colors are kept. ToArgb compares by value, so a named colour and an
                // equal ARGB colour match.
                if(x.GraphConfig.TitleBackgroundColor.ToArgb() == Color.Transparent.ToArgb())
                    x.GraphConfig.TitleBackgroundColor = color;
            });
        }
        
        /// <summary>
        /// Passed to a channel tree by UpdateChannelTreeProviders.
        /// </summary>
        public DataProviderType ProviderType
        {
            get
            {
                DataProviderType type = DataProviderType.Undefined;
                switch (ProviderId)
                {
                    // Maps provider ids to source types. -2 counts as realtime service like 1, and
                    // -3 and any other id give Undefined.
                    case 0:
                        type = DataProviderType.Archive;
                        break;
                    case -2:
                    case 1:
                        type = DataProviderType.RealtimeService;
                        break;
                    case -1:
                        type = DataProviderType.Online;
                        break;
                }
                return type;
            }
        }

        /// <summary>
        /// Only a tree that implements IChannelTree2 takes the provider type. A null tree or
        /// another implementation is left alone.
        /// </summary>
        public void UpdateChannelTreeProviders(IChannelTree channelTree)
        {
            if (channelTree == null)
                return;

            if (channelTree is IChannelTree2 c)
                c.Providers = ProviderType;
        }

        /// <summary>
        /// Built from the profiler in the constructor and round-tripped in layouts.
        /// AllowChangeSignals reads it while the view is locked.
        /// </summary>
        public UserInteractionSettings UserInteractionSettings { get; set; }

        public PrefPrint PrintConfig
        {
            get { return printConfig; }
            set { printConfig = value; }
        }

        /// <summary>
        /// Raised on every XAxis assignment, including null and assigning the same axis again.
        /// </summary>
        public event EventHandler XAxisChanged;

        public XAxis XAxis
        {
            get { return xAxis; }
            set
            {
                // When the axis is cleared, its creator is kept so that CreateDefaultXAxis can
                // rebuild the same kind of axis later.
                if (xAxis != null && value == null)
                    xAxisCreator = xAxis.GetXAxisCreator();
                xAxis = value;
                XAxisChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Created at the end of the constructor. It holds the orientation value, fixed or driven
        /// by a signal, that AddDynamicOrientationChannel, AdvanceLayout and LoadFromXml read.
        /// </summary>
        public DynamicValue DynamicLayoutType { get; set; }
		
		/// <summary>
		/// Setting this property always lays out and raises LayoutTypeChanged, even when the value
		/// does not change.
		/// </summary>
		public LayoutType LayoutType
        {
            get { return graphManConfig.LayoutType; }
            set
            {
                graphManConfig.LayoutType = value;
                // With a fixed layout, the default value follows the user's choice, so it is saved
                // and restored with the layout. When a signal drives the layout, its default stays
                // untouched.
                if (!graphManConfig.LayoutMode.UseChannel)
                    graphManConfig.LayoutMode.DefaultValue = (int)value;
                DoLayout();
                OnLayoutTypeChanged();
            }
        }

        public event EventHandler LayoutTypeChanged;

        /// <summary>
        /// Raised after the relayout in the LayoutType setter, so handlers see the new geometry. It
        /// is virtual, so a derived manager can add work before or after the event.
        /// </summary>
        protected virtual void OnLayoutTypeChanged()
        {
            LayoutTypeChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLayoutHorizontal
        {
            // Relies on the enum order: the horizontal types come first (up to RightToLeft) and
            // the vertical ones after (from TopToBottom).
            get { return LayoutType <= LayoutType.RightToLeft; }
        }
        /// <summary>
        /// With the four layout types offered in the orientation menu, exactly one of
        /// IsLayoutHorizontal and IsLayoutVertical is true.
        /// </summary>
        public bool IsLayoutVertical
        {
            get { return LayoutType >= LayoutType.TopToBottom; }
        }

        public int HeaderSize
        {
            // The 15 px gripper header is left out when printing.
            get { return (Config.ShowGripper && !Printing) ? 15 : 0; }
        }

        /// <summary>
        /// Stored in the config as the draw mode. Invalidate(true) repaints child controls as well,
        /// so every graph redraws with the new mode.
        /// </summary>
        public SmoothingMode SmoothingMode
        {
            get { return graphManConfig.DrawMode; }
            set
            {
                graphManConfig.DrawMode = value;
                Invalidate(true);
            }
        }

        /// <summary>
        /// When true, AdvanceTime skips the signal-driven orientation update. The base class
        /// returns false, and derived offline trends override it.
        /// </summary>
        internal virtual bool IsOfflineTrend => false;

        /// <summary>
        /// Given once in the constructor. It is used to create channels, resolve services and build
        /// the data provider.
        /// </summary>
        public IViewHost3 ViewHost { get; }

        internal IDelayedDataProvider2 DataProvider => dataProvider;

        #endregion
        #region construction, destruction: Initialize(), Dispose


        /// <summary>
        /// Public entry point, which always creates a manager outside analyzer mode.
        /// </summary>
        public GraphManager(bool bPlrMode, int mode, IViewHost3 viewHost)
            : this(bPlrMode, false, mode, viewHost)
        {

        }

        /// <summary>
        /// Effective live flag, checked by AdvanceTime. Only SetActualRealTime and the
        /// RealTimeEnabled setter write it.
        /// </summary>
        protected bool bRealTime = true;
        /// <summary>
        /// Live mode chosen by the user. Realtime returns it, layouts save it, and ResumeRealTime
        /// restores bRealTime to it once the last suspend is released.
        /// </summary>
        protected bool savedRealtime = true;
        /// <summary>
        /// When false, live mode cannot be entered: the start and stop buttons are hidden, the
        /// live-mode menu item is left out and SetActualRealTime leaves bRealTime unchanged.
        /// </summary>
        protected bool bRealTimeEnabled = true;
        /// <summary>
        /// Passed to the properties dialog when it is opened.
        /// </summary>
        protected bool preferencesAccessible = true;
        /// <summary>
        /// The outer control returned by MainControl. It holds the split container and, once
        /// DoLayout has run, the toolbar docked at the top.
        /// </summary>
        protected GraphManagerPanel mainPanel = new GraphManagerPanel();
        /// <summary>
        /// Splits the graph scroll panel from the marker grid. Its ShowBottom flag is the marker
        /// grid visibility, and it also carries the x axis zoom and picker buttons.
        /// </summary>
        protected CustomSplitContainer splitContainer;
        /// <summary>
        /// Scrolls this control inside its viewport. While scrolled, the manager's Left and Top are
        /// negative, which DetermineXAxisPosition, the scroll-position helpers and
        /// IsRectangleVisible rely on.
        /// </summary>
        private readonly ManualScrollPanel scrollPanel;
        protected MarkerGrid markerGrid;

        /// <summary>
        /// When false, ShowGridMarkers keeps both grid markers hidden whatever the live state.
        /// </summary>
        protected bool bAllowGridMarkers = true;
        /// <summary>
        /// Cleared the first time markers are shown, so the quarter and three-quarter start
        /// positions are applied only once per view.
        /// </summary>
        protected bool bGridMarkersFirstTimeVisible = true;

        /// <summary>
        /// Marker grid state used only in Manual mode. The toolbar button and the menu item toggle
        /// it, and layouts save it.
        /// </summary>
        protected bool bManualMarkerGridVisible;
        /// <summary>
        /// Reentrancy guard for DoLayout. OnScroll also skips its x axis check while a layout is
        /// running.
        /// </summary>
        protected bool bDoingLayout = false;
        /// <summary>
        /// Set by callers to request a layout on the next AdvanceTime or ApplyScaleMode.
        /// InternalLayout clears it when it finishes.
        /// </summary>
        internal bool relayoutNeeded = false;
        /// <summary>
        /// While set, InternalLayout and OnLayout return at once. It is held during InternalLayout
        /// itself and during toolbar button updates, and it is set for good once Dispose runs.
        /// </summary>
        private bool bIgnoreLayout = false;

        /// <summary>
        /// Channel shown in the marker grid. SetSelectedChannel keeps it consistent with the graph
        /// selection.
        /// </summary>
        protected ChannelRef selectedChannel = null;

        /// <summary>
        /// Slots for X1 and X2. Both stay null until LayoutMarker creates them during the first
        /// InternalLayout, so several callers check slot 0 for null first.
        /// </summary>
        internal Marker[] gridMarkers = new Marker[2];
        /// <summary>
        /// Named markers added through AddCustomMarker. They are hit-tested after the grid markers
        /// and repositioned in LayoutMarker and RefreshMarkers.
        /// </summary>
        protected List<Marker> customMarkers = new List<Marker>();

        /// <summary>
        /// Graph whose size grip is being dragged. OnMouseDown sets it, and it is cleared when the
        /// drag ends or is abandoned.
        /// </summary>
        protected Graph sizingGraph = null;
        /// <summary>
        /// Feedback line with the pixel size, shown only during a resize drag.
        /// </summary>
        protected LineControl lineControl = null;

        /// <summary>
        /// When set, it receives every wheel event that is not blocked by the lock, instead of the
        /// base control.
        /// </summary>
        protected Common.IMouseWheelHandler mouseWheelHandler = null;

        /// <summary>
        /// Read only while the view is locked, since AllowInteraction is true whenever the view is
        /// unlocked.
        /// </summary>
        private bool bAllowInteraction = true;

        #region drag&drop
        /// <summary>
        /// Drag image of the current drag, taken from the data object on drag enter.
        /// </summary>
        DragImage dragImg;
        /// <summary>
        /// Unmodified drag image, cached from drag enter until drag leave or drop. Every
        /// target-specific variant is drawn from it.
        /// </summary>
        System.Drawing.Bitmap original;
        /// <summary>
        /// Number of rows in the drag image. SetDragImage uses it to space the tree lines and may
        /// change it to 2 for small rows.
        /// </summary>
        private int nodeCount = 0;
        /// <summary>
        /// Last target drawn, so the image is redrawn only when the target changes.
        /// </summary>
        private DropTarget currentTarget = DropTarget.Default;
        /// <summary>
        /// Width of the highlighted strip drawn to the left of the original image. The target icons
        /// and tree lines are drawn inside it.
        /// </summary>
        const int treeWidth = 16;
        const int treeMargin = 3;
        #endregion

        /// <summary>
        /// Shared by every popup. The items are cleared and rebuilt each time OnShowPopup runs.
        /// </summary>
        protected ContextMenuStrip contextMenu = null;
        /// <summary>
        /// True while the properties dialog is open. LegendStyle then reports Invisible as
        /// configured instead of Transparent.
        /// </summary>
        bool bPropertiesShown = false;

        /// <summary>
        /// While true, AdvanceTime still moves the axis and lays out, but it skips the legend,
        /// marker grid and orientation updates.
        /// </summary>
        protected bool hidden = false;

        /// <summary>
        /// When set, graphs cannot be resized, removed or reconfigured from menus. Locked also
        /// changes toolbar state and interaction checks.
        /// </summary>
        protected bool bLocked = false;

        protected ToolStrip toolBar;
        protected ToolStripButton btStartRealtime;
        protected ToolStripButton btStopRealtime;
        protected ToolStripButton btAutoColor;
        protected ToolStripButton btAutoScale;
        protected ToolStripButton btRestoreManualOrVisualScale;
        protected ToolStripButton btZoomOut;
        protected ToolStripButton btZoomOutAll;
        protected ToolStripDropDownButton btOrientation;
        protected ToolStripButton btLegend;
        protected ToolStripButton btMarkerGrid;
        protected ToolStripButton btZoomBetweenMarkers;

        /// <summary>
        /// One-shot flag: the next X1 marker move passes it to the legends and clears it again.
        /// </summary>
        public bool ForceUpdateLegend = false;

        /// <summary>
        /// Creates the overlay windows and rubber bands that draw over the graphs. Its position
        /// follows scrolling, and its visibility follows Hidden.
        /// </summary>
        protected OverlayWindowManager overlayManager;

        /// <summary>
        /// Created on the first StartIdleTimer call. It ticks once a second while the view is
        /// paused.
        /// </summary>
        private System.Windows.Forms.Timer idleCheckTimer = null;
        protected uint idleTickCount;

        /// <summary>
        /// The order of steps matters. The config clone and GDI resources must exist before the
        /// toolbar and marker grid, and the split container needs both the scroll panel and the
        /// marker grid. DynamicLayoutType is created last, after the PLR-mode layout, which does
        /// not use it.
        /// </summary>
        protected GraphManager(bool bPlrMode, bool bAnalyzerMode, int mode, IViewHost3 viewHost)
        {
            PlrMode = bPlrMode;
            AnalyzerMode = bAnalyzerMode;
            graphManProvider = mode;
            ViewHost = viewHost;
            dataProvider = new GraphManDataProvider(viewHost);
            Graphs = new List<Graph>();

            // Goes through the setter, so XAxisChanged fires even when no handler is attached yet
            // and xAxisCreator stays null.
            XAxis = null;

            // Default title, replaced by the Name attribute when a layout is loaded.
            ViewName = Resources.Recorder;

            toolbarButtonVisibility = new Dictionary<string, bool>();

            // Works on a clone, so changes made in this view do not alter the shared preferences.
            graphManConfig = GetPreferences().Clone();

            UserInteractionSettings = new UserInteractionSettings(Util.profiler);

            printConfig = Preferences.Print.Clone();

            markerGridVisibility = graphManConfig.MarkerGridVisibility;

            Gdi = new GdiResources();


            // Needs a window handle for CreateGraphics. GDI resources must exist before the
            // toolbar, the marker grid and the layout use fonts and brushes.
            using (Graphics gfx = CreateGraphics())
                Gdi.CreateResources(graphManConfig, gfx, true);
            AllowDrop = true;
            SetStyle(ControlStyles.ContainerControl | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint, true);
            // Double buffering is turned off while AllPaintingInWmPaint is on; drawing goes
            // through overlay windows and the child controls.
            SetStyle(ControlStyles.DoubleBuffer, false);

            // The toolbar is built before the split container exists. UpdateToolBarButtons, called
            // at its end, checks splitContainer for null.
            InitializeToolbar();
            CreateTooltip();

            overlayManager = new OverlayWindowManager(this);

            // Initial sizes only. The split container is docked to fill the main panel, and layout
            // replaces these sizes.
            scrollPanel = new ManualScrollPanel(this);
            scrollPanel.Size = new System.Drawing.Size(550, 230);

            markerGrid = new MarkerGrid(this);
            markerGrid.Size = new System.Drawing.Size(550, 117);
            // Both generators read marker values from the marker grid, so the grid must exist
            // before them.
            customLegend = new GraphLegendTextGenerator(markerGrid);
            customLegendTooltip = new GraphLegendTextGenerator(markerGrid);

            // Unlike ApplyCustomLegendSettings, the TextSignal format is not handled here. It
            // becomes active only once Config is assigned or a layout is loaded.
            customLegend.SetFormatString(graphManConfig.LegendFormat == LegendFormat.Custom ? graphManConfig.CustomLegendString : null);
            customLegendTooltip.SetFormatString(graphManConfig.UseCustomTooltip ? graphManConfig.CustomTooltipString : null);

            splitContainer = new CustomSplitContainer(scrollPanel, markerGrid);
            splitContainer.ShowBottom = markerGridVisibility == MarkerGridVisibility.Always;
            // Dragging the splitter suspends live updates until the drag ends, through the
            // handlers splitContainer_BeginDrag and splitContainer_EndDrag.
            splitContainer.BeginDrag += new EventHandler(splitContainer_BeginDrag);
            splitContainer.EndDrag += new EventHandler(splitContainer_EndDrag);
            splitContainer.Manager = this;

            // The main panel starts at the split container's size before the split container is
            // docked to fill it.
            mainPanel.Size = splitContainer.Size;

            mainPanel.Controls.Add(splitContainer);
            splitContainer.Dock = DockStyle.Fill;

            // Subscribes after the split container holds the scroll panel, so the scroll panel is
            // already parented when its events are hooked up.
            scrollPanel.SubscribeEvents();

            // In PLR mode the layout runs at once. Other modes lay out later, when channels are
            // added or a layout is loaded.
            if (bPlrMode)
            {
                DoLayout();
            }

            // Help is registered only when the host offers an IHelpService.
            ViewHost.GetService<IHelpService>()?.RegisterHelp(mainPanel, "iPDA_Trendgraphs");

            DynamicLayoutType = new DynamicValue();
        }

        /// <summary>
        /// Tears down graphs, markers, menus, timer and panels once. A second call skips straight
        /// to base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !isDisposed)
            {
                // Blocks InternalLayout and OnLayout while graphs and markers are torn down.
                // Nothing resets it, because the object is not used afterwards.
                bIgnoreLayout = true;
                // Set first: disposing the panels that hold this control disposes it again.
                isDisposed = true;
                garroVik.Log(Logging.Level.Debug, "Disposing graphManager " + Name);
                SuspendLayout();
                // References are removed in one batch between Begin and EndRemoveReferences, so
                // the provider does not react to each channel on its own.
                DataProvider.BeginRemoveReferences();

                // With true, each graph releases its channels too, inside the batch opened above.
                // ClearAllGraphs passes false instead and hands the channels back to its caller.
                foreach (Graph g in Graphs)
                    g.OnRemove(true);
                Graphs.Clear();

                for (int i = 0; i < gridMarkers.Length; i++)
                {
                    if (gridMarkers[i] != null)
                    {
                        gridMarkers[i].Dispose();
                        gridMarkers[i] = null;
                    }
                }
                foreach (Marker m in customMarkers)
                    m.Dispose();
                customMarkers.Clear();

                if (toolBar != null)
                {
                    toolBar.Dispose();
                    toolBar = null;
                }

                if (overlayManager != null)
                {
                    overlayManager.Dispose();
                    overlayManager = null;
                }

                if (ToolTip != null)
                {
                    ToolTip.Dispose();
                    ToolTip = null;
                }

                if (contextMenu != null)
                {
                    contextMenu.Dispose();
                    contextMenu = null;
                }

                // The text channel and the orientation binding are released inside the same
                // removal batch as the graph channels.
                RemoveCustomLegendTextChannel();
                RemoveDynamicSignalOrientation();

                DataProvider.EndRemoveReferences();

                ResumeLayout(false);

                // The timer is stopped before it is disposed, so no tick reaches the view while it
                // is torn down.
                StopIdleTimer();
                if (idleCheckTimer != null)
                {
                    idleCheckTimer.Dispose();
                    idleCheckTimer = null;
                }

                // The split container and marker grid are disposed before mainPanel, the outer
                // container that holds them.
                if (splitContainer != null)
                {
                    splitContainer.Dispose();
                    splitContainer = null;
                }
                markerGrid?.Dispose();
                markerGrid = null;
                mainPanel?.Dispose();
                mainPanel = null;

                isDisposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region attributes

        public GraphLegendTextGenerator CustomLegend => customLegend;
        
        public GraphLegendTextGenerator CustomLegendTooltip => customLegendTooltip;
        
        /// <summary>
        /// Turning this off stops live updating at once. Turning it on again does not restart live
        /// updating until the next call to SetActualRealTime, for example when a suspend is
        /// released.
        /// </summary>
        public bool RealTimeEnabled
        {
            get
            {
                return bRealTimeEnabled;
            }
            set
            {
                if (bRealTimeEnabled == value)
                    return;
                bRealTimeEnabled = value;
                EnableRealTimeGUIElements(bRealTimeEnabled);
                if (!bRealTimeEnabled)
                    bRealTime = false;
            }
        }

        /// <summary>
        /// Shows or hides the start and stop buttons as a pair, independent of the toolbar
        /// visibility map.
        /// </summary>
        private void EnableRealTimeGUIElements(bool enable)
        {
            btStartRealtime.Visible = enable;
            btStopRealtime.Visible = enable;
        }

        /// <summary>
        /// Raised with the saved flag after each change of Realtime that actually changes the
        /// value.
        /// </summary>
        public event EventHandler<bool> OnRealtimeChange;

        /// <summary>
        /// The setter moves markers, idle timer, zoom, channel states and legends over to the new
        /// mode and raises OnRealtimeChange. It is virtual, so a derived manager can extend it.
        /// </summary>
        public virtual bool Realtime
        {
            get { return savedRealtime; }
            set
            {
                if (savedRealtime == value)
                    return;

                // The saved flag changes at once, but the effective flag only follows while
                // nothing holds a suspend. Otherwise ResumeRealTime applies it when the counter
                // reaches zero.
                savedRealtime = value;
                lock (this)
                {
                    if (counterRT == 0)
                        SetActualRealTime(savedRealtime);
                }

                // Marker grid visibility before this change, computed with the same rule as
                // DoLayout. It is compared after ShowGridMarkers to decide whether a full relayout
                // is needed.
                var grid = (markerGridVisibility == MarkerGridVisibility.Always || (markerGridVisibility == MarkerGridVisibility.WhenPaused && !Realtime))
                    ? true
                    : (markerGridVisibility == MarkerGridVisibility.Manual ? bManualMarkerGridVisible : false);

                // Markers show only while paused: X1 and X2 are both visible exactly when Realtime
                // is false and grid markers are allowed.
                ShowGridMarkers(!Realtime, !Realtime, false);
                bool relayoutNeeded = (grid != IsMarkerGridVisible);
                // Reads the effective flag: leaving pause zooms out and stops the idle timer only
                // if no suspend is active. Under a suspend, pausing still starts the idle timer.
                if (bRealTime)
                {
                    ZoomOutAll();
                    StopIdleTimer();
                }
                else
                    StartIdleTimer();

                // Channels get the saved flag rather than the effective one, so they follow the
                // user's choice even while a suspend is held.
                UpdateChannelsRealTimeState();
                // The legend layout of invisible legends depends on LegendStyle, which in turn
                // reads the suspend counter, so it is redone after the mode change.
                if (Config.LegendStyle == LegendStyle.Invisible)
                    LayoutLegends();
                Invalidate(true);

                // Relays out only when the marker grid visibility changed. Otherwise it just
                // refreshes the toolbar buttons.
                OnChanged(relayoutNeeded);

                OnRealtimeChange?.Invoke(this, savedRealtime);
            }
        }

        /// <summary>
        /// Read straight from the config. LoadFromXml stores it in milliseconds.
        /// </summary>
        public TimeSpan UpdateTime
        {
            get { return Config.UpdateTime; }
        }

        #endregion
        #region internal methods


        /// <summary>
        /// Suspended updating of the time axis. Used when the window holding the graphManager
        /// is not active, so that only a single graphManager can get at its live data.
        /// </summary>
        public void SuspendRealTime()
        {
            // Nesting counter: the first suspend switches live updating off, and each later call
            // only increments. Every call must be paired with ResumeRealTime, or live mode stays
            // off for good.
            lock (this)
            {
                // Only the first suspend changes the effective flag. Nested calls just count, so
                // the live state is written once per suspend and resume cycle.
                if (counterRT == 0)
                    SetActualRealTime(false);
                counterRT++;
            }
        }
        /// <summary>
        /// Example: the Config setter suspends (count 1) and calls DoLayout, which suspends (2) and
        /// resumes (1). The setter's own resume then brings the count to 0, so live mode returns
        /// only at the very end.
        /// </summary>
        public void ResumeRealTime()
        {
            lock (this)
            {
                // Clamped at zero so that an unpaired resume cannot drive the counter negative and
                // swallow the next suspend.
                counterRT--;
                if (counterRT < 0)
                    counterRT = 0;
                // When the last suspend is released, the user's chosen mode (savedRealtime) is
                // restored, not simply true.
                if (counterRT == 0)
                    SetActualRealTime(savedRealtime);
            }
        }

        /// <summary>
        /// In this class SetActualRealTime is always called under lock(this), together with the
        /// counter check that precedes it.
        /// </summary>
        protected virtual void SetActualRealTime(bool realTime)
        {
            // With realtime disabled, bRealTime keeps whatever value it had. The RealTimeEnabled
            // setter forces it to false, so it stays false until realtime is enabled again.
            if (bRealTimeEnabled)
                bRealTime = realTime;
        }

        /// <summary>
        /// Walks every channel on every axis of every graph. It runs after each layout and each
        /// live-mode change.
        /// </summary>
        protected void UpdateChannelsRealTimeState()
        {
            foreach (Graph g in Graphs)
            {
                foreach (YAxis y in g.yAxises)
                {
                    foreach (var r in y.channelRefs)
                    {
                        r.SetRealTime(savedRealtime);
                    }
                }
            }
        }
        #region advance time thingies
        /// <summary>
        /// Number of outstanding SuspendRealTime calls. LegendStyle reads it without taking the
        /// lock.
        /// </summary>
        private int counterRT = 0;
        /// <summary>
        /// Time reference of the last value-legend refresh in AdvanceLegend.
        /// </summary>
        private long prevLegendRef = 0;
        /// <summary>
        /// Ticks since that refresh. For provider -3 it grows by UpdateTime per call; for other
        /// providers it is recomputed from timeRef each time.
        /// </summary>
        private long prevTicks = 0;

        /// <summary>
        /// Limits how often value legends refresh during live mode. Name-only legends show no
        /// values, so the method returns at once for them.
        /// </summary>
        protected void AdvanceLegend(long timeRef)
        {
            bool forceUpdate = false;
            if (LegendFormat == LegendFormat.Names)
                return;
            if (ProviderId == -3)
            {
                // For provider -3 the elapsed time is built from UpdateTime per tick rather than
                // from timeRef, and each update is forced.
                prevTicks += graphManConfig.UpdateTime.Ticks;
                forceUpdate = true;
            }
            else
            {
                // Example: a refresh at 10,000,000 and a timeRef of 15,000,001 give 5,000,001,
                // which passes the check below. Abs makes a backward jump of the same size count
                // as well.
                prevTicks = Math.Abs(timeRef - prevLegendRef);
            }
            // 5,000,000 ticks of 100 ns = 0.5 s: value legends refresh at most twice a second.
            // Example: with 0.2 s ticks, the update comes on the third tick (0.6 s).
            if (prevTicks > 5000000L)
            {
                // Uses the value-legend code -2 instead of a marker position, with the force flag
                // chosen above.
                UpdateLegends(-2, forceUpdate);
                prevLegendRef = timeRef;
                prevTicks = 0;
            }
        }

        /// <summary>
        /// Copies the current text of the text-signal channel into the custom legend format. An
        /// empty or missing text leaves the previous format in place.
        /// </summary>
        public void UpdateCustomLegendTextSignalFormat(double scalepos)
        {
            if (CustomLegendTextChannel != null)
            {
                var text = string.Empty;

                // get the right data to the corresponding time / timestamp
                if (ProviderId == -3 && CustomLegendTextChannel.ProviderId == -3)
                {
                    var data = CustomLegendTextChannel.GetData();

                    if (data != null)
                    {
                        // End is taken as exclusive, so End - 1 is the last sample time within the
                        // available range.
                        var endTime = data.AvailableTimeRange.End - 1;

                        text = CustomLegendTextChannel.GetText(endTime, scalepos, false); // use the last known value
                    }
                }
                else
                {
                    // long.MaxValue asks for the last known text, whatever the marker position.
                    text = CustomLegendTextChannel.GetText(long.MaxValue, scalepos, false); // use the last known value
                }

                if (!string.IsNullOrEmpty(text))
                    CustomLegend.UpdateTextSignalFormat(text);
            }
        }

        /// <summary>
        /// Live grid values are refreshed only while the grid is shown. Hidden grids catch up
        /// through UpdateAllData when they reappear.
        /// </summary>
        protected void AdvanceMarkerGrid(long timeRef)
        {
            if (IsMarkerGridVisible)
            {
                markerGrid.UpdateRealtimeData();
            }
        }

        /// <summary>
        /// Updates the orientation from its signal. It applies only in signal mode, and only when
        /// UpdateValue returns true for this time.
        /// </summary>
        protected void AdvanceLayout(long timeRef)
        {
            if (!Config.LayoutMode.UseChannel) return;
            if (!DynamicLayoutType.UpdateValue(timeRef)) return;
            LayoutType = (LayoutType)(int)DynamicLayoutType.CurrentValue;
        }

        /// <summary>
        /// Main entry for each time step from the host: it applies dynamic visibility, moves the x
        /// axis, then refreshes legends, marker grid and orientation. It is virtual, so derived
        /// managers can extend the step.
        /// </summary>
        public virtual void AdvanceTime(long timeRef, bool bResync)
        {
            if (bRealTime)
            {
                HandleDynamicVisibility();
            }

            // A paused view, a missing axis or an axis with no pixel width does not advance.
            // Dynamic visibility above is still applied while live.
            if (!bRealTime || XAxis == null || XAxis.PixelRange <= 0)
                return;
            // long.MaxValue marks an advance with no valid time; it is ignored.
            if (timeRef == long.MaxValue) return;
            // Listeners run before the axis moves, so they still see the previous axis position.
            OnBeforeXAxisAdvanceTime(timeRef);
            XAxis.AdvanceTime(timeRef);
            // Layout is applied before the Hidden check, so a hidden view still has the correct
            // geometry when it becomes visible again.
            if (RelayoutNeeded)
                DoLayout();
            if (Hidden)
                return;
            AdvanceLegend(timeRef);
            AdvanceMarkerGrid(timeRef);
            if (!IsOfflineTrend)
                AdvanceLayout(timeRef);
        }


        /// <summary>
        /// Determines if the signals should be hidden or shown
        /// </summary>
        protected void HandleDynamicVisibility()
        {
            if (XAxis == null) return;

            // Iterates the graphs registered on the x axis, not the Graphs list.
            foreach (Graph g in XAxis.graphs)
            {
                // Tracks, per graph, whether any channel changed visibility, so only changed
                // graphs are refreshed and re-laid.
                bool changed = false;

                foreach (YAxis yAxis in g.yAxises)
                {
                    foreach (ChannelRef ch in yAxis.channelRefs)
                    {
                        if (ch.IsUsingDynamicVisibility)
                        {
                            IChannelData data1 = ch.GetDynamicVisibilityData();
                            if (data1 != null)
                            {
                                // Reads the newest sample, one timebase before the range end. NaN
                                // (no data) leaves visibility unchanged, and only exactly 1 means
                                // visible.
                                double dValue = data1.GetDouble(data1.AvailableTimeRange.End - data1.TimebaseL);
                                if (!Double.IsNaN(dValue))
                                {
                                    // Example: 1.0 shows the channel, while 0.0, 0.5 or 2.0 hide
                                    // it.
                                    bool visible = dValue == 1;

                                    if (ch.IsVisible != visible)
                                    {
                                        ch.IsVisible = visible;
                                        changed = true;
                                    }
                                }
                            }
                        }
                    }
                }

                if (changed)
                {
                    g.content.Refresh();
                    g.LayoutLegend(null);
                    g.legend.Invalidate(true);
                    g.manager.MarkerGrid.UpdateAllData(true); // we need to update here, because external data (e.g. another view) can change between advance time and gui updates
                }
            }
        }


        public virtual void AdvanceTime(AdvanceInfo[] advanceInfos)
        {
            // The provider id indexes the advance array. Negative ids (online, -2, -3) never
            // advance through this overload.
            if (ProviderId < 0 || ProviderId >= advanceInfos.Length)
                return;
            // Example: ProviderId 1 takes entry 1; an array of one entry would make the check
            // above return before this line.
            AdvanceInfo advanceInfo = advanceInfos[ProviderId];
            AdvanceTime(advanceInfo.AdvanceTime, advanceInfo.Resynchronize);
        }

        #endregion
        #region OnBeforeXAxisAdvanceTime

        /// <summary>
        /// Raised by OnBeforeXAxisAdvanceTime, which AdvanceTime calls just before
        /// XAxis.AdvanceTime with the same time reference.
        /// </summary>
        internal event TimeAdvanceHandler BeforeXAxisAdvanceTime;
        public void OnBeforeXAxisAdvanceTime(long timeRef)
        {
            BeforeXAxisAdvanceTime?.Invoke(timeRef);
        }

        #endregion

        #region OnUpdateNonEquiDistantChannels

        /// <summary>
        /// Raised with a time reference by callers of OnUpdateNonEquiDistantChannels.
        /// </summary>
        internal event TimeAdvanceHandler UpdateNonEquiDistantChannels;
        public void OnUpdateNonEquiDistantChannels(long timeRef)
        {
            UpdateNonEquiDistantChannels?.Invoke(timeRef);
        }

        #endregion
        #region OnChannelsUpdated()

        /// <summary>
        /// Gathers each graph's channels and drops their calculated data. No relayout or repaint
        /// follows here.
        /// </summary>
        public void ClearCalculatedData()
        {
            foreach (Graph g in Graphs)
            {
                List<ChannelRef> channels = new List<ChannelRef>();
                g.GetAllChannelRefs(channels);
                channels.ForEach(c => c.ClearCalculatedData());
            }
        }

        /// <summary>
        /// Wraps relayoutNeeded. AdvanceTime and ApplyScaleMode lay out when it is set, and
        /// InternalLayout clears it.
        /// </summary>
        public bool RelayoutNeeded
        {
            get { return relayoutNeeded; }
            set { relayoutNeeded = value; }
        }
        
        /// <summary>
        /// Lets every graph react to changed channels, then lays out and re-lays the legends.
        /// OnUnitSystemChanged uses it after refreshing the channel data.
        /// </summary>
        public virtual void OnChannelsUpdated()
        {
            foreach (Graph g in Graphs)
            {
                g.OnChannelsUpdated();
            }
            DoLayout();
            LayoutLegends();
        }

        #endregion
        #region DoLayout

        /// <summary>
        /// Full relayout. It decides marker grid visibility, shows or hides markers, places the
        /// toolbar, sizes and arranges the graphs through InternalLayout, then anchors markers and
        /// refreshes channel states and buttons. It is virtual, so derived managers can extend it.
        /// </summary>
        public virtual void DoLayout()
        {
            // Reentrancy guard: layout side effects such as ShowGridMarkers can call DoLayout
            // again. The flag is not reset if an exception occurs before the end.
            if (bDoingLayout || Disposing)
                return;

            bDoingLayout = true;

            // Paired with ResumeRealTime at the end, so AdvanceTime cannot move the axis during
            // the layout.
            SuspendRealTime();

            // With no signal that supports values, the grid is always hidden, whatever the
            // configuration says.
            if (GetSignalCount() == 0)
                markerGridVisibility = MarkerGridVisibility.Never;
            else
                markerGridVisibility = graphManConfig.MarkerGridVisibility;

            // Same rule as in the Realtime setter: Always shows the grid, WhenPaused shows it only
            // while paused, Manual follows the toggle, and Never hides it.
            bool bNewMarkerGridVisible = (markerGridVisibility == MarkerGridVisibility.Always || (markerGridVisibility == MarkerGridVisibility.WhenPaused && !Realtime))
                ? true
                : (markerGridVisibility == MarkerGridVisibility.Manual ? bManualMarkerGridVisible : false);

            if (splitContainer.ShowBottom != bNewMarkerGridVisible)
            {
                splitContainer.ShowBottom = bNewMarkerGridVisible;
                // The grid is just becoming visible, so it needs the current selection, and the
                // markers are forced to refresh their position.
                if (bNewMarkerGridVisible)
                    markerGrid.SelectChannel(selectedChannel);
                ShowGridMarkers(!Realtime, !Realtime, true);
            }
            else
                ShowGridMarkers(!Realtime, !Realtime, false);

            // The signal list is refreshed on every layout while the grid is shown, since channels
            // may have been added or removed.
            if (bNewMarkerGridVisible)
                markerGrid.UpdateSignals(selectedChannel);

            // The zoom buttons depend on the axis type and the orientation, so they are set before
            // the graphs are measured.
            SetXAxisZoomButtonsVisible();

            if (toolBar != null)
            {
                toolBar.SuspendLayout();
                toolBar.Visible = graphManConfig.ShowToolbar;
                // The toolbar is added to the main panel on the first layout only. Later calls
                // just toggle its visibility.
                if (toolBar.Parent == null)
                {
                    mainPanel.Controls.Add(toolBar);
                    toolBar.Dock = DockStyle.Top;
                }
                toolBar.ResumeLayout(false);
            }

            scrollPanel.DoLayout();

            // InternalLayout needs a Graphics object to measure text. Here it gets the screen one;
            // PrintTo passes the printer's.
            using (Graphics gfx = CreateGraphics())
            {
                InternalLayout(gfx);
            }

            // Markers are anchored after the layout, because the edge pixels depend on the new
            // size.
            PositionGridMarkers();
            UpdateChannelsRealTimeState();
            UpdateToolBarButtons();

            Invalidate(true);

            ResumeRealTime();

            bDoingLayout = false;
        }

        /// <summary>
        /// Counts channels that can report values. DoLayout hides the marker grid when the count is
        /// zero. Example: a graph whose channels all lack value support gives 0, even though it is
        /// not empty.
        /// </summary>
        private int GetSignalCount()
        {
            int result = 0;
            foreach (var graph in Graphs)
            {
                foreach (var yAxis in graph.yAxises)
                {
                    foreach (var channel in yAxis.channelRefs)
                    {
                        if (channel.GetValueIsSupported)
                            result++;
                    }
                }
            }
            return result;
        }

        #endregion
        #region GetRequiredSize(), InternalLayout, DetermineXAxisPOsition

        /// <summary>
        /// Convenience overload that drops the per-graph size.
        /// </summary>
        public virtual Size GetRequiredSize(Size availableSize)
        {
            int h;
            return GetRequiredSize(availableSize, out h);
        }

        /// <summary>
        /// Returns the stacked extent in the stacking direction and keeps the available size in the
        /// other one: height for horizontal layouts, width for vertical ones.
        /// </summary>
        public virtual Size GetRequiredSize(Size availableSize, out int heightNonForcedGraph)
        {
            int required;
            Rectangle rectGraph;

            required = CalculateRequiredHeight(availableSize, out heightNonForcedGraph, out rectGraph);

            if (IsLayoutHorizontal)
                return new Size(availableSize.Width, required);
            else
                return new Size(required, availableSize.Height);
        }

        /// <summary>
        /// Besides the total, this sets ShowXAxis on every graph as a side effect. rectGraph is
        /// always the full available rectangle.
        /// </summary>
        protected virtual int CalculateRequiredHeight(Size availableSize, out int heightNonForcedGraph, out Rectangle rectGraph)
        {
            Size fontsize = Gdi.axisFontSize.ToSize();

            int required = 0;
            int unforcedCount = 0;
            Graph lastVisibleGraph = null;
            int margin = HEIGHT_1eHIDDEN;
            // Walks the graphs in screen order: top to bottom when horizontal, and reversed when
            // vertical, because vertical layouts stack right to left. Only the last visible graph
            // keeps its x axis line, so each later visible graph takes the axis space back from
            // the previous one.
            foreach (int i in Enumerable.Range(0, Graphs.Count))
            {
                Graph g;
                if (IsLayoutHorizontal)
                    g = Graphs[i];
                else
                    g = Graphs[Graphs.Count - i - 1];
                if (g.Visible)
                {
                    if (g.forcedHeight > 0)
                        required += g.forcedHeight;
                    else
                        ++unforcedCount;

                    if (lastVisibleGraph != null)
                    {
                        lastVisibleGraph.ShowXAxis = false;
                        required -= fontsize.Height;
                    }
                    g.ShowXAxis = true;
                    required += fontsize.Height;

                    // The first hidden graph after a visible one takes 1 px; each further hidden
                    // graph in the same run takes 7 px.
                    margin = HEIGHT_1eHIDDEN;
                    lastVisibleGraph = g;
                }
                else
                {
                    g.ShowXAxis = false;
                    required += margin;
                    margin = HEIGHT_neHIDDEN;
                }
            }

            // The rectangle starts at the origin with the full available size. Only the share for
            // graphs without a fixed height is derived from it.
            Rectangle tmp = new Rectangle(0, 0, availableSize.Width, availableSize.Height);
            rectGraph = tmp;
            heightNonForcedGraph = 0;
            if (unforcedCount > 0)
            {
                // Space left over is shared out among the graphs without a fixed height, but each
                // gets at least 5 axis-font lines. Example: 600 px, 100 fixed, 20 px axis and 2
                // unforced graphs give (600-120)/2 = 240 each, with a floor of 100.
                heightNonForcedGraph = ((IsLayoutHorizontal ? rectGraph.Height : rectGraph.Width) - required) / unforcedCount;
                heightNonForcedGraph = System.Math.Max(heightNonForcedGraph, 5 * fontsize.Height);
            }
            // Continuing the example: 120 + 2 x 240 = 600, so the stack fills the space exactly.
            // When the 5-line floor applies, the total exceeds the available size.
            required += (unforcedCount * heightNonForcedGraph);
            return required;
        }

        /// <summary>
        /// Two-phase layout. Phase 1 gives each graph its rectangle and collects the widest y axis
        /// and the largest legend item count; phase 2 aligns all graphs to those maxima. The x axis
        /// is then laid out on the graph that carries it, and the markers are placed.
        /// </summary>
        protected virtual void InternalLayout(Graphics gfx)
        {
            if (bIgnoreLayout)
                return;

            if (isDisposed)
                return;
            // Held for the whole run, so OnLayout and nested InternalLayout calls return early.
            bIgnoreLayout = true;
            Graph lastVisibleGraph;
            int height;
            Rectangle clientRect;

            // Also sets ShowXAxis on each graph, which the loop below reads.
            CalculateRequiredHeight(ClientSize, out height, out clientRect);

            bool repeat;
            lastVisibleGraph = null;
            // Repeats until the x axis position is stable: moving the axis changes graph
            // rectangles, and that can move the axis again.
            do
            {
                Rectangle rectArea = clientRect;
                Size fontsize = Gdi.axisFontSize.ToSize();

                int maxYAxisRequiredWidth = 0;
                int maxLegendItemCount = 0;
                foreach (Graph g in Graphs)
                {
                    // A fixed height wins; every other graph gets the shared height computed
                    // above.
                    int graphHeight = (g.forcedHeight > 0) ? g.forcedHeight : height;
                    if (IsLayoutHorizontal)
                    {
                        rectArea.Height = graphHeight;
                        maxYAxisRequiredWidth = Math.Max(maxYAxisRequiredWidth, g.OnLayoutPhase1(gfx, rectArea, fontsize, ref maxLegendItemCount));
                        rectArea.Offset(0, graphHeight);
                        if (g.ShowXAxis)
                        {
                            lastVisibleGraph = g;
                            // In horizontal layouts the x axis line sits below its graph, so the
                            // next graph starts one font line further down.
                            rectArea.Offset(0, fontsize.Height);
                        }
                    }
                    else
                    {
                        if (g.ShowXAxis)
                        {
                            lastVisibleGraph = g;
                            // In vertical layouts the axis space comes before the graph, on the
                            // left, so the offset is applied first.
                            rectArea.Offset(fontsize.Height, 0);
                        }
                        rectArea.Width = graphHeight;
                        maxYAxisRequiredWidth = Math.Max(maxYAxisRequiredWidth, g.OnLayoutPhase1(gfx, rectArea, fontsize, ref maxLegendItemCount));
                        rectArea.Offset(graphHeight, 0);
                    }
                }

                // Without signal bars, no legend item count is passed on, so no bar space is
                // reserved.
                if (!Config.ShowSignalBars)
                    maxLegendItemCount = 0;

                foreach (Graph g in Graphs)
                {
                    // Every graph gets the same y axis width, so all plot areas line up on the
                    // shared x axis.
                    g.OnLayoutPhase2(gfx, maxYAxisRequiredWidth, fontsize, maxLegendItemCount);
                }
                repeat = DetermineXAxisPosition(ref lastVisibleGraph);
            }
            while (repeat);

            // This is either the last graph that had ShowXAxis during the final pass, or the graph
            // DetermineXAxisPosition chose.
            if (lastVisibleGraph != null)
                XAxis.OnLayout(gfx, lastVisibleGraph.rectXAxis, lastVisibleGraph.rectInner);
            foreach (Graph g in Graphs)
                g.OnEndLayout();

            // Creates the grid markers on the first layout, then repositions all grid and custom
            // markers.
            LayoutMarker();
            RelayoutNeeded = false;

            bIgnoreLayout = false;
        }

        /// <summary>
        /// Returns true when any graph's ShowXAxis changed, which makes InternalLayout run another
        /// pass or makes OnScroll call DoLayout. While printing, with no graphs, or when
        /// AlwaysShowXAxis is off, nothing moves.
        /// </summary>
        protected bool DetermineXAxisPosition(ref Graph graphWithXAxis)
        {
            if (Printing || Graphs.Count == 0 || !Config.AlwaysShowXAxis)
                return false; // no return needed in printing mode

            Size fontsize = Gdi.axisFontSize.ToSize();

            // Cleared here; both branches below always assign it, because the list is not empty.
            graphWithXAxis = null;
            if (IsLayoutHorizontal)
            {
                // Top is the negative scroll offset, so -Top + height is the lowest visible pixel.
                // The axis goes on the last graph whose inner area still fits 1.25 lines above
                // that bottom.
                int bottom = -Top + scrollPanel.Height;
                int oneAndAQuarterLine = fontsize.Height * 5 / 4;
                int lineSize = fontsize.Height;
                foreach (Graph g in Graphs)
                {
                    // Example: with a 20 px font, 1.25 lines are 25 px. A graph with an inner
                    // bottom of 400 and a viewport bottom of 410 stops the search, so the axis
                    // stays on the graph before it.
                    if (g.rectInner.Bottom + oneAndAQuarterLine > bottom)
                        break;
                    graphWithXAxis = g;
                    if (g.ShowXAxis)
                        bottom += lineSize;
                }
                // If not even the first graph fits, the last graph in the list takes the axis.
                if (graphWithXAxis == null)
                    graphWithXAxis = Graphs[Graphs.Count - 1];
            }
            else	// layout vertical
            {
                // Vertical case mirrored: graphs are checked from the last one toward the first,
                // and the axis goes on the leftmost graph that is still fully visible.
                int right = -Left;
                int oneAndAQuarterLine = fontsize.Height * 5 / 4;
                int lineSize = fontsize.Height;
                for (int i = Graphs.Count - 1; i >= 0; i--)
                {
                    Graph g = Graphs[i];
                    if (g.rectInner.Left - oneAndAQuarterLine < right)
                        break;
                    graphWithXAxis = g;
                    if (g.ShowXAxis)
                        right -= lineSize;
                }
                if (graphWithXAxis == null)
                    graphWithXAxis = Graphs[0];
            }

            bool layoutNeeded = false;
            // Exactly one graph ends up with ShowXAxis set.
            foreach (Graph g in Graphs)
            {
                bool bShowXax = (g == graphWithXAxis);
                if (bShowXax != g.ShowXAxis)
                {
                    g.ShowXAxis = bShowXax;
                    layoutNeeded = true;
                }
            }
            return layoutNeeded;
        }
        #endregion
        #region Other GUI methods
        /// <summary>
        /// Re-lays and repaints each graph's legend without a full relayout. Graphs without a
        /// legend are skipped.
        /// </summary>
        protected void LayoutLegends()
        {
            foreach (Graph g in Graphs)
            {
                if (g.legend != null)
                {
                    g.LayoutLegend(null);
                    g.legend.Invalidate(false);
                }
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            // Blocks the framework layout pass while InternalLayout or a toolbar update is
            // running, and for good after disposal.
            if (bIgnoreLayout) return;
            base.OnLayout(levent);
        }

        public void OnScroll()
        {
            // Scrolling may move which graph shows the x axis, so layout is redone only when that
            // changes.
            if (!bDoingLayout)
            {
                if (!Focused) Focus();
                Graph graph = null;
                if (DetermineXAxisPosition(ref graph))
                    DoLayout();
            }
            // The overlay windows follow every scroll, even while a layout is running.
            overlayManager?.UpdatePosition();
        }

        /// <summary>
        /// Finds the first graph, or its x axis strip, that reaches past the visible bottom or
        /// right edge, and returns the scroll offset that brings its end into view. Example:
        /// visible height 300 at Top 0 and a graph ending at 450 give 150.
        /// </summary>
        public int GetScrollPosForNextGraph(Size visibleSize)
        {
            if (IsLayoutHorizontal)
            {
                int bottom = -Top + visibleSize.Height;
                Graph found = null;
                foreach (Graph g in Graphs)
                {
                    if (g.rectAll.Bottom > bottom)
                    {
                        found = g;
                        break;
                    }
                    if (g.ShowXAxis && g.rectXAxis.Bottom > bottom)
                    {
                        found = g;
                        break;
                    }
                }
                // Int32.MaxValue tells the caller not to scroll.
                if (found == null) return Int32.MaxValue;    // do not change view
                // The axis strip ends below the graph, so aiming at it shows the axis line as
                // well.
                if (found.ShowXAxis) return found.rectXAxis.Bottom - visibleSize.Height;
                else return found.rectAll.Bottom - visibleSize.Height;
            }
            else
            {
                int right = -Left + visibleSize.Width;
                Graph found = null;
                foreach (Graph g in Graphs)
                {
                    if (g.rectAll.Right > right)
                    {
                        found = g;
                        break;
                    }
                }
                if (found == null) return Int32.MaxValue;    // do not change view
                return found.rectAll.Right - visibleSize.Width;
            }
        }

        /// <summary>
        /// Mirror of the next-graph search. It walks from the end toward the start for the first
        /// graph whose start lies above or left of the viewport, and returns that start as the
        /// offset.
        /// </summary>
        public int GetScrollPosForPreviousGraph()
        {
            if (IsLayoutHorizontal)
            {
                int top = -Top;
                Graph found = null;
                for (int i = Graphs.Count - 1; i >= 0; --i)
                {
                    Graph g = Graphs[i];
                    if (g.rectAll.Top < top)
                    {
                        found = g;
                        break;
                    }
                }
                if (found == null) return Int32.MaxValue;    // do not change view
                return found.rectAll.Top;
            }
            else
            {
                int left = -Left;
                Graph found = null;
                for (int i = Graphs.Count - 1; i >= 0; --i)
                {
                    Graph g = Graphs[i];
                    if (g.rectAll.Left < left)
                    {
                        found = g;
                        break;
                    }
                    if (g.ShowXAxis && g.rectXAxis.Left < left)
                    {
                        found = g;
                        break;
                    }
                }
                if (found == null) return Int32.MaxValue;    // do not change view
                if (found.ShowXAxis) return found.rectXAxis.Left;
                else return found.rectAll.Left;
            }
        }

        /// <summary>
        /// Hit test in this control's coordinates. The x axis strip counts only for the graph that
        /// shows it. Returns null between graphs or outside all of them.
        /// </summary>
        public Graph GraphFromPoint(int x, int y)
        {
            foreach (Graph g in Graphs)
            {
                if (g.rectAll.Contains(x, y) || (g.ShowXAxis && g.rectXAxis.Contains(x, y)))
                    return g;
            }
            return null;
        }
        /// <summary>
        /// Removes the graph from the list, moves a selection that pointed into it, and lets the
        /// graph release itself. No relayout runs here, so callers follow with DoLayout.
        /// </summary>
        public void RemoveGraph(Graph graph, bool bDisposeChannels)
        {
            var index = Graphs.IndexOf(graph);

            if (index >= 0)
            {
                // If the removed graph holds the selection, the selection moves to the next graph,
                // or to the previous one when the last graph is removed. When no graph remains, it
                // is cleared.
                if (selectedChannel != null && selectedChannel.yAxis != null && selectedChannel.yAxis.Graph == graph)
                {
                    var newIndex = index;

                    // Example: removing index 2 of 3 selects index 1, and removing index 0 of 3
                    // also selects index 1. Removing the only graph gives -1, which clears the
                    // selection.
                    if (newIndex == Graphs.Count - 1)
                        newIndex--;
                    else
                        newIndex++;

                    if (newIndex >= 0)
                    {
                        SelectGraph(Graphs[newIndex]);
                    }
                    else
                    {
                        SetSelectedChannel(null, null);
                    }
                }
                
                Graphs.RemoveAt(index);
            }

            // OnRemove runs even if the graph is not in the list, so a graph removed earlier (as
            // in the traversing-vector conversion) still releases its channels.
            graph.OnRemove(bDisposeChannels);
            // Changed is raised only when the list becomes empty.
            if (Graphs.Count == 0)
                OnChanged();
        }

        /// <summary>
        /// Chooses the axis for the first graph: a saved creator first, then a PLR length or time
        /// axis in PLR mode, otherwise a scrolling or fixed time axis from the time axis
        /// preferences. It is virtual, so derived managers can supply other axes.
        /// </summary>
        public virtual XAxis CreateDefaultXAxis(GraphType graphType)
        {
            // YL and L2D are the length-based graph types, as AddNewGraph shows. The flag is
            // passed to the creator.
            var isYOrL = graphType == GraphType.YL || graphType == GraphType.L2D;

            // A saved axis creator wins, so that clearing all graphs and adding one restores the
            // previous axis type.
            var xAxis = xAxisCreator?.CreateAxis(this, isYOrL);
            if (xAxis != null)
                return xAxis;

            if (PlrMode)
            {
                PlrXAxis axis;
                if (Preferences.PlrXAxis.Mode == PlrXAxisMode.Length)
                    axis = new PlrLengthAxis(this, new SegmentedScaleLength(Preferences.PlrXAxis.LengthRange.DefaultValue, this));
                else
                    axis = new PlrXAxis(this, new SegmentedScaleTime(TimeSpan.FromSeconds(Preferences.PlrXAxis.TimeRange.DefaultValue), this));
                // The PLR axis takes its further settings from the PLR x axis preferences after it
                // is built with the default range.
                axis.ApplyConfiguration(Preferences.PlrXAxis);
                return axis;
            }
            if (Preferences.TimeAxis.Scrolling)
                return new TimeAxis(this, new ScaleTime(Preferences.TimeAxis.Range, this));
            return new FixedTimeAxis(this, new ScaleTime(Preferences.TimeAxis.Range, this));
        }


        /// <summary>
        /// Creates the x axis on first use, then a graph bound to it. position is handed to the
        /// graph constructor; callers pass -1 or a list index.
        /// </summary>
        public Graph CreateGraph(GraphType graphType, int position)
        {
            if (XAxis == null)
                XAxis = CreateDefaultXAxis(graphType);

            switch (graphType)
            {
                case GraphType.YT:
                case GraphType.YL:
                    return new Graph(this, XAxis, graphType, position);
                case GraphType.T2D:
                case GraphType.L2D:
                    return new Graph2D(this, XAxis, position);
                default:
                    // Only the four known graph types are supported.
                    throw new Exception("Unknown graph type");
            }
        }

        /// <summary>
        /// Tests whether a rectangle in this control's coordinates overlaps the part shown in the
        /// scroll panel.
        /// </summary>
        internal bool IsRectangleVisible(Rectangle rect)
        {
            // The visible viewport in this control's coordinates; Left and Top are negative while
            // scrolled.
            Rectangle client = new Rectangle(-Left, -Top, scrollPanel.Width, scrollPanel.Height);
            return rect.IntersectsWith(client);

        }

        #endregion
        #endregion

        #region IInteractiveView

        /// <summary>
        /// Paired with splitContainer_EndDrag, so the splitter drag holds exactly one suspend.
        /// </summary>
        private void splitContainer_BeginDrag(object sender, EventArgs e)
        {
            SuspendRealTime();
        }

        private void splitContainer_EndDrag(object sender, EventArgs e)
        {
            ResumeRealTime();
        }
        /// <summary>
        /// Reads the split container, so it reflects the last DoLayout or Realtime change rather
        /// than the configuration.
        /// </summary>
        public bool IsMarkerGridVisible
        {
            get { return splitContainer.ShowBottom; }
        }

        /// <summary>
        /// Shows exactly one button strip, matching the orientation, when the axis offers zoom
        /// buttons and they are enabled; otherwise both strips are hidden. Changes are made only
        /// when the state differs, between SuspendLayout and ResumeLayout.
        /// </summary>
        internal void SetXAxisZoomButtonsVisible()
        {
            if (splitContainer == null)
                return;

            if (XAxis is IZoomButtonAxis zoomAxis && zoomAxis.ZoomButtonOptions.Enabled)
            {
                // Picker buttons are shown only for TimeAxis and HdLengthAxis instances.
                splitContainer.ShowPickerButtons = XAxis is TimeAxis || XAxis is HdLengthAxis;
                if (IsLayoutHorizontal)
                {
                    if (!splitContainer.HorizontalButtons.Visible || splitContainer.VerticalButtons.Visible)
                    {
                        splitContainer.SuspendLayout();
                        splitContainer.VerticalButtons.Visible = false;
                        splitContainer.HorizontalButtons.Visible = true;
                        splitContainer.ResumeLayout();
                    }
                }
                else
                {
                    if (splitContainer.HorizontalButtons.Visible || !splitContainer.VerticalButtons.Visible)
                    {
                        splitContainer.SuspendLayout();
                        splitContainer.HorizontalButtons.Visible = false;
                        splitContainer.VerticalButtons.Visible = true;
                        splitContainer.ResumeLayout();
                    }
                }
            }
            else
            {
                if (splitContainer.HorizontalButtons.Visible || splitContainer.VerticalButtons.Visible)
                {
                    splitContainer.SuspendLayout();
                    splitContainer.HorizontalButtons.Visible = false;
                    splitContainer.VerticalButtons.Visible = false;
                    splitContainer.ResumeLayout();
                }
            }
        }

        /// <summary>
        /// Places the visible button strip in the given rectangle. It returns early under the same
        /// conditions that hide the buttons.
        /// </summary>
        internal void LayoutXAxisZoomButtons(Rectangle rectangle)
        {
            if (splitContainer == null)
                return;

            if (!(XAxis is IZoomButtonAxis axis))
                return;

            if (!axis.ZoomButtonOptions.Enabled)
                return;

            if (IsLayoutHorizontal)
                splitContainer.HorizontalButtons.LayoutButtons(rectangle);
            else
                splitContainer.VerticalButtons.LayoutButtons(rectangle);
        }

        #endregion

        #region ISelectableView

        /// <summary>
        /// First graph flagged Selected, or null when none is. SelectGraph and SetSelectedChannel
        /// clear the flag on all others before setting one.
        /// </summary>
        public Graph SelectedGraph
        {
            get
            {
                foreach (Graph g in Graphs)
                    if (g.Selected)
                        return g;
                return null;
            }
        }

        /// <summary>
        /// Selects the graph and its first valid channel, or its first channel of any kind when
        /// none is valid. Passing this as setter skips the graph reselection but still updates the
        /// marker grid.
        /// </summary>
        public void SelectGraph(Graph graph)
        {
            if (graph.Selected)
                return;
            foreach (Graph g in Graphs)
                g.Selected = false;
            graph.Selected = true;
            ChannelRef firstUnresolved = null;
            foreach (YAxis y in graph.yAxises)
            {
                foreach (ChannelRef r in y.channelRefs)
                {
                    if (r.Valid)
                    {
                        SetSelectedChannel(r, this);
                        return;
                    }
                    else if (firstUnresolved == null)
                    {
                        firstUnresolved = r;
                    }
                }
            }
            if (firstUnresolved != null)
            {
                SetSelectedChannel(firstUnresolved, this);
            }
        }

        public ChannelRef SelectedChannel
        {
            get { return selectedChannel; }
        }

        /// <summary>
        /// setter tells where the change came from: this manager, the marker grid, or anyone else,
        /// such as null from AddChannel. Example: a click in the grid passes markerGrid, so graphs
        /// are reselected and scrolled, but the grid is not told again.
        /// </summary>
        public void SetSelectedChannel(ChannelRef channel, object setter)
        {
            // A channel whose axis is gone or belongs to another manager counts as removed and is
            // ignored.
            if (channel == selectedChannel) return;
            if (channel != null)
            {
                if (channel.yAxis == null || channel.yAxis.Manager != this)
                    return;    // channel was removed
            }
            // Changes that come from outside move the graph selection and scroll it into view.
            // Changes made by this manager have already selected the graph.
            if (setter != this)
            {
                selectedChannel = channel;
                foreach (Graph g in Graphs)
                {
                    g.Selected = false;
                }

                if (selectedChannel != null && selectedChannel.yAxis != null)
                {
                    Graph g = selectedChannel.yAxis.Graph;
                    g.Selected = true;
                    scrollPanel.ScrollIntoView(g.content);
                }
            }
            // Changes that come from the marker grid are not sent back to it, to avoid a loop.
            if (setter == markerGrid)
                return;
            // Assigned again for the path that skipped the block above, when this manager itself
            // is the setter.
            selectedChannel = channel;
            markerGrid.SelectChannel(selectedChannel);

        }

        #endregion

        #region internal event handlers

        /// <summary>
        /// Paints only the clip rectangle with the configured background brush. An empty clip skips
        /// painting.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (e.ClipRectangle.IsEmpty)
                return;
            e.Graphics.FillRectangle(Gdi.brushBackground, e.ClipRectangle);
        }


        /// <summary>
        /// Without an active resize, shows a split cursor over a graph's size grip. During a
        /// left-button drag it moves the feedback line and shows the size the graph would get. If
        /// the button was released elsewhere, the drag is dropped.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (sizingGraph == null)
            {
                Point pt = new Point(e.X, e.Y);
                Graph graph = null;
                foreach (Graph g in Graphs)
                {
                    if (g.GraphSizeRect.Contains(pt))
                    {
                        graph = g;
                        break;
                    }
                }
                if (graph != null)
                {
                    if (IsLayoutHorizontal)
                        Cursor = Cursors.HSplit;
                    else
                        Cursor = Cursors.VSplit;
                }
                else
                    Cursor = Cursors.Arrow;
            }
            else if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                // The same minimum size as the layout: 5 axis-font lines.
                int min = (int)(5f * Gdi.axisFontSize.Height);

                if (IsLayoutHorizontal)
                {
                    // Example: rectAll.Y of 100 and the mouse at 300 give 201 px, unless the
                    // 5-line minimum is larger.
                    int height = Math.Max(e.Y - sizingGraph.rectAll.Y + 1, min);
                    lineControl.UpdateText(height.ToString());
                    lineControl.MoveToY(e.Y - 1);
                }
                else
                {
                    int width = Math.Max(e.X - sizingGraph.rectAll.X + 1, min);
                    lineControl.UpdateText(width.ToString());
                    lineControl.MoveToX(e.X + 1);
                }
            }
            else if (lineControl != null)
            {
                sizingGraph = null;
                lineControl.Dispose();
                lineControl = null;
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Starts a resize when the left button goes down on a graph's size grip while the view is
        /// not locked. Every mouse-down takes focus first.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            if (e.Button != MouseButtons.Left || bLocked)
            {
                base.OnMouseDown(e);
                return;
            }
            Point pt = new Point(e.X, e.Y);
            foreach (Graph g in Graphs)
            {
                if (g.GraphSizeRect.Contains(pt))
                {
                    sizingGraph = g;
                    break;
                }
            }
            if (sizingGraph != null)
            {
                lineControl = new LineControl();
                Rectangle rectLine = sizingGraph.GraphSizeRect;
                if (IsLayoutHorizontal)
                {
                    // A 2 px line just above the pointer spans the grip width. The first rectangle
                    // passed to Create spans the full control height.
                    rectLine.Width -= 2;
                    rectLine.Height = 2;
                    rectLine.Y = pt.Y - 2;
                    lineControl.Create(this, new Rectangle(rectLine.X, 0, rectLine.Width, Height - 1), rectLine);
                }
                else
                {
                    rectLine.Height -= 2;
                    rectLine.Width = 2;
                    rectLine.X = pt.X + 2;
                    lineControl.Create(this, new Rectangle(0, rectLine.Y, Width - 1, rectLine.Height), rectLine);
                }
                // Capture keeps mouse events coming while the drag leaves the control.
                Capture = true;
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Ends a resize by fixing the graph's size at the release point, at least 5 axis-font
        /// lines, then lays out and scrolls the graph into view. A right click opens the context
        /// menu.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && bAllowInteraction)
            {
                if (sizingGraph != null)
                {
                    int min = (int)(5f * Gdi.axisFontSize.Height);
                    if (IsLayoutHorizontal)
                        sizingGraph.forcedHeight = Math.Max(e.Y - sizingGraph.rectAll.Top + 1, min);
                    else
                        sizingGraph.forcedHeight = Math.Max(e.X - sizingGraph.rectAll.Left + 1, min);
                    lineControl.Dispose();
                    lineControl = null;
                    Capture = false;
                    DoLayout();
                    scrollPanel.ScrollIntoView(sizingGraph.content);
                    sizingGraph = null;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // The point is converted to screen coordinates for ContextMenuStrip.Show.
                OnShowPopup(this, PointToScreen(new Point(e.X, e.Y)));
            }
            base.OnMouseUp(e);
        }

        public Common.IMouseWheelHandler MouseWheelHandler
        {
            get { return mouseWheelHandler; }
            set { mouseWheelHandler = value; }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // The wheel is ignored only when the view is locked and interaction is also off.
            if (bLocked && !bAllowInteraction)
            {
                base.OnMouseWheel(e);
                return;
            }
            if (mouseWheelHandler != null)
            {
                mouseWheelHandler.HandleMouseWheel(e);
                return;
            }
            base.OnMouseWheel(e);
        }
        /// <summary>
        /// Suspends live updates for an interactive drag and notifies listeners. It must be paired
        /// with OnEndDrag.
        /// </summary>
        public void OnBeginDrag()
        {
            HandleBeginDrag();
            BeginDrag?.Invoke(this, EventArgs.Empty);
        }

        public void OnEndDrag()
        {
            HandleEndDrag();
            EndDrag?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Caches the drag image once per drag before the base handler runs.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            CacheDragImage(drgevent);
            base.OnDragEnter(drgevent);
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            RestoreDragImage();
        }

        #region drag&drop

        /// <summary>
        /// Returns the drag image to the default look and drops the cached original, so the next
        /// drag enter caches again.
        /// </summary>
        public void RestoreDragImage()
        {
            SetDragImage(DropTarget.Default);
            if (original == null) return;
            original.Dispose();
            original = null;
        }
        /// <summary>
        /// Caches only once per drag: an existing original means the image was already taken.
        /// </summary>
        public void CacheDragImage(DragEventArgs drgevent)
        {
            if (original != null) return;
            dragImg = GraphManDragObject.GetDragImage(drgevent.Data, out nodeCount);
            if (dragImg == null) return;
            currentTarget = DropTarget.Default;
            original = dragImg.CurrentImage;
        }
        /// <summary>
        /// Redraws the drag image for the target chosen by the modifier keys: a strip with a small
        /// graph icon for separate graphs, tree lines joining all rows for a single axis, or one
        /// tick per row for multiple axes.
        /// </summary>
        public void SetDragImage(DropTarget newTarget)
        {
            // Only drag images with two or more nodes change with the target. A single node
            // changes only after an error image replaced it.
            if (currentTarget == newTarget || ((nodeCount < 2) && currentTarget != DropTarget.Invalid) || dragImg == null || original == null)
                return;

            currentTarget = newTarget;
            // Example: a 60 px image with 3 rows gives 20 px rows. With 8 rows they would be 7 px,
            // so the image is treated as 2 rows of 30 px.
            int nodeHeight = original.Height / nodeCount;
            // Nodes under 10 px are treated as two half-height nodes, so the tree lines stay
            // readable.
            if (nodeHeight < 10)
            {
                nodeHeight = original.Height / 2;
                nodeCount = 2;
            }
            Bitmap dropImage;
            switch (newTarget)
            {
                case DropTarget.Default:
                    dropImage = (Bitmap)original.Clone();
                    break;
                case DropTarget.SeparateGraphs:
                    {
                        // The image width is capped at 255 px, so a wide original is cut on the
                        // right.
                        dropImage = new Bitmap(Math.Min(255, treeWidth + original.Width), original.Height);
                        using (Graphics gfx = Graphics.FromImage(dropImage))
                        {
                            gfx.DrawImageUnscaled(original, treeWidth, 0);
                            gfx.FillRectangle(SystemBrushes.Highlight, 0, 0, treeWidth, original.Height);
                            gfx.DrawRectangle(Gdi.penDragImage, 4, 4, 10, 7);
                            gfx.DrawRectangle(Gdi.penDragImage, 2, 2, 10, 7);
                            gfx.FillRectangle(SystemBrushes.Highlight, 3, 3, 9, 6);
                        }
                    }
                    break;
                case DropTarget.SingleYAxis:
                    {
                        dropImage = new Bitmap(Math.Min(255, treeWidth + original.Width), original.Height);
                        using (Graphics gfx = Graphics.FromImage(dropImage))
                        {
                            gfx.DrawImageUnscaled(original, treeWidth, 0);
                            gfx.FillRectangle(SystemBrushes.Highlight, 0, 0, treeWidth, original.Height);
                            // Draws a long tick at the first row, short ticks for the other rows,
                            // and then a vertical line joining them.
                            int yy = nodeHeight / 2 + 1;
                            gfx.DrawLine(Gdi.penDragImage, 3, yy, 13, yy);
                            yy += nodeHeight;
                            for (int i = 1; i < nodeCount; ++i)
                            {
                                gfx.DrawLine(Gdi.penDragImage, 8, yy, 13, yy);
                                yy += nodeHeight;
                            }
                            // The connector runs from the centre of the first row to the centre of
                            // the last.
                            gfx.DrawLine(Gdi.penDragImage, 8, yy - nodeCount * nodeHeight, 8, yy - nodeHeight);
                        }
                    }
                    break;
                case DropTarget.MultiYAxes:
                    {
                        dropImage = new Bitmap(Math.Min(255, treeWidth + original.Width), original.Height);
                        using (Graphics gfx = Graphics.FromImage(dropImage))
                        {
                            gfx.DrawImageUnscaled(original, treeWidth, 0);
                            gfx.FillRectangle(SystemBrushes.Highlight, 0, 0, treeWidth, original.Height);
                            int yy = nodeHeight / 2 + 1;
                            for (int i = 0; i < nodeCount; ++i)
                            {
                                gfx.DrawLine(Gdi.penDragImage, 3, yy, 13, yy);
                                yy += nodeHeight;
                            }
                        }
                    }
                    break;
                default:
                    dropImage = (Bitmap)original.Clone();
                    break;
            }
            dragImg.SetNewImage(dropImage);
        }
        /// <summary>
        /// Replaces the drag image with the reason text in a tooltip-coloured box offset from the
        /// cursor, and marks the target Invalid so the box is built once per invalid stretch. An
        /// empty reason only marks the target.
        /// </summary>
        public void SetDragErrorText(string text)
        {
            if (currentTarget == DropTarget.Invalid || dragImg == null)
                return;
            currentTarget = DropTarget.Invalid;
            if (String.IsNullOrEmpty(text)) return;
            SizeF sz;
            using (Graphics gfx = CreateGraphics())
            {
                gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                sz = gfx.MeasureString(text, SystemFonts.MessageBoxFont, 250); // max width = 250 pix
            }
            // Text that does not fit in 250x250 px leaves the earlier image in place, although the
            // target is still marked Invalid.
            if (sz.Width > 250 || sz.Height > 250)
                return;
            // Example: text measured at 120.3 x 15.1 gives a 125 x 20 bitmap with 2 px padding on
            // each side.
            int w = (int)Math.Ceiling(sz.Width) + 4;
            int h = (int)Math.Ceiling(sz.Height) + 4;
            Bitmap dropImage = new Bitmap(w, h);
            using (Graphics gfx = Graphics.FromImage(dropImage))
            {
                gfx.FillRectangle(SystemBrushes.Info, 0, 0, w, h);
                gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                gfx.DrawString(text, SystemFonts.MessageBoxFont, SystemBrushes.InfoText, new RectangleF(2, 2, w - 4, h - 4));
            }
            dragImg.SetNewImage(dropImage, -5, -5);
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            string reason;
            if (GraphManDragObject.IsDragObjectSupported(drgevent.Data, this, out reason))
            {
                // KeyState bit 4 is Ctrl and bit 8 is Shift, as the inline comments say.
                if ((drgevent.KeyState & 4) == 4) // ctrl => single axis
                    SetDragImage(DropTarget.SingleYAxis);
                else if ((drgevent.KeyState & 8) == 8) // shift => Multi Axes
                    SetDragImage(DropTarget.MultiYAxes);
                else
                    SetDragImage(DropTarget.SeparateGraphs);
                drgevent.Effect = drgevent.AllowedEffect;

                // A whole graph being dragged also frames the graph under the cursor.
                if (drgevent.Data.GetDataPresent("qualelia.View.GraphMan.GraphManDragObject")
                    && ((GraphManDragObject)drgevent.Data.GetData("qualelia.View.GraphMan.GraphManDragObject")).DragObject is Graph)
                    OnGraphDragOver(drgevent);
            }
            else
            {
                SetDragErrorText(reason);
                drgevent.Effect = DragDropEffects.None;
            }
            base.OnDragOver(drgevent);
        }
        /// <summary>
        /// Frames only the graph under the cursor and clears every other frame. The event point
        /// arrives in screen coordinates.
        /// </summary>
        public void OnGraphDragOver(DragEventArgs drgevent)
        {
            Point p = PointToClient(new Point(drgevent.X, drgevent.Y));
            Graph graph = GraphFromPoint(p.X, p.Y);
            if (graph != null)
                graph.ShowFrame = true;
            foreach (Graph g in Graphs)
                if (g != graph)
                    g.ShowFrame = false;
        }
        /// <summary>
        /// Runs only the base handler, without the drag image or frame logic.
        /// </summary>
        internal void OnExternalDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            foreach (Graph g in Graphs)
                g.ShowFrame = false;
            base.OnMouseLeave(e);
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            // Base handlers run first, then the drop is applied with layout suspended and ends in
            // one full layout.
            base.OnDragDrop(drgevent);
            // The drop object is built from the data for this view's host and provider. A null
            // result means nothing usable was dropped, and only the image is reset.
            var drgObj = GraphManDragObject.ExtractDragObjectFromClipboard(drgevent.Data, ViewHost, ProviderId);
            if (drgObj != null)
            {
                SuspendLayout();
                // The drop point is passed on in the screen coordinates received from the event.
                drgObj.DragObject.OnDrop(this, 0, new Point(drgevent.X, drgevent.Y));
                ResumeLayout(false);
                DoLayout();
            }
            RestoreDragImage();
        }

        internal void OnExternalDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
        }

        #endregion



        /// <summary>
        /// Insert position for a drop: the first graph whose inner area ends at or after the point.
        /// Example: inner bottoms of 200 and 400 with y = 250 give index 1.
        /// </summary>
        public int GetGraphIndexFromPoint(int x, int y)
        {
            if (IsLayoutHorizontal)
            {
                for (int i = 0; i < Graphs.Count; ++i)
                {
                    if (Graphs[i].rectInner.Bottom >= y)
                        return i;
                }
            }
            else
            {
                for (int i = 0; i < Graphs.Count; ++i)
                {
                    if (Graphs[i].rectInner.Right >= x)
                        return i;
                }
            }
            // A point beyond every graph maps to the append position.
            return Graphs.Count;
        }

        #endregion internal event handlers

        #region changes and context menu

        public void OnChanged()
        {
            OnChanged(false);
        }

        /// <summary>
        /// Raises Changed first, then either lays out or only refreshes the toolbar buttons.
        /// </summary>
        public void OnChanged(bool bDoLayout)
        {
            Changed?.Invoke(this, EventArgs.Empty);
            if (bDoLayout)
                DoLayout();
            else
                UpdateToolBarButtons();
        }

        /// <summary>
        /// Lets a derived manager hide the auto-colour item for graphs.
        /// </summary>
        protected virtual bool ShowAutoColorItem => true;

        /// <summary>
        /// Rebuilds the shared context menu for the clicked object: grid commands, live mode and
        /// zoom first, then items for a graph, y axis or x axis, and finally toolbar, legend,
        /// marker grid and properties entries. Each item's Tag carries the clicked object for its
        /// handler.
        /// </summary>
        public virtual void OnShowPopup(object sender, Point screenPt)
        {
            if (contextMenu == null)
                contextMenu = new ContextMenuStrip();
            contextMenu.Items.Clear();

            if (sender is MarkerGrid && !bLocked)
                markerGrid.AddCommandsToContextMenu(contextMenu);

            ToolStripMenuItem item;
            // Live mode is offered only when interaction is allowed and realtime is enabled.
            if (AllowInteraction && bRealTimeEnabled)
            {
                if (contextMenu.Items.Count > 0)
                    contextMenu.Items.Add(new ToolStripSeparator());
                item = new ToolStripMenuItem(Resources.Recorder_LiveMode, null, OnRealtime);
                item.Tag = sender;
                item.Checked = Realtime;
                item.ShortcutKeys = Keys.F6;
                contextMenu.Items.Add(item);
            }
            if (IsZoomed)
            {
                item = new ToolStripMenuItem(Resources.Recorder_ZoomOut, null, OnZoomOut);
                item.Tag = sender;
                item.ShortcutKeys = Keys.F3;
                item.Enabled = AllowInteraction;
                contextMenu.Items.Add(item);
            }
            if (CanZoomOutAll())
            {
                item = new ToolStripMenuItem(Resources.Recorder_ZoomOutAll, null, OnZoomOutAll);
                item.Tag = sender;
                item.ShortcutKeys = Keys.F4;
                item.Enabled = AllowInteraction;
                contextMenu.Items.Add(item);
            }

            if (sender is Graph graph)
            {
                item = new ToolStripMenuItem(Resources.Recorder_AutoScale, null, OnAutoScaleMenu);
                item.Tag = sender;
                item.ShortcutKeys = Keys.F5;
                item.Enabled = AllowInteraction;
                contextMenu.Items.Add(item);
                if (ShowAutoColorItem)
                {
                    item = new ToolStripMenuItem(Resources.Recorder_AutoColor_Descr, null, OnAutoColorMenu);
                    item.Tag = sender;
                    contextMenu.Items.Add(item);
                    item.Enabled = AllowInteraction;
                }
                if (!bLocked)
                {
                    item = new ToolStripMenuItem(Resources.Recorder_RemoveGraph, null, OnRemoveMenu);
                    item.Tag = sender;
                    contextMenu.Items.Add(item);
                    AddHeightContextMenuCommands(graph);
                    // The traversing-vector conversion is offered only in PLR mode, for a plain
                    // graph with exactly two channels, when the axis is not an HD length axis.
                    if (PlrMode && !(sender is Graph2D) && !(xAxis is HdLengthAxis))
                    {
                        List<ChannelRef> channels = new List<ChannelRef>();
                        graph.GetAllChannelRefs(channels);
                        if (channels.Count == 2)
                        {
                            contextMenu.Items.Add(new ToolStripSeparator());
                            item = new ToolStripMenuItem(Resources.Recorder_ConvertToTraversingVector, null, OnConvertToTraversingVector);
                            item.Tag = sender;
                            contextMenu.Items.Add(item);
                        }
                    }
                }
            }
            else if (sender is YAxis yAxis)
            {
                if (yAxis.AllowScaleChanges && !Config.DisableYAxes)
                {
                    item = new ToolStripMenuItem(Resources.Recorder_AutoScale, null, OnAutoScaleMenu);
                    item.Tag = sender;
                    item.ShortcutKeys = Keys.F5;
                    item.Enabled = AllowInteraction;
                    contextMenu.Items.Add(item);
                    // A restore entry appears only when the zoomed range differs from the manual
                    // or visual range, depending on the axis scale mode.
                    if (yAxis.ScaleMode == ScaleModeEnum.Manual && !yAxis.ManualScale.IsEqualRange(yAxis.Zoomed))
                    {
                        item = new ToolStripMenuItem(Resources.Recorder_RestoreManual_Descr, null, OnRestoreManualScaleMenu);
                        item.Tag = sender;
                        item.Enabled = AllowInteraction;
                        contextMenu.Items.Add(item);
                    }
                    else if (yAxis.ScaleMode == ScaleModeEnum.VisualRange && !yAxis.VisualScale.IsEqualRange(yAxis.Zoomed))
                    {
                        item = new ToolStripMenuItem(Resources.RestoreScaleVisualTooltip, null, OnRestoreManualScaleMenu);
                        item.Tag = sender;
                        item.Enabled = AllowInteraction;
                        contextMenu.Items.Add(item);
                    }
                }
                // Colour axes are not offered for removal.
                if (!bLocked && yAxis.AxisType != AxisType.Color)
                {
                    item = new ToolStripMenuItem(Resources.Recorder_RemoveYAxis, null, OnRemoveMenu);
                    item.Tag = sender;
                    contextMenu.Items.Add(item);
                }
                if (!bLocked)
                    AddHeightContextMenuCommands(yAxis.Graph);
            }
            else if (sender is XAxis axis)
            {
                // PLR length axes do not offer switching between a fixed and a scrolling axis.
                if ((sender is TimeAxis || sender is PlrXAxis) && !(sender is PlrLengthAxis) && !bLocked)
                {
                    item = new ToolStripMenuItem(Resources.Recorder_FixedAxis, null, OnChangeAxisType);
                    item.Tag = sender;
                    item.Checked = sender is FixedTimeAxis || (sender is PlrXAxis plrAxis && !plrAxis.Config.Scrolling);
                    contextMenu.Items.Add(item);
                }
                if (axis.CanRestoreManualScale)
                {
                    item = new ToolStripMenuItem(Resources.Recorder_RestoreManual_Descr, null, OnRestoreManualScaleMenu);
                    item.Tag = sender;
                    item.Enabled = AllowInteraction;
                    contextMenu.Items.Add(item);
                }
                if (sender is TimeAxis timeAxis)
                {
                    item = new ToolStripMenuItem(Resources.Recorder_ShowDate, null, OnShowDate);
                    item.Tag = sender;
                    item.Checked = timeAxis.ShowDate;
                    item.Enabled = !bLocked;
                    contextMenu.Items.Add(item);
                }
            }

            // Toolbar, legend, signal-bar and properties entries need interaction, and most of
            // them also need the view to be unlocked.
            if (AllowInteraction)
            {
                if (contextMenu.Items.Count > 0)
                    contextMenu.Items.Add(new ToolStripSeparator());
                bool bSep = false;
                if (!bLocked)
                {
                    ToolStripMenuItem toolbarItem = new ToolStripMenuItem(Resources.Toolbar);
                    contextMenu.Items.Add(toolbarItem);
                    // The toolbar submenu stays open after a button is toggled, so several buttons
                    // can be set at once; Show Toolbar closes it.
                    toolbarItem.DropDown.Closing += DropDown_Closing;
                    ToolStripMenuItem showToolbarItem = new ToolStripMenuItem(Resources.Recorder_ShowToolbar, null, OnShowToolbar);
                    showToolbarItem.Checked = graphManConfig.ShowToolbar;
                    showToolbarItem.Tag = sender;
                    toolbarItem.DropDownItems.Add(showToolbarItem);
                    toolbarItem.DropDownItems.Add(new ToolStripSeparator());
                    toolbarItem.DropDownItems.Add(CreateToolBarItem(btStartRealtime));
                    toolbarItem.DropDownItems.Add(CreateToolBarItem(btStopRealtime));
                    toolbarItem.DropDownItems.Add(CreateToolBarItem(btAutoColor));
                    toolbarItem.DropDownItems.Add(CreateToolBarItem(btAutoScale));
                    toolbarItem.DropDownItems.Add(CreateToolBarItem(btZoomBetweenMarkers));
                    toolbarItem.DropDownItems.Add(CreateToolBarItem(btRestoreManualOrVisualScale));
                    toolbarItem.DropDownItems.Add(CreateToolBarItem(btZoomOut));
                    toolbarItem.DropDownItems.Add(CreateToolBarItem(btZoomOutAll));
                    toolbarItem.DropDownItems.Add(CreateToolBarItem(btLegend));
                    toolbarItem.DropDownItems.Add(CreateToolBarItem(btOrientation));

                    ToolStripMenuItem legendItem = new ToolStripMenuItem(Resources.Legend);
                    ToolStripMenuItem formatItem = new ToolStripMenuItem(Resources.Recorder_OnlyNames, null, OnLegendFormat);
                    formatItem.Checked = LegendFormat == LegendFormat.Names;
                    formatItem.Tag = LegendFormat.Names;
                    legendItem.DropDownItems.Add(formatItem);

                    formatItem = new ToolStripMenuItem(Resources.Recorder_NamesAndValuesWithDefaultFormatting, null, OnLegendFormat);
                    formatItem.Checked = LegendFormat == LegendFormat.NamesAndValuesWithDefaultFormatting;
                    formatItem.Tag = LegendFormat.NamesAndValuesWithDefaultFormatting;
                    legendItem.DropDownItems.Add(formatItem);

                    formatItem = new ToolStripMenuItem(Resources.Recorder_NamesAndValuesWithCustomFormatting, null, OnLegendFormat);
                    formatItem.Checked = LegendFormat == LegendFormat.NamesAndValuesWithCustomFormatting;
                    formatItem.Tag = LegendFormat.NamesAndValuesWithCustomFormatting;
                    legendItem.DropDownItems.Add(formatItem);

                    formatItem = new ToolStripMenuItem(Resources.Recorder_Custom, null, OnLegendFormat);
                    formatItem.Checked = LegendFormat == LegendFormat.Custom;
                    formatItem.Tag = LegendFormat.Custom;
                    legendItem.DropDownItems.Add(formatItem);

                    contextMenu.Items.Add(legendItem);

                    if (!AnalyzerMode)
                    {
                        item = new ToolStripMenuItem(Resources.Recorder_ShowSignalBars, null, OnShowSignalBars);
                        item.Checked = Config.ShowSignalBars;
                        item.Tag = sender;
                        contextMenu.Items.Add(item);
                    }

                    if (XAxis is IZoomButtonAxis zoomAxis)
                    {
                        item = new ToolStripMenuItem(Resources.Recorder_ShowXButtons, null, OnShowXAxisButtons);
                        item.Tag = zoomAxis;
                        item.Checked = zoomAxis.ZoomButtonOptions.Enabled;
                        contextMenu.Items.Add(item);
                    }
                    bSep = true;
                }

                // The marker grid toggle is offered only in Manual mode, even while the view is
                // locked.
                if (markerGridVisibility == MarkerGridVisibility.Manual)
                {
                    item = new ToolStripMenuItem(Resources.Recorder_ShowMarkerGrid, null, OnManualMarkerGridChange);
                    item.Checked = bManualMarkerGridVisible;
                    item.Tag = sender;
                    contextMenu.Items.Add(item);
                    bSep = true;
                }

                if (!bLocked)
                {
                    if (bSep)
                        contextMenu.Items.Add(new ToolStripSeparator());
                    item = new ToolStripMenuItem(Resources.Recorder_Properties, Icons.Gui.Standard.Images.Settings(16), OnShowProperties);
                    item.Tag = sender;
                    contextMenu.Items.Add(item);
                    bSep = true;
                }

                // Removes a trailing separator when no item was added after it.
                if (!bSep && contextMenu.Items.Count > 0)
                    contextMenu.Items.RemoveAt(contextMenu.Items.Count - 1);
            }

            CustomizeContextMenu(sender, contextMenu);

            if (contextMenu.Items.Count > 0)
                contextMenu.Show(screenPt);
        }

        /// <summary>
        /// Adds the fixed-height, equal-spacing and fix-all commands for a graph; each item's Tag
        /// is that graph.
        /// </summary>
        private void AddHeightContextMenuCommands(Graph graph)
        {
            contextMenu.Items.Add(new ToolStripSeparator());
            ToolStripMenuItem item = new ToolStripMenuItem(Resources.Recorder_FixedGraphHeight, null, OnFixedGraphHeightMenu);
            item.Tag = graph;
            item.Checked = graph.forcedHeight != 0;
            contextMenu.Items.Add(item);
            item = new ToolStripMenuItem(Resources.Recorder_SpaceGraphsEqually, null, OnSpaceGraphsEquallyMenu);
            item.Tag = graph;
            contextMenu.Items.Add(item);
            item = new ToolStripMenuItem(Resources.FixAllGraphsToCurrentHeight, null, OnSpaceGraphHeightToCurrentGraph);
            item.Tag = graph;
            contextMenu.Items.Add(item);
        }

        /// <summary>
        /// Menu mirror of a toolbar button: checked while the button is visible and disabled while
        /// the toolbar is hidden. The button is kept in Tag for ToolBarItemClicked.
        /// </summary>
        protected ToolStripMenuItem CreateToolBarItem(ToolStripItem button)
        {
            return new ToolStripMenuItem(button.Text, button.Image, ToolBarItemClicked)
            {
                Checked = button.Visible,
                Enabled = Config.ShowToolbar,
                Tag = button
            };
        }

        /// <summary>
        /// Compares the accessible name of the focused item with the Show Toolbar text, so the
        /// check depends on those two strings being equal.
        /// </summary>
        private void DropDown_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            AccessibleObject focused = ((ToolStripDropDownMenu)sender).AccessibilityObject?.GetFocused();
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked && focused?.Name != Resources.Recorder_ShowToolbar)
                e.Cancel = true;
        }

        /// <summary>
        /// Hook for derived managers, called with the finished menu just before it is shown.
        /// </summary>
        protected virtual void CustomizeContextMenu(object sender, ContextMenuStrip contextMenu)
        {
        }

        #endregion

        #region properties dialog

        /// <summary>
        /// Raises PropertiesApplied with a null first argument. LoadFromXml also calls it after
        /// loading.
        /// </summary>
        public virtual void ApplyProperties()
        {
            PropertiesApplied?.Invoke(null, this);
        }

        private void OnShowProperties(object sender, EventArgs e)
        {
            ShowPropertiesInternal(sender);
        }

        /// <summary>
        /// Opens the modal properties dialog with live updates suspended. Returns true only when
        /// the user confirms with OK and the view still exists.
        /// </summary>
        public bool ShowPropertiesInternal(object sender)
        {
            bool result = false;
            SuspendRealTime();
            bPropertiesShown = true;
            BeforePropertiesShown?.Invoke(null, this);
            try
            {
                using (PropertiesForm form = new PropertiesForm(this, preferencesAccessible, ViewHost))
                {
                    form.Height = 600;
                    // A menu click carries its target in Tag; otherwise the sender itself is the
                    // data source.
                    form.LoadDatasource(sender is ToolStripMenuItem menuItem ? menuItem.Tag : sender);
                    // A menu click passes its Tag as the data source, which lets
                    // OnConvertToTraversingVector pass the new 2D graph straight in.
                    result = form.ShowDialog(this) == DialogResult.OK;
                }
                // The dialog may close the view; after disposal the layout must not run.
                if (IsDisposed)
                    return false;
                DoLayout();
            }
            catch (Exception ex)
            {
                garroVik.DebugFormat(ex.ToString());
            }
            // Reset and resume run even after an exception, so the suspend taken above is always
            // released.
            bPropertiesShown = false;
            HandleStaticVisibility();
            ResumeRealTime();
            RelayoutNeeded = true;
            return result;
        }

        /// <summary>
        /// Applies fixed visibility ids after the dialog closes, so channels set to always visible
        /// or always hidden take effect without waiting for a time step.
        /// </summary>
        protected void HandleStaticVisibility()
        {
            if (XAxis == null)
                return;

            foreach (Graph g in XAxis.graphs)
            {
                foreach (YAxis y in g.yAxises)
                {
                    foreach (ChannelRef ch in y.channelRefs)
                    {
                        if (ch.IsUsingDynamicVisibility)
                            continue;
                        // Sets visibility only for channels with a fixed visible or invisible id;
                        // dynamic ones are driven by AdvanceTime.
                        if (ch.DynamicVisibilityId == Util.VisibleId)
                            ch.IsVisible = true;
                        else if (ch.DynamicVisibilityId == Util.InvisibleId)
                            ch.IsVisible = false;
                    }
                }
            }
        }

        public event Action<PropertiesForm, object> ProvideCustomPropertiesEvent;

        /// <summary>
        /// Raises PropertiesShown with the dialog's first base node, then passes the form and data
        /// source on to ProvideCustomPropertiesEvent.
        /// </summary>
        internal void OnProvideCustomPropertiesEvent(PropertiesForm form, object dataSource)
        {
            PropertiesShown?.Invoke(form.BaseNodes[0], this);
            ProvideCustomPropertiesEvent?.Invoke(form, dataSource);
        }

        #endregion

        #region context menu handlers

        protected void OnShowToolbar(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            // The item still shows the old check state, so it is inverted.
            graphManConfig.ShowToolbar = !item.Checked;
            DoLayout();
        }

        /// <summary>
        /// The menu item is toggled by hand here. The button follows it, and the choice is stored
        /// under the button's Tag.
        /// </summary>
        protected void ToolBarItemClicked(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            ToolStripItem button = (ToolStripItem)item.Tag;
            item.Checked = !item.Checked;
            if (button.Tag is string tag)
                toolbarButtonVisibility[tag] = item.Checked;
            button.Visible = item.Checked;
        }

        /// <summary>
        /// Unlike ApplyCustomLegendSettings, this leaves the text-signal subscription alone; the
        /// menu offers only four formats.
        /// </summary>
        protected void OnLegendFormat(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            LegendFormat = (LegendFormat)item.Tag;
            CustomLegend.SetFormatString(LegendFormat == LegendFormat.Custom ? graphManConfig.CustomLegendString : null);
            DoLayout();
            InvalidateLegends();
        }

        protected void OnShowSignalBars(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            // As in OnShowToolbar, the item still shows its old state, so the value is inverted.
            graphManConfig.ShowSignalBars = !item.Checked;
            DoLayout();
        }

        /// <summary>
        /// A graph scales all its axes. A y axis scales only while y axes are not disabled.
        /// </summary>
        protected void OnAutoScaleMenu(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item.Tag is Graph graph)
            {
                graph.AutoScale();
                return;
            }
            if (item.Tag is YAxis yAxis && !Config.DisableYAxes)
                yAxis.AutoScale();
        }

        protected void OnAutoColorMenu(object sender, EventArgs e)
        {
            if ((sender as ToolStripMenuItem).Tag is Graph graph)
            {
                graph.AutoColorChannels();
                Invalidate(true);
            }
        }

        /// <summary>
        /// Removes a whole graph with its channels, or a single y axis, and lays out afterwards.
        /// </summary>
        protected void OnRemoveMenu(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item.Tag is Graph graph)
            {
                RemoveGraph(graph, true);
                DoLayout();
                return;
            }
            if (item.Tag is YAxis yAxis)
            {
                yAxis.Graph.RemoveYAxis(yAxis, true);
                DoLayout();
            }
        }

        /// <summary>
        /// Checking it freezes the graph's current height. Unchecking it returns the graph to the
        /// shared height.
        /// </summary>
        protected void OnFixedGraphHeightMenu(object sender, EventArgs e)
        {
            if (!(sender is ToolStripMenuItem item))
                return;
            if (item.Tag is Graph graph)
            {
                // Toggles: a fixed height is released with a relayout; otherwise the current
                // height is fixed, and no relayout is needed.
                if (graph.forcedHeight != 0)
                {
                    graph.forcedHeight = 0;
                    DoLayout();
                    return;
                }
                graph.forcedHeight = graph.rectAll.Height;
            }
        }

        protected void OnSpaceGraphsEquallyMenu(object sender, EventArgs e)
        {
            AutoSizeAllGraphs();
        }

        /// <summary>
        /// Example: choosing this on a 180 px graph fixes every graph at 180 px.
        /// </summary>
        protected void OnSpaceGraphHeightToCurrentGraph(object sender, EventArgs e)
        {
            if (!(sender is ToolStripMenuItem item))
                return;
            if (item.Tag is Graph graph)
            {
                foreach (Graph g in Graphs)
                    g.forcedHeight = graph.rectAll.Height;
                DoLayout();
            }
        }

        /// <summary>
        /// A y axis restores its manual or visual scale, and an x axis its manual scale.
        /// </summary>
        protected void OnRestoreManualScaleMenu(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item.Tag is YAxis yAxis)
            {
                yAxis.RestoreManualOrVisualScale();
                return;
            }
            if (item.Tag is XAxis axis)
                axis.RestoreManualScale();
        }

        /// <summary>
        /// The item still shows its old check state. Checked means fixed, so scrolling becomes
        /// true; unchecked means scrolling, so the axis becomes fixed.
        /// </summary>
        protected void OnChangeAxisType(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            bool scrolling = item.Checked;
            if (item.Tag is TimeAxis timeAxis)
            {
                TimeAxis.SetScrollingMode(timeAxis, scrolling);
                DoLayout();
                return;
            }
            if (item.Tag is PlrXAxis plrAxis)
            {
                plrAxis.Config.Scrolling = scrolling;
                DoLayout();
            }
        }

        protected void OnShowXAxisButtons(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item.Tag is IZoomButtonAxis zoomAxis)
            {
                // The item still shows the old state, so enabled is its inverse.
                bool enabled = !item.Checked;
                zoomAxis.ZoomButtonOptions.Enabled = enabled;
                DoLayout();
            }
        }

        protected void OnShowDate(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item.Tag is TimeAxis timeAxis)
            {
                // Inverted for the same reason: the check state shows the current value.
                bool showDate = !item.Checked;
                timeAxis.ShowDate = showDate;
                DoLayout();
            }
        }

        /// <summary>
        /// Replaces a two-channel graph with a 2D graph driven by a traversing-vector channel; the
        /// first channel gives the position and the second the value. The properties dialog
        /// decides: OK disposes the old graph, cancel restores it at its index.
        /// </summary>
        protected void OnConvertToTraversingVector(object sender, EventArgs e)
        {
            Graph graph = (sender as ToolStripMenuItem).Tag as Graph;
            List<ChannelRef> channels = new List<ChannelRef>(2);
            graph.GetAllChannelRefs(channels);
            int index = Graphs.IndexOf(graph);
            // The 2D graph is built on the same x axis and at the same index as the graph it
            // replaces.
            Graph2D graph2D = new Graph2D(this, graph.xAxis, index);
            ITraverseVectorChannelRef traverseChannel = null;
            // The traversing vector class depends on the manager and axis type. An HD manager with
            // a non-time axis leaves it null.
            if (this is HdGraphManager)
            {
                if (xAxis is TimeAxis)
                    traverseChannel = new HdTraverseVectorChannelRefTime(HdTraverseVectorChannelRefTime.CreateCompatibleId(channels[0].Id), ViewHost);
            }
            else if (xAxis is PlrLengthAxis)
            {
                traverseChannel = new TraverseVectorChannelRefLength(TraverseVectorChannelRefLength.CreateCompatibleId(channels[0].Id), ViewHost);
            }
            else
            {
                traverseChannel = new TraverseVectorChannelRefTime(TraverseVectorChannelRefTime.CreateCompatibleId(channels[0].Id), ViewHost);
            }
            TraverseVectorConfig config = new TraverseVectorConfig();
            config.PositionChannelId = channels[0].Id;
            config.ValueChannelId = channels[1].Id;
            traverseChannel.ApplyConfiguration(config);
            // The traversing channel is added as the only channel of the 2D graph's first axis.
            graph2D.yAxises[0].AddChannel(traverseChannel as ChannelRef, -1);
            // The source graph is taken out but not disposed. If the user cancels the dialog, it
            // is put back and the new 2D graph is removed.
            Graphs.Remove(graph);
            DoLayout();
            if (ShowPropertiesInternal(graph2D))
            {
                graph.OnRemove(true);
                return;
            }
            if (!IsDisposed)
            {
                Graphs.Insert(index, graph);
                RemoveGraph(graph2D, true);
                DoLayout();
            }
        }

        #endregion

        #region graphs and channels

        /// <summary>
        /// Releases every fixed height, so all graphs share the space again.
        /// </summary>
        public void AutoSizeAllGraphs()
        {
            foreach (Graph g in Graphs)
                g.forcedHeight = 0;
            DoLayout();
        }

        /// <summary>
        /// Colours every graph's channels, repaints, and updates the colours shown in the marker
        /// grid.
        /// </summary>
        public void AutoColorChannels()
        {
            foreach (Graph g in Graphs)
                g.AutoColorChannels();
            Invalidate(true);
            markerGrid.UpdateColors();
        }

        /// <summary>
        /// Changing it only toggles the overlay windows. AdvanceTime reads the flag to skip updates
        /// while the view is hidden.
        /// </summary>
        public bool Hidden
        {
            get { return hidden; }
            set
            {
                if (isDisposed)
                    return;
                if (value == hidden)
                    return;
                hidden = value;
                if (overlayManager != null)
                    overlayManager.Visible = !hidden;
            }
        }

        /// <summary>
        /// Adds a channel by id according to the configured add mode: a new graph by default, a new
        /// y axis in the selected graph with Ctrl or NewYAxis, or the selected graph's current axis
        /// with Shift or SingleYAxis. Outside PLR mode, text channels are not added. It is virtual,
        /// so derived managers can change the rules.
        /// </summary>
        public virtual void AddChannel(string id)
        {
            if (!PlrMode)
            {
                IChannelIdParser parser = GraphManViewPlugin.GetChannelIdParser(ViewHost);
                if (parser != null && parser.GetChannelType(id) == ChannelType.Text)
                    return;
            }
            AddChannelMode mode = Preferences.Advanced.AddChannelMode;
            // Ctrl or Shift only count in the Default mode; explicit modes ignore the modifier
            // keys.
            if (mode == AddChannelMode.NewYAxis || (mode == AddChannelMode.Default && (ModifierKeys & Keys.Control) == Keys.Control))
            {
                // newGraph false with newYAxis true: the channel goes to the selected graph on its
                // own axis.
                AddChannel(id, false, true);
                return;
            }
            if (mode == AddChannelMode.SingleYAxis || (mode == AddChannelMode.Default && (ModifierKeys & Keys.Shift) == Keys.Shift))
            {
                ChannelRef channel = ChannelRef.CreateChannelRef(id, ViewHost, ProviderId);
                AddToSelectedGraph(channel, false, true);
                SetSelectedChannel(channel, null);
                return;
            }
            AddChannel(id, true, true);
        }

        public void AddChannel(string id, bool newGraph, bool newYAxis)
        {
            ChannelRef channel = ChannelRef.CreateChannelRef(id, ViewHost, ProviderId);
            AddChannel(channel, newGraph, newYAxis, true);
        }

        /// <summary>
        /// Digital channels never get an axis of their own here. Selection moves to the new channel
        /// only when layout runs.
        /// </summary>
        public void AddChannel(ChannelRef channel, bool newGraph, bool newYAxis, bool bDoLayout = true)
        {
            // Vector channels always need their own 2D graph.
            if (channel is VectorChannelRef)
                newGraph = true;
            if (!newGraph)
                AddToSelectedGraph(channel, !channel.Digital && newYAxis, bDoLayout);
            else
                AddNewGraph(channel, bDoLayout);
            if (bDoLayout)
                SetSelectedChannel(channel, null);
        }

        /// <summary>
        /// Detaches the graphs first, then disposes all their channels in one provider batch.
        /// </summary>
        void IControlView.DeleteAllChannels()
        {
            List<ChannelRef> channels = ClearAllGraphs();
            DataProvider.BeginRemoveReferences();
            foreach (ChannelRef channel in channels)
                channel.Dispose();
            DataProvider.EndRemoveReferences();
        }

        /// <summary>
        /// Detaches every graph and returns its channels; the caller owns them afterwards. No
        /// relayout runs here.
        /// </summary>
        public List<ChannelRef> ClearAllGraphs()
        {
            SuspendLayout();
            List<ChannelRef> channels = new List<ChannelRef>();
            foreach (Graph g in Graphs)
            {
                g.GetAllChannelRefs(channels);
                g.OnRemove(false);
            }
            Graphs.Clear();
            ResumeLayout(false);
            return channels;
        }

        /// <summary>
        /// Creates a 2D graph for a vector channel, or a YT or YL graph otherwise, with
        /// length-based ids choosing the length types. It then optionally lays out and scrolls to
        /// the new graph.
        /// </summary>
        public void AddNewGraph(ChannelRef channel, bool bDoLayout = true)
        {
            SuspendRealTime();
            if (bDoLayout)
                SuspendLayout();
            Graph graph;
            if (channel is VectorChannelRef)
            {
                GraphType graphType = GraphType.T2D;
                if (channel is HdChannelRef && HdChannelTypeEnum.IsLength(HdId.GetType(channel.Id)))
                    graphType = GraphType.L2D;
                Graph2D graph2D = CreateGraph(graphType, -1) as Graph2D;
                graph2D.yAxises[0].AddChannel(channel, -1);
                // The colour axis is scaled right away to the data of the new vector channel.
                graph2D.ColorAxis.AutoScale();
                graph = graph2D;
            }
            else
            {
                GraphType graphType = GraphType.YT;
                if (channel is HdChannelRef && HdChannelTypeEnum.IsLength(HdId.GetType(channel.Id)))
                    graphType = GraphType.YL;
                graph = CreateGraph(graphType, -1);
                // Used as min and max when the channel is null, so the axis gets a fixed range.
                double min = 100.0;
                double max = 100.0;
                channel?.GetMinMax(XAxis.Range, true, out min, out max);
                // The y axis starts with the channel's range over the current x range.
                YAxis yAxis = new YAxis(graph, new ScaleDouble(min, max));
                if (channel != null)
                    yAxis.AddChannel(channel, -1);
            }
            if (bDoLayout)
            {
                ResumeLayout(false);
                DoLayout();
                // In horizontal layouts the scroll targets the last x axis control, so the axis
                // line below the graph comes into view.
                if (IsLayoutHorizontal)
                    scrollPanel.ScrollIntoView(XAxis.controls[XAxis.controls.Count - 1]);
                else
                    scrollPanel.ScrollIntoView(graph.content);
            }
            ResumeRealTime();
        }

        /// <summary>
        /// The target is the selected channel's graph, else the selected graph, else the last
        /// graph. An empty view or a vector channel gets a new graph instead.
        /// </summary>
        public void AddToSelectedGraph(object data, bool newYAxis, bool bDoLayout = true)
        {
            ChannelRef channel = data as ChannelRef;
            if (Graphs.Count == 0 || channel is VectorChannelRef)
            {
                AddNewGraph(channel, bDoLayout);
                return;
            }
            SuspendRealTime();
            if (bDoLayout)
                SuspendLayout();
            Graph graph = SelectedGraph;
            if (selectedChannel?.yAxis != null)
                graph = selectedChannel.yAxis.Graph;
            if (graph == null)
                graph = Graphs[Graphs.Count - 1];

            YAxis yAxis = null;
            if (newYAxis && !channel.Digital)
            {
                // A single empty axis is dropped, and a purely digital one is reused for the first
                // analog channel.
                if (graph.yAxises.Count == 1)
                {
                    YAxis first = graph.yAxises[0];
                    if (first.channelRefs.Count == 0)
                    {
                        // Dropping the empty axis lets the new channel start a fresh one below.
                        graph.RemoveYAxis(first, true, false);
                        if (bDoLayout)
                            ResumeLayout(true);
                    }
                    else if (first.NrAnalog == 0 && first.NrDigital != 0)
                    {
                        yAxis = first;
                    }
                }
                if (yAxis == null)
                {
                    double min, max;
                    channel.GetMinMax(graph.xAxis.Range, true, out min, out max);
                    yAxis = new YAxis(graph, new ScaleDouble(min, max));
                }
            }
            else if (channel.Digital)
            {
                // Digital channels always go on the first axis.
                yAxis = graph.yAxises[0];
            }
            else
            {
                // An analog channel without a new axis joins the selected channel's axis, or the
                // graph's last axis when nothing is selected.
                yAxis = selectedChannel != null ? selectedChannel.yAxis : graph.yAxises[graph.yAxises.Count - 1];
            }
            yAxis.AddChannel(channel, -1);
            if (bDoLayout)
            {
                ResumeLayout(false);
                DoLayout();
                scrollPanel.ScrollIntoView(graph.content);
            }
            ResumeRealTime();
        }

        /// <summary>
        /// Shared by OnBeginDrag and outside callers; it must be paired with HandleEndDrag.
        /// </summary>
        public void HandleBeginDrag()
        {
            SuspendRealTime();
            if (Config.LegendStyle == LegendStyle.Invisible)
                LayoutLegends();
        }

        public void HandleEndDrag()
        {
            ResumeRealTime();
            if (Config.LegendStyle == LegendStyle.Invisible)
                LayoutLegends();
        }

        public event EventHandler Changed;
        public event EventHandler BeginDrag;
        public event EventHandler EndDrag;

        /// <summary>
        /// Gathers every channel id the view uses: graph channels, x axis channels and the legend
        /// text channel. It is virtual, so derived managers can add more.
        /// </summary>
        public virtual void GetChannels(List<string> channels)
        {
            foreach (Graph g in Graphs)
                g.GetAllChannels(channels);
            XAxis?.GetAllChannels(channels);
            if (CustomLegendTextChannel != null)
                channels.Add(CustomLegendTextChannel.Id);
        }

        #endregion

        #region zoom and scale

        /// <summary>
        /// True when any graph is zoomed. It enables the zoom-out button and the menu items.
        /// </summary>
        public virtual bool IsZoomed
        {
            get
            {
                foreach (Graph g in Graphs)
                {
                    if (g.IsZoomed)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Hook for derived managers. The base enables zoom-out-all whenever something is zoomed.
        /// </summary>
        protected virtual bool CanZoomOutAll()
        {
            return IsZoomed;
        }

        /// <summary>
        /// Zooms out each distinct x axis once and every graph once. Graphs that follow each other
        /// on the same axis do not zoom it twice.
        /// </summary>
        public void ZoomOutOneLevel()
        {
            XAxis lastAxis = null;
            foreach (Graph g in Graphs)
            {
                if (g.xAxis != lastAxis)
                {
                    lastAxis = g.xAxis;
                    lastAxis.ZoomOut();
                }
                g.ZoomOut();
            }
            PositionGridMarkers();
        }

        /// <summary>
        /// Fully zooms out every graph, then re-anchors the markers. The Realtime setter calls it
        /// when live mode starts.
        /// </summary>
        public virtual void ZoomOutAll()
        {
            foreach (Graph g in Graphs)
                g.ZoomOutAll();
            PositionGridMarkers();
        }

        /// <summary>
        /// Reapplies each graph's scale mode and lays out only if something requested it.
        /// </summary>
        public void ApplyScaleMode()
        {
            foreach (Graph g in Graphs)
                g.ApplyScaleMode();
            if (RelayoutNeeded)
                DoLayout();
        }

        /// <summary>
        /// Fits every graph's y scales to its data and lays out, since axis widths may change.
        /// </summary>
        public void AutoScaleAll()
        {
            foreach (Graph g in Graphs)
                g.AutoScale();
            DoLayout();
        }

        public void RestoreManualOrVisualScale()
        {
            foreach (Graph g in Graphs)
                g.RestoreManualOrVisualScale();
            XAxis.RestoreManualScale();
        }

        /// <summary>
        /// The x axis is checked only in the manual case.
        /// </summary>
        public bool CanRestoreManualOrVisualScale(bool bManual, bool bVisual)
        {
            foreach (Graph g in Graphs)
            {
                if (g.CanRestoreManualOrVisualScale(bManual, bVisual))
                    return true;
            }
            if (bManual && XAxis.CanRestoreManualScale)
                return true;
            return false;
        }

        /// <summary>
        /// Changing the lock refreshes the toolbar and passes the effective interaction flag to the
        /// marker grid.
        /// </summary>
        public bool Locked
        {
            get { return bLocked; }
            set
            {
                if (bLocked == value)
                    return;
                bLocked = value;
                UpdateToolBarButtons();
                markerGrid?.SetAllowInteraction(AllowInteraction);
            }
        }

        #endregion

        #region xml

        void IView.SaveToXml(XmlTextWriter xmlOut)
        {
            SaveToXml((XmlWriter)xmlOut);
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            SaveToXml(xmlOut, "Recorder");
        }

        /// <summary>
        /// Writes the whole view under rootElement: config values, toolbar visibility, GDI colours
        /// and fonts, interaction and print settings, the x axis and every graph. LoadFromXml reads
        /// the same names back.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut, string rootElement)
        {
            xmlOut.WriteStartElement(rootElement);
            xmlOut.WriteAttributeString("Name", ViewName);
            // Layout version 8. LoadFromXml branches on older numbers (4, 5, 6) for the
            // orientation format, fonts and the place of the x axis.
            xmlOut.WriteAttributeString("Version", "8");
            XmlHelper.AddElement(xmlOut, "Orientation", (int)LayoutType);
            graphManConfig.LayoutMode.SaveToXml(xmlOut, "LayoutMode", true);
            XmlHelper.AddElement(xmlOut, "Smoothing", SmoothingMode == PaintMode.HighQuality);
            XmlHelper.AddElement(xmlOut, "Realtime", Realtime);
            XmlHelper.AddElement(xmlOut, "LegendFormat", (int)graphManConfig.LegendFormat);
            // Kept for older readers; LoadFromXml falls back to it only when LegendFormat is
            // missing.
            XmlHelper.AddElement(xmlOut, "ShowValuesInLegend", graphManConfig.LegendFormat == LegendFormat.NamesAndValuesWithDefaultFormatting);
            XmlHelper.AddElement(xmlOut, "UseCustomTooltip", graphManConfig.UseCustomTooltip);
            XmlHelper.AddElement(xmlOut, "CustomTooltipString", graphManConfig.CustomTooltipString);
            XmlHelper.AddElement(xmlOut, "CustomLegendString", graphManConfig.CustomLegendString);
            Util.SaveChannel(xmlOut, "CustomLegendTextSignal", graphManConfig.CustomLegendTextSignalId, graphManConfig.LegendFormat == LegendFormat.TextSignal);
            XmlHelper.AddElement(xmlOut, "Precision", graphManConfig.NamesAndValuesCustomFormatting_Precision);
            XmlHelper.AddElement(xmlOut, "Width", graphManConfig.NamesAndValuesCustomFormatting_Width);
            XmlHelper.AddElement(xmlOut, "ShowLeadingZeros", graphManConfig.NamesAndValuesCustomFormatting_ShowLeadingZeros);
            XmlHelper.AddElement(xmlOut, "LegendStyle", (int)graphManConfig.LegendStyle);
            XmlHelper.AddElement(xmlOut, "LegendOpacity", graphManConfig.LegendOpacity);
            XmlHelper.AddElement(xmlOut, "UseFixedLegendColorForDigitals", graphManConfig.UseFixedLegendColorForDigitals);
            XmlHelper.AddElement(xmlOut, "LegendColorForDigitals", graphManConfig.LegendColorForDigitals);
            XmlHelper.AddElement(xmlOut, "HideInvisibleSignalsWithDynamicVisibility", graphManConfig.HideInvisibleSignalsWithDynamicVisibility);
            // UpdateTime is stored in milliseconds and MaxIdleTime in seconds; the loader converts
            // back with the same units.
            XmlHelper.AddElement(xmlOut, "UpdateTime", Config.UpdateTime.TotalMilliseconds);
            XmlHelper.AddElement(xmlOut, "MaxIdleTime", graphManConfig.MaxIdleTime.TotalSeconds);
            XmlHelper.AddElement(xmlOut, "ShowSignalBars", graphManConfig.ShowSignalBars);
            XmlHelper.AddElement(xmlOut, "ShowDigitalOnTop", graphManConfig.ShowDigitalOnTop);
            XmlHelper.AddElement(xmlOut, "ShowToolbar", graphManConfig.ShowToolbar);
            XmlHelper.AddElement(xmlOut, "ShowGridLines", graphManConfig.ShowGridLines);
            XmlHelper.AddElement(xmlOut, "ShowGripper", graphManConfig.ShowGripper);
            XmlHelper.AddElement(xmlOut, "ShowYAxis", graphManConfig.ShowYAxis);
            XmlHelper.AddElement(xmlOut, "ShowColorAxis", graphManConfig.ShowColorAxis);
            XmlHelper.AddElement(xmlOut, "MarkerGridVisibility", (int)graphManConfig.MarkerGridVisibility);
            XmlHelper.AddElement(xmlOut, "ManualMarkerGridVisible", bManualMarkerGridVisible);
            markerGrid.SaveToXml(xmlOut);
            XmlHelper.AddElement(xmlOut, "AttachMarkersToXAxis", graphManConfig.AttachMarkersToXAxis);
            XmlHelper.AddElement(xmlOut, "AnchorMarkersOnLeftRightPosition", graphManConfig.AnchorMarkersOnLeftRightPosition);
            XmlHelper.AddElement(xmlOut, "ShowVisibleIcons", graphManConfig.ShowVisibleIcons);
            XmlHelper.AddElement(xmlOut, "AllowTextOverlap", graphManConfig.AllowTextOverlap);
            XmlHelper.AddElement(xmlOut, "DisableYAxes", graphManConfig.DisableYAxes);
            // -1 means no saved time; the loader treats any value of -1 or less as absent.
            XmlHelper.AddElement(xmlOut, "LastKnownTime", graphManConfig.SetLastKnownTime && XAxis != null ? XAxis.LastPosition : -1L);
            XmlHelper.AddElement(xmlOut, "AlwaysShowXAxis", graphManConfig.AlwaysShowXAxis);

            xmlOut.WriteStartElement("ToolbarButtonsVisibility");
            foreach (KeyValuePair<string, bool> entry in toolbarButtonVisibility)
                XmlHelper.AddElement(xmlOut, entry.Key, entry.Value);
            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement("GDI");
            XmlHelper.AddElement(xmlOut, "BackgroundColor", graphManConfig.BackgroundColor);
            XmlHelper.AddElement(xmlOut, "GraphColor", ColorBlendConverter.ConvertToString(graphManConfig.BackColor));
            XmlHelper.AddElement(xmlOut, "GridColor", graphManConfig.GridColor);
            XmlHelper.AddElement(xmlOut, "MinorGridColor", graphManConfig.MinorGridColor);
            XmlHelper.AddElement(xmlOut, "AxisColor", graphManConfig.AxisColor);
            for (int i = 0; i < PrefGraphMan.NrSignalColors; i++)
                XmlHelper.AddElement(xmlOut, "SignalColor_" + i.ToString(), graphManConfig.SignalColors[i]);
            graphManConfig.ScaledAxisFont.SaveToXml("AxisFont", xmlOut);
            graphManConfig.ScaledLegendFont.SaveToXml("LegendFont", xmlOut);
            graphManConfig.ScaledTextFont.SaveToXml("TextFont", xmlOut);
            xmlOut.WriteEndElement();

            UserInteractionSettings.SaveToXml(xmlOut);
            printConfig.SaveToXml(xmlOut);

            if (XAxis != null)
            {
                xmlOut.WriteStartElement("XAxis");
                XAxis.SaveToXml(xmlOut);
                xmlOut.WriteEndElement();
            }

            xmlOut.WriteStartElement("Graphs");
            xmlOut.WriteAttributeString("Count", Graphs.Count.ToString());
            foreach (Graph g in Graphs)
                g.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();

            xmlOut.WriteEndElement();
        }

        public void LoadFromXml(XmlNode xmlIn)
        {
            LoadFromXml(xmlIn, "Recorder");
        }

        /// <summary>
        /// Rebuilds the view from a layout: config values first, then toolbar visibility, colours
        /// and fonts, the x axis and the graphs, then GDI resources, legend format, properties
        /// notification and layout. A saved time finally moves the view to it.
        /// </summary>
        public void LoadFromXml(XmlNode xmlIn, string rootElement)
        {
            // Existing graphs are removed before the root is checked, so a missing root still
            // leaves an empty view.
            ClearAllGraphs();
            XmlNode root = xmlIn[rootElement];
            if (root == null)
                return;

            // Name must exist, or this throws.
            string name = root.Attributes["Name"].Value;
            if (name.Length > 0)
                ViewName = name;

            int version = 1;
            string versionString = root.Attributes["Version"]?.Value;
            // Layouts without a Version attribute are read as version 1.
            if (versionString != null)
                version = int.Parse(versionString);

            // Before version 4 the orientation was stored by enum name; later versions store it as
            // an integer.
            string orientation = XmlHelper.LoadElementString(root, "Orientation", version < 4 ? "RightToLeft" : "0");
            if (version < 4)
                Config.LayoutType = (LayoutType)Enum.Parse(typeof(LayoutType), orientation);
            else
                Config.LayoutType = (LayoutType)int.Parse(orientation);
            Config.LayoutMode.DefaultValue = (int)Config.LayoutType;
            Config.LayoutMode.LoadFromXml(root, "LayoutMode");
            AddDynamicOrientationChannel();
            // Takes the value the binding now holds, which may come from the signal instead of the
            // saved orientation.
            Config.LayoutType = (LayoutType)(int)DynamicLayoutType.CurrentValue;

            Config.ShowDigitalOnTop = XmlHelper.LoadElementBool(root, "ShowDigitalOnTop", false);
            Config.DrawMode = XmlHelper.LoadElementBool(root, "Smoothing", false) ? PaintMode.HighQuality : PaintMode.HighSpeed;
            Config.UseCustomTooltip = XmlHelper.LoadElementBool(root, "UseCustomTooltip", Config.UseCustomTooltip);
            Config.CustomTooltipString = XmlHelper.LoadElementString(root, "CustomTooltipString", Config.CustomTooltipString);
            Config.CustomLegendString = XmlHelper.LoadElementString(root, "CustomLegendString", Config.CustomLegendString);
            string textSignalId = "";
            Util.LoadChannel(root, "CustomLegendTextSignal", ref textSignalId);
            Config.CustomLegendTextSignalId = textSignalId;
            Config.NamesAndValuesCustomFormatting_Precision = XmlHelper.LoadElementInt(root, "Precision", Config.NamesAndValuesCustomFormatting_Precision);
            Config.NamesAndValuesCustomFormatting_Width = XmlHelper.LoadElementInt(root, "Width", Config.NamesAndValuesCustomFormatting_Width);
            Config.NamesAndValuesCustomFormatting_ShowLeadingZeros = XmlHelper.LoadElementBool(root, "ShowLeadingZeros", Config.NamesAndValuesCustomFormatting_ShowLeadingZeros);
            Config.LegendStyle = (LegendStyle)XmlHelper.LoadElementInt(root, "LegendStyle", (int)Config.LegendStyle);
            Config.LegendOpacity = XmlHelper.LoadElementInt(root, "LegendOpacity", Config.LegendOpacity);
            Config.UseFixedLegendColorForDigitals = XmlHelper.LoadElementBool(root, "UseFixedLegendColorForDigitals", Config.UseFixedLegendColorForDigitals);
            Config.LegendColorForDigitals = XmlHelper.LoadElementColor(root, "LegendColorForDigitals", Config.LegendColorForDigitals);
            Config.HideInvisibleSignalsWithDynamicVisibility = XmlHelper.LoadElementBool(root, "HideInvisibleSignalsWithDynamicVisibility", Config.HideInvisibleSignalsWithDynamicVisibility);
            // The default comes from the global preferences, not from the current config.
            Config.UpdateTime = TimeSpan.FromMilliseconds(XmlHelper.LoadElementDouble(root, "UpdateTime", Preferences.GraphMan.UpdateTime.TotalMilliseconds));
            Config.MaxIdleTime = TimeSpan.FromSeconds(XmlHelper.LoadElementDouble(root, "MaxIdleTime", Config.MaxIdleTime.TotalSeconds));
            Config.ShowSignalBars = XmlHelper.LoadElementBool(root, "ShowSignalBars", Config.ShowSignalBars);
            Config.ShowToolbar = XmlHelper.LoadElementBool(root, "ShowToolbar", Config.ShowToolbar);
            Config.ShowGridLines = XmlHelper.LoadElementBool(root, "ShowGridLines", Config.ShowGridLines);
            Config.ShowGripper = XmlHelper.LoadElementBool(root, "ShowGripper", Config.ShowGripper);
            Config.ShowYAxis = XmlHelper.LoadElementBool(root, "ShowYAxis", Config.ShowYAxis);
            Config.ShowColorAxis = XmlHelper.LoadElementBool(root, "ShowColorAxis", Config.ShowYAxis);
            Config.MarkerGridVisibility = (MarkerGridVisibility)XmlHelper.LoadElementInt(root, "MarkerGridVisibility", (int)Config.MarkerGridVisibility);
            bManualMarkerGridVisible = XmlHelper.LoadElementBool(root, "ManualMarkerGridVisible", bManualMarkerGridVisible);
            markerGrid.LoadFromXml(root);
            Config.AttachMarkersToXAxis = XmlHelper.LoadElementBool(root, "AttachMarkersToXAxis", Config.AttachMarkersToXAxis);
            Config.AnchorMarkersOnLeftRightPosition = XmlHelper.LoadElementBool(root, "AnchorMarkersOnLeftRightPosition", Config.AnchorMarkersOnLeftRightPosition);
            Config.ShowVisibleIcons = XmlHelper.LoadElementBool(root, "ShowVisibleIcons", Config.ShowVisibleIcons);
            Config.AllowTextOverlap = XmlHelper.LoadElementBool(root, "AllowTextOverlap", Config.AllowTextOverlap);
            Config.DisableYAxes = XmlHelper.LoadElementBool(root, "DisableYAxes", Config.DisableYAxes);
            // Only whether a time was stored matters for SetLastKnownTime. The value itself is
            // used at the end of loading.
            long lastKnownTime = XmlHelper.LoadElementInt64(root, "LastKnownTime", -1L);
            Config.SetLastKnownTime = lastKnownTime > -1L;
            Config.AlwaysShowXAxis = XmlHelper.LoadElementBool(root, "AlwaysShowXAxis", Config.AlwaysShowXAxis);

            XmlNode visibilityNode = root["ToolbarButtonsVisibility"];
            if (visibilityNode != null)
            {
                // Only known keys are read, so unknown entries in the file are ignored and missing
                // ones become visible.
                foreach (string key in toolbarButtonVisibility.Keys.ToList())
                    toolbarButtonVisibility[key] = XmlHelper.LoadElementBool(visibilityNode, key, true);
            }

            XmlNode gdiNode = root["GDI"];
            Config.BackgroundColor = XmlHelper.LoadElementColor(gdiNode, "BackgroundColor", Config.BackgroundColor);
            Config.BackColor = ColorBlendConverter.ConvertFromString(XmlHelper.LoadElementString(gdiNode, "GraphColor"));
            Config.GridColor = XmlHelper.LoadElementColor(gdiNode, "GridColor", Config.GridColor);
            // A missing minor grid colour defaults to the grid colour at alpha 150.
            Config.MinorGridColor = XmlHelper.LoadElementColor(gdiNode, "MinorGridColor", Color.FromArgb(150, Config.GridColor));
            Config.AxisColor = XmlHelper.LoadElementColor(gdiNode, "AxisColor", Config.AxisColor);
            for (int i = 0; i < PrefGraphMan.NrSignalColors; i++)
                Config.SignalColors[i] = XmlHelper.LoadElementColor(gdiNode, "SignalColor_" + i.ToString(), Config.SignalColors[i]);

            FontConverter fontConverter = new FontConverter();
            // Before version 5 fonts were plain font strings with no scale factor, so the factor
            // is reset to 1. No text font was stored then.
            if (version < 5)
            {
                Config.ScaledAxisFont.InternalFont = (Font)fontConverter.ConvertFromString(XmlHelper.LoadElementString(gdiNode, "AxisFont"));
                Config.ScaledAxisFont.Factor = 1f;
                Config.ScaledLegendFont.InternalFont = (Font)fontConverter.ConvertFromString(XmlHelper.LoadElementString(gdiNode, "LegendFont"));
                Config.ScaledLegendFont.Factor = 1f;
            }
            else
            {
                Config.ScaledAxisFont.LoadFromXml("AxisFont", gdiNode);
                Config.ScaledLegendFont.LoadFromXml("LegendFont", gdiNode);
                Config.ScaledTextFont.LoadFromXml("TextFont", gdiNode);
            }

            UserInteractionSettings.LoadFromXml(root);
            printConfig.LoadFromXml(root);

            // Before version 6 the x axis element could sit deeper in the tree, so any descendant
            // is searched.
            XmlNode xAxisNode = version < 6 ? root.SelectSingleNode("descendant::XAxis") : root["XAxis"];
            if (xAxisNode != null)
                XAxis = Axis.LoadFromXml(xAxisNode, this, null, version) as XAxis;

            // Each graph node is handed to Graph.LoadFromXml together with this manager and the
            // layout version.
            foreach (XmlNode graphNode in root.SelectSingleNode("Graphs").ChildNodes)
                Graph.LoadFromXml(this, graphNode, version);

            using (Graphics gfx = CreateGraphics())
                Gdi.CreateResources(Config, gfx, true);

            // Read last, after graphs and fonts exist. If it is missing, ShowValuesInLegend is
            // read as an int, with 1 as the default.
            int legendFormat = XmlHelper.LoadElementInt(root, "LegendFormat", -1);
            Config.LegendFormat = (LegendFormat)(legendFormat == -1 ? XmlHelper.LoadElementInt(root, "ShowValuesInLegend", 1) : legendFormat);
            ApplyCustomLegendSettings();
            ApplyProperties();
            DoLayout();

            if (!Config.SetLastKnownTime)
                return;

            // Views that accept commands go to the saved time through a timestamp command; other
            // views pause and set the reference time on the zoomed scale.
            if (this is ICommandableView commandableView)
            {
                ScaleTime scale = XAxis.ZoomedScale.Clone() as ScaleTime;
                if (scale == null)
                    return;
                // The saved ticks carry no kind, so ToLocalTime treats them as UTC when
                // converting.
                DateTime localTime = new DateTime(lastKnownTime).ToLocalTime();
                // Centers the view on the saved time: the start is moved back by half the zoomed
                // range.
                commandableView.ExecuteCommand(new TimeStampCommand(localTime - new TimeSpan(scale.Range.Range.Ticks / 2)));
                return;
            }

            if (!(XAxis is IZoomButtonAxis zoomAxis))
                return;
            ITimeScale timeScale = zoomAxis.ZoomedTimeScale;
            if (timeScale == null)
                return;
            // Pausing first keeps live mode from moving the axis away from the restored time.
            Realtime = false;
            timeScale.SetReferenceLocalTime(this, new DateTime(lastKnownTime));
            zoomAxis.ZoomedTimeScale = timeScale;
        }

        /// <summary>
        /// Hook for derived managers. The base knows no custom axes and returns null.
        /// </summary>
        public virtual Axis LoadCustomAxis(XmlNode axisNode, int axisType, Graph graph, int version)
        {
            return null;
        }

        #endregion

        /// <summary>
        /// Creates the toolbar buttons and registers each tagged button as visible;
        /// UpdateToolBarButtons then applies the enabled states. It is virtual, so derived managers
        /// can add buttons. DoLayout attaches the toolbar to the main panel later.
        /// </summary>
        protected virtual void InitializeToolbar()
        {
            toolBar = new ToolStrip();

            toolBar.Dock = DockStyle.None;
            toolBar.Location = new Point(0, 0);
            toolBar.ImageScalingSize = new Size(24, 24);
            toolBar.GripStyle = ToolStripGripStyle.Hidden;
            toolBar.AutoSize = true;
            toolBar.Visible = Config.ShowToolbar;

            toolBar.SizeChanged += new EventHandler(toolBar_SizeChanged);
            toolBar.Click += new EventHandler(toolBar_Click);
            toolBar.MouseUp += new MouseEventHandler(toolBar_MouseUp);

            btStartRealtime = (ToolStripButton)toolBar.Items.Add(Resources.Recorder_StartRealtime_Descr, GdiResources.LargeToolbar.Images[0], new EventHandler(OnStartRealtime));
            btStartRealtime.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btStartRealtime.Tag = "ButtonStartRealtime";
            toolbarButtonVisibility["ButtonStartRealtime"] = true;

            btStopRealtime = (ToolStripButton)toolBar.Items.Add(Resources.Recorder_StopRealtime_Descr, GdiResources.LargeToolbar.Images[1], new EventHandler(OnStopRealtime));
            btStopRealtime.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btStopRealtime.Tag = "ButtonStopRealtime";
            toolbarButtonVisibility["ButtonStopRealtime"] = true;

            btAutoColor = (ToolStripButton)toolBar.Items.Add(Resources.Recorder_AutoColor_Descr, GdiResources.LargeToolbar.Images[2], new EventHandler(OnAutoColor));
            btAutoColor.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btAutoColor.Tag = "ButtonAutoColor";
            toolbarButtonVisibility["ButtonAutoColor"] = true;

            btAutoScale = (ToolStripButton)toolBar.Items.Add(Resources.Recorder_AutoScale_Descr, GdiResources.LargeToolbar.Images[3], new EventHandler(OnAutoScale));
            btAutoScale.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btAutoScale.Tag = "ButtonAutoScale";
            toolbarButtonVisibility["ButtonAutoScale"] = true;
            
            btZoomBetweenMarkers = (ToolStripButton)toolBar.Items.Add(Resources.Recorder_ZoomBetweenMarkers, GdiResources.LargeToolbar.Images[8], new EventHandler(OnZoomBetweenMarkers));
            btZoomBetweenMarkers.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btZoomBetweenMarkers.Tag = "ButtonZoomBetweenMarkers";
            toolbarButtonVisibility["ButtonZoomBetweenMarkers"] = true;

            btRestoreManualOrVisualScale = (ToolStripButton)toolBar.Items.Add(Resources.RestoreScaleBothTooltip, GdiResources.LargeToolbar.Images[16], new EventHandler(OnRestoreManualOrVisualScale));
            btRestoreManualOrVisualScale.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btRestoreManualOrVisualScale.Tag = "ButtonRestoreManualScale";
            toolbarButtonVisibility["ButtonRestoreManualScale"] = true;

            btZoomOut = (ToolStripButton)toolBar.Items.Add(Resources.Recorder_ZoomOut_Descr, GdiResources.LargeToolbar.Images[6], new EventHandler(OnZoomOut));
            btZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btZoomOut.Tag = "ButtonZoomOut";
            toolbarButtonVisibility["ButtonZoomOut"] = true;

            btZoomOutAll = (ToolStripButton)toolBar.Items.Add(Resources.Recorder_ZoomOutAll_Descr, GdiResources.LargeToolbar.Images[7], new EventHandler(OnZoomOutAll));
            btZoomOutAll.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btZoomOutAll.Tag = "ButtonZoomOutAll";
            toolbarButtonVisibility["ButtonZoomOutAll"] = true;

            //Legend Style is a separate button
            btLegend = new ToolStripButton(Resources.Recorder_Legend_Descr, GdiResources.LargeToolbar.Images[9 + (int)Config.LegendStyle], new EventHandler(OnLegendStyleChange));
            btLegend.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolBar.Items.Add(btLegend);
            btLegend.Tag = "ButtonLegend";
            toolbarButtonVisibility["ButtonLegend"] = true;

            // The marker grid button gets no Tag, so its visibility comes from
            // markerGridVisibility alone and it is not listed in the toolbar submenu.
            btMarkerGrid = new ToolStripButton(Resources.Recorder_MarkerGrid_Descr, GdiResources.LargeToolbar.Images[4], new EventHandler(OnManualMarkerGridChange));
            btMarkerGrid.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolBar.Items.Add(btMarkerGrid);

            btOrientation = new ToolStripDropDownButton(Resources.Recorder_Orientation_Descr, GdiResources.LargeToolbar.Images[12 + (int)LayoutType]);
            btOrientation.DisplayStyle = ToolStripItemDisplayStyle.Image;

            ToolStripItem tsi;
            // Each orientation item carries its LayoutType in Tag for OnOrientationChange.
            tsi = btOrientation.DropDownItems.Add(Resources.Recorder_LR, GdiResources.SmallToolbar.Images[0], new EventHandler(OnOrientationChange));
            tsi.ImageScaling = ToolStripItemImageScaling.None;
            tsi.Tag = LayoutType.LeftToRight;
            tsi = btOrientation.DropDownItems.Add(Resources.Recorder_RL, GdiResources.SmallToolbar.Images[1], new EventHandler(OnOrientationChange));
            tsi.Tag = LayoutType.RightToLeft;
            tsi.ImageScaling = ToolStripItemImageScaling.None;
            tsi = btOrientation.DropDownItems.Add(Resources.Recorder_TB, GdiResources.SmallToolbar.Images[2], new EventHandler(OnOrientationChange));
            tsi.Tag = LayoutType.TopToBottom;
            tsi.ImageScaling = ToolStripItemImageScaling.None;
            tsi = btOrientation.DropDownItems.Add(Resources.Recorder_BT, GdiResources.SmallToolbar.Images[3], new EventHandler(OnOrientationChange));
            tsi.Tag = LayoutType.BottomToTop;
            tsi.ImageScaling = ToolStripItemImageScaling.None;
            toolBar.Items.Add(btOrientation);

            btOrientation.Tag = "ButtonOrientation";
            toolbarButtonVisibility["ButtonOrientation"] = true;

            UpdateToolBarButtons();
        }

        private void toolBar_Click(object sender, EventArgs e)
        {
            if (!Focused)
            {
                Focus();
            }
        }

        /// <summary>
        /// A right click on the toolbar opens the same context menu as the view. A locked view that
        /// disallows interaction ignores it.
        /// </summary>
        private void toolBar_MouseUp(object sender, MouseEventArgs e)
        {
            if (bLocked && !bAllowInteraction)
                return;
            if (e.Button == MouseButtons.Right)
            {
                OnShowPopup(this, toolBar.PointToScreen(new Point(e.X, e.Y)));
            }
        }

        /// <summary>
        /// Pins the minimum size to the current size, so the toolbar does not shrink below the size
        /// it last reached.
        /// </summary>
        private void toolBar_SizeChanged(object sender, EventArgs e)
        {
            toolBar.MinimumSize = toolBar.Size;
        }

        /// <summary>
        /// Toggle used by the live-mode context menu item.
        /// </summary>
        internal void OnRealtime(object sender, EventArgs e)
        {
            if (Realtime)
                OnStopRealtime(sender, e);
            else
                OnStartRealtime(sender, e);
        }


        private void OnStartRealtime(object sender, EventArgs e)
        {
            // Updates legend marker index 1 with time 0 and position 0 before going live.
            UpdateLegends(1, 0, 0, false);
            Realtime = true;
        }

        private void OnStopRealtime(object sender, EventArgs e)
        {
            // Markers appear while paused, so they are anchored again after the switch.
            Realtime = false;
            PositionGridMarkers();
        }


        private void OnAutoColor(object sender, EventArgs e)
        {
            AutoColorChannels();
        }

        private void OnZoomOut(object sender, EventArgs e)
        {
            ZoomOutOneLevel();
        }

        private void OnZoomOutAll(Object sender, EventArgs e)
        {
            ZoomOutAll();
        }

        private void OnAutoScale(Object sender, EventArgs e)
        {
            AutoScaleAll();
        }

        /// <summary>
        /// Zooms the plot to the span between X1 and X2. It builds a rectangle in the first graph's
        /// content coordinates for the current orientation, then zooms that graph.
        /// </summary>
        private void OnZoomBetweenMarkers(object sender, EventArgs e)
        {
            if (Graphs.Count == 0)
                return;
            Marker mrk1, mrk2;
            // Orders the markers by time; equal pixels mean nothing to zoom.
            if (gridMarkers[0].Timestamp < gridMarkers[1].Timestamp)
            {
                mrk1 = gridMarkers[0];
                mrk2 = gridMarkers[1];
            }
            else
            {
                mrk1 = gridMarkers[1];
                mrk2 = gridMarkers[0];
            }
            // Markers on the same pixel give nothing to zoom.
            if (mrk1.xPixel == mrk2.xPixel)
                return;
            Graph g = Graphs[0];
            Rectangle rect;
            switch (LayoutType)
            {
                case LayoutType.LeftToRight:
                    {
                        int left = g.rectInner.Left - mrk1.MarkerBounds.Width / 2;
                        // Skips the zoom when the markers already sit on the edges of the plot. In
                        // left-to-right layouts the later marker is on the left.
                        if (mrk2.xPixel == g.rectInner.Left && mrk1.xPixel == g.rectInner.Width + left)
                            return;
                        // Example: markers at 150 and 350 with left = 20 give a zoom rectangle
                        // starting at 130 and 200 px wide.
                        rect = new Rectangle(mrk2.xPixel - left, g.rectInner.Y, mrk1.xPixel - mrk2.xPixel, g.rectInner.Height);
                    }
                    break;
                case LayoutType.RightToLeft:
                    {
                        int left = g.rectInner.Left - mrk1.MarkerBounds.Width / 2;
                        if (mrk1.xPixel == g.rectInner.Left && mrk2.xPixel == g.rectInner.Width + left)
                            return;
                        rect = new Rectangle(mrk1.xPixel - left, g.rectInner.Y, mrk2.xPixel - mrk1.xPixel, g.rectInner.Height);
                    }
                    break;
                case LayoutType.TopToBottom:
                    {
                        int top = g.rectInner.Top - mrk1.MarkerBounds.Height / 2;
                        if (mrk2.xPixel == g.rectInner.Top && mrk1.xPixel == g.rectInner.Height + top)
                            return;
                        rect = new Rectangle(g.rectInner.X, mrk2.xPixel - top, g.rectInner.Width, mrk1.xPixel - mrk2.xPixel);
                    }
                    break;
                case LayoutType.BottomToTop:
                    {
                        int top = g.rectInner.Top - mrk1.MarkerBounds.Height / 2;
                        if (mrk1.xPixel == g.rectInner.Top && mrk2.xPixel == g.rectInner.Height + top)
                            return;
                        rect = new Rectangle(g.rectInner.X, mrk1.xPixel - top, g.rectInner.Width, mrk2.xPixel - mrk1.xPixel);
                    }
                    break;
                default:
                    return;
            }
            // Zooms only the first graph; the x zoom reaches the others through the shared axis,
            // and the y scales are then refit.
            g.ZoomIn(rect);
            AutoScaleAll();
        }

        private void OnRestoreManualOrVisualScale(Object sender, EventArgs e)
        {
            RestoreManualOrVisualScale();
        }

        /// <summary>
        /// Applying LayoutType lays out; the button image is then switched to the chosen
        /// orientation.
        /// </summary>
        private void OnOrientationChange(Object sender, EventArgs e)
        {
            ToolStripItem tsi = sender as ToolStripItem;
            if (tsi != null)
            {
                LayoutType = (LayoutType)tsi.Tag;
                btOrientation.Image = GdiResources.LargeToolbar.Images[12 + (int)LayoutType];
            }
        }

        /// <summary>
        /// Cycles Transparent, Opaque, Invisible and back to Transparent; any other value restarts
        /// at Transparent.
        /// </summary>
        private void OnLegendStyleChange(Object sender, EventArgs e)
        {
            switch (Config.LegendStyle)
            {
                case LegendStyle.Transparent: Config.LegendStyle = LegendStyle.Opaque; break;
                case LegendStyle.Opaque: Config.LegendStyle = LegendStyle.Invisible; break;
                default: Config.LegendStyle = LegendStyle.Transparent; break;
            }

            // Image index 9 + style and 12 + layout rely on the enum order matching the image
            // list.
            btLegend.Image = GdiResources.LargeToolbar.Images[9 + (int)Config.LegendStyle];

            DoLayout();
            InvalidateLegends();
        }

        private void OnManualMarkerGridChange(object sender, EventArgs e)
        {
            bManualMarkerGridVisible = !bManualMarkerGridVisible;
            DoLayout();
        }

        /// <summary>
        /// Applies the lock state, enabled states, images and saved visibility to every toolbar
        /// button. A locked view that disallows interaction disables the whole toolbar and the zoom
        /// buttons and skips the rest. It is virtual, so derived managers can handle their own
        /// buttons.
        /// </summary>
        public virtual void UpdateToolBarButtons()
        {
            if (toolBar == null)
                return;

            btMarkerGrid.Visible = markerGridVisibility == MarkerGridVisibility.Manual;
            // The image index moves up by one while the manual grid is shown.
            btMarkerGrid.Image = GdiResources.LargeToolbar.Images[4 + (bManualMarkerGridVisible ? 1 : 0)];

            if (bLocked && !bAllowInteraction)
            {
                toolBar.Enabled = false;
                if (splitContainer != null)
                {
                    splitContainer.HorizontalButtons.Enabled = false;
                    splitContainer.VerticalButtons.Enabled = false;
                }
                return;
            }

            // Showing or hiding buttons starts a layout; it is blocked until the update finishes.
            bIgnoreLayout = true;
            toolBar.Enabled = true;
            if (splitContainer != null)
            {
                splitContainer.HorizontalButtons.Enabled = true;
                splitContainer.VerticalButtons.Enabled = true;
            }
            if (Graphs.Count > 0)
            {
                // With graphs present, the buttons follow the live state: start is enabled only
                // while paused, stop only while live, and zoom between markers only while paused.
                btStartRealtime.Enabled = !Realtime;
                btStopRealtime.Enabled = Realtime;
                btAutoColor.Enabled = true;
                btAutoScale.Enabled = true;
                btZoomOut.Enabled = IsZoomed;
                btZoomOutAll.Enabled = CanZoomOutAll();
                btZoomBetweenMarkers.Enabled = !Realtime;
                btOrientation.Enabled = !bLocked;
                btOrientation.Image = GdiResources.LargeToolbar.Images[12 + (int)LayoutType];
                btLegend.Enabled = !bLocked;
                btLegend.Image = GdiResources.LargeToolbar.Images[9 + (int)Config.LegendStyle];
            }
            else
            {
                btStartRealtime.Enabled = false;
                btStopRealtime.Enabled = false;
                btAutoColor.Enabled = false;
                btAutoScale.Enabled = false;
                btZoomOut.Enabled = false;
                btZoomOutAll.Enabled = false;
                btZoomBetweenMarkers.Enabled = false;
                btOrientation.Enabled = false;
                btOrientation.Image = GdiResources.LargeToolbar.Images[12 + (int)LayoutType];
                btLegend.Enabled = false;
                btLegend.Image = GdiResources.LargeToolbar.Images[9 + (int)Config.LegendStyle];
            }
            UpdateRestoreButton();

            foreach (ToolStripItem b in toolBar.Items)
            {
                String tag = b.Tag as String;
                if (tag != null)
                {
                    bool visible;
                    if (toolbarButtonVisibility.TryGetValue(tag, out visible))
                        b.Visible = visible;
                    else
                        b.Visible = true;
                }
            }

            // A signal-driven layout cannot be changed by hand.
            if (graphManConfig.LayoutMode != null && graphManConfig.LayoutMode.UseChannel)
            {
                btOrientation.Enabled = false;
            }

            bIgnoreLayout = false;
        }

        /// <summary>
        /// The tooltip names the scale that would be restored: both, manual or visual. With
        /// neither, the button is disabled and keeps the generic text.
        /// </summary>
        private void UpdateRestoreButton()
        {
            if (Graphs.Count == 0)
            {
                btRestoreManualOrVisualScale.Enabled = false;
                return;
            }
            var visualScale = CanRestoreManualOrVisualScale(false, true);
            var manualScale = CanRestoreManualOrVisualScale(true, false);
            if (visualScale && manualScale)
            {
                btRestoreManualOrVisualScale.ToolTipText = Resources.RestoreScaleBothTooltip;
            }
            else if (manualScale)
            {
                btRestoreManualOrVisualScale.ToolTipText = Resources.Recorder_RestoreManual_Descr;
            }
            else if (visualScale)
            {
                btRestoreManualOrVisualScale.ToolTipText = Resources.RestoreScaleVisualTooltip;
            }
            else
            {
                btRestoreManualOrVisualScale.ToolTipText = Resources.RestoreScaleBothTooltip;
            }
            btRestoreManualOrVisualScale.Enabled = visualScale || manualScale;
        }

        #region grid markers

        public bool AllowGridMarkers
        {
            get { return bAllowGridMarkers; }
            set { bAllowGridMarkers = value; }
        }

        /// <summary>
        /// Grid markers are tested before custom ones, so X1 and X2 win where markers overlap.
        /// </summary>
        public Marker GetMarker(System.Drawing.Point p, GraphContent content)
        {
            foreach (Marker m in gridMarkers)
            {
                if (m != null && m.Visible && m.IsOnMarker(p, content))
                    return m;
            }
            foreach (Marker m in customMarkers)
            {
                if (m != null && m.Visible && m.IsOnMarker(p, content))
                    return m;
            }
            return null;
        }
        /// <summary>
        /// Returns the first visible grid marker other than dragMarker, or null when there is none.
        /// </summary>
        public Marker GetCoupledMarker(Marker dragMarker)
        {
            foreach (Marker m in gridMarkers)
            {
                if (m != null && m.Visible && (m != dragMarker))
                    return m;
            }
            return null;
        }

        /// <summary>
        /// bFirstVisible controls X1, and X2 needs both flags. Markers are pixel-bound in live mode
        /// and time-bound while paused when they are attached to the x axis, except on PLR length
        /// axes.
        /// </summary>
        protected void ShowGridMarkers(bool bFirstVisible, bool bNextVisible, bool bForce)
        {
            if (!AllowGridMarkers)
                bFirstVisible = false;
            if (gridMarkers[0] == null)
                return;
            Boolean bPixelBound = true;
            if (!Realtime && !(XAxis is PlrLengthAxis) && Config.AttachMarkersToXAxis)
            {
				bPixelBound = false;
            }

            // Repeating the same state is skipped unless forced.
            if (!bForce && gridMarkers[0].Visible == bFirstVisible && gridMarkers[0].PixelBound == bPixelBound)
                return;
            if (bFirstVisible && bGridMarkersFirstTimeVisible)
            {
                bGridMarkersFirstTimeVisible = false;

                // On the first show, markers are placed at one quarter and three quarters of the
                // width.
                gridMarkers[0].xPixel = IsLayoutHorizontal ? Width / 4 : Height / 4;
                if (gridMarkers.Length > 1)
                {
                    // Example: an 800 px wide view starts X1 at 200 and X2 at 600.
                    gridMarkers[1].xPixel = IsLayoutHorizontal ? (3 * Width) / 4 : (3 * Height / 4);
                }
            }
            for (int i = 0; i < gridMarkers.Length; i++)
            {
                Marker m = gridMarkers[i];
                m.Visible = (i == 0) ? bFirstVisible : (bFirstVisible && bNextVisible);
                m.UpdatePosition(true);
                m.PixelBound = bPixelBound;
                // Hiding X1 returns the legends to name-only display.
                if (m.Name == "X1" && !m.Visible)
                    UpdateLegends(-1, false);
            }
            // The grid is refreshed from the new marker states without forcing.
            markerGrid.UpdateAllData(false);
        }

        /// <summary>
        /// With anchoring on, X1 goes to pixel 0 and X2 to the full width or height, so the markers
        /// sit on the two edges.
        /// </summary>
        public void PositionGridMarkers()
        {
            if (!Config.AnchorMarkersOnLeftRightPosition)
                return;
            if (gridMarkers.Length >= 1 && gridMarkers[0] != null)
            {
                gridMarkers[0].xPixel = 0;
                gridMarkers[0].UpdatePosition(true);
            }
            if (gridMarkers.Length >= 2 && gridMarkers[1] != null)
            {
                gridMarkers[1].xPixel = IsLayoutHorizontal ? Width : Height;
                gridMarkers[1].UpdatePosition(true);
            }
            markerGrid.UpdateAllData(false);
        }

        /// <summary>
        /// Creates X1 and X2 on first use, with their cursors and position handler, visible only
        /// while paused with markers allowed. It then repositions every grid and custom marker.
        /// </summary>
        protected void LayoutMarker()
        {
            if (gridMarkers[0] == null)
            {
                bool rt = !Realtime && AllowGridMarkers;

                Marker m1 = new Marker(this, "X1");
                m1.CustomCursor = GdiResources.cursors[7];
                m1.PositionChanged += OnMarkerPositionChanged;
                m1.Visible = rt;
                gridMarkers[0] = m1;

                Marker m2 = new Marker(this, "X2");
                m2.CustomCursor = GdiResources.cursors[8];
                m2.PositionChanged += OnMarkerPositionChanged;
                m2.Visible = rt;
                gridMarkers[1] = m2;
            }
            foreach (Marker m in gridMarkers)
            {
                m.UpdatePosition(true);
            }
            foreach (Marker m in customMarkers)
            {
                m.UpdatePosition(true);
            }
        }

        /// <summary>
        /// Sends marker moves to the legends, index 0 for X1 and 1 for X2, and to the marker grid
        /// with the marker's slot in gridMarkers.
        /// </summary>
        private void OnMarkerPositionChanged(Marker marker, int xPixel, long timestamp, double scalePos, bool bInteractive)
        {
            switch (marker.Name)
            {
                case "X1":
                    UpdateLegends(0, timestamp, scalePos, ForceUpdateLegend);
                    ForceUpdateLegend = false;
                    break;
                case "X2":
                    // X2 updates legends only when a custom format uses it.
                    if (customLegend.IsValid || customLegendTooltip.IsValid)
                        UpdateLegends(1, timestamp, scalePos, ForceUpdateLegend);
                    break;
            }
            if (IsMarkerGridVisible)
                markerGrid.UpdateMarkerData(Array.IndexOf(gridMarkers, marker), timestamp, scalePos);
        }

        /// <param name="xPixel">Absolute horizontal pixel corrdinate </param>
        public void UpdateLegends(int xPixel, bool force)
        {
            if (LegendStyle == LegendStyle.Invisible)
                return;
            if (XAxis == null)
                return;
            // Only real pixels are shifted, and only when there is a first graph to measure from.
            if (xPixel >= 0 && Graphs.Count > 0)
            {
                if (IsLayoutHorizontal)
                {
                    // Absolute pixels become content-relative. Negative codes (-1, -2) pass
                    // through to the axis unchanged.
                    xPixel -= Graphs[0].content.Left;
                }
                else
                {
                    xPixel -= Graphs[0].content.Top;
                }
            }

            long timestamp;
            double scalePos;
            // The axis turns the pixel or the code into a timestamp and a scale position for the
            // legends.
            XAxis.PixelToScalePosition(xPixel, out timestamp, out scalePos);
            UpdateLegends(0, timestamp, scalePos, force);
        }

        /// <summary>
        /// Refreshes every legend for one marker slot. With the TextSignal format, the legend text
        /// is pulled first, so the legends draw the current text.
        /// </summary>
        protected void UpdateLegends(int markerIndex, long timestamp, double scalePos, bool force)
        {
            if (LegendStyle == LegendStyle.Invisible)
                return;

            if (LegendFormat == LegendFormat.TextSignal)
            {
                UpdateCustomLegendTextSignalFormat(scalePos);
            }

            foreach (Graph g in Graphs)
            {
                if (g.legend != null)
                    g.legend.UpdateLegend(markerIndex, timestamp, scalePos, force);
            }
        }

        /// <summary>
        /// Repositions visible markers without forcing, unlike LayoutMarker.
        /// </summary>
        public void RefreshMarkers()
        {
            foreach (Marker m in gridMarkers)
            {
                if (m != null && m.Visible)
                    m.UpdatePosition(false);
            }
            foreach (Marker m in customMarkers)
            {
                if (m != null && m.Visible)
                    m.UpdatePosition(false);
            }
        }
        /// <summary>
        /// Stores the format. While X1 is hidden, it also refreshes the legends with the name-only
        /// code or the value code for the formats listed in the switch.
        /// </summary>
        public LegendFormat LegendFormat
        {
            get { return graphManConfig.LegendFormat; }
            set
            {
                graphManConfig.LegendFormat = value;

                Marker m = gridMarkers[0];
                if (m != null && !m.Visible)
                {
                    switch (value)
                    {
                        case LegendFormat.Names:
                            UpdateLegends(-1, false);
                            break;
                        case LegendFormat.NamesAndValuesWithDefaultFormatting:
                        case LegendFormat.NamesAndValuesWithCustomFormatting:
                        case LegendFormat.Custom:
                            UpdateLegends(-2, false);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Effective legend style used by all legend drawing and update calls, which can differ
        /// from the configured one.
        /// </summary>
        public LegendStyle LegendStyle
        {
            get
            {
                // An invisible legend is shown transparent while suspended (for example while
                // dragging), unless the properties dialog is open.
                if (Config.LegendStyle == LegendStyle.Invisible &&
                    counterRT > 0 &&
                    !bPropertiesShown)
                    return LegendStyle.Transparent;
                return Config.LegendStyle;
            }
        }


        public MarkerGrid MarkerGrid { get { return markerGrid; } }

        /// <summary>
        /// Adds a named marker without checking the name. GetCustomMarker returns the first marker
        /// with a matching name.
        /// </summary>
        public Marker AddCustomMarker(string name)
        {
            Marker m = new Marker(this, name);
            customMarkers.Add(m);
            return m;
        }
        public Marker GetCustomMarker(string name)
        {
            return customMarkers.Find(m => (m.Name == name));
        }
        /// <summary>
        /// Removes the marker from the list and disposes it; callers must not use it afterwards.
        /// </summary>
        public void RemoveCustomMarker(Marker customMarker)
        {
            customMarkers.Remove(customMarker);
            customMarker.Dispose();
        }

        /// <summary>
        /// Overlay windows are owned by the overlay manager, which draws them above the graphs at
        /// the given z level.
        /// </summary>
        public OverlayWindow CreateOverlayWindow(Rectangle overlayRect, PaintEventHandler paintHandler, int zLevel = 0)
        {
            return overlayManager.CreateOverlayWindow(overlayRect, paintHandler, zLevel);
        }

        /// <summary>
        /// Creates a 2 px rubber band on the overlay manager, in a colour that stands out from the
        /// first chart background colour.
        /// </summary>
        public RubberBand CreateRubberBand(Rectangle bounds, Point origin)
        {
            // Color for inverting the rubber band
            Color backColor = Config.BackColor.Colors[0];
            // Black on black is swapped to white, then adjusted to stay visible against the
            // background.
            Color c = (backColor.ToArgb() == Color.Black.ToArgb()) ? Color.White : Color.Black;
            Color invertColor = PrintHelper.EnsureVisibility(c, backColor);
            return new RubberBand(overlayManager, bounds, origin, invertColor, 2);
        }


        #endregion

        /// <summary>
        /// Repaints each existing legend without laying it out again.
        /// </summary>
        protected void InvalidateLegends()
        {
            foreach (Graph g in Graphs)
            {
                if (g.legend != null)
                    g.legend.Invalidate(false);
            }
        }

        #region idle timer

        /// <summary>
        /// Creates the idle timer on first use and enables it. The Realtime setter calls it when
        /// the view is paused.
        /// </summary>
        private void StartIdleTimer()
        {
            // A zero idle time turns automatic return off; analyzer mode never returns on its own.
            if (graphManConfig.MaxIdleTime.TotalSeconds == 0.0)
                return;
            if (AnalyzerMode)
                return;
            if (idleCheckTimer == null)
            {
                idleCheckTimer = new Timer();
                idleCheckTimer.Interval = 1000;
                idleCheckTimer.Tick += new EventHandler(idleCheckTimer_Tick);
            }
            idleCheckTimer.Enabled = true;
        }

        /// <summary>
        /// Only disables the timer; it is kept for the next pause.
        /// </summary>
        private void StopIdleTimer()
        {
            if (idleCheckTimer != null)
            {
                idleCheckTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Ticks that arrive after disposal are ignored.
        /// </summary>
        private void idleCheckTimer_Tick(object sender, EventArgs e)
        {
            if (isDisposed)
                return;

            // The timer checks once a second and switches back to live mode once the user has been
            // idle for MaxIdleTime.
            if (IdleTimer.GetIdleSeconds(this.idleTickCount) >= graphManConfig.MaxIdleTime.TotalSeconds)
            {
                Realtime = true;
            }
        }

        #endregion

        #region IMultiSourceView Members

        /// <summary>
        /// The main winforms control
        /// </summary>
        public Control MainControl
        {
            // The host embeds this panel rather than the manager control itself.
            get { return mainPanel; }
        }

        /// <summary>
        /// The view name, used for window title tabs wtc.
        /// </summary>
        public string ViewName
        {
            get; set;
        }

        /// <summary>
        /// A string identifying the type of the view.
        /// This can be used from the viewhost to fetch a certain view or to determine if the view was already openend.
        /// NOTE: Please avoid duplicate Ids as they can cause strange results.
        /// </summary>
        public virtual string ViewType => PluginViewType;

        /// <summary>
        /// Is called before closing a view giving the view the opportunity to cancel the close.
        /// Useful if InformationViews or the View has unsaved data.
        /// </summary>
        public static bool CanClose => true;
        #endregion

        #region IView Members

        /// <summary>
        /// Dynamic context menu entries comming from plugins that subcribe to the
        /// <see cref="IGlobalViewEvents">IGlobalViewEvents</see> interface and
        /// override the <see cref="IGlobalViewEvents.GetExtraContextMenu">GetExtraContextMenu</see> method.
        /// </summary>
        public static SortedDictionary<string, EventHandler> ContextMenuEntries => null;

        /// <summary>
        /// Ignored while no graph is selected.
        /// </summary>
        public void GraphSetPlay(bool play)
        {
            if (SelectedGraph != null) Realtime = play;
        }

        public bool GraphGetPlay()
        {
            return SelectedGraph != null && Realtime;
        }

        public void GraphAutoColor()
        {
            AutoColorChannels();
        }

        public void GraphAutoScale()
        {
            AutoScaleAll();
        }
        public void GraphZoomOut(bool all)
        {
            if (all)
                ZoomOutAll();
            else
                ZoomOutOneLevel();
        }

        /// <summary>
        /// Reassigns the same config object, so the Config setter reapplies everything, including
        /// the toolbar visibility.
        /// </summary>
        public bool ShowToolbar { set { Config.ShowToolbar = value; Config = Config; } }

        public void ShowProperties(IWin32Window parent) { OnShowProperties(this, EventArgs.Empty); }

        public event DynamicPropertiesEventHandler BeforePropertiesShown;
        public event DynamicPropertiesEventHandler PropertiesShown;
        public event DynamicPropertiesEventHandler PropertiesApplied;

        #endregion IView Members

        #region tooltip

        public ToolTip ToolTip { get; private set; }

        /// <summary>
        /// Zero initial delay shows tips at once, with fading and animation turned off.
        /// </summary>
        protected void CreateTooltip()
        {
            ToolTip = new ToolTip();
            ToolTip.InitialDelay = 0;
            ToolTip.AutoPopDelay = 0;
            ToolTip.UseFading = false;
            ToolTip.UseAnimation = false;
        }

        #endregion tooltip

        #region access control

        /// <summary>
        /// Setting it refreshes the toolbar and passes the effective flag to the marker grid.
        /// </summary>
        public bool AllowInteraction
        {
            // A view that is not locked always allows interaction.
            get { return bAllowInteraction || !bLocked; }
            set
            {
                bAllowInteraction = value;
                UpdateToolBarButtons();
                markerGrid?.SetAllowInteraction(AllowInteraction);
            }
        }

        /// <summary>
        /// Unlocked views always allow signal changes. Locked views allow them only when
        /// interaction is allowed and the user settings permit it.
        /// </summary>
        public bool AllowChangeSignals => !Locked || (bAllowInteraction && UserInteractionSettings.AllowChangeSignals);

        #endregion

        #region Printing
        /// <summary>
        /// Ratio of printed to on-screen size along the stacking direction, set in PrintTo.
        /// </summary>
        public float PrintScale
        {
            get;
            private set;
        }

        /// <summary>
        /// Lays out and draws the view into the printer rectangle with print colours, then restores
        /// the fixed heights. PostPrint later restores the screen resources and lays out again.
        /// </summary>
        protected override void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            if (printRect.Height <= 0 || printRect.Width <= 0)
                return;
            CreatePrintResources(printGfx);
            // The control takes the print rectangle as its bounds, so the layout below measures
            // against the paper.
            Bounds = printRect;

            // The scale compares the printed size with the on-screen size.
            PrintScale = IsLayoutHorizontal ? ((float)Height) / (float)((Control)this).Height :
                                                        ((float)Width) / (float)((Control)this).Width;
            // Fixed heights are scaled for print and restored afterwards, so screen sizes are
            // kept.
            var save = ScaleFixedHeights(PrintScale);
            // Lays out with the printer Graphics. Printing makes DetermineXAxisPosition keep the
            // axis placement from the measurement pass.
            InternalLayout(printGfx);
            printGfx.FillRectangle(Gdi.brushBackground, printRect);
            foreach (Graph g in Graphs)
                g.Print(printGfx);
            for (int i = 0; i < gridMarkers.Length; ++i)
            {
                if (gridMarkers[i] != null)
                    gridMarkers[i].Print(printGfx);
            }
            XAxis?.Print(printGfx);
            RestoreFixedHeights(save);
        }
        /// <summary>
        /// Restores the screen GDI resources and the screen layout after printing.
        /// </summary>
        protected override void PostPrint()
        {
            base.PostPrint();
            RestoreResources();
            DoLayout();
        }
        /// <summary>
        /// Builds print resources from a config clone: print background and chart colours as a flat
        /// two-stop blend, print axis and grid colours, and signal colours adjusted against the
        /// chart colour.
        /// </summary>
        private void CreatePrintResources(Graphics printGfx)
        {
            // Print colours go on a clone; signal colours are adjusted to stay visible on the
            // chart colour.
            PrefGraphMan temp = Config.Clone();
            temp.BackgroundColor = printConfig.BackColor;
            temp.BackColor = new ColorBlend(2);
            temp.BackColor.Colors[0] = printConfig.ChartColor;
            temp.BackColor.Colors[1] = printConfig.ChartColor;
            temp.BackColor.Positions[0] = 0.0f;
            temp.BackColor.Positions[1] = 1.0f;
            temp.AxisColor = printConfig.AxisColor;
            temp.GridColor = printConfig.GridLinesColor;
            temp.MinorGridColor = printConfig.MinorGridLinesColor;
            for (int i = 0; i < temp.SignalColors.Length; ++i)
            {
                temp.SignalColors[i] = PrintHelper.EnsureVisibility(temp.SignalColors[i], printConfig.ChartColor);
            }
            Gdi.CreateResources(temp, printGfx, printConfig.AllowTransparent);
            foreach (Graph g in Graphs)
                g.content.UpdateGdiResources();
        }

        private void RestoreResources()
        {
            using (Graphics gfx = CreateGraphics())
                Gdi.CreateResources(Config, gfx, true);
            foreach (Graph g in Graphs)
                g.content.UpdateGdiResources();
        }
        /// <summary>
        /// Returns each graph's height before scaling, in list order, for RestoreFixedHeights.
        /// Example: 200 px at scale 1.5 becomes 300; graphs without a fixed height stay at 0.
        /// </summary>
        private System.Collections.Generic.List<int> ScaleFixedHeights(float scaleFactor)
        {
            System.Collections.Generic.List<int> save = new System.Collections.Generic.List<int>(Graphs.Count);
            foreach (Graph g in Graphs)
            {
                save.Add(g.forcedHeight);
                if (g.forcedHeight > 0)
                {
                    g.forcedHeight = (int)(g.forcedHeight * scaleFactor);
                }
            }
            return save;
        }
        private void RestoreFixedHeights(System.Collections.Generic.List<int> savedHeights)
        {
            for (int i = 0; i < savedHeights.Count; ++i)
                Graphs[i].forcedHeight = savedHeights[i];
        }

        #endregion Printing

        #region IScaledView

        /// <summary>
        /// Forwards the wait indicator to the visible button strip, and only when the axis offers
        /// zoom buttons and they are enabled.
        /// </summary>
        public void SetWaitIndicator(bool wait, bool force)
        {
            if (splitContainer == null)
                return;
            if (!(XAxis is IZoomButtonAxis))
                return;
            if (!((IZoomButtonAxis)XAxis).ZoomButtonOptions.Enabled)
                return;
            if (IsLayoutHorizontal)
                splitContainer.HorizontalButtons.SetWaitIndicator(wait, force);
            else
                splitContainer.VerticalButtons.SetWaitIndicator(wait, force);
        }

        /// <summary>
        /// Scales every graph font and the axis, legend, text and marker grid fonts by f. Assigning
        /// Config rebuilds GDI resources and the layout. It is virtual, so derived managers can
        /// scale more.
        /// </summary>
        public virtual void SetScaleFactor(float f)
        {
            foreach (var g in Graphs)
            {
                g.graphConfig.ScaledFont.Factor = f;
            }
            PrefGraphMan temp = Config.Clone();
            temp.ScaledAxisFont.Factor = f;
            temp.ScaledLegendFont.Factor = f;
            temp.ScaledTextFont.Factor = f;
            temp.ScaledMarkerGridFont.Factor = f;

            // Assigning Config rebuilds the fonts and the layout.
            Config = temp;
        }

        /// <summary>
        /// Mirror of SetScaleFactor: resets every factor and reapplies the config.
        /// </summary>
        public virtual void ResetScaleFactor()
        {
            foreach (var g in Graphs)
            {
                g.graphConfig.ScaledFont.ResetFactor();
            }
            PrefGraphMan temp = Config.Clone();
            temp.ScaledAxisFont.ResetFactor();
            temp.ScaledLegendFont.ResetFactor();
            temp.ScaledTextFont.ResetFactor();
            temp.ScaledMarkerGridFont.ResetFactor();

            Config = temp;
        }

        #endregion

        /// <summary>
        /// Refreshes channel data for the new unit system, rebuilds graphs and legends, then
        /// reapplies the scale modes with a relayout.
        /// </summary>
        public void OnUnitSystemChanged()
        {
           
            RefreshClonedData();
            OnChannelsUpdated();
            relayoutNeeded = true;
            ApplyScaleMode();
        }

        private void RefreshClonedData()
        {
            foreach (Graph graph in Graphs)
            {
                foreach (YAxis yAxis in graph.yAxises)
                {
                    foreach (ChannelRef channelRef in yAxis.channelRefs)
                    {
                        channelRef.RefreshClonedData();
                    }
                }
            }
        }

        /// <summary>
        /// Culture-invariant number format, shared across the class.
        /// </summary>
        public static System.Globalization.NumberFormatInfo NI = System.Globalization.NumberFormatInfo.InvariantInfo;
    }
}
