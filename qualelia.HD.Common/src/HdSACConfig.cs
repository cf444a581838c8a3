/*
 * Holds the server's configuration objects and saves them to, and loads them from, XML files in
 * the data directory. HdSACConfig decides whether a client may connect by running IP-range and
 * name filters in order, and keeps a list of reserved licenses that it can save, load, compare and
 * deep-copy. HdServerConfig and HdQueryConfig each read their file when constructed, move settings
 * from older file names to the current one by saving again, and back up the existing file before
 * each write. HdServiceConstants and its two subclasses turn a server configuration, or a bare
 * port, into connection limits and timeouts, with the timeout read from the registry unless a
 * constructor supplies one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace qualelia.HD.Common
{
    /// <summary>
    /// Description of server configuration. not thread safe!
    /// </summary>
    [DataContract]
    public class HdSACConfig : IEquatable<HdSACConfig>
    {
        /// <summary>
        /// Starts with both features off and empty lists, so a fresh instance lets every client
        /// connect and reserves no license.
        /// </summary>
        public HdSACConfig()
        {
            EnableReservedLicenses = false;
            ReservedLicenses = new List<HdSACReservedLicense>();
            OnlyAllowedClients = false;
            Filters = new List<SACFilter>();
        }

        [DataMember]
        /// <summary>
        /// true if reserved licenses should be active
        /// </summary>
        public bool EnableReservedLicenses;

        [DataMember]
        /// <summary>
        /// the list of reserved licenses
        /// </summary>
        public List<HdSACReservedLicense> ReservedLicenses;

        /// <summary>
        /// get a list of reserved licenses of specific type
        /// </summary>
        /// <returns></returns>
        public List<HdSACReservedLicense> GetReservedLicenses(HdReservedLicenseType type)
        {
            // When the feature is off, callers get a new empty list, never the stored one.
            if(!EnableReservedLicenses)
                return new List<HdSACReservedLicense>();
            var  list = new List<HdSACReservedLicense>();
            // A license with both ClientLicense and QPanelLicense set is returned for either type;
            // any other type value matches nothing and gives an empty list.
            foreach (HdSACReservedLicense license in ReservedLicenses)
            {
                if ((type == HdReservedLicenseType.Client) && license.ClientLicense)
                    list.Add(license);
                else if ((type == HdReservedLicenseType.QPanel) && license.QPanelLicense)
                    list.Add(license);
            }
            return list;
        }

        /// <summary>
        /// get the reserved license with exact name clientName, e.g. 
        /// for computer user0$user1@XXXX it will use the computer name. 
        /// For computer name XXXX\Clients it will use XXXX
        /// </summary>
        /// <param name="clientName"></param>
        /// <param name="licenses"> the list of licenses from GetReservedLicenses </param>
        /// <returns></returns>
        public HdSACReservedLicense GetReservedLicense(string clientName,  List<HdSACReservedLicense> licenses = null)
        {
            if (!EnableReservedLicenses)
                return null;
            // Without a prefiltered list the search covers every reserved license, whatever its
            // type flags.
            if (licenses == null)
                licenses = ReservedLicenses;
            // Only the part before the first backslash is compared, so "PC01\Clients" becomes
            // "PC01"; a name without a backslash is used whole. A null clientName throws here.
            clientName = clientName.Split('\\')[0];
            foreach (HdSACReservedLicense license in licenses)
            {
                // The comparison ignores case; the first match in list order wins, and null is
                // returned when none matches.
                if (string.Compare(license.Name, clientName, true) == 0)
                   return license;
            }
            return null;
        }

        [DataMember]
        /// <summary>
        /// true if only described clients should be allowed to connect
        /// </summary>
        public bool OnlyAllowedClients;

        [DataMember]
        public List<SACFilter> Filters;

        /// <summary>
        /// true: allow client to connect to server, false: deny connection
        /// </summary>
        /// <param name="client">client id to check (IP)</param>
        /// <param name="fullClientName">full name of client, e.g. pda/access or pda/access$user</param>
        /// <returns></returns>
        public bool ClientIsAllowed(IPAddress client, string fullClientName)
        {
            // always allow connections from the status program on this computer
            string program = fullClientName.Split('/').Last();
            // The status program is recognised by the last '/'-separated segment of the name, and
            // only over a loopback address; such a connection skips every filter, Deny ones
            // included.
            if (program.Equals("qualeliaHdStatus") && IPAddress.IsLoopback(client))
                return true;

            // otherwise accept filters in sequence
            bool allow = !OnlyAllowedClients;
            var cBytes = client.GetAddressBytes();

            foreach (SACFilter filter in Filters)
            {
                var fromBytes = filter.From.GetAddressBytes();
                var toBytes = filter.To.GetAddressBytes();
                // Filters of the other address family are skipped, e.g. a 4-byte IPv4 range never
                // applies to a 16-byte IPv6 client; this also keeps AddressValid's indexes in
                // range.
                if (cBytes.Length != fromBytes.Length || cBytes.Length != toBytes.Length)
                    continue;
                if (!allow && (filter.Type == SACFilterType.Allow))
                {
                    // check from <= client <= to
                    if ((filter.From.Equals(IPAddress.Any) || AddressValid(fromBytes, toBytes, cBytes)) &&
                        (filter.ClientNamePattern == "*" || ClientNameValid(filter.ClientNamePattern, fullClientName)))
                    {
                        allow = true;
                        // do NOT return here, because this would bypass possible following Deny filters.
                    }
                }
                else if (filter.Type == SACFilterType.Deny)
                {
                    // check from <= client <= to
                    if (filter.From.Equals(IPAddress.Any) || AddressValid(fromBytes, toBytes, cBytes))
                    {
                        // A Deny filter needs both the address range and the name pattern to
                        // match; a miss on either lets the loop go on to the next filter.
                        if (filter.ClientNamePattern == "*" || ClientNameValid(filter.ClientNamePattern, fullClientName))
                            return false;
                    }
                }
            }
            // Reached only when no Deny filter matched: true if access was open by default or an
            // Allow filter matched.
            return allow;
        }

        /// <summary>
        /// Tests from &lt;= address &lt;= to by comparing the byte arrays most significant byte
        /// first. fromValid stays true while the address equals from on every byte so far, and
        /// toValid does the same for to. Once the address differs from a bound, that bound is
        /// settled and no longer checked. The flags are updated in the loop's increment clause,
        /// after the body has checked byte i, and the loop stops early when both bounds are
        /// settled.
        /// </summary>
        private static bool AddressValid(byte[] from, byte[] to, byte[] addressBytes)
        {
            bool fromValid = true;
            bool toValid = true;
            // cBytes and fromBytes and toBytes are the same length
            for (int i = 0; i < from.Length && (fromValid || toValid); fromValid &= addressBytes[i] == from[i], toValid &= addressBytes[i] == to[i], i++)
            {
                if ((fromValid && addressBytes[i] < from[i]) || (toValid && addressBytes[i] > to[i]))
                    return false;
            }
            // Also true when the bounds are equal to the address and for zero-length arrays.
            return true;
        }

        private static bool ClientNameValid(string clientNamePattern, string realClientName)
        {
            // The pattern is uppercased; realClientName is passed unchanged.
            return SearchHelper.MatchString(clientNamePattern.ToUpper(), realClientName);
        }

        /// <summary>
        /// Writes a SACConfig element with a Version attribute. OnlyAllowedClients is stored under
        /// the name EnableAllowedClients and each filter as an AllowedClient element, the names
        /// LoadFromXml reads back. Each License or AllowedClient element is opened and closed here,
        /// and the entry writes its own content inside it.
        /// </summary>
        private void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement("SACConfig");
            xmlOut.WriteAttributeString("Version", "1");
            XmlHelper.AddElement(xmlOut, "EnableReservedLicenses", EnableReservedLicenses);
            xmlOut.WriteStartElement("ReservedLicenses");

            foreach (HdSACReservedLicense rl in ReservedLicenses)
            {
                xmlOut.WriteStartElement("License");
                rl.SaveToXml(xmlOut);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement(); // ReservedLicenses

            XmlHelper.AddElement(xmlOut, "EnableAllowedClients", OnlyAllowedClients);
            xmlOut.WriteStartElement("AllowedClients");
            
            foreach (SACFilter filter in Filters)
            {
                xmlOut.WriteStartElement("AllowedClient");
                filter.SaveToXml(xmlOut);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement(); // AllowedClients
            
            xmlOut.WriteEndElement(); // SACConfig
        }

        private void LoadFromXml(XmlDocument doc)
        {
            // The indexer looks for a SACConfig element directly under the document, which is the
            // root element that Save writes.
            XmlNode node = doc["SACConfig"];
            if (node == null)
                throw new Exception("Invalid server access control configuration");
            // The current value is passed as the fallback for a missing element.
            EnableReservedLicenses=XmlHelper.LoadElementBool(node, "EnableReservedLicenses", EnableReservedLicenses);
            // The lists are cleared first, so a load replaces their entries rather than adding to
            // them; a missing ReservedLicenses or AllowedClients element leaves an empty list.
            ReservedLicenses.Clear();
            XmlNode rl = node["ReservedLicenses"];
            if (rl != null)
            {
                // Every child node becomes one entry, whatever its element name.
                foreach (XmlNode child in rl.ChildNodes)
                {
                    HdSACReservedLicense license = new HdSACReservedLicense();
                    license.LoadFromXml(child);
                    ReservedLicenses.Add(license);
                }
            }

            OnlyAllowedClients = XmlHelper.LoadElementBool(node, "EnableAllowedClients", OnlyAllowedClients);
            Filters.Clear();
            XmlNode filters = node["AllowedClients"];
            if (filters != null)
            {
                foreach (XmlNode child in filters.ChildNodes)
                {
                    SACFilter filter = new SACFilter();
                    filter.LoadFromXml(child);
                    Filters.Add(filter);
                }
            }
        }

        /// <summary>
        /// Creates or overwrites the file with a UTF-8 XML declaration and indented content.
        /// </summary>
        public void Save(string fileName)
        {
            XmlTextWriter xmlOut = new XmlTextWriter(fileName, Encoding.UTF8);
            xmlOut.Formatting = Formatting.Indented;
            xmlOut.WriteStartDocument();

            SaveToXml(xmlOut);

            xmlOut.WriteEndDocument();
            xmlOut.Flush();
            xmlOut.Close();
        }

        public void Load(string fileName)
        {
            FileInfo fi = new FileInfo(fileName);
            // A missing file is created from the current state, which is the constructor defaults
            // on a fresh instance, and the instance is left unchanged.
            if (!fi.Exists)
            {
                Save(fileName);
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);

            LoadFromXml(doc);
        }

        /// <summary>
        /// Compares the flags and then both lists element by element, so the same entries in a
        /// different order count as not equal.
        /// </summary>
        public bool Equals(HdSACConfig other)
        {
            if (other == null)
                return false;
            if (!EnableReservedLicenses.Equals(other.EnableReservedLicenses))
                return false;
            if (!OnlyAllowedClients.Equals(other.OnlyAllowedClients))
                return false;
            if (!Filters.Count.Equals(other.Filters.Count))
                return false;
            for (int i = 0; i < Filters.Count; i++)
            {
                if (!Filters[i].Equals(other.Filters[i]))
                    return false;
            }
            if (!ReservedLicenses.Count.Equals(other.ReservedLicenses.Count))
                return false;
            for (int i = 0; i < ReservedLicenses.Count; i++)
            {
                if (!ReservedLicenses[i].Equals(other.ReservedLicenses[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// clone this instance
        /// </summary>
        /// <returns></returns>
        public HdSACConfig Clone()
        {
            // New lists are filled with each entry's Clone(), so adding or removing entries in the
            // copy does not change this instance.
            var result = new HdSACConfig();
            result.EnableReservedLicenses = this.EnableReservedLicenses;
            result.ReservedLicenses = new List<HdSACReservedLicense>();
            foreach (var license in ReservedLicenses)
                result.ReservedLicenses.Add(license.Clone());
            result.OnlyAllowedClients = this.OnlyAllowedClients;
            result.Filters = new List<SACFilter>();
            foreach (var filter in Filters)
                result.Filters.Add(filter.Clone());
            return result;
        }
    }

    /// <summary>
    /// description of the qualelia.HD.Service configuration
    /// </summary>
    public class HdServerConfig
    {
        /// <summary>
        /// General information about the system
        /// </summary>
        public qualelia.Utilities.SystemMetaData SystemInformation;

        /// <summary>
        /// Guid.Empty until a file is read; LoadFromXml generates and saves a new id when the file
        /// has none.
        /// </summary>
        public Guid ServerInstanceId { get; private set; }

        /// <summary>
        /// TCP port to listen on
        /// </summary>
        public int Port;

        /// <summary>
        /// maximum number of simultaneous sessions
        /// </summary>
        public int MaxConcurrentSessions;

        /// <summary>
        /// maximum number of concurrent calls
        /// </summary>
        public int MaxConcurrentCalls;

        /// <summary>
        /// maximum number of zipped log files
        /// </summary>
        public int MaxZippedLogFiles;

        /// <summary>
        /// maximum number of log files
        /// </summary>
        public int MaxLogFiles;

        /// <summary>
        /// maximum allowed index file size in bytes
        /// </summary>
        public int MaxIndexSize;

        /// <summary>
        /// the current language of the server, e.g. "German"
        /// </summary>
        public string Language;

        /// <summary>
        /// store request entries in log or not
        /// </summary>
        public bool writeReqEntries;

        /// <summary>
        /// simple notifications
        /// </summary>
        public NotificationSettings NotificationSettings { get; set; }

        public int MaxBackupMounts { get { return Environment.Is64BitProcess ? 52 : 5; } }
        /// <summary>
        /// 1073741824 is 1024 * 1024 * 1024.
        /// </summary>
        public long MinimumRequiredFreeDiskSpace { get { return 1073741824; } }

        /// <summary>
        /// Written to every saved file; after a load, a file with any other version, or with none,
        /// is rewritten.
        /// </summary>
        private const int currentVersion = 1;

        /// <summary>
        /// Sets the defaults first and then loads the file, so any value found in the file
        /// overrides them; a failed load throws out of the constructor.
        /// </summary>
        public HdServerConfig()
        {
            ServerInstanceId = System.Guid.Empty;

            SystemInformation = new Utilities.SystemMetaData();
            Port = 9180;
            MaxConcurrentCalls = 64;
            MaxConcurrentSessions = 128;
            MaxZippedLogFiles = 40;
            MaxLogFiles = 20;
            // 500,000,000 bytes.
            MaxIndexSize = 1000 * 1000 * 500;
            Language = "";
            writeReqEntries = true;
            NotificationSettings = new NotificationSettings();
            LoadFromXml();
        }

        public void LoadFromXml()
        {
            try
            {
                bool save = false;
                // hdGeneral.cfg is the current file. If it is absent, hdServer.cfg is read
                // instead, and save is set so that the settings get written to hdGeneral.cfg.
                string fileName = Path.Combine(DirHelper.DataDir, "hdGeneral.cfg");
                if (!File.Exists(fileName))
                {
                    save = true;
                    fileName = Path.Combine(DirHelper.DataDir, "hdServer.cfg");
                }
                if (File.Exists(fileName))
                {
                    // FileShare.None makes the open fail while another handle has the file open;
                    // the exception is logged and rethrown below.
                    using (var stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(stream);
                        // Takes the first Server element anywhere in the document.
                        XmlNode node = doc.SelectSingleNode("descendant::Server");
                        // This replaces the earlier value of save, so a fallback file that already
                        // has the current version is rewritten only if its instance id is missing.
                        save = XmlHelper.LoadElementInt(node, "version", 0) != currentVersion;
                        SystemInformation.LoadFromXml(node);
                        // The last argument is the value used when the element is absent, and it
                        // matches the constructor default.
                        Port = XmlHelper.LoadElementInt(node, "port", 9180);
                        MaxConcurrentCalls = XmlHelper.LoadElementInt(node, "maxConcurrentCalls", 64);
                        MaxConcurrentSessions = XmlHelper.LoadElementInt(node, "maxConcurrentSessions", 128);
                        MaxZippedLogFiles = XmlHelper.LoadElementInt(node, "maxZippedLogFiles", 40);
                        MaxLogFiles = XmlHelper.LoadElementInt(node, "maxLogFiles", 20);
                        MaxIndexSize = XmlHelper.LoadElementInt(node, "maxIndexSize", 1000 * 1000 * 500);
                        Language = XmlHelper.LoadElementString(node, "language", Language);
                        writeReqEntries = XmlHelper.LoadElementBool(node, "writeReqEntries", true);
                        NotificationSettings.LoadFromXml(node);
                        string instanceNode = XmlHelper.LoadElementString(node, "ServerInstanceId", string.Empty);
                        // A file without an id gets a new random one, which is saved so that later
                        // loads keep it. Guid.Parse throws on a malformed id.
                        if (String.IsNullOrEmpty(instanceNode))
                        {
                            ServerInstanceId = Guid.NewGuid();
                            save = true;
                        }
                        else
                            ServerInstanceId = Guid.Parse(instanceNode);
                    }
                }
                // If neither file exists, save is still true, so the constructor defaults are
                // written to hdGeneral.cfg with ServerInstanceId still Guid.Empty.
                if (save)
                    SaveToXml();
            }
            catch (Exception e)
            {
                // The error is logged at Debug level and then rethrown to the caller.
                qualelia.Logging.garroVik.Log(qualelia.Logging.Level.Debug, "HdServerConfig.LoadFromXml failed: " + e.Message);
                throw e;
            }
        }

        public bool SaveToXml()
        {
            string ignore;
            return SaveToXml(out ignore);
        }
        
        /// <summary>
        /// Reports failure through the return value and errorMsg instead of throwing; errorMsg is
        /// empty on success.
        /// </summary>
        public bool SaveToXml(out string errorMsg)
        {
            errorMsg = string.Empty;
            string filename = Path.Combine(DirHelper.DataDir, "hdGeneral.cfg");
            try
            {
                // Backs up the existing file before it is overwritten; any failure of the backup
                // is ignored, so the save still goes ahead.
                HdFileBackup.Backup(filename, 5, 5, false);
            }
            catch
            {
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlElement server = doc.CreateElement("Server");
                doc.AppendChild(server);
                XmlHelper.AddElement(server, "version", currentVersion);
                XmlHelper.AddElement(server, "port", Port);
                XmlHelper.AddElement(server, "maxConcurrentCalls", MaxConcurrentCalls);
                XmlHelper.AddElement(server, "maxConcurrentSessions", MaxConcurrentSessions);
                XmlHelper.AddElement(server, "maxZippedLogFiles", MaxZippedLogFiles);
                XmlHelper.AddElement(server, "maxLogFiles", MaxLogFiles);
                XmlHelper.AddElement(server, "maxIndexSize", MaxIndexSize);
                // An empty language is left out of the file; a later load then keeps the Language
                // already set, which is "" by default.
                if (!string.IsNullOrEmpty(Language))
                    XmlHelper.AddElement(server, "language", Language);
                XmlHelper.AddElement(server, "writeReqEntries", writeReqEntries);
                NotificationSettings.SaveToXml(doc, server);
                SystemInformation.SaveToXml(doc, server);
                // Stored so that later loads keep the same id instead of generating a new one.
                XmlHelper.AddElement(server, "ServerInstanceId", ServerInstanceId);

                System.Xml.XmlWriterSettings xws = new System.Xml.XmlWriterSettings();
                xws.Indent = true;
                // FileMode.Create truncates an existing file.
                using (var fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
                using (System.Xml.XmlWriter writer = XmlWriter.Create(fileStream, xws))
                {
                    doc.Save(writer);
                    writer.Close();
                }
            }
            catch (Exception e)
            {
                qualelia.Logging.garroVik.Log(qualelia.Logging.Level.Debug, "HdServerConfig.SaveToXml failed: " + e.Message);
                errorMsg = e.Message;
                return false;
            }
            return true;
        }
     }


     /// <summary>
    /// Description of the stored query configuration.
    /// </summary>
    public class HdQueryConfig
    {
        /// <summary>
        /// Held in memory. The property setters and SetHdQueries write the whole file after each
        /// change, while editing a returned list in place saves nothing until SaveToFile is called.
        /// </summary>
        private List<MultiEventQuery> eventQueries;
        /// <summary>
        /// Queries grouped by their QueryType, with one list per type.
        /// </summary>
        private Dictionary<HdQueryType, List<MultiHdQuery>> hdQueries;

        public HdQueryConfig()
        {            
            eventQueries = new List<MultiEventQuery>();
            hdQueries = new Dictionary<HdQueryType, List<MultiHdQuery>>();
            // Loads the stored queries at construction; unlike HdServerConfig, errors while
            // loading are only logged.
            LoadFromFile();
        }

        public List<MultiEventQuery> Queries
        {
            get { return eventQueries; }
            set { eventQueries = value; SaveToFile(); }
        }

        public Dictionary<HdQueryType, List<MultiHdQuery>> HdQueries
        {
            get { return hdQueries; }
            set { hdQueries = value; SaveToFile(); }
        }

        /// <summary>
        /// Replaces the list for one type, adding the key if it is absent, then writes every query
        /// to the file.
        /// </summary>
        public void SetHdQueries(HdQueryType queryType, List<MultiHdQuery> queries)
        {
            HdQueries[queryType] = queries;
            SaveToFile();
        }

        public void LoadFromFile()
        {
            try
            {
                eventQueries.Clear();
                bool save = false;
                // Tries hdQueries.cfg, then hdEventQueries.cfg, then hdServer.cfg. Reading any
                // fallback sets save, so the queries end up in hdQueries.cfg, and if no file
                // exists an empty one is written.
                string fileName = Path.Combine(DirHelper.DataDir, "hdQueries.cfg");
                if (!File.Exists(fileName))
                {
                    save = true;
                    fileName = Path.Combine(DirHelper.DataDir, "hdEventQueries.cfg");
                    if (!File.Exists(fileName))
                        fileName = Path.Combine(DirHelper.DataDir, "hdServer.cfg");
                }
                if (File.Exists(fileName))
                {
                    using (var stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(stream);
                        XmlNode node = doc.SelectSingleNode("descendant::Server");

                        // Only direct MultiQuery and MultiHdQuery children of the Server element
                        // are read; anything else in the file, such as server settings in
                        // hdServer.cfg, is ignored.
                        foreach (XmlNode child in node.SelectNodes("child::MultiQuery"))
                        {
                            eventQueries.Add(MultiEventQuery.LoadFromXml(child, false));
                        }
                        foreach (XmlNode child in node.SelectNodes("child::MultiHdQuery"))
                        {
                            // The first parse supplies QueryType, which picks or creates the list
                            // for that type; a second parse of the same node is what gets added to
                            // it.
                            var q = MultiHdQuery.LoadFromXml(child, false);
                            List<MultiHdQuery> l;
                            if (!hdQueries.TryGetValue(q.QueryType, out l))
                            {
                                l = new List<MultiHdQuery>();
                                hdQueries[q.QueryType] = l;
                            }
                            l.Add(MultiHdQuery.LoadFromXml(child, false));
                        }
                    }
                }
                if (save)
                    SaveToFile();
            }
            catch (Exception e)
            {
                // Errors are only logged; the instance keeps whatever was loaded before the
                // failure.
                qualelia.Logging.garroVik.Log(qualelia.Logging.Level.Debug, "HdEventConfig.LoadFromXml failed: " + e.Message);
            }
        }

        /// <summary>
        /// Writes one Server root holding every event query, then every HD query in the
        /// dictionary's enumeration order; errors are logged, not thrown.
        /// </summary>
        public void SaveToFile()
        {
            string filename = Path.Combine(DirHelper.DataDir, "hdQueries.cfg");
            try
            {
                // Backup failures are ignored, so the file is still written.
                HdFileBackup.Backup(filename, 5, 5, false);
            }
            catch
            {
            }
            try
            {
                using (Stream stream = new Utilities.SafeFileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
                using (XmlTextWriter xmlOut = new XmlTextWriter(stream, Encoding.UTF8))
                {
                    xmlOut.Formatting = Formatting.Indented;
                    xmlOut.WriteStartElement("Server");

                    foreach (MultiEventQuery q in eventQueries)
                    {
                        q.SaveToXml(xmlOut, true);
                    }
                    foreach (var qs in hdQueries.Values)
                    {
                        foreach (MultiHdQuery q in qs)
                        {
                            q.SaveToXml(xmlOut, true);
                        }
                    }
                    xmlOut.WriteEndElement();
                }
            }
            catch (Exception e)
            {
                qualelia.Logging.garroVik.Log(qualelia.Logging.Level.Debug, "HdEventConfig.SaveToXml failed: " + e.Message);
            }
        }
    }

    /// <summary>
    /// constants for qualelia.HD.Service
    /// </summary>
    public abstract class HdServiceConstants
    {
        /// <summary>
        /// Null when the instance is built from a port; TcpPort and the session limits then fall
        /// back to fixed values.
        /// </summary>
        protected HdServerConfig serverConfig;

        /// <summary>
        /// The configured port when a server config was given, otherwise the port field, which is
        /// 9180 unless a constructor sets it.
        /// </summary>
        public int TcpPort { get { return serverConfig?.Port ?? port; } }
        public int ListenBackLog{get{return 64;}}
        public int MaxConnections { get { return 64; } }
        /// <summary>
        /// 64 * 1024 * 1024 = 67,108,864 bytes.
        /// </summary>
        public int MaxBufferSize{get{return 64 * 1024 * 1024;}}
        public long MaxReceivedMessageSize { get { return 64 * 1024 * 1024; } }

        public abstract int MaxConcurrentCalls { get; }
        public abstract int MaxConcurrentSessions { get; }
        public abstract int MaxConcurrentInstances { get; }
        public abstract long MaxBufferPoolSize { get; }
        
        /// <summary>
        /// Reads ConnectionTimeout, in milliseconds, from the current user's key, else from the
        /// local machine's key. If there is no value, or on any error such as a value that isn't an
        /// int, 8 seconds is used. Called from the timeOut field initializer, so the registry is
        /// read on every construction.
        /// </summary>
        private static TimeSpan GetTimeOut()
        {
            try
            {
                var key0 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\qualelia\qualeliaHD\Client", false);
                if (key0 == null)
                    key0 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\qualelia\qualeliaHD\Client", false);
                if (key0 != null)
                {
                    var timeoutMs = key0.GetValue("ConnectionTimeout");
                    if (timeoutMs != null)
                    {
                        qualelia.Logging.garroVik.Log(qualelia.Logging.Level.Debug, string.Format("Setting qualeliaHD connection timeout from registry: {0}ms", (int)timeoutMs));
                        // E.g. 15000 gives 15 seconds for each of the four timeouts and 30 seconds
                        // for InactivityTimeout.
                        return TimeSpan.FromMilliseconds((int)timeoutMs);
                    }
                }
            }
            catch (Exception e)
            {
                qualelia.Logging.garroVik.Log(qualelia.Logging.Level.Debug, "Error loading qualeliaHD timeout:" + e);
            }

            return TimeSpan.FromSeconds(8);
        }

        public TimeSpan OpenTimeout { get { return timeOut; } }
        public TimeSpan CloseTimeout { get { return timeOut; } }
        public TimeSpan SendTimeout { get { return timeOut; } }
        public TimeSpan ReceiveTimeout { get { return timeOut; } }
        /// <summary>
        /// Twice the timeout: 16 seconds with the 8-second default.
        /// </summary>
        public TimeSpan InactivityTimeout { get { return new TimeSpan(timeOut.Ticks * 2); } }

        protected int port = 9180;
        /// <summary>
        /// Field initializers run before the derived constructor bodies, so constructors that take
        /// a port or a timeOut overwrite these values.
        /// </summary>
        protected TimeSpan timeOut = GetTimeOut();
    }

    /// <summary>
    /// Concurrency limits come from the server config, with fixed defaults when there is none; the
    /// buffer pool size always comes from the caller.
    /// </summary>
    public class HdSessionConstants : HdServiceConstants
    {
        private readonly long maxBufferPoolSize;

        public HdSessionConstants(HdServerConfig serverConfig, long maxBufferPoolSize)
        {
            this.serverConfig = serverConfig;
            this.maxBufferPoolSize = maxBufferPoolSize;
        }

        public HdSessionConstants(HdServerConfig serverConfig, long maxBufferPoolSize, TimeSpan timeOut)
        {
            this.serverConfig = serverConfig;
            this.maxBufferPoolSize = maxBufferPoolSize;
            this.timeOut = timeOut;
        }

        public HdSessionConstants(int port, long maxBufferPoolSize)
        {
            this.port = port;
            this.maxBufferPoolSize = maxBufferPoolSize;
        }

        public HdSessionConstants(int port, long maxBufferPoolSize, TimeSpan timeOut)
        {
            this.port = port;
            this.maxBufferPoolSize = maxBufferPoolSize;
            this.timeOut = timeOut;
        }

        /// <summary>
        /// 64 when built from a port.
        /// </summary>
        public override int MaxConcurrentCalls
        {
            get
            {
                return serverConfig?.MaxConcurrentCalls ?? 64;
            }
        }

        public override int MaxConcurrentSessions
        {
            get
            {
                return serverConfig?.MaxConcurrentSessions ?? 128;
            }
        }

        /// <summary>
        /// The sum of calls and sessions, e.g. 64 + 128 = 192 with the defaults.
        /// </summary>
        public override int MaxConcurrentInstances
        {
            get
            {
                return MaxConcurrentCalls + MaxConcurrentSessions;
            }
        }

        public override long MaxBufferPoolSize 
        {
            get { return maxBufferPoolSize; }
        }

        public static TimeSpan KeepAlive = TimeSpan.FromSeconds(4);
    }

    /// <summary>
    /// Every concurrency limit is 1, and the buffer pool is 512 * 1024 = 524,288 bytes; only the
    /// port and timeouts vary between instances.
    /// </summary>
    public class HdSingletonConstants : HdServiceConstants
    {
        public HdSingletonConstants(HdServerConfig serverConfig)
        {
            this.serverConfig = serverConfig;
        }

        public HdSingletonConstants(HdServerConfig serverConfig, TimeSpan timeOut)
        {
            this.serverConfig = serverConfig;
            this.timeOut = timeOut;
        }

        /// <summary>
        /// Without a server config, TcpPort returns this port.
        /// </summary>
        public HdSingletonConstants(int port)
        {
            this.port = port;
        }

        public HdSingletonConstants(int port, TimeSpan timeOut)
        {
            this.port = port;
            this.timeOut = timeOut;
        }

        public override int MaxConcurrentCalls
        {
            get
            {
                return 1;
            }
        }

        public override int MaxConcurrentSessions
        {
            get
            {
                return 1;
            }
        }

        public override int MaxConcurrentInstances
        {
            get
            {
                return 1;
            }
        }

        public override long MaxBufferPoolSize
        {
            get { return 512 * 1024; }
        }
    }
}
