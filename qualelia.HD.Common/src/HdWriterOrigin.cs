/*
 * Identifies the writer behind a configuration by origin id and name, together with the host
 * machine, user, process and a client id. The default constructor reads host and process details
 * from the running environment, and both the second constructor and LoadFromXml start from it.
 * Only name and id are written to XML. Equality looks at host, user, origin id and, unless told to
 * ignore it, the client id.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml;

namespace qualelia.HD.Common
{
    [Serializable, DataContract]
    public class HdWriterOrigin : IEquatable<HdWriterOrigin>
    {
        [DataMember]
        private Guid originId;
        [DataMember]
        private string originName;
        [DataMember]
        private string hostName;
        [DataMember]
        private string hostUserName;
        [DataMember]
        private string processName;
        [DataMember]
        private int processId;
        [DataMember]
        private Guid clientId;

        /// <summary>
        /// Each environment or process lookup that throws is ignored, so construction goes on.
        /// hostName starts empty and stays so if the lookup fails, while the user and process
        /// fields may stay unset.
        /// </summary>
        public HdWriterOrigin()
        {
            hostName = "";
            try
            {
                hostName = Environment.MachineName;
                hostUserName = Environment.UserName;
            }
            catch
            {
            }

            try
            {
                Process process = Process.GetCurrentProcess();
                processName = process.ProcessName;
                processId = process.Id;
            }
            catch
            {
            }
        }

        public HdWriterOrigin(Guid originId, string originName)
            : this()
        {
            clientId = Guid.Empty;

            this.originId = originId;
            this.originName = originName;
        }

        public string Name
        {
            get { return originName; }
            set { originName = value; } 
        }

        public Guid Id
        {
            get { return originId; }
            set { originId = value; }
        }

        public string Host
        {
            get { return hostName; }
            set { hostName = value; }
        }

        public string HostProcess
        {
            get
            {
                // Host PC1, user op and process Writer with id 1234 give "PC1/op/Writer(1234)". An
                // empty user or process name drops that segment, giving for example
                // "PC1/Writer(1234)".
                return hostName
                    + (String.IsNullOrEmpty(hostUserName) ? "" : "/" + hostUserName)
                    + (String.IsNullOrEmpty(processName) ? "" : "/" + processName + "(" + processId.ToString() + ")");
            }
        }

        // client id is not compared in Equals by default
        // because it is used by clients to prevent conflicts inside 1 client
        // after a connection switch, a new clientid is generated, but the connection with the server is to be preserved
        public Guid ClientId
        {
            get { return clientId; }
            set { clientId = value; }
        }

        public bool Equals(HdWriterOrigin other)
        {
            return Equals(other, false);
        }

        /// <summary>
        /// Origin name, process name and process id are not compared, so the same writer seen from
        /// another process still matches.
        /// </summary>
        public bool Equals(HdWriterOrigin other, bool ignoreClientId)
        {
            return other != null
                   && hostName == other.hostName
                   && hostUserName == other.hostUserName
                   && originId == other.originId
                   && (clientId == other.clientId || ignoreClientId);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as HdWriterOrigin);
        }

        /// <summary>
        /// Uses only originId, which Equals always compares, so equal origins share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return originId.GetHashCode();
        }

        public override string ToString()
        {
            return HostProcess + "/" + originName;
        }

        public void SaveToXml(XmlWriter xmlOut, bool outerTag)
        {
            if (outerTag)
                xmlOut.WriteStartElement("WriterOrigin");

            XmlHelper.AddElement(xmlOut, "Name", originName);
            // The id is written in "N" form (32 hex digits, no hyphens); host, user, process and
            // client id are not saved.
            XmlHelper.AddElement(xmlOut, "Id", originId.ToString("N"));

            if (outerTag)
                xmlOut.WriteEndElement();
        }

        public static HdWriterOrigin LoadFromXml(XmlNode xmlIn, bool outerTag)
        {
            if (outerTag)
                xmlIn = xmlIn["WriterOrigin"];

            // Host and process fields come from the machine doing the load, not from the XML, and
            // the client id stays Guid.Empty. A missing Id element also gives Guid.Empty.
            HdWriterOrigin origin = new HdWriterOrigin
                                    {
                                        originName = XmlHelper.LoadElementString(xmlIn, "Name", ""),
                                        originId = new Guid(XmlHelper.LoadElementString(xmlIn, "Id", Guid.Empty.ToString("N")))
                                    };
            return origin;
        }
    }
}
