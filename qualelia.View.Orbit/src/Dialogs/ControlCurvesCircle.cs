/*
 * A property page for one circle curve: it copies a curve's settings into the controls, and copies
 * them back when the page is unselected, the control is left or another circle is picked.
 * Construct must run first: it builds the controls, adapts them to preferences or offline mode,
 * fetches the cycle information that fills the band function list, and binds the axis lists. The
 * bConstructingOrLoading flag is shared by Construct, LoadProperties, RefreshCircleInfo and the
 * check handlers, so programmatic control changes do not trigger visibility updates midway. In
 * preferences mode, axis, position, name and channel values are left out and the result goes to
 * the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using qualelia.View.Orbit.Properties;
using qualelia.Client.View;
using qualelia.View.Utility;
using cytaRio.Shared.Inspectra;
using qualelia.Client.Data;

namespace qualelia.View.Orbit.Dialogs
{
    using CurveData = cytaRio.Shared.Inspectra.CurveData;
	internal partial class ControlCurvesCircle : UserControl, IViewPropertyControl2, IViewPropertyControl, IControlItem, IApplyToPreferencesControl
	{
		/// <summary>
		/// The curve being edited; SaveProperties() writes into it, and the name and draw position
		/// handlers change it at once.
		/// </summary>
		private CurveSettings       settings;
        private AbSettings          xAxisSettings;
		private AcSettings          yAxisSettings;
		private ResourceSettings    resSettings;
        private ManagerSettings     managerSettings;
		/// <summary>
		/// True while Construct or LoadProperties fills the controls, so the CheckedChanged
		/// handlers and RefreshCircleInfo skip UpdateVisibility until the values are consistent.
		/// </summary>
		private bool                bConstructingOrLoading;
        /// <summary>
        /// Stays null in offline or preferences mode because LoadCircleCombo is then skipped or
        /// returns early, so every use checks for null.
        /// </summary>
        private ChannelTreeCombobox comboCircle;
        
		public bool Valid { get; } = true;
		/// <summary>
		/// Comes from Construct's argument or from RefreshCircleInfo; when null, the default band
		/// functions are offered and no teach function is selected.
		/// </summary>
		private CycleCalculationInformation cycleInfo;
		
        private ControlDialogInfo info;
		private List<InspectraAnalogSignalFunction> defaultBandFunctions;

		/// <summary>
		/// info is stored before Construct because Construct reads info.Preferences and
		/// info.Offline; passing null makes Construct fetch the cycle information itself.
		/// </summary>
		public ControlCurvesCircle(ControlDialogInfo info, ManagerSettings managerSettings, CurveSettings settings)
        {
            this.info = info;
			Construct(managerSettings, settings, null);
			AutoSelectionHelper.Register(Controls);
		}

		public void Construct(ManagerSettings managerSettings, CurveSettings settings, CycleCalculationInformation cycleInfo)
		{
			// Must come first, since every later step touches controls created here.
			InitializeComponent();

			bConstructingOrLoading = true;
            
            if (info.Preferences) // no data about axis so dont display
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
                // DropDownList stops free text, so the index saved in SaveProperties always refers
                // to an entry of the bound axis list.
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
            
            // Must precede RefreshCircleInfo, which falls back to this list when no cycle
            // information exists.
            CreateDefaultBandFunctions();

			if (cycleInfo != null)
			{
				this.cycleInfo = cycleInfo;
			}
			else
			{
				RefreshCircleInfo();
			}

			if (!info.Offline)
            {
                LoadCircleCombo();
            }
			
			LoadXAxis();
			LoadYAxis();
            
			// Whole-number steps match the int cast used when the position is saved.
			numDrawPosition.Increment = 1M;
			// -1 only fills the colour list without selecting; LoadProperties later selects the
			// stored index.
			UpdateColorCombo(cbColorOrbit, -1); 
			UpdateVisibility();

			bConstructingOrLoading = false;
		}

		/// <summary>
		/// Null when the curve's specific settings are not circle settings.
		/// </summary>
		protected SpecificCircleSettings SpecificCircleSettings
		{
			get
			{
				return settings.SpecificSettings as SpecificCircleSettings;
			}
		}

		private void CreateDefaultBandFunctions()
		{
			defaultBandFunctions = new List<InspectraAnalogSignalFunction>();
			defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleMinimumValue);
			defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleMaximumValue);
			defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleAbsoluteMaximumValue);
			defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleAverageValue);
			defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleStandardDeviationValue);
			defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleIntegralValue);
			defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleAverageSlopeValue);
			defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleMaximumSlopeValue);
			defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleRootMeanSquareValue);
		}

		/// <summary>
		/// Only acts when the cycle's calculation properties implement ITeachProperties; the
		/// monitoring mode and profile type are mapped to one analog function, which is then
		/// selected in the combo.
		/// </summary>
		private void SelectTeachBandCurveFunction()
		{
			ITeachProperties teachProps = cycleInfo?.CalculationProperties as ITeachProperties;
			if (teachProps == null)
			{
				return;
			}

			InspectraAnalogSignalFunction f = MonitoringModeToAnalogFunction.GetMonitoredAnalogFunction(teachProps.MonitoringMode, cycleInfo.ProfileType);
			InitComboWithFunction(f);
		}

		/// <summary>
		/// Selects the entry for f. An f that is not listed is appended and selected, unless it is
		/// None; then the first entry is chosen. With an empty list and None, nothing is selected
		/// and GetSelectedDisplayedFunction returns None.
		/// </summary>
		private void InitComboWithFunction(InspectraAnalogSignalFunction f)
		{
			foreach (BandCurveFunctionForCombo item in comboDisplayedFunction.Items)
			{
				if (item.Function == f)
				{
					comboDisplayedFunction.SelectedItem = item;
					return;
				}
			}

			if (f != InspectraAnalogSignalFunction.None)
			{
				BandCurveFunctionForCombo newItem = new BandCurveFunctionForCombo(f);
				comboDisplayedFunction.Items.Add(newItem);
				comboDisplayedFunction.SelectedItem = newItem;
			}
			else if (comboDisplayedFunction.Items.Count > 0)
			{
				comboDisplayedFunction.SelectedItem = comboDisplayedFunction.Items[0];
			}
		}

		/// <summary>
		/// Clearing drops the current selection, so callers select again afterwards:
		/// RefreshCircleInfo through the teach function, LoadProperties through
		/// InitComboWithFunction.
		/// </summary>
		private void UpdateBandFunctionsComboBoxItems()
		{
			List<InspectraAnalogSignalFunction> funcs;
			if (cycleInfo != null)
			{
				funcs = cycleInfo.CalculationProperties.BandFunctions.ChosenFunctions;
			}
			else
			{
				funcs = defaultBandFunctions;
			}

			comboDisplayedFunction.Items.Clear();
			foreach (InspectraAnalogSignalFunction inspectraAnalogSignalFunction in funcs)
			{
				comboDisplayedFunction.Items.Add(new BandCurveFunctionForCombo(inspectraAnalogSignalFunction));
			}
		}

		private InspectraAnalogSignalFunction GetSelectedDisplayedFunction()
		{
			BandCurveFunctionForCombo selected = comboDisplayedFunction.SelectedItem as BandCurveFunctionForCombo;
			if (selected != null)
			{
				return selected.Function;
			}
			return InspectraAnalogSignalFunction.None;
		}

        private void UpdateColorCombos()
		{
			UpdateColorCombo(cbColorOrbit, settings.ColorIndexOrbit);
		}

        /// <summary>
        /// Adds one empty item per pool colour; cbColor_DrawItem paints the colour of each index.
        /// An index outside the pool leaves nothing selected, because the list was just cleared.
        /// </summary>
        private void UpdateColorCombo(ComboBox cb, int selectedColorIndex)
        {
            cb.Items.Clear();
			cb.DrawItem += cbColor_DrawItem;
			
            for (int i = 0; i < resSettings.colorPool.Length; i++)
            {
                cb.Items.Add("");
            }
            if (selectedColorIndex >= 0 && selectedColorIndex < resSettings.colorPool.Length)
            {
                cb.SelectedIndex = selectedColorIndex;
            }
        }

		#region IViewPropertyControl implementation

        public void Selected()
        {
            LoadProperties();
        }

        public void UnSelected()
        {
            SaveProperties();
        }
		#endregion

		/// <summary>
		/// The axis combos are always disabled, so the axis is shown but cannot be changed here.
		/// The function combo is locked when a difference curve is used with teaching, because
		/// SelectTeachBandCurveFunction then picks the function.
		/// </summary>
		private void UpdateVisibility()
		{
			gbOrbit.Visible = true;

            cbxAxis.Enabled = false;
			cbyAxis.Enabled = false;

            tbChangeName.Enabled = !info.Offline;
            
			bool usingTeaching = cycleInfo?.CalculationProperties is ITeachProperties;
			comboDisplayedFunction.Enabled = radioDisplayBands.Checked && !(ckEnableDifferenceCurve.Checked && usingTeaching);

			if (settings.SpecificSettings is SpecificCircleSettings)
			{
				panelBands.Enabled = radioDisplayBands.Checked;
				ckAbsoluteDifference.Enabled = ckEnableDifferenceCurve.Checked;
				// The absolute value option is only shown while only exceeded limits are drawn.
				ckAbsoluteDifference.Visible = ckOnlyExceededLimits.Checked;
				ckPercentualDifference.Enabled = ckEnableDifferenceCurve.Checked;
				ckOnlyExceededLimits.Enabled = ckEnableDifferenceCurve.Checked;
				radioReferenceAlarmThreshold.Enabled = ckEnableDifferenceCurve.Checked;
				radioReferenceCurve.Enabled = ckEnableDifferenceCurve.Checked;
				lbReference.Enabled = ckEnableDifferenceCurve.Checked;
			}

            if (info.Preferences)   // dont display channel/module selection when importing preferences
            {
                tbOrbitModule.Visible = false;
                lbOrbitModule.Visible = false;
                gbMisc.Visible = false;
            }
        }

        /// <summary>
        /// Puts a channel tree combo restricted to circles in place of the module text box, at the
        /// same bounds, anchor and tab index, so the layout is unchanged.
        /// </summary>
        private void LoadCircleCombo()
        {
			if (info.Preferences)
			{
				return;
			}
			comboCircle = new ChannelTreeCombobox(info.Host);
			comboCircle.Tree.Filter = ChannelTreeFilter.Circle;
			
			comboCircle.Bounds = tbOrbitModule.Bounds;
			comboCircle.Anchor = tbOrbitModule.Anchor;
			comboCircle.TabIndex = tbOrbitModule.TabIndex;

			gbOrbit.Controls.Remove(tbOrbitModule);
			gbOrbit.Controls.Add(comboCircle);
			comboCircle.Tree.AfterSelectionChanged += Tree_AfterCycleSelectionChanged;
            
			// dispose the replaced textbox
			tbOrbitModule.Dispose();
        }

		/// <summary>
		/// A reselection of the current id is ignored. For a new circle, the old curve's edits are
		/// saved before the id changes, then the cycle information and the controls are reloaded.
		/// Any other channel, or a missing parser service, restores the previous selection.
		/// </summary>
		private void Tree_AfterCycleSelectionChanged(object sender, EventArgs e)
		{
			if (comboCircle == null)
			{
				return;
			}
			string id = comboCircle.ChannelId;
			if (settings.SpecificSettings.Id == id)
			{
				return;
			}

			IChannelIdParser parser = info.Host.GetService(typeof(IChannelIdParser)) as IChannelIdParser;
			if (parser != null && parser.GetChannelType(id) == ChannelType.Circle)
            {
				SaveProperties();
				settings.SpecificSettings.Id = id;
                RefreshCircleInfo();
                LoadProperties();
            }
            else
            {
                // no circle selected... jump back to old selection
                comboCircle.ChannelId = settings.SpecificSettings.Id;
            }
        }
        
        /// <summary>
        /// Fills a client info for the current channel id and takes its cycle information. The
        /// function list is only rebuilt for circle settings. UpdateVisibility is left to Construct
        /// and LoadProperties when they are running, since both call it at their end.
        /// </summary>
        public void RefreshCircleInfo()
        {
			CircleClientInfo clientInfo = new CircleClientInfo();
			AcManager.UpdateClientInfo(settings.SpecificSettings.Id, clientInfo, info.Host);
            cycleInfo = clientInfo.CycleInfo;
            
            SpecificCircleSettings circleSettings = settings.SpecificSettings as SpecificCircleSettings;
			if (circleSettings == null)
			{
				return;
			}

			UpdateBandFunctionsComboBoxItems();
			if (circleSettings.BandFunctionDifferenceConfig.Enable) // auto select the curve that matches the teaching curve (if any)
			{
				SelectTeachBandCurveFunction();
			}

			if (!bConstructingOrLoading)
			{
				UpdateVisibility();
			}
		}

        /// <summary>
        /// The flag keeps the check handlers quiet while the settings are copied into the controls.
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
                // Clamps a stored index that no longer exists, and writes it back into the
                // settings: with three axes, a stored 5 becomes 2. An empty list gives -1, which
                // clears the selection.
                if (settings.XAxis > cbxAxis.Items.Count - 1) settings.XAxis = cbxAxis.Items.Count - 1;
                cbxAxis.SelectedIndex = settings.XAxis;
                if (settings.YAxis > cbyAxis.Items.Count - 1) settings.YAxis = cbyAxis.Items.Count - 1;
                cbyAxis.SelectedIndex = settings.YAxis;
            }
            
            UpdateColorCombos();
			numPenWidthOrbit.SetValue(settings.PenWidthOrbit);
			
			if (!info.Preferences)
            {
                if (comboCircle != null)
                {
					comboCircle.ChannelId = settings.SpecificSettings.Id;
                }
            }

			numSkipResults.SetValue(settings.NrToSkip);
			cbEnableResultSkipping.Checked = settings.EnableResultSkipping;
			ckImproveIsometricVisibility.Checked = settings.ImproveVisibilityOfCurves;

            UpdateBaseAxisRangeLabels();
			UpdateVisibility();

            gbOverview.Text = Resources.Curve + " '" + settings.Name + "'";

			SpecificCircleSettings specCircSett = settings.SpecificSettings as SpecificCircleSettings;

			if (specCircSett != null)
			{
				ckDisplayLimitCurves.Checked = specCircSett.DisplayLimitCurves;
				// Both radio buttons are set explicitly so the state is defined even if they sit
				// in different containers.
				radioDisplayBands.Checked = specCircSett.DisplayBands;
				radioDisplayCurve.Checked = !specCircSett.DisplayBands;
				InitComboWithFunction(specCircSett.BandCurveFunction);

				ckEnableDifferenceCurve.Checked = specCircSett.BandFunctionDifferenceConfig.Enable;
				radioReferenceAlarmThreshold.Checked = specCircSett.BandFunctionDifferenceConfig.Reference == CurveData.DifferenceReference.AlarmThresholdFunction;
				radioReferenceCurve.Checked = specCircSett.BandFunctionDifferenceConfig.Reference == CurveData.DifferenceReference.FirstCurveInBitmap1d;
				ckPercentualDifference.Checked = specCircSett.BandFunctionDifferenceConfig.EnablePercentage;
				ckOnlyExceededLimits.Checked = specCircSett.BandFunctionDifferenceConfig.OnlyExceededLimits;
				ckAbsoluteDifference.Checked = specCircSett.BandFunctionDifferenceConfig.EnableAbsoluteValues;
			}
			// Called again because the circle specific check boxes changed after the first call
			// while their handlers were suppressed.
			UpdateVisibility();
			
			bConstructingOrLoading = false;
		}

		public void SaveProperties()
		{
			SaveProperties(settings, info.Preferences);
		}

		/// <summary>
		/// With bApplyToPreferences, the name, draw position, axes and channel id are not copied,
		/// and the result is saved to the registry. An empty name box keeps the previous name.
		/// </summary>
		public void SaveProperties(CurveSettings curveSettings, bool bApplyToPreferences)
		{
			if (!bApplyToPreferences)
			{
				if (!string.IsNullOrEmpty(tbChangeName.Text))
				{
					curveSettings.Name = tbChangeName.Text;
				}
				curveSettings.DrawPosition = (int)numDrawPosition.Value;
				curveSettings.XAxis = cbxAxis.SelectedIndex;
				curveSettings.YAxis = cbyAxis.SelectedIndex;
			}

			curveSettings.ColorIndexOrbit = cbColorOrbit.SelectedIndex;
			curveSettings.PenWidthOrbit = Convert.ToInt32(numPenWidthOrbit.Value);
			if (!bApplyToPreferences)
            {
                if (comboCircle != null)
                {
					curveSettings.SpecificSettings.Id = comboCircle.ChannelId;
                }
            }

			curveSettings.NrToSkip = (int)numSkipResults.Value;
			curveSettings.EnableResultSkipping = cbEnableResultSkipping.Checked;
			curveSettings.ImproveVisibilityOfCurves = ckImproveIsometricVisibility.Checked;

			SpecificCircleSettings specCircSett = curveSettings.SpecificSettings as SpecificCircleSettings;
			if (specCircSett != null)
			{
				specCircSett.DisplayLimitCurves = ckDisplayLimitCurves.Checked;
				specCircSett.DisplayBands = radioDisplayBands.Checked;
				specCircSett.BandCurveFunction = GetSelectedDisplayedFunction();

				specCircSett.BandFunctionDifferenceConfig.Enable = ckEnableDifferenceCurve.Checked;
				// Any state other than the alarm threshold radio, including neither checked, is
				// saved as the first curve reference.
				specCircSett.BandFunctionDifferenceConfig.Reference = radioReferenceAlarmThreshold.Checked ? CurveData.DifferenceReference.AlarmThresholdFunction : CurveData.DifferenceReference.FirstCurveInBitmap1d;
				specCircSett.BandFunctionDifferenceConfig.EnablePercentage = ckPercentualDifference.Checked;
				specCircSett.BandFunctionDifferenceConfig.OnlyExceededLimits = ckOnlyExceededLimits.Checked;
				specCircSett.BandFunctionDifferenceConfig.EnableAbsoluteValues = ckAbsoluteDifference.Checked;
			}

			if (bApplyToPreferences)
            {
                curveSettings.SaveToRegistry();
            }
        }

        public void CancelProperties()
        {   // Not existing
        }

        public void CloseProperties()
        {   // Not existing
        }

        private void LoadXAxis()
		{
            // Clearing DataSource first makes a rebind to the same list object refresh the items.
            cbxAxis.DataSource = null;
            cbxAxis.DataSource = managerSettings.abSettings.AxisSettingsList;
            if (settings.XAxis > cbxAxis.Items.Count - 1) settings.XAxis = cbxAxis.Items.Count - 1;
			cbxAxis.SelectedIndex = settings.XAxis;
		}

		private void LoadYAxis()
		{
			cbyAxis.DataSource = null;
            cbyAxis.DataSource = managerSettings.acSettings.AxisSettingsList;
            if (settings.YAxis > cbyAxis.Items.Count - 1) settings.YAxis = cbyAxis.Items.Count - 1;
			cbyAxis.SelectedIndex = settings.YAxis;
		}

		private void cbColor_DrawItem(object sender, DrawItemEventArgs e)
		{
            // Skips indexes outside the pool, for example -1 when the combo paints its edit area
            // with nothing selected.
            if (e.Index < 0 || e.Index >= resSettings.colorPool.Length)
            {
                return;
            }

			using (Brush brush = new SolidBrush(resSettings.colorPool[e.Index]))
            {
                // Shrinking by 2 pixels on each side leaves a margin around each colour swatch.
                e.Graphics.FillRectangle(brush, Rectangle.Inflate(e.Bounds, -2, -2));
            }
		}

        private void ControlCurves_Leave(object sender, EventArgs e)
        {
            SaveProperties();
        }

		private void tbChangeName_TextChanged(object sender, EventArgs e)
		{
			// The name is written at once so the parent form's tree node shows it. Ampersands are
			// doubled so the group box shows them instead of using them as mnemonic prefixes:
			// "A&B" shows as A&B.
			settings.Name = tbChangeName.Text;
            gbOverview.Text = Resources.Curve + " '" + settings.Name.Replace("&", "&&") + "'";
            
            FDPropertiesForm properties = ParentForm as FDPropertiesForm;
            if (properties != null)
            {
				properties.UpdateItemNameOfSelectedNode();
            }
        }

        /// <summary>
        /// Shows the manual min and max of the selected base axis; with no selection the label
        /// keeps its text.
        /// </summary>
        private void UpdateBaseAxisRangeLabels()
        {
            int xAxis = cbxAxis.SelectedIndex;
            if (xAxis >= 0)
            {
                AxisBaseSettings xSettings = managerSettings.abSettings.AxisSettingsList[xAxis];
                lbRange.Text = String.Format(Resources.Range, xSettings.ManualMin, xSettings.ManualMax);
            }
        }
        
        private void numDrawPosition_ValueChanged(object sender, EventArgs e)
        {
			// Written at once, like the name, so the parent form can update the selected node's
			// name.
			settings.DrawPosition = (int)numDrawPosition.Value;
            
            FDPropertiesForm properties = ParentForm as FDPropertiesForm;
            if (properties != null)
            {
				properties.UpdateItemNameOfSelectedNode();
            }
        }

        private void ckOnlyExceededLimits_CheckedChanged(object sender, EventArgs e)
        {
			if (bConstructingOrLoading)
			{
				return;
			}

			UpdateVisibility();
		}

		private void ckEnableDifferenceCurve_CheckedChanged(object sender, EventArgs e)
		{
			if (bConstructingOrLoading)
			{
				return;
			}
			UpdateVisibility();
			// Turning the difference curve on selects the teach function automatically when
			// teaching is used.
			if (ckEnableDifferenceCurve.Checked)
			{
				SelectTeachBandCurveFunction();
			}
		}

        private void radioDisplayCurve_CheckedChanged(object sender, EventArgs e)
        {
			if (bConstructingOrLoading)
			{
				return;
			}
			UpdateVisibility();
		}

		public IItemSettings ItemSettings
		{
			get { return settings; }
		}

		/// <summary>
		/// Saves into a new circle curve settings object in preferences mode, so only the values
		/// shared by all curves are copied before it is written to the registry.
		/// </summary>
		public void ApplyToPreferences()
		{
			SaveProperties(new CurveSettings(new AcSettings(OrbitView.ViewMode.Circle), OrbitView.ViewMode.Circle), true);
		}

		public bool CanApplyToPreferences()
		{
			return true;
		}
    }
}
