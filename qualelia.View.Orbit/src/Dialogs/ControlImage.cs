/*
 * A property page that edits one image item's ItemImageSettings: name, draw position, fill style,
 * size mode with manual width and height, location, opacity and whether the item is saved in the
 * layout. LoadProperties fills the controls from the settings, and SaveProperties writes them
 * back; SaveProperties also runs whenever the control loses focus. Name and draw position are
 * written as soon as they change. Each such change asks a parent FDPropertiesForm to refresh the
 * selected tree node's text.
 */
using qualelia.View.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace qualelia.View.Orbit.Dialogs
{
	class ControlImage : UserControl, IViewPropertyControl , IControlItem
	{
		#region members

		private readonly ManagerSettings settings;
		/// <summary>
		/// The item being edited; LoadProperties, SaveProperties and the change handlers all read
		/// and write this one object, which ItemSettings also exposes.
		/// </summary>
		private readonly ItemImageSettings imageSettings;
		private readonly ControlDialogInfo info;

		private IContainer components;
		private GroupBox gbGeneral;
		private Label lbImage;
		private Button btnImage;
		private TextBox tbImage;
		private TextBox tbName;
		private Label lbName;
		private Label lbDrawPos;
		private ComboBox cbFill;
		private Label lbFill;
		private GroupBox gbSize;
		private Label lbHeight;
		private Label lbWidth;
		private qualelia.Utilities.Forms.FormattedNumericUpDown numHeight;
		private qualelia.Utilities.Forms.FormattedNumericUpDown numWidth;
		private RadioButton rbManualSize;
		private RadioButton rbOrigSize;
		private RadioButton rbToChart;
		private qualelia.Utilities.Forms.FormattedNumericUpDown numYPos;
		private qualelia.Utilities.Forms.FormattedNumericUpDown numXPos;
		private Label lbYPosition;
		private Label lbXPosition;
		private GroupBox gbOverview;
		private qualelia.Utilities.Forms.ImmediateNumericUpDown numDrawPosition;
		private Label lbOpacity;
		private TrackBar trackbOpacity;
		private ToolTip tTOpacity;
		private GroupBox gbImage;
		private Panel pnlManual;
		private Label lbPosition;
		private Panel pnlLocation;
		private CheckBox ckSaveInLayout;
		private Label label1;
		#endregion

		#region constructor

		public ControlImage(ControlDialogInfo info, ManagerSettings managerSettings, ItemImageSettings imageSettings)
		{
			InitializeComponent();
			// Runs after InitializeComponent, so these ranges replace the designer's; for example,
			// draw position narrows from ±100000 to ±1000.
			InitnumUpDown();
			this.settings = managerSettings;
			this.imageSettings = imageSettings;
			this.info = info;
			AutoSelectionHelper.Register(Controls);
		}
		#endregion

		private void InitnumUpDown()
		{
			//draw position
			numDrawPosition.Minimum = -1000;
			numDrawPosition.Maximum = 1000;
			numDrawPosition.Increment = Decimal.One;
			//width
			numWidth.Maximum = 5000;
			numWidth.Minimum = 1;
			numWidth.Increment = Decimal.One;
			//height
			numHeight.Maximum = 5000;
			numHeight.Minimum = 1;
			numHeight.Increment = Decimal.One;
			//x position
			numXPos.Maximum = 5000;
			numXPos.Minimum = 0;
			numXPos.Increment = Decimal.One;
			//y position
			numYPos.Maximum = 5000;
			numYPos.Minimum = 0;
			numYPos.Increment = Decimal.One;
		}
		#region IPropertyControl Members

		public void LoadProperties()
		{
			// The combo index and the FillStyle value are cast directly to each other, here and in
			// SaveProperties, so the item order must match the enum order.
			cbFill.SelectedIndex = (int)imageSettings.FillStyle;
			//add image name to groupbox overview
			gbOverview.Text = Properties.Resources.Image + " '" + imageSettings.Name + "'";

			//general
			tbName.Text = imageSettings.Name;

			//size
			if (imageSettings.SizeMode == SizeMode.Enlarge)
				rbToChart.Checked = true;
			else if (imageSettings.SizeMode == SizeMode.Original)
				rbOrigSize.Checked = true;
			else if (imageSettings.SizeMode == SizeMode.Manual)
				rbManualSize.Checked = true;

			// Stored scaled values go into the spinners without clamping, so they must lie within
			// the ranges set in InitnumUpDown: 1–5000 for sizes and 0–5000 for positions.
			numHeight.Value = (decimal)imageSettings.ScaledHeight.ActualValue;
			numWidth.Value = (decimal)imageSettings.ScaledWidth.ActualValue;
			numXPos.Value = (decimal)imageSettings.ScaledX_Position.ActualValue;
			numYPos.Value = (decimal)imageSettings.ScaledY_Position.ActualValue;

			//image
			tbImage.Text = imageSettings.PathItemImage;

			//overview
			numDrawPosition.Value = (decimal)imageSettings.DrawPosition;
			trackbOpacity.Value = imageSettings.Intensity;
			tTOpacity.SetToolTip(trackbOpacity,trackbOpacity.Value.ToString() + "%");
			ckSaveInLayout.Checked = imageSettings.SaveInLayout;
		}

		public void SaveProperties()
		{
			//fill style
			imageSettings.FillStyle = (FillStyle)cbFill.SelectedIndex;
			
			//image
			imageSettings.PathItemImage = tbImage.Text;

			//overview
			imageSettings.DrawPosition = (int)numDrawPosition.Value;

			//size
			if (rbToChart.Checked)
				imageSettings.SizeMode = SizeMode.Enlarge;
			else if (rbOrigSize.Checked)
				imageSettings.SizeMode = SizeMode.Original;
			else if (rbManualSize.Checked)
			{
				// Width and height are written only in manual mode; for the other modes the stored
				// sizes stay as they were.
				imageSettings.SizeMode = SizeMode.Manual;
				imageSettings.ScaledWidth.ActualValue = (int)numWidth.Value;
				imageSettings.ScaledHeight.ActualValue = (int)numHeight.Value;
			}

			// Position is saved in every mode, including Enlarge, where the location fields are
			// disabled.
			imageSettings.ScaledX_Position.ActualValue = (int)numXPos.Value;
			imageSettings.ScaledY_Position.ActualValue = (int)numYPos.Value;

			imageSettings.Intensity = trackbOpacity.Value;
			imageSettings.SaveInLayout = ckSaveInLayout.Checked;
		}

		public void CancelProperties()
		{
		}

		public void CloseProperties()
		{	
		}
		#endregion

		#region Events
		private void btnImage_Click(object sender, EventArgs e)
		{
			// The dialog opens at the current path; the chosen file only updates tbImage until
			// SaveProperties stores it.
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Multiselect = false;
			ofd.FileName = tbImage.Text;
			if (ofd.ShowDialog(this) == DialogResult.OK)
				tbImage.Text = ofd.FileName;
			ofd.Dispose();	
		}

		//save all properties
		private void ControlImage_Leave(object sender, EventArgs e)
		{
			// Commits the edits when focus leaves the page, without waiting for the dialog's own
			// save.
			SaveProperties();
		}
					
		private void tbName_TextChanged(object sender, EventArgs e)
		{
			imageSettings.Name = tbName.Text;
			// Doubles '&' in the caption so the group box shows a literal ampersand instead of
			// treating it as a mnemonic.
			gbOverview.Text = Properties.Resources.Image + " '" + imageSettings.Name.Replace("&", "&&") + "'";

			//update node text
			FDPropertiesForm form = ParentForm as FDPropertiesForm;
			// The tree node text is refreshed only when the page is hosted in an FDPropertiesForm.
			if (form != null)
				form.UpdateItemNameOfSelectedNode();
		}

		private void rbManualSize_CheckedChanged(object sender, EventArgs e)
		{
			// Shared by all three size radio buttons: location is editable in Original and Manual
			// modes, and width and height only in Manual.
			bool enable = !rbToChart.Checked;
			pnlLocation.Enabled = enable;
			lbPosition.Enabled = enable;
			pnlManual.Enabled = rbManualSize.Checked;
		}

		private void tbImage_TextChanged(object sender, EventArgs e)
		{
		}
		
		private void numDrawPosition_ValueChanged(object sender, EventArgs e)
		{
			imageSettings.DrawPosition = (int)numDrawPosition.Value;
			
			FDPropertiesForm form = ParentForm as FDPropertiesForm;
			if (form != null)
				form.UpdateItemNameOfSelectedNode();
		}

		private void trackbOpacity_Scroll(object sender, EventArgs e)
		{
			//make sure value is 0, 10, 20, ... 100
			int value = Convert.ToInt32(Math.Round((double)(trackbOpacity.Value / trackbOpacity.TickFrequency)));
			trackbOpacity.Value = value * trackbOpacity.TickFrequency;

			//update tooltip
			tTOpacity.SetToolTip(trackbOpacity, trackbOpacity.Value.ToString() + "%");
		}

		private void cbFill_SelectedIndexChanged(object sender, EventArgs e)
		{
			//FillImageOnly
			bool enable = cbFill.SelectedIndex == 2;
			lbOpacity.Enabled = enable;
			trackbOpacity.Enabled = enable;
		}
		#endregion

		#region IControlItem Members

		public IItemSettings ItemSettings
		{
			get { return imageSettings; }
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout; the opacity trackbar runs from 0 to 100 in steps of 10 and starts at
		/// 80.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ControlImage));
			this.gbGeneral = new GroupBox();
			this.numDrawPosition = new qualelia.Utilities.Forms.ImmediateNumericUpDown();
			this.lbDrawPos = new Label();
			this.tbName = new TextBox();
			this.lbName = new Label();
			this.lbOpacity = new Label();
			this.trackbOpacity = new TrackBar();
			this.cbFill = new ComboBox();
			this.lbFill = new Label();
			this.lbImage = new Label();
			this.btnImage = new Button();
			this.tbImage = new TextBox();
			this.lbYPosition = new Label();
			this.lbXPosition = new Label();
			this.gbSize = new GroupBox();
			this.lbPosition = new Label();
			this.label1 = new Label();
			this.rbManualSize = new RadioButton();
			this.pnlLocation = new Panel();
			this.numYPos = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.numXPos = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.rbOrigSize = new RadioButton();
			this.rbToChart = new RadioButton();
			this.pnlManual = new Panel();
			this.lbHeight = new Label();
			this.lbWidth = new Label();
			this.numWidth = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.numHeight = new qualelia.Utilities.Forms.FormattedNumericUpDown();
			this.gbOverview = new GroupBox();
			this.gbImage = new GroupBox();
			this.ckSaveInLayout = new CheckBox();
			this.tTOpacity = new ToolTip(this.components);
			this.gbGeneral.SuspendLayout();
			((ISupportInitialize)(this.numDrawPosition)).BeginInit();
			((ISupportInitialize)(this.trackbOpacity)).BeginInit();
			this.gbSize.SuspendLayout();
			this.pnlLocation.SuspendLayout();
			((ISupportInitialize)(this.numYPos)).BeginInit();
			((ISupportInitialize)(this.numXPos)).BeginInit();
			this.pnlManual.SuspendLayout();
			((ISupportInitialize)(this.numWidth)).BeginInit();
			((ISupportInitialize)(this.numHeight)).BeginInit();
			this.gbOverview.SuspendLayout();
			this.gbImage.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbGeneral
			// 
			this.gbGeneral.Controls.Add(this.numDrawPosition);
			this.gbGeneral.Controls.Add(this.lbDrawPos);
			this.gbGeneral.Controls.Add(this.tbName);
			this.gbGeneral.Controls.Add(this.lbName);
			resources.ApplyResources(this.gbGeneral, "gbGeneral");
			this.gbGeneral.Name = "gbGeneral";
			this.gbGeneral.TabStop = false;
			// 
			// numDrawPosition
			// 
			resources.ApplyResources(this.numDrawPosition, "numDrawPosition");
			this.numDrawPosition.Maximum = new decimal(new int[] { 100000, 0, 0, 0 });
			this.numDrawPosition.Minimum = new decimal(new int[] { 100000, 0, 0, -2147483648 });
			this.numDrawPosition.Name = "numDrawPosition";
			this.numDrawPosition.ValueChanged += new EventHandler(this.numDrawPosition_ValueChanged);
			// 
			// lbDrawPos
			// 
			resources.ApplyResources(this.lbDrawPos, "lbDrawPos");
			this.lbDrawPos.Name = "lbDrawPos";
			// 
			// tbName
			// 
			resources.ApplyResources(this.tbName, "tbName");
			this.tbName.Name = "tbName";
			this.tbName.TextChanged += new EventHandler(this.tbName_TextChanged);
			// 
			// lbName
			// 
			resources.ApplyResources(this.lbName, "lbName");
			this.lbName.Name = "lbName";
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
			this.trackbOpacity.Scroll += new EventHandler(this.trackbOpacity_Scroll);
			// 
			// cbFill
			// 
			this.cbFill.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbFill.FormattingEnabled = true;
			this.cbFill.Items.AddRange(new object[] {
				resources.GetString("cbFill.Items"),
				resources.GetString("cbFill.Items1"),
				resources.GetString("cbFill.Items2")});
			resources.ApplyResources(this.cbFill, "cbFill");
			this.cbFill.Name = "cbFill";
			this.cbFill.SelectedIndexChanged += new EventHandler(this.cbFill_SelectedIndexChanged);
			// 
			// lbFill
			// 
			resources.ApplyResources(this.lbFill, "lbFill");
			this.lbFill.Name = "lbFill";
			// 
			// lbImage
			// 
			resources.ApplyResources(this.lbImage, "lbImage");
			this.lbImage.Name = "lbImage";
			// 
			// btnImage
			// 
			resources.ApplyResources(this.btnImage, "btnImage");
			this.btnImage.Name = "btnImage";
			this.btnImage.UseVisualStyleBackColor = true;
			this.btnImage.Click += new EventHandler(this.btnImage_Click);
			// 
			// tbImage
			// 
			resources.ApplyResources(this.tbImage, "tbImage");
			this.tbImage.Name = "tbImage";
			this.tbImage.TextChanged += new EventHandler(this.tbImage_TextChanged);
			// 
			// lbYPosition
			// 
			resources.ApplyResources(this.lbYPosition, "lbYPosition");
			this.lbYPosition.Name = "lbYPosition";
			// 
			// lbXPosition
			// 
			resources.ApplyResources(this.lbXPosition, "lbXPosition");
			this.lbXPosition.Name = "lbXPosition";
			// 
			// gbSize
			// 
			this.gbSize.Controls.Add(this.lbPosition);
			this.gbSize.Controls.Add(this.label1);
			this.gbSize.Controls.Add(this.lbOpacity);
			this.gbSize.Controls.Add(this.cbFill);
			this.gbSize.Controls.Add(this.rbManualSize);
			this.gbSize.Controls.Add(this.pnlLocation);
			this.gbSize.Controls.Add(this.rbOrigSize);
			this.gbSize.Controls.Add(this.rbToChart);
			this.gbSize.Controls.Add(this.lbFill);
			this.gbSize.Controls.Add(this.pnlManual);
			this.gbSize.Controls.Add(this.trackbOpacity);
			resources.ApplyResources(this.gbSize, "gbSize");
			this.gbSize.Name = "gbSize";
			this.gbSize.TabStop = false;
			// 
			// lbPosition
			// 
			resources.ApplyResources(this.lbPosition, "lbPosition");
			this.lbPosition.Name = "lbPosition";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// rbManualSize
			// 
			resources.ApplyResources(this.rbManualSize, "rbManualSize");
			this.rbManualSize.Name = "rbManualSize";
			this.rbManualSize.TabStop = true;
			this.rbManualSize.UseVisualStyleBackColor = true;
			this.rbManualSize.CheckedChanged += new EventHandler(this.rbManualSize_CheckedChanged);
			// 
			// pnlLocation
			// 
			this.pnlLocation.Controls.Add(this.lbXPosition);
			this.pnlLocation.Controls.Add(this.lbYPosition);
			this.pnlLocation.Controls.Add(this.numYPos);
			this.pnlLocation.Controls.Add(this.numXPos);
			resources.ApplyResources(this.pnlLocation, "pnlLocation");
			this.pnlLocation.Name = "pnlLocation";
			// 
			// numYPos
			// 
			resources.ApplyResources(this.numYPos, "numYPos");
			this.numYPos.Name = "numYPos";
			this.numYPos.Notation = qualelia.Utilities.Forms.NotationType.Integer;
			// 
			// numXPos
			// 
			resources.ApplyResources(this.numXPos, "numXPos");
			this.numXPos.Name = "numXPos";
			this.numXPos.Notation = qualelia.Utilities.Forms.NotationType.Integer;
			// 
			// rbOrigSize
			// 
			resources.ApplyResources(this.rbOrigSize, "rbOrigSize");
			this.rbOrigSize.Name = "rbOrigSize";
			this.rbOrigSize.TabStop = true;
			this.rbOrigSize.UseVisualStyleBackColor = true;
			this.rbOrigSize.CheckedChanged += new EventHandler(this.rbManualSize_CheckedChanged);
			// 
			// rbToChart
			// 
			resources.ApplyResources(this.rbToChart, "rbToChart");
			this.rbToChart.Name = "rbToChart";
			this.rbToChart.TabStop = true;
			this.rbToChart.UseVisualStyleBackColor = true;
			this.rbToChart.CheckedChanged += new EventHandler(this.rbManualSize_CheckedChanged);
			// 
			// pnlManual
			// 
			this.pnlManual.Controls.Add(this.lbHeight);
			this.pnlManual.Controls.Add(this.lbWidth);
			this.pnlManual.Controls.Add(this.numWidth);
			this.pnlManual.Controls.Add(this.numHeight);
			resources.ApplyResources(this.pnlManual, "pnlManual");
			this.pnlManual.Name = "pnlManual";
			// 
			// lbHeight
			// 
			resources.ApplyResources(this.lbHeight, "lbHeight");
			this.lbHeight.Name = "lbHeight";
			// 
			// lbWidth
			// 
			resources.ApplyResources(this.lbWidth, "lbWidth");
			this.lbWidth.Name = "lbWidth";
			// 
			// numWidth
			// 
			resources.ApplyResources(this.numWidth, "numWidth");
			this.numWidth.Name = "numWidth";
			this.numWidth.Notation = qualelia.Utilities.Forms.NotationType.Integer;
			// 
			// numHeight
			// 
			resources.ApplyResources(this.numHeight, "numHeight");
			this.numHeight.Name = "numHeight";
			this.numHeight.Notation = qualelia.Utilities.Forms.NotationType.Integer;
			// 
			// gbOverview
			// 
			resources.ApplyResources(this.gbOverview, "gbOverview");
			this.gbOverview.Controls.Add(this.gbSize);
			this.gbOverview.Controls.Add(this.gbImage);
			this.gbOverview.Controls.Add(this.gbGeneral);
			this.gbOverview.Name = "gbOverview";
			this.gbOverview.TabStop = false;
			// 
			// gbImage
			// 
			this.gbImage.Controls.Add(this.ckSaveInLayout);
			this.gbImage.Controls.Add(this.tbImage);
			this.gbImage.Controls.Add(this.btnImage);
			this.gbImage.Controls.Add(this.lbImage);
			resources.ApplyResources(this.gbImage, "gbImage");
			this.gbImage.Name = "gbImage";
			this.gbImage.TabStop = false;
			// 
			// ckSaveInLayout
			// 
			resources.ApplyResources(this.ckSaveInLayout, "ckSaveInLayout");
			this.ckSaveInLayout.Name = "ckSaveInLayout";
			this.ckSaveInLayout.UseVisualStyleBackColor = true;
			// 
			// ControlImage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.gbOverview);
			this.Name = "ControlImage";
			this.Leave += new EventHandler(this.ControlImage_Leave);
			this.gbGeneral.ResumeLayout(false);
			this.gbGeneral.PerformLayout();
			((ISupportInitialize)(this.numDrawPosition)).EndInit();
			((ISupportInitialize)(this.trackbOpacity)).EndInit();
			this.gbSize.ResumeLayout(false);
			this.gbSize.PerformLayout();
			this.pnlLocation.ResumeLayout(false);
			this.pnlLocation.PerformLayout();
			((ISupportInitialize)(this.numYPos)).EndInit();
			((ISupportInitialize)(this.numXPos)).EndInit();
			this.pnlManual.ResumeLayout(false);
			this.pnlManual.PerformLayout();
			((ISupportInitialize)(this.numWidth)).EndInit();
			((ISupportInitialize)(this.numHeight)).EndInit();
			this.gbOverview.ResumeLayout(false);
			this.gbImage.ResumeLayout(false);
			this.gbImage.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
