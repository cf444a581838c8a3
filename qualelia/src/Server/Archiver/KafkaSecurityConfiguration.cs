/*
 * Security settings for a Kafka connection: a SecurityType that selects the protocol, plus SSL and
 * SASL sub-configurations that are kept whichever one is in use. KafkaSecurityConfiguration writes
 * the SSL and SASL parts into child elements named SSL and SASL and reads each back only when its
 * element exists. SASL credentials are stored through the crypted-user helper and StaticCrypt. The
 * SSL part stores only the client certificate thumbprint, and its certificate info object carries
 * the CertificateStore requirements a certificate must meet. Equality runs from the outer class
 * down into both parts.
 */
using System;
using System.Xml;
using qualelia.Utility;
using qualelia.Utilities;

namespace qualelia.Server.Archiver
{
    [Serializable]
    public class KafkaSecurityConfiguration : IEquatable<KafkaSecurityConfiguration>
    {
        public KafkaSecurityType SecurityType;
        
        public KafkaSslConfiguration SSLConfig;
        public KafkaSaslConfiguration SASLConfig;

        public KafkaSecurityConfiguration()
        {
            SecurityType = KafkaSecurityType.Plaintext;
            SSLConfig = new KafkaSslConfiguration();
            SASLConfig = new KafkaSaslConfiguration();
        }

        /// <summary>
        /// True for both SSL and SASL_SSL, false for every other type.
        /// </summary>
        public bool UseSSL
        {
            get
            {
                return SecurityType == KafkaSecurityType.SSL || SecurityType == KafkaSecurityType.SASL_SSL;
            }
        }

        /// <summary>
        /// Unlike the Influx settings, the nested parts get their own child elements, and
        /// LoadFromXml finds them with the element indexer.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "SecurityType", (int)SecurityType);
            xmlOut.WriteStartElement("SSL");
            SSLConfig.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
            xmlOut.WriteStartElement("SASL");
            SASLConfig.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// The XmlNode indexer returns the first child element with that name, or null. A node
        /// without an SSL or SASL element therefore leaves that part unchanged.
        /// </summary>
        public void LoadFromXml(XmlNode xmlNode)
        {
            SecurityType = (KafkaSecurityType)XmlHelper.LoadElementInt(xmlNode, "SecurityType", (int)SecurityType);
            var tmp = xmlNode["SSL"];
            if (tmp != null)
                SSLConfig.LoadFromXml(tmp);
            tmp = xmlNode["SASL"];
            if (tmp != null)
                SASLConfig.LoadFromXml(tmp);
        }

        /// <summary>
        /// Both parts are compared even when SecurityType does not use them, so a change in the
        /// unused part still makes two configurations unequal.
        /// </summary>
        public bool Equals(KafkaSecurityConfiguration other)
        {
            if (other == null)
                return false;
            if (SecurityType != other.SecurityType)
                return false;
            if (!SSLConfig.Equals(other.SSLConfig))
                return false;
            if (!SASLConfig.Equals(other.SASLConfig))
                return false;
            return true;
        }
    }

    [Serializable]
    public class KafkaSaslConfiguration : IEquatable<KafkaSaslConfiguration>
    {
        public KafkaSaslType SaslType;
        public string Username;
        public string Password;
        
        public KafkaSaslConfiguration()
        {
            SaslType = KafkaSaslType.Plain;
            Username = "";
            Password = "";
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "SaslType", (int)SaslType);
            // The user name goes through the crypted-user helper and the password through
            // StaticCrypt, and LoadFromXml reverses both.
            XmlHelper.AddElementCryptedUser(xmlOut, "Username", Username);
            XmlHelper.AddElement(xmlOut, "Password", StaticCrypt.Instance().Encrypt(Password));
        }

        public void LoadFromXml(XmlNode xmlNode)
        {
            SaslType = (KafkaSaslType)XmlHelper.LoadElementInt(xmlNode, "SaslType", (int)SaslType);
            Username = XmlHelper.LoadElementStringCryptedUser(xmlNode, "Username", Username);
            // With a null fallback, a null result gives an empty password. Any other value, even
            // an empty string, is passed to Decrypt.
            string password = XmlHelper.LoadElementString(xmlNode, "Password", null);
            Password = password == null ? "" : StaticCrypt.Instance().Decrypt(password);
        }

        public bool Equals(KafkaSaslConfiguration other)
        {
            if (other == null)
                return false;
            if (SaslType != other.SaslType)
                return false;
            if (Username != other.Username)
                return false;
            if (Password != other.Password)
                return false;
            return true;
        }
    }

    /// <summary>
    /// Describes a certificate by its thumbprint plus CertificateRequirement flags for
    /// CertificateStore. DisplayName is set only by the copying constructor.
    /// </summary>
    [Serializable]
    public class KafkaSslCertificateInfo : CertificateStore.ICertificateInfo, IEquatable<KafkaSslCertificateInfo>
    {
        protected string thumbprint;
        protected CertificateStore.CertificateRequirement certReq;
        protected string displayName;
        
        /// <summary>
        /// The requirements always include Trusted and HasPrivateKey, and bClientCert adds
        /// ClientUse. displayName stays null.
        /// </summary>
        public KafkaSslCertificateInfo(string thumbprint, bool bClientCert)
        {
            this.thumbprint = thumbprint;
            this.certReq = CertificateStore.CertificateRequirement.Trusted
                | CertificateStore.CertificateRequirement.HasPrivateKey;
            if (bClientCert)
                this.certReq |= CertificateStore.CertificateRequirement.ClientUse;
        }

        /// <summary>
        /// Copies the thumbprint and requirement flags from src and attaches a label for display.
        /// </summary>
        public KafkaSslCertificateInfo(KafkaSslCertificateInfo src, string displayName)
        {
            this.thumbprint = src.thumbprint;
            this.certReq = src.certReq;
            this.displayName = displayName;
        }

        public string Thumbprint { get { return thumbprint; } set { thumbprint = value; } }
        public CertificateStore.CertificateRequirement CertificateRequirements { get { return certReq; } }
        public string DisplayName { get { return displayName; } }
        /// <summary>
        /// Ignores DisplayName. The requirement flags must match exactly, and thumbprints compare
        /// case-insensitively, so "AB12" equals "ab12".
        /// </summary>
        public bool Equals(KafkaSslCertificateInfo other)
        {
            if (other == null)
                return false;
            if (certReq != other.certReq)
                return false;
            if (String.Compare(this.thumbprint, other.thumbprint, true) != 0)
                return false;
            return true;
        }
    }

    [Serializable]
    public class KafkaSslConfiguration : IEquatable<KafkaSslConfiguration>
    {
        public KafkaSslCertificateInfo ClientCert;
        public bool EnableVerification;
        public bool EnableHostnameVerification;

        /// <summary>
        /// The default client certificate has an empty thumbprint and client-use requirements.
        /// Verification is on and hostname verification is off.
        /// </summary>
        public KafkaSslConfiguration()
        {
            ClientCert = new KafkaSslCertificateInfo("", true);
            EnableVerification = true;
            EnableHostnameVerification = false;

        }

        /// <summary>
        /// Only the thumbprint is written, and LoadFromXml rebuilds the requirement flags.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "ClientThumbprint", ClientCert.Thumbprint);
            XmlHelper.AddElement(xmlOut, "EnableVerification", EnableVerification);
            XmlHelper.AddElement(xmlOut, "EnableHostnameVerification", EnableHostnameVerification);
        }

        public void LoadFromXml(XmlNode xmlNode)
        {
            // Recreates the certificate info as a client certificate. After loading, the
            // requirements are therefore Trusted, HasPrivateKey and ClientUse, and any display
            // name is dropped.
            ClientCert = new KafkaSslCertificateInfo(XmlHelper.LoadElementString(xmlNode, "ClientThumbprint", ClientCert.Thumbprint), true);
            EnableVerification = XmlHelper.LoadElementBool(xmlNode, "EnableVerification", EnableVerification);
            EnableHostnameVerification = XmlHelper.LoadElementBool(xmlNode, "EnableHostnameVerification", EnableHostnameVerification);
        }

        public bool Equals(KafkaSslConfiguration other)
        {
            if (other == null)
                return false;
            if (!ClientCert.Equals(other.ClientCert))
                return false;
            if (EnableVerification != other.EnableVerification)
                return false;
            if (EnableHostnameVerification != other.EnableHostnameVerification)
                return false;
            return true;
        }
    }
}
