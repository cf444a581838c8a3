/*
 * A property panel that edits one region item's ItemRegionSettings through two axis combo boxes,
 * four dynamic value editors, a colour button, an opacity track bar, a draw position field and a
 * name box. The constructor binds the combo boxes to the manager's two axis lists and swaps four
 * designer text boxes for DynValueEditor instances. LoadProperties copies the settings into the
 * controls and SaveProperties copies them back. The name, draw position and x-axis handlers write
 * to settings at once rather than waiting for SaveProperties. The bIsFirst flag is shared between
 * LoadProperties and the x-axis handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.View.Orbit.Properties;

namespace qualelia.View.Orbit.Dialogs
{
	internal class ControlRegion : UserControl, Utility.IViewPropertyControl, IControlItem
	{
		private readonly ManagerSettings managerSettings;
		private readonly DynValueEditor dynValueLeft;
		private readonly DynValueEditor dynValueRight;
		private readonly DynValueEditor dynValueTop;
		private readonly DynValueEditor dynValueBottom;
		private readonly ItemRegionSettings settings;
		/// <summary>
		/// Set true in the constructor and at the start of LoadProperties, and cleared only at the
		/// end of LoadProperties.
		/// </summary>
		private bool bIsFirst;

		public ControlRegion(ControlDialogInfo info, ManagerSettings managerSettings, ItemRegionSettings settings)
		{
			InitializeComponent();

			this.managerSettings = managerSettings;
			this.settings = settings;

			bIsFirst = true;
			cbxAxis.DataSource = managerSettings.abSettings.AxisSettingsList;
			cbyAxis.DataSource = managerSettings.acSettings.AxisSettingsList;
			cbxAxis.DropDownStyle = ComboBoxStyle.DropDownList;
			cbyAxis.DropDownStyle = ComboBoxStyle.DropDownList;

			// After these calls the designer fields tbBetweenWidth, tbAndWidth, tbTop and tbBottom
			// point at disposed controls that are no longer on the form.
			dynValueLeft = ReplaceWithDynamicValueEditor(tbBetweenWidth, info.Host);
			dynValueRight = ReplaceWithDynamicValueEditor(tbAndWidth, info.Host);
			dynValueTop = ReplaceWithDynamicValueEditor(tbTop, info.Host);
			dynValueBottom = ReplaceWithDynamicValueEditor(tbBottom, info.Host);

			rbFullWidth.Checked = true;
			rbFullHeight.Checked = true;

			numDrawPosition.Increment = 1;
			AutoSelectionHelper.Register(Controls);
		}

		/// <summary>
		/// Copies location, size, tab index and anchor so the editor takes the old control's place.
		/// The control must already have a parent. A host that is not IViewHost2 reaches the editor
		/// as null.
		/// </summary>
		private static DynValueEditor ReplaceWithDynamicValueEditor(Control ctrl, Client.View.IViewHost host)
		{
			var t = new DynValueEditor(host as Client.View.IViewHost2);
			t.Location = ctrl.Location;
			t.Size = ctrl.Size;
			t.TabIndex = ctrl.TabIndex;
			t.Anchor = ctrl.Anchor;
			var parent = ctrl.Parent;
			parent.Controls.Remove(ctrl);
			parent.Controls.Add(t);
			ctrl.Dispose();

			return t;
		}

		#region Interfaces
		public void LoadProperties()
		{
			bIsFirst = true;
			// Setting the source to null first forces a rebind, so axes added or removed since the
			// last load appear.
			cbxAxis.DataSource = null;
			cbxAxis.DataSource = managerSettings.abSettings.AxisSettingsList;
			cbyAxis.DataSource = null;
			cbyAxis.DataSource = managerSettings.acSettings.AxisSettingsList;

			// Clamps a stale index to the list, for example XAxis 5 with three axes becomes 2. An
			// empty list gives -1 and no selection is made.
			if (settings.XAxis > cbxAxis.Items.Count - 1)
				settings.XAxis = cbxAxis.Items.Count - 1;
			if(cbxAxis.Items.Count > 0)
				cbxAxis.SelectedIndex = settings.XAxis;

			if (settings.YAxis > cbyAxis.Items.Count - 1)
				settings.YAxis = cbyAxis.Items.Count - 1;

			if (cbyAxis.Items.Count > 0)
				cbyAxis.SelectedIndex = settings.YAxis;

			dynValueLeft.DynamicValue = settings.DynLeft;
			dynValueRight.DynamicValue = settings.DynRight;
			dynValueTop.DynamicValue = settings.DynTop;
			dynValueBottom.DynamicValue = settings.DynBottom;
			btnColor.SelectedColor = settings.Color;
			numDrawPosition.Value = settings.DrawPosition;
			trackbOpacity.Value = settings.Intensity;
			rbFullWidth.Checked = !settings.BindToTicks;
			rbWidthLimited.Checked = settings.BindToTicks;
			rbFullHeight.Checked = settings.FullHeight;
			rbHeightLimited.Checked = !settings.FullHeight;

			// Setting tbChangeName.Text raises TextChanged when the text differs, which rewrites
			// this caption with '&' escaped and notifies the parent form.
			gbOverview.Text = Resources.Region + " '" + settings.Name + "'";
			tbChangeName.Text = settings.Name;
			tTOpacity.SetToolTip(trackbOpacity, trackbOpacity.Value.ToString() + "%");
			bIsFirst = false;
		}

		public void SaveProperties()
		{
			settings.DynRight = dynValueRight.DynamicValue;
			settings.DynLeft = dynValueLeft.DynamicValue;
			settings.DynTop = dynValueTop.DynamicValue;
			settings.DynBottom = dynValueBottom.DynamicValue;
			settings.Color = btnColor.SelectedColor;
			// With an empty axis list the stored index falls back to 0.
			if (cbxAxis.Items.Count > 0)
				settings.XAxis = cbxAxis.SelectedIndex;
			else
				settings.XAxis = 0;
			if (cbyAxis.Items.Count > 0)
				settings.YAxis = cbyAxis.SelectedIndex;
			else
				settings.YAxis = 0;
			settings.DrawPosition = (int) numDrawPosition.Value;
			settings.Intensity = trackbOpacity.Value;
			// BindToTicks is the inverse of the full-width choice, matching how LoadProperties
			// sets the two radio buttons.
			settings.BindToTicks = !rbFullWidth.Checked;
			settings.FullHeight = rbFullHeight.Checked;
		}
		public void CancelProperties()
		{ }

		public void CloseProperties()
		{ }
		#endregion

		/// <summary>
		/// The name is written to settings immediately. '&amp;' is doubled because a group box
		/// caption treats a single '&amp;' as a mnemonic prefix.
		/// </summary>
		private void tbChangeName_TextChanged(object sender, EventArgs e)
		{
			settings.Name = tbChangeName.Text;
			gbOverview.Text = Resources.Region + " '" + settings.Name.Replace("&", "&&") + "'";
			FDPropertiesForm f = ParentForm as FDPropertiesForm;
			f?.UpdateItemNameOfSelectedNode();
		}

		private void cbxAxis_SelectedIndexChanged(object sender, EventArgs e)
		{
			var i = cbxAxis.SelectedIndex;
			// Until LoadProperties finishes, selection changes raised by data binding
			// must not overwrite the stored axis index.
			if (!bIsFirst)
				settings.XAxis = i;
			// SelectedIndex is -1 while the source is null or empty, so indexing is skipped.
			if (i < 0)
				return;
			// Valid because cbxAxis is bound to this same list.
			AxisBaseSettings abs = managerSettings.abSettings.AxisSettingsList[i];

			lbBaseRange.Text = String.Format(Resources.Range, abs.ManualMin, abs.ManualMax);
		}

		private void numDrawPosition_ValueChanged(object sender, EventArgs e)
		{
			settings.DrawPosition = (int) numDrawPosition.Value;
			FDPropertiesForm f = ParentForm as FDPropertiesForm;
			f?.UpdateItemNameOfSelectedNode();
		}

		private void trackbOpacity_Scroll(object sender, EventArgs e)
		{
			// Snaps to the nearest tick. For example 47 with TickFrequency 10 gives 4.7, rounded
			// to 5, so 50. Math.Round rounds halves to even, so 45 gives 40.
			int intensity = Convert.ToInt32(Math.Round((double) trackbOpacity.Value/trackbOpacity.TickFrequency));
			trackbOpacity.Value = intensity*trackbOpacity.TickFrequency;
			tTOpacity.SetToolTip(trackbOpacity, trackbOpacity.Value.ToString() + "%");
		}

		#region IControlItem Members

		/// <summary>
		/// Returns the same instance this panel edits, not a copy.
		/// </summary>
		public IItemSettings ItemSettings => settings;

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: opacity runs 0 to 100 in steps of 10 with a default of 80, and draw
		/// position runs from -100000 to 100000.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlRegion));
			this.lbColor = new System.Windows.Forms.Label();
			this.gbOverview = new System.Windows.Forms.GroupBox();
			this.gbHeight = new System.Windows.Forms.GroupBox();
			this.tbTop = new System.Windows.Forms.TextBox();
			this.tbBottom = new System.Windows.Forms.TextBox();
			this.rbHeightLimited = new System.Windows.Forms.RadioButton();
			this.cbyAxis = new System.Windows.Forms.ComboBox();
			this.lbValueAxis = new System.Windows.Forms.Label();
			this.rbFullHeight = new System.Windows.Forms.RadioButton();
			this.lbMinPosition = new System.Windows.Forms.Label();
			this.lbMaxPosition = new System.Windows.Forms.Label();
			this.gbWidth = new System.Windows.Forms.GroupBox();
			this.tbAndWidth = new System.Windows.Forms.TextBox();
			this.lbBaseRange = new System.Windows.Forms.Label();
			this.tbBetweenWidth = new System.Windows.Forms.TextBox();
			this.rbWidthLimited = new System.Windows.Forms.RadioButton();
			this.cbxAxis = new System.Windows.Forms.ComboBox();
			this.rbFullWidth = new System.Windows.Forms.RadioButton();
			this.lbBaseAxis = new System.Windows.Forms.Label();
			this.lbAnd = new System.Windows.Forms.Label();
			this.lbBetween = new System.Windows.Forms.Label();
			this.gbMisc = new System.Windows.Forms.GroupBox();
			this.btnColor = new qualelia.View.Utility.ButtonColorEdit();
			this.lbOpacity = new System.Windows.Forms.Label();
			this.trackbOpacity = new System.Windows.Forms.TrackBar();
			this.numDrawPosition = new qualelia.Utilities.Forms.ImmediateNumericUpDown();
			this.lbDrawPos = new System.Windows.Forms.Label();
			this.tbChangeName = new System.Windows.Forms.TextBox();
			this.lbName = new System.Windows.Forms.Label();
			this.tTOpacity = new System.Windows.Forms.ToolTip(this.components);
			this.gbOverview.SuspendLayout();
			this.gbHeight.SuspendLayout();
			this.gbWidth.SuspendLayout();
			this.gbMisc.SuspendLayout();
			((System.ComponentModel.ISupportInitialize) (this.trackbOpacity)).BeginInit();
			((System.ComponentModel.ISupportInitialize) (this.numDrawPosition)).BeginInit();
			this.SuspendLayout();
			// 
			// lbColor
			// 
			resources.ApplyResources(this.lbColor, "lbColor");
			this.lbColor.Name = "lbColor";
			// 
			// gbOverview
			// 
			resources.ApplyResources(this.gbOverview, "gbOverview");
			this.gbOverview.Controls.Add(this.gbHeight);
			this.gbOverview.Controls.Add(this.gbWidth);
			this.gbOverview.Controls.Add(this.gbMisc);
			this.gbOverview.Name = "gbOverview";
			this.gbOverview.TabStop = false;
			// 
			// gbHeight
			// 
			this.gbHeight.Controls.Add(this.tbTop);
			this.gbHeight.Controls.Add(this.tbBottom);
			this.gbHeight.Controls.Add(this.rbHeightLimited);
			this.gbHeight.Controls.Add(this.cbyAxis);
			this.gbHeight.Controls.Add(this.lbValueAxis);
			this.gbHeight.Controls.Add(this.rbFullHeight);
			this.gbHeight.Controls.Add(this.lbMinPosition);
			this.gbHeight.Controls.Add(this.lbMaxPosition);
			resources.ApplyResources(this.gbHeight, "gbHeight");
			this.gbHeight.Name = "gbHeight";
			this.gbHeight.TabStop = false;
			// 
			// tbTop
			// 
			resources.ApplyResources(this.tbTop, "tbTop");
			this.tbTop.Name = "tbTop";
			// 
			// tbBottom
			// 
			resources.ApplyResources(this.tbBottom, "tbBottom");
			this.tbBottom.Name = "tbBottom";
			// 
			// rbHeightLimited
			// 
			resources.ApplyResources(this.rbHeightLimited, "rbHeightLimited");
			this.rbHeightLimited.Name = "rbHeightLimited";
			this.rbHeightLimited.TabStop = true;
			this.rbHeightLimited.UseVisualStyleBackColor = true;
			// 
			// cbyAxis
			// 
			resources.ApplyResources(this.cbyAxis, "cbyAxis");
			this.cbyAxis.FormattingEnabled = true;
			this.cbyAxis.Name = "cbyAxis";
			// 
			// lbValueAxis
			// 
			resources.ApplyResources(this.lbValueAxis, "lbValueAxis");
			this.lbValueAxis.Name = "lbValueAxis";
			// 
			// rbFullHeight
			// 
			resources.ApplyResources(this.rbFullHeight, "rbFullHeight");
			this.rbFullHeight.Name = "rbFullHeight";
			this.rbFullHeight.TabStop = true;
			this.rbFullHeight.UseVisualStyleBackColor = true;
			// 
			// lbMinPosition
			// 
			resources.ApplyResources(this.lbMinPosition, "lbMinPosition");
			this.lbMinPosition.Name = "lbMinPosition";
			// 
			// lbMaxPosition
			// 
			resources.ApplyResources(this.lbMaxPosition, "lbMaxPosition");
			this.lbMaxPosition.Name = "lbMaxPosition";
			// 
			// gbWidth
			// 
			this.gbWidth.Controls.Add(this.tbAndWidth);
			this.gbWidth.Controls.Add(this.lbBaseRange);
			this.gbWidth.Controls.Add(this.tbBetweenWidth);
			this.gbWidth.Controls.Add(this.rbWidthLimited);
			this.gbWidth.Controls.Add(this.cbxAxis);
			this.gbWidth.Controls.Add(this.rbFullWidth);
			this.gbWidth.Controls.Add(this.lbBaseAxis);
			this.gbWidth.Controls.Add(this.lbAnd);
			this.gbWidth.Controls.Add(this.lbBetween);
			resources.ApplyResources(this.gbWidth, "gbWidth");
			this.gbWidth.Name = "gbWidth";
			this.gbWidth.TabStop = false;
			// 
			// tbAndWidth
			// 
			resources.ApplyResources(this.tbAndWidth, "tbAndWidth");
			this.tbAndWidth.Name = "tbAndWidth";
			// 
			// lbBaseRange
			// 
			resources.ApplyResources(this.lbBaseRange, "lbBaseRange");
			this.lbBaseRange.Name = "lbBaseRange";
			// 
			// tbBetweenWidth
			// 
			resources.ApplyResources(this.tbBetweenWidth, "tbBetweenWidth");
			this.tbBetweenWidth.Name = "tbBetweenWidth";
			// 
			// rbWidthLimited
			// 
			resources.ApplyResources(this.rbWidthLimited, "rbWidthLimited");
			this.rbWidthLimited.Name = "rbWidthLimited";
			this.rbWidthLimited.TabStop = true;
			this.rbWidthLimited.UseVisualStyleBackColor = true;
			// 
			// cbxAxis
			// 
			resources.ApplyResources(this.cbxAxis, "cbxAxis");
			this.cbxAxis.FormattingEnabled = true;
			this.cbxAxis.Name = "cbxAxis";
			this.cbxAxis.SelectedIndexChanged += new System.EventHandler(this.cbxAxis_SelectedIndexChanged);
			// 
			// rbFullWidth
			// 
			resources.ApplyResources(this.rbFullWidth, "rbFullWidth");
			this.rbFullWidth.Name = "rbFullWidth";
			this.rbFullWidth.TabStop = true;
			this.rbFullWidth.UseVisualStyleBackColor = true;
			// 
			// lbBaseAxis
			// 
			resources.ApplyResources(this.lbBaseAxis, "lbBaseAxis");
			this.lbBaseAxis.Name = "lbBaseAxis";
			// 
			// lbAnd
			// 
			resources.ApplyResources(this.lbAnd, "lbAnd");
			this.lbAnd.Name = "lbAnd";
			// 
			// lbBetween
			// 
			resources.ApplyResources(this.lbBetween, "lbBetween");
			this.lbBetween.Name = "lbBetween";
			// 
			// gbMisc
			// 
			this.gbMisc.Controls.Add(this.btnColor);
			this.gbMisc.Controls.Add(this.lbOpacity);
			this.gbMisc.Controls.Add(this.trackbOpacity);
			this.gbMisc.Controls.Add(this.numDrawPosition);
			this.gbMisc.Controls.Add(this.lbDrawPos);
			this.gbMisc.Controls.Add(this.tbChangeName);
			this.gbMisc.Controls.Add(this.lbName);
			this.gbMisc.Controls.Add(this.lbColor);
			resources.ApplyResources(this.gbMisc, "gbMisc");
			this.gbMisc.Name = "gbMisc";
			this.gbMisc.TabStop = false;
			// 
			// btnColor
			// 
			this.btnColor.AllowTransparant = false;
			this.btnColor.DifferentColors = false;
			resources.ApplyResources(this.btnColor, "btnColor");
			this.btnColor.Name = "btnColor";
			this.btnColor.SelectedColor = System.Drawing.Color.FromArgb(((int) (((byte) (255)))), ((int) (((byte) (255)))), ((int) (((byte) (255)))));
			this.btnColor.UseVisualStyleBackColor = true;
			// 
			// lbOpacity
			// 
			resources.ApplyResources(this.lbOpacity, "lbOpacity");
			this.lbOpacity.Name = "lbOpacity";
			// 
			// trackbOpacity
			// 
			resources.ApplyResources(this.trackbOpacity, "trackbOpacity");
			this.trackbOpacity.LargeChange = 10;
			this.trackbOpacity.Maximum = 100;
			this.trackbOpacity.Name = "trackbOpacity";
			this.trackbOpacity.SmallChange = 10;
			this.trackbOpacity.TickFrequency = 10;
			this.trackbOpacity.Value = 80;
			this.trackbOpacity.Scroll += new System.EventHandler(this.trackbOpacity_Scroll);
			// 
			// numDrawPosition
			// 
			resources.ApplyResources(this.numDrawPosition, "numDrawPosition");
			this.numDrawPosition.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
			this.numDrawPosition.Minimum = new decimal(new int[] {
            100000,
            0,
            0,
            -2147483648});
			this.numDrawPosition.Name = "numDrawPosition";
			this.numDrawPosition.ValueChanged += new System.EventHandler(this.numDrawPosition_ValueChanged);
			// 
			// lbDrawPos
			// 
			resources.ApplyResources(this.lbDrawPos, "lbDrawPos");
			this.lbDrawPos.Name = "lbDrawPos";
			// 
			// tbChangeName
			// 
			resources.ApplyResources(this.tbChangeName, "tbChangeName");
			this.tbChangeName.Name = "tbChangeName";
			this.tbChangeName.TextChanged += new System.EventHandler(this.tbChangeName_TextChanged);
			// 
			// lbName
			// 
			resources.ApplyResources(this.lbName, "lbName");
			this.lbName.Name = "lbName";
			// 
			// ControlRegion
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gbOverview);
			this.Name = "ControlRegion";
			this.gbOverview.ResumeLayout(false);
			this.gbHeight.ResumeLayout(false);
			this.gbHeight.PerformLayout();
			this.gbWidth.ResumeLayout(false);
			this.gbWidth.PerformLayout();
			this.gbMisc.ResumeLayout(false);
			this.gbMisc.PerformLayout();
			((System.ComponentModel.ISupportInitialize) (this.trackbOpacity)).EndInit();
			((System.ComponentModel.ISupportInitialize) (this.numDrawPosition)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Owns the tooltip, which Dispose releases through this container.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private Label lbColor;
		private GroupBox gbOverview;
		private GroupBox gbMisc;
		private Label lbDrawPos;
		private TextBox tbChangeName;
		private Label lbName;
		private qualelia.Utilities.Forms.ImmediateNumericUpDown numDrawPosition;
		private Label lbOpacity;
		private TrackBar trackbOpacity;
		private ToolTip tTOpacity;
		private qualelia.View.Utility.ButtonColorEdit btnColor;
		private GroupBox gbHeight;
		private TextBox tbBottom;
		private TextBox tbTop;
		private Label lbValueAxis;
		private ComboBox cbyAxis;
		private Label lbMaxPosition;
		private Label lbMinPosition;
		private RadioButton rbHeightLimited;
		private RadioButton rbFullHeight;
		private GroupBox gbWidth;
		private RadioButton rbWidthLimited;
		private RadioButton rbFullWidth;
		private Label lbBaseRange;
		private TextBox tbAndWidth;
		private TextBox tbBetweenWidth;
		private Label lbBaseAxis;
		private ComboBox cbxAxis;
		private Label lbBetween;
		private Label lbAnd;
	}
}
