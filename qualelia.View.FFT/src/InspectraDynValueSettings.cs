/*
 * Extends DynValueSettings with a band number and a feature, so that a value can point at one band
 * rather than only a static number or a channel. Both fields are added to the XML written under
 * DynamicValue, to Clone and to EqualsNotOverride, and registry storage is rejected.
 */
using System;
using System.Xml;

namespace qualelia.View.FFT
{
    public class InspectraDynValueSettings : View.Utility.DynValueSettings
    {
        public int BandNumber;
        public InspectraDynValueFeature Feature;
        public InspectraDynValueSettings()
            : base(0)
        {
            Feature = InspectraDynValueFeature.None;
        }

        /// <summary>
        /// Switching to a static value also clears the channel, sets the band to -1 and resets the
        /// feature, so no band reference survives.
        /// </summary>
        public override void SetStatic(double value)
        {
            ChannelId = "";
            DefaultValue = value;
            BandNumber = -1;
            Feature = InspectraDynValueFeature.None;
        }

        public override void LoadFromRegistry(qualelia.Utilities.Interfaces.IProfiler p, string section)
        {
            // Band settings can only be kept in XML; both registry methods throw
            // NotSupportedException.
            throw new NotSupportedException();
        }

        public override void SaveToRegistry(qualelia.Utilities.Interfaces.IProfiler p, string section)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The base reads its own fields first. BandNumber and Feature are then read from the
        /// DynamicValue child, defaulting to -1 and to feature 0 when that child or element is
        /// missing.
        /// </summary>
        public override void LoadFromXml(XmlNode node)
        {
            base.LoadFromXml(node);
            node = node["DynamicValue"];
            if (node != null)
            {
                BandNumber = View.Utility.XmlHelper.LoadElementInt(node, "BandNumber", -1);
                Feature = (InspectraDynValueFeature)View.Utility.XmlHelper.LoadElementInt(node, "Feature", 0);
            }
        }
        public override void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("DynamicValue");
            View.Utility.XmlHelper.AddElement(xmlOut, "ChannelId", ChannelId);
            View.Utility.XmlHelper.AddElement(xmlOut, "DefaultValue", DefaultValue);
            View.Utility.XmlHelper.AddElement(xmlOut, "BandNumber", BandNumber);
            View.Utility.XmlHelper.AddElement(xmlOut, "Feature", (int)Feature);
            xmlOut.WriteEndElement();
        }

        public override Utility.DynValueSettings Clone()
        {
            var c = new InspectraDynValueSettings();
            c.ChannelId = this.ChannelId;
            c.BandNumber = BandNumber;
            c.Feature = Feature;
            c.DefaultValue = DefaultValue;
            return c;
        }

        /// <summary>
        /// Only another InspectraDynValueSettings can be equal, so a base DynValueSettings with the
        /// same channel and value still differs.
        /// </summary>
        public override bool EqualsNotOverride(object other)
        {
            InspectraDynValueSettings o = other as InspectraDynValueSettings;
            if (o == null)
            {
                return false;
            }
            if (!base.EqualsNotOverride(other))
            {
                return false;
            }
            if (o.BandNumber != BandNumber)
            {
                return false;
            }
            if (o.Feature != Feature)
            {
                return false;
            }
            return true;
        }
    }
}
