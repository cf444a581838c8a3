/*
 * Handles the event grid's row actions, grouping state, copy and export, cell tooltips and the
 * dynamic field columns. A save button on a row writes that row's stored file blob to disk.
 * Expanded groups are remembered by their colGroup value in expandedGroupValues, so
 * RestoreGrouping can re-expand them after regrouping. ignoreCollapsedExpanded stops the
 * expand-state handler from changing that set while a restore is running. isExporting lets
 * CustomColumnDisplayText rewrite cell text only while an export runs. fieldColumns holds the
 * generated field columns, each with a reference count in its Tag; after columns are added,
 * OrderColumns and then ApplyColumnSorting are called to lay them out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.Data.Extensions;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraExport.Helpers;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Caching;
using qualelia;
using qualelia.Client.View;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.HD.Common.IO;
using qualelia.Logging;
using qualelia.Utilities;
using qualelia.Utilities.Interfaces;
using qualelia.View.EventTable.Data;
using qualelia.View.HdQueries;
using qualelia.View.EventTable.Properties;
using qualelia.View.Utility.Enums;

namespace qualelia.View.EventTable
{
    public partial class EventTable : UserControl, IView3
    {
        #region GridView Events

        /// <summary>
        /// Only the first button saves anything. The target file comes from a save dialog that
        /// starts from the row's FileName inside the remembered AnnotationDir. When the blob is
        /// written, Explorer opens with the new file selected; otherwise an error box is shown.
        /// </summary>
        private void noteFileEdit_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            EventReaderData item = null;
            // The focused handle is turned into a data source index while holding dataLock. The
            // index is range-checked against the list, so any handle with no matching list entry
            // leaves item null and the handler returns.
            lock (dataLock)
            {
                if (gridView.DataSource is IList<EventReaderData> dataSource)
                {
                    var index = gridView.GetDataSourceRowIndex(gridView.FocusedRowHandle);
                    if (index >= 0 && index < dataSource.Count)
                        item = dataSource[index];
                }
            }
            if (item == null)
                return;

            if (e.Button.Index != 0)
                return;

            string filename = null;
            using (var dlg = new SaveFileDialog())
            {
                var profiler = EventTablePlugin.GetProfiler(this.hostType);
                // A missing FileName gives an empty base name, so DefaultExt is empty and only the
                // all-files filter is offered.
                string baseName = item.GetTextValue("FileName") ?? string.Empty;
                string path = profiler.ReadProfileString(string.Empty, "AnnotationDir", string.Empty);

                dlg.Filter = Resources.AllFilesFilter;
                dlg.DefaultExt = Path.GetExtension(baseName);
                // For "report.pdf" DefaultExt is ".pdf", and a filter for that extension is put in
                // front of the all-files filter.
                if (dlg.DefaultExt.Length > 0)
                {
                    dlg.AddExtension = true;
                    dlg.Filter = string.Format(Resources.CustomFileFilter, dlg.DefaultExt) + "|" + dlg.Filter;
                    dlg.FilterIndex = 0;
                }
                // With no stored AnnotationDir the path is empty, and Path.Combine returns the
                // base name alone.
                dlg.FileName = Path.Combine(path, baseName);

                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    filename = dlg.FileName;
                    // The chosen folder is stored back into the profile, so the next save dialog
                    // opens there.
                    profiler.WriteProfileString(string.Empty, "AnnotationDir", Path.GetDirectoryName(filename) ?? string.Empty);
                }
            }
            if (string.IsNullOrEmpty(filename))
                return;

            bool result;
            // FileMode.Create replaces any existing file. The stream is closed by the using block
            // before Explorer is started.
            using (var fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                // The result is false when hdReader or its EventManager is null, and no blob is
                // requested.
                result = hdReader?.EventManager?.GetBlob(item, "FileData", "FileName", fs) ?? false;
            }
            if (result)
            {
                // The "/select," argument makes Explorer open the containing folder with this file
                // highlighted.
                string cmd = "/select, \"" + filename + "\"";
                Process.Start("explorer.exe", cmd);
            }
            else
            {
                MessageBox.Show(this, Resources.ErrorCreateFile, Resources.ErrorOccurred, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Keeps expandedGroupValues in step with the user's expand and collapse actions. Nothing
        /// is recorded while RestoreGrouping sets the flag, or when no column is grouped.
        /// </summary>
        private void gridView_GroupRowExpandStateChanged(object sender, RowEventArgs e)
        {
            if (ignoreCollapsedExpanded)
                return;

            if (gridView.GroupedColumns.Count == 0)
                return;

            // Group row handles are negative and count down from -1. After a bulk expand or
            // collapse, the set is rebuilt by walking -1, -2, … until a handle is no longer valid
            // and keeping the expanded ones.
            if (e.RowHandle == GridControl.InvalidRowHandle) // collapse/expand all group rows
            {
                expandedGroupValues.Clear();

                for (int rowHandle = -1; rowHandle > GridControl.InvalidRowHandle; rowHandle--)
                {
                    if (!gridView.IsValidRowHandle(rowHandle))
                        break;

                    if (gridView.GetRowExpanded(rowHandle))
                        AddExpandedGroupValue(rowHandle);
                }
            }
            else
            {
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
            // A group row has no cell value of its own. The group's value is read from the
            // colGroup cell of the group's data row.
            int dataRowHandle = gridView.GetDataRowHandleByGroupRowHandle(rowHandle);
            object value = gridView.GetRowCellValue(dataRowHandle, colGroup);
            expandedGroupValues.Add(value);
        }

        private void RemoveExpandedGroupValue(int rowHandle)
        {
            int dataRowHandle = gridView.GetDataRowHandleByGroupRowHandle(rowHandle);
            object value = gridView.GetRowCellValue(dataRowHandle, colGroup);
            // Removing a value that is not in the set changes nothing.
            expandedGroupValues.Remove(value);
        }

        private void ApplyGrouping()
        {
            // Grouping by colGroup is switched off when grouping is disabled and always in
            // AlarmPareto mode, whatever UseGrouping says.
            if (!settings.UseGrouping || settings.Mode == PlayMode.AlarmPareto)
            {
                colGroup.GroupIndex = -1;
                ClearGroupSummarySorting();
            }
            else
            {
                colGroup.GroupIndex = 0;
                RestoreGrouping();

                // A negative focused handle that is neither a group row nor the filter row is
                // moved to handle -1, the first group row, and that row is repainted.
                if (gridView.FocusedRowHandle < 0 && 
                    !gridView.IsGroupRow(gridView.FocusedRowHandle) &&
                    !gridView.IsFilterRow(gridView.FocusedRowHandle))
                {
                    // group footer does not seem to work when this is done in OnLiveEventsCollectionChanged
                    gridView.FocusedRowHandle = -1;
                    gridView.InvalidateRow(-1);
                }
            }
        }

        /// <summary>
        /// Collapses every group and re-expands those whose value is in expandedGroupValues. The
        /// flag is raised first so the collapse does not clear the set through the expand-state
        /// handler. The finally block lowers it and ends the update even if a call throws.
        /// </summary>
        private void RestoreGrouping()
        {
            if (gridView.GroupedColumns.Count == 0)
                return;

            ignoreCollapsedExpanded = true;
            gridView.BeginUpdate();
            try
            {
                // collapse all so FocusedRow does not scroll
                gridView.CollapseAllGroups();

                foreach (var value in expandedGroupValues)
                {
                    // LocateByValue searches from data row 0 for the first row whose colGroup cell
                    // equals the stored value. Its parent is the group row, which is expanded
                    // without its child groups. Values with no matching rows stay in the set and
                    // are skipped.
                    var groupRowHandle = gridView.LocateByValue(0, colGroup, value);
                    if (groupRowHandle != GridControl.InvalidRowHandle)
                    {
                        var parentHandle = gridView.GetParentRowHandle(groupRowHandle);
                        gridView.SetRowExpanded(parentHandle, true, false);
                    }
                }
            }
            finally
            {
                gridView.EndUpdate();
                ignoreCollapsedExpanded = false;
            }
        }

        /// <summary>
        /// Makes the given event's row reachable by expanding its collapsed parent group. Only Live
        /// and Query modes look the row up, each in its own list. In any other mode, or when the
        /// event is not in the list, nothing happens.
        /// </summary>
        private void AutoExpandGroups(EventReaderData data)
        {
            if (data == null)
                return;

            int dataRowHandle = -1;
            if (settings.Mode == PlayMode.Live && liveDataList.Any())
            {
                dataRowHandle = liveDataList.IndexOf(data);
            }
            else if (settings.Mode == PlayMode.Query && queryDataList.Any())
            {
                dataRowHandle = queryDataList.IndexOf(data);
            }
            if (dataRowHandle < 0)
                return;

            // The list index is used as a data row handle and mapped to the grid's row handle
            // before its parent is looked up. If grouping is active, the expand is reported to the
            // expand-state handler like a user action.
            int rowHandle = gridView.GetRowHandle(dataRowHandle);
            int parentHandle = gridView.GetParentRowHandle(rowHandle);

            if (gridView.IsGroupRow(parentHandle))
            {
                if (!gridView.GetRowExpanded(parentHandle))
                {
                    gridView.ExpandGroupRow(parentHandle);
                }
            }
        }

        /// <summary>
        /// Restores focus to the same Pareto entry after the list has changed. Entries are matched
        /// by reference, so an equal but different object counts as not found and defaultRowHandle
        /// is focused.
        /// </summary>
        private void UpdateFocusedRowHandle(ParetoReaderData data, int defaultRowHandle)
        {
            if (gridView.DataSource is IList<ParetoReaderData> collection)
            {
                if (data == null)
                {
                    gridView.FocusedRowHandle = defaultRowHandle;
                }
                var dataRowIndex = collection.FindIndex(entry => ReferenceEquals(entry, data));
                if (dataRowIndex == -1)
                {
                    gridView.FocusedRowHandle = defaultRowHandle;
                    return;
                }
                gridView.FocusedRowHandle = gridView.GetRowHandle(dataRowIndex);
            }
        }

        /// <summary>
        /// Moves focus to data if it is still in the list, otherwise to fallbackData, otherwise to
        /// fallbackRowHandle. Matching is by reference, so a rebuilt copy of an event is not found.
        /// </summary>
        private void UpdateFocusedRowHandle(EventReaderData data, EventReaderData fallbackData, int fallbackRowHandle)
        {
            if (gridView.DataSource is IList<EventReaderData> collection)
            {
                if (data == null && fallbackData == null) // this should not happen if used correctly!
                {
                    gridView.FocusedRowHandle = fallbackRowHandle;
                    return;
                }
                // The found list index is a data row index and is turned into a row handle below,
                // so sorting and grouping are respected.
                var dataRowIndex = collection.FindIndex(entry => ReferenceEquals(entry, data));
                if (dataRowIndex == -1)
                {
                    // fallback data still follows when adding data in front of it; needed for alarm mode
                    dataRowIndex = collection.FindIndex(entry => ReferenceEquals(entry, fallbackData));
                }
                if (dataRowIndex == -1)
                {
                    gridView.FocusedRowHandle = fallbackRowHandle;
                    return;
                }
                gridView.FocusedRowHandle = gridView.GetRowHandle(dataRowIndex);
            }
        }

        #endregion

        #region Copy/Export

        /// <summary>
        /// Copy and export are refused while a query runs and in Live mode. In Pause, Query,
        /// AlarmPareto and Offline they are allowed once at least one selected row is a data row; a
        /// selection of group rows alone returns false.
        /// </summary>
        private bool IsCopyExportAllowed()
        {
            if (isQueryRunning)
                return false;

            var exportAllowed = false;
            if (settings.Mode == PlayMode.Pause ||
                settings.Mode == PlayMode.Query ||
                settings.Mode == PlayMode.AlarmPareto ||
                settings.Mode == PlayMode.Offline)
            {
                var selectedRows = gridView.GetSelectedRows();
                foreach (var rowIndex in selectedRows)
                {
                    if (gridView.IsGroupRow(rowIndex))
                        continue;

                    exportAllowed = true;
                    break;
                }
            }
            return exportAllowed;
        }

        private void CopySelectedData()
        {
            // Each copied row passes through gridView_ClipboardRowCopying before it reaches the
            // clipboard.
            gridView.CopyToClipboard();
        }

        /// <summary>
        /// Group rows are left out of the clipboard. In data rows every string value has its line
        /// feeds turned into spaces, so a multi-line cell does not split a row across several lines
        /// of text.
        /// </summary>
        private void gridView_ClipboardRowCopying(object sender, ClipboardRowCopyingEventArgs e)
        {
            if (e.Type == ClipboardInfoType.Group)
            {
                e.Cancel = true;
            }
            if (e.Type == ClipboardInfoType.Row)
            {
                foreach (var infoStamp in e.Values)
                {
                    var infoShort = infoStamp?.Value as string;
                    if (infoShort != null)
                    {
                        infoStamp.Value = ReplaceNewLineCharacters(infoShort);
                    }
                }
            }
        }

        private void ExportSelectedData()
        {
            // The default name is the control's Name plus a yyyyMMdd_HHmmss time stamp. The dialog
            // adds the chosen extension.
            var filename = Name + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");

            int dlgIndex;
            using (var dlg = new SaveFileDialog())
            {
                dlg.Title = btnExport.Text;
                dlg.FileName = filename;
                dlg.Filter = Resources.ExportEventsFilter;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;

                filename = dlg.FileName;
                dlgIndex = dlg.FilterIndex;
            }

            // isExporting is set for the whole export so CustomColumnDisplayText rewrites text
            // only then. The finally block clears it even when the export throws.
            isExporting = true;
            try
            {
                // FilterIndex is 1-based, so index 1 is taken to be the first entry of
                // ExportEventsFilter (XLSX) and 2 the second (XLS). Any other choice writes plain
                // text.
                if (dlgIndex == 1)
                {
                    // Value mode writes typed cell values. The workbook gets no grouping and no
                    // sort or filter controls.
                    var options = new XlsxExportOptionsEx
                    {
                        TextExportMode = TextExportMode.Value,
                        ExportMode = XlsxExportMode.SingleFile,
                        AllowGrouping = DefaultBoolean.False,
                        AllowSortingAndFiltering = DefaultBoolean.False
                    };
                    gridControl.ExportToXlsx(filename, options);
                }
                else if (dlgIndex == 2)
                {
                    var options = new XlsExportOptionsEx
                    {
                        TextExportMode = TextExportMode.Value,
                        ExportMode = XlsExportMode.SingleFile,
                        AllowGrouping = DefaultBoolean.False,
                        AllowSortingAndFiltering = DefaultBoolean.False
                    };
                    gridControl.ExportToXls(filename, options);
                }
                else
                {
                    // Text mode writes display text, which includes the rewrites made in
                    // CustomColumnDisplayText during export.
                    var options = new TextExportOptions
                    {
                        TextExportMode = TextExportMode.Text,
                    };
                    gridControl.ExportToText(filename, options);
                }
            }
            catch (Exception ex)
            {
                // Any export failure is reported in a message box titled like the export button,
                // and the method returns normally.
                MessageBox.Show(this, ex.Message, btnExport.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                isExporting = false;
            }
        }

        /// <summary>
        /// Group rows are cancelled here, so printed or exported output holds only data rows.
        /// </summary>
        private void gridView_BeforePrintRow(object sender, DevExpress.XtraGrid.Views.Printing.CancelPrintRowEventArgs e)
        {
            if (gridView.IsGroupRow(e.RowHandle))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Outside an export the grid shows its normal text. During an export strings lose their
        /// line feeds, and DateTime values use the round-trip "o" format, which keeps the fraction
        /// of a second.
        /// </summary>
        private void gridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            if (!isExporting)
                return;

            if (e.Value is string valueAsString)
            {
                e.DisplayText = ReplaceNewLineCharacters(valueAsString);
            }
            
            if (e.Value is DateTime valueAsDateTime)
            {
                // because of potential rounding issue by Excel also show milliseconds in export 
                e.DisplayText = valueAsDateTime.ToString("o");
            }
        }

        /// <summary>
        /// Only line feeds are replaced, one space each: "a\nb" becomes "a b".
        /// </summary>
        private static string ReplaceNewLineCharacters(string text)
        {
            return text.Replace("\n", " ");
        }

        #endregion

        /// <summary>
        /// Caches the tooltip for the cell under the mouse. A new tooltip is built only when the
        /// pointer moves to another cell, or when the grid's default info switches between null and
        /// non-null; otherwise the cached object is handed back unchanged.
        /// </summary>
        private void OnToolTipControllerGetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.SelectedControl != gridControl)
                return;

            var view = gridControl.GetViewAt(e.ControlMousePosition) as GridView;
            if (view == null)
                return;

            var hitInfo = view.CalcHitInfo(e.ControlMousePosition);
            if (!hitInfo.InRowCell)
                return;

            var rowOrColChanged = toolTipLastRowHandle != hitInfo.RowHandle || toolTipLastColumn != hitInfo.Column;
            var nullStateChanged = toolTipLastDefaultWasNull != (e.Info == null);

            if (rowOrColChanged || nullStateChanged)
            {
                toolTipLastColumn = hitInfo.Column;
                toolTipLastRowHandle = hitInfo.RowHandle;
                toolTipLastDefaultWasNull = e.Info == null;
                var text = e.Info?.Text;

                // In the Stamp column the tooltip shows the event's date only, as a short date
                // string. A row that is not an EventReaderData gets an empty tooltip.
                if (hitInfo.Column.FieldName == "Stamp")
                {
                    if (view.GetRow(hitInfo.RowHandle) is EventReaderData data)
                    {
                        text = data.Stamp.ToShortDateString();
                    }
                    else
                    {
                        text = string.Empty;
                    }
                }

                // A new ToolTipControlInfo is made only for a new cell or changed text, so
                // repeated calls for the same cell return the same instance.
                if (rowOrColChanged || toolTipLastInfo == null || toolTipLastInfo.Text != text)
                {
                    toolTipLastInfo = new ToolTipControlInfo(new GridToolTipInfo(view, new CellToolTipInfo(hitInfo.RowHandle, hitInfo.Column, "Text")), text ?? string.Empty);
                }
            }
            
            if (toolTipLastInfo != null)
            {
                e.Info = toolTipLastInfo;
            }
        }

        #region AutoColumns

        /// <summary>
        /// Rebuilds the view from the fixed live columns plus the current field columns. After the
        /// update ends, the saved order and widths are applied, then sorting.
        /// </summary>
        private void AddLiveColumns()
        {
            gridView.BeginUpdate();
            gridView.Columns.Clear();
            var columns = new List<GridColumn>();
            columns.AddRange(liveColumns);
            columns.AddRange(fieldColumns.Values);
            foreach (var col in columns)
            {
                gridView.Columns.Add(col);
                if (col.SortOrder != ColumnSortOrder.None)
                    col.SortOrder = col.SortOrder;
            }
            gridView.EndUpdate();
            OrderColumns();
            ApplyColumnSorting();
        }

        private void AddParetoColumns()
        {
            gridView.BeginUpdate();
            // The field columns are dropped and not carried into the Pareto layout. They have to
            // be built again when returning to event data.
            fieldColumns.Clear();
            gridView.Columns.Clear();
            foreach (var col in paretoColumns)
            {
                gridView.Columns.Add(col);
            }
            gridView.EndUpdate();
            OrderColumns();
            ApplyColumnSorting();
        }

        /// <summary>
        /// Removes all generic field columns
        /// </summary>
        private void ClearFieldColumns()
        {
            // The columns are taken out of the view before the dictionary is cleared, since the
            // loop enumerates it. Auto width is then rechecked because the total column width has
            // changed.
            gridView.BeginUpdate();
            foreach (var col in fieldColumns.Values)
            {
                gridView.Columns.Remove(col);
            }
            gridView.EndUpdate();
            fieldColumns.Clear();
            UpdateColumnAutoWidth();
        }

        /// <summary>
        /// Returns the field column for the prefixed name, creating it on first use as a read-only
        /// unbound decimal column. Width and visibility come from the saved column list of the
        /// current mode, Pareto or event. A column not in that list is hidden and gets the minimum
        /// width.
        /// </summary>
        private GridColumn AddFieldColumn(string subId, string columnName)
        {
            var fieldName = GetFieldNameWithPrefix(columnName);
            if (!fieldColumns.TryGetValue(fieldName, out var column))
            {
                column = new GridColumn
                {
                    OptionsColumn = { AllowEdit = false, ImmediateUpdateRowPosition = DefaultBoolean.False },
                    UnboundType = UnboundColumnType.Decimal,
                    ColumnEdit = textEdit,
                    FieldName = fieldName,
                    MinWidth = settings.MinimumColumnWidth
                };
                bool visible;
                int width;
                if (gridView.DataSource == paretoDataList)
                {
                    visible = settings.VisibleColumnsParetoMode.TryGetWidth(fieldName, out width);
                }
                else
                {
                    visible = settings.VisibleColumns.TryGetWidth(fieldName, out width);
                }
                if (visible)
                {
                    column.Width = width;
                }
                else
                {
                    column.Width = settings.MinimumColumnWidth;
                }

                // Only subIds starting with "[0:" get a localized caption, looked up by the
                // prefixed field name. When no resource exists or the lookup throws, the raw
                // column name is used.
                if (subId.StartsWith("[0:"))
                {
                    try
                    {
                        column.Caption = Resources.ResourceManager.GetString(column.FieldName) ?? columnName;
                    }
                    catch
                    {
                        column.Caption = columnName;
                    }
                }
                else
                {
                    column.Caption = columnName;
                }
                column.Visible = visible;
                gridView.Columns.Add(column);
                fieldColumns.Add(column.FieldName, column);
            }
            return column;
        }

        /// <summary>
        /// Adds/Removes field columns for the data
        /// Note that data with dublicate field ids can't be distinguished
        /// </summary>
        private void AdjustFieldColumns(IList<EventReaderData> dataToAdd, IList<EventReaderData> dataToRemove, bool force = false)
        {
            // Calls with no data do nothing. Unless forced, nothing changes when auto field
            // columns are off or in AlarmPareto mode.
            if (dataToAdd == null && dataToRemove == null)
                return;
            if (!force && (!settings.AutoColumnsFields || settings.Mode == PlayMode.AlarmPareto))
                return;

            // MarshalAction is given this same call as a lambda. When it reports that it took the
            // call over, this invocation stops there.
            if (MarshalAction(() => AdjustFieldColumns(dataToAdd, dataToRemove, force)))
                return;

            gridView.BeginUpdate();
            var columnsChanged = false;
            if (dataToAdd != null)
            {
                foreach (var e in dataToAdd)
                {
                    if (AdjustFieldColumns(e, true))
                        columnsChanged = true;
                }
            }
            if (dataToRemove != null)
            {
                foreach (var e in dataToRemove)
                {
                    if (AdjustFieldColumns(e, false))
                        columnsChanged = true;
                }
            }
            // Order and sorting are applied again only when a column was created. Removing columns
            // does not trigger a reorder.
            if (columnsChanged)
            {
                OrderColumns();
                ApplyColumnSorting();
            }
            gridView.EndUpdate();
        }

        /// <summary>
        /// Counts in each column's Tag how many events use that field. Two events with field X give
        /// Tag 2; removing one leaves 1 and keeps the column; removing the other reaches 0 and
        /// deletes the column. Comment and FileName never get a column. Returns true only when a
        /// new column was created.
        /// </summary>
        private bool AdjustFieldColumns(EventReaderData data, bool add)
        {
            bool columnAdded = false;
            List<string> fieldNames = new List<string>();
            data.AddFieldNames(fieldNames, true, true, false);
            foreach (var fieldName in fieldNames)
            {
                if (fieldName == "Comment" || fieldName == "FileName")
                    continue;
                string fieldNameWithPrefix = GetFieldNameWithPrefix(fieldName);
                if (add)
                {
                    GridColumn col;
                    if (fieldColumns.TryGetValue(fieldNameWithPrefix, out col))
                    {
                        col.Tag = (int)col.Tag + 1;
                    }
                    else
                    {
                        col = AddFieldColumn(data.Id, fieldName);
                        col.Tag = 1;
                        columnAdded = true;
                    }
                }
                else
                {
                    GridColumn col;
                    if (fieldColumns.TryGetValue(fieldNameWithPrefix, out col))
                    {
                        col.Tag = (int)col.Tag - 1;
                        if ((int)col.Tag <= 0)
                        {
                            gridView.Columns.Remove(col);
                            fieldColumns.Remove(col.FieldName);
                        }
                    }
                }
            }
            return columnAdded;
        }

        /// <summary>
        /// The visible columns are saved to the slot of the current data source: Pareto when the
        /// grid shows paretoDataList, otherwise the event slot.
        /// </summary>
        private void SaveVisibleColumnsToSettings()
        {
            var visibleColumns = new GridVisibleColumns(gridView.VisibleColumns);
            if (gridView.DataSource == paretoDataList)
            {
                settings.VisibleColumnsParetoMode = visibleColumns;
            }
            else
            {
                settings.VisibleColumns = visibleColumns;   
            }
        }

        /// <summary>
        /// Auto width is turned off when the columns need more room than the column panel. With
        /// widths 120, 200 and 300 on a 600 pixel panel, 620 &gt; 600 gives a horizontal scroll
        /// instead of squeezed columns. Without view info nothing changes.
        /// </summary>
        private void UpdateColumnAutoWidth()
        {
            if (!(gridView.GetViewInfo() is GridViewInfo info))
                return;

            var widthOfColumns = gridView.VisibleColumns.Sum(c => c.Width);
            if (widthOfColumns > info.ViewRects.ColumnPanelWidth)
            {
                gridView.OptionsView.ColumnAutoWidth = false;
            }
            else
            {
                gridView.OptionsView.ColumnAutoWidth = true;
            }
        }

        /// <summary>
        /// Number the columns according to the specified order.
        /// Hide remaining columns.
        /// </summary>
        private void OrderColumns()
        {
            // Auto width is switched off first so the saved widths are applied as stored;
            // UpdateColumnAutoWidth decides afterwards.
            gridView.OptionsView.ColumnAutoWidth = false;
            int count = 0;
            gridView.BeginUpdate();
            foreach (GridColumn col in gridView.Columns)
            {
                col.Visible = false;
            }

            GridVisibleColumns visibleColumns;
            if (gridView.DataSource == paretoDataList)
            {
                visibleColumns = settings.VisibleColumnsParetoMode;
            }
            else
            {
                visibleColumns = settings.VisibleColumns;
            }
            // Visible indexes are given in the saved order from 0 upward. Saved entries
            // [Stamp:120, Text:300] make Stamp index 0 with width 120 and Text index 1; every
            // other column stays hidden. Saved keys with no column in the view are skipped without
            // using an index.
            foreach (var column in visibleColumns)
            {
                var col = gridView.Columns[column.Key];
                if (col != null)
                {
                    col.VisibleIndex = count++;
                    col.Width = column.Value;
                }
            }
            gridView.EndUpdate();

            UpdateColumnAutoWidth();
        }

        /// <summary>
        /// Rebuilds all field columns from scratch. With auto columns they come from the events now
        /// shown, forced past the mode checks; otherwise they come from the configured field ids.
        /// Then minimum widths, sorting, grouping, order and auto width are applied inside one
        /// update.
        /// </summary>
        private void UpdateColumns()
        {
            if (MarshalAction(() => UpdateColumns()))
                return;

            ClearFieldColumns();
            gridView.BeginUpdate();
            if (settings.AutoColumnsFields)
            {
                if (gridView.DataSource is IList<EventReaderData> data)
                {
                    AdjustFieldColumns(data, null, true);
                }
            }
            else
            {
                foreach (var fieldId in settings.ColumnFieldIds)
                {
                    string subScopeId = HdId.GetSubId(fieldId);
                    // When the sub id holds a backslash, the event field name is taken from the
                    // id; otherwise the whole id is the column name. The empty subId means these
                    // captions are never localized.
                    int dot = subScopeId.LastIndexOf('\\');
                    string columnName = fieldId;
                    if (dot >= 0)
                        columnName = HdId.GetEventFieldName(fieldId);
                    AddFieldColumn(string.Empty, columnName);
                }
            }

            foreach (GridColumn column in gridView.Columns)
            {
                column.MinWidth = settings.MinimumColumnWidth;
            }

            ApplyColumnSorting();
            ApplyGrouping();
            OrderColumns();
            UpdateColumnAutoWidth();
            
            gridView.EndUpdate();
        }

        #endregion

        #region Timestamp Filtering

        /// <summary>
        /// An empty date filter opens at the date of the top visible row's value in the focused
        /// column. If that value is not a DateTime, it opens at today.
        /// </summary>
        private void timestampEdit_BeforePopup(object sender, EventArgs e)
        {
            if (sender is DevExpress.XtraEditors.DateEdit dateEditor)
            {
                if (dateEditor.EditValue == null)
                {
                    var topHandle = gridView.GetVisibleRowHandle(gridView.TopRowIndex);
                    var value = gridView.GetRowCellValue(topHandle, gridView.FocusedColumn);
                    if (value is DateTime dateTime)
                    {
                        dateEditor.EditValue = dateTime.Date;
                    }
                    else
                    {
                        dateEditor.EditValue = DateTime.Today;
                    }
                }
            }
        }

        private void timestampEdit_EditValueChanged(object sender, EventArgs e)
        {
            // The edited value is passed to the view as soon as it changes, rather than when the
            // editor closes.
            gridView.PostEditor();
        }

        #endregion
    }
}
