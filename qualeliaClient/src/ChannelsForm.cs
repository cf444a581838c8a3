using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.View;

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
            IChannelTree live = host.CreateChannelTree();
            live.AllowDrag = true;
            live.Control.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(live.Control);
            if (host.GetService(typeof(IHdReaderWF)) is IHdReaderWF reader)
            {
                var hd = new HdSignalTree(reader, true) { AllowDrag = true, MultiSelect = true };
                hd.Control.Dock = DockStyle.Fill;
                split.Panel2.Controls.Add(hd.Control);
            }
            Controls.Add(split);
        }
    }
}
