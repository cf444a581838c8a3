/*
 * Configuration for one Kafka topic: the signals it carries, how messages are encoded, what
 * metadata is added, and the format strings for message IDs and keys. SaveToXml and LoadFromXml
 * persist these as elements together with the signal list. LoadFromXml also accepts an integer
 * IDType element and turns it into an IDFormat string. IsSame and AreProfilesTheSame compare two
 * topics, and CountSignals and UpdateProcessingStats summarise the signal list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using qualelia.IoConfiguration;
using qualelia.Utility;

namespace qualelia.Server.Archiver
{
    [Serializable]
    public class KafkaTimeTopicConfiguration
    {
        public bool Active;
        public string Name;
        public List<ArchiverSignal> Signals;
        public KafkaEncodingType Encoding;
        public MetaDataOptions MetaData;
        public string IDFormat;
        public string KeyFormat;

        /// <summary>
        /// Defaults are JSON_Grouped encoding, no metadata, IDs formatted from the $signalid
        /// placeholder and an empty key format.
        /// </summary>
        public KafkaTimeTopicConfiguration()
        {
            Active = true;
            Name = "Topic";
            Signals = new List<ArchiverSignal>();
            Encoding = KafkaEncodingType.JSON_Grouped;
            MetaData = MetaDataOptions.None;
            IDFormat = "$signalid";
            KeyFormat = "";
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "Active", Active);
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "Encoding", (int)Encoding);
            XmlHelper.AddElement(xmlOut, "MetaData", (int)MetaData);
            XmlHelper.AddElement(xmlOut, "IDFormat", IDFormat);
            XmlHelper.AddElement(xmlOut, "KeyFormat", KeyFormat);
            ArchiverLevelConfiguration.SaveSignalsToXml(xmlOut, Signals);
        }

        public void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode)
        {
            Active = XmlHelper.LoadElementBool(levelNode, "Active", Active);
            Name = XmlHelper.LoadElementString(levelNode, "Name", Name);
            Encoding = (KafkaEncodingType)XmlHelper.LoadElementInt(levelNode, "Encoding", (int)Encoding);
            MetaData = (MetaDataOptions)XmlHelper.LoadElementInt(levelNode, "MetaData", (int)MetaData);
            // An IDType greater than 0 overrides IDFormat: 1 maps to "$signalname" and any other
            // positive value to "$signalid". When it is 0, or the 0 fallback applies, IDFormat is
            // read normally. SaveToXml never writes IDType, so a file this class saved reloads
            // through the IDFormat path.
            int idType = XmlHelper.LoadElementInt(levelNode, "IDType", 0);
            if (idType > 0)
            {
                IDFormat = idType == 1 ? "$signalname" : "$signalid";
            }
            else
            {
                IDFormat = XmlHelper.LoadElementString(levelNode, "IDFormat", IDFormat);
            }
            KeyFormat = XmlHelper.LoadElementString(levelNode, "KeyFormat", KeyFormat);
            ArchiverLevelConfiguration.LoadSignalsFromXml(levelNode, Signals, archConfig);
        }

        /// <summary>
        /// Returns false at the first difference. Signals are compared pairwise in list order by
        /// SignalId and profile name, so reordering signals makes two topics differ.
        /// </summary>
        public bool IsSame(KafkaTimeTopicConfiguration topic)
        {
            if (topic == null)
                return false;
            if (this.Active != topic.Active)
                return false;
            if (this.Name != topic.Name)
                return false;
            if (this.Encoding != topic.Encoding)
                return false;
            if (this.MetaData != topic.MetaData)
                return false;
            if (this.IDFormat != topic.IDFormat)
                return false;
            if (this.KeyFormat != topic.KeyFormat)
                return false;
            if (this.Signals.Count != topic.Signals.Count)
                return false;
            for (int i = 0; i < Signals.Count; ++i)
            {
                ArchiverSignal sig = Signals[i];
                ArchiverSignal sig2 = topic.Signals[i];
                if (sig.SignalId != sig2.SignalId)
                    return false;
                if (sig.Profile.Name != sig2.Profile.Name)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike the Influx level version, there is no signal count check. Only the distinct
        /// profiles, sorted by name, are compared with Profile.IsSame.
        /// </summary>
        public bool AreProfilesTheSame(KafkaTimeTopicConfiguration topic)
        {
            var profiles1 = this.GetUsedProfiles();
            var profiles2 = topic.GetUsedProfiles();
            if (profiles1.Count != profiles2.Count)
                return false;
            profiles1.Sort((p1, p2) => p1.Name.CompareTo(p2.Name));
            profiles2.Sort((p1, p2) => p1.Name.CompareTo(p2.Name));
            for (int i = 0; i < profiles1.Count; ++i)
                if (!profiles1[i].IsSame(profiles2[i]))
                    return false;
            return true;
        }

        public List<Profile> GetUsedProfiles()
        {
            HashSet<Profile> usedProfiles = new HashSet<Profile>();
            ArchiverConfiguration.AddUsedProfiles(usedProfiles, Signals);
            return usedProfiles.ToList();
        }

        /// <summary>
        /// Splits the signals by SignalId.Digital. For example, three signals with one digital give
        /// an = 2 and dig = 1, and an empty list gives 0 for both.
        /// </summary>
        public void CountSignals(out int an, out int dig)
        {
            an = 0;
            dig = 0;
            foreach (var signal in this.Signals)
            {
                if (signal.SignalId.Digital)
                    ++dig;
                else
                    ++an;
            }
        }

        /// <summary>
        /// Inactive topics add nothing to the statistics.
        /// </summary>
        public void UpdateProcessingStats(ArchiverProcessingStats stats, CIoConfig ioconfig)
        {
            if (!this.Active)
                return;
            stats.UpdateProcessingStats(ioconfig, Signals);
        }
    }
}
