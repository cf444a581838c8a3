/*
 * Supplies the orbit calculation with parameter values and provides small sample filters. An
 * OrbitParameter takes its value from the profile: a fixed number, a static placeholder value, or
 * a signal found by name. COrbitParameters configures one per OrbitPlaceholderType and snapshots
 * all of them at a given X into a COrbitParameterValues, and in automatic-centering mode the
 * offsets are refined by exponential averaging. ProcessedRawData applies a MovingAverager and then
 * a DelayLine while copying a source signal into its own buffer for the current snapshot range.
 */
using System;
using System.Collections.Generic;
using cytaRio.Shared.Enums;
using cytaRio.Shared.Properties;
using qualelia;
using qualelia.Data;
using qualelia.Expressions.Data;

namespace cytaRio.Shared.Inspectra
{
  /// <summary>
  /// One placeholder value. NaN marks a value that is not yet set, and readers see it as 0 through
  /// CurrentValue.
  /// </summary>
  public class OrbitParameter
  {
    public double CurrentValue
    {
      get { return double.IsNaN(this.currentValue) ? 0 : currentValue; }
    }

    public OrbitParameter()
    {
    }

    /// <summary>
    /// Tries sources in order. Automatic-centering offsets succeed with no value because averaging
    /// supplies them later. Next comes a fixed double from the profile, then the placeholder name
    /// looked up in namesToValues, giving a static number or a searched signal. Returns false when
    /// nothing supplies a value or the search returns null.
    /// </summary>
    public bool Configure(InspectraOrbitProfile orbitProfile, Dictionary<string, StaticOrStringValue> namesToValues, OrbitPlaceholderType type, ISignalSearcher signals)
    {
      // Found data lookup value
      if (orbitProfile.OffsetType == OrbitOffsetType.CenterAutomatically)
      {
        if (type == OrbitPlaceholderType.OffsetX || type == OrbitPlaceholderType.OffsetY)
          return true;
      }

      EnumOrDouble<ConfigureFromOutsideEnum> value = orbitProfile.GetOrbitPlaceholder(type);
      if (value != null)
      {
        if (value.IsDoubleValue)
        {
          this.currentValue = value.DoubleValue;
          return true;
        }
        else if (value.IsEnumValue)
        {
          PlaceholderDefinition def = orbitProfile.GetPlaceholderDefinition(type);
          if (def != null)
          {
            StaticOrStringValue static_value;
            if (namesToValues.TryGetValue(def.PlaceholderString, out static_value))
            {
              if (static_value.IsStatic())
              {
                this.currentValue = static_value.StaticValue.NumericValue;
                return true;
              }
              else // search data dictionary
              {
                this.rawData = signals.Search(static_value.StringId);
                return this.rawData != null;
              }
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Only signal-backed parameters change here, and a repeated x skips the seek. rawDataLastX
    /// starts at long.MinValue, so the first real x always reads.
    /// </summary>
    public void Update(long x)
    {
      if (this.rawData == null)
        return;

      if (this.rawDataLastX == x)
        return;

      this.rawData.GotoX(x);
      this.currentValue = this.rawData.CurrentDouble;
      this.rawDataLastX = x;
    }

    /// <summary>
    /// The first value is taken as is; each later one moves the value a quarter of the way toward
    /// v. Example: 10, then 2 gives 8.
    /// </summary>
    public void UpdateWithExponentialAveraging(double v)
    {
      if (double.IsNaN(this.currentValue))
      {
        this.currentValue = v;
        return;
      }

      this.currentValue = this.CurrentValue * 0.75 + v * 0.25;
    }

    protected IChannelDataIterator rawData;
    protected long rawDataLastX = long.MinValue;
    protected double currentValue = double.NaN;
  }

  public class COrbitParameters : RepetitiveParameters
  {
    public COrbitParameters()
    {
    }

    /// <summary>
    /// Returns an empty validation when the profile is not an orbit profile. Otherwise it builds a
    /// fresh parameter for every enum value, replacing earlier ones, and adds one error per
    /// placeholder that fails. Failed parameters stay in the map and read 0.
    /// </summary>
    public override Validation Configure(ProfileBase profile, Dictionary<string, StaticOrStringValue> namesToValues, ISignalSearcher rawDataList)
    {
      Validation validation = new Validation();

      InspectraOrbitProfile orbitProfile = profile as InspectraOrbitProfile;
      if (orbitProfile == null)
        return validation;

      Array arr = Enum.GetValues(typeof(OrbitPlaceholderType));
      OrbitPlaceholderType[] types = new OrbitPlaceholderType[arr.Length];
      for (int i = 0; i < types.Length; ++i)
        types[i] = (OrbitPlaceholderType)arr.GetValue(i);

      for (int i = 0; i < types.Length; ++i)
      {
        OrbitPlaceholderType type = types[i];
        OrbitParameter param = new OrbitParameter();
        this.parameters[type] = param;

        // Try configure
        if (!param.Configure(orbitProfile, namesToValues, type, rawDataList))
          validation.AddErrorMessage(String.Format(Resources.MessageInvalidSignal, EnumUtilityShared.GetStringByEnum(type)));
      }

      return validation;
    }

    /// <summary>
    /// Each call builds a new snapshot, so values already handed out are not changed by later
    /// updates. Signal-backed parameters are moved to x first.
    /// </summary>
    public override RepetitiveParameterValues CreateValues(long x)
    {
      COrbitParameterValues orbitParameterValues = new COrbitParameterValues();

      foreach (KeyValuePair<OrbitPlaceholderType, OrbitParameter> param in this.parameters)
      {
        param.Value.Update(x);
        orbitParameterValues.SetCurrentValue(param.Key, param.Value.CurrentValue);
      }

      return orbitParameterValues;
    }

    /// <summary>
    /// Configure must have run first: the dictionary indexer throws for a missing key, and ?.
    /// guards only a null entry.
    /// </summary>
    public void UpdateOffsetWithExponentialAveraging(double centerXOffset, double centerYOffset)
    {
      this.parameters[OrbitPlaceholderType.OffsetX]?.UpdateWithExponentialAveraging(centerXOffset);
      this.parameters[OrbitPlaceholderType.OffsetY]?.UpdateWithExponentialAveraging(centerYOffset);
    }

    protected Dictionary<OrbitPlaceholderType, OrbitParameter> parameters = new Dictionary<OrbitPlaceholderType, OrbitParameter>();
  }

  /// <summary>
  /// Snapshot of all placeholder values. Unknown types read as 0 and are ignored on write.
  /// </summary>
  public class COrbitParameterValues : RepetitiveParameterValues
  {
    public COrbitParameterValues()
    {
    }

    public double GetCurrentValue(OrbitPlaceholderType type)
    {
      switch (type)
      {
        case OrbitPlaceholderType.OffsetX:
          return this.OffsetX;
        case OrbitPlaceholderType.OffsetY:
          return this.OffsetY;
        case OrbitPlaceholderType.AngleX:
          return this.AngleX;
        case OrbitPlaceholderType.AngleY:
          return this.AngleY;
        case OrbitPlaceholderType.AngleKeyPhasor:
          return this.AngleKeyphasor;
        case OrbitPlaceholderType.ClearanceDiameter:
          return this.ClearanceDiameter;
        case OrbitPlaceholderType.Direction:
          return this.Direction;
      }
      return 0;
    }

    public void SetCurrentValue(OrbitPlaceholderType type, double value)
    {
      switch (type)
      {
        case OrbitPlaceholderType.OffsetX:
          this.OffsetX = value;
          break;
        case OrbitPlaceholderType.OffsetY:
          this.OffsetY = value;
          break;
        case OrbitPlaceholderType.AngleX:
          this.AngleX = value;
          break;
        case OrbitPlaceholderType.AngleY:
          this.AngleY = value;
          break;
        case OrbitPlaceholderType.AngleKeyPhasor:
          this.AngleKeyphasor = value;
          break;
        case OrbitPlaceholderType.ClearanceDiameter:
          this.ClearanceDiameter = value;
          break;
        case OrbitPlaceholderType.Direction:
          this.Direction = value;
          break;
      }
    }

    public double OffsetX;
    public double OffsetY;
    /// <summary>
    /// AngleX, AngleY and AngleKeyphasor are in degrees; ScaleValuesAndAdd converts the sensor
    /// angles to radians.
    /// </summary>
    public double AngleX;
    public double AngleY;
    public double ClearanceDiameter;
    public double AngleKeyphasor;
    /// <summary>
    /// The orbit calculations test only its sign, with a negative value reversing the sample order.
    /// </summary>
    public double Direction;
  }

  /// <summary>
  /// Delays the input by N samples
  /// </summary>
  public class DelayLine
  {
    /// <summary>
    /// Example with 2 samples: inputs 5, 6, 7 return 0, 0, 5. The length must be positive, because
    /// the index wraps by the buffer length.
    /// </summary>
    public DelayLine(int nSamples)
    {
      this.buffer = new double[nSamples];
      this.Reset();
    }

    /// <summary>
    /// Only the index is rewound, so the samples already held are returned again rather than zeros.
    /// </summary>
    public void Reset()
    {
      this.bufIdx = 0;
    }
    
    public double Process(double val)
    {
      double res = this.buffer[this.bufIdx];
      this.buffer[this.bufIdx] = val;
      this.bufIdx = (bufIdx + 1) % this.buffer.Length;
      return res;
    }

    private readonly double[] buffer;
    private int bufIdx = 0;
  }

  public class MovingAverager
  {
    // After this many incremental updates the sum is recalculated exactly
    // to limit the floating point drift.
    private const int StabilityResetBoundary = 10;

    /// <summary>
    /// The window is clamped to at least 1 sample, and more than 100000 throws.
    /// </summary>
    public MovingAverager(int nSamples)
    {
      nSamples = Math.Max(1, nSamples);
      if (nSamples > 100000)
        throw new Exception("Moving average window is too big; maximum 100000 samples");
      this.numberOfValues = nSamples;
      this.buffer = new double[nSamples];
      this.Reset();
    }

    public void Reset()
    {
      this.bufferAddIndex = 0;
      this.nbElementsUsed = 0;
      this.totalSum = 0;
      this.stabilityCounter = 0;
      this.prevInput = 0;
    }
    /// <summary>
    /// Version for boolean values.
    /// </summary>
    public bool Process(bool val)
    {
      // The mean of ones and zeros, so the result is true when at least half the window is true.
      double res = this.Process(val ? 1.0 : 0.0);
      return res >= 0.5;
    }
    
    /// <summary>
    /// NaN and infinite values are replaced by the previous valid input.
    /// This becomes unreliable when too many of them occur.
    /// </summary>
    public double Process(double val)
    {
      bool valueIsNaNOrInfinity = DoubleEx.IsNaNOrInfinity(val);

      double oldValue = this.buffer[this.bufferAddIndex];
      // A bad value is replaced by the last valid input, or by 0 if there was none, and it does
      // not become the new previous input.
      double newValue = valueIsNaNOrInfinity ? this.prevInput : val;

      // Insert a new value to keep the buffer filled
      this.buffer[this.bufferAddIndex] = newValue;
      this.bufferAddIndex = (bufferAddIndex + 1) % this.numberOfValues;

      if (nbElementsUsed >= this.numberOfValues)
      {
        if (this.stabilityCounter < StabilityResetBoundary)
          this.totalSum = totalSum - oldValue + newValue;
        else
        {
          this.totalSum = 0;
          for (int i = 0; i < this.numberOfValues; ++i)
            this.totalSum += this.buffer[i];
          this.stabilityCounter = 0;
        }
      }
      else
      {
        ++nbElementsUsed;
        if (nbElementsUsed >= this.numberOfValues)
        {
          this.totalSum = 0;
          for (int i = 0; i < this.numberOfValues; ++i)
            this.totalSum += this.buffer[i];
        }
        else
          this.totalSum += newValue;
      }

      if (!valueIsNaNOrInfinity)
        prevInput = val;
      this.stabilityCounter++;
      return this.totalSum / this.nbElementsUsed;
    }

    private readonly int numberOfValues;
    private readonly double[] buffer;
    private int bufferAddIndex;
    private int nbElementsUsed;
    private double totalSum = 0;
    private int stabilityCounter = 0;
    private double prevInput = 0;
  }

  /// <summary>
  /// Iterator over a filtered copy of a source signal. The snapshot range is copied once into its
  /// own buffer, averaged and then delayed, and reads within that buffer come from it.
  /// </summary>
  public class ProcessedRawData : IChannelDataIterator
  {
    public ProcessedRawData(SignalId signalId, IChannelDataIterator rawData, int delayNrSamples, int avgWindowSamples, cytaRio.Shared.Preprocessing.IRangeProvider rangeProvider)
    {
      this.sourceRawData = rawData;
      this.rangeProvider = rangeProvider;
      // sourceRawData must already be set here, because Digital and xBase both read the source.
      this.Id = signalId;
      if (this.Digital)
        this.Buffer = new DigitalDataBuffer(this.Id.ToString(), xBase);
      else
        this.Buffer = new AnalogDataBuffer(this.Id.ToString(), xBase);

      // filters
      if (delayNrSamples > 0)
        this.del = new DelayLine(delayNrSamples);
      if (avgWindowSamples > 0)
        this.avg = new MovingAverager(avgWindowSamples);
      
      this.Reset();
    }

    public void Reset()
    {
      this.del?.Reset();
      this.avg?.Reset();
    }

    public DataBuffer Buffer
    {
      get
      {
        return this.buffer;
      }
      // Setting the buffer recreates the read iterator over it.
      set
      {
        this.buffer = value;
        this.data = this.buffer.CreateIterator(
          new TimeRange(-1, -1));
      }
    }
    public int xBase { get { return sourceRawData.xBase; } }
    public long CurrentX { get { return this.data.CurrentX; } }
    public double CurrentDouble { get { return this.data.CurrentDouble; } }
    public bool CurrentBool { get { return this.data.CurrentBool; } }
    /// <summary>
    /// Three cases. An x inside the buffered range reads directly, and an x at or past the snapshot
    /// end also reads without refilling. Any other x refills the buffer for the whole snapshot
    /// range unless the buffer already covers exactly that range.
    /// </summary>
    public void GotoX(long x)
    {
      TimeRange avail = this.buffer.AvailableTime;
      if (x >= avail.Begin && x < avail.End)
      {
        this.data.GotoX(x);
        return;
      }

      TimeRange rng = this.rangeProvider.SnapshotRange;
      if (x >= rng.End)
      {
        this.data.GotoX(x);
        return;
      }

      try
      {
        if (this.buffer.AvailableTime != rng)
        {
          this.buffer.Initialize(rng);
          IChannelDataInserter inserter = this.buffer.CreateInserter();
          long time = rng.Begin;
          int xbase = inserter.xBase;
          // The copy steps by the inserter's base and stops at the range end or the source end.
          // The filters keep their state from earlier fills unless Reset was called.
          this.sourceRawData.GotoX(time);
          while (time < rng.End && !this.sourceRawData.IsEob())
          {
            double val = this.sourceRawData.CurrentDouble;

            // Averaging runs before the delay, so the delay shifts the averaged signal.
            if (this.avg != null)
              val = this.avg.Process(val);
            if (this.del != null)
              val = this.del.Process(val);
      
            inserter.Add(val);
            time += xbase;
            this.sourceRawData.NextX(time);
          }
        }
        this.data.GotoX(x);
        return;
      }
      catch (Exception ex)
      {
        // Failures are logged, then rethrown with a message naming the signal.
        qualelia.Logging.garroVik.Log($"Error delaying raw data of {this.Id}: {ex.Message}");
        throw new Exception(String.Format(Resources.ErrEvaluatingExpression, "InspectraInternalDelay", this.Id.ToString(), ex.Message));
      }
    }
    public void NextX(long x)
    {
      this.data.NextX(x);
    }
    /// <summary>
    /// When this iterator's base differs from the buffer's, it steps by its own base through NextX
    /// instead of one buffer entry.
    /// </summary>
    public void Next()
    {
      if (xBase != this.data.xBase)
      {
        this.data.NextX(this.data.CurrentX + xBase);
        return;
      }
      this.data.Next();
    }
    public bool IsEob()
    {
      return this.data.IsEob();
    }
    public qualelia.Expressions.DataType NativeDataType { get { return sourceRawData.NativeDataType; } }
    public SignalId Id { get; }
    public bool Digital { get { return NativeDataType == qualelia.Expressions.DataType.Bit; } }

    private readonly DelayLine del;
    private readonly MovingAverager avg;
    private readonly cytaRio.Shared.Preprocessing.IRangeProvider rangeProvider;
    
    protected IChannelDataIterator sourceRawData;
    private IChannelDataIterator data;
    private DataBuffer buffer;
  }
}
