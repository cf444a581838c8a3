namespace qualelia.View.GraphMan
{
    partial class Graph2DPropertiesControl
    {
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Graph2DPropertiesControl));
            this.gbTitle = new System.Windows.Forms.GroupBox();
            this.pnlTitleApp = new System.Windows.Forms.Panel();
            this.lbFore = new System.Windows.Forms.Label();
            this.lbFont = new System.Windows.Forms.Label();
            this.tbFontDummy = new System.Windows.Forms.TextBox();
            this.lbAlignment = new System.Windows.Forms.Label();
            this.rbAlignLeft = new System.Windows.Forms.RadioButton();
            this.rbAlignRight = new System.Windows.Forms.RadioButton();
            this.rbAlignMiddle = new System.Windows.Forms.RadioButton();
            this.pnlTitleText = new System.Windows.Forms.Panel();
            this.lbText = new System.Windows.Forms.Label();
            this.tbTitle = new System.Windows.Forms.TextBox();
            this.gbData = new System.Windows.Forms.GroupBox();
            this.lbBackColor = new System.Windows.Forms.Label();
            this.btBackgroundColor = new qualelia.View.Utility.ButtonColorEdit();
            this.btColor = new qualelia.View.Utility.ButtonColorEdit();
            this.gbTitle.SuspendLayout();
            this.pnlTitleApp.SuspendLayout();
            this.pnlTitleText.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbTitle
            // 
            resources.ApplyResources(this.gbTitle, "gbTitle");
            this.gbTitle.Controls.Add(this.pnlTitleApp);
            this.gbTitle.Controls.Add(this.pnlTitleText);
            this.gbTitle.Name = "gbTitle";
            this.gbTitle.TabStop = false;
            // 
            // pnlTitleApp
            // 
            this.pnlTitleApp.Controls.Add(this.lbBackColor);
            this.pnlTitleApp.Controls.Add(this.btBackgroundColor);
            this.pnlTitleApp.Controls.Add(this.lbFore);
            this.pnlTitleApp.Controls.Add(this.lbFont);
            this.pnlTitleApp.Controls.Add(this.tbFontDummy);
            this.pnlTitleApp.Controls.Add(this.lbAlignment);
            this.pnlTitleApp.Controls.Add(this.btColor);
            this.pnlTitleApp.Controls.Add(this.rbAlignLeft);
            this.pnlTitleApp.Controls.Add(this.rbAlignRight);
            this.pnlTitleApp.Controls.Add(this.rbAlignMiddle);
            resources.ApplyResources(this.pnlTitleApp, "pnlTitleApp");
            this.pnlTitleApp.Name = "pnlTitleApp";
            // 
            // lbFore
            // 
            resources.ApplyResources(this.lbFore, "lbFore");
            this.lbFore.Name = "lbFore";
            // 
            // lbFont
            // 
            resources.ApplyResources(this.lbFont, "lbFont");
            this.lbFont.Name = "lbFont";
            // 
            // tbFontDummy
            // 
            resources.ApplyResources(this.tbFontDummy, "tbFontDummy");
            this.tbFontDummy.Name = "tbFontDummy";
            // 
            // lbAlignment
            // 
            resources.ApplyResources(this.lbAlignment, "lbAlignment");
            this.lbAlignment.Name = "lbAlignment";
            // 
            // rbAlignLeft
            // 
            resources.ApplyResources(this.rbAlignLeft, "rbAlignLeft");
            this.rbAlignLeft.Name = "rbAlignLeft";
            this.rbAlignLeft.TabStop = true;
            this.rbAlignLeft.UseVisualStyleBackColor = true;
            // 
            // rbAlignRight
            // 
            resources.ApplyResources(this.rbAlignRight, "rbAlignRight");
            this.rbAlignRight.Name = "rbAlignRight";
            this.rbAlignRight.TabStop = true;
            this.rbAlignRight.UseVisualStyleBackColor = true;
            // 
            // rbAlignMiddle
            // 
            resources.ApplyResources(this.rbAlignMiddle, "rbAlignMiddle");
            this.rbAlignMiddle.Name = "rbAlignMiddle";
            this.rbAlignMiddle.TabStop = true;
            this.rbAlignMiddle.UseVisualStyleBackColor = true;
            // 
            // pnlTitleText
            // 
            this.pnlTitleText.Controls.Add(this.lbText);
            this.pnlTitleText.Controls.Add(this.tbTitle);
            resources.ApplyResources(this.pnlTitleText, "pnlTitleText");
            this.pnlTitleText.Name = "pnlTitleText";
            // 
            // lbText
            // 
            resources.ApplyResources(this.lbText, "lbText");
            this.lbText.Name = "lbText";
            // 
            // tbTitle
            // 
            resources.ApplyResources(this.tbTitle, "tbTitle");
            this.tbTitle.Name = "tbTitle";
            // 
            // gbData
            // 
            resources.ApplyResources(this.gbData, "gbData");
            this.gbData.Name = "gbData";
            this.gbData.TabStop = false;
            // 
            // lbBackColor
            // 
            resources.ApplyResources(this.lbBackColor, "lbBackColor");
            this.lbBackColor.Name = "lbBackColor";
            // 
            // btBackgroundColor
            // 
            this.btBackgroundColor.AllowTransparant = false;
            this.btBackgroundColor.DifferentColors = false;
            resources.ApplyResources(this.btBackgroundColor, "btBackgroundColor");
            this.btBackgroundColor.Name = "btBackgroundColor";
            this.btBackgroundColor.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.btBackgroundColor.UseVisualStyleBackColor = true;
            // 
            // btColor
            // 
            this.btColor.AllowTransparant = false;
            this.btColor.DifferentColors = false;
            resources.ApplyResources(this.btColor, "btColor");
            this.btColor.Name = "btColor";
            this.btColor.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.btColor.UseVisualStyleBackColor = true;
            // 
            // Graph2DPropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbData);
            this.Controls.Add(this.gbTitle);
            this.Name = "Graph2DPropertiesControl";
            this.gbTitle.ResumeLayout(false);
            this.pnlTitleApp.ResumeLayout(false);
            this.pnlTitleApp.PerformLayout();
            this.pnlTitleText.ResumeLayout(false);
            this.pnlTitleText.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox gbTitle;
        private System.Windows.Forms.Panel pnlTitleApp;
        private System.Windows.Forms.Label lbFore;
        private System.Windows.Forms.Label lbFont;
        private System.Windows.Forms.TextBox tbFontDummy;
        private System.Windows.Forms.Label lbAlignment;
        private qualelia.View.Utility.ButtonColorEdit btColor;
        private System.Windows.Forms.RadioButton rbAlignLeft;
        private System.Windows.Forms.RadioButton rbAlignRight;
        private System.Windows.Forms.RadioButton rbAlignMiddle;
        private System.Windows.Forms.Panel pnlTitleText;
        private System.Windows.Forms.Label lbText;
        private System.Windows.Forms.TextBox tbTitle;
        private System.Windows.Forms.GroupBox gbData;
        private System.Windows.Forms.Label lbBackColor;
        private qualelia.View.Utility.ButtonColorEdit btBackgroundColor;
    }
}
