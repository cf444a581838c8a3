namespace cytaRio.QuadaRo.Inspectra.Controls.BMWizard
{
    partial class BMWizardHarmonicControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BMWizardHarmonicControl));
            this.udLower = new System.Windows.Forms.NumericUpDown();
            this.udUpper = new System.Windows.Forms.NumericUpDown();
            this.comboType = new System.Windows.Forms.ComboBox();
            this.lbNbLower = new System.Windows.Forms.Label();
            this.lbNbUpper = new System.Windows.Forms.Label();
            this.lbType = new System.Windows.Forms.Label();
            this.lbName = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.ttFormatHelp = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.udLower)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.udUpper)).BeginInit();
            this.SuspendLayout();
            // 
            // udLower
            // 
            resources.ApplyResources(this.udLower, "udLower");
            this.udLower.Name = "udLower";
            this.udLower.ValueChanged += new System.EventHandler(this.udLower_ValueChanged);
            // 
            // udUpper
            // 
            resources.ApplyResources(this.udUpper, "udUpper");
            this.udUpper.Name = "udUpper";
            this.udUpper.ValueChanged += new System.EventHandler(this.udUpper_ValueChanged);
            // 
            // comboType
            // 
            this.comboType.FormattingEnabled = true;
            resources.ApplyResources(this.comboType, "comboType");
            this.comboType.Name = "comboType";
            this.comboType.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
            // 
            // lbNbLower
            // 
            resources.ApplyResources(this.lbNbLower, "lbNbLower");
            this.lbNbLower.Name = "lbNbLower";
            // 
            // lbNbUpper
            // 
            resources.ApplyResources(this.lbNbUpper, "lbNbUpper");
            this.lbNbUpper.Name = "lbNbUpper";
            // 
            // lbType
            // 
            resources.ApplyResources(this.lbType, "lbType");
            this.lbType.Name = "lbType";
            // 
            // lbName
            // 
            resources.ApplyResources(this.lbName, "lbName");
            this.lbName.Name = "lbName";
            // 
            // tbName
            // 
            resources.ApplyResources(this.tbName, "tbName");
            this.tbName.Name = "tbName";
            this.tbName.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            this.tbName.Enter += new System.EventHandler(this.tbName_Enter);
            // 
            // BMWizardHarmonicControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.lbName);
            this.Controls.Add(this.lbType);
            this.Controls.Add(this.lbNbUpper);
            this.Controls.Add(this.lbNbLower);
            this.Controls.Add(this.comboType);
            this.Controls.Add(this.udUpper);
            this.Controls.Add(this.udLower);
            this.Name = "BMWizardHarmonicControl";
            ((System.ComponentModel.ISupportInitialize)(this.udLower)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.udUpper)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.NumericUpDown udLower;
        private System.Windows.Forms.NumericUpDown udUpper;
        private System.Windows.Forms.ComboBox comboType;
        private System.Windows.Forms.Label lbNbLower;
        private System.Windows.Forms.Label lbNbUpper;
        private System.Windows.Forms.Label lbType;
        private System.Windows.Forms.Label lbName;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.ToolTip ttFormatHelp;
    }
}
