/*
 * Edits an orbit or circle view's ManagerSettings in a modal dialog: a tree on the left lists
 * general, visual, base axis, value axis, time axis, item and print nodes, and the right pane
 * hosts the control of the selected node. GenerateTree rebuilds both the preference node list and
 * the visible tree from the settings each time. Every add, copy or remove changes the settings
 * lists first, sets a one-shot flag and calls Refresh, which turns the flags and any count changes
 * into the node to select. Selecting a node saves the control shown before it, Apply and OK save
 * that control and then the preferences, and Cancel asks the preferences to revert. The host view
 * is locked from load until close.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using qualelia.Client.View;
using qualelia.View.Orbit.Properties;
using qualelia.View.Utility;

namespace qualelia.View.Orbit.Dialogs
{
    /// <summary>
    /// One instance edits the ManagerSettings passed to its constructor, changing that object's
    /// axis and item lists in place as entries are added or removed.
    /// </summary>
    internal class FDPropertiesForm : DisablableViewForm
    {
        #region Members
        /// <summary>
        /// Holds the preference nodes and the controls built by the factories passed to AddNode; it
        /// is null when the passed preferences are not a GenericViewProperties.
        /// </summary>
        private readonly GenericViewProperties properties;
        private readonly string viewName;
        private readonly IViewHost3 host;
        private readonly bool bOfflineHost;
        /// <summary>
        /// Optional host used only for the lock and unlock commands in OnLoad and OnClosed.
        /// </summary>
        private readonly IViewHost3 viewHost;
        private ManagerSettings settings;
        /// <summary>
        /// Reference captured at construction; Cancel assigns it back to settings.
        /// </summary>
        private readonly ManagerSettings oldSettings;
        /// <summary>
        /// Node that GenerateTree selects after a rebuild; it keeps its value between builds and is
        /// overwritten by each matching selection rule in turn.
        /// </summary>
        private IViewPreferencesNode selectedNode;
        private IViewPreferencesNode mainNode;
        /// <summary>
        /// One-shot flags, set by the add handlers or by Refresh's count comparison, that
        /// GenerateTree reads to choose the node to select and then clears.
        /// </summary>
        private bool bBaseAxisAdded;
        private bool bValueAxisAdded;
        private bool bItemAdded;
        /// <summary>
        /// Last entry of the item list right after an add, captured before sorting so the new
        /// item's node can still be found once the list is reordered.
        /// </summary>
        private IItemSettings lastAddedItemSettings;
        private readonly IClientInfoRetriever clientInfoRetriever;
        private bool bBaseAxisRemoved;
        private bool bValueAxisRemoved;
        private bool bItemRemoved;
        /// <summary>
        /// Neighbour of the last removed item; null after removing the only item, which makes
        /// GenerateTree select the Items group instead.
        /// </summary>
        private IItemSettings itemToSelectAfterItemRemoval;
        /// <summary>
        /// Counts from the last tree build; Refresh compares them with the current lists to notice
        /// removals made since then.
        /// </summary>
        private int oldBaseAxesCount;
        private int oldValueAxesCount;
        private int oldItemCount;
        /// <summary>
        /// Menu whose entries are picked anew on each right click from the items below.
        /// </summary>
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem tsmiBaseAxes;
        private ToolStripMenuItem tsmiValueAxis;
        private ToolStripMenuItem tsmiItems;
        private ToolStripMenuItem tsmiOrbitAdded;
        private ToolStripMenuItem tsmiImageAdded;
        private ToolStripMenuItem tsmiRegionAdded;
        private ToolStripMenuItem tsmiCursorAdded;
        /// <summary>
        /// Stays null for an offline host; its uses are guarded by a null check or by bOfflineHost.
        /// </summary>
        private ToolStripMenuItem tsmiXYPairAdded;
        private ToolStripMenuItem tsmiTextAdded;
        private ToolStripMenuItem tsmiRemove;
        private ToolStripMenuItem tsmiCopy;
        /// <summary>
        /// Tree node whose control is shown in the right pane; its control is saved before another
        /// node is shown.
        /// </summary>
        private Node lastSelected;
        #endregion

        #region Designer Members
        private System.ComponentModel.IContainer components = null;
        private SplitContainer splitContainer1;
        private SplitContainer rightPane;
        private Button btCancel;
        private Button btOk;
        private TreeControl propTree;
        private Button btApply;
        private Button btApplyNodeToPreferences;
        #endregion

        #region  Constructors/Destructors

        /// <summary>
        /// Overload without a view host, so OnLoad and OnClosed send no lock or unlock command.
        /// </summary>
        public FDPropertiesForm(OrbitView parent,
                                object propCallerSettings,
                                IViewPreferences viewProperties,
                                ManagerSettings settings,
                                IClientInfoRetriever clientInfoRetriever)
            : this(parent, propCallerSettings, viewProperties, settings, clientInfoRetriever, null)
        {
        }

        public FDPropertiesForm(OrbitView parent,
                                object propCallerSettings,
                                IViewPreferences viewProperties,
                                ManagerSettings settings,
                                IClientInfoRetriever clientInfoRetriever,
                                IViewHost3 viewHost)
            : base(parent)
        {
            InitializeComponent();
            InitializeFormIcon();

            this.clientInfoRetriever = clientInfoRetriever;

            this.settings = settings;
            this.oldSettings = settings;

            viewName = parent.ViewName;
            properties = viewProperties as GenericViewProperties;
            host = parent.Host;
            // Read before InitToolStrip runs, which leaves out the XY pair entry for an offline
            // host.
            bOfflineHost = parent.OfflineHost;
            this.viewHost = viewHost;

            // set default values
            bBaseAxisAdded = false;
            bValueAxisAdded = false;
            bItemAdded = false;
            bBaseAxisRemoved = false;
            bValueAxisRemoved = false;
            bItemRemoved = false;
            lastAddedItemSettings = null;

            // automatic scroolbar for the control area of a node
            rightPane.Panel1.AutoScroll = true;

            // fill the add and remove menu
            InitToolStrip();

            // Taken before the first Refresh, so its count comparison finds no removal when the
            // dialog opens.
            oldBaseAxesCount = settings.abSettings.AxisSettingsList.Count;
            oldValueAxesCount = settings.acSettings.AxisSettingsList.Count;
            oldItemCount = settings.acSettings.ItemSettingsList.Count;

            // set property window divider location
            rightPane.SplitterDistance = rightPane.Height - (btOk.Top * 2 + btOk.Height + rightPane.SplitterWidth + 1);


            // The preferences are loaded and the view notified before the first tree build reads
            // the settings.
            viewProperties.LoadPreferences();
            parent.CallBeforePropertiesShown();

            // Builds the tree and selects the node whose settings object is propCallerSettings, if
            // there is one.
            Refresh(propCallerSettings);
            propTree.ExpandAll();
            // When no node matched, the first root node is selected so the right pane is never
            // empty on opening.
            if (propTree.SelectedNode == null)
            {
                propTree.SelectedNode = propTree.Nodes[0];
            }

            //make delete function work for property tree
            propTree.PreProcessDialogKey += propTree_PreProcessDialogKey;

            Disposed += ViewPropertiesForm_Disposed;
        }

        private void InitializeFormIcon()
        {
            this.Icon = Icons.Gui.Standard.Ico.Settings();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Properties
        /// <summary>
        /// The base form's View cast to OrbitView; its mode chooses icons, node names and the mode
        /// passed to new settings.
        /// </summary>
        private OrbitView OrbitView { get { return View as OrbitView; } }
        /// <summary>
        /// In Orbit mode the main node gets the orbit icon; in any other mode it gets the circle
        /// view icon.
        /// </summary>
        private System.Drawing.Bitmap MainNodeBitmap
        {
            get
            {
                if (this.OrbitView.Mode == OrbitView.ViewMode.Orbit)
                    return (System.Drawing.Bitmap)Icons.Gui.Standard.Images.Orbit(16);
                else
                    return (System.Drawing.Bitmap)Icons.Gui.All.Images.CircleView(16);
            }
        }

        /// <summary>
        /// Delete acts only when the focused node belongs to an item, but RemoveSelectedItems then
        /// removes every selected node, axes included; the key is marked handled only if something
        /// was removed.
        /// </summary>
        private void propTree_PreProcessDialogKey(Keys basicKey, bool shiftKey, bool controlKey, ref bool handled)
        {
            // handle delete key here
            if (basicKey == Keys.Delete)
            {
                qualelia.Client.View.IViewPreferencesNode propNode = propTree.SelectedNode?.Tag as qualelia.Client.View.IViewPreferencesNode;

                if (propNode != null)
                {
                    IControlItem controlItem = propNode.PreferencesControl as IControlItem;
                    if (controlItem != null)
                    {
                        bool itemCanBeRemoved = ItemCanBeRemoved(controlItem);

                        if (itemCanBeRemoved)
                        {
                            if (RemoveSelectedItems())
                            {
                                handled = true;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Disposes the preferences together with the menu entries that InitToolStrip created
        /// outside the designer's components container.
        /// </summary>
        private void ViewPropertiesForm_Disposed(object sender, EventArgs e)
        {
            properties.Dispose();
            DisposeToolstrip();
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Only Apply and OK follow the enable state; Cancel is left as is.
        /// </summary>
        public override void EnableOrDisable(bool bEnable)
        {
            btApply.Enabled = bEnable;
            btOk.Enabled = bEnable;
        }

        /// <summary>
        /// Label of an item node: its name followed by its draw position in parentheses, so name A
        /// with position 3 gives "A (3)".
        /// </summary>
        public static string GetItemName(IItemSettings itemSettings)
        {
            return itemSettings.Name + " " + "(" + itemSettings.DrawPosition + ")";
        }

        /// <summary>
        /// Mirrors the preference nodes recursively into tree nodes and keeps each preference node
        /// in Tag, which every handler uses to get back from a tree node to its control; a null or
        /// empty list adds nothing.
        /// </summary>
        private static void CreateNodes(NodeCollection nodes,
                                        List<qualelia.Client.View.IViewPreferencesNode> propNodes)
        {
            if (propNodes == null || propNodes.Count == 0)
            {
                return;
            }

            foreach (qualelia.Client.View.IViewPreferencesNode propNode in propNodes)
            {
                Node node = new Node(propNode.NodeName);
                node.Image = propNode.NodeImage;
                node.Tag = propNode;
                CreateNodes(node.Nodes, propNode.Nodes);
                nodes.Add(node);
            }
        }

        /// <summary>
        /// Cleared while RemoveSelectedItems runs, so the Refresh it calls does not save into
        /// controls of nodes being removed.
        /// </summary>
        private bool bEnableSaveLastNode = true;
        /// <summary>
        /// Commits the previously shown control through SaveProperties and then tells it it lost
        /// selection; nothing happens before the first selection or when the node carries no
        /// preference node.
        /// </summary>
        private void SaveLastSelectedNode()
        {
            if (!bEnableSaveLastNode)
                return;

            if (lastSelected == null)
            {
                return;
            }

            qualelia.Client.View.IViewPreferencesNode propNode = lastSelected.Tag as qualelia.Client.View.IViewPreferencesNode;
            if (propNode == null)
            {
                return;
            }

            IViewPropertyControl propControl = propNode.PreferencesControl as IViewPropertyControl;
            if (propControl != null)
            {
                propControl.SaveProperties();
            }

            IViewPropertyControl2 propControlEx = propNode.PreferencesControl as IViewPropertyControl2;
            if (propControlEx != null)
            {
                propControlEx.UnSelected();
            }
        }

        /// <summary>
        /// Disposes the old node controls and forgets lastSelected, so no later save reaches a
        /// disposed control.
        /// </summary>
        private void ClearTree()
        {
            properties.DisposeControls();
            properties.Nodes.Clear();
            lastSelected = null;
        }

        /// <summary>
        /// Rules for the node to select run in order and a later match overwrites an earlier one:
        /// base axes, then value axes, then items, then the Items group after removing the only
        /// item. A rule matches after an add or removal of that kind, or when the entry is the very
        /// object passed as propCallerSettings.
        /// </summary>
        private void GenerateTree(object propCallerSettings = null)
        {
            ClearTree();

            ControlDialogInfo controlDialogInfo = ControlDialogInfo.Get(this.OrbitView, false);
            // Counts are reset to the current sizes, so the next Refresh only reports removals
            // made after this build.
            oldBaseAxesCount = settings.abSettings.AxisSettingsList.Count; // update baseaxes count
            oldValueAxesCount = settings.acSettings.AxisSettingsList.Count;// update valueaxes count
            oldItemCount = settings.acSettings.ItemSettingsList.Count; //update item count


            // The base nodes
            string viewName = string.Empty;
            // Modes other than Orbit and Circle leave the main node name empty.
            switch (controlDialogInfo.ViewMode)
            {
                case OrbitView.ViewMode.Orbit:
                    viewName = Resources.OrbitViewNormal; break;
                case OrbitView.ViewMode.Circle:
                    viewName = Resources.CircleView; break;
            }
            // Controls are passed as factories; each receives the same dialog info and the shared
            // settings object.
            mainNode = properties.AddNode(viewName, MainNodeBitmap, null,
                                          () => new ControlGeneral(controlDialogInfo, settings));



            properties.AddNode(Resources.Visuals, Icons.Gui.All.Images.ColorScheme(16),
                                mainNode, () => new ControlVisuals(controlDialogInfo, settings));

            // The two axis group nodes get an empty control, so the right pane shows nothing when
            // a group is selected.
            IViewPreferencesNode propNodeBaseAxes = properties.AddNode(Resources.BaseAxes,
                                                                       Icons.Gui.All.Images.AxisX(16), null,
                                                                       () => new System.Windows.Forms.UserControl());

            IViewPreferencesNode propNodeValueAxes = properties.AddNode(Resources.ValueAxes,
                                                                        Icons.Gui.All.Images.AxisY(16), null,
                                                                        () => new System.Windows.Forms.UserControl());
            // + axis base node
            // sub axis base node
            // add a new axis base control
            // and a new node
            for (int i = 0; i < settings.abSettings.AxisSettingsList.Count; i++)
            {
                // A copy of i per iteration, so each factory, run later, gets its own axis index
                // rather than the loop's final value.
                int baseAxisIndex = i;
                IViewPreferencesNode propBaseAxis =
                    properties.AddNode(settings.abSettings.AxisSettingsList[i].ToString(),Icons.Gui.All.Images.AxisX(16),
                                       propNodeBaseAxes,
                                       () => new ControlAxisBase(controlDialogInfo, settings, baseAxisIndex));
                // After an add the new axis is last in the list; after a removal the last
                // remaining axis is chosen.
                if (((bBaseAxisAdded || bBaseAxisRemoved) && i == settings.abSettings.AxisSettingsList.Count - 1)
                    || (propCallerSettings == settings.abSettings.AxisSettingsList[i]))
                {
                    selectedNode = propBaseAxis;
                }
            }

            // + axis value node
            // sub axis value node
            for (int i = 0; i < settings.acSettings.AxisSettingsList.Count; i++)
            {
                int valueAxisIndex = i;
                IViewPreferencesNode propValueAxis =
                    properties.AddNode(settings.acSettings.AxisSettingsList[i].ToString(),Icons.Gui.All.Images.AxisY(16),
                                       propNodeValueAxes,
                                       () => new ControlAxisValue(controlDialogInfo, settings, valueAxisIndex));
                if (((bValueAxisAdded || bValueAxisRemoved) && i == settings.acSettings.AxisSettingsList.Count - 1)
                    || (propCallerSettings == settings.acSettings.AxisSettingsList[i]))
                {
                    selectedNode = propValueAxis;
                }
            }

            properties.AddNode(Resources.TimeAxis,Icons.Gui.All.Images.AxisZ(16), null, () => new ControlAxisTime(controlDialogInfo, settings));

            // + items node

            if (bItemAdded)
            {
                // The add methods append to the end, so before the sort below reorders the list by
                // DrawPosition the last entry is the new item.
                lastAddedItemSettings = settings.acSettings.ItemSettingsList[settings.acSettings.ItemSettingsList.Count - 1];
            }

            // sub curves and bitmaps nodes
            if (!bItemRemoved)
            {
                // only sort if an item wasn't deleted, to make it easier to select another item instead
                settings.acSettings.ItemSettingsList.Sort((x, y) => x.DrawPosition.CompareTo(y.DrawPosition));
            }

            // Item nodes are collected first and attached once the Items group node exists.
            List<IViewPreferencesNode> controlNodes = new List<IViewPreferencesNode>();

            // Node order follows list order, which is draw position order unless an item was just
            // removed.
            for (int i = 0; i < settings.acSettings.ItemSettingsList.Count; i++)
            {
                // The client info is looked up by the item's list index. A missing retriever or
                // missing info (a curve not applied yet) gives the curve type of the view's mode.
                cytaRio.Shared.ProfileBaseType? clientInfo = clientInfoRetriever?.GetClientInfo(i)?.ProfileType;
                // Without a retriever or without info for index i the type follows the view mode,
                // so Circle mode with no retriever gives Circle.
                cytaRio.Shared.ProfileBaseType profileBaseType = clientInfo.GetValueOrDefault(OrbitView.Mode == OrbitView.ViewMode.Orbit ? cytaRio.Shared.ProfileBaseType.Orbit : cytaRio.Shared.ProfileBaseType.Circle);
                IViewPreferencesNode controlNode = settings.acSettings.ItemSettingsList[i].CreatePropertiesNode(controlDialogInfo, settings, profileBaseType);
                // Returning here skips the tree rebuild and the flag reset at the end, so the
                // flags keep their values for the next Refresh.
                if (controlNode == null)
                {
                    //undefined type
                    return;
                }
                controlNodes.Add(controlNode);
                // Reference comparison, which finds the new item wherever the sort placed it.
                if (bItemAdded && lastAddedItemSettings == settings.acSettings.ItemSettingsList[i])
                {
                    selectedNode = controlNode;
                }
                if (bItemRemoved && settings.acSettings.ItemSettingsList[i] == itemToSelectAfterItemRemoval)
                {
                    selectedNode = controlNode;
                }
                if (propCallerSettings == settings.acSettings.ItemSettingsList[i])
                {
                    selectedNode = controlNode;
                }
            }

            // Items group node; the item nodes built above become its children.
            IViewPreferencesNode itemsNode = properties.AddNode(Resources.Items, qualelia.View.Utility.Properties.Resources.new_chart_item_16, null, () => new System.Windows.Forms.UserControl());

            foreach (IViewPreferencesNode controlNode in controlNodes)
            {
                itemsNode.Nodes.Add(controlNode);
            }

            // The print settings node is attached under the main node after its other children.
            mainNode.Nodes.Add(new qualelia.View.Utility.PrintPropertiesNode(settings.printSettings));
            // The removal neighbour is null after the only item was removed, so the Items group is
            // selected.
            if (bItemRemoved && itemToSelectAfterItemRemoval == null)
            {
                selectedNode = itemsNode;
            }

            // Called before the mirror below, so the tree reflects the main node as it stands
            // after this call.
            if (this.OrbitView != null)
                this.OrbitView.CallPropertiesShown(mainNode);

            propTree.ClearSelection();
            
            //unselect nodes so disposed controls will not be used by removed nodes

            propTree.Nodes.Clear();
            // Tree nodes are never reused between builds; all are created fresh from the
            // preference nodes.
            CreateNodes(propTree.Nodes, properties.Nodes);
        
            propTree.ExpandAll();
            // If selectedNode is not in the new tree, nothing is selected.
            SelectNode(selectedNode);

            // Flags are one-shot: after this reset a rebuild matches by propCallerSettings alone
            // until something sets them again.
            bItemAdded = false;
            bValueAxisAdded = false;
            bBaseAxisAdded = false;
            bBaseAxisRemoved = false;
            bValueAxisRemoved = false;
            bItemRemoved = false;
            itemToSelectAfterItemRemoval = null;
        }

        /// <summary>
        /// Renames the shown node from its axis control's current name; nodes of other kinds keep
        /// their text.
        /// </summary>
        public void UpdateAxisNameOfSelectedNode()
        {
            if (lastSelected == null) return;

            IViewPreferencesNode prefNode = lastSelected.Tag as IViewPreferencesNode;
            if (prefNode == null) return;

            string name = GetAxisName(prefNode);
            if (name == null) return;

            lastSelected.Text = name;
        }

        /// <summary>
        /// Renames the shown node with the item label built from its control's current settings;
        /// non-item nodes keep their text.
        /// </summary>
        public void UpdateItemNameOfSelectedNode()
        {
            if (lastSelected == null) return;

            IViewPreferencesNode prefNode = lastSelected.Tag as IViewPreferencesNode;
            if (prefNode == null) return;

            string name = GetItemName(prefNode);
            if (name == null) return;

            lastSelected.Text = name;
        }


        /// <summary>
        /// Null for any control that is neither axis kind, which the callers take as no change.
        /// </summary>
        private static string GetAxisName(IViewPreferencesNode prefNode)
        {
            ControlAxisBase controlBase = prefNode.PreferencesControl as ControlAxisBase;
            if (controlBase != null)
            {
                return controlBase.AxisName;
            }

            ControlAxisValue controlValue = prefNode.PreferencesControl as ControlAxisValue;
            if (controlValue != null)
            {
                return controlValue.AxisName;
            }

            return null;
        }

        /// <summary>
        /// Null when the control is not an item control; otherwise the same label as the public
        /// GetItemName.
        /// </summary>
        private static string GetItemName(IViewPreferencesNode prefNode)
        {
            IControlItem item = prefNode.PreferencesControl as IControlItem;
            if (item != null)
                return GetItemName(item.ItemSettings);

            return null;
        }

        /// <summary>
        /// Depth-first search of the visible tree by reference equality of Tag; null when absent.
        /// </summary>
        public Node GetNode(IViewPreferencesNode propNode)
        {
            return GetNode(propNode, propTree.Nodes);
        }

        private static Node GetNode(IViewPreferencesNode propNode, NodeCollection nodes)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return null;
            }

            foreach (Node node in nodes)
            {
                if (node.Tag == propNode)
                {
                    return node;
                }
                Node result = GetNode(propNode, node.Nodes);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        public void SelectNode(IViewPreferencesNode propNode)
        {
            SelectNode(propNode, propTree.Nodes);
        }

        /// <summary>
        /// Depth-first by reference equality of Tag; returning true on the first match stops every
        /// enclosing loop.
        /// </summary>
        private bool SelectNode(IViewPreferencesNode propNode, NodeCollection nodes)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return false;
            }

            foreach (Node node in nodes)
            {
                if (node.Tag == propNode)
                {
                    propTree.SelectedNode = node;
                    return true;
                }
                if (SelectNode(propNode, node.Nodes))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region  Handlers
        /// <summary>
        /// The previous node is saved before lastSelected moves to the new one, because
        /// SaveLastSelectedNode reads lastSelected.
        /// </summary>
        private void propTree_AfterSelect(TreeControl tc, NodeEventArgs e)
        {
            // save last selected node
            SaveLastSelectedNode();

            // remember node
            lastSelected = propTree.SelectedNode;

            // get pref node of selected node
            qualelia.Client.View.IViewPreferencesNode propNode = e.Node.Tag as qualelia.Client.View.IViewPreferencesNode;

            // add the selected control to the right pane
            if (propNode == null)
            {
                // A node without a preference node leaves the right pane empty.
                rightPane.Panel1.Controls.Clear();
            }
            else
            {
                rightPane.Panel1.SuspendLayout();
                Control control = propNode.PreferencesControl;
                control.Dock = DockStyle.Fill;
                // The new control is added first, then the loop removes from the front; with the
                // old and new control present Count is 2, one RemoveAt(0) runs and only the new
                // control stays.
                rightPane.Panel1.Controls.Add(control);

                // remove previous control
                for (int i = 0; i < rightPane.Panel1.Controls.Count - 1; ++i)
                {
                    rightPane.Panel1.Controls.RemoveAt(0);
                }

                // autoscroll min size
                if (!control.MinimumSize.IsEmpty)
                    rightPane.Panel1.AutoScrollMinSize = control.MinimumSize;
                else
                    rightPane.Panel1.AutoScrollMinSize = new System.Drawing.Size(716, 573);
                
                rightPane.Panel1.ResumeLayout();
            }

            // The new control is told it is selected after it is shown, and the per-node apply
            // button is updated for it.
            var selectedControl = propNode.PreferencesControl as IViewPropertyControl2;
            if (selectedControl != null) selectedControl.Selected();

            UpdateCanApplyToPrefButton(propNode);
        }
        #endregion
        #region  ToolStrip
        /// <summary>
        /// Builds the menu entries once, the guard making repeat calls do nothing. Base axis, value
        /// axis, Items, Copy and Remove are put on the menu per right click, while the item kinds
        /// sit in the Items submenu.
        /// </summary>
        private void InitToolStrip()
        {
            if (contextMenu != null) return;
            contextMenu = new ContextMenuStrip();
            tsmiBaseAxes = new ToolStripMenuItem(Resources.AddBaseAxis, Icons.Gui.All.Images.AxisXAdd(16));
            tsmiBaseAxes.Click += OnBaseAxisAdded;

            tsmiValueAxis = new ToolStripMenuItem(Resources.AddValueAxis, Icons.Gui.All.Images.AxisYAdd(16));
            tsmiValueAxis.Click += OnValueAxisAdded;

            tsmiItems = new ToolStripMenuItem(Resources.AddItemPropForm, qualelia.View.Utility.Properties.Resources.new_chart_item_16);

            tsmiOrbitAdded = new ToolStripMenuItem(Resources.AddOrbitItem, Icons.Gui.Standard.Images.Orbit(16));
            tsmiOrbitAdded.Click += OnCurveAdded;

            tsmiImageAdded = new ToolStripMenuItem(Resources.AddItemImagePropForm, Icons.Gui.Standard.Images.Picture(16));
            tsmiImageAdded.Click += OnItemImageAdded;

            tsmiRegionAdded = new ToolStripMenuItem(Resources.AddItemRegion, qualelia.View.Utility.Properties.Resources.region_16);
            tsmiRegionAdded.Click += OnItemRegionAdded;

            tsmiCursorAdded = new ToolStripMenuItem(Resources.AddItemCursor, qualelia.View.Utility.Properties.Resources.cursor_16);
            tsmiCursorAdded.Click += OnItemCursorAdded;

            // An offline host gets no XY pair entry, neither created nor added to the submenu.
            if (!bOfflineHost)
            {
                tsmiXYPairAdded = new ToolStripMenuItem(Resources.AddItemXYPair, Icons.Gui.All.Images.PairXY(16));
                tsmiXYPairAdded.Click += OnItemXYPairAdded;
            }

            tsmiTextAdded = new ToolStripMenuItem(Resources.AddText, Icons.Gui.All.Images.TypoLabel(16));
            tsmiTextAdded.Click += OnItemTextAdded;

            tsmiRemove = new ToolStripMenuItem(Resources.RemoveItem, Icons.Gui.Standard.Images.Delete(16));
            tsmiRemove.Click += OnItemRemove;

            tsmiCopy = new ToolStripMenuItem(Resources.CopyItem, Icons.Gui.Standard.Images.Copy(16));
            tsmiCopy.Click += OnItemCopy;

            tsmiItems.DropDownItems.Add(tsmiOrbitAdded);
            if (!bOfflineHost)
            {
                tsmiItems.DropDownItems.Add(tsmiXYPairAdded);
            }
            tsmiItems.DropDownItems.Add(tsmiImageAdded);
            tsmiItems.DropDownItems.Add(tsmiRegionAdded);
            tsmiItems.DropDownItems.Add(tsmiCursorAdded);
            tsmiItems.DropDownItems.Add(tsmiTextAdded);
        }

        /// <summary>
        /// Runs once, because contextMenu is nulled after disposal; entries that were never created
        /// are skipped.
        /// </summary>
        private void DisposeToolstrip()
        {
            if (contextMenu == null)
                return;
            contextMenu.Dispose();
            contextMenu = null;
            if (tsmiItems != null) tsmiItems.Dispose();
            if (tsmiBaseAxes != null) tsmiBaseAxes.Dispose();
            if (tsmiValueAxis != null) tsmiValueAxis.Dispose();
            if (tsmiOrbitAdded != null) tsmiOrbitAdded.Dispose();
            if (tsmiImageAdded != null) tsmiImageAdded.Dispose();
            if (tsmiRegionAdded != null) tsmiRegionAdded.Dispose();
            if (tsmiCursorAdded != null) tsmiCursorAdded.Dispose();
            if (tsmiXYPairAdded != null) tsmiXYPairAdded.Dispose();
            if (tsmiTextAdded != null) tsmiTextAdded.Dispose();
            if (tsmiRemove != null) tsmiRemove.Dispose();
            if (tsmiCopy != null) tsmiCopy.Dispose();
        }

        /// <summary>
        /// True when the node has at least one base axis child, as the base axes group does; a
        /// group without axis children gets no add entry.
        /// </summary>
        private static bool AllowAddBaseAxis(Node node)
        {
            foreach (Node subNode in node.Nodes)
            {
                qualelia.Client.View.IViewPreferencesNode vN = subNode.Tag as qualelia.Client.View.IViewPreferencesNode;

                if (vN != null && vN.PreferencesControl is ControlAxisBase)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the node has at least one value axis child, as the value axes group does.
        /// </summary>
        private static bool AllowAddValueAxis(Node node)
        {
            foreach (Node subNode in node.Nodes)
            {
                qualelia.Client.View.IViewPreferencesNode vN = subNode.Tag as qualelia.Client.View.IViewPreferencesNode;

                if (vN != null && vN.PreferencesControl is ControlAxisValue)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The Items group is recognised by its label text and by having no parent.
        /// </summary>
        private static bool AllowAddItem(Node node)
        {
            // allow new items to be added for the item node only
            if (node.Text == Resources.Items && node.Parent == null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// On each right click the menu is emptied and refilled for the selected node: add entries
        /// for the axis groups and the Items group, Remove with axis or item text, and Copy for
        /// items only. The menu opens even when it ends up empty.
        /// </summary>
        private void propTree_MouseUp(object sender, MouseEventArgs e)
        {
            //only handle right mouse clicks
            if (e.Button == MouseButtons.Right)
            {
                contextMenu.Items.Clear(); // refill for special axis
                bool showCopy = false;
                bool showRemove = false;
                if (propTree.SelectedNode != null)
                {
                    qualelia.Client.View.IViewPreferencesNode propNode = propTree.SelectedNode.Tag as qualelia.Client.View.IViewPreferencesNode;
                    if (propNode != null)
                    {
                        if (AllowAddBaseAxis(propTree.SelectedNode))
                        {
                            contextMenu.Items.Add(tsmiBaseAxes);
                        }
                        if (AllowAddValueAxis(propTree.SelectedNode))
                        {
                            contextMenu.Items.Add(tsmiValueAxis);
                        }
                        if (AllowAddItem(propTree.SelectedNode))
                        {
                            contextMenu.Items.Add(tsmiItems);
                        }

                        // Hidden while any curve exists, so this menu adds no second curve;
                        // copying a curve still goes through AddCurve.
                        bool orbitPresent = settings.acSettings.ItemSettingsList.Find(x => x is CurveSettings) != null;
                        tsmiOrbitAdded.Visible = !orbitPresent;

                        ControlAxisBase propNodeControlBaseAxis = propNode.PreferencesControl as ControlAxisBase;
                        if (propNodeControlBaseAxis != null)
                        {
                            tsmiRemove.Text = Resources.RemoveAxis;
                            showRemove = BaseAxisCanBeRemoved(propNodeControlBaseAxis.BaseAxisIndex);
                        }
                        else
                        {
                            ControlAxisValue propNodeControlValueAxis = propNode.PreferencesControl as ControlAxisValue;
                            if (propNodeControlValueAxis != null)
                            {
                                tsmiRemove.Text = Resources.RemoveAxis;
                                showRemove = ValueAxisCanBeRemoved(propNodeControlValueAxis.ValueAxisIndex);
                            }
                            else if (
                                propNode.PreferencesControl is ControlCurvesOrbit ||
                                propNode.PreferencesControl is ControlCurvesCircle ||
                                propNode.PreferencesControl is ControlImage ||
                                propNode.PreferencesControl is ControlRegion ||
                                propNode.PreferencesControl is ControlCursor ||
                                propNode.PreferencesControl is ControlXYPair ||
                                propNode.PreferencesControl is ControlText
                                )
                            {
                                tsmiRemove.Text = Resources.RemoveItem;
                                showCopy = showRemove = ItemCanBeRemoved(propNode.PreferencesControl as IControlItem);
                            }
                        }
                    }
                }

                if (showCopy)
                {
                    contextMenu.Items.Add(tsmiCopy);
                }

                if (showRemove)
                {
                    contextMenu.Items.Add(tsmiRemove);
                }

                contextMenu.Show(propTree.PointToScreen(e.Location));
            }
        }

        /// <summary>
        /// Base axis 0 is never removable, nor any base axis an item still uses.
        /// </summary>
        private bool BaseAxisCanBeRemoved(int baseAxisIndex)
        {
            //check for baseaxis 0
            if (baseAxisIndex == 0) return false;

            //check if baseaxis are within range
            if (baseAxisIndex < 0 && baseAxisIndex >= settings.abSettings.AxisSettingsList.Count)
                return false;


            //check if baseaxis is used by other items
            if (Manager.BaseAxisIsUsed(baseAxisIndex, settings.acSettings.ItemSettingsList))
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// A value axis used by an item cannot go, nor the only remaining one; with two unused
        /// value axes either may be removed, leaving one.
        /// </summary>
        private bool ValueAxisCanBeRemoved(int valueAxisIndex)
        {
            //check if valueaxis are within range
            if (valueAxisIndex < 0 && valueAxisIndex >= settings.acSettings.AxisSettingsList.Count)
                return false;

            //check if valueaxis is used by othter items
            if (Manager.ValueAxisIsUsed(valueAxisIndex, settings.acSettings.ItemSettingsList))
            {
                return false;
            }
            //last one can't be removed
            return (settings.acSettings.AxisSettingsList.Count > 1);
        }

        /// <summary>
        /// Returns true for every item, so item removal is never refused here.
        /// </summary>
        private static bool ItemCanBeRemoved(IControlItem controlItem)
        {
            return true;
        }

        #endregion

        #region control and button Events
        /// <summary>
        /// The shown control is committed before saving, so its pending edits are included; an
        /// exception from either step is caught and ignored.
        /// </summary>
        private void btApply_Click(object sender, EventArgs e)
        {
            try
            {
                SaveLastSelectedNode();

                properties.SavePreferences();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies as Apply does, then setting DialogResult closes the modal dialog with OK.
        /// </summary>
        private void btOk_Click(object sender, EventArgs e)
        {
            btApply_Click(sender, e);

            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Reverts the preferences when they support IViewPreferences2; any exception is caught, so
        /// the dialog still closes with Cancel.
        /// </summary>
        private void btCancel_Click(object sender, EventArgs e)
        {
            try
            {
                settings = oldSettings;

                IViewPreferences2 properties2 = properties;
                if (properties2 != null)
                    properties2.CancelPreferences();
            }
            catch (Exception)
            {
            }

            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// The else-if chain sets at most one removal flag, base axes first, then value axes, then
        /// items. With 5 items at the last build and 4 now, bItemRemoved is set, so GenerateTree
        /// keeps the list unsorted and selects the removal neighbour.
        /// </summary>
        public void Refresh(object propCallerSettings)
        {
            // Saved first, before GenerateTree disposes the node controls.
            SaveLastSelectedNode();

            if (oldBaseAxesCount > settings.abSettings.AxisSettingsList.Count)
            {
                bBaseAxisRemoved = true;
            }
            else if (oldValueAxesCount > settings.acSettings.AxisSettingsList.Count)
            {
                bValueAxisRemoved = true;
            }
            else if (oldItemCount > settings.acSettings.ItemSettingsList.Count)
            {
                bItemRemoved = true;
            }

            Invalidate();
            GenerateTree(propCallerSettings);
        }

        /// <summary>
        /// Rebuilds with no caller settings, then lets the base class repaint.
        /// </summary>
        public override void Refresh()
        {
            Refresh(null);
            base.Refresh();
        }

        /// <summary>
        /// Locks the host view while the dialog is open; OnClosed sends the matching unlock. With
        /// no view host or no IHostCommand service no command is sent.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (viewHost != null)
            {
                IHostCommand hostCommand = viewHost.GetService(typeof(IHostCommand)) as IHostCommand;
                if (hostCommand == null) return;
                hostCommand.DoCommand(HostCommand.LockView, null);
            }
        }

        /// <summary>
        /// Closes the preferences before unlocking the view; an exception from the close is caught,
        /// so the unlock is still sent.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            try
            {
                IViewPreferences2 properties2 = properties;
                if (properties2 != null)
                    properties2.ClosePreferences();
            }
            catch (Exception)
            {
            }
            if (viewHost != null)
            {
                IHostCommand hostCommand = viewHost.GetService(typeof(IHostCommand)) as IHostCommand;
                if (hostCommand == null) return;
                hostCommand.DoCommand(HostCommand.UnlockView, null);
            }
        }
        #endregion
        #region StoolStrip Click
        /// <summary>
        /// Copies exactly one selected item: its settings are cloned and passed to the Add method
        /// for its type, which gives the clone a free name, a draw position and axes before
        /// appending it.
        /// </summary>
        private void OnItemCopy(object sender, EventArgs e)
        {
            List<Node> selectedNodes = propTree.SortedSelectedNodes;
            if (selectedNodes.Count != 1) return;

            Node node = selectedNodes[0];

            qualelia.Client.View.IViewPreferencesNode propNode = node.Tag as qualelia.Client.View.IViewPreferencesNode;
            if (propNode == null) return;
            IControlItem controlItem = propNode.PreferencesControl as IControlItem;
            if (controlItem == null) return;

            IItemSettings baseSettings = controlItem.ItemSettings;
            if (baseSettings == null) return;

            if (baseSettings is CurveSettings)
            {
                CurveSettings newSettings = baseSettings.Clone() as CurveSettings;
                AddCurve(newSettings);
            }
            else if (baseSettings is ItemImageSettings)
            {
                ItemImageSettings newSettings = baseSettings.Clone() as ItemImageSettings;
                AddImage(newSettings);
            }
            else if (baseSettings is ItemRegionSettings)
            {
                ItemRegionSettings newSettings = baseSettings.Clone() as ItemRegionSettings;
                AddRegion(newSettings);
            }
            else if (baseSettings is ItemCursorSettings)
            {
                ItemCursorSettings newSettings = baseSettings.Clone() as ItemCursorSettings;
                AddCursor(newSettings);
            }
            else if (baseSettings is ItemXYPairSettings)
            {
                ItemXYPairSettings newSettings = baseSettings.Clone() as ItemXYPairSettings;
                AddXYPair(newSettings);
            }
            else if (baseSettings is ItemTextSettings)
            {
                ItemTextSettings newSettings = baseSettings.Clone() as ItemTextSettings;
                AddText(newSettings);
            }

        }

        private void OnItemRemove(object sender, EventArgs e)
        {
            RemoveSelectedItems();
        }

        /// <summary>
        /// Removes every selected axis or item and rebuilds the tree once afterwards. It returns
        /// true if at least one entry was removed from the settings.
        /// </summary>
        private bool RemoveSelectedItems()
        {
            // The return value is true when at least one axis or item left the settings.
            bool bRemoved = false;

            // Turned off so the Refresh below does not save into controls of removed nodes.
            bEnableSaveLastNode = false;
            itemToSelectAfterItemRemoval = null;
            // A control's axis index refers to the list as it was at the last build; looking its
            // axis up in these snapshots and then in the current list gives its position after
            // earlier removals in this loop. With axes A, B, C and B and C selected, B goes at 1
            // leaving A, C, and C's index 2 maps to C, now at 1.
            var baseAxesBefore = settings.abSettings.AxisSettingsList.ToArray();
            var valueAxesBefore = settings.acSettings.AxisSettingsList.ToArray();
            foreach (Node selectedNode in propTree.SortedSelectedNodes)
            {
                IViewPreferencesNode prefNode = selectedNode.Tag as IViewPreferencesNode;
                if (prefNode != null)
                {
                    // base axis node?
                    ControlAxisBase controlBase = prefNode.PreferencesControl as ControlAxisBase;
                    if (controlBase != null)
                    {
                        int removedIndex = controlBase.BaseAxisIndex; // save index before dispose is called
                        if (removedIndex >= 0 && removedIndex < baseAxesBefore.Length)
                            removedIndex = settings.abSettings.AxisSettingsList.IndexOf(baseAxesBefore[removedIndex]);
                        
                        controlBase.Dispose();
                        
                        if (removedIndex >= 0 && removedIndex < settings.abSettings.AxisSettingsList.Count)
                        {
                            settings.abSettings.AxisSettingsList.RemoveAt(removedIndex);
                            bRemoved = true;
                        }
                        // Items on later base axes move down by one so they keep pointing at the
                        // same axes.
                        BaseAxisIndexRemove(removedIndex);
                    }
                    else
                    {
                        // value axis node?
                        ControlAxisValue controlValue = prefNode.PreferencesControl as ControlAxisValue;
                        if (controlValue != null)
                        {
                            int removedIndex = controlValue.ValueAxisIndex; // save index before dispose is called
                            if (removedIndex >= 0 && removedIndex < valueAxesBefore.Length)
                                removedIndex = settings.acSettings.AxisSettingsList.IndexOf(valueAxesBefore[removedIndex]);

                            controlValue.Dispose();

                            if (removedIndex >= 0 && removedIndex < settings.acSettings.AxisSettingsList.Count)
                            {
                                settings.acSettings.AxisSettingsList.RemoveAt(removedIndex);
                                bRemoved = true;
                            }
                            // Items on later value axes move down by one so they keep pointing at
                            // the same axes.
                            ValueAxisIndexRemove(removedIndex);
                        }
                        else
                        {
                            IControlItem item = prefNode.PreferencesControl as IControlItem;
                            if (item != null)
                            {
                                IItemSettings childItem = item.ItemSettings;
                                // The index is taken before removal, so the neighbour lookup uses
                                // the position the item had.
                                int index = settings.acSettings.ItemSettingsList.IndexOf(childItem);
                                settings.acSettings.ItemSettingsList.Remove(childItem);
                                prefNode.PreferencesControl.Dispose();
                                bRemoved = true;

                                //determine index of item to select after removal
                                itemToSelectAfterItemRemoval = GetItemToSelectedAfterRemoval(index);
                            }
                        }
                    }
                }
            }

            // Refresh runs once after all removals, so the counts and the tree are current.
            Refresh();

            // Re-enabled only after the rebuild, when ClearTree has already dropped the reference
            // to any removed node.
            bEnableSaveLastNode = true;

            return bRemoved;
        }

        /// <summary>
        /// Prefers the item just before the removed one, else the one that moved into its place:
        /// removing b from a, b, c picks a; removing a leaves b, c and picks b; removing the only
        /// item, or an index of -1, gives null.
        /// </summary>
        private IItemSettings GetItemToSelectedAfterRemoval(int oldItemIndex)
        {
            IItemSettings itemToSelect = null;

            if (oldItemIndex - 1 >= 0)
            {
                itemToSelect = settings.acSettings.ItemSettingsList[oldItemIndex - 1];
            }
            else if (oldItemIndex >= 0 && oldItemIndex < settings.acSettings.ItemSettingsList.Count)
            {
                itemToSelect = settings.acSettings.ItemSettingsList[oldItemIndex];
            }

            return itemToSelect;
        }

        /// <summary>
        /// Items on base axes 0, 2 and 3 after removing axis 1 end up on 0, 1 and 2; items on axis
        /// 0 are untouched.
        /// </summary>
        private void BaseAxisIndexRemove(int removedIndex)
        {
            //set items linked to x axis bigger then removed index one lower
            foreach (IItemSettings itemSettings in settings.acSettings.ItemSettingsList)
            {
                if (itemSettings.XAxis > removedIndex)
                {
                    --itemSettings.XAxis;
                }
            }
        }

        /// <summary>
        /// Same shift for value axes: with axis 0 removed, items on 1 and 2 move to 0 and 1.
        /// </summary>
        private void ValueAxisIndexRemove(int removedIndex)
        {
            //set items linked to y axis bigger then removed index one lower
            foreach (IItemSettings itemSettings in settings.acSettings.ItemSettingsList)
            {
                if (itemSettings.YAxis > removedIndex)
                {
                    --itemSettings.YAxis;
                }
            }
        }

        /// <summary>
        /// On an item click while the cursor is over a menu item, closing is cancelled and the menu
        /// stays open; other close reasons are left alone.
        /// </summary>
        private void OnContextMenuStripClosing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
            {
                if ((sender as ToolStripDropDown).GetItemAt((sender as ToolStripDropDown).PointToClient(Cursor.Position)) != null)
                {
                    e.Cancel = true;
                }
                else e.Cancel = false;
            }
        }

        /// <summary>
        /// The new base axis gets Count + 1 (3 when two exist) and the view mode; bBaseAxisAdded
        /// makes GenerateTree select it as the last axis.
        /// </summary>
        private void OnBaseAxisAdded(object sender, EventArgs e)
        {
            AxisBaseSettings baseAxis = new AxisBaseSettings(settings.abSettings.AxisSettingsList.Count + 1, OrbitView.Mode, true);
            settings.abSettings.AxisSettingsList.Add(baseAxis);
            bBaseAxisAdded = true;

            Refresh();
        }

        /// <summary>
        /// The new value axis gets Count + 1 and the mode; bValueAxisAdded makes the new last value
        /// axis the selected node.
        /// </summary>
        private void OnValueAxisAdded(object sender, EventArgs e)
        {
            settings.acSettings.AxisSettingsList.Add(new AxisValueSettings(settings.acSettings.AxisSettingsList.Count + 1, false,OrbitView.Mode));
            bValueAxisAdded = true;
            Refresh();
        }

        private void OnCurveAdded(object sender, EventArgs e)
        {
            AddCurve(null);
        }

        /// <summary>
        /// A null argument means a fresh curve with an available name; a clone instead gets a new
        /// color index and name. Both axes become 0 and the draw position is computed before the
        /// curve joins the list.
        /// </summary>
        private void AddCurve(CurveSettings baseSettings)
        {
            int colorIndex = AcManager.UnusedCurveColorIndex(settings.acSettings, settings.resourceSettings);
            if (baseSettings == null)
            {
                baseSettings = CurveSettings.LoadFromRegistryWithAvailableName(colorIndex, settings.acSettings, OrbitView.Mode);
            }
            else
            {
                baseSettings.ColorIndexOrbit = colorIndex;
                baseSettings.Name = AcManager.GetAvailableName(settings.acSettings, OrbitView.Mode == OrbitView.ViewMode.Orbit ? typeof(ItemOrbitCurve) : typeof(ItemCircleCurve));
            }
            
            baseSettings.DrawPosition = AcManager.GetNextDrawPosition(baseSettings, settings.acSettings.ItemSettingsList);
            baseSettings.YAxis = 0; // Compare code for Item add with manager.cs, keep yAxis input at zero
            baseSettings.XAxis = 0; // Compare code for Item add with manager.cs, keep xAxis input at zero

            settings.acSettings.ItemSettingsList.Add(baseSettings);
            bItemAdded = true;
            Refresh();
        }

        private void OnItemImageAdded(object sender, EventArgs e)
        {
            AddImage(null);
        }

        /// <summary>
        /// Image, region, cursor, XY pair and text adds share this path: a new settings object, or
        /// a clone with a fresh name, is appended, then given the next draw position with itself
        /// already in the list, the last value axis and a newly appended base axis.
        /// </summary>
        private void AddImage(ItemImageSettings baseSettings)
        {
            if (baseSettings == null)
                baseSettings = new ItemImageSettings(settings.acSettings);
            else
            {
                baseSettings.Name = AcManager.GetAvailableName(settings.acSettings, typeof(ItemImage));
            }
            settings.acSettings.ItemSettingsList.Add(baseSettings);
            baseSettings.DrawPosition = AcManager.GetNextDrawPosition(baseSettings, settings.acSettings.ItemSettingsList);

            baseSettings.YAxis = GetFreeValueAxisSettings();
            baseSettings.XAxis = GetFreeBaseAxisSettings(true);
            bItemAdded = true;

            Refresh();
        }

        private void OnItemRegionAdded(object sender, EventArgs e)
        {
            AddRegion(null);
        }

        /// <summary>
        /// Same path as AddImage, for regions.
        /// </summary>
        private void AddRegion(ItemRegionSettings baseSettings)
        {
            if (baseSettings == null)
                baseSettings = new ItemRegionSettings(settings.acSettings);
            else
            {
                baseSettings.Name = AcManager.GetAvailableName(settings.acSettings, typeof(ItemRegion));
            }

            settings.acSettings.ItemSettingsList.Add(baseSettings);
            baseSettings.DrawPosition = AcManager.GetNextDrawPosition(baseSettings, settings.acSettings.ItemSettingsList);

            baseSettings.YAxis = GetFreeValueAxisSettings();
            baseSettings.XAxis = GetFreeBaseAxisSettings(true);
            bItemAdded = true;

            Refresh();
        }

        private void OnItemCursorAdded(object sender, EventArgs e)
        {
            AddCursor(null);
        }

        /// <summary>
        /// Same path as AddImage, for cursors.
        /// </summary>
        private void AddCursor(ItemCursorSettings baseSettings)
        {
            if (baseSettings == null)
                baseSettings = new ItemCursorSettings(settings.acSettings);
            else
            {
                baseSettings.Name = AcManager.GetAvailableName(settings.acSettings, typeof(ItemCursor));
            }

            settings.acSettings.ItemSettingsList.Add(baseSettings);
            baseSettings.DrawPosition = AcManager.GetNextDrawPosition(baseSettings, settings.acSettings.ItemSettingsList);
            
            baseSettings.YAxis = GetFreeValueAxisSettings();
            baseSettings.XAxis = GetFreeBaseAxisSettings(true);
            bItemAdded = true;

            Refresh();
        }

        private void OnItemXYPairAdded(object sender, EventArgs e)
        {
            AddXYPair(null);
        }

        /// <summary>
        /// Same path as AddImage, for XY pairs.
        /// </summary>
        private void AddXYPair(ItemXYPairSettings baseSettings)
        {
            if (baseSettings == null)
                baseSettings = new ItemXYPairSettings(settings.acSettings);
            else
            {
                baseSettings.Name = AcManager.GetAvailableName(settings.acSettings, typeof(ItemXYPair));
            }
            settings.acSettings.ItemSettingsList.Add(baseSettings);
            baseSettings.DrawPosition = AcManager.GetNextDrawPosition(baseSettings, settings.acSettings.ItemSettingsList);

            baseSettings.YAxis = GetFreeValueAxisSettings();
            baseSettings.XAxis = GetFreeBaseAxisSettings(true);
            bItemAdded = true;

            Refresh();
        }

        private void OnItemTextAdded(object sender, EventArgs e)
        {
            AddText(null);
        }

        /// <summary>
        /// Same path as AddImage, for text items.
        /// </summary>
        private void AddText(ItemTextSettings baseSettings)
        {
            if (baseSettings == null)
                baseSettings = new ItemTextSettings(settings.acSettings);
            else
            {
                baseSettings.Name = AcManager.GetAvailableName(settings.acSettings, typeof(ItemText));
            }
            settings.acSettings.ItemSettingsList.Add(baseSettings);
            baseSettings.DrawPosition = AcManager.GetNextDrawPosition(baseSettings, settings.acSettings.ItemSettingsList);

            baseSettings.YAxis = GetFreeValueAxisSettings();
            baseSettings.XAxis = GetFreeBaseAxisSettings(true);
            bItemAdded = true;

            Refresh();
        }

        /// <summary>
        /// Appends a new base axis on every call and returns its index, the last one: with two base
        /// axes the new one is at index 2. Each image, region, cursor, XY pair or text add
        /// therefore grows the base axis list by one.
        /// </summary>
        private int GetFreeBaseAxisSettings(bool bInteractiveAxis)
        {
            AxisBaseSettings axisXSettings = null;
            
            //if noting was found add new
            if (axisXSettings == null)
            {
                axisXSettings = new AxisBaseSettings(settings.abSettings.AxisSettingsList.Count + 1, OrbitView.Mode, false);
                settings.abSettings.AxisSettingsList.Add(axisXSettings);
            }

            //finaly return index
            return settings.abSettings.AxisSettingsList.IndexOf(axisXSettings);
        }

        /// <summary>
        /// Returns the last value axis index, creating a first axis when the list is empty: three
        /// axes give 2, none gives 0 after the add.
        /// </summary>
        private int GetFreeValueAxisSettings()
        {
            //add a value axis if there is none
            List<AxisValueSettings> axisYSettingsList = settings.acSettings.AxisSettingsList;
            if (axisYSettingsList.Count == 0)
            {
                AxisValueSettings axisYSettings = new AxisValueSettings(axisYSettingsList.Count + 1,false,OrbitView.Mode);
                axisYSettingsList.Add(axisYSettings);
            }
            //finaly return index
            return axisYSettingsList.Count - 1;
        }
        #endregion
        #region Created Methods

        /// <summary>
        /// Pushes the selected node's values into the preferences when its control implements
        /// IApplyToPreferencesControl; other nodes do nothing.
        /// </summary>
        private void btApplyNodeToPreferences_Click(object sender, EventArgs e)
        {
            qualelia.Client.View.IViewPreferencesNode propNode = propTree.SelectedNode.Tag as qualelia.Client.View.IViewPreferencesNode;

            if (propNode == null)
                return;

            var applyControl = propNode.PreferencesControl as IApplyToPreferencesControl;
            if(applyControl == null)
                return;
            
            applyControl.ApplyToPreferences();
        }

        /// <summary>
        /// Shown only when the control implements the interface and reports that it can apply;
        /// hidden when there is no node.
        /// </summary>
        private void UpdateCanApplyToPrefButton(IViewPreferencesNode selectedNode)
        {
            if (selectedNode == null)
            {
                btApplyNodeToPreferences.Visible = false;
                return;
            }

            var applyControl = selectedNode.PreferencesControl as IApplyToPreferencesControl;

            btApplyNodeToPreferences.Visible = applyControl != null && applyControl.CanApplyToPreferences();
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Layout built by the designer: the tree sits on the left in multi-select mode, which lets
        /// several nodes be removed at once, and the right pane splits into the node control area
        /// and a fixed button strip. OK and Cancel serve as the form's accept and cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FDPropertiesForm));
            this.rightPane = new System.Windows.Forms.SplitContainer();
            this.btApply = new System.Windows.Forms.Button();
            this.btCancel = new System.Windows.Forms.Button();
            this.btOk = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.propTree = new Crownwood.DotNetMagic.Controls.TreeControl();
            this.btApplyNodeToPreferences = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.rightPane)).BeginInit();
            this.rightPane.Panel2.SuspendLayout();
            this.rightPane.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // rightPane
            // 
            this.rightPane.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.rightPane, "rightPane");
            this.rightPane.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.rightPane.Name = "rightPane";
            // 
            // rightPane.Panel1
            // 
            this.rightPane.Panel1.BackColor = System.Drawing.SystemColors.Control;
            // 
            // rightPane.Panel2
            // 
            this.rightPane.Panel2.Controls.Add(this.btApplyNodeToPreferences);
            this.rightPane.Panel2.Controls.Add(this.btApply);
            this.rightPane.Panel2.Controls.Add(this.btCancel);
            this.rightPane.Panel2.Controls.Add(this.btOk);
            // 
            // btApply
            // 
            resources.ApplyResources(this.btApply, "btApply");
            this.btApply.Name = "btApply";
            this.btApply.UseVisualStyleBackColor = true;
            this.btApply.Click += new System.EventHandler(this.btApply_Click);
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btOk
            // 
            resources.ApplyResources(this.btOk, "btOk");
            this.btOk.Name = "btOk";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.propTree);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.rightPane);
            // 
            // propTree
            // 
            this.propTree.AutoEdit = false;
            this.propTree.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.None;
            resources.ApplyResources(this.propTree, "propTree");
            this.propTree.FocusNode = null;
            this.propTree.HideLineNodes = null;
            this.propTree.HotBackColor = System.Drawing.Color.Empty;
            this.propTree.HotForeColor = System.Drawing.Color.Empty;
            this.propTree.HotTrack = false;
            this.propTree.LabelEdit = false;
            this.propTree.Name = "propTree";
            this.propTree.SelectedNode = null;
            this.propTree.SelectedNoFocusBackColor = System.Drawing.SystemColors.Highlight;
            this.propTree.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.Multiple;
            this.propTree.SelectOnGotFocus = true;
            this.propTree.AfterSelect += new Crownwood.DotNetMagic.Controls.NodeEventHandler(this.propTree_AfterSelect);
            this.propTree.MouseUp += new System.Windows.Forms.MouseEventHandler(this.propTree_MouseUp);
            // 
            // btApplyNodeToPreferences
            // 
            resources.ApplyResources(this.btApplyNodeToPreferences, "btApplyNodeToPreferences");
            this.btApplyNodeToPreferences.Name = "btApplyNodeToPreferences";
            this.btApplyNodeToPreferences.UseVisualStyleBackColor = true;
            this.btApplyNodeToPreferences.Click += new System.EventHandler(this.btApplyNodeToPreferences_Click);
            // 
            // FDPropertiesForm
            // 
            this.AcceptButton = this.btOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.splitContainer1);
            this.Name = "FDPropertiesForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.rightPane.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.rightPane)).EndInit();
            this.rightPane.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
