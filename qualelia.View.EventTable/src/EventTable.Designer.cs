using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraGrid.Registrator;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraPrinting;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using DevExpress.Data;
using DevExpress.Export;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Printing;
using DevExpress.XtraTab;
using qualelia.Client;
using qualelia.Client.View;
using qualelia.Data;
using qualelia.Global.Query;
using qualelia.Grid;
using qualelia.HD;
using qualelia.HD.Query;
using qualelia.Logging;
using qualelia.Plugins;
using qualelia.Properties.Address;
using qualelia.Utility;
using qualelia.View.HdQueries;
using WinForms = System.Windows.Forms;
using System.Drawing.Imaging;
using Image = System.Drawing.Image;

namespace qualelia.View.EventTable
{
	public partial class EventTable : System.Windows.Forms.UserControl, IView3
	{
        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EventTable));
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            this.statusbar = new System.Windows.Forms.StatusStrip();
            this.lblSigFilter = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.pbStatus = new System.Windows.Forms.ToolStripProgressBar();
            this.linkAbort = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblStatusSep = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblStatusCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.linkMore = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolbar = new System.Windows.Forms.ToolStrip();
            this.btnAlarm = new System.Windows.Forms.ToolStripButton();
            this.btnPlay = new System.Windows.Forms.ToolStripButton();
            this.btnPause = new System.Windows.Forms.ToolStripButton();
            this.btnOfflineMode = new System.Windows.Forms.ToolStripButton();
            this.btnPareto = new System.Windows.Forms.ToolStripButton();
            this.comboTemp = new System.Windows.Forms.ToolStripComboBox();
            this.btnQuery = new System.Windows.Forms.ToolStripButton();
            this.sep3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnRefresh = new System.Windows.Forms.ToolStripButton();
            this.btnX1X2Mode = new System.Windows.Forms.ToolStripButton();
            this.btnAutoAck = new System.Windows.Forms.ToolStripButton();
            this.sep2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnShowSignalTree = new System.Windows.Forms.ToolStripButton();
            this.btnAutoSelectNewRow = new System.Windows.Forms.ToolStripButton();
            this.btnCopy = new System.Windows.Forms.ToolStripButton();
            this.btnExport = new System.Windows.Forms.ToolStripButton();
            this.btnAckAll = new System.Windows.Forms.ToolStripButton();
            this.gridControl = new qualelia.View.HdQueries.GridControlWithDateTimeFilter();
            this.gridView = new qualelia.View.HdQueries.GridViewWithDateTimeFilter();
            this.colCount = new DevExpress.XtraGrid.Columns.GridColumn();
            this.textEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.colFolder = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colEvent = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colStamp = new DevExpress.XtraGrid.Columns.GridColumn();
            this.timestampEdit = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.colMessage = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPriority = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTrigger = new DevExpress.XtraGrid.Columns.GridColumn();
            this.triggerEdit = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.imagesTrigger = new System.Windows.Forms.ImageList(this.components);
            this.colAck = new DevExpress.XtraGrid.Columns.GridColumn();
            this.checkEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.colAckComment = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ackCommentEdit = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.colAckStamp = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUserOs = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUserHd = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUserClient = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colComment1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colComment2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAnnotation = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAttachment = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colGroup = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUri = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemHyperLinkEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit();
            this.colStore = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPath = new DevExpress.XtraGrid.Columns.GridColumn();
            this.noteFileEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.toolTipController = new DevExpress.Utils.ToolTipController(this.components);
            this.EventTableSplitter = new System.Windows.Forms.SplitContainer();
            this.signalTreePanel = new System.Windows.Forms.Panel();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.statusbar.SuspendLayout();
            this.toolbar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timestampEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timestampEdit.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.triggerEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ackCommentEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemHyperLinkEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.noteFileEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.EventTableSplitter)).BeginInit();
            this.EventTableSplitter.Panel1.SuspendLayout();
            this.EventTableSplitter.Panel2.SuspendLayout();
            this.EventTableSplitter.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusbar
            // 
            this.statusbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblSigFilter,
            this.lblStatus,
            this.pbStatus,
            this.linkAbort,
            this.lblStatusSep,
            this.lblStatusCount,
            this.linkMore});
            resources.ApplyResources(this.statusbar, "statusbar");
            this.statusbar.Name = "statusbar";
            this.statusbar.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.statusbar.ShowItemToolTips = true;
            this.statusbar.SizingGrip = false;
            // 
            // lblSigFilter
            // 
            this.lblSigFilter.Name = "lblSigFilter";
            resources.ApplyResources(this.lblSigFilter, "lblSigFilter");
            // 
            // lblStatus
            // 
            resources.ApplyResources(this.lblStatus, "lblStatus");
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            // 
            // pbStatus
            // 
            this.pbStatus.Name = "pbStatus";
            resources.ApplyResources(this.pbStatus, "pbStatus");
            this.pbStatus.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // linkAbort
            // 
            this.linkAbort.IsLink = true;
            this.linkAbort.Name = "linkAbort";
            this.linkAbort.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            resources.ApplyResources(this.linkAbort, "linkAbort");
            this.linkAbort.Click += new System.EventHandler(this.linkAbort_Click);
            // 
            // lblStatusSep
            // 
            this.lblStatusSep.Name = "lblStatusSep";
            resources.ApplyResources(this.lblStatusSep, "lblStatusSep");
            this.lblStatusSep.Spring = true;
            // 
            // lblStatusCount
            // 
            resources.ApplyResources(this.lblStatusCount, "lblStatusCount");
            this.lblStatusCount.Name = "lblStatusCount";
            // 
            // linkMore
            // 
            this.linkMore.IsLink = true;
            this.linkMore.LinkColor = System.Drawing.Color.Blue;
            this.linkMore.Name = "linkMore";
            this.linkMore.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            resources.ApplyResources(this.linkMore, "linkMore");
            this.linkMore.VisitedLinkColor = System.Drawing.Color.Blue;
            this.linkMore.Click += new System.EventHandler(this.linkMore_Click);
            // 
            // toolbar
            // 
            this.toolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnAlarm,
            this.btnPlay,
            this.btnPause,
            this.btnOfflineMode,
            this.btnPareto,
            this.comboTemp,
            this.btnQuery,
            this.sep3,
            this.btnRefresh,
            this.btnX1X2Mode,
            this.btnAutoAck,
            this.sep2,
            this.btnShowSignalTree,
            this.btnAutoSelectNewRow,
            this.btnCopy,
            this.btnExport,
            this.btnAckAll});
            resources.ApplyResources(this.toolbar, "toolbar");
            this.toolbar.Name = "toolbar";
            this.toolbar.Resize += new System.EventHandler(this.toolbar_Resize);
            // 
            // btnAlarm
            // 
            this.btnAlarm.CheckOnClick = true;
            this.btnAlarm.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnAlarm, "btnAlarm");
            this.btnAlarm.Name = "btnAlarm";
            this.btnAlarm.Click += new System.EventHandler(this.btnAlarm_Click);
            // 
            // btnPlay
            // 
            this.btnPlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnPlay, "btnPlay");
            this.btnPlay.Name = "btnPlay";
            this.btnPlay.Click += new System.EventHandler(this.btnPlay_Click);
            // 
            // btnPause
            // 
            this.btnPause.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnPause, "btnPause");
            this.btnPause.Name = "btnPause";
            this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
            // 
            // btnOfflineMode
            // 
            this.btnOfflineMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOfflineMode.Name = "btnOfflineMode";
            resources.ApplyResources(this.btnOfflineMode, "btnOfflineMode");
            this.btnOfflineMode.Click += new System.EventHandler(this.btnOfflineMode_Click);
            // 
            // btnPareto
            // 
            this.btnPareto.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnPareto, "btnPareto");
            this.btnPareto.Name = "btnPareto";
            this.btnPareto.Click += new System.EventHandler(this.btnPareto_Click);
            // 
            // comboTemp
            // 
            this.comboTemp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboTemp, "comboTemp");
            this.comboTemp.Name = "comboTemp";
            // 
            // btnQuery
            // 
            this.btnQuery.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnQuery, "btnQuery");
            this.btnQuery.Name = "btnQuery";
            this.btnQuery.Click += new System.EventHandler(this.btnQuery_Click);
            // 
            // sep3
            // 
            this.sep3.Name = "sep3";
            resources.ApplyResources(this.sep3, "sep3");
            // 
            // btnRefresh
            // 
            this.btnRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnRefresh.Name = "btnRefresh";
            resources.ApplyResources(this.btnRefresh, "btnRefresh");
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // btnX1X2Mode
            // 
            this.btnX1X2Mode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnX1X2Mode.Name = "btnX1X2Mode";
            resources.ApplyResources(this.btnX1X2Mode, "btnX1X2Mode");
            this.btnX1X2Mode.Click += new System.EventHandler(this.btnX1X2Mode_Click);
            // 
            // btnAutoAck
            // 
            this.btnAutoAck.CheckOnClick = true;
            this.btnAutoAck.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnAutoAck, "btnAutoAck");
            this.btnAutoAck.Name = "btnAutoAck";
            this.btnAutoAck.CheckedChanged += new System.EventHandler(this.btnAutoAck_CheckedChanged);
            // 
            // sep2
            // 
            this.sep2.Name = "sep2";
            resources.ApplyResources(this.sep2, "sep2");
            // 
            // btnShowSignalTree
            // 
            this.btnShowSignalTree.CheckOnClick = true;
            this.btnShowSignalTree.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnShowSignalTree, "btnShowSignalTree");
            this.btnShowSignalTree.Name = "btnShowSignalTree";
            this.btnShowSignalTree.Click += new System.EventHandler(this.tsbShowSignalTree_Click);
            // 
            // btnAutoSelectNewRow
            // 
            this.btnAutoSelectNewRow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnAutoSelectNewRow, "btnAutoSelectNewRow");
            this.btnAutoSelectNewRow.Name = "btnAutoSelectNewRow";
            this.btnAutoSelectNewRow.Click += new System.EventHandler(this.btnAutoSelectNewRow_Click);
            // 
            // btnCopy
            // 
            this.btnCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnCopy, "btnCopy");
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // btnExport
            // 
            this.btnExport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnExport, "btnExport");
            this.btnExport.Name = "btnExport";
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnAckAll
            // 
            this.btnAckAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.btnAckAll, "btnAckAll");
            this.btnAckAll.Name = "btnAckAll";
            this.btnAckAll.Click += new System.EventHandler(this.btnAckAll_Click);
            // 
            // gridControl
            // 
            this.gridControl.AllowDrop = true;
            resources.ApplyResources(this.gridControl, "gridControl");
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.textEdit,
            this.checkEdit,
            this.triggerEdit,
            this.ackCommentEdit,
            this.noteFileEdit,
            this.repositoryItemHyperLinkEdit1,
            this.timestampEdit});
            this.gridControl.ToolTipController = this.toolTipController;
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            this.gridControl.DragDrop += new System.Windows.Forms.DragEventHandler(this.GridDragDrop);
            this.gridControl.DragOver += new System.Windows.Forms.DragEventHandler(this.GridDragOver);
            this.gridControl.Resize += new System.EventHandler(this.gridControl_Resize);
            // 
            // gridView
            // 
            this.gridView.Appearance.Row.Options.UseTextOptions = true;
            this.gridView.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colCount,
            this.colFolder,
            this.colEvent,
            this.colStamp,
            this.colMessage,
            this.colPriority,
            this.colTrigger,
            this.colAck,
            this.colAckComment,
            this.colAckStamp,
            this.colUserOs,
            this.colUserHd,
            this.colUserClient,
            this.colComment1,
            this.colComment2,
            this.colAnnotation,
            this.colAttachment,
            this.colGroup,
            this.colUri,
            this.colStore,
            this.colPath});
            this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.None;
            this.gridView.GridControl = this.gridControl;
            resources.ApplyResources(this.gridView, "gridView");
            this.gridView.LevelIndent = 0;
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.AllowGroupExpandAnimation = DevExpress.Utils.DefaultBoolean.False;
            this.gridView.OptionsBehavior.KeepFocusedRowOnUpdate = false;
            this.gridView.OptionsClipboard.ClipboardMode = DevExpress.Export.ClipboardMode.PlainText;
            this.gridView.OptionsCustomization.AllowGroup = false;
            this.gridView.OptionsDetail.AllowZoomDetail = false;
            this.gridView.OptionsDetail.EnableMasterViewMode = false;
            this.gridView.OptionsDetail.ShowDetailTabs = false;
            this.gridView.OptionsDetail.SmartDetailExpand = false;
            this.gridView.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridView.OptionsFilter.AllowMRUFilterList = false;
            this.gridView.OptionsHint.ShowCellHints = false;
            this.gridView.OptionsHint.ShowColumnHeaderHints = false;
            this.gridView.OptionsMenu.EnableColumnMenu = false;
            this.gridView.OptionsMenu.EnableFooterMenu = false;
            this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView.OptionsNavigation.AutoMoveRowFocus = false;
            this.gridView.OptionsNavigation.UseTabKey = false;
            this.gridView.OptionsPrint.PrintSelectedRowsOnly = true;
            this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.gridView.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gridView.OptionsSelection.UseIndicatorForSelection = false;
            this.gridView.OptionsView.ColumnHeaderAutoHeight = DevExpress.Utils.DefaultBoolean.True;
            this.gridView.OptionsView.RowAutoHeight = true;
            this.gridView.OptionsView.ShowAutoFilterRow = true;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.OptionsView.ShowIndicator = false;
            this.gridView.ClipboardRowCopying += new DevExpress.XtraGrid.Views.Grid.ClipboardRowCopyingEventHandler(this.gridView_ClipboardRowCopying);
            this.gridView.BeforePrintRow += new DevExpress.XtraGrid.Views.Printing.CancelPrintRowEventHandler(this.gridView_BeforePrintRow);
            this.gridView.DragObjectDrop += new DevExpress.XtraGrid.Views.Base.DragObjectDropEventHandler(this.gridView_DragObjectDrop);
            this.gridView.CustomDrawRowIndicator += new DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventHandler(this.gridView_CustomDrawRowIndicator);
            this.gridView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridView_CustomDrawCell);
            this.gridView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.gridView_RowStyle);
            this.gridView.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.gridView_CustomRowCellEdit);
            this.gridView.ColumnWidthChanged += new DevExpress.XtraGrid.Views.Base.ColumnEventHandler(this.gridView_ColumnWidthChanged);
            this.gridView.CalcRowHeight += new DevExpress.XtraGrid.Views.Grid.RowHeightEventHandler(this.gridView_CalcRowHeight);
            this.gridView.GroupRowExpanded += new DevExpress.XtraGrid.Views.Base.RowEventHandler(this.gridView_GroupRowExpandStateChanged);
            this.gridView.GroupRowCollapsed += new DevExpress.XtraGrid.Views.Base.RowEventHandler(this.gridView_GroupRowExpandStateChanged);
            this.gridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.gridView_SelectionChanged);
            this.gridView.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.gridView_ShowingEditor);
            this.gridView.HiddenEditor += new System.EventHandler(this.gridView_HiddenEditor);
            this.gridView.ShownEditor += new System.EventHandler(this.gridView_ShownEditor);
            this.gridView.StartSorting += new System.EventHandler(this.gridView_StartSorting);
            this.gridView.EndSorting += new System.EventHandler(this.gridView_EndSorting);
            this.gridView.ColumnPositionChanged += new System.EventHandler(this.gridView_ColumnPositionChanged);
            this.gridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView_FocusedRowChanged);
            this.gridView.CustomUnboundColumnData += new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(this.gridView_CustomUnboundColumnData);
            this.gridView.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.gridView_CustomColumnDisplayText);
            this.gridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gridView_KeyDown);
            this.gridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridView_MouseDown);
            this.gridView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridView_MouseUp);
            this.gridView.DoubleClick += new System.EventHandler(this.gridView_DoubleClick);
            this.gridView.ColumnFilterChanged += new System.EventHandler(this.gridView_ColumnFilterChanged);
            // 
            // colCount
            // 
            this.colCount.AppearanceCell.Options.UseTextOptions = true;
            this.colCount.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.colCount, "colCount");
            this.colCount.ColumnEdit = this.textEdit;
            this.colCount.FieldName = "Count";
            this.colCount.Name = "colCount";
            this.colCount.OptionsColumn.AllowEdit = false;
            // 
            // textEdit
            // 
            this.textEdit.Appearance.Options.UseTextOptions = true;
            this.textEdit.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.textEdit.Name = "textEdit";
            // 
            // colFolder
            // 
            resources.ApplyResources(this.colFolder, "colFolder");
            this.colFolder.ColumnEdit = this.textEdit;
            this.colFolder.FieldName = "Folder";
            this.colFolder.Name = "colFolder";
            this.colFolder.OptionsColumn.AllowEdit = false;
            // 
            // colEvent
            // 
            resources.ApplyResources(this.colEvent, "colEvent");
            this.colEvent.ColumnEdit = this.textEdit;
            this.colEvent.FieldName = "Name";
            this.colEvent.Name = "colEvent";
            this.colEvent.OptionsColumn.AllowEdit = false;
            // 
            // colStamp
            // 
            resources.ApplyResources(this.colStamp, "colStamp");
            this.colStamp.ColumnEdit = this.timestampEdit;
            this.colStamp.FieldName = "Stamp";
            this.colStamp.Name = "colStamp";
            this.colStamp.OptionsColumn.AllowEdit = false;
            this.colStamp.SortMode = DevExpress.XtraGrid.ColumnSortMode.Value;
            // 
            // timestampEdit
            // 
            this.timestampEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("timestampEdit.Buttons"))))});
            this.timestampEdit.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.True;
            this.timestampEdit.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("timestampEdit.CalendarTimeProperties.Buttons"))))});
            this.timestampEdit.CalendarTimeProperties.MaskSettings.Set("mask", "");
            this.timestampEdit.CalendarView = DevExpress.XtraEditors.Repository.CalendarView.Classic;
            this.timestampEdit.HighlightHolidays = false;
            this.timestampEdit.HighlightTodayCell = DevExpress.Utils.DefaultBoolean.True;
            this.timestampEdit.Name = "timestampEdit";
            this.timestampEdit.ShowMonthNavigationButtons = DevExpress.Utils.DefaultBoolean.True;
            this.timestampEdit.ShowOk = DevExpress.Utils.DefaultBoolean.True;
            this.timestampEdit.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.True;
            this.timestampEdit.BeforePopup += new System.EventHandler(this.timestampEdit_BeforePopup);
            this.timestampEdit.EditValueChanged += new System.EventHandler(this.timestampEdit_EditValueChanged);
            this.timestampEdit.CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(this.timestampEdit_CustomDisplayText);
            // 
            // colMessage
            // 
            resources.ApplyResources(this.colMessage, "colMessage");
            this.colMessage.ColumnEdit = this.textEdit;
            this.colMessage.FieldName = "Message";
            this.colMessage.Name = "colMessage";
            this.colMessage.OptionsColumn.AllowEdit = false;
            // 
            // colPriority
            // 
            resources.ApplyResources(this.colPriority, "colPriority");
            this.colPriority.ColumnEdit = this.textEdit;
            this.colPriority.FieldName = "Priority";
            this.colPriority.Name = "colPriority";
            this.colPriority.OptionsColumn.AllowEdit = false;
            // 
            // colTrigger
            // 
            resources.ApplyResources(this.colTrigger, "colTrigger");
            this.colTrigger.ColumnEdit = this.triggerEdit;
            this.colTrigger.FieldName = "Trigger";
            this.colTrigger.Name = "colTrigger";
            this.colTrigger.OptionsColumn.AllowEdit = false;
            // 
            // triggerEdit
            // 
            this.triggerEdit.AutoComplete = false;
            this.triggerEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("triggerEdit.Buttons"))))});
            resources.ApplyResources(this.triggerEdit, "triggerEdit");
            this.triggerEdit.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem(resources.GetString("triggerEdit.Items"), resources.GetObject("triggerEdit.Items1"), ((int)(resources.GetObject("triggerEdit.Items2")))),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem(resources.GetString("triggerEdit.Items3"), resources.GetObject("triggerEdit.Items4"), ((int)(resources.GetObject("triggerEdit.Items5"))))});
            this.triggerEdit.LargeImages = this.imagesTrigger;
            this.triggerEdit.Name = "triggerEdit";
            this.triggerEdit.SmallImages = this.imagesTrigger;
            this.triggerEdit.SelectedIndexChanged += new System.EventHandler(this.triggerEdit_SelectedIndexChanged);
            // 
            // imagesTrigger
            // 
            this.imagesTrigger.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imagesTrigger, "imagesTrigger");
            this.imagesTrigger.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // colAck
            // 
            resources.ApplyResources(this.colAck, "colAck");
            this.colAck.ColumnEdit = this.checkEdit;
            this.colAck.FieldName = "AckState";
            this.colAck.Name = "colAck";
            this.colAck.OptionsColumn.AllowEdit = false;
            this.colAck.OptionsColumn.AllowFocus = false;
            // 
            // checkEdit
            // 
            this.checkEdit.AllowGrayed = true;
            this.checkEdit.ExportMode = DevExpress.XtraEditors.Repository.ExportMode.DisplayText;
            this.checkEdit.Name = "checkEdit";
            this.checkEdit.ValueChecked = EventAck.Acknowledged;
            this.checkEdit.ValueGrayed = EventAck.NoEvent;
            this.checkEdit.ValueUnchecked = EventAck.None;
            this.checkEdit.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.checkEdit_EditValueChanging);
            // 
            // colAckComment
            // 
            resources.ApplyResources(this.colAckComment, "colAckComment");
            this.colAckComment.ColumnEdit = this.ackCommentEdit;
            this.colAckComment.FieldName = "AckComment";
            this.colAckComment.Name = "colAckComment";
            // 
            // ackCommentEdit
            // 
            this.ackCommentEdit.AutoComplete = false;
            resources.ApplyResources(this.ackCommentEdit, "ackCommentEdit");
            this.ackCommentEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("ackCommentEdit.Buttons"))))});
            this.ackCommentEdit.Name = "ackCommentEdit";
            this.ackCommentEdit.PopupSizeable = true;
            this.ackCommentEdit.SelectedValueChanged += new System.EventHandler(this.ackCommentEdit_SelectedValueChanged);
            this.ackCommentEdit.Enter += new System.EventHandler(this.ackCommentEdit_Enter);
            this.ackCommentEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ackCommentEdit_KeyDown);
            this.ackCommentEdit.Leave += new System.EventHandler(this.ackCommentEdit_Leave);
            // 
            // colAckStamp
            // 
            resources.ApplyResources(this.colAckStamp, "colAckStamp");
            this.colAckStamp.ColumnEdit = this.timestampEdit;
            this.colAckStamp.FieldName = "AckStamp";
            this.colAckStamp.Name = "colAckStamp";
            this.colAckStamp.OptionsColumn.AllowEdit = false;
            this.colAckStamp.SortMode = DevExpress.XtraGrid.ColumnSortMode.Value;
            // 
            // colUserOs
            // 
            resources.ApplyResources(this.colUserOs, "colUserOs");
            this.colUserOs.ColumnEdit = this.textEdit;
            this.colUserOs.FieldName = "UserOs";
            this.colUserOs.Name = "colUserOs";
            this.colUserOs.OptionsColumn.AllowEdit = false;
            // 
            // colUserHd
            // 
            resources.ApplyResources(this.colUserHd, "colUserHd");
            this.colUserHd.ColumnEdit = this.textEdit;
            this.colUserHd.FieldName = "UserHd";
            this.colUserHd.Name = "colUserHd";
            this.colUserHd.OptionsColumn.AllowEdit = false;
            // 
            // colUserClient
            // 
            resources.ApplyResources(this.colUserClient, "colUserClient");
            this.colUserClient.ColumnEdit = this.textEdit;
            this.colUserClient.FieldName = "UserClient";
            this.colUserClient.Name = "colUserClient";
            this.colUserClient.OptionsColumn.AllowEdit = false;
            // 
            // colComment1
            // 
            resources.ApplyResources(this.colComment1, "colComment1");
            this.colComment1.ColumnEdit = this.textEdit;
            this.colComment1.FieldName = "Comment1";
            this.colComment1.Name = "colComment1";
            this.colComment1.OptionsColumn.AllowEdit = false;
            // 
            // colComment2
            // 
            resources.ApplyResources(this.colComment2, "colComment2");
            this.colComment2.ColumnEdit = this.textEdit;
            this.colComment2.FieldName = "Comment2";
            this.colComment2.Name = "colComment2";
            this.colComment2.OptionsColumn.AllowEdit = false;
            // 
            // colAnnotation
            // 
            resources.ApplyResources(this.colAnnotation, "colAnnotation");
            this.colAnnotation.FieldName = "Comment";
            this.colAnnotation.Name = "colAnnotation";
            this.colAnnotation.OptionsColumn.AllowEdit = false;
            this.colAnnotation.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // colAttachment
            // 
            resources.ApplyResources(this.colAttachment, "colAttachment");
            this.colAttachment.FieldName = "FileName";
            this.colAttachment.Name = "colAttachment";
            this.colAttachment.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // colGroup
            // 
            resources.ApplyResources(this.colGroup, "colGroup");
            this.colGroup.FieldName = "colGroup";
            this.colGroup.Name = "colGroup";
            this.colGroup.OptionsColumn.AllowEdit = false;
            this.colGroup.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // colUri
            // 
            resources.ApplyResources(this.colUri, "colUri");
            this.colUri.ColumnEdit = this.repositoryItemHyperLinkEdit1;
            this.colUri.FieldName = "Uri";
            this.colUri.Name = "colUri";
            // 
            // repositoryItemHyperLinkEdit1
            // 
            this.repositoryItemHyperLinkEdit1.AccessibleRole = System.Windows.Forms.AccessibleRole.Link;
            this.repositoryItemHyperLinkEdit1.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
            resources.ApplyResources(this.repositoryItemHyperLinkEdit1, "repositoryItemHyperLinkEdit1");
            this.repositoryItemHyperLinkEdit1.Name = "repositoryItemHyperLinkEdit1";
            this.repositoryItemHyperLinkEdit1.SingleClick = true;
            this.repositoryItemHyperLinkEdit1.StartKey = new DevExpress.Utils.KeyShortcut((System.Windows.Forms.Keys.A | System.Windows.Forms.Keys.Control));
            // 
            // colStore
            // 
            this.colStore.AppearanceCell.Options.UseTextOptions = true;
            resources.ApplyResources(this.colStore, "colStore");
            this.colStore.FieldName = "Store";
            this.colStore.Name = "colStore";
            this.colStore.OptionsColumn.AllowEdit = false;
            // 
            // colPath
            // 
            resources.ApplyResources(this.colPath, "colPath");
            this.colPath.ColumnEdit = this.textEdit;
            this.colPath.FieldName = "Path";
            this.colPath.Name = "colPath";
            this.colPath.OptionsColumn.AllowEdit = false;
            // 
            // noteFileEdit
            // 
            resources.ApplyResources(this.noteFileEdit, "noteFileEdit");
            this.noteFileEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("noteFileEdit.Buttons"))), resources.GetString("noteFileEdit.Buttons1"), ((int)(resources.GetObject("noteFileEdit.Buttons2"))), ((bool)(resources.GetObject("noteFileEdit.Buttons3"))), ((bool)(resources.GetObject("noteFileEdit.Buttons4"))), ((bool)(resources.GetObject("noteFileEdit.Buttons5"))), editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, resources.GetString("noteFileEdit.Buttons6"), resources.GetObject("noteFileEdit.Buttons7"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("noteFileEdit.Buttons8"))), ((DevExpress.Utils.ToolTipAnchor)(resources.GetObject("noteFileEdit.Buttons9"))))});
            this.noteFileEdit.Name = "noteFileEdit";
            this.noteFileEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.noteFileEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.noteFileEdit_ButtonClick);
            // 
            // toolTipController
            // 
            this.toolTipController.InitialDelay = 1;
            this.toolTipController.ReshowDelay = 1;
            this.toolTipController.ToolTipType = DevExpress.Utils.ToolTipType.SuperTip;
            this.toolTipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.OnToolTipControllerGetActiveObjectInfo);
            // 
            // EventTableSplitter
            // 
            resources.ApplyResources(this.EventTableSplitter, "EventTableSplitter");
            this.EventTableSplitter.Name = "EventTableSplitter";
            // 
            // EventTableSplitter.Panel1
            // 
            this.EventTableSplitter.Panel1.Controls.Add(this.signalTreePanel);
            // 
            // EventTableSplitter.Panel2
            // 
            this.EventTableSplitter.Panel2.Controls.Add(this.gridControl);
            this.EventTableSplitter.SplitterMoving += new System.Windows.Forms.SplitterCancelEventHandler(this.EventTableSplitter_SplitterMoving);
            this.EventTableSplitter.SizeChanged += new System.EventHandler(this.EventTableSplitter_SizeChanged);
            // 
            // signalTreePanel
            // 
            this.signalTreePanel.AllowDrop = true;
            resources.ApplyResources(this.signalTreePanel, "signalTreePanel");
            this.signalTreePanel.Name = "signalTreePanel";
            this.signalTreePanel.DragDrop += new System.Windows.Forms.DragEventHandler(this.GridDragDrop);
            this.signalTreePanel.DragOver += new System.Windows.Forms.DragEventHandler(this.GridDragOver);
            // 
            // EventTable
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.EventTableSplitter);
            this.Controls.Add(this.statusbar);
            this.Controls.Add(this.toolbar);
            this.Name = "EventTable";
            this.statusbar.ResumeLayout(false);
            this.statusbar.PerformLayout();
            this.toolbar.ResumeLayout(false);
            this.toolbar.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timestampEdit.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timestampEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.triggerEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ackCommentEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemHyperLinkEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.noteFileEdit)).EndInit();
            this.EventTableSplitter.Panel1.ResumeLayout(false);
            this.EventTableSplitter.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.EventTableSplitter)).EndInit();
            this.EventTableSplitter.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        #endregion
    }
}
