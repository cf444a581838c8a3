/*
 * Presents an orbit profile in a PropertyGrid by acting as its custom type descriptor. Each public
 * property forwards reads and writes straight to the wrapped Profile. GetProperties picks, orders
 * and categorises a subset of these properties depending on the mode given to the constructor, and
 * attaches converters that limit what the grid offers. The list is rebuilt on every GetProperties
 * call, so it follows the current OffsetType, LockAll and Profile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;

using cytaRio.Shared.Inspectra;

namespace cytaRio.QuadaRo.Inspectra.PropertyGrid
{
    /// <summary>
    /// Wrapper shown to the grid in place of the profile; GetPropertyOwner returns this instance,
    /// so the grid's edits run through the forwarding properties below.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class PropertyGridInspectraOrbitProfile : ICustomTypeDescriptor
    {
        /// <summary>
        /// The mode is fixed for the object's lifetime, while Profile and LockAll can be replaced
        /// later and are read again on the next GetProperties call.
        /// </summary>
        public PropertyGridInspectraOrbitProfile(InspectraOrbitProfile inspectraProfile, PropertyGridOrbitMode propertyGridMode)
        {
            this.Profile = inspectraProfile;
            this.propertyGridMode = propertyGridMode;
        }

        #region fields
        private readonly PropertyGridOrbitMode propertyGridMode;
        #endregion
        
        #region properties
        /// <summary>
        /// May be null: GetProperties then returns an empty collection, but the forwarding
        /// properties themselves would dereference it without a check.
        /// </summary>
        public InspectraOrbitProfile Profile { get; set; }

        /// <summary>
        /// Passed to almost every descriptor built in GetProperties; a change only reaches the grid
        /// once the properties are fetched again.
        /// </summary>
        public bool LockAll { get; set; }
        #endregion

        #region methods
        public void ProfileUpdatedOutsidePropertyGrid()
        {
            
        }
        #endregion

        #region ICustomTypeDescriptor members

        public virtual PropertyDescriptorCollection GetProperties()
        {
            return GetProperties((Attribute[])null);
        }

        /// <summary>
        /// Builds a new collection each time, in the order the grid should show it, instead of
        /// returning the reflected set.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The final true skips this class's own ICustomTypeDescriptor, which avoids calling
            // this method recursively and returns the plain reflected properties to pick from.
            PropertyDescriptorCollection orgProperties = TypeDescriptor.GetProperties(this, attributes, true);
            PropertyDescriptorCollection newProperties = new PropertyDescriptorCollection(null);

            // With no profile there is nothing to forward to, so nothing is exposed.
            if (Profile == null)
                return newProperties;

            LocalizedPropertyDescriptor localizedProperty;
            // Configuration mode lists the sensor unit, the angle and offset settings and the
            // advanced options; any other mode takes the calculation branch.
            if (propertyGridMode == PropertyGridOrbitMode.Configuration)
            {
                // Lookups use nameof, so renaming a property keeps the collection key in step with
                // it.
                var property = orgProperties[nameof(SensorUnit)];
                // The sensor unit choices come from the profile's supported units, and the list is
                // marked exclusive, unlike the angle converter below.
                var sensorUnitConverter = new EnumOrStringConverter<InspectraUnit>();
                sensorUnitConverter.ChangeStandardValueCollectionExclusive(true);
                sensorUnitConverter.ChangeStandardValueCollection(InspectraOrbitProfile.GetSupportedSensorUnits());
                localizedProperty = new LocalizedPropertyDescriptor(property, LockAll, sensorUnitConverter);
                localizedProperty.MoveCategoryUp(PropertyCategory.BASIC_OPTIONS);
                newProperties.Add(localizedProperty);

                // One converter instance is shared by OffsetX, OffsetY, AngleX and AngleY. Its
                // standard list holds only COFO and is set non-exclusive, so a typed number is
                // also accepted.
                List<ConfigureFromOutsideEnum> anglesOptions = new List<ConfigureFromOutsideEnum> { ConfigureFromOutsideEnum.COFO };
                EnumOrDoubleConverter<ConfigureFromOutsideEnum> anglesConverter = new EnumOrDoubleConverter<ConfigureFromOutsideEnum>();
                anglesConverter.ChangeStandardValueCollection(anglesOptions);
                anglesConverter.ChangeStandardValueCollectionExclusive(false);

                // The offset type goes before the offsets so the grid shows the selector ahead of
                // the values it controls.
                localizedProperty = new LocalizedPropertyDescriptor(orgProperties[nameof(OffsetType)], LockAll, new InspectraEnumConverter(typeof(OrbitOffsetType)));
                localizedProperty.MoveCategoryUp(PropertyCategory.ORBIT_ANGLES);
                newProperties.Add(localizedProperty);
                // The X and Y offsets are listed only for non-centered offsets. Switching
                // OffsetType shows or hides them the next time GetProperties runs.
                if (OffsetType != OrbitOffsetType.Centered)
                {
                    localizedProperty = new LocalizedPropertyDescriptor(orgProperties[nameof(OffsetX)], LockAll, anglesConverter);
                    localizedProperty.MoveCategoryUp(PropertyCategory.ORBIT_ANGLES);
                    newProperties.Add(localizedProperty);

                    localizedProperty = new LocalizedPropertyDescriptor(orgProperties[nameof(OffsetY)], LockAll, anglesConverter);
                    localizedProperty.MoveCategoryUp(PropertyCategory.ORBIT_ANGLES);
                    newProperties.Add(localizedProperty);
                }

                localizedProperty = new LocalizedPropertyDescriptor(orgProperties[nameof(AngleX)], LockAll, anglesConverter);
                localizedProperty.MoveCategoryUp(PropertyCategory.ORBIT_ANGLES);
                newProperties.Add(localizedProperty);

                localizedProperty = new LocalizedPropertyDescriptor(orgProperties[nameof(AngleY)], LockAll, anglesConverter);
                localizedProperty.MoveCategoryUp(PropertyCategory.ORBIT_ANGLES);
                newProperties.Add(localizedProperty);

                // These descriptors get no converter argument, unlike the angles above.
                localizedProperty = new LocalizedPropertyDescriptor(orgProperties[nameof(AngleKeyPhasor)], LockAll);
                localizedProperty.MoveCategoryUp(PropertyCategory.ORBIT_ANGLES);
                newProperties.Add(localizedProperty);

                localizedProperty = new LocalizedPropertyDescriptor(orgProperties[nameof(Direction)], LockAll);
                localizedProperty.MoveCategoryUp(PropertyCategory.ORBIT_ANGLES);
                newProperties.Add(localizedProperty);

                // Clearance diameter and shaft home position go to the advanced orbit category
                // rather than the angle category.
                localizedProperty = new LocalizedPropertyDescriptor(orgProperties[nameof(ClearanceDiameter)], LockAll);
                localizedProperty.MoveCategoryUp(PropertyCategory.ORBIT_ADVANCED_OPTIONS);
                newProperties.Add(localizedProperty);

                localizedProperty = new LocalizedPropertyDescriptor(orgProperties[nameof(ShaftHomePosition)], LockAll);
                localizedProperty.MoveCategoryUp(PropertyCategory.ORBIT_ADVANCED_OPTIONS);
                newProperties.Add(localizedProperty);
            }
            else    // Calculation
            {
                var property = orgProperties[nameof(NrSamplesPerRevolution)];
                // Restricts samples per revolution to the range 2 to 1800 and feeds
                // OrbitResolution below. At the limits that gives a resolution of 180 and 0.2
                // degrees.
                var integerConverter = new IntegerRangeConverter(2, 1800);
                localizedProperty = new LocalizedPropertyDescriptor(property, LockAll, integerConverter);
                localizedProperty.MoveCategoryUp(PropertyCategory.BASIC_OPTIONS);
                newProperties.Add(localizedProperty);

                // Passes true instead of LockAll; OrbitResolution has no setter and is derived
                // from the sample count.
                localizedProperty = new LocalizedPropertyDescriptor(orgProperties[nameof(OrbitResolution)], true);
                localizedProperty.MoveCategoryUp(PropertyCategory.BASIC_OPTIONS);
                newProperties.Add(localizedProperty);

                localizedProperty = new LocalizedPropertyDescriptor(orgProperties[nameof(NrOrbitsPerCalculation)], LockAll);
                localizedProperty.MoveCategoryUp(PropertyCategory.ADVANCED_OPTIONS);
                newProperties.Add(localizedProperty);

                // filter out the elliptical average setting; no use to have that option here
                InspectraEnumConverter enumConverter = new InspectraEnumConverter(typeof(InspectraAveragingType));
                // Only these two values are offered, so the averaging choice is narrowed
                // regardless of what the enum contains.
                enumConverter.ChangeStandardValueCollection(new List<object> { InspectraAveragingType.ArithmicAverage, InspectraAveragingType.NoCorrection });
                localizedProperty = new LocalizedPropertyDescriptor(orgProperties[nameof(AveragingType)], LockAll, enumConverter);
                localizedProperty.MoveCategoryUp(PropertyCategory.ADVANCED_OPTIONS);
                newProperties.Add(localizedProperty);
            }

            return newProperties;
        }

        [LocalizedProperty("CInspectraOrbitModule.SensorUnit")]
        [TypeConverter(typeof(EnumOrStringConverter<InspectraUnit>))]
        public EnumOrString<InspectraUnit> SensorUnit
        {
            // Goes through the InspectraProfileBase view of Profile rather than the orbit profile
            // type directly.
            get { return ((InspectraProfileBase)Profile).SensorUnit; }
            set { ((InspectraProfileBase)Profile).SensorUnit = value; }
        }

        /// <summary>
        /// Like the other wrapper properties, the attributes here supply the localisation key and
        /// the default converter, and GetProperties may swap in a narrower converter when it builds
        /// the descriptor.
        /// </summary>
        [LocalizedProperty("CInspectraOrbitModule.AngleX")]
        [TypeConverter(typeof(EnumOrDoubleConverter<ConfigureFromOutsideEnum>))]
        public EnumOrDouble<ConfigureFromOutsideEnum> AngleX
        {
            get { return Profile.AngleX; }
            set { Profile.AngleX = value; }
        }

        [LocalizedProperty("CInspectraOrbitModule.AngleY")]
        [TypeConverter(typeof(EnumOrDoubleConverter<ConfigureFromOutsideEnum>))]
        public EnumOrDouble<ConfigureFromOutsideEnum> AngleY
        {
            get { return Profile.AngleY; }
            set { Profile.AngleY = value; }
        }

        /// <summary>
        /// Its value decides whether the X and Y offsets are listed in configuration mode.
        /// </summary>
        [LocalizedProperty("CInspectraOrbitModule.OffsetType")]
        public OrbitOffsetType OffsetType
        {
            get { return Profile.OffsetType; }
            set { Profile.OffsetType = value; }
        }

        [LocalizedProperty("CInspectraOrbitModule.OffsetX")]
        [TypeConverter(typeof(EnumOrDoubleConverter<ConfigureFromOutsideEnum>))]
        public EnumOrDouble<ConfigureFromOutsideEnum> OffsetX
        {
            get { return Profile.OffsetX; }
            set { Profile.OffsetX = value; }
        }

        [LocalizedProperty("CInspectraOrbitModule.OffsetY")]
        [TypeConverter(typeof(EnumOrDoubleConverter<ConfigureFromOutsideEnum>))]
        public EnumOrDouble<ConfigureFromOutsideEnum> OffsetY
        {
            get { return Profile.OffsetY; }
            set { Profile.OffsetY = value; }
        }

        [LocalizedProperty("CInspectraOrbitModule.AngleKeyPhasor")]
        [TypeConverter(typeof(EnumOrDoubleConverter<ConfigureFromOutsideEnum>))]
        public EnumOrDouble<ConfigureFromOutsideEnum> AngleKeyPhasor
        {
            get { return Profile.AngleKeyPhasor; }
            set { Profile.AngleKeyPhasor = value; }
        }

        [LocalizedProperty("CInspectraOrbitModule.Direction")]
        [TypeConverter(typeof(EnumOrDoubleConverter<ConfigureFromOutsideEnum>))]
        public EnumOrDouble<ConfigureFromOutsideEnum> Direction
        {
            get { return Profile.Direction; }
            set { Profile.Direction = value; }
        }

        [LocalizedProperty("CInspectraOrbitModule.ClearanceDiameter")]
        [TypeConverter(typeof(EnumOrDoubleConverter<ConfigureFromOutsideEnum>))]
        public EnumOrDouble<ConfigureFromOutsideEnum> ClearanceDiameter
        {
            get { return Profile.ClearanceDiameter; }
            set { Profile.ClearanceDiameter = value; }
        }

        /// <summary>
        /// Also the divisor for OrbitResolution, so changing it changes the displayed resolution.
        /// </summary>
        [LocalizedProperty("CInspectraOrbitModule.NrSamplesPerRevolution")]
        public int NrSamplesPerRevolution
        {
            get { return Profile.NrSamplesPerRevolution; }
            set { Profile.NrSamplesPerRevolution = value; }
        }

        [LocalizedProperty("CInspectraOrbitModule.NrOrbitsPerCalculation")]
        public int NrOrbitsPerCalculation
        {
            get { return Profile.NrOrbitsPerCalculation; }
            set { Profile.NrOrbitsPerCalculation = value; }
        }

        [LocalizedProperty("CInspectraOrbitModule.NrPulsesPerRevolution")]
        public int NrPulsesPerRevolution
        {
            get { return Profile.NrPulsesPerRevolution; }
            set { Profile.NrPulsesPerRevolution = value; }
        }

        [LocalizedProperty("CInspectraOrbitModule.ShaftHomePosition")]
        public OrbitShaftPosition ShaftHomePosition
        {
            get { return Profile.ShaftHomePosition; }
            set { Profile.ShaftHomePosition = value; }
        }

        // elliptical average is: The position depends on the BSPK phase angle between 0 and 90 Deg
        // if 90 Deg ellipse close to vertical, 0 Deg invert to normal    
        [LocalizedProperty("CInspectraOrbitModule.AveragingType")]
        [System.ComponentModel.DefaultValue(InspectraAveragingType.ArithmicAverage)]
        public InspectraAveragingType AveragingType
        {
            get { return Profile.AveragingType; }
            set { Profile.AveragingType = value; }
        }

        [LocalizedProperty("CInspectraOrbitModule.OrbitResolution")]
        public double OrbitResolution
        {
            // Degrees per sample, one revolution divided by the sample count and rounded to three
            // decimals: 360 samples give 1, 7 samples give 51.429. A count of zero or below
            // returns 0 instead of dividing, which avoids infinity or a negative result. The guard
            // reads the forwarding property and the division reads Profile directly, and both
            // return the same value.
            get
            {
                if (NrSamplesPerRevolution > 0)
                    return Math.Round(360.0 / Profile.NrSamplesPerRevolution, 3);
                return 0;
            }
        }
        #endregion


        #region standard custom type descriptor implementation
        /// <summary>
        /// The methods from here on hand each request to TypeDescriptor with true, so the default
        /// reflected metadata is used and this class's own descriptor is not called back.
        /// </summary>
        public virtual String GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public virtual AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public virtual String GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public virtual TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public virtual EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public virtual PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public virtual object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public virtual EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Returning the wrapper, not Profile, matches the descriptors built from this type's
        /// properties, so the grid gets and sets values on this object.
        /// </summary>
        public virtual object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
        #endregion
    }
}
