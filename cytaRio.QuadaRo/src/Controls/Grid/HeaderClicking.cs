/*
 * Fills the cells below the focused row of a grid column when the user left-clicks that column's
 * header, or the header of a band holding a single column. Register hooks a HeaderClickHandler to
 * the view's MouseUp event. The handler finds the clicked column through GetSelectedColumn, checks
 * the behaviour's IsAutoFillAllowed predicate, and calls HandleNameHeaderClicking or
 * HandleStandardHeaderClicking according to Mode. Both fill routines walk the row handles after
 * the reference row inside BeginUpdate/EndUpdate and skip the new item row. They can stop at the
 * first non-empty cell or where the parent group changes.
 */
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.BandedGrid.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using System;
using System.Drawing;
using System.Numerics;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace cytaRio.QuadaRo.Controls.Grid
{
    /// <summary>
    /// Immutable settings read by the handler on every click. Mode picks the fill routine, and the
    /// two flags are passed on as bCheckEmptyCell and bStopOnGroupRow.
    /// </summary>
    public class HeaderClickingBehaviour
    {
        public HeaderClickingMode Mode { get; }
        public bool CheckEmptyCells { get; }
        public bool StopOnGroups { get; }

        /// <summary>
        /// A null predicate counts as allowed, because OnViewMouseUp rejects a column only when the
        /// predicate returns false.
        /// </summary>
        public Func<GridColumn, bool> IsAutoFillAllowed { get; }

        public HeaderClickingBehaviour(HeaderClickingMode mode, bool checkEmptyCells, bool stopOnGroups, Func<GridColumn, bool> isAutoFillAllowed)
        {
            Mode = mode;
            CheckEmptyCells = checkEmptyCells;
            StopOnGroups = stopOnGroups;
            IsAutoFillAllowed = isAutoFillAllowed;
        }
    }
    public static class HeaderClicking
    {
        public static void Register(GridView view)
        {
            Register(view, column => true);
        }

        public static void Register(GridView view, Func<GridColumn, bool> isAutoFillAllowed)
        {
            // Standard copy-down mode, with no empty-cell check and no stop at group boundaries.
            Register(view, new HeaderClickingBehaviour(HeaderClickingMode.Standard, false, false, isAutoFillAllowed));
        }

        public static void Register(GridView view, HeaderClickingBehaviour behaviour)
        {
            if (view == null)
                return;

            // Each call creates a new handler and adds a new MouseUp subscription, so registering
            // one view twice runs the fill twice per click.
            var handler = new HeaderClickHandler(behaviour);
            view.MouseUp += handler.OnViewMouseUp;
        }

        public static GridColumn GetSelectedColumn(GridView view, MouseEventArgs e, bool checkFocusedRow = true)
        {
            // A click counts only if the left button was released while the default cursor is
            // shown and the view is neither sizing nor dragging, so the release that ends a column
            // resize or drag does not start a fill.
            if (view == null 
                || e.Button != MouseButtons.Left 
                || Cursor.Current != Cursors.Default)
                return null;

            if (view.IsSizingState || view.IsDraggingState)
                return null;

            var hitInfo = view.CalcHitInfo(new Point(e.X, e.Y));
            GridColumn column = null;
            if (hitInfo.InColumn)
            {
                column = hitInfo.Column;
            }
            else if (hitInfo is BandedGridHitInfo bandedGridHitInfo
                && bandedGridHitInfo.InBandPanel
                && bandedGridHitInfo.Band != null
                && bandedGridHitInfo.Band.Columns.Count == 1)
            {
                // The band header is accepted only when the band has exactly one column, which
                // leaves a single target column.
                column = bandedGridHitInfo.Band.Columns[0];
            }

            // && binds tighter than ||, so this returns null when no column was hit, or when
            // checkFocusedRow is set and the focused row can't serve as the source.
            if (column == null
                || checkFocusedRow
                && !IsRowAllowedAsReferenceRow(view, view.FocusedRowHandle))
                return null;

            return column;
        }

        public static bool IsRowAllowedAsReferenceRow(GridView view, int rowHandle)
        {
            // The source row must be a real data row: not the invalid handle, the new item row or
            // a group row.
            if (rowHandle == ColumnView.InvalidRowHandle
                || view.IsNewItemRow(rowHandle)
                || view.IsGroupRow(rowHandle))
                return false;

            return true;
        }

        public static void HandleNameHeaderClicking(GridView view, int refRow, GridColumn column, bool bCheckEmptyCell, bool bStopOnGroupRow = false)
        {
            int groupHandle = int.MinValue;
            if (bStopOnGroupRow)
            {
                groupHandle = view.GetParentRowHandle(refRow);
                // int.MinValue is taken to mean the row has no parent group, so the stop-on-group
                // option is dropped.
                if (groupHandle == int.MinValue)
                    bStopOnGroupRow = false;
            }

            var cell = view.GetRowCellDisplayText(refRow, column);
            //regex pattern: optional text ending with a non-digit, then numbers at the end
            string pattern = @"(.*[^0-9])?([0-9]+)$";
            // Examples: "Ch12" gives prefix "Ch" and number "12"; "42" gives an empty prefix and
            // "42"; "A1B" has no trailing digits and does not match.
            Match match = Regex.Match(cell, pattern, RegexOptions.IgnoreCase);

            if (match == Match.Empty)
            {//no number found

                //if: invalid data -> no filling
                if (bCheckEmptyCell)
                    return;

                //duplicate ref cell to all cells
                view.BeginUpdate();

                // Without a trailing number, the source row's display text is written as a string
                // into every following row of the group, overwriting existing values.
                for (int nextRow = refRow + 1; nextRow < view.DataRowCount; ++nextRow)
                {
                    if (view.IsNewItemRow(nextRow))
                        continue;

                    if (bStopOnGroupRow && view.GetParentRowHandle(nextRow) != groupHandle)
                        break;

                    view.SetRowCellValue(nextRow, column, cell);
                }
                view.EndUpdate();
                return;
            }

            // The optional prefix group is empty when the text is all digits, so only the number
            // is written.
            cell = match.Groups[1].Value;
            // BigInteger takes a digit run of any length, such as a long serial number.
            BigInteger number = BigInteger.Parse(match.Groups[2].Value) + 1;
            // Trace: "Ch09" gives prefix "Ch" and a counter starting at 10, so later rows get
            // "Ch10", "Ch11" and so on, and the leading zero is lost.
            view.BeginUpdate();
            for (int nextRow = refRow + 1; nextRow < view.DataRowCount; ++nextRow, ++number)
            {
                if (view.IsNewItemRow(nextRow))
                    continue;

                if (bStopOnGroupRow && view.GetParentRowHandle(nextRow) != groupHandle)
                    break;

                // A cell whose value is not a string counts as empty here, so the fill only stops
                // at a non-empty string value.
                if (bCheckEmptyCell && !string.IsNullOrEmpty(view.GetRowCellValue(nextRow, column) as string))
                    break;

                // The result is always written as a string, whatever the column type.
                view.SetRowCellValue(nextRow, column, (cell + number.ToString()));
            }
            view.EndUpdate();
        }


        public static void HandleStandardHeaderClicking(GridView view, int refRow, GridColumn column, bool bCheckEmptyCell, bool bStopOnGroupRow = false)
        {
            //read base value
            object val = view.GetRowCellValue(refRow, column);

            int groupHandle = int.MinValue;
            if (bStopOnGroupRow)
            {
                groupHandle = view.GetParentRowHandle(refRow);
                if (groupHandle == int.MinValue)
                    bStopOnGroupRow = false;
            }

            view.BeginUpdate();
            // The raw value object is copied, so the column keeps its own type, unlike in the name
            // mode.
            for (int nextRow = refRow + 1; nextRow < view.DataRowCount; ++nextRow)
            {
                if (view.IsNewItemRow(nextRow))
                    continue;

                if (bStopOnGroupRow && view.GetParentRowHandle(nextRow) != groupHandle)
                    break;

                // The emptiness test uses the display text, so any formatted value, including a
                // non-string one, stops the fill.
                if (bCheckEmptyCell && !string.IsNullOrEmpty(view.GetRowCellDisplayText(nextRow, column)))
                    break;

                view.SetRowCellValue(nextRow, column, val);
            }
            view.EndUpdate();
        }

        internal class HeaderClickHandler
        {
            readonly HeaderClickingBehaviour behaviour;

            public HeaderClickHandler(HeaderClickingBehaviour behaviour)
            {
                this.behaviour = behaviour;
            }

            internal void OnViewMouseUp(object sender, MouseEventArgs e)
            {
                if (!(sender is GridView view))
                    return;

                var column = HeaderClicking.GetSelectedColumn(view, e);
                if (column == null)
                    return;

                if (behaviour.IsAutoFillAllowed?.Invoke(column) == false)
                    return;

                // Any mode other than Name falls back to copying the value down unchanged.
                if (behaviour.Mode == HeaderClickingMode.Name)
                {
                    HeaderClicking.HandleNameHeaderClicking(
                        view,
                        view.FocusedRowHandle,
                        column,
                        behaviour.CheckEmptyCells,
                        behaviour.StopOnGroups);
                }
                else
                {
                    HeaderClicking.HandleStandardHeaderClicking(
                        view,
                        view.FocusedRowHandle,
                        column,
                        behaviour.CheckEmptyCells,
                        behaviour.StopOnGroups);
                }
            }
        }
    }
}
