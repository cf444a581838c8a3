/*
 * Exposes two graph view types to a host application, creates them on request, and reads the
 * channel ids they use out of saved layout XML. A plugin built with the host name "PLR" passes
 * that flag to every view and preference manager it creates. GetPreferences hands back a
 * ViewPreferencesManager, which builds a tree of preference pages the first time LoadPreferences
 * runs. SavePreferences walks that tree and then persists to the registry, and Dispose tears down
 * whatever page controls exist. The plugin and its views share one static help namespace, which
 * SetHost and CreateView overwrite.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.GraphMan;
using qualelia.View.GraphMan.Common;
using qualelia.View.GraphMan.Utility;
using qualelia.View.Properties;
using qualelia.View.Utility;

namespace qualelia.View
{
    using ViewPropertiesNode = qualelia.View.GraphMan.ViewPropertiesNode;
    using PrintPropertiesNode = qualelia.View.GraphMan.PrintPropertiesNode;
    /// <summary>
    /// Registers the standard and HD trend graph views. A host name of "PLR" switches views and
    /// preferences to their PLR variants.
    /// </summary>
    public class GraphManViewPlugin : IViewPlugin2
    {
        public GraphManViewPlugin()
            : this(null)
        {
        }

        /// <summary>
        /// The comparison with "PLR" is ordinal and case-sensitive, so a host name of "plr" or null
        /// gives the standard views and preferences.
        /// </summary>
        public GraphManViewPlugin(string hostName)
        {
            this.hostName = hostName;
            // The names here are the same strings the CreateView switch accepts, so any entry
            // GetViews reports can be created.
            views = new ViewInfo[]
            {
                new ViewInfo("TrendGraph", Resources.Recorder_Description, Icons.Gui.Standard.Images.TrendGraph(16),
                    Icons.Gui.Standard.Images.TrendGraph(24)),
                new ViewInfo("HdTrendGraph", Resources.Recorder_HD_Description, Icons.Gui.Standard.Images.HDTrendGraph(16),
                    Icons.Gui.Standard.Images.HDTrendGraph(24))
            };
        }

        public static IChannelIdParser GetChannelIdParser(IViewHost host)
        {
            // Yields null when host is null, when it does not implement IViewHost3, or when the
            // service it returns is not an IChannelIdParser.
            return (host as IViewHost3)?.GetService(typeof (IChannelIdParser)) as IChannelIdParser;
        }

        public void SetHost(IViewHost host)
        {
            // Stored in a static, so the last host set or used for CreateView wins for every
            // instance.
            HelpNamespace = host?.HelpNamespace;
        }

        public ViewInfo[] GetViews()
        {
            return views;
        }

        public IView CreateView(string viewType)
        {
            throw new NotImplementedException("Use the CreateView overload with a host");
        }

        /// <summary>
        /// Collects channel ids used by Recorder elements in a saved layout, appending to the
        /// caller's list without removing duplicates.
        /// </summary>
        public void GetChannels(XmlNode parentNode, List<string> channels)
        {
            // The descendant axis matches Recorder elements at any depth below parentNode, but not
            // parentNode itself.
            var list = parentNode.SelectNodes("descendant::Recorder");
            if (list == null)
                return;
            foreach (XmlNode graphMan in list)
            {
                // A Recorder directly under the document node has no element parent with
                // attributes, so parAtt is null and type stays null.
                var parAtt = graphMan.ParentNode?.Attributes;
                // A missing Type attribute also gives null, and such Recorders are read like
                // standard ones.
                var type = parAtt != null ? parAtt["Type"]?.Value : null;
                // Recorders whose parent is typed "HdTrendGraph" are skipped, so HD trend graph
                // channels are never reported here.
                if (type == "HdTrendGraph")
                    continue;
                var listchannels = graphMan.SelectNodes("descendant::Channel");
                if (listchannels == null)
                    continue;
                // Every node matched by descendant::Channel is an element, so the XmlElement cast
                // in the foreach holds.
                foreach (XmlElement channel in listchannels)
                {
                    // For example, a Channel with Id "A1" is added, while Id "~A1" or an element
                    // carrying Invalid="1" is dropped.
                    var id = channel.GetAttribute("Id");
                    // GetAttribute returns an empty string when Id is missing, so the length test
                    // also drops elements with no id. Entries marked invalid and ids starting with
                    // "~" are skipped too.
                    if (id.Length <= 0 || id == Util.InvalidId || channel.GetAttribute("Invalid") == "1" ||
                        id.StartsWith("~"))
                        continue;
                    // Ids are appended in document order, and the list is never cleared first, so
                    // results from several calls add up in one list.
                    channels.Add(id);
                }
            }
        }

        public IViewPreferences GetPreferences()
        {
            throw new NotImplementedException("Use the GetPreferences overload with a host");
        }

        public IViewPreferences GetPreferences(IViewHost host)
        {
            // Passes bHD true, so both standard and HD preference trees are loaded, never in
            // analyzer mode.
            return new ViewPreferencesManager(hostName == "PLR", true, false, host);
        }

        public IView CreateView(string viewType, IViewHost host)
        {
            HelpNamespace = host?.HelpNamespace;
            switch (viewType)
            {
                case "TrendGraph":
                    // A host that is not an IViewHost3, or is null, reaches the constructor as
                    // null.
                    return new GraphManager(hostName == "PLR", 0, host as IViewHost3);
                case "HdTrendGraph":
                    return new HdGraphManager(hostName == "PLR", host as IViewHost3);
            }
            // Any view type string other than the two cases above throws, including null and names
            // that differ only in case.
            throw new Exception("Unknown viewtype!!");
        }

        #region Members

        /// <summary>
        /// GetViews returns this array itself, not a copy, so a caller that changes an element
        /// changes what later calls return.
        /// </summary>
        private readonly ViewInfo[] views;
        private readonly string hostName;

        /// <summary>
        /// Being static, it holds one value for all plugin instances and is null until SetHost or
        /// CreateView assigns it.
        /// </summary>
        internal static string HelpNamespace;

        #endregion
    }

    /// <summary>
    /// Builds the preference page tree: one top-level node per view kind, each with child pages.
    /// Each node goes through ProvidePreferencesNode so a subscriber can swap it.
    /// </summary>
    internal class ViewPreferencesManager : IViewPreferences
    {
        /// <summary>
        /// A handler gets the item name and the node that would be used, and returns either a
        /// replacement or null.
        /// </summary>
        public delegate IViewPreferencesNode ProvidePreferencesNodeHandler(
            string itemName, IViewPreferencesNode defaultNode);

        private readonly bool bPlr;
        private readonly bool bHD;
        private readonly bool bAnalyzerMode;
        private readonly IViewHost host;

        public ViewPreferencesManager(bool bPlr, bool bHD, bool bAnalyzerMode, IViewHost host)
        {
            this.bPlr = bPlr;
            this.bHD = bHD;
            this.bAnalyzerMode = bAnalyzerMode;
            this.host = host;
            // Nodes stays empty until LoadPreferences runs, so saving or disposing before that
            // does nothing.
            Nodes = new List<IViewPreferencesNode>();
        }

        /// <summary>
        /// The property cannot be reassigned, but the list is mutable; any node added from outside
        /// also counts toward the once-only check in LoadPreferences.
        /// </summary>
        public List<IViewPreferencesNode> Nodes { get; }

        public void LoadPreferences()
        {
            // Nodes are built only once; later calls keep the existing tree and any controls
            // already created.
            if (Nodes.Count > 0)
                return;
            LoadGraphManPreferences();
            // When bHD is false only the standard tree is built. The plugin always passes true.
            if (!bHD)
                return;
            LoadHdGraphManPreferences();
        }

        public void SavePreferences()
        {
            // Each node's data source is saved first, and only then is everything written to the
            // registry.
            SavePreferences(Nodes);
            Preferences.SaveToRegistry();
        }

        public void Dispose()
        {
            // Only page controls are disposed. Nodes is not cleared, so a later LoadPreferences
            // still finds nodes and does not rebuild them.
            DisposeControls(Nodes);
        }

        public event ProvidePreferencesNodeHandler ProvidePreferencesNode;

        /// <summary>
        /// A subscriber can return a replacement for the named item; null keeps the default node.
        /// </summary>
        protected IViewPreferencesNode OnProvidePreferencesNode(string itemName, IViewPreferencesNode defaultNode)
        {
            IViewPreferencesNode node = null;
            if (ProvidePreferencesNode != null)
                node = ProvidePreferencesNode(itemName, defaultNode);
            return node ?? defaultNode;
        }

        private void LoadGraphManPreferences()
        {
            // Analyzer mode takes precedence over PLR when choosing the settings source.
            var gmPrefs = bAnalyzerMode ? Preferences.PlrAnalyzerGraphMan
                : bPlr ? Preferences.PlrGraphMan : Preferences.GraphMan;
            var gfxPrefs = bAnalyzerMode ? Preferences.PlrAnalyzerGraph
                : bPlr ? Preferences.PlrGraph : Preferences.Graph;
            // Each page control is passed as a factory lambda rather than as a built control. The
            // lambda captures bAnalyzerMode.
            var main = OnProvidePreferencesNode("main", new ViewPropertiesNode(Resources.Recorder_Description,
                GraphManPropertiesTab.Image, gmPrefs,
                GraphManPropertiesTab.HelpTopic, true,
                () => { return new GraphManPropertiesTab(bAnalyzerMode); }));
            // Only the main node goes to the top level; every later page becomes a child of main,
            // added in the order written.
            Nodes.Add(main);
            var legend = OnProvidePreferencesNode("legend",
                new ViewPropertiesNode(Resources.Legend, Preferences.ImageList.Images[10],
                    gmPrefs,
                    LegendPropertiesCtrl.HelpTopic, true, () => { return new LegendPropertiesCtrl(host, 0); }));
            // The legend and marker grid pages use the same gmPrefs store as the main page, while
            // signals uses gfxPrefs.
            main.Nodes.Add(legend);

            var markerGrid = OnProvidePreferencesNode("markerGrid",
                new ViewPropertiesNode(Resources.MarkerGrid, Icons.Gui.All.Images.GridRaster(16), gmPrefs,
                    MarkerGridPropertiesControl.HelpTopic, true, () => { return new MarkerGridPropertiesControl(); }));
            main.Nodes.Add(markerGrid);

            // The typed null cast chooses the SignalPropertiesTab constructor overload that takes
            // HdSignalTree.Properties. A bare null could match more than one overload.
            var signals = OnProvidePreferencesNode("signals",
                new ViewPropertiesNode(Resources.Signals, Preferences.ImageList.Images[0],
                    gfxPrefs,
                    SignalPropertiesTab.HelpTopic, true,
                    () => { return new SignalPropertiesTab(host, (qualelia.HD.View.HdSignalTree.Properties)null); }));
            main.Nodes.Add(signals);

            // PLR gets extra color and 2D Y-axis pages but no print or advanced pages; the non-PLR
            // tree adds print and advanced instead.
            if (bPlr)
            {
                var xaxis = OnProvidePreferencesNode("xAxis",
                    new ViewPropertiesNode(PlrXAxisPropertiesControl.DisplayName,
                        PlrXAxisPropertiesControl.Image, Preferences.PlrXAxis,
                        PlrXAxisPropertiesControl.HelpTopic, true,
                        () =>
                        {
                            // The second argument is the inverse of analyzer mode, so it is false
                            // only for an analyzer-mode manager.
                            return new PlrXAxisPropertiesControl(host, !bAnalyzerMode,
                                (qualelia.HD.View.HdSignalTree.Properties)null);
                        }));
                main.Nodes.Add(xaxis);

                var yaxis = OnProvidePreferencesNode("yAxis",
                    new ViewPropertiesNode(YAxisPropertiesTab.DisplayName, YAxisPropertiesTab.Image,
                        Preferences.PlrYAxis, YAxisPropertiesTab.HelpTopic, true,
                        () => { return new YAxisPropertiesTab(host, null); }));
                main.Nodes.Add(yaxis);

                var color = OnProvidePreferencesNode("colorAxis",
                    new ViewPropertiesNode(Resources.Recorder_ColorAxis, Preferences.ImageList.Images[8],
                        Preferences.ColorAxis,
                        ColorAxisPropertiesControl.HelpTopic, true,
                        () => { return new ColorAxisPropertiesControl(host, false); }));
                main.Nodes.Add(color);

                var yaxis2d = OnProvidePreferencesNode("yAxis2D",
                    new ViewPropertiesNode(YAxis2DPropertiesTab.DisplayName, YAxis2DPropertiesTab.Image,
                        Preferences.YAxis2D,
                        YAxis2DPropertiesTab.HelpTopic, true,
                        () => { return new YAxis2DPropertiesTab(host, false); }));
                main.Nodes.Add(yaxis2d);
            }
            else
            {
                // This branch runs only when bPlr is false, so the bPlr passed to
                // XAxisPropertiesTab is always false here.
                var xaxis = OnProvidePreferencesNode("xAxis",
                    new ViewPropertiesNode(XAxisPropertiesTab.DisplayName, XAxisPropertiesTab.Image,
                        Preferences.TimeAxis,
                        XAxisPropertiesTab.HelpTopic, true,
                        () => { return new XAxisPropertiesTab(host, bPlr, null); }));
                main.Nodes.Add(xaxis);

                var yaxis = OnProvidePreferencesNode("yAxis",
                    new ViewPropertiesNode(YAxisPropertiesTab.DisplayName, YAxisPropertiesTab.Image,
                        Preferences.YAxis, YAxisPropertiesTab.HelpTopic, true,
                        () => { return new YAxisPropertiesTab(host, null); }));
                main.Nodes.Add(yaxis);

                // Print is a PrintPropertiesNode rather than a ViewPropertiesNode, and it has no
                // control factory.
                var print = OnProvidePreferencesNode("print",
                    new PrintPropertiesNode(GraphManPropertiesTab.DisplayName, GraphManPropertiesTab.Image,
                        Preferences.Print));
                main.Nodes.Add(print);

                var adv = OnProvidePreferencesNode("advanced",
                    new ViewPropertiesNode(Resources.Advanced, Preferences.ImageList.Images[4],
                        Preferences.Advanced,
                        AdvancedPropertiesControl.HelpTopic, true,
                        () => { return new AdvancedPropertiesControl(); }));

                main.Nodes.Add(adv);
            }
        }

        /// <summary>
        /// Two property sets give the time and length axis pages their own store-type filter. The
        /// signals and Y-axis pages share the time filter.
        /// </summary>
        private void LoadHdGraphManPreferences()
        {
            var propAll = new qualelia.HD.View.HdSignalTree.Properties();
            var propLength = new qualelia.HD.View.HdSignalTree.Properties();
            propAll.StoreTypeFilter = qualelia.HD.Client.Interfaces.HdTreeTypeFilter.FilterTime;
            propLength.StoreTypeFilter = qualelia.HD.Client.Interfaces.HdTreeTypeFilter.FilterLength;

            // The HD store is chosen by bPlr alone; analyzer mode does not affect any HD page, and
            // this tab is built without the analyzer flag.
            var main = OnProvidePreferencesNode("hd_main",
                new ViewPropertiesNode(Resources.Recorder_HD_Description, Icons.Gui.Standard.Images.HDTrendGraph(16),
                    bPlr ? Preferences.PlrHdGraphMan : Preferences.HdGraphMan,
                    GraphManPropertiesTab.HelpTopic, true,
                    () => { return new GraphManPropertiesTab(); }));
            Nodes.Add(main);

            // The legend control gets GraphManager.HdProviderId, where the standard legend passes
            // 0.
            var legend = OnProvidePreferencesNode("hd_legend",
                new ViewPropertiesNode(Resources.Legend, Preferences.ImageList.Images[10],
                    bPlr ? Preferences.PlrHdGraphMan : Preferences.HdGraphMan,
                    LegendPropertiesCtrl.HelpTopic, true, () => { return new LegendPropertiesCtrl(host, GraphManager.HdProviderId); }));
            main.Nodes.Add(legend);

            // Uses the item name "markerGrid", the same as the standard tree, unlike the "hd_"
            // names of the other HD pages. A subscriber matching on names sees both.
            var markerGrid = OnProvidePreferencesNode("markerGrid",
                new ViewPropertiesNode(Resources.MarkerGrid, Icons.Gui.All.Images.GridRaster(16),
                    bPlr ? Preferences.PlrHdGraphMan : Preferences.HdGraphMan,
                    MarkerGridPropertiesControl.HelpTopic, true, () => { return new MarkerGridPropertiesControl(); }));
            main.Nodes.Add(markerGrid);

            var signals = OnProvidePreferencesNode("hd_signals",
                new ViewPropertiesNode(Resources.Signals, Preferences.ImageList.Images[0],
                    bPlr ? Preferences.PlrHdGraph : Preferences.HdGraph,
                    SignalPropertiesTab.HelpTopic, true, () => { return new SignalPropertiesTab(host, propAll); }));
            main.Nodes.Add(signals);

            // The time and length axis pages edit the same Preferences.HdAxis store. Only the
            // property set given to each control differs.
            var time = OnProvidePreferencesNode("hd_timeAxis",
                new ViewPropertiesNode(Resources.TimeAxis, XAxisPropertiesTab.Image,
                    Preferences.HdAxis,
                    XAxisPropertiesTab.HelpTopic, true, () => { return new XAxisPropertiesTab(host, bPlr, propAll); }));
            main.Nodes.Add(time);

            var length = OnProvidePreferencesNode("hd_lengthAxis",
                new ViewPropertiesNode(Resources.LengthAxis, XAxisPropertiesTab.Image,
                    Preferences.HdAxis,
                    XAxisPropertiesTab.HelpTopic, true,
                    () => { return new XAxisPropertiesTab(host, bPlr, propLength); }));
            main.Nodes.Add(length);

            var yaxis = OnProvidePreferencesNode("hd_yAxis",
                new ViewPropertiesNode(YAxisPropertiesTab.DisplayName, YAxisPropertiesTab.Image,
                    Preferences.HdYAxis,
                    YAxisPropertiesTab.HelpTopic, true, () => { return new YAxisPropertiesTab(host, propAll); }));
            main.Nodes.Add(yaxis);

            if (bPlr)
            {
                var color = OnProvidePreferencesNode("hd_colorAxis",
                    new ViewPropertiesNode(Resources.Recorder_ColorAxis, Preferences.ImageList.Images[8],
                        Preferences.HdColorAxis,
                        ColorAxisPropertiesControl.HelpTopic, true,
                        () => { return new ColorAxisPropertiesControl(host, true); }));
                main.Nodes.Add(color);

                var yaxis2d = OnProvidePreferencesNode("hd_yAxis2D",
                    new ViewPropertiesNode(YAxis2DPropertiesTab.DisplayName, YAxis2DPropertiesTab.Image,
                        Preferences.HdYAxis2D,
                        YAxis2DPropertiesTab.HelpTopic, true,
                        () => { return new YAxis2DPropertiesTab(host, true); }));
                main.Nodes.Add(yaxis2d);
            }
            else
            {
                // The HD print page takes the HD view description as its title, unlike the
                // standard print page, which uses GraphManPropertiesTab.DisplayName.
                var print = OnProvidePreferencesNode("hd_print",
                    new PrintPropertiesNode(Resources.Recorder_HD_Description, Icons.Gui.Standard.Images.HDTrendGraph(16),
                        Preferences.Print));
                main.Nodes.Add(print);
            }
        }

        /// <summary>
        /// Only view property nodes save, and their children are visited only through them.
        /// Children under any other node type are not saved.
        /// </summary>
        private static void SavePreferences(List<IViewPreferencesNode> nodes)
        {
            foreach (var n in nodes)
            {
                // The type pattern both tests the node and binds viewNode; any other node type
                // skips its whole subtree.
                if (!(n is IViewPropertiesNode viewNode))
                    continue;
                viewNode.SaveDatasource(true);
                SavePreferences(n.Nodes);
            }
        }

        /// <summary>
        /// Children are disposed before their parent. A view properties node whose page was never
        /// opened is skipped, so reading PreferencesControl does not create a control just to
        /// dispose it.
        /// </summary>
        private static void DisposeControls(List<IViewPreferencesNode> nodes)
        {
            // Guards the recursion for a node whose Nodes list is null.
            if (nodes == null)
                return;
            foreach (var node in nodes)
            {
                DisposeControls(node.Nodes);
                var n = node as ViewPropertiesNode;
                // Any node that is not a ViewPropertiesNode has its PreferencesControl read here
                // directly, with no created check first.
                if (n != null && !n.IsControlCreated)
                    continue;
                // The IsDisposed test avoids disposing again a control that was already disposed
                // elsewhere.
                if (node.PreferencesControl != null && !node.PreferencesControl.IsDisposed)
                    node.PreferencesControl.Dispose();
            }
        }
    }
}
