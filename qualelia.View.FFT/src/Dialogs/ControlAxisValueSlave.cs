/*
 * Property page for a slave graph's value axis. It covers notation, position, scaling mode, the
 * manual min and max, scale type and, for spectrum settings, the event flag on dynamic autoscale,
 * copying them between the controls and settings.acSettings. It also holds a tab with a
 * ControlSlaveCurve for each non-null curve entry that has a visualization index. Selected and
 * UnSelected pass the call to the curve controls first, then load or save the axis part with flags
 * set so the curve loops are skipped. LoadProperties and SaveProperties do nothing unless the page
 * is selected. UpdateDecibelLabels shows the manual limits in decibels, using 10·log10 for a
 * single-sided FFT and 20·log10 otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using DevExpress.Utils;
using qualelia.Client.View;
using qualelia.Utilities;
using qualelia.Utilities.Forms;
using qualelia.View.Utility;
using qualelia.View.FFT.Properties;
using ViewMode = qualelia.View.FFT.FFTView.ViewMode;

namespace qualelia.View.FFT.Dialogs
{
	internal class ControlAxisValueSlave : UserControl, IViewPropertyControl2
	{
		private readonly SlaveGraphManagerSettings settings;
		private readonly ManagerSettings managerSettings;
		private readonly ControlDialogInfo info;
		/// <summary>
		/// True only while LoadProperties writes into the controls, so the editors' ValueChanged
		/// handlers don't switch to manual mode and radioScaleType_CheckedChanged returns early.
		/// </summary>
		private bool propertiesLoading;
		private readonly bool bShowScaling;
		private bool showingSpectrumSettings;
		private readonly bool bAllowMainWindowStyles;

		/// <summary>
		/// Created in Init to take the place of udManualMin and udManualMax; they hold dynamic
		/// values.
		/// </summary>
		private DynValueEditor manualMaxEditor, manualMinEditor;
		private List<ControlSlaveCurve> controlCurves;
		private bool selected = false;
		/// <summary>
		/// Set by Selected and UnSelected around their own Load/SaveProperties call, so the
		/// per-curve loops are skipped for curve controls that have already had Selected or
		/// UnSelected.
		/// </summary>
		private bool bDoNotLoadCurves, bDoNotSaveCurves;

		/// <summary>
		/// This constructor shows no curve tabs and leaves bAllowMainWindowStyles false.
		/// </summary>
		public ControlAxisValueSlave(ControlDialogInfo info, SlaveGraphManagerSettings settings, ManagerSettings managerSettings, bool bShowScaling)
		{
			InitializeComponent();
			this.settings = settings;
			this.managerSettings = managerSettings;
			this.info = info;
			this.bShowScaling = bShowScaling;
			Init(false, new List<int>(), -1);
		}

		public ControlAxisValueSlave(ControlDialogInfo info, SlaveGraphManagerSettings settings, ManagerSettings managerSettings, bool bShowScaling, bool bAllowMainWindowStyles, List<int> curveVisualizationIndices, int curveIndexToSelect)
		{
			InitializeComponent();
			this.settings = settings;
			this.managerSettings = managerSettings;
			this.info = info;
			this.bShowScaling = bShowScaling;
			this.bAllowMainWindowStyles = bAllowMainWindowStyles;
			Init(true, curveVisualizationIndices, curveIndexToSelect);
		}

		private void Init(bool bAddSpectrumSettings, List<int> curveVisualizationIndices, int curveIndexToSelect)
		{
			// The editor copies the placeholder's bounds, anchor and tab index and gets the same
			// handlers, then the placeholder is removed and disposed. The same steps follow for
			// the minimum editor.
			manualMaxEditor = new DynValueEditor(info.Host, false);
			manualMaxEditor.Tree.Filter = ChannelTreeFilter.FFT;
			manualMaxEditor.Bounds = udManualMax.Bounds;
			manualMaxEditor.Anchor = udManualMax.Anchor;
			manualMaxEditor.TabIndex = udManualMax.TabIndex;
			manualMaxEditor.Validating += udManualMax_Validating;
			manualMaxEditor.ValueChanged += udManualMax_ValueChanged;
			gbScalemode.Controls.Remove(udManualMax);
			gbScalemode.Controls.Add(manualMaxEditor);
			udManualMax.Dispose();

			manualMinEditor = new DynValueEditor(info.Host, false);
			manualMinEditor.Tree.Filter = ChannelTreeFilter.FFT;
			manualMinEditor.Bounds = udManualMin.Bounds;
			manualMinEditor.Anchor = udManualMin.Anchor;
			manualMinEditor.TabIndex = udManualMin.TabIndex;
			manualMinEditor.Validating += udManualMin_Validating;
			manualMinEditor.ValueChanged += udManualMin_ValueChanged;
			gbScalemode.Controls.Remove(udManualMin);
			gbScalemode.Controls.Add(manualMinEditor);
			udManualMin.Dispose();

			controlCurves = new List<ControlSlaveCurve>();

			// Only SpectrumSlaveAcSettings carries the event flag, so the checkbox is hidden for
			// any other settings type.
			showingSpectrumSettings = settings.acSettings is SpectrumSlaveAcSettings;
			if (!showingSpectrumSettings)
				this.cbShowEventsOnDynScale.Visible = false;

			Adjust();

			// Without scaling, the scale type group is hidden and the scale mode group moves up to
			// its vertical position.
			if (!bShowScaling)
			{
				groupBox1.Visible = false;
				gbScalemode.Location = new Point(gbScalemode.Location.X, groupBox1.Location.Y);
			}

			// Tabs appear only through the second constructor with at least one curve entry;
			// otherwise the tab control is hidden.
			if (bAddSpectrumSettings && settings.acSettings.slaveCurveSettingsList.Count > 0)
				InitTabControl(curveVisualizationIndices, curveIndexToSelect);
			else
				tabControl.Visible = false;

			// Runs after every visibility change above, because UpdateMinimumSize only measures
			// visible controls.
			UpdateMinimumSize();
			AutoSelectionHelper.Register(Controls);
		}

		/// <summary>
		/// Set the minimum size so that all displayed content is visible.
		/// </summary>
		private void UpdateMinimumSize()
		{
			// Despite its name, this holds the lowest bottom edge of any visible child, and it
			// sets the minimum height. Bottoms of 120 and 250 give a minimum height of 254.
			int width = 0;
			foreach (Control ctrl in Controls)
			{
				if (ctrl.Visible)
					width = Math.Max(width, ctrl.Bottom);
			}
			width += 4;

			MinimumSize = new Size(MinimumSize.Width, width);
		}

		private void InitTabControl(List<int> curveVisualizationIndices, int curveIndexToSelect)
		{
			controlCurves.Clear();
			string title = (info.ViewMode == ViewMode.Spectrum) ? Resources.Spectrum : Resources.DataCycle;
			// Stops at the shorter of the two lists. Null entries are skipped, so a tab's position
			// can differ from the list index i that is passed to ControlSlaveCurve.
			for (int i = 0; i < Math.Min(settings.acSettings.slaveCurveSettingsList.Count, curveVisualizationIndices.Count); ++i)
			{
				if (settings.acSettings.slaveCurveSettingsList[i] != null)
				{
					int curveIndex = i;

					Crownwood.DotNetMagic.Controls.TabPage tabPage = new Crownwood.DotNetMagic.Controls.TabPage();

					// Gives, for example, the spectrum title followed by " 3" when the
					// visualization index is 3.
					string tabPageTitle = title + " " + curveVisualizationIndices[i];
					tabPage.Title = tabPageTitle;

					ControlSlaveCurve control = new ControlSlaveCurve(info, curveIndex, bAllowMainWindowStyles, settings);
					control.Dock = DockStyle.Fill;
					controlCurves.Add(control);
					tabPage.Controls.Add(control);
					tabControl.TabPages.Add(tabPage);
				}
			}

			// curveIndexToSelect counts tab positions; a value out of range leaves the default
			// selection in place.
			if (curveIndexToSelect >= 0 && curveIndexToSelect < tabControl.TabPages.Count)
				tabControl.SelectedIndex = curveIndexToSelect;
		}

		private void Adjust()
		{
			// The selection is saved before Items.Clear resets it, then restored after the two
			// localized items are added again. An index of -1 stays unselected.
			int idx = comboPosition.SelectedIndex;
			comboPosition.Items.Clear();
			comboPosition.Items.Add(Resources.Left);
			comboPosition.Items.Add(Resources.Right);
			comboPosition.SelectedIndex = idx;
		}

		#region IViewPropertyControl2 Members

		public void Selected()
		{
			selected = true;

			foreach (ControlSlaveCurve cntrl in controlCurves)
				cntrl.Selected();

			bDoNotLoadCurves = true;
			LoadProperties();
			bDoNotLoadCurves = false;
		}

		public void UnSelected()
		{
			foreach (ControlSlaveCurve cntrl in controlCurves)
				cntrl.UnSelected();

			bDoNotSaveCurves = true;
			SaveProperties();
			bDoNotSaveCurves = false;
			selected = false;
		}

		public void LoadProperties()
		{
			if (!selected)
				return;

			propertiesLoading = true;

			AxisValueSettings mySettings = settings.acSettings.slaveAxisValueSettings;
	
			// Casts enums straight to combo indices, so the order of the combo items must match
			// the order of the enum values.
			comboNotation.SelectedIndex = (int)mySettings.notation;
			comboPosition.SelectedIndex = (int)mySettings.prefPosition;

			radioMan.Checked = mySettings.scalingMode == ScalingMode.Manual;
			radioDynAuto.Checked = mySettings.scalingMode == ScalingMode.DynAuto;
			radioDynAutoInc.Checked = mySettings.scalingMode == ScalingMode.DynAutoInc;
			radioBasedOnMainwindow.Checked = mySettings.scalingMode == ScalingMode.BasedOnMainWindow;

			manualMinEditor.DynamicValue = mySettings.minManual;
			manualMaxEditor.DynamicValue = mySettings.maxManual;

			if (showingSpectrumSettings)
			{
				SpectrumSlaveAcSettings acSettings = settings.acSettings as SpectrumSlaveAcSettings;
				if (acSettings != null)
					this.cbShowEventsOnDynScale.Checked = acSettings.ShowEventsOnDynamicAutoscale;
			}

			if(bShowScaling)
			{
				radioScaleTypeDecibel.Checked = mySettings.scaleType == ScaleType.DecibelAmpl;
				radioScaleTypeLinear.Checked = mySettings.scaleType == ScaleType.Linear;
				radioScaleTypeLogarithmic.Checked = mySettings.scaleType == ScaleType.Logarithmic;
			}

			// Curve controls are loaded here only when the call doesn't come from Selected.
			if (!bDoNotLoadCurves)
			{
				foreach (ControlSlaveCurve control in controlCurves)
					control.LoadProperties();
			}

			propertiesLoading = false;
		}

		public void SaveProperties()
		{
			if (!selected)
				return;

			var mySettings = settings.acSettings.slaveAxisValueSettings;
			
			mySettings.notation = (Notation)comboNotation.SelectedIndex;
			mySettings.prefPosition = (Position)comboPosition.SelectedIndex;

			// If none of the first three radios is checked, the mode falls back to
			// BasedOnMainWindow.
			if (radioMan.Checked)
				mySettings.scalingMode = ScalingMode.Manual;
			else if (radioDynAuto.Checked)
				mySettings.scalingMode = ScalingMode.DynAuto;
			else if (radioDynAutoInc.Checked)
				mySettings.scalingMode = ScalingMode.DynAutoInc;
			else
				mySettings.scalingMode = ScalingMode.BasedOnMainWindow;

			mySettings.minManual = manualMinEditor.DynamicValue;
			mySettings.maxManual = manualMaxEditor.DynamicValue;

			if (showingSpectrumSettings)
			{
				SpectrumSlaveAcSettings acSettings = settings.acSettings as SpectrumSlaveAcSettings;
				if (acSettings != null)
					acSettings.ShowEventsOnDynamicAutoscale = this.cbShowEventsOnDynScale.Checked;
			}

			if(bShowScaling)
			{
				// Likewise, if neither Linear nor Decibel is checked, the scale type is saved as
				// Logarithmic.
				if (radioScaleTypeLinear.Checked)
					mySettings.scaleType = ScaleType.Linear;
				else if (radioScaleTypeDecibel.Checked)
					mySettings.scaleType = ScaleType.DecibelAmpl;
				else 
					mySettings.scaleType = ScaleType.Logarithmic;
			}

			if (!bDoNotSaveCurves)
			{
				foreach (ControlSlaveCurve control in controlCurves)
					control.SaveProperties();
			}
		}

		public void CancelProperties()
		{
		}

		public void CloseProperties()
		{
		}
		#endregion

		/// <summary>
		/// Rebuilds the position items whenever visibility changes, keeping the current selection.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			Adjust();
			base.OnVisibleChanged(e);
		}

		/// <summary>
		/// A user edit of either limit selects manual scaling; labels are refreshed even while
		/// loading.
		/// </summary>
		private void udManualMin_ValueChanged(object sender, EventArgs e)
		{
			if (!propertiesLoading)
				ChooseRadioMan();

			UpdateDecibelLabels();
        }

		private void udManualMin_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			UpdateDecibelLabels();
        }

		private void udManualMax_ValueChanged(object sender, EventArgs e)
		{
			if (!propertiesLoading)
				ChooseRadioMan();

            UpdateDecibelLabels();
        }

		private void udManualMax_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			UpdateDecibelLabels();
        }

		private void radioScaleType_CheckedChanged(object sender, EventArgs e)
		{
			if (propertiesLoading)
				return;

			UpdateDecibelLabels();
		}

		/// <summary>
		/// radioBasedOnMainwindow is not cleared here; checking radioMan relies on radio buttons in
		/// the same group box unchecking one another.
		/// </summary>
		private void ChooseRadioMan()
		{
			radioDynAuto.Checked = false;
			radioDynAutoInc.Checked = false;
			radioMan.Checked = true;
		}

		/// <summary>
		/// Finds the first non-null slave curve, looks up its CurveId in managerSettings, and
		/// treats the curve as single-sided only when it is an FFTCurveSettings whose component is
		/// Positive. Example: a static max of 100 on a two-sided curve gives 20·log10(100) = 40,
		/// shown as 40 followed by the decibel suffix; single-sided it gives 20.
		/// </summary>
		private void UpdateDecibelLabels()
		{
            bool singleSided = false;
            var firstCurve = settings.acSettings.slaveCurveSettingsList?.FirstOrDefault(x => x != null);
            if(firstCurve != null)
			{
				Guid calcId = firstCurve.CurveId;
                CurveSettings poss = managerSettings.acSettings.curveSettingsList.Find(x=> x.CurveId == calcId);
                if (poss != null && poss is FFTCurveSettings fftSettings)
                    singleSided = fftSettings.CalcSettings.Component == qualelia.FFT.Managed.FFTComponent.Positive;
            }
            double multiply = singleSided? 10 : 20;
            if (radioScaleTypeDecibel.Checked)
			{
				// Only a static, positive value has a logarithm here; a dynamic value or one ≤ 0
				// shows "-∞".
				if(manualMaxEditor.DynamicValue.IsStatic() && manualMaxEditor.DynamicValue.DefaultValue > 0)
					maxDecibel.Text = FormatDouble(multiply * Math.Log10(manualMaxEditor.DynamicValue.DefaultValue));
				else
					maxDecibel.Text = "-∞";

                if (manualMinEditor.DynamicValue.IsStatic() && manualMinEditor.DynamicValue.DefaultValue > 0)
                    minDecibel.Text = FormatDouble(multiply * Math.Log10(manualMinEditor.DynamicValue.DefaultValue));
                else
                    minDecibel.Text = "-∞";

                minDecibel.Text += " " + Resources.Decibel;
                maxDecibel.Text += " " + Resources.Decibel;
            }
			else
			{
				// For linear or logarithmic scaling both labels are emptied.
				maxDecibel.Text = "";
				minDecibel.Text = "";
            }

        }

		#region Dispose

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Component Designer generated code
		
		private System.Windows.Forms.RadioButton radioDynAutoInc;
		private System.Windows.Forms.RadioButton radioDynAuto;
		private System.Windows.Forms.Label lbMax;
		private System.Windows.Forms.Label lbMin;
		private System.Windows.Forms.RadioButton radioMan;
		private System.Windows.Forms.ComboBox comboNotation;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox gbType;
		private System.Windows.Forms.ComboBox comboPosition;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.GroupBox gbScalemode;
		/// <summary>
		/// After Init these fields point to disposed controls that are no longer in gbScalemode;
		/// only the editors are used.
		/// </summary>
		private FormattedNumericUpDown udManualMax;
		private FormattedNumericUpDown udManualMin;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox cbShowEventsOnDynScale;
		private Crownwood.DotNetMagic.Controls.TabControl tabControl;
		private RadioButton radioScaleTypeLogarithmic;
		private RadioButton radioScaleTypeDecibel;
		private Label label2;
		private RadioButton radioScaleTypeLinear;
		private System.ComponentModel.IContainer components;
		private RadioButton radioBasedOnMainwindow;
		private Label maxDecibel;
		private Label minDecibel;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlAxisValueSlave));
			this.radioDynAutoInc = new System.Windows.Forms.RadioButton();
			this.radioDynAuto = new System.Windows.Forms.RadioButton();
			this.lbMax = new System.Windows.Forms.Label();
			this.lbMin = new System.Windows.Forms.Label();
			this.radioMan = new System.Windows.Forms.RadioButton();
			this.comboNotation = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.gbType = new System.Windows.Forms.GroupBox();
			this.comboPosition = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.gbScalemode = new System.Windows.Forms.GroupBox();
			this.maxDecibel = new System.Windows.Forms.Label();
			this.minDecibel = new System.Windows.Forms.Label();
			this.radioBasedOnMainwindow = new System.Windows.Forms.RadioButton();
			this.cbShowEventsOnDynScale = new System.Windows.Forms.CheckBox();
			this.udManualMax = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.udManualMin = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioScaleTypeLogarithmic = new System.Windows.Forms.RadioButton();
			this.radioScaleTypeDecibel = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.radioScaleTypeLinear = new System.Windows.Forms.RadioButton();
			this.tabControl = new Crownwood.DotNetMagic.Controls.TabControl();
			this.gbType.SuspendLayout();
			this.gbScalemode.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.udManualMax)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.udManualMin)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioDynAutoInc
			// 
			resources.ApplyResources(this.radioDynAutoInc, "radioDynAutoInc");
			this.radioDynAutoInc.Name = "radioDynAutoInc";
			// 
			// radioDynAuto
			// 
			resources.ApplyResources(this.radioDynAuto, "radioDynAuto");
			this.radioDynAuto.Name = "radioDynAuto";
			// 
			// lbMax
			// 
			resources.ApplyResources(this.lbMax, "lbMax");
			this.lbMax.Name = "lbMax";
			// 
			// lbMin
			// 
			resources.ApplyResources(this.lbMin, "lbMin");
			this.lbMin.Name = "lbMin";
			// 
			// radioMan
			// 
			resources.ApplyResources(this.radioMan, "radioMan");
			this.radioMan.Name = "radioMan";
			// 
			// comboNotation
			// 
			this.comboNotation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboNotation, "comboNotation");
			this.comboNotation.Items.AddRange(new object[] {
            resources.GetString("comboNotation.Items"),
            resources.GetString("comboNotation.Items1"),
            resources.GetString("comboNotation.Items2")});
			this.comboNotation.Name = "comboNotation";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// gbType
			// 
			resources.ApplyResources(this.gbType, "gbType");
			this.gbType.Controls.Add(this.comboPosition);
			this.gbType.Controls.Add(this.label4);
			this.gbType.Controls.Add(this.label1);
			this.gbType.Controls.Add(this.comboNotation);
			this.gbType.Name = "gbType";
			this.gbType.TabStop = false;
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
			// gbScalemode
			// 
			resources.ApplyResources(this.gbScalemode, "gbScalemode");
			this.gbScalemode.Controls.Add(this.maxDecibel);
			this.gbScalemode.Controls.Add(this.minDecibel);
			this.gbScalemode.Controls.Add(this.radioBasedOnMainwindow);
			this.gbScalemode.Controls.Add(this.cbShowEventsOnDynScale);
			this.gbScalemode.Controls.Add(this.udManualMax);
			this.gbScalemode.Controls.Add(this.udManualMin);
			this.gbScalemode.Controls.Add(this.radioDynAuto);
			this.gbScalemode.Controls.Add(this.radioDynAutoInc);
			this.gbScalemode.Controls.Add(this.radioMan);
			this.gbScalemode.Controls.Add(this.lbMin);
			this.gbScalemode.Controls.Add(this.lbMax);
			this.gbScalemode.Name = "gbScalemode";
			this.gbScalemode.TabStop = false;
			// 
			// maxDecibel
			// 
			resources.ApplyResources(this.maxDecibel, "maxDecibel");
			this.maxDecibel.Name = "maxDecibel";
			// 
			// minDecibel
			// 
			resources.ApplyResources(this.minDecibel, "minDecibel");
			this.minDecibel.Name = "minDecibel";
			// 
			// radioBasedOnMainwindow
			// 
			resources.ApplyResources(this.radioBasedOnMainwindow, "radioBasedOnMainwindow");
			this.radioBasedOnMainwindow.Name = "radioBasedOnMainwindow";
			// 
			// cbShowEventsOnDynScale
			// 
			resources.ApplyResources(this.cbShowEventsOnDynScale, "cbShowEventsOnDynScale");
			this.cbShowEventsOnDynScale.Name = "cbShowEventsOnDynScale";
			this.cbShowEventsOnDynScale.UseVisualStyleBackColor = true;
			// 
			// udManualMax
			// 
			resources.ApplyResources(this.udManualMax, "udManualMax");
			this.udManualMax.Name = "udManualMax";
			this.udManualMax.Notation = qualelia.Utilities.Forms.NotationType.Standart;
			this.udManualMax.ValueChanged += new System.EventHandler(this.udManualMax_ValueChanged);
			this.udManualMax.Validating += new System.ComponentModel.CancelEventHandler(this.udManualMax_Validating);
			// 
			// udManualMin
			// 
			resources.ApplyResources(this.udManualMin, "udManualMin");
			this.udManualMin.Name = "udManualMin";
			this.udManualMin.Notation = qualelia.Utilities.Forms.NotationType.Standart;
			this.udManualMin.ValueChanged += new System.EventHandler(this.udManualMin_ValueChanged);
			this.udManualMin.Validating += new System.ComponentModel.CancelEventHandler(this.udManualMin_Validating);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.radioScaleTypeLogarithmic);
			this.groupBox1.Controls.Add(this.radioScaleTypeDecibel);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.radioScaleTypeLinear);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// radioScaleTypeLogarithmic
			// 
			resources.ApplyResources(this.radioScaleTypeLogarithmic, "radioScaleTypeLogarithmic");
			this.radioScaleTypeLogarithmic.Name = "radioScaleTypeLogarithmic";
			this.radioScaleTypeLogarithmic.TabStop = true;
			this.radioScaleTypeLogarithmic.UseVisualStyleBackColor = true;
			this.radioScaleTypeLogarithmic.CheckedChanged += new System.EventHandler(this.radioScaleType_CheckedChanged);
			// 
			// radioScaleTypeDecibel
			// 
			resources.ApplyResources(this.radioScaleTypeDecibel, "radioScaleTypeDecibel");
			this.radioScaleTypeDecibel.Name = "radioScaleTypeDecibel";
			this.radioScaleTypeDecibel.TabStop = true;
			this.radioScaleTypeDecibel.UseVisualStyleBackColor = true;
			this.radioScaleTypeDecibel.CheckedChanged += new System.EventHandler(this.radioScaleType_CheckedChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// radioScaleTypeLinear
			// 
			resources.ApplyResources(this.radioScaleTypeLinear, "radioScaleTypeLinear");
			this.radioScaleTypeLinear.Name = "radioScaleTypeLinear";
			this.radioScaleTypeLinear.TabStop = true;
			this.radioScaleTypeLinear.UseVisualStyleBackColor = true;
			this.radioScaleTypeLinear.CheckedChanged += new System.EventHandler(this.radioScaleType_CheckedChanged);
			// 
			// tabControl
			// 
			this.tabControl.AllowCtrlTab = false;
			this.tabControl.AllowDragReorder = false;
			this.tabControl.AllowDrop = false;
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Appearance = Crownwood.DotNetMagic.Controls.VisualAppearance.MultiDocument;
			this.tabControl.MediaPlayerDockSides = false;
			this.tabControl.Name = "tabControl";
			this.tabControl.OfficeDockSides = false;
			this.tabControl.ShowArrows = false;
			this.tabControl.ShowClose = false;
			this.tabControl.ShowDropSelect = false;
			this.tabControl.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
			this.tabControl.TextTips = true;
			// 
			// ControlAxisValueSlave
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.gbType);
			this.Controls.Add(this.gbScalemode);
			this.Name = "ControlAxisValueSlave";
			this.gbType.ResumeLayout(false);
			this.gbType.PerformLayout();
			this.gbScalemode.ResumeLayout(false);
			this.gbScalemode.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.udManualMax)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.udManualMin)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Zero returns "0". Magnitudes below 0.01 or from 1000 up use scientific form with 2 as
		/// the second argument. Otherwise pre is the count of digits before the decimal point,
		/// floored at 0, and 4 - pre is passed on.
		/// </summary>
		public string FormatDouble(double d)
		{
			if (d == 0)
				return "0";

			if (Math.Abs(d) < 0.01)
				return ScaleDouble.FormatScientific(d, 2);
			
			if (Math.Abs(d) >= 1000)
				return ScaleDouble.FormatScientific(d, 2);

			// For 40, log10 is about 1.6 and its ceiling is 2, so 2 is passed. For 0.5 the ceiling
			// is 0, so 4 is passed. For 100 the log is exactly 2, giving 2 rather than 1.
			int pre = Math.Max(0, (int)Math.Ceiling(Math.Log10(Math.Abs(d))));
			return ScaleDouble.FormatStandard(d, 4 - pre);
		}
	}

}
