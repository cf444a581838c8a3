using System;
using System.Diagnostics;
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.View.Orbit;
using Xunit;

namespace qualelia.Tests.Orbit
{
    public partial class OrbitViewTests
    {
        [Fact]
        public void ZzShot()
        {
            using (var form = Client(out IViewPlugin plugin))
            {
                form.WindowState = FormWindowState.Maximized;
                var view = (OrbitView)form.AddView(plugin, "OrbitView");
                view.MainControl.FindForm().Size = new System.Drawing.Size(700, 600);
                long start = clock;
                AddXYPair(view);
                var s = view.Manager.CreateSettings();
                ((ItemXYPairSettings)s.acSettings.ItemSettingsList[0]).EnableID = "";
                view.Manager.ApplySettings(s);
                view.AdvanceInspectraTime(clock);
                view.AdvanceTime(clock, false);
                AdvanceTo(view, start, 0.9);
                for (int i = 0; i < 30; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(50); }
                Process.Start("import", "-window root /tmp/orbit/shot_xy.png").WaitForExit();
            }
        }
    }
}
