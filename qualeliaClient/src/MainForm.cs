using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;
using qualelia.HD.Client.Interfaces;
using qualelia.User.Forms;

namespace qualelia.ClientHost
{
    /// <summary>
    /// The client's main window: each view's MainControl in its own window inside it, menus to
    /// create views, save and open a layout, edit the plugins' preferences and a view's properties.
    /// </summary>
    public class MainForm : Form
    {
        private readonly PluginCatalog catalog;
        private readonly Timer advanceTimer = new Timer { Interval = 50 };
        private readonly Dictionary<IView, DateTime> lastAdvance = new Dictionary<IView, DateTime>();

        public ViewHost Host { get; } = new ViewHost();

        public List<ContainedView> Views { get; } = new List<ContainedView>();

        public MenuStrip MainMenu { get; } = new MenuStrip();

        public MainForm(PluginCatalog catalog)
        {
            this.catalog = catalog;
            Text = "qualelia Client";
            IsMdiContainer = true;
            Size = new Size(1100, 750);
            HdConnect.AddHostServices(this);
            foreach (IViewPlugin plugin in catalog.Plugins)
                plugin.SetHost(Host);

            var file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add("&Connect...", null, (s, e) => HdConnect.AskConnect(this));
            file.DropDownItems.Add("&Open layout...", null, (s, e) => AskOpenLayout());
            file.DropDownItems.Add("&Save layout...", null, (s, e) => AskSaveLayout());
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add("&Print...", null, (s, e) => PrintActiveView(false));
            file.DropDownItems.Add("Print pre&view...", null, (s, e) => PrintActiveView(true));
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add("E&xit", null, (s, e) => Close());
            var view = new ToolStripMenuItem("&View");
            var newView = new ToolStripMenuItem("&New");
            foreach (var (plugin, info) in catalog.Views)
            {
                var p = plugin;
                string type = info.Type;
                newView.DropDownItems.Add(info.DisplayName, info.SmallImage, (s, e) => ShowFailure(info.DisplayName, () => AddView(p, type)));
            }
            newView.Enabled = newView.DropDownItems.Count > 0;
            view.DropDownItems.Add(newView);
            view.DropDownItems.Add("&Properties...", null, (s, e) => ShowViewProperties());
            view.DropDownItems.Add("&Channels", null, (s, e) => new ChannelsForm(Host) { MdiParent = this }.Show());
            var tools = new ToolStripMenuItem("&Tools");
            tools.DropDownItems.Add("&Preferences...", null, (s, e) => ShowPreferences());
            tools.DropDownItems.Add("&Users...", null, (s, e) =>
            {
                if (Host.GetService(typeof(IHdReader)) is IHdReader hd && hd.IsConnected())
                    HdUserProvider.ShowUserManagement(this, new IUserProvider[] { new HdUserProvider(hd.UserManager, hd.ServerHost) });
                else
                    MessageBox.Show(this, "Connect to an HD server first.", Text);
            });
            var window = new ToolStripMenuItem("&Window");
            MainMenu.Items.AddRange(new ToolStripItem[] { file, view, tools, window });
            MainMenu.MdiWindowListItem = window;
            MainMenuStrip = MainMenu;
            Controls.Add(MainMenu);

            advanceTimer.Tick += (s, e) => AdvanceViews();
            advanceTimer.Start();
        }

        public IView AddView(IViewPlugin plugin, string viewType, string name = null)
        {
            IView view = PluginCatalog.CreateView(plugin, viewType, Host);
            view.ViewName = name ?? catalog.Views.First(v => v.Info.Type == viewType).Info.DisplayName + " " + (Views.Count + 1);
            var contained = new ContainedView(view, Guid.NewGuid());
            var child = new Form { Text = view.ViewName, MdiParent = this, Size = new Size(640, 420), Tag = contained };
            view.MainControl.Dock = DockStyle.Fill;
            child.Controls.Add(view.MainControl);
            child.FormClosing += (s, e) => e.Cancel = view is IView2 view2 && !view2.CanClose;
            child.FormClosed += (s, e) =>
            {
                Views.Remove(contained);
                lastAdvance.Remove(view);
                view.Dispose();
            };
            Views.Add(contained);
            child.Show();
            return view;
        }

        /// <summary>
        /// Runs an action of the user's on a view; an exception it throws is shown to the user, after the view's
        /// name, instead of ending the client.
        /// </summary>
        private bool ShowFailure(string viewName, Action action)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, viewName + ": " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        private IView ActiveView => (ActiveMdiChild?.Tag as ContainedView)?.View;

        private void ShowViewProperties()
        {
            if (ActiveView is IViewWithProperties withProperties)
                withProperties.ShowProperties(this);
            else
                MessageBox.Show(this, "The active view has no properties.", Text);
        }

        /// <summary>
        /// A document that prints the active view (its MainControl or the view itself as IPrintable) on one
        /// page, scaled from its PixelSize to fit inside the page's margins; null when the active view can't print.
        /// </summary>
        public PrintDocument CreatePrintDocument()
        {
            IView view = ActiveView;
            IPrintable printable = view?.MainControl as IPrintable ?? view as IPrintable;
            if (printable == null)
                return null;
            var document = new PrintDocument { DocumentName = view.ViewName };
            document.PrintPage += (s, e) =>
            {
                Size size = printable.PixelSize;
                float scale = Math.Min(e.MarginBounds.Width / (float)size.Width, e.MarginBounds.Height / (float)size.Height);
                // The views print from the rectangle's origin: the page's origin is moved to the margins.
                e.Graphics.TranslateTransform(e.MarginBounds.X, e.MarginBounds.Y);
                printable.Print(e.Graphics, new Rectangle(0, 0, (int)(size.Width * scale), (int)(size.Height * scale)));
            };
            return document;
        }

        private void PrintActiveView(bool preview)
        {
            using (PrintDocument document = CreatePrintDocument())
            {
                if (document == null)
                    MessageBox.Show(this, "The active view can't be printed.", Text);
                else if (preview)
                    using (var dialog = new PrintPreviewDialog { Document = document })
                        dialog.ShowDialog(this);
                else
                    using (var dialog = new PrintDialog { Document = document, UseEXDialog = true })
                        if (dialog.ShowDialog(this) == DialogResult.OK)
                            document.Print();
            }
        }

        /// <summary>
        /// Realtime views get AdvanceTime about every UpdateTime, with the time in system ticks.
        /// </summary>
        private void AdvanceViews()
        {
            DateTime now = DateTime.Now;
            foreach (IView view in Views.Select(v => v.View).Where(v => v.Realtime).ToList())
            {
                if (lastAdvance.TryGetValue(view, out DateTime last) && now - last < view.UpdateTime)
                    continue;
                // The inSpectra stand-in computes its results when they are read: they are up to date at any time.
                (view as IInspectraView)?.AdvanceInspectraTime(now.Ticks);
                view.AdvanceTime(now.Ticks, !lastAdvance.ContainsKey(view));
                lastAdvance[view] = now;
            }
        }

        public void SaveLayout(string fileName)
        {
            using (var writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("Layout");
                foreach (Form child in MdiChildren)
                {
                    if (!(child.Tag is ContainedView contained)) continue;
                    writer.WriteStartElement("View");
                    writer.WriteAttributeString("Type", contained.View.ViewType);
                    writer.WriteAttributeString("Name", contained.View.ViewName);
                    writer.WriteAttributeString("Bounds", new RectangleConverter().ConvertToInvariantString(child.Bounds));
                    contained.View.SaveToXml(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Opens a layout file; a file that can't be read is told, after its name, and the open views stay.
        /// </summary>
        public void OpenLayout(string fileName) => ShowFailure(fileName, () => LoadLayout(fileName));

        private void LoadLayout(string fileName)
        {
            var doc = new XmlDocument();
            doc.Load(fileName);
            foreach (Form child in MdiChildren)
                child.Close();
            foreach (XmlElement node in doc.DocumentElement.SelectNodes("View"))
            {
                IViewPlugin plugin = catalog.FindPlugin(node.GetAttribute("Type"));
                if (plugin == null) continue;
                IView view = null;
                // A view that can't be made or loaded is not opened; the others are.
                if (!ShowFailure(node.GetAttribute("Name"), () =>
                {
                    view = AddView(plugin, node.GetAttribute("Type"), node.GetAttribute("Name"));
                    view.LoadFromXml(node);
                }))
                {
                    view?.MainControl.FindForm()?.Close();
                    continue;
                }
                var bounds = (Rectangle)new RectangleConverter().ConvertFromInvariantString(node.GetAttribute("Bounds"));
                view.MainControl.FindForm().Bounds = bounds;
            }
        }

        private void AskSaveLayout()
        {
            using (var dialog = new SaveFileDialog { Filter = "Layout (*.xml)|*.xml|All files|*.*" })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    SaveLayout(dialog.FileName);
        }

        private void AskOpenLayout()
        {
            using (var dialog = new OpenFileDialog { Filter = "Layout (*.xml)|*.xml|All files|*.*" })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    OpenLayout(dialog.FileName);
        }

        private void ShowPreferences()
        {
            var preferences = catalog.Plugins.Select(p => p is IViewPlugin2 p2 ? p2.GetPreferences(Host) : p.GetPreferences())
                .Where(p => p != null).ToList();
            using (var form = new PreferencesForm(preferences))
                form.ShowDialog(this);
        }
    }
}
