using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using qualelia;
using cytaRio.Shared.Inspectra;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace cytaRio.QuadaRo.Controls.Grid
{
    /// <summary>
    /// Static helper for copying and pasting grid rows as tab-separated text. Paste state lives in
    /// static fields, so only one paste can run at a time across all grids.
    /// </summary>
    public static class GridCopyPasteHelper
    {
        #region Copy/paste helper methods

        /// <summary>
        /// Handle copy function for a grid.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="bOnlySelected"></param>
        /// <param name="filterColumns"></param>
        public static void Copy(DevExpress.XtraGrid.Views.Grid.GridView view, bool bOnlySelected,
            Action<List<GridColumn>> filterColumns = null, CustomColumnValueCopyHandler customValueHandler = null)
        {
            if (view == null)
                return;

            // Commit any open editor first, or the value being typed would be missing from the
            // copied text.
            view.CloseEditor();

            // The index runs up to Columns.Count because GetVisibleColumn returns null past the
            // last visible index, which the null check below drops.
            var cols = new List<GridColumn>();
            // first get all visible columns
            for (int i = 0; i < view.Columns.Count; i++)
            {	// view.Columns also contains the hidden columns
                // view.VisibleColumns only contains the visible columns
                var column = view.GetVisibleColumn(i);
                if (column != null)
                    cols.Add(column);
            }

            // then apply the filter function
            filterColumns?.Invoke(cols);

            // finally complete the copying
            var sb = new StringBuilder();
            for (int row = 0; row < view.DataRowCount; row++)
            {
                // The new-item row holds no data and would add an empty line.
                if (view.IsNewItemRow(row))
                    continue;

                if (bOnlySelected && !view.IsRowSelected(row))
                    continue;

                for (int i = 0; i < cols.Count; i++)
                {
                    object value = view.GetRowCellValue(row, cols[i]);
                    // A handler that returns true writes the cell itself, including its own tab
                    // separator. When it returns false the default appends the value with a tab
                    // before every column but the first.
                    bool isHandled = customValueHandler?.Invoke(sb, cols[i], row) ?? false;
                    if (!isHandled)
                    {
                        string s = value?.ToString() ?? "";
                        if (i != 0)
                            sb.Append("\t" + s);
                        else
                            sb.Append(s);
                    }
                }

                // Every row ends with CRLF, including the last, so the text always ends in a line
                // break. Paste stops at the first empty line, so that trailing break does no harm
                // there.
                sb.Append("\r\n");
            }

            try
            {
                string data = sb.ToString();
                var dataObject = new System.Windows.Forms.DataObject();
                dataObject.SetText(data);
                // The grid name is stored beside the text so GetCopySource can tell which grid the
                // content came from.
                dataObject.SetData(CopySourceDataFormat, view.Name);
                System.Windows.Forms.Clipboard.SetDataObject(dataObject);
            }
            catch (Exception)
            {//swallow, clipboard error (win security setting scope)
            }
        }


        /// <summary>
        /// Private clipboard format name that holds the copying grid's name.
        /// </summary>
        private const string CopySourceDataFormat = "CopySource";

        /// <summary>
        /// Get the source of the copied content.
        /// </summary>
        /// <returns>The source grid</returns>
        public static string GetCopySource()
        {
            try
            {
                var data = System.Windows.Forms.Clipboard.GetDataObject();
                if (data != null)
                {
                    // Convert.ToString turns a missing entry into an empty string, so a caller
                    // always gets a string back.
                    return Convert.ToString(data.GetData(CopySourceDataFormat));
                }
            }
            catch (Exception)
            {//swallow, clipboard error (win security setting scope)
            }
            return string.Empty;
        }

        //delegate to filter columns also in paste operation
        //similar to copy function the paste function enumerates all visible columns
        //if one wants to exclude certain columns this function is called after the enumeration
        //to restrict the paste behaviour to certain columns

        /// <summary>
        /// Handle paste function for a grid.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="filterColumns"></param>
        /// <param name="isNewRowAllowed"></param>
        public static void Paste(DevExpress.XtraGrid.Views.Grid.GridView view,
            Action<List<GridColumn>> filterColumns = null, Func<bool> isNewRowAllowed = null,
            CustomColumnValuePasteHandler customValueHandler = null)
        {
            if (view == null)
                return;//pasting not possible, no grid

            if (!System.Windows.Forms.Clipboard.ContainsText())
                return;//pasting not possible, clipboard doesn't contain text

            string strRawData = System.Windows.Forms.Clipboard.GetText();   //Unicode
            var reader = new System.IO.StringReader(strRawData);

            // With no focused row, pasting starts at the first row. An empty grid is left
            // unchanged.
            if (view.FocusedRowHandle == GridControl.InvalidRowHandle)
            {	// only select first row if there is at least one
                if (view.DataRowCount == 0)
                    return; //there is nothing to fill

                view.FocusedRowHandle = 0;
            }
            else if (view.IsGroupRow(view.FocusedRowHandle))
            {	// in case we pasting stuff on a group row we use the first child row
                // A group row holds no cells, so the paste begins at its first child.
                view.FocusedRowHandle = view.GetChildRowHandle(view.FocusedRowHandle, 0);
            }

            int rowHandle = view.FocusedRowHandle;

            //prepare columns
            PrepareColumns(strRawData, view, filterColumns, out int startIndex, out var columns);

            //no columns to paste to
            if (columns.Count == 0)
                return;

            // Hooked only for the length of this paste. Every return after this point has to
            // unhook it again, which the catch block below does.
            view.InvalidValueException += view_InvalidValueException;
            PasteAbort = false;
            bPasteFirstError = true;

            bool bNewRow = false;

            string line;
            // Reading stops at the first empty line, not only at the end of the text. Any rows
            // after a blank line are never pasted.
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
            {
                if (view.IsNewItemRow(rowHandle))
                {
                    // With no callback, new rows may always be added. The callback can only stop
                    // the paste at the new-item row.
                    if (isNewRowAllowed != null && !isNewRowAllowed())
                        break;

                    view.AddNewRow();
                    bNewRow = true;
                }

                var lineParts = line.Split(new char[] { '\t' });
                foreach (var col in columns)
                {
                    if (col.ReadOnly)
                        continue;//skip read-only columns

                    // Counts the filtered-out visible columns between the start column and this
                    // one. Each of them still has a slot in the source line. For example, with
                    // startIndex 0 and visible columns 0,1,2 where 1 is filtered out, column 2
                    // counts 1 and reads part 2-0-1 = 1.
                    int index = 0;
                    foreach (GridColumn colCheck in view.Columns)
                    {
                        if (colCheck.Visible && colCheck.VisibleIndex < col.VisibleIndex
                            && colCheck.VisibleIndex >= startIndex && !columns.Contains(colCheck))
                            index++;
                    }

                    int partIdx = col.VisibleIndex - startIndex - index;
                    // Columns the pasted line doesn't reach, and negative indices, are left
                    // unchanged.
                    if (partIdx >= lineParts.Length || partIdx < 0)
                        continue;

                    try
                    {
                        // Remembered so the InvalidValueException handler can name the failing
                        // cell in its message.
                        pasteRow = rowHandle;
                        pasteColumn = col;

                        if (customValueHandler == null || !customValueHandler(lineParts[partIdx], col, rowHandle))
                        {
                            var colType = pasteColumn.ColumnType;

                            if (colType.IsEnum)
                            {
                                var test = System.Enum.Parse(colType, lineParts[partIdx]);
                                view.SetRowCellValue(rowHandle, col, test);
                            }
                            else if (colType == typeof(bool) && (lineParts[partIdx] == "1" || lineParts[partIdx] == "0"))
                            {
                                // For bool columns only "1" and "0" are read here. Other text
                                // falls through to the plain string assignment at the end.
                                view.SetRowCellValue(rowHandle, col, lineParts[partIdx] == "1");
                            }
                            else if (colType == typeof(qualelia.SignalId))
                            {
                                var signalId = qualelia.SignalId.Parse(lineParts[partIdx], out bool bOk);
                                // Text that doesn't parse gives an unassigned signal instead of an
                                // error.
                                if (!bOk)
                                    signalId = SignalId.Unassigned;

                                view.SetRowCellValue(rowHandle, col, signalId);
                            }
                            else if (colType == typeof(StaticOrSignalValue))
                            {
                                // Only an existing value is changed: text that parses as a signal
                                // id makes it dynamic, otherwise the text sets a static value of
                                // the type it already has. A null cell is left untouched.
                                if (view.GetRowCellValue(rowHandle, col) is StaticOrSignalValue val)
                                {
                                    SignalId foundSignalId = SignalId.Parse(lineParts[partIdx], out bool bParsedOk);
                                    if (bParsedOk)
                                    {
                                        val.SetDynamic(foundSignalId);
                                        view.SetRowCellValue(rowHandle, col, val);
                                    }
                                    else if (val.StaticValue.ValueType == StaticValueType.Double)
                                    {
                                        if (double.TryParse(lineParts[partIdx], out double dbl))
                                        {
                                            val.SetStatic(new StaticValue(dbl));
                                        }
                                    }
                                    else if (val.StaticValue.ValueType == StaticValueType.Boolean)
                                    {
                                        val.SetStatic(new StaticValue(lineParts[partIdx] == "1"));
                                    }
                                    else
                                    {
                                        val.SetStatic(new StaticValue(lineParts[partIdx]));
                                    }

                                    // A clone is written back so the grid gets a new instance
                                    // rather than the one it already holds.
                                    view.SetRowCellValue(rowHandle, col, val.Clone());
                                }
                            }
                            else
                            {
                                view.SetRowCellValue(rowHandle, col, lineParts[partIdx]);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //swallow invalid fields/content
                        //we could show a messagebox but there could be many and thus
                        //it would stall the whole converions
                        //also we don't know if the end user calls it because it happens too often
                        //and he just don't want to be bothered by it
                        //so we save time by refusing to bother him.

                        //simply switch off the handler first because he is not using it.
                        view.InvalidValueException -= view_InvalidValueException;
                        // Any exception ends the whole paste at once, not just this cell. Later
                        // cells and rows stay unchanged.
                        return;
                    }

                    // PasteAbort is set by the error dialog when the user answers Yes.
                    if (PasteAbort)
                        break;
                }

                if (PasteAbort)
                    break;

                // On the last data row, paste goes on only when the new-item row sits at the
                // bottom. MoveNext then focuses that row, and the next line adds a new row.
                if (view.IsLastRow)
                {
                    if (view.OptionsView.NewItemRowPosition != DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom)
                        break;

                    view.MoveNext();
                }
                else if (!view.IsNewItemRow(rowHandle))
                {
                    // On the new-item row, the row just added already holds the focus, so the
                    // handle is not advanced.
                    view.FocusedRowHandle++;
                }

                rowHandle = view.FocusedRowHandle;
            }
            view.InvalidValueException -= view_InvalidValueException;

            pasteColumn = null;

            // Moving focus away and back commits the last added row.
            if (bNewRow)
            {	// fix last row issue when pasting many rows
                view.MovePrev();
                view.MoveNext();
            }
        }

        private static List<GridColumn> GetVisibleColumns(DevExpress.XtraGrid.Views.Grid.GridView view, Action<List<GridColumn>> filterColumns)
        {
            var cols = new List<GridColumn>();
            for (int i = 0; i < view.Columns.Count; i++)
            {
                var column = view.GetVisibleColumn(i);
                if (column != null)
                    cols.Add(column);
            }

            filterColumns?.Invoke(cols);
            return cols;
        }

        /// <summary>
        /// The paste starts at the focused column. It is shifted left when the first line has more
        /// parts than the columns left. For example, with 5 columns, focus on 3 and 4 parts, the
        /// start becomes 5-4 = 1. If there are more parts than columns, the result is clamped to 0.
        /// </summary>
        private static int GetStartIndex(string data, DevExpress.XtraGrid.Views.Grid.GridView view, List<GridColumn> columns)
        {
            int startIndex = 0;
            if (view.FocusedColumn != null)
                startIndex = view.FocusedColumn.VisibleIndex;

            // shift the start to the left when the pasted line doesn't fit into the remaining columns
            string firstLine = new System.IO.StringReader(data).ReadLine();
            if (!string.IsNullOrEmpty(firstLine))
            {
                int partCount = firstLine.Split(new char[] { '\t' }).Length;
                if (startIndex > 0 && columns.Count(c => c.VisibleIndex >= startIndex) < partCount)
                    startIndex = columns[Math.Max(columns.Count - partCount, 0)].VisibleIndex;
            }

            startIndex = Math.Max(startIndex, 0);
            return startIndex;
        }

        private static void PrepareColumns(string data, DevExpress.XtraGrid.Views.Grid.GridView view, Action<List<GridColumn>> filterColumns,
            out int startIndex, out List<GridColumn> columns)
        {
            startIndex = 0;
            columns = GetVisibleColumns(view, filterColumns);
            if (columns.Count == 0)
                return;

            startIndex = GetStartIndex(data, view, columns);
            // Keeps the filtered columns whose visible index is at or after the start.
            if (startIndex > 0)
            {
                int start = startIndex;
                columns = columns.Where(c => c.VisibleIndex >= start).ToList();
            }
        }


        /// <summary>
        /// Public, so callers can read it after Paste to see whether the user stopped the paste.
        /// Paste resets it to false each time it starts.
        /// </summary>
        public static bool PasteAbort
        {
            get; set;
        }

        static private bool bPasteFirstError;

        static private int pasteRow = 0;
        static private GridColumn pasteColumn = null;


        private static void view_InvalidValueException(object sender, DevExpress.XtraEditors.Controls.InvalidValueExceptionEventArgs e)
        {
            if (bPasteFirstError)
            {
                // Only the first invalid value in a paste shows a dialog. Later ones are ignored
                // without a message.
                bPasteFirstError = false;

                if (pasteColumn != null)
                {
                    // A negative handle means the new-item row, shown by its resource name instead
                    // of a number.
                    string row = (pasteRow < 0) ? Properties.Resources.NewRow : pasteRow.ToString();

                    PasteAbort = (MessageBox.Show(string.Format(Properties.Resources.SignalGridPasteError,
                        pasteColumn.Caption, row, e.Value != null ? e.Value.ToString() : "NULL", e.ErrorText)
                        .Replace("\\r\\n", "\r\n"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes);
                }
            }
            // Ignore mode keeps DevExpress from showing its own error message.
            e.ExceptionMode = DevExpress.XtraEditors.Controls.ExceptionMode.Ignore;	// suppress display of exception
        }

        /// <summary>
        /// Delegate to handle custom behavior for copy.
        /// </summary>
        /// <param name="sb">The clipboard string being constructed inside the Copy function</param>
        /// <param name="col">The currently processed column in the grid</param>
        /// <param name="rowHandle">The currently processed row handle in the grid </param>
        /// <returns>If this value is <c>true</c> the standard write operation will not be executed</returns>
        public delegate bool CustomColumnValueCopyHandler(StringBuilder sb, GridColumn col, int rowHandle);

        /// <summary>
        /// Delegate to handle custom behavior for paste.
        /// </summary>
        /// <param name="value">The cell value in the clipboard content</param>
        /// <param name="col">The column where to enter the value</param>
        /// <param name="rowHandle">The row handle of the cell</param>
        /// <returns>If this value is <c>true</c> the standard write operation in the Paste function will not be executed</returns>
        public delegate bool CustomColumnValuePasteHandler(string value, GridColumn col, int rowHandle);

        /// <summary>
        /// Time of the last Ctrl+V paste. GridView_ShownEditor uses it to tell when an editor
        /// opened because of that paste.
        /// </summary>
        private static DateTime lastPasteViaKeyboard;

        #region copy-paste for multiple grids in the same window

        private static readonly Dictionary<DevExpress.XtraGrid.Views.Grid.GridView, ICopyPasteHandler> registeredViews =
            new Dictionary<DevExpress.XtraGrid.Views.Grid.GridView, ICopyPasteHandler>();



        /// <summary>
        /// Registers the grid for copy paste. The passed copyPaste object offers methods with the exact same
        /// copy and paste logic as the respective EditValueChanged or CellValueChanged events. This way we
        /// don't need to handle the custom cases like INVALID_NUMBER or NotSet inside of the helper methods.
        /// </summary>
        /// <param name="gridView">The grid view.</param>
        /// <param name="copyPaste">The object with copy and paste methods.</param>
        public static void RegisterGridForCopyPaste(DevExpress.XtraGrid.Views.Grid.GridView gridView, ICopyPasteHandler copyPaste)
        {
            // Dictionary.Add throws if the view is already registered, so each view is registered
            // only once.
            registeredViews.Add(gridView, copyPaste);

            gridView.KeyDown += GridView_KeyDown;
            gridView.ShownEditor += GridView_ShownEditor;
        }

        /// <summary>
        /// Unregisters the grid from copy paste.
        /// </summary>
        /// <param name="gridView">The grid view.</param>
        public static void UnregisterGridForCopyPaste(DevExpress.XtraGrid.Views.Grid.GridView gridView)
        {
            registeredViews.Remove(gridView);

            gridView.KeyDown -= GridView_KeyDown;
            gridView.ShownEditor -= GridView_ShownEditor;
        }


        private static void GridView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (!(sender is DevExpress.XtraGrid.Views.Grid.GridView view))
                return;

            // Keys are handled only when the grid is not editing, sizing or dragging. Inside an
            // open editor, Ctrl+C and Ctrl+V are left to the editor.
            if (!view.IsDefaultState)
                return;

            if (!registeredViews.TryGetValue(view, out var copyPaste))
                return;

            // copy
            if (e.KeyData == (System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control))
            {//CTRL+C
                copyPaste.Copy();
                e.Handled = true;
                return;
            }

            // paste
            if (e.KeyData == (System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Control))
            {
                if (!view.OptionsBehavior.Editable)
                    return; // no paste in read-only mode

                // Pasting from the keyboard always starts at the first visible column.
                view.FocusedColumn = view.GetVisibleColumn(0); // or the grid will assume the current column as the base of paste.
                                                               // But the current column is usually useless and results in a grid. See GridCopyPasteHelperTest class.
                lastPasteViaKeyboard = DateTime.UtcNow;
                copyPaste.Paste();
                e.Handled = true;
                return;
            }
        }

        private static void GridView_ShownEditor(object sender, EventArgs e)
        {
            // An editor that opens within 0.5 seconds of Ctrl+V is taken to have opened because of
            // the paste.
            if ((DateTime.UtcNow - lastPasteViaKeyboard).TotalSeconds > 0.5)
                return; // not pasting via ctrl-v

            // annoying edit box appears on top of grid when pasting via keyboard, so cancel editing
            lastPasteViaKeyboard = new DateTime(0);

            if (sender is DevExpress.XtraGrid.Views.Grid.GridView view)
            {
                view.CancelUpdateCurrentRow();
                view.CloseEditor();
            }
        }
        #endregion copy-paste for multiple grids in the same window
        #endregion
    }
}
