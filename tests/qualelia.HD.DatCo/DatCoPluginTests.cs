using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DatCoHost;
using qualelia.DatCoordinator.Plugin;
using qualelia.HD.Common;
using qualelia.HD.DatCo;
using qualelia.HdServer.Stub;
using qualelia.Logging;
using Xunit;

namespace qualelia.Tests.HdDatCo
{
    public class DatCoPluginTests
    {
        private static IDatCoPlugin6 LoadPlugin() => Host.LoadPlugin(typeof(ImportTask).Assembly.Location, new Services());

        private static T Find<T>(Control parent, string name) where T : Control =>
            (T)parent.Controls.Find(name, true).First();

        [Fact]
        public void ImportControlEditsTheSettingsThatPersist()
        {
            var task = (ImportTask)LoadPlugin().CreateTask("qualeliaHD import", new Job());
            var control = (Control)task.GetControl();
            ((IPluginControl)control).LoadData(task, null);
            Find<TextBox>(control, "tbServer").Text = "localhost";
            Find<ComboBox>(control, "cbStore").Text = "Line1";
            Find<TextBox>(control, "tbPassword").Text = "secret";
            Find<NumericUpDown>(control, "udDataCap").Value = 2;
            ((IPluginControl)control).SaveData();

            string saved = task.XmlSerializerIsCrap;
            Assert.DoesNotContain("secret", saved);
            var copy = new ImportTask { XmlSerializerIsCrap = saved };
            Assert.Equal("localhost", copy.Config.StoreId.ServerHost, ignoreCase: true);
            Assert.Equal("Line1", copy.Config.StoreId.StoreName);
            Assert.Equal("secret", copy.Config.Password);
            Assert.Equal(2f, copy.Config.Options.DataCap.MBps);
            Assert.True(copy.IsSame(task));
        }

        [Fact]
        public void PluginLogsAndItsWorkerImportsANewFileOfTheFolder()
        {
            var plugin = LoadPlugin();
            Assert.True(garroVik.Logger != null && garroVik.Logger.IsOpen);

            var server = new HdServer.Stub.HdServer { Port = 9302 };
            server.Stores.Add(new HdStoreData { Store = new TimeReaderStore(new HdStoreId("localhost", 9302, "Line1"), new List<TimeReaderSignal>()) });
            HdWriterEndpoint.Listen(server);
            string folder = Path.Combine(Path.GetTempPath(), "datco017", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (var host = new Host(plugin, plugin.GetTasks()[0].Id, new Job()))
            {
                ((ImportTask)host.Task).Config.StoreId = new HdStoreId("localhost", 9302, "Line1");
                var done = new ManualResetEventSlim();
                host.Executed += (file, ok) => done.Set();
                host.Run(folder);

                string file = Path.Combine(folder, "..", "new.tmp");
                File.WriteAllText(file, string.Join("\n", "QDAT 1", "starttime=2024-01-01T10:00:00", "endtime=2024-01-01T10:00:03",
                    "$PDA_UtcOffset=+01:00", "[channel 1:1]", "name=Speed", "type=Real", "timebase=1", "values=1;2;3"));
                File.Move(file, Path.Combine(folder, "new.dat"));

                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
                Assert.Equal("", host.Worker.GetLastError());
                Assert.Equal(new double[] { 1, 2, 3 }, server.GetStore("Line1").Samples["[1:1]"].Y);
            }
        }
    }
}
