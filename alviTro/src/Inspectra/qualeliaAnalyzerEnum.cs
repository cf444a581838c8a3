using alviTro;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Maps an InspectraAnalogSignalFunction value to a display name. The localized name comes from
    /// EnumUtilityShared, and the fixed English name comes from a hand-written table.
    /// </summary>
    public static class FunctionNames
    {
        /// <summary>
        /// Dispatches on bLocalized. On the localized path bWithoutSpaces is ignored, so a
        /// localized name is returned unchanged. Only the English path can produce the compact
        /// form.
        /// </summary>
        public static string GetFunctionName(bool bLocalized, InspectraAnalogSignalFunction inspectraAnalogSignalFunction, bool bWithoutSpaces)
        {
            if (bLocalized)
                return EnumUtilityShared.GetStringByEnum(inspectraAnalogSignalFunction);
            else
                return GetFunctionNameNotLocalized(inspectraAnalogSignalFunction, bWithoutSpaces);
        }

        /// <summary>
        /// Convenience overload that always asks for the spaced form. For example, PeakToPeak
        /// yields "Peak to peak" rather than "PeakToPeak".
        /// </summary>
        public static string GetFunctionNameNotLocalized(InspectraAnalogSignalFunction inspectraAnalogSignalFunction)
        {
            return GetFunctionNameNotLocalized(inspectraAnalogSignalFunction, false);
        }

        /// <summary>
        /// Tests the branches from top to bottom and returns on the first match, so a value listed
        /// in more than one branch gets the string of the earliest one. Several distinct values
        /// share one name. Minimum, CycleMinimum and TeachMinimum all give "Minimum", and Crest and
        /// CrestFreq both give "Crest". Because of this, a returned name cannot be mapped back to a
        /// single enum value. Values with no branch fall through to the enum's own ToString.
        /// </summary>
        public static string GetFunctionNameNotLocalized(InspectraAnalogSignalFunction inspectraAnalogSignalFunction, bool bWithoutSpaces)
        {
            // Single-word names have no spaced variant, so these branches return the same text
            // whichever bWithoutSpaces is passed.
            if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.Minimum) return "Minimum";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.Maximum) return "Maximum";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.Average) return "Average";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.Crest) return "Crest";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.CrestFreq) return "Crest";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.Peak ||
                     inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachPeakOrMaximum) return "Peak";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.PeakPhaseFreq)
            {
                // Compact forms are built by dropping the spaces only. The capitalisation of the
                // following word stays as in the compact literal, so "Peak phase" becomes
                // "PeakPhase".
                if (bWithoutSpaces) return "PeakPhase";
                return "Peak phase";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.PeakFrequency)
            {
                if (bWithoutSpaces) return "PeakFrequency";
                return "Peak frequency";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.PeakToPeak)
            {
                if (bWithoutSpaces) return "PeakToPeak";
                return "Peak to peak";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.Skewness) return "Skewness";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.Kurtosis) return "Kurtosis";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.Imbalance) return "Imbalance";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.Blade) return "Blade";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.BladeRubbing)
            {
                if (bWithoutSpaces) return "BladeRubbing";
                return "Blade rubbing";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.FlowTurbulence)
            {
                if (bWithoutSpaces) return "FlowTurbulence";
                return "Flow turbulence";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.RMSTime ||
                     inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.RMSFreq ||
                     inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachRMS) return "RMS";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.SidebandPeakRatio)
            {
                // Only spaces are removed in the compact form. The hyphens stay, so
                // "Side-to-center peak ratio" becomes "Side-to-centerPeakRatio" rather than a
                // purely alphanumeric token.
                if (bWithoutSpaces) return "Side-to-centerPeakRatio";
                return "Side-to-center peak ratio";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.SidebandRMSRatio)
            {
                if (bWithoutSpaces) return "Side-to-centerRMSRatio";
                return "Side-to-center RMS ratio";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.SidebandCenterPeak)
            {
                // The compact form reorders nothing, but its wording differs from the enum member
                // name (SidebandCenterPeak gives "CenterbandPeak"). Compact names therefore cannot
                // be derived from ToString.
                if (bWithoutSpaces) return "CenterbandPeak";
                return "Centerband peak";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.SidebandCenterRMS)
            {
                if (bWithoutSpaces) return "CenterbandRMS";
                return "Centerband RMS";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.SidebandLeftPeak)
            {
                if (bWithoutSpaces) return "LeftSidebandPeak";
                return "Left sideband peak";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.SidebandLeftRMS)
            {
                if (bWithoutSpaces) return "LeftSidebandRMS";
                return "Left sideband RMS";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.SidebandRightPeak)
            {
                if (bWithoutSpaces) return "RightSidebandPeak";
                return "Right sideband peak";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.SidebandRightRMS)
            {
                if (bWithoutSpaces) return "RightSidebandRMS";
                return "Right sideband RMS";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.EventPeak)
            {
                // The compact form puts the function before the word Event ("PeakEvent"), while
                // the enum member puts Event first (EventPeak).
                if (bWithoutSpaces) return "PeakEvent";
                return "Peak event";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.EventRMS)
            {
                if (bWithoutSpaces) return "RMSEvent";
                return "RMS event";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.OrbitCenterX)
            {
                // Orbit centre values are labelled "Centerline", not with the enum member's
                // wording.
                if (bWithoutSpaces) return "CenterlineX";
                return "Centerline X";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.OrbitCenterY)
            {
                if (bWithoutSpaces) return "CenterlineY";
                return "Centerline Y";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.OrbitX) return "X";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.OrbitY) return "Y";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.OrbitPeakToPeakMax)
            {
                if (bWithoutSpaces) return "PeakToPeakMax";
                return "Peak to peak max";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.OrbitPeakToPeakMaxAngle)
            {
                if (bWithoutSpaces) return "PeakToPeakMaxAngle";
                return "Peak to peak max angle";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.OrbitPeakToPeakMaxShaftAngle)
            {
                if (bWithoutSpaces) return "PeakToPeakMaxShaftAngle";
                return "Peak to peak max shaft angle";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.OrbitPeakToPeakX)
            {
                if (bWithoutSpaces) return "PeakToPeakX";
                return "Peak to peak X";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.OrbitPeakToPeakY)
            {
                if (bWithoutSpaces) return "PeakToPeakY";
                return "Peak to peak Y";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.OrbitEccentricity) return "Eccentricity";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.OrbitDistanceToClearance)
            {
                if (bWithoutSpaces) return "DistanceToClearance";
                return "Distance to clearance";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.OrbitRotationCounter)
            {
                // OrbitRotationCounter is labelled as an orbit counter; the word "rotation" from
                // the member name does not appear in either form.
                if (bWithoutSpaces) return "OrbitCounter";
                return "Orbit counter";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.CombinationValue)
            {
                // CombinationValue is shown as "Characteristic value" in both forms, so the label
                // does not contain the word combination.
                if (bWithoutSpaces) return "CharacteristicValue";
                return "Characteristic value";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.CombinationEvent)
            {
                // Returns the same single word whether or not bWithoutSpaces is set.
                return "Event";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.ModuleEvent)
            {
                // The spaced and compact forms differ in wording here: the spaced one adds
                // "Overall" ("Overall module event"), the compact one does not ("ModuleEvent").
                if (bWithoutSpaces) return "ModuleEvent";
                return "Overall module event";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachBandCenterFrequency)
            {
                if (bWithoutSpaces) return "CenterFrequency";
                return "Center frequency";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachConditionNumber)
            {
                // Returns "Condition" for both forms; the word "Number" from the member name is
                // dropped.
                return "Condition";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachNumberLearned)
            {
                if (bWithoutSpaces) return "NumberLearned";
                return "Number learned";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachLastLearningTime)
            {
                if (bWithoutSpaces) return "LastLearningTime";
                return "Last learning time";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachPercentualDifference) return "Relative difference";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachAbsoluteDifference) return "Absolute difference";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachBandCenter)
            {
                if (bWithoutSpaces) return "BandCenter";
                return "Band center";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachEventPercentualDifference)
            {
                if (bWithoutSpaces) return "PercentualDifferenceEvent";
                return "Percentual difference event";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachAbsoluteDelta)
            {
                if (bWithoutSpaces) return "AbsoluteDelta";
                return "Absolute delta";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachRelativeDelta)
            {
                if (bWithoutSpaces) return "RelativeDelta";
                return "Relative delta";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachOverallDeltaRMS)
            {
                if (bWithoutSpaces) return "OverallDeltaRMS";
                return "Overall delta RMS";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.ProcessConditionValue)
            {
                if (bWithoutSpaces) return "ProcessConditionValue";
                return "Process condition value";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.CycleCounter)
            {
                if (bWithoutSpaces) return "CycleCounter";
                return "Cycle counter";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.SpectrumCounter)
            {
                if (bWithoutSpaces) return "SpectrumCounter";
                return "Spectrum counter";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.CycleDuration)
            {
                if (bWithoutSpaces) return "CycleDuration";
                return "Cycle duration";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.CycleAverage || inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachAverage) return "Average";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.CycleMinimum || inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachMinimum) return "Minimum";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.CycleMinimumPosition || inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachMinimumPosition)
            {
                if (bWithoutSpaces) return "MinimumPosition";
                return "Minimum position";
            }

            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.CycleMaximum || inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachPeakOrMaximum) return "Maximum";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.CycleMaximumPosition || inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachMaximumPosition)
            {
                if (bWithoutSpaces) return "MaximumPosition";
                return "Maximum position";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.CycleStandardDeviation || inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachStandardDeviation)
            {
                if (bWithoutSpaces) return "StandardDeviation";
                return "Standard deviation";
            }

            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.CycleRMS || inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachRMS) return "RMS";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.CycleChange ||
                     inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachChange) return "Change";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.CycleMinMaxRange ||
                     inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.TeachMinMaxRange) return "Range";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.AI) return "AI";
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.SignalInfoDuringLearning)
            {
                if (bWithoutSpaces) return "SignalInfoDuringLearning";
                return "Signal info during learning";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.AlertLimit)
            {
                if (bWithoutSpaces) return "AlertLimit";
                return "Alert limit";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.AlarmLimit)
            {
                if (bWithoutSpaces) return "AlarmLimit";
                return "Alarm limit";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.LowerLimit)
            {
                if (bWithoutSpaces) return "LowerLimit";
                return "Lower limit";
            }
            else if (inspectraAnalogSignalFunction == InspectraAnalogSignalFunction.UpperLimit)
            {
                if (bWithoutSpaces) return "UpperLimit";
                return "Upper limit";
            }
            else return inspectraAnalogSignalFunction.ToString();
        }
    }

    /// <summary>
    /// Common base for the per-module calculation descriptions. It holds the module identity and a
    /// free-text Info string, and each subclass fixes its profile type and event mode. It is marked
    /// Serializable, so the field set is part of the stored form.
    /// </summary>
    [Serializable]
    public abstract class CalculationInformation
    {
        /// <summary>
        /// Identifier of the module this calculation belongs to. The constructor argument is called
        /// moduleNr, but it is stored here as the id.
        /// </summary>
        protected int moduleId;
        protected string moduleName;
        /// <summary>
        /// Starts as an empty string rather than null, so Info reads as "" until something assigns
        /// it.
        /// </summary>
        protected string info = string.Empty;

        /// <summary>
        /// Protected, so only subclasses create instances. Each passes its own module number and
        /// name through here.
        /// </summary>
        protected CalculationInformation(int moduleNr, string moduleName)
        {
            this.moduleId = moduleNr;
            this.moduleName = moduleName;
        }

        public string ModuleName
        {
            // Normalizes a null name to string.Empty on read. The setter still stores null as
            // given, so the field can hold null while the property never returns it.
            get
            {
                if (!string.IsNullOrEmpty(this.moduleName)) return this.moduleName;
                else return string.Empty;
            }
            set { moduleName = value; }
        }

        public int ModuleId
        {
            get { return moduleId; }
            set { moduleId = value; }
        }

        public string Info
        {
            get { return info; }
            set { info = value; }
        }

        /// <summary>
        /// Each subclass decides this. Some return a constant, and SpectrumCalculationInformation
        /// derives it from the runtime type of its calculation properties.
        /// </summary>
        public abstract ProfileBaseType ProfileType { get; }
        public abstract InspectraEventMode EventMode { get; }
    }

    /// <summary>
    /// Describes a cycle-based calculation module: its calculation properties, input channel and
    /// unit, and per-band and per-marker metadata. It implements IBandMetadata through
    /// GetNameOfBand and MaximumBandNumber.
    /// </summary>
    [Serializable]
    public class CycleCalculationInformation : CalculationInformation, IBandMetadata
    {
        private InspectraCycleCalculationProperties calcProp;
        /// <summary>
        /// Fixed at construction. Clone passes it to the new instance so the copy keeps the same
        /// profile type.
        /// </summary>
        private readonly ProfileBaseType profileType;
        /// <summary>
        /// Band descriptions are held in list order. MaximumBandNumber reads the last entry, and
        /// EqualsNotOverride compares entries position by position, so the order is significant.
        /// </summary>
        private List<BandMetadata> bandMetadata = new List<BandMetadata>();
        private List<MarkerMetadata> markerMetadata = new List<MarkerMetadata>();
        private string inputChannel = string.Empty;
        private string inputUnit = string.Empty;

        public CycleCalculationInformation(int moduleNr, string moduleName, ProfileBaseType pt) :
            base(moduleNr, moduleName)
        {
            this.profileType = pt;
        }

        public override ProfileBaseType ProfileType => profileType;
        /// <summary>
        /// Non-teach cycle modules always report AlertAlarm. CycleTeachCalculationInformation
        /// overrides this with the mode given to its constructor.
        /// </summary>
        public override InspectraEventMode EventMode => InspectraEventMode.AlertAlarm;

        /// <summary>
        /// True only when the assigned properties object is of the teach subtype. A null
        /// CalculationProperties gives false.
        /// </summary>
        public bool TeachBands => (CalculationProperties is InspectraCycleTeachCalculationProperties);

        /// <summary>
        /// Returns the BandNumber of the last list entry, not a search over all entries. It equals
        /// the largest number only while the list is kept in ascending order. For example, bands 1,
        /// 2 and 5 give 5, but an order of 5, 1, 2 would give 2. An empty list gives 0.
        /// </summary>
        public int MaximumBandNumber
        {
            get
            {
                if (bandMetadata.Count == 0) return 0;
                return bandMetadata[bandMetadata.Count - 1].BandNumber;
            }
        }

        public InspectraCycleCalculationProperties CalculationProperties
        {
            get { return calcProp; }
            set { calcProp = value; }
        }

        public string InputUnit
        {
            get => inputUnit;
            set => inputUnit = value;
        }

        public string InputChannel
        {
            get { return inputChannel; }
            set { inputChannel = value; }
        }

        /// <summary>
        /// Returns the name of the first band whose BandNumber matches, or string.Empty when there
        /// is none. The null-conditional also covers a BandMetadata setter that assigned null.
        /// </summary>
        public string GetNameOfBand(int bandNumber)
        {
            BandMetadata matchingBand = bandMetadata?.Find(x => x.BandNumber == bandNumber);
            return matchingBand is null ? string.Empty : matchingBand.Name;
        }

        public List<BandMetadata> BandMetadata
        {
            get { return bandMetadata; }
            set { bandMetadata = value; }
        }

        public List<MarkerMetadata> MarkerMetadata
        {
            get { return markerMetadata; }
            set { markerMetadata = value; }
        }

        /// <summary>
        /// Field-by-field equality without overriding Equals, so hashing and default comparisons
        /// are unaffected. The Info text, the profile type and MarkerMetadata are not compared.
        /// Band metadata must match in count and at each index through CompareTo, so the same bands
        /// in a different order count as unequal.
        /// </summary>
        public virtual bool EqualsNotOverride(CycleCalculationInformation info)
        {
            // Reads the other side's name through ModuleName, which turns null into "". The own
            // side uses the raw field, so a null name here only equals a non-null name on the
            // other side if both are handled the same way.
            if (this.moduleId != info.ModuleId) return false;
            if (this.moduleName != info.ModuleName) return false;
            if (inputUnit != info.InputUnit) return false;
            if (inputChannel != info.InputChannel) return false;
            // Delegates property comparison to the properties object's own EqualsNotOverride. This
            // requires calcProp to be assigned on this instance.
            if (!calcProp.EqualsNotOverride(info.CalculationProperties)) return false;
            if (bandMetadata.Count != info.BandMetadata.Count) return false;
            for (int i = 0; i < bandMetadata.Count; i++)
            {
                if (bandMetadata[i].CompareTo(info.BandMetadata[i]) != 0) return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a copy of the same runtime type. A CycleTeachCalculationInformation source yields
        /// a teach instance with the same event mode and reference for limits; any other source
        /// yields a plain cycle instance with the same profile type. Calculation properties and
        /// each band entry are cloned. Marker metadata is not copied, so the clone keeps the empty
        /// list its constructor created.
        /// </summary>
        public CycleCalculationInformation Clone()
        {
            // The pattern match has to come first because eventMode and referenceForLimits are
            // readonly and can only be set through the teach constructor.
            CycleCalculationInformation clone = this is CycleTeachCalculationInformation teach
                ? new CycleTeachCalculationInformation(moduleId, ModuleName, teach.EventMode, teach.ReferenceForLimits)
                : new CycleCalculationInformation(moduleId, ModuleName, profileType);
            clone.info = info;
            clone.moduleId = moduleId;
            // Assigning the raw field through the setter keeps a null name as null in the clone,
            // even though the constructor above received the normalized ModuleName.
            clone.ModuleName = moduleName;
            clone.InputUnit = InputUnit;
            clone.inputChannel = InputChannel;
            // The "as" cast gives null if the properties' Clone returns an object that is not an
            // InspectraCycleCalculationProperties.
            clone.CalculationProperties = calcProp.Clone() as InspectraCycleCalculationProperties;
            // The fresh instance starts with an empty list, so Clear has nothing to remove. The
            // loop then fills it with clones, so the copy shares no band objects with the source.
            clone.bandMetadata.Clear();
            foreach (var meta in bandMetadata)
            {
                clone.bandMetadata.Add(meta.Clone());
            }

            return clone;
        }
    }

    /// <summary>
    /// Cycle calculation in teach mode. The profile type is fixed to CycleTeach, and the event mode
    /// and limit reference come from the constructor and are read-only afterwards.
    /// </summary>
    [Serializable]
    public class CycleTeachCalculationInformation : CycleCalculationInformation, ITeachCalculationInformation
    {
        private readonly InspectraEventMode eventMode;
        private readonly InspectraTeachReferenceForLimits referenceForLimits;

        public CycleTeachCalculationInformation(int moduleNr, string moduleName, InspectraEventMode eventMode, InspectraTeachReferenceForLimits referenceForLimits):
            base (moduleNr, moduleName, ProfileBaseType.CycleTeach)
        {
            this.eventMode = eventMode;
            this.referenceForLimits = referenceForLimits;
        }

        /// <summary>
        /// Replaces the base class's constant AlertAlarm with the mode given at construction.
        /// </summary>
        public override InspectraEventMode EventMode => eventMode;
        public InspectraTeachReferenceForLimits ReferenceForLimits => referenceForLimits;

        /// <summary>
        /// Adds the event-mode check to the base comparison. Because EventMode is virtual,
        /// comparing with a plain cycle instance checks this mode against AlertAlarm.
        /// ReferenceForLimits is not compared here.
        /// </summary>
        public override bool EqualsNotOverride(CycleCalculationInformation info)
        {
            if (!base.EqualsNotOverride(info)) return false;
            if (this.eventMode != info.EventMode) return false;

            return true;
        }
    }

    /// <summary>
    /// Describes a spectrum calculation module: input and order channels with their timebases,
    /// units, a preprocessing profile name, and band, combination and marker metadata. It also
    /// holds marker lists keyed by a string.
    /// </summary>
    [Serializable]
    public class SpectrumCalculationInformation : CalculationInformation, IBandMetadata
    {
        private SpectrumCalculationProperties calcProp;
        /// <summary>
        /// Unlike the cycle class, these string fields start as null rather than string.Empty and
        /// keep that value until assigned.
        /// </summary>
        private string inputChannel;
        private long inputTimebase;
        private long fftInputTimebase;
        private string orderChannel;
        private long orderTimebase;
        private string spectrumUnit;
        private string inputUnit;
        private string preprocessingProfile;
        private List<BandMetadata> bandMetadata = new List<BandMetadata>();
        /// <summary>
        /// Each key maps to its own marker list. EqualsNotOverride matches entries by key and
        /// compares the lists position by position.
        /// </summary>
        private Dictionary<string, List<MarkerMetadata>> linkedMarkersMetadata = new Dictionary<string, List<MarkerMetadata>>();
        private List<CombinationMetadata> combinationMetadata = new List<CombinationMetadata>();
        private List<MarkerMetadata> markerMetadata = new List<MarkerMetadata>();

        public SpectrumCalculationInformation(int moduleNr, string moduleName) :
            base(moduleNr, moduleName)
        {
        }

        /// <summary>
        /// Derived on each read from the runtime type of the calculation properties instead of
        /// being stored. Replacing CalculationProperties with a teach-capable object switches the
        /// result to SpectrumTeach. A null value gives Spectrum.
        /// </summary>
        public override ProfileBaseType ProfileType
        {
            get { return calcProp is ITeachProperties ? ProfileBaseType.SpectrumTeach : ProfileBaseType.Spectrum; }
        }
        public override InspectraEventMode EventMode => InspectraEventMode.AlertAlarm;

        /// <summary>
        /// Same rule as in the cycle class: the last entry's BandNumber, or 0 for an empty list. It
        /// is the maximum only while bands are sorted ascending.
        /// </summary>
        public int MaximumBandNumber
        {
            get { return bandMetadata.Count == 0 ? 0 : bandMetadata[bandMetadata.Count - 1].BandNumber; }
        }

        /// <summary>
        /// Tests a different type than ProfileType does, so a properties object that implements
        /// ITeachProperties without being InspectraSpectrumTeachCalculationProperties reports a
        /// teach profile type but TeachBands false.
        /// </summary>
        public virtual bool TeachBands => calcProp is InspectraSpectrumTeachCalculationProperties;

        public string GetNameOfBand(int bandNumber)
        {
            BandMetadata matchingBand = bandMetadata?.Find(x => x.BandNumber == bandNumber);
            return matchingBand is null ? string.Empty : matchingBand.Name;
        }

        /// <summary>
        /// Returns the first combination whose number matches, or string.Empty when none matches or
        /// the list is null.
        /// </summary>
        public string GetNameOfCombination(int combinationNumber)
        {
            CombinationMetadata matchingCombination = combinationMetadata?.Find(x => x.CombinationNumber == combinationNumber);
            return matchingCombination is null ? string.Empty : matchingCombination.Name;
        }

        /// <summary>
        /// Returns the name of the first marker whose MarkerNumber matches, or string.Empty.
        /// </summary>
        public string GetNameOfMarker(int markerNumber)
        {
            MarkerMetadata matchingCombination = markerMetadata?.Find(x => x.MarkerNumber == markerNumber);
            return matchingCombination is null ? string.Empty : matchingCombination.Name;
        }

        public SpectrumCalculationProperties CalculationProperties
        {
            get { return calcProp; }
            set { calcProp = value; }
        }

        public string SpectrumUnit
        {
            get => spectrumUnit;
            set => spectrumUnit = value;
        }

        public string InputUnit
        {
            get => inputUnit;
            set => inputUnit = value;
        }

        public string PreprocessingProfile
        {
            get => preprocessingProfile;
            set => preprocessingProfile = value;
        }

        public List<BandMetadata> BandMetadata
        {
            get { return bandMetadata; }
            set { bandMetadata = value; }
        }

        public List<CombinationMetadata> CombinationMetadata
        {
            get { return combinationMetadata; }
            set { combinationMetadata = value; }
        }

        public List<MarkerMetadata> MarkerMetadata
        {
            get { return markerMetadata; }
            set { markerMetadata = value; }
        }

        public Dictionary<string, List<MarkerMetadata>> LinkedMarkersMetadata
        {
            get { return linkedMarkersMetadata; }
            set { linkedMarkersMetadata = value; }
        }

        public string InputChannel
        {
            get { return inputChannel; }
            set { inputChannel = value; }
        }

        public long InputTimebase
        {
            get { return inputTimebase; }
            set { inputTimebase = value; }
        }

        public long FFTInputTimebase
        {
            get { return fftInputTimebase; }
            set { fftInputTimebase = value; }
        }

        public string OrderChannel
        {
            get { return orderChannel; }
            set { orderChannel = value; }
        }

        public long OrderTimebase
        {
            get { return orderTimebase; }
            set { orderTimebase = value; }
        }

        /// <summary>
        /// Compares every scalar field, the calculation properties and all four metadata
        /// collections, stopping at the first difference. Info is not compared. Lists must match in
        /// length and at each index through CompareTo, so order matters.
        /// </summary>
        public virtual bool EqualsNotOverride(SpectrumCalculationInformation info)
        {
            if (this.moduleId != info.ModuleId) return false;
            if (this.moduleName != info.ModuleName) return false;
            if (inputUnit != info.InputUnit) return false;
            if (inputChannel != info.InputChannel) return false;
            if (this.inputTimebase != info.InputTimebase) return false;
            if (this.fftInputTimebase != info.FFTInputTimebase) return false;
            if (this.spectrumUnit != info.SpectrumUnit) return false;
            if (this.orderChannel != info.OrderChannel) return false;
            if (this.orderTimebase != info.OrderTimebase) return false;
            // Reads the other instance's private field directly. This is allowed because both
            // instances are of this class.
            if (this.preprocessingProfile != info.preprocessingProfile) return false;
            if (!calcProp.EqualsNotOverride(info.CalculationProperties)) return false;
            if (bandMetadata.Count != info.BandMetadata.Count) return false;
            for (int i = 0; i < bandMetadata.Count; i++)
            {
                if (bandMetadata[i].CompareTo(info.BandMetadata[i]) != 0) return false;
            }
            if (markerMetadata.Count != info.MarkerMetadata.Count) return false;
            for (int i = 0; i < markerMetadata.Count; i++)
            {
                if (markerMetadata[i].CompareTo(info.MarkerMetadata[i]) != 0) return false;
            }
            // Equal counts plus every key of this dictionary being found in the other means both
            // hold exactly the same key set, since dictionary keys are unique. For example, {a, b}
            // against {a, c} fails on b's lookup.
            if (linkedMarkersMetadata.Count != info.LinkedMarkersMetadata.Count) return false;
            foreach (var kvp in linkedMarkersMetadata)
            {
                // A missing key on the other side ends the comparison as unequal, before any list
                // is touched.
                if (!info.linkedMarkersMetadata.TryGetValue(kvp.Key, out List<MarkerMetadata> cmetadata)) return false;
                if (kvp.Value.Count != cmetadata.Count) return false;
                for (int i = 0; i < kvp.Value.Count; i++)
                {
                    if (kvp.Value[i].CompareTo(cmetadata[i]) != 0) return false;
                }
            }
            if (combinationMetadata.Count != info.CombinationMetadata.Count) return false;
            for (int i = 0; i < combinationMetadata.Count; i++)
            {
                if (combinationMetadata[i].CompareTo(info.CombinationMetadata[i]) != 0) return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Spectrum calculation in teach mode, adding a read-only event mode and limit reference set at
    /// construction. Its profile type still comes from the base rule based on the calculation
    /// properties, not from this type.
    /// </summary>
    [Serializable]
    public class SpectrumTeachCalculationInformation : SpectrumCalculationInformation, ITeachCalculationInformation
    {
        private readonly InspectraTeachReferenceForLimits referenceForLimits;
        private readonly InspectraEventMode eventMode;

        public SpectrumTeachCalculationInformation(int moduleNr, string moduleName, InspectraEventMode eventMode, InspectraTeachReferenceForLimits referenceForLimits) : base(moduleNr, moduleName)
        {
            this.referenceForLimits = referenceForLimits;
            this.eventMode = eventMode;
        }

        public override InspectraEventMode EventMode => eventMode;
        public InspectraTeachReferenceForLimits ReferenceForLimits => referenceForLimits;

        /// <summary>
        /// First requires the other object to be a teach instance too, so a plain spectrum
        /// description never equals a teach one, even with identical fields. It then runs the full
        /// base comparison and finally checks ReferenceForLimits. The event mode is not compared.
        /// </summary>
        public override bool EqualsNotOverride(SpectrumCalculationInformation info)
        {
            if (!(info is SpectrumTeachCalculationInformation spectinf)) return false;
            if (!base.EqualsNotOverride(info)) return false;
            if (this.ReferenceForLimits != spectinf.ReferenceForLimits) return false;

            return true;
        }
    }

    /// <summary>
    /// Describes a map view module by the names of its latitude, longitude and label channels. It
    /// has no real module number.
    /// </summary>
    [Serializable]
    public class MapsCalculationInformation : CalculationInformation
    {
        /// <summary>
        /// All three channel names start as string.Empty, so an unset channel compares equal to
        /// another unset one.
        /// </summary>
        private string latitudeChannel = string.Empty;
        private string longitudeChannel = string.Empty;
        private string labelChannel = string.Empty;

        /// <summary>
        /// The module id is always -1 from this constructor, and only the name is supplied.
        /// </summary>
        public MapsCalculationInformation(string name) :
            base(-1, name)
        {
        }

        public override ProfileBaseType ProfileType => ProfileBaseType.Maps;
        public override InspectraEventMode EventMode => InspectraEventMode.AlertAlarm;

        public string LatitudeChannel
        {
            get { return latitudeChannel; }
            set { latitudeChannel = value; }
        }

        public string LongitudeChannel
        {
            get { return longitudeChannel; }
            set { longitudeChannel = value; }
        }

        public string LabelChannel
        {
            get { return labelChannel; }
            set { labelChannel = value; }
        }

        /// <summary>
        /// Compares id, name and the three channel names only. Info is not compared.
        /// </summary>
        public virtual bool EqualsNotOverride(MapsCalculationInformation info)
        {
            if (this.moduleId != info.ModuleId) return false;
            if (this.moduleName != info.ModuleName) return false;
            if (latitudeChannel != info.latitudeChannel) return false;
            if (longitudeChannel != info.longitudeChannel) return false;
            if (labelChannel != info.labelChannel) return false;

            return true;
        }

        /// <summary>
        /// The constructor sets the id to -1, and the next lines overwrite it and the other fields
        /// with this instance's values. The result is a full copy of the string fields, with no
        /// shared mutable state.
        /// </summary>
        public MapsCalculationInformation Clone()
        {
            var clone = new MapsCalculationInformation(ModuleName);
            clone.info = info;
            clone.moduleId = moduleId;
            clone.ModuleName = moduleName;
            clone.longitudeChannel = longitudeChannel;
            clone.latitudeChannel = latitudeChannel;
            clone.labelChannel = labelChannel;

            return clone;
        }
    }
}
