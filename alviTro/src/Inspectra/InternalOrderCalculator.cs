using System;
using System.Collections.Generic;
using cytaRio.Shared.Preprocessing;

namespace cytaRio.Shared.Inspectra
{
  internal struct DoubleEx
  {
    public static unsafe bool IsNaNOrInfinity(double d)
    {
      // Clears the sign bit. Any remaining pattern at or above the all-ones exponent is infinity
      // or NaN, so one compare covers both signs.
      return (*((long*)&d) & long.MaxValue) >= 0x7ff0000000000000;
    }
  }

  internal struct SingleEx
  {
    public static unsafe bool IsNaNOrInfinity(float f)
    {
      // Single-precision counterpart of the test above, with an 8-bit exponent mask.
      return (*((int*)&f) & int.MaxValue) >= 0x7f800000;
    }
  }

  public struct Int32Ex
  {
    public static bool IsMaxOrMin(int number)
    {
      if (number == int.MaxValue || number == int.MinValue)
      {
        return true;
      }
      return false;
    }
  }

  /// <summary>
  /// Calculates the OrderTrace from Measurementdata.
  /// </summary>
  public class InternalOrderCalculator
  {
    protected long startX;
    protected long lastX;
    protected OrderCalculationProperties properties;
    protected InspectraUnit speedSignalUnit;
    protected InspectraSpeedType speedType;
    protected int numberOfSamples;
    protected int nbSamplesOverlap;
    protected int nbSamplesPeriod;
    protected IOrderSpeedIterator orderSignalIterator;

    //array fo rcalculated samplepoints
    protected const int spInitialLength = 100;
    protected long[] spArray;
    protected int spUsedLength;
    protected int spUsedLength_AfterDownSampling;

    protected Dictionary<long, long> requiredStartRealStamps_syncKey;
    //to detect start of first mesurment to write only first averages
    private long lastStartSyncStamp;

    //to remove old samples from the pipeline
    protected SortedDictionary<long, long> requiredStartRealStamps_realKey;

    protected List<SynchrTimestamp> requiredEndSyncStamps;
    private SynchrTimestamp lastRequiredXValues;

    protected long sampleCounter;
    protected long sampleCounter_afterDownSampling;

    protected long oldestX; // must be before the the oldest sample required for calculating all ordertraces

    /// <summary>
    /// Gap between two generated sample points, in timestamp units, beyond which the accumulated
    /// phase is discarded and counting restarts.
    /// </summary>
    public const long MaxRange = 90000000; //  ==  max Time from on sample to the next!

    // time resolution based on rpm * timebase / cycletime
    private readonly double timebasedResolution;
    // needed when pulsecounter is used so that it takes
    // 2 pulses one sample and the remainder is stored for next calculation
    private double remainder;
    private long lastSampleX;
    // needed to calculate from speed pulses
    private int previousPulseCounter;
    private bool bLastValue;
    // counts number of signal values containing no change (speed pulses)
    private long integrationCount;

    private Filter antiAliasingFilter;
    private static FilterConfiguration antiAliasingFilterConfiguration;
    const int antiAliasingFilterTimebase = 100000;

    /// <summary>
    /// Continous calculation of orderRpmValues.
    /// Constructor must be called only once for each measurement.
    /// </summary>
    /// <param name="startX">x-Value(timestamp) of first sample to be used for order calculations.</param> 
    public InternalOrderCalculator(long startX, OrderCalculationProperties properties,
        InspectraSpeedType speedType, InspectraUnit speedSignalUnit, int numberOfSamples, int nbSamplesOverlap,
        IOrderSpeedIterator orderSignalIterator, double orderRes)
    {
      this.startX = startX;
      lastX = startX;
      this.properties = properties;
      this.speedType = speedType;
      this.speedSignalUnit = speedSignalUnit;

      this.numberOfSamples = numberOfSamples;
      this.nbSamplesOverlap = nbSamplesOverlap;
      // Stride between the starts of successive averages, e.g. 1024 samples with 512 overlap
      // advances by 512.
      this.nbSamplesPeriod = numberOfSamples - nbSamplesOverlap;

      this.orderSignalIterator = orderSignalIterator;

      spArray = new long[spInitialLength];
      sampleCounter = 0;
      sampleCounter_afterDownSampling = 0;
      spUsedLength = 0;
      spUsedLength_AfterDownSampling = 0;

      requiredEndSyncStamps = new List<SynchrTimestamp>();
      requiredStartRealStamps_syncKey = new Dictionary<long, long>();
      requiredStartRealStamps_realKey = new SortedDictionary<long, long>();

      lastSampleX = -1;
      remainder = 0.0;

      //initialize with value for speedsignal.time_base_rpm == 100000
      timebasedResolution = orderRes * 1e+7 / orderSignalIterator.Timebase;

      if (properties.EnableOrderAntiAliasing)
      {
        // order resolution was specified in line per revolution
        timebasedResolution /= 2;

        InitAntiAliasingFilter();
      }

      // Number of signal steps since the last pulse change, starting at 1 so the first speed
      // division is never by zero.
      integrationCount = 1;
    }

    public InternalOrderCalculator(long startX, OrderCalculationProperties properties,
        InspectraSpeedType speedType, InspectraUnit speedSignalUnit, int numberOfSamples, int nbSamplesOverlap,
        IOrderSpeedIterator orderSignalIterator)
      : this(startX, properties, speedType, speedSignalUnit, numberOfSamples, nbSamplesOverlap, orderSignalIterator, properties.OrderResolution)
    {
    }

    /// <summary>
    /// Calculates the sample points in RPM
    /// </summary>
    /// <param name="lastX">x-Value(timestamp) up to where the rpm ranges shall be calculated</param>
    public void CalculateSamplePoints(long lastX)
    {
      // Calls with a timestamp not beyond the last processed one do nothing, so repeated or
      // backward calls are harmless.
      if (this.lastX >= lastX)
      {
        // nothing to do already was done
        return;
      }

      // Order matters: points are generated first, then start and end stamps are derived from
      // them, and only after that are caches and the array shrunk. oldestX is recomputed last from
      // the remaining starts.
      long cycleStart = this.lastX;
      this.lastX = lastX;

      // calculate sample points
      CalculateSamplePointsInternal(cycleStart, lastX);

      // use calculated samplepoints
      UpdateRequiredStartXValues(cycleStart);

      // use calculated samplepoints
      UpdateRequiredEndXValues();

      // remember previous oldestX
      long prevOldestX = GetOldestX();

      // remove unnecessary cached sample points
      ShrinkStartXValues(cycleStart);

      // finally remove unnecessary stored samplepoints
      ShrinkSamplepointArray();

      // recalculate oldestX, because start values may have been removed by ShrinkStartXValues
      UpdateOldestX(prevOldestX);
    }

    private void CalculateSamplePointsInternal(long start, long end)
    {
      int time_base = orderSignalIterator.Timebase;
      int nbPoints = 0;
      long pos = start;
      bool speedSignalUnitIsRpm = (speedSignalUnit == InspectraUnit.rpm);
      // The 20% margin lets brief overspeed still count. Anything above it resets the accumulated
      // phase instead of generating points.
      double maxSpeed = properties.GetOrderMaximumSpeedToUse(speedSignalUnitIsRpm) * 1.2; // Order maximum speed must be 1.2 times speed maximum of speedsignal

      // positional based calculation
      if (speedType == InspectraSpeedType.SpeedAnalog)
      {
        while (pos < end)
        {
          double od = orderSignalIterator.GetAnalogOrderValue(pos);
          if (!DoubleEx.IsNaNOrInfinity(od))
          {
            bool speedSignalWasOutOfRange = od > maxSpeed;
            od = Math.Min(od, maxSpeed);
            od = ScaleSpeedValue(od);

            // A non-positive or clipped speed resets the phase and moves lastSampleX forward, so a
            // later gap check does not span the invalid part.
            if (od <= 0.0 || speedSignalWasOutOfRange)
            {
              lastSampleX = pos; //to avoid overflow
              remainder = 0.0;
            }
            else
            {
              if (lastSampleX > 0 && (pos - lastSampleX) > MaxRange)
              {
                remainder = 0.0;
                lastSampleX = pos;
              }

              remainder += od;
              if (remainder >= timebasedResolution)
              {
                // generate one or more samples
                int nbProvide = (int)(remainder / timebasedResolution);
                if (nbProvide > 0)
                {
                  if (nbPoints + nbProvide > spArray.Length)
                  {
                    // Grows to four times the need, so that repeated small overflows do not resize
                    // on every call.
                    IncreaseSamplepointArray((nbPoints + nbProvide) * 4);
                  }

                  remainder -= nbProvide * timebasedResolution;
                  if (nbProvide == 1)
                  {
                    spArray[nbPoints++] = pos;
                    lastSampleX = pos;
                  }
                  else
                  {
                    // Several points from one step are spread linearly between the previous point
                    // and pos, e.g. 3 points over 300 units land at +100, +200 and +300.
                    long first = (lastSampleX < 0) ? start : lastSampleX;
                    long span = pos - first;
                    for (int n = 1; n <= nbProvide; ++n)
                      spArray[nbPoints++] = first + (n * span) / nbProvide;

                    lastSampleX = spArray[nbPoints - 1];
                  }
                }
              }
            }
          }

          pos += time_base;
        }
      }
      // speed pulses based calculation
      else
      {
        bool digVal = orderSignalIterator.GetDigitalOrderValue(start);
        int pulseCount = (int)orderSignalIterator.GetAnalogOrderValue(start);

        bool pulseCounterMode = speedType == InspectraSpeedType.SpeedPulseCounter;

        // A partial final step is dropped, since integer division truncates.
        int numberOfSignalValues = (int)((end - start) / time_base);
        for (int index = 0; index < numberOfSignalValues; ++index)
        {
          int counterValue;

          bool isLast = (index == numberOfSignalValues - 1);

          if (pulseCounterMode)
          {
            counterValue = pulseCount;
            // go to next sample
            if (!isLast)
            {
              pulseCount = (int)orderSignalIterator.NextAnalogValue();
            }
          }
          else
          {
            // calculate the pulse count from digital value
            // it's actually always 1 but since the high level could spread over more samples count it
            if (digVal && !bLastValue)
              counterValue = previousPulseCounter + 1;
            else
              counterValue = previousPulseCounter;

            // backup last
            bLastValue = digVal;

            // go to next sample
            if (!isLast)
            {
              digVal = orderSignalIterator.NextDigitalValue();
            }
          }

          if (counterValue != previousPulseCounter && !DoubleEx.IsNaNOrInfinity(counterValue))
          {
            double od = counterValue - previousPulseCounter;
            // can't be minus
            if (od < 0)
              od = 1;

            // Revolutions per timestamp unit, scaled by 1e7, over all steps since the last change.
            // E.g. 2 pulses at 1 pulse/rev over 4 steps of 100 give 2/400*1e7 = 50000.
            od = (od / properties.OrderPulsesPerRevolution) / (integrationCount * time_base) * 1e7;


            //limit speed to speed slightly higher than maximum
            //if this maximum is exceeded reset everything in the invalid part!
            bool speedSignalWasOutOfRange = lastSampleX > 0 && (pos - lastSampleX) > MaxRange;

            if (od > maxSpeed || speedSignalWasOutOfRange)
            {
              remainder = 0.0;
              lastSampleX = pos; //to avoid overflow
            }
            else
            {
              double speed = Math.Min(od, maxSpeed);
              // Multiplied back by the steps integrated, so the accumulated phase covers the whole
              // interval and not just one step.
              speed *= integrationCount;

              remainder += speed;
              if (remainder >= timebasedResolution)
              {
                // generate one or more samples
                int nbProvide = (int)(remainder / timebasedResolution);
                if (nbProvide > 0)
                {
                  if (nbPoints + nbProvide > spArray.Length)
                  {
                    IncreaseSamplepointArray((nbPoints + nbProvide) * 4);
                  }

                  remainder -= nbProvide * timebasedResolution;
                  if (nbProvide == 1)
                  {
                    spArray[nbPoints++] = pos;
                    lastSampleX = pos;
                  }
                  else
                  {
                    long first = (lastSampleX < 0) ? start : lastSampleX;
                    long span = pos - first;

                    for (int n = 1; n <= nbProvide; ++n)
                      spArray[nbPoints++] = first + (n * span) / nbProvide;

                    lastSampleX = spArray[nbPoints - 1];
                  }
                }
              }
            }

            integrationCount = 1;
            previousPulseCounter = counterValue;
          }
          else
          {
            integrationCount++;
          }

          pos += time_base;
        }
      }

      spUsedLength = nbPoints;
      if (properties.EnableOrderAntiAliasing)
      {
        // Decimation by 2 keeps every other point. The parity fix-up below keeps the downsampled
        // counter aligned with the even positions of the raw counter.
        spUsedLength_AfterDownSampling = spUsedLength / 2;
        // when the sample counter was at a uneven position and we have now collected an uneven number of samples
        // we will be one sample further than we expected
        // therfore we will remove one sample from our list so that we are with our sample counters synchronous again 
        // and use the new first for averaging
        if ((sampleCounter % 2 == 0) && (spUsedLength % 2 == 1))
        {
          ++spUsedLength_AfterDownSampling;
        }  
      }
      else
      {
        spUsedLength_AfterDownSampling = spUsedLength;
      }
    }

    /// <summary>
    /// apply optional speed offsets, convert rpm to rps
    /// </summary>
    private double ScaleSpeedValue(double speed)
    {
      //speed might not require conversion!!
      if (speedSignalUnit == InspectraUnit.rpm)
      {
        speed /= 60;
      }
      return speed;
    }

    private void UpdateRequiredStartXValues(long cycleStart)
    {
      // Only before the first start has been recorded; registers the trigger start so the very
      // first average begins at startX.
      if (lastStartSyncStamp == 0)
      {
        // test if samples available soon due to timeshift
        long syncStamp = numberOfSamples - 1;
        if (!requiredStartRealStamps_syncKey.ContainsKey(syncStamp))
          requiredStartRealStamps_syncKey.Add(syncStamp, startX);
      }

      // test for new starts of first cycle

      int stampIncrement = numberOfSamples - nbSamplesOverlap;
      while (lastStartSyncStamp + stampIncrement < sampleCounter_afterDownSampling + spUsedLength_AfterDownSampling)
      {
        // store new X at start.X-1
        lastStartSyncStamp += stampIncrement;

        // speed stamp
        int speedStamp = (int)(lastStartSyncStamp - sampleCounter_afterDownSampling);

        //optional Anti Aliasing Filtering (decimation of input)
        if (properties.EnableOrderAntiAliasing)
        {
          // Maps a downsampled index back to the raw point array: double it, plus one when the raw
          // counter is odd.
          speedStamp *= 2;
          if (sampleCounter % 2 == 1)
          {
            speedStamp++;
          }
        }

        if (speedStamp < spArray.Length)
        {
          // can be smaller due to limited amount of data used previously
          long realStartStamp = Math.Max(spArray[speedStamp], cycleStart);

          long syncKey = lastStartSyncStamp + (numberOfSamples - 1);

          // Dictionary.Add throws on a duplicate key, so each sync key must be produced only once.
          requiredStartRealStamps_syncKey.Add(syncKey, realStartStamp);
        }
      }
    }

    private void ShrinkStartXValues(long cycleStart)
    {
      if (lastRequiredXValues == null)
      {
        return;
      }

      // find first needed starttimestamp
      List<long> removeSyncKeys = new List<long>();
      List<long> removeRealKeys = new List<long>();

      foreach (KeyValuePair<long, long> kvp in requiredStartRealStamps_syncKey)
      {
        long endSyncStamp = kvp.Key;
        long endRealStamp = GetEndRealStampFromStartRealStamp(kvp.Value);

        if (endRealStamp < 0) continue;

        // Only starts whose averages have already been emitted and that end before this cycle are
        // dropped.
        if (endSyncStamp <= lastRequiredXValues.EndSyncStamp
                  && endRealStamp < cycleStart)
        {
          removeSyncKeys.Add(endSyncStamp);
          removeRealKeys.Add(endRealStamp);
        }
      }

      foreach (long key in removeSyncKeys)
        requiredStartRealStamps_syncKey.Remove(key);

      foreach (long key in removeRealKeys)
        requiredStartRealStamps_realKey.Remove(key);
    }

    private long GetEndRealStampFromStartRealStamp(long startRealStamp)
    {
      foreach (KeyValuePair<long, long> kvp in requiredStartRealStamps_realKey)
      {
        if (kvp.Value == startRealStamp) return kvp.Key;
      }
      return -1;
    }

    public void UpdateOldestX(long prevOldestX)
    {
      long candidate = long.MaxValue;
      foreach (KeyValuePair<long, long> kvp in requiredStartRealStamps_syncKey)
      {
        candidate = Math.Min(candidate, kvp.Value);
      }

      // An empty set yields -1, meaning no sample needs to
      // be kept.
      oldestX = (candidate == long.MaxValue) ? -1 : candidate;
    }

    public long GetOldestX()
    {
      return oldestX;
    }

    public List<InspectraAverageRange> GetCurrentRanges(long cycleStart, long cycleEnd)
    {
      List<InspectraAverageRange> ranges = new List<InspectraAverageRange>();
      foreach (SynchrTimestamp st in requiredEndSyncStamps)
      {
        ranges.Add(st.GetRange());
      }
      return ranges;
    }

    /// <summary>
    /// Create RPM ranges for averaging.
    /// </summary>
    private void UpdateRequiredEndXValues()
    {
      long nextExpectedStamp;

      if (lastRequiredXValues != null)
      {
        // next required timestamp is (end + 1) of last required times stamp
        nextExpectedStamp = lastRequiredXValues.EndSyncStamp + 1 + nbSamplesPeriod;
      }
      else
      {
        //very first cyle, the stamps shall align with the trigger timestamp
        nextExpectedStamp = numberOfSamples;
      }

      requiredEndSyncStamps.Clear();

      bool isOdd = (sampleCounter % 2 == 1);

      long initialSampleCounter_afterDownsampling = sampleCounter_afterDownSampling;
      // Counters advance before the loop, so speedStamp is computed relative to the count at the
      // start of this cycle.
      sampleCounter_afterDownSampling += spUsedLength_AfterDownSampling;
      sampleCounter += spUsedLength;

      // as long as data is available
      while (nextExpectedStamp <= sampleCounter_afterDownSampling)
      {
        int speedStamp = (int)(nextExpectedStamp - initialSampleCounter_afterDownsampling) - 1;
        if (properties.EnableOrderAntiAliasing)
        {
          speedStamp *= 2;
          if (isOdd)
          {
            speedStamp++;
          }
        }

        // Stops at the first end not yet in the array and keeps nextExpectedStamp, so it is
        // retried on the next cycle through lastRequiredXValues.
        if (speedStamp < 0 || speedStamp >= spArray.Length)
        {
          // leave loop and keep position
          break;
        }

        long stamp = spArray[speedStamp];
        // stamp is end of average range

        long expectedKey = nextExpectedStamp - 1;
        long startVal;
        // A missing start leaves startVal at 0.
        requiredStartRealStamps_syncKey.TryGetValue(expectedKey, out startVal);
        SynchrTimestamp syncStamp = new SynchrTimestamp(expectedKey, stamp, startVal);
        requiredEndSyncStamps.Add(syncStamp);
        requiredStartRealStamps_realKey[stamp] = startVal;

        // next stamp
        nextExpectedStamp += nbSamplesPeriod;

        // remember for next
        lastRequiredXValues = syncStamp;
      }

    }

    public List<SynchrTimestamp> GetRequiredEndXValues()
    {
      return requiredEndSyncStamps;
    }

    internal List<SyncrTimestampStart> GetRequiredStartXValues(long start, long end)
    {
      List<SyncrTimestampStart> requiredStamps = new List<SyncrTimestampStart>();
      foreach (var kvp in requiredStartRealStamps_syncKey)
      {
        if (kvp.Value >= start && kvp.Value < end)
        {
          SyncrTimestampStart ss = new SyncrTimestampStart();
          ss.StartRealX = kvp.Value;
          ss.EndSyncStamp = kvp.Key;
          requiredStamps.Add(ss);
        }
      }
      return requiredStamps;
    }

    private void IncreaseSamplepointArray(int requiredSize)
    {
      Array.Resize(ref spArray, requiredSize);
    }

    private void ShrinkSamplepointArray()
    {
      // Shrinks only when less than a quarter is used, to half the capacity, so growth and shrink
      // do not alternate. The contents of this cycle are kept.
      if (spUsedLength * 4 < spArray.Length)
      {
        long[] newArray = new long[2 * spUsedLength];
        for (int n = 0; n < spUsedLength; ++n)
          newArray[n] = spArray[n];

        spArray = newArray;
      }
    }

    public double[] ApplyOrderCalculations(IOrderVibrationIterator orderInputIterator, long end, ref long sampleCounterOfFirstValue_afterDownsampling)
    {
      int usedLength = spUsedLength;
      // Points at or beyond end are cut off, since the vibration data there may not be available
      // yet.
      if (lastSampleX >= end)
      {
        for (int index = 0; index < spUsedLength; ++index)
        {
          if (spArray[index] >= end)
          {
            usedLength = index;
            break;
          }
        }
      }

      double[] inputValues = new double[usedLength];

      for (int index = 0; index < usedLength; ++index)
      {
        // take one value per time
        inputValues[index] = orderInputIterator.GetValue(spArray[index]);
      }

      sampleCounterOfFirstValue_afterDownsampling = sampleCounter_afterDownSampling - spUsedLength_AfterDownSampling;

      if (properties.EnableOrderAntiAliasing && antiAliasingFilter != null)
      {
        double[] decimated = new double[spUsedLength_AfterDownSampling];
        // Which of the two raw phases is kept depends on the parity of the raw counter at the
        // start of this cycle, matching the stamp mapping above.
        int start = ((sampleCounter - spUsedLength) % 2 != 0) ? 1 : 0;
        // Every value is filtered, including the dropped ones, so the filter state stays
        // continuous at the full rate.
        for (int index = 0; index < inputValues.Length; ++index)
        {
          double filtered = antiAliasingFilter.Calculate(inputValues[index]);
          //reduce to half of sampling rate(x[i]=x[i*2])
          if (index % 2 == start)
            decimated[index / 2] = filtered;

        }
        return decimated;
      }
      else
      {
        return inputValues;
      }
    }

    private static void InitAntiAliasingFilterConfiguration()
    {
      if (antiAliasingFilterConfiguration != null) return;

      // Shared across all calculators. Built lazily; the static check is not locked, so concurrent
      // first calls may each build it.
      antiAliasingFilterConfiguration = new FilterConfiguration(FilterSelectivity.LowPass, 4, 25.0);
    }

    public static Filter CreateAntiAliasingFilter()
    {
      InitAntiAliasingFilterConfiguration();

      Filter filter = new Filter(antiAliasingFilterConfiguration);
      filter.Initialize(antiAliasingFilterTimebase);

      return filter;
    }

    private void InitAntiAliasingFilter()
    {
      if (properties.EnableOrderAntiAliasing)
      {
        this.antiAliasingFilter = CreateAntiAliasingFilter();
      }
    }
  }
}
