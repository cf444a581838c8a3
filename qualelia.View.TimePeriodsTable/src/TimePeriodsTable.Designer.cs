using System.Drawing;
using System.Windows.Forms;
using qualelia.View.TimePeriodsTable.Properties;

namespace qualelia.View.TimePeriodsTable
{
    partial class TimePeriodsTable
    {
        /// <summary>
        /// The designer half of the view: toolbar (play, pause, offline, query, refresh, signal
        /// tree, table, auto select, copy, export), the signal tree panel beside the grid and the
        /// status line (status, progress, abort, row count, more).
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolbar = new ToolStrip();
            this.tsbPlay = new ToolStripButton();
            this.tsbPause = new ToolStripButton();
            this.tsbOffline = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.comboTemp = new ToolStripComboBox();
            this.btnQuery = new ToolStripButton();
            this.btnRefresh = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.tsbShowSignalTree = new ToolStripButton();
            this.btnShowTable = new ToolStripButton();
            this.btnAutoSelectNewRow = new ToolStripButton();
            this.btnCopy = new ToolStripButton();
            this.btnExport = new ToolStripButton();
            this.TimePeriodsTableSplitter = new SplitContainer();
            this.signalTreePanel = new Panel();
            this.gridControl = new qualelia.View.HdQueries.GridControlWithDateTimeFilter();
            this.gridView = new qualelia.View.HdQueries.GridViewWithDateTimeFilter();
            this.textEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.checkEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.timestampEdit = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            this.toolTipController = new DevExpress.Utils.ToolTipController(this.components);
            this.statusStrip = new StatusStrip();
            this.lblStatus = new ToolStripStatusLabel();
            this.pbStatus = new ToolStripProgressBar();
            this.linkAbort = new ToolStripStatusLabel();
            this.lblStatusSep = new ToolStripStatusLabel();
            this.lblStatusCount = new ToolStripStatusLabel();
            this.linkMore = new ToolStripStatusLabel();
            this.toolbar.SuspendLayout();
            this.TimePeriodsTableSplitter.Panel1.SuspendLayout();
            this.TimePeriodsTableSplitter.Panel2.SuspendLayout();
            this.TimePeriodsTableSplitter.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            //
            // toolbar
            //
            this.toolbar.GripStyle = ToolStripGripStyle.Hidden;
            this.toolbar.Items.AddRange(new ToolStripItem[] {
                this.tsbPlay, this.tsbPause, this.tsbOffline, this.toolStripSeparator1, this.comboTemp, this.btnQuery,
                this.btnRefresh, this.toolStripSeparator2, this.tsbShowSignalTree, this.btnShowTable,
                this.btnAutoSelectNewRow, this.btnCopy, this.btnExport });
            this.toolbar.Name = "toolbar";
            this.toolbar.Resize += new System.EventHandler(this.toolbar_Resize);
            SetButton(this.tsbPlay, "tsbPlay", "Live", this.tsbPlay_Click);
            SetButton(this.tsbPause, "tsbPause", "Pause", this.tsbPause_Click);
            SetButton(this.tsbOffline, "tsbOffline", "Offline", this.tsbOffline_Click);
            this.comboTemp.Name = "comboTemp";
            this.comboTemp.ToolTipText = "Query";
            SetButton(this.btnQuery, "btnQuery", "Run Query", this.btnQuery_Click);
            SetButton(this.btnRefresh, "btnRefresh", "Refresh", this.btnRefresh_Click);
            SetButton(this.tsbShowSignalTree, "tsbShowSignalTree", Resources.ShowHdSignalTree, this.tsbShowSignalTree_Click);
            SetButton(this.btnShowTable, "btnShowTable", Resources.HideTable, this.btnShowTable_Click);
            SetButton(this.btnAutoSelectNewRow, "btnAutoSelectNewRow", "Select New Rows", this.btnAutoSelectNewRow_Click);
            SetButton(this.btnCopy, "btnCopy", Resources.CopySelectedRows, this.btnCopy_Click);
            SetButton(this.btnExport, "btnExport", Resources.ExportSelectedRows, this.btnExport_Click);
            //
            // TimePeriodsTableSplitter
            //
            this.TimePeriodsTableSplitter.Dock = DockStyle.Fill;
            this.TimePeriodsTableSplitter.Name = "TimePeriodsTableSplitter";
            this.TimePeriodsTableSplitter.Panel1.Controls.Add(this.signalTreePanel);
            this.TimePeriodsTableSplitter.Panel1Collapsed = true;
            this.TimePeriodsTableSplitter.Panel2.Controls.Add(this.gridControl);
            this.TimePeriodsTableSplitter.SplitterDistance = 200;
            this.TimePeriodsTableSplitter.SizeChanged += new System.EventHandler(this.TimePeriodsTableSplitter_SizeChanged);
            this.TimePeriodsTableSplitter.SplitterMoving += new SplitterCancelEventHandler(this.TimePeriodsTableSplitter_SplitterMoving);
            this.signalTreePanel.Dock = DockStyle.Fill;
            this.signalTreePanel.Name = "signalTreePanel";
            //
            // gridControl
            //
            this.gridControl.AllowDrop = true;
            this.gridControl.Dock = DockStyle.Fill;
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { this.textEdit, this.checkEdit, this.timestampEdit });
            this.gridControl.ToolTipController = this.toolTipController;
            this.gridControl.ViewCollection.Add(this.gridView);
            this.gridControl.Resize += new System.EventHandler(this.gridControl_Resize);
            this.gridControl.DragOver += new DragEventHandler(this.GridDragOver);
            this.gridControl.DragDrop += new DragEventHandler(this.GridDragDrop);
            this.toolTipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController_GetActiveObjectInfo);
            this.timestampEdit.BeforePopup += new System.EventHandler(this.timestampEdit_BeforePopup);
            this.timestampEdit.EditValueChanged += new System.EventHandler(this.timestampEdit_EditValueChanged);
            //
            // gridView
            //
            this.gridView.GridControl = this.gridControl;
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.Editable = false;
            this.gridView.OptionsPrint.PrintSelectedRowsOnly = true;
            this.gridView.OptionsSelection.MultiSelect = true;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.OptionsView.ShowAutoFilterRow = true;
            this.gridView.MouseDown += new MouseEventHandler(this.gridView_MouseDown);
            this.gridView.MouseUp += new MouseEventHandler(this.gridView_MouseUp);
            this.gridView.DoubleClick += new System.EventHandler(this.gridView_DoubleClick);
            this.gridView.KeyDown += new KeyEventHandler(this.gridView_KeyDown);
            this.gridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView_FocusedRowChanged);
            this.gridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.gridView_SelectionChanged);
            this.gridView.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.gridView_RowStyle);
            this.gridView.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridView_CustomDrawCell);
            this.gridView.CalcRowHeight += new DevExpress.XtraGrid.Views.Grid.RowHeightEventHandler(this.gridView_CalcRowHeight);
            this.gridView.CustomUnboundColumnData += new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(this.gridView_CustomUnboundColumnData);
            this.gridView.GroupRowExpanded += new DevExpress.XtraGrid.Views.Base.RowEventHandler(this.gridView_GroupRowExpandStateChanged);
            this.gridView.GroupRowCollapsed += new DevExpress.XtraGrid.Views.Base.RowEventHandler(this.gridView_GroupRowExpandStateChanged);
            this.gridView.ShownEditor += new System.EventHandler(this.gridView_ShownEditor);
            this.gridView.ColumnWidthChanged += new DevExpress.XtraGrid.Views.Base.ColumnEventHandler(this.gridView_ColumnWidthChanged);
            this.gridView.ColumnPositionChanged += new System.EventHandler(this.gridView_ColumnPositionChanged);
            this.gridView.CustomDrawRowIndicator += new DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventHandler(this.gridView_CustomDrawRowIndicator);
            this.gridView.StartSorting += new System.EventHandler(this.gridView_StartSorting);
            this.gridView.EndSorting += new System.EventHandler(this.gridView_EndSorting);
            this.gridView.ColumnFilterChanged += new System.EventHandler(this.gridView_ColumnFilterChanged);
            this.gridView.ClipboardRowCopying += new DevExpress.XtraGrid.Views.Grid.ClipboardRowCopyingEventHandler(this.gridView_ClipboardRowCopying);
            this.gridView.BeforePrintRow += new DevExpress.XtraGrid.Views.Printing.CancelPrintRowEventHandler(this.gridView_BeforePrintRow);
            this.gridView.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.gridView_CustomColumnDisplayText);
            //
            // statusStrip
            //
            this.statusStrip.Items.AddRange(new ToolStripItem[] {
                this.lblStatus, this.pbStatus, this.linkAbort, this.lblStatusSep, this.lblStatusCount, this.linkMore });
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.SizingGrip = false;
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Spring = true;
            this.lblStatus.TextAlign = ContentAlignment.MiddleLeft;
            this.pbStatus.Name = "pbStatus";
            this.pbStatus.Style = ProgressBarStyle.Marquee;
            this.pbStatus.Visible = false;
            this.linkAbort.IsLink = true;
            this.linkAbort.Name = "linkAbort";
            this.linkAbort.Text = "Abort";
            this.linkAbort.Visible = false;
            this.linkAbort.Click += new System.EventHandler(this.linkAbort_Click);
            this.lblStatusSep.Name = "lblStatusSep";
            this.lblStatusSep.Text = "|";
            this.lblStatusCount.Name = "lblStatusCount";
            this.lblStatusCount.Text = "0";
            this.linkMore.IsLink = true;
            this.linkMore.Name = "linkMore";
            this.linkMore.Text = "More...";
            this.linkMore.Visible = false;
            this.linkMore.Click += new System.EventHandler(this.linkMore_Click);
            //
            // TimePeriodsTable
            //
            this.Controls.Add(this.TimePeriodsTableSplitter);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.toolbar);
            this.Name = "TimePeriodsTable";
            this.Size = new Size(640, 400);
            this.Load += new System.EventHandler(this.OnLoad);
            this.toolbar.ResumeLayout(false);
            this.toolbar.PerformLayout();
            this.TimePeriodsTableSplitter.Panel1.ResumeLayout(false);
            this.TimePeriodsTableSplitter.Panel2.ResumeLayout(false);
            this.TimePeriodsTableSplitter.ResumeLayout(false);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private static void SetButton(ToolStripButton button, string name, string toolTip, System.EventHandler click)
        {
            button.DisplayStyle = ToolStripItemDisplayStyle.Image;
            button.Name = name;
            button.Text = toolTip;
            button.ToolTipText = toolTip;
            button.Click += click;
        }
    }
}
