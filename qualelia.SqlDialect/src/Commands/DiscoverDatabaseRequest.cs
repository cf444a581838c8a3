using System.Runtime.Serialization;

namespace qualelia.SqlDialect.Commands
{
    /// <summary>
    /// Asks a server to look into a database: the dialect and the connection XML (with its
    /// password in stored form).
    /// </summary>
    [DataContract]
    public class DiscoverDatabaseRequest
    {
        [DataMember]
        public string DialectName { get; set; }
        [DataMember]
        public string ConnectionData { get; set; }
    }
}
