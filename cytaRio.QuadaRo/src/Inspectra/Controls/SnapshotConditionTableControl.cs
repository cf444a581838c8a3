/*
 * Shows the snapshot conditions of a profile in an editable grid, with a name, three variable
 * columns (min, max, std) and an active check box. LoadConditions binds the profile's condition
 * list to the grid; moves and deletes change that BindingList directly, pastes write cells through
 * the view, and each change ends with Profile.ForceUpdatePlaceholders. After each change the
 * owning editable table control is told which sidebar buttons apply. The shared bIgnoreChanges
 * flag mutes button updates and cell-change handling during bulk paste and delete, so that work
 * runs once at the end. Clipboard text uses one tab between cells and CRLF between rows, both when
 * copying and when pasting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia;
using qualelia.Data;
using qualelia.IoConfiguration;
using qualelia.Logging;
using qualelia.Plugins;
using qualelia.Utility;
using cytaRio.QuadaRo.Common.Controls.Grid;
using cytaRio.QuadaRo.Controls.Grid;
using cytaRio.QuadaRo.Properties;
using cytaRio.Shared;

namespace cytaRio.QuadaRo.Inspectra.Controls
{
    public partial class SnapshotConditionTableControl : UserControl, ICopyPasteHandler
    {
        #region Fields

        /// <summary>
        /// Variable picker editor shared by the min, max and std columns; it is created in the
        /// constructor and gets its configuration through the Config property.
        /// </summary>
        private readonly RepositoryItemVariableGridEdit variableRepositoryItem;
        /// <summary>
        /// Owner that receives the enabled state of the move up, move down and delete buttons.
        /// </summary>
        private readonly InspectraEditableSnapshotTableControl editableTableControl;

        /// <summary>
        /// True while Paste or DeleteSelected runs; UpdateSideBarButtons and CellValueChanged
        /// return early while it is set.
        /// </summary>
        private bool bIgnoreChanges;
        /// <summary>
        /// Cell being written by Paste, kept so OnPaste_InvalidValueException can name the column
        /// and row in its message; it is reset to null after the paste loop.
        /// </summary>
        private GridColumn pasteColumn;
        private int pasteRow;
        /// <summary>
        /// Makes only the first invalid value of one paste show a message box.
        /// </summary>
        private bool bPasteFirstError;
        /// <summary>
        /// Set when the user answers Yes to the paste error box; the paste loop then stops at the
        /// next check.
        /// </summary>
        private bool bPasteAbort;
        /// <summary>
        /// Created on first use in CustomDrawRowIndicator and reused; it right-aligns the row
        /// numbers.
        /// </summary>
        private StringFormat indicatorFormat;
        /// <summary>
        /// Currently open find/replace form; OnReplaceFormClose clears it.
        /// </summary>
        private ReplaceForm replaceForm;

        #endregion

        #region Properties

        /// <summary>
        /// Set by LoadConditions and may be null, in which case the grid is disabled and editing
        /// methods return early.
        /// </summary>
        public SnapshotProfile Profile { get; set; }
        /// <summary>
        /// After LoadConditions this is never null: an empty list takes the place of a missing
        /// profile.
        /// </summary>
        public BindingList<SnapshotCondition> Conditions { get; private set; }

        /// <summary>
        /// Write-only: builds an IO configuration from the given config and hands it to the shared
        /// variable editor.
        /// </summary>
        public IConfig Config
        {
            set
            {
                CIoConfig ioConfig = value.CreateConfiguration();
                variableRepositoryItem.Config = ioConfig;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// InitializeComponent must run first because it creates gridConditions and the columns
        /// that the variable editor is then registered with and assigned to.
        /// </summary>
        public SnapshotConditionTableControl(InspectraEditableSnapshotTableControl editableTableControl)
        {
            this.editableTableControl = editableTableControl;

            InitializeComponent();

            variableRepositoryItem = new RepositoryItemVariableGridEdit();
            variableRepositoryItem.UsePopupFormWidth = true;
            variableRepositoryItem.PopupFormWidth = 400;
            gridConditions.RepositoryItems.Add(variableRepositoryItem);

            colMin.ColumnEdit = variableRepositoryItem;
            colMax.ColumnEdit = variableRepositoryItem;
            colStd.ColumnEdit = variableRepositoryItem;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Binds a profile, or an empty list for null, to the grid; the grid is enabled only for a
        /// non-null profile that is not read-only. The sidebar buttons are then recomputed for the
        /// new data.
        /// </summary>
        public void LoadConditions(SnapshotProfile profile)
        {
            Profile = profile;
            Conditions = Profile?.Conditions ?? new BindingList<SnapshotCondition>();
            gridConditions.Enabled = Profile != null && !Profile.IsReadOnly;
            gridConditions.DataSource = Conditions;
            gridConditions.RefreshDataSource();

            UpdateSideBarButtons();
        }

        #endregion

        #region Sidebar buttons related

        private void UpdateSideBarButtons()
        {
            if (bIgnoreChanges)
                return;

            // Passes move up, move down and delete availability, in that order, to the owner.
            editableTableControl.UpdateButtons(CanMove(false), CanMove(true), CanDelete(), false);
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Drops the new-item row and invalid handles and sorts ascending; MoveRows, CanMove and
        /// DeleteSelected rely on that order. For example, a selection of 5, the new-item row and 2
        /// gives [2, 5].
        /// </summary>
        private int[] GetSelectedRows()
        {
            return viewConditions.GetSelectedRows()
                .Where(el => el != GridControl.NewItemRowHandle && el != GridControl.InvalidRowHandle)
                .OrderBy(el => el)
                .ToArray();
        }

        /// <summary>
        /// Refreshes placeholders after each user edit; skipped during bulk operations and when the
        /// grid is disabled.
        /// </summary>
        private void gridViewConditions_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (bIgnoreChanges)
                return;

            if (!gridConditions.Enabled)
                return;

            Profile.ForceUpdatePlaceholders();
        }

        /// <summary>
        /// A click on a data cell closes any open editor and posts the current row, so a pending
        /// edit is committed before focus moves on.
        /// </summary>
        private void gridViewConditions_MouseDown(object sender, MouseEventArgs e)
        {
            GridView view = sender as GridView;
            if (view == null)
                return;

            if (view.CalcHitInfo(e.X, e.Y).HitTest == GridHitTest.RowCell)
            {
                view.CloseEditor();
                view.UpdateCurrentRow();
            }
        }

        /// <summary>
        /// Draws the zero-based row handle, right-aligned, 4 pixels in from the right edge and 2
        /// pixels down; row 0 shows "0". Negative handles such as the new-item row keep the default
        /// drawing.
        /// </summary>
        private void gridViewConditions_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            if (!(sender is GridView))
                return;

            if (e.RowHandle < 0)
                return;

            // Clears the default text and image so the painter draws only the indicator
            // background.
            e.Info.DisplayText = null;
            e.Info.ImageIndex = -1;
            e.Painter.DrawObject(e.Info);

            if (indicatorFormat == null)
            {
                indicatorFormat = new StringFormat();
                indicatorFormat.Alignment = StringAlignment.Far;
            }

            var rData = new Rectangle(
                e.Bounds.Left, e.Bounds.Top + 2, e.Bounds.Width - 4, e.Bounds.Height);
            e.Appearance.DrawString(e.Cache, e.RowHandle.ToString(), rData, indicatorFormat);

            e.Handled = true;
        }

        private void gridViewConditions_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            UpdateSideBarButtons();
        }

        private void gridViewConditions_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            UpdateSideBarButtons();
        }

        /// <summary>
        /// Ctrl+C copies the selected rows only; Ctrl+V pastes from the first visible column, and
        /// only when the view is editable. Both act only while the view is in its default state,
        /// that is, not while a cell is being edited.
        /// </summary>
        private void gridConditions_ProcessGridKey(object sender, KeyEventArgs e)
        {
            GridView view = sender as GridView;
            if (view != null && view.IsDefaultState)
            {
                if (e.KeyData == (Keys.C | Keys.Control))
                {
                    Copy(true);
                    e.Handled = true;
                }
                else if (e.KeyData == (Keys.V | Keys.Control))
                {
                    if (!view.OptionsBehavior.Editable)
                        return;
                    view.FocusedColumn = view.GetVisibleColumn(0);
                    Paste(false);
                    e.Handled = true;
                }
            }
        }
        #endregion

        #region Copy-Paste
        public bool CanCopy()
        {
            return Conditions.Count > 0;
        }

        /// <summary>
        /// Needs an editable profile and text data on the clipboard.
        /// </summary>
        public bool CanPaste()
        {
            if (Profile == null || Profile.IsReadOnly)
                return false;

            IDataObject dataObj = Clipboard.GetDataObject();
            return dataObj?.GetDataPresent(DataFormats.Text) ?? false;
        }

        /// <summary>
        /// Copies every row, unlike Ctrl+C and the context menu, which copy the selection.
        /// </summary>
        public void Copy()
        {
            Copy(false);
        }

        /// <summary>
        /// Starts at the focused column, unlike Ctrl+V and the context menu, which start at the
        /// first visible column.
        /// </summary>
        public void Paste()
        {
            Paste(true);
        }

        /// <summary>
        /// Collects columns by visible index from startIdx; indexes past the last visible column
        /// give null and are skipped, so the list is in display order.
        /// </summary>
        private List<GridColumn> GetVisibleColumns(int startIdx = 0)
        {
            List<GridColumn> lstColumns = new List<GridColumn>();

            for (int i = startIdx; i < viewConditions.Columns.Count; i++)
            {
                var column = viewConditions.GetVisibleColumn(i);
                if (column != null)
                    lstColumns.Add(column);
            }
            return lstColumns;
        }

        /// <summary>
        /// Closes the editor first so a value being typed is included. Doubles use the invariant
        /// culture and null becomes empty text, so the values "A", 1.5 and null give "A\t1.5\t".
        /// Clipboard failures are ignored, and the data stays on the clipboard after the program
        /// exits.
        /// </summary>
        private void Copy(bool bSelectedOnly)
        {
            viewConditions.CloseEditor();

            IEnumerable<int> rows;
            if (bSelectedOnly)
                rows = GetSelectedRows();
            else
                rows = Enumerable.Range(0, Conditions.Count);

            var columns = GetVisibleColumns();

            StringBuilder sbData = new StringBuilder();
            foreach (int row in rows)
            {
                for (int i = 0; i < columns.Count; i++)
                {
                    object val = viewConditions.GetRowCellValue(row, columns[i]);

                    string strVal = val is double d
                        ? d.ToString(CultureInfo.InvariantCulture)
                        : val?.ToString();

                    if (i != 0) sbData.Append("\t");
                    sbData.Append(strVal);
                }
                sbData.Append("\r\n");
            }

            try
            {
                Clipboard.SetDataObject(new DataObject(sbData.ToString()), true);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Only the first error of a paste shows a box; the grid's update lock is released around
        /// it so the dialog can show, then taken again. The row reads as the "new row" text for
        /// negative handles. Answering Yes sets bPasteAbort.
        /// </summary>
        private void OnPaste_InvalidValueException(object sender, InvalidValueExceptionEventArgs e)
        {
            if (bPasteFirstError)
            {
                bPasteFirstError = false;

                if (pasteColumn != null)
                {
                    string sRow = (pasteRow < 0)
                        ? Resources.NewRow
                        : pasteRow.ToString();
                    gridConditions.EndUpdate();
                    bPasteAbort = MessageBox.Show(
                        this,
                        string.Format(Resources.SignalGridPasteError, pasteColumn.Caption, sRow, e.Value?.ToString() ?? "NULL", e.ErrorText),
                        "",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes;
                    gridConditions.BeginUpdate();
                }
            }
            // don't show an error message box, we use the MessageBox in the bPasteFirstError code
            e.ExceptionMode = ExceptionMode.NoAction;
        }

        /// <summary>
        /// With bStartOnSelColumn, the first clipboard field goes to the focused column: focused on
        /// min, the line "a\tb" sets min to "a" and max to "b". Each line fills one row, starting
        /// at the focused row. The loop stops at an empty line, the end of the text, an abort or
        /// when no next row exists.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void Paste(bool bStartOnSelColumn)
        {
            if (Profile == null || Profile.IsReadOnly)
                return;

            // retrieve the clipboard data
            IDataObject dataObj = Clipboard.GetDataObject();
            if (dataObj == null)
                return;

            // check if it is in text format
            if (!dataObj.GetDataPresent(DataFormats.Text))
                return;

            // retrieve data as string
            if (!(dataObj.GetData(DataFormats.Text) is string str))
                return;

            // be sure we have an active row
            if (viewConditions.FocusedRowHandle == GridControl.InvalidRowHandle)
                viewConditions.MoveFirst();
            int currRowHnd = viewConditions.FocusedRowHandle;

            // start at the focused column if requested
            int startIdx = 0;
            if (bStartOnSelColumn && viewConditions.FocusedColumn != null)
                startIdx = viewConditions.FocusedColumn.VisibleIndex;

            // Visible columns from the start column onward; with none, nothing is pasted.
            List<GridColumn> colToPaste = GetVisibleColumns(startIdx);

            if (colToPaste.Count == 0)
                return;

            // Mutes change handling and hooks error reporting before any cell is written; both are
            // undone on every exit path after this point.
            bIgnoreChanges = true;
            viewConditions.InvalidValueException += OnPaste_InvalidValueException;

            bPasteAbort = false;
            bPasteFirstError = true;

            viewConditions.BeginUpdate();

            bool bCreatedRow = false;

            using (StringReader sr = new StringReader(str))
            {
                string strLine = sr.ReadLine();

                while (strLine?.Length > 0)
                {
                    // When the line targets the new-item row, a real row is added first so the
                    // values have somewhere to go.
                    if (viewConditions.IsNewItemRow(currRowHnd))
                    {
                        viewConditions.AddNewRow();
                        bCreatedRow = true;
                    }

                    // split the line on tabs
                    string[] values = strLine.Split('\t');

                    // go through all columns which will be used in the paste operation
                    foreach (GridColumn col in colToPaste)
                    {
                        // Maps a column to its clipboard field by offset from the start column;
                        // extra fields are ignored, and a short line leaves the remaining cells
                        // unchanged.
                        int iValuesIdx = col.VisibleIndex - startIdx;

                        // check if the clipboard still has data for this column
                        if (iValuesIdx < values.Length)
                        {
                            try
                            {
                                // Recorded before the write so the error handler reports this
                                // cell.
                                pasteRow = currRowHnd;
                                pasteColumn = col;

                                // SetRowCellValue() seems to be the most foolproof to set the current edited cell
                                viewConditions.SetRowCellValue(currRowHnd, col, values[iValuesIdx]);
                            }
                            catch (Exception)
                            {
                                // On an exception the paste ends here: the handler is detached,
                                // the flag cleared and the update lock released, but there is no
                                // refresh or placeholder update.
                                viewConditions.InvalidValueException -= OnPaste_InvalidValueException;
                                bIgnoreChanges = false;
                                viewConditions.EndUpdate();

                                // exception in SetCellValue()? it will call the InvalidValueException. the only way to stop the SetCellValue operation
                                return;
                            }

                            if (bPasteAbort)
                                break;
                        }
                    }

                    if (bPasteAbort)
                        break;

                    // step to the next row in grid
                    viewConditions.MoveNext();
                    currRowHnd = viewConditions.FocusedRowHandle;

                    // stop when there is no further row
                    if (currRowHnd == GridControl.InvalidRowHandle)
                        break;

                    strLine = sr.ReadLine();
                }
            }

            viewConditions.InvalidValueException -= OnPaste_InvalidValueException;
            pasteColumn = null;

            // After adding rows, moving focus away and back commits the last added row.
            if (bCreatedRow)
            {
                viewConditions.MovePrev();
                viewConditions.MoveNext();
            }

            // Refresh, unmute and update buttons and placeholders once for the whole paste, then
            // release the update lock.
            gridConditions.RefreshDataSource();

            bIgnoreChanges = false;
            UpdateSideBarButtons();

            Profile.ForceUpdatePlaceholders();

            viewConditions.EndUpdate();
        }
        #endregion

        #region Context Menu
        /// <summary>
        /// Fills the row context menu only. Move and delete items appear when allowed, find/replace
        /// always appears and starts a group if items precede it, copy needs a click on a data row,
        /// and paste needs CanPaste.
        /// </summary>
        private void gridViewConditions_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            if (e.MenuType == GridMenuType.Row)
            {
                if (CanMove(false))
                    e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(Resources.MoveUp, contextMenu_MoveUp, qualelia.Icons.Gui.Standard.Images.ArrowUp(16)));
                if (CanMove(true))
                    e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(Resources.MoveDown, contextMenu_MoveDown, qualelia.Icons.Gui.Standard.Images.ArrowDown(16)));
                if (CanDelete())
                    e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem(Resources.Delete, contextMenu_Delete, qualelia.Icons.Gui.Standard.Images.Delete(16)));

                var menuFind = new DevExpress.Utils.Menu.DXMenuItem(Resources.GridFindReplace, contextMenu_OnReplace, Resources.replace16);
                menuFind.BeginGroup = e.Menu.Items.Count > 0;
                e.Menu.Items.Add(menuFind);

                if (e.HitInfo.RowHandle >= 0)
                    e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("&" + Resources.CopyConditions, contextMenu_CopyRows, qualelia.Icons.Gui.Standard.Images.Copy(16)));
                if (CanPaste())
                    e.Menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("&" + Resources.Paste, contextMenu_PasteRows, qualelia.Icons.Gui.Standard.Images.Paste(16)));
            }
        }

        private void contextMenu_MoveUp(object sender, EventArgs args)
        {
            MoveUp();
        }

        private void contextMenu_MoveDown(object sender, EventArgs args)
        {
            MoveDown();
        }

        private void contextMenu_Delete(object sender, EventArgs args)
        {
            DeleteSelected();
        }

        private void contextMenu_CopyRows(object sender, EventArgs e)
        {
            Copy(true);
        }

        private void contextMenu_PasteRows(object sender, EventArgs e)
        {
            Paste(false);
        }

        /// <summary>
        /// Opens a modeless find/replace form owned by the parent form and centered on it: a parent
        /// at (100,100) sized 800x600 puts a 400x200 form at (400,300).
        /// </summary>
        private void contextMenu_OnReplace(object sender, EventArgs e)
        {
            replaceForm = new ReplaceForm(viewConditions, null);
            replaceForm.FormClosing += OnReplaceFormClose; // must release reference
            ParentForm.AddOwnedForm(replaceForm);
            Point p = ParentForm.Location;
            Size s = ParentForm.Size;
            replaceForm.Location = new Point(p.X + s.Width / 2 - replaceForm.Width / 2,
                p.Y + s.Height / 2 - replaceForm.Height / 2);
            replaceForm.Show();
        }

        /// <summary>
        /// Undoes the ownership and handler from contextMenu_OnReplace, disposes the form and
        /// clears the field only if it is the current form, then returns focus to the parent form.
        /// </summary>
        private void OnReplaceFormClose(object sender, CancelEventArgs e)
        {
            var closingForm = (Form)sender;
            ParentForm.RemoveOwnedForm(closingForm);
            closingForm.FormClosing -= OnReplaceFormClose;
            closingForm.Dispose();
            if (replaceForm == closingForm)
                replaceForm = null;
            ParentForm.Activate();
        }

        /// <summary>
        /// Down needs the last selected index below the last condition, and up needs the first
        /// above zero. With 3 conditions and selection [1, 2], down is false (2 is the last index)
        /// and up is true.
        /// </summary>
        private bool CanMove(bool bDown)
        {
            if (Profile == null || Profile.IsReadOnly)
                return false;

            int[] rows = GetSelectedRows();
            if (rows.Length == 0)
                return false;

            return bDown ? rows[rows.Length - 1] < (Conditions.Count - 1) : rows[0] > 0;
        }

        /// <summary>
        /// Moves the selected rows one step as a block by removing each row and reinserting it next
        /// to its old place. Down runs from the bottom so a row never swaps with a selected row
        /// that has not moved yet: [1, 2] moves 2 to 3, then 1 to 2. The selection is then rebuilt
        /// at the new indexes and the focus shifted by one.
        /// </summary>
        private void MoveRows(bool bDown)
        {
            if (!gridConditions.Enabled)
                return;

            int[] rows = GetSelectedRows();
            int focusedHandle = viewConditions.FocusedRowHandle;

            if (bDown)
            {
                if (rows[rows.Length - 1] >= (Conditions.Count - 1))
                    return;

                for (int i = rows.Length - 1; i >= 0; i--)
                {
                    int iIdx = rows[i];
                    var el = Conditions[iIdx];

                    Conditions.RemoveAt(iIdx);
                    Conditions.Insert(iIdx + 1, el);

                    rows[i]++;
                }

                focusedHandle++;
            }
            else
            {
                if (rows[0] <= 0)
                    return;

                for (int i = 0; i < rows.Length; i++)
                {
                    int iIdx = rows[i];
                    var el = Conditions[iIdx];

                    Conditions.RemoveAt(iIdx);
                    Conditions.Insert(iIdx - 1, el);

                    rows[i]--;
                }

                focusedHandle--;
            }

            // Restore the selection
            viewConditions.ClearSelection();
            viewConditions.FocusedRowHandle = focusedHandle;

            foreach (int row in rows)
                viewConditions.SelectRow(row);

            viewConditions.Focus();

            UpdateSideBarButtons();
            Profile.ForceUpdatePlaceholders();
        }

        public void MoveUp()
        {
            MoveRows(false);
        }

        public void MoveDown()
        {
            MoveRows(true);
        }

        private bool CanDelete()
        {
            return Profile != null && !Profile.IsReadOnly &&
                GetSelectedRows().Length != 0;
        }

        /// <summary>
        /// Removes from the highest index down so the lower indexes stay valid: [1, 3] removes 3,
        /// then 1. Buttons and placeholders are updated once afterwards.
        /// </summary>
        public void DeleteSelected()
        {
            int[] iRows = GetSelectedRows();
            if (iRows.Length == 0)
                return;

            bIgnoreChanges = true;

            for (int i = iRows.Length - 1; i >= 0; i--)
                Conditions.RemoveAt(iRows[i]);

            bIgnoreChanges = false;
            UpdateSideBarButtons();

            Profile.ForceUpdatePlaceholders();
        }

        #endregion
    }
}
