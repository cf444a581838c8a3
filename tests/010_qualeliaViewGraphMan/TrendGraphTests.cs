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
            var plugin = form.Host.GetType() == null ? null : PluginCatalog.Load(Path.GetDirectoryName(typeof(GraphManager).Assembly.Location)).FindPlugin(type);
            return (T)form.AddView(plugin, type);
        }

        internal static void Pump(int ms)
        {
            for (var end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(10))
                Application.DoEvents();
        }

        // What the user sees: the control's part of the screen.
        static int shot; //DEBUG
        internal static int CountColor(Control control, Color color)
        {
            using (var bmp = new Bitmap(control.Width, control.Height))
            {
                using (var g = Graphics.FromImage(bmp))
                    g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, control.Size);
                bmp.Save("/tmp/h16shot" + (shot++) + ".png"); //DEBUG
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
                Assert.True(view.XAxis.Range.Range < range, view.XAxis.Range.Range + " " + range + " " + view.Realtime);
                long end = view.XAxis.Range.End;
                view.ExecuteCommand(new HDTimeAxisCommand(DateTime.Now, HDTimeAxisCommandType.MoveLeft));
                Pump(1000);
                Assert.True(view.XAxis.Range.End < end, view.XAxis.Range.End + " " + end);
                Assert.True(CountColor(view.MainControl, view.Config.SignalColors[0]) > 50);
            }
        }
    }
}
