using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using qualelia.HdDiscovery.Stub;
using qualelia.Utilities;
using qualelia.Utilities.Discovery;
using qualelia.Utilities.Forms.DX.ServerSelection;
using qualelia.Utilities.Interfaces;
using Xunit;

namespace qualelia.Tests.ServerSelection
{
    public class ServerSelectionTests
    {
        private static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        private static IProfiler NewProfiler(string key) => new Profiler(@"Software\qualelia\tests014\" + key, false);

        private static ControlServerPicker Picker(Form form, IProfiler profiler, ConnectHandler handler)
        {
            var picker = new ControlServerPicker { Dock = DockStyle.Fill };
            picker.InitSettings(null, profiler, qualeliaSoftware.HD, DiscoveryMode.LocalHost, 100, 9180, PickerSubject.Server, false);
            picker.InitConnectionSettings(handler, ConnectCaption.Connect, false, true);
            form.Controls.Add(picker);
            picker.InitForm(form);
            return picker;
        }

        [Fact]
        public void TypedServerAndPortGoToTheConnectHandler()
        {
            string key = Guid.NewGuid().ToString("N");
            var got = new List<string>();
            using (var form = new Form { ClientSize = new Size(580, 400) })
            {
                var picker = Picker(form, NewProfiler(key), (t, s, ip, p, u, pw, st) => got.Add(t + " " + s + ":" + p));
                form.Show();
                var tbServer = Field<TextBox>(picker, "tbServer");
                tbServer.Text = "my host";
                Assert.Equal("Not a valid host name", Field<ErrorProvider>(picker, "errorProvider1").GetError(tbServer));
                tbServer.Text = "hd-a.local";
                Field<NumericUpDown>(picker, "nudPort").Value = 9181;
                Field<Button>(picker, "btnConnect").PerformClick();
            }
            Assert.Equal(new[] { "Connect hd-a.local:9181" }, got);
            NewProfiler(key).Delete("");
        }

        [Fact]
        public void DiscoveredServersShowTheirCompatibilityAndCanBePicked()
        {
            string key = Guid.NewGuid().ToString("N");
            var ok = new Dictionary<string, string> { { "HostName", "hdsrv1" }, { "Port", "9180" }, { "Version", "2.1.0" }, { "Alias", "Line 1" } };
            var tooNew = new Dictionary<string, string> { { "HostName", "hdsrv2" }, { "Port", "9190" }, { "Version", "2.2.0" }, { "MinimumClientVersion", "200" } };
            using (new HdDiscoveryResponder(qualeliaSoftware.HD, ok, tooNew))
            using (var form = new Form { ClientSize = new Size(580, 400) })
            {
                var picker = Picker(form, NewProfiler(key), null);
                form.Show();
                var list = Field<ControlServerList>(picker, "ctrlServerList");
                var items = Field<List<ServerItemDiscovery>>(list, "items");
                for (DateTime end = DateTime.UtcNow.AddSeconds(5); items.Count < 2 && DateTime.UtcNow < end;)
                    Application.DoEvents();
                Assert.Equal(new[] { "hdsrv1 Line 1 127.0.0.1", "hdsrv2  127.0.0.1" }, items.Select(i => i.Server + " " + i.Alias + " " + i.IpAddress).OrderBy(s => s));

                var view = Field<GridView>(list, "gridView");
                var appearance = typeof(GridView).GetMethod("GetCellAppearance", BindingFlags.NonPublic | BindingFlags.Instance);
                Func<string, Color> color = server => ((DevExpress.Utils.AppearanceObject)appearance.Invoke(view,
                    new object[] { view.GetRowHandle(items.FindIndex(i => i.Server == server)), view.Columns[0], false, false })).ForeColor;
                Assert.Equal(Color.Red, color("hdsrv2"));
                Assert.NotEqual(Color.Red, color("hdsrv1"));

                view.FocusedRowHandle = view.GetRowHandle(items.FindIndex(i => i.Server == "hdsrv2"));
                Assert.Equal("hdsrv2:9190 127.0.0.1", picker.SelectedServer + ":" + picker.SelectedPort + " " + picker.SelectedIPAddress);
            }
            NewProfiler(key).Delete("");
        }

        [Fact]
        public void RecentListKeepsTenFavoritesStayAndBothSurviveARestart()
        {
            string key = Guid.NewGuid().ToString("N");
            IProfiler profiler = NewProfiler(key);
            for (int i = 0; i < 12; i++)
                ServerRegistryList.UpdateRegistry(profiler, qualeliaSoftware.HD, "srv" + i, new SystemMetaData(), 9180, true);
            using (var list = new ControlServerRegistryList())
            {
                list.Init(profiler, qualeliaSoftware.HD, 9180);
                list.AddToFavorites("fav", 9200);
            }

            var items = ServerRegistryList.Load(NewProfiler(key), qualeliaSoftware.HD, 9180);
            Assert.Equal(new[] { "fav" }, items.Where(i => i.Favorite).Select(i => i.Server));
            Assert.Equal(Enumerable.Range(2, 10).Select(i => "srv" + i).OrderBy(s => s), items.Where(i => !i.Favorite).Select(i => i.Server).OrderBy(s => s));
            NewProfiler(key).Delete("");
        }

        [Fact]
        public void UpdateWithoutConnectionTimeKeepsTheLastConnectionTime()
        {
            string key = Guid.NewGuid().ToString("N");
            ServerRegistryList.UpdateRegistry(NewProfiler(key), qualeliaSoftware.HD, "srv", new SystemMetaData(), 9180, true);
            long time = ServerRegistryList.Load(NewProfiler(key), qualeliaSoftware.HD, 9180).Single().LastUTCTime;
            ServerRegistryList.UpdateRegistry(NewProfiler(key), qualeliaSoftware.HD, "srv", new SystemMetaData { Alias = "Line 1" }, 9180, false);
            var item = ServerRegistryList.Load(NewProfiler(key), qualeliaSoftware.HD, 9180).Single();
            Assert.Equal("Line 1 " + time, item.Alias + " " + item.LastUTCTime);
            NewProfiler(key).Delete("");
        }

        [Fact]
        public void SaveKeepsTheTenNewestRecentServers()
        {
            string key = Guid.NewGuid().ToString("N");
            var saved = Enumerable.Range(0, 12).Select(i => new ServerItemRegistry("srv" + i, "9180", "", "", "", (1000 + i).ToString(), false)).ToList();
            ServerRegistryList.Save(NewProfiler(key), qualeliaSoftware.HD, saved);
            var items = ServerRegistryList.Load(NewProfiler(key), qualeliaSoftware.HD, 9180);
            Assert.Equal(Enumerable.Range(2, 10).Select(i => "srv" + i).OrderBy(s => s), items.Select(i => i.Server).OrderBy(s => s));
            NewProfiler(key).Delete("");
        }
    }
}
