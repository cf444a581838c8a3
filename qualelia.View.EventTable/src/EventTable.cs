/*
 * A Windows Forms user control that shows event records from the HD reader in a DevExpress grid,
 * in live, pause, alarm, alarm pareto, query and offline modes. The public constructor gets the
 * reader from the host and creates a separate data source and timestamp-ordered set for each kind
 * of result. It then starts the timers, chooses the first mode, subscribes to the reader's events
 * and starts a background alarm sound thread. Dispose undoes this: it stops the timers,
 * unsubscribes, wakes the sound thread so it can end, releases every registered subset and
 * request, and clears the sets under dataLock. UpdateToolbar derives each button's state from
 * settings.Mode, hostType and isQueryRunning, and MarshalAction re-posts such calls to the UI
 * context when they arrive from another thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Threading;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.HD.Client.Forms.Properties;
using qualelia.Client.View;
using qualelia.HD.Common;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Client.Forms.HdSignalTree;
using qualelia.View.EventTable.Data;
using qualelia.View.EventTable.Dialogs;
using qualelia.View.HdQueries;
using qualelia.View.HdQueries.Collections;
using qualelia.View.HdQueries.Dialogs;
using qualelia.View.EventTable.Export;
using qualelia.View.EventTable.Properties;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;
using qualelia.Utilities.Forms;
using qualelia.Logging;
using Timer = System.Windows.Forms.Timer;

namespace qualelia.View.EventTable
{
    [ToolboxItem(false)]
    public partial class EventTable : UserControl, IView3, IViewWithProperties2, ICommandingView, IInteractiveView, IScaledView
    {
        /// <summary>
        /// Captures SynchronizationContext.Current when the type is first used, and MarshalAction
        /// posts work to that context. The type is therefore expected to be touched first on the UI
        /// thread, where a Windows Forms context is installed.
        /// </summary>
        static EventTable()
        {
            _uiContext = SynchronizationContext.Current;
            // One StringFormat shared by all instances: black-box fitting, text centred vertically
            // and aligned to the near edge, and no trimming.
            formatWordWrap = new StringFormat(StringFormatFlags.FitBlackBox);
            formatWordWrap.LineAlignment = StringAlignment.Center;
            formatWordWrap.Alignment = StringAlignment.Near;
            formatWordWrap.Trimming = StringTrimming.None;
        }

        protected readonly IViewHost3 host;
        protected readonly HostType hostType;

        protected IHdReaderWF hdReader;
        protected EventTableSettings settings;

        // they live at the same time
        private readonly object dataLock = new object();
        /// <summary>
        /// liveDataList is the grid-facing source, and liveDataSet holds the same records ordered
        /// by TimeStampComparer. liveData maps string keys to LiveStoreData, whose SubsetId and
        /// RequestId are treated as registered when they are zero or more, and Dispose releases
        /// those.
        /// </summary>
        private EventDataSource<EventReaderData> liveDataList;
        private OrderedSet<EventReaderData> liveDataSet;
        private Dictionary<string, LiveStoreData> liveData;

        /// <summary>
        /// The constructor leaves the pause source and set null, so code that reads them must allow
        /// for null.
        /// </summary>
        private EventDataSource<EventReaderData> pauseDataList;
        private OrderedSet<EventReaderData> pauseDataSet;
        private DateTime pauseTime;

        // alarm data updated simultaneously as live data
        private EventDataSource<EventReaderData> alarmDataList;
        /// <summary>
        /// Created once and never replaced; Dispose empties it under dataLock together with
        /// alarmDataList.
        /// </summary>
        private readonly Dictionary<string, EventReaderData> alarmDataDict;
        private Dictionary<string, LiveStoreData> alarmData;
        /// <summary>
        /// These two lists are not created by the constructor and start out null.
        /// </summary>
        private List<EventReaderData> alarmDataToAdd;
        private List<EventReaderData> alarmDataToRemove;
        private readonly HashSet<string> alarmSounds;
        /// <summary>
        /// The "eventTable alarmSound" background thread runs SoundProc. Dispose clears
        /// soundThreadActive and then sets the AutoResetEvent soundReset, so a thread waiting on it
        /// wakes up and can see that it should stop. Being a background thread, it does not keep
        /// the process alive.
        /// </summary>
        private readonly Thread soundThread;
        private readonly AutoResetEvent soundReset;
        private bool soundThreadActive;

        // query results
        private int queryMaxCount;
        /// <summary>
        /// The value -1 means no query request is outstanding. Dispose cancels any value of zero or
        /// more under dataLock and resets it to -1.
        /// </summary>
        private int queryRequestId;
        private readonly QueryEdit comboQuery;
        protected IMultiHdQuery cachedQuery;
        private IMultiHdQuery queryExecuted; // query waiting for/already executed query request (for subsignal handling!)
        /// <summary>
        /// Also starts at -1, so that no real request id matches it at first.
        /// </summary>
        private int lastFinalizedQueryRequestId;

        private EventDataSource<EventReaderData> queryDataList;
        private OrderedSet<EventReaderData> queryDataSet;

        // alarm pareto data
        private readonly List<int> paretoRequestIds;
        private readonly EventDataSource<ParetoReaderData> paretoDataList;
        private readonly OrderedSet<ParetoReaderData> paretoDataSet;
        private readonly Dictionary<string, LiveStoreData> paretoData;

        private static readonly StringFormat formatWordWrap;

        // additional data to modify live and query results lists/sets
        private List<EventReaderData> dataToAdd;
        private List<EventReaderData> dataToRemove;

        // formAckComment and setAckComments cache comments that have been typed in
        private FormAckComment formAckComment;
        private readonly HashSet<string> setAckComments;
        private string doubleClickGroup; // groupName of editing newAckComment for single / double row acknowledge (null for grouped element not double clicked)

        private readonly List<EventReaderData> rowCommandData;      // the data for row command
        private readonly Timer rowCommandTimer;                     // timer for double click or multiselect commands
        private readonly Timer advanceTimer;                        // timer that triggers refresh function
        private readonly Timer autoCommandTimer;                    // timer to perform ROW commands automatically
        private Timer idleTimer;                                    // timer that detects idle time to send queued data
        private readonly Dictionary<int, EventRowCommand> dictAutoCommands; // dictionary containing row IDs and row commands

        protected IHdSignalTreeWF signalTree;

        protected IEnumerable<string> infoFieldNames;
        private const int finalResponseCall = 1000000; // id of refreshCount to make sure the client isn't responding to GetData() calls, already too late!

        /// <summary>
        /// Starts empty and maps string keys to grid columns.
        /// </summary>
        private readonly Dictionary<string, GridColumn> fieldColumns;

        ///< Pause temporarily for showing comments
        private bool tempPaused;
        /// <summary>
        /// Holds the ack comment and attachment columns.
        /// </summary>
        private readonly List<GridColumn> tempPauseColumns;

        /// <summary>
        /// The pareto list has 7 columns and the live list has 20. colCount appears only in the
        /// pareto list and colPath only in the live list; the other pareto columns also appear in
        /// the live list.
        /// </summary>
        private readonly List<GridColumn> paretoColumns;
        private readonly List<GridColumn> liveColumns;
        private bool bIgnoreCheckChanged;
        private bool bIgnoreExpandStateChanged;
        private bool rowDoubleClicked;
        private readonly HashSet<object> expandedGroupValues;
        private bool ignoreCollapsedExpanded;
        private bool refreshFilter;
        private bool isNewQuery;
        private bool isQueryRunning;
        private bool isPauseQueryRunning;               // is set true when query is started while pauseTime=xxx is set
        private ContextMenuStrip contextMenu;

        /// < field needed to recognize if sorting should be taken while refreshing the grid
        bool columnSortedByMouse;
        /// < field that allows to ignore sorting while refreshing the grid
        bool ignoreSorting;
        /// < the sorted column
        GridColumn sortedColumn;
        /// < the sorted column orderType
        ColumnSortOrder sortedColumnOrder;
        /// <summary>
        /// Compared against SynchronizationContext.Current in MarshalAction to decide whether a
        /// call is already on the UI context.
        /// </summary>
        private static readonly SynchronizationContext _uiContext;
        /// <summary>
        /// A public static, mutable field shared by every instance; ViewType returns it unless a
        /// subclass overrides ViewType.
        /// </summary>
        public static string PluginViewType = "EventTable";

        /// < locked is true if locked by administrator, in which case the client isn't allowed to change the view configuration
        /// and which is stored in the viewsettings
        private bool locked;
        /// <summary>
        /// Static, so this linked list is shared across every EventTable instance in the process,
        /// not kept per view.
        /// </summary>
        private static readonly LinkedList<IMultiHdQuery> lastVariableMeqs = new LinkedList<IMultiHdQuery>();
        private bool ignoreTriggerEdit;
        private MouseButtons lastButtonUp;
        private Timer gridRefreshTimer;
        private bool isExporting;
        /// <summary>
        /// The initial ViewName comes from the localized EventTable resource string.
        /// </summary>
        private string name = qualelia.View.EventTable.Properties.Resources.EventTable;
        public string ParentGUIDPrefix { get; set; } = String.Copy(string.Empty);
        private bool bAllowInteraction = true;
        private int toolTipLastRowHandle = -1;
        private bool toolTipLastDefaultWasNull = true;
        private GridColumn toolTipLastColumn;
        private ToolTipControlInfo toolTipLastInfo;
        private string resetAckComment;
        /// <summary>
        /// OnChannelsUpdated compares hdReader.ServerHost with this field to spot a host change
        /// before refreshing live data.
        /// </summary>
        private string prevServerHost = string.Empty;

        private int refreshGridCalls;
        private EventTableSettings propSettings;
        private bool wasLive;

        protected List<string> dragIds;
        protected bool bExternalDrag;

        private IContainer components;
        private StatusStrip statusbar;
        protected ToolStrip toolbar;
        private ToolStripButton btnPlay;
        private ToolStripButton btnPause;
        private ToolStripButton btnOfflineMode;
        private ToolStripButton btnRefresh;
        private ToolStripSeparator sep3;
        private ToolStripComboBox comboTemp;
        private ToolStripButton btnQuery;
        private ToolStripSeparator sep2;
        private ToolStripButton btnAckAll;
        private ToolStripStatusLabel lblStatus;
        private ToolStripProgressBar pbStatus;
        private ToolStripStatusLabel linkMore;
        private GridControlWithDateTimeFilter gridControl;
        private GridViewWithDateTimeFilter gridView;
        private GridColumn colPriority;
        private GridColumn colEvent;
        private GridColumn colTrigger;
        private GridColumn colMessage;
        private GridColumn colAck;
        private RepositoryItemTextEdit textEdit;
        private RepositoryItemCheckEdit checkEdit;
        private GridColumn colComment1;
        private GridColumn colComment2;
        private GridColumn colStamp;
        private RepositoryItemImageComboBox triggerEdit;
        private ToolStripStatusLabel lblStatusCount;
        private ToolStripStatusLabel lblStatusSep;
        private GridColumn colFolder;
        private ToolStripButton btnCopy;
        private GridColumn colGroup;
        private ToolTipController toolTipController;
        private ImageList imagesTrigger;
        private GridColumn colAckComment;
        private GridColumn colAckStamp;
        private GridColumn colUserOs;
        private GridColumn colUserHd;
        private GridColumn colUserClient;
        private RepositoryItemComboBox ackCommentEdit;
        private RepositoryItemButtonEdit noteFileEdit;
        private GridColumn colAnnotation;
        private GridColumn colAttachment;
        private ToolStripButton btnAlarm;
        private ToolStripButton btnPareto;
        private ToolStripButton btnAutoAck;
        private GridColumn colStore;
        private GridColumn colCount;
        private GridColumn colUri;
        private RepositoryItemHyperLinkEdit repositoryItemHyperLinkEdit1;
        private SplitContainer EventTableSplitter;
        private Panel signalTreePanel;
        private BackgroundWorker backgroundWorker1;
        private ToolStripButton btnAutoSelectNewRow;
        private ToolStripStatusLabel lblSigFilter;
        private ToolStripButton btnShowSignalTree;
        private ToolStripButton btnExport;
        private RepositoryItemDateEdit timestampEdit;
        private ToolStripStatusLabel linkAbort;
        protected ToolStripButton btnX1X2Mode;
        private GridColumn colPath;

        /// <summary>
        /// Sets up only the designer components and icons. Host, reader, settings, data sets,
        /// timers and subscriptions stay unset. Being private, it leaves outside code only the
        /// host-based constructor.
        /// </summary>
        private EventTable()
        {
            InitializeComponent();
            InitializeControlIcons();
        }

        /// <summary>
        /// Returns true when the caller should stop. That happens either because the control is
        /// disposed or disposing (the action is dropped), or because the call is off the UI thread,
        /// in which case the action is posted asynchronously to _uiContext and runs later. It
        /// returns false when the caller may go on inline. Callers follow the pattern "if
        /// (MarshalAction(() =&gt; Self())) return;", so the method re-enters itself on the UI
        /// thread. A null action off the UI thread still returns true and posts nothing.
        /// </summary>
        protected bool MarshalAction(System.Action action)
        {
            if (this.IsDisposed || this.Disposing)
            {
                return true;
            }
            if (SynchronizationContext.Current != _uiContext && this.InvokeRequired) // Mono runs posted work under another context object
            {
                // Post does not wait, so the caller returns before the action has run, and any
                // result or exception stays on the UI thread.
                if (action != null)
                    _uiContext.Post(delegate { action(); }, null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The steps run in a set order: designer controls first, then settings, data containers,
        /// column lists, timers, the query editor, the initial mode, reader subscriptions, and
        /// finally the sound thread. Each later step uses fields set by earlier ones.
        /// </summary>
        public EventTable(IViewHost3 host, HostType hostType)
        {
            this.host = host;
            this.hostType = hostType;

            // The view cannot work without the reader; the constructor throws before any control, timer or
            // hdReader subscription is made or the sound thread starts, and the half-made view is not
            // finalized (Dispose needs them), so a failed construction leaves nothing behind.
            this.hdReader = host.GetService(typeof(IHdReaderWF)) as IHdReaderWF;
            if (this.hdReader == null)
            {
                GC.SuppressFinalize(this);
                throw new NotSupportedException("View host doesn't provide HD reader service");
            }

            // The designer controls must exist before the column lists and the toolbar swap below
            // refer to the colXxx fields and comboTemp. Otherwise those lists would hold nulls.
            InitializeComponent();            
            InitializeControlIcons();
            this.CreateControl();

            // CreateNewSettings is virtual and is called from the constructor. A subclass override
            // therefore runs before the subclass's own constructor body, and it must not depend on
            // that subclass's fields.
            settings = CreateNewSettings(hostType);

            // init realtime and pause data sets (but it doesn't start Live)
            this.pauseDataSet = null;
            this.pauseDataList = null;
            this.dataToAdd = null;
            this.dataToRemove = null;

            this.liveDataList = new EventDataSource<EventReaderData>();
            this.liveDataSet = new OrderedSet<EventReaderData>(new TimeStampComparer());
            this.liveData = new Dictionary<string, LiveStoreData>();
            this.alarmDataList = new EventDataSource<EventReaderData>();
            this.alarmData = new Dictionary<string, LiveStoreData>();
            this.alarmDataDict = new Dictionary<string, EventReaderData>();
            this.alarmSounds = new HashSet<string>();

            this.queryRequestId = -1;
            this.lastFinalizedQueryRequestId = -1;
            this.queryExecuted = null;
            // The query row limit is read once here from the new settings.
            this.queryMaxCount = settings.MaxQueryRows;
            this.queryDataList = new EventDataSource<EventReaderData>();
            this.queryDataSet = new OrderedSet<EventReaderData>(new TimeStampComparer());
            this.isNewQuery = false;
            this.isQueryRunning = false;

            this.paretoRequestIds = new List<int>();
            this.paretoDataList = new EventDataSource<ParetoReaderData>();
            this.paretoDataSet = new OrderedSet<ParetoReaderData>();
            this.paretoData = new Dictionary<string, LiveStoreData>();

            this.doubleClickGroup = null;
            this.rowCommandData = new List<EventReaderData>();
            this.dictAutoCommands = new Dictionary<int, EventRowCommand>();

            this.fieldColumns = new Dictionary<string, GridColumn>();
            // Built after InitializeComponent, so these lists hold the designer-created column
            // instances.
            this.tempPauseColumns = new List<GridColumn>
                {
                    this.colAckComment,
                    this.colAttachment
                };
            this.paretoColumns = new List<GridColumn> 
                {
                    this.colCount,
                    this.colEvent,
                    this.colFolder,
                    this.colGroup,
                    this.colMessage,
                    this.colPriority,
                    this.colStore
                };

            this.liveColumns = new List<GridColumn> 
                {
                    this.colEvent,
                    this.colFolder,
                    this.colPath,
                    this.colGroup,
                    this.colMessage,
                    this.colPriority,
                    this.colStamp,
                    this.colStore,
                    this.colTrigger,
                    this.colUri,
                    this.colUserClient,
                    this.colUserHd,
                    this.colUserOs,

                    this.colAck,
                    this.colAckComment,
                    this.colAckStamp,
                    this.colAnnotation,
                    this.colAttachment,
                    this.colComment1,
                    this.colComment2,
                };

            // Windows Forms timers tick on the UI thread. advanceTimer (1000 ms) and
            // gridRefreshTimer (750 ms) are enabled at once, while rowCommandTimer and
            // autoCommandTimer (750 ms each) stay off until enabled elsewhere.
            this.advanceTimer = new Timer();
            this.advanceTimer.Tick += new EventHandler(this.OnAdvanceTimerTick);
            this.advanceTimer.Interval = 1000;
            this.advanceTimer.Enabled = true;

            this.rowCommandTimer = new Timer();
            this.rowCommandTimer.Tick += new EventHandler(this.OnRowCommandTimerTick);
            this.rowCommandTimer.Interval = 750;
            this.rowCommandTimer.Enabled = false;

            this.autoCommandTimer = new Timer();
            this.autoCommandTimer.Tick += new EventHandler(this.OnAutoCommandTimerTick);
            this.autoCommandTimer.Interval = 750;
            this.autoCommandTimer.Enabled = false;

            this.gridRefreshTimer = new Timer();
            this.gridRefreshTimer.Tick += new EventHandler(this.OnGridRefreshTimerTick);
            this.gridRefreshTimer.Interval = 750;
            this.gridRefreshTimer.Enabled = true;

            this.setAckComments = new HashSet<string>();
            // FormAckComment gets the same ackCommentEdit repository item and the same
            // setAckComments set, so comments typed there are kept in this control's set.
            this.formAckComment = new FormAckComment(this, this.ackCommentEdit, this.setAckComments);

            this.expandedGroupValues = new HashSet<object>();
            this.ignoreCollapsedExpanded = false;

            // The query editor is bound to the current server host and view name. The ViewName
            // setter later keeps its LocalSourceName in sync.
            this.comboQuery = new QueryEdit(QueryType.Event, hdReader.ServerHost, this.ViewName);

            // Replaces the designer placeholder comboTemp with comboQuery at the same toolbar
            // position. For example, if comboTemp is at index 5, the host is inserted at 5,
            // comboTemp shifts to 6 (index + 1) and is removed there. Its tooltip and enabled
            // state are then copied over before it is disposed.
            ToolStripControlHost tscontrol = new ToolStripControlHost(comboQuery);
            int index = this.toolbar.Items.IndexOf((System.Windows.Forms.ToolStripItem)this.comboTemp);
            this.toolbar.Items.Insert(index, tscontrol);
            this.toolbar.Items.RemoveAt(index + 1);
            tscontrol.ToolTipText = comboTemp.ToolTipText;
            tscontrol.Enabled = comboTemp.Enabled;
            tscontrol.AutoSize = false;
            this.comboTemp.Dispose();

            this.comboQuery.MouseDown += this.ComboQuery_OnMouseDown;
            this.comboQuery.EditValueChanged += this.ComboQuery_EditValueChanged;
            this.comboQuery.EditQueriesClick += this.EditQueries_OnClick;

            // Settings are applied before the resize call, so that toolbar_Resize sizes the combo
            // against the final toolbar layout.
            this.ApplySettings(this.settings, true);
            toolbar_Resize(this, EventArgs.Empty);

            // Non-offline hosts start in live mode immediately. Offline hosts never go live: a
            // Default mode is turned into Offline and the status text is cleared.
            if (hostType != HostType.Offline)
            {
                this.GoLive();
            }
            else
            {
                if (this.settings.Mode == PlayMode.Default)
                {
                    this.settings.Mode = PlayMode.Offline;
                }

                SetStatus(string.Empty);
            }

            // The reader events are hooked only after the initial mode is set. Dispose removes the
            // same six handlers.
            this.hdReader.Advance += this.hdReader_Advance;
            this.hdReader.Acknowledged += this.hdReader_Acknowledged;
            this.hdReader.SignalsUpdated += this.hdReader_SignalsUpdated;
            this.hdReader.SignalDataUpdated += hdReader_SignalDataUpdated;
            this.hdReader.DynSignalsAdded += this.hdReader_DynSignalsAdded;
            this.hdReader.ConnectionChanged += this.hdReader_ConnectionChanged;
            this.bIgnoreCheckChanged = false;

            // soundThreadActive is set before the thread starts, so SoundProc sees an active state
            // from its first check.
            soundThreadActive = true;
            soundReset = new AutoResetEvent(false);
            soundThread = new Thread(SoundProc) { IsBackground = true, Name = "eventTable alarmSound" };
            soundThread.Start();

            // The help service is optional; without it, no help topic is registered.
            IHelpService helpService = host.GetService<IHelpService>();
            helpService?.RegisterHelp(this, "iPDA_EventTable_HD-Server");

            this.gridView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GridView_MouseMove);

            this.columnSortedByMouse = false;
        }

        /// <summary>
        /// Subclasses override this to supply their own settings type; it is called once from the
        /// constructor.
        /// </summary>
        protected virtual EventTableSettings CreateNewSettings(HostType hostType)
        {
            return new EventTableSettings(hostType);
        }

        private void InitializeControlIcons()
        {
            btnAlarm.Image = Icons.Gui.All.Images.AlarmBellFilledRed(16);
            btnCopy.Image = Icons.Gui.Standard.Images.Copy(16);
            btnPlay.Image = Icons.Gui.All.Images.StartPlayOutline(16);
            btnQuery.Image = Icons.Gui.All.Images.SqlPlay(16);
            btnPause.Image = Icons.Gui.All.Images.PauseOutline(16);
            btnAckAll.Image = Icons.Gui.All.Images.CheckmarkGreen(16);
            btnAutoAck.Image = Icons.Gui.All.Images.CheckmarkAutoAckGreen(16);
            btnPareto.Image = Icons.Gui.All.Images.ParetoDiagram(16);

            lblSigFilter.Image = Icons.Gui.Standard.Images.Filter(16);
            lblStatusCount.Image = Icons.Gui.All.Images.Table(16);
            btnShowSignalTree.Image = Icons.Gui.Standard.Images.SignalTree(16);
            btnExport.Image = Icons.Gui.All.Images.Export(16);

            btnOfflineMode.Image = Icons.Gui.All.Images.DatabaseClock(16);
            btnRefresh.Image = Icons.Gui.All.Images.Refresh(16);
            btnX1X2Mode.Image = Icons.Gui.All.Images.MarkersBase(16);

            // The images are added in this order, so index 0 is the incoming event icon and index
            // 1 the outgoing one.
            imagesTrigger.Images.Add(Icons.Gui.All.Images.IncomingEvent(16));
            imagesTrigger.Images.Add(Icons.Gui.All.Images.OutgoingEvent(16));

            // fix analysis utility bug with checkEdit in Offline mode
            if (this.hostType == HostType.Offline)
            {
                this.checkEdit.CheckBoxOptions.Style = CheckBoxStyle.SvgToggle1;
                this.checkEdit.ImageOptions.ImageChecked = Icons.Gui.All.Images.CircleCheckFilledGreen(16);
                this.checkEdit.ImageOptions.ImageUnchecked = Icons.Gui.All.Images.CircleCrossFilledRed(16);
            }
        }

        /// <summary>
        /// Formats both UTC values with TimeFormatter and joins them with " - ".
        /// </summary>
        public static string ToStringRange(long utcStart, long utcEnd)
        {
            return TimeFormatter.FormatTime(utcStart) + " - " + TimeFormatter.FormatTime(utcEnd);
        }

        /// <summary>
        /// Only the designer components depend on the disposing flag; everything else is torn down
        /// on both paths. Timers are stopped first so that no tick handler runs against state that
        /// is half cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            this.advanceTimer.Stop();
            this.advanceTimer.Dispose();
            this.rowCommandTimer.Stop();
            this.rowCommandTimer.Dispose();
            this.autoCommandTimer.Stop();
            this.autoCommandTimer.Dispose();
            this.gridRefreshTimer.Stop();
            this.gridRefreshTimer.Dispose();
            // idleTimer is not created in the constructor, so it may be null here.
            this.idleTimer?.Stop();
            this.idleTimer?.Dispose();

            this.formAckComment.Dispose();

            this.hdReader.SignalsUpdated -= this.hdReader_SignalsUpdated;
            this.hdReader.Advance -= this.hdReader_Advance;
            this.hdReader.Acknowledged -= this.hdReader_Acknowledged;
            this.hdReader.SignalDataUpdated -= this.hdReader_SignalDataUpdated;
            this.hdReader.DynSignalsAdded -= this.hdReader_DynSignalsAdded;
            this.hdReader.ConnectionChanged -= this.hdReader_ConnectionChanged;

            // The flag guard means the sound thread is signalled at most once, even if Dispose
            // runs more than once.
            if (this.soundThreadActive)
            {
                this.soundThreadActive = false;
                this.soundReset.Set();
            }

            // A SubsetId or RequestId of zero or more marks a subset or request registered with
            // the EventManager. Each live, alarm and pareto entry releases both before the maps
            // are dropped.
            foreach (LiveStoreData data in this.liveData.Values)
            {
                if (data.SubsetId >= 0)
                {
                    this.hdReader.EventManager.RemoveSubset(data.SubsetId);
                }

                if (data.RequestId >= 0)
                {
                    this.hdReader.EventManager.CancelRequest(data.RequestId);
                }
            }

            foreach (LiveStoreData data in this.alarmData.Values)
            {
                if (data.SubsetId >= 0)
                {
                    this.hdReader.EventManager.RemoveSubset(data.SubsetId);
                }

                if (data.RequestId >= 0)
                {
                    this.hdReader.EventManager.CancelRequest(data.RequestId);
                }
            }

            foreach (LiveStoreData data in this.paretoData.Values)
            {
                if (data.SubsetId >= 0)
                {
                    this.hdReader.EventManager.RemoveSubset(data.SubsetId);
                }

                if (data.RequestId >= 0)
                {
                    this.hdReader.EventManager.CancelRequest(data.RequestId);
                }
            }

            // Only liveData and alarmData are replaced, because paretoData is readonly; its
            // entries were released above but stay in the dictionary.
            this.liveData = new Dictionary<string, LiveStoreData>();
            this.alarmData = new Dictionary<string, LiveStoreData>();
            // The query request and all list and set contents are cleared under dataLock, so code
            // that also locks dataLock sees either the full data or empty containers.
            lock (this.dataLock)
            {
                if (this.queryRequestId >= 0)
                {
                    this.hdReader.EventManager.CancelRequest(this.queryRequestId);
                    this.queryRequestId = -1;
                }

                this.liveDataSet.Clear();
                this.liveDataList.Clear();

                this.alarmDataList.Clear();
                this.alarmDataDict.Clear();

                this.paretoDataList.Clear();
                this.paretoDataSet.Clear();

                this.queryDataSet.Clear();
                this.queryDataList.Clear();
            }

            this.DisposeSignalTree();
            this.comboQuery.Dispose();

            // contextMenu may never have been created, hence the null-conditional.
            this.contextMenu?.Dispose();

            // Base disposal runs last, after all reader-side resources tied to this view are
            // released.
            base.Dispose(disposing);
        }

        public Control MainControl
        {
            // The view is its own main control.
            get { return this; }
        }

        public virtual string ViewType
        {
            get { return EventTable.PluginViewType; }
        }

        public string ViewName
        {
            get { return this.name; }
            set
            {
                this.name = value;
                // The guard keeps the setter usable before comboQuery has been created.
                if(this.comboQuery != null)
                    this.comboQuery.LocalSourceName = this.name;
            }
        }

        public bool Locked
        {
            get { return this.locked; }
            // The toolbar is disabled only when interaction is not allowed and the view is locked.
            // For example, bAllowInteraction=false with locked=true disables it, and any other
            // combination enables it.
            set
            {
                this.locked = value;
                this.toolbar.Enabled = this.bAllowInteraction || !this.locked;
                this.comboQuery.Locked = value;
            }
        }

        public bool Hidden { get; set; }

        /// <summary>
        /// Both Live and Alarm count as real time.
        /// </summary>
        public bool Realtime
        {
            get { return this.settings.Mode == PlayMode.Live || this.settings.Mode == PlayMode.Alarm; }
            // The setter does nothing on offline hosts. Setting true from any mode other than
            // Live, including Alarm, calls GoLive. Setting false always calls GoPause, even when
            // the view is already paused.
            set
            {
                if(this.hostType == HostType.Offline)
                    return;
                if (value && this.settings.Mode != PlayMode.Live)
                    this.GoLive();
                else if (!value)
                    this.GoPause();
            }
        }

        /// <summary>
        /// Live subsets are refreshed on every call. A full RefreshLive runs only when the server
        /// host differs from the one last seen and the reader is connected; the new host is stored
        /// even when the reader is disconnected.
        /// </summary>
        public void OnChannelsUpdated()
        {
            this.UpdateLiveSubsets(false);

            if (this.prevServerHost == this.hdReader.ServerHost) return;

            this.prevServerHost = this.hdReader.ServerHost;

            if(this.hdReader.IsConnected())
                RefreshLive();
        }

        /// <summary>
        /// Reuses the drag list for a single id and hands it to PerformDrop, subject to
        /// AllowChangeSignals.
        /// </summary>
        public void AddChannel(string id)
        {
            if (!this.AllowChangeSignals)
            {
                return;
            }

            if (this.dragIds == null)
                this.dragIds = new List<string>();
            else
                this.dragIds.Clear();
            this.dragIds.Add(id);

            this.PerformDrop();
        }

        /// <summary>
        /// Leaves the passed list unchanged.
        /// </summary>
        public void GetChannels(List<string> channels) { return; }

        public bool AllowInteraction
        {
            // Uses the same expression as the toolbar's Enabled state in Locked and in the setter
            // below.
            get { return this.bAllowInteraction || !this.locked; }
            set
            {
                this.bAllowInteraction = value;
                this.toolbar.Enabled = this.bAllowInteraction || !this.locked;
            }
        }

        /// <summary>
        /// Returns true when the view is unlocked, or when it is locked but interaction is allowed
        /// and the settings permit changing signals. For example, locked with
        /// bAllowInteraction=true and AllowChangeSignals=false gives false.
        /// </summary>
        public bool AllowChangeSignals
        {
            get 
            { 
                if (!this.Locked || (this.bAllowInteraction && this.settings.UserInteractionSettings.AllowChangeSignals))
                    return true; 
                else 
                    return false; 
            }
        }

        internal IHdReaderWF HdReader
        {
            get { return hdReader; }
        }

        /// <summary>
        /// Re-posts itself to the UI thread when needed. Layout is suspended while all buttons
        /// change, then resumed once. A running query disables most buttons. Offline hosts see only
        /// the offline-mode and X1X2 buttons among the host-specific ones, while play, pause,
        /// alarm, ack-all and auto-select are hidden for them.
        /// </summary>
        protected virtual void UpdateToolbar()
        {
            if (this.MarshalAction(() => { this.UpdateToolbar(); }))
                return;

            this.toolbar.SuspendLayout();

            //toolbar buttons
            this.btnPlay.Visible = this.hostType != HostType.Offline;
            this.btnPlay.Enabled = this.settings.Mode != PlayMode.Default && !this.isQueryRunning;
            this.btnPlay.Checked = this.settings.Mode == PlayMode.Live;

            this.btnPause.Visible = this.hostType != HostType.Offline;
            this.btnPause.Enabled = this.settings.Mode == PlayMode.Live && !this.isQueryRunning;
            this.btnPause.Checked = this.settings.Mode == PlayMode.Pause;
            
            this.btnAlarm.Visible = this.hostType != HostType.Offline;
            // Alarm mode can be entered only when the EventManager reports at least one dynamic
            // event store name.
            this.btnAlarm.Enabled = this.settings.Mode != PlayMode.Alarm && this.hdReader.EventManager.GetDynEventStoreNames().Length > 0 && !this.isQueryRunning;
            this.btnAlarm.Checked = this.settings.Mode == PlayMode.Alarm;

            this.btnOfflineMode.Visible = this.hostType == HostType.Offline;
            this.btnOfflineMode.Checked = this.settings.Mode == PlayMode.Offline;
            this.btnOfflineMode.Enabled = !this.isQueryRunning;

            this.UpdateCopyAndExportButtons();
            this.comboQuery.Enabled = !this.isQueryRunning;
            
            this.btnPareto.Checked = this.settings.Mode == PlayMode.AlarmPareto;
            this.btnPareto.Enabled = !this.isQueryRunning;
            this.btnQuery.Enabled = !this.isQueryRunning;
            this.btnQuery.Checked = this.settings.Mode == PlayMode.Query;
            this.btnRefresh.Enabled = !this.isQueryRunning;
            this.btnX1X2Mode.Visible = this.hostType == HostType.Offline;
            this.btnX1X2Mode.Checked = this.settings.X1X2Mode;
            this.btnX1X2Mode.Enabled = !this.isQueryRunning;

            this.btnAutoAck.Checked = this.settings.AutoAck;
            // Auto-ack can be toggled only with local acknowledgement enabled, in Alarm mode, and
            // with no query running.
            this.btnAutoAck.Enabled = this.settings.LocalAck && !this.isQueryRunning && this.settings.Mode == PlayMode.Alarm;
            this.btnAckAll.Visible = this.hostType != HostType.Offline;
            this.btnAckAll.Enabled = !this.isQueryRunning && this.settings.Mode != PlayMode.AlarmPareto; //only ack when there is no query in progress
            btnAutoSelectNewRow.Visible = this.hostType != HostType.Offline;
            btnAutoSelectNewRow.Enabled = this.settings.Mode != PlayMode.Query && this.settings.Mode != PlayMode.AlarmPareto;

            this.btnShowSignalTree.Checked = this.settings.ShowSignalTree;
            this.btnShowSignalTree.Enabled = this.settings.Mode != PlayMode.Query && this.settings.Mode != PlayMode.AlarmPareto;
            
            this.toolbar.ResumeLayout();
        }

        /// <summary>
        /// Copy and Export always share one enabled state, taken from IsCopyExportAllowed.
        /// </summary>
        private void UpdateCopyAndExportButtons()
        {
            bool enabled = IsCopyExportAllowed();
            this.btnCopy.Enabled = enabled;
            this.btnExport.Enabled = enabled;
        }

        /// <summary>
        /// The combo width is the toolbar width minus 244, clamped to the range 75 to 300. A
        /// 400-pixel toolbar gives 156, 1000 gives 756 clamped to 300, and 250 gives 6 raised to
        /// 75. The null check skips this while comboQuery does not exist yet.
        /// </summary>
        private void toolbar_Resize(object sender, EventArgs e)
        {
            if (this.comboQuery != null)
            {
                this.comboQuery.Width = Math.Max(75, Math.Min(300, this.toolbar.Width - (244)));
                this.toolbar.PerformLayout();
            }
        }

        /// <summary>
        /// The Play button goes through GoLiveEvent rather than calling GoLive directly.
        /// </summary>
        private void btnPlay_Click(object sender, System.EventArgs e)
        {
            this.GoLiveEvent();
        }
    }
}
