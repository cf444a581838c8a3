namespace qualelia.View.FFT.Dialogs
{
    partial class ControlAxesBaseSlave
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlAxesBaseSlave));
            this.gbBaseAxes = new System.Windows.Forms.GroupBox();
            this.radioNoScaling = new System.Windows.Forms.RadioButton();
            this.radioFollowMainwindowScale = new System.Windows.Forms.RadioButton();
            this.radioManualScale = new System.Windows.Forms.RadioButton();
            this.cbInvertScale = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.udManualMax = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.udManualMin = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.radioLin = new System.Windows.Forms.RadioButton();
            this.radioLog = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.gbBaseAxes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udManualMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udManualMin)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbBaseAxes
            // 
            resources.ApplyResources(this.gbBaseAxes, "gbBaseAxes");
            this.gbBaseAxes.Controls.Add(this.cbInvertScale);
            this.gbBaseAxes.Controls.Add(this.label1);
            this.gbBaseAxes.Controls.Add(this.radioLin);
            this.gbBaseAxes.Controls.Add(this.radioLog);
            this.gbBaseAxes.Name = "gbBaseAxes";
            this.gbBaseAxes.TabStop = false;
            // 
            // radioNoScaling
            // 
            resources.ApplyResources(this.radioNoScaling, "radioNoScaling");
            this.radioNoScaling.Name = "radioNoScaling";
            this.radioNoScaling.TabStop = true;
            this.radioNoScaling.UseVisualStyleBackColor = true;
            // 
            // radioFollowMainwindowScale
            // 
            resources.ApplyResources(this.radioFollowMainwindowScale, "radioFollowMainwindowScale");
            this.radioFollowMainwindowScale.Name = "radioFollowMainwindowScale";
            this.radioFollowMainwindowScale.TabStop = true;
            this.radioFollowMainwindowScale.UseVisualStyleBackColor = true;
            // 
            // radioManualScale
            // 
            resources.ApplyResources(this.radioManualScale, "radioManualScale");
            this.radioManualScale.Name = "radioManualScale";
            this.radioManualScale.TabStop = true;
            this.radioManualScale.UseVisualStyleBackColor = true;
            // 
            // cbInvertScale
            // 
            resources.ApplyResources(this.cbInvertScale, "cbInvertScale");
            this.cbInvertScale.Name = "cbInvertScale";
            this.cbInvertScale.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // udManualMax
            // 
            resources.ApplyResources(this.udManualMax, "udManualMax");
            this.udManualMax.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.udManualMax.Name = "udManualMax";
            this.udManualMax.Notation = qualelia.Utilities.Forms.NotationType.Auto;
            this.udManualMax.ValueChanged += new System.EventHandler(this.udManualMax_ValueChanged);
            this.udManualMax.Validating += new System.ComponentModel.CancelEventHandler(this.udManualMax_Validating);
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
            // udManualMin
            // 
            resources.ApplyResources(this.udManualMin, "udManualMin");
            this.udManualMin.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.udManualMin.Name = "udManualMin";
            this.udManualMin.Notation = qualelia.Utilities.Forms.NotationType.Auto;
            this.udManualMin.ValueChanged += new System.EventHandler(this.udManualMin_ValueChanged);
            this.udManualMin.Validating += new System.ComponentModel.CancelEventHandler(this.udManualMin_Validating);
            // 
            // radioLin
            // 
            resources.ApplyResources(this.radioLin, "radioLin");
            this.radioLin.Name = "radioLin";
            this.radioLin.TabStop = true;
            this.radioLin.UseVisualStyleBackColor = true;
            // 
            // radioLog
            // 
            resources.ApplyResources(this.radioLog, "radioLog");
            this.radioLog.Name = "radioLog";
            this.radioLog.TabStop = true;
            this.radioLog.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.radioNoScaling);
            this.groupBox2.Controls.Add(this.udManualMin);
            this.groupBox2.Controls.Add(this.radioFollowMainwindowScale);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.radioManualScale);
            this.groupBox2.Controls.Add(this.udManualMax);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // ControlAxesBaseSlave
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.gbBaseAxes);
            this.Name = "ControlAxesBaseSlave";
            this.gbBaseAxes.ResumeLayout(false);
            this.gbBaseAxes.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.udManualMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udManualMin)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox gbBaseAxes;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton radioLog;
        private System.Windows.Forms.RadioButton radioLin;
        private System.Windows.Forms.Label label3;
        private qualelia.Utilities.Forms.FormattedNumericUpDown udManualMax;
        private System.Windows.Forms.Label label2;
        private qualelia.Utilities.Forms.FormattedNumericUpDown udManualMin;
        private System.Windows.Forms.CheckBox cbInvertScale;
        private System.Windows.Forms.RadioButton radioNoScaling;
        private System.Windows.Forms.RadioButton radioFollowMainwindowScale;
        private System.Windows.Forms.RadioButton radioManualScale;
        private System.Windows.Forms.GroupBox groupBox2;
    }
}
