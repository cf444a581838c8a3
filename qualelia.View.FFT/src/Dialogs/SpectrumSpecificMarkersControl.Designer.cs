using DevExpress.XtraEditors;
using qualelia.Client.Data;
using qualelia.View.FFT.Dialogs;
using qualelia.View.FFT.Properties;
using qualelia.View.Utility;
using System.ComponentModel;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace qualelia.View.FFT.Dialogs
{
    internal partial class SpectrumSpecificMarkersControl
    {
        #region virtual methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary> 
        /// method needed for initialization testcontrol
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpectrumSpecificMarkersControl));
            this.gridControlLinked = new DevExpress.XtraGrid.GridControl();
            this.gridViewLinked = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colMarkerNumberLinked = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMarkerNameLinked = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFundamentalLinked = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colColorLinked = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colComparisonLinked = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colEnabledLinked = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCollapsedLinked = new DevExpress.XtraGrid.Columns.GridColumn();
            this.spinEditBase = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.textEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.comboBoxEdit = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.gridControlNonLinked = new DevExpress.XtraGrid.GridControl();
            this.gridViewNonLinked = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colFundamentalNonLinked = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colColorNonLinked = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colComparisonNonLinked = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colEnabledNonLinked = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCollapsedNonLinked = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMarkerNumberNonLinked = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMarkerNameNonLinked = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemSpinEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.tabcontrol = new Crownwood.DotNetMagic.Controls.TabControl();
            this.tabpageInspectraMarkers = new Crownwood.DotNetMagic.Controls.TabPage();
            this.tabpageInspectraLinkedMarkers = new Crownwood.DotNetMagic.Controls.TabPage();
            this.lbNoInspectra = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlLinked)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewLinked)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditBase)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlNonLinked)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewNonLinked)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
            this.tabcontrol.SuspendLayout();
            this.tabpageInspectraMarkers.SuspendLayout();
            this.tabpageInspectraLinkedMarkers.SuspendLayout();
            this.SuspendLayout();
            // 
            // gridControlLinked
            // 
            resources.ApplyResources(this.gridControlLinked, "gridControlLinked");
            this.gridControlLinked.MainView = this.gridViewLinked;
            this.gridControlLinked.Name = "gridControlLinked";
            this.gridControlLinked.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.spinEditBase,
            this.textEdit,
            this.comboBoxEdit});
            this.gridControlLinked.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewLinked});
            // 
            // gridViewLinked
            // 
            this.gridViewLinked.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colMarkerNumberLinked,
            this.colMarkerNameLinked,
            this.colFundamentalLinked,
            this.colColorLinked,
            this.colComparisonLinked,
            this.colEnabledLinked,
            this.colCollapsedLinked});
            this.gridViewLinked.GridControl = this.gridControlLinked;
            this.gridViewLinked.GroupCount = 1;
            this.gridViewLinked.Name = "gridViewLinked";
            this.gridViewLinked.OptionsBehavior.AutoPopulateColumns = false;
            this.gridViewLinked.OptionsCustomization.AllowColumnMoving = false;
            this.gridViewLinked.OptionsCustomization.AllowFilter = false;
            this.gridViewLinked.OptionsCustomization.AllowGroup = false;
            this.gridViewLinked.OptionsCustomization.AllowSort = false;
            this.gridViewLinked.OptionsDetail.AllowZoomDetail = false;
            this.gridViewLinked.OptionsDetail.EnableMasterViewMode = false;
            this.gridViewLinked.OptionsDetail.ShowDetailTabs = false;
            this.gridViewLinked.OptionsDetail.SmartDetailExpand = false;
            this.gridViewLinked.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridViewLinked.OptionsFilter.AllowFilterEditor = false;
            this.gridViewLinked.OptionsFilter.AllowMRUFilterList = false;
            this.gridViewLinked.OptionsHint.ShowCellHints = false;
            this.gridViewLinked.OptionsHint.ShowColumnHeaderHints = false;
            this.gridViewLinked.OptionsMenu.EnableColumnMenu = false;
            this.gridViewLinked.OptionsMenu.EnableFooterMenu = false;
            this.gridViewLinked.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridViewLinked.OptionsView.ShowGroupPanel = false;
            this.gridViewLinked.OptionsView.ShowIndicator = false;
            this.gridViewLinked.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colComparisonLinked, DevExpress.Data.ColumnSortOrder.Ascending)});
            // 
            // colMarkerNumberLinked
            // 
            this.colMarkerNumberLinked.AppearanceCell.Options.UseTextOptions = true;
            this.colMarkerNumberLinked.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.colMarkerNumberLinked, "colMarkerNumberLinked");
            this.colMarkerNumberLinked.FieldName = "MarkerNumber";
            this.colMarkerNumberLinked.Name = "colMarkerNumberLinked";
            // 
            // colMarkerNameLinked
            // 
            resources.ApplyResources(this.colMarkerNameLinked, "colMarkerNameLinked");
            this.colMarkerNameLinked.FieldName = "Name";
            this.colMarkerNameLinked.Name = "colMarkerNameLinked";
            // 
            // colFundamentalLinked
            // 
            resources.ApplyResources(this.colFundamentalLinked, "colFundamentalLinked");
            this.colFundamentalLinked.FieldName = "Freq";
            this.colFundamentalLinked.Name = "colFundamentalLinked";
            // 
            // colColorLinked
            // 
            resources.ApplyResources(this.colColorLinked, "colColorLinked");
            this.colColorLinked.FieldName = "Color";
            this.colColorLinked.Name = "colColorLinked";
            // 
            // colComparisonLinked
            // 
            resources.ApplyResources(this.colComparisonLinked, "colComparisonLinked");
            this.colComparisonLinked.FieldName = "InspectraModuleId";
            this.colComparisonLinked.Name = "colComparisonLinked";
            this.colComparisonLinked.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
            this.colComparisonLinked.SortMode = DevExpress.XtraGrid.ColumnSortMode.Value;
            // 
            // colEnabledLinked
            // 
            resources.ApplyResources(this.colEnabledLinked, "colEnabledLinked");
            this.colEnabledLinked.FieldName = "Active";
            this.colEnabledLinked.Name = "colEnabledLinked";
            // 
            // colCollapsedLinked
            // 
            resources.ApplyResources(this.colCollapsedLinked, "colCollapsedLinked");
            this.colCollapsedLinked.FieldName = "Collapsed";
            this.colCollapsedLinked.Name = "colCollapsedLinked";
            // 
            // spinEditBase
            // 
            resources.ApplyResources(this.spinEditBase, "spinEditBase");
            this.spinEditBase.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.spinEditBase.Name = "spinEditBase";
            // 
            // textEdit
            // 
            resources.ApplyResources(this.textEdit, "textEdit");
            this.textEdit.Name = "textEdit";
            // 
            // comboBoxEdit
            // 
            resources.ApplyResources(this.comboBoxEdit, "comboBoxEdit");
            this.comboBoxEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboBoxEdit.Buttons"))))});
            this.comboBoxEdit.Name = "comboBoxEdit";
            // 
            // gridControlNonLinked
            // 
            resources.ApplyResources(this.gridControlNonLinked, "gridControlNonLinked");
            this.gridControlNonLinked.MainView = this.gridViewNonLinked;
            this.gridControlNonLinked.Name = "gridControlNonLinked";
            this.gridControlNonLinked.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemSpinEdit1,
            this.repositoryItemTextEdit1,
            this.repositoryItemComboBox1});
            this.gridControlNonLinked.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridViewNonLinked});
            // 
            // gridViewNonLinked
            this.gridViewNonLinked.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colFundamentalNonLinked,
            this.colColorNonLinked,
            this.colComparisonNonLinked,
            this.colEnabledNonLinked,
            this.colCollapsedNonLinked,
            this.colMarkerNumberNonLinked,
            this.colMarkerNameNonLinked});
            this.gridViewNonLinked.GridControl = this.gridControlNonLinked;
            this.gridViewNonLinked.Name = "gridViewNonLinked";
            this.gridViewNonLinked.OptionsBehavior.AutoPopulateColumns = false;
            this.gridViewNonLinked.OptionsCustomization.AllowColumnMoving = false;
            this.gridViewNonLinked.OptionsCustomization.AllowFilter = false;
            this.gridViewNonLinked.OptionsCustomization.AllowGroup = false;
            this.gridViewNonLinked.OptionsCustomization.AllowSort = false;
            this.gridViewNonLinked.OptionsDetail.AllowZoomDetail = false;
            this.gridViewNonLinked.OptionsDetail.EnableMasterViewMode = false;
            this.gridViewNonLinked.OptionsDetail.ShowDetailTabs = false;
            this.gridViewNonLinked.OptionsDetail.SmartDetailExpand = false;
            this.gridViewNonLinked.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridViewNonLinked.OptionsFilter.AllowFilterEditor = false;
            this.gridViewNonLinked.OptionsFilter.AllowMRUFilterList = false;
            this.gridViewNonLinked.OptionsHint.ShowCellHints = false;
            this.gridViewNonLinked.OptionsHint.ShowColumnHeaderHints = false;
            this.gridViewNonLinked.OptionsMenu.EnableColumnMenu = false;
            this.gridViewNonLinked.OptionsMenu.EnableFooterMenu = false;
            this.gridViewNonLinked.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridViewNonLinked.OptionsView.ShowGroupPanel = false;
            this.gridViewNonLinked.OptionsView.ShowIndicator = false;
            this.gridViewNonLinked.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.colComparisonNonLinked, DevExpress.Data.ColumnSortOrder.Ascending)});
            // 
            // colFundamentalNonLinked
            // 
            resources.ApplyResources(this.colFundamentalNonLinked, "colFundamentalNonLinked");
            this.colFundamentalNonLinked.FieldName = "Freq";
            this.colFundamentalNonLinked.Name = "colFundamentalNonLinked";
            // 
            // colColorNonLinked
            // 
            resources.ApplyResources(this.colColorNonLinked, "colColorNonLinked");
            this.colColorNonLinked.FieldName = "Color";
            this.colColorNonLinked.Name = "colColorNonLinked";
            // 
            // colComparisonNonLinked
            // 
            resources.ApplyResources(this.colComparisonNonLinked, "colComparisonNonLinked");
            this.colComparisonNonLinked.FieldName = "ComparisonObjectForSorting";
            this.colComparisonNonLinked.Name = "colComparisonNonLinked";
            this.colComparisonNonLinked.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.True;
            this.colComparisonNonLinked.SortMode = DevExpress.XtraGrid.ColumnSortMode.Value;
            // 
            // colEnabledNonLinked
            // 
            resources.ApplyResources(this.colEnabledNonLinked, "colEnabledNonLinked");
            this.colEnabledNonLinked.FieldName = "Active";
            this.colEnabledNonLinked.Name = "colEnabledNonLinked";
            // 
            // colCollapsedNonLinked
            // 
            resources.ApplyResources(this.colCollapsedNonLinked, "colCollapsedNonLinked");
            this.colCollapsedNonLinked.FieldName = "Collapsed";
            this.colCollapsedNonLinked.Name = "colCollapsedNonLinked";
            // 
            // colMarkerNumberNonLinked
            // 
            this.colMarkerNumberNonLinked.AppearanceCell.Options.UseTextOptions = true;
            this.colMarkerNumberNonLinked.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.colMarkerNumberNonLinked, "colMarkerNumberNonLinked");
            this.colMarkerNumberNonLinked.FieldName = "MarkerNumber";
            this.colMarkerNumberNonLinked.Name = "colMarkerNumberNonLinked";
            // 
            // colMarkerNameNonLinked
            // 
            resources.ApplyResources(this.colMarkerNameNonLinked, "colMarkerNameNonLinked");
            this.colMarkerNameNonLinked.FieldName = "Name";
            this.colMarkerNameNonLinked.Name = "colMarkerNameNonLinked";
            // 
            // repositoryItemSpinEdit1
            // 
            resources.ApplyResources(this.repositoryItemSpinEdit1, "repositoryItemSpinEdit1");
            this.repositoryItemSpinEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
            // 
            // repositoryItemTextEdit1
            // 
            resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // repositoryItemComboBox1
            // 
            resources.ApplyResources(this.repositoryItemComboBox1, "repositoryItemComboBox1");
            this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemComboBox1.Buttons"))))});
            this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
            // 
            // tabcontrol
            // 
            this.tabcontrol.AllowCtrlTab = false;
            this.tabcontrol.AllowDragReorder = false;
            this.tabcontrol.AllowDrop = false;
            this.tabcontrol.Appearance = Crownwood.DotNetMagic.Controls.VisualAppearance.MultiDocument;
            resources.ApplyResources(this.tabcontrol, "tabcontrol");
            this.tabcontrol.MediaPlayerDockSides = false;
            this.tabcontrol.Name = "tabcontrol";
            this.tabcontrol.OfficeDockSides = false;
            this.tabcontrol.ShowArrows = false;
            this.tabcontrol.ShowClose = false;
            this.tabcontrol.ShowDropSelect = false;
            this.tabcontrol.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.tabcontrol.TextTips = true;
            this.tabcontrol.TabPages.Add(this.tabpageInspectraMarkers);
            this.tabcontrol.TabPages.Add(this.tabpageInspectraLinkedMarkers);
            // 
            // tabpageInspectraMarkers
            this.tabpageInspectraMarkers.BackColor = System.Drawing.SystemColors.Control;
            this.tabpageInspectraMarkers.Controls.Add(this.gridControlNonLinked);
            this.tabpageInspectraMarkers.InactiveBackColor = System.Drawing.Color.Empty;
            this.tabpageInspectraMarkers.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tabpageInspectraMarkers.InactiveTextColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.tabpageInspectraMarkers, "tabpageInspectraMarkers");
            this.tabpageInspectraMarkers.Name = "tabpageInspectraMarkers";
            this.tabpageInspectraMarkers.SelectBackColor = System.Drawing.Color.Empty;
            this.tabpageInspectraMarkers.Selected = false;
            this.tabpageInspectraMarkers.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tabpageInspectraMarkers.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // tabpageInspectraLinkedMarkers
            // 
            this.tabpageInspectraLinkedMarkers.BackColor = System.Drawing.SystemColors.Control;
            this.tabpageInspectraLinkedMarkers.Controls.Add(this.gridControlLinked);
            this.tabpageInspectraLinkedMarkers.InactiveBackColor = System.Drawing.Color.Empty;
            this.tabpageInspectraLinkedMarkers.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tabpageInspectraLinkedMarkers.InactiveTextColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.tabpageInspectraLinkedMarkers, "tabpageInspectraLinkedMarkers");
            this.tabpageInspectraLinkedMarkers.Name = "tabpageInspectraLinkedMarkers";
            this.tabpageInspectraLinkedMarkers.SelectBackColor = System.Drawing.Color.Empty;
            this.tabpageInspectraLinkedMarkers.Selected = false;
            this.tabpageInspectraLinkedMarkers.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tabpageInspectraLinkedMarkers.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // lbNoInspectra
            // 
            resources.ApplyResources(this.lbNoInspectra, "lbNoInspectra");
            this.lbNoInspectra.Name = "lbNoInspectra";
            // 
            // SpectrumSpecificMarkersControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lbNoInspectra);
            this.Controls.Add(this.tabcontrol);
            this.Name = "SpectrumSpecificMarkersControl";
            ((System.ComponentModel.ISupportInitialize)(this.gridControlLinked)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewLinked)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditBase)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlNonLinked)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridViewNonLinked)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
            this.tabcontrol.ResumeLayout(false);
            this.tabpageInspectraMarkers.ResumeLayout(false);
            this.tabpageInspectraLinkedMarkers.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraGrid.GridControl gridControlLinked;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewLinked;
        private DevExpress.XtraGrid.Columns.GridColumn colFundamentalLinked;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit spinEditBase;
        private DevExpress.XtraGrid.Columns.GridColumn colColorLinked;
        private DevExpress.XtraGrid.Columns.GridColumn colComparisonLinked;
        private DevExpress.XtraGrid.Columns.GridColumn colEnabledLinked;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit textEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox comboBoxEdit;
        private DevExpress.XtraGrid.GridControl gridControlNonLinked;
        private DevExpress.XtraGrid.Views.Grid.GridView gridViewNonLinked;
        private DevExpress.XtraGrid.Columns.GridColumn colFundamentalNonLinked;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn colColorNonLinked;
        private DevExpress.XtraGrid.Columns.GridColumn colComparisonNonLinked;
        private DevExpress.XtraGrid.Columns.GridColumn colEnabledNonLinked;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        private DevExpress.XtraGrid.Columns.GridColumn colMarkerNumberLinked;
        private DevExpress.XtraGrid.Columns.GridColumn colMarkerNameLinked;
        private DevExpress.XtraGrid.Columns.GridColumn colCollapsedLinked;
        private Crownwood.DotNetMagic.Controls.TabControl tabcontrol;
        private Crownwood.DotNetMagic.Controls.TabPage tabpageInspectraMarkers;
        private Crownwood.DotNetMagic.Controls.TabPage tabpageInspectraLinkedMarkers;
        private DevExpress.XtraGrid.Columns.GridColumn colCollapsedNonLinked;
        private DevExpress.XtraGrid.Columns.GridColumn colMarkerNumberNonLinked;
        private DevExpress.XtraGrid.Columns.GridColumn colMarkerNameNonLinked;
        private System.Windows.Forms.Label lbNoInspectra;
    }
}
