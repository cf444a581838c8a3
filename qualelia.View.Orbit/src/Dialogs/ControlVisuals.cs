/*
 * A page of visual options for the orbit view that copies values between a shared ManagerSettings
 * and its controls. The constructor swaps designer placeholders for font, legend-position and
 * orientation editors, builds one color button per color-pool entry, and hides circle-only fields
 * in other view modes. Selecting the page loads the settings into the controls, and unselecting
 * writes them back into the live settings without persisting them. SaveProperties persists only in
 * preferences mode, and ApplyToPreferences writes the same control values into separate settings
 * objects and persists those.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using qualelia.View.Utility;
using qualelia.Client.View;
using qualelia.View.Orbit.Properties;

namespace qualelia.View.Orbit.Dialogs
{
    internal partial class ControlVisuals : UserControl, IViewPropertyControl2, IViewPropertyControl, IApplyToPreferencesControl
    {
        private readonly ControlDialogInfo info;
        private readonly ManagerSettings settings;
        private readonly List<ButtonColorEdit> btnColorEdits;

        private readonly GenericValueEditor edFontAxes;
        private readonly GenericValueEditor edFontLegend;
        private readonly GenericValueEditor edPosition;
        private readonly LocalizableCombobox comboAlign;

        /// <summary>
        /// Builds a Font editor that takes the text box's location, anchor, size and tab order,
        /// adds it to the text box's parent and then detaches the text box, so only the editor
        /// shows; tb must already have a parent.
        /// </summary>
        private static GenericValueEditor CreateGenericEdit(TextBox tb)
        {
            GenericValueEditor res = new GenericValueEditor(typeof(Font))
            {
                Location = tb.Location,
                Anchor = tb.Anchor,
                Size = tb.Size,
                TabIndex = tb.TabIndex
            };
            tb.Parent.Controls.Add(res);
            tb.Parent = null;
            return res;
        }

        public ControlVisuals(ControlDialogInfo info, ManagerSettings settings)
        {
            InitializeComponent();
            this.info = info;
            // The designer combo is only a placeholder; this replacement lists Orientation values,
            // and its handler is attached to the replacement rather than to comboAlignDummy.
            comboAlign = LocalizableCombobox.ReplaceControlWithLocalizableCombobox(comboAlignDummy,
                                                                                   typeof (
                                                                                       Orientation));
            comboAlign.SelectedIndexChanged += comboAlign_SelectedIndexChanged;
            edFontAxes = CreateGenericEdit(tbFontAxes);
            edFontLegend = CreateGenericEdit(tbFontLegend);
            // Same swap as CreateGenericEdit, but the editor holds a ContentAlignment for the
            // legend position.
            edPosition = new GenericValueEditor(typeof(ContentAlignment))
                             {
                                Location = tbPosition.Location,
                                Size = tbPosition.Size,
                                Anchor = tbPosition.Anchor,
                                TabIndex = tbPosition.TabIndex
                             };
            tbPosition.Parent.Controls.Add(edPosition);
            tbPosition.Parent = null;
            btnColorEdits = new List<ButtonColorEdit>();
            // Each button's Tag keeps its color-pool index, which load, save and the click handler
            // use. Buttons sit eight to a row, 50 px apart across and 31 px down; for example i =
            // 9 gives column 1, row 1, so Location (50, 31). Tab indices start at 5.
            for (int i = 0; i < settings.resourceSettings.colorPool.Length; ++i)
            {
                ButtonColorEdit b = new ButtonColorEdit()
                                    {
                                        Tag = i,
                                        TabIndex = 5 + i,
                                        Size = new Size(25, 25),
                                        Location = new Point((i % 8) * 50, (i / 8) * 31)
                                    };
                btnColorEdits.Add(b);
                pnlCurveColors.Controls.Add(b);
                b.Click += btnColor_Click;
            }
            // The loop above reads the settings parameter, because this field is only set here.
            this.settings = settings;
            // The combo stays disabled, yet its value is still loaded and saved.
            comboAlign.Enabled = false;

            // Only circle mode uses the offset angle, limited to 0 to 360; other modes hide the
            // angle, the direction and their labels, and load and save skip those values.
            if (info.ViewMode == OrbitView.ViewMode.Circle)
            {
                nudOffsetAngle.Minimum = 0M;
                nudOffsetAngle.Maximum = 360M;
            }
            else
            {
                nudOffsetAngle.Visible = false;
                label1.Visible = false;
                label2.Visible = false;
                comboDirection.Visible = false;
                label3.Visible = false;
            }

            // Runs last, once the replacement editors and color buttons have been added.
            AutoSelectionHelper.Register(this.Controls);
        }


        #region IViewPropertyControl interface
        public void Selected()
        {
            LoadProperties();
        }

        public void UnSelected()
        {
            // Leaving the page writes the edits into the live settings objects but never persists
            // them, so edits carry over between pages.
            SavePropertiesInternal(settings.generalSettings, settings.layoutSettings, settings.resourceSettings, false);
        }

        public void LoadProperties()
        {
            cbDisplayCircles.Checked = settings.generalSettings.showAllCircles;
            checkToolbar.Checked = settings.generalSettings.showToolbar;
            checkLegend.Checked = settings.generalSettings.showLegend;
            edPosition.Value = settings.layoutSettings.LegendPosition;
            comboAlign.SelectedItem = settings.layoutSettings.baseAlign;
            if (info.ViewMode == OrbitView.ViewMode.Circle)
            {
                nudOffsetAngle.SetValue(settings.layoutSettings.offsetAngle);
                // The combo index is cast straight to PaintDirection, so the order of its two
                // items must match the enum order.
                comboDirection.SelectedIndex = (int)settings.layoutSettings.paintDirection;
            }
            btnColorBack.SelectedColor = settings.resourceSettings.backColor;
            btnColorChart.SelectedColor = settings.resourceSettings.chartColor;
            btnColorGrid.SelectedColor = settings.resourceSettings.gridColor;
            btnColorFore.SelectedColor = settings.resourceSettings.foreColor;

            edFontAxes.Value = settings.resourceSettings.scaledFontAxis.ActualFont;
            edFontLegend.Value = settings.resourceSettings.scaledFontLegend.ActualFont;

            foreach (ButtonColorEdit b in btnColorEdits)
            {
                b.SelectedColor = settings.resourceSettings.colorPool[(int)b.Tag];
            }

            // In preferences mode with Plr set, the misc and layout groups are hidden, but
            // SavePropertiesInternal still writes their values.
            if (info.Preferences && info.Plr)
            {
                gbMisc.Visible = false;
                gbLayout.Visible = false;
            }
        }

        public void SaveProperties()
        {
            SavePropertiesInternal(settings.generalSettings, settings.layoutSettings, settings.resourceSettings, info.Preferences);
        }

        /// <summary>
        /// Writes every control into the given objects; the casts expect each editor to hold a
        /// value of its type and comboAlign to have a selected item.
        /// </summary>
        private void SavePropertiesInternal(GeneralSettings gs, LayoutSettings ls, ResourceSettings rs, bool saveToRegistry)
        {
            gs.showAllCircles = cbDisplayCircles.Checked;
            gs.showToolbar = checkToolbar.Checked;
            gs.showLegend = checkLegend.Checked;
            ls.LegendPosition = (ContentAlignment)edPosition.Value;
            ls.baseAlign = (Orientation)comboAlign.SelectedItem;
            if (info.ViewMode == OrbitView.ViewMode.Circle)
            {
                ls.offsetAngle = (double)nudOffsetAngle.Value;
                ls.paintDirection = (PaintDirection)comboDirection.SelectedIndex;
            }
            rs.backColor = btnColorBack.SelectedColor;
            rs.chartColor = btnColorChart.SelectedColor;
            rs.gridColor = btnColorGrid.SelectedColor;
            rs.foreColor = btnColorFore.SelectedColor;

            rs.scaledFontAxis.ActualFont = (Font)edFontAxes.Value;
            rs.scaledFontLegend.ActualFont = (Font)edFontLegend.Value;

            foreach (ButtonColorEdit b in btnColorEdits)
            {
                rs.colorPool[(int)b.Tag] = b.SelectedColor;
            }

            // Persisting always saves the resource settings; layout and general settings are saved
            // only when Plr is not set.
            if (saveToRegistry)
            {
                rs.SaveToRegistry();
                if (!info.Plr)
                {
                    ls.SaveToRegistry();
                    gs.SaveToRegistry(true, false);
                }
            }
        }

        public void CancelProperties()
        {
            //NOP
        }

        public void CloseProperties()
        {
            //NOP
        }
        #endregion

        /// <summary>
        /// Changes reach the shared layout settings immediately, before any save.
        /// </summary>
        private void comboAlign_SelectedIndexChanged(object sender, EventArgs e)
        {
            settings.layoutSettings.baseAlign = (Orientation)comboAlign.SelectedItem;
        }
        
        /// <summary>
        /// Stores the button's current color in the shared pool slot given by its Tag.
        /// </summary>
        private void btnColor_Click(object sender, EventArgs e)
        {
            if (sender is ButtonColorEdit b)
            {
                settings.resourceSettings.colorPool[(int)b.Tag] = b.SelectedColor;
            }
        }

        #region IApplyToPreferencesControl interface
        public void ApplyToPreferences()
        {
            // The controls' values go into newly constructed general and layout settings and into
            // resource settings read through LoadFromRegistry, and are then persisted, so this
            // call leaves the live settings objects unchanged.
            SavePropertiesInternal(new GeneralSettings(info.ViewMode, info.Plr),
                                   new LayoutSettings(info.ViewMode, info.Plr),
                                   ResourceSettings.LoadFromRegistry(info.ViewMode, info.Plr), true);
        }

        public bool CanApplyToPreferences()
        {
            return true;
        }
        #endregion
    }
}
