using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.HD.Common.Query;
using qualelia.HdServer.Stub;
using qualelia.View.HdQueries;
using qualelia.View.HdQueries.Controls;
using qualelia.View.HdQueries.Dialogs;
using Xunit;

namespace qualelia.Tests.HdQueries
{
    public class HdQueriesTests
    {
        private static IHdReaderWF Connect([CallerFilePath] string here = "")
        {
            long now = new DateTime(2024, 3, 1, 12, 0, 0, DateTimeKind.Utc).Ticks;
            var reader = new HdReader(HdDataFile.Load(Path.Combine(Path.GetDirectoryName(here), "..", "..", "examples", "data", "plant.hd.xml"), () => now));
            Assert.Equal(HdConnectResult.Connected, reader.ConnectEx("localhost", 9180, null));
            return reader;
        }

        private static IEnumerable<T> All<T>(Control c) =>
            c.Controls.Cast<Control>().SelectMany(All<T>).Concat(c.Controls.OfType<T>());

        private static void Click(Control c) =>
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });

        // The action pictures of QueryControl carry their action in the image's tag (0 more, 2 delete, 4/6 add).
        private static PictureBox Pic(QueryControl qc, int action) =>
            All<PictureBox>(qc).First(p => p.Image?.Tag is int i && i == action);

        // The stored "High current" query (Current > 10) edited in QueryConfigForm: branched into a group,
        // the group switched to OR, the value turned into a variable named "limit".
        private static IMultiHdQuery EditStoredQuery(IHdReaderWF reader)
        {
            var server = reader.EventManager.GetQueries().Cast<IMultiHdQuery>().ToList();
            // With user management on, only a user with the right may edit the server's queries.
            var user = (PdaClientUser)reader.UserManager.GetCurrentUser();
            using (var form = new QueryConfigForm(null, QueryType.Event, server, new List<IMultiHdQuery>(), reader, "Events"))
                Assert.False(form.HasHdEditRight);
            user.ServerRights = PdaClientUser.ServerFlags.EditHdQueries;
            using (var form = new QueryConfigForm(null, QueryType.Event, server, new List<IMultiHdQuery>(), reader, "Events"))
            {
                form.Show();
                form.SelectedQuery = server[0];
                var qc = All<QueryControl>(form).Single();
                Click(Pic(qc, 4));
                Click(All<Label>(qc).Single(l => l.Text == "AND"));
                Click(Pic(qc, 0));
                All<TextBox>(qc).Single(t => t.Text == "variable").Text = "limit";
                var query = form.GetServerQueries().Single(q => q.Name == "High current");
                Assert.Same(query, form.SelectedQuery);
                return query;
            }
        }

        public class Stamped { public DateTime Time { get; set; } }

        // A date typed into the auto filter row of a date column: 00:30:00 stands for that minute, not the whole day.
        [Fact]
        public void ADateFilterHalfAnHourPastMidnightMatchesThatMinute()
        {
            using (var grid = new GridControlWithDateTimeFilter())
            {
                var day = new DateTime(2024, 3, 1);
                grid.DataSource = new List<Stamped> { new Stamped { Time = day.AddMinutes(30) }, new Stamped { Time = day.AddMinutes(30).AddSeconds(20) }, new Stamped { Time = day.AddHours(5) } };
                var view = (GridView)grid.MainView;
                var column = view.Columns.ColumnByFieldName("Time") ?? view.Columns.AddVisible("Time");
                column.ColumnEdit = new RepositoryItemDateEdit();
                view.SetAutoFilterValue(column, day.AddMinutes(30), AutoFilterCondition.Default);
                Assert.Equal(2, view.DataRowCount);
            }
        }

        [Fact]
        public void QueryConfigFormEditsReachTheStoredQuery()
        {
            var group = (GroupExpression)EditStoredQuery(Connect()).Queries.Single().GroupableExpression;
            Assert.Equal(GroupType.Or, group.Type);
            var first = (BinaryExpression)group.Expressions[0];
            Assert.Equal("Current", first.Left.FieldName);
            Assert.Equal(OperatorType.Greater, first.Operator.Type);
            Assert.Equal("limit", ((VariableExpression)first.Right).Name);
            Assert.IsType<BinaryExpression>(group.Expressions[1]);
        }

        [Fact]
        public void QueryVariablesFormAsksTheVariableAndTheServerResolvesIt()
        {
            var reader = Connect();
            var query = EditStoredQuery(reader);
            using (var form = new QueryVariablesForm(null, QueryType.Event, query, true, reader))
            {
                form.Show();
                All<NumericUpDown>(form).Single(n => n.Tag as string == "limit").Value = 13;
                All<Button>(form).Single(b => b.Text == "OK").PerformClick();
            }
            Assert.Equal(13f, query.GetVariables().Single().Value.Float);
            List<EventReaderData> found = null;
            reader.EventManager.SendRequest(reader.EventManager.AddQueryRequest((MultiEventQuery)query), r => found = r.Events);
            Assert.Equal(new[] { 15.0 }, found.Select(e => e.FloatValues["Current"]));
        }

        [Fact]
        public void QueryEditPicksAQueryFromItsPopupTree()
        {
            var reader = Connect();
            var edit = new QueryEdit(QueryType.Event, reader.ServerHost, "Events")
            {
                ServerQueries = reader.EventManager.GetQueries().Cast<IMultiHdQuery>().ToList(),
                LocalQueries = new List<IMultiHdQuery>()
            };
            using (var form = new Form())
            {
                form.Controls.Add(edit);
                form.Show();
                edit.ShowPopup();
                var tree = All<QueryTreeControl>(edit.PopupForm).Single();
                Assert.Equal(new[] { "High current" }, tree.GetServerQueries().Select(q => q.Name));
                tree.SelectedQuery = edit.ServerQueries[0];
                Assert.Equal("High current", edit.SelectedQuery.Name);
                Assert.Equal(edit.SelectedQuery.FullName, edit.EditValue);
                Assert.False(edit.IsPopupOpen);
            }
        }

        [Fact]
        public void AnAggregatesSubQueryEditedInQueryControlReachesTheQuery()
        {
            var sig = new SignalExpression { StoreName = "Alarms", Id = "[1:1]" };
            var agg = new AggregateExpression { Type = AggregateType.Max };
            agg.Expression.Event = sig;
            agg.Expression.Field = new FieldExpression(FieldType.Float, "Current");
            var query = new EventQuery { SignalExpression = sig };
            query.GroupableExpression = new BinaryExpression { Left = new FieldExpression(FieldType.Float, "Current"), Right = agg };
            var qc = new QueryControl(QueryType.Event, Connect());
            qc.SetQueries(new List<IHdQuery> { query });
            // The lowest add picture belongs to the sub-query's condition: it becomes a group of two.
            Click(All<PictureBox>(qc).Where(p => p.Image?.Tag is int i && i == 4).OrderBy(p => p.Top).Last());
            var back = (AggregateExpression)((BinaryExpression)qc.GetQueries().Single().GroupableExpression).Right;
            Assert.Equal(AggregateType.Max, back.Type);
            Assert.Equal(new[] { "Current", "[1:1]" }, new[] { back.Expression.Field.FieldName, back.Expression.Event.Id });
            Assert.Equal(2, ((GroupExpression)back.Expression.Expression).Expressions.Count);
        }
    }
}
