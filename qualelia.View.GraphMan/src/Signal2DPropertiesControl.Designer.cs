namespace qualelia.View.GraphMan
{
    partial class Signal2DPropertiesControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Signal2DPropertiesControl));
            this.pnlZones = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tbEndZoneTemp = new System.Windows.Forms.TextBox();
            this.tbBeginZoneTemp = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
            this.pnlZones.SuspendLayout();
            this.SuspendLayout();
            // 
            // repositoryItemSpinEdit1.Mask
            // 
            this.repositoryItemSpinEdit1.Mask.EditMask = resources.GetString("repositoryItemSpinEdit1.Mask.EditMask");
            // 
            // pnlZones
            // 
            this.pnlZones.Controls.Add(this.label2);
            this.pnlZones.Controls.Add(this.label1);
            this.pnlZones.Controls.Add(this.tbEndZoneTemp);
            this.pnlZones.Controls.Add(this.tbBeginZoneTemp);
            resources.ApplyResources(this.pnlZones, "pnlZones");
            this.pnlZones.Name = "pnlZones";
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
            // tbEndZoneTemp
            // 
            resources.ApplyResources(this.tbEndZoneTemp, "tbEndZoneTemp");
            this.tbEndZoneTemp.Name = "tbEndZoneTemp";
            // 
            // tbBeginZoneTemp
            // 
            resources.ApplyResources(this.tbBeginZoneTemp, "tbBeginZoneTemp");
            this.tbBeginZoneTemp.Name = "tbBeginZoneTemp";
            // 
            // Signal2DPropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlZones);
            this.Name = "Signal2DPropertiesControl";
            this.Controls.SetChildIndex(this.pnlZones, 0);
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
            this.pnlZones.ResumeLayout(false);
            this.pnlZones.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel pnlZones;
        private System.Windows.Forms.TextBox tbEndZoneTemp;
        private System.Windows.Forms.TextBox tbBeginZoneTemp;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
    }
}
