namespace qualelia.View.Orbit.Dialogs
{
    partial class ControlCurvesOrbit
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlCurvesOrbit));
            this.gbOverview = new System.Windows.Forms.GroupBox();
            this.gbSpeedSteps = new System.Windows.Forms.GroupBox();
            this.cbResetSignal = new System.Windows.Forms.ComboBox();
            this.cbSpeedStepLabels = new System.Windows.Forms.CheckBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.cbColorSpeedStep = new System.Windows.Forms.ComboBox();
            this.numPenWidthSpeedStepColor = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.numSpeedStepRPM = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.cbEnableSpeedsteps = new System.Windows.Forms.CheckBox();
            this.radioRunDown = new System.Windows.Forms.RadioButton();
            this.radioRunUp = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.lbRPM = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.gbVisuals = new System.Windows.Forms.GroupBox();
            this.ckImproveIsometricVisibility = new System.Windows.Forms.CheckBox();
            this.lbBufferSize = new System.Windows.Forms.Label();
            this.cbShowSensors = new System.Windows.Forms.CheckBox();
            this.cbShowKeyphasor = new System.Windows.Forms.CheckBox();
            this.cbShowCenterline = new System.Windows.Forms.CheckBox();
            this.cbShowOrbit = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lbPx2 = new System.Windows.Forms.Label();
            this.numPenWidthKeyphasor = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.numPenWidthCenterline = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.numCenterlineBufferSize = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.numPenWidthOrbit = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.lbTicknessOrbit = new System.Windows.Forms.Label();
            this.cbColorKeyphasor = new System.Windows.Forms.ComboBox();
            this.cbColorCenterline = new System.Windows.Forms.ComboBox();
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
            this.gbSpeedSteps.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPenWidthSpeedStepColor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSpeedStepRPM)).BeginInit();
            this.gbVisuals.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPenWidthKeyphasor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPenWidthCenterline)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numCenterlineBufferSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPenWidthOrbit)).BeginInit();
            this.gbOrbit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numSkipResults)).BeginInit();
            this.gbMisc.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numDrawPosition)).BeginInit();
            this.SuspendLayout();
            // 
            // gbOverview
            // 
            this.gbOverview.Controls.Add(this.gbSpeedSteps);
            this.gbOverview.Controls.Add(this.gbVisuals);
            this.gbOverview.Controls.Add(this.gbOrbit);
            this.gbOverview.Controls.Add(this.gbMisc);
            resources.ApplyResources(this.gbOverview, "gbOverview");
            this.gbOverview.Name = "gbOverview";
            this.gbOverview.TabStop = false;
            // 
            // gbSpeedSteps
            // 
            this.gbSpeedSteps.Controls.Add(this.cbResetSignal);
            this.gbSpeedSteps.Controls.Add(this.cbSpeedStepLabels);
            this.gbSpeedSteps.Controls.Add(this.label10);
            this.gbSpeedSteps.Controls.Add(this.label11);
            this.gbSpeedSteps.Controls.Add(this.label9);
            this.gbSpeedSteps.Controls.Add(this.cbColorSpeedStep);
            this.gbSpeedSteps.Controls.Add(this.numPenWidthSpeedStepColor);
            this.gbSpeedSteps.Controls.Add(this.numSpeedStepRPM);
            this.gbSpeedSteps.Controls.Add(this.cbEnableSpeedsteps);
            this.gbSpeedSteps.Controls.Add(this.radioRunDown);
            this.gbSpeedSteps.Controls.Add(this.radioRunUp);
            this.gbSpeedSteps.Controls.Add(this.label2);
            this.gbSpeedSteps.Controls.Add(this.label15);
            this.gbSpeedSteps.Controls.Add(this.lbRPM);
            this.gbSpeedSteps.Controls.Add(this.label8);
            resources.ApplyResources(this.gbSpeedSteps, "gbSpeedSteps");
            this.gbSpeedSteps.Name = "gbSpeedSteps";
            this.gbSpeedSteps.TabStop = false;
            // 
            // cbResetSignal
            // 
            this.cbResetSignal.FormattingEnabled = true;
            resources.ApplyResources(this.cbResetSignal, "cbResetSignal");
            this.cbResetSignal.Name = "cbResetSignal";
            // 
            // cbSpeedStepLabels
            // 
            resources.ApplyResources(this.cbSpeedStepLabels, "cbSpeedStepLabels");
            this.cbSpeedStepLabels.Name = "cbSpeedStepLabels";
            this.cbSpeedStepLabels.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // cbColorSpeedStep
            // 
            this.cbColorSpeedStep.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbColorSpeedStep.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbColorSpeedStep.FormattingEnabled = true;
            resources.ApplyResources(this.cbColorSpeedStep, "cbColorSpeedStep");
            this.cbColorSpeedStep.Name = "cbColorSpeedStep";
            // 
            // numPenWidthSpeedStepColor
            // 
            resources.ApplyResources(this.numPenWidthSpeedStepColor, "numPenWidthSpeedStepColor");
            this.numPenWidthSpeedStepColor.Maximum = new decimal(new int[] {
            90,
            0,
            0,
            0});
            this.numPenWidthSpeedStepColor.Name = "numPenWidthSpeedStepColor";
            this.numPenWidthSpeedStepColor.Notation = qualelia.Utilities.Forms.NotationType.System;
            // 
            // numSpeedStepRPM
            // 
            this.numSpeedStepRPM.DecimalPlaces = 3;
            resources.ApplyResources(this.numSpeedStepRPM, "numSpeedStepRPM");
            this.numSpeedStepRPM.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numSpeedStepRPM.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.numSpeedStepRPM.Name = "numSpeedStepRPM";
            this.numSpeedStepRPM.Notation = qualelia.Utilities.Forms.NotationType.System;
            this.numSpeedStepRPM.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // cbEnableSpeedsteps
            // 
            resources.ApplyResources(this.cbEnableSpeedsteps, "cbEnableSpeedsteps");
            this.cbEnableSpeedsteps.Name = "cbEnableSpeedsteps";
            this.cbEnableSpeedsteps.UseVisualStyleBackColor = true;
            // 
            // radioRunDown
            // 
            resources.ApplyResources(this.radioRunDown, "radioRunDown");
            this.radioRunDown.Name = "radioRunDown";
            this.radioRunDown.TabStop = true;
            this.radioRunDown.UseVisualStyleBackColor = true;
            // 
            // radioRunUp
            // 
            resources.ApplyResources(this.radioRunUp, "radioRunUp");
            this.radioRunUp.Name = "radioRunUp";
            this.radioRunUp.TabStop = true;
            this.radioRunUp.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label15
            // 
            resources.ApplyResources(this.label15, "label15");
            this.label15.Name = "label15";
            // 
            // lbRPM
            // 
            resources.ApplyResources(this.lbRPM, "lbRPM");
            this.lbRPM.Name = "lbRPM";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // gbVisuals
            // 
            this.gbVisuals.Controls.Add(this.ckImproveIsometricVisibility);
            this.gbVisuals.Controls.Add(this.lbBufferSize);
            this.gbVisuals.Controls.Add(this.cbShowSensors);
            this.gbVisuals.Controls.Add(this.cbShowKeyphasor);
            this.gbVisuals.Controls.Add(this.cbShowCenterline);
            this.gbVisuals.Controls.Add(this.cbShowOrbit);
            this.gbVisuals.Controls.Add(this.label7);
            this.gbVisuals.Controls.Add(this.label6);
            this.gbVisuals.Controls.Add(this.label3);
            this.gbVisuals.Controls.Add(this.label4);
            this.gbVisuals.Controls.Add(this.lbPx2);
            this.gbVisuals.Controls.Add(this.numPenWidthKeyphasor);
            this.gbVisuals.Controls.Add(this.numPenWidthCenterline);
            this.gbVisuals.Controls.Add(this.numCenterlineBufferSize);
            this.gbVisuals.Controls.Add(this.numPenWidthOrbit);
            this.gbVisuals.Controls.Add(this.lbTicknessOrbit);
            this.gbVisuals.Controls.Add(this.cbColorKeyphasor);
            this.gbVisuals.Controls.Add(this.cbColorCenterline);
            this.gbVisuals.Controls.Add(this.cbColorOrbit);
            resources.ApplyResources(this.gbVisuals, "gbVisuals");
            this.gbVisuals.Name = "gbVisuals";
            this.gbVisuals.TabStop = false;
            // 
            // ckImproveIsometricVisibility
            // 
            resources.ApplyResources(this.ckImproveIsometricVisibility, "ckImproveIsometricVisibility");
            this.ckImproveIsometricVisibility.Name = "ckImproveIsometricVisibility";
            this.ckImproveIsometricVisibility.UseVisualStyleBackColor = true;
            // 
            // lbBufferSize
            // 
            resources.ApplyResources(this.lbBufferSize, "lbBufferSize");
            this.lbBufferSize.Name = "lbBufferSize";
            // 
            // cbShowSensors
            // 
            resources.ApplyResources(this.cbShowSensors, "cbShowSensors");
            this.cbShowSensors.Name = "cbShowSensors";
            this.cbShowSensors.UseVisualStyleBackColor = true;
            // 
            // cbShowKeyphasor
            // 
            resources.ApplyResources(this.cbShowKeyphasor, "cbShowKeyphasor");
            this.cbShowKeyphasor.Name = "cbShowKeyphasor";
            this.cbShowKeyphasor.UseVisualStyleBackColor = true;
            // 
            // cbShowCenterline
            // 
            resources.ApplyResources(this.cbShowCenterline, "cbShowCenterline");
            this.cbShowCenterline.Name = "cbShowCenterline";
            this.cbShowCenterline.UseVisualStyleBackColor = true;
            // 
            // cbShowOrbit
            // 
            resources.ApplyResources(this.cbShowOrbit, "cbShowOrbit");
            this.cbShowOrbit.Name = "cbShowOrbit";
            this.cbShowOrbit.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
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
            // lbPx2
            // 
            resources.ApplyResources(this.lbPx2, "lbPx2");
            this.lbPx2.Name = "lbPx2";
            // 
            // numPenWidthKeyphasor
            // 
            resources.ApplyResources(this.numPenWidthKeyphasor, "numPenWidthKeyphasor");
            this.numPenWidthKeyphasor.Maximum = new decimal(new int[] {
            90,
            0,
            0,
            0});
            this.numPenWidthKeyphasor.Name = "numPenWidthKeyphasor";
            this.numPenWidthKeyphasor.Notation = qualelia.Utilities.Forms.NotationType.System;
            // 
            // numPenWidthCenterline
            // 
            resources.ApplyResources(this.numPenWidthCenterline, "numPenWidthCenterline");
            this.numPenWidthCenterline.Maximum = new decimal(new int[] {
            90,
            0,
            0,
            0});
            this.numPenWidthCenterline.Name = "numPenWidthCenterline";
            this.numPenWidthCenterline.Notation = qualelia.Utilities.Forms.NotationType.System;
            // 
            // numCenterlineBufferSize
            // 
            resources.ApplyResources(this.numCenterlineBufferSize, "numCenterlineBufferSize");
            this.numCenterlineBufferSize.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.numCenterlineBufferSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numCenterlineBufferSize.Name = "numCenterlineBufferSize";
            this.numCenterlineBufferSize.Notation = qualelia.Utilities.Forms.NotationType.System;
            this.numCenterlineBufferSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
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
            this.numPenWidthOrbit.Notation = qualelia.Utilities.Forms.NotationType.System;
            // 
            // lbTicknessOrbit
            // 
            resources.ApplyResources(this.lbTicknessOrbit, "lbTicknessOrbit");
            this.lbTicknessOrbit.Name = "lbTicknessOrbit";
            // 
            // cbColorKeyphasor
            // 
            this.cbColorKeyphasor.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbColorKeyphasor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbColorKeyphasor.FormattingEnabled = true;
            resources.ApplyResources(this.cbColorKeyphasor, "cbColorKeyphasor");
            this.cbColorKeyphasor.Name = "cbColorKeyphasor";
            // 
            // cbColorCenterline
            // 
            this.cbColorCenterline.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbColorCenterline.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbColorCenterline.FormattingEnabled = true;
            resources.ApplyResources(this.cbColorCenterline, "cbColorCenterline");
            this.cbColorCenterline.Name = "cbColorCenterline";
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
            this.numSkipResults.Notation = qualelia.Utilities.Forms.NotationType.System;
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
            // ControlCurvesOrbit
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbOverview);
            this.Name = "ControlCurvesOrbit";
            this.Leave += new System.EventHandler(this.ControlCurves_Leave);
            this.gbOverview.ResumeLayout(false);
            this.gbSpeedSteps.ResumeLayout(false);
            this.gbSpeedSteps.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPenWidthSpeedStepColor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numSpeedStepRPM)).EndInit();
            this.gbVisuals.ResumeLayout(false);
            this.gbVisuals.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numPenWidthKeyphasor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numPenWidthCenterline)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numCenterlineBufferSize)).EndInit();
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
        private Utilities.Forms.ImmediateNumericUpDown numDrawPosition;
        private System.Windows.Forms.Label lbRange;
        private System.Windows.Forms.GroupBox gbVisuals;
        private System.Windows.Forms.ComboBox cbColorOrbit;
        private System.Windows.Forms.GroupBox gbOrbit;
        private System.Windows.Forms.Label lbOrbitModule;
        private System.Windows.Forms.TextBox tbOrbitModule;
        private System.Windows.Forms.ToolTip tTOpacity;
        private Utilities.Forms.FormattedNumericUpDown numPenWidthOrbit;
        private System.Windows.Forms.Label lbTicknessOrbit;
        private System.Windows.Forms.Label lbPx2;
        private Utilities.Forms.FormattedNumericUpDown numSkipResults;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbColorCenterline;
        private System.Windows.Forms.GroupBox gbSpeedSteps;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private Utilities.Forms.FormattedNumericUpDown numPenWidthKeyphasor;
        private Utilities.Forms.FormattedNumericUpDown numPenWidthCenterline;
        private System.Windows.Forms.ComboBox cbColorKeyphasor;
        private System.Windows.Forms.CheckBox cbEnableSpeedsteps;
        private System.Windows.Forms.RadioButton radioRunDown;
        private System.Windows.Forms.RadioButton radioRunUp;
        private System.Windows.Forms.Label lbBufferSize;
        private System.Windows.Forms.CheckBox cbShowKeyphasor;
        private System.Windows.Forms.CheckBox cbShowCenterline;
        private System.Windows.Forms.CheckBox cbShowOrbit;
        private Utilities.Forms.FormattedNumericUpDown numCenterlineBufferSize;
        private Utilities.Forms.FormattedNumericUpDown numSpeedStepRPM;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lbRPM;
        private System.Windows.Forms.CheckBox cbEnableResultSkipping;
        private System.Windows.Forms.CheckBox cbSpeedStepLabels;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.ComboBox cbColorSpeedStep;
        private Utilities.Forms.FormattedNumericUpDown numPenWidthSpeedStepColor;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.ComboBox cbResetSignal;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.CheckBox cbShowSensors;
        private System.Windows.Forms.CheckBox ckImproveIsometricVisibility;
    }
}
