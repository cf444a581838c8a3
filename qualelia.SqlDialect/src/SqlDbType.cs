using System;
using System.Linq;
using qualelia.SqlDialect.Configuration;

namespace qualelia.SqlDialect
{
    /// <summary>
    /// The database systems a connection can talk to. Postgres/PostgreSql and SAPHana/Hana are
    /// the names of the native and of the generic provider of the same system.
    /// </summary>
    public enum SqlDbType
    {
        Unknown = 0,
        SqlServer = 1,
        MySql = 2,
        Oracle = 3,
        Postgres = 4,
        SAPHana = 5,
        Hana = 6,
        OleDb = 7,
        Odbc = 8,
        SqlClient = 9,
        PostgreSql = 10,
    }

    /// <summary>
    /// Column data types, numbered as the acquisition data types (qualelia.DataType), so that
    /// the two convert by cast.
    /// </summary>
    public enum DbDataType
    {
        dtBool = 0,
        dtInt16 = 1,
        dtFloat = 2,
        dtUInt32 = 3,
        dtByte = 4,
        dtUInt16 = 5,
        dtInt32 = 6,
        dtDouble = 15,
        dtString = 25,
        dtSInt8 = 27,
        dtWString = 30,
        dtInt64 = 32,
    }

    public static class SqlDbTypeExtensions
    {
        /// <summary>
        /// A new connection configuration of this type with its defaults.
        /// </summary>
        public static ISqlDialectConfiguration CreateConfiguration(this SqlDbType type)
        {
            return new SqlDialectConfiguration(type);
        }

        /// <summary>
        /// A configuration of this type loaded from the XML SaveToXml wrote; decode turns stored
        /// passwords back into plain text.
        /// </summary>
        public static ISqlDialectConfiguration CreateConfiguration(this SqlDbType type, string xml, Func<string, string> decode)
        {
            var config = new SqlDialectConfiguration(type);
            config.LoadFromXml(xml, decode);
            return config;
        }

        public static string DialectName(this SqlDbType type) => type.ToString();

        public static SqlDbType FromDialectName(this string name)
        {
            return Enum.GetValues(typeof(SqlDbType)).Cast<SqlDbType>()
                .FirstOrDefault(t => string.Equals(t.ToString(), name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
