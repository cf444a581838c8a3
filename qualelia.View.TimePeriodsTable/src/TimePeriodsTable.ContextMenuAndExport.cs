/*
 * Builds the grid's right-click menu, cell tooltips, sort and group state, cell text for display,
 * clipboard and file export, and the handlers for reader and signal-tree events of the time
 * periods table. The menu and tooltip code read the shared settings object and gridView, and the
 * column items carry their GridColumn in Tag for the visibility click handler. Export works
 * through the isExporting flag: ExportSelectedData sets it around the DevExpress export calls so
 * that gridView_CustomColumnDisplayText rewrites newlines and dates only while a file is written.
 * Reader callbacks may arrive off the UI thread and are re-posted with BeginInvoke before they
 * touch the grid.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraExport;
using DevExpress.XtraExport.Helpers;
using DevExpress.XtraExport.Implementation;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Localization;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Printing;
using DevExpress.XtraPrinting;
using qualelia.HD.Common;
using qualelia.Client.View;
using qualelia.HD.Client.Common;
using qualelia.HD.Client.Forms;
using qualelia.HD.Client.Forms.HdSignalTree;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.Logging;
using qualelia.View.HdQueries;
using qualelia.View.TimePeriodsTable.Data;
using qualelia.View.TimePeriodsTable.Properties;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Settings = qualelia.View.TimePeriodsTable.Properties.Settings;

namespace qualelia.View.TimePeriodsTable
{
	public partial class TimePeriodsTable : UserControl, IView3, IView, IDisposable, IViewWithProperties2, IViewWithProperties, ICommandingView, IInteractiveView, IScaledView, IViewWithUnits
	{
		#region Grid Context Menu

		/// <summary>
		/// Rebuilds the whole menu on every opening, so each item's enabled and checked state
		/// reflects the grid, settings and lock state at that moment; location is in gridControl
		/// coordinates.
		/// </summary>
		private void InitContextMenu(Point location)
		{
			// Empties the previous strip's items before a new strip replaces it.
			contextMenu?.Items.Clear();
			contextMenu = new ContextMenuStrip();

			// Computed once so copy and export are always enabled or disabled together.
			bool copyExportAllowed = IsCopyExportAllowed();

			// Copy
			var copyMenuItem = new ToolStripMenuItem(
				Resources.CopySelectedRows,
				Icons.Gui.All.Images.Copy(16),
				(obj, arg) => { CopySelectedData(); })
			{ Enabled = copyExportAllowed };
			contextMenu.Items.Add(copyMenuItem);

			// Export
			var exportMenuItem = new ToolStripMenuItem(
				Resources.ExportSelectedRows,
				Icons.Gui.All.Images.Export(16),
				(obj, arg) => { ExportSelectedData(); })
			{ Enabled = copyExportAllowed };
			contextMenu.Items.Add(exportMenuItem);

			contextMenu.Items.Add(new ToolStripSeparator());

			// Columns
			var columnsMenuItem = new ToolStripMenuItem(Resources.Columns);
			columnsMenuItem.Enabled = !locked;
			// Keeps the column dropdown open after a click, so several columns can be toggled in
			// one visit.
			columnsMenuItem.DropDown.Closing += OnColumnsMenuClosing;
			contextMenu.Items.Add(columnsMenuItem);

			// Runs before the column items are added, because those items are built from the
			// column lists held in settings.
			UpdateColumnSettings();
			AddStandardColumnMenuItems(columnsMenuItem);
			AddInfoFieldColumnMenuItems(columnsMenuItem);

			columnsMenuItem.DropDownItems.Add(new ToolStripSeparator());
			var resetMenuItem = new ToolStripMenuItem(Resources.Reset);
			resetMenuItem.Click += OnResetColumns;
			columnsMenuItem.DropDownItems.Add(resetMenuItem);

			// Expand/Collapse All Groups (for tables of type TimePeriods).
			if (settings.UseGrouping)
			{
				contextMenu.Items.Add(new ToolStripSeparator());

				var expandAllMenuItem = new ToolStripMenuItem(Resources.ExpandAll, Icons.Gui.All.Images.ExpandAll(16), (obj, arg) =>
				{
					gridView.ExpandAllGroups();
				})
				{ Enabled = AllowInteraction };
				contextMenu.Items.Add(expandAllMenuItem);

				var collapseAllMenuItem = new ToolStripMenuItem(Resources.CollapseAll, Icons.Gui.All.Images.CollapseAll(16), (obj, arg) =>
				{
					gridView.CollapseAllGroups();
				})
				{ Enabled = AllowInteraction };
				contextMenu.Items.Add(collapseAllMenuItem);

				contextMenu.Items.Add(new ToolStripSeparator());
			}

			// Selection is captured when the menu opens and the analyzer lambda keeps this list,
			// so later selection changes do not affect it; rows whose GetRow result is not
			// TimePeriodData, such as group rows, are left out.
			var timePeriodData = new List<TimePeriodData>();
			foreach (int rowHandle in gridView.GetSelectedRows())
			{
				var selectedData = gridView.GetRow(rowHandle) as TimePeriodData;
				if (selectedData != null)
					timePeriodData.Add(selectedData);
			}
			// Disabled when no data row was selected, so the analyzer is never opened with an
			// empty list.
			var analyzerMenuItem = new ToolStripMenuItem(
				Resources.OpenAnalyzer,
				Icons.SystemTray.Images.QualeliaAnalyzerBorder1px(16),
				(obj, arg) => { OpenTimePeriodsInAnalyzer(timePeriodData); })
			{ Enabled = timePeriodData.Any() };
			contextMenu.Items.Add(analyzerMenuItem);

			var propertyMenuItem = new ToolStripMenuItem(Resources.Properties + "...", Icons.Gui.Standard.Images.Settings(16), OnShowProperties);
			propertyMenuItem.Enabled = !locked;
			contextMenu.Items.Add(propertyMenuItem);

			contextMenu.Show(gridControl, location);
		}

		/// <summary>
		/// Menu order comes from GetSortedStandardColumns, not from the settings list; sorted names
		/// missing from settings are skipped.
		/// </summary>
		private void AddStandardColumnMenuItems(ToolStripMenuItem menuItem)
		{
			// Sort alphabetical by caption.
			List<TimePeriodColumn> timePeriodColumns = settings.GetColumns(TimePeriodColumnType.StandardColumn);
			// Items are gathered in a list first so AddColumnContextMenuItem can drop duplicate
			// captions before anything reaches the dropdown.
			var items = new List<ToolStripMenuItem>();
			foreach (string columnName in StandardColumns.GetSortedStandardColumns())
			{
				TimePeriodColumn timePeriodColumn = timePeriodColumns.FirstOrDefault(col => col.Name == columnName);
				if (timePeriodColumn != null)
					AddColumnContextMenuItem(items, timePeriodColumn);
			}
			foreach (ToolStripMenuItem item in items)
			{
				menuItem.DropDownItems.Add(item);
			}
		}

		/// <summary>
		/// Info field columns keep the order of the settings list; with none configured the method
		/// returns before adding a separator, so no dangling separator appears.
		/// </summary>
		private void AddInfoFieldColumnMenuItems(ToolStripMenuItem menuItem)
		{
			List<TimePeriodColumn> timePeriodColumns = settings.GetColumns(TimePeriodColumnType.InfoFieldColumn);
			// Add separator line only if info field columns exist.
			if (timePeriodColumns.Any())
				menuItem.DropDownItems.Add(new ToolStripSeparator());
			else
				return;
			var items = new List<ToolStripMenuItem>();
			foreach (TimePeriodColumn timePeriodColumn in timePeriodColumns)
			{
				AddColumnContextMenuItem(items, timePeriodColumn);
			}
			foreach (ToolStripMenuItem item in items)
			{
				menuItem.DropDownItems.Add(item);
			}
		}

		/// <summary>
		/// Skips settings columns without a matching grid column, and skips a caption already in
		/// the list, e.g. two settings columns resolving to one caption give a single item. Tag
		/// holds the GridColumn for the click handler and Checked mirrors its current visibility.
		/// </summary>
		private void AddColumnContextMenuItem(List<ToolStripMenuItem> items, TimePeriodColumn tpColumn)
		{
			GridColumn column = GetColumn(tpColumn);
			if (column == null)
				return;
			if (items.Any(item => item.Text == column.Caption))
				return;

			var newItem =
				new ToolStripMenuItem(column.Caption)
				{ Tag = column, Name = column.Caption, Checked = column.Visible };
			newItem.Click += gridView_ColumnVisibilityChanged;
			items.Add(newItem);
		}

		private void OnColumnsMenuClosing(object sender, ToolStripDropDownClosingEventArgs e)
		{
			// Only a click on an item is cancelled; clicking outside or pressing Escape still
			// closes the dropdown.
			if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
			{
				e.Cancel = true;
			}
		}

		#endregion

		#region ToolTip Controller

		/// <summary>
		/// Supplies cell tooltips for gridControl only. Results are cached per row handle and
		/// column, so moving within one cell reuses the last info instead of rebuilding it.
		/// </summary>
		private void toolTipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
		{
			if (e.SelectedControl != gridControl)
				return;

			var view = gridControl.GetViewAt(e.ControlMousePosition) as GridView;
			if (view == null)
				return;

			GridHitInfo hitInfo = view.CalcHitInfo(e.ControlMousePosition);
			if (!hitInfo.InRowCell)
				return;

			// Same cell as last time: the cached info is reused, and if it is null e.Info is left
			// as DevExpress set it.
			if (toolTipLastRowHandle == hitInfo.RowHandle && toolTipLastColumn == hitInfo.Column)
			{
				if (toolTipLastInfo != null)
					e.Info = toolTipLastInfo;
				return;
			}
			else
			{
				toolTipLastRowHandle = hitInfo.RowHandle;
				toolTipLastColumn = hitInfo.Column;
			}

			// Starts from the default tooltip text, which the cases below may replace.
			string text = e.Info != null ? e.Info.Text : string.Empty;

			var data = view.GetRow(hitInfo.RowHandle) as TimePeriodData;
			if (data != null)
			{
				// With ShowDate off, start and end cells show their date part as the tooltip; an
				// open period with no EndTime keeps the default text.
				if (!settings.ShowDate)
				{
					if (hitInfo.Column.FieldName == StandardColumns.StartTime)
						text = data.StartTime.ToShortDateString();
					else if (hitInfo.Column.FieldName == StandardColumns.EndTime)
					{
						if (data.EndTime.HasValue)
							text = data.EndTime.Value.ToShortDateString();
					}
				}
				// For info field cells the comments replace the text entirely, one per line; with
				// both comments empty the text becomes empty and no tooltip is shown.
				if (settings.ShowComments && IsInfoFieldColumn(hitInfo.Column))
				{
					string infoField = RemoveInfoFieldPrefix(hitInfo.Column.FieldName);
					string comment1 = data.GetComment1(infoField);
					string comment2 = data.GetComment2(infoField);
					var builder = new StringBuilder();
					if (!string.IsNullOrEmpty(comment1))
						builder.AppendLine(comment1);
					if (!string.IsNullOrEmpty(comment2))
						builder.AppendLine(comment2);

					text = builder.ToString();
				}
			}

			// A new info object is created only when the text changed, so an unchanged text keeps
			// the cached instance.
			if (toolTipLastInfo == null || toolTipLastInfo.Text != text)
			{
				toolTipLastInfo = new ToolTipControlInfo(
					new GridToolTipInfo(view, new CellToolTipInfo(hitInfo.RowHandle, hitInfo.Column, "Text")), text);
			}
			if (!string.IsNullOrEmpty(toolTipLastInfo.Text))
				e.Info = toolTipLastInfo;
		}

		#endregion

		/// <summary>
		/// Applies the saved sort only if it differs from the grid's. With no sort at all, the
		/// fallback is the group column descending, then StartTime descending, or the first visible
		/// column when StartTime is absent; colGroup is added even if neither exists.
		/// </summary>
		private void ApplyColumnSorting()
		{
			if (settings.SortedColumns.IsDifferentFrom(gridView.SortInfo))
			{
				settings.SortedColumns.ApplyToGridView(gridView);
			}
			if (gridView.SortInfo.Count == 0)
			{
				// Use StartTime as default sort order.
				GridColumn startTimeColumn = gridView.Columns[StandardColumns.StartTime];
				if (startTimeColumn == null)
					startTimeColumn = gridView.Columns.FirstOrDefault(col => col.Visible);
				gridView.SortInfo.Add(colGroup, ColumnSortOrder.Descending);
				if (startTimeColumn != null)
					gridView.SortInfo.Add(startTimeColumn, ColumnSortOrder.Descending);
			}
		}

		/// <summary>
		/// Stores a snapshot of the grid's current sort so ApplyColumnSorting can restore it later.
		/// </summary>
		private void SaveSortedColumnsToSettings()
		{
			var sortedColumns = new GridSortedColumns(gridView.SortInfo);
			settings.SortedColumns = sortedColumns;
		}

		/// <summary>
		/// GroupIndex 0 makes colGroup the first grouping level, then the stored expansion state is
		/// restored. A negative focused handle that is neither a group row nor the filter row is
		/// reset to -1 and that row repainted.
		/// </summary>
		private void ApplyGrouping()
		{
			if (settings.UseGrouping)
			{
				colGroup.GroupIndex = 0;
				RestoreGrouping();

				if (gridView.FocusedRowHandle < 0 && !gridView.IsGroupRow(gridView.FocusedRowHandle) && !gridView.IsFilterRow(gridView.FocusedRowHandle))
				{
					gridView.FocusedRowHandle = -1;
					gridView.InvalidateRow(-1);
				}
			}
			else
			{
				// GroupIndex -1 removes colGroup from grouping; group summary sorting is cleared
				// with it.
				colGroup.GroupIndex = -1;
				ClearGroupSummarySorting();
			}
		}

		/// <summary>
		/// Collapses every group, then re-expands the group of each stored value, all inside one
		/// BeginUpdate/EndUpdate. ignoreCollapsedExpanded stays set for the duration so code
		/// checking it can tell these changes come from here; the finally block resets it and
		/// resumes painting even on an exception.
		/// </summary>
		private void RestoreGrouping()
		{
			if (gridView.GroupedColumns.Count == 0)
				return;

			ignoreCollapsedExpanded = true;
			gridView.BeginUpdate();
			try
			{
				gridView.CollapseAllGroups();
				foreach (object expandedGroupValue in expandedGroupValues)
				{
					// Finds the first data row, searching from row 0, whose group column equals
					// the stored value; its parent handle is the group row to expand. Values no
					// longer present are skipped.
					int rowHandle = gridView.LocateByValue(0, colGroup, expandedGroupValue);
					if (rowHandle != GridControl.InvalidRowHandle)
					{
						int parentRowHandle = gridView.GetParentRowHandle(rowHandle);
						gridView.SetRowExpanded(parentRowHandle, true, false);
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
		/// Expands the collapsed group containing data. The list is chosen by mode, Play uses the
		/// live list and Query the query list; other modes, empty lists or an item not in the list
		/// leave the index at -1 and nothing happens.
		/// </summary>
		private void AutoExpandGroups(TimePeriodData data)
		{
			if (data == null)
				return;

			int listSourceIndex = -1;
			if (settings.Mode == PlayMode.Play && liveDataList.Any())
				listSourceIndex = liveDataList.IndexOf(data);
			else if (settings.Mode == PlayMode.Query && queryDataList.Any())
				listSourceIndex = queryDataList.IndexOf(data);

			if (listSourceIndex < 0)
				return;

			// Converts the data source index into a row handle, then to its parent; only a
			// collapsed group row is expanded.
			int rowHandle = gridView.GetRowHandle(listSourceIndex);
			int parentRowHandle = gridView.GetParentRowHandle(rowHandle);
			if (gridView.IsGroupRow(parentRowHandle) && !gridView.GetRowExpanded(parentRowHandle))
				gridView.ExpandGroupRow(parentRowHandle);
		}

		#region Copy Export Data

		/// <summary>
		/// False while a query runs and in Play mode. In Pause, Query or Offline it is true only if
		/// at least one selected row is a data row, so a selection of only group rows gives false.
		/// </summary>
		private bool IsCopyExportAllowed()
		{
			if (isQueryRunning)
				return false;

			bool containsTimeperiods = false;
			if (settings.Mode == PlayMode.Pause || settings.Mode == PlayMode.Query || settings.Mode == PlayMode.Offline)
			{
				// Check if at least one timeperiod row is selected.
				foreach (int rowHandle in gridView.GetSelectedRows())
				{
					if (!gridView.IsGroupRow(rowHandle))
					{
						containsTimeperiods = true;
						break;
					}
				}
			}

			return containsTimeperiods;
		}

		private void CopySelectedData()
		{
			// Raises gridView_ClipboardRowCopying for each copied row, which strips titles and
			// newlines.
			gridView.CopyToClipboard();
		}

		/// <summary>
		/// Cancelling the title entry keeps group row captions out of the clipboard; cell strings
		/// have each newline turned into a space.
		/// </summary>
		private void gridView_ClipboardRowCopying(object sender, ClipboardRowCopyingEventArgs e)
		{
			// Remove default title field. (Prevent GroupRow info.)
			if (e.Type == ClipboardInfoType.Title)
				e.Cancel = true;

			// Remove newline characters (\n) in Clipboard cells.
			if (e.Type == ClipboardInfoType.Cell)
			{
				foreach (ClipboardValueInfo valueInfo in e.Values)
				{
					string stringValue = valueInfo?.Value as string;
					if (stringValue != null)
						valueInfo.Value = ReplaceNewLineCharacters(stringValue);
				}
			}
		}

		/// <summary>
		/// The default file name is the control's Name plus a yyyyMMdd_HHmmss timestamp.
		/// FilterIndex is 1-based and is matched against the order of formats in the filter
		/// resource: 1 writes .xlsx, 2 writes .xls, anything else plain text.
		/// </summary>
		private void ExportSelectedData()
		{
			string filename = Name + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
			int filterIndex;
			using (var dialog = new SaveFileDialog())
			{
				dialog.Title = btnExport.Text;
				dialog.FileName = filename;
				dialog.Filter = Resources.ExportTimePeriodsFilter;

				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;

				filename = dialog.FileName;
				filterIndex = dialog.FilterIndex;
			}

			// Set before exporting so the display-text handler switches to export formatting; an
			// error is shown in a message box and the flag is cleared after the catch either way.
			isExporting = true;
			try
			{
				if (filterIndex == 1)
				{
					var options = new XlsxExportOptionsEx
					{
						TextExportMode = TextExportMode.Value,
						ExportMode = XlsxExportMode.SingleFile,
						AllowGrouping = DefaultBoolean.False,
						AllowSortingAndFiltering = DefaultBoolean.False,
					};
					gridControl.ExportToXlsx(filename, options);
				}
				else if (filterIndex == 2)
				{
					var options = new XlsExportOptionsEx
					{
						TextExportMode = TextExportMode.Value,
						ExportMode = XlsExportMode.SingleFile,
						AllowGrouping = DefaultBoolean.False,
						AllowSortingAndFiltering = DefaultBoolean.False,
					};
					gridControl.ExportToXls(filename, options);
				}
				else
				{
					// Text mode writes display text, which passes through
					// gridView_CustomColumnDisplayText while isExporting is set.
					var options = new TextExportOptions
					{
						TextExportMode = TextExportMode.Text,
					};
					gridControl.ExportToText(filename, options);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, btnExport.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			isExporting = false;
		}

		/// <summary>
		/// Group rows are left out of printed and exported output, so only time period rows remain.
		/// </summary>
		private void gridView_BeforePrintRow(object sender, CancelPrintRowEventArgs e)
		{
			if (gridView.IsGroupRow(e.RowHandle))
				e.Cancel = true;
		}

		/// <summary>
		/// Works only on columns tagged with a TimePeriodColumn and on rows within the bound list.
		/// Empty strings are kept as they are, "NaN" is blanked, and with ShowUnits the first key
		/// with a non-empty unit is appended, e.g. value 12.5 with unit kg gives "12.5 kg", built
		/// from e.Value rather than the formatted text.
		/// </summary>
		private void gridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
		{
			IList<TimePeriodData> dataList = gridView.DataSource as IList<TimePeriodData>;
			if (dataList == null)
				return;
			if (e.ListSourceRowIndex < 0)
				return;
			if (e.ListSourceRowIndex >= dataList.Count)
				return;
			TimePeriodData data = dataList[e.ListSourceRowIndex];
			if (data == null)
				return;

			if (!(e.Column.Tag is TimePeriodColumn timeperiodColumn))
				return;

			// Empty strings are exported as quotes, which is ugly.
			// Keep also empty start and end dates.
			string str = e.Value as string;
			if (str != null && str == string.Empty)
				return;

			if (e.DisplayText == "NaN")
			{
				// Don't display NaN.
				e.DisplayText = string.Empty;
				return;
			}

			if (settings.ShowUnits)
			{
				foreach (string dbColumnName in timeperiodColumn.Keys)
				{
					string unit = data.GetUnit(dbColumnName);
					if (!String.IsNullOrEmpty(unit))
					{
						e.DisplayText = e.Value?.ToString() + " " + unit;
						break;
					}
				}
			}

			// During export, string cells are rewritten from their raw value, which replaces any
			// unit text set above for those cells.
			if (isExporting)
			{
				// Remove newline characters (\n) in text cells. (Omit single newlines.)
				var stringValue = e.Value as string;
				if (stringValue != null)
				{
					e.DisplayText = ReplaceNewLineCharacters(stringValue);
				}
				// Time periods don't have DateTimeKind.Local.
				// If DateTimeKind is not defined as Local or UTC, the .Net API will calcuate an offset on the go.
				// The result for the old Excel export implementation (.xls) was an extreme loss of precision.
				// Exported dates lost seconds, milliseconds and more. Dates were then rounded up to the next full full hour.
				// This bug has been fixed by treating them as DateTimeKind.Local in the grid.
				// But to be sure, we convert them to "round-tripping format" in the string export.
				else if (e.Value is DateTime val)
				{
					// The round-trip format keeps full precision, e.g. fractional seconds to seven
					// digits, plus the offset when the kind is Local.
					e.DisplayText = val.ToString("o");
				}
			}
		}

		/// <summary>
		/// Only "\n" is replaced, so "a\r\nb" becomes "a\r b".
		/// </summary>
		private static string ReplaceNewLineCharacters(string text)
		{
			return text.Replace("\n", " ");
		}

		#endregion

		#region HdReader

		/// <summary>
		/// Occurs every Timer Interval
		/// e.g. update the data in the table
		/// </summary>
		private void hdReader_SignalsUpdated()
		{
			// Connection is checked before marshalling and again when the re-posted call runs on
			// the UI thread.
			if (!hdReader.IsConnected())
				return;

			if (InvokeRequired)
			{
				BeginInvoke(new Action(hdReader_SignalsUpdated));
				return;
			}

			// Update relevant columns.
			RefreshInfoFieldData();
			UpdateColumns();
		}

		/// <summary>
		/// After the tree changes, optionally selects all live IDs, then re-checks settings.LiveIds
		/// with ignoreSignalTreeCheckChanged set so the check-changed handling can skip these
		/// programmatic checks. Selection is synced only in Play, Pause and Offline.
		/// </summary>
		private void SignalTree_OnTreeUpdated(object sender, EventArgs e)
		{
			if (!hdReader.IsConnected())
				return;

			if (InvokeRequired)
			{
				BeginInvoke(new Action(() =>
				{
					SignalTree_OnTreeUpdated(sender, e);
				}));
				return;
			}

			if (settings.AutoSelectAllLiveIds)
			{
				AutoSelectAllLiveIds();
			}

			ignoreSignalTreeCheckChanged = true;
			signalTree?.CheckSignalIds(settings.LiveIds, true);
			ignoreSignalTreeCheckChanged = false;

			if (settings.Mode == PlayMode.Play || settings.Mode == PlayMode.Pause || settings.Mode == PlayMode.Offline)
			{
				UpdateSignalTreeSelection();
			}
		}

		/// <summary>
		/// InitStatus runs on every change, including disconnects; the rest only when connected.
		/// </summary>
		private void hdReader_ConnectionChanged()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action(hdReader_ConnectionChanged));
				return;
			}

			InitStatus();

			if (hdReader == null || !hdReader.IsConnected())
				return;

			// Runs first so the request manager uses this reader before info field metadata is
			// fetched through it and the columns are rebuilt from that metadata.
			requestManager.Connect(hdReader);
			RefreshInfoFieldData();
			UpdateColumns();
			RefreshServerSourceName();

			// Update view on connection if mode is pause or query.
			if (settings.Mode == PlayMode.Pause || settings.Mode == PlayMode.Offline)
				ExecutePauseQuery();
			else if (settings.Mode == PlayMode.Query)
				GoQuery(comboQuery.SelectedQuery, PlayMode.Query, false);
		}

		private void RefreshServerSourceName()
		{
			if (comboQuery != null)
				comboQuery.ServerSourceName = hdReader.ServerHost;
		}

		/// <summary>
		/// True only when the reader reports support for the time period feature.
		/// </summary>
		private bool SupportsTimePeriods()
		{
			if (!hdReader.Supports(new List<ReaderFeature> { ReaderFeature.TimePeriod }))
				return false;
			return true;
		}

		private void RefreshInfoFieldData()
		{
			infoFieldData = requestManager.GetAllInfoFieldMetaData();
		}

		/// <summary>
		/// Value stays null unless a row, a TimePeriodColumn tag and a stored value are all found.
		/// The first key with a value wins, and a bool becomes 1 or 0, e.g. true gives 1.
		/// </summary>
		private void SetInfoFieldValue(CustomColumnDataEventArgs e)
		{
			e.Value = null;

			IList<TimePeriodData> dataList = gridView.DataSource as IList<TimePeriodData>;
			if (dataList == null)
				return;
			if (e.ListSourceRowIndex < 0)
				return;
			if (e.ListSourceRowIndex >= dataList.Count)
				return;
			TimePeriodData data = dataList[e.ListSourceRowIndex];
			if (data == null)
				return;

			if (!(e.Column.Tag is TimePeriodColumn column))
				return;

			// When using grouping the selected row is a group row
			// giving the columns displaying the group values field names not db column names.
			foreach (string dbColumnName in column.Keys)
			{
				if (data.GetInfoFieldValue(dbColumnName, out object objInfoFieldValue))
				{
					// Convert Bool to Int.
					// Else checkbox is not in correct state yet.
					if (objInfoFieldValue is bool)
					{
						bool value = (bool)objInfoFieldValue;
						e.Value = value ? 1 : 0;
					}
					else
						e.Value = objInfoFieldValue;
					break;
				}
			}
		}

		/// <summary>
		/// "InfoField_Temp" becomes "Temp"; names without the prefix, null and empty are returned
		/// unchanged.
		/// </summary>
		private static string RemoveInfoFieldPrefix(string columnName)
		{
			if (string.IsNullOrEmpty(columnName))
				return columnName;

			if (!columnName.StartsWith("InfoField_"))
				return columnName;

			return columnName.Remove(0, "InfoField_".Length);
		}

		#endregion

		/// <summary>
		/// Standard groupable columns come first in grid column order, followed by every info field
		/// column.
		/// </summary>
		private List<GridColumn> GetGroupableColumns()
		{
			var groupableColumns = new List<GridColumn>();
			// Add all groupable standard columns.
			foreach (GridColumn column in gridView.Columns)
			{
				if (groupColumnNames.Contains(column.FieldName))
					groupableColumns.Add(column);
			}
			// Add all groupable info field columns.
			foreach (GridColumn column in gridView.Columns)
			{
				if (IsInfoFieldColumn(column))
					groupableColumns.Add(column);
			}
			return groupableColumns;
		}

		/// <summary>
		/// Defaults to an empty string. The field name is stripped of its prefix and mapped to a
		/// database column name; an info field value is used through ToString, otherwise the row's
		/// plain field value.
		/// </summary>
		private void SetGroupRowName(string columnFieldName, CustomColumnDataEventArgs e)
		{
			e.Value = string.Empty;

			IList<TimePeriodData> dataList = gridView.DataSource as IList<TimePeriodData>;
			if (dataList == null)
				return;
			if (e.ListSourceRowIndex >= 0 && e.ListSourceRowIndex < dataList.Count)
			{
				TimePeriodData data = dataList[e.ListSourceRowIndex];
				string infoField = RemoveInfoFieldPrefix(columnFieldName);
				string dbColumnName = data.GetDbColumnName(infoField);
				string value;
				if (data.GetInfoFieldValue(dbColumnName, out object objInfoFieldValue))
				{
					// Use object.ToString() directly for "grouping".
					value = objInfoFieldValue.ToString();
				}
				else
					value = data.GetFieldValue(dbColumnName);
				e.Value = value;
			}
		}
	}
}
