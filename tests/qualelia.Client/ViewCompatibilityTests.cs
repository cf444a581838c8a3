using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;
using Xunit;

namespace qualelia.Tests.Client
{
    public class ViewCompatibilityTests
    {
        private class TextWriterView : IView
        {
            public string Saved = "a < b & \u00e9";
            public string Loaded;
            public Control MainControl => null;
            public string ViewType => "Test";
            public string ViewName { get; set; }
            public bool Locked { get; set; }
            public bool Hidden { get; set; }
            public bool Realtime { get; set; }
            public TimeSpan UpdateTime => TimeSpan.Zero;
            public event EventHandler BeginDrag { add { } remove { } }
            public event EventHandler EndDrag { add { } remove { } }
            public void AdvanceTime(long timeRef, bool bTimeResync) { }
            public void HandleBeginDrag() { }
            public void HandleEndDrag() { }
            public void OnChannelsUpdated() { }
            public void SaveToXml(XmlTextWriter xmlOut) => xmlOut.WriteElementString("Value", Saved);
            public void LoadFromXml(XmlNode xmlIn) => Loaded = xmlIn.SelectSingleNode("Value").InnerText;
            public void AddChannel(string id) { }
            public void GetChannels(List<string> channels) { }
            public void Dispose() { }
        }

        [Fact]
        public void SaveToXmlThroughXmlWriterReadsBack()
        {
            var view = new TextWriterView();
            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("View");
                view.SaveToXml(writer);
                writer.WriteEndElement();
            }
            var doc = new XmlDocument();
            doc.LoadXml(text.ToString());
            view.LoadFromXml(doc.DocumentElement);
            Assert.Equal(view.Saved, view.Loaded);
        }
    }
}
