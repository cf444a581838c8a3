/*
 * Interprets the additional-info tags of an FFT view placeholder and turns them into a concrete
 * curve, band and event from a graph manager. Tags starting with "spectrum" or "curve" carry a
 * 1-based curve number, and tags starting with "band" carry a band number. Four exact tags select
 * event numbers 0 to 3. When no band or event tag is given, the tag at the next position is tried
 * as a band name or event name. When a curve cannot be resolved, the first curve is used.
 */
using cytaRio.Shared.Inspectra;

using System.Collections.Generic;
using System;


namespace qualelia.View.FFT.Placeholders
{
  public class FFTViewPlaceholderInstance : PlaceholderInstance
  {
    public const string Spectrum = "spectrum";
    public const string Curve = "curve";
    public const string Band = "band";
    public const string event0 = "atpeak";
    public const string event1 = "ampeak";
    public const string event2 = "atrms";
    public const string event3 = "amrms";
    public FFTViewPlaceholderInstance(Placeholder placeholder, int start, int length, int width, int precision)
      : base(placeholder, start, length, width, precision)
    {
    }

    /// <summary>
    /// Every output starts as null, or -1 for the event number, and stays that way when the manager
    /// has no curves. Example: with tags ["curve2","band3","atrms"], the curve number is 2, the
    /// band number is 3 and the event number is 2. The second view curve id is then looked up, and
    /// band 3 is searched in that curve's band metadata.
    /// </summary>
    public void GetAdditionalInformation(IGraphManager manager, out ICurve curve, out BandInformation bandInformation, out SpectrumSlaveChart.ChartBandMetadata chartBandMetadata, out int eventNumber)
    {
      curve = null;
      bandInformation = null;
      chartBandMetadata = null;
      eventNumber = -1;

      int curveNumber = -1;
      int bandNumber = -1;

      List<ICurve> curves = manager.GetCurves(null);
      SpectrumSlaveChart chart = null;
      SpectrumManager sm = manager as SpectrumManager;
      if (sm != null)
      {
        chart = sm.Chart as SpectrumSlaveChart;
      }

      if (curves.Count == 0)
      {
        return;
      }

      if (this.AdditionalInfo != null)
      {
        for (int i = 0; i < AdditionalInfo.Length; i++)
        {
          string tag = AdditionalInfo[i];
          if (tag.StartsWith(Spectrum))
          {
            if (tag.Length > Spectrum.Length)
            {
              // int.TryParse leaves 0 when the parse fails. An unparseable suffix therefore still
              // counts as a curve tag, and because index 0 is out of range, curves[0] is used.
              int.TryParse(tag.Substring(Spectrum.Length), out curveNumber);
            }
          }
          if (tag.StartsWith(Curve))
          {
            if (tag.Length > Curve.Length)
            {
              int.TryParse(tag.Substring(Curve.Length), out curveNumber);
            }
          }
          else if (tag.StartsWith(Band))
          {
            if (tag.Length > Band.Length)
            {
              int.TryParse(tag.Substring(Band.Length), out bandNumber);
            }
          }
          else if (tag == event0)
          {
            eventNumber = 0;
          }
          else if (tag == event1)
          {
            eventNumber = 1;
          }
          else if (tag == event2)
          {
            eventNumber = 2;
          }
          else if (tag == event3)
          {
            eventNumber = 3;
          }
        }

        List<Guid> curveIds = manager.GetView().GetCurveIds();
        if (curveIds.Count == 0)
        {
          return;
        }

        // The tag number is 1-based. Numbers of 0 or below, numbers past the end, and a missing
        // tag (-1 gives index -2) all fall back to the first curve.
        var curveIndex = curveNumber - 1;
        Guid curveGuid;
        if (curveIndex < 0 || curveIndex >= curveIds.Count)
        {
          curveGuid = curves[0].GetCurveId();
        }
        else
        {
          curveGuid = curveIds[curveIndex];
        }

        // If the view id is not among the manager's curves, the first curve is used instead.
        curve = curves.Find(x => x.GetCurveId() == curveGuid);
        if (curve == null)
        {
          curve = curves[0];
          curveGuid = curve.GetCurveId();
        }

        if (curve != null && chart != null)
        {
          SlaveCurve sc = curve as SlaveCurve;
          List<SpectrumSlaveChart.ChartBandMetadata> bands;
          // When the chart has no band metadata for this curve, or the curve has no paint data,
          // only the curve is returned.
          if (!chart.BandMetadata.TryGetValue(curve.GetCurveId(), out bands))
          {
            return;
          }

          if (sc.PaintData == null)
          {
            return;
          }

          List<BandInformation> bandinfos = (sc.PaintData as SpectrumSlaveCurveData).GetBandsInformations();
          if (bandNumber < 0 && bandinfos != null)
          {
            // A band name is expected directly after a curve tag, or first when there is no curve
            // tag. For example, in ["curve1","Low"] the band name "Low" is read from index 1.
            int bandNameIndex = curveNumber >= 0 ? 1 : 0;
            if (bandNameIndex < AdditionalInfo.Length)
            {
              var candidateBandName = AdditionalInfo[bandNameIndex];
              bandInformation = bandinfos.Find(x => x.BandName == candidateBandName);
              if (bandInformation != null)
              {
                bandNumber = bandInformation.Result.BandNumber;
              }
            }
          }

          if (bandNumber >= 0)
          {
            if (bandInformation == null && bandinfos != null)
            {
              bandInformation = bandinfos.Find(x => x.Result.BandNumber == bandNumber);
            }

            // The band metadata is matched by band number, whether that number came from a tag or
            // from the band name.
            chartBandMetadata = bands.Find(x => bandNumber == x.bandMetadata.BandNumber);

            if (chartBandMetadata != null)
            {
              if (eventNumber < 0)
              {
                // The event name is expected one position after the band name: index 2 after a
                // curve tag, otherwise index 1.
                int eventNameIndex = curveNumber >= 0 ? 2 : 1;
                if (eventNameIndex < AdditionalInfo.Length)
                {
                  var candidateEventName = AdditionalInfo[eventNameIndex];
                  var bandEventMetadata = chartBandMetadata.bandMetadata.BandEventMetadata.Find(x => x.Name == candidateEventName);
                  if (bandEventMetadata != null)
                  {
                    eventNumber = bandEventMetadata.EventNumber;
                  }
                }
              }
            }
          }
        }
      }
      else if (curves.Count > 0)
      {
        // With no tags at all, only the first curve is returned, and band and event stay unset.
        curve = curves[0];
      }
    }
  }
}
