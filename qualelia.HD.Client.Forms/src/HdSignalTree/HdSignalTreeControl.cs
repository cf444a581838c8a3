using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;

namespace qualelia.HD.Client.Forms.HdSignalTree
{
    /// <summary>
    /// Tree of the stores and signals an HD reader gives, with an optional search box. Store nodes carry
    /// the store name in their Tag, signal nodes the signal id.
    /// </summary>
    public class HdSignalTreeControl : UserControl, IHdSignalTreeWF
    {
        private const string CustomPrefix = "#custom#";

        private readonly IHdReaderWF reader;
        private readonly HdTreeTypeFilter typeFilter;
        private readonly List<string> storeFilter;
        private readonly TreeView tree;
        private readonly TextBox search;
        private readonly List<KeyValuePair<string, Image>> customNodes = new List<KeyValuePair<string, Image>>();
        private List<HdReaderStore> stores = new List<HdReaderStore>();
        private IComparer<HdReaderSignal> comparer;
        private int stateChange;
        private bool checking;
        private HdTreeMode mode = HdTreeMode.Signals;
        private HdTreeWriteFilter writeStatusFilter = HdTreeWriteFilter.All;

        public HdSignalTreeControl(IHdReaderWF reader, bool searchable, HdTreeTypeFilter typeFilter, List<string> storeFilter = null, bool followReader = true)
        {
            this.reader = reader;
            this.typeFilter = typeFilter;
            this.storeFilter = storeFilter;
            tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false, ImageList = HdTreeNodeImages.CreateImageList(), PathSeparator = "\\" };
            Controls.Add(tree);
            if (searchable)
            {
                search = new TextBox { Dock = DockStyle.Top };
                search.TextChanged += (s, e) => RefreshSearch();
                Controls.Add(search);
            }
            tree.AfterCheck += Tree_AfterCheck;
            tree.AfterSelect += Tree_AfterSelect;
            tree.NodeMouseDoubleClick += (s, e) => { if (e.Node.Tag is string id && !(e.Node.Nodes.Count > 0)) doubleClick?.Invoke(id); };
            tree.ItemDrag += Tree_ItemDrag;
            tree.AfterExpand += (s, e) => ExpandStateChanged?.Invoke();
            tree.AfterCollapse += (s, e) => ExpandStateChanged?.Invoke();
            if (reader != null && followReader)
            {
                reader.SignalsUpdated += Reader_Changed;
                reader.ConnectionChanged += Reader_Changed;
                Disposed += (s, e) =>
                {
                    reader.SignalsUpdated -= Reader_Changed;
                    reader.ConnectionChanged -= Reader_Changed;
                };
            }
            ReloadFromReader();
        }

        public Control Control => this;

        /// <summary>The tree view inside, for the callers that need the nodes.</summary>
        public TreeView TreeView => tree;

        #region Reader
        private void Reader_Changed()
        {
            if (IsDisposed)
                return;
            if (InvokeRequired && IsHandleCreated)
                BeginInvoke(new Action(ReloadFromReader));
            else
                ReloadFromReader();
        }

        private void ReloadFromReader()
        {
            if (reader == null)
                return;
            UpdateNodes(reader.Stores ?? new List<HdReaderStore>(), reader.IsConnected(), false);
        }

        public void UpdateNodes(List<HdReaderStore> stores, bool isConnected, bool externalNodes)
        {
            this.stores = stores ?? new List<HdReaderStore>();
            Rebuild();
        }
        #endregion

        #region Building
        private bool StoreShown(HdReaderStore store)
        {
            string name = store.Id?.StoreName ?? "";
            if (storeFilter != null && storeFilter.Count > 0 && !storeFilter.Contains(name))
                return false;
            if (StoreNameFilters != null && StoreNameFilters.Count > 0 && !StoreNameFilters.Contains(name))
                return false;
            var filter = (typeFilter | StoreTypeFilter) & HdTreeTypeFilter.AllNonDiagnostic;
            if (filter == HdTreeTypeFilter.None)
                return true;
            var type = store.Type;
            return (filter.HasFlag(HdTreeTypeFilter.Time) && HdStoreType.Time.Equals(type))
                || (filter.HasFlag(HdTreeTypeFilter.Event) && HdStoreType.Event.Equals(type))
                || (filter.HasFlag(HdTreeTypeFilter.Length) && HdStoreType.Length.Equals(type))
                || (filter.HasFlag(HdTreeTypeFilter.DynEvent) && HdStoreType.DynEvent.Equals(type));
        }

        private bool SignalShown(HdReaderSignal signal, string text)
        {
            if (SignalIdFilter != null && !SignalIdFilter.Contains(signal.Id))
                return false;
            if (AttachedSignalFilter && !signal.Attached)
                return false;
            switch (writeStatusFilter)
            {
                case HdTreeWriteFilter.Active: if (!signal.Active) return false; break;
                case HdTreeWriteFilter.Inactive: if (signal.Active) return false; break;
                case HdTreeWriteFilter.LastConfigured: if (!signal.LastConfigured) return false; break;
            }
            return string.IsNullOrEmpty(text) || SignalText(signal).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static string SignalText(HdReaderSignal signal)
        {
            string name = signal.Text?.Name;
            return string.IsNullOrEmpty(name) ? signal.Id : name;
        }

        private void Rebuild()
        {
            if (stateChange > 0)
                return;
            var checkedIds = new HashSet<string>(GetCheckedSignalIds(), StringComparer.OrdinalIgnoreCase);
            var expanded = GetExpandedNodes();
            string selected = SelectedSignalId;
            string text = search?.Text;
            tree.BeginUpdate();
            tree.Nodes.Clear();
            foreach (var custom in customNodes)
                tree.Nodes.Add(new TreeNode(custom.Key) { Tag = CustomPrefix + custom.Key, ImageIndex = HdTreeNodeImages.Custom, SelectedImageIndex = HdTreeNodeImages.Custom });
            foreach (var store in stores.Where(StoreShown))
            {
                var storeNode = new TreeNode(store.Id?.StoreName ?? "") { Tag = store, ImageIndex = HdTreeNodeImages.Store, SelectedImageIndex = HdTreeNodeImages.Store };
                var signals = PeriodsTree ? new List<HdReaderSignal>() : store.GetSignals().Where(s => SignalShown(s, text)).ToList();
                if (comparer != null)
                    signals.Sort(comparer);
                foreach (var signal in signals)
                {
                    var parent = storeNode.Nodes;
                    if (mode == HdTreeMode.Modules)
                        parent = Folder(storeNode, "Module " + signal.IdModuleNr).Nodes;
                    else if (mode == HdTreeMode.Groups)
                        parent = Folder(storeNode, signal.GetInfoStringsSafe("GRP").FirstOrDefault() ?? "").Nodes;
                    parent.Add(new TreeNode(SignalText(signal)) { Tag = signal.Id, Checked = checkedIds.Contains(signal.Id), ImageIndex = HdTreeNodeImages.Signal, SelectedImageIndex = HdTreeNodeImages.Signal });
                }
                if (PeriodsTree && !AddPeriods(store as TimeReaderStore, storeNode, checkedIds, text))
                    continue;
                tree.Nodes.Add(storeNode);
            }
            SetExpandedNodes(expanded);
            if (!string.IsNullOrEmpty(text))
                tree.ExpandAll();
            tree.EndUpdate();
            if (selected != null)
                SelectedSignalId = selected;
            OnTreeUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The filters that only the trees picking time periods set: the time periods table, its rule
        /// and preference dialogs, and the time period queries (TimePeriod alone).
        /// </summary>
        private const HdTreeLogicalFilter PeriodFilters = HdTreeLogicalFilter.Mixed | HdTreeLogicalFilter.StoreId
            | HdTreeLogicalFilter.OnlyGroupHierarchy | HdTreeLogicalFilter.TimePeriodsOnly | HdTreeLogicalFilter.TimePeriodsInfoFieldsOnly;

        private bool PeriodsTree => (LogicalFilter & PeriodFilters) != 0 || LogicalFilter == HdTreeLogicalFilter.TimePeriod;

        /// <summary>
        /// Adds a time store's time period configurations (HD id kind "P") in place of its signals, with
        /// their info fields below (id + "|" + column) where the caller picks fields. False when none is shown.
        /// </summary>
        private bool AddPeriods(TimeReaderStore store, TreeNode storeNode, HashSet<string> checkedIds, string text)
        {
            foreach (var period in store?.TimePeriods ?? new List<TimeReaderPeriod>())
            {
                if (!string.IsNullOrEmpty(text) && period.Name.IndexOf(text, StringComparison.OrdinalIgnoreCase) < 0)
                    continue;
                string id = HdId.GetTimePeriodStoreId(store, period.Name);
                var node = new TreeNode(period.Name) { Tag = id, Checked = checkedIds.Contains(id), ImageIndex = HdTreeNodeImages.Signal, SelectedImageIndex = HdTreeNodeImages.Signal };
                if (LogicalFilter.HasFlag(HdTreeLogicalFilter.TimePeriodsInfoFieldsOnly))
                    foreach (var field in period.MetaDataList ?? new List<TimePeriodMetaData>())
                        node.Nodes.Add(new TreeNode(field.DisplayName) { Tag = id + "|" + field.InfoColumnName, ImageIndex = HdTreeNodeImages.Signal, SelectedImageIndex = HdTreeNodeImages.Signal });
                storeNode.Nodes.Add(node);
            }
            return storeNode.Nodes.Count > 0;
        }

        private static TreeNode Folder(TreeNode storeNode, string name)
        {
            foreach (TreeNode n in storeNode.Nodes)
                if (!(n.Tag is string) && n.Text == name)
                    return n;
            var folder = new TreeNode(name) { ImageIndex = HdTreeNodeImages.Folder, SelectedImageIndex = HdTreeNodeImages.Folder };
            storeNode.Nodes.Add(folder);
            return folder;
        }

        private IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                yield return n;
                foreach (var c in AllNodes(n.Nodes))
                    yield return c;
            }
        }

        private IEnumerable<TreeNode> SignalNodes(TreeNodeCollection nodes)
        {
            return AllNodes(nodes).Where(n => n.Tag is string id && !id.StartsWith(CustomPrefix));
        }
        #endregion

        #region Events of the tree view
        private void Tree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (checking)
                return;
            checking = true;
            // A store or folder passes its check on to all nodes below it.
            foreach (var n in AllNodes(e.Node.Nodes))
                n.Checked = e.Node.Checked;
            checking = false;
            CheckedChanged?.Invoke();
        }

        private void Tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Tag is string id)
                SignalSelected?.Invoke(id.StartsWith(CustomPrefix) ? id.Substring(CustomPrefix.Length) : HdIdOf(e.Node));
            SelectionChanged?.Invoke();
        }

        private void Tree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            if (!AllowDrag || !(e.Item is TreeNode node))
                return;
            var ids = node.Tag is string ? new List<string> { HdIdOf(node) } : SignalNodes(node.Nodes).Select(HdIdOf).ToList();
            var bmp = new Bitmap(Math.Max(1, TextRenderer.MeasureText(node.Text, Font).Width), Font.Height);
            using (var g = Graphics.FromImage(bmp))
                TextRenderer.DrawText(g, node.Text, Font, Point.Empty, ForeColor);
            Drag?.Invoke(bmp, ids);
        }
        #endregion

        #region IHdSignalTree
        public void BeginStateChange() { stateChange++; }

        public void EndStateChange()
        {
            if (stateChange > 0 && --stateChange == 0)
                Rebuild();
        }

        public HdTreeMode Mode
        {
            get => mode;
            set
            {
                if (mode == value)
                    return;
                mode = value;
                Rebuild();
                ModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler ModeChanged;

        public HdTreeContextOptions ContextOptions { get; set; } = HdTreeContextOptions.Default;

        public HdTreeAggregateOptions AggregateOptions { get; set; }

        public HdTreeLogicalFilter LogicalFilter { get; set; }

        public HdTreeWriteFilter WriteStatusFilter
        {
            get => writeStatusFilter;
            set
            {
                if (writeStatusFilter == value)
                    return;
                writeStatusFilter = value;
                Rebuild();
                WriteStatusFilterChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string WriteStatusFilterText => writeStatusFilter == HdTreeWriteFilter.All ? "" : writeStatusFilter.ToString();

        public event EventHandler WriteStatusFilterChanged;

        public List<string> StoreNameFilters { get; set; }

        public HdTreeTypeFilter StoreTypeFilter { get; set; }

        public string LocationNameFilter { get; set; }

        public bool AttachedSignalFilter { get; set; }

        public HashSet<string> SignalIdFilter { get; set; }

        public bool ShowAttachments { get; set; }

        public bool AllowDrag { get; set; }

        public bool MultiSelect { get; set; }

        public bool ShowCheckboxes
        {
            get => tree.CheckBoxes;
            set => tree.CheckBoxes = value;
        }

        public bool ShowAsterisks { get; set; }

        public bool ShowBackupDates { get; set; }

        public bool AutoCheck { get; set; }

        public string SelectedSignalId
        {
            get => tree.SelectedNode?.Tag is string ? HdIdOf(tree.SelectedNode) : null;
            set => tree.SelectedNode = value == null ? null : AllNodes(tree.Nodes).FirstOrDefault(n => n.Tag is string && (n.Tag as string == value || HdIdOf(n) == value));
        }

        public void ExpandAll(int maxDepth = -1)
        {
            foreach (var n in AllNodes(tree.Nodes).ToList())
                if (maxDepth < 0 || n.Level < maxDepth)
                    n.Expand();
        }

        public void CollapseAll() { tree.CollapseAll(); }

        public string[] GetSelectedSignalIds()
        {
            string id = SelectedSignalId;
            return id == null ? new string[0] : new[] { id };
        }

        public void SelectSignalIds(string[] ids)
        {
            SelectedSignalId = ids?.FirstOrDefault();
        }

        public string[] GetCheckedSignalIds()
        {
            return SignalNodes(tree.Nodes).Where(n => n.Checked).Select(n => (string)n.Tag).ToArray();
        }

        public string[] GetCheckedSignalIds(string rootHdId, bool reduceIntoFolders)
        {
            var roots = tree.Nodes.Cast<TreeNode>().Where(n => string.IsNullOrEmpty(rootHdId) || n.Text == rootHdId || (n.Tag as HdReaderStore)?.Id?.ToString() == rootHdId);
            return roots.SelectMany(r => SignalNodes(r.Nodes)).Where(n => n.Checked).Select(HdIdOf).ToArray();
        }

        /// <summary>The node's signal as an HD id (hd|host|store|kind|subId), as the views keep them.</summary>
        private string HdIdOf(TreeNode n)
        {
            var p = n.Parent;
            while (p != null && !(p.Tag is HdReaderStore))
                p = p.Parent;
            var store = p?.Tag as HdReaderStore;
            var signal = store?.GetSignals().FirstOrDefault(s => s.Id == (string)n.Tag);
            return signal == null ? (string)n.Tag : HdId.GetId(reader?.ServerHost, store.Id.StoreName, signal, HdSignalAggregate.Average);
        }

        public bool IsPathVisible(string path)
        {
            return AllNodes(tree.Nodes).Any(n => n.FullPath == path);
        }

        public bool IsAllChecked()
        {
            var nodes = SignalNodes(tree.Nodes).ToList();
            return nodes.Count > 0 && nodes.All(n => n.Checked);
        }

        public void CheckAll() { SetAllChecked(true); }

        public void UncheckAll() { SetAllChecked(false); }

        private void SetAllChecked(bool value)
        {
            checking = true;
            foreach (var n in AllNodes(tree.Nodes))
                n.Checked = value;
            checking = false;
            CheckedChanged?.Invoke();
        }

        public void UpdateInfoFieldFilter(IList<InfoFieldFilter> values) { Rebuild(); }

        public void CheckSignalIds(IEnumerable<string> ids, bool reset)
        {
            // Host names are case-blind: ids built from a store carry its upper-case host, others the reader's.
            var set = new HashSet<string>(ids ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
            checking = true;
            foreach (var n in SignalNodes(tree.Nodes))
                if (set.Contains((string)n.Tag) || set.Contains(HdIdOf(n)))
                    n.Checked = true;
                else if (reset)
                    n.Checked = false;
            checking = false;
            CheckedChanged?.Invoke();
        }

        public void SetComparer(IComparer<HdReaderSignal> comparer)
        {
            this.comparer = comparer;
            Rebuild();
        }

        public string AddCustomNode(string text, Image image)
        {
            customNodes.Add(new KeyValuePair<string, Image>(text, image));
            Rebuild();
            return text;
        }

        public void ClearCustomNodes()
        {
            customNodes.Clear();
            Rebuild();
        }

        public event Action<string> SignalSelected;

        public event Action SelectionChanged;

        public event Action CheckedChanged;

        private event Action<string> doubleClick;

        event Action<string> IHdSignalTree.DoubleClick
        {
            add { doubleClick += value; }
            remove { doubleClick -= value; }
        }

        public event Action<Bitmap, List<string>> Drag;

        public void UpdateNameMode() { Rebuild(); }

        public void UpdateLocalization() { Rebuild(); }

        public void RefreshSearch() { Rebuild(); }

        public void EnsureAllCheckedNodesAreDisplayed()
        {
            foreach (var n in SignalNodes(tree.Nodes).Where(n => n.Checked))
                n.EnsureVisible();
        }

        public void UpdateSearchOptions() { Rebuild(); }

        public event Action ExpandStateChanged;

        public List<string> GetExpandedNodes()
        {
            return AllNodes(tree.Nodes).Where(n => n.IsExpanded).Select(n => n.FullPath).ToList();
        }

        public void SetExpandedNodes(List<string> expandedFolders)
        {
            if (expandedFolders == null)
                return;
            var set = new HashSet<string>(expandedFolders);
            foreach (var n in AllNodes(tree.Nodes).ToList())
                if (set.Contains(n.FullPath))
                    n.Expand();
        }

        public void SetTabMode(HdSignalTreeTab newTab)
        {
            if (newTab == HdSignalTreeTab.Search)
                search?.Focus();
            else
                tree.Focus();
        }

        public event EventHandler OnTreeUpdated;

        public bool ContainsEmptyNode()
        {
            return tree.Nodes.Cast<TreeNode>().Any(n => n.Tag is HdReaderStore && n.Nodes.Count == 0);
        }
        #endregion
    }
}
