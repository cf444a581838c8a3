/*
 * Holds the server's access-control settings: reserved licenses, IP and name filters for clients,
 * and the encryption modes of the main and data connections. SACConfig owns lists of
 * SACReservedLicense and SACFilter and answers two runtime questions: which reserved license a
 * client name maps to, and whether a client address and name may connect. The whole configuration
 * round-trips through XML, either to a file or to an LZ4-compressed in-memory form. Only the
 * compressed form carries a compatibility number, which is derived from the settings in use and
 * checked on load against what this code can read.
 */
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace qualelia.Server
{	
    public class SACReservedLicense
	{
        protected bool bClientLicense;
        protected bool bQPanelLicense;

		public SACReservedLicense()
		{
			Name = "";
			// A new license is a client license by default.
			bClientLicense = true;
		}
		
		public string Name { get; set; }
		public bool ClientLicense 
        {
            get
            {
                // A QPanel license counts as a client license too; the setter and SaveToXml only
                // touch the raw client flag.
                return bClientLicense || bQPanelLicense;
            }
            set 
            {
                bClientLicense = value;
            }
        }
		public bool QPanelLicense
        {
            get
            {
                return bQPanelLicense;
            }
            set
            {
                bQPanelLicense = value;
            }
        }

		public void SaveToXml(XmlWriter xmlOut)
		{
			XmlHelper.AddElement(xmlOut, "Name", Name);
            // Writes the raw field, not the getter, so a QPanel-only license is saved with
            // ClientLicense false and reads back the same way.
            XmlHelper.AddElement(xmlOut, "ClientLicense", bClientLicense);
			XmlHelper.AddElement(xmlOut, "QPanelLicense", QPanelLicense);
		}

		public void LoadFromXml(XmlNode node)
		{
			Name = XmlHelper.LoadElementString(node, "Name", Name);            	
            // The getter's value is only the fallback for a missing element; whatever is read goes
            // into the raw field.
            ClientLicense = XmlHelper.LoadElementBool(node, "ClientLicense", ClientLicense);
			QPanelLicense = XmlHelper.LoadElementBool(node, "QPanelLicense", QPanelLicense);
		}
	}

	public class SACFilter
	{
		public SACFilter()
		{
			Name = "";
			From = IPAddress.Parse("192.168.0.1");
			To = IPAddress.Parse("192.168.0.100");
			Type = SACFilterType.Allow;
			ClientNamePattern = "*";
		}

		public string Name { get; set; }
		public SACFilterType Type { get; set; }
		public string ClientNamePattern { get; set; }

		/// <summary>
		/// From and To bound an inclusive address range, which SACConfig.AddressValid checks byte
		/// by byte.
		/// </summary>
		public IPAddress From;
		public IPAddress To;

		public string FromAddress
		{
			get
			{
				return From.ToString();
			}
			set
			{
				IPAddress adr;
				// An unparsable From falls back to IPAddress.Any, which IsClientAllowed treats as
				// matching any address that passes its length check.
				if (IPAddress.TryParse(value, out adr))
					From = adr;
				else
					From = IPAddress.Any;
			}
		}

		public string ToAddress
		{
			get
			{
				return To.ToString();
			}
			set
			{
				IPAddress adr;
				// Unlike FromAddress, an unparsable value keeps the previous To.
				if (IPAddress.TryParse(value, out adr))
					To = adr;
			}
		}

		public void SaveToXml(XmlWriter xmlOut)
		{
			XmlHelper.AddElement(xmlOut, "Name", Name);
			XmlHelper.AddElement(xmlOut, "From", From.ToString());
			XmlHelper.AddElement(xmlOut, "To", To.ToString());
			XmlHelper.AddElement(xmlOut, "ClientNamePattern", ClientNamePattern);
			XmlHelper.AddElement(xmlOut, "Type", (int)Type);
		}

		public void LoadFromXml(XmlNode node)
		{
			Name = XmlHelper.LoadElementString(node, "Name", Name);
			IPAddress adr;
			// Missing or unparsable addresses keep the current values, which for a fresh filter
			// are the constructor defaults.
			if (IPAddress.TryParse(XmlHelper.LoadElementString(node, "From", From.ToString()), out adr))
				From = adr;
			if (IPAddress.TryParse(XmlHelper.LoadElementString(node, "To", To.ToString()), out adr))
				To = adr;
			// A missing pattern resets to "*" and a missing type to Allow, whatever the current
			// values are.
			ClientNamePattern = XmlHelper.LoadElementString(node, "ClientNamePattern", "*");
			Type = (SACFilterType)XmlHelper.LoadElementInt(node, "Type", (int)(SACFilterType.Allow));
		}
	}

	public class SACConfig
	{
		public SACConfig()
		{
			EnableReservedLicenses = false;
			ReservedLicenses = new List<SACReservedLicense>();
			OnlyAllowedClients = false;
			Filters = new List<SACFilter>();
			MainConnection = ConnectionEncryption.Both;
			DataConnection = ConnectionEncryption.Unencrypted;
		}

        public bool IsVersionCompatible = true;
		public bool EnableReservedLicenses;
		public List<SACReservedLicense> ReservedLicenses;
		public bool OnlyAllowedClients;
		public List<SACFilter> Filters;
		public ConnectionEncryption MainConnection;
		public ConnectionEncryption DataConnection;

		public List<SACReservedLicense> GetReservedLicenses(ReservedLicenseType type)
		{
			// With reserved licenses disabled, callers get an empty list, not null.
			if (!EnableReservedLicenses)
				return new List<SACReservedLicense>();
			List<SACReservedLicense> result = new List<SACReservedLicense>();
			foreach (SACReservedLicense lic in ReservedLicenses)
			{
				// Client requests also return QPanel licenses, because the ClientLicense getter is
				// true when either flag is set.
				if (type == ReservedLicenseType.Client && lic.ClientLicense)
					result.Add(lic);
				else if (type == ReservedLicenseType.QPanel && lic.QPanelLicense)
					result.Add(lic);
			}
			return result;
		}

		public SACReservedLicense GetReservedLicense(string clientName, List<SACReservedLicense> licenses = null)
		{
			if (!EnableReservedLicenses)
				return null;
			// Callers can pass a pre-filtered list, such as the result of GetReservedLicenses;
			// otherwise all reserved licenses are searched, and the first name match wins.
			if (licenses == null)
				licenses = ReservedLicenses;
			clientName = clientName.Split('\\')[0];
			foreach (SACReservedLicense lic in licenses)
			{
				if (String.Compare(lic.Name, clientName, true) == 0)
					return lic;
			}
			return null;
		}


		public enum NotAllowedReason
		{
			None,
			IP,
			Name
		}

		public bool IsClientAllowed(IPAddress client, string fullClientName)
		{
			string clientName = fullClientName.Split('\\')[0];
			// Outside allow-list mode every client starts out allowed and only Deny filters can
			// reject it; in that mode some Allow filter has to match.
			bool allowed = !OnlyAllowedClients;

			byte[] addressBytes = client.GetAddressBytes();
			foreach (SACFilter filter in Filters)
			{
				byte[] fromBytes = filter.From.GetAddressBytes();
				byte[] toBytes = filter.To.GetAddressBytes();
				// Filters whose From or To differ in byte length from the client address (4 bytes
				// for IPv4, 16 for IPv6) are skipped.
				if (addressBytes.Length != fromBytes.Length || addressBytes.Length != toBytes.Length)
					continue;
				// Allow filters are checked only until one matches, but Deny filters are checked
				// on every pass, so a matching Deny rejects the client even after an earlier Allow
				// matched.
				if (!allowed && filter.Type == SACFilterType.Allow)
				{
					if ((filter.From.Equals(IPAddress.Any) || AddressValid(fromBytes, toBytes, addressBytes)) &&
						(filter.ClientNamePattern == "*" || ClientNameValid(filter.ClientNamePattern, clientName)))
						allowed = true;
				}
				else if (filter.Type == SACFilterType.Deny)
				{
					if (filter.From.Equals(IPAddress.Any) || AddressValid(fromBytes, toBytes, addressBytes))
					{
						if (filter.ClientNamePattern == "*" || ClientNameValid(filter.ClientNamePattern, clientName))
						{
							//address and name matched => not allowed.
							return false;
						}
					}
				}
			}
			return allowed;
		}


		private static bool AddressValid(byte[] from, byte[] to, byte[] addressBytes)
		{
			bool correct_from = true;
			bool correct_to = true;
			bool loop = correct_from || correct_to;
			for (int i = 0; i < from.Length && loop; ++i)
			{
				if ((correct_from && (addressBytes[i] < from[i])) || (correct_to && (addressBytes[i] > to[i])))
					return false;
				correct_from &= (addressBytes[i] == from[i]);
				correct_to &= (addressBytes[i] == to[i]);
				loop = correct_from || correct_to;
			}
			return true;
		}

		private static bool ClientNameValid(string clientNamePattern, string realClientName)
		{
			// The pattern is upper-cased before being passed to SearchHelper.MatchString; the
			// client name is passed unchanged.
			return SearchHelper.MatchString(clientNamePattern.ToUpper(), realClientName, false);
		}

		void SaveToXml(XmlWriter xmlOut, bool bAddVersionCompatibility)
		{
			xmlOut.WriteStartElement("SACConfig");

			// VersionCompat is written only when requested; Compress requests it and Save does
			// not.
			xmlOut.WriteAttributeString("Version", "1");
			if (bAddVersionCompatibility)
				xmlOut.WriteAttributeString("VersionCompat", GetVersionCompatibilityNumber(false).ToString());

			XmlHelper.AddElement(xmlOut, "EnableReservedLicenses", EnableReservedLicenses);
			xmlOut.WriteStartElement("ReservedLicenses");
			foreach (SACReservedLicense lic in ReservedLicenses)
			{
				xmlOut.WriteStartElement("License");
				lic.SaveToXml(xmlOut);
				xmlOut.WriteEndElement();
			}
			xmlOut.WriteEndElement();

			// OnlyAllowedClients is stored under EnableAllowedClients, and every filter, Deny ones
			// included, is stored under AllowedClients/AllowedClient.
			XmlHelper.AddElement(xmlOut, "EnableAllowedClients", OnlyAllowedClients);
			xmlOut.WriteStartElement("AllowedClients");
			foreach (SACFilter filter in Filters)
			{
				xmlOut.WriteStartElement("AllowedClient");
				filter.SaveToXml(xmlOut);
				xmlOut.WriteEndElement();
			}
			xmlOut.WriteEndElement();

			XmlHelper.AddElementEnum<ConnectionEncryption>(xmlOut, "MainConnection", MainConnection);
			XmlHelper.AddElementEnum<ConnectionEncryption>(xmlOut, "DataConnection", DataConnection);
			
			xmlOut.WriteEndElement();
		}

		void LoadFromXml(XmlDocument doc, bool bCheckVersionCompatibility)
		{
			XmlNode configNode = doc["SACConfig"];
			if (configNode == null)
				throw new Exception("Invalid server access control configuration");

            if (bCheckVersionCompatibility)
            {
                // A stored number above 8.1.0 only marks the config as incompatible, and loading
                // goes on. A missing attribute reads as 0 and passes.
                if (XmlHelper.LoadAttributeInt(configNode, "VersionCompat", 0) > GetVersionCompatibilityNumber(true))
                    IsVersionCompatible = false;
            }

			EnableReservedLicenses = XmlHelper.LoadElementBool(configNode, "EnableReservedLicenses", EnableReservedLicenses);
			// The lists are rebuilt from scratch, while scalar settings keep their current values
			// when their elements are missing.
			ReservedLicenses.Clear();
			XmlNode licensesNode = configNode["ReservedLicenses"];
			if (licensesNode != null)
			{
				// Every child node becomes a license, whatever its element name.
				foreach (XmlNode lic in licensesNode.ChildNodes)
				{
					SACReservedLicense license = new SACReservedLicense();
					license.LoadFromXml(lic);
					ReservedLicenses.Add(license);
				}
			}

			OnlyAllowedClients = XmlHelper.LoadElementBool(configNode, "EnableAllowedClients", OnlyAllowedClients);
			Filters.Clear();
			XmlNode allowedNode = configNode["AllowedClients"];
			if (allowedNode != null)
			{
				foreach(XmlNode client in allowedNode.ChildNodes)
				{
					SACFilter filter = new SACFilter();
					filter.LoadFromXml(client);
					Filters.Add(filter);
				}
			}

			MainConnection = XmlHelper.LoadElementEnum<ConnectionEncryption>(configNode, "MainConnection", MainConnection);
			DataConnection = XmlHelper.LoadElementEnum<ConnectionEncryption>(configNode, "DataConnection", DataConnection);
		}


		//saving and loading

		public void Save(string fileName)
		{
			XmlTextWriter xmlOut = new XmlTextWriter(fileName, Encoding.UTF8);
			xmlOut.Formatting = Formatting.Indented;
			xmlOut.WriteStartDocument();
			SaveToXml(xmlOut, false);
			xmlOut.WriteEndDocument();
			xmlOut.Flush();
			xmlOut.Close();
		}

		public void Load(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(fileName);
			// Loading from a file skips the compatibility check, so IsVersionCompatible keeps its
			// previous value.
			LoadFromXml(doc, false);
		}

		public CompressedXml Compress()
		{
			MemoryStream stream = new MemoryStream(65536);
			// The XML goes through a StreamWriter with no byte-order mark, matching the reader
			// used in Uncompress.
			StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false));
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = false;
			settings.Encoding = Encoding.UTF8;
			XmlWriter xmlOut = XmlWriter.Create(writer, settings);
			SaveToXml(xmlOut, true);
			// Closing the writer flushes buffered text into the stream, so Length must be read
			// after this call.
			xmlOut.Close();
			int len = (int)stream.Length;
			// GetBuffer returns the whole backing array, which can be longer than the data, so
			// only the first len bytes are encoded. len is kept because decoding needs the
			// uncompressed size.
			byte[] encoded = LZ4.Encode(stream.GetBuffer(), 0, len);
			return new CompressedXml() { Bytes = encoded, UncompressedSize = len };
		}

		public void Uncompress(CompressedXml compressed)
		{
			byte[] decoded = LZ4.Decode(compressed.Bytes, 0, compressed.Bytes.Length, compressed.UncompressedSize);
			XmlDocument doc = new XmlDocument();
			XmlReader reader = XmlReader.Create(new StreamReader(new MemoryStream(decoded), new UTF8Encoding(false)));
			doc.Load(reader);
			reader.Close();
			// Compressed configs are checked for compatibility, which can clear
			// IsVersionCompatible.
			LoadFromXml(doc, true);
		}

        // if bLoading is true then we are checking with which hdserver versions the current config can be loaded
        int GetVersionCompatibilityNumber(bool bLoading)
        {
            if (bLoading)
                return VersionCompatibility.CreateNumber(8, 1, 0); // The current version is always loadable
            // For saving, the number starts at 7.0.1 (7000001) and UpdateNumber only ever raises
            // it. Non-default encryption lifts it to 7.3.0 (7003000), and any filter with a name
            // pattern, a Deny rule or an Any address lifts it to 8.1.0 (8001000).
            int cmpNumber = VersionCompatibility.CreateNumber(7, 0, 1);
            if (MainConnection != ConnectionEncryption.Both || DataConnection != ConnectionEncryption.Unencrypted)
                cmpNumber = VersionCompatibility.UpdateNumber(cmpNumber, 7, 3, 0);
            foreach (SACFilter filter in Filters)
            {
                if (filter.ClientNamePattern != "*" ||
                    filter.Type == SACFilterType.Deny ||
                    filter.FromAddress == IPAddress.Any.ToString() ||
                    filter.ToAddress == IPAddress.Any.ToString())
                {
                    cmpNumber = VersionCompatibility.UpdateNumber(cmpNumber, 8, 1, 0);
                }
            }
            return cmpNumber;
        }
	}
}
