/*
 * Edits one orbit curve's CurveSettings and its SpecificOrbitSettings through grouped WinForms
 * controls. Construct builds the controls, swaps placeholder controls for channel tree comboboxes
 * outside preferences mode, and fills the axis and color lists. LoadProperties copies settings
 * into the controls, and SavePropertiesInternal copies them back. Saving into settings happens on
 * unselect, on leaving the control, on an orbit channel change and on SaveProperties, while name
 * and draw position are written at once by their change handlers. The bConstructingOrLoading flag
 * marks filling phases, so RefreshOrbitInfo skips UpdateVisibility while they run.
 */
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.Logging;
using qualelia.Utilities.Forms;
using qualelia.View.Orbit.Properties;
using qualelia.View.Utility;
using cytaRio.Shared.Inspectra;
using Icons.Gui.Standard;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace qualelia.View.Orbit.Dialogs
{
    internal partial class ControlCurvesOrbit : UserControl, IViewPropertyControl2, IControlItem, IApplyToPreferencesControl
    {
        /// <summary>
        /// Getter-only and initialised to true, so this control reports itself valid in every case.
        /// </summary>
        public bool Valid { get; } = true;

        /// <summary>
        /// The curve being edited; LoadProperties reads from it, and SavePropertiesInternal, the
        /// unselect and leave handlers write the controls back into this same object.
        /// </summary>
        CurveSettings settings;
        /// <summary>
        /// Copied from managerSettings in Construct; the axis combos themselves bind to
        /// managerSettings directly.
        /// </summary>
        AbSettings xAxisSettings;
        AcSettings yAxisSettings;
        /// <summary>
        /// Supplies colorPool, whose length sets the item count of all four color combos and whose
        /// entries cbColor_DrawItem paints.
        /// </summary>
        ResourceSettings resSettings;
        ManagerSettings managerSettings;

        /// <summary>
        /// True while Construct or LoadProperties fill controls; RefreshOrbitInfo reads it to skip
        /// UpdateVisibility, which both methods call themselves at their end.
        /// </summary>
        bool bConstructingOrLoading;
        /// <summary>
        /// Created only when neither offline nor in preferences mode, so it can be null and is
        /// null-checked before use.
        /// </summary>
        private qualelia.View.Utility.ChannelTreeCombobox comboOrbit;
        /// <summary>
        /// Created whenever not in preferences mode; LoadProperties and SavePropertiesInternal
        /// touch it only under that same condition.
        /// </summary>
        private qualelia.View.Utility.ChannelTreeCombobox comboResetSignal;

        /// <summary>
        /// Decides the mode: Preferences hides per-curve fields and skips saving them, Offline
        /// hides the orbit module field and disables renaming.
        /// </summary>
        readonly ControlDialogInfo info;
        OrbitInfo orbitInfo;


        /// <summary>
        /// info is stored before Construct because Construct reads info.Preferences and
        /// info.Offline; passing null makes Construct fetch orbit info itself.
        /// </summary>
        public ControlCurvesOrbit(ControlDialogInfo info, ManagerSettings managerSettings, CurveSettings settings)
        {
            this.info = info;
            Construct(managerSettings, settings, null);
            AutoSelectionHelper.Register(Controls);
        }

        /// <summary>
        /// Order matters: settings and managerSettings are assigned before RefreshOrbitInfo and the
        /// Load calls, which read them.
        /// </summary>
        public void Construct(ManagerSettings managerSettings, CurveSettings settings, OrbitInfo orbitInfo)
        {
            InitializeComponent();

            // Raised before any control is filled and lowered only after UpdateVisibility, so
            // RefreshOrbitInfo below does not run UpdateVisibility early.
            bConstructingOrLoading = true;

            if (info.Preferences)
            {
                cbyAxis.Visible = false;
                cbxAxis.Visible = false;
                lbValueAxis.Visible = false;
                lbBaseAxis.Visible = false;
                lbRange.Visible = false;
                numDrawPosition.Visible = false;
                lbDrawPos.Visible = false;
            }
            else
            {
                // DropDownList makes the axis choice index-only, so SelectedIndex maps directly
                // onto settings.XAxis and settings.YAxis.
                cbyAxis.DropDownStyle = ComboBoxStyle.DropDownList;
                cbxAxis.DropDownStyle = ComboBoxStyle.DropDownList;
            }
            if (info.Offline)
            {
                lbOrbitModule.Visible = false;
                tbOrbitModule.Visible = false;
            }


            this.managerSettings = managerSettings;
            this.settings = settings;

            xAxisSettings = managerSettings.abSettings;
            yAxisSettings = managerSettings.acSettings;
            resSettings = managerSettings.resourceSettings;

            // A caller-supplied orbit info is kept; otherwise it is fetched for
            // settings.SpecificSettings.Id.
            if (orbitInfo != null)
                this.orbitInfo = orbitInfo;
            else
                RefreshOrbitInfo();

            // Offline, the orbit channel picker is not built, so comboOrbit stays null.
            if (!info.Offline)
            {
                LoadOrbitCombo();
            }
            LoadResetSignal();
            LoadXAxis();

            LoadYAxis();

            numDrawPosition.Increment = 1;

            // Selection -1 fills each color list without selecting anything; LoadProperties
            // reselects from settings later.
            UpdateColorCombo(cbColorOrbit, -1);
            UpdateColorCombo(cbColorCenterline, -1);
            UpdateColorCombo(cbColorKeyphasor, -1);
            UpdateColorCombo(cbColorSpeedStep, -1);

            UpdateVisibility();
            bConstructingOrLoading = false;
        }

        /// <summary>
        /// Evaluated on each access, so it follows the current settings.SpecificSettings; the
        /// as-cast yields null for any other type.
        /// </summary>
        protected SpecificOrbitSettings SpecificOrbitSettings => settings.SpecificSettings as SpecificOrbitSettings;

        private void UpdateColorCombos()
        {
            UpdateColorCombo(cbColorOrbit, settings.ColorIndexOrbit);
            UpdateColorCombo(cbColorCenterline, SpecificOrbitSettings.ColorIndexCenterline);
            UpdateColorCombo(cbColorKeyphasor, SpecificOrbitSettings.ColorIndexKeyphasor);
            UpdateColorCombo(cbColorSpeedStep, SpecificOrbitSettings.ColorIndexSpeedSteps);
        }

        /// <summary>
        /// Items are empty strings and the visible color comes only from cbColor_DrawItem, so an
        /// item index equals a colorPool index. An index outside 0 to Length-1, such as -1, leaves
        /// the cleared combo without a selection.
        /// </summary>
        private void UpdateColorCombo(ComboBox cb, int selectedColorIndex)
        {
            cb.Items.Clear();
            cb.DrawItem += cbColor_DrawItem;
            for (int i = 0; i < resSettings.colorPool.Length; i++)
            {
                cb.Items.Add(string.Empty);
            }

            if (selectedColorIndex >= 0 && selectedColorIndex < resSettings.colorPool.Length)
            {
                cb.SelectedIndex = selectedColorIndex;
            }
        }


        /// <summary>
        /// Called when this page becomes active; reloads every control from settings.
        /// </summary>
        public void Selected()
        {
            LoadProperties();
        }

        /// <summary>
        /// Writes the controls back into settings in memory only, without the registry.
        /// </summary>
        public void UnSelected()
        {
            SavePropertiesInternal(settings, false);
        }

        /// <summary>
        /// A click on the grid's group panel closes the open editor and commits the current row, so
        /// a pending cell edit is kept.
        /// </summary>
        void view_MouseDown(object sender, MouseEventArgs e)
        {
            GridView view = sender as GridView;
            GridHitInfo hi = view.CalcHitInfo(e.X, e.Y);

            if (hi.HitTest == GridHitTest.GroupPanel)
            {
                view.CloseEditor();
                view.UpdateCurrentRow();
            }
        }

        /// <summary>
        /// Axis combos are disabled on each call, so axes are shown but not changed here; renaming
        /// is enabled only when online.
        /// </summary>
        void UpdateVisibility()
        {
            gbOrbit.Visible = true;

            cbxAxis.Enabled = false;
            cbyAxis.Enabled = false;

            tbChangeName.Enabled = !info.Offline;

            if (info.Preferences)
            {
                tbOrbitModule.Visible = false;
                cbResetSignal.Visible = false;
                lbOrbitModule.Visible = false;
                gbMisc.Visible = false;
            }
        }

        /// <summary>
        /// Puts the orbit channel picker where the text box was, copying bounds, anchor and tab
        /// index so layout and tab order stay as designed.
        /// </summary>
        void LoadOrbitCombo()
        {
            if (info.Preferences)
                return;

            comboOrbit = new qualelia.View.Utility.ChannelTreeCombobox(info.Host);
            comboOrbit.Tree.Filter = ChannelTreeFilter.OrbitSignals;
            comboOrbit.Bounds = tbOrbitModule.Bounds;
            comboOrbit.Anchor = tbOrbitModule.Anchor;
            comboOrbit.TabIndex = tbOrbitModule.TabIndex;

            gbOrbit.Controls.Remove(tbOrbitModule);
            gbOrbit.Controls.Add(comboOrbit);

            comboOrbit.Tree.AfterSelectionChanged += Tree_AfterOrbitSelectionChanged;

            // After this, tbOrbitModule is disposed and out of gbOrbit; it must not be shown or
            // read again in this mode.
            tbOrbitModule.Dispose();
        }

        void LoadResetSignal()
        {
            if (info.Preferences)
                return;

            // The special node with an empty id and the Unassigned text lets the user clear the
            // reset signal; only binary and binary system signals are listed.
            comboResetSignal = ReplaceWithChannelTreeCombobox(cbResetSignal,
                ChannelTreeFilter.BinarySignals | ChannelTreeFilter.BinarySystemSignals,
                Resources.Unassigned, Icons.Gui.Standard.Images.Warning(16), info.Host);
        }

        /// <summary>
        /// Builds a multi-source channel tree combo, copies location, size, tab index and anchor
        /// from ctrl, puts it into ctrl's parent and disposes ctrl. The host is cast with as, so a
        /// host that is not IViewHost2 arrives as null.
        /// </summary>
        private static ChannelTreeCombobox ReplaceWithChannelTreeCombobox(Control ctrl, ChannelTreeFilter filter, string specialNodeString, Image image, IViewHost host)
        {
            ChannelTreeCombobox cb = new ChannelTreeCombobox(host as IViewHost2);
            cb.AddSpecialNode(string.Empty, specialNodeString, image);
            cb.Location = ctrl.Location;
            cb.Size = ctrl.Size;
            cb.TabIndex = ctrl.TabIndex;
            cb.Anchor = ctrl.Anchor;
            cb.MultiSource = true;
            cb.Tree.Filter = filter;

            //replace old combo by new combo
            Control parent = ctrl.Parent;
            parent.Controls.Remove(ctrl);
            parent.Controls.Add(cb);
            ctrl.Dispose();
            return cb;
        }

        /// <summary>
        /// Only a channel the parser types as an orbit signal is accepted; any other choice, or no
        /// parser service, sets the combo back to the stored id.
        /// </summary>
        void Tree_AfterOrbitSelectionChanged(object sender, EventArgs e)
        {
            if (comboOrbit == null)
                return;

            string newChannelId = comboOrbit.ChannelId;
            if (settings.SpecificSettings.Id == newChannelId)
                return; // nothing to do

            IChannelIdParser parser = info.Host.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
            if (parser != null &&
                parser.GetChannelType(newChannelId) == ChannelType.OrbitSignal)
            {
                //save everything
                SavePropertiesInternal(settings, false);

                // Saving first matters: LoadProperties below refills every control from settings,
                // so unsaved edits would otherwise be overwritten.
                settings.SpecificSettings.Id = newChannelId;
                RefreshOrbitInfo();
                LoadProperties();
            }
            else
            {
                comboOrbit.ChannelId = settings.SpecificSettings.Id;
            }
        }

        /// <summary>
        /// Fills a new OrbitClientInfo for the current orbit channel id through AcManager and keeps
        /// its OrbitInfo.
        /// </summary>
        public void RefreshOrbitInfo()
        {
            var ci = new OrbitClientInfo();
            AcManager.UpdateClientInfo(settings.SpecificSettings.Id, ci, info.Host);
            orbitInfo = ci.OrbitInfo;

            if (!bConstructingOrLoading)
                UpdateVisibility();
        }
        /// <summary>
        /// Raises the loading flag, fills per-curve fields only outside preferences mode, then the
        /// shared visual and speed-step fields.
        /// </summary>
        public void LoadProperties()
        {
            bConstructingOrLoading = true;
            if (!info.Preferences)
            {
                AbManager.UpdateInitialTicks(managerSettings.abSettings, managerSettings.acSettings, info.Host);
                numDrawPosition.Value = settings.DrawPosition;
                tbChangeName.Text = settings.Name;

                LoadXAxis();

                LoadYAxis();

                // Clamps a stale axis index to the last entry, e.g. XAxis 3 with two axes becomes
                // 1; an empty list gives -1 and no selection.
                if (settings.XAxis > cbxAxis.Items.Count - 1)
                {
                    settings.XAxis = cbxAxis.Items.Count - 1;
                }
                cbxAxis.SelectedIndex = settings.XAxis;

                if (settings.YAxis > cbyAxis.Items.Count - 1)
                {
                    settings.YAxis = cbyAxis.Items.Count - 1;
                }
                cbyAxis.SelectedIndex = settings.YAxis;
            }


            // Rebuilds the color lists with the stored selections; an out-of-range stored index
            // leaves a combo unselected.
            UpdateColorCombos();

            //Load Specifics
            numPenWidthOrbit.SetValue(settings.PenWidthOrbit);
            numPenWidthCenterline.SetValue(SpecificOrbitSettings.PenWidthCenterline);
            numPenWidthKeyphasor.SetValue(SpecificOrbitSettings.PenWidthKeyphasor);
            numPenWidthSpeedStepColor.SetValue(SpecificOrbitSettings.PenwidthSpeedsteps);
            numCenterlineBufferSize.SetValue(settings.BufferSize);

            cbShowSensors.Checked = SpecificOrbitSettings.ShowSensors;
            cbShowOrbit.Checked = settings.ShowOrbitOrCircle;


            cbShowCenterline.Checked = SpecificOrbitSettings.ShowCenterline;
            cbShowKeyphasor.Checked = SpecificOrbitSettings.ShowKeyphasor;
            cbSpeedStepLabels.Checked = SpecificOrbitSettings.ShowSpeedStepLabels;

            cbEnableSpeedsteps.Checked = SpecificOrbitSettings.EnableSpeedSteps;
            numSpeedStepRPM.SetValue(SpecificOrbitSettings.SpeedStepRPM);

            // A direction that is neither Down nor Up leaves both buttons unchecked, and saving
            // would then write Up.
            radioRunDown.Checked = SpecificOrbitSettings.SpeedStepDirection == SpeedDirection.Down;
            radioRunUp.Checked = SpecificOrbitSettings.SpeedStepDirection == SpeedDirection.Up;

            ckImproveIsometricVisibility.Checked = settings.ImproveVisibilityOfCurves;

            // comboResetSignal exists whenever this branch runs, but comboOrbit is also null
            // offline, so only it is checked.
            if (!info.Preferences)
            {
                if (comboOrbit != null)
                    comboOrbit.ChannelId = SpecificOrbitSettings.Id;
                comboResetSignal.ChannelId = SpecificOrbitSettings.SpeedStepResetSignal;
            }

            numSkipResults.SetValue(settings.NrToSkip);
            cbEnableResultSkipping.Checked = settings.EnableResultSkipping;
            // With no x axis selected the range label keeps its previous text.
            UpdateBaseAxisRangeLabels();

            UpdateVisibility();
            gbOverview.Text = Resources.Curve + " '" + settings.Name + "'";

            bConstructingOrLoading = false;
        }

        /// <summary>
        /// Persists to the registry only in preferences mode; otherwise settings change in memory
        /// only.
        /// </summary>
        public void SaveProperties()
        {
            SavePropertiesInternal(settings, info.Preferences);
        }
        /// <summary>
        /// curveSettings may be the edited settings or a fresh object from ApplyToPreferences;
        /// name, draw position, axes and channels are skipped in preferences mode.
        /// </summary>
        private void SavePropertiesInternal(CurveSettings curveSettings, bool saveToRegistry)
        {
            if (!info.Preferences)
            {
                // An empty name box keeps the existing name instead of blanking it.
                if (!string.IsNullOrEmpty(tbChangeName.Text))
                    curveSettings.Name = tbChangeName.Text;
                curveSettings.DrawPosition = (int)numDrawPosition.Value;
                curveSettings.XAxis = cbxAxis.SelectedIndex;
                curveSettings.YAxis = cbyAxis.SelectedIndex;
            }


            //Save specifics
            var specific = curveSettings.SpecificSettings as SpecificOrbitSettings;


            // Colors are stored as colorPool positions, -1 when nothing is selected.
            curveSettings.ColorIndexOrbit = cbColorOrbit.SelectedIndex;
            // Convert.ToInt32 rounds a decimal to the nearest integer, ties to even, e.g. 2.5
            // becomes 2; the designer caps pen widths at 90.
            curveSettings.PenWidthOrbit = Convert.ToInt32(numPenWidthOrbit.Value);

            specific.ShowSensors = cbShowSensors.Checked;

            specific.ColorIndexCenterline = cbColorCenterline.SelectedIndex;
            specific.PenWidthCenterline = Convert.ToInt32(numPenWidthCenterline.Value);

            specific.ColorIndexKeyphasor = cbColorKeyphasor.SelectedIndex;
            specific.PenWidthKeyphasor = Convert.ToInt32(numPenWidthKeyphasor.Value);

            specific.ColorIndexSpeedSteps = cbColorSpeedStep.SelectedIndex;
            specific.PenwidthSpeedsteps = Convert.ToInt32(numPenWidthSpeedStepColor.Value);

            // The cast drops any fraction; the designer limits the buffer size to 1 through 10000.
            curveSettings.BufferSize = (int)numCenterlineBufferSize.Value;

            curveSettings.ShowOrbitOrCircle = cbShowOrbit.Checked;
            specific.ShowCenterline = cbShowCenterline.Checked;
            specific.ShowKeyphasor = cbShowKeyphasor.Checked;
            specific.ShowSpeedStepLabels = cbSpeedStepLabels.Checked;
            specific.EnableSpeedSteps = cbEnableSpeedsteps.Checked;
            specific.SpeedStepRPM = (double)numSpeedStepRPM.Value;
            // Anything but Run down is saved as Up, including neither button checked.
            specific.SpeedStepDirection = radioRunDown.Checked ? SpeedDirection.Down : SpeedDirection.Up;
            curveSettings.ImproveVisibilityOfCurves = ckImproveIsometricVisibility.Checked;
            if (!info.Preferences)
            {
                if (comboOrbit != null)
                    curveSettings.SpecificSettings.Id = comboOrbit.ChannelId;
                specific.SpeedStepResetSignal = comboResetSignal.ChannelId;
            }

            curveSettings.NrToSkip = (int)numSkipResults.Value;
            curveSettings.EnableResultSkipping = cbEnableResultSkipping.Checked;

            // The only persisting step; true comes from SaveProperties in preferences mode and
            // from ApplyToPreferences.
            if (saveToRegistry)
                curveSettings.SaveToRegistry();
        }

        /// <summary>
        /// Does nothing; name and draw position edits are already in settings through their change
        /// handlers.
        /// </summary>
        public void CancelProperties()
        {

        }

        public void CloseProperties()
        {

        }

        /// <summary>
        /// Setting DataSource to null first makes the combo rebind even when the same list object
        /// is assigned again. The clamp also changes settings.XAxis itself.
        /// </summary>
        private void LoadXAxis()
        {
            cbxAxis.DataSource = null;
            cbxAxis.DataSource = managerSettings.abSettings.AxisSettingsList;
            if (settings.XAxis > cbxAxis.Items.Count - 1)
            {
                settings.XAxis = cbxAxis.Items.Count - 1;
            }

            cbxAxis.SelectedIndex = settings.XAxis;
        }

        /// <summary>
        /// Same rebind and clamp as LoadXAxis, for the value axis list and settings.YAxis.
        /// </summary>
        private void LoadYAxis()
        {
            cbyAxis.DataSource = null;
            cbyAxis.DataSource = managerSettings.acSettings.AxisSettingsList;
            if (settings.YAxis > cbyAxis.Items.Count - 1)
            {
                settings.YAxis = cbyAxis.Items.Count - 1;
            }

            cbyAxis.SelectedIndex = settings.YAxis;
        }

        /// <summary>
        /// Paints each item as a swatch of its pool color, inset 2 pixels per side; indices outside
        /// the pool, including -1, draw nothing.
        /// </summary>
        void cbColor_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= resSettings.colorPool.Length)
                return;

            using (Brush br = new SolidBrush(resSettings.colorPool[e.Index]))
            {
                e.Graphics.FillRectangle(br, Rectangle.Inflate(e.Bounds, -2, -2));
            }
        }

        /// <summary>
        /// Leaving the control saves edits into settings without persisting them.
        /// </summary>
        private void ControlCurves_Leave(object sender, EventArgs e)
        {
            SavePropertiesInternal(settings, false);
        }

        /// <summary>
        /// Writes the name into settings on every change, even empty, unlike
        /// SavePropertiesInternal. Ampersands are doubled in the title so they show literally
        /// instead of as mnemonics.
        /// </summary>
        private void tbChangeName_TextChanged(object sender, EventArgs e)
        {
            settings.Name = tbChangeName.Text;
            gbOverview.Text = Resources.Curve + " '" + settings.Name.Replace("&", "&&") + "'";

            // Refreshes the selected node's label when this control sits inside an
            // FDPropertiesForm.
            if (ParentForm is FDPropertiesForm parentForm)
                parentForm.UpdateItemNameOfSelectedNode();
        }

        /// <summary>
        /// Uses the x axis list only; the label shows that axis' ManualMin and ManualMax through
        /// the Resources.Range format.
        /// </summary>
        private void UpdateBaseAxisRangeLabels()
        {
            int index = cbxAxis.SelectedIndex;
            if (index >= 0)
            {
                AxisBaseSettings abSett = managerSettings.abSettings.AxisSettingsList[index];
                lbRange.Text = string.Format(Resources.Range, abSett.ManualMin, abSett.ManualMax);
            }
        }

        /// <summary>
        /// Like the name, the draw position goes into settings immediately; the cast drops any
        /// fraction.
        /// </summary>
        private void numDrawPosition_ValueChanged(object sender, EventArgs e)
        {
            settings.DrawPosition = (int)numDrawPosition.Value;
            if (ParentForm is FDPropertiesForm parentForm)
                parentForm.UpdateItemNameOfSelectedNode();
        }

        /// <summary>
        /// Exposes the edited settings object itself, so edits here are visible to whoever holds
        /// it.
        /// </summary>
        public IItemSettings ItemSettings => settings;

        /// <summary>
        /// Fills new orbit-mode curve settings from the current controls and persists them, leaving
        /// the edited curve untouched; outside preferences mode, name, axes and channels are copied
        /// too.
        /// </summary>
        public void ApplyToPreferences()
        {
            //create a new settings and save it
            var newSettings = new CurveSettings(new AcSettings(OrbitView.ViewMode.Orbit), OrbitView.ViewMode.Orbit);
            SavePropertiesInternal(newSettings, true);
        }
        public bool CanApplyToPreferences() => true;
    }
}
