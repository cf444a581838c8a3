/*
 * Holds the settings of a cycle-based Inspectra profile and turns them into bands and
 * placeholders. Nearly every property forwards to one shared InspectraCycleCalculationProperties
 * object, which is saved to and loaded from XML alongside the base profile content. Changing the
 * band layout or the band count calls UpdateBands. UpdateBands either keeps user-defined bands,
 * clears them, or regenerates equidistant or logarithmic bands from the sample count.
 * GetNumberOfBands, GetMaximumBandNumber and IsBandUsed then answer band questions, and in vector
 * mode the vector size can decide the count. Changing a length trigger value calls
 * UpdatePlaceholders, which keeps the start and stop cycle placeholders at the front of the
 * placeholder list only while those values are enum values.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using qualelia.Utility;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Cycle profile whose band layout comes from calculationProperties. Only the public
    /// constructor creates that object, so a subclass using the protected constructor must assign
    /// calculationProperties itself before any property is read.
    /// </summary>
    public class InspectraCycleProfile : InspectraProfileWithMarkersAndBands
    {
        public const int LastBandNumber = 99999;

        /// <summary>
        /// Shared settings object behind almost every property, and the part SaveToXml appends and
        /// LoadFromXml reads first. Its Identifier is kept equal to the profile's Identifier by the
        /// public constructor, the CalculationProperties setter and OnInternalIdChanged.
        /// </summary>
        protected InspectraCycleCalculationProperties calculationProperties;

        /// <summary>
        /// Leaves calculationProperties unset and builds no bands; the derived constructor supplies
        /// the settings object.
        /// </summary>
        protected InspectraCycleProfile(ProfileBaseType t)
            : base(t)
        {
        }

        /// <summary>
        /// Creates default settings, copies the profile Identifier into them and builds the initial
        /// band list, so a new profile starts with bands that match the default layout.
        /// </summary>
        public InspectraCycleProfile() : base(ProfileBaseType.Cycle)
        {
            calculationProperties = new InspectraCycleCalculationProperties();
            calculationProperties.Identifier = Identifier;
            UpdateBands();
        }

        public bool LiveUpdates
        {
            get
            {
                return calculationProperties.LiveUpdates;
            }
        }

        public override IncycleBandConfigurationType BandConfigurationType
        {
            get
            {
                return calculationProperties.BandConfigurationType;
            }
            set
            {
                // Returns early on an unchanged value, so assigning the same layout again does not
                // clear and regenerate the band list.
                if (calculationProperties.BandConfigurationType == value) return;
                calculationProperties.BandConfigurationType = value;
                this.UpdateBands();
            }
        }

        public override int FixedNumberOfBands
        {
            get
            {
                return calculationProperties.FixedNumberOfBands;
            }
            set
            {
                // Uses the same early return as the layout setter; any real change regenerates the
                // generated bands with the new count.
                if (calculationProperties.FixedNumberOfBands == value) return;

                calculationProperties.FixedNumberOfBands = value;
                this.UpdateBands();
            }
        }

        /// <summary>
        /// In case of variable nr bands and vector mode, nr bands follows vector size!
        /// </summary>
        /// <param name="vectorSize"></param>
        /// <returns></returns>
        public int GetNumberOfBands(int vectorSize)
        {
            // Equidistant and logarithmic layouts use the fixed count, except in vector mode with
            // UseVectorSizeForNumberOfBands set, where the passed vector size is the count. With
            // FixedNumberOfBands 10 and vectorSize 256 that gives 256, or 10 when the flag is off.
            if (BandConfigurationType == IncycleBandConfigurationType.Equidistant ||
                BandConfigurationType == IncycleBandConfigurationType.LogarithmicWidths)
            {
                if (CycleMode == InCycleMode.Vector)
                {
                    if (!UseVectorSizeForNumberOfBands)
                        return FixedNumberOfBands;

                    return vectorSize;
                }
                return FixedNumberOfBands;
            }
            // Custom layouts count only bands flagged IsUsed and ignore vectorSize; an empty list
            // gives 0.
            if (BandConfigurationType == IncycleBandConfigurationType.Custom)
            {
                int cnt = 0;
                foreach (CInspectraBand band in profileBands)
                {
                    if (band.IsUsed)
                        ++cnt;
                }
                return cnt;
            }
            // Any other layout, such as OneBandOneSample, reports zero bands.
            return 0;
        }

        /// <summary>
        /// Returns -1 if no bands found
        /// </summary>
        /// <param name="vectorSize"></param>
        /// <returns></returns>
        public int GetMaximumBandNumber(int vectorSize)
        {
            // Generated bands are numbered from 0, so the highest number is one less than the
            // count: 10 bands give 9, and zero bands give -1.
            if (BandConfigurationType == IncycleBandConfigurationType.Equidistant ||
                BandConfigurationType == IncycleBandConfigurationType.LogarithmicWidths)
            {
                return GetNumberOfBands(vectorSize) - 1;
            }
            else if (BandConfigurationType == IncycleBandConfigurationType.Custom && profileBands.Count > 0)
            {
                // Takes the Number of the last band in the list, not the largest Number present,
                // so the result depends on list order.
                return profileBands[profileBands.Count - 1].Number;
            }
            // Custom with an empty list, or OneBandOneSample, gives -1.
            return -1;
        }

        public void UpdateBands()
        {
            // Custom bands are user-edited and are never cleared here; only the maximum is set to
            // the global limit.
            if (calculationProperties.BandConfigurationType == IncycleBandConfigurationType.Custom)
            {
                //max for editing profile=all
                currentMaximumNumberOfBands = this.GetGlobalMaximumNumberOfBands();
                return;
            }

            // Every other layout discards the current bands before deciding what to generate.
            profileBands.Clear();

            if (calculationProperties.BandConfigurationType == IncycleBandConfigurationType.OneBandOneSample)
            {
                currentMaximumNumberOfBands = 0; //set Maximum = Zero bands
                return;
            }


            // The list stays empty and int.MaxValue sets no upper limit, because GetNumberOfBands
            // and IsBandUsed take the count from the vector size at call time.
            if (CycleMode == InCycleMode.Vector && UseVectorSizeForNumberOfBands)
            {
                //all bands used: length of evaluation array is number of bands = maximum
                currentMaximumNumberOfBands = int.MaxValue; //use all bands => nr bands = vector size
                return;
            }



            // Stops one change notification per added band; the saved flag is restored afterwards
            // and ResetBindings raises a single reset notification for the whole rebuild.
            bool oldFlag = profileBands.RaiseListChangedEvents;
            profileBands.RaiseListChangedEvents = false;
            // Band i gets number i, so numbers run from 0 to nrBands-1; with nrBands 0 the loop
            // adds nothing and the maximum becomes 0.
            int nrBands = CalculationProperties.FixedNumberOfBands;
            for (int i = 0; i < nrBands;i++)
            {
                // The second argument is true only when this instance was built as a teach
                // profile.
                CInspectraBand band = new CInspectraBand(i, profileType == ProfileBaseType.CycleTeach);
                double center;
                double delta;
                // Any layout reaching this point that is not Equidistant uses the logarithmic
                // center and delta.
                if (calculationProperties.BandConfigurationType == IncycleBandConfigurationType.Equidistant)
                {
                    CycleCalculationProperties.GetEquidistantCenterDelta(calculationProperties.RealNrSamplesPerCycle, nrBands, i, out center, out delta);
                }
                else
                {
                    CycleCalculationProperties.GetLogarithmicCenterDelta(calculationProperties.RealNrSamplesPerCycle,nrBands, i, out center, out delta);
                }
                // Center and delta are stored as expression strings in the invariant culture, so
                // the decimal separator is a period whatever the machine locale.
                band.CenterExpressionInfo.Expression = center.ToString(System.Globalization.CultureInfo.InvariantCulture);
                band.DeltaExpressionInfo.Expression = delta.ToString(System.Globalization.CultureInfo.InvariantCulture);
                band.IsUsed = true;
                band.ForceCalculation = true;

                profileBands.Add(band);
            }
            profileBands.RaiseListChangedEvents = oldFlag;
            profileBands.ResetBindings();
            // For generated layouts the maximum equals the number of bands just added.
            currentMaximumNumberOfBands = profileBands.Count;

        }


        
        #region compensated length definition

        /// <summary>
        /// Both setters refresh placeholders, because UpdatePlaceholders uses IsEnumValue on these
        /// two values to decide whether each cycle placeholder exists.
        /// </summary>
        public EnumOrDouble<ConfigureFromOutsideEnum> LengthTriggerStartValue
        {
            get
            {
                return calculationProperties.LengthTriggerStartValue;
            }
            set
            {
                calculationProperties.LengthTriggerStartValue = value;
                this.UpdatePlaceholders();
            }
        }

        public EnumOrDouble<ConfigureFromOutsideEnum> LengthTriggerStopValue
        {
            get
            {
                return calculationProperties.LengthTriggerStopValue;
            }
            set
            {
                calculationProperties.LengthTriggerStopValue = value;
                this.UpdatePlaceholders();
            }
        }

        #endregion

        /// <summary>
        /// Setting the mode does not rebuild the band list, although UpdateBands and the band
        /// queries depend on it.
        /// </summary>
        public InCycleMode CycleMode
        {
            get
            {
                return calculationProperties.CycleMode;
            }
            set
            {
                calculationProperties.CycleMode = value;
            }
        }

        public InspectraEvaluationAveragingType EvaluationAveragingType
        {
            get
            {
                return calculationProperties.EvaluationAveragingType;
            }
            set
            {
                calculationProperties.EvaluationAveragingType = value;
            }
        }

        public int ExpressionTimebase
        {
            get
            {
                return calculationProperties.ExpressionTimebase;
            }
            set
            {
                calculationProperties.ExpressionTimebase = value;
            }
        }

        public InCycleSamplingMethod SamplingMethodForVectors
        {
            get
            {
                return calculationProperties.SamplingMethodForVectors;
            }
            set
            {
                calculationProperties.SamplingMethodForVectors = value;
            }
        }

        public override EnumOrString<InspectraUnit> SensorUnit
        {
            get
            {
                return calculationProperties.SensorUnit;
            }
            set
            {
                calculationProperties.SensorUnit = value;
            }
        }

        /// <summary>
        /// Keeps the settings object's Identifier in step after the base changes the profile's
        /// identity.
        /// </summary>
        protected override void OnInternalIdChanged()
        {
            base.OnInternalIdChanged();
            calculationProperties.Identifier = Identifier;
        }

        /// <summary>
        /// The teach subclass overrides this so that it returns its own type.
        /// </summary>
        protected override ProfileBase CreateNewProfile()
        {
            return new InspectraCycleProfile();
        }

        public InspectraCycleCalculationProperties CalculationProperties
        {
            get
            {
                return calculationProperties;
            }
            // A newly assigned settings object is stamped with this profile's Identifier; bands
            // and placeholders are left as they were.
            set
            {
                calculationProperties = value;
                calculationProperties.Identifier = Identifier;
            }
        }

        public int NrSamplesPerSubCycle
        {
            get
            {
                return calculationProperties.NrSamplesPerSubCycle;
            }
            set
            {
                calculationProperties.NrSamplesPerSubCycle = value;
            }
        }

        public int NrCyclesPerCalculation
        {
            get
            {
                return calculationProperties.NrCyclesPerCalculation;
            }
            set
            {
                calculationProperties.NrCyclesPerCalculation = value;
                this.UpdatePlaceholders();
            }
        }

        public InspectraAveragingType AveragingType
        {
            get
            {
                return calculationProperties.AveragingType;
            }
            set
            {
                calculationProperties.AveragingType = value;
            }
        }

        public bool UseSubCycles
        {
            get
            {
                return calculationProperties.UseSubCycles;
            }
            set
            {
                calculationProperties.UseSubCycles = value;
            }
        }

        public int NrSubCycles
        {
            get
            {
                return calculationProperties.NrSubCycles;
            }
            set
            {
                calculationProperties.NrSubCycles = value;
            }
        }

        public InspectraTriggerMode TriggerMode
        {
            get
            {
                return calculationProperties.TriggerMode;
            }
            set
            {
                calculationProperties.TriggerMode = value;
            }
        }

        /// <summary>
        /// If true, nr of bands = vector size and is not dependent on fixed nrOfBands
        /// if false nr of bands = fixed nr of bands, even when realtime vectors
        /// </summary>
        public bool UseVectorSizeForNumberOfBands
        {
            get
            {
                return calculationProperties.UseVectorSizeForNumberOfBands;
            }
            set
            {
                calculationProperties.UseVectorSizeForNumberOfBands = value;
            }
        }

        /// <summary>
        /// Passes int.MaxValue as the vector size, so in vector-sized mode any band number from 0
        /// upward counts as used.
        /// </summary>
        public override bool IsBandUsed(int bandNumber)
        {
            return IsBandUsed(bandNumber, Int32.MaxValue);
        }

        public bool IsBandUsed(int bandNumber, int vectorSize)
        {
            // This covers the generated equidistant and logarithmic layouts; other layouts use the
            // base lookup.
            if (CycleMode == InCycleMode.Vector && (BandConfigurationType == IncycleBandConfigurationType.Equidistant || BandConfigurationType == IncycleBandConfigurationType.LogarithmicWidths) && UseVectorSizeForNumberOfBands)
            {
                // Example: vectorSize 64 accepts band numbers 0 to 63 and rejects negative
                // numbers.
                return bandNumber >= 0 && bandNumber < vectorSize;
            }
            return base.IsBandUsed(bandNumber);
        }


        /// <summary>
        /// Adapts profile (nr bands, nr samples..) to vector size
        /// </summary>
        /// <param name="vectorSize"></param>
        public void AdaptProfileToVectorSize(int vectorSize)
        {
            // Outside vector mode the sub-cycle settings are left unchanged.
            if (CycleMode != InCycleMode.Vector) return;

            // Puts the whole vector in one sub-cycle: vectorSize 512 gives NrSubCycles 1 and
            // NrSamplesPerSubCycle 512. The band list is not rebuilt here.
            CalculationProperties.NrSubCycles = 1;
            CalculationProperties.NrSamplesPerSubCycle = vectorSize;

        }

        /// <summary>
        /// Half the sample count rounded down: 1001 samples allow at most 500 bands, and 1 sample
        /// allows 0.
        /// </summary>
        public static int GetMaxNumberOfBands(int realNrSamplesPerCycle)
        {
            return (int) Math.Floor(realNrSamplesPerCycle / 2.0);
        }

        public virtual int GetMaxNumberOfEquidistantBands()
        {
            return GetMaxNumberOfBands(CalculationProperties.RealNrSamplesPerCycle);
        }

        /// <summary>
        /// Returns false for cycle start and stop placeholders and true for every other definition.
        /// </summary>
        public override bool IsDefaultPlaceholderValueSupported(PlaceholderDefinition pd)
        {
            return !(pd is CyclePlaceholderDefinition);
        }

        /// <summary>
        /// Replaces only the reference: unlike the CalculationProperties setter it does not copy
        /// the Identifier, and bands and placeholders are not updated.
        /// </summary>
        public void OverruleCalculationProperties(InspectraCycleCalculationProperties prop)
        {
            calculationProperties = prop;
        }

        #region xml-methods

        /// <summary>
        /// The settings element is appended after everything the base writes.
        /// </summary>
        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            XmlElement cycle = base.SaveToXml(doc, bHash, bFull);
            cycle.AppendChild(calculationProperties.SaveToXml(doc, bHash));
            return cycle;
        }

        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            // Settings are read before the base load and UpdateBands runs last. For generated
            // layouts, this rebuilds the band list from the loaded count and sample settings and
            // replaces any bands already in the list.
            calculationProperties.LoadFromXml(profileNode);
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);
            UpdateBands();
        }

        public override void LoadFromXmlWithReuse(XmlNode profileNode)
        {
            // Keeps the current internal id and skips the version compatibility check.
            this.LoadFromXml(profileNode, false, false);
        }

        #endregion

        /// <summary>
        /// True yields a cycle start/stop definition; false yields a plain numeric one.
        /// </summary>
        protected override PlaceholderDefinition CreatePlaceholderDefinition(bool bSpecificPlaceholder)
        {
            if (bSpecificPlaceholder)
            {
                return new CyclePlaceholderDefinition();
            }
            else
            {
                return new PlaceholderDefinition(PlaceholderValueType.Numeric);
            }
        }

        protected override bool IsSpecificPlaceholderDefault
        {
            get
            {
                return false;
            }
        }

        protected override void UpdatePlaceholders()
        {
            const string prefix = "CyclePlaceholder_";
            // A trigger whose value is an enum value rather than a number needs a placeholder;
            // exists0 is for the start trigger and exists1 for the stop trigger.
            bool exists0 = calculationProperties.LengthTriggerStartValue.IsEnumValue;
            bool exists1 = calculationProperties.LengthTriggerStopValue.IsEnumValue;

            // Existing definitions are found by their StartTrueStopFalse flag, not by placeholder
            // string, so definitions already in the list are reused.
            CyclePlaceholderDefinition pdStart = placeholders.Find(x =>
                { var pd = x as CyclePlaceholderDefinition; return pd != null && pd.StartTrueStopFalse; }) as CyclePlaceholderDefinition;
            CyclePlaceholderDefinition pdStop = placeholders.Find(x =>
                { var pd = x as CyclePlaceholderDefinition; return pd != null && pd.StartTrueStopFalse == false; }) as CyclePlaceholderDefinition;



            //first, insert the cycle stuff

            //do this in descending order, so in the end, the first cycle-placeholder has the lowest index

            if (exists1)
            {
                // A missing definition is created with suffix 1 for stop and suffix 0 for start.
                if (pdStop == null)
                {
                    pdStop = new CyclePlaceholderDefinition { StartTrueStopFalse = false, PlaceholderString = prefix + 1.ToString() };
                }
                // Remove followed by Insert at 0 moves an existing entry to the front without
                // duplicating it. Stop is handled first, so start, inserted after it, ends at
                // index 0 and stop at index 1.
                placeholders.Remove(pdStop);
                placeholders.Insert(0, pdStop);
            }
            if (exists0)
            {
                if (pdStart == null)
                {
                    pdStart = new CyclePlaceholderDefinition { StartTrueStopFalse = true, PlaceholderString = prefix + 0.ToString() };
                }
                placeholders.Remove(pdStart);
                placeholders.Insert(0, pdStart);
            }

            // Runs backwards so that RemoveAt does not shift entries still to be visited. It drops
            // the start or stop definition whose trigger is now numeric; with a numeric start and
            // an enum stop, stop sits at index 0 and any old start entry is removed.
            for (int pos = placeholders.Count - 1; pos >= 0; pos--)
            {
                PlaceholderDefinition pd = placeholders[pos];

                if ((pd == pdStart && !exists0) || (pd == pdStop && !exists1))
                {
                    placeholders.RemoveAt(pos);
                }
            }

            // Base processing runs only after the cycle entries are in place.
            base.UpdatePlaceholders();
        }

        internal override int GetPDAVersionCompatibilityNumber(bool bLoading)
        {
            // When loading, VersionCompatibility.UpdateNumber is always applied with 8,8,0. When
            // saving, it is applied only for Custom and LogarithmicWidths layouts, so an
            // Equidistant profile keeps the base number.
            int iOldVersion = base.GetPDAVersionCompatibilityNumber(bLoading);
            if (bLoading)
            {
                //always compatible with version 8.8.0
                //otherwise "Data area cannot be parsed" message
                return VersionCompatibility.UpdateNumber(iOldVersion,8,8,0);
            }

            if (BandConfigurationType == IncycleBandConfigurationType.Custom ||
                BandConfigurationType == IncycleBandConfigurationType.LogarithmicWidths)
            {
                return VersionCompatibility.UpdateNumber(iOldVersion,8,8,0);
            }

            return iOldVersion;
        }
    }
    

    /// <summary>
    /// Numeric placeholder for one length trigger; StartTrueStopFalse is true for the start trigger
    /// and false for the stop trigger.
    /// </summary>
    public class CyclePlaceholderDefinition : PlaceholderDefinition
    {
        public bool StartTrueStopFalse = false;

        public CyclePlaceholderDefinition()
            : base(PlaceholderValueType.Numeric)
        {
        }

        public override bool IsSpecificPlaceholder
        {
            get
            {
                return true;
            }
        }

        public override string DisplayName
        {
            get
            {
                return StartTrueStopFalse ? Properties.Resources.LengthTriggerStartValue : Properties.Resources.LengthTriggerStopValue;
            }
        }

        #region xml-methods

        internal override XmlElement SaveToXml(XmlDocument pDoc)
        {
            // The flag is written as PlaceholderFunctionType, 0 for start and 1 for stop.
            XmlElement placeholder = base.SaveToXml(pDoc);

            //this definition values
            XmlHelper.AddElement(placeholder, "PlaceholderFunctionType", StartTrueStopFalse ? 0 : 1);

            return placeholder;
        }

        internal override void LoadFromXml(XmlNode placeholderNode)
        {
            //this definition values
            base.LoadFromXml(placeholderNode);

            // A missing element loads as 0, so the placeholder is treated as the start trigger.
            int iType = XmlHelper.LoadElementInt(placeholderNode, "PlaceholderFunctionType", 0);
            StartTrueStopFalse = iType == 0;
        }

        #endregion
    }
}
