/*
 * Reduced base-axis page for slave graphs that edits only whether units are shown and a manual
 * min/max range held in settings.abSettings. As in the full page, Selected loads the controls and
 * UnSelected saves them before clearing the selected flag; LoadProperties and SaveProperties do
 * nothing while the page is unselected. Changing either limit ticks the manual checkbox unless a
 * load is in progress. Validation pushes the limits apart when they come closer than 0.000001.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using qualelia.Utilities.Forms;
using qualelia.View.Utility;

namespace qualelia.View.FFT.Dialogs
{
    internal partial class ControlAxesBaseSlaveLimited : UserControl, IViewPropertyControl2
    {
        readonly ControlDialogInfo info;
        readonly SlaveGraphManager slaveManager;
        readonly SlaveGraphManagerSettings settings;

        /// <summary>
        /// True only inside LoadProperties, so its writes to the up-downs do not tick checkManual.
        /// </summary>
        bool propertiesLoading;
        bool selected;

        public ControlAxesBaseSlaveLimited(ControlDialogInfo info, SlaveGraphManagerSettings settings, SlaveGraphManager slaveManager)
        {
            InitializeComponent();

            this.info = info;
            this.settings = settings;
            this.slaveManager = slaveManager;

            // In preference mode the whole manual range, meaning the checkbox and both limits, is
            // read-only.
            if (info.Preferences)
            {
                checkManual.Enabled = false;
                udManualMin.Enabled = false;
                udManualMax.Enabled = false;
            }

            AutoSelectionHelper.Register(this.Controls);
        }

        public void Selected()
        {
            selected = true;
            LoadProperties();
        }

        public void UnSelected()
        {
            // Order matters here, because SaveProperties returns early once selected is cleared.
            SaveProperties();
            selected = false;
        }

        public void LoadProperties()
        {
            if (!selected)
                return;

            propertiesLoading = true;

            AbSettings abset = settings.abSettings;
            checkBaseUnits.Checked = abset.showUnits;
            checkManual.Checked = abset.manualScale;

            // Clamped into the up-down range before assignment because NumericUpDown rejects
            // out-of-range values; a stored 2,000,000 shows as 1,000,000.
            udManualMin.Value = Math.Min(udManualMin.Maximum, Math.Max(udManualMin.Minimum, (decimal)abset.manualMin.DefaultValue));
            udManualMax.Value = Math.Min(udManualMax.Maximum, Math.Max(udManualMax.Minimum, (decimal)abset.manualMax.DefaultValue));

            propertiesLoading = false;
        }

        public void SaveProperties()
        {
            if (!selected)
                return;

            AbSettings abset = settings.abSettings;
            abset.showUnits = checkBaseUnits.Checked;
            abset.manualScale = checkManual.Checked;
            // Limits are stored as static values, while showUnits and manualScale map one-to-one
            // to the two checkboxes.
            abset.manualMin.SetStatic((double)udManualMin.Value);
            abset.manualMax.SetStatic((double)udManualMax.Value);
        }

        public void CancelProperties()
        {

        }

        public void CloseProperties()
        {

        }

        private void udManualMin_ValueChanged(object sender, EventArgs e)
        {
            // A user edit of either limit implies manual scaling; this is suppressed while
            // loading.
            if (!propertiesLoading)
                ChooseManual();
        }

        private void udManualMax_ValueChanged(object sender, EventArgs e)
        {
            if (!propertiesLoading)
                ChooseManual();
        }

        private void udManualMin_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Raises max to min + 0.000001, capped at Maximum, in which case min is lowered below
            // the cap instead. These writes re-enter ValueChanged and tick checkManual.
            if (udManualMax.Value - udManualMin.Value < 0.000001m)
            {
                udManualMax.Value = Math.Min(udManualMax.Maximum, udManualMin.Value + 0.000001m);
                if (udManualMax.Value == udManualMax.Maximum)
                    udManualMin.Value = udManualMax.Value - 0.000001m;
            }
        }

        private void udManualMax_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Lowers min to max - 0.000001, floored at Minimum; on reaching the floor, max is set
            // to 0.000001.
            if (udManualMax.Value - udManualMin.Value < 0.000001m)
            {
                udManualMin.Value = Math.Max(udManualMin.Minimum, udManualMax.Value - 0.000001m);
                if (udManualMin.Value == udManualMin.Minimum)
                    udManualMax.Value = 0.000001m;
            }
        }

        private void ChooseManual()
        {
            checkManual.Checked = true;
        }
    }
}
