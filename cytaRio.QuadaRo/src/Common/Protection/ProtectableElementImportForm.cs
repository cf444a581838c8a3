/*
 * Lets the user pick which protectable elements from an IO file are imported into an existing
 * protection manager, and how name clashes are resolved. LoadIoFile must run first: it parses the
 * file into a separate TemporaryProfileManager, keeps the elements matching the main and secondary
 * type filters, and then LoadFileHelp fills the name dropdown and builds one
 * ImportElementViewObject row per kept element. Grid events keep the Import checkboxes, the name
 * editor and the OK button in step. Clicking OK passes the bound rows to IOImporter, which calls
 * ResolveConflict on each clash; that either merges, reuses an "apply to all" choice or asks
 * through ShowImportConflictDialog. existingProtectionManager, temporaryElementsManager and
 * dataSource are set while loading and read by every later step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using cytaRio.Shared.Inspectra;
using DevExpress.XtraGrid.Columns;
using cytaRio.QuadaRo.Properties;

namespace cytaRio.QuadaRo.Common.Protection
{
    public partial class ProtectableElementImportForm : Form
    {

        #region Members

        /// <summary>
        /// Elements that passed the type filters in LoadIoFile; LoadFileHelp turns each one into
        /// one grid row. Null until LoadIoFile has parsed a file.
        /// </summary>
        protected List<CLoadedElement> cachedLoadedElements;
        /// <summary>
        /// The manager the import goes into; it also supplies the dropdown names and the existing
        /// elements used for unique names.
        /// </summary>
        protected IProtectionManager existingProtectionManager;
        /// <summary>
        /// Rows bound to the grid; rebuilt by LoadFileHelp, scanned by UpdateImportButton and
        /// handed to IOImporter on OK.
        /// </summary>
        protected System.ComponentModel.BindingList<ImportElementViewObject> dataSource;
        protected IProtectableElement firstLoadedElement;

        /// <summary>
        /// Receives the parsed file contents, kept apart from existingProtectionManager until the
        /// import runs.
        /// </summary>
        protected TemporaryProfileManager temporaryElementsManager;

        /// <summary>
        /// Main element type; None adds no entry to the loaded-element type list and lets the
        /// dropdown list every protectable element.
        /// </summary>
        ProtectionElementType filter;

        /// <summary>
        /// True while gridView_ShowingEditor has appended the focused row's own name to the
        /// dropdown; gridView_HiddenEditor removes that last item and clears the flag.
        /// </summary>
        private bool bItemAddedTemp;
        /// <summary>
        /// Holds the "apply to all" choice from a conflict dialog; ImportClick resets it to NotSet,
        /// so it lasts for one import run only.
        /// </summary>
        private ImportConflictResolution defaultImportResolution = ImportConflictResolution.NotSet;

        #endregion //Members



        #region Construction

        /// <summary>
        /// Wires the grid and editor events that InitializeComponent leaves unhooked, then sets the
        /// icon for the default filter (None, which maps to the InspectraExpert image).
        /// </summary>
        public ProtectableElementImportForm()
        {
            InitializeComponent();
            gridView.MouseUp += gridView_MouseUp;
            gridView.HiddenEditor += gridView_HiddenEditor;
            gridView.ShowingEditor += gridView_ShowingEditor;
            this.repositoryItemComboBox1.Validating += repositoryItemComboBox1_Validating;
            this.repositoryItemCheckEdit1.EditValueChanged += repositoryItemCheckEdit1_EditValueChanged;

            UpdateIcon();
        }

        #endregion //Construction



        #region Properties

        /// <summary>
        /// Set this before LoadIoFile, because loading and LoadFileHelp read the filter; each
        /// assignment also refreshes the window icon.
        /// </summary>
        public ProtectionElementType ElementTypeFilter
        {
            get => filter;
            set
            {
                filter = value;
                UpdateIcon();
            }
        }

        /// <summary>
        /// Extra types loaded together with ElementTypeFilter; when non-null, ImportClick also sets
        /// the importer's ConversionTarget to the main filter.
        /// </summary>
        public List<ProtectionElementType> SecondaryElementTypeFilters { get; set; } = null;


        /// <summary>
        /// Picks the window icon from the filter; a type without a case leaves img null, so the
        /// current icon stays. The icon is built from the bitmap's handle via GetHicon.
        /// </summary>
        private void UpdateIcon()
        {
            System.Drawing.Image img = null;

            switch (filter)
            {
                case ProtectionElementType.None:
                case ProtectionElementType.BaseProfile:
                case ProtectionElementType.DiagnosticSpectrum:
                case ProtectionElementType.DiagnosticProfile:
                case ProtectionElementType.Preprocessor:
                case ProtectionElementType.Inspectra3:
                    img = qualelia.Icons.Gui.All.Images.InspectraExpert(16);
                    break;

                case ProtectionElementType.Symbol:
                case ProtectionElementType.StrProfileSymbol:
                    img = qualelia.IoConfiguration.SignalTreeImageList.List.Images[(int)qualelia.IoConfiguration.SignalTreeImageList.Images.iconSymbol];
                    break;

                case ProtectionElementType.Mapping7Profile:
                    img = qualelia.IoConfiguration.SignalTreeImageList.List.Images[(int)qualelia.IoConfiguration.SignalTreeImageList.Images.iconMapping7_profile];
                    break;

                case ProtectionElementType.LegacyTable:
                    img = qualelia.IoConfiguration.SignalTreeImageList.List.Images[(int)qualelia.IoConfiguration.SignalTreeImageList.Images.iconLegacyTable];
                    break;

                case ProtectionElementType.PrtMapProfile:
                    img = qualelia.IoConfiguration.SignalTreeImageList.List.Images[(int)qualelia.IoConfiguration.SignalTreeImageList.Images.iconPrtMap_profile];
                    break;

                case ProtectionElementType.SpectrumColorscheme:
                    img = qualelia.IoConfiguration.SignalTreeImageList.List.Images[(int)qualelia.IoConfiguration.SignalTreeImageList.Images.iconColormap];
                    break;

                case ProtectionElementType.ClassificationTable:
                    img = qualelia.IoConfiguration.SignalTreeImageList.List.Images[(int)qualelia.IoConfiguration.SignalTreeImageList.Images.iconAlarmClass];
                    break;

                case ProtectionElementType.TwoDTable:
                    img = qualelia.IoConfiguration.SignalTreeImageList.List.Images[(int)qualelia.IoConfiguration.SignalTreeImageList.Images.iconTwoDTable];
                    break;

                case ProtectionElementType.TwoDProfile:
                    img = qualelia.IoConfiguration.SignalTreeImageList.List.Images[(int)qualelia.IoConfiguration.SignalTreeImageList.Images.iconTwoDChart];
                    break;
            }

            if (img != null)
            {
                Icon = System.Drawing.Icon.FromHandle(((System.Drawing.Bitmap)img).GetHicon());
            }
        }


        public IProtectableElement FirstLoadedElement => firstLoadedElement;

        #endregion //Properties



        #region Internal

        /// <summary>
        /// Keeps the profile name editor open (e.Cancel = true) while its value is neither a
        /// non-empty string nor a ProfileBase; edits in any other column pass unchecked.
        /// </summary>
        void repositoryItemComboBox1_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var editor = gridView.ActiveEditor;

            if (editor == null) return;
            
            if (gridView.FocusedColumn == colImportProfileName)
            {
                e.Cancel = string.IsNullOrEmpty(editor.EditValue as string) && ! (editor.EditValue is ProfileBase);
            }
        }
        
        #endregion //Internal



        #region Event_handling

        /// <summary>
        /// A left click on the Import cell of a data row copies that row's Import value to every
        /// row below it in visible order. Example: visible rows A, B, C with A.Import true;
        /// clicking A's cell sets B and C to true, refreshing only rows whose value changed.
        /// </summary>
        private void gridView_MouseUp(object sender, MouseEventArgs e)
        {
            var hitinfo = gridView.CalcHitInfo(e.Location);

            // Negative handles are the filter or new-item rows; clicks while the cursor is not the
            // default one, or with other buttons, are ignored too.
            int rc = gridView.FocusedRowHandle;
            //if focused item is filter row or 'add new item row', skip processing
            if (gridView == null || rc < 0 || gridView.IsNewItemRow(rc) || Cursor.Current != Cursors.Default || e.Button != MouseButtons.Left)
                return;


            //rows buttons
            if (hitinfo.InColumn && hitinfo.Column == colImport)
            {
                var currentImport = gridView.GetRow(rc) as ImportElementViewObject;

                if (currentImport != null)
                {
                    // Value as currently stored in the clicked row; rows above it are never
                    // touched.
                    var value = currentImport.Import;
                    for (int i = gridView.GetVisibleIndex(rc) + 1; i < gridView.RowCount; i++)
                    {
                        var rci = gridView.GetVisibleRowHandle(i);

                        var impEl = gridView.GetRow(rci) as ImportElementViewObject;
                        if (impEl != null && impEl.Import != value)
                        {
                            impEl.Import = value;
                            gridView.RefreshRow(rci);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Undoes the temporary dropdown entry added in gridView_ShowingEditor; relies on that
        /// entry still being the last item.
        /// </summary>
        void gridView_HiddenEditor(object sender, EventArgs e)
        {
            if (bItemAddedTemp)
            {
                //remove extra item 
                repositoryItemComboBox1.Items.RemoveAt(repositoryItemComboBox1.Items.Count - 1);
                bItemAddedTemp = false;
            }
        }

        /// <summary>
        /// Before editing starts, makes sure the focused row's own Name is among the dropdown
        /// choices. Items are compared by ToString(); if the name already exists nothing is added
        /// and the flag stays false.
        /// </summary>
        void gridView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            int rc = gridView.FocusedRowHandle;
            ImportElementViewObject newObject = gridView.GetRow(rc) as ImportElementViewObject;

            if (newObject == null) 
                return;
            //see if there is an entry in the repositoryItemComboBox yet and add it temporarily if not
            var name = newObject.Name;
            foreach (object item in repositoryItemComboBox1.Items)
            {
                if (item.ToString() == name)
                {
                    return;
                }
            }
            repositoryItemComboBox1.Items.Add(newObject.Name);

            //set the remove flag
            bItemAddedTemp = true;
        }
        
        /// <summary>
        /// Returns Resources.MergeUpperCase when the existing Preprocessor element named after the
        /// row's NewName is an InspectraSpectrumProfile and cbMerge is checked,
        /// Resources.NewUpperCase otherwise, and an empty string for a null row. Reads
        /// existingProtectionManager, so it needs LoadIoFile to have run.
        /// </summary>
        protected string GetImportCaption(ImportElementViewObject viewObject)
        {
            string retval = string.Empty;

            if (viewObject != null)
            {
                IProtectableElement elemOld = existingProtectionManager.GetElement(ProtectionElementType.Preprocessor, viewObject.NewName);

                // If user agreed to merge preprocessor profiles and it is allowed, reject adding this one as new
                if (elemOld is InspectraSpectrumProfile && cbMerge.Checked)
                {
                    retval = Resources.MergeUpperCase;
                }
                else
                {
                    retval = Resources.NewUpperCase;
                }
            }

            return retval;
        }

        /// <summary>
        /// Repaints the grid when the merge choice changes.
        /// </summary>
        private void cbMerge_CheckedChanged(object sender, EventArgs e)
        {
            gridView.Invalidate();
        }
        
        /// <summary>
        /// PostEditor writes the checkbox value into the row first; without it UpdateImportButton
        /// would scan dataSource while the toggled row still holds its old value.
        /// </summary>
        void repositoryItemCheckEdit1_EditValueChanged(object sender, EventArgs e)
        {
            gridView.PostEditor();
            UpdateImportButton();
        }

        /// <summary>
        /// Enables OK only if at least one row has Import set; an empty list disables it. Does
        /// nothing before loading or after the button is disposed.
        /// </summary>
        protected void UpdateImportButton()
        {
            if (dataSource == null || btOk.IsDisposed)
                return;

            bool enabled = false;

            foreach (var el in dataSource)
            {
                if (el.Import)
                {
                    enabled = true;
                    break;
                }
            }

            btOk.Enabled = enabled;
        }


        #endregion // Event_handling



        #region Buttons

        /// <summary>
        /// Callback for the conflict resolution of IOImporter.
        /// </summary>
        private ImportConflictResolution ResolveConflict(
            IProtectableElement existingElement, ImportElementViewObject newElement, object resolutionContext)
        {
            // With either side missing there is no clash to resolve, so NotSet is returned.
            if (existingElement == null || newElement == null)
                return ImportConflictResolution.NotSet;

            // Check if merging has ben allowed
            if (cbMerge.Checked && cbMerge.Visible
                && existingElement is InspectraSpectrumProfile
                && newElement.LoadedProfileFromTextFile is CLoadedInspectraSpectrumProfile)
            {
                // Merging is chosen only when cbMerge is both visible and checked and both the
                // existing and the loaded element are spectrum profiles; it takes precedence over
                // any remembered choice.
                return ImportConflictResolution.Merge;
            }

            // After the user ticked "apply to all", later clashes in the same run reuse that
            // answer without a dialog.
            if (defaultImportResolution != ImportConflictResolution.NotSet)
            {
                // Use resolution selected in previous dialog
                return defaultImportResolution;
            }

            // The field is passed by ref so the dialog can store an "apply to all" answer for the
            // remaining clashes.
            return ShowImportConflictDialog(
                existingElement, newElement, existingProtectionManager, this, ref defaultImportResolution);
        }

        private void ImportClick(object sender, EventArgs e)
        {
            var imp = new IOImporter(existingProtectionManager, temporaryElementsManager, null);

            // configure resolution handling
            imp.ConflictResolution = ResolveConflict;

            // ConversionTarget is set only when secondary filters exist; with just the main filter
            // the importer keeps its default target.
            if (SecondaryElementTypeFilters != null)
            {
                // This allows conversion to multiple alternative types rather just the main one
                imp.ConversionTarget = ElementTypeFilter;
            }

            try
            {
                // Cleared so an "apply to all" answer from an earlier run is not reused.
                defaultImportResolution = ImportConflictResolution.NotSet;
                // DialogResult is set to OK only when Import reports success; the finally block
                // closes the form in every case, even when Import throws.
                if (imp.Import(dataSource))
                {
                    //everything was fine, we can close
                    DialogResult = DialogResult.OK;
                }
            }
            finally
            {
                Close();
            }
        }
        
        /// <summary>
        /// Closes with Cancel; nothing is written to existingProtectionManager.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
        
        #endregion // Buttons


        #region Methods

        /// <summary>
        /// load the file and the protect element names and stuff from the manager
        /// </summary>
        public bool LoadIoFile(IProtectionManager pm, string ioFileName, bool bAllowProtectedElements, bool bAllowNotProtectedElements)
        {
            // With neither protected nor unprotected elements allowed there is nothing to load, so
            // it returns false before changing any state.
            if (!bAllowProtectedElements && !bAllowNotProtectedElements)
            {
                return false;
            }

            //no merging by default
            cbMerge.Visible = false;

            //no new profile names by default
            colImportProfileName.Visible = false;
            // The scheme column is shown only when protected elements may be loaded.
            colProtectionScheme.Visible = bAllowProtectedElements;

            existingProtectionManager = pm;
            // A fresh temporary manager per call, so elements from a previously loaded file are
            // not mixed in.
            temporaryElementsManager = new TemporaryProfileManager();

            // load the profiles into an intermediate, temporary, invisible container
            // to get some immediate information about the loaded elements;
            // that profile manager is not linked into the tree,
            // so some information is not visible for the loaded profiles,
            // but we can extract name, type and resulting scheme name the protect element has/might have
            try
            {
                // parse XML, including validation
                if (CExportToXmlWithProtection.LoadFromXml(ioFileName, temporaryElementsManager, bAllowProtectedElements && !bAllowNotProtectedElements) == false)
                {
                    // The last argument is true only when protected elements are allowed and
                    // unprotected ones are not.
                    return false;
                }

                // Main filter plus secondary filters; an empty list is passed as null rather than
                // as an empty list.
                List<ProtectionElementType> types = new List<ProtectionElementType>();

                if (filter != ProtectionElementType.None)
                {
                    types.Add(filter);
                }

                if (SecondaryElementTypeFilters != null)
                {
                    types.AddRange(SecondaryElementTypeFilters);
                }

                cachedLoadedElements = temporaryElementsManager.LoadElements(bAllowProtectedElements, types.Count > 0 ? types : null);
            }
            catch (Exception exc)
            {
                // Any parse or load error is shown as a message and yields false; LoadFileHelp and
                // the button update are skipped.
                MessageBox.Show(exc.Message);
                return false;
            }

            LoadFileHelp();
            UpdateImportButton();

            // True only when at least one element survived the filters, even though the grid was
            // already filled.
            return (cachedLoadedElements.Count > 0);
        }

        /// <summary>
        /// Needs temporaryElementsManager, existingProtectionManager and cachedLoadedElements from
        /// LoadIoFile. Sorts the temporary manager's list by Name with string.CompareTo.
        /// </summary>
        public void LoadFileHelp()
        {
            // sort the loaded elements by name
            temporaryElementsManager.LoadedElements.Sort(
                delegate (IProtectableElement x, IProtectableElement y)
                {
                    return x.Name.CompareTo(y.Name);
                });

            // fill the import-dropdown combobox with the existing profile names
            repositoryItemComboBox1.Items.Clear();

            // None lists every protectable element of the target manager; any other filter lists
            // only elements of that type.
            var protectableElemets = (filter == ProtectionElementType.None)
                ? existingProtectionManager.GetProtectableElements()
                : existingProtectionManager.GetProtectableElements(filter);
            foreach (var item in protectableElemets)
            {
                repositoryItemComboBox1.Items.Add(item.Name);
            }

            // create the data source
            dataSource = new System.ComponentModel.BindingList<ImportElementViewObject>();
            grid.DataSource = dataSource;
            // The Id column shows only if some loaded element has an Index of zero or more.
            colId.Visible = cachedLoadedElements.Find(x => x.Index >= 0) != null;

            foreach (CLoadedElement loadedElement in cachedLoadedElements)
            {
                ImportElementViewObject viewObject;
                CProtectionScheme scheme;

                // Elements that carry a protection scheme in the temporary manager get the
                // constructor that also takes the scheme.
                if (temporaryElementsManager.ProtectedElements.TryGetValue(loadedElement.Element, out scheme))
                {
                    viewObject = new ImportElementViewObject(loadedElement, scheme);
                }
                else
                {
                    viewObject = new ImportElementViewObject(loadedElement);
                }
                dataSource.Add(viewObject);
            }
        }

        /// <summary>
        /// Ask user with a task dialog for a conflict resolution.
        /// </summary>
        /// <param name="existingElement">The existing element in ProtectionManager that will be replaced.
        /// Has to match the type of the new element but might be null.</param>
        /// <param name="newElement">The imported new element.</param>
        /// <param name="existingProtectionManager">The ProtectionManager to which the import is done.
        /// Used for calculating the unique name, so it has to contain the existing element.</param>
        /// <param name="owner">Dialog window owner.</param>
        /// <param name="defaultResolution">Default resolution from previous dialog query
        /// or context, if "Apply to all" is checked. May be set if "Apply to all" is checked.</param>
        /// <returns>The selected resolution.</returns>
        public static ImportConflictResolution ShowImportConflictDialog(
            IProtectableElement existingElement, ImportElementViewObject newElement,
            IProtectionManager existingProtectionManager, IWin32Window owner,
            ref ImportConflictResolution defaultResolution)
        {
            // Without both elements there is nothing to ask, so NotSet is returned and the dialog
            // is not shown.
            if (existingElement == null || newElement == null)
                return ImportConflictResolution.NotSet;

            // Inspectra3Preprocessor elements get their own title, message and option texts; the
            // question text is the same resource in both branches.
            bool isInspectra3Element = existingElement.ProtectionType == ProtectionElementType.Inspectra3Preprocessor;

            string messageCaption;
            string messageText;
            string messageText2;
            string rButton1;
            string rButton2;
            string rButton3;
            string rButton4;
            string verifyText;
            string uniqueName;

            if (isInspectra3Element)
            {
                messageCaption = Resources.InspectraPreprocessorImportTaskDialogTitle;
                messageText = Resources.InspectraPreprocessorImportTaskDialogMainMessage;
                messageText2 = Resources.InspectraProfileImportTaskDialogQuestion;
                // Line breaks are normalised to "\n" before the texts are handed to the task
                // dialog.
                rButton1 = Resources.InspectraPreprocessorImportTaskDialogOptionA.Replace("\r\n", "\n");
                rButton2 = Resources.InspectraPreprocessorImportTaskDialogOptionB.Replace("\r\n", "\n");
                rButton3 = Resources.InspectraPreprocessorImportTaskDialogOptionC.Replace("\r\n", "\n");
                rButton4 = Resources.InspectraPreprocessorImportTaskDialogOptionD.Replace("\r\n", "\n");
            }
            else
            {
                messageCaption = Resources.InspectraProfileImportTaskDialogTitle;
                messageText = Resources.InspectraProfileImportTaskDialogMainMessage;
                messageText2 = Resources.InspectraProfileImportTaskDialogQuestion;
                rButton1 = Resources.InspectraProfileImportTaskDialogOptionA.Replace("\r\n", "\n");
                rButton2 = Resources.InspectraProfileImportTaskDialogOptionB.Replace("\r\n", "\n");
                rButton3 = Resources.InspectraProfileImportTaskDialogOptionC.Replace("\r\n", "\n");
                rButton4 = Resources.InspectraProfileImportTaskDialogOptionD.Replace("\r\n", "\n");
            }

            verifyText = Resources.InspectraImportTaskApplyToAll;

            // Derived from the existing element's name and the names of existing elements of the
            // same type; it is substituted into the copy and new option texts.
            uniqueName = ProfileBase.GetUniqueName(
                existingProtectionManager.GetProtectableElements(existingElement.ProtectionType),
                existingElement.Name, "");

            var options = new List<Tuple<ImportConflictResolution, string>>();

            var profileBase = existingElement as ProfileBase;
            // A read-only existing profile cannot be overwritten, so the options are [AddAsCopy,
            // Skip] instead of [Overwrite, AddAsCopy, AddAsNew, Skip]. The returned index is
            // mapped through this list, so index 1 means Skip in the first case and AddAsCopy in
            // the second.
            if (profileBase != null && profileBase.IsReadOnly)
            {
                options.Add(new Tuple<ImportConflictResolution, string>(
                    ImportConflictResolution.AddAsCopy, string.Format(rButton2, uniqueName)));
            }
            else
            {
                options.Add(new Tuple<ImportConflictResolution, string>(
                    ImportConflictResolution.Overwrite, rButton1));
                options.Add(new Tuple<ImportConflictResolution, string>(
                    ImportConflictResolution.AddAsCopy, string.Format(rButton2, uniqueName)));
                options.Add(new Tuple<ImportConflictResolution, string>(
                    ImportConflictResolution.AddAsNew, string.Format(rButton3, uniqueName)));
            }

            options.Add(new Tuple<ImportConflictResolution, string>(
                ImportConflictResolution.Skip, rButton4));

            // Option texts are joined with "|" into one string; the returned number is the index
            // of the chosen option.
            int result = qualelia.View.Utility.TaskDialog.cTaskDialog.ShowCommandBox(
                owner, messageCaption, string.Format(messageText, existingElement.Name), messageText2, "", "", verifyText,
                string.Join("|", options.Select(el => el.Item2)), true,
                qualelia.View.Utility.TaskDialog.eSysIcons.Question, qualelia.View.Utility.TaskDialog.eSysIcons.Question);

            // Any index outside the option list, for example when the dialog is closed without a
            // choice, counts as Cancel.
            ImportConflictResolution ret = (result >= 0 && result < options.Count)
                ? options[result].Item1
                : ImportConflictResolution.Cancel;

            // The verification checkbox state is read from cTaskDialog after it closes; a Cancel
            // is never remembered, so the next clash asks again.
            if (qualelia.View.Utility.TaskDialog.cTaskDialog.VerificationChecked && ret != ImportConflictResolution.Cancel)
            {
                defaultResolution = ret;
            }

            return ret;
        }
        #endregion // Methods
    }
}
