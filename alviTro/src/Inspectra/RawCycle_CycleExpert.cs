/*
 * Collects the raw data of one in-cycle rotation and related helper types. RawCycle_CycleExpert
 * gathers samples in one of three ways: scalar samples by time, scalar samples by length progress
 * through a start/stop window, or whole vectors merged by a sampling method. It also keeps running
 * sums for help, marker and band signals. Scalar storage is capped at MaxSamples by thinning the
 * stored list and doubling the skip interval each time the cap is hit. Finish turns vector sums
 * into averages.
 */
using System;
using System.Collections.Generic;

namespace cytaRio.Shared.Inspectra
{
  public class TimestampWithLengthTriggerInfo
  {
    public long X;
    public LengthTriggerInfo LengthTriggerInfo;

    /// <summary>
    /// Pairs a timestamp with optional length-trigger information, which starts out null.
    /// </summary>
    public TimestampWithLengthTriggerInfo(long x)
    {
      X = x;
      LengthTriggerInfo = null;
    }
  }

  public class LengthTriggerInfo
  {
    private readonly double span;

    /// <summary>
    /// Start and Stop bound the length window and set its direction. Progress is measured from
    /// ActualStart, the position where recording actually began, towards Stop.
    /// </summary>
    public LengthTriggerInfo(double start, double stop, double actualStart)
    {
      Start = start;
      Stop = stop;
      ActualStart = actualStart;
      span = Math.Abs(Stop - ActualStart);
    }

    public double Start { get; }
    public double Stop { get; }
    public double ActualStart { get; }

    public bool ProgressIsRising => Start <= Stop;

    /// <summary>
    /// Returns the fraction of the distance from ActualStart to Stop, clamped at 0 below. For
    /// example, Start 0, Stop 100, ActualStart 2 and l = 51 give 49/98 = 0.5. A falling window
    /// (Start 100, Stop 0, ActualStart 98) gives 0.5 at l = 49.
    /// </summary>
    public double GetProgress(double l)
    {
      if (ProgressIsRising)
      { return Math.Max(0, (l - ActualStart) / (span)); }
      else
      { return Math.Max(0, ((ActualStart - l) / (span))); }
    }

    public bool IsBeforeStart(double l)
    {
      if (ProgressIsRising)
      { return l < Start; }
      else
      { return l > Start; }
    }

    public bool HasReachedStop(double l)
    {
      if (ProgressIsRising)
      { return l >= Stop; }
      else
      { return l <= Stop; }
    }
  }


  [Serializable]
  public class MonitoredSignalData
  {
    public double Sum;
    public double SumOfSquares;
    public int Count;
    /// <summary>
    /// Min and Max start at the opposite extremes, so the first sample replaces both.
    /// </summary>
    public double Min = Double.MaxValue;
    public double Max = Double.MinValue;
  }

  public class RawCycle_CycleExpert : RawCycle
  {
    /// <summary>
    /// Holds scalar samples, or one entry per vector element in vector mode. In length mode
    /// LengthProgressValues runs parallel to it, index by index.
    /// </summary>
    public List<double> RawValues;
    public List<double> LengthProgressValues;
    protected LengthTriggerInfo lengthTriggerInfo;
    public MonitoredSignalData[] HelpSignalData;
    public double[] MarkerData;
    public int MarkerDataCount;
    public double[] BandCenterData;
    public double[] BandDeltaData;
    public int BandDataCount;
    /// <summary>
    /// One sample is kept out of every numberToSkip + 1; skipCounter counts down the samples still
    /// to drop before the next kept one.
    /// </summary>
    private int numberToSkip;
    private int skipCounter;
    /// <summary>
    /// The number of vectors merged since the last resize; Finish uses it as the divisor for
    /// averaging.
    /// </summary>
    private int CountInVectorMode;

    public RawCycle_CycleExpert(CycleCalculation calculation, long startTime, double cycleCounter,
      int nrHelpSignals, int nrMarkerSignals, int nrBandSignals, LengthTriggerInfo ltInfo)
      : base(calculation, startTime, cycleCounter)
    {
      StartTime = startTime;

      RawValues = new List<double>();
      LengthProgressValues = new List<double>();
      lengthTriggerInfo = ltInfo;
      HelpSignalData = new MonitoredSignalData[nrHelpSignals];
      for (int i = 0; i < HelpSignalData.Length; i++)
        HelpSignalData[i] = new MonitoredSignalData();
      MarkerData = new double[nrMarkerSignals];
      BandCenterData = new double[nrBandSignals];
      BandDeltaData = new double[nrBandSignals];
    }

    public CycleCalculation CycleCalculation => calculation as CycleCalculation;

    public override int GetNrRawValues()
    {
      if (RawValues != null)
        return RawValues.Count;
      return 0;
    }

    public override void Finish(long endTime)
    {
      base.Finish(endTime);

      if (RawValues != null)
      {
        // Vector averages are stored as sums until here. For example, two vectors summing to 6.0
        // in one element give 3.0.
        if ((CountInVectorMode > 0) && (SamplingMethodForVectors == InCycleSamplingMethod.Average))
        {
          for (int i = 0; i < RawValues.Count; i++)
            RawValues[i] /= CountInVectorMode;
        }
      }
    }

    public void AddHelpSignals(double[] values)
    {
      // Only indices present in both arrays are updated; extra values or slots are left alone.
      for (int i = 0; i < Math.Min(HelpSignalData.Length, values.Length); i++)
      {
        MonitoredSignalData m = HelpSignalData[i];
        double v = values[i];
        m.Max = Math.Max(m.Max, v);
        m.Min = Math.Min(m.Min, v);
        m.Sum += v;
        m.SumOfSquares += Math.Pow(v, 2);
        m.Count++;
      }
    }

    public void AddMarkerData(double[] values)
    {
      for (int i = 0; i < Math.Min(MarkerData.Length, values.Length); i++)
        MarkerData[i] += values[i];
      // The count rises once per call, even when fewer values than slots were given.
      MarkerDataCount++;
    }

    public void AddBandData(double[] centerValues, double[] deltaValues)
    {
      for (int i = 0; i < Math.Min(BandCenterData.Length, centerValues.Length); i++)
        BandCenterData[i] += centerValues[i];
      for (int i = 0; i < Math.Min(BandDeltaData.Length, deltaValues.Length); i++)
        BandDeltaData[i] += deltaValues[i];
      BandDataCount++;
    }


    /// <summary>
    /// Keeps every even-indexed entry, halving the list; with an odd count, the last entry is
    /// dropped too. Progress values are thinned the same way so they stay aligned with RawValues.
    /// </summary>
    private void Simplify()
    {
      List<double> backup = RawValues;
      RawValues = new List<double>(backup.Count / 2);
      for (int i = 0; i < backup.Count / 2; i++)
      {
        RawValues.Add(backup[2 * i]);
      }
      if (LengthProgressValues.Count > 0)
      {
        backup = LengthProgressValues;
        LengthProgressValues = new List<double>(backup.Count / 2);
        for (int i = 0; i < backup.Count / 2; i++)
        {
          LengthProgressValues.Add(backup[2 * i]);
        }
      }
    }

    /// <summary>
    /// Below the cap, every sample is kept at first. For example, with MaxSamples 4, samples a to d
    /// are kept. At e, the skip becomes 1, the list is thinned to a and c, and e is added. Then f
    /// is dropped and g kept, so every 2nd sample survives.
    /// </summary>
    public void AddValue(double x)
    {
      bool bNrOkay = GetNrRawValues() < MaxSamples;
      if (numberToSkip == 0 && bNrOkay)
      {
        RawValues.Add(x);
      }
      else
      {
        if (bNrOkay)
        {
          if (skipCounter == 0)
          {
            RawValues.Add(x);
            skipCounter = numberToSkip;
          }
          else
          {
            skipCounter--;
          }
        }
        else // reduce number of points as needed
        {
          // Each overflow doubles the step: a skip of 0, 1, 3, 7 keeps every 1st, 2nd, 4th, 8th
          // sample.
          numberToSkip = (numberToSkip + 1) * 2 - 1;
          Simplify();
          RawValues.Add(x);
          skipCounter = numberToSkip;
        }
      }
    }

    public void AddValue(long timestamp, double x, double l)
    {
      // Length-triggered samples are taken only inside the window: from Start, and strictly before
      // Stop.
      if (lengthTriggerInfo == null)
        return;

      if (lengthTriggerInfo.IsBeforeStart(l))
        return;

      if (lengthTriggerInfo.HasReachedStop(l))
        return;

      double progress = lengthTriggerInfo.GetProgress(l);
      if (LengthProgressValues.Count > 0)
      {
        double previousProgress = LengthProgressValues[LengthProgressValues.Count - 1];
        // Progress must rise strictly relative to the last kept sample, so repeated or backward
        // positions are dropped.
        if (progress <= previousProgress)
          return; // progress is not increasing; do not add value
      }

      bool bNrOkay = GetNrRawValues() < MaxSamples;
      if (numberToSkip == 0 && bNrOkay)
      {
        RawValues.Add(x);
        LengthProgressValues.Add(progress);
      }
      else
      {
        if (bNrOkay)
        {
          if (skipCounter == 0)
          {
            RawValues.Add(x);
            LengthProgressValues.Add(progress);
            skipCounter = numberToSkip;
          }
          else
          {
            skipCounter--;
            // Skipped samples return here without a live update, so EndTime only advances for kept
            // samples.
            return;
          }
        }
        else // reduce number of points as needed
        {
          numberToSkip = (numberToSkip + 1) * 2 - 1;
          Simplify();
          RawValues.Add(x);
          LengthProgressValues.Add(progress);
          skipCounter = numberToSkip;
        }
      }

      // In live mode, EndTime follows the newest kept sample before the calculation is notified.
      if (CycleCalculation.LiveUpdates)
      {
        EndTime = timestamp;
        CycleCalculation.OnProgressValueAddedForLiveUpdates();
      }
    }

    private InCycleSamplingMethod SamplingMethodForVectors =>
      (calculation as CycleCalculation)?.CycleSettings?.Profile.SamplingMethodForVectors ?? InCycleSamplingMethod.SampleOnce;

    public bool HasDataInVectorMode => CountInVectorMode > 0;

    public void AddValuesInVectorMode(double[] values, bool bTrigger)
    {
      var samplingMethod = SamplingMethodForVectors;

      // A vector of a new length resets the buffer. Minimum hold starts at MaxValue and peak hold
      // at MinValue so the first vector wins; other methods start at zero.
      if (RawValues == null || RawValues.Count != values.Length)
      {
        CountInVectorMode = 0;
        double initialValue;
        if (samplingMethod == InCycleSamplingMethod.MinimumHold)
          initialValue = Double.MaxValue;
        else if (samplingMethod == InCycleSamplingMethod.PeakHold)
          initialValue = Double.MinValue;
        else
          initialValue = 0;

        RawValues = new List<double>(values.Length);
        for (int c = 0; c < values.Length; c++)
        {
          RawValues.Add(initialValue);
        }
      }

      switch (samplingMethod)
      {
        // Average only sums here; the division happens in Finish.
        case InCycleSamplingMethod.Average:
          for (int i = 0; i < RawValues.Count; i++)
          {
            RawValues[i] += values[i];
          }
          break;
        case InCycleSamplingMethod.MinimumHold:
          for (int i = 0; i < RawValues.Count; i++)
          {
            RawValues[i] = Math.Min(RawValues[i], values[i]);
          }
          break;
        case InCycleSamplingMethod.PeakHold:
          for (int i = 0; i < RawValues.Count; i++)
          {
            RawValues[i] = Math.Max(RawValues[i], values[i]);
          }
          break;
        case InCycleSamplingMethod.SampleOnce:
          // SampleOnce copies the vector only on a trigger call; other calls leave the held values
          // unchanged.
          if (bTrigger)
          {
            for (int i = 0; i < RawValues.Count; i++)
            {
              RawValues[i] = values[i];
            }
          }

          break;
      }

      // The counter advances on every call, including non-triggered SampleOnce calls.
      CountInVectorMode++;
    }
  }
}
