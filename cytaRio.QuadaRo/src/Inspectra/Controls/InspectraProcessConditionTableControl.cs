/*
 * Shows the parameters of one process-condition profile as rows of a DevExpress grid, capped at
 * four, and lets the user edit, fill down, copy, paste, reorder and delete them. LoadInputs binds
 * the grid to the profile's own parameter list, so grid edits, pastes, swaps and removals change
 * the profile itself. Most finished changes end in FireChanged, which refreshes the profile's
 * placeholders and raises Changed. The pastingOrDeleting flag, shared by paste and delete, mutes
 * the per-cell, focus and selection handlers while they run, so the change is reported once at the
 * end. Clipboard text is tab-separated with one line per parameter and the zones cell packed as a
 * flag followed by semicolon-separated borders, and Paste reads the same layout back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Text;
using System.Globalization;

using DevExpress.XtraEditors;
using QUALELIA.FORMS;

using qualelia.Icons.Gui.Standard;
using cytaRio.QuadaRo.Inspectra.Controls.Forms;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using cytaRio.QuadaRo.Properties;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils;
using cytaRio.QuadaRo.Common.Controls.Grid;
using cytaRio.Shared.Inspectra;
using qualeliaExpressions;
using cytaRio.AnalogInput;

namespace cytaRio.QuadaRo.Inspectra.Controls
{
    /// <summary>
    /// The public CanCopy, Copy, CanPaste and Paste members and the Changed event let a host drive
    /// the clipboard and listen for edits.
    /// </summary>
    public class InspectraProcessConditionTableControl : UserControl, ICopyPasteHandler, IChanged
    {
        /// <summary>
        /// Owner whose move and delete buttons mirror this grid's state. It may be null, in which
        /// case UpdateExternalButtons does nothing.
        /// </summary>
        private readonly InspectraEditableProcessConditionTableControl editableTableControl;

        /// <summary>
        /// InitializeComponent must run first because AdditionalInitialize configures the grid,
        /// view and editors it creates.
        /// </summary>
        public InspectraProcessConditionTableControl(InspectraEditableProcessConditionTableControl editableTableControl)
        {
            this.editableTableControl = editableTableControl;

            InitializeComponent();
            AdditionalInitialize();
        }

        /// <summary>
        /// Null until LoadInputs or LoadNoInputs assigns a data source of this type. Many members
        /// read Parameters.Count and rely on a source being loaded.
        /// </summary>
        public BindingList<ConditionParameter> Parameters => gridInputs.DataSource as BindingList<ConditionParameter>;

        /// <summary>
        /// Null when no profile is loaded. CellValueChanged and Paste then do nothing, and
        /// FireChanged must not be reached.
        /// </summary>
        public InspectraProcessConditionProfile Profile { get; set; }

        public event EventHandler Changed;

        /// <summary>
        /// Runs after InitializeComponent, so settings made here, such as AutoSelectAllInEditor,
        /// override the designer's values.
        /// </summary>
        private void AdditionalInitialize()
        {
            viewInputs.CustomDrawRowIndicator += viewInputs_CustomDrawRowIndicator;

            viewInputs.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
            viewInputs.OptionsBehavior.AutoSelectAllInEditor = true;
            // An editor opens on the mouse press itself, but ShowingEditor can still veto cells
            // that EditingForbidden rejects.
            viewInputs.OptionsBehavior.EditorShowMode = EditorShowMode.MouseDown;

            viewInputs.MouseDown += viewInputs_MouseDown;
            viewInputs.MouseUp += ViewInputs_MouseUp;
            viewInputs.HiddenEditor += viewInputs_HiddenEditor;
            viewInputs.SelectionChanged += viewInputs_SelectionChanged;
            viewInputs.FocusedRowChanged += viewInputs_FocusedRowChanged;
            viewInputs.CellValueChanged += viewInputs_CellValueChanged;
            viewInputs.PopupMenuShowing += viewInputs_PopupMenuShowing;
            viewInputs.InitNewRow += viewInputs_InitNewRow;
            viewInputs.LostFocus += viewInputs_LostFocus;
            viewInputs.KeyDown += viewInputs_KeyDown;
            viewInputs.ShownEditor += viewInputs_ShownEditor;
            viewInputs.ShowingEditor += ViewInputs_ShowingEditor;

            // The NrZones editor accepts 2 to 99. The Tolerance editor, repositoryItemSpinEdit2,
            // accepts 0 to 99.
            repositoryItemSpinEdit1.MinValue = 2;
            repositoryItemSpinEdit1.MaxValue = 99;
            repositoryItemSpinEdit2.MinValue = 0;
            repositoryItemSpinEdit2.MaxValue = 99;

            // With no profile loaded yet, the new-item row is shown at the bottom.
            UpdateRowVisibility();
        }

        /// <summary>
        /// Fill-down on left-button release over a value column. The focused row's value in the
        /// clicked column is written into the focused row and every row below it. Example: with
        /// four rows, row 1 focused and Tolerance 5 in row 1, clicking Tolerance sets rows 1, 2 and
        /// 3 to 5 and leaves row 0 as it was. Rows where EditingForbidden is true keep their value.
        /// </summary>
        private void ViewInputs_MouseUp(object sender, MouseEventArgs e)
        {
            Point pt = PointToClient(Cursor.Position);

            var hi = viewInputs.CalcHitInfo(pt);
            int row = viewInputs.FocusedRowHandle;
            // Nothing happens for a release with no focused data row, on the new-item row, with a
            // non-default cursor, or with any button other than the left one.
            if (viewInputs == null || row < 0 || viewInputs.IsNewItemRow(row) || Cursor.Current != Cursors.Default ||
                e.Button != MouseButtons.Left) return;

            var param = viewInputs.GetRow(row) as ConditionParameter;

            if (hi.InColumn)
            {
                if (hi.Column == colNrZones ||
                    hi.Column == colMin ||
                    hi.Column == colMax ||
                    hi.Column == colTolerance ||
                    hi.Column == colUpperZone ||
                    hi.Column == colLowerZone)
                {
                    while (param != null)
                    {
                        // The value is read from the focused row on every pass, so the source
                        // stays fixed while row advances.
                        object value = viewInputs.GetFocusedRowCellValue(hi.Column);

                        if (!EditingForbidden(row, hi.Column))
                            viewInputs.SetRowCellValue(row, hi.Column, value);

                        // Once row passes the last data row, GetRow returns no ConditionParameter
                        // and the loop ends.
                        row++;

                        param = viewInputs.GetRow(row) as ConditionParameter;
                    }
                }
            }
        }

        /// <summary>
        /// Binds a fresh empty list, so Parameters is non-null but empty, and clears Profile. The
        /// grid stays enabled unless the caller locks it, as LoadInputs(null) does.
        /// </summary>
        public void LoadNoInputs()
        {
            gridInputs.DataSource = new BindingList<ConditionParameter>();
            Profile = null;
            gridInputs.RefreshDataSource();

            UpdateRowVisibility();
            UpdateExternalButtons();
        }

        /// <summary>
        /// The grid is bound to profile.Parameters itself, so edits made in the grid land directly
        /// in the profile's list.
        /// </summary>
        public void LoadInputs(InspectraProcessConditionProfile profile)
        {
            Profile = profile;

            if (profile != null)
            {
                gridInputs.DataSource = profile.Parameters;
                gridInputs.RefreshDataSource();

                SetLocked(false);
                UpdateRowVisibility();
                UpdateExternalButtons();
            }
            else
            {
                LoadNoInputs();
                // A null profile leaves an empty, disabled grid.
                SetLocked(true);
            }
        }

        /// <summary>
        /// Locking disables the whole grid control, so it takes no mouse or keyboard input.
        /// </summary>
        public void SetLocked(bool locked)
        {
            if (locked)
            {
                gridInputs.Enabled = false;
            }
            else
            {
                gridInputs.Enabled = true;
            }
        }

        /// <summary>
        /// Set while Paste or DeleteCurrentInputs run, so the focus, selection and cell-value
        /// handlers skip their work. Both clear it when done, including on their exception or
        /// early-exit paths.
        /// </summary>
        bool pastingOrDeleting;

        void viewInputs_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if (!pastingOrDeleting)
            {
                // Queued with BeginInvoke, so the button state is computed after the current
                // focus-change event has returned.
                BeginInvoke(new InvokeDelegate(UpdateExternalButtons));
            }
        }

        void viewInputs_LostFocus(object sender, EventArgs e)
        {

            // When clicking on a readonly cell and then on another control outside of the grid together with LostFocus
            // of the grid => cell is still active, editing still in progress. Handle issue for cell name through hack here, because
            // it was too lengthy only to handle this case

            if (viewInputs.FocusedColumn == colName)
            {
                // Closing the editor commits the name typed so far.
                viewInputs.CloseEditor();
            }
        }

        void viewInputs_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            if (!pastingOrDeleting)
            {
                UpdateExternalButtons();
            }
        }

        private void viewInputs_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Paste and delete raise one FireChanged at the end instead of one per cell.
            if (pastingOrDeleting) return;

            if (Profile == null)
            {
                return;
            }

            // Repaints the whole row, not just the edited cell.
            viewInputs.RefreshRow(e.RowHandle);

            FireChanged();
        }

        /// <summary>
        /// Precondition: Profile is not null, since it is dereferenced before the event is raised.
        /// Placeholders are updated first, so handlers of Changed see the refreshed profile.
        /// </summary>
        internal void FireChanged()
        {
            Profile.ForceUpdatePlaceholders();

            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Replaces the indicator's default text and image with the parameter's one-based
        /// InputIndex, drawn right-aligned. InputIndex 0 is shown as 1 and InputIndex 3 as 4.
        /// </summary>
        protected void viewInputs_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            // Skips indicators that lie outside the area being repainted.
            if (!e.Graphics.ClipBounds.IntersectsWith(e.Bounds))
                return;

            GridView view = sender as GridView;

            if (view == null)
            {
                return;
            }

            // Clearing text and image first makes DrawObject paint only the indicator background.
            e.Info.DisplayText = null;
            e.Info.ImageIndex = -1;

            e.Painter.DrawObject(e.Info);

            // The new-item row and any other negative handle keep the plain background with no
            // number.
            if (view.IsNewItemRow(e.RowHandle))
            {
                return;
            }

            if (e.RowHandle < 0)
            {
                return;
            }

            var param = (ConditionParameter)view.GetRow(e.RowHandle);
            if (param == null)
            {
                return;
            }

            // The top offset of 2 and the width reduced by 4 keep the number off the cell's top
            // and right edges.
            RectangleF bounds = new RectangleF(e.Bounds.Left, e.Bounds.Top + 2, e.Bounds.Width - 4, e.Bounds.Height);
            uint number = (uint)param.InputIndex + 1;

            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Far;

            e.Graphics.DrawString(number.ToString(), e.Appearance.Font, e.Appearance.GetForeBrush(e.Cache), bounds, stringFormat);

            // Handled stops the grid from drawing its own indicator over the custom number.
            e.Handled = true;
        }

        private void viewInputs_MouseDown(object sender, MouseEventArgs e)
        {
            GridView view = sender as GridView;
            if (view == null)
            {
                return;
            }
            // Only footer clicks are handled here, and every other click keeps the grid's default
            // behaviour.
            GridHitInfo hi = view.CalcHitInfo(e.X, e.Y);
            if (hi.HitTest == GridHitTest.Footer)
            {
                // close editor on click in footer
                view.CloseEditor();
                // Posts the pending editor value into the current row, so a footer click commits
                // it.
                view.UpdateCurrentRow();
            }
        }

        /// <summary>
        /// After a Ctrl+V paste, the first editor that opens is closed at once and the current
        /// row's pending edits are cancelled. The flag stays set until an editor opens, however
        /// much later that is.
        /// </summary>
        private void viewInputs_ShownEditor(object sender, EventArgs e)
        {
            if (bPastedViaKeyboard)
            {
                bPastedViaKeyboard = false;

                viewInputs.CancelUpdateCurrentRow();
                viewInputs.CloseEditor();

                return;
            }

            // Attaches edit_MouseUp only when the sender is an editor. bEditorEventHandlerPresent
            // records the subscription so that HiddenEditor or edit_MouseUp removes it exactly
            // once.
            var edit = sender as BaseEdit;
            if (edit != null)
            {
                // subscribe to MouseUp event to update selected text after showing editor
                // unsubscribe when editor is hidden
                edit.MouseUp += edit_MouseUp;
                bEditorEventHandlerPresent = true;
            }
        }

        private void ViewInputs_ShowingEditor(object sender, CancelEventArgs e)
        {
            // This is the same check that fill-down applies, so neither typing nor fill-down
            // changes those cells.
            if (EditingForbidden(viewInputs.FocusedRowHandle, viewInputs.FocusedColumn))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Returns true when the row has custom zone borders enabled and the column is Min, Max or
        /// NrZones. Those values then come from the zones dialog.
        /// </summary>
        private bool EditingForbidden(int rowHandle, GridColumn c)
        {
            // A handle with no ConditionParameter, such as the new-item row, is never forbidden.
            var parameter = viewInputs.GetRow(rowHandle) as ConditionParameter;
            if (parameter == null)
            {
                return false;
            }

            if (parameter.EnableCustomZoneBorders)
            {
                if (c == colMax || c == colMin || c == colNrZones)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True while edit_MouseUp is attached to an editor, which guards against removing it
        /// twice.
        /// </summary>
        bool bEditorEventHandlerPresent;

        private void viewInputs_HiddenEditor(object sender, EventArgs e)
        {
            // remove MouseUp subscription 

            if (bEditorEventHandlerPresent)
            {
                var edit = sender as BaseEdit;
                if (edit != null)
                {
                    bEditorEventHandlerPresent = false;
                    edit.MouseUp -= edit_MouseUp;
                }
            }
        }

        /// <summary>
        /// Runs once per attached editor: on the first release it detaches itself and selects all
        /// of the editor's text, replacing any caret placement made by the click.
        /// </summary>
        private void edit_MouseUp(object sender, MouseEventArgs e)
        {
            var edit = sender as BaseEdit;

            if (edit != null && bEditorEventHandlerPresent)
            {
                bEditorEventHandlerPresent = false;
                edit.MouseUp -= edit_MouseUp;
            }

            if (edit != null)
                edit.SelectAll();
        }

        /// <summary>
        /// Fill-down on left release. The focused row's value in the clicked column is copied into
        /// every data row below it, inside one BeginUpdate/EndUpdate pair so the grid repaints
        /// once. Example: with rows 0 to 3 and row 1 focused, clicking Min copies row 1's Min into
        /// rows 2 and 3. Rows where EditingForbidden is true are skipped.
        /// </summary>
        private void viewInputs_MouseUp(object sender, MouseEventArgs e)
        {
            Point pt = PointToClient(Cursor.Position);

            var hi = viewInputs.CalcHitInfo(pt);
            int row = viewInputs.FocusedRowHandle;
            if (viewInputs == null || row < 0 || viewInputs.IsNewItemRow(row) || Cursor.Current != Cursors.Default ||
                e.Button != MouseButtons.Left) return;

            if (hi.InColumn)
            {
                if (hi.Column == colMin ||
                    hi.Column == colMax ||
                    hi.Column == colNrZones ||
                    hi.Column == colTolerance ||
                    hi.Column == colUpperZone ||
                    hi.Column == colLowerZone)
                {
                    object value = viewInputs.GetRowCellValue(row, hi.Column);

                    viewInputs.BeginUpdate();

                    // DataRowCount bounds the loop to data rows, and the IsNewItemRow test is a
                    // second guard against the new-item row.
                    for (int i = row + 1; i < viewInputs.DataRowCount; ++i)
                    {
                        if (viewInputs.IsNewItemRow(i)) continue;
                        if (EditingForbidden(i, hi.Column)) continue;

                        viewInputs.SetRowCellValue(i, hi.Column, value);
                    }
                    viewInputs.EndUpdate();
                }
                // This refresh runs for any click inside a column, even one outside the fill-down
                // set.
                gridInputs.RefreshDataSource();
            }
        }

        /// <summary>
        /// Copying everything needs only one parameter to exist, whatever the selection.
        /// </summary>
        public bool CanCopy()
        {
            return CanCopy(true);
        }

        /// <summary>
        /// With true, the result is true whenever any parameter exists. With false, at least one
        /// selected row must hold a ConditionParameter. It reads Parameters.Count, so a data source
        /// must be loaded.
        /// </summary>
        public bool CanCopy(bool copyAllTrueSelectedRowsFalse)
        {
            GridView view = viewInputs;

            int[] rows = Array.FindAll(view.GetSelectedRows(), x => view.GetRow(x) is ConditionParameter);

            if (copyAllTrueSelectedRowsFalse)
            {
                return Parameters.Count > 0; // allow copying all in case nothing is selected
            }

            return rows.Length > 0;
        }

        /// <summary>
        /// Builds tab-separated text from the visible columns in display order, one CRLF-terminated
        /// line per parameter, and puts it on the clipboard. Every data row is copied when
        /// bSelectedRows is false, and only selected rows when it is true. Doubles use the
        /// invariant culture so Paste can read them back. The zones cell holds the border flag
        /// followed by ';'-separated borders: enabled borders 1.5 and 2.5 give True;1.5;2.5, and
        /// disabled with no borders gives False.
        /// </summary>
        public void Copy(bool bSelectedRows)
        {
            GridView view = viewInputs;

            if (view == null)
            {
                return;
            }

            // Commits any open editor, so the copy includes the value being typed.
            view.CloseEditor();

            ArrayList cols = new ArrayList();
            // GetVisibleColumn returns null past the last visible index, so hidden columns are
            // left out and the list follows display order.
            for (int colIndex = 0; colIndex < view.Columns.Count; colIndex++)
            {
                GridColumn gridCol = view.GetVisibleColumn(colIndex);
                if (gridCol != null)
                {
                    cols.Add(gridCol);
                }
            }

            GridColumn[] gridColumnsToPaste = (GridColumn[])cols.ToArray(typeof(GridColumn));

            StringBuilder sbClipboard = new StringBuilder();

            for (int row = 0; row < view.DataRowCount; row++)
            {
                if (!view.IsNewItemRow(row) && (!bSelectedRows || view.IsRowSelected(row)))
                {
                    var p = view.GetRow(row) as ConditionParameter;
                    if (p != null)
                    {
                        for (int i = 0; i < gridColumnsToPaste.Length; i++)
                        {
                            GridColumn gridCol = gridColumnsToPaste[i];

                            // The zones cell is written from the parameter's fields rather than
                            // its displayed text, so the borders survive a round trip through
                            // Paste.
                            if (gridCol == colZones)
                            {
                                sbClipboard.Append("\t" + p.EnableCustomZoneBorders.ToString());

                                for (int j = 0; j < p.CustomZoneBorders.Count; ++j)
                                {
                                    sbClipboard.Append(';');
                                    sbClipboard.Append(p.CustomZoneBorders[j].ToString(CultureInfo.InvariantCulture));
                                }
                            }
                            else
                            {
                                object val = view.GetRowCellValue(row, gridCol);

                                string str = val is double ? ((double)val).ToString(CultureInfo.InvariantCulture) : val.ToString();

                                // The first field has no leading tab and every later field is
                                // prefixed with one, so field positions match visible indexes.
                                if (i != 0)
                                {
                                    sbClipboard.Append("\t" + str);
                                }
                                else
                                {
                                    sbClipboard.Append(val);
                                }
                            }
                        }
                        sbClipboard.Append("\r\n");
                    }
                }
            }

            try
            {
                // The second argument keeps the text on the clipboard after the application exits.
                // Clipboard failures, such as the clipboard being held by another process, are
                // swallowed and nothing is copied.
                Clipboard.SetDataObject(new DataObject(sbClipboard.ToString()), true);
            }
            catch (Exception)
            {
            }
        }

        public void Copy()
        {
            Copy(false);
        }

        /// <summary>
        /// Refuses when the new-item row is focused and four parameters already exist, when the
        /// clipboard holds no text, or when no profile is loaded.
        /// </summary>
        public bool CanPaste()
        {
            var view = viewInputs;

            if (view.IsNewItemRow(view.FocusedRowHandle) && Parameters.Count >= 4)
            {
                return false;
            }

            IDataObject data = Clipboard.GetDataObject();

            if (data == null)
            {
                return false;
            }

            if (!data.GetDataPresent(DataFormats.Text))
            {
                return false;
            }

            return Profile != null;
        }

        /// <summary>
        /// The default paste starts at the focused cell's column.
        /// </summary>
        public virtual void Paste()
        {
            Paste(true);
        }

        public virtual void Paste(bool startOnSelectedCol)
        {
            GridView view = viewInputs;

            if (view == null)
            {
                return;
            }
            if (Profile == null)
            {
                return;
            }

            IDataObject data = Clipboard.GetDataObject();

            if (data == null)
            {
                return;
            }

            if (!data.GetDataPresent(DataFormats.Text))
            {
                return;
            }
            var stringReader = new StringReader(data.GetData(DataFormats.Text) as string);

            // Int32.MinValue is the grid's handle for no focused row, and the paste then starts at
            // the first row.
            if (view.FocusedRowHandle == Int32.MinValue)
            {
                view.MoveFirst();
            }

            int startRow = view.FocusedRowHandle;
            int startCol = 0;

            if (view.FocusedColumn != null && startOnSelectedCol)
            {
                startCol = view.FocusedColumn.VisibleIndex;
            }

            var cols = new List<GridColumn>();

            // Collects the visible columns from startCol rightwards. Lookups past the last visible
            // index return null and are skipped.
            for (int colIndex = 0; colIndex < view.Columns.Count; colIndex++)
            {
                GridColumn gridCol = view.GetVisibleColumn(startCol + colIndex);

                if (gridCol != null)
                {
                    cols.Add(gridCol);
                }
            }
            if (cols.Count == 0)
            {
                return;
            }

            // Set only after the early returns above, so those exits need not reset it.
            pastingOrDeleting = true;

            GridColumn[] gridColumnsToPaste = cols.ToArray();

            // Attached only for the duration of the paste, so invalid values from SetRowCellValue
            // can prompt once and possibly abort. Both exit paths below detach it.
            view.InvalidValueException += view_InvalidValueException;

            // Reset for each paste, so a paste shows at most one error prompt.
            bPasteAbort = false;
            bPasteFirstError = true;

            // Both the exception path and the normal end call the matching EndUpdate.
            viewInputs.BeginUpdate();

            bool bNewRowAdded = false;
            bool bLastRowPasted = false;

            string stringLine = stringReader.ReadLine();

            // ReadLine returns null at the end of the text, and an empty line in the middle also
            // ends the paste.
            while (!string.IsNullOrEmpty(stringLine))
            {
                // Reaching the new-item row appends a parameter while fewer than four exist. At
                // four, the user is told and the remaining lines are dropped. EndUpdate is called
                // before the message box so the grid can repaint behind it. At four the new-item row
                // is hidden, so MoveNext stays on the last row, which then counts the same.
                if (view.IsNewItemRow(startRow) || bLastRowPasted)
                {
                    if (Parameters.Count < 4)
                    {
                        view.AddNewRow();
                        bNewRowAdded = true;
                    }
                    else // break out of loop
                    {
                        viewInputs.EndUpdate();

                        MessageBox.Show(this, string.Format(Resources.MaxNbInputsReachedMessage, 4), Resources.MaxNbInputsReachedCaption);

                        viewInputs.BeginUpdate();

                        break;
                    }
                }

                var param = viewInputs.GetRow(startRow) as ConditionParameter;

                if (param != null) // required to avoid exceptions by empty row
                {
                    string[] clipboardStringLine = stringLine.Split('\t');

                    for (int i = 0; i < gridColumnsToPaste.Length; i++)
                    {
                        // j maps the column back to its clipboard field: the column at visible
                        // index startCol + j takes field j.
                        int j = gridColumnsToPaste[i].VisibleIndex - startCol;

                        if (j < clipboardStringLine.Length) // prevent paste out of clipboard text
                        {
                            try
                            {
                                // pasteRow and pasteColumn let view_InvalidValueException name the
                                // failing cell.
                                pasteRow = startRow;
                                pasteColumn = gridColumnsToPaste[i];
                                // Expression cells are changed by editing the ExpressionInfo
                                // object in place rather than through SetRowCellValue.
                                var currentExpression = view.GetRowCellValue(startRow, gridColumnsToPaste[i]) as ExpressionInfo;
                                if (currentExpression != null)
                                {
                                    currentExpression.Expression = clipboardStringLine[j];
                                }
                                else if (gridColumnsToPaste[i] == colZones)
                                {
                                    // The field has the layout Copy writes, with the flag first
                                    // and the borders after it. An unparseable flag leaves
                                    // EnableCustomZoneBorders unchanged, and unparseable borders
                                    // are dropped: True;1.5;x;2.5 yields borders 1.5 and 2.5.
                                    string[] zones = clipboardStringLine[j].Split(';');

                                    if (zones.Length > 0)
                                    {
                                        if (bool.TryParse(zones[0], out bool enableCustom))
                                        {
                                            param.EnableCustomZoneBorders = enableCustom;
                                        }

                                        var borders = new List<double>();
                                        for (int k = 1; k < zones.Length; ++k)
                                        {
                                            if (double.TryParse(zones[k], NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                                            {
                                                borders.Add(value);
                                            }
                                        }

                                        param.UpdateCustomZoneBorders(borders);
                                    }

                                }
                                else // simply try setting a value
                                {
                                    // The grid converts the text to the column's type. A failed
                                    // conversion goes to InvalidValueException instead of throwing
                                    // here.
                                    view.SetRowCellValue(startRow, gridColumnsToPaste[i], clipboardStringLine[j]);
                                }
                            }
                            catch (Exception)
                            {
                                // Any other exception ends the paste at once. Rows already written
                                // keep their values, but this path runs no refresh, row-visibility
                                // update or FireChanged.
                                view.InvalidValueException -= view_InvalidValueException;
                                pastingOrDeleting = false;
                                viewInputs.EndUpdate();
                                return;
                            }

                            // Set by a Yes answer in the first-error prompt. It stops the column
                            // loop here and the line loop below.
                            if (bPasteAbort)
                            {
                                break;
                            }
                        }
                    }
                }

                if (bPasteAbort)
                {
                    break;
                }

                // MoveNext stays on the last data row when no new-item row follows it. An
                // unchanged handle therefore marks the last row as already pasted, and the next
                // line appends a row.
                view.MoveNext();

                bLastRowPasted = view.FocusedRowHandle == startRow;
                startRow = view.FocusedRowHandle;

                // With no focused row after the move, pasting stops.
                if (startRow == Int32.MinValue)
                {
                    break;
                }

                stringLine = stringReader.ReadLine();
            }

            view.InvalidValueException -= view_InvalidValueException;

            pasteColumn = null;

            // After rows were appended, stepping back and then forward again focuses the last
            // pasted row anew.
            if (bNewRowAdded)
            {
                view.MovePrev();
                view.MoveNext();
            }

            // These steps run before the flag is cleared, so grid events they raise still skip the
            // per-row handlers.
            gridInputs.RefreshDataSource();

            UpdateRowVisibility();

            UpdateExternalButtons();

            FireChanged();

            pastingOrDeleting = false;

            viewInputs.EndUpdate();
        }

        /// <summary>
        /// True until the first invalid value of the current paste has been reported.
        /// </summary>
        bool bPasteFirstError;
        /// <summary>
        /// Column being pasted, set to null once the paste ends.
        /// </summary>
        GridColumn pasteColumn;
        /// <summary>
        /// Row handle being pasted. A negative value is shown in the prompt as Resources.NewRow.
        /// </summary>
        int pasteRow;

        /// <summary>
        /// Set when the user answers Yes in the error prompt, and read by Paste to stop.
        /// </summary>
        bool bPasteAbort;

        /// <summary>
        /// Only the first invalid value of a paste prompts. The prompt names the column caption,
        /// the row, the rejected value ("NULL" if there is none) and the error text, and Yes sets
        /// bPasteAbort. EndUpdate before and BeginUpdate after the message box let the grid repaint
        /// while the box is shown.
        /// </summary>
        private void view_InvalidValueException(object sender, InvalidValueExceptionEventArgs e)
        {
            if (bPasteFirstError)
            {
                bPasteFirstError = false;

                if (pasteColumn != null)
                {
                    string strRow = pasteRow < 0 ? Resources.NewRow : pasteRow.ToString();
                    gridInputs.EndUpdate();

                    bPasteAbort = MessageBox.Show(this,
                        string.Format(Resources.SignalGridPasteError, new object[]
                        {
                            pasteColumn.Caption,
                            strRow,
                            e.Value != null ? e.Value.ToString() : "NULL",
                            e.ErrorText
                        }),
                        "",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Error) == DialogResult.Yes;

                    gridInputs.BeginUpdate();
                }

            }

            // NoAction is set for every invalid value, first or not, so the grid shows no error of
            // its own and later bad values of the same paste raise no further prompt.
            e.ExceptionMode = ExceptionMode.NoAction;
        }

        /// <summary>
        /// Set by Ctrl+V in KeyDown and consumed by the next ShownEditor.
        /// </summary>
        bool bPastedViaKeyboard;

        /// <summary>
        /// Shortcuts act only in the view's default state, so Ctrl+C and Ctrl+V inside an open
        /// editor keep their normal text behaviour.
        /// </summary>
        private void viewInputs_KeyDown(object sender, KeyEventArgs e)
        {
            GridView viewGridInputs = sender as GridView;

            if (viewGridInputs != null && viewGridInputs.IsDefaultState)
            {
                if (e.KeyData == (Keys.C | Keys.Control))
                {
                    // Ctrl+C copies the selected rows only.
                    Copy(true);

                    e.Handled = true;
                    return;
                }

                if (e.KeyData == (Keys.V | Keys.Control))
                {
                    if (!viewGridInputs.OptionsBehavior.Editable)
                    {
                        return;
                    }

                    // A keyboard paste always starts at the first visible column of the focused
                    // row, whatever cell was focused.
                    viewGridInputs.FocusedColumn = viewGridInputs.GetVisibleColumn(0);

                    bPastedViaKeyboard = true;

                    Paste(false);

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Builds the row context menu. Move up, move down and delete are added only when allowed
        /// for the current selection, then find/replace, then copy and paste when allowed.
        /// </summary>
        private void viewInputs_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            if (e.MenuType == GridMenuType.Row)
            {
                DevExpress.Utils.Menu.DXMenuItem item = null;

                if (CanMoveCurrentInputs(false))
                {
                    item = new DevExpress.Utils.Menu.DXMenuItem(Resources.MoveUp, new EventHandler(MoveInputsUp), Images.ArrowUp(16));
                    e.Menu.Items.Add(item);
                }

                if (CanMoveCurrentInputs(true))
                {
                    item = new DevExpress.Utils.Menu.DXMenuItem(Resources.MoveDown, new EventHandler(MoveInputsDown), Images.ArrowDown(16));
                    e.Menu.Items.Add(item);
                }

                if (CanDeleteCurrentInputs())
                {
                    item = new DevExpress.Utils.Menu.DXMenuItem(Resources.Delete, new EventHandler(DeleteInputs), Images.Delete(16));
                    e.Menu.Items.Add(item);
                }

                // item still holds the last move or delete entry if any was added, so Find/Replace
                // starts a new group only when it follows them.
                bool groupInputs = item != null;

                Image imgReplace = Resources.replace16;
                Image imgCopy = Images.Copy(16);
                Image imgPaste = Images.Paste(16);

                item = new DevExpress.Utils.Menu.DXMenuItem(Resources.GridFindReplace, ReplacePopupHandler, imgReplace);
                item.BeginGroup = groupInputs;

                e.Menu.Items.Add(item);

                // Uses the selected-rows check, which matches OnCopyRows copying only the
                // selection.
                if (CanCopy(false))
                {
                    string s = "&" + Resources.CopyInputs;
                    e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(s, OnCopyRows, imgCopy));
                }

                if (CanPaste())
                {
                    string s = "&" + Resources.Paste;
                    e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(s, OnPasteRows, imgPaste));
                }
            }
        }

        private void OnCopyRows(object sender, EventArgs e)
        {
            Copy(true);
        }
        /// <summary>
        /// A context-menu paste starts at the first visible column of the focused row.
        /// </summary>
        private void OnPasteRows(object sender, EventArgs e)
        {
            Paste(false);
        }

        /// <summary>
        /// The open Find/Replace window, or null once it closes.
        /// </summary>
        private ReplaceForm replaceForm;
        /// <summary>
        /// Opens a modeless ReplaceForm owned by the parent form and centred over it. A 200×100
        /// form over an 800×600 parent at (100,100) lands at (400,350). Requires ParentForm to be
        /// non-null.
        /// </summary>
        private void ReplacePopupHandler(object sender, EventArgs e)
        {
            replaceForm = new ReplaceForm(viewInputs, null);
            replaceForm.FormClosing += OnReplaceFormClose;
            ParentForm.AddOwnedForm(replaceForm);
            var parentFormLoc = ParentForm.Location;
            var parentFormSize = ParentForm.Size;
            replaceForm.Location = new Point(parentFormLoc.X + parentFormSize.Width / 2 - replaceForm.Width / 2, parentFormLoc.Y + parentFormSize.Height / 2 - replaceForm.Height / 2);
            replaceForm.Show();
        }

        /// <summary>
        /// Undoes what ReplacePopupHandler set up: ownership, the close subscription and the
        /// replaceForm reference (only if it is the same form). Focus then returns to the parent
        /// form.
        /// </summary>
        void OnReplaceFormClose(object sender, CancelEventArgs e)
        {
            var closingForm = (Form)sender;
            ParentForm.RemoveOwnedForm(closingForm);
            closingForm.FormClosing -= OnReplaceFormClose;
            if (replaceForm == closingForm)
                replaceForm = null;
            ParentForm.Activate();
        }

        /// <summary>
        /// Count - 1 gives InputIndex the last list position, which is the new row's own position
        /// once it sits in the list: with two parameters before it, it gets 2 and is shown as 3.
        /// The new-item row is hidden here once the fourth parameter arrives.
        /// </summary>
        private void viewInputs_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            var param = (ConditionParameter)viewInputs.GetRow(e.RowHandle);

            if (param == null)
            {
                return;
            }

            param.InputIndex = Parameters.Count - 1;

            UpdateRowVisibility();
        }

        private void MoveInputsUp(object sender, EventArgs args)
        {
            MoveCurrentInputsUp();
        }

        private void MoveInputsDown(object sender, EventArgs args)
        {
            MoveCurrentInputsDown();
        }

        private void DeleteInputs(object sender, EventArgs args)
        {
            DeleteCurrentInputs();
        }

        /// <summary>
        /// Four is the cap on parameters. At four or more the new-item row is removed, so no
        /// further row can be typed in; below four, or with no profile, it is shown at the bottom.
        /// </summary>
        public void UpdateRowVisibility()
        {
            if (Profile != null && Profile.Parameters.Count >= 4)
            {
                viewInputs.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
            }
            else
            {
                viewInputs.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
            }
        }

        /// <summary>
        /// Pushes move-up, move-down and delete availability to the owning control. The fourth
        /// argument is always false here.
        /// </summary>
        private void UpdateExternalButtons()
        {
            if (editableTableControl != null)
            {
                editableTableControl.UpdateButtons(CanMoveCurrentInputs(false), CanMoveCurrentInputs(true), CanDeleteCurrentInputs(), false);
            }
        }

        /// <summary>
        /// If the focused row is not among the selected rows, the selection is treated as the
        /// focused row alone. Example: selection {0,1} with focus on 3 gives {3}, while selection
        /// {0,1} with focus on 1 stays {0,1}.
        /// </summary>
        private void GetSelectedAndFocusedRows(out int focusedRowHandle, out int[] selectedRows)
        {
            focusedRowHandle = viewInputs.FocusedRowHandle;
            selectedRows = viewInputs.GetSelectedRows();

            var hasFocused = false;

            foreach (var row in selectedRows)
            {
                if (row == viewInputs.FocusedRowHandle)
                {
                    hasFocused = true;
                    break;
                }
            }

            if (!hasFocused)
            {
                selectedRows = new[] { focusedRowHandle };
            }
        }

        /// <summary>
        /// True only if the focused row and every row in the effective selection are real data
        /// rows, meaning a non-negative handle with a row object.
        /// </summary>
        public bool CanDeleteCurrentInputs()
        {
            GetSelectedAndFocusedRows(out int row, out int[] selectedRows);

            if (selectedRows.Length == 0)
            {
                return false;
            }

            if (row < 0)
            {
                return false;
            }

            if (viewInputs.GetRow(row) == null)
            {
                return false;
            }

            foreach (var selectedRow in selectedRows)
            {
                if (selectedRow < 0)
                {
                    return false;
                }

                if (viewInputs.GetRow(selectedRow) == null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Every row in the effective selection must be able to move. Moving up needs InputIndex
        /// above 0, and moving down needs InputIndex + 1 below 4. The last of two parameters,
        /// InputIndex 1, may still move down, because MoveCurrentInputs appends an empty parameter
        /// to swap with.
        /// </summary>
        public bool CanMoveCurrentInputs(bool moveDown)
        {
            GetSelectedAndFocusedRows(out int focusedRowHandle, out int[] selectedRows);

            if (selectedRows.Length == 0)
            {
                return false;
            }

            foreach (var row in selectedRows)
            {

                if (row < 0)
                {
                    return false;
                }

                // cancel when new item row is selected/focused
                var param = (ConditionParameter)viewInputs.GetRow(row);
                if (param == null)
                {
                    return false;
                }

                int index = param.InputIndex;

                if (!moveDown && index <= 0)
                {
                    return false;
                }

                if (moveDown && index + 1 >= 4)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Shifts each selected parameter one place through Profile.SwitchParameters, then restores
        /// selection and focus at the new positions. Rows are processed top-down for up and
        /// bottom-up for down, so adjacent selected rows move together: with A,B,C and B,C
        /// selected, moving up swaps B with A (B,A,C), then C with A (B,C,A). InputIndex is treated
        /// as the list position and mapped back to handles with GetRowHandle.
        /// </summary>
        public void MoveCurrentInputs(bool moveDown)
        {
            if (Profile == null)
            {
                return;
            }

            // Commits any open editor before rows are swapped.
            viewInputs.CloseEditor();

            GetSelectedAndFocusedRows(out int focusedRowHandle, out int[] selectedRows);
            Array.Sort(selectedRows);

            if (moveDown)
            {
                Array.Reverse(selectedRows);
            }

            if (focusedRowHandle < 0)
            {
                return;
            }

            var param = (ConditionParameter)viewInputs.GetRow(focusedRowHandle);
            if (param == null)
            {
                return;
            }

            int focusedIndex = param.InputIndex;

            var newRows = new List<int>();

            foreach (int row in selectedRows)
            {
                // cancel when new item row is selected/focused
                if (row < 0)
                {
                    return;
                }

                var innerParam = (ConditionParameter)viewInputs.GetRow(row);
                if (innerParam == null)
                {
                    return;
                }

                int index = innerParam.InputIndex;

                if (!moveDown && index > 0)
                {
                    int newIndex = index - 1;

                    newRows.Add(newIndex);

                    Profile.SwitchParameters(index, newIndex);

                    if (row == focusedRowHandle)
                    {
                        focusedIndex = newIndex;
                    }
                }
                else if (moveDown && index <= Parameters.Count - 1)
                {
                    int newIndex = index + 1;

                    newRows.Add(newIndex);

                    // Moving the last parameter down appends an empty parameter to swap with while
                    // fewer than four exist. With A,B and B moved down, the list becomes A, new,
                    // B. At four, continue skips the swap.
                    if (index == Parameters.Count - 1)
                    {
                        if (Parameters.Count < 4)
                        {
                            var p = new ConditionParameter { InputIndex = Profile.Parameters.Count };

                            Profile.Parameters.Add(p);
                        }
                        else continue;
                    }

                    Profile.SwitchParameters(index, newIndex);

                    if (row == focusedRowHandle)
                    {
                        focusedIndex = newIndex;
                    }
                }
                else
                {
                    // unchanged, add to list to avoid issue with removing focus
                    newRows.Add(index);
                }
            }

            // Reselects each moved row at its new position, then focuses the new position of the
            // row that had focus.
            viewInputs.ClearSelection();

            foreach (var row in newRows)
            {
                viewInputs.SelectRow(viewInputs.GetRowHandle(row));
            }

            viewInputs.FocusedRowHandle = viewInputs.GetRowHandle(focusedIndex);

            viewInputs.Focus();
            if (newRows.Count > 0)
                viewInputs.MakeRowVisible(newRows[0], false);

            UpdateExternalButtons();
            UpdateRowVisibility();

            FireChanged();
        }

        public void MoveCurrentInputsUp()
        {
            MoveCurrentInputs(false);
        }

        public void MoveCurrentInputsDown()
        {
            MoveCurrentInputs(true);
        }

        /// <summary>
        /// Removes every row of the effective selection from the profile, then clears selection and
        /// focus. The finally block clears pastingOrDeleting and refreshes the buttons on every
        /// exit, including the early returns.
        /// </summary>
        public void DeleteCurrentInputs()
        {
            pastingOrDeleting = true;

            try
            {
                GetSelectedAndFocusedRows(out int focusedRowHandle, out int[] selectedRows);

                if (selectedRows.Length == 0)
                {
                    return;
                }

                if (focusedRowHandle < 0)
                {
                    return;
                }

                // remove bottom to top to avoid conflicts with row handles

                Array.Sort(selectedRows);
                Array.Reverse(selectedRows);

                foreach (var row in selectedRows)
                {
                    if (viewInputs.GetRow(row) != null)
                    {
                        // GetDataSourceRowIndex maps the row handle to the list position that
                        // RemoveParameter takes. Positions outside the list are skipped.
                        int index = viewInputs.GetDataSourceRowIndex(row);

                        if (index >= 0 && index < Parameters.Count)
                        {
                            Profile.RemoveParameter(index);
                        }
                    }
                }

                viewInputs.LayoutChanged();

                viewInputs.ClearSelection();
                // -1 leaves no data row focused, so CanDeleteCurrentInputs and
                // CanMoveCurrentInputs return false until a row is focused again.
                viewInputs.FocusedRowHandle = -1;
                viewInputs.Focus();

                UpdateRowVisibility();

                FireChanged();
            }
            finally
            {

                pastingOrDeleting = false;

                UpdateExternalButtons();
            }
        }

        /// <summary>
        /// start is a list position, and selectionCount rows from its handle onward are selected.
        /// An out-of-range start leaves the selection untouched, and a count of zero or less only
        /// clears it. Example: start 1 with count 2 selects GetRowHandle(1) and the handle after
        /// it.
        /// </summary>
        public void SelectInputs(int start, int selectionCount)
        {
            if (start < 0 || start >= Parameters.Count)
            {
                return;
            }

            int rowHandle = viewInputs.GetRowHandle(start);

            viewInputs.ClearSelection();

            if (selectionCount > 0)
            {
                viewInputs.SelectRows(rowHandle, rowHandle + selectionCount - 1);
            }
        }

        /// <summary>
        /// Opens the zones dialog modally for the focused parameter, centred over this control's
        /// window.
        /// </summary>
        private void repositoryItemButtonEdit1_Click(object sender, EventArgs e)
        {
            var param = viewInputs.GetFocusedRow() as ConditionParameter;

            if (param == null)
            {
                return;
            }

            using (var dialog = new ProcessConditionZonesForm(param))
            {
                dialog.StartPosition = FormStartPosition.CenterParent;

                dialog.ShowDialog(this);

                // The row is repainted and the change reported only when the zones dialog is
                // confirmed with OK.
                if (dialog.DialogResult == DialogResult.OK)
                {
                    viewInputs.RefreshRow(viewInputs.FocusedRowHandle);
                    FireChanged();
                }
            }
        }

        /// <summary>
        /// Disposes the designer components only when disposing explicitly. The base call handles
        /// the control's own disposal, including its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer

        /// <summary>
        /// Parameterless delegate used to queue UpdateExternalButtons through BeginInvoke.
        /// </summary>
        private delegate void InvokeDelegate();

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Designer setup binds eight columns by FieldName to the parameter's Name, Min, Max,
        /// NrZones, ZonesString, EnableLowerZone, EnableUpperZone and Tolerance. Sorting, grouping,
        /// filtering and column moving are turned off and multi-select is on. Captions and layout
        /// are applied from the resource file.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InspectraProcessConditionTableControl));
            DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
            this.gridInputs = new DevExpress.XtraGrid.GridControl();
            this.viewInputs = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.colMin = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMax = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colNrZones = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemSpinEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.colLowerZone = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUpperZone = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colZones = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemButtonEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.colTolerance = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemSpinEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            ((System.ComponentModel.ISupportInitialize)(this.gridInputs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewInputs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit2)).BeginInit();
            this.SuspendLayout();
            // 
            // gridInputs
            // 
            resources.ApplyResources(this.gridInputs, "gridInputs");
            gridLevelNode1.RelationName = "Level1";
            this.gridInputs.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1});
            this.gridInputs.MainView = this.viewInputs;
            this.gridInputs.Name = "gridInputs";
            this.gridInputs.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1,
            this.repositoryItemSpinEdit1,
            this.repositoryItemSpinEdit2,
            this.repositoryItemButtonEdit1});
            this.gridInputs.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewInputs});
            // 
            // viewInputs
            // 
            this.viewInputs.Appearance.Row.BackColor = ((System.Drawing.Color)(resources.GetObject("viewInputs.Appearance.Row.BackColor")));
            this.viewInputs.Appearance.Row.Options.UseBackColor = true;
            this.viewInputs.Appearance.Row.Options.UseTextOptions = true;
            this.viewInputs.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.viewInputs.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colName,
            this.colMin,
            this.colMax,
            this.colNrZones,
            this.colZones,
            this.colLowerZone,
            this.colUpperZone,
            this.colTolerance});
            this.viewInputs.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.viewInputs.GridControl = this.gridInputs;
            this.viewInputs.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Never;
            this.viewInputs.IndicatorWidth = 35;
            this.viewInputs.Name = "viewInputs";
            this.viewInputs.OptionsBehavior.AutoPopulateColumns = false;
            this.viewInputs.OptionsBehavior.AutoSelectAllInEditor = false;
            this.viewInputs.OptionsBehavior.AutoUpdateTotalSummary = false;
            this.viewInputs.OptionsBehavior.KeepGroupExpandedOnSorting = false;
            this.viewInputs.OptionsCustomization.AllowColumnMoving = false;
            this.viewInputs.OptionsCustomization.AllowFilter = false;
            this.viewInputs.OptionsCustomization.AllowGroup = false;
            this.viewInputs.OptionsCustomization.AllowSort = false;
            this.viewInputs.OptionsDetail.AllowZoomDetail = false;
            this.viewInputs.OptionsDetail.EnableMasterViewMode = false;
            this.viewInputs.OptionsMenu.EnableColumnMenu = false;
            this.viewInputs.OptionsMenu.EnableFooterMenu = false;
            this.viewInputs.OptionsMenu.EnableGroupPanelMenu = false;
            this.viewInputs.OptionsNavigation.EnterMoveNextColumn = true;
            this.viewInputs.OptionsPrint.AutoWidth = false;
            this.viewInputs.OptionsPrint.ExpandAllGroups = false;
            this.viewInputs.OptionsPrint.PrintFooter = false;
            this.viewInputs.OptionsPrint.PrintGroupFooter = false;
            this.viewInputs.OptionsPrint.PrintHeader = false;
            this.viewInputs.OptionsPrint.PrintHorzLines = false;
            this.viewInputs.OptionsPrint.PrintVertLines = false;
            this.viewInputs.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.viewInputs.OptionsSelection.EnableAppearanceHideSelection = false;
            this.viewInputs.OptionsSelection.MultiSelect = true;
            this.viewInputs.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.viewInputs.OptionsView.ShowDetailButtons = false;
            this.viewInputs.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.viewInputs.OptionsView.ShowGroupPanel = false;
            this.viewInputs.ScrollStyle = DevExpress.XtraGrid.Views.Grid.ScrollStyleFlags.LiveVertScroll;
            this.viewInputs.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.viewInputs_CellValueChanged);
            this.viewInputs.MouseDown += new System.Windows.Forms.MouseEventHandler(this.viewInputs_MouseDown);
            this.viewInputs.MouseUp += new System.Windows.Forms.MouseEventHandler(this.viewInputs_MouseUp);
            // 
            // colName
            // 
            this.colName.AppearanceCell.Options.UseTextOptions = true;
            this.colName.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.colName, "colName");
            this.colName.ColumnEdit = this.repositoryItemTextEdit1;
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            this.colName.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // repositoryItemTextEdit1
            // 
            this.repositoryItemTextEdit1.Appearance.Options.UseTextOptions = true;
            this.repositoryItemTextEdit1.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // colMin
            // 
            resources.ApplyResources(this.colMin, "colMin");
            this.colMin.FieldName = "Min";
            this.colMin.Name = "colMin";
            // 
            // colMax
            // 
            resources.ApplyResources(this.colMax, "colMax");
            this.colMax.FieldName = "Max";
            this.colMax.Name = "colMax";
            // 
            // colNrZones
            // 
            resources.ApplyResources(this.colNrZones, "colNrZones");
            this.colNrZones.ColumnEdit = this.repositoryItemSpinEdit1;
            this.colNrZones.FieldName = "NrZones";
            this.colNrZones.Name = "colNrZones";
            // 
            // repositoryItemSpinEdit1
            // 
            resources.ApplyResources(this.repositoryItemSpinEdit1, "repositoryItemSpinEdit1");
            this.repositoryItemSpinEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemSpinEdit1.Buttons"))))});
            this.repositoryItemSpinEdit1.IsFloatValue = false;
            this.repositoryItemSpinEdit1.Mask.EditMask = resources.GetString("repositoryItemSpinEdit1.Mask.EditMask");
            this.repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
            // 
            // colLowerZone
            // 
            resources.ApplyResources(this.colLowerZone, "colLowerZone");
            this.colLowerZone.FieldName = "EnableLowerZone";
            this.colLowerZone.Name = "colLowerZone";
            // 
            // colUpperZone
            // 
            resources.ApplyResources(this.colUpperZone, "colUpperZone");
            this.colUpperZone.FieldName = "EnableUpperZone";
            this.colUpperZone.Name = "colUpperZone";
            // 
            // colZones
            // 
            resources.ApplyResources(this.colZones, "colZones");
            this.colZones.ColumnEdit = this.repositoryItemButtonEdit1;
            this.colZones.FieldName = "ZonesString";
            this.colZones.Name = "colZones";
            // 
            // repositoryItemButtonEdit1
            // 
            resources.ApplyResources(this.repositoryItemButtonEdit1, "repositoryItemButtonEdit1");
            this.repositoryItemButtonEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemButtonEdit1.Name = "repositoryItemButtonEdit1";
            this.repositoryItemButtonEdit1.Click += new System.EventHandler(this.repositoryItemButtonEdit1_Click);
            // 
            // colTolerance
            // 
            resources.ApplyResources(this.colTolerance, "colTolerance");
            this.colTolerance.ColumnEdit = this.repositoryItemSpinEdit2;
            this.colTolerance.FieldName = "Tolerance";
            this.colTolerance.Name = "colTolerance";
            // 
            // repositoryItemSpinEdit2
            // 
            resources.ApplyResources(this.repositoryItemSpinEdit2, "repositoryItemSpinEdit2");
            this.repositoryItemSpinEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemSpinEdit2.Buttons"))))});
            this.repositoryItemSpinEdit2.IsFloatValue = false;
            this.repositoryItemSpinEdit2.Mask.EditMask = resources.GetString("repositoryItemSpinEdit2.Mask.EditMask");
            this.repositoryItemSpinEdit2.Name = "repositoryItemSpinEdit2";
            // 
            // InspectraProcessConditionTableControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridInputs);
            this.Name = "InspectraProcessConditionTableControl";
            ((System.ComponentModel.ISupportInitialize)(this.gridInputs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewInputs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit2)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Protected, so derived controls can reach the grid and its view.
        /// </summary>
        protected DevExpress.XtraGrid.GridControl gridInputs;
        protected DevExpress.XtraGrid.Views.Grid.GridView viewInputs;
        private DevExpress.XtraGrid.Columns.GridColumn colName;
        private RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn colMin;
        private DevExpress.XtraGrid.Columns.GridColumn colMax;
        private DevExpress.XtraGrid.Columns.GridColumn colTolerance;
        private DevExpress.XtraGrid.Columns.GridColumn colNrZones;
        private RepositoryItemSpinEdit repositoryItemSpinEdit1;
        private RepositoryItemSpinEdit repositoryItemSpinEdit2;
        private DevExpress.XtraGrid.Columns.GridColumn colUpperZone;
        private DevExpress.XtraGrid.Columns.GridColumn colLowerZone;
        /// <summary>
        /// Shows ZonesString with a button that opens the zones dialog. Copy and Paste handle this
        /// column separately from the others.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn colZones;
        private RepositoryItemButtonEdit repositoryItemButtonEdit1;


        #endregion
    }
}
