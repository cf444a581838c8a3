namespace qualelia.View.GraphMan
{
    partial class YAxisPropertiesTab
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YAxisPropertiesTab));
            this.label1 = new System.Windows.Forms.Label();
            this.cbDisplayMode = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.rbAutoscale = new System.Windows.Forms.RadioButton();
            this.rbManualscale = new System.Windows.Forms.RadioButton();
            this.lbMin = new System.Windows.Forms.Label();
            this.lbMax = new System.Windows.Forms.Label();
            this.tbMinTemp = new System.Windows.Forms.TextBox();
            this.tbMaxTemp = new System.Windows.Forms.TextBox();
            this.rbDynAutoscale = new System.Windows.Forms.RadioButton();
            this.rbDynAutoIncrOnly = new System.Windows.Forms.RadioButton();
            this.ckUseManual = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbManualRef = new System.Windows.Forms.TextBox();
            this.spManualMinor = new System.Windows.Forms.NumericUpDown();
            this.tbManualMajor = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.pnlManualGrid = new System.Windows.Forms.Panel();
            this.ckShowMinorTickGridLines = new System.Windows.Forms.CheckBox();
            this.rbVisual = new System.Windows.Forms.RadioButton();
            this.ckFlip = new System.Windows.Forms.CheckBox();
            this.ckShowUnit = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.cbScaleType = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.radioColorAutomatic = new System.Windows.Forms.RadioButton();
            this.radioColorCustom = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btColor = new qualelia.View.Utility.ButtonColorEdit();
            ((System.ComponentModel.ISupportInitialize)(this.spManualMinor)).BeginInit();
            this.pnlManualGrid.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cbDisplayMode
            // 
            this.cbDisplayMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbDisplayMode, "cbDisplayMode");
            this.cbDisplayMode.Items.AddRange(new object[] {
            resources.GetString("cbDisplayMode.Items"),
            resources.GetString("cbDisplayMode.Items1"),
            resources.GetString("cbDisplayMode.Items2")});
            this.cbDisplayMode.Name = "cbDisplayMode";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // rbAutoscale
            // 
            resources.ApplyResources(this.rbAutoscale, "rbAutoscale");
            this.rbAutoscale.Name = "rbAutoscale";
            // 
            // rbManualscale
            // 
            resources.ApplyResources(this.rbManualscale, "rbManualscale");
            this.rbManualscale.Name = "rbManualscale";
            this.rbManualscale.CheckedChanged += new System.EventHandler(this.rbManualscale_CheckedChanged);
            // 
            // lbMin
            // 
            resources.ApplyResources(this.lbMin, "lbMin");
            this.lbMin.Name = "lbMin";
            // 
            // lbMax
            // 
            resources.ApplyResources(this.lbMax, "lbMax");
            this.lbMax.Name = "lbMax";
            // 
            // tbMinTemp
            // 
            resources.ApplyResources(this.tbMinTemp, "tbMinTemp");
            this.tbMinTemp.Name = "tbMinTemp";
            // 
            // tbMaxTemp
            // 
            resources.ApplyResources(this.tbMaxTemp, "tbMaxTemp");
            this.tbMaxTemp.Name = "tbMaxTemp";
            // 
            // rbDynAutoscale
            // 
            resources.ApplyResources(this.rbDynAutoscale, "rbDynAutoscale");
            this.rbDynAutoscale.Name = "rbDynAutoscale";
            // 
            // rbDynAutoIncrOnly
            // 
            resources.ApplyResources(this.rbDynAutoIncrOnly, "rbDynAutoIncrOnly");
            this.rbDynAutoIncrOnly.Name = "rbDynAutoIncrOnly";
            // 
            // ckUseManual
            // 
            resources.ApplyResources(this.ckUseManual, "ckUseManual");
            this.ckUseManual.Name = "ckUseManual";
            this.ckUseManual.UseVisualStyleBackColor = true;
            this.ckUseManual.CheckedChanged += new System.EventHandler(this.ckUseManual_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tbManualRef
            // 
            resources.ApplyResources(this.tbManualRef, "tbManualRef");
            this.tbManualRef.Name = "tbManualRef";
            // 
            // spManualMinor
            // 
            resources.ApplyResources(this.spManualMinor, "spManualMinor");
            this.spManualMinor.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.spManualMinor.Name = "spManualMinor";
            // 
            // tbManualMajor
            // 
            resources.ApplyResources(this.tbManualMajor, "tbManualMajor");
            this.tbManualMajor.Name = "tbManualMajor";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // pnlManualGrid
            // 
            this.pnlManualGrid.Controls.Add(this.ckShowMinorTickGridLines);
            this.pnlManualGrid.Controls.Add(this.label5);
            this.pnlManualGrid.Controls.Add(this.ckUseManual);
            this.pnlManualGrid.Controls.Add(this.label4);
            this.pnlManualGrid.Controls.Add(this.label3);
            this.pnlManualGrid.Controls.Add(this.tbManualMajor);
            this.pnlManualGrid.Controls.Add(this.tbManualRef);
            this.pnlManualGrid.Controls.Add(this.spManualMinor);
            resources.ApplyResources(this.pnlManualGrid, "pnlManualGrid");
            this.pnlManualGrid.Name = "pnlManualGrid";
            // 
            // ckShowMinorTickGridLines
            // 
            resources.ApplyResources(this.ckShowMinorTickGridLines, "ckShowMinorTickGridLines");
            this.ckShowMinorTickGridLines.Name = "ckShowMinorTickGridLines";
            this.ckShowMinorTickGridLines.UseVisualStyleBackColor = true;
            // 
            // rbVisual
            // 
            resources.ApplyResources(this.rbVisual, "rbVisual");
            this.rbVisual.Name = "rbVisual";
            // 
            // ckFlip
            // 
            resources.ApplyResources(this.ckFlip, "ckFlip");
            this.ckFlip.Name = "ckFlip";
            this.ckFlip.UseVisualStyleBackColor = true;
            // 
            // ckShowUnit
            // 
            resources.ApplyResources(this.ckShowUnit, "ckShowUnit");
            this.ckShowUnit.Name = "ckShowUnit";
            this.ckShowUnit.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // cbScaleType
            // 
            this.cbScaleType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbScaleType, "cbScaleType");
            this.cbScaleType.Items.AddRange(new object[] {
            resources.GetString("cbScaleType.Items"),
            resources.GetString("cbScaleType.Items1")});
            this.cbScaleType.Name = "cbScaleType";
            this.cbScaleType.SelectedIndexChanged += new System.EventHandler(this.cbScaleType_SelectedIndexChanged);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // radioColorAutomatic
            // 
            resources.ApplyResources(this.radioColorAutomatic, "radioColorAutomatic");
            this.radioColorAutomatic.Name = "radioColorAutomatic";
            // 
            // radioColorCustom
            // 
            resources.ApplyResources(this.radioColorCustom, "radioColorCustom");
            this.radioColorCustom.Name = "radioColorCustom";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btColor);
            this.panel1.Controls.Add(this.label7);
            this.panel1.Controls.Add(this.radioColorCustom);
            this.panel1.Controls.Add(this.radioColorAutomatic);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // btColor
            // 
            this.btColor.AllowTransparant = false;
            this.btColor.DifferentColors = false;
            resources.ApplyResources(this.btColor, "btColor");
            this.btColor.Name = "btColor";
            this.btColor.SelectedColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.btColor.UseVisualStyleBackColor = true;
            this.btColor.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BtColor_MouseDown);
            // 
            // YAxisPropertiesTab
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.ckShowUnit);
            this.Controls.Add(this.ckFlip);
            this.Controls.Add(this.rbVisual);
            this.Controls.Add(this.tbMinTemp);
            this.Controls.Add(this.rbDynAutoIncrOnly);
            this.Controls.Add(this.rbDynAutoscale);
            this.Controls.Add(this.tbMaxTemp);
            this.Controls.Add(this.lbMax);
            this.Controls.Add(this.lbMin);
            this.Controls.Add(this.rbManualscale);
            this.Controls.Add(this.rbAutoscale);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbScaleType);
            this.Controls.Add(this.cbDisplayMode);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pnlManualGrid);
            this.Name = "YAxisPropertiesTab";
            ((System.ComponentModel.ISupportInitialize)(this.spManualMinor)).EndInit();
            this.pnlManualGrid.ResumeLayout(false);
            this.pnlManualGrid.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbDisplayMode;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.RadioButton rbAutoscale;
        private System.Windows.Forms.RadioButton rbManualscale;
        private System.Windows.Forms.TextBox tbMinTemp;
        private System.Windows.Forms.TextBox tbMaxTemp;
        private System.Windows.Forms.RadioButton rbDynAutoscale;
        private System.Windows.Forms.RadioButton rbDynAutoIncrOnly;
        private System.Windows.Forms.Label lbMin;
        private System.Windows.Forms.Label lbMax;
        private System.Windows.Forms.CheckBox ckUseManual;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbManualRef;
        private System.Windows.Forms.NumericUpDown spManualMinor;
        private System.Windows.Forms.TextBox tbManualMajor;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel pnlManualGrid;
        private System.Windows.Forms.RadioButton rbVisual;
        private System.Windows.Forms.CheckBox ckFlip;
        private System.Windows.Forms.CheckBox ckShowUnit;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox cbScaleType;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.RadioButton radioColorAutomatic;
        private System.Windows.Forms.RadioButton radioColorCustom;
        private View.Utility.ButtonColorEdit btColor;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox ckShowMinorTickGridLines;
    }
}
