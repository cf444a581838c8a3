/*
 * Wraps an InspectraSpectrumProfile so that a PropertyGrid can edit it, by implementing
 * ICustomTypeDescriptor and building the visible property list anew on each GetProperties call.
 * GetProperties reflects over this wrapper's own public properties, then picks, wraps and ranks a
 * subset with converters, lock flags and bold handlers, chosen by the profile's current state:
 * order analysis, speed type, averaging, AI input type and profile type. Most properties forward
 * straight to the wrapped profile; FrequencyUnit, FrequencyResolution and MaxFrequency derive
 * values, and SpectrumMethod and the band function setters enforce side rules. Lock flags are
 * cached in fields and refreshed by the Update*Lock methods, which must run again whenever the
 * profile is replaced or changed elsewhere.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using cytaRio.QuadaRo.Properties;
using cytaRio.Shared.Inspectra;
using qualelia.Utilities;

namespace cytaRio.QuadaRo.Inspectra.PropertyGrid
{
    /// <summary>
    /// Links Inspectra profiles with a custom type descriptor and propertygrid attributes
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class PropertyGridInspectraProfile : ICustomTypeDescriptor, INumberOfSamples
    {
        /// <summary>
        /// The wrapped profile, read and written by nearly every member. It may be null:
        /// GetProperties then returns an empty collection, but the pass-through properties
        /// dereference it without a check.
        /// </summary>
        private InspectraSpectrumProfile inspectraProfile;

        /// <summary>
        /// Supplies the input signal timebase, used only by FrequencyResolution. When it is null,
        /// the resolution, and with it MaxFrequency, reads as 0.
        /// </summary>
        private readonly IInputTimebase iInputTimebase;

        /// <summary>
        /// Cached lock for SpectrumType, ORed with LockAll when its descriptor is built.
        /// UpdateSpectrumTypeLock rewrites it only while a profile is present.
        /// </summary>
        private bool lockSpectrumType;

        /// <summary>
        /// Cached lock for SensorUnit, ORed with LockAll. UpdateSensorUnitLock rewrites it only
        /// while a profile is present, so a null profile keeps the previous value.
        /// </summary>
        private bool lockSensorUnit;

        /// <summary>
        /// Profile type passed to the constructor, Spectrum by default. GetProperties uses it only
        /// to decide whether OrderMode is shown. The choice between OrderResamplingMode and
        /// OrderEnable reads the wrapped profile's own ProfileType instead, so the two can differ
        /// if the argument does not match the profile.
        /// </summary>
        protected ProfileBaseType profileType;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGridInspectraProfile"/> class.
        /// </summary>
        /// <param name="inspectraProfile">The inspectra profile inside.</param>
        /// <param name="iInputTimebase">The input signal sample time source</param>
        /// <param name="lockAll">if set to <c>true</c> [lock all].</param>
        /// <param name="showInputSignalDependentFields">if set to <c>true</c> show all input signal dependent properties.</param>
        /// <param name="profileType">The type of the profile.</param>
        public PropertyGridInspectraProfile(InspectraSpectrumProfile inspectraProfile, IInputTimebase iInputTimebase, bool lockAll, bool showInputSignalDependentFields, ProfileBaseType profileType = ProfileBaseType.Spectrum)
        {
            // The profile must be stored before the three lock refreshes below, because each of
            // them reads it.
            this.inspectraProfile = inspectraProfile;
            LockAll = lockAll;
            ShowInputSignalDependentFields = showInputSignalDependentFields;
            this.iInputTimebase = iInputTimebase;
            this.profileType = profileType;
            // Derives the cached lock flags from the profile just stored. Without these calls,
            // LockNumberOfAverages and the two private lock fields would keep their default of
            // false whatever the profile says.
            UpdateLockNumberOfAveragesLock();
            UpdateSpectrumTypeLock();
            UpdateSensorUnitLock();
        }

        /// <summary>
        /// The Inspectra profile inside this PropertyGridInspectraProfile object
        /// </summary>
        public InspectraSpectrumProfile Profile
        {
            get
            {
                return inspectraProfile;
            }
            set
            {
                // Replacing the profile recomputes all cached locks, so descriptors built later
                // reflect the new profile and not flags left over from the previous one.
                inspectraProfile = value;
                UpdateLockNumberOfAveragesLock();
                UpdateSpectrumTypeLock();
                UpdateSensorUnitLock();
            }
        }

        /// <summary>
        /// Set to true if all properties should be read-only, otherwise false
        /// </summary>
        public bool LockAll { get; set; }

        /// <summary>
        /// A pure type test on the current profile; false when the profile is null.
        /// </summary>
        private bool IsAIProfile
        {
            get { return inspectraProfile is InspectraSpectrumAIProfile; }
        }

        /// <summary>
        /// Set to true if al input signal dependent properties should be redisplayed
        /// </summary>
        public bool ShowInputSignalDependentFields { get; set; }

        /// <summary>
        /// Set to true if the property NumberOfAverages should be in read-only
        /// </summary>
        public bool LockNumberOfAverages { get; set; }

        /// <summary>
        /// Call this whenever the profile inside this PropertyGridInspectraProfile is changed outside this object
        /// </summary>
        public void ProfileUpdatedOutsidePropertyGrid()
        {
            // Runs the same refreshes as the constructor. Only the AveragingType and SensorType
            // setters of this class refresh locks on their own, so edits made directly on the
            // profile leave the cached flags stale until this is called.
            UpdateLockNumberOfAveragesLock();
            UpdateSpectrumTypeLock();
            UpdateSensorUnitLock();
        }

        /// <summary>
        /// LockNumberOfAverages is true exactly when a profile exists and its averaging type is
        /// NoAveraging; with a null profile it becomes false. Any value assigned directly to the
        /// public property lasts only until the next refresh.
        /// </summary>
        private void UpdateLockNumberOfAveragesLock()
        {
            if (inspectraProfile != null && inspectraProfile.AveragingType == InspectraAveragingType.NoAveraging)
            {
                LockNumberOfAverages = true;
            }
            else
            {
                LockNumberOfAverages = false;
            }
        }

        private void UpdateSpectrumTypeLock()
        {
            // With a null profile the flag is left at whatever it held before; with any profile it
            // is cleared.
            if (inspectraProfile == null)
            {
                return;
            }
            lockSpectrumType = false;
        }

        /// <summary>
        /// Rechecks if sensor unit needs to be locked
        /// </summary>
        public void UpdateSensorUnitLock()
        {
            // Same pattern as the spectrum type lock: a null profile leaves the flag as it was,
            // any profile clears it.
            if (inspectraProfile == null) return;
            lockSensorUnit = false;
        }

        private bool IsBoldSensorUnit(object obj)
        {
            // The argument is ignored. A null profile is treated as bold so that the check never
            // dereferences it.
            if (inspectraProfile is null) return true;

            // Bold unless the sensor unit is the Decibel enum value. Any free-text unit is bold.
            // For example, a sensor unit of the string "N" gives true, and the enum Decibel gives
            // false.
            var isBold = SensorUnit.IsEnumValue ? SensorUnit.EnumValue != InspectraUnit.Decibel : true;
            return isBold;
        }

        private bool IsBoldSpectrumUnit(object obj)
        {
            if (inspectraProfile is null) return true;

            // A factor of exactly 1.0 is never bold, whatever the units are. Every later check
            // therefore runs only with a factor other than 1.0.
            if (MultiplicationFactor == 1.0) return false;

            // An enum sensor unit combined with a free-text spectrum unit and a scaling factor is
            // bold.
            if (SensorUnit.IsEnumValue && MultiplicationFactor != 1.0 && SpectrumUnit.IsStringValue)
                return true;

            if (SensorUnit.IsStringValue && MultiplicationFactor == 1.0)
                return false;

            // With a free-text sensor unit, any factor other than 1.0 is bold. The preceding
            // string check with factor 1.0 cannot match at this point, because that case already
            // returned above.
            if (SensorUnit.IsStringValue && MultiplicationFactor != 1.0)
                return true;

            if (SpectrumUnit.IsStringValue)
                return false;

            // Both units are enums here, so the factor implied by the unit pair is computed.
            // Example: sensor and spectrum enum units with a factor of 2.0 reach this line. If the
            // computed conversion factor is also 1.0 and the pair is valid, the result is false.
            bool mult = (SpectrumCalculationProperties.CalculateMultiplicationFactor(SensorUnit.EnumValue, SpectrumUnit.EnumValue, out bool isUnitOk) != 1.0);

            // An invalid unit pair, reported through isUnitOk, is never shown bold.
            if (isUnitOk) return mult;

            return false;
        }

        private bool IsBoldSpectrumType(object obj)
        {
            // Bold when the spectrum type differs from the one paired with the sensor:
            // BalancedMicrophone and Velocity pair with RMS, KulITeST with Velocity2, Acceleration
            // with Acceleration2, and every other sensor with Displacement2. For example,
            // Acceleration with RMS is bold.
            switch (SensorType)
            {
                case InspectraSensorType.BalancedMicrophone:
                case InspectraSensorType.Velocity:
                    return SpectrumType != InspectraSpectrumType.RMS;

                case InspectraSensorType.KulITeST:
                    return SpectrumType != InspectraSpectrumType.Velocity2;

                case InspectraSensorType.Acceleration:
                    return SpectrumType != InspectraSpectrumType.Acceleration2;

                default:
                    return SpectrumType != InspectraSpectrumType.Displacement2;
            }
        }

        private bool IsBoldOrderMode(object obj)
        {
            // The order mode value is never shown bold.
            return false;
        }

        private bool IsBoldOrderSamplesPerRevolution(object obj)
        {
            // Also used as the handler for OrderResolution, so neither order resolution field is
            // ever bold.
            return false;
        }

        /// <summary>
        /// OrderResolution is shown only with order analysis on and a resampling mode other than
        /// Time. Samples mode shows it regardless of speed source. Otherwise it needs a SpeedSignal
        /// speed type, and then it is hidden for CPM and Rps but shown for Hz and any other unit.
        /// Example: Revolution mode, SpeedSignal and RPM give true.
        /// </summary>
        private bool DisplayOrderResolution()
        {
            if (!OrderEnable)
            {
                return false;
            }

            if (OrderResamplingMode == InspectraOrderResamplingMode.Time)
            {
                return false;
            }

            if (OrderMode == InspectraOrderMode.Samples)
            {
                return true;
            }

            if (SpeedType != InspectraSpeedType.SpeedSignal)
            {
                return false;
            }
            
            switch (SpeedSignalUnit)
            {
                case InspectraUnit.Hz:
                    return true;
                
                case InspectraUnit.CPM:
                case InspectraUnit.Rps:
                    return false;
                
                default:
                    return true;
            }
        }

        /// <summary>
        /// The first three guards leave only the case of order enabled in Revolution mode, so the
        /// final expression reduces to: shown when the speed type is not SpeedSignal, otherwise
        /// only for Hz, Rps or CPM. Example: Revolution with SpeedSignal in Hz shows both order
        /// fields; with Rps only this one; with RPM only OrderResolution.
        /// </summary>
        private bool DisplayOrderSamplesPerRevolution()
        {
            if (!OrderEnable)
            {
                return false;
            }
            
            if (OrderResamplingMode == InspectraOrderResamplingMode.Time)
            {
                return false;
            }

            if (OrderMode != InspectraOrderMode.Revolution)
            {
                return false;
            }
            return !OrderEnable || OrderMode != InspectraOrderMode.Revolution || SpeedType != InspectraSpeedType.SpeedSignal || (
                SpeedSignalUnit == InspectraUnit.Hz || 
                SpeedSignalUnit == InspectraUnit.Rps || 
                SpeedSignalUnit == InspectraUnit.CPM);
        }

        private bool DisplayEnableOrderInterpolation()
        {
            // Interpolation is offered only while anti-aliasing is off. MaximumSpeed is added only
            // while it is on, so exactly one of the two appears in the order block.
            return !EnableAntiAliasing;
        }

        private bool DisplayOrderPulsesPerRevolution()
        {
            // The complement of DisplaySpeedSignalUnit. For any speed type exactly one of
            // pulses-per-revolution and speed signal unit is listed, and both checks run outside
            // the order block, so one of them shows even with order analysis off.
            return SpeedType != InspectraSpeedType.SpeedSignal;
        }

        private bool DisplaySpeedSignalUnit()
        {
            return SpeedType == InspectraSpeedType.SpeedSignal;
        }

        ///<summary>
        /// Returns a collection of custom property descriptors for the InspectraSpectrumProfile instance.
        ///</summary>
        ///<returns>A <see cref="T:System.ComponentModel.PropertyDescriptorCollection"/> containing the property descriptions for the object represented by this type descriptor.</returns>
        public virtual PropertyDescriptorCollection GetProperties()
        {
            // Delegates with no attribute filter; the attributes are only passed on to the
            // reflection lookup.
            return GetProperties(null);
        }

        ///<summary>
        /// Returns a collection of custom property descriptors for the InspectraSpectrumProfile instance.
        ///</summary>
        ///<returns>A <see cref="T:System.ComponentModel.PropertyDescriptorCollection"/> containing the property descriptions for the object represented by this type descriptor.</returns>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // get properties of current object
            var defaultProperties = TypeDescriptor.GetProperties(this, attributes, true);

            // The default set above comes from this wrapper's own public properties. Passing
            // noCustomTypeDesc = true keeps TypeDescriptor from calling back into this method.
            // Each name looked up below must match a property of this class, because the
            // collection indexer returns null for an unknown name. Descriptors are appended in
            // display order, and higher MoveCategoryUp values are given to earlier groups.
            var displayProperties = new PropertyDescriptorCollection(null);

            // Everything below reads the profile, so a null profile yields an empty grid instead
            // of an exception.
            if (inspectraProfile == null)
            {
                return displayProperties;
            }

            if (IsAIProfile)
            {
                // AI profiles get the ONNX input selector at the highest rank, 10. It is passed
                // false rather than LockAll, so it stays editable even when everything else is
                // locked.
                var onnxInputType = defaultProperties["ONNXInputType"];
                var converterONNXInput = new InspectraEnumConverter(typeof(InSpectraONNXInputType));
                var propertyONNXInputType = new LocalizedPropertyDescriptor(onnxInputType, false, converterONNXInput);
                propertyONNXInputType.MoveCategoryUp(10);
                displayProperties.Add(propertyONNXInputType);
            }

            var sensorType = defaultProperties["SensorType"];
            var propertySensorType = new LocalizedPropertyDescriptor(sensorType, LockAll);
            propertySensorType.MoveCategoryUp(9);
            displayProperties.Add(propertySensorType);

            // The sensor unit offers the profile's allowed enum units as a non-exclusive list,
            // unlike the spectrum unit further down, which is exclusive.
            var sensorUnit = defaultProperties["SensorUnit"];
            var converter = new EnumOrStringConverter<InspectraUnit>();
            converter.ChangeStandardValueCollection(inspectraProfile.GetAllowedSensorUnitEnumValues());
            converter.ChangeStandardValueCollectionExclusive(false);
            // Locked by LockAll or by the cached sensor unit flag.
            var propertySensorUnit = new LocalizedPropertyDescriptor(sensorUnit, LockAll || lockSensorUnit, converter);
            propertySensorUnit.ChangeShouldBeBoldInPropertyGridHandler(IsBoldSensorUnit);
            propertySensorUnit.MoveCategoryUp(9);
            displayProperties.Add(propertySensorUnit);

            var spectrumType = defaultProperties["SpectrumType"];
            var converter2 = new InspectraEnumConverter(typeof(InspectraSpectrumType));
            // The allowed values are cast to List<object>, so this call requires the profile to
            // return a real List<object>; any other collection type throws InvalidCastException
            // here.
            converter2.ChangeStandardValueCollection((List<object>)inspectraProfile.GetAllowedSpectrumTypeEnumValues());
            var propertySpectrumType = new LocalizedPropertyDescriptor(spectrumType, LockAll || lockSpectrumType, converter2);
            propertySpectrumType.ChangeShouldBeBoldInPropertyGridHandler(IsBoldSpectrumType);
            propertySpectrumType.MoveCategoryUp(8);
            displayProperties.Add(propertySpectrumType);

            var multiplicationFactor = defaultProperties["MultiplicationFactor"];
            // The factor converter rejects negative and zero input, keeping the factor strictly
            // positive.
            CustomDoubleConverter doubleConverter = new CustomDoubleConverter();
            doubleConverter.ForbidNegative = true;
            doubleConverter.ForbidZero = true;
            var propertyMF = new LocalizedPropertyDescriptor(multiplicationFactor, LockAll,doubleConverter);
            // Bold when a scaling factor is set while either unit is free text. For example, a
            // factor of 9.81 with a string sensor unit is bold, and the same factor with two enum
            // units is not.
            propertyMF.ChangeShouldBeBoldInPropertyGridHandler(obj => (MultiplicationFactor != 1.0 && (SensorUnit.IsStringValue||SpectrumUnit.IsStringValue)));
            propertyMF.MoveCategoryUp(8);
            displayProperties.Add(propertyMF);

            var spectrumUnit = defaultProperties["SpectrumUnit"];
            var converterUM = new EnumOrStringConverter<InspectraUnit>();
            // The spectrum unit is locked whenever the sensor unit is free text, and then only the
            // factor can relate the two.
            var propertySpectrumUnit = new LocalizedPropertyDescriptor(spectrumUnit, LockAll || (SensorUnit.IsStringValue), converterUM);
            propertySpectrumUnit.ChangeShouldBeBoldInPropertyGridHandler(IsBoldSpectrumUnit);
            // Unlike the sensor unit, the spectrum unit is limited to the profile's allowed enum
            // values, set as an exclusive list.
            converterUM.ChangeStandardValueCollectionExclusive(true);
            converterUM.ChangeStandardValueCollection(inspectraProfile.GetAllowedSpectrumUnitEnumValues());
            propertySpectrumUnit.MoveCategoryUp(8);
            displayProperties.Add(propertySpectrumUnit);

            var frequencyUnit = defaultProperties["FrequencyUnit"];
            var converterFU = new EnumConverterShared(typeof(InspectraFrequencyUnit));
            // Only Hz and CPM are offered, because these are the only two states the FrequencyUnit
            // setter can store.
            var standardFU = new List<object>
            {
                InspectraFrequencyUnit.Hz,
                InspectraFrequencyUnit.CPM,
            };
            converterFU.ChangeStandardValueCollection(standardFU);
            // Locked while order analysis is on or the profile is a cepstrum, because the getter
            // then reports Order, Samples or Quefrency, which the setter cannot represent.
            var propertyFrequencyUnit = new LocalizedPropertyDescriptor(frequencyUnit, LockAll || OrderEnable || inspectraProfile.IsCepstrum, converterFU);
            propertyFrequencyUnit.MoveCategoryUp(7);
            displayProperties.Add(propertyFrequencyUnit);

            var speedtype = defaultProperties["SpeedType"];
            var converterST = new InspectraEnumConverter(typeof(InspectraSpeedType));
            // The speed source is always listed. Its value decides which of the two following
            // conditional entries is added.
            var propertySpeedType = new LocalizedPropertyDescriptor(speedtype, LockAll, converterST);
            propertySpeedType.MoveCategoryUp(7);
            displayProperties.Add(propertySpeedType);

            if (DisplayOrderPulsesPerRevolution())
            {
                var orderPulsesPerRevolution = new LocalizedPropertyDescriptor(defaultProperties["OrderPulsesPerRevolution"], LockAll);
                orderPulsesPerRevolution.MoveCategoryUp(7);
                displayProperties.Add(orderPulsesPerRevolution);
            }

            if (DisplaySpeedSignalUnit())
            {
                var speedSignalUnit = defaultProperties["SpeedSignalUnit"];
                var speedSignalUnitConverter = new InspectraEnumConverter(typeof(InspectraUnit));
                var speedSignalUnitProperty = new LocalizedPropertyDescriptor(speedSignalUnit, LockAll, speedSignalUnitConverter);
                // Seven speed units are offered. DisplayOrderResolution and
                // DisplayOrderSamplesPerRevolution react only to Hz, Rps and CPM among them; every
                // other unit counts like Hz for resolution and hides samples per revolution.
                speedSignalUnitConverter.ChangeStandardValueCollection(new List<object>(new object[]
                {
                    InspectraUnit.Hz,
                    InspectraUnit.Rps,
                    InspectraUnit.CPM,
                    InspectraUnit.RPM,
                    InspectraUnit.MeterPerSecond,
                    InspectraUnit.Kmh,
                    InspectraUnit.Mph
                }));
                speedSignalUnitProperty.MoveCategoryUp(7);
                displayProperties.Add(speedSignalUnitProperty);
            }

            // The averaging window is limited to the range 0 to 1000 and displayed with an ms
            // suffix.
            var speedAvgWindow = new LocalizedPropertyDescriptor(defaultProperties["SpeedAvgWindow"], LockAll, new IntegerRangeUnitConverter(0, 1000, "ms"));
            speedAvgWindow.MoveCategoryUp(7);
            displayProperties.Add(speedAvgWindow);

            // Decided by the wrapped profile's own ProfileType, not the profileType field. Both
            // variants carry the same localized label, so the grid shows one order switch either
            // way.
            if (((ProfileBase)inspectraProfile).ProfileType == ProfileBaseType.OPP_Loc_Spectrum)
            {
                // custom conversion to display an enum oder None/Counts/Time
                var orderEnable = new LocalizedPropertyDescriptor(defaultProperties["OrderResamplingMode"], LockAll, new InspectraEnumConverter(typeof(InspectraOrderResamplingMode)));
                orderEnable.MoveCategoryUp(6);
                displayProperties.Add(orderEnable);
            }
            else
            {
                var orderEnable = new LocalizedPropertyDescriptor(defaultProperties["OrderEnable"], LockAll);
                orderEnable.MoveCategoryUp(6);
                displayProperties.Add(orderEnable);
            }
            
            // The whole order block follows the profile's OrderEnable. For OPP_Loc_Spectrum
            // profiles the user edits OrderResamplingMode instead, so the block appears only if
            // the profile derives OrderEnable from that mode or sets it elsewhere.
            if (OrderEnable)
            {
                // Here the constructor's profileType field is used, so OrderMode stays hidden only
                // when the wrapper was created as OPP_Loc_Spectrum.
                if (profileType != ProfileBaseType.OPP_Loc_Spectrum)
                {
                    var orderMode = defaultProperties["OrderMode"];
                    var converterOM = new InspectraEnumConverter(typeof(InspectraOrderMode));
                    var propertyOrderMode = new LocalizedPropertyDescriptor(orderMode, LockAll, converterOM);
                    propertyOrderMode.ChangeShouldBeBoldInPropertyGridHandler(IsBoldOrderMode);
                    propertyOrderMode.MoveCategoryUp(6);
                    displayProperties.Add(propertyOrderMode);
                }

                if (DisplayOrderResolution())
                {
                    // The g10 format shows up to ten significant digits of the resolution.
                    var converterOR = new FormattedDoubleConverter("g10");
                    var propertyOrderResolution = new LocalizedPropertyDescriptor(defaultProperties["OrderResolution"], LockAll, converterOR);
                    propertyOrderResolution.ChangeShouldBeBoldInPropertyGridHandler(IsBoldOrderSamplesPerRevolution);
                    propertyOrderResolution.MoveCategoryUp(6);
                    displayProperties.Add(propertyOrderResolution);
                }

                if (DisplayOrderSamplesPerRevolution())
                {
                    var converterOR = new FormattedDoubleConverter("g10");
                    var propertyOrderSamplesPerRevolution = new LocalizedPropertyDescriptor(defaultProperties["OrderSamplesPerRevolution"], LockAll, converterOR);
                    propertyOrderSamplesPerRevolution.ChangeShouldBeBoldInPropertyGridHandler(IsBoldOrderSamplesPerRevolution);
                    propertyOrderSamplesPerRevolution.MoveCategoryUp(6);
                    displayProperties.Add(propertyOrderSamplesPerRevolution);
                }

                // Always shown inside the order block. Its value decides whether MaximumSpeed or
                // EnableOrderInterpolation follows.
                var enableAntiAliasing = new LocalizedPropertyDescriptor(defaultProperties["EnableAntiAliasing"], LockAll);
                enableAntiAliasing.MoveCategoryUp(6);
                displayProperties.Add(enableAntiAliasing);

                if (EnableAntiAliasing)
                {
                    var maxSpeed = new LocalizedPropertyDescriptor(defaultProperties["MaximumSpeed"], LockAll);
                    maxSpeed.MoveCategoryUp(6);
                    displayProperties.Add(maxSpeed);
                }

                if (DisplayEnableOrderInterpolation())
                {
                    var orderInterpolation = new LocalizedPropertyDescriptor(defaultProperties["EnableOrderInterpolation"], LockAll);
                    orderInterpolation.MoveCategoryUp(6);
                    displayProperties.Add(orderInterpolation);
                }

                // The input delay is limited to the range 0 to 750 and shown with an ms suffix.
                var inputDelay = new LocalizedPropertyDescriptor(defaultProperties["InputDelayMs"], LockAll, new IntegerRangeUnitConverter(0, 750, "ms"));
                inputDelay.MoveCategoryUp(6);
                displayProperties.Add(inputDelay);
            }

            if (ShowInputSignalDependentFields)
            {
                // These two values are computed and have no setter, so they are locked with true
                // regardless of LockAll.
                var frequencyResolution = new LocalizedPropertyDescriptor(defaultProperties["FrequencyResolution"], true);
                frequencyResolution.MoveCategoryUp(5);
                displayProperties.Add(frequencyResolution);

                var maxFrequency = new LocalizedPropertyDescriptor(defaultProperties["MaxFrequency"], true);
                maxFrequency.MoveCategoryUp(5);
                displayProperties.Add(maxFrequency);
            }

            // The samples descriptor uses a dropdown converter, and the lambda makes it never
            // bold, likewise for NumberOfLines below.
            var converterNOS = new NumberOfSamplesIntegerDropdownConverter(true);
            var propertyNumberOfSamples = new LocalizedPropertyDescriptor(defaultProperties["NumberOfSamples"], LockAll, converterNOS);
            propertyNumberOfSamples.ChangeShouldBeBoldInPropertyGridHandler(obj => false);
            propertyNumberOfSamples.MoveCategoryUp(5);
            displayProperties.Add(propertyNumberOfSamples);

            var propertyNumberOfLines = new LocalizedPropertyDescriptor(defaultProperties["NumberOfLines"], LockAll);
            propertyNumberOfLines.ChangeShouldBeBoldInPropertyGridHandler(obj => false);
            propertyNumberOfLines.MoveCategoryUp(5);
            displayProperties.Add(propertyNumberOfLines);

            var propertyOverlapHandling = new LocalizedPropertyDescriptor(defaultProperties["OverlapPercentage"], LockAll);
            propertyOverlapHandling.MoveCategoryUp(5);
            displayProperties.Add(propertyOverlapHandling);


            // The skip count is limited to the range 0 to 99.
            var propertySkipCalculationCount = new LocalizedPropertyDescriptor(defaultProperties["SkipCalculationCount"], LockAll, new IntegerRangeConverter(0, 99));
            propertySkipCalculationCount.MoveCategoryUp(5);
            displayProperties.Add(propertySkipCalculationCount);


            var propertySuppressDC = new LocalizedPropertyDescriptor(defaultProperties["SuppressDC"], LockAll);
            propertySuppressDC.MoveCategoryUp(4);
            displayProperties.Add(propertySuppressDC);

            var removeLinearTrend = new LocalizedPropertyDescriptor(defaultProperties["RemoveLinearTrend"], LockAll);
            removeLinearTrend.MoveCategoryUp(4);
            displayProperties.Add(removeLinearTrend);

            var windowType = new LocalizedPropertyDescriptor(defaultProperties["WindowType"], LockAll);
            windowType.MoveCategoryUp(4);
            displayProperties.Add(windowType);

            var normalized = new LocalizedPropertyDescriptor(defaultProperties["Normalized"], LockAll);
            normalized.MoveCategoryUp(4);
            displayProperties.Add(normalized);

            // Spectrum weighting is offered only when order analysis is off.
            if (!OrderEnable)
            {
                var spectrumWeighting = new LocalizedPropertyDescriptor(defaultProperties["SpectrumWeighting"], LockAll);
                spectrumWeighting.MoveCategoryUp(4);
                displayProperties.Add(spectrumWeighting);
            }

            var spectrumMethod = new LocalizedPropertyDescriptor(defaultProperties["SpectrumMethod"], LockAll);
            spectrumMethod.MoveCategoryUp(4);
            displayProperties.Add(spectrumMethod);

            // The RMS method is locked for cepstrum profiles, in addition to LockAll.
            var rmsMethod = new LocalizedPropertyDescriptor(defaultProperties["RMSMethod"], LockAll|| inspectraProfile.IsCepstrum);
            rmsMethod.MoveCategoryUp(4);
            displayProperties.Add(rmsMethod);

            // Band functions appear for plain Spectrum and OPP_Loc_Spectrum profiles, and for AI
            // profiles with custom signal-based input.
            if (((ProfileBase)inspectraProfile).ProfileType == ProfileBaseType.Spectrum || ((ProfileBase)inspectraProfile).ProfileType == ProfileBaseType.OPP_Loc_Spectrum ||
                ((inspectraProfile is InspectraSpectrumAIProfile spectrumAIProfile) && (spectrumAIProfile.ONNXInputType == InSpectraONNXInputType.CustomSignalBased)))
            {
                var bandFunctionConverter = new InspectraEnumConverter(typeof(InspectraAnalogSignalFunction));
                // The choices are the available band functions with Undefined placed first and
                // displayed under the localized None text. One converter serves all three slots.
                var functions = new List<object>(SpectrumBandFunctionList.GetAvailableFunctionsStatic().Cast<object>());
                functions.Insert(0, InspectraAnalogSignalFunction.Undefined);
                bandFunctionConverter.ChangeStandardValueCollection(functions);
                bandFunctionConverter.OverruleEnumName(InspectraAnalogSignalFunction.Undefined, Resources.None);

                // Band function slots are passed false, not LockAll, so they stay editable even
                // when everything else is locked.
                var bandFunction1 = new LocalizedPropertyDescriptor(defaultProperties["BandFunction1"], false, bandFunctionConverter);
                bandFunction1.MoveCategoryUp(3);
                displayProperties.Add(bandFunction1);

                var bandFunction2 = new LocalizedPropertyDescriptor(defaultProperties["BandFunction2"], false, bandFunctionConverter);
                bandFunction2.MoveCategoryUp(3);
                displayProperties.Add(bandFunction2);

                var bandFunction3 = new LocalizedPropertyDescriptor(defaultProperties["BandFunction3"], false, bandFunctionConverter);
                bandFunction3.MoveCategoryUp(3);
                displayProperties.Add(bandFunction3);
            }
            
            var averagingType = new LocalizedPropertyDescriptor(defaultProperties["AveragingType"], LockAll);
            averagingType.MoveCategoryUp(2);
            displayProperties.Add(averagingType);

            // The averages count is listed only when averaging is active.
            if (AveragingType != InspectraAveragingType.NoAveraging)
            {
                // This branch runs only when averaging is active, and a fresh refresh then leaves
                // LockNumberOfAverages false. The flag can only lock here when the profile changed
                // without ProfileUpdatedOutsidePropertyGrid being called.
                var numberOfAverages = new LocalizedPropertyDescriptor(defaultProperties["NumberOfAverages"], (LockAll || LockNumberOfAverages));
                numberOfAverages.MoveCategoryUp(2);
                displayProperties.Add(numberOfAverages);
            }

            // AI profiles whose input is not custom signal-based stop here, so the evaluation
            // averaging and timebase settings are left out.
            if (inspectraProfile is InspectraSpectrumAIProfile spectrumAI &&
                spectrumAI.ONNXInputType != InSpectraONNXInputType.CustomSignalBased)
            {
                return displayProperties;
            }
            
            var evaluationAveragingType = new LocalizedPropertyDescriptor(defaultProperties["EvaluationAveragingType"], LockAll);
            evaluationAveragingType.MoveCategoryUp(1);
            displayProperties.Add(evaluationAveragingType);
            
            // AverageSignals is offered only with Rms evaluation averaging.
            if (inspectraProfile.EvaluationAveragingType == InspectraEvaluationAveragingType.Rms)
            {
                var averageSignals = new LocalizedPropertyDescriptor(defaultProperties["AverageSignals"], LockAll);
                averageSignals.MoveCategoryUp(1);
                displayProperties.Add(averageSignals);
            }

            var expressionTimebase = new LocalizedPropertyDescriptor(defaultProperties["ExpressionTimebase"], LockAll);
            expressionTimebase.MoveCategoryUp(1);
            displayProperties.Add(expressionTimebase);

            // The returned collection is rebuilt on every call, so visibility changes once the
            // grid queries the properties again after an edit.
            return displayProperties;
        }

        [LocalizedProperty("ONNXInputType")]
        public InSpectraONNXInputType ONNXInputType
        {
            get
            {
                // Non-AI profiles read as RawSignalBased and silently ignore writes. GetProperties
                // lists this property only for AI profiles anyway.
                if (inspectraProfile is InspectraSpectrumAIProfile profile)
                {
                    return profile.ONNXInputType;
                }

                return InSpectraONNXInputType.RawSignalBased;
            }
            set
            {
                if (inspectraProfile is InspectraSpectrumAIProfile profile)
                {
                    profile.ONNXInputType = value;
                }
            }
        }

        [LocalizedProperty("Inspectra.SensorType"),
         TypeConverter(typeof(InspectraEnumConverter)),
         DefaultValue(InspectraSensorType.BalancedMicrophone),
         CopyGroup("Inspectra.SensorAndSpectrumUnit")]
        public InspectraSensorType SensorType
        {
            get
            {
                return inspectraProfile.SensorType;
            }
            set
            {
                // Changing the sensor refreshes both cached locks. SensorUnit, SpectrumType and
                // SpectrumUnit setters refresh nothing.
                inspectraProfile.SensorType = value;
                UpdateSpectrumTypeLock();
                UpdateSensorUnitLock();
            }
        }

        [LocalizedProperty("Inspectra.SensorUnit"),
         TypeConverter(typeof(EnumOrStringConverter<InspectraUnit>)),
         CopyGroup("Inspectra.SensorAndSpectrumUnit")]
        public EnumOrString<InspectraUnit> SensorUnit
        {
            get
            {
                return inspectraProfile.SensorUnit;
            }
            set
            {
                inspectraProfile.SensorUnit = value;
            }
        }




        [LocalizedProperty("FrequencyUnit"),
         DefaultValue(InspectraFrequencyUnit.Hz)]
        public InspectraFrequencyUnit FrequencyUnit
        {
            get
            {
                // Precedence: a cepstrum reports Samples with order analysis on and Quefrency
                // without it; otherwise order analysis reports Order; otherwise the CPM flag picks
                // CPM or Hz. Example: a non-cepstrum with order analysis on reports Order even if
                // FrequencyUnitInCPM is true.
                if (inspectraProfile.IsCepstrum)
                {
                    if (inspectraProfile.OrderEnable)
                    {
                        return InspectraFrequencyUnit.Samples;
                    }
                    return InspectraFrequencyUnit.Quefrency;
                }

                if (inspectraProfile.OrderEnable)
                {
                    return InspectraFrequencyUnit.Order;
                }

                if (inspectraProfile.FrequencyUnitInCPM)
                {
                    return InspectraFrequencyUnit.CPM;
                }

                return InspectraFrequencyUnit.Hz;
            }
            set
            {
                // Only the CPM flag is stored. Writing Hz, Order, Samples or Quefrency all clear
                // it, so any value other than CPM means Hz afterwards.
                if (value == InspectraFrequencyUnit.CPM)
                {
                    inspectraProfile.FrequencyUnitInCPM = true;
                }
                else
                {
                    inspectraProfile.FrequencyUnitInCPM = false;
                }
            }
        }

        [LocalizedProperty("Inspectra.SpectrumType"),
         CopyGroup("Inspectra.SensorAndSpectrumUnit")]
        public InspectraSpectrumType SpectrumType
        {
            get
            {
                return inspectraProfile.SpectrumType;
            }
            set
            {
                inspectraProfile.SpectrumType = value;
            }
        }

        [LocalizedProperty("Inspectra.SpectrumUnit"),
         TypeConverter(typeof(EnumOrStringConverter<InspectraUnit>)),
         CopyGroup("Inspectra.SensorAndSpectrumUnit")]
        public EnumOrString<InspectraUnit> SpectrumUnit
        {
            get
            {
                return inspectraProfile.SpectrumUnit;
            }
            set
            {
                inspectraProfile.SpectrumUnit = value;
            }
        }

        [LocalizedProperty("Inspectra.FrequencyResolution")]
        public double FrequencyResolution
        {
            get
            {
                // Without a timebase source the resolution reads as 0.
                if (iInputTimebase == null)
                {
                    return 0;
                }

                int inputSignalTimebase = iInputTimebase.GetInputSignalTimebase();
                // Zero or negative timebases give 0 instead of dividing by them. The
                // NumberOfSamples divisor has no such guard.
                if (inputSignalTimebase <= 0)
                {
                    return 0;
                }
                // Example: a timebase of 100 and 1000 samples give 10000000.0 / 100 / 1000 = 100.
                return (10000000.0 / inputSignalTimebase) / NumberOfSamples;
            }
        }

        [LocalizedProperty("Inspectra.MultiplicationFactor"),
         CopyGroup("Inspectra.SensorAndSpectrumUnit")]
        public double MultiplicationFactor
        {
            get
            {
                return inspectraProfile.MultiplicationFactor;
            }
            set
            {
                inspectraProfile.MultiplicationFactor = value;
            }
        }

        [LocalizedProperty("Inspectra.MaxFrequency")]
        public double MaxFrequency
        {
            get
            {
                // Scales the resolution by NumberOfLines minus one. Example: a resolution of 100
                // and 401 lines give 100 * 400 = 40000. A timebase of 0 yields 0 regardless of the
                // line count.
                return FrequencyResolution * (inspectraProfile.NumberOfLines - 1);
            }
        }

        [LocalizedProperty("Inspectra.NumberOfLines"),
         Editor(typeof(NumberOfLinesEditor), typeof(UITypeEditor))]
        public int NumberOfLines
        {
            get
            {
                return inspectraProfile.NumberOfLines;
            }
            set
            {
                inspectraProfile.NumberOfLines = value;
            }
        }

        [LocalizedProperty("Inspectra.NumberOfSamples")]
        public int NumberOfSamples
        {
            get
            {
                return inspectraProfile.NumberOfSamples;
            }
            set
            {
                inspectraProfile.NumberOfSamples = value;
            }
        }

        [LocalizedProperty("Inspectra.OverlapPercentage"),
         TypeConverter(typeof(DoublePercentageTypeConverter)),
         DefaultValue(0.0)]
        public double OverlapPercentage
        {
            get
            {
                return inspectraProfile.OverlapPercentage;
            }
            set
            {
                inspectraProfile.OverlapPercentage = value;
            }
        }

        [LocalizedProperty("Inspectra.SkipCalculationsCount"),
         DefaultValue(0)]
        public int SkipCalculationCount
        {
            get
            {
                return inspectraProfile.SkipCalculationCount;
            }
            set
            {
                inspectraProfile.SkipCalculationCount = value;
            }
        }
        [LocalizedProperty("Inspectra.RemoveLinearTrend"),
         DefaultValue(false)]
        public bool RemoveLinearTrend
        {
            get
            {
                return inspectraProfile.RemoveLinearTrend;
            }
            set
            {
                inspectraProfile.RemoveLinearTrend = value;
            }
        }

        [LocalizedProperty("Inspectra.SuppressDC"),
         DefaultValue(false)]
        public bool SuppressDC
        {
            get
            {
                return inspectraProfile.SuppressDC;
            }
            set
            {
                inspectraProfile.SuppressDC = value;
            }
        }

        [LocalizedProperty("Inspectra.WindowType"),
         TypeConverter(typeof(InspectraEnumConverter)),
         DefaultValue(InspectraWindow.Hanning)]
        public InspectraWindow WindowType
        {
            get
            {
                return inspectraProfile.WindowType;
            }
            set
            {
                inspectraProfile.WindowType = value;
            }
        }

        [LocalizedProperty("Inspectra.SpectrumMethod"),
         TypeConverter(typeof(InspectraEnumConverter)),
         DefaultValue(InspectraSpectrumMethod.FFT_Based)]
        public InspectraSpectrumMethod SpectrumMethod
        {
            get
            {
                return inspectraProfile.SpectrumMethod;
            }
            set
            {
                inspectraProfile.SpectrumMethod = value;

                // Choosing the MaximumValue or MinimumValue method also forces the one-sided RMS
                // method, through the property setter, after the method is stored. Other methods
                // leave the RMS setting as it is.
                if (value == InspectraSpectrumMethod.MaximumValue || value == InspectraSpectrumMethod.MinimumValue)
                {
                    RMSMethod = InspectraRMSMethod.One_Sided;
                }
            }
        }

        [LocalizedProperty("Inspectra.RMSMethod"),
         TypeConverter(typeof(InspectraEnumConverter)),
         DefaultValue(InspectraRMSMethod.Two_Sided)]
        public InspectraRMSMethod RMSMethod
        {
            get
            {
                return inspectraProfile.RMSMethod;
            }

            set
            {
                inspectraProfile.RMSMethod = value;
            }
        }

        [LocalizedProperty("Inspectra.Normalized"),
         DefaultValue(false)]
        public bool Normalized
        {
            get
            {
                return inspectraProfile.Normalized;
            }
            set
            {
                inspectraProfile.Normalized = value;
            }
        }

        [LocalizedProperty("SpectrumWeighting"),
         TypeConverter(typeof(InspectraEnumConverter)),
         DefaultValue(InspectraSpectrumWeighting.Unweighted)]
        public InspectraSpectrumWeighting SpectrumWeighting
        {
            get
            {
                return inspectraProfile.SpectrumWeighting;
            }
            set
            {
                inspectraProfile.SpectrumWeighting = value;
            }
        }

        [LocalizedProperty("Inspectra.AveragingType"),
         TypeConverter(typeof(InspectraEnumConverter)),
         DefaultValue(InspectraAveragingType.NoAveraging),
         CopyGroup("Inspectra.AveragingType.Category")]
        public InspectraAveragingType AveragingType
        {
            get
            {
                return inspectraProfile.AveragingType;
            }
            set
            {
                // Storing the averaging type before the refresh ensures the lock is derived from
                // the new value, for example NoAveraging sets LockNumberOfAverages to true.
                inspectraProfile.AveragingType = value;
                UpdateLockNumberOfAveragesLock();
            }
        }

        [LocalizedProperty("Inspectra.NumberOfAverages"),
         TypeConverter(typeof(NumberOfAveragesIntegerDropdownConverter)),
         DefaultValue(0),
         CopyGroup("Inspectra.NumberOfAverages.Category")]
        public int NumberOfAverages
        {
            get
            {
                return inspectraProfile.NumberOfAverages;
            }
            set
            {
                inspectraProfile.NumberOfAverages = value;
            }
        }
        [LocalizedProperty("Inspectra.EvaluationAveragingType"),
         TypeConverter(typeof(InspectraEnumConverter)),
         DefaultValue(InspectraEvaluationAveragingType.LogAverage)]
        public InspectraEvaluationAveragingType EvaluationAveragingType
        {
            get
            {
                return inspectraProfile.EvaluationAveragingType;
            }
            set
            {
                inspectraProfile.EvaluationAveragingType = value;
            }
        }

        [LocalizedProperty("Inspectra.AverageSignals"),
         DefaultValue(true)]
        public bool AverageSignals
        {
            get
            {
                return inspectraProfile.AverageSignals;
            }
            set
            {
                inspectraProfile.AverageSignals = value;
            }
        }

        /// <summary>
        /// Displayed through InspectraTimebaseTypeConverter rather than as a raw integer.
        /// </summary>
        [TypeConverter(typeof(InspectraTimebaseTypeConverter))]
        [LocalizedProperty("Inspectra.ExpressionTimebase"),
         DefaultValue(1000000)]
        public int ExpressionTimebase
        {
            get
            {
                return inspectraProfile.ExpressionTimebase;
            }
            set
            {
                inspectraProfile.ExpressionTimebase = value;
            }
        }

        [LocalizedProperty("Inspectra.BandFunction1"),
         DefaultValue(InspectraAnalogSignalFunction.Undefined)]
        public InspectraAnalogSignalFunction BandFunction1
        {
            get
            {
                // The three band function properties index ChosenFunctions at 0, 1 and 2, so the
                // list must hold at least three entries.
                return inspectraProfile.CalculationProperties.BandFunctions.ChosenFunctions[0];
            }
            set
            {
                SetBandFunction(value, 0);
            }
        }
        [LocalizedProperty("Inspectra.BandFunction2"),
         DefaultValue(InspectraAnalogSignalFunction.Undefined)]
        public InspectraAnalogSignalFunction BandFunction2
        {
            get
            {
                return inspectraProfile.CalculationProperties.BandFunctions.ChosenFunctions[1];
            }
            set
            {
                SetBandFunction(value, 1);
            }
        }
        [LocalizedProperty("Inspectra.BandFunction3"),
         DefaultValue(InspectraAnalogSignalFunction.Undefined)]
        public InspectraAnalogSignalFunction BandFunction3
        {
            get
            {
                return inspectraProfile.CalculationProperties.BandFunctions.ChosenFunctions[2];
            }
            set
            {
                SetBandFunction(value, 2);
            }
        }

        [LocalizedProperty("Inspectra.InputDelayMs"),
         DefaultValue(0)]
        public int InputDelayMs
        {
            get
            {
                // The name differs from the profile member it maps to: OrderInputDelayMs.
                return inspectraProfile.OrderInputDelayMs;
            }
            set
            {
                inspectraProfile.OrderInputDelayMs = value;
            }
        }

        [LocalizedProperty("Inspectra.SpeedAvgWindow"),
         DefaultValue(0)]
        public int SpeedAvgWindow
        {
            get
            {
                // Backed by the profile's SpeedAvgWindow; the grid restricts edits to the range 0
                // to 1000.
                return inspectraProfile.SpeedAvgWindow;
            }
            set
            {
                inspectraProfile.SpeedAvgWindow = value;
            }
        }

        [LocalizedProperty("Inspectra.EnableAntiAliasing"),
         DefaultValue(true)]
        public bool EnableAntiAliasing
        {
            get
            {
                // Maps to EnableOrderAntiAliasing on the profile. Toggling it switches the order
                // block between MaximumSpeed and EnableOrderInterpolation.
                return inspectraProfile.EnableOrderAntiAliasing;
            }
            set
            {
                inspectraProfile.EnableOrderAntiAliasing = value;
            }
        }

        [LocalizedProperty("Inspectra.EnableOrderInterpolation"),
         DefaultValue(false)]
        public bool EnableOrderInterpolation
        {
            get
            {
                return inspectraProfile.EnableOrderInterpolation;
            }
            set
            {
                inspectraProfile.EnableOrderInterpolation = value;
            }
        }

        [LocalizedProperty("Inspectra.MaximumSpeed"),
         DefaultValue(1.0)]
        public double MaximumSpeed
        {
            get
            {
                // Maps to OrderMaximumSpeedAntiAliasing and is listed only while anti-aliasing is
                // on.
                return inspectraProfile.OrderMaximumSpeedAntiAliasing;
            }
            set
            {
                inspectraProfile.OrderMaximumSpeedAntiAliasing = value;
            }
        }

        private void SetBandFunction(InspectraAnalogSignalFunction value, int number)
        {
            // Keeps each defined function in at most one slot. Writing the value a slot already
            // holds does nothing. Otherwise a defined value is looked up first, stored in the
            // target slot, and any earlier slot holding it is reset to Undefined. Example: [A, B,
            // Undefined] with slot 2 set to A becomes [Undefined, B, A]. Undefined is never
            // searched for, so several slots may stay Undefined.
            if (inspectraProfile.CalculationProperties.BandFunctions.ChosenFunctions[number] != value)
            {
                int existingNumber = -1;
                if (value != InspectraAnalogSignalFunction.Undefined)
                {
                    // The lookup must happen before the write below, or IndexOf could find the
                    // newly written slot instead of the old one.
                    existingNumber = inspectraProfile.CalculationProperties.BandFunctions.ChosenFunctions.IndexOf(value);
                }
                inspectraProfile.CalculationProperties.BandFunctions.ChosenFunctions[number] = value;
                if (existingNumber >= 0)
                {
                    inspectraProfile.CalculationProperties.BandFunctions.ChosenFunctions[existingNumber] = InspectraAnalogSignalFunction.Undefined;
                }
            }

        }

        [LocalizedProperty("Inspectra.OrderEnable"),
         DefaultValue(false)]
        public bool OrderEnable
        {
            get
            {
                // Read by GetProperties to decide the order block, weighting visibility and the
                // frequency unit lock, so changes take effect on the next property query.
                return inspectraProfile.OrderEnable;
            }
            set
            {
                inspectraProfile.OrderEnable = value;
            }
        }

        [LocalizedProperty("Inspectra.OrderEnable"),
         DefaultValue(InspectraOrderResamplingMode.No)]
        public InspectraOrderResamplingMode OrderResamplingMode
        {
            get
            {
                return inspectraProfile.OrderResamplingMode;
            }
            set
            {
                inspectraProfile.OrderResamplingMode = value;
            }
        }

        [LocalizedProperty("Inspectra.SpeedType"),
         DefaultValue(InspectraSpeedType.SpeedSignal)]
        public InspectraSpeedType SpeedType
        {
            get
            {
                // Decides whether OrderPulsesPerRevolution or SpeedSignalUnit is listed, and it is
                // part of the order field visibility rules.
                return inspectraProfile.SpeedType;
            }
            set
            {
                inspectraProfile.SpeedType = value;
            }
        }

        [LocalizedProperty("Inspectra.SpeedSignalUnit"),
         DefaultValue(InspectraUnit.Hz)]
        public InspectraUnit SpeedSignalUnit
        {
            get
            {
                // Only Hz, Rps and CPM change which order fields appear, as worked out in the two
                // Display methods for the order resolution fields.
                return inspectraProfile.SpeedSignalUnit;
            }
            set
            {
                inspectraProfile.SpeedSignalUnit = value;
            }
        }

        public InspectraUnit LengthSignalUnit
        {
            // No descriptor for this property is added in GetProperties, so it never appears in
            // the grid.
            get
            {
                return inspectraProfile.LengthSignalUnit;
            }
            set
            {
                inspectraProfile.LengthSignalUnit = value;
            }
        }

        [LocalizedProperty("Inspectra.OrderResolution")]
        public double OrderResolution
        {
            get
            {
                // Listed only when DisplayOrderResolution returns true.
                return inspectraProfile.OrderResolution;
            }
            set
            {
                inspectraProfile.OrderResolution = value;
            }
        }

        [LocalizedProperty("Inspectra.OrderSamplesPerRevolution")]
        public double OrderSamplesPerRevolution
        {
            get
            {
                // Listed only when DisplayOrderSamplesPerRevolution returns true.
                return inspectraProfile.OrderSamplesPerRevolution;
            }
            set
            {
                inspectraProfile.OrderSamplesPerRevolution = value;
            }
        }

        [LocalizedProperty("Inspectra.OrderPulsesPerRevolution"),
         DefaultValue(1)]
        public int OrderPulsesPerRevolution
        {
            get
            {
                // Listed whenever the speed type is not SpeedSignal, even with order analysis off.
                return inspectraProfile.OrderPulsesPerRevolution;
            }
            set
            {
                inspectraProfile.OrderPulsesPerRevolution = value;
            }
        }

        [LocalizedProperty("Inspectra.OrderMode"),
         Editor(typeof(OrderModeEditorIoManager), typeof(UITypeEditor))]
        public InspectraOrderMode OrderMode
        {
            get
            {
                // Edited through OrderModeEditorIoManager, and omitted from the grid when the
                // wrapper was created as OPP_Loc_Spectrum.
                return inspectraProfile.OrderMode;
            }
            set
            {
                inspectraProfile.OrderMode = value;
            }
        }

        public double StartLength
        {
            get
            {
                // Like LengthSignalUnit, this forwards to the profile but is not added by
                // GetProperties, so it is not shown in the grid.
                return inspectraProfile.StartLength;
            }
            set
            {
                inspectraProfile.StartLength = value;
            }
        }

        #region ICustomTypeDescriptor INTERFACE
        /// <summary>
        /// Returns the class name of this instance of a component.
        /// </summary>
        public virtual string GetClassName()
        {
            // These interface members return the reflection defaults with noCustomTypeDesc = true,
            // avoiding recursion into this descriptor. Only GetProperties is customized.
            return TypeDescriptor.GetClassName(this, true);
        }

        /// <summary>
        /// Returns the collection of extended attributes for this instance of a component.
        /// </summary>
        public virtual AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        /// <summary>
        /// Returns the name for this instance of a component.
        /// </summary>
        public virtual string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        /// <summary>
        /// Returns a type converter for this instance of a component.
        /// </summary>
        public virtual TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        /// <summary>
        /// Returns the default event for this instance of a component.
        /// </summary>
        public virtual EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        /// <summary>
        /// Returns the default property for this instance of a component.
        /// </summary>
        public virtual PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        /// <summary>
        /// Returns an editor of the specified type for this instance of a component.
        /// </summary>
        /// <param name="editorBaseType">The base type of the requested editor.</param>
        public virtual object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        /// <summary>
        /// Returns the events for this instance of a component, filtered by the given attributes.
        /// </summary>
        /// <param name="attributes">The attributes used as a filter.</param>
        public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        /// <summary>
        /// Returns the events for this instance of a component.
        /// </summary>
        public virtual EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        /// <summary>
        /// Returns the object that contains the property described by the given property descriptor.
        /// </summary>
        /// <param name="pd">The property descriptor.</param>
        public virtual object GetPropertyOwner(PropertyDescriptor pd)
        {
            // Returning the wrapper means grid edits pass through this class's setters and their
            // side rules, such as the lock refreshes and band function swaps, rather than going to
            // the profile directly.
            return this;
        }
        #endregion
    }
}
