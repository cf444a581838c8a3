using qualelia.IoConfiguration;
using qualelia.Utility;
using qualelia.Utilities.FileBuffer;
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// Base class for database archive levels; subclasses supply the store type and connection
    /// settings.
    /// </summary>
    public abstract class DBLevelConfiguration : IArchiverLevelBufferConfiguration, IArchiverLevelConfiguration
    {
        protected Guid id;              // Unique identifier for this level

        /// <summary>
        /// Gets the store type of this object.
        /// </summary>
        public abstract DataStoreType StoreType { get; }

        /// <summary>
        /// The URL of the server that holds the database.
        /// </summary>
        public abstract string DbAddress { get; set; }

        /// <summary>
        /// The name of the database on the database server.
        /// </summary>
        public abstract string DbName { get; set; }

        /// <summary>
        /// The user to use to connect to the database server.
        /// </summary>
        public abstract string DbUser { get; set; }

        /// <summary>
        /// The password for the user to use to connect to the database server.
        /// </summary>
        public abstract string DbPassword { get; set; }

        /// <summary>
        ///  Determines if two level configurations have the same level settings and database profiles
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public abstract bool AreProfilesTheSame(DBLevelConfiguration level);

        /// <summary>
        /// Gets the diagnostic command used when monitoring bufferizing progress.
        /// </summary>
        public virtual ArchiverDiagCommandType DiagCommand => ArchiverDiagCommandType.GetDBBufferSize;

        /// <summary>
        /// Updates the processing stats based on the configuration.
        /// </summary>
        public abstract void UpdateProcessingStats(ArchiverProcessingStats stats, CIoConfig ioconfig);

        protected DBLevelConfiguration()
        {
            Active = true;
            TempDisabled = false;
            Locked = false;
            Name = "DB";
            BufferConfig = new ArchiverBufferConfiguration();
            // Every new level gets a fresh id, which also makes BufferFileName unique per level.
            id = Guid.NewGuid();
            IsVersionCompatible = true;
        }

        //copy constructor not possible since this is pure virtual

        /// <summary>
        /// Gets/sets the active status. If set to false, this object is not used.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Gets/sets the temporary disabled status. If set to true, this object is not used.
        /// </summary>
        public bool TempDisabled { get; set; }

        /// <summary>
        /// Gets/sets the locked status.
        /// </summary>
        public bool Locked { get; set; }

        /// <summary>
        /// Gets/sets the name of this hdserver/database.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the buffer file name derived from the name and the unique id of this level.
        /// </summary>
        public string BufferFileName => $"{Name}_{Id}";

        /// <summary>
        /// Gets the buffer configuration for this level.
        /// </summary>
        public ArchiverBufferConfiguration BufferConfig { get; }

        /// <summary>
        /// Gets/sets the unique identifier for this level.
        /// </summary>
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Saves the configuration to the xml writer.
        /// </summary>
        public virtual void SaveToXml(XmlWriter xmlOut, bool bFull)
        {
            // The id is written so that reloading keeps the same level identity and buffer file
            // name.
            xmlOut.AddElement("Id", id.ToString());
            xmlOut.AddElement("Name", Name);
            xmlOut.AddElement("Active", Active);
            xmlOut.AddElement("TempDisabled", TempDisabled);
            xmlOut.AddElement("Locked", Locked);

            BufferConfig.SaveToXml(xmlOut);
        }

        /// <summary>
        /// Loads the configuration from the xml node.
        /// </summary>
        public virtual void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode, int version = 21)
        {
            //Load from parentNode
            if (!Guid.TryParse(levelNode.LoadElementString("Id", ""), out id))
                id = Guid.NewGuid();
            Name = levelNode.LoadElementString("Name", Name);
            Active = levelNode.LoadElementBool("Active", Active);
            TempDisabled = levelNode.LoadElementBool("TempDisabled", TempDisabled);
            Locked = levelNode.LoadElementBool("Locked", Locked);

            // The version is handed on so the buffer settings can read older layouts.
            BufferConfig.LoadFromXml(levelNode, version);
        }

        /// <summary>
        /// Compresses this archiver level into a byte array using lz4 compression.
        /// </summary>
        public CompressedXml Compress()
        {
            //write xml to stream
            MemoryStream memStream = new MemoryStream(256 * 1024);
            StreamWriter sw = new StreamWriter(memStream, new UTF8Encoding(false));
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = false;
            settings.Encoding = Encoding.UTF8;
            XmlWriter xmlOut = XmlWriter.Create(sw, settings);
            SaveSingleLevelToXml(xmlOut, true);
            // The writer must be closed first so everything is flushed into the stream before its
            // length is read.
            xmlOut.Close();
            // The uncompressed length is stored with the bytes because decoding needs it to size
            // the output.
            int intSize = (int)memStream.Length;
            //encode to lz4
            return new CompressedXml() { Bytes = global::qualelia.Utility.LZ4.Encode(memStream.GetBuffer(), 0, intSize), UncompressedSize = intSize };
        }

        protected void SaveSingleLevelToXml(XmlWriter xmlOut, bool bFull)
        {
            xmlOut.WriteStartElement("ArchiverLevelConfiguration");
            // The version is always written as 21, the same value LoadFromXml takes as its
            // default.
            xmlOut.WriteAttributeString("Version", 21.ToString());
            // Extra subclass data is written before the level element, matching the order in which
            // LoadSingleLevelFromXml reads it back.
            SaveExtraInfoForCompress(xmlOut);

            xmlOut.WriteStartElement("DBArchiverLevel");
            // The store type is stored as its integer value and decides which subclass is built on
            // load.
            xmlOut.WriteAttributeString("Type", ((int)StoreType).ToString());
            SaveToXml(xmlOut, bFull);
            xmlOut.WriteEndElement();

            xmlOut.WriteEndElement(); //ArchiverLevelConfiguration
        }

        /// <summary>
        /// Uncompresses the byte array into a xml string and loads this from the xml.
        /// </summary>
        public static DBLevelConfiguration Uncompress(CompressedXml compressed)
        {
            // A null input gives null rather than an exception.
            if (compressed == null)
                return null;
            //decode lz4 to byte array
            byte[] decodedBytes = global::qualelia.Utility.LZ4.Decode(compressed.Bytes, 0, compressed.Bytes.Length, compressed.UncompressedSize);
            //unwrap xml from byte array
            XmlDocument doc = new XmlDocument();
            XmlReader xmlIn = XmlReader.Create(new StreamReader(new MemoryStream(decodedBytes), new UTF8Encoding(false)));
            doc.Load(xmlIn);
            xmlIn.Close();
            return LoadSingleLevelFromXml(doc);
        }

        /// <summary>
        /// Loads this DBLevelConfiguration from the xml.
        /// </summary>
        /// <param name="doc">The xml document.</param>
        protected static DBLevelConfiguration LoadSingleLevelFromXml(XmlDocument doc)
        {
            // A fresh configuration with no parent is passed to the loaders because a single level
            // is restored on its own.
            ArchiverConfiguration archConfig = new ArchiverConfiguration(null);
            XmlNode rootNode = doc["ArchiverLevelConfiguration"];

            if (rootNode == null)
            {
                throw new InvalidArchiverConfigurationException("ArchiverLevelConfiguration", "");
            }

            //handle version

            int version = rootNode.LoadAttributeInt("Version", 0);

            XmlNode levelNode = rootNode["DBArchiverLevel"];
            if (levelNode == null)
            {
                throw new InvalidArchiverConfigurationException("ArchiverLevelConfiguration", "");
            }

            DBLevelConfiguration level;
            // A missing Type attribute is treated as DbTime; every other store type is rejected
            // with NotImplementedException.
            DataStoreType storeType = (DataStoreType)levelNode.LoadAttributeInt("Type", (int)DataStoreType.DbTime);
            if (storeType == DataStoreType.DbTime)
                level = new DBTimeLevelConfiguration();
            else
                throw new NotImplementedException("Unknown data store type: " + storeType.ToString());

            // Extra info is loaded before the level settings, so subclasses can use it while
            // loading.
            level.LoadExtraInfoForCompress(archConfig, rootNode, version);

            level.LoadFromXml(archConfig, levelNode, version);

            return level;
        }

        /// <summary>
        /// Override this method to add extra information required to compress and uncompress this ArchiverLevelConfiguration.
        /// </summary>
        protected virtual void SaveExtraInfoForCompress(XmlWriter xmlOut) { }

        /// <summary>
        /// Override this method to load/set extra information required to compress and uncompress this ArchiverLevelConfiguration.
        /// </summary>
        protected virtual void LoadExtraInfoForCompress(ArchiverConfiguration archConfig, XmlNode rootNode, int version) { }

        /// <summary>
        /// Override this method to convert the technostrings used by this level.
        /// </summary>
        public virtual void ConvertTechnostrings(ConvertTechnostringFunc convert) { }

        /// <summary>
        /// TempDisabled and Id are not compared, so two levels differing only in these count as the
        /// same.
        /// </summary>
        public virtual bool IsSame(DBLevelConfiguration level)
        {
            if (level == null)
                return false;
            if (StoreType != level.StoreType)
                return false;
            if (Name != level.Name)
                return false;
            if (Active != level.Active)
                return false;
            if (Locked != level.Locked)
                return false;
            if (!BufferConfig.IsSame(level.BufferConfig))
                return false;

            //database profiles
            if (DbAddress != level.DbAddress)
                return false;
            if (DbName != level.DbName)
                return false;
            if (DbUser != level.DbUser)
                return false;
            if (DbPassword != level.DbPassword)
                return false;

            return true;
        }

        /// <summary>
        /// Gets a string representation of this DB level, so that duplicate checking can be done.
        /// Override this method if the duplicate checking is different than just AreProfilesTheSame() between 2 DB levels.
        /// </summary>
        public virtual string GetStoreAddress()
        {
            return DbAddress;
        }

        internal virtual int GetVersionCompatibilityNumber(bool bLoading)
        {
            // Base levels report compatibility number 7.0.1; subclasses may override it.
            return VersionCompatibility.CreateNumber(7, 0, 1);
        }

        public bool IsVersionCompatible { get; set; }
    }
}
