using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.ClientHost;
using qualelia.View.GraphMan;
using Xunit;

namespace qualelia.Tests.GraphMan
{
    public class TrendGraphTests
    {
        // The client as a user starts it: its plugins from the folder, then File > Connect.
        internal static MainForm StartClient(string hdXml, string liveXml)
        {
            var form = new MainForm(PluginCatalog.Load(Path.GetDirectoryName(typeof(GraphManager).Assembly.Location)));
            HdConnect.Connect(form, Write(hdXml), Write(liveXml));
            // The views read live data through the IDataProvider2 service (the client's Connect lacks it).
            if (form.Host.DataProvider != null && form.Host.GetService(typeof(IDataProvider2)) == null)
                form.Host.AddService(typeof(IDataProvider2), form.Host.DataProvider);
            form.Show();
            return form;
        }

        internal static string Write(string xml)
        {
            if (xml == null) return null;
            string file = Path.GetTempFileName();
            File.WriteAllText(file, xml);
            return file;
        }

        internal static T AddView<T>(MainForm form, string type) where T : class, IView
        {
            return (T)form.AddView(PluginCatalog.Load(Path.GetDirectoryName(typeof(GraphManager).Assembly.Location)).FindPlugin(type), type);
        }

        internal static void Pump(int ms)
        {
            for (var end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(10))
                Application.DoEvents();
        }

        // What the user sees: the control's part of the screen.
        internal static int CountColor(Control control, Color color)
        {
            using (var bmp = new Bitmap(control.Width, control.Height))
            {
                using (var g = Graphics.FromImage(bmp))
                    g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, control.Size);
                int n = 0;
                for (int x = 0; x < bmp.Width; x++)
                    for (int y = 0; y < bmp.Height; y++)
                        if (bmp.GetPixel(x, y).ToArgb() == color.ToArgb())
                            n++;
                return n;
            }
        }

        [Fact]
        public void TrendGraphDrawsLiveChannelsAsTimeAdvances()
        {
            using (var form = StartClient(null, "<LiveData><Channel id=\"0:1\" name=\"Level\" timebase=\"0.1\">0 20 40 60 80 100 80 60 40 20</Channel></LiveData>"))
            {
                var view = AddView<GraphManager>(form, "TrendGraph");
                view.AddChannel("0:1");
                for (int i = 0; i < 20; i++)
                {
                    Pump(100);
                    view.AdvanceTime(DateTime.Now.Ticks, i == 0);
                }
                Pump(200);
                Assert.True(CountColor(view.MainControl, view.Config.SignalColors[0]) > 50);
            }
        }

        internal const string Hd = "<HdData host=\"localhost\" port=\"9180\"><User name=\"op\" password=\"op\" current=\"true\"/>"
            + "<Store name=\"Line1\" type=\"Time\"><Signal id=\"[1:1]\" name=\"Speed\" unit=\"m/min\"><Samples start=\"-600\" step=\"10\">"
            + "0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100 0 100"
            + "</Samples></Signal></Store></HdData>";

        internal static readonly string SpeedId = qualelia.HD.Common.HdId.GetId("localhost", "Line1", qualelia.HD.Common.HdChannelType.TimeAnalog, "[1:1]");

        // The HD trend graph needs no licence: the client lets it request data in realtime.
        [Fact]
        public void HdTrendGraphDrawsInRealtime()
        {
            using (var form = StartClient(Hd, null))
            {
                var view = AddView<HdGraphManager>(form, "HdTrendGraph");
                view.AddChannel(SpeedId);
                Pump(2500);
                Assert.True(CountColor(view.MainControl, view.Config.SignalColors[0]) > 50);
            }
        }

        internal static void Call(Control control, string handler, EventArgs args) =>
            typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(control, new object[] { args });

        // View > Channels' HD tree drags a ChannelDragObject of the signal's HD id; connected to an HD data file alone.
        [Fact]
        public void HdSignalDraggedFromTheChannelsTreeIsDrawn()
        {
            using (var form = StartClient(Hd, null))
            {
                var view = AddView<HdGraphManager>(form, "HdTrendGraph");
                var data = new DataObject(new ChannelDragObject(SpeedId));
                var over = new DragEventArgs(data, 0, 10, 10, DragDropEffects.Copy, DragDropEffects.None);
                Call(view, "OnDragOver", over);
                Assert.Equal(DragDropEffects.Copy, over.Effect);
                Call(view, "OnDragDrop", new DragEventArgs(data, 0, 10, 10, DragDropEffects.Copy, DragDropEffects.Copy));
                Pump(1500);
                Assert.True(CountColor(view.MainControl, view.Config.SignalColors[0]) > 50);
            }
        }

        [Fact]
        public void HdTrendGraphDrawsHistoricalSamplesAndZoomsAndScrolls()
        {
            using (var form = StartClient(Hd, null))
            {
                var view = AddView<HdGraphManager>(form, "HdTrendGraph");
                view.AddChannel(SpeedId);
                view.ExecuteCommand(new TimeRangeCommand(DateTime.Now.AddMinutes(-8), DateTime.Now.AddMinutes(-2)));
                Pump(1500);
                Assert.True(CountColor(view.MainControl, view.Config.SignalColors[0]) > 50);

                var range = view.XAxis.Range.Range;
                view.ExecuteCommand(new HDTimeAxisCommand(DateTime.Now, HDTimeAxisCommandType.ZoomIn));
                Pump(500);
                Assert.True(view.XAxis.Range.Range < range);
                long end = view.XAxis.Range.End;
                view.ExecuteCommand(new HDTimeAxisCommand(DateTime.Now, HDTimeAxisCommandType.MoveLeft));
                Pump(1000);
                Assert.True(view.XAxis.Range.End < end);
                Assert.True(CountColor(view.MainControl, view.Config.SignalColors[0]) > 50);
            }
        }

        [Fact]
        public void TimeAxisCommandsOfOtherViewsMoveTheRange()
        {
            using (var form = StartClient(Hd, null))
            {
                var view = AddView<HdGraphManager>(form, "HdTrendGraph");
                view.AddChannel(SpeedId);
                var commander = (IViewCommander)form.Host.GetService(typeof(IViewCommander));
                DateTime stop = DateTime.Now.AddMinutes(-2);
                commander.SendCommand(new TimeRangeCommand(stop.AddMinutes(-4), stop));
                Pump(300);
                Assert.False(view.Realtime);
                Assert.InRange(view.XAxis.Range.Range.TotalSeconds, 239, 241);
                Assert.InRange(new DateTime(view.XAxis.Range.End).ToLocalTime(), stop.AddSeconds(-2), stop.AddSeconds(2));

                commander.SendCommand(new HDTimeAxisCommand(DateTime.Now, HDTimeAxisCommandType.ZoomOutAll));
                Pump(300);
                Assert.NotInRange(view.XAxis.Range.Range.TotalSeconds, 239, 241);
            }
        }

        [Fact]
        public void LayoutSavesAndLoadsBackAndPreferencePagesTakeEffect()
        {
            string file = Path.GetTempFileName();
            using (var form = StartClient(Hd, null))
            {
                AddView<HdGraphManager>(form, "HdTrendGraph").AddChannel(SpeedId);
                Pump(300);
                form.SaveLayout(file);
            }
            using (var form = StartClient(Hd, null))
            {
                form.OpenLayout(file);
                Pump(300);
                var ids = new System.Collections.Generic.List<string>();
                ((HdGraphManager)form.Views.Single().View).GetChannelsForLicensing(ids);
                Assert.Contains(SpeedId, ids);

                // Tools > Preferences: the trend graph page changes what a new view starts with.
                var prefs = ((IViewPlugin2)PluginCatalog.Load(Path.GetDirectoryName(typeof(GraphManager).Assembly.Location)).FindPlugin("TrendGraph")).GetPreferences(form.Host);
                prefs.LoadPreferences();
                var showToolbar = (CheckBox)prefs.Nodes[0].PreferencesControl.Controls.Find("ckShowToolbar", true).Single();
                bool shown = !showToolbar.Checked;
                showToolbar.Checked = shown;
                prefs.SavePreferences();
                Assert.Equal(shown, AddView<GraphManager>(form, "TrendGraph").Config.ShowToolbar);
                showToolbar.Checked = !shown;
                prefs.SavePreferences();

                // Tools > Preferences > HD trend graph > Time: the time range typed in is that of a new HD trend graph.
                foreach (int seconds in new[] { 300, 40 })
                {
                    var hdPrefs = ((IViewPlugin2)PluginCatalog.Load(Path.GetDirectoryName(typeof(GraphManager).Assembly.Location)).FindPlugin("HdTrendGraph")).GetPreferences(form.Host);
                    var timer = new System.Windows.Forms.Timer { Interval = 200 };
                    timer.Tick += (s, e) =>
                    {
                        foreach (var dialog in Application.OpenForms.OfType<PreferencesForm>().ToList())
                        {
                            timer.Stop();
                            var tree = All(dialog).OfType<TreeView>().Single();
                            tree.Focus();
                            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Single(n => n.Text == "Time");
                            Type(All(dialog).OfType<qualelia.View.Utility.DynValueEdit>().Single(c => c.Visible), seconds.ToString());
                            var ok = (Button)dialog.AcceptButton;
                            ok.Focus();
                            ok.PerformClick();
                        }
                    };
                    timer.Start();
                    using (var dialog = new PreferencesForm(new System.Collections.Generic.List<IViewPreferences> { hdPrefs }))
                        dialog.ShowDialog(form);
                    var hdView = AddView<HdGraphManager>(form, "HdTrendGraph");
                    hdView.AddChannel(SpeedId);
                    Pump(300);
                    Assert.InRange(hdView.XAxis.Range.Range.TotalSeconds, seconds - 0.1, seconds + 0.1);
                }
            }
        }

        // Tools > Preferences > Trend graph: the orientation picked there is that of new trend graphs after the next start.
        [Fact]
        public void OrientationPickedInThePreferencesOutlastsARestart()
        {
            using (var form = StartClient(Hd, null))
            {
                var prefs = ((IViewPlugin2)PluginCatalog.Load(Path.GetDirectoryName(typeof(GraphManager).Assembly.Location)).FindPlugin("TrendGraph")).GetPreferences(form.Host);
                prefs.LoadPreferences();
                var orientation = (ComboBox)prefs.Nodes[0].PreferencesControl.Controls.Find("cbOrientation", true).Single();
                try
                {
                    orientation.SelectedIndex = (int)LayoutType.TopToBottom;
                    prefs.SavePreferences();
                    // The next start reads the preferences back from the profile.
                    Preferences.LoadFromRegistry();
                    Assert.Equal(LayoutType.TopToBottom, AddView<GraphManager>(form, "TrendGraph").LayoutType);
                }
                finally
                {
                    orientation.SelectedIndex = (int)LayoutType.RightToLeft;
                    prefs.SavePreferences();
                }
            }
        }

        [Fact]
        public void MarkerGridShowsTheValuesAtTheMarkerTimes()
        {
            string hd = Hd.Substring(0, Hd.IndexOf("<Samples")) + "<Samples start=\"-300\" step=\"60\">10 20 30 40 50 60</Samples></Signal></Store></HdData>";
            using (var form = StartClient(hd, null))
            {
                var view = AddView<HdGraphManager>(form, "HdTrendGraph");
                view.AddChannel(SpeedId);
                // Fit to the measurement range puts the two grid markers on the first and the last sample.
                view.ExecuteCommand(new HDTimeAxisCommand(DateTime.Now, HDTimeAxisCommandType.FitToMeasurementRange));
                Pump(1500);
                var grid = (DevExpress.XtraGrid.Views.Grid.GridView)view.MarkerGrid.Controls.OfType<DevExpress.XtraGrid.GridControl>().Single().MainView;
                Assert.Equal(1, grid.RowCount);
                Assert.Equal("10.000 m/min|60.000 m/min|50.000 m/min|5:00", string.Join("|", new[] { "colY1", "colY2", "colY2Y1", "colX2X1" }.Select(c => grid.GetRowCellDisplayText(0, c))));
                // The two red marker lines are drawn over the graph.
                Assert.True(CountColor(view.MainControl, Color.Red) > 100);
            }
        }

        [Fact]
        public void PropertiesDialogOfOneViewSetsAManualYScale()
        {
            using (var form = StartClient(Hd, null))
            {
                var view = AddView<HdGraphManager>(form, "HdTrendGraph");
                view.AddChannel(SpeedId);
                var axis = view.Graphs[0].yAxises[0];
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    foreach (var dialog in Application.OpenForms.OfType<PropertiesForm>().ToList())
                    {
                        // The Y axis page: manual scale from 10 to 500 typed in; the X axis page: a time range of 10 s; then OK.
                        ((RadioButton)dialog.Controls.Find("rbManualscale", true).Single()).Checked = true;
                        var editors = All(dialog).OfType<qualelia.View.Utility.DynValueEdit>().ToList();
                        Type(editors[0], "10");
                        Type(editors[1], "500");
                        var tree = All(dialog).OfType<Crownwood.DotNetMagic.Controls.TreeControl>().Single();
                        tree.Focus();
                        tree.SelectedNode = Nodes(tree.Nodes).Single(n => n.Text == "X Axis");
                        Type(All(dialog).OfType<qualelia.View.Utility.DynValueEdit>().Single(c => c.Visible), "10");
                        var ok = (Button)dialog.Controls.Find("btOk", true).Single();
                        ok.Focus();
                        ok.PerformClick();
                    }
                };
                timer.Start();
                Assert.True(view.ShowPropertiesInternal(axis));
                timer.Stop();
                Assert.Equal(ScaleModeEnum.Manual, axis.ScaleMode);
                Assert.Equal(new[] { 10.0, 500.0 }, new[] { axis.X, axis.Y });
                Assert.InRange(view.XAxis.Range.Range.TotalSeconds, 9.9, 10.1);
            }
        }

        // A custom legend text with braces in its literal part (Legend page, format Custom) shows them as typed.
        [Fact]
        public void CustomLegendTextKeepsItsBraces()
        {
            using (var form = StartClient(Hd, null))
            {
                var view = AddView<HdGraphManager>(form, "HdTrendGraph");
                view.AddChannel(SpeedId);
                var config = view.Config.Clone();
                config.LegendFormat = LegendFormat.Custom;
                config.CustomLegendString = "{%n}";
                view.Config = config;
                Pump(300);
                var channel = view.Graphs[0].yAxises[0].channelRefs[0];
                Assert.Equal("{" + channel.Name + "}", view.CustomLegend.GenerateText(channel, false));
            }
        }

        // The user clicks into the editor and types; the next click moves the focus on.
        static void Type(DevExpress.XtraEditors.TextEdit edit, string text)
        {
            edit.Focus();
            edit.MaskBox.Text = text;
        }

        [Fact]
        public void LiveYAxisPageTakesTypedLimits()
        {
            using (var form = StartClient(Hd, "<LiveData><Channel id=\"0:1\" name=\"Level\" timebase=\"0.1\">0 20 40</Channel></LiveData>"))
            {
                var view = AddView<GraphManager>(form, "TrendGraph");
                view.AddChannel("0:1");
                var axis = view.Graphs[0].yAxises[0];
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    foreach (var dialog in Application.OpenForms.OfType<PropertiesForm>().ToList())
                    {
                        // The live page's value editors: the numbers typed in are the manual limits.
                        var boxes = All(dialog).OfType<DynamicValueEditor>().Select(d => d.Controls.OfType<TextBox>().Single()).ToList();
                        boxes[0].Text = "5";
                        boxes[1].Text = "50";
                        ((Button)dialog.Controls.Find("btOk", true).Single()).PerformClick();
                    }
                };
                timer.Start();
                Assert.True(view.ShowPropertiesInternal(axis));
                timer.Stop();
                Assert.Equal(ScaleModeEnum.Manual, axis.ScaleMode);
                Assert.Equal(new[] { 5.0, 50.0 }, new[] { axis.X, axis.Y });
            }
        }

        // The graph page's signal grid: a signal removed through the row's context menu leaves the grid.
        [Fact]
        public void GraphPageRemovesASignalFromItsGrid()
        {
            using (var form = StartClient(null, "<LiveData><Channel id=\"0:1\" name=\"Level\" timebase=\"0.1\">0 20 40</Channel>"
                + "<Channel id=\"0:2\" name=\"Flow\" timebase=\"0.1\">5 6 7</Channel></LiveData>"))
            {
                var view = AddView<GraphManager>(form, "TrendGraph");
                view.AddChannel("0:1");
                view.AddChannel("0:2", false, true);
                int before = -1, after = -1;
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    foreach (var dialog in Application.OpenForms.OfType<PropertiesForm>().ToList())
                    {
                        timer.Stop();
                        var page = All(dialog).Single(c => c.GetType().Name == "SignalPropertiesTab");
                        var grid = All(page).OfType<DevExpress.XtraGrid.GridControl>().Single();
                        var rows = (DevExpress.XtraGrid.Views.Grid.GridView)grid.MainView;
                        before = rows.RowCount;
                        // The user right-clicks the first row and picks Remove signal.
                        var display = All(grid).OfType<DataGridView>().First();
                        var cell = display.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>())
                            .Select(c => display.GetCellDisplayRectangle(c.ColumnIndex, c.RowIndex, false))
                            .Select(r => new Point(r.X + r.Width / 2, r.Y + r.Height / 2))
                            .First(p => rows.CalcHitInfo(p).RowHandle == 0);
                        rows.FocusedRowHandle = 0;
                        Call(display, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, cell.X, cell.Y, 0));
                        var remove = (ToolStripItem)page.GetType().GetField("removeSignalMenuItem", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(page);
                        remove.Owner.Hide();
                        remove.PerformClick();
                        after = rows.RowCount;
                        ((Button)dialog.Controls.Find("btCancel", true).Single()).PerformClick();
                    }
                };
                timer.Start();
                view.ShowPropertiesInternal(view.Graphs[0]);
                Assert.Equal(new[] { 2, 1 }, new[] { before, after });
            }
        }

        [Fact]
        public void EveryPropertiesPageLiesWithinReach()
        {
            using (var form = StartClient(null, "<LiveData><Channel id=\"0:1\" name=\"Level\" timebase=\"0.1\">0 20 40</Channel></LiveData>"))
            {
                var view = AddView<GraphManager>(form, "TrendGraph");
                view.AddChannel("0:1");
                var outside = new System.Collections.Generic.List<string>();
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    foreach (var dialog in Application.OpenForms.OfType<PropertiesForm>().ToList())
                    {
                        timer.Stop();
                        var tree = All(dialog).OfType<Crownwood.DotNetMagic.Controls.TreeControl>().Single();
                        foreach (var node in Nodes(tree.Nodes))
                        {
                            tree.SelectedNode = node;
                            // the page scrolls as far as its panel's scroll size: each control lies inside it
                            var page = (Control)((IViewPreferencesNode)node.Tag).PreferencesControl;
                            var panel = (ScrollableControl)page.Parent;
                            var reach = new Rectangle(Point.Empty, new Size(Math.Max(panel.AutoScrollMinSize.Width, panel.ClientSize.Width), Math.Max(panel.AutoScrollMinSize.Height, panel.ClientSize.Height)));
                            outside.AddRange(All(page).Where(c => c.Visible && !reach.Contains(page.RectangleToClient(c.RectangleToScreen(new Rectangle(Point.Empty, c.Size))))).Select(c => node.Text + ": " + c.Name));
                        }
                        ((Button)dialog.Controls.Find("btCancel", true).Single()).PerformClick();
                    }
                };
                timer.Start();
                view.ShowPropertiesInternal(view);
                Assert.Empty(outside);
            }
        }

        static System.Collections.Generic.IEnumerable<Crownwood.DotNetMagic.Controls.Node> Nodes(Crownwood.DotNetMagic.Controls.NodeCollection nodes) => nodes.SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

        static System.Collections.Generic.IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        // The event signal's info strings (the HD data file's <Info> children) name its trend signal and window.
        [Fact]
        public void DoubleClickedEventRowTrendsItsSignalAroundTheEvent()
        {
            string hd = Hd.Replace("</HdData>", "<Store name=\"Alarms\" type=\"Event\"><Signal id=\"[1:1]\" name=\"Overload\">"
                + "<Info name=\"TrendSignal\" value=\"" + SpeedId + "\"/><Info name=\"TrendGraph\" value=\"0\"/><Info name=\"TrendYAxis\" value=\"0\"/>"
                + "<Info name=\"TimeSpanX\" value=\"60000\"/><Info name=\"TimeSpanX\" value=\"120000\"/></Signal>"
                + "<Event signal=\"[1:1]\" t=\"-300\" message=\"Overload\"/></Store></HdData>");
            using (var form = StartClient(hd, null))
            {
                var view = AddView<HdGraphManager>(form, "HdTrendGraph");
                var table = AddView<IView>(form, "EventTable");
                // The table posts the reader's events to the UI context it first saw (another test's thread, maybe).
                table.GetType().GetField("_uiContext", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, SynchronizationContext.Current);
                var grid = All(table.MainControl).OfType<DevExpress.XtraGrid.GridControl>().Single();
                var data = new DataObject(new ChannelDragObject(qualelia.HD.Common.HdId.GetEventId("localhost", "Alarms", "[1:1]")));
                Call(grid, "OnDragOver", new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
                Call(grid, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
                Pump(2500);
                // The user double-clicks the row's message.
                var rows = (DevExpress.XtraGrid.Views.Grid.GridView)grid.MainView;
                var display = All(grid).OfType<DataGridView>().First();
                var cell = display.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>())
                    .Select(c => display.GetCellDisplayRectangle(c.ColumnIndex, c.RowIndex, false))
                    .Select(r => new Point(r.X + r.Width / 2, r.Y + r.Height / 2))
                    .First(p => { var h = rows.CalcHitInfo(p); return h.RowHandle == 0 && h.Column?.FieldName == "Message"; });
                Cursor.Position = display.PointToScreen(cell);
                Call(display, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, cell.X, cell.Y, 0));
                Call(display, "OnDoubleClick", EventArgs.Empty);
                Pump(1000);
                var ids = new System.Collections.Generic.List<string>();
                view.GetChannelsForLicensing(ids);
                Assert.Equal(new[] { SpeedId }, ids);
                Assert.InRange(view.XAxis.Range.Range.TotalSeconds, 179, 181);
                long end = ((qualelia.HD.Common.EventReaderData)rows.GetRow(0)).UtcTicks + TimeSpan.FromMinutes(2).Ticks;
                Assert.InRange(view.XAxis.Range.End, end - TimeSpan.TicksPerSecond, end + TimeSpan.TicksPerSecond);
                view.MainControl.FindForm().BringToFront();
                Pump(500);
                Assert.True(CountColor(view.MainControl, view.Config.SignalColors[0]) > 20);
            }
        }

        [Fact]
        public void OpenInAnalyzerWritesAnHdqFileOfTheGraphRange()
        {
            string dir = Path.GetDirectoryName(typeof(GraphManager).Assembly.Location), log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("PATH", dir + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("QUALELIA_ANALYZER_LOG", log);
            using (var form = StartClient(Hd, null))
            {
                var view = AddView<HdGraphManager>(form, "HdTrendGraph");
                view.AddChannel(SpeedId);
                view.ExecuteCommand(new TimeRangeCommand(DateTime.Now.AddMinutes(-6), DateTime.Now.AddMinutes(-1)));
                Pump(300);
                // The graph's context menu: Open Analyzer.
                view.OnShowPopup(view.Graphs[0], Point.Empty);
                var menu = (ContextMenuStrip)typeof(GraphManager).GetField("contextMenu", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(view);
                menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Open Analyzer").PerformClick();
                menu.Close();
                for (int i = 0; i < 100 && !File.ReadAllText(log).Contains("/reuse"); i++)
                    Pump(100);
                string opened = File.ReadAllText(log);
                Assert.Contains("hdTrendGraph1.hdq\" /reuse", opened);
                Assert.Contains("[HDQ file] type=time server=localhost portnumber=9180 store=Line1 starttime=", opened);
            }
        }

        [Fact]
        public void AnnotateWritesANoteToTheHdServer()
        {
            string hd = Hd.Replace("</HdData>", "<Store name=\"Alarms\" type=\"Event\"><Signal id=\"[1:1]\" name=\"Valve\"/></Store></HdData>");
            using (var form = StartClient(hd, null))
            {
                var view = AddView<HdGraphManager>(form, "HdTrendGraph");
                string shown = null;
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (f is qualelia.HD.Client.Forms.EventConfiguration.FormNote note)
                        {
                            note.Comment = "Valve changed";
                            note.DialogResult = DialogResult.OK;
                        }
                        else if (f.Modal)
                        {
                            shown = f.Text;
                            f.Close();
                        }
                    }
                };
                timer.Start();
                view.Annotate();
                timer.Stop();
                Assert.Null(shown);
                var server = ((qualelia.HdServer.Stub.HdReader)form.Host.GetService(typeof(qualelia.HD.Client.Interfaces.IHdReader))).Server;
                var notes = server.GetEvents("Alarms", qualelia.HD.Common.TimeRangeUtc.Infinite);
                Assert.Equal("Valve changed", notes.Single().Message);
            }
        }

        [Fact]
        public void PrintDrawsTheGraphWithItsLines()
        {
            using (var form = StartClient(Hd, null))
            {
                var view = AddView<HdGraphManager>(form, "HdTrendGraph");
                view.AddChannel(SpeedId);
                view.ExecuteCommand(new TimeRangeCommand(DateTime.Now.AddMinutes(-8), DateTime.Now.AddMinutes(-2)));
                Pump(1000);
                using (var page = new Bitmap(800, 500))
                {
                    using (var g = Graphics.FromImage(page))
                        view.Print(g, new Rectangle(0, 0, 800, 500));
                    int lines = 0;
                    for (int x = 0; x < page.Width; x++)
                        for (int y = 0; y < page.Height; y++)
                            if (page.GetPixel(x, y).ToArgb() == view.Config.SignalColors[0].ToArgb())
                                lines++;
                    Assert.True(lines > 50);
                }
            }
        }

        // A PLR HD trend graph: two signals of one graph turned into a traversing vector, whose curve is then
        // copied (Ctrl+drag); the copy reads the same HD signals as the curve.
        [Fact]
        public void CopyOfAnHdTraversingVectorIsOneToo()
        {
            var plugin = new qualelia.View.GraphManViewPlugin("PLR");
            string hd = Hd.Replace("</Store>", "<Signal id=\"[1:2]\" name=\"Width\" unit=\"mm\"><Samples start=\"-600\" step=\"10\">1 2 3 4 5 6 7 8 9 10</Samples></Signal></Store>");
            using (var form = StartClient(hd, null))
            {
                var view = (HdGraphManager)form.AddView(plugin, "HdTrendGraph");
                view.AddChannel(SpeedId);
                view.AddChannel(qualelia.HD.Common.HdId.GetId("localhost", "Line1", qualelia.HD.Common.HdChannelType.TimeAnalog, "[1:2]"), false, false);
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    foreach (var dialog in Application.OpenForms.OfType<PropertiesForm>().ToList())
                    {
                        timer.Stop();
                        ((Button)dialog.Controls.Find("btOk", true).Single()).PerformClick();
                    }
                };
                timer.Start();
                // The graph's context menu item "Convert to traversing vector".
                var item = new ToolStripMenuItem { Tag = view.Graphs[0] };
                typeof(GraphManager).GetMethod("OnConvertToTraversingVector", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(view, new object[] { item, EventArgs.Empty });
                Pump(500);
                var curve = view.Graphs[0].yAxises[0].channelRefs[0];
                Assert.True(curve.Valid);
                using (var copy = curve.Clone())
                {
                    Assert.IsType(curve.GetType(), copy);
                    Assert.True(copy.Valid);
                }
            }
        }

        [Fact]
        public void PlrHostGivesPlrTrendGraphs()
        {
            var plugin = new qualelia.View.GraphManViewPlugin("PLR");
            using (var form = StartClient(null, "<LiveData><Channel id=\"0:1\" name=\"Level\" timebase=\"0.1\">0 20 40 60 80 100 80 60 40 20</Channel></LiveData>"))
            {
                var view = (GraphManager)form.AddView(plugin, "TrendGraph");
                view.AddChannel("0:1");
                for (int i = 0; i < 15; i++)
                {
                    Pump(100);
                    view.AdvanceTime(DateTime.Now.Ticks, i == 0);
                }
                Assert.Equal("PlrXAxis", view.XAxis.GetType().Name);
                Assert.True(CountColor(view.MainControl, view.Config.SignalColors[0]) > 50);
                using (var hd = (HdGraphManager)plugin.CreateView("HdTrendGraph", form.Host))
                    Assert.Equal(148, hd.RequiredLicense);
            }
        }
    }
}
