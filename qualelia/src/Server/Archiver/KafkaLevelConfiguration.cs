using qualelia.CertificateStore;
using qualelia.IoConfiguration;
using qualelia.Utilities.FileBuffer;
using qualelia.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// Archiver Level Kafka specific configuration. 
    /// Configures the kafka cluster to write to, as well as topics and buffer.
    /// </summary>
    public abstract class KafkaLevelConfiguration : IArchiverLevelBufferConfiguration, IArchiverLevelConfiguration, ICertifiable, ICertificateInfoDisplayNode
    {
        /// <summary>
        /// The settings for connecting to a Kafka bootstrap server.
        /// </summary>
        public KafkaConnectionConfig ConnectionConfig;

        /// <summary>
        /// Compared first in IsSame so levels of different kinds never match.
        /// </summary>
        public abstract DataStoreType StoreType { get; }

        /// <summary>
        /// Required acknowledgements with which message delivery is verified.
        /// </summary>
        public RequiredAcks AckMode;

        /// <summary>
        /// Maximum number of messages accumulated in one batch. 
        /// </summary>
        public int BatchNumMessages;

        /// <summary>
        /// Maximum time messages will be buffered to accumulate messages in one batch. 
        /// </summary>
        public int LingerMs;

        /// <summary>
        /// Set to true to write out integer and boolean values as floating point numbers for compatibility with AVEVA.
        /// </summary>
        public bool JSONDigitalsAsFloat;

        /// <summary>
        /// Only send signals if one value in a batch changed.
        /// </summary>
        public bool SendOnlyChanged;

        /// <summary>
        /// Write out compact JSON without any indentation or newlines.
        /// </summary>
        public bool WriteCompactJson;

        /// <summary>
        /// Backing field for Id; protected so LoadFromXml can parse directly into it.
        /// </summary>
        protected Guid id;

        /// <summary>
        /// All values here are the fallbacks LoadFromXml keeps when an element is absent.
        /// </summary>
        protected KafkaLevelConfiguration()
        {
            Active = true;
            TempDisabled = false;
            Locked = false;
            Name = "Kafka";
            id = Guid.NewGuid();

            ConnectionConfig = new KafkaConnectionConfig();

            BatchNumMessages = 10000;
            LingerMs = 0;
            AckMode = RequiredAcks.Leader;

            BufferConfig = new ArchiverBufferConfiguration();
            JSONDigitalsAsFloat = false;
            SendOnlyChanged = false;
            WriteCompactJson = false;
            IsVersionCompatible = true;
        }

        /// <summary>
        /// Diagnostic command used to query the buffer size for this level.
        /// </summary>
        public ArchiverDiagCommandType DiagCommand { get; } = ArchiverDiagCommandType.GetKafkaBufferSize;

        /// <summary>
        /// Is this level active
        /// </summary>
        public bool Active
        {
            get;
            set;
        }

        /// <summary>
        /// Is this level temporarily disabled.
        /// (not taken into account for automatic start at archiver startup).
        /// </summary>
        public bool TempDisabled
        {
            get;
            set;
        }

        /// <summary>
        /// Lock flag. If set, no changes allowed in Archiver Manager
        /// </summary>
        public bool Locked
        {
            get;
            set;
        }

        /// <summary>
        /// The name of this Archiver Level.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Buffer specific configuration options.
        /// </summary>
        public ArchiverBufferConfiguration BufferConfig
        {
            // Get-only: the buffer object is created once and only its contents change on load.
            get;
        }

        /// <summary>
        /// Gives the file name for the buffer
        /// </summary>
        /// <returns> buffer file name </returns>
        public string BufferFileName => $"{Name}_{Id}";

        /// <summary>
        /// A unique identifier of this level.
        /// </summary>
        public Guid Id
        {
            get => id;
            set => id = value;
        }

        /// <summary>
        /// Write this configuration to XML.
        /// </summary>
        /// <param name="xmlOut"> XML writer </param>
        /// <param name="bFull"> Write full settings (not only reportsetup) </param>
        public virtual void SaveToXml(XmlWriter xmlOut, bool bFull)
        {
            // Level specific
            XmlHelper.AddElement(xmlOut, "Id", Id.ToString());
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "Active", Active);
            XmlHelper.AddElement(xmlOut, "TempDisabled", TempDisabled);
            XmlHelper.AddElement(xmlOut, "Locked", Locked);

            XmlHelper.AddElement(xmlOut, "BatchNumMessages", BatchNumMessages);
            XmlHelper.AddElement(xmlOut, "LingerMs", LingerMs);

            XmlHelper.AddElement(xmlOut, "JSONDigitalsAsFloat", JSONDigitalsAsFloat);
            XmlHelper.AddElement(xmlOut, "SendOnlyChanged", SendOnlyChanged);
            XmlHelper.AddElement(xmlOut, "WriteCompactJson", WriteCompactJson);

            BufferConfig.SaveToXml(xmlOut);

            ConnectionConfig.SaveToXml(xmlOut);

            XmlHelper.AddElement(xmlOut, "AckMode", (int)AckMode);
        }

        /// <summary>
        /// Read the config for this level from XML.
        /// </summary>
        /// <param name="archConfig"> Full archiver configuration </param>
        /// <param name="levelNode"> node to start reading </param>
        public virtual void LoadFromXml(ArchiverConfiguration archConfig, XmlNode levelNode, int version = 21)
        {
            // A missing or malformed Id gives the level a fresh Guid, so its buffer file name
            // changes too.
            if (!Guid.TryParse(XmlHelper.LoadElementString(levelNode, "Id", ""), out id))
                id = Guid.NewGuid();

            Name = XmlHelper.LoadElementString(levelNode, "Name", Name);
            Active = XmlHelper.LoadElementBool(levelNode, "Active", Active);
            TempDisabled = XmlHelper.LoadElementBool(levelNode, "TempDisabled", TempDisabled);
            Locked = XmlHelper.LoadElementBool(levelNode, "Locked", Locked);

            BatchNumMessages = XmlHelper.LoadElementInt(levelNode, "BatchNumMessages", BatchNumMessages);
            LingerMs = XmlHelper.LoadElementInt(levelNode, "LingerMs", LingerMs);

            // The only buffer setting read with the file version, as its format depends on it.
            BufferConfig.LoadFromXml(levelNode, version);

            JSONDigitalsAsFloat = XmlHelper.LoadElementBool(levelNode, "JSONDigitalsAsFloat", JSONDigitalsAsFloat);
            SendOnlyChanged = XmlHelper.LoadElementBool(levelNode, "SendOnlyChanged", SendOnlyChanged);
            WriteCompactJson = XmlHelper.LoadElementBool(levelNode, "WriteCompactJson", WriteCompactJson);

            ConnectionConfig.LoadFromXml(levelNode);


            // AckMode
            AckMode = (RequiredAcks)XmlHelper.LoadElementInt(levelNode, "AckMode", (int)AckMode);
        }

        /// <summary>
        /// Is this Archiver Level equal to another (parameters).
        /// </summary>
        /// <param name="level"> Archiver level configuration to compare with </param>
        public virtual bool IsSame(KafkaLevelConfiguration level)
        {
            // Compares settings only; TempDisabled and Id are not part of the comparison.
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

            if (!ConnectionConfig.Equals(level.ConnectionConfig)) return false;

            if (BatchNumMessages != level.BatchNumMessages)
                return false;
            if (LingerMs != level.LingerMs)
                return false;

            if (!BufferConfig.IsSame(level.BufferConfig))
                return false;

            if (JSONDigitalsAsFloat != level.JSONDigitalsAsFloat)
                return false;
            if (SendOnlyChanged != level.SendOnlyChanged)
                return false;
            if (WriteCompactJson != level.WriteCompactJson)
                return false;

            if (AckMode != level.AckMode)
                return false;

            return true;
        }

        /// <summary>
        /// Is this level topic config the same as another (only profile stuff).
        /// </summary>
        /// <param name="topic">Archiver level configuration to compare with</param>
        public abstract bool AreProfilesTheSame(KafkaLevelConfiguration topic);

        public abstract void UpdateProcessingStats(ArchiverProcessingStats stats, CIoConfig ioconfig);

        /// <summary>
        /// Combines the connection requirement with level features; UpdateNumber is called with
        /// each feature's minimum version. When loading, at least 8.0.0 is applied.
        /// </summary>
        internal virtual int GetVersionCompatibilityNumber(bool bLoading)
        {
            int iKafka = ConnectionConfig.GetVersionCompatibilityNumber(bLoading);

            if (bLoading)
            {
                return VersionCompatibility.UpdateNumber(iKafka, 8, 0, 0);
            }
            else
            {
                // The flag being off, not on, is what triggers 7.1.5.
                if (!JSONDigitalsAsFloat)
                    iKafka = VersionCompatibility.UpdateNumber(iKafka, 7, 1, 5);
                if (SendOnlyChanged)
                    iKafka = VersionCompatibility.UpdateNumber(iKafka, 7, 3, 0);
                if (WriteCompactJson)
                    iKafka = VersionCompatibility.UpdateNumber(iKafka, 8, 0, 0);
            }
            return iKafka;
        }

        /// <inheritdoc/>
        public IEnumerable<ICertifiable> GetCertifiableChildItems()
        {
            // Certificates live only in the connection settings, so there are no child items.
            return Enumerable.Empty<ICertifiable>();
        }

        /// <inheritdoc/>
        public IEnumerable<ICertificateInfo> GetCertificateInfo()
        {
            // A client certificate is reported only when SSL is enabled and a thumbprint is set;
            // cluster and registry are reported separately under the same level name.
            if (ConnectionConfig.ClusterSecurity.UseSSL && !string.IsNullOrEmpty(ConnectionConfig.ClusterSecurity.SSLConfig.ClientCert.Thumbprint))
            {
                yield return new KafkaSslCertificateInfo(ConnectionConfig.ClusterSecurity.SSLConfig.ClientCert, Name);
            }

            if (ConnectionConfig.SchemaRegistrySecurity.UseSSL && !string.IsNullOrEmpty(ConnectionConfig.SchemaRegistrySecurity.SSLConfig.ClientCert.Thumbprint))
            {
                yield return new KafkaSslCertificateInfo(ConnectionConfig.SchemaRegistrySecurity.SSLConfig.ClientCert, Name);
            }
        }

        /// <inheritdoc/>
        public string DisplayName => Name;

        /// <summary>
        /// Property to check if updated port is compatible
        /// </summary>
        public bool IsVersionCompatible { get; set; }

    }
}
