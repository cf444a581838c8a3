namespace cytaRio.QuadaRo.Inspectra.Controls.Forms
{
    partial class TeachLimitPercentagesForm
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TeachLimitPercentagesForm));
            this.label1 = new System.Windows.Forms.Label();
            this.lbLimit1 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lbStdText1 = new System.Windows.Forms.Label();
            this.lbLimitText1 = new System.Windows.Forms.Label();
            this.lbLimit2 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.lbLimitText2 = new System.Windows.Forms.Label();
            this.lbStdText2 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.radioSimple = new System.Windows.Forms.RadioButton();
            this.radioAdvanced = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.nud2_std_factor = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.nud2_limit_factor = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.nud1_std_factor = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.nud1_limit_factor = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.nud_ReferenceNoise = new qualelia.Utilities.Forms.FormattedNumericUpDown();
            this.cbNoiseLevel = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.nud2_std_factor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud2_limit_factor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud1_std_factor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud1_limit_factor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_ReferenceNoise)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lbLimit1
            // 
            resources.ApplyResources(this.lbLimit1, "lbLimit1");
            this.lbLimit1.Name = "lbLimit1";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.button1_Click);
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.button2_Click);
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
            // lbStdText1
            // 
            resources.ApplyResources(this.lbStdText1, "lbStdText1");
            this.lbStdText1.Name = "lbStdText1";
            // 
            // lbLimitText1
            // 
            resources.ApplyResources(this.lbLimitText1, "lbLimitText1");
            this.lbLimitText1.Name = "lbLimitText1";
            // 
            // lbLimit2
            // 
            resources.ApplyResources(this.lbLimit2, "lbLimit2");
            this.lbLimit2.Name = "lbLimit2";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // lbLimitText2
            // 
            resources.ApplyResources(this.lbLimitText2, "lbLimitText2");
            this.lbLimitText2.Name = "lbLimitText2";
            // 
            // lbStdText2
            // 
            resources.ApplyResources(this.lbStdText2, "lbStdText2");
            this.lbStdText2.Name = "lbStdText2";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // radioSimple
            // 
            resources.ApplyResources(this.radioSimple, "radioSimple");
            this.radioSimple.Name = "radioSimple";
            this.radioSimple.TabStop = true;
            this.radioSimple.UseVisualStyleBackColor = true;
            this.radioSimple.CheckedChanged += new System.EventHandler(this.radioSimple_CheckedChanged);
            // 
            // radioAdvanced
            // 
            resources.ApplyResources(this.radioAdvanced, "radioAdvanced");
            this.radioAdvanced.Name = "radioAdvanced";
            this.radioAdvanced.TabStop = true;
            this.radioAdvanced.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // nud2_std_factor
            // 
            this.nud2_std_factor.DecimalPlaces = 4;
            resources.ApplyResources(this.nud2_std_factor, "nud2_std_factor");
            this.nud2_std_factor.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.nud2_std_factor.Minimum = new decimal(new int[] {
            10000000,
            0,
            0,
            -2147483648});
            this.nud2_std_factor.Name = "nud2_std_factor";
            this.nud2_std_factor.Notation = qualelia.Utilities.Forms.NotationType.Percent;
            // 
            // nud2_limit_factor
            // 
            this.nud2_limit_factor.DecimalPlaces = 4;
            resources.ApplyResources(this.nud2_limit_factor, "nud2_limit_factor");
            this.nud2_limit_factor.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.nud2_limit_factor.Minimum = new decimal(new int[] {
            10000000,
            0,
            0,
            -2147483648});
            this.nud2_limit_factor.Name = "nud2_limit_factor";
            this.nud2_limit_factor.Notation = qualelia.Utilities.Forms.NotationType.Percent;
            // 
            // nud1_std_factor
            // 
            this.nud1_std_factor.DecimalPlaces = 4;
            resources.ApplyResources(this.nud1_std_factor, "nud1_std_factor");
            this.nud1_std_factor.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.nud1_std_factor.Minimum = new decimal(new int[] {
            10000000,
            0,
            0,
            -2147483648});
            this.nud1_std_factor.Name = "nud1_std_factor";
            this.nud1_std_factor.Notation = qualelia.Utilities.Forms.NotationType.Percent;
            // 
            // nud1_limit_factor
            // 
            this.nud1_limit_factor.DecimalPlaces = 4;
            resources.ApplyResources(this.nud1_limit_factor, "nud1_limit_factor");
            this.nud1_limit_factor.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.nud1_limit_factor.Minimum = new decimal(new int[] {
            10000000,
            0,
            0,
            -2147483648});
            this.nud1_limit_factor.Name = "nud1_limit_factor";
            this.nud1_limit_factor.Notation = qualelia.Utilities.Forms.NotationType.Percent;
            // 
            // nud_ReferenceNoise
            // 
            this.nud_ReferenceNoise.DecimalPlaces = 4;
            resources.ApplyResources(this.nud_ReferenceNoise, "nud_ReferenceNoise");
            this.nud_ReferenceNoise.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
            this.nud_ReferenceNoise.Minimum = new decimal(new int[] {
            10000000,
            0,
            0,
            -2147483648});
            this.nud_ReferenceNoise.Name = "nud_ReferenceNoise";
            this.nud_ReferenceNoise.Notation = qualelia.Utilities.Forms.NotationType.Percent;
            // 
            // cbNoiseLevel
            // 
            resources.ApplyResources(this.cbNoiseLevel, "cbNoiseLevel");
            this.cbNoiseLevel.Name = "cbNoiseLevel";
            this.cbNoiseLevel.UseVisualStyleBackColor = true;
            this.cbNoiseLevel.CheckedChanged += new System.EventHandler(this.cbNoiseLevel_CheckedChanged);
            // 
            // TeachLimitPercentagesForm
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.cbNoiseLevel);
            this.Controls.Add(this.nud_ReferenceNoise);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.radioAdvanced);
            this.Controls.Add(this.radioSimple);
            this.Controls.Add(this.nud2_std_factor);
            this.Controls.Add(this.nud2_limit_factor);
            this.Controls.Add(this.lbLimit2);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.lbLimitText2);
            this.Controls.Add(this.lbStdText2);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.nud1_std_factor);
            this.Controls.Add(this.nud1_limit_factor);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lbLimit1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lbLimitText1);
            this.Controls.Add(this.lbStdText1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TeachLimitPercentagesForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            ((System.ComponentModel.ISupportInitialize)(this.nud2_std_factor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud2_limit_factor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud1_std_factor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud1_limit_factor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_ReferenceNoise)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        protected System.Windows.Forms.Button btnOk;
        protected System.Windows.Forms.Label label1;
        protected System.Windows.Forms.Label lbLimit1;
        protected qualelia.Utilities.Forms.FormattedNumericUpDown nud1_limit_factor;
        protected System.Windows.Forms.Label label3;
        protected qualelia.Utilities.Forms.FormattedNumericUpDown nud1_std_factor;
        protected System.Windows.Forms.Label label4;
        protected System.Windows.Forms.Label lbStdText1;
        protected System.Windows.Forms.Label lbLimitText1;
        protected qualelia.Utilities.Forms.FormattedNumericUpDown nud2_std_factor;
        protected qualelia.Utilities.Forms.FormattedNumericUpDown nud2_limit_factor;
        protected System.Windows.Forms.Label lbLimit2;
        protected System.Windows.Forms.Label label8;
        protected System.Windows.Forms.Label lbLimitText2;
        protected System.Windows.Forms.Label lbStdText2;
        protected System.Windows.Forms.Label label11;
        protected System.Windows.Forms.Label label12;
        protected System.Windows.Forms.RadioButton radioSimple;
        protected System.Windows.Forms.RadioButton radioAdvanced;
        protected System.Windows.Forms.Label label2;
        protected System.Windows.Forms.Button btnCancel;
        protected qualelia.Utilities.Forms.FormattedNumericUpDown nud_ReferenceNoise;
        private System.Windows.Forms.CheckBox cbNoiseLevel;
    }
}
