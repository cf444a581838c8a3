namespace cytaRio.QuadaRo.Profiles.SignalMapper
{
    partial class SignalMapperProfileGeneralControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalMapperProfileGeneralControl));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.pnlComm2Src = new System.Windows.Forms.Panel();
            this.ckComm2AllowOverride = new System.Windows.Forms.CheckBox();
            this.rbComm2FromProfile = new System.Windows.Forms.RadioButton();
            this.rbComm2FromSrcSig = new System.Windows.Forms.RadioButton();
            this.label5 = new System.Windows.Forms.Label();
            this.pnlComm1Src = new System.Windows.Forms.Panel();
            this.ckComm1AllowOverride = new System.Windows.Forms.CheckBox();
            this.rbComm1FromProfile = new System.Windows.Forms.RadioButton();
            this.rbComm1FromSrcSig = new System.Windows.Forms.RadioButton();
            this.label4 = new System.Windows.Forms.Label();
            this.pnlUnitSrc = new System.Windows.Forms.Panel();
            this.ckUnitAllowOverride = new System.Windows.Forms.CheckBox();
            this.rbUnitFromProfile = new System.Windows.Forms.RadioButton();
            this.rbUnitFromSrcSig = new System.Windows.Forms.RadioButton();
            this.pnlNameSrc = new System.Windows.Forms.Panel();
            this.rbNameFromProfile = new System.Windows.Forms.RadioButton();
            this.rbNameFromSrcSig = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.pnlComm2Src.SuspendLayout();
            this.pnlComm1Src.SuspendLayout();
            this.pnlUnitSrc.SuspendLayout();
            this.pnlNameSrc.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.pnlComm2Src);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.pnlComm1Src);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.pnlUnitSrc);
            this.groupBox1.Controls.Add(this.pnlNameSrc);
            this.groupBox1.Controls.Add(this.label3);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // pnlComm2Src
            // 
            this.pnlComm2Src.Controls.Add(this.ckComm2AllowOverride);
            this.pnlComm2Src.Controls.Add(this.rbComm2FromProfile);
            this.pnlComm2Src.Controls.Add(this.rbComm2FromSrcSig);
            resources.ApplyResources(this.pnlComm2Src, "pnlComm2Src");
            this.pnlComm2Src.Name = "pnlComm2Src";
            // 
            // ckComm2AllowOverride
            // 
            resources.ApplyResources(this.ckComm2AllowOverride, "ckComm2AllowOverride");
            this.ckComm2AllowOverride.Name = "ckComm2AllowOverride";
            this.ckComm2AllowOverride.UseVisualStyleBackColor = true;
            this.ckComm2AllowOverride.CheckedChanged += new System.EventHandler(this.OnMetaDataAllowOverride_CheckedChanged);
            // 
            // rbComm2FromProfile
            // 
            resources.ApplyResources(this.rbComm2FromProfile, "rbComm2FromProfile");
            this.rbComm2FromProfile.Name = "rbComm2FromProfile";
            this.rbComm2FromProfile.TabStop = true;
            this.rbComm2FromProfile.UseVisualStyleBackColor = true;
            this.rbComm2FromProfile.CheckedChanged += new System.EventHandler(this.OnMetaDataSource_CheckedChanged);
            // 
            // rbComm2FromSrcSig
            // 
            resources.ApplyResources(this.rbComm2FromSrcSig, "rbComm2FromSrcSig");
            this.rbComm2FromSrcSig.Name = "rbComm2FromSrcSig";
            this.rbComm2FromSrcSig.TabStop = true;
            this.rbComm2FromSrcSig.UseVisualStyleBackColor = true;
            this.rbComm2FromSrcSig.CheckedChanged += new System.EventHandler(this.OnMetaDataSource_CheckedChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // pnlComm1Src
            // 
            this.pnlComm1Src.Controls.Add(this.ckComm1AllowOverride);
            this.pnlComm1Src.Controls.Add(this.rbComm1FromProfile);
            this.pnlComm1Src.Controls.Add(this.rbComm1FromSrcSig);
            resources.ApplyResources(this.pnlComm1Src, "pnlComm1Src");
            this.pnlComm1Src.Name = "pnlComm1Src";
            // 
            // ckComm1AllowOverride
            // 
            resources.ApplyResources(this.ckComm1AllowOverride, "ckComm1AllowOverride");
            this.ckComm1AllowOverride.Name = "ckComm1AllowOverride";
            this.ckComm1AllowOverride.UseVisualStyleBackColor = true;
            this.ckComm1AllowOverride.CheckedChanged += new System.EventHandler(this.OnMetaDataAllowOverride_CheckedChanged);
            // 
            // rbComm1FromProfile
            // 
            resources.ApplyResources(this.rbComm1FromProfile, "rbComm1FromProfile");
            this.rbComm1FromProfile.Name = "rbComm1FromProfile";
            this.rbComm1FromProfile.TabStop = true;
            this.rbComm1FromProfile.UseVisualStyleBackColor = true;
            this.rbComm1FromProfile.CheckedChanged += new System.EventHandler(this.OnMetaDataSource_CheckedChanged);
            // 
            // rbComm1FromSrcSig
            // 
            resources.ApplyResources(this.rbComm1FromSrcSig, "rbComm1FromSrcSig");
            this.rbComm1FromSrcSig.Name = "rbComm1FromSrcSig";
            this.rbComm1FromSrcSig.TabStop = true;
            this.rbComm1FromSrcSig.UseVisualStyleBackColor = true;
            this.rbComm1FromSrcSig.CheckedChanged += new System.EventHandler(this.OnMetaDataSource_CheckedChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // pnlUnitSrc
            // 
            this.pnlUnitSrc.Controls.Add(this.ckUnitAllowOverride);
            this.pnlUnitSrc.Controls.Add(this.rbUnitFromProfile);
            this.pnlUnitSrc.Controls.Add(this.rbUnitFromSrcSig);
            resources.ApplyResources(this.pnlUnitSrc, "pnlUnitSrc");
            this.pnlUnitSrc.Name = "pnlUnitSrc";
            // 
            // ckUnitAllowOverride
            // 
            resources.ApplyResources(this.ckUnitAllowOverride, "ckUnitAllowOverride");
            this.ckUnitAllowOverride.Name = "ckUnitAllowOverride";
            this.ckUnitAllowOverride.UseVisualStyleBackColor = true;
            this.ckUnitAllowOverride.CheckedChanged += new System.EventHandler(this.OnMetaDataAllowOverride_CheckedChanged);
            // 
            // rbUnitFromProfile
            // 
            resources.ApplyResources(this.rbUnitFromProfile, "rbUnitFromProfile");
            this.rbUnitFromProfile.Name = "rbUnitFromProfile";
            this.rbUnitFromProfile.TabStop = true;
            this.rbUnitFromProfile.UseVisualStyleBackColor = true;
            this.rbUnitFromProfile.CheckedChanged += new System.EventHandler(this.OnMetaDataSource_CheckedChanged);
            // 
            // rbUnitFromSrcSig
            // 
            resources.ApplyResources(this.rbUnitFromSrcSig, "rbUnitFromSrcSig");
            this.rbUnitFromSrcSig.Name = "rbUnitFromSrcSig";
            this.rbUnitFromSrcSig.TabStop = true;
            this.rbUnitFromSrcSig.UseVisualStyleBackColor = true;
            this.rbUnitFromSrcSig.CheckedChanged += new System.EventHandler(this.OnMetaDataSource_CheckedChanged);
            // 
            // pnlNameSrc
            // 
            this.pnlNameSrc.Controls.Add(this.rbNameFromProfile);
            this.pnlNameSrc.Controls.Add(this.rbNameFromSrcSig);
            resources.ApplyResources(this.pnlNameSrc, "pnlNameSrc");
            this.pnlNameSrc.Name = "pnlNameSrc";
            // 
            // rbNameFromProfile
            // 
            resources.ApplyResources(this.rbNameFromProfile, "rbNameFromProfile");
            this.rbNameFromProfile.Name = "rbNameFromProfile";
            this.rbNameFromProfile.TabStop = true;
            this.rbNameFromProfile.UseVisualStyleBackColor = true;
            this.rbNameFromProfile.CheckedChanged += new System.EventHandler(this.OnMetaDataSource_CheckedChanged);
            // 
            // rbNameFromSrcSig
            // 
            resources.ApplyResources(this.rbNameFromSrcSig, "rbNameFromSrcSig");
            this.rbNameFromSrcSig.Name = "rbNameFromSrcSig";
            this.rbNameFromSrcSig.TabStop = true;
            this.rbNameFromSrcSig.UseVisualStyleBackColor = true;
            this.rbNameFromSrcSig.CheckedChanged += new System.EventHandler(this.OnMetaDataSource_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // SignalMapperProfileGeneralControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "SignalMapperProfileGeneralControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.pnlComm2Src.ResumeLayout(false);
            this.pnlComm2Src.PerformLayout();
            this.pnlComm1Src.ResumeLayout(false);
            this.pnlComm1Src.PerformLayout();
            this.pnlUnitSrc.ResumeLayout(false);
            this.pnlUnitSrc.PerformLayout();
            this.pnlNameSrc.ResumeLayout(false);
            this.pnlNameSrc.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Panel pnlNameSrc;
        private System.Windows.Forms.RadioButton rbNameFromProfile;
        private System.Windows.Forms.RadioButton rbNameFromSrcSig;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel pnlUnitSrc;
        private System.Windows.Forms.RadioButton rbUnitFromProfile;
        private System.Windows.Forms.RadioButton rbUnitFromSrcSig;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel pnlComm1Src;
        private System.Windows.Forms.CheckBox ckComm1AllowOverride;
        private System.Windows.Forms.RadioButton rbComm1FromProfile;
        private System.Windows.Forms.RadioButton rbComm1FromSrcSig;
        private System.Windows.Forms.CheckBox ckUnitAllowOverride;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Panel pnlComm2Src;
        private System.Windows.Forms.CheckBox ckComm2AllowOverride;
        private System.Windows.Forms.RadioButton rbComm2FromProfile;
        private System.Windows.Forms.RadioButton rbComm2FromSrcSig;
    }
}
