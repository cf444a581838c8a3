/*
 * Describes one model output by index, name and signal count, and saves or loads it as an Output
 * XML element; AIModelWithMetadata sums NumberOfSignals over these and stores them under
 * OutputMetadata.
 */
using qualelia.Utility;
using System;
using System.Xml;

namespace cytaRio.Shared.Inspectra
{
    public class AIOutputMetadata
    {
        public int OutputIndex { get; set; }

        public string Name { get; set; }

        public int NumberOfSignals { get; set; }

        public AIOutputMetadata()
        {
            Name = String.Empty;
            NumberOfSignals = 0;
            // -1 lies outside any array position until an index is assigned or loaded.
            OutputIndex = -1;
        }

        public XmlNode SaveToXml(XmlDocument doc)
        {
            var node = doc.CreateElement("Output");
            XmlHelper.AddElement(node, "OutputIndex", OutputIndex);
            XmlHelper.AddElement(node, "Name", Name);
            XmlHelper.AddElement(node, "NumberOfSignals", NumberOfSignals);
            return node;
        }

        public void LoadFromXml(XmlNode outputNode)
        {
            OutputIndex = XmlHelper.LoadElementInt(outputNode, "OutputIndex");
            Name = XmlHelper.LoadElementString(outputNode, "Name");
            NumberOfSignals = XmlHelper.LoadElementInt(outputNode, "NumberOfSignals");
        }
    }
}
