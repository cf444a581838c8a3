/*
 * Wraps an optional TimePeriodMetaData for one info column and builds string keys by joining the
 * store name, time period config name and column name with a backslash. Without metadata both keys
 * are empty, and every forwarded property returns an empty string or null. The unit scaling
 * properties start at fixed defaults and are assigned by callers afterwards.
 */
using qualelia.HD.Common;
using qualelia.SqlDialect;

namespace qualelia.View.TimePeriodsTable.Data;

public class InfoFieldMetaData
{
  private const string KeySeparator = @"\";

  public const string InfoFieldPrefix = "InfoField_";

  private readonly TimePeriodMetaData? metaData;

  public InfoFieldMetaData(string storeName, string timePeriodConfigName, TimePeriodMetaData? metaData)
  {
    this.StoreName = storeName;
    this.TimePeriodName = timePeriodConfigName;
    this.metaData = metaData;
    if (metaData != null)
    {
      // For store "S1", config "Shift" and column "Temp" this gives "S1\Shift\Temp", whose first
      // two segments equal TimePeriodKey "S1\Shift".
      this.MetaDataKey = storeName + KeySeparator + timePeriodConfigName + KeySeparator + metaData.InfoColumnName;
      this.TimePeriodKey = CreateTimePeriodKey(storeName, timePeriodConfigName);
    }
    else
    {
      this.MetaDataKey = string.Empty;
      this.TimePeriodKey = string.Empty;
    }

    // Defaults: no scaled unit, factor 1 and offset 0, until callers set them through the public
    // setters.
    this.ScaledUnit = string.Empty;
    this.UnitFactor = 1;
    this.UnitOffset = 0;
  }

  public string StoreName { get; }
  public string TimePeriodName { get; }

  public string TimePeriodKey { get; }
  public string MetaDataKey { get; }


  /// <summary>
  /// ColumnName and InfoColumnName both read metaData.InfoColumnName.
  /// </summary>
  public string ColumnName => this.metaData == null ? string.Empty : this.metaData.InfoColumnName;
  public string DisplayName => this.metaData == null ? string.Empty : this.metaData.DisplayName;
  public string InfoColumnName => this.metaData == null ? string.Empty : this.metaData.InfoColumnName;
  public DbDataType? DBDataType => this.metaData?.DbDataType;
  public string? Unit => this.metaData?.Unit;
  public string? Comment1 => this.metaData?.Comment1;
  public string? Comment2 => this.metaData?.Comment2;
  public string? UnitId => this.metaData?.UnitId;

  public string ScaledUnit { get; set; }
  public double UnitFactor { get; set; }
  public double UnitOffset { get; set; }

  public override string ToString()
  {
    return this.metaData == null ? string.Empty : this.metaData.DisplayName;
  }

  /// <summary>
  /// Static, so callers can build the key without an instance; it matches the prefix of
  /// MetaDataKey.
  /// </summary>
  public static string CreateTimePeriodKey(string storeName, string timePeriodConfigName)
  {
    return storeName + KeySeparator + timePeriodConfigName;
  }
}
