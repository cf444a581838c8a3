using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Common;
using qualelia.View.HdQueries;
using qualelia.View.HdQueries.Controls;
using qualelia.View.TimePeriodsTable;
using qualelia.View.TimePeriodsTable.Rules;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;
using Xunit;

namespace qualelia.Tests.TimePeriodsTables
{
    // The Visuals page's rule grid, the query drop-down and the Columns menu, as the user works them.
    public class EditingTests : TableFixture
    {
        private static IEnumerable<Control> All(Control c) => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(All));

        private static void Type(GridView rules, string field, string text)
        {
            rules.FocusedColumn = rules.Columns.ColumnByFieldName(field);
            rules.ShowEditor();
            rules.ActiveEditor.Text = text;
            rules.CloseEditor();
        }

        [Fact]
        public void AColourNameTypedInTheRuleGridColoursTheRowsAndABadNameKeepsTheOldColour()
        {
            var settings = table.GetSettings().Clone();
            settings.LiveIds.Add(HdId.GetTimePeriodStoreId("localhost", "Oven", "Charge"));
            var bread = new RuleExpression(RuleField.InfoField, "Bread") { FieldName = "Product" };
            settings.ColorRules.Add(new ColorRule("Bread", new[] { bread }, false, new ColorStyle(Color.White, Color.Brown, FontStyle.Regular), StyleModes.All));
            table.ApplySettings(settings);
            Answer(dialog =>
            {
                var tree = dialog.Controls.OfType<TreeView>().Single();
                tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Visuals");
                var rules = (GridView)All(dialog).OfType<GridControl>().Single().MainView;
                Type(rules, "BackgroundColor", "Red");
                Type(rules, "ForegroundColor", "Reddish");
                All(dialog).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            });
            table.ShowProperties(form);
            Assert.True(WaitFor(() => grid.DataRowCount == 3));
            var styles = new Dictionary<int, (Color, Color)>();
            grid.RowStyle += (s, e) => styles[e.RowHandle] = (e.Appearance.BackColor, e.Appearance.ForeColor);
            Find<DataGridView>(table).Refresh();
            Assert.Equal((Color.Red, Color.White), styles[2]);
        }

        [Fact]
        public void AnInfoFieldConditionStaysAnInfoFieldConditionInTheConditionDialog()
        {
            var type = typeof(TimePeriodsTable).Assembly.GetType("qualelia.View.TimePeriodsTable.Dialogs.FormExpression");
            var reader = (IHdReaderWF)form.Host.GetService(typeof(IHdReaderWF));
            using (var dialog = (Form)System.Activator.CreateInstance(type, reader))
            {
                type.GetMethod("SetExpression").Invoke(dialog, new object[] { new RuleExpression(RuleField.InfoField, "Bread") { FieldName = "Product" } });
                var edited = (RuleExpression)type.GetMethod("GetExpression").Invoke(dialog, null);
                Assert.Equal((RuleField.InfoField, "Product", "Bread"), (edited.Field, edited.FieldName, edited.Value));
            }
        }

        [Fact]
        public void TheQueryPopupClosesAfterEachChoice()
        {
            var combo = Find<QueryEdit>(table);
            var reader = (IHdReaderWF)form.Host.GetService(typeof(IHdReaderWF));
            Call(combo, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            foreach (string name in new[] { "Product?", "Bread" })
            {
                combo.ShowPopup();
                Assert.True(combo.PopupForm.Visible);
                Find<QueryTreeControl>(combo.PopupForm).SelectedQuery = reader.GetQueries(HdQueryType.TimePeriodsTable).Single(q => q.Name == name);
                Assert.Equal(name, combo.SelectedQuery.Name);
                Assert.False(combo.PopupForm.Visible);
            }
        }

        [Fact]
        public void AColumnAddedFromTheColumnsMenuIsAsWideAsItsMinimum()
        {
            var display = Find<DataGridView>(table);
            Call(display, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
            var menu = (ContextMenuStrip)typeof(TimePeriodsTable).GetField("contextMenu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(table);
            var columns = (ToolStripMenuItem)menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Columns");
            columns.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Start Trigger").PerformClick();
            // PerformClick leaves the menu open (its columns menu is meant to stay open for more clicks); the user
            // closes it with Escape. Left open and disposed, it kept Mono's keyboard capture, and the key presses of
            // later tests failed in their dialogs.
            Call(menu, "ProcessDialogKey", Keys.Escape);
            var added = display.Columns.Cast<DataGridViewColumn>().Single(c => c.HeaderText == "Start Trigger");
            Assert.True(added.Width >= grid.Columns["StartTrigger"].MinWidth, added.Width.ToString());
        }
    }
}
