/*
 * Holds the shared settings of archiver levels that write to a historical data store server: level
 * identity, server connection fields, a timeout, a solution choice and a local buffer
 * configuration. The constructor sets defaults. LoadFromXml reads the same elements that SaveToXml
 * writes, passing each current value as the fallback. IsSame compares these settings between two
 * levels, and subclasses supply the store type and processing statistics and may extend saving,
 * loading, comparison and technostring conversion. A small event argument class at the end carries
 * a conflict list and a timeout in seconds.
 */
using qualelia.Utility;
using System;
using System.Xml;
using IoSignalId = qualelia.SignalId;
using qualelia.IoConfiguration;
using qualelia.Utilities.FileBuffer;
using qualelia.HD.Client;
using qualelia.Utils;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// Common settings for levels that write into a historical data store server, including their
    /// local buffer configuration.
    /// </summary>
    [Serializable]
    public abstract class HDArchiverLevelConfiguration : IArchiverLevelBufferConfiguration, IArchiverLevelConfiguration
    {
        public int DefaultTimeout;

        private int defaultSolution;
        /// <summary>
        /// Backs both OriginId and Id, and therefore also forms part of BufferFileName.
        /// </summary>
        private Guid originId;
        public string HDStoreServerAddress;
        public int HDStoreServerPort;
        public string HDStoreName;
        public string HDUserName;
        public string HDPassword;
        
        public abstract DataStoreType StoreType { get; }

        public abstract void UpdateProcessingStats(ArchiverProcessingStats stats, CIoConfig ioconfig);

        /// <summary>
        /// Subclasses may override this to ask for a different diagnostic; the base asks for the
        /// buffer size.
        /// </summary>
        public virtual ArchiverDiagCommandType DiagCommand => ArchiverDiagCommandType.GetHdBufferSize;

        protected HDArchiverLevelConfiguration()
        {
            // New levels start active with an unlocked name "HD" and a fresh origin id, so two new
            // levels never share a buffer file name.
            Active = true;
            TempDisabled = false;
            Locked = false;
            Name = "HD";
            defaultSolution = 0;
            DefaultTimeout = 180;
            originId = Guid.NewGuid();
            HDStoreServerAddress = "";
            HDStoreServerPort = 9180;
            HDStoreName = "";
            HDUserName = "";
            HDPassword = "";

            IsVersionCompatible = true;
            // BufferConfig has no setter, so this instance lasts for the object's lifetime;
            // loading changes only its contents.
            BufferConfig = new ArchiverBufferConfiguration();
        }

        public bool Active { get; set; }
        public bool TempDisabled { get; set; }
        public bool Locked { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// For example, setting 2 stores 2, while setting 3 or -1 stores 0.
        /// </summary>
        public int DefaultSolution
        {
            get { return defaultSolution; }
            // Values outside 0..2 are stored as 0, including values read from XML.
            set { defaultSolution = value < 0 || value > 2 ? 0 : value; }
        }

        public Guid OriginId
        {
            get { return originId; }
            set { originId = value; }
        }

        public override string ToString()
        {
            return Name;
        }

        public ArchiverBufferConfiguration BufferConfig { get; }
        /// <summary>
        /// Includes the origin id, so renaming a level changes its buffer file name.
        /// </summary>
        public string BufferFileName => $"{Name}_{Id}";

        /// <summary>
        /// Setting OriginId therefore also changes Id and BufferFileName.
        /// </summary>
        public Guid Id => originId;

        /// <summary>
        /// The element names here must match those read in LoadFromXml. The buffer settings are
        /// written last, into the same element as the level fields.
        /// </summary>
        public virtual void SaveToXml(XmlWriter xmlOut, bool bFull)
        {
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "Active", Active);
            XmlHelper.AddElement(xmlOut, "TempDisabled", TempDisabled);
            XmlHelper.AddElement(xmlOut, "Locked", Locked);
            XmlHelper.AddElement(xmlOut, "OriginId", originId.ToString());
            XmlHelper.AddElement(xmlOut, "DefaultTimeout", DefaultTimeout);
            XmlHelper.AddElement(xmlOut, "DefaultSolution", DefaultSolution);

            // server
            XmlHelper.AddElement(xmlOut, "HDStoreServerAddress", HDStoreServerAddress);
            XmlHelper.AddElement(xmlOut, "HDStoreServerPort", HDStoreServerPort);
            XmlHelper.AddElement(xmlOut, "HDStoreName", HDStoreName);
            // The user name and password are written encrypted; a null password is stored as an
            // empty string.
            XmlHelper.AddElementCryptedUser(xmlOut, "HDUserName", HDUserName);
            XmlHelper.AddElementCrypted(xmlOut, "HDPassword", HDPassword ?? "");

            BufferConfig.SaveToXml(xmlOut);
        }

        /// <summary>
        /// Each read passes the current value as its default, so on a fresh object the
        /// constructor's values remain for any element the XML lacks. The version number is used
        /// only by the buffer configuration here.
        /// </summary>
        public virtual void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode, int version = 21)
        {
            Name = XmlHelper.LoadElementString(levelNode, "Name", Name);
            Active = XmlHelper.LoadElementBool(levelNode, "Active", Active);
            TempDisabled = XmlHelper.LoadElementBool(levelNode, "TempDisabled", TempDisabled);
            Locked = XmlHelper.LoadElementBool(levelNode, "Locked", Locked);
            DefaultTimeout = XmlHelper.LoadElementInt(levelNode, "DefaultTimeout", DefaultTimeout);
            DefaultSolution = XmlHelper.LoadElementInt(levelNode, "DefaultSolution", DefaultSolution);
            try
            {
                // An origin id that cannot be parsed keeps the id already held, the one created by
                // the constructor for a fresh object.
                originId = new Guid(XmlHelper.LoadElementString(levelNode, "OriginId", originId.ToString()));
            }
            catch (Exception)
            {
            }
            // server
            HDStoreServerAddress = XmlHelper.LoadElementString(levelNode, "HDStoreServerAddress", HDStoreServerAddress);
            HDStoreServerPort = XmlHelper.LoadElementInt(levelNode, "HDStoreServerPort", HDStoreServerPort);
            HDStoreName = XmlHelper.LoadElementString(levelNode, "HDStoreName", HDStoreName);
            HDUserName = XmlHelper.LoadElementStringCryptedUser(levelNode, "HDUserName", HDUserName);
            // The final fallback guarantees HDPassword is never null after loading, which matches
            // how SaveToXml and IsSame treat null.
            HDPassword = XmlHelper.LoadElementStringCrypted(levelNode, "HDPassword", HDPassword) ?? "";

            BufferConfig.LoadFromXml(levelNode, version);
        }

        /// <summary>
        /// Does nothing at this level; subclasses with technostrings override it.
        /// </summary>
        public virtual void ConvertTechnostrings(ConvertTechnostringFunc convert)
        {
        }

        /// <summary>
        /// The store type is checked first, so levels of different kinds never match. OriginId is
        /// not compared, so two levels with different ids but equal settings count as the same.
        /// </summary>
        public virtual bool IsSame(HDArchiverLevelConfiguration level)
        {
            if (level == null)
                return false;

            if (StoreType != level.StoreType)
                return false;
            if (Name != level.Name)
                return false;
            // TempDisabled is deliberately not part of the comparison.
            if (Active != level.Active)
                return false;
            if (Locked != level.Locked)
                return false;
            if (DefaultTimeout != level.DefaultTimeout)
                return false;
            if (DefaultSolution != level.DefaultSolution)
                return false;
            if (HDStoreServerAddress != level.HDStoreServerAddress)
                return false;
            if (HDStoreServerPort != level.HDStoreServerPort)
                return false;
            if (HDStoreName != level.HDStoreName)
                return false;
            if (HDUserName != level.HDUserName)
                return false;
            // A null password and an empty password count as equal.
            if ((HDPassword??"") != (level.HDPassword ?? ""))
                return false;
            if (!BufferConfig.IsSame(level.BufferConfig))
                return false;
                        
            return true;
        }

        /// <summary>
        /// The base level requires 7.0.1 for both loading and saving; subclasses may override this
        /// to require a higher number.
        /// </summary>
        internal virtual int GetVersionCompatibilityNumber(bool bLoading)
        {
            return VersionCompatibility.CreateNumber(7,0,1);
        }

        public bool IsVersionCompatible { get; set; }
    }

    /// <summary>
    /// Carries a conflict list as an untyped object together with a timeout in seconds. The
    /// constructor stores both values as given, without any checks.
    /// </summary>
    public class HDConflictEventArgs : EventArgs
    {
        public object ConflictList;
        public int SecTimeout;

        public HDConflictEventArgs(object conflictList, int secTimeout)
        {
            ConflictList = conflictList;
            SecTimeout = secTimeout;
        }
    }
}
