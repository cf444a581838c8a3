/*
 * Shows one read-only grid row per curve with its description and min, max, average, crest and RMS
 * values, bound to a BindingList of TimeValuesForTable. UpdateDataSource merges incoming rows into
 * that list by CurveGuid: rows for curves no longer listed are removed, rows already present are
 * updated in place, and new curves are appended. The ClearTable overloads empty the list or drop
 * one curve's rows. While cells are drawn, RowCellStyle looks each row's curve up through the
 * TimeManager and colors its text from the shared color pool. Right-click menus, drag and drop,
 * printing and visibility changes are all handed on to the same TimeManager, and GetRequiredHeight
 * measures how tall the grid must be to show every row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Scrolling;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia.View.FFT.Properties;
using qualelia.View.Utility;
using System.ComponentModel;
using System.Reflection;

namespace qualelia.View.FFT.Tables
{
    ///<summary>
    /// Control that shows a table of calculated single values
    ///</summary>
    public partial class TimeTableControl : CustomPrintUserControlChild
    {
        ///<summary>Normal Constructor</summary>
        public TimeTableControl()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

        }

        ///<summary>Constructor</summary>
        public TimeTableControl(TimeManager timeManager, TimeTableControlWrapper wrapper)
            :base(wrapper)
        {
            // The manager is stored before InitializeComponent, and the handlers attached below
            // read it; the parameterless constructor leaves it null and attaches none of them.
            this.timeManager = timeManager;
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            //set these handlers programatically instead of designer
            // so they are grouped logically together

            gridControl1.BindingContextChanged += new EventHandler(gridControl1_BindingContextChanged);
            // A right-click on the grid opens the menu that gridview1_MouseUp builds.
            gridView1.MouseUp += new MouseEventHandler(gridview1_MouseUp);
            // Repeats the designer setting so the grid's own column menu never shows alongside the
            // custom one.
            gridView1.OptionsMenu.EnableColumnMenu = false; // disable column right click menu
            // RowCellStyle runs for each cell as it is drawn, which is where each row's text color
            // is chosen.
            gridView1.RowCellStyle += new RowCellStyleEventHandler(gridview1_RowCellStyle);
        }

        #region Properties

        /// <summary>
        /// Supplies the curve lookup, the color pool, the menu actions, the drag and drop handlers
        /// and printing help.
        /// </summary>
        private readonly TimeManager timeManager;
        /// <summary>
        /// Created on the first right-click and then reused, with its items rebuilt every time it
        /// opens.
        /// </summary>
        ContextMenuStrip menu;

        private void gridControl1_BindingContextChanged(object sender, EventArgs e)
        {

        }

        ///<summary>Background color of the table area</summary>
        public System.Drawing.Color BackGroundColor
        {
            // Write-only; Color.Empty is ignored, so the empty-area color stays as it was.
            set
            {
                if (value != Color.Empty)
                {
                    gridView1.Appearance.Empty.BackColor = value;
                }
            }
        }

        #endregion

        #region Gridview1

        // Colorize the Rows of the Table
        private void gridview1_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            // Until UpdateDataSource has bound a list there is nothing to style.
            if (gridView1.DataSource == null) { return; }
            // Get the row number of the cell being custom drawn.
            int rowHandle = e.RowHandle;

            BindingList<TimeValuesForTable> values = gridView1.DataSource as BindingList<TimeValuesForTable>;

            // Transform this row number to the index of the underlying dataset row,
            // by skipping top new row and grouping rows.
            int dataSourceIndex = gridView1.GetDataSourceRowIndex(rowHandle);
            // Handles that do not map to a list row return a negative index and keep the default
            // style.
            if (dataSourceIndex < 0 || dataSourceIndex >= values.Count)
                return;

            TimeValuesForTable val = values[dataSourceIndex];
            if (val == null)
                return;
            
            // A row whose curve the manager no longer knows keeps the default text color.
            SlaveCurve c = timeManager.AcManager.GetCurveWithId(val.CurveGuid);
            if (c != null)
            {
                int ColorIndex = c.ColorIndex;
                // The curve's ColorIndex picks the entry in the manager's color pool, so the row
                // text uses that curve's pool color.
                e.Appearance.ForeColor = timeManager.ResourceSettings.colorPool[ColorIndex];
            }
        }

        // Add custom menu to the Table
        protected void gridview1_MouseUp(object sender, MouseEventArgs e)
        {
            // if right mouse button, show context menu
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                if (menu == null)
                {
                    menu = new ContextMenuStrip();
                }
                // The menu is rebuilt on every right-click so the checked states match the
                // manager's current state.
                menu.Items.Clear();

                menu.Cursor = Cursors.Arrow;
                // item stays null unless the block below adds items, which is what the separator
                // check after it relies on.
                ToolStripMenuItem item = null;

                if (timeManager.HasTableManagers)
                {
                    // Checked while the graph is visible; clicking passes the toggle on to the
                    // chart.
                    item = new ToolStripMenuItem(Resources.VisualizeGraph, null, new EventHandler(VisualizeGraphClick));
                    item.Checked = timeManager.GraphVisible;
                    menu.Items.Add(item);

                    if (timeManager.GraphVisible)
                    {
                        // The table toggle is offered only while the graph is shown.
                        item = new ToolStripMenuItem(Resources.VisualizeTable, null, new EventHandler(VisualizeTableClick));
                        item.Checked = timeManager.TableVisible;
                        menu.Items.Add(item);
                    }

                    menu.Items.Add(new ToolStripSeparator());

                    // The manager appends its own property items to the same strip.
                    timeManager.AddOnShowPropertiesFromTableToContextMenu(menu, Guid.Empty);
                }
                // The separator is added only when the graph and table items above were added,
                // keeping it apart from the layout items below.
                if (item != null)
                    menu.Items.Add(new ToolStripSeparator());
                item = new ToolStripMenuItem(Resources.FixedSlaveHeight, null, new EventHandler(timeManager.FixedSlaveHeightClick));
                // Checked when ForcedHeight is positive; zero or less shows the item unchecked.
                item.Checked = timeManager.ForcedHeight > 0;
                menu.Items.Add(item);

                item = new ToolStripMenuItem(Resources.SpaceSlavesEqually, null, new EventHandler(timeManager.SpaceSlavesEquallyClick));
                menu.Items.Add(item);

                menu.Show(PointToScreen(e.Location));
            }
        }

        // Set Graph Visible on clicking menu item
        private void VisualizeTableClick(object sender, EventArgs e)
        {
            // Passes the click on to the chart without the original sender or event arguments.
            timeManager.Chart.VisualizeTableClick(null, null);
        }

        private void VisualizeGraphClick(object sender, EventArgs e)
        {
            timeManager.Chart.VisualizeGraphClick(null, null);
        }

        #endregion

        #region add/clear data

        ///<summary>Adds pda values to the table</summary>
        public void UpdateDataSource(List<TimeValuesForTable> inspectraTimeValues, List<Guid> curveIds)
        {
            // The first call creates and binds an empty BindingList, and later calls reuse it, so
            // existing row objects survive updates.
            BindingList<TimeValuesForTable> values = gridControl1.DataSource as BindingList<TimeValuesForTable>;
            if (values == null)
            {
                BindingList<TimeValuesForTable> empty = new BindingList<TimeValuesForTable>();
                gridControl1.DataSource = empty;
                values = gridControl1.DataSource as BindingList<TimeValuesForTable>;
            }

            // remove values
            for (int i = values.Count - 1; i >= 0; i--)
            {
                // The loop runs backward so a removal cannot shift rows that are still to be
                // visited. For example, curveIds {A, B} with rows for A and C leaves only A.
                TimeValuesForTable value = values[i];
                if (!curveIds.Contains(value.CurveGuid))
                {
                    values.Remove(value);
                }
            }

            // update exist values or add a new one
            for (int i = 0; i < inspectraTimeValues.Count; i++)
            {
                bool exist = false;
                // Rows are matched by CurveGuid in a linear scan, so the cost grows with rows
                // times inputs. A match is overwritten in place through Copy, and only the first
                // match is updated.
                TimeValuesForTable val = inspectraTimeValues[i];
                foreach (TimeValuesForTable value in values)
                {
                    if (value.CurveGuid.Equals(val.CurveGuid))
                    {
                        Copy(val, value);
                        exist = true;
                        break;
                    }
                }
                if (!exist)
                {
                    // The list keeps the caller's own instance. Additions are not checked against
                    // curveIds.
                    values.Add(val);
                }
            }

            // RefreshData reloads the rows from the list, Invalidate repaints them, and
            // PerformLayout makes the grid control lay itself out again.
            gridView1.RefreshData();
            gridView1.Invalidate();
            gridControl1.PerformLayout();
        }

        ///<summary>Clear the table</summary>
        public void ClearTable()
        {
            BindingList<TimeValuesForTable> values = gridControl1.DataSource as BindingList<TimeValuesForTable>;
            // With no bound list or an empty one nothing changes, and no refresh is done.
            if (values != null && values.Count > 0)
            {
                values.Clear();
                gridView1.RefreshData();
                gridView1.Invalidate();
            }
        }

        ///<summary>Clear the table</summary>
        public void ClearTable(Guid curveId)
        {
            // Records whether any row matched, so the grid is refreshed only after a change.
            bool removed = false;
            if (gridControl1.DataSource != null)
            {
                BindingList<TimeValuesForTable> values = gridControl1.DataSource as BindingList<TimeValuesForTable>;
                // The backward loop removes every row with the given id, not only the first.
                for (int i = values.Count - 1; i >= 0; i--)
                {
                    if (values[i].CurveGuid == curveId)
                    {
                        values.RemoveAt(i);
                        removed = true;
                    }
                }
            }

            if (removed)
            {
                gridView1.RefreshData();
                gridView1.Invalidate();
            }
        }

        // Copy inspectra values
        private static void Copy(TimeValuesForTable from, TimeValuesForTable to)
        {
            // Every field is copied, each value together with its Active flag, since the flag
            // decides whether the value shows.
            to.Average = from.Average;
            to.AverageActive = from.AverageActive;

            to.Crest = from.Crest;
            to.CrestActive = from.CrestActive;

            // At its only call site the ids already match, so this assignment leaves the id
            // unchanged there.
            to.CurveGuid = from.CurveGuid;

            to.Description = from.Description;

            to.Max = from.Max;
            to.MaxActive = from.MaxActive;

            to.Min = from.Min;
            to.MinActive = from.MinActive;

            to.RMS = from.RMS;
            to.RMSActive = from.RMSActive;
        }

        #endregion

        // Get the neccessary height a table has to have
        public int GetRequiredHeight()
        {

            //create viewinfo object that is identical to the one used by the
            //gridview during actual painting:

            GridViewInfo viewinfo = (GridViewInfo)this.gridView1.GetViewInfo();
            
            //clean viewinfo
            viewinfo.Clear();

            //we don't want any scrollbars
            ScrollInfo info = typeof(GridView)
                .GetField("scrollInfo", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(this.gridView1) as ScrollInfo;

            // With an unbounded rectangle CalcRealViewHeight measures the height needed to show
            // all rows; with no data source a minimum of 10 pixels is used.
            int result = gridControl1.DataSource != null ? viewinfo.CalcRealViewHeight(new Rectangle(0, 0, int.MaxValue, int.MaxValue), true) : 10; // min size
            // The non-public scrollInfo field, read by reflection above, tells whether a
            // horizontal scrollbar is shown; if so, its height is added so the last row is not
            // covered.
            if (info.HScrollVisible)
            {
                result += info.HScrollRect.Height;
            }
            
            //clear after getting DefaultViewHeight
			//must be called to prevent leakage of ColumnViewInfo to GC root
            viewinfo.Clear();

            return result;
        }

        #region DragDrop

        /// <summary>
        /// Each drag override calls the base first and then hands the event to the manager's
        /// FromLegend handler, so drops on the table go through the same manager methods.
        /// </summary>
        protected override void OnDragDrop(System.Windows.Forms.DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            timeManager.OnDragDropFromLegend(drgevent, null);
        }

        protected override void OnDragEnter(System.Windows.Forms.DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            timeManager.OnDragEnterFromLegend(drgevent);
        }

        protected override void OnDragLeave(EventArgs e)
        {
            base.OnDragLeave(e);
            timeManager.OnDragLeaveFromLegend();
        }

        protected override void OnDragOver(System.Windows.Forms.DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            timeManager.OnDragOverFromLegend(drgevent);
        }

        #endregion

        /// <summary>
        /// The current client size in pixels.
        /// </summary>
        public Size PixelSize
        {
            get { return this.ClientSize; }
        }

        #region Printing
        /// <summary>print this table</summary>
        /// <param name="printGfx">graphics</param>
        /// <param name="printRect">area where to print</param>
        protected override void PrintTo(Graphics printGfx, Rectangle printRect)
        {

            // The base class prints first, then GridPrinter draws the grid rows into printRect
            // with help from the manager.
            base.PrintTo(printGfx, printRect);

            GridPrinter printer = new GridPrinter(gridView1, this);

            printer.PrintHelp(printGfx, printRect, timeManager);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // The checks let the designer constructor, where timeManager is null, run safely;
            // otherwise each visibility change asks the view to try to select a graph.
            if (timeManager != null && timeManager.View != null)
                timeManager.View.TryToSelectOneGraph();
        }

        #endregion
    }

    /// <summary>
    /// Represents one line in the table
    /// </summary>
    [System.Reflection.Obfuscation]
    public class TimeValuesForTable
    {
        /// <summary>
        /// Raw values; each Active flag decides whether the matching column shows its value or
        /// stays blank.
        /// </summary>
        public Guid CurveGuid;
        public String Description;
        public Double Min;
        public bool MinActive;
        public Double Max;
        public bool MaxActive;
        public Double RMS;
        public bool RMSActive;
        public Double Crest;
        public bool CrestActive;
        public Double Average;
        public bool AverageActive;

        /// <summary>
        /// The grid columns bind to these read-only string properties through their FieldName, not
        /// to the raw fields.
        /// </summary>
        public string DescriptionProperty
        {
            get { return Description; }
        }

        public string MinProperty
        {
            // An inactive value shows as an empty string; for example, MinActive false shows ""
            // whatever Min holds.
            get { return MinActive ? FormatDouble(Min) : ""; }
        }

        public string MaxProperty
        {
            get { return MaxActive ? FormatDouble(Max) : ""; }
        }

        public string RMSProperty
        {
            get { return RMSActive ? FormatDouble(RMS) : ""; }
        }

        public string CrestProperty
        {
            get { return CrestActive ? FormatDouble(Crest) : ""; }
        }

        public string AverageProperty
        {
            get { return AverageActive ? FormatDouble(Average) : ""; }
        }

        /// <summary>
        /// Formats a double to a string
        /// </summary>
        /// <param name="d">the double</param>
        /// <returns>formatted string</returns>
        public string FormatDouble(Double d)
        {
            // Exact zero is handled first, so Math.Log10 below never sees zero.
            if(d == 0)
                return "0";

            // Magnitudes below 0.01 or from 1000 upward use scientific form with 5 passed on; for
            // example, 0.005 and 2500 both take this path.
            if (Math.Abs(d) < 0.01)
            {
                return ScaleDouble.FormatScientific(d, 5);
            }
            
            if (Math.Abs(d) >= 1000){
                return ScaleDouble.FormatScientific(d, 5);
            }

            // n is the number of digits before the decimal point, never below zero. For example,
            // 123.4 gives ceil(2.09) = 3, so 3 is passed on; 0.5 gives ceil(-0.30) = 0, so 6 is
            // passed on; 10 gives exactly 1, so 5 is passed on.
            int n = Math.Max(0, (int)Math.Ceiling(Math.Log10(Math.Abs(d))));
     
            return ScaleDouble.FormatStandard(d, 6 - n);
        }
    }

}
