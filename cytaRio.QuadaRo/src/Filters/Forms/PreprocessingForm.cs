/*
 * Modal dialog for editing the public preprocessor settings held by a PreprocessManager: a list on
 * the left selects one, the property grid on the right edits it, and toolbar buttons add, clone,
 * delete, import and export. The constructor copies the manager's public entries into
 * currentPreprocessors, and Form_Load binds that list to the list box and takes an XML snapshot of
 * the manager. Selection changes and additions go through LoadPropertyGrid, which swaps the grid's
 * view object and points the wrapping ProtectedUserControl at the shown element. On closing,
 * HandleClosing either restores the snapshot or keeps the changes and strips, from each
 * IPreprocessing user passed in, names the manager no longer lists as public.
 */
namespace cytaRio.QuadaRo.Filters.Forms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Xml;

    using qualelia.Utility.Controls;

    using cytaRio.Pdp;
    using cytaRio.QuadaRo.Common.Protection;
    using cytaRio.QuadaRo.Filters.PropertyGrid;
    using cytaRio.QuadaRo.Properties;
    using cytaRio.Shared.Preprocessing;

    /// <summary>
    /// Form where the preprocessors can be managed.
    /// </summary>
    public class PreprocessingForm : Form
    {
        #region protectedMembers

        /// <summary>
        /// Supplies the preprocessors at construction and after an import, and is serialized to
        /// build and compare the restore snapshot used by HandleClosing.
        /// </summary>
        protected PreprocessManager preprocessManager = null;
        /// <summary>
        /// When true, GetOrCreateInitialPreprocessor adds a fresh default preprocessor on load and
        /// selects it, taking priority over preprocessorToSelect.
        /// </summary>
        protected bool bAddDefaultPreprocessorWhenLoading;
        /// <summary>
        /// Preferred initial selection; if it is not in currentPreprocessors, the list falls back
        /// to its first item.
        /// </summary>
        protected CPreprocessSettings preprocessorToSelect = null;
        /// <summary>
        /// Public preprocessors shown in the list box; add, clone and delete edit this list in
        /// place, while InitPreprocessors replaces it with a new instance.
        /// </summary>
        protected List<CPreprocessSettings> currentPreprocessors = null;
        /// <summary>
        /// Most recent preprocessor added in this dialog, readable by the caller through
        /// GetPreprocessorLastAdded; cleared again when that item is deleted.
        /// </summary>
        protected CPreprocessSettings preprocessorLastAdded = null;

        /// <summary>
        /// Each preprocessor added here is registered without a scheme and each deleted one is
        /// removed; Export also reads the element's protection scheme from it.
        /// </summary>
        protected IProtectionManager protectionManager = null;

        /// <summary>
        /// Objects that refer to preprocessors by name; when changes are saved, each is told to
        /// stop using names the manager no longer lists as public.
        /// </summary>
        protected List<IPreprocessing> preprocessorUsers = null;

        /// <summary>
        /// Wrapper placed around the property grid by InitializeProtection; it stays null until the
        /// end of the constructor, so LoadPropertyGrid must not run before then.
        /// </summary>
        protected ProtectedUserControl protectedControl = null;

        /// <summary>
        /// XML snapshot of the manager taken only on the first LoadPreprocessorsInListbox call;
        /// later reloads keep it, so a cancelled close restores the state from when the dialog
        /// opened.
        /// </summary>
        protected XmlElement savedConfig = null;

        #endregion

        #region privateMembers

        /// <summary>
        /// Set while AddPreprocessorAndFocus rebinds the list, so the selection handler does not
        /// load an intermediate selection into the grid.
        /// </summary>
        private bool disableSelectedIndexChanged = false;


        /// <summary>
        /// Records which button triggered Close; any other close, such as from the title bar, stays
        /// Other and takes the same path as Cancel in OnFormClosing.
        /// </summary>
        private CloseReason closeReason = CloseReason.Other;

        #endregion

        #region designerMembers

        private System.ComponentModel.IContainer components = null;
        private EditableListBox listBox1;
        private Label label1;
        private SplitContainer splitContainer1;
        private Panel panel3;
        private Panel panel2;
        private Panel panel1;
        private Button button1;
        private Button buttonOk;
        private Button button3;
        protected System.Windows.Forms.PropertyGrid propGrid;
        private ToolStrip toolStrip1;
        private ToolStripButton addButtonItem;
        private ToolStripButton cloneButtonItem;
        private ToolStripButton deleteButtonItem;
        private ToolStripButton importFilButton;
        private ToolStripButton importButton;
        private ToolStripButton exportButton;

        #endregion

        /// <summary>
        /// Creates the form for managing the preprocessors of the given manager.
        /// </summary>
        /// <param name="protectionManager"></param>
        /// <param name="preprocessManager"></param>
        /// <param name="preprocessorUsers"></param>
        /// <param name="bAddDefaultPreprocessorWhenLoading"></param>
        /// <param name="preprocessorToSelect"></param>
        public PreprocessingForm(IProtectionManager protectionManager, PreprocessManager preprocessManager, List<IPreprocessing> preprocessorUsers, bool bAddDefaultPreprocessorWhenLoading, CPreprocessSettings preprocessorToSelect)
        {
            this.protectionManager = protectionManager;
            this.preprocessManager = preprocessManager;
            this.preprocessorUsers = preprocessorUsers;
            this.bAddDefaultPreprocessorWhenLoading = bAddDefaultPreprocessorWhenLoading;
            this.preprocessorToSelect = preprocessorToSelect;

            this.InitIcon();

            this.InitializeComponent();

            // Icons, tooltips and grid setup all touch controls created by InitializeComponent, so
            // they must follow it.
            this.InitializeControlIcons();

            this.InitToolbar();
            //init propertyGrid
            this.InitPropertyGrid();

            // Only fills currentPreprocessors; binding to the list box waits for Form_Load.
            this.InitPreprocessors();

            // Runs last because it moves propGrid out of its parent into a ProtectedUserControl
            // and needs the grid already placed by InitializeComponent.
            this.InitializeProtection(this.propGrid);
        }

        /// <summary>
        /// Rebuilds currentPreprocessors as a new list holding only the manager's public entries,
        /// in the manager's enumeration order; non-public entries never appear in this dialog.
        /// </summary>
        private void InitPreprocessors()
        {
            // handle current preprocessors
            this.currentPreprocessors = new List<CPreprocessSettings>();

            //  behandle nur publics
            foreach (KeyValuePair<string, CPreprocessSettings> kvp in this.preprocessManager.Preprocessors)
            {
                if (kvp.Value.IsPublic)
                {
                    this.currentPreprocessors.Add(kvp.Value);
                }
            }
        }

        /// <summary>
        /// Sets the form's icon.
        /// </summary>
        private void InitIcon()
        {
            //set form's icon
            IntPtr hIcon = ((Bitmap)qualelia.Icons.Gui.All.Images.InspectraExpert(16)).GetHicon();
            // GetHicon creates a native icon handle from the 16-pixel bitmap, which
            // Icon.FromHandle wraps for the title bar.
            this.Icon = Icon.FromHandle(hIcon);
        }

        private void InitializeControlIcons()
        {
            this.addButtonItem.Image = qualelia.Icons.Gui.Standard.Images.Plus(16);
            this.cloneButtonItem.Image = qualelia.Icons.Gui.Standard.Images.Copy(16);
            this.deleteButtonItem.Image = qualelia.Icons.Gui.Standard.Images.Delete(16);
            this.importFilButton.Image = qualelia.Icons.Gui.Standard.Images.Import(16);
            this.importButton.Image = qualelia.Icons.Gui.Standard.Images.Import(16);
            this.exportButton.Image = qualelia.Icons.Gui.Standard.Images.Save(16);
        }


        /// <summary>
        /// Loads the PreprocessConfigutarion into the propertyGrid.
        /// </summary>
        protected void InitPropertyGrid()
        {
            this.propGrid.UseCompatibleTextRendering = true;

            // Gives the grid's description pane a fixed height of 115 pixels instead of its
            // default.
            this.SetHelpTextHeight(115);

            // Kept hidden until LoadPropertyGrid receives a preprocessor of known type.
            this.propGrid.Visible = false;

            // This single view object stays selected for the form's lifetime; LoadPropertyGrid
            // only swaps its Settings and returns early if it is missing.
            this.propGrid.SelectedObject = new PreprocessingViewObject(this, null);

            this.propGrid.PropertyValueChanged += propGrid_PropertyValueChanged;
        }

        /// <summary>
        /// Chooses the initial selection in priority order: a newly created default when requested,
        /// then preprocessorToSelect, then the first public preprocessor, else null. Only the first
        /// branch changes state: it appends to currentPreprocessors, records preprocessorLastAdded
        /// and registers the new element with the protection manager.
        /// </summary>
        protected CPreprocessSettings GetOrCreateInitialPreprocessor()
        {
            CPreprocessSettings preprocessor;
            // Create new prepocess if defined
            if (this.bAddDefaultPreprocessorWhenLoading)
            {
                preprocessor = this.CreateDefaultPreprocessor(true);

                this.currentPreprocessors.Add(preprocessor);
                this.preprocessorLastAdded = preprocessor;
                this.protectionManager.AddProtectableElementWithoutScheme(this.preprocessorLastAdded);
            }
            else if (this.preprocessorToSelect != null)
            {
                preprocessor = this.preprocessorToSelect;
            }
            else if (this.currentPreprocessors.Count > 0)
            {
                preprocessor = this.currentPreprocessors[0];
            }
            else
            {
                preprocessor = null;
            }
            return preprocessor;
        }


        protected void InitToolbar()
        {
            this.addButtonItem.ToolTipText = Resources.AddPreprocessor;
            this.cloneButtonItem.ToolTipText = Resources.ClonePreprocessor;
            this.deleteButtonItem.ToolTipText = Resources.DeletePreprocessor;
            this.importButton.ToolTipText = Resources.ImportPreprocessors;
            this.exportButton.ToolTipText = Resources.ExportSelectedPreprocessor;
        }

        /// <summary>
        /// Binds the list box to a BindingList over currentPreprocessors, selects
        /// selectedPreprocessor if present, else the first item, then updates the buttons.
        /// bInitialization is true only from Form_Load, where it subscribes to edit-box visibility
        /// and takes the restore snapshot; the import path passes false, so neither is repeated.
        /// </summary>
        private void LoadPreprocessorsInListbox(bool bInitialization, CPreprocessSettings selectedPreprocessor)
        {
            // The BindingList wraps the same List as its backing store, so later changes made
            // through either are seen by both.
            BindingList<CPreprocessSettings> preprocessors = new BindingList<CPreprocessSettings>(this.currentPreprocessors);
            this.listBox1.DataSource = preprocessors;
            // A null or unknown selectedPreprocessor falls through to the first item; an empty
            // list leaves nothing selected.
            if (preprocessors.Contains(selectedPreprocessor))
            {
                this.listBox1.SelectedItem = selectedPreprocessor;
            }
            else if (preprocessors.Count > 0)
            {
                this.listBox1.SelectedItem = preprocessors[0];
            }

            if (bInitialization)
            {
                this.listBox1.EditBoxVisibleChanged += this.OnEditBoxVisibilityChanged;
            }
            this.listBox1.Refresh();
            this.UpdateButtons();

            // remember the configuration to be able to restore it
            if (bInitialization && this.preprocessManager != null)
            {
                // Serializes the manager's current state; HandleClosing later compares a fresh
                // serialization against this one by InnerXml to detect changes.
                XmlDocument xmlDocument = new XmlDocument();
                this.savedConfig = this.preprocessManager.SaveForRestore(xmlDocument, true);
            }
        }

        /// <summary>
        /// Keeps the toolbar disabled while the rename box is open and re-enables it when the box
        /// closes.
        /// </summary>
        private void OnEditBoxVisibilityChanged(object sender, EventArgs e)
        {
            this.UpdateButtons();
        }

        /// <summary>
        /// While a rename is in progress every toolbar button is off; otherwise add and both
        /// imports are on, and clone, delete and export also need a selected item. Example: edit
        /// box hidden with nothing selected enables add and the two imports and leaves the other
        /// three off.
        /// </summary>
        private void UpdateButtons()
        {
            var bBasicState = this.listBox1.EditBoxHidden;
            var bItemSelected = this.listBox1.SelectedItem != null;
            this.addButtonItem.Enabled = bBasicState;
            this.deleteButtonItem.Enabled = bBasicState && bItemSelected;
            this.cloneButtonItem.Enabled = bBasicState && bItemSelected;
            this.importFilButton.Enabled = bBasicState;
            this.importButton.Enabled = bBasicState;
            this.exportButton.Enabled = bBasicState && bItemSelected;
        }

        /// <summary>
        /// Gets the protection manager
        /// </summary>
        protected IProtectionManager ProtectionManager => this.protectionManager;

        /// <summary>
        /// Gets the currently selected preproccessor from the listbox
        /// </summary>
        protected CPreprocessSettings CurrentPreprocessor => this.listBox1.SelectedItem as CPreprocessSettings;


        /// <summary>
        /// Builds a Filtering preprocessor marked public, named by PreprocessManager.CreateNewName
        /// from the names in currentPreprocessors. bGenericName true uses the type-independent
        /// generator; false uses the overload seeded with the type.
        /// </summary>
        protected CPreprocessSettings CreateDefaultPreprocessor(bool bGenericName)
        {
            SpecificPreprocessType type = SpecificPreprocessType.Filtering;
            CPreprocessSettings ret = new CPreprocessSettings(type);
            ret.ConfigurationType = PreprocessConfigurationType.Public;

            List<string> existingNames = new List<string>();
            foreach (CPreprocessSettings pp in this.currentPreprocessors)
            {
                existingNames.Add(pp.Name);
            }
            if (bGenericName)
            {
                ret.Name = PreprocessManager.CreateNewName(existingNames);
            }
            else
            {
                ret.Name = PreprocessManager.CreateNewName(type, existingNames);
            }
            return ret;
        }

        /// <summary>
        /// Copies the names in currentPreprocessors for the name generators and clash checks.
        /// </summary>
        protected List<string> GetExistingNames()
        {
            var names = new List<string>();
            foreach (var pp in this.currentPreprocessors)
            {
                names.Add(pp.Name);
            }
            return names;
        }

        protected CPreprocessSettings GetPreprocessor(string name)
        {
            // Exact, case-sensitive name match; returns null when absent and the first match if
            // names repeat.
            return this.currentPreprocessors.Find(x => x.Name == name);
        }

        /// <summary>
        /// Runs after the constructor, so currentPreprocessors and the protection wrapper already
        /// exist. The grid is loaded from CurrentPreprocessor, which is the first item rather than
        /// the chosen one when the chosen one is not in the list.
        /// </summary>
        protected void Form_Load(object sender, EventArgs e)
        {
            CPreprocessSettings preprocessor = this.GetOrCreateInitialPreprocessor();

            this.LoadPreprocessorsInListbox(true, preprocessor);

            this.LoadPropertyGrid(this.CurrentPreprocessor);

            // Subscribed only after the first binding, so rename validation starts once the list
            // is populated.
            this.listBox1.ChangedItemText += this.listBox1_ChangedItemText;
        }

        protected void Form_Shown(object sender, EventArgs e)
        {
            // Puts initial focus on the toolbar rather than on the list or grid.
            this.toolStrip1.Focus();
        }

        private void listBox1_KeyDown(object sender, KeyEventArgs e)
        {
            // The Delete key removes the selected preprocessor directly, without confirmation.
            if (e.KeyCode == Keys.Delete)
            {
                this.DeleteCurrentPreprocessor();
            }
        }

        /// <summary>
        /// Validates an inline rename. A name is accepted when PreprocessManager.IsValidName allows
        /// it and no other preprocessor already has it; the item itself is excluded by reference,
        /// so keeping the same name passes, and the comparison is ordinal and case-sensitive.
        /// Example: typing a name another item already has reopens the editor at args.Index with
        /// the rejected text still in it.
        /// </summary>
        private void listBox1_ChangedItemText(object sender, ChangedItemTextEventArgs args)
        {
            CPreprocessSettings p = args.Item as CPreprocessSettings;
            if (p != null)
            {
                bool bExists = false;
                bool bValidName = PreprocessManager.IsValidName(args.NewText);

                foreach (CPreprocessSettings c in currentPreprocessors)
                {
                    if (!ReferenceEquals(c, p) && c.Name.Equals(args.NewText))
                    {
                        bExists = true;
                    }
                }

                if (!bExists && bValidName)
                {
                    // rename preprocessor and update references
                    preprocessManager.DoNameChange(p.Name, args.NewText);
                    listBox1.HideEditBox();

                    // Selection is saved and restored around the refresh because re-reading the
                    // data source can change the selected index.
                    CPreprocessSettings selected = listBox1.SelectedItem as CPreprocessSettings;
                    this.RefreshListbox();

                    listBox1.SelectedItem = selected;
                    listBox1.Focus();
                }
                else
                {
                    listBox1.ShowLabelEdit(args.Index);
                    listBox1.ChangeEditBoxText(args.NewText);
                }
            }
        }

        /// <summary>
        /// Makes the list re-read its data source through the CurrencyManager. If the selected
        /// index differs afterwards, the selection handler is called by hand so grid and buttons
        /// follow. Example: deleting the last of three items at index 2 leaves index 1 or -1;
        /// either way the handler runs, and for -1 it selects the last remaining item.
        /// </summary>
        private void RefreshListbox()
        {
            int indexSelBefore = listBox1.SelectedIndex;
            ((CurrencyManager)this.listBox1.BindingContext[this.listBox1.DataSource]).Refresh();
            int indexSel = this.listBox1.SelectedIndex;
            if (indexSelBefore != indexSel)
            {
                this.listBox1_SelectedIndexChanged(listBox1, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Lets the caller learn which preprocessor was last added in this dialog, or null if none
        /// was added or it was deleted again.
        /// </summary>
        public CPreprocessSettings GetPreprocessorLastAdded()
        {
            return this.preprocessorLastAdded;
        }

        private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Skipped while AddPreprocessorAndFocus rebinds; otherwise a selection is forced
            // whenever items exist before the grid and buttons are reloaded.
            if (disableSelectedIndexChanged)
            {
                return;
            }

            //if nothing is selected, set selected index to the last element (necessary when removing last element)
            if (listBox1.SelectedIndex < 0 && listBox1.Items.Count > 0)
            {
                listBox1.SelectedItem = listBox1.Items[listBox1.Items.Count - 1];
            }

            UpdatePropertyGrid();
            this.UpdateButtons();
        }

        private void addButton_Click(object sender, System.EventArgs e)
        {
            //modifying the list (current value) is allowed only if its not renamed at the time.
            if (this.listBox1.EditBoxHidden)
            {
                // Closes any open rename editor before adding.
                this.ApplyChangesInternally();
                this.AddPreprocessorAndFocus();
            }
        }

        private void AddPreprocessorAndFocus()
        {
            this.AddPreprocessorAndFocus(null);
        }

        /// <summary>
        /// Appends either a new default preprocessor or the given one (a clone or an imported
        /// filter), selects it and opens the rename editor on it, then records it as last added and
        /// registers it with the protection manager without a scheme. The name must already be
        /// unique; nothing here checks it.
        /// </summary>
        private void AddPreprocessorAndFocus(CPreprocessSettings preprocessor)
        {
            CPreprocessSettings p;

            if (preprocessor == null)
            {
                p = this.CreateDefaultPreprocessor(true);
            }
            else
            {
                p = preprocessor;
            }

            // avoid triggering SelectedIndexChanged (otherwise PropertyGrid.SelectedObject is set to null at this point!)
            this.disableSelectedIndexChanged = true;

            // detach and reattach datasource
            this.listBox1.DataSource = null;
            // The data source is cleared before the add and set again afterwards so the list sees
            // the new item; this rebinding uses the List itself, not a BindingList.
            this.currentPreprocessors.Add(p);
            this.listBox1.DataSource = this.currentPreprocessors;

            this.disableSelectedIndexChanged = false;

            // Opens the rename editor on the new item; while it is open UpdateButtons keeps the
            // toolbar disabled.
            this.listBox1.SelectAndShowLabelEdit(p);
            this.LoadPropertyGrid(p);
            preprocessorLastAdded = p;

            //add the new preprocessor to protection so it can be protected
            protectionManager.AddProtectableElementWithoutScheme(p);
        }

        /// <summary>
        /// Copies the selected preprocessor with Clone(true) and gives the copy a fresh name
        /// generated from its type and the current names. Does nothing when no item is selected.
        /// </summary>
        private void clone_Click(object sender, System.EventArgs e)
        {
            this.ApplyChangesInternally();

            CPreprocessSettings orig = this.listBox1.SelectedItem as CPreprocessSettings;
            if (orig == null)
            {
                return;
            }
            CPreprocessSettings clone = orig.Clone(true);

            List<string> existingNames = this.GetExistingNames();

            clone.Name = PreprocessManager.CreateNewName(clone.SpecificPreprocessType, existingNames);

            this.AddPreprocessorAndFocus(clone);
        }

        private void delete_Click(object sender, System.EventArgs e)
        {
            // The rename editor is closed before deleting so no edit remains open on the removed
            // item.
            this.StopPreprocessorRenaming();
            this.DeleteCurrentPreprocessor();
        }

        private void StopPreprocessorRenaming()
        {
            this.listBox1.HideEditBox();
        }

        /// <summary>
        /// Removes the selected item from currentPreprocessors, re-reads the list, clears
        /// preprocessorLastAdded if it was that item and unregisters it from protection. With
        /// nothing selected it only shows a message. In both cases the grid is reloaded from the
        /// new selection, which may be null and then hides the grid.
        /// </summary>
        private void DeleteCurrentPreprocessor()
        {
            CPreprocessSettings p = this.CurrentPreprocessor;
            if (p != null)
            {
                this.currentPreprocessors.Remove(p);
                this.RefreshListbox();

                if (p == this.preprocessorLastAdded)
                {
                    this.preprocessorLastAdded = null;
                }

                //remove preprocessor from protectedElements as it is no longer needed
                protectionManager.RemoveProtectedElement(p);
            }
            else
            {
                MessageBox.Show(this, Resources.InspectraDeletePreprocessorMessage4);
            }

            this.LoadPropertyGrid(this.CurrentPreprocessor);
        }

        /// <summary>
        /// Updates the data in the internal fields
        /// </summary>
        private void ApplyChangesInternally()
        {
            this.StopPreprocessorRenaming();
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
            // Marks the close as OK; OnFormClosing reads this mark to decide between keeping and
            // restoring the changes.
            this.closeReason = CloseReason.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            this.closeReason = CloseReason.Cancel;
            this.Close();
        }

        /// <summary>
        /// Overrides the Form's OnClosing method.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // closeReason OK means save; Other or Cancel means not. HandleClosing may turn that
            // into a save (user answered Yes) or request an abort, and DialogResult is OK only
            // when saving without abort. The reason is reset to Other so a later close, such as
            // from the title bar after an abort, goes through the confirmation again.
            base.OnFormClosing(e);

            // Close shall not happend if at least one control has the wrong input.
            // This function returns, if is has been succesful
            var newDialogResult = this.closeReason == CloseReason.OK;
            bool bAbortClose = this.HandleClosing(ref newDialogResult);
            if (bAbortClose)
            {
                e.Cancel = true;
            }

            this.DialogResult = newDialogResult && !bAbortClose ? DialogResult.OK : DialogResult.Cancel;
            this.closeReason = CloseReason.Other;
        }

        /// <summary>
        /// Asks whether to keep the changes: Yes maps to closing with saving, No to closing
        /// without, and Cancel (including closing the message box) to aborting.
        /// </summary>
        private CancelConfirmation GetCancelConfirmation()
        {
            string text = Resources.CancelConfigurePreprocessorsConfirmation;
            string caption = Resources.ConfigurePreprocessors;
            DialogResult result = MessageBox.Show(this, text, caption, MessageBoxButtons.YesNoCancel);
            if (result == DialogResult.Yes)
            {
                return CancelConfirmation.CloseWithSaving;
            }
            if (result == DialogResult.No)
            {
                return CancelConfirmation.CloseWithoutSaving;
            }
            return CancelConfirmation.AbortClose;
        }

        private enum CancelConfirmation
        {
            CloseWithoutSaving,
            CloseWithSaving,
            AbortClose
        }

        private enum CloseReason
        {
            Other,
            OK,
            Cancel
        }

        /// <summary>
        /// Acts only when bSave is false. No leaves bSave false and clears bAbortClose; Cancel sets
        /// bAbortClose; Yes sets bSave true and leaves bAbortClose as it was. Example: Yes with
        /// both flags false ends with bSave true and bAbortClose false.
        /// </summary>
        protected void CheckBeforeClosing(ref bool bSave, ref bool bAbortClose)
        {
            if (!bSave)
            {
                CancelConfirmation result = this.GetCancelConfirmation();
                if (result == CancelConfirmation.CloseWithoutSaving)
                {
                    bAbortClose = false;
                    return;
                }
                if (result == CancelConfirmation.AbortClose)
                {
                    bAbortClose = true;
                    return;
                }
                bSave = true;
            }
        }

        /// <summary>
        /// Returns true to abort closing. When not saving, the manager is serialized again and its
        /// InnerXml compared with savedConfig; only a difference prompts the user. If saving is
        /// still not required afterwards, savedConfig is restored into the manager, even when
        /// nothing differed. When saving, each user in preprocessorUsers drops every used name that
        /// is not a public key of the manager.
        /// </summary>
        protected bool HandleClosing(ref bool bSavingRequired)
        {
            this.ApplyChangesInternally();
            if (!bSavingRequired)
            {
                var xmlDoc = new XmlDocument();
                var restore = this.preprocessManager.SaveForRestore(xmlDoc, true);
                if (restore.InnerXml != this.savedConfig.InnerXml)
                {
                    // ask the user if he wants to save changes
                    bool bAbortClose = false;
                    this.CheckBeforeClosing(ref bSavingRequired, ref bAbortClose);
                    if (bAbortClose)
                    {
                        return true; // cancel closing      
                    }
                }
                // will the changes be applied after closing? otherwise restore the changes
                if (!bSavingRequired)
                {
                    this.preprocessManager.RestoreFromSave(this.savedConfig, true);
                }
            }

            // Check if preprocessors are removed in use.
            // The preprocessors have to be removed before saving.
            // If there is nothing to save, any removed preprocessor should not influence the used preprocessors.
            if (bSavingRequired)
            {
                List<string> existingNames = new List<string>();
                foreach (KeyValuePair<string, CPreprocessSettings> kvp in this.preprocessManager.Preprocessors)
                {
                    if (kvp.Value.IsPublic)
                    {
                        existingNames.Add(kvp.Key);
                    }
                }
                foreach (IPreprocessing iPp in this.preprocessorUsers)
                {
                    // The used names are copied into a new list before iterating, since
                    // DoNotUsePreprocessor is called on the same user during the loop.
                    var ppsFile = new List<string>(iPp.GetUsedPreprocessors(true));
                    foreach (string preprocessName in ppsFile)
                    {
                        if (!existingNames.Contains(preprocessName))
                        {
                            iPp.DoNotUsePreprocessor(preprocessName);
                        }
                    }
                }
            }
            return false; // allow closing
        }

        /// <summary>
        /// Shows preprocessSettings by swapping the view object's Settings; returns early when no
        /// view object is selected or the same settings are already shown, so repeated calls do
        /// nothing. The grid is visible only for non-null settings of known type and editable only
        /// when they are not read-only, and the protection wrapper is then pointed at the same
        /// element.
        /// </summary>
        protected void LoadPropertyGrid(CPreprocessSettings preprocessSettings)
        {
            PreprocessingViewObject pvo = propGrid.SelectedObject as PreprocessingViewObject;
            if (pvo == null)
            {
                return;
            }

            if (pvo.Settings == preprocessSettings)
            {
                return;
            }
            pvo.Settings = preprocessSettings;

            bool bVisible = pvo.Settings != null && pvo.Settings.SpecificPreprocessType != SpecificPreprocessType.Unknown;
            this.propGrid.Visible = bVisible;
            this.propGrid.Enabled = preprocessSettings != null && !preprocessSettings.IsReadOnly;
            if (bVisible)
            {
                this.propGrid.Refresh();
            }

            this.protectedControl.ConfigureProtectedElement(preprocessSettings);
        }

        /// <summary>
        /// Updates the data for the shown controls in the property grid.
        /// </summary>
        protected void UpdatePropertyGrid()
        {
            this.LoadPropertyGrid(this.CurrentPreprocessor);
        }

        /// <summary>
        /// Changes the hight of the propertygrid's helptext window.
        /// </summary>
        /// <param name="height"></param>
        protected void SetHelpTextHeight(int height)
        {
            // Enlarges the grid's description pane by reflection on non-public PropertyGrid
            // members: the doccomment field, its userSized flag and Size property, then
            // OnLayoutInternal to lay the grid out again. Any member not found ends the method
            // quietly, leaving the default height. The width passed is the grid's current width;
            // only height comes from the argument.
            Type type = propGrid.GetType();
            System.Reflection.FieldInfo info = type.GetField("doccomment", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (info == null)
            {
                return;
            }
            object helpControl = info.GetValue(this.propGrid);
            Type helpType = helpControl.GetType();
            System.Reflection.FieldInfo helpInfo = helpType.GetField("userSized", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (helpInfo == null)
            {
                return;
            }
            helpInfo.SetValue(helpControl, true);

            System.Reflection.PropertyInfo prop = helpType.GetProperty("Size");
            if (prop == null)
            {
                return;
            }
            System.Drawing.Size size = new System.Drawing.Size(this.propGrid.Width, height);
            prop.SetValue(helpControl, size, null);

            System.Reflection.MethodInfo layoutInfo = type.GetMethod("OnLayoutInternal", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (layoutInfo == null)
            {
                return;
            }
            layoutInfo.Invoke(propGrid, new object[] { true });
        }

        private void propGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Edits without a property descriptor, such as category rows, are ignored.
            if (e.ChangedItem.PropertyDescriptor == null)
            {
                return;
            }

            // A full grid refresh follows edits to the type, implementation or configuration type,
            // or to any property whose name contains Stop or Pass; other edits get no extra
            // refresh.
            if (e.ChangedItem.PropertyDescriptor.Name == "SpecificPreprocessType" ||
                e.ChangedItem.PropertyDescriptor.Name == "Implementation" ||
                e.ChangedItem.PropertyDescriptor.Name == "PreprocessConfigurationType" ||
                e.ChangedItem.PropertyDescriptor.Name.Contains("Stop") ||
                e.ChangedItem.PropertyDescriptor.Name.Contains("Pass") ||
                e.ChangedItem.PropertyDescriptor.Name.Contains("Stop"))
            {
                this.propGrid.Refresh();
            }
        }

        private void splitContainer1_Panel1_Resize(object sender, EventArgs e)
        {
            // The list is owner-drawn, so it is repainted on resize to redraw its items at the new
            // width.
            this.listBox1.Invalidate();
        }



        /// <summary>
        /// Reparents control c into a new ProtectedUserControl that takes its place: the wrapper
        /// inherits c's dock and bounds, and c is docked to fill the wrapper. c must already have a
        /// parent. The wrapper starts with no element and is stored in protectedControl for
        /// LoadPropertyGrid.
        /// </summary>
        protected void InitializeProtection(Control c)
        {
            Control parent = c.Parent;
            Rectangle bounds = c.Bounds;
            parent.Controls.Remove(c);

            this.protectedControl = new ProtectedUserControl(this.ProtectionManager, null);
            this.protectedControl.Dock = c.Dock;
            this.protectedControl.Bounds = bounds;

            c.Dock = DockStyle.Fill;
            this.protectedControl.Controls.Add(c);

            parent.Controls.Add(this.protectedControl);
            this.protectedControl.Visible = true;
        }

        /// <summary>
        /// Imports preprocessors from a preprocess file through ProtectableElementImportForm,
        /// limited to preprocessor elements. Only when loading succeeds and the user confirms is
        /// currentPreprocessors rebuilt from the manager and rebound, selecting the first imported
        /// element. Errors are shown as a message and the import form is disposed in every case.
        /// </summary>
        private void importPreprocessors_Click(object sender, EventArgs e)
        {
            this.ApplyChangesInternally();

            using (OpenFileDialog fileDia = new OpenFileDialog())
            {
                fileDia.DefaultExt = "*.preprocess";
                fileDia.Filter = Resources.PreprocessFileFilter;
                fileDia.AddExtension = true;
                fileDia.Title = this.importButton.ToolTipText;

                if (fileDia.ShowDialog(this) == DialogResult.OK)
                {
                    ProtectableElementImportForm importForm = null;
                    bool importSucceeded = false;
                    try
                    {
                        string fileName = fileDia.FileName;
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            importForm = new ProtectableElementImportForm();
                            importForm.ElementTypeFilter = ProtectionElementType.Preprocessor;

                            // load io-file without protected elements that are already loaded
                            // do not load io file into the main protectionManager because it is replaced after importing from io

                            bool loaded = importForm.LoadIoFile(this.ProtectionManager, fileName, false, true);

                            // When loading reports false, a no-preprocessors message is shown and
                            // the list is left unchanged.
                            if (loaded)
                            {
                                importForm.StartPosition = FormStartPosition.CenterParent;

                                importForm.ShowDialog(this);

                                if (importForm.DialogResult == DialogResult.OK)
                                {
                                    importSucceeded = true;
                                }
                            }
                            else
                            {
                                MessageBox.Show(this, Resources.InspectraNoPreprocessorsText, Resources.InspectraNoPreprocessorsTitle);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                    finally
                    {
                        // importSucceeded is set only at the end of the try block, so an exception
                        // skips the reload.
                        if (importSucceeded)
                        {
                            this.InitPreprocessors();
                            // Passing false keeps the restore snapshot from when the dialog opened
                            // and avoids subscribing to the edit box a second time.
                            this.LoadPreprocessorsInListbox(false, importForm.FirstLoadedElement as CPreprocessSettings);
                        }
                        if (importForm != null)
                        {
                            importForm.Dispose();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Imports a single filter configuration file as a new preprocessor. On a name clash the
        /// imported name seeds the new name; an invalid name is replaced by one based on the type.
        /// Example: a file whose name is already in the list gets a name generated from that name
        /// and the existing names. Any load error is shown in an error box and nothing is added.
        /// </summary>
        private void importFil_Click(object sender, EventArgs e)
        {
            this.ApplyChangesInternally();

            OpenFileDialog fileDia = new OpenFileDialog();
            fileDia.DefaultExt = "fil";
            fileDia.Filter = Resources.FilterFileFilter;
            fileDia.AddExtension = true;
            fileDia.Title = importFilButton.ToolTipText;

            //check, if the result is OK.
            if (fileDia.ShowDialog(this) == DialogResult.OK)
            {
                //load file
                try
                {
                    FilterConfiguration config = new FilterConfiguration();
                    config.LoadFromFile(fileDia.FileName);
                    CPreprocessSettings preprocessor = new CPreprocessSettings(config);

                    List<string> existingNames = this.GetExistingNames();
                    bool nameExists = existingNames.Contains(preprocessor.Name);
                    bool validName = PreprocessManager.IsValidName(preprocessor.Name);
                    if (nameExists || !validName)
                    {
                        string newName;
                        if (nameExists)
                        {
                            newName = PreprocessManager.CreateNewName(preprocessor.Name, existingNames);
                        }
                        else
                        {
                            newName = PreprocessManager.CreateNewName(preprocessor.SpecificPreprocessType, existingNames);
                        }
                        preprocessor.Name = newName;
                    }

                    this.AddPreprocessorAndFocus(preprocessor);
                }
                catch (Exception im)
                {
                    MessageBox.Show(im.Message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // Reached after both outcomes, because errors inside the try are caught.
            fileDia.Dispose();
        }

        private void exportButton_Click(object sender, EventArgs e)
        {
            this.StopPreprocessorRenaming();

            // Exports only the selected preprocessor; does nothing when there is no selection.
            CPreprocessSettings p = this.CurrentPreprocessor;
            if (p == null)
            {
                return;
            }

            this.Export(p);
        }

        protected static string ExportSettingRegistryId = "PreprocessorExportMode";

        /// <summary>
        /// Writes p to a preprocess file. If p has a protection scheme, the user must pass the
        /// password confirmation first, otherwise the export stops. The exporter gets a newly
        /// created protection manager of the protected-elements-only kind rather than the dialog's
        /// own one. Errors are shown as a message.
        /// </summary>
        private void Export(CPreprocessSettings p)
        {
            using (SaveFileDialog sfd = new SaveFileDialog())
            {
                sfd.DefaultExt = "*.preprocess";
                sfd.Filter = cytaRio.QuadaRo.Properties.Resources.PreprocessFileFilter;
                sfd.AddExtension = true;
                sfd.Title = cytaRio.QuadaRo.Properties.Resources.ExportToPreprocessor;
                sfd.OverwritePrompt = true;
                sfd.ValidateNames = true;

                if (sfd.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        var protectionScheme = this.ProtectionManager.GetProtectionScheme(p);
                        var protectableElements = new List<IProtectableElement> { p };

                        // confirm exporting without protection
                        if (protectionScheme != null)
                        {
                            if(new ConfirmExportWithoutProtection(this).GetPasswordConfirmation(protectionScheme, protectableElements) != DialogResult.OK)
                            {
                                return;
                            }
                        }
                        CProtectedElementsOnlyProtectionManager emptyProtectionManager = new CProtectedElementsOnlyProtectionManager();
                        CExportToIO exporter = new CExportToIO(protectableElements, emptyProtectionManager);
                        exporter.Export(sfd.FileName);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the left split panel holds the list, the toolbar panel and the label
        /// panel; the right one holds the property grid and the OK/Cancel panel. Texts, sizes and
        /// positions come from the form's resources, and the event wiring connects the list,
        /// toolbar and buttons to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreprocessingForm));
            this.label1 = new Label();
            this.splitContainer1 = new SplitContainer();
            this.listBox1 = new EditableListBox();
            this.panel2 = new Panel();
            this.toolStrip1 = new ToolStrip();
            this.addButtonItem = new ToolStripButton();
            this.cloneButtonItem = new ToolStripButton();
            this.deleteButtonItem = new ToolStripButton();
            this.importFilButton = new ToolStripButton();
            this.importButton = new ToolStripButton();
            this.exportButton = new ToolStripButton();
            this.panel3 = new Panel();
            this.propGrid = new System.Windows.Forms.PropertyGrid();
            this.panel1 = new Panel();
            this.buttonOk = new Button();
            this.button3 = new Button();
            this.button1 = new Button();
            ((System.ComponentModel.ISupportInitialize)this.splitContainer1).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.listBox1);
            this.splitContainer1.Panel1.Controls.Add(this.panel2);
            this.splitContainer1.Panel1.Controls.Add(this.panel3);
            this.splitContainer1.Panel1.Resize += new System.EventHandler(this.splitContainer1_Panel1_Resize);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.propGrid);
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            // 
            // listBox1
            // 
            this.listBox1.AllowLabelEdit = true;
            resources.ApplyResources(this.listBox1, "listBox1");
            this.listBox1.DrawMode = DrawMode.OwnerDrawFixed;
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Name = "listBox1";
            this.listBox1.Sorted = true;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            this.listBox1.KeyDown += new KeyEventHandler(this.listBox1_KeyDown);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.toolStrip1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.addButtonItem,
                this.cloneButtonItem,
                this.deleteButtonItem,
                this.importFilButton,
                this.importButton,
                this.exportButton});
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.TabStop = true;
            // 
            // addButtonItem
            // 
            this.addButtonItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.addButtonItem, "addButtonItem");
            this.addButtonItem.Name = "addButtonItem";
            this.addButtonItem.Click += new System.EventHandler(this.addButton_Click);
            // 
            // cloneButtonItem
            // 
            this.cloneButtonItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.cloneButtonItem, "cloneButtonItem");
            this.cloneButtonItem.Name = "cloneButtonItem";
            this.cloneButtonItem.Click += new System.EventHandler(this.clone_Click);
            // 
            // deleteButtonItem
            // 
            this.deleteButtonItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.deleteButtonItem, "deleteButtonItem");
            this.deleteButtonItem.Name = "deleteButtonItem";
            this.deleteButtonItem.Click += new System.EventHandler(this.delete_Click);
            // 
            // importFilButton
            // 
            resources.ApplyResources(this.importFilButton, "importFilButton");
            this.importFilButton.Name = "importFilButton";
            this.importFilButton.Click += new System.EventHandler(this.importFil_Click);
            // 
            // importButton
            // 
            this.importButton.Name = "importButton";
            resources.ApplyResources(this.importButton, "importButton");
            this.importButton.Click += new System.EventHandler(this.importPreprocessors_Click);
            // 
            // exportButton
            // 
            this.exportButton.Name = "exportButton";
            resources.ApplyResources(this.exportButton, "exportButton");
            this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.label1);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // propGrid
            // 
            resources.ApplyResources(this.propGrid, "propGrid");
            this.propGrid.LineColor = SystemColors.ScrollBar;
            this.propGrid.Name = "propGrid";
            this.propGrid.PropertySort = PropertySort.Categorized;
            this.propGrid.ToolbarVisible = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.buttonOk);
            this.panel1.Controls.Add(this.button3);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.okButton_Click);
            // 
            // button3
            // 
            resources.ApplyResources(this.button3, "button3");
            this.button3.Name = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // PreprocessingForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(this.splitContainer1);
            this.MinimizeBox = false;
            this.Name = "PreprocessingForm";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.Form_Load);
            this.Shown += new System.EventHandler(this.Form_Shown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.splitContainer1).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }
}
