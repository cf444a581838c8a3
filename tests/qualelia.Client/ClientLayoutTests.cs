using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;
using qualelia.ClientHost;
using Xunit;

namespace qualelia.Tests.Client
{
    public class ClientLayoutTests
    {
        private class NoteView : IView, ILicensedView
        {
            public Control MainControl { get; } = new TextBox { Multiline = true };
            public string ViewType => "Note";
            public string ViewName { get; set; }
            public bool Locked { get; set; }
            public bool Hidden { get; set; }
            public bool Realtime { get; set; }
            public TimeSpan UpdateTime => TimeSpan.Zero;
            public int RequiredLicense => 1;
            public bool Licensed { get; set; } = true;
            public event EventHandler BeginDrag { add { } remove { } }
            public event EventHandler EndDrag { add { } remove { } }
            public void AdvanceTime(long timeRef, bool bTimeResync) { }
            public void HandleBeginDrag() { }
            public void HandleEndDrag() { }
            public void OnChannelsUpdated() { }
            public void SaveToXml(XmlTextWriter xmlOut) => xmlOut.WriteElementString("Text", MainControl.Text);
            public void LoadFromXml(XmlNode xmlIn) => MainControl.Text = xmlIn["Text"].InnerText;
            public void AddChannel(string id) { }
            public void GetChannels(List<string> channels) { }
            public void Dispose() => MainControl.Dispose();
        }

        private class NotePlugin : IViewPlugin2
        {
            public IViewHost Host;
            public void SetHost(IViewHost host) => Host = host;
            public ViewInfo[] GetViews() => new[] { new ViewInfo("Note", "Note", null, null) };
            public IView CreateView(string viewType) => throw new NotImplementedException();
            public IView CreateView(string viewType, IViewHost host) => new NoteView();
            public void GetChannels(XmlNode parentNode, List<string> channels) { }
            public IViewPreferences GetPreferences() => throw new NotImplementedException();
            public IViewPreferences GetPreferences(IViewHost host) => null;
        }

        [Fact]
        public void SavedLayoutOpensWithTheSameViews()
        {
            var plugin = new NotePlugin();
            var catalog = new PluginCatalog();
            catalog.Plugins.Add(plugin);
            string file = Path.GetTempFileName();
            using (var form = new MainForm(catalog))
            {
                Assert.Same(form.Host, plugin.Host);
                IView view = form.AddView(plugin, "Note", "My note");
                Assert.False(((ILicensedView)view).Licensed);
                view.MainControl.Text = "hello";
                form.SaveLayout(file);
            }
            using (var form = new MainForm(catalog))
            {
                form.OpenLayout(file);
                IView view = form.Views.Single().View;
                Assert.Equal("My note", view.ViewName);
                Assert.Equal("hello", view.MainControl.Text);
            }
            File.Delete(file);
        }
    }
}
