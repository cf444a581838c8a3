using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using qualelia.ClientHost;
using qualelia.HD.Client.Forms.HdSignalTree;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Common;
using qualelia.View.HdQueries.Dialogs;
using qualelia.View.TimePeriodsTable;
using qualelia.View.Utility.Enums;
using Xunit;

namespace qualelia.Tests.TimePeriodsTables
{
    // The signal tree, the query variables dialog and the export, as the table reaches them in the client.
    public class TreeQueryExportTests : TableFixture
    {
        private string[] Names() => Enumerable.Range(0, grid.DataRowCount).Select(h => grid.GetRowCellDisplayText(h, grid.Columns["Name"])).ToArray();

        [Fact]
        public void ATimePeriodTickedInTheSignalTreeIsShown()
        {
            var settings = table.GetSettings().Clone();
            settings.ShowSignalTree = true;
            table.ApplySettings(settings);
            var tree = Find<HdSignalTreeControl>(table).TreeView;
            var charge = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Oven").Nodes.Cast<TreeNode>().Single();
            Assert.Equal("Charge", charge.Text);
            charge.Checked = true;
            Assert.True(WaitFor(() => grid.DataRowCount == 3));
            Assert.Equal(new[] { HdId.GetTimePeriodStoreId("localhost", "Oven", "Charge") }, table.GetSettings().LiveIds, StringComparer.OrdinalIgnoreCase);
        }

        [Fact]
        public void AQueryWithAVariableRunsWithTheValueEnteredInTheDialog()
        {
            var reader = (IHdReaderWF)form.Host.GetService(typeof(IHdReaderWF));
            var query = reader.GetQueries(HdQueryType.TimePeriodsTable).Single(q => q.Name == "Product?");
            Answer(dialog =>
            {
                Assert.IsType<QueryVariablesForm>(dialog);
                Find<TextBox>(dialog.Controls.Find("gbParam", true).Single()).Text = "Cake";
                ((Button)dialog.Controls.Find("btnOk", true).Single()).PerformClick();
            });
            table.GoQuery(query, PlayMode.Query, true);
            Assert.True(WaitFor(() => grid.DataRowCount == 1));
            Assert.Equal(new[] { "C2" }, Names());
            Assert.Equal("Bread", query.GetVariables().Single().Value.Text);
        }

        [Fact]
        public void ExportWritesTheSelectedRowsAsTextWithRoundTripTimes()
        {
            var settings = table.GetSettings().Clone();
            settings.LiveIds.Add(HdId.GetTimePeriodStoreId("localhost", "Oven", "Charge"));
            table.ApplySettings(settings);
            Assert.True(WaitFor(() => grid.DataRowCount == 3));
            table.Realtime = false;
            WaitFor(() => false);
            grid.ClearSelection();
            grid.SelectRow(0);
            grid.SelectRow(2);
            string file = Path.Combine(Path.GetTempPath(), "tp023export.txt");
            File.Delete(file);
            Answer(dialog =>
            {
                var all = Enumerable.Repeat((Control)dialog, 1).Concat(Descendants(dialog)).OfType<ComboBox>().ToList();
                var type = all.Single(c => c.Items.Cast<object>().Any(i => i.ToString().Contains("*.txt")));
                type.SelectedIndex = 2;
                all.Single(c => c.Text.StartsWith(table.Name + "_")).Text = file;
                dialog.AcceptButton.PerformClick();
            });
            table.Controls.OfType<ToolStrip>().Single(t => t.Name == "toolbar").Items["btnExport"].PerformClick();
            string[] lines = File.ReadAllLines(file);
            Assert.Equal("Name", lines[0].Split('\t')[0]);
            Assert.Equal(new[] { "C3", "C1" }, lines.Skip(1).Select(l => l.Split('\t')[0]));
            var start = DateTime.Parse(lines[2].Split('\t')[1], null, System.Globalization.DateTimeStyles.RoundtripKind);
            Assert.Equal(grid.GetRowCellValue(2, grid.Columns["StartTime"]), start);
        }

        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control c) =>
            c.Controls.Cast<Control>().SelectMany(x => Enumerable.Repeat(x, 1).Concat(Descendants(x)));
    }
}
