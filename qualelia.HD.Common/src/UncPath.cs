/*
 * Value types that describe where history data lives and how to reach it: a directory path with
 * user and password, a store identified by host, port and name, a time-period store nested under
 * such a store, and a connection adding credentials to a store id. All support data contract
 * serialization and value equality. The three store types also round-trip through XML.
 * HdTimePeriodStoreId and HdStoreConnection each hold an HdStoreId and write its elements inline,
 * without a wrapper tag.
 */
using qualelia.HD.Core;
using System;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class UncPath : IEquatable<UncPath>
    {
        /// <summary>
        /// The contract names Dir, User and Pass are fixed here, so renaming a field does not
        /// change serialized data.
        /// </summary>
        [DataMember(Name = "Dir")]
        private string dir;

        [DataMember(Name = "User")]
        private string user;

        [DataMember(Name = "Pass")]
        private string pass;

        /// <summary>
        /// User and Pass start empty, while dir is stored exactly as given.
        /// </summary>
        public UncPath(string dir)
        {
            this.Dir = dir;
            this.User = string.Empty;
            this.Pass = string.Empty;
        }

        /// <summary>
        /// A null copy produces a path with empty dir, user and password. Otherwise the three
        /// strings are copied into a new object.
        /// </summary>
        public UncPath(UncPath copy)
        {
            if (copy == null)
            {
                copy = new UncPath(string.Empty);
            }
            this.Dir = copy.Dir;
            this.User = copy.User;
            this.Pass = copy.Pass;
        }

        public UncPath(string dir, string user, string pass)
        {
            this.Dir = dir;
            this.User = user;
            this.Pass = pass;
        }

        public string Dir { get => this.dir;
            set { this.dir = value; }
        }
        /// <summary>
        /// Through these setters User and Pass never hold null: a null becomes an empty string.
        /// </summary>
        public string User { get => this.user; set { this.user = value ?? string.Empty; } }
        public string Pass { get => this.pass; set { this.pass = value ?? string.Empty; } }
        /// <summary>
        /// True only when Dir starts with two backslashes; for example, \\server\share gives true
        /// and D:\data gives false.
        /// </summary>
        public bool IsUncPath { get => this.dir.StartsWith(@"\\"); }

        /// <summary>
        /// Lower-cases Dir and User in place and turns null into empty. Pass is left as is, so
        /// lowered paths still compare passwords exactly.
        /// </summary>
        public void ToLowerInvariant()
        {
            this.dir = this.dir?.ToLowerInvariant() ?? string.Empty;
            this.user = this.user?.ToLowerInvariant() ?? string.Empty;
        }

        /// <summary>
        /// Builds a new UncPath from the raw fields. Strings are immutable, so the clone and the
        /// original can then be changed independently.
        /// </summary>
        public UncPath Clone()
        {
            return new UncPath(this.dir, this.user, this.pass);
        }

        public bool Equals(UncPath other)
        {
            return this.Equals(other, false);
        }

        /// <summary>
        /// Dir and User must match, with null on this side treated as empty. With passwordEncrypted
        /// false, passwords are compared as stored text. With it true, both passwords are first run
        /// through the helper's decode method, so two different stored forms of the same password
        /// count as equal.
        /// </summary>
        public bool Equals(UncPath other, bool passwordEncrypted)
        {
            if (other == null)
            {
                return false;
            }

            // string.Equals here is ordinal and case-sensitive, so call ToLowerInvariant on both
            // sides first for a case-insensitive match of Dir and User.
            if (!(this.Dir ?? string.Empty).Equals(other.Dir) ||
                !(this.User ?? string.Empty).Equals(other.User))
            {
                return false;
            }

            if (!passwordEncrypted && !(this.Pass ?? string.Empty).Equals(other.Pass))
            {
                return false;
            }

            if (passwordEncrypted)
            {
                string passDecrypted1 = ObfuscateHelper.Deobfuscate(this.Pass);
                string passDecrypted2 = ObfuscateHelper.Deobfuscate(other.Pass);
                if (!passDecrypted1.Equals(passDecrypted2))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Sums the Dir and User hashes and leaves Pass out, so paths differing only by
            // password share a hash. This stays consistent with both Equals variants.
            return this.Dir.GetHashCode() + this.User.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as UncPath);
        }

        /// <summary>
        /// Null-aware equality: two nulls are equal. Casting to object avoids re-entering this
        /// operator. Non-null pairs go through Equals(UncPath), which compares passwords as stored
        /// text.
        /// </summary>
        public static bool operator ==(UncPath a, UncPath b)
        {
            if (((object)a == null))
            {
                return ((object)b == null);
            }
            return a.Equals(b);
        }

        public static bool operator !=(UncPath a, UncPath b)
        {
            return !(a == b);
        }
    }



    /// <summary>
    /// Identifies a store by host, port and name. Its text form is host:port/name, as produced by
    /// ToString and read by FromString.
    /// </summary>
    [Serializable]
    [DataContract]
    public class HdStoreId : IEquatable<HdStoreId>
    {
        [DataMember]
        private int serverPort;
        [DataMember]
        private string storeName;
        [DataMember]
        private string serverHost;

        /// <summary>
        /// Port -1 marks the empty id. The checked constructor rejects negative ports, so only this
        /// constructor, the setters and the copy constructor can produce it.
        /// </summary>
        public HdStoreId()
        {
            storeName = string.Empty;
            serverHost = string.Empty;
            serverPort = -1;
        }

        /// <summary>
        /// The host is upper-cased, so ids differing only in host letter case compare equal; the
        /// store name keeps its case. Port 0 is accepted.
        /// </summary>
        public HdStoreId(string serverHost, int serverPort, string storeName)
        {
            if (serverPort < 0)
                throw new ArgumentException("server port must be greater than zero");
            this.serverPort = serverPort;
            this.storeName = storeName ?? string.Empty;
            this.serverHost = serverHost?.ToUpper() ?? string.Empty;
        }

        public HdStoreId(HdStoreId copy)
        {
            serverPort = copy.serverPort;
            storeName = copy.storeName;
            serverHost = copy.serverHost;
        }

        /// <summary>
        /// Splits on the first colon and the first slash; for example, "srv:5000/Main" gives host
        /// SRV, port 5000, store Main. Returns Empty when the colon is missing, when the slash is
        /// missing or at index 0, or when the text between them is not a non-negative integer, as
        /// in "srv:abc/Main".
        /// </summary>
        public static HdStoreId FromString(string hdStoreId)
        {
            int indexServerSeparator = hdStoreId.IndexOf(":");
            int indexStoreSeparator = hdStoreId.IndexOf("/");
            if (indexServerSeparator >= 0 && indexStoreSeparator > 0)
            {
                string serverHost = hdStoreId.Substring(0, indexServerSeparator);
                // Everything after the first slash becomes the store name, so "h:1/a/b" yields
                // store a/b.
                string storename = hdStoreId.Substring(indexStoreSeparator + 1);
                int serverPort;
                if (!int.TryParse(hdStoreId.Substring(indexServerSeparator + 1, indexStoreSeparator - indexServerSeparator - 1), out serverPort) || serverPort < 0)
                    return Empty;
                return new HdStoreId(serverHost, serverPort, storename);
            }
            return Empty;
        }

        /// <summary>
        /// Builds a new instance on each access, so a caller changing it does not affect other
        /// empty ids.
        /// </summary>
        public static HdStoreId Empty
        { get { return new HdStoreId(); } }
        public string StoreName { get { return storeName; } set { storeName = value; } }
        public string ServerHost { get { return serverHost; } set { serverHost = value; } }
        public int ServerPort { get { return serverPort; } set { serverPort = value; } }

        public override string ToString()
        {
            return serverHost + ":" + serverPort.ToString() + "/" + storeName;
        }

        public override int GetHashCode()
        {
            // Uses the same three fields as Equals, so equal ids share a hash.
            return (serverHost + storeName).GetHashCode() + serverPort;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as HdStoreId);
        }

        public bool Equals(HdStoreId other)
        {
            // Strings compare with ==, which is ordinal and case-sensitive. The checked
            // constructor upper-cases the host, but the ServerHost setter stores it as given.
            return other != null && other.serverHost == serverHost
                && other.storeName == storeName
                && other.serverPort == serverPort;
        }

        public void SaveToXml(System.Xml.XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
            {
                xmlOut.WriteStartElement("StoreId");
            }
            XmlHelper.AddElement(xmlOut, "Name", storeName);
            XmlHelper.AddElement(xmlOut, "ServerHost", serverHost);
            XmlHelper.AddElement(xmlOut, "ServerPort", serverPort);
            if (outerTag)
            {
                xmlOut.WriteEndElement();
            }
        }

        /// <summary>
        /// ServerPort is read with 0 as the fallback. The values then pass through the checked
        /// constructor, so the host is upper-cased again and a negative stored port throws
        /// ArgumentException.
        /// </summary>
        public static HdStoreId LoadFromXml(System.Xml.XmlNode xmlIn, bool outerTag)
        {
            if (outerTag)
            {
                xmlIn = xmlIn["StoreId"];
            }
            string storeName = XmlHelper.LoadElementString(xmlIn, "Name", string.Empty);
            int port = XmlHelper.LoadElementInt(xmlIn, "ServerPort", 0);
            string host = XmlHelper.LoadElementString(xmlIn, "ServerHost", string.Empty);
            return new HdStoreId(host, port, storeName);
        }
    }

    /// <summary>
    /// Names a time-period store inside a parent store. Its text form appends /timePeriodStoreName
    /// to the parent's host:port/name.
    /// </summary>
    [Serializable]
    [DataContract]
    public class HdTimePeriodStoreId : IEquatable<HdTimePeriodStoreId>
    {
        [DataMember]
        private HdStoreId hdStoreId;
        [DataMember]
        private string timePeriodStoreName;

        public HdTimePeriodStoreId()
        {
            hdStoreId = new HdStoreId();
            timePeriodStoreName = string.Empty;
        }

        /// <summary>
        /// Keeps the given parent instance rather than copying it, so changes made through the
        /// setters below appear in every holder of that instance.
        /// </summary>
        public HdTimePeriodStoreId(string timePeriodStoreName, HdStoreId parentHdStore)
        {
            this.timePeriodStoreName = timePeriodStoreName;
            this.hdStoreId = parentHdStore;
        }

        /// <summary>
        /// The copy shares the source's HdStoreId instance, so setting StoreName, ServerHost or
        /// ServerPort on either one changes both.
        /// </summary>
        public HdTimePeriodStoreId(HdTimePeriodStoreId copy)
        {
            timePeriodStoreName = copy.timePeriodStoreName;
            hdStoreId = copy.hdStoreId;
        }

        public string StoreName { get { return hdStoreId.StoreName; } set { hdStoreId.StoreName = value; } }
        public string ServerHost { get { return hdStoreId.ServerHost; } set { hdStoreId.ServerHost = value; } }
        public int ServerPort { get { return hdStoreId.ServerPort; } set { hdStoreId.ServerPort = value; } }
        public string TimePeriodStoreName { get { return timePeriodStoreName; } set { timePeriodStoreName = value; } }
        public HdStoreId HdStoreId { get { return hdStoreId; } set { hdStoreId = value; } }

        public override string ToString()
        {
            return hdStoreId.ServerHost + ":" + hdStoreId.ServerPort.ToString() + "/" + hdStoreId.StoreName + "/" + timePeriodStoreName;
        }

        public override int GetHashCode()
        {
            return (hdStoreId.ServerHost + hdStoreId.StoreName + timePeriodStoreName).GetHashCode() + hdStoreId.ServerPort;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as HdTimePeriodStoreId);
        }

        public bool Equals(HdTimePeriodStoreId other)
        {
            // Host, port and store name are compared by HdStoreId.Equals; the period name is then
            // compared ordinally and case-sensitively.
            return other != null && other.hdStoreId.Equals(hdStoreId) && other.TimePeriodStoreName.Equals(timePeriodStoreName);
        }

        public void SaveToXml(System.Xml.XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
            {
                xmlOut.WriteStartElement("TimePeriodStoreId");
            }
            // The parent store's elements are written inline with no StoreId wrapper, matching
            // LoadFromXml, which reads them from the same node.
            HdStoreId.SaveToXml(xmlOut, false);
            XmlHelper.AddElement(xmlOut, "TpStoreName", timePeriodStoreName);
            if (outerTag)
            {
                xmlOut.WriteEndElement();
            }
        }

        public static HdTimePeriodStoreId LoadFromXml(System.Xml.XmlNode xmlIn, bool outerTag)
        {
            if (outerTag)
            {
                xmlIn = xmlIn["TimePeriodStoreId"];
            }
            HdStoreId hdStoreId = HdStoreId.LoadFromXml(xmlIn, false);
            string timePeriodStoreName = XmlHelper.LoadElementString(xmlIn, "TpStoreName", string.Empty);
            return new HdTimePeriodStoreId(timePeriodStoreName, hdStoreId);
        }
    }

    /// <summary>
    /// Pairs a store id with a user name and password. Equality includes the credentials, but the
    /// hash uses only the store id, which keeps equal connections on equal hashes.
    /// </summary>
    [Serializable]
    [DataContract]
    public class HdStoreConnection : IEquatable<HdStoreConnection>
    {
        [DataMember]
        private HdStoreId hdStoreId;
        [DataMember]
        private string userName;
        [DataMember]
        private string password;

        private HdStoreConnection()
        {
            hdStoreId = HdStoreId.Empty;
            userName = string.Empty;
            password = string.Empty;
        }

        /// <summary>
        /// Builds its own HdStoreId through the checked constructor, so a negative port throws
        /// ArgumentException and the host is upper-cased.
        /// </summary>
        public HdStoreConnection(string serverHost, int serverPort, string storeName, string userName, string password)
        {
            this.hdStoreId = new HdStoreId(serverHost, serverPort, storeName);
            this.userName = userName;
            this.password = password;
        }

        /// <summary>
        /// Keeps the given HdStoreId instance without copying it.
        /// </summary>
        public HdStoreConnection(HdStoreId hdStoreId, string userName, string password)
        {
            this.hdStoreId = hdStoreId;
            this.userName = userName;
            this.password = password;
        }

        /// <summary>
        /// Shares the source's HdStoreId instance rather than copying it.
        /// </summary>
        public HdStoreConnection(HdStoreConnection copy)
        {
            this.hdStoreId = copy.hdStoreId;
            userName = copy.userName;
            password = copy.password;
        }

        public string UserName { get { return userName; } set { userName = value; } }
        public string Password { get { return password; } set { password = value; } }
        public HdStoreId HdStoreId { get { return hdStoreId; } }

        public override string ToString()
        {
            return hdStoreId.ToString();
        }

        public override int GetHashCode()
        {
            return hdStoreId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as HdStoreConnection);
        }

        public bool Equals(HdStoreConnection other)
        {
            return other != null && hdStoreId.Equals(other.HdStoreId) && other.userName == userName && other.password == password;
        }

        /// <summary>
        /// Store id elements are written inline, followed by HDUserName and HDPassword exactly as
        /// held. LoadFromXml reads the same names from the same node.
        /// </summary>
        public void SaveToXml(System.Xml.XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
            {
                xmlOut.WriteStartElement("StoreConnection");
            }
            hdStoreId.SaveToXml(xmlOut, false);
            XmlHelper.AddElement(xmlOut, "HDUserName", userName);
            XmlHelper.AddElement(xmlOut, "HDPassword", password);
            if (outerTag)
            {
                xmlOut.WriteEndElement();
            }
        }

        /// <summary>
        /// Both credentials are read with empty-string fallbacks, and the store id goes through
        /// HdStoreId.LoadFromXml without a wrapper tag.
        /// </summary>
        public static HdStoreConnection LoadFromXml(System.Xml.XmlNode xmlIn, bool outerTag)
        {
            if (outerTag)
            {
                xmlIn = xmlIn["StoreConnection"];
            }
            HdStoreId storeid = HdStoreId.LoadFromXml(xmlIn, false);
            string userName = XmlHelper.LoadElementString(xmlIn, "HDUserName", string.Empty);
            string password = XmlHelper.LoadElementString(xmlIn, "HDPassword", string.Empty);
            return new HdStoreConnection(storeid, userName, password);
        }
    }
}
