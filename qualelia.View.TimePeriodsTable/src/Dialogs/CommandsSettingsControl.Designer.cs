using System.ComponentModel;

namespace qualelia.View.TimePeriodsTable.Dialogs
{
    partial class CommandsSettingsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandsSettingsControl));
            this.gbCommands = new System.Windows.Forms.GroupBox();
            this.cbAutoTriggerInvisibleTable = new System.Windows.Forms.CheckBox();
            this.comboAfterTimePeriod = new System.Windows.Forms.ComboBox();
            this.comboBeforeTimePeriod = new System.Windows.Forms.ComboBox();
            this.udAfterTimePeriod = new System.Windows.Forms.NumericUpDown();
            this.udBeforeTimePeriod = new System.Windows.Forms.NumericUpDown();
            this.lblAfterTimePeriod = new System.Windows.Forms.Label();
            this.lblBeforeTimePeriod = new System.Windows.Forms.Label();
            this.cbUseTimePeriodOffset = new System.Windows.Forms.CheckBox();
            this.cbCommandOnSelect = new System.Windows.Forms.CheckBox();
            this.btnDown = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnUp = new System.Windows.Forms.Button();
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colRule = new DevExpress.XtraGrid.Columns.GridColumn();
            this.btnRule = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.colViews = new DevExpress.XtraGrid.Columns.GridColumn();
            this.popupViews = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            this.colTrigger = new DevExpress.XtraGrid.Columns.GridColumn();
            this.comboAutoTrigger = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.colFocus = new DevExpress.XtraGrid.Columns.GridColumn();
            this.popupFocus = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            this.btnTrendOptions = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.cbCommandAll = new System.Windows.Forms.CheckBox();
            this.btnRemove = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.gbCommands.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udAfterTimePeriod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udBeforeTimePeriod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnRule)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupViews)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboAutoTrigger)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupFocus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnTrendOptions)).BeginInit();
            this.SuspendLayout();
            // 
            // gbCommands
            // 
            resources.ApplyResources(this.gbCommands, "gbCommands");
            this.gbCommands.Controls.Add(this.cbAutoTriggerInvisibleTable);
            this.gbCommands.Controls.Add(this.comboAfterTimePeriod);
            this.gbCommands.Controls.Add(this.comboBeforeTimePeriod);
            this.gbCommands.Controls.Add(this.udAfterTimePeriod);
            this.gbCommands.Controls.Add(this.udBeforeTimePeriod);
            this.gbCommands.Controls.Add(this.lblAfterTimePeriod);
            this.gbCommands.Controls.Add(this.lblBeforeTimePeriod);
            this.gbCommands.Controls.Add(this.cbUseTimePeriodOffset);
            this.gbCommands.Controls.Add(this.cbCommandOnSelect);
            this.gbCommands.Controls.Add(this.btnDown);
            this.gbCommands.Controls.Add(this.btnAdd);
            this.gbCommands.Controls.Add(this.btnUp);
            this.gbCommands.Controls.Add(this.gridControl);
            this.gbCommands.Controls.Add(this.cbCommandAll);
            this.gbCommands.Controls.Add(this.btnRemove);
            this.gbCommands.Name = "gbCommands";
            this.gbCommands.TabStop = false;
            // 
            // cbAutoTriggerInvisibleTable
            // 
            resources.ApplyResources(this.cbAutoTriggerInvisibleTable, "cbAutoTriggerInvisibleTable");
            this.cbAutoTriggerInvisibleTable.Name = "cbAutoTriggerInvisibleTable";
            this.cbAutoTriggerInvisibleTable.UseVisualStyleBackColor = true;
            // 
            // comboAfterTimePeriod
            // 
            this.comboAfterTimePeriod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboAfterTimePeriod.FormattingEnabled = true;
            this.comboAfterTimePeriod.Items.AddRange(new object[] {
            resources.GetString("comboAfterTimePeriod.Items"),
            resources.GetString("comboAfterTimePeriod.Items1"),
            resources.GetString("comboAfterTimePeriod.Items2"),
            resources.GetString("comboAfterTimePeriod.Items3"),
            resources.GetString("comboAfterTimePeriod.Items4")});
            resources.ApplyResources(this.comboAfterTimePeriod, "comboAfterTimePeriod");
            this.comboAfterTimePeriod.Name = "comboAfterTimePeriod";
            this.comboAfterTimePeriod.SelectedIndexChanged += new System.EventHandler(this.comboAfterTimePeriod_SelectedIndexChanged);
            // 
            // comboBeforeTimePeriod
            // 
            this.comboBeforeTimePeriod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBeforeTimePeriod.FormattingEnabled = true;
            this.comboBeforeTimePeriod.Items.AddRange(new object[] {
            resources.GetString("comboBeforeTimePeriod.Items"),
            resources.GetString("comboBeforeTimePeriod.Items1"),
            resources.GetString("comboBeforeTimePeriod.Items2"),
            resources.GetString("comboBeforeTimePeriod.Items3"),
            resources.GetString("comboBeforeTimePeriod.Items4")});
            resources.ApplyResources(this.comboBeforeTimePeriod, "comboBeforeTimePeriod");
            this.comboBeforeTimePeriod.Name = "comboBeforeTimePeriod";
            this.comboBeforeTimePeriod.SelectedIndexChanged += new System.EventHandler(this.comboBeforeTimePeriod_SelectedIndexChanged);
            // 
            // udAfterTimePeriod
            // 
            resources.ApplyResources(this.udAfterTimePeriod, "udAfterTimePeriod");
            this.udAfterTimePeriod.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.udAfterTimePeriod.Name = "udAfterTimePeriod";
            this.udAfterTimePeriod.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // udBeforeTimePeriod
            // 
            resources.ApplyResources(this.udBeforeTimePeriod, "udBeforeTimePeriod");
            this.udBeforeTimePeriod.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.udBeforeTimePeriod.Name = "udBeforeTimePeriod";
            this.udBeforeTimePeriod.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // lblAfterTimePeriod
            // 
            resources.ApplyResources(this.lblAfterTimePeriod, "lblAfterTimePeriod");
            this.lblAfterTimePeriod.Name = "lblAfterTimePeriod";
            // 
            // lblBeforeTimePeriod
            // 
            resources.ApplyResources(this.lblBeforeTimePeriod, "lblBeforeTimePeriod");
            this.lblBeforeTimePeriod.Name = "lblBeforeTimePeriod";
            // 
            // cbUseTimePeriodOffset
            // 
            resources.ApplyResources(this.cbUseTimePeriodOffset, "cbUseTimePeriodOffset");
            this.cbUseTimePeriodOffset.Name = "cbUseTimePeriodOffset";
            this.cbUseTimePeriodOffset.UseVisualStyleBackColor = true;
            this.cbUseTimePeriodOffset.CheckedChanged += new System.EventHandler(this.cbUseTimePeriodOffset_CheckedChanged);
            // 
            // cbCommandOnSelect
            // 
            resources.ApplyResources(this.cbCommandOnSelect, "cbCommandOnSelect");
            this.cbCommandOnSelect.Name = "cbCommandOnSelect";
            this.cbCommandOnSelect.UseVisualStyleBackColor = true;
            // 
            // btnDown
            // 
            resources.ApplyResources(this.btnDown, "btnDown");
            this.btnDown.Name = "btnDown";
            this.toolTip.SetToolTip(this.btnDown, resources.GetString("btnDown.ToolTip"));
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.toolTip.SetToolTip(this.btnAdd, resources.GetString("btnAdd.ToolTip"));
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnUp
            // 
            resources.ApplyResources(this.btnUp, "btnUp");
            this.btnUp.Name = "btnUp";
            this.toolTip.SetToolTip(this.btnUp, resources.GetString("btnUp.ToolTip"));
            this.btnUp.UseVisualStyleBackColor = true;
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // gridControl
            // 
            resources.ApplyResources(this.gridControl, "gridControl");
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.btnRule,
            this.popupViews,
            this.popupFocus,
            this.btnTrendOptions,
            this.comboAutoTrigger});
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            // 
            // gridView
            // 
            this.gridView.Appearance.FocusedCell.BackColor = System.Drawing.SystemColors.Highlight;
            this.gridView.Appearance.FocusedCell.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.gridView.Appearance.FocusedCell.Options.UseBackColor = true;
            this.gridView.Appearance.FocusedCell.Options.UseForeColor = true;
            this.gridView.Appearance.FocusedRow.BackColor = System.Drawing.SystemColors.Highlight;
            this.gridView.Appearance.FocusedRow.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.gridView.Appearance.FocusedRow.Options.UseBackColor = true;
            this.gridView.Appearance.FocusedRow.Options.UseForeColor = true;
            this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colRule,
            this.colViews,
            this.colTrigger,
            this.colFocus});
            this.gridView.GridControl = this.gridControl;
            this.gridView.Name = "gridView";
            this.gridView.OptionsCustomization.AllowFilter = false;
            this.gridView.OptionsCustomization.AllowGroup = false;
            this.gridView.OptionsCustomization.AllowSort = false;
            this.gridView.OptionsDetail.EnableMasterViewMode = false;
            this.gridView.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridView.OptionsFilter.AllowFilterEditor = false;
            this.gridView.OptionsFilter.AllowMRUFilterList = false;
            this.gridView.OptionsHint.ShowCellHints = false;
            this.gridView.OptionsMenu.EnableColumnMenu = false;
            this.gridView.OptionsMenu.EnableFooterMenu = false;
            this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gridView.OptionsSelection.UseIndicatorForSelection = false;
            this.gridView.OptionsView.ShowGroupPanel = false;
            this.gridView.OptionsView.ShowIndicator = false;
            this.gridView.CustomDrawEmptyForeground += new DevExpress.XtraGrid.Views.Base.CustomDrawEventHandler(this.gridView_CustomDrawEmptyForeground);
            this.gridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView_FocusedRowChanged);
            this.gridView.CustomColumnDisplayText += new DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler(this.gridView_CustomColumnDisplayText);
            // 
            // colRule
            // 
            resources.ApplyResources(this.colRule, "colRule");
            this.colRule.ColumnEdit = this.btnRule;
            this.colRule.FieldName = "DisplayName";
            this.colRule.Name = "colRule";
            // 
            // btnRule
            // 
            resources.ApplyResources(this.btnRule, "btnRule");
            this.btnRule.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.btnRule.Name = "btnRule";
            this.btnRule.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.btnRule.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.btnEdit_ButtonPressed);
            this.btnRule.DoubleClick += new System.EventHandler(this.btnEdit_DoubleClick);
            // 
            // colViews
            // 
            resources.ApplyResources(this.colViews, "colViews");
            this.colViews.ColumnEdit = this.popupViews;
            this.colViews.Name = "colViews";
            // 
            // popupViews
            // 
            resources.ApplyResources(this.popupViews, "popupViews");
            this.popupViews.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("popupViews.Buttons"))))});
            this.popupViews.Name = "popupViews";
            this.popupViews.ShowPopupCloseButton = false;
			// 
			// colTrigger
			// 
			this.colTrigger.AppearanceCell.Options.UseTextOptions = true;
			this.colTrigger.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			resources.ApplyResources(this.colTrigger, "colTrigger");
            this.colTrigger.ColumnEdit = this.comboAutoTrigger;
            this.colTrigger.FieldName = "AutoTriggerType";
            this.colTrigger.Name = "colTrigger";
            // 
			// comboAutoTrigger
			// 
			resources.ApplyResources(this.comboAutoTrigger, "comboAutoTrigger");
			this.comboAutoTrigger.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("comboAutoTrigger.Buttons"))))});
            this.comboAutoTrigger.Name = "comboAutoTrigger";
            this.comboAutoTrigger.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.comboAutoTrigger.CustomItemDisplayText += new DevExpress.XtraEditors.CustomItemDisplayTextEventHandler(this.comboAutoTrigger_CustomItemDisplayText);
            this.comboAutoTrigger.CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(this.comboAutoTrigger_CustomDisplayText);
			// 
			// colFocus
			// 
			resources.ApplyResources(this.colFocus, "colFocus");
            this.colFocus.ColumnEdit = this.popupFocus;
            this.colFocus.Name = "colFocus";
            // 
            // popupFocus
            // 
            resources.ApplyResources(this.popupFocus, "popupFocus");
            this.popupFocus.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("popupFocus.Buttons"))))});
            this.popupFocus.Name = "popupFocus";
            this.popupFocus.ShowPopupCloseButton = false;
            // 
            // btnTrendOptions
            // 
            resources.ApplyResources(this.btnTrendOptions, "btnTrendOptions");
            this.btnTrendOptions.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.btnTrendOptions.Name = "btnTrendOptions";
            this.btnTrendOptions.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // cbCommandAll
            // 
            resources.ApplyResources(this.cbCommandAll, "cbCommandAll");
            this.cbCommandAll.Name = "cbCommandAll";
            this.cbCommandAll.UseVisualStyleBackColor = true;
            this.cbCommandAll.CheckedChanged += new System.EventHandler(this.checkCommandAll_CheckedChanged);
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.Name = "btnRemove";
            this.toolTip.SetToolTip(this.btnRemove, resources.GetString("btnRemove.ToolTip"));
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // CommandsSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbCommands);
            this.Name = "CommandsSettingsControl";
            this.gbCommands.ResumeLayout(false);
            this.gbCommands.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udAfterTimePeriod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udBeforeTimePeriod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnRule)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupViews)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboAutoTrigger)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupFocus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnTrendOptions)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox gbCommands;
        private System.Windows.Forms.CheckBox cbCommandOnSelect;
        private System.Windows.Forms.Button btnDown;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.Button btnUp;
        private DevExpress.XtraGrid.GridControl gridControl;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView;
        private DevExpress.XtraGrid.Columns.GridColumn colRule;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit btnRule;
        private DevExpress.XtraGrid.Columns.GridColumn colViews;
        private DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit popupViews;
        private DevExpress.XtraGrid.Columns.GridColumn colTrigger;
        private DevExpress.XtraGrid.Columns.GridColumn colFocus;
        private DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit popupFocus;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit btnTrendOptions;
        private System.Windows.Forms.CheckBox cbCommandAll;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label lblAfterTimePeriod;
        private System.Windows.Forms.Label lblBeforeTimePeriod;
        private System.Windows.Forms.CheckBox cbUseTimePeriodOffset;
        private System.Windows.Forms.NumericUpDown udAfterTimePeriod;
        private System.Windows.Forms.NumericUpDown udBeforeTimePeriod;
        private System.Windows.Forms.ComboBox comboAfterTimePeriod;
        private System.Windows.Forms.ComboBox comboBeforeTimePeriod;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox comboAutoTrigger;
        private System.Windows.Forms.CheckBox cbAutoTriggerInvisibleTable;
    }
}
