// Stand-in for Crownwood DotNetMagic's tree enums, event arguments and delegates
// (Crownwood.DotNetMagic.Controls), over Windows Forms.
using System;

namespace Crownwood.DotNetMagic.Controls
{
    public enum TreeBorderStyle { None, Solid, Theme }

    /// <summary>How many nodes a tree lets the user select; the other names are aliases.</summary>
    public enum SelectMode { Single, Multiple, SingleNode = Single, Multi = Multiple, Many = Multiple }

    /// <summary>Whether a tree shows check boxes.</summary>
    public enum CheckStates { None, TwoStateCheck }

    /// <summary>Whether one node shows its check box.</summary>
    public enum NodeCheckStates { ShowCheckbox, Hidden }

    public enum CheckState { Unchecked, Checked, Mixed }

    public enum ClickExpandAction { None }

    public enum VisualAppearance { MultiDocument }

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(Node node) { Node = node; }
        public Node Node { get; }
    }

    public class CancelNodeEventArgs : NodeEventArgs
    {
        public CancelNodeEventArgs(Node node) : base(node) { }
        public bool Cancel { get; set; }
    }

    public class StartDragEventArgs : CancelNodeEventArgs
    {
        public StartDragEventArgs(Node node) : base(node) { }
    }

    public class LabelEditEventArgs : CancelNodeEventArgs
    {
        public LabelEditEventArgs(Node node, string label) : base(node) { Label = label; }
        public string Label { get; }
    }

    public delegate void NodeEventHandler(TreeControl tc, NodeEventArgs e);
    public delegate void CancelNodeEventHandler(TreeControl tc, CancelNodeEventArgs e);
    public delegate void StartDragEventHandler(TreeControl tc, StartDragEventArgs e);
    public delegate void LabelEditEventHandler(TreeControl tc, LabelEditEventArgs e);
    public delegate void PreProcessDialogKeyHandler(System.Windows.Forms.Keys basicKey, bool shiftKey, bool controlKey, ref bool handled);
}
