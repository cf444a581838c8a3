using System;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Runtime.Serialization;
using System.Net;

namespace qualelia.HD.Common
{
    /// <summary>
    /// use as elements in HdSACConfig.Filters this describes filters to reject or let through incoming connections
    /// </summary>
    [DataContract]
    public class SACFilter : IEquatable<SACFilter>
    {
        public SACFilter()
        {
            Name = string.Empty;
            From = IPAddress.Parse("192.168.0.1");
            To = IPAddress.Parse("192.168.0.100");
            Type = SACFilterType.Allow;
            ClientNamePattern = "*";
        }

        [DataMember]
        public string Name;

        /// <summary>
        /// Addresses are stored as strings for the data contract. From and To parse on every read,
        /// so an invalid stored string throws there.
        /// </summary>
        [DataMember]
        private string from;
        public IPAddress From
        {
            get { return IPAddress.Parse(from); }
            set { from = value.ToString(); }
        }

        [DataMember]
        private string to;
        public IPAddress To
        {
            get { return IPAddress.Parse(to); }
            set { to = value.ToString(); }
        }

        [DataMember] 
        public SACFilterType Type;

        /// <summary>
        /// name of the client who wants to connect (e.g. "pda", "configurator", "query", "access")
        /// This may contain wildcards ("*") for matching any characters
        ///  e.g. "pda/access" or "*" or "access/*"...
        /// </summary>
        [DataMember] 
        public string ClientNamePattern;

        public void SaveToXml(XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "Name", Name);
            XmlHelper.AddElement(xmlOut, "From", From.ToString());
            XmlHelper.AddElement(xmlOut, "To", To.ToString());
            XmlHelper.AddElement(xmlOut, "ClientNamePattern", ClientNamePattern);
            XmlHelper.AddElement(xmlOut, "Type", (int)Type);            
        }

        public void LoadFromXml(XmlNode node)
        {
            Name = XmlHelper.LoadElementString(node, "Name", Name);
            IPAddress ip;
            // A missing or unparsable address keeps the current value.
            if (IPAddress.TryParse(XmlHelper.LoadElementString(node, "From", From.ToString()), out ip) )
                From = ip;
            if (IPAddress.TryParse(XmlHelper.LoadElementString(node, "To", To.ToString()), out ip))
                To = ip;
            // Unlike the other fields, a missing pattern resets to "*" and a missing Type to 0,
            // instead of keeping the current value.
            ClientNamePattern = XmlHelper.LoadElementString(node, "ClientNamePattern", "*");
            Type = (SACFilterType)XmlHelper.LoadElementInt(node, "Type", 0);
        }

        public bool Equals(SACFilter other)
        {
            if (other == null)
                return false;
            // Addresses compare as parsed IPAddress values, not as stored text.
            return ClientNamePattern.Equals(other.ClientNamePattern) &&
                   From.Equals(other.From) &&
                   Name.Equals(other.Name) &&
                   To.Equals(other.To) &&
                   Type.Equals(other.Type);
        }

        /// <summary>
        /// clone this object, this does not add the filter to the server
        /// </summary>
        /// <returns></returns>
        public SACFilter Clone()
        {
            // Copies the stored strings directly, without parsing them.
            return new SACFilter()
            {
                Name = this.Name,
                ClientNamePattern = this.ClientNamePattern,
                from = this.from,
                to = this.to,
                Type = this.Type,
            };
        }
    }
}
