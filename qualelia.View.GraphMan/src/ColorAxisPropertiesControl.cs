/*
 * Edits the settings of a color axis, either a stand-alone PrefColorAxis from the preferences or
 * the PrefColorAxis that a live ColorAxis holds as its Config. LoadDatasource copies that object
 * into the controls and SaveDatasource writes the controls back into the same object. In live mode
 * SaveDatasource can also store a clone as the global color-axis preference. The constructor swaps
 * two placeholder text boxes for dynamic value editors, and after loading, any edit in them forces
 * manual scale. ValidateData compares the live axis color positions with the colors the axis
 * actually produces and lets the user reject a mismatch.
 */
using DevExpress.XtraEditors;
using qualelia.Client.View;
using qualelia.Logging;
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace qualelia.View.GraphMan
{
	/// <summary>
	/// Summary description for ColorAxisPropertiesControl.
	/// </summary>
	class ColorAxisPropertiesControl : UserControl, Common.IViewPropertiesValidateNode, IViewPreferencesNodeWithHelp
	{
		/// <summary>
		/// Created in the constructor in place of tbMinTemp and tbMaxTemp. Their names "ManualMin"
		/// and "ManualMax" let OnMinMaxValueChanged tell the two editors apart.
		/// </summary>
		private readonly DynamicValueEditor tbMin;
		private readonly DynamicValueEditor tbMax;

		/// <summary>
		/// Chooses which global preference SaveDatasource overwrites: Preferences.HdColorAxis when
		/// true, Preferences.ColorAxis when false.
		/// </summary>
		private bool bIsHDGraph;
		/// <summary>
		/// True when a preferences object is edited directly. In that mode yAxis is null and the
		/// manual min/max controls are hidden.
		/// </summary>
		private bool bPreferences;

		/// <summary>
		/// Null in preferences mode. prefAxis is the object both load and save work on; in live
		/// mode it is yAxis.Config.
		/// </summary>
		private ColorAxis yAxis;
		private PrefColorAxis prefAxis;
		/// <summary>
		/// Built in LoadDatasource around a clone of the color list. Edits stay in the clone until
		/// SaveDatasource assigns colorCtrl.List to prefAxis.
		/// </summary>
		private ColorListCtrl colorCtrl;
		/// <summary>
		/// Stays false while LoadDatasource fills the controls, so that editor changes made by
		/// loading do not switch the dialog to manual scale.
		/// </summary>
		private bool bInteractive;

        public List<IViewPreferencesNode> Nodes { get; } = new List<IViewPreferencesNode>();

        private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbDisplayMode;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.RadioButton rbAutoscale;
		private System.Windows.Forms.RadioButton rbManualscale;
		private System.Windows.Forms.TextBox tbMinTemp;
		private System.Windows.Forms.TextBox tbMaxTemp;
		private System.Windows.Forms.RadioButton rbDynAutoscale;
		private System.Windows.Forms.RadioButton rbDynAutoIncrOnly;
		private System.Windows.Forms.Label lbMin;
		private System.Windows.Forms.Label lbMax;
		private System.Windows.Forms.Panel pnlColors;
		private System.Windows.Forms.Label lbColors;
		private System.Windows.Forms.Button btMapColors;

        private System.Windows.Forms.Panel pnlManualGrid;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.CheckBox ckUseManual;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbManualMajor;
        private System.Windows.Forms.TextBox tbManualRef;
        private System.Windows.Forms.NumericUpDown spManualMinor;

        /// <summary>
        /// InitializeComponent must run first, because the editor swap needs the placeholder text
        /// boxes to exist and to sit in a parent.
        /// </summary>
        public ColorAxisPropertiesControl(IViewHost host, bool bIsHDGraph)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.bIsHDGraph = bIsHDGraph;

			YAxisPropertiesTab.InitializeDisplayMode(cbDisplayMode);

			// After this call tbMinTemp is removed and disposed. The name given here is the key
			// that OnMinMaxValueChanged switches on.
			tbMin = ReplaceWithDynamicValueEditor(tbMinTemp, ChannelTreeFilter.Numerical, host, "ManualMin");
			tbMin.ValueChanged += OnMinMaxValueChanged;
			tbMax = ReplaceWithDynamicValueEditor(tbMaxTemp, ChannelTreeFilter.Numerical, host, "ManualMax");
			tbMax.ValueChanged += OnMinMaxValueChanged;

			// Runs after both swaps, so Controls already holds the new editors and not the
			// disposed placeholders.
			AutoSelectionHelper.Register(Controls);

        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Puts a DynamicValueEditor in the same parent with the same location, size, anchor and
		/// tab index, then disposes the original. ctrl must already have a parent. host is passed
		/// on as IViewHost2, which gives null when host does not implement that interface.
		/// </summary>
		private static DynamicValueEditor ReplaceWithDynamicValueEditor(Control ctrl, ChannelTreeFilter filter, IViewHost host, string name)
		{
			DynamicValueEditor ctrlNew = new DynamicValueEditor(host as IViewHost2);
			ctrlNew.Location = ctrl.Location;
			ctrlNew.Size = ctrl.Size;
			ctrlNew.Anchor = ctrl.Anchor;
			ctrlNew.TabIndex = ctrl.TabIndex;
			ctrlNew.Tree.Filter = filter;
			ctrlNew.Name = name;
			var parent = ctrl.Parent;
			parent.Controls.Remove(ctrl);
			parent.Controls.Add(ctrlNew);
			ctrl.Dispose();

			return ctrlNew;
		}

		public void LoadDatasource(object datasource, bool bPreferences)
		{
			bInteractive = false;
			this.bPreferences = bPreferences;
			if (bPreferences)
			{
				yAxis = null;
				prefAxis = datasource as PrefColorAxis;
			}
			else
			{
				yAxis = datasource as ColorAxis;
				// In live mode datasource must be a ColorAxis, because the result is dereferenced
				// without a null check.
				prefAxis = yAxis.Config as PrefColorAxis;

                // Both channel trees are updated only when the axis has a manager.
                yAxis.Manager?.UpdateChannelTreeProviders(tbMin.Tree);
                yAxis.Manager?.UpdateChannelTreeProviders(tbMax.Tree);
            }

			YAxisPropertiesTab.SetDisplayMode(cbDisplayMode, prefAxis.DisplayMode);
		
			// Only three modes are set here. The manual radio button is set further down, and only
			// in live mode.
			rbAutoscale.Checked = (prefAxis.ScaleMode == ScaleModeEnum.Auto);
			rbDynAutoscale.Checked = (prefAxis.ScaleMode == ScaleModeEnum.DynamicAuto);
			rbDynAutoIncrOnly.Checked = (prefAxis.ScaleMode == ScaleModeEnum.DynamicAutoIncrOnly);

			ckUseManual.Checked = prefAxis.UseManualTicks;
            tbManualRef.Text = prefAxis.ManualTickReference.ToString();
            tbManualMajor.Text = prefAxis.ManualTickMajorStep.ToString();
            // Clamps the stored count into the spinner range. For example, 25 with Maximum 20
            // shows 20, and a value below Minimum shows Minimum.
            spManualMinor.Value = Math.Min(spManualMinor.Maximum, Math.Max(spManualMinor.Minimum, prefAxis.ManualTickNrMinor));

            colorCtrl = new ColorListCtrl(prefAxis.ColorList.Clone());
			colorCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			pnlColors.Controls.Add(colorCtrl);

			lbColors.Visible = true;
			pnlColors.Visible = true;
			// Preferences mode hides the manual min/max inputs, the manual radio button and the
			// map button, and always enables the tick grid panel.
			if (bPreferences)
			{
				rbManualscale.Checked = false;
				rbManualscale.Visible = false;
				tbMin.Visible = false;
				tbMax.Visible = false;
				lbMin.Visible = false;
				lbMax.Visible = false;
				btMapColors.Visible = false;
                pnlManualGrid.Enabled = true;
            }
			else
			{
				// Clones, so editing does not change the axis min/max configs. SaveDatasource
				// later writes these values to prefAxis.ManualScaleMin and ManualScaleMax.
				tbMin.DynamicValue = yAxis.DynamicMinConfig.Clone();
				tbMax.DynamicValue = yAxis.DynamicMaxConfig.Clone();
				rbManualscale.Checked = (prefAxis.ScaleMode == ScaleModeEnum.Manual);
                pnlManualGrid.Enabled = (prefAxis.ScaleMode == ScaleModeEnum.Manual);

                // Starts the color control with the range taken from its own list.
                colorCtrl.SetRange(colorCtrl.List.Min, colorCtrl.List.Max);
			}
			// Turned on only after every control is filled; see bInteractive.
			bInteractive = true;
		}

		public void SaveDatasource(bool bApplyToPreferences)
		{			
			prefAxis.DisplayMode = YAxisPropertiesTab.GetDisplayMode(cbDisplayMode);
			// If none of the first three buttons is checked, the mode falls through to
			// DynamicAutoIncrOnly.
			if(rbAutoscale.Checked)
				prefAxis.ScaleMode = ScaleModeEnum.Auto;
			else if (rbManualscale.Checked)
				prefAxis.ScaleMode = ScaleModeEnum.Manual;
			else if (rbDynAutoscale.Checked)
				prefAxis.ScaleMode = ScaleModeEnum.DynamicAuto;
			else
				prefAxis.ScaleMode = ScaleModeEnum.DynamicAutoIncrOnly;

            prefAxis.UseManualTicks = ckUseManual.Checked;

            // Text that does not parse in the current culture leaves the stored value unchanged.
            if (double.TryParse(tbManualRef.Text, out double refval))
                prefAxis.ManualTickReference = refval;
            if (double.TryParse(tbManualMajor.Text, out double major))
            {
                // A step of zero or less is stored as 1, so "0" or "-5" both save as 1.
                if (major <= 0)
                    major = 1;
                prefAxis.ManualTickMajorStep = major;
            }

            prefAxis.ManualTickNrMinor = Convert.ToInt32(spManualMinor.Value);

            if (colorCtrl != null)
                prefAxis.ColorList = colorCtrl.List;
			// Manual min/max are written only in live mode, since the editors are hidden and unset
			// in preferences mode.
			if (yAxis != null)
			{
				prefAxis.ManualScaleMin = tbMin.DynamicValue;
				prefAxis.ManualScaleMax = tbMax.DynamicValue;
			}
            // Only a live axis edit is copied into the global preferences. Preferences mode
            // already edits the preference object itself.
            if (bApplyToPreferences && !bPreferences)
            {
                if(bIsHDGraph)
                    Preferences.HdColorAxis = prefAxis.Clone();
                else
                    Preferences.ColorAxis = prefAxis.Clone();
            }

            // Runs after all fields are written, so the axis switches to manual scale with the
            // saved values.
            if(yAxis != null && prefAxis.ScaleMode == ScaleModeEnum.Manual)
                yAxis.EnableManualScale();
		}

		/// <summary>
		/// Returns true in preferences mode or when positions are off. Otherwise, for each position
		/// inside [X, Y], it asks the axis for the color at the relative position and collects
		/// indexes whose color differs. Example: X=0, Y=100, position 25 gives relPos 0.25.
		/// </summary>
		public bool ValidateData()
		{
			if (yAxis == null || !yAxis.ColorList.UsePositions)
				return true;

			List<int> wrongZones = new List<int>();
			ColorList colors = yAxis.ColorList;
			double min = yAxis.X;
			double max = yAxis.Y;
			double range = max - min;
			for (int i = 0; i < colors.Positions.Count; i++)
			{
				// Positions outside the axis range are skipped, not reported.
				if (colors.Positions[i] < min || colors.Positions[i] > max)
					continue;
				double relPos = (colors.Positions[i] - min) / range;
				if (yAxis.GetColor(relPos) != colors.Colors[i].ToArgb())
					wrongZones.Add(i);
			}

			if (wrongZones.Count <= 0)
				return true;

			StringBuilder sb = new StringBuilder();
			// The second argument is the value span per color; for example, a range of 100 with 5
			// colors gives 20.
			sb.AppendFormat(Properties.Resources.ColorValidateIntro + "\r\n", yAxis.GetNrColors(), range / yAxis.GetNrColors());
			foreach (int idx in wrongZones)
			{
				// The last position has no following bound, so it is counted as wrong but not
				// listed as a zone.
				if (idx < colors.Positions.Count - 1)
					sb.AppendFormat(Properties.Resources.ColorValidateZones + "\r\n", colors.Positions[idx], colors.Positions[idx + 1]);
			}
			sb.Append(Properties.Resources.ColorValidateEnd);

			// Answering Yes makes validation fail; No accepts the data as it is.
			if (MessageBox.Show(sb.ToString(), lbColors.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
				return false;
			return true;
		}

		/// <summary>
		/// Runs on both check and uncheck. Positions are enabled only while neither editor uses a
		/// channel and manual scale is checked.
		/// </summary>
		private void rbManualscale_CheckedChanged(object sender, System.EventArgs e)
		{
			// Returns early while either editor has no value, which also leaves the tick grid
			// panel unchanged.
			if (tbMin.DynamicValue == null || tbMax.DynamicValue == null) return;

			SetManualScaleControls(!tbMin.DynamicValue.UseChannel && !tbMax.DynamicValue.UseChannel);
			
		    pnlManualGrid.Enabled = bPreferences || rbManualscale.Checked;

        }

		/// <summary>
		/// Spreads the color list over the two editors' default values. It does nothing if either
		/// value is NaN or infinite.
		/// </summary>
		private void btMapColors_Click(object sender, System.EventArgs e)
		{
			if (colorCtrl == null) return;
			float fMin = Convert.ToSingle(tbMin.DynamicValue.DefaultValue);
			float fMax = Convert.ToSingle(tbMax.DynamicValue.DefaultValue);
			if (fMin.IsNaNOrInfinity() || fMax.IsNaNOrInfinity()) return;
			colorCtrl.SetRange(fMin, fMax);
		}

		/// <summary>
		/// Reacts only after loading. Any edit selects manual scale. Positions are disabled when
		/// the new text starts with "[" or when the other editor uses a channel.
		/// </summary>
		private void OnMinMaxValueChanged(object sender, CustomCombo.EventArgsValueChanged e)
		{
			if (!bInteractive) return;
			// Checking the button here can also fire rbManualscale_CheckedChanged.
			rbManualscale.Checked = true;
			bool bConstant = e.NewValue.StartsWith("[");

			bool bDynConstant = false;
			Control ctrl = sender as Control;
			if (ctrl != null)
			{
				switch (ctrl.Name)
				{
					// Each editor looks at the opposite editor's channel use, matched through the
					// names set in the constructor.
					case "ManualMax":
						if (tbMin.DynamicValue != null)
						{
							bDynConstant = tbMin.DynamicValue.UseChannel;
						}
						break;

					case "ManualMin":
						if (tbMax.DynamicValue != null)
						{
							bDynConstant = tbMax.DynamicValue.UseChannel;
						}
						break;

				}
				SetManualScaleControls(!(bConstant || bDynConstant));
			}
		}

		/// <summary>
		/// Positions and the map button are enabled only when the values are constant and manual
		/// scale is checked. Without a color control the button stays disabled.
		/// </summary>
		private void SetManualScaleControls(bool bDynValuesConstant)
		{
			bool bRes = bDynValuesConstant && rbManualscale.Checked;
			if (colorCtrl != null)
			{
				colorCtrl.UsePositions = bRes;
				btMapColors.Enabled = bRes;
			}
			else
			{
				btMapColors.Enabled = false;
			}
		}

		/// <summary>
		/// Enables the tick inputs to match the check box. LoadDatasource triggers this only when
		/// the loaded value differs from the current one.
		/// </summary>
		private void ckUseManual_CheckedChanged(object sender, EventArgs e)
		{
			label3.Enabled = ckUseManual.Checked;
			label4.Enabled = ckUseManual.Checked;
			label5.Enabled = ckUseManual.Checked;
			tbManualRef.Enabled = ckUseManual.Checked;
			tbManualMajor.Enabled = ckUseManual.Checked;
			spManualMinor.Enabled = ckUseManual.Checked;
		}

        public string NodeName { get => Properties.Resources.Recorder_ColorAxis; }

		public Image NodeImage { get => Preferences.ImageList.Images[8]; }

        public Control PreferencesControl { get => this; }

        /// <summary>
        /// The setter discards its value, so the topic is always the fixed one below.
        /// </summary>
        string IViewPreferencesNodeWithHelp.HelpTopic
        {
            get { return HelpTopic; }
            set { }
        }

        internal static string HelpTopic { get => "iPDA_Preferences_TrendView"; }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorAxisPropertiesControl));
			this.label1 = new System.Windows.Forms.Label();
			this.cbDisplayMode = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.rbAutoscale = new System.Windows.Forms.RadioButton();
			this.rbManualscale = new System.Windows.Forms.RadioButton();
			this.lbMin = new System.Windows.Forms.Label();
			this.lbMax = new System.Windows.Forms.Label();
			this.tbMinTemp = new System.Windows.Forms.TextBox();
			this.tbMaxTemp = new System.Windows.Forms.TextBox();
			this.rbDynAutoscale = new System.Windows.Forms.RadioButton();
			this.rbDynAutoIncrOnly = new System.Windows.Forms.RadioButton();
			this.pnlColors = new System.Windows.Forms.Panel();
			this.lbColors = new System.Windows.Forms.Label();
			this.btMapColors = new System.Windows.Forms.Button();
            this.pnlManualGrid = new System.Windows.Forms.Panel();
            this.label5 = new System.Windows.Forms.Label();
            this.ckUseManual = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tbManualMajor = new System.Windows.Forms.TextBox();
            this.tbManualRef = new System.Windows.Forms.TextBox();
            this.spManualMinor = new System.Windows.Forms.NumericUpDown();
            this.pnlManualGrid.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spManualMinor)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cbDisplayMode
            // 
            resources.ApplyResources(this.cbDisplayMode, "cbDisplayMode");
            this.cbDisplayMode.Items.AddRange(new object[] {
            resources.GetString("cbDisplayMode.Items"),
            resources.GetString("cbDisplayMode.Items1"),
            resources.GetString("cbDisplayMode.Items2")});
            this.cbDisplayMode.Name = "cbDisplayMode";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // rbAutoscale
            // 
            resources.ApplyResources(this.rbAutoscale, "rbAutoscale");
            this.rbAutoscale.Name = "rbAutoscale";
            // 
            // rbManualscale
            // 
            resources.ApplyResources(this.rbManualscale, "rbManualscale");
            this.rbManualscale.Name = "rbManualscale";
            this.rbManualscale.CheckedChanged += new System.EventHandler(this.rbManualscale_CheckedChanged);
            // 
            // lbMin
            // 
            resources.ApplyResources(this.lbMin, "lbMin");
            this.lbMin.Name = "lbMin";
            // 
            // lbMax
            // 
            resources.ApplyResources(this.lbMax, "lbMax");
            this.lbMax.Name = "lbMax";
            // 
            // tbMinTemp
            // 
            resources.ApplyResources(this.tbMinTemp, "tbMinTemp");
            this.tbMinTemp.Name = "tbMinTemp";
            // 
            // tbMaxTemp
            // 
            resources.ApplyResources(this.tbMaxTemp, "tbMaxTemp");
            this.tbMaxTemp.Name = "tbMaxTemp";
            // 
            // rbDynAutoscale
            // 
            resources.ApplyResources(this.rbDynAutoscale, "rbDynAutoscale");
            this.rbDynAutoscale.Name = "rbDynAutoscale";
            // 
            // rbDynAutoIncrOnly
            // 
            resources.ApplyResources(this.rbDynAutoIncrOnly, "rbDynAutoIncrOnly");
            this.rbDynAutoIncrOnly.Name = "rbDynAutoIncrOnly";
            // 
            // pnlColors
            // 
            resources.ApplyResources(this.pnlColors, "pnlColors");
            this.pnlColors.Name = "pnlColors";
            // 
            // lbColors
            // 
            resources.ApplyResources(this.lbColors, "lbColors");
            this.lbColors.Name = "lbColors";
            // 
            // btMapColors
            // 
            resources.ApplyResources(this.btMapColors, "btMapColors");
            this.btMapColors.Name = "btMapColors";
            this.btMapColors.UseVisualStyleBackColor = true;
            this.btMapColors.Click += new System.EventHandler(this.btMapColors_Click);
            // 
            // pnlManualGrid
            // 
            this.pnlManualGrid.Controls.Add(this.label5);
            this.pnlManualGrid.Controls.Add(this.ckUseManual);
            this.pnlManualGrid.Controls.Add(this.label4);
            this.pnlManualGrid.Controls.Add(this.label3);
            this.pnlManualGrid.Controls.Add(this.tbManualMajor);
            this.pnlManualGrid.Controls.Add(this.tbManualRef);
            this.pnlManualGrid.Controls.Add(this.spManualMinor);
            resources.ApplyResources(this.pnlManualGrid, "pnlManualGrid");
            this.pnlManualGrid.Name = "pnlManualGrid";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // ckUseManual
            // 
            resources.ApplyResources(this.ckUseManual, "ckUseManual");
            this.ckUseManual.Name = "ckUseManual";
            this.ckUseManual.UseVisualStyleBackColor = true;
            this.ckUseManual.CheckedChanged += new System.EventHandler(this.ckUseManual_CheckedChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tbManualMajor
            // 
            resources.ApplyResources(this.tbManualMajor, "tbManualMajor");
            this.tbManualMajor.Name = "tbManualMajor";
            // 
            // tbManualRef
            // 
            resources.ApplyResources(this.tbManualRef, "tbManualRef");
            this.tbManualRef.Name = "tbManualRef";
            // 
            // spManualMinor
            // 
            resources.ApplyResources(this.spManualMinor, "spManualMinor");
            this.spManualMinor.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.spManualMinor.Name = "spManualMinor";
            // 
            // ColorAxisPropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btMapColors);
            this.Controls.Add(this.pnlColors);
            this.Controls.Add(this.lbColors);
            this.Controls.Add(this.tbMinTemp);
            this.Controls.Add(this.rbDynAutoIncrOnly);
            this.Controls.Add(this.rbDynAutoscale);
            this.Controls.Add(this.tbMaxTemp);
            this.Controls.Add(this.lbMax);
            this.Controls.Add(this.lbMin);
            this.Controls.Add(this.rbManualscale);
            this.Controls.Add(this.rbAutoscale);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbDisplayMode);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pnlManualGrid);
            this.Name = "ColorAxisPropertiesControl";
            this.pnlManualGrid.ResumeLayout(false);
            this.pnlManualGrid.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spManualMinor)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
