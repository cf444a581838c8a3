using System;
using System.Globalization;
using System.Xml;

using qualelia.Utilities.Interfaces;

namespace qualelia.View.Utility
{
    /// <summary>
    /// A value that is either a constant (ChannelId empty, DefaultValue used) or read from a channel.
    /// Stored as a DynamicValue element like qualelia.HD.Common.DynValueSettings; views derive from it.
    /// </summary>
    public class DynValueSettings : IComparable<DynValueSettings>
    {
        public string ChannelId;
        public double DefaultValue;

        public DynValueSettings(double defaultValue)
        {
            ChannelId = "";
            DefaultValue = defaultValue;
        }

        public bool IsStatic() => string.IsNullOrEmpty(ChannelId);

        public virtual void SetStatic(double value)
        {
            ChannelId = "";
            DefaultValue = value;
        }

        public virtual DynValueSettings Clone()
        {
            return new DynValueSettings(DefaultValue) { ChannelId = ChannelId };
        }

        /// <summary>
        /// Compares the content without overriding Equals, so settings can still be kept in lists by reference.
        /// </summary>
        public virtual bool EqualsNotOverride(object other)
        {
            var o = other as DynValueSettings;
            if (o == null || o.IsStatic() != IsStatic())
                return false;
            return IsStatic() ? o.DefaultValue.Equals(DefaultValue) : o.ChannelId == ChannelId;
        }

        public int CompareTo(DynValueSettings other)
        {
            if (other == null)
                return 1;
            int c = string.Compare(ChannelId ?? "", other.ChannelId ?? "", StringComparison.Ordinal);
            return c != 0 ? c : DefaultValue.CompareTo(other.DefaultValue);
        }

        /// <summary>
        /// Text for the clipboard: the channel id, or the constant.
        /// </summary>
        public string ToStringForCopy()
        {
            return IsStatic() ? DefaultValue.ToString(CultureInfo.InvariantCulture) : ChannelId;
        }

        /// <summary>
        /// Reads what ToStringForCopy wrote: a number gives a constant, other text a channel id.
        /// </summary>
        public static DynValueSettings TryParseForPaste(string text)
        {
            text = (text ?? "").Trim();
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double v))
                return new DynValueSettings(v);
            return new DynValueSettings(0) { ChannelId = text };
        }

        public override string ToString()
        {
            return IsStatic() ? DefaultValue.ToString(CultureInfo.CurrentCulture) : ChannelId;
        }

        public virtual void LoadFromXml(XmlNode node)
        {
            node = node?["DynamicValue"];
            if (node == null)
                return;
            ChannelId = XmlHelper.LoadElementString(node, "ChannelId", "");
            DefaultValue = XmlHelper.LoadElementDouble(node, "DefaultValue", DefaultValue);
        }

        public virtual void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("DynamicValue");
            if (!IsStatic())
                XmlHelper.AddElement(xmlOut, "ChannelId", ChannelId);
            XmlHelper.AddElement(xmlOut, "DefaultValue", DefaultValue);
            xmlOut.WriteEndElement();
        }

        public virtual void LoadFromRegistry(IProfiler p, string section)
        {
            ChannelId = p.ReadProfileString(section, "ChannelId", ChannelId ?? "");
            DefaultValue = p.ReadProfileDouble(section, "DefaultValue", DefaultValue);
        }

        public virtual void SaveToRegistry(IProfiler p, string section)
        {
            p.WriteProfileString(section, "ChannelId", ChannelId ?? "");
            p.WriteProfileDouble(section, "DefaultValue", DefaultValue);
        }
    }
}
