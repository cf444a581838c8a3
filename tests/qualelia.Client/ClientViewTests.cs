using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using qualelia.ClientHost;
using Xunit;

namespace qualelia.Tests.Client
{
    public class ClientViewTests
    {
        static PluginCatalog Catalog => PluginCatalog.Load(Path.GetDirectoryName(typeof(qualelia.View.EventTable.EventTable).Assembly.Location));

        static void Pump(double seconds)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; System.Threading.Thread.Sleep(20))
                Application.DoEvents();
        }

        // The message boxes the user gets, closed as they come once the timer is started.
        static Timer CloseMessages(List<string> messages)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !(f is PreferencesForm)).ToList())
                {
                    messages.Add((string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(box));
                    box.Close();
                }
            };
            return timer;
        }

        [Fact]
        public void AViewThatCantBeMadeOrLoadedIsToldAndTheOthersOpen()
        {
            var messages = new List<string>();
            var timer = CloseMessages(messages);
            string layout = Path.GetTempFileName();
            using (var form = new MainForm(Catalog))
            {
                form.Show();
                timer.Start();
                var newView = (ToolStripMenuItem)((ToolStripMenuItem)form.MainMenu.Items[1]).DropDownItems[0];
                newView.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Time Period Table").PerformClick();
                Assert.Empty(form.Views);
                // What is left of the view that couldn't be made doesn't end the client when it's collected.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                // A layout of an event list (before Connect), a trend graph and a trend graph whose XML is damaged.
                form.AddView(Catalog.FindPlugin("TrendGraph"), "TrendGraph", "Recorder");
                form.SaveLayout(layout);
                string xml = File.ReadAllText(layout), view = xml.Substring(xml.IndexOf("<View"), xml.IndexOf("</Layout>") - xml.IndexOf("<View"));
                File.WriteAllText(layout, xml.Replace("</Layout>", "<View Type=\"EventTable\" Name=\"List\" />" + view.Replace("Version=\"8\"", "Version=\"x\"") + "</Layout>"));
                form.OpenLayout(layout);
                Pump(0.5);
                var recorder = form.Views.Single().View;

                // A layout with its closing tags of Orientation deleted by hand, and one that isn't there: each is
                // told after the file's name, and the open view stays.
                string damaged = Path.GetTempFileName();
                File.WriteAllText(damaged, File.ReadAllText(layout).Replace("</Orientation>", ""));
                form.OpenLayout(damaged);
                form.OpenLayout(layout + ".missing");
                Pump(0.5);
                timer.Stop();
                Assert.Equal("TrendGraph", recorder.ViewType);
                Assert.Same(recorder, form.Views.Single().View);
                Assert.Equal(5, messages.Count);
                Assert.Equal(2, messages.Count(m => m.Contains("View host doesn't provide HD reader service")));
                Assert.StartsWith(damaged + ": ", messages[3]);
                Assert.StartsWith(layout + ".missing: ", messages[4]);
                File.Delete(damaged);
            }
            File.Delete(layout);
        }

        // Tools > Preferences as the user opens it: the action gets the dialog and closes it.
        static void OnPreferences(MainForm form, Action<PreferencesForm> action)
        {
            Exception error = null;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (PreferencesForm dialog in Application.OpenForms.OfType<PreferencesForm>().ToList())
                {
                    timer.Stop();
                    try { action(dialog); }
                    catch (Exception ex) { error = ex; dialog.Close(); }
                }
            };
            timer.Start();
            ((ToolStripMenuItem)form.MainMenu.Items[2]).DropDownItems[0].PerformClick();
            timer.Stop();
            Assert.Null(error);
        }

        static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes) => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));

        static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

        [Fact]
        public void TimeRangeTypedInPreferencesBeforeConnectIsTakenByANewRecorder()
        {
            PluginCatalog catalog = Catalog;
            using (var form = new MainForm(catalog))
            {
                form.Show();
                string old = null;
                // Online Recorder > X Axis: "Time range" typed in, then OK.
                Action<string> typeTimeRange = text => OnPreferences(form, dialog =>
                {
                    var tree = dialog.Controls.OfType<TreeView>().Single();
                    tree.SelectedNode = Nodes(tree.Nodes).Single(n => n.FullPath == "Online Recorder\\X Axis");
                    TextBox box = All(dialog).OfType<qualelia.View.GraphMan.DynamicValueEditor>().First().Controls.OfType<TextBox>().Single();
                    old = old ?? box.Text;
                    box.Text = text;
                    dialog.AcceptButton.PerformClick();
                });
                typeTimeRange("120");
                // After Connect a new recorder's first channel shows 120 s.
                string live = Path.GetTempFileName();
                File.WriteAllText(live, "<LiveData><Channel id=\"0:1\" name=\"Level\" timebase=\"0.1\">0 20 40</Channel></LiveData>");
                HdConnect.Connect(form, null, live);
                var recorder = (qualelia.View.GraphMan.GraphManager)form.AddView(catalog.FindPlugin("TrendGraph"), "TrendGraph");
                recorder.AddChannel("0:1");
                typeTimeRange(old);
                Assert.InRange(recorder.XAxis.Range.Range.TotalSeconds, 119, 121);
                File.Delete(live);
            }
        }

        [Fact]
        public void EveryPreferencePageBeforeConnectLiesWithinReachOrIsTold()
        {
            using (var form = new MainForm(Catalog))
            {
                form.Show();
                var outside = new List<string>();
                var messages = new List<string>();
                OnPreferences(form, dialog =>
                {
                    var tree = dialog.Controls.OfType<TreeView>().Single();
                    foreach (TreeNode node in Nodes(tree.Nodes).ToList())
                    {
                        // a page that can't be made before Connect (the HD graph's signal tree) is told
                        using (var closer = CloseMessages(messages))
                        {
                            closer.Start();
                            tree.SelectedNode = node;
                        }
                        if (dialog.Controls.OfType<Panel>().First(p => p.AutoScroll).Controls.Count == 0) continue;
                        // the page scrolls as far as its panel's scroll size: each control that shows lies inside it
                        var page = ((qualelia.Client.View.IViewPreferencesNode)node.Tag).PreferencesControl;
                        var panel = (ScrollableControl)page.Parent;
                        var reach = new Rectangle(Point.Empty, new Size(Math.Max(panel.AutoScrollMinSize.Width, panel.ClientSize.Width), Math.Max(panel.AutoScrollMinSize.Height, panel.ClientSize.Height)));
                        outside.AddRange(All(page).Where(c => c.Visible && c.Width > 0 && !reach.Contains(page.RectangleToClient(c.RectangleToScreen(new Rectangle(Point.Empty, c.Size))))).Select(c => node.Text + ": " + c.Name));
                    }
                    dialog.CancelButton.PerformClick();
                });
                Assert.Empty(outside);
                Assert.Contains(messages, m => m.StartsWith("Signals: "));
            }
        }

        [Fact]
        public void PrintPreviewOfTheActiveViewShowsTheSpectrumOfASine()
        {
            string live = Path.GetTempFileName();
            var sine = Enumerable.Range(0, 200).Select(i => Math.Sin(2 * Math.PI * 50 * i / 1000.0).ToString("F4", System.Globalization.CultureInfo.InvariantCulture));
            File.WriteAllText(live, "<LiveData><Channel id=\"0:1\" type=\"PA\" name=\"Sine\" timebase=\"0.001\">" + string.Join(" ", sine) + "</Channel></LiveData>");
            PluginCatalog catalog = Catalog;
            using (var form = new MainForm(catalog))
            {
                HdConnect.Connect(form, null, live);
                form.Show();
                form.AddView(catalog.FindPlugin("FFTView"), "FFTView", "Spectrum").AddChannel("0:1");
                Pump(3);
                // A letter page at 100 dpi with its one-inch margins; Mono prints (and previews) only where a printer is installed.
                using (var page = new Bitmap(850, 1100))
                {
                    using (PrintDocument document = form.CreatePrintDocument())
                    using (Graphics g = Graphics.FromImage(page))
                        typeof(PrintDocument).GetMethod("OnPrintPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                            .Invoke(document, new object[] { new PrintPageEventArgs(g, new Rectangle(100, 100, 650, 900), new Rectangle(0, 0, 850, 1100), null) });
                    // The page column with the most curve pixels is the 50 Hz peak, a tenth along the 0-500 Hz axis inside the margins.
                    int[] counts = Enumerable.Range(0, page.Width).Select(x => Enumerable.Range(0, page.Height)
                        .Count(y => { Color c = page.GetPixel(x, y); return Math.Max(c.R, Math.Max(c.G, c.B)) - Math.Min(c.R, Math.Min(c.G, c.B)) > 100; })).ToArray();
                    Assert.InRange(Array.IndexOf(counts, counts.Max()), 100 + 650 / 20, 100 + 650 / 5);
                }
            }
            File.Delete(live);
        }
    }
}
