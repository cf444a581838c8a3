using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using qualelia.Controls;
using cytaRio.QuadaRo.Controls.Grid;

namespace cytaRio.QuadaRo.Inspectra.Controls
{
	partial class InspectraBandTableControl
	{
		protected GridControl gridBands;
		protected GridView viewBands;
		private RepositoryItemTextEdit repositoryItemTextEdit1;
		private RepositoryItemCheckEdit repositoryItemCheckEdit;
		private GridColumn colName;
		private GridColumn colCenterFreq;
		private GridColumn colDeltaFreq;
		private GridColumn colUseBand;
		private RepositoryItemTextEdit testing;
		private GridColumn colEvents;

		#region Component Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InspectraBandTableControl));
			DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
			this.gridBands = new cytaRio.QuadaRo.Common.Controls.Grid.GridControl2();
			this.viewBands = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.colCenterFreq = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colDeltaFreq = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colEvents = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colUseBand = new DevExpress.XtraGrid.Columns.GridColumn();
			this.repositoryItemCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.testing = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			((System.ComponentModel.ISupportInitialize)(this.gridBands)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.viewBands)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.testing)).BeginInit();
			this.SuspendLayout();
			// 
			// gridBands
			// 
			resources.ApplyResources(this.gridBands, "gridBands");
			gridLevelNode1.RelationName = "Level1";
			this.gridBands.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1});
			this.gridBands.MainView = this.viewBands;
			this.gridBands.Name = "gridBands";
			this.gridBands.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1,
            this.repositoryItemCheckEdit,
            this.testing});
			this.gridBands.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewBands});
			// 
			// viewBands
			// 
			this.viewBands.Appearance.Row.BackColor = System.Drawing.Color.Gainsboro;
			this.viewBands.Appearance.Row.Options.UseBackColor = true;
			this.viewBands.Appearance.Row.Options.UseTextOptions = true;
			this.viewBands.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.viewBands.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colName,
            this.colCenterFreq,
            this.colDeltaFreq,
            this.colEvents,
            this.colUseBand});
			this.viewBands.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
			this.viewBands.GridControl = this.gridBands;
			this.viewBands.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Never;
			this.viewBands.IndicatorWidth = 35;
			this.viewBands.Name = "viewBands";
			this.viewBands.OptionsBehavior.AutoPopulateColumns = false;
			this.viewBands.OptionsBehavior.AutoSelectAllInEditor = false;
			this.viewBands.OptionsBehavior.AutoUpdateTotalSummary = false;
			this.viewBands.OptionsBehavior.KeepGroupExpandedOnSorting = false;
			this.viewBands.OptionsCustomization.AllowColumnMoving = false;
			this.viewBands.OptionsCustomization.AllowFilter = false;
			this.viewBands.OptionsCustomization.AllowGroup = false;
			this.viewBands.OptionsCustomization.AllowSort = false;
			this.viewBands.OptionsDetail.AllowZoomDetail = false;
			this.viewBands.OptionsDetail.EnableMasterViewMode = false;
			this.viewBands.OptionsMenu.EnableColumnMenu = false;
			this.viewBands.OptionsMenu.EnableFooterMenu = false;
			this.viewBands.OptionsMenu.EnableGroupPanelMenu = false;
			this.viewBands.OptionsNavigation.EnterMoveNextColumn = true;
			this.viewBands.OptionsPrint.AutoWidth = false;
			this.viewBands.OptionsPrint.ExpandAllGroups = false;
			this.viewBands.OptionsPrint.PrintFooter = false;
			this.viewBands.OptionsPrint.PrintGroupFooter = false;
			this.viewBands.OptionsPrint.PrintHeader = false;
			this.viewBands.OptionsPrint.PrintHorzLines = false;
			this.viewBands.OptionsPrint.PrintVertLines = false;
			this.viewBands.OptionsSelection.EnableAppearanceFocusedRow = false;
			this.viewBands.OptionsSelection.EnableAppearanceHideSelection = false;
			this.viewBands.OptionsSelection.MultiSelect = true;
			this.viewBands.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
			this.viewBands.OptionsView.ShowDetailButtons = false;
			this.viewBands.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			this.viewBands.OptionsView.ShowGroupPanel = false;
			this.viewBands.ScrollStyle = DevExpress.XtraGrid.Views.Grid.ScrollStyleFlags.LiveVertScroll;
			this.viewBands.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.viewBands_RowStyle);
			this.viewBands.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.viewBands_CellValueChanged);
			this.viewBands.MouseDown += new System.Windows.Forms.MouseEventHandler(this.viewBands_MouseDown);
			this.viewBands.MouseUp += new System.Windows.Forms.MouseEventHandler(this.viewBands_MouseUp);
			// 
			// colName
			// 
			this.colName.AppearanceCell.Options.UseTextOptions = true;
			this.colName.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			resources.ApplyResources(this.colName, "colName");
			this.colName.ColumnEdit = this.repositoryItemTextEdit1;
			this.colName.FieldName = "BandName";
			this.colName.Name = "colName";
			this.colName.UnboundType = DevExpress.Data.UnboundColumnType.String;
			// 
			// repositoryItemTextEdit1
			// 
			this.repositoryItemTextEdit1.Appearance.Options.UseTextOptions = true;
			this.repositoryItemTextEdit1.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
			this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
			// 
			// colCenterFreq
			// 
			this.colCenterFreq.AppearanceCell.Options.UseTextOptions = true;
			this.colCenterFreq.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			resources.ApplyResources(this.colCenterFreq, "colCenterFreq");
			this.colCenterFreq.FieldName = "CenterExpressionInfo";
			this.colCenterFreq.Name = "colCenterFreq";
			// 
			// colDeltaFreq
			// 
			this.colDeltaFreq.AppearanceCell.Options.UseTextOptions = true;
			this.colDeltaFreq.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			resources.ApplyResources(this.colDeltaFreq, "colDeltaFreq");
			this.colDeltaFreq.FieldName = "DeltaExpressionInfo";
			this.colDeltaFreq.Name = "colDeltaFreq";
			// 
			// colEvents
			// 
			resources.ApplyResources(this.colEvents, "colEvents");
			this.colEvents.Name = "colEvents";
			this.colEvents.OptionsColumn.ReadOnly = true;
			// 
			// colUseBand
			// 
			resources.ApplyResources(this.colUseBand, "colUseBand");
			this.colUseBand.ColumnEdit = this.repositoryItemCheckEdit;
			this.colUseBand.FieldName = "IsUsed";
			this.colUseBand.Name = "colUseBand";
			// 
			// repositoryItemCheckEdit
			// 
			resources.ApplyResources(this.repositoryItemCheckEdit, "repositoryItemCheckEdit");
			this.repositoryItemCheckEdit.Name = "repositoryItemCheckEdit";
			// 
			// testing
			// 
			resources.ApplyResources(this.testing, "testing");
			this.testing.Mask.EditMask = resources.GetString("testing.Mask.EditMask");
			this.testing.Mask.MaskType = ((DevExpress.XtraEditors.Mask.MaskType)(resources.GetObject("testing.Mask.MaskType")));
			this.testing.Name = "testing";
			// 
			// InspectraBandTableControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gridBands);
			this.Name = "InspectraBandTableControl";
			((System.ComponentModel.ISupportInitialize)(this.gridBands)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.viewBands)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.testing)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
