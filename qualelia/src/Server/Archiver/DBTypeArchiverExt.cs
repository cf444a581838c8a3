/*
 * Converts between the SQL dialect's database type enum and the archiver's DBType enum in both
 * directions. Five database kinds map one to one, so for them a round trip returns the starting
 * value. Any other value falls back to Unassigned or Unknown instead of throwing.
 */
using qualelia.IoConfiguration;

  namespace qualelia.Server.Archiver
  {
    public static class DBTypeArchiverExt
    {
        public static DBType ToPdaDbType(this qualelia.SqlDialect.SqlDbType dbType)
        {
            switch (dbType)
            {
                case qualelia.SqlDialect.SqlDbType.MySql:
                    return DBType.MySql;
                case qualelia.SqlDialect.SqlDbType.Oracle:
                    return DBType.Oracle;
                case qualelia.SqlDialect.SqlDbType.Postgres:
                    return DBType.Postgres;
                case qualelia.SqlDialect.SqlDbType.SAPHana:
                    return DBType.SAPHana;
                // The two enums name SQL Server differently: SqlServer on the dialect side and
                // MsSqlServer on the DBType side.
                case qualelia.SqlDialect.SqlDbType.SqlServer:
                    return DBType.MsSqlServer;
                // Unlisted dialect values, including any added later, become DBType.Unassigned.
                default:
                    return DBType.Unassigned;
            }
        }

        public static qualelia.SqlDialect.SqlDbType ToQualeliaSqlDbType(this DBType dbType)
        {
            switch (dbType)
            {
                case DBType.MsSqlServer:
                    return qualelia.SqlDialect.SqlDbType.SqlServer;
                case DBType.MySql:
                    return qualelia.SqlDialect.SqlDbType.MySql;
                case DBType.Oracle:
                    return qualelia.SqlDialect.SqlDbType.Oracle;
                case DBType.Postgres:
                    return qualelia.SqlDialect.SqlDbType.Postgres;
                case DBType.SAPHana:
                    return qualelia.SqlDialect.SqlDbType.SAPHana;
                // Unlisted DBType values, Unassigned among them, become SqlDbType.Unknown.
                default:
                    return qualelia.SqlDialect.SqlDbType.Unknown;
            }
        }
    }
}
