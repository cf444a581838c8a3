// Stand-in for Crownwood DotNetMagic's TreeControl (Crownwood.DotNetMagic.Controls): a Windows Forms
// TreeView that holds Nodes in a NodeCollection, keeps a (multi-)selection of its own, and raises
// the Crownwood events (AfterSelect, AfterSelectionChanged, BeforeCheck/AfterCheck, NodeDrag,
// BeforeLabelEdit, ShowContextMenuNode, PreProcessDialogKey).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Controls
{
    public class TreeControl : TreeView
    {
        private readonly List<Node> selected = new List<Node>();
        private TreeBorderStyle borderStyle = TreeBorderStyle.Theme;
        private CheckStates checkStates;
        private int changing;
        private Node held, pending;

        public TreeControl()
        {
            Nodes = new NodeCollection(this);
            HideSelection = false;
            ShowNodeToolTips = true;
        }

        public new NodeCollection Nodes { get; }

        public new event NodeEventHandler AfterSelect;
        public event EventHandler AfterSelectionChanged;
        public new event CancelNodeEventHandler BeforeCheck;
        public new event NodeEventHandler AfterCheck;
        public event StartDragEventHandler NodeDrag;
        public new event LabelEditEventHandler BeforeLabelEdit;
        public event CancelNodeEventHandler ShowContextMenuNode;
        public event PreProcessDialogKeyHandler PreProcessDialogKey;

        public SelectMode SelectMode { get; set; }

        /// <summary>In multi-select, a new node from another level replaces the selection.</summary>
        public bool SelectSameLevel { get; set; }

        public new TreeBorderStyle BorderStyle
        {
            get => borderStyle;
            set
            {
                borderStyle = value;
                base.BorderStyle = value == TreeBorderStyle.None ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public CheckStates CheckStates
        {
            get => checkStates;
            set { checkStates = value; CheckBoxes = value != CheckStates.None; }
        }

        public bool HotTrack { get => HotTracking; set => HotTracking = value; }

        public bool Infotips { get => ShowNodeToolTips; set => ShowNodeToolTips = value; }

        public ContextMenuStrip ContextMenuNode { get; set; }
        public ContextMenuStrip ContextMenuSpace { get; set; }

        // Look of the Crownwood tree; kept, the TreeView draws in its own way.
        public Edges BorderIndent { get; } = new Edges();
        public bool AutoEdit { get; set; }
        public ClickExpandAction DoubleClickExpand { get; set; }
        public Node FocusNode { get; set; }
        public object HideLineNodes { get; set; }
        public Color HotBackColor { get; set; }
        public Color HotForeColor { get; set; }
        public bool AllowHotTrackWhenNotFocused { get; set; }
        public Color SelectedNoFocusBackColor { get; set; }
        public bool SelectOnGotFocus { get; set; }

        /// <summary>The first selected node; setting it makes it the only one.</summary>
        public new Node SelectedNode
        {
            get => selected.Count == 0 ? null : selected[0];
            set
            {
                if (value == null)
                    ClearSelection();
                else
                    SelectNode(value, false);
            }
        }

        public List<Node> SelectedNodes => new List<Node>(selected);

        /// <summary>The selected nodes in tree order.</summary>
        public List<Node> SortedSelectedNodes => All(Nodes).Where(selected.Contains).ToList();

        public void ClearSelection()
        {
            foreach (Node n in selected.ToList())
                DeselectQuietly(n);
        }

        public new Node GetNodeAt(Point pt) => base.GetNodeAt(pt) as Node;

        public new Node GetNodeAt(int x, int y) => base.GetNodeAt(x, y) as Node;

        /// <summary>The node on the row at y, wherever x is.</summary>
        public Node GetNodeAt(int y)
        {
            for (TreeNode n = TopNode; n != null && n.Bounds.Top <= y; n = n.NextVisibleNode)
                if (y < n.Bounds.Bottom)
                    return n as Node;
            return null;
        }

        /// <summary>Selects a node; with add in multi-select mode the others stay selected.</summary>
        internal void SelectNode(Node node, bool add)
        {
            bool multi = SelectMode == SelectMode.Multiple;
            if (!add || !multi || (SelectSameLevel && selected.Count > 0 && selected[0].ParentNodes != node.ParentNodes))
                foreach (Node n in selected.Where(n => n != node).ToList())
                    DeselectQuietly(n);
            if (!selected.Contains(node))
                selected.Add(node);
            if (node.TreeView == this && base.SelectedNode != node)
                SetViewSelection(node);
            // The TreeView draws its own selected node; the other selected ones are coloured here.
            foreach (Node n in selected)
                Mark(n, n != base.SelectedNode);
            AfterSelect?.Invoke(this, new NodeEventArgs(node));
            AfterSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void DeselectNode(Node node)
        {
            if (DeselectQuietly(node))
                AfterSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool DeselectQuietly(Node node)
        {
            if (!selected.Remove(node))
                return false;
            Mark(node, false);
            if (base.SelectedNode == node)
                SetViewSelection(null);
            return true;
        }

        private void SetViewSelection(Node node)
        {
            BeginChange();
            base.SelectedNode = node;
            EndChange();
        }

        /// <summary>Drops a node that leaves the tree, and its children, from the selection.</summary>
        internal bool Forget(Node node)
        {
            bool dropped = DeselectQuietly(node);
            foreach (Node child in node.Nodes)
                dropped |= Forget(child);
            return dropped;
        }

        /// <summary>Tells that the selection went away with a removed node.</summary>
        internal void RaiseSelectionLost()
        {
            AfterSelect?.Invoke(this, new NodeEventArgs(null));
            AfterSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Draws a node in the highlight colours or in its own.</summary>
        private static void Mark(Node n, bool on)
        {
            if (on == n.marked)
                return;
            n.marked = on;
            if (on)
            {
                n.savedBack = n.BackColor;
                n.savedFore = n.ForeColor;
                n.BackColor = SystemColors.Highlight;
                n.ForeColor = SystemColors.HighlightText;
            }
            else
            {
                n.BackColor = n.savedBack;
                n.ForeColor = n.savedFore;
            }
        }

        private static IEnumerable<Node> All(NodeCollection nodes)
        {
            foreach (Node n in nodes)
            {
                yield return n;
                foreach (Node c in All(n.Nodes))
                    yield return c;
            }
        }

        // While the stand-in itself changes the TreeView, its select/check events are not the user's.
        internal void BeginChange() => changing++;
        internal void EndChange() => changing--;

        /// <summary>Shows a node's Image through the tree's ImageList (made when there is none).</summary>
        internal void ShowImage(Node n)
        {
            if (n.Image == null || n.TreeView != this)
                return;
            if (ImageList == null)
                ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
            string key = "img" + RuntimeHelpers.GetHashCode(n.Image);
            if (!ImageList.Images.ContainsKey(key))
                ImageList.Images.Add(key, n.Image);
            n.ImageKey = n.SelectedImageKey = key;
        }

        internal bool RaiseBeforeCheck(Node n)
        {
            CancelNodeEventArgs e = new CancelNodeEventArgs(n);
            BeforeCheck?.Invoke(this, e);
            return !e.Cancel;
        }

        internal void RaiseAfterCheck(Node n) => AfterCheck?.Invoke(this, new NodeEventArgs(n));

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            base.OnBeforeSelect(e);
            if (changing == 0 && e.Node != null && e.Node == held)
                e.Cancel = true;
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            // Unknown: the TreeView's own doing (e.g. on showing), not the user's.
            if (changing == 0 && e.Action != TreeViewAction.Unknown && e.Node is Node n)
                SelectByUser(n);
        }

        /// <summary>Ctrl adds a node, Shift the visible rows from the last selected node to it.</summary>
        private void SelectByUser(Node n)
        {
            bool multi = SelectMode == SelectMode.Multiple;
            if (multi && (ModifierKeys & Keys.Shift) != 0 && selected.Count > 0 && selected[selected.Count - 1].TreeView == this)
            {
                int a = selected[selected.Count - 1].Bounds.Top, b = n.Bounds.Top;
                for (TreeNode t = TopNode; t != null; t = t.NextVisibleNode)
                    if (t is Node m && t.Bounds.Top >= Math.Min(a, b) && t.Bounds.Top <= Math.Max(a, b) && !selected.Contains(m))
                        selected.Add(m);
                SelectNode(n, true);
            }
            else
                SelectNode(n, multi && (ModifierKeys & Keys.Control) != 0);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Node n = GetNodeAt(e.Location);
            held = pending = null;
            bool multi = SelectMode == SelectMode.Multiple, ctrl = (ModifierKeys & Keys.Control) != 0;
            if (e.Button == MouseButtons.Left && n != null)
            {
                // Ctrl+click takes a node out of a multi-selection.
                if (multi && ctrl && selected.Contains(n))
                {
                    held = n;
                    DeselectNode(n);
                }
                // A press on one of several selected nodes keeps them for a drag; a click selects it alone.
                else if (multi && !ctrl && (ModifierKeys & Keys.Shift) == 0 && selected.Count > 1 && selected.Contains(n))
                    held = pending = n;
                // The TreeView raises no select event for its own selected node.
                else if (n == base.SelectedNode && !selected.Contains(n))
                    SelectByUser(n);
            }
            // A right press selects its node, so the MouseUp handlers that build a menu find it selected.
            else if (e.Button == MouseButtons.Right && n != null && !selected.Contains(n))
                SelectNode(n, false);
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (pending != null && e.Button == MouseButtons.Left)
                SelectNode(pending, false);
            held = pending = null;
            if (e.Button != MouseButtons.Right)
                return;
            Node n = GetNodeAt(e.Location);
            if (n == null)
            {
                ContextMenuSpace?.Show(this, e.Location);
                return;
            }
            if (!selected.Contains(n))
                SelectNode(n, false);
            if (ContextMenuNode == null)
                return;
            CancelNodeEventArgs args = new CancelNodeEventArgs(n);
            ShowContextMenuNode?.Invoke(this, args);
            if (!args.Cancel)
                ContextMenuNode.Show(this, e.Location);
        }

        protected override void OnBeforeCheck(TreeViewCancelEventArgs e)
        {
            base.OnBeforeCheck(e);
            if (e.Node is Node n && !n.syncing && changing == 0 && !RaiseBeforeCheck(n))
                e.Cancel = true;
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            if (e.Node is Node n && !n.syncing && changing == 0)
            {
                n.SetCheckFromView();
                RaiseAfterCheck(n);
            }
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            // The pressed node; the TreeView names its own selected one while a multi-selection is kept.
            Node n = pending ?? e.Item as Node;
            pending = null;
            if (n != null)
                NodeDrag?.Invoke(this, new StartDragEventArgs(n));
        }

        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnBeforeLabelEdit(e);
            LabelEditEventArgs args = new LabelEditEventArgs(e.Node as Node, e.Label);
            BeforeLabelEdit?.Invoke(this, args);
            e.CancelEdit |= args.Cancel;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool handled = false;
            PreProcessDialogKey?.Invoke(keyData & Keys.KeyCode, (keyData & Keys.Shift) != 0, (keyData & Keys.Control) != 0, ref handled);
            return handled || base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
