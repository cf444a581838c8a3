namespace qualelia.View.Orbit.Dialogs
{
    partial class ControlAxisBase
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlAxisBase));
            DevExpress.XtraGrid.Views.Grid.GridView gridViewTicks;
            this.colSignal = new DevExpress.XtraGrid.Columns.GridColumn();
            this.textEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.colPosition = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemSpinEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.gridControlTicks = new DevExpress.XtraGrid.GridControl();
            this.checkEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.gbOverview = new System.Windows.Forms.GroupBox();
            this.gbTicks = new System.Windows.Forms.GroupBox();
            this.gbPosRange = new System.Windows.Forms.GroupBox();
            this.numUDrangeMax = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.lbMin = new System.Windows.Forms.Label();
            this.numUDrangeMin = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.lbMax = new System.Windows.Forms.Label();
            this.gbMisc = new System.Windows.Forms.GroupBox();
            this.ckFlip = new System.Windows.Forms.CheckBox();
            this.tbLabel = new System.Windows.Forms.TextBox();
            this.lbLabel = new System.Windows.Forms.Label();
            this.cbPosition = new System.Windows.Forms.ComboBox();
            this.lbPosition = new System.Windows.Forms.Label();
            this.cbShowAxis = new System.Windows.Forms.CheckBox();
            this.tbAxisName = new System.Windows.Forms.TextBox();
            this.lbName = new System.Windows.Forms.Label();
            this.cbShowLabel = new System.Windows.Forms.CheckBox();
            gridViewTicks = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(gridViewTicks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlTicks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
            this.gbOverview.SuspendLayout();
            this.gbTicks.SuspendLayout();
            this.gbPosRange.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUDrangeMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUDrangeMin)).BeginInit();
            this.gbMisc.SuspendLayout();
            this.SuspendLayout();
            // 
            // gridViewTicks
            // 
            gridViewTicks.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colSignal,
            this.colPosition});
            gridViewTicks.GridControl = this.gridControlTicks;
            gridViewTicks.IndicatorWidth = 20;
            gridViewTicks.Name = "gridViewTicks";
            gridViewTicks.OptionsBehavior.AutoPopulateColumns = false;
            gridViewTicks.OptionsCustomization.AllowColumnMoving = false;
            gridViewTicks.OptionsCustomization.AllowColumnResizing = false;
            gridViewTicks.OptionsCustomization.AllowFilter = false;
            gridViewTicks.OptionsCustomization.AllowGroup = false;
            gridViewTicks.OptionsCustomization.AllowSort = false;
            gridViewTicks.OptionsDetail.AllowZoomDetail = false;
            gridViewTicks.OptionsDetail.EnableMasterViewMode = false;
            gridViewTicks.OptionsDetail.ShowDetailTabs = false;
            gridViewTicks.OptionsDetail.SmartDetailExpand = false;
            gridViewTicks.OptionsFilter.AllowColumnMRUFilterList = false;
            gridViewTicks.OptionsFilter.AllowFilterEditor = false;
            gridViewTicks.OptionsFilter.AllowMRUFilterList = false;
            gridViewTicks.OptionsHint.ShowCellHints = false;
            gridViewTicks.OptionsHint.ShowColumnHeaderHints = false;
            gridViewTicks.OptionsMenu.EnableColumnMenu = false;
            gridViewTicks.OptionsMenu.EnableFooterMenu = false;
            gridViewTicks.OptionsMenu.EnableGroupPanelMenu = false;
            gridViewTicks.OptionsSelection.MultiSelect = true;
            gridViewTicks.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            gridViewTicks.OptionsView.ShowGroupPanel = false;
            gridViewTicks.InitNewRow += new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(this.gridViewTicks_InitNewRow);
            gridViewTicks.MouseDown += new System.Windows.Forms.MouseEventHandler(this.gridViewTicks_MouseDown);
            // 
            // colSignal
            // 
            resources.ApplyResources(this.colSignal, "colSignal");
            this.colSignal.ColumnEdit = this.textEdit;
            this.colSignal.FieldName = "Label";
            this.colSignal.Name = "colSignal";
            this.colSignal.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
            this.colSignal.OptionsFilter.AllowAutoFilter = false;
            this.colSignal.OptionsFilter.AllowFilter = false;
            // 
            // textEdit
            // 
            resources.ApplyResources(this.textEdit, "textEdit");
            this.textEdit.Name = "textEdit";
            // 
            // colPosition
            // 
            this.colPosition.AppearanceCell.Options.UseTextOptions = true;
            this.colPosition.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.colPosition, "colPosition");
            this.colPosition.ColumnEdit = this.repositoryItemSpinEdit1;
            this.colPosition.FieldName = "RelativePosition";
            this.colPosition.Name = "colPosition";
            this.colPosition.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            this.colPosition.SortMode = DevExpress.XtraGrid.ColumnSortMode.Value;
            // 
            // repositoryItemSpinEdit1
            // 
            resources.ApplyResources(this.repositoryItemSpinEdit1, "repositoryItemSpinEdit1");
            this.repositoryItemSpinEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
            // 
            // gridControlTicks
            // 
            resources.ApplyResources(this.gridControlTicks, "gridControlTicks");
            this.gridControlTicks.MainView = gridViewTicks;
            this.gridControlTicks.Name = "gridControlTicks";
            this.gridControlTicks.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.textEdit,
            this.checkEdit,
            this.repositoryItemComboBox1,
            this.repositoryItemSpinEdit1});
            this.gridControlTicks.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            gridViewTicks});
            // 
            // checkEdit
            // 
            resources.ApplyResources(this.checkEdit, "checkEdit");
            this.checkEdit.Name = "checkEdit";
            // 
            // repositoryItemComboBox1
            // 
            resources.ApplyResources(this.repositoryItemComboBox1, "repositoryItemComboBox1");
            this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBox1.Buttons"))))});
            this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
            // 
            // gbOverview
            // 
            this.gbOverview.Controls.Add(this.gbTicks);
            this.gbOverview.Controls.Add(this.gbPosRange);
            this.gbOverview.Controls.Add(this.gbMisc);
            resources.ApplyResources(this.gbOverview, "gbOverview");
            this.gbOverview.Name = "gbOverview";
            this.gbOverview.TabStop = false;
            // 
            // gbTicks
            // 
            this.gbTicks.Controls.Add(this.gridControlTicks);
            resources.ApplyResources(this.gbTicks, "gbTicks");
            this.gbTicks.Name = "gbTicks";
            this.gbTicks.TabStop = false;
            // 
            // gbPosRange
            // 
            this.gbPosRange.Controls.Add(this.numUDrangeMax);
            this.gbPosRange.Controls.Add(this.lbMin);
            this.gbPosRange.Controls.Add(this.numUDrangeMin);
            this.gbPosRange.Controls.Add(this.lbMax);
            resources.ApplyResources(this.gbPosRange, "gbPosRange");
            this.gbPosRange.Name = "gbPosRange";
            this.gbPosRange.TabStop = false;
            // 
            // numUDrangeMax
            // 
            resources.ApplyResources(this.numUDrangeMax, "numUDrangeMax");
            this.numUDrangeMax.Name = "numUDrangeMax";
            this.numUDrangeMax.Notation = qualelia.Utilities.Forms.NotationType.Engineering;
            this.numUDrangeMax.ValueChanged += new System.EventHandler(this.numUDrangeMax_ValueChanged);
            // 
            // lbMin
            // 
            resources.ApplyResources(this.lbMin, "lbMin");
            this.lbMin.Name = "lbMin";
            // 
            // numUDrangeMin
            // 
            resources.ApplyResources(this.numUDrangeMin, "numUDrangeMin");
            this.numUDrangeMin.Name = "numUDrangeMin";
            this.numUDrangeMin.Notation = qualelia.Utilities.Forms.NotationType.Engineering;
            this.numUDrangeMin.ValueChanged += new System.EventHandler(this.numUDrangeMin_ValueChanged);
            // 
            // lbMax
            // 
            resources.ApplyResources(this.lbMax, "lbMax");
            this.lbMax.Name = "lbMax";
            // 
            // gbMisc
            // 
            this.gbMisc.Controls.Add(this.ckFlip);
            this.gbMisc.Controls.Add(this.tbLabel);
            this.gbMisc.Controls.Add(this.lbLabel);
            this.gbMisc.Controls.Add(this.cbPosition);
            this.gbMisc.Controls.Add(this.lbPosition);
            this.gbMisc.Controls.Add(this.cbShowAxis);
            this.gbMisc.Controls.Add(this.tbAxisName);
            this.gbMisc.Controls.Add(this.lbName);
            this.gbMisc.Controls.Add(this.cbShowLabel);
            resources.ApplyResources(this.gbMisc, "gbMisc");
            this.gbMisc.Name = "gbMisc";
            this.gbMisc.TabStop = false;
            // 
            // ckFlip
            // 
            resources.ApplyResources(this.ckFlip, "ckFlip");
            this.ckFlip.Name = "ckFlip";
            this.ckFlip.UseVisualStyleBackColor = true;
            // 
            // tbLabel
            // 
            resources.ApplyResources(this.tbLabel, "tbLabel");
            this.tbLabel.Name = "tbLabel";
            // 
            // lbLabel
            // 
            resources.ApplyResources(this.lbLabel, "lbLabel");
            this.lbLabel.Name = "lbLabel";
            // 
            // cbPosition
            // 
            this.cbPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbPosition.FormattingEnabled = true;
            resources.ApplyResources(this.cbPosition, "cbPosition");
            this.cbPosition.Name = "cbPosition";
            // 
            // lbPosition
            // 
            resources.ApplyResources(this.lbPosition, "lbPosition");
            this.lbPosition.Name = "lbPosition";
            // 
            // cbShowAxis
            // 
            resources.ApplyResources(this.cbShowAxis, "cbShowAxis");
            this.cbShowAxis.Name = "cbShowAxis";
            this.cbShowAxis.UseVisualStyleBackColor = true;
            // 
            // tbAxisName
            // 
            resources.ApplyResources(this.tbAxisName, "tbAxisName");
            this.tbAxisName.Name = "tbAxisName";
            this.tbAxisName.TextChanged += new System.EventHandler(this.tbAxisName_TextChanged);
            // 
            // lbName
            // 
            resources.ApplyResources(this.lbName, "lbName");
            this.lbName.Name = "lbName";
            // 
            // cbShowLabel
            // 
            resources.ApplyResources(this.cbShowLabel, "cbShowLabel");
            this.cbShowLabel.Name = "cbShowLabel";
            this.cbShowLabel.UseVisualStyleBackColor = true;
            // 
            // ControlAxisBase
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbOverview);
            this.Name = "ControlAxisBase";
            this.Leave += new System.EventHandler(this.ControlAxesBase_Leave);
            ((System.ComponentModel.ISupportInitialize)(gridViewTicks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlTicks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
            this.gbOverview.ResumeLayout(false);
            this.gbTicks.ResumeLayout(false);
            this.gbPosRange.ResumeLayout(false);
            this.gbPosRange.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUDrangeMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUDrangeMin)).EndInit();
            this.gbMisc.ResumeLayout(false);
            this.gbMisc.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbOverview;
        private System.Windows.Forms.CheckBox cbShowLabel;
        private System.Windows.Forms.Label lbName;
        private System.Windows.Forms.TextBox tbAxisName;
        private System.Windows.Forms.GroupBox gbTicks;
        private DevExpress.XtraGrid.GridControl gridControlTicks;
        private DevExpress.XtraGrid.Columns.GridColumn colSignal;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        private DevExpress.XtraGrid.Columns.GridColumn colPosition;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit textEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit checkEdit;
        private qualelia.Utilities.Forms.FormattedNumericUpDown numUDrangeMax;
        private qualelia.Utilities.Forms.FormattedNumericUpDown numUDrangeMin;
        private System.Windows.Forms.Label lbMax;
        private System.Windows.Forms.Label lbMin;
        private System.Windows.Forms.GroupBox gbPosRange;
        private System.Windows.Forms.GroupBox gbMisc;
        private System.Windows.Forms.CheckBox cbShowAxis;
        private System.Windows.Forms.ComboBox cbPosition;
        private System.Windows.Forms.Label lbPosition;
        private System.Windows.Forms.TextBox tbLabel;
        private System.Windows.Forms.Label lbLabel;
        private System.Windows.Forms.CheckBox ckFlip;

    }
}
