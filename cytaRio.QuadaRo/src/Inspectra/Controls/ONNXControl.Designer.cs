namespace cytaRio.QuadaRo.Inspectra.Controls
{
    partial class ONNXControl
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ONNXControl));
            DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
            DevExpress.XtraGrid.GridLevelNode gridLevelNode2 = new DevExpress.XtraGrid.GridLevelNode();
            this.gbFile = new System.Windows.Forms.GroupBox();
            this.lbIcon2 = new System.Windows.Forms.Label();
            this.lbIcon1 = new System.Windows.Forms.Label();
            this.lbWarning1 = new System.Windows.Forms.Label();
            this.lbWarning2 = new System.Windows.Forms.Label();
            this.gridControlInputs = new DevExpress.XtraGrid.GridControl();
            this.gridViewInputs = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridControlOutputs = new DevExpress.XtraGrid.GridControl();
            this.gridViewOutputs = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colOutputIndex = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colNrSignals = new DevExpress.XtraGrid.Columns.GridColumn();
            this.lbHash = new System.Windows.Forms.Label();
            this.lbOriginalFilename = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnReset = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.btnImport = new System.Windows.Forms.Button();
            this.gbFile.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlInputs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewInputs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlOutputs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewOutputs)).BeginInit();
            this.SuspendLayout();
            // 
            // gbFile
            // 
            resources.ApplyResources(this.gbFile, "gbFile");
            this.gbFile.Controls.Add(this.lbIcon2);
            this.gbFile.Controls.Add(this.lbIcon1);
            this.gbFile.Controls.Add(this.lbWarning1);
            this.gbFile.Controls.Add(this.lbWarning2);
            this.gbFile.Controls.Add(this.gridControlInputs);
            this.gbFile.Controls.Add(this.gridControlOutputs);
            this.gbFile.Controls.Add(this.lbHash);
            this.gbFile.Controls.Add(this.lbOriginalFilename);
            this.gbFile.Controls.Add(this.label2);
            this.gbFile.Controls.Add(this.label1);
            this.gbFile.Controls.Add(this.btnReset);
            this.gbFile.Controls.Add(this.btnExport);
            this.gbFile.Controls.Add(this.btnImport);
            this.gbFile.Name = "gbFile";
            this.gbFile.TabStop = false;
            // 
            // lbIcon2
            // 
            resources.ApplyResources(this.lbIcon2, "lbIcon2");
            this.lbIcon2.Name = "lbIcon2";
            // 
            // lbIcon1
            // 
            resources.ApplyResources(this.lbIcon1, "lbIcon1");
            this.lbIcon1.Name = "lbIcon1";
            // 
            // lbWarning1
            // 
            resources.ApplyResources(this.lbWarning1, "lbWarning1");
            this.lbWarning1.Name = "lbWarning1";
            // 
            // lbWarning2
            // 
            resources.ApplyResources(this.lbWarning2, "lbWarning2");
            this.lbWarning2.Name = "lbWarning2";
            // 
            // gridControlInputs
            // 
            resources.ApplyResources(this.gridControlInputs, "gridControlInputs");
            gridLevelNode1.RelationName = "Level1";
            this.gridControlInputs.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1});
            this.gridControlInputs.MainView = this.gridViewInputs;
            this.gridControlInputs.Name = "gridControlInputs";
            this.gridControlInputs.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewInputs});
            // 
            // gridViewInputs
            // 
            this.gridViewInputs.Appearance.Row.BackColor = System.Drawing.Color.Gainsboro;
            this.gridViewInputs.Appearance.Row.Options.UseBackColor = true;
            this.gridViewInputs.Appearance.Row.Options.UseTextOptions = true;
            this.gridViewInputs.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridViewInputs.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1,
            this.gridColumn3});
            this.gridViewInputs.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridViewInputs.GridControl = this.gridControlInputs;
            this.gridViewInputs.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Never;
            this.gridViewInputs.IndicatorWidth = 24;
            this.gridViewInputs.Name = "gridViewInputs";
            this.gridViewInputs.OptionsBehavior.AutoPopulateColumns = false;
            this.gridViewInputs.OptionsBehavior.AutoSelectAllInEditor = false;
            this.gridViewInputs.OptionsBehavior.AutoUpdateTotalSummary = false;
            this.gridViewInputs.OptionsBehavior.Editable = false;
            this.gridViewInputs.OptionsBehavior.KeepGroupExpandedOnSorting = false;
            this.gridViewInputs.OptionsCustomization.AllowColumnMoving = false;
            this.gridViewInputs.OptionsCustomization.AllowFilter = false;
            this.gridViewInputs.OptionsCustomization.AllowGroup = false;
            this.gridViewInputs.OptionsCustomization.AllowSort = false;
            this.gridViewInputs.OptionsDetail.AllowZoomDetail = false;
            this.gridViewInputs.OptionsDetail.EnableMasterViewMode = false;
            this.gridViewInputs.OptionsMenu.EnableColumnMenu = false;
            this.gridViewInputs.OptionsMenu.EnableFooterMenu = false;
            this.gridViewInputs.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridViewInputs.OptionsNavigation.EnterMoveNextColumn = true;
            this.gridViewInputs.OptionsPrint.AutoWidth = false;
            this.gridViewInputs.OptionsPrint.ExpandAllGroups = false;
            this.gridViewInputs.OptionsPrint.PrintFooter = false;
            this.gridViewInputs.OptionsPrint.PrintGroupFooter = false;
            this.gridViewInputs.OptionsPrint.PrintHeader = false;
            this.gridViewInputs.OptionsPrint.PrintHorzLines = false;
            this.gridViewInputs.OptionsPrint.PrintVertLines = false;
            this.gridViewInputs.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.gridViewInputs.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gridViewInputs.OptionsSelection.MultiSelect = true;
            this.gridViewInputs.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.gridViewInputs.OptionsView.ShowDetailButtons = false;
            this.gridViewInputs.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.gridViewInputs.OptionsView.ShowGroupPanel = false;
            this.gridViewInputs.ScrollStyle = DevExpress.XtraGrid.Views.Grid.ScrollStyleFlags.LiveVertScroll;
            // 
            // gridColumn1
            // 
            this.gridColumn1.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn1.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.gridColumn1, "gridColumn1");
            this.gridColumn1.FieldName = "Name";
            this.gridColumn1.Name = "gridColumn1";
            // 
            // gridColumn3
            // 
            resources.ApplyResources(this.gridColumn3, "gridColumn3");
            this.gridColumn3.FieldName = "Index";
            this.gridColumn3.MaxWidth = 41;
            this.gridColumn3.MinWidth = 41;
            this.gridColumn3.Name = "gridColumn3";
            // 
            // gridControlOutputs
            // 
            resources.ApplyResources(this.gridControlOutputs, "gridControlOutputs");
            gridLevelNode2.RelationName = "Level1";
            this.gridControlOutputs.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode2});
            this.gridControlOutputs.MainView = this.gridViewOutputs;
            this.gridControlOutputs.Name = "gridControlOutputs";
            this.gridControlOutputs.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewOutputs});
            // 
            // gridViewOutputs
            // 
            this.gridViewOutputs.Appearance.Row.BackColor = System.Drawing.Color.Gainsboro;
            this.gridViewOutputs.Appearance.Row.Options.UseBackColor = true;
            this.gridViewOutputs.Appearance.Row.Options.UseTextOptions = true;
            this.gridViewOutputs.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridViewOutputs.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colName,
            this.colOutputIndex,
            this.colNrSignals});
            this.gridViewOutputs.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridViewOutputs.GridControl = this.gridControlOutputs;
            this.gridViewOutputs.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Never;
            this.gridViewOutputs.IndicatorWidth = 24;
            this.gridViewOutputs.Name = "gridViewOutputs";
            this.gridViewOutputs.OptionsBehavior.AutoPopulateColumns = false;
            this.gridViewOutputs.OptionsBehavior.AutoSelectAllInEditor = false;
            this.gridViewOutputs.OptionsBehavior.AutoUpdateTotalSummary = false;
            this.gridViewOutputs.OptionsBehavior.Editable = false;
            this.gridViewOutputs.OptionsBehavior.KeepGroupExpandedOnSorting = false;
            this.gridViewOutputs.OptionsCustomization.AllowColumnMoving = false;
            this.gridViewOutputs.OptionsCustomization.AllowFilter = false;
            this.gridViewOutputs.OptionsCustomization.AllowGroup = false;
            this.gridViewOutputs.OptionsCustomization.AllowSort = false;
            this.gridViewOutputs.OptionsDetail.AllowZoomDetail = false;
            this.gridViewOutputs.OptionsDetail.EnableMasterViewMode = false;
            this.gridViewOutputs.OptionsMenu.EnableColumnMenu = false;
            this.gridViewOutputs.OptionsMenu.EnableFooterMenu = false;
            this.gridViewOutputs.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridViewOutputs.OptionsNavigation.EnterMoveNextColumn = true;
            this.gridViewOutputs.OptionsPrint.AutoWidth = false;
            this.gridViewOutputs.OptionsPrint.ExpandAllGroups = false;
            this.gridViewOutputs.OptionsPrint.PrintFooter = false;
            this.gridViewOutputs.OptionsPrint.PrintGroupFooter = false;
            this.gridViewOutputs.OptionsPrint.PrintHeader = false;
            this.gridViewOutputs.OptionsPrint.PrintHorzLines = false;
            this.gridViewOutputs.OptionsPrint.PrintVertLines = false;
            this.gridViewOutputs.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.gridViewOutputs.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gridViewOutputs.OptionsSelection.MultiSelect = true;
            this.gridViewOutputs.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.gridViewOutputs.OptionsView.ShowDetailButtons = false;
            this.gridViewOutputs.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.gridViewOutputs.OptionsView.ShowGroupPanel = false;
            this.gridViewOutputs.ScrollStyle = DevExpress.XtraGrid.Views.Grid.ScrollStyleFlags.LiveVertScroll;
            // 
            // colName
            // 
            this.colName.AppearanceCell.Options.UseTextOptions = true;
            this.colName.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.colName, "colName");
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            // 
            // colOutputIndex
            // 
            resources.ApplyResources(this.colOutputIndex, "colOutputIndex");
            this.colOutputIndex.FieldName = "OutputIndex";
            this.colOutputIndex.MaxWidth = 41;
            this.colOutputIndex.MinWidth = 41;
            this.colOutputIndex.Name = "colOutputIndex";
            // 
            // colNrSignals
            // 
            resources.ApplyResources(this.colNrSignals, "colNrSignals");
            this.colNrSignals.FieldName = "NumberOfSignals";
            this.colNrSignals.Name = "colNrSignals";
            // 
            // lbHash
            // 
            resources.ApplyResources(this.lbHash, "lbHash");
            this.lbHash.Name = "lbHash";
            // 
            // lbOriginalFilename
            // 
            resources.ApplyResources(this.lbOriginalFilename, "lbOriginalFilename");
            this.lbOriginalFilename.Name = "lbOriginalFilename";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // btnReset
            // 
            resources.ApplyResources(this.btnReset, "btnReset");
            this.btnReset.Name = "btnReset";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // btnExport
            // 
            resources.ApplyResources(this.btnExport, "btnExport");
            this.btnExport.Name = "btnExport";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnImport
            // 
            resources.ApplyResources(this.btnImport, "btnImport");
            this.btnImport.Name = "btnImport";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // ONNXControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbFile);
            this.Name = "ONNXControl";
            this.gbFile.ResumeLayout(false);
            this.gbFile.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlInputs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewInputs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlOutputs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewOutputs)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox gbFile;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbHash;
        private System.Windows.Forms.Label lbOriginalFilename;
        private System.Windows.Forms.Label label2;
        protected DevExpress.XtraGrid.GridControl gridControlOutputs;
        protected DevExpress.XtraGrid.Views.Grid.GridView gridViewOutputs;
        private DevExpress.XtraGrid.Columns.GridColumn colName;
        private DevExpress.XtraGrid.Columns.GridColumn colOutputIndex;
        private System.Windows.Forms.Button btnReset;
        protected DevExpress.XtraGrid.GridControl gridControlInputs;
        protected DevExpress.XtraGrid.Views.Grid.GridView gridViewInputs;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
        private DevExpress.XtraGrid.Columns.GridColumn colNrSignals;
        private System.Windows.Forms.Label lbWarning2;
        private System.Windows.Forms.Label lbWarning1;
        private System.Windows.Forms.Label lbIcon2;
        private System.Windows.Forms.Label lbIcon1;
    }
}
