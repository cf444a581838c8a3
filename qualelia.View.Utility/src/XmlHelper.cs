using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;

using Base = qualelia.Utilities.XmlHelperWithoutSignalId;

namespace qualelia.View.Utility
{
    /// <summary>
    /// XML helpers of the views: the common value types of qualelia.Utilities plus fonts and images.
    /// </summary>
    public static class XmlHelper
    {
        public static void AddElement(this XmlWriter xmlOut, string name, string val) { Base.AddElement(xmlOut, name, val); }
        public static void AddElement(this XmlWriter xmlOut, string name, bool val) { Base.AddElement(xmlOut, name, val); }
        public static void AddElement(this XmlWriter xmlOut, string name, int val) { Base.AddElement(xmlOut, name, val); }
        public static void AddElement(this XmlWriter xmlOut, string name, long val) { Base.AddElement(xmlOut, name, val.ToString(CultureInfo.InvariantCulture)); }
        public static void AddElement(this XmlWriter xmlOut, string name, double val) { Base.AddElement(xmlOut, name, val); }
        public static void AddElement(this XmlWriter xmlOut, string name, TimeSpan val) { Base.AddElement(xmlOut, name, val); }
        public static void AddElement(this XmlWriter xmlOut, string name, Color val) { Base.AddElement(xmlOut, name, val); }

        public static void AddElement(this XmlWriter xmlOut, string name, Font val)
        {
            Base.AddElement(xmlOut, name, val == null ? "" : new FontConverter().ConvertToInvariantString(val));
        }

        public static void AddElement(this XmlWriter xmlOut, string name, Image val)
        {
            if (val == null)
            {
                Base.AddElement(xmlOut, name, "");
                return;
            }
            using (var ms = new MemoryStream())
            {
                val.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                Base.AddElement(xmlOut, name, Convert.ToBase64String(ms.ToArray()));
            }
        }

        public static void AddElementEnum<T>(this XmlWriter xmlOut, string name, T val) where T : Enum { Base.AddElementEnum(xmlOut, name, val); }

        public static XmlNode AddElement(this XmlNode pParent, string name, string val) { return Base.AddElement(pParent, name, val); }
        public static XmlNode AddElement(this XmlNode pParent, string name, bool val) { return Base.AddElement(pParent, name, val); }
        public static XmlNode AddElement(this XmlNode pParent, string name, int val) { return Base.AddElement(pParent, name, val); }
        public static XmlNode AddElement(this XmlNode pParent, string name, double val) { return Base.AddElement(pParent, name, val); }
        public static XmlNode AddElement(this XmlNode pParent, string name, Color val) { return Base.AddElement(pParent, name, val); }

        public static void WriteAttribute(this XmlWriter xmlOut, string name, string value) { xmlOut.WriteAttributeString(name, value ?? ""); }

        public static string LoadAttributeString(this XmlNode pParent, string name, string defaultValue) { return Base.LoadAttributeString(pParent, name, defaultValue); }

        public static bool LoadElementBool(this XmlNode pParent, string name) { return Base.LoadElementBool(pParent, name); }
        public static bool LoadElementBool(this XmlNode pParent, string name, bool defaultValue) { return Base.LoadElementBool(pParent, name, defaultValue); }
        public static int LoadElementInt(this XmlNode pParent, string name) { return Base.LoadElementInt(pParent, name); }
        public static int LoadElementInt(this XmlNode pParent, string name, int defaultValue) { return Base.LoadElementInt(pParent, name, defaultValue); }
        public static long LoadElementInt64(this XmlNode pParent, string name, long defaultValue) { return Base.LoadElementInt64(pParent, name, defaultValue); }
        public static long LoadElementInt64(this XmlNode pParent, string name) { return Base.LoadElementInt64(pParent, name, 0); }
        public static double LoadElementDouble(this XmlNode pParent, string name) { return Base.LoadElementDouble(pParent, name); }
        public static double LoadElementDouble(this XmlNode pParent, string name, double defaultValue) { return Base.LoadElementDouble(pParent, name, defaultValue); }
        public static string LoadElementString(this XmlNode pParent, string name) { return Base.LoadElementString(pParent, name); }
        public static string LoadElementString(this XmlNode pParent, string name, string defaultValue) { return Base.LoadElementString(pParent, name, defaultValue); }
        public static Color LoadElementColor(this XmlNode pParent, string name, Color defColor) { return Base.LoadElementColor(pParent, name, defColor); }
        public static T LoadElementEnum<T>(this XmlNode pParent, string name, T defaultValue) where T : Enum { return Base.LoadElementEnum(pParent, name, defaultValue); }
        public static TimeSpan LoadElementTimeSpan(this XmlNode pParent, string name, TimeSpan defaultValue) { return Base.LoadElementTimeSpan(pParent, name, defaultValue); }

        public static Font LoadElementFont(this XmlNode pParent, string name, Font defaultValue)
        {
            string text = Base.LoadElementString(pParent, name, "");
            if (string.IsNullOrEmpty(text))
                return defaultValue;
            try
            {
                return (Font)new FontConverter().ConvertFromInvariantString(text);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static Image LoadElementImage(this XmlNode pParent, string name, Image defaultValue)
        {
            string text = Base.LoadElementString(pParent, name, "");
            if (string.IsNullOrEmpty(text))
                return defaultValue;
            try
            {
                using (var ms = new MemoryStream(Convert.FromBase64String(text)))
                    return new Bitmap(Image.FromStream(ms));
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
