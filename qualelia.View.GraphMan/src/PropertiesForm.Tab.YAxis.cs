/*
 * Edits one Y axis's settings, either on a live graph axis or on a stored preference template, as
 * a tab in a properties dialog. The constructor swaps the two placeholder min/max text boxes for
 * dynamic value editors of one of two kinds, chosen by whether HD signal properties are supplied.
 * LoadDatasource must run before SaveDatasource: it fixes the mode, the target config and the
 * axis, then fills every control from that config. SaveDatasource writes the controls back into
 * the same config and can also copy it into global preferences. The event handlers keep the manual
 * tick panel and the radio buttons consistent with each other.
 */
using qualelia.Client.View;
using qualelia.HD.View;
using qualelia.View.GraphMan.Common;
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.GraphMan
{
    partial class YAxisPropertiesTab : UserControl, Common.IViewPropertiesNode, IViewPreferencesNodeWithHelp
    {
        public List<IViewPreferencesNode> Nodes { get; } = new List<IViewPreferencesNode>();

        /// <summary>
        /// The editors that replace tbMinTemp and tbMaxTemp, each either a DynamicValueEditor or a
        /// DynValueEdit; Load and Save test the type to pick which API to use.
        /// </summary>
        readonly Control ctrlMin;
        readonly Control ctrlMax;

        /// <summary>
        /// True when editing a preference template; the live axis is then null and the scale type
        /// cannot be changed.
        /// </summary>
        bool bPreferences;
        YAxis yAxis;
        /// <summary>
        /// The config actually edited: the preferences object itself, or whatever yAxis.Config
        /// returned.
        /// </summary>
        PrefYAxis prefAxis;
        /// <summary>
        /// Set during LoadDatasource so that editor change events raised while values are filled in
        /// do not force manual scaling.
        /// </summary>
        bool bIgnoreChanges;

        #region Construct

        public YAxisPropertiesTab(IViewHost host, HdSignalTree.Properties hdProp)
        {
            InitializeComponent();

            InitializeDisplayMode(cbDisplayMode);

            // Without HD properties the generic editor is used with the Y-axis channel filter;
            // otherwise the HD factory builds the editor from hdProp. Both kinds report edits to
            // OnMinMaxValueChanged.
            if (hdProp == null)
            {
                DynamicValueEditor ctrlTmp = new DynamicValueEditor(host as IViewHost2, null);
                ctrlTmp.Tree.Filter = ChannelTreeFilter.GraphToolYAxis;
                ctrlTmp.ValueChanged += OnMinMaxValueChanged;
                Replace(tbMinTemp, ctrlTmp);
                ctrlMin = ctrlTmp;

                ctrlTmp = new DynamicValueEditor(host as IViewHost2, null);
                ctrlTmp.Tree.Filter = ChannelTreeFilter.GraphToolYAxis;
                ctrlTmp.ValueChanged += OnMinMaxValueChanged;
                Replace(tbMaxTemp, ctrlTmp);
                ctrlMax = ctrlTmp;
            }
            else
            {
                DynValueEdit ctrlTmp = HdDynValueEdit.CreateEditor(host as IViewHost3, hdProp);
                ctrlTmp.EditValueChanged += OnMinMaxValueChanged;
                Replace(tbMinTemp, ctrlTmp);
                ctrlMin = ctrlTmp;

                ctrlTmp = HdDynValueEdit.CreateEditor(host as IViewHost3, hdProp);
                ctrlTmp.EditValueChanged += OnMinMaxValueChanged;
                Replace(tbMaxTemp, ctrlTmp);
                ctrlMax = ctrlTmp;
            }

            // Only the manual-scale radio is checked here; the scale type is not considered until
            // one of the change handlers runs.
            pnlManualGrid.Enabled = rbManualscale.Checked;
            AutoSelectionHelper.Register(this.Controls);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                components?.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Copies the placement and tab order of the designer placeholder onto the new control,
        /// moves it into the same parent, then disposes the placeholder so it no longer exists.
        /// </summary>
        static void Replace(Control ctrlOld, Control CtrlNew)
        {
            CtrlNew.Bounds = ctrlOld.Bounds;
            CtrlNew.TabIndex = ctrlOld.TabIndex;
            CtrlNew.Anchor = ctrlOld.Anchor;

            Control parent = ctrlOld.Parent;
            parent.Controls.Remove(ctrlOld);
            parent.Controls.Add(CtrlNew);
            ctrlOld.Dispose();
        }
        #endregion

        #region Load & Save

        /// <summary>
        /// Replaces the designer items with resource strings in a fixed order; index 0 is
        /// automatic, 1 is standard, 2 is scientific, which SetDisplayMode and GetDisplayMode
        /// depend on.
        /// </summary>
        public static void InitializeDisplayMode(ComboBox cbDisplayMode)
        {
            cbDisplayMode.DropDownStyle = ComboBoxStyle.DropDownList;
            cbDisplayMode.Items.Clear();
            cbDisplayMode.Items.AddRange(new object[]
            {
                Properties.Resources.strAuto,
                Properties.Resources.strStandard,
                Properties.Resources.strScientific
        });
        }

        /// <summary>
        /// Always maps to index 2 and Never to index 1; any other mode, Auto included, selects
        /// index 0.
        /// </summary>
        public static void SetDisplayMode(ComboBox cbDisplayMode, ScientificMode mod)
        {
            switch (mod)
            {
                case ScientificMode.Always:
                    cbDisplayMode.SelectedIndex = 2;
                    break;
                case ScientificMode.Never:
                    cbDisplayMode.SelectedIndex = 1;
                    break;
                default:
                    cbDisplayMode.SelectedIndex = 0;
                    break;
            }
        }

        /// <summary>
        /// The inverse of SetDisplayMode; any index other than 1 or 2, including -1 when nothing is
        /// selected, gives Auto.
        /// </summary>
        public static ScientificMode GetDisplayMode(ComboBox cbDisplayMode)
        {
            switch (cbDisplayMode.SelectedIndex)
            {
                case 2:
                    return ScientificMode.Always;
                case 1:
                    return ScientificMode.Never;
                default:
                    return ScientificMode.Auto;
            }
        }

        public void LoadDatasource(object datasource, bool bPreferences)
        {
            // Stays true until the end of the method, so filling the controls cannot tick the
            // manual-scale radio through OnMinMaxValueChanged.
            bIgnoreChanges = true;
            this.bPreferences = bPreferences;

            if (bPreferences) // Preferences
            {
                this.yAxis = null;
                this.prefAxis = datasource as PrefYAxis;
                // Preferences always store a linear scale; disabling the combo also makes
                // SaveDatasource skip writing Logarithmic.
                this.prefAxis.Logarithmic = false;
                this.cbScaleType.Enabled = false;

                if (ctrlMin is DynamicValueEditor editorMin)
                    editorMin.Tree.Filter = ChannelTreeFilter.GraphToolPreferences;
                else if (ctrlMin is DynValueEdit dynMin)
                    dynMin.TreeFilter = ChannelTreeFilter.GraphToolPreferences;

                if (ctrlMax is DynamicValueEditor editorMax)
                    editorMax.Tree.Filter = ChannelTreeFilter.GraphToolPreferences;
                else if (ctrlMax is DynValueEdit dynMax)
                    dynMax.TreeFilter = ChannelTreeFilter.GraphToolPreferences;
            }
            else
            {
                this.yAxis = datasource as YAxis;
                this.prefAxis = yAxis.Config;

                // Channel tree providers are refreshed only for the generic editor kind, and only
                // when the axis has a manager.
                if (ctrlMin is DynamicValueEditor editorMin)
                {
                    yAxis.Manager?.UpdateChannelTreeProviders(editorMin.Tree);
                    yAxis.Manager?.UpdateChannelTreeProviders((ctrlMax as DynamicValueEditor)?.Tree);
                }
            }

            // General data
            SetDisplayMode(cbDisplayMode, prefAxis.DisplayMode);
            cbScaleType.SelectedIndex = prefAxis.Logarithmic ? 1 : 0;
            rbAutoscale.Checked = (prefAxis.ScaleMode == ScaleModeEnum.Auto);
            rbManualscale.Checked = (prefAxis.ScaleMode == ScaleModeEnum.Manual);
            rbDynAutoscale.Checked = (prefAxis.ScaleMode == ScaleModeEnum.DynamicAuto);
            rbDynAutoIncrOnly.Checked = (prefAxis.ScaleMode == ScaleModeEnum.DynamicAutoIncrOnly);
            rbVisual.Checked = (prefAxis.ScaleMode == ScaleModeEnum.VisualRange);

            ckUseManual.Checked = prefAxis.UseManualTicks;
            tbManualRef.Text = prefAxis.ManualTickReference.ToString();
            tbManualMajor.Text = prefAxis.ManualTickMajorStep.ToString();
            // Clamps the stored count to the spinner's range so assigning Value cannot throw, e.g.
            // 25 becomes 20 (the designer maximum) and -3 becomes 0.
            spManualMinor.Value = Math.Min(spManualMinor.Maximum, Math.Max(spManualMinor.Minimum, prefAxis.ManualTickNrMinor));
            ckShowMinorTickGridLines.Checked = prefAxis.ShowMinorTickGridLines;

            ckShowUnit.Checked = prefAxis.ShowUnit;
            ckFlip.Checked = prefAxis.FlipScale;

            radioColorCustom.Checked = prefAxis.UseCustomColor;
            radioColorAutomatic.Checked = !prefAxis.UseCustomColor;
            btColor.SelectedColor = prefAxis.CustomColor;

            PrefDynamicValue minV, maxV;
            if (bPreferences)
            {
                minV = prefAxis.ManualScaleMin;
                maxV = prefAxis.ManualScaleMax;
            }
            else
            {
                // For a nonzero axis scale mode, the axis's current manual range pair (X as min, Y
                // as max) becomes the default value shown in cloned copies of the dynamic min/max
                // configs. The clones keep the editors from changing the axis's own configs until
                // Save.
                if (yAxis.ScaleMode != 0)
                {
                    ScaleDouble sd = yAxis.ManualScale as ScaleDouble;
                    minV = yAxis.DynamicMinConfig.Clone();
                    minV.DefaultValue = sd.X;
                    maxV = yAxis.DynamicMaxConfig.Clone();
                    maxV.DefaultValue = sd.Y;
                }
                else
                {
                    minV = yAxis.DynamicMinConfig.Clone();
                    maxV = yAxis.DynamicMaxConfig.Clone();
                }
            }

            // Both editors are of the same kind, so the type of ctrlMin decides how both are
            // filled.
            if (ctrlMin is DynValueEdit)
            {
                (ctrlMin as DynValueEdit).DynValue = minV.ToDynValueSettings();
                (ctrlMax as DynValueEdit).DynValue = maxV.ToDynValueSettings();
            }
            else
            {
                (ctrlMin as DynamicValueEditor).DynamicValue = minV;
                (ctrlMax as DynamicValueEditor).DynamicValue = maxV;
            }

            bIgnoreChanges = false;
        }

        public void SaveDatasource(bool bApplyToPreferences)
        {
            prefAxis.DisplayMode = GetDisplayMode(cbDisplayMode);

            // The editor's values are stored directly, so the min/max limits are saved whichever
            // scale mode is selected.
            if (ctrlMin is DynValueEdit)
            {
                prefAxis.ManualScaleMin = new PrefDynamicValue((ctrlMin as DynValueEdit).DynValue);
                prefAxis.ManualScaleMax = new PrefDynamicValue((ctrlMax as DynValueEdit).DynValue);
            }
            else
            {
                prefAxis.ManualScaleMin = (ctrlMin as DynamicValueEditor).DynamicValue;
                prefAxis.ManualScaleMax = (ctrlMax as DynamicValueEditor).DynamicValue;
            }

            // Any case with none of the first four radios checked falls through to
            // DynamicAutoIncrOnly.
            if (rbAutoscale.Checked)
                prefAxis.ScaleMode = ScaleModeEnum.Auto;
            else if (rbManualscale.Checked)
                prefAxis.ScaleMode = ScaleModeEnum.Manual;
            else if (rbDynAutoscale.Checked)
                prefAxis.ScaleMode = ScaleModeEnum.DynamicAuto;
            else if (rbVisual.Checked)
                prefAxis.ScaleMode = ScaleModeEnum.VisualRange;
            else
                prefAxis.ScaleMode = ScaleModeEnum.DynamicAutoIncrOnly;


            prefAxis.UseManualTicks = ckUseManual.Checked;
            // Text that fails to parse in the current culture leaves the previous value in place.
            // A major step that parses but is not positive becomes 1, e.g. "-5" is stored as 1.
            if (Double.TryParse(tbManualRef.Text, out Double val))
                prefAxis.ManualTickReference = val;
            if (Double.TryParse(tbManualMajor.Text, out val))
            {
                if (val <= 0) val = 1;
                prefAxis.ManualTickMajorStep = val;
            }
            prefAxis.ManualTickNrMinor = Convert.ToInt32(spManualMinor.Value);
            prefAxis.ShowMinorTickGridLines = ckShowMinorTickGridLines.Checked;

            prefAxis.ShowUnit = ckShowUnit.Checked;
            prefAxis.FlipScale = ckFlip.Checked;

            // Skipped in preferences mode, where LoadDatasource has already forced Logarithmic to
            // false.
            if (cbScaleType.Enabled)
                prefAxis.Logarithmic = (cbScaleType.SelectedIndex == 1);

            prefAxis.UseCustomColor = radioColorCustom.Checked;
            prefAxis.CustomColor = btColor.SelectedColor;

            // Copies the edited config into the preference slot for the axis's provider kind: HD,
            // PLR, or standard. Preferences mode skips this because it is already editing
            // preferences.
            if (bApplyToPreferences && !bPreferences && yAxis.Manager != null)
            {
                if (yAxis.Manager.ProviderId == GraphManager.HdProviderId)
                    Preferences.HdYAxis = prefAxis.Clone();
                else if (yAxis.Manager.PlrMode)
                    Preferences.PlrYAxis = prefAxis.Clone();
                else
                    Preferences.YAxis = prefAxis.Clone();
            }

            // Null in preferences mode, so the scale is only reapplied to a live axis.
            yAxis?.ApplyScaleMode();
        }
        #endregion

        #region IViewPreferencesNode

        public string NodeName => DisplayName;
        public Image NodeImage => Image;
        public Control PreferencesControl => this;

        internal static string DisplayName => Properties.Resources.Recorder_YAxis;

        internal static Image Image => Preferences.ImageList.Images[1];

        internal static string HelpTopic => "iPDA_TrendView_Y-Axis";

        /// <summary>
        /// The topic is fixed, so assignments through the interface are ignored.
        /// </summary>
        string IViewPreferencesNodeWithHelp.HelpTopic { get => HelpTopic; set { } }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Any user edit of the min or max limit switches the axis to manual scaling, which in turn
        /// runs rbManualscale_CheckedChanged.
        /// </summary>
        void OnMinMaxValueChanged(object sender, EventArgs e)
        {
            if (bIgnoreChanges) return;
            rbManualscale.Checked = true;
        }

        /// <summary>
        /// Manual tick settings are offered only for a manual, linear scale (scale type index 0).
        /// </summary>
        private void rbManualscale_CheckedChanged(object sender, EventArgs e)
        {
            pnlManualGrid.Enabled = (rbManualscale.Checked && cbScaleType.SelectedIndex == 0);
        }

        private void cbScaleType_SelectedIndexChanged(object sender, EventArgs e)
        {
            pnlManualGrid.Enabled = (rbManualscale.Checked && cbScaleType.SelectedIndex == 0);
            // A logarithmic scale also turns manual ticks off, and ckUseManual_CheckedChanged then
            // disables their fields.
            if (cbScaleType.SelectedIndex != 0)
                ckUseManual.Checked = false;
        }

        private void ckUseManual_CheckedChanged(object sender, EventArgs e)
        {
            bool val = ckUseManual.Checked;
            label3.Enabled = val;
            tbManualRef.Enabled = val;
            label4.Enabled = val;
            tbManualMajor.Enabled = val;
            label5.Enabled = val;
            spManualMinor.Enabled = val;
            ckShowMinorTickGridLines.Enabled = val;
        }
        #endregion

        /// <summary>
        /// Clicking the color button selects the custom color option, so a picked color is actually
        /// used on save.
        /// </summary>
        private void BtColor_MouseDown(object sender, MouseEventArgs e)
        {
            radioColorCustom.Checked = true;
        }
    }
}
