using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;
using qualelia.ClientHost;
using Xunit;

namespace qualelia.Tests.FFT
{
    using FFTView = qualelia.View.FFT.FFTView;
    using LayoutMode = qualelia.View.FFT.LayoutMode;
    using ScaleType = qualelia.View.FFT.ScaleType;

    public class FFTViewTests
    {
        static string Folder => Path.GetDirectoryName(typeof(qualelia.View.FFT.FFTView).Assembly.Location);

        static string LiveFile(double frequency)
        {
            // 0:7 is a 12.5 Hz sine sampled at 1 kHz (one 0.2 s period of 200 values, played in a loop).
            string file = Path.GetTempFileName();
            var values = Enumerable.Range(0, 400).Select(i => Math.Sin(2 * Math.PI * frequency * i / 1000.0).ToString("F4", System.Globalization.CultureInfo.InvariantCulture));
            File.WriteAllText(file, "<LiveData><Channel id=\"0:7\" type=\"PA\" name=\"Sine\" unit=\"mm/s\" timebase=\"0.001\">" + string.Join(" ", values) + "</Channel></LiveData>");
            return file;
        }

        [Fact]
        public void FFTAndCycleViewsAreOfferedAndOpen()
        {
            PluginCatalog catalog = PluginCatalog.Load(Folder);
            IViewPlugin plugin = catalog.FindPlugin("FFTView");
            Assert.NotNull(plugin);
            Assert.Same(plugin, catalog.FindPlugin("CycleView"));
            using (var form = new MainForm(catalog))
            {
                Assert.IsType<qualelia.View.FFT.FFTView>(form.AddView(plugin, "FFTView", "Spectrum"));
                Assert.IsType<qualelia.View.FFT.FFTView>(form.AddView(plugin, "CycleView", "Cycle"));
            }
        }

        [Fact]
        public void SavedLayoutReportsItsChannelsAndLoadsBack()
        {
            PluginCatalog catalog = PluginCatalog.Load(Folder);
            IViewPlugin plugin = catalog.FindPlugin("FFTView");
            string live = LiveFile(12.5), layout = Path.GetTempFileName();
            using (var form = new MainForm(catalog))
            {
                HdConnect.Connect(form, null, live);
                IView view = form.AddView(plugin, "FFTView", "Spectrum");
                view.AddChannel("0:7");
                var channels = new List<string>();
                view.GetChannels(channels);
                Assert.Contains("0:7", channels);
                form.SaveLayout(layout);
            }
            var doc = new XmlDocument();
            doc.Load(layout);
            var fromLayout = new List<string>();
            foreach (XmlNode node in doc.DocumentElement.SelectNodes("//*[@Type='FFTView']|//View"))
                plugin.GetChannels(node, fromLayout);
            Assert.Contains("0:7", fromLayout);
            // A static value (a number, not a channel) names no channel in the layout.
            Assert.Empty(doc.SelectNodes("//DynamicValue/ChannelId[.='']").Cast<XmlNode>());
            using (var form = new MainForm(catalog))
            {
                HdConnect.Connect(form, null, live);
                form.OpenLayout(layout);
                var channels = new List<string>();
                form.Views.Single().View.GetChannels(channels);
                Assert.Contains("0:7", channels);
            }
            // A layout of an older version whose curve used the amplitude component opens with the decibel amplitude scale.
            XmlNode curve = doc.SelectSingleNode("//AcPair/Curve");
            curve.AppendChild(doc.CreateElement("component")).InnerText = "1";
            doc.Save(layout);
            using (var form = new MainForm(catalog))
            {
                HdConnect.Connect(form, null, live);
                form.OpenLayout(layout);
                Assert.Equal(ScaleType.DecibelAmpl, ((FFTView)form.Views.Single().View).Manager.AcManager.ValueAxes[0].CurrentScaleType);
            }
        }

        static void Pump(double seconds)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; System.Threading.Thread.Sleep(20))
                Application.DoEvents();
        }

        /// <summary>The client's main window, connected to a 50 Hz sine (0:7), with an FFT view shown.</summary>
        static MainForm OpenSpectrum(out FFTView view, out IViewPlugin plugin)
        {
            PluginCatalog catalog = PluginCatalog.Load(Folder);
            var form = new MainForm(catalog);
            HdConnect.Connect(form, null, LiveFile(50));
            form.Show();
            plugin = catalog.FindPlugin("FFTView");
            view = (FFTView)form.AddView(plugin, "FFTView", "Spectrum");
            return form;
        }

        static bool Saturated(Color c) => Math.Max(c.R, Math.Max(c.G, c.B)) - Math.Min(c.R, Math.Min(c.G, c.B)) > 100;

        static bool Green(Color c) => c.G > 200 && c.R < 50 && c.B < 50;

        /// <summary>The colours of the chart as it paints itself.</summary>
        internal static HashSet<Color> Colours(Control chart)
        {
            using (var bitmap = new Bitmap(chart.Width, chart.Height))
            {
                chart.DrawToBitmap(bitmap, new Rectangle(Point.Empty, chart.Size));
                return Colours(bitmap);
            }
        }

        static HashSet<Color> Colours(Bitmap bitmap)
        {
            var colours = new HashSet<Color>();
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                    colours.Add(bitmap.GetPixel(x, y));
            return colours;
        }

        static void AssertPeakAt50Hz(qualelia.View.FFT.Curve curve, int record)
        {
            double peak = curve.VisibleValueAt(50, record, ScaleType.Linear);
            Assert.True(peak > 0.5, "peak " + peak);
            Assert.True(peak > 10 * curve.VisibleValueAt(100, record, ScaleType.Linear));
            Assert.True(peak > 10 * curve.VisibleValueAt(25, record, ScaleType.Linear));
        }

        [Fact]
        public void DroppedSineShowsItsPeakAsSpectrumWaterfallAndContour()
        {
            using (OpenSpectrum(out FFTView view, out _))
            {
                view.AddChannel("0:7");
                Pump(3);
                var manager = view.Manager;
                AssertPeakAt50Hz(manager.AcManager.Curves.Single(), manager.LayoutManager.LastRecord);
                Assert.Contains(Colours(manager.Chart), Saturated);

                var settings = manager.CreateSettings();
                settings.layoutSettings.planeCount = 5;
                settings.layoutSettings.LayoutMode = LayoutMode.Waterfall;
                manager.ApplySettings(settings);
                Pump(3);
                Assert.Equal(5, manager.LayoutManager.PlaneCount);
                for (int record = 2; record < 5; record++)
                    AssertPeakAt50Hz(manager.AcManager.Curves.Single(), record);
                Assert.Contains(Colours(manager.Chart), Saturated);

                view.ChangeIsometry(LayoutMode.Contour);
                Pump(1);
                Assert.IsType<qualelia.View.FFT.ContourChart>(manager.Chart);
                Assert.False(manager.AtManager.Axis.Control.Bounds.IntersectsWith(manager.Chart.Bounds), "time axis over the chart");
                Assert.Contains(Colours(manager.Chart), Saturated);
            }
        }

        static void Drop(Control target, IDataObject data)
        {
            var args = new DragEventArgs(data, 0, 10, 10, DragDropEffects.Copy, DragDropEffects.None);
            foreach (string handler in new[] { "OnDragEnter", "OnDragDrop" })
                typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { args });
        }

        [Fact]
        public void CurvesAreAddedByDragAndDropAndFromTheClipboard()
        {
            using (OpenSpectrum(out FFTView view, out _))
            {
                Drop(view.Manager.Chart, new DataObject(new ChannelDragObject("0:7")));
                Assert.Single(view.Manager.AcManager.Curves);
                Drop(view.Manager.Chart, new DataObject(DataFormats.UnicodeText, "0:7"));
                Assert.Equal(2, view.Manager.AcManager.Curves.Count);
                Drop(view.Manager.Chart, new DataObject(DataFormats.UnicodeText, "0:99"));
                Assert.Equal(2, view.Manager.AcManager.Curves.Count);
            }
        }

        [Fact]
        public void APressInTheLegendBelowItsRowsLeavesTheViewRunning()
        {
            using (OpenSpectrum(out FFTView view, out _))
            {
                view.AddChannel("0:7");
                Pump(3);
                var legend = view.Manager.Legend;
                T Field<T>(string name) => (T)typeof(qualelia.View.FFT.Legend).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(legend);
                Rectangle text = Field<Rectangle>("rText");
                // a left press below the legend's last row starts no drag
                legend.LeftMouseDown(new MouseEventArgs(MouseButtons.Left, 1, text.X + 2, text.Bottom + 2 * Field<int>("rowHeight"), 0));
                legend.LeftMouseUp();
                Assert.False(view.Manager.Paused, "view left paused");
                Assert.False(view.IsPaused());
            }
        }

        [Fact]
        public void LevelZoneColoursThePeakAndMarkerShowsItsValue()
        {
            using (OpenSpectrum(out FFTView view, out _))
            {
                view.AddChannel("0:7");
                Pump(3);
                var manager = view.Manager;
                Assert.DoesNotContain(Colours(manager.Chart), Green);
                var settings = manager.CreateSettings();
                var zone = new qualelia.View.FFT.VerticalZoneSettings { Color = Color.Lime };
                zone.DynSettings.SetStatic(0.5);
                settings.zoneSettings.ySettings.Add(zone);
                manager.ApplySettings(settings);
                Pump(2);
                Assert.Contains(Colours(manager.Chart), Green);
                view.Toolbar.Items.OfType<ToolStripSplitButton>().Single().PerformClick(); // markers on
                manager.MarkerManager.BringInteractiveMarkerTo(50, out bool ok);
                var curve = manager.AcManager.Curves.Single();
                Pump(1);
                Assert.True(ok && manager.GetInteractiveMarkerX(out double x) && Math.Abs(x - 50) < 1, "marker at 50 Hz");
                Assert.True(manager.GetInteractiveMarkerY(curve.GetCurveId(), out double y));
                Assert.Equal(curve.VisibleValueAt(50, ScaleType.Linear), y, 2);
            }
        }

        [Fact]
        public void PropertiesDialogAndPreferencePagesTakeEffect()
        {
            using (MainForm form = OpenSpectrum(out FFTView view, out IViewPlugin viewPlugin))
            {
                view.AddChannel("0:7");
                // View > Properties: 8 planes as a waterfall on the general page, then OK.
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.OfType<qualelia.View.Utility.ViewPropertiesForm>().FirstOrDefault(f => f.Visible);
                    if (dialog == null) return;
                    timer.Stop();
                    SetGeneralPage(dialog, 8, LayoutMode.Waterfall);
                    ((Button)dialog.AcceptButton).PerformClick();
                };
                timer.Start();
                view.ShowProperties(form);
                Assert.Equal(8, view.Manager.LayoutManager.PlaneCountSetting);
                Assert.Equal(LayoutMode.Waterfall, view.Manager.LayoutManager.LayoutMode);

                // Tools > Preferences: the FFT general page's planes become the default of new views.
                var plugin = (IViewPlugin2)viewPlugin;
                var before = ((FFTView)form.AddView(plugin, "FFTView")).Manager.LayoutManager;
                foreach (int planes in new[] { before.PlaneCountSetting + 3, before.PlaneCountSetting })
                {
                    IViewPreferences preferences = plugin.GetPreferences(form.Host);
                    preferences.LoadPreferences();
                    SetGeneralPage(preferences.Nodes[0].PreferencesControl, planes, before.LayoutMode);
                    preferences.SavePreferences();
                    Assert.Equal(planes, ((FFTView)form.AddView(plugin, "FFTView")).Manager.LayoutManager.PlaneCountSetting);
                    preferences.Dispose();
                }
            }
        }

        [Fact]
        public void MarkersPageShowsItsMarkerTables()
        {
            using (MainForm form = OpenSpectrum(out FFTView view, out _))
            {
                view.AddChannel("0:7");
                var settings = view.Manager.CreateSettings();
                settings.markerSettings.StaticMarkerDefinitions.Add(new qualelia.View.FFT.MarkerDefinition { Name = "M1", Factor = 1, Freq = new qualelia.View.Utility.DynValueSettings(10), SidebandOffset = new qualelia.View.Utility.DynValueSettings(0) });
                view.Manager.ApplySettings(settings);
                Rectangle page = Rectangle.Empty;
                var tables = new List<Rectangle>();
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.OfType<qualelia.View.Utility.ViewPropertiesForm>().FirstOrDefault(f => f.Visible);
                    if (dialog == null) return;
                    timer.Stop();
                    var tree = All(dialog).OfType<TreeView>().Single();
                    tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Markers");
                    var markers = All(dialog).Single(c => c.GetType().Name == "ControlMarkers");
                    All(markers).OfType<TabControl>().Single().SelectedIndex = 1;   // Configured Markers
                    Application.DoEvents();
                    page = markers.RectangleToScreen(markers.ClientRectangle);
                    tables.AddRange(All(markers).OfType<DevExpress.XtraGrid.GridControl>().Where(g => g.Visible).Select(g => g.RectangleToScreen(g.ClientRectangle)));
                    // the local marker's fundamental typed into its cell and taken with Return, then OK
                    var grid = (DevExpress.XtraGrid.Views.Grid.GridView)All(markers).OfType<DevExpress.XtraGrid.GridControl>().Single(g => g.Name == "gridControlLocalMarkers").MainView;
                    grid.FocusedRowHandle = 0;
                    grid.FocusedColumn = grid.Columns["Freq"];
                    grid.ShowEditor();
                    var cell = (DevExpress.XtraEditors.TextEdit)grid.ActiveEditor;
                    cell.Focus();
                    cell.MaskBox.Text = "25";
                    grid.CloseEditor();
                    ((Button)dialog.AcceptButton).PerformClick();
                };
                timer.Start();
                view.ShowProperties(form);
                Assert.NotEmpty(tables);
                Assert.All(tables, t => Assert.True(page.Contains(t) && t.Height > 100, t + " in " + page));
                Assert.Equal(25, view.Manager.CreateSettings().markerSettings.StaticMarkerDefinitions.Single().Freq.DefaultValue);
            }
        }

        /// <summary>
        /// Shows each page of a properties or preferences dialog and lists its visible controls that lie outside
        /// their parent (a scrolling parent: outside what it scrolls to; the page itself: outside its panel), and
        /// its labels that read a bare number instead of naming their field.
        /// </summary>
        static IEnumerable<string> FaultsOnEveryPage(Form dialog)
        {
            Size Reach(Control c) => c is ScrollableControl s && s.AutoScroll ? new Size(Math.Max(s.DisplayRectangle.Width, s.ClientSize.Width), Math.Max(s.DisplayRectangle.Height, s.ClientSize.Height)) : c.ClientSize;
            var outside = new List<string>();
            var tree = All(dialog).OfType<TreeView>().Single();
            foreach (TreeNode node in Nodes(tree.Nodes).ToList())
            {
                tree.SelectedNode = node;
                Application.DoEvents();
                var page = (Control)((IViewPreferencesNode)tree.SelectedNode.Tag).PreferencesControl;
                if (page?.Parent != null)
                    outside.AddRange(new[] { page }.Concat(All(page)).Where(c => c.Visible && (!new Rectangle(Point.Empty, Reach(c.Parent)).Contains(c.Bounds) || c is Label && c.Text.Trim().All(char.IsDigit) && c.Text.Trim() != ""))
                        .Select(c => tree.SelectedNode.FullPath + ": " + c.Name + " '" + c.Text + "' " + c.Bounds + " in " + Reach(c.Parent)));
            }
            return outside;
        }

        static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

        [Fact]
        public void EveryPropertiesAndPreferencesPageLiesWithinReachAndNamesItsFields()
        {
            using (MainForm form = OpenSpectrum(out FFTView view, out IViewPlugin plugin))
            {
                Drop(view.Manager.Chart, new DataObject(new ChannelDragObject("0:7")));
                Pump(3);
                view.AllSlavesManager.AddSliceSlave(null, 0);
                view.AllSlavesManager.AddScatterSlave(null, 0);
                Pump(2);
                // View > Properties with the slave panes' pages, then Tools > Preferences (FFT and Cycle view).
                var outside = new List<string>();
                var timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    var dialog = Application.OpenForms.OfType<qualelia.View.Utility.ViewPropertiesForm>().FirstOrDefault(f => f.Visible);
                    if (dialog == null) return;
                    timer.Stop();
                    outside.AddRange(FaultsOnEveryPage(dialog));
                    dialog.Close();
                };
                timer.Start();
                view.ShowProperties(form);
                using (var preferences = new PreferencesForm(new List<IViewPreferences> { ((IViewPlugin2)plugin).GetPreferences(form.Host) }))
                {
                    preferences.Show();
                    outside.AddRange(FaultsOnEveryPage(preferences));
                }
                Assert.True(outside.Count == 0, string.Join("\n", outside));
            }
        }

        [Fact]
        public void SlavePanesOpenBesideTheSpectrum()
        {
            using (OpenSpectrum(out FFTView view, out _))
            {
                Drop(view.Manager.Chart, new DataObject(new ChannelDragObject("0:7")));
                Pump(3);
                var slaves = view.AllSlavesManager;
                slaves.AddSliceSlave(null, 0);
                slaves.AddScatterSlave(null, 0);
                Pump(2);
                Assert.True(slaves.SpectrumSlaveGraphIsActive() && slaves.TimeSlaveGraphIsActive());
                Assert.Single(slaves.SliceManagers);
                Assert.Single(slaves.ScatterManagers);
                Assert.Contains(slaves.SliceManagers[0], slaves.ActiveSlaves);
                Assert.NotEmpty(slaves.SpectrumManager.AcManager.Curves);
                view.BtnShowSpectrumSlaveTableClick();
                Pump(1);
                var table = All(slaves.AllSlavesControl).OfType<qualelia.View.Utility.CustomPrintControlSplitContainer>().Single();
                Assert.False(table.Bounds.IntersectsWith(All(slaves.AllSlavesControl).OfType<qualelia.View.FFT.SpectrumSlaveChart>().Single().Bounds));
                Assert.Equal(table.Width, All(table).OfType<DevExpress.XtraGrid.GridControl>().First().Width);
                // A pane dragged to a point outside every pane (Drop's 10,10 on the screen) stays where it was.
                var order = slaves.ActiveSlaves.ToList();
                Drop(All(slaves.AllSlavesControl).OfType<qualelia.View.FFT.SpectrumSlaveChart>().Single(), new DataObject(new qualelia.View.FFT.ChangeSlavePositionDragObject { FFTView = view, SourceSlave = order[1], OldPostion = 1 }));
                Assert.Equal(order, slaves.ActiveSlaves);
            }
        }

        [Fact]
        public void PrintsTheChartWithItsPeakToAFile()
        {
            using (OpenSpectrum(out FFTView view, out _))
            {
                view.AddChannel("0:7");
                Pump(3);
                // The legend shows the channel's own unit.
                Assert.Equal("mm/s", view.Manager.AcManager.Curves.Single().GetSpectrumUnit());
                string file = Path.GetTempFileName() + ".png";
                using (var page = new Bitmap(1000, 700))
                {
                    using (Graphics g = Graphics.FromImage(page))
                        ((IPrintable)view.MainControl).Print(g, new Rectangle(0, 0, 1000, 700));
                    page.Save(file);
                }
                using (var printed = new Bitmap(file))
                {
                    // The page column with the most curve pixels is the 50 Hz peak, a tenth along the 0-500 Hz axis.
                    int[] counts = Enumerable.Range(0, printed.Width).Select(x => Enumerable.Range(0, printed.Height).Count(y => Saturated(printed.GetPixel(x, y)))).ToArray();
                    Assert.InRange(Array.IndexOf(counts, counts.Max()), printed.Width / 20, printed.Width / 5);
                }
                Assert.False(view.Printing);
            }
        }

        [Fact]
        public void PerspectivesAndColourSchemesAreKeptInTheLayout()
        {
            PluginCatalog catalog = PluginCatalog.Load(Folder);
            string layout = Path.GetTempFileName(), live = LiveFile(50);
            using (var form = new MainForm(catalog))
            {
                HdConnect.Connect(form, null, live);
                var manager = ((FFTView)form.AddView(catalog.FindPlugin("FFTView"), "FFTView", "Spectrum")).Manager;
                var settings = manager.CreateSettings();
                var steep = new qualelia.View.FFT.PerspectiveSettings(FFTView.ViewMode.FFT) { name = "Steep", fctBackPlaneCenterH = 0.9, fctBackPlaneCenterV = 0.1 };
                settings.layoutSettings.PerspectiveList.Add(steep);
                settings.layoutSettings.UpdateCurrentPerspective(steep);
                var mine = settings.colorSettings.CurrentColorScheme.Clone();
                mine.Name = "Mine";
                mine.ColorList.Colors[0] = Color.Black;   // a scheme of its own colours (one like a built-in loads as the built-in)
                mine.ReadOnly = mine.Default = false;
                settings.colorSettings.ColorSchemes.Add(mine);
                settings.colorSettings.UpdateCurrentColorScheme(mine);
                manager.ApplySettings(settings);
                form.SaveLayout(layout);
            }
            for (int i = 0; i < 2; i++)
                using (var form = new MainForm(catalog))
                {
                    HdConnect.Connect(form, null, live);
                    form.OpenLayout(layout);
                    form.SaveLayout(layout);
                }
            using (var form = new MainForm(catalog))
            {
                HdConnect.Connect(form, null, live);
                form.OpenLayout(layout);
                var settings = ((FFTView)form.Views.Single().View).Manager.CreateSettings();
                Assert.Equal(6, settings.colorSettings.ColorSchemes.Count);   // the five built-in schemes and Mine
                Assert.Contains(settings.layoutSettings.PerspectiveList, p => p.Name == "Steep");
                Assert.Equal(0.9, settings.layoutSettings.CurrentPerspective.FctBackPlaneCenterH);
                Assert.Equal("Mine", settings.colorSettings.CurrentColorScheme.Name);
            }
        }

        [Fact]
        public void SlicePaneKeepsItsUnlinkedMarkerInTheLayout()
        {
            PluginCatalog catalog = PluginCatalog.Load(Folder);
            string layout = Path.GetTempFileName(), live = LiveFile(50);
            qualelia.View.FFT.SliceSlaveMarkerManager SliceMarkers(FFTView view) => (qualelia.View.FFT.SliceSlaveMarkerManager)view.AllSlavesManager.SliceManagers.Single().MarkerManager;
            using (MainForm form = OpenSpectrum(out FFTView view, out _))
            {
                view.AddChannel("0:7");
                Pump(2);
                view.AllSlavesManager.AddSliceSlave(null, 0);
                Pump(1);
                // the slice pane's menu entry "link marker with the waterfall" turned off
                SliceMarkers(view).LinkMarkerWithMainWindow = false;
                form.SaveLayout(layout);
            }
            using (var form = new MainForm(catalog))
            {
                HdConnect.Connect(form, null, live);
                form.OpenLayout(layout);
                Assert.False(SliceMarkers((FFTView)form.Views.Single().View).LinkMarkerWithMainWindow);
            }
        }

        class OfflineInputs : IOfflineInputs
        {
            public List<string> Added = new List<string>();
            public int GetNrOfflineInspectraInputs() => 0;
            public void RemoveInput(string inspectraId) { }
            public void AddMainSignals(List<string> mainIds) => Added.AddRange(mainIds);
            public void ReplaceMainSignals(List<string> mainIds) { }
        }

        [Fact]
        public void UnderTheAnalyzerADropGoesToTheHostsOfflineInputs()
        {
            PluginCatalog catalog = PluginCatalog.Load(Folder, "ANALYZER");
            using (var form = new MainForm(catalog))
            {
                HdConnect.Connect(form, null, LiveFile(50));
                var inputs = new OfflineInputs();
                form.Host.AddService(typeof(IOfflineInputs), inputs);
                var view = (FFTView)form.AddView(catalog.FindPlugin("FFTView"), "FFTView", "Analyzer");
                Assert.True(view.OfflineHost);
                Drop(view.Manager.Chart, new DataObject(new ChannelDragObject("0:7")));
                Assert.Equal(new[] { "0:7" }, inputs.Added);
                Assert.Empty(view.Manager.AcManager.Curves);
            }
        }

        [Fact]
        public void DefaultSettingsOfEitherModeNameTheirCurveAsTheMainCurve()
        {
            foreach (var mode in new[] { FFTView.ViewMode.FFT, FFTView.ViewMode.Cycle })
            {
                var acSettings = qualelia.View.FFT.ManagerSettings.LoadFromRegistry(false, mode).acSettings;
                Assert.Same(acSettings.curveSettingsList.Single(), acSettings.MainCurveSettings);
            }
        }

        [Fact]
        public void DraggingASidebandMarkerOfARunningViewLeavesItRunning()
        {
            using (OpenSpectrum(out FFTView view, out _))
            {
                view.AddChannel("0:7");
                Pump(3);
                var manager = view.Manager;
                var settings = manager.CreateSettings();
                settings.markerSettings.StaticMarkerDefinitions.Add(new qualelia.View.FFT.MarkerDefinition { Name = "M1", Active = true, Factor = 1, Freq = new qualelia.View.Utility.DynValueSettings(250), SidebandCount = 1, SidebandOffset = new qualelia.View.Utility.DynValueSettings(100) });
                manager.ApplySettings(settings);
                view.Toolbar.Items.OfType<ToolStripSplitButton>().Single().PerformClick(); // markers on
                Pump(2);
                // the pointer rests on a sideband line of the marker (its split cursor), then drags it over several moves
                Control chart = manager.Chart;
                int y = manager.LayoutManager.FrontPlaneBounds.Top + manager.LayoutManager.FrontPlaneBounds.Height / 2;
                int x = Enumerable.Range(0, chart.Width).First(i =>
                {
                    Mouse(chart, "OnMouseMove", MouseButtons.None, new Point(i, y));
                    return chart.Cursor == Cursors.VSplit || chart.Cursor == Cursors.HSplit;
                });
                Mouse(chart, "OnMouseDown", MouseButtons.Left, new Point(x, y));
                for (int i = 1; i <= 3; i++)
                    Mouse(chart, "OnMouseMove", MouseButtons.Left, new Point(x + 5 * i, y));
                Assert.True(manager.Paused, "view paused while dragging");
                Mouse(chart, "OnMouseUp", MouseButtons.Left, new Point(x + 15, y));
                Assert.False(manager.Paused, "view left paused");
                Assert.False((bool)typeof(qualelia.View.FFT.Legend).GetField("stallVisualUpdates", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager.Legend), "legend left without repaints");
            }
        }

        /// <summary>Sets the planes and the mode on the general page (the first page) of a dialog.</summary>
        static void SetGeneralPage(Control dialog, int planes, LayoutMode mode)
        {
            NumericUpDown numPlanes = All(dialog).OfType<NumericUpDown>().First();
            // The dialogs show a page and tell it so (IViewPropertyControl2.Selected), then it loads its values.
            var page = (qualelia.View.Utility.IViewPropertyControl2)numPlanes.Parent.Parent;
            page.Selected();
            numPlanes.Value = planes;
            All(dialog).OfType<ComboBox>().First().SelectedItem = mode;
        }

        internal static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        static void Mouse(Control chart, string handler, MouseButtons button, Point p)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(MouseEventArgs) }, null)
                .Invoke(chart, new object[] { new MouseEventArgs(button, button == MouseButtons.None ? 0 : 1, p.X, p.Y, 0) });
        }

        [Fact]
        public void AClickOnTheTopOfAContourLegendRowTakesThatRow()
        {
            using (OpenSpectrum(out FFTView view, out _))
            {
                view.AddChannel("0:7");
                view.AddChannel("0:7");
                Pump(2);
                view.ChangeIsometry(LayoutMode.Contour);
                Pump(1);
                var legend = view.Manager.Legend;
                T Field<T>(string name) => (T)typeof(qualelia.View.FFT.Legend).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(legend);
                Rectangle text = Field<Rectangle>("rText");
                int rowHeight = Field<int>("rowHeight");
                MouseEventArgs At(int y) => new MouseEventArgs(MouseButtons.Right, 1, text.X + 2, y, 0);
                // the second row's topmost pixel belongs to the second row
                Assert.Equal(1, legend.RightMouseUp(At(text.Y + rowHeight + 1)));
                // the frame below the last row is no row: its menu offers no signal entries
                var menu = new ContextMenuStrip();
                legend.AddProperties(menu, At(text.Bottom + 2));
                Assert.Empty(menu.Items);
            }
        }

        [Fact]
        public void ASpeedAverageReachingBeforeTheKeptHistoryAveragesAllOfIt()
        {
            // 500 samples, one per time unit, whose value is their time: the raw level keeps the last 100, the first averaged level all 500.
            var speed = new qualelia.View.FFT.OnlineDataRetriever(null);
            for (int t = 0; t < 500; t++)
                speed.Add(t, t);
            Assert.Equal(249.5, speed.GetAverage(-100, 499, out bool ok), 6);
            Assert.True(ok);
        }

        [Fact]
        public void TheMouseRestingOnALabelOfTheSecondCurveRepaintsTheTimePaneOnce()
        {
            using (OpenSpectrum(out FFTView view, out _))
            {
                Pump(1);
                var chart = view.AllSlavesManager.TimeManager.Chart;
                // the Max labels of two curves as the time pane's paint leaves them, side by side
                var labels = (System.Collections.IDictionary)chart.GetType().GetField("dictionaryWithParametersValues", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chart);
                for (int i = 0; i < 2; i++)
                    labels.Add(Guid.NewGuid(), new List<qualelia.View.FFT.TimeParameterWithValue> { new qualelia.View.FFT.TimeParameterWithValue(qualelia.View.FFT.TimeParameter.Max, 1, Guid.Empty) { TextRectangle = new Rectangle(100 + 100 * i, 20, 80, 14), Text = "Max = 1", Drawn = true } });
                var p = new Point(240, 27);
                Mouse(chart, "OnMouseMove", MouseButtons.None, p);
                int repaints = 0;
                chart.Invalidated += (s, e) => repaints++;
                Mouse(chart, "OnMouseMove", MouseButtons.None, p);
                Assert.Equal(0, repaints);
            }
        }

        [Fact]
        public void AHarmonicOfTheMarkerIsDraggedInSpectrumAndContour()
        {
            using (OpenSpectrum(out FFTView view, out _))
            {
                view.AddChannel("0:7");
                Pump(3);
                var manager = view.Manager;
                var settings = manager.CreateSettings();
                settings.markerSettings.InteractiveMarkerDefinition.HarmonicAbove = 2;
                manager.ApplySettings(settings);
                view.Toolbar.Items.OfType<ToolStripSplitButton>().Single().PerformClick(); // markers on
                view.Pause();
                foreach (LayoutMode mode in new[] { LayoutMode.SingleSpectrum, LayoutMode.Contour })
                {
                    view.ChangeIsometry(mode);
                    manager.MarkerManager.BringInteractiveMarkerTo(50, out bool ok);
                    Pump(1);
                    var markers = (List<qualelia.View.FFT.Marker>)typeof(qualelia.View.FFT.MarkerManager).GetField("markers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager.MarkerManager);
                    var harmonic = markers.First(m => m.IsHarmonic && m.HarmonicMultiplier > 1);
                    // press on the line of the first harmonic above, near its end, and drag it to where the harmonic of 60 Hz lies
                    Point from = harmonic.p1 + (Size)manager.LayoutManager.FrontPlaneOffset;
                    from.Y += Math.Sign(harmonic.p2.Y - harmonic.p1.Y) * 2;
                    var scale = manager.AbManager.TickAxis.CurrentScale;
                    Point to = new Point(from.X + scale.TransformToPixel(60 * harmonic.HarmonicMultiplier) - scale.TransformToPixel(50 * harmonic.HarmonicMultiplier), from.Y);
                    Mouse(manager.Chart, "OnMouseMove", MouseButtons.None, from);
                    Mouse(manager.Chart, "OnMouseDown", MouseButtons.Left, from);
                    Mouse(manager.Chart, "OnMouseMove", MouseButtons.Left, to);
                    Mouse(manager.Chart, "OnMouseUp", MouseButtons.Left, to);
                    Pump(1);
                    // the fundamental follows to 60 Hz
                    Assert.True(manager.GetInteractiveMarkerX(out double x), mode + ": no marker");
                    Assert.InRange(x, 55, 65);
                    // the view the user paused stays paused
                    Assert.True(manager.Paused, mode + ": view resumed");
                }
            }
        }
    }
}

