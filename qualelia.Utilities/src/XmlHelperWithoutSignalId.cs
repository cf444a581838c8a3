using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Xml;

namespace qualelia.Utilities
{
    /// <summary>
    /// Reads and writes typed values as child elements and attributes. Formats: bools "1"/"0",
    /// numbers in the invariant culture (doubles round-trip), colours as ARGB in eight hex digits,
    /// enums as their number, TimeSpans as ticks, byte arrays as hex, lists joined by a separator
    /// (';' unless given). Every Load returns the default for a missing or unreadable value.
    /// </summary>
    public static class XmlHelperWithoutSignalId
    {
        private static readonly CultureInfo inv = CultureInfo.InvariantCulture;
        private const char listSeparator = ';';

        #region XmlNode writers
        public static XmlNode AddElement(XmlNode pParent, string name, string val)
        {
            XmlDocument doc = pParent as XmlDocument ?? pParent.OwnerDocument;
            XmlElement element = doc.CreateElement(name);
            element.InnerText = val ?? string.Empty;
            pParent.AppendChild(element);
            return element;
        }

        public static XmlNode AddElement(XmlNode pParent, string name, bool val) { return AddElement(pParent, name, val ? "1" : "0"); }
        public static XmlNode AddElement(XmlNode pParent, string name, int val) { return AddElement(pParent, name, val.ToString(inv)); }
        public static XmlNode AddElement(XmlNode pParent, string name, uint val) { return AddElement(pParent, name, val.ToString(inv)); }
        public static XmlNode AddElement(XmlNode pParent, string name, long val) { return AddElement(pParent, name, val.ToString(inv)); }
        public static XmlNode AddElement(XmlNode pParent, string name, ulong val) { return AddElement(pParent, name, val.ToString(inv)); }
        public static XmlNode AddElement(XmlNode pParent, string name, short val) { return AddElement(pParent, name, val.ToString(inv)); }
        public static XmlNode AddElement(XmlNode pParent, string name, ushort val) { return AddElement(pParent, name, val.ToString(inv)); }
        public static XmlNode AddElement(XmlNode pParent, string name, double val) { return AddElement(pParent, name, val.ToString("R", inv)); }
        public static XmlNode AddElement(XmlNode pParent, string name, Color val) { return AddElement(pParent, name, val.ToArgb().ToString("X8")); }
        public static XmlNode AddElement(XmlNode pParent, string name, Guid val) { return AddElement(pParent, name, val.ToString()); }
        public static XmlNode AddElement(XmlNode pParent, string name, List<string> val) { return AddElement(pParent, name, val, listSeparator); }
        public static XmlNode AddElement(XmlNode pParent, string name, List<string> val, char separator) { return AddElement(pParent, name, string.Join(separator.ToString(), val)); }
        public static XmlNode AddElement(XmlNode pParent, string name, List<int> val) { return AddElement(pParent, name, string.Join(";", val.Select(v => v.ToString(inv)))); }
        public static XmlNode AddElement(XmlNode pParent, string name, List<double> val) { return AddElement(pParent, name, string.Join(";", val.Select(v => v.ToString("R", inv)))); }
        public static XmlNode AddElement(XmlNode pParent, string name, Rectangle val) { return AddElement(pParent, name, string.Join(";", val.X, val.Y, val.Width, val.Height)); }
        public static XmlNode AddElement(XmlNode pParent, string name, byte[] val) { return AddElement(pParent, name, ToHex(val)); }
        public static XmlNode AddElement(XmlNode pParent, string name, IPAddress ipAddress) { return AddElement(pParent, name, ipAddress?.ToString() ?? string.Empty); }
        public static XmlNode AddElement(XmlNode pParent, string name, PhysicalAddress physAddress) { return AddElement(pParent, name, physAddress?.ToString() ?? string.Empty); }

        public static XmlNode AddElementEnum<T>(XmlNode pParent, string name, T val) where T : Enum
        {
            return AddElement(pParent, name, val.ToString("D"));
        }
        #endregion

        #region XmlWriter writers
        public static void AddElement(XmlWriter xmlOut, string name, string val) { xmlOut.WriteElementString(name, val ?? string.Empty); }
        public static void AddElement(XmlWriter xmlOut, string name, bool val) { AddElement(xmlOut, name, val ? "1" : "0"); }
        public static void AddElement(XmlWriter xmlOut, string name, int val) { AddElement(xmlOut, name, val.ToString(inv)); }
        public static void AddElement(XmlWriter xmlOut, string name, double val) { AddElement(xmlOut, name, val.ToString("R", inv)); }
        public static void AddElement(XmlWriter xmlOut, string name, TimeSpan val) { AddElement(xmlOut, name, val.Ticks.ToString(inv)); }
        public static void AddElement(XmlWriter xmlOut, string name, Color val) { AddElement(xmlOut, name, val.ToArgb().ToString("X8")); }
        public static void AddElement(XmlWriter xmlOut, string name, List<string> val, char separator) { AddElement(xmlOut, name, string.Join(separator.ToString(), val)); }

        public static void AddElementEnum<T>(XmlWriter xmlOut, string name, T val) where T : Enum
        {
            AddElement(xmlOut, name, val.ToString("D"));
        }
        #endregion

        #region Element readers
        private static string Text(XmlNode pParent, string name)
        {
            return pParent?[name]?.InnerText;
        }

        public static string LoadElementString(XmlNode pParent, string name) { return LoadElementString(pParent, name, string.Empty); }
        public static string LoadElementString(XmlNode pParent, string name, string defaultValue) { return Text(pParent, name) ?? defaultValue; }

        public static bool LoadElementBool(XmlNode pParent, string name) { return LoadElementBool(pParent, name, false); }
        public static bool LoadElementBool(XmlNode pParent, string name, bool defaultValue) { return ParseBool(Text(pParent, name), defaultValue); }

        public static int LoadElementInt(XmlNode pParent, string name) { return LoadElementInt(pParent, name, 0); }
        public static int LoadElementInt(XmlNode pParent, string name, int defaultValue) { return int.TryParse(Text(pParent, name), NumberStyles.Integer, inv, out int v) ? v : defaultValue; }

        public static int LoadElementHexInt(XmlNode pParent, string name) { return LoadElementHexInt(pParent, name, 0); }
        public static int LoadElementHexInt(XmlNode pParent, string name, int defaultValue)
        {
            string s = Text(pParent, name)?.Trim();
            if (s != null && s.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                s = s.Substring(2);
            return int.TryParse(s, NumberStyles.HexNumber, inv, out int v) ? v : defaultValue;
        }

        public static uint LoadElementUInt32(XmlNode pParent, string name, uint defaultValue) { return uint.TryParse(Text(pParent, name), NumberStyles.Integer, inv, out uint v) ? v : defaultValue; }
        public static short LoadElementInt16(XmlNode pParent, string name, short defaultValue) { return short.TryParse(Text(pParent, name), NumberStyles.Integer, inv, out short v) ? v : defaultValue; }
        public static ushort LoadElementUInt16(XmlNode pParent, string name, ushort defaultValue) { return ushort.TryParse(Text(pParent, name), NumberStyles.Integer, inv, out ushort v) ? v : defaultValue; }
        public static long LoadElementInt64(XmlNode pParent, string name, long defaultValue) { return long.TryParse(Text(pParent, name), NumberStyles.Integer, inv, out long v) ? v : defaultValue; }
        public static ulong LoadElementUInt64(XmlNode pParent, string name, ulong defaultValue) { return ulong.TryParse(Text(pParent, name), NumberStyles.Integer, inv, out ulong v) ? v : defaultValue; }

        public static double LoadElementDouble(XmlNode pParent, string name) { return LoadElementDouble(pParent, name, 0.0); }
        public static double LoadElementDouble(XmlNode pParent, string name, double defaultValue) { return ParseDouble(Text(pParent, name), defaultValue); }

        public static T LoadElementEnum<T>(XmlNode pParent, string name, T defaultValue) where T : Enum
        {
            string s = Text(pParent, name);
            if (string.IsNullOrWhiteSpace(s))
                return defaultValue;
            try
            {
                return (T)Enum.Parse(typeof(T), s.Trim(), true);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static Color LoadElementColor(XmlNode pParent, string name, Color defColor)
        {
            return int.TryParse(Text(pParent, name), NumberStyles.HexNumber, inv, out int argb) ? Color.FromArgb(argb) : defColor;
        }

        public static TimeSpan LoadElementTimeSpan(XmlNode pParent, string name, TimeSpan defaultValue)
        {
            string s = Text(pParent, name);
            if (long.TryParse(s, NumberStyles.Integer, inv, out long ticks))
                return new TimeSpan(ticks);
            return TimeSpan.TryParse(s, inv, out TimeSpan ts) ? ts : defaultValue;
        }

        public static Guid LoadElementGuid(XmlNode pParent, string name, Guid defaultValue) { return Guid.TryParse(Text(pParent, name), out Guid g) ? g : defaultValue; }

        public static IPAddress LoadElementIPAddress(XmlNode pParent, string name, IPAddress defaultValue)
        {
            return IPAddress.TryParse(Text(pParent, name) ?? string.Empty, out IPAddress a) ? a : defaultValue;
        }

        public static PhysicalAddress LoadElementPhysicalAddress(XmlNode pParent, string name, PhysicalAddress defaultValue)
        {
            string s = Text(pParent, name);
            if (string.IsNullOrEmpty(s))
                return defaultValue;
            try
            {
                return PhysicalAddress.Parse(s.Trim().ToUpperInvariant().Replace(':', '-'));
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        public static byte[] LoadElementByteArray(XmlNode pParent, string name, byte[] defaultValue)
        {
            string s = Text(pParent, name);
            if (string.IsNullOrEmpty(s) || s.Length % 2 != 0)
                return defaultValue;
            byte[] bytes = new byte[s.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                if (!byte.TryParse(s.Substring(i * 2, 2), NumberStyles.HexNumber, inv, out bytes[i]))
                    return defaultValue;
            }
            return bytes;
        }

        public static Rectangle LoadElementRectangle(XmlNode pParent, string name, Rectangle defaultVal)
        {
            List<int> v = LoadElementIntList(pParent, name);
            return v.Count == 4 ? new Rectangle(v[0], v[1], v[2], v[3]) : defaultVal;
        }

        public static List<string> LoadElementStringList(XmlNode pParent, string name) { return LoadElementStringList(pParent, name, listSeparator); }
        public static List<string> LoadElementStringList(XmlNode pParent, string name, char separator)
        {
            string s = Text(pParent, name);
            return string.IsNullOrEmpty(s) ? new List<string>() : s.Split(separator).ToList();
        }

        public static List<int> LoadElementIntList(XmlNode pParent, string name)
        {
            var result = new List<int>();
            foreach (string part in LoadElementStringList(pParent, name))
                if (int.TryParse(part, NumberStyles.Integer, inv, out int v))
                    result.Add(v);
            return result;
        }

        public static List<double> LoadElementDoubleList(XmlNode pParent, string name)
        {
            var result = new List<double>();
            foreach (string part in LoadElementStringList(pParent, name))
                if (double.TryParse(part, NumberStyles.Float, inv, out double v))
                    result.Add(v);
            return result;
        }
        #endregion

        #region Attributes
        public static void WriteAttribute(XmlNode pParent, string name, string value)
        {
            if (pParent is XmlElement element)
                element.SetAttribute(name, value ?? string.Empty);
        }

        public static void WriteAttribute(XmlNode pParent, string name, int value) { WriteAttribute(pParent, name, value.ToString(inv)); }
        public static void WriteAttribute(XmlNode pParent, string name, bool value) { WriteAttribute(pParent, name, value ? "1" : "0"); }
        public static void WriteAttribute(XmlNode pParent, string name, double value) { WriteAttribute(pParent, name, value.ToString("R", inv)); }
        public static void WriteAttribute(XmlNode pParent, string name, Guid value) { WriteAttribute(pParent, name, value.ToString()); }

        private static string Attribute(XmlNode pParent, string name)
        {
            return pParent?.Attributes?[name]?.Value;
        }

        public static string LoadAttributeString(XmlNode pParent, string name, string defaultValue) { return Attribute(pParent, name) ?? defaultValue; }
        public static bool LoadAttributeBool(XmlNode pParent, string name, bool defaultValue) { return ParseBool(Attribute(pParent, name), defaultValue); }
        public static int LoadAttributeInt(XmlNode pParent, string name, int defaultValue) { return int.TryParse(Attribute(pParent, name), NumberStyles.Integer, inv, out int v) ? v : defaultValue; }
        public static uint LoadAttributeUInt32(XmlNode pParent, string name, uint defaultValue) { return uint.TryParse(Attribute(pParent, name), NumberStyles.Integer, inv, out uint v) ? v : defaultValue; }
        public static double LoadAttributeDouble(XmlNode pParent, string name, double defaultValue) { return ParseDouble(Attribute(pParent, name), defaultValue); }
        public static Guid LoadAttributeGuid(XmlNode pParent, string name, Guid defaultValue) { return Guid.TryParse(Attribute(pParent, name), out Guid g) ? g : defaultValue; }
        #endregion

        private static bool ParseBool(string s, bool defaultValue)
        {
            if (s == null)
                return defaultValue;
            s = s.Trim();
            if (int.TryParse(s, NumberStyles.Integer, inv, out int i))
                return i != 0;
            return bool.TryParse(s, out bool b) ? b : defaultValue;
        }

        private static double ParseDouble(string s, double defaultValue)
        {
            return double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, inv, out double d) ? d : defaultValue;
        }

        private static string ToHex(byte[] val)
        {
            if (val == null)
                return string.Empty;
            var sb = new StringBuilder(val.Length * 2);
            foreach (byte b in val)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }
    }
}
