using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.LiveData.Stub;

namespace qualelia.ClientHost
{
    /// <summary>
    /// The host's channel tree (CreateChannelTree): the live channels and inSpectra modules that the
    /// filter lets through, then the special nodes a view adds; a node is dragged as a ChannelDragObject.
    /// The HD views make their own HD signal tree.
    /// </summary>
    public class LiveChannelTree : IChannelTree
    {
        private readonly TreeView tree = new TreeView { HideSelection = false };
        private readonly LiveDataProvider provider;
        private readonly List<TreeNode> specialNodes = new List<TreeNode>();
        private ChannelTreeFilter filter;

        public LiveChannelTree(LiveDataProvider provider)
        {
            this.provider = provider;
            tree.AfterSelect += (s, e) =>
            {
                AfterSelect?.Invoke(this, (string)e.Node.Tag);
                AfterSelectionChanged?.Invoke(this, EventArgs.Empty);
            };
            tree.NodeMouseDoubleClick += (s, e) => DoubleClick?.Invoke(this, (string)e.Node.Tag);
            tree.ItemDrag += (s, e) =>
            {
                if (AllowDrag)
                    tree.DoDragDrop(new ChannelDragObject((string)((TreeNode)e.Item).Tag), DragDropEffects.Copy);
            };
            Fill();
        }

        public Control Control => tree;

        public bool AllowDrag { get; set; }

        /// <summary>None shows all channels; else the analog, digital and inSpectra ones it names.</summary>
        public ChannelTreeFilter Filter
        {
            get => filter;
            set { filter = value; Fill(); }
        }

        // Selection is single: a tree view selects one node.
        public bool MultiSelect { get; set; }

        public string SelectedChannel
        {
            get => tree.SelectedNode?.Tag as string;
            set => tree.SelectedNode = tree.Nodes.Cast<TreeNode>().FirstOrDefault(n => (string)n.Tag == value);
        }

        public string[] GetSelectedChannels() => SelectedChannel == null ? new string[0] : new[] { SelectedChannel };

        public void SelectChannels(string[] channels) => SelectedChannel = channels?.FirstOrDefault();

        public string AddSpecialNode(string text, Image image)
        {
            var node = new TreeNode(text) { Tag = "special:" + (specialNodes.Count + 1) };
            specialNodes.Add(node);
            tree.Nodes.Add(node);
            return (string)node.Tag;
        }

        public event ChannelNodeEventHandler AfterSelect;
        public event EventHandler AfterSelectionChanged;
        public event ChannelNodeEventHandler DoubleClick;

        private bool Shows(ChannelTreeFilter kind) => filter == ChannelTreeFilter.None || (filter & kind) != 0;

        private void Fill()
        {
            tree.Nodes.Clear();
            var channels = provider.Channels.Where(c => Shows(c.Digital ? ChannelTreeFilter.Digital : ChannelTreeFilter.Analog)).Cast<IChannel2>();
            if (Shows(ChannelTreeFilter.Inspectra))
                channels = channels.Concat(provider.InspectraChannels);
            foreach (IChannel2 c in channels)
                tree.Nodes.Add(new TreeNode(c.Name + " (" + c.IdString + ")") { Tag = c.IdString });
            tree.Nodes.AddRange(specialNodes.ToArray());
        }
    }
}
