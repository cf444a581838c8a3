/*
 * Edits the settings of one value axis: notation, position, scaling mode, manual min and max,
 * scale type, amplitude scaling, color scheme and automatic color bands. It also hosts one tab
 * with a curve editor for each curve in that axis's curve order. The constructor swaps three
 * designer placeholders for DynValueEditor and numeric inputs, then fills the combos and tabs.
 * Selected copies the shared ManagerSettings into the controls and forwards to the curve editors,
 * while UnSelected and SaveProperties write the controls back. ApplyToPreferences writes to cloned
 * settings and the registry instead. The flags selected, propertiesLoading, bDoNotLoadCurves and
 * bDoNotSaveCurves keep loads, saves and event handlers from overwriting each other.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.Utilities.Forms;
using qualelia.View.FFT.Forms;
using qualelia.View.Utility;
using qualelia.View.FFT.Properties;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared;
using View3dMode = qualelia.View.FFT.FFTView.ViewMode;

namespace qualelia.View.FFT.Dialogs
{
	/// <summary>
	/// Changes the ManagerSettings object passed in directly; nothing is copied except in
	/// ApplyToPreferences.
	/// </summary>
	internal class ControlAxisValue : UserControl, IViewPropertyControl2, IViewPropertyControl, IApplyToPreferencesControl
	{
		#region Private Fields

        /// <summary>
        /// Supplies the Host for the editors, the ViewMode that picks the tab title and curve
        /// control type, and the Preferences flag that changes channel filters and registry saving.
        /// </summary>
        private ControlDialogInfo info;
        private IView view;
        /// <summary>
        /// Shared with the other property pages; LoadProperties reads it and SaveProperties writes
        /// into it.
        /// </summary>
        private ManagerSettings settings;
        /// <summary>
        /// True only inside LoadProperties, so that value-change handlers do not force manual
        /// scaling and the scale-type handler skips its label refresh.
        /// </summary>
        private bool propertiesLoading;
        /// <summary>
        /// Also selects the row of acSettings.order; when index is at or past its length the axis
        /// has no curves and no tabs.
        /// </summary>
        private int index; //index of the axis value in the settingsArray
        /// <summary>
        /// Filled in step with tabControl.TabPages, so a tab position equals a list position;
        /// ApplyToPreferences depends on this.
        /// </summary>
        private List<UserControl> controlCurves;
        /// <summary>
        /// Takes the place of the designer's udManualMax; after the constructor runs, that field
        /// points to a disposed control.
        /// </summary>
        private DynValueEditor manualMaxEditor;
        private DynValueEditor manualMinEditor;
        /// <summary>
        /// Takes the place of textBox1 and is shown only for Percentage amplitude scaling.
        /// </summary>
        private DynValueEditor percentualScalingEditor;
        /// <summary>
        /// Shares textBox1's slot with percentualScalingEditor and is shown only for
        /// PercentageRelToBandPeak. It accepts whole numbers from 0 to 1024.
        /// </summary>
        private FormattedNumericUpDown nudPercentualScalingBandPeak;
        /// <summary>
        /// Gate for loading and saving: LoadProperties does nothing unless it is set, and
        /// SavePropertiesInternal needs it or preferences mode.
        /// </summary>
        bool selected;
        /// <summary>
        /// Set by Selected so LoadProperties does not reload the curve editors that Selected has
        /// just handled.
        /// </summary>
        bool bDoNotLoadCurves;
        /// <summary>
        /// Set by UnSelected so SavePropertiesInternal does not save the curve editors a second
        /// time.
        /// </summary>
        bool bDoNotSaveCurves;
        #endregion       

        #region Designer Fields

        private System.ComponentModel.IContainer components;
        private RadioButton radioDynAutoInc;
        private RadioButton radioDynAuto;
        private Label lbMax;
        private Label lbMin;
        private RadioButton radioMan;
        private ComboBox comboNotation;
        private Label label1;
        private GroupBox gbType;
        private ComboBox comboPosition;
        private Label label4;
        private GroupBox gbScalemode;
        private FormattedNumericUpDown udManualMax;
        private FormattedNumericUpDown udManualMin;
        private Label unitLabelMax;
        private Label unitLabelMin;
        private GroupBox gbScaling;
        private Label maxDecibel;
        private Label minDecibel;
        private Crownwood.DotNetMagic.Controls.TabControl tabControl;
        private Label lbAmplitudeScaling;
        private ComboBox comboAmplitudeScaling;
        private Label lbColorScheme;
        private Button btnEditColorSchemes;
        private ComboBox cbColorScheme;
        private RadioButton radioScaleTypeLogarithmic;
        private RadioButton radioScaleTypeDecibel;
        private RadioButton radioScaleTypeLinear;
        private CheckBox cbAutomaticColorBands;
        private Label lbNrColorBands;
        private FormattedNumericUpDown nudNumberAutomaticColorBands;
        private Label lbReferenceSignalForPercentage;
        private TextBox textBox1;
        private Label label2;

        #endregion

        #region Constructors

        /// <summary>
        /// curveIndexToSelect is a tab position, not a curve index; -1 or any out-of-range value
        /// leaves the default tab selected.
        /// </summary>
        public ControlAxisValue(IView v, ControlDialogInfo info, ManagerSettings settings, int index = 0, int curveIndexToSelect = -1)
        {
            InitializeComponent();

            this.info = info;
            view = v;


            #region Replacement of usercontrol ChannelTreeCombobox (Converting it in C# failed, so this is a little workaround)

            //Crate usercontrol ChannelTreeCombobox in C#
            manualMaxEditor = new DynValueEditor(info.Host, false);
            // Preferences mode replaces this filter with FormulaOrAnalog further below.
            manualMaxEditor.Tree.Filter = ChannelTreeFilter.AnalogDigital;

            //position it at same position as hidden usercontrol udManualMax
            manualMaxEditor.Bounds = udManualMax.Bounds;
            manualMaxEditor.Anchor = udManualMax.Anchor;
            manualMaxEditor.TabIndex = udManualMax.TabIndex;
            // The placeholder's handlers are wired to the new editor so that editing still
            // switches to manual mode and refreshes the decibel labels.
            manualMaxEditor.Validating += udManualMax_Validating;
            manualMaxEditor.ValueChanged += udManualMax_ValueChanged;

            //remove and dispose visible usercontrol udManualMax
            gbScalemode.Controls.Remove(udManualMax);
            // The placeholder is removed before it is disposed, so gbScalemode no longer holds a
            // disposed child.
            gbScalemode.Controls.Add(manualMaxEditor);
            udManualMax.Dispose();

            //Same for this second ChannelTreeCombobox

            manualMinEditor = new DynValueEditor(info.Host, false);
            manualMinEditor.Tree.Filter = ChannelTreeFilter.AnalogDigital;
            manualMinEditor.Bounds = udManualMin.Bounds;
            manualMinEditor.Anchor = udManualMin.Anchor;
            manualMinEditor.TabIndex = udManualMin.TabIndex;
            manualMinEditor.Validating += udManualMin_Validating;
            manualMinEditor.ValueChanged += udManualMin_ValueChanged;
            gbScalemode.Controls.Remove(udManualMin);
            gbScalemode.Controls.Add(manualMinEditor);
            udManualMin.Dispose();

            #endregion

            #region Replacement of usercontrol ScaleDoubleOrDynValueBox (same problem as above, so same workaround)

            percentualScalingEditor = new DynValueEditor(info.Host, false);
            percentualScalingEditor.Tree.Filter = ChannelTreeFilter.AnalogDigital;
            // Both this editor and the band-peak box sit on the same rectangle;
            // UpdateAmplitudeScalingVisibility decides which one is visible.
            percentualScalingEditor.Bounds = textBox1.Bounds;
            percentualScalingEditor.Anchor = textBox1.Anchor;
            percentualScalingEditor.TabIndex = textBox1.TabIndex;

            nudPercentualScalingBandPeak = new FormattedNumericUpDown();
            nudPercentualScalingBandPeak.Minimum = 0;
            nudPercentualScalingBandPeak.Maximum = 1024;
            nudPercentualScalingBandPeak.DecimalPlaces = 0;
            nudPercentualScalingBandPeak.Bounds = textBox1.Bounds;
            nudPercentualScalingBandPeak.Anchor = textBox1.Anchor;
            nudPercentualScalingBandPeak.TabIndex = textBox1.TabIndex;

            gbScaling.Controls.Remove(textBox1);
            gbScaling.Controls.Add(percentualScalingEditor);
            gbScaling.Controls.Add(nudPercentualScalingBandPeak);
            textBox1.Dispose();

            #endregion

            // settings and index must be assigned before UpdateComboPosition,
            // InitializeComboColorScheme and InitTabControl, because all three read them.
            this.settings = settings;
            this.index = index;
            // DropDownList stops typed text, so SelectedItem is always one of the listed entries
            // or null.
            comboAmplitudeScaling.DropDownStyle = ComboBoxStyle.DropDownList;
            cbColorScheme.DropDownStyle = ComboBoxStyle.DropDownList;
            controlCurves = new List<UserControl>();
            // In preferences mode all three editors offer formulas or analog channels instead of
            // analog and digital ones.
            if (info.Preferences)
            {
                manualMinEditor.Tree.Filter = ChannelTreeFilter.FormulaOrAnalog;
                manualMaxEditor.Tree.Filter = ChannelTreeFilter.FormulaOrAnalog;
                percentualScalingEditor.Tree.Filter = ChannelTreeFilter.FormulaOrAnalog;
            }
            UpdateComboPosition();
            InitializeComboColorScheme();
            InitTabControl(curveIndexToSelect);

            // Runs last so the editors added above are already in the control tree.
            AutoSelectionHelper.Register(Controls);
        }

        #endregion

        #region Init Methods

        /// <summary>
        /// Rebuilds the combo with five entries in a fixed order and selects the one equal to the
        /// argument. Clearing the items leaves nothing selected, so a value matching no entry
        /// leaves SelectedItem null, and the save then keeps the old value.
        /// </summary>
        private void InitComboAmplitudeScaling(InspectraAmplitudeScaling inspectraAmplitudeScalingToSelect)
        {
            comboAmplitudeScaling.Items.Clear();
            // Each item pairs the enum value with its display string, so the combo shows text
            // while saving reads Value.
            EnumWithName<InspectraAmplitudeScaling> scaling = new EnumWithName<InspectraAmplitudeScaling>(InspectraAmplitudeScaling.Linear, EnumUtilityShared.GetStringByEnum(InspectraAmplitudeScaling.Linear));
            comboAmplitudeScaling.Items.Add(scaling);
            if (inspectraAmplitudeScalingToSelect == InspectraAmplitudeScaling.Linear)
            {
                comboAmplitudeScaling.SelectedItem = scaling;
            }

            scaling = new EnumWithName<InspectraAmplitudeScaling>(InspectraAmplitudeScaling.Logarithmic, EnumUtilityShared.GetStringByEnum(InspectraAmplitudeScaling.Logarithmic));
            comboAmplitudeScaling.Items.Add(scaling);
            if (inspectraAmplitudeScalingToSelect == InspectraAmplitudeScaling.Logarithmic)
            {
                comboAmplitudeScaling.SelectedItem = scaling;
            }
            scaling = new EnumWithName<InspectraAmplitudeScaling>(InspectraAmplitudeScaling.Decibel, EnumUtilityShared.GetStringByEnum(InspectraAmplitudeScaling.Decibel));
            comboAmplitudeScaling.Items.Add(scaling);
            if (inspectraAmplitudeScalingToSelect == InspectraAmplitudeScaling.Decibel)
            {
                comboAmplitudeScaling.SelectedItem = scaling;
            }
            scaling = new EnumWithName<InspectraAmplitudeScaling>(InspectraAmplitudeScaling.Percentage, EnumUtilityShared.GetStringByEnum(InspectraAmplitudeScaling.Percentage));
            comboAmplitudeScaling.Items.Add(scaling);
            if (inspectraAmplitudeScalingToSelect == InspectraAmplitudeScaling.Percentage)
            {
                comboAmplitudeScaling.SelectedItem = scaling;
            }
            scaling = new EnumWithName<InspectraAmplitudeScaling>(InspectraAmplitudeScaling.PercentageRelToBandPeak, EnumUtilityShared.GetStringByEnum(InspectraAmplitudeScaling.PercentageRelToBandPeak));
            comboAmplitudeScaling.Items.Add(scaling);
            if (inspectraAmplitudeScalingToSelect == InspectraAmplitudeScaling.PercentageRelToBandPeak)
            {
                comboAmplitudeScaling.SelectedItem = scaling;
            }

        }

        /// <summary>
        /// Adds a tab only for curves whose settings entry is not null, so there can be fewer tabs
        /// than entries in the order. The title is the mode name plus the curve index counted from
        /// one; for example, curve index 2 gives the name followed by " 3".
        /// </summary>
        private void InitTabControl(int curveIndexToSelect)
        {
            controlCurves.Clear();
            if (index >= settings.acSettings.order.Length)
            {
                // cycle value setting does not have any values
                return;
            }

            List<int> curveOrder = settings.acSettings.order[index];
            string tabName = info.ViewMode == View3dMode.SpectrumMode ? Resources.Spectrum : Resources.DataCycle;
            for (int i = 0; i < curveOrder.Count; i++)
            {
                int curveIndex = curveOrder[i];
                if (settings.acSettings.curveSettingsList[curveIndex] != null)
                {
                    Crownwood.DotNetMagic.Controls.TabPage tab = new Crownwood.DotNetMagic.Controls.TabPage();
                    string tabTitle = tabName + " " + (curveIndex + 1);
                    tab.Title = tabTitle;
                    UserControl control;
                    if (info.ViewMode == View3dMode.SpectrumMode)
                    {
                        // Spectrum mode uses ControlCurve and every other mode uses
                        // ControlCurveCycle; both are later cast to the property-control
                        // interfaces.
                        control = new ControlCurve(info, settings, curveIndex);
                    }
                    else
                    {
                        control = new ControlCurveCycle(info, settings, curveIndex);
                    }
                    
                    control.Dock = DockStyle.Fill;
                    controlCurves.Add(control);
                    tab.Controls.Add(control);
                    tabControl.TabPages.Add(tab);
                }
            }

            // Applied after all tabs exist, because the index counts the tabs actually added.
            if (curveIndexToSelect >= 0 && curveIndexToSelect < tabControl.TabPages.Count)
            {
                tabControl.SelectedIndex = curveIndexToSelect;
            }
        }

        /// <summary>
        /// Rebuilds the two entries while keeping the selected position. Index 0 and 1 stay the
        /// same numbers that are saved as Position, so only their captions change. A horizontal
        /// base alignment gives Left/Right. Contour mode with bApplyBaseAlignmentToValueAxis flips
        /// this, for example horizontal becomes Top/Bottom.
        /// </summary>
        private void UpdateComboPosition()
        {
            int selIndex = comboPosition.SelectedIndex;
            comboPosition.Items.Clear();

            // Get Position Dependent Strings
            bool isVert = settings.layoutSettings.baseAlign == Orientation.Horizontal;
            if (settings.layoutSettings.LayoutMode == LayoutMode.Contour && settings.layoutSettings.bApplyBaseAlignmentToValueAxis)
            {
                isVert = !isVert;
            }
            if (isVert)
            {
                comboPosition.Items.Add(Resources.Left);
                comboPosition.Items.Add(Resources.Right);
            }
            else
            {
                comboPosition.Items.Add(Resources.Top);
                comboPosition.Items.Add(Resources.Bottom);
            }
            // Restores the earlier index; on the first call it is -1, which leaves nothing
            // selected.
            comboPosition.SelectedIndex = selIndex;
        }

        /// <summary>
        /// True when at least one curve of this axis has CycleCurveSettings with LiveUpdates set.
        /// Other settings types, null entries and a missing order row all give false.
        /// </summary>
        private bool LiveUpdates
        {
            get
            {
                if (index >= settings.acSettings.order.Length)
                {
                    return false;
                }
                List<int> curveOrder = settings.acSettings.order[index];
                foreach (int curveIndex in curveOrder)
                {
                    CycleCurveSettings curveSettingsCycle = settings.acSettings.curveSettingsList[curveIndex] as CycleCurveSettings;
                    if (curveSettingsCycle != null && curveSettingsCycle.LiveUpdates)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        // In case live update have been enabled, update the controls that are not available in live update
        private void UpdateAmplitudeScalingVisibility()
        {
            // In live mode the amplitude combo is disabled and both reference inputs are hidden,
            // whatever is selected.
            if (LiveUpdates)
            {
                lbAmplitudeScaling.Enabled = false;
                comboAmplitudeScaling.Enabled = false;

                percentualScalingEditor.Visible = false;
                lbReferenceSignalForPercentage.Visible = false;
                nudPercentualScalingBandPeak.Visible = false;
                label2.Visible = false;
            }
            else
            {
                // Update Visibility of reference signal
                EnumWithName<InspectraAmplitudeScaling> selectedAmplitudeScaling = comboAmplitudeScaling.SelectedItem as EnumWithName<InspectraAmplitudeScaling>;
                // With no selection, the visibility of the reference inputs stays as it was.
                if (selectedAmplitudeScaling != null)
                {
                    bool bAmplitudeScalingIsPercentage = selectedAmplitudeScaling.Value == InspectraAmplitudeScaling.Percentage;
                    percentualScalingEditor.Visible = bAmplitudeScalingIsPercentage;
                    lbReferenceSignalForPercentage.Visible = bAmplitudeScalingIsPercentage;

                    bool bAmplitudeScalingIsPercentageRelToBand = selectedAmplitudeScaling.Value == InspectraAmplitudeScaling.PercentageRelToBandPeak;
                    nudPercentualScalingBandPeak.Visible = bAmplitudeScalingIsPercentageRelToBand;
                    label2.Visible = bAmplitudeScalingIsPercentageRelToBand;
                }
            }
        }

        /// <summary>
        /// Called again on every load, because the scheme list can change through
        /// btnEditColorSchemes or another page.
        /// </summary>
        private void InitializeComboColorScheme()
        {
            ColorSettings colorSettings = settings.colorSettings;
            cbColorScheme.Items.Clear();
            for (int i = 0; i < colorSettings.ColorSchemes.Count; i++)
            {
                cbColorScheme.Items.Add(colorSettings.ColorSchemes[i]);
            }
            SetSelectedColorScheme(colorSettings.CurrentColorScheme);
        }

        /// <summary>
        /// Selects the given scheme, or else the first entry, or else clears the selection when the
        /// list is empty. This fallback also covers a scheme deleted in the edit dialog.
        /// </summary>
        private void SetSelectedColorScheme(ColorScheme cs)
        {
            if (cbColorScheme.Items.Contains(cs))
            {
                cbColorScheme.SelectedItem = cs;
            }
            else  if (cbColorScheme.Items.Count > 0)
            {
                cbColorScheme.SelectedItem = cbColorScheme.Items[0];
            }
            else
            {
                cbColorScheme.SelectedIndex = -1;
            }
        }
        #endregion

        #region IViewPropertyControl2 Members

        /// <summary>
        /// Curve editors are told first, then this page loads. bDoNotLoadCurves keeps
        /// LoadProperties from loading them again.
        /// </summary>
        public void Selected()
        {
            selected = true;
            foreach (var control in controlCurves)
            {
                ((IViewPropertyControl2)control).Selected();
            }
            bDoNotLoadCurves = true; //avoid recursive calls and to much work
            LoadProperties();
            bDoNotLoadCurves = false;
        }

        /// <summary>
        /// Curve editors are unselected first; that call is where they can save their own data.
        /// This page then saves with saveToRegistry false. selected is cleared only afterwards,
        /// because SavePropertiesInternal returns early when it is not set outside preferences
        /// mode.
        /// </summary>
        public void UnSelected()
        {
            foreach (var control in controlCurves)
            {
                ((IViewPropertyControl2)control).UnSelected();
            }

            bDoNotSaveCurves = true; //avoid recursive calls and to much work
            SavePropertiesInternal(settings.acSettings, settings.colorSettings, false);
            bDoNotSaveCurves = false;
            selected = false;
        }

        #endregion


        #region IViewPropertyControl Members

        public void LoadProperties()
        {
            #region lets gas
            // Loads only while this page is the selected one; Selected sets the flag and then
            // calls this method.
            if (!selected) return;
            propertiesLoading = true;

            // index must be a valid position in axisSettingsList, or this line throws.
            var axisSettings = settings.acSettings.axisSettingsList[index];

            // The enum value is used directly as the item index, so the combo items must stay in
            // the same order as the Notation values.
            comboNotation.SelectedIndex = (int)axisSettings.notation;
            comboPosition.SelectedIndex = (int)axisSettings.prefPosition;
            radioMan.Checked = axisSettings.scalingMode == ScalingMode.Manual;
            radioDynAuto.Checked = axisSettings.scalingMode == ScalingMode.DynAuto;
            radioDynAutoInc.Checked = axisSettings.scalingMode == ScalingMode.DynAutoInc;
            // propertiesLoading is true here, so any ValueChanged these assignments raise does not
            // switch the mode to manual.
            manualMinEditor.DynamicValue = axisSettings.minManual;
            manualMaxEditor.DynamicValue = axisSettings.maxManual;

            radioScaleTypeDecibel.Checked = (axisSettings.scaleType == ScaleType.DecibelAmpl);
            radioScaleTypeLinear.Checked = (axisSettings.scaleType == ScaleType.Linear);
            radioScaleTypeLogarithmic.Checked = (axisSettings.scaleType == ScaleType.Logarithmic);


            // Called directly because radioScaleType_CheckedChanged skips its refresh while
            // loading.
            UpdateDecibelLabels();

            ////////////Dyn axis/////////////
            InspectraAmplitudeScaling saveableAmplitudeScaling = AxisValue.GetAmplitudeScalingToUse(axisSettings.amplitudeScaling, LiveUpdates);
            InitComboAmplitudeScaling(saveableAmplitudeScaling);
            percentualScalingEditor.DynamicValue = axisSettings.referenceForPercentage;
            nudPercentualScalingBandPeak.SetValue(axisSettings.bandNumberForBandPeak);
            /////////////////////////////////

            UpdateAmplitudeScalingVisibility();


            InitializeComboColorScheme(); // the color schemes can have been edited from a different control

            // Skipped when called from Selected, which has already handled the curve editors.
            if (!bDoNotLoadCurves)
            {
                foreach (var control in controlCurves)
                {
                    ((IViewPropertyControl)control).LoadProperties();
                }
            }


            //Colorbands
            nudNumberAutomaticColorBands.SetValue(settings.colorSettings.NrAutomaticColorBands);
            cbAutomaticColorBands.Checked = settings.colorSettings.EnableAutomaticColorBands;

            //Disable control in contour mode
            nudNumberAutomaticColorBands.Enabled = !(settings.layoutSettings.LayoutMode == LayoutMode.Contour);
            cbAutomaticColorBands.Enabled = !(settings.layoutSettings.LayoutMode == LayoutMode.Contour);
            #endregion

            propertiesLoading = false;

        }

        public void SaveProperties()
        {
            SavePropertiesInternal(settings.acSettings, settings.colorSettings, info.Preferences);
        }

        /// <summary>
        /// Writes into the acSettings and ColorSettings passed in rather than always into settings,
        /// so ApplyToPreferences can pass clones. It returns early only when the page is neither
        /// selected nor in preferences mode.
        /// </summary>
        private void SavePropertiesInternal(AcSettings acSettings, ColorSettings cs, bool saveToRegistry)
        {
            if (!selected && !info.Preferences) return;

            #region OK buitton clicked
            var axisSettings = acSettings.axisSettingsList[index];

            // The reverse of the casts in LoadProperties: combo index becomes the enum value.
            axisSettings.notation = (Notation)comboNotation.SelectedIndex;
            axisSettings.prefPosition = (Position)comboPosition.SelectedIndex;
            // When neither Manual nor DynAuto is checked, DynAutoInc is stored.
            if (radioMan.Checked)
            {
                axisSettings.scalingMode = ScalingMode.Manual;
            }
            else if (radioDynAuto.Checked)
            {
                axisSettings.scalingMode = ScalingMode.DynAuto;
            }
            else
            {
                axisSettings.scalingMode = ScalingMode.DynAutoInc;
            }

            axisSettings.minManual = manualMinEditor.DynamicValue;
            axisSettings.maxManual = manualMaxEditor.DynamicValue;
            if (radioScaleTypeLinear.Checked)
            {
                axisSettings.scaleType = ScaleType.Linear;
            }
            else if (radioScaleTypeDecibel.Checked)
            {
                axisSettings.scaleType = ScaleType.DecibelAmpl;
            }
            else
            {
                axisSettings.scaleType = ScaleType.Logarithmic;
            }

            //////////////////////Dyn axis////////////////////////

            if (!LiveUpdates)
            {
                var amplScaling = comboAmplitudeScaling.SelectedItem as EnumWithName<InspectraAmplitudeScaling>;
                if (amplScaling != null)
                {
                    axisSettings.amplitudeScaling = amplScaling.Value;
                }
            }

            // The reference signal and band number are saved whatever scaling is chosen, so
            // switching back to a percentage mode brings them back.
            axisSettings.referenceForPercentage = percentualScalingEditor.DynamicValue;
            axisSettings.bandNumberForBandPeak = (int)nudPercentualScalingBandPeak.Value;


            ///////////////////////////////////
            cs.ColorSchemes.Clear();
            foreach (ColorScheme cs2 in cbColorScheme.Items)
            {
                cs.ColorSchemes.Add(cs2);
            }
            // The current scheme changes only when something is selected; an empty combo leaves it
            // as it was.
            if (cbColorScheme.SelectedItem != null)
                cs.UpdateCurrentColorScheme(cbColorScheme.SelectedItem as ColorScheme);

            //Colorbands
            cs.EnableAutomaticColorBands = cbAutomaticColorBands.Checked;
            cs.NrAutomaticColorBands = (int)nudNumberAutomaticColorBands.Value;
            
            //Store settings to registry
            if (saveToRegistry)
            {
                axisSettings.SaveToRegistry();
                cs.SaveToRegistry();
            }
            #endregion

            // UnSelected sets this flag to skip the curve editors, because it has already told
            // them.
            if (!bDoNotSaveCurves)
            {
                foreach (var control in controlCurves)
                {
                    ((IViewPropertyControl)control).SaveProperties();
                }
            }
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }


        #endregion

        #region UpdateCombo
        /// <summary>
        /// The position captions are rebuilt whenever visibility changes, so they follow the
        /// current layout settings.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            UpdateComboPosition();
            base.OnVisibleChanged(e);
        }


	    #endregion

        #region EventHandler
        
        #region ValueChanged
        /// <summary>
        /// Editing a manual limit checks the Manual radio button, except while loading. The decibel
        /// labels are refreshed in both cases.
        /// </summary>
        private void udManualMax_ValueChanged(object sender, CustomCombo.EventArgsValueChanged e)
        {
            if (!propertiesLoading)
            {
                ChooseRadioMan();
            }
            UpdateDecibelLabels();
        }

        private void udManualMin_ValueChanged(object sender, CustomCombo.EventArgsValueChanged e)
        {
            if (!propertiesLoading)
            {
                ChooseRadioMan();
            }
            UpdateDecibelLabels();
        }
        /// <summary>
        /// Refreshes the decibel labels when the minimum editor is validated, so the label shows
        /// the value just entered.
        /// </summary>
        private void udManualMin_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            UpdateDecibelLabels();

        }
        private void udManualMax_Validating(object sender, EventArgs e)
        {
            UpdateDecibelLabels();
        }
        #endregion

        /// <summary>
        /// Fires for each of the three scale-type radio buttons.
        /// </summary>
        private void radioScaleType_CheckedChanged(object sender, EventArgs e)
        {
            if (propertiesLoading)
                return;
            UpdateDecibelLabels();
        }
		
		#endregion

        #region Label Methods

        /// <summary>
        /// Shows the manual limits in decibels only when the Decibel scale type is checked;
        /// otherwise both labels are cleared. The factor comes from the first curve of the axis: 10
        /// for an FFT power spectrum, else 20. For example, a static max of 100 gives 20·log10(100)
        /// = 40, or 20 for a power spectrum. A limit that is not static or is 0 or less shows "-∞".
        /// </summary>
        private void UpdateDecibelLabels()
        {
            // With no order row the list is empty, no FFT settings are found and the factor stays
            // 20.
            List<int> curveOrder = index < settings.acSettings.order.Length ? settings.acSettings.order[index] : new List<int>();

            //add modifier for power spectrum db unit
            bool isPowerSpectrum = false;
            FFTCurveSettings curveSettingsFFT = curveOrder.Count > 0 ? settings.acSettings.curveSettingsList[curveOrder[0]] as FFTCurveSettings : null;
            if (curveSettingsFFT != null)
            {
                isPowerSpectrum = (curveSettingsFFT.CalcSettings.Component == qualelia.FFT.Managed.FFTComponent.PowerSpectrum);
            }
            double modifierDbUnit = isPowerSpectrum ? 10 : 20;
 
            if (radioScaleTypeDecibel.Checked)
            {
                if (manualMaxEditor.DynamicValue.IsStatic() && manualMaxEditor.DynamicValue.DefaultValue > 0.0)
                {
                    maxDecibel.Text = FormatDouble((modifierDbUnit * Math.Log10(manualMaxEditor.DynamicValue.DefaultValue)));
                }
                else
                {
                    maxDecibel.Text = "-∞";
                }

                if (manualMinEditor.DynamicValue.IsStatic() && manualMinEditor.DynamicValue.DefaultValue > 0.0)
                {
                    minDecibel.Text = FormatDouble((modifierDbUnit * Math.Log10(manualMinEditor.DynamicValue.DefaultValue)));
                }
                else
                {
                    minDecibel.Text = "-∞";
                }
                minDecibel.Text = minDecibel.Text + " " + Resources.Decibel;
                maxDecibel.Text = maxDecibel.Text + " " + Resources.Decibel;

            }
            else
            {
                maxDecibel.Text = "";
                minDecibel.Text = "";
            }
        }



        /// <summary>
        /// Zero gives "0". Magnitudes below 0.01 or at least 1000 use scientific format with 2 as
        /// the argument. Otherwise the digit count is ceil(log10|d|), never below 0, and 4 minus
        /// that count is passed to FormatStandard. For example, 40 gives 2 digits and passes 2,
        /// 123.4 gives 3 and passes 1, and 0.5 gives 0 and passes 4.
        /// </summary>
        public string FormatDouble(double d)
        {
            if (d == 0.0)
            {
                return "0";
            }
            if (Math.Abs(d) < 0.01)
            {
                return ScaleDouble.FormatScientific(d, 2);
            }
            else if (Math.Abs(d) >= 1000)
            {
                return ScaleDouble.FormatScientific(d, 2);
            }
            else
            {
                int numberOfDigits = Math.Max(0,
                    (int)Math.Ceiling(Math.Log10(Math.Abs(d))));
                return ScaleDouble.FormatStandard(d, 4 - numberOfDigits);
            }
        }

        #endregion

        #region Member Functions

        /// <summary>
        /// All three radio buttons are set explicitly, so the result does not depend on how the
        /// group clears the others.
        /// </summary>
        private void ChooseRadioMan()
        {
            radioDynAuto.Checked = false;
            radioDynAutoInc.Checked = false;
            radioMan.Checked = true;
        }

        #endregion

        /// <summary>
        /// The dialog works on a copy of the combo's items and does nothing if no scheme is
        /// selected. On OK the combo is refilled from dlg.Result. The new scheme is selected if the
        /// result contains it; otherwise the previous one, falling back to the first entry. Changes
        /// reach ColorSettings only when the page is saved.
        /// </summary>
        private void btnEditColorSchemes_Click(object sender, EventArgs e)
        {
            List<ColorScheme> colorSchemes = new List<ColorScheme>();
            foreach (ColorScheme cs in cbColorScheme.Items)
            {
                colorSchemes.Add(cs);
            }
            var currentColorScheme = cbColorScheme.SelectedItem as ColorScheme;
            if (currentColorScheme == null)
                return;

            using (ManagerColorSchemesForm dlg = new ManagerColorSchemesForm(view, info.Preferences, colorSchemes, currentColorScheme))
            {
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.ShowDialog(this);
                if (dlg.DialogResult == DialogResult.OK)
                {
                    cbColorScheme.Items.Clear();
                    foreach(ColorScheme cs in dlg.Result)
                    {
                        cbColorScheme.Items.Add(cs);
                    }
                    if (dlg.NewColorScheme != null && dlg.Result.Contains(dlg.NewColorScheme))
                    {
                        SetSelectedColorScheme(dlg.NewColorScheme);
                    }
                    else
                    {
                        SetSelectedColorScheme(currentColorScheme);
                    }
                }
            }
        }

		#region IApplyToPreferencesControl Members

		/// <summary>
		/// Saves into clones with saveToRegistry true, so the open view's settings stay unchanged
		/// while the registry gets this axis's values. Only the curve editor of the selected tab
		/// then applies its own preferences; this relies on tabs and controlCurves being in the
		/// same order.
		/// </summary>
		public void ApplyToPreferences()
		{
			AcSettings acSettingsCopy = settings.acSettings.Clone();
			ColorSettings cs = settings.colorSettings.Clone();

			SavePropertiesInternal(acSettingsCopy, cs, true);
			// save the selected curve data to the registry
			int selectedTab = tabControl.SelectedIndex;
			// Guards against no selected tab or a tab index past the list.
			if (selectedTab >= 0 && selectedTab < controlCurves.Count)
			{
				IApplyToPreferencesControl control = controlCurves[selectedTab] as IApplyToPreferencesControl;
				if (control != null)
				{
					control.ApplyToPreferences();
				}
			}
		}

		/// <summary>
		/// This page never refuses to apply to preferences.
		/// </summary>
		public bool CanApplyToPreferences()
		{
			return true;
		}

		#endregion


        // In case live update have been enabled, update the controls that are not available in live update
        private void comboAmplitudeScaling_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateAmplitudeScalingVisibility();
        }

        #region Designer

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer component container along with the control.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. udManualMax, udManualMin and textBox1 created here are replaced
        /// and disposed in the constructor, so their handlers wired here are rewired on the
        /// replacements there.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlAxisValue));
            radioDynAutoInc = new RadioButton();
            radioDynAuto = new RadioButton();
            lbMax = new Label();
            lbMin = new Label();
            radioMan = new RadioButton();
            comboNotation = new ComboBox();
            label1 = new Label();
            gbType = new GroupBox();
            comboPosition = new ComboBox();
            label4 = new Label();
            gbScalemode = new GroupBox();
            lbNrColorBands = new Label();
            nudNumberAutomaticColorBands = new FormattedNumericUpDown();
            cbAutomaticColorBands = new CheckBox();
            lbColorScheme = new Label();
            btnEditColorSchemes = new Button();
            cbColorScheme = new ComboBox();
            maxDecibel = new Label();
            minDecibel = new Label();
            unitLabelMax = new Label();
            unitLabelMin = new Label();
            udManualMax = new FormattedNumericUpDown();
            udManualMin = new FormattedNumericUpDown();
            gbScaling = new GroupBox();
            label2 = new Label();
            lbReferenceSignalForPercentage = new Label();
            textBox1 = new TextBox();
            radioScaleTypeLogarithmic = new RadioButton();
            radioScaleTypeDecibel = new RadioButton();
            radioScaleTypeLinear = new RadioButton();
            lbAmplitudeScaling = new Label();
            comboAmplitudeScaling = new ComboBox();
            tabControl = new Crownwood.DotNetMagic.Controls.TabControl();
            gbType.SuspendLayout();
            gbScalemode.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)nudNumberAutomaticColorBands).BeginInit();
            ((System.ComponentModel.ISupportInitialize)udManualMax).BeginInit();
            ((System.ComponentModel.ISupportInitialize)udManualMin).BeginInit();
            gbScaling.SuspendLayout();
            SuspendLayout();
            // 
            // radioDynAutoInc
            // 
            resources.ApplyResources(radioDynAutoInc, "radioDynAutoInc");
            radioDynAutoInc.Name = "radioDynAutoInc";
            // 
            // radioDynAuto
            // 
            resources.ApplyResources(radioDynAuto, "radioDynAuto");
            radioDynAuto.Name = "radioDynAuto";
            // 
            // lbMax
            // 
            resources.ApplyResources(lbMax, "lbMax");
            lbMax.Name = "lbMax";
            // 
            // lbMin
            // 
            resources.ApplyResources(lbMin, "lbMin");
            lbMin.Name = "lbMin";
            // 
            // radioMan
            // 
            resources.ApplyResources(radioMan, "radioMan");
            radioMan.Name = "radioMan";
            // 
            // comboNotation
            // 
            comboNotation.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(comboNotation, "comboNotation");
            comboNotation.Items.AddRange(new object[] {
                resources.GetString("comboNotation.Items"),
                resources.GetString("comboNotation.Items1"),
                resources.GetString("comboNotation.Items2")});
            comboNotation.Name = "comboNotation";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // gbType
            // 
            resources.ApplyResources(gbType, "gbType");
            gbType.Controls.Add(comboPosition);
            gbType.Controls.Add(label4);
            gbType.Controls.Add(label1);
            gbType.Controls.Add(comboNotation);
            gbType.Name = "gbType";
            gbType.TabStop = false;
            // 
            // comboPosition
            // 
            comboPosition.DropDownStyle = ComboBoxStyle.DropDownList;
            comboPosition.FormattingEnabled = true;
            resources.ApplyResources(comboPosition, "comboPosition");
            comboPosition.Name = "comboPosition";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // gbScalemode
            // 
            resources.ApplyResources(gbScalemode, "gbScalemode");
            gbScalemode.Controls.Add(lbNrColorBands);
            gbScalemode.Controls.Add(nudNumberAutomaticColorBands);
            gbScalemode.Controls.Add(cbAutomaticColorBands);
            gbScalemode.Controls.Add(lbColorScheme);
            gbScalemode.Controls.Add(btnEditColorSchemes);
            gbScalemode.Controls.Add(cbColorScheme);
            gbScalemode.Controls.Add(maxDecibel);
            gbScalemode.Controls.Add(minDecibel);
            gbScalemode.Controls.Add(unitLabelMax);
            gbScalemode.Controls.Add(unitLabelMin);
            gbScalemode.Controls.Add(udManualMax);
            gbScalemode.Controls.Add(udManualMin);
            gbScalemode.Controls.Add(radioDynAuto);
            gbScalemode.Controls.Add(radioDynAutoInc);
            gbScalemode.Controls.Add(radioMan);
            gbScalemode.Controls.Add(lbMin);
            gbScalemode.Controls.Add(lbMax);
            gbScalemode.Name = "gbScalemode";
            gbScalemode.TabStop = false;
            // 
            // lbNrColorBands
            // 
            resources.ApplyResources(lbNrColorBands, "lbNrColorBands");
            lbNrColorBands.Name = "lbNrColorBands";
            // 
            // nudNumberAutomaticColorBands
            // 
            resources.ApplyResources(nudNumberAutomaticColorBands, "nudNumberAutomaticColorBands");
            nudNumberAutomaticColorBands.Maximum = new decimal(new int[] { 50, 0, 0, 0 });
            nudNumberAutomaticColorBands.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
            nudNumberAutomaticColorBands.Name = "nudNumberAutomaticColorBands";
            nudNumberAutomaticColorBands.Notation = NotationType.Standard;
            nudNumberAutomaticColorBands.Value = new decimal(new int[] { 10, 0, 0, 0 });
            // 
            // cbAutomaticColorBands
            // 
            resources.ApplyResources(cbAutomaticColorBands, "cbAutomaticColorBands");
            cbAutomaticColorBands.Name = "cbAutomaticColorBands";
            cbAutomaticColorBands.UseVisualStyleBackColor = true;
            // 
            // lbColorScheme
            // 
            resources.ApplyResources(lbColorScheme, "lbColorScheme");
            lbColorScheme.Name = "lbColorScheme";
            // 
            // btnEditColorSchemes
            // 
            resources.ApplyResources(btnEditColorSchemes, "btnEditColorSchemes");
            btnEditColorSchemes.Name = "btnEditColorSchemes";
            btnEditColorSchemes.UseVisualStyleBackColor = true;
            btnEditColorSchemes.Click += new EventHandler(btnEditColorSchemes_Click);
            // 
            // cbColorScheme
            // 
            cbColorScheme.FormattingEnabled = true;
            resources.ApplyResources(cbColorScheme, "cbColorScheme");
            cbColorScheme.Name = "cbColorScheme";
            // 
            // maxDecibel
            // 
            resources.ApplyResources(maxDecibel, "maxDecibel");
            maxDecibel.Name = "maxDecibel";
            // 
            // minDecibel
            // 
            resources.ApplyResources(minDecibel, "minDecibel");
            minDecibel.Name = "minDecibel";
            // 
            // unitLabelMax
            // 
            resources.ApplyResources(unitLabelMax, "unitLabelMax");
            unitLabelMax.Name = "unitLabelMax";
            // 
            // unitLabelMin
            // 
            resources.ApplyResources(unitLabelMin, "unitLabelMin");
            unitLabelMin.Name = "unitLabelMin";
            // 
            // udManualMax
            // 
            resources.ApplyResources(udManualMax, "udManualMax");
            udManualMax.Name = "udManualMax";
            udManualMax.Notation = NotationType.Standard;
            udManualMax.Validating += new System.ComponentModel.CancelEventHandler(udManualMax_Validating);
            // 
            // udManualMin
            // 
            resources.ApplyResources(udManualMin, "udManualMin");
            udManualMin.Minimum = new decimal(new int[] { 1, 0, 0, -2147483648 });
            udManualMin.Name = "udManualMin";
            udManualMin.Notation = NotationType.Standard;
            udManualMin.Validating += new System.ComponentModel.CancelEventHandler(udManualMin_Validating);
            // 
            // gbScaling
            // 
            resources.ApplyResources(gbScaling, "gbScaling");
            gbScaling.Controls.Add(label2);
            gbScaling.Controls.Add(lbReferenceSignalForPercentage);
            gbScaling.Controls.Add(textBox1);
            gbScaling.Controls.Add(radioScaleTypeLogarithmic);
            gbScaling.Controls.Add(radioScaleTypeDecibel);
            gbScaling.Controls.Add(radioScaleTypeLinear);
            gbScaling.Controls.Add(lbAmplitudeScaling);
            gbScaling.Controls.Add(comboAmplitudeScaling);
            gbScaling.Name = "gbScaling";
            gbScaling.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // lbReferenceSignalForPercentage
            // 
            resources.ApplyResources(lbReferenceSignalForPercentage, "lbReferenceSignalForPercentage");
            lbReferenceSignalForPercentage.Name = "lbReferenceSignalForPercentage";
            // 
            // textBox1
            // 
            resources.ApplyResources(textBox1, "textBox1");
            textBox1.Name = "textBox1";
            // 
            // radioScaleTypeLogarithmic
            // 
            resources.ApplyResources(radioScaleTypeLogarithmic, "radioScaleTypeLogarithmic");
            radioScaleTypeLogarithmic.Name = "radioScaleTypeLogarithmic";
            radioScaleTypeLogarithmic.TabStop = true;
            radioScaleTypeLogarithmic.UseVisualStyleBackColor = true;
            radioScaleTypeLogarithmic.CheckedChanged += new EventHandler(radioScaleType_CheckedChanged);
            // 
            // radioScaleTypeDecibel
            // 
            resources.ApplyResources(radioScaleTypeDecibel, "radioScaleTypeDecibel");
            radioScaleTypeDecibel.Name = "radioScaleTypeDecibel";
            radioScaleTypeDecibel.TabStop = true;
            radioScaleTypeDecibel.UseVisualStyleBackColor = true;
            radioScaleTypeDecibel.CheckedChanged += new EventHandler(radioScaleType_CheckedChanged);
            // 
            // radioScaleTypeLinear
            // 
            resources.ApplyResources(radioScaleTypeLinear, "radioScaleTypeLinear");
            radioScaleTypeLinear.Name = "radioScaleTypeLinear";
            radioScaleTypeLinear.TabStop = true;
            radioScaleTypeLinear.UseVisualStyleBackColor = true;
            radioScaleTypeLinear.CheckedChanged += new EventHandler(radioScaleType_CheckedChanged);
            // 
            // lbAmplitudeScaling
            // 
            resources.ApplyResources(lbAmplitudeScaling, "lbAmplitudeScaling");
            lbAmplitudeScaling.Name = "lbAmplitudeScaling";
            // 
            // comboAmplitudeScaling
            // 
            comboAmplitudeScaling.FormattingEnabled = true;
            resources.ApplyResources(comboAmplitudeScaling, "comboAmplitudeScaling");
            comboAmplitudeScaling.Name = "comboAmplitudeScaling";
            comboAmplitudeScaling.SelectedIndexChanged += new EventHandler(comboAmplitudeScaling_SelectedIndexChanged);
            // 
            // tabControl
            // 
            tabControl.AllowCtrlTab = false;
            tabControl.AllowDragReorder = false;
            tabControl.AllowDrop = false;
            resources.ApplyResources(tabControl, "tabControl");
            tabControl.Appearance = Crownwood.DotNetMagic.Controls.VisualAppearance.MultiDocument;
            tabControl.MediaPlayerDockSides = false;
            tabControl.Name = "tabControl";
            tabControl.OfficeDockSides = false;
            tabControl.ShowClose = false;
            tabControl.ShowDropSelect = false;
            tabControl.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            tabControl.TextTips = true;
            // 
            // ControlAxisValue
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tabControl);
            Controls.Add(gbScaling);
            Controls.Add(gbType);
            Controls.Add(gbScalemode);
            Name = "ControlAxisValue";
            gbType.ResumeLayout(false);
            gbType.PerformLayout();
            gbScalemode.ResumeLayout(false);
            gbScalemode.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)nudNumberAutomaticColorBands).EndInit();
            ((System.ComponentModel.ISupportInitialize)udManualMax).EndInit();
            ((System.ComponentModel.ISupportInitialize)udManualMin).EndInit();
            gbScaling.ResumeLayout(false);
            gbScaling.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
