namespace qualelia.View.GraphMan
{
    partial class PropertiesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.propTree = new Crownwood.DotNetMagic.Controls.TreeControl();
            this.rightPanel = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.btApply = new System.Windows.Forms.Button();
            this.ckPreferences = new System.Windows.Forms.CheckBox();
            this.btOk = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.propTree);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.rightPanel);
            this.splitContainer1.Panel2.Controls.Add(this.splitter1);
            this.splitContainer1.Panel2.Controls.Add(this.bottomPanel);
            // 
            // propTree
            // 
            this.propTree.AutoEdit = false;
            this.propTree.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.None;
            resources.ApplyResources(this.propTree, "propTree");
            this.propTree.FocusNode = null;
            this.propTree.HideLineNodes = null;
            this.propTree.HotBackColor = System.Drawing.Color.Empty;
            this.propTree.HotForeColor = System.Drawing.Color.Empty;
            this.propTree.HotTrack = false;
            this.propTree.LabelEdit = false;
            this.propTree.Name = "propTree";
            this.propTree.SelectedNode = null;
            this.propTree.SelectedNoFocusBackColor = System.Drawing.SystemColors.Highlight;
            this.propTree.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.Single;
            this.propTree.SelectOnGotFocus = true;
            this.propTree.AfterSelect += new Crownwood.DotNetMagic.Controls.NodeEventHandler(this.propTree_AfterSelect);
            // 
            // rightPanel
            // 
            resources.ApplyResources(this.rightPanel, "rightPanel");
            this.rightPanel.Name = "rightPanel";
            // 
            // splitter1
            // 
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.Name = "splitter1";
            this.splitter1.TabStop = false;
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.btApply);
            this.bottomPanel.Controls.Add(this.ckPreferences);
            this.bottomPanel.Controls.Add(this.btOk);
            this.bottomPanel.Controls.Add(this.btCancel);
            resources.ApplyResources(this.bottomPanel, "bottomPanel");
            this.bottomPanel.Name = "bottomPanel";
            // 
            // btApply
            // 
            resources.ApplyResources(this.btApply, "btApply");
            this.btApply.Name = "btApply";
            this.btApply.UseVisualStyleBackColor = true;
            this.btApply.Click += new System.EventHandler(this.btApply_Click);
            // 
            // ckPreferences
            // 
            resources.ApplyResources(this.ckPreferences, "ckPreferences");
            this.ckPreferences.Name = "ckPreferences";
            this.ckPreferences.UseVisualStyleBackColor = true;
            // 
            // btOk
            // 
            resources.ApplyResources(this.btOk, "btOk");
            this.btOk.Name = "btOk";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // PropertiesForm
            // 
            this.AcceptButton = this.btOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.splitContainer1);
            this.Name = "PropertiesForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.bottomPanel.ResumeLayout(false);
            this.bottomPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btOk;
        private Crownwood.DotNetMagic.Controls.TreeControl propTree;
        private System.Windows.Forms.CheckBox ckPreferences;
        private System.Windows.Forms.Button btApply;
        private System.Windows.Forms.Panel rightPanel;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel bottomPanel;
    }
}
