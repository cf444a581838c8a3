using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using qualelia.Client.View;
using qualelia.ClientHost;
using qualelia.HD.Client.Forms.HdSignalTree;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.HdServer.Stub;
using qualelia.View.HdQueries;
using qualelia.View.HdQueries.Controls;
using qualelia.View.HdQueries.Dialogs;
using qualelia.Logging;
using Xunit;

namespace qualelia.Tests.EventTable
{
    /// <summary>
    /// The event table as the client runs it: plugin from the assembly attribute, a view in the
    /// main window, the HD server stand-in with the events of events.hd.xml.
    /// </summary>
    public class EventTableTests : IDisposable
    {
        private long now = DateTime.UtcNow.Ticks;
        private readonly MainForm form;
        private readonly HdReader reader;
        private readonly IView view;
        private readonly GridView grid;
        private readonly PluginCatalog plugins = new PluginCatalog();

        public EventTableTests()
        {
            // The view posts reader callbacks to the UI context it saw first; each test has its own thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var ui = typeof(View.EventTable.EventTable).GetField("_uiContext", BindingFlags.NonPublic | BindingFlags.Static);
            RuntimeHelpers.RunClassConstructor(typeof(View.EventTable.EventTable).TypeHandle);
            ui.SetValue(null, SynchronizationContext.Current);
            foreach (ViewPluginClassAttribute a in typeof(View.EventTable.EventTable).Assembly.GetCustomAttributes(typeof(ViewPluginClassAttribute), false))
                plugins.Plugins.Add((IViewPlugin)Activator.CreateInstance(a.PluginType, true));
            form = new MainForm(plugins);
            form.Show();
            reader = new HdReader(HdDataFile.Load(DataFile(), () => now));
            reader.ConnectEx("localhost", 9180, null);
            form.Host.AddService(typeof(IHdReaderWF), reader);
            form.Host.AddService(typeof(IHdReader), reader);
            form.Host.AddService(typeof(IUserInfoProvider), new HdUserInfoProvider(reader));
            view = form.AddView(plugins.Plugins.Single(), "EventTable");
            grid = (GridView)Find<GridControl>(view.MainControl).MainView;
        }

        private static readonly List<IDisposable> timers = new List<IDisposable>();

        public void Dispose()
        {
            timers.ForEach(t => t.Dispose());
            form.Dispose();
        }

        private static string DataFile([CallerFilePath] string here = "") => Path.Combine(Path.GetDirectoryName(here), "events.hd.xml");

        private static IEnumerable<Control> All(Control c) => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(All));
        private static T Find<T>(Control c) => All(c).OfType<T>().First();
        private ToolStripItem Button(string name) => All(view.MainControl).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).First(i => i.Name == name);

        /// <summary>Presses a toolbar button as a user can: only while it is enabled (Mono's PerformClick ignores Enabled).</summary>
        private void Press(string name)
        {
            Assert.True(Button(name).Enabled, name + " is disabled");
            Button(name).PerformClick();
        }

        /// <summary>Lets the reader advance and the view's timers run for a while.</summary>
        private void Run(int ms = 2500)
        {
            for (int t = 0; t < ms; t += 50)
            {
                if (t % 500 == 0) reader.RaiseAdvance();
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        private List<EventReaderData> Rows() =>
            Enumerable.Range(0, grid.RowCount).Select(h => grid.GetRow(h)).OfType<EventReaderData>().ToList();

        private void TickInTree(params string[] names)
        {
            if (!All(view.MainControl).OfType<HdSignalTreeControl>().Any())
                Press("btnShowSignalTree");
            var tree = Find<HdSignalTreeControl>(view.MainControl).TreeView;
            foreach (TreeNode node in Nodes(tree.Nodes))
                if (names.Contains(node.Text))
                    node.Checked = true;
        }

        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) =>
            nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));


        private View.EventTable.EventTableSettings Settings =>
            (View.EventTable.EventTableSettings)typeof(View.EventTable.EventTable).GetField("settings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);

        /// <summary>Answers the next modal dialog (the user's part) once it is open; with which, every dialog it picks.</summary>
        private static void OnDialog(Action<Form> answer, Func<Form, bool> which = null)
        {
            var t = new System.Windows.Forms.Timer { Interval = 100 };
            timers.Add(t);
            t.Tick += (s, e) =>
            {
                var f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && (which == null || which(x)));
                if (f == null) return;
                if (which == null) t.Dispose();
                answer(f);
            };
            t.Start();
        }

        /// <summary>A mouse event on the grid cell of a row and field, as the grid's display gets it.</summary>
        private void Mouse(string what, int row, string field)
        {
            var display = All(Find<GridControl>(view.MainControl)).OfType<DataGridView>().First();
            var cell = display.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>())
                .Select(c => display.GetCellDisplayRectangle(c.ColumnIndex, c.RowIndex, false))
                .First(r => { var h = grid.CalcHitInfo(new System.Drawing.Point(r.X + r.Width / 2, r.Y + r.Height / 2)); return h.RowHandle == row && h.Column?.FieldName == field; });
            var pt = new System.Drawing.Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2);
            Cursor.Position = display.PointToScreen(pt);
            var args = what == "OnDoubleClick" ? EventArgs.Empty : new MouseEventArgs(MouseButtons.Left, 1, pt.X, pt.Y, 0);
            typeof(Control).GetMethod(what, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(display, new object[] { args });
        }

        private class Log : Logger
        {
            public readonly List<string> Lines = new List<string>();
            protected override void Write(Event ev) => Lines.Add(ev.Message);
        }

        [Fact]
        public void LiveListShowsTheTickedEventSignalsAndNewEvents()
        {
            Run(500);
            Assert.Empty(Rows());
            TickInTree("Oil pressure low");
            Run();
            Assert.Equal(new[] { "Pressure below 80 bar", "Pressure back", "Pressure below 80 bar" }, Rows().Select(r => r.Message));

            TickInTree("Die change");
            now += TimeSpan.FromSeconds(60).Ticks;
            Run();
            Assert.Equal(5, Rows().Count);
            Assert.Equal("Die D7 in", Rows().First().Message);
        }
        [Fact]
        public void OneEventAndThenAllAreAcknowledgedWithCommentAndUser()
        {
            TickInTree("Oil pressure low", "Die change");
            Run();
            // The user ticks the ack box of the first row and gives the asked comment; a question he doesn't expect he answers Yes.
            Settings.ForceAckComment = true;
            var questions = new List<string>();
            OnDialog(m => { questions.Add(m.Text); m.DialogResult = DialogResult.Yes; }, m => !(m is View.EventTable.Dialogs.FormAckComment));
            OnDialog(Comment("checked"));
            grid.FocusedRowHandle = 0;
            grid.FocusedColumn = grid.Columns.ColumnByFieldName("AckState");
            grid.ShowEditor();
            ((DevExpress.XtraEditors.CheckEdit)grid.ActiveEditor).Checked = true;
            Run(1500);
            var first = Rows()[0];
            Assert.Equal(EventState.Acknowledged, first.AckState);
            Assert.Equal("localhost/operator", first.UserHd);
            Assert.Equal("checked", first.AckComment);
            Assert.Equal(1, Rows().Count(r => r.AckState == EventState.Acknowledged));

            // Ack All: the user types the comment at once and presses Return.
            OnDialog(TypeAtOnce("shift check"));
            Press("btnAckAll");
            Run(1500);
            Assert.All(Rows(), r => Assert.Equal(EventState.Acknowledged, r.AckState));
            Assert.Equal(3, Rows().Count(r => r.AckComment == "shift check"));
            Assert.Equal("checked", Rows()[0].AckComment);
            Assert.Empty(questions);
        }

        /// <summary>The user types the comment into the comment dialog and clicks its Ok button, which takes the focus.</summary>
        private static Action<Form> Comment(string text) => f =>
        {
            var edit = All(f).OfType<DevExpress.XtraEditors.BaseEdit>().First();
            edit.Focus();
            edit.EditValue = text;
            var ok = All(f).OfType<Button>().Single(b => b.Name == "btnOk");
            ok.Focus();
            ok.PerformClick();
        };

        /// <summary>
        /// The user types into the dialog at once and presses Return: the keys go to what has the keyboard focus,
        /// through the dialog's own message loop (Mono's queue, as keys from the display come).
        /// </summary>
        private static Action<Form> TypeAtOnce(string text) => f =>
        {
            var xplat = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI");
            var msg = typeof(Form).Assembly.GetType("System.Windows.Forms.Msg");
            var post = xplat.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).First(m => m.Name == "PostMessage");
            var focus = xplat.GetMethod("GetFocus", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
            foreach (char c in text)
                post.Invoke(null, new object[] { focus, Enum.ToObject(msg, 0x0102 /* WM_CHAR */), (IntPtr)c, IntPtr.Zero });
            post.Invoke(null, new object[] { focus, Enum.ToObject(msg, 0x0100 /* WM_KEYDOWN */), (IntPtr)(int)Keys.Return, IntPtr.Zero });
        };

        [Fact]
        public void TheAckBoxOfAPausedRowAsksItsCommentInTheRow()
        {
            TickInTree("Oil pressure low", "Die change");
            Run();
            Press("btnPause");
            Settings.ForceAckComment = true;
            grid.Columns.ColumnByFieldName("AckComment").Visible = true;
            // A click on the ack box opens the comment cell's editor; typing alone acknowledges nothing, Return does.
            Mouse("OnMouseDown", 1, "AckState");
            var edit = (DevExpress.XtraEditors.ComboBoxEdit)grid.ActiveEditor;
            Assert.Equal("AckComment", grid.FocusedColumn.FieldName);
            edit.Text = "valve replaced";
            Assert.Equal(EventState.NotAcknowledged, Rows()[1].AckState);
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(edit, new object[] { new KeyEventArgs(Keys.Return) });
            Run(1000);
            Assert.Equal(new[] { EventState.Acknowledged.ToString(), "valve replaced" }, new[] { Rows()[1].AckState.ToString(), Rows()[1].AckComment });
            Assert.Null(grid.ActiveEditor);

            // The acknowledged row's comment, changed in its cell and confirmed on leaving it, reaches the server
            // with the ack time kept: the paused list read again from the server shows it.
            long acked = Rows()[1].AckUtcTicks;
            grid.ShowEditor();
            grid.ActiveEditor.Text = "seal replaced";
            OnDialog(m => m.DialogResult = DialogResult.Yes);
            All(Find<GridControl>(view.MainControl)).OfType<DataGridView>().First().Focus();
            Press("btnRefresh");
            Run();
            Assert.Equal(new[] { EventState.Acknowledged.ToString(), "seal replaced", acked.ToString() }, new[] { Rows()[1].AckState.ToString(), Rows()[1].AckComment, Rows()[1].AckUtcTicks.ToString() });
        }

        [Fact]
        public void PauseHoldsTheListAndAStoredQueryIsEditedAskedForItsVariableAndListed()
        {
            TickInTree("Oil pressure low", "Die change");
            Run();
            Press("btnPause");
            now += TimeSpan.FromSeconds(60).Ticks;
            Run();
            Assert.Equal(4, Rows().Count);

            // The stored query, chosen in the toolbar's query editor and edited in QueryConfigForm:
            // its limit becomes a variable. Storing it on the server needs the user's rights.
            ((PdaClientUser)reader.UserManager.GetCurrentUser()).ServerRights = PdaClientUser.ServerFlags.EditHdQueries | PdaClientUser.ServerFlags.SetEventQueries;
            var combo = Find<QueryEdit>(view.MainControl);
            combo.ShowPopup();
            OnDialog(f =>
            {
                var config = (QueryConfigForm)f;
                config.SelectedQuery = config.GetServerQueries().Single();
                var qc = All(f).OfType<QueryControl>().Single();
                Click(All(qc).OfType<PictureBox>().First(p => p.Image?.Tag is int i && i == 0));
                All(qc).OfType<TextBox>().Single(t => t.Text == "variable").Text = "limit";
                f.DialogResult = DialogResult.OK;
            });
            All(combo.PopupForm).OfType<Button>().Single().PerformClick();
            Assert.Equal("Low pressure", combo.SelectedQuery.Name);
            Assert.Equal("limit", reader.EventManager.GetQueries().Single().GetVariables().Single().Name);

            // Running it asks for the variable; the result is listed.
            OnDialog(f =>
            {
                All(f).OfType<NumericUpDown>().Single(n => n.Tag as string == "limit").Value = 76;
                All(f).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            });
            Press("btnQuery");
            Run();
            Assert.Equal(new[] { 75.0 }, Rows().Select(r => r.FloatValues["Pressure"]));
            // Play again: the live list with the events that came meanwhile.
            Press("btnPlay");
            Run();
            Assert.Equal(5, Rows().Count);
        }

        private static void Click(Control c) =>
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });

        /// <summary>Shows a page of a preferences/properties dialog by its tree node and returns the page's control of that name.</summary>
        private static T Page<T>(Form f, string node, string name) where T : Control
        {
            var tree = f.Controls.OfType<TreeView>().Single();
            tree.SelectedNode = Nodes(tree.Nodes).Single(n => n.Text == node);
            return All(f).OfType<T>().Single(c => c.Name == name);
        }

        [Fact]
        public void PropertyPagesTakeEffectOnTheView()
        {
            var commander = new Commander { Client = new ViewCommander(form.Views) };
            form.Host.AddService(typeof(IViewCommander), commander);
            TickInTree("Oil pressure low", "Die change");
            Run();
            var userHd = grid.Columns.ColumnByFieldName("UserHd");
            Assert.False(userHd.Visible);
            OnDialog(f =>
            {
                Page<CheckBox>(f, "Event List", "cbShowSignalTree").Checked = false;
                Page<CheckBox>(f, "Alarms", "cbLocalAck").Checked = true;
                Page<CheckBox>(f, "Columns", "cbAckHdUser").Checked = true;
                Page<CheckBox>(f, "Commands", "cbCommandOnSelect").Checked = true;
                // A colour rule on the "Die change" events, made in FormRule and given a yellow background.
                OnDialog(r =>
                {
                    All(r).OfType<RadioButton>().Single(b => b.Name == "rbEvents").Checked = true;
                    Nodes(All(r).OfType<TreeView>().Single().Nodes).Single(n => n.Text == "Die change").Checked = true;
                    All(r).OfType<Button>().Single(b => b.Name == "btnOk").PerformClick();
                });
                Page<Button>(f, "Style", "btnAdd").PerformClick();
                var rules = (GridView)All(f).OfType<GridControl>().Single().MainView;
                rules.SetRowCellValue(rules.RowCount - 1, rules.Columns.ColumnByFieldName("BackColor"), System.Drawing.Color.Yellow);
                All(f).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            });
            ((IViewWithProperties)view).ShowProperties(form);
            Run(1000);

            Assert.DoesNotContain(All(view.MainControl).OfType<HdSignalTreeControl>(), t => t.Visible);
            Assert.True(userHd.Visible);
            int die = Rows().FindIndex(r => r.Name == "Die change" && grid.FocusedRowHandle != grid.GetRowHandle(Rows().IndexOf(r)));
            var cell = typeof(GridView).GetMethod("GetCellAppearance", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal(System.Drawing.Color.Yellow, ((DevExpress.Utils.AppearanceObject)cell.Invoke(grid, new object[] { die, userHd, false, false })).BackColor);
            // Commands on select: a click sends the row's command.
            Mouse("OnMouseDown", 1, "Message");
            Assert.Single(commander.Sent);
            // Local acknowledge in alarm mode: the alarm is marked here, the server is not asked.
            Press("btnAlarm");
            Run();
            Press("btnAckAll");
            Assert.True(Rows().Single().Ack);
            Assert.DoesNotContain(reader.Server.Stores.SelectMany(st => st.Events), e => e.Ack);
        }

        [Fact]
        public void AnAckOrTriggerConditionOpenedForEditingKeepsItsValue()
        {
            // FormRule's Edit hands the condition to FormExpression before showing it; OK gives it back unchanged.
            var type = typeof(View.EventTable.EventTable).Assembly.GetType("qualelia.View.EventTable.Dialogs.FormExpression");
            foreach (var field in new[] { View.Utility.RuleField.Ack, View.Utility.RuleField.Trigger })
                using (var f = (Form)Activator.CreateInstance(type, new object[] { reader }))
                {
                    type.GetMethod("SetExpression").Invoke(f, new object[] { new View.EventTable.RuleExpression(field, "1") });
                    f.Show();
                    Assert.Equal("1", ((View.EventTable.RuleExpression)type.GetMethod("GetExpression").Invoke(f, null)).Value);
                }
        }

        [Fact]
        public void PropertyPagesNameTheirFieldsBesideThem()
        {
            var unnamed = new List<string>();
            OnDialog(f =>
            {
                var tree = f.Controls.OfType<TreeView>().Single();
                foreach (var node in Nodes(tree.Nodes))
                {
                    tree.SelectedNode = node;
                    var shown = All(f).Where(c => c.Visible).ToList();
                    var captions = shown.Where(c => c is Label || c is CheckBox).ToList();
                    unnamed.AddRange(captions.OfType<Label>().Where(l => l.Text.Length > 0 && l.Text.All(char.IsDigit)).Select(l => node.Text + ": " + l.Name + " reads " + l.Text));
                    // A field with no caption of its own has one on its row, left of it.
                    foreach (var field in shown.Where(c => c is NumericUpDown || c is View.Utility.ButtonColorEdit || c is View.Utility.GenericValueEditor))
                    {
                        var r = field.Parent.RectangleToScreen(field.Bounds);
                        if (!captions.Select(l => l.Parent.RectangleToScreen(l.Bounds)).Any(b => b.Right <= r.Left && b.Top < r.Bottom && r.Top < b.Bottom))
                            unnamed.Add(node.Text + ": " + field.Name + " has no caption beside it");
                    }
                }
                f.DialogResult = DialogResult.Cancel;
            });
            ((IViewWithProperties)view).ShowProperties(form);
            Assert.Empty(unnamed);
        }

        [Fact]
        public void PreferencesGiveNewViewsTheirDefaults()
        {
            var before = new View.EventTable.EventTableSettings(View.Utility.Enums.HostType.View);
            try
            {
                OnDialog(f =>
                {
                    Page<CheckBox>(f, "Columns", "cbAckHdUser").Checked = true;
                    All(f).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                });
                All(form).OfType<MenuStrip>().First().Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripItem>())
                    .Single(i => i.Text == "&Preferences...").PerformClick();
                Assert.False(grid.Columns.ColumnByFieldName("UserHd").Visible);
                var fresh = form.AddView(plugins.Plugins.Single(), "EventTable");
                Assert.True(((GridView)Find<GridControl>(fresh.MainControl).MainView).Columns.ColumnByFieldName("UserHd").Visible);
            }
            finally
            {
                before.SaveToRegistry();
            }
        }

        [Fact]
        public void AlarmModeListsTheUnacknowledgedAlarmAndQueuesItsSound()
        {
            var log = new Log { Level = Level.Warning };   // what the client's log file takes
            garroVik.Logger = log;
            TickInTree("Oil pressure low", "Die change");
            // As in the client, the reader advances before the user turns to the alarms.
            Run();
            Press("btnAlarm");
            Run();
            // One row per alarm signal: its newest state.
            var alarm = Assert.Single(Rows());
            Assert.Equal("Tom", alarm.TextValues["Operator"]);
            // A new alarm sounds. No sound device and no sound file here: the attempt and its error are logged.
            now += TimeSpan.FromSeconds(120).Ticks;
            Run();
            Assert.Equal("Ida", Assert.Single(Rows()).TextValues["Operator"]);
            Assert.Contains("Playing horn.wav", log.Lines);
            Assert.Contains(log.Lines, l => l.StartsWith("Error playing horn.wav"));
            garroVik.Logger = null;
        }

        [Fact]
        public void ParetoCountsTheAlarms()
        {
            TickInTree("Oil pressure low", "Die change");
            Run(500);
            OnDialog(f => f.DialogResult = DialogResult.OK);
            Press("btnPareto");
            Run();
            var counts = Enumerable.Range(0, grid.RowCount).Select(h => (ParetoReaderData)grid.GetRow(h)).ToList();
            Assert.Equal(new long[] { 3, 1 }, counts.Select(c => c.Count));
        }

        private class Commander : IViewCommander
        {
            public readonly List<IViewCommand> Sent = new List<IViewCommand>();
            public ViewCommander Client;
            public IViewTree CreateViewTree() => Client?.CreateViewTree();
            public IViewTree CreateViewTree(IViewContainer subContainer) => null;
            public List<string> GetNames(List<string> viewIds) => viewIds;
            public IViewContainer GetParentContainer(IView containedView) => null;
            public void SendCommand(IViewCommand command, IViewContainer container = null) => Sent.Add(command);
            public void SendCommand(IViewCommand command, List<string> viewIds, IViewContainer container = null) => Sent.Add(command);
            public void SendCommand(IViewCommand command, List<string> viewIds, string focusViewId, IViewContainer container = null) => Sent.Add(command);
        }

        [Fact]
        public void DoubleClickedRowSendsItsCommandAndRowsCopyAndExport()
        {
            var commander = new Commander();
            form.Host.AddService(typeof(IViewCommander), commander);
            TickInTree("Oil pressure low");
            Run();
            Mouse("OnMouseUp", 1, "Message");
            Mouse("OnDoubleClick", 1, "Message");
            var command = (EventRowCommand)Assert.Single(commander.Sent);
            Assert.Equal(Rows()[1].UtcTicks, command.Stamp.Ticks);
            Assert.Equal("Oil pressure low", command.Name);

            // Copy and export work on the selected rows of a paused table.
            Press("btnPause");
            grid.SelectAll();
            Press("btnCopy");
            Assert.Contains("Pressure back", Clipboard.GetText());
            string file = Path.Combine(Path.GetTempPath(), "events" + Guid.NewGuid() + ".csv");
            OnDialog(f =>
            {
                All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDownList).SelectedIndex = 2;
                All(f).OfType<Button>().First(b => b.Text.Contains("Save")).PerformClick();
            });
            Press("btnExport");
            Assert.Contains("Pressure back", File.ReadAllText(file));
            File.Delete(file);
        }

        [Fact]
        public void LayoutSavesAndLoadsBackAndADroppedSignalFiltersTheTable()
        {
            Settings.MaxRows = 42;
            Settings.ForceAckComment = true;
            var gridControl = Find<GridControl>(view.MainControl);
            var id = HdId.GetEventId("localhost", "Press", "[1:2]");
            var data = new DataObject(new ChannelDragObject(id));
            foreach (string handler in new[] { "OnDragOver", "OnDragDrop" })
                typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(gridControl, new object[] { new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All) });
            Run();
            Assert.Equal(new[] { id }, Settings.LiveIds);
            Assert.All(Rows(), r => Assert.Equal("Die change", r.Name));
            Assert.Single(Rows());

            string file = Path.GetTempFileName();
            form.SaveLayout(file);
            form.OpenLayout(file);
            File.Delete(file);
            var loaded = form.Views.Single().View;
            Assert.NotSame(view, loaded);
            var settings = (View.EventTable.EventTableSettings)typeof(View.EventTable.EventTable).GetField("settings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(loaded);
            Assert.True(settings.IsSame(Settings));
        }
    }
}
