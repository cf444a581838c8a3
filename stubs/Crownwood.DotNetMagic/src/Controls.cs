// Stand-in for Crownwood DotNetMagic's tree types (Crownwood.DotNetMagic.Controls), over Windows Forms.
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Controls
{
    public enum TreeBorderStyle { None, Solid, Theme }

    /// <summary>A tree node: a Windows Forms TreeNode.</summary>
    public class Node : TreeNode
    {
        public Node() { }
        public Node(string text) : base(text) { }
    }

    /// <summary>The nodes of a tree or of a node.</summary>
    public class NodeCollection : System.Collections.ObjectModel.Collection<Node>
    {
    }
}
