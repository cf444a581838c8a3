namespace qualelia.View.FFT.Tables
{
    partial class TimeTableControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimeTableControl));

            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new GridView2();
            this.inspectraModuleCol = new DevExpress.XtraGrid.Columns.GridColumn();
            this.minCol = new DevExpress.XtraGrid.Columns.GridColumn();
            this.maxCol = new DevExpress.XtraGrid.Columns.GridColumn();
            this.averageCol = new DevExpress.XtraGrid.Columns.GridColumn();
            this.crestCol = new DevExpress.XtraGrid.Columns.GridColumn();
            this.rmsCol = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControl1
            // 
            resources.ApplyResources(this.gridControl1, "gridControl1");
            // 
            // gridControl1.EmbeddedNavigator
            // 
            this.gridControl1.EmbeddedNavigator.Name = "";
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.Appearance.Row.BackColor = System.Drawing.Color.Gainsboro;
            this.gridView1.Appearance.Row.Options.UseBackColor = true;
            this.gridView1.Appearance.Row.Options.UseTextOptions = true;
            this.gridView1.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.inspectraModuleCol,
            this.minCol,
            this.maxCol,
            this.averageCol,
            this.crestCol,
            this.rmsCol});
            this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Never;
            this.gridView1.IndicatorWidth = 24;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.AutoPopulateColumns = false;
            this.gridView1.OptionsBehavior.AutoSelectAllInEditor = false;
            this.gridView1.OptionsBehavior.AutoUpdateTotalSummary = false;
            this.gridView1.OptionsBehavior.Editable = false;
            this.gridView1.OptionsBehavior.KeepGroupExpandedOnSorting = false;
            this.gridView1.OptionsCustomization.AllowColumnMoving = false;
            this.gridView1.OptionsCustomization.AllowFilter = false;
            this.gridView1.OptionsCustomization.AllowGroup = false;
            this.gridView1.OptionsCustomization.AllowSort = false;
            this.gridView1.OptionsDetail.AllowZoomDetail = false;
            this.gridView1.OptionsDetail.EnableMasterViewMode = false;
            this.gridView1.OptionsMenu.EnableColumnMenu = false;
            this.gridView1.OptionsMenu.EnableFooterMenu = false;
            this.gridView1.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView1.OptionsNavigation.AutoMoveRowFocus = false;
            this.gridView1.OptionsNavigation.UseTabKey = false;
            this.gridView1.OptionsPrint.AutoWidth = false;
            this.gridView1.OptionsPrint.ExpandAllGroups = false;
            this.gridView1.OptionsPrint.PrintFooter = false;
            this.gridView1.OptionsPrint.PrintGroupFooter = false;
            this.gridView1.OptionsPrint.PrintHeader = false;
            this.gridView1.OptionsPrint.PrintHorzLines = false;
            this.gridView1.OptionsPrint.PrintVertLines = false;
            this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView1.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.gridView1.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gridView1.OptionsView.ShowDetailButtons = false;
            this.gridView1.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.ScrollStyle = DevExpress.XtraGrid.Views.Grid.ScrollStyleFlags.LiveVertScroll;
            this.gridView1.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            // 
            // inspectraModuleCol
            // 
            resources.ApplyResources(this.inspectraModuleCol, "inspectraModuleCol");
            this.inspectraModuleCol.FieldName = "DescriptionProperty";
            this.inspectraModuleCol.Name = "inspectraModuleCol";
            // 
            // minCol
            // 
            resources.ApplyResources(this.minCol, "minCol");
            this.minCol.FieldName = "MinProperty";
            this.minCol.Name = "minCol";
            // 
            // maxCol
            // 
            resources.ApplyResources(this.maxCol, "maxCol");
            this.maxCol.FieldName = "MaxProperty";
            this.maxCol.Name = "maxCol";
            // 
            // averageCol
            // 
            resources.ApplyResources(this.averageCol, "averageCol");
            this.averageCol.FieldName = "AverageProperty";
            this.averageCol.Name = "averageCol";
            // 
            // crestCol
            // 
            resources.ApplyResources(this.crestCol, "crestCol");
            this.crestCol.FieldName = "CrestProperty";
            this.crestCol.Name = "crestCol";
            // 
            // rmsCol
            // 
            resources.ApplyResources(this.rmsCol, "rmsCol");
            this.rmsCol.FieldName = "RMSProperty";
            this.rmsCol.Name = "rmsCol";
            // 
            // TimeTableControl
            // 
            this.Controls.Add(this.gridControl1);
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
        protected DevExpress.XtraGrid.GridControl gridControl1;
        protected DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraGrid.Columns.GridColumn inspectraModuleCol;
        private DevExpress.XtraGrid.Columns.GridColumn minCol;
        private DevExpress.XtraGrid.Columns.GridColumn maxCol;
        private DevExpress.XtraGrid.Columns.GridColumn averageCol;
        private DevExpress.XtraGrid.Columns.GridColumn crestCol;
        private DevExpress.XtraGrid.Columns.GridColumn rmsCol;

    }
}
