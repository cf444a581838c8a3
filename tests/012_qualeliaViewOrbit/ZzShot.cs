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
                Application.ThreadException += (o, e) => Console.WriteLine("DBG TE " + e.Exception);
                view.Manager.Chart.Refresh();
                var c = view.Manager.Chart;
                Console.WriteLine("DBG handle=" + c.IsHandleCreated + " wt=" + c.WindowTarget.GetType().Name);
                int paints = 0; c.Paint += (o, e) => paints++;
                for (int i = 0; i < 10; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(50); }
                c.Invalidate(); c.Update();
                Console.WriteLine("DBG paints=" + paints);
                for (int i = 0; i < 30; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(50); }
                Console.WriteLine("DBG chart " + c.Bounds + " vis=" + c.Visible + " parent=" + c.Parent?.GetType().Name + " idx=" + view.Controls.GetChildIndex(c) + " n=" + view.Controls.Count);
                foreach (Control cc in view.Controls) Console.WriteLine("DBG child " + cc.GetType().Name + " " + cc.Bounds + " " + cc.Visible);
                try { using (var bmp = new System.Drawing.Bitmap(c.Width, c.Height)) { c.DrawToBitmap(bmp, new System.Drawing.Rectangle(0, 0, c.Width, c.Height)); bmp.Save("/tmp/orbit/chart.png"); } } catch (Exception e) { Console.WriteLine("DBG " + e); }
                Process.Start("import", "-window root /tmp/orbit/shot_xy.png").WaitForExit();
            }
        }
    }
}
