using System;
using System.Collections.Generic;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Pairs a signal function with an instance number; Number -1 (DefaultNumber) means no specific
    /// number, and the one-argument constructor sets exactly that.
    /// </summary>
    public struct FunctionAndNumber
    {
        public InspectraAnalogSignalFunction Function;
        public int Number;

        public FunctionAndNumber(InspectraAnalogSignalFunction f, int number)
        {
            Function = f;
            Number = number;
        }
        public FunctionAndNumber(InspectraAnalogSignalFunction f)
        {
            Function = f;
            Number = -1;
        }
    }

    /// <summary>
    /// Base class for a repetitive calculation, e.g. torsional vibration (shaft order) cal
    /// </summary>
    public abstract class RepetitiveCalculation
    {
        public RepetitiveParameterValues ParameterValues;
        protected RepetitiveSettings settings;
        protected List<RawCycle> rawCycles;
        public bool Finished;

        public const int DefaultNumber = -1;

        /// <summary>
        /// Starts a new raw rotation
        /// </summary>
        /// <param name="startTime">Base time, all other times are relative to this time</param>
        /// <param name="rotationCounter">Rotation number</param>
        /// <param name="nrHelpSignals">number of transition signals</param>
        /// <param name="nrMarkerSignals">number of torsional vibration signals.</param>
        /// <param name="nrBandSignals">number of RMS/FFT band signals</param>
        /// <param name="ltInfo"></param>
        /// <returns>Created rotation</returns>
        public abstract RawCycle StartRawRotation(long startTime, double rotationCounter,
            int nrHelpSignals, int nrMarkerSignals, int nrBandSignals, LengthTriggerInfo ltInfo);

        protected abstract void CalculateValuesWhenFinished();


        /// <summary>
        /// Returns simple all-in-one results of this cycle.
        /// Only works for repetitive calculations with a single value
        /// </summary>
        public abstract InspectraRepetitiveResult GetResult();

        protected RepetitiveCalculation(RepetitiveSettings settings, RepetitiveParameterValues values)
        {
            rawCycles = new List<RawCycle>();
            this.ParameterValues = values;
            this.settings = settings;
        }

        /// <summary>
        /// Finishes a raw rotation
        /// </summary>
        /// <param name="endTime">End time, relative to the base time</param>
        public virtual void FinishRawRotation(long endTime)
        {
            // A finished cycle that gathered no raw values is dropped, so empty rotations never
            // count toward NrRawCyclesPerCalculation.
            if(rawCycles.Count > 0)
            {
                RawCycle c = rawCycles[rawCycles.Count - 1];
                c.Finish(endTime);
                if (c.GetNrRawValues() == 0)
                    rawCycles.RemoveAt(rawCycles.Count - 1);
            }
        }

        public void RemoveCurrentRawRotation()
        {
            if (rawCycles.Count > 0)
                rawCycles.RemoveAt(rawCycles.Count - 1);
        }

        public RawCycle CurrentRawCycle
        {
            get
            {
                // Returns null when no cycle has been started yet, and callers such as
                // CycleCounter must handle that.
                if (rawCycles.Count > 0)
                    return rawCycles[rawCycles.Count - 1];
                return null;
            }
        }

        protected abstract void CalculateResampledValuesLinearAveraging();
        protected abstract void CalculateResampledValuesPeakHold();
        protected abstract void CalculateResampledValuesMinimumHold();

        public double CycleCounter
        {
            get
            {
                if (CurrentRawCycle != null)
                    return CurrentRawCycle.CycleCounter;
                return 0;
            }
        }

        /// <summary>
        /// Checks whether new raw rotations are required to calculate this repetitive cycle
        /// </summary>
        public bool RequiresNewRawCycles()
        {
            // Counts every stored cycle, invalid ones included, so an invalid cycle still fills a
            // slot; Calculate then skips the whole calculation through Invalid.
            return rawCycles.Count < NrRawCyclesPerCalculation;
        }

        /// <summary>
        /// Returns the number of raw rotations required to calculate this repetitive cycle
        /// </summary>

        public virtual int NrRawCyclesPerCalculation
        {
            get { return settings.NrCyclesPerCalculation; }
        }

        public void Calculate(RepetitiveParameters parameters)
        {
            // A single invalid raw cycle voids the whole calculation, and Finished then stays
            // false.
            if (Invalid)
                return;

            // Any averaging type that is not handled here falls back to linear averaging.
            switch (settings.AveragingType)
            {
                case InspectraAveragingType.Peak:
                    CalculateResampledValuesPeakHold();
                    break;
                case InspectraAveragingType.Minimum:
                    CalculateResampledValuesMinimumHold();
                    break;
                case InspectraAveragingType.Mean:
                default:
                    CalculateResampledValuesLinearAveraging();
                    break;
            }

            // The order is fixed: resampled values must exist before the derived values, and
            // parameters are updated only after both.
            CalculateValuesWhenFinished();

            UpdateParametersWhenFinished(parameters);

            Finished = true;
        }

        public virtual bool Invalid
        {
            get
            {
                foreach (RawCycle c in rawCycles)
                    if (c.Invalid)
                        return true;
                return false;
            }
        }

        public long EndTime
        {
            get
            {
                // With no cycles both StartTime and EndTime report 0.
                if (rawCycles.Count == 0)
                    return 0;
                return rawCycles[rawCycles.Count - 1].EndTime;
            }
        }
        public long StartTime
        {
            get
            {
                if (rawCycles.Count == 0)
                    return 0;
                return rawCycles[0].StartTime;
            }
        }

        public virtual long Duration
        {
            get
            {
                // Averages over NrRawCyclesPerCalculation, not over rawCycles.Count, so with fewer
                // cycles collected the result is too short; a setting of 0 would throw
                // DivideByZeroException.
                long duration = 0;
                foreach (RawCycle c in rawCycles)
                    duration += c.EndTime - c.StartTime;
                return duration / NrRawCyclesPerCalculation;
            }
        }
        public double DurationInSeconds
        {
            // Durations are in 100 ns ticks (10,000,000 per second), so 25,000,000 ticks gives 2.5
            // s.
            get { return Duration / 10000000.0; }
        }

        protected virtual void UpdateParametersWhenFinished(RepetitiveParameters parameters)
        {
        }


        /// <summary>
        /// Checks whether a value is returned by GetValue
        /// </summary>
        /// <param name="fn">function type and number</param>
        /// <returns>True if result is available</returns>
        public  abstract bool CanGetValue(FunctionAndNumber fn);

        /// <summary>
        /// Gets the value for a certain function and sensor number
        /// </summary>
        /// <param name="fn">function type and number</param>
        /// <returns>null if no value is available</returns>
        public abstract double? GetValue(FunctionAndNumber fn);

        /// <summary>
        /// Checks whether a value is returned by GetValue
        /// </summary>
        /// <param name="function">function type</param>
        /// <param name="number">function number, such as a torsional vibration number</param>
        /// <returns>True if result is available</returns>
        public bool CanGetValue(InspectraAnalogSignalFunction function, int number)
        {
            return CanGetValue(new FunctionAndNumber(function, number));
        }

        /// <summary>
        /// Checks whether a value is returned by GetValue
        /// </summary>
        /// <param name="function">function type</param>
        /// <returns>True if result is available</returns>
        public bool CanGetValue(InspectraAnalogSignalFunction function)
        {
            return CanGetValue(new FunctionAndNumber(function, DefaultNumber));
        }

        /// <summary>
        /// Gets the value for a certain function and function/sensor number
        /// </summary>
        /// <param name="function">function type</param>
        /// <param name="number">function number, such as torsional vibration number</param>
        /// <returns>null if no such value is available</returns>
        public double? GetValue(InspectraAnalogSignalFunction function, int number)
        {
            return GetValue (new FunctionAndNumber(function, number));
        }

        /// <summary>
        /// Gets the value for a certain function and function/sensor number
        /// </summary>
        /// <param name="function">function type</param>
        /// <returns>null if no such value is available</returns>
        public double? GetValue(InspectraAnalogSignalFunction function)
        {
            return GetValue(new FunctionAndNumber(function, DefaultNumber));
        }
    }

    /// <summary>
    /// Base class for a single rotation, used for calculating repetitive measurements such as shaft orders
    /// </summary>
    public abstract class RawCycle
    {
        /// <summary>
        /// Upper limit on raw samples held per cycle.
        /// </summary>
        public const int MaxSamples = 16384;

        public long StartTime;
        public long EndTime;
        protected bool bInvalid;
        protected RepetitiveCalculation calculation;
        protected double cycleCounter;

        public abstract int GetNrRawValues();

        protected RawCycle(RepetitiveCalculation calculation, long startTime, double cycleCounter)
        {
            this.calculation = calculation;
            this.cycleCounter = cycleCounter;
            StartTime = startTime;
        }

        public virtual void Finish(long endTime)
        {
            EndTime = endTime;
        }

        /// <summary>
        /// Closes the cycle but marks it invalid, which makes the owning calculation's Invalid
        /// true.
        /// </summary>
        public void ThrowAway(long endTime)
        {
            EndTime = endTime;
            bInvalid = true;
        }

        public bool IsFinished
        {
            // An end time of 0 is read as not finished, so a genuine end time of 0 cannot be told
            // apart.
            get { return EndTime > 0; }
        }

        public bool Invalid
        {
            get { return bInvalid; }
        }

        public double CycleCounter
        {
            get { return cycleCounter; }
        }


    }

    public class CCalculationWithCounter
    {
        public int Count;
        public RepetitiveCalculation Calculation;
        public RepetitiveCalculation PreviousCalculation;

        /// <summary>
        /// Falls back to the previous calculation's value when the current one has none, and
        /// returns 0 when neither has a value or no calculation is set.
        /// </summary>
        public double GetValue(FunctionAndNumber fn)
        {
            if (Calculation == null)
                return 0;
            double? val = Calculation.GetValue(fn);
            if (val == null)
                val = PreviousCalculation?.GetValue(fn);
            return val ?? 0;
        }
    }

    /// <summary>
    /// Base class which describes the properties of a repetitive measurement
    /// For example: an individual cycle of a repetitive measurement is based on an engine's cycles (e.g. 720 degree, 540 degree, etc.).
    /// For the shaft order calculation, also the number of mass pairs and number of cylinders are important.
    /// </summary>
    public abstract class RepetitiveParameters
    {
        /// <summary>
        /// Applies a configuration from a loaded profile (deserialization)
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="namesToValues"></param>
        /// <param name="rawDataList"></param>
        /// <returns>Result of validation</returns>
        public abstract Validation Configure(ProfileBase profile, Dictionary<string, StaticOrStringValue> namesToValues, ISignalSearcher rawDataList);
                        
        public abstract RepetitiveParameterValues CreateValues(long x);

        /// <summary>
        /// Converts signal references to bracketed string values so one abstract Configure overload
        /// handles both forms; duplicate keys cannot occur because the source is itself a
        /// dictionary.
        /// </summary>
        public Validation Configure(ProfileBase profile, Dictionary<string, StaticOrSignalValue> namesToValues, ISignalSearcher rawDataList)
        {
            Dictionary<string, StaticOrStringValue> namesToStaticValues = new Dictionary<string, StaticOrStringValue>();
            foreach (KeyValuePair<string, StaticOrSignalValue> kvp in namesToValues)
                namesToStaticValues.Add(kvp.Key, kvp.Value.ConvertToStaticOrStringValueWithBrackets());
            return Configure(profile, namesToStaticValues, rawDataList);
        }
    }

    public abstract class RepetitiveParameterValues
    {
    }
}
