/*
 * A settings page for the FFT view with check boxes, axis-alignment combo boxes, colour buttons
 * and font editors. LoadProperties copies the shared ManagerSettings into the controls, and
 * SavePropertiesInternal copies them back into whatever settings objects it is given. The selected
 * and loaded flags decide when loading and saving are allowed, so Selected must run before either
 * does anything. Some edits skip that round trip: the alignment combos and the palette buttons
 * write straight into the live settings as soon as they change.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using qualelia.View;
using qualelia.View.Utility;
using qualelia.Client.View;
using qualelia.View.FFT.Properties;

namespace qualelia.View.FFT.Dialogs
{
	internal class ControlVisuals : UserControl, IViewPropertyControl2, IApplyToPreferencesControl
	{
		/// <summary>
		/// Builds the designer layout, then swaps in controls the designer cannot produce. Three
		/// rows of palette buttons are generated from the colour pools, and the appearance group is
		/// resized to fit them.
		/// </summary>
		public ControlVisuals(ControlDialogInfo info, ManagerSettings settings)
		{
			InitializeComponent();
			this.info = info;

			#region Replace dummy comboboxes

			// The designer combos are placeholders; the replacements list Orientation values. Both
			// share one handler.
			comboAlignBase = LocalizableCombobox.ReplaceControlWithLocalizableCombobox (this.comboAlignBaseDummy,typeof(Orientation));
			((ComboBox)comboAlignBase).SelectedIndexChanged += new System.EventHandler(this.comboAlign_SelectedIndexChanged);

			comboAlignValue = LocalizableCombobox.ReplaceControlWithLocalizableCombobox (this.comboAlignValueDummy,typeof(Orientation));
			((ComboBox)comboAlignValue).SelectedIndexChanged += new System.EventHandler(this.comboAlign_SelectedIndexChanged);
			#endregion

			// One colour dialog is shared by every colour button. The five designer buttons start
			// with a null dialog and are given this one below.
			colorDialog = StandardColorDialog.GetInstance();
			edFontAxes = CreateGenericEdit(tbFontAxes);
			edFontLegend = CreateGenericEdit(tbFontLegend);
			edFontLabel = CreateGenericEdit(tbFontLabel);
			btnColorEdits = new List<ButtonColorEdit>();
			btnColorMarkersEdits = new List<ButtonColorEdit>();
			btnColorBandsEdits = new List<ButtonColorEdit>();

			int posx = tbFontAxes.Location.X;
			// Starts the first palette row so that a 25-pixel button is centred on the
			// signal-colours label.
			int posy = lblSignalColors.Location.Y + lblSignalColors.Size.Height / 2 - 12;
			SetColorButtons(settings.resourceSettings.colorPool, posx, posy, btnColor_Click, btnColorEdits);
			posy += 80;
			SetColorButtons(settings.resourceSettings.colorPoolMarkers, posx, posy, btnColorMarkers_Click, btnColorMarkersEdits);
			posy += 80;
			SetColorButtons(settings.resourceSettings.colorPoolBands, posx, posy, btnColorBands_Click, btnColorBandsEdits);
			// Sizes the group to the last band button. This assumes colorPoolBands is not empty;
			// with zero entries the index is -1 and an exception is thrown.
			gbAppearance.Height = btnColorBandsEdits[btnColorBandsEdits.Count-1].Bottom + 6;
			this.MinimumSize = new System.Drawing.Size(this.MinimumSize.Width, gbAppearance.Bottom + 2);
			
			this.info = info;
			this.settings = settings;

			btnColorChart.ColorDialog = colorDialog;
			btnColorFore.ColorDialog = colorDialog;
			btnColorGrid.ColorDialog = colorDialog;
			btnColorMarkers.ColorDialog = colorDialog;
			btnColorBack.ColorDialog = colorDialog;

			// In Cycle mode the first alignment label and the first flip box are relabelled as the
			// base axis.
			if (info.ViewMode == FFTView.ViewMode.Cycle)
			{
				label1.Text = Resources.BaseAxis + ":";
				checkFlipBase.Text = Resources.FlipBaseAxis;
			}

			AutoSelectionHelper.Register(Controls);
		}

		/// <summary>
		/// Puts a font editor where a designer text box was, copying its location, anchor and size.
		/// The text box is then detached from its parent, so only the editor is shown.
		/// </summary>
		private static GenericValueEditor CreateGenericEdit(TextBox tb)
		{
			var editor = new GenericValueEditor(typeof(Font));
			editor.Location = tb.Location;
			editor.Anchor = tb.Anchor;
			editor.Size = tb.Size;

			tb.Parent.Controls.Add(editor);
			tb.Parent = null;

			return editor;
		}

		/// <summary>
		/// Adds one button per pool entry, eight to a row, 50 pixels apart across and 30 down. For
		/// example, i = 10 gives column 2 and row 1, so the button sits at posx+100, posy+30. Tag
		/// keeps the pool index that the load, save and click code use.
		/// </summary>
		private void SetColorButtons(Color[] colorPool, int posx, int posy, EventHandler btnColor_ClickEventHandler, List<ButtonColorEdit> btnColorEdits)
		{
			EventHandler handler = btnColor_ClickEventHandler;
			for (int i = 0; i < colorPool.Length; i++)
			{
				ButtonColorEdit btnColorEdit = new ButtonColorEdit ();
				btnColorEdit.ColorDialog = colorDialog;
				btnColorEdit.Tag = i;
				btnColorEdit.TabIndex = 5+i;
				btnColorEdit.Size = new System.Drawing.Size(25, 25);
				btnColorEdit.Location = new System.Drawing.Point(posx + (i%8)*50, posy + (i/8)*(25+5));
				btnColorEdits.Add(btnColorEdit);
				gbAppearance.Controls.Add(btnColorEdit);
				btnColorEdit.Click += handler;
			}
		}

		private ControlDialogInfo info;
		private ManagerSettings settings;
		private readonly List<qualelia.View.Utility.ButtonColorEdit> btnColorEdits;
		private readonly List<qualelia.View.Utility.ButtonColorEdit> btnColorMarkersEdits;
		private readonly List<qualelia.View.Utility.ButtonColorEdit> btnColorBandsEdits;
		private readonly GenericValueEditor edFontAxes;
		private readonly GenericValueEditor edFontLegend;
		private readonly GenericValueEditor edFontLabel;
		private readonly ColorDialog colorDialog;
		private readonly LocalizableCombobox comboAlignBase;
		private readonly LocalizableCombobox comboAlignValue;
		/// <summary>
		/// True while the page is shown; LoadProperties and SavePropertiesInternal do nothing
		/// without it.
		/// </summary>
		bool selected = false;
		/// <summary>
		/// Set by the first load while selected and never cleared. This lets the preferences dialog
		/// still save after the page has been left.
		/// </summary>
		bool loaded = false;
		public void Selected()
		{
			selected = true;
			LoadProperties();
		}

		/// <summary>
		/// Saves into the live settings without touching the registry, and only then clears
		/// selected. Clearing first would make the save return early in most dialogs.
		/// </summary>
		public void UnSelected()
		{
			SavePropertiesInternal(settings.generalSettings, settings.layoutSettings, settings.resourceSettings, false);
			selected = false;
		}

		/// <summary>
		/// Only runs while selected.
		/// </summary>
		public void LoadProperties()
		{
			if (!selected)
				return;
			loaded = true;

			checkGridlines.Checked = settings.generalSettings.showGrid;
			checkToolbar.Checked = settings.generalSettings.showToolbar;
			checkLegend.Checked = settings.generalSettings.showLegend;
			ckShowSignalVisibilityIcons.Checked = settings.generalSettings.showSignalVisibilityIcons;
			checkFlipBase.Checked = settings.layoutSettings.baseFlipped;
			checkFlipValue.Checked = settings.layoutSettings.valueFlipped;
			checkFlipTime.Checked = settings.layoutSettings.timeFlipped;

			comboAlignBase.SelectedItem = settings.layoutSettings.baseAlign;

			// The value axis matches the base axis when the flag is set. Otherwise it takes the
			// other orientation, so Horizontal base gives Vertical value.
			if (settings.layoutSettings.bApplyBaseAlignmentToValueAxis)
				comboAlignValue.SelectedItem = settings.layoutSettings.baseAlign;
			else
			{
				if (settings.layoutSettings.baseAlign == Orientation.Horizontal)
					comboAlignValue.SelectedItem = Orientation.Vertical;
				else
					comboAlignValue.SelectedItem = Orientation.Horizontal;
			}
			((ComboBox)comboAlignValue).Enabled = settings.layoutSettings.LayoutMode == LayoutMode.Contour;

			btnColorBack.SelectedColor = settings.resourceSettings.backColor;
			btnColorChart.SelectedColor = settings.resourceSettings.chartColor;
			btnColorGrid.SelectedColor = settings.resourceSettings.gridColor;
			btnColorFore.SelectedColor = settings.resourceSettings.foreColor;
			btnColorMarkers.SelectedColor = settings.resourceSettings.markerColor;
			edFontAxes.Value = settings.resourceSettings.scaledFontAxis.ActualFont;
			edFontLegend.Value = settings.resourceSettings.scaledFontLegend.ActualFont;
			edFontLabel.Value = settings.resourceSettings.scaledFontLabel.ActualFont;

			foreach (var btn in btnColorEdits)
				btn.SelectedColor = settings.resourceSettings.colorPool[(int)btn.Tag];
			foreach (var btn in btnColorMarkersEdits)
				btn.SelectedColor = settings.resourceSettings.colorPoolMarkers[(int)btn.Tag];
			foreach (var btn in btnColorBandsEdits)
				btn.SelectedColor = settings.resourceSettings.colorPoolBands[(int)btn.Tag];

			// Hide misc and layout settings, move appearance settings up
			if (info.Preferences && info.Plr)
			{
				gbMisc.Visible = false;
				gbLayout.Visible = false;
				this.gbAppearance.Location = new System.Drawing.Point(3, 3);
			}
		}

		/// <summary>
		/// Writes into the objects passed in, so callers choose live or fresh settings. Nothing is
		/// written if the page was never selected, or if it is not selected outside the preferences dialog.
		/// </summary>
		private void SavePropertiesInternal(GeneralSettings generalSettings, LayoutSettings layoutSettings, ResourceSettings resourceSettings, bool saveToRegistry)
		{
			if (!selected && !(info.Preferences && loaded))
				return;

			generalSettings.showGrid = checkGridlines.Checked;
			generalSettings.showToolbar = checkToolbar.Checked;
			generalSettings.showLegend = checkLegend.Checked;
			generalSettings.showSignalVisibilityIcons = ckShowSignalVisibilityIcons.Checked;
			
			layoutSettings.baseFlipped = checkFlipBase.Checked;
			layoutSettings.valueFlipped = checkFlipValue.Checked;
			layoutSettings.timeFlipped = checkFlipTime.Checked;

			layoutSettings.baseAlign = (Orientation)comboAlignBase.SelectedItem;

			// Only the relation between the two combos is stored. Base Vertical and value Vertical
			// gives true; Vertical and Horizontal gives false. LoadProperties rebuilds the value
			// combo from this flag.
			layoutSettings.bApplyBaseAlignmentToValueAxis = ((Orientation)comboAlignBase.SelectedItem) == ((Orientation)comboAlignValue.SelectedItem);

			resourceSettings.backColor = btnColorBack.SelectedColor;
			resourceSettings.chartColor = btnColorChart.SelectedColor;
			resourceSettings.gridColor = btnColorGrid.SelectedColor;
			resourceSettings.foreColor = btnColorFore.SelectedColor;
			resourceSettings.markerColor = btnColorMarkers.SelectedColor;
			resourceSettings.scaledFontAxis.ActualFont = (Font)edFontAxes.Value;
			resourceSettings.scaledFontLegend.ActualFont = (Font)edFontLegend.Value;
			resourceSettings.scaledFontLabel.ActualFont = (Font)edFontLabel.Value;

			foreach (var btn in btnColorEdits)
				resourceSettings.colorPool[(int)btn.Tag] = btn.SelectedColor;
			foreach (var btn in btnColorMarkersEdits)
				resourceSettings.colorPoolMarkers[(int)btn.Tag] = btn.SelectedColor;
			foreach (var btn in btnColorBandsEdits)
				resourceSettings.colorPoolBands[(int)btn.Tag] = btn.SelectedColor;

			// The three settings objects persist separately; layout uses its visuals-only save.
			if (saveToRegistry)
			{
				generalSettings.SaveToRegistry();
				layoutSettings.SaveToRegistryVisuals();
				resourceSettings.SaveToRegistry();
			}
		}

		/// <summary>
		/// Writes to the live settings, and also to the registry only inside the preferences
		/// dialog.
		/// </summary>
		public void SaveProperties()
		{
			SavePropertiesInternal(settings.generalSettings, settings.layoutSettings, settings.resourceSettings, info.Preferences);
		}

		public void CancelProperties()
		{
		}

		public void CloseProperties()
		{
		}

		/// <summary>
		/// Runs for either combo but always stores the base combo's choice, straight into the live
		/// settings. The value combo only reaches the settings through a save.
		/// </summary>
		private void comboAlign_SelectedIndexChanged(object sender, EventArgs e)
		{
			settings.layoutSettings.baseAlign = (Orientation) comboAlignBase.SelectedItem;
		}

		/// <summary>
		/// Copies the button's current colour into the signal pool at the index held in its Tag.
		/// The other two handlers do the same for the marker and band pools.
		/// </summary>
		private void btnColor_Click(object sender, EventArgs e)
		{
			var btn = sender as ButtonColorEdit;
			if (btn != null)
				settings.resourceSettings.colorPool[(int)btn.Tag] = btn.SelectedColor;
		}

		private void btnColorMarkers_Click(object sender, EventArgs e)
		{
			var btn = sender as ButtonColorEdit;
			if (btn != null)
				settings.resourceSettings.colorPoolMarkers[(int)btn.Tag] = btn.SelectedColor;
		}

		private void btnColorBands_Click(object sender, EventArgs e)
		{
			var btn = sender as ButtonColorEdit;
			if (btn != null)
				settings.resourceSettings.colorPoolBands[(int) btn.Tag] = btn.SelectedColor;
		}

		#region IApplyToPreferencesControl implementation
		/// <summary>
		/// Writes the page into newly built settings for this view mode, with resource settings
		/// reread from the registry, and persists them. The view's live settings are not changed.
		/// </summary>
		public void ApplyToPreferences()
		{
			SavePropertiesInternal(new GeneralSettings(info.ViewMode), new LayoutSettings(info.ViewMode), ResourceSettings.LoadFromRegistry(info.ViewMode, false), true);
		}

		/// <summary>
		/// Always offered.
		/// </summary>
		public bool CanApplyToPreferences()
		{
			return true;
		}
		#endregion

		#region Component Designer generated code

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The combo boxes and font text boxes made here are replaced in the
		/// constructor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlVisuals));
			this.gbLayout = new System.Windows.Forms.GroupBox();
			this.lbValueAxisAlignment = new System.Windows.Forms.Label();
			this.checkFlipBase = new System.Windows.Forms.CheckBox();
			this.checkFlipTime = new System.Windows.Forms.CheckBox();
			this.checkFlipValue = new System.Windows.Forms.CheckBox();
			this.comboAlignValueDummy = new System.Windows.Forms.ComboBox();
			this.comboAlignBaseDummy = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.checkLegend = new System.Windows.Forms.CheckBox();
			this.checkGridlines = new System.Windows.Forms.CheckBox();
			this.checkToolbar = new System.Windows.Forms.CheckBox();
			this.gbAppearance = new System.Windows.Forms.GroupBox();
			this.btnColorMarkers = new qualelia.View.Utility.ButtonColorEdit();
			this.tbFontLabel = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.tbFontLegend = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.tbFontAxes = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.lbMarkerColors = new System.Windows.Forms.Label();
			this.lbBandColors = new System.Windows.Forms.Label();
			this.lblSignalColors = new System.Windows.Forms.Label();
			this.btnColorFore = new qualelia.View.Utility.ButtonColorEdit();
			this.label5 = new System.Windows.Forms.Label();
			this.btnColorGrid = new qualelia.View.Utility.ButtonColorEdit();
			this.label4 = new System.Windows.Forms.Label();
			this.btnColorChart = new qualelia.View.Utility.ButtonColorEdit();
			this.lbInteractiveMarkerColor = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.btnColorBack = new qualelia.View.Utility.ButtonColorEdit();
			this.label2 = new System.Windows.Forms.Label();
			this.gbMisc = new System.Windows.Forms.GroupBox();
			this.ckShowSignalVisibilityIcons = new System.Windows.Forms.CheckBox();
			this.gbLayout.SuspendLayout();
			this.gbAppearance.SuspendLayout();
			this.gbMisc.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbLayout
			// 
			resources.ApplyResources(this.gbLayout, "gbLayout");
			this.gbLayout.Controls.Add(this.lbValueAxisAlignment);
			this.gbLayout.Controls.Add(this.checkFlipBase);
			this.gbLayout.Controls.Add(this.checkFlipTime);
			this.gbLayout.Controls.Add(this.checkFlipValue);
			this.gbLayout.Controls.Add(this.comboAlignValueDummy);
			this.gbLayout.Controls.Add(this.comboAlignBaseDummy);
			this.gbLayout.Controls.Add(this.label1);
			this.gbLayout.Name = "gbLayout";
			this.gbLayout.TabStop = false;
			// 
			// lbValueAxisAlignment
			// 
			resources.ApplyResources(this.lbValueAxisAlignment, "lbValueAxisAlignment");
			this.lbValueAxisAlignment.Name = "lbValueAxisAlignment";
			// 
			// checkFlipBase
			// 
			resources.ApplyResources(this.checkFlipBase, "checkFlipBase");
			this.checkFlipBase.Name = "checkFlipBase";
			this.checkFlipBase.UseVisualStyleBackColor = true;
			// 
			// checkFlipTime
			// 
			resources.ApplyResources(this.checkFlipTime, "checkFlipTime");
			this.checkFlipTime.Name = "checkFlipTime";
			this.checkFlipTime.UseVisualStyleBackColor = true;
			// 
			// checkFlipValue
			// 
			resources.ApplyResources(this.checkFlipValue, "checkFlipValue");
			this.checkFlipValue.Name = "checkFlipValue";
			this.checkFlipValue.UseVisualStyleBackColor = true;
			// 
			// comboAlignValueDummy
			// 
			this.comboAlignValueDummy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboAlignValueDummy.FormattingEnabled = true;
			resources.ApplyResources(this.comboAlignValueDummy, "comboAlignValueDummy");
			this.comboAlignValueDummy.Name = "comboAlignValueDummy";
			// 
			// comboAlignBaseDummy
			// 
			this.comboAlignBaseDummy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboAlignBaseDummy.FormattingEnabled = true;
			resources.ApplyResources(this.comboAlignBaseDummy, "comboAlignBaseDummy");
			this.comboAlignBaseDummy.Name = "comboAlignBaseDummy";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// checkLegend
			// 
			resources.ApplyResources(this.checkLegend, "checkLegend");
			this.checkLegend.Name = "checkLegend";
			this.checkLegend.UseVisualStyleBackColor = true;
			// 
			// checkGridlines
			// 
			resources.ApplyResources(this.checkGridlines, "checkGridlines");
			this.checkGridlines.Name = "checkGridlines";
			this.checkGridlines.UseVisualStyleBackColor = true;
			// 
			// checkToolbar
			// 
			resources.ApplyResources(this.checkToolbar, "checkToolbar");
			this.checkToolbar.Name = "checkToolbar";
			this.checkToolbar.UseVisualStyleBackColor = true;
			// 
			// gbAppearance
			// 
			resources.ApplyResources(this.gbAppearance, "gbAppearance");
			this.gbAppearance.Controls.Add(this.btnColorMarkers);
			this.gbAppearance.Controls.Add(this.tbFontLabel);
			this.gbAppearance.Controls.Add(this.label9);
			this.gbAppearance.Controls.Add(this.tbFontLegend);
			this.gbAppearance.Controls.Add(this.label8);
			this.gbAppearance.Controls.Add(this.tbFontAxes);
			this.gbAppearance.Controls.Add(this.label7);
			this.gbAppearance.Controls.Add(this.lbMarkerColors);
			this.gbAppearance.Controls.Add(this.lbBandColors);
			this.gbAppearance.Controls.Add(this.lblSignalColors);
			this.gbAppearance.Controls.Add(this.btnColorFore);
			this.gbAppearance.Controls.Add(this.label5);
			this.gbAppearance.Controls.Add(this.btnColorGrid);
			this.gbAppearance.Controls.Add(this.label4);
			this.gbAppearance.Controls.Add(this.btnColorChart);
			this.gbAppearance.Controls.Add(this.lbInteractiveMarkerColor);
			this.gbAppearance.Controls.Add(this.label3);
			this.gbAppearance.Controls.Add(this.btnColorBack);
			this.gbAppearance.Controls.Add(this.label2);
			this.gbAppearance.Name = "gbAppearance";
			this.gbAppearance.TabStop = false;
			// 
			// btnColorMarkers
			// 
			this.btnColorMarkers.AllowTransparant = false;
			this.btnColorMarkers.ColorDialog = null;
			this.btnColorMarkers.DifferentColors = false;
			resources.ApplyResources(this.btnColorMarkers, "btnColorMarkers");
			this.btnColorMarkers.Name = "btnColorMarkers";
			this.btnColorMarkers.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.btnColorMarkers.UseVisualStyleBackColor = true;
			// 
			// tbFontLabel
			// 
			resources.ApplyResources(this.tbFontLabel, "tbFontLabel");
			this.tbFontLabel.Name = "tbFontLabel";
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// tbFontLegend
			// 
			resources.ApplyResources(this.tbFontLegend, "tbFontLegend");
			this.tbFontLegend.Name = "tbFontLegend";
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// tbFontAxes
			// 
			resources.ApplyResources(this.tbFontAxes, "tbFontAxes");
			this.tbFontAxes.Name = "tbFontAxes";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// lbMarkerColors
			// 
			resources.ApplyResources(this.lbMarkerColors, "lbMarkerColors");
			this.lbMarkerColors.Name = "lbMarkerColors";
			// 
			// lbBandColors
			// 
			resources.ApplyResources(this.lbBandColors, "lbBandColors");
			this.lbBandColors.Name = "lbBandColors";
			// 
			// lblSignalColors
			// 
			resources.ApplyResources(this.lblSignalColors, "lblSignalColors");
			this.lblSignalColors.Name = "lblSignalColors";
			// 
			// btnColorFore
			// 
			this.btnColorFore.AllowTransparant = false;
			this.btnColorFore.ColorDialog = null;
			this.btnColorFore.DifferentColors = false;
			resources.ApplyResources(this.btnColorFore, "btnColorFore");
			this.btnColorFore.Name = "btnColorFore";
			this.btnColorFore.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.btnColorFore.UseVisualStyleBackColor = true;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// btnColorGrid
			// 
			this.btnColorGrid.AllowTransparant = false;
			this.btnColorGrid.ColorDialog = null;
			this.btnColorGrid.DifferentColors = false;
			resources.ApplyResources(this.btnColorGrid, "btnColorGrid");
			this.btnColorGrid.Name = "btnColorGrid";
			this.btnColorGrid.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.btnColorGrid.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// btnColorChart
			// 
			this.btnColorChart.AllowTransparant = false;
			this.btnColorChart.ColorDialog = null;
			this.btnColorChart.DifferentColors = false;
			resources.ApplyResources(this.btnColorChart, "btnColorChart");
			this.btnColorChart.Name = "btnColorChart";
			this.btnColorChart.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.btnColorChart.UseVisualStyleBackColor = true;
			// 
			// lbInteractiveMarkerColor
			// 
			resources.ApplyResources(this.lbInteractiveMarkerColor, "lbInteractiveMarkerColor");
			this.lbInteractiveMarkerColor.Name = "lbInteractiveMarkerColor";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// btnColorBack
			// 
			this.btnColorBack.AllowTransparant = false;
			this.btnColorBack.ColorDialog = null;
			this.btnColorBack.DifferentColors = false;
			resources.ApplyResources(this.btnColorBack, "btnColorBack");
			this.btnColorBack.Name = "btnColorBack";
			this.btnColorBack.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.btnColorBack.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// gbMisc
			// 
			resources.ApplyResources(this.gbMisc, "gbMisc");
			this.gbMisc.Controls.Add(this.ckShowSignalVisibilityIcons);
			this.gbMisc.Controls.Add(this.checkLegend);
			this.gbMisc.Controls.Add(this.checkToolbar);
			this.gbMisc.Controls.Add(this.checkGridlines);
			this.gbMisc.Name = "gbMisc";
			this.gbMisc.TabStop = false;
			// 
			// ckShowSignalVisibilityIcons
			// 
			resources.ApplyResources(this.ckShowSignalVisibilityIcons, "ckShowSignalVisibilityIcons");
			this.ckShowSignalVisibilityIcons.Name = "ckShowSignalVisibilityIcons";
			this.ckShowSignalVisibilityIcons.UseVisualStyleBackColor = true;
			// 
			// ControlVisuals
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gbMisc);
			this.Controls.Add(this.gbLayout);
			this.Controls.Add(this.gbAppearance);
			this.Name = "ControlVisuals";
			this.gbLayout.ResumeLayout(false);
			this.gbLayout.PerformLayout();
			this.gbAppearance.ResumeLayout(false);
			this.gbAppearance.PerformLayout();
			this.gbMisc.ResumeLayout(false);
			this.gbMisc.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.GroupBox gbLayout;
		private System.Windows.Forms.CheckBox checkLegend;
		private System.Windows.Forms.CheckBox checkGridlines;
		private System.Windows.Forms.CheckBox checkToolbar;
		private System.Windows.Forms.CheckBox checkFlipBase;
		private System.Windows.Forms.CheckBox checkFlipValue;
		/// <summary>
		/// Placeholder only; after construction the page uses comboAlignBase instead.
		/// </summary>
		private System.Windows.Forms.ComboBox comboAlignBaseDummy;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox gbAppearance;
		private qualelia.View.Utility.ButtonColorEdit btnColorMarkers;
		/// <summary>
		/// Placeholder positions for the three font editors; removed from the page by
		/// CreateGenericEdit.
		/// </summary>
		private System.Windows.Forms.TextBox tbFontLabel;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox tbFontLegend;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox tbFontAxes;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label lblSignalColors;
		private qualelia.View.Utility.ButtonColorEdit btnColorFore;
		private System.Windows.Forms.Label label5;
		private qualelia.View.Utility.ButtonColorEdit btnColorGrid;
		private System.Windows.Forms.Label label4;
		private qualelia.View.Utility.ButtonColorEdit btnColorChart;
		private System.Windows.Forms.Label label3;
		private qualelia.View.Utility.ButtonColorEdit btnColorBack;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox gbMisc;
		private System.Windows.Forms.Label lbInteractiveMarkerColor;
		private System.Windows.Forms.Label lbMarkerColors;
		private System.Windows.Forms.Label lbBandColors;
		private System.Windows.Forms.CheckBox checkFlipTime;
		private System.Windows.Forms.Label lbValueAxisAlignment;
		private System.Windows.Forms.ComboBox comboAlignValueDummy;
		private System.Windows.Forms.CheckBox ckShowSignalVisibilityIcons;

		#endregion
	}
}
