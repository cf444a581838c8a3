using qualelia.Utility;
using System.Collections.Generic;
using System.Xml;

namespace qualelia.Server.Archiver
{

    /// <summary>
    /// The connection configuration for a Kafka cluster.
    /// </summary>
    [System.SerializableAttribute()]
    public class KafkaConnectionConfig : System.IEquatable<KafkaConnectionConfig>
    {
        /// <summary>
        /// Default value for a clusters address.
        /// </summary>
        public const string DefaultClusterAddress_Kafka = "localhost:9092";

        /// <summary>
        /// Unique identifier. To use when two levels connect to the same broker and require exclusive locks on topics.
        /// </summary>
        public string Identifier;

        /// <summary>
        /// Type of cluster to connect to.
        /// </summary>
        public KafkaClusterType ClusterType;

        /// <summary>
        /// Security options for the cluster.
        /// </summary>
        public KafkaSecurityConfiguration ClusterSecurity;

        /// <summary>
        /// Address of the bootstrap servers to connect to.
        /// </summary>
        public string ClusterAddress;

        /// <summary>
        /// Maximum time in milliseconds that a message will be buffered in case communication with kafka fails.
        /// When the timeout is reached data is permanently discarded. 
        /// </summary>
        public int MsgTimeoutMs;

        /// <summary>
        /// Whether to use a schema registry.
        /// </summary>
        public bool UseSchemaRegistry;

        /// <summary>
        /// Address of a confluent schema registry where all signals will be stored.
        /// </summary>
        public string SchemaRegistryAddress;

        /// <summary>
        /// Security options for the schema registry.
        /// </summary>
        public KafkaSecurityConfiguration SchemaRegistrySecurity;

        /// <summary>
        /// Protocol specific expert parameters.
        /// </summary>
        public Dictionary<string, string> ExpertParams;

        /// <summary>
        /// Defaults used for any element missing from the XML, since LoadFromXml passes the current
        /// value as fallback.
        /// </summary>
        public KafkaConnectionConfig()
        {
            Identifier = "";
            ClusterType = KafkaClusterType.Kafka;
            ClusterSecurity = new KafkaSecurityConfiguration();
            ClusterAddress = DefaultClusterAddress_Kafka;
            MsgTimeoutMs = 30000;

            UseSchemaRegistry = false;
            SchemaRegistryAddress = "http://localhost:8081";
            SchemaRegistrySecurity = new KafkaSecurityConfiguration();

            ExpertParams = new Dictionary<string, string>();
        }

        /// <summary><para>Writes the XML configuration.</para></summary>
        /// <param name="xmlOut"><para>The XML-Writer to open with the file.</para></param>
        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "Identifier", Identifier);
            XmlHelper.AddElement(xmlOut, "ClusterType", (int)ClusterType);
            xmlOut.WriteStartElement("ClusterSecurity");
            ClusterSecurity.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
            XmlHelper.AddElement(xmlOut, "ClusterAddress", ClusterAddress);

            XmlHelper.AddElement(xmlOut, "UseSchemaRegistry", UseSchemaRegistry);
            XmlHelper.AddElement(xmlOut, "SchemaRegistryAddress", SchemaRegistryAddress);

            XmlHelper.AddElement(xmlOut, "MsgTimeoutMs", MsgTimeoutMs);
            
            xmlOut.WriteStartElement("SchemaRegistrySecurity");
            SchemaRegistrySecurity.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();

            xmlOut.WriteStartElement("ExpertParameters");
            foreach (var p in ExpertParams)
            {
                xmlOut.WriteStartElement("Param");
                xmlOut.WriteAttributeString("Name", p.Key);
                xmlOut.WriteValue(p.Value);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
        }
        /// <summary><para>Reads the XML configuration.</para></summary>
        /// <param name="xmlNode"><para>The XML-Node to open with the file.</para></param>
        public void LoadFromXml(XmlNode xmlNode)
        {
            Identifier = XmlHelper.LoadElementString(xmlNode, "Identifier", Identifier);
            ClusterType = (KafkaClusterType)XmlHelper.LoadElementInt(xmlNode, "ClusterType", (int)ClusterType);
            XmlNode xmlClusterSecurity = xmlNode["ClusterSecurity"];
            if (xmlClusterSecurity != null)
            {
                ClusterSecurity.LoadFromXml(xmlClusterSecurity);
            }

            ClusterAddress = XmlHelper.LoadElementString(xmlNode, "ClusterAddress", ClusterAddress);

            SchemaRegistryAddress = XmlHelper.LoadElementString(xmlNode, "SchemaRegistryAddress", SchemaRegistryAddress);
            // The default for a missing UseSchemaRegistry element is derived from the address
            // loaded just before, so SchemaRegistryAddress must be read first. Note the
            // constructor default address is non-empty, so a missing flag with no address element
            // yields true.
            UseSchemaRegistry = XmlHelper.LoadElementBool(xmlNode, "UseSchemaRegistry", !string.IsNullOrEmpty(SchemaRegistryAddress));

            MsgTimeoutMs = XmlHelper.LoadElementInt(xmlNode, "MsgTimeoutMs", MsgTimeoutMs);

            if (ClusterType == KafkaClusterType.EventHub && ClusterAddress.StartsWith("Endpoint=sb://"))
            {
                // old behavior: cluster address is connection string and has antoher format
                int iSemicolon = ClusterAddress.IndexOf(';');
                // Without a semicolon the value is left unchanged, which also keeps Substring from
                // getting a negative length.
                if (iSemicolon != -1)
                    ClusterAddress = ClusterAddress.Substring(14, iSemicolon - 14).TrimEnd('/');
            }

            XmlNode registrySec = xmlNode["SchemaRegistrySecurity"];
            if (registrySec != null)
            {
                SchemaRegistrySecurity.LoadFromXml(registrySec);
            }

            XmlNode parmsXml = xmlNode["ExpertParameters"];
            if (parmsXml != null)
            {
                // Later entries with the same Name overwrite earlier ones; entries without a Name
                // are dropped. Existing keys not in the XML are kept.
                foreach (XmlNode v in parmsXml.ChildNodes)
                {
                    if (v != null)
                    {
                        string name = XmlHelper.LoadAttributeString(v, "Name", "");
                        string val = v.InnerText;
                        if (!string.IsNullOrEmpty(name))
                        {
                            ExpertParams[name] = val;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expert parameters are compared as an unordered set of key/value pairs, so insertion
        /// order does not matter.
        /// </summary>
        public bool Equals(KafkaConnectionConfig other)
        {
            if (other == null) return false;

            if (Identifier != other.Identifier) return false;
            if (ClusterType != other.ClusterType) return false;
            if (UseSchemaRegistry != other.UseSchemaRegistry) return false;
            if (ClusterAddress != other.ClusterAddress) return false;
            if (!ClusterSecurity.Equals(other.ClusterSecurity)) return false;
            if (SchemaRegistryAddress != other.SchemaRegistryAddress) return false;
            if (!SchemaRegistrySecurity.Equals(other.SchemaRegistrySecurity)) return false;
            if (MsgTimeoutMs != other.MsgTimeoutMs) return false;
            
            if(ExpertParams.Count != other.ExpertParams.Count) return false;
            foreach (var v in ExpertParams)
            {
                string theirVal;
                if (!other.ExpertParams.TryGetValue(v.Key, out theirVal)) return false;
                if (v.Value != theirVal) return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the minimal archiver version able to read this setting. When loading, 8.6.0 is
        /// always required; when saving, the first matching rule wins, so rules are ordered from
        /// the highest version down.
        /// </summary>
        internal int GetVersionCompatibilityNumber(bool bLoading)
        {
            if (bLoading)
            { // async time and buffering of data when connection changes, was introduced in 8.6
                return VersionCompatibility.CreateNumber(8, 6, 0);
            }

            if (ClusterType == KafkaClusterType.EventHub)
            {
                if (ClusterSecurity.SSLConfig.EnableVerification == false)
                    return VersionCompatibility.CreateNumber(7, 3, 4);
            }
            else if (ClusterType == KafkaClusterType.Kafka)
            {
                // Must stay ahead of the 7.3.5 and 7.3.4 checks, otherwise a config needing 8.6.0
                // would report a lower number.
                if(ClusterSecurity.UseSSL && ClusterSecurity.SSLConfig.EnableHostnameVerification == true)
                    return VersionCompatibility.CreateNumber(8, 6, 0);

                if (!UseSchemaRegistry && !string.IsNullOrEmpty(SchemaRegistryAddress))
                    return VersionCompatibility.CreateNumber(7, 3, 5);

                if (ClusterSecurity.SecurityType != KafkaSecurityType.Plaintext ||
                    SchemaRegistrySecurity.SecurityType != KafkaSecurityType.Plaintext)
                    return VersionCompatibility.CreateNumber(7, 3, 4);

                if (!string.IsNullOrEmpty(SchemaRegistryAddress))
                    return VersionCompatibility.CreateNumber(7, 1, 0);
            }
            // Baseline for plain Kafka without extra features and for other cluster types.
            return VersionCompatibility.CreateNumber(7, 0, 1);
        }

    }
}
