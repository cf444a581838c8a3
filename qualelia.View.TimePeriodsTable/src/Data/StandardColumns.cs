/*
 * Holds the fixed column names of the time periods table, a list of them in a set order, and a
 * lookup that maps each name to a localized resource string.
 */
using System.Collections.Generic;
using qualelia.View.TimePeriodsTable.Properties;

namespace qualelia.View.TimePeriodsTable.Data;

internal static class StandardColumns
{
  public static string Name = "Name";

  public static string StartTime = "StartTime";

  public static string EndTime = "EndTime";

  public static string StartTrigger = "StartTrigger";

  public static string StopTrigger = "StopTrigger";

  public static string StoreName = "StoreName";

  public static string TimePeriodConfigName = "TimePeriodConfigName";

  public static string AutoClosed = "AutoClosed";

  public static string DataMissing = "DataMissing";

  /// <summary>
  /// Filled from the field values when the type initializes; GetSortedStandardColumns returns this
  /// same instance to every caller.
  /// </summary>
  private static readonly List<string> sortedStandardColumns = new List<string>
  {
    Name,
    StartTime,
    EndTime,
    StartTrigger,
    StopTrigger,
    StoreName,
    TimePeriodConfigName,
    AutoClosed,
    DataMissing,
  };

  /// <summary>
  /// Compares with ordinal string equality. Any name outside the set, including an empty string,
  /// comes back unchanged; for example "Temp" returns "Temp".
  /// </summary>
  public static string GetLocalizableName(string columnName)
  {
    if (columnName == Name)
      return Resources.Name;
    if (columnName == StartTime)
      return Resources.StartTime;
    if (columnName == EndTime)
      return Resources.EndTime;
    if (columnName == StartTrigger)
      return Resources.StartTrigger;
    if (columnName == StopTrigger)
      return Resources.StopTrigger;
    if (columnName == StoreName)
      return Resources.StoreName;
    if (columnName == TimePeriodConfigName)
      return Resources.TimePeriodConfigName;
    if (columnName == AutoClosed)
      return Resources.AutoClosed;
    if (columnName == DataMissing)
      return Resources.DataMissing;
    return columnName;
  }

  public static List<string> GetSortedStandardColumns()
  {
    return sortedStandardColumns;
  }
}
