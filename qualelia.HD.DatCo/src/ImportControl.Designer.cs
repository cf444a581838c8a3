namespace qualelia.HD.DatCo
{
    partial class ImportControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportControl));
            this.gbDestination = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.ctrlServerSelection = new qualelia.HD.Client.Forms.StoreSelection.ControlServerSelection();
            this.ctrlOptions = new qualelia.HD.Client.Files.ControlDatOptions();
            this.gbDestination.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbDestination
            // 
            this.gbDestination.Controls.Add(this.label2);
            this.gbDestination.Controls.Add(this.label1);
            this.gbDestination.Controls.Add(this.ctrlServerSelection);
            resources.ApplyResources(this.gbDestination, "gbDestination");
            this.gbDestination.Name = "gbDestination";
            this.gbDestination.TabStop = false;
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
            // ctrlServerSelection
            // 
            this.ctrlServerSelection.AllowBackups = true;
            this.ctrlServerSelection.AllowCurrentWindowsUser = false;
            this.ctrlServerSelection.AllowDatFiles = true;
            resources.ApplyResources(this.ctrlServerSelection, "ctrlServerSelection");
            this.ctrlServerSelection.Name = "ctrlServerSelection";
            // 
            // ctrlOptions
            // 
            resources.ApplyResources(this.ctrlOptions, "ctrlOptions");
            this.ctrlOptions.Name = "ctrlOptions";
            this.ctrlOptions.Load += new System.EventHandler(this.ctrlOptions_Load);
            // 
            // ImportControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ctrlOptions);
            this.Controls.Add(this.gbDestination);
            this.Name = "ImportControl";
            this.gbDestination.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbDestination;
        private Client.Forms.StoreSelection.ControlServerSelection ctrlServerSelection;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private Client.Files.ControlDatOptions ctrlOptions;
    }
}
