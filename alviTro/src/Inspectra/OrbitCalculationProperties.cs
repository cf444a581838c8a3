/*
 * Holds the settings for an orbit calculation. Unit, angles, offsets, clearance diameter,
 * key-phasor angle and direction sit in wrappers that hold either an enum value or a value, and
 * the rest are plain counts and enums. The constructor assigns the Default constants, and
 * EqualsNotOverride compares all fourteen fields. CopyEverythingTo writes all fourteen into
 * another instance, and Clone pairs a fresh instance with CopyEverythingTo. A field added to the
 * class must be handled in all three places to be compared and copied.
 */
using System;
using cytaRio.Interfaces;
using cytaRio.Shared;
using qualelia.Utility;
using cytaRio.Shared.Inspectra;
using System.Reflection;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Contains the set of properties passed from the gui to the calculation 
    /// </summary>
    [Serializable]
    [Obfuscation]
    public class OrbitCalculationProperties
    {
        /// <summary>
        /// The constructor creates every wrapper field non-null. The comparison and copy methods
        /// call methods on these fields and on the other instance's fields, so a null set through a
        /// property makes those calls throw NullReferenceException.
        /// </summary>
        protected EnumOrString<InspectraUnit> sensorUnit;
        protected EnumOrDouble<ConfigureFromOutsideEnum> angleX;
        protected EnumOrDouble<ConfigureFromOutsideEnum> angleY;
        protected EnumOrDouble<ConfigureFromOutsideEnum> offsetX;
        protected EnumOrDouble<ConfigureFromOutsideEnum> offsetY;
        protected OrbitOffsetType offsetType;
        /// <summary>
        /// Each public Default constant is the value the constructor assigns to the field declared
        /// right after it.
        /// </summary>
        public const double DefaultClearanceDiameter = 1.0;
        protected EnumOrDouble<ConfigureFromOutsideEnum> clearanceDiameter;
        public const double DefaultAngleKeyPhasor = 0.0;
        protected EnumOrDouble<ConfigureFromOutsideEnum> angleKeyPhasor;
        public const int DefaultNrOrbitsPerCalculation = 10;
        protected int nrOrbitsPerCalculation;
        public const int DefaultNrSamplesPerRevolution = 100;
        protected int nrSamplesPerRevolution;
        public const int DefaultNrPulsesPerRevolution = 1;
        protected int nrPulsesPerRevolution;
        public const InspectraAveragingType DefaultAveragingType = InspectraAveragingType.Linear;
        protected InspectraAveragingType averagingType;
        public const OrbitShaftPosition DefaultShaftHomePosition = OrbitShaftPosition.Bottom;
        protected OrbitShaftPosition shaftHomePosition;
        public const double DefaultDirection = 1.0;
        protected EnumOrDouble<ConfigureFromOutsideEnum> direction;

        public OrbitCalculationProperties()
        {
            // sensorUnit, both angles and both offsets keep the wrappers' own initial state; only
            // clearance diameter, key-phasor angle and direction get a number here.
            sensorUnit = new EnumOrString<InspectraUnit>();
            angleX = new EnumOrDouble<ConfigureFromOutsideEnum>();
            angleY = new EnumOrDouble<ConfigureFromOutsideEnum>();
            offsetType = OrbitOffsetType.Manual;
            offsetX = new EnumOrDouble<ConfigureFromOutsideEnum>();
            offsetY = new EnumOrDouble<ConfigureFromOutsideEnum>();
            clearanceDiameter = new EnumOrDouble<ConfigureFromOutsideEnum>();
            clearanceDiameter.DoubleValue = DefaultClearanceDiameter;
            angleKeyPhasor = new EnumOrDouble<ConfigureFromOutsideEnum>();
            angleKeyPhasor.DoubleValue = OrbitCalculationProperties.DefaultAngleKeyPhasor;
            direction = new EnumOrDouble<ConfigureFromOutsideEnum>();
            direction.DoubleValue = DefaultDirection;
            nrOrbitsPerCalculation = DefaultNrOrbitsPerCalculation;
            nrSamplesPerRevolution = DefaultNrSamplesPerRevolution;
            nrPulsesPerRevolution = DefaultNrPulsesPerRevolution;
            shaftHomePosition = DefaultShaftHomePosition;
            averagingType = DefaultAveragingType;
        }

        /// <summary>
        /// Uses the wrappers' EqualsNotOverride for wrapped fields and == for the rest, and ocp
        /// must be non-null. The class does not override object.Equals, so == and collections still
        /// compare these objects by reference.
        /// </summary>
        public bool EqualsNotOverride(OrbitCalculationProperties ocp)
        {
            return ocp.sensorUnit.EqualsNotOverride(sensorUnit)
                && ocp.angleX.EqualsNotOverride(angleX)
                && ocp.angleY.EqualsNotOverride(angleY)
                && ocp.offsetX.EqualsNotOverride(offsetX)
                && ocp.offsetY.EqualsNotOverride(offsetY)
                && ocp.offsetType == offsetType
                && ocp.angleKeyPhasor.EqualsNotOverride(angleKeyPhasor)
                && ocp.direction.EqualsNotOverride(direction)
                && ocp.nrPulsesPerRevolution == nrPulsesPerRevolution
                && ocp.nrOrbitsPerCalculation == nrOrbitsPerCalculation
                && ocp.nrSamplesPerRevolution == nrSamplesPerRevolution
                && ocp.shaftHomePosition == shaftHomePosition
                && ocp.clearanceDiameter.EqualsNotOverride(clearanceDiameter)
                && ocp.averagingType == averagingType;

        }

        /// <summary>
        /// Wrapped fields go through their own Clone method instead of sharing the reference, while
        /// counts and enums are assigned. The method is virtual, so a subclass can copy its extra
        /// fields after calling this.
        /// </summary>
        public virtual void CopyEverythingTo(OrbitCalculationProperties ocp)
        {
            ocp.sensorUnit = this.sensorUnit.Clone();
            ocp.angleX = this.angleX.Clone();
            ocp.angleY = this.angleY.Clone();
            ocp.offsetType = this.offsetType;
            ocp.offsetX = this.offsetX.Clone();
            ocp.offsetY = this.offsetY.Clone();
            ocp.angleKeyPhasor = this.angleKeyPhasor.Clone();
            ocp.direction = this.direction.Clone();
            ocp.nrPulsesPerRevolution = nrPulsesPerRevolution;
            ocp.nrOrbitsPerCalculation = nrOrbitsPerCalculation;
            ocp.nrSamplesPerRevolution = nrSamplesPerRevolution;
            ocp.shaftHomePosition = this.shaftHomePosition;
            ocp.clearanceDiameter = this.clearanceDiameter.Clone();
            ocp.averagingType = averagingType;
        }

        /// <summary>
        /// A subclass must override this too; otherwise it gets back a plain
        /// OrbitCalculationProperties with only these fields copied.
        /// </summary>
        public virtual OrbitCalculationProperties Clone()
        {
            var instance = new OrbitCalculationProperties();
            CopyEverythingTo(instance);
            return instance;
        }

        /// <summary>
        /// The properties pass values straight through with no validation, so zero or negative
        /// counts are stored as given.
        /// </summary>
        public int NrPulsesPerRevolution { get { return nrPulsesPerRevolution; } set { nrPulsesPerRevolution = value; } }
        public int NrOrbitsPerCalculation { get { return nrOrbitsPerCalculation; } set { nrOrbitsPerCalculation = value; } }
        public int NrSamplesPerRevolution { get { return nrSamplesPerRevolution; } set { nrSamplesPerRevolution = value; } }
        public OrbitShaftPosition ShaftHomePosition { get { return shaftHomePosition; } set { shaftHomePosition = value; } }
        public EnumOrString<InspectraUnit> SensorUnit { get { return sensorUnit; } set { sensorUnit = value; } }
        public EnumOrDouble<ConfigureFromOutsideEnum> AngleX { get { return angleX; } set { angleX = value; } }
        public EnumOrDouble<ConfigureFromOutsideEnum> AngleY { get { return angleY; } set { angleY = value; } }
        public EnumOrDouble<ConfigureFromOutsideEnum> OffsetX { get { return offsetX; } set { offsetX = value; } }
        public EnumOrDouble<ConfigureFromOutsideEnum> OffsetY { get { return offsetY; } set { offsetY = value; } }
        public OrbitOffsetType OffsetType { get { return offsetType; } set { offsetType = value; } }
        public EnumOrDouble<ConfigureFromOutsideEnum> ClearanceDiameter { get { return clearanceDiameter; } set { clearanceDiameter = value; } }
        public EnumOrDouble<ConfigureFromOutsideEnum> AngleKeyPhasor { get { return angleKeyPhasor; } set { angleKeyPhasor = value; } }
        public EnumOrDouble<ConfigureFromOutsideEnum> Direction { get { return direction; } set { direction = value; } }
        public InspectraAveragingType AveragingType { get { return averagingType; } set { averagingType = value; } }
    }
}
