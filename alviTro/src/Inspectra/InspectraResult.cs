/*
 * Holds the result objects of the Inspectra computations: a small record for a named numeric
 * value, an abstract base result, and orbit and cycle results built on it. Callers read numbers
 * from a result in two ways. GetValue looks up a single number by InspectraAnalogSignalFunction,
 * and each subclass handles its own functions before it falls back to the base. GetValues returns
 * a labeled list for display. The global event level is worked out from band and combination event
 * results, and only results that implement IResultWithFeatures have them; as declared here, the
 * cycle result does and the orbit result does not. GetGlobalDigitalEventValue is derived from that
 * level.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Named numeric result value with a unit and an id.
    /// </summary>
    public class DoubleValueWithMetadata
    {
        public string Id;
        public string Name;
        public string Unit;
        public double Value;


        /// <summary>
        /// The value comes before the unit in the argument list, which is not the order of the
        /// fields, so swapping them by mistake still compiles whenever a string and a double are
        /// passed.
        /// </summary>
        public DoubleValueWithMetadata( string id, string name, double value, string unit )
        {
            Id = id;
            Name = name;
            Value = value;
            Unit = unit;
        }

        /// <summary>
        /// The name also serves as the id.
        /// </summary>
        public DoubleValueWithMetadata(string name, double value, string unit)
        {
            Id = name;
            Name = name;
            Value = value;
            Unit = unit;
        }
    }

    [Serializable, System.Reflection.Obfuscation]
    public abstract class InspectraResult : IResultWithFunctionValues
    {
        /// <summary>
        /// Stored as a double and returned for both CycleCounter and SpectrumCounter; the orbit
        /// result also lists it as its rotation counter.
        /// </summary>
        public double Counter = 0;

        /// <summary>
        /// Position on the x axis; its unit is not shown here.
        /// </summary>
        public long X
        {
            get;
            set;
        }

        /// <summary>
        /// The base builds a new empty list on each call, so callers may add to the returned list
        /// without changing the result.
        /// </summary>
        public virtual List<DoubleValueWithMetadata> GetValues(InspectraResultValueInfo info, bool bLocalized)
        {
            return new List<DoubleValueWithMetadata>();
        }

        /// <summary>
        /// The base gives only the cycle or spectrum counter and 0 for all other functions.
        /// </summary>
        public virtual double GetValue( InspectraAnalogSignalFunction f )
        {
            // Any function not handled here, or in an override, yields 0, so a returned 0 does not
            // tell an unsupported function from a real zero value.
            if (f == InspectraAnalogSignalFunction.CycleCounter || 
                f == InspectraAnalogSignalFunction.SpectrumCounter )
            {
                return Counter;
            }
            return 0;
        }

        /// <summary>
        /// Global event level: 0 without features, 1 when no event is active, 2 when an
        /// even-numbered event is active, 3 as soon as an odd-numbered event is active.
        /// </summary>
        public virtual int GetGlobalAnalogEventValue()
        {
            // Without the features interface there are no event results to scan, so the level is
            // 0.
            var thisCheck = this as IResultWithFeatures;
            if (thisCheck == null)
            {
                return 0; //analog value 0
            }

            // Despite its name, this holds the running level: it starts at 1 for no active event
            // and can only rise to 2 here. For example, active events 4 and 6 give 2, while active
            // events 4 and then 5 return 3 when 5 is reached.
            int maxOdd = 1;//analog value 1
            foreach (BandResult r in thisCheck.FeatureResults.BandResults)
            {
                foreach (EventResult er in r.EventResults)
                {
                    if (er.Value)
                    {
                        // Parity decides the level. In C#, -1 % 2 is -1, so a negative odd event
                        // number is also treated as odd.
                        if (er.EventNumber % 2 == 0)
                        {
                            maxOdd = Math.Max(maxOdd, 2);
                        }
                        else
                        {
                            // An odd event gives the top level at once, so the remaining results
                            // are skipped.
                            return 3;//analog value 3
                        }
                    }
                }
            }
            // Combination events are scanned the same way, and only when no odd band event was
            // active, because that case has already returned.
            foreach (CombinationResult r in thisCheck.FeatureResults.CombinationResults)
            {
                foreach (EventResult er in r.EventResults)
                {
                    if (er.Value)
                    {
                        if (er.EventNumber % 2 == 0)
                        {
                            maxOdd = Math.Max(maxOdd, 2);
                        }
                        else
                        {
                            return 3;//analog value 3
                        }
                    }
                }
            }

            // Reached only when no odd event is active anywhere: the result is 2 if some even
            // event was active, otherwise 1.
            return maxOdd;
        }
        /// <summary>
        /// True for levels 2 and 3.
        /// </summary>
        public bool GetGlobalDigitalEventValue()
        {
            // Levels 0 (no features) and 1 (no active event) give false; for example, an active
            // event 6 gives level 2 and so true.
            return (GetGlobalAnalogEventValue() > 1);
        }

        /// <summary>
        /// Passed to GetValues but carries no members, and none of the overrides shown read it.
        /// </summary>
        public class InspectraResultValueInfo
        {

        }
    }

    [Serializable, System.Reflection.Obfuscation]
    public abstract class InspectraRepetitiveResult : InspectraResult
    {
        public RepetitiveResultType ResultType;
        /// <summary>
        /// Starts empty and is used as the unit of the orbit position values in GetValues.
        /// </summary>
        public string Unit = "";
    }

    [Serializable, System.Reflection.Obfuscation]
    public class InspectraOrbitResult : InspectraRepetitiveResult
    {
        public double[] XResampledValues;
        public double[] YResampledValues;

        public double CenterX;
        public double CenterY;
        public double PeakToPeak;
        public double PeakToPeakAngle;
        public double PeakToPeakShaftAngle;
        public double Eccentricity;
        public double DistanceToClearance = 0;
        public double Direction = 0;
        public double ClearanceDiameter;
        public double Speed;

        public double AngleKeyphasor;
        public double AngleX;
        public double AngleY;


        /// <summary>
        /// The orbit counter and direction carry no unit, the angles use degrees, and eccentricity
        /// has no unit.
        /// </summary>
        public override List<DoubleValueWithMetadata> GetValues(InspectraResultValueInfo info, bool bLocalized)
        {
            // The order of the list is fixed. Speed, ClearanceDiameter and the three angle fields
            // are not in it. Direction has no function enum, so its label comes from the resources
            // when localized and from a literal otherwise.
            return new List<DoubleValueWithMetadata>() { 
                new DoubleValueWithMetadata( FunctionNames.GetFunctionName( bLocalized, InspectraAnalogSignalFunction.OrbitRotationCounter, false ), Counter, string.Empty ),
                new DoubleValueWithMetadata(FunctionNames.GetFunctionName(bLocalized, InspectraAnalogSignalFunction.OrbitCenterX, false), CenterX, Unit),
                new DoubleValueWithMetadata(FunctionNames.GetFunctionName(bLocalized, InspectraAnalogSignalFunction.OrbitCenterY, false), CenterY, Unit),
                new DoubleValueWithMetadata(FunctionNames.GetFunctionName(bLocalized, InspectraAnalogSignalFunction.OrbitPeakToPeakMax, false), PeakToPeak, Unit),
                new DoubleValueWithMetadata(FunctionNames.GetFunctionName(bLocalized, InspectraAnalogSignalFunction.OrbitPeakToPeakMaxAngle, false), PeakToPeakAngle, "°"),
                new DoubleValueWithMetadata(FunctionNames.GetFunctionName(bLocalized, InspectraAnalogSignalFunction.OrbitPeakToPeakMaxShaftAngle, false), PeakToPeakShaftAngle, "°"),
                new DoubleValueWithMetadata(FunctionNames.GetFunctionName(bLocalized, InspectraAnalogSignalFunction.OrbitEccentricity, false), Eccentricity, ""),
                new DoubleValueWithMetadata(FunctionNames.GetFunctionName(bLocalized, InspectraAnalogSignalFunction.OrbitDistanceToClearance, false), DistanceToClearance, Unit),
                new DoubleValueWithMetadata(bLocalized ? Properties.Resources.Direction : "Direction", Direction, string.Empty),
            };
        }

        /// <summary>
        /// Only orbit-specific functions, PeakToPeak and Speed are handled here; every other
        /// function goes to the base, which answers only the two counter functions.
        /// </summary>
        public override double GetValue(InspectraAnalogSignalFunction f)
        {
            switch (f)
            {
                case InspectraAnalogSignalFunction.OrbitCenterX:
                    return CenterX;
                case InspectraAnalogSignalFunction.OrbitCenterY:
                    return CenterY;
                // This case uses PeakToPeak as well as the orbit-specific function.
                case InspectraAnalogSignalFunction.PeakToPeak:
                case InspectraAnalogSignalFunction.OrbitPeakToPeakMax:
                    return PeakToPeak;
                case InspectraAnalogSignalFunction.OrbitPeakToPeakMaxAngle:
                    return PeakToPeakAngle;
                case InspectraAnalogSignalFunction.OrbitPeakToPeakMaxShaftAngle:
                    return PeakToPeakShaftAngle;
                case InspectraAnalogSignalFunction.OrbitEccentricity:
                    return Eccentricity;
                case InspectraAnalogSignalFunction.OrbitDistanceToClearance:
                    return DistanceToClearance;
                case InspectraAnalogSignalFunction.Speed:
                    return Speed;
                default:
                    return base.GetValue(f);
            }
        }
    }

    [Serializable, System.Reflection.Obfuscation]
    public class InspectraCycleResult : InspectraRepetitiveResult, IResultWithFeatures, IResultWithArray, IResultEnableCalculations, IResultWithStart, IResultWithHelpSignals
    {
        /// <summary>
        /// ResultArray reads and writes this same array reference, so assigning through either name
        /// replaces the array for both.
        /// </summary>
        public double[] ResampledValues;

        protected MonitoredSignalData[] helpSignalData;

        public double Minimum;
        public double Maximum;
        public double Average;
        public double RMS;
        public double Std;
        public double MinimumPosition;
        public double MaximumPosition;
        public double MinMaxRange;
        public double Change;
        public double Duration;

        /// <summary>
        /// A start position kept separately from the inherited X property, exposed through XStart.
        /// </summary>
        private long xStart = 0;

        /// <summary>
        /// Created in the constructor, so a new cycle result can be scanned by
        /// GetGlobalAnalogEventValue unless the setter later assigns null.
        /// </summary>
        private FeatureResults featureResults;

        private bool bIsABringDownResult;
        private bool bCalculationsDisabled;
        private bool bNotCalculatingAndNotHoldingValues;

        public InspectraCycleResult()
        {
            featureResults = new FeatureResults();
        }

        public double[] ResultArray
        {
            get { return ResampledValues; }
            set { ResampledValues = value; }
        }

        public long XStart
        {
            get { return xStart; }
            set { xStart = value; }
        }

        public MonitoredSignalData[] HelpSignalData
        {
            get { return helpSignalData; }
            set { helpSignalData = value; }
        }

        public FeatureResults FeatureResults
        {
            get { return featureResults; }
            set { featureResults = value; }
        }

        /// <summary>
        /// The property and its backing field have different names; both stand for the same flag.
        /// </summary>
        public bool NoResultAndNotHoldingValues
        {
            get { return bNotCalculatingAndNotHoldingValues; }
            set { bNotCalculatingAndNotHoldingValues = value; }
        }

        public bool CalculationsDisabled
        {
            get { return bCalculationsDisabled; }
            set { bCalculationsDisabled = value; }
        }

        public bool IsABringDownResult
        {
            get { return bIsABringDownResult; }
            set { bIsABringDownResult = value; }
        }

        /// <summary>
        /// Cycle results expose no named values.
        /// </summary>
        public override List<DoubleValueWithMetadata> GetValues(InspectraResultValueInfo info, bool bLocalized)
        {
            return new List<DoubleValueWithMetadata>();
        }

        /// <summary>
        /// Counter functions are not listed here, so CycleCounter reaches the base and returns
        /// Counter; an unlisted function such as Speed returns 0.
        /// </summary>
        public override double GetValue(InspectraAnalogSignalFunction f)
        {
            switch (f)
            {
                case InspectraAnalogSignalFunction.CycleMinimum:
                    return Minimum;
                case InspectraAnalogSignalFunction.CycleMaximum:
                    return Maximum;
                case InspectraAnalogSignalFunction.CycleRMS:
                    return RMS;
                case InspectraAnalogSignalFunction.CycleAverage:
                    return Average;
                case InspectraAnalogSignalFunction.CycleDuration:
                    return Duration;
                case InspectraAnalogSignalFunction.CycleMinimumPosition:
                    return MinimumPosition;
                case InspectraAnalogSignalFunction.CycleMaximumPosition:
                    return MaximumPosition;
                case InspectraAnalogSignalFunction.CycleStandardDeviation:
                    return Std;
                case InspectraAnalogSignalFunction.CycleMinMaxRange:
                    return MinMaxRange;
                case InspectraAnalogSignalFunction.CycleChange:
                    return Change;
                default:
                    return base.GetValue(f);
            }
        }
    }
}
