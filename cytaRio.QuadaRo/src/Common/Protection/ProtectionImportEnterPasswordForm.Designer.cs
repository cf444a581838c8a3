namespace cytaRio.QuadaRo.Common.Protection
{
    partial class ProtectionImportEnterPasswordForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProtectionImportEnterPasswordForm));
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.lbText = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.lbPassword = new System.Windows.Forms.Label();
            this.lbSchemeName = new System.Windows.Forms.Label();
            this.tbSchemeName = new System.Windows.Forms.TextBox();
            this.tbSchemeId = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbElements = new System.Windows.Forms.TextBox();
            this.lbSchemeVersion = new System.Windows.Forms.Label();
            this.tbSchemeVersion = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // tbPassword
            // 
            resources.ApplyResources(this.tbPassword, "tbPassword");
            this.tbPassword.Name = "tbPassword";
            // 
            // lbText
            // 
            resources.ApplyResources(this.lbText, "lbText");
            this.lbText.Name = "lbText";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lbPassword
            // 
            resources.ApplyResources(this.lbPassword, "lbPassword");
            this.lbPassword.Name = "lbPassword";
            // 
            // lbSchemeName
            // 
            resources.ApplyResources(this.lbSchemeName, "lbSchemeName");
            this.lbSchemeName.Name = "lbSchemeName";
            // 
            // tbSchemeName
            // 
            resources.ApplyResources(this.tbSchemeName, "tbSchemeName");
            this.tbSchemeName.Name = "tbSchemeName";
            this.tbSchemeName.ReadOnly = true;
            this.tbSchemeName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress);
            // 
            // tbSchemeId
            // 
            resources.ApplyResources(this.tbSchemeId, "tbSchemeId");
            this.tbSchemeId.Name = "tbSchemeId";
            this.tbSchemeId.ReadOnly = true;
            this.tbSchemeId.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbElements
            // 
            resources.ApplyResources(this.tbElements, "tbElements");
            this.tbElements.Name = "tbElements";
            this.tbElements.ReadOnly = true;
            // 
            // lbSchemeVersion
            // 
            resources.ApplyResources(this.lbSchemeVersion, "lbSchemeVersion");
            this.lbSchemeVersion.Name = "lbSchemeVersion";
            // 
            // tbSchemeVersion
            // 
            resources.ApplyResources(this.tbSchemeVersion, "tbSchemeVersion");
            this.tbSchemeVersion.Name = "tbSchemeVersion";
            this.tbSchemeVersion.ReadOnly = true;
            this.tbSchemeVersion.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress);
            // 
            // ProtectionImportEnterPasswordForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
            this.Controls.Add(this.tbElements);
            this.Controls.Add(this.lbSchemeVersion);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lbSchemeName);
            this.Controls.Add(this.lbPassword);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lbText);
            this.Controls.Add(this.tbSchemeVersion);
            this.Controls.Add(this.tbSchemeId);
            this.Controls.Add(this.tbSchemeName);
            this.Controls.Add(this.tbPassword);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProtectionImportEnterPasswordForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.Label lbText;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label lbPassword;
        private System.Windows.Forms.Label lbSchemeName;
        private System.Windows.Forms.TextBox tbSchemeName;
        private System.Windows.Forms.TextBox tbSchemeId;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbElements;
        private System.Windows.Forms.Label lbSchemeVersion;
        private System.Windows.Forms.TextBox tbSchemeVersion;
    }
}
