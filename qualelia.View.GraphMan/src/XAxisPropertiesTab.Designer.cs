namespace qualelia.View.GraphMan
{
	partial class XAxisPropertiesTab
	{
		#region Vom Komponenten-Designer generierter Code

		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit einem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XAxisPropertiesTab));
            this.label1 = new System.Windows.Forms.Label();
            this.tbTimeRange = new System.Windows.Forms.TextBox();
            this.lblSeconds = new System.Windows.Forms.Label();
            this.ckButtons = new System.Windows.Forms.CheckBox();
            this.ckDate = new System.Windows.Forms.CheckBox();
            this.pbSmall = new System.Windows.Forms.PictureBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dtAbsSmall = new System.Windows.Forms.DateTimePicker();
            this.lblAbsSmall = new System.Windows.Forms.Label();
            this.spAbsSmall = new System.Windows.Forms.NumericUpDown();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.spFactorSmall = new System.Windows.Forms.NumericUpDown();
            this.rbAbsSmall = new System.Windows.Forms.RadioButton();
            this.rbRelSmall = new System.Windows.Forms.RadioButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.dtAbsLarge = new System.Windows.Forms.DateTimePicker();
            this.lblAbsLarge = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.spAbsLarge = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.spFactorLarge = new System.Windows.Forms.NumericUpDown();
            this.rbAbsLarge = new System.Windows.Forms.RadioButton();
            this.rbRelLarge = new System.Windows.Forms.RadioButton();
            this.pbLarge = new System.Windows.Forms.PictureBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.label5 = new System.Windows.Forms.Label();
            this.spZoomFactor = new System.Windows.Forms.NumericUpDown();
            this.pbZoom = new System.Windows.Forms.PictureBox();
            this.ckTwoDigitYears = new System.Windows.Forms.CheckBox();
            this.cbPauseTemp = new System.Windows.Forms.ComboBox();
            this.ckPause = new System.Windows.Forms.CheckBox();
            this.cbTimeUnit = new System.Windows.Forms.ComboBox();
            this.pnlTime = new System.Windows.Forms.Panel();
            this.rbTimeFixed = new System.Windows.Forms.RadioButton();
            this.rbTimeScrolling = new System.Windows.Forms.RadioButton();
            this.label10 = new System.Windows.Forms.Label();
            this.pnlLength = new System.Windows.Forms.Panel();
            this.spIncrementLength = new System.Windows.Forms.NumericUpDown();
            this.lbLength4 = new System.Windows.Forms.Label();
            this.rbLengthFixedIncrement = new System.Windows.Forms.RadioButton();
            this.rbLengthFixedScroll = new System.Windows.Forms.RadioButton();
            this.rbLengthFixedIncrease = new System.Windows.Forms.RadioButton();
            this.rbLengthFixedClear = new System.Windows.Forms.RadioButton();
            this.rbLengthScrolling = new System.Windows.Forms.RadioButton();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.udLengthGap = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.tbLengthUnit = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbLengthRange = new System.Windows.Forms.TextBox();
            this.lblLengthUnit = new System.Windows.Forms.Label();
            this.pnlCommon = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pbSmall)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spAbsSmall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spFactorSmall)).BeginInit();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spAbsLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spFactorLarge)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLarge)).BeginInit();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spZoomFactor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbZoom)).BeginInit();
            this.pnlTime.SuspendLayout();
            this.pnlLength.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spIncrementLength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udLengthGap)).BeginInit();
            this.pnlCommon.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbTimeRange
            // 
            resources.ApplyResources(this.tbTimeRange, "tbTimeRange");
            this.tbTimeRange.Name = "tbTimeRange";
            // 
            // lblSeconds
            // 
            resources.ApplyResources(this.lblSeconds, "lblSeconds");
            this.lblSeconds.Name = "lblSeconds";
            // 
            // ckButtons
            // 
            resources.ApplyResources(this.ckButtons, "ckButtons");
            this.ckButtons.Name = "ckButtons";
            // 
            // ckDate
            // 
            resources.ApplyResources(this.ckDate, "ckDate");
            this.ckDate.Name = "ckDate";
            // 
            // pbSmall
            // 
            resources.ApplyResources(this.pbSmall, "pbSmall");
            this.pbSmall.Name = "pbSmall";
            this.pbSmall.TabStop = false;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.dtAbsSmall);
            this.panel1.Controls.Add(this.lblAbsSmall);
            this.panel1.Controls.Add(this.spAbsSmall);
            this.panel1.Controls.Add(this.pictureBox1);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.spFactorSmall);
            this.panel1.Controls.Add(this.rbAbsSmall);
            this.panel1.Controls.Add(this.rbRelSmall);
            this.panel1.Controls.Add(this.pbSmall);
            this.panel1.Name = "panel1";
            // 
            // dtAbsSmall
            // 
            this.dtAbsSmall.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            resources.ApplyResources(this.dtAbsSmall, "dtAbsSmall");
            this.dtAbsSmall.Name = "dtAbsSmall";
            this.dtAbsSmall.ShowUpDown = true;
            this.dtAbsSmall.Value = new System.DateTime(2010, 10, 19, 0, 10, 0, 0);
            // 
            // lblAbsSmall
            // 
            resources.ApplyResources(this.lblAbsSmall, "lblAbsSmall");
            this.lblAbsSmall.Name = "lblAbsSmall";
            // 
            // spAbsSmall
            // 
            this.spAbsSmall.DecimalPlaces = 3;
            this.spAbsSmall.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this.spAbsSmall, "spAbsSmall");
            this.spAbsSmall.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.spAbsSmall.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.spAbsSmall.Name = "spAbsSmall";
            this.spAbsSmall.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // spFactorSmall
            // 
            this.spFactorSmall.DecimalPlaces = 2;
            this.spFactorSmall.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this.spFactorSmall, "spFactorSmall");
            this.spFactorSmall.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.spFactorSmall.Name = "spFactorSmall";
            this.spFactorSmall.Value = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            // 
            // rbAbsSmall
            // 
            resources.ApplyResources(this.rbAbsSmall, "rbAbsSmall");
            this.rbAbsSmall.Name = "rbAbsSmall";
            this.rbAbsSmall.TabStop = true;
            this.rbAbsSmall.UseVisualStyleBackColor = true;
            // 
            // rbRelSmall
            // 
            resources.ApplyResources(this.rbRelSmall, "rbRelSmall");
            this.rbRelSmall.Name = "rbRelSmall";
            this.rbRelSmall.TabStop = true;
            this.rbRelSmall.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.dtAbsLarge);
            this.panel2.Controls.Add(this.lblAbsLarge);
            this.panel2.Controls.Add(this.pictureBox2);
            this.panel2.Controls.Add(this.spAbsLarge);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Controls.Add(this.spFactorLarge);
            this.panel2.Controls.Add(this.rbAbsLarge);
            this.panel2.Controls.Add(this.rbRelLarge);
            this.panel2.Controls.Add(this.pbLarge);
            this.panel2.Name = "panel2";
            // 
            // dtAbsLarge
            // 
            this.dtAbsLarge.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            resources.ApplyResources(this.dtAbsLarge, "dtAbsLarge");
            this.dtAbsLarge.Name = "dtAbsLarge";
            this.dtAbsLarge.ShowUpDown = true;
            this.dtAbsLarge.Value = new System.DateTime(2010, 10, 19, 0, 10, 0, 0);
            // 
            // lblAbsLarge
            // 
            resources.ApplyResources(this.lblAbsLarge, "lblAbsLarge");
            this.lblAbsLarge.Name = "lblAbsLarge";
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // spAbsLarge
            // 
            this.spAbsLarge.DecimalPlaces = 3;
            resources.ApplyResources(this.spAbsLarge, "spAbsLarge");
            this.spAbsLarge.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.spAbsLarge.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spAbsLarge.Name = "spAbsLarge";
            this.spAbsLarge.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // spFactorLarge
            // 
            this.spFactorLarge.DecimalPlaces = 2;
            this.spFactorLarge.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this.spFactorLarge, "spFactorLarge");
            this.spFactorLarge.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.spFactorLarge.Name = "spFactorLarge";
            this.spFactorLarge.Value = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            // 
            // rbAbsLarge
            // 
            resources.ApplyResources(this.rbAbsLarge, "rbAbsLarge");
            this.rbAbsLarge.Name = "rbAbsLarge";
            this.rbAbsLarge.TabStop = true;
            this.rbAbsLarge.UseVisualStyleBackColor = true;
            // 
            // rbRelLarge
            // 
            resources.ApplyResources(this.rbRelLarge, "rbRelLarge");
            this.rbRelLarge.Name = "rbRelLarge";
            this.rbRelLarge.TabStop = true;
            this.rbRelLarge.UseVisualStyleBackColor = true;
            // 
            // pbLarge
            // 
            resources.ApplyResources(this.pbLarge, "pbLarge");
            this.pbLarge.Name = "pbLarge";
            this.pbLarge.TabStop = false;
            // 
            // panel3
            // 
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Controls.Add(this.pictureBox3);
            this.panel3.Controls.Add(this.label5);
            this.panel3.Controls.Add(this.spZoomFactor);
            this.panel3.Controls.Add(this.pbZoom);
            this.panel3.Name = "panel3";
            // 
            // pictureBox3
            // 
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // spZoomFactor
            // 
            this.spZoomFactor.DecimalPlaces = 2;
            this.spZoomFactor.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            resources.ApplyResources(this.spZoomFactor, "spZoomFactor");
            this.spZoomFactor.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.spZoomFactor.Minimum = new decimal(new int[] {
            101,
            0,
            0,
            131072});
            this.spZoomFactor.Name = "spZoomFactor";
            this.spZoomFactor.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // pbZoom
            // 
            resources.ApplyResources(this.pbZoom, "pbZoom");
            this.pbZoom.Name = "pbZoom";
            this.pbZoom.TabStop = false;
            // 
            // ckTwoDigitYears
            // 
            resources.ApplyResources(this.ckTwoDigitYears, "ckTwoDigitYears");
            this.ckTwoDigitYears.Name = "ckTwoDigitYears";
            // 
            // cbPauseTemp
            // 
            this.cbPauseTemp.FormattingEnabled = true;
            resources.ApplyResources(this.cbPauseTemp, "cbPauseTemp");
            this.cbPauseTemp.Name = "cbPauseTemp";
            // 
            // ckPause
            // 
            resources.ApplyResources(this.ckPause, "ckPause");
            this.ckPause.Name = "ckPause";
            this.ckPause.UseVisualStyleBackColor = true;
            // 
            // cbTimeUnit
            // 
            this.cbTimeUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTimeUnit.FormattingEnabled = true;
            this.cbTimeUnit.Items.AddRange(new object[] {
            resources.GetString("cbTimeUnit.Items"),
            resources.GetString("cbTimeUnit.Items1"),
            resources.GetString("cbTimeUnit.Items2"),
            resources.GetString("cbTimeUnit.Items3")});
            resources.ApplyResources(this.cbTimeUnit, "cbTimeUnit");
            this.cbTimeUnit.Name = "cbTimeUnit";
            this.cbTimeUnit.SelectedIndexChanged += new System.EventHandler(this.cbUnit_SelectedIndexChanged);
            // 
            // pnlTime
            // 
            this.pnlTime.Controls.Add(this.rbTimeFixed);
            this.pnlTime.Controls.Add(this.rbTimeScrolling);
            this.pnlTime.Controls.Add(this.label10);
            this.pnlTime.Controls.Add(this.label1);
            this.pnlTime.Controls.Add(this.lblSeconds);
            this.pnlTime.Controls.Add(this.tbTimeRange);
            this.pnlTime.Controls.Add(this.cbTimeUnit);
            this.pnlTime.Controls.Add(this.ckDate);
            this.pnlTime.Controls.Add(this.ckTwoDigitYears);
            resources.ApplyResources(this.pnlTime, "pnlTime");
            this.pnlTime.Name = "pnlTime";
            // 
            // rbTimeFixed
            // 
            resources.ApplyResources(this.rbTimeFixed, "rbTimeFixed");
            this.rbTimeFixed.Name = "rbTimeFixed";
            this.rbTimeFixed.TabStop = true;
            this.rbTimeFixed.UseVisualStyleBackColor = true;
            // 
            // rbTimeScrolling
            // 
            resources.ApplyResources(this.rbTimeScrolling, "rbTimeScrolling");
            this.rbTimeScrolling.Name = "rbTimeScrolling";
            this.rbTimeScrolling.TabStop = true;
            this.rbTimeScrolling.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // pnlLength
            // 
            this.pnlLength.Controls.Add(this.spIncrementLength);
            this.pnlLength.Controls.Add(this.lbLength4);
            this.pnlLength.Controls.Add(this.rbLengthFixedIncrement);
            this.pnlLength.Controls.Add(this.rbLengthFixedScroll);
            this.pnlLength.Controls.Add(this.rbLengthFixedIncrease);
            this.pnlLength.Controls.Add(this.rbLengthFixedClear);
            this.pnlLength.Controls.Add(this.rbLengthScrolling);
            this.pnlLength.Controls.Add(this.label9);
            this.pnlLength.Controls.Add(this.label8);
            this.pnlLength.Controls.Add(this.udLengthGap);
            this.pnlLength.Controls.Add(this.label7);
            this.pnlLength.Controls.Add(this.tbLengthUnit);
            this.pnlLength.Controls.Add(this.label6);
            this.pnlLength.Controls.Add(this.label2);
            this.pnlLength.Controls.Add(this.tbLengthRange);
            this.pnlLength.Controls.Add(this.lblLengthUnit);
            resources.ApplyResources(this.pnlLength, "pnlLength");
            this.pnlLength.Name = "pnlLength";
            // 
            // spIncrementLength
            // 
            resources.ApplyResources(this.spIncrementLength, "spIncrementLength");
            this.spIncrementLength.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.spIncrementLength.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.spIncrementLength.Name = "spIncrementLength";
            this.spIncrementLength.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // lbLength4
            // 
            resources.ApplyResources(this.lbLength4, "lbLength4");
            this.lbLength4.Name = "lbLength4";
            // 
            // rbLengthFixedIncrement
            // 
            resources.ApplyResources(this.rbLengthFixedIncrement, "rbLengthFixedIncrement");
            this.rbLengthFixedIncrement.Name = "rbLengthFixedIncrement";
            this.rbLengthFixedIncrement.TabStop = true;
            this.rbLengthFixedIncrement.UseVisualStyleBackColor = true;
            // 
            // rbLengthFixedScroll
            // 
            resources.ApplyResources(this.rbLengthFixedScroll, "rbLengthFixedScroll");
            this.rbLengthFixedScroll.Name = "rbLengthFixedScroll";
            this.rbLengthFixedScroll.TabStop = true;
            this.rbLengthFixedScroll.Tag = "";
            this.rbLengthFixedScroll.UseVisualStyleBackColor = true;
            // 
            // rbLengthFixedIncrease
            // 
            resources.ApplyResources(this.rbLengthFixedIncrease, "rbLengthFixedIncrease");
            this.rbLengthFixedIncrease.Name = "rbLengthFixedIncrease";
            this.rbLengthFixedIncrease.TabStop = true;
            this.rbLengthFixedIncrease.Tag = "";
            this.rbLengthFixedIncrease.UseVisualStyleBackColor = true;
            // 
            // rbLengthFixedClear
            // 
            resources.ApplyResources(this.rbLengthFixedClear, "rbLengthFixedClear");
            this.rbLengthFixedClear.Name = "rbLengthFixedClear";
            this.rbLengthFixedClear.TabStop = true;
            this.rbLengthFixedClear.Tag = "";
            this.rbLengthFixedClear.UseVisualStyleBackColor = true;
            // 
            // rbLengthScrolling
            // 
            resources.ApplyResources(this.rbLengthScrolling, "rbLengthScrolling");
            this.rbLengthScrolling.Name = "rbLengthScrolling";
            this.rbLengthScrolling.TabStop = true;
            this.rbLengthScrolling.Tag = "";
            this.rbLengthScrolling.UseVisualStyleBackColor = true;
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // udLengthGap
            // 
            resources.ApplyResources(this.udLengthGap, "udLengthGap");
            this.udLengthGap.Maximum = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.udLengthGap.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.udLengthGap.Name = "udLengthGap";
            this.udLengthGap.Value = new decimal(new int[] {
            8,
            0,
            0,
            0});
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // tbLengthUnit
            // 
            resources.ApplyResources(this.tbLengthUnit, "tbLengthUnit");
            this.tbLengthUnit.Name = "tbLengthUnit";
            this.tbLengthUnit.TextChanged += new System.EventHandler(this.tbLengthUnit_TextChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbLengthRange
            // 
            resources.ApplyResources(this.tbLengthRange, "tbLengthRange");
            this.tbLengthRange.Name = "tbLengthRange";
            // 
            // lblLengthUnit
            // 
            resources.ApplyResources(this.lblLengthUnit, "lblLengthUnit");
            this.lblLengthUnit.Name = "lblLengthUnit";
            // 
            // pnlCommon
            // 
            this.pnlCommon.Controls.Add(this.ckButtons);
            this.pnlCommon.Controls.Add(this.panel1);
            this.pnlCommon.Controls.Add(this.panel2);
            this.pnlCommon.Controls.Add(this.cbPauseTemp);
            this.pnlCommon.Controls.Add(this.panel3);
            this.pnlCommon.Controls.Add(this.ckPause);
            resources.ApplyResources(this.pnlCommon, "pnlCommon");
            this.pnlCommon.Name = "pnlCommon";
            // 
            // XAxisPropertiesTab
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlCommon);
            this.Controls.Add(this.pnlLength);
            this.Controls.Add(this.pnlTime);
            this.Name = "XAxisPropertiesTab";
            ((System.ComponentModel.ISupportInitialize)(this.pbSmall)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spAbsSmall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spFactorSmall)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spAbsLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spFactorLarge)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbLarge)).EndInit();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spZoomFactor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pbZoom)).EndInit();
            this.pnlTime.ResumeLayout(false);
            this.pnlTime.PerformLayout();
            this.pnlLength.ResumeLayout(false);
            this.pnlLength.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spIncrementLength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udLengthGap)).EndInit();
            this.pnlCommon.ResumeLayout(false);
            this.pnlCommon.PerformLayout();
            this.ResumeLayout(false);
		}

		#endregion
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbTimeRange;
        private System.Windows.Forms.Label lblSeconds;
		private System.Windows.Forms.CheckBox ckButtons;
		private System.Windows.Forms.CheckBox ckDate;
        private System.Windows.Forms.PictureBox pbSmall;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.DateTimePicker dtAbsSmall;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown spFactorSmall;
        private System.Windows.Forms.RadioButton rbAbsSmall;
        private System.Windows.Forms.RadioButton rbRelSmall;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.DateTimePicker dtAbsLarge;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown spFactorLarge;
        private System.Windows.Forms.RadioButton rbAbsLarge;
        private System.Windows.Forms.RadioButton rbRelLarge;
        private System.Windows.Forms.PictureBox pbLarge;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.NumericUpDown spZoomFactor;
        private System.Windows.Forms.PictureBox pbZoom;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.CheckBox ckTwoDigitYears;
        private System.Windows.Forms.ComboBox cbPauseTemp;
        private System.Windows.Forms.CheckBox ckPause;
        private System.Windows.Forms.ComboBox cbTimeUnit;
        private System.Windows.Forms.Panel pnlTime;
        private System.Windows.Forms.Panel pnlLength;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbLengthRange;
        private System.Windows.Forms.Label lblLengthUnit;
        private System.Windows.Forms.TextBox tbLengthUnit;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label lblAbsSmall;
        private System.Windows.Forms.NumericUpDown spAbsSmall;
        private System.Windows.Forms.Label lblAbsLarge;
        private System.Windows.Forms.NumericUpDown spAbsLarge;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.NumericUpDown udLengthGap;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.RadioButton rbLengthFixedScroll;
        private System.Windows.Forms.RadioButton rbLengthFixedIncrease;
        private System.Windows.Forms.RadioButton rbLengthFixedClear;
        private System.Windows.Forms.RadioButton rbLengthScrolling;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Panel pnlCommon;
        private System.Windows.Forms.NumericUpDown spIncrementLength;
        private System.Windows.Forms.Label lbLength4;
        private System.Windows.Forms.RadioButton rbLengthFixedIncrement;
        private System.Windows.Forms.RadioButton rbTimeFixed;
        private System.Windows.Forms.RadioButton rbTimeScrolling;
        private System.Windows.Forms.Label label10;
	}
}
