/*
 * Computes teach-mode results for one cycle. Each used band gets a CycleBandValues entry that
 * holds the monitored function's value, its two limits and its reference values. As each band is
 * calculated, its value is copied in and its distance from a triggered limit is added to running
 * absolute and relative delta sums. GetValue answers teach functions (limits, deltas, differences)
 * either for the band in progress during live updates or once the cycle is finished, and passes
 * everything else to the base calculation. On finish, the bands that raised events are ranked by
 * how far they overshoot their limits, and the worst ones are kept for signal output. A condition
 * value tracked across the cycle can mark it invalid and block learning.
 */
using cytaRio.Shared.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cytaRio.Shared.Inspectra
{
  public class CycleTeachCalculation : CycleCalculation
  {
    /// <summary>
    /// Holds the worst-ranked band results filled in by CalculateBandResultsForSignals, best first.
    /// Its length is capped both by the band count and by NrBandsForSignals.
    /// </summary>
    protected readonly IncycleTeachBandResult[] bandResultsForSignals;
    /// <summary>
    /// Keyed by band number and filled only for bands that IsBandUsed accepts, so every lookup
    /// below uses TryGetValue or ContainsKey and treats a missing key as "not monitored".
    /// </summary>
    protected readonly Dictionary<int, CycleBandValues> monitoredBandValues = new Dictionary<int, CycleBandValues>();
    private bool bLearningAllowed;

    /// <summary>
    /// -1 means no condition has been reported yet, and int.MaxValue means the condition changed
    /// during the cycle (see UpdateCondition).
    /// </summary>
    public int Condition { get; private set; } = -1;

    public CycleTeachCalculation(CycleExpertSettings settings, RepetitiveParameterValues values)
      : base(settings, values)
    {
      // Only used bands get an entry; unused bands in Dict stay absent and are skipped by the
      // delta sums and event results.
      foreach (var kvp in CycleSettings.Dict)
      {
        int bandNumber = kvp.Key;
        if (!CycleSettings.IsBandUsed(bandNumber))
          continue;

        monitoredBandValues[bandNumber] = new CycleBandValues();
      }
      // One slot per reported band, but never more than the number of band numbers that exist. For
      // example, MaxBandNumber 4 with NrBandsForSignals 10 gives 5 slots.
      bandResultsForSignals = new IncycleTeachBandResult[Math.Min(CycleTeachSettings.MaxBandNumber + 1, CycleTeachSettings.NrBandsForSignals)];
    }

    /// <summary>
    /// Without live updates, only completed bands are reported; with live updates, partly finished
    /// bands are included too.
    /// </summary>
    protected override bool OnlyFinishedBandsInResult => !LiveUpdates;

    public CycleTeachSettings CycleTeachSettings => settings as CycleTeachSettings;

    public IncycleTeachBandResult[] BandResultsForSignals => bandResultsForSignals;

    protected override IncycleBandResult ConstructBandResult(int bandNumber, bool bFinishedBand)
    {
      // Unmonitored bands get the fallback reference from GetReferenceValues instead of a stored
      // one.
      return new IncycleTeachBandResult(bandNumber, GetReferenceValues(bandNumber), bFinishedBand);
    }

    protected override void CalculateBandValues(int bandNumber)
    {
      // The base must run first so that allValues holds this band's monitored function before it
      // is copied. The copy must then precede the delta updates, because they read values.Value.
      base.CalculateBandValues(bandNumber);
      if (CycleSettings.IsBandUsed(bandNumber))
      {
        monitoredBandValues[bandNumber].Value = allValues[new FunctionAndNumber(CycleTeachSettings.MonitoredFunction, bandNumber)];
        UpdateAbsoluteDeltaSum(bandNumber);
        UpdateRelativeDeltaSum(bandNumber);
      }
    }

    public override bool CanGetValue(FunctionAndNumber fn)
    {
      // During live updates, the last band number addresses the band currently in progress; the
      // difference functions are always offered there.
      if (fn.Number == InspectraCycleProfile.LastBandNumber && LiveUpdates)
      {
        if (fn.Function == InspectraAnalogSignalFunction.TeachPercentualDifference)
          return true;
        if (fn.Function == InspectraAnalogSignalFunction.TeachAbsoluteDifference)
          return true;

        int eventNumber = -1;
        if (fn.Function == InspectraAnalogSignalFunction.AlertLimit || fn.Function == InspectraAnalogSignalFunction.LowerLimit)
          eventNumber = CycleTeachSettings.EventNumber1;
        else if (fn.Function == InspectraAnalogSignalFunction.AlarmLimit || fn.Function == InspectraAnalogSignalFunction.UpperLimit)
          eventNumber = CycleTeachSettings.EventNumber2;
        if (eventNumber >= 0 && monitoredBandValues.ContainsKey(eventNumber))
          return true;
      }
      // Delta sums are whole-cycle quantities, so they are offered for negative band numbers as
      // well as for the live last band.
      if (((fn.Number == InspectraCycleProfile.LastBandNumber) && LiveUpdates) || (fn.Number < 0))
      {
        if (fn.Function == InspectraAnalogSignalFunction.TeachAbsoluteDelta)
          return true;
        if (fn.Function == InspectraAnalogSignalFunction.TeachRelativeDelta)
          return true;
      }
      return base.CanGetValue(fn);
    }

    public override double? GetValue(FunctionAndNumber fn)
    {
      // In live mode, the last band number is rewritten to the most recently completed band. For
      // example, bandProgressIndex 3 reads band 2. Before any band completes (index 0), the answer
      // is null.
      bool bGetFromProgress = fn.Number == InspectraCycleProfile.LastBandNumber && LiveUpdates;
      if (bGetFromProgress)
      {
        if (bandProgressIndex <= 0)
          return null;

        fn.Number = bandProgressIndex - 1;
      }

      // This range test relies on the enum declaring AlertLimit through LowerLimit contiguously.
      // Alert and lower map to event 1, alarm and upper to event 2.
      if ((fn.Function >= InspectraAnalogSignalFunction.AlertLimit) && (fn.Function <= InspectraAnalogSignalFunction.LowerLimit))
      {
        int eventNumber = -1;
        if (fn.Function == InspectraAnalogSignalFunction.AlertLimit || fn.Function == InspectraAnalogSignalFunction.LowerLimit)
          eventNumber = CycleTeachSettings.EventNumber1;
        else if (fn.Function == InspectraAnalogSignalFunction.AlarmLimit || fn.Function == InspectraAnalogSignalFunction.UpperLimit)
          eventNumber = CycleTeachSettings.EventNumber2;

        CycleBandValues values;
        // Limits are returned regardless of Finished. If the band has no entry, control falls
        // through to the later checks and the base.
        if (eventNumber >= 0 && monitoredBandValues.TryGetValue(fn.Number, out values))
        {
          return values.GetLimit(eventNumber);
        }
      }
      // Deltas and differences are only answered while a band is live or after the cycle has
      // finished; before that, the base calculation handles the request.
      if (bGetFromProgress || Finished)
      {
        if (fn.Function == InspectraAnalogSignalFunction.TeachAbsoluteDelta)
        {
          if (CycleTeachSettings.DeltaCalculationType == InspectraTeachDeltaCalculationType.Average)
            return AbsoluteDeltaSum / (bGetFromProgress ? bandProgressIndex : CycleSettings.Dict.Count);

          return AbsoluteDeltaSum;
        }
        if (fn.Function == InspectraAnalogSignalFunction.TeachRelativeDelta)
        {
          if (CycleTeachSettings.DeltaCalculationType == InspectraTeachDeltaCalculationType.Average)
            return 100.0 * RelativeDeltaSum / (bGetFromProgress ? bandProgressIndex : CycleSettings.Dict.Count);

          return 100.0 * RelativeDeltaSum;
        }
        if ((fn.Function == InspectraAnalogSignalFunction.TeachPercentualDifference) ||
          (fn.Function == InspectraAnalogSignalFunction.TeachAbsoluteDifference))
        {
          int eventNumber1 = CycleTeachSettings.EventNumber1;
          int eventNumber2 = CycleTeachSettings.EventNumber2;
          CycleBandValues values;
          if (monitoredBandValues.TryGetValue(fn.Number, out values))
          {
            // In alert/alarm mode only the alarm limit (event 2) is compared. In lower/upper mode
            // both limits must be configured, and the helpers return the larger overshoot.
            if (CycleTeachSettings.EventMode == InspectraEventMode.AlertAlarm)
            {
              if (eventNumber2 >= 0)
              {
                double alarmLimit = values.GetLimit(eventNumber2);
                if (fn.Function == InspectraAnalogSignalFunction.TeachAbsoluteDifference)
                  return AbsoluteDifference.GetAbsoluteDifferenceAlertAlarm(values.Value, alarmLimit);
                return PercentualDifference.GetPercentualDifferenceAlertAlarm(values.Value, alarmLimit);
              }
            }
            else // LowerUpper
            {
              if (eventNumber1 >= 0 && eventNumber2 >= 0)
              {
                double lower = values.GetLimit(eventNumber1);
                double upper = values.GetLimit(eventNumber2);
                if (fn.Function == InspectraAnalogSignalFunction.TeachAbsoluteDifference)
                  return AbsoluteDifference.GetBiggestAbsoluteDifferenceLowerUpper(values.Value, lower, upper);
                return PercentualDifference.GetBiggestPercentualDifferenceLowerUpper(values.Value, lower, upper);
              }
            }
          }
        }
      }
      // This is reached for other functions, or when the band or the needed event numbers are
      // missing.
      return base.GetValue(fn);
    }

    private TeachReferenceValues GetReferenceValues(int bandNumber)
    {
      CycleBandValues values;
      if (monitoredBandValues.TryGetValue(bandNumber, out values))
        return values.ReferenceValues;

      // Bands without a monitored entry get a freshly constructed reference value.
      return new TeachReferenceValues(true);
    }

    protected override void AddEventResults(BandResult br)
    {
      // Teach event results are appended after the base ones, one per configured event number
      // (negative means not configured). Unmonitored bands add nothing.
      base.AddEventResults(br);

      CycleBandValues values;
      if (!monitoredBandValues.TryGetValue(br.BandNumber, out values))
        return;

      int eventNumber1 = CycleTeachSettings.EventNumber1;
      int eventNumber2 = CycleTeachSettings.EventNumber2;
      if (eventNumber1 >= 0)
      {
        EventResult er = new EventResult(eventNumber1, true);
        er.Limit = values.GetLimit(eventNumber1);
        er.Value = values.GetEventValue(eventNumber1);
        br.AddEventResult(er);
      }

      if (eventNumber2 >= 0)
      {
        EventResult er = new EventResult(eventNumber2, true);
        er.Limit = values.GetLimit(eventNumber2);
        er.Value = values.GetEventValue(eventNumber2);
        br.AddEventResult(er);
      }
    }

    public void InjectLimit(int bandNr, int eventNumber, double limit)
    {
      CycleBandValues values;
      if (monitoredBandValues.TryGetValue(bandNr, out values))
      {
        // Even event numbers go to Limit1 and odd ones to Limit2. For example, event 4 sets Limit1
        // and event 5 sets Limit2. Unknown band numbers are ignored.
        if (eventNumber % 2 == 0)
          values.Limit1 = limit;
        else
          values.Limit2 = limit;
      }
    }

    public void InjectReference(int bandNr, TeachReferenceValues v)
    {
      CycleBandValues values;
      if (monitoredBandValues.TryGetValue(bandNr, out values))
      {
        // Replaces the reference values returned by GetReferenceValues and passed to
        // ConstructBandResult for this band; unknown band numbers are ignored.
        values.ReferenceValues = v;
      }
    }

    protected override void CalculateValuesWhenFinished()
    {
      base.CalculateValuesWhenFinished();
      // Runs after the base finish so that allValues is complete before the ranking reads it.
      CalculateBandResultsForSignals();
    }

    protected void CalculateBandResultsForSignals()
    {
      InspectraAnalogSignalFunction monitoredFunction = CycleTeachSettings.MonitoredFunction;

      // Without live updates, the monitored values are refreshed from the final allValues for
      // every used band before ranking.
      if (!LiveUpdates)
      {
        for (int bandNumber = 0; bandNumber <= CycleSettings.MaxBandNumber; bandNumber++)
        {
          if (CycleSettings.IsBandUsed(bandNumber))
            monitoredBandValues[bandNumber].Value = allValues[new FunctionAndNumber(monitoredFunction, bandNumber)];
        }
      }

      InspectraEventMode eventMode = CycleTeachSettings.EventMode;

      List<KeyValuePair<int, CycleBandValues>> kvpList = new List<KeyValuePair<int, CycleBandValues>>(monitoredBandValues);

      if (eventMode == InspectraEventMode.LowerUpper)
      {
        // Only bands where at least one event is set are ranked; bands within both limits drop
        // out.
        kvpList.RemoveAll(x => !x.Value.GetEventValue(CycleTeachSettings.EventNumber1) && !x.Value.GetEventValue(CycleTeachSettings.EventNumber2));

        // absolute numbers of worst relative delta (percentual difference)
        kvpList.Sort(delegate (KeyValuePair<int, CycleBandValues> y, KeyValuePair<int, CycleBandValues> x)
        {
          // The delegate's parameters are named in reverse order (y, then x), so comparing x to y
          // sorts by descending absolute percentual difference, worst band first.
          var xDiff = Math.Abs(PercentualDifference.GetBiggestPercentualDifferenceLowerUpper(x.Value.Value, x.Value.Limit1, x.Value.Limit2));
          var yDiff = Math.Abs(PercentualDifference.GetBiggestPercentualDifferenceLowerUpper(y.Value.Value, y.Value.Limit1, y.Value.Limit2));
          return xDiff.CompareTo(yDiff);
        });
      }
      else // AlertAlarm
      {
        // In alert/alarm mode, only bands whose alarm event is set are ranked.
        kvpList.RemoveAll(x => !x.Value.GetEventValue(CycleTeachSettings.EventNumber2));

        // relative delta (percentual difference) of Alarm can be negative
        // sort for both: if PercentualDifference is the same, sort by absolute value of PercentualDifference for Alert
        kvpList.Sort(delegate (KeyValuePair<int, CycleBandValues> y, KeyValuePair<int, CycleBandValues> x)
        {
          // The primary key is the alarm-limit difference, descending. Math.Abs makes negative
          // differences rank by size.
          var Diff = Math.Abs(PercentualDifference.GetPercentualDifferenceAlertAlarm(x.Value.Value, x.Value.Limit2));
          var DiffY = Math.Abs(PercentualDifference.GetPercentualDifferenceAlertAlarm(y.Value.Value, y.Value.Limit2));
          if (Diff != DiffY)
            return Math.Abs(Diff).CompareTo(Math.Abs(DiffY));

          // On an exact tie of the alarm difference, the alert-limit (Limit1) difference decides,
          // also descending.
          Diff = Math.Abs(PercentualDifference.GetPercentualDifferenceAlertAlarm(x.Value.Value, x.Value.Limit1));
          DiffY = Math.Abs(PercentualDifference.GetPercentualDifferenceAlertAlarm(y.Value.Value, y.Value.Limit1));
          return Math.Abs(Diff).CompareTo(Math.Abs(DiffY));
        });
      }

      List<int> bandNumbers = new List<int>();
      // Takes the top NrBandsForSignals band numbers, or fewer if fewer bands triggered, in
      // ranking order.
      for (int i = 0; i < Math.Min(kvpList.Count, CycleTeachSettings.NrBandsForSignals); i++)
      {
        bandNumbers.Add(kvpList[i].Key);
      }
      // The result dictionary is keyed by band number, so each rank position is looked up by its
      // key to keep the worst-first order in the array.
      SortedDictionary<int, BandResult> brs = GetBandAndEventResults(bandNumbers, true);
      for (int i = 0; i < bandNumbers.Count; i++)
      {
        bandResultsForSignals[i] = brs[bandNumbers[i]] as IncycleTeachBandResult;
      }
    }


    protected void UpdateAbsoluteDeltaSum(int bandNumber)
    {
      if (!CycleSettings.IsBandUsed(bandNumber))
        return;

      CycleBandValues values;
      if (!monitoredBandValues.TryGetValue(bandNumber, out values))
        return;

      // Adds at most one term per band. In alert/alarm mode only event 2 counts. For example,
      // value 12 against alarm limit 10 adds 2.
      if (CycleTeachSettings.EventMode == InspectraEventMode.AlertAlarm)
      {
        // only test the alarm (event 2) difference
        if (values.GetEventValue(CycleTeachSettings.EventNumber2))
        {
          double evalue = values.GetLimit(CycleTeachSettings.EventNumber2);
          AbsoluteDeltaSum += Math.Abs(evalue - values.Value);
        }
      }
      else //Lower/Upper
      {
        // In lower/upper mode, event 1 takes priority; event 2 counts only when event 1 is not
        // set.
        if (values.GetEventValue(CycleTeachSettings.EventNumber1))
        {
          double evalue = values.GetLimit(CycleTeachSettings.EventNumber1);
          AbsoluteDeltaSum += Math.Abs(evalue - values.Value);
        }
        else if (values.GetEventValue(CycleTeachSettings.EventNumber2))
        {
          double evalue = values.GetLimit(CycleTeachSettings.EventNumber2);
          AbsoluteDeltaSum += Math.Abs(evalue - values.Value);
        }
      }
    }

    protected void UpdateRelativeDeltaSum(int bandNumber)
    {
      if (!CycleSettings.IsBandUsed(bandNumber))
        return;

      CycleBandValues values;
      if (!monitoredBandValues.TryGetValue(bandNumber, out values))
        return;

      if (CycleTeachSettings.EventMode == InspectraEventMode.AlertAlarm)
      {
        // only test the alarm (event 2) difference
        if (values.GetEventValue(CycleTeachSettings.EventNumber2))
        {
          double evalue = values.GetLimit(CycleTeachSettings.EventNumber2);
          // Limits of zero or below are skipped to avoid dividing by zero or by a negative number.
          // For example, value 12 against limit 10 adds 0.2.
          if (evalue > 0)
            RelativeDeltaSum += Math.Abs(evalue - values.Value) / evalue;
        }
      }
      else //Lower/Upper
      {
        if (values.GetEventValue(CycleTeachSettings.EventNumber1))
        {
          double evalue = values.GetLimit(CycleTeachSettings.EventNumber1);
          if (evalue > 0)
            RelativeDeltaSum += Math.Abs(evalue - values.Value) / evalue;
        }
        else if (values.GetEventValue(CycleTeachSettings.EventNumber2))
        {
          double evalue = values.GetLimit(CycleTeachSettings.EventNumber2);
          if (evalue > 0)
            RelativeDeltaSum += Math.Abs(evalue - values.Value) / evalue;
        }
      }
    }

    public void UpdateCondition(int newCondition)
    {
      // The first report (Condition -1) is always taken. Any later different value sets
      // int.MaxValue, and that state sticks, because further values differ from it. For example,
      // the sequence 2, 2, 3 ends at int.MaxValue.
      if ((Condition >= 0) && (Condition != newCondition))
        Condition = int.MaxValue; // if condition would toggle; better to wait for Start/Stop
      else
        Condition = newCondition;
    }

    public void UpdateLearningAllowed(bool bLearningAllowed)
    {
      this.bLearningAllowed = bLearningAllowed;
    }

    /// <summary>
    /// Learning needs both the external permission and a condition that stayed stable through the
    /// cycle.
    /// </summary>
    public bool LearningAllowed => bLearningAllowed && (Condition != int.MaxValue);

    public bool ValidCondition => (Condition != int.MaxValue);

    /// <summary>
    /// A condition that toggled also marks the whole cycle invalid.
    /// </summary>
    public override bool Invalid => base.Invalid || !ValidCondition;
  }
}
