/*
 * Lazily walks a TreeControl's nodes depth-first, each parent before its children. The public
 * extension methods read the root collection and pass it to private recursive helpers. The checked
 * variant yields only Checked nodes. It descends only below nodes that are not Unchecked.
 */
using System.Collections.Generic;
using Crownwood.DotNetMagic.Controls;

namespace cytaRio.QuadaRo.Controls.Tree
{
    public static class TreeExtensions // ReSharper disable once InconsistentNaming
    {
        public static IEnumerable<Node> EnumerateNodes(this TreeControl tree)
        {
            NodeCollection nodes = tree.Nodes;
            // Because this is an iterator, nothing here runs until enumeration starts, including
            // the Nodes read; an empty root collection yields no nodes.
            if (nodes.Count == 0)
                yield break;
		
            foreach (Node n in EnumerateNodes(nodes))
                yield return n;
        }

        /// <summary>
        /// Enumerate nodes of TreeControl (lazy).
        /// </summary>
        private static IEnumerable<Node> EnumerateNodes(NodeCollection nodes)
        {
            foreach (Node node in nodes)
            {
                // The parent is yielded before its subtree: roots A (child B) and C produce A, B,
                // C.
                yield return node;

                if (node.Nodes.Count > 0)
                {
                    // Each nested level adds one more iterator to the chain that every yielded
                    // node passes through.
                    foreach (Node n in EnumerateNodes(node.Nodes))
                        yield return n;
                }
            }
        }

        /// <summary>
        /// Enumerate checked nodes of TreeControl with checkboxes (lazy).
        /// </summary>
        public static IEnumerable<Node> EnumerateCheckedNodes(this TreeControl tree)
        {
            NodeCollection nodes = tree.Nodes;
            if (nodes.Count == 0)
                yield break;

            foreach (Node n in EnumerateCheckedNodes(nodes))
                yield return n;
        }

        /// <summary>
        /// Enumerate checked nodes of TreeControl with checkboxes (lazy).
        /// </summary>
        private static IEnumerable<Node> EnumerateCheckedNodes(NodeCollection nodes)
        {
            foreach (Node node in nodes)
            {
                if(node.CheckState == CheckState.Checked)
                    yield return node;

                // An Unchecked node hides its whole subtree, while Checked and any other state are
                // searched further.
                if (node.CheckState != CheckState.Unchecked && node.Nodes.Count > 0)
                {
                    foreach (Node n in EnumerateCheckedNodes(node.Nodes))
                        yield return n;
                }
            }
        }
    }
}
