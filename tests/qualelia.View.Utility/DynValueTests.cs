using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Utility;
using Xunit;

namespace qualelia.Tests.ViewUtility
{
    public class DynValueTests
    {
        /// <summary>The host's channel tree, reduced to a pick.</summary>
        private class FakeTree : IChannelTree
        {
            public Control Control { get; } = new TreeView();
            public bool AllowDrag { get; set; }
            public ChannelTreeFilter Filter { get; set; }
            public string SelectedChannel { get; set; }
            public bool MultiSelect { get; set; }
            public event ChannelNodeEventHandler AfterSelect;
            public event EventHandler AfterSelectionChanged;
            public event ChannelNodeEventHandler DoubleClick;
            public string[] GetSelectedChannels() { return new[] { SelectedChannel }; }
            public void SelectChannels(string[] channels) { }
            public string AddSpecialNode(string text, Image image) { return text; }
            public void Pick(string id) { AfterSelect?.Invoke(this, id); DoubleClick?.Invoke(this, id); }
        }

        private class FakeProvider : IDataProvider
        {
            public int Removed;
            public IChannelInfo[] AddReferences(string[] ids) { return new IChannelInfo[ids.Length]; }
            public void RemoveReferences(string[] ids) { Removed += ids.Length; }
            public bool IsDigital(string id) { return false; }
        }

        private class FakeHost : IViewHost2
        {
            public FakeTree Tree = new FakeTree();
            public FakeProvider Provider = new FakeProvider();
            public ITimeSynchronizer TimeSynchronizer => null;
            public IDataProvider DataProvider => Provider;
            public ImageList GetChannelImageList() { return new ImageList(); }
            public string GetChannelIdFromClipboard(IDataObject dataObject) { return null; }
            public void Style(object control) { }
            public string HelpNamespace => "";
            public IChannelTree CreateChannelTree() { return Tree; }
        }

        private static DynValueSettings SaveAndLoad(DynValueSettings value)
        {
            var sw = new StringWriter();
            using (var w = XmlWriter.Create(sw))
            {
                w.WriteStartElement("Axis");
                value.SaveToXml(w);
                w.WriteEndElement();
            }
            var doc = new XmlDocument();
            doc.LoadXml(sw.ToString());
            var loaded = new DynValueSettings(-1);
            loaded.LoadFromXml(doc.DocumentElement);
            return loaded;
        }

        [Fact]
        public void EditorTakesConstantOrChannelAndValueRoundTripsThroughXml()
        {
            var host = new FakeHost();
            var editor = new DynValueEditor(host, false);
            int changes = 0;
            editor.ValueChanged += (s, e) => changes++;

            editor.DynamicValue = new DynValueSettings(2.5);
            Assert.True(editor.DynamicValue.IsStatic());
            Assert.Equal(2.5, editor.DynamicValue.DefaultValue);

            host.Tree.Pick("[1:7]");
            var channel = editor.DynamicValue;
            Assert.Equal("[1:7]", channel.ChannelId);
            Assert.True(changes > 0);

            editor.Text = 7.5.ToString(System.Globalization.CultureInfo.CurrentCulture);
            Assert.True(editor.DynamicValue.IsStatic());
            Assert.Equal(7.5, editor.DynamicValue.DefaultValue);

            var loaded = SaveAndLoad(channel);
            Assert.False(loaded.IsStatic());
            Assert.Equal("[1:7]", loaded.ChannelId);
            Assert.True(loaded.EqualsNotOverride(channel));

            var constant = new DynValueSettings(0);
            constant.SetStatic(12.75);
            loaded = SaveAndLoad(constant);
            Assert.True(loaded.IsStatic());
            Assert.Equal(12.75, loaded.DefaultValue);

            var value = new DynValue();
            value.ApplyConfiguration(loaded, new DelayProvider(host));
            Assert.Equal(12.75, value.CurrentValue);
        }

        [Fact]
        public void DelayProviderHoldsRemovalsUntilTheEnd()
        {
            var host = new FakeHost();
            var provider = new DelayProvider(host);
            provider.BeginRemoveReferences();
            provider.BeginRemoveReferences();
            provider.RemoveReferences(new[] { "a", "b" });
            provider.EndRemoveReferences();
            Assert.Equal(0, host.Provider.Removed);
            provider.EndRemoveReferences();
            Assert.Equal(2, host.Provider.Removed);
            provider.RemoveReferences(new[] { "c" });
            Assert.Equal(3, host.Provider.Removed);
        }
    }
}
