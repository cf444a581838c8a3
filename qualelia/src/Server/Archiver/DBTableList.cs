using qualelia.SqlDialect;
using System;
using System.Collections.Generic;

namespace qualelia.Server.Archiver
{
    /// <summary>
    /// Argument class to ask the csharp archiver to connect
    /// to a database or to retrieve a table layout
    /// </summary>
    [Serializable]
    public class DBConnectArgs
    {
        /// <summary>
        /// Type of SQL provider whose connection string follows.
        /// </summary>
        public SqlDbType DbType;
        public string ConnectionString;
    }

    /// <summary>
    /// returns all tables (and potentially an error string)
    /// </summary>
    [Serializable]
    public class DBTablesList
    {
        public string ErrorMessage;
        public List<string> TableNames;

        // the server version on ReadTableNames
        public string ServerVersion;

        /// <summary>
        /// A successful result starts with an empty table list.
        /// </summary>
        public DBTablesList()
        {
            TableNames = new List<string>();
        }

        /// <summary>
        /// On an error TableNames stays null, so callers have to check ErrorMessage before using
        /// it.
        /// </summary>
        public DBTablesList(string error)
        {
            ErrorMessage = error;
        }
    }

    /// <summary>
    /// returns the connection and writer status of a running db-reporting thread
    /// </summary>
    [Serializable]
    public class DBArchiverLevelStatus
    {
        public DataStoreType DataStoreType;
        public bool Active;
        public string Name;
        public bool UnconditionalStart;
        public SqlDbType DbType;
        public string DbAddress;
        public string DbTable;
        public ArchiverFileStatusEnum RecordingStatus;
        public TimeSpan RecordedTime;
        public bool Connected;
        public float ActWriteSpeed;
        public string ErrorMsg;
    }
}
