namespace qualelia.View.Orbit.Dialogs
{
	partial class ControlCurvesCircle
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlCurvesCircle));
            this.gbOverview = new System.Windows.Forms.GroupBox();
            this.gbBandCurve = new System.Windows.Forms.GroupBox();
            this.panelBands = new System.Windows.Forms.Panel();
            this.lbBandCurveFunction = new System.Windows.Forms.Label();
            this.ckAbsoluteDifference = new System.Windows.Forms.CheckBox();
            this.comboDisplayedFunction = new System.Windows.Forms.ComboBox();
            this.ckOnlyExceededLimits = new System.Windows.Forms.CheckBox();
            this.ckEnableDifferenceCurve = new System.Windows.Forms.CheckBox();
            this.ckPercentualDifference = new System.Windows.Forms.CheckBox();
            this.lbReference = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioReferenceCurve = new System.Windows.Forms.RadioButton();
            this.radioReferenceAlarmThreshold = new System.Windows.Forms.RadioButton();
            this.radioDisplayBands = new System.Windows.Forms.RadioButton();
            this.radioDisplayCurve = new System.Windows.Forms.RadioButton();
            this.gbVisuals = new System.Windows.Forms.GroupBox();
            this.ckDisplayLimitCurves = new System.Windows.Forms.CheckBox();
            this.ckImproveIsometricVisibility = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.numPenWidthOrbit = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.lbTicknessOrbit = new System.Windows.Forms.Label();
            this.cbColorOrbit = new System.Windows.Forms.ComboBox();
            this.gbOrbit = new System.Windows.Forms.GroupBox();
            this.numSkipResults = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.lbOrbitModule = new System.Windows.Forms.Label();
            this.cbEnableResultSkipping = new System.Windows.Forms.CheckBox();
            this.tbOrbitModule = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.gbMisc = new System.Windows.Forms.GroupBox();
            this.lbRange = new System.Windows.Forms.Label();
            this.numDrawPosition = new qualelia.Utilities.Forms.ImmediateNumericUpDown();
            this.cbyAxis = new System.Windows.Forms.ComboBox();
            this.lbDrawPos = new System.Windows.Forms.Label();
            this.cbxAxis = new System.Windows.Forms.ComboBox();
            this.tbChangeName = new System.Windows.Forms.TextBox();
            this.lbValueAxis = new System.Windows.Forms.Label();
            this.lbName = new System.Windows.Forms.Label();
            this.lbBaseAxis = new System.Windows.Forms.Label();
            this.tTOpacity = new System.Windows.Forms.ToolTip(this.components);
            this.gbOverview.SuspendLayout();
            this.gbBandCurve.SuspendLayout();
            this.panelBands.SuspendLayout();
            this.panel1.SuspendLayout();
            this.gbVisuals.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPenWidthOrbit)).BeginInit();
            this.gbOrbit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSkipResults)).BeginInit();
            this.gbMisc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDrawPosition)).BeginInit();
            this.SuspendLayout();
            // 
            // gbOverview
            // 
            this.gbOverview.Controls.Add(this.gbBandCurve);
            this.gbOverview.Controls.Add(this.gbVisuals);
            this.gbOverview.Controls.Add(this.gbOrbit);
            this.gbOverview.Controls.Add(this.gbMisc);
            resources.ApplyResources(this.gbOverview, "gbOverview");
            this.gbOverview.Name = "gbOverview";
            this.gbOverview.TabStop = false;
            // 
            // gbBandCurve
            // 
            this.gbBandCurve.Controls.Add(this.panelBands);
            this.gbBandCurve.Controls.Add(this.radioDisplayBands);
            this.gbBandCurve.Controls.Add(this.radioDisplayCurve);
            resources.ApplyResources(this.gbBandCurve, "gbBandCurve");
            this.gbBandCurve.Name = "gbBandCurve";
            this.gbBandCurve.TabStop = false;
            // 
            // panelBands
            // 
            this.panelBands.Controls.Add(this.lbBandCurveFunction);
            this.panelBands.Controls.Add(this.ckAbsoluteDifference);
            this.panelBands.Controls.Add(this.comboDisplayedFunction);
            this.panelBands.Controls.Add(this.ckOnlyExceededLimits);
            this.panelBands.Controls.Add(this.ckEnableDifferenceCurve);
            this.panelBands.Controls.Add(this.ckPercentualDifference);
            this.panelBands.Controls.Add(this.lbReference);
            this.panelBands.Controls.Add(this.panel1);
            resources.ApplyResources(this.panelBands, "panelBands");
            this.panelBands.Name = "panelBands";
            // 
            // lbBandCurveFunction
            // 
            resources.ApplyResources(this.lbBandCurveFunction, "lbBandCurveFunction");
            this.lbBandCurveFunction.Name = "lbBandCurveFunction";
            // 
            // ckAbsoluteDifference
            // 
            resources.ApplyResources(this.ckAbsoluteDifference, "ckAbsoluteDifference");
            this.ckAbsoluteDifference.Name = "ckAbsoluteDifference";
            this.ckAbsoluteDifference.UseVisualStyleBackColor = true;
            // 
            // comboDisplayedFunction
            // 
            this.comboDisplayedFunction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboDisplayedFunction.FormattingEnabled = true;
            resources.ApplyResources(this.comboDisplayedFunction, "comboDisplayedFunction");
            this.comboDisplayedFunction.Name = "comboDisplayedFunction";
            // 
            // ckOnlyExceededLimits
            // 
            resources.ApplyResources(this.ckOnlyExceededLimits, "ckOnlyExceededLimits");
            this.ckOnlyExceededLimits.Name = "ckOnlyExceededLimits";
            this.ckOnlyExceededLimits.UseVisualStyleBackColor = true;
            this.ckOnlyExceededLimits.CheckedChanged += new System.EventHandler(this.ckOnlyExceededLimits_CheckedChanged);
            // 
            // ckEnableDifferenceCurve
            // 
            resources.ApplyResources(this.ckEnableDifferenceCurve, "ckEnableDifferenceCurve");
            this.ckEnableDifferenceCurve.Name = "ckEnableDifferenceCurve";
            this.ckEnableDifferenceCurve.UseVisualStyleBackColor = true;
            this.ckEnableDifferenceCurve.CheckedChanged += new System.EventHandler(this.ckEnableDifferenceCurve_CheckedChanged);
            // 
            // ckPercentualDifference
            // 
            resources.ApplyResources(this.ckPercentualDifference, "ckPercentualDifference");
            this.ckPercentualDifference.Name = "ckPercentualDifference";
            this.ckPercentualDifference.UseVisualStyleBackColor = true;
            // 
            // lbReference
            // 
            resources.ApplyResources(this.lbReference, "lbReference");
            this.lbReference.Name = "lbReference";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioReferenceCurve);
            this.panel1.Controls.Add(this.radioReferenceAlarmThreshold);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // radioReferenceCurve
            // 
            resources.ApplyResources(this.radioReferenceCurve, "radioReferenceCurve");
            this.radioReferenceCurve.Name = "radioReferenceCurve";
            this.radioReferenceCurve.TabStop = true;
            this.radioReferenceCurve.UseVisualStyleBackColor = true;
            // 
            // radioReferenceAlarmThreshold
            // 
            resources.ApplyResources(this.radioReferenceAlarmThreshold, "radioReferenceAlarmThreshold");
            this.radioReferenceAlarmThreshold.Name = "radioReferenceAlarmThreshold";
            this.radioReferenceAlarmThreshold.TabStop = true;
            this.radioReferenceAlarmThreshold.UseVisualStyleBackColor = true;
            // 
            // radioDisplayBands
            // 
            resources.ApplyResources(this.radioDisplayBands, "radioDisplayBands");
            this.radioDisplayBands.Name = "radioDisplayBands";
            this.radioDisplayBands.TabStop = true;
            this.radioDisplayBands.UseVisualStyleBackColor = true;
            // 
            // radioDisplayCurve
            // 
            resources.ApplyResources(this.radioDisplayCurve, "radioDisplayCurve");
            this.radioDisplayCurve.Name = "radioDisplayCurve";
            this.radioDisplayCurve.TabStop = true;
            this.radioDisplayCurve.UseVisualStyleBackColor = true;
            this.radioDisplayCurve.CheckedChanged += new System.EventHandler(this.radioDisplayCurve_CheckedChanged);
            // 
            // gbVisuals
            // 
            this.gbVisuals.Controls.Add(this.ckDisplayLimitCurves);
            this.gbVisuals.Controls.Add(this.ckImproveIsometricVisibility);
            this.gbVisuals.Controls.Add(this.label3);
            this.gbVisuals.Controls.Add(this.label2);
            this.gbVisuals.Controls.Add(this.numPenWidthOrbit);
            this.gbVisuals.Controls.Add(this.lbTicknessOrbit);
            this.gbVisuals.Controls.Add(this.cbColorOrbit);
            resources.ApplyResources(this.gbVisuals, "gbVisuals");
            this.gbVisuals.Name = "gbVisuals";
            this.gbVisuals.TabStop = false;
            // 
            // ckDisplayLimitCurves
            // 
            resources.ApplyResources(this.ckDisplayLimitCurves, "ckDisplayLimitCurves");
            this.ckDisplayLimitCurves.Name = "ckDisplayLimitCurves";
            this.ckDisplayLimitCurves.UseVisualStyleBackColor = true;
            // 
            // ckImproveIsometricVisibility
            // 
            resources.ApplyResources(this.ckImproveIsometricVisibility, "ckImproveIsometricVisibility");
            this.ckImproveIsometricVisibility.Name = "ckImproveIsometricVisibility";
            this.ckImproveIsometricVisibility.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // numPenWidthOrbit
            // 
            resources.ApplyResources(this.numPenWidthOrbit, "numPenWidthOrbit");
            this.numPenWidthOrbit.Maximum = new decimal(new int[] {
            90,
            0,
            0,
            0});
            this.numPenWidthOrbit.Name = "numPenWidthOrbit";
            this.numPenWidthOrbit.Notation = qualelia.Utilities.Forms.NotationType.SI;
            // 
            // lbTicknessOrbit
            // 
            resources.ApplyResources(this.lbTicknessOrbit, "lbTicknessOrbit");
            this.lbTicknessOrbit.Name = "lbTicknessOrbit";
            // 
            // cbColorOrbit
            // 
            this.cbColorOrbit.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbColorOrbit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbColorOrbit.FormattingEnabled = true;
            resources.ApplyResources(this.cbColorOrbit, "cbColorOrbit");
            this.cbColorOrbit.Name = "cbColorOrbit";
            // 
            // gbOrbit
            // 
            this.gbOrbit.Controls.Add(this.numSkipResults);
            this.gbOrbit.Controls.Add(this.lbOrbitModule);
            this.gbOrbit.Controls.Add(this.cbEnableResultSkipping);
            this.gbOrbit.Controls.Add(this.tbOrbitModule);
            this.gbOrbit.Controls.Add(this.label1);
            resources.ApplyResources(this.gbOrbit, "gbOrbit");
            this.gbOrbit.Name = "gbOrbit";
            this.gbOrbit.TabStop = false;
            // 
            // numSkipResults
            // 
            resources.ApplyResources(this.numSkipResults, "numSkipResults");
            this.numSkipResults.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numSkipResults.Name = "numSkipResults";
            this.numSkipResults.Notation = qualelia.Utilities.Forms.NotationType.SI;
            this.numSkipResults.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lbOrbitModule
            // 
            resources.ApplyResources(this.lbOrbitModule, "lbOrbitModule");
            this.lbOrbitModule.Name = "lbOrbitModule";
            // 
            // cbEnableResultSkipping
            // 
            resources.ApplyResources(this.cbEnableResultSkipping, "cbEnableResultSkipping");
            this.cbEnableResultSkipping.Name = "cbEnableResultSkipping";
            this.cbEnableResultSkipping.UseVisualStyleBackColor = true;
            // 
            // tbOrbitModule
            // 
            resources.ApplyResources(this.tbOrbitModule, "tbOrbitModule");
            this.tbOrbitModule.Name = "tbOrbitModule";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // gbMisc
            // 
            this.gbMisc.Controls.Add(this.lbRange);
            this.gbMisc.Controls.Add(this.numDrawPosition);
            this.gbMisc.Controls.Add(this.cbyAxis);
            this.gbMisc.Controls.Add(this.lbDrawPos);
            this.gbMisc.Controls.Add(this.cbxAxis);
            this.gbMisc.Controls.Add(this.tbChangeName);
            this.gbMisc.Controls.Add(this.lbValueAxis);
            this.gbMisc.Controls.Add(this.lbName);
            this.gbMisc.Controls.Add(this.lbBaseAxis);
            resources.ApplyResources(this.gbMisc, "gbMisc");
            this.gbMisc.Name = "gbMisc";
            this.gbMisc.TabStop = false;
            // 
            // lbRange
            // 
            resources.ApplyResources(this.lbRange, "lbRange");
            this.lbRange.Name = "lbRange";
            // 
            // numDrawPosition
            // 
            resources.ApplyResources(this.numDrawPosition, "numDrawPosition");
            this.numDrawPosition.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numDrawPosition.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
            this.numDrawPosition.Name = "numDrawPosition";
            this.numDrawPosition.ValueChanged += new System.EventHandler(this.numDrawPosition_ValueChanged);
            // 
            // cbyAxis
            // 
            this.cbyAxis.FormattingEnabled = true;
            resources.ApplyResources(this.cbyAxis, "cbyAxis");
            this.cbyAxis.Name = "cbyAxis";
            // 
            // lbDrawPos
            // 
            resources.ApplyResources(this.lbDrawPos, "lbDrawPos");
            this.lbDrawPos.Name = "lbDrawPos";
            // 
            // cbxAxis
            // 
            this.cbxAxis.FormattingEnabled = true;
            resources.ApplyResources(this.cbxAxis, "cbxAxis");
            this.cbxAxis.Name = "cbxAxis";
            // 
            // tbChangeName
            // 
            resources.ApplyResources(this.tbChangeName, "tbChangeName");
            this.tbChangeName.Name = "tbChangeName";
            this.tbChangeName.TextChanged += new System.EventHandler(this.tbChangeName_TextChanged);
            // 
            // lbValueAxis
            // 
            resources.ApplyResources(this.lbValueAxis, "lbValueAxis");
            this.lbValueAxis.Name = "lbValueAxis";
            // 
            // lbName
            // 
            resources.ApplyResources(this.lbName, "lbName");
            this.lbName.Name = "lbName";
            // 
            // lbBaseAxis
            // 
            resources.ApplyResources(this.lbBaseAxis, "lbBaseAxis");
            this.lbBaseAxis.Name = "lbBaseAxis";
            // 
            // ControlCurvesCircle
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbOverview);
            this.Name = "ControlCurvesCircle";
            this.Leave += new System.EventHandler(this.ControlCurves_Leave);
            this.gbOverview.ResumeLayout(false);
            this.gbBandCurve.ResumeLayout(false);
            this.gbBandCurve.PerformLayout();
            this.panelBands.ResumeLayout(false);
            this.panelBands.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.gbVisuals.ResumeLayout(false);
            this.gbVisuals.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPenWidthOrbit)).EndInit();
            this.gbOrbit.ResumeLayout(false);
            this.gbOrbit.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSkipResults)).EndInit();
            this.gbMisc.ResumeLayout(false);
            this.gbMisc.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDrawPosition)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.GroupBox gbOverview;
        private System.Windows.Forms.Label lbName;
        private System.Windows.Forms.TextBox tbChangeName;
        private System.Windows.Forms.ComboBox cbyAxis;
        private System.Windows.Forms.ComboBox cbxAxis;
        private System.Windows.Forms.Label lbValueAxis;
        private System.Windows.Forms.Label lbBaseAxis;
        private System.Windows.Forms.GroupBox gbMisc;
        private System.Windows.Forms.Label lbDrawPos;
        private qualelia.Utilities.Forms.ImmediateNumericUpDown numDrawPosition;
        private System.Windows.Forms.Label lbRange;
		private System.Windows.Forms.GroupBox gbVisuals;
        private System.Windows.Forms.ComboBox cbColorOrbit;
		private System.Windows.Forms.GroupBox gbOrbit;
		private System.Windows.Forms.Label lbOrbitModule;
        private System.Windows.Forms.TextBox tbOrbitModule;
		private System.Windows.Forms.ToolTip tTOpacity;
        private qualelia.Utilities.Forms.FormattedNumericUpDown numPenWidthOrbit;
        private System.Windows.Forms.Label lbTicknessOrbit;
        private qualelia.Utilities.Forms.FormattedNumericUpDown numSkipResults;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox cbEnableResultSkipping;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox ckImproveIsometricVisibility;
        private System.Windows.Forms.GroupBox gbBandCurve;
        private System.Windows.Forms.CheckBox ckDisplayLimitCurves;
        private System.Windows.Forms.RadioButton radioDisplayCurve;
		private System.Windows.Forms.Label lbReference;
		private System.Windows.Forms.CheckBox ckEnableDifferenceCurve;
		private System.Windows.Forms.ComboBox comboDisplayedFunction;
		private System.Windows.Forms.Label lbBandCurveFunction;
        private System.Windows.Forms.RadioButton radioDisplayBands;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RadioButton radioReferenceCurve;
		private System.Windows.Forms.RadioButton radioReferenceAlarmThreshold;
		private System.Windows.Forms.CheckBox ckOnlyExceededLimits;
		private System.Windows.Forms.CheckBox ckPercentualDifference;
		private System.Windows.Forms.CheckBox ckAbsoluteDifference;
        private System.Windows.Forms.Panel panelBands;
	}
}
