/*
 * Holds one spectrum marker's table row: its frequency and value with name, number, description,
 * validity and curve id. All of these are plain settable properties with no constructor logic.
 */
using System;
using qualelia.Processing;

namespace cytaRio.Shared.Inspectra
{
  public class SpectrumMarkerValuesForTable
  {
    protected bool valid;
    protected Guid curveGuid;
    protected string markerName;
    protected double freq;
    protected double val;
    protected int markerNumber;
    protected bool firstCalculationReady;
    protected string description;

    public Guid CurveGuid { get { return curveGuid; } set { curveGuid = value; } }
    public bool FirstCalculationReady { get { return firstCalculationReady; } set { firstCalculationReady = value; } }
    public string Description { get { return description; } set { description = value; } }
    /// <summary>
    /// Both string properties reuse the band row's Format, so a frequency of 0.004 shows as 4e-3
    /// and 250.5 shows as 250.5.
    /// </summary>
    public string FreqString { get { return SpectrumBandValuesForTable.Format(freq); } }
    public string ValueString { get { return SpectrumBandValuesForTable.Format(val); } }
    public int MarkerNumber { get { return markerNumber; } set { markerNumber = value; } }
    public bool Valid { get { return valid; } set { valid = value; } }
    public string MarkerName
    {
      get { return markerName; }
      set
      {
        markerName = value;
      }
    }
    public double Freq { get { return freq; } set { freq = value; } }
    public double Value { get { return val; } set { val = value; } }
  }
}
