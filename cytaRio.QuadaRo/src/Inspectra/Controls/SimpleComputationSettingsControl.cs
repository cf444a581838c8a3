/*
 * Binds one checkbox to the UnitOutsideProfile flag of a computation profile. LoadProfile copies
 * the flag in while bLoading is set, and the checkbox handler writes changes back and raises
 * Changed. ReloadProfile re-reads the same profile after it was changed elsewhere.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Utilities.Forms;
using cytaRio.Shared.Inspectra;
using qualelia.View.Utility;
using cytaRio.QuadaRo.Properties;

namespace cytaRio.QuadaRo.Inspectra.Controls
{
    public class SimpleComputationSettingsControl : UserControl
    {
        private InspectraComputationProfile profile;
        private bool bLoading;

        private IContainer components;
        private CheckBox cbUnitOutsideProfile;

        public SimpleComputationSettingsControl()
        {
            InitializeComponent();
        }

        public event EventHandler Changed;

        public void ReloadProfile()
        {
            LoadProfile(profile);
        }

        public void LoadProfile(InspectraComputationProfile profile)
        {
            this.profile = profile;

            bLoading = true;
            // A null or read-only profile leaves the checkbox disabled and unchecked.
            cbUnitOutsideProfile.Enabled = profile != null && !profile.IsReadOnly;
            cbUnitOutsideProfile.Checked = profile?.UnitOutsideProfile ?? false;
            bLoading = false;
        }

        private void cbUnitOutsideProfile_CheckedChanged(object sender, EventArgs e)
        {
            // Setting Checked inside LoadProfile raises this handler, and the flag keeps that
            // value from being written back.
            if (bLoading) return;
            if (profile == null) return;

            profile.UnitOutsideProfile = cbUnitOutsideProfile.Checked;

            Changed?.Invoke(this, EventArgs.Empty);
        }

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SimpleComputationSettingsControl));
            this.cbUnitOutsideProfile = new CheckBox();
            this.SuspendLayout();
            // 
            // cbUnitOutsideProfile
            // 
            resources.ApplyResources(this.cbUnitOutsideProfile, "cbUnitOutsideProfile");
            this.cbUnitOutsideProfile.Name = "cbUnitOutsideProfile";
            this.cbUnitOutsideProfile.UseVisualStyleBackColor = true;
            this.cbUnitOutsideProfile.CheckedChanged += new EventHandler(this.cbUnitOutsideProfile_CheckedChanged);
            // 
            // SimpleComputationSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.cbUnitOutsideProfile);
            this.Name = "SimpleComputationSettingsControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
