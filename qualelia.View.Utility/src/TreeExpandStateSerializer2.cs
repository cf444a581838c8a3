using System.Collections.Generic;

using Crownwood.DotNetMagic.Controls;

namespace qualelia.View.Utility
{
    /// <summary>
    /// Keeps the expand state of tree nodes by their path below the saved nodes, to give it to copies
    /// of them (pasted elsewhere, maybe renamed).
    /// </summary>
    public class TreeExpandStateSerializer2
    {
        private const char Separator = '\\';
        private readonly Dictionary<string, bool> states = new Dictionary<string, bool>();
        private string parentPath = "";

        public void SaveStates(IEnumerable<Node> nodes)
        {
            states.Clear();
            foreach (var n in nodes)
                Save(n, n.Text);
        }

        private void Save(Node node, string path)
        {
            states[path] = node.Expanded;
            foreach (Node child in node.Nodes)
                Save(child, path + Separator + child.Text);
        }

        /// <summary>
        /// A saved top node got another name.
        /// </summary>
        public void ReplaceEntryName(string oldName, string newName)
        {
            var renamed = new Dictionary<string, bool>();
            foreach (var p in states)
            {
                string key = p.Key == oldName ? newName : p.Key.StartsWith(oldName + Separator) ? newName + p.Key.Substring(oldName.Length) : p.Key;
                renamed[key] = p.Value;
            }
            states.Clear();
            foreach (var p in renamed)
                states[p.Key] = p.Value;
        }

        /// <summary>
        /// The path of the node the copies now hang below.
        /// </summary>
        public void ReplaceParentPaths(string newParentPath)
        {
            parentPath = newParentPath ?? "";
        }

        public string ParentPath => parentPath;

        public void RestoreStates(IEnumerable<Node> nodes)
        {
            foreach (var n in nodes)
                Restore(n, n.Text);
        }

        private void Restore(Node node, string path)
        {
            foreach (Node child in node.Nodes)
                Restore(child, path + Separator + child.Text);
            if (states.TryGetValue(path, out bool expanded))
                node.Expanded = expanded;
        }
    }
}
