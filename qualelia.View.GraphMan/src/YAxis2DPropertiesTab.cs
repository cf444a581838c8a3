/*
 * Edits a 2D Y-axis's settings, either for a stored preference object or for a live axis on a
 * graph. The constructor swaps the designer's placeholder text boxes for dynamic value editors.
 * LoadDatasource sets prefAxis, so it must run before SaveDatasource. LoadDatasource copies values
 * into the controls, and SaveDatasource writes them back into prefAxis. For a live axis,
 * SaveDatasource can also copy the result into the shared Preferences and switches the axis to
 * manual or auto scaling. The bIgnoreChanges flag stops loading the min/max editors from being
 * read as user input.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using qualelia.View.Utility;
using qualelia.Client.View;

namespace qualelia.View.GraphMan
{
	internal partial class YAxis2DPropertiesTab : UserControl, Common.IViewPropertiesNode, IViewPreferencesNodeWithHelp
	{
		public List<IViewPreferencesNode> Nodes { get; } = new List<IViewPreferencesNode>();

        public YAxis2DPropertiesTab(IViewHost host, bool bIsHDGraph)
        {
			this.InitializeComponent();
            this.bIsHDGraph = bIsHDGraph;
			YAxisPropertiesTab.InitializeDisplayMode(cbDisplayMode);
            // tbMin and tbMax are not created by InitializeComponent, so they must be assigned
            // here before use; each editor takes its placeholder's location, size and tab order.
            tbMin = ReplaceWithDynamicValueEditor(tbMinTemp, ChannelTreeFilter.AllYAxis, host);
			tbMin.ValueChanged += OnMinMaxValueChanged;
            tbMax = ReplaceWithDynamicValueEditor(tbMaxTemp, ChannelTreeFilter.AllYAxis, host);
			tbMax.ValueChanged += OnMinMaxValueChanged;

			// CheckedChanged fires only when the value changes, so the panel's starting enabled
			// state is set by hand here.
			pnlManualGrid.Enabled = rbManualscale.Checked;
			AutoSelectionHelper.Register(this.Controls);
        }

        /// <summary>
        /// The host is cast with as, so the editor gets null if the host does not implement
        /// IViewHost2. The placeholder must already have a parent, because it is removed from that
        /// parent and disposed.
        /// </summary>
        private static DynamicValueEditor ReplaceWithDynamicValueEditor(Control ctrl, ChannelTreeFilter filter, IViewHost host)
        {
            DynamicValueEditor editor = new DynamicValueEditor(host as IViewHost2, null);
            editor.Location = ctrl.Location;
            editor.Size = ctrl.Size;
            editor.TabIndex = ctrl.TabIndex;
            editor.Tree.Filter = filter;

            Control parent = ctrl.Parent;
            parent.Controls.Remove(ctrl);
            parent.Controls.Add(editor);
            ctrl.Dispose();
            return editor;
        }


		public void LoadDatasource(object datasource, bool bPreferences)
		{
			// Stays true until the end of loading, so setting tbMin and tbMax below does not force
			// rbManualscale on through OnMinMaxValueChanged.
			this.bIgnoreChanges = true;
			this.bPreferences = bPreferences;
			if (bPreferences)
			{
				yAxis = null;
				prefAxis = datasource as PrefYAxis2D;
				// Preference mode narrows the channel tree filter from AllYAxis, set in the
				// constructor, to YAxis.
				tbMin.Tree.Filter = ChannelTreeFilter.YAxis;
				tbMax.Tree.Filter = ChannelTreeFilter.YAxis;
			}
			else
			{
				// Outside preference mode the datasource must be a YAxis; otherwise yAxis is null
				// and the next line throws.
				yAxis = datasource as YAxis;
				prefAxis = yAxis.Config as PrefYAxis2D;
				yAxis.Manager?.UpdateChannelTreeProviders(tbMin.Tree);
				yAxis.Manager?.UpdateChannelTreeProviders(tbMax.Tree);

                Graph2D graph2D = yAxis.Graph as Graph2D;
                // The zone controls are hidden when the graph has a traverse channel, and nothing
                // here makes them visible again.
                if (graph2D != null && graph2D.HasTraverseChannel)
                {
                    label6.Visible = false;
                    label7.Visible = false;
                    label8.Visible = false;
                    spFirstZone.Visible = false;
                    spZoneWidth.Visible = false;
                }
			}

            if (prefAxis != null)
            {
				YAxisPropertiesTab.SetDisplayMode(cbDisplayMode, prefAxis.DisplayMode);
                // Values are clamped first because NumericUpDown.Value throws outside
                // Minimum..Maximum; for example, FirstZone 2e9 becomes 1e9 and ZoneWidth 0 becomes
                // 1.
                spFirstZone.Value = (decimal)Math.Min((double)spFirstZone.Maximum, Math.Max((double)spFirstZone.Minimum, prefAxis.FirstZone));
                spZoneWidth.Value = (decimal)Math.Min((double)spZoneWidth.Maximum, Math.Max((double)spZoneWidth.Minimum, prefAxis.ZoneWidth));

                rbAutoscale.Checked = prefAxis.ScaleMode == ScaleModeEnum.Auto;
                rbManualscale.Checked = prefAxis.ScaleMode == ScaleModeEnum.Manual;
                ckUseManual.Checked = prefAxis.UseManualTicks;
                tbManualRef.Text = prefAxis.ManualTickReference.ToString();
                tbManualMajor.Text = prefAxis.ManualTickMajorStep.ToString();
                // Clamped into the spinner's range, whose maximum the designer sets to 20, so a
                // stored 35 loads as 20.
                spManualMinor.Value = Math.Min(spManualMinor.Maximum, Math.Max(spManualMinor.Minimum, prefAxis.ManualTickNrMinor));

                radioColorCustom.Checked = prefAxis.UseCustomColor;
                radioColorAutomatic.Checked = !prefAxis.UseCustomColor;
                btColor.SelectedColor = prefAxis.CustomColor;
            }

			if (bPreferences)
            {
                if (prefAxis != null)
                {
                    tbMin.DynamicValue = prefAxis.ManualScaleMin;
                    tbMax.DynamicValue = prefAxis.ManualScaleMax;
                }
			}
			else
            {
                // With a manual scale that is a ScaleDouble, the clones get their default values
                // from its X (minimum) and Y (maximum), so the editors show the current range.
                if (yAxis.ScaleMode != ScaleModeEnum.Auto)
                {
                    ScaleDouble sd = yAxis.ManualScale as ScaleDouble;

                    PrefDynamicValue min = yAxis.DynamicMinConfig.Clone();
                    if (sd != null)
                        min.DefaultValue = sd.X;
                    tbMin.DynamicValue = min;

                    PrefDynamicValue max = yAxis.DynamicMaxConfig.Clone();
                    if (sd != null)
                        max.DefaultValue = sd.Y;
                    tbMax.DynamicValue = max;
				}
                else
                {
                    tbMin.DynamicValue = yAxis.DynamicMinConfig.Clone();
                    tbMax.DynamicValue = yAxis.DynamicMaxConfig.Clone();
                }
			}

            bIgnoreChanges = false;
		}


		/// <summary>
		/// In live-axis mode prefAxis is the axis's own Config, so these assignments change that
		/// object directly.
		/// </summary>
		public void SaveDatasource(bool bApplyToPreferences)
		{
			prefAxis.DisplayMode = YAxisPropertiesTab.GetDisplayMode(cbDisplayMode);

            Double dTemp;
            dTemp = Convert.ToDouble(spFirstZone.Value);
            prefAxis.FirstZone = dTemp;
            dTemp = Convert.ToDouble(spZoneWidth.Value);
            prefAxis.ZoneWidth = dTemp;

            prefAxis.ManualScaleMin = tbMin.DynamicValue;
            prefAxis.ManualScaleMax = tbMax.DynamicValue;

            if (rbAutoscale.Checked)
                prefAxis.ScaleMode = ScaleModeEnum.Auto;
            else
                prefAxis.ScaleMode = ScaleModeEnum.Manual;

            prefAxis.UseManualTicks = ckUseManual.Checked;
            // Unparsable text leaves the stored reference as it was; parsing uses the current
            // culture.
            if (Double.TryParse(tbManualRef.Text, out dTemp))
                prefAxis.ManualTickReference = dTemp;
            if (Double.TryParse(tbManualMajor.Text, out dTemp))
            {
                // A step of zero or less becomes 1, so "-5" saves as 1, while "abc" keeps the old
                // step.
                if (dTemp <= 0)
                    dTemp = 1;
                prefAxis.ManualTickMajorStep = dTemp;
            }
            prefAxis.ManualTickNrMinor = Convert.ToInt32(spManualMinor.Value);

            prefAxis.UseCustomColor = radioColorCustom.Checked;
            prefAxis.CustomColor = btColor.SelectedColor;

            // Only a live-axis edit is copied into the shared Preferences. The constructor flag
            // picks the HD slot or the normal slot.
            if (bApplyToPreferences && !bPreferences)
            {
                if (bIsHDGraph)
                {
                    Preferences.HdYAxis2D = prefAxis.Clone() as PrefYAxis2D;
                }
                else
                {
                    Preferences.YAxis2D = prefAxis.Clone() as PrefYAxis2D;
                }
            }

            if (yAxis != null)
            {
                // Lets the live axis apply the scale mode that was just saved.
                switch (prefAxis.ScaleMode)
                {
                    case ScaleModeEnum.Manual:
                        yAxis.EnableManualScale();
                        break;
                    case ScaleModeEnum.Auto:
                        yAxis.AutoScale();
                        break;
                }
			}
		}


		public string NodeName => DisplayName;
		public Image NodeImage => Image;
		public Control PreferencesControl => this;

		internal static string DisplayName => Properties.Resources.Recorder_YAxis2D;
		internal static Image Image => qualelia.View.GraphMan.Preferences.ImageList.Images[1];
        internal static string HelpTopic => "iPDA_Preferences_TrendView";
        /// <summary>
        /// The setter throws the value away, so the help topic always stays the fixed string.
        /// </summary>
        string IViewPreferencesNodeWithHelp.HelpTopic { get => HelpTopic; set => _ = value; }


        private bool bPreferences;
		private YAxis yAxis;
		private PrefYAxis2D prefAxis;
        private bool bIsHDGraph;
        private bool bIgnoreChanges;


        /// <summary>
        /// Editing either bound by hand implies a manual scale, so the manual option is selected.
        /// </summary>
        private void OnMinMaxValueChanged(object sender, CustomCombo.EventArgsValueChanged e)
        {
            if (bIgnoreChanges)
                return;
            rbManualscale.Checked = true;
        }
		private void rbManualscale_CheckedChanged(object sender, EventArgs e)
		{
			pnlManualGrid.Enabled = rbManualscale.Checked;
		}
		/// <summary>
		/// Turns the manual tick fields on or off together with the checkbox; this happens only
		/// when its checked state changes.
		/// </summary>
		private void ckUseManual_CheckedChanged(object sender, EventArgs e)
		{
			bool bEnabled = ckUseManual.Checked;
			label3.Enabled = bEnabled;
			tbManualRef.Enabled = bEnabled;
			label4.Enabled = bEnabled;
			tbManualMajor.Enabled = bEnabled;
			label5.Enabled = bEnabled;
			spManualMinor.Enabled = bEnabled;
		}
		/// <summary>
		/// Any mouse press on the colour button selects the custom colour option.
		/// </summary>
		private void BtColor_MouseDown(object sender, MouseEventArgs e)
		{
			radioColorCustom.Checked = true;
		}
	}
}
