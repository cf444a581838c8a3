using qualelia.IoConfiguration;
using qualelia.Utility;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace qualelia.Server.Archiver
{

    /// <summary>
    /// Archiver Level Kafka specific configuration. 
    /// Configures the kafka cluster to write to, as well as topics and buffer.
    /// Implements <see cref="IArchiverLevelConfiguration"/> with <see cref="StoreType"/> == <see cref="DataStoreType.KafkaTime"/>.
    /// </summary>
    public class KafkaTimeLevelConfiguration : KafkaLevelConfiguration
    {
        /// <summary> Sender configurations. </summary>
        public List<KafkaTimeTopicConfiguration> Topics;

        /// <summary> The configured ringbuffer/recording.</summary>
        public DBLevelRecordingConfiguration Recording;


        /// <summary>
        /// Starts with no topics; LoadFromXml appends to this list, so loading twice into one
        /// instance duplicates topics.
        /// </summary>
        public KafkaTimeLevelConfiguration()
        {
            Topics = new List<KafkaTimeTopicConfiguration>();
            Recording = new DBLevelRecordingConfiguration();
        }

        public override DataStoreType StoreType => DataStoreType.KafkaTime;

        /// <summary>
        /// Includes signals of inactive topics, unlike ActiveSignalCount.
        /// </summary>
        public IEnumerable<ArchiverSignal> Signals => Topics.SelectMany(t => t.Signals);

        /// <summary>
        /// Active signals is the sum of the active signals in all topic configurations that are active.
        /// </summary>
        public int ActiveSignalCount
        {
            get
            {
                int iSum = 0;
                foreach (var t in Topics) { if (t.Active) iSum += t.Signals.Count; }
                return iSum;
            }
        }

        /// <summary>
        /// Active topics is the sum of the active topics that are active.
        /// </summary>
        public int ActiveTopicCount
        {
            get
            {
                int iTopics = 0;
                foreach (var t in Topics) if (t.Active) iTopics++;
                return iTopics;
            }
        }

        /// <summary>
        /// Write this configuration to XML.
        /// </summary>
        /// <param name="xmlOut"> XML writer </param>
        /// <param name="bFull"> Write full settings (not only reportsetup) </param>
        public override void SaveToXml(XmlWriter xmlOut, bool bFull)
        {
            base.SaveToXml(xmlOut, bFull);
            Recording.SaveToXml(xmlOut);

            // time span configuration
            xmlOut.WriteStartElement("Topics");
            // The Count attribute is informational; loading ignores it and reads every child node.
            xmlOut.WriteAttributeString("Count", Topics.Count.ToString());
            foreach (var config in Topics)
            {
                xmlOut.WriteStartElement("Topic");
                config.SaveToXml(xmlOut);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Read the config for this level from XML.
        /// </summary>
        /// <param name="archConfig"> Full archiver configuration </param>
        /// <param name="levelNode"> node to start reading </param>
        public override void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode, int version = 21)
        {
            // Base settings and recording are read before topics so topic loading sees the full
            // archiver configuration.
            base.LoadFromXml(archConfig, levelNode, version);
            Recording.LoadFromXml(levelNode, version);

            //load kafka specific settings
            XmlNode topicsNode = levelNode["Topics"];
            // A missing Topics element leaves the list empty, not an error.
            if (topicsNode == null) return;
            foreach (XmlNode profileNode in topicsNode.ChildNodes)
            {
                KafkaTimeTopicConfiguration kafkaTopicConfig = new KafkaTimeTopicConfiguration();
                kafkaTopicConfig.LoadFromXml(archConfig, profileNode);
                Topics.Add(kafkaTopicConfig);
            }
        }

        /// <summary>
        /// Is this Archiver Level equal to another (parameters).
        /// </summary>
        /// <param name="level"> Archiver level configuration to compare with </param>
        public override bool IsSame(KafkaLevelConfiguration level)
        {
            // The base check already rejects a different StoreType; the cast check guards the
            // member access below.
            if (!base.IsSame(level))
                return false;

            KafkaTimeLevelConfiguration kafkaTimeLevel = level as KafkaTimeLevelConfiguration;
            if (kafkaTimeLevel == null)
                return false;            

            // ring buffer
            if (!Recording.IsSame(kafkaTimeLevel.Recording))
                return false;

            // Topics are compared in order, so the same topics in a different order count as
            // different.
            if (Topics.Count != kafkaTimeLevel.Topics.Count)
                return false;
            for (int i = 0; i < Topics.Count; ++i)
                if (!Topics[i].IsSame(kafkaTimeLevel.Topics[i]))
                    return false;
                       
            return true;
        }

        /// <summary>
        /// Is this level topic config the same as another (only profile stuff).
        /// </summary>
        /// <param name="level">Archiver level configuration to compare with</param>
        public override bool AreProfilesTheSame(KafkaLevelConfiguration level)
        {
            KafkaTimeLevelConfiguration kafkaTimeLevel = level as KafkaTimeLevelConfiguration;
            if (kafkaTimeLevel == null)
                return false;

            if (Topics.Count != kafkaTimeLevel.Topics.Count)
                return false;
            // Profile comparison skips level settings and checks only the topics pairwise in
            // order.
            for (int i = 0; i < Topics.Count; ++i)
                if (!Topics[i].AreProfilesTheSame(kafkaTimeLevel.Topics[i]))
                    return false;

            return true;
        }

        public override void UpdateProcessingStats(ArchiverProcessingStats stats, CIoConfig ioconfig)
        {
            // Inactive levels contribute nothing to the stats, whatever their topics' states.
            if (!Active) return;

            foreach (KafkaTimeTopicConfiguration topic in Topics)
                topic.UpdateProcessingStats(stats, ioconfig);
        }

        internal override int GetVersionCompatibilityNumber(bool bLoading)
        {
            int iKafka = base.GetVersionCompatibilityNumber(bLoading);
            iKafka = Recording.UpdateVersionCompatibilityNumber(bLoading, iKafka);

            return iKafka;
        }
    }
}
