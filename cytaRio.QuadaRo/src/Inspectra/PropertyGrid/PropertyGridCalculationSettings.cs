/*
 * Exposes one SpectrumCalculationProperties object to a property grid by implementing
 * ICustomTypeDescriptor. The wrapper's properties read and write the wrapped object, and some
 * setters also trigger follow-up corrections such as coercing units or spectrum types.
 * GetProperties rebuilds the visible list on every call. It picks which properties appear from the
 * current speed, order, averaging and offline settings, and gives each one a converter, a lock
 * flag, a bold-value handler and a category rank. Static helpers turn an InspectraConfigProperty
 * value into this class's property name and then into localized display-name and category strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using cytaRio.QuadaRo.Properties;
using cytaRio.Shared.Inspectra;

namespace cytaRio.QuadaRo.Inspectra.PropertyGrid
{
	public class PropertyGridCalculationSettings : ICustomTypeDescriptor, INumberOfSamples
	{
		/// <summary>
		/// Properties must be assigned before the lock updates run, because each update reads
		/// Properties to derive its flag; this gives the first GetProperties call consistent lock
		/// state.
		/// </summary>
		public PropertyGridCalculationSettings(SpectrumCalculationProperties spectrumCalculationProperties, bool bOfflineUse)
		{
			Properties = spectrumCalculationProperties;
			this.bOfflineUse = bOfflineUse;
			UpdateLockNumberOfAveragesLock();
			UpdateSpectrumTypeLock();
			UpdateSensorUnitLock();
			UpdateAverageSignalsLock();
		}

		/// <summary>
		/// Answers true for the fixed set of config properties this grid can present; General and
		/// any other value give false.
		/// </summary>
		public static bool IsPropertySupported(InspectraConfigProperty configDisplayType)
		{
			switch (configDisplayType)
			{
				case InspectraConfigProperty.SensorType:
				case InspectraConfigProperty.SensorUnit:
				case InspectraConfigProperty.SpectrumType:
				case InspectraConfigProperty.MultiplicationFactor:
				case InspectraConfigProperty.SpectrumUnit:
				case InspectraConfigProperty.SpeedType:
				case InspectraConfigProperty.SpeedSignalUnit:
				case InspectraConfigProperty.OrderEnable:
				case InspectraConfigProperty.OrderMode:
				case InspectraConfigProperty.OrderResolution:
				case InspectraConfigProperty.OrderSamplesPerRevolution:
				case InspectraConfigProperty.OrderPulsesPerRevolution:
				case InspectraConfigProperty.NumberOfSamples:
				case InspectraConfigProperty.NumberOfLines:
				case InspectraConfigProperty.OverlapPercentage:
				case InspectraConfigProperty.SuppressDC:
				case InspectraConfigProperty.RemoveLinearTrend:
				case InspectraConfigProperty.WindowType:
				case InspectraConfigProperty.Normalized:
				case InspectraConfigProperty.SpectrumMethod:
				case InspectraConfigProperty.AveragingType:
				case InspectraConfigProperty.NumberOfAverages:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Maps a config property to the name of the matching property on this class, or an empty
		/// string for General and unknown values. bInspectra chooses between paired properties that
		/// share storage but use different editors, for example SpeedType versus
		/// SpeedTypeInspectra.
		/// </summary>
		public static string GetNameOfProperty(InspectraConfigProperty configDisplayType, bool bInspectra)
		{
			switch (configDisplayType)
			{
				case InspectraConfigProperty.General:
					return string.Empty;
				case InspectraConfigProperty.SensorType:
					return nameof(SensorType);
				case InspectraConfigProperty.SensorUnit:
					return nameof(SensorUnit);
				case InspectraConfigProperty.SpectrumType:
					return nameof(SpectrumType);
				case InspectraConfigProperty.MultiplicationFactor:
					return nameof(MultiplicationFactor);
				case InspectraConfigProperty.SpectrumUnit:
					return nameof(SpectrumUnit);
				case InspectraConfigProperty.SpeedType:
					return bInspectra ? nameof(SpeedTypeInspectra) : nameof(SpeedType);
				case InspectraConfigProperty.SpeedSignalUnit:
					return nameof(SpeedSignalUnit);
				case InspectraConfigProperty.OrderEnable:
					return nameof(OrderEnable);
				case InspectraConfigProperty.OrderMode:
					return bInspectra ? nameof(OrderModeInspectra) : nameof(OrderMode);
				case InspectraConfigProperty.OrderResolution:
					return nameof(OrderResolution);
				case InspectraConfigProperty.OrderSamplesPerRevolution:
					return nameof(OrderSamplesPerRevolution);
				case InspectraConfigProperty.OrderPulsesPerRevolution:
					return nameof(OrderPulsesPerRevolution);
				case InspectraConfigProperty.NumberOfSamples:
					return nameof(NumberOfSamples);
				case InspectraConfigProperty.NumberOfLines:
					return nameof(NumberOfLines);
				case InspectraConfigProperty.OverlapPercentage:
					return nameof(OverlapPercentage);
				case InspectraConfigProperty.SuppressDC:
					return nameof(SuppressDC);
				case InspectraConfigProperty.RemoveLinearTrend:
					return nameof(RemoveLinearTrend);
				case InspectraConfigProperty.WindowType:
					return nameof(WindowType);
				case InspectraConfigProperty.Normalized:
					return nameof(Normalized);
				case InspectraConfigProperty.SpectrumMethod:
					return nameof(SpectrumMethod);
				case InspectraConfigProperty.AveragingType:
					return nameof(AveragingType);
				case InspectraConfigProperty.NumberOfAverages:
					return nameof(NumberOfAverages);
			}
			return string.Empty;
		}

		/// <summary>
		/// Resolves a localized label through reflection. For example, SpectrumType maps to the
		/// SpectrumType property, whose LocalizedProperty base name "InspectraSpectrumType"
		/// produces the resource key "InspectraSpectrumType.DisplayName". An empty string comes
		/// back when no property or attribute is found; ResourceManager.GetString gives null when
		/// the key is missing.
		/// </summary>
		public static string GetDisplayNameOfProperty(InspectraConfigProperty configDisplayType, bool bInspectra)
		{
			string propName = GetNameOfProperty(configDisplayType, bInspectra);
			var propInfo = typeof(PropertyGridCalculationSettings).GetProperty(propName);
			if (propInfo != null)
			{
				if (Attribute.GetCustomAttribute(propInfo, typeof(LocalizedPropertyAttribute))
				    is LocalizedPropertyAttribute localizedPropertyAttribute)
				{
					string resourceKey = $"{localizedPropertyAttribute.BaseName}.DisplayName";
					return Resources.ResourceManager.GetString(resourceKey);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Same lookup chain as GetDisplayNameOfProperty, but it builds the
		/// "&lt;BaseName&gt;.Category" resource key, so related settings can be grouped under the
		/// same localized heading.
		/// </summary>
		public static string GetCategoryOfProperty(InspectraConfigProperty configDisplayType, bool bInspectra)
		{
			string propName = GetNameOfProperty(configDisplayType, bInspectra);
			var propInfo = typeof(PropertyGridCalculationSettings).GetProperty(propName);
			if (propInfo != null)
			{
				if (Attribute.GetCustomAttribute(propInfo, typeof(LocalizedPropertyAttribute))
				    is LocalizedPropertyAttribute localizedPropertyAttribute)
				{
					string resourceKey = $"{localizedPropertyAttribute.BaseName}.Category";
					return Resources.ResourceManager.GetString(resourceKey);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Chooses which editor variant GetProperties shows for speed type, order mode and number
		/// of samples; each pair reads and writes the same underlying value.
		/// </summary>
		public bool InspectraUse { get; set; }

		/// <summary>
		/// Every wrapped property getter and setter dereferences this without a null check, so it
		/// must be set before the grid reads values; only the lock and allowed-value helpers
		/// tolerate null.
		/// </summary>
		public SpectrumCalculationProperties Properties { get; set; }

		/// <summary>
		/// Passed as the lock argument for the NumberOfAverages descriptor; recomputed whenever
		/// AveragingType changes.
		/// </summary>
		public bool LockNumberOfAverages { get; set; }

		private bool lockSpectrumType;
		private bool lockSensorUnit;
		private bool lockAverageSignals;

		/// <summary>
		/// When true, GetProperties leaves out RMSMethod, EvaluationAveragingType, AverageSignals
		/// and ExpressionTimebase.
		/// </summary>
		private readonly bool bOfflineUse;

		/// <summary>
		/// Call after the wrapped profile is changed by code outside the grid, so the next
		/// GetProperties call builds descriptors from fresh locks; it refreshes three locks but not
		/// lockAverageSignals.
		/// </summary>
		public void ProfileUpdatedOutsidePropertyGrid()
		{
			UpdateLockNumberOfAveragesLock();
			UpdateSpectrumTypeLock();
			UpdateSensorUnitLock();
		}

		private void UpdateLockNumberOfAveragesLock()
		{
			// Averages are locked only when averaging is switched off; with no wrapped object the
			// lock is cleared.
			if (Properties != null)
			{
				if (Properties.AveragingType == InspectraAveragingType.None)
				{
					LockNumberOfAverages = true;
				}
				else
				{
					LockNumberOfAverages = false;
				}
			}
			else
			{
				LockNumberOfAverages = false;
			}
		}

		private void UpdateSpectrumTypeLock()
		{
			// With no wrapped object the previous flag value is kept as it is.
			if (Properties == null)
			{
				return;
			}
			lockSpectrumType = false;
		}

		public void UpdateSensorUnitLock()
		{
			if (Properties == null)
			{
				return;
			}
			lockSensorUnit = false;
		}

		public void UpdateAverageSignalsLock()
		{
			if (Properties != null)
			{
				// Locked whenever any evaluation averaging mode other than None is chosen; when
				// Properties is null the flag keeps its previous value.
				lockAverageSignals = Properties.EvaluationAveragingType != InspectraEvaluationAveragingType.None;
			}
		}

		/*Spectrum type allowed options*/
		private List<object> GetAllowedSpectrumTypeEnumValues()
		{
			// Delegates to the static rules on SpectrumCalculationProperties using the current
			// sensor unit and type; an empty list is returned while nothing is wrapped.
			if (Properties != null)
			{
				return SpectrumCalculationProperties.GetAllowedSpectrumTypeEnumValues(SensorUnit, SensorType);
			}
			return new List<object>();
		}
		/*Spectrum unit allowed options*/
		private List<InspectraUnit> GetAllowedSpectrumUnitEnumValues()
		{
			if (Properties != null)
			{
				// The allowed spectrum units depend on four current settings, so this list must be
				// rebuilt after any of them changes, which GetProperties does on each call.
				return SpectrumCalculationProperties.GetAllowedSpectrumUnitEnumValues(SensorUnit, SensorType, SpectrumType, SpectrumMethod);
			}
			return new List<InspectraUnit>();
		}
		/*Sensor unit allowed options*/
		private List<InspectraUnit> GetAllowedSensorUnitEnumValues()
		{
			if (Properties != null)
			{
				// Depends on the current SpectrumType, so UpdateSensorUnits sees the spectrum type
				// as it was before UpdateSpectrumType adjusts it.
				return SpectrumCalculationProperties.GetAllowedSensorUnitEnumValues(SensorType, SpectrumType);
			}
			return new List<InspectraUnit>();
		}
		/*Speed signal unit allowed options*/
		private static List<object> GetAllowedSpeedSignalUnitEnumValues()
		{
			// Fixed list used as the dropdown for SpeedSignalUnit; it does not depend on other
			// settings, which is why the method is static.
			return new List<object>
			{
				InspectraUnit.RPM, //angular frequency [rpm]
				InspectraUnit.RPS, //angular frequency [rad/s]
				InspectraUnit.Hz, //angular frequency [Hz]
				InspectraUnit.OneOverMinute,//this actually is not displayed but must also exist
				InspectraUnit.KMPH,
				InspectraUnit.MS,
				InspectraUnit.Numerical //Revolutions per degree [rev/°]
			};
		}

		/*Update Sensor unit if enum is not allowed */
		protected void UpdateSensorUnits()
		{
			// Only enum-valued sensor units are checked; a free-text unit is left untouched. An
			// enum value missing from the allowed list is replaced by the first allowed unit, and
			// an empty StringValue is assigned when the allowed list is empty.
			if (SensorUnit.IsEnumValue)
			{
				var allowedSensorUnitValues = GetAllowedSensorUnitEnumValues();
				if (!allowedSensorUnitValues.Contains(SensorUnit.EnumValue))
				{
					//update
					if (allowedSensorUnitValues.Count > 0)
					{
						SensorUnit.EnumValue = allowedSensorUnitValues[0];
					}
					else
					{
						SensorUnit.StringValue = "";
					}
				}
			}
		}

		/*Update Spectrum type if invalid combination*/
		protected void UpdateSpectrumType()
		{
			// Forces a spectrum type that fits the sensor type. Acceleration with Custom,
			// AbsoluteSpectrum or Spectrum becomes PowerSpectralDensity. Any other sensor with an
			// RMS, roughness or PSD type falls back to its own default: Velocity to Spectrum,
			// Displacement to AbsoluteSpectrum, anything else to Custom. These defaults match the
			// values IsBoldSpectrumType treats as not bold.
			if (SensorType == InspectraSensorType.Acceleration)
			{
				if (SpectrumType == InspectraSpectrumType.Custom ||
				    SpectrumType == InspectraSpectrumType.AbsoluteSpectrum ||
				    SpectrumType == InspectraSpectrumType.Spectrum)
				{
					SpectrumType = InspectraSpectrumType.PowerSpectralDensity;
				}
			}
			else
			{
				if (SpectrumType == InspectraSpectrumType.RMSValueSpectrum ||
				    SpectrumType == InspectraSpectrumType.RoughnessSpectrum ||
				    SpectrumType == InspectraSpectrumType.RoughnessGradient ||
				    SpectrumType == InspectraSpectrumType.RoughnessSection ||
				    SpectrumType == InspectraSpectrumType.PowerSpectralDensity)
				{
					if (SensorType == InspectraSensorType.Velocity)
					{
						SpectrumType = InspectraSpectrumType.Spectrum;
					}
					else if (SensorType == InspectraSensorType.Displacement)
					{
						SpectrumType = InspectraSpectrumType.AbsoluteSpectrum;
					}
					else
					{
						SpectrumType = InspectraSpectrumType.Custom;
					}
				}
			}
		}

		/// <summary>
		/// Parameterless overload that the grid may call; it forwards to the filtered builder with
		/// no attribute filter.
		/// </summary>
		public virtual PropertyDescriptorCollection GetProperties()
		{
			return GetProperties(null);
		}

		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			// Passing true for the last argument skips this class's own ICustomTypeDescriptor
			// implementation; without it, the lookup would call back into GetProperties and
			// recurse endlessly.
			var result = TypeDescriptor.GetProperties(this, attributes, true);
			// Only descriptors added explicitly below reach the grid, in the order they are added;
			// the category rank passed to MoveCategoryUp steps down from 8 to 1 through the
			// method, one value per group of related settings.
			PropertyDescriptorCollection returnCol = new PropertyDescriptorCollection(null);

			//SensorType
			PropertyDescriptor sensorTypePropDesc = result["SensorType"];
			EnumConverterShared sensorTypeConverter = new EnumConverterShared(typeof(InspectraSensorType));
			LocalizedPropertyDescriptor sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(sensorTypePropDesc, false, sensorTypeConverter);
			// Bold is reported whenever the sensor type is not Acceleration, which is the declared
			// default.
			sensorTypeLocalizedDescriptor.ChangeShouldBeBoldInPropertyGridHandler(IsBoldSensorType);
			sensorTypeLocalizedDescriptor.MoveCategoryUp(8);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			//SensorUnit
			PropertyDescriptor sensorUnitPropDesc = result["SensorUnit"];
			EnumOrStringConverterShared<InspectraUnit> sensorUnitConverter = new EnumOrStringConverterShared<InspectraUnit>();
			// The sensor unit dropdown is filtered by the current sensor and spectrum type; the
			// collection is marked non-exclusive, while the spectrum unit list further down is
			// marked exclusive.
			sensorUnitConverter.ChangeStandardValueCollection(GetAllowedSensorUnitEnumValues());
			sensorUnitConverter.ChangeStandardValueCollectionExclusive(false);
			sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(sensorUnitPropDesc, lockSensorUnit, sensorUnitConverter);
			sensorTypeLocalizedDescriptor.ChangeShouldBeBoldInPropertyGridHandler(IsBoldSensorUnit);
			sensorTypeLocalizedDescriptor.MoveCategoryUp(8);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			//SpectrumType
			PropertyDescriptor spectrumTypePropDesc = result["SpectrumType"];
			
			EnumConverterShared spectrumTypeConverter =
				new EnumConverterShared(typeof(InspectraSpectrumType));
			spectrumTypeConverter.ChangeStandardValueCollection(GetAllowedSpectrumTypeEnumValues());
			sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(spectrumTypePropDesc, lockSpectrumType, spectrumTypeConverter);
			sensorTypeLocalizedDescriptor.ChangeShouldBeBoldInPropertyGridHandler(IsBoldSpectrumType);
			sensorTypeLocalizedDescriptor.MoveCategoryUp(7);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			//Multiplication Factor
			PropertyDescriptor multFactorPropDesc = result["MultiplicationFactor"];
			CustomDoubleConverter multFactorConverter = new CustomDoubleConverter();
			multFactorConverter.ForbidNegative = true;
			multFactorConverter.ForbidZero = true;
			sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(multFactorPropDesc, false, multFactorConverter);
			// Bold when a non-unit factor is combined with at least one free-text unit; for
			// example, factor 2 with a string sensor unit is bold, while factor 2 with two enum
			// units is left to other logic.
			sensorTypeLocalizedDescriptor.ChangeShouldBeBoldInPropertyGridHandler(delegate(object obj)
			{
				return MultiplicationFactor != 1 && (SensorUnit.IsStringValue || SpectrumUnit.IsStringValue);
			});
			sensorTypeLocalizedDescriptor.MoveCategoryUp(7);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			//SpectrumUnit
			PropertyDescriptor spectrumUnitPropDesc = result["SpectrumUnit"];
			EnumOrStringConverterShared<InspectraUnit> spectrumUnitConverter =
				new EnumOrStringConverterShared<InspectraUnit>();

			// SensorUnit.IsStringValue fills the lock argument, so a free-text sensor unit locks
			// the spectrum unit entry.
			sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(spectrumUnitPropDesc, SensorUnit.IsStringValue,spectrumUnitConverter);
			sensorTypeLocalizedDescriptor.ChangeShouldBeBoldInPropertyGridHandler(IsBoldSpectrumUnit);
			spectrumUnitConverter.ChangeStandardValueCollectionExclusive(true);
			spectrumUnitConverter.ChangeStandardValueCollection(GetAllowedSpectrumUnitEnumValues());
			sensorTypeLocalizedDescriptor.MoveCategoryUp(7);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			//SpeedType
			PropertyDescriptor speedProp = result[InspectraUse ? "SpeedTypeInspectra" : "SpeedType"];
			EnumConverterShared speedConverter = new EnumConverterShared(typeof(InspectraSpeedType));
			sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(speedProp, false, speedConverter);
			sensorTypeLocalizedDescriptor.ChangeShouldBeBoldInPropertyGridHandler(IsBoldSpeedType);
			sensorTypeLocalizedDescriptor.MoveCategoryUp(6);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			// The speed signal unit is offered only when there is no speed input, as decided by
			// DisplaySpeedSignalUnit.
			if (DisplaySpeedSignalUnit())
			{
				//SpeedSignalUnit
				PropertyDescriptor speedSignalUnitPropDesc = result["SpeedSignalUnit"];
				EnumConverterShared speedSignalUnitConverter =
					new EnumConverterShared(typeof(InspectraUnit));

				sensorTypeLocalizedDescriptor =
					new LocalizedPropertyDescriptor(speedSignalUnitPropDesc, false, speedSignalUnitConverter);
				speedSignalUnitConverter.ChangeStandardValueCollection(GetAllowedSpeedSignalUnitEnumValues());
				sensorTypeLocalizedDescriptor.ChangeShouldBeBoldInPropertyGridHandler(IsBoldSpeedSignalUnit);
				sensorTypeLocalizedDescriptor.MoveCategoryUp(6);
				returnCol.Add(sensorTypeLocalizedDescriptor);
			}
			PropertyDescriptor orderEnablePropDesc = result["OrderEnable"];
			sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(orderEnablePropDesc, false);
			sensorTypeLocalizedDescriptor.ChangeShouldBeBoldInPropertyGridHandler(IsBoldOrderEnable);
			sensorTypeLocalizedDescriptor.MoveCategoryUp(5);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			PropertyDescriptor orderModeProp = result[InspectraUse ? "OrderModeInspectra" : "OrderMode"];
			EnumConverterShared orderModeConverter = new EnumConverterShared(typeof(InspectraOrderMode));
			sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(orderModeProp, false, orderModeConverter);
			sensorTypeLocalizedDescriptor.ChangeShouldBeBoldInPropertyGridHandler(IsBoldOrderMode);
			sensorTypeLocalizedDescriptor.MoveCategoryUp(5);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			// Each of the three order entries is added only when its visibility rule in the
			// Visibility logic region passes, so the grid layout follows OrderMode, SpeedType and
			// SpeedSignalUnit.
			if (DisplayOrderResolution())
			{
				PropertyDescriptor orderResolutionProp = result["OrderResolution"];
				FormattedDoubleConverter orderResolutionConverter = new FormattedDoubleConverter("g10");
				sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(orderResolutionProp, false, orderResolutionConverter);
				sensorTypeLocalizedDescriptor.ChangeShouldBeBoldInPropertyGridHandler(delegate(object obj)
				{
					return false;
				});
				sensorTypeLocalizedDescriptor.MoveCategoryUp(5);
				returnCol.Add(sensorTypeLocalizedDescriptor);
			}

			if (DisplayOrderSamplesPerRevolution())
			{
				PropertyDescriptor orderSamplesPerRevProp = result["OrderSamplesPerRevolution"];
				FormattedDoubleConverter orderSamplesPerRevConverter = new FormattedDoubleConverter("g10");
				sensorTypeLocalizedDescriptor =
					new LocalizedPropertyDescriptor(orderSamplesPerRevProp, false, orderSamplesPerRevConverter);
				sensorTypeLocalizedDescriptor.ChangeShouldBeBoldInPropertyGridHandler(IsBoldOrderSamplesPerRevolution);
				sensorTypeLocalizedDescriptor.MoveCategoryUp(5);
				returnCol.Add(sensorTypeLocalizedDescriptor);
			}

			if (DisplayOrderPulsesPerRevolution())
			{
				PropertyDescriptor orderPulsesPropDesc = result["OrderPulsesPerRevolution"];
				sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(orderPulsesPropDesc, false);
				sensorTypeLocalizedDescriptor.ChangeShouldBeBoldInPropertyGridHandler(IsBoldOrderPulsesPerRevolution);
				sensorTypeLocalizedDescriptor.MoveCategoryUp(5);
				returnCol.Add(sensorTypeLocalizedDescriptor);
			}

			//Number of samples
			var numberOfSamplesConverter = new NumberOfSamplesIntegerDropdownConverter(true);
			// Both names read and write Properties.NumberOfSamples; they differ only in the
			// UITypeEditor attached to them.
			string numberOfSamplesPropertyName = InspectraUse ? "NumberOfSamplesInspectra" : "NumberOfSamples";
			PropertyDescriptor numberOfSamplesPropDesc = result[numberOfSamplesPropertyName];

			sensorTypeLocalizedDescriptor =
				new LocalizedPropertyDescriptor(numberOfSamplesPropDesc, false, numberOfSamplesConverter);
			sensorTypeLocalizedDescriptor.ChangeShouldBeBoldInPropertyGridHandler(delegate(object obj)
			{
				return false;
			});
			sensorTypeLocalizedDescriptor.MoveCategoryUp(4);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			//Number of lines
			var numberOfLinesConverter = new IntegerDropdownConverter(new int[]
			{
				(int)(NumberOfSamples / 2), (int)(NumberOfSamples / 2.56)
			});
			// The line dropdown offers two values computed from the current sample count. For
			// example, 1024 samples gives (int)(1024 / 2) = 512 and (int)(1024 / 2.56) = 400; the
			// list is computed once here, so it follows NumberOfSamples only after the grid asks
			// for properties again.
			PropertyDescriptor numberOfLinesPropDesc = result["NumberOfLines"];
			sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(numberOfLinesPropDesc, false, numberOfLinesConverter);
			sensorTypeLocalizedDescriptor.ChangeShouldBeBoldInPropertyGridHandler(IsBoldNumberOfLines);
			sensorTypeLocalizedDescriptor.MoveCategoryUp(4);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			//Percentage of overlap
			PropertyDescriptor overlapPercentagePropDesc = result["OverlapPercentage"];
			sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(overlapPercentagePropDesc, false, new DoublePercentageTypeConverter());
			sensorTypeLocalizedDescriptor.MoveCategoryUp(4);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			//Suppress DC:
			PropertyDescriptor suppressDCPropDesc = result["SuppressDC"];
			sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(suppressDCPropDesc, false);
			sensorTypeLocalizedDescriptor.MoveCategoryUp(3);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			//Remove linear trend:
			PropertyDescriptor removeLinearTrendPropDesc = result["RemoveLinearTrend"];
			sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(removeLinearTrendPropDesc, false);
			sensorTypeLocalizedDescriptor.MoveCategoryUp(3);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			//Window type:
			PropertyDescriptor windowPropDesc = result["WindowType"];
			EnumConverterShared windowConverter = new EnumConverterShared(typeof(InspectraWindow));
			sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(windowPropDesc, false, windowConverter);
			sensorTypeLocalizedDescriptor.MoveCategoryUp(3);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			//Normalized
			PropertyDescriptor normalizedPropDesc = result["Normalized"];
			sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(normalizedPropDesc, false);
			sensorTypeLocalizedDescriptor.MoveCategoryUp(3);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			PropertyDescriptor spectrumMethodPropDesc = result["SpectrumMethod"];
			sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(spectrumMethodPropDesc, false);
			sensorTypeLocalizedDescriptor.MoveCategoryUp(3);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			// hide for offline use
			if (!bOfflineUse)
			{
				PropertyDescriptor rmsMethodPropDesc = result["RMSMethod"];
				sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(rmsMethodPropDesc, false);
				sensorTypeLocalizedDescriptor.MoveCategoryUp(3);
				returnCol.Add(sensorTypeLocalizedDescriptor);
			}

			//Averaging type:
			PropertyDescriptor averagingTypePropDesc = result["AveragingType"];
			sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(averagingTypePropDesc, false);
			sensorTypeLocalizedDescriptor.MoveCategoryUp(2);
			returnCol.Add(sensorTypeLocalizedDescriptor);

			//Number of averages:
			if (AveragingType != InspectraAveragingType.None)
			{
				NumberOfAveragesIntegerDropdownConverter pagingConverter = new NumberOfAveragesIntegerDropdownConverter();
				PropertyDescriptor numberOfAveragesPropDesc = result["NumberOfAverages"];
				sensorTypeLocalizedDescriptor =
					new LocalizedPropertyDescriptor(numberOfAveragesPropDesc, LockNumberOfAverages, pagingConverter);
				sensorTypeLocalizedDescriptor.MoveCategoryUp(2);
				returnCol.Add(sensorTypeLocalizedDescriptor);
			}

			// hide for offline use
			if (!bOfflineUse)
			{
				//Evaluation Averaging type:
				PropertyDescriptor evalAveragingTypePropDesc = result["EvaluationAveragingType"];
				sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(evalAveragingTypePropDesc, false);
				sensorTypeLocalizedDescriptor.MoveCategoryUp(1);
				returnCol.Add(sensorTypeLocalizedDescriptor);

				//Average signals:
				PropertyDescriptor averageSignalsPropDesc = result["AverageSignals"];
				// lockAverageSignals fills the lock argument, so this entry is locked whenever an
				// evaluation averaging mode other than None is chosen.
				sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(averageSignalsPropDesc, lockAverageSignals);
				sensorTypeLocalizedDescriptor.MoveCategoryUp(1);
				returnCol.Add(sensorTypeLocalizedDescriptor);

				//ExpressionTimebase
				PropertyDescriptor expressionTimebasePropDesc = result["ExpressionTimebase"];
				sensorTypeLocalizedDescriptor = new LocalizedPropertyDescriptor(expressionTimebasePropDesc, false);
				sensorTypeLocalizedDescriptor.MoveCategoryUp(1);
				returnCol.Add(sensorTypeLocalizedDescriptor);
			}

			return returnCol;
		}
		
		#region Visibility logic

		/*OrderResolution, OrderSamplesPerRevolution, OrderPulsesPerRevolution*/
		public bool DisplayOrderResolution()
		{
			// FFT mode always shows the resolution. Otherwise it is shown only without a speed
			// input and when the unit is not Hz or RPS. For example, a mode other than FFT with
			// NoInput and RPM shows it, with Hz hides it, and with KMPH shows it; any real speed
			// input outside FFT hides it.
			if (OrderMode == InspectraOrderMode.FFT)
			{
				return true;
			}

			if (SpeedType == InspectraSpeedType.NoInput)
			{
				if (SpeedSignalUnit == InspectraUnit.RPM)
				{
					return true;
				}
				if (SpeedSignalUnit == InspectraUnit.Hz ||
				    SpeedSignalUnit == InspectraUnit.RPS)
				{
					return false;
				}
				return true; //Others:
			}
			return false;
		}


		public bool DisplayOrderSamplesPerRevolution()
		{
			// Shown only in Order mode. There it needs either a speed input or a manual speed
			// given in Hz, RPS or RPM; for example, Order mode with NoInput and KMPH hides it.
			if (OrderMode != InspectraOrderMode.Order)
			{
				return false;
			}

			if (OrderMode == InspectraOrderMode.Order && 
				(SpeedType != InspectraSpeedType.NoInput ||
				 SpeedSignalUnit == InspectraUnit.Hz || 
				 SpeedSignalUnit == InspectraUnit.RPS || 
				 SpeedSignalUnit == InspectraUnit.RPM)
				)
			{
				return true;
			}
                
			return false;
		}

		public bool DisplayOrderPulsesPerRevolution()
		{
			// In Order mode, pulses per revolution are only meaningful when a speed input exists.
			if (OrderMode != InspectraOrderMode.Order)
			{
				return false;
			}
			return SpeedType != InspectraSpeedType.NoInput; //Hide for Manual Speed only
		}

		public bool DisplaySpeedSignalUnit()
		{
			// The manual speed unit is needed only when there is no speed input signal.
			if (SpeedType != InspectraSpeedType.NoInput)
			{
				return false;
			}
			return true;
		}

		#endregion
		
		#region Properties

		//value -> which should be displayed in BOLD. return true -> display in BOLD
		public bool IsBoldSensorUnit(object obj)
		{
			// Bold is cleared only for an enum unit equal to Unknown; any free-text unit or known
			// enum unit is bold.
			if (Properties == null)
			{
				return true; //bad case all are valid, is not important.
			}
			if (SensorUnit.IsEnumValue && SensorUnit.EnumValue == InspectraUnit.Unknown)
			{
				return false;
			}
			return true;
		}

		public bool IsBoldSpectrumUnit(object obj)
		{
			if (Properties == null)
			{
				return true; //bad case all are valid, is not important.
			}

			// A factor of exactly 1 returns not-bold immediately, so every branch after this one
			// runs only with a factor other than 1.
			if (MultiplicationFactor ==1)// MultiplicationFactor 1
			{
				return false;
			}
			if (SensorUnit.IsEnumValue && MultiplicationFactor != 1 && SpectrumUnit.IsStringValue) //Enum -> String
			{
				return true;
			}
			if (SensorUnit.IsStringValue && MultiplicationFactor == 1)// String -> Enum
			{
				return false;
			}
			if (SensorUnit.IsStringValue && MultiplicationFactor != 1)// String -> String
			{
				return true;
			}
			if (SpectrumUnit.IsStringValue)//unknown unhandled bad case
			{
				return false;
			}
			//Enum -> Enum
			bool isInvalid;
			// Both units are enums here. The result is bold only when the out flag from
			// CalculateMultiplicationFactor is set and its returned factor differs from 1; in
			// every other case the entry stays normal weight.
			bool retval = (1 != SpectrumCalculationProperties.CalculateMultiplicationFactor(SensorUnit.EnumValue,
				SpectrumUnit.EnumValue, out  isInvalid));
			if (isInvalid)
			{
				return retval;
			}
			return false;
		}

		public bool IsBoldSensorType(object obj)
		{
			// Acceleration is the declared default sensor type, so any other choice is bold.
			return SensorType != InspectraSensorType.Acceleration;
		}

		public bool IsBoldSpectrumType(object obj)
		{
			// Bold whenever the spectrum type differs from the default that UpdateSpectrumType
			// assigns for the current sensor type.
			if (SensorType == InspectraSensorType.Acceleration)
				return !(SpectrumType == InspectraSpectrumType.PowerSpectralDensity);
			if (InspectraSensorType.Velocity == SensorType)
				return SpectrumType != InspectraSpectrumType.Spectrum;
			if (InspectraSensorType.Displacement == SensorType)
				return !(SpectrumType == InspectraSpectrumType.AbsoluteSpectrum);
			return !(SpectrumType == InspectraSpectrumType.Custom);
		}

		public bool IsBoldOrderEnable(object obj)
		{
			return OrderEnable;
		}

		public bool IsBoldOrderMode(object obj)
		{
			return false;
		}

		public bool IsBoldSpeedType(object obj)
		{
			// Manual speed, NoInput, counts as the default, so any real speed input is bold.
			return SpeedType != InspectraSpeedType.NoInput;
		}

		public bool IsBoldSpeedSignalUnit(object obj)
		{
			// RPM is treated as the default manual speed unit.
			return SpeedSignalUnit != InspectraUnit.RPM;
		}

		public bool IsBoldOrderSamplesPerRevolution(object obj)
		{
			return false;
		}

		public bool IsBoldOrderPulsesPerRevolution(object obj)
		{
			// One pulse per revolution is the non-bold default.
			return OrderPulsesPerRevolution != 1;
		}

		public bool IsBoldNumberOfLines(object obj)
		{
			return false;
		}

		#endregion

		#region basic visible user options

		[LocalizedProperty("InspectraSensorType")]
		[TypeConverter(typeof(EnumConverterShared))]
		[DefaultValue(InspectraSensorType.Acceleration)]
		public InspectraSensorType SensorType
		{
			// The getters in this region read the wrapped object directly, so changes made outside
			// the grid show up on the next read.
			get => Properties.SensorType;
			// The order of steps matters: the locks are refreshed, an invalid enum sensor unit is
			// replaced using the old spectrum type, the spectrum type is then coerced for the new
			// sensor, and finally the wrapped object recomputes spectrum units from the result.
			set
			{
				Properties.SensorType = value;
				UpdateSpectrumTypeLock();
				UpdateSensorUnitLock();
				UpdateSensorUnits();
				UpdateSpectrumType();
				Properties.UpdateSpectrumUnits();
			}
		}


		[LocalizedProperty("IncycleSensorUnit")]
		[TypeConverter(typeof(EnumOrStringConverterShared<InspectraUnit>))]
		public EnumOrString<InspectraUnit> SensorUnit
		{
			get => Properties.SensorUnit;
			set
			{
				// A new sensor unit changes which spectrum units are valid, so the wrapped object
				// recomputes them straight after the assignment.
				Properties.SensorUnit = value;
				Properties.UpdateSpectrumUnits();
			}
		}
		
		[LocalizedProperty("InspectraSpectrumType")]
		public InspectraSpectrumType SpectrumType
		{
			get => Properties.SpectrumType;
			set
			{
				Properties.SpectrumType = value;
				Properties.UpdateSpectrumUnits();
			}
		}


		[LocalizedProperty("InspectraSpectrumUnit")]
		[TypeConverter(typeof(EnumOrStringConverterShared<InspectraUnit>))]
		public EnumOrString<InspectraUnit> SpectrumUnit
		{
			get => Properties.SpectrumUnit;
			set
			{
				// Choosing a spectrum unit directly recomputes the factor, while changing the
				// factor recomputes the units; each setter triggers the update for the other side.
				Properties.SpectrumUnit = value;
				Properties.UpdateMultiplicationFactor();
			}
		}

		[LocalizedProperty("InspectraMultiplicationFactor")]
		public double MultiplicationFactor
		{
			get => Properties.MultiplicationFactor;
			set
			{
				Properties.MultiplicationFactor = value;
				Properties.UpdateSpectrumUnits();
			}
		}

		[LocalizedProperty("InspectraNumberOfLines")]
		public int NumberOfLines
		{
			get => Properties.NumberOfLines;
			set => Properties.NumberOfLines = value;
		}


		[LocalizedProperty("InspectraNumberOfSamples")]
		[Editor(typeof(NumberOfSamplesEditor_Limited), typeof(System.Drawing.Design.UITypeEditor))]
		public int NumberOfSamples
		{
			get => Properties.NumberOfSamples;
			set => Properties.NumberOfSamples = value;
		}
		/// <summary>
		/// Shares the resource base name and storage with NumberOfSamples, so both show the same
		/// label; only the attached editor differs.
		/// </summary>
		[LocalizedProperty("InspectraNumberOfSamples")]
		[Editor(typeof(NumberOfSamplesEditor_All), typeof(System.Drawing.Design.UITypeEditor))]
		public int NumberOfSamplesInspectra
		{
			get => Properties.NumberOfSamples;
			set => Properties.NumberOfSamples = value;
		}


		[DefaultValue(0.0)]
		[LocalizedProperty("InspectraOverlapPercentage")]
		public double OverlapPercentage
		{
			get => Properties.OverlapPercentage;
			set => Properties.OverlapPercentage = value;
		}


		[LocalizedProperty("InspectraRemoveLinearTrend")]
		[DefaultValue(false)]
		public bool RemoveLinearTrend
		{
			get => Properties.RemoveLinearTrend;
			set => Properties.RemoveLinearTrend = value;
		}

		[LocalizedProperty("InspectraSuppressDC")]
		[DefaultValue(false)]
		public bool SuppressDC
		{
			get => Properties.SuppressDC;
			set => Properties.SuppressDC = value;
		}

		[LocalizedProperty("InspectraWindowType")]
		[TypeConverter(typeof(EnumConverterShared))]
		[DefaultValue(InspectraWindow.Hanning)]
		public InspectraWindow WindowType
		{
			get => Properties.WindowType;
			set => Properties.WindowType = value;
		}

		[LocalizedProperty("InspectraSpectrumMethod")]
		[TypeConverter(typeof(EnumConverterShared))]
		[DefaultValue(InspectraSpectrumMethod.ZeroCrossing)]
		public InspectraSpectrumMethod SpectrumMethod
		{
			get => Properties.SpectrumMethod;
			set => Properties.SpectrumMethod = value;
		}

		[LocalizedProperty("InspectraRMSMethod")]
		[TypeConverter(typeof(EnumConverterShared))]
		[DefaultValue(InspectraRMSMethod.Calc)]
		public InspectraRMSMethod RMSMethod
		{
			get => Properties.RMSMethod;
			set => Properties.RMSMethod = value;
		}

		[LocalizedProperty("InspectraNormalized")]
		[DefaultValue(false)]
		public bool Normalized
		{
			get => Properties.Normalized;
			set => Properties.Normalized = value;
		}

		#endregion

		#region advanced visible user options

		[LocalizedProperty("InspectraAveragingType")]
		[TypeConverter(typeof(EnumConverterShared))]
		[DefaultValue(InspectraAveragingType.None)]
		public InspectraAveragingType AveragingType
		{
			get => Properties.AveragingType;
			set
			{
				// The lock is recomputed straight away so the next GetProperties call uses the new
				// state for NumberOfAverages.
				Properties.AveragingType = value;
				UpdateLockNumberOfAveragesLock();
			}
		}
		[LocalizedProperty("InspectraNumberOfAverages")]
		[TypeConverter(typeof(NumberOfAveragesIntegerDropdownConverter))]
		[DefaultValue(0)]
		public int NumberOfAverages
		{
			get => Properties.NumberOfAverages;
			set => Properties.NumberOfAverages = value;
		}

		[LocalizedProperty("InspectraEvaluationAveragingType")]
		[TypeConverter(typeof(EnumConverterShared))]
		[DefaultValue(InspectraEvaluationAveragingType.ConfigurationAverage)]
		public InspectraEvaluationAveragingType EvaluationAveragingType
		{
			get => Properties.EvaluationAveragingType;
			set
			{
				// Refreshes the AverageSignals lock, which GetProperties reads when it builds that
				// descriptor.
				Properties.EvaluationAveragingType = value;
				UpdateAverageSignalsLock();
			}
		}
		[LocalizedProperty("InspectraAverageSignals")]
		[DefaultValue(true)]
		public bool AverageSignals
		{
			get => Properties.AverageSignals;
			set => Properties.AverageSignals = value;
		}
		[TypeConverter(typeof(InspectraTimebaseTypeConverter))]
		[LocalizedProperty("InspectraExpressionTimebase")]
		[DefaultValue(1000000)]
		public int ExpressionTimebase
		{
			get => Properties.ExpressionTimebase;
			set => Properties.ExpressionTimebase = value;
		}

		#endregion

		#region Order Analysis properties

		[LocalizedProperty("InspectraOrderEnable")]
		public bool OrderEnable
		{
			// The order analysis properties read and write the nested OrderCalculationProperties
			// object, which must also be non-null.
			get => Properties.OrderCalculationProperties.OrderEnable;
			set => Properties.OrderCalculationProperties.OrderEnable = value;
		}


		[LocalizedProperty("InspectraOrderMode")]
		[Editor(typeof(OrderModeEditorClient), typeof(System.Drawing.Design.UITypeEditor))]
		public InspectraOrderMode OrderMode
		{
			get => Properties.OrderCalculationProperties.OrderMode;
			set => Properties.OrderCalculationProperties.OrderMode = value;
		}

		/// <summary>
		/// Same storage and label as OrderMode; only the editor differs, and GetProperties picks
		/// between the two using InspectraUse.
		/// </summary>
		[LocalizedProperty("InspectraOrderMode")]
		[Editor(typeof(OrderModeEditorIoManager), typeof(System.Drawing.Design.UITypeEditor))]
		public InspectraOrderMode OrderModeInspectra
		{
			get => Properties.OrderCalculationProperties.OrderMode;
			set => Properties.OrderCalculationProperties.OrderMode = value;
		}

		[LocalizedProperty("InspectraSpeedType")]
		[Editor(typeof(SpeedTypeEditorClient), typeof(System.Drawing.Design.UITypeEditor))]
		public InspectraSpeedType SpeedType
		{
			get => Properties.SpeedType;
			set => Properties.SpeedType = value;
		}

		[LocalizedProperty("InspectraSpeedType")]
		[Editor(typeof(SpeedTypeEditorIoManager), typeof(System.Drawing.Design.UITypeEditor))]
		public InspectraSpeedType SpeedTypeInspectra
		{
			get => Properties.SpeedType;
			set => Properties.SpeedType = value;
		}

		[LocalizedProperty("InspectraSpeedSignalUnit")]
		public InspectraUnit SpeedSignalUnit
		{
			get => Properties.SpeedSignalUnit;
			set => Properties.SpeedSignalUnit = value;
		}

		
		[LocalizedProperty("InspectraOrderResolution")]
		public double OrderResolution
		{
			get => Properties.OrderCalculationProperties.OrderResolution;
			set => Properties.OrderCalculationProperties.OrderResolution = value;
		}


		[LocalizedProperty("InspectraOrderSamplesPerRevolution")]
		public double OrderSamplesPerRevolution
		{
			get => Properties.OrderCalculationProperties.OrderSamplesPerRevolution;
			set => Properties.OrderCalculationProperties.OrderSamplesPerRevolution = value;
		}

		[LocalizedProperty("InspectraOrderPulsesPerRevolution")]
		public int OrderPulsesPerRevolution
		{
			get => Properties.OrderCalculationProperties.OrderPulsesPerRevolution;
			set => Properties.OrderCalculationProperties.OrderPulsesPerRevolution = value;
		}

		#endregion

		#region System.ComponentModel.TypeDescriptor implementation

		public virtual string GetClassName()
		{
			// The TypeDescriptor members here pass true, so the default reflection-based metadata
			// is used instead of calling back into this class.
			return TypeDescriptor.GetClassName(this, true);
		}

		public virtual AttributeCollection GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		public virtual string GetComponentName()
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

		public virtual object GetPropertyOwner(PropertyDescriptor pd)
		{
			// Returning the wrapper itself makes the grid apply edits through this class's
			// setters, so the lock and unit follow-up logic runs on each change.
			return this;
		}
		#endregion
	}

	
}
