using System.Windows.Forms;

namespace qualelia.View.FFT.Dialogs
{
    partial class ControlCurveCycle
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlCurveCycle));
            this.gbSignals = new System.Windows.Forms.GroupBox();
            this.lblDataRateValue = new System.Windows.Forms.Label();
            this.lblDataRate = new System.Windows.Forms.Label();
            this.tbData = new System.Windows.Forms.TextBox();
            this.lblDataSource = new System.Windows.Forms.Label();
            this.gbVisuals = new System.Windows.Forms.GroupBox();
            this.improveVisibiltyCheckbox = new System.Windows.Forms.CheckBox();
            this.comboFill = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.comboColor = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.comboStyle = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.gbSignals.SuspendLayout();
            this.gbVisuals.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbSignals
            // 
            resources.ApplyResources(this.gbSignals, "gbSignals");
            this.gbSignals.Controls.Add(this.lblDataRateValue);
            this.gbSignals.Controls.Add(this.lblDataRate);
            this.gbSignals.Controls.Add(this.tbData);
            this.gbSignals.Controls.Add(this.lblDataSource);
            this.gbSignals.Name = "gbSignals";
            this.gbSignals.TabStop = false;
            // 
            // lblDataRateValue
            // 
            resources.ApplyResources(this.lblDataRateValue, "lblDataRateValue");
            this.lblDataRateValue.Name = "lblDataRateValue";
            // 
            // lblDataRate
            // 
            resources.ApplyResources(this.lblDataRate, "lblDataRate");
            this.lblDataRate.Name = "lblDataRate";
            // 
            // tbData
            // 
            resources.ApplyResources(this.tbData, "tbData");
            this.tbData.Name = "tbData";
            // 
            // lblDataSource
            // 
            resources.ApplyResources(this.lblDataSource, "lblDataSource");
            this.lblDataSource.Name = "lblDataSource";
            // 
            // gbVisuals
            // 
            resources.ApplyResources(this.gbVisuals, "gbVisuals");
            this.gbVisuals.Controls.Add(this.improveVisibiltyCheckbox);
            this.gbVisuals.Controls.Add(this.comboFill);
            this.gbVisuals.Controls.Add(this.label10);
            this.gbVisuals.Controls.Add(this.comboColor);
            this.gbVisuals.Controls.Add(this.label12);
            this.gbVisuals.Controls.Add(this.comboStyle);
            this.gbVisuals.Controls.Add(this.label13);
            this.gbVisuals.Name = "gbVisuals";
            this.gbVisuals.TabStop = false;
            // 
            // improveVisibiltyCheckbox
            // 
            resources.ApplyResources(this.improveVisibiltyCheckbox, "improveVisibiltyCheckbox");
            this.improveVisibiltyCheckbox.Name = "improveVisibiltyCheckbox";
            this.improveVisibiltyCheckbox.UseVisualStyleBackColor = true;
            // 
            // comboFill
            // 
            this.comboFill.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboFill.FormattingEnabled = true;
            this.comboFill.Items.AddRange(new object[] {
            resources.GetString("comboFill.Items"),
            resources.GetString("comboFill.Items1"),
            resources.GetString("comboFill.Items2")});
            resources.ApplyResources(this.comboFill, "comboFill");
            this.comboFill.Name = "comboFill";
            this.comboFill.SelectedIndexChanged += new System.EventHandler(this.comboFill_SelectedIndexChanged);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // comboColor
            // 
            this.comboColor.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboColor.FormattingEnabled = true;
            resources.ApplyResources(this.comboColor, "comboColor");
            this.comboColor.Name = "comboColor";
            this.comboColor.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboColor_DrawItem);
            this.comboColor.SelectedIndexChanged += new System.EventHandler(this.comboColor_SelectedIndexChanged);
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // comboStyle
            // 
            this.comboStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboStyle.FormattingEnabled = true;
            this.comboStyle.Items.AddRange(new object[] {
            resources.GetString("comboStyle.Items"),
            resources.GetString("comboStyle.Items1"),
            resources.GetString("comboStyle.Items2"),
            resources.GetString("comboStyle.Items3")});
            resources.ApplyResources(this.comboStyle, "comboStyle");
            this.comboStyle.Name = "comboStyle";
            this.comboStyle.SelectedIndexChanged += new System.EventHandler(this.comboStyle_SelectedIndexChanged);
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // ControlCurveCycle
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbVisuals);
            this.Controls.Add(this.gbSignals);
            this.Name = "ControlCurveCycle";
            this.gbSignals.ResumeLayout(false);
            this.gbSignals.PerformLayout();
            this.gbVisuals.ResumeLayout(false);
            this.gbVisuals.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbSignals;
        private System.Windows.Forms.Label lblDataRateValue;
        private System.Windows.Forms.Label lblDataRate;
        private System.Windows.Forms.TextBox tbData;
        private Label lblDataSource;
        private GroupBox gbVisuals;
        private CheckBox improveVisibiltyCheckbox;
        private ComboBox comboFill;
        private Label label10;
        private ComboBox comboColor;
        private Label label12;
        private ComboBox comboStyle;
        private Label label13;
    }
}
