using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using qualelia;
using qualelia.Logging;
using qualelia.Plugins;
using cytaRio.Shared.Inspectra;
using cytaRio.Shared.Plugins;
using cytaRioDiagClient_Gui_shared;
using qualelia.Utility;

namespace cytaRio.QuadaRo.Inspectra.PropertyGrid
{
	/// <summary>
	/// This is a class that is instantiated to the PropertyGrid instead of the teach profile part.
	/// It wraps Profile and determines the properties thanks to the PropertyDescriptorCollection objects
	/// 
	/// </summary>
	[Obfuscation(Exclude = true)]
	public class PropertyGridInspectraTeachProfilePart : ICustomTypeDescriptor
	{
		/// <summary>
		/// This is the wrapped profile that every grid property reads from and writes to.
		/// </summary>
		public ITeachProfile Profile { get; set; }

		public InspectraSpectrumTeachProfile SpectrumTeachProfile => Profile as InspectraSpectrumTeachProfile;

		/// <summary>
		/// When this is set, every descriptor is created in locked mode, so the whole grid is shown
		/// but cannot be edited.
		/// </summary>
		readonly bool lockAll;

#pragma warning disable CS1591 // Fehlendes XML-Kommentar für öffentlich sichtbaren Typ oder Element.
		[Serializable]
		[Obfuscation(Exclude = true)]
		public enum CompleteSpectrumEnum
		{
			[Description("CompleteSpectrum")]
			CompleteSpectrum
		}
#pragma warning restore CS1591 // Fehlendes XML-Kommentar für öffentlich sichtbaren Typ oder Element.

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="teachProfile"></param>
		/// <param name="bLockAll"></param>
		public PropertyGridInspectraTeachProfilePart(ITeachProfile teachProfile, bool bLockAll)
		{
			Profile = teachProfile;
			lockAll = bLockAll;
		}

		/// <summary>
		/// Call this if I need to refresh things.
		/// </summary>
		public void ProfileUpdatedOutsidePropertyGrid()
		{
		}

		/// <summary>
		/// Gets the properties.
		/// </summary>
		/// <returns></returns>
		public virtual PropertyDescriptorCollection GetProperties()
		{
			return GetProperties(null);
		}

		/// <summary>
		/// Gets the properties.
		/// </summary>
		/// <param name="attributes">The attributes.</param>
		/// <returns></returns>
		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			PropertyDescriptorCollection origProps;
			PropertyDescriptorCollection result;
			PropertyDescriptor orig;
			LocalizedPropertyDescriptor locDescr;

			// The third argument, noComponentFilter = true, reads the declared properties of this
			// class directly. Without it, TypeDescriptor would call back into this
			// ICustomTypeDescriptor and never return.
			origProps = TypeDescriptor.GetProperties(this, attributes, true);
			result = new PropertyDescriptorCollection(null);

			// With no profile the grid stays empty. Every property getter dereferences Profile, so
			// none of them may be listed.
			if (Profile == null)
				return result;

			// monitoring mode
			{
				InspectraEnumConverter converter;
				IEnumerable<KeyValuePair<InspectraTeachMonitoringMode, string>> monitoringModes;

				// These string lookups must match the property names below exactly. A misspelt
				// name yields null for orig, and that null is then passed to
				// LocalizedPropertyDescriptor.
				orig = origProps["MonitoringMode"];
				converter = new InspectraEnumConverter(typeof(InspectraTeachMonitoringMode));
				// Only the modes the profile reports are offered in the drop-down, and each is
				// shown under the name the profile supplies in place of the enum name.
				monitoringModes = Profile.GetMonitoringModes();
				// The standard value list must be set before the names are overruled, because the
				// overrides apply to the values in that list.
				converter.ChangeStandardValueCollection(monitoringModes.Select(x => x.Key).Cast<object>().ToList());
				foreach (var y in monitoringModes)
				{
					converter.OverruleEnumName(y.Key, y.Value);
				}
                locDescr = new LocalizedPropertyDescriptor(orig, lockAll, converter);
                // The numbers passed to MoveCategoryUp set the category order. Rows that share a
                // number sit in the same group, for example endless learning and averaging type
                // both use 12.
                locDescr.MoveCategoryUp(13);
                result.Add(locDescr);
			}

            // learning averaging type
            {
                orig = origProps["LearningAveragingType"];
                var converter = new InspectraEnumConverter(typeof(InspectraAveragingType));
                // Only Fixed and Exponential are offered, even though the enum type is passed in
                // full.
                var convValues = new List<object>() { InspectraAveragingType.Fixed, InspectraAveragingType.Exponential };
                converter.ChangeStandardValueCollection(convValues);
                locDescr = new LocalizedPropertyDescriptor(orig, lockAll, converter);
                locDescr.MoveCategoryUp(12);
                result.Add(locDescr);
            }

            // endless learning
            {
                orig = origProps["EndlessLearning"];
                locDescr = new LocalizedPropertyDescriptor(orig, lockAll);
                locDescr.MoveCategoryUp(12);
                result.Add(locDescr);

                // FixedNrAverages is shown only while learning has a fixed end. In endless mode
                // its value is the -1 marker and must not be edited directly. The grid has to
                // fetch the properties again after EndlessLearning changes for this row to appear
                // or disappear.
                if (!(this.EndlessLearning))
                {
                    orig = origProps["FixedNrAverages"];
                    locDescr = new LocalizedPropertyDescriptor(orig, lockAll);
                    locDescr.MoveCategoryUp(11);
                    result.Add(locDescr);
                }
            }

            // exponential averaging percentage
            if (LearningAveragingType == InspectraAveragingType.Exponential)
            {
                orig = origProps["ExponentialLearningPercentage"];
                // The converter limits entries to the range 0.000001 to 99, so neither 0 nor 100
                // can be entered.
                var converter = new DoublePercentageTypeConverter(0.000001, 99);
                locDescr = new LocalizedPropertyDescriptor(orig, lockAll, converter);
                locDescr.MoveCategoryUp(11);
                result.Add(locDescr);
            }

            // analog/digital
            {
				InspectraEnumConverter converter;
				orig = origProps["EventStatusSignals"];
				converter = new InspectraEnumConverter(typeof(AnalogDigital));
				locDescr = new LocalizedPropertyDescriptor(orig, lockAll, converter);
				locDescr.MoveCategoryUp(10);
				result.Add(locDescr);
			}

			{
				InspectraEnumConverter converter;
				orig = origProps["EventMode"];
				converter = new InspectraEnumConverter(typeof(InspectraEventMode));
				locDescr = new LocalizedPropertyDescriptor(orig, lockAll, converter);
				locDescr.MoveCategoryUp(10);
				result.Add(locDescr);
			}

			// learning info
			{
                orig = origProps["LearningInfo"];
                var converter = new LearningInfoConverter();
                locDescr = new LocalizedPropertyDescriptor(orig, lockAll, converter);
                locDescr.MoveCategoryUp(9);
				result.Add(locDescr);

            }

			return result;
		}

		#region Lauching the properties

        [LocalizedProperty("LearningInfo")]
        public LearningInfo LearningInfo => Profile.LearningInfo;

        [LocalizedProperty("Inspectra.EventStatusSignals")]
		public AnalogDigital EventStatusSignals
		{
			// The profile stores a bool. It is mapped to the two-value enum so the grid shows a
			// named drop-down instead of True/False.
			get => Profile.AnalogEventSignals ? AnalogDigital.Analog : AnalogDigital.Digital;
			set => Profile.AnalogEventSignals = (value == AnalogDigital.Analog);
		}

		[LocalizedProperty("Inspectra.EventMode")]
		public InspectraEventMode EventMode
		{
			get => Profile.EventMode;
			set => Profile.EventMode = value;
		}

        /// <summary>
        /// Gets or sets the type of the averaging calculation on the used samples during learning
        /// </summary>
        [LocalizedProperty("Inspectra.LearningAveragingType")]
        public InspectraAveragingType LearningAveragingType {
            get => Profile.LearningAveragingType;
            set => Profile.LearningAveragingType = value;
        }

        /// <summary>
        /// Gets or sets the percentage of the new spectrum that is used in the new average spectrum for exponential averaging.
        /// </summary>
        [LocalizedProperty("Inspectra.ExponentialLearningPercentage")]
        public double ExponentialLearningPercentage {
            get => Profile.ExponentialLearningPercentage;
            set => Profile.ExponentialLearningPercentage = value;
        }

        /// <summary>
        /// Gets or sets whether learning is endless or not
        /// </summary>
        [LocalizedProperty("Inspectra.EndlessLearning")]
        public bool EndlessLearning {
            // Endless learning has no field of its own: a FixedNrAverages of -1 is the marker.
            // Writing true stores -1 and writing false stores 5, so both properties always stay in
            // step with the same value.
            get => Profile.FixedNrAverages == -1;
            set {
                if (value) Profile.FixedNrAverages = -1;
                else {
                    // Leaving endless mode only sets a count when the sentinel -1 is stored, so a
                    // fixed count that is already set is kept. Without the reset, FixedNrAverages
                    // would stay -1 and EndlessLearning would still read true after being turned
                    // off.
                    if (Profile.FixedNrAverages == -1) Profile.FixedNrAverages = 5; // default value
                }
            }
        }

        [LocalizedProperty("Inspectra.FixedNrAverages")]
        public int FixedNrAverages {
            get => Profile.FixedNrAverages;
            set => Profile.FixedNrAverages = value;
        }

        [LocalizedProperty("Inspectra.MonitoringMode")]
        public InspectraTeachMonitoringMode MonitoringMode
		{
			get => Profile.MonitoringMode;
			set
			{
				Profile.MonitoringMode = value;
				// Changing the monitoring mode rebuilds the bands of a spectrum profile. The
				// null-conditional call skips this for any other kind of ITeachProfile.
				SpectrumTeachProfile?.UpdateBands();
			}
		}

		#endregion Lauching the properties

		#region ICustomTypeDescriptor Members

#pragma warning disable CS1591 // Fehlendes XML-Kommentar für öffentlich sichtbaren Typ oder Element.
		/// <summary>
		/// Gets the class name.
		/// </summary>
		/// <returns></returns>
		public virtual String GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		/// <summary>
		/// Gets the attributes.
		/// </summary>
		/// <returns></returns>
		public virtual AttributeCollection GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		/// <summary>
		/// Gets the component name.
		/// </summary>
		/// <returns></returns>
		public virtual String GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		/// <summary>
		/// Gets the converter.
		/// </summary>
		/// <returns></returns>
		public virtual TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		/// <summary>
		/// Gets the default event.
		/// </summary>
		/// <returns></returns>
		public virtual EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		/// <summary>
		/// Gets the default property.
		/// </summary>
		/// <returns></returns>
		public virtual PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		/// <summary>
		/// Gets the editor.
		/// </summary>
		/// <param name="editorBaseType">Type of the editor base.</param>
		/// <returns></returns>
		public virtual object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		/// <summary>
		/// Gets the events.
		/// </summary>
		/// <param name="attributes">The attributes.</param>
		/// <returns></returns>
		public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		/// <summary>
		/// Gets the events.
		/// </summary>
		/// <returns></returns>
		public virtual EventDescriptorCollection GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		/// <summary>
		/// Gets the property owner.
		/// </summary>
		/// <param name="pd">The pd.</param>
		/// <returns></returns>
		public virtual object GetPropertyOwner(PropertyDescriptor pd)
		{
			// This wrapper is always the owner, so the grid calls the properties here and not on
			// Profile.
			return this;
		}

#pragma warning restore CS1591 // Fehlendes XML-Kommentar für öffentlich sichtbaren Typ oder Element.

		#endregion
	}

    public class LearningInfoConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType) {
            // The collapsed row shows only the number of signal names, for example "4" for four
            // names. That same number is what ConvertFrom accepts back as input.
            if (destType == typeof(String) && value is LearningInfo li) {
                return li.SignalNames.Count.ToString();
            }

            return base.ConvertTo(context, culture, value, destType);
        }

        /// <summary>
        /// Text must be accepted here. Otherwise the grid would make the summary row read-only and
        /// the signal count could not be typed in.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            if (sourceType == typeof(String)) {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            // An edit typed as a plain number resizes the signal name list of the live
            // LearningInfo. A clone is then returned so the grid sees a new object and the nested
            // rows are built again. Negative input is raised to 0, for example "-3" gives an empty
            // list. Text that is not a number, or a context whose instance is not a teach profile
            // part, falls through to the base converter.
            if (context.Instance is PropertyGridInspectraTeachProfilePart ppart) {
                if (value is string sval && int.TryParse(sval, out int ival)) {
                    ival = Math.Max(ival, 0);
                    ppart.LearningInfo.UpdateNrSignalNames(ival);
                    return ppart.LearningInfo.Clone();
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// This keeps the LearningInfo row expandable, so each signal name can be edited as a child
        /// row.
        /// </summary>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context) {
            return true;
        }

    }

    /// <summary>
    /// Class that is instantiated to the PropertyGrid instead of the SnapshotProfile.
    /// Wraps the Profile and determines the properties thanks to the PropertyDescriptorCollection objects
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class PropertyGridSnapshotProfile : ICustomTypeDescriptor
    {
        public SnapshotProfile Profile { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="snapshotProfile"></param>
        public PropertyGridSnapshotProfile(SnapshotProfile snapshotProfile)
        {
            Profile = snapshotProfile;
        }


        #region Properties Grid

        /// <summary>
        /// Returns true if the ConditionValidation property should be bold.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool IsBoldConditionValidation(object obj)
        {
            // With no profile the row counts as bold. Otherwise it is bold when
            // ConditionValidation is not the enum's zero value.
            return this.Profile == null ? true : this.Profile.ConditionValidation != 0;
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <returns></returns>
        public virtual PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <param name="attributes">The attributes.</param>
        /// <returns></returns>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // As in the teach profile part, noComponentFilter = true keeps this call from going
            // back through this class's own GetProperties.
            var origProps = TypeDescriptor.GetProperties(this, attributes, true);
            var result = new PropertyDescriptorCollection(null);

            // Without a profile an empty set is returned, because every property getter
            // dereferences Profile.
            if (this.Profile == null)
                return result;

            // interval size in minutes
            var orig = origProps["IntervalSizeMinutes"];
            // The interval runs from 1 to 1440 minutes, which is at most one day, and is shown
            // with a "min" unit.
            var conv = new IntegerRangeUnitConverter(1, 1440, "min");
            // The snapshot grid passes false for the lock flag, so these rows are never locked.
            var locDescr = new LocalizedPropertyDescriptor(orig, false, conv);
            result.Add(locDescr);

            // snapshot size in seconds
            orig = origProps["SnapshotSizeSeconds"];
            // The snapshot length runs from 1 to 3600 seconds, which is at most one hour, and is
            // shown with an "s" unit.
            conv = new IntegerRangeUnitConverter(1, 3600, "s");
            locDescr = new LocalizedPropertyDescriptor(orig, false, conv);
            result.Add(locDescr);

            // number of sections
            orig = origProps["NumberOfSections"];
            // The section count is limited to 1 to 100.
            var converter2 = new IntegerRangeConverter(1, 100);
            locDescr = new LocalizedPropertyDescriptor(orig, false, converter2);
            result.Add(locDescr);

            // When adding more snapshots to an interval than the configured maximum
            orig = origProps["ConditionValidation"];
            var converter = new EnumConverterShared(typeof(ConditionValidation));
            locDescr = new LocalizedPropertyDescriptor(orig, false, converter);
            result.Add(locDescr);

            // maximum snapshots per interval
            orig = origProps["MaxSnapshotsPerInterval"];
            // The snapshot limit per interval is also 1 to 100. Its default of 1 sits at the lower
            // bound.
            var converter3 = new IntegerRangeConverter(1, 100);
            locDescr = new LocalizedPropertyDescriptor(orig, false, converter3);
            result.Add(locDescr);

            return result;
        }
        #endregion Properties Grid


        #region Attribute access

        /// <summary>
        /// How close the snapshots will be together
        /// </summary>
        [LocalizedProperty("IntervalSizeMinutes")]
        [DefaultValue(120)]
        public int IntervalSizeMinutes
        {
            get => Profile.IntervalSizeMinutes;
            set => Profile.IntervalSizeMinutes = value;
        }

        /// <summary>
        /// Snapshot size in seconds
        /// </summary>
        [LocalizedProperty("SnapshotSizeSeconds")]
        [DefaultValue(300)]
        public int SnapshotSizeSeconds
        {
            get => Profile.SnapshotSizeSeconds;
            set => Profile.SnapshotSizeSeconds = value;
        }

        /// <summary>
        /// Number of sections in the Simple mode grid
        /// </summary>
        [LocalizedProperty("NumberOfSections")]
        [DefaultValue(10)]
        public int NumberOfSections
        {
            get => Profile.NumberOfSections;
            set => Profile.NumberOfSections = value;
        }

        /// <summary>
        /// When adding more snapshots to an interval than the configured maximum
        /// </summary>
        [LocalizedProperty("ConditionValidation")]
        [DefaultValue(ConditionValidation.ReplacePreviousSnapshot)]
        public ConditionValidation ConditionValidation
        {
            get => Profile.ConditionValidation;
            set => Profile.ConditionValidation = value;
        }

        /// <summary>
        /// Max number of snapshots that can be taken for each time interval
        /// </summary>
        [LocalizedProperty("MaxSnapshotsPerInterval")]
        [DefaultValue(1)]
        public int MaxSnapshotsPerInterval
        {
            get => Profile.MaxSnapshotsPerInterval;
            set => Profile.MaxSnapshotsPerInterval = value;
        }

        #endregion Attribute access


        #region ICustomTypeDescriptor Members

#pragma warning disable CS1591 // Fehlendes XML-Kommentar für öffentlich sichtbaren Typ oder Element.
        /// <summary>
        /// Gets the class name.
        /// </summary>
        /// <returns></returns>
        public virtual String GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <returns></returns>
        public virtual AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        /// <summary>
        /// Gets the component name.
        /// </summary>
        /// <returns></returns>
        public virtual String GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        /// <summary>
        /// Gets the converter.
        /// </summary>
        /// <returns></returns>
        public virtual TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        /// <summary>
        /// Gets the default event.
        /// </summary>
        /// <returns></returns>
        public virtual EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        /// <summary>
        /// Gets the default property.
        /// </summary>
        /// <returns></returns>
        public virtual PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        /// <summary>
        /// Gets the editor.
        /// </summary>
        /// <param name="editorBaseType">Type of the editor base.</param>
        /// <returns></returns>
        public virtual object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        /// <summary>
        /// Gets the events.
        /// </summary>
        /// <param name="attributes">The attributes.</param>
        /// <returns></returns>
        public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        /// <summary>
        /// Gets the events.
        /// </summary>
        /// <returns></returns>
        public virtual EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Gets the property owner.
        /// </summary>
        /// <param name="pd">The pd.</param>
        /// <returns></returns>
        public virtual object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

#pragma warning restore CS1591 // Fehlendes XML-Kommentar für öffentlich sichtbaren Typ oder Element.

        #endregion
    }

    /// <summary>
    /// Class that allows to copy certain properties of a DependencyObject to another
    /// </summary>
    public class CopyGroupAttribute : Attribute
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="localizableStringPath"></param>
        public CopyGroupAttribute(string localizableStringPath)
        {
            LocalizableStringPath = localizableStringPath;
        }

        /// <summary>
        /// Is equal if they have the same Group.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Anything that is not a CopyGroupAttribute, including null, is never equal.
            var ca = obj as CopyGroupAttribute;
            if (ca == null)
            {
                return false;
            }
            // Two attributes count as equal when their paths resolve to the same localized text.
            // Different paths that give the same text therefore match.
            return EnumUtilityShared.GetStringById(ca.LocalizableStringPath) == EnumUtilityShared.GetStringById(this.LocalizableStringPath);
        }

        /// <summary>
        /// Gets hashcode from group.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The hash is taken from the raw path, not from the resolved text.
            return this.LocalizableStringPath.GetHashCode();
        }

        /// <summary>
        /// Stores localizable string path of this group.
        /// </summary>
        public string LocalizableStringPath;
    }
}
