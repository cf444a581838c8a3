/*
 * Turns spectrum band values into display text for a table row. FormatDouble prints a number in
 * fixed or exponent form, then strips trailing zeros, a lone decimal separator and exponent
 * padding. SpectrumBandValuesForTable keeps a band's frequency limits, peak, peak frequency and
 * RMS values plus per-event status, limit, deadband and time lists. It exposes each value raw and
 * as a string from its static Format, which picks one of the two helpers by magnitude.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.Processing;

namespace cytaRio.Shared.Inspectra
{
  public static class FormatDouble
  {
    /// <summary>
    /// Captured once from the culture of the thread that first touches the class, while the
    /// ToString calls below use the culture current at call time.
    /// </summary>
    static readonly System.Globalization.NumberFormatInfo nfi = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat;

    public static string FormatStandard(double value, int precision)
    {
      string s = value.ToString("f" + precision.ToString());

      //cut of unnecessary zeroes, and decimal separator if needed
      if (s.Contains(nfi.NumberDecimalSeparator))
      {
        // Runs only when a separator is present, so integer text such as 100 keeps its zeros;
        // 2.500 becomes 2.5 and 3.000 becomes 3.
        s = s.TrimEnd('0');
        if (s.EndsWith(nfi.NumberDecimalSeparator))
          s = s.Remove(s.Length - 1);
      }

      return s;
    }

    public static string FormatScientific(double value, int precision)
    {
      // With precision 5, 12345.678 prints as 1.23457e+004, which the steps below turn into
      // 1.23457e+4; an all-zero exponent becomes 0.
      string s = value.ToString("e" + precision.ToString());

      //split at 'e'
      int i = s.IndexOf('e');
      if (i < 0)
        return s;
      string mantisse = s.Substring(0, i).TrimEnd('0');
      if (mantisse.EndsWith(nfi.NumberDecimalSeparator))
        mantisse = mantisse.Remove(mantisse.Length - 1);
      string sign = s.Substring(i + 1, 1);
      string exponent = s.Substring(i + 2).TrimStart('0');
      exponent = string.IsNullOrEmpty(exponent) ? "0" : exponent;
      return mantisse + 'e' + sign + exponent;
    }
  }

  public class SpectrumBandValuesForTable
  {
    protected bool valid;
    protected Guid curveGuid;
    protected string bandName;
    protected double lowerFreq;
    protected double upperFreq;
    protected double peakValue;
    protected double peakFreqValue;
    protected double rmsValue;

    protected bool peakActive;
    protected bool peakFreqActive;
    protected bool rmsActive;

    protected List<BandEventStatus> statusBandEvents;
    protected List<double> eventsLimits;
    protected List<double> eventsDeadbands;
    protected List<double> eventsTimes;
    protected bool validEventMetadata;

    protected int bandNumber;
    protected bool firstCalculationReady;
    protected string description;

    public SpectrumBandValuesForTable()
    {
      // Event metadata counts as valid until a caller clears it, so the event strings depend only
      // on the status and limit lists being set.
      validEventMetadata = true;
    }

    public Guid CurveGuid { get { return curveGuid; } set { curveGuid = value; } }
    public bool FirstCalculationReady { get { return firstCalculationReady; } set { firstCalculationReady = value; } }
    public string Description { get { return description; } set { description = value; } }
    public int BandNumber { get { return bandNumber; } set { bandNumber = value; } }
    public bool Valid { get { return valid; } set { valid = value; } }
    public string BandName
    {
      get { return bandName; }
      set
      {
        bandName = value;
      }
    }
    public string LowerFreqString { get { return Format(lowerFreq); } }
    public string UpperFreqString { get { return Format(upperFreq); } }
    /// <summary>
    /// This is half the band width, unlike Delta below, which is the full width. Lower 10 and upper
    /// 20 give 5 here, 10 for Delta and 15 as the centre.
    /// </summary>
    public string DeltaFreqString { get { return Format((upperFreq - lowerFreq) / 2.0); } }
    public string CenterFreqString { get { return Format((upperFreq + lowerFreq) / 2.0); } }
    public string PeakValueString { get { return Format(peakValue); } }
    public string PeakFreqValueString { get { return Format(peakFreqValue); } }
    /// <summary>
    /// RMS Value
    /// </summary>
    public string RMSValueString { get { return Format(rmsValue); } }
    /// <summary>
    /// The lists are indexed 0 peak alert, 1 peak alarm, 2 RMS alert, 3 RMS alarm. Text such as
    /// &gt; 5 appears only for an ActiveHigh status, otherwise the string is empty, and the lists
    /// need at least four entries.
    /// </summary>
    public string PeakAlertEventString { get { return (validEventMetadata && StatusBandEvents != null && StatusBandEvents[0] == BandEventStatus.ActiveHigh) ? "> " + Format(eventsLimits[0]) : ""; } }
    public string RMSAlertEventString { get { return (validEventMetadata && StatusBandEvents != null && StatusBandEvents[2] == BandEventStatus.ActiveHigh) ? "> " + Format(eventsLimits[2]) : ""; } }
    public string PeakAlarmEventString { get { return (validEventMetadata && StatusBandEvents != null && StatusBandEvents[1] == BandEventStatus.ActiveHigh) ? "> " + Format(eventsLimits[1]) : ""; } }
    public string RMSAlarmEventString { get { return (validEventMetadata && StatusBandEvents != null && StatusBandEvents[3] == BandEventStatus.ActiveHigh) ? "> " + Format(eventsLimits[3]) : ""; } }

    /// <summary>
    /// These read the status list directly, so StatusBandEvents must be set before they are used.
    /// </summary>
    public BandEventStatus PeakAlertStatus => StatusBandEvents[0];

    public BandEventStatus RMSAlertStatus => StatusBandEvents[2];
    public BandEventStatus PeakAlarmStatus => StatusBandEvents[1];

    public BandEventStatus RMSAlarmStatus => StatusBandEvents[3];

    public double RMSValue { get { return rmsValue; } set { rmsValue = value; } }
    public double Freq { get { return (lowerFreq + upperFreq) / 2.0; } }
    public double Delta { get { return upperFreq - lowerFreq; } }
    public double LowerFreq { get { return lowerFreq; } set { lowerFreq = value; } }
    public double UpperFreq { get { return upperFreq; } set { upperFreq = value; } }
    public double PeakValue { get { return peakValue; } set { peakValue = value; } }
    public double PeakFreqValue { get { return peakFreqValue; } set { peakFreqValue = value; } }
    public bool PeakActive { get { return peakActive; } set { peakActive = value; } }
    public bool PeakFreqActive { get { return peakFreqActive; } set { peakFreqActive = value; } }
    public bool RMSActive { get { return rmsActive; } set { rmsActive = value; } }
    public List<BandEventStatus> StatusBandEvents { get { return statusBandEvents; } set { statusBandEvents = value; } }
    public bool ValidEventMetadata { get { return validEventMetadata; } set { validEventMetadata = value; } }
    public List<double> EventsLimits { get { return eventsLimits; } set { eventsLimits = value; } }
    public List<double> EventsDeadbands { get { return eventsDeadbands; } set { eventsDeadbands = value; } }
    public List<double> EventsTimes { get { return eventsTimes; } set { eventsTimes = value; } }

    /// <summary>
    /// Zero prints as 0 and NaN as the localized invalid text. Magnitudes below 0.01, or from 1000
    /// up, print in exponent form with five decimals. Everything else prints in fixed form.
    /// </summary>
    public static string Format(double d)
    {
      if (d == 0) return "0";
      if (double.IsNaN(d)) return cytaRio.Shared.Properties.Resources.Invalid;
      if (Math.Abs(d) < 0.01) return FormatDouble.FormatScientific(d, 5);
      if (Math.Abs(d) >= 1000) return FormatDouble.FormatScientific(d, 5);

      // Aims at about six significant digits. For 123.456789 the ceiling of log10 is 3, so it gets
      // 3 decimals and prints 123.457. For 0.5 the value clamps to 0, so it gets 6 decimals,
      // trimmed to 0.5. Exactly 100 gives 2 and prints 100.0000, trimmed to 100.
      int preDecimalPointDigits = Math.Max(0, (int)Math.Ceiling(Math.Log10(Math.Abs(d))));

      return FormatDouble.FormatStandard(d, 6 - preDecimalPointDigits);
    }
  }
}
