namespace qualelia.View.Orbit.Dialogs
{
    partial class FormGenerateTicks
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
            DevExpress.XtraGrid.Views.Grid.GridView gridViewTicks;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormGenerateTicks));
            this.colSignal = new DevExpress.XtraGrid.Columns.GridColumn();
            this.textEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.colPosition = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemSpinEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.gridControlTicks = new DevExpress.XtraGrid.GridControl();
            this.checkEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.gbTicks = new System.Windows.Forms.GroupBox();
            this.gbLabel = new System.Windows.Forms.GroupBox();
            this.lbStartValue = new System.Windows.Forms.Label();
            this.numUpDownStartValue = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.numDecimalPlaces = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.lbDecimalPlaces = new System.Windows.Forms.Label();
            this.tbTickLabel = new System.Windows.Forms.TextBox();
            this.rbUsePosition = new System.Windows.Forms.RadioButton();
            this.rbBaseName = new System.Windows.Forms.RadioButton();
            this.gbAmountRange = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.numericUpDownMinPos = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.lbAmount = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lbMin = new System.Windows.Forms.Label();
            this.numericUpDownMaxPos = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.numUpDownMaxGen = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.lbMax = new System.Windows.Forms.Label();
            this.numUpDownMinGen = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.numUpDownAmount = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOkay = new System.Windows.Forms.Button();
            gridViewTicks = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(gridViewTicks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlTicks)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.gbTicks.SuspendLayout();
            this.gbLabel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownStartValue)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDecimalPlaces)).BeginInit();
            this.gbAmountRange.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinPos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxPos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownMaxGen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownMinGen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownAmount)).BeginInit();
            this.SuspendLayout();
            // 
            // gridViewTicks
            // 
            gridViewTicks.Appearance.FocusedCell.BackColor = ((System.Drawing.Color)(resources.GetObject("gridViewTicks.Appearance.FocusedCell.BackColor")));
            gridViewTicks.Appearance.FocusedCell.ForeColor = ((System.Drawing.Color)(resources.GetObject("gridViewTicks.Appearance.FocusedCell.ForeColor")));
            gridViewTicks.Appearance.FocusedCell.Options.UseBackColor = true;
            gridViewTicks.Appearance.FocusedCell.Options.UseForeColor = true;
            gridViewTicks.Appearance.FocusedRow.BackColor = ((System.Drawing.Color)(resources.GetObject("gridViewTicks.Appearance.FocusedRow.BackColor")));
            gridViewTicks.Appearance.FocusedRow.ForeColor = ((System.Drawing.Color)(resources.GetObject("gridViewTicks.Appearance.FocusedRow.ForeColor")));
            gridViewTicks.Appearance.FocusedRow.Options.UseBackColor = true;
            gridViewTicks.Appearance.FocusedRow.Options.UseForeColor = true;
            gridViewTicks.Appearance.HideSelectionRow.BackColor = ((System.Drawing.Color)(resources.GetObject("gridViewTicks.Appearance.HideSelectionRow.BackColor")));
            gridViewTicks.Appearance.HideSelectionRow.ForeColor = ((System.Drawing.Color)(resources.GetObject("gridViewTicks.Appearance.HideSelectionRow.ForeColor")));
            gridViewTicks.Appearance.HideSelectionRow.Options.UseBackColor = true;
            gridViewTicks.Appearance.HideSelectionRow.Options.UseForeColor = true;
            gridViewTicks.Appearance.Row.BackColor = ((System.Drawing.Color)(resources.GetObject("gridViewTicks.Appearance.Row.BackColor")));
            gridViewTicks.Appearance.Row.ForeColor = ((System.Drawing.Color)(resources.GetObject("gridViewTicks.Appearance.Row.ForeColor")));
            gridViewTicks.Appearance.Row.Options.UseBackColor = true;
            gridViewTicks.Appearance.Row.Options.UseForeColor = true;
            gridViewTicks.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colSignal,
            this.colPosition});
            gridViewTicks.GridControl = this.gridControlTicks;
            gridViewTicks.Name = "gridViewTicks";
            gridViewTicks.OptionsBehavior.AutoPopulateColumns = false;
            gridViewTicks.OptionsBehavior.Editable = false;
            gridViewTicks.OptionsCustomization.AllowColumnMoving = false;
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
            gridViewTicks.OptionsView.ShowGroupPanel = false;
            gridViewTicks.OptionsView.ShowIndicator = false;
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
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.gbTicks);
            this.splitContainer1.Panel1.Controls.Add(this.gbLabel);
            this.splitContainer1.Panel1.Controls.Add(this.gbAmountRange);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.btnCancel);
            this.splitContainer1.Panel2.Controls.Add(this.btnOkay);
            // 
            // gbTicks
            // 
            this.gbTicks.Controls.Add(this.gridControlTicks);
            resources.ApplyResources(this.gbTicks, "gbTicks");
            this.gbTicks.Name = "gbTicks";
            this.gbTicks.TabStop = false;
            // 
            // gbLabel
            // 
            this.gbLabel.Controls.Add(this.lbStartValue);
            this.gbLabel.Controls.Add(this.numUpDownStartValue);
            this.gbLabel.Controls.Add(this.numDecimalPlaces);
            this.gbLabel.Controls.Add(this.lbDecimalPlaces);
            this.gbLabel.Controls.Add(this.tbTickLabel);
            this.gbLabel.Controls.Add(this.rbUsePosition);
            this.gbLabel.Controls.Add(this.rbBaseName);
            resources.ApplyResources(this.gbLabel, "gbLabel");
            this.gbLabel.Name = "gbLabel";
            this.gbLabel.TabStop = false;
            // 
            // lbStartValue
            // 
            resources.ApplyResources(this.lbStartValue, "lbStartValue");
            this.lbStartValue.Name = "lbStartValue";
            // 
            // numUpDownStartValue
            // 
            resources.ApplyResources(this.numUpDownStartValue, "numUpDownStartValue");
            this.numUpDownStartValue.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numUpDownStartValue.Minimum = new decimal(new int[] {
            10000,
            0,
            0,
            -2147483648});
            this.numUpDownStartValue.Name = "numUpDownStartValue";
            this.numUpDownStartValue.Notation = qualelia.Utilities.Forms.NotationType.Decimal;
            this.numUpDownStartValue.ValueChanged += new System.EventHandler(this.numUpDownStartValue_ValueChanged);
            // 
            // numDecimalPlaces
            // 
            resources.ApplyResources(this.numDecimalPlaces, "numDecimalPlaces");
            this.numDecimalPlaces.Maximum = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this.numDecimalPlaces.Name = "numDecimalPlaces";
            this.numDecimalPlaces.Notation = qualelia.Utilities.Forms.NotationType.Decimal;
            this.numDecimalPlaces.ValueChanged += new System.EventHandler(this.numDecimalPlaces_ValueChanged);
            // 
            // lbDecimalPlaces
            // 
            resources.ApplyResources(this.lbDecimalPlaces, "lbDecimalPlaces");
            this.lbDecimalPlaces.Name = "lbDecimalPlaces";
            // 
            // tbTickLabel
            // 
            resources.ApplyResources(this.tbTickLabel, "tbTickLabel");
            this.tbTickLabel.Name = "tbTickLabel";
            this.tbTickLabel.TextChanged += new System.EventHandler(this.tbTickLabel_TextChanged);
            // 
            // rbUsePosition
            // 
            resources.ApplyResources(this.rbUsePosition, "rbUsePosition");
            this.rbUsePosition.Name = "rbUsePosition";
            this.rbUsePosition.TabStop = true;
            this.rbUsePosition.UseVisualStyleBackColor = true;
            // 
            // rbBaseName
            // 
            resources.ApplyResources(this.rbBaseName, "rbBaseName");
            this.rbBaseName.Name = "rbBaseName";
            this.rbBaseName.TabStop = true;
            this.rbBaseName.UseVisualStyleBackColor = true;
            this.rbBaseName.CheckedChanged += new System.EventHandler(this.rbBaseName_CheckedChanged);
            // 
            // gbAmountRange
            // 
            this.gbAmountRange.Controls.Add(this.label3);
            this.gbAmountRange.Controls.Add(this.label4);
            this.gbAmountRange.Controls.Add(this.numericUpDownMinPos);
            this.gbAmountRange.Controls.Add(this.lbAmount);
            this.gbAmountRange.Controls.Add(this.label1);
            this.gbAmountRange.Controls.Add(this.label2);
            this.gbAmountRange.Controls.Add(this.lbMin);
            this.gbAmountRange.Controls.Add(this.numericUpDownMaxPos);
            this.gbAmountRange.Controls.Add(this.numUpDownMaxGen);
            this.gbAmountRange.Controls.Add(this.lbMax);
            this.gbAmountRange.Controls.Add(this.numUpDownMinGen);
            this.gbAmountRange.Controls.Add(this.numUpDownAmount);
            resources.ApplyResources(this.gbAmountRange, "gbAmountRange");
            this.gbAmountRange.Name = "gbAmountRange";
            this.gbAmountRange.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // numericUpDownMinPos
            // 
            resources.ApplyResources(this.numericUpDownMinPos, "numericUpDownMinPos");
            this.numericUpDownMinPos.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numericUpDownMinPos.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.numericUpDownMinPos.Name = "numericUpDownMinPos";
            this.numericUpDownMinPos.Notation = qualelia.Utilities.Forms.NotationType.Decimal;
            // 
            // lbAmount
            // 
            resources.ApplyResources(this.lbAmount, "lbAmount");
            this.lbAmount.Name = "lbAmount";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lbMin
            // 
            resources.ApplyResources(this.lbMin, "lbMin");
            this.lbMin.Name = "lbMin";
            // 
            // numericUpDownMaxPos
            // 
            resources.ApplyResources(this.numericUpDownMaxPos, "numericUpDownMaxPos");
            this.numericUpDownMaxPos.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numericUpDownMaxPos.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.numericUpDownMaxPos.Name = "numericUpDownMaxPos";
            this.numericUpDownMaxPos.Notation = qualelia.Utilities.Forms.NotationType.Decimal;
            // 
            // numUpDownMaxGen
            // 
            resources.ApplyResources(this.numUpDownMaxGen, "numUpDownMaxGen");
            this.numUpDownMaxGen.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numUpDownMaxGen.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.numUpDownMaxGen.Name = "numUpDownMaxGen";
            this.numUpDownMaxGen.Notation = qualelia.Utilities.Forms.NotationType.Decimal;
            this.numUpDownMaxGen.ValueChanged += new System.EventHandler(this.numUpDownMax_ValueChanged);
            this.numUpDownMaxGen.Validated += new System.EventHandler(this.numUpDownMaxGen_Validated);
            // 
            // lbMax
            // 
            resources.ApplyResources(this.lbMax, "lbMax");
            this.lbMax.Name = "lbMax";
            // 
            // numUpDownMinGen
            // 
            resources.ApplyResources(this.numUpDownMinGen, "numUpDownMinGen");
            this.numUpDownMinGen.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numUpDownMinGen.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.numUpDownMinGen.Name = "numUpDownMinGen";
            this.numUpDownMinGen.Notation = qualelia.Utilities.Forms.NotationType.Decimal;
            this.numUpDownMinGen.ValueChanged += new System.EventHandler(this.numUpDownMin_ValueChanged);
            this.numUpDownMinGen.Validated += new System.EventHandler(this.numUpDownMinGen_Validated);
            // 
            // numUpDownAmount
            // 
            resources.ApplyResources(this.numUpDownAmount, "numUpDownAmount");
            this.numUpDownAmount.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numUpDownAmount.Name = "numUpDownAmount";
            this.numUpDownAmount.Notation = qualelia.Utilities.Forms.NotationType.Decimal;
            this.numUpDownAmount.ValueChanged += new System.EventHandler(this.numUpDownAmount_ValueChanged);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOkay
            // 
            resources.ApplyResources(this.btnOkay, "btnOkay");
            this.btnOkay.Name = "btnOkay";
            this.btnOkay.UseVisualStyleBackColor = true;
            this.btnOkay.Click += new System.EventHandler(this.btnOkay_Click);
            // 
            // FormGenerateTicks
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "FormGenerateTicks";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(gridViewTicks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlTicks)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.gbTicks.ResumeLayout(false);
            this.gbLabel.ResumeLayout(false);
            this.gbLabel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownStartValue)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDecimalPlaces)).EndInit();
            this.gbAmountRange.ResumeLayout(false);
            this.gbAmountRange.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMinPos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMaxPos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownMaxGen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownMinGen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownAmount)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOkay;
        private System.Windows.Forms.Label lbMax;
        private System.Windows.Forms.Label lbMin;
        private System.Windows.Forms.Label lbAmount;
        private DevExpress.XtraGrid.GridControl gridControlTicks;
        private DevExpress.XtraGrid.Columns.GridColumn colSignal;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit textEdit;
        private DevExpress.XtraGrid.Columns.GridColumn colPosition;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit checkEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        private System.Windows.Forms.GroupBox gbLabel;
        private System.Windows.Forms.GroupBox gbAmountRange;
        private qualelia.Utilities.Forms.FormattedNumericUpDown numUpDownMaxGen;
        private qualelia.Utilities.Forms.FormattedNumericUpDown numUpDownMinGen;
        private qualelia.Utilities.Forms.FormattedNumericUpDown numUpDownAmount;
        private qualelia.Utilities.Forms.FormattedNumericUpDown numUpDownStartValue;
        private System.Windows.Forms.Label lbStartValue;
        private System.Windows.Forms.TextBox tbTickLabel;
        private System.Windows.Forms.RadioButton rbUsePosition;
        private System.Windows.Forms.RadioButton rbBaseName;
        private System.Windows.Forms.GroupBox gbTicks;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private qualelia.Utilities.Forms.FormattedNumericUpDown numericUpDownMinPos;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private qualelia.Utilities.Forms.FormattedNumericUpDown numericUpDownMaxPos;
        private qualelia.Utilities.Forms.FormattedNumericUpDown numDecimalPlaces;
        private System.Windows.Forms.Label lbDecimalPlaces;
    }
}
