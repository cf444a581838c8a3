/*
 * Provides a WinForms property page for an FFT or cycle view's time-axis settings: plane count,
 * how planes are counted along the axis, plane ordering, axis position and fade-out colours.
 * Selected copies the settings objects from ManagerSettings into the controls. UnSelected and
 * SaveProperties copy the controls back into those objects. ApplyToPreferences copies them into
 * fresh settings objects and calls their registry-save methods. LoadPlanecount clamps the plane
 * count to a maximum derived from memory limits. The radio-button handlers keep dependent choices
 * consistent and enable only the controls that apply.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using qualelia.View.Utility;
using qualelia.Client.View;
using qualelia.Utilities.Forms;

namespace qualelia.View.FFT.Dialogs
{
	internal class ControlAxisTime : UserControl, IViewPropertyControl2, IApplyToPreferencesControl
	{
		#region Members

		/// <summary>
		/// Supplies the Offline, Preferences, ViewMode and Host values that pick which controls
		/// show and how limits are computed.
		/// </summary>
		private readonly ControlDialogInfo info;
		/// <summary>
		/// The settings objects from here through colorSettings are taken from the ManagerSettings
		/// at construction; UnSelected and SaveProperties write the control values into them.
		/// </summary>
		private readonly GeneralSettings generalSettings;
		private readonly LayoutSettings layoutSettings;
		private readonly AtSettings atSettings;
		private readonly AcSettings acSettings;
		private readonly ColorSettings colorSettings;

		/// <summary>
		/// Takes the place of tbSortingSignal on the form; it is limited to analog numeric
		/// channels.
		/// </summary>
		private readonly ChannelTreeCombobox comboSortingSignal;
		
		/// <summary>
		/// True between Selected and UnSelected; LoadProperties does nothing while it is false, and
		/// saving is skipped unless the page is in preferences mode.
		/// </summary>
		private bool selected = false;

		/// <summary>
		/// Set for the duration of SavePropertiesInternal so that UdPlaneCount_LostFocus returns at
		/// once instead of re-clamping the count and possibly showing its message box.
		/// </summary>
		private bool bBlockPlanecount_LostFocus = false;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox gbGeneral;
		private System.Windows.Forms.Label lbPlaneCount;
		private System.Windows.Forms.RadioButton radioPlaneByNumber;
		private System.Windows.Forms.RadioButton radioPlaneByTime;
		private FormattedNumericUpDown udManualNrPlanes;
		private FormattedNumericUpDown udPlaneCount;
		private FormattedNumericUpDown udManualNrSeconds;
		private System.Windows.Forms.Label lbMs;
		private System.Windows.Forms.Label lbTimeAxis;
		private System.Windows.Forms.CheckBox checkSyncPlane;
		private System.Windows.Forms.GroupBox gbTimeAxis;
		private System.Windows.Forms.ComboBox comboPosition;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label lbDataUsed;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RadioButton radioPlaneByNumberAutomatic;
		private System.Windows.Forms.RadioButton radioPlaneByNumberManual;
		private System.Windows.Forms.CheckBox cbUpdatePlanecountAutomatically;
		private System.Windows.Forms.GroupBox gbColors;
		private System.Windows.Forms.CheckBox cbFadeOut;
		private System.Windows.Forms.RadioButton radioOldestInFront;
		private System.Windows.Forms.RadioButton radioNewestInFront;
		private System.Windows.Forms.GroupBox gbSorting;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.RadioButton radioBasedOnSignal;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.RadioButton radioChronological;
		private System.Windows.Forms.RadioButton radioLowestInFront;
		private System.Windows.Forms.RadioButton radioHighestInFront;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox tbSortingSignal;
		private FormattedNumericUpDown udManualSortingSignalRange;
		private System.Windows.Forms.RadioButton radioPlaneBySortingSignal;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.CheckBox ckDynamicAutoScale;

		#endregion

		#region Construction/Destruction
		/// <summary>
		/// InitializeComponent must run first because every later step uses the designer-created
		/// controls. Offline mode shows the automatic plane-count checkbox; online mode shows the
		/// plane-sync checkbox instead.
		/// </summary>
		public ControlAxisTime(ControlDialogInfo info, ManagerSettings ms)
		{
			InitializeComponent();

			this.info = info;

			generalSettings = ms.generalSettings;
			layoutSettings = ms.layoutSettings;
			atSettings = ms.atSettings;
			acSettings = ms.acSettings;
			colorSettings = ms.colorSettings;

			cbUpdatePlanecountAutomatically.Visible = this.info.Offline;
			checkSyncPlane.Visible = !this.info.Offline;
			
			// The combobox is swapped in for the text box from here on; every load and save reads
			// its ChannelId, not the text box.
			this.comboSortingSignal = ChannelTreeCombobox.ReplaceControl(this.tbSortingSignal, ChannelTreeFilter.AnalogNumeric, string.Empty, info.Host);

			UpdatePositionCombo();

			udPlaneCount.LostFocus += UdPlaneCount_LostFocus;
			
			AutoSelectionHelper.Register(this.Controls);

			if (info.Preferences)
			{
				comboSortingSignal.Enabled = false;
			}
		}

		/// <summary>
		/// Disposes the designer's component container along with the control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Refills the position list to match the base orientation: Left/Right when vertical,
		/// Top/Bottom otherwise. The previous index is reapplied, so 0 or 1 keeps meaning the first
		/// or second entry across the swap.
		/// </summary>
		private void UpdatePositionCombo()
		{
			int index = comboPosition.SelectedIndex;
			comboPosition.Items.Clear();
			if (layoutSettings.baseAlign == Orientation.Vertical)
			{
				comboPosition.Items.Add(Properties.Resources.Left);
				comboPosition.Items.Add(Properties.Resources.Right);
			}
			else
			{
				comboPosition.Items.Add(Properties.Resources.Top);
				comboPosition.Items.Add(Properties.Resources.Bottom);
			}
			comboPosition.SelectedIndex = index;
		}
		#endregion

		#region IViewPropertyPage Members

		public void Selected()
		{
			selected = true;
			LoadProperties();
		}

		public void UnSelected()
		{
			SavePropertiesInternal(generalSettings, layoutSettings, atSettings, colorSettings, false);
			selected = false;
		}

		public void LoadProperties()
		{
			if (!selected)
				return;
			if (!info.Offline)
				checkSyncPlane.Checked = generalSettings.synchronizePlanes == 1;
			else
			{
				cbUpdatePlanecountAutomatically.Checked = generalSettings.adaptPlaneCount;
			}

			UpdatePositionCombo();
			// Casts the stored Position enum straight to an index, so its first two values must
			// match the combo order.
			comboPosition.SelectedIndex = (int)atSettings.AxisTimeSettings.prefPosition;
			LoadPlanecount(layoutSettings.planeCount, info.Preferences, false);
			// NumericUpDown rejects values outside Minimum..Maximum, so the stored value is
			// clamped first; for example, 900 planes loads as 500.
			udManualNrPlanes.Value = Math.Min(udManualNrPlanes.Maximum, Math.Max(udManualNrPlanes.Minimum, atSettings.AxisTimeSettings.manualNrPlanes));
			// Stored as milliseconds and shown as seconds with integer division, so 2500 ms loads
			// as 2.
			udManualNrSeconds.Value = Math.Min(udManualNrSeconds.Maximum, Math.Max(udManualNrSeconds.Minimum, atSettings.AxisTimeSettings.manualTimeRangeMs / 1000));
			udManualSortingSignalRange.SetValue((decimal)atSettings.AxisTimeSettings.manualSortingSignalRange);

			radioPlaneByNumber.Checked = atSettings.AxisTimeSettings.axisTimeType == AxisTimeType.TimePlanes;
			radioPlaneByTime.Checked = atSettings.AxisTimeSettings.axisTimeType == AxisTimeType.TimeStamps;
			radioPlaneByNumberManual.Checked = !atSettings.AxisTimeSettings.manualNrPlanesAutomatic;
			radioPlaneByNumberAutomatic.Checked = atSettings.AxisTimeSettings.manualNrPlanesAutomatic;
			radioPlaneBySortingSignal.Checked = atSettings.AxisTimeSettings.axisTimeType == AxisTimeType.SortSignal;
			ckDynamicAutoScale.Checked = atSettings.AxisTimeSettings.dynamicAutoscale;

			cbFadeOut.Checked = colorSettings.FadeOutColorsForPlanesInTheBack;

			radioChronological.Checked = !layoutSettings.SortingBasedOnSignal;
			radioBasedOnSignal.Checked = layoutSettings.SortingBasedOnSignal;
			radioNewestInFront.Checked = !layoutSettings.OldestPlaneInFront;
			radioOldestInFront.Checked = layoutSettings.OldestPlaneInFront;
			radioHighestInFront.Checked = layoutSettings.HighestPlaneInFront;
			radioLowestInFront.Checked = !layoutSettings.HighestPlaneInFront;

			comboSortingSignal.ChannelId = layoutSettings.SortingSignalId;

			// Recomputed here because setting udPlaneCount inside LoadPlanecount may not change
			// its value and fire ValueChanged.
			UpdateDataUsedLabel();

			// Runs last, after every radio button holds its loaded state, because each Enabled
			// flag is derived from those states.
			UpdateVisiblity();
		}

		public void SaveProperties()
		{
			SavePropertiesInternal(generalSettings, layoutSettings, atSettings, colorSettings, info.Preferences);
		}

		/// <summary>
		/// The saveToRegistry argument is false from UnSelected and follows info.Preferences from
		/// SaveProperties.
		/// </summary>
		private void SavePropertiesInternal(GeneralSettings gs, LayoutSettings ls, AtSettings ats, ColorSettings cols, bool saveToRegistry)
		{
			if (!selected && !info.Preferences)
				return;
			bBlockPlanecount_LostFocus = true;

			if (!info.Offline)
				gs.synchronizePlanes = checkSyncPlane.Checked ? 1 : 0;
			else
			{
				gs.synchronizePlanes = 0;
				gs.adaptPlaneCount = cbUpdatePlanecountAutomatically.Checked;
			}

			ats.AxisTimeSettings.prefPosition = (Position)comboPosition.SelectedIndex;
			// Clamps the entered count again without a message box, so a value above the memory
			// limit is lowered before it is stored.
			LoadPlanecount((int)udPlaneCount.Value, info.Preferences, false);
			ls.planeCount = Decimal.ToInt32(udPlaneCount.Value);
			ats.AxisTimeSettings.manualNrPlanes = (int)udManualNrPlanes.Value;
			// The seconds box allows one decimal place, but the cast truncates it, so 2.7 s is
			// stored as 2000 ms.
			ats.AxisTimeSettings.manualTimeRangeMs = 1000 * (int)udManualNrSeconds.Value;
			// Number of planes wins if checked, then sorting signal; anything else counts as time
			// stamps.
			ats.AxisTimeSettings.axisTimeType = radioPlaneByNumber.Checked ? AxisTimeType.TimePlanes : (radioPlaneBySortingSignal.Checked ? AxisTimeType.SortSignal : AxisTimeType.TimeStamps);
			ats.AxisTimeSettings.manualNrPlanesAutomatic = radioPlaneByNumberAutomatic.Checked;
			ats.AxisTimeSettings.manualSortingSignalRange = (double)udManualSortingSignalRange.Value;
			ats.AxisTimeSettings.dynamicAutoscale = ckDynamicAutoScale.Checked;

			cols.FadeOutColorsForPlanesInTheBack = cbFadeOut.Checked;

			ls.OldestPlaneInFront = radioOldestInFront.Checked;
			ls.SortingBasedOnSignal = radioBasedOnSignal.Checked;
			ls.HighestPlaneInFront = radioHighestInFront.Checked;
			ls.SortingSignalId = comboSortingSignal.ChannelId;

			if (saveToRegistry)
			{
				gs.SaveToRegistryAxisTime();
				ls.SaveToRegistryAxisTime();
				ats.SaveToRegistry();
				cols.SaveFadeOutToRegistry();
			}
			bBlockPlanecount_LostFocus = false;
		}

		public void CancelProperties()
		{
			//nothing
		}

		public void CloseProperties()
		{
			//nothing
		}

		/// <summary>
		/// Writes into new settings objects for the view mode, so the open view's own settings stay
		/// unchanged while the values are saved as preferences.
		/// </summary>
		public void ApplyToPreferences()
		{
			this.SavePropertiesInternal(new GeneralSettings(info.ViewMode), new LayoutSettings(info.ViewMode), new AtSettings(info.ViewMode), new ColorSettings(info.ViewMode), true);
		}

		public bool CanApplyToPreferences()
		{
			return true;
		}
		#endregion

		#region PlaneCount
		/// <summary>
		/// ContainsFocus returns early when focus has only moved to a child of the up-down control.
		/// Otherwise the entered value is clamped, and a message box may explain the lowered limit.
		/// </summary>
		private void UdPlaneCount_LostFocus(object sender, EventArgs e)
		{
			if (bBlockPlanecount_LostFocus)
				return;
			if (udPlaneCount.ContainsFocus)
				return;
			if (udPlaneCount.Value > 0)
				LoadPlanecount((int)udPlaneCount.Value, info.Preferences, true);
		}

		/// <summary>
		/// Clamps the proposal to the control's range, then to the memory-based maximum. For
		/// example, a proposal of 800 becomes 500; if the maximum is 120, the value becomes 120. A
		/// maximum below the minimum of 2 yields 2. The message box only appears when the maximum
		/// was exceeded and bAllowMessagebox is true. Returns the value finally set.
		/// </summary>
		int LoadPlanecount(int planecountProposal, bool applyToPreferences, bool bAllowMessagebox)
		{
			planecountProposal = (int)Math.Min(udPlaneCount.Maximum, Math.Max(udPlaneCount.Minimum, planecountProposal));
			int maxPlanecount = this.GetMaximumPlanecount(applyToPreferences);
			if (planecountProposal > maxPlanecount)
			{
				udPlaneCount.Value = Math.Max(udPlaneCount.Minimum, maxPlanecount);
				if (bAllowMessagebox)
				{
					string msg;
					if (info.Offline)
						msg = String.Format(Properties.Resources.PlanecountLimitedAnalyzer, udPlaneCount.Value);
					else
						msg = String.Format(Properties.Resources.PlanecountLimitedPda, udPlaneCount.Value);
					MessageBox.Show(this.FindForm(), msg, Properties.Resources.Planecount);
				}
				else
					udPlaneCount.Value = Math.Max(udPlaneCount.Minimum, maxPlanecount);
			}
			else
				udPlaneCount.Value = planecountProposal;
			return (int)udPlaneCount.Value;
		}
		/// <summary>
		/// Outside preferences mode, the limit comes from LayoutManager and depends on the curves'
		/// sample or value count, the memory budget in megabytes and offline mode. In preferences
		/// mode, the limit is a fixed 500, equal to the up-down maximum.
		/// </summary>
		private int GetMaximumPlanecount(bool applyToPreferences)
		{
			int maxPlanecount;
			if (!applyToPreferences)
			{
				if (this.info.ViewMode == FFTView.ViewMode.FFT)
					maxPlanecount = LayoutManager.GetMaxPlanecount_FFT(
						AcManager.GetMaxNumberOfSamples_FFT(this.acSettings),
						generalSettings.maxDataMemoryMegabytes, this.info.Offline);
				else
					maxPlanecount = LayoutManager.GetMaxPlanecount_Cycle(
						AcManager.GetMaxNumberOfValues_Cycle(this.acSettings),
						generalSettings.maxDataMemoryMegabytes, this.info.Offline);
			}
			else
			{
				maxPlanecount = 500;
			}
			return maxPlanecount;
		}
		
		/// <summary>
		/// Only applies offline: while automatic adaptation is checked, the manual plane count
		/// cannot be edited.
		/// </summary>
		private void cbAdaptPlaneCount_CheckedChanged(object sender, EventArgs e)
		{
			if (this.info.Offline)				
				udPlaneCount.Enabled = !cbUpdatePlanecountAutomatically.Checked;
		}

		private void udPlaneCount_Validated(object sender, EventArgs e)
		{
		}

		private void udPlaneCount_ValueChanged(object sender, EventArgs e)
		{
			UpdateDataUsedLabel();
		}

		/// <summary>
		/// Adds up each curve's per-plane size, using the resolution for FFT curves and the value
		/// length for others, then multiplies by the plane count. Totals under 10 MB round up to
		/// one decimal (3.42 becomes 3.5); larger totals round up to whole MB (12.1 becomes 13).
		/// </summary>
		private void UpdateDataUsedLabel()
		{
			int nrPlanes = (int)udPlaneCount.Value;
			double estimatedMemory = 0;
			foreach (var cs in acSettings.curveSettingsList)
			{
				var csFft = cs as FFTCurveSettings;
				if (csFft != null)
				{
					estimatedMemory += LayoutManager.GetMaxMB_FFT(csFft.CalcSettings.ResData);
				}
				else
				{
					var csCycle = cs as CycleCurveSettings;
					estimatedMemory += LayoutManager.GetMaxMB_Cycle(csCycle.ValueLength);
				}
			}
			estimatedMemory *= nrPlanes;
			if (estimatedMemory < 10)
				estimatedMemory = Math.Ceiling(estimatedMemory * 10) / 10;
			else
				estimatedMemory = Math.Ceiling(estimatedMemory);
			lbDataUsed.Text = Properties.Resources.EstimatedMemory + ": " + estimatedMemory + " " + "MB";
		}
		#endregion

		#region visibility

		/// <summary>
		/// Encodes the pairing rules: time-based counting requires chronological ordering, and
		/// sorting-signal counting requires signal-based ordering. Each editor is enabled only with
		/// its own radio button. Fade-out is unavailable in contour layout.
		/// </summary>
		private void UpdateVisiblity()
		{
			cbFadeOut.Enabled = !(layoutSettings.LayoutMode == LayoutMode.Contour);
			udManualNrPlanes.Enabled = radioPlaneByNumberManual.Checked;
			radioPlaneByTime.Enabled = radioChronological.Checked;
			udManualNrSeconds.Enabled = radioPlaneByTime.Checked;
			label7.Enabled = radioPlaneByTime.Checked;
			radioPlaneBySortingSignal.Enabled = !radioChronological.Checked;
			udManualSortingSignalRange.Enabled = radioPlaneBySortingSignal.Checked;
			label8.Enabled = radioPlaneBySortingSignal.Checked;
			panel2.Enabled = radioChronological.Checked;
			panel3.Enabled = radioBasedOnSignal.Checked;

			panel1.Enabled = radioPlaneByNumber.Checked;
			label6.Enabled = radioPlaneByNumber.Checked;
		}

		private void radioChronological_CheckedChanged(object sender, EventArgs e)
		{
			CheckScaleType();
			UpdateVisiblity();
		}

		private void radioBasedOnSignal_CheckedChanged(object sender, EventArgs e)
		{
			CheckScaleType();
			UpdateVisiblity();
		}

		/// <summary>
		/// Called before UpdateVisiblity when the ordering changes. If the current counting mode no
		/// longer fits the new ordering, it falls back to counting by number of planes, so a
		/// disabled radio button is never left checked.
		/// </summary>
		private void CheckScaleType()
		{
			if (radioChronological.Checked)
			{
				if (radioPlaneBySortingSignal.Checked)
					radioPlaneByNumber.Checked = true;
			}
			else
			{
				if (radioPlaneByTime.Checked)
					radioPlaneByNumber.Checked = true;
			}
		}

		private void radioPlaneByNumber_CheckedChanged(object sender, EventArgs e)
		{
			UpdateVisiblity();
		}

		private void radioPlaneByTime_CheckedChanged(object sender, EventArgs e)
		{
			UpdateVisiblity();
		}

		private void radioPlaneBySortingSignal_CheckedChanged(object sender, EventArgs e)
		{
			UpdateVisiblity();
		}

		private void radioPlaneByNumber_automatic_CheckedChanged(object sender, EventArgs e)
		{
			UpdateVisiblity();
		}

		private void radioPlaneByNumber_manual_CheckedChanged(object sender, EventArgs e)
		{
			UpdateVisiblity();
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Builds the layout. The plane count is limited to 2..500, the manual plane number to
		/// 0..500 and the seconds to 0..100000 with one decimal. The sorting-signal range spans
		/// ±1000000 with four decimals; the sign flag in its Minimum array makes that bound
		/// negative.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlAxisTime));
			this.gbGeneral = new System.Windows.Forms.GroupBox();
			this.lbDataUsed = new System.Windows.Forms.Label();
			this.cbUpdatePlanecountAutomatically = new System.Windows.Forms.CheckBox();
			this.checkSyncPlane = new System.Windows.Forms.CheckBox();
			this.lbPlaneCount = new System.Windows.Forms.Label();
			this.udPlaneCount = new FormattedNumericUpDown();
			this.radioOldestInFront = new System.Windows.Forms.RadioButton();
			this.radioNewestInFront = new System.Windows.Forms.RadioButton();
			this.udManualNrSeconds = new FormattedNumericUpDown();
			this.udManualNrPlanes = new FormattedNumericUpDown();
			this.lbMs = new System.Windows.Forms.Label();
			this.lbTimeAxis = new System.Windows.Forms.Label();
			this.radioPlaneByTime = new System.Windows.Forms.RadioButton();
			this.radioPlaneByNumber = new System.Windows.Forms.RadioButton();
			this.gbTimeAxis = new System.Windows.Forms.GroupBox();
			this.ckDynamicAutoScale = new System.Windows.Forms.CheckBox();
			this.label8 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.udManualSortingSignalRange = new FormattedNumericUpDown();
			this.radioPlaneBySortingSignal = new System.Windows.Forms.RadioButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.radioPlaneByNumberAutomatic = new System.Windows.Forms.RadioButton();
			this.radioPlaneByNumberManual = new System.Windows.Forms.RadioButton();
			this.comboPosition = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.gbColors = new System.Windows.Forms.GroupBox();
			this.cbFadeOut = new System.Windows.Forms.CheckBox();
			this.gbSorting = new System.Windows.Forms.GroupBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.radioLowestInFront = new System.Windows.Forms.RadioButton();
			this.tbSortingSignal = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.radioHighestInFront = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.radioBasedOnSignal = new System.Windows.Forms.RadioButton();
			this.panel2 = new System.Windows.Forms.Panel();
			this.radioChronological = new System.Windows.Forms.RadioButton();
			this.gbGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udPlaneCount)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udManualNrSeconds)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udManualNrPlanes)).BeginInit();
			this.gbTimeAxis.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udManualSortingSignalRange)).BeginInit();
			this.panel1.SuspendLayout();
			this.gbColors.SuspendLayout();
			this.gbSorting.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbGeneral
			// 
			resources.ApplyResources(this.gbGeneral, "gbGeneral");
			this.gbGeneral.Controls.Add(this.lbDataUsed);
			this.gbGeneral.Controls.Add(this.cbUpdatePlanecountAutomatically);
			this.gbGeneral.Controls.Add(this.checkSyncPlane);
			this.gbGeneral.Controls.Add(this.lbPlaneCount);
			this.gbGeneral.Controls.Add(this.udPlaneCount);
			this.gbGeneral.Name = "gbGeneral";
			this.gbGeneral.TabStop = false;
			// 
			// lbDataUsed
			// 
			resources.ApplyResources(this.lbDataUsed, "lbDataUsed");
			this.lbDataUsed.Name = "lbDataUsed";
			// 
			// cbUpdatePlanecountAutomatically
			// 
			resources.ApplyResources(this.cbUpdatePlanecountAutomatically, "cbUpdatePlanecountAutomatically");
			this.cbUpdatePlanecountAutomatically.Name = "cbUpdatePlanecountAutomatically";
			this.cbUpdatePlanecountAutomatically.UseVisualStyleBackColor = true;
			// 
			// checkSyncPlane
			// 
			resources.ApplyResources(this.checkSyncPlane, "checkSyncPlane");
			this.checkSyncPlane.Name = "checkSyncPlane";
			this.checkSyncPlane.UseVisualStyleBackColor = true;
			// 
			// lbPlaneCount
			// 
			resources.ApplyResources(this.lbPlaneCount, "lbPlaneCount");
			this.lbPlaneCount.Name = "lbPlaneCount";
			// 
			// udPlaneCount
			// 
			resources.ApplyResources(this.udPlaneCount, "udPlaneCount");
			this.udPlaneCount.Maximum = new decimal(new int[] { 500, 0, 0, 0 });
			this.udPlaneCount.Minimum = new decimal(new int[] { 2, 0, 0, 0 });
			this.udPlaneCount.Name = "udPlaneCount";
			this.udPlaneCount.Notation = NotationType.Decimal;
			this.udPlaneCount.Value = new decimal(new int[] { 2, 0, 0, 0 });
			this.udPlaneCount.ValueChanged += new System.EventHandler(this.udPlaneCount_ValueChanged);
			this.udPlaneCount.Validated += new System.EventHandler(this.udPlaneCount_Validated);
			// 
			// radioOldestInFront
			// 
			resources.ApplyResources(this.radioOldestInFront, "radioOldestInFront");
			this.radioOldestInFront.Name = "radioOldestInFront";
			this.radioOldestInFront.TabStop = true;
			this.radioOldestInFront.UseVisualStyleBackColor = true;
			// 
			// radioNewestInFront
			// 
			resources.ApplyResources(this.radioNewestInFront, "radioNewestInFront");
			this.radioNewestInFront.Name = "radioNewestInFront";
			this.radioNewestInFront.TabStop = true;
			this.radioNewestInFront.UseVisualStyleBackColor = true;
			// 
			// udManualNrSeconds
			// 
			this.udManualNrSeconds.DecimalPlaces = 1;
			resources.ApplyResources(this.udManualNrSeconds, "udManualNrSeconds");
			this.udManualNrSeconds.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
			this.udManualNrSeconds.Name = "udManualNrSeconds";
			this.udManualNrSeconds.Notation = NotationType.Decimal;
			// 
			// udManualNrPlanes
			// 
			resources.ApplyResources(this.udManualNrPlanes, "udManualNrPlanes");
			this.udManualNrPlanes.Maximum = new decimal(new int[] { 500, 0, 0, 0 });
			this.udManualNrPlanes.Name = "udManualNrPlanes";
			this.udManualNrPlanes.Notation = NotationType.Decimal;
			// 
			// lbMs
			// 
			resources.ApplyResources(this.lbMs, "lbMs");
			this.lbMs.Name = "lbMs";
			// 
			// lbTimeAxis
			// 
			resources.ApplyResources(this.lbTimeAxis, "lbTimeAxis");
			this.lbTimeAxis.Name = "lbTimeAxis";
			// 
			// radioPlaneByTime
			// 
			resources.ApplyResources(this.radioPlaneByTime, "radioPlaneByTime");
			this.radioPlaneByTime.Name = "radioPlaneByTime";
			this.radioPlaneByTime.TabStop = true;
			this.radioPlaneByTime.UseVisualStyleBackColor = true;
			this.radioPlaneByTime.CheckedChanged += new System.EventHandler(this.radioPlaneByTime_CheckedChanged);
			// 
			// radioPlaneByNumber
			// 
			resources.ApplyResources(this.radioPlaneByNumber, "radioPlaneByNumber");
			this.radioPlaneByNumber.Name = "radioPlaneByNumber";
			this.radioPlaneByNumber.TabStop = true;
			this.radioPlaneByNumber.UseVisualStyleBackColor = true;
			this.radioPlaneByNumber.CheckedChanged += new System.EventHandler(this.radioPlaneByNumber_CheckedChanged);
			// 
			// gbTimeAxis
			// 
			resources.ApplyResources(this.gbTimeAxis, "gbTimeAxis");
			this.gbTimeAxis.Controls.Add(this.ckDynamicAutoScale);
			this.gbTimeAxis.Controls.Add(this.label8);
			this.gbTimeAxis.Controls.Add(this.label7);
			this.gbTimeAxis.Controls.Add(this.label6);
			this.gbTimeAxis.Controls.Add(this.udManualSortingSignalRange);
			this.gbTimeAxis.Controls.Add(this.radioPlaneBySortingSignal);
			this.gbTimeAxis.Controls.Add(this.panel1);
			this.gbTimeAxis.Controls.Add(this.comboPosition);
			this.gbTimeAxis.Controls.Add(this.label4);
			this.gbTimeAxis.Controls.Add(this.radioPlaneByNumber);
			this.gbTimeAxis.Controls.Add(this.udManualNrSeconds);
			this.gbTimeAxis.Controls.Add(this.radioPlaneByTime);
			this.gbTimeAxis.Controls.Add(this.lbMs);
			this.gbTimeAxis.Controls.Add(this.lbTimeAxis);
			this.gbTimeAxis.Name = "gbTimeAxis";
			this.gbTimeAxis.TabStop = false;
			// 
			// ckDynamicAutoScale
			// 
			resources.ApplyResources(this.ckDynamicAutoScale, "ckDynamicAutoScale");
			this.ckDynamicAutoScale.Name = "ckDynamicAutoScale";
			this.ckDynamicAutoScale.UseVisualStyleBackColor = true;
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// udManualSortingSignalRange
			// 
			this.udManualSortingSignalRange.DecimalPlaces = 4;
			resources.ApplyResources(this.udManualSortingSignalRange, "udManualSortingSignalRange");
			this.udManualSortingSignalRange.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
			this.udManualSortingSignalRange.Minimum = new decimal(new int[] { 1000000, 0, 0, -2147483648 });
			this.udManualSortingSignalRange.Name = "udManualSortingSignalRange";
			this.udManualSortingSignalRange.Notation = NotationType.Decimal;
			// 
			// radioPlaneBySortingSignal
			// 
			resources.ApplyResources(this.radioPlaneBySortingSignal, "radioPlaneBySortingSignal");
			this.radioPlaneBySortingSignal.Name = "radioPlaneBySortingSignal";
			this.radioPlaneBySortingSignal.TabStop = true;
			this.radioPlaneBySortingSignal.UseVisualStyleBackColor = true;
			this.radioPlaneBySortingSignal.CheckedChanged += new System.EventHandler(this.radioPlaneBySortingSignal_CheckedChanged);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.radioPlaneByNumberAutomatic);
			this.panel1.Controls.Add(this.radioPlaneByNumberManual);
			this.panel1.Controls.Add(this.udManualNrPlanes);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// radioPlaneByNumberAutomatic
			// 
			resources.ApplyResources(this.radioPlaneByNumberAutomatic, "radioPlaneByNumberAutomatic");
			this.radioPlaneByNumberAutomatic.Name = "radioPlaneByNumberAutomatic";
			this.radioPlaneByNumberAutomatic.TabStop = true;
			this.radioPlaneByNumberAutomatic.UseVisualStyleBackColor = true;
			this.radioPlaneByNumberAutomatic.CheckedChanged += new System.EventHandler(this.radioPlaneByNumber_automatic_CheckedChanged);
			// 
			// radioPlaneByNumberManual
			// 
			resources.ApplyResources(this.radioPlaneByNumberManual, "radioPlaneByNumberManual");
			this.radioPlaneByNumberManual.Name = "radioPlaneByNumberManual";
			this.radioPlaneByNumberManual.TabStop = true;
			this.radioPlaneByNumberManual.UseVisualStyleBackColor = true;
			this.radioPlaneByNumberManual.CheckedChanged += new System.EventHandler(this.radioPlaneByNumber_manual_CheckedChanged);
			// 
			// comboPosition
			// 
			this.comboPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboPosition.FormattingEnabled = true;
			resources.ApplyResources(this.comboPosition, "comboPosition");
			this.comboPosition.Name = "comboPosition";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// gbColors
			// 
			resources.ApplyResources(this.gbColors, "gbColors");
			this.gbColors.Controls.Add(this.cbFadeOut);
			this.gbColors.Name = "gbColors";
			this.gbColors.TabStop = false;
			// 
			// cbFadeOut
			// 
			resources.ApplyResources(this.cbFadeOut, "cbFadeOut");
			this.cbFadeOut.Name = "cbFadeOut";
			this.cbFadeOut.UseVisualStyleBackColor = true;
			// 
			// gbSorting
			// 
			resources.ApplyResources(this.gbSorting, "gbSorting");
			this.gbSorting.Controls.Add(this.panel3);
			this.gbSorting.Controls.Add(this.label2);
			this.gbSorting.Controls.Add(this.radioBasedOnSignal);
			this.gbSorting.Controls.Add(this.panel2);
			this.gbSorting.Controls.Add(this.radioChronological);
			this.gbSorting.Name = "gbSorting";
			this.gbSorting.TabStop = false;
			// 
			// panel3
			// 
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Controls.Add(this.radioLowestInFront);
			this.panel3.Controls.Add(this.tbSortingSignal);
			this.panel3.Controls.Add(this.label3);
			this.panel3.Controls.Add(this.radioHighestInFront);
			this.panel3.Name = "panel3";
			// 
			// radioLowestInFront
			// 
			resources.ApplyResources(this.radioLowestInFront, "radioLowestInFront");
			this.radioLowestInFront.Name = "radioLowestInFront";
			this.radioLowestInFront.TabStop = true;
			this.radioLowestInFront.UseVisualStyleBackColor = true;
			// 
			// tbSortingSignal
			// 
			resources.ApplyResources(this.tbSortingSignal, "tbSortingSignal");
			this.tbSortingSignal.Name = "tbSortingSignal";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// radioHighestInFront
			// 
			resources.ApplyResources(this.radioHighestInFront, "radioHighestInFront");
			this.radioHighestInFront.Name = "radioHighestInFront";
			this.radioHighestInFront.TabStop = true;
			this.radioHighestInFront.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// radioBasedOnSignal
			// 
			resources.ApplyResources(this.radioBasedOnSignal, "radioBasedOnSignal");
			this.radioBasedOnSignal.Name = "radioBasedOnSignal";
			this.radioBasedOnSignal.TabStop = true;
			this.radioBasedOnSignal.UseVisualStyleBackColor = true;
			this.radioBasedOnSignal.CheckedChanged += new System.EventHandler(this.radioBasedOnSignal_CheckedChanged);
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.radioOldestInFront);
			this.panel2.Controls.Add(this.radioNewestInFront);
			this.panel2.Name = "panel2";
			// 
			// radioChronological
			// 
			resources.ApplyResources(this.radioChronological, "radioChronological");
			this.radioChronological.Name = "radioChronological";
			this.radioChronological.TabStop = true;
			this.radioChronological.UseVisualStyleBackColor = true;
			this.radioChronological.CheckedChanged += new System.EventHandler(this.radioChronological_CheckedChanged);
			// 
			// ControlAxisTime
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gbSorting);
			this.Controls.Add(this.gbColors);
			this.Controls.Add(this.gbTimeAxis);
			this.Controls.Add(this.gbGeneral);
			this.Name = "ControlAxisTime";
			this.gbGeneral.ResumeLayout(false);
			this.gbGeneral.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udPlaneCount)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udManualNrSeconds)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udManualNrPlanes)).EndInit();
			this.gbTimeAxis.ResumeLayout(false);
			this.gbTimeAxis.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udManualSortingSignalRange)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.gbColors.ResumeLayout(false);
			this.gbColors.PerformLayout();
			this.gbSorting.ResumeLayout(false);
			this.gbSorting.PerformLayout();
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
