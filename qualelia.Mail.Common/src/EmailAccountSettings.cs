/*
 * Holds one mail account's connection, credential and identity settings, and writes them to or
 * reads them from child elements of an XML node. Identity is the GUID alone: Equals and
 * GetHashCode compare only it, and Clone assigns a fresh one, so a clone does not equal its
 * source. SaveToXml writes both the SecurityMode/AuthenticationMethod elements and the legacy
 * SSLRequired/AuthRequired ones. LoadFromXml falls back to the legacy elements only when the newer
 * ones are absent. Username and Password pass through an IMailEncryptor on both save and load.
 */
using System;
using System.Xml;
using qualelia.Utilities;

namespace qualelia.Mail.Common
{
    [Serializable]
    [System.Reflection.Obfuscation]
    public enum EmailProvider
    {
        /// <summary>
        /// MicrosoftOffice365 is an alias sharing value 1, so the two names compare equal and
        /// cannot be told apart once set.
        /// </summary>
        Other = 0,
        MicrosoftExchangeOnline = 1,
        MicrosoftOffice365 = MicrosoftExchangeOnline,
    }

    [Serializable]
    [System.Reflection.Obfuscation]
    public enum EmailConnSecurity
    {
        /// <summary>
        /// These numbers are written to the SecurityMode and SSLRequired elements, so they must
        /// stay stable for stored settings to load as the same mode.
        /// </summary>
        None = 0,
        STARTTLS = 1,
        TLS = 2,
        /// <summary>
        /// Alternate spellings that alias the three modes above; they add no new values.
        /// </summary>
        No = None,
        Starttls = STARTTLS,
        Tls = TLS,
    }

    [Serializable]
    [System.Reflection.Obfuscation]
    public enum EmailAuthMethod
    {
        /// <summary>
        /// Persisted as numbers in AuthenticationMethod and AuthRequired, so the values must stay
        /// stable; Optional is an alias of Auto.
        /// </summary>
        None = 0,
        Auto = 1,
        Required = 2,
        Optional = Auto,
    }

    [Serializable]
    [System.Reflection.Obfuscation]
    public class EmailAccountSettings
    {
        /// <summary>
        /// The constructor uses SmtpDefaultPort as the initial Port.
        /// </summary>
        public const ushort SmtpDefaultPort = 25;
        public const ushort SmtpTLSPort = 465;
        public const ushort SmtpStartTLSPort = 587;

        /// <summary>
        /// Sole identity key for Equals and GetHashCode; changing it while the object is held in a
        /// hash set or dictionary makes it unfindable there.
        /// </summary>
        protected Guid guid;
        protected string accountName;
        private bool enabled;
        protected int timeOut;
        protected int port;
        protected EmailConnSecurity security;
        protected EmailAuthMethod authMethod;
        protected string hostname;
        protected string username;
        protected string password;

        protected EmailProvider provider;
        protected string fullName;
        protected string emailAddress;

        private bool protocolLogging;

        /// <summary>
        /// Fields are assigned directly, so these defaults bypass the setters' clamping and
        /// trimming; the new GUID is later replaced by Clone and by LoadFromXml.
        /// </summary>
        public EmailAccountSettings(string accountName)
        {
            this.guid = Guid.NewGuid();
            this.accountName = accountName;

            enabled = true;
            timeOut = 10000;
            port = SmtpDefaultPort;
            security = EmailConnSecurity.None;
            authMethod = EmailAuthMethod.None;
            hostname = String.Empty;
            username = String.Empty;
            password = String.Empty;
            provider = EmailProvider.Other;
            fullName = String.Empty;
            emailAddress = String.Empty;
            protocolLogging = false;
            CheckCertificateRevocation = true;
        }

        public Guid GUID
        {
            get { return guid; }
            set { guid = value; }
        }

        public string AccountName
        {
            get { return accountName; }
            set { accountName = value; }
        }
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }
        public int TimeOut
        {
            get { return timeOut; }
            // Raised to at least 100 with no upper bound, e.g. 50 becomes 100 and 60000 stays
            // 60000.
            set { timeOut = Math.Max(100, value); }
        }
        public int Port
        {
            get { return port; }
            // Clamped to the TCP port range 1..65535: 0 becomes 1 and 70000 becomes 65535.
            set { port = Math.Max(1, Math.Min(0xFFFF, value)); }
        }
        public EmailConnSecurity SecurityMode
        {
            get { return security; }
            set { security = value; }
        }
        public EmailProvider Provider
        {
            get { return provider; }
            set { provider = value; }
        }
        public EmailAuthMethod AuthenticationMethod
        {
            get { return authMethod; }
            set { authMethod = value; }
        }
        public string Hostname
        {
            get { return hostname; }
            set { hostname = value; }
        }
        public string Username
        {
            get { return username; }
            set { username = value; }
        }
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        public String FullName
        {
            get { return fullName; }
            set { fullName = value; }
        }
        public String EmailAddress
        {
            get { return emailAddress; }
            // Surrounding whitespace is trimmed and null becomes empty, so this setter never
            // stores null.
            set { emailAddress = value?.Trim() ?? ""; }
        }
        public bool ProtocolLogging
        {
            get { return protocolLogging; }
            set { protocolLogging = value; }
        }
        /// <summary>
        /// Set to true by the constructor and persisted like the other flags.
        /// </summary>
        public bool CheckCertificateRevocation { get; set; }

        /// <summary>
        /// Copies every setting through the property setters but gives the copy a new GUID, so
        /// Equals treats it as a different account.
        /// </summary>
        public EmailAccountSettings Clone()
        {
            return new EmailAccountSettings(AccountName)
            {
                GUID = Guid.NewGuid(),
                Enabled = Enabled,
                TimeOut = TimeOut,
                Hostname = Hostname,
                Port = Port,
                SecurityMode = SecurityMode,
                AuthenticationMethod = AuthenticationMethod,
                Username = Username,
                Password = Password,

                Provider = Provider,
                FullName = FullName,
                EmailAddress = EmailAddress,

                ProtocolLogging = ProtocolLogging,
                CheckCertificateRevocation = CheckCertificateRevocation
            };
        }

        /// <summary>
        /// Adds one child element per setting under pParent; the legacy SSLRequired and
        /// AuthRequired forms are written next to the current ones.
        /// </summary>
        public void SaveToXml(XmlNode pParent, IMailEncryptor encryptor)
        {
            XmlHelperWithoutSignalId.AddElement(pParent, "GUID", GUID.ToString());
            XmlHelperWithoutSignalId.AddElement(pParent, "AccountName", AccountName);
            XmlHelperWithoutSignalId.AddElement(pParent, "Enabled", Enabled);
            XmlHelperWithoutSignalId.AddElement(pParent, "TimeOut", TimeOut);
            XmlHelperWithoutSignalId.AddElement(pParent, "Hostname", Hostname);
            XmlHelperWithoutSignalId.AddElement(pParent, "Port", Port);
            // None and STARTTLS keep their numbers and anything else is written as -1; e.g. TLS
            // (2) gives SSLRequired -1 and SecurityMode 2.
            XmlHelperWithoutSignalId.AddElement(pParent, "SSLRequired", (this.SecurityMode == EmailConnSecurity.None || this.SecurityMode == EmailConnSecurity.STARTTLS) ? (Int32)this.SecurityMode : (Int32)(-1));
            XmlHelperWithoutSignalId.AddElement(pParent, "SecurityMode", (Int32)this.SecurityMode);
            // Same scheme: None and Auto keep their numbers, Required (2) is written as -1.
            XmlHelperWithoutSignalId.AddElement(pParent, "AuthRequired", (this.AuthenticationMethod == EmailAuthMethod.Auto || this.AuthenticationMethod == EmailAuthMethod.None) ? (Int32)this.AuthenticationMethod : (Int32)(-1));
            XmlHelperWithoutSignalId.AddElement(pParent, "AuthenticationMethod", (Int32)this.AuthenticationMethod);
            XmlHelperWithoutSignalId.AddElementEnum<EmailProvider>(pParent, "Provider", Provider);
            // Username goes through the encryptor's own element writer, while Password is
            // encrypted here and stored as an ordinary element; LoadFromXml mirrors each path.
            encryptor.AddElementUserCrypted(pParent, "Username", Username);
            XmlHelperWithoutSignalId.AddElement(pParent, "Password", encryptor.Encrypt(Password));
            XmlHelperWithoutSignalId.AddElement(pParent, "FullName", FullName);
            XmlHelperWithoutSignalId.AddElement(pParent, "EmailAddress", EmailAddress);

            XmlHelperWithoutSignalId.AddElement(pParent, "ProtocolLogging", ProtocolLogging);
            XmlHelperWithoutSignalId.AddElement(pParent, "CheckCertificateRevocation", CheckCertificateRevocation);
        }

        /// <summary>
        /// An absent element keeps the current value, so loading into a fresh instance keeps the
        /// constructor defaults; GUID and Enabled do not follow this rule.
        /// </summary>
        public void LoadFromXml(XmlNode pParent, IMailEncryptor encryptor)
        {
            // A null node leaves every setting unchanged.
            if (pParent == null) return;

            // TryParse writes the field directly; an absent or malformed GUID ends as Guid.Empty,
            // not the constructor's new GUID.
            if (!Guid.TryParse(XmlHelperWithoutSignalId.LoadElementString(pParent, "GUID", ""), out guid)) GUID = Guid.Empty;
            AccountName = XmlHelperWithoutSignalId.LoadElementString(pParent, "AccountName", this.accountName);
            // An absent element gives true, not the current value.
            Enabled = XmlHelperWithoutSignalId.LoadElementBool(pParent, "Enabled", true);
            TimeOut = XmlHelperWithoutSignalId.LoadElementInt(pParent, "TimeOut", this.timeOut);
            Hostname = XmlHelperWithoutSignalId.LoadElementString(pParent, "Hostname", this.hostname);
            // Goes through the Port setter, so a stored out-of-range number is clamped.
            Port = XmlHelperWithoutSignalId.LoadElementInt(pParent, "Port", this.port);
            {
                // -999 marks "element absent", so only then is the legacy SSLRequired value used;
                // a legacy -1 stands for TLS.
                var iSecurity = XmlHelperWithoutSignalId.LoadElementInt(pParent, "SecurityMode", -999);
                if (iSecurity == -999)
                    iSecurity = XmlHelperWithoutSignalId.LoadElementInt(pParent, "SSLRequired", (Int32)this.security);
                // Trace: with no SecurityMode element and SSLRequired -1, iSecurity goes -999,
                // then -1, then TLS (2).
                if (iSecurity == -1)
                    iSecurity = (Int32)EmailConnSecurity.TLS;
                // The cast accepts any integer, so a stored number outside the enum, e.g. 7,
                // becomes an EmailConnSecurity value with no name.
                SecurityMode = (EmailConnSecurity)iSecurity;
            }
            {
                // Same fallback as SecurityMode: AuthRequired is read only when
                // AuthenticationMethod is absent; a legacy -1 stands for Required.
                var iAuthMethod = XmlHelperWithoutSignalId.LoadElementInt(pParent, "AuthenticationMethod", -999);
                if (iAuthMethod == -999)
                    iAuthMethod = XmlHelperWithoutSignalId.LoadElementInt(pParent, "AuthRequired", (Int32)this.AuthenticationMethod);
                // Trace: with no AuthenticationMethod element and AuthRequired -1, the value
                // becomes Required (2).
                if (iAuthMethod == -1)
                    iAuthMethod = (Int32)EmailAuthMethod.Required;
                AuthenticationMethod = (EmailAuthMethod)iAuthMethod;
            }
            Provider = XmlHelperWithoutSignalId.LoadElementEnum<EmailProvider>(pParent, "Provider", Provider);
            Username = encryptor.LoadElementUserCrypted(pParent, "Username", this.username);
            // The fallback is the encrypted current password, so an absent element goes through
            // the same Decrypt call as a stored one.
            Password = encryptor.Decrypt(XmlHelperWithoutSignalId.LoadElementString(pParent, "Password", encryptor.Encrypt(this.password)));
            FullName = XmlHelperWithoutSignalId.LoadElementString(pParent, "FullName", this.fullName);
            EmailAddress = XmlHelperWithoutSignalId.LoadElementString(pParent, "EmailAddress", this.emailAddress);

            ProtocolLogging = XmlHelperWithoutSignalId.LoadElementBool(pParent, "ProtocolLogging", this.protocolLogging);
            CheckCertificateRevocation = XmlHelperWithoutSignalId.LoadElementBool(pParent, "CheckCertificateRevocation", this.CheckCertificateRevocation);
        }

        public override int GetHashCode()
        {
            // Hash and equality both depend only on the GUID, which keeps them consistent.
            return GUID.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            EmailAccountSettings cfg = obj as EmailAccountSettings;
            if (cfg == null) return false;
            return this.GUID == cfg.GUID;
        }

        public override string ToString()
        {
            // Returns the account name, which is null if the constructor received null.
            return this.accountName;
        }
    }
}
