/*
 * Property page for one cycle-mode curve. It swaps the designer's text box for a channel tree
 * combo box, shows the curve's style, fill, color and visibility option, and writes them back into
 * the shared settings. Values are loaded and committed only while the page is selected: Selected
 * sets the flag and loads, and UnSelected saves before clearing it. The combo handlers write each
 * change straight into the curve settings held by the shared ManagerSettings. Picking a data
 * channel reloads that curve from the server and refreshes the controls, and SaveTo copies control
 * values into a target settings object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using qualelia.Client;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.Utility;
using qualelia.Logging;
using qualelia.View.FFT.Properties;
using qualelia.FFT;
using qualelia.View.Utility;

namespace qualelia.View.FFT.Dialogs
{
    [ToolboxItem(false)]
    internal partial class ControlCurveCycle : System.Windows.Forms.UserControl, qualelia.View.Utility.IViewPropertyControl2, qualelia.Client.View.IApplyToPreferencesControl
    {
        readonly private ControlDialogInfo info;
        readonly private ManagerSettings settings;
        /// <summary>
        /// This is the list entry picked by curveIndex, so the handlers edit the shared settings
        /// object itself rather than a copy.
        /// </summary>
        readonly private CycleCurveSettings curveSettings;
        readonly ChannelTreeComboboxInspectraSupport comboData;
        /// <summary>
        /// Refreshed by LoadCalculationInformation for the selected channel. It is null when the
        /// host offers no info provider or the result is not cycle information.
        /// </summary>
        private cytaRio.Shared.Inspectra.CycleCalculationInformation calcInfo;
        /// <summary>
        /// True between Selected and UnSelected. LoadProperties and SaveProperties do nothing while
        /// it is false, so a page that is never shown never overwrites settings.
        /// </summary>
        bool selected;

        /// <summary>
        /// Throws unless the dialog info is in Cycle mode. curveIndex must be valid for the curve
        /// list, and an entry that is not a CycleCurveSettings leaves curveSettings null.
        /// </summary>
        public ControlCurveCycle(ControlDialogInfo info, ManagerSettings settings, int curveIndex)
        {
            try
            {
                InitializeComponent();
                this.info = info;
                if (info.ViewMode != FFTView.ViewMode.Cycle)
                {
                    throw new Exception("Only the Cycle view mode is supported.");
                }

                // The tree combo takes over tbData's bounds, anchor and tab order, then tbData is
                // removed so that only the combo remains in the group.
                comboData = new ChannelTreeComboboxInspectraSupport(info.Host);
                comboData.Bounds = tbData.Bounds;
                comboData.Anchor = tbData.Anchor;
                comboData.TabIndex = tbData.TabIndex;
                gbSignals.Controls.Remove(tbData);
                gbSignals.Controls.Add(comboData);
                comboData.MultiSource = true;
                comboData.Tree.AfterSelectionChanged += this.DataChannelSelectionChanged;

                comboColor.DrawItem += this.comboColor_DrawItem;
                comboColor.SelectedIndexChanged += this.comboColor_SelectedIndexChanged;
                // Adds one blank item per pool color, because the owner-draw handler paints each
                // item from the pool by its index.
                for (int i = 0; i < settings.resourceSettings.colorPool.Length; i++)
                    comboColor.Items.Add("");

                this.settings = settings;
                curveSettings = settings.acSettings.curveSettingsList[curveIndex] as CycleCurveSettings;

                // In preferences mode no data source can be chosen, so the signals group is
                // hidden.
                if (info.Preferences)
                    gbSignals.Visible = false;

                // Register the content for the automatic selection functionality.
                AutoSelectionHelper.Register(Controls);
            }
            catch(Exception)
            {
                throw;
            }
        }

        #region IViewPropertyControl2 Members

        public void Selected()
        {
            // Set before loading, because LoadProperties returns early while the flag is false.
            selected = true;
            LoadProperties();

        }

        public void UnSelected()
        {
            // Saves before clearing the flag, because SaveProperties is skipped once the flag is
            // false.
            SaveProperties();
            selected = false;
        }

        private int GetTimebaseDataId()
        {
            return CurveSettings.GetTimebase(curveSettings.DataId, info.Host);
        }

        private void LoadCalculationInformation()
        {
            // The provider comes from the host's service lookup, and a missing service leaves
            // calcInfo null.
            var s = info.Host.GetService(typeof(qualelia.Client.Data.IInspectraInfoProvider)) as IInspectraInfoProvider;
            if(s != null)
            {
                this.calcInfo = s.GetInspectraInfo(comboData.ChannelId) as cytaRio.Shared.Inspectra.CycleCalculationInformation;
            }
            else
            {
                this.calcInfo = null;
            }
        }

        private void CalcAndUpdateControls()
        {
            LoadCalculationInformation();

            // Update the data source & data rate controls
            int tb = GetTimebaseDataId();
            // The rate is 10000000.0 divided by the timebase in double arithmetic, so a timebase
            // of 10000 shows 1000 followed by the Hz resource text, and 0 yields infinity instead
            // of throwing.
            lblDataRateValue.Text = (10000000.0 / tb).ToString() + " " + Properties.Resources.Hz;

            var clone = curveSettings.Clone() as CycleCurveSettings;
            clone.TbData = tb;

            comboData.Enabled = string.IsNullOrEmpty(curveSettings.InspectraId); // allow no changes to the combobox if selecting data
        }

        public void LoadProperties()
        {
            if (!selected) return;

            UpdateComboFilter();

            // A null or empty id clears the combo with an empty string.
            if (!string.IsNullOrEmpty(curveSettings.InspectraId))
            {
                comboData.ChannelId = curveSettings.InspectraId;
            }
            else
            {
                comboData.ChannelId = string.Empty;
            }

            LoadPropertiesHelp();
        }

        private void UpdateComboFilter()
        {
            // The cycle-calculation bit is OR-ed in, so other filter flags stay set and repeated
            // calls change nothing.
            comboData.Tree.Filter = comboData.Tree.Filter | ChannelTreeFilter.Mode_CycleCalc;
        }

        private void LoadPropertiesHelp()
        {
            // Combo indices are the enum values cast to int, so the enum order must match the item
            // order. Setting SelectedIndex fires the change handlers, which write the same values
            // back into curveSettings.
            comboStyle.SelectedIndex = (int)curveSettings.CurveStyle;
            comboFill.SelectedIndex = (int)curveSettings.FillStyle;
            comboColor.SelectedIndex = curveSettings.ColorIndex;
            improveVisibiltyCheckbox.Checked = curveSettings.ImproveVisibilityOfCurvesIfNoFill;

            // The visibility option is offered only for Bar or Curve style with DataOnly fill, the
            // same rule as UpdateImproveVisibilityCheckboxEnabledState.
            if ((curveSettings.CurveStyle == CurveStyle.Bar || curveSettings.CurveStyle == CurveStyle.Curve) && curveSettings.FillStyle == FillStyle.DataOnly)
                improveVisibiltyCheckbox.Enabled = true;
            else
                improveVisibiltyCheckbox.Enabled = false;
            
            CalcAndUpdateControls();

            UpdateComboFilter();
        }

        public void SaveTo(AbSettings abSettings, AcSettings acSettings, CycleCurveSettings cs, bool bApplyToPreferences)
        {
            // A different target first receives all of curveSettings' values, and then the control
            // values overwrite the fields edited on this page.
            if (cs != curveSettings)
                curveSettings.CopyTo(cs);

            cs.InspectraId = comboData.ChannelId;
            cs.DataId = cs.DataId;
            cs.CurveStyle = (CurveStyle)comboStyle.SelectedIndex;
            cs.FillStyle = (FillStyle)comboFill.SelectedIndex;
            cs.ImproveVisibilityOfCurvesIfNoFill = improveVisibiltyCheckbox.Checked;
            cs.ColorIndex = comboColor.SelectedIndex;

            UpdateBaseAxisUnitInAbSettings();

            // Only when applying to preferences is SaveToRegistry called on the target.
            if (bApplyToPreferences) cs.SaveToRegistry();
        }

        private void UpdateBaseAxisUnitInAbSettings()
        {
            // Works on the shared abSettings and acSettings, whatever target SaveTo was given.
            AbManager.UpdateUnitsInAbSettings(FFTView.ViewMode.Cycle, settings.generalSettings.bandSpectrum, settings.abSettings, settings.acSettings, "");
        }

        public void SaveProperties()
        {
            if (!selected)
                return;

            SaveTo(settings.abSettings, settings.acSettings, curveSettings, info.Preferences);
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }
        #endregion

        private void DataChannelSelectionChanged(object sender, EventArgs e)
        {
            // Selecting a channel clears DataId, reloads the curve from the server for the new id,
            // recomputes timebases, and then repaints every control from the updated settings.
            curveSettings.InspectraId = comboData.ChannelId;
            curveSettings.DataId = "";
            LoadInspectraSettingsFromServer(curveSettings);
            curveSettings.UpdateTimebases(info.Host);

            LoadPropertiesHelp();
        }

        private void LoadInspectraSettingsFromServer(CycleCurveSettings cs)
        {
            // Passes the curve's current color, styles, visibility flag, hidden state and id,
            // along with the band-color lookup from the zone settings.
            CycleCurveSettings.LoadFromServer(cs, info.Host, settings.zoneSettings.GetColorOfBand, cs.InspectraId
                , cs.BandCurveFunction, cs.ColorIndex, cs.CurveStyle, cs.FillStyle, cs.ImproveVisibilityOfCurvesIfNoFill
                , cs.Hidden, cs.CurveId);
        }

        private void comboStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Writes at once to the shared curve settings, then rechecks whether the visibility
            // option applies.
            curveSettings.CurveStyle = (CurveStyle)comboStyle.SelectedIndex;
            UpdateImproveVisibilityCheckboxEnabledState();
        }

        private void comboFill_SelectedIndexChanged(object sender, EventArgs e)
        {
            curveSettings.FillStyle = (FillStyle)comboFill.SelectedIndex;
            UpdateImproveVisibilityCheckboxEnabledState();
        }

        private void comboColor_SelectedIndexChanged(object sender, EventArgs e)
        {
            curveSettings.ColorIndex = comboColor.SelectedIndex;
        }

        private void comboColor_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when there is no item to draw, so nothing is painted.
            if (e.Index < 0) return;
            // Fills the item bounds, shrunk by 2 pixels on each side, with the pool color; the
            // brush is disposed after each paint.
            using (Brush b = new SolidBrush(settings.resourceSettings.colorPool[e.Index]))
                e.Graphics.FillRectangle(b, Rectangle.Inflate(e.Bounds, -2, -2));
        }

        void UpdateImproveVisibilityCheckboxEnabledState()
        {
            if (curveSettings.FillStyle == FillStyle.DataOnly &&
                (curveSettings.CurveStyle == CurveStyle.Curve || curveSettings.CurveStyle == CurveStyle.Bar))
                improveVisibiltyCheckbox.Enabled = true;
            else
                improveVisibiltyCheckbox.Enabled = false;
        }

        #region IApplyToPreferencesControl Members

        public void ApplyToPreferences()
        {
            // Saves into a fresh settings object with a new Guid and new ab/ac settings for the
            // view mode, always writing to the registry. curveSettings is only read here.
            var cs = new CycleCurveSettings(Guid.NewGuid());
            SaveTo(new AbSettings(info.ViewMode), new AcSettings(info.ViewMode), cs, true);
        }

        public bool CanApplyToPreferences()
        {
            return true;
        }

        #endregion
    }
}
