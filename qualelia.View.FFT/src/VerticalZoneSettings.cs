/*
 * Holds the settings of a single-value zone: a color, a DynValueSettings and an Id. It is saved as
 * a Zone element containing Color followed by the DynValueSettings' own XML, and loaded back from
 * that node with Id reset to -1. Copies and comparisons go through Clone, the two equality methods
 * and CompareTo, which orders zones by their value settings.
 */
using System.Drawing;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    public class VerticalZoneSettings : IZoneSettings, System.IComparable, System.IComparable<VerticalZoneSettings>
    {
        public int Id { get; set; }
        public Color Color { get; set; }
        public DynValueSettings DynSettings { get; set; }

        public VerticalZoneSettings()
        {
            Id = -1;
            Color = Color.Red;
            DynSettings = new DynValueSettings(0);
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("Zone");
            XmlHelper.AddElement(xmlOut, "Color", Color);
            DynSettings.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }
        public void LoadFromXml(XmlNode node)
        {
            if (node != null)
            {
                Color = XmlHelper.LoadElementColor(node, "Color", Color);
                DynSettings.LoadFromXml(node);
                Id = -1;
            }
        }
        public IZoneSettings Clone()
        {
            VerticalZoneSettings settings = new VerticalZoneSettings();
            settings.Id = Id;
            settings.Color = Color;
            settings.DynSettings = DynSettings.Clone();
            return settings;
        }
        /// <summary>
        /// Id counts here; EqualsButNotId leaves it out, which lets ZoneManagerSettings match zones
        /// regardless of their assigned ids.
        /// </summary>
        public bool EqualsNotOverride(object other)
        {
            VerticalZoneSettings vother = other as VerticalZoneSettings;
            if (vother == null)
            {
                return false;
            }
            else
            {
                return (vother.Id == Id &&
                    vother.Color == Color &&
                    vother.DynSettings.EqualsNotOverride(DynSettings));
            }
        }
        public bool EqualsButNotId(object other)
        {
            VerticalZoneSettings vother = other as VerticalZoneSettings;
            if (vother == null)
            {
                return false;
            }
            else
            {
                return (vother.Color == Color &&
                    vother.DynSettings.EqualsNotOverride(DynSettings));
            }
        }
        /// <summary>
        /// A null other gives -1, so in an ascending sort nulls end up after every zone.
        /// </summary>
        public int CompareTo(VerticalZoneSettings other)
        {
            if (other == null)
            {
                return -1;
            }
            return DynSettings.CompareTo(other.DynSettings);
        }
        public int CompareTo(object obj)
        {
            return this.CompareTo(obj as VerticalZoneSettings);
        }
    }
}
