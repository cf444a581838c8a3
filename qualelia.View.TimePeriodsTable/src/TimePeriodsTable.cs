/*
 * Shows time-period records in a grid, fed either by a repeating live poll or by a one-off query.
 * The constructor takes the HD reader service from the host, connects a RequestManager to it,
 * swaps a query editor into the toolbar and starts a 1 s request timer and a 750 ms grid refresh
 * timer. Each request tick starts one LiveRequest per configured live id on the thread pool. The
 * replies reach LiveResponse or QueryResponse, which merge rows under dataLock into liveDataSet or
 * queryDataSet and record the changes in the shared dataToAdd and dataToRemove lists before
 * calling RefreshGrid. New live rows can also create auto commands, which a third timer sends.
 * Dispose stops the timers, unsubscribes from the reader and clears the data under the same lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.Drawing;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.Drawing;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Table;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Export.Pdf;
using qualelia.Client.View;
using qualelia.HD.Client.Forms.HdSignalTree;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.Icons;
using qualelia.Logging;
using qualelia.SqlDialect;
using qualelia.View.HdQueries;
using qualelia.View.HdQueries.Collections;
using qualelia.View.Plugin.Unit.Service;
using qualelia.View.TimePeriodsTable.Data;
using qualelia.View.TimePeriodsTable.Properties;
using qualelia.View.TimePeriodsTable.Rules;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;

using DevExpress.XtraEditors;
using Timer = System.Windows.Forms.Timer;

namespace qualelia.View.TimePeriodsTable
{
    [ToolboxItem(false)]
    public partial class TimePeriodsTable : UserControl, IView3, IViewWithProperties2, ICommandingView, IScaledView, IViewWithUnits
    {
        /// <summary>
        /// Built once in the static constructor: text is centred vertically, aligned to the near
        /// edge and never trimmed.
        /// </summary>
        private static readonly StringFormat FormatWordWrap;

        private readonly IViewHost3 host;
        private readonly HostType hostType;
        private List<InfoFieldMetaData> infoFieldData;
        private readonly List<string> groupColumnNames;
        private GridColumn sortedColumn;
        private ColumnSortOrder sortedColumnOrder;
        private bool ignoreSorting;
        private int visibleIndex;
        private GridColumn colGroup;
        private TimePeriodsTableSettings settings;
        private readonly IHdReaderWF hdReader;
        private readonly RequestManager requestManager;
        private TimePeriodDataSource liveDataList;
        /// <summary>
        /// Ordered by LiveTimePeriodDataComparer. LiveResponse uses it to tell new rows from
        /// updated ones, and trims it from the front with RemoveFirst so it holds at most
        /// settings.MaxLiveRows entries.
        /// </summary>
        private OrderedSet<TimePeriodData> liveDataSet;
        /// <summary>
        /// Pending grid changes that both response handlers build under dataLock. A handler sets a
        /// list back to null when it ends up empty, so null means nothing is pending.
        /// </summary>
        private List<TimePeriodData> dataToAdd;
        private List<TimePeriodData> dataToRemove;
        /// <summary>
        /// Starts true in the constructor; the OnlineMode property reads and writes it.
        /// </summary>
        private bool bOnlineMode;
        private TimePeriodDataSource pauseDataList;
        private DateTime pauseTimestamp;
        private IHdSignalTreeWF signalTree;
        private bool ignoreSignalTreeCheckChanged;
        /// <summary>
        /// Ticks every 750 ms and calls RefreshGrid(false), which picks up pending changes that no
        /// response refreshed.
        /// </summary>
        private readonly Timer gridRefreshTimer;
        private readonly Timer requestTimer;
        /// <summary>
        /// Created disabled; RestartAutoCommandTimer enables it when LiveResponse has created a new
        /// auto command.
        /// </summary>
        private readonly Timer autoCommandTimer;
        private Timer idleTimer;
        /// <summary>
        /// Copied from settings.MaxQueryRows in the constructor; it caps the number of rows kept in
        /// queryDataSet.
        /// </summary>
        private int queryMaxCount;
        protected IMultiHdQuery cachedQuery;
        private IMultiHdQuery queryExecuted;
        /// <summary>
        /// Id of the query whose responses are accepted; -1 means none. QueryResponse drops any
        /// response whose id differs, and Dispose resets it to -1.
        /// </summary>
        private int queryRequestId;
        /// <summary>
        /// Set by FinalizeQuery on the UI thread once the final response of that query has been
        /// merged.
        /// </summary>
        private int lastFinalizedQueryRequestId;
        private TimePeriodDataSource queryDataList;
        /// <summary>
        /// Uses the default ordering, so RemoveFirst and GetFirst in QueryResponse reach the
        /// smallest row.
        /// </summary>
        private OrderedSet<TimePeriodData> queryDataSet;
        private readonly QueryEdit comboQuery;
        private bool isNewQuery;
        private bool isQueryRunning;
        private bool isPauseQueryRunning;
        private readonly HashSet<object> expandedGroupValues;
        private bool ignoreCollapsedExpanded;
        private MouseButtons lastButtonUp;
        /// <summary>
        /// Keyed by the index of the rule in settings.CommandRules; it holds at most one pending
        /// command per rule.
        /// </summary>
        private readonly Dictionary<int, TimePeriodRowCommand> dictAutoCommands;
        private bool rowDoubleClicked;
        private bool isExporting;
        private bool allowHideTable;
        private ContextMenuStrip contextMenu;
        private bool columnSortedByMouse;
        private bool dragWasLive;
        private List<string> dragIds;
        private TimePeriodsTableSettings propSettings;
        /// <summary>
        /// Static, so it is shared by every instance of the table.
        /// </summary>
        private static readonly LinkedList<IMultiHdQuery> lastVariableQueries = new LinkedList<IMultiHdQuery>();
        private const int finalResponseCall = 1000000;
        private int refreshGridCalls;
        private GridColumn toolTipLastColumn;
        private DevExpress.Utils.ToolTipControlInfo toolTipLastInfo;
        private int toolTipLastRowHandle = -1;

        /// <summary>
        /// Guards the live and query sets and the pending add/remove lists. These are written from
        /// request callbacks on other threads and are cleared in Dispose.
        /// </summary>
        private readonly object dataLock = new object();
        /// <summary>
        /// Starts true, so a locked table still keeps its toolbar enabled until AllowInteraction is
        /// set to false.
        /// </summary>
        private bool bAllowInteraction = true;

        private IContainer components;
        private ToolStrip toolbar;
        private SplitContainer TimePeriodsTableSplitter;
        private Panel signalTreePanel;
        private StatusStrip statusStrip;
        private GridControlWithDateTimeFilter gridControl;
        private GridViewWithDateTimeFilter gridView;
        private ToolStripButton btnRefresh;
        private ToolStripButton tsbPlay;
        private ToolStripButton tsbPause;
        private RepositoryItemTextEdit textEdit;
        private RepositoryItemCheckEdit checkEdit;
        private ToolStripStatusLabel lblStatus;
        private ToolStripProgressBar pbStatus;
        private ToolStripStatusLabel lblStatusSep;
        private ToolStripStatusLabel lblStatusCount;
        private ToolStripStatusLabel linkMore;
        private ToolStripComboBox comboTemp;
        private ToolStripButton btnQuery;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton btnCopy;
        private ToolStripButton btnAutoSelectNewRow;
        private DevExpress.Utils.ToolTipController toolTipController;
        private ToolStripButton tsbShowSignalTree;
        private ToolStripButton tsbOffline;
        private ToolStripButton btnExport;
        private RepositoryItemDateEdit timestampEdit;
        private ToolStripButton btnShowTable;
        private ToolStripStatusLabel linkAbort;

        public event EventHandler SelectionChanged;

        static TimePeriodsTable()
        {
            FormatWordWrap = new StringFormat(StringFormatFlags.FitBlackBox);
            FormatWordWrap.LineAlignment = StringAlignment.Center;
            FormatWordWrap.Alignment = StringAlignment.Near;
            FormatWordWrap.Trimming = StringTrimming.None;
        }

        /// <summary>
        /// Builds only the designer controls and icons; the host, the reader, the settings, the
        /// data sets and the timers all stay unset.
        /// </summary>
        public TimePeriodsTable()
        {
            InitializeComponent();
            InitializeControlIcons();
        }

        public TimePeriodsTable(IViewHost3 host, HostType hostType)
        {
            this.host = host;
            this.hostType = hostType;

            InitializeComponent();
            InitializeControlIcons();

            // Settings are created from the host type before anything below reads them, such as
            // settings.MaxQueryRows.
            settings = new TimePeriodsTableSettings(hostType);

            // Default grouping columns are the name, the store name and the time period
            // configuration name.
            groupColumnNames = new List<string>
            {
                StandardColumns.Name, StandardColumns.StoreName, StandardColumns.TimePeriodConfigName
            };

            visibleIndex = 0;
            sortedColumn = null;
            sortedColumnOrder = ColumnSortOrder.None;
            ignoreSorting = false;

            allowHideTable = false;
            expandedGroupValues = new HashSet<object>();
            ignoreCollapsedExpanded = false;

            // The HD reader service is required; without it the constructor throws before any
            // timers or subscriptions exist, and the half-made view is not finalized (Dispose needs the reader).
            hdReader = host.GetService(typeof(IHdReaderWF)) as IHdReaderWF;
            if (hdReader == null)
            {
                GC.SuppressFinalize(this);
                throw new NotSupportedException("View host doesn't provide HD reader service");
            }
            // The request manager is connected to the reader before RefreshInfoFieldData and
            // before any request timer can fire.
            requestManager = new RequestManager(host);
            requestManager.Connect(hdReader);

            RefreshInfoFieldData();

            bOnlineMode = true;
            liveDataList = new TimePeriodDataSource();
            // Live rows are ordered by LiveTimePeriodDataComparer, while query rows use the
            // default ordering.
            liveDataSet = new OrderedSet<TimePeriodData>(new LiveTimePeriodDataComparer());

            dataToAdd = null;
            dataToRemove = null;

            pauseDataList = null;

            queryMaxCount = settings.MaxQueryRows;
            queryExecuted = null;
            queryRequestId = -1;
            lastFinalizedQueryRequestId = -1;
            queryDataList = new TimePeriodDataSource();
            queryDataSet = new OrderedSet<TimePeriodData>();
            isQueryRunning = false;
            isNewQuery = false;

            comboQuery = new QueryEdit(QueryType.TimePeriod, hdReader.ServerHost, ViewName);

            // Replaces the designer placeholder comboTemp with the query editor at the same
            // toolbar position. For example, if comboTemp sits at index 3, the host is inserted at
            // 3, comboTemp moves to 4 and is removed from there. Its tooltip and enabled state
            // carry over before it is disposed.
            ToolStripControlHost queryControlHost = new ToolStripControlHost(comboQuery);
            int indexComboTemp = toolbar.Items.IndexOf(comboTemp);
            toolbar.Items.Insert(indexComboTemp, queryControlHost);
            toolbar.Items.RemoveAt(indexComboTemp + 1);
            queryControlHost.ToolTipText = comboTemp.ToolTipText;
            queryControlHost.Enabled = comboTemp.Enabled;
            queryControlHost.AutoSize = false;
            comboTemp.Dispose();

            comboQuery.MouseDown += new MouseEventHandler(ComboQuery_OnMouseDown);
            comboQuery.EditValueChanged += new EventHandler(ComboQuery_EditValueChanged);
            comboQuery.EditQueriesClick += new EventHandler(EditQueries_OnClick);

            dictAutoCommands = new Dictionary<int, TimePeriodRowCommand>();

            // Settings are applied before the reader events are subscribed and before the timers
            // exist.
            ApplySettings(settings, true);

            hdReader.SignalsUpdated += hdReader_SignalsUpdated;
            hdReader.ConnectionChanged += hdReader_ConnectionChanged;

            // The grid refresh timer and the request timer start enabled at once, while the
            // auto-command timer starts disabled.
            gridRefreshTimer = new Timer();
            gridRefreshTimer.Tick += OnGridRefreshTimerTick;
            gridRefreshTimer.Interval = 750;
            gridRefreshTimer.Enabled = true;

            requestTimer = new Timer();
            requestTimer.Tick += OnRequestTimerTick;
            requestTimer.Interval = 1000;
            requestTimer.Enabled = true;

            autoCommandTimer = new Timer();
            autoCommandTimer.Tick += OnAutoCommandTimerTick;
            autoCommandTimer.Interval = 750;
            autoCommandTimer.Enabled = false;

            // Asks WinForms to create the control now. The response handlers drop data while
            // IsHandleCreated is false, and the grid refresh tick creates the handle if it is
            // still missing.
            this.CreateControl();

            // Help is registered only when the host provides an IHelpService.
            host.GetService<IHelpService>()?.RegisterHelp(this, "iPDA_HDTimePeriodTable");

            columnSortedByMouse = false;
        }

        private void InitializeControlIcons()
        {
            tsbPlay.Image = Icons.Gui.All.Images.StartPlayOutline(16);
            tsbPause.Image = Icons.Gui.All.Images.PauseOutline(16);
            tsbOffline.Image = Icons.Gui.All.Images.DatabaseClock(16);
            btnQuery.Image = Icons.Gui.All.Images.SqlPlay(16);
            btnCopy.Image = Icons.Gui.Standard.Images.Copy(16);
            tsbShowSignalTree.Image = Icons.Gui.Standard.Images.SignalTree(16);
            btnRefresh.Image = Icons.Gui.All.Images.Refresh(16);
            lblStatusCount.Image = Icons.Gui.All.Images.Table(16);
            btnExport.Image = Icons.Gui.All.Images.Export(16);
            btnShowTable.Image = Icons.Gui.All.Images.Table(16);
        }

        /// <summary>
        /// The toolbar is laid out first; then the view starts in live mode.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            toolbar_Resize(this, EventArgs.Empty);
            GoLive();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            // The timers are stopped before anything else is torn down, so no tick runs against
            // cleared data or a disposed request manager.
            if (gridRefreshTimer != null)
            {
                gridRefreshTimer.Stop();
                gridRefreshTimer.Dispose();
            }
            if (requestTimer != null)
            {
                requestTimer.Stop();
                requestTimer.Dispose();
            }
            if (autoCommandTimer != null)
            {
                autoCommandTimer.Stop();
                autoCommandTimer.Dispose();
            }
            if (idleTimer != null)
            {
                idleTimer.Stop();
                idleTimer.Dispose();
            }

            // The request manager is disposed before the reader events are unsubscribed; hdReader
            // itself is assumed non-null here, as the main constructor guarantees.
            requestManager?.Dispose();

            hdReader.SignalsUpdated -= hdReader_SignalsUpdated;
            hdReader.ConnectionChanged -= hdReader_ConnectionChanged;

            // Cleared under dataLock so a callback still inside a response handler cannot merge
            // into half-cleared sets. Setting queryRequestId to -1 also makes any late query
            // response fail the id check.
            lock (dataLock)
            {
                liveDataList.Clear();
                liveDataSet.Clear();
                queryRequestId = -1;
                queryDataList.Clear();
                queryDataSet.Clear();
            }

            comboQuery.Dispose();

            DisposeSignalTree();

            if (TimePeriodsTableSplitter != null)
            {
                TimePeriodsTableSplitter.Dispose();
                TimePeriodsTableSplitter = null;
            }

            if (contextMenu != null)
            {
                contextMenu.Dispose();
            }

            base.Dispose(disposing);
        }

        #region IView3

        public string ParentGUIDPrefix { get; set; } = string.Empty;

        /// <summary>
        /// True whenever the view is unlocked. A locked view allows changes only when interaction
        /// is allowed and the settings permit signal changes.
        /// </summary>
        public bool AllowChangeSignals
        {
            get
            {
                if (Locked == false || (bAllowInteraction && settings.UserInteractionSettings.AllowChangeSignals))
                    return true;
                return false;
            }
        }

        public bool OnlineMode
        {
            get => bOnlineMode;
            // While the settings mode is Live, any assignment, true or false, calls GoOffline; the
            // toolbar is refreshed in every case.
            set
            {
                bOnlineMode = value;
                if(settings.Mode == PlayMode.Live)
                { 
                    GoOffline();
                }
                UpdateToolbar();
            }
        }

        public bool AllowHideTable
        {
            get => allowHideTable;
            set
            {
                allowHideTable = value;
                UpdateToolbar();
            }
        }

        public Control MainControl => this;

        public string ViewType => PluginViewType;
        public static string PluginViewType = "TimePeriodsTable";

        private string name = Resources.TimePeriodsTable;
        public string ViewName
        {
            get => name;
            set
            {
                name = value;
                if (comboQuery != null) 
                    comboQuery.LocalSourceName = name;
            }
        }

        private bool locked;
        public bool Locked
        {
            get => locked;
            set
            {
                locked = value;
                // The toolbar is disabled only when the view is locked and interaction is not
                // allowed.
                toolbar.Enabled = bAllowInteraction || !locked;
                comboQuery.Locked = value;
            }
        }

        public bool Hidden { get; set; }

        /// <summary>
        /// Setting true switches to live only when not already live; setting false always calls
        /// GoPause.
        /// </summary>
        public bool Realtime
        {
            get => settings.Mode == PlayMode.Live;
            set
            {
                if (value && settings.Mode != PlayMode.Live)
                {
                    GoLive();
                }
                else if (!value)
                {
                    GoPause();
                }
            }
        }


        public void OnChannelsUpdated()
        {

        }

        public void AddChannel(string id)
        {
             
        }

        public void GetChannels(List<string> channels)
        {
        }

        // VeldeZa extensions
        public List<string> StoreFilter
        {
            get => settings.StoreNameFilter;
            // An empty list is stored as null, and the same value is pushed to the signal tree
            // when one exists.
            set
            {
                if (value != null && value.Count == 0)
                {
                    value = null;
                }
                settings.StoreNameFilter = value;
                if (signalTree != null)
                {
                    signalTree.StoreNameFilters = value;
                }
            }
        }

        /// <summary>
        /// Reads the selected rows from the grid view; rows whose object is not a TimePeriodData
        /// are skipped.
        /// </summary>
        public List<TimePeriodData> GetSelectedTimePeriods()
        {
            List<TimePeriodData> selection = new List<TimePeriodData>();
            foreach (int i in gridView.GetSelectedRows())
            {
                if (gridView.GetRow(i) is TimePeriodData timePeriodData)
                {
                    selection.Add(timePeriodData);
                }
            }
            return selection;
        }

        /// <summary>
        /// The selection is rebuilt inside BeginSelection/EndSelection, so the grid sees one
        /// change. Ids that are not found in the data source are ignored, and the first id that
        /// resolves to a row also gets the focus.
        /// </summary>
        public void SetSelectedTimePeriods(List<string> timePeriodIds)
        {
            gridView.BeginSelection();
            try
            {
                gridView.ClearSelection();
                if (gridView.DataSource is TimePeriodDataSource tpds)
                {
                    bool bFirstRow = false;
                    foreach (string id in timePeriodIds)
                    {
                        // The index found in the data source is converted to a grid row handle,
                        // because sorting and grouping make the two differ.
                        int index = tpds.FindIndex(tp => tp.HDId == id);
                        if (index != -1)
                        {
                            int rowHandle = gridView.GetRowHandle(index);
                            if (rowHandle != -1)
                            {
                                if (!bFirstRow)
                                {
                                    gridView.FocusedRowHandle = rowHandle;
                                    bFirstRow = true;
                                }
                                gridView.SelectRow(rowHandle);
                            }
                        }
                    }
                }
            }
            finally
            {
                gridView.EndSelection();
            }
        }

        public TimePeriodData GetFocusedTimePeriod()
        {
            if (gridView.GetFocusedRow() is TimePeriodData timePeriodData)
            {
                return timePeriodData;
            }
            return null;
        }
        /// <summary>
        /// Returns true whenever the view is unlocked, whatever bAllowInteraction holds.
        /// </summary>
        public bool AllowInteraction
        {
            get
            {
                return bAllowInteraction || !locked;
            }
            set
            {
                bAllowInteraction = value;
                // Allow toolbar when not locked
                // Interaction settings don't affect the toolbar
                toolbar.Enabled = bAllowInteraction || !locked;
            }
        }

        #endregion

        #region IView

        public TimeSpan UpdateTime
        {
            // Fixed at one minute; AdvanceTime below does nothing on these calls.
            get => TimeSpan.FromMinutes(1);
        }

        public void AdvanceTime(long timeRef, bool bTimeResync)
        {
            //nothing to do every minute
        }

        #endregion

        /// <summary>
        /// Runs on the UI thread every second. When the reader reports an error, only the error
        /// status is shown and no requests are sent this tick.
        /// </summary>
        private void OnRequestTimerTick(object sender, EventArgs e)
        {
            string error = GetHdReaderError();
            if (!string.IsNullOrEmpty(error))
            {
                SetErrorStatus(error, "");
                return;
            }

            // One group id is shared by all live requests of this tick. LiveIds is copied with
            // ToList so the loop does not enumerate the settings list itself while requests start.
            // Empty ids are skipped.
            Guid requestGroupId = RequestManager.NewRequestGroupId();
            foreach (string timePeriodSignalId in settings.LiveIds.ToList())
            {
                if (!string.IsNullOrEmpty(timePeriodSignalId))
                {
                    Task.Run(() => LiveRequest(timePeriodSignalId, requestGroupId));
                }
            }
        }

        private void OnAutoCommandTimerTick(object sender, EventArgs e)
        {
            SendAutoCommands();
        }

        /// <summary>
        /// The enabled check runs on the calling thread. Enabling the WinForms timer is then
        /// marshalled to the UI thread with BeginInvoke when needed.
        /// </summary>
        private void RestartAutoCommandTimer()
        {
            if (autoCommandTimer.Enabled)
                return;

            if(InvokeRequired)
            {
                BeginInvoke(new Action(RestartAutoCommandTimer));
                return;
            }

            autoCommandTimer.Enabled = true;
        }

        private void OnGridRefreshTimerTick(object sender, EventArgs e)
        {
            // The handle is created here if it is missing, so background responses stop being
            // dropped for lack of a handle.
            if (!IsHandleCreated)
            {
                CreateHandle();
            }

            RefreshGrid(false);
        }

        /// <summary>
        /// Returns the view to live mode once the user has been idle for at least
        /// settings.MaxIdleTime seconds; a disposed control ignores the tick.
        /// </summary>
        private void OnIdleTimerTick(object sender, EventArgs e)
        {
            if (IsDisposed)
            {
                return;
            }

            if (IdleTimer.GetIdleSeconds(0) >= settings.MaxIdleTime)
            {
                Realtime = true;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. The store name and the time period configuration name are
        /// derived from the signal id. When the request manager does not allow a request for that
        /// pair, nothing is sent.
        /// </summary>
        private void LiveRequest(string timePeriodSignalId, Guid requestGroupGuid)
        {
            string storeName = HdId.GetStoreName(timePeriodSignalId);
            string timePeriodConfigName = HdId.GetTimePeriodStoreName(timePeriodSignalId);
            if (!requestManager.IsRequestAllowed(storeName, timePeriodConfigName))
            {
                return;
            }

            // The request carries the tick's group id and the settings.MaxLiveRows limit. A
            // failure while sending is only logged, and the next timer tick tries again.
            var requestId = requestManager.AddLiveRequest(storeName, timePeriodConfigName, requestGroupGuid, settings.MaxLiveRows);

            try
            {
                requestManager.SendLiveRequest(requestId, LiveResponse);
            }
            catch (Exception)
            {
                garroVik.DebugFormat($"Error during live request: {storeName} {timePeriodConfigName} {requestId} ");
            }
        }

        /// <summary>
        /// queryRequestId is set before sending so that QueryResponse accepts the replies. The
        /// running state is set before the send and reset if sending throws. The query is cloned
        /// into queryExecuted only after a successful send.
        /// </summary>
        private void QueryRequest(IMultiHdQuery query)
        {
            queryRequestId = requestManager.AddQueryRequest(query, settings.MaxQueryRows);

            try
            {
                UpdateQueryState(true);
                requestManager.SendQueryRequest(queryRequestId, QueryResponse);
                queryExecuted = query.Clone();
            }
            catch (Exception)
            {
                UpdateQueryState(false);
                garroVik.DebugFormat($"Error during query request: {query.Name} {queryRequestId}");
            }
        }

        public event EventHandler QueryFinished;

        /// <summary>
        /// Called back by the request manager, possibly off the UI thread. Every exception is
        /// caught and logged so none escapes into the caller.
        /// </summary>
        private void LiveResponse(TimePeriodRequestResponse response)
        {
            try
            {
                if (IsDisposed)
                {
                    garroVik.DebugFormat("Timeperiods table: LiveResponse after dispose");
                    return;
                }
                if (!IsHandleCreated)
                {
                    garroVik.DebugFormat("Timeperiods table: LiveResponse without handle created");
                    return;
                }

                // A response without data only updates the status. So does one whose request id
                // the request manager no longer knows.
                if (response.Data == null)
                {
                    SetStatus(response.Error, "");
                    return;
                }

                LiveRequestData requestParams = requestManager.GetLiveRequestData(response.RequestId);
                if (requestParams == null)
                {
                    SetStatus(response.Error, "");
                    return;
                }

                bool allRowsReceived = false;
                // A final response removes its request before the empty-data check, so a request
                // that ends with no rows is still cleaned up. The result gates the grid refresh
                // below.
                if (response.Final)
                {
                    allRowsReceived = requestManager.RemoveLiveRequest(requestParams);
                }

                if (!response.Data.Any())
                {
                    SetStatus(response.Error, response.TimePeriodConfigName);
                    return;
                }

                List<TimePeriodData> dataReceived = new List<TimePeriodData>();
                bool commandCreated = false;
                bool dataChanged;

                lock(dataLock)
                {
                    // Lists still pending from earlier responses are reused, so changes pile up
                    // until a grid refresh takes them.
                    if (dataToAdd == null)
                    {
                        dataToAdd = new List<TimePeriodData>();
                    }
                    if (dataToRemove == null)
                    {
                        dataToRemove = new List<TimePeriodData>();
                    }

                    // Latest time seen in ticks: the end time of closed periods and the start time
                    // of open ones. For example, a period ending at 10:00 and an open one starting
                    // at 10:05 give the 10:05 ticks.
                    long maxTimestamp = 0;
                    TimePeriodData oldData = null;
                    foreach (qualelia.HD.Common.TimePeriod timePeriod in response.Data)
                    {
                        // Remember the time of the last received row for the next live request
                        if (timePeriod.EndTime.HasValue)
                        {
                            maxTimestamp = Math.Max(maxTimestamp, timePeriod.EndTime.Value.Ticks);
                        }
                        else
                        {
                            maxTimestamp = Math.Max(maxTimestamp, timePeriod.StartTime.Ticks);
                        }

                        // Store and configuration names missing from the response fall back to the
                        // names the request was made with.
                        TimePeriodData data = new TimePeriodData(timePeriod, response.StoreName, response.TimePeriodConfigName);
                        if (string.IsNullOrEmpty(data.StoreName))
                        {
                            data.StoreName = requestParams.StoreName;
                        }
                        if (string.IsNullOrEmpty(data.TimePeriodConfigName))
                        {
                            data.TimePeriodConfigName = requestParams.TimePeriodConfigName;
                        }

                        List<InfoFieldMetaData> metaData = requestManager.GetInfoFieldMetaData(
                            data.StoreName, data.TimePeriodConfigName, timePeriod.MetaDataId);
                        if (metaData != null)
                        {
                            data.SetMetaData(metaData);
                        }

                        // New timePeriod? Add it.
                        if (liveDataSet.TryAdd(data))
                        {
                            dataReceived.Add(data);
                            dataToAdd.Add(data);
                        }
                        // Updated timePeriod? Add it and remove old one.
                        else if (liveDataSet.TryGetItem(data, ref oldData) && !oldData.IsSame(data))
                        {
                            dataReceived.Remove(oldData);
                            dataReceived.Add(data);
                            liveDataSet.Remove(oldData);
                            dataToRemove.Add(oldData);
                            liveDataSet.Add(data);
                            dataToAdd.Add(data);
                        }
                    }

                    // Limit to "MaxLiveRows timePeriods" latest entries
                    while (liveDataSet.Count > settings.MaxLiveRows)
                    {
                        TimePeriodData removeOldest = liveDataSet.RemoveFirst();
                        dataToRemove.Add(removeOldest);
                    }

                    if (dataToAdd.Count == 0)
                    {
                        dataToAdd = null;
                    }
                    if (dataToRemove.Count == 0)
                    {
                        dataToRemove = null;
                    }

                    // The last receive time is updated only when some row carried a positive time.
                    if (maxTimestamp > 0)
                    {
                        requestManager.UpdateLastReceiveTime(requestParams.StoreName, requestParams.TimePeriodConfigName,
                            maxTimestamp);
                    }

                    // When a new timeperiod comes in
                    // and it is the most recent for the TimePeriodConfiguration it belongs to
                    // then create a timeperiod live request for that new timeperiod
                    if (!settings.CommandAll && settings.Mode == PlayMode.Live && dataReceived.Count > 0)
                    {
                        commandCreated = CreateAutoCommands(dataReceived);
                    }
                    // Read inside the lock because another callback may change the pending lists
                    // right after it is released.
                    dataChanged = dataToAdd != null || dataToRemove != null;
                }
                SetStatus(response.Error, "");

                // Refresh grid when data changed
                if (allRowsReceived && dataChanged)
                {
                    RefreshGrid(false);
                }

                // The timer is restarted outside dataLock; RestartAutoCommandTimer may post to the
                // UI thread.
                if (commandCreated)
                {
                    RestartAutoCommandTimer();
                }
            }
            catch (Exception ex)
            {
                garroVik.DebugFormat("Unexpected error in LiveResponse: {0}", ex);
            }
        }

        /// <summary>
        /// Called under dataLock from LiveResponse. Sorting in descending order makes the first
        /// matching row of each rule the most recent one. Each rule with a trigger creates at most
        /// one command per call, and it stops at that first match whether or not a command is
        /// created.
        /// </summary>
        private bool CreateAutoCommands(List<TimePeriodData> liveCmdList)
        {
            bool commandCreated = false;

            List<CommandRule> autoTriggers = settings.CommandRules;
            //for start and end rules, we only create commands for the most recent time-periods for each stream
            liveCmdList.Sort((TimePeriodData x, TimePeriodData y) => x.CompareTo(y) * -1);

            for (int i = 0; i < autoTriggers.Count; i++)
            {
                CommandRule rule = autoTriggers[i];
                if (rule.AutoTriggerType == AutoTriggerType.None)
                    continue;

                foreach (TimePeriodData data in liveCmdList)
                {
                    if (rule.AppliesTo(data) && AutoTriggerRequired(rule.AutoTriggerType, data))
                    {
                        //check if we already have one
                        dictAutoCommands.TryGetValue(i, out var currentAutocommand);
                        // A pending command for this rule whose start time is not earlier than the
                        // row's start time is kept, and the rule creates nothing.
                        if (currentAutocommand != null && currentAutocommand.StartTime >= data.StartTimeUtc)
                        {
                            //we allready have a more recent one
                            break;
                        }

                        dictAutoCommands[i] = CreateCommand(data);
                        commandCreated = true;
                        break;
                    }
                }
            }

            return commandCreated;
        }

        /// <summary>
        /// StartTime fires for open periods, that is with no end time, and EndTime for closed ones.
        /// StartTimeAndEndTime fires for both, and any other trigger type never fires.
        /// </summary>
        private static bool AutoTriggerRequired(AutoTriggerType autoTriggerType, TimePeriodData data)
        {
            if (autoTriggerType == AutoTriggerType.StartTime && data.EndTime == null)
            {
                return true;
            }

            if (autoTriggerType == AutoTriggerType.EndTime && data.EndTime != null)
            {
                return true;
            }

            if (autoTriggerType == AutoTriggerType.StartTimeAndEndTime)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// May be called from a callback thread, so the work is reposted to the UI thread. There it
        /// records the id, refreshes the grid with true and raises QueryFinished.
        /// </summary>
        private void FinalizeQuery(int requestId)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<int>(FinalizeQuery), requestId);
                return;
            }

            lastFinalizedQueryRequestId = requestId;
            RefreshGrid(true);
            QueryFinished?.Invoke(this, EventArgs.Empty);
        }

        private void QueryResponse(TimePeriodRequestResponse response)
        {
            if (response == null)
            {
                return;
            }
            if (IsDisposed)
            {
                // Dispose was called in the mean time
                return;
            }
            if (!IsHandleCreated)
            {
                // handle is not created yet (odd)
                return;
            }
            // Responses for any request other than the current query are dropped, including late
            // ones after a new query or after Dispose.
            if (queryRequestId != response.RequestId)
            {
                // request no longer relevant
                return;
            }

            // A final response removes its request before the error check, so a query that ends in
            // error is still cleaned up. A non-final error only shows the status and leaves the
            // query marked as running.
            if (response.Final)
            {
                requestManager.RemoveQueryRequest(response.RequestId);
            }

            if (!string.IsNullOrEmpty(response.Error))
            {
                SetErrorStatus(response.Error, response.TimePeriodConfigName);
                if (response.Final)
                {
                    UpdateQueryState(false);
                }
                return;
            }

            lock (dataLock)
            {
                if (dataToAdd == null)
                {
                    dataToAdd = new List<TimePeriodData>();
                }
                if (dataToRemove == null)
                {
                    dataToRemove = new List<TimePeriodData>();
                }

                foreach (qualelia.HD.Common.TimePeriod timePeriod in response.Data)
                {
                    TimePeriodData data = new TimePeriodData(timePeriod, response.StoreName, response.TimePeriodConfigName);
                    List<InfoFieldMetaData> metaData = requestManager.GetInfoFieldMetaData(
                        response.StoreName, response.TimePeriodConfigName, timePeriod.MetaDataId);
                    if (metaData != null)
                    {
                        data.SetMetaData(metaData);
                    }

                    // Insert timePeriod if queryDataSet.count not reached max yet
                    // OR last and smallest timePeriod in queryDataSet is smaller than this one
                    // This avoids linking the row (TryAdd > TryGetValue > Insert) and DataSource notifications every time
                    if ((queryDataSet.Count < queryMaxCount) || (queryDataSet.GetFirst().CompareTo(data) < 0))
                    {
                        if (queryDataSet.TryAdd(data))
                        {
                            dataToAdd.Add(data);
                        }
                    }
                }

                // Limit to "queryMaxCount query results" smallest entries
                while (queryDataSet.Count > queryMaxCount)
                {
                    var removeSmallest = queryDataSet.RemoveFirst();
                    dataToRemove.Add(removeSmallest);
                }

                if (dataToAdd.Count == 0)
                {
                    dataToAdd = null;
                }
                if (dataToRemove.Count == 0)
                {
                    dataToRemove = null;
                }
            }

            // Non-final responses only record changes; the final one triggers the full refresh and
            // the QueryFinished event through FinalizeQuery.
            if (response.Final)
            {
                FinalizeQuery(response.RequestId);
            }
        }
    }
}
