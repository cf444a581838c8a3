// Stand-in for Crownwood DotNetMagic's Node and NodeCollection (Crownwood.DotNetMagic.Controls):
// a Node is a Windows Forms TreeNode; a NodeCollection holds every child, hidden ones included,
// and keeps the TreeNodeCollection it shows in (of a TreeControl or a Node) in step.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Controls
{
    /// <summary>A tree node: a Windows Forms TreeNode.</summary>
    public class Node : TreeNode
    {
        private CheckState checkState;
        private bool visible = true;
        private bool expanded;
        private Image image;
        internal NodeCollection owner;
        internal bool syncing, marked;
        internal Color savedBack, savedFore;

        public Node() { Nodes = new NodeCollection(this); }
        public Node(string text) : base(text) { Nodes = new NodeCollection(this); }
        public Node(string text, int imageIndex) : base(text, imageIndex, imageIndex) { Nodes = new NodeCollection(this); }

        public new NodeCollection Nodes { get; }

        public new Node Parent => owner?.ParentNode;

        /// <summary>The collection that holds this node.</summary>
        public NodeCollection ParentNodes => owner;

        public new int Index => owner == null ? -1 : owner.IndexOf(this);

        internal TreeControl Tree => owner?.Tree;

        public object Key { get; set; }

        public string Tooltip { get => ToolTipText; set => ToolTipText = value; }

        public NodeCheckStates CheckStates { get; set; }

        public Image Image
        {
            get => image;
            set { image = value; Tree?.ShowImage(this); }
        }

        public bool Visible
        {
            get => visible;
            set { if (visible != value) { visible = value; owner?.ShowOrHide(this); } }
        }

        public bool Expanded
        {
            get => TreeView != null ? IsExpanded : expanded;
            set { expanded = value; if (TreeView != null) { if (value) base.Expand(); else base.Collapse(); } }
        }

        public new void Expand() => Expanded = true;

        public new void Collapse() => Expanded = false;

        public CheckState CheckState
        {
            get => checkState;
            set
            {
                if (checkState == value)
                    return;
                TreeControl tree = Tree;
                if (tree != null && !tree.RaiseBeforeCheck(this))
                    return;
                checkState = value;
                ShowCheck();
                tree?.RaiseAfterCheck(this);
            }
        }

        public new bool Checked
        {
            get => checkState == CheckState.Checked;
            set => CheckState = value ? CheckState.Checked : CheckState.Unchecked;
        }

        /// <summary>Adds this node to its tree's selection.</summary>
        public void Select() => Tree?.SelectNode(this, true);

        public void Deselect() => Tree?.DeselectNode(this);

        public new void Remove() => owner?.Remove(this);

        /// <summary>A deep copy, children included.</summary>
        public override object Clone()
        {
            Node n = new Node(Text, ImageIndex)
            {
                SelectedImageIndex = SelectedImageIndex, Tag = Tag, Key = Key, ToolTipText = ToolTipText,
                Name = Name, NodeFont = NodeFont, ForeColor = marked ? savedFore : ForeColor, BackColor = marked ? savedBack : BackColor,
                CheckStates = CheckStates, image = image, checkState = checkState, visible = visible, expanded = Expanded
            };
            if (!string.IsNullOrEmpty(ImageKey))
                n.ImageKey = n.SelectedImageKey = ImageKey;
            n.ShowCheck();
            foreach (Node child in Nodes)
                n.Nodes.Add((Node)child.Clone());
            return n;
        }

        /// <summary>Shows the check state in the TreeNode's box (Mixed shows empty).</summary>
        internal void ShowCheck()
        {
            syncing = true;
            base.Checked = checkState == CheckState.Checked;
            syncing = false;
        }

        internal void SetCheckFromView() => checkState = base.Checked ? CheckState.Checked : CheckState.Unchecked;

        /// <summary>Called once the node shows in a tree: applies its image and expansion, children too.</summary>
        internal void Attached(TreeControl tree)
        {
            tree.ShowImage(this);
            foreach (Node child in Nodes)
                if (child.visible)
                    child.Attached(tree);
            if (expanded)
                base.Expand();
        }

        /// <summary>Called before the node leaves the tree: keeps its expansion.</summary>
        internal void Detaching()
        {
            if (TreeView != null)
                expanded = IsExpanded;
            foreach (Node child in Nodes)
                child.Detaching();
        }
    }

    /// <summary>The nodes of a tree or of a node.</summary>
    public class NodeCollection : Collection<Node>
    {
        private readonly TreeControl tree;

        public NodeCollection() { }
        internal NodeCollection(Node parent) { ParentNode = parent; }
        internal NodeCollection(TreeControl tree) { this.tree = tree; }

        /// <summary>The node that owns this collection; null for a tree's roots.</summary>
        public Node ParentNode { get; }

        internal TreeControl Tree => tree ?? ParentNode?.Tree;

        /// <summary>Whether the node shows in this collection's Windows Forms collection.</summary>
        private bool InView(Node item) => tree != null
            ? item.TreeView == tree && ((TreeNode)item).Parent == null
            : ParentNode != null && ((TreeNode)item).Parent == ParentNode;

        /// <summary>The Windows Forms collection the visible nodes show in.</summary>
        private TreeNodeCollection View => tree != null ? ((TreeView)tree).Nodes : ((TreeNode)ParentNode)?.Nodes;

        protected override void InsertItem(int index, Node item)
        {
            if (item.owner != null)
            {
                if (item.owner == this && IndexOf(item) < index)
                    index--;
                item.owner.Remove(item);
            }
            base.InsertItem(index, item);
            item.owner = this;
            if (item.Visible)
                Show(index, item);
        }

        protected override void RemoveItem(int index)
        {
            Node item = this[index];
            Hide(item);
            item.owner = null;
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, Node item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            TreeControl t = Tree;
            foreach (Node item in this)
            {
                t?.Forget(item);
                item.Detaching();
                item.owner = null;
            }
            t?.BeginChange();
            View?.Clear();
            t?.EndChange();
            base.ClearItems();
        }

        internal void ShowOrHide(Node item)
        {
            if (item.Visible)
                Show(IndexOf(item), item);
            else
                Hide(item);
        }

        private void Show(int index, Node item)
        {
            TreeNodeCollection view = View;
            if (view == null || InView(item))
                return;
            TreeControl t = Tree;
            t?.BeginChange();
            if (index == Count - 1)
                view.Add(item);
            else
            {
                int at = 0;
                for (int i = 0; i < index; i++)
                    if (this[i].Visible)
                        at++;
                view.Insert(at, item);
            }
            if (t != null && item.TreeView == t)
                item.Attached(t);
            t?.EndChange();
        }

        private void Hide(Node item)
        {
            TreeNodeCollection view = View;
            if (view == null || !InView(item))
                return;
            TreeControl t = Tree;
            bool lost = t != null && t.Forget(item) && t.SelectedNode == null;
            t?.BeginChange();
            item.Detaching();
            view.Remove(item);
            t?.EndChange();
            if (lost)
                t.RaiseSelectionLost();
        }
    }
}
