namespace qualelia.View.TimePeriodsTable.Dialogs
{
	partial class GeneralSettingsControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralSettingsControl));
			this.gbGeneral = new System.Windows.Forms.GroupBox();
			this.lblMaxIdleTime = new System.Windows.Forms.Label();
			this.udMaxIdleTime = new System.Windows.Forms.NumericUpDown();
			this.cbUseMaxIdleTime = new System.Windows.Forms.CheckBox();
			this.cbAutoSelectNewRow = new System.Windows.Forms.CheckBox();
			this.cbShowSignalTree = new System.Windows.Forms.CheckBox();
			this.cbAutoClearFilter = new System.Windows.Forms.CheckBox();
			this.lblMaxQueryRowCount = new System.Windows.Forms.Label();
			this.udMaxQueryRows = new System.Windows.Forms.NumericUpDown();
			this.lblMaxLiveRowCount = new System.Windows.Forms.Label();
			this.udMaxLiveRows = new System.Windows.Forms.NumericUpDown();
			this.gbGrouping = new System.Windows.Forms.GroupBox();
			this.cbUseGrouping = new System.Windows.Forms.CheckBox();
			this.cbGroupColumns = new System.Windows.Forms.ComboBox();
			this.gbLiveTimePeriods = new System.Windows.Forms.GroupBox();
			this.cbAutoSelectAll = new System.Windows.Forms.CheckBox();
			this.pnlTree = new System.Windows.Forms.Panel();
			this.gbGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMaxIdleTime)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udMaxQueryRows)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udMaxLiveRows)).BeginInit();
			this.gbGrouping.SuspendLayout();
			this.gbLiveTimePeriods.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbGeneral
			// 
			this.gbGeneral.Controls.Add(this.lblMaxIdleTime);
			this.gbGeneral.Controls.Add(this.udMaxIdleTime);
			this.gbGeneral.Controls.Add(this.cbUseMaxIdleTime);
			this.gbGeneral.Controls.Add(this.cbAutoSelectNewRow);
			this.gbGeneral.Controls.Add(this.cbShowSignalTree);
			this.gbGeneral.Controls.Add(this.cbAutoClearFilter);
			this.gbGeneral.Controls.Add(this.lblMaxQueryRowCount);
			this.gbGeneral.Controls.Add(this.udMaxQueryRows);
			this.gbGeneral.Controls.Add(this.lblMaxLiveRowCount);
			this.gbGeneral.Controls.Add(this.udMaxLiveRows);
			resources.ApplyResources(this.gbGeneral, "gbGeneral");
			this.gbGeneral.Name = "gbGeneral";
			this.gbGeneral.TabStop = false;
			// 
			// lblMaxIdleTime
			// 
			resources.ApplyResources(this.lblMaxIdleTime, "lblMaxIdleTime");
			this.lblMaxIdleTime.Name = "lblMaxIdleTime";
			// 
			// udMaxIdleTime
			// 
			resources.ApplyResources(this.udMaxIdleTime, "udMaxIdleTime");
			this.udMaxIdleTime.Maximum = new decimal(new int[] {
            6000,
            0,
            0,
            0});
			this.udMaxIdleTime.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.udMaxIdleTime.Name = "udMaxIdleTime";
			this.udMaxIdleTime.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
			// 
			// cbUseMaxIdleTime
			// 
			resources.ApplyResources(this.cbUseMaxIdleTime, "cbUseMaxIdleTime");
			this.cbUseMaxIdleTime.Name = "cbUseMaxIdleTime";
			this.cbUseMaxIdleTime.UseVisualStyleBackColor = true;
			this.cbUseMaxIdleTime.CheckStateChanged += new System.EventHandler(this.cbUseMaxIdleTime_CheckStateChanged);
			// 
			// cbAutoSelectNewRow
			// 
			resources.ApplyResources(this.cbAutoSelectNewRow, "cbAutoSelectNewRow");
			this.cbAutoSelectNewRow.Name = "cbAutoSelectNewRow";
			this.cbAutoSelectNewRow.UseVisualStyleBackColor = true;
			// 
			// cbShowSignalTree
			// 
			resources.ApplyResources(this.cbShowSignalTree, "cbShowSignalTree");
			this.cbShowSignalTree.Name = "cbShowSignalTree";
			this.cbShowSignalTree.UseVisualStyleBackColor = true;
			// 
			// cbAutoClearFilter
			// 
			resources.ApplyResources(this.cbAutoClearFilter, "cbAutoClearFilter");
			this.cbAutoClearFilter.Name = "cbAutoClearFilter";
			this.cbAutoClearFilter.UseVisualStyleBackColor = true;
			// 
			// lblMaxQueryRowCount
			// 
			resources.ApplyResources(this.lblMaxQueryRowCount, "lblMaxQueryRowCount");
			this.lblMaxQueryRowCount.Name = "lblMaxQueryRowCount";
			// 
			// udMaxQueryRows
			// 
			this.udMaxQueryRows.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
			resources.ApplyResources(this.udMaxQueryRows, "udMaxQueryRows");
			this.udMaxQueryRows.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
			this.udMaxQueryRows.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.udMaxQueryRows.Name = "udMaxQueryRows";
			this.udMaxQueryRows.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
			// 
			// lblMaxLiveRowCount
			// 
			resources.ApplyResources(this.lblMaxLiveRowCount, "lblMaxLiveRowCount");
			this.lblMaxLiveRowCount.Name = "lblMaxLiveRowCount";
			// 
			// udMaxLiveRows
			// 
			this.udMaxLiveRows.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
			resources.ApplyResources(this.udMaxLiveRows, "udMaxLiveRows");
			this.udMaxLiveRows.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.udMaxLiveRows.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.udMaxLiveRows.Name = "udMaxLiveRows";
			this.udMaxLiveRows.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
			// 
			// gbGrouping
			// 
			this.gbGrouping.BackColor = System.Drawing.SystemColors.Control;
			this.gbGrouping.Controls.Add(this.cbUseGrouping);
			this.gbGrouping.Controls.Add(this.cbGroupColumns);
			resources.ApplyResources(this.gbGrouping, "gbGrouping");
			this.gbGrouping.Name = "gbGrouping";
			this.gbGrouping.TabStop = false;
			// 
			// cbUseGrouping
			// 
			resources.ApplyResources(this.cbUseGrouping, "cbUseGrouping");
			this.cbUseGrouping.Name = "cbUseGrouping";
			this.cbUseGrouping.UseVisualStyleBackColor = true;
			this.cbUseGrouping.CheckedChanged += new System.EventHandler(this.cbUseGrouping_CheckedChanged);
			// 
			// cbGroupColumns
			// 
			resources.ApplyResources(this.cbGroupColumns, "cbGroupColumns");
			this.cbGroupColumns.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbGroupColumns.FormattingEnabled = true;
			this.cbGroupColumns.Name = "cbGroupColumns";
			// 
			// gbLiveTimePeriods
			// 
			this.gbLiveTimePeriods.Controls.Add(this.cbAutoSelectAll);
			this.gbLiveTimePeriods.Controls.Add(this.pnlTree);
			resources.ApplyResources(this.gbLiveTimePeriods, "gbLiveTimePeriods");
			this.gbLiveTimePeriods.Name = "gbLiveTimePeriods";
			this.gbLiveTimePeriods.TabStop = false;
			// 
			// cbAutoSelectAll
			// 
			resources.ApplyResources(this.cbAutoSelectAll, "cbAutoSelectAll");
			this.cbAutoSelectAll.Name = "cbAutoSelectAll";
			this.cbAutoSelectAll.UseVisualStyleBackColor = true;
			this.cbAutoSelectAll.CheckedChanged += new System.EventHandler(this.cbAutoSelectAll_CheckedChanged);
			// 
			// pnlTree
			// 
			resources.ApplyResources(this.pnlTree, "pnlTree");
			this.pnlTree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlTree.Name = "pnlTree";
			// 
			// GeneralSettingsControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gbLiveTimePeriods);
			this.Controls.Add(this.gbGrouping);
			this.Controls.Add(this.gbGeneral);
			this.Name = "GeneralSettingsControl";
			this.gbGeneral.ResumeLayout(false);
			this.gbGeneral.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udMaxIdleTime)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udMaxQueryRows)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udMaxLiveRows)).EndInit();
			this.gbGrouping.ResumeLayout(false);
			this.gbGrouping.PerformLayout();
			this.gbLiveTimePeriods.ResumeLayout(false);
			this.gbLiveTimePeriods.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.GroupBox gbGeneral;
		private System.Windows.Forms.CheckBox cbShowSignalTree;
		private System.Windows.Forms.CheckBox cbAutoClearFilter;
		private System.Windows.Forms.Label lblMaxQueryRowCount;
		private System.Windows.Forms.NumericUpDown udMaxQueryRows;
		private System.Windows.Forms.Label lblMaxLiveRowCount;
		private System.Windows.Forms.NumericUpDown udMaxLiveRows;
		private System.Windows.Forms.GroupBox gbGrouping;
		private System.Windows.Forms.GroupBox gbLiveTimePeriods;
		private System.Windows.Forms.CheckBox cbAutoSelectAll;
		private System.Windows.Forms.Panel pnlTree;
		private System.Windows.Forms.ComboBox cbGroupColumns;
		private System.Windows.Forms.CheckBox cbUseGrouping;
		private System.Windows.Forms.CheckBox cbAutoSelectNewRow;
        private System.Windows.Forms.CheckBox cbUseMaxIdleTime;
        private System.Windows.Forms.NumericUpDown udMaxIdleTime;
        private System.Windows.Forms.Label lblMaxIdleTime;
	}
}
