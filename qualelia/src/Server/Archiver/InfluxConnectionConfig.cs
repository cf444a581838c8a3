/*
 * Holds the settings for reaching an InfluxDB server and writing to it, with defaults set in the
 * constructor. SaveToXml writes each setting as a child element at the writer's current position.
 * It passes the token and password through StaticCrypt encryption and the user name through the
 * crypted-user helper. LoadFromXml reads the same element names back, passing the current value as
 * each fallback, and decrypts the secrets. Copy depends on this round trip, so any field added
 * must be handled in both methods to survive a copy. Equals compares only the credentials that
 * match the chosen SecurityType.
 */
using System;
using System.Xml;
using qualelia.Utility;
using qualelia.Utilities;
using System.Xml.XPath;

namespace qualelia.Server.Archiver
{
    [Serializable]
    [System.Reflection.Obfuscation]
    public class InfluxConnectionConfig : IEquatable<InfluxConnectionConfig>
    {
        public string Identifier;
        public InfluxSecurityType SecurityType;
        public string InfluxAddress;
        public int InfluxPort;
        public int MsgTimeoutMs;
        public bool UseHttps;
        public bool AllowSelfsignedSsl;
        public string AuthenticateToken; 
        public string Username;
        public string Password;
        public string Organization;
        public bool Compressed;
        public string MeasurementName;
        public string DataBucketName;
        public string StaticBucketName;
        public bool UseStaticBucket;
        public bool SendOnlyChanged;
        public int BatchNumMessages;
        public int LingerMs;
        public int WriteRetry;

        /// <summary>
        /// Defaults are token authentication, localhost on port 8086, a 2000 ms message timeout,
        /// compression on, BatchNumMessages 10000, LingerMs 500, WriteRetry 2 and self-signed SSL
        /// allowed. UseHttps keeps the field default false.
        /// </summary>
        public InfluxConnectionConfig()
        {
            Identifier = "";
            SecurityType = InfluxSecurityType.Token;
            MsgTimeoutMs = 2000;
            InfluxAddress = "localhost";
            InfluxPort = 8086;
            AuthenticateToken = string.Empty;
            Username = string.Empty;
            Password = string.Empty;
            Organization = string.Empty;
            Compressed = true;
            MeasurementName = string.Empty;
            DataBucketName = string.Empty;
            StaticBucketName = string.Empty;
            UseStaticBucket = false;
            SendOnlyChanged = false;
            BatchNumMessages = 10000;
            LingerMs = 500;
            WriteRetry = 2;
            AllowSelfsignedSsl = true;
        }

        public string ConnectionString
        {
            get
            {
                return String.Format(UseHttps ? "https://{0}:{1}" : "http://{0}:{1}",
                    this.InfluxAddress,
                    this.InfluxPort);
            }
        }

        /// <summary>
        /// Gives the same host and port pair without a scheme, for example "localhost:8086".
        /// </summary>
        public string ConnectionStringPure
        {
            get
            {
                return String.Format("{0}:{1}",
                    this.InfluxAddress,
                    this.InfluxPort);
            }
        }

        /// <summary>
        /// Writes elements only, so the caller must already have opened the enclosing element, as
        /// Copy does.
        /// </summary>
        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "Identifier", Identifier);
            XmlHelper.AddElement(xmlOut, "SecurityType", (int)SecurityType);
            XmlHelper.AddElement(xmlOut, "InfluxAddress", InfluxAddress);
            XmlHelper.AddElement(xmlOut, "InfluxPort", InfluxPort);
            XmlHelper.AddElement(xmlOut, "UseHttps", UseHttps);
            XmlHelper.AddElement(xmlOut, "AllowSelfsignedSsl", AllowSelfsignedSsl);
            XmlHelper.AddElement(xmlOut, "MsgTimeoutMs", MsgTimeoutMs);
            XmlHelper.AddElement(xmlOut, "SecurityType", (int)SecurityType);
            // The token and password are written only in their StaticCrypt-encrypted form, and
            // LoadFromXml decrypts them again.
            XmlHelper.AddElement(xmlOut, "AuthenticateToken", StaticCrypt.Instance().Encrypt(AuthenticateToken));
            XmlHelper.AddElementCryptedUser(xmlOut, "Username", Username);
            XmlHelper.AddElement(xmlOut, "Password", StaticCrypt.Instance().Encrypt(Password));
            XmlHelper.AddElement(xmlOut, "Organization", Organization);
            XmlHelper.AddElement(xmlOut, "Compressed", Compressed);
            XmlHelper.AddElement(xmlOut, "MeasurementName", MeasurementName);
            // DataBucketName is stored under the element name LineBucketName, and LoadFromXml
            // reads it from that same name, so renaming either side would stop existing files from
            // loading this value.
            XmlHelper.AddElement(xmlOut, "LineBucketName", DataBucketName);
            XmlHelper.AddElement(xmlOut, "StaticBucketName", StaticBucketName);
            XmlHelper.AddElement(xmlOut, "UseStaticBucket", UseStaticBucket);
            XmlHelper.AddElement(xmlOut, "SendOnlyChanged", SendOnlyChanged);
            XmlHelper.AddElement(xmlOut, "BatchNumMessages", BatchNumMessages);
            XmlHelper.AddElement(xmlOut, "LingerMs", LingerMs);
            XmlHelper.AddElement(xmlOut, "WriteRetry", WriteRetry);
        }

        /// <summary>
        /// Reads from the children of xmlNode, and each helper call receives the current field
        /// value as its fallback argument.
        /// </summary>
        public void LoadFromXml(XmlNode xmlNode)
        {
            Identifier = XmlHelper.LoadElementString(xmlNode, "Identifier", Identifier);
            SecurityType = (InfluxSecurityType)XmlHelper.LoadElementInt(xmlNode, "SecurityType", (int)SecurityType);
            InfluxAddress = XmlHelper.LoadElementString(xmlNode, "InfluxAddress", InfluxAddress);
            InfluxPort = XmlHelper.LoadElementInt(xmlNode, "InfluxPort", InfluxPort);
            UseHttps = XmlHelper.LoadElementBool(xmlNode, "UseHttps", UseHttps);
            AllowSelfsignedSsl = XmlHelper.LoadElementBool(xmlNode, "AllowSelfsignedSsl", AllowSelfsignedSsl);
            string s = XmlHelper.LoadElementString(xmlNode, "AuthenticateToken", AuthenticateToken);
            // An empty token string yields an empty token and is not passed to Decrypt.
            if (String.IsNullOrEmpty(s))
                AuthenticateToken = String.Empty;
            else
                AuthenticateToken = StaticCrypt.Instance().Decrypt(s);
            Username = XmlHelper.LoadElementStringCryptedUser(xmlNode, "Username", Username);
            // The fallback here is null rather than the current password. A null or empty result
            // sets the password to empty without calling Decrypt.
            s = XmlHelper.LoadElementString(xmlNode, "Password", null);
            if (String.IsNullOrEmpty(s))
                Password = String.Empty;
            else
                Password = StaticCrypt.Instance().Decrypt(s);
            Organization = XmlHelper.LoadElementString(xmlNode, "Organization", Organization);
            Compressed = XmlHelper.LoadElementBool(xmlNode, "Compressed", Compressed);
            MsgTimeoutMs = XmlHelper.LoadElementInt(xmlNode, "MsgTimeoutMs", MsgTimeoutMs);
            MeasurementName = XmlHelper.LoadElementString(xmlNode, "MeasurementName", MeasurementName);
            DataBucketName = XmlHelper.LoadElementString(xmlNode, "LineBucketName", DataBucketName);
            StaticBucketName = XmlHelper.LoadElementString(xmlNode, "StaticBucketName", StaticBucketName);
            UseStaticBucket = XmlHelper.LoadElementBool(xmlNode, "UseStaticBucket", UseStaticBucket);
            SendOnlyChanged = XmlHelper.LoadElementBool(xmlNode, "SendOnlyChanged", SendOnlyChanged);
            BatchNumMessages = XmlHelper.LoadElementInt(xmlNode, "BatchNumMessages", BatchNumMessages);
            LingerMs = XmlHelper.LoadElementInt(xmlNode, "LingerMs", LingerMs);
            WriteRetry = XmlHelper.LoadElementInt(xmlNode, "WriteRetry", WriteRetry);
        }
        
        /// <summary>
        /// Compares field by field and returns false at the first difference. Credentials are
        /// compared only for the active scheme. Username and Password are checked when SecurityType
        /// is the enum's default value, and AuthenticateToken when it is Token, so a leftover
        /// password does not make two token configurations unequal.
        /// </summary>
        public bool Equals(InfluxConnectionConfig other)
        {
            if (other == null)
                return false;
            if (this.Identifier != other.Identifier)
                return false;
            if (this.SecurityType != other.SecurityType)
                return false;
            if (this.InfluxAddress != other.InfluxAddress)
                return false;
            if (this.InfluxPort != other.InfluxPort)
                return false;
            if (this.UseHttps != other.UseHttps)
                return false;
            if (this.AllowSelfsignedSsl != other.AllowSelfsignedSsl)
                return false;
            if (this.SecurityType != other.SecurityType)
                return false;
            if (this.SecurityType == default(InfluxSecurityType))
            {
                if (String.Compare(this.Password, other.Password) != 0)
                    return false;
                if (String.Compare(this.Username, other.Username) != 0)
                    return false;
            }
            if (this.SecurityType == InfluxSecurityType.Token)
            {
                if (String.Compare(this.AuthenticateToken, other.AuthenticateToken) != 0)
                    return false;
            }
            if (this.MsgTimeoutMs != other.MsgTimeoutMs)
                return false;
            if (this.Compressed != other.Compressed)
                return false;
            if (this.MeasurementName != other.MeasurementName)
                return false;
            if (this.DataBucketName != other.DataBucketName)
                return false;
            if (this.StaticBucketName != other.StaticBucketName)
                return false;
            if (this.UseStaticBucket != other.UseStaticBucket)
                return false;
            if (this.SendOnlyChanged != other.SendOnlyChanged)
                return false;
            if (this.BatchNumMessages != other.BatchNumMessages)
                return false;
            if (this.LingerMs != other.LingerMs)
                return false;
            if (this.WriteRetry != other.WriteRetry)
                return false;
            return true;
        }

        /// <summary>
        /// Builds a fixed number through VersionCompatibility.CreateNumber from the arguments 8, 0
        /// and 0. InfluxLevelConfiguration starts its own compatibility number from this value.
        /// </summary>
        internal static int GetVersionCompatibilityNumber(bool bLoading)
        {
            return VersionCompatibility.CreateNumber(8, 0, 0);
        }
        
        /// <summary>
        /// Makes a deep copy by serialization. It saves into an in-memory XmlDocument under an
        /// InfluxArchiverLevel element and loads a fresh instance from it, so the secrets pass
        /// through Encrypt and Decrypt and only fields handled by SaveToXml and LoadFromXml are
        /// carried over.
        /// </summary>
        public InfluxConnectionConfig Copy()
        {
            XmlDocument configElement = new XmlDocument();
            using (XmlWriter writer = configElement.CreateNavigator().AppendChild())
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("InfluxArchiverLevel");
                this.SaveToXml(writer);
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }

            var result = new InfluxConnectionConfig();
            result.LoadFromXml(configElement.ChildNodes[0]);
            return result;
        }

    }
}
