/*
 * Defines an orbit profile whose calculation settings live in an
 * InspectraOrbitCalculationProperties object that is kept under the profile's own Identifier. Most
 * orbit setting setters forward to that object and then rebuild the placeholder list. That list
 * holds one OrbitPlaceholderDefinition for each orbit setting that currently holds an enum value
 * rather than a number. Saving appends the calculation properties after the base profile content,
 * and loading reads them before the base profile. The profile supplies no compiler and no
 * expressions, so compiling and placeholder-string queries do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using qualelia.Processing;
using qualelia.Processing.Runtime;
using qualelia.Utility;

namespace cytaRio.Shared.Inspectra
{
    public class InspectraOrbitProfile : InspectraProfileBase
    {
        /// <summary>
        /// Shares the profile's Identifier; the constructor, the CalculationProperties setter and
        /// OnInternalIdChanged each copy it across.
        /// </summary>
        protected InspectraOrbitCalculationProperties calculationProperties;

        /// <summary>
        /// A placeholder string is this prefix followed by the integer value of its
        /// OrbitPlaceholderType.
        /// </summary>
        private const string OrbitPlaceholderStringPrefix = "OrbitPlaceholder_";

        public InspectraOrbitProfile()
            : base(ProfileBaseType.Orbit)
        {
            calculationProperties = new InspectraOrbitCalculationProperties();
            // Identifier is set by the base constructor, which runs before this body, so the
            // properties start out with the profile's id.
            calculationProperties.Identifier = Identifier;

            // Builds the initial placeholders from the default settings of the new properties
            // object.
            UpdatePlaceholders();
        }

        protected override void OnInternalIdChanged()
        {
            base.OnInternalIdChanged();

            // Keeps the id of the calculation properties equal to the profile's id after the base
            // id changes.
            calculationProperties.Identifier = Identifier;
        }

        protected override ProfileBase CreateNewProfile()
        {
            return new InspectraOrbitProfile();
        }

        #region Properties

        /// <summary>
        /// Calculation properties of the profile.
        /// </summary>
        public InspectraOrbitCalculationProperties CalculationProperties
        {
            get { return calculationProperties; }
            set 
            { 
                calculationProperties = value;
                // The assigned object receives the profile's id, which overwrites any Identifier
                // it carried.
                calculationProperties.Identifier = Identifier;
            }
        }

        public override EnumOrString<InspectraUnit> SensorUnit
        {
            get { return calculationProperties.SensorUnit; }
            // Setting the unit does not rebuild placeholders, and GetOrbitPlaceholder has no case
            // for the unit.
            set { calculationProperties.SensorUnit = value; }
        }

        public EnumOrDouble<ConfigureFromOutsideEnum> AngleX
        {
            get { return calculationProperties.AngleX; }
            set
            {
                calculationProperties.AngleX = value;
                // Each orbit setting setter rebuilds placeholders, because switching a value
                // between a number and an enum value adds or removes its placeholder.
                UpdatePlaceholders();
            }
        }

        public EnumOrDouble<ConfigureFromOutsideEnum> AngleY
        {
            get { return calculationProperties.AngleY; }
            set
            {
                calculationProperties.AngleY = value;
                UpdatePlaceholders();
            }
        }

        public EnumOrDouble<ConfigureFromOutsideEnum> OffsetX
        {
            get { return calculationProperties.OffsetX; }
            set
            {
                calculationProperties.OffsetX = value;
                UpdatePlaceholders();
            }
        }

        public EnumOrDouble<ConfigureFromOutsideEnum> OffsetY
        {
            get { return calculationProperties.OffsetY; }
            set
            {
                calculationProperties.OffsetY = value;
                UpdatePlaceholders();
            }
        }

        public OrbitOffsetType OffsetType
        {
            get { return calculationProperties.OffsetType; }
            set
            {
                calculationProperties.OffsetType = value;
                // OffsetType also affects placeholders: CenterAutomatically drops the OffsetX and
                // OffsetY placeholders.
                UpdatePlaceholders();
            }
        }

        public EnumOrDouble<ConfigureFromOutsideEnum> ClearanceDiameter
        {
            get { return calculationProperties.ClearanceDiameter; }
            set
            {
                calculationProperties.ClearanceDiameter = value;
                UpdatePlaceholders();
            }
        }

        public EnumOrDouble<ConfigureFromOutsideEnum> AngleKeyPhasor
        {
            get { return calculationProperties.AngleKeyPhasor; }
            set
            {
                calculationProperties.AngleKeyPhasor = value;
                UpdatePlaceholders();
            }
        }

        public EnumOrDouble<ConfigureFromOutsideEnum> Direction
        {
            get { return calculationProperties.Direction; }
            set
            {
                calculationProperties.Direction = value;
                UpdatePlaceholders();
            }
        }

        /// <summary>
        /// Maps a placeholder type to the setting that drives it. Types without a case return null
        /// and never get a placeholder.
        /// </summary>
        public EnumOrDouble<ConfigureFromOutsideEnum> GetOrbitPlaceholder(OrbitPlaceholderType type)
        {
            switch (type)
            {
                case OrbitPlaceholderType.OffsetX:
                    return OffsetX;
                case OrbitPlaceholderType.OffsetY:
                    return OffsetY;
                case OrbitPlaceholderType.AngleX:
                    return AngleX;
                case OrbitPlaceholderType.AngleY:
                    return AngleY;
                case OrbitPlaceholderType.AngleKeyPhasor:
                    return AngleKeyPhasor;
                case OrbitPlaceholderType.ClearanceDiameter:
                    return ClearanceDiameter;
                case OrbitPlaceholderType.Direction:
                    return Direction;
                default:
                    return null;
            }
        }

        public OrbitPlaceholderDefinition GetPlaceholderDefinition(OrbitPlaceholderType type)
        {
            // Searches only the orbit definitions in the shared placeholders list and returns the
            // first one with a matching type, or null.
            foreach (var orbitDefinition in placeholders.OfType<OrbitPlaceholderDefinition>())
            {
                if (orbitDefinition.PlaceholderType == type)
                {
                    return orbitDefinition;
                }
            }
            return null;
        }
        #endregion Properties
        
        /// <summary>
        /// The counts, the shaft position and the averaging type pass straight through and leave
        /// the placeholders unchanged.
        /// </summary>
        public int NrPulsesPerRevolution
        {
            get { return calculationProperties.NrPulsesPerRevolution; }
            set { calculationProperties.NrPulsesPerRevolution = value; }
        }
        
        public int NrOrbitsPerCalculation
        {
            get { return calculationProperties.NrOrbitsPerCalculation; }
            set { calculationProperties.NrOrbitsPerCalculation = value; }
        }
        
        public int NrSamplesPerRevolution
        {
            get { return calculationProperties.NrSamplesPerRevolution; }
            set { calculationProperties.NrSamplesPerRevolution = value; }
        }

        public OrbitShaftPosition ShaftHomePosition
        {
            get { return calculationProperties.ShaftHomePosition; }
            set { calculationProperties.ShaftHomePosition = value; }
        }

        public InspectraAveragingType AveragingType
        {
            get { return calculationProperties.AveragingType; }
            set { calculationProperties.AveragingType = value; }
        }

        /// <summary>
        /// Builds a new list on each call, so changes a caller makes do not affect later calls.
        /// </summary>
        public static List<InspectraUnit> GetSupportedSensorUnits()
        {
            return new List<InspectraUnit>()
            {
                InspectraUnit.UnitOfInputSignal,                
                InspectraUnit.micrometer,
                InspectraUnit.mm,
                InspectraUnit.m,
                InspectraUnit.mils,
                InspectraUnit.inch
            };
        }       
        
        public void OverruleCalculationProperties(InspectraOrbitCalculationProperties prop)
        {
            // Stores the object as given; unlike the CalculationProperties setter, it neither sets
            // Identifier nor rebuilds placeholders.
            calculationProperties = prop;
        }

        /// <summary>
        /// Save current profile to xml.
        /// </summary>
        /// <returns>saved profile</returns>
        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            XmlElement profile = base.SaveToXml(doc, bHash, bFull);

            //calculation properties
            XmlElement xmlProp = calculationProperties.SaveToXml(doc, bHash);
            // The calculation properties element becomes a child of the profile element, where
            // LoadFromXml later finds it by name.
            profile.AppendChild(xmlProp);

            return profile;
        }

        /// <summary>
        /// Load an profile from xml
        /// </summary>
        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            // Calculation properties load before the base profile, so they are already in place
            // when base.LoadFromXml runs.
            calculationProperties.LoadFromXml(profileNode);
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);
        }

        public override void LoadFromXmlWithReuse(XmlNode profileNode)
        {
            // Reloads into this instance, keeping the current internal id and skipping the version
            // check.
            LoadFromXml(profileNode, false, false);
        }

        protected override PlaceholderDefinition CreatePlaceholderDefinition(bool bSpecificPlaceholder)
        {
            // Every placeholder this profile creates is an orbit definition, whatever
            // bSpecificPlaceholder says.
            return new OrbitPlaceholderDefinition();
        }

        protected override bool IsSpecificPlaceholderDefault { get { return true; } }

        protected override void UpdatePlaceholders()
        {
            // Copies Enum.GetValues into a typed array so that each candidate can be compared and
            // used directly.
            var placeholderCandidates = Enum.GetValues(typeof(OrbitPlaceholderType));
            var placeholderTypes = new OrbitPlaceholderType[placeholderCandidates.Length];
            for (int i = 0; i < placeholderTypes.Length; i++)
            {
                placeholderTypes[i] = (OrbitPlaceholderType)placeholderCandidates.GetValue(i);
            }

            var newPlaceholders = new List<PlaceholderDefinition>();
            for (int i = 0; i < placeholderTypes.Length; i++)
            {
                var placeholderType = placeholderTypes[i];
                // With automatic centering, OffsetX and OffsetY never get placeholders, even when
                // they hold enum values.
                if ((placeholderType == OrbitPlaceholderType.OffsetX || placeholderType == OrbitPlaceholderType.OffsetY)
                    && OffsetType == OrbitOffsetType.CenterAutomatically)
                {
                    // ignore
                    continue;
                }
                var orbitEnumOrDouble = GetOrbitPlaceholder(placeholderType);
                var existingPlaceholder = GetPlaceholderDefinition(placeholderType);
                // Only settings that hold an enum value get a placeholder, and a numeric setting
                // drops out. An existing definition is reused so the same object stays in the
                // list. A new one gets a string such as OrbitPlaceholder_3 for a type whose
                // integer value is 3.
                if (orbitEnumOrDouble != null && orbitEnumOrDouble.IsEnumValue)
                {
                    if (existingPlaceholder == null)
                    {
                        existingPlaceholder = new OrbitPlaceholderDefinition();
                        existingPlaceholder.PlaceholderType = placeholderType;
                        existingPlaceholder.PlaceholderString = OrbitPlaceholderStringPrefix + (int)placeholderType;
                        
                        // New definitions go into placeholders at once; they are also in
                        // newPlaceholders, so the removal pass keeps them.
                        placeholders.Add(existingPlaceholder);
                    }
                    
                    newPlaceholders.Add(existingPlaceholder);
                }
            }

            // remove placeholders no longer used
            for (int i = placeholders.Count - 1; i >= 0; i--)
            {
                if (!newPlaceholders.Contains(placeholders[i]))
                {
                    placeholders.RemoveAt(i);
                }
            }

            // The base update runs last, once the list matches the current settings.
            base.UpdatePlaceholders();
        }

        protected override CExpressionCompilerBase CreateCompiler(IConfig config)
        {
            return null;
        }

        /// <summary>
        /// An orbit profile has no expressions to compile, so this does nothing.
        /// </summary>
        public override void Compile(CExpressionCompilerBase compiler)
        {
        }

        public override List<string> GetUsedPlaceholderStrings(CExpressionCompilerBase compiler, bool onlyUsed, bool bIncludeSpeed)
        {
            // Returns an empty list whatever the flags are.
            return new List<string>();
        }
    }

    /// <summary>
    /// Marks a numeric placeholder with the orbit setting it stands for; that type is saved and
    /// loaded with it.
    /// </summary>
    public class OrbitPlaceholderDefinition : PlaceholderDefinition
    {
        public OrbitPlaceholderType PlaceholderType;

        public OrbitPlaceholderDefinition() : base(PlaceholderValueType.Numeric) { }

        public override bool IsSpecificPlaceholder
        {
            get { return true; }
        }

        public override string DisplayName
        {
            get
            {
                // The shown name comes from the placeholder type, not from PlaceholderString.
                return EnumUtilityShared.GetStringByEnum(PlaceholderType);
            }
        }

        internal override XmlElement SaveToXml(XmlDocument pDoc)
        {
            XmlElement xmlPlaceholder = base.SaveToXml(pDoc);
            xmlPlaceholder.AddElement("OrbitPlaceholderType", (int)PlaceholderType);
            return xmlPlaceholder;
        }

        internal override void LoadFromXml(XmlNode placeholderNode)
        {
            base.LoadFromXml(placeholderNode);

            // A missing type element loads as OffsetX.
            int type = placeholderNode.LoadElementInt("OrbitPlaceholderType", (int)OrbitPlaceholderType.OffsetX);
            PlaceholderType = (OrbitPlaceholderType)type;
        }
    }
}
