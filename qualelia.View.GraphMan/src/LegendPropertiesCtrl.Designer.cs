using System;
using qualelia.Utilities.Forms;
using qualelia.View.Utility;

namespace qualelia.View.GraphMan
{
    partial class LegendPropertiesCtrl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LegendPropertiesCtrl));
            this.tbTTCustomString = new System.Windows.Forms.TextBox();
            this.tbLegendCustomString = new System.Windows.Forms.TextBox();
            this.rbLegendNameValueDefaultFormat = new System.Windows.Forms.RadioButton();
            this.rbLegendCustom = new System.Windows.Forms.RadioButton();
            this.rbLegendName = new System.Windows.Forms.RadioButton();
            this.gbLegend = new System.Windows.Forms.GroupBox();
            this.ckHideInvisibleSignals = new System.Windows.Forms.CheckBox();
            this.rbLegendTextSignal = new System.Windows.Forms.RadioButton();
            this.cbLegendTextSignalPlaceholderDummy = new System.Windows.Forms.ComboBox();
            this.rbLegendNameValueCustomFormat = new System.Windows.Forms.RadioButton();
            this.cbShowLeadingZeros = new System.Windows.Forms.CheckBox();
            this.spPrecision = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.spWidth = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.ckDigitalColor = new System.Windows.Forms.CheckBox();
            this.btDigitalColor = new qualelia.View.Utility.ButtonColorEdit();
            this.lbLegendContent = new System.Windows.Forms.Label();
            this.cbLegendStyle = new System.Windows.Forms.ComboBox();
            this.lbLegendStyle = new System.Windows.Forms.Label();
            this.pnlOpacity = new System.Windows.Forms.Panel();
            this.spOpacity = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.gbToolTip = new System.Windows.Forms.GroupBox();
            this.lbTTContent = new System.Windows.Forms.Label();
            this.rbTTCustom = new System.Windows.Forms.RadioButton();
            this.rbTTComments = new System.Windows.Forms.RadioButton();
            this.ttFormatHelp = new System.Windows.Forms.ToolTip(this.components);
            this.gbLegend.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spPrecision)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spWidth)).BeginInit();
            this.pnlOpacity.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spOpacity)).BeginInit();
            this.gbToolTip.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbTTCustomString
            // 
            this.tbTTCustomString.AcceptsReturn = true;
            resources.ApplyResources(this.tbTTCustomString, "tbTTCustomString");
            this.tbTTCustomString.Name = "tbTTCustomString";
            this.tbTTCustomString.Enter += new System.EventHandler(this.TextfieldEnter);
            this.tbTTCustomString.Leave += new System.EventHandler(this.TextfieldLeave);
            // 
            // tbLegendCustomString
            // 
            resources.ApplyResources(this.tbLegendCustomString, "tbLegendCustomString");
            this.tbLegendCustomString.Name = "tbLegendCustomString";
            this.tbLegendCustomString.Enter += new System.EventHandler(this.TextfieldEnter);
            this.tbLegendCustomString.Leave += new System.EventHandler(this.TextfieldLeave);
            // 
            // rbLegendNameValueDefaultFormat
            // 
            resources.ApplyResources(this.rbLegendNameValueDefaultFormat, "rbLegendNameValueDefaultFormat");
            this.rbLegendNameValueDefaultFormat.Name = "rbLegendNameValueDefaultFormat";
            this.rbLegendNameValueDefaultFormat.TabStop = true;
            this.rbLegendNameValueDefaultFormat.UseVisualStyleBackColor = true;
            this.rbLegendNameValueDefaultFormat.CheckedChanged += new System.EventHandler(this.RadioCheckedChanged);
            // 
            // rbLegendCustom
            // 
            resources.ApplyResources(this.rbLegendCustom, "rbLegendCustom");
            this.rbLegendCustom.Name = "rbLegendCustom";
            this.rbLegendCustom.TabStop = true;
            this.rbLegendCustom.UseVisualStyleBackColor = true;
            this.rbLegendCustom.CheckedChanged += new System.EventHandler(this.RadioCheckedChanged);
            // 
            // rbLegendName
            // 
            resources.ApplyResources(this.rbLegendName, "rbLegendName");
            this.rbLegendName.Name = "rbLegendName";
            this.rbLegendName.TabStop = true;
            this.rbLegendName.UseVisualStyleBackColor = true;
            this.rbLegendName.CheckedChanged += new System.EventHandler(this.RadioCheckedChanged);
            // 
            // gbLegend
            // 
            resources.ApplyResources(this.gbLegend, "gbLegend");
            this.gbLegend.Controls.Add(this.ckHideInvisibleSignals);
            this.gbLegend.Controls.Add(this.rbLegendTextSignal);
            this.gbLegend.Controls.Add(this.cbLegendTextSignalPlaceholderDummy);
            this.gbLegend.Controls.Add(this.rbLegendNameValueCustomFormat);
            this.gbLegend.Controls.Add(this.cbShowLeadingZeros);
            this.gbLegend.Controls.Add(this.spPrecision);
            this.gbLegend.Controls.Add(this.label4);
            this.gbLegend.Controls.Add(this.label3);
            this.gbLegend.Controls.Add(this.spWidth);
            this.gbLegend.Controls.Add(this.ckDigitalColor);
            this.gbLegend.Controls.Add(this.btDigitalColor);
            this.gbLegend.Controls.Add(this.lbLegendContent);
            this.gbLegend.Controls.Add(this.cbLegendStyle);
            this.gbLegend.Controls.Add(this.lbLegendStyle);
            this.gbLegend.Controls.Add(this.tbLegendCustomString);
            this.gbLegend.Controls.Add(this.rbLegendCustom);
            this.gbLegend.Controls.Add(this.rbLegendNameValueDefaultFormat);
            this.gbLegend.Controls.Add(this.rbLegendName);
            this.gbLegend.Controls.Add(this.pnlOpacity);
            this.gbLegend.Name = "gbLegend";
            this.gbLegend.TabStop = false;
            // 
            // ckHideInvisibleSignals
            // 
            resources.ApplyResources(this.ckHideInvisibleSignals, "ckHideInvisibleSignals");
            this.ckHideInvisibleSignals.Name = "ckHideInvisibleSignals";
            this.ckHideInvisibleSignals.UseVisualStyleBackColor = true;
            // 
            // rbLegendTextSignal
            // 
            resources.ApplyResources(this.rbLegendTextSignal, "rbLegendTextSignal");
            this.rbLegendTextSignal.Name = "rbLegendTextSignal";
            this.rbLegendTextSignal.TabStop = true;
            this.rbLegendTextSignal.UseVisualStyleBackColor = true;
            this.rbLegendTextSignal.CheckedChanged += new System.EventHandler(this.RadioCheckedChanged);
            // 
            // cbLegendTextSignalPlaceholderDummy
            // 
            resources.ApplyResources(this.cbLegendTextSignalPlaceholderDummy, "cbLegendTextSignalPlaceholderDummy");
            this.cbLegendTextSignalPlaceholderDummy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLegendTextSignalPlaceholderDummy.FormattingEnabled = true;
            this.cbLegendTextSignalPlaceholderDummy.Name = "cbLegendTextSignalPlaceholderDummy";
            // 
            // rbLegendNameValueCustomFormat
            // 
            resources.ApplyResources(this.rbLegendNameValueCustomFormat, "rbLegendNameValueCustomFormat");
            this.rbLegendNameValueCustomFormat.Name = "rbLegendNameValueCustomFormat";
            this.rbLegendNameValueCustomFormat.TabStop = true;
            this.rbLegendNameValueCustomFormat.UseVisualStyleBackColor = true;
            this.rbLegendNameValueCustomFormat.CheckedChanged += new System.EventHandler(this.RadioCheckedChanged);
            // 
            // cbShowLeadingZeros
            // 
            resources.ApplyResources(this.cbShowLeadingZeros, "cbShowLeadingZeros");
            this.cbShowLeadingZeros.Name = "cbShowLeadingZeros";
            this.cbShowLeadingZeros.UseVisualStyleBackColor = true;
            // 
            // spPrecision
            // 
            resources.ApplyResources(this.spPrecision, "spPrecision");
            this.spPrecision.Maximum = new decimal(new int[] {
            250,
            0,
            0,
            0});
            this.spPrecision.Name = "spPrecision";
            this.spPrecision.Notation = qualelia.Utilities.Forms.NotationType.General;
            this.spPrecision.Value = new decimal(new int[] {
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
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // spWidth
            // 
            resources.ApplyResources(this.spWidth, "spWidth");
            this.spWidth.Maximum = new decimal(new int[] {
            250,
            0,
            0,
            0});
            this.spWidth.Name = "spWidth";
            this.spWidth.Notation = qualelia.Utilities.Forms.NotationType.General;
            this.spWidth.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // ckDigitalColor
            // 
            resources.ApplyResources(this.ckDigitalColor, "ckDigitalColor");
            this.ckDigitalColor.Name = "ckDigitalColor";
            this.ckDigitalColor.UseVisualStyleBackColor = true;
            // 
            // btDigitalColor
            // 
            this.btDigitalColor.AllowTransparant = false;
            this.btDigitalColor.DifferentColors = false;
            resources.ApplyResources(this.btDigitalColor, "btDigitalColor");
            this.btDigitalColor.Name = "btDigitalColor";
            this.btDigitalColor.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            // 
            // lbLegendContent
            // 
            resources.ApplyResources(this.lbLegendContent, "lbLegendContent");
            this.lbLegendContent.Name = "lbLegendContent";
            // 
            // cbLegendStyle
            // 
            this.cbLegendStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLegendStyle.FormattingEnabled = true;
            resources.ApplyResources(this.cbLegendStyle, "cbLegendStyle");
            this.cbLegendStyle.Name = "cbLegendStyle";
            this.cbLegendStyle.SelectedIndexChanged += new System.EventHandler(this.cbLegendStyle_SelectedIndexChanged);
            // 
            // lbLegendStyle
            // 
            resources.ApplyResources(this.lbLegendStyle, "lbLegendStyle");
            this.lbLegendStyle.Name = "lbLegendStyle";
            // 
            // pnlOpacity
            // 
            resources.ApplyResources(this.pnlOpacity, "pnlOpacity");
            this.pnlOpacity.Controls.Add(this.spOpacity);
            this.pnlOpacity.Controls.Add(this.label2);
            this.pnlOpacity.Controls.Add(this.label1);
            this.pnlOpacity.Name = "pnlOpacity";
            // 
            // spOpacity
            // 
            resources.ApplyResources(this.spOpacity, "spOpacity");
            this.spOpacity.Name = "spOpacity";
            this.spOpacity.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // gbToolTip
            // 
            resources.ApplyResources(this.gbToolTip, "gbToolTip");
            this.gbToolTip.Controls.Add(this.lbTTContent);
            this.gbToolTip.Controls.Add(this.rbTTCustom);
            this.gbToolTip.Controls.Add(this.rbTTComments);
            this.gbToolTip.Controls.Add(this.tbTTCustomString);
            this.gbToolTip.Name = "gbToolTip";
            this.gbToolTip.TabStop = false;
            // 
            // lbTTContent
            // 
            resources.ApplyResources(this.lbTTContent, "lbTTContent");
            this.lbTTContent.Name = "lbTTContent";
            // 
            // rbTTCustom
            // 
            resources.ApplyResources(this.rbTTCustom, "rbTTCustom");
            this.rbTTCustom.Name = "rbTTCustom";
            this.rbTTCustom.TabStop = true;
            this.rbTTCustom.UseVisualStyleBackColor = true;
            this.rbTTCustom.CheckedChanged += new System.EventHandler(this.CustomTooltipCheckedChanged);
            // 
            // rbTTComments
            // 
            resources.ApplyResources(this.rbTTComments, "rbTTComments");
            this.rbTTComments.Name = "rbTTComments";
            this.rbTTComments.TabStop = true;
            this.rbTTComments.UseVisualStyleBackColor = true;
            this.rbTTComments.CheckedChanged += new System.EventHandler(this.CustomTooltipCheckedChanged);
            // 
            // ttFormatHelp
            // 
            this.ttFormatHelp.AutomaticDelay = 0;
            this.ttFormatHelp.AutoPopDelay = 5000;
            this.ttFormatHelp.InitialDelay = 0;
            this.ttFormatHelp.ReshowDelay = 100;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbToolTip);
            this.Controls.Add(this.gbLegend);
            this.Name = "LegendPropertiesCtrl";
            this.gbLegend.ResumeLayout(false);
            this.gbLegend.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spPrecision)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spWidth)).EndInit();
            this.pnlOpacity.ResumeLayout(false);
            this.pnlOpacity.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spOpacity)).EndInit();
            this.gbToolTip.ResumeLayout(false);
            this.gbToolTip.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TextBox tbTTCustomString;
        private System.Windows.Forms.TextBox tbLegendCustomString;
        private System.Windows.Forms.RadioButton rbLegendNameValueDefaultFormat;
        private System.Windows.Forms.RadioButton rbLegendCustom;
        private System.Windows.Forms.RadioButton rbLegendName;
        private System.Windows.Forms.GroupBox gbLegend;
        private System.Windows.Forms.GroupBox gbToolTip;
        private System.Windows.Forms.ComboBox cbLegendStyle;
        private System.Windows.Forms.Label lbLegendStyle;
        private System.Windows.Forms.ToolTip ttFormatHelp;
        private System.Windows.Forms.Label lbLegendContent;
        private System.Windows.Forms.Label lbTTContent;
        private System.Windows.Forms.RadioButton rbTTCustom;
        private System.Windows.Forms.RadioButton rbTTComments;
        private System.Windows.Forms.CheckBox ckDigitalColor;
        private ButtonColorEdit btDigitalColor;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown spOpacity;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel pnlOpacity;
        private System.Windows.Forms.Label label3;
        private FormattedNumericUpDown spWidth;
        private FormattedNumericUpDown spPrecision;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox cbShowLeadingZeros;
        private System.Windows.Forms.RadioButton rbLegendNameValueCustomFormat;
        private System.Windows.Forms.ComboBox cbLegendTextSignalPlaceholderDummy;
        private System.Windows.Forms.RadioButton rbLegendTextSignal;
        private System.Windows.Forms.CheckBox ckHideInvisibleSignals;
    }
}
