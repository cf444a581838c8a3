/*
 * Holds a serializable filter that pairs an info value and group with a set of store names; the
 * filter can round-trip through XML and be merged into per-store bitmasks. Extension helpers
 * format dates and byte counts, and copy or serialize SQL dialect configuration through its XML
 * form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using qualelia.SqlDialect;
using qualelia.SqlDialect.Configuration;
using qualelia.Utilities;

namespace qualelia.HD.Common
{
	[DataContract]
	public class InfoFieldFilter
	{
		public InfoFieldFilter()
		{
			Stores = new HashSet<string>();
			InfoValue = 0;
			InfoGroup = 0;
			Text = "";
		}

		public InfoFieldFilter(HashSet<string> stores, int infoValue, int infoGroup, string text)
		{
			Stores = stores;
			InfoValue = infoValue;
			InfoGroup = infoGroup;
			Text = text;
		}

		[DataMember]
		public HashSet<string> Stores { get; set; }

		[DataMember]
		public int InfoValue { get; set; }

		[DataMember]
		public int InfoGroup { get; set; }

		[DataMember]
		public string Text { get; set; }

		public override string ToString()
		{
			return Text;
		}

		/// <summary>
		/// Equality looks only at InfoValue and InfoGroup; Stores and Text are ignored. Null or an
		/// object of another type is not equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as InfoFieldFilter;
			return other != null && other.InfoValue == InfoValue
				&& other.InfoGroup == InfoGroup;
		}

		/// <summary>
		/// The hash uses only the two fields Equals compares, so equal filters hash alike. For
		/// example, value 3 in group 2 gives 3 + 2000 = 2003.
		/// </summary>
		public override int GetHashCode()
		{
			return InfoValue.GetHashCode() + InfoGroup.GetHashCode() * 1000;
		}

		/// <summary>
		/// Ors together the InfoValue of every filter that shares a (store, group) key. For
		/// example, values 1 and 4 on store "A", group 2 give masks[("A", 2)] = 5. A filter with an
		/// empty Stores set adds no entry.
		/// </summary>
		public static Dictionary<(string, int), int> CalcMasksFromFilters(IEnumerable<InfoFieldFilter> filters)
		{
			Dictionary<(string, int), int> masks = new Dictionary<(string, int), int>();

			foreach (var filter in filters)
			{
				foreach (var store in filter.Stores)
				{
					(string, int) tuple = (store, filter.InfoGroup);
					if (masks.ContainsKey(tuple))
					{
						masks[tuple] |= filter.InfoValue;
					}
					else
					{
						masks[tuple] = filter.InfoValue;
					}

				}
			}
			return masks;
		}

		public static InfoFieldFilter LoadFromXml(XmlNode xmlIn, bool outerTag)
		{
			// With outerTag set, reading moves to the child element Filter. If that child is
			// missing, xmlIn becomes null and the defaults from the constructor come back.
			if (outerTag) xmlIn = xmlIn["Filter"];

			InfoFieldFilter result = new InfoFieldFilter();

			if (xmlIn == null) return result;

			result.InfoValue = XmlHelper.LoadElementInt(xmlIn, "Val", result.InfoValue);

			result.InfoGroup = XmlHelper.LoadElementInt(xmlIn, "Grp", result.InfoGroup);

			result.Text = XmlHelper.LoadElementString(xmlIn, "Text", result.Text);

			string sStores = XmlHelper.LoadElementString(xmlIn, "Stores", "");

			if (string.IsNullOrEmpty(sStores))
				return result;

			// Stores are kept as one string joined by "//", the separator SaveToXml writes, and
			// empty pieces are dropped. A store name that itself contains "//" comes back as
			// separate names.
			var asStores = sStores.Split(new[] { "//" }, StringSplitOptions.RemoveEmptyEntries);
			if (asStores == null)
				return result;

			result.Stores = new HashSet<string>(asStores);
			return result;
		}

		public void SaveToXml(XmlWriter xmlOut, bool outerTag)
		{
			if (outerTag) xmlOut.WriteStartElement("Filter");

			XmlHelper.AddElement(xmlOut, "Val", InfoValue);
			XmlHelper.AddElement(xmlOut, "Grp", InfoGroup);
			XmlHelper.AddElement(xmlOut, "Text", Text);
			XmlHelper.AddElement(xmlOut, "Stores", String.Join("//", Stores));

			if (outerTag) xmlOut.WriteEndElement();
		}

		public static readonly string InfoKey = "FI";
	}

	public static class Extensions
	{
		public static string ToGuiString(this DateTime dateTime, bool milliseconds = false)
		{
			DateTimeFormatInfo info = CultureInfo.CurrentCulture.DateTimeFormat;
			// UTC and Unspecified values are turned into local time before formatting, and
			// ToLocalTime treats Unspecified as UTC.
			if (dateTime.Kind != DateTimeKind.Local)
				dateTime = dateTime.ToLocalTime();

			var buffer = new StringBuilder(30);
			buffer.Append(info.ShortDatePattern);
			buffer.Append(' ');
			buffer.Append(info.LongTimePattern);
			// ".FFF" drops trailing zeros of the fraction, so 120 ms prints as ".12".
			if (milliseconds) buffer.Append(".FFF");

			return dateTime.ToString(buffer.ToString());
		}

		public static string ToIsoString(this DateTime dateTime)
		{
			return dateTime.ToString("o", CultureInfo.InvariantCulture);
		}

		public static ISqlDialectConfiguration Clone(this ISqlDialectConfiguration config)
		{
			// Copies a configuration by writing it to XML and building a new configuration of the
			// same DbType from that XML.
			return config.DbType.CreateConfiguration(config.SaveToXml(x => x), x => x);
		}
		public static string Serialize(this SqlConfigurationCollection config)
		{
			return config.SaveToXml(x => x, "Connections");
		}

		public static void Deserialize(this SqlConfigurationCollection config, string serializedSqlConfigurationCollection)
		{
			config.LoadFromXml(serializedSqlConfigurationCollection, x => x);
		}
		private static readonly string[] metricPrefixes = new []{"", "k", "M", "G", "T"};

		/// <summary>
		/// Divides by 1000 until the value is below 1000 or the last prefix, T, is reached. For
		/// example, 1,500,000 becomes 1500 and then 1.5, which Math.Round makes "2 MB". 999,999
		/// gives 999.999, which prints as "1000 kB", and anything past tera stays in TB.
		/// </summary>
		public static string FormatAsSize(this long bytes)
		{
			double converted = bytes;
			int metricPrefixPos;
			for (metricPrefixPos = 0;
				converted >= 1000 && metricPrefixPos < metricPrefixes.Length - 1; //prevent index out of bounds
				metricPrefixPos++, converted /= 1000){};

			return $@"{Math.Round(converted)} {metricPrefixes[metricPrefixPos]}B";
		}
	}
}
