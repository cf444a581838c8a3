/*
 * A WinForms user control that finds product servers on the network and lists them in a DevExpress
 * grid. It treats one server and port pair as the selection. Restart stops any running discovery,
 * clears the list and starts a new discovery service. That service calls QualeliaDiscoveryResponse
 * for each reply and QualeliaDiscoveryLocateDone at the end, and both move onto the UI thread
 * before touching the grid. Row colours are worked out at draw time from version limits and the
 * checked features. Init supplies the profiler that both the filter load and the filter save on
 * disposal use, so Init is needed before the control is disposed.
 */
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.Utilities;
using qualelia.Utilities.Discovery;
using qualelia.Utilities.Forms.DX.Properties;
using qualelia.Utilities.Interfaces;
using qualelia.Utilities.Interfaces.Discovery;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Extensions.Logging;

namespace qualelia.Utilities.Forms.DX.ServerSelection
{
	public class ControlServerList : UserControl, IQualeliaDiscoveryResponseHandler
	{
	/// <summary>
	/// The grid's data source, bound once in the constructor, so this list is only cleared and
	/// refilled and never reassigned; row handles map to its indexes through GetRowHandle.
	/// </summary>
	private List<ServerItemDiscovery> items;
	/// <summary>
	/// The selected server and port are kept even when no row matches, so a later discovery reply
	/// for them is focused again; a port of -1 means nothing chosen.
	/// </summary>
	private string desiredServer;
	private int desiredPort;
	private QualeliaProductDiscoveryService locator;
	private System.Windows.Forms.Timer progressTimer;
	private long progressStartTime;
	private qualeliaSoftware software;
	private IProfiler profiler;
	private DiscoveryMode discoveryMode;
	private int clientVersion;
	private int minServerVersion;
	/// <summary>
	/// Set only around RefreshData in QualeliaDiscoveryResponse, so that focus moves caused by the
	/// refresh do not overwrite the desired server.
	/// </summary>
	private bool bIgnoreServerChanges;
	private Action<string, int> addToFavorites;
	private Func<string, int, bool> canAddToFavorites;
	private TooltipManager tooltipManager;
	private ILogger logger;
	/// <summary>
	/// The same instance is stored in colVersion.Tag, which is why SetCheckedFeatures clears and
	/// refills it instead of replacing it.
	/// </summary>
	protected List<Feature> allCheckedFeatures;

	private System.ComponentModel.IContainer components;
	private DevExpress.XtraGrid.Views.Grid.GridView gridView;
	private DevExpress.XtraGrid.Columns.GridColumn colServer;
	private DevExpress.XtraGrid.Columns.GridColumn colIpAddress;
	private DevExpress.XtraGrid.Columns.GridColumn colPort;
	private DevExpress.XtraGrid.Columns.GridColumn colVersion;
	private DevExpress.XtraGrid.GridControl gridControl;
	private System.Windows.Forms.Button btnSearch;
	private System.Windows.Forms.ProgressBar progressBar;
	private DevExpress.XtraGrid.Columns.GridColumn colAlias;

	public event System.EventHandler SelectionChanged;
	public event System.EventHandler SelectDoubleClick;

	public FeatureHandler RetrieveFeatures { get; set; }
	public StoreHandler RetrieveStores { get; set; }
	public UpdateHandler RetrieveAutomaticUpdatePossible { get; set; }
	public ServerItemsDiscoveredHandler ServerItemsDiscovered { get; set; }

	public ControlServerList()
	{
		this.InitializeComponent();
		this.Disposed += this.OnDisposed;

		this.desiredServer = "";
		this.desiredPort = -1;
		this.items = new List<ServerItemDiscovery>();
		this.gridControl.DataSource = this.items;
		this.allCheckedFeatures = new List<Feature>();
		this.colVersion.Tag = this.allCheckedFeatures;
		this.bIgnoreServerChanges = false;
		this.progressBar.Visible = false;
		this.progressTimer = new System.Windows.Forms.Timer();
		this.progressTimer.Interval = 100;
		this.progressTimer.Tick += this.ProgressTimer_Tick;

		this.tooltipManager = new TooltipManager(this.gridView);
	}

	public void Init(ILogger logger, IProfiler profiler, qualeliaSoftware software, DiscoveryMode discoveryMode,
	                 int clientVersion, int minServerVersion = 0)
	{
		this.logger = logger;
		this.profiler = profiler;
		this.software = software;
		this.discoveryMode = discoveryMode;
		this.clientVersion = clientVersion;
		this.minServerVersion = minServerVersion;

		// Needs the profiler set just above.
		this.GridViewLoadFilter();
	}

	public void InitFavorites(Func<string, int, bool> canAddToFavorites, Action<string, int> addToFavorites)
	{
		this.canAddToFavorites = canAddToFavorites;
		this.addToFavorites = addToFavorites;
	}

	private void OnDisposed(object sender, EventArgs e)
	{
		this.Disposed -= this.OnDisposed;

		// Discovery is stopped before the service is disposed so no further callbacks start.
		this.locator?.StopLocate();
		this.locator?.Dispose();
		if (this.progressTimer != null)
		{
			this.progressTimer.Dispose();
		}

		this.tooltipManager.Dispose();
		// Persists the grid's auto filter row under the same profile key that GridViewLoadFilter
		// reads.
		this.GridViewSaveFilter();
	}

	private void GridViewLoadFilter()
	{
		this.gridView.ActiveFilterString = this.profiler.ReadProfileString("ServerList", "Filter", "");
	}

	private void GridViewSaveFilter()
	{
		this.profiler.WriteProfileString("ServerList", "Filter", this.gridView.ActiveFilterString);
	}

	public string GetIPAddress(string server)
	{
		// Exact, case-sensitive match on the first row with that name; returns empty when none
		// matches or its IP is null.
		return this.items.Find((ServerItemDiscovery x) => x.Server == server)?.IpAddress ?? string.Empty;
	}

	public void UpdateSelectedServer(string server, int port)
	{
		this.desiredServer = server ?? "";
		this.desiredPort = port;
		this.SelectDesired();
	}

	public string SelectedServer
	{
		get { return this.desiredServer; }
	}

	public int SelectedPort
	{
		get { return this.desiredPort; }
	}

	public string SelectedIPAddress
	{
		get
		{
			// Returns the focused row's IP only if that row is the desired pair, so an unmatched
			// selection gives "".
			ServerItemDiscovery item = this.gridView.GetRow(this.gridView.FocusedRowHandle) as ServerItemDiscovery;
			if (this.IsDesired(item))
			{
				return item.IpAddress;
			}
			return "";
		}
	}

	private void SelectDesired()
	{
		// Server names compare ignoring case and ports must be equal: desired "srv01", 5000
		// matches "SRV01", 5000 but not "SRV01", 5001. The index is in the list, and GetRowHandle
		// turns it into the sorted grid's handle.
		int nIndex = this.items.FindIndex(e => e.Server.ToUpperInvariant() == this.desiredServer.ToUpperInvariant() && e.Port == this.desiredPort);
		if (nIndex >= 0)
		{
			// This raises FocusedRowChanged, which returns at once because the row is already the
			// desired one.
			this.gridView.FocusedRowHandle = this.gridView.GetRowHandle(nIndex);
			if (this.SelectionChanged != null)
			{
				this.SelectionChanged.Invoke(this, EventArgs.Empty);
			}
		}
		// Runs even when nothing matched, so the previously focused row is restyled by
		// gridView_RowStyle.
		this.gridView.RefreshRow(this.gridView.FocusedRowHandle);
	}

	private bool IsDesired(ServerItemDiscovery item)
	{
		return item != null && item.Server.ToUpperInvariant() == this.desiredServer.ToUpperInvariant() &&
		       item.Port == this.desiredPort;
	}

	private void gridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs args)
	{
		if (this.bIgnoreServerChanges)
		{
			return;
		}

		// Skips the handle value the grid uses when no row is focused.
		if (args.FocusedRowHandle != Int32.MinValue)
		{
			ServerItemDiscovery item = this.gridView.GetRow(args.FocusedRowHandle) as ServerItemDiscovery;
			if (item != null && !this.IsDesired(item))
			{
				this.desiredServer = item.Server ?? "";
				this.desiredPort = item.Port;
				this.SelectDesired();
			}
		}
	}

	private void gridView_Click(object sender, System.EventArgs e)
	{
		// Click carries no position, so the row is hit-tested at the current cursor location.
		var hi = this.gridView.CalcHitInfo(this.gridControl.PointToClient(Cursor.Position));
		if (hi.InRow)
		{
			ServerItemDiscovery item = this.gridView.GetRow(hi.RowHandle) as ServerItemDiscovery;
			if (item != null && !this.IsDesired(item))
			{
				this.desiredServer = item.Server ?? "";
				this.desiredPort = item.Port;
				this.SelectDesired();
			}
		}
	}

	private void gridView_DoubleClick(object sender, EventArgs e)
	{
		var hi = this.gridView.CalcHitInfo(this.gridControl.PointToClient(Cursor.Position));
		if (hi.InRow && this.SelectedServer != null)
		{
			if (this.SelectDoubleClick != null)
			{
				this.SelectDoubleClick.Invoke(this, EventArgs.Empty);
			}
		}
	}

	public void SetCheckedFeatures(List<Feature> features)
	{
		// Refilled in place to keep the shared instance; RefreshData makes RowStyle recolour rows
		// against the new set.
		this.allCheckedFeatures.Clear();
		foreach (Feature feat in features)
		{
			this.allCheckedFeatures.Add(feat);
		}
		this.gridView.RefreshData();
	}

	public void Restart()
	{
		try
		{
			this.locator?.StopLocate();
			this.locator?.Dispose();

			this.items.Clear();
			this.gridView.RefreshData();
			// The list is empty here, so nothing is focused, but the desired pair stays and is
			// reselected when its reply arrives.
			this.SelectDesired();

			this.locator = new QualeliaProductDiscoveryService(this.software, this.discoveryMode, this.logger);
			this.locator.TTL = 5;
			this.locator.StartLocate(this, false);

			this.progressStartTime = DateTime.UtcNow.Ticks;
			this.progressBar.Value = 0;
			// The bar range ends 300 below the service timeout, floored at 0: a Timeout of 3000
			// gives a Maximum of 2700.
			this.progressBar.Maximum = Math.Max(0, this.locator.Timeout - 300);
			this.progressBar.Visible = true;
			this.progressTimer.Start();
		}
		catch
		{
		}
	}

	private void ProgressTimer_Tick(object sender, EventArgs e)
	{
		// Ignores a tick that is still queued after Stop.
		if (!this.progressTimer.Enabled)
		{
			return;
		}

		// Elapsed milliseconds, clamped because ProgressBar.Value throws outside Minimum..Maximum.
		int value = (int) ((DateTime.UtcNow.Ticks - this.progressStartTime) / TimeSpan.TicksPerMillisecond);
		this.progressBar.Value = Math.Min(Math.Max(this.progressBar.Minimum, value), this.progressBar.Maximum);
	}

	public void QualeliaDiscoveryResponse(IQualeliaDiscoveryResponse response)
	{
		try
		{
			// Checked first, since BeginInvoke on a disposed control throws.
			if (this.IsDisposed)
			{
				return;
			}

			if (this.InvokeRequired)
			{
				// Re-enters on the UI thread; the early return skips ServerItemsDiscovered here,
				// so it fires once, from the UI-thread pass.
				this.BeginInvoke((MethodInvoker) (() => { this.QualeliaDiscoveryResponse(response); }));
				return;
			}

			this.logger?.LogDebug("ControlServerList: Received DiscoveryReponse on the GUI thread for server " +
			                      response.QualeliaDiscoveryResponseData.HostName);

			int port = response.QualeliaDiscoveryResponseData.Port;
			string server = response.QualeliaDiscoveryResponseData.HostName;
			string version = response.QualeliaDiscoveryResponseData.Version;
			string ipAddress = response.IPAddress.ToString();

			SystemMetaData metaData = new SystemMetaData();
			metaData.ReadFromDiscovery(response.QualeliaDiscoveryResponseData.EndpointProperties);

			// Null callbacks yield empty lists.
			List<Feature> features = this.RetrieveFeatures?.Invoke(response) ?? new List<Feature>();
			List<String> stores = this.RetrieveStores?.Invoke(response) ?? new List<string>();
			// Missing limits become -1 and Int32.MaxValue, so gridView_RowStyle never flags a
			// server for a limit it did not send.
			if (!response.TryGetValue("MinimumClientVersion", out int minClientVersion))
			{
				minClientVersion = -1;
			}

			if (!response.TryGetValue("MaximumClientVersion", out int maxClientVersion))
			{
				maxClientVersion = Int32.MaxValue;
			}

			this.logger?.LogDebug("ControlServerList: We parsed the features, stores and min/max client version");
			ServerItemDiscovery item = new ServerItemDiscovery(server, port, metaData, ipAddress, version,
			                                                   minClientVersion, maxClientVersion, features, stores);
			// Keyed on the exact server name only, so a reply for a known host on another port
			// replaces that row.
			int nIndex = this.items.FindIndex((ServerItemDiscovery x) => x.Server == server);
			if (nIndex >= 0)
			{
				// replace info
				this.logger?.LogDebug("ControlServerList: The received server already exists in the list, we replace it");
				this.items[nIndex] = item;
				int nHandle = this.gridView.GetRowHandle(nIndex);
				this.gridView.RefreshRow(nHandle);
			}
			else
			{
				this.logger?.LogDebug("ControlServerList: The received server did not exists yet in the list, we add it");
				this.items.Add(item);
				this.bIgnoreServerChanges = true;
				this.gridView.RefreshData();
				this.bIgnoreServerChanges = false;
				this.SelectDesired();
			}
		}
		catch (Exception ex)
		{
			this.logger?.LogDebug("ControlServerList: Exception during handling the DiscoveryReponse: " + ex.Message);
		}

		// Also runs after a caught exception, passing the live list.
		this.ServerItemsDiscovered?.Invoke(this.items);
		this.logger?.LogDebug("ControlServerList: The received DiscoveryReponse was handled, the callback is finished.");
	}

	public void QualeliaDiscoveryLocateDone()
	{
		if (this.InvokeRequired)
		{
			// Same marshalling as the response handler; the bar and timer belong to the UI thread.
			this.BeginInvoke((Action) (() => { this.QualeliaDiscoveryLocateDone(); }));
			return;
		}

		this.progressBar.Visible = false;
		this.progressTimer.Stop();
	}

	private void btnSearch_Click(object sender, EventArgs e)
	{
		this.Restart();
	}

	private void gridView_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
	{
		string a = e.Value1 as string;
		string b = e.Value2 as string;

		// Used by every column with SortMode Custom; values that are not strings reach the
		// comparer as null.
		e.Result = StringNumericComparer.Compare(a, b);
		e.Handled = true;
	}

	private void gridView_RowStyle(object sender, RowStyleEventArgs e)
	{
		ServerItemDiscovery item = this.gridView.GetRow(e.RowHandle) as ServerItemDiscovery;
		if (item != null)
		{
			int minClientVersion = item.MinClientVersion;
			int maxClientVersion = item.MaxClientVersion;

			// The first matching rule wins. For example, with client version 10 and a server
			// minimum of 12, the row is blue when an update to 12 is possible and red otherwise;
			// feature checks apply only after all version checks pass.
			if (item.VersionInt < this.minServerVersion)
			{
				// red
				e.Appearance.ForeColor = Color.Red;
			}
			else if (this.clientVersion > maxClientVersion)
			{
				// red
				e.Appearance.ForeColor = Color.Red;
			}
			else if (this.clientVersion < minClientVersion)
			{
				// red or blue if automatic update is possible
				if (this.RetrieveAutomaticUpdatePossible?.Invoke(minClientVersion) ?? false)
				{
					e.Appearance.ForeColor = Color.Blue;
				}
				else
				{
					e.Appearance.ForeColor = Color.Red;
				}
			}
			// check features in the server compared to the checked features
			else if (!IsCompatible(item.Features, this.allCheckedFeatures))
			{
				// A mismatch with the only checked feature is red; with several checked features
				// it is orange.
				if (this.allCheckedFeatures.Count == 1)
				{
					e.Appearance.ForeColor = Color.Red;
				}
				else
				{
					e.Appearance.ForeColor = Color.DarkOrange;
				}
			}

			if (item.Server.ToUpperInvariant() == this.desiredServer.ToUpperInvariant() &&
			    item.Port == this.desiredPort)
			{
				// this is the selected item
				e.Appearance.BackColor = SystemColors.Highlight;
				// The selection colours are set last and so override any warning colour.
				e.Appearance.ForeColor = SystemColors.HighlightText;
			}
		}
	}

	/// <summary>
	/// Every checked feature must appear among the server's features with the same Tag and an equal
	/// Version; an empty checked list is always compatible.
	/// </summary>
	private static bool IsCompatible(List<Feature> itemFeatures, List<Feature> checkedFeatures)
	{
		bool isCompatible = true;
		foreach (Feature checkFeature in checkedFeatures)
		{
			Feature found = itemFeatures.Find(f => f.Tag == checkFeature.Tag);
			if (found == null || found.Version != checkFeature.Version)
			{
				isCompatible = false;
			}
		}

		return isCompatible;
	}

	private void gridView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
	{
		// The menu is offered only when both favourites callbacks were given through
		// InitFavorites.
		if (this.canAddToFavorites == null || this.addToFavorites == null)
		{
			return;
		}

		if (e.HitInfo.InRow)
		{
			ServerItemDiscovery serverInfo = this.gridView.GetRow(e.HitInfo.RowHandle) as ServerItemDiscovery;
			if (serverInfo != null)
			{
				DXMenuItem menuItemAdd = new DXMenuItem(Resources.AddServerToFavorites, this.AddToFavorites,
				                                        Icons.Gui.All.Images.StarOrange(16));
				menuItemAdd.Enabled = this.canAddToFavorites(serverInfo.Server, serverInfo.Port);
				// The row is carried in Tag so AddToFavorites acts on the clicked row, not the
				// focused one.
				menuItemAdd.Tag = serverInfo;

				e.Menu.Items.Add(menuItemAdd);
				e.Menu.Show(e.Point);
			}
		}
	}

	private void AddToFavorites(object sender, EventArgs e)
	{
		// Acts on the row that was right-clicked, carried in the menu item's Tag.
		ServerItemDiscovery item = (sender as DXMenuItem)?.Tag as ServerItemDiscovery;
		if (item == null)
		{
			return;
		}

		if (this.addToFavorites == null)
		{
			return;
		}
		this.addToFavorites(item.Server, item.Port);
	}

	protected override void Dispose(bool disposing)
	{
		// Releases only designer components; discovery, timer and tooltip resources are released
		// in OnDisposed.
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Designer layout: five non-editable columns with an auto filter row, custom sorting, a
	/// default sort by server then alias, and the grid, button and timer events wired to this
	/// class's handlers.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources =
			new System.ComponentModel.ComponentResourceManager(typeof(ControlServerList));
		this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
		this.colServer = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colAlias = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colIpAddress = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colPort = new DevExpress.XtraGrid.Columns.GridColumn();
		this.colVersion = new DevExpress.XtraGrid.Columns.GridColumn();
		this.gridControl = new DevExpress.XtraGrid.GridControl();
		this.btnSearch = new System.Windows.Forms.Button();
		this.progressBar = new System.Windows.Forms.ProgressBar();
		((System.ComponentModel.ISupportInitialize) (this.gridView)).BeginInit();
		((System.ComponentModel.ISupportInitialize) (this.gridControl)).BeginInit();
		this.SuspendLayout();
		//
		// gridView
		//
		this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[]
                                           {this.colServer, this.colAlias, this.colIpAddress, this.colPort, this.colVersion});
		this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
		this.gridView.GridControl = this.gridControl;
		this.gridView.Name = "gridView";
		this.gridView.OptionsBehavior.AutoPopulateColumns = false;
		this.gridView.OptionsBehavior.Editable = false;
		this.gridView.OptionsBehavior.KeepFocusedRowOnUpdate = false;
		this.gridView.OptionsCustomization.AllowColumnMoving = false;
		this.gridView.OptionsCustomization.AllowGroup = false;
		this.gridView.OptionsDetail.AllowZoomDetail = false;
		this.gridView.OptionsDetail.EnableMasterViewMode = false;
		this.gridView.OptionsDetail.ShowDetailTabs = false;
		this.gridView.OptionsDetail.SmartDetailExpand = false;
		this.gridView.OptionsFilter.AllowColumnMRUFilterList = false;
		this.gridView.OptionsFilter.AllowFilterEditor = false;
		this.gridView.OptionsFilter.AllowMRUFilterList = false;
		this.gridView.OptionsMenu.EnableColumnMenu = false;
		this.gridView.OptionsMenu.EnableFooterMenu = false;
		this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
		this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
		this.gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
		this.gridView.OptionsSelection.EnableAppearanceHideSelection = false;
		this.gridView.OptionsSelection.UseIndicatorForSelection = false;
		this.gridView.OptionsView.ShowAutoFilterRow = true;
		this.gridView.OptionsView.ShowDetailButtons = false;
		this.gridView.OptionsView.ShowGroupPanel = false;
		this.gridView.OptionsView.ShowIndicator = false;
		this.gridView.OptionsView.ShowPreviewRowLines = DevExpress.Utils.DefaultBoolean.True;
		this.gridView.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[]
		                                {
			                                new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colServer,
				                                 DevExpress.Data.ColumnSortOrder.Ascending),
			                                new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colAlias,
				                                 DevExpress.Data.ColumnSortOrder.Ascending)
		                                });
		this.gridView.RowStyle += this.gridView_RowStyle;
		this.gridView.PopupMenuShowing += this.gridView_PopupMenuShowing;
		this.gridView.FocusedRowChanged += this.gridView_FocusedRowChanged;
		this.gridView.CustomColumnSort += this.gridView_CustomColumnSort;
		this.gridView.Click += this.gridView_Click;
		this.gridView.DoubleClick += this.gridView_DoubleClick;
		//
		// colServer
		//
		resources.ApplyResources(this.colServer, "colServer");
		this.colServer.FieldName = "Server";
		this.colServer.Name = "colServer";
		this.colServer.OptionsColumn.AllowFocus = false;
		this.colServer.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
		this.colServer.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
		//
		// colAlias
		//
		resources.ApplyResources(this.colAlias, "colAlias");
		this.colAlias.FieldName = "Alias";
		this.colAlias.Name = "colAlias";
		this.colAlias.OptionsColumn.AllowFocus = false;
		this.colAlias.OptionsColumn.AllowMerge = DevExpress.Utils.DefaultBoolean.False;
		this.colAlias.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
		//
		// colIpAddress
		//
		resources.ApplyResources(this.colIpAddress, "colIpAddress");
		this.colIpAddress.FieldName = "IpAddress";
		this.colIpAddress.Name = "colIpAddress";
		this.colIpAddress.OptionsColumn.AllowFocus = false;
		this.colIpAddress.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
		//
		// colPort
		//
		this.colPort.AppearanceCell.Options.UseTextOptions = true;
		this.colPort.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
		resources.ApplyResources(this.colPort, "colPort");
		this.colPort.FieldName = "Port";
		this.colPort.Name = "colPort";
		this.colPort.OptionsColumn.AllowFocus = false;
		//
		// colVersion
		//
		resources.ApplyResources(this.colVersion, "colVersion");
		this.colVersion.FieldName = "Version";
		this.colVersion.Name = "colVersion";
		this.colVersion.OptionsColumn.AllowFocus = false;
		this.colVersion.SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
		//
		// gridControl
		//
		resources.ApplyResources(this.gridControl, "gridControl");
		this.gridControl.MainView = this.gridView;
		this.gridControl.Name = "gridControl";
		this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {this.gridView});
		//
		// btnSearch
		// 
		resources.ApplyResources(this.btnSearch, "btnSearch");
		this.btnSearch.Name = "btnSearch";
		this.btnSearch.UseVisualStyleBackColor = true;
		this.btnSearch.Click += this.btnSearch_Click;
		// 
		// progressBar
		// 
		resources.ApplyResources(this.progressBar, "progressBar");
		this.progressBar.Name = "progressBar";
		this.progressBar.Value = 50;
		//
		// ControlServerList
		//
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.progressBar);
		this.Controls.Add(this.btnSearch);
		this.Controls.Add(this.gridControl);
		this.Name = "ControlServerList";
		((System.ComponentModel.ISupportInitialize) (this.gridView)).EndInit();
		((System.ComponentModel.ISupportInitialize) (this.gridControl)).EndInit();
		this.ResumeLayout(false);
	}
}
}
