/*
 * Holds a whole archiver setup and moves it to and from XML. The setup has classic levels in an
 * array, typed lists for QDR, HD, DB, Kafka, MQTT and Influx levels, profiles, two
 * external-trigger lists and a unit of length. Saving writes one root element with a section per
 * kind, and strings, files and LZ4-compressed byte blocks all go through the same XmlWriter
 * method. Loading builds a default instance first, then replaces each section, choosing a level
 * class from each node's Type attribute. Only the compressed path checks version compatibility,
 * clearing IsVersionCompatible on newer or unknown content.
 */
using System;
using qualelia.IoConfiguration;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using qualelia.CertificateStore;
using qualelia.Plugins;
using System.Text;
using qualelia.Utility;
using qualelia.Utilities.Cryptography;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// Implements ICertifiable by exposing its Kafka and MQTT levels as child items and no
    /// certificate info of its own.
    /// </summary>
    public class ArchiverConfiguration : ICertifiable
    {
        /// <summary>
        /// Shared invariant number format, so numbers formatted with it do not depend on the
        /// machine's culture settings.
        /// </summary>
        public static NumberFormatInfo NI = NumberFormatInfo.InvariantInfo;

        /// <summary>
        /// Classic levels live in a fixed array that AddLevel, RemoveLevel and loading replace
        /// wholesale rather than resize. Code holding the old array reference does not see later
        /// changes.
        /// </summary>
        public ArchiverLevelConfiguration[] Levels; 
        /// <summary>
        /// Each other level kind has its own list, saved under its own XML section and compared
        /// position by position in IsSame.
        /// </summary>
        public List<QdrLevelConfiguration> QdrLevels;
        public List<HDArchiverLevelConfiguration> HDLevels;
        public List<DBTimeLevelConfiguration> DBLevels;
        public List<KafkaLevelConfiguration> KafkaLevels;
        public List<MqttLevelConfiguration> MqttLevels;
        public List<InfluxLevelConfiguration> InfluxLevels;
        /// <summary>
        /// Construction and loading both make sure a profile named "As is" is present, matched
        /// case-insensitively through GetProfile.
        /// </summary>
        public List<Profile> Profiles;
        /// <summary>
        /// Both trigger lists are written under their own element names and come back sorted after
        /// loading.
        /// </summary>
        public List<ExternalTrigger> ExternalTriggers;
        public List<ExternalTrigger> UnSyncedExternalTriggers;
        protected String unitOfLength;

        public String UnitOfLength
        {
            get { return unitOfLength; }
            set
            {
                // Null or empty input falls back to "m", so setting "" reads back "m" and the unit
                // is never left blank through this property.
                if (String.IsNullOrEmpty(value))
                    unitOfLength = "m";
                else
                    unitOfLength = value;
            }
        }

        /// <summary>
        /// Written as the Version attribute on every save. On load, the file's Version is handed to
        /// the level loaders and compared with V7Version.
        /// </summary>
        public const int Version = 21;
        /// <summary>
        /// Files whose Version is below this are flagged through WasV6Config, and a missing Version
        /// attribute reads as 0, so it counts as such a file. CountActiveLicenses also uses this
        /// value as the number of signals one lite license covers.
        /// </summary>
        private const int V7Version = 20;

        /// <summary>
        /// Starts true and is set to false only by the loader when compatibility checking is on.
        /// </summary>
        public bool IsVersionCompatible { get; set; }

        /// <summary>
        /// Set only while loading, from the file's Version; it stays false for configurations built
        /// in code.
        /// </summary>
        public bool WasV6Config = false;

        /// <summary>
        /// Builds a usable default: the "As is" profile, one classic level created with ioConfig,
        /// and empty lists for every other kind. LoadFromXml passes null for ioConfig and then
        /// replaces Levels and the profile list, so the default level made here does not survive a
        /// load.
        /// </summary>
        public ArchiverConfiguration(CIoConfig ioConfig)
        {
            Profiles = new List<Profile>(4);
            var asIsProfile = Profile.CreateProfile("As is", ProfileType.Normal, true);
            Profiles.Add(asIsProfile);
            ExternalTriggers = new List<ExternalTrigger>();
            UnSyncedExternalTriggers = new List<ExternalTrigger>();
            UnitOfLength = "m";
            IsVersionCompatible = true;

            // A one-element array, so the single default level gets index 0 and a reference back
            // to this configuration.
            Levels = new ArchiverLevelConfiguration[1];
            for (int i = 0; i < Levels.Length; ++i)
                Levels[i] = new ArchiverLevelConfiguration(i, ioConfig, this);

            QdrLevels = new List<QdrLevelConfiguration>();
            HDLevels = new List<HDArchiverLevelConfiguration>();
            DBLevels = new List<DBTimeLevelConfiguration>();
            KafkaLevels = new List<KafkaLevelConfiguration>();
            MqttLevels = new List<MqttLevelConfiguration>();
            InfluxLevels = new List<InfluxLevelConfiguration>();
            // Clears the process-wide MQTT id duplicate checker on every construction. LoadFromXml
            // constructs first and loads MQTT levels afterwards, so this clear always runs before
            // those levels are read.
            MqttIdDuplicatesChecker.Instance.Clear(true);
        }

        /// <summary>
        /// Appends by copying into an array one element longer; for example, 2 levels become 3 with
        /// newLevel at index 2. The new level is not checked for null or for being already present.
        /// </summary>
        public void AddLevel(ArchiverLevelConfiguration newLevel)
        {
            ArchiverLevelConfiguration[] newLevels = new ArchiverLevelConfiguration[Levels.Length + 1];
            Levels.CopyTo(newLevels, 0);
            newLevels[newLevels.Length - 1] = newLevel;
            Levels = newLevels;
        }

        /// <summary>
        /// Removes only the first element equal to level and returns false when none matches,
        /// leaving Levels untouched. For 3 levels and index 1, the first copy moves element 0 and
        /// the second moves element 2 into slot 1. The guards skip a zero-length copy at either
        /// end.
        /// </summary>
        public bool RemoveLevel(ArchiverLevelConfiguration level)
        {
            int index = Array.IndexOf(Levels, level);
            if (index < 0)
                return false;

            ArchiverLevelConfiguration[] newLevels = new ArchiverLevelConfiguration[Levels.Length - 1];
            if (index != 0)
                Array.Copy(Levels, 0, newLevels, 0, index);
            if (index != Levels.Length - 1)
                Array.Copy(Levels, index + 1, newLevels, index, Levels.Length - index - 1);
            Levels = newLevels;
            return true;
        }

        /// <summary>
        /// Case-insensitive linear search that returns the first profile whose name matches, or
        /// null when none does. Loading and AreProfilesSame both depend on that null result.
        /// </summary>
        public Profile GetProfile(String name)
        {
            foreach (Profile p in Profiles)
                if (String.Compare(p.Name, name, true) == 0)
                    return p;
            return null;
        }

        /// <summary>
        /// Produces the full form, including the VersionCompat attributes, as one unindented
        /// string. DeserializeFromXml reads it back without compatibility checks.
        /// </summary>
        public string SerializeToXml()
        {
            XmlWriterSettings writerSettings = new XmlWriterSettings();
            writerSettings.Indent = false;
            writerSettings.Encoding = System.Text.Encoding.UTF8;
            StringBuilder sb = new StringBuilder(65536);
            var xmlOut = XmlWriter.Create(sb, writerSettings);
            SaveToXml(xmlOut, true);
            xmlOut.Close();
            return sb.ToString();
        }

        // Hint: ensure to use proper password handling (create encryption key with GetEncryptionKey) when actually sent to an other system
        public CompressedXml Compress()
        {
            MemoryStream ms = new MemoryStream(1024 * 256); //256kB is a common value of uncompressed config
            // UTF-8 without a byte order mark, matching the encoding UncompressToXmlDocument uses
            // to read the decoded bytes back.
            StreamWriter sw = new StreamWriter(ms, new System.Text.UTF8Encoding(false));

            var writerSettings = new XmlWriterSettings();
            writerSettings.Indent = false;
            writerSettings.Encoding = System.Text.Encoding.UTF8;
            // Entitizing line breaks keeps them intact inside text and attribute values through
            // the compress and uncompress round trip.
            writerSettings.NewLineHandling = NewLineHandling.Entitize;
            var xmlOut = XmlWriter.Create(sw, writerSettings);

            // The backwards-compatible flag is switched on only around the full save, so only what
            // this call writes sees it. It is switched back before the buffer is compressed.
            Crypt.UseBackwardsCompatible.Value = true;
            SaveToXml(xmlOut, true);
            Crypt.UseBackwardsCompatible.Value = false;

            xmlOut.Close();

            // The length is read after the writer is closed, and only that many bytes of GetBuffer
            // are encoded, because a MemoryStream's buffer is usually larger than the data in it.
            // The size is stored so decoding knows the output length.
            int uncompressedSize = (int)ms.Length;
            byte[] bytes = LZ4.Encode(ms.GetBuffer(), 0, uncompressedSize);

            return new CompressedXml { Bytes = bytes, UncompressedSize = uncompressedSize };
        }

        /// <summary>
        /// requests the Configuration to save itself in the given fileName
        /// </summary>
        public void SaveToXml(string fileName, bool bFull = false)
        {
            // By default this writes the short form: no VersionCompat attributes, and levels get
            // bFull false, which their writers use to leave out trigger levels. The indented file
            // gets its XML declaration and document end here, around the root element the inner
            // method writes.
            XmlTextWriter xmlOut = new XmlTextWriter(fileName, System.Text.Encoding.UTF8);
            xmlOut.Formatting = Formatting.Indented;
            xmlOut.WriteStartDocument();
            SaveToXml(xmlOut, bFull);
            xmlOut.WriteEndDocument();
            xmlOut.Flush();
            xmlOut.Close();
        }
        /// <param name="bFull">indicates if also Trigger Levels shall be written</param>
        public void SaveToXml(XmlWriter xmlOut, bool bFull)
        {
            // Section order is fixed: unit, profiles, both trigger lists, classic levels, QDR,
            // then HD, DB, Kafka, MQTT and Influx. The loader looks sections up by element name,
            // not by position.
            xmlOut.WriteStartElement(@"ArchiverConfiguration");
            xmlOut.WriteAttributeString("Version", Version.ToString(CultureInfo.InvariantCulture));
            if (bFull)
                xmlOut.WriteAttributeString("VersionCompat", GetVersionCompatibilityNumber(false).ToString(CultureInfo.InvariantCulture));
            xmlOut.WriteElementString(@"UnitOfLength", UnitOfLength);
            SaveProfiles(xmlOut, Profiles);
            SaveExternalTriggers(xmlOut, @"ExternalTriggers", ExternalTriggers);
            SaveExternalTriggers(xmlOut, @"UnSyncedExternalTriggers", UnSyncedExternalTriggers);
            xmlOut.WriteStartElement(@"ArchiverLevels");
            // Count is written for the reader's benefit, but loading sizes the Levels array from
            // the child node count instead.
            xmlOut.WriteAttributeString("Count", Levels.Length.ToString(CultureInfo.InvariantCulture));
            foreach (ArchiverLevelConfiguration level in Levels)
                level.SaveToXml(xmlOut, bFull, this, bFull);
            xmlOut.WriteEndElement();

            // The QDR section is written only when there are QDR levels, and the loader treats its
            // absence as an empty list. All later sections are written even when empty.
            if (QdrLevels.Count > 0)
            {
                xmlOut.WriteStartElement(@"QDR");
                foreach (QdrLevelConfiguration level in QdrLevels)
                {
                    xmlOut.WriteStartElement(@"QdrLevelConfiguration");
                    xmlOut.WriteAttributeString("Name", level.Name);
                    // The numeric store type is what the loader switches on to choose
                    // QdrLevelConfiguration or the inspection-line subclass.
                    xmlOut.WriteAttributeString("Type", ((int)level.StoreType).ToString(CultureInfo.InvariantCulture));
                    if (bFull)
                        xmlOut.WriteAttributeString("VersionCompat", level.GetVersionCompatibilityNumber(false).ToString(CultureInfo.InvariantCulture));
                    level.SaveToXml(xmlOut, bFull, this);
                    xmlOut.WriteEndElement();
                }
                xmlOut.WriteEndElement();
            }

            xmlOut.WriteStartElement(@"HDArchiverLevels");
            xmlOut.WriteAttributeString("Count", HDLevels.Count.ToString(CultureInfo.InvariantCulture));
            foreach (HDArchiverLevelConfiguration level in HDLevels)
            {
                xmlOut.WriteStartElement(@"HDArchiverLevel");
                xmlOut.WriteAttributeString("Type", ((int)level.StoreType).ToString(CultureInfo.InvariantCulture));
                if (bFull)
                    xmlOut.WriteAttributeString("VersionCompat", level.GetVersionCompatibilityNumber(false).ToString(CultureInfo.InvariantCulture));
                level.SaveToXml(xmlOut, bFull);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement(@"DBArchiverLevels");
            xmlOut.WriteAttributeString("Count", DBLevels.Count.ToString(CultureInfo.InvariantCulture));
            foreach (DBTimeLevelConfiguration level in DBLevels)
            {
                xmlOut.WriteStartElement(@"DBArchiverLevel");
                xmlOut.WriteAttributeString("Type", ((int)level.StoreType).ToString(CultureInfo.InvariantCulture));
                if (bFull)
                    xmlOut.WriteAttributeString("VersionCompat", level.GetVersionCompatibilityNumber(false).ToString(CultureInfo.InvariantCulture));
                level.SaveToXml(xmlOut, bFull);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement(@"KafkaArchiverLevels");
            xmlOut.WriteAttributeString("Count", KafkaLevels.Count.ToString(CultureInfo.InvariantCulture));
            foreach (KafkaLevelConfiguration level in KafkaLevels)
            {
                xmlOut.WriteStartElement(@"KafkaArchiverLevel");
                xmlOut.WriteAttributeString("Type", ((int)level.StoreType).ToString(CultureInfo.InvariantCulture));
                if (bFull)
                    xmlOut.WriteAttributeString("VersionCompat", level.GetVersionCompatibilityNumber(false).ToString(CultureInfo.InvariantCulture));
                level.SaveToXml(xmlOut, bFull);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement(@"MqttArchiverLevels");
            xmlOut.WriteAttributeString("Count", MqttLevels.Count.ToString(CultureInfo.InvariantCulture));
            foreach (MqttLevelConfiguration level in MqttLevels)
            {
                xmlOut.WriteStartElement(@"MqttArchiverLevel");
                xmlOut.WriteAttributeString("Type", ((int)level.StoreType).ToString(CultureInfo.InvariantCulture));
                if (bFull)
                    xmlOut.WriteAttributeString("VersionCompat", level.GetVersionCompatibilityNumber(false).ToString(CultureInfo.InvariantCulture));
                level.SaveToXml(xmlOut, true);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement(@"InfluxArchiverLevels");
            xmlOut.WriteAttributeString("Count", InfluxLevels.Count.ToString(CultureInfo.InvariantCulture));
            foreach (InfluxLevelConfiguration level in InfluxLevels)
            {
                xmlOut.WriteStartElement(@"InfluxArchiverLevel");
                xmlOut.WriteAttributeString("Type", ((int)level.StoreType).ToString(CultureInfo.InvariantCulture));
                if (bFull)
                    xmlOut.WriteAttributeString("VersionCompat", level.GetVersionCompatibilityNumber(false).ToString(CultureInfo.InvariantCulture));
                level.SaveToXml(xmlOut, true);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();

            xmlOut.WriteEndElement();
        }
        
        /// <summary>
        /// Writes a Profiles element with a Count attribute, then one child per profile;
        /// LoadProfiles reads this shape back.
        /// </summary>
        internal static void SaveProfiles(XmlWriter xmlOut, List<Profile> profiles)
        {
            xmlOut.WriteStartElement("Profiles");
            xmlOut.WriteAttributeString("Count", profiles.Count.ToString());
            foreach (Profile profile in profiles)
                profile.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// The element is written even for an empty list, so both trigger sections always appear in
        /// the output.
        /// </summary>
        protected void SaveExternalTriggers(XmlWriter xmlOut, String nodeName, List<ExternalTrigger> triggers)
        {
            xmlOut.WriteStartElement(nodeName);
            xmlOut.WriteAttributeString("Count", triggers.Count.ToString());
            foreach (ExternalTrigger trigger in triggers)
                trigger.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Parses the string and loads without compatibility checks, so IsVersionCompatible stays
        /// true whatever the content.
        /// </summary>
        public static ArchiverConfiguration DeserializeFromXml(String xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return LoadFromXml(doc);
        }

        // Hint: ensure to use proper password handling (decrypt with DecryptPasswordsInPlace) when actually received from an other system
        public static ArchiverConfiguration Uncompress(CompressedXml compressed)
        {
            // A null input yields null rather than an exception. Among the public loaders here,
            // this is the only one that turns version checking on.
            if (compressed == null)
                return null;

            return LoadFromXml(UncompressToXmlDocument(compressed), true);
        }

        public static XmlDocument UncompressToXmlDocument(CompressedXml compressed)
        {
            if (compressed == null)
                return null;

            // Decoding needs the original size recorded by Compress. The decoded bytes are read as
            // UTF-8 without a byte order mark, matching how Compress wrote them.
            byte[] uncompressed = LZ4.Decode(
                compressed.Bytes, 0,
                compressed.Bytes.Length, compressed.UncompressedSize);

            XmlDocument doc = new XmlDocument();
            using (XmlReader xmlReader = XmlReader.Create(
                new StreamReader(new MemoryStream(uncompressed), encoding: new System.Text.UTF8Encoding(false))))
            {
                doc.Load(xmlReader);
            }
            return doc;
        }

        public static ArchiverConfiguration LoadFromXml(string fileName)
        {
            // The reader is closed in finally, so the file is released even when parsing or
            // loading throws.
            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(fileName);
                // Dropping whitespace nodes keeps ChildNodes counts equal to the number of
                // elements, which the loader uses to size and index the Levels array.
                reader.WhitespaceHandling = WhitespaceHandling.None;
                XmlDocument doc = new XmlDocument();
                doc.Load(reader);

                return LoadFromXml(doc);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Loads without compatibility checks; IsVersionCompatible keeps the true value set by the
        /// constructor.
        /// </summary>
        public static ArchiverConfiguration LoadFromXml(XmlDocument doc)
        {
            return LoadFromXml(doc, false);
        }

        // Hint: ensure to use proper password handling (decrypt with DecryptPasswordsInPlace) when actually received from an other system
        private static ArchiverConfiguration LoadFromXml(XmlDocument doc, bool bCheckVersionCompatibility)
        {
            // Starts from the defaults with no IO configuration, then overwrites each section read
            // from the document.
            ArchiverConfiguration conf = new ArchiverConfiguration(null);
            XmlNode rootNode = doc["ArchiverConfiguration"];
            // A missing root, ArchiverLevels or Profiles element throws
            // InvalidArchiverConfigurationException; every other section is optional.
            if (rootNode == null)
                throw new InvalidArchiverConfigurationException("ArchiverConfiguration", "");
            // A missing Version reads as 0, which marks the file as older than V7Version.
            int version = rootNode.LoadAttributeInt("Version", 0);
            conf.WasV6Config = version < V7Version;
            // A missing VersionCompat reads as 0 and so never exceeds the accepted number, which
            // means files saved in short form always pass this check.
            if (bCheckVersionCompatibility && rootNode.LoadAttributeInt("VersionCompat", 0) > conf.GetVersionCompatibilityNumber(true))
                conf.IsVersionCompatible = false;
            conf.UnitOfLength = rootNode.LoadElementString("UnitOfLength", conf.UnitOfLength);
            bool profilesCompatible;
            // The loaded list replaces the constructor's, so "As is" is appended when the file
            // lacks it. For example, a file with profiles A and B ends with A, B, As is.
            conf.Profiles = LoadProfiles(rootNode, out profilesCompatible);
            if (conf.GetProfile("As is") == null)
                conf.Profiles.Add(Profile.CreateProfile("As is", ProfileType.Normal, true));
            // Profiles that could not be read are dropped by LoadProfiles and reported here
            // through profilesCompatible.
            if (bCheckVersionCompatibility && !profilesCompatible) 
                conf.IsVersionCompatible = false;

            LoadExternalTriggers(rootNode["ExternalTriggers"], conf.ExternalTriggers);
            LoadExternalTriggers(rootNode["UnSyncedExternalTriggers"], conf.UnSyncedExternalTriggers);

            XmlNode node = rootNode["ArchiverLevels"];
            if (node == null)
                throw new InvalidArchiverConfigurationException(rootNode.Name, "ArchiverLevels");

            // The array is sized from ChildNodes, not from the Count attribute, and each level
            // receives its position as index. For example, three child nodes give levels 0, 1 and
            // 2.
            conf.Levels = new ArchiverLevelConfiguration[node.ChildNodes.Count];
            for (int i = 0; i < node.ChildNodes.Count; ++i)
            {
                ArchiverLevelConfiguration level = new ArchiverLevelConfiguration(i);
                XmlNode levelNode = node.ChildNodes[i];
                level.LoadFromXml(conf, levelNode, version, bCheckVersionCompatibility);
                conf.Levels[i] = level;
                // The level's own flag and the configuration's flag are cleared together, so
                // callers can tell which level carries newer content.
                if (bCheckVersionCompatibility && levelNode.LoadAttributeInt("VersionCompat", 0) > level.GetVersionCompatibilityNumber(true))
                {
                    level.IsVersionCompatible = false;
                    conf.IsVersionCompatible = false;
                }
            }

            // The QDR section is optional; without it the list is cleared explicitly.
            node = rootNode["QDR"];
            if (node != null)
            {
                foreach (XmlNode levelNode in node.ChildNodes)
                {
                    // A missing Type defaults to plain QDR, and an unknown type is skipped and,
                    // when checking, makes the configuration incompatible. Each new level is
                    // numbered by how many QDR levels were accepted so far, so skipped nodes leave
                    // no gaps.
                    DataStoreType type = (DataStoreType)levelNode.LoadAttributeInt("Type", (int)DataStoreType.Qdr);
                    QdrLevelConfiguration level;
                    switch (type)
                    {
                        case DataStoreType.Qdr:
                            level = new QdrLevelConfiguration(conf.QdrLevels.Count);
                            break;
                        case DataStoreType.QdrInspectionLine:
                            level = new QdrInspectionLineLevelConfiguration(conf.QdrLevels.Count);
                            break;
                        default:
                            if (bCheckVersionCompatibility)
                                conf.IsVersionCompatible = false;
                            continue;
                    }
                    level.LoadFromXml(conf, levelNode, version, bCheckVersionCompatibility);
                    if (bCheckVersionCompatibility && levelNode.LoadAttributeInt("VersionCompat", 0) > level.GetVersionCompatibilityNumber(true))
                    {
                        level.IsVersionCompatible = false;
                        conf.IsVersionCompatible = false;
                    }
                    conf.QdrLevels.Add(level);
                }
            }
            else
                conf.QdrLevels.Clear();

            node = rootNode["HDArchiverLevels"];
            if (node != null)
            {
                for (int i = 0; i < node.ChildNodes.Count; ++i)
                {
                    HDArchiverLevelConfiguration hdLevel;
                    XmlNode levelNode = node.ChildNodes[i];
                    // Type defaults to Ibd when missing. Any value not listed is skipped and, when
                    // checking, marks the configuration incompatible.
                    switch ((DataStoreType)levelNode.LoadAttributeInt("Type", (int)DataStoreType.Ibd))
                    {
                        case DataStoreType.HdTime:
                            hdLevel = new HDTimeArchiverLevelConfiguration();
                            break;
                        case DataStoreType.HdEvent:
                            hdLevel = new HDEventArchiverLevelConfiguration();
                            break;
                        case DataStoreType.HdDynEvent:
                            hdLevel = new HDDynEventArchiverLevelConfiguration();
                            break;
                        case DataStoreType.HdLength:
                            hdLevel = new HDLengthArchiverLevelConfiguration();
                            break;
                        default:
                            if (bCheckVersionCompatibility)
                                conf.IsVersionCompatible = false;
                            continue;
                    }
                    // HD, DB, Kafka, MQTT and Influx loaders take no compatibility flag, unlike
                    // the classic and QDR loaders.
                    hdLevel.LoadFromXml(conf, levelNode, version);
                    conf.HDLevels.Add(hdLevel);
                    if (bCheckVersionCompatibility && levelNode.LoadAttributeInt("VersionCompat", 0) > hdLevel.GetVersionCompatibilityNumber(true))
                    {
                        hdLevel.IsVersionCompatible = false;
                        conf.IsVersionCompatible = false;
                    }
                }
            }

            node = rootNode["DBArchiverLevels"];
            if (node != null)
            {
                for (int i = 0; i < node.ChildNodes.Count; ++i)
                {
                    DBTimeLevelConfiguration dbLevel;
                    XmlNode levelNode = node.ChildNodes[i];
                    // Only the Db store type is accepted in this section; other values are
                    // skipped.
                    if (levelNode.LoadAttributeInt("Type", (int)DataStoreType.Ibd) == (int)DataStoreType.Db)
                        dbLevel = new DBTimeLevelConfiguration();
                    else
                    {
                        if (bCheckVersionCompatibility)
                            conf.IsVersionCompatible = false;
                        continue;
                    }
                    dbLevel.LoadFromXml(conf, levelNode, version);
                    conf.DBLevels.Add(dbLevel);
                    if (bCheckVersionCompatibility && levelNode.LoadAttributeInt("VersionCompat", 0) > dbLevel.GetVersionCompatibilityNumber(true))
                    {
                        dbLevel.IsVersionCompatible = false;
                        conf.IsVersionCompatible = false;
                    }
                }
            }

            node = rootNode["KafkaArchiverLevels"];
            if (node != null)
            {
                for (int i = 0; i < node.ChildNodes.Count; ++i)
                {
                    KafkaLevelConfiguration level;
                    XmlNode levelNode = node.ChildNodes[i];
                    // Nodes of the Kafka type are built as KafkaTimeLevelConfiguration; other
                    // values are skipped.
                    if (levelNode.LoadAttributeInt("Type", (int)DataStoreType.Ibd) == (int)DataStoreType.Kafka)
                        level = new KafkaTimeLevelConfiguration();
                    else
                    {
                        if (bCheckVersionCompatibility)
                            conf.IsVersionCompatible = false;
                        continue;
                    }
                    level.LoadFromXml(conf, levelNode, version);
                    conf.KafkaLevels.Add(level);
                    if (bCheckVersionCompatibility && levelNode.LoadAttributeInt("VersionCompat", 0) > level.GetVersionCompatibilityNumber(true))
                    {
                        level.IsVersionCompatible = false;
                        conf.IsVersionCompatible = false;
                    }
                }
            }

            node = rootNode["MqttArchiverLevels"];
            if (node != null)
            {
                for (int i = 0; i < node.ChildNodes.Count; ++i)
                {
                    MqttLevelConfiguration level;
                    XmlNode levelNode = node.ChildNodes[i];

                    // Two MQTT flavours share this list, plain MQTT and Sparkplug B, chosen by
                    // Type.
                    var type = levelNode.LoadAttributeInt("Type", (int)DataStoreType.Ibd);
                    if (type == (int)DataStoreType.Mqtt)
                        level = new MqttLevelConfiguration();
                    else if (type == (int)DataStoreType.SparkplugB)
                        level = new MqttSparkplugBLevelConfiguration();
                    else
                    {
                        if (bCheckVersionCompatibility)
                            conf.IsVersionCompatible = false;
                        continue;
                    }

                    level.LoadFromXml(conf, levelNode, version);
                    conf.MqttLevels.Add(level);
                    if (bCheckVersionCompatibility && levelNode.LoadAttributeInt("VersionCompat", 0) > level.GetVersionCompatibilityNumber(true))
                    {
                        level.IsVersionCompatible = false;
                        conf.IsVersionCompatible = false;
                    }
                }
            }

            node = rootNode["InfluxArchiverLevels"];
            if (node != null)
            {
                for (int i = 0; i < node.ChildNodes.Count; ++i)
                {
                    InfluxLevelConfiguration level;
                    XmlNode levelNode = node.ChildNodes[i];

                    // Unlike the other sections, a missing Type defaults to Influx here, so Influx
                    // nodes without the attribute are still loaded.
                    if (levelNode.LoadAttributeInt("Type", (int)DataStoreType.Influx) == (int)DataStoreType.Influx)
                        level = new InfluxLevelConfiguration();
                    else
                    {
                        if (bCheckVersionCompatibility)
                            conf.IsVersionCompatible = false;
                        continue;
                    }

                    level.LoadFromXml(conf, levelNode, version);
                    conf.InfluxLevels.Add(level);
                    if (bCheckVersionCompatibility && levelNode.LoadAttributeInt("VersionCompat", 0) > level.GetVersionCompatibilityNumber(true))
                    {
                        level.IsVersionCompatible = false;
                        conf.IsVersionCompatible = false;
                    }
                }
            }

            return conf;
        }

        /// <summary>
        /// Throws when the Profiles element is missing. A child for which Profile.LoadFromXml
        /// returns null is left out and clears bIsVersionCompatible, while the remaining profiles
        /// still load.
        /// </summary>
        internal static List<Profile> LoadProfiles(XmlNode rootNode, out bool bIsVersionCompatible)
        {
            bIsVersionCompatible = true;
            XmlElement profilesNode = rootNode["Profiles"];
            if (profilesNode == null)
                throw new InvalidArchiverConfigurationException(rootNode.Name, "Profiles");

            List<Profile> profiles = new List<Profile>();
            foreach (XmlNode node in profilesNode.ChildNodes)
            {
                Profile profile = Profile.LoadFromXml(node);
                if (profile != null)
                    profiles.Add(profile);
                else
                    bIsVersionCompatible = false;
            }
            return profiles;
        }

        /// <summary>
        /// Clears the target first, so a missing section leaves the list empty instead of keeping
        /// earlier entries. Loaded triggers are sorted with ExternalTrigger's default ordering.
        /// </summary>
        protected static void LoadExternalTriggers(XmlNode node, List<ExternalTrigger> triggers)
        {
            triggers.Clear();
            if (node != null)
            {
                foreach (XmlNode child in node.ChildNodes)
                    triggers.Add(ExternalTrigger.LoadFromXml(child));
                triggers.Sort();
            }
        }

        /// <summary>
        /// Returns 0 when the node has no attribute collection or lacks the attribute. A present
        /// value is parsed with Int32.Parse under the current culture and throws on non-numeric or
        /// out-of-range text.
        /// </summary>
        public static int ReadIntAttribute(XmlNode node, String attribName)
        {
            XmlAttribute att = node.Attributes?[attribName];
            return null != att ? Int32.Parse(att.Value) : 0;
        }

        #region Profiles

        /// <summary>
        /// Adds each signal's profile to the caller's set; the set drops duplicates, so a profile
        /// shared by many signals appears once.
        /// </summary>
        public static void AddUsedProfiles(HashSet<Profile> profiles, List<ArchiverSignal> signals)
        {
            foreach (ArchiverSignal signal in signals)
                profiles.Add(signal.Profile);
        }

        public static void AddUsedProfiles(HashSet<Profile> profiles, List<ArchiverTextChannel> signals)
        {
            foreach (ArchiverTextChannel signal in signals)
                profiles.Add(signal.Profile);
        }

        #endregion

        /// <summary>
        /// convert the technostrings in the specified ArchiverConfiguration with the given convert function.
        /// </summary>
        public void ConvertTechnostrings(ConvertTechnostringFunc convert)
        {
            // Applies convert to profiles, then classic, QDR, HD and DB levels in that order.
            foreach (Profile profile in Profiles)
                profile.ConvertTechnostrings(convert);

            foreach (ArchiverLevelConfiguration level in Levels)
                level.ConvertTechnostrings(convert);

            // Every QDR level's technostrings are converted.
            foreach (QdrLevelConfiguration qdrLevel in QdrLevels)
                qdrLevel.ConvertTechnostrings(convert);

            foreach (HDArchiverLevelConfiguration hdLevel in HDLevels)
                hdLevel.ConvertTechnostrings(convert);

            foreach (DBTimeLevelConfiguration dbLevel in DBLevels)
                dbLevel.ConvertTechnostrings(convert);
        }

        /// <summary>
        /// check if two configurations are the same.
        /// </summary>
        public bool IsSame(ArchiverConfiguration config)
        {
            // A null configuration counts as different.
            if (config == null)
                return false;
            if (!AreProfilesSame(config))
                return false;
            // Unit of length is compared only when the data depends on it, meaning any QDR level
            // or an HD length level in the other configuration. For example, two setups with only
            // classic levels and units "m" and "mm" still compare equal.
            bool comparesDataStoreForUnitOfLength = false;
            // Levels are compared by position, so the same levels in a different order compare
            // unequal.
            if (Levels.Length != config.Levels.Length)
                return false;
            for (int i = 0; i < Levels.Length; ++i)
                if (!Levels[i].IsSame(config.Levels[i]))
                    return false;
            if (QdrLevels.Count != config.QdrLevels.Count)
                return false;
            for(int i = 0; i < QdrLevels.Count; ++i)
            {
                comparesDataStoreForUnitOfLength = true;
                if (!QdrLevels[i].IsSame(config.QdrLevels[i]))
                    return false;
            }
            if (HDLevels.Count != config.HDLevels.Count)
                return false;
            for (int i = 0; i < HDLevels.Count; ++i)
            {
                if (config.HDLevels[i].StoreType == DataStoreType.HdLength)
                    comparesDataStoreForUnitOfLength = true;
                if (!HDLevels[i].IsSame(config.HDLevels[i]))
                    return false;
            }
            if(comparesDataStoreForUnitOfLength && UnitOfLength != config.UnitOfLength)
                return false;
            if (DBLevels.Count != config.DBLevels.Count)
                return false;
            for (int i = 0; i < DBLevels.Count; ++i)
            {
                // force same ConnectionRetryWaitTime, because this is only used by PDA and not by Archiver.
                config.DBLevels[i].DbExtra.ReconnectDelay = DBLevels[i].DbExtra.ReconnectDelay = 10;
                // The delay written above remains on both this and the other configuration after
                // the call returns, not just during the comparison.
                if (!DBLevels[i].IsSame(config.DBLevels[i]))
                    return false;
            }
            if (KafkaLevels.Count != config.KafkaLevels.Count)
                return false;
            for (int i = 0; i < KafkaLevels.Count; ++i)
            {
                if (!KafkaLevels[i].IsSame(config.KafkaLevels[i]))
                    return false;
            }
            if (MqttLevels.Count != config.MqttLevels.Count)
                return false;
            for (int i = 0; i < MqttLevels.Count; ++i)
            {
                if (!MqttLevels[i].IsSame(config.MqttLevels[i]))
                    return false;
            }
            if (InfluxLevels.Count != config.InfluxLevels.Count)
                return false;
            for (int i = 0; i < InfluxLevels.Count; ++i)
            {
                if (!InfluxLevels[i].IsSame(config.InfluxLevels[i]))
                    return false;
            }
            return true;
        }
        
        /// <summary>
        /// Profiles are matched by name, case-insensitively, so their order does not matter, but
        /// the counts must agree. A profile missing from config makes the two differ.
        /// </summary>
        public bool AreProfilesSame(ArchiverConfiguration config)
        {
            if (Profiles.Count != config.Profiles.Count)
                return false;
            for (int i = 0; i < Profiles.Count; ++i)
            {
                Profile profile = Profiles[i];
                Profile other = config.GetProfile(profile.Name);
                if (other == null)
                    return false;
                if (!profile.IsSame(other))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Checks every kind of level through EnumerateArchiverLevels and stops at the first locked
        /// one.
        /// </summary>
        public bool HasLockedLevels()
        {
            return EnumerateArchiverLevels().Any(l => l.Locked);
        }

        /// <summary>
        /// Only classic levels are counted. A sorted copy puts active levels first, largest
        /// SignalCount first, so full store licenses go to the biggest levels; lite licenses then
        /// cover V7Version signals each, rounded up. Example: with licStores 1, licLiteStores 5 and
        /// active levels of 100, 45 and 10 signals, 100 takes the full license, 45 needs (45+19)/20
        /// = 3 lite, and 10 needs 1, giving activeStores 1 and activeLiteStores 4.
        /// </summary>
        public void CountActiveLicenses(int licStores, int licLiteStores, out int activeStores, out int activeLiteStores)
        {
            activeStores = activeLiteStores = 0;

            var levels = new List<ArchiverLevelConfiguration>(Levels);
            levels.Sort((l1, l2) =>
            {
                if (l1.Active != l2.Active)
                    return l1.Active ? -1 : 1;
                return l2.SignalCount - l1.SignalCount;
            });

            foreach (ArchiverLevelConfiguration level in levels)
            {
                // Sorting ensures no active level follows an inactive one, so the loop can stop at
                // the first inactive level.
                if (!level.Active)
                    break;
                // Once both license pools are used up, each further active level still adds one to
                // activeStores, so the result can exceed licStores.
                if (licStores > 0)
                {
                    ++activeStores;
                    --licStores;
                }
                else if (licLiteStores > 0)
                {
                    // All of neededLite is charged even when fewer remain, so licLiteStores can go
                    // negative. For example, 2 left and 45 signals charges 3, leaving -1, and the
                    // next level then falls through to the full-store branch.
                    int neededLite = ((int)level.SignalCount + (V7Version-1)) / V7Version; // round upwards
                    activeLiteStores += neededLite;
                    licLiteStores -= neededLite;
                }
                else
                    ++activeStores;
            }
        }

        /// <summary>
        /// QDR levels contribute only while Active, and then through each of their ML
        /// configurations; the other kinds receive the stats object directly.
        /// </summary>
        public ArchiverProcessingStats GetProcessingStats(CIoConfig ioconfig)
        {
            var stats = new ArchiverProcessingStats();
            foreach (ArchiverLevelConfiguration level in Levels)
                level.UpdateProcessingStats(stats, ioconfig);
            foreach(QdrLevelConfiguration level in QdrLevels)
            {
                if (!level.Active)
                    continue;
                foreach (MLConfiguration cluster in level.MLs)
                    cluster.UpdateProcessingStats(stats, ioconfig);
            }
            foreach (HDArchiverLevelConfiguration level in HDLevels)
                level.UpdateProcessingStats(stats, ioconfig);
            foreach (DBTimeLevelConfiguration level in DBLevels)
                level.UpdateProcessingStats(stats, ioconfig);
            foreach (KafkaLevelConfiguration level in KafkaLevels)
                level.UpdateProcessingStats(stats, ioconfig);
            foreach (MqttLevelConfiguration level in MqttLevels)
                level.UpdateProcessingStats(stats, ioconfig);
            foreach (InfluxLevelConfiguration level in InfluxLevels)
                level.UpdateProcessingStats(stats, ioconfig);
            return stats;
        }

        /// <summary>
        /// For loading, returns one fixed number, the highest stored value this code accepts. For
        /// saving, starts from a base number and takes the largest value any profile requires. It
        /// then passes that number through UpdateNumber for each feature present: MQTT levels,
        /// Influx levels, or more than one QDR level.
        /// </summary>
        private int GetVersionCompatibilityNumber(bool bLoading)
        {
            if (bLoading)
                return VersionCompatibility.CreateNumber(8, 14, 0);

            int verComp = VersionCompatibility.CreateNumber(7, 0, 1);
            foreach (Profile profile in Profiles)
                verComp = Math.Max(verComp, profile.GetVersionCompatibilityNumberForSave());

            if (MqttLevels.Count > 0) verComp = VersionCompatibility.UpdateNumber(verComp, 7, 1, 0);
            if (InfluxLevels.Count > 0) verComp = VersionCompatibility.UpdateNumber(verComp, 8, 0, 0);
            if (QdrLevels.Count > 1) verComp = VersionCompatibility.UpdateNumber(verComp, 8, 8, 0);
            return verComp;
        }

        /// <summary>
        /// Only QDR and classic levels are consulted, and the first enabled stop prevention returns
        /// true.
        /// </summary>
        public bool IsStopPreventionEnabled()
        {
            foreach (QdrLevelConfiguration qdr in QdrLevels)
            {
                if (qdr.StopPrevention.Enabled)
                    return true;
            }
            foreach (var l in Levels)
            {
                if (l.StopPrevention.Enabled)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Evaluated lazily, so the lists are read when the caller enumerates and later additions
        /// show up.
        /// </summary>
        public IEnumerable<ICertifiable> GetCertifiableChildItems() =>
            Enumerable.Empty<ICertifiable>()
            .Concat(KafkaLevels)
            .Concat(MqttLevels);

        /// <summary>
        /// The configuration itself holds no certificates; any are reached through its child items.
        /// </summary>
        public IEnumerable<ICertificateInfo> GetCertificateInfo()
        {
            return Enumerable.Empty<ICertificateInfo>();
        }

        /// <summary>
        /// A lazy iterator in a fixed order: QDR first, then classic, HD, DB, Kafka, MQTT and
        /// Influx. Changing one of the lists during enumeration throws InvalidOperationException
        /// from the List enumerator.
        /// </summary>
        public IEnumerable<IArchiverLevelConfiguration> EnumerateArchiverLevels()
        {
            foreach (var level in QdrLevels)
                yield return level;
            foreach (var level in Levels)
                yield return level;
            foreach (var level in HDLevels)
                yield return level;
            foreach (var level in DBLevels)
                yield return level;
            foreach (var level in KafkaLevels)
                yield return level;
            foreach (var level in MqttLevels)
                yield return level;
            foreach (var level in InfluxLevels)
                yield return level;
        }

        /// <summary>
        /// Yields the start and stop trigger pools of every classic level, and of each HD time
        /// level together with its time periods; other HD kinds contribute none.
        /// </summary>
        public IEnumerable<TriggerPoolConfiguration> EnumerateTriggerPools()
        {
            foreach (ArchiverLevelConfiguration level in Levels)
            {
                yield return level.StartTrigger.TriggerPool;
                yield return level.StopTrigger.TriggerPool;
            }

            foreach (HDArchiverLevelConfiguration level in HDLevels)
            {
                if (level is HDTimeArchiverLevelConfiguration timeLevel)
                {
                    yield return timeLevel.StartTrigger.TriggerPool;
                    yield return timeLevel.StopTrigger.TriggerPool;
                    foreach (HDTimePeriodArchiverConfiguration tp in timeLevel.TimePeriods)
                    {
                        yield return tp.TriggerConfiguration.StartTrigger.TriggerPool;
                        yield return tp.TriggerConfiguration.StopTrigger.TriggerPool;
                    }
                }
            }
        }
    }
}
