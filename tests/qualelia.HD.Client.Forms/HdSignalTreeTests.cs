using System.Linq;
using System.Windows.Forms;
using System.Xml;

using qualelia.HD.Client.Forms.HdSignalTree;
using qualelia.HD.Client.Interfaces;
using qualelia.HdServer.Stub;
using Xunit;

namespace qualelia.Tests.HdClientForms
{
    public class HdSignalTreeTests
    {
        private const string Data =
            "<HdData><Store name='Line1' type='Time'>" +
            "<Signal id='[1:1]' name='Speed'><Samples start='-10' step='1'>1 2</Samples></Signal>" +
            "<Signal id='[1:2]' name='Torque'><Samples start='-10' step='1'>3 4</Samples></Signal></Store>" +
            "<Store name='Alarms' type='Event'><Signal id='[1:1]' name='Overload'/></Store></HdData>";

        [Fact]
        public void TreeShowsTheReadersSignalsAndReportsTheTickedOnes()
        {
            var doc = new XmlDocument();
            doc.LoadXml(Data);
            var reader = new HdReader(HdDataFile.Load(doc));
            reader.Connect("localhost", 9180, null);

            var tree = reader.CreateSignalTree(true, HdTreeTypeFilter.Time);
            tree.ShowCheckboxes = true;
            Assert.True(tree.IsPathVisible("Line1\\Speed"));
            Assert.True(tree.IsPathVisible("Line1\\Torque"));
            Assert.False(tree.IsPathVisible("Alarms"));

            int changes = 0;
            tree.CheckedChanged += () => changes++;
            var view = ((HdSignalTreeControl)tree.Control).TreeView;
            var torque = view.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Torque");
            torque.Checked = true;

            var torqueId = reader.Stores.Single(s => s.Id.StoreName == "Line1").GetSignals().Single(s => s.Text.Name == "Torque").Id;
            Assert.Equal(new[] { torqueId }, tree.GetCheckedSignalIds());
            Assert.Equal(1, changes);

            // A ticked store ticks all its signals.
            view.Nodes[0].Checked = true;
            Assert.Equal(2, tree.GetCheckedSignalIds().Length);
            Assert.True(tree.IsAllChecked());
        }
    }
}
