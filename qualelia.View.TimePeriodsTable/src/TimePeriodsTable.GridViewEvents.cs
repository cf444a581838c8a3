using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Data.Extensions;
using DevExpress.Data.Parameters;
using DevExpress.Utils.Extensions;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.Client.View;
using qualelia.Client.Common;
using qualelia.Client.Common.Forms;
using qualelia.Client.View.Forms;
using qualelia.iPA.Common;
using qualelia.Logging;
using qualelia.SqlDialect.Enums;
using qualelia.View.TimePeriodsTable.Data;
using qualelia.View.TimePeriodsTable.DB;
using qualelia.View.TimePeriodsTable.Forms;
using qualelia.View.TimePeriodsTable.Properties;
using qualelia.View.TimePeriodsTable.Rules;
using qualelia.View.TimePeriodsTable.SummaryTables;
using qualelia.View.TimePeriodsTable.Utility;
using qualelia.View.Utility.Callbacks;
using qualelia.View.Utility.Enums;
using qualelia.View.Utility.Extensions;
using qualelia.View.Utility.Forms;
using qualelia.View.Utility.Printing;

namespace qualelia.View.TimePeriodsTable
{
    /// <summary>
    /// View that shows a table with time periods.
    /// </summary>
    public partial class TimePeriodsTable : System.Windows.Forms.UserControl, IView3
    {
        #region Events
        #region Grid
        private void gridView_MouseDown(object sender, MouseEventArgs e)
        {
            // The MouseDown after a double click is skipped once so the row command is not run
            // twice.
            if (rowDoubleClicked)
            {
                // Wait for the double click to be processed
                rowDoubleClicked = false;
                return;
            }

            if (!settings.CommandOnSelect)
            {
                return;
            }

            // Hit testing uses the current cursor position rather than the event location.
            GridHitInfo hi = gridView.CalcHitInfo(gridControl.PointToClient(Cursor.Position));

            if (hi.InGroupRow)
            {
                return;
            }

            if (!hi.InRow)
            {
                return;
            }

            TryRowCommand(hi.RowHandle);
        }

        private void gridView_MouseUp(object sender, MouseEventArgs e)
        {
            lastButtonUp = e.Button;
            columnSortedByMouse = false;

            if (e.Button == MouseButtons.Left && gridView.CalcHitInfo(e.Location).InColumnPanel)
            {
                columnSortedByMouse = true;
            }

            if (e.Button == MouseButtons.Right)
            {
                InitContextMenu(e.Location);
            }
        }

        private void gridView_DoubleClick(object sender, EventArgs e)
        {
            rowDoubleClicked = true;

            // A double click raised by a keyboard or other non-left-button source runs no command.
            if (lastButtonUp != MouseButtons.Left)
            {
                // Double click was not fired by left-click, but some other method
                // In this case, the command should be skipped 
                return;
            }

            GridHitInfo hi = gridView.CalcHitInfo(gridControl.PointToClient(Cursor.Position));

            if (hi.InGroupRow || !hi.InRow)
            {
                return;
            }
            
            OnDoubleClick(e);

            // With CommandOnSelect the command already ran on mouse down, so a double click must
            // not run it again.
            if (settings.CommandOnSelect)
            {
                return;
            }

            TryRowCommand(hi.RowHandle);
        }

        private void gridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (!settings.CommandOnSelect)
            {
                return;
            }

            // KeyDown fires before focus moves, so the target row is computed here: one row up or
            // down from the focused row.
            int index = gridView.FocusedRowHandle;
            if (e.KeyCode == Keys.Up)
            {
                index--;
            }
            else if (e.KeyCode == Keys.Down)
            {
                index++;
            }

            // Group rows have negative handles and get no row command.
            if (gridView.IsGroupRow(index))
            {
                return;
            }
            
            TryRowCommand(index);
        }

        private void gridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            gridView.InvalidateRow(e.PrevFocusedRowHandle);
            gridView.InvalidateRow(e.FocusedRowHandle);
        }

        private void gridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
            UpdateButtons();
        }

        private void gridView_RowStyle(object sender, RowStyleEventArgs e)
        {
            // Data rows have handles of 0 or more; group rows and the filter row have negative
            // ones.
            if (e.RowHandle >= 0)
            {
                TimePeriodData rowData = null;
                IList<TimePeriodData> list = gridView.DataSource as IList<TimePeriodData>;
                if (list != null)
                {
                    // The row handle is mapped to the data source index because sorting and
                    // grouping change the order shown.
                    int dataRowIndex = gridView.GetDataSourceRowIndex(e.RowHandle);
                    if (dataRowIndex >= 0 && dataRowIndex < list.Count)
                    {
                        rowData = list[dataRowIndex];
                    }
                }

                if (rowData == null)
                {
                    // No data, no specific style
                    return;
                }

                // Check for a color rule that applies
                foreach (ColorRule rule in settings.ColorRules)
                {
                    // Only the first matching color rule is used; rules are checked in list order.
                    if (CheckColorRule(rule, rowData))
                    {
                        // Color rule applies
                        e.Appearance.Font = settings.GetFont(rule.Bold, rule.Italic);
                        e.Appearance.BackColor = rule.BackgroundColor;
                        e.Appearance.ForeColor = rule.ForegroundColor;
                        break;
                    }
                }

                // Change style for selected row 
                if (e.RowHandle == gridView.FocusedRowHandle && settings.SelectedRowDisplayStyle != GridSelectedRowDisplayStyle.ShowScrollMarker)
                {
                    e.Appearance.BackColor = SystemColors.Highlight;
                    e.Appearance.ForeColor = SystemColors.HighlightText;
                }
            }
            else if (gridView.IsGroupRow(e.RowHandle))
            {
                if (e.RowHandle == gridView.FocusedRowHandle && settings.SelectedRowDisplayStyle != GridSelectedRowDisplayStyle.ShowScrollMarker)
                {
                    e.Appearance.BackColor = SystemColors.Highlight;
                    e.Appearance.ForeColor = SystemColors.HighlightText;
                }
            }
            // Change style of filter row depending on whether its really filtering or not.
            else if (e.RowHandle == GridControl.FilterRowHandle)
            {
                // A light green filter row shows that a filter is in effect.
                e.Appearance.BackColor = IsFilterActive() ? Color.LightGreen : SystemColors.Window;
                e.Appearance.ForeColor = SystemColors.ControlText;
            }
        }

        private bool IsFilterActive()
        {
            // Check if any filters are set
            if (gridView.IsShowFilterPanel)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if any parts of the given color rule match with the given data.
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool CheckColorRule(ColorRule rule, TimePeriodData data)
        {
            // Correct mode?
            if ((rule.AllowedModes & GetCurrentStyleRule()) == 0)
            {
                return false;
            }

            return rule.AppliesTo(data);
        }

        private StyleModes GetCurrentStyleRule()
        {
            switch (settings.Mode)
            {
                // Pause and offline use the same color rules as live mode.
                case PlayMode.Live:
                case PlayMode.Pause:
                case PlayMode.Offline:
                    return StyleModes.Live;
                case PlayMode.Query:
                    return StyleModes.Query;
                default:
                    return StyleModes.All;
            }
        }

        private void gridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            if (e.RowHandle == GridControl.FilterRowHandle)
            {
                // Check box filter cells are drawn by hand with the stored filter value, so the
                // cell shows that value.
                if (e.Column.ColumnEdit is RepositoryItemCheckEdit)
                {
                    e.Handled = true;
                    e.Appearance.DrawBackground(e.Cache, e.Bounds);
                    CheckEditViewInfo viewInfo = checkEdit.CreateViewInfo() as CheckEditViewInfo;
                    if (viewInfo == null)
                    {
                        return;
                    }
                    viewInfo.Bounds = e.Bounds;
                    viewInfo.CalcViewInfo(e.Graphics);
                    viewInfo.EditValue = e.Column.FilterInfo.Value;
                    viewInfo.Painter.Draw(new ControlGraphicsInfoArgs(viewInfo, e.Cache, e.Bounds));
                }
                else if (e.Column.ColumnEdit is RepositoryItemDateEdit && e.Column.FilterInfo?.Value != null)
                {
                    e.DisplayText = e.Column.FilterInfo.Value.ToString();
                }
                return;
            }

            // Data cells are drawn by hand so text wraps with FormatWordWrap; the height for that
            // comes from CalcRowHeight.
            e.Handled = true;
            e.Appearance.DrawBackground(e.Cache, e.Bounds);
            e.Graphics.DrawString(e.DisplayText, e.Appearance.Font, e.Cache.GetSolidBrush(e.Appearance.ForeColor), e.Bounds, FormatWordWrap);
        }

        private void gridView_CalcRowHeight(object sender, RowHeightEventArgs e)
        {
            // Avoid group rows        
            if (e.RowHandle < 0)
            {
                return;
            }

            using (Graphics graphics = gridControl.CreateGraphics())
            {
                int rowHeight = e.RowHeight;
                foreach (GridColumn column in gridView.Columns)
                {
                    if (!column.Visible)
                    {
                        continue;
                    }

                    string cellText = gridView.GetRowCellDisplayText(e.RowHandle, column);
                    // Each visible cell is measured at its width less 3 pixels for padding; the
                    // tallest cell sets the row height, never less than the default.
                    rowHeight = Math.Max(rowHeight, Size.Ceiling(graphics.MeasureString(cellText, gridView.Appearance.Row.Font, column.VisibleWidth - 3)).Height);
                }

                e.RowHeight = rowHeight;
            }
        }

        private void gridView_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
        {
            // The group column is unbound; its value comes from the configured group column when
            // grouping is on.
            if (settings.UseGrouping && e.Column == colGroup && !string.IsNullOrEmpty(settings.GroupColumn))
            {
                SetGroupRowName(settings.GroupColumn, e);
            }

            if (IsInfoFieldColumn(e.Column))
            {
                SetInfoFieldValue(e);
            }
        }

        private void gridView_GroupRowExpandStateChanged(object sender, RowEventArgs e)
        {
            // Expand state changes made by the code itself are not recorded as user choices.
            if (ignoreCollapsedExpanded)
            {
                return;
            }

            if (gridView.GroupedColumns.Count == 0)
            {
                return;
            }

            if (e.RowHandle == GridControl.InvalidRowHandle)
            {
                // GroupRowExpandStateChanged is called with InvalidRowHandle when widening the user group filter

                // First clear the collected group values
                expandedGroupValues.Clear();

                // Then iterate through all groupRow handles to get the valid ones
                // group rows have negative values
                for (int i = -1; i > GridControl.InvalidRowHandle; i--)
                {
                    if (!gridView.IsValidRowHandle(i))
                    {
                        break; // first invalid row handle retrieved => break
                    }

                    if (!gridView.GetRowExpanded(i))
                    {
                        continue;
                    }

                    AddExpandedGroupValue(i);
                }
            }
            else
            {
                // GroupRowExpandStateChanged is called with specific rowhandles when user clicks to collapse/expand one group
                if (gridView.GetRowExpanded(e.RowHandle))
                {
                    AddExpandedGroupValue(e.RowHandle);
                }
                else
                {
                    RemoveExpandedGroupValue(e.RowHandle);
                }
            }
        }

        private void AddExpandedGroupValue(int rowHandle)
        {
            int dataRowHandle = gridView.GetDataRowHandleByGroupRowHandle(rowHandle);
            // Groups are remembered by the group column value, since group row handles change
            // after a refresh.
            object value = gridView.GetRowCellValue(dataRowHandle, colGroup);
            expandedGroupValues.Add(value);
        }

        private void RemoveExpandedGroupValue(int rowHandle)
        {
            int dataRowHandle = gridView.GetDataRowHandleByGroupRowHandle(rowHandle);
            object value = gridView.GetRowCellValue(dataRowHandle, colGroup);
            expandedGroupValues.Remove(value);
        }

        private void UpdateFocusedRowHandle(TimePeriodData data, TimePeriodData fallbackData, int fallbackRowHandle)
        {
            IList<TimePeriodData> list = gridView.DataSource as IList<TimePeriodData>;
            if (list != null)
            {
                if (data == null && fallbackData == null)
                {
                    gridView.FocusedRowHandle = fallbackRowHandle;
                    return;
                }

                // The data is matched with Equals because handles change when rows are added,
                // removed or sorted; the fallback data is tried when the data is no longer
                // present.
                int dataIndex = list.FindIndex(entry => entry.Equals(data));
                if (dataIndex == -1)
                {
                    dataIndex = list.FindIndex(entry => entry.Equals(fallbackData));
                }
                // When neither object is in the list, the saved fallback handle is focused
                // instead.
                if (dataIndex == -1)
                {
                    // Handle case when data or fallbackData is not present in the current list
                    gridView.FocusedRowHandle = fallbackRowHandle;
                    return;
                }

                int newHandle = gridView.GetRowHandle(dataIndex);
                gridView.FocusedRowHandle = newHandle;
            }
        }

        private void RefreshGrid(bool finalResponse = false)
        {
            // Grid updates must run on the UI thread; calls from other threads are queued with
            // BeginInvoke and return at once.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<bool>(RefreshGrid), finalResponse);
                return;
            }

            try
            {
                // The timer is paused during the refresh so it cannot start another refresh of the
                // same data.
                gridRefreshTimer.Enabled = false;
                refreshGridCalls++;

                // If multiple RefreshGrid calls are waiting,
                // we can discard this call and handle it in the other call
                if (refreshGridCalls > 1)
                {
                    // A final response that arrives while another refresh is queued is folded into
                    // the counter by adding finalResponseCall, so the pending call can still see
                    // it and finish the query instead of losing the last update.
                    if (finalResponse)
                    {
                        // If this weren't discarded, 
                        // it was the last refresh call and 
                        // the queryDataSet variable would increase its queryCount by 1.
                        // This prevents the grid from being refreshed the last time

                        // Therefore this call is discarded and we release the other query update call
                        refreshGridCalls += finalResponseCall;
                    }

                    return;
                }

                // Storing a lock takes a small amount of time because 
                // we would need to store always the locked data to handle it later.
                // By using a copy of the data we lock it, move it and do the needed work outside the lock part.
                // After this we can again lock for short time to remove the handled changes.
                List<TimePeriodData> addedEntries, removedEntries;
                TimePeriodData selectedRow = null;
                lock (dataLock)
                {
                    // With no new data and no final response there is nothing to do, so the
                    // counter is reset and the grid left alone.
                    if (!finalResponse && !IsNewDataAvailable())
                    {
                        refreshGridCalls = 0;
                        return;
                    }

                    // The pending lists are taken over and replaced by null under the lock, so
                    // later additions start a new batch and this batch is processed outside the
                    // lock.
                    addedEntries = dataToAdd;
                    dataToAdd = null;

                    removedEntries = dataToRemove;
                    dataToRemove = null;

                    if (settings.Mode == PlayMode.Live && liveDataSet.Any())
                    {
                        selectedRow = liveDataSet.Last();
                    }
                    else if (settings.Mode == PlayMode.Query && queryDataSet.Any())
                    {
                        selectedRow = queryDataSet.Last();
                    }
                }

                // Added entries are sorted with the same comparer as the live set before they are
                // merged.
                addedEntries?.Sort(liveDataSet.Comparer);

                int currentFocusRowHandle = gridView.FocusedRowHandle;
                TimePeriodData currentSelectedData = gridView.GetRow(gridView.FocusedRowHandle) as TimePeriodData;

                // Distance of the focused row from the top visible row, used below to keep the
                // scroll position after new rows shift the list.
                int currentTopVisibleRow = gridView.GetVisibleIndex(gridView.FocusedRowHandle) - gridView.TopRowIndex;

                // Get handle of row to select as fallback or discard
                // User (dis)selected rows while we were waiting => keep handle and also check if no row is selected
                int fallbackRowHandle = GetFallbackRowHandle(currentFocusRowHandle);
                TimePeriodData fallbackData = gridView.GetRow(fallbackRowHandle) as TimePeriodData;

                bool isFinalResponse = finalResponse;
                if (settings.Mode != PlayMode.Live)
                {
                    // lastFinalizedQueryRequestId is set in the main thread
                    // and the boolean calculation may be done before it is set in the main thread.
                    // In that case we need to discard this UI-update.
                    // If lastFinalizedQueryRequestId is set later in the main thread, 
                    // RefreshGrid is called again and this calculation will return true;
                    isFinalResponse = finalResponse && queryRequestId == lastFinalizedQueryRequestId;
                }

                // Sorting events raised by the list changes below must not rebuild the group
                // summary sorting.
                ignoreSorting = true;
                if (settings.Mode == PlayMode.Live)
                {
                    // Add entries
                    liveDataList.AddRange(addedEntries);

                    // Remove entries
                    liveDataList.RemoveRange(removedEntries);

                    SetStatus(string.Empty, string.Empty);
                }
                else if (settings.Mode == PlayMode.Pause || settings.Mode == PlayMode.Query || settings.Mode == PlayMode.Offline)
                {
                    if (isNewQuery)
                    {
                        currentSelectedData = selectedRow;
                    }

                    // Selected rows are kept as data objects, not handles, because adding and
                    // removing entries moves the handles.
                    int[] handles = gridView.GetSelectedRows();
                    List<TimePeriodData> selectedRows = new List<TimePeriodData>();

                    foreach (int handle in handles)
                    {
                        TimePeriodData data = gridView.GetRow(handle) as TimePeriodData;
                        if (data != null)
                        {
                            selectedRows.Add(data);
                        }
                    }

                    queryDataList.AddRange(addedEntries);
                    queryDataList.RemoveRange(removedEntries);

                    // clear the selection and add the selected rows again
                    gridView.ClearSelection();
                    foreach (TimePeriodData data in selectedRows)
                    {
                        // Each selected object is looked up again in the changed list and selected
                        // under its new handle.
                        int index = queryDataList.FindIndex(entry => entry.Equals(data));
                        int newHandle = gridView.GetRowHandle(index);
                        garroVik.DebugFormat($"SelectRow: {newHandle}");
                        gridView.SelectRow(newHandle);
                    }

                    if (isFinalResponse)
                    {
                        SetQueryStatus(string.Empty, true);
                    }
                    else if (isQueryRunning)
                    {
                        SetQueryStatus(string.Empty, false);
                    }
                }

                ignoreSorting = false;

                if (isFinalResponse)
                {
                    isPauseQueryRunning = false;
                    if (isQueryRunning)
                    {
                        UpdateQueryState(false);
                    }

                    // The request id is reset once its final response has been handled, so no
                    // later response can match it.
                    queryRequestId = -1;
                }
                
                    
                // Focus is left alone while the user is in the filter row, so typing a filter is
                // not interrupted.
                if (currentFocusRowHandle != GridControl.FilterRowHandle)
                {
                    if (settings.Mode == PlayMode.Live  && settings.AutoSelectNewRow && liveDataList.Count > 0)
                    {
                        //get data previously in the grid
                        UpdateFocusedRowHandle(selectedRow, fallbackData, fallbackRowHandle);
                    }

                    else if (currentFocusRowHandle >= 0)
                    {
                        UpdateFocusedRowHandle(currentSelectedData, fallbackData, fallbackRowHandle);
                    }
                    else
                    {
                        gridView.FocusedRowHandle = currentFocusRowHandle;
                    }

                    if (gridView.OptionsSelection.MultiSelect && isFinalResponse)
                    {
                        gridView.SelectRow(gridView.FocusedRowHandle);
                    }

                    if (settings.UseGrouping)
                    {
                        RestoreGrouping();
                    }
                    if (settings.AutoSelectNewRow)
                    {
                        AutoExpandGroups(selectedRow);
                    }
                }


                if (settings.Mode == PlayMode.Live)
                {
                    // In live mode, keep the last displayed row in view.
                    // Otherwise keep the top row index as close as possible to the orginal
                    if (settings.AutoSelectNewRow)
                    {
                        // With auto select, the focused newest row becomes the top visible row.
                        gridView.TopRowIndex = gridView.GetVisibleIndex(gridView.FocusedRowHandle);
                    }
                    else
                    {
                        // Without auto select, the focused row keeps the same distance from the
                        // top as before the refresh.
                        gridView.TopRowIndex = gridView.GetVisibleIndex(gridView.FocusedRowHandle) - currentTopVisibleRow;
                    }
                }

                // This call is done; any count left above zero means RefreshGrid was entered again
                // while this call ran.
                refreshGridCalls--;

                if (refreshGridCalls > 0)
                {
                    // RefreshGrid was called while we were in this method
                    if (isFinalResponse)
                    {
                        refreshGridCalls = 0;
                        return;
                    }

                    // A count above finalResponseCall can only come from a final response that was
                    // folded in, so the repeat call is made as a final one.
                    if (refreshGridCalls > finalResponseCall)
                    {
                        // This call was a finalResponse call: remember this during the other call
                        finalResponse = true;
                    }

                    refreshGridCalls = 0;
                    // The counter is reset before the call so the repeat run is not itself
                    // discarded as a duplicate.
                    RefreshGrid(finalResponse);
                }
            }
            finally
            {
                // The timer is re-enabled in every path, including early returns and exceptions,
                // so periodic refreshes never stop.
                gridRefreshTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Picks the handle to focus when the focused row disappears. With grouping, if the focused
        /// row is the last data row of its group, the row before it is used; otherwise 0.
        /// </summary>
        private int GetFallbackRowHandle(int focusedRowHandle)
        {
            int fallbackRowHandle = 0;
            if (settings.UseGrouping)
            {
                // Get handle of parent
                int parentRowHandle = gridView.GetParentRowHandle(focusedRowHandle);

                if (!gridView.IsGroupRow(parentRowHandle))
                {
                    // No grouprow
                    return 0;
                }

                // Get focus row in this group
                int childCount = gridView.GetChildRowCount(parentRowHandle);
                int lastRow = gridView.GetChildRowHandle(parentRowHandle, childCount - 1);

                if (gridView.IsDataRow(lastRow) &&
                    lastRow == focusedRowHandle)
                {
                    fallbackRowHandle = lastRow - 1;
                }
            }
            else
            {
                // Without grouping, when the last row is focused the fallback is the last row, so
                // focus stays at the end of the list.
                if (gridView.RowCount > 0 && gridView.IsLastRow)
                {
                    fallbackRowHandle = gridView.RowCount - 1;
                }
            }

            return fallbackRowHandle;
        }

        private bool IsNewDataAvailable()
        {
            // In pause mode, data is only shown while a pause query runs; otherwise it stays
            // pending.
            if (settings.Mode == PlayMode.Pause && !isPauseQueryRunning)
            {
                // In pause mode new data is not handled when a new query isn't yet in progress
                return false;
            }
            return dataToAdd != null || dataToRemove != null;
        }

        private void gridView_ShownEditor(object sender, EventArgs e)
        {
            if (gridView.FocusedRowHandle != GridControl.FilterRowHandle)
            {
                // Only handle FilterRow        
                return;
            }

            // The filter row editor gets the current filter value and the same active filter color
            // as the row.
            gridView.ActiveEditor.EditValue = gridView.FocusedColumn.FilterInfo.Value;
            gridView.ActiveEditor.BackColor = IsFilterActive() ? Color.LightGreen : SystemColors.Window;
            gridView.ActiveEditor.ForeColor = SystemColors.ControlText;
        }

        private void gridView_ColumnVisibilityChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
            GridColumn gridColumn = menuItem?.Tag as GridColumn;
            if (gridColumn == null)
            {
                return;
            }

            // The GridColumn.Visibile is not correct when coming here, so toggle it first
            gridColumn.Visible = !gridColumn.Visible;

            if (gridColumn.Visible)
            {
                // A column shown again is placed at the next index in order, after the columns
                // shown before it.
                gridColumn.VisibleIndex = visibleIndex;
                visibleIndex++;
            }

            menuItem.Checked = gridColumn.Visible;

            UpdateColumnAutoWidth();
            UpdateColumnSettings();
        }

        private void gridView_ColumnWidthChanged(object sender, ColumnEventArgs e)
        {
            UpdateColumnAutoWidth();
            UpdateColumnSettings();
        }

        /// <summary>
        /// Method to update the auto widths of the columns.
        /// If the columns don't fit in the gridview, disable the autowidth of the columns
        /// and let the user decide all widths
        /// </summary>
        private void UpdateColumnAutoWidth()
        {
            if (gridView.GetViewInfo() is GridViewInfo viewInfo)
            {
                // When the columns are wider than the panel, auto width is turned off so the user
                // keeps the widths set and can scroll.
                if (viewInfo.ViewRects.ColumnTotalWidth > viewInfo.ViewRects.ColumnPanelWidth)
                {
                    gridView.OptionsView.ColumnAutoWidth = false;
                    return;
                }
            }

            gridView.OptionsView.ColumnAutoWidth = true;
        }

        private void gridView_ColumnPositionChanged(object sender, EventArgs e)
        {
            UpdateColumnSettings();
        }

        private void gridControl_Resize(object sender, EventArgs e)
        {
            UpdateColumnAutoWidth();
        }

        private void gridView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            if (settings.SelectedRowDisplayStyle == GridSelectedRowDisplayStyle.None)
            {
                return;
            }

            // Do not show indicator for the filter row
            if (e.RowHandle != GridControl.FilterRowHandle)
            {
                return;
            }

            if (e.Info.IsRowIndicator)
            {
                e.Info.ImageIndex = -1;
            }
        }
        #endregion  // Grid

        /// <summary>
        /// Processes the selected row display style: 
        /// Sets correct visibility of the indicator column.
        /// </summary>
        /// <param name="selectedRowDisplayStyle">The selected row display style.</param>
        private void UpdateSelectedRowDisplayStyle(GridSelectedRowDisplayStyle selectedRowDisplayStyle)
        {
            // The indicator column is used for selection unless the display style is None.
            gridView.OptionsSelection.UseIndicatorForSelection = selectedRowDisplayStyle != GridSelectedRowDisplayStyle.None;
            // Show the indicator column only when it is used for selection
            gridView.OptionsView.ShowIndicator = gridView.OptionsSelection.UseIndicatorForSelection;
        }

        /// <summary>
        /// Sets summary column for sorted column
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridView_StartSorting(object sender, EventArgs e)
        {
            if (!settings.UseGrouping)
            {
                return;
            }

            if (ignoreSorting)
            {
                return;
            }

            // The flag blocks re-entry, since changing the group summary sorting can raise
            // StartSorting again.
            ignoreSorting = true;
            if (gridView.SortedColumns.Count == 0)
            {
                ClearGroupSummarySorting();
            }
            else if (sortedColumn == null || sortedColumn != gridView.SortedColumns[0] ||
                     sortedColumnOrder != gridView.SortedColumns[0].SortOrder)
            {
                ClearGroupSummarySorting();
                sortedColumn = gridView.SortedColumns[0];
                sortedColumnOrder = sortedColumn.SortOrder;

                SummaryItemType sit = SummaryItemType.None;
                // Groups are sorted by the minimum of the sorted column when ascending and by the
                // maximum when descending, so each group is placed by its first row in that order.
                if (sortedColumnOrder == ColumnSortOrder.Ascending)
                {
                    sit = SummaryItemType.Min;
                }
                else if (sortedColumnOrder == ColumnSortOrder.Descending)
                {
                    sit = SummaryItemType.Max;
                }

                GridSummaryItem summaryItem = gridView.GroupSummary.Add(sit, sortedColumn.FieldName, null, string.Empty);
                gridView.GroupSummarySortInfo.Add(summaryItem, sortedColumnOrder, colGroup);
            }

            ignoreSorting = false;
        }

        private void ClearGroupSummarySorting()
        {
            sortedColumn = null;
            sortedColumnOrder = ColumnSortOrder.None;
            gridView.GroupSummary.Clear();
            gridView.GroupSummarySortInfo.Clear();
        }

        private void gridView_EndSorting(object sender, EventArgs e)
        {
            // Only sorts started by clicking a column header are saved to the settings.
            if (columnSortedByMouse)
            {
                columnSortedByMouse = false;
                SaveSortedColumnsToSettings();
            }

            if (gridView.SelectedRowsCount > 0)
            {
                // After sorting, focus moves to the last selected row so the focus stays on the
                // selection.
                gridView.FocusedRowHandle = gridView.GetSelectedRows().Last();
            }
        }
        #endregion  // Events


        #region Functions
        #region Grid
        private void gridView_ColumnFilterChanged(object sender, EventArgs e)
        {
            if (settings.Mode == PlayMode.Live)
            {
                SetStatus(string.Empty, string.Empty);
            }
            else if (settings.Mode == PlayMode.Pause ||
                     settings.Mode == PlayMode.Query ||
                     settings.Mode == PlayMode.Offline)
            {
                // The status shows whether a new query can be run; one can only start while no
                // query is running.
                if (!isQueryRunning) // Query can only be run when not already running
                {
                    SetQueryStatus(string.Empty, true);
                }
                else
                {
                    SetQueryStatus(string.Empty, false);
                }
            }
        }
        #endregion
        #endregion
    }
}
