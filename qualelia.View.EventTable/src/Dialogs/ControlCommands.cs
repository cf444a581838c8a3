/*
 * Edits the list of command rules held in an EventTableSettings object and the three flags stored
 * next to it. LoadProperties binds the grid straight to settings.CommandRules, so the add, edit,
 * remove and reorder handlers change the settings list itself. Each rule can also be given target
 * views and a focus view through two popup view trees. SaveProperties writes the check boxes back,
 * clears focus ids that begin with "_", and writes to the registry in defaults mode. The
 * constructor must run, and then LoadProperties, before the grid has any rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.Client.View;
using qualelia.HD.Client.Forms.Reader;
using qualelia.Utility;
using qualelia.View.EventTable.Properties;
using qualelia.View.Utility;

namespace qualelia.View.EventTable.Dialogs
{
	/// <summary>
	/// Property page control that edits command rules. With showDefaults set it shows only the
	/// check boxes and hides the rule list.
	/// </summary>
	internal class ControlCommands : UserControl, IViewPropertyControl
	{
		/// <summary>
		/// May be null; then no view trees are built and no rule shows any view names.
		/// </summary>
		private readonly IViewHost3 host;

		/// <summary>
		/// Null when host is null or offers no IHdReaderWF. It is handed as is to every FormRule.
		/// </summary>
		private readonly IHdReaderWF hdReader;

		/// <summary>
		/// Multi-select tree with check boxes, limited to trend tables under the parent GUID
		/// prefix. It edits CommandRule.ViewIds through popupViews.
		/// </summary>
		private readonly IViewTree treeViews;

		/// <summary>
		/// Single-select tree with a "none" entry. It edits CommandRule.FocusViewId through
		/// popupFocus.
		/// </summary>
		private readonly IViewTree treeFocus;

		private readonly bool showDefaults;

		private readonly EventTableSettings settings;

		private readonly IView view;

		private IContainer components;

		private GroupBox gbCommands;

		private Button btnRemove;

		private Button btnAdd;

		private Button btnDown;

		private Button btnUp;

		private CheckBox cbCommandAll;

		private ToolTip toolTip;

		private DevExpress.XtraGrid.GridControl gridControl;

		private DevExpress.XtraGrid.Views.Grid.GridView gridView;

		private GridColumn colRule;

		private RepositoryItemButtonEdit btnRule;

		private GridColumn colTrigger;

		private RepositoryItemCheckEdit checkTrigger;

		private GridColumn colViews;

		private GridColumn colFocus;

		private RepositoryItemPopupContainerEdit popupViews;

		private RepositoryItemPopupContainerEdit popupFocus;

		private RepositoryItemButtonEdit btnTrendOptions;

		private CheckBox cbCommandOnSelect;

		private CheckBox cbAutoTriggerInvisibleTable;

		public ControlCommands(IView v, EventTableSettings settings, IViewHost3 host, bool showDefaults, string parentGUIDPrefix)
		{
			InitializeComponent();
			InitializeControlIcons();
			view = v;
			this.host = host;
			this.settings = settings;
			this.showDefaults = showDefaults;
			// Without a host or an IViewCommander, both trees stay null and the popup editors get
			// no PopupControl.
			if (host != null)
			{
				hdReader = host.GetService(typeof(IHdReaderWF)) as IHdReaderWF;
				if (host.GetService(typeof(IViewCommander)) is IViewCommander viewCommander)
				{
					treeViews = viewCommander.CreateViewTree();
					treeViews.MultiSelect = true;
					treeViews.ShowCheckboxes = true;
					treeViews.UseCommandTypeFilter = true;
					treeViews.Control.Dock = DockStyle.Fill;
					treeViews.GUIDPathFilter = parentGUIDPrefix;
					treeViews.CommandTypeFilter = ViewCommandType.TrendTable;
					treeViews.CheckedChanged += treeViews_CheckedChanged;
					// The width set here is only a start value. BeforePopup later resets it to the
					// column's visible width.
					PopupContainerControl popupControl = new PopupContainerControl
					{
						Width = Math.Min(250, colViews.Width),
						Height = 300
					};
					popupControl.Controls.Add(treeViews.Control);
					popupViews.PopupControl = popupControl;
					popupViews.BeforePopup += popupViews_BeforePopup;
					popupViews.Popup += popupViews_Popup;
					popupViews.Disposed += popupEdit_Disposed;
					treeFocus = viewCommander.CreateViewTree();
					treeFocus.ShowNone = true;
					treeFocus.MultiSelect = false;
					treeFocus.ShowCheckboxes = false;
					treeFocus.UseCommandTypeFilter = true;
					treeFocus.Control.Dock = DockStyle.Fill;
					treeFocus.GUIDPathFilter = parentGUIDPrefix;
					treeFocus.CommandTypeFilter = ViewCommandType.TrendTable;
					treeFocus.SelectionChanged += treeFocus_SelectionChanged;
					popupControl = new PopupContainerControl
					{
						Width = Math.Min(250, colFocus.Width),
						Height = 300
					};
					popupControl.Controls.Add(treeFocus.Control);
					popupFocus.PopupControl = popupControl;
					popupFocus.BeforePopup += popupFocus_BeforePopup;
					popupFocus.Popup += popupFocus_Popup;
					popupFocus.Disposed += popupEdit_Disposed;
					UpdateControls();
				}
			}
			// UpdateControls runs only on the commander branch, so the Up and Down buttons are set
			// again here to cover the other path.
			btnUp.Enabled = !cbCommandAll.Checked && gridView.FocusedRowHandle > 0;
			btnDown.Enabled = !cbCommandAll.Checked && gridView.FocusedRowHandle >= 0 && gridView.FocusedRowHandle < gridView.RowCount - 1;
			if (showDefaults)
			{
				gridControl.Visible = false;
				btnAdd.Visible = false;
				btnRemove.Visible = false;
				btnUp.Visible = false;
				btnDown.Visible = false;
				// Shrinks the minimum height so the control ends 3 pixels below cbCommandAll, the
				// lowest control still visible.
				MinimumSize = new Size(MinimumSize.Width, cbCommandAll.Location.Y + cbCommandAll.Height + 3);
			}
			AutoSelectionHelper.Register(Controls);
		}

		private void InitializeControlIcons()
		{
			btnRemove.Image = Icons.Gui.Standard.Images.Delete(16);
			btnAdd.Image = Icons.Gui.Standard.Images.Plus(16);
			btnDown.Image = Icons.Gui.Standard.Images.ArrowDown(16);
			btnUp.Image = Icons.Gui.Standard.Images.ArrowUp(16);
		}

		/// <summary>
		/// Keeps the rule buttons in step with the focus. Checking cbCommandAll disables all
		/// editing. Up needs a row above the focused one, and Down needs a row below it. With 3
		/// rows and row 2 focused, Down is off because 2 &lt; 2 is false.
		/// </summary>
		private void UpdateControls()
		{
			int focusedRowHandle = gridView.FocusedRowHandle;
			btnAdd.Enabled = !cbCommandAll.Checked;
			btnRule.Enabled = !cbCommandAll.Checked && focusedRowHandle >= 0;
			btnRemove.Enabled = !cbCommandAll.Checked && focusedRowHandle >= 0;
			btnUp.Enabled = !cbCommandAll.Checked && focusedRowHandle > 0;
			btnDown.Enabled = !cbCommandAll.Checked && focusedRowHandle >= 0 && focusedRowHandle < gridView.RowCount - 1;
			cbAutoTriggerInvisibleTable.Enabled = !cbCommandAll.Checked;
		}

		/// <summary>
		/// In defaults mode the grid is hidden, so the toggle leaves it alone.
		/// </summary>
		private void checkCommandAll_CheckedChanged(object sender, EventArgs e)
		{
			if (!showDefaults)
			{
				if (cbCommandAll.Checked)
				{
					// Removes the focused-row highlight so the disabled grid shows no selection.
					gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
					gridControl.Enabled = false;
					UpdateControls();
					return;
				}
				UpdateControls();
				if (gridView.RowCount > 0)
				{
					// Moving the focus to the first row can raise FocusedRowChanged, which runs
					// UpdateControls again for that row.
					gridView.FocusedRowHandle = 0;
				}
				gridView.OptionsSelection.EnableAppearanceFocusedRow = true;
				gridControl.Enabled = true;
			}
		}

		private void btnAdd_Click(object sender, EventArgs e)
		{
			using FormRule formRule = new FormRule(GetNextCommandRuleName(), new List<RuleExpression>(), orOperator: false, hdReader);
			if (formRule.ShowDialog(this) == DialogResult.OK)
			{
				settings.CommandRules.Add(new CommandRule(formRule.GetName(), formRule.GetExpressions(), formRule.OrOperator(), autoTrigger: false, Array.Empty<string>(), string.Empty));
				gridView.RefreshData();
				// Sorting and filtering are turned off, so the last row handle is the rule that
				// was just appended.
				gridView.FocusedRowHandle = gridView.RowCount - 1;
			}
		}

		/// <summary>
		/// Tries numbers from 1 upward until the formatted name matches no rule name, ignoring case
		/// under the current culture. If names with 1 and 2 exist, it checks 1, then 2, then
		/// returns the name with 3. The counter is raised after formatting, so the returned name
		/// keeps the last number tested.
		/// </summary>
		private string GetNextCommandRuleName()
		{
			int ruleNumber = 1;
			string ruleName;
			bool nameTaken;
			do
			{
				nameTaken = false;
				ruleName = string.Format(Resources.NewCommandRuleBaseName, ruleNumber);
				foreach (CommandRule commandRule in settings.CommandRules)
				{
					if (string.Equals(commandRule.Name, ruleName, StringComparison.CurrentCultureIgnoreCase))
					{
						nameTaken = true;
						break;
					}
				}
				ruleNumber++;
			}
			while (nameTaken);
			return ruleName;
		}

		/// <summary>
		/// Opens FormRule on the focused rule, filled from its DisplayName, expressions and
		/// operator. Only OK writes the results back, and then the row is redrawn.
		/// btnEdit_DoubleClick calls this with null event arguments, which it never reads.
		/// </summary>
		private void btnEdit_ButtonPressed(object sender, ButtonPressedEventArgs e)
		{
			int focusedRowHandle = gridView.FocusedRowHandle;
			if (focusedRowHandle >= 0 && focusedRowHandle < gridView.RowCount)
			{
				CommandRule commandRule = settings.CommandRules[gridView.GetDataSourceRowIndex(focusedRowHandle)];
				using (FormRule formRule = new FormRule(commandRule.DisplayName, commandRule.Expressions, commandRule.Or, hdReader))
				{
					if (formRule.ShowDialog(this) == DialogResult.OK)
					{
						commandRule.Name = formRule.GetName();
						commandRule.Expressions = formRule.GetExpressions();
						commandRule.Or = formRule.OrOperator();
						gridView.RefreshRow(focusedRowHandle);
					}
					return;
				}
			}
		}

		private void btnEdit_DoubleClick(object sender, EventArgs e)
		{
			// The hit test uses the current cursor position, so only a double-click on a rule cell
			// opens the editor.
			GridHitInfo gridHitInfo = gridView.CalcHitInfo(gridControl.PointToClient(Cursor.Position));
			if (gridHitInfo.RowHandle >= 0 && gridHitInfo.Column == colRule)
			{
				btnEdit_ButtonPressed(gridView, null);
			}
		}

		/// <summary>
		/// Keeps the focus at the same position, or on the new last row. Removing row 2 of 3
		/// focuses min(2, 1) = 1.
		/// </summary>
		private void btnRemove_Click(object sender, EventArgs e)
		{
			int focusedRowHandle = gridView.FocusedRowHandle;
			if (focusedRowHandle >= 0 && focusedRowHandle < gridView.RowCount)
			{
				settings.CommandRules.RemoveAt(gridView.GetDataSourceRowIndex(focusedRowHandle));
				gridView.RefreshData();
				if (gridView.RowCount > 0)
				{
					gridView.FocusedRowHandle = Math.Min(focusedRowHandle, gridView.RowCount - 1);
				}
			}
		}

		/// <summary>
		/// Uses the row handle as the list index, which holds only because the grid allows no
		/// sorting, grouping or filtering. With row 2 focused, items 1 and 2 swap and the focus
		/// moves to row 1.
		/// </summary>
		private void btnUp_Click(object sender, EventArgs e)
		{
			List<CommandRule> commandRules = settings.CommandRules;
			int focusedRowHandle = gridView.FocusedRowHandle;
			if (focusedRowHandle > 0 && focusedRowHandle < commandRules.Count)
			{
				CommandRule ruleAbove = commandRules[focusedRowHandle - 1];
				commandRules[focusedRowHandle - 1] = commandRules[focusedRowHandle];
				commandRules[focusedRowHandle] = ruleAbove;
				gridView.RefreshData();
				gridView.FocusedRowHandle = focusedRowHandle - 1;
			}
		}

		/// <summary>
		/// Mirror of btnUp_Click. The guard Count - 1 keeps the last rule from moving down.
		/// </summary>
		private void btnDown_Click(object sender, EventArgs e)
		{
			List<CommandRule> commandRules = settings.CommandRules;
			int focusedRowHandle = gridView.FocusedRowHandle;
			if (focusedRowHandle >= 0 && focusedRowHandle < commandRules.Count - 1)
			{
				CommandRule ruleBelow = commandRules[focusedRowHandle + 1];
				commandRules[focusedRowHandle + 1] = commandRules[focusedRowHandle];
				commandRules[focusedRowHandle] = ruleBelow;
				gridView.RefreshData();
				gridView.FocusedRowHandle = focusedRowHandle + 1;
			}
		}

		/// <summary>
		/// Builds a comma-separated list of view names for a rule, from its ViewIds or from its
		/// single FocusViewId. Names that come back null or empty are skipped, so names "A", "",
		/// "B" give "A, B". An index out of range or a missing commander gives an empty string.
		/// </summary>
		private string GetViewNames(int srcIndex, bool focus)
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (srcIndex >= 0 && srcIndex < settings.CommandRules.Count)
			{
				CommandRule commandRule = settings.CommandRules[srcIndex];
				if (!(host?.GetService(typeof(IViewCommander)) is IViewCommander viewCommander))
				{
					return stringBuilder.ToString();
				}
				List<string> viewIds;
				if (focus)
				{
					viewIds = new List<string> { commandRule.FocusViewId };
				}
				else
				{
					viewIds = commandRule.ViewIds;
				}
				string[] names = viewCommander.GetNames(viewIds).ToArray();
				foreach (string name in names)
				{
					if (!string.IsNullOrEmpty(name))
					{
						stringBuilder.Append(name);
						stringBuilder.Append(", ");
					}
				}
			}
			// Every appended name is followed by ", ", so a non-empty builder always ends with
			// those two characters.
			if (stringBuilder.Length > 0)
			{
				stringBuilder.Remove(stringBuilder.Length - 2, 2);
			}
			return stringBuilder.ToString();
		}

		private void popupViews_BeforePopup(object sender, EventArgs e)
		{
			popupViews.PopupControl.Width = colViews.VisibleWidth;
		}

		/// <summary>
		/// When the popup opens, the tree's checks are loaded from the focused rule and the editor
		/// text is refreshed.
		/// </summary>
		private void popupViews_Popup(object sender, EventArgs e)
		{
			int focusedRowHandle = gridView.FocusedRowHandle;
			if (focusedRowHandle >= 0 && focusedRowHandle < gridView.RowCount)
			{
				int dataSourceRowIndex = gridView.GetDataSourceRowIndex(focusedRowHandle);
				CommandRule commandRule = settings.CommandRules[dataSourceRowIndex];
				treeViews.CheckedViewIds = commandRule.ViewIds;
				gridView.ActiveEditor.Text = GetViewNames(dataSourceRowIndex, focus: false);
			}
		}

		/// <summary>
		/// Copies the tree's checked ids into the rule's existing ViewIds list. Clear and AddRange
		/// keep the same list instance.
		/// </summary>
		private void treeViews_CheckedChanged(object sender, EventArgs e)
		{
			int focusedRowHandle = gridView.FocusedRowHandle;
			if (focusedRowHandle >= 0 && focusedRowHandle < gridView.RowCount)
			{
				int dataSourceRowIndex = gridView.GetDataSourceRowIndex(focusedRowHandle);
				CommandRule commandRule = settings.CommandRules[dataSourceRowIndex];
				commandRule.ViewIds.Clear();
				commandRule.ViewIds.AddRange(treeViews.CheckedViewIds);
				gridView.ActiveEditor.Text = GetViewNames(dataSourceRowIndex, focus: false);
				settings.CommandRules[dataSourceRowIndex] = commandRule;
			}
		}

		private void popupFocus_BeforePopup(object sender, EventArgs e)
		{
			popupFocus.PopupControl.Width = colFocus.VisibleWidth;
		}

		private void popupFocus_Popup(object sender, EventArgs e)
		{
			// Any non-null Tag works as a guard. It makes treeFocus_SelectionChanged ignore the
			// selection change raised when SelectedViewId is set below.
			popupFocus.Tag = 1;
			int focusedRowHandle = gridView.FocusedRowHandle;
			if (focusedRowHandle >= 0 && focusedRowHandle < gridView.RowCount)
			{
				int dataSourceRowIndex = gridView.GetDataSourceRowIndex(focusedRowHandle);
				CommandRule commandRule = settings.CommandRules[dataSourceRowIndex];
				treeFocus.SelectedViewId = commandRule.FocusViewId;
				gridView.ActiveEditor.Text = GetViewNames(dataSourceRowIndex, focus: true);
			}
			// Clearing the guard afterwards lets later user selections be stored.
			popupFocus.Tag = null;
		}

		/// <summary>
		/// Stores the chosen focus view in the rule and closes the popup, since only one view can
		/// be picked.
		/// </summary>
		private void treeFocus_SelectionChanged(object sender, EventArgs e)
		{
			if (popupFocus.Tag != null)
			{
				return;
			}
			int focusedRowHandle = gridView.FocusedRowHandle;
			if (focusedRowHandle >= 0 && focusedRowHandle < gridView.RowCount)
			{
				int dataSourceRowIndex = gridView.GetDataSourceRowIndex(focusedRowHandle);
				settings.CommandRules[dataSourceRowIndex].FocusViewId = treeFocus.SelectedViewId;
				gridView.ActiveEditor.Text = GetViewNames(dataSourceRowIndex, focus: true);
			}
			if (!(gridView.ActiveEditor is PopupContainerEdit popupContainerEdit))
			{
				return;
			}
			popupContainerEdit.ClosePopup();
		}

		private void gridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			UpdateControls();
		}

		/// <summary>
		/// The Views and Focus columns have no FieldName, so their text is built from the rule at
		/// the data source index.
		/// </summary>
		private void gridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
		{
			if (e.Column == colViews)
			{
				e.DisplayText = GetViewNames(e.ListSourceRowIndex, focus: false);
			}
			else if (e.Column == colFocus)
			{
				e.DisplayText = GetViewNames(e.ListSourceRowIndex, focus: true);
			}
		}

		/// <summary>
		/// Handled is always set, which suppresses the default empty-grid drawing. The hint text is
		/// drawn, inset 4 pixels, only while cbCommandAll is off.
		/// </summary>
		private void gridView_CustomDrawEmptyForeground(object sender, CustomDrawEventArgs e)
		{
			e.Handled = true;
			if (!cbCommandAll.Checked)
			{
				using Brush brush = new SolidBrush(SystemColors.GrayText);
				e.Graphics.DrawString(Resources.EventCommandDescription, e.Appearance.Font, brush, Rectangle.Inflate(e.Bounds, -4, -4));
			}
		}

		/// <summary>
		/// The popup containers built in the constructor belong to no designer container, so they
		/// are disposed together with their repository item.
		/// </summary>
		private void popupEdit_Disposed(object sender, EventArgs e)
		{
			(sender as RepositoryItemPopupContainerEdit)?.PopupControl?.Dispose();
		}

		/// <summary>
		/// Setting the check box raises checkCommandAll_CheckedChanged when its value changes,
		/// which updates the grid's enabled state.
		/// </summary>
		public void LoadProperties()
		{
			cbCommandAll.Checked = settings.CommandAll;
			cbCommandOnSelect.Checked = settings.CommandOnSelect;
			cbAutoTriggerInvisibleTable.Checked = settings.AutoTriggerInvisibleTable;
			gridControl.DataSource = settings.CommandRules;
		}

		/// <summary>
		/// Focus view ids that begin with "_" are stored as empty. The registry is written only in
		/// defaults mode.
		/// </summary>
		public void SaveProperties()
		{
			settings.CommandAll = cbCommandAll.Checked;
			settings.CommandOnSelect = cbCommandOnSelect.Checked;
			settings.AutoTriggerInvisibleTable = cbAutoTriggerInvisibleTable.Checked;
			foreach (CommandRule commandRule in settings.CommandRules)
			{
				if (commandRule.FocusViewId.StartsWith("_"))
				{
					commandRule.FocusViewId = string.Empty;
				}
			}
			if (showDefaults)
			{
				settings.SaveToRegistry();
			}
		}

		public void CancelProperties()
		{
		}

		public void CloseProperties()
		{
		}

		private void checkTrigger_CheckedChanged(object sender, EventArgs e)
		{
			// Closing the editor commits the check value to AutoTrigger at once, without waiting
			// for the cell to lose focus.
			gridView.CloseEditor();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Texts, positions and sizes come from the resource manager. Only colRule and colTrigger
		/// bind to fields (DisplayName and AutoTrigger), and sorting, filtering and grouping are
		/// all turned off, which the row-handle indexing in btnUp_Click and btnDown_Click relies
		/// on.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ControlCommands));
			gbCommands = new GroupBox();
			cbAutoTriggerInvisibleTable = new CheckBox();
			cbCommandOnSelect = new CheckBox();
			btnDown = new Button();
			btnAdd = new Button();
			btnUp = new Button();
			gridControl = new DevExpress.XtraGrid.GridControl();
			gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			colRule = new GridColumn();
			btnRule = new RepositoryItemButtonEdit();
			colViews = new GridColumn();
			popupViews = new RepositoryItemPopupContainerEdit();
			colTrigger = new GridColumn();
			checkTrigger = new RepositoryItemCheckEdit();
			colFocus = new GridColumn();
			popupFocus = new RepositoryItemPopupContainerEdit();
			btnTrendOptions = new RepositoryItemButtonEdit();
			cbCommandAll = new CheckBox();
			btnRemove = new Button();
			toolTip = new ToolTip(components);
			gbCommands.SuspendLayout();
			((ISupportInitialize)gridControl).BeginInit();
			((ISupportInitialize)gridView).BeginInit();
			((ISupportInitialize)btnRule).BeginInit();
			((ISupportInitialize)popupViews).BeginInit();
			((ISupportInitialize)checkTrigger).BeginInit();
			((ISupportInitialize)popupFocus).BeginInit();
			((ISupportInitialize)btnTrendOptions).BeginInit();
			SuspendLayout();
			resources.ApplyResources(gbCommands, "gbCommands");
			gbCommands.Controls.Add(cbAutoTriggerInvisibleTable);
			gbCommands.Controls.Add(cbCommandOnSelect);
			gbCommands.Controls.Add(btnDown);
			gbCommands.Controls.Add(btnAdd);
			gbCommands.Controls.Add(btnUp);
			gbCommands.Controls.Add(gridControl);
			gbCommands.Controls.Add(cbCommandAll);
			gbCommands.Controls.Add(btnRemove);
			gbCommands.Name = "gbCommands";
			gbCommands.TabStop = false;
			resources.ApplyResources(cbAutoTriggerInvisibleTable, "cbAutoTriggerInvisibleTable");
			cbAutoTriggerInvisibleTable.Name = "cbAutoTriggerInvisibleTable";
			cbAutoTriggerInvisibleTable.UseVisualStyleBackColor = true;
			resources.ApplyResources(cbCommandOnSelect, "cbCommandOnSelect");
			cbCommandOnSelect.Name = "cbCommandOnSelect";
			cbCommandOnSelect.UseVisualStyleBackColor = true;
			resources.ApplyResources(btnDown, "btnDown");
			btnDown.Name = "btnDown";
			toolTip.SetToolTip(btnDown, resources.GetString("btnDown.ToolTip"));
			btnDown.UseVisualStyleBackColor = true;
			btnDown.Click += btnDown_Click;
			resources.ApplyResources(btnAdd, "btnAdd");
			btnAdd.Name = "btnAdd";
			toolTip.SetToolTip(btnAdd, resources.GetString("btnAdd.ToolTip"));
			btnAdd.UseVisualStyleBackColor = true;
			btnAdd.Click += btnAdd_Click;
			resources.ApplyResources(btnUp, "btnUp");
			btnUp.Name = "btnUp";
			toolTip.SetToolTip(btnUp, resources.GetString("btnUp.ToolTip"));
			btnUp.UseVisualStyleBackColor = true;
			btnUp.Click += btnUp_Click;
			resources.ApplyResources(gridControl, "gridControl");
			gridControl.MainView = gridView;
			gridControl.Name = "gridControl";
			gridControl.RepositoryItems.AddRange(new RepositoryItem[] { btnRule, checkTrigger, popupViews, popupFocus, btnTrendOptions });
			gridControl.ViewCollection.AddRange(new BaseView[] { gridView });
			gridView.Appearance.FocusedCell.BackColor = SystemColors.Highlight;
			gridView.Appearance.FocusedCell.ForeColor = SystemColors.HighlightText;
			gridView.Appearance.FocusedCell.Options.UseBackColor = true;
			gridView.Appearance.FocusedCell.Options.UseForeColor = true;
			gridView.Appearance.FocusedRow.BackColor = SystemColors.Highlight;
			gridView.Appearance.FocusedRow.ForeColor = SystemColors.HighlightText;
			gridView.Appearance.FocusedRow.Options.UseBackColor = true;
			gridView.Appearance.FocusedRow.Options.UseForeColor = true;
			gridView.Columns.AddRange(new GridColumn[] { colRule, colViews, colTrigger, colFocus });
			gridView.GridControl = gridControl;
			gridView.Name = "gridView";
			gridView.OptionsCustomization.AllowFilter = false;
			gridView.OptionsCustomization.AllowGroup = false;
			gridView.OptionsCustomization.AllowSort = false;
			gridView.OptionsFilter.AllowColumnMRUFilterList = false;
			gridView.OptionsFilter.AllowFilterEditor = false;
			gridView.OptionsFilter.AllowMRUFilterList = false;
			gridView.OptionsHint.ShowCellHints = false;
			gridView.OptionsMenu.EnableColumnMenu = false;
			gridView.OptionsMenu.EnableFooterMenu = false;
			gridView.OptionsMenu.EnableGroupPanelMenu = false;
			gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			gridView.OptionsSelection.EnableAppearanceHideSelection = false;
			gridView.OptionsSelection.UseIndicatorForSelection = false;
			gridView.OptionsView.ShowGroupPanel = false;
			gridView.OptionsView.ShowIndicator = false;
			gridView.CustomDrawEmptyForeground += gridView_CustomDrawEmptyForeground;
			gridView.FocusedRowChanged += gridView_FocusedRowChanged;
			gridView.CustomColumnDisplayText += gridView_CustomColumnDisplayText;
			resources.ApplyResources(colRule, "colRule");
			colRule.ColumnEdit = btnRule;
			colRule.FieldName = "DisplayName";
			colRule.Name = "colRule";
			resources.ApplyResources(btnRule, "btnRule");
			btnRule.Buttons.AddRange(new EditorButton[] { new EditorButton() });
			btnRule.Name = "btnRule";
			btnRule.TextEditStyle = TextEditStyles.HideTextEditor;
			btnRule.ButtonPressed += btnEdit_ButtonPressed;
			btnRule.DoubleClick += btnEdit_DoubleClick;
			resources.ApplyResources(colViews, "colViews");
			colViews.ColumnEdit = popupViews;
			colViews.Name = "colViews";
			resources.ApplyResources(popupViews, "popupViews");
			popupViews.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("popupViews.Buttons")) });
			popupViews.Name = "popupViews";
			popupViews.ShowPopupCloseButton = false;
			resources.ApplyResources(colTrigger, "colTrigger");
			colTrigger.ColumnEdit = checkTrigger;
			colTrigger.FieldName = "AutoTrigger";
			colTrigger.Name = "colTrigger";
			resources.ApplyResources(checkTrigger, "checkTrigger");
			checkTrigger.Name = "checkTrigger";
			checkTrigger.NullStyle = StyleIndeterminate.Unchecked;
			checkTrigger.CheckedChanged += checkTrigger_CheckedChanged;
			resources.ApplyResources(colFocus, "colFocus");
			colFocus.ColumnEdit = popupFocus;
			colFocus.Name = "colFocus";
			resources.ApplyResources(popupFocus, "popupFocus");
			popupFocus.Buttons.AddRange(new EditorButton[] { new EditorButton((ButtonPredefines)resources.GetObject("popupFocus.Buttons")) });
			popupFocus.Name = "popupFocus";
			popupFocus.ShowPopupCloseButton = false;
			resources.ApplyResources(btnTrendOptions, "btnTrendOptions");
			btnTrendOptions.Buttons.AddRange(new EditorButton[] { new EditorButton() });
			btnTrendOptions.Name = "btnTrendOptions";
			btnTrendOptions.TextEditStyle = TextEditStyles.HideTextEditor;
			resources.ApplyResources(cbCommandAll, "cbCommandAll");
			cbCommandAll.Name = "cbCommandAll";
			cbCommandAll.UseVisualStyleBackColor = true;
			cbCommandAll.CheckedChanged += checkCommandAll_CheckedChanged;
			resources.ApplyResources(btnRemove, "btnRemove");
			btnRemove.Name = "btnRemove";
			toolTip.SetToolTip(btnRemove, resources.GetString("btnRemove.ToolTip"));
			btnRemove.UseVisualStyleBackColor = true;
			btnRemove.Click += btnRemove_Click;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(gbCommands);
			Name = "ControlCommands";
			gbCommands.ResumeLayout(false);
			gbCommands.PerformLayout();
			((ISupportInitialize)gridControl).EndInit();
			((ISupportInitialize)gridView).EndInit();
			((ISupportInitialize)btnRule).EndInit();
			((ISupportInitialize)popupViews).EndInit();
			((ISupportInitialize)checkTrigger).EndInit();
			((ISupportInitialize)popupFocus).EndInit();
			((ISupportInitialize)btnTrendOptions).EndInit();
			ResumeLayout(false);
		}
	}
}
