using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using qualelia.View.Orbit.Dialogs;
using cytaRio.Shared.Inspectra;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.ClientHost;
using qualelia.LiveData.Stub;
using qualelia.View.Orbit;
using Xunit;

namespace qualelia.Tests.Orbit
{
    public class OrbitViewTests
    {
        private const long Second = TimeSpan.TicksPerSecond;
        private long clock = 600_000_000_000_000_000;

        private static string Sample(string name, [CallerFilePath] string here = "") =>
            Path.Combine(Path.GetDirectoryName(here), "..", "..", "examples", "data", name);

        // The client with the orbit plugin of its folder and the live channels of orbit.live.xml (the
        // services of File > Connect, with a clock the test moves).
        private MainForm Client(out IViewPlugin plugin)
        {
            var catalog = PluginCatalog.Load(Path.GetDirectoryName(typeof(OrbitViewPlugin).Assembly.Location));
            plugin = catalog.FindPlugin("OrbitView");
            var form = new MainForm(catalog);
            var live = LiveDataProvider.Load(Sample("orbit.live.xml"), () => clock);
            form.Host.DataProvider = live;
            form.Host.AddService(typeof(IChannelIdParser), new LiveChannelIdParser(live));
            form.Host.AddService(typeof(IInspectraInfoProvider), live);
            form.Show();
            return form;
        }

        // The properties dialog's "add XY pair": a value and a base axis, the pair on them.
        private static void AddXYPair(OrbitView view)
        {
            ManagerSettings settings = view.Manager.CreateSettings();
            settings.acSettings.AxisSettingsList.Add(new AxisValueSettings(1, false, view.Mode));
            settings.abSettings.AxisSettingsList.Add(new AxisBaseSettings(1, view.Mode, false));
            settings.acSettings.ItemSettingsList.Add(new ItemXYPairSettings(settings.acSettings)
            {
                XSignalID = "0:1", YSignalID = "0:2", EnableID = "0:3", ResetId = "0:4", TrackedPairs = 100
            });
            view.Manager.ApplySettings(settings);
        }

        // The host's advance of a realtime view, every 50 ms up to the time.
        private double[] AdvanceTo(OrbitView view, long start, double seconds)
        {
            while (clock < start + (long)(seconds * Second))
            {
                clock = Math.Min(clock + Second / 20, start + (long)(seconds * Second));
                view.AdvanceInspectraTime(clock);
                view.AdvanceTime(clock, false);
            }
            view.Manager.AcManager.Items.OfType<ItemXYPair>().Single().GetVisibleExtremes(out double min, out double max);
            return new[] { min, max };
        }

        [Fact]
        public void OrbitAndCircleViewAreOfferedAndOpen()
        {
            using (var form = Client(out IViewPlugin plugin))
            {
                Assert.IsType<OrbitViewPlugin>(plugin);
                Assert.Equal(new[] { "OrbitView", "CircleView" }, plugin.GetViews().Select(v => v.Type));
                var orbit = (OrbitView)form.AddView(plugin, "OrbitView");
                var circle = (OrbitView)form.AddView(plugin, "CircleView");
                Assert.Equal(OrbitView.ViewMode.Orbit, orbit.Mode);
                Assert.Equal(OrbitView.ViewMode.Circle, circle.Mode);
                Assert.True(orbit.MainControl.Visible);
            }
        }

        [Fact]
        public void XYPairTakesSamplesWhileTriggeredAndResetClearsIt()
        {
            using (var form = Client(out IViewPlugin plugin))
            {
                var view = (OrbitView)form.AddView(plugin, "OrbitView");
                long start = clock;
                AddXYPair(view);
                Assert.True(view.Manager.Chart.Visible);
                view.AdvanceInspectraTime(clock);
                view.AdvanceTime(clock, false);
                double[] first = AdvanceTo(view, start, 0.5);
                Assert.InRange(first[0], -1, 1);
                Assert.InRange(first[1], first[0], 0.9);
                Assert.Equal(first, AdvanceTo(view, start, 1.0));    // trigger off: nothing taken
                Assert.Equal(1, AdvanceTo(view, start, 1.5)[1], 2);  // on again from t = 1 s, y = 1
                Assert.Equal(double.NegativeInfinity, AdvanceTo(view, start, 4.5)[1]); // reset from 4 s
            }
        }

        [Fact]
        public void ManualScaleRestoresTheRangeSetForTheBaseAxis()
        {
            using (var form = Client(out IViewPlugin plugin))
            {
                var view = (OrbitView)form.AddView(plugin, "OrbitView");
                AddXYPair(view);
                ManagerSettings settings = view.Manager.CreateSettings();
                AxisBaseSettings pairAxis = settings.abSettings.AxisSettingsList.Single(a => !a.MainAxis);
                pairAxis.ManualMin = 0;
                pairAxis.ManualMax = 5;
                view.Manager.ApplySettings(settings);
                // zoomed in, then back by the toolbar's manual scale
                AxisBase axis = view.Manager.AbManager.Axes.Single(a => !a.MainAxis);
                axis.CurrentScale.SetRange(1, 2);
                view.BtnManualScaleClick(null, EventArgs.Empty);
                Assert.Equal(new[] { 0.0, 5 }, new[] { axis.CurrentScale.Min, axis.CurrentScale.Max });
            }
        }

        // An orbit view on the inSpectra orbit module of orbit.live.xml, 3.5 s after the start.
        private OrbitView OrbitOfInspectra(MainForm form, IViewPlugin plugin, out long start)
        {
            var view = (OrbitView)form.AddView(plugin, "OrbitView");
            start = clock;
            view.AddChannel("{i:1}");
            for (int i = 1; i <= 70; i++)
            {
                clock = start + i * Second / 20;
                view.AdvanceInspectraTime(clock);
                view.AdvanceTime(clock, false);
            }
            for (DateTime until = DateTime.Now.AddMilliseconds(300); DateTime.Now < until; System.Threading.Thread.Sleep(10))
                Application.DoEvents();   // the view's 75 ms timer draws the new orbits
            return view;
        }

        [Fact]
        public void OrbitCurveDrawsTheInspectraOrbitOfTheTwoSines()
        {
            using (var form = Client(out IViewPlugin plugin))
            {
                var view = OrbitOfInspectra(form, plugin, out long start);
                ItemCurve curve = view.Manager.AcManager.Curves.Single();
                Assert.Equal("Shaft orbit", curve.Name);
                // one orbit a turn, between key phasor pulses (at 0, 1, 2 and 3 s)
                Assert.Equal(3, curve.Buffer.Count);
                InspectraOrbitResult orbit = curve.GetMostRecentCurveData().OrbitResult;
                Assert.Equal(start + 3 * Second, orbit.X);
                Assert.Equal(1.5, orbit.XResampledValues.Max(), 1);
                Assert.Equal(1.0, orbit.YResampledValues.Max(), 1);
                Assert.Equal(0, orbit.CenterX, 1);
                // the base axis marks the bearing clearance (4 mm) and its center
                Assert.Equal(new[] { -2.0, 0, 2 }.Select(v => v.ToString()), view.Manager.AbManager.MainAxis.Layout.TickList.ticks.Select(t => t.FixedLabel));
                // the value axis marks both sides of the center
                Assert.Contains(view.Manager.AcManager.MainAxis.Layout.TickList.ticks, t => t.RelativePosition < 0);
            }
        }

        [Fact]
        public void ItemsMarkersAndZoomWorkOnTheOrbit()
        {
            using (var form = Client(out IViewPlugin plugin))
            {
                var view = OrbitOfInspectra(form, plugin, out _);
                ManagerSettings settings = view.Manager.CreateSettings();
                AcSettings ac = settings.acSettings;
                ac.ItemSettingsList.AddRange(new IItemSettings[] { new ItemRegionSettings(ac), new ItemCursorSettings(ac), new ItemTextSettings(ac), new ItemImageSettings(ac) });
                view.Manager.ApplySettings(settings);
                Assert.Equal(new[] { "ItemCursor", "ItemImage", "ItemOrbitCurve", "ItemRegion", "ItemText" },
                    view.Manager.AcManager.Items.Select(i => i.GetType().Name).OrderBy(n => n));
                using (var bitmap = new Bitmap(view.Width, view.Height))
                    view.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));

                MarkerManager markers = view.Manager.MarkerManager;
                MarkerSettings marker = markers.CreateSettings();
                marker.MarkerVisible = true;
                markers.ApplySettings(marker, new SettingsActions(false));
                markers.CenterXYMarkers();
                ScaleDouble x = view.Manager.AbManager.MainAxis.CurrentScale, y = view.Manager.AcManager.MainAxis.CurrentScale;
                Assert.Equal(Math.Sqrt(Math.Pow((x.Max - x.Min) / 2, 2) + Math.Pow((y.Max - y.Min) / 2, 2)), markers.GetDistanceBetweenMarkers(), 6);

                // a rubber band over the value axis: a smaller range, undone by the toolbar's zoom undo
                AxisValue axis = view.Manager.AcManager.MainAxis;
                double range = axis.CurrentScale.Max - axis.CurrentScale.Min;
                axis.Zoom(10, 60);
                Assert.True(view.Manager.IsZoomed());
                Assert.True(axis.CurrentScale.Max - axis.CurrentScale.Min < range);
                view.BtnZoomUndoClick(null, EventArgs.Empty);
                Assert.False(view.Manager.IsZoomed());
                Assert.Equal(range, axis.CurrentScale.Max - axis.CurrentScale.Min, 6);
            }
        }

        [Fact]
        public void PropertiesDialogSetsThePerspectiveAndUpdateTime()
        {
            using (var form = Client(out IViewPlugin plugin))
            {
                var view = OrbitOfInspectra(form, plugin, out _);
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.OfType<FDPropertiesForm>().FirstOrDefault(f => f.Visible);
                    if (dialog == null) return;
                    timer.Stop();
                    All(dialog).OfType<RadioButton>().Single(r => r.Name == "radio3D").Checked = true;
                    All(dialog).OfType<NumericUpDown>().Single(n => n.Name == "spTimerInterval").Value = 300;
                    ((Button)dialog.AcceptButton).PerformClick();
                };
                timer.Start();
                view.ShowProperties(form);
                Assert.True(view.Manager.LayoutManager.ShowPlanes);
                Assert.Equal(TimeSpan.FromMilliseconds(300), view.UpdateTime);
            }
        }

        [Fact]
        public void CursorAddedFromTheItemsMenuTakesItsTypedPosition()
        {
            using (var form = Client(out IViewPlugin plugin))
            {
                var view = OrbitOfInspectra(form, plugin, out _);
                int editors = -1;
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.OfType<FDPropertiesForm>().FirstOrDefault(f => f.Visible);
                    if (dialog == null) return;
                    timer.Stop();
                    // a right click on the Items node (the main node is selected): Add item > Add cursor
                    var tree = All(dialog).OfType<Crownwood.DotNetMagic.Controls.TreeControl>().Single();
                    Rectangle items = tree.Nodes.Single(n => n.Text == "Items").Bounds;
                    var click = new MouseEventArgs(MouseButtons.Right, 1, items.X + 5, items.Y + items.Height / 2, 0);
                    foreach (string handler in new[] { "OnMouseDown", "OnMouseUp" })
                        typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(tree, new object[] { click });
                    var menu = (ContextMenuStrip)typeof(FDPropertiesForm).GetField("contextMenu", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(dialog);
                    var addItem = (ToolStripMenuItem)menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Add item");
                    menu.Close();
                    addItem.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Add cursor").PerformClick();
                    // the new cursor's page: its top and bottom position typed
                    var positions = All(dialog).OfType<qualelia.View.Utility.DynValueEditor>().Where(c => c.Visible).ToList();
                    editors = positions.Count;
                    foreach (var position in positions)
                        All(position).OfType<TextBox>().Single().Text = "5";
                    ((Button)dialog.AcceptButton).PerformClick();
                };
                timer.Start();
                view.ShowProperties(form);
                Assert.Equal(2, editors);
                ItemCursorSettings cursor = view.Manager.CreateSettings().acSettings.ItemSettingsList.OfType<ItemCursorSettings>().Single();
                Assert.Equal(new[] { 5.0, 5.0 }, new[] { cursor.TopCursorPosition.DefaultValue, cursor.BotCursorPosition.DefaultValue });
            }
        }

        [Fact]
        public void RegionLimitedInHeightIsABandOnTheValueAxis()
        {
            using (var form = Client(out IViewPlugin plugin))
            {
                var view = OrbitOfInspectra(form, plugin, out _);
                ManagerSettings settings = view.Manager.CreateSettings();
                settings.acSettings.ItemSettingsList.Add(new ItemRegionSettings(settings.acSettings)
                {
                    Color = Color.Red, Intensity = 100, DynBottom = new qualelia.View.Utility.DynValueSettings(1.0), DynTop = new qualelia.View.Utility.DynValueSettings(2.0)
                });
                view.Manager.ApplySettings(settings);
                ScaleDouble y = view.Manager.AcManager.MainAxis.CurrentScale;
                using (var bitmap = new Bitmap(400, 300))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        g.SetClip(new Rectangle(0, 0, 400, 300));   // the chart's paint clips to its plane
                        view.Manager.AcManager.Items.OfType<ItemRegion>().Single().Paint(g, 0);
                    }
                    var red = new List<Point>();
                    for (int i = 0; i < 400; i++)
                        for (int j = 0; j < 300; j++)
                            if (bitmap.GetPixel(i, j).ToArgb() == Color.Red.ToArgb()) red.Add(new Point(i, j));
                    // full width, from the pixel of 2 down to the pixel of 1 on the value axis
                    Assert.Equal(new[] { 0, 399 }, new[] { red.Min(p => p.X), red.Max(p => p.X) });
                    Assert.Equal(new[] { y.TransformToPixel(2), y.TransformToPixel(1) - 1 }, new[] { red.Min(p => p.Y), red.Max(p => p.Y) });
                }
            }
        }

        [Fact]
        public void PrintDrawsTheOrbitInItsColour()
        {
            using (var form = Client(out IViewPlugin plugin))
            {
                var view = OrbitOfInspectra(form, plugin, out _);
                Assert.Single(view.GetPrintableObjects());
                Color colour = view.Manager.AcManager.GetColorOfItem(0);
                using (var bitmap = new Bitmap(800, 600))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                        ((IPrintable)view).Print(g, new Rectangle(0, 0, 800, 600));
                    int hits = 0;
                    for (int i = 0; i < 800; i++)
                        for (int j = 0; j < 600; j++)
                            if (bitmap.GetPixel(i, j).ToArgb() == colour.ToArgb()) hits++;
                    Assert.True(hits > 100, hits + " pixels of the curve colour");
                }
            }
        }

        // The analyzer's part: one inSpectra input ({i:0}, an orbit module) and its results.
        private class Analyzer : IOfflineInputs, IInspectraInfoProvider
        {
            public int GetNrOfflineInspectraInputs() => 1;
            public void RemoveInput(string inspectraId) { }
            public void AddMainSignals(List<string> mainIds) { }
            public void ReplaceMainSignals(List<string> mainIds) { }
            public object GetInspectraInfo(string id) => id == "{i:0}" ? new OrbitInfo(0, "Analyzed") { CalculationProperties = new OrbitCalculationProperties() } : null;
            public bool IsInCycleModuleType(string id) => false;
        }

        private class Results : OfflineResult
        {
            public List<object> List = new List<object>();
            public override System.Collections.IEnumerator SubResultIterator => List.GetEnumerator();
            public override int NrSubResults => List.Count;
            public override object LastSubResult => List.Last();
        }

        [Fact]
        public void OfflineResultsOfTheAnalyzerBecomeOrbits()
        {
            using (var form = Client(out IViewPlugin _))
            {
                var analyzer = new Analyzer();
                form.Host.AddService(typeof(IOfflineInputs), analyzer);
                form.Host.AddService(typeof(IInspectraInfoProvider), analyzer);
                var view = (OrbitView)new OrbitViewPlugin("ANALYZER").CreateView("OrbitView", form.Host);
                new Form { Controls = { view }, MdiParent = form }.Show();
                view.OnChannelsUpdated();
                Assert.Equal("Analyzed", view.Manager.AcManager.Curves.Single().Name);
                var results = new Results();
                for (int n = 1; n <= 2; n++)
                    results.List.Add(new InspectraOrbitResult { Counter = n, X = n, XResampledValues = new[] { n, 0.0, -n, 0 }, YResampledValues = new[] { 0.0, n, 0, -n } });
                view.Results = new OfflineResultCollection { results };
                view.Manager.ProcessAllNewData();
                ItemCurve curve = view.Manager.AcManager.Curves.Single();
                Assert.Equal(2, curve.Buffer.Count);
                Assert.Equal(2, curve.GetMostRecentCurveData().OrbitResult.XResampledValues.Max());
            }
        }

        static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        static IEnumerable<Crownwood.DotNetMagic.Controls.Node> All(Crownwood.DotNetMagic.Controls.NodeCollection nodes) => nodes.SelectMany(n => new[] { n }.Concat(All(n.Nodes)));

        [Fact]
        public void LayoutSavesAndLoadsBack()
        {
            string file = Path.GetTempFileName();
            using (var form = Client(out IViewPlugin plugin))
            {
                var view = (OrbitView)form.AddView(plugin, "OrbitView", "Shaft");
                AddXYPair(view);
                form.SaveLayout(file);
            }
            var channels = new List<string>();
            var doc = new XmlDocument();
            doc.Load(file);
            new OrbitViewPlugin().GetChannels(doc.DocumentElement, channels);
            Assert.Equal(new[] { "0:1", "0:2" }, channels.Where(c => c != ""));
            using (var form = Client(out IViewPlugin plugin))
            {
                form.OpenLayout(file);
                var view = (OrbitView)form.Views.Single().View;
                Assert.Equal("Shaft", view.ViewName);
                var loaded = new List<string>();
                view.GetChannels(loaded);
                Assert.Equal(new[] { "0:1", "0:2", "0:3", "0:4" }, loaded);
            }
            File.Delete(file);
        }
    }
}
