/*
 * Describes a value that is either static, a fixed DefaultValue, or dynamic, read from the channel
 * named by ChannelId. A null or empty ChannelId means static, and a static NaN value means
 * disabled. Equality and hashing compare only the field that matters in the current mode. The XML
 * methods read and write a DynamicValue element.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Xml;

namespace qualelia.HD.Common
{
    /// <summary>
    /// Dynamic or static value to query from the server.
    /// </summary>
    [DataContract]
    public class DynValueSettings : IEquatable<DynValueSettings>
    {
        public DynValueSettings(double defaultValue)
        {
            ChannelId = "";
            DefaultValue = defaultValue;
        }
        public DynValueSettings(DynValueSettings other)
        {
            ChannelId = other.ChannelId;
            DefaultValue = other.DefaultValue;
        }

        [DataMember]
        public string ChannelId;
        [DataMember]
        public double DefaultValue;

        public bool IsStatic() => String.IsNullOrEmpty(ChannelId);
        public bool IsDisabled() => IsStatic() && Double.IsNaN(DefaultValue);
        public void SetDisabled()
        {
            SetStatic(Double.NaN);
        }
        public void SetStatic(double value)
        {
            ChannelId = "";
            DefaultValue = value;
        }

        public bool Equals(DynValueSettings? other)
        {
            // A static setting and a dynamic one are never equal. Dynamic settings compare only
            // ChannelId, so their DefaultValue is ignored.
            if (other is null || IsStatic() != other.IsStatic())
                return false;
            if (IsStatic())
                return DefaultValue == other.DefaultValue;
            return ChannelId == other.ChannelId;
        }

        public override bool Equals([NotNullWhen(true)] object? obj)
        {
            return Equals(obj as DynValueSettings);
        }

        public override int GetHashCode()
        {
            // Hashes the same field that Equals compares, so settings that are equal hash alike.
            return IsStatic() ? DefaultValue.GetHashCode() : ChannelId.GetHashCode();
        }

        public override string? ToString()
        {
            if (!IsStatic())
                return ChannelId;
            return DefaultValue.ToString();
        }

        public void LoadFromXml(XmlNode? node)
        {
            if (node == null)
                return;
            // Takes the parent node and reads its DynamicValue child, the element SaveToXml
            // writes. If there is no such child, nothing changes.
            node = node["DynamicValue"];
            if (node == null)
                return;
            // A missing ChannelId makes the setting static, while a missing DefaultValue keeps the
            // current value.
            ChannelId = XmlHelper.LoadElementString(node, "ChannelId", "");
            DefaultValue = XmlHelper.LoadElementDouble(node, "DefaultValue", DefaultValue);
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("DynamicValue");
            XmlHelper.AddElement(xmlOut, "ChannelId", ChannelId);
            XmlHelper.AddElement(xmlOut, "DefaultValue", DefaultValue);
            xmlOut.WriteEndElement();
        }
    }
}
