using System;
using System.Windows.Forms;
using qualelia.View.Utility;
using qualelia.View.FFT.Properties;

namespace qualelia.View.FFT.Dialogs
{
    /// <summary>
    /// The general page of an FFT or cycle view: display mode (single spectrum, waterfall, contour
    /// when licensed), number of planes, pausing, offline zooming, band spectrum and the memory per
    /// signal. In the preferences the values are also written to the registry.
    /// </summary>
    internal class ControlGeneral : UserControl, IViewPropertyControl2
    {
        readonly FFTView view;
        readonly ControlDialogInfo info;
        readonly ManagerSettings settings;
        readonly ComboBox comboLayout = new ComboBox();
        readonly NumericUpDown numPlanes = new NumericUpDown();
        readonly NumericUpDown numMemory = new NumericUpDown();
        readonly CheckBox checkPause = new CheckBox();
        readonly CheckBox checkOfflineZooming = new CheckBox();
        readonly CheckBox checkBandSpectrum = new CheckBox();

        public ControlGeneral(FFTView view, ControlDialogInfo info, ManagerSettings settings, bool contourLicensed)
        {
            this.view = view;
            this.info = info;
            this.settings = settings;

            comboLayout.DropDownStyle = ComboBoxStyle.DropDownList;
            comboLayout.Items.Add(LayoutMode.SingleSpectrum);
            comboLayout.Items.Add(LayoutMode.Waterfall);
            if (contourLicensed)
                comboLayout.Items.Add(LayoutMode.Contour);
            numPlanes.Minimum = 1;
            numPlanes.Maximum = 10000;
            numMemory.Minimum = 1;
            numMemory.Maximum = 100000;
            checkPause.Text = "Pause";
            checkOfflineZooming.Text = "Offline zooming";
            checkBandSpectrum.Text = Resources.BandSpectrum;

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            AddRow(table, "Mode", comboLayout);
            AddRow(table, Resources.ZAxis, numPlanes);
            AddRow(table, "MB", numMemory);
            AddRow(table, "", checkPause);
            AddRow(table, "", checkOfflineZooming);
            AddRow(table, "", checkBandSpectrum);
            Controls.Add(table);
        }

        static void AddRow(TableLayoutPanel table, string label, Control control)
        {
            control.AutoSize = control is CheckBox;
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(control);
        }

        public void Selected()
        {
            LoadProperties();
        }

        public void UnSelected()
        {
            SaveToSettings();
        }

        public void LoadProperties()
        {
            comboLayout.SelectedItem = settings.layoutSettings.LayoutMode;
            if (comboLayout.SelectedIndex < 0)
                comboLayout.SelectedIndex = 0;
            numPlanes.Value = Math.Max(numPlanes.Minimum, Math.Min(numPlanes.Maximum, settings.layoutSettings.planeCount));
            numMemory.Value = Math.Max(numMemory.Minimum, Math.Min(numMemory.Maximum, settings.generalSettings.maxDataMemoryMegabytes));
            checkPause.Checked = settings.generalSettings.pauseEnable;
            checkOfflineZooming.Checked = settings.generalSettings.offlineZooming;
            checkBandSpectrum.Checked = settings.generalSettings.bandSpectrum;
        }

        void SaveToSettings()
        {
            if (comboLayout.SelectedItem == null)
                return; // never shown (LoadProperties not run): keep the settings
            settings.layoutSettings.LayoutMode = (LayoutMode)comboLayout.SelectedItem;
            settings.layoutSettings.planeCount = (int)numPlanes.Value;
            settings.generalSettings.maxDataMemoryMegabytes = (int)numMemory.Value;
            settings.generalSettings.pauseEnable = checkPause.Checked;
            settings.generalSettings.offlineZooming = checkOfflineZooming.Checked;
            settings.generalSettings.bandSpectrum = checkBandSpectrum.Checked;
        }

        public void SaveProperties()
        {
            SaveToSettings();
            if (info.Preferences)
            {
                settings.generalSettings.SaveToRegistry();
                settings.layoutSettings.SaveToRegistry();
            }
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }
    }

    /// <summary>
    /// The base (frequency or order) axis page: units shown and the scale type.
    /// </summary>
    internal class ControlAxesBase : UserControl, IViewPropertyControl2
    {
        readonly ControlDialogInfo info;
        readonly ManagerSettings settings;
        readonly CheckBox checkUnits = new CheckBox();
        readonly ComboBox comboScale = new ComboBox();

        public ControlAxesBase(ControlDialogInfo info, ManagerSettings settings)
        {
            this.info = info;
            this.settings = settings;
            comboScale.DropDownStyle = ComboBoxStyle.DropDownList;
            comboScale.Items.AddRange(new object[] { ScaleType.Linear, ScaleType.Logarithmic });
            checkUnits.Text = "Units";
            checkUnits.AutoSize = true;
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
            table.Controls.Add(new Label { Text = Resources.BaseAxes, AutoSize = true });
            table.Controls.Add(comboScale);
            table.Controls.Add(new Label());
            table.Controls.Add(checkUnits);
            Controls.Add(table);
        }

        public void Selected()
        {
            LoadProperties();
        }

        public void UnSelected()
        {
            SaveToSettings();
        }

        public void LoadProperties()
        {
            checkUnits.Checked = settings.abSettings.showUnits;
            comboScale.SelectedItem = settings.abSettings.scaleType;
            if (comboScale.SelectedIndex < 0)
                comboScale.SelectedIndex = 0;
        }

        void SaveToSettings()
        {
            if (comboScale.SelectedItem == null)
                return;
            settings.abSettings.showUnits = checkUnits.Checked;
            settings.abSettings.scaleType = (ScaleType)comboScale.SelectedItem;
        }

        public void SaveProperties()
        {
            SaveToSettings();
            if (info.Preferences)
                settings.abSettings.SaveToRegistry();
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }
    }
}
