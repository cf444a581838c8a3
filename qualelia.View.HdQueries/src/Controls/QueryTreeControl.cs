/*
 * Shows multi-query definitions as a tree with a server root and a local root, where each query
 * sits under a chain of folder nodes built from its escaped Group path. SetServerQueries and
 * SetLocalQueries turn query lists into nodes, and GetServerQueries and GetLocalQueries walk the
 * nodes back, writing each query's Group and Name from its folder path and label. Folder nodes
 * carry the FolderTag string in Tag and query nodes carry the query object, which is how every
 * helper tells them apart. Adding, removing, renaming and drag and drop edit the tree directly,
 * and HasHdEditRight decides whether anything under the server root may change.
 */
using qualelia.HD.Common;
using qualelia.Utilities;
using qualelia.View.HdQueries.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using LabelEditEventArgs = Crownwood.DotNetMagic.Controls.LabelEditEventArgs;

namespace qualelia.View.HdQueries.Controls
{
    public partial class QueryTreeControl : UserControl
    {
        /// <summary>
        /// Tag value that marks folder nodes; IsFolderNode compares a node's Tag against it, so a
        /// node with any other string tag is not treated as a folder.
        /// </summary>
        private const string FolderTag = "Folder";

        private readonly QueryType queryType;

        /// <summary>
        /// Source names currently shown as a " (name)" suffix on the root labels, kept so the old
        /// suffix can be stripped before a new one is appended.
        /// </summary>
        private string localNodeSourceName;
        private string serverNodeSourceName;
        /// <summary>
        /// Range copied into each query made by AddQueryNode, but only when its StartTicks is below
        /// its StopTicks.
        /// </summary>
        private TimeRangeUtc limitedRange;

        /// <summary>
        /// Passes a fixed default range; whether AddQueryNode applies it depends on the StartTicks
        /// and StopTicks that TimeRangeUtc gives it.
        /// </summary>
        public QueryTreeControl(QueryType queryType, string serverSourceName, string localSourceName)
            :this(queryType, serverSourceName, localSourceName, new TimeRangeUtc(1, 0, true))
        {

        }

        /// <summary>
        /// Chains to the single-argument constructor first, so both root nodes exist before the
        /// source suffixes are appended to their labels. Unlike that constructor, this one grants
        /// HasHdEditRight.
        /// </summary>
        public QueryTreeControl(QueryType queryType, string serverSourceName, string localSourceName, TimeRangeUtc limitedRange):this(queryType)
        {
            serverNodeSourceName = serverSourceName;
            localNodeSourceName = localSourceName;
            // The field was just set to the same name, so the removal step finds no suffix on the
            // fresh label and only the append takes effect.
            SetServerNodeSource(serverNodeSourceName);
            SetLocalNodeSource(localNodeSourceName);
            this.limitedRange = limitedRange;
            HasHdEditRight = true;
        }

        public QueryTreeControl(QueryType queryType)
        {
            this.queryType = queryType;
            InitializeComponent();

            // Replaces the designer's image list with the shared one, because node image indexes
            // such as TreeImageList.Server refer to its order.
            tree.ImageList = TreeImageList.ImageList;

            ServerNode = new Node(Resources.ServerNode, TreeImageList.Server);
            LocalNode = new Node(Resources.LocalNode, TreeImageList.Local);
            tree.Nodes.Add(ServerNode);
            tree.Nodes.Add(LocalNode);

            tree.BeforeLabelEdit += Tree_OnBeforeLabelEdit;
            tree.KeyDown += Tree_OnKeyDown;

            // Enable Hot Tracking
            tree.HotTrack = true;
            tree.HotBackColor = Color.FromKnownColor(KnownColor.Highlight);
            tree.HotForeColor = Color.FromKnownColor(KnownColor.HighlightText);
            tree.AllowHotTrackWhenNotFocused = true;
        }

        public bool LabelEdit
        {
            set { tree.LabelEdit = value; }
            get { return tree.LabelEdit; }
        }

        /// <summary>
        /// Without this right, labels under the server root cannot be edited, the server subtree
        /// refuses drops, and nodes dragged out of it are copied rather than moved. Only the
        /// four-argument constructor sets it to true.
        /// </summary>
        public bool HasHdEditRight { get; set; }

        public TreeControl Tree { get { return tree; } }

        public ImageList ImageList { get { return tree.ImageList; } }

        public Node LocalNode { get; }

        public Node ServerNode { get; }

        public void SetServerQueries(List<IMultiHdQuery> queries)
        {
            ServerNode.Nodes.Clear();
            SetQueries(ServerNode, queries);
        }

        public void SetLocalQueries(List<IMultiHdQuery> queries)
        {
            LocalNode.Nodes.Clear();
            SetQueries(LocalNode, queries);
        }

        private void AddQuery(Node parentNode, IMultiHdQuery query)
        {
            SetQueries(parentNode, new List<IMultiHdQuery>() { query });
        }

        /// <summary>
        /// For each query, splits Group with Escaper.Unmerge and walks down one level per part,
        /// reusing the first child whose text equals that part or creating a folder for it, then
        /// adds a node holding query.Clone() at the deepest level. Sorting and expanding run once
        /// after all queries are placed; a null list adds nothing.
        /// </summary>
        private void SetQueries(Node parentNode, List<IMultiHdQuery> queries)
        {
            if (queries == null) return;
            foreach (IMultiHdQuery query in queries)
            {
                NodeCollection nodes = parentNode.Nodes;
                foreach (var groupPart in Escaper.Unmerge(query.Group))
                {
                    Node group = null;
                    foreach (Node g in nodes)
                    {
                        if (g.Text == groupPart)
                        {
                            group = g;
                            break;
                        }
                    }
                    if (group == null)
                    {
                        group = CreateGroupNode(groupPart);
                        nodes.Add(group);
                    }

                    nodes = group.Nodes;
                }
                Node queryNode = CreateQueryNode(query.Name, query.Clone());
                nodes.Add(queryNode);
            }
            Sort();
            tree.ExpandAll();
        }

        public List<IMultiHdQuery> GetServerQueries()
        {
            return BuildQueries(ServerNode);
        }

        public List<IMultiHdQuery> GetLocalQueries()
        {
            return BuildQueries(LocalNode);
        }

        /// <summary>
        /// Returns the query objects held in the node tags themselves, after overwriting their
        /// Group and Name to match the tree.
        /// </summary>
        private static List<IMultiHdQuery> BuildQueries(Node parentNode)
        {
            var multiEventQueries = new List<IMultiHdQuery>();
            var groups = new LinkedList<string>();
            BuildQueries(multiEventQueries, groups, parentNode.Nodes);
            return multiEventQueries;
        }

        /// <summary>
        /// Depth-first walk that uses groups as a stack of folder labels: entering a folder pushes
        /// its text and leaving pops it. A query node labeled Q inside folder A, inside which is
        /// folder B, gets Group = Escaper.Merge([A, B]) and Name = Q. Any node whose Tag is not a
        /// query is walked as a folder.
        /// </summary>
        private static void BuildQueries(List<IMultiHdQuery> multiEventQueries, LinkedList<string> groups, NodeCollection nodes)
        {
            foreach (Node node in nodes)
            {
                var query = node.Tag as IMultiHdQuery;
                if (query != null)
                {
                    query.Group = Escaper.Merge(groups);
                    query.Name = node.Text;
                    multiEventQueries.Add(query);
                }
                else
                {
                    groups.AddLast(node.Text);
                    BuildQueries(multiEventQueries, groups, node.Nodes);
                    groups.RemoveLast();
                }
            }
        }

        /// <summary>
        /// Collects query labels across the whole tree, both roots together, groups them by exact
        /// case-sensitive text and returns each label that occurs more than once a single time; for
        /// [a, b, a, a] the result is [a].
        /// </summary>
        public List<string> GetDuplicateQueryNames()
        {
            var queryNames = GetQueryNames(tree.Nodes);
            var grouped = queryNames.GroupBy(name => name)
                .Where(g => g.Count() > 1)
                .Select(y => y.Key)
                .ToList();
            return grouped;
        }

        /// <summary>
        /// Recurses through every level; folders are searched, but only nodes whose Tag is a query
        /// add their text.
        /// </summary>
        private static IEnumerable<string> GetQueryNames(NodeCollection nodes)
        {
            var names = new List<string>();
            foreach (Node node in nodes)
            {
                if (node.Tag is IMultiHdQuery)
                {
                    names.Add(node.Text);
                }
                names.AddRange(GetQueryNames(node.Nodes));
            }
            return names;
        }

        public List<Node> SortedSelectedNodes { get { return tree.SortedSelectedNodes; } }

        /// <summary>
        /// Reverses the list returned by SortedSelectedNodes in place before returning it.
        /// </summary>
        public List<Node> ReverseSortedSelectedNodes
        {
            get
            {
                var nodes = tree.SortedSelectedNodes;
                nodes.Reverse();
                return nodes;
            }
        }

        /// <summary>
        /// Swaps the source suffix on the local root label: with A shown, passing B turns label
        /// text T (A) into T (B). A null or empty source only strips the old suffix. The stored
        /// name is updated last so the next call strips the right suffix.
        /// </summary>
        public void SetLocalNodeSource(string source)
        {
            RemoveNodeSource(LocalNode, localNodeSourceName);
            SetNodeSource(LocalNode, source);
            localNodeSourceName = source;
        }

        public void SetServerNodeSource(string source)
        {
            RemoveNodeSource(ServerNode, serverNodeSourceName);
            SetNodeSource(ServerNode, source);
            serverNodeSourceName = source;
        }

        private static void SetNodeSource(Node node, string source)
        {
            if (!string.IsNullOrEmpty(source) && node != null)
                node.Text += GenerateNodeSourceSuffix(source);
        }

        private static string GenerateNodeSourceSuffix(string source)
        {
            return " (" + source + ")";
        }

        /// <summary>
        /// Strips the suffix by string replacement; nothing happens for a null or empty source or a
        /// null node.
        /// </summary>
        private static void RemoveNodeSource(Node node, string source)
        {
            if (!string.IsNullOrEmpty(source) && node != null)
                node.Text = node.Text.Replace(GenerateNodeSourceSuffix(source), string.Empty);
        }

        public static Node CreateGroupNode(string name)
        {
            return new Node(name, TreeImageList.Folder) { Tag = FolderTag };
        }

        public static Node CreateQueryNode(string name, IMultiHdQuery query)
        {
            return new Node(name, TreeImageList.Query) { Tag = query };
        }

        public static bool IsFolderNode(Node node)
        {
            return (node?.Tag as string) == FolderTag;
        }

        /// <summary>
        /// Walks up the Parent chain, so it is true for the server root and for every node beneath
        /// it.
        /// </summary>
        public bool IsServerNode(Node node)
        {
            if (node == null) return false;
            if (node == ServerNode) return true;
            return IsServerNode(node.Parent);
        }

        public static bool IsQueryNode(Node node)
        {
            return node?.Tag is IMultiHdQuery;
        }

        public bool IsRootNode(Node node)
        {
            return (node == LocalNode || node == ServerNode);
        }

        /// <summary>
        /// Clones the node and, when it holds a query, gives the clone the result of query.Clone()
        /// as its Tag instead of the original query.
        /// </summary>
        public static Node DeepClone(Node node)
        {
            var newNode = (Node)node.Clone();
            var existingQuery = node.Tag;
            var query = existingQuery as IMultiHdQuery;
            if (query != null)
                newNode.Tag = query.Clone();

            return newNode;
        }

        /// <summary>
        /// Formats NewFolderBaseName with 1, 2, 3 and so on and returns the first result that no
        /// direct child of node matches, ignoring case; if the names for 1 and 2 exist, the one for
        /// 3 is used. A null node returns the base name unformatted.
        /// </summary>
        private static string GetNextFolderName(Node node)
        {
            if (node == null) return Properties.Resources.NewFolderBaseName;
            string folderName;
            bool duplicate;
            int i = 1;
            do
            {
                duplicate = false;
                folderName = string.Format(Properties.Resources.NewFolderBaseName, i++);
                foreach (Node folder in node.Nodes)
                {
                    if (string.Compare(folder.Text, folderName, true) == 0)
                    {
                        duplicate = true;
                        break;
                    }
                }
            } while (duplicate);

            return folderName;
        }

        /// <summary>
        /// Unlike folder names, candidates are checked against query labels in the whole tree,
        /// ignoring case, so the new name is unique across both roots; node is used only for the
        /// null check.
        /// </summary>
        private string GetNextQueryName(Node node)
        {
            if (node == null) return Properties.Resources.NewQueryBaseName;
            string queryName;
            bool duplicate;
            int i = 1;
            var queryNames = GetQueryNames(tree.Nodes);
            do
            {
                duplicate = false;
                queryName = string.Format(Properties.Resources.NewQueryBaseName, i++);
                foreach (var name in queryNames)
                {
                    if (string.Compare(name, queryName, true) == 0)
                    {
                        duplicate = true;
                        break;
                    }
                }
            } while (duplicate);

            return queryName;
        }

        public static List<string> GetFolderNames(Node node)
        {
            var folderNames = new List<string>();
            foreach (Node childNode in node.Nodes)
            {
                if (IsFolderNode(childNode))
                    folderNames.Add(childNode.Text);
            }
            return folderNames;
        }

        public static List<string> GetQueryNames(Node node)
        {
            var queryNames = new List<string>();
            foreach (Node childNode in node.Nodes)
            {
                if (IsQueryNode(childNode))
                    queryNames.Add(childNode.Text);
            }
            return queryNames;
        }

        /// <summary>
        /// With nothing selected the node goes to the top level of the tree; otherwise it goes
        /// under the first selected node, or under that node's parent when a query is selected, so
        /// queries gain no children here. The node is then sorted into place, made the only
        /// selection and opened for label editing.
        /// </summary>
        private void Add(Node node)
        {
            if (tree.SelectedNodes.Count == 0)
            {
                tree.Nodes.Add(node);
            }
            else
            {
                var newParent = tree.SelectedNodes[0];
                if (IsQueryNode(newParent))
                    newParent = newParent.Parent;
                newParent.Nodes.Add(node);
            }

            node.Parent?.Expand();
            Sort();
            tree.Refresh();
            tree.ClearSelection();
            node.Select();

            node.BeginEdit();
        }

        public void AddFolderNode()
        {
            var node = CreateGroupNode(GetNextFolderName(tree.SelectedNode));
            Add(node);
        }

        public void AddQueryNode()
        {
            var queryName = GetNextQueryName(tree.SelectedNode);
            IMultiHdQuery multiHdQuery = QueryCreator.CreateMultiQuery(queryType, queryName, string.Empty);
            // A range whose StartTicks is not below StopTicks is skipped, so the query keeps the
            // range QueryCreator gave it. The range is read, changed and assigned back, which also
            // works when QueryRange is a value type.
            if (limitedRange.StartTicks < limitedRange.StopTicks)
            {
                QueryRange queryRange = multiHdQuery.Range;
                queryRange.Range = limitedRange;
                multiHdQuery.Range = queryRange;
            }
            var queryNode = CreateQueryNode(queryName, multiHdQuery);
            Add(queryNode);
        }

        /// <summary>
        /// Removes the selected nodes other than the two roots from the collection holding the
        /// first selected node, then moves the selection: to the node now at the first selected
        /// index, or to the last node if that index is past the end, else to the parent, else
        /// SelectionChanged reports null. Removing index 2 of five nodes leaves four and selects
        /// the new index 2.
        /// </summary>
        public void RemoveNodes()
        {
            if (tree.SelectedNodes.Count > 0)
            {
                int idx = tree.SelectedNodes[0].Index;
                NodeCollection collection = tree.SelectedNodes[0].ParentNodes;
                for (int i = tree.SelectedNodes.Count - 1; i >= 0; --i)
                {
                    Node selected = tree.SelectedNodes[i];
                    if (selected != ServerNode && selected != LocalNode)
                        collection.Remove(selected);
                }
                tree.ClearSelection();
                if (collection.Count > 0)
                {
                    collection[((idx < collection.Count) ? idx : collection.Count - 1)].Select();
                }
                else if (collection.ParentNode != null)
                {
                    collection.ParentNode.Select();
                }
                else
                {
                    SelectionChanged?.Invoke(null);
                }
            }
        }

        /// <summary>
        /// Layout is suspended while the whole tree is reordered so it is laid out once.
        /// </summary>
        public void Sort()
        {
            tree.SuspendLayout();
            Sort(tree.Nodes);
            tree.ResumeLayout();
        }

        /// <summary>
        /// Moves folder nodes ahead of all other nodes at each level, keeping the relative order
        /// within both groups; it is not alphabetical. The walk runs from the end: when a folder at
        /// i moves to the front, the i++ cancels the loop's --i, so the same index is read again
        /// and now holds the node that was at i - 1, while j limits the loop to one pass per node.
        /// For [Q1, F, Q2], Q2 stays, F moves to give [F, Q1, Q2], then Q1 is checked.
        /// </summary>
        private static void Sort(NodeCollection nodes)
        {
            for (int i = nodes.Count - 1, j = 0; i >= 0 && j < nodes.Count; --i, ++j)
            {
                var node = nodes[i];
                if (IsFolderNode(node))
                {
                    nodes.RemoveAt(i++);
                    nodes.Insert(0, node);
                }

                Sort(node.Nodes);
            }
        }

        public bool MultiSelect
        {
            get { return tree.SelectMode == SelectMode.Many; }
            set { tree.SelectMode = value ? SelectMode.Many : SelectMode.Single; }
        }

        /// <summary>
        /// Depth-first search that selects the first node whose tag equals the query by
        /// query.Equals and stops there; returns false if none matches.
        /// </summary>
        private static bool Select(NodeCollection nodes, IMultiHdQuery query)
        {
            foreach (Node node in nodes)
            {
                if (node.Tag != null && query.Equals(node.Tag as IMultiHdQuery))
                {
                    node.Select();
                    return true;
                }
                if (node.Nodes.Count > 0 && Select(node.Nodes, query))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A null value is ignored. A query that is not found is added as a clone under the local
        /// root and then searched for again by equality. The getter returns a query only when
        /// exactly one node is selected and it is a query node.
        /// </summary>
        public IMultiHdQuery SelectedQuery
        {
            set
            {
                if (value == null) return;
                tree.ClearSelection();
                if (!Select(tree.Nodes, value))
                {
                    AddQuery(LocalNode, value.Clone());
                    Select(tree.Nodes, value);
                }
            }
            get
            {
                return tree.SelectedNodes.Count == 1 ? tree.SelectedNodes[0].Tag as IMultiHdQuery : null;
            }
        }

        public Node SelectedNode
        {
            get
            {
                return tree.SelectedNode;
            }
        }

        public int SelectedNodeCount
        {
            get
            {
                return tree.SelectedNodes.Count;
            }
        }

        /// <summary>
        /// True if either root is among the selected nodes.
        /// </summary>
        public bool IsRootSelected()
        {
            foreach (Node node in tree.SelectedNodes)
            {
                if (node == ServerNode)
                    return true;
                if (node == LocalNode)
                    return true;
            }
            return false;
        }

        public bool IsServerRootSelected()
        {
            foreach (Node node in tree.SelectedNodes)
            {
                if (node == ServerNode)
                    return true;
            }
            return false;
        }

        public event Action<IMultiHdQuery> SelectionChanged;

        /// <summary>
        /// Reports the single selected query, or null when the selection is empty, holds several
        /// nodes, or is a folder or root.
        /// </summary>
        private void tree_AfterSelectionChanged(object sender, EventArgs e)
        {
            SelectionChanged?.Invoke(tree.SelectedNodes.Count == 1 ? tree.SelectedNodes[0].Tag as IMultiHdQuery : null);
        }

        /// <summary>
        /// Root labels are never editable, and without HasHdEditRight nothing under the server root
        /// is.
        /// </summary>
        private void Tree_OnBeforeLabelEdit(TreeControl tc, LabelEditEventArgs e)
        {
            if (IsRootNode(e.Node))
            {
                e.Cancel = true;
            }
            if (!HasHdEditRight && IsServerNode(e.Node))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Raised for key presses on the inner tree, passing the tree as sender.
        /// </summary>
        public event Action<object, KeyEventArgs> KeyDown;

        private void Tree_OnKeyDown(object sender, KeyEventArgs e)
        {
            KeyDown?.Invoke(sender, e);
        }

        public void Select(List<Node> nodes)
        {
            tree.SuspendLayout();
            foreach (var node in nodes)
            {
                node.Select();
            }
            tree.ResumeLayout();
        }

        /// <summary>
        /// Selects every node in the collection that holds node, the node itself included.
        /// </summary>
        public static void SelectNodesOnSameLevel(Node node)
        {
            if (node == null)
                return;
            foreach (Node sibling in node.ParentNodes)
            {
                sibling.Select();
            }
        }

        /// <summary>
        /// Forwarded to the inner tree because the drag and drop handlers are wired on the tree,
        /// not on this control.
        /// </summary>
        public override bool AllowDrop
        {
            get { return tree.AllowDrop; }
            set { tree.AllowDrop = value; }
        }

        /// <summary>
        /// Builds the drag data from the selected nodes minus the roots, ordered by on-screen top
        /// so they drop in display order, then runs its own DoDragDrop with that list and cancels
        /// the tree's built-in drag.
        /// </summary>
        private void tree_NodeDrag(TreeControl tc, StartDragEventArgs e)
        {
            var nodes = new List<Node>();
            foreach (Node node in tree.SelectedNodes)
            {
                if (node != ServerNode && node != LocalNode)
                {
                    nodes.Add(node);
                }
            }

            nodes.Sort((x, y) => x.Bounds.Top.CompareTo(y.Bounds.Top));

            tree.DoDragDrop(nodes, DragDropEffects.Move);
            e.Cancel = true;
        }

        /// <summary>
        /// True when n1 is a strict ancestor of n2, found by walking n2's Parent chain to the top.
        /// </summary>
        private static bool HasAncestor(Node n1, Node n2)
        {
            if (n2.Parent == null) return false;
            if (n2.Parent == n1) return true;
            return HasAncestor(n1, n2.Parent);
        }

        /// <summary>
        /// The drop is refused unless the data is a non-empty node list and the row under the
        /// cursor is a node that is not itself dragged, not inside a dragged node (which would put
        /// a node beneath itself), and not under the server root without HasHdEditRight.
        /// </summary>
        private void tree_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;

            var nodes = e.Data.GetData(typeof(List<Node>)) as List<Node>;

            if (nodes == null || nodes.Count == 0) return;

            var loc = tree.PointToClient(new Point(e.X, e.Y));
            var target = tree.GetNodeAt(loc.Y);

            if (target == null) return;
            if (nodes.Contains(target)) return;

            foreach (var node in nodes)
            {
                if (HasAncestor(node, target)) return;
            }

            if (!HasHdEditRight && IsServerNode(target)) return;


            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Dragged nodes are taken out of the collection holding the first of them, except that
        /// without HasHdEditRight nodes from the server root are deep-cloned and left in place. The
        /// list is then put at the top level when no row is under the cursor, appended into a root
        /// or folder target, or inserted beside a query target: after it when the first dragged
        /// node's top is above the target's, before it otherwise. Folders are then sorted to the
        /// front and the dropped nodes selected.
        /// </summary>
        private void tree_DragDrop(object sender, DragEventArgs e)
        {
            var nodes = e.Data.GetData(typeof(List<Node>)) as List<Node>;

            if (nodes == null || nodes.Count == 0) return;

            var loc = tree.PointToClient(new Point(e.X, e.Y));
            var target = tree.GetNodeAt(loc.Y);
            var originalParent = nodes[0].ParentNodes;

            if (HasHdEditRight || !IsServerNode(nodes[0]))
            {
                foreach (var node in nodes)
                {
                    originalParent.Remove(node);
                }
            }
            else
            {
                for (int i = 0; i < nodes.Count; ++i)
                {
                    nodes[i] = DeepClone(nodes[i]);
                }
            }

            if (target == null)
            {
                foreach (var node in nodes)
                {
                    tree.Nodes.Add(node);
                }
            }
            else if (IsRootNode(target) || IsFolderNode(target))
            {
                if (HasHdEditRight || !IsServerNode(target))
                {
                    foreach (var node in nodes)
                    {
                        target.Nodes.Add(node);
                    }
                }
            }
            else
            {
                if (!HasHdEditRight && IsServerNode(target)) return;

                var parent = target.ParentNodes;
                var i1 = parent.IndexOf(target);
                var top1 = nodes[0].Bounds.Top;
                var top2 = target.Bounds.Top;

                if (top1 < top2)
                {
                    // Inserting from the last node to the first at one index keeps list order: for
                    // [a, b] at index 3, b goes in first and a then pushes it to 4. Math.Min keeps
                    // the index within the collection.
                    for (int i = nodes.Count - 1; i >= 0; --i)
                    {
                        parent.Insert(Math.Min(parent.Count, i1 + 1), nodes[i]);
                    }
                }
                else
                {
                    for (int i = nodes.Count - 1; i >= 0; --i)
                    {
                        parent.Insert(Math.Min(parent.Count, i1), nodes[i]);
                    }
                }
            }

            Sort();

            tree.ClearSelection();
            foreach (var node in nodes)
            {
                node.Select();
            }
        }

        /// <summary>
        /// The designer turns off expand on double-click, so a double-click on a row starts
        /// renaming it instead.
        /// </summary>
        private void tree_DoubleClick(object sender, EventArgs e)
        {
            tree.GetNodeAt(tree.PointToClient(Cursor.Position))?.BeginEdit();
        }
    }
}
