/*
 * A property page with three checkboxes for a time slave graph (graph visible, table visible and
 * the collapse/expand icon) bound to one GraphSlaveGeneralSettings. Loading and saving are allowed
 * while the page is selected or, in preferences mode, at any time, so the constructor already
 * fills the boxes there. SaveProperties and ApplyToPreferences write the visibility to the
 * registry in preferences mode, while UnSelected only updates the object in memory.
 */
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.View;
using qualelia.View.Utility;
using qualelia.View.FFT.Dialogs;

namespace qualelia.View.FFT.Dialogs
{
    public class ControlTimeSlave : System.Windows.Forms.UserControl, IViewPropertyControl2 ,IApplyToPreferencesControl
    {
        private ControlDialogInfo info;
        private GraphSlaveGeneralSettings settings;
        private bool selected;
        private System.Windows.Forms.GroupBox gbVisiblity;
        private System.Windows.Forms.CheckBox cbShowGraph;
        private System.Windows.Forms.CheckBox cbShowTable;
        private CheckBox cbShowExpandCollapseIcon;
        private System.ComponentModel.IContainer components;
        public ControlTimeSlave(ControlDialogInfo info, GraphSlaveGeneralSettings settings)
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.info = info;
            this.settings = settings;
            // Loads at once in preferences mode; in dialog mode the guard returns and the boxes
            // are filled later by Selected.
            LoadProperties();

            AutoSelectionHelper.Register(Controls);
        }

        #region IViewPropertyControl2 Members
        public void Selected()
        {
            selected = true;
            LoadProperties();
        }
        /// <summary>
        /// Saves before clearing selected so the guard in SavePropertiesInternal lets the copy
        /// happen.
        /// </summary>
        public void UnSelected()
        {
            SavePropertiesInternal(settings, false);
            selected = false;
        }
        public void LoadProperties()
        {
            if (!selected && !info.Preferences)
                return;

            cbShowGraph.Checked = settings.GraphVisible;
            cbShowTable.Checked = settings.TableVisible;
            cbShowExpandCollapseIcon.Checked = settings.ShowCollapseExpandIcon;
        }
        public void SaveProperties()
        {
            SavePropertiesInternal(settings,info.Preferences);
        }

        private void SavePropertiesInternal(GraphSlaveGeneralSettings gs, bool saveToRegistry)
        {
            // Returns only when the page is not shown in dialog mode; in preferences mode it
            // always copies.
            if (!selected && !info.Preferences)
                return;

            gs.GraphVisible = cbShowGraph.Checked;
            gs.TableVisible = cbShowTable.Checked;
            gs.ShowCollapseExpandIcon = cbShowExpandCollapseIcon.Checked;

            if (saveToRegistry)
            {
                gs.SaveVisiblityToRegistry();
            }
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }
        #endregion

        #region IApplyToPreferencesControl
        /// <summary>
        /// Writes the current boxes into a new settings object for this view mode and the
        /// TimeManager type and saves its visibility to the registry, leaving the constructor's
        /// object unchanged.
        /// </summary>
        public void ApplyToPreferences()
        {
            //no combined settings
            SavePropertiesInternal(new GraphSlaveGeneralSettings(info.ViewMode, typeof(TimeManager)), true);
        }
        public bool CanApplyToPreferences()
        {
            return true;
        }
        #endregion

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlTimeSlave));
            this.gbVisiblity = new System.Windows.Forms.GroupBox();
            this.cbShowTable = new System.Windows.Forms.CheckBox();
            this.cbShowGraph = new System.Windows.Forms.CheckBox();
            this.cbShowExpandCollapseIcon = new System.Windows.Forms.CheckBox();
            this.gbVisiblity.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbVisiblity
            // 
            resources.ApplyResources(this.gbVisiblity, "gbVisiblity");
            this.gbVisiblity.Controls.Add(this.cbShowExpandCollapseIcon);
            this.gbVisiblity.Controls.Add(this.cbShowTable);
            this.gbVisiblity.Controls.Add(this.cbShowGraph);
            this.gbVisiblity.Name = "gbVisiblity";
            this.gbVisiblity.TabStop = false;
            // 
            // cbShowTable
            // 
            resources.ApplyResources(this.cbShowTable, "cbShowTable");
            this.cbShowTable.Name = "cbShowTable";
            this.cbShowTable.UseVisualStyleBackColor = true;
            // 
            // cbShowGraph
            // 
            resources.ApplyResources(this.cbShowGraph, "cbShowGraph");
            this.cbShowGraph.Name = "cbShowGraph";
            this.cbShowGraph.UseVisualStyleBackColor = true;
            // 
            // cbShowExpandCollapseIcon
            // 
            resources.ApplyResources(this.cbShowExpandCollapseIcon, "cbShowExpandCollapseIcon");
            this.cbShowExpandCollapseIcon.Name = "cbShowExpandCollapseIcon";
            this.cbShowExpandCollapseIcon.UseVisualStyleBackColor = true;
            // 
            // ControlTimeSlave
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbVisiblity);
            this.Name = "ControlTimeSlave";
            this.gbVisiblity.ResumeLayout(false);
            this.gbVisiblity.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
