using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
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
