using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using qualelia.ClientHost;
using Xunit;

namespace qualelia.Tests.FFT
{
    using FFTView = qualelia.View.FFT.FFTView;

    public class InspectraBandsTests
    {
        [Fact]
        public void SpectrumModuleShowsItsBandValueAndAlarm()
        {
            // A 50 Hz sine of amplitude 1 at 1 kHz; the inSpectra spectrum module {i:2} has a band at 50 Hz with an alarm above 0.5.
            string live = Path.GetTempFileName();
            var values = Enumerable.Range(0, 200).Select(i => Math.Sin(2 * Math.PI * 50 * i / 1000.0).ToString("F4", System.Globalization.CultureInfo.InvariantCulture));
            File.WriteAllText(live, "<LiveData><Channel id=\"0:1\" type=\"PA\" name=\"Sine\" unit=\"mm/s\" timebase=\"0.001\">" + string.Join(" ", values) + "</Channel>"
                + "<Inspectra id=\"{i:2}\" kind=\"spectrum\" name=\"Sine spectrum\" input=\"0:1\" lines=\"500\"><Band number=\"1\" name=\"50 Hz\" center=\"50\" delta=\"10\">"
                + "<Event number=\"1\" type=\"ALARM\" limit=\"0.5\"/></Band></Inspectra></LiveData>");
            var catalog = PluginCatalog.Load(Path.GetDirectoryName(typeof(FFTView).Assembly.Location));
            using (var form = new MainForm(catalog))
            {
                HdConnect.Connect(form, null, live);
                form.Show();
                var view = (FFTView)form.AddView(catalog.FindPlugin("FFTView"), "FFTView", "Spectrum");
                view.AddChannel("{i:2}");
                var curve = view.Manager.AcManager.Curves.Single();
                Assert.Equal("{i:2}", curve.InspectraId);
                for (DateTime end = DateTime.Now.AddSeconds(4); DateTime.Now < end && curve.GetFrontCurveData() == null; System.Threading.Thread.Sleep(20))
                    Application.DoEvents();
                var band = curve.GetFrontCurveData().BandInformations.Single();
                Assert.Equal("50 Hz", band.BandName);
                Assert.InRange(band.Result.Peak, 0.5, 1.1);
                Assert.True(band.Result.EventResults.Single().Value, "alarm");
                // The band pane draws the alarm's limit line (red) from the module's event settings, and the band table colours the alarm cell red.
                view.MainControl.FindForm().WindowState = FormWindowState.Maximized;
                view.BtnShowSpectrumSlaveTableClick();
                for (DateTime end = DateTime.Now.AddSeconds(3); DateTime.Now < end; System.Threading.Thread.Sleep(20))
                    Application.DoEvents();
                Control slaves = view.AllSlavesManager.AllSlavesControl;
                foreach (Control c in new Control[] { FFTViewTests.All(slaves).OfType<qualelia.View.FFT.SpectrumSlaveChart>().Single(),
                    FFTViewTests.All(FFTViewTests.All(slaves).OfType<qualelia.View.FFT.Tables.SpectrumBandsTableControl>().Single()).OfType<DataGridView>().Single() })
                    Assert.True(FFTViewTests.Colours(c).Any(colour => colour.ToArgb() == System.Drawing.Color.Red.ToArgb()), c.GetType().Name);

                // A band or combination that the module no longer reports leaves its table: two rows shown, then values for the first only.
                var bands = FFTViewTests.All(slaves).OfType<qualelia.View.FFT.Tables.SpectrumBandsTableControl>().Single();
                var bandRows = (System.ComponentModel.BindingList<qualelia.View.FFT.Tables.SpectrumBandValuesForTableExtended>)FFTViewTests.All(bands).OfType<DevExpress.XtraGrid.GridControl>().Single().DataSource;
                var band1 = bandRows.Single();
                var ids = new System.Collections.Generic.List<Guid> { band1.CurveGuid };
                var band2 = new qualelia.View.FFT.Tables.SpectrumBandValuesForTableExtended(view.AllSlavesManager.SpectrumManager.AcManager as qualelia.View.FFT.SpectrumSlaveAcManager) { CurveGuid = band1.CurveGuid, BandNumber = 2, BandName = "100 Hz" };
                bands.UpdateDataSource(new[] { band1, band2 }.ToList(), ids);
                bands.UpdateDataSource(new[] { band1 }.ToList(), ids);
                Assert.Equal(new[] { "50 Hz" }, bandRows.Select(r => r.BandName));
                var combinations = FFTViewTests.All(slaves).OfType<qualelia.View.FFT.Tables.SpectrumCombinationTableControl>().Single();
                var combination1 = new cytaRio.Shared.Inspectra.SpectrumCombinationValuesForTable { CurveGuid = ids[0], CombinationNumber = 1 };
                combinations.UpdateDataSource(new[] { combination1, new cytaRio.Shared.Inspectra.SpectrumCombinationValuesForTable { CurveGuid = ids[0], CombinationNumber = 2 } }.ToList(), ids);
                combinations.UpdateDataSource(new[] { combination1 }.ToList(), ids);
                Assert.Equal(new[] { 1 }, ((System.ComponentModel.BindingList<cytaRio.Shared.Inspectra.SpectrumCombinationValuesForTable>)FFTViewTests.All(combinations).OfType<DevExpress.XtraGrid.GridControl>().Single().DataSource).Select(r => r.CombinationNumber));
            }
        }

        [Fact]
        public void CycleViewShowsTheCyclesOfADroppedCycleModule()
        {
            // A 50 Hz sine at 1 kHz cut into cycles by a pulse every 100 samples: each cycle holds five sine periods.
            string live = Path.GetTempFileName();
            var values = Enumerable.Range(0, 100).Select(i => Math.Sin(2 * Math.PI * 50 * i / 1000.0).ToString("F4", System.Globalization.CultureInfo.InvariantCulture));
            File.WriteAllText(live, "<LiveData><Channel id=\"0:1\" name=\"Sine\" unit=\"mm/s\" timebase=\"0.001\">" + string.Join(" ", values) + "</Channel>"
                + "<Channel id=\"0:2\" name=\"Trigger\" digital=\"true\" timebase=\"0.001\">1 " + string.Join(" ", Enumerable.Repeat("0", 99)) + "</Channel>"
                + "<Inspectra id=\"{i:3}\" kind=\"cycle\" name=\"Cycles\" input=\"0:1\" trigger=\"0:2\" cycles=\"1\"/></LiveData>");
            var catalog = PluginCatalog.Load(Path.GetDirectoryName(typeof(FFTView).Assembly.Location));
            using (var form = new MainForm(catalog))
            {
                HdConnect.Connect(form, null, live);
                form.Show();
                var view = (FFTView)form.AddView(catalog.FindPlugin("CycleView"), "CycleView", "Cycle");
                var drop = new DragEventArgs(new DataObject(new qualelia.Client.View.InspectraChannelDragObject("{i:3}")), 0, 10, 10, DragDropEffects.Copy, DragDropEffects.None);
                foreach (string handler in new[] { "OnDragEnter", "OnDragDrop" })
                    typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(view.Manager.Chart, new object[] { drop });
                var curve = view.Manager.AcManager.Curves.Single();
                for (DateTime end = DateTime.Now.AddSeconds(4); DateTime.Now < end && curve.GetFrontCurveData() == null; System.Threading.Thread.Sleep(20))
                    Application.DoEvents();
                // Sample 5 of a cycle is a sine crest, sample 15 a trough.
                Assert.Equal(1, curve.VisibleValueAt(5, qualelia.View.FFT.ScaleType.Linear), 1);
                Assert.Equal(-1, curve.VisibleValueAt(15, qualelia.View.FFT.ScaleType.Linear), 1);
            }
        }
    }
}
