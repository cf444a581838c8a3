/*
 * Edits a TimePeriodsTableSettings object: general command flags, a list of command rules shown in
 * a grid, and the before/after time-period offset. LoadProperties copies the settings into the
 * controls and binds the grid to settings.CommandRules. SaveProperties copies the flags and offset
 * back. Adding, removing, reordering and editing rules, and picking views or a focus view, change
 * that list directly while the control is open. When the host supplies an IViewCommander, two view
 * trees are hosted in the grid's popup editors: the views tree writes the checked ids into the
 * focused rule, and the focus tree writes its single selected id. In defaults mode the grid and
 * list buttons are hidden, and saving also writes to the registry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using qualelia.Client.View;
using qualelia.HD.Client.Forms.Reader;
using qualelia.Icons.Gui.Standard;
using qualelia.Utilities.Forms;
using qualelia.View.TimePeriodsTable.Properties;
using qualelia.View.TimePeriodsTable.Rules;
using qualelia.View.Utility;
using Math = System.Math;

namespace qualelia.View.TimePeriodsTable.Dialogs
{
    internal partial class CommandsSettingsControl : UserControl, IViewPropertyControl
    {
        /// <summary>
        /// Edited object; rule-list operations change its CommandRules at once, while the other
        /// fields change only in SaveProperties.
        /// </summary>
        private readonly TimePeriodsTableSettings settings;
        private readonly IViewHost3 host;
        /// <summary>
        /// When true, the rule grid and its buttons are hidden, the CommandAll handler does
        /// nothing, and SaveProperties also calls SaveToRegistry.
        /// </summary>
        private readonly bool showDefaults;
        /// <summary>
        /// Used as the GUIDPathFilter of both view trees, so they list only views under this
        /// prefix.
        /// </summary>
        private readonly string parentGuidPrefix;
        /// <summary>
        /// Stays null without a host or when the service is absent; it is passed on to every
        /// FormRule dialog.
        /// </summary>
        private readonly IHdReaderWF hdReader;
        /// <summary>
        /// Both trees are created only in InitTreeViews, so they stay null when the host offers no
        /// IViewCommander.
        /// </summary>
        private IViewTree treeViews;
        private IViewTree treeFocus;

        public CommandsSettingsControl(TimePeriodsTableSettings settings, IViewHost3 host, bool showDefaults, string parentGuidPrefix)
        {
            this.settings = settings;
            this.host = host;
            this.showDefaults = showDefaults;
            this.parentGuidPrefix = parentGuidPrefix;
            
            InitializeComponent();
            
            InitializeControlIcons();

            // Offers every AutoTriggerType value; the text shown comes from the two
            // CustomDisplayText handlers at the end.
            comboAutoTrigger.Items.AddRange(Enum.GetValues(typeof(AutoTriggerType)));

            // Without a host there is no reader and no commander, so the popup editors get no
            // PopupControl.
            if (host != null)
            {
                hdReader = host.GetService(typeof(IHdReaderWF)) as IHdReaderWF;
                if (host.GetService(typeof(IViewCommander)) is IViewCommander commander)
                {
                    InitTreeViews(commander);
                }
            }

            // Same rules as UpdateControls: Up needs a row above the focused one, Down needs a row
            // below it.
            btnUp.Enabled = !cbCommandAll.Checked && gridView.FocusedRowHandle > 0;
            btnDown.Enabled = !cbCommandAll.Checked && gridView.FocusedRowHandle >= 0 && gridView.FocusedRowHandle < gridView.RowCount - 1;

            // Defaults mode edits only the general flags and offsets, so all rule-list editing is
            // hidden.
            if (showDefaults)
            {
                gridControl.Visible = false;
                btnAdd.Visible = false;
                btnRemove.Visible = false;
                btnUp.Visible = false;
                btnDown.Visible = false;

                // With the grid hidden, the minimum height ends 3 pixels below the after-period
                // combo, the lowest control still needed.
                this.MinimumSize = new Size(this.MinimumSize.Width, comboAfterTimePeriod.Location.Y + comboAfterTimePeriod.Height + 3);
            }

            AutoSelectionHelper.Register(this.Controls);
        }

        private void InitializeControlIcons()
        {
            btnRemove.Image = Images.Delete(16);
            btnAdd.Image = Images.Plus(16);
            btnDown.Image = Images.ArrowDown(16);
            btnUp.Image = Images.ArrowUp(16);
        }

        /// <summary>
        /// Recomputes which buttons are enabled from the focused row; a checked CommandAll disables
        /// all rule editing. Example with 3 rows: focus 0 enables Remove and Down but not Up; focus
        /// 2 enables Up but not Down.
        /// </summary>
        private void UpdateControls()
        {
            int rowIndex = gridView.FocusedRowHandle;
            btnAdd.Enabled = !cbCommandAll.Checked;
            btnRule.Enabled = !cbCommandAll.Checked && rowIndex >= 0;
            btnRemove.Enabled = !cbCommandAll.Checked && rowIndex >= 0;
            btnUp.Enabled = !cbCommandAll.Checked && rowIndex > 0;
            btnDown.Enabled = !cbCommandAll.Checked && rowIndex >= 0 && rowIndex < gridView.RowCount - 1;
            cbAutoTriggerInvisibleTable.Enabled = !cbCommandAll.Checked;
        }

        /// <summary>
        /// The combos follow the offset checkbox. Each numeric box also needs its combo off index
        /// 0, which SetOffsetMode maps to None, so there is no value to type when the mode is None.
        /// </summary>
        private void UpdateOffsetControls()
        {
            udBeforeTimePeriod.Enabled = cbUseTimePeriodOffset.Checked && comboBeforeTimePeriod.SelectedIndex != 0;
            udAfterTimePeriod.Enabled = cbUseTimePeriodOffset.Checked && comboAfterTimePeriod.SelectedIndex != 0;
            comboBeforeTimePeriod.Enabled = cbUseTimePeriodOffset.Checked;
            comboAfterTimePeriod.Enabled = cbUseTimePeriodOffset.Checked;
        }

        /// <summary>
        /// Binding the grid to the settings list itself means later list changes show up after
        /// RefreshData or RefreshRow.
        /// </summary>
        public void LoadProperties()
        {
            // General settings
            cbCommandAll.Checked = settings.CommandAll;
            cbCommandOnSelect.Checked = settings.CommandOnSelect;
            cbAutoTriggerInvisibleTable.Checked = settings.AutoTriggerInvisibleTable;

            // Command rules
            gridControl.DataSource = settings.CommandRules;

            // Time Period Offset
            cbUseTimePeriodOffset.Checked = settings.UseTimePeriodOffset;
            udBeforeTimePeriod.SetIntValue(settings.OffsetValueBeforeTimePeriod);
            udAfterTimePeriod.SetIntValue(settings.OffsetValueAfterTimePeriod);
            SetOffsetMode(settings.OffsetModeBeforeTimePeriod, comboBeforeTimePeriod);
            SetOffsetMode(settings.OffsetModeAfterTimePeriod, comboAfterTimePeriod);
            comboBeforeTimePeriod.SelectedItem = settings.OffsetModeBeforeTimePeriod;
            comboAfterTimePeriod.SelectedItem = settings.OffsetModeAfterTimePeriod;
        }

        /// <summary>
        /// Maps a mode to its fixed combo index 0 to 4. Any unlisted mode selects index 4
        /// (Percentage), while GetOffsetMode maps an unknown index to None.
        /// </summary>
        private static void SetOffsetMode(OffsetMode mode, ComboBox control)
        {
            switch (mode)
            {
                case OffsetMode.None:
                    control.SelectedIndex = 0;
                    break;
                case OffsetMode.Seconds:
                    control.SelectedIndex = 1;
                    break;
                case OffsetMode.Minutes:
                    control.SelectedIndex = 2;
                    break;
                case OffsetMode.Hours:
                    control.SelectedIndex = 3;
                    break;
                case OffsetMode.Percentage:
                    control.SelectedIndex = 4;
                    break;
                default:
                    control.SelectedIndex = 4;
                    break;
            }
        }

        /// <summary>
        /// Writes the checkbox and offset values back into settings; the rule list needs no copy
        /// because it was edited in place.
        /// </summary>
        public void SaveProperties()
        {
            settings.CommandAll = cbCommandAll.Checked;
            settings.CommandOnSelect = cbCommandOnSelect.Checked;
            settings.AutoTriggerInvisibleTable = cbAutoTriggerInvisibleTable.Checked;
            for (int index = 0; index < settings.CommandRules.Count; index++)
            {
                // Any focus id that starts with an underscore is stored as an empty string.
                if (settings.CommandRules[index].FocusViewId.StartsWith("_"))
                {
                    settings.CommandRules[index].FocusViewId = string.Empty;
                }
            }

            settings.UseTimePeriodOffset = cbUseTimePeriodOffset.Checked;
            settings.OffsetValueBeforeTimePeriod = udBeforeTimePeriod.GetIntValue();
            settings.OffsetValueAfterTimePeriod = udAfterTimePeriod.GetIntValue();
            settings.OffsetModeBeforeTimePeriod = GetOffsetMode(comboBeforeTimePeriod);
            settings.OffsetModeAfterTimePeriod = GetOffsetMode(comboAfterTimePeriod);

            if (showDefaults)
            {
                // do not use Undo/Redo
                settings.SaveToRegistry();
            }
        }

        /// <summary>
        /// Inverse of SetOffsetMode; with no selection (index -1) it returns None.
        /// </summary>
        private static OffsetMode GetOffsetMode(ComboBox control)
        {
            switch (control.SelectedIndex)
            {
                case 0:
                    return OffsetMode.None;
                case 1:
                    return OffsetMode.Seconds;
                case 2:
                    return OffsetMode.Minutes;
                case 3:
                    return OffsetMode.Hours;
                case 4:
                    return OffsetMode.Percentage;
                default:
                    return  OffsetMode.None;
            }
        }

        public void CancelProperties()
        {
        }

        public void CloseProperties()
        {
        }

        /// <summary>
        /// Builds two trees from the commander, both limited to TableGroup views under
        /// parentGuidPrefix. The views tree allows several checked views; the focus tree allows one
        /// selection and shows a None entry. Each tree fills a 300-pixel-high popup that is at most
        /// 250 pixels wide and becomes the PopupControl of its grid editor.
        /// </summary>
        private void InitTreeViews(IViewCommander commander)
        {
            treeViews = commander.CreateViewTree();
            treeViews.MultiSelect = true;
            treeViews.ShowCheckboxes = true;
            treeViews.UseCommandTypeFilter = true;
            treeViews.Control.Dock = DockStyle.Fill;
            treeViews.GUIDPathFilter = parentGuidPrefix;
            treeViews.CommandTypeFilter = ViewCommandType.TableGroup;
   
            treeViews.CheckedChanged += treeViews_CheckedChanged;

            PopupContainerControl popup = new PopupContainerControl
            {
                Width = Math.Min(250, colViews.Width),
                Height = 300
            };
            popup.Controls.Add(treeViews.Control);
            popupViews.PopupControl = popup;

            popupViews.BeforePopup += popupViews_BeforePopup;
            popupViews.Popup += popupViews_Popup;
            // When the repository item is disposed, the popup control built here is disposed with
            // it.
            popupViews.Disposed += popupEdit_Disposed;

            treeFocus = commander.CreateViewTree();
            treeFocus.ShowNone = true;
            treeFocus.MultiSelect = false;
            treeFocus.ShowCheckboxes = false;
            treeFocus.UseCommandTypeFilter = true;
            treeFocus.Control.Dock = DockStyle.Fill;
            treeFocus.GUIDPathFilter = parentGuidPrefix;
            treeFocus.CommandTypeFilter = ViewCommandType.TableGroup;
            
            treeFocus.SelectionChanged += treeFocus_SelectionChanged;

            popup = new PopupContainerControl
            {
                Width = Math.Min(250, colFocus.Width),
                Height = 300
            };
            popup.Controls.Add(treeFocus.Control);
            popupFocus.PopupControl = popup;

            popupFocus.BeforePopup += popupFocus_BeforePopup;
            popupFocus.Popup += popupFocus_Popup;
            popupFocus.Disposed += popupEdit_Disposed;

            // Sets the initial enabled states once the popups exist.
            UpdateControls();
            UpdateOffsetControls();
        }

        /// <summary>
        /// Replaces the focused rule's view ids with the tree's checked ids, then updates the open
        /// editor's text. GetDataSourceRowIndex maps the grid row handle to the list index.
        /// </summary>
        private void treeViews_CheckedChanged(object sender, EventArgs e)
        {
            int rowIndex = gridView.FocusedRowHandle;
            if (rowIndex >= 0 && rowIndex < gridView.RowCount)
            {
                int srcIndex = gridView.GetDataSourceRowIndex(rowIndex);
                CommandRule cr = settings.CommandRules[srcIndex];
                cr.ViewIds.Clear();
                cr.ViewIds.AddRange(treeViews.CheckedViewIds);
                gridView.ActiveEditor.Text = GetViewNames(srcIndex, false);
                // Writes the rule back into its list slot after the change.
                settings.CommandRules[srcIndex] = cr;
            }
        }
       
        private void treeFocus_SelectionChanged(object sender, EventArgs e)
        {
            // popupFocus_Popup sets Tag while it loads the current selection, so a selection
            // change made by that load is neither saved nor allowed to close the popup.
            if (popupFocus.Tag != null) return;

            int rowIndex = gridView.FocusedRowHandle;
            if (rowIndex >= 0 && rowIndex < gridView.RowCount)
            {
                int srcIndex = gridView.GetDataSourceRowIndex(rowIndex);
                settings.CommandRules[srcIndex].FocusViewId = treeFocus.SelectedViewId;
                gridView.ActiveEditor.Text = GetViewNames(srcIndex, true);
            }

            // Single selection, so the popup closes as soon as a view is chosen.
            if (gridView.ActiveEditor is PopupContainerEdit editor)
            {
                editor.ClosePopup();
            }
        }

        /// <summary>
        /// Turning CommandAll on disables the grid and its focused-row highlight. Turning it off
        /// re-enables them and focuses the first row, if there is one.
        /// </summary>
        private void checkCommandAll_CheckedChanged(object sender, EventArgs e)
        {
            if (showDefaults)
            {
                return;
            }

            if (cbCommandAll.Checked)
            {
                gridView.OptionsSelection.EnableAppearanceFocusedRow = false;
                gridControl.Enabled = false;
                UpdateControls();
            }
            else
            {
                UpdateControls();

                if (gridView.RowCount > 0)
                {
                    gridView.FocusedRowHandle = 0;
                }

                gridView.OptionsSelection.EnableAppearanceFocusedRow = true;
                gridControl.Enabled = true;
            }
        }

        /// <summary>
        /// On OK, appends a rule with the dialog's name, expressions and operator, no auto trigger,
        /// no views and an empty focus id, then focuses the new last row.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            using (FormRule dialog = new FormRule(GetNextCommandRuleName(), new List<RuleExpression>(), false, hdReader))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    settings.CommandRules.Add(new CommandRule(dialog.GetName(), dialog.GetExpressions(), dialog.OrOperator(), AutoTriggerType.None, Array.Empty<string>(), string.Empty));
                    gridView.RefreshData();
                    gridView.FocusedRowHandle = gridView.RowCount - 1;
                }
            }
        }

        /// <summary>
        /// Tries numbers 1, 2, 3 in the resource name format until no rule has that name, ignoring
        /// case. If the names for 1 and 2 exist, the result uses 3. The loop ends because the rule
        /// list is finite.
        /// </summary>
        private string GetNextCommandRuleName()
        {
            string name;
            bool exists;
            int count = 1;
            do
            {
                exists = false;
                name = string.Format(Resources.NewCommandRuleBaseName, count);
                foreach (CommandRule rule in settings.CommandRules)
                {
                    if (string.Compare(rule.Name, name, true) == 0)
                    {
                        exists = true;
                        break;
                    }
                }
                count++;
            } while (exists);

            return name;
        }

        /// <summary>
        /// Removes the rule behind the focused row, then keeps focus at the same position or moves
        /// it to the new last row. Removing the last of 5 rows (handle 4) focuses handle 3.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            int rowIndex = gridView.FocusedRowHandle;
            if (rowIndex >= 0 && rowIndex < gridView.RowCount)
            {
                settings.CommandRules.RemoveAt(gridView.GetDataSourceRowIndex(rowIndex));
                gridView.RefreshData();
                if (gridView.RowCount > 0)
                {
                    gridView.FocusedRowHandle = Math.Min(rowIndex, gridView.RowCount - 1);
                }
            }
        }

        /// <summary>
        /// Uses the row handle directly as the list index. This holds because the designer disables
        /// sorting, filtering and grouping, so rows follow list order. Example: focus 2 swaps rules
        /// 1 and 2, and focus moves to 1.
        /// </summary>
        private void btnUp_Click(object sender, EventArgs e)
        {
            List<CommandRule> rules = settings.CommandRules;

            int rowIndex = gridView.FocusedRowHandle;
            if (rowIndex > 0 && rowIndex < rules.Count)
            {
                CommandRule rule = rules[rowIndex - 1];
                rules[rowIndex - 1] = rules[rowIndex];
                rules[rowIndex] = rule;
                gridView.RefreshData();
                gridView.FocusedRowHandle = rowIndex - 1;
            }
        }

        /// <summary>
        /// Mirror of btnUp_Click: requires a row below. For example, focus 0 swaps rules 0 and 1,
        /// and focus moves to 1.
        /// </summary>
        private void btnDown_Click(object sender, EventArgs e)
        {
            List<CommandRule> rules = settings.CommandRules;

            int rowIndex = gridView.FocusedRowHandle;
            if (rowIndex >= 0 && rowIndex < rules.Count - 1)
            {
                CommandRule rule = rules[rowIndex + 1];
                rules[rowIndex + 1] = rules[rowIndex];
                rules[rowIndex] = rule;
                gridView.RefreshData();
                gridView.FocusedRowHandle = rowIndex + 1;
            }
        }

        /// <summary>
        /// Opens FormRule with the focused rule's name, expressions and operator. On OK it updates
        /// that rule object in place and repaints only its row. The event args are never read, so
        /// the double-click handler can pass null.
        /// </summary>
        private void btnEdit_ButtonPressed(object sender, ButtonPressedEventArgs e)
        {
            int rowIndex = gridView.FocusedRowHandle;
            if (rowIndex >= 0 && rowIndex < gridView.RowCount)
            {
                CommandRule rule = settings.CommandRules[gridView.GetDataSourceRowIndex(rowIndex)];
                using (FormRule dialog = new FormRule(rule.DisplayName, rule.Expressions, rule.Or, hdReader))
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        rule.Name = dialog.GetName();
                        rule.Expressions = dialog.GetExpressions();
                        rule.Or = dialog.OrOperator();
                        gridView.RefreshRow(rowIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Hit-tests at the cursor position and opens the editor only for a data row in the rule
        /// column.
        /// </summary>
        private void btnEdit_DoubleClick(object sender, EventArgs e)
        {
            var hitInfo = gridView.CalcHitInfo(gridControl.PointToClient(Cursor.Position));
            if (hitInfo.RowHandle >= 0 && hitInfo.Column == colRule)
            {
                btnEdit_ButtonPressed(gridView, null);
            }
        }

        private void cbUseTimePeriodOffset_CheckedChanged(object sender, EventArgs e)
        {
            UpdateOffsetControls();
        }

        private void comboBeforeTimePeriod_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateOffsetControls();
        }

        private void comboAfterTimePeriod_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateOffsetControls();
        }

        /// <summary>
        /// Resolves view ids to names through the commander and joins the non-empty ones with ", ".
        /// It returns an empty string for an index out of range or when there is no commander.
        /// Example: names "A", "" and "B" give "A, B". With focus=true only the rule's focus id is
        /// resolved.
        /// </summary>
        private string GetViewNames(int srcIndex, bool focus)
        {
            StringBuilder sb = new StringBuilder();
            if (srcIndex >= 0 && srcIndex < settings.CommandRules.Count)
            {
                CommandRule cc = settings.CommandRules[srcIndex];
                if (host?.GetService(typeof(IViewCommander)) is not IViewCommander commander)
                {
                    return sb.ToString();
                }
                List<string> viewIds;
                if (focus)
                {
                    viewIds = new List<string> { cc.FocusViewId };
                }
                else
                {
                    viewIds = cc.ViewIds;
                }

                foreach (string name in commander.GetNames(viewIds))
                {
                    if (!string.IsNullOrEmpty(name))
                    {
                        sb.Append(name);
                        sb.Append(", ");
                    }
                }
            }

            // Drops the trailing ", " added after the last name.
            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 2, 2);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Before each opening, the popup width is set to the column's visible width, replacing the
        /// initial width of at most 250.
        /// </summary>
        private void popupViews_BeforePopup(object sender, EventArgs e)
        {
            popupViews.PopupControl.Width = colViews.VisibleWidth;
        }

        /// <summary>
        /// Loads the focused rule's view ids into the tree as checks and shows their names in the
        /// editor.
        /// </summary>
        private void popupViews_Popup(object sender, EventArgs e)
        {
            int rowIndex = gridView.FocusedRowHandle;
            if (rowIndex >= 0 && rowIndex < gridView.RowCount)
            {
                int srcIndex = gridView.GetDataSourceRowIndex(rowIndex);
                CommandRule cc = settings.CommandRules[srcIndex];
                treeViews.CheckedViewIds = cc.ViewIds;
                gridView.ActiveEditor.Text = GetViewNames(srcIndex, false);
            }
        }

        private void popupFocus_BeforePopup(object sender, EventArgs e)
        {
            popupFocus.PopupControl.Width = colFocus.VisibleWidth;
        }

        /// <summary>
        /// Tag is non-null only while the selection is loaded here; see the guard in
        /// treeFocus_SelectionChanged.
        /// </summary>
        private void popupFocus_Popup(object sender, EventArgs e)
        {
            popupFocus.Tag = 1;
            int rowIndex = gridView.FocusedRowHandle;
            if (rowIndex >= 0 && rowIndex < gridView.RowCount)
            {
                int srcIndex = gridView.GetDataSourceRowIndex(rowIndex);
                CommandRule cc = settings.CommandRules[srcIndex];
                treeFocus.SelectedViewId = cc.FocusViewId;
                gridView.ActiveEditor.Text = GetViewNames(srcIndex, true);
            }
            popupFocus.Tag = null;
        }

        private void popupEdit_Disposed(object sender, EventArgs e)
        {
            (sender as RepositoryItemPopupContainerEdit)?.PopupControl?.Dispose();
        }

        /// <summary>
        /// Focus moves change which rule-editing buttons apply.
        /// </summary>
        private void gridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// The views and focus columns have no FieldName, so their text is computed here from the
        /// rule at the list source index.
        /// </summary>
        private void gridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            if (e.Column == colViews)
            {
                e.DisplayText = GetViewNames(e.ListSourceRowIndex, false);
            }
            else if (e.Column == colFocus)
            {
                e.DisplayText = GetViewNames(e.ListSourceRowIndex, true);
            }
        }

        /// <summary>
        /// Handles the empty-grid paint itself, suppressing the default drawing. It shows the
        /// description in gray, inset 4 pixels, and nothing when CommandAll is checked.
        /// </summary>
        private void gridView_CustomDrawEmptyForeground(object sender, CustomDrawEventArgs e)
        {
            e.Handled = true;
            if (cbCommandAll.Checked)
            {
                return;
            }

            using (Brush drawBrush = new SolidBrush(SystemColors.GrayText))
            {
                e.Graphics.DrawString(Resources.TimePeriodCommandDescription, e.Appearance.Font, drawBrush, Rectangle.Inflate(e.Bounds, -4, -4));
            }
        }

        /// <summary>
        /// Shows the localized text of the trigger in the cell and closed editor.
        /// </summary>
        private void comboAutoTrigger_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
	        if (e.Value is AutoTriggerType autoTriggerType)
	        {
                e.DisplayText = autoTriggerType.GetLocalizableText();
            }
        }

        /// <summary>
        /// Shows the same localized text for each entry in the drop-down list.
        /// </summary>
        private void comboAutoTrigger_CustomItemDisplayText(object sender, CustomItemDisplayTextEventArgs e)
        {
	        if (e.Value is AutoTriggerType autoTriggerType)
	        {
                e.DisplayText = autoTriggerType.GetLocalizableText();
            }
        }
    }
}
