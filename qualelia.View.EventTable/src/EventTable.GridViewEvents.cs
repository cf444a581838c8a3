/*
 * Event handlers that make the grid in the event table look and behave as it should. Row and cell
 * styling comes from color rules, style info in each row's signal, focus highlighting and special
 * painting of the auto-filter row. Editing is gated per column and mode; some columns briefly
 * pause a live view while an editor is open, and the HiddenEditor handler resumes it and scrolls
 * back to the same top row. Column layout changes are written back to settings, and while grouping
 * is on, sorting is turned into group-summary sorting. The handlers share state fields on the
 * control, such as tempPaused, ignoreTriggerEdit, ignoreSorting and the sorted column and order.
 */
using DevExpress.Data;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.Client.View;
using qualelia.Data;
using qualelia.HD.Common;
using qualelia.HD.Client.SharedObjects;
using qualelia.Processing;
using qualelia.Utility;
using qualelia.Utility.Async;
using qualelia.View.Event;
using qualelia.View.Event.Interface;
using qualelia.View.EventTable.Properties;
using qualelia.View.HdQueries;
using qualelia.View.Utility.Enums;
using Logging = qualelia.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using qualelia;

namespace qualelia.View.EventTable
{
    public partial class EventTable : UserControl, IView3, IView, IDisposable, IViewWithProperties2, IViewWithProperties, ICommandingView, IInteractiveView, IScaledView
    {
        #region Event handling

        /// <summary>
        /// Runs before the grid moves focus for the key, so the handle is shifted by one to name
        /// the row that Up or Down is about to focus. For example, focus on row 5 and Down gives
        /// TryRowCommand(6). Other keys pass the current focused handle unchanged.
        /// </summary>
        private void gridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (!settings.CommandOnSelect)
                return;

            int handle = gridView.FocusedRowHandle;
            if (e.KeyCode == Keys.Up)
                handle -= 1;
            else if (e.KeyCode == Keys.Down)
                handle += 1;

            TryRowCommand(handle);
        }

        /// <summary>
        /// The RowStyle handler checks the focused handle, so both rows must be repainted for the
        /// highlight to move from the old row to the new one.
        /// </summary>
        private void gridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Refresh the rows with old and new focus
            gridView.InvalidateRow(e.PrevFocusedRowHandle);
            gridView.InvalidateRow(e.FocusedRowHandle);
        }

        /// <summary>
        /// Maps the play mode to the StyleModes flag that color rules are tested against. Live,
        /// Pause and Offline all count as Live. Any mode without a case here, such as Online or
        /// AlarmPareto, gives StyleModes.All.
        /// </summary>
        private StyleModes GetCurrentStyleRule()
        {
            switch (settings.Mode)
            {
                case PlayMode.Live:
                    return StyleModes.Live;
                case PlayMode.Pause:
                    return StyleModes.Live;
                case PlayMode.Offline:
                    return StyleModes.Live;
                case PlayMode.Query:
                    return StyleModes.Query;
                case PlayMode.Alarm:
                    return StyleModes.Alarm;
            }

            return StyleModes.All;
        }

        /// <summary>
        /// Checks if the given ColorRule applies, both in the current mode and with the given EventReaderData.
        /// </summary>
        private bool CheckColorRule(ColorRule rule, EventReaderData data)
        {
            // Is the rule enabled?
            if ((rule.AllowedModes & GetCurrentStyleRule()) == 0)
                return false;

            return rule.AppliesTo(data);
        }

        /// <summary>
        /// Negative handles are group rows or the auto-filter row and get only their special
        /// styling before returning. Data rows are styled by the first matching color rule, or else
        /// by the signal's "Style" info. The focus highlight is applied last, so it overrides both.
        /// </summary>
        private void gridView_RowStyle(object sender, RowStyleEventArgs e)
        {
            if (e.RowHandle < 0)
            {
                if (gridView.IsGroupRow(e.RowHandle))
                {
                    // Highlight selected group rows like normal selected rows
                    if (e.RowHandle == gridView.FocusedRowHandle && settings.SelectedRowDisplayStyle != GridSelectedRowDisplayStyle.Solid)
                    {
                        e.Appearance.BackColor = SystemColors.Highlight;
                        e.Appearance.ForeColor = SystemColors.HighlightText;
                    }
                    // A group whose display text matches doubleClickGroup is also highlighted,
                    // with black text. This runs after the focus check, so it wins when both
                    // apply.
                    if (doubleClickGroup == gridView.GetGroupRowDisplayText(e.RowHandle))
                    {
                        e.Appearance.BackColor = SystemColors.Highlight;
                        e.Appearance.ForeColor = Color.Black;
                    }
                }
                else if (e.RowHandle == GridControl.AutoFilterRowHandle)
                {
                    // Style for the filterrow
                    e.Appearance.BackColor = IsFilterActive() ? Color.LightGreen : SystemColors.Window;
                    e.Appearance.ForeColor = SystemColors.ControlText;
                }
                return;
            }

            // In AlarmPareto mode no row data is looked up, so those rows get only the focus
            // highlight at the end of the method.
            EventReaderData data = null;
            if (settings.Mode != PlayMode.AlarmPareto)
            {
                if (gridView.DataSource is IList<EventReaderData> list)
                {
                    int index = gridView.GetDataSourceRowIndex(e.RowHandle);
                    if(index >= 0 && index < list.Count)
                        data = list[index];
                }

                if (data == null)
                    return;

                // Check all rules first
                bool ruleApplies = false;
                // Rules are tested in list order and the loop stops at the first match, so earlier
                // rules in settings take priority.
                foreach (var rule in settings.ColorRules)
                {
                    if (CheckColorRule(rule, data))
                    {
                        e.Appearance.Font = settings.GetFont(rule.Bold, rule.Italic);
                        e.Appearance.BackColor = rule.BackColor;
                        e.Appearance.ForeColor = rule.ForeColor;
                        ruleApplies = true;
                        break;
                    }
                }
                
                // Check info
                if (!ruleApplies)
                {
                    if (data.Signal is HdReaderSignal signal)
                    {
                        // Style info is used when the signal has no "UseStyle" entry or when its
                        // first value is 1.
                        List<int> details = signal.GetInfoInts("UseStyle");
                        if (details == null || details[0] == 1)
                        {
                            details = signal.GetInfoInts("Style");           // bold, italic, fore, back
                            if (details != null)
                            {
                                // If the info list is too short or holds bad values, the exception
                                // is swallowed. Any font or color already set before the failure
                                // stays in place.
                                try
                                {
                                    e.Appearance.Font = settings.GetFont(details[0] == 1, details[1] == 1);
                                    e.Appearance.ForeColor = Color.FromArgb(details[2]);
                                    e.Appearance.BackColor = Color.FromArgb(details[3]);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                
            }

            // Highlight selected rows
            if (e.RowHandle == gridView.FocusedRowHandle && settings.SelectedRowDisplayStyle != GridSelectedRowDisplayStyle.Solid)
            {
                e.Appearance.BackColor = SystemColors.Highlight;
                e.Appearance.ForeColor = SystemColors.HighlightText;
            }
        }

        private bool IsFilterActive()
        {
            // Active when the filter panel is open/visible
            return gridView.IsShowFilterPanel; 
        }

        /// <summary>
        /// Draws the auto-filter row cells by hand: an icon for the trigger filter, a check box for
        /// check-edit columns, and raw text for date columns. Outside the filter row, word-wrap
        /// columns are drawn with formatWordWrap.
        /// </summary>
        private void gridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            if (e.RowHandle == GridControl.AutoFilterRowHandle)
            {
                if (e.Column == colTrigger)
                {
                    e.Handled = true;
                    if (e.Column.FilterInfo.Value == null)
                        return;

                    // A filter value of 1 shows the Import icon; any other non-null value shows
                    // Export. The rectangle centers the image: a 40x20 cell and a 16x16 icon give
                    // an offset of (12, 2).
                    Image image = ((int)e.Column.FilterInfo.Value == 1) ?
                        qualelia.Icons.Gui.Standard.Images.Import(16) :
                        qualelia.Icons.Gui.Standard.Images.Export(16);

                    e.Appearance.DrawBackground(e.Cache, e.Bounds);
                    e.Graphics.DrawImageUnscaledAndClipped(image, 
                        new Rectangle(e.Bounds.X + (e.Bounds.Width - image.Width) / 2,
                                      e.Bounds.Y + (e.Bounds.Height - image.Height) / 2, 
                                      Math.Min(e.Bounds.Width, image.Width), 
                                      Math.Min(e.Bounds.Height, image.Height)));
                }

                else if (e.Column.ColumnEdit is RepositoryItemCheckEdit checkEditor)
                {
                    e.Handled = true;
                    e.Appearance.DrawBackground(e.Cache, e.Bounds);

                    // A temporary copy of the column's check editor, forced to the default box
                    // style, paints the filter value into the cell. The using block disposes it
                    // after drawing.
                    using (RepositoryItemCheckEdit editor = new RepositoryItemCheckEdit())
                    {
                        // Create check editor and calculate how it should appear.
                        editor.Assign(checkEditor);
                        editor.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.Default;
                        if (editor.CreateViewInfo() is DevExpress.XtraEditors.ViewInfo.CheckEditViewInfo cei)
                        {
                            cei.Bounds = e.Bounds;
                            cei.CalcViewInfo(e.Graphics);
                            cei.EditValue = e.Column.FilterInfo.Value;
                            cei.Painter.Draw(new DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs(cei, e.Cache, e.Bounds));
                        }
                    }
                }
                else if(e.Column.ColumnEdit is RepositoryItemDateEdit)
                {
                    // Handled is left false, so the grid still does the drawing, but it shows the
                    // filter value's ToString text.
                    if(e.Column.FilterInfo?.Value!=null)
                        e.DisplayText = e.Column.FilterInfo.Value.ToString() ;
                }
            }
            else if (SupportsWordWrap(e.Column))
            {
                e.Handled = true;
                e.Appearance.DrawBackground(e.Cache, e.Bounds);
                e.Graphics.DrawString(e.DisplayText, e.Appearance.Font, e.Cache.GetSolidBrush(e.Appearance.ForeColor), e.Bounds, formatWordWrap);
            }
        }

        /// <summary>
        /// Columns drawn by their own editors (check, trigger, ack comment, note file, hyperlink)
        /// are excluded. Every other column, including a null one, is handled as text: null returns
        /// false, the rest return true.
        /// </summary>
        private bool SupportsWordWrap(GridColumn column)
        {
            if (column == null)
                return false;

            if (column.ColumnEdit == checkEdit)
                return false;

            if (column.ColumnEdit == triggerEdit)
                return false;

            if (column.ColumnEdit == ackCommentEdit)
                return false;

            if (column.ColumnEdit == noteFileEdit)
                return false;

            if (column.ColumnEdit == repositoryItemHyperLinkEdit1)
                return false;

            return true;
        }

        /// <summary>
        /// Only note rows with a non-empty FileName get noteFileEdit in the attachment column.
        /// Every other row keeps the column's default editor.
        /// </summary>
        private void gridView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            if (e.RowHandle < 0)
                return;

            if (e.Column == colAttachment)
            {
                EventReaderData erd = null;
                lock (dataLock)
                {
                    if (gridView.DataSource is IList<EventReaderData> list)
                    {
                        int index = gridView.GetDataSourceRowIndex(e.RowHandle);
                        if (index >= 0 && index < list.Count)
                            erd = list[index];
                    }
                }

                if (erd != null && erd.IsNote() && !string.IsNullOrEmpty(erd.GetTextValue("FileName")))
                {
                    e.RepositoryItem = noteFileEdit;
                }
            }
        }

        /// <summary>
        /// Decides whether an editor may open. Offline mode allows every editor. In Online mode,
        /// columns in tempPauseColumns pause the view first. While a query request is running
        /// (queryRequestId &gt;= 0), those columns are blocked. The ack comment column needs
        /// AllowAck, and the attachment column needs a note row with a file name.
        /// </summary>
        private void gridView_ShowingEditor(object sender, CancelEventArgs e)
        {
            if (settings.Mode == PlayMode.Offline)
                return;

            bool pause = false;
            GridColumn col = gridView.FocusedColumn;
            if (tempPauseColumns.Contains(col))
            {
                switch (settings.Mode)
                {
                    case PlayMode.Online:
                        pause = true;
                        break;
                    case PlayMode.Query:
                        if (queryRequestId >= 0)
                        {
                            // Clearing the focused column along with cancelling leaves no column
                            // in a pending edit state.
                            gridView.FocusedColumn = null;
                            e.Cancel = true;
                            return;
                        }
                        break;
                }
            }

            if (col == colAckComment && !settings.AllowAck)
            {
                gridView.FocusedColumn = null;
                e.Cancel = true;
                return;
            }

            if(col == colAttachment)
            {
                EventReaderData erd = null;
                lock (dataLock)
                {
                    if (gridView.DataSource is IList<EventReaderData> list)
                    {
                        int index = gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle);
                        if (index >= 0 && index < list.Count)
                            erd = list[index];
                    }
                }

                if (erd == null || !erd.IsNote() || string.IsNullOrEmpty(erd.GetTextValue("FileName")))
                {
                    gridView.FocusedColumn = null;
                    e.Cancel = true;
                    return;
                }
            }

            if (!pause)
                return;

            // The first editor request is cancelled. The top row and focus are saved so they can
            // be restored after the pause changes the data.
            e.Cancel = true;
            int rowTop = gridView.TopRowIndex;
            int rowFocus = gridView.FocusedRowHandle;
            // Deferred with BeginInvoke so that pausing and reopening the editor run after this
            // event has finished, not inside it. The view is then restored and ShowEditor is
            // called again.
            BeginInvoke(new System.Action(() =>
            {
                GoPause();
                tempPaused = true;
                gridView.FocusedColumn = col;
                gridView.TopRowIndex = rowTop;
                gridView.FocusedRowHandle = rowFocus;
                gridView.ShowEditor();
            }));
        }

        /// <summary>
        /// For the auto-filter row, the editor is loaded with the column's current filter value and
        /// given the same colors that RowStyle uses for that row.
        /// </summary>
        private void gridView_ShownEditor(object sender, EventArgs e)
        {
            if (gridView.FocusedRowHandle != GridControl.AutoFilterRowHandle)
                return;

            // Setting EditValue can raise triggerEdit_SelectedIndexChanged. This flag stops that
            // programmatic change from closing the editor at once.
            ignoreTriggerEdit = true;
            gridView.ActiveEditor.EditValue = gridView.FocusedColumn.FilterInfo.Value;
            gridView.ActiveEditor.BackColor = IsFilterActive() ? Color.LightGreen : SystemColors.Window;
            gridView.ActiveEditor.ForeColor = SystemColors.ControlText;
            ignoreTriggerEdit = false;
        }

        /// <summary>
        /// Undoes the pause started by ShowingEditor. The data item shown at the top is found
        /// before going live, and afterwards the list is searched for the same object so the view
        /// scrolls back to it.
        /// </summary>
        private void gridView_HiddenEditor(object sender, EventArgs e)
        {
            if (!tempPaused)
                return;

            EventReaderData prevFocused = null;
            int rowTop = gridView.TopRowIndex;
            int indexTop = gridView.GetDataSourceRowIndex(rowTop);              // needed in case we were paused

            lock (dataLock)
            {
                if (gridView.DataSource is IList<EventReaderData> list)
                {
                    if (indexTop >= 0 && indexTop < list.Count)
                        prevFocused = list[indexTop];
                }
            }

            GoLive();

            tempPaused = false;

            if (prevFocused == null)
                return;

            // Re-locate the top row that is displayed before it was paused.
            lock (dataLock)
            {
                if (!(gridView.DataSource is IList<EventReaderData> list))
                    return;

                // IndexOf returns -1 if the item is no longer in the list after going live; in
                // that case the scroll position is left as GoLive set it.
                int index = list.IndexOf(prevFocused);
                if (index >= 0 && index < list.Count)
                {
                    rowTop = gridView.GetRowHandle(index);
                    gridView.TopRowIndex = rowTop;
                }
            }
        }

        /// <summary>
        /// When the user picks a trigger value in the filter row, closing the editor applies the
        /// filter at once. The guard flag skips this while ShownEditor loads the value itself.
        /// </summary>
        private void triggerEdit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (gridView.FocusedColumn == colTrigger &&
                gridView.FocusedRowHandle == GridControl.AutoFilterRowHandle &&
                !ignoreTriggerEdit )
            {
                gridView.CloseEditor();
            }
        }

        /// <summary>
        /// Column drags within the grid save the new layout. Drags flagged as external are skipped.
        /// </summary>
        private void gridView_DragObjectDrop(object sender, DragObjectDropEventArgs e)
        {
            if (bExternalDrag)
                return;
            SaveVisibleColumnsToSettings();
        }

        /// <summary>
        /// Each data row is made as tall as its tallest visible cell. Each cell's text is measured
        /// with the row font in the column width minus 3, and the result is rounded up. For
        /// example, a default height of 18 and a cell measuring 33.2 high gives 34.
        /// </summary>
        private void gridView_CalcRowHeight(object sender, RowHeightEventArgs e)
        {
            if (e.RowHandle < 0)
                return;

            using (Graphics g = gridControl.CreateGraphics())
            {
                int maxHeight = e.RowHeight;
                foreach (GridColumn col in gridView.Columns)
                {
                    if (col.Visible)
                    {
                        string text = gridView.GetRowCellDisplayText(e.RowHandle, col);
                        maxHeight = Math.Max(maxHeight, Size.Ceiling(g.MeasureString(text, gridView.Appearance.Row.Font, col.VisibleWidth - 3)).Height);
                    }
                }
                e.RowHeight = maxHeight;
            }
        }

        /// <summary>
        /// Supplies values for unbound columns. The group column takes its value from the field
        /// named in settings.GroupField. Attachment and annotation columns read "FileName" and
        /// "Comment". Extra field columns strip their 6-character "Extra_" prefix: "Extra_Speed"
        /// reads "Speed".
        /// </summary>
        private void gridView_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
        {
            if (settings.UseGrouping && !string.IsNullOrEmpty(settings.GroupField) && e.Column == colGroup)
            {
                SetFieldValue(settings.GroupField, e);
            }
            if(e.Column == colAttachment)
            {
                SetFieldValue("FileName", e);
            }
            else if(e.Column == colAnnotation)
            {
                SetFieldValue("Comment", e);
            }
            else if (fieldColumns.TryGetValue(e.Column.FieldName, out GridColumn col) && e.Column == col)
            {
                SetFieldValue(col.FieldName.Remove(0, 6), e); // cut off Extra_ to get the FieldName.
            }
        }

        /// <summary>
        /// Reads the field from the row's data. A string result wins and switches the column to
        /// String type. A NaN number leaves the value unset, so the cell stays empty. Decimal
        /// columns get the float itself; all others get it formatted in the current culture.
        /// </summary>
        private void SetFieldValue(String columnFieldName, CustomColumnDataEventArgs e)
        {
            if (!(gridView.DataSource is IList<EventReaderData> source))
                return;

            if (e.ListSourceRowIndex < 0)
                return;

            if (e.ListSourceRowIndex >= source.Count)
                return;

            source[e.ListSourceRowIndex].GetFieldValue(columnFieldName, out string stringDisplay, out float display, out byte[] raw);
            if (stringDisplay != null)
            {
                e.Column.UnboundType = UnboundColumnType.String;
                e.Value = stringDisplay;
                return;
            }
            else if (float.IsNaN(display))
            {
                return;
            }
            else if (e.Column.UnboundType == UnboundColumnType.Decimal)
                e.Value = display;
            else
                e.Value = display.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        private void gridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateCopyAndExportButtons();
        }

        /// <summary>
        /// Called from a menu item whose Tag holds the column. The column's visibility is toggled
        /// and the check mark is synced. A column made visible is moved to the end, and then the
        /// layout is saved.
        /// </summary>
        private void gridView_ColumnVisibilityChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if ((!(item?.Tag is GridColumn col)))
                return;
            col.Visible ^= true;
            item.Checked = col.Visible;

            UpdateColumnAutoWidth();
            if (col.Visible)
                col.VisibleIndex = gridView.VisibleColumns.Count - 1;       // This add the column to the end of the columnlist
            SaveVisibleColumnsToSettings();
        }

        private void gridView_ColumnWidthChanged(object sender, ColumnEventArgs e)
        {
            // A manual width change turns off automatic column widths, so the grid no longer
            // stretches the new width away.
            gridView.OptionsView.ColumnAutoWidth = false;
            UpdateColumnAutoWidth();
            SaveVisibleColumnsToSettings();
        }

        private void gridView_ColumnPositionChanged(object sender, EventArgs e)
        {
            SaveVisibleColumnsToSettings();
        }

        private void gridControl_Resize(object sender, EventArgs e)
        {
            UpdateColumnAutoWidth();
        }

        /// <summary>
        /// When selection is shown in the indicator (any style but Frame), the filter row's
        /// indicator image is removed.
        /// </summary>
        private void gridView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            if (settings.SelectedRowDisplayStyle == GridSelectedRowDisplayStyle.Frame)
                return;

            if (e.RowHandle != GridControl.AutoFilterRowHandle)
                return;

            if (e.Info.IsRowIndicator)
                e.Info.ImageIndex = -1;
        }

        private void UpdateSelectedRowDisplayStyle(GridSelectedRowDisplayStyle selectedRowDisplayStyle)
        {
            // Frame style hides the indicator column entirely; the other styles show it and use it
            // to mark selection.
            gridView.OptionsSelection.UseIndicatorForSelection = selectedRowDisplayStyle != GridSelectedRowDisplayStyle.Frame;
            gridView.OptionsView.ShowIndicator = gridView.OptionsSelection.UseIndicatorForSelection;
        }


        /// <summary>
        /// With grouping on, groups are ordered by a summary of the first sorted column: Min when
        /// ascending and Max when descending. For example, sorting by time ascending puts the group
        /// with the earliest event first. The summary is rebuilt only when that column or its order
        /// changes.
        /// </summary>
        private void gridView_StartSorting(object sender, EventArgs e)
        {
            if (!settings.UseGrouping)
                return;

            if (ignoreSorting)
                return;

            // Changing the group summaries can start another sort. The flag makes that nested call
            // return early, before anything is rebuilt again.
            ignoreSorting = true;

            if (gridView.SortedColumns.Count == 0)
            {
                ClearGroupSummarySorting();
            }
            else if (sortedColumn == null || sortedColumn != gridView.SortedColumns[0] || sortedColumnOrder != gridView.SortedColumns[0].SortOrder)
            {
                ClearGroupSummarySorting();

                sortedColumn = gridView.SortedColumns[0];
                sortedColumnOrder = sortedColumn.SortOrder;
                DevExpress.Data.SummaryItemType valueSummaryType = DevExpress.Data.SummaryItemType.None;
                if (sortedColumnOrder == DevExpress.Data.ColumnSortOrder.Ascending) valueSummaryType = DevExpress.Data.SummaryItemType.Min;
                else if (sortedColumnOrder == DevExpress.Data.ColumnSortOrder.Descending) valueSummaryType = DevExpress.Data.SummaryItemType.Max;
                GridSummaryItem summary = gridView.GroupSummary.Add(valueSummaryType, sortedColumn.FieldName, null, string.Empty);
                gridView.GroupSummarySortInfo.Add(summary, sortedColumnOrder, colGroup);
            }

            ignoreSorting = false;
        }

        private void ClearGroupSummarySorting()
        {
            sortedColumn = null;
            sortedColumnOrder = DevExpress.Data.ColumnSortOrder.None;
            gridView.GroupSummary.Clear();
            gridView.GroupSummarySortInfo.Clear();
        }

        /// <summary>
        /// Only sorts started by a mouse click are saved to settings. Focus then moves to the last
        /// selected row, if there is one.
        /// </summary>
        private void gridView_EndSorting(object sender, EventArgs e)
        {
            if (columnSortedByMouse)
            {
                columnSortedByMouse = false;
                SaveSortedColumnsToSettings();
            }
            
            // Try to focus the last selected row.
            if (gridView.SelectedRowsCount > 0)
                gridView.FocusedRowHandle = gridView.GetSelectedRows().Last();
        }

        /// <summary>
        /// Setting the ack filter to empty and back to its old value makes the grid evaluate the
        /// filter again. Selection is cleared, and the earlier focused handle is restored
        /// afterwards.
        /// </summary>
        private void RefreshFilter()
        {
            int lastFocusedRow = gridView.FocusedRowHandle;
            object v = gridView.GetAutoFilterValue(colAck);

            gridView.SetAutoFilterValue(colAck, string.Empty, DevExpress.XtraGrid.Columns.AutoFilterCondition.Like);
            gridView.SetAutoFilterValue(colAck, v, DevExpress.XtraGrid.Columns.AutoFilterCondition.Like);

            gridView.ClearSelection();
            gridView.FocusedRowHandle = lastFocusedRow;
        }

        /// <summary>
        /// Refreshes the status text for the current mode after a filter change. Online and Alarm
        /// clear the live status, the query-like modes refresh the query status, and AlarmPareto
        /// refreshes its own status.
        /// </summary>
        private void gridView_ColumnFilterChanged(object sender, EventArgs e)
        {
            if (settings.Mode == PlayMode.Online || settings.Mode == PlayMode.Alarm)
            {
                SetStatus("");
            }
            else if (settings.Mode == PlayMode.Pause || settings.Mode == PlayMode.Query || settings.Mode == PlayMode.Offline)
            {
                SetQueryStatus(string.Empty, !isQueryRunning);
            }
            else if (settings.Mode == PlayMode.AlarmPareto)
            {
                SetParetoStatus(true);
            }
        }
        #endregion
    }
}
