using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace qualelia.SqlDialect.Configuration
{
    /// <summary>
    /// The connection data of one database: address, database, credentials and reconnect delay.
    /// </summary>
    public interface ISqlDialectConfiguration
    {
        SqlDbType DbType { get; }
        int ConnectionConfigId { get; set; }
        string DbAddress { get; set; }
        string DbName { get; set; }
        string DbUser { get; set; }
        string DbPassword { get; set; }
        int ReconnectDelay { get; set; }

        /// <summary>
        /// A hash of what a connection is opened with: equal hashes need no reconnect.
        /// </summary>
        int GetHashCodeOnConnect();

        /// <summary>
        /// The configuration as XML text; encode turns the password into its stored form.
        /// </summary>
        string SaveToXml(Func<string, string> encode);
        void LoadFromXml(string xml, Func<string, string> decode);
    }

    public class SqlDialectConfiguration : ISqlDialectConfiguration
    {
        public SqlDialectConfiguration(SqlDbType type)
        {
            DbType = type;
            ConnectionConfigId = -1;
            DbAddress = "";
            DbName = "";
            DbUser = "";
            DbPassword = "";
            ReconnectDelay = 10;
        }

        public SqlDbType DbType { get; }
        public int ConnectionConfigId { get; set; }
        public string DbAddress { get; set; }
        public string DbName { get; set; }
        public string DbUser { get; set; }
        public string DbPassword { get; set; }
        public int ReconnectDelay { get; set; }

        public int GetHashCodeOnConnect()
        {
            return (DbType + "|" + DbAddress + "|" + DbName + "|" + DbUser + "|" + DbPassword).GetHashCode();
        }

        internal void Write(XmlWriter w, Func<string, string> encode)
        {
            w.WriteStartElement("SqlConnection");
            w.WriteAttributeString("Type", DbType.DialectName());
            w.WriteAttributeString("Id", ConnectionConfigId.ToString(CultureInfo.InvariantCulture));
            w.WriteElementString("Address", DbAddress);
            w.WriteElementString("Database", DbName);
            w.WriteElementString("User", DbUser);
            w.WriteElementString("Password", encode != null ? encode(DbPassword) : DbPassword);
            w.WriteElementString("ReconnectDelay", ReconnectDelay.ToString(CultureInfo.InvariantCulture));
            w.WriteEndElement();
        }

        internal void Read(XmlNode node, Func<string, string> decode)
        {
            if (int.TryParse(node.Attributes?["Id"]?.Value, out int id))
                ConnectionConfigId = id;
            DbAddress = node["Address"]?.InnerText ?? DbAddress;
            DbName = node["Database"]?.InnerText ?? DbName;
            DbUser = node["User"]?.InnerText ?? DbUser;
            string pass = node["Password"]?.InnerText;
            if (pass != null)
                DbPassword = decode != null ? decode(pass) : pass;
            if (int.TryParse(node["ReconnectDelay"]?.InnerText, out int delay))
                ReconnectDelay = delay;
        }

        internal static string ToText(Action<XmlWriter> write)
        {
            var sw = new StringWriter(CultureInfo.InvariantCulture);
            using (var w = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true }))
                write(w);
            return sw.ToString();
        }

        public string SaveToXml(Func<string, string> encode) => ToText(w => Write(w, encode));

        public void LoadFromXml(string xml, Func<string, string> decode)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            Read(doc.DocumentElement, decode);
        }
    }

    /// <summary>
    /// The database connections a server knows, each with its id.
    /// </summary>
    public class SqlConfigurationCollection : List<ISqlDialectConfiguration>
    {
        public string SaveToXml(Func<string, string> encode, string rootName)
        {
            return SqlDialectConfiguration.ToText(w =>
            {
                w.WriteStartElement(rootName);
                foreach (ISqlDialectConfiguration c in this)
                {
                    var config = c as SqlDialectConfiguration ?? (SqlDialectConfiguration)c.DbType.CreateConfiguration(c.SaveToXml(encode), null);
                    config.Write(w, c is SqlDialectConfiguration ? encode : null);
                }
                w.WriteEndElement();
            });
        }

        public void LoadFromXml(string xml, Func<string, string> decode)
        {
            Clear();
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            foreach (XmlNode node in doc.DocumentElement.SelectNodes("SqlConnection"))
            {
                var config = new SqlDialectConfiguration((node.Attributes?["Type"]?.Value ?? "").FromDialectName());
                config.Read(node, decode);
                Add(config);
            }
        }
    }
}
