/*
 * Shows a profile's markers in a DevExpress grid with a name, a center-expression and an in-use
 * column, and keeps edits in step with placeholders, a shared static expression compiler, an
 * optional band/marker wizard and an outer control's buttons. LoadMarkers binds the profile's
 * ProfileMarkers list directly as the grid's data source, so grid edits change the profile itself.
 * Grid events turn typing into IsUsed toggles, placeholder rename prompts and recompilation, then
 * raise Changed. Copy and paste move tab-separated text through the clipboard. Paste and delete
 * set pastingOrDeleting so the per-cell handlers stay quiet until one bulk refresh at the end.
 * InitAfterConfigIsAvailable has to run before LoadMarkers, because it creates the
 * center-frequency editor that LoadMarkers updates.
 */
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using qualelia;
using qualelia.Plugins;
using qualelia.Processing;
using qualelia.Utility;
using cytaRio.Shared;
using cytaRio.QuadaRo.Controls;
using cytaRio.QuadaRo.Controls.Grid;
using cytaRio.QuadaRo.Inspectra;
using cytaRio.QuadaRo.Inspectra.Controls.BMWizard;
using cytaRio.QuadaRo.Properties;
using cytaRio.Shared.Inspectra;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace cytaRio.QuadaRo.Inspectra.Controls
{
    /// <summary>
    /// Grid-based marker table used as a copy/paste handler, as a table that works with the
    /// band/marker wizard, and as a source of Changed notifications.
    /// </summary>
    public class InspectraMarkerTableControl : UserControl, ICopyPasteHandler, ITableWithWizard, IChanged
    {
        #region members

        /// <summary>
        /// Upper bound on the marker count, checked by CanPaste, Paste, CanMoveCurrentMarkers,
        /// MoveCurrentMarkers and DecideOnNewRowVisibility.
        /// </summary>
        private const int MaxMarkers = 512;

        /// <summary>
        /// Row handle that RowStyle paints green even when its marker is not yet IsUsed. -1 means
        /// none. It is set only for the length of one UpdateCurrentRow call in
        /// viewMarkers_CellValueChanging.
        /// </summary>
        private int rowHandleInGreenColorTemp = -1;

        /// <summary>
        /// Set by InitAfterConfigIsAvailable. It is passed to compiler configuration and to the
        /// profile's switch, remove and renumber operations.
        /// </summary>
        private IConfig ioConfig;
        #endregion

        #region properties

        /// <summary>
        /// Null whenever the grid's data source is not a BindingList of markers, for example before
        /// the first load. After LoadMarkers it is the profile's own ProfileMarkers list.
        /// </summary>
        public BindingList<CInspectraMarker> Markers
        {
            get { return gridMarkers.DataSource as BindingList<CInspectraMarker>; }
        }

        /// <summary>
        /// Null after LoadNoMarkers. While it is null, paste, move, delete and the cell-changed
        /// handler do nothing.
        /// </summary>
        public InspectraProfileWithMarkers Profile
        {
            get;
            private set;
        }

        /// <summary>
        /// Optional link to the wizard. When it is null, the wizard menu items stay disabled and
        /// the row indicator draws no wizard marks.
        /// </summary>
        public BMWizardWrapper BMWizardWrapper { get; set; }

        #endregion

        #region events
        /// <summary>
        /// Raised through FireChanged after cell edits, header-click fills, pastes, moves and
        /// deletes.
        /// </summary>
        public event EventHandler Changed;
        #endregion

        /// <summary>
        /// This path leaves editableTableControl null, so UpdateExternalButtons has no target, and
        /// leaves profileType at its default value.
        /// </summary>
        public InspectraMarkerTableControl()
        {
            InitializeComponent();

            AdditionalInitialize();
        }


        /// <summary>
        /// Chooses the compiler's input filter. CanOpenWizard allows the wizard only for the
        /// Spectrum and Cepstrum values.
        /// </summary>
        private readonly ProfileBaseType profileType;

        /// <summary>
        /// Both fields are assigned before InitializeComponent and AdditionalInitialize, which
        /// already call DecideOnNewRowVisibility.
        /// </summary>
        public InspectraMarkerTableControl(InspectraEditableMarkerTableControl editableTableControl, ProfileBaseType profileType)
        {
            this.editableTableControl = editableTableControl;
            this.profileType = profileType;
            InitializeComponent();
            AdditionalInitialize();
        }



        /// <summary>
        /// False by default, so the bottom new-item row stays hidden until SetNewItemAtBottom(true)
        /// is called.
        /// </summary>
        private bool newItemAtBottomAllowed;

        /// <summary>
        /// Stores the permission and applies it to the grid at once. The row still stays hidden
        /// while the profile holds MaxMarkers markers.
        /// </summary>
        public void SetNewItemAtBottom(bool newItemAtBottom)
        {
            newItemAtBottomAllowed = newItemAtBottom;
            DecideOnNewRowVisibility();
        }

        /// <summary>
        /// Hooks the grid events and options that the designer code does not set. It runs after
        /// InitializeComponent, so its settings override the designer's.
        /// </summary>
        private void AdditionalInitialize()
        {
            viewMarkers.RowStyle += viewMarkers_RowStyle;

            // The tooltip controller is registered in this container, so Dispose releases it
            // together with the rest of the container.
            components = new System.ComponentModel.Container();
            toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);

            gridMarkers.ToolTipController = toolTipController1;

            this.viewMarkers.CustomDrawRowIndicator += viewMarkers_CustomDrawRowIndicator;

            // Opening an editor on mouse down with all text selected lets one click plus typing
            // replace a cell's value. The designer had set AutoSelectAllInEditor to false.
            this.viewMarkers.OptionsBehavior.AutoSelectAllInEditor = true;
            this.viewMarkers.OptionsBehavior.EditorShowMode = EditorShowMode.MouseDown;

            this.viewMarkers.MouseDown += this.viewMarkers_MouseDown;
            this.viewMarkers.HiddenEditor += viewMarkers_HiddenEditor;
            this.viewMarkers.SelectionChanged += viewMarkers_SelectionChanged;
            this.viewMarkers.FocusedRowChanged += viewMarkers_FocusedRowChanged;
            this.viewMarkers.CellValueChanging += viewMarkers_CellValueChanging;
            this.viewMarkers.CellValueChanged += viewMarkers_CellValueChanged;
            this.viewMarkers.ValidatingEditor += viewMarkers_ValidatingEditor;

            this.repositoryItemCheckEdit.CheckedChanged += repositoryItemCheckEdit_CheckedChanged;

            this.viewMarkers.PopupMenuShowing += viewMarkers_PopupMenuShowing;
            this.viewMarkers.InitNewRow += viewMarkers_InitNewRow;
            this.viewMarkers.LostFocus += viewMarkers_LostFocus;
            viewMarkers.KeyDown += viewMarkers_KeyDown;
            this.viewMarkers.ShownEditor += viewMarkers_ShownEditor;

            this.DecideOnNewRowVisibility();
        }

        /// <summary>
        /// One compiler shared by every instance of this control. Each call to
        /// ConfigureExpressionCompiler reconfigures it, so the last caller's profile and filter
        /// apply everywhere.
        /// </summary>
        private static CExpressionCompilerBase compiler;

        /// <summary>
        /// Creates the compiler through ioconfig.CreateCompiler(false) on the first call only. On
        /// every call it then resets the filter functions, the spectrum-section input filter for
        /// profileType, the IO configuration and the profile, and it returns the shared instance.
        /// </summary>
        public static CExpressionCompilerBase ConfigureExpressionCompiler(IConfig ioconfig, InspectraProfileBase profile, ProfileBaseType profileType)
        {
            if (compiler == null)
                compiler = ioconfig.CreateCompiler(false);

            compiler.FilterFunctions = CBandsAndMarkersFunctions.Instance;
            compiler.InputFilter = InspectraProfileWithMarkersAndBands.GetFilter(profileType, InspectraSpectrumProfileSection.Spectrum);
            compiler.UpdateIoConfiguration(ioconfig, true);
            compiler.Profile = profile;

            return compiler;
        }

        /// <summary>
        /// Drops the shared compiler. Until ConfigureExpressionCompiler creates a new one, every
        /// CompileExpressions overload returns without compiling.
        /// </summary>
        public static void RemoveExpressionCompiler()
        {
            compiler = null;
        }

        /// <summary>
        /// Created once by InitRepositoryItems. It stays null until InitAfterConfigIsAvailable has
        /// run.
        /// </summary>
        private RepositoryItemExpressionEdit selectCenterFrequencyEdit;
        /// <summary>
        /// Taken from InitAfterConfigIsAvailable. It decides editor button visibility and which
        /// context-menu items are enabled.
        /// </summary>
        private bool editable;
        private DevExpress.Utils.ToolTipController toolTipController1;

        private readonly InspectraEditableMarkerTableControl editableTableControl;


        /// <summary>
        /// Requires selectCenterFrequencyEdit to exist, so it must not be called before
        /// InitAfterConfigIsAvailable.
        /// </summary>
        public void UpdatePlaceholders(InspectraProfileBase profile)
        {
            selectCenterFrequencyEdit.Profile = profile;
        }

        /// <summary>
        /// Configures the shared compiler without a profile, stores the flags and builds the center
        /// editor. In editable mode it asks for a bottom new-item row, which the next
        /// DecideOnNewRowVisibility call may hide again. Otherwise every column becomes
        /// non-editable.
        /// </summary>
        public void InitAfterConfigIsAvailable(IConfig ioConfig, bool editable)
        {
            compiler = ConfigureExpressionCompiler(ioConfig, null, profileType);
            this.editable = editable;
            this.ioConfig = ioConfig;

            // Must follow the assignment of editable, because InitRepositoryItems reads it for
            // button visibility. Later calls do not rebuild the editor, so its buttons keep the
            // first call's visibility.
            InitRepositoryItems();

            if (editable)
            {
                viewMarkers.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
            }
            else
            {
                foreach (GridColumn c in viewMarkers.Columns)
                    c.OptionsColumn.AllowEdit = false;
            }

            // The editor uses the same shared compiler, so the IO configuration and filters it
            // sees match those used by CompileExpressions.
            selectCenterFrequencyEdit.ExpressionCompiler = compiler;
            selectCenterFrequencyEdit.Config = ioConfig;
            selectCenterFrequencyEdit.Profile = null;
        }

        /// <summary>
        /// Builds the expression editor for the center column only once and registers it with the
        /// grid. It uses the same spectrum-section filter as the compiler.
        /// </summary>
        private void InitRepositoryItems()
        {
            if (selectCenterFrequencyEdit == null)
            {
                selectCenterFrequencyEdit = new RepositoryItemExpressionEdit();
                selectCenterFrequencyEdit.FilterFunctions = CBandsAndMarkersFunctions.Instance;
                selectCenterFrequencyEdit.ForbidDisablingFilterFunctions = true;
                colCenterFreq.ColumnEdit = selectCenterFrequencyEdit;
                // Both editor buttons are shown only in editable mode. LoadMarkers can later hide
                // the first one again for read-only profiles.
                selectCenterFrequencyEdit.Buttons[0].Visible = editable;
                selectCenterFrequencyEdit.Buttons[1].Visible = editable;            //the + and - symbols
                selectCenterFrequencyEdit.CompileAlways = true;
                gridMarkers.RepositoryItems.Add(selectCenterFrequencyEdit);
                selectCenterFrequencyEdit.Init(InspectraProfileWithMarkersAndBands.GetFilter(profileType, InspectraSpectrumProfileSection.Spectrum), false);
                selectCenterFrequencyEdit.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            }
        }

        /// <summary>
        /// When only used markers are shown, the checkbox column is hidden because every visible
        /// row would be checked. An empty filter string shows every row again.
        /// </summary>
        public void OnlyShowUsedMarkers(bool showUsedMarkersOnly)
        {
            if (showUsedMarkersOnly)
            {
                viewMarkers.ActiveFilterString = "[IsUsed] = true";
                colUseMarker.Visible = false;
            }
            else
            {
                viewMarkers.ActiveFilterString = string.Empty;
                colUseMarker.Visible = true;
            }
        }

        /// <summary>
        /// Recompiles every marker's center expression against the current Profile when a marker
        /// list is bound, then repaints. If another data source is bound, it only repaints.
        /// </summary>
        public void CompileAndInvalidate()
        {
            if (gridMarkers.DataSource is BindingList<CInspectraMarker> lstMarkers)
                CompileExpressions(lstMarkers, Profile);
            viewMarkers.Invalidate();
        }

        /// <summary>
        /// The three overloads share one pattern: they skip everything when there is no compiler,
        /// switch the compiler's profile only when it differs, then compile each expression with
        /// the same two flags.
        /// </summary>
        public void CompileExpressions(List<ExpressionInfo> expressionInfosToCompile, InspectraProfileBase profile)
        {
            if (compiler == null)
                return;

            if (compiler.Profile != profile)
                compiler.Profile = profile;

            foreach (ExpressionInfo eiToCompile in expressionInfosToCompile)
                compiler.CompileExpression(eiToCompile, false, true);
        }

        /// <summary>
        /// Compiles only each marker's CenterExpressionInfo.
        /// </summary>
        public void CompileExpressions(BindingList<CInspectraMarker> listWithMarkers, InspectraProfileBase profile)
        {
            if (compiler == null)
                return;

            if (compiler.Profile != profile)
                compiler.Profile = profile;

            foreach (CInspectraMarker fr in listWithMarkers)
                compiler.CompileExpression(fr.CenterExpressionInfo, false, true);
        }

        /// <summary>
        /// Bands carry two expressions each, so every band's center and delta are compiled.
        /// </summary>
        public void CompileExpressions(BindingList<CInspectraBand> listWithBands, InspectraProfileBase profile)
        {
            if (compiler == null)
                return;

            if (compiler.Profile != profile)
                compiler.Profile = profile;

            foreach (CInspectraBand band in listWithBands)
            {
                compiler.CompileExpression(band.CenterExpressionInfo, false, true);
                compiler.CompileExpression(band.DeltaExpressionInfo, false, true);
            }
        }


        /// <summary>
        /// Binds a fresh empty list so Markers is never null, clears Profile, and tells an open
        /// wizard that the profile changed. With Profile null, DecideOnNewRowVisibility shows the
        /// bottom row whenever it is allowed.
        /// </summary>
        public void LoadNoMarkers()
        {
            gridMarkers.DataSource = new BindingList<CInspectraMarker>();
            Profile = null;
            gridMarkers.RefreshDataSource();
            if (BMWizardWrapper != null && BMWizardWrapper.CurrentBMWizardForm != null)
                BMWizardWrapper.CurrentBMWizardForm.ProfileChanged();
            DecideOnNewRowVisibility();
            UpdateExternalButtons();
        }

        /// <summary>
        /// With Profile null this takes the LoadMarkers path that empties and locks the grid.
        /// </summary>
        public void ReloadMarkers()
        {
            LoadMarkers(Profile, true);
        }

        /// <summary>
        /// Loads a profile into the grid, or clears and locks the grid when the profile is null.
        /// compileExpressions also reconfigures the shared compiler for this profile before
        /// binding, so the later compile step uses it.
        /// </summary>
        public void LoadMarkers(InspectraProfileWithMarkers profile, bool compileExpressions = false)
        {
            if (compileExpressions)
                ConfigureExpressionCompiler(ioConfig, profile, profileType);

            Profile = profile;
            // Dereferences selectCenterFrequencyEdit without a null check, unlike the check two
            // lines below.
            UpdateIntellisensePlaceholders();
            // The local is true when there is no profile or the profile is read-only, and the grid
            // becomes read-only in that case. Example: editable true and IsReadOnly false give
            // false, so the grid is writable and the first editor button is visible.
            bool editableLocal = profile == null || profile.IsReadOnly;
            viewMarkers.OptionsBehavior.ReadOnly = editableLocal;
            if (selectCenterFrequencyEdit != null)
                selectCenterFrequencyEdit.Buttons[0].Visible = editable && !editableLocal;

            if (profile != null)
            {
                // The grid binds the profile's own list, so cell edits and new rows go straight
                // into the profile.
                gridMarkers.DataSource = profile.ProfileMarkers;
                if (compileExpressions)
                    CompileExpressions(profile.ProfileMarkers, profile);
                gridMarkers.RefreshDataSource();
                SetLocked(false);
                DecideOnNewRowVisibility();
                UpdateExternalButtons();
            }
            else
            {
                // LoadNoMarkers unlocks nothing, so SetLocked(true) afterwards leaves the empty
                // grid disabled.
                LoadNoMarkers();
                SetLocked(true);
            }
        }

        /// <summary>
        /// Picks the center column caption from the spectrum flags, in priority order: cepstrum
        /// without order, cepstrum with order, order, CPM, Hz. Example: IsCepstrum false,
        /// OrderEnable true and CPM true give the order caption. A profile that is not a spectrum
        /// profile leaves the caption unchanged.
        /// </summary>
        public void UpdateColumnNames()
        {
            InspectraSpectrumProfile spectrum = Profile as InspectraSpectrumProfile;

            if (spectrum == null)
                return;

            if (spectrum == null)
                colCenterFreq.Caption = Resources.CenterFrequencyHz;
            else if (spectrum.IsCepstrum && !spectrum.OrderEnable)
                colCenterFreq.Caption = Resources.CenterFrequencyCepstrumNormal;
            else if (spectrum.IsCepstrum)
                colCenterFreq.Caption = Resources.CenterFrequencyCepstrumOrder;
            else if (spectrum.OrderEnable)
                colCenterFreq.Caption = Resources.CenterFrequencyOrder;
            else if (spectrum.FrequencyUnitInCPM)
                colCenterFreq.Caption = Resources.CenterFrequencyCPM;
            else
                colCenterFreq.Caption = Resources.CenterFrequencyHz;
        }

        /// <summary>
        /// Locking disables the whole grid control, so it also blocks scrolling and selection.
        /// </summary>
        public void SetLocked(bool locked)
        {
            if (locked)
            {
                gridMarkers.Enabled = false;
            }
            else
            {
                gridMarkers.Enabled = true;
            }
        }

        /// <summary>
        /// Raises Changed only when something has subscribed.
        /// </summary>
        internal void FireChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        #region GridControlEvents

        /// <summary>
        /// Used with BeginInvoke to defer button updates until the grid has finished handling the
        /// event.
        /// </summary>
        private delegate void InvokeDelegate();

        /// <summary>
        /// Posting the update lets the grid finish changing focus before CanMove and CanDelete read
        /// the focused row. During paste or delete this is skipped, because those methods update
        /// the buttons at their end.
        /// </summary>
        void viewMarkers_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if (!pastingOrDeleting)
            {
                BeginInvoke(new InvokeDelegate(UpdateExternalButtons));
            }
        }

        /// <summary>
        /// Commits a name being edited when the grid loses focus, so the rename handling in
        /// ValidatingEditor runs.
        /// </summary>
        void viewMarkers_LostFocus(object sender, EventArgs e)
        {
            if (viewMarkers.FocusedColumn == colName)
                viewMarkers.CloseEditor();
        }

        /// <summary>
        /// Keeps the outer move, delete and wizard buttons in step with the selection, except
        /// during bulk paste or delete.
        /// </summary>
        void viewMarkers_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            if (!pastingOrDeleting)
                UpdateExternalButtons();
        }

        /// <summary>
        /// Runs on every keystroke before the value is committed. The checkbox column only repaints
        /// its row. In the name column, a non-empty text marks the marker used and an empty text
        /// marks it unused.
        /// </summary>
        private void viewMarkers_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            if (e.Column == colUseMarker)
            {
                viewMarkers.RefreshRow(e.RowHandle);
            }
            else if (e.Column == colName && !pastingOrDeleting && viewMarkers.FocusedValue != null && viewMarkers.FocusedRowHandle == e.RowHandle)
            {
                // Row handle to list index. The bounds check guards against the new-item row and
                // stale handles.
                int i = viewMarkers.GetDataSourceRowIndex(e.RowHandle);

                if (!(viewMarkers.DataSource is BindingList<CInspectraMarker> markers))
                    return;

                if (i >= 0 && markers.Count > i)
                {
                    CInspectraMarker m = markers[i];
                    bool wasUsed = m.IsUsed;
                    if (!string.IsNullOrEmpty(e.Value as string))
                    {
                        m.IsUsed = true;
                    }
                    else
                    {
                        //marker is changed to empty because the "+" and "-" button is used, or because of a change of text
                        m.IsUsed = false;
                    }

                    //special code for the placeholder definition if the checkbox "IsUsed" gets checked or unchecked because of a non empty/empty markername value
                    //  the update for this case has to be applied right away in the editor, the rest can be done after validation of the editor
                    if (wasUsed != m.IsUsed)
                    {
                        // When IsUsed flips, the editor is closed, the row is committed and
                        // repainted, and the editor is reopened with the typed text and selection
                        // restored. This lets the user keep typing without losing the caret. It
                        // assumes the active editor is a TextEdit.
                        TextEdit editor = viewMarkers.ActiveEditor as TextEdit;
                        int start = editor.SelectionStart;
                        int length = editor.SelectionLength;
                        viewMarkers.HideEditor();

                        // The temporary handle makes RowStyle paint this row green during the
                        // commit even when the marker has just become unused. It is reset right
                        // after, so later repaints follow IsUsed again.
                        rowHandleInGreenColorTemp = e.RowHandle;     //repaint only this particular row in green color
                        viewMarkers.UpdateCurrentRow();
                        rowHandleInGreenColorTemp = -1;
                        viewMarkers.ShowEditor();
                        editor = viewMarkers.ActiveEditor as TextEdit;
                        editor.EditValue = e.Value;
                        editor.SelectionStart = start;
                        editor.SelectionLength = length;
                    }
                }
            }
        }

        /// <summary>
        /// Committing the checkbox at once makes CellValueChanged fire on the click, instead of
        /// waiting until focus leaves the cell.
        /// </summary>
        private void repositoryItemCheckEdit_CheckedChanged(object sender, EventArgs e)
        {
            if (sender is BaseEdit)
                //auto commit checkbox editor
                viewMarkers.CloseEditor();
        }

        /// <summary>
        /// Ignored during paste and delete and when no profile is loaded. Name edits refresh the
        /// editor's placeholders, recompile once if ValidatingEditor flagged a rename, and notify
        /// the wizard. Every accepted edit repaints its row and raises Changed.
        /// </summary>
        private void viewMarkers_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            if (pastingOrDeleting)
                return;
            if (Profile == null)
                return;

            if (e.Column == colName)
            {
                UpdatePlaceholders(Profile);
                // Set by ValidatingEditor and consumed here, so each rename recompiles all center
                // expressions once.
                if (recompileAfterValidate)
                {
                    CompileExpressions(Markers, Profile);
                    recompileAfterValidate = false;
                }
                UpdateWizardBecauseMarkersChanged();
            }
            //some columns of other rows will also contain new values because FirstRow/Column = true
            viewMarkers.RefreshRow(e.RowHandle);
            FireChanged();
        }

        /// <summary>
        /// Handles name edits on existing rows only. When a non-empty name changes, it builds the
        /// placeholder id mapping. If the profile reports that placeholders must be renamed, the
        /// user is asked, and Yes applies the renaming. A recompile is flagged whatever the answer.
        /// Example: "A" renamed to "" still counts.
        /// </summary>
        private void viewMarkers_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
        {
            if (viewMarkers.FocusedColumn == colName && viewMarkers.FocusedRowHandle >= 0 && !viewMarkers.IsNewItemRow(viewMarkers.FocusedRowHandle))
            {
                // Cast without a null check. The focused handle was checked to be a real, non-new
                // row.
                CInspectraMarker m = viewMarkers.GetRow(viewMarkers.FocusedRowHandle) as CInspectraMarker;
                string old = m.MarkerName;
                string newValue = e.Value as string;
                if (!string.IsNullOrEmpty(old) && old != newValue)
                {
                    Dictionary<string, string> nameChanges = new Dictionary<string, string>();
                    FillNameChanges(nameChanges, m, old, newValue);

                    if (Profile != null && Profile.PlaceholderNameChangesRequired(nameChanges))
                    {
                        string questionMessage = string.Format(Resources.ReplaceMarkerPlaceholdersMessage, old, newValue);
                        string questionCaption = Resources.ReplacePlaceholders;
                        if (DialogResult.Yes == MessageBox.Show(FindForm(), questionMessage, questionCaption, MessageBoxButtons.YesNo))
                            Profile.PerformPlaceholderNameChangesInProfile(nameChanges);
                    }

                    recompileAfterValidate = true;
                }
            }
        }

        /// <summary>
        /// One-shot flag that hands information from ValidatingEditor to CellValueChanged.
        /// </summary>
        bool recompileAfterValidate;

        /// <summary>
        /// Builds the center id for the old name twice, once with the last flag true and once with
        /// it false. A mapping from the old id to the new name's id (flag true) is added only when
        /// the two ids differ. Dictionary.Add throws if the same old id is added twice. A null
        /// Profile uses the None type.
        /// </summary>
        private void FillNameChanges(Dictionary<string, string> nameChanges, CInspectraMarker marker, string oldValue, string newValue)
        {
            ProfileBaseType type = Profile?.ProfileType ?? ProfileBaseType.None;

            string oldCenterValue = MarkerPlaceholderDefinition.GetCenterMarkerId(marker.MarkerNumber, oldValue, type, true);
            string nonEmptyCenterValue = MarkerPlaceholderDefinition.GetCenterMarkerId(marker.MarkerNumber, oldValue, type, false);
            if (nonEmptyCenterValue != oldCenterValue)
                nameChanges.Add(oldCenterValue, MarkerPlaceholderDefinition.GetCenterMarkerId(marker.MarkerNumber, newValue, type, true));
        }

        /// <summary>
        /// Negative handles (the new-item row) keep the default color. Data rows are green when
        /// their marker is used or when they are the temporary row set during a name edit.
        /// </summary>
        private void viewMarkers_RowStyle(object sender, RowStyleEventArgs e)
        {
            int rowHandle = e.RowHandle;
            if (rowHandle >= 0)
            {
                int rowIndex = viewMarkers.GetDataSourceRowIndex(rowHandle);
                if (rowIndex >= 0)
                {
                    if (!(viewMarkers.DataSource is BindingList<CInspectraMarker> markers))
                        return;

                    // Indexes the bound list by data source index, which maps handles back to list
                    // positions even while a filter hides rows.
                    if (markers[rowIndex].IsUsed || rowHandleInGreenColorTemp == rowHandle)
                        e.Appearance.BackColor = Color.LightGreen;
                }
            }
        }

        /// <summary>
        /// Fills a right-pointing triangle at alpha 150 of 255, so the indicator beneath shows
        /// through. Example: bounds (0,0,35,20) give the points (0,0), (35,10) and (0,20), with
        /// integer division for the middle.
        /// </summary>
        private static void DrawArrow(Rectangle bounds, Graphics graphics, Color color)
        {
            color = Color.FromArgb(150, color.R, color.G, color.B);
            GraphicsPath path = new GraphicsPath();
            Point p3 = new Point(bounds.Right, (bounds.Top + bounds.Bottom) / 2);
            Point p4 = new Point(bounds.Left, bounds.Bottom);
            path.AddLine(bounds.Location, p3);
            path.AddLine(p3, p4);
            path.AddLine(p4, bounds.Location);
            graphics.FillPath(new SolidBrush(color), path);
        }

        /// <summary>
        /// Draws the indicator column in place of the default row numbers. It first paints the
        /// indicator background with its text and image cleared, then adds wizard marks and the
        /// marker number.
        /// </summary>
        protected void viewMarkers_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            if (!e.Graphics.ClipBounds.IntersectsWith(e.Bounds))
                return;
            GridView view = sender as GridView;
            if (view == null)
                return;
            e.Info.DisplayText = null;
            e.Info.ImageIndex = -1;
            e.Painter.DrawObject(e.Info);

            // On the new-item row, an arrow means the wizard will insert at the end, because no
            // insert marker is chosen. Without an open wizard, Handled stays false and the grid's
            // own drawing is kept.
            if (view.IsNewItemRow(e.RowHandle))
            {
                if (BMWizardWrapper != null && BMWizardWrapper.CurrentBMWizardForm != null && BMWizardWrapper.CurrentBMWizardForm.InsertMarker == null)
                {
                    DrawArrow(e.Bounds, e.Graphics, BMWizardForm.InsertBandColor);
                    e.Handled = true;
                }
            }
            else if (e.RowHandle >= 0)
            {
                CInspectraMarker m = (CInspectraMarker)view.GetRow(e.RowHandle);
                if (m == null)
                    return;

                // Wizard marks are drawn only while the wizard form is enabled: a filled cell for
                // its current marker and an arrow for its insert marker. Both can appear on the
                // same row.
                if (BMWizardWrapper != null && BMWizardWrapper.CurrentBMWizardForm != null && BMWizardWrapper.CurrentBMWizardForm.Enabled)
                {
                    if (m == BMWizardWrapper.CurrentBMWizardForm.CurrentMarker)
                    {
                        e.Graphics.FillRectangle(new SolidBrush(BMWizardForm.CurrentBandColor), e.Bounds);
                    }
                    if (m == BMWizardWrapper.CurrentBMWizardForm.InsertMarker)
                    {
                        DrawArrow(e.Bounds, e.Graphics, BMWizardForm.InsertBandColor);
                    }
                }

                // The number sits 2 pixels lower with a 4-pixel right margin. Far alignment
                // right-aligns it within the 35-pixel indicator width set by the designer.
                RectangleF textBounds = new RectangleF(e.Bounds.Left, e.Bounds.Top + 2, e.Bounds.Width - 4, e.Bounds.Height);
                uint n = (uint)m.MarkerNumber;
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Far;
                e.Graphics.DrawString(n.ToString(), e.Appearance.Font, e.Appearance.GetForeBrush(e.Cache), textBounds, format);
                e.Handled = true;
            }


        }

        #region keyboard paste
        /// <summary>
        /// Set by Ctrl+V just before Paste and consumed by the next ShownEditor.
        /// </summary>
        private bool bPastedViaKeyboard;

        /// <summary>
        /// A click on the empty area below the rows commits a pending edit and the current row, so
        /// the new-item row is not left half-entered.
        /// </summary>
        private void viewMarkers_MouseDown(object sender, MouseEventArgs e)
        {
            GridView view = sender as GridView;

            if (view.CalcHitInfo(e.X, e.Y).HitTest == GridHitTest.EmptyRow)
            {
                view.CloseEditor();
                view.UpdateCurrentRow();
            }
        }

        /// <summary>
        /// After a keyboard paste, an editor that opens is discarded: the row update is cancelled
        /// and the editor closed, so the pasted values are not overwritten. In any other case, when
        /// the sender is a BaseEdit, a one-shot MouseUp handler is attached and recorded in the
        /// flag.
        /// </summary>
        void viewMarkers_ShownEditor(object sender, EventArgs e)
        {
            if (bPastedViaKeyboard)
            {
                bPastedViaKeyboard = false;
                viewMarkers.CancelUpdateCurrentRow();
                viewMarkers.CloseEditor();
            }
            else
            {
                if (sender is BaseEdit edit)
                {
                    edit.MouseUp += edit_MouseUp;
                    bEditorEventHandlerPresent = true;
                }
            }
        }

        /// <summary>
        /// True while edit_MouseUp is attached, so it is detached exactly once by whichever runs
        /// first, HiddenEditor or the handler itself.
        /// </summary>
        bool bEditorEventHandlerPresent;

        /// <summary>
        /// Detaches the MouseUp handler if the editor closes before any mouse-up, so no handler is
        /// left on a reused editor.
        /// </summary>
        void viewMarkers_HiddenEditor(object sender, EventArgs e)
        {
            if (bEditorEventHandlerPresent)
            {
                if (sender is BaseEdit edit)
                {
                    bEditorEventHandlerPresent = false;
                    edit.MouseUp -= edit_MouseUp;
                }
            }
        }

        /// <summary>
        /// Detaches itself on the first mouse-up, then selects all text. The select-all set on
        /// mouse down therefore holds after the button is released.
        /// </summary>
        void edit_MouseUp(object sender, MouseEventArgs e)
        {
            if (sender is BaseEdit edit && bEditorEventHandlerPresent)
            {
                bEditorEventHandlerPresent = false;
                edit.MouseUp -= edit_MouseUp;
            }

            if (sender is BaseEdit edit2)
            {
                edit2.SelectAll();
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Clicking a column header fills the rows below the focused row with its value.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void viewMarkers_MouseUp(object sender, MouseEventArgs e)
        {
            // Shift held gives replaceAllValues false, so only empty values are filled. The name
            // column is handed to HeaderClicking. The use column copies the focused marker's
            // IsUsed to each following row handle until GetRow returns null. Example: focused row
            // 2 used, five rows, so rows 3 and 4 become used.
            GridView view = sender as GridView;
            if (view == null)
                return;
            GridColumn column = HeaderClicking.GetSelectedColumn(view, e, true);
            if (column == null)
                return;

            int focusedRow = viewMarkers.FocusedRowHandle;
            CInspectraMarker m = viewMarkers.GetRow(focusedRow) as CInspectraMarker;

            bool ignoreExistingValuesForEachColumn = (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
            bool replaceAllValues = !ignoreExistingValuesForEachColumn;

            if (column == colName)
            {
                HeaderClicking.HandleNameHeaderClicking(viewMarkers, focusedRow, colName, replaceAllValues, false);
            }
            else if (column == colUseMarker && m != null)
            {
                bool used = m.IsUsed;
                while (m != null)
                {
                    focusedRow++;
                    m = viewMarkers.GetRow(focusedRow) as CInspectraMarker;
                    if (m == null)
                        break;
                    m.IsUsed = used;
                }
                FireChanged();
            }

            //repaint the new values
            gridMarkers.RefreshDataSource();    //don't know why, but invalidate doesn't repaint the ExpressionInfo column correctly
        }

        /// <summary>
        /// Allows a header-click fill to replace an expression when existing values are ignored, or
        /// when the expression is null, empty or exactly "0". Example: ("5", false) gives false and
        /// ("0", false) gives true.
        /// </summary>
        public static bool ReplaceExprAllowedByHeaderClicking(bool bIgnoreExistingValues, string expression)
        {
            return (bIgnoreExistingValues) || (String.IsNullOrEmpty(expression) || expression == "0");
        }



        /// <summary>
        /// The interface overload asks whether any marker exists at all.
        /// </summary>
        public bool CanCopy()
        {
            return CanCopy(true);
        }

        /// <summary>
        /// With true it needs a non-empty marker list. With false it needs at least one selected
        /// row that holds a marker. Markers must not be null.
        /// </summary>
        public bool CanCopy(bool copyAllTrueSelectedRowsFalse)
        {
            int n = Array.FindAll(viewMarkers.GetSelectedRows(), x => viewMarkers.GetRow(x) is CInspectraMarker).Length;

            if (copyAllTrueSelectedRowsFalse)
                return Markers.Count > 0;

            return n > 0;
        }

        /// <summary>
        /// Closes the editor first so a pending edit is included. Each copied row becomes the
        /// visible column values joined by tabs, ending in CRLF. Cells are converted by string
        /// concatenation, so a null becomes empty text and a checkbox becomes True or False. The
        /// new-item row is never copied.
        /// </summary>
        public void Copy(bool bSelectedRows)
        {
            GridView view = viewMarkers;
            if (view == null)
                return;
            view.CloseEditor();
            ArrayList columnList = new ArrayList();
            // GetVisibleColumn returns null for indices past the visible count, so hidden columns
            // simply drop out.
            for (int i = 0; i < view.Columns.Count; i++)
            {
                GridColumn col = view.GetVisibleColumn(i);
                if (col != null) columnList.Add(col);
            }
            GridColumn[] columns = (GridColumn[])columnList.ToArray(typeof(GridColumn));
            StringBuilder sb = new StringBuilder();
            // Uses loop indices as row handles, which matches list order because sorting and
            // grouping are disabled.
            for (int row = 0; row < view.DataRowCount; row++)
            {
                if (view.IsNewItemRow(row))
                    continue;

                if (!bSelectedRows || view.IsRowSelected(row))
                {
                    for (int i = 0; i < columns.Length; i++)
                    {
                        GridColumn column = columns[i];
                        object o = view.GetRowCellValue(row, column);

                        if (i != 0)
                            sb.Append("\t" + o);
                        else
                            sb.Append(o);
                    }
                    sb.Append("\r\n");
                }
            }
            // A clipboard failure, for example when another process holds the clipboard, silently
            // ends the copy.
            try
            {
                Clipboard.SetDataObject(new DataObject(sb.ToString()), true);
            }
            catch (Exception)
            {
                return;
            }
        }

        //a Copy without parameters is a needed overload because the ICopyPasteHandler Interface is designed for explorer controls where all files are copied from a control
        //however, we like to use copies from within the same table component 
        public void Copy()
        {
            Copy(false);
        }

        /// <summary>
        /// Requires a writable profile and text on the clipboard. Pasting onto the new-item row is
        /// refused once MaxMarkers markers exist, since each pasted line there would add a marker.
        /// </summary>
        public bool CanPaste()
        {
            if (Profile == null || Profile.IsReadOnly)
                return false;
            if (viewMarkers.IsNewItemRow(viewMarkers.FocusedRowHandle) && Markers.Count >= MaxMarkers)
                return false;
            IDataObject dataObject = Clipboard.GetDataObject();
            if (dataObject == null) return false;
            if (!dataObject.GetDataPresent(DataFormats.Text)) return false;

            return true;
        }


        //a Paste without parameters is a needed overload because the ICopyPasteHandler Interface is designed for explorer controls where all files are pasted into a control
        //however, we like to use pastes from within the same table component 
        public virtual void Paste()
        {
            // The interface paste starts at the focused column.
            Paste(true);
        }

        /// <summary>
        /// Silences the per-cell handlers for focus, selection and cell changes while paste or
        /// delete modify many rows.
        /// </summary>
        bool pastingOrDeleting;


        /// <summary>
        /// Writes clipboard lines into consecutive rows from the focused row, and tab fields into
        /// visible columns from the start column. It adds new rows when it reaches the new-item
        /// row. Afterwards it recompiles, offers placeholder renaming once for all changed names,
        /// refreshes, and raises Changed.
        /// </summary>
        public virtual void Paste(bool startOnSelectedCol)
        {
            GridView view = viewMarkers;
            if (view == null)
                return;

            if (Profile == null)
                return;
            IDataObject dataObject = Clipboard.GetDataObject();
            if (dataObject == null)
                return;
            if (!dataObject.GetDataPresent(DataFormats.Text))
                return;
            // Lines are read one at a time. The paste stops at the first empty line or at the end
            // of the text.
            StringReader sr = new StringReader(dataObject.GetData(DataFormats.Text) as string);
            // int.MinValue means no row is focused, so pasting starts at the first row.
            if (view.FocusedRowHandle == int.MinValue)
                view.MoveFirst();

            int focusedRow = view.FocusedRowHandle;
            // startOnSelectedCol false pastes from the first visible column. Ctrl+V and the
            // context menu use this.
            int focusedCol = 0;
            if (view.FocusedColumn != null && startOnSelectedCol)
                focusedCol = view.FocusedColumn.VisibleIndex;

            // Collects visible columns from the start column onward. Example: three visible
            // columns and a start column of 1 give the columns at indices 1 and 2.
            List<GridColumn> columns = new List<GridColumn>();
            for (int colnr = 0; colnr < view.Columns.Count; colnr++)
            {
                GridColumn col = view.GetVisibleColumn(focusedCol + colnr);
                if (col != null)
                    columns.Add(col);
            }

            if (columns.Count == 0)
                return;

            // The flag, the error handler and the abort state are set before any cell changes.
            // Every exit below must undo the flag, the handler and BeginUpdate.
            pastingOrDeleting = true;
            GridColumn[] columnsDestination = columns.ToArray();
            view.InvalidValueException += view_InvalidValueException;
            bPasteAbort = false;
            bPasteFirstError = true;
            BindingList<CInspectraMarker> affectedMarkersWithCenterFreq = new BindingList<CInspectraMarker>();
            Dictionary<string, CInspectraMarker>   columnValuesThatHaveBeenChanged = new Dictionary<string, CInspectraMarker>();

            // Suspends repainting for the whole paste. The message boxes end and resume it so the
            // dialogs do not appear over a frozen grid.
            viewMarkers.BeginUpdate();

            bool rowIsNew = view.IsNewItemRow(focusedRow);
            bool newRowAdded = false;

            string sRowData = sr.ReadLine();
            while (!String.IsNullOrEmpty(sRowData))
            {
                // On the new-item row a real row is added while the count is below MaxMarkers.
                // Otherwise the user is told the limit is reached and the remaining lines are
                // dropped.
                if (rowIsNew)
                {
                    if (Markers.Count < MaxMarkers)
                    {
                        view.AddNewRow();
                        newRowAdded = true;
                    }
                    else
                    {
                        viewMarkers.EndUpdate();    //cancel epression editing, otherwise exception thrown at InvalidValueException
                        MessageBox.Show(this, string.Format(Resources.MaxNbMarkersReachedMessage, MaxMarkers),
                                 Resources.MaxNbMarkersReachedCaption);
                        // Resumes the update so the single EndUpdate at the end stays balanced.
                        viewMarkers.BeginUpdate();
                        break;
                    }
                }

                // Fields are matched by position. Example: start column 1 and destination visible
                // index 2 give source field 1. Missing fields are skipped, and a read-only column
                // still uses up its field.
                string[] sValues = sRowData.Split('\t');
                for (int i = 0; i < columnsDestination.Length; i++)
                {
                    if (columnsDestination[i].ReadOnly)
                        continue;

                    CInspectraMarker m = view.GetRow(focusedRow) as CInspectraMarker;
                    if (m != null)
                    {
                        // Markers are recorded whenever the center column is a destination, so
                        // their expressions are recompiled even if a short line left the field
                        // unchanged.
                        if (columnsDestination[i] == colCenterFreq)
                            affectedMarkersWithCenterFreq.Add(m);

                        int colSource = columnsDestination[i].VisibleIndex - focusedCol;
                        if (colSource < sValues.Length)
                        {
                            try
                            {
                                // Records only the first old name seen for each value, with its
                                // marker. The old ids are later computed from these names against
                                // the marker's pasted name.
                                if (columnsDestination[i] == colName)
                                {
                                    //for the placeholders which needs to be replaced for the renamed markers
                                    var oldName = view.GetRowCellValue(focusedRow, colName) as string;
                                    var newName = sValues[colSource];
                                    if (oldName != newName && !string.IsNullOrEmpty(oldName) && !columnValuesThatHaveBeenChanged.ContainsKey(oldName))
                                        columnValuesThatHaveBeenChanged.Add(oldName, viewMarkers.GetRow(focusedRow) as CInspectraMarker);       //also save the unchanged old value
                                }

                                // Remembered for the error dialog in view_InvalidValueException.
                                pasteRow = focusedRow;
                                pasteColumn = columnsDestination[i];
                                // pasting of expressions must always be done regardless of a possible match, because the
                                // node pointers have moved, even if the expression yield the same string

                                var ei = view.GetRowCellValue(focusedRow, columnsDestination[i]) as ExpressionInfo;
                                // Expression cells are updated in place through Expression. Other
                                // columns go through SetRowCellValue, which can raise
                                // InvalidValueException.
                                if (ei != null)
                                    ei.Expression = sValues[colSource];
                                else
                                    view.SetRowCellValue(focusedRow, columnsDestination[i], sValues[colSource]);
                            }
                            catch (Exception)
                            {
                                // ignore exceptions here, since often the display text accepts values that the control itself
                                // cannot process, like the window length editor control that accepts, for instance "50 secs",
                                // which the control does not accept normally.
                                // In this case, the ValueException should be thrown and we should somehow ignore it
                                view.InvalidValueException -= view_InvalidValueException;
                                // Any exception ends the paste at once: the handler is detached,
                                // the flag cleared and the update ended, and recompiling,
                                // renaming, refreshing and Changed are all skipped.
                                pastingOrDeleting = false;
                                viewMarkers.EndUpdate();
                                return;
                            }

                            // bPasteAbort is set when the user answers Yes in the first-error
                            // dialog. It breaks the column loop here and the line loop below.
                            if (bPasteAbort)
                                break;  //but continue with the other variable updates
                        }
                    }
                }

                if (bPasteAbort)
                    break;  //but continue with the other variable updates

                // If focus does not move, or it lands on the new-item row, the next line adds a
                // new row. A focus of int.MinValue ends the loop.
                int oldFocused = focusedRow;
                view.MoveNext();  //will automatically add a new row if required after last row

                focusedRow = view.FocusedRowHandle;
                rowIsNew = oldFocused == focusedRow || view.IsNewItemRow(focusedRow);
                if (focusedRow == int.MinValue)
                    break;
                sRowData = sr.ReadLine();
            }

            // Detaches the error handler so later edits get the grid's normal invalid-value
            // handling.
            view.InvalidValueException -= view_InvalidValueException;
            pasteColumn = null;

            if (newRowAdded)
            {
                //a new editing row is present at the end, remove it so that after the pastedRow, we can add it again
                view.MovePrev();
                view.MoveNext();
            }


            //variables are modified, so all variables should be recompiled and stored in the ioModuleConfig
            ConfigureExpressionCompiler(ioConfig, Profile, profileType);

            // Builds one combined map of placeholder renames, so the user answers a single
            // question for the whole paste instead of one per row.
            Dictionary<string, string> allNameChanges = new Dictionary<string, string>();
            foreach (KeyValuePair<string, CInspectraMarker> item in columnValuesThatHaveBeenChanged)
            {
                FillNameChanges(allNameChanges, item.Value, item.Key, item.Value.MarkerName);
            }

            if (Profile.PlaceholderNameChangesRequired(allNameChanges))
            {
                string questionMessage2 = Resources.ReplaceBandPlaceholdersMessage2;
                string questionCaption = Resources.ReplacePlaceholders;
                if (DialogResult.Yes == MessageBox.Show(FindForm(), questionMessage2, questionCaption, MessageBoxButtons.YesNo))
                    Profile.PerformPlaceholderNameChangesInProfile(allNameChanges);
            }

            // Only markers whose center column was a destination are recompiled.
            CompileExpressions(affectedMarkersWithCenterFreq, Profile);

            // pastingOrDeleting is cleared only after Changed is raised, so handlers triggered by
            // the refresh stay quiet. EndUpdate comes last and repaints once.
            gridMarkers.RefreshDataSource();
            UpdateWizardBecauseMarkersChanged();
            DecideOnNewRowVisibility();
            UpdateExternalButtons();
            UpdateIntellisensePlaceholders();
            FireChanged();
            pastingOrDeleting = false;
            viewMarkers.EndUpdate();
        }

        /// <summary>
        /// True until the first invalid value, so a paste shows at most one error dialog.
        /// </summary>
        bool bPasteFirstError;
        /// <summary>
        /// Set from the error dialog answer and read by the paste loops.
        /// </summary>
        bool bPasteAbort;

        /// <summary>
        /// Column and row currently being written by Paste, shown in the error message. The column
        /// is null outside a paste.
        /// </summary>
        GridColumn pasteColumn;
        int pasteRow;

        /// <summary>
        /// On the first invalid value it shows the column caption, the row (or the NewRow text for
        /// a negative handle), the value ("NULL" if null) and the error text, and asks Yes/No,
        /// where Yes aborts. Every invalid value, including later ones, gets NoAction, so the grid
        /// shows no dialog of its own.
        /// </summary>
        void view_InvalidValueException(object sender, InvalidValueExceptionEventArgs e)
        {
            if (bPasteFirstError)
            {
                bPasteFirstError = false;
                if (pasteColumn != null)
                {
                    string rowString = pasteRow < 0 ? Resources.NewRow : pasteRow.ToString();
                    gridMarkers.EndUpdate();
                    bPasteAbort = (MessageBox.Show(this, string.Format(Resources.SignalGridPasteError,
                        new object[] { pasteColumn.Caption, rowString, e.Value != null ? e.Value.ToString() : "NULL", e.ErrorText }), "",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Hand) == DialogResult.Yes);
                    gridMarkers.BeginUpdate();
                }
            }
            e.ExceptionMode = ExceptionMode.NoAction;
        }

        /// <summary>
        /// Shortcuts act only when no editor is open. Ctrl+C copies the selected rows. Ctrl+V, when
        /// allowed, moves focus to the first visible column, marks the paste as coming from the
        /// keyboard and pastes from column 0.
        /// </summary>
        private void viewMarkers_KeyDown(object sender, KeyEventArgs e)
        {
            GridView view = sender as GridView;
            if (view != null)
            {
                if (view.IsDefaultState)
                {
                    if (e.KeyData == (Keys.C | Keys.Control))
                    {
                        Copy(true);
                        e.Handled = true;
                    }
                    else if (e.KeyData == (Keys.V | Keys.Control))
                    {
                        if (view.OptionsBehavior.Editable && CanPaste())
                        {
                            viewMarkers.FocusedColumn = viewMarkers.GetVisibleColumn(0);
                            bPastedViaKeyboard = true;
                            Paste(false);
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The same items are added for every menu type. Column-header clicks get a fresh
        /// GridViewMenu. Move, delete, copy and paste are enabled only for the row-area (User)
        /// menu, and find/replace only in editable mode. The wizard items act on the marker under
        /// the mouse.
        /// </summary>
        private void viewMarkers_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
        {
            bool isReadOnly = !editable;

            bool normalMenu = e.MenuType == GridMenuType.User;

            if (e.MenuType == GridMenuType.Column)
                e.Menu = new GridViewMenu(viewMarkers);

            DXMenuItem item = new DXMenuItem(Resources.MoveUp, MoveMarkersUp, Icons.Gui.Standard.Images.ArrowUp(16));
            e.Menu.Items.Add(item);
            item.Enabled = !isReadOnly && CanMoveCurrentMarkers(false) && normalMenu;

            item = new DXMenuItem(Resources.MoveDown, MoveMarkersDown, Icons.Gui.Standard.Images.ArrowDown(16));
            e.Menu.Items.Add(item);
            item.Enabled = !isReadOnly && CanMoveCurrentMarkers(true) && normalMenu;

            item = new DXMenuItem(Resources.Delete, DeleteMarkers, Icons.Gui.Standard.Images.Delete(16));
            e.Menu.Items.Add(item);
            item.Enabled = !isReadOnly && CanDeleteCurrentMarkers() && normalMenu;

            Image imageFindReplace = Resources.replace16;
            Image imageCopy = Icons.Gui.Standard.Images.Copy(16);
            Image imagePaste = Icons.Gui.Standard.Images.Paste(16);
            Image imageWizard = qualelia.View.Utility.Properties.Resources.bands_16.ToBitmap();

            item = new DXMenuItem(Resources.GridFindReplace, ReplacePopupHandler, imageFindReplace);
            item.BeginGroup = true;
            item.Enabled = !isReadOnly;   // for user control without ReadOnly option there is no reason for find/replace
            e.Menu.Items.Add(item);

            item = new DXMenuItem("&" + Resources.CopyMarkers, OnCopyRows, imageCopy);
            e.Menu.Items.Add(item);
            item.Enabled = normalMenu && CanCopy(false);

            item = new DXMenuItem("&" + Resources.Paste, OnPasteRows, imagePaste);
            e.Menu.Items.Add(item);
            item.Enabled = normalMenu && !isReadOnly && CanPaste();

            DXMenuItem wizardMenuItem = new DXMenuItem(Resources.SetFundamental, WizardCurrentHandler, qualelia.View.Utility.Properties.Resources.square_filled_violet_16);
            CInspectraMarker m = viewMarkers.GetRow(e.HitInfo.RowHandle) as CInspectraMarker;
            wizardMenuItem.Tag = m;
            wizardMenuItem.BeginGroup = true;
            e.Menu.Items.Add(wizardMenuItem);
            // Setting the fundamental and the insert position require an open wizard. Opening the
            // wizard requires that none is open and that a profile is loaded.
            wizardMenuItem.Enabled = !isReadOnly && m != null && BMWizardWrapper != null && BMWizardWrapper.CurrentBMWizardForm != null;

            DXMenuItem wizardInsertMenuItem = new DXMenuItem(Resources.SetInsertPosition, WizardInsertionHandler, qualelia.View.Utility.Properties.Resources.green_arrow_16);
            wizardInsertMenuItem.Tag = m;
            e.Menu.Items.Add(wizardInsertMenuItem);
            wizardInsertMenuItem.Enabled = !isReadOnly && m != null && BMWizardWrapper != null && BMWizardWrapper.CurrentBMWizardForm != null;

            item = new DXMenuItem(Resources.OpenWizard, WizardHandler, imageWizard);
            item.BeginGroup = true;
            item.Tag = viewMarkers.GetRow(e.HitInfo.RowHandle) as CInspectraMarker;
            e.Menu.Items.Add(item);
            item.Enabled = !isReadOnly && item.Tag != null && BMWizardWrapper != null && BMWizardWrapper.CurrentBMWizardForm == null && Profile != null;
        }

        /// <summary>
        /// Menu copy takes only the selected rows.
        /// </summary>
        private void OnCopyRows(Object sender, EventArgs e)
        {
            Copy(true);
        }

        /// <summary>
        /// Menu paste starts at the first visible column, like Ctrl+V.
        /// </summary>
        private void OnPasteRows(Object sender, EventArgs e)
        {
            Paste(false);
        }

        /// <summary>
        /// Non-null only while the find/replace form is open.
        /// </summary>
        private cytaRio.QuadaRo.Common.Controls.Grid.ReplaceForm replaceForm;

        /// <summary>
        /// Opens a non-modal find/replace form owned by the parent form and centred on it. Example:
        /// parent at (100,100), size 800x600, form 300x200, placed at (350,300).
        /// </summary>
        private void ReplacePopupHandler(Object sender, EventArgs e)
        {
            replaceForm = new cytaRio.QuadaRo.Common.Controls.Grid.ReplaceForm(viewMarkers, null);
            replaceForm.FormClosing += OnReplaceFormClose;

            // Make it work in a freelance fsd
            ParentForm.AddOwnedForm(replaceForm);
            Point pos = ParentForm.Location;
            Size siz = ParentForm.Size;
            replaceForm.Location = new Point(pos.X + siz.Width / 2 - replaceForm.Width / 2, pos.Y + siz.Height / 2 - replaceForm.Height / 2);

            replaceForm.Show();
        }

        /// <summary>
        /// Detaches the handler and releases ownership so the form is not kept alive, then gives
        /// focus back to the parent form.
        /// </summary>
        private void OnReplaceFormClose(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ParentForm.RemoveOwnedForm(replaceForm);
            replaceForm.FormClosing -= OnReplaceFormClose;
            replaceForm = null;
            ParentForm.Activate();
        }


        /// <summary>
        /// Lets outer code commit a pending cell edit before it reads the markers.
        /// </summary>
        public void CloseEditor()
        {
            viewMarkers.CloseEditor();
        }

        /// <summary>
        /// Feeds the current profile to the center editor. It requires the editor built by
        /// InitAfterConfigIsAvailable.
        /// </summary>
        private void UpdateIntellisensePlaceholders()
        {
            selectCenterFrequencyEdit.Profile = Profile;
        }

        /// <summary>
        /// The new row is already in the list, so Count - 1 is its index. Example: four markers
        /// plus the new row give Count 5 and number 4. New markers start as used.
        /// </summary>
        void viewMarkers_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            CInspectraMarker inspectraMarker = (CInspectraMarker)viewMarkers.GetRow(e.RowHandle);
            if (inspectraMarker == null)
                return;
            inspectraMarker.MarkerNumber = Markers.Count - 1;     //the 'postfix'
            inspectraMarker.IsUsed = true;

            UpdateWizardBecauseMarkersChanged();
            UpdateIntellisensePlaceholders();
        }

        /// <summary>
        /// Context-menu wrappers for the public move and delete methods.
        /// </summary>
        private void MoveMarkersUp(Object sender, EventArgs args)
        {
            MoveCurrentMarkersUp();
        }

        private void MoveMarkersDown(Object sender, EventArgs args)
        {
            MoveCurrentMarkersDown();
        }

        void DeleteMarkers(Object sender, EventArgs args)
        {
            DeleteCurrentMarkers();
        }

        /// <summary>
        /// Hides the new-item row when it is not allowed or when the profile already holds
        /// MaxMarkers markers, and otherwise shows it at the bottom. This can override the setting
        /// made in InitAfterConfigIsAvailable.
        /// </summary>
        public void DecideOnNewRowVisibility()
        {
            if (!newItemAtBottomAllowed)
            {
                viewMarkers.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
                return;
            }

            if (Profile != null)
            {
                if (Profile.ProfileMarkers.Count >= MaxMarkers)
                {
                    viewMarkers.OptionsView.NewItemRowPosition = NewItemRowPosition.None;
                    return;
                }
            }
            viewMarkers.OptionsView.NewItemRowPosition = NewItemRowPosition.Bottom;
        }



        /// <summary>
        /// Passes the move-up, move-down, delete and wizard states to the outer editable control,
        /// if there is one.
        /// </summary>
        private void UpdateExternalButtons()
        {
            if (editableTableControl != null)
                editableTableControl.UpdateButtons(CanMoveCurrentMarkers(false), CanMoveCurrentMarkers(true), CanDeleteCurrentMarkers(), CanOpenWizard());
        }

        /// <summary>
        /// Applying multiselect in such cases can result in odd behaviour (e.g. a focus row outside the selected row or a focused row without a selection)
        /// So always assume multiselect in those cases
        /// </summary>
        /// <param name="focusedRowHandle"></param>
        /// <param name="selectedRows"></param>
        private void GetSelectedAndFocusedRows(out int focusedRowHandle, out int[] selectedRows)
        {
            // Falls back to the focused row alone when it is not part of the selection. Example:
            // selection {2,3} with focus on 5 gives {5}. A negative focused handle is returned as
            // is, and callers reject it.
            focusedRowHandle = viewMarkers.FocusedRowHandle;
            selectedRows = viewMarkers.GetSelectedRows();

            bool bFoundFocused = false;
            foreach (int i in selectedRows)
            {
                if (i == viewMarkers.FocusedRowHandle)
                {
                    bFoundFocused = true;
                    break;
                }
            }

            if (!bFoundFocused)
                selectedRows = new int[] { focusedRowHandle };
        }

        /// <summary>
        /// True only for a writable profile whose focused row and every row to delete are real data
        /// rows. Any negative handle or empty row disables deletion.
        /// </summary>
        public bool CanDeleteCurrentMarkers()
        {
            if (Profile == null || Profile.IsReadOnly)
                return false;

            int focusedRowHandle;
            int[] selectedRows;
            GetSelectedAndFocusedRows(out focusedRowHandle, out selectedRows);

            if (selectedRows.Length == 0)
                return false;

            if (focusedRowHandle < 0)
                return false;

            if (viewMarkers.GetRow(focusedRowHandle) == null)
                return false;

            foreach (int i in selectedRows)
            {
                if (i < 0)
                    return false;

                if (viewMarkers.GetRow(i) == null)
                    return false;
            }

            return true;
        }


        /// <summary>
        /// Up requires every marker number to be above 0. Down requires each number to be below
        /// Count and Count below MaxMarkers. Example: ten markers and a last marker numbered 9
        /// allow down, and MoveCurrentMarkers then appends an empty marker.
        /// </summary>
        public bool CanMoveCurrentMarkers(bool moveDown)
        {
            if (Profile == null || Profile.IsReadOnly)
                return false;

            int focusedRowHandle;
            int[] selectedRows;
            GetSelectedAndFocusedRows(out focusedRowHandle, out selectedRows);

            if (selectedRows.Length == 0)
                return false;

            foreach (int i in selectedRows)
            {
                if (i < 0)
                    return false;

                CInspectraMarker m = (CInspectraMarker)viewMarkers.GetRow(i);
                if (m == null)
                    return false;

                int markerNumber = m.MarkerNumber;

                if (!moveDown && markerNumber <= 0)
                    return false;
                else if (moveDown)
                {
                    if (markerNumber >= Markers.Count || Markers.Count >= MaxMarkers)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Moves the focused-or-selected markers one place through Profile.SwitchMarkers, then
        /// selects the new positions and keeps focus on the focused marker. Moving the last marker
        /// down first appends an empty marker numbered Count, so there is a slot to switch into.
        /// </summary>
        public void MoveCurrentMarkers(bool moveDown)
        {
            if (Profile == null)
                return;
            viewMarkers.CloseEditor();

            int focusedRowHandle;
            int[] selectedRows;
            GetSelectedAndFocusedRows(out focusedRowHandle, out selectedRows);
            int nMarkerNumber;

            //moving down requires that the first selected row is moved down first, and so on
            Array.Sort(selectedRows);
            // Moving up goes in ascending order so each upper neighbour has already moved out of
            // the way. The reversal gives the matching order for moving down.
            if (moveDown)
                Array.Reverse(selectedRows);

            if (focusedRowHandle < 0)
                return;

            CInspectraMarker m = (CInspectraMarker)viewMarkers.GetRow(focusedRowHandle);
            if (m == null)
                return;

            nMarkerNumber = m.MarkerNumber;

            List<int> movedRowHandles = new List<int>();

            foreach (int i in selectedRows)
            {
                // A negative or empty row ends the method before selection, focus and
                // notifications are updated.
                if (i < 0)
                    return;

                CInspectraMarker m2 = (CInspectraMarker)viewMarkers.GetRow(i);
                if (m2 == null)
                    return;

                int markerNumber = m2.MarkerNumber;

                if (!moveDown && markerNumber > 0)
                {
                    int newPos = markerNumber - 1;
                    movedRowHandles.Add(newPos);
                    Profile.SwitchMarkers(ioConfig, markerNumber, newPos);
                    if (i == focusedRowHandle)     // save for updating
                        nMarkerNumber = newPos;    // selection and focus
                }
                else if (moveDown && markerNumber <= Markers.Count - 1)
                {
                    int newPos = markerNumber + 1;
                    movedRowHandles.Add(newPos);

                    if (markerNumber == Markers.Count - 1 && Markers.Count <= MaxMarkers)   //in order to allow moving markers from the bottom place to the empty row at the bottom (so add a new empty item, but only when needed)
                    {
                        // next to constraint above we might be about to add the 513th marker
                        // avoid this
                        if (Markers.Count > MaxMarkers)
                            continue;

                        // The appended marker is numbered with its own index, keeping numbers
                        // equal to list positions.
                        CInspectraMarker mNew = new CInspectraMarker();
                        mNew.MarkerNumber = Profile.ProfileMarkers.Count;
                        Profile.ProfileMarkers.Add(mNew);
                    }

                    Profile.SwitchMarkers(ioConfig, markerNumber, newPos);
                    if (i == focusedRowHandle)    // save for updating
                        nMarkerNumber = newPos;   // selection and focus
                }
                else
                {
                    // Markers that cannot move stay selected at their current number.
                    movedRowHandles.Add(markerNumber);
                }
            }

            // Marker numbers are used as data indices and converted to row handles for the new
            // selection and focus.
            viewMarkers.ClearSelection();
            foreach (int rowHandle in movedRowHandles)
            {
                viewMarkers.SelectRow(viewMarkers.GetRowHandle(rowHandle));
            }
            viewMarkers.FocusedRowHandle = (viewMarkers.GetRowHandle(nMarkerNumber));
            viewMarkers.Focus();
            // Scrolls to the first moved position. Its handle comes straight from the marker
            // number.
            if (movedRowHandles.Count > 0)      // just select first, we don't know which one is top row graphically sorted
                viewMarkers.MakeRowVisible(movedRowHandles[0], false);
            UpdateWizardBecauseMarkersChanged();
            UpdateExternalButtons();
            UpdateIntellisensePlaceholders();
            FireChanged();
        }

        /// <summary>
        /// The public wrappers update the buttons again after the move.
        /// </summary>
        public void MoveCurrentMarkersUp()
        {
            MoveCurrentMarkers(false);
            UpdateExternalButtons();
        }

        public void MoveCurrentMarkersDown()
        {
            MoveCurrentMarkers(true);
            UpdateExternalButtons();
        }

        /// <summary>
        /// Deletes the focused-or-selected rows from the highest index down, so earlier indices
        /// stay valid. Each run of adjacent indices is renumbered once. Example: indices {7,6,3}
        /// remove 7 and 6, call Decrease(8,2), then remove 3 and call Decrease(4,1).
        /// </summary>
        public void DeleteCurrentMarkers()
        {
            // The finally block clears the flag and updates the buttons even after the early
            // returns.
            pastingOrDeleting = true;
            try
            {
                int focusedRowHandle;
                int[] selectedRows;
                GetSelectedAndFocusedRows(out focusedRowHandle, out selectedRows);

                if (selectedRows.Length == 0)
                    return;

                if (focusedRowHandle < 0)
                    return;

                Array.Sort(selectedRows);
                Array.Reverse(selectedRows);

                int nrInARow = 0;
                int previousDataIndex = -1;

                foreach (int i in selectedRows)
                {
                    if (viewMarkers.GetRow(i) == null)
                        continue;

                    int dataIndex = viewMarkers.GetDataSourceRowIndex(i);
                    if (dataIndex >= 0 && dataIndex < Markers.Count)
                    {
                        // A gap in the indices closes the current run: placeholders from the index
                        // just past the run are shifted down by the run's length.
                        if (nrInARow > 0 && dataIndex != previousDataIndex - 1)
                        {
                            //the marker numbers have decreased because some selected rows are deleted, so prefixes and postfixes need to be updated as well
                            Profile.DecreaseMarkerNumberOfPlaceholders(ioConfig, previousDataIndex + nrInARow, nrInARow);
                            nrInARow = 0;
                        }

                        // Removes by data index. The false flag and ioConfig are passed on to the
                        // profile.
                        Profile.RemoveMarker(dataIndex, false, ioConfig);  //update the marker id of the other places
                        nrInARow++;
                        previousDataIndex = dataIndex;
                    }
                }

                if (nrInARow > 0)
                {
                    Profile.DecreaseMarkerNumberOfPlaceholders(ioConfig, previousDataIndex + nrInARow, nrInARow);
                }

                // After removals, the view's layout is refreshed and selection and focus are
                // cleared, because the old handles no longer match the markers.
                viewMarkers.LayoutChanged();
                viewMarkers.ClearSelection();
                viewMarkers.FocusedRowHandle = -1;
                viewMarkers.Focus();
                UpdateWizardBecauseMarkersChanged();
                DecideOnNewRowVisibility();
                UpdateIntellisensePlaceholders();
                FireChanged();
            }

            finally
            {
                pastingOrDeleting = false;
                UpdateExternalButtons();
            }
        }

        /// <summary>
        /// The wizard is available only for spectrum and cepstrum tables and when the focused row
        /// holds a marker.
        /// </summary>
        public bool CanOpenWizard()
        {
            return ((profileType == ProfileBaseType.Spectrum || profileType == ProfileBaseType.Cepstrum)
            && viewMarkers.GetFocusedRow() is CInspectraMarker);
        }

        /// <summary>
        /// Ignores a start outside the list. It always clears the selection and then selects
        /// selectionCount rows from the start's row handle. Example: start 2, count 3 selects
        /// handles 2 to 4, while a count of 0 only clears.
        /// </summary>
        public void SelectMarkers(int markerNumberStart, int selectionCount)
        {
            if (markerNumberStart < 0 || markerNumberStart >= Markers.Count)
                return;

            int rowHandle = viewMarkers.GetRowHandle(markerNumberStart);

            viewMarkers.ClearSelection();
            if (selectionCount > 0)
            {
                viewMarkers.SelectRows(rowHandle, rowHandle + selectionCount - 1);
            }
        }

        #region wizard

        /// <summary>
        /// Opens at most one wizard at a time, in Marker mode, for the marker from the menu item's
        /// Tag or else for the focused row. The form is registered and shown, owned by the shared
        /// wizard parent, only when it comes up Enabled.
        /// </summary>
        private void WizardHandler(object sender, EventArgs e)
        {
            if (BMWizardWrapper == null)
                return;
            if (BMWizardWrapper.CurrentBMWizardForm != null)
                return;

            CInspectraMarker m;

            DXMenuItem menuItem = sender as DXMenuItem;

            if (menuItem != null)
                m = menuItem.Tag as CInspectraMarker;
            else
                m = viewMarkers.GetFocusedRow() as CInspectraMarker;

            if (m == null)
                return;

            //not using gridcontrol.Parent becuase otherwise the wizard would open behind a possible framework form (eg qualeliaAnalyzer config window),
            //  which would then also shut the wizard window if its parent is shut.
            //  Note that this only effects windowed forms, opened with .Show(), not .ShowDialog() because otherwise the parent form is blocked, and
            //  therefore the wizard could not be edited.

            var wizard = new BMWizardForm(null, BMWizardWrapper.BandControl, m, this, WizardFormMode.Marker, ioConfig);
            if (wizard.Enabled)
            {
                BMWizardWrapper.CurrentBMWizardForm = wizard;
                wizard.Show(BMWizardForm.ParentFormForWizards);
            }
        }

        /// <summary>
        /// With no menu item as sender, the wizard opens for the focused marker.
        /// </summary>
        public void OpenWizard()
        {
            WizardHandler(null, EventArgs.Empty);
        }

        /// <summary>
        /// Tells an open wizard that the marker list changed and calls DisableForm(false) on it.
        /// </summary>
        private void UpdateWizardBecauseMarkersChanged()
        {
            if (BMWizardWrapper != null && BMWizardWrapper.CurrentBMWizardForm != null)
            {
                BMWizardWrapper.CurrentBMWizardForm.MarkersChanged();
                BMWizardWrapper.CurrentBMWizardForm.DisableForm(false);
            }
        }

        /// <summary>
        /// Makes the clicked marker the wizard's current marker, which the indicator then fills.
        /// The menu enables this item only while a wizard is open.
        /// </summary>
        private void WizardCurrentHandler(object sender, EventArgs e)
        {
            DXMenuItem menuItem = sender as DXMenuItem;
            if (menuItem != null)
            {
                CInspectraMarker m = menuItem.Tag as CInspectraMarker;
                if (m != null)
                {
                    BMWizardWrapper.CurrentBMWizardForm.CurrentMarker = m;
                }
            }
        }

        /// <summary>
        /// Makes the clicked marker the wizard's insert position, which the indicator marks with an
        /// arrow.
        /// </summary>
        private void WizardInsertionHandler(object sender, EventArgs e)
        {
            DXMenuItem menuItem = sender as DXMenuItem;
            if (menuItem != null)
            {
                CInspectraMarker m = menuItem.Tag as CInspectraMarker;
                if (m != null)
                {
                    BMWizardWrapper.CurrentBMWizardForm.InsertMarker = m;
                }
            }
        }


        #endregion
        /// <summary>
        /// Public repaint, for outer code that has changed markers or wizard state.
        /// </summary>
        public void InvalidateGridview()
        {
            viewMarkers.Invalidate();
        }

        #region Component Designer generated code

        /// <summary>
        /// Replaced by AdditionalInitialize with a container that owns the tooltip controller.
        /// </summary>
        private System.ComponentModel.IContainer components;
        protected DevExpress.XtraGrid.GridControl gridMarkers;
        protected DevExpress.XtraGrid.Views.Grid.GridView viewMarkers;
        /// <summary>
        /// Column bound to MarkerName, edited with a plain text editor.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn colName;
        /// <summary>
        /// Column bound to CenterExpressionInfo. Its editor is set in InitRepositoryItems.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn colCenterFreq;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        /// <summary>
        /// Column bound to IsUsed, edited with a checkbox that commits on each click.
        /// </summary>
        private DevExpress.XtraGrid.Columns.GridColumn colUseMarker;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit;

        /// <summary>
        /// Disposing the container also disposes the tooltip controller created in
        /// AdditionalInitialize.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: three bound columns, multi-select rows, and no user sorting, grouping,
        /// filtering or column moving. Visible order therefore follows the bound list, apart from
        /// the IsUsed filter that OnlyShowUsedMarkers can apply.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InspectraMarkerTableControl));
            DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
            this.gridMarkers = new cytaRio.QuadaRo.Common.Controls.Grid.GridControl2();
            this.viewMarkers = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.colCenterFreq = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUseMarker = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.gridMarkers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewMarkers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // gridMarkers
            // 
            resources.ApplyResources(this.gridMarkers, "gridMarkers");
            gridLevelNode1.RelationName = "Level1";
            this.gridMarkers.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1});
            this.gridMarkers.MainView = this.viewMarkers;
            this.gridMarkers.Name = "gridMarkers";
            this.gridMarkers.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit1,
            this.repositoryItemCheckEdit});
            this.gridMarkers.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.viewMarkers});
            // 
            // viewMarkers
            // 
            this.viewMarkers.Appearance.Row.BackColor = ((System.Drawing.Color)(resources.GetObject("viewMarkers.Appearance.Row.BackColor")));
            this.viewMarkers.Appearance.Row.Options.UseBackColor = true;
            this.viewMarkers.Appearance.Row.Options.UseTextOptions = true;
            this.viewMarkers.Appearance.Row.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.viewMarkers.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colName,
            this.colCenterFreq,
            this.colUseMarker});
            this.viewMarkers.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
            this.viewMarkers.GridControl = this.gridMarkers;
            this.viewMarkers.HorzScrollVisibility = DevExpress.XtraGrid.Views.Base.ScrollVisibility.Never;
            this.viewMarkers.IndicatorWidth = 35;
            this.viewMarkers.Name = "viewMarkers";
            this.viewMarkers.OptionsBehavior.AutoPopulateColumns = false;
            this.viewMarkers.OptionsBehavior.AutoSelectAllInEditor = false;
            this.viewMarkers.OptionsBehavior.AutoUpdateTotalSummary = false;
            this.viewMarkers.OptionsBehavior.KeepGroupExpandedOnSorting = false;
            this.viewMarkers.OptionsCustomization.AllowColumnMoving = false;
            this.viewMarkers.OptionsCustomization.AllowFilter = false;
            this.viewMarkers.OptionsCustomization.AllowGroup = false;
            this.viewMarkers.OptionsCustomization.AllowSort = false;
            this.viewMarkers.OptionsDetail.AllowZoomDetail = false;
            this.viewMarkers.OptionsDetail.EnableMasterViewMode = false;
            this.viewMarkers.OptionsMenu.EnableColumnMenu = false;
            this.viewMarkers.OptionsMenu.EnableFooterMenu = false;
            this.viewMarkers.OptionsMenu.EnableGroupPanelMenu = false;
            this.viewMarkers.OptionsNavigation.EnterMoveNextColumn = true;
            this.viewMarkers.OptionsPrint.AutoWidth = false;
            this.viewMarkers.OptionsPrint.ExpandAllGroups = false;
            this.viewMarkers.OptionsPrint.PrintFooter = false;
            this.viewMarkers.OptionsPrint.PrintGroupFooter = false;
            this.viewMarkers.OptionsPrint.PrintHeader = false;
            this.viewMarkers.OptionsPrint.PrintHorzLines = false;
            this.viewMarkers.OptionsPrint.PrintVertLines = false;
            this.viewMarkers.OptionsSelection.EnableAppearanceFocusedRow = false;
            this.viewMarkers.OptionsSelection.EnableAppearanceHideSelection = false;
            this.viewMarkers.OptionsSelection.MultiSelect = true;
            this.viewMarkers.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.viewMarkers.OptionsView.ShowDetailButtons = false;
            this.viewMarkers.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.viewMarkers.OptionsView.ShowGroupPanel = false;
            this.viewMarkers.ScrollStyle = DevExpress.XtraGrid.Views.Grid.ScrollStyleFlags.LiveVertScroll;
            this.viewMarkers.RowStyle += new DevExpress.XtraGrid.Views.Grid.RowStyleEventHandler(this.viewMarkers_RowStyle);
            this.viewMarkers.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.viewMarkers_CellValueChanged);
            this.viewMarkers.MouseDown += new System.Windows.Forms.MouseEventHandler(this.viewMarkers_MouseDown);
            this.viewMarkers.MouseUp += new System.Windows.Forms.MouseEventHandler(this.viewMarkers_MouseUp);
            // 
            // colName
            // 
            this.colName.AppearanceCell.Options.UseTextOptions = true;
            this.colName.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.colName, "colName");
            this.colName.ColumnEdit = this.repositoryItemTextEdit1;
            this.colName.FieldName = "MarkerName";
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
            // colCenterFreq
            // 
            this.colCenterFreq.AppearanceCell.Options.UseTextOptions = true;
            this.colCenterFreq.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.colCenterFreq, "colCenterFreq");
            this.colCenterFreq.FieldName = "CenterExpressionInfo";
            this.colCenterFreq.Name = "colCenterFreq";
            // 
            // colUseMarker
            // 
            resources.ApplyResources(this.colUseMarker, "colUseMarker");
            this.colUseMarker.ColumnEdit = this.repositoryItemCheckEdit;
            this.colUseMarker.FieldName = "IsUsed";
            this.colUseMarker.Name = "colUseMarker";
            // 
            // repositoryItemCheckEdit
            // 
            resources.ApplyResources(this.repositoryItemCheckEdit, "repositoryItemCheckEdit");
            this.repositoryItemCheckEdit.Name = "repositoryItemCheckEdit";
            // 
            // InspectraMarkerTableControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridMarkers);
            this.Name = "InspectraMarkerTableControl";
            ((System.ComponentModel.ISupportInitialize)(this.gridMarkers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.viewMarkers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
