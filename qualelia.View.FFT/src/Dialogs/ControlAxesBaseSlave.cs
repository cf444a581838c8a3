/*
 * Edits a slave graph's base-axis scale settings: linear or logarithmic, optional inversion, and
 * how the range is chosen (no scaling, following the main window, or manual min/max). The host
 * calls Selected to copy settings.abSettings into the controls and UnSelected to write them back,
 * and LoadProperties and SaveProperties do nothing while the control is not selected. A loading
 * flag keeps the writes made by LoadProperties from switching the range to manual. Validation
 * pushes the manual limits apart when they come closer than 0.000001.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using qualelia.Utilities.Forms;
using qualelia.View.Utility;

namespace qualelia.View.FFT.Dialogs
{
    internal partial class ControlAxesBaseSlave : UserControl, IViewPropertyControl2
    {
        readonly ControlDialogInfo info;
        readonly SlaveGraphManager slaveManager;
        readonly SlaveGraphManagerSettings settings;

        /// <summary>
        /// Set only during LoadProperties, so the ValueChanged handlers can tell its writes from
        /// user edits.
        /// </summary>
        bool propertiesLoading;
        /// <summary>
        /// Gates LoadProperties and SaveProperties; it is true between Selected and UnSelected.
        /// </summary>
        bool selected;

        public ControlAxesBaseSlave(ControlDialogInfo info, SlaveGraphManagerSettings settings, SlaveGraphManager slaveManager)
        {
            InitializeComponent();

            this.info = info;
            this.settings = settings;
            this.slaveManager = slaveManager;

            // The invert option appears only in Cycle view mode; there, if any slave curve is an
            // FFT curve computing the Millstrum or MillstrumPhase component, the checkbox is
            // relabelled from resources.
            if (info.ViewMode != FFTView.ViewMode.Cycle)
                cbInvertScale.Visible = false;

            else if (settings.acSettings.slaveCurveSettingsList.Any(x => (x is FFTSlaveCurveSettings) && ((x as FFTSlaveCurveSettings).CalculationSettings.Component == qualelia.FFT.Managed.FFTComponent.Millstrum || (x as FFTSlaveCurveSettings).CalculationSettings.Component == qualelia.FFT.Managed.FFTComponent.MillstrumPhase)))
                cbInvertScale.Text = qualelia.View.FFT.Properties.Resources.ShowMillstrum;

            // In preference mode the no-scaling choice is enabled and the manual min/max boxes
            // cannot be edited.
            if (info.Preferences)
            {
                radioNoScaling.Enabled = true;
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
            // Saves before clearing the flag, since SaveProperties does nothing once selected is
            // false.
            SaveProperties();
            selected = false;
        }

        public void LoadProperties()
        {
            if (!selected)
                return;

            propertiesLoading = true;

            var abset = settings.abSettings;
            // Four scale types map onto two radios plus the invert box; for example
            // LogarithmicInverted checks radioLog and cbInvertScale. A type outside these four
            // leaves both radios unchecked.
            radioLin.Checked = (abset.scaleType == ScaleType.Linear || abset.scaleType == ScaleType.LinearInverted);
            radioLog.Checked = (abset.scaleType == ScaleType.Logarithmic || abset.scaleType == ScaleType.LogarithmicInverted);
            cbInvertScale.Checked = (abset.scaleType == ScaleType.LinearInverted || abset.scaleType == ScaleType.LogarithmicInverted);

            radioManualScale.Checked = abset.manualScale;
            radioFollowMainwindowScale.Checked = abset.SyncScale;
            // No-scaling is not stored; it ends up checked only when neither manual nor sync is
            // set. If both flags are true, checking the follow-main-window radio unchecks its
            // manual sibling in the same group box, so follow-main-window wins.
            radioNoScaling.Checked = !(radioManualScale.Checked || radioFollowMainwindowScale.Checked);

            // Stored values are clamped into the up-down's Minimum..Maximum range before
            // assignment because NumericUpDown throws on an out-of-range Value; for example a
            // stored 2,000,000 shows as the Maximum of 1,000,000. The value shown is each dynamic
            // setting's default value.
            udManualMin.Value = Math.Min(udManualMin.Maximum, Math.Max(udManualMin.Minimum, (decimal)abset.manualMin.DefaultValue));
            udManualMax.Value = Math.Min(udManualMax.Maximum, Math.Max(udManualMax.Minimum, (decimal)abset.manualMax.DefaultValue));

            propertiesLoading = false;
        }

        public void SaveProperties()
        {
            if (!selected)
                return;

            var abset = settings.abSettings;
            // Rebuilds the scale type from the radios: any state without radioLin checked,
            // including neither radio, saves a logarithmic type, inverted when the box is ticked.
            abset.scaleType = radioLin.Checked ? (cbInvertScale.Checked ? ScaleType.LinearInverted : ScaleType.Linear) : (cbInvertScale.Checked ? ScaleType.LogarithmicInverted : ScaleType.Logarithmic);
            abset.manualScale = radioManualScale.Checked;
            abset.SyncScale = radioFollowMainwindowScale.Checked;
            // The edited limits are written back as static values through SetStatic.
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
            // Editing either limit by hand switches the range mode to manual; this is skipped
            // while loading so that opening the page does not change the mode.
            if (!propertiesLoading)
                ChooseManual();
        }

        private void udManualMax_ValueChanged(object sender, EventArgs e)
        {
            if (!propertiesLoading)
                ChooseManual();
        }

        private void ChooseManual()
        {
            radioManualScale.Checked = true;
        }

        private void udManualMin_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // When max is less than 0.000001 above min, max is raised to min + 0.000001, capped at
            // Maximum; if the cap is hit, min is lowered instead. For example, min 5 and max 5
            // give max 5.000001, while min 1,000,000 leaves max at 1,000,000 and sets min to
            // 999,999.999999. These writes fire ValueChanged, which selects manual scaling.
            if (udManualMax.Value - udManualMin.Value < 0.000001m)
            {
                udManualMax.Value = Math.Min(udManualMax.Maximum, udManualMin.Value + 0.000001m);
                if (udManualMax.Value == udManualMax.Maximum)
                    udManualMin.Value = udManualMax.Value - 0.000001m;
            }
        }

        private void udManualMax_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The mirror case: min is lowered to max - 0.000001, floored at Minimum; if the floor
            // is hit, max is set to 0.000001. For example, max 3 and min 3 give min 2.999999.
            if (udManualMax.Value - udManualMin.Value < 0.000001m)
            {
                udManualMin.Value = Math.Max(udManualMin.Minimum, udManualMax.Value - 0.000001m);
                if (udManualMin.Value == udManualMin.Minimum)
                    udManualMax.Value = 0.000001m;
            }
        }

    }
}
