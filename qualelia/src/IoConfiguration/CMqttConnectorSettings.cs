using qualelia.CertificateStore;
using qualelia.Utility;
using qualelia.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace qualelia.IoConfiguration
{
    /// <summary>
    /// Settings for one MQTT broker connection. Every field that is saved, loaded, copied or
    /// compared appears in SaveToXml (both overloads), LoadFromXml, the copy constructor and
    /// IsSame; a new property has to be added to all five or it will be lost on save, copy or
    /// change detection.
    /// </summary>
    [Serializable]
    [Obfuscation]
    public class CMqttConnectorSettings
    {
        /// <summary>
        /// MQTT login mode
        /// </summary>
        public enum LoginMode
        {
            /// <summary>
            /// Derived from the two flags UseAuthentication and AuthenticationByCertificate; only
            /// those flags are stored in XML, never this enum.
            /// </summary>
            None,
            Password,
            Certificate
        }
        /// <summary>
        /// MQTT quality of service
        /// </summary>
        public enum Qos
        {
            /// <summary>
            /// at most once
            /// </summary>
            AtMostOnce0 = 0,

            /// <summary>
            /// At lease once
            /// </summary>
            AtLeastOnce1 = 1,

            /// <summary>
            /// Exactly once
            /// </summary>
            ExactlyOnce2 = 2
        }
        /// <summary>
        /// Stored by name through AddElementEnum, so renaming a member breaks loading of saved
        /// files even though reordering does not.
        /// </summary>
        public enum MqttTlsVersion
        {
            None,
            Tls12,
            Tls13
        }

        /// <summary>
        /// IP address of the MQTT broker as a string (can also be a hostname)
        /// </summary>
        public string BrokerIpAddress { get; set; }

        /// <summary>
        /// Parsed version of BrokerIpAddress, but without async hostname resolving
        /// </summary>
        public System.Net.IPAddress BrokerIp
        {
            get
            {
                // Only a literal address parses here; a hostname such as the default "localhost"
                // gives IPAddress.None, so callers needing names must resolve BrokerIpAddress
                // themselves.
                if (System.Net.IPAddress.TryParse(BrokerIpAddress, out System.Net.IPAddress ip))
                    return ip;
                return System.Net.IPAddress.None;
            }
        }
        /// <summary>
        /// TCP port to contact the broker on (usually 1883 or 8883)
        /// </summary>
        public int BrokerPort { get; set; }

        /// <summary>
        /// Display form only, e.g. "localhost:1883"; an IPv6 literal is not bracketed, so the text
        /// is not reliably parseable back into host and port.
        /// </summary>
        public string BrokerVerboseAddress
        {
            get
            {
                return BrokerIpAddress + ":" + BrokerPort;
            }
        }

        //MQTT protocol v5 setttings

        /// <summary>
        /// (not editable/read only) client id string - always identical to GUID of acquisition (when used with GUI)
        /// </summary>
        public string ClientId { get; set; }

        //General

        /// <summary>
        /// connection uses transport security and authentication server-side
        /// </summary>
        public bool UseSSL { get; set; }

        /// <summary>
        /// Minimum TLS version to request from the server
        /// </summary>
        public MqttTlsVersion Tls { get; set; }

        /// <summary>
        /// Minimum TLS version to request from the server
        /// </summary>
        public System.Security.Authentication.SslProtocols TlsVersion
        {
            get
            {
                // Maps the stored enum to the framework flag; None falls through to
                // SslProtocols.None, which lets the platform pick the protocol.
                switch (Tls)
                {
                    case MqttTlsVersion.Tls12:
                        return System.Security.Authentication.SslProtocols.Tls12;
                    case MqttTlsVersion.Tls13:
                        return System.Security.Authentication.SslProtocols.Tls13;
                    default:
                        return System.Security.Authentication.SslProtocols.None;
                }
            }
            set
            {
                // Exact matches only: a combined value such as Tls12 | Tls13, or any older
                // protocol, collapses to None rather than to the lowest listed version.
                switch (value)
                {
                    case System.Security.Authentication.SslProtocols.Tls12:
                        Tls = MqttTlsVersion.Tls12;
                        break;
                    case System.Security.Authentication.SslProtocols.Tls13:
                        Tls = MqttTlsVersion.Tls13;
                        break;
                    default:
                        Tls = MqttTlsVersion.None;
                        break;
                }
            }
        }

        /// <summary>
        /// use MQTT v5 (if not checked use MQTT v3.1.1)
        /// </summary>
        public bool UseV5 { get; set; }

        /// <summary>
        /// use topic aliases for smaller message length
        /// </summary>
        public bool UseAlias { get; set; }

        /// <summary>
        /// Maximum limit of unacknowledged publish requests broker may send.
        /// </summary>
        public ushort ReceiveMaximum { get; set; }

        /// <summary>
        /// Default quality of service for the communication with the broker
        /// </summary>
        public Qos QoS { get; set; }

        /// <summary>
        /// Certificate thumbprint for authentication via certificate
        /// (same format as used in qualeliaAnalyzer-SQL connection editor => no spaces, hexadecimal)
        /// </summary>
        public string LoginCertThumbprint { get; set; }

        /// <summary>
        /// Together with AuthenticationByCertificate this encodes LoginMode;
        /// AuthenticationByCertificate is ignored while this is false.
        /// </summary>
        public bool UseAuthentication { get; set; }
        /// <summary>
        /// Use certificate based authentication instead of username/password
        /// </summary>
        public bool AuthenticationByCertificate { get; set; }

        /// <summary>
        /// Mode None leaves both flags false, Password sets only UseAuthentication, Certificate
        /// sets both; the getter gives no meaning to the certificate flag alone.
        /// </summary>
        public LoginMode AuthenticationMode
        {
            get
            {
                if (UseAuthentication)
                {
                    if (AuthenticationByCertificate)
                        return LoginMode.Certificate;
                    else
                        return LoginMode.Password;
                }
                return LoginMode.None;
            }
            set
            {
                UseAuthentication = value != LoginMode.None;
                AuthenticationByCertificate = value == LoginMode.Certificate;
            }
        }

        //Advanced

        /// <summary>
        /// Connection should remain alive when disconnected
        /// </summary>
        public bool PersistentSession { get; set; }

        /// <summary>
        /// How long the connection should be held while not alive
        /// </summary>
        public uint SessionExpiryInterval { get; set; }

        /// <summary>
        /// Ignore server IPv6 Address for connection
        /// </summary>
        public bool ForceIpV4 { get; set; }

        //Login data
        /// <summary>
        /// Username for username/password authentication
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// Password for username/password authentication
        /// </summary>
        public string Password { get; set; }

        //Last Will *******************************

        /// <summary>
        /// Last will message should be sent
        /// </summary>
        public bool LastWillEnable { get; set; }

        /// <summary>
        /// Last will message retain flag
        /// </summary>
        public bool LastWillRetain { get; set; }

        /// <summary>
        /// Last will message QoS
        /// </summary>
        public Qos LastWillQoS { get; set; }

        /// <summary>
        /// Last will topic
        /// </summary>
        public string LastWillTopic { get; set; }

        /// <summary>
        /// Last will message
        /// </summary>
        public string LastWillMessage { get; set; }

        /// <summary>
        /// Delay (after ungraceful disconnect) - until message gets published
        /// </summary>
        public uint LastWillDelayInterval { get; set; }

        /// <summary>
        /// Time until message expires
        /// </summary>
        public uint LastWillExpiryInterval { get; set; }

        /// <summary>
        /// Explicit payload override; it is not written to XML, not copied and not compared, so it
        /// lives only in this instance.
        /// </summary>
        private byte[] lastWillMessageBytes;
        /// <summary>
        /// Optional byte array for message content. Takes precedence over string-based message content if not null
        /// </summary>
        public byte[] LastWillMessageBytes
        {
            get
            {
                // A non-null array wins even when empty, so an empty array suppresses the string
                // message.
                if (lastWillMessageBytes != null)
                    return lastWillMessageBytes;
                // Empty or null string yields null rather than an empty array, meaning no payload
                // at all.
                if (!string.IsNullOrEmpty(LastWillMessage))
                    return Encoding.UTF8.GetBytes(LastWillMessage);
                else
                    return null;
            }
            set
            {
                lastWillMessageBytes = value;
            }
        }


        //Send Data ************************

        /// <summary>
        /// A message should be sent on connect/disconnect
        /// </summary>
        public bool ConnectMessageEnable { get; set; }

        /// <summary>
        /// use retain flag on these messages
        /// </summary>
        public bool ConnectMessageRetain { get; set; }

        /// <summary>
        /// QoS level of these messages
        /// </summary>
        public Qos ConnectMessageQoS { get; set; }

        /// <summary>
        /// Topic used for these messages
        /// </summary>
        public string ConnectMessageTopic { get; set; }

        /// <summary>
        /// Message string constant sent on connect 
        /// </summary>
        public string ConnectMessageConnect { get; set; }

        /// <summary>
        /// Message string constant sent on disconnect 
        /// </summary>
        public string ConnectMessageDisconnect { get; set; }


        /// <summary>
        /// Base topic for published variables
        /// </summary>
        public string BasicTopicPath { get; set; }

        /// <summary>
        /// MQTT keep alive, TCP timeout in seconds (client pings if no activity for this time-1s) 
        /// </summary>
        public int KeepAlive { get; set; }

        /// <summary>
        /// timeout in ms for time to wait for response from network card (for sending messages)
        /// </summary>
        public int MsgTimeoutMs { get; set; }


        public static string SanitizeFieldTitle(string fieldTitle)
        {
            // Replaces the MQTT wildcards '+' and '#' and the level separator '/' (plus backslash)
            // so a field title becomes a single topic level, e.g. "a/b+c" becomes "a_b_c". A null
            // title throws.
            return fieldTitle.Replace('+', '_').Replace('#', '_').Replace('\\', '_').Replace('/', '_');
        }

        /// <summary>
        /// Writes one child element per setting under pNode; element names must stay in step with
        /// LoadFromXml. The bFull flag has no effect here.
        /// </summary>
        public void SaveToXml(XmlNode pNode, bool bFull)
        {
            XmlHelper.AddElement(pNode, "BrokerIpAddress", BrokerIpAddress);
            XmlHelper.AddElement(pNode, "BrokerPort", BrokerPort);

            XmlHelper.AddElement(pNode, "ClientId", ClientId);
            XmlHelper.AddElement(pNode, "UseSSL", UseSSL);
            XmlHelper.AddElementEnum(pNode, "TlsVersion", Tls);
            XmlHelper.AddElement(pNode, "UseV5", UseV5);
            XmlHelper.AddElement(pNode, "UseAlias", UseAlias);
            XmlHelper.AddElement(pNode, "ReceiveMaximum", ReceiveMaximum);
            XmlHelper.AddElement(pNode, "PersistentSession", PersistentSession);
            XmlHelper.AddElement(pNode, "SessionExpiryInterval", SessionExpiryInterval);
            XmlHelper.AddElement(pNode, "ForceIpV4", ForceIpV4);
            XmlHelper.AddElement(pNode, "QoS", (int)QoS);
            // The stored element names keep this spelling; changing them would make existing files
            // load defaults.
            XmlHelper.AddElement(pNode, "UseAuthentification", UseAuthentication);
            XmlHelper.AddElement(pNode, "AuthentificationByCertificate", AuthenticationByCertificate);
            XmlHelper.AddElement(pNode, "LoginCertificate", LoginCertThumbprint);

            // User name and password are written through encrypting helpers; LoadFromXml reads
            // them back with the matching crypted loaders.
            XmlHelper.AddElementCryptedUser(pNode, "UserName", UserName);
            XmlHelper.AddElement(pNode, "Password", StaticCrypt.Instance().Encrypt(Password));

            XmlHelper.AddElement(pNode, "LastWillEnable", LastWillEnable);
            XmlHelper.AddElement(pNode, "LastWillRetain", LastWillRetain);
            XmlHelper.AddElement(pNode, "LastWillQoS", (int)LastWillQoS);
            XmlHelper.AddElement(pNode, "LastWillTopic", LastWillTopic);
            XmlHelper.AddElement(pNode, "LastWillMessage", LastWillMessage);
            XmlHelper.AddElement(pNode, "LastWillDelayInterval", LastWillDelayInterval);
            XmlHelper.AddElement(pNode, "LastWillExpiryInterval", LastWillExpiryInterval);

            XmlHelper.AddElement(pNode, "ConnectMessageEnable", ConnectMessageEnable);
            XmlHelper.AddElement(pNode, "ConnectMessageRetain", ConnectMessageRetain);
            XmlHelper.AddElement(pNode, "ConnectMessageQoS", (int)ConnectMessageQoS);
            XmlHelper.AddElement(pNode, "ConnectMessageTopic", ConnectMessageTopic);
            XmlHelper.AddElement(pNode, "ConnectMessageConnect", ConnectMessageConnect);
            XmlHelper.AddElement(pNode, "ConnectMessageDisconnect", ConnectMessageDisconnect);
            XmlHelper.AddElement(pNode, "BasicTopicPath", BasicTopicPath);
            XmlHelper.AddElement(pNode, "KeepAlive", KeepAlive);
            XmlHelper.AddElement(pNode, "MsgTimeoutMs", MsgTimeoutMs);
        }

        /// <summary>
        /// Same element set as the XmlNode overload for stream writing; numeric values are cast to
        /// int or double to reach writer overloads, so the two outputs must stay
        /// element-for-element identical.
        /// </summary>
        public void SaveToXml(System.Xml.XmlWriter pNode, bool bFull)
        {
            XmlHelper.AddElement(pNode, "BrokerIpAddress", BrokerIpAddress);
            XmlHelper.AddElement(pNode, "BrokerPort", BrokerPort);

            XmlHelper.AddElement(pNode, "ClientId", ClientId);
            XmlHelper.AddElement(pNode, "UseSSL", UseSSL);
            XmlHelper.AddElementEnum(pNode, "TlsVersion", Tls);
            XmlHelper.AddElement(pNode, "UseV5", UseV5);
            XmlHelper.AddElement(pNode, "UseAlias", UseAlias);
            XmlHelper.AddElement(pNode, "ReceiveMaximum", (int)ReceiveMaximum);
            XmlHelper.AddElement(pNode, "PersistentSession", PersistentSession);
            // Casting uint to double keeps every uint value exactly, so reloading as UInt32 gives
            // back the same number as long as the text is written without exponent.
            XmlHelper.AddElement(pNode, "SessionExpiryInterval", (double)SessionExpiryInterval);
            XmlHelper.AddElement(pNode, "ForceIpV4", ForceIpV4);
            XmlHelper.AddElement(pNode, "QoS", (int)QoS);
            XmlHelper.AddElement(pNode, "UseAuthentification", UseAuthentication);
            XmlHelper.AddElement(pNode, "AuthentificationByCertificate", AuthenticationByCertificate);
            XmlHelper.AddElement(pNode, "LoginCertificate", LoginCertThumbprint);

            XmlHelper.AddElementCryptedUser(pNode, "UserName", UserName);
            XmlHelper.AddElementCrypted(pNode, "Password", Password);

            XmlHelper.AddElement(pNode, "LastWillEnable", LastWillEnable);
            XmlHelper.AddElement(pNode, "LastWillRetain", LastWillRetain);
            XmlHelper.AddElement(pNode, "LastWillQoS", (int)LastWillQoS);
            XmlHelper.AddElement(pNode, "LastWillTopic", LastWillTopic);
            XmlHelper.AddElement(pNode, "LastWillMessage", LastWillMessage);
            XmlHelper.AddElement(pNode, "LastWillDelayInterval", (double)LastWillDelayInterval);
            XmlHelper.AddElement(pNode, "LastWillExpiryInterval", (double)LastWillExpiryInterval);

            XmlHelper.AddElement(pNode, "ConnectMessageEnable", ConnectMessageEnable);
            XmlHelper.AddElement(pNode, "ConnectMessageRetain", ConnectMessageRetain);
            XmlHelper.AddElement(pNode, "ConnectMessageQoS", (int)ConnectMessageQoS);
            XmlHelper.AddElement(pNode, "ConnectMessageTopic", ConnectMessageTopic);
            XmlHelper.AddElement(pNode, "ConnectMessageConnect", ConnectMessageConnect);
            XmlHelper.AddElement(pNode, "ConnectMessageDisconnect", ConnectMessageDisconnect);
            XmlHelper.AddElement(pNode, "BasicTopicPath", BasicTopicPath);
            XmlHelper.AddElement(pNode, "KeepAlive", KeepAlive);
            XmlHelper.AddElement(pNode, "MsgTimeoutMs", MsgTimeoutMs);
        }


        /// <summary>
        /// Each value keeps its current content when its element is absent, so loading an older
        /// file leaves newer settings at their constructor defaults. Order matters: BrokerIpAddress
        /// must be read before the client id check.
        /// </summary>
        public void LoadFromXml(XmlNode pNode, bool bFull, bool bIsArchiver)
        {
            BrokerIpAddress = XmlHelper.LoadElementString(pNode, "BrokerIpAddress", BrokerIpAddress);
            BrokerPort = XmlHelper.LoadElementInt(pNode, "BrokerPort", BrokerPort);

            ClientId = XmlHelper.LoadElementString(pNode, "ClientId", ClientId);
            // The id is checked per broker address, which is why the broker is loaded first;
            // bIsArchiver selects the id namespace used for the check.
            if (!MqttIdDuplicatesChecker.Instance.IsValidId(BrokerIpAddress, ClientId, bIsArchiver))
                ClientId = MqttIdDuplicatesChecker.Instance.GetDefaultClientId(BrokerIpAddress, bIsArchiver);

            UseSSL = XmlHelper.LoadElementBool(pNode, "UseSSL", UseSSL);
            Tls = XmlHelper.LoadElementEnum(pNode, "TlsVersion", Tls);
            UseV5 = XmlHelper.LoadElementBool(pNode, "UseV5", UseV5);
            UseAlias = XmlHelper.LoadElementBool(pNode, "UseAlias", UseAlias);
            ReceiveMaximum = XmlHelper.LoadElementUInt16(pNode, "ReceiveMaximum", ReceiveMaximum);
            PersistentSession = XmlHelper.LoadElementBool(pNode, "PersistentSession", PersistentSession);
            SessionExpiryInterval = XmlHelper.LoadElementUInt32(pNode, "SessionExpiryInterval", SessionExpiryInterval);
            ForceIpV4 = XmlHelper.LoadElementBool(pNode, "ForceIpV4", ForceIpV4);
            // The integer is cast without range check, so a value outside 0..2 produces an
            // undefined Qos.
            QoS = (Qos)XmlHelper.LoadElementInt(pNode, "QoS", (int)QoS);
            UseAuthentication = XmlHelper.LoadElementBool(pNode, "UseAuthentification", UseAuthentication);
            AuthenticationByCertificate = XmlHelper.LoadElementBool(pNode, "AuthentificationByCertificate", AuthenticationByCertificate);
            LoginCertThumbprint = XmlHelper.LoadElementString(pNode, "LoginCertificate", LoginCertThumbprint);

            UserName = XmlHelper.LoadElementStringCryptedUser(pNode, "UserName", UserName);
            // Needs the same crypt helper that wrote the element; plain text under this name is
            // not distinguished.
            Password = XmlHelper.LoadElementStringCrypted(pNode, "Password", Password);

            LastWillEnable = XmlHelper.LoadElementBool(pNode, "LastWillEnable", LastWillEnable);
            LastWillRetain = XmlHelper.LoadElementBool(pNode, "LastWillRetain", LastWillRetain);
            LastWillQoS = (Qos)XmlHelper.LoadElementInt(pNode, "LastWillQoS", (int)LastWillQoS);
            LastWillTopic = XmlHelper.LoadElementString(pNode, "LastWillTopic", LastWillTopic);
            LastWillMessage = XmlHelper.LoadElementString(pNode, "LastWillMessage", LastWillMessage);
            LastWillDelayInterval = XmlHelper.LoadElementUInt32(pNode, "LastWillDelayInterval", LastWillDelayInterval);
            LastWillExpiryInterval = XmlHelper.LoadElementUInt32(pNode, "LastWillExpiryInterval", LastWillExpiryInterval);

            ConnectMessageEnable = XmlHelper.LoadElementBool(pNode, "ConnectMessageEnable", ConnectMessageEnable);
            ConnectMessageRetain = XmlHelper.LoadElementBool(pNode, "ConnectMessageRetain", ConnectMessageRetain);
            ConnectMessageQoS = (Qos)XmlHelper.LoadElementInt(pNode, "ConnectMessageQoS", (int)ConnectMessageQoS);
            ConnectMessageTopic = XmlHelper.LoadElementString(pNode, "ConnectMessageTopic", ConnectMessageTopic);
            ConnectMessageConnect = XmlHelper.LoadElementString(pNode, "ConnectMessageConnect", ConnectMessageConnect);
            ConnectMessageDisconnect = XmlHelper.LoadElementString(pNode, "ConnectMessageDisconnect", ConnectMessageDisconnect);
            BasicTopicPath = XmlHelper.LoadElementString(pNode, "BasicTopicPath", BasicTopicPath);
            KeepAlive = XmlHelper.LoadElementInt(pNode, "KeepAlive", KeepAlive);
            MsgTimeoutMs = XmlHelper.LoadElementInt(pNode, "MsgTimeoutMs", MsgTimeoutMs);
        }

        /// <summary>
        /// MQTT Basic constructor
        /// </summary>
        /// <param name="displayNode">Node to used for automatic certificate display</param>
        public CMqttConnectorSettings(ICertificateInfoDisplayNode displayNode)
        {
            // Defaults for a fresh connector: plain MQTT on port 1883 against a local broker,
            // v3.1.1, keep alive 60 s, message timeout 3000 ms. ClientId, user name and password
            // stay null until set or loaded.
            BrokerIpAddress = "localhost";
            BrokerPort = 1883;
            UseSSL = false;
            Tls = MqttTlsVersion.Tls12;
            UseV5 = false;
            UseAlias = false;
            // Zero leaves the receive maximum unset, so no limit is requested from the broker.
            ReceiveMaximum = 0;
            KeepAlive = 60;
            MsgTimeoutMs = 3000;
            // Empty rather than null so thumbprint comparisons and the certificate forwarder
            // always see a string.
            LoginCertThumbprint = "";
            this.displayNode = displayNode;
        }

        /// <summary>
        /// Field-by-field copy; reference-typed members are shared, and LastWillMessageBytes is not
        /// taken over.
        /// </summary>
        public CMqttConnectorSettings(CMqttConnectorSettings copyNode)
        {
            this.displayNode = copyNode.displayNode;
            this.BrokerIpAddress = copyNode.BrokerIpAddress;
            this.BrokerPort = copyNode.BrokerPort;
            this.ClientId = copyNode.ClientId;
            this.UseSSL = copyNode.UseSSL;
            this.Tls = copyNode.Tls;
            this.UseV5 = copyNode.UseV5;
            this.UseAlias = copyNode.UseAlias;
            this.ReceiveMaximum = copyNode.ReceiveMaximum;
            this.PersistentSession = copyNode.PersistentSession;
            this.SessionExpiryInterval = copyNode.SessionExpiryInterval;
            this.ForceIpV4 = copyNode.ForceIpV4;
            this.QoS = copyNode.QoS;
            this.UseAuthentication = copyNode.UseAuthentication;
            this.AuthenticationByCertificate = copyNode.AuthenticationByCertificate;
            // Reassigns the two flags just copied above, giving the same result; it does not
            // change the outcome.
            this.AuthenticationMode = copyNode.AuthenticationMode;
            this.LoginCertThumbprint = copyNode.LoginCertThumbprint;
            this.UserName = copyNode.UserName;
            this.Password = copyNode.Password;
            this.LastWillEnable = copyNode.LastWillEnable;
            this.LastWillRetain = copyNode.LastWillRetain;
            this.LastWillQoS = copyNode.LastWillQoS;
            this.LastWillTopic = copyNode.LastWillTopic;
            this.LastWillMessage = copyNode.LastWillMessage;
            this.LastWillDelayInterval = copyNode.LastWillDelayInterval;
            this.LastWillExpiryInterval = copyNode.LastWillExpiryInterval;
            this.ConnectMessageEnable = copyNode.ConnectMessageEnable;
            this.ConnectMessageConnect = copyNode.ConnectMessageConnect;
            this.ConnectMessageDisconnect = copyNode.ConnectMessageDisconnect;
            this.ConnectMessageTopic = copyNode.ConnectMessageTopic;
            this.ConnectMessageQoS = copyNode.ConnectMessageQoS;
            this.ConnectMessageRetain = copyNode.ConnectMessageRetain;
            this.BasicTopicPath = copyNode.BasicTopicPath;
            this.KeepAlive = copyNode.KeepAlive;
            this.MsgTimeoutMs = copyNode.MsgTimeoutMs;
        }

        /// <summary>
        /// Creates an MQTT ClientId based on the given string.
        /// Removes illegal characters and shortens the string to the maximum length.
        /// </summary>
        /// <param name="sourceId">The string from which to generate the ClientId</param>
        /// <returns>Valid ClientId based on sourceId</returns>
        public static string SanitizeId(string sourceId)
        {
            // Keeps only ASCII letters and digits and then cuts to 23 characters, the client id
            // length every MQTT 3.1.1 broker has to accept. Example: "Line-7/Acq_01" becomes
            // "Line7Acq01". A null source throws.
            string clientIdConvert = System.Text.RegularExpressions.Regex.Replace(sourceId, "[^a-zA-Z0-9]", "");

            if (clientIdConvert.Length > 23)
                clientIdConvert = clientIdConvert.Substring(0, 23);

            return clientIdConvert;
        }

        /// <summary>
        /// Checks if the new connector is the same as the old one, eg. if history needs a restart
        /// </summary>
        /// <param name="other">new connector node</param>
        public bool IsSame(CMqttConnectorSettings other)
        {
            // Returns false on the first difference. Credentials are compared only for the active
            // login mode, so changing an unused password or thumbprint does not count as a change.
            if (this.BrokerIpAddress != other.BrokerIpAddress)
                return false;
            if (this.BrokerPort != other.BrokerPort)
                return false;
            if (this.ClientId != other.ClientId)
                return false;
            if (this.UseSSL != other.UseSSL)
                return false;
            if (this.Tls != other.Tls)
                return false;
            if (this.UseV5 != other.UseV5)
                return false;
            if (this.UseAlias != other.UseAlias)
                return false;
            if (this.ReceiveMaximum != other.ReceiveMaximum)
                return false;
            if (this.PersistentSession != other.PersistentSession)
                return false;
            if (this.SessionExpiryInterval != other.SessionExpiryInterval)
                return false;
            if (this.ForceIpV4 != other.ForceIpV4)
                return false;
            if (this.QoS != other.QoS)
                return false;
            if (this.UseAuthentication != other.UseAuthentication)
                return false;
            if (this.AuthenticationByCertificate != other.AuthenticationByCertificate)
                return false;
            if (this.UseAuthentication)
            {
                if (!this.AuthenticationByCertificate)
                {
                    if (this.UserName != other.UserName)
                        return false;
                    if (this.Password != other.Password)
                        return false;
                }
                else if (this.LoginCertThumbprint != other.LoginCertThumbprint)
                    return false;
            }
            if (this.LastWillEnable != other.LastWillEnable)
                return false;
            if (this.LastWillRetain != other.LastWillRetain)
                return false;
            if (this.LastWillQoS != other.LastWillQoS)
                return false;
            if (this.LastWillTopic != other.LastWillTopic)
                return false;
            if (this.LastWillMessage != other.LastWillMessage)
                return false;
            if (this.LastWillDelayInterval != other.LastWillDelayInterval)
                return false;
            if (this.LastWillExpiryInterval != other.LastWillExpiryInterval)
                return false;
            if (this.ConnectMessageEnable != other.ConnectMessageEnable)
                return false;
            if (this.ConnectMessageRetain != other.ConnectMessageRetain)
                return false;
            if (this.ConnectMessageQoS != other.ConnectMessageQoS)
                return false;
            if (this.ConnectMessageTopic != other.ConnectMessageTopic)
                return false;
            if (this.ConnectMessageConnect != other.ConnectMessageConnect)
                return false;
            if (this.ConnectMessageDisconnect != other.ConnectMessageDisconnect)
                return false;
            if (this.BasicTopicPath != other.BasicTopicPath)
                return false;
            if (this.KeepAlive != other.KeepAlive)
                return false;
            if (this.MsgTimeoutMs != other.MsgTimeoutMs)
                return false;
            return true;
        }


        /// <summary>
        /// Not serialized, so a deserialized instance has no display node until built again through
        /// a constructor.
        /// </summary>
        [NonSerialized]
        private readonly ICertificateInfoDisplayNode displayNode;

        /// <summary>
        /// A new forwarder on every read; it reads and writes LoginCertThumbprint directly, so a
        /// thumbprint picked through it is stored in these settings.
        /// </summary>
        public ICertificateInfo LoginCert => new CertificateInfoForwarder(
                () => LoginCertThumbprint,
                          thumbprint => LoginCertThumbprint = thumbprint,
                          CertificateRequirement.CheckPropertyValueObsolete | CertificateRequirement.ShowCertificate | CertificateRequirement.AutomaticExportRestriction,
                          displayNode);

        /// <summary>
        /// Lists all certificates which are relevant to this connector
        /// 
        /// Used to notify the GUI that the relevant certs have been updated
        /// </summary>
        public IEnumerable<ICertificateInfo> GetCertificateInfo()
        {
            // Yields nothing unless certificate login is active, so a stored thumbprint in another
            // mode is not reported.
            if (UseAuthentication && AuthenticationByCertificate)
                yield return LoginCert;
        }
    }
}
