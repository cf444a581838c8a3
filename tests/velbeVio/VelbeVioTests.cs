using System;
using System.IO;
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.ClientHost;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Common;
using qualelia.HD.View;
using qualelia.HdServer.Stub;
using velbeVio;
using Xunit;

namespace qualelia.Tests.VelbeVio
{
    public class VelbeVioTests
    {
        [Fact]
        public void HdqFileOfATimeRangeHoldsStoreServerAndRange()
        {
            string path = Path.Combine(Path.GetTempPath(), "h16", "range.hdq");
            var start = new DateTime(2024, 3, 5, 13, 0, 0, DateTimeKind.Utc);
            Assert.True(AnalyzerHelper.GenerateHdqFile(new HdqFileContentTime
            {
                StoreName = "Line1", ServerAddress = "localhost", ServerPort = 9180, StartTime = start, StopTime = start.AddHours(1)
            }, path));
            Assert.Equal(new[] { "[HDQ file]", "type=time", "server=localhost", "portnumber=9180", "store=Line1",
                "starttime=" + start.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss.ffffff"),
                "stoptime=" + start.AddHours(1).ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss.ffffff"), "timebase=0.001" },
                File.ReadAllLines(path));
            // A range that ends before it starts is refused, and nothing is written.
            File.Delete(path);
            Assert.False(AnalyzerHelper.GenerateHdqFile(new HdqFileContentTime { StartTime = start, StopTime = start.AddSeconds(-1) }, path));
            Assert.False(File.Exists(path));
        }

        private static string Hd => "<HdData host=\"localhost\" port=\"9180\"><User name=\"op\" password=\"op\" current=\"true\"/>"
            + "<Store name=\"Line1\" type=\"Time\"><Signal id=\"[1:1]\" name=\"Speed\"><Samples start=\"-60\" step=\"10\">1 2 3 4 5 6</Samples></Signal></Store></HdData>";

        private static ViewHost Connect()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, Hd);
            var reader = new HdReader(HdDataFile.Load(file));
            reader.Connect(reader.Server.Host, reader.Server.Port, null);
            var host = new ViewHost();
            host.AddService(typeof(IHdReaderWF), reader);
            return host;
        }

        private static readonly string SpeedId = HdId.GetId("localhost", "Line1", HdChannelType.TimeAnalog, "[1:1]");

        [Fact]
        public void HdSignalTreeServesAsChannelTreeAndDynValueEditPicksASignal()
        {
            ViewHost host = Connect();
            var tree = new HdSignalTree((IHdReaderWF)host.GetService(typeof(IHdReaderWF)), false);
            IChannelTree2 channelTree = tree;
            var treeForm = new Form();
            treeForm.Controls.Add(channelTree.Control);
            treeForm.Show();
            string selected = null;
            channelTree.AfterSelect += (s, id) => selected = id;
            channelTree.SelectedChannel = SpeedId;
            Assert.Equal(SpeedId, selected);
            Assert.Equal(DataProviderType.HD, channelTree.Providers);
            channelTree.Filter = ChannelTreeFilter.Text;
            Assert.Equal(ChannelTreeFilter.Text, channelTree.Filter);

            using (var form = new Form())
            {
                var edit = HdDynValueEdit.CreateEditor(host, new HdSignalTree.Properties());
                form.Controls.Add(edit);
                form.Show();
                edit.ShowPopup();
                Assert.IsType<HdSignalTree>(edit.Tree);
                edit.Tree.SelectedChannel = SpeedId;
                Assert.Equal(SpeedId, edit.DynValue.ChannelId);
            }
            treeForm.Dispose();
        }
    }
}
