/*
 * Holds the settings and the band and combination lists of a spectrum profile, keeping nearly
 * every calculation setting in one calculationProperties object that the many pass-through
 * properties read and write. A few setters cascade, so changing the sensor type, sensor unit,
 * spectrum type, method, unit or factor also refreshes dependent units and types. UpdateBands
 * either leaves user-edited bands alone (Custom) or discards them and builds equidistant or
 * logarithmic-width bands whose center and half-width are written as expression text. Combinations
 * live in a BindingList where a combination's position is meant to equal its CombinationNumber,
 * and insert, remove, switch and the reuse loader keep or rely on that match. Static helpers
 * derive frequency resolution and maximum frequency from samples, timebase and order settings, and
 * the XML methods add calculation properties and a Combinations element to the base profile XML.
 */
using cytaRio.Utility;
using qualelia.Utility;
using System;
using System.Collections.Generic;
using qualelia.Plugins;
using System.ComponentModel;
using System.Xml;
using qualelia.Data;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Globalization;

namespace cytaRio.Shared.Inspectra
{
    public class InspectraSpectrumProfile : 
        InspectraProfileWithMarkersAndBands
    {
        /// <summary>
        /// Upper bound on the combination list, checked by InsertCombination before adding and by
        /// LoadFromXmlWithReuse for each loaded number. It starts out equal to the marker limit but
        /// is a separate public field, so changing one afterwards does not change the other.
        /// </summary>
        public static int GlobalMaxNumberOfCombinations = GlobalMaxNumberOfMarkers;
        public static string DefaultProfileNameFromTextFile = Properties.Resources.DefaultProfileNameFromTextFile;

        /// <summary>
        /// Shared store behind almost every property of this class. The teach constructor path uses
        /// a subclass of it, and OverruleCalculationProperties can swap it for another instance;
        /// its Identifier is kept equal to the profile's Identifier on each of those paths.
        /// </summary>
        protected InspectraSpectrumCalculationProperties calculationProperties;
        /// <summary>
        /// Index in this list is expected to equal each combination's CombinationNumber;
        /// GetCombination looks combinations up by position, so renumbering and reordering must
        /// stay in step.
        /// </summary>
        protected BindingList<CInspectraCombination> profileCombinations;

        public OrderCalculationProperties OrderCalculationProperties
        {
            get
            {
                return calculationProperties.OrderCalculationProperties;
            }
        }

        /// <summary>
        /// Stores the mode and pushes it into each band that exists now. Bands created later by
        /// UpdateBands receive the stored eventMode through their constructor, so both paths end
        /// with the same mode on every band.
        /// </summary>
        public override InspectraEventMode EventMode
        {
            set
            {
                eventMode = value;
                foreach (CInspectraBand b in profileBands)
                {
                    b.EventMode = value;
                }
            }
        }

        /// <summary>
        /// Builds the profile for the given base type; the public constructors fix the type to
        /// Spectrum, and the teach type is reached only through this protected constructor.
        /// </summary>
        protected InspectraSpectrumProfile(ProfileBaseType profileType)
            : base(profileType)
        {
            // Teach profiles get teach calculation properties and start with no bands; any other
            // type gets Custom band configuration and exactly one overall band numbered 0 with an
            // empty name.
            if (profileType == ProfileBaseType.SpectrumTeach)
            {
                calculationProperties = new InspectraSpectrumTeachCalculationProperties();
            }
            else
            {
                calculationProperties = new InspectraSpectrumCalculationProperties();
                calculationProperties.BandConfigurationType = IncycleBandConfigurationType.Custom;

                // Add one default band
                CInspectraBand band = new CInspectraBand();
                // Reads EventMode from the base getter, so the default band starts in the
                // profile's current mode.
                band.EventMode = EventMode;
                band.BandName = "";
                band.Number = 0;
                band.MakeOverallBand();
                ProfileBands.Add(band);
            }

            // Copies the profile identifier into the properties; OnInternalIdChanged and
            // OverruleCalculationProperties repeat this copy later.
            calculationProperties.Identifier = Identifier;

            // Set RMSMethod to the default value
            calculationProperties.RMSMethod = InspectraRMSMethod.TrueRMS;

            // Created on every constructor path, so later loops over combinations never see a null
            // list unless the ProfileCombinations setter assigns one.
            profileCombinations = new BindingList<CInspectraCombination>();

            // Sensor units are checked before bands are built. For a Spectrum profile the band
            // type is Custom here, so UpdateBands only sets the maximum band count to the larger
            // of the default and 1. A teach profile's bands are generated immediately only if its
            // properties start with a non-Custom type.
            UpdateSensorUnits();
            UpdateBands();
        }

        public InspectraSpectrumProfile()
            : this(ProfileBaseType.Spectrum)
        {
        }

        /// <summary>
        /// Copies a snapshot by writing it to XML and reading that XML back, instead of copying
        /// fields one by one.
        /// </summary>
        public InspectraSpectrumProfile(SnapshotInspectraSpectrumProfile src) 
            : this(ProfileBaseType.Spectrum)
        {
            // A null snapshot leaves the default spectrum profile built by the chained
            // constructor, with its single overall band.
            if (src == null)
            {
                return;
            }
            
            // first save the snapshot to an xml-node again
            XmlDocument doc = new XmlDocument();
            // Saved with the hash and full flags off. The following LoadFromXml clears and
            // rebuilds combinations and reloads the calculation properties, and afterwards
            // profileType is set back to Spectrum, whatever the load left in it.
            XmlElement e = src.SaveToXml(doc, false, false);
            
            // then load like a normal profile
            LoadFromXml(e);

            // overrule profile type
            profileType = ProfileBaseType.Spectrum;
        }

        /// <summary>
        /// Setting the value it already has does nothing; a real change rebuilds the bands at once,
        /// so switching away from Custom discards every hand-made band.
        /// </summary>
        public override IncycleBandConfigurationType BandConfigurationType
        {
            get
            {
                return calculationProperties.BandConfigurationType;
            }
            set
            {
                if (calculationProperties.BandConfigurationType != value)
                {
                    calculationProperties.BandConfigurationType = value;
                    UpdateBands();
                }
            }
        }

        /// <summary>
        /// Like BandConfigurationType, a change triggers UpdateBands; in Custom mode the count is
        /// stored but the bands are not touched.
        /// </summary>
        public override int FixedNumberOfBands
        {
            get
            {
                return calculationProperties.NumberOfBands;
            }
            set
            {
                if (calculationProperties.NumberOfBands != value)
                {
                    calculationProperties.NumberOfBands = value;
                    UpdateBands();
                }
            }
        }

        /// <summary>
        /// Recomputes the band limit and, for generated band types, replaces the whole band list.
        /// It is called from the constructor and from the BandConfigurationType and
        /// FixedNumberOfBands setters.
        /// </summary>
        public void UpdateBands()
        {
            if (calculationProperties.BandConfigurationType == IncycleBandConfigurationType.Custom)
            {
                // Custom mode keeps the existing bands. A Spectrum profile's limit never drops
                // below its current band count, so bands that are already present stay within the
                // limit; other profile types take the global maximum.
                currentMaximumNumberOfBands = profileType == ProfileBaseType.Spectrum
                    ? Math.Max(CurrentMaximumNumberOfBandsDefault, profileBands.Count)
                    : GetGlobalMaximumNumberOfBands();
            }
            else
            {
                // Generated modes throw away all existing bands and build NumberOfBands new ones;
                // a count of zero leaves an empty list.
                int bandCount = calculationProperties.NumberOfBands;

                // Running start of the next logarithmic band as a fraction of the maximum
                // frequency; equidistant bands compute their position from the index and do not
                // use it.
                double x = 0;

                // List change events are switched off while the list is cleared and refilled, and
                // the single ResetBindings after the loop tells bound views about the whole
                // rebuild at once.
                bool oldValue = profileBands.RaiseListChangedEvents;
                profileBands.RaiseListChangedEvents = false;

                profileBands.Clear();

                for (int i = 0; i < bandCount; i++)
                {
                    // determine frequency range of absolute band
                    CInspectraBand band = new CInspectraBand("", i, eventMode);

                    // Equidistant bands split the range into N equal parts; the delta expression
                    // holds half a band width. Example with CustomMaxFrequency 1000 and 4 bands:
                    // band 1 gets center 375 and delta 125, so it spans 250 to 500.
                    if (calculationProperties.BandConfigurationType == IncycleBandConfigurationType.Equidistant)
                    {
                        if (calculationProperties.UseAllTeachFrequencies)
                        {
                            // With UseAllTeachFrequencies the bands are written as expressions
                            // over the {fmax} placeholder, to be evaluated later, instead of fixed
                            // numbers.
                            string maxFreqVariable = "{fmax}";
                            // Despite its name this holds one full band width, fmax / N. For N = 4
                            // and i = 2 the center becomes "{fmax} / 4 * (2 + 0.5)" and the delta
                            // "{fmax} / 4 / 2".
                            string oneFrequencyHalfVariable = string.Format("{0} / {1}", maxFreqVariable, calculationProperties.NumberOfBands);
                            string bandCenterVariable = string.Format("{0} * ({1} + 0.5)", oneFrequencyHalfVariable, i);
                            string bandWidthVariable = oneFrequencyHalfVariable + " / 2";

                            band.CenterExpressionInfo.Expression = bandCenterVariable;
                            band.DeltaExpressionInfo.Expression = bandWidthVariable;
                        }
                        else
                        {
                            double allBandWidth = calculationProperties.CustomMaxFrequency / calculationProperties.NumberOfBands;
                            double bandCenter = allBandWidth * (i + 0.5);
                            double bandWidth = allBandWidth / 2;

                            // Invariant culture keeps a dot as the decimal separator in the
                            // expression text whatever the machine's locale.
                            band.CenterExpressionInfo.Expression = bandCenter.ToString(CultureInfo.InvariantCulture);
                            band.DeltaExpressionInfo.Expression = bandWidth.ToString(CultureInfo.InvariantCulture);
                        }
                    }
                    else if (calculationProperties.BandConfigurationType == IncycleBandConfigurationType.LogarithmicWidths)
                    {
                        // Width of band i as a fraction of the whole range, computed with
                        // logarithms to base N+1. The widths telescope to exactly 1 over all bands
                        // and grow with i; for N = 3 they are about 0.2075, 0.2925 and 0.5.
                        double deltaX = Math.Log(bandCount + 1 - i, bandCount + 1) - Math.Log(bandCount - i, bandCount + 1);

                        if (calculationProperties.UseAllTeachFrequencies)
                        {
                            // The center is the band's start x plus half its width. For N = 3 the
                            // third band has x = 0.5 and deltaX = 0.5, giving "{fmax} * (0.75)"
                            // and delta "{fmax} * 0.25".
                            string bandCenterVariable = "{fmax} * (" + (x + (deltaX / 2)).ToString(CultureInfo.InvariantCulture) + ")";
                            string bandWidthVariable = "{fmax} * " + (deltaX / 2).ToString(CultureInfo.InvariantCulture);

                            band.CenterExpressionInfo.Expression = bandCenterVariable;
                            band.DeltaExpressionInfo.Expression = bandWidthVariable;
                        }
                        else
                        {
                            // The same fractions scaled by CustomMaxFrequency. For N = 3 and 1000,
                            // the last band gets center 750 and delta 250, ending exactly at 1000.
                            double allBandWidth = (calculationProperties.CustomMaxFrequency) * deltaX;
                            double bandCenter = (calculationProperties.CustomMaxFrequency) * (x + (deltaX / 2));
                            double bandWidth = allBandWidth / 2;

                            band.CenterExpressionInfo.Expression = bandCenter.ToString(CultureInfo.InvariantCulture);
                            band.DeltaExpressionInfo.Expression = bandWidth.ToString(CultureInfo.InvariantCulture);
                        }

                        // Advances the start so the next band begins where this one ends, which
                        // leaves no gaps or overlaps between logarithmic bands.
                        x += deltaX;
                    }

                    // Every generated band is marked used and forced to calculate; only teach
                    // properties further restrict its events, according to their MonitoringMode.
                    band.IsUsed = true;
                    InspectraSpectrumTeachCalculationProperties tmp = calculationProperties as InspectraSpectrumTeachCalculationProperties;
                    if (tmp != null)
                    {
                        band.UseOnlyBandEvents(tmp.MonitoringMode);
                    }
                    band.ForceCalculation = true;

                    profileBands.Add(band);
                }

                // Restores whatever event setting was in force before, rather than forcing it on.
                profileBands.RaiseListChangedEvents = oldValue;
                profileBands.ResetBindings();

                // In generated modes the limit is pinned to the number of bands just built.
                currentMaximumNumberOfBands = profileBands.Count;
            }
        }

        /// <summary>
        /// Keeps the calculation properties' Identifier equal to the profile's after an id change;
        /// the copy happens after the base handler has run.
        /// </summary>
        protected override void OnInternalIdChanged()
        {
            base.OnInternalIdChanged();
            calculationProperties.Identifier = Identifier;
        }

        /// <summary>
        /// Every placeholder definition is accepted here without looking at it.
        /// </summary>
        public override bool IsDefaultPlaceholderValueSupported(PlaceholderDefinition pd)
        {
            return true;
        }

        /// <summary>
        /// Always returns a default Spectrum profile with one overall band, whatever the
        /// profileType of this instance.
        /// </summary>
        protected override ProfileBase CreateNewProfile()
        {
            return new InspectraSpectrumProfile();
        }

        /// <summary>
        /// Only enum-valued sensor units are checked; a free-text unit is left as it is. An enum
        /// unit not in the allowed list is replaced by the first allowed unit, or by an empty text
        /// unit when the list is empty.
        /// </summary>
        public void UpdateSensorUnits()
        {
            if (SensorUnit.IsEnumValue)
            {
                var list = GetAllowedSensorUnitEnumValues();

                if (!list.Contains(SensorUnit.EnumValue))
                {
                    if (list.Count > 0)
                    {
                        SensorUnit.EnumValue = list[0];
                    }
                    else
                    {
                        SensorUnit.StringValue = "";
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the spectrum type consistent with the sensor type. The SpectrumType setter also
        /// refreshes spectrum units, so every change made here updates units too.
        /// </summary>
        public void UpdateSpectrumType()
        {
            // With no physical sensor (Off or Other), the physical spectrum types and Off are
            // replaced by NoIntegration.
            if (SensorType == InspectraSensorType.Off || SensorType == InspectraSensorType.Other)
            {
                if (SpectrumType == InspectraSpectrumType.Acceleration ||
                    SpectrumType == InspectraSpectrumType.Velocity ||
                    SpectrumType == InspectraSpectrumType.Displacement ||
                    SpectrumType == InspectraSpectrumType.Off)
                {
                    SpectrumType = InspectraSpectrumType.NoIntegration;
                }
            }
            else
            {
                // With a physical sensor, the integrate or differentiate types and NoIntegration
                // are replaced by the sensor's own quantity; Acceleration with NoIntegration
                // becomes Acceleration, for example.
                if (SpectrumType == InspectraSpectrumType.SingleDifferentiation ||
                    SpectrumType == InspectraSpectrumType.DoubleDifferentiation ||
                    SpectrumType == InspectraSpectrumType.SingleIntegration ||
                    SpectrumType == InspectraSpectrumType.DoubleIntegration ||
                    SpectrumType == InspectraSpectrumType.NoIntegration)
                {
                    switch (SensorType)
                    {
                        case InspectraSensorType.Displacement:
                            SpectrumType = InspectraSpectrumType.Displacement;
                            break;
                        case InspectraSensorType.Velocity:
                            SpectrumType = InspectraSpectrumType.Velocity;
                            break;
                        case InspectraSensorType.Acceleration:
                            SpectrumType = InspectraSpectrumType.Acceleration;
                            break;
                        // Any sensor type other than Displacement, Velocity or Acceleration keeps
                        // the spectrum type it has.
                        default:
                            // do not change spectrumType
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Derives the spectrum unit from the sensor unit, the number of integrations or
        /// differentiations and the current multiplication factor.
        /// </summary>
        public void UpdateSpectrumUnitBasedOnFactor()
        {
            int integrateOrDifferentiateCount = GetNumberOfTimesToIntegrateOrDifferentiate();
            // If a known unit matches the factor, the spectrum unit becomes that enum value,
            // adjusted for power and cepstrum, and its text is cleared.
            if (SensorUnit.IsEnumValue && SpectrumCalculationProperties.GetUnitWithFactorBetweenUnitEqualTo(SensorUnit.EnumValue, MultiplicationFactor, integrateOrDifferentiateCount, out InspectraUnit result))
            {
                SpectrumUnit.EnumValue = SpectrumCalculationProperties.Convert(result, IsPower, IsCepstrum);
                SpectrumUnit.StringValue = null;
                bool unused;
                // The factor is then recomputed from the two units and written straight into
                // calculationProperties, bypassing the MultiplicationFactor setter, which would
                // call this method again.
                calculationProperties.MultiplicationFactor = SpectrumCalculationProperties.CalculateMultiplicationFactor(SensorUnit.EnumValue, SpectrumUnit.EnumValue, out unused);
            }
            else
            {
                // Otherwise a text unit is built from the sensor unit's text or enum name, and
                // assigning it through the SpectrumUnit setter makes the properties update their
                // factor.
                string result2 = SpectrumCalculationProperties.SensorUnitToSpectrumUnit((SensorUnit.IsStringValue) ? SensorUnit.StringValue : EnumUtilityShared.GetStringByEnum(SensorUnit.EnumValue), integrateOrDifferentiateCount, IsPower, IsCepstrum, MultiplicationFactor);
                SpectrumUnit = new EnumOrString<InspectraUnit>(result2);
            }
        }

        /// <summary>
        /// These three lists are rebuilt on every call from the current sensor unit, sensor type,
        /// spectrum type and method; UpdateSensorUnits relies on the sensor-unit list.
        /// </summary>
        public List<object> GetAllowedSpectrumTypeEnumValues()
        {
            return SpectrumCalculationProperties.GetAllowedSpectrumTypeEnumValues(SensorUnit, SensorType);
        }

        public List<InspectraUnit> GetAllowedSpectrumUnitEnumValues()
        {
            return SpectrumCalculationProperties.GetAllowedSpectrumUnitEnumValues(SensorUnit, SensorType, SpectrumType, SpectrumMethod);
        }

        public List<InspectraUnit> GetAllowedSensorUnitEnumValues()
        {
            return SpectrumCalculationProperties.GetAllowedSensorUnitEnumValues(SensorType, SpectrumType);
        }

        public int GetNumberOfTimesToIntegrateOrDifferentiate()
        {
            return calculationProperties.GetNumberOfTimesToIntegrateOrDifferentiate();
        }

        /// <summary>
        /// The order matters: the sensor unit is corrected for the new type first, then the
        /// spectrum type, and the spectrum units last, so they are derived from values that already
        /// agree with each other.
        /// </summary>
        public InspectraSensorType SensorType
        {
            get { return calculationProperties.SensorType; }
            set { calculationProperties.SensorType = value; UpdateSensorUnits(); UpdateSpectrumType(); calculationProperties.UpdateSpectrumUnits(); }
        }

        public InspectraSpectrumType SpectrumType
        {
            get { return calculationProperties.SpectrumType; }
            // A new spectrum type refreshes the spectrum units; the sensor unit is not revalidated
            // here.
            set { calculationProperties.SpectrumType = value; calculationProperties.UpdateSpectrumUnits(); }
        }

        public bool FrequencyUnitInCPM
        {
            get { return calculationProperties.FrequencyUnitInCPM;}
            set { calculationProperties.FrequencyUnitInCPM = value; }
        }

        /// <summary>
        /// Stores the factor and then derives the unit from it; when a known unit matches, the
        /// stored factor is replaced by the one calculated from the units.
        /// </summary>
        public double MultiplicationFactor
        {
            get { return calculationProperties.MultiplicationFactor; }
            set
            {
                calculationProperties.MultiplicationFactor = value;
                UpdateSpectrumUnitBasedOnFactor();
            }
        }

        public EnumOrString<InspectraUnit> SpectrumUnit
        {
            get { return calculationProperties.SpectrumUnit; }
            // The reverse direction: a new spectrum unit makes the properties recompute the
            // multiplication factor.
            set { calculationProperties.SpectrumUnit = value; calculationProperties.UpdateMultiplicationFactor(); }
        }
        
        public override EnumOrString<InspectraUnit> SensorUnit
        {
            get { return calculationProperties.SensorUnit; }
            // A new sensor unit refreshes the spectrum units, but UpdateSensorUnits is not called,
            // so a unit outside the allowed list is kept.
            set { calculationProperties.SensorUnit = value; calculationProperties.UpdateSpectrumUnits(); }
        }

        /// <summary>
        /// From here most properties forward straight to calculationProperties without checks;
        /// IsValidNumberOfLines and IsValidExpressionTimebase are separate static checks that these
        /// setters do not call.
        /// </summary>
        public int NumberOfLines
        {
            get { return calculationProperties.NumberOfLines; }
            set { calculationProperties.NumberOfLines = value; }
        }

        public int NumberOfSamples
        {
            get { return calculationProperties.NumberOfSamples; }
            set { calculationProperties.NumberOfSamples = value; }
        }

        public double OverlapPercentage
        {
            get { return calculationProperties.OverlapPercentage; }
            set { calculationProperties.OverlapPercentage = value; }
        }

        public int SkipCalculationCount
        {
            get { return calculationProperties.SkipCalculationCount; }
            set { calculationProperties.SkipCalculationCount = value; }
        }

        public bool RemoveLinearTrend
        {
            get { return calculationProperties.RemoveLinearTrend; }
            set { calculationProperties.RemoveLinearTrend = value; }
        }

        public bool SuppressDC
        {
            get { return calculationProperties.SuppressDC; }
            set { calculationProperties.SuppressDC = value; }
        }

        public InspectraWindow WindowType
        {
            get { return calculationProperties.WindowType; }
            set { calculationProperties.WindowType = value; }
        }

        public InspectraRMSMethod RMSMethod
        {
            get { return calculationProperties.RMSMethod; }
            set { calculationProperties.RMSMethod = value; }
        }

        /// <summary>
        /// Read-only and derived from the properties; it switches the frequency helpers to their
        /// cepstrum formulas and raises the compatibility number on save.
        /// </summary>
        public bool IsCepstrum
        {
            get { return calculationProperties.IsCep; }
        }

        /// <summary>
        /// Read-only and derived; XmlIgnore keeps XmlSerializer from writing it.
        /// </summary>
        [XmlIgnore]
        [XeParallelAccess]
        public bool IsPower
        {
            get { return calculationProperties.IsPow; }
        }

        public InspectraSpectrumMethod SpectrumMethod
        {
            get { return calculationProperties.SpectrumMethod; }
            // Changing the method refreshes the spectrum units, because the allowed units depend
            // on it.
            set { calculationProperties.SpectrumMethod = value; calculationProperties.UpdateSpectrumUnits(); }
        }

        public bool Normalized
        {
            get { return calculationProperties.Normalized; }
            set { calculationProperties.Normalized = value; }
        }

        public InspectraSpectrumWeighting SpectrumWeighting
        {
            get { return calculationProperties.SpectrumWeighting; }
            set { calculationProperties.SpectrumWeighting = value; }
        }

        /// <summary>
        /// Any type other than NoAveraging raises a NumberOfAverages below 2 to 2 before the type
        /// is stored; for example a count of 1 becomes 2. Switching to NoAveraging leaves the count
        /// unchanged.
        /// </summary>
        public InspectraAveragingType AveragingType
        {
            get { return calculationProperties.AveragingType; }
            set
            {
                // when enabling averaging, make sure that NumberOfAverages is at least 2
                if (value != InspectraAveragingType.NoAveraging && NumberOfAverages < 2)
                {
                    NumberOfAverages = 2;
                }
                calculationProperties.AveragingType = value;
            }
        }

        public int NumberOfAverages
        {
            get { return calculationProperties.NumberOfAverages; }
            set { calculationProperties.NumberOfAverages = value; }
        }

        /// <summary>
        /// Read-only value computed by the properties and left out of XmlSerializer output.
        /// </summary>
        [XmlIgnore]
        public int NumberOfAveragesToUse
        {
            get { return calculationProperties.NumberOfAveragesToUse; }
        }

        public InspectraEvaluationAveragingType EvaluationAveragingType
        {
            get { return calculationProperties.EvaluationAveragingType; }
            set { calculationProperties.EvaluationAveragingType = value; }
        }

        public bool AverageSignals
        {
            get { return calculationProperties.AverageSignals; }
            set { calculationProperties.AverageSignals = value; }
        }

        /// <summary>
        /// IsValidExpressionTimebase accepts values from 10000 to 10000000 inclusive; this setter
        /// does not check the range.
        /// </summary>
        public int ExpressionTimebase
        {
            get { return calculationProperties.ExpressionTimebase; }
            set { calculationProperties.ExpressionTimebase = value; }
        }
        /// <summary>
        /// Lives in the nested order properties; when set, the frequency helpers use the
        /// order-tracked formula based on OrderResolution instead of the timebase.
        /// </summary>
        public bool OrderEnable
        {
            get { return calculationProperties.OrderCalculationProperties.OrderEnable; }
            set { calculationProperties.OrderCalculationProperties.OrderEnable = value; }
        }

        public InspectraOrderResamplingMode OrderResamplingMode
        {
            get { return calculationProperties.OrderCalculationProperties.OrderResamplingMode; }
            set { calculationProperties.OrderCalculationProperties.OrderResamplingMode = value; }
        }

        public InspectraSpeedType SpeedType
        {
            get { return calculationProperties.SpeedType; }
            set { calculationProperties.SpeedType = value; }
        }

        public InspectraUnit SpeedSignalUnit
        {
            get { return calculationProperties.SpeedSignalUnit; }
            set { calculationProperties.SpeedSignalUnit = value; }
        }

        public InspectraUnit LengthSignalUnit
        {
            get { return calculationProperties.LengthSignalUnit; }
            set { calculationProperties.LengthSignalUnit = value; }
        }

        public double OrderResolution
        {
            get { return calculationProperties.OrderCalculationProperties.OrderResolution; }
            set { calculationProperties.OrderCalculationProperties.OrderResolution = value; }
        }

        public double OrderSamplesPerRevolution
        {
            get { return calculationProperties.OrderCalculationProperties.OrderSamplesPerRevolution; }
            set { calculationProperties.OrderCalculationProperties.OrderSamplesPerRevolution = value; }
        }

        public int OrderPulsesPerRevolution
        {
            get { return calculationProperties.OrderCalculationProperties.OrderPulsesPerRevolution; }
            set { calculationProperties.OrderCalculationProperties.OrderPulsesPerRevolution = value; }
        }

        public InspectraOrderMode OrderMode
        {
            get { return calculationProperties.OrderCalculationProperties.OrderMode; }
            set { calculationProperties.OrderCalculationProperties.OrderMode = value; }
        }

        public double StartLength
        {
            get { return calculationProperties.OrderCalculationProperties.StartLength; }
            set { calculationProperties.OrderCalculationProperties.StartLength = value; }
        }
        /// <summary>
        /// A positive value raises the compatibility number returned on save.
        /// </summary>
        public int SpeedAvgWindow
        {
            get { return calculationProperties.SpeedAvgWindow; }
            set { calculationProperties.SpeedAvgWindow = value; }
        }
        /// <summary>
        /// Stored in the nested order properties; a positive delay also raises the compatibility
        /// number on save.
        /// </summary>
        public int OrderInputDelayMs
        {
            get { return calculationProperties.OrderCalculationProperties.InputDelayMs; }
            set { calculationProperties.OrderCalculationProperties.InputDelayMs = value; }
        }
        public double OrderMaximumSpeedAntiAliasing
        {
            get { return calculationProperties.OrderCalculationProperties.OrderMaximumSpeedAntiAliasing; }
            set { calculationProperties.OrderCalculationProperties.OrderMaximumSpeedAntiAliasing = value; }
        }
        

        public bool EnableOrderInterpolation
        {
            get { return calculationProperties.OrderCalculationProperties.EnableOrderInterpolation; }
            set { calculationProperties.OrderCalculationProperties.EnableOrderInterpolation = value; }
        }

        public bool EnableOrderAntiAliasing
        {
            get { return calculationProperties.OrderCalculationProperties.EnableOrderAntiAliasing; }
            set { calculationProperties.OrderCalculationProperties.EnableOrderAntiAliasing = value; }
        }

        public bool UseAllBins
        {
            get { return calculationProperties.UseAllBins; }
            set { calculationProperties.UseAllBins = value; }
        }


        /// <summary>
        /// The setter swaps the whole list without renumbering or a null check, and every
        /// combination method works on whatever list is set.
        /// </summary>
        public BindingList<CInspectraCombination> ProfileCombinations
        {
            get { return profileCombinations; }
            set { profileCombinations = value; }
        }

        /// <summary>
        /// Returns the live object; changes made through it skip the cascading updates done by this
        /// class's setters.
        /// </summary>
        public InspectraSpectrumCalculationProperties CalculationProperties
        {
            get { return calculationProperties; }
        }

        /// <summary>
        /// Replaces the whole settings object and copies the identifier into it; a null argument
        /// throws when the identifier is copied. The bands are not rebuilt, even if the new band
        /// configuration differs.
        /// </summary>
        public void OverruleCalculationProperties(InspectraSpectrumCalculationProperties prop)
        {
            calculationProperties = prop;
            calculationProperties.Identifier = Identifier;
        }

        /// <summary>
        /// True as soon as a used band, checked first, or a used combination has at least one used
        /// band event; empty lists give false.
        /// </summary>
        public bool HasUsedEvents
        {
            get
            {
                foreach (CInspectraBand b in profileBands)
                {
                    if (b.IsUsed && b.GetUsedBandEvents().Count > 0)
                    {
                        return true;
                    }
                }
                foreach (CInspectraCombination c in profileCombinations)
                {
                    if (c.IsUsed && c.GetUsedBandEvents().Count > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// Gets a list of all <see cref="CInspectraCombination"/>, that are marked as used.
        /// </summary>
        /// <returns>A list of all <see cref="CInspectraCombination"/>, that are marked as used.</returns>
        public virtual List<CInspectraCombination> GetUsedCombinations()
        {
            // A new list, so callers can change it without touching the profile; the combinations
            // keep their list order.
            List<CInspectraCombination> combinations = new List<CInspectraCombination>();
            foreach (CInspectraCombination combination in profileCombinations)
            {
                if (combination.IsUsed)
                {
                    combinations.Add(combination);
                }
            }

            return combinations;
        }

        /// <summary>
        /// Empties the target's bands and fills them with clones of the source's bands in source
        /// order; markers, combinations and the band limit of the target stay as they were.
        /// </summary>
        public static void CloneBands(InspectraSpectrumProfile sourceProfile, InspectraSpectrumProfile targetProfile)
        {
            var sourceBands = sourceProfile.ProfileBands;
            var destinationBands = targetProfile.ProfileBands;

            destinationBands.Clear();

            foreach (CInspectraBand b in sourceBands)
            {
                destinationBands.Add(b.Clone());
            }
        }

        /// <summary>
        /// Compares the calculation properties of this spectrum profile with another one. When the other one is not
        /// equal or not given this method returns false, otherwise, it returns true. This method does NOT take the bands
        /// into account, just the global calculation properties.
        /// </summary>
        /// <param name="obj">The other spectrum profile to compare</param>
        /// <returns>True, if the given profile is equal to this profile, false otherwise</returns>
        public bool HasEqualCalculationProperties(object obj)
        {
            return HasEqualCalculationProperties(obj, true);
        }

        /// <summary>
        /// Null or objects that are not spectrum profiles give false; otherwise the result is
        /// decided by EqualsNotOverride on the two calculation properties, so bands and
        /// combinations play no part.
        /// </summary>
        public bool HasEqualCalculationProperties(object obj, bool includeSnapshotSettings)
        {
            if (null == obj)
            {
                return false;
            }

            InspectraSpectrumProfile profile = obj as InspectraSpectrumProfile;
            if (null == profile)
            {
                return false;
            }
            return this.CalculationProperties.EqualsNotOverride(profile.CalculationProperties);
        }

        /// <summary>
        /// Order-sensitive: the same combinations in a different order count as unequal.
        /// </summary>
        public bool HasEqualCombinations(object obj)
        {
            if (null == obj)
            {
                return false;
            }

            InspectraSpectrumProfile profile = obj as InspectraSpectrumProfile;
            if (null == profile)
            {
                return false;
            }
            // Combinations can only be equal, when there are the same number of them...
            if (profileCombinations.Count != profile.ProfileCombinations.Count)
            {
                return false;
            }
            // ... and when each one of them is the same!
            for (int i = 0; i < this.ProfileCombinations.Count; i++)
            {
                if (!this.ProfileCombinations[i].EqualsNotOverride(profile.ProfileCombinations[i]))
                {
                    return false;
                }
            }

            // In the end both profiles are equal
            return true;
        }

        /// <summary>
        /// Accepts 200 or more lines where either lines times 2.56 or the line count itself is a
        /// power of two. Examples: 400 gives 1024 and passes, 256 fails the first test but is 2^8
        /// and passes, 300 fails both.
        /// </summary>
        public static bool IsValidNumberOfLines(int numberOfLines)
        {
            if (numberOfLines < 200)
            {
                return false;
            }
            else
            {
                double result = Math.Log(numberOfLines * 2.56, 2.0);
                if (result != (int)result)
                {
                    result = Math.Log(numberOfLines - 0, 2.0);
                    if (result != (int)result)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public static bool IsValidExpressionTimebase(int expressionTimebase)
        {
            // Bounds are inclusive.
            return expressionTimebase >= 10000 && expressionTimebase <= 10000000;
        }

        /// <summary>
        /// Starts from the base result and adds each combination placeholder not yet listed,
        /// skipping marker, band and special placeholders.
        /// </summary>
        public override List<string> GetUsedPlaceholderStrings(CExpressionCompilerBase expressionCompiler, bool onlyUsed, bool bIncludeSpeed)
        {
            List<string> result = base.GetUsedPlaceholderStrings(expressionCompiler, onlyUsed, bIncludeSpeed);

            // With onlyUsed only used combinations are scanned; otherwise a copy of the full list
            // is scanned.
            List<CInspectraCombination> usedCombis = onlyUsed
                ? this.GetUsedCombinations()
                : new List<CInspectraCombination>(this.profileCombinations);

            foreach (CInspectraCombination combi in usedCombis)
            {
                // The speed placeholder is matched case-insensitively and is added only when
                // bIncludeSpeed is true.
                foreach (string str in combi.GetPresentPlaceholderStrings(expressionCompiler, onlyUsed))
                {
                    if (!result.Contains(str) &&
                        !MarkerPlaceholderDefinition.IsMarkerPlaceholder(str, this.profileType, null) &&
                        !BandPlaceholderDefinition.IsBandPlaceholder(str, this.profileType, null, false) &&
                        !IsSpecialPlaceholder(str))
                    {
                        // the speed is only considered if the parameter says so
                        if (bIncludeSpeed || string.Compare(str, PlaceholderDefinition.SpeedPlaceholderName, true) != 0)
                        {
                            result.Add(str);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Find out expression info of a limit. This is used to get the value from an expression in Evaluate group data.
        /// </summary>
        /// <param name="bandNumber">band number (zero based)</param>
        /// <param name="eventNumber">band event number (zero based)</param>
        /// <returns>expression info with the limit expression</returns>
        public ExpressionInfo GetLimitExpressionInfo(int bandNumber, int eventNumber)
        {
            // Matches on each band's Number, not its position in the list. A band whose number
            // matches but lacks the event does not stop the search, so a later band with the same
            // number can supply it; if nothing is found the result is null.
            CBandEvent be = null;
            foreach (CInspectraBand band in profileBands)
            {
                if (band.Number == bandNumber)
                {
                    be = band.GetBandEvent(eventNumber);
                    if (be != null)
                    {
                        break;
                    }
                }
            }

            return be?.LimitExpressionInfo;
        }

        /// <summary>
        /// Compiles the base first, then the used combinations with the compiler's Profile pointing
        /// at this profile, and clears Profile afterwards; unused combinations are not compiled.
        /// </summary>
        public override void Compile(CExpressionCompilerBase compiler)
        {
            base.Compile(compiler);
            compiler.Profile = this;
            {
                foreach (CInspectraCombination o in profileCombinations)
                {
                    if (o.IsUsed)
                    {
                        o.Compile(compiler);
                    }
                }
            }
            compiler.Profile = null;
        }

        /// <summary>
        /// Gets the number of combinations.
        /// </summary>
        /// <returns>The number of combinations.</returns>
        public int GetNumberOfCombinations()
        {
            return profileCombinations.Count;
        }

        /// <summary>
        /// Gets a specified combination on a given position of the combination-list.
        /// </summary>
        /// <param name="combinationNumber">The number of the combination in the combination-list</param>
        /// <returns>The requested combination or null, if the position does not contain a combination
        /// or if the given index is out of range.</returns>
        public CInspectraCombination GetCombination(int combinationNumber)
        {
            // Out-of-range numbers, negatives included, return null instead of throwing.
            if ((combinationNumber >= 0) && (combinationNumber < profileCombinations.Count))
            {
                return profileCombinations[combinationNumber];
            }
            return null;
        }

        public override void GetAllExpressionInfos(List<ExpressionInfo> expressionInfos)
        {
            base.GetAllExpressionInfos(expressionInfos);

            foreach (CInspectraCombination c in profileCombinations)
            {
                c.GetAllExpressionInfos(expressionInfos);
            }
        }

        /// <summary>
        /// Switches two combinations by giving them the combinationNumbers of each other.
        /// </summary>
        /// <param name="combinationNumber1">The number of the first combination</param>
        /// <param name="combinationNumber2">The number of the second combination</param>
        public void SwitchCombinations(IConfig config, int combinationNumber1, int combinationNumber2)
        {
            // If either number is out of range nothing changes. Otherwise the numbers and list
            // positions are swapped together, so each position still matches its combination's
            // number.
            CInspectraCombination combination1 = GetCombination(combinationNumber1);
            CInspectraCombination combination2 = GetCombination(combinationNumber2);
            if (combination1 == null || combination2 == null)
            {
                return;
            }

            combination1.CombinationNumber = combinationNumber2;
            combination2.CombinationNumber = combinationNumber1;

            profileCombinations[combinationNumber2] = combination1;
            profileCombinations[combinationNumber1] = combination2;
        }

        /// <summary>
        /// Removes a combination from the list of combinations.
        /// </summary>
        /// <param name="combinationNumber">The number of the combination to remove.</param>
        public void RemoveCombination(int combinationNumber, IConfig config)
        {
            // There is no range check here, so an invalid number makes RemoveAt throw
            // ArgumentOutOfRangeException.
            profileCombinations.RemoveAt(combinationNumber);

            // Each combination after the removed one moves down one place and is renumbered to its
            // new index, so position and number stay equal.
            if (combinationNumber < profileCombinations.Count)
            {
                for (int i = combinationNumber; i < profileCombinations.Count; i++)
                {
                    profileCombinations[i].CombinationNumber = i;
                }
            }
        }

        /// <summary>
        /// Inserts a combination to the combination-list on a specified position.
        /// </summary>
        /// <param name="newCombination">A new combination with a wellset combination number</param>
        /// <returns>True, if the destination position for the new combination is valid, false otherwise.
        /// A given combinationNumber for an invalid position will be ignored and should be set to -1.</returns>
        public bool InsertCombination(CInspectraCombination newCombination, IConfig config)
        {
            // Refuses when the list is already at the global maximum, or when the number lies
            // beyond the end; a number equal to Count appends. A negative number is not checked,
            // so Insert throws.
            if (profileCombinations.Count >= InspectraSpectrumProfile.GlobalMaxNumberOfCombinations)
            {
                return false; // combination not added
            }

            if (newCombination.CombinationNumber > profileCombinations.Count)
            {
                return false; // combination not added; invalid number
            }

            profileCombinations.Insert(newCombination.CombinationNumber, newCombination);

            // Set the combination Numbers
            for (int i = newCombination.CombinationNumber + 1; i < profileCombinations.Count; i++)
            {
                profileCombinations[i].CombinationNumber = profileCombinations[i].CombinationNumber + 1;
            }

            return true; // combination added
        }

        /// <summary>
        /// Gets the maximum frequency
        /// </summary>
        /// <param name="profile">the profile</param>
        /// <param name="inputTimebase">the input timebase</param>
        /// <returns>maximum frequency</returns>
        public static double GetMaxFrequency(InspectraSpectrumProfile profile, int inputTimebase)
        {
            // Convenience overload that uses the profile's own sample count.
            int numberOfSamples = profile.NumberOfSamples;

            return GetMaxFrequency(profile, numberOfSamples, inputTimebase);
        }

        /// <summary>
        /// Gets the maximum frequency
        /// </summary>
        /// <param name="profile">the profile</param>
        /// <param name="numberOfSamples">number of samples</param>
        /// <param name="inputTimebase">the input timebase</param>
        /// <returns>maximum frequency</returns>
        public static double GetMaxFrequency(InspectraSpectrumProfile profile, int numberOfSamples, int inputTimebase)
        {
            // Cepstrum case: with order tracking the result is NumberOfLines - 1. Otherwise a
            // negative timebase means variable and gives -1 (unknown), else (lines - 1) * timebase
            // / 10000000; 400 lines with timebase 10000 give 0.399.
            if (profile.IsCepstrum)
            {
                if (profile.OrderEnable)
                {
                    return profile.NumberOfLines - 1;
                }
                else
                {
                    if (inputTimebase < 0)
                    {
                        // variable timebase
                        return -1; // = unknown
                    }
                    else
                    {
                        double qResTemp = inputTimebase / (double)10000000;
                        return (profile.NumberOfLines - 1) * qResTemp;
                    }
                }
            }
            else
            {
                return GetMaxFrequency(numberOfSamples, profile.OrderEnable, profile.FrequencyUnitInCPM, profile.OrderResolution, inputTimebase);
            }
        }

        /// <summary>
        /// Calculate maximum frequency value from spectrum resolution
        /// </summary>
        /// <param name="numberOfSamples">the number of samples</param>
        /// <param name="bOrder">order tracking enabled</param>
        /// <param name="bFrequencyInCPM">frequency in rpm instead of Hz</param>
        /// <param name="orderResolution">order resolution</param>
        /// <param name="inputResolution">the input resolution</param>
        /// <returns>maximum frequency</returns>
        private static double GetMaxFrequency(int numberOfSamples, bool bOrder, bool bFrequencyInCPM, double orderResolution, int inputResolution)
        {
            // A negative resolution (unknown) is passed on as -1. Otherwise the result is
            // resolution times (samples / 2.56 - 1); 1024 samples give 400 - 1 = 399 resolution
            // steps.
            double qResolution = GetFrequencyResolution(numberOfSamples, bOrder, bFrequencyInCPM, orderResolution, inputResolution);
            if (qResolution < 0)
            {
                return -1;
            }
            else
            {
                return qResolution * (numberOfSamples / 2.56 - 1);
            }
        }

        /// <summary>
        /// Gets the frequency resolution in which are the spectra calculated
        /// </summary>
        /// <param name="profile">the profile</param>
        /// <param name="inputTimebase">the input timebase</param>
        /// <returns>the frequency resolution</returns>
        public static double GetFrequencyResolution(InspectraSpectrumProfile profile, int inputTimebase)
        {
            // Convenience overload that uses the profile's own sample count.
            int numberOfSamples = profile.NumberOfSamples;

            return GetFrequencyResolution(profile, numberOfSamples, inputTimebase);
        }

        /// <summary>
        /// Gets the frequency resolution in which are the spectra calculated
        /// </summary>
        /// <param name="profile">the profile</param>
        /// <param name="numberOfSamples">number of samples</param>
        /// <param name="inputTimebase">the input timebase</param>
        /// <returns>the frequency resolution</returns>
        public static double GetFrequencyResolution(InspectraSpectrumProfile profile, int numberOfSamples, int inputTimebase)
        {
            // Cepstrum case: 1 with order tracking, -1 for a variable (negative) timebase,
            // otherwise timebase / 10000000.
            if (profile.IsCepstrum)
            {
                if (profile.OrderEnable)
                {
                    return 1;
                }
                else
                {
                    if (inputTimebase < 0)
                    {
                        // variable timebase
                        return -1; // unknown
                    }
                    else
                    {
                        return inputTimebase / (double)10000000;
                    }
                }
            }
            else
            {
                return GetFrequencyResolution(numberOfSamples, profile.OrderEnable, profile.FrequencyUnitInCPM, profile.OrderResolution, inputTimebase);
            }
        }

        /// <summary>
        /// Gets the frequency resolution
        /// </summary>
        /// <param name="numberOfSamples">number of samples</param>
        /// <param name="bOrder">order tracking enabled</param>
        /// <param name="bFrequencyInCPM">frequency in rpm instead of Hz</param>
        /// <param name="orderResolution">order resolution</param>
        /// <param name="resolution">the input resolution</param>
        /// <returns>frequency resolution</returns>
        private static double GetFrequencyResolution(int numberOfSamples, bool bOrder, bool bFrequencyInCPM, double orderResolution, int resolution)
        {
            double result;
            // Without order tracking: 10000000 / resolution / samples, times 60 for CPM.
            // Resolution 100 and 1024 samples give 97.65625, or 5859.375 in CPM. A negative
            // resolution means variable and gives -1; since the math is done in doubles, zero
            // gives infinity instead of throwing.
            if (!bOrder)
            {//non-order tracked
                if (resolution < 0)
                {//variable timebase
                    // unknown
                    return -1;
                }

                result = 10000000.0 / resolution / numberOfSamples;
                if (bFrequencyInCPM)
                {
                    result = result * 60;
                }
            }
            else
            {//order tracked
                // With order tracking the timebase is ignored and the result is 1 / samples /
                // orderResolution.
                result = 1.0 / numberOfSamples / orderResolution;
            }
            return result;
        }

        /// <summary>
        /// Applies the renames to the base profile and then to each combination, used or not.
        /// </summary>
        public override void PerformPlaceholderNameChangesInProfile(Dictionary<string, string> nameChanges)
        {
            base.PerformPlaceholderNameChangesInProfile(nameChanges);

            foreach (CInspectraCombination c in profileCombinations)
            {
                c.PerformPlaceholderNameChanges(nameChanges);
            }
        }

        /// <summary>
        /// Checks base, bands and combinations in that order and stops at the first that needs a
        /// rename.
        /// </summary>
        public override bool PlaceholderNameChangesRequired(Dictionary<string, string> placeholderNameChanges)
        {
            if (base.PlaceholderNameChangesRequired(placeholderNameChanges))
            {
                return true;
            }
            foreach (CInspectraBand c in profileBands)
            {
                if (c.PlaceholderNameChangesRequired(placeholderNameChanges))
                {
                    return true;
                }
            }
            foreach (CInspectraCombination c in profileCombinations)
            {
                if (c.PlaceholderNameChangesRequired(placeholderNameChanges))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets whether bands, markers or placeholders are present for export.
        /// </summary>
        /// <param name="profiles">The profiles</param>
        /// <param name="bBandsRequired">Are bands required?</param>
        /// <param name="bMarkersRequired">Are markers required?</param>
        /// <param name="bPlaceholdersRequired">Are placeholders required?</param>
        public static void GetRequiredExportKeywords(List<InspectraSpectrumProfile> profiles, ref bool bBandsRequired, ref bool bMarkersRequired, ref bool bPlaceholdersRequired)
        {
            foreach (InspectraSpectrumProfile profile in profiles)
            {
                if (profile.ProfileBands.Count > 0)
                {
                    bBandsRequired = true;
                }
                if (profile.ProfileMarkers.Count > 0)
                {
                    bMarkersRequired = true;
                }
                if (profile.Placeholders.Count > 0)
                {
                    bPlaceholdersRequired = true;
                }
            }
        }

        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            // Builds on the base element. The calculation properties go before the
            // MaximumNumberOfBands child, or at the end if that child is missing, since
            // InsertBefore with a null reference appends.
            XmlElement node = base.SaveToXml(doc, bHash, bFull);

            XmlElement calculationPropertyNode = calculationProperties.SaveToXml(doc, bHash);
            node.InsertBefore(calculationPropertyNode, node["MaximumNumberOfBands"]);

            // The Combinations element is always written, even when empty, and holds the
            // combinations in list order.
            XmlElement parent = doc.CreateElement("Combinations");
            foreach (CInspectraCombination sc in ProfileCombinations)
            {
                parent.AppendChild(sc.SaveToXml(doc));
            }
            node.AppendChild(parent);

            return node;
        }

        /// <summary>
        /// Load profile from config.xml node.
        /// </summary>
        /// <param name="profileNode">config.xml node</param>
        public override void LoadFromXmlWithReuse(XmlNode profileNode)
        {
            base.LoadFromXmlWithReuse(profileNode);

            XmlNode combinationsNode = profileNode["Combinations"];
            if (combinationsNode != null)
            {
                int max = -1;
                foreach (XmlNode combinationNode in combinationsNode.ChildNodes)
                {
                    if (combinationNode.Name.Equals("Combination"))
                    {
                        // Each loaded number must lie from 0 up to, but not including, the global
                        // maximum; otherwise loading stops with an exception.
                        int combinationNumber = XmlHelper.LoadElementInt(combinationNode, "CombinationNumber");
                        if (combinationNumber < 0 || combinationNumber >= InspectraSpectrumProfile.GlobalMaxNumberOfCombinations)
                        {
                            throw new AlviTroException("InvalidIoConfigFile");
                        }
                        max = Math.Max(combinationNumber, max);

                        bool isNewInstance = false;
                        // An existing combination at that position is reloaded; a new one is
                        // appended at the end of the list rather than placed at its number, so
                        // position equals number only when the numbers continue the list in order.
                        CInspectraCombination combination = GetCombination(combinationNumber);
                        if (combination == null)
                        {
                            combination = new CInspectraCombination();
                            isNewInstance = true;
                        }

                        combination.LoadFromXml(combinationNode);
                        if (isNewInstance)
                        {
                            profileCombinations.Add(combination);
                        }
                    }
                }
                // Trims the list to the highest loaded number plus one. Example: 5 existing and
                // numbers 0 to 2 loaded give max 2, so 5 - 2 - 1 = 2 entries are removed. With no
                // Combination nodes max stays -1 and every entry is removed.
                for (int i = profileCombinations.Count - max - 1; i > 0 && profileCombinations.Count > 0; i--)
                {
                    profileCombinations.RemoveAt(profileCombinations.Count - 1);
                }
            }

            // The calculation properties are read from the profile node itself, after the
            // combinations.
            calculationProperties.LoadFromXml(profileNode);
        }

        /// <summary>
        /// Full reload: the combination list is cleared and rebuilt in document order with fresh
        /// objects, and their numbers are not checked against positions.
        /// </summary>
        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);

            profileCombinations.Clear();

            XmlNode combinationsNode = profileNode["Combinations"];
            if (combinationsNode != null)
            {
                foreach (XmlNode combinationNode in combinationsNode.ChildNodes)
                {
                    if (combinationNode.Name.Equals("Combination"))
                    {
                        CInspectraCombination combination = new CInspectraCombination();
                        combination.LoadFromXml(combinationNode);
                        this.profileCombinations.Add(combination);
                    }
                }
            }

            // Bands are not rebuilt after the properties load, so the bands read by the base load
            // stay as they are.
            calculationProperties.LoadFromXml(profileNode);
            // Spectrum profiles first stored with an initialVersion below 2 that say Equidistant
            // are switched to Custom. The field is set directly, so UpdateBands does not run and
            // the loaded bands are kept.
            if (initialVersion < 2)
            {
                if (this.profileType == ProfileBaseType.Spectrum)
                {
                    if (calculationProperties.BandConfigurationType == IncycleBandConfigurationType.Equidistant)
                    {
                        calculationProperties.BandConfigurationType = IncycleBandConfigurationType.Custom;
                    }
                }
            }
        }

        /// <summary>
        /// Loading always applies the (8, 8, 0) update to the base number. On save, the first
        /// matching feature decides: cepstrum or a weighting other than None gives (8, 8, 0), a
        /// positive input delay or speed averaging window gives (8, 3, 0), and otherwise the base
        /// number is returned unchanged.
        /// </summary>
        internal override int GetPDAVersionCompatibilityNumber(bool bLoading)
        {
            int baseVersion = base.GetPDAVersionCompatibilityNumber(bLoading);
            if (bLoading)
            {
                return VersionCompatibility.UpdateNumber(baseVersion, 8, 8, 0);
            }
            else
            {
                if (this.IsCepstrum)
                {
                    return VersionCompatibility.UpdateNumber(baseVersion, 8, 8, 0);
                }

                if (this.calculationProperties.SpectrumWeighting != InspectraSpectrumWeighting.None)
                {
                    return VersionCompatibility.UpdateNumber(baseVersion, 8, 8, 0);
                }

                if (this.calculationProperties.OrderCalculationProperties.InputDelayMs > 0)
                {
                    return VersionCompatibility.UpdateNumber(baseVersion, 8, 3, 0);
                }

                if(this.calculationProperties.SpeedAvgWindow > 0)
                {
                    return VersionCompatibility.UpdateNumber(baseVersion, 8, 3, 0);
                }

                return baseVersion;
            }
        }
    }
}
