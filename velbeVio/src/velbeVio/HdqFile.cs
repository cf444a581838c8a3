/*
 * Holds the values written to an HDQ file: a store, server and time range, plus, in the derived
 * class, a time-period selection, each with its own IsValid check.
 */
using System;

namespace velbeVio
{
  public class HdqFileContentTime
  {
    /// <summary>
    /// Defaults span the whole DateTime range with empty strings, so a new instance is valid.
    /// </summary>
    public HdqFileContentTime()
    {
      StoreName = string.Empty;
      ServerAddress = string.Empty;
      ServerPort = 0;
      Comment = string.Empty;
      StartTime = DateTime.MinValue;
      StopTime = DateTime.MaxValue;
    }

    public string StoreName {get; set; }

    public string ServerAddress {get; set; }

    public int ServerPort {get; set; }

    public string Comment {get; set; }

    public DateTime StartTime {get; set; }

    public DateTime StopTime {get; set; }

    public virtual bool IsValid()
    {
      if (StopTime < StartTime)
      {
        return false;
      }

      return true;
    }
  }

  public class HdqFileContentTimePeriod : HdqFileContentTime
  {
    public HdqFileContentTimePeriod()
    {
      TimePeriodConfigName = string.Empty;
      TimePeriodId = null;
      TimePeriodName = string.Empty;
    }

    public string TimePeriodConfigName {get; set; }

    public long? TimePeriodId {get; set; }

    public string TimePeriodName {get; set; }

    /// <summary>
    /// Also requires a config name and at least an id or a name. Example: id 5 with an empty name
    /// passes, while neither an id nor a name fails.
    /// </summary>
    public override bool IsValid()
    {
      if (!base.IsValid())
      {
        return false;
      }

      if (string.IsNullOrEmpty(TimePeriodConfigName))
      {
        return false;
      }

      if (!TimePeriodId.HasValue && string.IsNullOrEmpty(TimePeriodName))
      {
        return false;
      }
    
      return true;
    }
  }
}
