/*
 * Provides general helpers that are shared across the program. XmlHelper adds extension methods
 * that write values to XML as elements or attributes and read them back, through either an XmlNode
 * tree or a forward-only XmlWriter. Many of its overloads forward to
 * Utilities.XmlHelperWithoutSignalId, while SignalId values, Size values and some attribute
 * readers are handled here. Encrypted strings go through the shared Utilities.StaticCrypt
 * instance. EventInvoker dispatches each delegate subscriber on the thread its ISynchronizeInvoke
 * target needs, and WeekCalculator turns dates into year-and-week numbers. Smaller pieces cover
 * Win32 error text, HRESULT sign tests, a reflection tweak to remoting error mode, and a mutable
 * generic pair.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml;
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using System.Globalization;
using System.Reflection;

namespace qualelia.Utility
{

    #region XmlHelper
    /// <summary>
    /// Extension methods that keep a fixed text form for each value type, so a value written by an
    /// AddElement or WriteAttribute overload is read back by the matching LoadElement or
    /// LoadAttribute overload.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// Each of these overloads hands its arguments unchanged to the same-named method of
        /// Utilities.XmlHelperWithoutSignalId and returns the node it yields, so the text format
        /// for these types is set there.
        /// </summary>
        public static XmlNode AddElement(this XmlNode pParent, String name, bool val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }
        public static XmlNode AddElement(this XmlNode pParent, String name, int val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }
        public static XmlNode AddElement(this XmlNode pParent, String name, uint val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }
        public static XmlNode AddElement(this XmlNode pParent, String name, double val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }
        public static XmlNode AddElement(this XmlNode pParent, string name, long val)
        {
			return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }
		public static XmlNode AddElement(this XmlNode pParent, string name, ulong val)
		{
			return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
		}
		public static XmlNode AddElement(this XmlNode pParent, string name, short val)
		{
			return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
		}
		public static XmlNode AddElement(this XmlNode pParent, string name, ushort val)
		{
			return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
		}
		public static XmlNode AddElement(this XmlNode pParent, String name, Color val)
        {
			return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }
        public static XmlNode AddElement(this XmlNode pParent, String name, List<String> val)
        {
			return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
		}
		public static XmlNode AddElement(this XmlNode pParent, String name, List<String> val, char separator)
		{
			return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val, separator);
		}
		public static XmlNode AddElement(this XmlNode pParent, String name, List<int> val)
        {
			return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
		}
		public static XmlNode AddElement(this XmlNode pParent, String name, List<double> val)
        {
			return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
		}
        /// <summary>
        /// Joins the ids' ToString forms with ';', so three ids a, b and c become "a;b;c". An empty
        /// list produces an empty string. LoadElementSignalIdList reverses this by splitting on the
        /// same separator.
        /// </summary>
        public static XmlNode AddElement(this XmlNode pParent, String name, List<SignalId> val)
        {
            StringBuilder str = new StringBuilder();
            if (val.Count > 0)
            {
                str.Append(val[0].ToString());
                for (int i = 1; i < val.Count; i++)
                {
                    str.Append(";" + val[i].ToString());
                }
            }
            // Overload resolution picks the string overload below, so the joined text is written
            // through the shared helper like any other string.
            return AddElement(pParent, name, str.ToString());
        }
        public static XmlNode AddElement(this XmlNode pParent, String name, Rectangle val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }
        public static XmlNode AddElement(this XmlNode pParent, string name, byte[] val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }
		/// <summary>
		/// Stores the id in its ToString form; LoadElementSignalId reads it back with
		/// SignalId.Parse.
		/// </summary>
		public static XmlNode AddElement(this XmlNode pParent, string name, SignalId val)
        {
            return AddElement(pParent, name, val.ToString());
        }
        public static XmlNode AddElement(this XmlNode pParent, string name, IPAddress ipAddress)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, ipAddress);
        }
        public static XmlNode AddElement(this XmlNode pParent, string name, PhysicalAddress physAddress)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, physAddress);
        }
        public static XmlNode AddElement(this XmlNode pParent, string name, Guid val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }
        public static void AddElementEnum<T>(this XmlNode pParent, string name, T val) where T : Enum
        {
            Utilities.XmlHelperWithoutSignalId.AddElementEnum(pParent, name, val);
        }

        public static XmlNode AddElement(this XmlNode pParent, string name, string val)
        {
            return Utilities.XmlHelperWithoutSignalId.AddElement(pParent, name, val);
        }

        /// <summary>
        /// Encrypts with the process-wide StaticCrypt instance before writing. If a non-empty
        /// plaintext comes back as an empty ciphertext, the call stack is logged at debug level,
        /// but the empty value is still written.
        /// </summary>
        public static XmlNode AddElementCrypted(this XmlNode pParent, string name, string val)
        {
            string crypted = Utilities.StaticCrypt.Instance().Encrypt(val);
            if (!string.IsNullOrEmpty(val) && string.IsNullOrEmpty(crypted))
            {
                Logging.garroVik.DebugFormat("Encrypting a non-empty value for {0} resulted in an empty string: {1}", name, Environment.StackTrace);
            }
            return AddElement(pParent, name, crypted);
        }

        /// <summary>
        /// Picks between two element names. In backwards-compatible mode the plaintext is stored
        /// under name. Otherwise the ciphertext goes under name plus "C", so "Login" becomes
        /// "LoginC". LoadElementStringCryptedUser follows the same naming rule.
        /// </summary>
        public static XmlNode AddElementCryptedUser(this XmlNode pParent, string name, string val)
        {
            if (Utilities.Cryptography.Crypt.UseBackwardsCompatible.Value)
                return AddElement(pParent, name, val);

            return AddElementCrypted(pParent, name + "C", val);
        }

        /// <summary>
        /// The XmlWriter overloads write each element at the writer's current position, so elements
        /// come out in call order. As with the node overloads, most of them forward to
        /// Utilities.XmlHelperWithoutSignalId.
        /// </summary>
        public static void AddElement(this XmlWriter xmlOut, string name, bool val)
        {
            Utilities.XmlHelperWithoutSignalId.AddElement(xmlOut, name, val);
        }

        public static void AddElement(this XmlWriter xmlOut, string name, int val)
        {
            Utilities.XmlHelperWithoutSignalId.AddElement(xmlOut, name, val);
        }

        public static void AddElement(this XmlWriter xmlOut, string name, double val)
        {
            Utilities.XmlHelperWithoutSignalId.AddElement(xmlOut, name, val);
        }

        public static void AddElement(this XmlWriter xmlOut, string name, string val)
        {
            Utilities.XmlHelperWithoutSignalId.AddElement(xmlOut, name, val);
        }

        public static void AddElement(this XmlWriter xmlOut, string name, TimeSpan val)
        {
            Utilities.XmlHelperWithoutSignalId.AddElement(xmlOut, name, val);
        }

        public static void AddElement(this XmlWriter xmlOut, string name, Color val)
        {
            Utilities.XmlHelperWithoutSignalId.AddElement(xmlOut, name, val);
        }

        /// <summary>
        /// Writes the id's ToString text directly with WriteElementString instead of going through
        /// the shared helper.
        /// </summary>
        public static void AddElement(this XmlWriter xmlOut, string name, SignalId val)
        {
            xmlOut.WriteElementString(name, val.ToString());
        }

        /// <summary>
        /// Same check as the node version: an empty ciphertext for a non-empty input is only
        /// logged, and the empty value is still written.
        /// </summary>
        public static void AddElementCrypted(this XmlWriter xmlOut, string name, string val)
        {
            string crypted = Utilities.StaticCrypt.Instance().Encrypt(val);
            if (!string.IsNullOrEmpty(val) && string.IsNullOrEmpty(crypted))
            {
                Logging.garroVik.DebugFormat("Encrypting a non-empty value for {0} resulted in an empty string: {1}", name, Environment.StackTrace);
            }
            Utilities.XmlHelperWithoutSignalId.AddElement(xmlOut, name, crypted);
        }

        /// <summary>
        /// Uses the same element naming as the XmlNode variant, so files written either way are
        /// read by LoadElementStringCryptedUser.
        /// </summary>
        public static void AddElementCryptedUser(this XmlWriter xmlOut, string name, string val)
        {
            if (Utilities.Cryptography.Crypt.UseBackwardsCompatible.Value)
                AddElement(xmlOut, name, val);
            else
                AddElementCrypted(xmlOut, name + "C", val);
        }

        public static void AddElement(this XmlWriter xmlOut, string name, Guid val)
        {
            xmlOut.WriteElementString(name, val.ToString());
        }

        public static void AddElementEnum<T>(this XmlWriter xmlOut, string name, T val) where T : Enum
        {
            Utilities.XmlHelperWithoutSignalId.AddElementEnum(xmlOut, name, val);
        }

        /// <summary>
        /// Same ';' joining as the node overload, written straight to the writer; an empty list
        /// yields an element with empty text.
        /// </summary>
        public static void AddElement(this XmlWriter xmlOut, String name, List<SignalId> val)
        {
            StringBuilder str = new StringBuilder();
            if (val.Count > 0)
            {
                str.Append(val[0].ToString());
                for (int i = 1; i < val.Count; i++)
                {
                    str.Append(";" + val[i].ToString());
                }
            }
            xmlOut.WriteElementString(name, str.ToString());
        }

		/// <summary>
		/// The readers below come in pairs: one form takes an explicit fallback value and one does
		/// not. Both forward to the shared helper, which decides what a missing or malformed
		/// element gives.
		/// </summary>
		public static bool LoadElementBool(this XmlNode pParent, String name)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementBool(pParent, name);
		}

		public static bool LoadElementBool(this XmlNode pParent, String name, bool defaultValue)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementBool(pParent, name, defaultValue);
		}

		public static int LoadElementInt(this XmlNode pParent, String name)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementInt(pParent, name);
		}

		public static int LoadElementInt(this XmlNode pParent, String name, int defaultValue)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementInt(pParent, name, defaultValue);
		}

		public static T LoadElementEnum<T>(this XmlNode pParent, String name, T defaultValue) where T : Enum
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementEnum(pParent, name, defaultValue);
		}

		public static uint LoadElementUInt32(this XmlNode pParent, String name, uint defaultValue)
        {
			return Utilities.XmlHelperWithoutSignalId.LoadElementUInt32(pParent, name, defaultValue);
		}

		public static int LoadElementHexInt(this XmlNode pParent, String name)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementHexInt(pParent, name);
		}

		public static int LoadElementHexInt(this XmlNode pParent, String name, int defaultValue)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementHexInt(pParent, name, defaultValue);
		}

		public static double LoadElementDouble(this XmlNode pParent, String name)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementDouble(pParent, name);
		}

		public static double LoadElementDouble(this XmlNode pParent, String name, double defaultValue)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementDouble(pParent, name, defaultValue);
		}

		public static short LoadElementInt16(this XmlNode pParent, String name, short defaultValue)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementInt16(pParent, name, defaultValue);
		}

		public static ushort LoadElementUInt16(this XmlNode pParent, String name, ushort defaultValue)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementUInt16(pParent, name, defaultValue);
		}

		public static long LoadElementInt64(this XmlNode pParent, String name, long defaultValue)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementInt64(pParent, name, defaultValue);
		}

		public static ulong LoadElementUInt64(this XmlNode pParent, String name, ulong defaultValue)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementUInt64(pParent, name, defaultValue);
		}

		public static Color LoadElementColor(this XmlNode pParent, String name, Color defColor)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementColor(pParent, name, defColor);
		}

		/// <summary>
		/// The indexer returns the first child element with this name. A missing element and text
		/// that SignalId.Parse rejects both return defaultValue.
		/// </summary>
		public static SignalId LoadElementSignalId(this XmlNode pParent, String name, SignalId defaultValue)
		{
			XmlNode node = pParent[name];
			if (node != null)
			{
				bool parsed;
				SignalId id = SignalId.Parse(node.InnerText, out parsed);
				if (parsed)
					return id;
				else
					return defaultValue;
			}
			else
				return defaultValue;
		}

		public static String LoadElementString(this XmlNode pParent, String name)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementString(pParent, name);
		}

		public static String LoadElementString(this XmlNode pParent, String name, String defaultValue)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementString(pParent, name, defaultValue);
		}

		/// <summary>
		/// The default is encrypted before it is passed as the fallback, because whatever
		/// LoadElementString returns is then run through Decrypt. A plain default in that position
		/// would itself be decrypted. A non-empty stored value that decrypts to empty is logged at
		/// debug level and returned as the empty string.
		/// </summary>
		public static String LoadElementStringCrypted(this XmlNode pParent, String name, String defaultValue)
		{
			string crypt = LoadElementString(pParent, name, Utilities.StaticCrypt.Instance().Encrypt(defaultValue));
			string decrypt = Utilities.StaticCrypt.Instance().Decrypt(crypt);
			if (!string.IsNullOrEmpty(crypt) && string.IsNullOrEmpty(decrypt))
			{
				Logging.garroVik.DebugFormat("Decrypting a non-empty value for {0} ({1}) resulted in an empty string: {2}", name, crypt, Environment.StackTrace);
			}
			return decrypt;
		}

		/// <summary>
		/// A plain element named name takes precedence even when encryption is on, so plaintext
		/// values that are already stored are still read. Only when neither backwards-compatible
		/// mode nor a plain element applies does it read name plus "C" and decrypt it.
		/// </summary>
		public static String LoadElementStringCryptedUser(this XmlNode pParent, String name, String defaultValue)
		{
			if (Utilities.Cryptography.Crypt.UseBackwardsCompatible.Value || pParent[name] != null)
				return LoadElementString(pParent, name, defaultValue);

			return LoadElementStringCrypted(pParent, name + "C", defaultValue);
		}

		public static List<String> LoadElementStringList(this XmlNode pParent, String name)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementStringList(pParent, name);
		}
		public static List<String> LoadElementStringList(this XmlNode pParent, String name, char separator)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementStringList(pParent, name, separator);
		}

		public static List<int> LoadElementIntList(this XmlNode pParent, String name)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementIntList(pParent, name);
		}
		public static List<double> LoadElementDoubleList(this XmlNode pParent, String name)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementDoubleList(pParent, name);
		}
		/// <summary>
		/// A missing element or empty text gives an empty list. The text is split on ';', and empty
		/// pieces and pieces that SignalId.Parse rejects are dropped without notice, so "a;;b"
		/// yields at most two ids.
		/// </summary>
		public static List<SignalId> LoadElementSignalIdList(this XmlNode pParent, String name)
		{
			List<SignalId> ids = new List<SignalId>();
			string str = "";
			XmlNode node = pParent[name];
			if (node != null)
			{
				str = node.InnerText;
			}
			if (!String.IsNullOrEmpty(str))
			{
				string[] parts = str.Split(new char[] { ';' });
				foreach (string txt in parts)
				{
					if (txt.Length > 0)
					{
						bool parsed;
						SignalId id = SignalId.Parse(txt, out parsed);
						if (parsed)
							ids.Add(id);
					}
				}
			}
			return ids;
		}

		public static Rectangle LoadElementRectangle(this XmlNode pParent, string name, Rectangle defaultVal)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementRectangle(pParent, name, defaultVal);
		}
		public static TimeSpan LoadElementTimeSpan(this XmlNode pParent, String name, TimeSpan defaultValue)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementTimeSpan(pParent, name, defaultValue);
		}

		public static byte[] LoadElementByteArray(this XmlNode pParent, String name, byte[] defaultValue)
		{
			return Utilities.XmlHelperWithoutSignalId.LoadElementByteArray(pParent, name, defaultValue);
		}

        public static IPAddress LoadElementIPAddress(this XmlNode pParent, String name, IPAddress defaultValue)
        {
			return Utilities.XmlHelperWithoutSignalId.LoadElementIPAddress(pParent, name, defaultValue);
		}

        public static PhysicalAddress LoadElementPhysicalAddress(this XmlNode pParent, String name, PhysicalAddress defaultValue)
        {
			return Utilities.XmlHelperWithoutSignalId.LoadElementPhysicalAddress(pParent, name, defaultValue);
		}

		public static Guid LoadElementGuid(this XmlNode pParent, String name)
        {
            return LoadElementGuid(pParent, name, Guid.Empty);
        }

        public static Guid LoadElementGuid(this XmlNode pParent, String name, Guid defaultValue)
        {
			return Utilities.XmlHelperWithoutSignalId.LoadElementGuid(pParent, name, defaultValue);
		}

		/// <summary>
		/// An empty name reads the parent node's own text instead of a child. The text is converted
		/// with SizeConverter in the invariant culture, so "10, 20" gives width 10 and height 20.
		/// Any conversion exception is swallowed and defaultValue is returned.
		/// </summary>
		public static Size LoadElementSize(this XmlNode pParent, string name, Size defaultValue)
		{
			Size result = defaultValue;
			XmlNode node = name.Length > 0 ? pParent[name] : pParent;

			if (node != null)
			{
				try
				{
					SizeConverter conv = new SizeConverter();
					result = (Size)conv.ConvertFromInvariantString(node.InnerText);
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Same lookup and fallback as LoadElementSize, but parsed with SizeFConverter so
		/// fractional parts such as "1.5, 2.25" are kept.
		/// </summary>
		public static SizeF LoadElementSizeF(this XmlNode pParent, string name, SizeF defaultValue)
		{
			SizeF result = defaultValue;
			XmlNode node = name.Length > 0 ? pParent[name] : pParent;
			if (node != null)
			{
				try
				{
					SizeFConverter conv = new SizeFConverter();
					result = (SizeF)conv.ConvertFromInvariantString(node.InnerText);
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		public static void WriteAttribute(this XmlNode pParent, string name, string value)
		{
			Utilities.XmlHelperWithoutSignalId.WriteAttribute(pParent, name, value);
		}

		public static void WriteAttribute(this XmlNode pParent, string name, int value)
		{
			Utilities.XmlHelperWithoutSignalId.WriteAttribute(pParent, name, value);
		}

        public static void WriteAttribute(this XmlNode pParent, string name, SignalId value)
        {
            WriteAttribute(pParent, name, value.ToString());
        }

		public static void WriteAttribute(this XmlNode pParent, string name, bool value)
		{
			Utilities.XmlHelperWithoutSignalId.WriteAttribute(pParent, name, value);
		}

		public static void WriteAttribute(this XmlNode pParent, string name, double value)
		{
			Utilities.XmlHelperWithoutSignalId.WriteAttribute(pParent, name, value);
		}

		public static void WriteAttribute(this XmlNode pParent, string name, Guid value)
		{
			Utilities.XmlHelperWithoutSignalId.WriteAttribute(pParent, name, value);
		}

		/// <summary>
		/// Stores the colour as its signed ARGB integer in decimal, so opaque red (0xFFFF0000) is
		/// written as "-65536". LoadAttributeColor turns it back with Color.FromArgb.
		/// </summary>
		public static void WriteAttribute(this XmlNode pParent, string name, Color value)
		{
			int val = value.ToArgb();
			WriteAttribute(pParent, name, val.ToString());
		}

        /// <summary>
        /// GetHashCode of an enum with an int underlying type is its numeric value, so a member
        /// with value 3 is written as "3". LoadAttributeEnum reads that number back.
        /// </summary>
        public static void WriteAttributeEnum<T>(this XmlNode pParent, string name, T value)
        {
            int val = value.GetHashCode();
            WriteAttribute(pParent, name, val.ToString());
        }


        /// <summary>
        /// Joins the integers with ';', so {1, 2, 3} becomes "1;2;3". This is the form
        /// LoadAttributeIntList splits.
        /// </summary>
        public static void WriteAttribute(this XmlNode pParent, string name, IEnumerable<int> val)
        {
            WriteAttribute(pParent, name, String.Join(';'.ToString(), val));
        }


		public static void WriteAttribute(this XmlWriter xmlOut, string name, string value)
        {
            xmlOut.WriteAttributeString(name, value);
        }

        public static void WriteAttribute(this XmlWriter xmlOut, string name, int value)
        {
            xmlOut.WriteAttributeString(name, value.ToString());
        }

        public static void WriteAttributeSignalId(this XmlWriter xmlOut, string name, SignalId value)
        {
            xmlOut.WriteAttributeString(name, value.ToString());
        }

        /// <summary>
        /// Booleans are written as "1" or "0" instead of "True" or "False".
        /// </summary>
        public static void WriteAttribute(this XmlWriter xmlOut, string name, bool value)
        {
            xmlOut.WriteAttributeString(name, value ? "1" : "0");
        }

        /// <summary>
        /// G17 keeps enough digits for the text to parse back to the same double, so 0.1 is written
        /// as "0.10000000000000001". The numberFormat property fixes '.' as the decimal separator,
        /// so the output does not depend on the current culture.
        /// </summary>
        public static void WriteAttribute(this XmlWriter xmlOut, string name, double value)
        {
            xmlOut.WriteAttributeString(name, value.ToString("G17", numberFormat));
        }

        public static void WriteAttribute(this XmlWriter xmlOut, string name, Guid value)
        {
            xmlOut.WriteAttributeString(name, value.ToString());
        }

        public static void WriteAttribute(this XmlWriter xmlOut, string name, Color val)
        {
            xmlOut.WriteAttributeString(name, val.ToArgb().ToString());
        }

        public static void WriteAttributeEnum<T>(this XmlWriter xmlOut, string name, T val) where T : Enum
        {
            xmlOut.WriteAttributeString(name, val.GetHashCode().ToString());
		}

        public static string LoadAttributeString(this XmlNode pParent, string name, string defaultValue)
        {
            return Utilities.XmlHelperWithoutSignalId.LoadAttributeString(pParent, name, defaultValue);
        }

        public static bool LoadAttributeBool(this XmlNode pParent, string name, bool defaultValue)
        {
            return Utilities.XmlHelperWithoutSignalId.LoadAttributeBool(pParent, name, defaultValue);
        }

        public static int LoadAttributeInt(this XmlNode pParent, string name, int defaultValue)
        {
            return Utilities.XmlHelperWithoutSignalId.LoadAttributeInt(pParent, name, defaultValue);
        }

        public static uint LoadAttributeUInt32(this XmlNode pParent, string name, uint defaultValue)
        {
            return Utilities.XmlHelperWithoutSignalId.LoadAttributeUInt32(pParent, name, defaultValue);
        }

        /// <summary>
        /// Attributes is null for nodes that are not elements, so that case falls through to the
        /// default. A missing attribute or one that SignalId.Parse rejects does the same.
        /// </summary>
        public static SignalId LoadAttributeSignalId(this XmlNode pParent, string name, SignalId defaultValue)
        {
            if (pParent.Attributes != null)
            {
                XmlAttribute attr = pParent.Attributes[name];
                if (attr != null)
                {
                    bool parsed;
                    SignalId id = SignalId.Parse(attr.Value, out parsed);
                    if (parsed)
                        return id;
                }
            }
            return defaultValue;
        }

        public static double LoadAttributeDouble(this XmlNode pParent, string name, double defaultValue)
        {
            return Utilities.XmlHelperWithoutSignalId.LoadAttributeDouble(pParent, name, defaultValue);
        }

        public static Guid LoadAttributeGuid(this XmlNode pParent, string name, Guid defaultValue)
        {
            return Utilities.XmlHelperWithoutSignalId.LoadAttributeGuid(pParent, name, defaultValue);
        }

        /// <summary>
        /// Starts from the default's numeric value and keeps it when the attribute is absent or not
        /// an int. The final cast unboxes an int into T, which works when T has an int underlying
        /// type.
        /// </summary>
        public static T LoadAttributeEnum<T>(this XmlNode pParent, string name, T defaultValue) where T : Enum
        {
            Int32 val = defaultValue.GetHashCode();
            if (pParent.Attributes != null)
            {
                XmlAttribute attr = pParent.Attributes[name];
                if (attr != null)
                {
                    if (!Int32.TryParse(attr.Value, out val))
                        val = defaultValue.GetHashCode();
                }
            }
            return (T)(object)val;
        }


        /// <summary>
        /// A non-integer attribute value leaves the default; any integer is accepted as an ARGB
        /// value.
        /// </summary>
        public static Color LoadAttributeColor(this XmlNode pParent, string name, Color defaultValue)
        {
            Color result = defaultValue;
            if (pParent.Attributes != null)
            {
                XmlAttribute attrColor = pParent.Attributes[name];
                if (attrColor != null)
                {
					if (Int32.TryParse(attrColor.Value, out int colorValue))
						result = Color.FromArgb(colorValue);
					else
						result = defaultValue;
				}
            }
            return result;
        }

        /// <summary>
        /// Unlike the other attribute readers, this one reads Attributes without a null check.
        /// Empty pieces are removed, so "4;;7" gives [4, 7], and each remaining piece goes through
        /// int.Parse, which throws FormatException on non-numeric text.
        /// </summary>
        public static List<int> LoadAttributeIntList(this XmlNode pParent, string name)
        {
            List<int> values = new List<int>();
            string str = string.Empty;
            XmlAttribute node = pParent.Attributes[name];
            if (node != null)
            {
                str = node.Value;
            }
            if (!String.IsNullOrEmpty(str))
            {
                string[] parts = str.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string txt in parts)
                {
                    values.Add(int.Parse(txt));
                }
            }
            return values;

        }

		// Extra Helper methods

		/// <summary>
		/// Calls <see cref="IfNotDefault{TValue}(TValue, Action, TValue)"/> with as default value the default of *TValue*
		/// </summary>
		public static void IfNotDefault<TValue>(TValue value, Action action)
			=> IfNotDefault(value, action, default(TValue));
		/// <summary>
		/// Execute <paramref name="action"/> (e.g. XML save) if <paramref name="value"/> is not equal to the <paramref name="defaultValue"/>.
		/// This method is useful for when you don't want to save unneeded default values (i.e. making the XML smaller so loading is faster)
		/// </summary>
		/// <param name="value">Value to compare with the default value</param>
		/// <param name="action">Action to execute when the value is not the default</param>
		public static void IfNotDefault<TValue>(TValue value, Action action, TValue defaultValue)
		{
			// EqualityComparer<TValue>.Default handles null for reference types, so a null value
			// compared with a null default skips the action without throwing.
			if (!EqualityComparer<TValue>.Default.Equals(value, defaultValue))
			{
				action.Invoke();
			}
		}

		/// <summary>
		/// Builds a new NumberFormatInfo on every read: '.' as the decimal separator and no group
		/// separator. The remaining settings come from the culture-independent defaults of the
		/// NumberFormatInfo constructor. The double attribute writer uses it.
		/// </summary>
		public static NumberFormatInfo numberFormat
		{
			get
			{
				NumberFormatInfo numberFormat = new NumberFormatInfo
				{
					NumberDecimalSeparator = ".",
					NumberGroupSeparator = string.Empty
				};
				return numberFormat;
			}
		}
	}
    #endregion

    #region RemotingHelper
    /// <summary>
    /// Uses reflection to change the remoting custom-errors mode, which is not exposed as a public
    /// setting.
    /// </summary>
    public static class RemotingHelper
    {
        public static void SetCustomErrors(System.Int32 val)
        {
            Assembly systemRuntimeRemoting = typeof(System.Runtime.Remoting.RemotingConfiguration).Assembly;
            // Creates an object of the non-public RemotingConfigHandler type. It is used only to
            // reach its type and as the target for setting a static field.
            object errorMode = systemRuntimeRemoting.CreateInstance(
                "System.Runtime.Remoting.RemotingConfigHandler",
                false,
                BindingFlags.NonPublic | BindingFlags.Static,
                null,
                null,
                null,
                null);
            // Looks up the non-public static field _errorMode. If the runtime has no such field,
            // GetField returns null and the SetValue call below fails.
            FieldInfo _errorMode = errorMode.GetType().GetField(
                "_errorMode",
                BindingFlags.NonPublic | BindingFlags.Static);
            // Converts the integer argument into the internal CustomErrorsModes enum type, which
            // is the type the field expects.
            object errorMode2 = Enum.ToObject(
                systemRuntimeRemoting.GetType("System.Runtime.Remoting.CustomErrorsModes"), val);

            _errorMode.SetValue(errorMode, errorMode2);
        }

    }
    #endregion

    #region Event invoker

    /// <summary>
    /// Splits multicast delegates into their individual subscribers. Each subscriber whose target
    /// is a Form or another ISynchronizeInvoke is then called on that target's thread.
    /// </summary>
    public static class EventInvoker
    {
        /// <summary>
        /// Calls an event delegate, safely even if the target is a Form or Control.
        /// </summary>
        static public void Invoke(Delegate del, params object[] args)
        {
            if (del == null)
            {
                return;
            }
            // Walking the invocation list lets handlers on different targets be dispatched
            // separately, instead of running the whole chain on one thread.
            Delegate[] delegates = del.GetInvocationList();
            foreach (Delegate d in delegates)
            {
                InvokeDelegate(d, args);
            }
        }

        /// <summary>
        /// When the target needs marshalling, Invoke blocks until the handler has run on the
        /// target's thread, and any exception from that call is swallowed. In every other case,
        /// including static handlers whose Target is null, DynamicInvoke runs the handler on the
        /// calling thread, and its exceptions propagate wrapped in TargetInvocationException.
        /// </summary>
        static private void InvokeDelegate(Delegate del, object[] args)
        {
            ISynchronizeInvoke target = del.Target as ISynchronizeInvoke;
            if (target != null)
            {
                if (target.InvokeRequired)
                {
                    try
                    {
                        target.Invoke(del, args);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    del.DynamicInvoke(args);
                }
            }
            else
            {
                del.DynamicInvoke(args);
            }
        }
        /// <summary>
        /// Asynchronous counterpart of Invoke with the same per-subscriber split.
        /// </summary>
        static public void BeginInvoke(Delegate del, params object[] args)
        {
            if (del == null)
            {
                return;
            }
            Delegate[] delegates = del.GetInvocationList();
            foreach (Delegate d in delegates)
            {
                BeginInvokeDelegate(d, args);
            }
        }
        /// <summary>
        /// ISynchronizeInvoke targets are always queued with BeginInvoke, even when no marshalling
        /// is needed, so the caller does not wait for them and their exceptions are swallowed here.
        /// Handlers without such a target still run at once on the calling thread.
        /// </summary>
        static private void BeginInvokeDelegate(Delegate del, object[] args)
        {
            ISynchronizeInvoke target = del.Target as ISynchronizeInvoke;
            if (target != null)
            {
                try
                {
                    target.BeginInvoke(del, args);
                }
                catch
                {
                }
            }
            else
            {
                del.DynamicInvoke(args);
            }
        }
    }

    #endregion

    #region Error

    /// <summary>
    /// Turns Win32 error codes into the system's message text through Win32Exception.
    /// </summary>
    public static class Error
    {

        /// <summary>
        /// Marshal.GetLastWin32Error reports the error from the most recent P/Invoke call declared
        /// with SetLastError, so this must be called right after that call, before any other
        /// interop call overwrites it.
        /// </summary>
        public static string GetLastErrorMessage()
        {
            return GetErrorMessage(Marshal.GetLastWin32Error());
        }

        public static string GetErrorMessage(int win32Error)
        {
            var ex = new Win32Exception(win32Error);
            return ex.Message;
        }

    }
    #endregion

    #region HResult

    /// <summary>
    /// An HRESULT reports failure in its sign bit. For example, 0 (S_OK) and 1 (S_FALSE) both count
    /// as success, and any code with the top bit set, such as 0x80004005, is negative as an Int32
    /// and counts as failure.
    /// </summary>
    public static class HResult
    {
        public static bool Succeeded(Int32 hResult)
        {
            return (hResult >= 0);
        }

        public static bool Failed(Int32 hResult)
        {
            return (hResult < 0);
        }

    }
    #endregion

    #region WeekCalculator

    /// <summary>
    /// Computes week numbers in the form year * 100 + week, for example 202053, under a
    /// configurable week rule and first day of the week. weekStart moves the point where one day
    /// turns into the next.
    /// </summary>
    public class WeekCalculator
    {
        private readonly CalendarWeekRule weekRule;
        private readonly DayOfWeek firstDay;
        private readonly TimeSpan weekStart;

        public WeekCalculator(CalendarWeekRule weekRule, DayOfWeek firstDay, TimeSpan weekStart)
        {
            this.weekRule = weekRule;
            this.firstDay = firstDay;
            this.weekStart = weekStart;
        }

        /// <summary>
        /// Example with FirstFourDayWeek, Monday and weekStart 00:00, for 2021-01-01. Week one of
        /// 2021 starts on Monday 4 January, which is later, so the year drops to 2020, whose week
        /// one starts on 2019-12-30. The difference is 368 days; 368 / 7 = 52, plus 1 gives 202053.
        /// </summary>
        public int GetWeek(DateTime dt)
        {
            // A time before weekStart counts as the previous calendar day. With weekStart 06:00,
            // Monday at 03:00 is treated as Sunday and so can still fall in the previous week.
            if (dt.TimeOfDay < weekStart)
            {
                dt = dt.AddDays(-1);
            }
            dt = dt.Date;
            DateTime firstDayOfWeekOne;
            int year = dt.Year;
            // From 26 December on, a date may already lie in week one of the next year, so next
            // year's start is checked first.
            DateTime boundary = new DateTime(year, 12, 26);
            // Example: 2024-12-30 is on or after the boundary. Week one of 2025 begins on
            // 2024-12-30 (the Monday before Saturday 4 January), so the year becomes 2025 and the
            // result is 202501. An earlier date in late December keeps the current year's start.
            if (dt >= boundary)
            {
                firstDayOfWeekOne = GetFirstDayOfWeekOne(year + 1);
                if (dt < firstDayOfWeekOne)
                    firstDayOfWeekOne = GetFirstDayOfWeekOne(year);
                else
                    year++;
            }
            else
            {
                firstDayOfWeekOne = GetFirstDayOfWeekOne(year);
                // A date before its own year's week one, such as early January, belongs to the
                // last week of the previous year, so the start is recomputed for year - 1.
                if (dt < firstDayOfWeekOne)
                    firstDayOfWeekOne = GetFirstDayOfWeekOne(--year);
            }
            // Integer division by 7 counts the whole weeks since week one began; adding 1 makes
            // week one the first week.
            return year * 100 + (dt - firstDayOfWeekOne).Days / 7 + 1;
        }

        // This function calculates the day of the week in a year that is considered to be part of the first week of the year.
        private DateTime GetFirstDayOfWeekOne(int year)
        {
            DateTime fday;
            switch (weekRule)
            {
                // Week one is the week that contains 1 January, however few of its days fall in
                // the new year.
                case CalendarWeekRule.FirstDay:
                    fday = new DateTime(year, 1, 1);
                    break;
                // The week containing 4 January is the first with at least four days in the new
                // year.
                case CalendarWeekRule.FirstFourDayWeek:
                    fday = new DateTime(year, 1, 4);
                    break;
                // The week containing 7 January is the first that lies entirely in the new year,
                // because it cannot start before 1 January.
                case CalendarWeekRule.FirstFullWeek:
                    fday = new DateTime(year, 1, 7);
                    break;
                // Any other rule value is treated like FirstDay.
                default:
                    fday = new DateTime(year, 1, 1);
                    break;
            }

            // Counts the days from the configured first day of the week back to fday, to find the
            // start of the week that contains fday.
            int offset = (int)fday.DayOfWeek - (int)firstDay;
            // Wraps negative offsets. For example, if fday is a Sunday (0) and weeks start on
            // Monday (1), the offset -1 becomes 6, and the week start is six days earlier.
            if (offset < 0) offset += 7;

            return fday.AddDays(-offset);
        }
    }
    #endregion

    #region Pair
    /// <summary>
    /// Mutable two-value holder whose First and Second can be reassigned after construction.
    /// Serializable only succeeds if both type arguments are serializable too.
    /// </summary>
    [Serializable]
    public class Pair<TFirst, TSecond>
    {
        private TFirst m_first;
        private TSecond m_second;

        public TFirst First
        {
            get => m_first;
            set => m_first = value;
        }

        public TSecond Second
        {
            get => m_second;
            set => m_second = value;
        }

        /// <summary>
        /// Copies both values from another pair. A null argument throws NullReferenceException, and
        /// reference-type values end up shared by both pairs rather than duplicated.
        /// </summary>
        public Pair(Pair<TFirst, TSecond> pair)
        {
            this.m_first = pair.First;
            this.m_second = pair.Second;
        }

        public Pair(TFirst key, TSecond value)
        {
            this.m_first = key;
            this.m_second = value;
        }
    }
    #endregion
}
