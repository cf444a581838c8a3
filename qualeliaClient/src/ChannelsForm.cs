using System.Linq;
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.LiveData.Stub;

namespace qualelia.ClientHost
{
    /// <summary>
    /// View > Channels: the live channels (inSpectra ones too) above the HD signal tree; either is
    /// dragged into a view as a ChannelDragObject.
    /// </summary>
    public class ChannelsForm : Form
    {
        public ChannelsForm(ViewHost host)
        {
            Text = "Channels";
            var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            var live = new TreeView { Dock = DockStyle.Fill };
            if (host.DataProvider is LiveDataProvider provider)
                foreach (IChannel2 c in provider.Channels.Cast<IChannel2>().Concat(provider.InspectraChannels))
                    live.Nodes.Add(new TreeNode(c.Name + " (" + c.IdString + ")") { Tag = c.IdString });
            live.ItemDrag += (s, e) => live.DoDragDrop(new ChannelDragObject((string)((TreeNode)e.Item).Tag), DragDropEffects.Copy);
            split.Panel1.Controls.Add(live);
            IChannelTree hd = host.CreateChannelTree();
            if (hd != null)
            {
                hd.AllowDrag = true;
                hd.MultiSelect = true;
                hd.Control.Dock = DockStyle.Fill;
                split.Panel2.Controls.Add(hd.Control);
            }
            Controls.Add(split);
        }
    }
}
