/*
 * A property page with five checkboxes that show or hide average, maximum, minimum, RMS and crest
 * values for time slave graphs, bound to the TimeSlaveAcSettings held in settings.acSettings.
 * Selected loads the flags into the boxes and UnSelected writes them back, both only while the
 * selected flag is true, and two buttons set all boxes at once. Changes go only to the in-memory
 * settings object; nothing is written to the registry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.FFT.Dialogs
{
    internal class ControlTimeParametersSlave : System.Windows.Forms.UserControl, qualelia.View.Utility.IViewPropertyControl2
    {
        private ControlDialogInfo info;
        private SlaveGraphManager slaveManager;
        private SlaveGraphManagerSettings settings;

        /// <summary>
        /// Gates LoadProperties and SaveProperties; true only between Selected and UnSelected.
        /// </summary>
        private bool selected;
        private System.Windows.Forms.GroupBox gbBaseAxes;
        private System.Windows.Forms.CheckBox checkShowAverage;
        private System.Windows.Forms.CheckBox checkShowCrest;
        private System.Windows.Forms.CheckBox checkShowRMS;
        private System.Windows.Forms.CheckBox checkShowMaximum;
        private System.Windows.Forms.CheckBox checkShowMinimum;
        private System.Windows.Forms.Button buttonUnSelectAll;
        private System.Windows.Forms.Button buttonSelectAll;
        private System.ComponentModel.IContainer components;

        public ControlTimeParametersSlave(ControlDialogInfo info, SlaveGraphManagerSettings settings, SlaveGraphManager slaveManager)
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.info = info;
            this.settings = settings;
            this.slaveManager = slaveManager;

            qualelia.View.Utility.AutoSelectionHelper.Register(Controls);
        }

        #region IViewPropertyControl2 Members
        public void Selected()
        {
            selected = true;
            LoadProperties();
        }
        /// <summary>
        /// Saves before clearing selected, since SaveProperties returns at once when the page is
        /// not selected.
        /// </summary>
        public void UnSelected()
        {
            SaveProperties();
            selected = false;
        }
        public void LoadProperties()
        {
            if (!selected)
                return;

            // settings.acSettings must be a TimeSlaveAcSettings: the as cast gives null for any
            // other type, and the next line then throws NullReferenceException.
            TimeSlaveAcSettings acSettings = settings.acSettings as TimeSlaveAcSettings;

            checkShowAverage.Checked = acSettings.showAverage;
            checkShowMaximum.Checked = acSettings.showMax;
            checkShowMinimum.Checked = acSettings.showMin;
            checkShowRMS.Checked = acSettings.showRMS;
            checkShowCrest.Checked = acSettings.showCrest;
        }
        public void SaveProperties()
        {
            if (!selected)
                return;

            TimeSlaveAcSettings acSettings = settings.acSettings as TimeSlaveAcSettings;
            acSettings.showAverage = checkShowAverage.Checked;
            acSettings.showMax = checkShowMaximum.Checked;
            acSettings.showMin = checkShowMinimum.Checked;
            acSettings.showRMS = checkShowRMS.Checked;
            acSettings.showCrest = checkShowCrest.Checked;
        }
        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }
        #endregion

        /// <summary>
        /// Wired to buttonSelectAll in InitializeComponent; checks all five boxes, which reach the
        /// settings only on the next save.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            checkShowAverage.Checked = true;
            checkShowMaximum.Checked = true;
            checkShowMinimum.Checked = true;
            checkShowRMS.Checked = true;
            checkShowCrest.Checked = true;
        }

        /// <summary>
        /// Wired to buttonUnSelectAll; clears all five boxes, again reaching the settings only on
        /// the next save.
        /// </summary>
        private void button2_Click(object sender, System.EventArgs e)
        {
            checkShowAverage.Checked = false;
            checkShowMaximum.Checked = false;
            checkShowMinimum.Checked = false;
            checkShowRMS.Checked = false;
            checkShowCrest.Checked = false;
        }

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlTimeParametersSlave));
            this.gbBaseAxes = new System.Windows.Forms.GroupBox();
            this.buttonUnSelectAll = new System.Windows.Forms.Button();
            this.buttonSelectAll = new System.Windows.Forms.Button();
            this.checkShowCrest = new System.Windows.Forms.CheckBox();
            this.checkShowRMS = new System.Windows.Forms.CheckBox();
            this.checkShowMaximum = new System.Windows.Forms.CheckBox();
            this.checkShowMinimum = new System.Windows.Forms.CheckBox();
            this.checkShowAverage = new System.Windows.Forms.CheckBox();
            this.gbBaseAxes.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbBaseAxes
            // 
            resources.ApplyResources(this.gbBaseAxes, "gbBaseAxes");
            this.gbBaseAxes.Controls.Add(this.buttonUnSelectAll);
            this.gbBaseAxes.Controls.Add(this.buttonSelectAll);
            this.gbBaseAxes.Controls.Add(this.checkShowCrest);
            this.gbBaseAxes.Controls.Add(this.checkShowRMS);
            this.gbBaseAxes.Controls.Add(this.checkShowMaximum);
            this.gbBaseAxes.Controls.Add(this.checkShowMinimum);
            this.gbBaseAxes.Controls.Add(this.checkShowAverage);
            this.gbBaseAxes.Name = "gbBaseAxes";
            this.gbBaseAxes.TabStop = false;
            // 
            // buttonUnSelectAll
            // 
            resources.ApplyResources(this.buttonUnSelectAll, "buttonUnSelectAll");
            this.buttonUnSelectAll.Name = "buttonUnSelectAll";
            this.buttonUnSelectAll.UseVisualStyleBackColor = true;
            this.buttonUnSelectAll.Click += new System.EventHandler(this.button2_Click);
            // 
            // buttonSelectAll
            // 
            resources.ApplyResources(this.buttonSelectAll, "buttonSelectAll");
            this.buttonSelectAll.Name = "buttonSelectAll";
            this.buttonSelectAll.UseVisualStyleBackColor = true;
            this.buttonSelectAll.Click += new System.EventHandler(this.button1_Click);
            // 
            // checkShowCrest
            // 
            resources.ApplyResources(this.checkShowCrest, "checkShowCrest");
            this.checkShowCrest.Name = "checkShowCrest";
            this.checkShowCrest.UseVisualStyleBackColor = true;
            // 
            // checkShowRMS
            // 
            resources.ApplyResources(this.checkShowRMS, "checkShowRMS");
            this.checkShowRMS.Name = "checkShowRMS";
            this.checkShowRMS.UseVisualStyleBackColor = true;
            // 
            // checkShowMaximum
            // 
            resources.ApplyResources(this.checkShowMaximum, "checkShowMaximum");
            this.checkShowMaximum.Name = "checkShowMaximum";
            this.checkShowMaximum.UseVisualStyleBackColor = true;
            // 
            // checkShowMinimum
            // 
            resources.ApplyResources(this.checkShowMinimum, "checkShowMinimum");
            this.checkShowMinimum.Name = "checkShowMinimum";
            this.checkShowMinimum.UseVisualStyleBackColor = true;
            // 
            // checkShowAverage
            // 
            resources.ApplyResources(this.checkShowAverage, "checkShowAverage");
            this.checkShowAverage.Name = "checkShowAverage";
            this.checkShowAverage.UseVisualStyleBackColor = true;
            // 
            // ControlTimeParametersSlave
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbBaseAxes);
            this.Name = "ControlTimeParametersSlave";
            this.gbBaseAxes.ResumeLayout(false);
            this.gbBaseAxes.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
