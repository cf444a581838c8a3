/*
 * A settings page for the event table's visuals. It edits the font, the back, fore and grid
 * colors, the selected-row display style, and an ordered list of color rules shown in a grid.
 * LoadProperties copies settings into the controls and binds the grid straight to
 * settings.ColorRules, so the add, remove, move and edit handlers change that list in place and
 * then refresh the grid. SaveProperties writes only the general values back. A rule whose
 * DisplayName is "__ALARMOUTSTYLE__" cannot be removed, and its grid cells are disabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Client;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System.Linq;
using qualelia.Utility;
using System.Collections.Generic;
using qualelia.Utility.Classes;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Base;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Forms.MainWindow;

namespace qualelia.View.EventTable.Dialogs
{
	internal class ControlVisuals : UserControl, IViewPropertyControl2
	{
		/// <summary>
		/// When true, the rules group is hidden and SaveProperties also calls SaveToRegistry.
		/// </summary>
		private readonly bool showDefaults;
		private readonly IHdReaderWF hdReader;
		/// <summary>
		/// Font editor that takes the place of tbFont on the general group.
		/// </summary>
		private readonly GenericValueEditor edFont;
		private readonly EventTableSettings settings;
		private readonly qualelia.Client.View.IView view;
		/// <summary>
		/// Replacement for cbSelectedRowDisplayStyleDummy, and the only combobox read or written
		/// after construction.
		/// </summary>
		private readonly LocalizableCombobox cbSelectedRowDisplayStyle;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox gbGeneral;
		private System.Windows.Forms.TextBox tbFont;
		private System.Windows.Forms.Label label7;
		private qualelia.View.Utility.ButtonColorEdit btnColorGrid;
		private System.Windows.Forms.Label label4;
		private qualelia.View.Utility.ButtonColorEdit btnColorBack;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox gbEvents;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnDown;
		private System.Windows.Forms.Button btnUp;
		private DevExpress.XtraGrid.GridControl gridControl;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView;
		private DevExpress.XtraGrid.Columns.GridColumn colRule;
		private DevExpress.XtraGrid.Columns.GridColumn colBackground;
		private qualelia.View.Utility.RepositoryItemButtonColorPickEdit colorEdit;
		private DevExpress.XtraGrid.Columns.GridColumn colForeground;
		private DevExpress.XtraGrid.Columns.GridColumn colBold;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit checkEdit;
		private DevExpress.XtraGrid.Columns.GridColumn colItalic;
		private System.Windows.Forms.ToolTip toolTip;
		private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit buttonEdit;
		private qualelia.View.Utility.ButtonColorEdit btnColorFore;
		private System.Windows.Forms.Label label1;
		private DevExpress.Utils.Behaviors.Common.DisabledCellEvents disabledCellEvents1;
		private DevExpress.Utils.Behaviors.BehaviorManager behaviorManager1;
		private System.Windows.Forms.ComboBox cbSelectedRowDisplayStyleDummy;
		private System.Windows.Forms.Label lblSelectedRowDisplayStyle;

		public ControlVisuals(qualelia.Client.View.IView v, EventTableSettings settings, IHdReaderWF hdReader, bool showDefaults)
		{
			this.view = v;
			this.settings = settings;
			this.hdReader = hdReader;
			this.showDefaults = showDefaults;
			InitializeComponent();
			InitializeControlIcons();

			// Swaps the designer combobox for one listing GridSelectedRowDisplayStyle values.
			cbSelectedRowDisplayStyle = LocalizableCombobox.ReplaceControlWithLocalizableCombobox(cbSelectedRowDisplayStyleDummy, typeof(GridSelectedRowDisplayStyle));

			// The font editor copies the text box's bounds and anchor, and clearing tbFont.Parent
			// then takes the text box off the group.
			edFont = new GenericValueEditor(typeof(Font));
			edFont.Bounds = tbFont.Bounds;
			edFont.Anchor = tbFont.Anchor;
			tbFont.Parent.Controls.Add(edFont);
			tbFont.Parent = null;
			if (showDefaults)
			{
				gbEvents.Visible = false;
				// Shrinks the minimum height to end 3 pixels below the general group, e.g. a group
				// at Y 10 with height 120 gives 133.
				this.MinimumSize = new Size(this.MinimumSize.Width, gbGeneral.Location.Y + gbGeneral.Size.Height + 3);
			}

			AutoSelectionHelper.Register(Controls);
			// Routes the disabled-cell behavior's per-cell check to gridView_ProcessingCell.
			disabledCellEvents1.ProcessingCell += gridView_ProcessingCell;
		}

		private void InitializeControlIcons()
		{
			btnAdd.Image = Icons.Gui.Standard.Images.Plus(16);
			btnRemove.Image = Icons.Gui.Standard.Images.Delete(16);
			btnDown.Image = Icons.Gui.Standard.Images.ArrowDown(16);
			btnUp.Image = Icons.Gui.Standard.Images.ArrowUp(16);
		}

		/// <summary>
		/// With no rules, draws the description text in gray, inset 4 pixels. Handled suppresses
		/// the grid's default empty drawing.
		/// </summary>
		private void gridView_CustomDrawEmptyForeground(object sender, CustomDrawEventArgs e)
		{
			e.Handled = true;
			using (var fb = new SolidBrush(SystemColors.GrayText))
			{
				e.Graphics.DrawString(qualelia.View.EventTable.Properties.Resources.EventStyleDescription, e.Appearance.Font, fb, Rectangle.Inflate(e.Bounds, -4, -4));
			}
		}

		/// <summary>
		/// With 3 rows, focus 0 disables Up and enables Down, and focus 2 disables Down. A negative
		/// handle disables Up and Remove. The alarm-out row keeps Up and Down but never Remove.
		/// </summary>
		private void gridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			var focusedRow = gridView.GetRow(e.FocusedRowHandle) as ColorRule;
			bool isAlarmoutStyle = focusedRow?.DisplayName == "__ALARMOUTSTYLE__";
			bool haveRows = gridView.RowCount > 0;
			btnUp.Enabled = (haveRows && e.FocusedRowHandle > 0);
			btnRemove.Enabled = (haveRows && e.FocusedRowHandle >= 0 && !isAlarmoutStyle);
			btnDown.Enabled = (haveRows && e.FocusedRowHandle < gridView.RowCount - 1);
		}

		/// <summary>
		/// Casts without a check, so every row must be a ColorRule.
		/// </summary>
		void gridView_ProcessingCell(object sender, DevExpress.Utils.Behaviors.Common.ProcessCellEventArgs e)
		{
			if (((ColorRule)gridView.GetRow(e.RecordId)).DisplayName == "__ALARMOUTSTYLE__")
			{
				e.Disabled = true;
			}
		}

		/// <summary>
		/// A new rule gets the dialog's name, expressions and operator, window-text foreground, the
		/// back color currently picked in btnColorBack (not yet saved), and regular style. It is
		/// appended to the list. RefreshData is needed because List&lt;T&gt; raises no change
		/// notifications.
		/// </summary>
		private void btnAdd_Click(object sender, EventArgs e)
		{
			using (FormRule f = new FormRule(string.Empty, new List<RuleExpression>(), false, this.hdReader))
			{
				if (f.ShowDialog(this) != DialogResult.OK)
					return;

				settings.ColorRules.Add(new ColorRule(f.GetName(),
													   f.GetExpressions(),
													   f.OrOperator(),
													   new ColorStyle(SystemColors.WindowText, btnColorBack.SelectedColor, FontStyle.Regular),
													   StyleModes.All));
				gridView.RefreshData();
			}
		}

		/// <summary>
		/// Same alarm-out guard as the Remove button state, repeated here in case the click arrives
		/// anyway.
		/// </summary>
		private void btnRemove_Click(object sender, EventArgs e)
		{
			if (gridView.FocusedRowHandle < 0)
				return;
			if ((gridView.GetRow(gridView.FocusedRowHandle) as ColorRule)?.DisplayName == "__ALARMOUTSTYLE__")
				return;
			// Maps the row handle to the list index. Sorting and grouping are turned off, so the
			// two orders match.
			int visibleIndex = gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle);
			settings.ColorRules.RemoveAt(visibleIndex);
			gridView.RefreshData();
		}

		/// <summary>
		/// Opens the rule dialog on the focused rule and writes the results back into the same
		/// ColorRule object. Neither argument is used, so the double-click path passes null.
		/// </summary>
		private void buttonEdit_ButtonPressed(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			if (gridView.FocusedRowHandle < 0)
				return;
			int visibleIndex = gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle);
			using (FormRule f = new FormRule(settings.ColorRules[visibleIndex].DisplayName, settings.ColorRules[visibleIndex].Expressions, settings.ColorRules[visibleIndex].Or, this.hdReader))
			{
				if (f.ShowDialog(this) != DialogResult.OK)
					return;
				settings.ColorRules[visibleIndex].Name = f.GetName();
				settings.ColorRules[visibleIndex].Expressions = f.GetExpressions();
				settings.ColorRules[visibleIndex].Or = f.OrOperator();
				gridView.RefreshData();
			}
		}

		private void buttonEdit_DoubleClick(object sender, EventArgs e)
		{
			// Converts the screen cursor position to grid coordinates so the double-click only
			// acts on a data row in the rule column.
			GridHitInfo hitInfo = gridView.CalcHitInfo(gridControl.PointToClient(Cursor.Position));
			if (hitInfo.RowHandle >= 0 && hitInfo.Column == colRule)
				buttonEdit_ButtonPressed(gridView, null);
		}

		/// <summary>
		/// Swaps the focused rule with the one above and moves focus along with it. With focus 2,
		/// rules[1] and rules[2] swap and focus becomes 1.
		/// </summary>
		private void btnUp_Click(object sender, EventArgs e)
		{
			if (gridView.FocusedRowHandle > 0 && gridView.FocusedRowHandle < gridView.RowCount)
			{
				List<ColorRule> rules = settings.ColorRules;
				int visibleIndex = gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle);
				if (visibleIndex > 0)
				{
					ColorRule tmp = rules[visibleIndex - 1];
					rules[visibleIndex - 1] = rules[visibleIndex];
					rules[visibleIndex] = tmp;

					gridView.FocusedRowHandle = gridView.FocusedRowHandle - 1;
					gridView.RefreshData();
				}
			}
		}

		/// <summary>
		/// Mirror of btnUp_Click: with 3 rules and focus 0, rules[0] and rules[1] swap and focus
		/// becomes 1. The last row is excluded by the guard.
		/// </summary>
		private void btnDown_Click(object sender, EventArgs e)
		{
			if (gridView.FocusedRowHandle >= 0 && gridView.FocusedRowHandle < gridView.RowCount - 1)
			{
				List<ColorRule> rules = settings.ColorRules;
				int visibleIndex = gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle);
				if (visibleIndex < rules.Count - 1)
				{
					ColorRule tmp = rules[visibleIndex + 1];
					rules[visibleIndex + 1] = rules[visibleIndex];
					rules[visibleIndex] = tmp;

					gridView.FocusedRowHandle = gridView.FocusedRowHandle + 1;
					gridView.RefreshData();
				}
			}
		}

		/// <summary>
		/// The grid gets the settings list itself, so rule changes reach settings at once. The
		/// font, colors and style reach settings only through SaveProperties.
		/// </summary>
		public void LoadProperties()
		{
			edFont.Value = settings.scaledFont.ActualFont;
			btnColorBack.SelectedColor = settings.BackColor;
			btnColorFore.SelectedColor = settings.ForeColor;
			btnColorGrid.SelectedColor = settings.GridColor;

			cbSelectedRowDisplayStyle.SelectedItem = settings.SelectedRowDisplayStyle;

			gridControl.DataSource = settings.ColorRules;
		}

		public void SaveProperties()
		{
			settings.scaledFont.ActualFont = (Font)edFont.Value;
			settings.BackColor = btnColorBack.SelectedColor;
			settings.ForeColor = btnColorFore.SelectedColor;
			settings.GridColor = btnColorGrid.SelectedColor;

			// The combobox lists only GridSelectedRowDisplayStyle values, so this cast relies on
			// an item being selected.
			settings.SelectedRowDisplayStyle = (GridSelectedRowDisplayStyle)cbSelectedRowDisplayStyle.SelectedItem;

			if (showDefaults)
				settings.SaveToRegistry();
		}

		public void CancelProperties()
		{
		}

		public void CloseProperties() { }

		/// <summary>
		/// Redraws the grid from the shared rules list each time the page is selected.
		/// </summary>
		public void Selected()
		{
			gridView.RefreshData();
		}

		public void UnSelected()
		{
		}

		/// <summary>
		/// Disposes the designer container, which owns the tooltip and the behavior components.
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
		/// Designer layout. It also attaches a disabled-cell behavior to gridView through
		/// behaviorManager1; that behavior raises disabledCellEvents1, which the constructor hooks.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlVisuals));
			DevExpress.Utils.AppearanceObject disabledCellAppearance = new DevExpress.Utils.AppearanceObject();
			this.gbGeneral = new System.Windows.Forms.GroupBox();
			this.cbSelectedRowDisplayStyleDummy = new System.Windows.Forms.ComboBox();
			this.lblSelectedRowDisplayStyle = new System.Windows.Forms.Label();
			this.btnColorFore = new qualelia.View.Utility.ButtonColorEdit();
			this.label1 = new System.Windows.Forms.Label();
			this.tbFont = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.btnColorGrid = new qualelia.View.Utility.ButtonColorEdit();
			this.label4 = new System.Windows.Forms.Label();
			this.btnColorBack = new qualelia.View.Utility.ButtonColorEdit();
			this.label2 = new System.Windows.Forms.Label();
			this.gbEvents = new System.Windows.Forms.GroupBox();
			this.gridControl = new DevExpress.XtraGrid.GridControl();
			this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colRule = new DevExpress.XtraGrid.Columns.GridColumn();
			this.buttonEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
			this.colBackground = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colorEdit = new qualelia.View.Utility.RepositoryItemButtonColorPickEdit();
			this.colForeground = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colBold = new DevExpress.XtraGrid.Columns.GridColumn();
			this.checkEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.colItalic = new DevExpress.XtraGrid.Columns.GridColumn();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnDown = new System.Windows.Forms.Button();
			this.btnUp = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.disabledCellEvents1 = new DevExpress.Utils.Behaviors.Common.DisabledCellEvents(this.components);
			this.behaviorManager1 = new DevExpress.Utils.Behaviors.BehaviorManager(this.components);
			this.gbGeneral.SuspendLayout();
			this.gbEvents.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.buttonEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.colorEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.checkEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.behaviorManager1)).BeginInit();
			this.SuspendLayout();
			// 
			// gbGeneral
			// 
			resources.ApplyResources(this.gbGeneral, "gbGeneral");
			this.gbGeneral.Controls.Add(this.cbSelectedRowDisplayStyleDummy);
			this.gbGeneral.Controls.Add(this.lblSelectedRowDisplayStyle);
			this.gbGeneral.Controls.Add(this.btnColorFore);
			this.gbGeneral.Controls.Add(this.label1);
			this.gbGeneral.Controls.Add(this.tbFont);
			this.gbGeneral.Controls.Add(this.label7);
			this.gbGeneral.Controls.Add(this.btnColorGrid);
			this.gbGeneral.Controls.Add(this.label4);
			this.gbGeneral.Controls.Add(this.btnColorBack);
			this.gbGeneral.Controls.Add(this.label2);
			this.gbGeneral.Name = "gbGeneral";
			this.gbGeneral.TabStop = false;
			// 
			// cbSelectedRowDisplayStyleDummy
			// 
			resources.ApplyResources(this.cbSelectedRowDisplayStyleDummy, "cbSelectedRowDisplayStyleDummy");
			this.cbSelectedRowDisplayStyleDummy.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSelectedRowDisplayStyleDummy.FormattingEnabled = true;
			this.cbSelectedRowDisplayStyleDummy.Name = "cbSelectedRowDisplayStyleDummy";
			// 
			// lblSelectedRowDisplayStyle
			// 
			resources.ApplyResources(this.lblSelectedRowDisplayStyle, "lblSelectedRowDisplayStyle");
			this.lblSelectedRowDisplayStyle.Name = "lblSelectedRowDisplayStyle";
			// 
			// btnColorFore
			// 
			this.btnColorFore.AllowTransparant = false;
			this.btnColorFore.DifferentColors = false;
			resources.ApplyResources(this.btnColorFore, "btnColorFore");
			this.btnColorFore.Name = "btnColorFore";
			this.btnColorFore.SelectedColor = System.Drawing.Color.FromArgb(255, 255, 255);
			this.btnColorFore.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// tbFont
			// 
			resources.ApplyResources(this.tbFont, "tbFont");
			this.tbFont.Name = "tbFont";
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// btnColorGrid
			// 
			this.btnColorGrid.AllowTransparant = false;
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
			// btnColorBack
			// 
			this.btnColorBack.AllowTransparant = false;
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
			// gbEvents
			// 
			resources.ApplyResources(this.gbEvents, "gbEvents");
			this.gbEvents.Controls.Add(this.gridControl);
			this.gbEvents.Controls.Add(this.btnRemove);
			this.gbEvents.Controls.Add(this.btnAdd);
			this.gbEvents.Controls.Add(this.btnDown);
			this.gbEvents.Controls.Add(this.btnUp);
			this.gbEvents.Name = "gbEvents";
			this.gbEvents.TabStop = false;
			// 
			// gridControl
			// 
			resources.ApplyResources(this.gridControl, "gridControl");
			this.gridControl.MainView = this.gridView;
			this.gridControl.Name = "gridControl";
			this.gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
				this.colorEdit,
				this.checkEdit,
				this.buttonEdit});
			this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
				this.gridView});
			// 
			// gridView
			// 
			this.gridView.Appearance.FocusedCell.BackColor = System.Drawing.SystemColors.Highlight;
			this.gridView.Appearance.FocusedCell.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.gridView.Appearance.FocusedCell.Options.UseBackColor = true;
			this.gridView.Appearance.FocusedCell.Options.UseForeColor = true;
			this.gridView.Appearance.FocusedRow.BackColor = System.Drawing.SystemColors.Highlight;
			this.gridView.Appearance.FocusedRow.ForeColor = System.Drawing.SystemColors.HighlightText;
			this.gridView.Appearance.FocusedRow.Options.UseBackColor = true;
			this.gridView.Appearance.FocusedRow.Options.UseForeColor = true;
			this.behaviorManager1.SetBehaviors(this.gridView, new DevExpress.Utils.Behaviors.Behavior[] {
				DevExpress.Utils.Behaviors.Common.DisabledCellBehavior.Create(typeof(DevExpress.XtraGrid.Extensions.GridViewDisabledCellSource), "", disabledCellAppearance, this.disabledCellEvents1)});
			this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
				this.colRule,
				this.colBackground,
				this.colForeground,
				this.colBold,
				this.colItalic});
			this.gridView.GridControl = this.gridControl;
			this.gridView.Name = "gridView";
			this.gridView.OptionsCustomization.AllowColumnMoving = false;
			this.gridView.OptionsCustomization.AllowFilter = false;
			this.gridView.OptionsCustomization.AllowGroup = false;
			this.gridView.OptionsCustomization.AllowSort = false;
			this.gridView.OptionsFilter.AllowColumnMRUFilterList = false;
			this.gridView.OptionsFilter.AllowFilterEditor = false;
			this.gridView.OptionsFilter.AllowMRUFilterList = false;
			this.gridView.OptionsHint.ShowCellHints = false;
			this.gridView.OptionsMenu.EnableColumnMenu = false;
			this.gridView.OptionsMenu.EnableFooterMenu = false;
			this.gridView.OptionsMenu.EnableGroupPanelMenu = false;
			this.gridView.OptionsSelection.EnableAppearanceHideSelection = false;
			this.gridView.OptionsSelection.UseIndicatorForSelection = false;
			this.gridView.OptionsView.ShowGroupPanel = false;
			this.gridView.OptionsView.ShowIndicator = false;
			this.gridView.CustomDrawEmptyForeground += new DevExpress.XtraGrid.Views.Base.CustomDrawEventHandler(this.gridView_CustomDrawEmptyForeground);
			this.gridView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView_FocusedRowChanged);
			// 
			// colRule
			// 
			resources.ApplyResources(this.colRule, "colRule");
			this.colRule.ColumnEdit = this.buttonEdit;
			this.colRule.FieldName = "DisplayName";
			this.colRule.Name = "colRule";
			// 
			// buttonEdit
			// 
			resources.ApplyResources(this.buttonEdit, "buttonEdit");
			this.buttonEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton()});
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			this.buttonEdit.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.buttonEdit_ButtonPressed);
			this.buttonEdit.DoubleClick += new System.EventHandler(this.buttonEdit_DoubleClick);
			// 
			// colBackground
			// 
			resources.ApplyResources(this.colBackground, "colBackground");
			this.colBackground.ColumnEdit = this.colorEdit;
			this.colBackground.FieldName = "BackColor";
			this.colBackground.Name = "colBackground";
			// 
			// colorEdit
			// 
			resources.ApplyResources(this.colorEdit, "colorEdit");
			this.colorEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton()});
			this.colorEdit.Name = "colorEdit";
			// 
			// colForeground
			// 
			resources.ApplyResources(this.colForeground, "colForeground");
			this.colForeground.ColumnEdit = this.colorEdit;
			this.colForeground.FieldName = "ForeColor";
			this.colForeground.Name = "colForeground";
			// 
			// colBold
			// 
			resources.ApplyResources(this.colBold, "colBold");
			this.colBold.ColumnEdit = this.checkEdit;
			this.colBold.FieldName = "Bold";
			this.colBold.Name = "colBold";
			// 
			// checkEdit
			// 
			resources.ApplyResources(this.checkEdit, "checkEdit");
			this.checkEdit.Name = "checkEdit";
			// 
			// colItalic
			// 
			resources.ApplyResources(this.colItalic, "colItalic");
			this.colItalic.ColumnEdit = this.checkEdit;
			this.colItalic.FieldName = "Italic";
			this.colItalic.Name = "colItalic";
			// 
			// btnRemove
			// 
			resources.ApplyResources(this.btnRemove, "btnRemove");
			this.btnRemove.Name = "btnRemove";
			this.toolTip.SetToolTip(this.btnRemove, resources.GetString("btnRemove.ToolTip"));
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnAdd
			// 
			resources.ApplyResources(this.btnAdd, "btnAdd");
			this.btnAdd.Name = "btnAdd";
			this.toolTip.SetToolTip(this.btnAdd, resources.GetString("btnAdd.ToolTip"));
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnDown
			// 
			resources.ApplyResources(this.btnDown, "btnDown");
			this.btnDown.Name = "btnDown";
			this.toolTip.SetToolTip(this.btnDown, resources.GetString("btnDown.ToolTip"));
			this.btnDown.UseVisualStyleBackColor = true;
			this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
			// 
			// btnUp
			// 
			resources.ApplyResources(this.btnUp, "btnUp");
			this.btnUp.Name = "btnUp";
			this.toolTip.SetToolTip(this.btnUp, resources.GetString("btnUp.ToolTip"));
			this.btnUp.UseVisualStyleBackColor = true;
			this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// ControlVisuals
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gbEvents);
			this.Controls.Add(this.gbGeneral);
			this.Name = "ControlVisuals";
			this.gbGeneral.ResumeLayout(false);
			this.gbGeneral.PerformLayout();
			this.gbEvents.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.buttonEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.colorEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.checkEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.behaviorManager1)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
