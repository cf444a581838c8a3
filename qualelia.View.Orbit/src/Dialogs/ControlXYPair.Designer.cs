namespace qualelia.View.Orbit.Dialogs
{
    partial class ControlXYPair
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlXYPair));
            this.gbOverview = new System.Windows.Forms.GroupBox();
            this.gbAppearance = new System.Windows.Forms.GroupBox();
            this.lbTrackWidth = new System.Windows.Forms.Label();
            this.numUpDownDotSize = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.numUpDownTrackWidth = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.lbDotSize = new System.Windows.Forms.Label();
            this.gbData = new System.Windows.Forms.GroupBox();
            this.cbTrajectoryMode = new System.Windows.Forms.CheckBox();
            this.lbMs = new System.Windows.Forms.Label();
            this.radioEveryPeriod = new System.Windows.Forms.RadioButton();
            this.radioEverySample = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.lbYSignal = new System.Windows.Forms.Label();
            this.lbXSignal = new System.Windows.Forms.Label();
            this.cbySignal = new System.Windows.Forms.ComboBox();
            this.cbResetSignal = new System.Windows.Forms.ComboBox();
            this.cbxSignal = new System.Windows.Forms.ComboBox();
            this.cbEnableSignal = new System.Windows.Forms.ComboBox();
            this.lbTrackedValues = new System.Windows.Forms.Label();
            this.numUpDownPeriod = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.lbResetSignal = new System.Windows.Forms.Label();
            this.lbEnableSignal = new System.Windows.Forms.Label();
            this.numUpDownTrackedValues = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.gbGeneral = new System.Windows.Forms.GroupBox();
            this.numUpDownDrawPosition = new qualelia.Utilities.Forms.ImmediateNumericUpDown();
            this.lbDrawPosition = new System.Windows.Forms.Label();
            this.lbValueAxis = new System.Windows.Forms.Label();
            this.cbyAxis = new System.Windows.Forms.ComboBox();
            this.lbBaseAxis = new System.Windows.Forms.Label();
            this.cbColor = new System.Windows.Forms.ComboBox();
            this.cbxAxis = new System.Windows.Forms.ComboBox();
            this.lbBaseRange = new System.Windows.Forms.Label();
            this.lbColor = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.lbName = new System.Windows.Forms.Label();
            this.gbOverview.SuspendLayout();
            this.gbAppearance.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownDotSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownTrackWidth)).BeginInit();
            this.gbData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownPeriod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownTrackedValues)).BeginInit();
            this.gbGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownDrawPosition)).BeginInit();
            this.SuspendLayout();
            // 
            // gbOverview
            // 
            resources.ApplyResources(this.gbOverview, "gbOverview");
            this.gbOverview.Controls.Add(this.gbAppearance);
            this.gbOverview.Controls.Add(this.gbData);
            this.gbOverview.Controls.Add(this.gbGeneral);
            this.gbOverview.Name = "gbOverview";
            this.gbOverview.TabStop = false;
            // 
            // gbAppearance
            // 
            this.gbAppearance.Controls.Add(this.lbTrackWidth);
            this.gbAppearance.Controls.Add(this.numUpDownDotSize);
            this.gbAppearance.Controls.Add(this.numUpDownTrackWidth);
            this.gbAppearance.Controls.Add(this.lbDotSize);
            resources.ApplyResources(this.gbAppearance, "gbAppearance");
            this.gbAppearance.Name = "gbAppearance";
            this.gbAppearance.TabStop = false;
            // 
            // lbTrackWidth
            // 
            resources.ApplyResources(this.lbTrackWidth, "lbTrackWidth");
            this.lbTrackWidth.Name = "lbTrackWidth";
            // 
            // numUpDownDotSize
            // 
            resources.ApplyResources(this.numUpDownDotSize, "numUpDownDotSize");
            this.numUpDownDotSize.Name = "numUpDownDotSize";
            this.numUpDownDotSize.Notation = qualelia.Utilities.Forms.NotationType.None;
            this.numUpDownDotSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // numUpDownTrackWidth
            // 
            resources.ApplyResources(this.numUpDownTrackWidth, "numUpDownTrackWidth");
            this.numUpDownTrackWidth.Name = "numUpDownTrackWidth";
            this.numUpDownTrackWidth.Notation = qualelia.Utilities.Forms.NotationType.None;
            // 
            // lbDotSize
            // 
            resources.ApplyResources(this.lbDotSize, "lbDotSize");
            this.lbDotSize.Name = "lbDotSize";
            // 
            // gbData
            // 
            this.gbData.Controls.Add(this.cbTrajectoryMode);
            this.gbData.Controls.Add(this.lbMs);
            this.gbData.Controls.Add(this.radioEveryPeriod);
            this.gbData.Controls.Add(this.radioEverySample);
            this.gbData.Controls.Add(this.label1);
            this.gbData.Controls.Add(this.lbYSignal);
            this.gbData.Controls.Add(this.lbXSignal);
            this.gbData.Controls.Add(this.cbySignal);
            this.gbData.Controls.Add(this.cbResetSignal);
            this.gbData.Controls.Add(this.cbxSignal);
            this.gbData.Controls.Add(this.cbEnableSignal);
            this.gbData.Controls.Add(this.lbTrackedValues);
            this.gbData.Controls.Add(this.numUpDownPeriod);
            this.gbData.Controls.Add(this.lbResetSignal);
            this.gbData.Controls.Add(this.lbEnableSignal);
            this.gbData.Controls.Add(this.numUpDownTrackedValues);
            resources.ApplyResources(this.gbData, "gbData");
            this.gbData.Name = "gbData";
            this.gbData.TabStop = false;
            // 
            // cbTrajectoryMode
            // 
            resources.ApplyResources(this.cbTrajectoryMode, "cbTrajectoryMode");
            this.cbTrajectoryMode.Name = "cbTrajectoryMode";
            this.cbTrajectoryMode.UseVisualStyleBackColor = true;
            // 
            // lbMs
            // 
            resources.ApplyResources(this.lbMs, "lbMs");
            this.lbMs.Name = "lbMs";
            // 
            // radioEveryPeriod
            // 
            resources.ApplyResources(this.radioEveryPeriod, "radioEveryPeriod");
            this.radioEveryPeriod.Name = "radioEveryPeriod";
            this.radioEveryPeriod.TabStop = true;
            this.radioEveryPeriod.UseVisualStyleBackColor = true;
            // 
            // radioEverySample
            // 
            resources.ApplyResources(this.radioEverySample, "radioEverySample");
            this.radioEverySample.Name = "radioEverySample";
            this.radioEverySample.TabStop = true;
            this.radioEverySample.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lbYSignal
            // 
            resources.ApplyResources(this.lbYSignal, "lbYSignal");
            this.lbYSignal.Name = "lbYSignal";
            // 
            // lbXSignal
            // 
            resources.ApplyResources(this.lbXSignal, "lbXSignal");
            this.lbXSignal.Name = "lbXSignal";
            // 
            // cbySignal
            // 
            this.cbySignal.FormattingEnabled = true;
            resources.ApplyResources(this.cbySignal, "cbySignal");
            this.cbySignal.Name = "cbySignal";
            // 
            // cbResetSignal
            // 
            this.cbResetSignal.FormattingEnabled = true;
            resources.ApplyResources(this.cbResetSignal, "cbResetSignal");
            this.cbResetSignal.Name = "cbResetSignal";
            // 
            // cbxSignal
            // 
            this.cbxSignal.FormattingEnabled = true;
            resources.ApplyResources(this.cbxSignal, "cbxSignal");
            this.cbxSignal.Name = "cbxSignal";
            // 
            // cbEnableSignal
            // 
            this.cbEnableSignal.FormattingEnabled = true;
            resources.ApplyResources(this.cbEnableSignal, "cbEnableSignal");
            this.cbEnableSignal.Name = "cbEnableSignal";
            // 
            // lbTrackedValues
            // 
            resources.ApplyResources(this.lbTrackedValues, "lbTrackedValues");
            this.lbTrackedValues.Name = "lbTrackedValues";
            // 
            // numUpDownPeriod
            // 
            resources.ApplyResources(this.numUpDownPeriod, "numUpDownPeriod");
            this.numUpDownPeriod.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numUpDownPeriod.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numUpDownPeriod.Name = "numUpDownPeriod";
            this.numUpDownPeriod.Notation = qualelia.Utilities.Forms.NotationType.None;
            this.numUpDownPeriod.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lbResetSignal
            // 
            resources.ApplyResources(this.lbResetSignal, "lbResetSignal");
            this.lbResetSignal.Name = "lbResetSignal";
            // 
            // lbEnableSignal
            // 
            resources.ApplyResources(this.lbEnableSignal, "lbEnableSignal");
            this.lbEnableSignal.Name = "lbEnableSignal";
            // 
            // numUpDownTrackedValues
            // 
            resources.ApplyResources(this.numUpDownTrackedValues, "numUpDownTrackedValues");
            this.numUpDownTrackedValues.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numUpDownTrackedValues.Name = "numUpDownTrackedValues";
            this.numUpDownTrackedValues.Notation = qualelia.Utilities.Forms.NotationType.None;
            // 
            // gbGeneral
            // 
            this.gbGeneral.Controls.Add(this.numUpDownDrawPosition);
            this.gbGeneral.Controls.Add(this.lbDrawPosition);
            this.gbGeneral.Controls.Add(this.lbValueAxis);
            this.gbGeneral.Controls.Add(this.cbyAxis);
            this.gbGeneral.Controls.Add(this.lbBaseAxis);
            this.gbGeneral.Controls.Add(this.cbColor);
            this.gbGeneral.Controls.Add(this.cbxAxis);
            this.gbGeneral.Controls.Add(this.lbBaseRange);
            this.gbGeneral.Controls.Add(this.lbColor);
            this.gbGeneral.Controls.Add(this.tbName);
            this.gbGeneral.Controls.Add(this.lbName);
            resources.ApplyResources(this.gbGeneral, "gbGeneral");
            this.gbGeneral.Name = "gbGeneral";
            this.gbGeneral.TabStop = false;
            // 
            // numUpDownDrawPosition
            // 
            resources.ApplyResources(this.numUpDownDrawPosition, "numUpDownDrawPosition");
            this.numUpDownDrawPosition.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numUpDownDrawPosition.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.numUpDownDrawPosition.Name = "numUpDownDrawPosition";
            this.numUpDownDrawPosition.ValueChanged += new System.EventHandler(this.numDrawPosition_ValueChanged);
            // 
            // lbDrawPosition
            // 
            resources.ApplyResources(this.lbDrawPosition, "lbDrawPosition");
            this.lbDrawPosition.Name = "lbDrawPosition";
            // 
            // lbValueAxis
            // 
            resources.ApplyResources(this.lbValueAxis, "lbValueAxis");
            this.lbValueAxis.Name = "lbValueAxis";
            // 
            // cbyAxis
            // 
            this.cbyAxis.FormattingEnabled = true;
            resources.ApplyResources(this.cbyAxis, "cbyAxis");
            this.cbyAxis.Name = "cbyAxis";
            // 
            // lbBaseAxis
            // 
            resources.ApplyResources(this.lbBaseAxis, "lbBaseAxis");
            this.lbBaseAxis.Name = "lbBaseAxis";
            // 
            // cbColor
            // 
            this.cbColor.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbColor.FormattingEnabled = true;
            resources.ApplyResources(this.cbColor, "cbColor");
            this.cbColor.Name = "cbColor";
            // 
            // cbxAxis
            // 
            this.cbxAxis.FormattingEnabled = true;
            resources.ApplyResources(this.cbxAxis, "cbxAxis");
            this.cbxAxis.Name = "cbxAxis";
            this.cbxAxis.SelectedIndexChanged += new System.EventHandler(this.cbxAxis_SelectedIndexChanged);
            // 
            // lbBaseRange
            // 
            resources.ApplyResources(this.lbBaseRange, "lbBaseRange");
            this.lbBaseRange.Name = "lbBaseRange";
            // 
            // lbColor
            // 
            resources.ApplyResources(this.lbColor, "lbColor");
            this.lbColor.Name = "lbColor";
            // 
            // tbName
            // 
            resources.ApplyResources(this.tbName, "tbName");
            this.tbName.Name = "tbName";
            this.tbName.TextChanged += new System.EventHandler(this.tbName_TextChanged);
            // 
            // lbName
            // 
            resources.ApplyResources(this.lbName, "lbName");
            this.lbName.Name = "lbName";
            // 
            // ControlXYPair
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbOverview);
            this.Name = "ControlXYPair";
            this.gbOverview.ResumeLayout(false);
            this.gbAppearance.ResumeLayout(false);
            this.gbAppearance.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownDotSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownTrackWidth)).EndInit();
            this.gbData.ResumeLayout(false);
            this.gbData.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownPeriod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownTrackedValues)).EndInit();
            this.gbGeneral.ResumeLayout(false);
            this.gbGeneral.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownDrawPosition)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
