/*
 * Configuration for one archiver level that writes to InfluxDB, covering connection settings,
 * buffering, recording options, metadata option, acknowledgement mode and the signals to archive.
 * SaveToXml and LoadFromXml delegate to each part's own methods, and the parts' elements sit side
 * by side under one level element. IsSame decides whether two level configurations match, while
 * AreProfilesTheSame compares only the distinct profiles the signals use. The version
 * compatibility number starts from InfluxConnectionConfig's value and is then passed through
 * Recording.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.Utilities.FileBuffer;
using System.Xml;
using qualelia.Utility;
using qualelia.Utilities;
using qualelia.IoConfiguration;

namespace qualelia.Server.Archiver
{
    public class InfluxLevelConfiguration : IArchiverLevelBufferConfiguration, IArchiverLevelConfiguration
    {
        public InfluxConnectionConfig ConnectionConfig;
        public RequiredAcks AckMode;

        public DBLevelRecordingConfiguration Recording;
        public MetaDataOptions MetaData;
        public List<ArchiverSignal> Signals;

        /// <summary>
        /// Fixed to the Influx buffer-size diagnostic command for this level type.
        /// </summary>
        public ArchiverDiagCommandType DiagCommand { get; } = ArchiverDiagCommandType.GetInfluxBufferSize;

        protected Guid id;

        /// <summary>
        /// Each new instance gets a fresh Guid, which LoadFromXml replaces with the stored one when
        /// it parses. MetaData keeps its enum default.
        /// </summary>
        public InfluxLevelConfiguration()
        {
            Active = true;
            TempDisabled = false;
            Locked = false;
            Name = "InfluxDB";
            id = Guid.NewGuid();
            ConnectionConfig = new InfluxConnectionConfig();
            AckMode = RequiredAcks.Leader;
            BufferConfig = new ArchiverBufferConfiguration();
            Signals = new List<ArchiverSignal>();
            Recording = new DBLevelRecordingConfiguration();
            IsVersionCompatible = true;
        }

        public bool Active { get; set; }
        public bool TempDisabled { get; set; }
        public bool Locked { get; set; }
        public string Name { get; set; }
        public DataStoreType StoreType { get { return DataStoreType.InfluxTime; } }

        public ArchiverBufferConfiguration BufferConfig { get; }

        /// <summary>
        /// Returns the level name, so renaming a level also changes BufferFileName.
        /// </summary>
        public string BufferFileName {
            get { return Name; }
        }

        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// The connection settings are written flat beside the level's own elements rather than
        /// inside a child element. That is why LoadFromXml hands the same levelNode to
        /// ConnectionConfig.
        /// </summary>
        public virtual void SaveToXml(XmlWriter xmlOut, bool bFull)
        {
            XmlHelper.AddElement(xmlOut, "Id", Id.ToString());
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "Active", Active);
            XmlHelper.AddElement(xmlOut, "TempDisabled", TempDisabled);
            XmlHelper.AddElement(xmlOut, "Locked", Locked);
            XmlHelper.AddElement(xmlOut, "MetaData", (int)MetaData);
            Recording.SaveToXml(xmlOut);
            BufferConfig.SaveToXml(xmlOut);
            ConnectionConfig.SaveToXml(xmlOut);
            XmlHelper.AddElement(xmlOut, "AckMode", (int)AckMode);
            ArchiverLevelConfiguration.SaveSignalsToXml(xmlOut, Signals);
        }

        /// <summary>
        /// A missing or unparsable Id gets a new Guid. BufferConfig and Recording receive the
        /// version argument, which defaults to 21.
        /// </summary>
        public virtual void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode, int version = 21)
        {
            if (!Guid.TryParse(XmlHelper.LoadElementString(levelNode, "Id", ""), out id))
                id = Guid.NewGuid();
            Name = XmlHelper.LoadElementString(levelNode, "Name", Name);
            Active = XmlHelper.LoadElementBool(levelNode, "Active", Active);
            TempDisabled = XmlHelper.LoadElementBool(levelNode, "TempDisabled", TempDisabled);
            Locked = XmlHelper.LoadElementBool(levelNode, "Locked", Locked);
            MetaData = (MetaDataOptions)XmlHelper.LoadElementInt(levelNode, "MetaData", (int)MetaData);
            BufferConfig.LoadFromXml(levelNode, version);
            ConnectionConfig.LoadFromXml(levelNode);
            Recording.LoadFromXml(levelNode, version);
            AckMode = (RequiredAcks)XmlHelper.LoadElementInt(levelNode, "AckMode", (int)AckMode);
            ArchiverLevelConfiguration.LoadSignalsFromXml(levelNode, Signals, archConfig);
        }

        /// <summary>
        /// Compares settings in order and returns false at the first difference. Signals must match
        /// pairwise in list order by SignalId and profile name, so the same signals in a different
        /// order count as different. TempDisabled and IsVersionCompatible are not compared.
        /// </summary>
        public virtual bool IsSame(InfluxLevelConfiguration level)
        {
            if (level == null)
                return false;
            if (this.StoreType != level.StoreType)
                return false;
            if (this.Name != level.Name)
                return false;
            if (this.Active != level.Active)
                return false;
            if (this.Locked != level.Locked)
                return false;
            if (!this.ConnectionConfig.Equals(level.ConnectionConfig))
                return false;
            if (!this.BufferConfig.IsSame(level.BufferConfig))
                return false;
            if (this.AckMode != level.AckMode)
                return false;
            if (!this.Recording.IsSame(level.Recording))
                return false;
            if (this.Signals.Count != level.Signals.Count)
                return false;
            for (int i = 0; i < Signals.Count; ++i)
            {
                if (Signals[i].SignalId != level.Signals[i].SignalId)
                    return false;
                if (Signals[i].Profile.Name != level.Signals[i].Profile.Name)
                    return false;
            }
            if (this.MetaData != level.MetaData)
                return false;
            return true;
        }

        /// <summary>
        /// The signal count is checked first. After that the comparison ignores order: both
        /// distinct profile lists are sorted by name and then compared pairwise with
        /// Profile.IsSame.
        /// </summary>
        public virtual bool AreProfilesTheSame(InfluxLevelConfiguration level)
        {
            if (this.Signals.Count != level.Signals.Count)
                return false;
            var profiles1 = this.GetUsedProfiles();
            var profiles2 = level.GetUsedProfiles();
            if (profiles1.Count != profiles2.Count)
                return false;
            profiles1.Sort((p1, p2) => p1.Name.CompareTo(p2.Name));
            profiles2.Sort((p1, p2) => p1.Name.CompareTo(p2.Name));
            for (int i = 0; i < profiles1.Count; ++i)
                if (!profiles1[i].IsSame(profiles2[i]))
                    return false;
            return true;
        }

        /// <summary>
        /// Collects profiles in a HashSet, so a profile used by several signals appears once. The
        /// list order has no meaning until a caller sorts it.
        /// </summary>
        public List<Profile> GetUsedProfiles()
        {
            HashSet<Profile> usedProfiles = new HashSet<Profile>();
            ArchiverConfiguration.AddUsedProfiles(usedProfiles, this.Signals);
            return usedProfiles.ToList();
        }
        
        /// <summary>
        /// Inactive levels add nothing to the statistics.
        /// </summary>
        public void UpdateProcessingStats(ArchiverProcessingStats stats, CIoConfig ioconfig)
        {
            if (!this.Active)
                return;
            stats.UpdateProcessingStats(ioconfig, this.Signals);
        }

        /// <summary>
        /// Starts from the connection config's number and lets Recording adjust it for the same
        /// loading or saving direction.
        /// </summary>
        internal virtual int GetVersionCompatibilityNumber(bool bLoading)
        {
            int compat = InfluxConnectionConfig.GetVersionCompatibilityNumber(bLoading);
            compat = Recording.UpdateVersionCompatibilityNumber(bLoading, compat);
            return compat;
        }

        public bool IsVersionCompatible { get; set; }
    }
}
