namespace cytaRio.QuadaRo.Common.Protection
{
    partial class ProtectionControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProtectionControl));
            this.tbPass = new System.Windows.Forms.TextBox();
            this.lbEnablePassword = new System.Windows.Forms.Label();
            this.btnUnlock = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tbPass
            // 
            resources.ApplyResources(this.tbPass, "tbPass");
            this.tbPass.Name = "tbPass";
            // 
            // lbEnablePassword
            // 
            resources.ApplyResources(this.lbEnablePassword, "lbEnablePassword");
            this.lbEnablePassword.Name = "lbEnablePassword";
            // 
            // btnUnlock
            // 
            resources.ApplyResources(this.btnUnlock, "btnUnlock");
            this.btnUnlock.Name = "btnUnlock";
            this.btnUnlock.UseVisualStyleBackColor = true;
            this.btnUnlock.Click += new System.EventHandler(this.btnUnlock_Click);
            // 
            // ProtectionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.btnUnlock);
            this.Controls.Add(this.lbEnablePassword);
            this.Controls.Add(this.tbPass);
            this.Name = "ProtectionControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox tbPass;
        private System.Windows.Forms.Label lbEnablePassword;
        private System.Windows.Forms.Button btnUnlock;
    }
}
