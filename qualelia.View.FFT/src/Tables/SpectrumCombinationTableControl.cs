/*
 * A WinForms user control that shows spectrum combination values in a DevExpress banded grid. Rows
 * are grouped by the module description column, and alert and alarm cells are coloured by event
 * status. Callers push data through UpdateDataSource. It either updates the bound row objects in
 * place or rebuilds the BindingList. It then reapplies the secondary sort through Sort and, on the
 * in-place path, restores expanded groups. Sort assumes a sort list with the group column at
 * position 0 and one secondary column at position 1, which InitializeComponent and Init build. The
 * right-click menu, its column dropdown handlers and the tooltip handler all read the shared
 * spectrumManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.BandedGrid.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using cytaRio.Shared.Inspectra;
using System.Linq;
using qualelia.View.Utility;
using System.Drawing;
using qualelia.Logging;

namespace qualelia.View.FFT.Tables
{
    public class SpectrumCombinationTableControl : CustomPrintUserControlChild
    {
        /// <summary>
        /// Created on the first right-click, then cleared and refilled on every later right-click.
        /// DropDown_MouseEnter, DropDown_MouseLeave and ChangeColumnVisibilityClick also change its
        /// AutoClose.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip menu;
        /// <summary>
        /// Back colour of an alert or alarm cell whose status is DETECTED.
        /// </summary>
        private readonly Color colorActiveLow = System.Drawing.Color.Green;
        /// <summary>
        /// Back colour of an alarm cell (event index 1) whose status is ACTIVE.
        /// </summary>
        private readonly Color colorActiveHighAlarm = System.Drawing.Color.Red;
        /// <summary>
        /// Back colour of an alert cell (event index 0) whose status is ACTIVE.
        /// </summary>
        private readonly Color colorActiveHighAlert = System.Drawing.Color.Yellow;
        /// <summary>
        /// Source of curves, charts, views, settings and menu handlers for nearly every method
        /// here. It stays null when the protected parameterless constructor is used.
        /// </summary>
        private readonly SpectrumManager spectrumManager;
        private DevExpress.Utils.ToolTipController tooltipController;
        /// <summary>
        /// Replaced each time the context menu is built. The dropdown mouse handlers and the column
        /// visibility handler act on the most recent instance.
        /// </summary>
        private ToolStripMenuItem columnsToolstripMenuItem;
        private readonly bool disableRefreshVariableData;

        /// <summary>
        /// Builds only the designer components. It leaves spectrumManager null and wires none of
        /// the grid event handlers that Init adds.
        /// </summary>
        protected SpectrumCombinationTableControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Wires the grid and tooltip handlers that read spectrumManager, so it runs after that
        /// field is set in the public constructor.
        /// </summary>
        protected void Init()
        {
            InitializeComponent();

            gridView1.MouseUp += gridView1_MouseUp;

            // Prohibit column chooser and measurement configuration from showing.
            gridView1.OptionsMenu.EnableColumnMenu = false;

            // Colours group rows and the alert and alarm cells per row; see RowCellStyleHelp.
            gridView1.RowCellStyle += new RowCellStyleEventHandler(gridView1_RowCellStyle);
            // Suppresses drawing of value cells for invalid rows; see CustomDrawCellHelp.
            gridView1.CustomDrawCell += new RowCellCustomDrawEventHandler(gridView1_CustomDrawCell);

            gridView1.MouseUp += gridView1_MouseUp;
            gridView1.CustomDrawRowIndicator += new RowIndicatorCustomDrawEventHandler(gridView1_CustomDrawRowIndicator);

            // The grid gets its own tooltip controller, so tooltip text comes only from
            // tooltipController_GetActiveObjectInfo.
            tooltipController = new ToolTipController();
            gridControl1.ToolTipController = tooltipController;
            this.tooltipController.GetActiveObjectInfo += new ToolTipControllerGetActiveObjectInfoEventHandler(this.tooltipController_GetActiveObjectInfo);

            // InitializeComponent already put the group column inspectraModuleCol at sort position
            // 0. This adds the combination number as entry 1, which Sort reads as the current
            // secondary sort column. Without it, SortInfo.Count would be 1 and Sort would return
            // at once.
            gridView1.SortInfo.Add(new GridColumnSortInfo(combinationNumberCol, DevExpress.Data.ColumnSortOrder.Ascending));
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
        /// Marks the focused data row in the indicator column by selecting indicator image 0. Group
        /// rows have negative handles and are skipped.
        /// </summary>
        private void gridView1_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            var info = e.Info;

            if (info == null)
                return;

            if (e.RowHandle >= 0 && gridView1.FocusedRowHandle == e.RowHandle)
            {
                info.ImageIndex = 0;
            }
        }

        /// <summary>
        /// Forwards the event's appearance, row handle and column to RowCellStyleHelp, which takes
        /// plain arguments rather than event args.
        /// </summary>
        private void gridView1_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            RowCellStyleHelp(e.Appearance, e.RowHandle, e.Column);
        }

        /// <summary>
        /// Styles one cell. It leaves the appearance unchanged when there is no data source, no row
        /// object or no matching SpectrumSlaveCurve. Group rows take their curve's pool colour as
        /// fore colour. Alert and alarm cells take a back colour from that column's entry in
        /// StatusBandEvents.
        /// </summary>
        internal void RowCellStyleHelp(AppearanceObject appearanceObject, int rowHandle, GridColumn col)
        {
            if (gridView1.DataSource == null)
                return;

            SpectrumCombinationValuesForTable row = gridView1.GetRow(rowHandle) as SpectrumCombinationValuesForTable;

            if (row == null)
                return;

            // The curve is looked up by the row's CurveGuid. A curve that is missing or is not a
            // SpectrumSlaveCurve ends styling for this cell.
            SpectrumSlaveCurve curve = spectrumManager.AcManager.GetCurveWithId(row.CurveGuid) as SpectrumSlaveCurve;

            if (curve == null)
                return;

            // The fore colour is captured before the group-row recolouring, so coloured status
            // cells are written back with the colour the cell had on entry.
            Color foreColor = appearanceObject.ForeColor;

            if (gridView1.IsGroupRow(rowHandle))
            {
                int colorIndex = curve.ColorIndex;

                // The curve's ColorIndex selects an entry of the shared colour pool, so a group
                // header matches its curve's colour.
                appearanceObject.ForeColor = spectrumManager.ResourceSettings.colorPool[colorIndex];
            }

            if (row.StatusBandEvents == null)
                return;

            int bandEventsIndex;

            // Index 0 of StatusBandEvents belongs to the alert column and index 1 to the alarm
            // column. The tooltip handler uses the same mapping.
            if (col == alertCol)
                bandEventsIndex = 0;
            else if (col == alarmCol)
                bandEventsIndex = 1;
            else
                // else column is not alert or alarm column.
                return;

            // Example: an alarm cell (index 1) with status ACTIVE gets colorActiveHighAlarm as
            // back colour. The same status in the alert cell (index 0) gives colorActiveHighAlert.
            // DETECTED gives colorActiveLow in either column, and NOTACTIVE leaves the appearance
            // as it is.
            switch (row.StatusBandEvents[bandEventsIndex])
            {
                case BandEventStatus.DETECTED:
                    appearanceObject.BackColor = colorActiveLow;
                    appearanceObject.ForeColor = foreColor;
                    break;
                case BandEventStatus.ACTIVE:
                    // alternate colors for alternating alarms
                    appearanceObject.BackColor = (bandEventsIndex % 2 == 0) ? colorActiveHighAlert : colorActiveHighAlarm;
                    appearanceObject.ForeColor = foreColor;
                    break;
                case BandEventStatus.NOTACTIVE:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Check if the is a highlighted band for the provided <paramref name="spectrumSlaveCurve"/>, 
        /// spectrum band values <paramref name="bandValues"/>.
        /// If true the color to be used is set to <paramref name="color"/> and returns true.
        /// If highlighted band couldn't be found, color is unchanged and the method returns false.
        /// </summary>
        /// <param name="col"></param>
        /// <param name="spectrumSlaveCurve"></param>
        /// <param name="bandValues"></param>
        /// <param name="color">color to be used for highlighting, remains unchanged if no highlighting is expected.</param>
        /// <returns></returns>
        public bool GetBackColor(DevExpress.XtraGrid.Columns.GridColumn col, SpectrumSlaveCurve spectrumSlaveCurve, SpectrumBandValuesForTableExtended bandValues, ref Color color)
        {
            // Both metadata lookups below are keyed by this curve id and the band number of
            // bandValues.
            SpectrumSlaveChart slaveChart = spectrumManager.Chart as SpectrumSlaveChart;

            Guid curveId = spectrumSlaveCurve.GetCurveId();

            // check if we have a highlighted band for the current point and column

            if (spectrumManager.View.GetBandsAndEventsSettings().ShowBands)
            {
                // Highlighting needs both the chart-side and the view-side metadata for the band.
                // If either is null, color is left unchanged.
                SpectrumSlaveChart.ChartBandMetadata chartBandMetadata = slaveChart.GetChartBandMetadata(curveId, bandValues.BandNumber);

                ViewBandMetadata viewBandMetadata = spectrumManager.View.GetSpectrumBandMetadata(curveId, bandValues.BandNumber);

                if (chartBandMetadata != null && viewBandMetadata != null)
                {
                    Color highlightColor = viewBandMetadata.Color;

                    // The view metadata's colour is used only when the chart reports that
                    // something in this band is highlighted.
                    if (chartBandMetadata.HighlightAnything)
                    {
                        color = highlightColor;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Passes the cell, its row info and the current display text to CustomDrawCellHelp, then
        /// copies back the handled flag and text it may have changed.
        /// </summary>
        void gridView1_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            bool handled = false;
            string text = e.DisplayText;

            GridRowInfo rowInfo = (e.Cell as GridCellInfo).RowInfo;
            CustomDrawCellHelp(e.Graphics, e.Cache, e.RowHandle, e.Column, e.Bounds, rowInfo.IndentRect, e.Appearance, rowInfo, ref text, ref handled);
            e.Handled = handled;
            e.DisplayText = text;
        }

        /// <summary>
        /// Sets handled to true, so the grid skips its default drawing and the cell stays blank,
        /// for every column except alert and alarm on a row whose Valid is false. In all other
        /// cases, and when the handle yields no row object, default drawing proceeds.
        /// </summary>
        internal void CustomDrawCellHelp(Graphics gfx, GraphicsCache cache, int rowHandle, GridColumn col, Rectangle bounds, Rectangle indentRect, 
            AppearanceObject appearence, GridRowInfo rowInfo, ref string displayText, ref bool handled)
        {
            SpectrumCombinationValuesForTable row = gridView1.GetRow(rowHandle) as SpectrumCombinationValuesForTable;

            if (row != null
                && col != alertCol
                && col != alarmCol
                && !row.Valid)
            {
                handled = true;
                return;
            }
        }

        /// <summary>
        /// spectrumManager is assigned before Init because the handlers Init wires read it.
        /// </summary>
        public SpectrumCombinationTableControl(SpectrumManager spectrumManager, SpectrumCombinationTableControlWrapper wrapper)
            : base(wrapper)
        {
            this.spectrumManager = spectrumManager;
            Init();
        }

        /// <summary>
        /// Builds the right-click menu afresh on each right-click. Items appear only when the
        /// manager has a combination table manager; otherwise an empty menu is shown.
        /// </summary>
        protected void gridView1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (menu == null)
                    menu = new ContextMenuStrip();

                menu.Items.Clear();

                menu.Cursor = System.Windows.Forms.Cursors.Arrow;

                if (spectrumManager.CombinationTableManager != null)
                {
                    ToolStripMenuItem item = new ToolStripMenuItem(Properties.Resources.VisualizeGraph, null,
                         new EventHandler(VisualizeGraphClick));
                    // Check marks mirror the manager's current graph and table visibility at the
                    // moment the menu opens.
                    item.Checked = spectrumManager.GraphVisible;
                    menu.Items.Add(item);

                    if (spectrumManager.GraphVisible) //slave view has no table views
                    {
                        item = new ToolStripMenuItem(Properties.Resources.VisualizeTable, null,
                            new EventHandler(VisualizeTableClick));
                        item.Checked = spectrumManager.TableVisible;
                        menu.Items.Add(item);
                    }

                    menu.Items.Add(new ToolStripSeparator());

                    item = new ToolStripMenuItem(Properties.Resources.FixedSlaveHeight, null,
                        new EventHandler(spectrumManager.FixedSlaveHeightClick));
                    // Fixed slave height is shown as checked whenever a positive forced height is
                    // set.
                    item.Checked = spectrumManager.ForcedHeight > 0;
                    menu.Items.Add(item);

                    item = new ToolStripMenuItem(Properties.Resources.SpaceSlavesEqually, null,
                        new EventHandler(spectrumManager.SpaceSlavesEquallyClick));
                    menu.Items.Add(item);

                    menu.Items.Add(new ToolStripSeparator());

                    SpectrumCombinationTableManager tableManager = spectrumManager.CombinationTableManager;
                    if (tableManager != null)
                    {
                        columnsToolstripMenuItem = new ToolStripMenuItem(Properties.Resources.Columns);
                        // Hovering the Columns submenu turns off auto-close on both menus, so
                        // several columns can be toggled without the menu closing. Leaving it
                        // turns auto-close back on.
                        columnsToolstripMenuItem.DropDown.MouseEnter += new EventHandler(DropDown_MouseEnter);
                        columnsToolstripMenuItem.DropDown.MouseLeave += new EventHandler(DropDown_MouseLeave);
                        menu.Items.Add(columnsToolstripMenuItem);

                        // CreateSettings supplies the current visibility flags used for the check
                        // marks. Each column item carries its GridColumn in Tag, and
                        // ChangeColumnVisibilityClick reads that Tag.
                        SpectrumCombinationTableSettings tableSettings = tableManager.CreateSettings() as SpectrumCombinationTableSettings;

                        item = new ToolStripMenuItem(Properties.Resources.CombinationNumber, null,
                            new EventHandler(ChangeColumnVisibilityClick));

                        item.Checked = tableSettings.ShowCombinationNumberCol;
                        item.Tag = this.combinationNumberCol;
                        columnsToolstripMenuItem.DropDownItems.Add(item);

                        item = new ToolStripMenuItem(combinationNameCol.Caption, null,
                            new EventHandler(ChangeColumnVisibilityClick));

                        item.Checked = tableSettings.ShowCombinationNameCol;
                        item.Tag = this.combinationNameCol;
                        columnsToolstripMenuItem.DropDownItems.Add(item);

                        item = new ToolStripMenuItem(valueCol.Caption, null,
                            new EventHandler(ChangeColumnVisibilityClick));

                        item.Checked = tableSettings.ShowValueCol;
                        item.Tag = this.valueCol;
                        columnsToolstripMenuItem.DropDownItems.Add(item);

                        item = new ToolStripMenuItem(Properties.Resources.Alert, null,
                             new EventHandler(ChangeColumnVisibilityClick));

                        item.Checked = tableSettings.ShowAlertCol;
                        item.Tag = this.alertCol;
                        columnsToolstripMenuItem.DropDownItems.Add(item);

                        item = new ToolStripMenuItem(Properties.Resources.Alarm, null,
                             new EventHandler(ChangeColumnVisibilityClick));

                        item.Checked = tableSettings.ShowAlarmCol;
                        item.Tag = this.alarmCol;
                        columnsToolstripMenuItem.DropDownItems.Add(item);

                        menu.Items.Add(new ToolStripSeparator());

                        // curveId stays Guid.Empty when the click is not on a row or the row
                        // object is not a SpectrumBandValuesForTableExtended. The manager receives
                        // that value either way.
                        Guid curveId = Guid.Empty;
                        BandedGridHitInfo hitInfo = gridView1.CalcHitInfo(e.Location);

                        if (hitInfo != null && (hitInfo.InRow || hitInfo.InRowCell))
                        {
                            SpectrumBandValuesForTableExtended element = gridView1.GetRow(hitInfo.RowHandle) as SpectrumBandValuesForTableExtended;
                            if (element != null)
                            {
                                curveId = element.CurveGuid;
                            }
                        }

                        spectrumManager.AddOnShowPropertiesFromTableToContextMenu(menu, curveId);
                    }
                }

                // The menu is shown at the click position converted to screen coordinates.
                menu.Show(this.PointToScreen(e.Location));

            }
        }

        /// <summary>
        /// The sender and args are not passed on; the chart handler is called with nulls.
        /// </summary>
        private void VisualizeTableClick(object sender, EventArgs e)
        {
            spectrumManager.Chart.VisualizeTableClick(null, null);
        }

        private void VisualizeGraphClick(object sender, EventArgs e)
        {
            spectrumManager.Chart.VisualizeGraphClick(null, null);
        }

        private void DropDown_MouseLeave(object sender, EventArgs e)
        {
            columnsToolstripMenuItem.DropDown.AutoClose = true;
            menu.AutoClose = true;
        }

        private void DropDown_MouseEnter(object sender, EventArgs e)
        {
            columnsToolstripMenuItem.DropDown.AutoClose = false;
            menu.AutoClose = false;
        }

        /// <summary>
        /// Runs when a column entry is clicked. It flips the entry's check mark, flips the matching
        /// flag in a settings copy from the manager and hands the copy back through ApplySettings.
        /// The Tag must be one of the five columns; any other value leaves the settings unchanged
        /// but still applies them.
        /// </summary>
        private void ChangeColumnVisibilityClick(object sender, EventArgs e)
        {
            ToolStripMenuItem mi = sender as ToolStripMenuItem;

            if (mi == null)
                return;

            // Turning off auto-close here keeps the menu open after the click, so another column
            // can be toggled next.
            columnsToolstripMenuItem.DropDown.AutoClose = false;
            menu.AutoClose = false;

            mi.Checked = !mi.Checked;

            // Repaints the item so the new check mark shows while the menu stays open.
            mi.Invalidate();

            // Clone current column visibility settings.
            SpectrumCombinationTableManager tableManager = spectrumManager.CombinationTableManager;

            if (tableManager == null)
                return;

            SpectrumCombinationTableSettings tableSettings =
                tableManager.CreateSettings() as SpectrumCombinationTableSettings;

            // Toggle current column visibility in the settings.
            GridColumn column = mi.Tag as GridColumn;

            if (column == null)
                return;

            if (column == this.combinationNumberCol)
                tableSettings.ShowCombinationNumberCol = !tableSettings.ShowCombinationNumberCol;

            if (column == this.combinationNameCol)
                tableSettings.ShowCombinationNameCol = !tableSettings.ShowCombinationNameCol;

            if (column == this.valueCol)
                tableSettings.ShowValueCol = !tableSettings.ShowValueCol;

            if (column == this.alertCol)
                tableSettings.ShowAlertCol = !tableSettings.ShowAlertCol;

            if (column == this.alarmCol)
                tableSettings.ShowAlarmCol = !tableSettings.ShowAlarmCol;

            // Apply the center settings we've just changed.
            tableManager.ApplySettings(tableSettings);
        }

        /// <summary>
        /// Shows a combination table (collapsed when empty) and expands it when there are values.
        /// It then either copies the incoming values into the displayed row objects or rebuilds the
        /// list, and reapplies sorting. A null settings object on the table manager makes it return
        /// before any change.
        /// </summary>
        public void UpdateDataSource(List<SpectrumCombinationValuesForTable> inspectraSpectrumValues, List<Guid> curveIds)
        {
            // It reads the manager's live Settings object here, unlike the menu code, which works
            // on a copy from CreateSettings.
            SpectrumCombinationTableSettings tableSettings = spectrumManager.CombinationTableManager.Settings;

            if (tableSettings == null)
                return;

            if (inspectraSpectrumValues != null)
            {
                if (inspectraSpectrumValues.Count > 0)
                {
                    spectrumManager.DecollapseCombinationTable();
                }
                else
                {
                    spectrumManager.CollapseCombinationTable();
                }
            }

            // The rows are refilled from scratch when a displayed curve is no longer in curveIds,
            // when an incoming curve/combination pair has no displayed row, or when fewer pairs
            // come in than rows are displayed. Otherwise the bound
            // objects are updated in place, which keeps the grouping, focus and expanded groups.
            bool bReset = false;

            // A data source that is not a BindingList of combination rows counts as absent and
            // forces a rebuild with a new BindingList.
            var dataSource = gridControl1.DataSource as BindingList<SpectrumCombinationValuesForTable>;

            if (dataSource == null)
            {
                bReset = true;
            }
            else
            {
                for (int i = 0, iend = dataSource.Count; i < iend; i++)
                {
                    SpectrumCombinationValuesForTable displayedData = dataSource[i];

                    // One displayed row whose curve is not in curveIds is enough to force a
                    // rebuild.
                    if (!curveIds.Contains(displayedData.CurveGuid))
                    {
                        bReset = true;
                        break;
                    }
                }

                // Each incoming item is matched to a displayed row by the pair of curve id and
                // combination number. Example: an incoming item for curve A with combination 3
                // overwrites the displayed A/3 row. An A/4 item with no displayed row stops the
                // loop and forces a rebuild.
                for (int iUpdateCounter = 0, icount = inspectraSpectrumValues != null ? inspectraSpectrumValues.Count : 0; iUpdateCounter < icount; iUpdateCounter++)
                {
                    bool bUpdatedBandElement = false;
                    SpectrumCombinationValuesForTable combinationValues = inspectraSpectrumValues[iUpdateCounter];

                    foreach (SpectrumCombinationValuesForTable displayedData in dataSource)
                    {
                        if (combinationValues.CurveGuid.Equals(displayedData.CurveGuid)
                           && displayedData.CombinationNumber == combinationValues.CombinationNumber)
                        {
                            // Copy changes the bound object itself, so the grid sees the new
                            // values after RefreshData without the list changing.
                            Copy(combinationValues, displayedData);
                            bUpdatedBandElement = true;
                            break;
                        }
                    }

                    if (!bUpdatedBandElement)
                    {
                        bReset = true;
                        break;
                    }
                }
                // Fewer incoming values than rows means some rows must be removed, which only the
                // rebuild does.
                if (inspectraSpectrumValues != null && inspectraSpectrumValues.Count != dataSource.Count)
                    bReset = true;
            }

            if (bReset)
            {
                if (dataSource == null)
                {
                    var newSource = new BindingList<SpectrumCombinationValuesForTable>();
                    gridControl1.DataSource = newSource;
                    dataSource = newSource;
                }
                else
                {
                    dataSource.Clear();
                }

                // On the rebuild path, the incoming objects themselves become the rows, so later
                // in-place updates copy into these same instances.
                foreach (SpectrumCombinationValuesForTable combinationValues in inspectraSpectrumValues)
                {
                    dataSource.Add(combinationValues);
                }

                // Forced sorting falls back to the combination number when the settings name no
                // sort column.
                Sort(tableSettings, true);
            }
            else
            {
                // Expanded groups are saved by curve id before the refresh and restored after the
                // re-sort. They are not restored on the rebuild path.
                List<Guid> backupExpandedGroups = GetExpandedGroups();
                gridView1.RefreshData();

                Sort(tableSettings, false);

                // Make sure the table repaints.
                gridView1.Invalidate();

                SetExpandedGroups(backupExpandedGroups);
            }
        }

        /// <summary>
        /// Records the curve id of the first child of every expanded group row, which identifies
        /// the group. Groups whose first child handle is invalid or whose row is not a combination
        /// row are skipped. The row count is read once, before the loop.
        /// </summary>
        private List<Guid> GetExpandedGroups()
        {
            List<Guid> ret = new List<Guid>();
            for (int i = 0, iend = gridView1.RowCount; i < iend; i++)
            {
                int rowHandle = gridView1.GetVisibleRowHandle(i);
                if (gridView1.IsGroupRow(rowHandle)
                    && gridView1.GetRowExpanded(rowHandle))
                {
                    int childRowHandle = gridView1.GetChildRowHandle(rowHandle, 0); //get first visible element

                    if (gridView1.IsValidRowHandle(childRowHandle))
                    {
                        SpectrumCombinationValuesForTable row = gridView1.GetRow(childRowHandle) as SpectrumCombinationValuesForTable;
                        if (row != null)
                        {
                            ret.Add(row.CurveGuid);
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Replaces the secondary sort column and order with those from the settings when either
        /// differs. It does nothing when there is no secondary entry. Without forcing, it also does
        /// nothing when the settings name no column. Both entries get the same order, so the group
        /// column is sorted in that direction too. Example: AutoSort on, Value, Descending gives
        /// [inspectraModuleCol descending, valueCol descending].
        /// </summary>
        public void Sort(SpectrumCombinationTableSettings tableSettings, bool bForceSorting)
        {
            GridColumn existingSortColumn = gridView1.SortInfo.Count > 1
                ? gridView1.SortInfo[1].Column
                : null;

            if (existingSortColumn == null)
                return;

            DevExpress.Data.ColumnSortOrder expectedSortOrder = GetSortOrder(tableSettings);

            GridColumn expectedSortColumn = GetSortColumn(tableSettings);

            if (expectedSortColumn == null)
            {
                if (bForceSorting)
                {
                    expectedSortColumn = combinationNumberCol;
                }
                else
                {
                    return;
                }
            }

            if (existingSortColumn != expectedSortColumn
                || gridView1.SortInfo[1].SortOrder != expectedSortOrder)
            {
                // The 1 passed with the range keeps the first entry as the grouping column, so the
                // grid stays grouped by module.
                gridView1.SortInfo.ClearAndAddRange(
                    new GridColumnSortInfo[]{
                            new GridColumnSortInfo(inspectraModuleCol, expectedSortOrder),
                            new GridColumnSortInfo(expectedSortColumn, expectedSortOrder) }
                    , 1);
            }
        }

        /// <summary>
        /// AutoSort off always yields ascending. AutoSort on maps Ascending to ascending and every
        /// other AutoSortOrder to descending.
        /// </summary>
        static private DevExpress.Data.ColumnSortOrder GetSortOrder(SpectrumCombinationTableSettings tableSettings)
        {
            if (tableSettings.AutoSort)
            {
                if (tableSettings.AutoSortOrder == SortOrder.Ascending)
                    return DevExpress.Data.ColumnSortOrder.Ascending;
                else
                    return DevExpress.Data.ColumnSortOrder.Descending;
            }
            else
            {
                return DevExpress.Data.ColumnSortOrder.Ascending;
            }
        }

        /// <summary>
        /// Returns null when AutoSort is off or AutoSortColumn names none of the five columns. Sort
        /// then either falls back to the combination number or returns.
        /// </summary>
        private GridColumn GetSortColumn(SpectrumCombinationTableSettings tableSettings)
        {
            if (tableSettings.AutoSort)
            {
                if (tableSettings.AutoSortColumn == SpectrumCombinationsTableColumn.CombinationName)
                    return combinationNameCol;

                if (tableSettings.AutoSortColumn == SpectrumCombinationsTableColumn.CombinationNumber)
                    return combinationNumberCol;

                if (tableSettings.AutoSortColumn == SpectrumCombinationsTableColumn.Value)
                    return valueCol;

                if (tableSettings.AutoSortColumn == SpectrumCombinationsTableColumn.Alert)
                    return alertCol;

                if (tableSettings.AutoSortColumn == SpectrumCombinationsTableColumn.Alarm)
                    return alarmCol;
            }
            return null;
        }

        public void ApplySorting(SpectrumCombinationTableSettings tableSettings)
        {
            Sort(tableSettings, true);
        }

        /// <summary>
        /// Expands groups whose first child's curve id is in the list and collapses every other
        /// group it can identify. The loop reads RowCount on each pass because expanding or
        /// collapsing a group changes the number of visible rows. Layout is suspended during the
        /// loop and resumed after it.
        /// </summary>
        private void SetExpandedGroups(List<Guid> expandedGroups)
        {
            gridControl1.SuspendLayout();
            for (int i = 0; i < gridView1.RowCount; i++)
            {
                int rowHandle = gridView1.GetVisibleRowHandle(i);
                if (gridView1.IsGroupRow(rowHandle))
                {
                    int childRowHandle = gridView1.GetChildRowHandle(rowHandle, 0); //get first visible element
                    if (gridView1.IsValidRowHandle(childRowHandle))
                    {
                        SpectrumCombinationValuesForTable row = gridView1.GetRow(childRowHandle) as SpectrumCombinationValuesForTable;
                        if (row != null && expandedGroups.Contains(row.CurveGuid))
                        {
                            if (!gridView1.GetRowExpanded(rowHandle))
                            {
                                gridView1.ExpandGroupRow(rowHandle);
                            }
                        }
                        else
                        {
                            if (gridView1.GetRowExpanded(rowHandle))
                            {
                                gridView1.CollapseGroupRow(rowHandle);
                            }
                        }
                    }
                }
            }
            gridControl1.ResumeLayout();
        }

        /// <summary>
        /// Empties the bound list in place, so the same BindingList remains the data source for the
        /// next UpdateDataSource. With no rows or no such list it does nothing.
        /// </summary>
        public void ClearTable()
        {
            var dataSource = gridControl1.DataSource as BindingList<SpectrumCombinationValuesForTable>;
            if (dataSource != null && dataSource.Count > 0)
            {
                dataSource.Clear();
                gridView1.RefreshData();
                gridView1.Invalidate();
            }
        }

        /// <summary>
        /// Clears the table entries for one curve.
        /// </summary>
        /// <param name="curveId"></param>
        public void ClearTable(Guid curveId)
        {
            bool bClearedEntries = false;
            if (gridControl1.DataSource != null)
            {
                var dataSource = gridControl1.DataSource as BindingList<SpectrumCombinationValuesForTable>;

                // Walking from the end means RemoveAt never shifts an index the loop has yet to
                // visit.
                for (int i = dataSource.Count - 1; i >= 0; i--)
                {
                    if (dataSource[i].CurveGuid == curveId)
                    {
                        dataSource.RemoveAt(i);
                        bClearedEntries = true;
                    }
                }
            }

            // The grid is refreshed only when at least one row was removed.
            if (bClearedEntries)
            {
                gridView1.RefreshData();
                gridView1.Invalidate();
            }
        }

        /// <summary>
        /// Copies every field, including the curve id and combination number that UpdateDataSource
        /// used to match the rows.
        /// </summary>
        private static void Copy(SpectrumCombinationValuesForTable from, SpectrumCombinationValuesForTable to)
        {
            to.CombinationName = from.CombinationName;
            to.CombinationNumber = from.CombinationNumber;
            to.ValidEventMetadata = from.ValidEventMetadata;
            to.EventsDeadbands = from.EventsDeadbands;
            to.EventsLimits = from.EventsLimits;
            to.EventsTimes = from.EventsTimes;
            to.FirstCalculationReady = from.FirstCalculationReady;
            to.Valid = from.Valid;
            to.StatusBandEvents = from.StatusBandEvents;
            to.Value = from.Value;
            to.CurveGuid = from.CurveGuid;
        }

        /// <summary>
        /// Returns the pixel height the grid needs to show all rows. It measures the view against
        /// an unbounded rectangle and adds the horizontal scrollbar height when that bar is
        /// visible. Without a data source the height is fixed at 10.
        /// </summary>
        public int GetRequiredHeight()
        {
            GridViewInfo viewInfo = gridView1.GetViewInfo() as GridViewInfo;
            // Reads the non-public instance field named scrollInfo from GridView through
            // reflection. If no such field exists, GetField returns null and the GetValue call
            // throws.
            var scrollInfo = typeof(GridView).GetField("scrollInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gridView1) as DevExpress.XtraGrid.Scrolling.ScrollInfo;

            int height = gridControl1.DataSource != null
                ? viewInfo.CalcRealViewHeight(new Rectangle(0, 0, int.MaxValue, int.MaxValue), true)
                : 10;

            if (scrollInfo.HScrollVisible)
                height += scrollInfo.HScrollRect.Height;

            // Clears the view info used for the unbounded measurement before returning.
            viewInfo.Clear();

            return height;
        }

        public void RefreshVariableData()
        {
            if (disableRefreshVariableData)
                return;

            // Recomputes the layout, then reloads the data source, then repaints.
            gridView1.LayoutChanged();
            gridControl1.RefreshDataSource();
            // Sometimes the table is not updated for unknown reasons: Forcing the table to repaint.
            gridView1.Invalidate();
        }

        /// <summary>
        /// Each drag event runs the base handling first, then forwards to the manager's legend drag
        /// handlers. For drop, the second argument is null.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            spectrumManager.OnDragDropFromLegend(drgevent, null);
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            spectrumManager.OnDragEnterFromLegend(drgevent);
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            spectrumManager.OnDragLeaveFromLegend();
        }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            spectrumManager.OnDragOverFromLegend(drgevent);
        }

        /// <summary>
        /// Sets each column's visibility from the settings. A band is hidden only when all of its
        /// columns are hidden. Example: alert and alarm both off hides gridBand2, while gridBand1
        /// stays visible if any of number, name or value is shown.
        /// </summary>
        public void ApplyColumnVisibilitySettings(SpectrumCombinationTableSettings tableSettings)
        {
            valueCol.Visible = tableSettings.ShowValueCol;
            combinationNumberCol.Visible = tableSettings.ShowCombinationNumberCol;
            combinationNameCol.Visible = tableSettings.ShowCombinationNameCol;
            alertCol.Visible = tableSettings.ShowAlertCol;
            alarmCol.Visible = tableSettings.ShowAlarmCol;

            gridBand1.Visible = combinationNameCol.Visible || combinationNumberCol.Visible || valueCol.Visible;
            gridBand2.Visible = alertCol.Visible || alarmCol.Visible;
            this.Invalidate();
        }

        /// <summary>
        /// Handles the GetActiveObjectInfo event of the toolTipController.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void tooltipController_GetActiveObjectInfo(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            // Gives a tooltip only for alert or alarm cells of a data row whose four event lists
            // each hold at least two entries. The event must not be NOTACTIVE, and the event
            // metadata must be valid.
            GridHitInfo hitInfo = gridView1.CalcHitInfo(e.ControlMousePosition);
            if (!hitInfo.InRow && !hitInfo.InRowCell) return;
            SpectrumCombinationValuesForTable row = gridView1.GetRow(hitInfo.RowHandle) as SpectrumCombinationValuesForTable;
            if (row == null) return;
            int eventsArrayIndex = -1;
            if (hitInfo.Column == alertCol)
                eventsArrayIndex = 0;
            else if (hitInfo.Column == alarmCol)
                eventsArrayIndex = 1;
            if (eventsArrayIndex < 0) return;
            if (row.EventsDeadbands.Count < 2
                || row.EventsLimits.Count < 2
                || row.EventsTimes.Count < 2
                || row.StatusBandEvents.Count < 2)
            {
                // no event data
                return;
            }
            if (row.StatusBandEvents[eventsArrayIndex] == BandEventStatus.NOTACTIVE
                || !row.ValidEventMetadata)
                return;
            //prepare tooltip text
            string tooltipText = GetComposedTooltip(row, eventsArrayIndex);

            if (!String.IsNullOrEmpty(tooltipText))
            {
                // The tooltip object key joins the combination number and event index, for example
                // "7_1" for the alarm cell of combination 7. Moving to a cell with a different key
                // gives a separate tooltip.
                ToolTipControlInfo info = new ToolTipControlInfo(row.CombinationNumber.ToString() + "_" + eventsArrayIndex.ToString(), tooltipText);
                e.Info = info;
            }
        }

        /// <summary>
        /// Builds the tooltip text: the alert or alarm caption, a limit line in the curve's
        /// spectrum unit, a deadband line only when the deadband is non-zero, and a time line in
        /// milliseconds only when the time is non-zero. It returns an empty string when there is no
        /// curve metadata, so the caller shows no tooltip.
        /// </summary>
        private string GetComposedTooltip(SpectrumCombinationValuesForTable element, int index)
        {
            string alarmType = index == 0 ? Properties.Resources.Alert : Properties.Resources.Alarm;
            //event detected!
            string text = alarmType + ":" + "\n";

            double limit = element.EventsLimits[index];
            double deadband = element.EventsDeadbands[index];
            double time = element.EventsTimes[index];

            List<CurveMetadata> cm = spectrumManager.View.GetCurvesMetadata();

            if (cm == null) return string.Empty;

            // The unit comes from the metadata entry whose CurveId equals the row's curve id.
            CurveMetadata curveMetada = cm.Find(x => x.CurveId == element.CurveGuid);

            if (curveMetada == null) return string.Empty;

            string unit = curveMetada.SpectrumUnit;
            string limitString = "  " + Properties.Resources.Limit + ": " +
                                        SpectrumBandValuesForTable.Format(limit) + " " + unit;

            string deadbandString = string.Empty;
            if (deadband != 0)
            {
                deadbandString = "\n" + "  " + Properties.Resources.DeadBand + ": " +
                                    SpectrumBandValuesForTable.Format(deadband) + " " + unit;
            }
            string timeString = string.Empty;
            if (time != 0)
            {
                string abbr = Properties.Resources.MillisecondAbbrevation;

                timeString = "\n" + "  " + Properties.Resources.Time + ": " +
                                   SpectrumBandValuesForTable.Format(time) + " " + abbr;
            }

            return text + limitString + deadbandString + timeString;
        }

        /// <summary>
        /// Size of the control's client area.
        /// </summary>
        public System.Drawing.Size PixelSize
        {
            get { return this.ClientSize; }
        }

        /// <summary>
        /// Draws the base content first, then has a GridPrinter render this grid into the print
        /// rectangle.
        /// </summary>
        protected override void PrintTo(Graphics printGfx, Rectangle printRect)
        {
            base.PrintTo(printGfx, printRect);

            GridPrinter printer = new GridPrinter(gridView1, this);
            printer.PrintHelp(printGfx, printRect, spectrumManager);
        }

        /// <summary>
        /// Each visibility change asks the view to try to select one graph. The null checks cover a
        /// control built without a manager.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (spectrumManager != null && spectrumManager.View != null)
            {
                spectrumManager.View.TryToSelectOneGraph();
            }
        }

        /// <summary>
        /// Designer-built layout. The view is grouped by one column, inspectraModuleCol, through
        /// GroupCount 1 and its first sort entry. The number, name and value columns sit in
        /// gridBand1, and alert and alarm in gridBand2. Value, alert and alarm display string
        /// fields but sort and group by the fields set in FieldNameSortGroup. User grouping,
        /// filtering and column moving are turned off.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpectrumCombinationTableControl));
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridView();
            this.combinationNumberCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.combinationNameCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.valueCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.alarmCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.alertCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.inspectraModuleCol = new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemTextEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemTextEdit3 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.gridBand1 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
            this.gridBand2 = new DevExpress.XtraGrid.Views.BandedGrid.GridBand();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControl1
            // 
            resources.ApplyResources(this.gridControl1, "gridControl1");
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1,
            this.repositoryItemTextEdit2,
            this.repositoryItemTextEdit3,
            this.repositoryItemCheckEdit1});
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.Appearance.Row.Options.UseTextOptions = true;
            this.gridView1.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridView1.Bands.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.GridBand[] {
            this.gridBand1,
            this.gridBand2});
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn[] {
            this.inspectraModuleCol,
            this.combinationNameCol,
            this.valueCol,
            this.alertCol,
            this.alarmCol,
            this.combinationNumberCol});
            this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.GroupCount = 1;
            this.gridView1.IndicatorWidth = 24;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.AutoSelectAllInEditor = false;
            this.gridView1.OptionsBehavior.AutoUpdateTotalSummary = false;
            this.gridView1.OptionsBehavior.KeepGroupExpandedOnSorting = false;
            this.gridView1.OptionsCustomization.AllowColumnMoving = false;
            this.gridView1.OptionsCustomization.AllowFilter = false;
            this.gridView1.OptionsCustomization.AllowGroup = false;
            this.gridView1.OptionsCustomization.ShowBandsInCustomizationForm = false;
            this.gridView1.OptionsDetail.AllowZoomDetail = false;
            this.gridView1.OptionsDetail.EnableMasterViewMode = false;
            this.gridView1.OptionsFilter.AllowFilterEditor = false;
            this.gridView1.OptionsNavigation.AutoMoveRowFocus = false;
            this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView1.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.gridView1.OptionsSelection.EnableAppearanceHideSelection = false;
            this.gridView1.OptionsView.RowAutoHeight = true;
            this.gridView1.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.SortInfo.AddRange(new DevExpress.XtraGrid.Columns.GridColumnSortInfo[] {
            new DevExpress.XtraGrid.Columns.GridColumnSortInfo(this.inspectraModuleCol, DevExpress.Data.ColumnSortOrder.Ascending)});
            // 
            // combinationNumberCol
            // 
            resources.ApplyResources(this.combinationNumberCol, "combinationNumberCol");
            this.combinationNumberCol.FieldName = "CombinationNumber";
            this.combinationNumberCol.Name = "combinationNumberCol";
            // 
            // combinationNameCol
            // 
            resources.ApplyResources(this.combinationNameCol, "combinationNameCol");
            this.combinationNameCol.FieldName = "CombinationName";
            this.combinationNameCol.Name = "combinationNameCol";
            // 
            // valueCol
            // 
            resources.ApplyResources(this.valueCol, "valueCol");
            this.valueCol.FieldName = "ValueString";
            this.valueCol.FieldNameSortGroup = "Value";
            this.valueCol.Name = "valueCol";
            // 
            // alarmCol
            // 
            resources.ApplyResources(this.alarmCol, "alarmCol");
            this.alarmCol.FieldName = "AlarmEventString";
            this.alarmCol.FieldNameSortGroup = "AlarmStatus";
            this.alarmCol.Name = "alarmCol";
            // 
            // alertCol
            // 
            resources.ApplyResources(this.alertCol, "alertCol");
            this.alertCol.FieldName = "AlertEventString";
            this.alertCol.FieldNameSortGroup = "AlertStatus";
            this.alertCol.Name = "alertCol";
            // 
            // inspectraModuleCol
            // 
            resources.ApplyResources(this.inspectraModuleCol, "inspectraModuleCol");
            this.inspectraModuleCol.FieldName = "Description";
            this.inspectraModuleCol.Name = "inspectraModuleCol";
            this.inspectraModuleCol.OptionsColumn.AllowSort = DevExpress.Utils.DefaultBoolean.False;
            // 
            // repositoryItemTextEdit1
            // 
            resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // repositoryItemTextEdit2
            // 
            this.repositoryItemTextEdit2.Appearance.Options.UseTextOptions = true;
            this.repositoryItemTextEdit2.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.repositoryItemTextEdit2, "repositoryItemTextEdit2");
            this.repositoryItemTextEdit2.Name = "repositoryItemTextEdit2";
            // 
            // repositoryItemTextEdit3
            // 
            resources.ApplyResources(this.repositoryItemTextEdit3, "repositoryItemTextEdit3");
            this.repositoryItemTextEdit3.Name = "repositoryItemTextEdit3";
            // 
            // repositoryItemCheckEdit1
            // 
            resources.ApplyResources(this.repositoryItemCheckEdit1, "repositoryItemCheckEdit1");
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // gridBand1
            // 
            this.gridBand1.Columns.Add(this.combinationNumberCol);
            this.gridBand1.Columns.Add(this.combinationNameCol);
            this.gridBand1.Columns.Add(this.valueCol);
            resources.ApplyResources(this.gridBand1, "gridBand1");
            this.gridBand1.VisibleIndex = 0;
            // 
            // gridBand2
            // 
            resources.ApplyResources(this.gridBand2, "gridBand2");
            this.gridBand2.Columns.Add(this.alertCol);
            this.gridBand2.Columns.Add(this.alarmCol);
            this.gridBand2.VisibleIndex = 1;
            // 
            // SpectrumCombinationTableControl
            // 
            this.Controls.Add(this.gridControl1);
            this.Name = "SpectrumCombinationTableControl";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit2;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit3;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        /// <summary>
        /// Grouping column bound to Description. Its sort entry is set only through code, because
        /// user sorting on it is turned off.
        /// </summary>
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn inspectraModuleCol;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn combinationNameCol;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn valueCol;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn alertCol;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn alarmCol;
        protected DevExpress.XtraGrid.Views.BandedGrid.BandedGridView gridView1;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn combinationNumberCol;
        private DevExpress.XtraGrid.Views.BandedGrid.GridBand gridBand1;
        private DevExpress.XtraGrid.Views.BandedGrid.GridBand gridBand2;
    }
}
