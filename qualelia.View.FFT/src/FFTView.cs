/*
 * Hosts an FFT or cycle view as a Windows Forms control. It holds a toolbar, one main graph run by
 * Manager, and a scrollable column of slave graphs run by AllSlavesManager, all inside an
 * FFTViewSplitContainer that also serves printing. Toolbar and menu handlers act on the single
 * selected graph, mostly by taking settings from a manager, changing them and applying them back.
 * Live data reaches curves and axes through AdvanceTime and AdvanceInspectraTime, and offline data
 * arrives through the Results property. For online hosts a 250 ms timer tracks server connection
 * and running state, and it shares a lock with LoadFromXml.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Threading;
using qualelia.Logging;
using System.Globalization;
using qualelia.Client.View;
using qualelia.Utility;
using cytaRio.Shared.Inspectra;
using qualelia.View.Utility;
using qualelia.View.FFT.LayoutControls;
using qualelia.View.FFT.Properties;
using qualelia.FFT.Managed;
using qualelia.Client.Data;
using qualelia.Utilities;
using cytaRio.Shared;
using System.Linq;
using XmlHelper = qualelia.View.Utility.XmlHelper;
using ValueAxis = qualelia.View.FFT.AxisValue;

namespace qualelia.View.FFT
{
    /// <summary>
    /// FFTView
    /// </summary>
    public class FFTView : CustomPrintControlChild, IMultiSourceView2, IView3, IInnerView, IDisplayResultsView, IInspectraView, IViewWithProperties2, IObservedFFT, ILicensedOptionsView, IFFTViewBackwards, IMaxMemoryPerSignal, IScaledView, ITrackingMarkerInnerView
    {
        /// <summary>
        /// ViewType returns one of these two strings depending on Mode, and the string identifies
        /// the plugin view type to the host.
        /// </summary>
        public static string PluginViewTypeFFT = "FFTView";
        public static string PluginViewTypeCycle = "CycleView";

        /// <summary>
        /// FFT and Cycle are the only values this class tests for. Every alias maps to one of them,
        /// and OneShot, Offline and EFor continue counting after Cycle. Any mode other than FFT
        /// therefore takes the non-FFT branches here: cycle texts and help topic, no time, order or
        /// dynamic slave items, and CycleView as the view type.
        /// </summary>
        public enum ViewMode
        {
            FFT,
            Cycle, Spectrum = FFT, Standard = FFT, fft = FFT, SpectrumMode = FFT, Order = FFT, CyclicProcess = Cycle, OneShot, Offline, EFor
        }

        /// <summary>
        /// One-shot timer started by the add-slave handlers. Its tick opens the properties of the
        /// slave just added, and slaveTypeToAdd tells it which kind that was.
        /// </summary>
        private System.Windows.Forms.Timer addSlaveTimer;
        private Type slaveTypeToAdd;
        /// <summary>
        /// Created lazily by StartIdleTimer and only used while paused, so it stays null until the
        /// first pause with a positive MaxIdleTime.
        /// </summary>
        private System.Windows.Forms.Timer idleTimer;

        /// <summary>
        /// Source of every host service used here: channel parser, help, Inspectra info,
        /// server-connected provider, offline inputs and module numbers. It is also passed to the
        /// curve manager on server state changes.
        /// </summary>
        private readonly IViewHost3 host;

        // timer used to keep track of server connectivity
        private System.Windows.Forms.Timer checkConnectedToServerTimer;
        /// <summary>
        /// Guards the connected/running edge checks in CheckDataServer_tick and the running check
        /// in OnChannelsUpdated, so the two never report state at the same time.
        /// </summary>
        private readonly object checkConnectedToServerLockObject;
        /// <summary>
        /// Last connection and running state seen by CheckDataServer_tick. Both start false, so the
        /// first tick with a connected server and an active curve fires the connected and started
        /// handlers once.
        /// </summary>
        private bool serverConnected = false;
        private bool serverRunning = false;

        /// <summary>
        /// Sentinel reference time of -1. It is the starting value of prevRefInspectra and is also
        /// passed to every curve in ResetCurves.
        /// </summary>
        private const long prevRef = -1;
        /// <summary>
        /// Serializes AdvanceInspectraTime. It is assigned again in the constructor, which yields
        /// an equally fresh lock object before any call can use it.
        /// </summary>
        private readonly object lockObjectAdvanceTime = new object();

        /// <summary>
        /// Main graph manager. Almost every toolbar action, the markers, zones, axes and curves go
        /// through it and its sub-managers.
        /// </summary>
        private readonly Manager manager;
        /// <summary>
        /// Owns every slave graph and table (spectrum, time, slices, scatters, config display)
        /// shown in the scroll panel below the main window.
        /// </summary>
        private readonly AllSlavesManager allSlavesManager;
        private readonly OverlayWindowManager overlayWindowManager;
        /// <summary>
        /// Scroll panel inside the split container that hosts the slave graphs. The add-slave
        /// handlers scroll it to the bottom so a new slave is in view.
        /// </summary>
        private readonly ManualScrollPanel allSlavesScrollPanel;
        private readonly AllSlavesControl allSlavesControl;
        /// <summary>
        /// Container that holds this view and the slave panel. It is the control handed to the host
        /// and used as the print parent.
        /// </summary>
        private readonly FFTViewSplitContainer splitContainer;

        /// <summary>
        /// Set at the start of CustomDispose and never reset. CheckDataServer_tick, idleTimer_Tick
        /// and TryToSelectOneGraph return early once it is true, and DisposedOrDisposing reports it
        /// to other code.
        /// </summary>
        public bool DisposingOrDisposed = false;

        private bool active = false;

        /// <summary>
        /// Toolbar items built by InitToolbar. menuItemTimeGraph, menuItemTimeTable,
        /// menuItemConfigDisplay and btnOrder exist only in FFT mode and stay null otherwise, which
        /// is why later code reaches them through null checks.
        /// </summary>
        private ToolStripButton btnAutoColor;
        private ToolStripButton btnAutoScaleAll;
        private ToolStripButton btnZoomUndo;
        private ToolStripButton btnZoomClear;
        private ToolStripButton btnPlay;
        private ToolStripButton btnPause;
        private ToolStripButton btnManualScale;
        private ToolStripButton btnResetData;
        private ToolStripButton btnAdaptPlanes;
        private ToolStripDropDownButton btnIsometry;
        private CheckedToolStripSplitButton btnMarkers;
        private ToolStripTextBox markerMultiplierTextBox;
        private ToolStripTrackWidthItem trackingWidthItem;
        private ToolStripDropDownButton btnSlaves;
        private ToolStripMenuItem menuItemSpectrumGraph;
        private ToolStripMenuItem menuItemSpectrumTable;
        private ToolStripMenuItem menuItemTimeGraph;
        private ToolStripMenuItem menuItemTimeTable;
        private ToolStripMenuItem menuItemShowMainWindow;
        private ToolStripMenuItem menuItemConfigDisplay;
        private ToolStripButton btnOrder;
        /// <summary>
        /// The dynamic slave menu item whose delete square is under the mouse, or null. MouseMove
        /// sets it, MouseLeave clears it, and Paint reads it to decide whether to draw the
        /// highlight.
        /// </summary>
        private ToolStripMenuItem deletableMenuItem;
        /// <summary>
        /// Edge length in pixels of the delete square at the right end of slice and scatter menu
        /// items. The hover, paint and click tests all derive their geometry from it.
        /// </summary>
        private const int iconSize = 20;

        /// <summary>
        /// Items added by UpdateDynamicMenuItems, including separators and the add-slice and
        /// add-scatter items. They are tracked here so each rebuild can remove exactly what the
        /// last one added, and so dispose can free them.
        /// </summary>
        private readonly List<ToolStripItem> menuItemsBtnSlavesDynamic = new List<ToolStripItem>();

        /// <summary>
        /// Starts empty and is replaced in the constructor by the localized FFT or cycle view name.
        /// </summary>
        public string ViewName { get; set; } = "";

        public ToolStrip Toolbar { get; }

        public Manager Manager { get { return manager; } }
        public AllSlavesManager AllSlavesManager { get { return allSlavesManager; } }
        public OverlayWindowManager OverlayWindowManager { get { return overlayWindowManager; } }

        /// <summary>
        /// Fixed by the constructor argument. Toolbar layout, menu texts, ViewType, Image and
        /// GetCalculationInformation all branch on it.
        /// </summary>
        public ViewMode Mode { get; set; }
        /// <summary>
        /// True when the host replays offline results. An offline host gets the adapt-planes button
        /// instead of play, pause and reset, and it never starts the server timer. It always
        /// reports the server as connected and running.
        /// </summary>
        public bool OfflineHost { get; }
        /// <summary>
        /// Passed on unchanged to Manager and AllSlavesManager.
        /// </summary>
        public bool Plr { get; }

        /// <summary>
        /// Backing field for Hidden. It only changes inside the Hidden setter when the new value
        /// differs.
        /// </summary>
        bool bHidden = false;

        /// <summary>
        /// Deactivating resets the marker manager. Activating makes sure a graph is selected.
        /// </summary>
        public bool Active
        {
            get { return active; }
            set
            {
                active = value;
                // Enabling the toolbar here raises toolbar_EnabledChanged, which refreshes every
                // button state for the current selection.
                Toolbar.Enabled = value;
                manager.VisualizeSubControls(value);
                if (!value)
                {
                    manager.MarkerManager.Reset();
                }
                // Slave activation follows the main manager before selection, so a slave graph can
                // be picked when the main window is hidden.
                allSlavesManager.Active = value;
                if (value)
                {
                    // Runs only on activation, and after the slaves are active, so at least one
                    // visible graph ends up selected.
                    TryToSelectOneGraph();
                }
                Invalidate(false);
            }
        }

        /// <summary>
        /// Clears all data in the main manager, tells the slaves that the paint data of every main
        /// curve changed, and only then runs the actions built with SettingsActions(true, false).
        /// </summary>
        public void ResetAllData()
        {
            manager.ResetAllData();
            SettingsActions actions = new SettingsActions(true, false);
            allSlavesManager.SourcePaintDataUpdated(manager.AcManager.GetAllCurveIds(), false, true, true);
            manager.PerformActions(actions);
        }

        /// <summary>
        /// Reapplies an unchanged copy of the main manager's settings, so everything derived from
        /// them is recomputed after the order changed.
        /// </summary>
        public void OrderChanged()
        {
            ManagerSettings settings = manager.CreateSettings();
            manager.ApplySettings(settings);
        }

        /// <summary>
        /// Offline hosts read stored data and online hosts read live data. The choice follows
        /// OfflineHost, which is fixed at construction.
        /// </summary>
        public IDataRetriever CreateDataRetriever(IChannelInfo info)
        {
            if (OfflineHost)
            {
                return new OfflineDataRetriever(info);
            }
            return new OnlineDataRetriever(info);
        }

        /// <summary>
        /// Created in the constructor from the host. It is only exposed here.
        /// </summary>
        public DelayProvider Provider { get; }

        /// <summary>
        /// Casts the host to IViewHost, so a host object that lacks that interface throws
        /// InvalidCastException here.
        /// </summary>
        public string GetChannelIdFromClipboard(IDataObject data)
        {
            return ((IViewHost)host).GetChannelIdFromClipboard(data);
        }

        /// <summary>
        /// Looked up from the host on every read. The cast of a missing service yields null.
        /// </summary>
        public IChannelIdParser ChannelParser
        {
            get
            {
                return (IChannelIdParser)host.GetService(typeof(IChannelIdParser));
            }
        }

        public IViewHost3 ViewHost3
        {
            get { return host; }
        }

        /// <summary>
        /// The zoom links go both ways between the main AbManager and the spectrum slave's
        /// AbManager, but one way only for AcManager. The server check timer runs only for an
        /// online host.
        /// </summary>
        public FFTView(Boolean bPlrHost, Boolean bOfflineHost, ViewMode mode, IViewHost3 h)
            : base()
        {
            this.Mode = mode;
            // Any mode other than FFT gets the cycle view name.
            ViewName = (mode == ViewMode.FFT) ? Resources.FFTview : Resources.CycleView;
            Plr = bPlrHost;
            OfflineHost = bOfflineHost;
            host = h;
            // Created first because SetPrintParent, the slave scroll panel and later layout all
            // need it.
            splitContainer = new FFTViewSplitContainer(this);
            SetPrintParent(splitContainer);

            // Must exist before the server timer starts, because CheckDataServer_tick locks on it.
            loadFromXMLLockObject = new object();

            overlayWindowManager = new OverlayWindowManager(this);

            this.AllowDrop = true;

            // Built before Manager exists. The toolbar stays disabled until Active becomes true,
            // so no handler can reach the manager too early.
            Toolbar = new ToolStrip();
            InitToolbar();
            Controls.Add(Toolbar);

            Provider = new DelayProvider(h);

            // The main manager and the slave managers are created after the toolbar, because
            // UpdateTextboxAndMultiplierInToolbar and SetSelectedGraph below need both.
            manager = new Manager(this, bPlrHost);
            allSlavesScrollPanel = new ManualScrollPanel(splitContainer);
            allSlavesManager = new AllSlavesManager(this, allSlavesScrollPanel, bPlrHost, false);

            manager.AbManager.OtherZoomSynchronizationSide = allSlavesManager.SpectrumManager.AbManager;
            allSlavesManager.SpectrumManager.AbManager.OtherZoomSynchronizationSide = manager.AbManager;
            manager.AcManager.OtherZoomSynchronizationSide = allSlavesManager.SpectrumManager.AcManager;

            lockObjectAdvanceTime = new object();

            // The tick fires every 250 ms on the UI thread, since this is a Windows Forms timer.
            // It only runs after Start below, so the lock objects are in place by then.
            checkConnectedToServerTimer = new System.Windows.Forms.Timer();
            checkConnectedToServerTimer.Tick += new EventHandler(CheckDataServer_tick);
            checkConnectedToServerTimer.Interval = 250;
            checkConnectedToServerLockObject = new object();
            // start the health check timer, but only if this is not a offline host
            if (!OfflineHost)
                checkConnectedToServerTimer.Start();

            // event linking
            // manger -> allslavemanager
            ServerConnectedEvent += new EventHandler(this.AllSlavesManager.OnServerConnectedEvent);
            // Both events are raised only by CheckDataServer_tick, on connection edges.
            ServerDisconnectedEvent += new EventHandler(this.AllSlavesManager.OnServerDisconnectedEvent);

            // Gives the slaves an initial update, built with ManagerUpdatedObject(true), before
            // any data or selection exists.
            allSlavesManager.ManagerUpdated(new ManagerUpdatedObject(true));

            // The toolbar is already disabled. This mainly resets the marker manager and
            // deactivates the slaves until the host activates the view.
            Active = false;

            // The view listens to its own drag events, so raising BeginDrag or EndDrag pauses or
            // resumes display through HandleBeginDrag and HandleEndDrag.
            BeginDrag += HandleBeginDrag;
            EndDrag += HandleEndDrag;

            // Selects the main manager, which also refreshes the selection-dependent toolbar
            // items.
            SetSelectedGraph(manager);
            UpdateTextboxAndMultiplierInToolbar();

            // Order matters: the scroll panel gets the slave manager, the split container gets the
            // scroll panel, and only then are the panel events subscribed.
            allSlavesScrollPanel.Init(allSlavesManager);
            allSlavesControl = allSlavesManager.AllSlavesControl;
            splitContainer.Init(allSlavesScrollPanel);

            allSlavesScrollPanel.SubscribeEvents();

            // Created but not started. BtnAddSliceSlave, BtnAddScatterSlave and
            // BtnAddConfigDisplaySlave enable it.
            addSlaveTimer = new System.Windows.Forms.Timer();
            addSlaveTimer.Tick += new EventHandler(addSlaveTimer_Tick);
            addSlaveTimer.Interval = 350;

            // The null-conditional call skips registration when the host has no help service.
            // Cycle mode registers a different topic than FFT mode.
            h.GetService<IHelpService>()?.RegisterHelp(this, mode == ViewMode.Cycle ? "iPDA_CycleView" : "iPDA_FftView");
        }

        /// <summary>
        /// Marks the view as disposing first, so timer ticks and selection attempts already queued
        /// return early.
        /// </summary>
        public void CustomDispose(bool disposing)
        {
            if (disposing)
            {
                DisposingOrDisposed = true;

                // unsubscribe events
                ServerConnectedEvent -= new EventHandler(this.AllSlavesManager.OnServerConnectedEvent);
                ServerDisconnectedEvent -= new EventHandler(this.AllSlavesManager.OnServerDisconnectedEvent);

                // The main manager is paused before it and the slave managers are disposed.
                manager.Pause();
                manager.Dispose();
                allSlavesManager.Dispose();

                // Each timer is unhooked, disposed and set to null. BtnAddSliceSlave and
                // addSlaveTimer_Tick check addSlaveTimer for null, so they tolerate a disposed
                // view.
                if (checkConnectedToServerTimer != null)
                {
                    checkConnectedToServerTimer.Tick -= new EventHandler(CheckDataServer_tick);
                    checkConnectedToServerTimer.Dispose();
                    checkConnectedToServerTimer = null;
                }
                if (addSlaveTimer != null)
                {
                    addSlaveTimer.Tick -= new EventHandler(addSlaveTimer_Tick);
                    addSlaveTimer.Dispose();
                    addSlaveTimer = null;
                }

                // Disposed last, after the managers.
                overlayWindowManager.Dispose();
            }
        }

        /// <summary>
        /// The toolbar items and the split container are disposed after the base control.
        /// </summary>
        // The split container that holds this view disposes its children again (so under Mono).
        private bool disposeStarted;

        protected override void Dispose(bool disposing)
        {
            // Dispose can be entered twice through the split container, so a second entry returns
            // at once.
            if (disposeStarted)
                return;
            disposeStarted = true;
            // CustomDispose runs before the base dispose, so DisposingOrDisposed is already set
            // while child controls are torn down.
            CustomDispose(disposing);
            base.Dispose(disposing);
            DisposeAllToolbarItems();
            splitContainer.InternalDispose();
            splitContainer.Dispose();
            // The idle timer is stopped before it is disposed. It may never have been created.
            StopIdleTimer();
            if (idleTimer != null)
            {
                idleTimer.Dispose();
                idleTimer = null;
            }
            (Toolbar.OverflowButton?.DropDown as ToolStripOverflow)?.Dispose();
        }

        /// <summary>
        /// Toolbar layout: an online host starts with play, pause and reset, and an offline host
        /// with adapt planes. After that come colour, scaling and zoom, layout mode, slaves and
        /// markers, the order button in FFT mode only, and the tracking width last.
        /// </summary>
        private void InitToolbar()
        {
            // Kept disabled until Active is set to true, so that the later enable raises
            // toolbar_EnabledChanged.
            Toolbar.Enabled = false;
            Toolbar.AutoSize = true;
            Toolbar.Dock = DockStyle.None;
            Toolbar.Location = new Point(0, 0);
            Toolbar.GripStyle = ToolStripGripStyle.Hidden;
            Toolbar.ImageScalingSize = ResourceSettings.ToolbarImages.ImageSize;
            btnAutoColor = new ToolStripButton(Resources.AutoColor, (Image)ResourceSettings.ToolbarImages.Images[9], new EventHandler(BtnAutoColorClick))
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image
            };
            btnAutoScaleAll = new ToolStripButton(Resources.AutoScaleAllYAxes, (Image)ResourceSettings.ToolbarImages.Images[10], new EventHandler(BtnAutoScaleAllClick))
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image
            };
            // The zoom undo, zoom clear, play and manual scale buttons start disabled. They are
            // switched on by the Update methods once a graph is selected and the toolbar is
            // enabled.
            btnZoomUndo = new ToolStripButton(Resources.ZoomUndo, (Image)ResourceSettings.ToolbarImages.Images[1], new EventHandler(BtnZoomUndoClick))
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Enabled = false
            };
            btnZoomClear = new ToolStripButton(Resources.ZoomClear, (Image)ResourceSettings.ToolbarImages.Images[2], new EventHandler(BtnZoomClearClick))
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Enabled = false
            };
            btnPlay = new ToolStripButton(Resources.Play, (Image)ResourceSettings.ToolbarImages.Images[11], new EventHandler(BtnPlayClick))
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Enabled = false
            };

            btnPause = new ToolStripButton(Resources.Pause, (Image)ResourceSettings.ToolbarImages.Images[12], new EventHandler(BtnPauseClick))
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image
            };
            btnAdaptPlanes = new ToolStripButton(Resources.AdaptPlanesString, qualelia.View.Utility.Properties.Resources.arrow_long_vertical_outline_24, new EventHandler(BtnAdaptPlanesClick))
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image
            };
            // The layout mode dropdown. Its three items are added in a fixed order that
            // UpdateLayoutModeButtons relies on.
            btnIsometry = new ToolStripDropDownButton(Resources.ToggleIsometry, (Image)ResourceSettings.ToolbarImages.Images[3])
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image
            };
            ToolStripItem mnuShowSpectrumInIsometry = new ToolStripMenuItem((Mode == ViewMode.FFT) ? Resources.SingleSpectrum : Resources.SingleCurve, qualelia.View.FFT.Properties.Resources.singlespectrum1, new EventHandler(BtnIsometryClick));
            // Each Tag holds the LayoutMode that BtnIsometryClick applies and that
            // UpdateLayoutModeButtons compares against.
            mnuShowSpectrumInIsometry.Tag = LayoutMode.SingleSpectrum;
            btnIsometry.DropDownItems.Add(mnuShowSpectrumInIsometry);
            mnuShowSpectrumInIsometry.ImageScaling = ToolStripItemImageScaling.None;
            ToolStripItem mnuShowWaterfall = new ToolStripMenuItem(Resources.Waterfall, (Image)ResourceSettings.ToolbarImages.Images[3], new EventHandler(BtnIsometryClick));
            mnuShowWaterfall.Tag = LayoutMode.Waterfall;
            btnIsometry.DropDownItems.Add(mnuShowWaterfall);
            mnuShowWaterfall.ImageScaling = ToolStripItemImageScaling.None;
            ToolStripItem mnuShowContour = new ToolStripMenuItem(Resources.Contour, (Image)ResourceSettings.ToolbarImages.Images[8], new EventHandler(BtnIsometryClick));
            mnuShowContour.Tag = LayoutMode.Contour;
            btnIsometry.DropDownItems.Add(mnuShowContour);
            mnuShowContour.ImageScaling = ToolStripItemImageScaling.None;
            btnMarkers = new CheckedToolStripSplitButton(Resources.ToggleMarkers, (Image)ResourceSettings.ToolbarImages.Images[13], new EventHandler(btnMarkers_ButtonClick))
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image
            };
            // This first item lasts only until the dropdown opens. UpdateMarkerButton clears and
            // rebuilds the list each time.
            btnMarkers.DropDownItems.Add(Resources.AddNewMarker, null, AddNewMarkerClick).ImageScaling = ToolStripItemImageScaling.None;
            btnManualScale = new ToolStripButton(Resources.RestoreManualXYScale, (Image)ResourceSettings.ToolbarImages.Images[0], new EventHandler(BtnManualScaleClick))
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Enabled = false
            };
            btnResetData = new ToolStripButton(Resources.ResetPaintData, (Image)ResourceSettings.ToolbarImages.Images[14], new EventHandler(BtnResetDataClick))
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image,
                Enabled = true
            };
            Image slaveGraphImage = (Image)ResourceSettings.ToolbarImages.Images[15];
            btnSlaves = new ToolStripDropDownButton(Resources.SlavesAndMainWindow, slaveGraphImage)
            {
                DisplayStyle = ToolStripItemDisplayStyle.Image
            };
            // All fixed slave items share BtnSlavesItemClicked, which tells them apart by
            // reference.
            menuItemShowMainWindow = new ToolStripMenuItem(Resources.ToggleMainWindow, null, BtnSlavesItemClicked);
            btnSlaves.DropDownItems.Add(menuItemShowMainWindow);
            menuItemShowMainWindow.ImageScaling = ToolStripItemImageScaling.None;
            btnSlaves.DropDownItems.Add(new ToolStripSeparator());

            menuItemSpectrumGraph = new ToolStripMenuItem((Mode == ViewMode.FFT) ? Resources.ShowSpectrumSlaveGraph : Resources.ShowCycleSlaveGraph, null, BtnSlavesItemClicked);
            btnSlaves.DropDownItems.Add(menuItemSpectrumGraph);
            menuItemSpectrumGraph.ImageScaling = ToolStripItemImageScaling.None;
            menuItemSpectrumTable = new ToolStripMenuItem((Mode == ViewMode.FFT) ? Resources.ShowSpectrumSlaveTable : Resources.ShowCycleSlaveTable, null, BtnSlavesItemClicked);
            btnSlaves.DropDownItems.Add(menuItemSpectrumTable);
            menuItemSpectrumTable.ImageScaling = ToolStripItemImageScaling.None;
            // Time graph, time table and config display items exist only in FFT mode, which is why
            // later code reaches them through null checks.
            if (Mode == ViewMode.FFT)
            {
                menuItemTimeGraph = new ToolStripMenuItem(Resources.ShowTimeSlaveGraph, null, BtnSlavesItemClicked);
                btnSlaves.DropDownItems.Add(menuItemTimeGraph);
                menuItemTimeGraph.ImageScaling = ToolStripItemImageScaling.None;
                menuItemTimeTable = new ToolStripMenuItem(Resources.ShowTimeSlaveTable, null, BtnSlavesItemClicked);
                btnSlaves.DropDownItems.Add(menuItemTimeTable);
                menuItemTimeTable.ImageScaling = ToolStripItemImageScaling.None;
                btnSlaves.DropDownItems.Add(new ToolStripSeparator());
                menuItemConfigDisplay = new ToolStripMenuItem(Resources.ShowConfigDisplay, null, BtnSlavesItemClicked);
                btnSlaves.DropDownItems.Add(menuItemConfigDisplay);
                menuItemConfigDisplay.ImageScaling = ToolStripItemImageScaling.None;
                btnSlaves.DropDownItems.Add(new ToolStripSeparator());
            }

            // These toggle AutoClose so the dropdown stays open while the pointer is inside it.
            btnSlaves.DropDown.MouseLeave += DropDown_MouseLeave;
            btnSlaves.DropDown.MouseEnter += DropDown_MouseEnter;
            // The dynamic slice and scatter items are rebuilt each time the dropdown opens.
            btnSlaves.DropDownOpening += btnSlaves_DropDownOpening;

            // Shows the interactive marker position with four decimals. Enter in the box moves the
            // marker.
            markerMultiplierTextBox = new ToolStripTextBox();
            markerMultiplierTextBox.ToolTipText = string.Empty;
            markerMultiplierTextBox.KeyUp += keyUp_markerMultiplierTextBox;
            markerMultiplierTextBox.KeyPress += markerMultiplierTextBox_KeyPress;
            markerMultiplierTextBox.LostFocus += markerMultiplierTextBox_LostFocus;

            // Hidden or shown by UpdateTrackingWidthItem depending on whether the tracking marker
            // is enabled.
            trackingWidthItem = new ToolStripTrackWidthItem();
            trackingWidthItem.ValueChanged += TrackingWidthValueChanged;

            // Only FFT mode has an order button. In other modes btnOrder stays null.
            if (Mode == ViewMode.FFT)
            {
                btnOrder = new ToolStripButton(Resources.ToggleOrder, (Image)ResourceSettings.ToolbarImages.Images[16], new EventHandler(OrderButtonClicked))
                {
                    DisplayStyle = ToolStripItemDisplayStyle.Image
                };
            }

            // Online hosts get play, pause and reset. Offline hosts get only the adapt-planes
            // button.
            if (!OfflineHost)
            {
                Toolbar.Items.AddRange(new ToolStripItem[] {
                btnPlay, btnPause, new ToolStripSeparator(),
                btnResetData, new ToolStripSeparator()
            });
            }
            else
            {
                Toolbar.Items.AddRange(new ToolStripItem[] {
                btnAdaptPlanes,  
                new ToolStripSeparator(),
                });
            }

            Toolbar.Items.AddRange(new ToolStripItem[] { 
            btnAutoColor, 
            new ToolStripSeparator(),
            btnAutoScaleAll, btnManualScale, btnZoomUndo, btnZoomClear, 
            new ToolStripSeparator(), 
            btnIsometry, 
            new ToolStripSeparator(), 
            btnSlaves, 
            new ToolStripSeparator(), 
            btnMarkers, markerMultiplierTextBox });
            if (btnOrder != null)
            {
                Toolbar.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator(), btnOrder });
            }
            Toolbar.Items.AddRange(new ToolStripItem[] { new ToolStripSeparator(), trackingWidthItem });

            // Rebuilds the marker dropdown from the current selection each time it opens.
            btnMarkers.DropDownOpening += ButtonMarkersOpening;
            Toolbar.Renderer = new SpecialToolStripRenderer();

            // Fixes the multiplier box at 65 pixels wide and keeps its default height.
            markerMultiplierTextBox.Size = new System.Drawing.Size(65, markerMultiplierTextBox.Size.Height);

            // Subscribed after all items exist, so the handler can touch every button.
            Toolbar.EnabledChanged += toolbar_EnabledChanged;
        }

        /// <summary>
        /// Frees every toolbar item, including the dynamic slave items. Items that exist only in
        /// FFT mode are skipped through the null-conditional calls.
        /// </summary>
        private void DisposeAllToolbarItems()
        {
            btnAutoColor?.Dispose();
            btnAutoScaleAll.Dispose();
            btnZoomUndo?.Dispose();
            btnZoomClear?.Dispose();
            btnPlay?.Dispose();
            btnPause?.Dispose();
            btnManualScale?.Dispose();
            btnResetData?.Dispose();
            btnAdaptPlanes?.Dispose();
            btnIsometry?.Dispose();
            btnMarkers?.Dispose();
            markerMultiplierTextBox?.Dispose();
            trackingWidthItem?.Dispose();
            btnSlaves?.Dispose();
            menuItemSpectrumGraph?.Dispose();
            menuItemSpectrumTable?.Dispose();
            menuItemTimeGraph?.Dispose();
            menuItemTimeTable?.Dispose();
            menuItemShowMainWindow?.Dispose();
            menuItemConfigDisplay?.Dispose();
            btnOrder?.Dispose();
            foreach (var item in menuItemsBtnSlavesDynamic)
            {
                item?.Dispose();
            }
        }

        /// <summary>
        /// Runs only when the toolbar becomes enabled. It then brings every button in line with the
        /// current manager state, which may have changed while the toolbar was disabled.
        /// </summary>
        private void toolbar_EnabledChanged(object sender, EventArgs e)
        {
            if (Toolbar.Enabled)
            {
                UpdateAdaptPlanesButton();
                UpdateBtnManualScale();
                UpdateButtonsZoomClearAndManualScale();
                UpdateIsometricButton();
                UpdateMarkerButton();
                UpdatePausePlayButtons();
                UpdateTextboxAndMultiplierInToolbar();
            }
        }

        /// <summary>
        /// Only the FFT mode has slice and scatter slaves. Old dynamic items are unhooked and
        /// removed before the list is rebuilt from the current slaves, so items are never
        /// duplicated.
        /// </summary>
        private void UpdateDynamicMenuItems()
        {
            if (Mode != ViewMode.FFT)
            {
                return;
            }
            // unsubscribe events and delete
            foreach (var item in menuItemsBtnSlavesDynamic)
            {
                // Only items still in the dropdown are unhooked and removed. The list itself is
                // cleared afterwards in one step.
                if (btnSlaves.DropDownItems.Contains(item))
                {
                    // Only slave items carry Paint and mouse handlers. Separators and add items
                    // have none to remove.
                    if (item.Tag is SliceManager || item.Tag is ScatterManager || item.Tag is ConfigDisplayManager)
                    {
                        item.Paint -= menuItemSliceOrScatterGraph_Paint;
                        item.MouseMove -= menuItemSliceOrScatterGraph_MouseMove;
                        item.MouseLeave -= menuItemSliceOrScatterGraph_MouseLeave;
                    }
                    btnSlaves.DropDownItems.Remove(item);
                }
            }
            menuItemsBtnSlavesDynamic.Clear();

            ToolStripMenuItem mi;
            // Rebuild order: one item per slice, a separator if there are any, one item per
            // scatter, another separator if there are any, then the two add items.
            foreach (var item in allSlavesManager.SliceManagers)
            {
                mi = new ToolStripMenuItem(Resources.ShowSliceSlaveGraph + ": " + item.GetMarkerDescription(), null, BtnSlavesItemClicked);
                mi.ImageScaling = ToolStripItemImageScaling.None;
                // The Tag holds the slave's manager. BtnSlavesItemClicked uses it to show, hide or
                // delete that slave, and SetToolstripMenuItemsCheckedState uses it to read the
                // active state.
                mi.Tag = item;
                btnSlaves.DropDownItems.Add(mi);
                menuItemsBtnSlavesDynamic.Add(mi);

                // Slave items get the delete-square handlers, so each one can be removed from the
                // menu itself.
                mi.Paint += menuItemSliceOrScatterGraph_Paint;
                mi.MouseMove += menuItemSliceOrScatterGraph_MouseMove;
                mi.MouseLeave += menuItemSliceOrScatterGraph_MouseLeave;
            }

            if (allSlavesManager.SliceManagers.Count > 0)
            {
                ToolStripSeparator sep = new ToolStripSeparator();
                btnSlaves.DropDownItems.Add(sep);
                menuItemsBtnSlavesDynamic.Add(sep);
            }

            // ScatterManagers
            foreach (var item in allSlavesManager.ScatterManagers)
            {
                mi = new ToolStripMenuItem(Resources.ShowMarkerSpectrumSlaveGraph + ": " + item.GetMarkerDescription(), null, BtnSlavesItemClicked);
                mi.ImageScaling = ToolStripItemImageScaling.None;
                mi.Tag = item;
                btnSlaves.DropDownItems.Add(mi);
                menuItemsBtnSlavesDynamic.Add(mi);

                mi.Paint += menuItemSliceOrScatterGraph_Paint;
                mi.MouseMove += menuItemSliceOrScatterGraph_MouseMove;
                mi.MouseLeave += menuItemSliceOrScatterGraph_MouseLeave;
            }
            if (allSlavesManager.ScatterManagers.Count > 0)
            {
                ToolStripSeparator sep = new ToolStripSeparator();
                btnSlaves.DropDownItems.Add(sep);
                menuItemsBtnSlavesDynamic.Add(sep);
            }

            // add new slices & scatters

            mi = new ToolStripMenuItem(Resources.AddSliceSlave, null, BtnSlavesItemClicked);
            // The Tag holds a Type, not a manager, which is how BtnSlavesItemClicked tells an add
            // item from an existing slave item.
            mi.Tag = typeof(SliceManager);
            // Adding slaves is disabled while the main manager reports it is locked.
            mi.Enabled = !manager.IsLocked();
            btnSlaves.DropDownItems.Add(mi);
            menuItemsBtnSlavesDynamic.Add(mi);

            mi = new ToolStripMenuItem(Resources.AddMarkerSpectrumSlave, null, BtnSlavesItemClicked);
            mi.Tag = typeof(ScatterManager);
            mi.Enabled = !manager.IsLocked();
            btnSlaves.DropDownItems.Add(mi);
            menuItemsBtnSlavesDynamic.Add(mi);
        }

        /// <summary>
        /// Clearing the hover item before the repaint makes Paint draw the cross without its
        /// highlight.
        /// </summary>
        private void menuItemSliceOrScatterGraph_MouseLeave(object sender, EventArgs e)
        {
            deletableMenuItem = null;
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem == null)
            {
                return;
            }
            menuItem.Invalidate();
        }

        /// <summary>
        /// Highlights the delete cross while the pointer is over the 20-pixel square at the right
        /// edge of the item. Items narrower than 40 pixels have no cross.
        /// </summary>
        private void menuItemSliceOrScatterGraph_MouseMove(object sender, MouseEventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem == null)
            {
                return;
            }
            if (menuItem.Bounds.Width < 40)
            {
                return;
            }
            // For a 200-pixel-wide item the square starts at x = 177 and y = 1 and is 20 by 19
            // pixels, so it covers x 177 to 196.
            int left = menuItem.Bounds.Width - iconSize - 3;
            int top = 1;
            Rectangle iconBounds = new Rectangle(new Point(left, top), new Size(iconSize, iconSize - 1));
            ToolStripMenuItem mc = (iconBounds.Contains(e.Location)) ? menuItem : null;
            // Repaints only when the highlighted item changes, not on every mouse move.
            if (mc != deletableMenuItem)
            {
                deletableMenuItem = mc;
                menuItem.Invalidate();
            }
        }

        /// <summary>
        /// Draws the delete cross on the same square the mouse handlers test, with a highlight
        /// while it is hovered.
        /// </summary>
        private void menuItemSliceOrScatterGraph_Paint(object sender, PaintEventArgs e)
        {
            // Uses the paint clip rectangle, so the cross is only drawn when at least 40 pixels
            // are being painted.
            if (e.ClipRectangle.Width < 40)
            {
                return;
            }
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            if (menuItem == null)
            {
                return;
            }
            // For a clip rectangle whose right edge is 200 and top is 0, the square starts at x =
            // 177 and y = 1, the same square the mouse move test uses for an item at the origin.
            int left = e.ClipRectangle.Right - iconSize - 3;
            int top = e.ClipRectangle.Top + 1;
            Rectangle iconBounds = new Rectangle(new Point(left, top), new Size(iconSize, iconSize - 1));
            // The light fill and blue border appear only for the item under the pointer.
            if (deletableMenuItem == menuItem)
            {
                Color myColor = Color.FromArgb(196, 225, 255);
                Brush b = new SolidBrush(myColor);
                e.Graphics.FillRectangle(b, iconBounds);
                iconBounds = new Rectangle(new Point(left, top), new Size(iconSize, iconSize - 1));
                myColor = Color.FromArgb(51, 153, 255);
                Pen p = new Pen(myColor);
                e.Graphics.DrawRectangle(p, iconBounds);
            }
            Rectangle iconRect = iconBounds;
            // Shrinks the 20x19 square by one pixel on each side to 18x17, so the cross image sits
            // inside the border.
            iconRect.Inflate(-1, -1);
            // Disposes the image right after drawing, since a new one is created on each paint.
            Image img = qualelia.Icons.Gui.All.Images.CrossGrey(16);
            try
            {
                e.Graphics.DrawImage(img, iconRect);
            }
            finally
            {
                img?.Dispose();
            }
        }

        /// <summary>
        /// Rebuilds the dynamic items before setting checks, so the checked states cover the items
        /// just created.
        /// </summary>
        private void btnSlaves_DropDownOpening(object sender, EventArgs e)
        {
            UpdateDynamicMenuItems();
            SetToolstripMenuItemsCheckedState();
        }

        /// <summary>
        /// The dropdown stays open while the mouse is inside, so several items can be toggled in a
        /// row.
        /// </summary>
        private void DropDown_MouseLeave(object sender, EventArgs e)
        {
            btnSlaves.DropDown.AutoClose = true;

        }

        private void DropDown_MouseEnter(object sender, EventArgs e)
        {
            // Once the pointer is inside, the dropdown no longer closes on clicks, so several
            // slaves can be toggled in one visit.
            btnSlaves.DropDown.AutoClose = false;
        }

        /// <summary>
        /// Fixed items are identified by reference. Dynamic items are identified through their Tag:
        /// a Type means add a slave, and a manager means show, hide or delete it.
        /// </summary>
        private void BtnSlavesItemClicked(object obj, EventArgs args)
        {
            ToolStripMenuItem sender = obj as ToolStripMenuItem;

            if (sender == menuItemSpectrumGraph)
            {
                BtnShowSpectrumSlaveGraphClick();
            }
            else if (sender == menuItemSpectrumTable)
            {
                BtnShowSpectrumSlaveTableClick();
            }
            else if (sender == menuItemTimeGraph)
            {
                BtnShowTimeSlaveGraphClick();
            }
            else if (sender == menuItemTimeTable)
            {
                BtnShowTimeSlaveTableClick();
            }
            else if (sender == menuItemShowMainWindow)
            {
                BtnShowHideMainWindowClick();
            }
            else if (sender == menuItemConfigDisplay)
            {
                BtnShowHideConfigDisplayClick();
            }
            else if (menuItemsBtnSlavesDynamic.Contains(sender))
            {
                // Add items return early. The add methods have already closed the dropdown, so the
                // check refresh at the end is not needed.
                if ((sender.Tag as Type) == typeof(SliceManager))
                {
                    BtnAddSliceSlave();
                    return;
                }
                else if ((sender.Tag as Type) == typeof(ScatterManager))
                {
                    BtnAddScatterSlave();
                    return;
                }
                else if ((sender.Tag as Type) == typeof(ConfigDisplayManager))
                {
                    BtnAddConfigDisplaySlave();
                    return;
                }
                else
                {
                    // The cross check uses a 4-pixel margin where hover and paint use 3, so a
                    // click in between does not count as delete.
                    Rectangle menuItemRect = sender.Bounds;
                    // For an item whose right edge is 200 the threshold is 176, so a click at
                    // dropdown x = 180 deletes the slave and a click at 150 toggles it.
                    int left = menuItemRect.Right - iconSize - 4;
                    if (left > menuItemRect.Left && left < btnSlaves.DropDown.PointToClient(Cursor.Position).X)
                    {
                        // it are the two x-es, delete
                        SlaveGraphManager deleteManager = sender.Tag as SlaveGraphManager;
                        if (deleteManager != null)
                        {
                            // Removal is followed by a menu rebuild, so the deleted slave's item
                            // disappears while the dropdown stays open.
                            allSlavesManager.RemoveSlave(deleteManager);
                        }
                        UpdateDynamicMenuItems();
                    }
                    else
                    {
                        // it wasn't the x
                        SliceManager manager = sender.Tag as SliceManager;
                        if (manager != null)
                        {
                            BtnShowSliceSlaveGraphClick(manager);
                        }
                        else
                        {
                            ScatterManager scatterManager = sender.Tag as ScatterManager;
                            if (scatterManager != null)
                            {
                                BtnShowScatterSlaveGraphClick(scatterManager);
                            }
                        }
                    }
                }
            }

            // Keeps the menu open after a toggle and repaints all items with their new checked
            // state.
            btnSlaves.DropDown.AutoClose = false;
            SetToolstripMenuItemsCheckedState();
            menuItemSpectrumGraph.Invalidate();
            menuItemSpectrumTable.Invalidate();
            menuItemTimeGraph?.Invalidate();
            menuItemTimeTable?.Invalidate();
            menuItemConfigDisplay?.Invalidate();
            foreach (var item in menuItemsBtnSlavesDynamic)
            {
                item.Invalidate();
            }
            menuItemShowMainWindow.Invalidate();
        }

        /// <summary>
        /// Checks follow the live state of the main window and of each slave. Separators and add
        /// items among the dynamic entries carry no manager and are skipped.
        /// </summary>
        private void SetToolstripMenuItemsCheckedState()
        {
            menuItemShowMainWindow.Checked = !manager.LayoutManager.MainWindowInvisible;
            menuItemSpectrumGraph.Checked = allSlavesManager.SpectrumSlaveGraphIsActive();
            menuItemSpectrumTable.Checked = allSlavesManager.SpectrumSlaveTableIsActive();
            if (menuItemTimeGraph != null)
                menuItemTimeGraph.Checked = allSlavesManager.TimeSlaveGraphIsActive();
            if (menuItemTimeTable != null)
                menuItemTimeTable.Checked = allSlavesManager.TimeSlaveTableIsActive();
            if (menuItemConfigDisplay != null)
                menuItemConfigDisplay.Checked = allSlavesManager.ConfigDisplaySlaveIsActive();
            foreach (var item in menuItemsBtnSlavesDynamic)
            {
                ToolStripMenuItem mnuItem = item as ToolStripMenuItem;
                if (mnuItem != null)
                {
                    SliceManager sM = item.Tag as SliceManager;
                    if (sM != null)
                    {
                        mnuItem.Checked = sM.Active;
                    }
                    else
                    {
                        ScatterManager scM = item.Tag as ScatterManager;
                        if (scM != null)
                        {
                            mnuItem.Checked = scM.Active;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Public so the dropdown can also be refreshed from outside. It only forwards to
        /// UpdateMarkerButton.
        /// </summary>
        public void ButtonMarkersOpening(object sender, EventArgs e)
        {
            UpdateMarkerButton();
        }

        /// <summary>
        /// Rebuilt each time the dropdown opens, so the items match the selected graph and the lock
        /// state. Speed-marker items appear only for the main or spectrum-slave selection.
        /// </summary>
        public void UpdateMarkerButton()
        {
            btnMarkers.DropDownItems.Clear();

            manager.MarkerManager.CreateSettings();
            IGraphManager graphManager = GetSelectedIManager() as IGraphManager;

            // The marker button is shown only when the selected graph is a graph manager that
            // supports interactive markers.
            btnMarkers.Visible = graphManager != null && graphManager.IsInteractiveMarkerSupported();

            if (graphManager != null)
            {
                ToolStripItem centerMenuItem = btnMarkers.DropDownItems.Add(Resources.CenterCurrentOnView, null, CenterCurrentOnViewClick);
                centerMenuItem.ImageScaling = ToolStripItemImageScaling.None;
                // Tags tie each item to the graph it acts on when clicked.
                centerMenuItem.Tag = graphManager;

                ToolStripItem configMarkersItem = btnMarkers.DropDownItems.Add(Resources.ConfigureMarkers, null, ConfigureMarkersClick);
                configMarkersItem.ImageScaling = ToolStripItemImageScaling.None;
                configMarkersItem.Tag = manager.MarkerManager;
                // Marker configuration is disabled while the main manager is locked.
                configMarkersItem.Enabled = !manager.IsLocked();

                // The checked state comes from whichever marker manager serves the selection: the
                // main manager for the main and spectrum graphs, or the time or slice slave's own
                // manager.
                if ((graphManager == manager) || (graphManager == allSlavesManager.SpectrumManager))
                {
                    btnMarkers.Checked = manager.MarkerManager.InteractiveMarkerActive;

                }
                else if (graphManager == allSlavesManager.TimeManager)
                {
                    btnMarkers.Checked = allSlavesManager.TimeManager.MarkerManager.Enabled;
                }
                else
                {
                    SliceManager sliceManager = graphManager as SliceManager;
                    if (sliceManager != null)
                    {
                        btnMarkers.Checked = sliceManager.MarkerManager.Enabled;
                    }
                }

                // Speed marker items are built only for the main window and the spectrum slave,
                // because both use the main marker manager.
                if ((graphManager == manager) || (graphManager == allSlavesManager.SpectrumManager))
                {
                    bool speedMarkerExists = manager.MarkerManager.HasSpeedMarker();
                    btnMarkers.DropDownItems.Add(new ToolStripSeparator());
                    ToolStripItem addSpeedMarkerItem = btnMarkers.DropDownItems.Add(Resources.AddSpeedMarker, null, AddSpeedMarkerClick);
                    addSpeedMarkerItem.ImageScaling = ToolStripItemImageScaling.None;
                    addSpeedMarkerItem.Tag = graphManager;
                    Curve syncCurve = manager.AcManager.GetSynchronizationCurve();
                    // A speed marker can be added only when there is none yet and the
                    // synchronization curve is an Inspectra curve with an order channel.
                    addSpeedMarkerItem.Enabled = (syncCurve != null && syncCurve.IsInspectraCurve == true && !string.IsNullOrEmpty(syncCurve.SpectrumCalculationInfo?.OrderChannel) && !speedMarkerExists);
                    ToolStripItem removeSpeedMarkerItem = btnMarkers.DropDownItems.Add(Resources.RemoveSpeedMarker, null, RemoveSpeedMarkerClick);
                    removeSpeedMarkerItem.ImageScaling = ToolStripItemImageScaling.None;
                    removeSpeedMarkerItem.Tag = graphManager;
                    // Remove is enabled only when a speed marker already exists, so add and remove
                    // are never both enabled.
                    removeSpeedMarkerItem.Enabled = speedMarkerExists;
                }
            }
        }

        /// <summary>
        /// Goes through the ShowToolbar setter, which also stores the choice in the general
        /// settings and requests a full layout.
        /// </summary>
        public void SwitchToolbarVisibility()
        {
            ShowToolbar = !ShowToolbar;
        }

        /// <summary>
        /// Always recolours the main manager's curves, whatever graph is selected.
        /// </summary>
        void BtnAutoColorClick(object sender, EventArgs e)
        {
            manager.AutoColor();
        }

        /// <summary>
        /// Acts on the selected graph only and does nothing when no graph manager is selected.
        /// </summary>
        public void BtnAutoScaleAllClick(object sender, EventArgs e)
        {
            IGraphManager gr = GetSelectedIManager() as IGraphManager;
            if (gr != null)
            {
                gr.AutoScale(true, false, true, false);
            }
        }

        public void BtnManualScaleClick(object sender, EventArgs e)
        {
            IGraphManager gr = GetSelectedIManager() as IGraphManager;
            if (gr != null)
            {
                gr.ManualScale(true, true, false);
            }
        }

        public void BtnResetDataClick(object sender, EventArgs e)
        {
            ResetAllData();
        }

        /// <summary>
        /// Toggles the spectrum slave graph. When hidden, BeSureAtLeastSomethingIsVisualized may
        /// bring back the main window and a new graph is selected. When shown, it becomes the
        /// selection. The applying flag is passed on inverted.
        /// </summary>
        public void BtnShowSpectrumSlaveGraphClick(bool applying)
        {
            if (allSlavesManager.SpectrumSlaveGraphIsActive())
            {
                allSlavesManager.HideSpectrumSlaveGraph();
                BeSureAtLeastSomethingIsVisualized();
                TryToSelectOneGraph();
            }
            else
            {
                allSlavesManager.ShowSpectrumSlaveGraph(false, false, !applying);
                SetSelectedGraph(manager.View.allSlavesManager.SpectrumManager);
            }
        }

        /// <summary>
        /// Toolbar entry point. It is never in the middle of applying settings, so it passes false.
        /// </summary>
        public void BtnShowSpectrumSlaveGraphClick()
        {
            BtnShowSpectrumSlaveGraphClick(false);
        }

        /// <summary>
        /// Same toggle pattern as the spectrum graph for the spectrum table. Showing the table
        /// selects the spectrum manager.
        /// </summary>
        public void BtnShowSpectrumSlaveTableClick()
        {
            if (allSlavesManager.SpectrumSlaveTableIsActive())
            {
                allSlavesManager.HideSpectrumSlaveTable();
                BeSureAtLeastSomethingIsVisualized();
                TryToSelectOneGraph();
            }
            else
            {
                allSlavesManager.ShowSpectrumSlaveTable(false, false, true);
                SetSelectedGraph(allSlavesManager.SpectrumManager);
            }
        }

        /// <summary>
        /// Same toggle pattern for the time graph. Showing it selects the time manager.
        /// </summary>
        public void BtnShowTimeSlaveGraphClick()
        {
            if (allSlavesManager.TimeSlaveGraphIsActive())
            {
                allSlavesManager.HideTimeSlaveGraph();
                BeSureAtLeastSomethingIsVisualized();
                TryToSelectOneGraph();
            }
            else
            {
                allSlavesManager.ShowTimeSlaveGraph(false, false, true);
                SetSelectedGraph(allSlavesManager.TimeManager);
            }
        }

        /// <summary>
        /// Same toggle pattern for the time table, which also selects the time manager when shown.
        /// </summary>
        public void BtnShowTimeSlaveTableClick()
        {
            if (allSlavesManager.TimeSlaveTableIsActive())
            {
                allSlavesManager.HideTimeSlaveTable();
                BeSureAtLeastSomethingIsVisualized();
                TryToSelectOneGraph();
            }
            else
            {
                allSlavesManager.ShowTimeSlaveTable(false, false, true);
                SetSelectedGraph(allSlavesManager.TimeManager);
            }
        }

        /// <summary>
        /// The new slave's properties dialog opens 350 ms later from addSlaveTimer, after the
        /// layout and scroll have settled.
        /// </summary>
        public void BtnAddSliceSlave()
        {
            // AutoClose was switched off while the pointer was inside, so it is switched back on
            // before the dropdown is hidden explicitly.
            btnSlaves.DropDown.AutoClose = true;
            btnSlaves.HideDropDown();

            // The new slice is appended, which addSlaveTimer_Tick relies on when it takes the last
            // slice as the new one.
            allSlavesManager.AddSliceSlave(null, 0);
            allSlavesScrollPanel?.ScrollToBottom();
            DoLayout();
            FullInvalidate();
            if (addSlaveTimer != null)
            {
                addSlaveTimer.Enabled = true;
            }
            // Set after the timer is enabled. That is safe because the Windows Forms timer ticks
            // on this UI thread and cannot run before this method returns.
            slaveTypeToAdd = typeof(SliceManager);
        }

        /// <summary>
        /// Same steps as BtnAddSliceSlave for a scatter slave. The delayed dialog then opens the
        /// last scatter's properties.
        /// </summary>
        public void BtnAddScatterSlave()
        {
            btnSlaves.DropDown.AutoClose = true;
            btnSlaves.HideDropDown();

            allSlavesManager.AddScatterSlave(null, 0);
            allSlavesScrollPanel?.ScrollToBottom();
            DoLayout();
            FullInvalidate();
            if (addSlaveTimer != null)
            {
                addSlaveTimer.Enabled = true;
            }
            slaveTypeToAdd = typeof(ScatterManager);
        }

        public void BtnAddConfigDisplaySlave()
        {
            btnSlaves.DropDown.AutoClose = true;
            btnSlaves.HideDropDown();
            // The config display exists at most once, so a second request only closes the dropdown
            // and does not start the timer.
            if (allSlavesManager.ConfigDisplaySlaveIsActive())
            {
                return;
            }
            allSlavesManager.ShowConfigDisplaySlave(true, true, false);
            allSlavesScrollPanel?.ScrollToBottom();
            DoLayout();
            FullInvalidate();
            if (addSlaveTimer != null)
            {
                addSlaveTimer.Enabled = true;
            }
            slaveTypeToAdd = typeof(ConfigDisplayManager);
        }

        private void addSlaveTimer_Tick(object sender, EventArgs e)
        {
            if (addSlaveTimer != null)
            {
                // Disabling the timer on its first tick makes it fire once per add.
                addSlaveTimer.Enabled = false;
            }
            // Assumes the newest slice or scatter is last in its list. An empty list opens
            // nothing.
            if (slaveTypeToAdd == typeof(SliceManager))
            {
                int count = allSlavesManager.SliceManagers.Count;
                if (count == 0)
                {
                    return;
                }
                // last one is the new one
                allSlavesManager.SliceManagers[count - 1].OnShowProperties(null, EventArgs.Empty);
            }
            else if (slaveTypeToAdd == typeof(ScatterManager))
            {
                int count = allSlavesManager.ScatterManagers.Count;
                if (count == 0)
                {
                    return;
                }
                // last one is the new one
                allSlavesManager.ScatterManagers[count - 1].OnShowProperties(null, EventArgs.Empty);
            }
            else if (slaveTypeToAdd == typeof(ConfigDisplayManager))
            {
                // The config display manager may be null, in which case nothing opens.
                allSlavesManager.ConfigDisplayManager?.OnShowProperties(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Toggles one slice slave with the same hide-then-reselect and show-then-select pattern as
        /// the fixed slaves. A null slice is ignored.
        /// </summary>
        public void BtnShowSliceSlaveGraphClick(SliceManager sliceManager)
        {
            if (sliceManager == null)
            {
                return;
            }
            if (sliceManager.Active)
            {
                allSlavesManager.HideSliceSlave(sliceManager);
                BeSureAtLeastSomethingIsVisualized();
                TryToSelectOneGraph();
            }
            else
            {
                allSlavesManager.ShowSliceSlave(sliceManager, false, false, true);
                SetSelectedGraph(sliceManager);
            }
        }

        /// <summary>
        /// Toggles one scatter slave with the same pattern as slices. A null scatter is ignored.
        /// </summary>
        public void BtnShowScatterSlaveGraphClick(ScatterManager scatterManager)
        {
            if (scatterManager == null)
            {
                return;
            }
            if (scatterManager.Active)
            {
                allSlavesManager.HideScatterSlave(scatterManager);
                BeSureAtLeastSomethingIsVisualized();
                TryToSelectOneGraph();
            }
            else
            {
                allSlavesManager.ShowScatterSlave(scatterManager, false, false, true);
                SetSelectedGraph(scatterManager);
            }
        }

        public void OrderButtonClicked(Object sender, EventArgs eventArgs)
        {
            if (btnOrder == null)
            {
                return;
            }
            // Without a synchronization curve there is no mode to switch, so the click does
            // nothing.
            if (manager.AcManager.GetSynchronizationCurve() == null)
            {
                return;
            }
            // Works on a copy of all main settings and applies it once at the end, so every curve
            // switches mode in a single apply.
            ManagerSettings settings = manager.CreateSettings();
            AcSettings curveSetting = settings.acSettings;
            // The input mode is taken from the synchronization curve and copied to every curve, so
            // all curves share one mode. Every settings entry must be an FFTCurveSettings or the
            // cast throws.
            FFTCurveSettings syncCurveSettings = curveSetting.curveSettingsList.Find(x => x.CurveId == curveSetting.SynchronizationCurveId) as FFTCurveSettings;
            if (syncCurveSettings != null)
            {
                var orderMode = syncCurveSettings.OrderMode;
                // From time, the switch goes to order, or to time-order when the curve's order
                // mode is not Time. Any order mode switches back to time.
                if (syncCurveSettings.CalcSettings.InputMode == FFTInputMode.time)
                {
                    if (orderMode == InspectraOrderMode.Time)
                    {
                        syncCurveSettings.CalcSettings.InputMode = FFTInputMode.order;
                    }
                    else
                    {
                        syncCurveSettings.CalcSettings.InputMode = FFTInputMode.timeorder;
                    }
                }
                else
                {
                    syncCurveSettings.CalcSettings.InputMode = FFTInputMode.time;
                }
                for (int i = 0; i < curveSetting.curveSettingsList.Count; i++)
                {
                    ((FFTCurveSettings)curveSetting.curveSettingsList[i]).CalcSettings.InputMode = syncCurveSettings.CalcSettings.InputMode;
                }
                manager.ApplySettings(settings);
                // Checked for order or time-order, unchecked for time. UpdateOrderButton uses the
                // same rule.
                btnOrder.Checked = syncCurveSettings.CalcSettings.InputMode != FFTInputMode.time;
            }
        }

        /// <summary>
        /// Refreshes everything that depends on which graph is selected. It is called after each
        /// selection change.
        /// </summary>
        public void UpdateToolbarDependingOnSelection()
        {
            UpdateButtonsZoomClearAndManualScale();
            UpdateMarkerButton();
            UpdateTextboxAndMultiplierInToolbar();
        }

        /// <summary>
        /// Exactly one of pause and play is enabled, following the main manager's paused flag.
        /// </summary>
        public void UpdatePausePlayButtons()
        {
            btnPause.Enabled = !manager.Paused;
            btnPlay.Enabled = manager.Paused;
        }

        public void UpdateBtnManualScale()
        {
            IGraphManager graphManager = GetSelectedIManager() as IGraphManager;
            // Disabled when no graph manager is selected or the selected one cannot do a manual
            // scale with the arguments true, true, true.
            btnManualScale.Enabled = graphManager != null && graphManager.CanDoManualScale(true, true, true);
        }

        /// <summary>
        /// Acts on the selected graph. Nothing happens when the selection is not a graph manager.
        /// </summary>
        public void BtnZoomUndoClick(Object sender, EventArgs e)
        {
            IGraphManager gr = GetSelectedIManager() as IGraphManager;
            if (gr != null)
            {
                gr.ZoomUndo();
            }
        }

        public void BtnZoomClearClick(Object sender, EventArgs e)
        {
            IGraphManager gr = GetSelectedIManager() as IGraphManager;
            if (gr != null)
            {
                gr.ZoomClear(true);
            }
        }

        /// <summary>
        /// Resuming turns the marker overlay off and stops the idle timer, so an automatic resume
        /// cannot fire again while running.
        /// </summary>
        private void BtnPlayClick(Object sender, EventArgs e)
        {
            manager.UnPause(true);
            manager.MarkerManager.UseOverlay = false;
            StopIdleTimer();
            btnPlay.Enabled = false;
            btnPause.Enabled = true;
        }

        /// <summary>
        /// Pausing touches toolbar buttons and timers, so a call from another thread is posted to
        /// the UI thread and returns at once.
        /// </summary>
        private void PauseContinue(bool pause)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<bool>(PauseContinue), pause);
                return;
            }

            if (pause)
                BtnPauseClick(null, null);
            else
                BtnPlayClick(null, null);
        }

        /// <summary>
        /// While paused, a positive maximum idle time starts a once-per-second check that resumes
        /// live display after that much user inactivity.
        /// </summary>
        private void BtnPauseClick(Object sender, EventArgs e)
        {
            manager.Pause();
            // The marker overlay is used only while paused, and BtnPlayClick switches it off
            // again.
            manager.MarkerManager.UseOverlay = true;
            if (manager.General.MaxIdleTime.TotalSeconds > 0)
            {
                StartIdleTimer();
            }
            btnPlay.Enabled = true;
            btnPause.Enabled = false;
        }

        /// <summary>
        /// Flips adapt-plane-count on a clone of the general settings and applies it. UpdateResults
        /// reads the flag to follow the offline sub-result count.
        /// </summary>
        private void BtnAdaptPlanesClick(Object sender, EventArgs e)
        {
            GeneralSettings settings = manager.General.Clone();
            settings.adaptPlaneCount = !settings.adaptPlaneCount;
            SettingsActions actions = new SettingsActions();
            manager.ApplyGeneral(settings, actions);
            UpdateAdaptPlanesButton();
        }

        /// <summary>
        /// Add-marker and configure-markers both open the main properties dialog with the clicked
        /// item as sender.
        /// </summary>
        private void AddNewMarkerClick(object sender, EventArgs e)
        {
            manager.OnShowProperties(sender, e);
        }

        private void CenterCurrentOnViewClick(object sender, EventArgs e)
        {
            IGraphManager gr = GetSelectedIManager() as IGraphManager;
            if (gr != null)
            {
                // Centering needs an active interactive marker, so activation is requested first.
                if (!gr.GetInteractiveMarkerActive())
                {
                    // CenterCurrentOnViewClick passes null as sender, so btnMarkers_ButtonClick
                    // returns right away and the marker is not switched on here.
                    btnMarkers_ButtonClick(null, null);
                }
                // The text box is refreshed afterwards, so it shows the centred marker's position.
                gr.CenterInteractiveMarker();
                UpdateTextboxAndMultiplierInToolbar();
            }
        }

        /// <summary>
        /// Always uses the main marker manager, which is why UpdateMarkerButton offers this item
        /// only for the main and spectrum graphs.
        /// </summary>
        private void AddSpeedMarkerClick(object sender, EventArgs e)
        {
            manager.MarkerManager.AddSpeedMarker();
        }

        private void RemoveSpeedMarkerClick(object sender, EventArgs e)
        {
            manager.MarkerManager.RemoveSpeedMarkers();
        }

        private void ConfigureMarkersClick(object sender, EventArgs e)
        {
            manager.OnShowProperties(sender, e);
        }

        /// <summary>
        /// Flips the time slave's marker flag directly without refreshing the toolbar.
        /// </summary>
        public void EnableMarkersInTimeManagerClick(Object sender, EventArgs e)
        {
            allSlavesManager.TimeManager.MarkerManager.Enabled = !allSlavesManager.TimeManager.MarkerManager.Enabled;
        }

        /// <summary>
        /// The checked state and icon both follow General.adaptPlaneCount, so the button shows the
        /// flag even when the host changed it.
        /// </summary>
        public void UpdateAdaptPlanesButton()
        {
            bool adaptPlanes = manager.General.adaptPlaneCount;
            btnAdaptPlanes.Checked = adaptPlanes;
            if (adaptPlanes)
            {
                btnAdaptPlanes.Image = qualelia.View.Utility.Properties.Resources.arrow_long_vertical_outline_24;
            }
            else
            {
                btnAdaptPlanes.Image = qualelia.View.Utility.Properties.Resources.arrow_long_vertical_24;
            }
            btnAdaptPlanes.Invalidate();
        }

        public void UpdateTextboxAndMultiplierInToolbar()
        {
            // The text box exists only after InitToolbar. Until then there is nothing to update.
            if (markerMultiplierTextBox == null)
            {
                return;
            }

            // Unlike ChangeMarkerMultiplierTextBox, this tests for IManagerWithMarkers, so a
            // manager with markers but no graph keeps its visibility logic but gets no text
            // update.
            IManagerWithMarkers graphManager = GetSelectedIManager() as IManagerWithMarkers;

            if (graphManager != null)
            {
                ChangeMarkerMultiplierTextBox();
                if (graphManager.IsInteractiveMarkerSupported())
                {
                    btnMarkers.Visible = true;
                    if (graphManager.GetInteractiveMarkerActive())
                    {
                        markerMultiplierTextBox.Visible = true;
                        btnMarkers.Checked = true;
                    }
                    else
                    {
                        markerMultiplierTextBox.Visible = false;
                        btnMarkers.Checked = false;
                    }
                }
                else
                {
                    // Graphs without interactive marker support hide both the marker button and
                    // the text box.
                    btnMarkers.Checked = false;
                    btnMarkers.Visible = false;
                    markerMultiplierTextBox.Visible = false;
                }
            }
            else
            {
                markerMultiplierTextBox.Visible = false;
            }
            // The box can only be edited while the selection supports markers.
            markerMultiplierTextBox.Enabled = (graphManager != null);
        }

        /// <summary>
        /// Copies the main marker manager's width into the spinner and shows the spinner only while
        /// tracking is enabled.
        /// </summary>
        public void UpdateTrackingWidthItem()
        {
            trackingWidthItem.TrackWidthValue = manager.MarkerManager.TrackingWidth;
            trackingWidthItem.Visible = manager.MarkerManager.TrackingMarkerEnabled;
        }

        /// <summary>
        /// Receives only even widths, because the spinner item rounds odd values down before
        /// raising ValueChanged.
        /// </summary>
        private void TrackingWidthValueChanged(object sender, EventArgs e)
        {
            int width = trackingWidthItem.TrackWidthValue;
            manager.MarkerManager.ChangeTrackingWidth(width);
        }

        public void UpdateOrderButton()
        {
            if (btnOrder != null)
            {
                Curve syncCurve = manager.AcManager.GetSynchronizationCurve();
                if (syncCurve == null)
                {
                    btnOrder.Checked = false;
                    return;
                }
                // The button is checked for any input mode other than time. It is disabled for
                // Inspectra curves, whose mode comes from the calculation.
                bool timeOrderActive = (syncCurve.InputMode != FFTInputMode.time);
                // Writes the checked state only when it differs from the computed value.
                if (btnOrder.Checked != timeOrderActive)
                {
                    btnOrder.Checked = timeOrderActive;
                }
                Curve syncCurve2 = manager.AcManager.GetSynchronizationCurve();
                if (syncCurve2 != null)
                {
                    // Looks up the synchronization curve a second time and repeats the null check
                    // before reading its Inspectra flag.
                    btnOrder.Enabled = !syncCurve2.IsInspectraCurve;
                }
            }
        }

        /// <summary>
        /// Shows the selected graph's marker position with four decimals, and the tick axis unit as
        /// the tooltip. Nothing happens when no graph manager is selected.
        /// </summary>
        public void ChangeMarkerMultiplierTextBox()
        {
            IGraphManager graphManager = GetSelectedIManager() as IGraphManager;
            if (graphManager == null)
            {
                return;
            }

            markerMultiplierTextBox.Text = MarkerMultiplierToString(graphManager.GetInteractiveMarkerMultiplier());
            string tickAxisUnit = graphManager.AbManager.TickAxisUnit;
            markerMultiplierTextBox.ToolTipText = tickAxisUnit;
        }

        private void btnMarkers_ButtonClick(object sender, EventArgs e)
        {
            // Only a click that comes from a split button counts. Callers that pass null return
            // here without toggling.
            ToolStripSplitButton button = sender as ToolStripSplitButton;
            if (button == null)
            {
                return;
            }

            // A click on the split arrow only opens the dropdown and does not toggle markers.
            if (button.DropDownButtonPressed)
            {
                return;
            }
            IManager man = GetSelectedIManager();
            if (man == null)
            {
                return;
            }

            // The main window and the spectrum slave share the main marker manager's interactive
            // marker. Any other selection toggles the time slave's markers.
            if ((man == manager) || (man == allSlavesManager.SpectrumManager))
            {
                // Toggles the main interactive marker through a settings round trip. The
                // ManagerUpdatedObject collects what changed, and the slaves are told about it
                // after the actions run.
                MarkerSettings settings = manager.MarkerManager.CreateSettings();
                settings.InteractiveMarkerDefinition.Active = !settings.InteractiveMarkerDefinition.Active;
                SettingsActions actions = new SettingsActions();
                ManagerUpdatedObject managerUpdatedObject = new ManagerUpdatedObject(false);
                manager.MarkerManager.ApplySettings(settings, actions, managerUpdatedObject);
                manager.PerformActions(actions);
                manager.View.allSlavesManager.ManagerUpdated(managerUpdatedObject);
                btnMarkers.Checked = settings.InteractiveMarkerDefinition.Active;
            }
            else
            {
                // For the time slave the marker flag is flipped directly and the whole
                // selection-dependent toolbar is refreshed.
                allSlavesManager.TimeManager.MarkerManager.Enabled = !allSlavesManager.TimeManager.MarkerManager.Enabled;
                UpdateToolbarDependingOnSelection();
            }
            UpdateTextboxAndMultiplierInToolbar();
        }

        void keyUp_markerMultiplierTextBox(object sender, KeyEventArgs args)
        {
            IManagerWithMarkers graphManager = GetSelectedIManager() as IManagerWithMarkers;
            if (graphManager == null)
            {
                return;
            }

            // Only Enter commits. Other keys just edit the text.
            if (args.KeyCode == Keys.Enter)
            {
                args.Handled = true;
                double val;

                // Only a non-negative number in the current culture moves the marker. Any other
                // text is overwritten with the current value. Focus moves to the toolbar after a
                // move so the box shows the formatted value.
                if (double.TryParse(markerMultiplierTextBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out val) && (val >= 0.0))
                {
                    if ((graphManager == allSlavesManager.SpectrumManager) || (graphManager == manager))
                    {
                        // The main marker manager takes the value alone. The time slave's overload
                        // takes 0 as an extra first argument.
                        manager.MarkerManager.MoveInteractiveMarker(val, true);
                    }
                    else if (graphManager == allSlavesManager.TimeManager)
                    {
                        allSlavesManager.TimeManager.MarkerManager.MoveInteractiveMarker(0, val, true);
                    }

                    ChangeMarkerMultiplierTextBox();
                    // Tells the slaves the marker moved, so slices and scatters that follow it
                    // update.
                    manager.View.AllSlavesManager.FrequencyMarkerMoved();
                    Toolbar.Focus();
                }
                else
                {
                    ChangeMarkerMultiplierTextBox();
                }
            }
        }

        private void markerMultiplierTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Marks Enter as handled so the text box does not beep. The move itself happens in
            // KeyUp.
            if ((e.KeyChar & '\r') == '\r')
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Leaving the box discards unconfirmed text and shows the marker's actual position again.
        /// </summary>
        private void markerMultiplierTextBox_LostFocus(object sender, EventArgs e)
        {
            IManagerWithMarkers graphManager = GetSelectedIManager() as IManagerWithMarkers;
            if (graphManager == null)
            {
                return;
            }
            markerMultiplierTextBox.Text = MarkerMultiplierToString(graphManager.GetInteractiveMarkerMultiplier());
        }

        /// <summary>
        /// Always four decimals, e.g. 12.5 becomes "12.5000".
        /// </summary>
        static private string MarkerMultiplierToString(double value)
        {
            // ToString with a format string uses the current culture, as the parse in
            // keyUp_markerMultiplierTextBox does, so the separator matches on both sides.
            return value.ToString("f4");
        }

        /// <summary>
        /// Passes the current invisible flag as the show argument, which toggles the main window.
        /// It selects the main manager only when the window ends up visible.
        /// </summary>
        internal void BtnShowHideMainWindowClick()
        {
            LayoutManager lm = manager.LayoutManager;
            ShowHideMainWindow(this.manager.LayoutManager.MainWindowInvisible);
            if (!lm.MainWindowInvisible)
            {
                SetSelectedGraph(manager);
            }
        }

        /// <summary>
        /// Toggles the config display slave from the fixed menu item. The dynamic add item goes
        /// through BtnAddConfigDisplaySlave instead.
        /// </summary>
        private void BtnShowHideConfigDisplayClick()
        {
            if (allSlavesManager.ConfigDisplaySlaveIsActive())
            {
                allSlavesManager.HideConfigDisplaySlave(false, false);
            }
            else
            {
                allSlavesManager.ShowConfigDisplaySlave(false, false, true);
            }
        }

        /// <summary>
        /// Showing the main window after it was hidden resets the value scales, clears zoom and
        /// sets dynamic axes to -1..1. Hiding it selects the last record. The argument is the show
        /// flag, so callers pass the current invisible state to toggle.
        /// </summary>
        public void ShowHideMainWindow(bool show, bool applying = false)
        {
            LayoutManager lm = manager.LayoutManager;
            if (show && lm.MainWindowInvisible)
            {
                // The value scales are reset only when the window goes from hidden to shown.
                manager.AcManager.ResetValueScales();
            }
            lm.MainWindowInvisible = !show;
            UpdateIsometricButton();
            // The left widths are reset without a layout, because the full layout runs at the end
            // of this method.
            ResetLeftWidth(false);
            if (!lm.MainWindowInvisible)
            {
                manager.ZoomClear(true);
                foreach (AxisValue av in manager.AcManager.ValueAxes)
                {
                    AxisValueSettings settings = av.CreateSettings();
                    if (settings.scalingMode == ScalingMode.DynAuto || settings.scalingMode == ScalingMode.DynAutoInc)
                    {
                        // For example, a dynamic axis left at 0 to 300 restarts at -1 to 1 and
                        // then rescales from incoming data.
                        settings.min = -1;
                        settings.max = 1;
                        av.ApplySettings(settings, new SettingsActions(), true);
                    }
                }
            }
            if (lm.MainWindowInvisible)
            {
                // With the main window hidden, the selected record is the last plane, e.g. 10
                // planes gives record 9.
                manager.AcManager.SelectedRecord = manager.LayoutManager.PlaneCountSetting - 1;
                manager.View.allSlavesManager.FrequencyMarkerMoved();
            }

            // Hiding the main window with no active slave opens the spectrum slave graph, so
            // something stays visible.
            if (lm.MainWindowInvisible && !allSlavesManager.SomeSlaveIsActive())
            {
                BtnShowSpectrumSlaveGraphClick(applying);
            }
            // Final order: axis positions, split container layout, all manager layouts, and then a
            // selection that fits the new visibility.
            manager.UpdateAxisPositions();
            manager.View.DoLayout();
            manager.View.DoLayoutAllManagers();
            TryToSelectOneGraph();
        }

        /// <summary>
        /// The sender is always one of the three layout mode items, whose Tag is a LayoutMode.
        /// </summary>
        private void BtnIsometryClick(Object sender, EventArgs e)
        {
            LayoutMode layoutMode = (LayoutMode)((ToolStripMenuItem)sender).Tag;
            FullInvalidate();
            ChangeIsometry(layoutMode);
        }

        /// <summary>
        /// Does nothing when the mode is already active. Otherwise it updates the checks and icon,
        /// switches the layout and selects the main manager.
        /// </summary>
        public void ChangeIsometry(LayoutMode newLayoutMode)
        {
            if (manager.LayoutManager.LayoutMode == newLayoutMode)
            {
                return;
            }
            UpdateLayoutModeButtons(newLayoutMode);
            manager.LayoutManager.ChangeLayoutMode(newLayoutMode, false);
            SetSelectedGraph(manager);
        }

        public void UpdateIsometricButton()
        {
            // Layout modes are offered only when the main window is visible and there are at least
            // 2 planes. An offline host allows them whatever the plane count.
            btnIsometry.Enabled = !manager.LayoutManager.MainWindowInvisible && (OfflineHost || (manager.LayoutManager.PlaneCountSetting > 1));
            UpdateLayoutModeButtons(manager.LayoutManager.LayoutMode);
        }

        /// <summary>
        /// Relies on the dropdown order built in InitToolbar: single spectrum, waterfall, contour.
        /// </summary>
        private void UpdateLayoutModeButtons(LayoutMode layoutMode)
        {
            ((ToolStripMenuItem)btnIsometry.DropDownItems[0]).Checked = (layoutMode == (LayoutMode)((ToolStripMenuItem)btnIsometry.DropDownItems[0]).Tag);
            ((ToolStripMenuItem)btnIsometry.DropDownItems[1]).Checked = (layoutMode == (LayoutMode)((ToolStripMenuItem)btnIsometry.DropDownItems[1]).Tag);
            ((ToolStripMenuItem)btnIsometry.DropDownItems[2]).Checked = (layoutMode == (LayoutMode)((ToolStripMenuItem)btnIsometry.DropDownItems[2]).Tag);
            // The toolbar icon follows the active layout mode. Any other value keeps the previous
            // icon.
            if (layoutMode == LayoutMode.SingleSpectrum)
            {
                btnIsometry.Image = ResourceSettings.ToolbarImages.Images[7];
            }
            else if (layoutMode == LayoutMode.Waterfall)
            {
                btnIsometry.Image = ResourceSettings.ToolbarImages.Images[3];
            }
            else if (layoutMode == LayoutMode.Contour)
            {
                btnIsometry.Image = ResourceSettings.ToolbarImages.Images[8];
            }
        }

        /// <summary>
        /// Zoom buttons first, then the manual scale button. Both depend only on the selected
        /// graph.
        /// </summary>
        public void UpdateButtonsZoomClearAndManualScale()
        {
            UpdateButtonsZooming();
            UpdateBtnManualScale();
        }

        public void UpdateButtonsZooming()
        {
            IManager man = GetSelectedIManager();
            if (man == null)
            {
                return;
            }
            IGraphManager gr = man as IGraphManager;
            if (gr == null)
            {
                return;
            }

            // Undo needs an actual zoom. Clear is also enabled when a manual scale or autoscale
            // could be reset, so clear can be on while undo is off.
            bool enable = gr.IsZoomed();
            btnZoomUndo.Enabled = enable;
            enable |= gr.CanDoManualScale(false, false, true);
            enable |= gr.AbManager.CanDoAutoscale();
            btnZoomClear.Enabled = enable;
        }

        /// <summary>
        /// Does nothing when the visibility is unchanged. Otherwise it stores the choice, switches
        /// the toolbar and adds a full layout to the caller's actions, which the caller must
        /// perform.
        /// </summary>
        public void ShowToolbarMethod(Boolean showToolbar, SettingsActions actions)
        {

            if (Toolbar.Visible != showToolbar)
            {
                manager.General.showToolbar = showToolbar;
                Toolbar.Visible = showToolbar;
                actions.SetFullLayoutMainAndSlaves();
            }
        }

        /// <summary>
        /// Reads the toolbar's own Visible flag. The setter performs the layout actions itself,
        /// unlike ShowToolbarMethod.
        /// </summary>
        public bool ShowToolbar
        {
            get
            {
                return Toolbar.Visible;
            }

            set
            {
                if (Toolbar.Visible != value)
                {
                    SettingsActions actions = new SettingsActions();
                    ShowToolbarMethod(value, actions);
                    manager.PerformActions(actions);
                }
            }
        }

        /// <summary>
        /// Delegates to OfflineBackwardsCompatibility for the profile and input lists of the main
        /// manager.
        /// </summary>
        public List<SpectrumProfileAndInputs> GetProfileAndInputs(out SpectrumProfileAndInputs mainProfileAndInputs)
        {
            return OfflineBackwardsCompatibility.GetProfileAndInputs(manager, out mainProfileAndInputs);
        }

        public void UpdateProfileAndInputs(List<SpectrumProfileAndInputs> profileAndInputs)
        {
            OfflineBackwardsCompatibility.UpdateProfileAndInputs(manager, profileAndInputs);
        }

        /// <summary>
        /// Hosts embed the split container, not this control directly.
        /// </summary>
        public Control MainControl
        {
            get { return splitContainer; }
        }

        public string ViewType
        {
            get
            {
                return (Mode == ViewMode.FFT) ? PluginViewTypeFFT : PluginViewTypeCycle;
            }
        }

        /// <summary>
        /// Read through IsLocked and by the context menu in OnMouseUp. It is separate from the main
        /// manager's IsLocked.
        /// </summary>
        public bool Locked { get; set; }

        public bool AllowChangeSignals
        {
            get
            {
                return manager.AllowChangeSignals;
            }
        }

        public bool Hidden
        {
            // Unhiding also lays out the view, and the new state is passed on to the overlay
            // window and the slaves.
            get { return bHidden; }
            set
            {
                if (!value)
                {
                    TryToSelectOneGraph();
                }
                // Asks for a selection even when the value does not change. Layout and visibility
                // run only on a real change.
                if (bHidden != value)
                {
                    bHidden = value;
                    if (!IsDisposed)
                    {
                        if (!value)
                        {
                            DoLayout();
                        }
                        // The overlay window is shown only when the view is visible, active and
                        // the main window is shown.
                        manager.OlwManager.Visible = (!value && Active && !manager.LayoutManager.MainWindowInvisible);
                        allSlavesManager.Hidden = value;
                    }
                }
            }
        }

        /// <summary>
        /// Both directions go through the toolbar handlers, so the buttons, the marker overlay and
        /// the idle timer follow.
        /// </summary>
        public bool Realtime
        {
            get
            {
                return !manager.Paused;
            }
            set
            {
                if (value)
                {
                    BtnPlayClick(this, EventArgs.Empty);
                }
                else
                {
                    BtnPauseClick(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Defaults to 50 ms. This class only stores and returns it.
        /// </summary>
        private TimeSpan updateTime = TimeSpan.FromMilliseconds(50);
        public TimeSpan UpdateTime
        {
            get { return updateTime; }
            set { updateTime = value; }
        }

        /// <summary>
        /// Rewinds every main curve to the -1 reference and clears its paint data, then runs one
        /// reset pass built with SettingsActions(true, false).
        /// </summary>
        public void ResetCurves()
        {
            foreach (Curve curve in manager.AcManager.Curves)
            {
                curve.AdvanceTime(prevRef);
                curve.ClearPaintData();
            }
            manager.PerformActions(new SettingsActions(true, false));
        }

        public event EventHandler ServerConnectedEvent;
        public event EventHandler ServerDisconnectedEvent;

        /// <summary>
        /// Written only inside the lock in AdvanceInspectraTime, and read only there.
        /// </summary>
        private long prevRefInspectra = prevRef;
        /// <summary>
        /// Passes a new Inspectra reference time to the zones, axes and Inspectra curves, in that
        /// order. Curves without Inspectra are advanced by AdvanceTime(AdvanceInfo[]) instead.
        /// </summary>
        public void AdvanceInspectraTime(long inspectraRefTime)
        {
            // Serializes concurrent callers so the check against prevRefInspectra and its update
            // happen as one step.
            lock (lockObjectAdvanceTime)
            {
                // Ignores reference times that do not move forward, so a repeated or stale
                // Inspectra time never rewinds the axes or curves. The first call is accepted
                // because prevRefInspectra starts at -1.
                if (prevRefInspectra >= inspectraRefTime)
                {
                    return;
                }
                // The axes only advance while running. Inspectra curves still take the new time
                // when paused, so their data keeps up and is shown after resume.
                if (!IsPaused() && (inspectraRefTime >= prevRef))
                {
                    manager.ZoneManager.AdvanceTime(inspectraRefTime);
                    manager.AbManager.AdvanceTime(inspectraRefTime);
                    manager.AcManager.AdvanceAxes(inspectraRefTime);
                    allSlavesManager.SpectrumManager.AcManager.AdvanceAxes(inspectraRefTime);
                }
                foreach (Curve curve in manager.AcManager.Curves)
                {
                    if (curve.IsInspectraCurve)
                    {
                        curve.AdvanceTime(inspectraRefTime);
                    }
                }
                // Updated even while paused, so reference times that pass during a pause are not
                // handed to the axes later.
                prevRefInspectra = inspectraRefTime;
            }
        }

        /// <summary>
        /// Markers and layout always advance. Pause handling, axes and non-Inspectra curves advance
        /// only for an online host. The pause manager can switch the view to paused or running
        /// before the axes are advanced in the same call.
        /// </summary>
        public void AdvanceTime(AdvanceInfo[] advanceInfos)
        {
            // Markers and layout advance even while paused and for offline hosts.
            manager.MarkerManager.AdvanceTime(advanceInfos);
            manager.LayoutManager.AdvanceTime(advanceInfos);
            if (!OfflineHost)
            {
                // The pause manager can ask to pause or resume based on the incoming times.
                PauseResult pr = manager.PauseManager.AdvanceTime(advanceInfos);
                if (pr == PauseResult.Pause)
                {
                    PauseContinue(true);
                }
                else if (pr == PauseResult.Resume)
                {
                    // Resume is applied only when actually paused, so a running view is not
                    // restarted through BtnPlayClick.
                    if (IsPaused())
                    {
                        PauseContinue(false);
                    }
                }
                // When this runs off the UI thread, PauseContinue only posts the change, so this
                // check still sees the state from before it.
                if (!IsPaused())
                {
                    manager.ZoneManager.AdvanceTime(advanceInfos);
                    manager.AbManager.AdvanceTime(advanceInfos);
                    manager.AcManager.AdvanceAxes(advanceInfos);
                    allSlavesManager.SpectrumManager.AcManager.AdvanceAxes(advanceInfos);
                }
                // Inspectra curves are skipped here, since AdvanceInspectraTime advances them.
                // Inactive curves are skipped as well.
                foreach (Curve curve in manager.AcManager.Curves)
                {
                    if (!curve.IsInspectraCurve)
                    {
                        if (curve.IsActive())
                        {
                            curve.AdvanceTimeNoInspectra(advanceInfos);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wraps one reference time and resync flag into a single-item array.
        /// </summary>
        public void AdvanceTime(long timeRef, bool bTimeResync)
        {
            AdvanceTime(new AdvanceInfo[] { new AdvanceInfo(timeRef, bTimeResync) });
        }

        public event EventHandler UpdateTimeChanged;
        /// <summary>
        /// Raises UpdateTimeChanged with a null sender, whatever the incoming sender and arguments.
        /// </summary>
        internal void OnUpdateTimeChanged(Object sender, EventArgs e)
        {
            if (UpdateTimeChanged != null)
                UpdateTimeChanged(null, EventArgs.Empty);
        }

        /// <summary>
        /// Skips the write when the value is unchanged.
        /// </summary>
        public void SetMaxVisualizationMemoryPerSignal(int nrMegabytes)
        {
            if (this.manager.General.maxDataMemoryMegabytes == nrMegabytes)
                return;
            this.manager.General.maxDataMemoryMegabytes = nrMegabytes;
        }

        /// <summary>
        /// Returns the stored limit in megabytes.
        /// </summary>
        public int GetMaxVisualizationMemoryPerSignal()
        {
            return this.manager.General.maxDataMemoryMegabytes;
        }

        public event EventHandler BeginDrag;
        public event EventHandler EndDrag;

        /// <summary>
        /// True only while a drag interrupted live display.
        /// </summary>
        bool bDragPlay = false;
        public bool Dragging
        {
            get;
            private set;
        }

        /// <summary>
        /// Remembers whether the view was running so EndDrag resumes only a drag that interrupted
        /// live display.
        /// </summary>
        public void HandleBeginDrag()
        {
            Dragging = true;
            bDragPlay = !manager.Paused;
            // Pauses whether or not the view was running, so the drag always works on frozen data.
            BtnPauseClick(this, EventArgs.Empty);
        }

        public void HandleBeginDrag(Object sender, EventArgs e)
        {
            HandleBeginDrag();
        }

        public void HandleEndDrag()
        {
            // Resumes only when HandleBeginDrag found the view running.
            if (bDragPlay)
            {
                BtnPlayClick(this, EventArgs.Empty);
            }
            bDragPlay = false;
            Dragging = false;
        }

        public void HandleEndDrag(Object sender, EventArgs e)
        {
            HandleEndDrag();
        }

        /// <summary>
        /// The constructor subscribed HandleBeginDrag and HandleEndDrag, so raising these also
        /// pauses and resumes this view as well as notifying other listeners.
        /// </summary>
        public void RaiseBeginDrag()
        {
            BeginDrag?.Invoke(this, EventArgs.Empty);
        }

        public void RaiseEndDrag()
        {
            EndDrag?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Re-evaluating the running state runs the started or stopped handler, which reloads
        /// offline inputs for an offline host.
        /// </summary>
        public void ReloadOfflineSettings()
        {
            OnChannelsUpdated();
        }

        /// <summary>
        /// Runs the started or stopped handler directly. serverRunning is not updated here, so the
        /// timer tick still compares against its own last value.
        /// </summary>
        public void OnChannelsUpdated()
        {
            // Uses the same lock as the timer tick so a channel update and the tick cannot report
            // the running state at the same time.
            lock (checkConnectedToServerLockObject)
            {
                if (ServerIsRunning())
                {
                    OnServerStartedRunning();
                }
                else
                {
                    OnServerStoppedRunning();
                }
            }
        }

        /// <summary>
        /// The XmlTextWriter overload just forwards to the XmlWriter version.
        /// </summary>
        void IView.SaveToXml(XmlTextWriter xmlOut)
        {
            SaveToXml(xmlOut);
        }

        /// <summary>
        /// Writes the main window height, the main manager and the slaves inside one FFTView
        /// element. LoadFromXml reads them back in the same order.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            // Save errors are only logged, so a failure can leave the writer with an unclosed
            // FFTView element.
            try
            {
                xmlOut.WriteStartElement("FFTView");
                splitContainer.SaveMainWindowHeight(xmlOut);
                manager.SaveToXml(xmlOut);
                allSlavesManager.SaveToXml(xmlOut);
                xmlOut.WriteEndElement();
            }
            catch (Exception e)
            {
                garroVik.DebugFormat("Exception : " + e.StackTrace);
            }
        }

        readonly object loadFromXMLLockObject;
        public void LoadFromXml(XmlNode xmlIn)
        {
            // Exceptions while loading are only logged, so a bad document leaves the view partly
            // loaded, not thrown. Selection and the isometry button are still refreshed after the
            // lock is released.
            lock (loadFromXMLLockObject)
            {
                try
                {
                    // Curves are cleared before loading so the XML replaces the old set instead of
                    // adding to it.
                    manager.AcManager.Clear();
                    // Continues from the FFTView child element that SaveToXml writes.
                    xmlIn = xmlIn["FFTView"];
                    // A height of 0 or a missing height means none was stored. The height is then
                    // taken on the first resize.
                    if (XmlHelper.LoadElementInt(xmlIn, "MainWindowHeight", 0) == 0)
                    {
                        splitContainer.InitMainWindowHeightOnFirstResize();
                    }
                    else
                    {
                        splitContainer.LoadMainWindowHeight(xmlIn);
                    }
                    // The main manager loads before the slaves, the same order in which SaveToXml
                    // writes them.
                    manager.LoadFromXml(xmlIn);
                    allSlavesManager.LoadFromXml(xmlIn);
                    // The slave side follows the active state the main manager loaded.
                    allSlavesManager.Active = manager.IsActive();
                    // Lays out once after loading, still inside the lock.
                    DoLayout();
                }
                catch (Exception e)
                {
                    garroVik.DebugFormat("Exception : " + e.StackTrace);
                }
            }
            SetSelectedGraph(manager);
            UpdateIsometricButton();
        }

        /// <summary>
        /// Adds one channel through the drag-and-drop path. Offline hosts also tell the slaves
        /// about each curve created.
        /// </summary>
        public void AddChannel(String id)
        {
            manager.DragStrings = new String[] { id };
            var curves = manager.DropCurve(null, -1);
            if (OfflineHost)
            {
                curves.ForEach(x => this.AllSlavesManager.CurveDropped(x.GetCurveId()));
            }
        }

        /// <summary>
        /// Appends the channel ids used by each sub-manager of the main manager and by the spectrum
        /// slave's curves to the caller's list.
        /// </summary>
        public void GetChannels(List<string> channels)
        {
            manager.AcManager.GetChannels(channels);
            manager.ZoneManager.GetChannels(channels);
            manager.AbManager.GetChannels(channels);
            manager.MarkerManager.GetChannels(channels);
            manager.PauseManager.GetChannels(channels);
            manager.LayoutManager.GetChannels(channels);
            allSlavesManager?.SpectrumManager?.AcManager.GetChannels(channels);
        }

        /// <summary>
        /// Ignores its arguments and always opens the main manager's properties.
        /// </summary>
        public void OnShowProperties(object sender, EventArgs e)
        {
            manager.OnShowProperties(null, null);
        }

        /// <summary>
        /// These hold the open dialog and the settings it edits. They are non-null only while
        /// ShowProperties is running.
        /// </summary>
        Utility.ViewPropertiesForm propForm = null;
        ManagerSettings managerSettingsForProperties = null;
        List<SlaveManagerSettingsBase> slaveManagerSettingsForProperties = null;
        /// <summary>
        /// Cleared by Prop_Save at the start of each save. If it is set again before
        /// OnApplyProperties runs, OnApplyProperties lays out the view.
        /// </summary>
        public bool DoGeneralLayoutForProperties = false;

        /// <summary>
        /// The settings built for the dialog are kept in fields only while it is open.
        /// OnApplyProperties reads them on each Save, and they are cleared afterwards.
        /// </summary>
        public void ShowProperties(IWin32Window parent, object propCaller)
        {
            // Without an explicit parent, the form that contains this view owns the dialog.
            if (parent == null)
            {
                parent = this.FindForm();
            }
            IViewPreferencesNode lastNode = null;

            // Raised with a null sender before any properties are collected.
            BeforePropertiesShown?.Invoke(null, (IView)this);
            GenericViewProperties properties = new GenericViewProperties();
            properties.DefaultHelpTopic = "iIS_Einstellungen_FFT-Ansicht";
            // Prop_Save is subscribed before the managers build their pages and OnApplyProperties
            // after them, so on each save the layout flag is cleared first and read last.
            properties.Save += new EventHandler(Prop_Save);
            managerSettingsForProperties = manager.GetProperties(properties, null, propCaller, ref lastNode);
            slaveManagerSettingsForProperties = allSlavesManager.GetProperties(properties, null, propCaller, managerSettingsForProperties, ref lastNode);
            propForm = new ViewPropertiesForm(this, properties, host);
            // Fixed at 1024x768 pixels. If the managers reported a last node, it is selected.
            propForm.Size = new Size(1024, 768);
            if (lastNode != null)
                propForm.SelectNode(lastNode);
            properties.Save += new EventHandler(OnApplyProperties);
            // Modal: everything below runs after the dialog closes, and unsubscribes the handlers
            // and clears the kept settings.
            propForm.ShowDialog(parent);
            propForm.Dispose();
            propForm = null;
            properties.Save -= new EventHandler(OnApplyProperties);
            properties.Save -= new EventHandler(Prop_Save);
            manager.StopGettingProperties(properties);
            allSlavesManager.StopGettingProperties(properties);
            managerSettingsForProperties = null;
            slaveManagerSettingsForProperties = null;
        }

        void Prop_Save(Object sender, EventArgs e)
        {
            DoGeneralLayoutForProperties = false;
        }

        public void BlockPropertiesForm()
        {
            propForm?.EnableOrDisable(false);
        }

        public void UnBlockPropertiesForm()
        {
            propForm?.EnableOrDisable(true);
        }

        /// <summary>
        /// When no slave will be shown, the main window is forced visible in the settings so the
        /// view does not end up empty.
        /// </summary>
        public void OnApplyProperties(object sender, EventArgs e)
        {
            bool showAsSlave = false;
            if (slaveManagerSettingsForProperties != null)
            {
                // One visible slave in the edited settings is enough to leave the main window
                // setting alone.
                foreach (SlaveManagerSettingsBase smsb in slaveManagerSettingsForProperties)
                {
                    if (smsb.generalSettings.Visible)
                    {
                        showAsSlave = true;
                        break;
                    }
                }
            }
            if (!showAsSlave)
            {
                if (managerSettingsForProperties != null)
                {
                    managerSettingsForProperties.layoutSettings.mainWindowInvisible = false;
                }
            }
            if (DoGeneralLayoutForProperties)
            {
                DoGeneralLayoutForProperties = false;
                DoLayout();
            }
            // Raised with a null sender, followed by the licence change event, after each save.
            PropertiesApplied?.Invoke(null, (IView)this);
            OptionLicensesChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ShowProperties(IWin32Window parent)
        {
            ShowProperties(parent, null);
        }

        /// <summary>
        /// Raises PropertiesShown with the preferences node as sender and this view as argument.
        /// </summary>
        internal void OnPropertiesShown(IViewPreferencesNode prefNode)
        {
            if (PropertiesShown != null)
            {
                PropertiesShown(prefNode, this);
            }
        }

        public event DynamicPropertiesEventHandler BeforePropertiesShown;
        public event DynamicPropertiesEventHandler PropertiesShown;
        public event DynamicPropertiesEventHandler PropertiesApplied;

        /// <summary>
        /// A new 16-pixel icon is created on every read.
        /// </summary>
        public Image Image
        {
            get
            {
                return (Mode == ViewMode.FFT) ? Icons.Gui.Standard.Images.FFT(16) : Icons.Gui.All.Images.CycleView(16);
            }
        }

        public string ViewTypeName
        {
            get
            {
                return (Mode == ViewMode.FFT) ? Resources.FFTview : Resources.CycleView;
            }
        }

        /// <summary>
        /// Offline results to replay. The setter decides whether to replay now or after the pause
        /// ends.
        /// </summary>
        OfflineResultCollection results = null;
        public OfflineResultCollection Results
        {
            get
            {
                return results;
            }
            set
            {
                results = value;
                // Turning tracking off and on again rebuilds the tracking data for the new
                // results.
                if (manager.MarkerManager.TrackingMarkerEnabled)
                {
                    manager.MarkerManager.ChangeTrackingEnabled(false);
                    manager.MarkerManager.ChangeTrackingEnabled(true);
                }
                // While paused, the new results are only flagged. RefreshResultsAfterPause applies
                // them later.
                if (IsPaused())
                {
                    bRefreshResultAfterPause = true;
                    return;
                }
                RefreshResults();
            }
        }

        /// <summary>
        /// Set when results arrive while paused. RefreshResultsAfterPause clears it and replays
        /// once.
        /// </summary>
        bool bRefreshResultAfterPause = false;
        internal void RefreshResultsAfterPause()
        {
            if (bRefreshResultAfterPause)
            {
                bRefreshResultAfterPause = false;
                RefreshResults();
            }
        }

        /// <summary>
        /// Replays every offline result into the matching Inspectra curves and moves the axes to
        /// the newest X. It does nothing while no results are set.
        /// </summary>
        internal void UpdateResults(SettingsActions a)
        {
            if (results == null)
            {
                return;
            }

            if (a.clearAllDataOffline || a.clearAllData)
            {
                manager.AcManager.ClearPaintHistory();
                manager.AcManager.ResetAdvanceParameters();
                manager.AbManager.ResetAdvanceParameters();
                allSlavesManager.Reset();
            }

            // With adapt-plane-count on, the plane count follows the largest sub-result count,
            // limited to at least 2 and at most the layout maximum. For example, 7 sub-results
            // with a maximum of 5 gives 5, and 1 gives 2. Zero sub-results leave it unchanged.
            if (manager.General.adaptPlaneCount)
            {
                int maxNrSubResults = -1;
                // Null entries are skipped. maxNrSubResults stays -1 when every entry is null.
                for (int i = 0; i < results.Count; i++)
                {
                    if (results[i] != null)
                    {
                        maxNrSubResults = Math.Max(maxNrSubResults, results[i].NrSubResults);
                    }
                }
                if (maxNrSubResults > 0)
                {
                    manager.ChangePlaneCountTo(Math.Max(2, Math.Min(maxNrSubResults, manager.LayoutManager.GetMaxPlanecount())), a);
                }
            }

            // Tracks the largest X of the last sub-result across all curves. The value and factor
            // axes are advanced only when at least one result had data, which is when lastX
            // becomes 0 or more.
            long lastX = -1;
            for (int i = 0; i < results.Count; i++)
            {
                if (results[i] != null)
                {
                    // Matches a result to the Inspectra curve with the same Inspectra id. Results
                    // without a matching curve are skipped.
                    Curve curve = manager.AcManager.Curves.Find(y => (y.IsInspectraCurve) && (y.InspectraId == results[i].Id));
                    if (curve != null)
                    {
                        OfflineResult result = results[i];
                        if ((result != null) && (result.NrSubResults != 0))
                        {
                            // Each sub-result is handed to the curve in collection order.
                            foreach (InspectraResult resultObject in result)
                            {
                                curve.AdvanceTimeOffline(resultObject);
                            }

                            // update view zooming
                            lastX = Math.Max((result.LastSubResult as InspectraResult).X, lastX);
                        }
                    }
                }
            }

            if (lastX >= 0)
            {
                foreach (var av in manager.AcManager.ValueAxes)
                {
                    av.Advance(lastX);
                }
                foreach (var factorAxis in manager.AbManager.FactorAxes)
                {
                    factorAxis.AdvanceTime(lastX);
                }
            }

            // The clear flags are used up here so that PerformActions afterwards does not clear
            // the data that was just loaded.
            a.clearAllData = false;
            a.clearAllDataOffline = false;
            // Forces one advance tick so the replayed data is shown without waiting for new data.
            manager.ForceAdvanceTick();
        }

        /// <summary>
        /// Always clears the offline data before replaying every result, so a refresh never draws
        /// results twice.
        /// </summary>
        internal void RefreshResults()
        {
            // Builds actions that clear offline data and invalidate everything, lets UpdateResults
            // consume the clear flags, and then performs the rest.
            SettingsActions actions = new SettingsActions(false, false)
            {
                InvalidateAll = true,
                clearAllDataOffline = true
            };
            UpdateResults(actions);
            manager.PerformActions(actions);
        }

        /// <summary>
        /// Always -1.
        /// </summary>
        public long X
        {
            get
            {
                return -1L;
            }
        }

        /// <summary>
        /// Intentionally does nothing.
        /// </summary>
        public void ResetScaling()
        {
            // not allowed
        }

        public event EventHandler FundamentalTrackingMarkerChanged;
        public event EventHandlerWithName FundamentalTrackingMarkerSave;

        /// <summary>
        /// Empty when there is no synchronization curve or it has no Inspectra id.
        /// </summary>
        public string MainCurveInspectraId
        {
            get
            {
                return manager.AcManager.GetSynchronizationCurve()?.InspectraId ?? string.Empty;
            }
        }

        /// <summary>
        /// Both getters return an empty dictionary when no tracking data exists.
        /// </summary>
        public Dictionary<long, double> GetFundamentalTrackingMarkerYValues()
        {
            return manager.MarkerManager.TrackingData?.GetFundamentalTrackingMarkerYValues(manager) ?? new Dictionary<long, double>();
        }

        public Dictionary<long, double> GetFundamentalTrackingMarkerXValues()
        {
            return manager.MarkerManager.TrackingData?.GetFundamentalTrackingMarkerXValues(manager) ?? new Dictionary<long, double>();
        }

        /// <summary>
        /// Raised with this view as sender. Nothing is raised without subscribers.
        /// </summary>
        internal void FireFundamentalTrackingMarkerChanged()
        {
            FundamentalTrackingMarkerChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Passes the signal name as the second argument to FundamentalTrackingMarkerSave
        /// subscribers.
        /// </summary>
        internal void FireFundamentalTrackingMarkerSave(string signalName)
        {
            FundamentalTrackingMarkerSave?.Invoke(this, signalName);
        }

        /// <summary>
        /// Reads the main marker manager's flag, the same one that controls the tracking width
        /// spinner.
        /// </summary>
        public bool TrackingMarkerEnabled
        {
            get
            {
                return manager.MarkerManager.TrackingMarkerEnabled;
            }
        }

        /// <summary>
        /// Starts the general layout of the split container.
        /// </summary>
        public void DoLayout()
        {
            this.splitContainer.DoGeneralLayout();
        }

        /// <summary>
        /// The main window gets the client area below the toolbar, e.g. a 400-pixel-high client
        /// with a 25-pixel toolbar gives y = 25 and height 375. Any exception from setting the
        /// bounds is swallowed.
        /// </summary>
        public void DoLayoutMainwindow()
        {
            try
            {
                Rectangle r = this.ClientRectangle;
                if (Toolbar.Visible)
                {
                    // The toolbar height is taken off the top only while the toolbar is visible.
                    // Otherwise the main window starts at the client top.
                    r.Y += Toolbar.Height;
                    r.Height -= Toolbar.Height;
                }
                manager.Bounds = r;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Drag enter, over and drop all run the base behaviour first and then forward to the main
        /// manager's legend handling.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            manager.OnDragEnterFromLegend(drgevent);
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            manager.OnDragDropFromLegend(drgevent, null);
        }

        protected override void OnDragOver(DragEventArgs drgEvent)
        {
            base.OnDragOver(drgEvent);
            manager.OnDragOverFromLegend(drgEvent);
        }

        /// <summary>
        /// Only right clicks open a menu. On an offline host the view must also be enabled.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right)
            {
                if (!OfflineHost || this.Enabled)
                {
                    // A new context menu with a single properties entry is built on each right
                    // click and shown at the pointer.
                    ContextMenuStrip cms = new ContextMenuStrip();
                    ToolStripMenuItem dataMenu = new ToolStripMenuItem(Resources.Properties + "...", Icons.Gui.Standard.Images.Settings(16), new EventHandler(manager.OnShowProperties));
                    dataMenu.Enabled = !manager.View.Locked;
                    // The Tag carries the preferences item for the graph under the click, which
                    // the properties handler can use.
                    dataMenu.Tag = allSlavesManager.GetItemToSelectInPreferences(e.Location);
                    cms.Items.Add(dataMenu);
                    cms.Show(this.PointToScreen(e.Location));
                }            
            }
        }

        /// <summary>
        /// Every mouse down updates the selection from the click position.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            MouseClickMethod(e.X, e.Y);
        }

        public IManager MouseClickMethod(int x, int y)
        {
            IManager selectedGraph = null;
            Point p = new Point(x, y);
            Rectangle mainWindowBounds = manager.Bounds;
            // Only the vertical range is tested. Any click between the main window's top and
            // bottom selects the main manager, whatever the X.
            if ((mainWindowBounds.Y <= p.Y) && (mainWindowBounds.Bottom >= p.Y))
            {
                // Click on mainwindow
                selectedGraph = manager;
            }
            else
            {
                // click on slave
                Point clickLocInSlaveControl = splitContainer.ScrollPanel.PointToClient(splitContainer.PointToScreen(p));
                selectedGraph = allSlavesManager.GetGraphAtMousePosition(clickLocInSlaveControl);
            }
            // Collapsed or hidden graphs are returned to the caller but never selected.
            if (selectedGraph != null)
            {
                if (!selectedGraph.IsCollapsed())
                {
                    if (selectedGraph.IsVisible())
                    {
                        SetSelectedGraph(selectedGraph);
                    }
                }
            }
            return selectedGraph;
        }

        /// <summary>
        /// Print settings come from the main manager.
        /// </summary>
        public PrintSettings GetPrintSettings()
        {
            return manager.PrintSettings;
        }

        public CustomPrintControl GetMainPrintControl()
        {
            return this.splitContainer;
        }

        public Size PixelSize
        {
            get { return this.ClientSize; }
        }

        /// <summary>
        /// The main manager is laid out at the print rectangle. PostPrint recomputes paint data for
        /// the screen afterwards.
        /// </summary>
        protected override void PrintTo(Graphics printGfx, Rectangle mainWindowPrintRect)
        {
            base.PrintTo(printGfx, mainWindowPrintRect);
            // The main manager's bounds stay at the print rectangle until the next layout.
            manager.Bounds = mainWindowPrintRect;
            manager.Print(printGfx);
        }

        /// <summary>
        /// After printing, the main manager's paint data, legend and markers are recomputed for the
        /// screen.
        /// </summary>
        protected override void PostPrint()
        {
            base.PostPrint();
            manager.CalcPaintData(null, false);
            manager.Legend.Update();
            manager.MarkerManager.Update();
        }

        /// <summary>
        /// Casts the main manager's input mode to this view's InputMode type.
        /// </summary>
        public InputMode InputMode
        {
            get
            {
                return (InputMode)manager.MainInputMode;
            }
        }

        /// <summary>
        /// True when anyone listens for new results or for marker changes.
        /// </summary>
        public bool HasObservers()
        {
            return (NewResult != null) || (MarkersChanged != null);
        }

        public event ObserverResult NewResult;

        /// <summary>
        /// Forwards observer data to NewResult subscribers. Nothing happens without subscribers.
        /// </summary>
        public void FireObserverResult(ObserverData data)
        {
            NewResult?.Invoke(data);
        }

        public event EventHandler MarkersChanged;

        public void FireMarkersChanged()
        {
            MarkersChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Builds a new list with one DataId per main curve, in curve order.
        /// </summary>
        public List<string> SpectrumIds
        {
            get
            {
                List<Curve> curves = manager.AcManager.Curves;
                List<string> result = new List<string>(curves.Count);
                foreach (Curve curve in curves)
                {
                    result.Add(curve.DataId);
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the main marker manager's observer marker list.
        /// </summary>
        public List<ObserverMarker> Markers
        {
            get
            {
                return manager.MarkerManager.ObserverMarkers;
            }
        }

#pragma warning disable CS0618 // Type or member is obsolete
        /// <summary>
        /// Returns the input channel for spectrum and cycle calculations. orderEnable is true only
        /// for a spectrum calculation with order enabled. Unknown ids or other calculation types
        /// give null and false.
        /// </summary>
        public string RetrieveInfoFromInspectraId(string inspectraId, out bool orderEnable)
        {
            qualelia.Client.Data.IInspectraInfoProvider provider = host.GetService(typeof(qualelia.Client.Data.IInspectraInfoProvider)) as qualelia.Client.Data.IInspectraInfoProvider;
            CalculationInformation info = provider.GetInspectraInfo(inspectraId) as CalculationInformation;
            if (info == null)
            {
                orderEnable = false;
                return null;
            }
            SpectrumCalculationInformation spectrumInfo = info as SpectrumCalculationInformation;
            if (spectrumInfo != null)
            {
                orderEnable = spectrumInfo.CalculationProperties.OrderCalculationProperties.OrderEnable;
                return spectrumInfo.InputChannel;
            }
            CycleCalculationInformation cycleInfo = info as CycleCalculationInformation;
            if (cycleInfo != null)
            {
                orderEnable = false;
                return cycleInfo.InputChannel;
            }
            orderEnable = false;
            return null;
        }
#pragma warning restore CS0618 // Type or member is obsolete

        /// <summary>
        /// Offline hosts always report connected. Online hosts report the value from the last timer
        /// tick, which can lag by up to one interval.
        /// </summary>
        public bool IsServerConnected
        {
#pragma warning disable CS0618 // Type or member is obsolete
            get
            {
                if (OfflineHost)
                {
                    return true;
                }
                return (serverConnected);
            }
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// Same pattern for the running state: always true offline, and otherwise the last value
        /// seen by the tick.
        /// </summary>
        public bool IsServerRunning
        {
#pragma warning disable CS0618 // Type or member is obsolete
            get
            {
                if (OfflineHost)
                {
                    return true;
                }
                return (serverRunning);
            }
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// Computed on demand, unlike IsServerRunning, which returns the stored flag.
        /// </summary>
        public bool ServerIsRunning()
        {
            if (OfflineHost)
            {
                return true;
            }
            return manager.AcManager.AtLeastOneCurveIsActive();
        }

        /// <summary>
        /// False when the host offers no connection provider.
        /// </summary>
        public bool ServerConnected()
        {
            IServerConnectedProvider provider = host.GetService(typeof(IServerConnectedProvider)) as IServerConnectedProvider;
            return (provider != null) && provider.IsServerConnected();
        }

        /// <summary>
        /// Runs every 250 ms, online only. Connection and running state are tracked as edges:
        /// handlers and events fire only when the state flips, never on every tick.
        /// </summary>
        private void CheckDataServer_tick(object sender, EventArgs e)
        {
            // Takes the XML-load lock first, so a tick cannot run while LoadFromXml rebuilds the
            // curves. LoadFromXml uses the same lock, and CustomDispose sets DisposingOrDisposed,
            // which the tick checks inside it.
            lock (loadFromXMLLockObject)
            {
                if (DisposingOrDisposed)
                {
                    return;
                }
                lock (checkConnectedToServerLockObject)
                {
                    if (!ServerConnected())
                    {
#pragma warning disable CS0618 // Type or member is obsolete
                        if (serverConnected)
#pragma warning restore CS0618 // Type or member is obsolete
                        {
                            serverConnected = false;
                            // The view's own handler runs before the public event on each
                            // connection edge.
                            OnServerDisconnected(this, null);
                            ServerDisconnectedEvent?.Invoke(this, null);
                        }
                    }
                    else
                    {
#pragma warning disable CS0618 // Type or member is obsolete
                        if (!serverConnected)
#pragma warning restore CS0618 // Type or member is obsolete
                        {
                            serverConnected = true;
                            OnServerConnected(this, null);
                            ServerConnectedEvent?.Invoke(this, null);
                        }
                    }

                    // For an online host "running" means at least one curve is active. An offline
                    // host always counts as running.
                    if (!ServerIsRunning())
                    {
#pragma warning disable CS0618 // Type or member is obsolete
                        if (serverRunning)
#pragma warning restore CS0618 // Type or member is obsolete
                        {
                            serverRunning = false;
                            // Stopping and starting update only the internal handlers. There are
                            // no public events for running.
                            OnServerStoppedRunning();
                        }
                    }
                    else
                    {
#pragma warning disable CS0618 // Type or member is obsolete
                        if (!serverRunning)
#pragma warning restore CS0618 // Type or member is obsolete
                        {
                            serverRunning = true;
                            OnServerStartedRunning();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Losing the connection only refreshes the legend.
        /// </summary>
        private void OnServerDisconnected(object sender, EventArgs args)
        {
            manager.Legend.Update();
        }

        private void OnServerConnected(object sender, EventArgs args)
        {
            // Compares the main input mode before and after the server settings are reapplied.
            // Paint data is reset only for an online host whose time/order mode changed on
            // reconnect.
            bool prevInputMode = ((manager.MainInputMode != FFTInputMode.time));
            manager.Legend.Update();
            manager.AcManager.OnServerConnected(host);
            manager.ZoneManager.UpdateBandZones();
            manager.MarkerManager.SyncMarkersWithServer();
            bool newInputMode = ((manager.MainInputMode != FFTInputMode.time));
            if ((!OfflineHost) && (prevInputMode != newInputMode))
            {
                // An online host whose time/order mode flipped, for example from time to order,
                // gets a full reset pass. Unchanged modes keep their data.
                manager.PerformActions(new SettingsActions(true, false));
            }
        }

        /// <summary>
        /// Full rebuild when data starts: paint data, calculator buffers and marker, zone, factor
        /// and layout buffers are cleared, and settings are reapplied before the actions run.
        /// Offline hosts skip PerformActions.
        /// </summary>
        private void OnServerStartedRunning()
        {
            if (OfflineHost)
            {
                // An offline host first passes the number of offline Inspectra inputs to the curve
                // manager, when the host provides them.
                IOfflineInputs offlineInputs = host.GetService(typeof(IOfflineInputs)) as IOfflineInputs;
                if (offlineInputs != null)
                {
                    manager.AcManager.UpdateOfflineInspectraInputs(offlineInputs.GetNrOfflineInspectraInputs());
                }
            }
            manager.ZoneManager.UpdateBandZones();
            manager.AcManager.OnServerStartedRunning(host);
            manager.AcManager.ResetPaintData();
            foreach (Curve curve in manager.AcManager.Curves)
            {
                curve.ClearCalculatorBuffers();
            }
            // Reapplies an unchanged copy of the main settings after the data has been cleared.
            manager.ApplySettings(manager.CreateSettings());
            SettingsActions actions = new SettingsActions(true, false);
            manager.Legend.Update();
            manager.ZoneManager.UpdateBandZones();
            manager.MarkerManager.ResetBuffers();
            manager.ZoneManager.ResetBuffers();
            manager.AbManager.ResetFactorBuffers();
            manager.MarkerManager.SyncMarkersWithServer();
            manager.LayoutManager.ResetBuffer();

            if (!OfflineHost)
            {
                manager.PerformActions(actions);
            }
        }

        /// <summary>
        /// Stopping only informs the curve manager and refreshes the legend. Data is kept.
        /// </summary>
        private void OnServerStoppedRunning()
        {
            manager.AcManager.OnServerStoppedRunning(host);
            manager.Legend.Update();
        }

        /// <summary>
        /// No licensed options are reported.
        /// </summary>
        public int[] GetOptionLicenses()
        {
            return new int[0];
        }

        /// <summary>
        /// Licence values are ignored.
        /// </summary>
        public void SetOptionLicenseValues(int[] values)
        {
        }

        /// <summary>
        /// Contour layout is always reported as licensed.
        /// </summary>
        public bool ContourLicensed { get; } = true;
        /// <summary>
        /// Always true, returned by GetShowGrippers.
        /// </summary>
        private readonly bool showGrippers = true;

        public event EventHandler OptionLicensesChanged;

        /// <summary>
        /// The same factor is applied to all four scaled fonts and the main window height.
        /// </summary>
        public void SetScaleFactor(float f)
        {
            ManagerSettings settings = manager.CreateSettings();
            settings.resourceSettings.scaledFontLegend.Factor = f;
            settings.resourceSettings.scaledFontAxis.Factor = f;
            settings.resourceSettings.scaledFontLabel.Factor = f;
            settings.resourceSettings.scaledFontTimeParameters.Factor = f;
            splitContainer.ScaledMainWindowHeight.Factor = f;
            // Settings are applied before the layout, so the layout uses the scaled fonts and
            // height.
            manager.ApplySettings(settings);
            splitContainer.DoGeneralLayout();
        }

        /// <summary>
        /// Keeps the current effective fonts and height as the new base values, then sets the
        /// factor back to 1 so the sizes do not jump.
        /// </summary>
        public void ResetScaleFactor()
        {
            ManagerSettings settings = manager.CreateSettings();
            settings.resourceSettings.scaledFontLegend.InternalFont = settings.resourceSettings.scaledFontLegend.ActualFont;
            settings.resourceSettings.scaledFontLegend.Factor = 1;

            settings.resourceSettings.scaledFontAxis.InternalFont = settings.resourceSettings.scaledFontAxis.ActualFont;
            settings.resourceSettings.scaledFontAxis.Factor = 1;

            settings.resourceSettings.scaledFontLabel.InternalFont = settings.resourceSettings.scaledFontLabel.ActualFont;
            settings.resourceSettings.scaledFontLabel.Factor = 1;

            settings.resourceSettings.scaledFontTimeParameters.InternalFont = settings.resourceSettings.scaledFontTimeParameters.ActualFont;
            settings.resourceSettings.scaledFontTimeParameters.Factor = 1;

            // The main window height is rebased the same way as the fonts.
            splitContainer.ScaledMainWindowHeight.InternalValue = splitContainer.ScaledMainWindowHeight.ActualValue;
            splitContainer.ScaledMainWindowHeight.Factor = 1;

            manager.ApplySettings(settings);
            splitContainer.DoGeneralLayout();
        }

        /// <summary>
        /// Returns the main curve manager's bands-and-events settings object.
        /// </summary>
        public BandsAndEventsSettings GetBandsAndEventsSettings()
        {
            return manager.AcManager.BandsAndEventsSettings;
        }

        /// <summary>
        /// An unknown curve gives an empty list. Default is replaced by the curve's own band
        /// function before the lookup.
        /// </summary>
        public List<int> GetCandidateEventNumbersForShowingLimits(Guid curveId, InspectraAnalogSignalFunction bf)
        {
            List<int> result = new List<int>();
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            if (curve == null)
            {
                return result;
            }
            if (bf == InspectraAnalogSignalFunction.Default)
            {
                bf = curve.BandCurveFunction;
            }
            return curve.GetEventNumbersForShowingLimitCurves(bf);
        }

        /// <summary>
        /// False when the curve does not exist, its settings are not FFT settings, or the band has
        /// no metadata entry.
        /// </summary>
        public bool BandIsVisible(Guid curveId, int bandNumber)
        {
            FFTCurveSettings settings = GetCurveSettings(curveId) as FFTCurveSettings;
            if (settings == null)
            {
                return false;
            }
            var bandMd = settings.BandMetadata.Find(x => x.BandNumber == bandNumber);
            return (bandMd != null) && (bandMd.ShowBand);
        }

        /// <summary>
        /// An unknown curve id is ignored, and the same holds for the bands and collapse calls
        /// below.
        /// </summary>
        public void VisualizeBand(Guid curveId, bool visible, int bandNumber)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            curve?.VisualizeBand(visible, bandNumber);
        }

        public void VisualizeBands(Guid curveId, bool visible, List<int> bandNumbers)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            curve?.VisualizeBands(visible, bandNumbers);
        }

        /// <summary>
        /// False when the curve is unknown or the band has no metadata entry.
        /// </summary>
        public bool BandIsCollapsed(Guid curveId, int bandNumber)
        {
            CurveSettings settings = GetCurveSettings(curveId);
            if (settings == null)
            {
                return false;
            }
            var bandMd = settings.BandMetadata.Find(x => x.BandNumber == bandNumber);
            return (bandMd != null) && (bandMd.ShowCollapsed == true);
        }

        public void CollapseBand(Guid curveId, bool collapse, int bandNumber)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            curve?.CollapseBand(collapse, bandNumber);
        }

        /// <summary>
        /// Both overloads return null for an unknown curve.
        /// </summary>
        public ViewBandMetadata GetSpectrumBandMetadata(Guid curveId, int bandNumber)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            return curve?.GetBandMetadata(bandNumber);
        }

        public List<ViewBandMetadata> GetSpectrumBandMetadata(Guid curveId)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            return curve?.GetBandMetadata();
        }

        /// <summary>
        /// Looks the curve up and passes the metadata on to it.
        /// </summary>
        public void UpdateSpectrumBandMetadata(Guid curveId, ViewBandMetadata spectrumBandMetadata)
        {
            Curve curve = this.manager.AcManager.GetCurveWithCurveId(curveId);
            curve.UpdateSpectrumBandMetadata(spectrumBandMetadata);
        }

        /// <summary>
        /// The show-bands and collapsed-bands flags are read and written on the main curve manager.
        /// </summary>
        public bool IsShowBands()
        {
            return this.manager.AcManager.IsShowBands();
        }

        public bool IsEnableCollapsedBands()
        {
            return this.manager.AcManager.IsEnableCollapsedBands();
        }

        public void UpdateShowBands(bool bShow)
        {
            manager.AcManager.UpdateShowBands(bShow);
        }

        public void UpdateEnableCollapsedBands(bool bShow)
        {
            manager.AcManager.UpdateEnableCollapsedBands(bShow);
        }

        /// <summary>
        /// Id of the main marker manager's interactive marker.
        /// </summary>
        public Guid GetInteractiveMarkerId()
        {
            return manager.MarkerManager.InteractiveMarkerId;
        }

        /// <summary>
        /// Marker values for one marker and harmonic across the given curves and record.
        /// </summary>
        public List<MarkerValue> GetMarkerValues(Guid markerGuid, int harmonicNumber, List<Guid> curveGuids, int recordNumber)
        {
            return manager.MarkerManager.GetSpectrumMarkerValues(markerGuid, harmonicNumber, curveGuids, recordNumber);
        }

        /// <summary>
        /// The same tick axis unit that ChangeMarkerMultiplierTextBox uses as the text box tooltip.
        /// </summary>
        public string GetTickAxisUnit()
        {
            return manager.AbManager.TickAxisUnit;
        }

        /// <summary>
        /// Unknown curves report FillStyle.None. GetCurveStyle reports CurveStyle.Curve in that
        /// case.
        /// </summary>
        public FillStyle GetFillStyle(Guid curveId)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            if (curve != null)
            {
                return curve.FillStyle;
            }
            return FillStyle.None;
        }

        public CurveStyle GetCurveStyle(Guid curveId)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            if (curve != null)
            {
                return curve.CurveStyle;
            }
            return CurveStyle.Curve;
        }
        /// <summary>
        /// Returns the slice values for one curve, marker and harmonic through the out argument.
        /// </summary>
        public void GetSliceData(Guid curveId, Guid markerId, int harmonicMultiplier, out List<MarkerValue> markerValues)
        {
            markerValues = manager.MarkerManager.GetSpectrumMarkerValues(curveId, markerId, harmonicMultiplier);
        }

#pragma warning disable CS0618 // Type or member is obsolete
        /// <summary>
        /// True while any drag line is being dragged: the slave manager's flag, the split
        /// container's line, or one inside a slave.
        /// </summary>
        public bool IsDraggingDragLine()
        {
            return allSlavesManager.draggingDragLine || splitContainer.IsDraggingDragLine() || allSlavesManager.SomeSlaveIsDragging();
        }

        public bool ContainsMouseCursor()
        {
            return splitContainer.ContainsMouseCursor();
        }

        public string GetMarkerTooltip(Guid markerId)
        {
            return manager.MarkerManager.GetMarkerTooltip(markerId);
        }

        /// <summary>
        /// Asks the host's module number provider for the module that holds the Inspectra id.
        /// </summary>
        public int GetInspectraModuleNumber(string inspectraId)
        {
            qualelia.Client.Data.IModuleNumberProvider provider = ViewHost3.GetService(typeof(qualelia.Client.Data.IModuleNumberProvider)) as qualelia.Client.Data.IModuleNumberProvider;
            return provider.GetModuleNumber(inspectraId);
        }

        /// <summary>
        /// The marker calls below forward straight to the main marker manager.
        /// </summary>
        public bool CanRotateLabelOfInteractiveMarker()
        {
            return manager.MarkerManager.CanRotateLabelOfInteractiveMarker();
        }

        public bool CanDoMarkersInSidebands()
        {
            return manager.MarkerManager.CanDoMarkersInSidebands();
        }

        public void DoMarkersInSidebands()
        {
            manager.MarkerManager.DoMarkersInSidebands();
        }

        public void AdvanceInteractiveLabelState()
        {
            manager.MarkerManager.AdvanceInteractiveLabelState();
        }

        public void ChangeMarkerCollapsedState(Guid markerId)
        {
            manager.MarkerManager.ChangeMarkerCollapsedState(markerId);
        }

        public void ChangeMarkerEnabledState(Guid markerId, bool enable)
        {
            manager.MarkerManager.ChangeMarkerEnabledState(markerId, enable);
        }

        public List<Guid> GetHighlightedMarkers()
        {
            return manager.MarkerManager.GetHighlightedMarkers();
        }

        public void ChangeHighlightedMarkers(List<Guid> markerIds)
        {
            manager.MarkerManager.ReplaceMarkersToHighlight(markerIds);
        }

        /// <summary>
        /// Colour zone calls forward straight to the main zone manager.
        /// </summary>
        public void EnableColorZone(Guid curveGuid, int bandNumber, bool enabled)
        {
            manager.ZoneManager.EnableColorZone(curveGuid, bandNumber, enabled);
        }

        public void EnableColorZonesIfBandsEnabled(Guid curveGuid)
        {
            manager.ZoneManager.EnableColorZonesIfBandsEnabled(curveGuid);
        }

        public void RemoveAllColorBands(Guid curveGuid)
        {
            manager.ZoneManager.RemoveAllColorBands(curveGuid);
        }

        public void MarkerSidebandOffsetChanged(Guid id, int recordNr, double sidebandOffset)
        {
            manager.MarkerManager.MarkerSidebandOffsetChanged(id, recordNr, sidebandOffset);
        }
#pragma warning restore CS0618 // Type or member is obsolete

        /// <summary>
        /// Both curve data getters forward to the main manager.
        /// </summary>
        public CurveData GetSelectedSynchronizedCurveData()
        {
            return manager.GetSelectedSynchronizedCurveData();
        }

        public CurveData GetSynchronizedCurveData()
        {
            return manager.GetSynchronizedCurveData();
        }

        /// <summary>
        /// Returns the interactive marker's tick value as a number, not the formatted text in the
        /// toolbar box.
        /// </summary>
        public double GetMainManagerInteractiveMarkerMultiplier()
        {
            return manager.MarkerManager.GetTickValueOfInteractiveMarker();
        }

#pragma warning disable CS0618 // Type or member is obsolete
        /// <summary>
        /// Forwards the id list to the main manager's RemoveInvalidDragIds.
        /// </summary>
        public void RemoveInvalidDragIds(List<string> ids)
        {
            manager.RemoveInvalidDragIds(ids);
        }

        /// <summary>
        /// Adds curves through the drag path and returns the ids of those created, in order. Null
        /// entries are skipped.
        /// </summary>
        public List<Guid> AddCurvesWithIds(string[] ids)
        {
            this.manager.SetDragStrings(ids);
            List<ICurve> curves = this.manager.DropCurve(null, -1);
            List<Guid> result = new List<Guid>();
            foreach (ICurve curve in curves)
            {
                if (curve != null)
                {
                    result.Add(curve.GetCurveId());
                }
            }
            return result;
        }
#pragma warning restore CS0618 // Type or member is obsolete

        /// <summary>
        /// Pauses and resumes the main manager directly. Unlike Realtime, these leave the play and
        /// pause buttons, the overlay and the idle timer untouched.
        /// </summary>
        public void Pause()
        {
            manager.Pause();
        }

        public void UnPause()
        {
            manager.UnPause();
        }

        /// <summary>
        /// The main manager's paused flag is the single source of the paused state for the whole
        /// view.
        /// </summary>
        public bool IsPaused()
        {
            return manager.Paused;
        }

        public bool CanShowSpectrumMarkers()
        {
            return manager.MarkerManager.CanShowMarker();
        }

        /// <summary>
        /// ok is set by the zone manager and tells whether a colour was found.
        /// </summary>
        public Color GetColorOfBand(Guid curveId, int bandNumber, out bool ok)
        {
            return manager.ZoneManager.GetColorOfBand(curveId, bandNumber, out ok);
        }

        /// <summary>
        /// Invalidates the split container with all its children, then the slaves and the main
        /// manager.
        /// </summary>
        public void FullInvalidate()
        {
            splitContainer.Invalidate(true);
            this.AllSlavesManager.Invalidate();
            manager.Invalidate();
        }

        /// <summary>
        /// A null set invalidates nothing.
        /// </summary>
        public void Invalidate(HashSet<IGraphManager> managersToInvalidate)
        {
            if (managersToInvalidate == null)
            {
                return;
            }
            // The loop variable named manager shadows the main manager field inside the loop.
            foreach (var manager in managersToInvalidate)
            {
                manager.Invalidate();
            }
        }

        /// <summary>
        /// While set, GetLeftWidthOfOtherManagers returns nothing, so graphs are laid out on their
        /// own during printing.
        /// </summary>
        bool bBlockLeftWidth = false;
        public void DisableLeftWidthBeforePrinting()
        {
            // Widths are reset before the block is set, so printing starts from fresh left widths.
            ResetLeftWidth(false);
            bBlockLeftWidth = true;
        }

        public void ReEnableLeftWidthAfterPrinting()
        {
            bBlockLeftWidth = false;
        }

        /// <summary>
        /// The parameterless version also lays out all managers.
        /// </summary>
        public void ResetLeftWidth()
        {
            ResetLeftWidth(true);
        }

        public void ResetLeftWidth(bool doLayoutAllManagers)
        {
            // Passes true to both layout managers. ClearLeftWidth below passes false.
            manager.LayoutManager.ResetLeftWidth(true);
            allSlavesManager?.ResetLeftWidth(true);
            if (doLayoutAllManagers)
            {
                DoLayoutAllManagers();
            }
        }

        public void ClearLeftWidth()
        {
            manager.LayoutManager.ResetLeftWidth(false);
            allSlavesManager?.ResetLeftWidth(false);
        }

        /// <summary>
        /// During printing nothing is returned, so other graphs do not widen this one's left
        /// margin.
        /// </summary>
        public Dictionary<IGraphManager, int> GetLeftWidthOfOtherManagers(IGraphManager man)
        {
            Dictionary<IGraphManager, int> leftWidth = new Dictionary<IGraphManager, int>();
            if (bBlockLeftWidth)
            {
                return leftWidth;
            }
            // The main window is included only when it is not the graph asking and it is visible.
            if ((manager != man) && (!manager.LayoutManager.MainWindowInvisible))
            {
                leftWidth.Add(manager, manager.LayoutManager.GetTotalLeftWidthInLastLayout());
            }
            Dictionary<IGraphManager, int> otherSlaveWidth = allSlavesManager.GetLeftWidthOfOtherManagers(man);
            foreach (var item in otherSlaveWidth.Keys)
            {
                // Slave widths are merged in key by key, and Add throws if a key already exists.
                leftWidth.Add(item, otherSlaveWidth[item]);
            }
            return leftWidth;
        }

        public OverlayWindowManager GetOverlayWindowManager()
        {
            return overlayWindowManager;
        }

        /// <summary>
        /// Returns null when the curve, its record data or its value axis is missing. Default band
        /// function falls back to the curve's own.
        /// </summary>
        public ResultInformation GetFFTInformation(int recordNumber, Guid curveId, InspectraAnalogSignalFunction bandFunction)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            if (curve == null)
            {
                return null;
            }
            CurveData curveData = curve.GetCurveData(recordNumber);
            if (curveData == null)
            {
                return null;
            }
            ValueAxis axis = manager.AcManager.GetValueAxis(curve);
            if (axis == null)
            {
                return null;
            }
            if (bandFunction == InspectraAnalogSignalFunction.Default)
            {
                bandFunction = curve.BandCurveFunction;
            }
            ResultInformation result = new ResultInformation()
            {
                BandInformations = curveData.BandInformations,
                CombinationInformations = curveData.CombinationInformations,
                TimeInformations = new List<TimeInformation>(curveData.TimeInformations),
                DataDelta = curve.DeltaBase,
                DataValues = curveData.GetData(manager.BandSpectrum, bandFunction, curve.BandFunctionDifferenceConfig, curve.EventMode, curve.TeachReferenceForLimits)
            };
            return result;
        }

        /// <summary>
        /// One id per main curve, in curve order.
        /// </summary>
        public List<Guid> GetCurveIds()
        {
            List<Guid> result = new List<Guid>();
            List<Curve> curves = manager.AcManager.Curves;
            for (int i = 0; i < curves.Count; i++)
            {
                Guid id = curves[i].GetCurveId();
                result.Add(id);
            }
            return result;
        }

        public List<CurveMetadata> GetCurvesMetadata()
        {
            return manager.AcManager.GetCurvesMetadata();
        }

        /// <summary>
        /// Builds a new settings object from the curve. Null for unknown ids.
        /// </summary>
        public CurveSettings GetCurveSettings(Guid id)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(id);
            if (curve == null)
            {
                return null;
            }
            return curve.CreateSettings();
        }

        /// <summary>
        /// True when the main curve manager holds a curve with this id.
        /// </summary>
        public bool HasCurveWithId(Guid id)
        {
            Curve c = manager.AcManager.GetCurveWithCurveId(id);
            return c != null;
        }

        /// <summary>
        /// The final true is passed on to the ab manager's GetMinAndMax.
        /// </summary>
        public void GetBaseExtremesOfSelectedPlane(out double min, out double max, ScaleType baseScaleType)
        {
            manager.AbManager.GetMinAndMax(out min, out max, baseScaleType, true);
        }

        public double GetTickAxisMaximum(int selectedRecord)
        {
            return manager.MarkerManager.GetTickAxisMaximum(selectedRecord);
        }

        public AbSettings GetAbSettings()
        {
            return manager.AbManager.CreateSettingsWithAxesSettings();
        }

        public List<ScaleDouble> GetZoomStackAb()
        {
            return manager.AbManager.GetZoomStack();
        }

        /// <summary>
        /// Selected record, plane count, lock and active state are read straight from their
        /// sources.
        /// </summary>
        public int GetSelectedRecord()
        {
            return manager.AcManager.SelectedRecord;
        }

        public int GetPlaneCountSetting()
        {
            return manager.LayoutManager.PlaneCountSetting;
        }

        public bool IsLocked()
        {
            return Locked;
        }

        public bool IsActive()
        {
            return Active;
        }

        /// <summary>
        /// The getters down to GetViewName expose this view, its controls and its name to the
        /// managers.
        /// </summary>
        public FFTView GetView()
        {
            return this;
        }

        public ControlCollection GetControls()
        {
            return this.Controls;
        }

        public string GetViewName()
        {
            return ViewName;
        }

        /// <summary>
        /// The split container gets the same background colour as this control.
        /// </summary>
        public void ChangeBackColor(Color backColor)
        {
            this.BackColor = backColor;
            splitContainer.BackColor = backColor;
        }

        /// <summary>
        /// A missing display name becomes an empty string.
        /// </summary>
        public string GetStringToShow(string channelId)
        {
            string result = ((IChannelIdParser)host.GetService(typeof(IChannelIdParser))).GetDisplayName(channelId);
            if (result == null)
                result = "";
            return result;
        }

        public bool HideMarkerDots
        {
            get
            {
                return manager.MarkerManager.HideMarkerDots;
            }
        }

        /// <summary>
        /// Forwards the changed curve ids and flags to the slaves.
        /// </summary>
        public void MainPaintDataUpdated(List<Guid> ids,
                           bool doNotInvalidate = false,
                           bool calcPaintData = true,
                           bool resetDynamicScaleSliders = true)
        {
            AllSlavesManager.SourcePaintDataUpdated(ids, doNotInvalidate, calcPaintData, resetDynamicScaleSliders);
        }

        /// <summary>
        /// Forwards the update object to the slaves.
        /// </summary>
        public void ManagerUpdated(ManagerUpdatedObject updatedObject)
        {
            AllSlavesManager.ManagerUpdated(updatedObject);
        }

        /// <summary>
        /// Casts the InputMode property back to FFTInputMode.
        /// </summary>
        public FFTInputMode GetInputMode()
        {
#pragma warning disable CS0618 // Type or member is obsolete
            return (FFTInputMode)InputMode;
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// 0 for an unknown curve or one without FFT settings.
        /// </summary>
        public double GetStartLength(Guid curveGuid)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveGuid);
            if (curve == null || curve.FFTSettings == null)
                return 0;
            return curve.FFTSettings.CalcSettings.ResLength;
        }

        /// <summary>
        /// Returns -1 for an unknown curve, and GetCurveMaxBase does the same.
        /// </summary>
        public double GetCurveDeltaBase(Guid id)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(id);
            if (curve == null)
                return -1;
            return curve.DeltaBase;
        }

        public double GetCurveMaxBase(Guid id)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(id);
            if (curve == null)
                return -1;
            return curve.MaxFreq;
        }

        /// <summary>
        /// -1 for an unknown curve.
        /// </summary>
        public int GetColorIndex(Guid curveId)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            if (curve != null)
            {
                return curve.ColorIndex;
            }
            return -1;
        }

        /// <summary>
        /// -1 when there are no curves. Otherwise the colour of the first curve's value axis.
        /// </summary>
        public int GetAxisColorIndexOfFirstCurve()
        {
            if (manager.AcManager.Curves.Count > 0)
            {
                return manager.AcManager.GetValueAxis(manager.AcManager.Curves[0]).ColorIndex;
            }
            return -1;
        }

        /// <summary>
        /// The settings getters return values built by the main manager's sub-managers. General
        /// settings are cloned.
        /// </summary>
        public ZoneManagerSettings GetZoneManagerSettings()
        {
            return manager.ZoneManager.CreateSettings();
        }

        public MarkerSettings GetMarkerSettings()
        {
            return manager.MarkerManager.CreateSettings();
        }

        public GeneralSettings GetGeneralSettings()
        {
            return manager.General.Clone();
        }

        public ResourceSettings GetResourceSettings()
        {
            return manager.GetResourceSettings();
        }

        /// <summary>
        /// Both zone getters use the currently selected record.
        /// </summary>
        public ZoneData[] GetCurrentZones_Y(Guid curveId)
        {
            return manager.ZoneManager.GetCurrentYData(curveId, manager.AcManager.SelectedRecord);
        }

        public ZoneData[] GetCurrentZones_X(Guid curveId)
        {
            return manager.ZoneManager.GetCurrentXData(curveId, manager.AcManager.SelectedRecord);
        }

        private int counterDoLayoutAllManagers = 0;
        /// <summary>
        /// The counter tracks nested calls. Only the outermost call recomputes paint data, so a
        /// layout started from inside another layout does not compute it twice.
        /// </summary>
        public void DoLayoutAllManagers()
        {
            // For example, a layout that triggers a nested call raises the counter to 2. The
            // nested call drops it to 1 and skips paint data, and the outer call drops it to 0 and
            // computes.
            counterDoLayoutAllManagers++;
            manager.LayoutManager.DoLayout(new HashSet<IGraphManager>());
            allSlavesManager.DoLayoutAllLayoutManagers();
            counterDoLayoutAllManagers--;
            if (counterDoLayoutAllManagers == 0)
            {
                // Slave paint data is computed before the main manager's.
                allSlavesManager.CalcPaintDataInSlaves();
                manager.CalcPaintData(null, false);
            }
        }

        /// <summary>
        /// -1 for an unknown curve or one without FFT settings.
        /// </summary>
        public int GetNumberOfSamples(Guid curveId)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            if (curve == null || curve.FFTSettings == null)
                return -1;
            return curve.FFTSettings.CalcSettings.ResData;
        }

        /// <summary>
        /// 0 for an unknown curve.
        /// </summary>
        public int GetDataTimeBase(Guid curveId)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            if (curve == null)
                return 0;
            return curve.Settings.TbData;
        }

        /// <summary>
        /// Both outputs are -1 for an unknown curve.
        /// </summary>
        public void GetInfoForTimeSlave(Guid curveId, out double delta, out double max)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            if (curve == null)
            {
                delta = -1;
                max = -1;
            }
            else
            {
                curve.GetInfoForTimeSlave(out delta, out max);
            }
        }

        /// <summary>
        /// Forwards to the main curve manager.
        /// </summary>
        public string GetTimeUnitForSlave()
        {
            return manager.AcManager.GetTimeUnitForSlave();
        }

        public double GetMarkerTickValue(Guid markerId, int recordNumber)
        {
            double res;
            bool bIsValid;
            res = manager.MarkerManager.GetTickFreq(markerId, out bIsValid, recordNumber);
            // Treats the MaxValue/MinValue sentinels from the marker manager as NaN. An invalid
            // marker also returns NaN.
            if ((res == double.MaxValue) || (res == double.MinValue))
            {
                res = double.NaN;
            }
            if (!bIsValid)
            {
                return double.NaN;
            }
            return res;
        }

        /// <summary>
        /// Forwards to the main marker manager for the marker's sideband unit factor.
        /// </summary>
        public double GetSidebandUnitFactor(Guid id)
        {
            return manager.MarkerManager.GetFrontSidebandUnitFactor(id);
        }

        public double GetSidebandOffset(Guid markerId, int recordNumber)
        {
            double res;
            bool bIsValid;
            res = manager.MarkerManager.GetSidebandOffset(markerId, true, true, out bIsValid, recordNumber);
            // As in GetMarkerTickValue, except that an invalid marker returns -1 here, not NaN.
            if ((res == double.MaxValue) || (res == double.MinValue))
            {
                res = double.NaN;
            }
            if (!bIsValid)
            {
                return -1;
            }
            return res;
        }

        /// <summary>
        /// Both record counts come from the main curve manager.
        /// </summary>
        public int GetNumberOfNotHiddenRecords()
        {
            return manager.AcManager.GetNbOfNotHiddenRecordsWithData();
        }

        public int GetNbOfRecordsWithData(Guid curveGuid)
        {
            return manager.AcManager.GetNbOfRecordsWithData(curveGuid);
        }

        /// <summary>
        /// After the main marker moves, only slices and scatters that follow the interactive marker
        /// are refreshed.
        /// </summary>
        public void InteractiveMarkerMoved(double tickValue)
        {
            manager.MarkerManager.MoveInteractiveMarker(tickValue, true);
            foreach (var profileSlaveManager in allSlavesManager.SliceManagers)
            {
                if (profileSlaveManager.SliceMarkerIsInteractive)
                {
                    profileSlaveManager.SourcePaintDataUpdated(profileSlaveManager.AcManager.GetAllCurveIds());
                }
            }
            foreach (ScatterManager scatterSlaveManager in allSlavesManager.ScatterManagers)
            {
                if (scatterSlaveManager.ScatterMarkerIsInteractive)
                {
                    scatterSlaveManager.SourcePaintDataUpdated(scatterSlaveManager.AcManager.GetAllCurveIds());
                }
            }
        }

        /// <summary>
        /// Interactive markers go through InteractiveMarkerMoved. A static marker moves in the
        /// given record, and then every slice is refreshed, but not the scatters.
        /// </summary>
        public void FrequencyMarkerMoved(Guid id, int recordNr, double tickValue)
        {
            if (manager.MarkerManager.IsInteractiveMarkerId(id))
            {
                InteractiveMarkerMoved(tickValue);
                return;
            }
            manager.MarkerManager.MoveStaticMarker(tickValue, recordNr, id);
            foreach (var profileSlaveManager in allSlavesManager.SliceManagers)
            {
                profileSlaveManager.SourcePaintDataUpdated(profileSlaveManager.AcManager.GetAllCurveIds());
            }
        }

        /// <summary>
        /// A move to the record already selected does nothing. The slave that started the move is
        /// left out, since it already shows that record.
        /// </summary>
        public void RecordMoved(int recordNumber, SlaveGraphManager sourceSlaveManager)
        {
            if (manager.AcManager.SelectedRecord == recordNumber)
            {
                return;
            }
            manager.AcManager.ChangeSelectedRecord(recordNumber, sourceSlaveManager);
            foreach (var profileSlaveManager in allSlavesManager.SliceManagers)
            {
                if (profileSlaveManager != sourceSlaveManager)
                {
                    profileSlaveManager.SelectedRecordChanged();
                }
            }
            manager.Invalidate();
        }

        /// <summary>
        /// Reports the flag set at the start of CustomDispose.
        /// </summary>
        public bool DisposedOrDisposing()
        {
            return DisposingOrDisposed;
        }

        /// <summary>
        /// Base range from the main base axis, vertical range from the value axis of the given
        /// curve.
        /// </summary>
        public void GetZoom(Guid curveId, out double minBase, out double maxBase, out double minVert, out double maxVert)
        {
            minBase = manager.AbManager.BaseAxis.CurrentScale.Min;
            maxBase = manager.AbManager.BaseAxis.CurrentScale.Max;
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            minVert = manager.AcManager.GetValueAxis(curve).CurrentScale.Min;
            maxVert = manager.AcManager.GetValueAxis(curve).CurrentScale.Max;
        }

        /// <summary>
        /// Precisions come from the marker manager for the given curve.
        /// </summary>
        public void GetPrecisions(out int xPrecision, out int yPrecision, Guid curveId)
        {
            Curve curve = manager.AcManager.GetCurveWithCurveId(curveId);
            manager.MarkerManager.GetPrecisions(out xPrecision, out yPrecision, curve);
        }

        /// <summary>
        /// Returns information only when it fits the mode: spectrum information for FFT, cycle
        /// information for cycle. Otherwise null.
        /// </summary>
        public CalculationInformation GetCalculationInformation(string inspectraId)
        {
            CalculationInformation info = GetCalculationInformation(inspectraId, this.ViewHost3);
            if ((Mode == ViewMode.FFT) && (info is SpectrumCalculationInformation))
            {
                return info;
            }
            if ((Mode == ViewMode.Cycle) && (info is CycleCalculationInformation))
            {
                return info;
            }
            return null;
        }

        /// <summary>
        /// The static version returns whatever the host reports, with no mode filter.
        /// </summary>
        public static CalculationInformation GetCalculationInformation(string inspectraId, IViewHost3 viewHost3)
        {
            qualelia.Client.Data.IInspectraInfoProvider provider = viewHost3.GetService(typeof(qualelia.Client.Data.IInspectraInfoProvider)) as qualelia.Client.Data.IInspectraInfoProvider;
            return provider.GetInspectraInfo(inspectraId) as CalculationInformation;
        }

        /// <summary>
        /// Reports the control's own IsDisposed, unlike DisposedOrDisposing.
        /// </summary>
        public bool IsAlreadyDisposed()
        {
            return IsDisposed;
        }

        /// <summary>
        /// Only calls the base paint.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        public bool GetShowGrippers()
        {
            return showGrippers;
        }

        /// <summary>
        /// The main manager wins when it is selected. Otherwise the slave manager reports its
        /// selection, which may be null.
        /// </summary>
        public IManager GetSelectedIManager()
        {
            if (manager.IsSelected())
            {
                return manager;
            }
            return allSlavesManager.GetSelectedIManager();
        }

        /// <summary>
        /// Clears the main and slave selection and refreshes the toolbar for an empty selection.
        /// </summary>
        public void SetNoSelectedGraph()
        {
            manager.SetSelected(false);
            allSlavesManager.SetSelectedGraph(null);
            UpdateToolbarDependingOnSelection();
        }

        /// <summary>
        /// Null, collapsed or invisible graphs clear the selection and return false. Otherwise only
        /// the main manager or the one slave chosen stays selected, and the toolbar is refreshed to
        /// match it.
        /// </summary>
        public bool SetSelectedGraph(IManager graph)
        {
            if (graph == null || graph.IsCollapsed() || (!graph.IsVisible()))
            {
                SetNoSelectedGraph();
                return false;
            }
            // Choosing any slave deselects the main manager, so only one graph ends up selected.
            if (graph == manager)
            {
                graph.SetSelected(true);
            }
            else
            {
                manager.SetSelected(false);
            }
            allSlavesManager.SetSelectedGraph(graph);
            UpdateToolbarDependingOnSelection();
            return true;
        }

        public int GetNumberOfVisibleIGraphsSelected()
        {
            int n = 0;
            // The main window counts only when it is selected and not hidden. Selected slaves are
            // added by the slave manager.
            if (manager.IsSelected() && (!manager.LayoutManager.MainWindowInvisible))
            {
                n++;
            }
            n += this.manager.View.allSlavesManager.GetNumberOfVisibleIGraphsSelected();
            return n;
        }

        /// <summary>
        /// When the last visible slave is hidden and the main window is hidden too, the main window
        /// is shown again so the view is never empty.
        /// </summary>
        public void BeSureAtLeastSomethingIsVisualized()
        {
            // if the main window is visible, there is something visualized, which is great
            if (manager.IsVisible())
            {
                return;
            }
            // now test if the slaves have something visualized
            bool atLeastOne = allSlavesManager.SomethingIsVisualized();
            // if there is nothing visualized, visualize the main window
            if (!atLeastOne)
            {
                BtnShowHideMainWindowClick();
            }
            // if there is something visualized, we don't care about the main graph being visualized or not
        }

        /// <summary>
        /// Returns when the managers do not exist yet or the view is being disposed. When nothing
        /// can be selected, the selection is cleared.
        /// </summary>
        public void TryToSelectOneGraph()
        {
            if (manager == null || allSlavesManager == null)
            {
                return;
            }
            if (DisposingOrDisposed)
            {
                return;
            }

            bool atLeastOne = TryToSelectOneGraphInternal();
            if (!atLeastOne)
            {
                SetSelectedGraph(null);
            }
        }

        /// <summary>
        /// Order of preference: keep a single visible selection, then the main window if shown,
        /// then the first visible slave. Invisible graphs are deselected first so they do not
        /// count.
        /// </summary>
        private bool TryToSelectOneGraphInternal()
        {
            if (manager == null || allSlavesManager == null)
            {
                return false;
            }

            // deselect invisibles first
            if (!manager.IsVisible())
            {
                manager.SetSelected(false);
            }
            allSlavesManager.DeselectInvisibleIGraphs();

            // check if one is already selected, in that case exit
            if (GetNumberOfVisibleIGraphsSelected() == 1)
            {
                return true;
            }

            // priority for selecting main window
            if (!manager.LayoutManager.MainWindowInvisible)
            {
                return SetSelectedGraph(manager);
            }

            // slaves
            return allSlavesManager.SetSelectedFirstVisibleIGraphOnly();
        }

        /// <summary>
        /// Empty when there is no synchronization curve.
        /// </summary>
        public string GetMainAdvanceSignalUnit()
        {
            Curve curve = manager.AcManager.GetSynchronizationCurve();
            if (curve == null)
            {
                return string.Empty;
            }
            return curve.GetAdvanceSignalUnit();
        }

        /// <summary>
        /// Combines mode, band spectrum flag, curve settings and advance unit to pick the base axis
        /// unit for the given scale type.
        /// </summary>
        public string GetCorrectScaledBaseUnit(ScaleType baseScaleType)
        {
            return AbManager.GetCorrectScaledBaseUnit(this.Mode, manager.BandSpectrum, manager.AcManager.CreateSettings(), GetMainAdvanceSignalUnit(), baseScaleType);
        }

        /// <summary>
        /// Returns a fresh settings snapshot of the main curves.
        /// </summary>
        public AcSettings GetAcSettings()
        {
            return manager.AcManager.CreateSettings();
        }

        /// <summary>
        /// Created once, then only enabled and disabled. It ticks every 1000 ms on the UI thread.
        /// </summary>
        private void StartIdleTimer()
        {
            if (idleTimer == null)
            {
                idleTimer = new System.Windows.Forms.Timer();
                idleTimer.Interval = 1000;
                idleTimer.Tick += idleTimer_Tick;
            }
            idleTimer.Enabled = true;
        }

        /// <summary>
        /// Does nothing when the timer was never created.
        /// </summary>
        private void StopIdleTimer()
        {
            if (idleTimer != null)
            {
                idleTimer.Enabled = false;
            }
        }

        private void idleTimer_Tick(object sender, EventArgs e)
        {
            // Late ticks during disposal are ignored.
            if (DisposingOrDisposed)
            {
                return;
            }
            // Resumes live display once the user has been idle for at least MaxIdleTime.
            if (IdleTimer.GetIdleSeconds() >= manager.General.MaxIdleTime.TotalSeconds)
                this.Realtime = true;
        }

        /// <summary>
        /// Toolbar host for a labelled spinner that sets the tracking-marker width. The hosted
        /// control holds the label at index 0 and the spinner at index 1, and TrackWidthValue
        /// depends on that order.
        /// </summary>
        public class ToolStripTrackWidthItem : System.Windows.Forms.ToolStripControlHost
        {
            /// <summary>
            /// Raised after the value has been made even. It is a public delegate field rather than
            /// an event.
            /// </summary>
            public EventHandler ValueChanged;

            /// <summary>
            /// Hooks the spinner, the second child built by CreateNud, for value changes.
            /// </summary>
            public ToolStripTrackWidthItem()
                       : base(CreateNud())
            {
                (Control.Controls[1] as NumericUpDown).ValueChanged += ToolStripTrackWidthItem_ValueChanged;
            }

            /// <summary>
            /// Set only while the handler rounds an odd value, so the nested ValueChanged is
            /// ignored.
            /// </summary>
            bool bSkip = false;
            private void ToolStripTrackWidthItem_ValueChanged(object sender, EventArgs e)
            {
                if (bSkip)
                {
                    return;
                }

                // Only even track widths are passed on. The spinner steps by 2 from 2 to 50, but a
                // typed value can still be odd.
                if (TrackWidthValue % 2 != 0)
                {
                    bSkip = true;
                    // Rounds an odd width down to even, e.g. 7 becomes 6, 9 becomes 8. bSkip stops
                    // the nested ValueChanged that SetValue raises from running this handler again
                    // and firing ValueChanged twice.
                    TrackWidthValue = TrackWidthValue / 2 * 2;
                    bSkip = false;
                }

                ValueChanged?.Invoke(this, e);
            }

            /// <summary>
            /// The getter reads the spinner as a NumericUpDown. The setter goes through
            /// FormattedNumericUpDown.SetValue on the same control.
            /// </summary>
            public int TrackWidthValue
            {
                get { return (int)(Control.Controls[1] as NumericUpDown).Value; }
                set { (Control.Controls[1] as qualelia.Utilities.Forms.FormattedNumericUpDown).SetValue(value); }
            }

            /// <summary>
            /// Builds a 130x24 panel. The label is sized to its text plus 8 pixels and the spinner
            /// fills the rest, e.g. a 60-pixel label leaves 70 for the spinner. Math.Max keeps the
            /// width from going negative when the label is wider than the panel.
            /// </summary>
            private static Control CreateNud()
            {
                Control c = new Control();
                c.Size = new Size(130, 24);
                Label l = new Label();
                l.TextAlign = ContentAlignment.MiddleLeft;
                l.Text = Resources.TrackWidth + ":";
                l.Height = 24;
                l.Width = TextRenderer.MeasureText(l.Text, l.Font).Width + 8;
                l.Location = new Point(0, 0);
                c.Controls.Add(l);
                qualelia.Utilities.Forms.FormattedNumericUpDown nud = new qualelia.Utilities.Forms.FormattedNumericUpDown();
                nud.Increment = 2;
                nud.DecimalPlaces = 0;
                nud.Minimum = 2;
                nud.Maximum = 50;
                nud.Width = Math.Max(0, c.Width - l.Width);
                // The spinner starts right after the label and 4 pixels down.
                nud.Location = new Point(l.Right, 4);
                c.Controls.Add(nud);
                return c;
            }
        }
    }
}
