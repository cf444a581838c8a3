using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using qualelia.ClientHost;
using qualelia.HD.Common;
using qualelia.View.TimePeriodsTable;
using Xunit;

namespace qualelia.Tests.TimePeriodsTables
{
    // Job 3 (grouping, sorting and filtering, with summaries) as the user sees it in the table's grid.
    public class GroupingTests : TableFixture
    {
        private readonly DataGridView display;

        public GroupingTests()
        {
            display = Find<DataGridView>(table);
        }

        private void Show(bool grouped)
        {
            var settings = table.GetSettings().Clone();
            settings.LiveIds.Add(HdId.GetTimePeriodStoreId("localhost", "Oven", "Charge"));
            settings.UseGrouping = grouped;
            settings.GroupColumn = "InfoField_Product";
            table.ApplySettings(settings);
            Assert.True(WaitFor(() => grid.DataRowCount == 3));
        }

        // The grid's rows below its auto filter row: group rows show their text, data rows their name.
        private string[] Rows() => Enumerable.Range(1, display.RowCount - 1).Select(i => grid.IsGroupRow(grid.GetVisibleRowHandle(i - 1))
            ? grid.GetGroupRowDisplayText(grid.GetVisibleRowHandle(i - 1)) : (string)display[0, i].FormattedValue).ToArray();

        [Fact]
        public void GroupRowsCarryTheirSummaryExpandFromTheMenuAndKeepTheUsersChoice()
        {
            Show(true);
            // Live, the newest row (C3) is selected and its group expanded.
            Assert.Equal(new[] { "Group: Cake (MAX=Cake)", "Group: Bread (MAX=Bread)", "C3", "C1" }, Rows());

            Call(display, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
            var menu = (ContextMenuStrip)typeof(TimePeriodsTable).GetField("contextMenu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(table);
            menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Expand All").PerformClick();
            Assert.Equal(new[] { "Group: Cake (MAX=Cake)", "C2", "Group: Bread (MAX=Bread)", "C3", "C1" }, Rows());

            // The user collapses the Cake group with its button; new settings keep that choice.
            Rectangle cake = display.GetRowDisplayRectangle(1, false);
            Call(display, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, display.RowHeadersWidth + 8, cake.Y + cake.Height / 2, 0));
            Show(true);
            Assert.Equal(new[] { "Group: Cake (MAX=Cake)", "Group: Bread (MAX=Bread)", "C3", "C1" }, Rows());
        }

        [Fact]
        public void TheAutoFilterRowRestrictsTheRowsAndTurnsGreen()
        {
            Show(false);
            Rectangle filterCell = display.GetCellDisplayRectangle(0, 0, false);
            Call(display, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, filterCell.X + 5, filterCell.Y + 5, 0));
            Assert.Equal(GridControl.AutoFilterRowHandle, grid.FocusedRowHandle);
            grid.ShowEditor();
            grid.ActiveEditor.EditValue = "C2";
            grid.CloseEditor();
            Assert.Equal(new[] { "C2" }, Rows());

            Color filterRow = Color.Empty;
            grid.RowStyle += (s, e) => { if (e.RowHandle == GridControl.AutoFilterRowHandle) filterRow = e.Appearance.BackColor; };
            display.Refresh();
            Assert.Equal(Color.LightGreen, filterRow);
        }
    }
}
