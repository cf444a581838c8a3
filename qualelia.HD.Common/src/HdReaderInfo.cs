/*
 * Describes a connected reader for transfer. Identity and connection data are fixed at
 * construction, while license state and throughput can be updated later. The two rates, disk and
 * buffer, sit in a small serializable struct, and the total throughput is their sum, computed on
 * each read.
 */
using System;
using System.Collections.Generic;

using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    //----------------------------------------------------------------

    [DataContract]
    public struct HdReaderInfoVar
    {
        [DataMember]
        public Bitrate ThroughputDisk;
        [DataMember]
        public Bitrate ThroughputBuffer;
        /// <summary>
        /// The total is computed on each read from the two serialized parts and has no data member
        /// of its own, so it never goes out of step with them.
        /// </summary>
        public Bitrate Throughput { get { return ThroughputDisk + ThroughputBuffer; } }
    }

    //----------------------------------------------------------------

    [DataContract]
    public class HdReaderInfo
    {
        [DataMember]
        string source;
        [DataMember]
        string version;
        [DataMember]
        DateTime stampConnect; // UTC format
        [DataMember]
        string ipAddress;
        [DataMember]
        string ipv4Address;
        [DataMember]
        string username;
        [DataMember]
        string type;
        [DataMember]
        string licenses;
        [DataMember]
        Dictionary<int, bool> acquiredLicenses;
        [DataMember]
        bool licenseFree;
        /// <summary>
        /// This is a struct field, so the ThroughputDisk and ThroughputBuffer setters below change
        /// it in place; both rates start at their default values.
        /// </summary>
        [DataMember]
        HdReaderInfoVar var = new HdReaderInfoVar();

        /// <summary>
        /// Licenses start as an empty string with an empty dictionary and licenseFree false.
        /// stampConnect is expected in UTC because the StampConnect getter converts it to local
        /// time on each read.
        /// </summary>
        public HdReaderInfo(string source, string version, string ipAddress, string ipv4Address, string username, DateTime stampConnect, string type)
        {
            this.source = source;
            this.ipAddress = ipAddress;
            this.ipv4Address = ipv4Address;
            this.stampConnect = stampConnect;
            this.username = username;
            this.version = version;
            this.type = type;
            licenses = "";
            this.acquiredLicenses = new Dictionary<int, bool>();
            licenseFree = false;
        }

        public string Source { get { return source; } }
        public string Version { get { return version; } }
        /// <summary>
        /// A null type or username reads as an empty string. The other string getters return the
        /// stored value unchanged, including null.
        /// </summary>
        public String Type { get { return type ?? ""; } }
        ///<summary> Variable stampConnect is in UTC format, returns a DateTime which is in Local time format </summary>
        public DateTime StampConnect { get { return stampConnect.ToLocalTime(); } }
        public string IpAddress { get { return ipAddress; } }
        public string Ipv4Address { get { return ipv4Address; } }
        public string Username { get { return username ?? ""; } }

        /// <summary>
        /// This gives the same sum as HdReaderInfoVar.Throughput, taken from the stored struct on
        /// each read.
        /// </summary>
        public Bitrate Throughput { get { return var.ThroughputDisk + var.ThroughputBuffer; } }
        public Bitrate ThroughputDisk { get { return var.ThroughputDisk; } set { var.ThroughputDisk = value; } }
        public Bitrate ThroughputBuffer { get { return var.ThroughputBuffer; } set { var.ThroughputBuffer = value; } }
        public string Licenses { get { return licenses; } set { licenses = value; } }
        public Dictionary<int, bool> AcquiredLicenses { get { return acquiredLicenses; } set { acquiredLicenses = value; } }
        public bool LicenseFree { get { return licenseFree; } set { licenseFree = value; } }
    }
}
