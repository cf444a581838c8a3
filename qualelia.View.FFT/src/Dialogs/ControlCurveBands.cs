/*
 * A WinForms property tab edits one curve's band-function settings: which band function is
 * displayed, and whether and how a difference curve is formed against a reference. Selected fills
 * the controls through LoadProperties, which sets the channel, looks up its calculation
 * information to build the function list, and then sets the checkboxes. UnSelected writes the
 * values back through SaveTo. The selected flag gates both load and save, so nothing is read or
 * written while the tab is not active. ApplyToPreferences runs the same SaveTo against fresh
 * settings objects and persists the curve part to the registry.
 */
using qualelia.View.Utility;
using cytaRio.Shared.Inspectra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace qualelia.View.FFT.Dialogs
{
	[ToolboxItem(false)]
	internal class ControlCurveBands : UserControl, IViewPropertyControl2, IViewPropertyControl, Client.View.IApplyToPreferencesControl
	{
		private readonly ControlDialogInfo info;
		private readonly ManagerSettings settings;
		private readonly CurveSettings curveSettings;

		/// <summary>
		/// Channel combo that takes tbData's place; it is kept disabled, so it only shows the
		/// channel read from curveSettings.
		/// </summary>
		private readonly ChannelTreeComboboxInspectraSupport comboData;

		/// <summary>
		/// Calculation information for the current channel, or null when no provider is registered
		/// or the lookup is not a CalculationInformation; read by IsTeach and
		/// SelectTeachBandCurveFunction.
		/// </summary>
		private CalculationInformation calcInfo;

		/// <summary>
		/// True during LoadProperties so the CheckedChanged handlers skip their work while values
		/// are assigned from settings.
		/// </summary>
		private bool bLoading;
		private bool selected; //tab panel is visible and selected 
		/// <summary>
		/// Fallback function list used when the calculation information offers no chosen band
		/// functions.
		/// </summary>
		private List<InspectraAnalogSignalFunction> defaultBandFunctions;

		private IContainer components;
		private GroupBox gbSettings;
		private Label lblDataSource;
		private CheckBox cbEnableDifferenceCurve;
		private ComboBox comboDisplayedFunction;
		private Label lbFunction;
		private CheckBox cbOnlyExceededLimits;
		private CheckBox cbAbsoluteDifference;
		private CheckBox cbPercentualDifference;
		private Label lbReference;
		private RadioButton radioAlarmThreshold;
		private RadioButton radioReferenceCurve;
		private TextBox tbData;
		private GroupBox groupBox1;
		private GroupBox gbLimitVisualization;
		private CheckBox cbDisplayLimitCurves;

		public ControlCurveBands(ControlDialogInfo info, ManagerSettings settings, int curveIndex)
		{
			try
			{
				InitializeComponent();

				// Must be assigned before CreateDefaultBandFunctions, which reads info.ViewMode.
				this.info = info;

				CreateDefaultBandFunctions();

				// The combo copies the designer placeholder's bounds, anchor and tab index and
				// replaces it in groupBox1, so the designer layout still positions it.
				comboData = new ChannelTreeComboboxInspectraSupport(info.Host);
				comboData.Bounds = tbData.Bounds;
				comboData.Anchor = tbData.Anchor;
				comboData.TabIndex = tbData.TabIndex;
				groupBox1.Controls.Remove(tbData);
				groupBox1.Controls.Add(comboData);
				comboData.MultiSource = true;
				comboData.Enabled = false;

				this.settings = settings;
				// curveIndex must be a valid index into curveSettingsList, otherwise the indexer
				// throws.
				curveSettings = settings.acSettings.curveSettingsList[curveIndex];

				if (info.ViewMode == FFTView.ViewMode.Cycle)
				{
					gbSettings.Text = Properties.Resources.BandCurve;
				}
				else
				{
					gbSettings.Text = Properties.Resources.BandSpectrum;
				}

				// In preferences mode the band-function group is hidden; only the data source and
				// limit visualization groups remain.
				if (info.Preferences)
				{
					gbSettings.Visible = false;
				}

				AutoSelectionHelper.Register(Controls);
			}
			catch (Exception)
			{
				throw;
			}
		}

		public void Selected()
		{
			// Set before loading because LoadProperties returns early when not selected.
			selected = true;
			LoadProperties();
		}

		public void UnSelected()
		{
			// Saved before clearing the flag because SaveProperties also returns early when not
			// selected.
			SaveProperties();
			selected = false;
		}

		private void LoadCalculationInformation()
		{
			// Relies on comboData.ChannelId already holding the stored channel.
			var inspectraInfoProvider = info.Host.GetService(typeof(Client.Data.IInspectraInfoProvider)) as Client.Data.IInspectraInfoProvider;
			if (inspectraInfoProvider != null)
			{
				calcInfo = inspectraInfoProvider.GetInspectraInfo(comboData.ChannelId) as CalculationInformation;
			}
			else
			{
				calcInfo = null;
			}

			//for backwards compatibility: If no bandfunctions (e.g. because unfinished measurement) then set built in.
			UpdateBandFunctionsComboBoxItems(calcInfo);

			if (curveSettings.BandFunctionDifferenceConfig.Enable)
			{
				// With a difference curve enabled, the teach function is preselected here;
				// LoadProperties then reselects the stored function afterwards.
				SelectTeachBandCurveFunction();
			}
		}

		private void SelectTeachBandCurveFunction()
		{
			if (calcInfo == null)
				return;

			ITeachProperties teachProp;
			if (info.ViewMode == FFTView.ViewMode.Spectrum)
			{
				teachProp = (calcInfo as SpectrumCalculationInformation).CalculationProperties as ITeachProperties;
			}
			else
			{
				teachProp = (calcInfo as CycleCalculationInformation).CalculationProperties as ITeachProperties;
			}

			if (teachProp != null)
			{
				// Picks the function matching the teach monitoring mode and profile type; without
				// teach properties the selection is left as it is.
				InitComboWithFunction(MonitoringModeToAnalogFunction.GetMonitoredAnalogFunction(teachProp.MonitoringMode, calcInfo.ProfileType));
			}
		}

		private bool IsTeach()
		{
			return Curve.IsTeachCurve(curveSettings, calcInfo);
		}

		public void LoadProperties()
		{
			if (!selected)
				return;
			bLoading = true;

			// Null and empty ids both map to an empty channel.
			if (!string.IsNullOrEmpty(curveSettings.InspectraId))
			{
				comboData.ChannelId = curveSettings.InspectraId;
			}
			else
			{
				comboData.ChannelId = string.Empty;
			}

			// This runs after ChannelId is set from curveSettings above, so calculation
			// information is looked up for the stored channel.
			LoadCalculationInformation();

			// Runs after LoadCalculationInformation, so the stored function takes precedence over
			// any teach function chosen there.
			InitComboWithFunction(curveSettings.BandCurveFunction);

			var config = curveSettings.BandFunctionDifferenceConfig;
			cbEnableDifferenceCurve.Checked = curveSettings.BandFunctionDifferenceConfig.Enable;
			cbPercentualDifference.Checked = config.EnablePercentage;
			cbOnlyExceededLimits.Checked = config.OnlyExceededLimits;
			cbAbsoluteDifference.Checked = config.EnableAbsoluteValues;
			// If Reference holds neither value, neither radio button ends up checked.
			radioReferenceCurve.Checked = config.Reference == cytaRio.Shared.Inspectra.CurveData.DifferenceReference.ReferenceCurve;
			radioAlarmThreshold.Checked = config.Reference == cytaRio.Shared.Inspectra.CurveData.DifferenceReference.AlarmThreshold;
			// This flag lives in the view-wide acSettings, not in the curve.
			cbDisplayLimitCurves.Checked = settings.acSettings.bandsAndEventsSettings.DisplayLimitCurves;

			UpdateVisibility();

			bLoading = false;
		}

		public void SaveTo(AbSettings abSettings, AcSettings acSettings, CurveSettings cs, bool bApplyToPreferences)
		{
			// A different target first receives a full copy of curveSettings, so fields this tab
			// does not edit carry over; the edited fields are then overwritten.
			if (cs != curveSettings)
			{
				curveSettings.CopyTo(cs);
			}

			cs.BandCurveFunction = GetSelectedDisplayedFunction();
			cs.BandFunctionDifferenceConfig.Enable = cbEnableDifferenceCurve.Checked;
			cs.BandFunctionDifferenceConfig.EnablePercentage = cbPercentualDifference.Checked;
			cs.BandFunctionDifferenceConfig.OnlyExceededLimits = cbOnlyExceededLimits.Checked;
			cs.BandFunctionDifferenceConfig.EnableAbsoluteValues = cbAbsoluteDifference.Checked;
			// Any state other than the reference-curve radio being checked, including neither
			// being checked, saves AlarmThreshold.
			cs.BandFunctionDifferenceConfig.Reference =
				radioReferenceCurve.Checked
				? cytaRio.Shared.Inspectra.CurveData.DifferenceReference.ReferenceCurve
				: cytaRio.Shared.Inspectra.CurveData.DifferenceReference.AlarmThreshold;
			// Written to the acSettings passed in, not necessarily to settings.acSettings.
			acSettings.bandsAndEventsSettings.DisplayLimitCurves = cbDisplayLimitCurves.Checked;

			if (bApplyToPreferences)
			{
				// Only the curve settings are written to the registry here.
				cs.SaveToRegistry();
			}
		}

		public void SaveProperties()
		{
			if (!selected)
				return;
			// info.Preferences is passed as bApplyToPreferences, so saving in preferences mode
			// also writes the registry.
			SaveTo(settings.abSettings, settings.acSettings, curveSettings, info.Preferences);
		}

		public void CancelProperties() { }

		public void CloseProperties() { }

		#region IApplyToPreferencesControl Members

		public void ApplyToPreferences()
		{
			CurveSettings cs;
			if (info.ViewMode == FFTView.ViewMode.Spectrum)
			{
				// A new object of the mode-specific type with a new Guid is the target, so this
				// dialog's curveSettings is left unchanged while its values are copied into the
				// target and stored.
				cs = new FFTCurveSettings(Guid.NewGuid());
			}
			else
			{
				cs = new CycleCurveSettings(Guid.NewGuid());
			}
			SaveTo(new AbSettings(info.ViewMode), new AcSettings(info.ViewMode), cs, true);
		}

		public bool CanApplyToPreferences()
		{
			return true;
		}

		#endregion

		/// <summary>
		/// Items are matched by function value. An unlisted function is appended so the stored
		/// value stays visible and is saved back unchanged; for example, with items SpectrumCurveUp
		/// and SpectrumCurveLo and a stored SpectrumCurveMe, a third item is added and selected.
		/// </summary>
		private void InitComboWithFunction(InspectraAnalogSignalFunction f)
		{
			foreach (BandSpectrumFunctionForCombo item in comboDisplayedFunction.Items)
			{
				if (item.Function == f)
				{
					comboDisplayedFunction.SelectedItem = item;
					return;
				}
			}

			var b = new BandSpectrumFunctionForCombo(f);
			comboDisplayedFunction.Items.Add(b);
			comboDisplayedFunction.SelectedItem = b;

		}

		private void CreateDefaultBandFunctions()
		{
			defaultBandFunctions = new List<InspectraAnalogSignalFunction>();
			// Cycle mode gets nine cycle functions; every other mode gets the five spectrum
			// functions.
			if (info.ViewMode == FFTView.ViewMode.Cycle)
			{
				defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleCurveUp);
				defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleCurveUpPos);
				defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleCurveUpNeg);
				defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleCurveLo);
				defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleCurveLoPos);
				defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleCurveLoNeg);
				defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleCurveMin);
				defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleCurveMax);
				defaultBandFunctions.Add(InspectraAnalogSignalFunction.CycleCurveMe);
			}
			else
			{
				defaultBandFunctions.Add(InspectraAnalogSignalFunction.SpectrumCurveUp);
				defaultBandFunctions.Add(InspectraAnalogSignalFunction.SpectrumCurveLo);
				defaultBandFunctions.Add(InspectraAnalogSignalFunction.SpectrumCurveMe);
				defaultBandFunctions.Add(InspectraAnalogSignalFunction.SpectrumCurveUpPos);
				defaultBandFunctions.Add(InspectraAnalogSignalFunction.SpectrumCurveLoNeg);
			}
		}

		private void UpdateBandFunctionsComboBoxItems(CalculationInformation calcInfo)
		{
			List<InspectraAnalogSignalFunction> anaFunctionList = null;

			var specCalcInfo = calcInfo as SpectrumCalculationInformation;
			if (specCalcInfo != null)
			{
				// A null calcInfo fails both casts, so the default list is used.
				anaFunctionList = specCalcInfo.CalculationProperties.BandFunctions.ChosenFunctions;
			}
			else
			{
				var cycleCalcInfo = calcInfo as CycleCalculationInformation;
				if (cycleCalcInfo != null)
				{
					anaFunctionList = ((CycleCalculationProperties)cycleCalcInfo.CalculationProperties).BandFunctions.ChosenFunctions;
				}
			}

			//for backwards compatibility: If no bandfunctions (e.g. because unfinished measurement) then set built in.
			if (anaFunctionList == null)
			{
				anaFunctionList = defaultBandFunctions;
			}

			// Clearing also drops any entry InitComboWithFunction appended on an earlier load.
			comboDisplayedFunction.Items.Clear();
			foreach (var function in anaFunctionList)
			{
				comboDisplayedFunction.Items.Add(new BandSpectrumFunctionForCombo(function));
			}
		}

		private InspectraAnalogSignalFunction GetSelectedDisplayedFunction()
		{
			BandSpectrumFunctionForCombo curveItem = comboDisplayedFunction.SelectedItem as BandSpectrumFunctionForCombo;
			if (curveItem != null)
				return curveItem.Function;
			// Returned when nothing is selected, for example when the list is empty.
			return InspectraAnalogSignalFunction.PreCalculatedBandCurve;
		}

		private void cbEnableDifferenceCurve_CheckedChanged(object sender, EventArgs e)
		{
			// Skipped during loading because LoadProperties calls UpdateVisibility itself at the
			// end.
			if (bLoading)
				return;

			UpdateVisibility();

			if (cbEnableDifferenceCurve.Checked)
			{
				// Turning the difference curve on switches the selection to the teach function
				// when teach properties exist.
				SelectTeachBandCurveFunction();
			}
		}

		private void UpdateVisibility()
		{
			// The function combo is locked when band spectra are off globally, or when a
			// difference curve is on for a teach curve, so a teach curve cannot be activated by
			// hand.
			comboDisplayedFunction.Enabled = settings.generalSettings.bandSpectrum
				//show corresponding values in controls, but don't allow to activate teach curve
				&& !(cbEnableDifferenceCurve.Checked && IsTeach());
			gbSettings.Enabled = settings.generalSettings.bandSpectrum;
			cbAbsoluteDifference.Enabled = cbEnableDifferenceCurve.Checked;
			// The absolute-difference option appears only with only-exceeded-limits checked and is
			// usable only with the difference curve on.
			cbAbsoluteDifference.Visible = cbOnlyExceededLimits.Checked;
			cbPercentualDifference.Enabled = cbEnableDifferenceCurve.Checked;
			cbOnlyExceededLimits.Enabled = cbEnableDifferenceCurve.Checked;
			radioAlarmThreshold.Enabled = cbEnableDifferenceCurve.Checked;
			radioReferenceCurve.Enabled = cbEnableDifferenceCurve.Checked;
			lbReference.Enabled = cbEnableDifferenceCurve.Checked;
		}

		private void cbOnlyExceededLimits_CheckedChanged(object sender, EventArgs e)
		{
			if (bLoading)
				return;

			// Only visibility depends on this box; its value is read in SaveTo.
			UpdateVisibility();
		}

		protected override void Dispose(bool disposing)
		{
			// Releases designer-created components before the base control disposes its child
			// controls.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Builds the designer layout; tbData is only a placeholder that the constructor replaces
		/// with the channel combo.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ControlCurveBands));
			this.gbSettings = new GroupBox();
			this.lbReference = new Label();
			this.comboDisplayedFunction = new ComboBox();
			this.radioAlarmThreshold = new RadioButton();
			this.cbEnableDifferenceCurve = new CheckBox();
			this.lbFunction = new Label();
			this.radioReferenceCurve = new RadioButton();
			this.cbPercentualDifference = new CheckBox();
			this.cbOnlyExceededLimits = new CheckBox();
			this.cbAbsoluteDifference = new CheckBox();
			this.tbData = new TextBox();
			this.lblDataSource = new Label();
			this.groupBox1 = new GroupBox();
			this.gbLimitVisualization = new GroupBox();
			this.cbDisplayLimitCurves = new CheckBox();
			this.gbSettings.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.gbLimitVisualization.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbSettings
			// 
			resources.ApplyResources(this.gbSettings, "gbSettings");
			this.gbSettings.Controls.Add(this.lbReference);
			this.gbSettings.Controls.Add(this.comboDisplayedFunction);
			this.gbSettings.Controls.Add(this.radioAlarmThreshold);
			this.gbSettings.Controls.Add(this.cbEnableDifferenceCurve);
			this.gbSettings.Controls.Add(this.lbFunction);
			this.gbSettings.Controls.Add(this.radioReferenceCurve);
			this.gbSettings.Controls.Add(this.cbPercentualDifference);
			this.gbSettings.Controls.Add(this.cbOnlyExceededLimits);
			this.gbSettings.Controls.Add(this.cbAbsoluteDifference);
			this.gbSettings.Name = "gbSettings";
			this.gbSettings.TabStop = false;
			// 
			// lbReference
			// 
			resources.ApplyResources(this.lbReference, "lbReference");
			this.lbReference.Name = "lbReference";
			// 
			// comboDisplayedFunction
			// 
			this.comboDisplayedFunction.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboDisplayedFunction.FormattingEnabled = true;
			resources.ApplyResources(this.comboDisplayedFunction, "comboDisplayedFunction");
			this.comboDisplayedFunction.Name = "comboDisplayedFunction";
			// 
			// radioAlarmThreshold
			// 
			resources.ApplyResources(this.radioAlarmThreshold, "radioAlarmThreshold");
			this.radioAlarmThreshold.Name = "radioAlarmThreshold";
			this.radioAlarmThreshold.TabStop = true;
			this.radioAlarmThreshold.UseVisualStyleBackColor = true;
			// 
			// cbEnableDifferenceCurve
			// 
			resources.ApplyResources(this.cbEnableDifferenceCurve, "cbEnableDifferenceCurve");
			this.cbEnableDifferenceCurve.Name = "cbEnableDifferenceCurve";
			this.cbEnableDifferenceCurve.UseVisualStyleBackColor = true;
			this.cbEnableDifferenceCurve.CheckedChanged += new EventHandler(this.cbEnableDifferenceCurve_CheckedChanged);
			// 
			// lbFunction
			// 
			resources.ApplyResources(this.lbFunction, "lbFunction");
			this.lbFunction.Name = "lbFunction";
			// 
			// radioReferenceCurve
			// 
			resources.ApplyResources(this.radioReferenceCurve, "radioReferenceCurve");
			this.radioReferenceCurve.Name = "radioReferenceCurve";
			this.radioReferenceCurve.TabStop = true;
			this.radioReferenceCurve.UseVisualStyleBackColor = true;
			// 
			// cbPercentualDifference
			// 
			resources.ApplyResources(this.cbPercentualDifference, "cbPercentualDifference");
			this.cbPercentualDifference.Name = "cbPercentualDifference";
			this.cbPercentualDifference.UseVisualStyleBackColor = true;
			// 
			// cbOnlyExceededLimits
			// 
			resources.ApplyResources(this.cbOnlyExceededLimits, "cbOnlyExceededLimits");
			this.cbOnlyExceededLimits.Name = "cbOnlyExceededLimits";
			this.cbOnlyExceededLimits.UseVisualStyleBackColor = true;
			this.cbOnlyExceededLimits.CheckedChanged += new EventHandler(this.cbOnlyExceededLimits_CheckedChanged);
			// 
			// cbAbsoluteDifference
			// 
			resources.ApplyResources(this.cbAbsoluteDifference, "cbAbsoluteDifference");
			this.cbAbsoluteDifference.Name = "cbAbsoluteDifference";
			this.cbAbsoluteDifference.UseVisualStyleBackColor = true;
			// 
			// tbData
			// 
			resources.ApplyResources(this.tbData, "tbData");
			this.tbData.Name = "tbData";
			// 
			// lblDataSource
			// 
			resources.ApplyResources(this.lblDataSource, "lblDataSource");
			this.lblDataSource.Name = "lblDataSource";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.tbData);
			this.groupBox1.Controls.Add(this.lblDataSource);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// gbLimitVisualization
			// 
			resources.ApplyResources(this.gbLimitVisualization, "gbLimitVisualization");
			this.gbLimitVisualization.Controls.Add(this.cbDisplayLimitCurves);
			this.gbLimitVisualization.Name = "gbLimitVisualization";
			this.gbLimitVisualization.TabStop = false;
			// 
			// cbDisplayLimitCurves
			// 
			resources.ApplyResources(this.cbDisplayLimitCurves, "cbDisplayLimitCurves");
			this.cbDisplayLimitCurves.Name = "cbDisplayLimitCurves";
			this.cbDisplayLimitCurves.UseVisualStyleBackColor = true;
			// 
			// ControlCurveBands
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.gbLimitVisualization);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.gbSettings);
			this.Name = "ControlCurveBands";
			this.gbSettings.ResumeLayout(false);
			this.gbSettings.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.gbLimitVisualization.ResumeLayout(false);
			this.gbLimitVisualization.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
