/*
 * Shows the analog, digital or indicator computations of an Inspectra profile in a DevExpress grid
 * and lets users edit, paste, reorder, delete and find/replace them. InitAfterConfigIsAvailable
 * must run before any load, because the load path dereferences the expression editor it creates
 * and uses the config it stores. LoadProfile and LoadComputations then bind the profile's list to
 * the grid, compile the expressions with one compiler shared by all instances, and apply the
 * read-only state. Keyboard shortcuts, grid events and context-menu commands lead into Paste,
 * MoveComputations and DeleteSelected. These change the bound list, then refresh new-row
 * visibility, the owner's buttons and the editor placeholders before raising Changed.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia;
using qualelia.Controls.Grid;
using qualelia.Data;
using qualelia.Data.BindingListImplementations;
using qualelia.Expressions;
using qualelia.Expressions.Functions;
using qualelia.Processing.Inspectra;
using qualelia.Profiles;
using qualelia.Utility;
using qualelia.Utils;
using cytaRio.Gui.Common.Controls.Grid;
using cytaRio.Gui.Inspectra.Controls;
using cytaRio.QuadaRo.Common.Controls.Grid;
using cytaRio.QuadaRo.Common.Controls.Inspectra;
using cytaRio.QuadaRo.Controls.Grid;
using cytaRio.QuadaRo.Properties;
using cytaRio.Shared.Inspectra;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using qualeliaIcons = qualelia.Icons.Gui.Standard;

namespace cytaRio.QuadaRo.Inspectra.Controls
{
    /// <summary>
    /// Grid editor for one computation table. The table type fixes which profile list is shown, the
    /// row limit, and whether expressions compile as digital.
    /// </summary>
    public class InspectraComputationTableControl : UserControl, ICopyPasteHandler, IChanged
    {
        /// <summary>
        /// Set by InitAfterConfigIsAvailable. It is passed to the compiler and to the profile's
        /// switch and remove helpers.
        /// </summary>
        private IConfig ioConfig;
        /// <summary>
        /// Expression cell editor. It is created once, on the first InitAfterConfigIsAvailable
        /// call, and is null before that.
        /// </summary>
        private RepositoryItemExpressionEdit expressionRepItem;
        /// <summary>
        /// Static, so every instance of this control reuses the same compiler. Each configure call
        /// overwrites its filter, IO configuration and profile.
        /// </summary>
        private static CExpressionCompilerBase compiler;
        /// <summary>
        /// Owning control whose move/delete buttons are kept in sync; may be null, in which case
        /// button updates are skipped.
        /// </summary>
        private readonly InspectraEditableComputationTableControl editableTableControl;
        private readonly ProfileBaseType profType;
        private readonly ComputationTableType tableType;
        /// <summary>
        /// Set while Paste or DeleteSelected changes many rows, so the focus, selection and
        /// cell-change handlers return early instead of reacting to every intermediate step.
        /// </summary>
        private bool bIgnoreChanges;
        /// <summary>
        /// The only open find/replace window, or null; it is cleared again when that window closes.
        /// </summary>
        private ReplaceForm replaceForm;
        /// <summary>
        /// Set by Ctrl+V so the next ShownEditor cancels the editor that the paste would otherwise
        /// open.
        /// </summary>
        private bool bPastedViaKeyboard;
        /// <summary>
        /// Whether the grid may be edited at all. It gates the editor buttons, the column edit
        /// options and every editing entry in the context menu.
        /// </summary>
        private bool bEditable;
        private bool bNewItemAtBottomAllowed; // whether the editor must be visible at the bottom and hence whether it can always show NewItemRowPosition bottom or not
        private bool bRecompileAfterValidate; // when needed, recompilation of complete profile must occur after validation of name edit

        /// <summary>
        /// Designer constructor. The table type keeps its default value and the new-row position is
        /// left as the designer set it.
        /// </summary>
        public InspectraComputationTableControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the owner and the types before building the grid. SetNewRowVisibility then runs
        /// while bNewItemAtBottomAllowed is still false, so the new-item row starts hidden.
        /// </summary>
        public InspectraComputationTableControl(InspectraEditableComputationTableControl editableTableControl, ProfileBaseType profType, ComputationTableType tableType)
        {
            this.editableTableControl = editableTableControl;
            this.profType = profType;
            this.tableType = tableType;
            InitializeComponent();
            SetNewRowVisibility();
        }

        public event EventHandler Changed;

        /// <summary>
        /// Null until a load has set the grid's data source to a BindingList of computations.
        /// </summary>
        public BindingList<Computation> Computations => gridControl.DataSource as BindingList<Computation>;
        public InspectraComputationProfile Profile { get; set; }

        /// <summary>
        /// Turning this on shows the bottom new-item row only while the table is below its row
        /// limit; see SetNewRowVisibility.
        /// </summary>
        public void SetNewItemAtBottom(bool bNewItemAtBottomAllowed)
        {
            this.bNewItemAtBottomAllowed = bNewItemAtBottomAllowed;
            SetNewRowVisibility();
        }

        /// <summary>
        /// Creates the shared compiler from the config on the first call only. Every call then sets
        /// its input filter for the profile type, reapplies the IO configuration and assigns the
        /// profile, which may be null.
        /// </summary>
        public static CExpressionCompilerBase ConfigureExpressionCompiler(IConfig ioConfig, InspectraComputationProfile profile, ProfileBaseType profileType)
        {
            if (compiler == null)
            {
                compiler = ioConfig.CreateCompiler(false);
            }
            compiler.InputFilter = InspectraComputationProfile.GetFilter(profileType); //expression repository needs this information so we can only set it here
            compiler.UpdateIoConfiguration(ioConfig, true);
            compiler.Profile = profile;

            return compiler;
        }

        public void UpdatePlaceholders()
        {
            expressionRepItem.Profile = Profile;
        }

        /// <summary>
        /// Must precede any load. It stores config and editability and configures the compiler with
        /// no profile. Only on the first call does it build the expression editor, attach it to the
        /// expression column and register it with the grid. Its first two buttons are visible only
        /// when editable.
        /// </summary>
        public void InitAfterConfigIsAvailable(IConfig ioConfig, bool bEditable)
        {
            this.ioConfig = ioConfig;
            this.bEditable = bEditable;

            compiler = ConfigureExpressionCompiler(ioConfig, null, profType);

            if (expressionRepItem == null)
            {
                expressionRepItem = new RepositoryItemExpressionEdit();

                expressionRepItem.FilterFunctions = OfflineFunctionsFilter.Instance;
                expressionRepItem.Init(InspectraComputationProfile.GetFilter(profType), false);
                expressionRepItem.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
                colExpression.ColumnEdit = expressionRepItem;
                expressionRepItem.Buttons[0].Visible = bEditable;
                expressionRepItem.Buttons[1].Visible = bEditable;
                expressionRepItem.CompileAlways = true;

                gridControl.RepositoryItems.Add(expressionRepItem);
            }

            // Make all columns read-only
            if (!bEditable)
            {
                foreach (GridColumn col in view.Columns)
                {
                    col.OptionsColumn.AllowEdit = false;
                }
            }
            else
            {
                // Read-only tables get no new-item row from here.
                view.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom; //will be overruled when max computations is exceeded
            }

            expressionRepItem.ExpressionCompiler = compiler;
            expressionRepItem.Config = ioConfig;
            // Placeholders stay empty until a profile is loaded.
            expressionRepItem.Profile = null;
            // Digital tables expect a digital expression result; analog and indicator tables do
            // not.
            expressionRepItem.DigitalExpected = tableType == ComputationTableType.Digital;
        }

        /// <summary>
        /// No-op until a configure call has created the shared compiler. Each computation's
        /// ExpressionInfo is compiled in place, with the digital flag taken from the table type.
        /// </summary>
        public void CompileExpressions(IList<Computation> listWithComputations, InspectraComputationProfile profile)
        {
            if (compiler == null) return;

            // Set profile
            if (compiler.Profile != profile)
            {
                compiler.Profile = profile;
            }

            // Now compile
            foreach (Computation c in listWithComputations)
            {
                compiler.CompileExpression(c.ExpressionInfo, tableType == ComputationTableType.Digital, true);
            }
        }

        /// <summary>
        /// Fills the internal binding list with all computations from the provided profile.
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="bCompileExpressions"></param>
        public void LoadComputations(InspectraComputationProfile profile, bool bCompileExpressions)
        {
            if (profile != null)
            {
                var computations = tableType == ComputationTableType.Analog ? profile.AnalogComputations : profile.DigitalComputations;
                LoadProfile(profile, computations, bCompileExpressions);
            }
            else
            {
                LoadProfile(null, null, false);
            }
        }

        /// <summary>
        /// Fills the internal binding list with all computations from the provided profile.
        /// Computations are recompiled to set all placeholders.
        /// </summary>
        public void LoadProfile(InspectraComputationProfile profile, IList<Computation> computations)
        {
            LoadProfile(profile, computations, true);
        }

        /// <summary>
        /// Order matters. The compiler gets the new profile before the expressions are compiled,
        /// and placeholders refresh before the list is bound. Read-only state, buttons and the
        /// new-item row are set last, after the data is in place.
        /// </summary>
        private void LoadProfile(InspectraComputationProfile profile, IList<Computation> computations, bool bCompileExpressions)
        {
            Profile = profile;

            // Unit column must be hidden when table is Digital or SnapshotComputationProfile holds computations without their unit (that is set for the complete profile together)
            colUnit.Visible = tableType != ComputationTableType.Digital && !(profile?.UnitOutsideProfile ?? false);

            if (bCompileExpressions)
            {
                ConfigureExpressionCompiler(ioConfig, profile, profType);
            }

            UpdateIntellisensePlaceholders();

            if (profile != null)
            {
                // BindingList wraps the supplied list rather than copying it, so rows added, moved
                // or removed in the grid change the profile's own list directly.
                gridControl.DataSource = new BindingList<Computation>(computations);
                if (bCompileExpressions)
                {
                    CompileExpressions(computations, profile);
                }
            }
            else
            {
                gridControl.DataSource = new BindingList<Computation>();
            }
            gridControl.RefreshDataSource();

            // prevent edits if profile is read-only
            bool readOnly = profile == null || profile.IsReadOnly;
            // A null profile disables the whole grid as well as making it read-only.
            gridControl.Enabled = profile != null;
            view.OptionsBehavior.ReadOnly = readOnly;

            // set some button states according to read-only
            if (expressionRepItem != null)
            {
                // Only the first editor button depends on read-only; the second keeps the
                // visibility set at init.
                expressionRepItem.Buttons[0].Visible = bEditable && !readOnly;
            }

            UpdateExternalButtons();
            SetNewRowVisibility();
        }

        /// <summary>
        /// Reloads the Profile and updates the grid directly
        /// </summary>
        public void ReloadProfile()
        {
            // Passes the current bound list back in, so the same computations are rewrapped and
            // recompiled against the current profile.
            LoadProfile(Profile, Computations);
        }

        public void CloseEditor()
        {
            view.CloseEditor();
        }

        private void FireChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the selected rows while filtering out the rows that cannot be interacted with.
        /// </summary>
        private int[] GetSelectedRows()
        {
            // Drops the new-item and invalid handles and sorts ascending. Move and delete rely on
            // this: the first entry is the topmost row and the last the bottom one.
            return view.GetSelectedRows().Where(el => el != GridControl.NewItemRowHandle && el != GridControl.InvalidRowHandle).OrderBy(el => el).ToArray();
        }

        /// <summary>
        /// Controls the visibility of the editor at the bottom row of the grid.
        /// If no computations are added it is visible. 
        /// </summary>
        private void SetNewRowVisibility()
        {
            // The row is hidden when bottom new items are off, or when a profile is loaded and the
            // row count has reached the limit. For example, with a limit of 32 and 32 rows it
            // disappears, and it reappears after one delete.
            if (!bNewItemAtBottomAllowed)
            {
                view.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
                return;
            }
            else if (Profile != null && Computations.Count >= GetMaxComputations())
            {
                view.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
                return;
            }
            view.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
        }

        /// <summary>
        /// Row limit for the table type. Any other type gives 0, which makes the table count as
        /// full at once: no new-item row, and pasting into new rows is refused.
        /// </summary>
        private int GetMaxComputations()
        {
            switch (tableType)
            {
                case ComputationTableType.Analog:
                    return InspectraComputationProfile.GlobalMaxNumberOfAnalog;
                case ComputationTableType.Digital:
                    return InspectraComputationProfile.GlobalMaxNumberOfDigital;
                case ComputationTableType.AnalogIndicators:
                    return SnapshotComputationProfile.MaxIndicators;
                default:
                    return 0;
            }
        }

        private void UpdateIntellisensePlaceholders()
        {
            expressionRepItem.Profile = Profile;
        }

        /// <summary>
        /// Move-up, move-down and delete states are computed from the current selection; the last
        /// argument is always false here.
        /// </summary>
        private void UpdateExternalButtons()
        {
            if (editableTableControl != null)
            {
                editableTableControl.UpdateButtons(CanMove(false), CanMove(true), CanDelete(), false);
            }
        }

        #region Events
        private void view_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if (bIgnoreChanges) { return; }
            // Queued through BeginInvoke rather than run inside the grid's focus event, so the
            // buttons are computed after the event has finished.
            BeginInvoke(new Action(() => UpdateExternalButtons()));
        }

        private void view_LostFocus(object sender, EventArgs e)
        {
            // Only the name column's editor is closed when the grid loses focus.
            if (view.FocusedColumn == colName)
            {
                // Close the cell editor in case there were errors in it
                view.CloseEditor();
            }
        }

        private void view_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (bIgnoreChanges) { return; }
            UpdateExternalButtons();
        }

        /// <summary>
        /// Skipped during bulk changes and when no profile is loaded. Every other edited cell
        /// refreshes its row and raises Changed.
        /// </summary>
        private void view_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (bIgnoreChanges) { return; }

            if (Profile == null) return;

            // Update placeholders after a name was changed
            if (e.Column == colName)
            {
                UpdatePlaceholders();
                // The flag is set by view_ValidatingEditor only for renames of an existing name.
                // In that case all computations are recompiled, because other expressions may
                // refer to the old name.
                if (bRecompileAfterValidate)
                {
                    CompileExpressions(Computations, Profile); // also updates placeholder info via expression info
                    bRecompileAfterValidate = false;
                }
            }
            view.RefreshRow(e.RowHandle);
            FireChanged();
        }

        /// <summary>
        /// Runs before a name edit is committed. Renaming "a" to "b" sets the recompile flag.
        /// Giving a first name to an empty row, or leaving the name as it was, does not. Edits in
        /// the new-item row are ignored.
        /// </summary>
        private void view_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e)
        {
            if (view.FocusedColumn == colName && view.FocusedRowHandle >= 0 && !view.IsNewItemRow(view.FocusedRowHandle))
            {
                string oldName = ((Computation)view.GetRow(view.FocusedRowHandle)).Name;
                string newName = e.Value as string;
                if (!string.IsNullOrEmpty(oldName) && oldName != newName)
                {
                    bRecompileAfterValidate = true;
                }
            }
        }

        /// <summary>
        /// After a keyboard paste, any editor the grid opens is cancelled and closed at once. When
        /// a left-button click opens an editor, a one-time MouseUp hook selects its whole text.
        /// </summary>
        private void view_ShownEditor(object sender, EventArgs e)
        {
            GridView view = sender as GridView;
            if (view == null) { return; }

            if (bPastedViaKeyboard)
            {
                // Reset this bool
                bPastedViaKeyboard = false;
                // Prevent starting edit on expression column
                view.CancelUpdateCurrentRow();
                view.CloseEditor();
            }
            else if ((Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left)
            {
                // Select all text when editor is shown
                view.ActiveEditor.MouseUp += ActiveEditor_MouseUp;
            }
        }

        private void ActiveEditor_MouseUp(object sender, MouseEventArgs e)
        {
            BaseEdit be = sender as BaseEdit;
            if (be == null) { return; }

            // Unsubscribes first, so the select-all happens only for the click that opened the
            // editor.
            be.MouseUp -= ActiveEditor_MouseUp;
            be.SelectAll();
        }

        /// <summary>
        /// Draws each data row's Computation.Number in the row indicator instead of the grid's row
        /// position. The default text and image are cleared, the background is painted, and the
        /// number is drawn right-aligned 4 pixels from the edge and 2 pixels down. Handled
        /// suppresses the default painting.
        /// </summary>
        protected void view_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            if (!e.Graphics.ClipBounds.IntersectsWith(e.Bounds)) return;

            GridView view = sender as GridView;
            if (view == null) { return; }

            e.Info.DisplayText = null;
            e.Info.ImageIndex = -1;
            e.Painter.DrawObject(e.Info);

            // don't put numbers in last row or header
            if (view.IsNewItemRow(e.RowHandle) || e.RowHandle < 0) { return; }

            // Draw own index so it doesn't depend on sorting
            Computation c = (Computation)view.GetRow(e.RowHandle);
            if (c == null) { return; }

            RectangleF rec = new RectangleF(e.Bounds.Left, e.Bounds.Top + 2, e.Bounds.Width - 4, e.Bounds.Height);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Far;
            e.Graphics.DrawString(c.Number.ToString(), e.Appearance.Font, e.Appearance.GetForeBrush(e.Cache), rec, sf);

            // Prevent drawing of default grid stuff
            e.Handled = true;
        }

        /// <summary>
        /// Gives a new row its defaults. If the list holds three items when this runs, the new
        /// computation gets Number 2. Digital tables mark it non-analog; all other types mark it
        /// analog.
        /// </summary>
        private void view_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            // Set row defaults
            Computation c = (Computation)view.GetRow(e.RowHandle);
            if (c == null) { return; }

            // Find unique number
            c.Number = Computations.Count - 1;
            // Type
            c.Analog = tableType != ComputationTableType.Digital;

            UpdateIntellisensePlaceholders();
        }

        private void view_MouseDown(object sender, MouseEventArgs e)
        {
            GridView view = sender as GridView;
            if (view == null) { return; }

            var hi = view.CalcHitInfo(e.X, e.Y);

            // A click on the row indicator closes any open editor and commits the current row
            // before selection changes.
            if (hi.HitTest == GridHitTest.RowIndicator)
            {
                view.CloseEditor();
                view.UpdateCurrentRow();
            }
        }

        /// <summary>
        /// Acts only on clicks that HeaderClicking resolves to a column header. The name header is
        /// passed on with the inverse of the Shift state, and the data source is refreshed after
        /// any header hit.
        /// </summary>
        private void view_MouseUp(object sender, MouseEventArgs e)
        {
            GridView view = sender as GridView;
            if (view == null) { return; }

            // Handle clicks on header buttons
            GridColumn ci = HeaderClicking.GetSelectedColumn(view, e, true);
            if (ci == null) { return; }

            int focusedRow = view.FocusedRowHandle;
            bool shiftDown = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;

            if (ci == colName)
            {
                HeaderClicking.HandleNameHeaderClicking(view, focusedRow, colName, !shiftDown, false);
            }

            gridControl.RefreshDataSource();
        }

        private void view_KeyDown(object sender, KeyEventArgs e)
        {
            GridView view = sender as GridView;
            // Shortcuts act only when no cell editor is open, so Ctrl+C/Ctrl+V inside an editor
            // keep their normal text behaviour.
            if (view != null && view.IsDefaultState)
            {
                // Copy/paste
                if (e.KeyData == (Keys.Control | Keys.C))
                {
                    // Keyboard copy takes only the selected rows; the public Copy takes all rows.
                    Copy(true);
                    e.Handled = true;
                }
                else if (e.KeyData == (Keys.Control | Keys.V))
                {
                    // Ctrl+V is ignored when the view is not editable or is read-only.
                    if (!view.OptionsBehavior.Editable || view.OptionsBehavior.ReadOnly) { return; }

                    view.FocusedColumn = view.GetVisibleColumn(0); // always start pasting on first visible column
                    // Must be set before Paste so view_ShownEditor can cancel the editor this
                    // paste would open.
                    bPastedViaKeyboard = true;
                    Paste(false);
                    e.Handled = true;
                }
            }
        }
        #endregion // Events

        #region Copy/paste
        public bool CanCopy()
        {
            return Profile != null && Computations.Count > 0;
        }

        /// <summary>
        /// Pasting needs a writable profile and text on the clipboard. It is also refused when
        /// focus is on the new-item row while the table is already at its limit.
        /// </summary>
        public bool CanPaste()
        {
            if (Profile == null || Profile.IsReadOnly) { return false; }
            if (view.IsNewItemRow(view.FocusedRowHandle) && Computations.Count >= GetMaxComputations()) { return false; }

            return Clipboard.ContainsText();
        }

        public void Copy()
        {
            Copy(false);
        }

        public void Paste()
        {
            Paste(true);
        }

        private void Copy(bool bSelectedRows)
        {
            GridCopyPasteHelper.Copy(view, bSelectedRows, null, null);
        }

        /// <summary>
        /// Pastes clipboard text through GridCopyPasteHelper with change handlers suppressed and
        /// painting held by BeginUpdate. The callback records each row whose expression cell was
        /// written. Only those rows are recompiled afterwards, against the current profile, before
        /// the grid, buttons and placeholders are refreshed and Changed is raised once.
        /// </summary>
        private void Paste(bool startOnSelectedCol)
        {
            bIgnoreChanges = true;

            BindingList<Computation> computationsToCompile = new BindingList<Computation>();

            Dictionary<string, Computation> nameChanges = new Dictionary<string, Computation>();

            if (!startOnSelectedCol)
            {
                view.FocusedColumn = view.GetVisibleColumn(0);
            }

            view.BeginUpdate();
            GridCopyPasteHelper.Paste(view, null, CanPasteNewRow, (value, col, rowHandle) =>
            {
                if (col == colExpression)
                {
                    Computation c = view.GetRow(rowHandle) as Computation;
                    computationsToCompile.Add(c);
                }
                else if (col == colName)
                {
                    string oldValue = view.GetRowCellValue(rowHandle, colName) as string;
                    if (oldValue != value) // name changed
                    {
                        // Keyed by the old name: a row already recorded under that name is not
                        // added again, and empty old names are skipped.
                        if (!string.IsNullOrEmpty(oldValue) && !nameChanges.ContainsKey(oldValue))
                        {
                            nameChanges.Add(oldValue, view.GetRow(rowHandle) as Computation);
                        }
                    }
                }

                return false;
            });

            // Compile expressions afterwards
            ConfigureExpressionCompiler(ioConfig, Profile, profType);
            CompileExpressions(computationsToCompile, Profile); // also updates placeholder info via expression info

            gridControl.RefreshDataSource();
            SetNewRowVisibility();
            UpdateExternalButtons();
            UpdateIntellisensePlaceholders();

            FireChanged();
            bIgnoreChanges = false;
            view.EndUpdate();
        }

        /// <summary>
        /// Called by the paste helper before it adds a row. At the limit it ends the update hold so
        /// the message box and grid can paint, shows the limit, then restores the hold to keep
        /// Paste's BeginUpdate/EndUpdate balanced.
        /// </summary>
        private bool CanPasteNewRow()
        {
            if (Computations.Count >= GetMaxComputations())
            {
                view.EndUpdate();

                MessageBox.Show(this, string.Format(Resources.MaxNbComputationsReachedMessage, GetMaxComputations()),
                    Resources.MaxNbComputationsReachedCaption);

                view.BeginUpdate();

                return false;
            }

            return true;
        }
        #endregion

        #region Context menu
        /// <summary>
        /// Fills only the row context menu. Move and delete entries follow the same checks as the
        /// external buttons. Find/replace starts a new group when entries already precede it. Copy
        /// needs at least one real selected row.
        /// </summary>
        private void view_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            if (e.MenuType == GridMenuType.Row)
            {
                if (bEditable && CanMove(false))
                {
                    e.Menu.Items.Add(new DXMenuItem(Resources.MoveUp, contextMenu_MoveUp, qualeliaIcons.Images.ArrowUp(16)));
                }
                if (bEditable && CanMove(true))
                {
                    e.Menu.Items.Add(new DXMenuItem(Resources.MoveDown, contextMenu_MoveDown, qualeliaIcons.Images.ArrowDown(16)));
                }
                if (bEditable && CanDelete())
                {
                    e.Menu.Items.Add(new DXMenuItem(Resources.Delete, contextMenu_Delete, qualeliaIcons.Images.Delete(16)));
                }

                if (bEditable)
                {
                    DXMenuItem item = new DXMenuItem(Resources.GridFindReplace, contextMenu_Replace, Resources.replace16);
                    item.BeginGroup = e.Menu.Items.Count > 0;
                    e.Menu.Items.Add(item);
                }

                if (GetSelectedRows().Length > 0)
                {
                    e.Menu.Items.Add(new DXMenuItem("&" + Resources.CopyComputations, contextMenu_CopyRows, qualeliaIcons.Images.Copy(16)));
                }

                if (bEditable && CanPaste())
                {
                    e.Menu.Items.Add(new DXMenuItem("&" + Resources.Paste, contextMenu_PasteRows, qualeliaIcons.Images.Paste(16)));
                }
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
        /// Allows one replace window: a second request only activates it. The window is owned by
        /// the parent form and centred on it. A 200x100 window over an 800x600 form at (100,100) is
        /// placed at (400,350).
        /// </summary>
        private void contextMenu_Replace(object sender, EventArgs e)
        {
            if (replaceForm != null)
            {
                replaceForm.Activate();
                return;
            }
            replaceForm = new ReplaceForm(view, null);
            replaceForm.FormClosing += OnReplaceFormClose;

            ParentForm.AddOwnedForm(replaceForm);

            Point pt = ParentForm.Location;
            Size size = ParentForm.Size;
            replaceForm.Location = new Point(pt.X + size.Width / 2 - replaceForm.Width / 2, pt.Y + size.Height / 2 - replaceForm.Height / 2);
            replaceForm.Show();
        }

        /// <summary>
        /// Unhooks, disposes and clears the window so the next replace request creates a fresh one.
        /// </summary>
        private void OnReplaceFormClose(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ParentForm.RemoveOwnedForm(replaceForm);
            replaceForm.FormClosing -= OnReplaceFormClose;
            replaceForm.Dispose();
            replaceForm = null;
            ParentForm.Activate(); //necessary to prevent main window from being displayed behind other qualeliaAnalyzer windows

        }
        #endregion // Context menu

        #region Move
        /// <summary>
        /// False without a writable profile or a selection. Up needs the topmost selected row above
        /// index 0. Down compares the bottom selected row with the table limit, not the row count:
        /// with a limit of 10 the bottom row may be at index 8 at most.
        /// </summary>
        private bool CanMove(bool bDown)
        {
            if (Profile == null || Profile.IsReadOnly) { return false; }
            int[] selectedRows = GetSelectedRows();
            if (selectedRows.Length == 0) { return false; }

            return bDown ? selectedRows[selectedRows.Length - 1] < GetMaxComputations() - 1 : selectedRows[0] > 0;
        }

        /// <summary>
        /// Swaps each selected row with its neighbour through
        /// InspectraComputationProfile.SwitchComputations. Moving down walks from the bottom and
        /// moving up from the top, so a block such as rows 2 and 3 shifts as one (3↔4 then 2↔3)
        /// without rows overtaking each other.
        /// </summary>
        private void MoveComputations(bool bDown)
        {
            if (Profile == null || !gridControl.Enabled) { return; }

            view.CloseEditor();

            // Save selection and focus
            int[] selectedRows = GetSelectedRows();
            int focusedRow = view.FocusedRowHandle;

            if (bDown)
            {
                if (selectedRows[selectedRows.Length - 1] >= GetMaxComputations() - 1) { return; }

                // Backwards
                for (int i = selectedRows.Length - 1; i >= 0; i--)
                {
                    int rowIndex = selectedRows[i];
                    // Moving the last row down first appends an empty computation, numbered with
                    // the current count, so there is a row to swap with.
                    if (rowIndex == Computations.Count - 1)
                    {
                        // Add new item row
                        var newComputation = new Computation();
                        newComputation.Number = Computations.Count;
                        Computations.Add(newComputation);
                    }

                    InspectraComputationProfile.SwitchComputations(ioConfig, Computations, rowIndex, rowIndex + 1);

                    // Update selected row (so other selections are unaffected)
                    selectedRows[i] = selectedRows[i] + 1;
                }

                // Update focus
                focusedRow = focusedRow + 1;
            }
            else
            {
                if (selectedRows[0] <= 0) { return; }

                // Forwards
                for (int i = 0; i < selectedRows.Length; i++)
                {
                    int rowIndex = selectedRows[i];

                    InspectraComputationProfile.SwitchComputations(ioConfig, Computations, rowIndex, rowIndex - 1);

                    selectedRows[i] = selectedRows[i] - 1;
                }

                // Update focus
                focusedRow = focusedRow - 1;
            }

            // Selection and focus are cleared and then reapplied at the shifted indices, and the
            // grid regains focus so further moves keep working.
            view.ClearSelection();

            // Restore selection and focus
            view.FocusedRowHandle = focusedRow;
            foreach (int row in selectedRows)
            {
                view.SelectRow(row);
            }

            view.Focus();

            SetNewRowVisibility();
            UpdateExternalButtons();
            UpdateIntellisensePlaceholders();
            FireChanged();
        }

        public void MoveUp()
        {
            MoveComputations(false);
        }

        public void MoveDown()
        {
            MoveComputations(true);
        }
        #endregion // Move

        #region Delete
        /// <summary>
        /// Needs a writable profile and at least one real selected row; the new-item row does not
        /// count.
        /// </summary>
        private bool CanDelete()
        {
            return Profile != null && !Profile.IsReadOnly && GetSelectedRows().Length > 0;
        }

        public void DeleteSelected()
        {
            int[] selectedRows = GetSelectedRows();
            if (selectedRows.Length == 0) { return; }

            bIgnoreChanges = true;
            // Removes from the highest index down, so earlier indices stay valid. With rows 1 and
            // 3 selected, row 3 goes first; removing 1 first would shift it to 2.
            for (int i = selectedRows.Length - 1; i >= 0; i--)
            {
                InspectraComputationProfile.RemoveComputation(ioConfig, Computations, selectedRows[i]);
            }
            // Unlike Paste, nothing is recompiled here; only visibility, buttons and placeholders
            // are refreshed before Changed is raised.
            bIgnoreChanges = false;

            SetNewRowVisibility();
            UpdateExternalButtons();
            UpdateIntellisensePlaceholders();
            FireChanged();
        }
        #endregion // Delete

        #region Component Designer generated code
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Protected, so derived controls can reach the grid and its view.
        /// </summary>
        protected GridControl gridControl;
        protected GridView view;
        private GridColumn colName;
        private GridColumn colExpression;
        private RepositoryItemTextEdit repositoryItemTextEdit1;
        private GridColumn colUnit;
        private GridColumn colIntermediateResult;
        private RepositoryItemCheckEdit repositoryItemCheckEdit1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-built layout. Four columns are bound by field name. Sorting, filtering,
        /// grouping and column moving are disabled, so grid rows stay in list order, which the
        /// index-based move and delete code relies on. Multi-select is on, and all view event
        /// handlers used above are attached here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InspectraComputationTableControl));
            GridLevelNode gridLevelNode1 = new GridLevelNode();
            this.gridControl = new GridControl2();
            this.view = new GridView();
            this.colName = new GridColumn();
            this.repositoryItemTextEdit1 = new RepositoryItemTextEdit();
            this.colExpression = new GridColumn();
            this.colUnit = new GridColumn();
            this.colIntermediateResult = new GridColumn();
            this.repositoryItemCheckEdit1 = new RepositoryItemCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.view)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControl
            // 
            resources.ApplyResources(this.gridControl, "gridControl");
            gridLevelNode1.RelationName = "Level1";
            this.gridControl.LevelTree.Nodes.AddRange(new GridLevelNode[] {
            gridLevelNode1});
            this.gridControl.MainView = this.view;
            this.gridControl.Name = "gridControl";
            this.gridControl.RepositoryItems.AddRange(new RepositoryItem[] {
            this.repositoryItemTextEdit1,
            this.repositoryItemCheckEdit1});
            this.gridControl.ViewCollection.AddRange(new BaseView[] {
            this.view});
            // 
            // view
            // 
            this.view.Appearance.Row.BackColor = ((Color)(resources.GetObject("view.Appearance.Row.BackColor")));
            this.view.Appearance.Row.Options.UseBackColor = true;
            this.view.Appearance.Row.Options.UseTextOptions = true;
            this.view.Appearance.Row.TextOptions.HAlignment = HorzAlignment.Center;
            this.view.Columns.AddRange(new GridColumn[] {
            this.colName,
            this.colExpression,
            this.colUnit,
            this.colIntermediateResult});
            this.view.FocusRectStyle = DrawFocusRectStyle.CellFocus;
            this.view.GridControl = this.gridControl;
            this.view.HorzScrollVisibility = ScrollVisibility.Never;
            this.view.IndicatorWidth = 35;
            this.view.Name = "view";
            this.view.OptionsBehavior.AutoPopulateColumns = false;
            this.view.OptionsBehavior.AutoSelectAllInEditor = true;
            this.view.OptionsBehavior.AutoUpdateTotalSummary = false;
            this.view.OptionsBehavior.EditorShowMode = EditorShowMode.MouseDown;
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
            this.view.OptionsView.ShowButtonMode = ShowButtonModeEnum.ShowAlways;
            this.view.OptionsView.ShowDetailButtons = false;
            this.view.OptionsView.ShowFilterPanelMode = ShowFilterPanelMode.Never;
            this.view.OptionsView.ShowGroupPanel = false;
            this.view.ScrollStyle = ScrollStyleFlags.LiveVertScroll;
            this.view.CustomDrawRowIndicator += new RowIndicatorCustomDrawEventHandler(this.view_CustomDrawRowIndicator);
            this.view.PopupMenuShowing += new PopupMenuShowingEventHandler(this.view_PopupMenuShowing);
            this.view.SelectionChanged += new SelectionChangedEventHandler(this.view_SelectionChanged);
            this.view.InitNewRow += new InitNewRowEventHandler(this.view_InitNewRow);
            this.view.ShownEditor += new EventHandler(this.view_ShownEditor);
            this.view.FocusedRowChanged += new FocusedRowChangedEventHandler(this.view_FocusedRowChanged);
            this.view.CellValueChanged += new CellValueChangedEventHandler(this.view_CellValueChanged);
            this.view.KeyDown += new KeyEventHandler(this.view_KeyDown);
            this.view.MouseDown += new MouseEventHandler(this.view_MouseDown);
            this.view.MouseUp += new MouseEventHandler(this.view_MouseUp);
            this.view.LostFocus += new EventHandler(this.view_LostFocus);
            this.view.ValidatingEditor += new BaseContainerValidateEditorEventHandler(this.view_ValidatingEditor);
            // 
            // colName
            // 
            this.colName.AppearanceCell.Options.UseTextOptions = true;
            this.colName.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
            resources.ApplyResources(this.colName, "colName");
            this.colName.ColumnEdit = this.repositoryItemTextEdit1;
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            this.colName.UnboundType = UnboundColumnType.String;
            // 
            // repositoryItemTextEdit1
            // 
            this.repositoryItemTextEdit1.Appearance.Options.UseTextOptions = true;
            this.repositoryItemTextEdit1.Appearance.TextOptions.HAlignment = HorzAlignment.Near;
            resources.ApplyResources(this.repositoryItemTextEdit1, "repositoryItemTextEdit1");
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // colExpression
            // 
            this.colExpression.AppearanceCell.Options.UseTextOptions = true;
            this.colExpression.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
            resources.ApplyResources(this.colExpression, "colExpression");
            this.colExpression.FieldName = "ExpressionInfo";
            this.colExpression.Name = "colExpression";
            // 
            // colUnit
            // 
            this.colUnit.AppearanceCell.Options.UseTextOptions = true;
            this.colUnit.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
            resources.ApplyResources(this.colUnit, "colUnit");
            this.colUnit.FieldName = "Unit";
            this.colUnit.Name = "colUnit";
            this.colUnit.UnboundType = UnboundColumnType.String;
            // 
            // colIntermediateResult
            // 
            resources.ApplyResources(this.colIntermediateResult, "colIntermediateResult");
            this.colIntermediateResult.ColumnEdit = this.repositoryItemCheckEdit1;
            this.colIntermediateResult.FieldName = "IntermediateResult";
            this.colIntermediateResult.Name = "colIntermediateResult";
            // 
            // repositoryItemCheckEdit1
            // 
            resources.ApplyResources(this.repositoryItemCheckEdit1, "repositoryItemCheckEdit1");
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            this.repositoryItemCheckEdit1.NullStyle = StyleIndeterminate.Unchecked;
            // 
            // InspectraComputationTableControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.gridControl);
            this.Name = "InspectraComputationTableControl";
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.view)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
