/*
 * Shows the signals of one mapping profile in an editable grid, where each row is a MappingSignal
 * whose Nr is kept equal to its position in the list. LoadProfile binds the list and enables the
 * grid. After that, edits, paste, move and delete all change that same BindingList, then refresh
 * the new-item row, the external buttons and raise Changed. The bIgnoreChanges flag is raised
 * around bulk edits so per-cell and selection events do not trigger updates or Changed mid-way;
 * one update runs at the end instead. InitAfterConfigIsAvailable, SetNewItemAtBottom and
 * LoadProfile together decide whether rows can be edited or appended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Standard = qualelia.Icons.Gui.Standard;
using cytaRio.Shared.Common;
using cytaRio.Shared.Common.Profiles;
using cytaRio.QuadaRo.Common.Controls.Grid;
using cytaRio.QuadaRo.Controls.Grid;
using cytaRio.QuadaRo.Inspectra.Controls;
using cytaRio.QuadaRo.SignalTree;
using cytaRio.QuadaRo.Units;
using cytaRio.Shared.Units;
using DevExpress.XtraEditors;
using DevExpress.Utils.Menu;
using cytaRio.QuadaRo.Properties;


namespace cytaRio.QuadaRo.Profiles.SignalMapper
{
    /// <summary>
    /// User control wrapping a grid view of MappingSignal rows. Sorting, grouping and filtering are
    /// switched off in the designer, so a row handle equals the row's index in Signals, and move,
    /// delete and the row indicator all rely on that.
    /// </summary>
    public class SignalMapperProfileGrid : UserControl, ICopyPasteHandler
    {
        /// <summary>
        /// Optional owner whose buttons mirror the move and delete state; when null, button updates
        /// are skipped.
        /// </summary>
        private readonly SignalMapperProfileTableControl editableTableControl;
        /// <summary>
        /// Analog tables show the unit and type columns; digital tables hide them and give new rows
        /// the Digital type.
        /// </summary>
        private readonly ComputationTableType tableType;

        /// <summary>
        /// Raised while paste or delete changes many rows, so CellValueChanged, FocusedRowChanged
        /// and SelectionChanged do nothing until the bulk edit finishes.
        /// </summary>
        private bool bIgnoreChanges;

        /// <summary>
        /// Currently open find/replace window, cleared again when that same window closes.
        /// </summary>
        private ReplaceForm replaceForm;
        /// <summary>
        /// Set by Ctrl+V and consumed by the next ShownEditor, which closes an editor opened as a
        /// side effect of the key press.
        /// </summary>
        private bool bPastedViaKeyboard;

        /// <summary>
        /// Whether the context menu offers edit actions; set by InitAfterConfigIsAvailable.
        /// </summary>
        private bool bEditable;
        /// <summary>
        /// Starts false, so the constructor's SetNewRowVisibility call hides the new-item row until
        /// SetNewItemAtBottom(true) is called.
        /// </summary>
        private bool bNewItemAtBottomAllowed;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="editableTableControl">Editable table control</param>
        /// <param name="tableType">table type: digital or analog</param>
        public SignalMapperProfileGrid(SignalMapperProfileTableControl editableTableControl = null, ComputationTableType tableType = ComputationTableType.Analog)
        {
            // The designer creates the columns used below, so it must run before they are touched.
            InitializeComponent();

            this.editableTableControl = editableTableControl;
            this.tableType = tableType;

            // Analog tables get a read-only combo box for the type column, limited to Analog and
            // Text; Digital is never offered here.
            if (tableType == ComputationTableType.Analog)
            {
                colUnit.Visible = true;
                colType.Visible = true;

                RepositoryItemComboBox typeCol = new RepositoryItemComboBox();
                typeCol.Items.Add(MappingSignalType.Analog);
                typeCol.Items.Add(MappingSignalType.Text);
                typeCol.Appearance.TextOptions.HAlignment = HorzAlignment.Near;

                // With two items, DropDownRows is 2, so the list opens without a scrollbar.
                typeCol.DropDownRows   = typeCol.Items.Count;                
                typeCol.TextEditStyle  = TextEditStyles.DisableTextEditor;

                // Shows the enum's display name in the cell, and an empty string for a null value.
                typeCol.CustomDisplayText += (s, e) =>
                                             {
                    e.DisplayText = (e.Value == null) ? 
                        string.Empty : 
                        ((MappingSignalType)e.Value).ToDisplayName();
                };

                // Same mapping as the cell text, applied to the entries of the open dropdown list.
                typeCol.CustomItemDisplayText += (s, e) =>
                                                 {
                    e.DisplayText = (e.Value == null) ? 
                        string.Empty : 
                        ((MappingSignalType)e.Value).ToDisplayName();
                };

                // Registering the item with the grid control lets the column use it as its editor.
                gridControl.RepositoryItems.Add(typeCol);

                colType.ColumnEdit = typeCol;
            }
            else
            {
                colUnit.Visible = false;
                colType.Visible = false;
            }

            // Applies the initial new-row rule; with bNewItemAtBottomAllowed still false this
            // hides the row.
            SetNewRowVisibility();
        }

        /// <summary>
        /// Occurs when something is changed.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Gets the signals.
        /// </summary>
        public BindingList<MappingSignal> Signals
        {
            // Null until LoadProfile has bound a BindingList, so callers that use it check Profile
            // first.
            get => gridControl.DataSource as BindingList<MappingSignal>;
        }

        /// <summary>
        /// Gets or sets the profile.
        /// </summary>
        public SignalMapperProfile Profile { get; set; }

        /// <summary>
        /// Sets whether the new item row may be used and updates its visibility.
        /// </summary>
        /// <param name="bNewItemAtBottomAllowed">If true, the new item row can be used.</param>
        public void SetNewItemAtBottom(bool bNewItemAtBottomAllowed)
        {
            // Stores the permission and reapplies the visibility rule, which also takes the signal
            // limit into account.
            this.bNewItemAtBottomAllowed = bNewItemAtBottomAllowed;
            SetNewRowVisibility();
        }

        /// <summary>
        /// Initializes the control. Must be called after the IConfig object is completely initialized!
        /// </summary>
        /// <param name="ioConfig"></param>
        public void InitAfterConfigIsAvailable(IConfig ioConfig, bool bEditable)
        {
            // Read-only mode locks every column. Editable mode shows the new-item row at once, but
            // the next SetNewRowVisibility call can hide it again.
            this.bEditable = bEditable;
            if (!bEditable)
            {
                // disallow editing if we are unable to apply the changes to config
                foreach (GridColumn col in view.Columns)
                    col.OptionsColumn.AllowEdit = false;
            }
            else
            {
                view.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
            }
        }

        /// <summary>
        /// Loads the list of signals.
        /// </summary>
        /// <param name="profile">Currently selected profile</param>
        /// <param name="signals">The signals from the profile</param>
        public void LoadProfile(SignalMapperProfile profile, IList<MappingSignal> signals)
        {
            // With no profile, an empty list is bound and the grid is disabled. Otherwise the
            // BindingList wraps the caller's list, so grid edits land in that list.
            Profile = profile;
            if (profile != null)
                gridControl.DataSource = new BindingList<MappingSignal>(signals);
            else
                gridControl.DataSource = new BindingList<MappingSignal>();

            gridControl.RefreshDataSource();
            gridControl.Enabled = profile != null;
            // Recomputes the buttons and new-row visibility for the new data, since the selection
            // and row count have changed.
            UpdateExternalButtons();
            SetNewRowVisibility();
        }

        /// <summary>
        /// Reloads the profile.
        /// </summary>
        public void ReloadProfile()
        {
            // Rebinds the current list under the current profile, so the rows stay the same and
            // the grid and buttons refresh.
            LoadProfile(Profile, Signals);
        }

        /// <summary>
        /// Closes the editor.
        /// </summary>
        public void CloseEditor()
        {
            // Commits a value still held in an open cell editor to the bound signal.
            view.CloseEditor();
        }

        /// <summary>
        /// Fires the changed event.
        /// </summary>
        private void FireChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns selected data-row handles in ascending order, without the new-item row or the
        /// invalid handle. Callers use the first entry as the top of the selection and the last as
        /// the bottom.
        /// </summary>
        private int[] GetSelectedRows()
        {
            return view.GetSelectedRows().Where(el => el != DevExpress.XtraGrid.GridControl.NewItemRowHandle
                && el != DevExpress.XtraGrid.GridControl.InvalidRowHandle).OrderBy(el => el).ToArray();
        }


        /// <summary>
        /// Decides whether to show or hide the NewItemRow.
        /// </summary>
        private void SetNewRowVisibility()
        {
            // When appending is not allowed, the row stays hidden whatever the count is.
            if (!bNewItemAtBottomAllowed)
            {
                view.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
                return;
            }

            // new item row should be hidden when the signals count is too high

            if (Profile != null && Signals.Count >= GetMaxNrSignals())
                view.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
            else
                view.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
        }

        /// <summary>
        /// Upper limit on signals per profile: 512 * 1024 = 524288.
        /// </summary>
        private static int GetMaxNrSignals()
        {
            return 512 * 1024;
        }

        /// <summary>
        /// Updates the activation of external buttons.
        /// </summary>
        private void UpdateExternalButtons()
        {
            // Passes whether the selection can move up, move down and be deleted.
            if (editableTableControl != null)
                editableTableControl.UpdateButtons(CanMove(false), CanMove(true), CanDelete(), false);
        }

        /// <summary>
        /// Sets the unit editor for this grid.
        /// </summary>
        /// <param name="unitTable"></param>
        public void UpdateUnitEditor(UnitTable unitTable)
        {
            // Without a unit table, or with its unit system disabled, units are plain text.
            // Otherwise a unit combo box built from the table is used.
            if (unitTable == null || !unitTable.UnitSystemEnabled)
                colUnit.ColumnEdit = repositoryItemTextEdit1;
            else
                colUnit.ColumnEdit = new RepositoryItemUnitComboBox(unitTable);
        }

        #region Grid events
        /// <summary>
        /// Updates the buttons on focus change.
        /// </summary>
        private void view_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Posted with BeginInvoke so the buttons are recomputed after the focus change has
            // finished and the selection reflects it.
            if (!bIgnoreChanges)
                BeginInvoke(new Action(UpdateExternalButtons));
        }

        /// <summary>
        /// Closes the editor when the name column is focused.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_LostFocus(object sender, EventArgs e)
        {
            // Leaving the grid while the name cell is open commits the typed name to the row.
            if (view.FocusedColumn == colName)
                view.CloseEditor();
        }

        /// <summary>
        /// Updates the buttons on selection change.
        /// </summary>
        private void view_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            if (!bIgnoreChanges)
                UpdateExternalButtons();
        }

        /// <summary>
        /// Fires the changed event.
        /// </summary>
        private void view_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Skipped during paste and delete, which raise one Changed themselves when done.
            if (bIgnoreChanges)
                return;

            if (Profile == null)
                return;

            // Redraws the edited row before telling listeners about the change.
            view.RefreshRow(e.RowHandle);
            FireChanged();
        }

        /// <summary>
        /// Shown editor.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_ShownEditor(object sender, EventArgs e)
        {
            GridView gridView = sender as GridView;

            if (gridView == null)
                return;

            // After a Ctrl+V paste, an editor that opens is discarded once: the pending row edit
            // is cancelled and the flag is reset, so later editors open normally.
            if (bPastedViaKeyboard)
            {
                // if paste via keyboard, cancel update of row and close editor
                bPastedViaKeyboard = false;
                gridView.CancelUpdateCurrentRow();
                gridView.CloseEditor();
                return;
            }

            // When a left click opened the editor, its mouse-up is hooked so the whole text is
            // selected after the click has placed the caret.
            if ((Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left)
                gridView.ActiveEditor.MouseUp += ActiveEditor_MouseUp;
        }

        /// <summary>
        /// Mouse up on active editor (text box or combobox).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ActiveEditor_MouseUp(object sender, MouseEventArgs e)
        {
            // Unhooks itself before selecting, so the select-all happens only for the click that
            // opened the editor.
            Control tb = sender as BaseEdit;
            if (tb == null)
                return;

            // stop catching MouseUp
            tb.MouseUp -= ActiveEditor_MouseUp;
            (tb as BaseEdit)?.SelectAll();
        }

        /// <summary>
        /// Custom row indicator.
        /// Changes the text at the indicator panel to show the signal number.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void view_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            // Skips indicator cells outside the area being repainted.
            if (!e.Graphics.ClipBounds.IntersectsWith(e.Bounds))
                return;

            GridView view = sender as GridView;
            if (view == null)
                return;

            // Clears the default text and image and draws only the background, so the signal
            // number can be drawn over it.
            e.Info.DisplayText = null;
            e.Info.ImageIndex = -1;
            e.Painter.DrawObject(e.Info);

            // The new-item row and negative handles keep the empty background without a number.
            if (view.IsNewItemRow(e.RowHandle) || e.RowHandle < 0)
                return;

            var row = view.GetRow(e.RowHandle) as MappingSignal;
            if (row == null)
                return;

            // Text area inset 2 px from the top and 4 px from the right; with Far alignment the
            // number sits right-aligned.
            RectangleF bounds = new RectangleF(
            e.Bounds.Left,
            e.Bounds.Top + 2,
            e.Bounds.Width - 4,
            e.Bounds.Height);

            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Far;

            // Shows the signal's Nr rather than a row count, so the indicator follows the number
            // stored in the signal.
            e.Graphics.DrawString(row.Nr.ToString(),
                e.Appearance.Font,
                e.Appearance.GetForeBrush(e.Cache),
                bounds,
                format);

            // Marks the cell as drawn, so the grid does not paint its default indicator over it.
            e.Handled = true;
        }

        /// <summary>
        /// A new row is added at the end of the grid.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            MappingSignal row = view.GetRow(e.RowHandle) as MappingSignal;
            if (row == null)
                return;

            // Nr takes Signals.Count - 1, the index of the last list entry where the new-item row
            // appends. The type follows the table: Digital tables get Digital, all others Analog.
            row.Nr = Signals.Count - 1;
            row.SignalType = tableType == ComputationTableType.Digital ? MappingSignalType.Digital : MappingSignalType.Analog;
        }

        /// <summary>
        /// Grid mouse down.
        /// Used to end row edit.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_MouseDown(object sender, MouseEventArgs e)
        {
            GridView view = sender as GridView;
            if (view == null)
                return;

            // A click on the empty area below the rows commits the open cell and the current row,
            // including a row being added.
            GridHitInfo hitInfo = view.CalcHitInfo(e.X, e.Y);
            if (hitInfo.HitTest == GridHitTest.EmptyRow)
            {
                view.CloseEditor();
                view.UpdateCurrentRow();
            }
        }

        /// <summary>
        /// Grid mouse up, required for header column editing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_MouseUp(object sender, MouseEventArgs e)
        {
            GridView view = sender as GridView;
            if (view == null)
                return;

            // Only header clicks return a column. Shift changes one flag passed to the name-column
            // handler, and columns other than name and type are ignored.
            GridColumn clicked_column = HeaderClicking.GetSelectedColumn(view, e, true);
            if (clicked_column == null)
                return;

            bool bShift = (ModifierKeys & Keys.Shift) == Keys.Shift;
            if (clicked_column == colName)
                HeaderClicking.HandleNameHeaderClicking(view, view.FocusedRowHandle, clicked_column, !bShift, false);
            else if(clicked_column == colType)
                HeaderClicking.HandleStandardHeaderClicking(view, view.FocusedRowHandle, clicked_column, false, false);

            // Rebinds after the header handlers so cells show the data as it now stands.
            gridControl.RefreshDataSource();  //fixes col datarow mismatching
        }

        /// <summary>
        /// Grid key down (handles the copy and paste shortcuts).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_KeyDown(object sender, KeyEventArgs e)
        {
            GridView view = sender as GridView;
            if (view == null)
                return;

            // Shortcuts are handled only when no cell editor is open, so Ctrl+C and Ctrl+V inside
            // an editor keep their text behaviour.
            if (view.IsDefaultState)
            {
                if (e.KeyData == (Keys.Control | Keys.C))
                {
                    // The keyboard copy takes only the selected rows, unlike the public Copy,
                    // which copies all rows.
                    Copy(true);
                    e.Handled = true;
                }
                else if (e.KeyData == (Keys.Control | Keys.V))
                {
                    // not via Paste() command, only via keyboard!
                    if (!view.OptionsBehavior.Editable)
                        return;

                    // Keyboard paste starts at the first visible column, and the flag closes any
                    // editor the key press opens.
                    view.FocusedColumn = view.GetVisibleColumn(0);
                    bPastedViaKeyboard = true;
                    Paste(false);
                    e.Handled = true;
                }
            }
        }

        #endregion

        #region Copy/paste

        /// <summary>
        /// Returns true when there are signals to copy.
        /// </summary>
        /// <returns></returns>
        public bool CanCopy()
        {
            // Requires a loaded profile and at least one signal.
            return (this.Profile != null && Signals.Count > 0);
        }

        /// <summary>
        /// Test if copy buffer is not empty.
        /// </summary>
        /// <returns></returns>
        public bool CanPaste()
        {
            if (Profile == null)
                return false;

            // do not allow to paste new signal if signals.Count >= maxNrSignals
            if (view.IsNewItemRow(view.FocusedRowHandle) && Signals.Count >= GetMaxNrSignals())
                return false;

            return Clipboard.ContainsText();
        }

        /// <summary>
        /// Copies all.
        /// </summary>
        public void Copy()
        {
            // Copies every row, not only the selection.
            Copy(false);
        }

        /// <summary>
        /// Pastes the contents of the clipboard.
        /// </summary>
        public void Paste()
        {
            // The public paste starts at the focused column; keyboard and context-menu pastes
            // start at the first visible column.
            Paste(true);
        }

        private void Copy(bool bSelectedRows)
        {
            GridCopyPasteHelper.Copy(view, bSelectedRows, null, null);
        }

        private void Paste(bool startOnSelectedCol)
        {
            // Suppresses per-cell change handling for the whole paste; one Changed is raised at
            // the end instead.
            bIgnoreChanges = true;
            
            if (!startOnSelectedCol)
            {
                view.FocusedColumn = view.GetVisibleColumn(0);
            }

            view.BeginUpdate(); // to prevent errors when rows are added while a cell is being edited
            // Passes CanPasteNewRow so the helper can ask before each appended row and stop at the
            // limit.
            GridCopyPasteHelper.Paste(view, null, CanPasteNewRow, null);

            // Rebinds and reapplies the row limit, buttons and Changed once, after all pasted rows
            // are in place.
            gridControl.RefreshDataSource();
            SetNewRowVisibility();
            UpdateExternalButtons();
            FireChanged();

            // The flag is cleared before EndUpdate, so events raised when the update ends are
            // handled normally.
            bIgnoreChanges = false;
            view.EndUpdate();
        }

        /// <summary>
        /// Asks whether a new row can be pasted. Shows a message when the maximum number of signals is reached.
        /// Allows that already added rows remain in the grid.
        /// </summary>
        /// <returns>True when a new row may be added. False when not.</returns>
        private bool CanPasteNewRow()
        {
            // Below the limit a new row may be added; rows pasted before the limit was hit stay in
            // place.
            if (Signals.Count < GetMaxNrSignals())
                return true;

            // Ends the update before the message box so the grid can repaint behind it, then
            // begins it again. This keeps the BeginUpdate/EndUpdate pair in Paste balanced.
            view.EndUpdate();
            MessageBox.Show(this,
                string.Format(Resources.TooManyMappedSignalsInProfile, GetMaxNrSignals()),
                Resources.TooManyMappedSignalsInProfileCaption);
            view.BeginUpdate();
            return false;
        }
        #endregion

        #region Context menu

        /// <summary>
        /// Shows the context menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void view_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            // Only the row menu gets these items. Move, delete, replace and paste need bEditable;
            // copy needs a selected data row.
            if (e.MenuType == GridMenuType.Row)
            {
                if (bEditable && CanMove(false))
                    e.Menu.Items.Add(new DXMenuItem(Resources.MoveUp, contextMenu_MoveUp, Standard.Images.ArrowUp(16)));

                if (bEditable && CanMove(true))
                    e.Menu.Items.Add(new DXMenuItem(Resources.MoveDown, contextMenu_MoveDown, Standard.Images.ArrowDown(16)));

                if (bEditable && CanDelete())
                    e.Menu.Items.Add(new DXMenuItem(Resources.Delete, contextMenu_Delete, Standard.Images.Delete(16)));


                if (bEditable)
                {
                    DXMenuItem replaceMenu = new DXMenuItem(Resources.GridFindReplace, contextMenu_Replace, Properties.Resources.replace16);
                    // The replace item starts a new menu group only when move or delete items come
                    // before it.
                    replaceMenu.BeginGroup = e.Menu.Items.Count > 0;
                    e.Menu.Items.Add(replaceMenu);
                }


                if (GetSelectedRows().Length > 0)
                    e.Menu.Items.Add(new DXMenuItem("&" + Resources.CopySignals, contextMenu_CopyRows, Standard.Images.Copy(16)));
                if (bEditable && CanPaste())
                    e.Menu.Items.Add(new DXMenuItem("&" + Resources.Paste, contextMenu_PasteRows, Standard.Images.Paste(16)));
            }
        }

        /// <summary>
        /// Move value up.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void contextMenu_MoveUp(object sender, EventArgs args)
        {
            MoveUp();
        }

        /// <summary>
        /// Move value down.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void contextMenu_MoveDown(object sender, EventArgs args)
        {
            MoveDown();
        }

        /// <summary>
        /// Delete selected value.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void contextMenu_Delete(object sender, EventArgs args)
        {
            DeleteSelected();
        }

        /// <summary>
        /// Handle copy from context menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void contextMenu_CopyRows(object sender, EventArgs e)
        {
            Copy(true);
        }

        /// <summary>
        /// Handle paste from context menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void contextMenu_PasteRows(object sender, EventArgs e)
        {
            Paste(false);
        }


        /// <summary>
        /// Shows the replace form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void contextMenu_Replace(object sender, EventArgs e)
        {
            // Opens a non-modal replace window for this view, owned by the parent form so it stays
            // on top of it.
            replaceForm = new ReplaceForm(view, null);
            replaceForm.FormClosing += OnReplaceFormClose;
            this.ParentForm.AddOwnedForm(replaceForm);
            Point l = this.ParentForm.Location;
            Size s = this.ParentForm.Size;
            // Centres the window over the parent form. For example, parent at (100, 50) sized
            // 800x600 with a 300x200 window gives (100 + 400 - 150, 50 + 300 - 100) = (350, 250).
            replaceForm.Location = new Point(l.X + (s.Width / 2) - (replaceForm.Width / 2), l.Y + (s.Height / 2) - (replaceForm.Height / 2));
            replaceForm.Show();
        }

        /// <summary>
        /// Detaches and disposes the closing window, then returns focus to the parent form.
        /// </summary>
        private void OnReplaceFormClose(object sender, CancelEventArgs e)
        {
            ReplaceForm form = (ReplaceForm)sender;
            this.ParentForm.RemoveOwnedForm(form);
            form.FormClosing -= OnReplaceFormClose;
            form.Dispose();
            // The field is cleared only if it still points at this window, so a newer window
            // opened meanwhile stays referenced.
            if (replaceForm == form)
                replaceForm = null;

            this.ParentForm.Activate();

        }

        #endregion

        #region Move signals

        /// <summary>
        /// Returns true when the selected signals can be moved.
        /// </summary>
        /// <param name="bDown">Whether to move down</param>
        /// <returns>True when there exists at least one signal and room enough to move.</returns>
        private bool CanMove(bool bDown)
        {
            // Down is limited by the signal limit rather than the current count, because moving
            // the last row down appends a blank signal. For example, a selection ending at index
            // 524287 cannot move down.
            int[] idxs = GetSelectedRows();
            if (idxs.Length == 0)
                return false;

            if (bDown)
                return idxs[idxs.Length - 1] < GetMaxNrSignals() - 1;
            else
                return idxs[0] > 0;
        }

        /// <summary>
        /// Moves the selected signal.
        /// </summary>
        /// <param name="bDown">Whether to move it down</param>
        private void MoveSignals(bool bDown)
        {
            // Ignored without a profile or while the grid is disabled.
            if (Profile == null || !gridControl.Enabled)
                return;

            // Commits any open editor first so its value moves with its row.
            view.CloseEditor();
            int[] rowIndexes = GetSelectedRows();
            int focusedRowHandle = view.FocusedRowHandle;

            if (bDown)
            {
                // Stops when the bottom selected row is already at the last allowed index.
                if (rowIndexes[rowIndexes.Length-1] >= (GetMaxNrSignals() - 1))
                {
                    return;
                }

                // Walks from the bottom up, so each row swaps into a slot already vacated. For
                // example, selection {2, 3} swaps 3 with 4, then 2 with 3, and ends as {3, 4}.
                for (int i = rowIndexes.Length - 1; i >= 0; --i)
                {
                    int idx = rowIndexes[i];
                    // The last signal has nothing below it, so a blank signal with the next Nr and
                    // the table's default type is appended to swap with.
                    if (idx == Signals.Count - 1)
                    {
                        var mappedSignal = new MappingSignal();
                        mappedSignal.Nr = Signals.Count;
                        mappedSignal.SignalType = tableType == ComputationTableType.Digital ? MappingSignalType.Digital : MappingSignalType.Analog;
                        Signals.Add(mappedSignal);
                    }
                    SwitchSignals(Signals, idx, idx + 1);
                    rowIndexes[i]++;
                }
                //increment focused rowhandle when moving down
                focusedRowHandle++;

            }
            else //up
            {
                // Stops when the top selected row is already first.
                if (rowIndexes[0] <= 0)
                {
                    return;
                }

                // Walks from the top down for the same reason. For example, selection {2, 3} swaps
                // 2 with 1, then 3 with 2, and ends as {1, 2}.
                for (int i = 0; i < rowIndexes.Length; ++i)
                {
                    int idx = rowIndexes[i];
                    SwitchSignals(Signals, idx, idx - 1);
                    rowIndexes[i]--;
                }
                //decrement focused rowhandle when moving up
                focusedRowHandle--;
            }
            // Moves focus by one and reselects the shifted indexes, so the same signals stay
            // selected at their new positions.
            view.ClearSelection();
            view.FocusedRowHandle = focusedRowHandle;
            foreach (int i in rowIndexes)
                view.SelectRow(i);
            view.Focus();

            // Appending during a move down can reach the limit, so the new-row rule and buttons
            // are reapplied.
            SetNewRowVisibility();
            UpdateExternalButtons();
            FireChanged();
        }

        /// <summary>
        /// Moves the selected signal up.
        /// </summary>
        public void MoveUp()
        {
            MoveSignals(false);
        }

        /// <summary>
        /// Moves the selected signal down.
        /// </summary>
        public void MoveDown()
        {
            MoveSignals(true);
        }

        /// <summary>
        /// Switches the signals with the specified indexes.
        /// </summary>
        /// <param name="signals">The signals list</param>
        /// <param name="idx1">The first index</param>
        /// <param name="idx2">The second index</param>
        private static void SwitchSignals(IList<MappingSignal> signals, int idx1, int idx2)
        {
            // Indexes outside the list give null, and the swap is then skipped without any change.
            MappingSignal s1 = (idx1 >= 0 && idx1 < signals.Count) ? signals[idx1] : null;
            MappingSignal s2 = (idx2 >= 0 && idx2 < signals.Count) ? signals[idx2] : null;
            if (s1 == null || s2 == null)
                return;

            // Swaps the Nr values as well as the positions, so each Nr keeps matching its new
            // index.
            s1.Nr = idx2;
            s2.Nr = idx1;
                
            signals[idx2] = s1;
            signals[idx1] = s2;
        }

        #endregion

        #region Delete

        /// <summary>
        /// Returns true when one or more signals are selected.
        /// </summary>
        /// <returns></returns>
        private bool CanDelete()
        {
            // Any selected data row can be deleted; the new-item row is already excluded.
            int[] cols = GetSelectedRows();
            return (cols.Length > 0);
        }

        /// <summary>
        /// Deletes all selected signals in the list.
        /// </summary>
        public void DeleteSelected()
        {
            int[] selected = GetSelectedRows();
            if (selected.Length <= 0)
                return;

            Array.Sort(selected);

            // Leaves the list untouched if the highest selected index is past the end of the list.
            if (selected[selected.Length - 1] >= Signals.Count)
                return;

            // Suppresses focus and selection handling while rows are removed; buttons are updated
            // once afterwards.
            bIgnoreChanges = true;

            // Removes from the highest index down, so each removal leaves the lower indexes still
            // to remove unchanged. For example, {1, 3} removes 3 and then 1.
            for (int i = selected.Length - 1; i >= 0; --i)
                Signals.RemoveAt(selected[i]);

            // Renumbers only from the lowest removed index onward, since rows before it kept their
            // positions. For example, removing 1 and 3 from five signals sets Nr 1 and 2 on the
            // former rows 2 and 4.
            for (int i = selected[0]; i < Signals.Count; ++i)
                Signals[i].Nr = i;

            bIgnoreChanges = false;

            SetNewRowVisibility();
            UpdateExternalButtons();
            FireChanged();
        }

        #endregion



        /// <summary>
        /// Disposes the designer's component container when it exists, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalMapperProfileGrid));
            DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
            this.gridControl = new cytaRio.QuadaRo.Common.Controls.Grid.GridControl2();
            this.view = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.colUnit = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colComm1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colComm2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colType = new DevExpress.XtraGrid.Columns.GridColumn();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.view)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControl
            // 
            resources.ApplyResources(this.gridControl, "gridControl");
            gridLevelNode1.RelationName = "Level1";
            this.gridControl.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1});
            this.gridControl.MainView = this.view;
            this.gridControl.Name = "gridControl";
            this.gridControl.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1});
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.view});
            // 
            // view
            // 
            this.view.Appearance.EvenRow.BackColor = System.Drawing.Color.PaleGreen;
            this.view.Appearance.EvenRow.Options.UseBackColor = true;
            this.view.Appearance.OddRow.BackColor = System.Drawing.Color.Gainsboro;
            this.view.Appearance.OddRow.Options.UseBackColor = true;
            this.view.Appearance.Row.BackColor = System.Drawing.Color.Gainsboro;
            this.view.Appearance.Row.Options.UseBackColor = true;
            this.view.Appearance.Row.Options.UseTextOptions = true;
            this.view.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.view.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colName,
            this.colUnit,
            this.colComm1,
            this.colComm2,
            this.colType});
            this.view.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.view.GridControl = this.gridControl;
            this.view.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Never;
            this.view.IndicatorWidth = 35;
            this.view.Name = "view";
            this.view.OptionsBehavior.AutoPopulateColumns = false;
            this.view.OptionsBehavior.AutoUpdateTotalSummary = false;
            this.view.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.MouseDown;
            this.view.OptionsBehavior.KeepGroupExpandedOnSorting = false;
            this.view.OptionsCustomization.AllowColumnMoving = false;
            this.view.OptionsCustomization.AllowFilter = false;
            this.view.OptionsCustomization.AllowGroup = false;
            this.view.OptionsCustomization.AllowSort = false;
            this.view.OptionsDetail.AllowZoomDetail = false;
            this.view.OptionsDetail.EnableMasterViewMode = false;
            this.view.OptionsMenu.EnableColumnMenu = false;
            this.view.OptionsMenu.EnableFooterMenu = false;
            this.view.OptionsMenu.EnableGroupPanelMenu = false;
            this.view.OptionsNavigation.EnterMoveNextColumn = true;
            this.view.OptionsPrint.AutoWidth = false;
            this.view.OptionsPrint.ExpandAllGroups = false;
            this.view.OptionsPrint.PrintFooter = false;
            this.view.OptionsPrint.PrintGroupFooter = false;
            this.view.OptionsPrint.PrintHeader = false;
            this.view.OptionsPrint.PrintHorzLines = false;
            this.view.OptionsPrint.PrintVertLines = false;
            this.view.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.view.OptionsSelection.EnableAppearanceHideSelection = false;
            this.view.OptionsSelection.MultiSelect = true;
            this.view.OptionsView.EnableAppearanceEvenRow = true;
            this.view.OptionsView.EnableAppearanceOddRow = true;
            this.view.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.view.OptionsView.ShowDetailButtons = false;
            this.view.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.view.OptionsView.ShowGroupPanel = false;
            this.view.ScrollStyle = DevExpress.XtraGrid.Views.Grid.ScrollStyleFlags.LiveVertScroll;
            this.view.CustomDrawRowIndicator += new DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventHandler(this.view_CustomDrawRowIndicator);
            this.view.PopupMenuShowing += new DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler(this.view_PopupMenuShowing);
            this.view.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.view_SelectionChanged);
            this.view.InitNewRow += new DevExpress.XtraGrid.Views.Grid.InitNewRowEventHandler(this.view_InitNewRow);
            this.view.ShownEditor += new System.EventHandler(this.view_ShownEditor);
            this.view.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.view_FocusedRowChanged);
            this.view.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.view_CellValueChanged);
            this.view.KeyDown += new System.Windows.Forms.KeyEventHandler(this.view_KeyDown);
            this.view.MouseDown += new System.Windows.Forms.MouseEventHandler(this.view_MouseDown);
            this.view.MouseUp += new System.Windows.Forms.MouseEventHandler(this.view_MouseUp);
            this.view.LostFocus += new System.EventHandler(this.view_LostFocus);
            // 
            // colName
            // 
            this.colName.AppearanceCell.Options.UseTextOptions = true;
            this.colName.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.colName, "colName");
            this.colName.ColumnEdit = this.repositoryItemTextEdit1;
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            // 
            // repositoryItemTextEdit1
            // 
            this.repositoryItemTextEdit1.Appearance.Options.UseTextOptions = true;
            this.repositoryItemTextEdit1.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // colUnit
            // 
            this.colUnit.AppearanceCell.Options.UseTextOptions = true;
            this.colUnit.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.colUnit, "colUnit");
            this.colUnit.ColumnEdit = this.repositoryItemTextEdit1;
            this.colUnit.FieldName = "Unit";
            this.colUnit.Name = "colUnit";
            // 
            // colComm1
            // 
            this.colComm1.AppearanceCell.Options.UseTextOptions = true;
            this.colComm1.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.colComm1, "colComm1");
            this.colComm1.ColumnEdit = this.repositoryItemTextEdit1;
            this.colComm1.FieldName = "Comment1";
            this.colComm1.Name = "colComm1";
            // 
            // colComm2
            // 
            this.colComm2.AppearanceCell.Options.UseTextOptions = true;
            this.colComm2.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.colComm2, "colComm2");
            this.colComm2.ColumnEdit = this.repositoryItemTextEdit1;
            this.colComm2.FieldName = "Comment2";
            this.colComm2.Name = "colComm2";
            // 
            // colType
            // 
            this.colType.AppearanceCell.Options.UseTextOptions = true;
            this.colType.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.colType, "colType");
            this.colType.FieldName = "SignalType";
            this.colType.Name = "colType";
            // 
            // SignalMapperProfileGrid
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridControl);
            this.Name = "SignalMapperProfileGrid";
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.view)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        private DevExpress.XtraGrid.Columns.GridColumn colName;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn colUnit;
        private DevExpress.XtraGrid.Columns.GridColumn colComm1;
        private DevExpress.XtraGrid.Columns.GridColumn colComm2;
        private DevExpress.XtraGrid.Columns.GridColumn colType;
        /// <summary>
        /// The grid's only view. All event handlers and row operations above work through it.
        /// </summary>
        protected DevExpress.XtraGrid.Views.Grid.GridView view;
        /// <summary>
        /// Designer-created grid control; its DataSource is the BindingList returned by Signals.
        /// </summary>
        private GridControl2 gridControl;
        private System.ComponentModel.IContainer components = null;
    }
}
