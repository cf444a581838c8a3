/*
 * Hosts an expression editing panel in which a function tree and a signal tree feed text into an
 * expression edit control. That control is built from a grid repository item and placed where the
 * designer's placeholder text box sat. A double-click or Enter on a tree node goes through
 * AddMathFunction or AddSignal to Insert, which rewrites the text and then either moves the caret
 * or selects the next single-quoted parameter. Each user edit re-reads the function name before
 * the first bracket and selects the matching function node, so the help labels and picture follow
 * what is typed. The filter-function option is kept in the application profile and drives both the
 * function tree and the repository item, which are always rebuilt together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using qualelia.Expressions;
using qualelia.Expressions.Functions;
using qualelia.Expressions.Plugin;
using qualelia.IoConfiguration;
using qualelia.Plugins.Configuration;
using qualelia.Plugins.Configuration.DataTypes.Controls.Gui;
using qualelia.Utilities;
using qualelia.Utility;
using cytaRio.QuadaRo.Controls.Tree;
using cytaRio.QuadaRo.Controls.Grid;
using cytaRio.QuadaRo.Properties;
using cytaRio.Shared.Inspectra;

namespace cytaRio.QuadaRo.Common.Controls
{
    public partial class ExpressionEditor : UserControl
    {
        #region Variables

        /// <summary>
        /// Raised by the Expression setter so that editor_EditValueChanged returns early and
        /// ExpressionChanged is not fired for programmatic assignments.
        /// </summary>
        private bool bIgnoreChange;
        /// <summary>
        /// Holds the form's AcceptButton from the moment the editor loses focus, when the form's
        /// button is cleared, until the editor gets focus again and the button is put back.
        /// </summary>
        private IButtonControl savedAcceptButton;

        #endregion
        #region Properties


        /// <summary>
        /// Reading gives the editor's EditValue. Writing replaces the text, puts the caret at the
        /// end and refreshes the selected function without raising ExpressionChanged.
        /// </summary>
        public string Expression
        {
            get
            {
                // The as cast gives null both when nothing is set and when the value is not a
                // string.
                return editor.EditValue as string;
            }
            set
            {
                // The flag must be set before the assignment, because the assignment raises
                // EditValueChanged synchronously in the handler that checks it.
                bIgnoreChange = true;
                editor.EditValue = value;
                // With the caret at the end, later tree insertions append to the assigned text.
                editor.SelectionStart = editor.Text.Length;
                // Called directly because the change handler skips this step while the flag is
                // set.
                SelectFunctionFromExpression();
                bIgnoreChange = false;
            }
        }

        /// <summary>
        /// The getter returns the signal tree's list, which is the copy made by the setter and not
        /// the caller's list.
        /// </summary>
        public List<PlaceholderDefinition> Placeholders
        {
            get => sigTree.Placeholders;
            set
            {
                // One copy is shared by the signal tree and the repository item, so later changes
                // to the caller's list reach neither of them. Null passes through unchanged.
                var listValue = value != null ? new List<PlaceholderDefinition>(value) : null;
                sigTree.Placeholders = listValue;
                repositoryItemExpressionEdit.Placeholders = listValue;
            }
        }


        /// <summary>
        /// The repository item always receives the acquisition config. The signal tree gets the
        /// given I/O config, or one created from the acquisition config when none is given. If both
        /// are null, the tree gets null.
        /// </summary>
        public void SetConfig(IConfig acqConfig, CIoConfig ioConfig = null)
        {
            repositoryItemExpressionEdit.Config = acqConfig;
            if (ioConfig == null && acqConfig != null)
            {
                ioConfig = acqConfig.CreateConfiguration();
            }
            sigTree.Config = ioConfig;
        }

        /// <summary>
        /// Changes only what the signal tree shows. The repository item keeps the config from
        /// SetConfig, and preprocessor nodes are still read from that config.
        /// </summary>
        public void UpdateIoConfig(CIoConfig ioConfig)
        {
            sigTree.Config = ioConfig;
        }

        /// <summary>
        /// When true, AddSignal inserts "[Name]" instead of the signal id for signals whose name is
        /// not empty.
        /// </summary>
        public bool UseSignalNames { get; set; }
        #endregion
        #region Events

        /// <summary>
        /// Raised only from editor_EditValueChanged while bIgnoreChange is false, so it fires for
        /// user edits and tree insertions but not for the Expression setter.
        /// </summary>
        public event EventHandler ExpressionChanged;

        #endregion
        /// <summary>
        /// Sets Text directly instead of going through the Expression setter, so bIgnoreChange is
        /// not raised here.
        /// </summary>
        public void ResetExpression()
        {
            this.editor.Text = "";
        }
        /// <summary>
        /// The order matters. InitializeComponent must come first because every later step uses
        /// designer controls. The fields must be assigned before GetSignalTreeFilter and
        /// CreateAndInitEditor, because both read them.
        /// </summary>
        public ExpressionEditor(ExpressionInputFilter inputFilter = null,
            IEditPreprocessors editPreprocessors = null,
            IFilterFunctions filterFunctions = null,
            bool bAllowDisablingFilterFunctions = false)
        {
            InitializeComponent();
            
            Dock = DockStyle.Fill;
            // Clears both help labels and hides the help picture before anything has been
            // selected.
            UpdateDescription(null);
            this.inputFilter = inputFilter;
            this.editPreprocessors = editPreprocessors;
            this.filterFunctions = filterFunctions;
            this.bAllowDisablingFilterFunctions = bAllowDisablingFilterFunctions;

            // GetSignalTreeFilter reads the inputFilter field, so this must come after that field
            // is assigned.
            sigTree.Filter = GetSignalTreeFilter();
            sigTree.Tree.DoubleClick += OnSignalDoubleClick;
            sigTree.Tree.SelectedNoFocusBackColor = SystemColors.Control;

            // At this point cb_enableFilterFunctions is still null.
            // PopulateFunctionsInRepositoryItem therefore hands the filter functions to the item,
            // and OnLoad may narrow this later.
            CreateAndInitEditor(inputFilter);

            funcTree.NodeMouseClick += FuncTree_NodeMouseClick;
            funcTree.AfterExpand += FuncTree_AfterExpand;
            funcTree.AfterCollapse += FuncTree_AfterCollapse;
            // The menu has a single entry that opens the preprocessor manager.
            // FuncTree_NodeMouseClick shows it only for Preprocess function nodes.
            functionContextMenu = new ContextMenu();
            functionContextMenu.MenuItems.Add(new MenuItem(Resources.ConfigurePreprocessors, OpenPreprocessManagerClick));

            SuspendLayout();
            // Puts the editor in the same split panel as the hidden tbExpression, whose anchor,
            // location and size it copied.
            tbExpression.Parent.Controls.Add(editor);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Without an input filter, the tree shows analog, digital, technostring and camera
        /// signals. Otherwise the filter starts from None and adds one flag per supported feature.
        /// For example, a filter that supports only placeholders gives Placeholders alone.
        /// </summary>
        private SignalTreeFilter GetSignalTreeFilter()
        {
            if (inputFilter == null)
                return SignalTreeFilter.Analog | SignalTreeFilter.Digital | SignalTreeFilter.Technostring | SignalTreeFilter.Camera;

            var treeFilter = SignalTreeFilter.None;
            if (inputFilter.SignalsSupported)
                treeFilter |= SignalTreeFilter.Default;
            if (inputFilter.PlaceholdersSupported)
                treeFilter |= SignalTreeFilter.Placeholders;
            if (inputFilter.TechnoStringsSupported)
                treeFilter |= SignalTreeFilter.Technostring;
            return treeFilter;
        }

        /// <summary>
        /// Builds the editor the way a grid column would. The repository item is configured first,
        /// then the editor is created from it, its events are reset, and the item's properties are
        /// assigned to it. If CreateEditor does not return a GridExpressionEdit, the method returns
        /// with editor null and tbExpression still visible.
        /// </summary>
        private void CreateAndInitEditor(ExpressionInputFilter inputFilter)
        {
            // mimic grid column
            repositoryItemExpressionEdit = new RepositoryItemExpressionEdit();
            repositoryItemExpressionEdit.Init(inputFilter, true);
            repositoryItemExpressionEdit.HideAllButtons();

            // This runs before CreateEditor and Assign, so the item already carries its filter
            // functions when the editor is built from it.
            PopulateFunctionsInRepositoryItem();

            // init control editor
            editor = repositoryItemExpressionEdit.CreateEditor() as GridExpressionEdit;
            if (editor == null)
                return;
            editor.Tag = repositoryItemExpressionEdit;
            // Tab stop and validation are kept off while the editor is set up. Tab stop is
            // switched back on once the editor has taken tbExpression's place.
            editor.TabStop = false;
            editor.CausesValidation = false;
            editor.Properties.ResetEvents();
            editor.Properties.Assign(repositoryItemExpressionEdit);
            editor.CreateControl();

            editor.Anchor = tbExpression.Anchor;
            // The editor always uses a fixed bold Arial font instead of the font from the designer
            // resources.
            editor.Font = new Font(new FontFamily("Arial"), 9.75F, FontStyle.Bold);
            editor.Location = tbExpression.Location;
            editor.Size = tbExpression.Size;
            editor.TabStop = true;

            editor.Enter += tbExpression_Enter;
            editor.Leave += tbExpression_Leave;
            editor.EditValueChanged += editor_EditValueChanged;

            // tbExpression serves only as the layout template, so it is hidden once the editor has
            // copied its geometry.
            tbExpression.Visible = false;
        }

        /// <summary>
        /// For user edits, this keeps the function tree and help text in step with the text, then
        /// notifies subscribers.
        /// </summary>
        private void editor_EditValueChanged(object sender, EventArgs e)
        {
            if (bIgnoreChange)
            {
                return;
            }
            SelectFunctionFromExpression();
            ExpressionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The editor, the repository item and the context menu are created in code rather than by
        /// the designer, so they are disposed here explicitly. The editor is detached from its
        /// parent first. The menu field is set to null, so the null check in
        /// FuncTree_NodeMouseClick stops the menu from being shown afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (!funcTree.IsDisposed)
                {
                    funcTree.ImageList = null;
                }

                if (!editor.IsDisposed)
                {
                    if (editor.Parent != null)
                        editor.Parent = null;
                    editor.Dispose();
                }

                if (!repositoryItemExpressionEdit.IsDisposed)
                {
                    repositoryItemExpressionEdit.Dispose();
                }

                if (functionContextMenu != null)
                {
                    functionContextMenu.Dispose();
                    functionContextMenu = null;
                }

                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The checkbox has to exist before the two populate calls below, because they read its
            // Checked state. While it is null, filter functions are always included.
            if (bAllowDisablingFilterFunctions)
            {
                ShowEnableFilterFunctionsCheckbox();
            }
            // Both the tree and the repository item are rebuilt here because the profile setting
            // may have excluded the filter functions that the constructor added.
            PopulateFunctionTree();
            PopulateFunctionsInRepositoryItem();
            SelectFunctionFromExpression();
            editor.SelectionStart = editor.Text.Length;
        }

        private void ShowEnableFilterFunctionsCheckbox()
        {
            // Created only when disabling is allowed, so cb_enableFilterFunctions stays null for
            // every other editor.
            cb_enableFilterFunctions = new CheckBox();
            cb_enableFilterFunctions.AutoSize = true;
            cb_enableFilterFunctions.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cb_enableFilterFunctions.Text = Resources.OfflineCompatibility;
            // Shrinks the function tree by the checkbox height plus a 5-pixel gap. The checkbox is
            // then placed in that gap, left-aligned under the tree, in this control's own
            // collection.
            funcTree.Height -= cb_enableFilterFunctions.Height + 5;
            Controls.Add(cb_enableFilterFunctions);
            cb_enableFilterFunctions.Location = new Point(funcTree.Left, funcTree.Bottom + 5);
            // The handler is attached only after the initial Checked value is set, so loading the
            // setting does not write it back or trigger a rebuild.
            cb_enableFilterFunctions.Checked = EnableFilterFunctionsInRegistry;
            cb_enableFilterFunctions.CheckedChanged += cb_offlineCompatibility_CheckedChanged;
        }

        /// <summary>
        /// Reads the bool under section "Expressions", key "EnableFilterFunctions", in the
        /// application profile. It defaults to false when the entry is absent.
        /// </summary>
        public static bool EnableFilterFunctionsInRegistry => AppProfiler.Instance.ReadProfileBool("Expressions", "EnableFilterFunctions", false);

        private void cb_offlineCompatibility_CheckedChanged(object sender, EventArgs e)
        {
            // The new setting is stored first, then both function lists are rebuilt and the
            // current function is selected again.
            AppProfiler.Instance.WriteProfileBool("Expressions", "EnableFilterFunctions", cb_enableFilterFunctions.Checked);
            PopulateFunctionTree();
            PopulateFunctionsInRepositoryItem();
            SelectFunctionFromExpression();
        }

        private void PopulateFunctionsInRepositoryItem()
        {
            // A null checkbox gives null, and null != false is true. So filter functions are used
            // when there is no checkbox or it is checked, and are dropped only when it is
            // unchecked.
            repositoryItemExpressionEdit.FilterFunctions = cb_enableFilterFunctions?.Checked != false ? filterFunctions : null;
        }

        private void PopulateFunctionTree()
        {
            // Uses the same three-way rule as PopulateFunctionsInRepositoryItem, so the tree and
            // the editor always offer the same set of functions.
            var filter = cb_enableFilterFunctions?.Checked != false ? filterFunctions : null;
            // The whole tree is rebuilt, so the preprocessor children must be added again
            // afterwards.
            FunctionTable.PopulateTree(funcTree, filter);
            AddFunctionsWithPredefinedParameters();
        }

        private void AddFunctionsWithPredefinedParameters()
        {
            AddPreprocessFunctions(funcTree);
        }

        /// <summary>
        /// Clearing the children first keeps preprocessors from being listed twice when they are
        /// added again from the current config.
        /// </summary>
        private void ReloadFunctionsWithPredefinedParameters()
        {
            RemovePreprocessFunctions(funcTree);
            AddPreprocessFunctions(funcTree);
        }

        private static void RemovePreprocessFunctions(TreeView treeView)
        {
            // The search ignores case and covers the whole tree. If there is no Preprocess node,
            // nothing is removed.
            var node = FindFunctionNode("Preprocess", treeView.Nodes);
            if (node == null)
                return;
            node.Nodes.Clear();
        }

        /// <summary>
        /// For each preprocessor name in the config, the Preprocess function info is cloned,
        /// renamed and given that name as parameter 1 of its prototype. For example, preprocessors
        /// A and B produce two child nodes named A and B. Nothing is added unless the node exists,
        /// its tag is a server function and a config is set.
        /// </summary>
        private void AddPreprocessFunctions(TreeView treeView)
        {
            var node = FindFunctionNode("Preprocess", treeView.Nodes);
            if (node == null)
                return;
            if (!(node.Tag is cytaRioServerFunctionInfo func))
                return;
            if (!(repositoryItemExpressionEdit.Config is {} config))
                return;
            var preprocessors = config.GetPreprocessors(true, true);
            var newFuncs = new List<PluginFunctionInfo>();
            foreach (var preprocessor in preprocessors)
            {
                var funcInfo = func.Clone();
                funcInfo.Name = preprocessor;
                funcInfo.FillInParameterInPrototype(1, preprocessor);
                newFuncs.Add(funcInfo);
            }
            // AddNodes is skipped when the config lists no preprocessors.
            if (newFuncs.Count > 0)
                FunctionTable.AddNodes(node.Nodes, newFuncs);
        }

        /// <summary>
        /// Only the first '(' is considered. The name is taken as the run of non-space characters
        /// before it, after any spaces are skipped. For "abs (x)": '(' is at 4, index 3 is a space,
        /// so lastChar is 2. The backward walk then ends at -1, which is clamped to 0, and the
        /// result is Substring(0, 3) = "abs". Text with no '(' gives index -2 and returns
        /// unchanged.
        /// </summary>
        private void SelectFunctionFromExpression()
        {
            var expr = editor.Text;
            if (expr.Length == 0)
                return;

            // search for open bracket
            var index = expr.IndexOf('(');
            index--;
            // skip spaces
            while (index > 0 && expr[index] == ' ') index--;
            if (index <= 0)
                return;
            var lastChar = index;

            index--;
            while (index >= 0 && expr[index] != ' ') index--;
            index = Math.Max(0, index);

            var funcName = expr.Substring(index, lastChar - index + 1);
            // check if function is a known function
            var node = FindFunctionNode(funcName, funcTree.Nodes);
            // Selecting the node raises funcTree_AfterSelect, which updates the help. The lookup
            // below is only for names that are not in the tree.
            if (node != null)
            {
                funcTree.SelectedNode = node;
                return;
            }

            // check if it is a user defined function
            var funcInfo = FunctionTable.GetFunctionByName(funcName);
            // UpdateDescription clears the help when the lookup gives anything other than a
            // function or plugin info, including null.
            UpdateDescription(funcInfo);
        }

        /// <summary>
        /// Searches depth-first and checks each level from last to first. A node is tested before
        /// its children, so with duplicate names the later sibling, or a match inside its subtree,
        /// wins. Names are compared without regard to case.
        /// </summary>
        private static TreeNode FindFunctionNode(string funcName, TreeNodeCollection nodes)
        {
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                var node = nodes[i];
                if (String.Compare(node.Text, funcName, true) == 0)
                    return node;

                if (node.Nodes.Count > 0)
                {
                    var n2 = FindFunctionNode(funcName, node.Nodes);
                    if (n2 != null)
                        return n2;
                }
            }
            return null;
        }

        private void funcTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            UpdateDescription(e.Node?.Tag);
        }

        /// <summary>
        /// A plugin function shows its prototype, then its description followed by a line break.
        /// Only FunctionInfo instances can supply a help image. A plugin shows its name, plus its
        /// version and size formatted into a resource string. Anything else, including null, clears
        /// both labels and the image.
        /// </summary>
        private void UpdateDescription(object selectedFunc)
        {
            if (selectedFunc is PluginFunctionInfo funcInfo)
            {
                lbHelp1.Text = funcInfo.Prototype;

                lbHelp2.Text = funcInfo.Description;
                lbHelp2.AppendText("\r\n");

                // help image
                SetHelpImage((funcInfo as FunctionInfo)?.HelpImage);
                return;
            }

            if (selectedFunc is PluginInfo pluginInfo)
            {
                lbHelp1.Text = pluginInfo.Name;

                string version = String.IsNullOrEmpty(pluginInfo.Version) ? "?" : pluginInfo.Version;
                // A file size of -1 is shown as "?" rather than being cast to ulong.
                string size = (pluginInfo.FileSize == -1) ? "?" : TextFormatting.FormatBytes((ulong)(pluginInfo.FileSize), 0);
                lbHelp2.Text = String.Format(Resources.UserPluginInfo, version, size);

                SetHelpImage(null);
                return;
            }

            lbHelp1.Text = "";
            lbHelp2.Text = "";
            SetHelpImage(null);
        }

        /// <summary>
        /// The clicked node is selected first, because OpenPreprocessManagerClick works on
        /// SelectedNode and not on the clicked node.
        /// </summary>
        private void FuncTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            funcTree.SelectedNode = e.Node;
            // The menu appears only for server functions whose prototype starts with
            // "Preprocess(". Right-clicks on any other node just select it.
            if (functionContextMenu != null && e.Node.Tag is cytaRioServerFunctionInfo func && func.Prototype.StartsWith("Preprocess("))
            {
                functionContextMenu.Show(funcTree, e.Location);
            }
        }

        /// <summary>
        /// Passes the selected function's name to the manager. Only a true result, which the
        /// comment below reads as a changed configuration, triggers a rebuild of the preprocessor
        /// children and expands the Preprocess node.
        /// </summary>
        private void OpenPreprocessManagerClick(object sender, EventArgs e)
        {
            if (repositoryItemExpressionEdit.Config == null)
                return;
            var func = funcTree.SelectedNode?.Tag as cytaRioServerFunctionInfo;
            // open preprocess manager
            if (func != null && editPreprocessors != null && editPreprocessors.OpenPreprocessorManager(func.Name))
            {
                // reload preprocess nodes if the preprocessor config has changed
                ReloadFunctionsWithPredefinedParameters();

                // force expanding function node "Preprocess"
                var node = FindFunctionNode("Preprocess", funcTree.Nodes);
                if (node != null)
                {
                    funcTree.SelectedNode = node;
                    node.Expand();
                }
            }
        }

        /// <summary>
        /// With an image, the picture is sized to it and right-aligned to funcTree.Right, and both
        /// labels end Text_Picture_Margin pixels before it. For example, with Right 400, an image
        /// width of 100 and a label Left of 10, the picture goes at 300 and the labels are 286
        /// wide. Without an image, the labels are 390 wide.
        /// </summary>
        private void SetHelpImage(Image image)
        {
            if (image != null)
            {
                pictureBox1.Image = image;
                pictureBox1.Size = image.Size;
                pictureBox1.Left = funcTree.Right - pictureBox1.Width;
                lbHelp1.Width = lbHelp2.Width = pictureBox1.Left - Text_Picture_Margin - lbHelp1.Left;
                pictureBox1.Visible = true;
            }
            else
            {
                pictureBox1.Image = null;
                pictureBox1.Visible = false;
                lbHelp1.Width = lbHelp2.Width = funcTree.Right - lbHelp1.Left;
            }
        }

        private void OnMathDoubleClick(object sender, EventArgs e)
        {
            // DoubleClick carries no node, so the node under the cursor is found instead.
            // Double-clicking an empty area does nothing.
            var clientPos = funcTree.PointToClient(Cursor.Position);
            var node = funcTree.GetNodeAt(clientPos);
            if (node == null)
                return;
            AddMathFunction(node);
        }

        /// <summary>
        /// Returns false for nodes without a function tag, such as category nodes. ProcessCmdKey
        /// then passes Enter on to the base handling.
        /// </summary>
        private bool AddMathFunction(TreeNode node)
        {
            if (node.Tag is FunctionInfo mathOp)
            {
                // A FunctionInfo with precedence below 8 is padded with spaces and inserted as an
                // operator, which leaves the caret just after it. For example, "+" becomes " + ".
                bool hasPlaceholders = mathOp.Precedence < 8;
                var formatStr = mathOp.Prototype;
                if (hasPlaceholders)
                {
                    formatStr = " " + mathOp.Prototype + " ";
                }
                Insert(formatStr, hasPlaceholders);
                return true;
            }

            if (node.Tag is PluginFunctionInfo func)
            {
                Insert(func.Prototype, false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same cursor-based lookup as OnMathDoubleClick, because the event carries no
        /// node.
        /// </summary>
        private void OnSignalDoubleClick(object sender, EventArgs e)
        {
            var clientPos = sigTree.Tree.PointToClient(Cursor.Position);
            var node = sigTree.Tree.GetNodeAt(clientPos);
            if (node == null) return;
            AddSignal(node);
        }

        /// <summary>
        /// The inserted text depends on the node tag. A signal gives its id, or "[Name]" when
        /// UseSignalNames is set, while a placeholder gives its bracketed string. A technostring
        /// node, or one of its sections, goes through InsertTechno.
        /// </summary>
        private bool AddSignal(Crownwood.DotNetMagic.Controls.Node node)
        {
            if (node.Tag is CSignal signal)
            {
                // Inside a CameraStatus call, the module number and the signal number are inserted
                // one after the other instead of the signal id.
                if (GetCurrentFunction().ToUpper() == "CAMERASTATUS")
                {
                    Insert(signal.Id.ModuleNr.ToString(), false);
                    Insert(signal.Id.SignalNr.ToString(), false);
                    return true;
                }
                string name = signal.Id.ToString();
                if (UseSignalNames && !string.IsNullOrEmpty(signal.Name))
                    name = "[" + signal.Name + "]";
                Insert(name, false);
                return true;
            }
            if (node.Tag is CTechnostringConfig.CTechnostringSection section)
            {
                // This cast relies on each section node sitting directly under the node tagged
                // with its technostring config.
                var techno = (CTechnostringConfig)node.Parent.Tag;
                InsertTechno(techno.Name, section.Name);
                return true;
            }
            if (node.Tag is CTechnostringConfig techno2)
            {
                InsertTechno(techno2.Name, "");
                return true;
            }
            if (node.Tag is PlaceholderDefinition placeholderDef)
            {
                Insert(PlaceholderDefinition.GetPlaceholderStringWithBrackets(placeholderDef.PlaceholderString), false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses what to insert from the enclosing function. Inside AsciiValue or Technostring,
        /// the name and the section are inserted as separate pieces, and nothing is inserted when
        /// there is no section. Inside TechnostringStatus or TechnostringMsgCounter, only the name
        /// is inserted.
        /// </summary>
        private void InsertTechno(string technoName, string section)
        {
            string func = GetCurrentFunction().ToUpper();
            switch (func)
            {
                case "ASCIIVALUE":
                case "TECHNOSTRING":
                    {
                        if (!string.IsNullOrEmpty(section))
                        {

                            Insert(technoName, false);
                            Insert(section, false);
                        }
                    }
                    return;
                case "TECHNOSTRINGSTATUS":
                case "TECHNOSTRINGMSGCOUNTER":
                    {
                        Insert(technoName, false);
                    }
                    return;
                default:
                    {
                        if (!string.IsNullOrEmpty(section))
                        {
                            // Outside those functions, a section is written as "[name.section]" if
                            // a double quote directly precedes the caret. Otherwise it becomes a
                            // full Technostring("name", "section") call. A whole technostring with
                            // no section inserts nothing here.
                            int startIndex = editor.SelectionStart;
                            var expr = editor.Text;
                            if (startIndex > 1 && expr[startIndex - 1] == '\"')
                            {
                                Insert("[" + technoName + "." + section + "]", false);
                            }
                            else
                            {
                                string strInsert = "Technostring(\"" + technoName + "\", \"" + section + "\")";
                                Insert(strInsert, false);
                            }
                        }
                    }
                    return;
            }
        }

        /// <summary>
        /// Returns "" when the caret is at 2 or earlier, or when a ')' is met before a '(' while
        /// scanning back from the caret. For "abs(" with the caret at 4: '(' is at 3 and pos is 2.
        /// The letter scan never finds a non-letter, so n stays 0 and the result is "abs". Only
        /// letters count, so a digit ends the name.
        /// </summary>
        private string GetCurrentFunction()
        {
            int startIndex = editor.SelectionStart;
            var expr = editor.Text;
            if (startIndex <= 2)
                return "";

            // check if within a bracket
            int pos = -1;
            for (int i = startIndex - 1; i > 0; i--)
            {
                if (expr[i] == ')')
                    return "";
                if (expr[i] == '(')
                {
                    pos = i - 1;
                    break;
                }
            }

            if (pos < 0)
                return "";

            while (pos > 0 && expr[pos] == ' ') pos--;
            if (pos < 0)
                return "";

            var n = 0;
            for (int i = pos - 1; i >= 0; i--)
            {
                if (!Char.IsLetter(expr[i]))
                {
                    n = i + 1;
                    break;
                }
            }
            return expr.Substring(n, pos - n + 1);
        }

        /// <summary>
        /// Focuses the editor, adjusts the text around the caret, inserts the snippet and then
        /// places the caret or selection. With nothing selected, the text before the caret is
        /// parsed as an invariant float. If it is 0, the text is cleared, so "0" becomes "[A]". If
        /// it is any other number, the snippet is prefixed with " + ", so "5" becomes "5 + [A]".
        /// </summary>
        private void Insert(string insertText, bool isOperator)
        {
            if (String.IsNullOrEmpty(insertText))
                return;
            editor.Focus();

            float dfValue = -1;
            bool validValue = false;
            if (editor.SelectionLength == 0)
            {
                validValue = float.TryParse(editor.Text.Substring(0, editor.SelectionStart), NumberStyles.Float,
                                   CultureInfo.InvariantCulture.NumberFormat, out dfValue);
                if (validValue && dfValue == 0)
                {
                    editor.Text = "";
                }
            }

            var expr = editor.Text;
            int selectionStart = editor.SelectionStart;
            // True when the selection is a single-quoted parameter, such as 'x' in a prototype
            // inserted earlier.
            bool textIsSelected = editor.SelectedText.Length > 0 && editor.SelectedText[0] == '\''
                                    && editor.SelectedText[editor.SelectedText.Length - 1] == '\'';

            // search last char not empty
            char last = ' ';
            // Finds the last non-space character before the caret. If the caret is at the start or
            // only spaces precede it, this stays ' '.
            for (int i = selectionStart - 1; i >= 0 && last == ' '; i--)
                last = expr[i];

            if (!isOperator)
            {
                // A non-operator that follows a closing bracket or a nonzero number gets " + " in
                // front, so that two operands are not written side by side.
                if (last == ']' || last == ')' || last == '}' || (validValue && dfValue != 0))
                {
                    insertText = " + " + insertText;
                }
            }

            // first delete selection
            if (editor.SelectionLength > 0)
            {
                expr = expr.Remove(selectionStart, editor.SelectionLength);
            }

            // insert
            expr = expr.Insert(selectionStart, insertText);
            editor.Text = expr;

            // standard case
            int start = expr.IndexOf('\'', selectionStart);
            int end = start >= 0 ? expr.IndexOf('\'', start + 1) : -1;

            if (isOperator)
            {
                editor.Select(selectionStart + insertText.Length, 0);
            }
            else if (start >= 0 && end >= 0)
            {
                editor.Select(start, end - start + 1);
            }
            else if (textIsSelected)
            {
                // When a quoted parameter was replaced and no later quoted pair is left, the caret
                // moves to the end of the text.
                editor.Select(expr.Length, 0);
            }
            else
            {
                editor.Select(selectionStart + insertText.Length, 0);
            }

            editor.ShowTypeSupport();
        }

        private void tbExpression_Enter(object sender, EventArgs e)
        {
            // The form's AcceptButton is restored only if tbExpression_Leave stored one earlier.
            // The first time focus enters, the form is left unchanged.
            var parent = ParentForm;
            if (parent == null)
                return;
            if (savedAcceptButton != null)
            {
                parent.AcceptButton = savedAcceptButton;
                savedAcceptButton = null;
            }
        }

        private void tbExpression_Leave(object sender, EventArgs e)
        {
            var parent = ParentForm;
            if (parent == null)
                return;
            // The current AcceptButton is kept so that tbExpression_Enter can restore it, and the
            // form is left with no AcceptButton in the meantime.
            savedAcceptButton = parent.AcceptButton;
            parent.AcceptButton = null;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // enter -> insert into edit box
            if (msg.Msg == 0x100 /*WM_KEYDOWN*/ && keyData == Keys.Return)
            {
                // After a successful insertion, focus moves to the signal tree and the key is
                // consumed, so Enter is not passed on to the base key handling. Nodes that insert
                // nothing fall through.
                if (funcTree.Focused)
                {
                    var node = funcTree.SelectedNode;
                    if (node != null && AddMathFunction(node))
                    {
                        sigTree.Tree.Focus();
                        return true;
                    }
                }
                else if (sigTree.Tree.Focused)
                {
                    var node = sigTree.Tree.SelectedNode;
                    if (node != null && AddSignal(node))
                    {
                        sigTree.Tree.Focus();
                        return true;
                    }
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void FuncTree_AfterExpand(object sender, TreeViewEventArgs e)
        {
            // The same index is set for the selected image so the icon does not change when an
            // expanded node is selected.
            e.Node.ImageIndex = 3;
            e.Node.SelectedImageIndex = 3;
        }

        private void FuncTree_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            // This resets the node to the icon index used for collapsed nodes, for both the normal
            // and the selected image.
            e.Node.ImageIndex = 2;
            e.Node.SelectedImageIndex = 2;
        }
    }
}
