/*
 * Builds and runs the settings dialog for a GraphManager. LoadDatasource builds a tree of property
 * nodes: a recorder root holding legend, marker grid, one x-axis node per run of graphs sharing an
 * axis (each graph with its y or color axes beneath it), user interaction and print. It copies
 * that tree into the TreeControl, storing each property node in its tree node's Tag, and selects
 * the node whose data source is the object passed in. Selecting a tree node puts that node's
 * lazily built control in the right panel and registers its help topic. Apply saves every page
 * that was opened, marks the manager dirty, applies and then validates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using qualelia.View.GraphMan.Common;
using qualelia.View.Utility;
using Crownwood.DotNetMagic.Controls;
using qualelia.Client.View;
using static qualelia.HD.View.HdSignalTree;
using Gui = Icons.Gui;
using System.Xml.Linq;
using System.Drawing;
using qualelia.HD.Client.Interfaces;


namespace qualelia.View.GraphMan
{
    //****************************************************************************
    //  Dialog to edit graph properties
    //****************************************************************************
    public partial class PropertiesForm : DisablableViewForm
    {
        /// <summary>
        /// Supplies the help and host-command services and is handed to the recorder tab factories.
        /// </summary>
        private readonly IViewHost3 viewHost;
        /// <summary>
        /// Top-level property nodes, exposed through BaseNodes; LoadDatasource turns every entry
        /// present after the custom-properties event into a root of the tree.
        /// </summary>
        protected List<IViewPropertiesNode> baseNodes;
        /// <summary>
        /// SetHelpTopic does nothing while this is null, which is also the case after OnClosed
        /// clears it.
        /// </summary>
        private IHelpService helpService;
        /// <summary>
        /// Registered when the selected node has no help topic of its own, or when no property node
        /// is selected.
        /// </summary>
        private const string defaultHelpTopic = "iPDA_Trendgraphs";

        //------------------------------------------------------------------
        public PropertiesForm(GraphManager graphMan, bool preferencesAccessible, IViewHost3 viewHost)
            : base(graphMan)
        {
            // Must run first, because ckPreferences and rightPanel are used below.
            InitializeComponent();

            InitializeFormIcon();
 
            this.viewHost = viewHost;

            // A hidden box keeps its designer default of unchecked, so Apply then never writes to
            // preferences or the registry.
            if (!preferencesAccessible)
            {
                ckPreferences.Hide();
            }

            // Resolved once here, then reused by SetHelpTopic on every selection.
            helpService = viewHost.GetService<IHelpService>();

            baseNodes = new List<IViewPropertiesNode>();
            // The scroll extent is set for each selection in propTree_AfterSelect.
            rightPanel.AutoScroll = true;
        }

        private void InitializeFormIcon()
        {
            Icon = Gui.Standard.Ico.Settings();
        }

        //------------------------------------------------------------------
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // Only roots of type ViewPropertiesNode are passed on; DisposeControls then walks
                // their children of any node type.
                foreach (var node in baseNodes.OfType<ViewPropertiesNode>())
                {
                    DisposeControls(node);
                }
            }
            base.Dispose(disposing);
        }
        //------------------------------------------------------------------
        protected GraphManager GraphMan
        {
            // Null when the viewed object is not a GraphManager, which is why Apply checks for
            // null.
            get { return View as GraphManager; }
        }

        //------------------------------------------------------------------
        protected static void DisposeControls(IViewPreferencesNode node)
        {
            if (node == null)
                return;

            // For ViewPropertiesNode and DynamicViewPropertiesNode, IsControlCreated is checked
            // first, because reading PreferencesControl can build a control just so it can be
            // disposed (see PrintPropertiesNode). Other node types are always disposed.
            bool disposeControl = true;

            if (node is ViewPropertiesNode)
            {
                ViewPropertiesNode p = node as ViewPropertiesNode;
                if (!p.IsControlCreated)
                    disposeControl = false;
            } else if (node is DynamicViewPropertiesNode)
            {
                var p = node as DynamicViewPropertiesNode;
                if (!p.IsControlCreated)
                    disposeControl = false;
            }

            // Controls that are already disposed are skipped.
            if (disposeControl && node.PreferencesControl != null && !node.PreferencesControl.IsDisposed)
            {
                // dispose control, to make sure all controls are disposed, even when some controls get not disposed
                // when form gets disposed
                node.PreferencesControl.Dispose();
            }

            // recursively dispose all subnodes
            foreach (IViewPreferencesNode n in node.Nodes)
            {
                // Children are visited even when the parent's control was never created.
                DisposeControls(n);
            }
        }

        //------------------------------------------------------------------
        public List<IViewPropertiesNode> BaseNodes
        {
            get { return baseNodes; }
        }
        //------------------------------------------------------------------
        public virtual void LoadDatasource(object datasource)
        {
            ViewPropertiesNode node;

            // For HD recorders, the root icon changes and each axis gets a signal-tree filter.
            bool bRec_HD = this.GraphMan.ProviderId == GraphManager.HdProviderId;
            bool bIsAnalyzerMode = this.GraphMan.AnalyzerMode;
            // The factory lambdas delay building the tab until the page is first shown. The
            // offline case passes the parent host when viewHost is an IViewHost4, and null
            // otherwise.
            if (this.GraphMan.IsOfflineTrend)
                node = new ViewPropertiesNode(Properties.Resources.Recorder_Offline_Description, Gui.All.Images.GraphFolderOffline(16), this.GraphMan, GraphManPropertiesTab.HelpTopic, false, () => { return new GraphManPropertiesTab(bIsAnalyzerMode, (viewHost as IViewHost4)?.ParentHost); });
            else if(bRec_HD)
                node = new ViewPropertiesNode(Properties.Resources.Recorder_HD_Description, Gui.Standard.Images.HDTrendGraph(16), this.GraphMan, GraphManPropertiesTab.HelpTopic, false, () => { return new GraphManPropertiesTab(bIsAnalyzerMode, viewHost); });
            else
                node = new ViewPropertiesNode(Properties.Resources.Recorder_Description, GraphManPropertiesTab.Image, this.GraphMan, GraphManPropertiesTab.HelpTopic, false, () => { return new GraphManPropertiesTab(bIsAnalyzerMode, viewHost); });
            // Only the recorder root goes into baseNodes; the later nodes are its descendants.
            baseNodes.Add(node);
            node.Nodes.Add(new ViewPropertiesNode(Properties.Resources.Legend, Preferences.ImageList.Images[10], this.GraphMan, "iPDA_TrendView_Legend", false, () => { return new LegendPropertiesCtrl(GraphMan.ViewHost, GraphMan.ProviderId); }));
            node.Nodes.Add(new ViewPropertiesNode(Properties.Resources.MarkerGrid, Gui.All.Images.GridRaster(16), this.GraphMan, "iPDA_TrendView_Markergrid", false, () => { return new MarkerGridPropertiesControl(); }));

            // Grouping compares axis references only with the previous graph. Axes x1, x1, x2, x1
            // therefore give three x-axis nodes: one holding two graphs, then one each.
            XAxis lastXAxis = null;
            ViewPropertiesNode xAxisNode = null;
            qualelia.HD.View.HdSignalTree.Properties hdProp = null;

            foreach (Graph graph in GraphMan.Graphs)
            {

                if (graph.xAxis != lastXAxis)
                {
                    lastXAxis = graph.xAxis;
                    // Reset for each new axis, so a non-HD recorder passes null filters
                    // everywhere.
                    hdProp = null;
                    if (bRec_HD)
                    {
                        hdProp = new qualelia.HD.View.HdSignalTree.Properties()
                        {
                            StoreTypeFilter = HdTreeTypeFilter.SignalStores
                        };
                    }

                    // An HD length axis narrows the filter to timed archives and to the store and
                    // location taken from the axis channel.
                    if(lastXAxis is HdLengthAxis xCast && hdProp != null)
                    {
                        hdProp.StoreTypeFilter = HdTreeTypeFilter.ArchiveWithTime;
                        xCast.GetChannelStoreLocation(out string storeName, out string locationName);
                        hdProp.StoreNameFilter = storeName;
                        hdProp.LocationNameFilter = locationName;
                    }

                    // The axis builds its own control factory through CreatePropertiesNode.
                    xAxisNode = new ViewPropertiesNode(XAxisPropertiesTab.DisplayName, XAxisPropertiesTab.Image, lastXAxis, XAxisPropertiesTab.HelpTopic, false, lastXAxis.CreatePropertiesNode(GraphMan.ViewHost, GraphMan.PlrMode, hdProp));
                    node.Nodes.Add(xAxisNode);

                }

                // The number counts graphs under the current x-axis node and starts again at 1 for
                // each new one; the third graph under an axis becomes "<Recorder_Graph> 3". The
                // first graph always creates xAxisNode, because lastXAxis starts as null.
                string nodeName = Properties.Resources.Recorder_Graph + " " + (xAxisNode.Nodes.Count + 1);
                // A separate local for each iteration is needed because the lambda runs later,
                // when hdProp may already point to a later axis's filter.
                var graphHdProp = hdProp;

                // A 2D graph gets a color-axis node and a node for its first y axis only, which is
                // cast to YAxis2D.
                if (graph is Graph2D graph2D)
                {
                    var graphNode = new ViewPropertiesNode(nodeName, Graph2DPropertiesControl.Image, graph, Graph2DPropertiesControl.HelpTopic, false, () => { return new Graph2DPropertiesControl(GraphMan.ViewHost, graphHdProp); });
                    xAxisNode.Nodes.Add(graphNode);
                    ColorAxis colorAxis = graph2D.ColorAxis;
                    graphNode.Nodes.Add(new ViewPropertiesNode(Properties.Resources.Recorder_ColorAxis, Preferences.ImageList.Images[8], colorAxis, YAxisPropertiesTab.HelpTopic, false, colorAxis.CreatePropertiesNode(GraphMan.ViewHost, GraphMan.PlrMode, hdProp)));

                    YAxis2D yAxis = (YAxis2D)graph2D.yAxises[0];
                    graphNode.Nodes.Add(new ViewPropertiesNode(Properties.Resources.Recorder_YAxis, YAxis2DPropertiesTab.Image, yAxis, YAxis2DPropertiesTab.HelpTopic, false, yAxis.CreatePropertiesNode(GraphMan.ViewHost, GraphMan.PlrMode, hdProp)));
                } else
                {
                    var graphNode = new ViewPropertiesNode(nodeName, SignalPropertiesTab.Image, graph, SignalPropertiesTab.HelpTopic, false, () => { return new SignalPropertiesTab(GraphMan.ViewHost, graphHdProp); });
                    xAxisNode.Nodes.Add(graphNode);

                    // Y axes are numbered from 1 in list order: "... 1", "... 2".
                    int yCount = 1;
                    foreach (YAxis y in graph.yAxises)
                    {

                        graphNode.Nodes.Add(new ViewPropertiesNode(Properties.Resources.Recorder_YAxis + " " + yCount.ToString(), YAxisPropertiesTab.Image, y, YAxisPropertiesTab.HelpTopic, false, y.CreatePropertiesNode(GraphMan.ViewHost, GraphMan.PlrMode, hdProp)));
                        yCount++;
                    }
                }
            }

            var nodeUserInteraction = new UserInteractionPropertiesNode(GraphMan.UserInteractionSettings);
            node.Nodes.Add(nodeUserInteraction);

            var nodePrint = new PrintPropertiesNode(Properties.Resources.Printing, Gui.Standard.Images.Print(16), GraphMan.PrintConfig);
            node.Nodes.Add(nodePrint);

            // Raised before the tree is filled, so the loop below copies whatever baseNodes holds
            // at that point.
            GraphMan.OnProvideCustomPropertiesEvent(this, datasource);

            foreach (IViewPropertiesNode n in baseNodes)
            {
                CreateNodes(propTree.Nodes, n);
            }

            // Matching is by reference. If no node's dataSource is datasource, nothing is
            // selected.
            SelectNode(propTree.Nodes, datasource);

            propTree.ExpandAll();
        }
        //------------------------------------------------------------------
        protected static void CreateNodes(NodeCollection nodes, IViewPreferencesNode propNode)
        {
            // Children are built recursively before the node is added, so each subtree is complete
            // when it is inserted.
            if (nodes == null) return;

            Node node;
            node = new Node(propNode.NodeName);
            node.Image = propNode.NodeImage;
            node.Tag = propNode;
            foreach (IViewPreferencesNode n in propNode.Nodes)
            {
                CreateNodes(node.Nodes, n);
            }

            nodes.Add(node);
        }
        //------------------------------------------------------------------
        protected bool SelectNode(NodeCollection nodes, object datasource)
        {
            // Depth-first and pre-order, so the first match wins. Only ViewPropertiesNode tags are
            // compared.
            if (nodes == null) return false;

            foreach (Node n in nodes)
            {
                ViewPropertiesNode propNode = n.Tag as ViewPropertiesNode;
                if (propNode != null && propNode.dataSource == datasource)
                {
                    propTree.SelectedNode = n;
                    return true;
                }
                if (SelectNode(n.Nodes, datasource))
                {
                    return true;
                }
            }
            return false;
        }
        //------------------------------------------------------------------
        protected void propTree_AfterSelect(TreeControl tc, NodeEventArgs e)
        {
            // A tag that is not a preferences node empties the panel and sets the default help
            // topic.
            IViewPreferencesNode propNode = e.Node.Tag as IViewPreferencesNode;
            if (propNode == null)
            {
                rightPanel.Controls.Clear();
                SetHelpTopic(null);
                return;
            }

            rightPanel.SuspendLayout();

            // Reading PreferencesControl may build the control on first use.
            Control newControl = propNode.PreferencesControl;
            newControl.Dock = DockStyle.Fill;
            // The new control is added last, then the loop removes index 0 Count-1 times. With one
            // old control, Count is 2, so one RemoveAt(0) drops the old one and only the new
            // control remains. Removed controls are not disposed here; Dispose handles them.
            rightPanel.Controls.Add(newControl);

            // remove old controls
            for (int i = 0; i < rightPanel.Controls.Count - 1; i++)
                rightPanel.Controls.RemoveAt(0);

            // Controls with an empty MinimumSize get a fixed 716x527 scroll extent.
            if (!newControl.MinimumSize.IsEmpty)
                rightPanel.AutoScrollMinSize = newControl.MinimumSize;
            else
                rightPanel.AutoScrollMinSize = new Size(716, 527);

            rightPanel.ResumeLayout();

            // Nodes without help support fall back to defaultHelpTopic in SetHelpTopic.
            SetHelpTopic(propNode as IViewPreferencesNodeWithHelp);
        }
        //------------------------------------------------------------------
        protected static void SaveNodes(NodeCollection nodes, bool bApplyToPreferences)
        {
            foreach (Node n in nodes)
            {
                IViewPropertiesNode propNode = n.Tag as IViewPropertiesNode;
                if (propNode != null)
                {
                    // A ViewPropertiesNode whose page was never opened is not saved, so its data
                    // source stays as it was. Other IViewPropertiesNode types are always saved.
                    ViewPropertiesNode vNode = propNode as ViewPropertiesNode;
                    if (vNode == null || vNode.IsControlCreated)
                        propNode.SaveDatasource(bApplyToPreferences);

                }
                else
                {
                    // Nodes that are only preferences nodes save through their control's
                    // IViewPropertyControl, and only once a dynamic node's control has been
                    // created.
                    IViewPreferencesNode vNode = n.Tag as IViewPreferencesNode;
                    if (vNode != null)
                    {
                        var dynProp = vNode as qualelia.View.Utility.DynamicViewPropertiesNode;
                        if (dynProp == null || dynProp.IsControlCreated)
                        {
                            (vNode.PreferencesControl as IViewPropertyControl)?.SaveProperties();
                        }
                    }
                }

                // Children are always visited, whether or not the parent was saved.
                if (n.Nodes.Count > 0) SaveNodes(n.Nodes, bApplyToPreferences);
            }
        }
        //------------------------------------------------------------------
        protected static bool ValidateNodes(NodeCollection nodes)
        {
            foreach (Node n in nodes)
            {
                // Stops at the first node that fails in pre-order and selects it, so its page is
                // shown.
                IViewPropertiesValidateNode propNode = n.Tag as IViewPropertiesValidateNode;
                if (propNode != null)
                {
                    if (!propNode.ValidateData())
                    {
                        n.Select();
                        return false;
                    }
                }

                if (n.Nodes.Count > 0)
                {
                    if (!ValidateNodes(n.Nodes))
                        return false;
                }
            }
            return true;
        }
        //------------------------------------------------------------------
        protected virtual bool Apply()
        {
            // Saving comes before validation, so values that later fail validation have already
            // been written and applied.
            SaveNodes(propTree.Nodes, ckPreferences.Checked);
            if (ckPreferences.Checked)
            {
                // Runs only when the preferences box is checked, after SaveNodes has copied the
                // values into preferences.
                Preferences.SaveToRegistry();
            }

            if (GraphMan != null && !GraphMan.IsDisposed)
            {
                // Trigger IsDirty set
                GraphMan.Config = GraphMan.Config;
            }

            // Applied on every call, even if validation then fails.
            GraphMan?.ApplyProperties();
            // A false result keeps the dialog open when OK is pressed.
            return ValidateNodes(propTree.Nodes);
        }
        //------------------------------------------------------------------
        protected void btApply_Click(object sender, EventArgs e)
        {
            Apply();
        }
        //------------------------------------------------------------------
        protected void btOk_Click(object sender, EventArgs e)
        {
            try
            {
                // Failed validation leaves the dialog open, but any exception from Apply is
                // swallowed and the dialog still closes with OK.
                if (!Apply())
                {
                    return;
                }
            }
            catch (Exception)
            {
                // if something crashes close the dialog
            }

            DialogResult = DialogResult.OK;
        }
        //------------------------------------------------------------------
        protected void btCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        //------------------------------------------------------------------
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Paired with the closed notification in OnClosed.
            if ((viewHost?.GetService(typeof(IHostCommand)) as IHostCommand) is var hc && hc != null)
            {
                hc.DoCommand(HostCommand.PreferencesDialogOpened, null);
            }
        }

        //------------------------------------------------------------------
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Stops any further help registration after the dialog closes.
            helpService = null;

            if ((viewHost?.GetService(typeof(IHostCommand)) as IHostCommand) is var hc && hc != null)
            {
                hc.DoCommand(HostCommand.PreferencesDialogClosed, null);
            }
        }

        /// <summary>
        /// Only Apply and OK are toggled; Cancel and the tree stay usable.
        /// </summary>
        public override void EnableOrDisable(bool bEnable)
        {
            btApply.Enabled = bEnable;
            btOk.Enabled = bEnable;
        }

        private void SetHelpTopic(IViewPreferencesNodeWithHelp node)
        {
            if (helpService == null)
            {
                return;
            }

            // A node's null topic also falls back to the default.
            string topic = node?.HelpTopic ?? defaultHelpTopic;
            helpService.RegisterHelp(this,topic);
        }
    }

    /// <summary>
    /// Print node created with a null control factory; its control is built instead by the
    /// PreferencesControl override below.
    /// </summary>
    internal class PrintPropertiesNode : ViewPropertiesNode, IViewPropertiesNode
    {
        public PrintPropertiesNode(string name, Image image, PrefPrint printSettings) :
            base(name, image, printSettings, string.Empty, false, null) { }

        public override Control PreferencesControl
        {
            get
            {
                // Built once, then cached in ctrl.
                if (ctrl != null) return ctrl;

                // The wait cursor is restored in finally, even if building the control throws.
                Cursor c = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    PrintColorControl colorControl = new PrintColorControl(dataSource as PrintColorSettings);
                    colorControl.LoadProperties();
                   
                    ctrl = colorControl;
                }
                finally
                {
                    Cursor.Current = c;
                }
                return ctrl;
            }
        }

        public override void SaveDatasource(bool bApplyToPreferences)
        {
            // A page that was never opened saves nothing and leaves preferences unchanged.
            if (ctrl == null) return;
            (ctrl as PrintColorControl).SaveProperties();

            if (bApplyToPreferences)
            {
                // Preferences receive a clone of the edited print settings.
                Preferences.Print = ((PrefPrint)dataSource).Clone();
            }
        }
    }

    internal partial class Signal2DPropertiesControl : qualelia.View.GraphMan.SignalPropertiesTab
    {
        /// <summary>
        /// Set by LoadDatasource; SaveDatasource does nothing while it is null.
        /// </summary>
        private Graph2D graph;
        /// <summary>
        /// Created by the host constructor to take the place of the designer placeholder text
        /// boxes.
        /// </summary>
        private readonly qualelia.View.Utility.ChannelTreeEdit cbBeginZone;
        private readonly qualelia.View.Utility.ChannelTreeEdit cbEndZone;
        /// <summary>
        /// Builds only the designer layout; the zone editors are created only by the host
        /// constructor.
        /// </summary>
        public Signal2DPropertiesControl()
        {
            InitializeComponent();
            pnlZones.SendToBack();
        }

        public Signal2DPropertiesControl(qualelia.Client.View.IViewHost host, qualelia.HD.View.HdSignalTree.Properties hdProp) : base(host, hdProp)
        {
            InitializeComponent();
            pnlZones.SendToBack();
            // Places the grid below the zone panel, filling the remaining height minus 4 pixels.
            gridControl1.Top = pnlZones.Bottom;
            gridControl1.Height = Height - gridControl1.Top - 4;
            var viewHost = host as IViewHost3;

            // Each editor takes its placeholder TextBox's place through ReplaceUtil.
            cbBeginZone = GraphMan.Utility.ChannelTreeHelper.CreateChannelTreeEdit(ChannelTreeFilter.CalculationSignals, viewHost, hdProp);
            ReplaceUtil.ReplaceControl(tbBeginZoneTemp, cbBeginZone);

            cbEndZone = GraphMan.Utility.ChannelTreeHelper.CreateChannelTreeEdit(ChannelTreeFilter.CalculationSignals, viewHost, hdProp);
            ReplaceUtil.ReplaceControl(tbEndZoneTemp, cbEndZone);

            // Runs after the replacements, so the new editors are among the controls registered.
            AutoSelectionHelper.Register(Controls);
        }

        public override void LoadDatasource(object datasource, bool bPreferences)
        {
            base.LoadDatasource(datasource, bPreferences);
            graph = datasource as Graph2D;
            if (graph == null) return;

            // The channel trees get the manager's providers before the zone IDs are assigned
            // below.
            graph.manager.UpdateChannelTreeProviders((cbBeginZone.Properties as RepositoryItemChannelTreeEdit)?.ChannelTree);
            graph.manager.UpdateChannelTreeProviders((cbEndZone.Properties as RepositoryItemChannelTreeEdit)?.ChannelTree);

            cbBeginZone.EditValue = graph.BeginZoneId;
            cbEndZone.EditValue = graph.EndZoneId;

        }

        public override void SaveDatasource(bool bApplyToPreferences)
        {
            base.SaveDatasource(bApplyToPreferences);
            if (graph == null) return;
            // An edit value that is not a string is stored as null.
            graph.BeginZoneId = cbBeginZone.EditValue as string;
            graph.EndZoneId = cbEndZone.EditValue as string;
        }
    }
}
