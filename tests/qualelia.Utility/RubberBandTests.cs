using System.Drawing;
using System.Windows.Forms;
using qualelia.Utility;
using Xunit;

namespace qualelia.Tests.Utility
{
    public class RubberBandTests
    {
        // A chart-like control: paints itself white and raises no Paint event.
        class Chart : Control
        {
            protected override void OnPaint(PaintEventArgs e) { e.Graphics.Clear(Color.White); }
        }

        static Color Pixel(Control c, int x, int y)
        {
            Application.DoEvents();
            using (Bitmap b = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(b))
                    g.CopyFromScreen(c.PointToScreen(new Point(x, y)), Point.Empty, new Size(1, 1));
                return b.GetPixel(0, 0);
            }
        }

        [Fact]
        public void RubberBandIsDrawnMovedAndRemoved()
        {
            using (Form form = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), ClientSize = new Size(200, 150) })
            {
                Chart chart = new Chart { Dock = DockStyle.Fill };
                form.Controls.Add(chart);
                form.Show();
                OverlayWindowManager manager = new OverlayWindowManager(chart);
                RubberBand band = new RubberBand(manager, chart.ClientRectangle, new Point(10, 10), Color.Red, 2);

                band.MoveTo(new Point(60, 50));
                Assert.Equal(Color.Red.ToArgb(), Pixel(chart, 10, 30).ToArgb());
                Assert.Equal(Color.White.ToArgb(), Pixel(chart, 35, 30).ToArgb());

                band.MoveTo(new Point(120, 100));
                Assert.Equal(Color.White.ToArgb(), Pixel(chart, 60, 30).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), Pixel(chart, 120, 80).ToArgb());

                band.Dispose();
                chart.Update();
                Assert.Equal(Color.White.ToArgb(), Pixel(chart, 120, 80).ToArgb());
                manager.Dispose();
            }
        }
    }
}
