using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.Data;

namespace qualelia.View.FFT.Dialogs
{
    partial class ControlConfigDisplaySlave
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        CheckBox cbGroupParameters;
        DevExpress.XtraGrid.GridControl gridControlAxes;
        GridView gridview;
        GridColumn colParameter;
        DevExpress.XtraEditors.Repository.RepositoryItemRadioGroup RadioEditTick;
        DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox ComboEditPosition;
        DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox ComboEditNotation;
        GridColumn colEnabled;
        GridColumn colCategory;
        GroupBox gbVisiblity;
        CheckBox cbShowTable;
        GroupBox gbParameters;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlConfigDisplaySlave));
            this.cbGroupParameters = new System.Windows.Forms.CheckBox();
            this.gridControlAxes = new DevExpress.XtraGrid.GridControl();
            this.gridview = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colParameter = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colEnabled = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCategory = new DevExpress.XtraGrid.Columns.GridColumn();
            this.RadioEditTick = new DevExpress.XtraEditors.Repository.RepositoryItemRadioGroup();
            this.ComboEditPosition = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.ComboEditNotation = new DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox();
            this.gbVisiblity = new System.Windows.Forms.GroupBox();
            this.cbShowTable = new System.Windows.Forms.CheckBox();
            this.gbParameters = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlAxes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridview)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.RadioEditTick)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ComboEditPosition)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ComboEditNotation)).BeginInit();
            this.gbVisiblity.SuspendLayout();
            this.gbParameters.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbGroupParameters
            // 
            resources.ApplyResources(this.cbGroupParameters, "cbGroupParameters");
            this.cbGroupParameters.Name = "cbGroupParameters";
            this.cbGroupParameters.UseVisualStyleBackColor = true;
            // 
            // gridControlAxes
            // 
            resources.ApplyResources(this.gridControlAxes, "gridControlAxes");
            this.gridControlAxes.MainView = this.gridview;
            this.gridControlAxes.Name = "gridControlAxes";
            this.gridControlAxes.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.RadioEditTick,
            this.ComboEditPosition,
            this.ComboEditNotation});
            this.gridControlAxes.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridview});
            // 
            // gridview
            // 
            this.gridview.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colParameter,
            this.colEnabled,
            this.colCategory});
            this.gridview.GridControl = this.gridControlAxes;
            this.gridview.GroupCount = 1;
            this.gridview.Name = "gridview";
            this.gridview.OptionsBehavior.AutoPopulateColumns = false;
            this.gridview.OptionsCustomization.AllowColumnMoving = false;
            this.gridview.OptionsCustomization.AllowFilter = false;
            this.gridview.OptionsCustomization.AllowGroup = false;
            this.gridview.OptionsCustomization.AllowSort = false;
            this.gridview.OptionsDetail.AllowZoomDetail = false;
            this.gridview.OptionsDetail.EnableMasterViewMode = false;
            this.gridview.OptionsDetail.ShowDetailTabs = false;
            this.gridview.OptionsDetail.SmartDetailExpand = false;
            this.gridview.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridview.OptionsFilter.AllowFilterEditor = false;
            this.gridview.OptionsFilter.AllowMRUFilterList = false;
            this.gridview.OptionsHint.ShowCellHints = false;
            this.gridview.OptionsHint.ShowColumnHeaderHints = false;
            this.gridview.OptionsMenu.EnableColumnMenu = false;
            this.gridview.OptionsMenu.EnableFooterMenu = false;
            this.gridview.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridview.OptionsView.ShowGroupPanel = false;
            this.gridview.OptionsView.ShowIndicator = false;
            this.gridview.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colCategory, DevExpress.Data.ColumnSortOrder.Ascending)});
            // 
            // colParameter
            // 
            resources.ApplyResources(this.colParameter, "colParameter");
            this.colParameter.FieldName = "DisplayName";
            this.colParameter.Name = "colParameter";
            this.colParameter.OptionsColumn.AllowEdit = false;
            this.colParameter.OptionsFilter.AllowAutoFilter = false;
            this.colParameter.OptionsFilter.AllowFilter = false;
            this.colParameter.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // colEnabled
            // 
            resources.ApplyResources(this.colEnabled, "colEnabled");
            this.colEnabled.FieldName = "Enabled";
            this.colEnabled.Name = "colEnabled";
            // 
            // colCategory
            // 
            resources.ApplyResources(this.colCategory, "colCategory");
            this.colCategory.FieldName = "Category";
            this.colCategory.Name = "colCategory";
            // 
            // RadioEditTick
            // 
            this.RadioEditTick.GlyphAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.RadioEditTick.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(resources.GetObject("RadioEditTick.Items"), resources.GetString("RadioEditTick.Items1"))});
            this.RadioEditTick.Name = "RadioEditTick";
            // 
            // ComboEditPosition
            // 
            resources.ApplyResources(this.ComboEditPosition, "ComboEditPosition");
            this.ComboEditPosition.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("ComboEditPosition.Buttons"))))});
            this.ComboEditPosition.Name = "ComboEditPosition";
            // 
            // ComboEditNotation
            // 
            resources.ApplyResources(this.ComboEditNotation, "ComboEditNotation");
            this.ComboEditNotation.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("ComboEditNotation.Buttons"))))});
            this.ComboEditNotation.Name = "ComboEditNotation";
            // 
            // gbVisiblity
            // 
            resources.ApplyResources(this.gbVisiblity, "gbVisiblity");
            this.gbVisiblity.Controls.Add(this.cbShowTable);
            this.gbVisiblity.Name = "gbVisiblity";
            this.gbVisiblity.TabStop = false;
            // 
            // cbShowTable
            // 
            resources.ApplyResources(this.cbShowTable, "cbShowTable");
            this.cbShowTable.Name = "cbShowTable";
            this.cbShowTable.UseVisualStyleBackColor = true;
            // 
            // gbParameters
            // 
            resources.ApplyResources(this.gbParameters, "gbParameters");
            this.gbParameters.Controls.Add(this.gridControlAxes);
            this.gbParameters.Controls.Add(this.cbGroupParameters);
            this.gbParameters.Name = "gbParameters";
            this.gbParameters.TabStop = false;
            // 
            // ControlConfigDisplaySlave
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbVisiblity);
            this.Controls.Add(this.gbParameters);
            this.Name = "ControlConfigDisplaySlave";
            ((System.ComponentModel.ISupportInitialize)(this.gridControlAxes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridview)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.RadioEditTick)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ComboEditPosition)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ComboEditNotation)).EndInit();
            this.gbVisiblity.ResumeLayout(false);
            this.gbVisiblity.PerformLayout();
            this.gbParameters.ResumeLayout(false);
            this.gbParameters.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
