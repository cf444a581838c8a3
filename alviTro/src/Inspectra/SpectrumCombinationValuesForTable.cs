/*
 * Holds one spectrum combination's display row: a single value, its name, number and description,
 * and per-event status, limit, deadband and time lists. Values reach the table as strings through
 * Format, which applies the same magnitude rules as the band row's formatter. Event text comes
 * from the status and limit lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.Processing;

namespace cytaRio.Shared.Inspectra
{
  [Serializable]
  public class SpectrumCombinationValuesForTable
  {
    protected bool valid;
    protected Guid curveGuid;
    protected string combinationName;
    protected double v;

    protected List<BandEventStatus> statusBandEvents;
    protected List<double> eventsLimits;
    protected List<double> eventsDeadbands;
    protected List<double> eventsTimes;
    protected bool validEventMetadata;

    protected int combinationNumber;
    protected bool firstCalculationReady;
    protected string description;

    public SpectrumCombinationValuesForTable()
    {
      // Event metadata starts out valid, so alert and alarm text depends only on the lists being
      // assigned.
      validEventMetadata = true;
    }

    public Guid CurveGuid { get { return curveGuid; } set { curveGuid = value; } }
    public bool FirstCalculationReady { get { return firstCalculationReady; } set { firstCalculationReady = value; } }
    public string Description { get { return description; } set { description = value; } }
    public int CombinationNumber { get { return combinationNumber; } set { combinationNumber = value; } }
    public bool Valid { get { return valid; } set { valid = value; } }
    public string CombinationName
    {
      get { return combinationName; }
      set
      {
        combinationName = value;
      }
    }

    /// <summary>
    /// Index 0 of the status and limit lists is the alert and index 1 the alarm. Both properties
    /// index without a null check, so the list must be set.
    /// </summary>
    public BandEventStatus AlertStatus => StatusBandEvents[0];

    public BandEventStatus AlarmStatus => StatusBandEvents[1];

    /// <summary>
    /// Value
    /// </summary>
    public double Value { get { return v; } set { v = value; } }
    /// <summary>
    /// String representation of the Value
    /// </summary>
    public string ValueString { get { return Format(v); } }
    /// <summary>
    /// For an ActiveHigh alarm with limit 2.5 this yields &gt; 2.5. Any other status, a null list
    /// or invalid metadata gives an empty string.
    /// </summary>
    public string AlarmEventString { get { return (validEventMetadata && StatusBandEvents != null && StatusBandEvents[1] == BandEventStatus.ActiveHigh) ? "> " + Format(eventsLimits[1]) : ""; } }
    public string AlertEventString { get { return (validEventMetadata && StatusBandEvents != null && StatusBandEvents[0] == BandEventStatus.ActiveHigh) ? "> " + Format(eventsLimits[0]) : ""; } }
    public List<BandEventStatus> StatusBandEvents { get { return statusBandEvents; } set { statusBandEvents = value; } }
    public bool ValidEventMetadata { get { return validEventMetadata; } set { validEventMetadata = value; } }
    public List<double> EventsLimits { get { return eventsLimits; } set { eventsLimits = value; } }
    public List<double> EventsDeadbands { get { return eventsDeadbands; } set { eventsDeadbands = value; } }
    public List<double> EventsTimes { get { return eventsTimes; } set { eventsTimes = value; } }

    /// <summary>
    /// Same rules as the band row: 0.005 becomes 5e-3 and 1500 becomes 1.5e+3. 42.125 gets four
    /// decimals and prints as 42.125.
    /// </summary>
    public static string Format(double d)
    {
      if (d == 0) return "0";
      if (double.IsNaN(d)) return cytaRio.Shared.Properties.Resources.Invalid;
      if (Math.Abs(d) < 0.01) return FormatDouble.FormatScientific(d, 5);
      if (Math.Abs(d) >= 1000) return FormatDouble.FormatScientific(d, 5);

      int preDecimalPointDigits = Math.Max(0, (int)Math.Ceiling(Math.Log10(Math.Abs(d))));

      return FormatDouble.FormatStandard(d, 6 - preDecimalPointDigits);
    }
  }
}
