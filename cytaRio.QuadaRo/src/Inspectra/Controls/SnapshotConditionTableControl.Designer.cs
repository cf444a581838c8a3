namespace cytaRio.QuadaRo.Inspectra.Controls
{
    partial class SnapshotConditionTableControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SnapshotConditionTableControl));
            gridConditions = new DevExpress.XtraGrid.GridControl();
            viewConditions = new DevExpress.XtraGrid.Views.Grid.GridView();
            colName = new DevExpress.XtraGrid.Columns.GridColumn();
            colMin = new DevExpress.XtraGrid.Columns.GridColumn();
            colMax = new DevExpress.XtraGrid.Columns.GridColumn();
            colStd = new DevExpress.XtraGrid.Columns.GridColumn();
            colActive = new DevExpress.XtraGrid.Columns.GridColumn();
            repItemCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            ((System.ComponentModel.ISupportInitialize)gridConditions).BeginInit();
            ((System.ComponentModel.ISupportInitialize)viewConditions).BeginInit();
            ((System.ComponentModel.ISupportInitialize)repItemCheckEdit).BeginInit();
            SuspendLayout();
            // 
            // gridConditions
            // 
            resources.ApplyResources(gridConditions, "gridConditions");
            var levels = this.gridConditions.LevelTree.Nodes;
            var firstLevel = new DevExpress.XtraGrid.GridLevelNode();
            firstLevel.RelationName = "Level1";
            levels.AddRange(new DevExpress.XtraGrid.GridLevelNode[] { firstLevel});
            
            gridConditions.MainView = viewConditions;
            gridConditions.Name = "gridConditions";
            gridConditions.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] { repItemCheckEdit });
            gridConditions.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { viewConditions });
            gridConditions.ProcessGridKey += gridConditions_ProcessGridKey;
            // 
            // viewConditions
            // 
            viewConditions.Appearance.Row.BackColor = System.Drawing.Color.Gainsboro;
            viewConditions.Appearance.Row.Options.UseBackColor = true;
            viewConditions.Appearance.Row.Options.UseTextOptions = true;
            viewConditions.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            viewConditions.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { colName, colMin, colMax, colStd, colActive });
            viewConditions.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            viewConditions.GridControl = gridConditions;
            viewConditions.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Never;
            viewConditions.IndicatorWidth = 35;
            viewConditions.Name = "viewConditions";
            viewConditions.OptionsBehavior.AutoPopulateColumns = false;
            viewConditions.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseUp;
            viewConditions.OptionsCustomization.AllowColumnMoving = false;
            viewConditions.OptionsCustomization.AllowFilter = false;
            viewConditions.OptionsCustomization.AllowGroup = false;
            viewConditions.OptionsCustomization.AllowSort = false;
            viewConditions.OptionsDetail.AllowZoomDetail = false;
            viewConditions.OptionsDetail.EnableMasterViewMode = false;
            viewConditions.OptionsDetail.ShowDetailTabs = false;
            viewConditions.OptionsDetail.SmartDetailExpand = false;
            viewConditions.OptionsFilter.AllowColumnMRUFilterList = false;
            viewConditions.OptionsFilter.AllowFilterEditor = false;
            viewConditions.OptionsFilter.AllowMRUFilterList = false;
            viewConditions.OptionsHint.ShowCellHints = false;
            viewConditions.OptionsHint.ShowColumnHeaderHints = false;
            viewConditions.OptionsMenu.EnableColumnMenu = false;
            viewConditions.OptionsMenu.EnableFooterMenu = false;
            viewConditions.OptionsMenu.EnableGroupPanelMenu = false;
            viewConditions.OptionsSelection.EnableAppearanceFocusedCell = false;
            viewConditions.OptionsSelection.EnableAppearanceFocusedRow = false;
            viewConditions.OptionsSelection.EnableAppearanceHideSelection = false;
            viewConditions.OptionsSelection.UseIndicatorForSelection = false;
            viewConditions.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            viewConditions.OptionsView.ShowGroupPanel = false;
            viewConditions.OptionsView.ShowIndicator = false;
            viewConditions.CustomDrawRowIndicator += gridViewConditions_CustomDrawRowIndicator;
            viewConditions.PopupMenuShowing += gridViewConditions_PopupMenuShowing;
            viewConditions.SelectionChanged += gridViewConditions_SelectionChanged;
            viewConditions.FocusedRowChanged += gridViewConditions_FocusedRowChanged;
            viewConditions.CellValueChanged += gridViewConditions_CellValueChanged;
            viewConditions.MouseDown += gridViewConditions_MouseDown;
            // 
            // colName
            // 
            colName.AppearanceCell.Options.UseTextOptions = true;
            colName.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(colName, "colName");
            colName.FieldName = "Name";
            colName.Name = "colName";
            // 
            // colMin
            // 
            resources.ApplyResources(colMin, "colMin");
            colMin.FieldName = "MinVariable";
            colMin.Name = "colMin";
            // 
            // colMax
            // 
            resources.ApplyResources(colMax, "colMax");
            colMax.FieldName = "MaxVariable";
            colMax.Name = "colMax";
            // 
            // colStd
            // 
            resources.ApplyResources(colStd, "colStd");
            colStd.FieldName = "StdVariable";
            colStd.Name = "colStd";
            // 
            // colActive
            // 
            resources.ApplyResources(colActive, "colActive");
            colActive.ColumnEdit = repItemCheckEdit;
            colActive.FieldName = "Active";
            colActive.Name = "colActive";
            // 
            // repItemCheckEdit
            // 
            resources.ApplyResources(repItemCheckEdit, "repItemCheckEdit");
            repItemCheckEdit.Name = "repItemCheckEdit";
            repItemCheckEdit.NullStyle = DevExpress.XtraEditors.Controls.StyleIndeterminate.Unchecked;
            // 
            // SnapshotConditionTableControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(gridConditions);
            Name = "SnapshotConditionTableControl";
            ((System.ComponentModel.ISupportInitialize)gridConditions).EndInit();
            ((System.ComponentModel.ISupportInitialize)viewConditions).EndInit();
            ((System.ComponentModel.ISupportInitialize)repItemCheckEdit).EndInit();
            ResumeLayout(false);
        }

        #endregion

        protected DevExpress.XtraGrid.GridControl gridConditions;
        protected DevExpress.XtraGrid.Views.Grid.GridView viewConditions;
        private DevExpress.XtraGrid.Columns.GridColumn colName;
        private DevExpress.XtraGrid.Columns.GridColumn colMin;
        private DevExpress.XtraGrid.Columns.GridColumn colMax;
        private DevExpress.XtraGrid.Columns.GridColumn colStd;
        private DevExpress.XtraGrid.Columns.GridColumn colActive;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repItemCheckEdit;
    }
}
