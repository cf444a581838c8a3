/*
 * Converts a SQL dialect configuration to a DiscoverDatabaseRequest and back. The dialect name
 * travels as text and the rest of the configuration as the XML from SaveToXml.
 */
using System.Diagnostics.CodeAnalysis;
using qualelia.HD.Core;  // ObfuscateHelper
using qualelia.SqlDialect;
using qualelia.SqlDialect.Commands;
using qualelia.SqlDialect.Configuration;

namespace qualelia.HD.Common;

/// <summary>
/// Extension method for conversion of configuration object and request structure
/// </summary>
public static class DbConfigExt
{
    [return: NotNullIfNotNull(nameof(dbConfig))]
    public static DiscoverDatabaseRequest? AsRequest(this ISqlDialectConfiguration? dbConfig)
    {
        if (dbConfig is null)
            return null;
        string configData = dbConfig.SaveToXml(ObfuscateHelper.Obfuscate);

        return new DiscoverDatabaseRequest
        {
            DialectName = dbConfig.DbType.DialectName(),
            ConnectionData = configData
        };
    }

    [return: NotNullIfNotNull(nameof(dbRequest))]
    public static ISqlDialectConfiguration? AsDbConfig(this DiscoverDatabaseRequest? dbRequest)
    {
        if (dbRequest is null)
            return null;
        // Rebuilds the dialect type from the name AsRequest wrote with DialectName(), then creates
        // an empty configuration of that type for LoadFromXml to fill.
        var dbType = dbRequest.DialectName.FromDialectName();
        var dbConfig = dbType.CreateConfiguration();
        dbConfig.LoadFromXml(dbRequest.ConnectionData, ObfuscateHelper.Deobfuscate);
        return dbConfig;
    }
}
