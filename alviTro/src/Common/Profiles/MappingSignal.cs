/*
 * Describes one mapped signal by its number, name, type, unit and two comments. It reads and
 * writes these as attributes on a single XML node, each named after its property.
 */
using System.Xml;

using qualelia.Utility;

namespace cytaRio.Shared.Common.Profiles
{
    public class MappingSignal
    {
        public int Nr { get; set; }

        public string Name { get; set; }

        public MappingSignalType SignalType { get; set; }

        public string Unit { get; set; }

        public string Comment1 { get; set; }

        public string Comment2 { get; set; }

        public void LoadFromXml(XmlNode node)
        {
            // Each read hands the helper the property's current value along with the attribute
            // name, so a fresh MappingSignal passes 0, null and Invalid there.
            Nr = XmlHelper.LoadAttributeInt(node, nameof(Nr), Nr);
            Name = XmlHelper.LoadAttributeString(node, nameof(Name), Name);
            SignalType = XmlHelper.LoadAttributeEnum(node, nameof(SignalType), SignalType);
            Unit = XmlHelper.LoadAttributeString(node, nameof(Unit), Unit);
            Comment1 = XmlHelper.LoadAttributeString(node, nameof(Comment1), Comment1);
            Comment2 = XmlHelper.LoadAttributeString(node, nameof(Comment2), Comment2);
        }

        public void SaveToXml(XmlNode node)
        {
            XmlHelper.WriteAttribute(node, nameof(Nr), Nr);
            XmlHelper.WriteAttribute(node, nameof(Name), Name);
            // SignalType is written as its integer, so stored files depend on the enum numbers
            // staying fixed: Numeric is 1, Digital 2 and Text 3.
            XmlHelper.WriteAttribute(node, nameof(SignalType), (int)SignalType);
            XmlHelper.WriteAttribute(node, nameof(Unit), Unit);
            XmlHelper.WriteAttribute(node, nameof(Comment1), Comment1);
            XmlHelper.WriteAttribute(node, nameof(Comment2), Comment2);
        }
    }
}
