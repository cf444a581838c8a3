/*
 * Converts settings values to and from XML text. The XmlNode save overloads forward to
 * Utilities.XmlHelperWithoutSignalId, while the XmlWriter overloads and the Load functions format
 * and parse here. They use "1"/"0" for bools, invariant-culture numbers, uppercase hex for bytes
 * and colors, and converter strings for Size and Point. Loaders look up a named child element or
 * attribute and return the caller's default when it is absent. Element loaders throw on text that
 * does not parse, whereas attribute loaders fall back to the default. Crypted variants store
 * strings under the given name, or under name plus "C" for the legacy layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using qualelia.HD.Core;
using qualelia.Logging;
using qualelia.Utilities;
using qualelia.Utilities.Cryptography;

namespace qualelia.HD.Common
{
    /// <summary>
    /// Static helpers for accessing and changing the settings store in XML and vica-versa
    /// </summary>
    public class XmlHelper
    {
        /// <summary>
        /// Invariant number format for long and double text, so a file written under one culture
        /// reads back under another; 1.5 is written as "1.5", not "1,5".
        /// </summary>
        public static readonly NumberFormatInfo NumberFormat = CultureInfo.InvariantCulture.NumberFormat;

        // **********************************
        // Saving functions (from Object into Xml)
        // **********************************
        #region SaveFunctions

        //Method to save a certain value into the parent node.
        //These methods are for backwards compatibility.
        // old methods when signalId was not needed.
        public static XmlNode  AddElement (XmlNode pParent, string name, bool val)
        {
            // This and each XmlNode AddElement overload below only forward to the same-named
            // method in Utilities.XmlHelperWithoutSignalId, so their output format is set there.
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }

        // old methods when signalId was not needed.
        public static XmlNode  AddElement (XmlNode pParent, string name, int val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }
        public static XmlNode AddElement(XmlNode pParent, string name, uint val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }

        // old methods when signalId was not needed.
        public static XmlNode  AddElement (XmlNode pParent, string name, double val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }
        public static XmlNode AddElement(XmlNode pParent, string name, long val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }
        public static XmlNode AddElement(XmlNode pParent, string name, ulong val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }

        public static XmlNode AddElement(XmlNode pParent, string name, short val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }

        public static XmlNode AddElement(XmlNode pParent, string name, ushort val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }


        // old methods when signalId was not needed.
        public static XmlNode  AddElement (XmlNode pParent, string name, Color val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }

        // old methods when signalId was not needed.
        public static XmlNode  AddElement (XmlNode pParent, string name, List<string> val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }

        public static XmlNode AddElement(XmlNode pParent, string name, List<string> val, char separator)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val, separator);
        }
		
		// old methods when signalId was not needed.
        public static XmlNode  AddElement (XmlNode pParent, string name, List<int> val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }

        // old methods when signalId was not needed.
        public static XmlNode  AddElement (XmlNode pParent, string name, List<double> val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }

        public static XmlNode  AddElement (XmlNode pParent, string name, Rectangle val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }

        // old methods when signalId was not needed.
        public static XmlNode  AddElement(XmlNode pParent, string name, byte[] val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }

        public static XmlNode  AddElement(XmlNode pParent, string name, IPAddress ipAddress)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, ipAddress);
        }

        public static XmlNode  AddElement(XmlNode pParent, string name, PhysicalAddress physAddress)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, physAddress);
        }

        public static XmlNode AddElement(XmlNode pParent, string name, Guid val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }

        public static void AddElementEnum<T>(XmlNode pParent, string name, T val) where T : Enum
        {
            Utilities.XmlHelperWithoutSignalId.AddElementEnum<T>(pParent, name, val);
        }

        // old methods when signalId was not needed.
        public static XmlNode  AddElement (XmlNode pParent, string name, string val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }
		
		public static XmlNode  AddElementCrypted (XmlNode pParent, string name, string val)
        {
            // When a non-empty input encrypts to an empty string, the case is only logged with the
            // stack trace. The empty result is still written, so the value is lost from the file
            // instead of the call throwing.
            string cryptedVal = StaticCrypt.Instance().Encrypt(val);

            if (!string.IsNullOrEmpty(val) && string.IsNullOrEmpty(cryptedVal))
            {
                garroVik.DebugFormat("Encrypting a non-empty value for {0} resulted in an empty string: {1}",name,Environment.StackTrace);
            }
            return AddElement(pParent, name, cryptedVal);
        }

        public static XmlNode AddElementCryptedUser(XmlNode pParent, string name, string val)
        {
            // When the backwards-compatible flag is set, the value is stored as plain text under
            // name. Otherwise it goes through AddElementCrypted under name + "C", so "Pwd" becomes
            // element "PwdC".
            if (Crypt.UseBackwardsCompatible.Value)
                return AddElement(pParent, name, val);
            else
                return AddElementCrypted(pParent, name + "C", val);
        }


        //Method to save a certain value into the xml file (tag based).
        public static void AddElement (XmlWriter xmlOut, string name, bool val)
        {
            // Bools are written as "1" or "0", which LoadElementBool and LoadAttributeBool read
            // back.
            xmlOut.WriteElementString(name,(val)?"1":"0");
        }

        public static void AddElement (XmlWriter xmlOut, string name, int val)
        {
            xmlOut.WriteElementString(name,val.ToString());
        }

        public static void AddElement (XmlWriter xmlOut, string name, long val)
        {
            xmlOut.WriteElementString(name,val.ToString(NumberFormat));
        }

        public static void AddElement (XmlWriter xmlOut, string name, double val)
        {
            xmlOut.WriteElementString(name,val.ToString(NumberFormat));
        }

        public static void AddElement(XmlWriter xmlOut, string name, byte[] val)
        {
            // Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} → "0AFF". A null array
            // writes an empty element, which LoadElementByteArray turns into its default.
            if (val == null)
            {
                xmlOut.WriteElementString(name, "");
                return;
            }

            StringBuilder sb = new StringBuilder(val.Length * 2);
            for (int j = 0; j < val.Length; j++)
            {
                sb.Append(val[j].ToString("X2"));
            }
            xmlOut.WriteElementString(name, sb.ToString());
        }

        public static void AddElement (XmlWriter xmlOut, string name, Color val)
        {
            // ARGB is packed into eight hex digits, so opaque red → "FFFF0000". LoadElementColor
            // parses it back: the high alpha byte gives a negative int, which Color.FromArgb
            // accepts.
            xmlOut.WriteElementString(name,val.ToArgb().ToString("X8"));
        }

        public static void AddElement (XmlWriter xmlOut, string name, string val)
        {
            xmlOut.WriteElementString(name,val);
        }

        public static void AddElement (XmlWriter xmlOut, string name, Size val)
        {
            // Written through SizeConverter's invariant string, so LoadElementSize can parse it
            // with the same converter under any culture.
            SizeConverter sc = new SizeConverter();
            xmlOut.WriteElementString(name, sc.ConvertToInvariantString(val));
        }

        public static void AddElement (XmlWriter xmlOut, string name, Point val)
        {
            PointConverter pc = new PointConverter();
            xmlOut.WriteElementString(name, pc.ConvertToInvariantString(val));
        }

        public static void AddElementCrypted (XmlWriter xmlOut, string name, string val)
        {
            AddElement(xmlOut,name,ObfuscateHelper.Obfuscate(val));
        }

        public static void AddElementCryptedLegacy (XmlWriter xmlOut, string name, string val)
        {
            // The value is stored under name + "C", which is the element
            // LoadElementStringCryptedLegacy falls back to.
            AddElementCrypted(xmlOut,name+"C",val);
        }

        #endregion


        // we now also use attributes, which are better for retaining backwards compatibility
        public static void WriteAttribute(XmlWriter xmlOut, string name, string value)
        {
            xmlOut.WriteAttributeString(name, value);
        }

        public static void WriteAttribute(XmlWriter xmlOut, string name, int value)
        {
            WriteAttribute(xmlOut, name, value.ToString());
        }

        public static void WriteAttribute(XmlWriter xmlOut, string name, bool value)
        {
            WriteAttribute(xmlOut, name, value ? "1" : "0");
        }

        public static void WriteAttribute(XmlWriter xmlOut, string name, double value)
        {
            // use roundtrip format to read back fully same double
            WriteAttribute(xmlOut, name, value.ToString("G17", NumberFormat));
        }


        public static void WriteAttribute(XmlNode pParent, string name, string value)
        {
            // Only XmlElement nodes carry attributes; for any other node kind, nothing is written
            // and no error is raised.
            if (!(pParent is XmlElement tag))
                return;
            tag.SetAttribute(name, value);
        }

        public static void WriteAttribute(XmlNode pParent, string name, int value)
        {
            WriteAttribute(pParent, name, value.ToString());
        }

        public static void WriteAttribute(XmlNode pParent, string name, bool value)
        {
            WriteAttribute(pParent, name, value ? "1" : "0");
        }

        public static void WriteAttribute(XmlNode pParent, string name, double value)
        {
            // use roundtrip format to read back fully same double
            WriteAttribute(pParent, name, value.ToString("G17", NumberFormat));
        }



        public static string LoadAttributeString(XmlNode pParent, string name, string defaultValue)
        {
            string result = defaultValue;
            // Attributes is null for node kinds that cannot have attributes, and the default is
            // returned then.
            if (pParent.Attributes != null)
            {
                XmlAttribute prop = pParent.Attributes[name];
                if (prop != null)
                    result = prop.Value;
            }
            return result;
        }

        public static bool LoadAttributeBool(XmlNode pParent, string name, bool defaultValue)
        {
            bool result = defaultValue;
            if (pParent.Attributes != null)
            {
                XmlAttribute prop = pParent.Attributes[name];
                // Only an integer equal to 1 gives true, so "0" and "2" give false, while
                // non-numeric text keeps the default. LoadElementBool differs by treating any
                // non-zero integer as true.
                if (prop != null && int.TryParse(prop.Value, out int value))
                    result = value == 1;
            }
            return result;
        }

        public static int LoadAttributeInt(XmlNode pParent, string name, int defaultValue)
        {
            int result = defaultValue;
            if (pParent.Attributes != null)
            {
                XmlAttribute prop = pParent.Attributes[name];
                // TryParse writes 0 on failure, so the default is restored explicitly for text
                // that is not an integer.
                if (prop != null && !int.TryParse(prop.Value, out result))
                    result = defaultValue;
            }
            return result;
        }

        public static double LoadAttributeDouble(XmlNode pParent, string name, double defaultValue)
        {
            double result = defaultValue;
            if (pParent.Attributes != null)
            {
                XmlAttribute prop = pParent.Attributes[name];
                // AllowThousands accepts group separators, so "1,234.5" reads as 1234.5; text that
                // does not parse returns the default.
                if (prop != null && !double.TryParse(prop.Value, NumberStyles.Float | NumberStyles.AllowThousands, NumberFormat, out result))
                    result = defaultValue;
            }
            return result;
        }


        public static bool LoadElementBool(XmlNode pParent, string name)
        {
            return LoadElementBool(pParent, name, false);
        }

        public static bool LoadElementBool(XmlNode pParent, string name, bool defaultValue)
        {
            bool retval = defaultValue;
            // first check if element exists
            XmlNode item = pParent[name];
            if (item != null)
            {
                // Any non-zero integer counts as true ("2" → true), while text such as "true"
                // makes int.Parse throw FormatException instead of returning the default.
                retval = int.Parse(item.InnerText) != 0;
            }
            return retval;
        }

        public static int LoadElementInt(XmlNode pParent, string name)
        {
            return LoadElementInt(pParent, name, 0);
        }

        public static int LoadElementInt(XmlNode pParent, string name, int defaultValue)
        {
            int retval = defaultValue;
            // first check if element exists
            XmlNode item = pParent[name];
            if (item != null)
            {
                // Only a missing element gives the default; an empty or non-numeric element makes
                // int.Parse throw. The long, ulong and double loaders below follow the same rule.
                retval = int.Parse(item.InnerText);
            }
            return retval;
        }

        public static long LoadElementLong(XmlNode pParent, string name, long defaultValue)
        {
            long retval = defaultValue;
            // first check if element exists
            XmlNode item = pParent[name];
            if (item != null)
            {
                retval = long.Parse(item.InnerText);
            }
            return retval;
        }

        public static ulong LoadElementUInt64(XmlNode pParent, string name)
        {
            return LoadElementUInt64(pParent, name, 0);
        }

        public static ulong LoadElementUInt64(XmlNode pParent, string name, ulong defaultValue)
        {
            ulong retval = defaultValue;
            // first check if element exists
            XmlNode item = pParent[name];
            if (item != null)
            {
                retval = ulong.Parse(item.InnerText);
            }
            return retval;
        }

        public static int LoadElementHexInt(XmlNode pParent, string name)
        {
            return LoadElementHexInt(pParent, name, 0);
        }

        public static int LoadElementHexInt(XmlNode pParent, string name, int defaultValue)
        {
            int retval = defaultValue;
            // first check if element exists
            XmlNode item = pParent[name];
            if (item != null)
            {
                // Text is read as hex digits, so "FF" → 255 and "FFFFFFFF" → -1.
                retval = int.Parse(item.InnerText,NumberStyles.HexNumber);
            }
            return retval;
        }

        public static double LoadElementDouble(XmlNode pParent, string name)
        {
            return LoadElementDouble(pParent, name, 0.0);
        }

        public static double LoadElementDouble(XmlNode pParent, string name, double defaultValue)
        {
            double retval = defaultValue;
            // first check if element exists
            XmlNode item = pParent[name];
            if (item != null)
            {
                // Parsed with the invariant format, matching what AddElement(XmlWriter, double)
                // writes.
                retval = Double.Parse(item.InnerText, NumberFormat);
            }
            return retval;
        }

        public static byte[] LoadElementByteArray(XmlNode pParent, string name, byte[] defaultValue)
        {
            string val = "";
            // first check if element exists
            XmlNode item = pParent[name];
            if (item != null)
            {
                val = item.InnerText;
            }

            if (string.IsNullOrEmpty(val))
            {
                return defaultValue;
            }

            //every byte has 2 letters -> 1 string letter
            int length = val.Length / 2;
            // Two hex digits make one byte, so "0AFF" → {0x0A, 0xFF}. An odd trailing digit is
            // dropped ("0AF" → {0x0A}), and a pair that is not hex leaves that byte 0.
            byte[] bytearray = new byte[length];
            for (int i = 0; i < length; i++)
            {
                byte b;
                if (Byte.TryParse(val.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b))
                    bytearray[i] = b;
            }
            return bytearray;
        }



        public static Color LoadElementColor(XmlNode pParent, string name, Color defColor)
        {
            Color retval = defColor;
            // first check if element exists
            XmlNode item = pParent[name];
            if (item != null)
            {
                retval = Color.FromArgb(Int32.Parse(item.InnerText, NumberStyles.HexNumber));
            }
            return retval;
        }

        public static Size LoadElementSize(XmlNode pParent, string name, Size defaultValue)
        {
            Size retval = defaultValue;
            // first check if element exists
            XmlNode item = pParent[name];
            if (item != null)
            {
                SizeConverter sc = new SizeConverter();
                retval = (Size)sc.ConvertFromInvariantString(item.InnerText);
            }
            return retval;
        }

        public static string LoadElementString(XmlNode pParent, string name)
        {
            return LoadElementString(pParent, name, string.Empty);
        }

        public static string LoadElementString(XmlNode pParent, string name, string defaultValue)
        {
            string res = defaultValue;
            // first check if element exists
            XmlNode item = pParent[name];
            if (item != null)
            {
                // InnerText of an empty element is an empty string, so an empty element returns ""
                // rather than the default.
                res = item.InnerText;
            }
            return res;
        }

        public static string LoadElementStringCrypted (XmlNode pParent, string name, string defaultValue)
        {
            return ObfuscateHelper.Deobfuscate(LoadElementString(pParent, name, ObfuscateHelper.Deobfuscate(defaultValue)));
        }

        public static string LoadElementStringCryptedLegacy(XmlNode pParent, string name, string defaultValue)
        {
            // Reads the plain element under name when it exists; otherwise reads the encoded one
            // under name + "C". For "Pwd", it tries "Pwd" first, then "PwdC".
            if (pParent[name] == null) //legacy does not exists -> read new version
                return LoadElementStringCrypted(pParent,name+"C",defaultValue);
            else
                return LoadElementString(pParent, name, defaultValue);
        }
    }
}
