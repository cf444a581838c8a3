/*
 * Builds the DevExpress grid columns of the time periods table from the saved column settings, and
 * writes the user's column layout back into those settings. UpdateColumns clears the grid and adds
 * the fixed group column. It can sync info field columns with the info field metadata, sets their
 * data types, creates one grid column per settings column, then reapplies sorting, grouping and
 * auto width. Each grid column carries its TimePeriodColumn in Tag, which GetColumn and
 * UpdateColumnSettings use to map back; hidden columns are saved with a negative width. The file
 * also seeds the timestamp editor popup, keeps the splitter distance, applies font scaling and
 * writes temporary .hdq files to open time periods in the analyzer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using qualelia.Client.View;
using qualelia.View.TimePeriodsTable.Data;
using velbeVio;

namespace qualelia.View.TimePeriodsTable
{
    public partial class TimePeriodsTable : UserControl, IView3
    {
        #region --- private functions ---

        /// <summary>
        /// Update columns of the gridview based on the columns saved in the settings file.
        /// </summary>
        private void UpdateColumns()
        {
            // Clearing the columns and resetting visibleIndex go together, because AddColumn hands
            // out visible positions counting up from visibleIndex.
            gridView.Columns.Clear();
            visibleIndex = 0;

            // add default group by column
            AddGroupColumn();

            // add info fields as columns if we are using automatic columns and info fields exist
            if (settings.InfoFieldColumnsAuto)
            {
                // Only with automatic info field columns are settings columns added or pruned;
                // otherwise the saved list is used as it is.
                UpdateInfoFieldColumnSettings();
            }

            // Runs before the loop so each info field column already has its data type when
            // AddColumn copies it into UnboundType.
            UpdateInfoFieldDataTypes();

            // BeginUpdate and EndUpdate batch all column additions into one layout pass.
            gridView.BeginUpdate();
            foreach (TimePeriodColumn col in settings.Columns)
            {
                AddColumn(col);
            }
            foreach (GridColumn col in gridView.Columns)
            {
                // The minimum width is set on every grid column, the group column included.
                col.MinWidth = settings.MinimumColumnWidth;
            }
            gridView.EndUpdate();

            ApplyColumnSorting();

            // apply grouping after adding all columns 
            ApplyGrouping();

            UpdateColumnAutoWidth();
        }

        /// <summary>
        /// Adds a settings column for each info field of an active time period key that has none
        /// yet, then drops info field columns matching no active info field, but only while hidden.
        /// Example: a column "Temp" with width -120 and no active info field is removed; with width
        /// 120 it is kept, and so is one with width 0.
        /// </summary>
        private void UpdateInfoFieldColumnSettings()
        {
            List<string> timePeriodKeys = settings.ConvertLiveIdsToTimePeriodKeys();
            HashSet<string> validInfoFieldColumnNames = new();

            // make sure we have columns for all important info fields
            foreach (var info in infoFieldData)
            {
                // Matching is by display name, so info fields sharing a display name map to one
                // column.
                int column = settings.Columns.FindIndex(tpCol => tpCol.Name == info.DisplayName);

                if (timePeriodKeys.Contains(info.TimePeriodKey))
                {
                    // add missing columns
                    if (column == -1)
                    {
                        settings.Columns.Add(new TimePeriodColumn(info.DisplayName, TimePeriodColumnType.InfoFieldColumn, false));
                    }

                    validInfoFieldColumnNames.Add(info.DisplayName);
                }
            }

            // remove invalid columns from the settings if they are info field columns and are hidden - visible columns are kept
            for (int i = settings.Columns.Count - 1; i >= 0; i--)
            {
                // Walking backward keeps the remaining indices valid while entries are removed.
                TimePeriodColumn curr = settings.Columns[i];
                if (!validInfoFieldColumnNames.Contains(curr.Name) && curr.ColumnType == TimePeriodColumnType.InfoFieldColumn && curr.Width < 0)
                {
                    settings.Columns.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Resets every info field column to Decimal, then sets each one's type from the database
        /// type of a matching info field in an active time period key. Once a column is String,
        /// later info fields with the same display name leave it unchanged, so String wins over
        /// other types.
        /// </summary>
        private void UpdateInfoFieldDataTypes()
        {
            List<string> timePeriodKeys = settings.ConvertLiveIdsToTimePeriodKeys();

            List<TimePeriodColumn> columns = settings.GetColumns(TimePeriodColumnType.InfoFieldColumn);
            // set all column types to decimal by default
            foreach (var c in columns)
            {
                c.ColumnDataType = UnboundColumnType.Decimal;
            }

            // find metadata for info fields and use it to set the column type for columns in active time period keys 
            foreach (var infoField in infoFieldData)
            {
                if (timePeriodKeys.Contains(infoField.TimePeriodKey))
                {
                    var column = columns.FirstOrDefault((tpCol) => tpCol.Name == infoField.DisplayName);
                    if (column != null && column.ColumnDataType != UnboundColumnType.String)
                    {
                        column.SetUnboundType(infoField.DBDataType);
                    }
                }
            }
        }

        private void AddGroupColumn()
        {
            // add default visible column for grouping
            TimePeriodColumn group = new TimePeriodColumn("Group", TimePeriodColumnType.StandardColumn, false);
            // colGroup keeps the grid column used for grouping; since UpdateColumnSettings skips
            // the name "Group", this column is never stored and is rebuilt on each UpdateColumns.
            colGroup = AddColumn(group);
        }

        /// <summary>
        /// Relies on the "InfoField_" prefix that AddColumn gives info field field names; null
        /// yields false.
        /// </summary>
        private static bool IsInfoFieldColumn(GridColumn col)
        {
            if (col == null)
            {
                return false;
            }
            return col.FieldName.StartsWith("InfoField_");
        }

        /// <summary>
        /// Returns null and adds nothing for null or unnamed settings. The grid column is read
        /// only, is visible only for a positive width, and takes the next visible index only then,
        /// so columns with zero or negative width are added hidden.
        /// </summary>
        private GridColumn AddColumn(TimePeriodColumn col)
        {
            if (col == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(col.Name))
            {
                return null;
            }

            if (col.ColumnType == TimePeriodColumnType.InfoFieldColumn)
            {
                // Keys are the database column names of all info fields sharing this display name.
                col.Keys = GetKeys(col.Name);
            }

            GridColumn column = new GridColumn();
            column.OptionsColumn.AllowEdit = false;
            column.OptionsColumn.ImmediateUpdateRowPosition = DefaultBoolean.False;
            column.OptionsFilter.ImmediateUpdateAutoFilter = true;

            if (col.IsTimestampColumn())
            {
                column.FilterMode = ColumnFilterMode.Value;
            }

            // For String columns the filter mode is replaced with DisplayText even if the
            // timestamp branch set Value above.
            column.UnboundType = col.ColumnDataType;
            if (column.UnboundType == UnboundColumnType.String)
            {
                column.FilterMode = ColumnFilterMode.DisplayText;
                column.SortMode = ColumnSortMode.DisplayText;
            }
            column.ColumnEdit = GetColumnEdit(col);

            // GetColumn and UpdateColumnSettings find the settings object by this reference.
            column.Tag = col;
            column.MinWidth = settings.MinimumColumnWidth;
            column.Width = col.Width;
            column.Visible = col.Width > 0;

            if (col.ColumnType == TimePeriodColumnType.StandardColumn)
            {
                column.FieldName = col.Name;
                column.Caption = col.GetLocalizableName();
            }
            else
            {
                // The prefix keeps info field names apart from standard field names, e.g. an info
                // field "Name" gets field name "InfoField_Name".
                column.FieldName = "InfoField_" + col.Name;
                column.Caption = col.Name; // info fields have non-standard names which we do not need to translate
            }

            if (column.Visible)
            {
                // visibleIndex needs to be increased only when column.Visible is true
                column.VisibleIndex = visibleIndex;
                visibleIndex++;
            }
            gridView.Columns.Add(column);

            return column;
        }

        /// <summary>
        /// Collects the distinct ColumnName values of info fields whose display name equals the
        /// column name; no match gives an empty list.
        /// </summary>
        private List<string> GetKeys(string columnName)
        {
            HashSet<string> keys = new();
            var matchingInfos = infoFieldData.Where(d => d.DisplayName == columnName);
            foreach (var i in matchingInfos)
            {
                keys.Add(i.ColumnName);
            }
            return keys.ToList();
        }

        /// <summary>
        /// Compares Tag by reference with the settings object; returns null when no grid column
        /// holds it.
        /// </summary>
        private GridColumn GetColumn(TimePeriodColumn tpColumn)
        {
            foreach (GridColumn col in gridView.Columns)
            {
                if (col.Tag == tpColumn)
                {
                    return col;
                }
            }
            return null;
        }

        private void UpdateColumnSettings()
        {
            settings.Columns.Clear();
            // sort columns by visibleIndex, with -1 apply a high number so that the positions are saved in the back (reserving the real index)
            foreach (GridColumn col in gridView.Columns.OrderBy((GridColumn col) => { return col.VisibleIndex < 0 ? 1000 - col.VisibleIndex : col.VisibleIndex; }))
            {
                // The columns are taken in display order; a hidden column with VisibleIndex -1
                // sorts at 1000 - (-1) = 1001, after all visible ones. Visible columns store a
                // positive width, and hidden ones store it negated, so a hidden column of width 80
                // is saved as -80 and AddColumn later recreates it hidden.
                TimePeriodColumn tpColumn = col.Tag as TimePeriodColumn;
                if (tpColumn.Name == "Group")
                {
                    // The group column is left out because AddGroupColumn recreates it on each
                    // rebuild.
                    continue;
                }
                // we remember the invisible columns, but mark them with minus width
                // a little hack, but very useful
                if (col.Visible)
                {
                    if (col.Width < 0)
                    {
                        tpColumn.Width = col.Width * -1;
                    }
                    else
                    {
                        tpColumn.Width = col.Width;
                    }
                }
                else if (tpColumn.Width > 0)
                {
                    tpColumn.Width *= -1;
                }
                settings.Columns.Add(tpColumn);
            }
        }

        /// <summary>
        /// Timestamp columns get the date editor; all other columns, unnamed ones included, get the
        /// text editor.
        /// </summary>
        private RepositoryItem GetColumnEdit(TimePeriodColumn timePeriodColumn)
        {
            if (string.IsNullOrEmpty(timePeriodColumn.Name))
            {
                return textEdit;
            }
            if (timePeriodColumn.IsTimestampColumn())
            {
                return timestampEdit;
            }
            return textEdit;
        }

        /// <summary>
        /// When the date popup opens on an empty value, seeds it with the date of the focused
        /// column's value in the row at the top of the grid, or with today if that value is not a
        /// DateTime.
        /// </summary>
        private void timestampEdit_BeforePopup(object sender, EventArgs e)
        {
            DateEdit dateEditor = sender as DateEdit;
            if (dateEditor != null && dateEditor.EditValue == null)
            {
                int currentRow = gridView.GetVisibleRowHandle(gridView.TopRowIndex);
                object currentCellValue = gridView.GetRowCellValue(currentRow, gridView.FocusedColumn);
                if (currentCellValue is DateTime currentValue)
                {
                    // Sets date editor value
                    dateEditor.EditValue = currentValue.Date;
                }
                else
                {
                    dateEditor.EditValue = DateTime.Today;
                }
            }
        }

        private void timestampEdit_EditValueChanged(object sender, EventArgs e)
        {
            // Posting on each change pushes the picked date to the grid at once instead of when
            // the editor closes.
            gridView.PostEditor();
        }

        #endregion

        #region --- private event handling ---

        void OnResetColumns(object sender, EventArgs e)
        {
            // Sorted columns are cleared before the rebuild, so UpdateColumns starts with the
            // reset columns and no old sort.
            settings.ResetColumns();

            settings.SortedColumns.Clear();

            UpdateColumns();

            contextMenu?.Close();
        }

        private void TimePeriodsTableSplitter_SizeChanged(object sender, EventArgs e)
        {
            // Does nothing until settings exist; otherwise restores the stored distance after a
            // resize.
            if (settings == null) { return; }

            SetSplitterDistance(settings.SplitterDistance);
        }
        private void TimePeriodsTableSplitter_SplitterMoving(object sender, SplitterCancelEventArgs e)
        {
            if (settings == null) { return; }

            // The stored position is what SizeChanged restores later.
            settings.SplitterDistance = e.SplitX;
        }

        #endregion


        #region --- SCALING ---

        public void SetScaleFactor(float f)
        {
            settings.scaledFont.Factor = f;
            // force is set because the settings object is the same one: without it nothing is
            // applied and the new factor does not take effect.
            ApplySettings(settings, force: true);
        }

        public void ResetScaleFactor()
        {
            settings.scaledFont.ResetFactor();
            // Needs the same forced reapply as SetScaleFactor after restoring the default factor.
            ApplySettings(settings, force: true);
        }

        #endregion SCALING

        #region OPEN TIME PERIODS IN ANALYZER

        private void OpenTimePeriodsInAnalyzer(List<TimePeriodData> timePeriodData)
        {
            // Null or empty input does nothing; the analyzer is opened only if at least one file
            // was written.
            if (timePeriodData == null || !timePeriodData.Any())
            {
                return;
            }

            // Generate .hdq files from time period data
            List<string> hdqFiles = GenerateTimePeriodHdqFiles(timePeriodData);

            if (hdqFiles.Any())
            {
                AnalyzerHelper.OpenDatFiles(hdqFiles, false);
            }
        }

        /// <summary>
        /// Writes one .hdq file per non-null time period into the temp folder as timePeriod1.hdq,
        /// timePeriod2.hdq and so on. The counter advances for every non-null entry even when
        /// writing fails, so names may have gaps. A period without an end time uses the current
        /// time as stop time. Only successfully written paths are returned.
        /// </summary>
        private List<string> GenerateTimePeriodHdqFiles(List<TimePeriodData> timePeriodData)
        {
            List<string> hdqFiles = new List<string>();

            int i = 1;
            foreach (var timePeriod in timePeriodData)
            {
                if (timePeriod != null)
                {
                    string hdqFile = Path.Combine(Path.GetTempPath(), string.Format("timePeriod{0}.hdq", i));

                    HdqFileContentTimePeriod hdqContent = new HdqFileContentTimePeriod()
                    {
                        StoreName = timePeriod.StoreName,
                        ServerAddress = hdReader.ServerHost,
                        ServerPort = hdReader.ServerPort,
                        StartTime = timePeriod.StartTime,
                        StopTime = timePeriod.EndTime.HasValue ? timePeriod.EndTime.Value : DateTime.Now,
                        TimePeriodConfigName = timePeriod.TimePeriodConfigName,
                        TimePeriodId = timePeriod.Id,
                        TimePeriodName = timePeriod.Name
                    };

                    if (AnalyzerHelper.GenerateHdqFile(hdqContent, hdqFile))
                    {
                        hdqFiles.Add(hdqFile);
                    }
                    i++;
                }
            }

            return hdqFiles;
        }

        #endregion OPEN TIME PERIODS IN ANALYZER

        #region --- IView ---

        /// <summary>
        /// Refreshing the data source makes the grid display its values again after the unit system
        /// changes.
        /// </summary>
        public void OnUnitSystemChanged() => gridControl.RefreshDataSource();

        #endregion
    }
}
