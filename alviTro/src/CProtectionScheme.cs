using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using qualelia.Utility;

namespace cytaRio.Shared
{
    /// <summary>
    /// A password protection that protectable elements are bound to. It is stored as a Scheme
    /// element (id, version, name, hash type and the hash of the password) in exports and
    /// configurations.
    /// </summary>
    public class CProtectionScheme
    {
        public CProtectionScheme()
        {
            Identifier = new CProtectionSchemeIdentifier(Guid.NewGuid(), 1);
            Name = string.Empty;
            ProtectionInfo = new CProtectionInfo();
        }

        public CProtectionScheme(string name, byte[] hashedPassword) : this()
        {
            Name = name;
            ProtectionInfo = new CProtectionInfo(ProtectionHashType.SHA256, hashedPassword);
        }

        public CProtectionSchemeIdentifier Identifier { get; private set; }

        public string Name { get; set; }

        public CProtectionInfo ProtectionInfo { get; private set; }

        public XmlElement SaveToXml(XmlDocument d)
        {
            XmlElement e = d.CreateElement("Scheme");
            XmlHelper.AddElement(e, "Id", Identifier.FullId.ToString());
            XmlHelper.AddElement(e, "Version", Identifier.Version);
            XmlHelper.AddElement(e, "Name", Name);
            XmlHelper.AddElement(e, "HashType", (int)ProtectionInfo.HashType);
            XmlHelper.AddElement(e, "Password", Convert.ToBase64String(ProtectionInfo.HashedPassword ?? new byte[0]));
            return e;
        }

        public void LoadFromXml(XmlNode n)
        {
            Guid id;
            if (!Guid.TryParse(XmlHelper.LoadElementString(n, "Id", string.Empty), out id))
                throw new AlviTroException("InvalidIoConfigFile");
            Identifier = new CProtectionSchemeIdentifier(id, XmlHelper.LoadElementInt(n, "Version", 1));
            Name = XmlHelper.LoadElementString(n, "Name", string.Empty);
            ProtectionInfo = new CProtectionInfo((ProtectionHashType)XmlHelper.LoadElementInt(n, "HashType", (int)ProtectionHashType.SHA256),
                Convert.FromBase64String(XmlHelper.LoadElementString(n, "Password", string.Empty)));
        }
    }

    /// <summary>Id and version of a protection scheme.</summary>
    public class CProtectionSchemeIdentifier
    {
        public CProtectionSchemeIdentifier(Guid fullId, int version)
        {
            FullId = fullId;
            Version = version;
        }

        public Guid FullId { get; }

        public int Version { get; }

        public string IdString => FullId.ToString();

        public string GetIdString() { return IdString; }

        public string GetVersionString() { return Version.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// The password part of a scheme: only the hash of the password is kept, and a typed
    /// password is checked by comparing its hash.
    /// </summary>
    public class CProtectionInfo
    {
        public CProtectionInfo() : this(ProtectionHashType.SHA256, null) { }

        public CProtectionInfo(ProtectionHashType hashType, byte[] hashedPassword)
        {
            HashType = hashType;
            HashedPassword = hashedPassword;
        }

        public ProtectionHashType HashType { get; }

        public byte[] HashedPassword { get; }

        /// <summary>True when the given hash equals the stored one; a scheme without a password accepts none.</summary>
        public bool CheckPassword(byte[] hashedPassword)
        {
            if (HashedPassword == null || HashedPassword.Length == 0 || hashedPassword == null
                || hashedPassword.Length != HashedPassword.Length)
                return false;
            int diff = 0;
            for (int i = 0; i < hashedPassword.Length; i++)
                diff |= hashedPassword[i] ^ HashedPassword[i];
            return diff == 0;
        }
    }

    /// <summary>Hashes a typed password for CProtectionInfo.CheckPassword.</summary>
    public class CPasswordHasher
    {
        private readonly ProtectionHashType hashType;

        private CPasswordHasher(ProtectionHashType hashType)
        {
            this.hashType = hashType;
        }

        public static CPasswordHasher GetHasher(ProtectionHashType hashType)
        {
            return new CPasswordHasher(hashType);
        }

        public byte[] HashPassword(string password)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty));
        }
    }
}
