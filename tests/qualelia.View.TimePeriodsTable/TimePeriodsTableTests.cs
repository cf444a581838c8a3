using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using qualelia.Client.View;
using qualelia.ClientHost;
using qualelia.HD.Common;
using qualelia.HD.Client.Forms.Reader;
using qualelia.View.TimePeriodsTable;
using qualelia.View.TimePeriodsTable.Rules;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;
using Xunit;

namespace qualelia.Tests.TimePeriodsTables
{
    using OffsetMode = qualelia.View.TimePeriodsTable.OffsetMode;

    // The client with the plugin found in its folder, connected to the HD data, and a new table.
    public abstract class TableFixture : IDisposable
    {
        protected readonly PluginCatalog catalog;
        protected readonly MainForm form;
        protected readonly TimePeriodsTable table;
        protected readonly GridView grid;

        protected static string Data([CallerFilePath] string here = "") => Path.Combine(Path.GetDirectoryName(here), "oven.hd.xml");

        protected TableFixture()
        {
            catalog = PluginCatalog.Load(Path.GetDirectoryName(typeof(TimePeriodsTable).Assembly.Location));
            form = new MainForm(catalog);
            HdConnect.Connect(form, Data(), null);
            form.Show();
            table = (TimePeriodsTable)form.AddView(catalog.FindPlugin("TimePeriodsTable"), "TimePeriodsTable");
            grid = (GridView)Find<GridControl>(table).MainView;
        }

        public void Dispose() => form.Dispose();

        protected static T Find<T>(Control c) where T : Control =>
            c as T ?? c.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(x => x != null);

        protected static bool WaitFor(Func<bool> done)
        {
            var end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
                Application.DoEvents();
            return done();
        }

        // Answers the next modal window the table opens (a timer ticks inside the modal loop).
        protected static void Answer(Action<Form> answer)
        {
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (dialog == null)
                    return;
                timer.Dispose();
                answer(dialog);
            };
            timer.Start();
        }

        protected static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
    }

    public class TimePeriodsTableTests : TableFixture
    {
        private string[] Column(string field) =>
            Enumerable.Range(0, grid.DataRowCount).Select(h => grid.GetRowCellDisplayText(h, grid.Columns[field])).ToArray();

        private void ShowCharges()
        {
            var settings = table.GetSettings().Clone();
            settings.LiveIds.Add(HdId.GetTimePeriodStoreId("localhost", "Oven", "Charge"));
            table.ApplySettings(settings);
        }

        [Fact]
        public void LiveTableShowsThePeriodsWithTheirInfoFields()
        {
            ShowCharges();
            Assert.True(WaitFor(() => grid.DataRowCount == 3));
            Assert.Equal(new[] { "C3", "C2", "C1" }, Column("Name"));
            Assert.Equal(new[] { "150", "80", "120" }, Column("InfoField_Weight"));
        }
    
        private static readonly string Charge = HdId.GetTimePeriodStoreId("localhost", "Oven", "Charge");

        private string Status() => string.Join("|", Find<StatusStrip>(table).Items.Cast<ToolStripItem>().Where(i => i.Visible).Select(i => i.Text));

        [Fact]
        public void StoredQueryAndPauseFillTheTableAndAVariableQueryAsksForInput()
        {
            ShowCharges();
            var reader = (IHdReaderWF)form.Host.GetService(typeof(IHdReaderWF));
            var bread = reader.GetQueries(HdQueryType.TimePeriodsTable).Single(q => q.Name == "Bread");
            table.GoQuery(bread, PlayMode.Query);
            Assert.True(WaitFor(() => grid.DataRowCount == 2));
            Assert.Equal(new[] { "Bread", "Bread" }, Column("InfoField_Product"));

            // Back to live, then paused: the rows received stay.
            table.Realtime = true;
            Assert.True(WaitFor(() => grid.DataRowCount == 3));
            table.Realtime = false;
            WaitFor(() => false);
            Assert.Equal(3, grid.DataRowCount);

            var ask = bread.Clone();
            ask.Range = new QueryRange(false, false, new TimeRangeUtc(1, 0, true), QueryRange.RangeUnit.Days);
            table.GoQuery(ask, PlayMode.Query, false);
            WaitFor(() => false);
            Assert.Equal(0, grid.DataRowCount);
            Assert.Contains("input", Status());
        }

        [Fact]
        public void GroupsByAnInfoFieldSortsByGroupSummaryAndFilters()
        {
            var settings = table.GetSettings().Clone();
            settings.LiveIds.Add(Charge);
            settings.UseGrouping = true;
            settings.GroupColumn = "InfoField_Product";
            table.ApplySettings(settings);
            Assert.True(WaitFor(() => grid.DataRowCount == 3));
            Assert.Equal(new object[] { "Cake", "Bread", "Bread" }, Enumerable.Range(0, 3).Select(h => grid.GetRowCellValue(h, grid.Columns["Group"])));

            // Groups are placed by the largest value of the descending group column.
            grid.Columns["InfoField_Weight"].SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
            var summary = grid.GroupSummary.Single();
            Assert.Equal(("Group", DevExpress.Data.SummaryItemType.Max), (summary.FieldName, summary.SummaryType));

            grid.SetAutoFilterValue(grid.Columns["Name"], "C2", DevExpress.XtraGrid.Columns.AutoFilterCondition.Equals);
            Assert.Equal(new[] { "C2" }, Column("Name"));
        }

        private class Sink : IView, ICommandableView, IViewPlugin2
        {
            public readonly List<TimePeriodRowCommand> Commands = new List<TimePeriodRowCommand>();
            public Control MainControl { get; } = new Panel();
            public string ViewType => "Sink";
            public string ViewName { get; set; }
            public bool Locked { get; set; }
            public bool Hidden { get; set; }
            public bool Realtime { get; set; }
            public TimeSpan UpdateTime => TimeSpan.Zero;
            public ViewCommandType SupportedCommandTypes => ViewCommandType.TimePeriodRow | ViewCommandType.Focus;
            public void ExecuteCommand(IViewCommand command) => Commands.Add((TimePeriodRowCommand)command);
            public event EventHandler BeginDrag { add { } remove { } }
            public event EventHandler EndDrag { add { } remove { } }
            public void AdvanceTime(long timeRef, bool bTimeResync) { }
            public void HandleBeginDrag() { }
            public void HandleEndDrag() { }
            public void OnChannelsUpdated() { }
            public void SaveToXml(XmlTextWriter xmlOut) { }
            public void LoadFromXml(XmlNode xmlIn) { }
            public void AddChannel(string id) { }
            public void GetChannels(List<string> channels) { }
            public void Dispose() { }
            public void SetHost(IViewHost host) { }
            public ViewInfo[] GetViews() => new[] { new ViewInfo("Sink", "Sink", null, null) };
            public IView CreateView(string viewType) => this;
            public IView CreateView(string viewType, IViewHost host) => this;
            public void GetChannels(XmlNode parentNode, List<string> channels) { }
            public IViewPreferences GetPreferences() => null;
            public IViewPreferences GetPreferences(IViewHost host) => null;
        }

        [Fact]
        public void DoubleClickAndAutomaticRuleSendTheRowWithOffsetsToAnotherView()
        {
            var sink = new Sink();
            form.AddView(sink, "Sink", "Sink");
            string sinkId = form.Views.Single(v => v.View == sink).Guid.ToString();
            var settings = table.GetSettings().Clone();
            settings.LiveIds.Add(Charge);
            settings.UseTimePeriodOffset = true;
            settings.OffsetModeBeforeTimePeriod = OffsetMode.Percentage;
            settings.OffsetValueBeforeTimePeriod = 10;
            settings.OffsetModeAfterTimePeriod = OffsetMode.Minutes;
            settings.OffsetValueAfterTimePeriod = 5;
            settings.CommandAll = false;
            var timePeriod = new RuleExpression(RuleField.TimePeriod, "") { SignalId = Charge };
            settings.CommandRules.Add(new CommandRule("Open", new[] { timePeriod }, false, AutoTriggerType.StartTime, new[] { sinkId }, sinkId));
            table.ApplySettings(settings);

            // The rule started by the open period's start time sends it by itself.
            Assert.True(WaitFor(() => sink.Commands.Count == 1));
            Assert.Equal("C3", sink.Commands[0].Name);

            // A double click on the row of C2 (below the auto filter row) sends that one.
            var display = Find<DataGridView>(table);
            int row = Enumerable.Range(0, display.RowCount).First(i => (string)display[0, i].FormattedValue == "C2");
            Rectangle cell = display.GetCellDisplayRectangle(0, row, false);
            Cursor.Position = display.PointToScreen(new Point(cell.X + 5, cell.Y + cell.Height / 2));
            Call(display, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, cell.X + 5, cell.Y + 2, 0));
            Call(display, "OnDoubleClick", EventArgs.Empty);
            var c2 = sink.Commands[1];
            Assert.Equal("C2", c2.Name);
            Assert.Equal(TimeSpan.FromMinutes(6), c2.PreSpanX);
            Assert.Equal(TimeSpan.FromMinutes(5), c2.PostSpanX);
        }
    
        private void Reload()
        {
            ShowCharges();
            Assert.True(WaitFor(() => grid.DataRowCount == 3));
            table.Realtime = false;
        }

        [Fact]
        public void ColourRuleStylesTheMatchingRows()
        {
            var settings = table.GetSettings().Clone();
            var bread = new RuleExpression(RuleField.InfoField, "Bread") { FieldName = "Product" };
            settings.ColorRules.Add(new ColorRule("Bread", new[] { bread }, false, new ColorStyle(Color.White, Color.Brown, FontStyle.Bold), StyleModes.All));
            table.ApplySettings(settings);
            Reload();
            var backs = new Dictionary<int, Color>();
            grid.RowStyle += (s, e) => backs[e.RowHandle] = e.Appearance.BackColor;
            Find<DataGridView>(table).Refresh();
            Assert.Equal(Color.Brown, backs[2]);
            Assert.NotEqual(Color.Brown, backs[1]);
        }

        [Fact]
        public void CopiesTheSelectedRowsWithTheirHeader()
        {
            Reload();
            grid.SelectAll();
            table.Controls.OfType<ToolStrip>().Single(t => t.Name == "toolbar").Items["btnCopy"].PerformClick();
            string text = Clipboard.GetText();
            Assert.Equal(new[] { "Name", "C3", "C2", "C1" }, text.TrimEnd().Split('\n').Select(l => l.Split('\t')[0]));
        }

        [Fact]
        public void OpenInAnalyzerWritesHdqFilesAndStartsTheAnalyzer()
        {
            string dir = Path.GetDirectoryName(typeof(TimePeriodsTableTests).Assembly.Location), log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("PATH", dir + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("QUALELIA_ANALYZER_LOG", log);
            Reload();
            grid.SelectAll();
            var display = Find<DataGridView>(table);
            Call(display, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
            var menu = (ContextMenuStrip)typeof(TimePeriodsTable).GetField("contextMenu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(table);
            menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Open Analyzer").PerformClick();
            Assert.True(WaitFor(() => File.ReadAllText(log).Contains("/reuse")));
            string opened = File.ReadAllText(log);
            Assert.Contains("timePeriod3.hdq\" /reuse", opened);
            Assert.Contains("store=Oven timePeriodStoreName=Charge timePeriodId=1 timePeriodName=C1", opened);
        }

        [Fact]
        public void ColumnsPageOfThePreferencesHidesAColumnOfNewTables()
        {
            var prefs = (GenericViewProperties)((IViewPlugin2)catalog.FindPlugin("TimePeriodsTable")).GetPreferences(form.Host);
            var page = GenericViewProperties.AllNodes(prefs.Nodes).Single(n => n.NodeName == "Columns").PreferencesControl;
            var list = Find<CheckedListBox>(page);
            int startTime = list.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf("Start Time");
            list.SetItemChecked(startTime, false);
            prefs.SavePreferences();
            try
            {
                var second = (TimePeriodsTable)form.AddView(catalog.FindPlugin("TimePeriodsTable"), "TimePeriodsTable");
                Assert.False(((GridView)Find<GridControl>(second).MainView).Columns["StartTime"].Visible);
                Assert.True(((GridView)Find<GridControl>(second).MainView).Columns["EndTime"].Visible);
            }
            finally
            {
                list.SetItemChecked(startTime, true);
                prefs.SavePreferences();
            }
        }

        [Fact]
        public void LayoutSavesAndLoadsAndADroppedTimePeriodIsShown()
        {
            var drop = new DataObject();
            drop.SetData(typeof(ChannelDragObject), new ChannelDragObject(Charge));
            var gridControl = Find<GridControl>(table);
            Call(gridControl, "OnDragOver", new DragEventArgs(drop, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None));
            Call(gridControl, "OnDragDrop", new DragEventArgs(drop, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            Assert.True(WaitFor(() => grid.DataRowCount == 3));

            string file = Path.GetTempFileName();
            form.SaveLayout(file);
            using (var other = new MainForm(catalog))
            {
                HdConnect.Connect(other, Data(), null);
                other.Show();
                other.OpenLayout(file);
                var loaded = (TimePeriodsTable)other.Views.Single().View;
                var loadedGrid = (GridView)Find<GridControl>(loaded).MainView;
                Assert.Equal(new[] { Charge }, loaded.GetSettings().LiveIds);
                Assert.True(WaitFor(() => loadedGrid.DataRowCount == 3));
            }
            File.Delete(file);
        }
    }
}
