/*
 * Holds the settings for one spectrum calculation (sensor and spectrum units, line count,
 * windowing, averaging, order analysis, bands) together with the static unit algebra those
 * settings depend on. NumberOfLines, NumberOfSamples and UseAllBins are coupled through a
 * samples-per-line ratio of 2 or 2.56. The Order* properties read and write an owned
 * OrderCalculationProperties. UpdateSpectrumUnits derives the spectrum unit from the sensor unit,
 * the integrate/differentiate count and the power/log flags of the spectrum method, then
 * UpdateMultiplicationFactor refreshes the scale. The unit helpers rest on a table that
 * InitFactors fills once, grouping convertible units and giving each an integration level; Convert
 * moves between plain, squared and log variants, and further helpers build axis unit strings.
 */
using qualelia.Utility;
using cytaRio.Shared.Inspectra.Expressions;
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Extensions.Logging;
using cytaRio.Shared.Settings;

namespace cytaRio.Shared.Inspectra
{
	/// <summary>
	/// Instance state is a flat set of protected fields behind pass-through properties. Any field
	/// added here must also be added to EqualsNotOverride and CopyEverythingTo, because both list
	/// the members one by one and Clone relies on CopyEverythingTo.
	/// </summary>
	[Serializable]
	public class SpectrumCalculationProperties
	{
		/// <summary>
		/// Upper bounds published for callers; no setter in this class clamps against them, so any
		/// limit on SpeedAvgWindow or an input delay must be applied by the code that assigns those
		/// values.
		/// </summary>
		public const int InputDelayMs_Max = 750;
		public const int SpeedAvgWindow_Max = 1000; // ms

		protected InspectraSensorType sensorType;
		/// <summary>
		/// EnumOrString lets a unit be either a known InspectraUnit or free text.
		/// UpdateSpectrumUnits takes a different path depending on which form sensorUnit holds, and
		/// the allowed-unit helpers return an empty list for the text form.
		/// </summary>
		protected EnumOrString<InspectraUnit> sensorUnit;

		protected InspectraSpectrumType spectrumType;
		protected EnumOrString<InspectraUnit> spectrumUnit;
		/// <summary>
		/// Scale between sensor and spectrum unit. UpdateMultiplicationFactor overwrites it only
		/// when both units are enum values in one unit group; SensorUnitToSpectrumUnit prints
		/// 1/factor, rounded to four places, in front of text units when it differs from 1.0.
		/// </summary>
		protected double multiplicationFactor;

		// All the bins or half of them
		protected int numberOfLines;
		/// <summary>
		/// Chooses the lines-to-samples ratio used by NumberOfSamples: 2 when true, 2.56 when
		/// false. The NumberOfLines setter recomputes this flag, and the UseAllBins setter rescales
		/// numberOfLines so the sample count stays put.
		/// </summary>
		protected bool bUseAllBins;

		protected double overlapPercentage;
		protected int skipCalculationCount;

		protected bool removeLinearTrend;
		protected bool suppressDC;

		protected InspectraWindow windowType;

		protected InspectraSpectrumMethod spectrumMethod;
		protected InspectraAveragingType averagingType;

		protected int numberOfAverages; // averages

		protected bool normalized;

		protected InspectraRMSMethod rmsMethod;
		protected InspectraEvaluationAveragingType evaluationAveragingType;

		protected int expressionTimebase;

		protected bool averageSignals;


		/// <summary>
		/// CopyEverythingTo clones the list, so a copy and its source can be edited independently;
		/// the BandFunctions setter, by contrast, stores the caller's instance as given.
		/// </summary>
		protected SpectrumBandFunctionList bandFunctions;

		protected InspectraSpeedType speedType;
		protected InspectraUnit speedSignalUnit;

		protected InspectraUnit lengthSignalUnit;

		/// <summary>
		/// Readonly and created in the constructor, so the reference never changes;
		/// CopyEverythingTo copies into the target's own instance rather than replacing it, and the
		/// Order* properties all act on this one object.
		/// </summary>
		private readonly OrderCalculationProperties orderCalculationProperties;

		/// <summary>
		/// Read by GetFrequencyAxisUnit only on the path where neither cepstrum nor order analysis
		/// is active, where it selects CPM over Hz.
		/// </summary>
		private bool bFrequencyUnitInCPM;

		/// <summary>
		/// These defaults repeat the literal initial values of NumberOfBands, CustomMaxFrequency
		/// and UseAllTeachFrequencies below rather than being referenced by them, so changing one
		/// does not change the other.
		/// </summary>
		public const int NrBandsDefault = 16;
		public const double CustomMaxFrequencyDefault = 32.0;
		public const bool UseAllTeachFrequenciesDefault = true;

		/// <summary>
		/// Maps each plain unit (neither squared nor log) to the UnitGroup it converts within; all
		/// units of one group point at the same UnitGroup object. Squared units are found through
		/// GetUnitGroup's second lookup, and log units only after Convert strips the log.
		/// </summary>
		private static Dictionary<InspectraUnit, UnitGroup> equivalentUnitsDict;

		// static constructor
		static SpectrumCalculationProperties()
		{
			// InitFactors builds the table; GetUnitGroup and HasSameUnitGroup repeat the same null
			// check, so the table is filled before any lookup that goes through them.
			if (equivalentUnitsDict == null)
			{
				InitFactors();
			}
		}

		/// <summary>
		/// Plain public fields with the same starting values as the Default constants; they are
		/// compared and copied like the private state.
		/// </summary>
		public int NumberOfBands = 16;
		public double CustomMaxFrequency = 32.0;
		public bool UseAllTeachFrequencies = true;

		/// <summary>
		/// The bUseAllBins argument fixes the initial line count; every other setting starts at a
		/// neutral default (no integration, rectangle window, magnitude, no averaging, factor 1.0,
		/// order analysis in its own defaults).
		/// </summary>
		public SpectrumCalculationProperties(bool bUseAllBins)
		{
			bandFunctions = new SpectrumBandFunctionList();

			this.bUseAllBins = bUseAllBins;
			// Both choices give the same sample count: 512 × 2 = 1024 and 400 × 2.56 = 1024.
			numberOfLines = (bUseAllBins) ? 512 : 400;
			orderCalculationProperties = new OrderCalculationProperties();

			bFrequencyUnitInCPM = false;

			sensorType = InspectraSensorType.NotSpecified;
			sensorUnit = new EnumOrString<InspectraUnit>(InspectraUnit.UnitOfInputSignal);

			spectrumType = InspectraSpectrumType.NoIntegration;
			spectrumUnit = new EnumOrString<InspectraUnit>(InspectraUnit.UnitOfInputSignal);

			overlapPercentage = 0.0;
			skipCalculationCount = 0;

			removeLinearTrend = false;

			windowType = InspectraWindow.Rectangle;

			spectrumMethod = InspectraSpectrumMethod.Magnitude;
			averagingType = InspectraAveragingType.None;

			numberOfAverages = 0;

			multiplicationFactor = 1.0;

			rmsMethod = InspectraRMSMethod.TrueRMS;

			evaluationAveragingType = InspectraEvaluationAveragingType.SampledOnceAtEnd;

			expressionTimebase = 1000000;

			averageSignals = true;

			speedType = InspectraSpeedType.SpeedAnalog;
			speedSignalUnit = InspectraUnit.UnitOfOrderSignal;

			lengthSignalUnit = InspectraUnit.UnitOfLengthSignal;

			// A virtual call from the constructor: a derived class's override runs before that
			// class's own constructor body, so it must not depend on fields the derived
			// constructor sets.
			BandConfigurationType = GetInitialBandConfigurationType();
			SpeedAvgWindow = 0;

			SpectrumWeighting = InspectraSpectrumWeighting.None;
		}

		public virtual IncycleBandConfigurationType GetInitialBandConfigurationType()
		{
			return IncycleBandConfigurationType.Custom;
		}

		/// <summary>
		/// Compare all members except ovverriden members in child class
		/// </summary>
		public virtual bool EqualsNotOverride(SpectrumCalculationProperties scp)
		{
            // Member-by-member comparison that a derived class can extend. Doubles such as
            // multiplicationFactor, overlapPercentage and CustomMaxFrequency are compared with ==,
            // so values that differ only by rounding are unequal. The units, order settings and
            // band functions are compared through their own EqualsNotOverride. Passing null fails
            // on the first member access.
            return scp.sensorType == sensorType
                   && scp.sensorUnit.EqualsNotOverride(sensorUnit)
                   && scp.spectrumType == spectrumType
                   && scp.spectrumUnit.EqualsNotOverride(spectrumUnit)

                   && scp.multiplicationFactor == multiplicationFactor

                   && scp.numberOfLines == numberOfLines

                   && scp.overlapPercentage == overlapPercentage
                   && scp.skipCalculationCount == skipCalculationCount

                   && scp.removeLinearTrend == removeLinearTrend
                   && scp.suppressDC == suppressDC

                   && scp.windowType == windowType

                   && scp.spectrumMethod == spectrumMethod
                   && scp.averagingType == averagingType

                   && scp.numberOfAverages == numberOfAverages

                   && scp.normalized == normalized

                   && scp.rmsMethod == rmsMethod
                   && scp.evaluationAveragingType == evaluationAveragingType

                   && scp.expressionTimebase == expressionTimebase

                   && scp.averageSignals == averageSignals

                   && scp.speedType == speedType
                   && scp.speedSignalUnit == speedSignalUnit

                   && scp.orderCalculationProperties.EqualsNotOverride(orderCalculationProperties)

                   && scp.FrequencyUnitInCPM == bFrequencyUnitInCPM

                   && scp.UseAllBins == bUseAllBins

                   && scp.lengthSignalUnit == lengthSignalUnit

                   && scp.BandConfigurationType == BandConfigurationType
                   && scp.SpeedAvgWindow == SpeedAvgWindow
                   && scp.bandFunctions.EqualsNotOverride(bandFunctions)
                   && scp.NumberOfBands == NumberOfBands
                   && scp.CustomMaxFrequency == CustomMaxFrequency
                   && scp.UseAllTeachFrequencies == UseAllTeachFrequencies

                   && scp.SpectrumWeighting == SpectrumWeighting;
        }

		/// <summary>
		/// Set to None in the constructor; carried by EqualsNotOverride and CopyEverythingTo like
		/// the other settings.
		/// </summary>
		public InspectraSpectrumWeighting SpectrumWeighting { get; set; }

		/// <summary>
		/// PowerCepstrum counts as both cepstrum and power, so IsCep and IsPow can both be true.
		/// UpdateSpectrumUnits uses the pair to decide whether the spectrum unit needs its log and
		/// squared variants.
		/// </summary>
		public bool IsCep => spectrumMethod == InspectraSpectrumMethod.Cepstrum || spectrumMethod == InspectraSpectrumMethod.PowerCepstrum;

		public bool IsPow => spectrumMethod == InspectraSpectrumMethod.Power || spectrumMethod == InspectraSpectrumMethod.PowerCepstrum;

		/// <summary>
		/// Set to 0 in the constructor; SpeedAvgWindow_Max is its published bound but is not
		/// applied here.
		/// </summary>
		public int SpeedAvgWindow { get; set; }

		public SpectrumBandFunctionList BandFunctions
		{
			get { return bandFunctions; }
			set { bandFunctions = value; }
		}

		/// <summary>
		/// Returns the owned instance itself, so changes made through it and through the Order*
		/// properties below touch the same state.
		/// </summary>
		public OrderCalculationProperties OrderCalculationProperties
		{
			get { return orderCalculationProperties; }
		}

		public InspectraSpeedType SpeedType
		{
			get { return speedType; }
			set { speedType = value; }
		}

		public InspectraUnit SpeedSignalUnit
		{
			get { return speedSignalUnit; }
			set { speedSignalUnit = value; }
		}

		public InspectraEvaluationAveragingType EvaluationAveragingType
		{
			get { return evaluationAveragingType; }
			set { evaluationAveragingType = value; }
		}

		public bool AverageSignals
		{
			get { return averageSignals; }
			set { averageSignals = value; }
		}

		public InspectraRMSMethod RMSMethod
		{
			get { return rmsMethod; }
			set { rmsMethod = value; }
		}

		public InspectraSensorType SensorType
		{
			get { return sensorType; }
			set { sensorType = value; }
		}

		public EnumOrString<InspectraUnit> SensorUnit
		{
			get { return sensorUnit; }
			set { sensorUnit = value; }
		}

		public InspectraSpectrumType SpectrumType
		{
			get { return spectrumType; }
			set { spectrumType = value; }
		}

		public EnumOrString<InspectraUnit> SpectrumUnit
		{
			get { return spectrumUnit; }
			set { spectrumUnit = value; }
		}

		/// <summary>
		/// Setting the line count also decides the bin mode: a value whose base-2 logarithm is a
		/// whole number switches to all bins, anything else switches away. For example, 400 has a
		/// logarithm of about 8.64, so bUseAllBins becomes false.
		/// </summary>
		public int NumberOfLines
		{
			get { return numberOfLines; }
			set
			{
				// Zero and negative values give a non-finite or NaN logarithm, which compares
				// unequal to its integer cast, so they leave bUseAllBins false.
				var nb = Math.Log(value, 2);
				bool bAllBins = (nb == (int)nb);

				bUseAllBins = bAllBins;
				numberOfLines = value;
			}
		}

		/// <summary>
		/// Derived from numberOfLines and the bin mode rather than stored: 512 lines with all bins
		/// gives 1024 samples; 400 lines without gives (int)(400 × 2.56) = 1024.
		/// </summary>
		public int NumberOfSamples
		{
			get
			{
				if (bUseAllBins)
				{
					return numberOfLines * 2;
				}
				else
				{
					// The product is truncated; for example, 390 lines gives (int)998.4 = 998
					// samples.
					return (int)(numberOfLines * 2.56);
				}
			}
			// Converts back with the same ratio and truncates, without changing the bin mode: 1024
			// gives 512 lines with all bins, and 1000 gives (int)390.625 = 390 lines without.
			set
			{
				if (bUseAllBins)
				{
					numberOfLines = (int)(value / 2.0);
				}
				else
				{
					numberOfLines = (int)(value / 2.56);
				}
			}
		}

		/// <summary>
		/// Switching modes rescales the line count by 2.56 / 2 = 1.28, so NumberOfSamples keeps its
		/// value; setting the current value again does nothing.
		/// </summary>
		public bool UseAllBins
		{
			get { return bUseAllBins; }
			set
			{
				if (value != bUseAllBins)
				{
					bUseAllBins = value;
					if (bUseAllBins)
					{
						// For example, 400 lines become (int)(400 × 1.28) = 512, and switching
						// back gives (int)(512 / 1.28) = 400; values that do not divide evenly
						// lose the fraction to truncation each way.
						numberOfLines = (int)(numberOfLines * 1.28);
					}
					else
					{
						numberOfLines = (int)(numberOfLines / 1.28);
					}
				}
			}
		}

		public double OverlapPercentage
		{
			get { return overlapPercentage; }
			set { overlapPercentage = value; }
		}

		public int SkipCalculationCount
		{
			get { return skipCalculationCount; }
			set { skipCalculationCount = value; }
		}

		public double MultiplicationFactor
		{
			get { return multiplicationFactor; }
			set { multiplicationFactor = value; }
		}

		public bool RemoveLinearTrend
		{
			get { return removeLinearTrend; }
			set { removeLinearTrend = value; }
		}

		public bool SuppressDC
		{
			get { return suppressDC; }
			set { suppressDC = value; }
		}

		public InspectraWindow WindowType
		{
			get { return windowType; }
			set { windowType = value; }
		}

		public InspectraSpectrumMethod SpectrumMethod
		{
			get { return spectrumMethod; }
			set { spectrumMethod = value; }
		}

		public bool Normalized
		{
			get { return normalized; }
			set { normalized = value; }
		}

		public InspectraAveragingType AveragingType
		{
			get { return averagingType; }
			set { averagingType = value; }
		}

		public int NumberOfAverages
		{
			get { return numberOfAverages; }
			set { numberOfAverages = value; }
		}

		/// <summary>
		/// Number of averages the calculation should run: 1 when averaging is off, whatever
		/// NumberOfAverages holds; otherwise NumberOfAverages as stored, which starts at 0.
		/// </summary>
		public int NumberOfAveragesToUse
		{
			get
			{
				if (AveragingType == InspectraAveragingType.None)
					return 1;

				else
					return NumberOfAverages;
			}
		}

		public int ExpressionTimebase
		{
			get { return expressionTimebase; }
			set { expressionTimebase = value; }
		}

		public bool FrequencyUnitInCPM
		{
			get { return bFrequencyUnitInCPM; }
			set { bFrequencyUnitInCPM = value; }
		}

		/// <summary>
		/// These properties hold no state of their own; each one forwards to the owned
		/// OrderCalculationProperties.
		/// </summary>
		public bool OrderEnable
		{
			get { return orderCalculationProperties.OrderEnable; }
			set { orderCalculationProperties.OrderEnable = value; }
		}

		public InspectraOrderResamplingMode OrderResamplingMode
		{
			get { return orderCalculationProperties.OrderResamplingMode; }
			set { orderCalculationProperties.OrderResamplingMode = value; }
		}

		public double OrderResolution
		{
			get { return orderCalculationProperties.OrderResolution; }
			set { orderCalculationProperties.OrderResolution = value; }
		}

		public double OrderSamplesPerRevolution
		{
			get { return orderCalculationProperties.OrderSamplesPerRevolution; }
			set { orderCalculationProperties.OrderSamplesPerRevolution = value; }
		}

		public int OrderPulsesPerRevolution
		{
			get { return orderCalculationProperties.OrderPulsesPerRevolution; }
			set { orderCalculationProperties.OrderPulsesPerRevolution = value; }
		}

		public InspectraUnit LengthSignalUnit
		{
			get
			{
				return lengthSignalUnit;
			}
			set
			{
				lengthSignalUnit = value;
			}
		}

		/// <summary>
		/// Initialised from GetInitialBandConfigurationType in the constructor, so a derived class
		/// can change the starting value by overriding that method.
		/// </summary>
		public IncycleBandConfigurationType BandConfigurationType { get; set; }

		/// <summary>
		/// Copies every member into an existing instance. The EnumOrString units and the band
		/// function list are cloned so the target does not share them with the source, and the
		/// order settings are copied into the target's existing readonly object.
		/// </summary>
		public virtual void CopyEverythingTo(SpectrumCalculationProperties scp)
		{
			scp.sensorType = sensorType;
			scp.sensorUnit = sensorUnit.Clone();

			scp.spectrumType = spectrumType;
			scp.spectrumUnit = spectrumUnit.Clone();
			scp.multiplicationFactor = multiplicationFactor;

			// Written straight to the fields, not through NumberOfLines or UseAllBins, because
			// those setters would recompute the bin mode or rescale the line count.
			scp.numberOfLines = numberOfLines;

			scp.overlapPercentage = overlapPercentage;
			scp.skipCalculationCount = skipCalculationCount;

			scp.removeLinearTrend = removeLinearTrend;
			scp.suppressDC = suppressDC;

			scp.windowType = windowType;

			scp.spectrumMethod = spectrumMethod;
			scp.averagingType = averagingType;

			scp.numberOfAverages = numberOfAverages;

			scp.normalized = normalized;

			scp.rmsMethod = rmsMethod;
			scp.evaluationAveragingType = evaluationAveragingType;

			scp.expressionTimebase = expressionTimebase;

			scp.averageSignals = averageSignals;

			scp.speedType = speedType;
			scp.speedSignalUnit = speedSignalUnit;

			scp.bUseAllBins = bUseAllBins;

			scp.lengthSignalUnit = lengthSignalUnit;

            // The cast with as yields null if Clone returns something other than a
            // SpectrumBandFunctionList.
            scp.bandFunctions = bandFunctions.Clone() as SpectrumBandFunctionList;

            scp.FrequencyUnitInCPM = bFrequencyUnitInCPM;

			scp.BandConfigurationType = BandConfigurationType;
			scp.SpeedAvgWindow = SpeedAvgWindow;
			scp.NumberOfBands = NumberOfBands;
			scp.CustomMaxFrequency = CustomMaxFrequency;
			scp.UseAllTeachFrequencies = UseAllTeachFrequencies;

			scp.SpectrumWeighting = SpectrumWeighting;

			//Order
			orderCalculationProperties.CopyEverythingTo(scp.orderCalculationProperties);
        }

		/// <summary>
		/// Builds a new instance with the same bin mode and then overwrites everything with
		/// CopyEverythingTo. A derived class needs its own override, because this one creates the
		/// base type.
		/// </summary>
		public virtual SpectrumCalculationProperties Clone()
		{
			var scp = new SpectrumCalculationProperties(bUseAllBins);
			CopyEverythingTo(scp);
			return scp;
		}

		/// <summary>
		/// Convenience overload with no order-signal unit string; the three status flags are
		/// computed and then discarded.
		/// </summary>
		public string GetFrequencyAxisUnit(bool bNoSwitchToDefaultUnit)
		{
			bool bRealOrderDuInputNotParsable, bInvalidUnit, bOk; // not used here
			return GetFrequencyAxisUnit(string.Empty, bNoSwitchToDefaultUnit,
				out bRealOrderDuInputNotParsable, out bInvalidUnit, out bOk);
		}

		/// <summary>
		/// Chooses the x-axis unit text. For cepstra it is empty with order analysis or seconds
		/// without; without order analysis it is CPM or Hz. With order analysis the speed unit is
		/// resolved and passed to GetLengthFrequencyUnit. bUnitNotParsable and bInvalidUnit report
		/// problems with unitStringOfOrderSignal; bOk is false when the unit had to be reset or no
		/// unit could be produced.
		/// </summary>
		public string GetFrequencyAxisUnit(string unitStringOfOrderSignal, bool bNoSwitchToDefaultUnit, out bool bUnitNotParsable, out bool bInvalidUnit, out bool bOk)
		{
			bUnitNotParsable = false;
			bInvalidUnit = false;
			bOk = true;

			// Cepstrum output is indexed by time (quefrency), so seconds are shown, or no unit
			// when order analysis applies.
			if (IsCep)
			{
				if (orderCalculationProperties.OrderEnable)
				{
					return string.Empty; // Order
				}

				return Properties.Resources.SecondAbbreviation; // seconds
			}
			else
			{
				if (!orderCalculationProperties.OrderEnable)
				{
					if (bFrequencyUnitInCPM)
					{
						return Properties.Resources.CPM; // cpm HERE
					}
					else
					{
						return Properties.Resources.Hz; // hz HERE
					}
				}
				else
				{
					// The configured speed unit is used unless it is the UnitOfOrderSignal
					// placeholder, in which case the unit comes from the order signal's own unit
					// string.
					var realOrderUnit = SpeedSignalUnit;
					if (SpeedSignalUnit == InspectraUnit.UnitOfOrderSignal)
					{
						// Loose parsing that ignores spaces and case. A parsed unit must also suit
						// the speed type: for SpeedAnalog, one of hz, rpm, mmPerSec, mPerSec,
						// milsPerSec or inPerSec; otherwise only Unitless.
						if (TryParseUnit(unitStringOfOrderSignal, true, out realOrderUnit))
						{
							if (!IsValidRealSpeedUnit(realOrderUnit, SpeedType))
							{
								// switch to default
								realOrderUnit = InspectraUnit.UnitOfOrderSignal;
								bUnitNotParsable = false;
								bInvalidUnit = true;
								bOk = false;
							}
						}
						else
						{
							// unit not parsable
							bUnitNotParsable = true;
							// When parsing fails, realOrderUnit holds g, the value GetUnit leaves
							// behind. That skips the default-unit step below, and
							// GetLengthFrequencyUnit has no Speed case for g, so the result is
							// "Order".
							bInvalidUnit = true;
							bOk = false;
						}
					}
					else
					{
						// An explicitly configured speed unit wins; the order signal's string is
						// only checked so the flags can report a mismatch. bOk stays true and
						// realOrderUnit is unchanged.
						if (!string.IsNullOrEmpty(unitStringOfOrderSignal))
						{
							InspectraUnit unit;
							if (TryParseUnit(unitStringOfOrderSignal, true, out unit))
							{
								// both defined
								if (!IsValidRealSpeedUnit(unit, SpeedType))
								{
									// just the case if speed mode and speed sig is defined independly as no unit
									bUnitNotParsable = false;
									bInvalidUnit = true;
								}
							}
							else
							{
								bUnitNotParsable = true;
								bInvalidUnit = true;
							}
						}
					}

					// Only an invalid parsed unit, reset to the placeholder above, reaches this
					// branch.
					if (realOrderUnit == InspectraUnit.UnitOfOrderSignal)
					{
						// not defined either order nor advance
						if (bNoSwitchToDefaultUnit)
						{
							bOk = false;
							return string.Empty;
						}
						else
						{
							bOk = true;
							// The fallback is hz for SpeedAnalog and Unitless otherwise. Both
							// reach GetLengthFrequencyUnit in Speed mode with an empty signal
							// string and come back as "Order", while a velocity unit such as
							// mmPerSec becomes "1/" followed by the text of mm.
							realOrderUnit = GetDefaultRealSpeedUnit(SpeedType);
						}
					}

					// order or other mechanical units
					return GetLengthFrequencyUnit(realOrderUnit, string.Empty, InspectraInputMode.Speed);
				}
			}
		}

		/// <summary>
		/// Parses by exact string match only (no space or case tolerance). The parsed unit is kept
		/// only if it suits the mode: a speed unit valid for SpeedAnalog, or mm, m or inch for
		/// Length. Returns false and leaves Custom when the mode is None, the string does not
		/// match, or the unit is not allowed. A null string fails in GetUnit's Replace call.
		/// </summary>
		public static bool ParseAdvanceSignalUnit(string advanceSignalUnit, InspectraInputMode inputMode, out InspectraUnit parsedAdvanceUnit)
		{
			parsedAdvanceUnit = InspectraUnit.Custom;

			if (inputMode == InspectraInputMode.None)
				return false;

			InspectraUnit unit;
			if (GetUnit(advanceSignalUnit, out unit))
			{
				if (inputMode == InspectraInputMode.Speed)
				{
					if (IsValidRealSpeedUnit(unit, InspectraSpeedType.SpeedAnalog))
					{
						parsedAdvanceUnit = unit;
					}
				}
				else if (inputMode == InspectraInputMode.Length)
				{
					if (IsValidRealLengthUnit(unit))
					{
						parsedAdvanceUnit = unit;
					}
				}
			}

			// Custom doubles as the "nothing accepted" marker, so success is read back from
			// whether the out value changed.
			return !(parsedAdvanceUnit == InspectraUnit.Custom);
		}

        /// <summary>
        /// Builds the reciprocal unit text for an order or length-frequency axis. Placeholder units
        /// are first resolved from advanceSignalUnit; then known velocity units become "1/" plus
        /// their length unit, hz and rpm become "Order", and unresolved placeholders use the raw
        /// signal string. For example, (inPerSec, any string, Speed) returns "1/" followed by the
        /// text of inch.
        /// </summary>
        public static string GetLengthFrequencyUnit(InspectraUnit advanceUnit, string advanceSignalUnit, InspectraInputMode inputMode)
        {
            if (inputMode == InspectraInputMode.None)
                return string.Empty;

            // Resolution is attempted only when the placeholder matches the mode. A successful
            // parse replaces the placeholder; an empty string in Speed mode falls back to hz,
            // which yields "Order" below. A null string with a matching placeholder fails inside
            // ParseAdvanceSignalUnit.
            if ((advanceUnit == InspectraUnit.UnitOfOrderSignal && inputMode == InspectraInputMode.Speed)
                || (advanceUnit == InspectraUnit.UnitOfLengthSignal && inputMode == InspectraInputMode.Length))
            {
                InspectraUnit parsedSignalUnit;
                if (ParseAdvanceSignalUnit(advanceSignalUnit, inputMode, out parsedSignalUnit))
                {
                    advanceUnit = parsedSignalUnit;
                }
                else
                {
                    if (string.IsNullOrEmpty(advanceSignalUnit) && inputMode == InspectraInputMode.Speed)
                    {
                        advanceUnit = InspectraUnit.hz;
                    }
                }
            }

            // Literal text, not a resource, returned by every path that ends without a more
            // specific unit.
            var stringOfUnit = "Order";

            // A placeholder that is still here could not be resolved. In Speed mode it becomes
            // "1/(signal unit * seconds)"; in Length mode it becomes "1/signal unit". In Length
            // mode with an empty string nothing returns here, and the method falls through to
            // "Order".
            if (advanceUnit == InspectraUnit.UnitOfOrderSignal || advanceUnit == InspectraUnit.UnitOfLengthSignal)
            {
                if (inputMode == InspectraInputMode.Speed && advanceUnit == InspectraUnit.UnitOfOrderSignal)
                {
                    if (!string.IsNullOrEmpty(advanceSignalUnit))
                    {
                        return "1/" + "(" + advanceSignalUnit + " * " + Properties.Resources.SecondAbbreviation + ")";
                    }
                    else
                    {
                        return stringOfUnit;
                    }
                }
                else if (inputMode == InspectraInputMode.Length && advanceUnit == InspectraUnit.UnitOfLengthSignal)
                {
                    if (!string.IsNullOrEmpty(advanceSignalUnit))
                    {
                        return "1/" + advanceSignalUnit;
                    }
                }
            }
            else if (inputMode == InspectraInputMode.Speed)
            {
                // Speed units not listed here, such as Unitless, leave the switch and end in the
                // final "Order".
                switch (advanceUnit)
                {
                    case InspectraUnit.inPerSec:
                        return "1/" + ToStringOfUnit(InspectraUnit.inch);
                    case InspectraUnit.milsPerSec:
                        return "1/" + ToStringOfUnit(InspectraUnit.mils);
                    case InspectraUnit.micrometerPerSec:
                        return "1/" + ToStringOfUnit(InspectraUnit.micrometer);
                    case InspectraUnit.mmPerSec:
                        return "1/" + ToStringOfUnit(InspectraUnit.mm);
                    case InspectraUnit.mPerSec:
                        return "1/" + ToStringOfUnit(InspectraUnit.m);
                    case InspectraUnit.hz:
                    case InspectraUnit.rpm:
                        return stringOfUnit;
                }
            }
            else if (inputMode == InspectraInputMode.Length)
            {
                // A resolved length unit (mm, m or inch) is not used for the text; only a
                // non-empty advanceSignalUnit changes the result from "Order".
                if (!string.IsNullOrEmpty(advanceSignalUnit))
                {
                    return "1/" + advanceSignalUnit;
                }
                else
                {
                    return stringOfUnit;
                }
            }

            // Also reached when the mode is neither Speed nor Length nor None.
            return stringOfUnit;
        }


		/// <summary>
		/// Counterpart of GetLengthFrequencyUnit that returns the non-reciprocal unit, using the
		/// same placeholder resolution. Known velocities give their length unit, hz and rpm give
		/// "rev", a Speed placeholder gives "signal unit * seconds", and a resolved Length unit
		/// gives its own text. For example, (mmPerSec, any string, Speed) returns the text of mm.
		/// </summary>
		public static string GetLengthUnit(InspectraUnit advanceUnit, string advanceSignalUnit,
			InspectraInputMode inputMode)
		{
			if (inputMode == InspectraInputMode.None)
				return string.Empty;

			if ((advanceUnit == InspectraUnit.UnitOfOrderSignal && inputMode == InspectraInputMode.Speed)
				|| (advanceUnit == InspectraUnit.UnitOfLengthSignal && inputMode == InspectraInputMode.Length))
			{
				InspectraUnit parsedSignalUnit;
				if (ParseAdvanceSignalUnit(advanceSignalUnit, inputMode, out parsedSignalUnit))
				{
					advanceUnit = parsedSignalUnit;
				}
				else
				{
					if (string.IsNullOrEmpty(advanceSignalUnit) && inputMode == InspectraInputMode.Speed)
					{
						advanceUnit = InspectraUnit.hz;
					}
				}
			}

			// Computed before the branches, but only the Length-mode path returns it, for example
			// the text of m when advanceUnit is m.
			var stringOfUnit = ToStringOfUnit(advanceUnit);
			
			if (advanceUnit == InspectraUnit.UnitOfOrderSignal || advanceUnit == InspectraUnit.UnitOfLengthSignal)
			{
				if (inputMode == InspectraInputMode.Speed && advanceUnit == InspectraUnit.UnitOfOrderSignal)
				{
					if (!string.IsNullOrEmpty(advanceSignalUnit))
					{
						// Speed-mode placeholder: the signal's unit times seconds, for example "X
						// * s" when the signal unit is X and the resource abbreviation is s.
						return advanceSignalUnit + " * " + Properties.Resources.SecondAbbreviation;
					}
					else
					{
						return Properties.Resources.SecondAbbreviation;
					}
				}
				else if (inputMode == InspectraInputMode.Length && advanceUnit == InspectraUnit.UnitOfLengthSignal)
				{
					// The raw signal string is returned even when it is empty, since a Length
					// placeholder has no fallback unit.
					return advanceSignalUnit;
				}
			}
			else if (inputMode == InspectraInputMode.Speed)
			{
				switch (advanceUnit)
				{
					case InspectraUnit.inPerSec:
						return ToStringOfUnit(InspectraUnit.inch);
					case InspectraUnit.milsPerSec:
						return ToStringOfUnit(InspectraUnit.mils);
					case InspectraUnit.micrometerPerSec:
						return ToStringOfUnit(InspectraUnit.micrometer);
					case InspectraUnit.mmPerSec:
						return ToStringOfUnit(InspectraUnit.mm);
					case InspectraUnit.mPerSec:
						return ToStringOfUnit(InspectraUnit.m);
					case InspectraUnit.hz:
					case InspectraUnit.rpm:
						// Rotational speeds give revolutions as the length unit, matching the
						// "Order" axis from GetLengthFrequencyUnit.
						return "rev";
				}
			}
			else if (inputMode == InspectraInputMode.Length)
			{
				return stringOfUnit;
			}

			// Speed units missing from the switch, such as Unitless or g, produce an empty string
			// here rather than "Order".
			return string.Empty;
		}

		/// <summary>
		/// All unit-to-text conversions in this class go through this one call, so axis labels and
		/// GetUnit's matching use the same strings.
		/// </summary>
		public static string ToStringOfUnit(InspectraUnit unit)
		{
			return EnumUtilityShared.GetStringByEnum(unit);
		}

		/// <summary>
		/// True for the plain and squared input-signal units, ten in all; the log variants of the
		/// input-signal units return false.
		/// </summary>
		public static bool UnitDependsOnInputSignal(InspectraUnit unit)
		{
			return unit == InspectraUnit.UnitOfInputSignalPerSec2
				|| unit == InspectraUnit.UnitOfInputSignalPerSec
				|| unit == InspectraUnit.UnitOfInputSignal
				|| unit == InspectraUnit.UnitOfInputSignalSec
				|| unit == InspectraUnit.UnitOfInputSignalSec2
				|| unit == InspectraUnit.UnitOfInputSignalPerSec2Squared
				|| unit == InspectraUnit.UnitOfInputSignalPerSecSquared
				|| unit == InspectraUnit.UnitOfInputSignalSquared
				|| unit == InspectraUnit.UnitOfInputSignalSecSquared
				|| unit == InspectraUnit.UnitOfInputSignalSec2Squared;
		}

        // static members
		public static List<InspectraUnit> GetAllowedSpectrumUnitEnumValues(InspectraUnit sensorUnit, InspectraSensorType sensorType, InspectraSpectrumType spectrumType, InspectraSpectrumMethod spectrumMethod)
		{
			// Wraps a plain enum value in EnumOrString so both overloads share one implementation.
			return GetAllowedSpectrumUnitEnumValues(new EnumOrString<InspectraUnit>(sensorUnit), sensorType, spectrumType, spectrumMethod);
		}

		/// <summary>
		/// Lists the spectrum units a given sensor unit can produce. The sensor unit is shifted by
		/// the integrate/differentiate count to every unit at the target level in its group, and
		/// each one is then turned into its squared and/or log form for the spectrum method. For
		/// example, sensor g with SingleIntegration and Power gives the squared velocity units,
		/// such as mmPerSecSquared.
		/// </summary>
		public static List<InspectraUnit> GetAllowedSpectrumUnitEnumValues(EnumOrString<InspectraUnit> sensorUnit, InspectraSensorType sensorType, InspectraSpectrumType spectrumType, InspectraSpectrumMethod spectrumMethod)
		{
			var list = new List<InspectraUnit>();

			// A free-text sensor unit has no level or group, so no enum spectrum unit can be
			// offered.
			if (sensorUnit.IsStringValue)
				return list;

			// A sensor unit that is squared or log is not a key in the unit table, so
			// GetUnitWithIntOrDiffDifference returns an empty list for it.
			int nb = GetNumberOfTimesToIntegrateOrDifferentiate(spectrumType, sensorType);
			var outUnits = GetUnitWithIntOrDiffDifference(sensorUnit.EnumValue, nb);

			bool squared = (spectrumMethod == InspectraSpectrumMethod.Power || spectrumMethod == InspectraSpectrumMethod.PowerCepstrum);
			bool log = (spectrumMethod == InspectraSpectrumMethod.Cepstrum || spectrumMethod == InspectraSpectrumMethod.PowerCepstrum);

			// Convert maps units without a squared or log partner to Custom, so an entry can come
			// back as Custom.
			for (int i = 0; i < outUnits.Count; i++)
			{
				outUnits[i] = Convert(outUnits[i], squared, log);
			}

			return outUnits;
		}

		public static List<object> GetAllowedSpectrumTypeEnumValues(InspectraUnit sensorUnit, InspectraSensorType sensorType)
		{
			return GetAllowedSpectrumTypeEnumValues(new EnumOrString<InspectraUnit>(sensorUnit), sensorType);
		}

		// get possible spectrum types that are compatible with the sensortype
		public static List<object> GetAllowedSpectrumTypeEnumValues(EnumOrString<InspectraUnit> sensorUnit, InspectraSensorType sensorType)
		{
			// Lists the spectrum types usable with a sensor. Generic sensors (NotSpecified or
			// Other) always get NoIntegration plus each integration or differentiation whose
			// target level exists in the unit's group; a text unit gets all of them. Typed sensors
			// get the Displacement, Velocity and Acceleration types.
			List<object> list = new List<object>();

			// general for standard spectrum
			if (sensorType == InspectraSensorType.NotSpecified || sensorType == InspectraSensorType.Other)
			{
				list.Add(InspectraSpectrumType.NoIntegration);

				// Level checks by example: mm sits at level 0 and its group has levels -2 to 2, so
				// all four types are offered. g sits at level -2 and has nothing at -3 or -4, so
				// both differentiations are dropped. pa is alone in its group, so only
				// NoIntegration remains.
				if (sensorUnit.IsStringValue || GetUnitWithIntOrDiffDifference(sensorUnit.EnumValue, -1).Count > 0)
					list.Add(InspectraSpectrumType.SingleDifferentiation);

				if (sensorUnit.IsStringValue || GetUnitWithIntOrDiffDifference(sensorUnit.EnumValue, -2).Count > 0)
					list.Add(InspectraSpectrumType.DoubleDifferentiation);

				if (sensorUnit.IsStringValue || GetUnitWithIntOrDiffDifference(sensorUnit.EnumValue, 1).Count > 0)
					list.Add(InspectraSpectrumType.SingleIntegration);

				if (sensorUnit.IsStringValue || GetUnitWithIntOrDiffDifference(sensorUnit.EnumValue, 2).Count > 0)
					list.Add(InspectraSpectrumType.DoubleIntegration);
			}
			else
			{
				// extra for envelope
				list.Add(InspectraSpectrumType.Displacement);
				// For a typed sensor the spectrum type names the target quantity, and
				// GetNumberOfTimesToIntegrateOrDifferentiate turns that into a level step.
				list.Add(InspectraSpectrumType.Velocity);
				list.Add(InspectraSpectrumType.Acceleration);
			}

			return list;
		}

		// get possible sensor units that are compatible with the spectrumtype
		public static List<InspectraUnit> GetAllowedSensorUnitEnumValues(InspectraSensorType sensorType, InspectraSpectrumType spectrumType)
		{
			// Lists the sensor units allowed for a sensor and spectrum type. A typed sensor gets
			// its own family; NotSpecified gets every family whose level can absorb the step.
			// UnitOfInputSignal is added in every case.
			var list = new List<InspectraUnit>();

			int numberOfTimeToIntOrDiffBefore = GetNumberOfTimesToIntegrateOrDifferentiate(spectrumType, sensorType);
			

			// NotSpecified accepts acceleration units when the step is 0 to 2, since integrating
			// acceleration at most twice stays within the levels -2 to 2; for example,
			// DoubleIntegration (2) keeps them and SingleDifferentiation (-1) drops them.
			if (sensorType == InspectraSensorType.Acceleration ||
				(sensorType == InspectraSensorType.NotSpecified && numberOfTimeToIntOrDiffBefore >= 0 && numberOfTimeToIntOrDiffBefore <= 2) )
			{
				list.Add(InspectraUnit.micrometerPerSec2);
				list.Add(InspectraUnit.mmPerSec2);
				list.Add(InspectraUnit.meterPerSec2);
				list.Add(InspectraUnit.inchPerSec2);
				list.Add(InspectraUnit.milsPerSec2);
				list.Add(InspectraUnit.g);
			}

			// Velocity units sit one level up, so a step of -1 to 1 is accepted.
			if (sensorType == InspectraSensorType.Velocity ||
				(sensorType == InspectraSensorType.NotSpecified && numberOfTimeToIntOrDiffBefore >= -1 && numberOfTimeToIntOrDiffBefore <= 1) )
			{
				list.Add(InspectraUnit.micrometerPerSec);
				list.Add(InspectraUnit.mmPerSec);
				list.Add(InspectraUnit.mPerSec);
				list.Add(InspectraUnit.inPerSec);
				list.Add(InspectraUnit.milsPerSec);
			}

			// Displacement units are offered for NotSpecified whatever the step, including a
			// differentiation or integration count outside that range.
			if (sensorType == InspectraSensorType.Displacement ||
				(sensorType == InspectraSensorType.NotSpecified))
			{
				list.Add(InspectraUnit.micrometer);
				list.Add(InspectraUnit.mm);
				list.Add(InspectraUnit.m);
				list.Add(InspectraUnit.inch);
				list.Add(InspectraUnit.mils);
			}

			// Pressure has only one level, so pa is offered only when no integration or
			// differentiation is requested.
			if (sensorType == InspectraSensorType.Other ||
				(sensorType == InspectraSensorType.NotSpecified) )
			{
				if (numberOfTimeToIntOrDiffBefore == 0)
					list.Add(InspectraUnit.pa);
			}

			list.Add(InspectraUnit.UnitOfInputSignal);

			return list;
		}

		// return the number of time to integrate or differentiate
		// a positive value means integrate
		// a negative value means differentiate
		public int GetNumberOfTimesToIntegrateOrDifferentiate()
		{
			// Instance shortcut using the current SpectrumType and SensorType; UpdateSpectrumUnits
			// relies on it.
			return GetNumberOfTimesToIntegrateOrDifferentiate(SpectrumType, SensorType);
		}

		/// <summary>
		/// Returns the level step from the sensor quantity to the spectrum quantity: positive
		/// integrates, negative differentiates. The Acceleration, Velocity and Displacement types
		/// compare the sensor's type with the target; the generic types give a fixed step. For
		/// example, an Acceleration sensor with the Displacement type returns 2, and a Displacement
		/// sensor with the Velocity type returns -1.
		/// </summary>
		public static int GetNumberOfTimesToIntegrateOrDifferentiate(InspectraSpectrumType spectrumType, InspectraSensorType sensorType)
		{
			// sensor unit is unknow ex: acceleration, velocity or curve

			if (spectrumType == InspectraSpectrumType.Acceleration) // spectrumtype acceleration is used for envelop analysis
			{
				// An Acceleration or Velocity type paired with an Other or NotSpecified sensor
				// matches none of these checks and ends at the final return 0.
				if (sensorType == InspectraSensorType.Acceleration)
					return 0;

                if (sensorType == InspectraSensorType.Velocity)
					return -1;

                if (sensorType == InspectraSensorType.Displacement)
					return -2;
			}
			else if (spectrumType == InspectraSpectrumType.Velocity) // spectrumtype velocity is used for envelop analysis
			{
				if (sensorType == InspectraSensorType.Acceleration)
					return 1;

                if (sensorType == InspectraSensorType.Velocity)
					return 0;

                if (sensorType == InspectraSensorType.Displacement)
					return -1;
			}
			else // additional similar on spectrumtype displacement
			{
				// Displacement converts acceleration or velocity sensors to displacement level
				// (2 and 1); Other and unspecified sensors stay at 0.
				if (spectrumType == InspectraSpectrumType.Displacement)
				{
                    if (sensorType == InspectraSensorType.Acceleration)
						return 2;

                    if (sensorType == InspectraSensorType.Velocity)
						return 1;

					return 0;
				}
				else if (spectrumType == InspectraSpectrumType.SingleDifferentiation)
					return -1;
                else if (spectrumType == InspectraSpectrumType.DoubleDifferentiation)
					return -2;
                else if (spectrumType == InspectraSpectrumType.SingleIntegration)
					return 1;
                else if (spectrumType == InspectraSpectrumType.DoubleIntegration)
					return 2;
			}

			// Also covers NoIntegration and any spectrum type not listed above.
			return 0;
		}

		/// <summary>
		/// Recomputes the spectrum unit from the sensor unit, then refreshes the multiplication
		/// factor. A text sensor unit gets a generated text spectrum unit. An enum sensor unit
		/// keeps the current spectrum unit while it still matches; otherwise a matching enum unit
		/// is derived, and text is the last fallback. Call it after changing the sensor unit,
		/// sensor or spectrum type, spectrum method or factor.
		/// </summary>
		public void UpdateSpectrumUnits()
		{
			int nrDiffOrInt = GetNumberOfTimesToIntegrateOrDifferentiate();

			if (SensorUnit.IsStringValue)
			{
				if (!string.IsNullOrEmpty(SensorUnit.StringValue))
				{
					// Text units go through SensorUnitToSpectrumUnit, for example "V" with
					// SingleIntegration becomes "V*" followed by the seconds abbreviation.
					string spectrumUnit = SensorUnitToSpectrumUnit(SensorUnit.StringValue, nrDiffOrInt, IsPow, IsCep, MultiplicationFactor);
					SpectrumUnit = new EnumOrString<InspectraUnit>(spectrumUnit);
				}
				else
				{
					SpectrumUnit = new EnumOrString<InspectraUnit>("");
				}
				
			}
			else if (SensorUnit.IsEnumValue)
			{
				// Keeps the current unit when it is an enum value whose squared and log flags
				// match the method and whose level difference from the sensor equals the requested
				// step. For example, sensor mmPerSec2 with spectrum mmPerSec and SingleIntegration
				// gives -1 - (-2) = 1, so the unit is kept; switching the method to Power fails
				// the IsPow check. Short-circuiting means nraf is read only after HasSameUnitGroup
				// has set it.
				if (SpectrumUnit.IsStringValue || IsPow != IsPower(SpectrumUnit.EnumValue) || IsCep != IsLog(SpectrumUnit.EnumValue) || !HasSameUnitGroup(SensorUnit.EnumValue, SpectrumUnit.EnumValue, out var nraf) || nrDiffOrInt != nraf)
				{
					// out of bound or incompatible

					InspectraUnit spectrumUnit;

					// check if diff or int is allowed for the current unit
					if (GetUnitAfterDiffOrInt(SensorUnit.EnumValue, nrDiffOrInt, out spectrumUnit, IsPow, IsCep))
					{
						// Compares the current factor with the plain conversion factor from the
						// sensor to the derived unit. When GetUnitAfterDiffOrInt or this
						// conversion fails, the spectrum unit is left unchanged.
						double multFactorDefault = CalculateMultiplicationFactor(SensorUnit.EnumValue, spectrumUnit, out var bOkConv);

						if (bOkConv)
						{
							// A match adopts the derived unit. Clearing StringValue and then
							// setting EnumValue changes the existing SpectrumUnit object in place,
							// so any other holder of that instance sees the change.
							if (multFactorDefault == MultiplicationFactor)
							{
								SpectrumUnit.StringValue = null;
								SpectrumUnit.EnumValue = spectrumUnit;
							}
							else
							{
								// Otherwise a unit in the same group whose conversion ratio equals
								// the current factor is searched for. It is then given the
								// spectrum method's squared and log flags, so a custom factor can
								// still be shown as a named unit.
								if (GetUnitWithFactorBetweenUnitEqualTo(SensorUnit.EnumValue, MultiplicationFactor, nrDiffOrInt, out var spectrumUnit2))
								{
									SpectrumUnit.StringValue = null;
									SpectrumUnit.EnumValue = Convert(spectrumUnit2, IsPow, IsCep);
								}
								else
								{
									// No named unit fits the factor, so the text form is built
									// from the sensor unit's ToString with the factor printed in
									// front.
									SpectrumUnit.StringValue = SensorUnitToSpectrumUnit(SensorUnit.ToString(),
										nrDiffOrInt, IsPow, IsCep, MultiplicationFactor);
								}

							}
						}
					}
				}

			}

			// Runs on every path. It can change MultiplicationFactor only when both units are now
			// enum values in one group.
			UpdateMultiplicationFactor();
		}

		/// <summary>
		/// Resets MultiplicationFactor to the conversion between the current sensor and spectrum
		/// enum units. With a text unit on either side, or with units in different groups, the
		/// existing factor stays.
		/// </summary>
		public void UpdateMultiplicationFactor()
		{
			if (SensorUnit.IsEnumValue && SpectrumUnit.IsEnumValue)
			{
				double mf = CalculateMultiplicationFactor(SensorUnit.EnumValue, SpectrumUnit.EnumValue, out var ok);

				if (ok)
				{
					MultiplicationFactor = mf;
				}

			}
		}

		/// <summary>
		/// Strips squared and log forms from both units and asks their shared UnitGroup for the
		/// ratio. ok is false and the return value is only a marker when either unit has no group
		/// (1.0) or the groups differ (-1.0).
		/// </summary>
		public static double CalculateMultiplicationFactor(InspectraUnit input, InspectraUnit output, out bool ok)
		{
			input = Convert(input, false, false);
			output = Convert(output, false, false);

			UnitGroup uginput, ugoutput;

			uginput = GetUnitGroup(input);
			ugoutput = GetUnitGroup(output);

			// Text-free units without a table entry, such as hz or Custom, end here.
			if (uginput == null || ugoutput == null)
			{
				ok = false;
				return 1.0;
			}

			if (uginput != ugoutput)
			{
				ok = false;
				return -1.0;
			}
			else
			{
				ok = true;
				return uginput.GetMultiplicationFactor(input, output);
			}
		}

		/// <summary>
		/// Strict form: the string must equal a unit's text exactly.
		/// </summary>
		public static bool GetUnit(string stringValue, out InspectraUnit result)
		{
            return GetUnit(stringValue, false, out result);
		}

        /// <summary>
        /// Looks up the unit whose text, resolved from the Description attribute's id through
        /// EnumUtilityShared, matches the string. The first matching enum field in declaration
        /// order wins. With bAllowSmallDifferences, spaces are removed and case is ignored on both
        /// sides. stringValue must not be null, because Replace is called on it first.
        /// </summary>
        public static bool GetUnit(string stringValue, bool bAllowSmallDifferences, out InspectraUnit result)
        {
            // The normalised copy is used only by the loose comparison; the exact comparison uses
            // the original string.
            string stringValueToParse = stringValue.Replace(" ", "");
			stringValueToParse = stringValueToParse.ToLowerInvariant();

			// This value is left in result when nothing matches, so a false return still hands
			// back g; callers must check the return value, not the unit.
			result = InspectraUnit.g;

			var values = typeof(InspectraUnit).GetFields();

			foreach (var field in values)
			{
				var attribute =
					(System.ComponentModel.DescriptionAttribute)
					Attribute.GetCustomAttribute(field, typeof(System.ComponentModel.DescriptionAttribute));

				if (attribute != null)
				{
					var id = attribute.Description;
					var strValue = EnumUtilityShared.GetStringById(id);

					// The exact comparison runs first, so a string that already matches does not
					// depend on normalisation.
					var bOK = stringValue == strValue;

                    if (!bOK && bAllowSmallDifferences)
                    {
						var strValueVe = strValue.Replace(" ", "");
						strValueVe = strValueVe.ToLowerInvariant();

						bOK = stringValueToParse == strValueVe;
                    }

					if (bOK)
					{
						// Reading a static enum field through reflection ignores the object
						// argument, so the type passed here has no effect.
						result = (InspectraUnit)field.GetValue(typeof(InspectraUnit));
						return true;
					}
				}
			}

			return false;
        }

		/// <summary>
		/// Toggles between a unit and its squared partner in both directions, for plain and log
		/// units alike; for example, mmPerSec ↔ mmPerSecSquared and gLog ↔ gLogSquared. Convert and
		/// GetUnitGroup rely on this pairing.
		/// </summary>
		public static InspectraUnit GetPowerBelongingUnit(InspectraUnit unit)
		{
			switch (unit)
			{
				// squared => none power
				case InspectraUnit.micrometerLogSquared:
					return InspectraUnit.micrometerLog;
				case InspectraUnit.micrometerPerSec2LogSquared:
					return InspectraUnit.micrometerPerSec2Log;
				case InspectraUnit.micrometerPerSecLogSquared:
					return InspectraUnit.micrometerPerSecLog;
				case InspectraUnit.micrometerSec2LogSquared:
					return InspectraUnit.micrometerSec2Log;
				case InspectraUnit.micrometerSecLogSquared:
					return InspectraUnit.micrometerSecLog;
				case InspectraUnit.meterLogSquared:
					return InspectraUnit.mLog;
				case InspectraUnit.meterPerSec2LogSquared:
					return InspectraUnit.meterPerSec2Log;
				case InspectraUnit.meterPerSecLogSquared:
					return InspectraUnit.mPerSecLog;
				case InspectraUnit.meterSec2LogSquared:
					return InspectraUnit.meterSec2Log;
				case InspectraUnit.meterSecLogSquared:
					return InspectraUnit.meterSecLog;
				case InspectraUnit.milsLogSquared:
					return InspectraUnit.milsLog;
				case InspectraUnit.milsPerSec2LogSquared:
					return InspectraUnit.milsPerSec2Log;
				case InspectraUnit.milsPerSecLogSquared:
					return InspectraUnit.milsPerSecLog;
				case InspectraUnit.milsSec2LogSquared:
					return InspectraUnit.milsSec2Log;
				case InspectraUnit.milsSecLogSquared:
					return InspectraUnit.milsSecLog;
				case InspectraUnit.mmLogSquared:
					return InspectraUnit.mmLog;
				case InspectraUnit.mmPerSec2LogSquared:
					return InspectraUnit.mmPerSec2Log;
				case InspectraUnit.mmPerSecLogSquared:
					return InspectraUnit.mmPerSecLog;
				case InspectraUnit.mmSec2LogSquared:
					return InspectraUnit.mmSec2Log;
				case InspectraUnit.mmSecLogSquared:
					return InspectraUnit.mmSecLog;
				case InspectraUnit.meterSec2Squared:
					return InspectraUnit.meterSec2;
				case InspectraUnit.meterSecSquared:
					return InspectraUnit.meterSec;
				case InspectraUnit.meterPerSec2Squared:
					return InspectraUnit.meterPerSec2;
				case InspectraUnit.meterPerSecSquared:
					return InspectraUnit.mPerSec;
				case InspectraUnit.meterSquared:
					return InspectraUnit.m;
				case InspectraUnit.micrometerSec2Squared:
					return InspectraUnit.micrometerSec2;
				case InspectraUnit.micrometerSecSquared:
					return InspectraUnit.micrometerSec;
				case InspectraUnit.micrometerPerSec2Squared:
					return InspectraUnit.micrometerPerSec2;
				case InspectraUnit.micrometerPerSecSquared:
					return InspectraUnit.micrometerPerSec;
				case InspectraUnit.micrometerSquared:
					return InspectraUnit.micrometer;
				case InspectraUnit.mmSec2Squared:
					return InspectraUnit.mmSec2;
				case InspectraUnit.mmSecSquared:
					return InspectraUnit.mmSec;
				case InspectraUnit.mmPerSec2Squared:
					return InspectraUnit.mmPerSec2;
				case InspectraUnit.mmPerSecSquared:
					return InspectraUnit.mmPerSec;
				case InspectraUnit.mmSquared:
					return InspectraUnit.mm;
				case InspectraUnit.milsSec2Squared:
					return InspectraUnit.milsSec2;
				case InspectraUnit.milsSecSquared:
					return InspectraUnit.milsSec;
				case InspectraUnit.milsPerSec2Squared:
					return InspectraUnit.milsPerSec2;
				case InspectraUnit.milsPerSecSquared:
					return InspectraUnit.milsPerSec;
				case InspectraUnit.milsSquared:
					return InspectraUnit.mils;
				case InspectraUnit.inchSec2Squared:
					return InspectraUnit.inchSec2;
				case InspectraUnit.inchSecSquared:
					return InspectraUnit.inchSec;
                case InspectraUnit.inchPerSec2Squared:
					return InspectraUnit.inchPerSec2;
				case InspectraUnit.inPerSecSquared:
					return InspectraUnit.inPerSec;
				case InspectraUnit.inchSquared:
					return InspectraUnit.inch;
				case InspectraUnit.gSquared:
					return InspectraUnit.g;
				case InspectraUnit.UnitOfInputSignalSec2Squared:
					return InspectraUnit.UnitOfInputSignalSec2;
				case InspectraUnit.UnitOfInputSignalSecSquared:
					return InspectraUnit.UnitOfInputSignalSec;
				case InspectraUnit.UnitOfInputSignalPerSec2Squared:
					return InspectraUnit.UnitOfInputSignalPerSec2;
				case InspectraUnit.UnitOfInputSignalPerSecSquared:
					return InspectraUnit.UnitOfInputSignalPerSec;
				case InspectraUnit.UnitOfInputSignalSquared:
					return InspectraUnit.UnitOfInputSignal;

				// none squared => squared
				case InspectraUnit.micrometerLog:
					return InspectraUnit.micrometerLogSquared;
				case InspectraUnit.micrometerPerSec2Log:
					return InspectraUnit.micrometerPerSec2LogSquared;
				case InspectraUnit.micrometerPerSecLog:
					return InspectraUnit.micrometerPerSecLogSquared;
				case InspectraUnit.micrometerSec2Log:
					return InspectraUnit.micrometerSec2LogSquared;
				case InspectraUnit.micrometerSecLog:
					return InspectraUnit.micrometerSecLogSquared;
				case InspectraUnit.mLog:
					return InspectraUnit.meterLogSquared;
				case InspectraUnit.meterPerSec2Log:
					return InspectraUnit.meterPerSec2LogSquared;
				case InspectraUnit.mPerSecLog:
					return InspectraUnit.meterPerSecLogSquared;
				case InspectraUnit.meterSec2Log:
					return InspectraUnit.meterSec2LogSquared;
				case InspectraUnit.meterSecLog:
					return InspectraUnit.meterSecLogSquared;
				case InspectraUnit.milsLog:
					return InspectraUnit.milsLogSquared;
				case InspectraUnit.milsPerSec2Log:
					return InspectraUnit.milsPerSec2LogSquared;
				case InspectraUnit.milsPerSecLog:
					return InspectraUnit.milsPerSecLogSquared;
				case InspectraUnit.milsSec2Log:
					return InspectraUnit.milsSec2LogSquared;
				case InspectraUnit.milsSecLog:
					return InspectraUnit.milsSecLogSquared;
				case InspectraUnit.mmLog:
					return InspectraUnit.mmLogSquared;
				case InspectraUnit.mmPerSec2Log:
					return InspectraUnit.mmPerSec2LogSquared;
				case InspectraUnit.mmPerSecLog:
					return InspectraUnit.mmPerSecLogSquared;
				case InspectraUnit.mmSec2Log:
					return InspectraUnit.mmSec2LogSquared;
				case InspectraUnit.mmSecLog:
					return InspectraUnit.mmSecLogSquared;
				case InspectraUnit.meterSec2:
					return InspectraUnit.meterSec2Squared;
				case InspectraUnit.meterSec:
					return InspectraUnit.meterSecSquared;
				case InspectraUnit.meterPerSec2:
					return InspectraUnit.meterPerSec2Squared;
				case InspectraUnit.mPerSec:
					return InspectraUnit.meterPerSecSquared;
				case InspectraUnit.m:
					return InspectraUnit.meterSquared;
				case InspectraUnit.micrometerSec2:
					return InspectraUnit.micrometerSec2Squared;
				case InspectraUnit.micrometerSec:
					return InspectraUnit.micrometerSecSquared;
				case InspectraUnit.micrometerPerSec2:
					return InspectraUnit.micrometerPerSec2Squared;
				case InspectraUnit.micrometerPerSec:
					return InspectraUnit.micrometerPerSecSquared;
				case InspectraUnit.micrometer:
					return InspectraUnit.micrometerSquared;
				case InspectraUnit.mmSec2:
					return InspectraUnit.mmSec2Squared;
				case InspectraUnit.mmSec:
					return InspectraUnit.mmSecSquared;
				case InspectraUnit.mmPerSec2:
					return InspectraUnit.mmPerSec2Squared;
				case InspectraUnit.mmPerSec:
					return InspectraUnit.mmPerSecSquared;
				case InspectraUnit.mm:
					return InspectraUnit.mmSquared;
				case InspectraUnit.milsSec2:
					return InspectraUnit.milsSec2Squared;
				case InspectraUnit.milsSec:
					return InspectraUnit.milsSecSquared;
				case InspectraUnit.milsPerSec2:
					return InspectraUnit.milsPerSec2Squared;
				case InspectraUnit.milsPerSec:
					return InspectraUnit.milsPerSecSquared;
				case InspectraUnit.mils:
					return InspectraUnit.milsSquared;
				case InspectraUnit.inchSec2:
					return InspectraUnit.inchSec2Squared;
				case InspectraUnit.inchSec:
					return InspectraUnit.inchSecSquared;
				case InspectraUnit.inchPerSec2:
					return InspectraUnit.inchPerSec2Squared;
				case InspectraUnit.inPerSec:
					return InspectraUnit.inPerSecSquared;
				case InspectraUnit.inch:
					return InspectraUnit.inchSquared;
				case InspectraUnit.g:
					return InspectraUnit.gSquared;
				case InspectraUnit.UnitOfInputSignalSec2:
					return InspectraUnit.UnitOfInputSignalSec2Squared;
				case InspectraUnit.UnitOfInputSignalSec:
					return InspectraUnit.UnitOfInputSignalSecSquared;
				case InspectraUnit.UnitOfInputSignalPerSec2:
					return InspectraUnit.UnitOfInputSignalPerSec2Squared;
				case InspectraUnit.UnitOfInputSignalPerSec:
					return InspectraUnit.UnitOfInputSignalPerSecSquared;
				case InspectraUnit.UnitOfInputSignal:
					return InspectraUnit.UnitOfInputSignalSquared;

				// log
				case InspectraUnit.gLog:
					return InspectraUnit.gLogSquared;
				case InspectraUnit.inchLog:
					return InspectraUnit.inchLogSquared;
				case InspectraUnit.inchSecLog:
					return InspectraUnit.inchSecLogSquared;
				case InspectraUnit.inchSec2Log:
					return InspectraUnit.inchSec2LogSquared;
				case InspectraUnit.inchPerSec2Log:
					return InspectraUnit.inchPerSec2LogSquared;
				case InspectraUnit.inPerSecLog:
					return InspectraUnit.inPerSecLogSquared;
				case InspectraUnit.UnitOfInputSignalSecLog:
					return InspectraUnit.UnitOfInputSignalSecLogSquared;
				case InspectraUnit.UnitOfInputSignalSec2Log:
					return InspectraUnit.UnitOfInputSignalSec2LogSquared;
				case InspectraUnit.UnitOfInputSignalPerSecLog:
					return InspectraUnit.UnitOfInputSignalPerSecLogSquared;
				case InspectraUnit.UnitOfInputSignalPerSec2Log:
					return InspectraUnit.UnitOfInputSignalPerSec2LogSquared;
				case InspectraUnit.UnitOfInputSignalLog:
					return InspectraUnit.UnitOfInputSignalLogSquared;
				case InspectraUnit.paLog:
					return InspectraUnit.paLogSquared;

				// log squared
				case InspectraUnit.gLogSquared:
					return InspectraUnit.gLog;
				case InspectraUnit.inchLogSquared:
					return InspectraUnit.inchLog;
				case InspectraUnit.inchSecLogSquared:
					return InspectraUnit.inchSecLog;
				case InspectraUnit.inchSec2LogSquared:
					return InspectraUnit.inchSec2Log;
				case InspectraUnit.inchPerSec2LogSquared:
					return InspectraUnit.inchPerSec2Log;
				case InspectraUnit.inPerSecLogSquared:
					return InspectraUnit.inPerSecLog;
				case InspectraUnit.UnitOfInputSignalSecLogSquared:
					return InspectraUnit.UnitOfInputSignalSecLog;
				case InspectraUnit.UnitOfInputSignalSec2LogSquared:
					return InspectraUnit.UnitOfInputSignalSec2Log;
				case InspectraUnit.UnitOfInputSignalPerSecLogSquared:
					return InspectraUnit.UnitOfInputSignalPerSecLog;
				case InspectraUnit.UnitOfInputSignalPerSec2LogSquared:
					return InspectraUnit.UnitOfInputSignalPerSec2Log;
				case InspectraUnit.UnitOfInputSignalLogSquared:
					return InspectraUnit.UnitOfInputSignalLog;
				case InspectraUnit.paLogSquared:
					return InspectraUnit.paLog;

				// no log
				case InspectraUnit.pa:
					return InspectraUnit.paSquared;
				case InspectraUnit.paSquared:
					return InspectraUnit.pa;

				// Units without a squared partner (hz, rpm, Unitless and others) map to Custom,
				// which has no group and makes later conversions fail.
				default:
					return InspectraUnit.Custom;
			}
		}

		/// <summary>
		/// Toggles between a unit and its log partner, keeping any squaring; for example, mm ↔
		/// mmLog and mmSquared ↔ mmLogSquared. Units without a partner map to Custom.
		/// </summary>
		public static InspectraUnit GetLogBelongingUnit(InspectraUnit unit)
		{
			switch (unit)
			{
				// log => none log
				case InspectraUnit.gLog:
					return InspectraUnit.g;
				case InspectraUnit.gLogSquared:
					return InspectraUnit.gSquared;
				case InspectraUnit.inchLog:
					return InspectraUnit.inch;
				case InspectraUnit.inchSecLog:
					return InspectraUnit.inchSec;
				case InspectraUnit.inchSec2Log:
					return InspectraUnit.inchSec2;
				case InspectraUnit.inchPerSec2Log:
					return InspectraUnit.inchPerSec2;
				case InspectraUnit.inPerSecLog:
					return InspectraUnit.inPerSec;

				// log squared => squared
				case InspectraUnit.inchLogSquared:
					return InspectraUnit.inchSquared;
				case InspectraUnit.inchSecLogSquared:
					return InspectraUnit.inchSecSquared;
				case InspectraUnit.inchSec2LogSquared:
					return InspectraUnit.inchSec2Squared;
				case InspectraUnit.inchPerSec2LogSquared:
					return InspectraUnit.inchPerSec2Squared;
				case InspectraUnit.inPerSecLogSquared:
					return InspectraUnit.inPerSecSquared;

				// none log => log
				case InspectraUnit.g:
					return InspectraUnit.gLog;
				case InspectraUnit.gSquared:
					return InspectraUnit.gLogSquared;
				case InspectraUnit.inch:
					return InspectraUnit.inchLog;
				case InspectraUnit.inchSquared:
					return InspectraUnit.inchLogSquared;
				case InspectraUnit.inchSec:
					return InspectraUnit.inchSecLog;
				case InspectraUnit.inchSecSquared:
					return InspectraUnit.inchSecLogSquared;
				case InspectraUnit.inchSec2:
					return InspectraUnit.inchSec2Log;
				case InspectraUnit.inchSec2Squared:
					return InspectraUnit.inchSec2LogSquared;
				case InspectraUnit.inchPerSec2:
					return InspectraUnit.inchPerSec2Log;
				case InspectraUnit.inchPerSec2Squared:
					return InspectraUnit.inchPerSec2LogSquared;
				case InspectraUnit.inPerSec:
					return InspectraUnit.inPerSecLog;
				case InspectraUnit.inPerSecSquared:
					return InspectraUnit.inPerSecLogSquared;
                case InspectraUnit.UnitOfInputSignal:
                    return InspectraUnit.UnitOfInputSignalLog;
                case InspectraUnit.UnitOfInputSignalSec:
                    return InspectraUnit.UnitOfInputSignalSecLog;
                case InspectraUnit.UnitOfInputSignalSec2:
                    return InspectraUnit.UnitOfInputSignalSec2Log;
                case InspectraUnit.UnitOfInputSignalPerSec:
                    return InspectraUnit.UnitOfInputSignalPerSecLog;
                case InspectraUnit.UnitOfInputSignalPerSec2:
                    return InspectraUnit.UnitOfInputSignalPerSec2Log;
                case InspectraUnit.UnitOfInputSignalSquared:
                    return InspectraUnit.UnitOfInputSignalLogSquared;
                case InspectraUnit.UnitOfInputSignalSecSquared:
                    return InspectraUnit.UnitOfInputSignalSecLogSquared;
                case InspectraUnit.UnitOfInputSignalSec2Squared:
                    return InspectraUnit.UnitOfInputSignalSec2LogSquared;
                case InspectraUnit.UnitOfInputSignalPerSecSquared:
                    return InspectraUnit.UnitOfInputSignalPerSecLogSquared;
                case InspectraUnit.UnitOfInputSignalPerSec2Squared:
                    return InspectraUnit.UnitOfInputSignalPerSec2LogSquared;

                case InspectraUnit.mils:
					return InspectraUnit.milsLog;
				case InspectraUnit.milsSquared:
					return InspectraUnit.milsLogSquared;
				case InspectraUnit.milsSec:
					return InspectraUnit.milsSecLog;
				case InspectraUnit.milsSec2:
					return InspectraUnit.milsSec2Log;
				case InspectraUnit.milsPerSec:
					return InspectraUnit.milsPerSecLog;
				case InspectraUnit.milsPerSec2:
					return InspectraUnit.milsPerSec2Log;
				case InspectraUnit.milsSecSquared:
					return InspectraUnit.milsSecLogSquared;
				case InspectraUnit.milsSec2Squared:
					return InspectraUnit.milsSec2LogSquared;
				case InspectraUnit.milsPerSecSquared:
					return InspectraUnit.milsPerSecLogSquared;
				case InspectraUnit.milsPerSec2Squared:
					return InspectraUnit.milsPerSec2LogSquared;

				case InspectraUnit.mm:
					return InspectraUnit.mmLog;
				case InspectraUnit.mmSquared:
					return InspectraUnit.mmLogSquared;
				case InspectraUnit.mmSec:
					return InspectraUnit.mmSecLog;
				case InspectraUnit.mmSec2:
					return InspectraUnit.mmSec2Log;
				case InspectraUnit.mmPerSec:
					return InspectraUnit.mmPerSecLog;
				case InspectraUnit.mmPerSec2:
					return InspectraUnit.mmPerSec2Log;
				case InspectraUnit.mmSecSquared:
					return InspectraUnit.mmSecLogSquared;
				case InspectraUnit.mmSec2Squared:
					return InspectraUnit.mmSec2LogSquared;
				case InspectraUnit.mmPerSecSquared:
					return InspectraUnit.mmPerSecLogSquared;
				case InspectraUnit.mmPerSec2Squared:
					return InspectraUnit.mmPerSec2LogSquared;

				case InspectraUnit.micrometer:
					return InspectraUnit.micrometerLog;
				case InspectraUnit.micrometerSquared:
					return InspectraUnit.micrometerLogSquared;
				case InspectraUnit.micrometerSec:
					return InspectraUnit.micrometerSecLog;
				case InspectraUnit.micrometerSec2:
					return InspectraUnit.micrometerSec2Log;
				case InspectraUnit.micrometerPerSec:
					return InspectraUnit.micrometerPerSecLog;
				case InspectraUnit.micrometerPerSec2:
					return InspectraUnit.micrometerPerSec2Log;
				case InspectraUnit.micrometerSecSquared:
					return InspectraUnit.micrometerSecLogSquared;
				case InspectraUnit.micrometerSec2Squared:
					return InspectraUnit.micrometerSec2LogSquared;
				case InspectraUnit.micrometerPerSecSquared:
					return InspectraUnit.micrometerPerSecLogSquared;
				case InspectraUnit.micrometerPerSec2Squared:
					return InspectraUnit.micrometerPerSec2LogSquared;

				case InspectraUnit.m:
					return InspectraUnit.mLog;
				case InspectraUnit.meterSquared:
					return InspectraUnit.meterLogSquared;
				case InspectraUnit.meterSec:
					return InspectraUnit.meterSecLog;
				case InspectraUnit.meterSec2:
					return InspectraUnit.meterSec2Log;
				case InspectraUnit.mPerSec:
					return InspectraUnit.mPerSecLog;
				case InspectraUnit.meterPerSec2:
					return InspectraUnit.meterPerSec2Log;
				case InspectraUnit.meterSecSquared:
					return InspectraUnit.meterSecLogSquared;
				case InspectraUnit.meterSec2Squared:
					return InspectraUnit.meterSec2LogSquared;
				case InspectraUnit.meterPerSecSquared:
					return InspectraUnit.meterPerSecLogSquared;
				case InspectraUnit.meterPerSec2Squared:
					return InspectraUnit.meterPerSec2LogSquared;
				case InspectraUnit.pa:
					return InspectraUnit.paLog;
				case InspectraUnit.paSquared:
					return InspectraUnit.paLogSquared;

                case InspectraUnit.UnitOfInputSignalLog:
                    return InspectraUnit.UnitOfInputSignal;
                case InspectraUnit.UnitOfInputSignalSecLog:
                    return InspectraUnit.UnitOfInputSignalSec;
                case InspectraUnit.UnitOfInputSignalSec2Log:
                    return InspectraUnit.UnitOfInputSignalSec2;
                case InspectraUnit.UnitOfInputSignalPerSecLog:
                    return InspectraUnit.UnitOfInputSignalPerSec;
                case InspectraUnit.UnitOfInputSignalPerSec2Log:
                    return InspectraUnit.UnitOfInputSignalPerSec2;
                case InspectraUnit.UnitOfInputSignalLogSquared:
                    return InspectraUnit.UnitOfInputSignalSquared;
                case InspectraUnit.UnitOfInputSignalSecLogSquared:
                    return InspectraUnit.UnitOfInputSignalSecSquared;
                case InspectraUnit.UnitOfInputSignalSec2LogSquared:
                    return InspectraUnit.UnitOfInputSignalSec2Squared;
                case InspectraUnit.UnitOfInputSignalPerSecLogSquared:
                    return InspectraUnit.UnitOfInputSignalPerSecSquared;
                case InspectraUnit.UnitOfInputSignalPerSec2LogSquared:
                    return InspectraUnit.UnitOfInputSignalPerSec2Squared;

                case InspectraUnit.milsLog:
					return InspectraUnit.mils;
				case InspectraUnit.milsSecLog:
					return InspectraUnit.milsSec;
				case InspectraUnit.milsSec2Log:
					return InspectraUnit.milsSec2;
				case InspectraUnit.milsPerSecLog:
					return InspectraUnit.milsPerSec;
				case InspectraUnit.milsPerSec2Log:
					return InspectraUnit.milsPerSec2;
				case InspectraUnit.milsLogSquared:
					return InspectraUnit.milsSquared;
				case InspectraUnit.milsSecLogSquared:
					return InspectraUnit.milsSecSquared;
				case InspectraUnit.milsSec2LogSquared:
					return InspectraUnit.milsSec2Squared;
				case InspectraUnit.milsPerSecLogSquared:
					return InspectraUnit.milsPerSecSquared;
				case InspectraUnit.milsPerSec2LogSquared:
					return InspectraUnit.milsPerSec2Squared;

				case InspectraUnit.mmLog:
					return InspectraUnit.mm;
				case InspectraUnit.mmSecLog:
					return InspectraUnit.mmSec;
				case InspectraUnit.mmSec2Log:
					return InspectraUnit.mmSec2;
				case InspectraUnit.mmPerSecLog:
					return InspectraUnit.mmPerSec;
				case InspectraUnit.mmPerSec2Log:
					return InspectraUnit.mmPerSec2;
				case InspectraUnit.mmLogSquared:
					return InspectraUnit.mmSquared;
				case InspectraUnit.mmSecLogSquared:
					return InspectraUnit.mmSecSquared;
				case InspectraUnit.mmSec2LogSquared:
					return InspectraUnit.mmSec2Squared;
				case InspectraUnit.mmPerSecLogSquared:
					return InspectraUnit.mmPerSecSquared;
				case InspectraUnit.mmPerSec2LogSquared:
					return InspectraUnit.mmPerSec2Squared;

				case InspectraUnit.micrometerLog:
					return InspectraUnit.micrometer;
				case InspectraUnit.micrometerSecLog:
					return InspectraUnit.micrometerSec;
				case InspectraUnit.micrometerSec2Log:
					return InspectraUnit.micrometerSec2;
				case InspectraUnit.micrometerPerSecLog:
					return InspectraUnit.micrometerPerSec;
				case InspectraUnit.micrometerPerSec2Log:
					return InspectraUnit.micrometerPerSec2;
				case InspectraUnit.micrometerLogSquared:
					return InspectraUnit.micrometerSquared;
				case InspectraUnit.micrometerSecLogSquared:
					return InspectraUnit.micrometerSecSquared;
				case InspectraUnit.micrometerSec2LogSquared:
					return InspectraUnit.micrometerSec2Squared;
				case InspectraUnit.micrometerPerSecLogSquared:
					return InspectraUnit.micrometerPerSecSquared;
				case InspectraUnit.micrometerPerSec2LogSquared:
					return InspectraUnit.micrometerPerSec2Squared;

				case InspectraUnit.mLog:
					return InspectraUnit.m;
				case InspectraUnit.mPerSecLog:
					return InspectraUnit.mPerSec;
				case InspectraUnit.meterSecLog:
					return InspectraUnit.meterSec;
				case InspectraUnit.meterSec2Log:
					return InspectraUnit.meterSec2;
				case InspectraUnit.meterPerSec2Log:
					return InspectraUnit.meterPerSec2;
				case InspectraUnit.meterLogSquared:
					return InspectraUnit.meterSquared;
				case InspectraUnit.meterPerSecLogSquared:
					return InspectraUnit.meterPerSecSquared;
				case InspectraUnit.meterSecLogSquared:
					return InspectraUnit.meterSecSquared;
				case InspectraUnit.meterSec2LogSquared:
					return InspectraUnit.meterSec2Squared;
				case InspectraUnit.meterPerSec2LogSquared:
					return InspectraUnit.meterPerSec2Squared;

				case InspectraUnit.paLog:
					return InspectraUnit.pa;
				case InspectraUnit.paLogSquared:
					return InspectraUnit.paSquared;
				default:
					return InspectraUnit.Custom;
			}
		}

		/// <summary>
		/// True for the squared and log-squared units in these cases; every other unit, including
		/// Custom, is treated as not squared.
		/// </summary>
		public static bool IsPower(InspectraUnit unit)
		{
			switch (unit)
			{
				// squared
				case InspectraUnit.milsSquared:
				case InspectraUnit.inchSquared:
				case InspectraUnit.inPerSecSquared:
				case InspectraUnit.gSquared:
				case InspectraUnit.mmSquared:
				case InspectraUnit.mmPerSecSquared:
				case InspectraUnit.mmPerSec2Squared:
				case InspectraUnit.UnitOfInputSignalSquared:
				case InspectraUnit.UnitOfInputSignalSec2Squared:
				case InspectraUnit.UnitOfInputSignalPerSec2Squared:
				case InspectraUnit.UnitOfInputSignalPerSecSquared:
				case InspectraUnit.UnitOfInputSignalSecSquared:
                case InspectraUnit.inchPerSec2Squared:
				case InspectraUnit.milsPerSecSquared:
				case InspectraUnit.milsPerSec2Squared:
				case InspectraUnit.milsSecSquared:
				case InspectraUnit.milsSec2Squared:
				case InspectraUnit.mmSecSquared:
				case InspectraUnit.mmSec2Squared:
				case InspectraUnit.inchSecSquared:
				case InspectraUnit.inchSec2Squared:
					
				case InspectraUnit.micrometerSquared:
				case InspectraUnit.micrometerPerSecSquared:
				case InspectraUnit.micrometerPerSec2Squared:
				case InspectraUnit.micrometerSecSquared:
				case InspectraUnit.micrometerSec2Squared:
				case InspectraUnit.paSquared:
				case InspectraUnit.meterSquared:
				case InspectraUnit.meterPerSecSquared:
				case InspectraUnit.meterPerSec2Squared:
				case InspectraUnit.meterSecSquared:
				case InspectraUnit.meterSec2Squared:

					// log squared
				case InspectraUnit.milsLogSquared:
				case InspectraUnit.inchLogSquared:
                case InspectraUnit.inchPerSec2LogSquared:
				case InspectraUnit.inPerSecLogSquared:
				case InspectraUnit.gLogSquared:
				case InspectraUnit.mmLogSquared:
				case InspectraUnit.mmPerSecLogSquared:
				case InspectraUnit.mmPerSec2LogSquared:
				case InspectraUnit.UnitOfInputSignalLogSquared:
				case InspectraUnit.UnitOfInputSignalSec2LogSquared:
				case InspectraUnit.UnitOfInputSignalPerSec2LogSquared:
				case InspectraUnit.UnitOfInputSignalPerSecLogSquared:
				case InspectraUnit.UnitOfInputSignalSecLogSquared:
				case InspectraUnit.milsPerSecLogSquared:
				case InspectraUnit.milsPerSec2LogSquared:
				case InspectraUnit.milsSecLogSquared:
				case InspectraUnit.milsSec2LogSquared:
				case InspectraUnit.mmSecLogSquared:
				case InspectraUnit.mmSec2LogSquared:
				case InspectraUnit.inchSecLogSquared:
				case InspectraUnit.inchSec2LogSquared:

				case InspectraUnit.micrometerLogSquared:
				case InspectraUnit.micrometerPerSecLogSquared:
				case InspectraUnit.micrometerPerSec2LogSquared:
				case InspectraUnit.micrometerSecLogSquared:
				case InspectraUnit.micrometerSec2LogSquared:
				case InspectraUnit.paLogSquared:
				case InspectraUnit.meterLogSquared:
				case InspectraUnit.meterPerSecLogSquared:
				case InspectraUnit.meterPerSec2LogSquared:
				case InspectraUnit.meterSecLogSquared:
				case InspectraUnit.meterSec2LogSquared:
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Relies on the enum declaring every log unit, and nothing else, between gLog and
		/// meterSec2LogSquared; adding a log unit outside that range or a plain unit inside it
		/// changes this answer.
		/// </summary>
		public static bool IsLog(InspectraUnit unit)
		{
			if (unit >= InspectraUnit.gLog && unit <= InspectraUnit.meterSec2LogSquared)
				return true;

			return false;
		}

		/// <summary>
		/// Brings a unit to the requested squared and log state by toggling each flag at most once.
		/// For example, mmPerSec with power and log both requested becomes mmPerSecSquared, then
		/// mmPerSecLogSquared. If the first toggle yields Custom, the log step finds no partner for
		/// it, and the result is Custom.
		/// </summary>
		public static InspectraUnit Convert(InspectraUnit unit, bool bPower, bool bLog)
		{
			if (IsPower(unit) != bPower)
			{
				unit = GetPowerBelongingUnit(unit);
			}

			if (IsLog(unit) != bLog)
			{
				unit = GetLogBelongingUnit(unit);
			}

			return unit;
		}

		/// <summary>
		/// Shifts the unit by the level step while keeping its squared and log state, then forces
		/// the state requested by the caller; UpdateSpectrumUnits passes the spectrum method's
		/// IsPow and IsCep.
		/// </summary>
		public static bool GetUnitAfterDiffOrInt(InspectraUnit unit, int diffOrInt, out InspectraUnit output, bool squared, bool log)
		{
			if (!GetUnitAfterDiffOrInt(unit, diffOrInt, out output))
			{
				return false;
			}

			else
			{
				output = Convert(output, squared, log);
                return true;
			}
		}

        /// <summary>
        /// Finds the unit diffOrInt levels away from the given unit in the same group and gives it
        /// back the input's squared and log state. It tries the unit's own family first and then
        /// any family in the group. Returns false, with output left at g, when the unit has no
        /// group or no unit sits at the target level.
        /// </summary>
        public static bool GetUnitAfterDiffOrInt(InspectraUnit unit, int diffOrInt, out InspectraUnit output)
        {
			output = InspectraUnit.g;

            bool log = IsLog(unit);
            bool power = IsPower(unit);

			// The unit table holds only plain units, so the squared and log forms are removed
			// before the lookup and restored at the end.
			unit = Convert(unit, false, false); // remove log and squaring

			var uginput = GetUnitGroup(unit);

			if (uginput == null)
			{
				return false;
			}

			var miniUGinpout = uginput.GetMiniUnitGroup(unit);

			bool bOk = miniUGinpout.GetUnitAfterDiffOrIntLevel(unit, diffOrInt, out output);

            if (!bOk)
			{
				// Used when the unit's own family has no unit at the target level. For example, g
				// sits alone at level -2, so integrating once takes the first family in
				// MiniUnitGroups order that has a level -1 unit.
				double fact = miniUGinpout.GetIntegrationDifferentiationLevel(unit);

				foreach (var minigroup in uginput.MiniUnitGroups)
				{
					foreach (var minigroupunit in minigroup.Units)
					{
						if (minigroup.GetIntegrationDifferentiationLevel(minigroupunit) == fact + diffOrInt) 
						{
							output = minigroupunit;
							bOk = true;
							break;
						}
					}

					if (bOk)
						break;
				}
			}

            if (!bOk)
				return false;

			// For example, mmPerSec2Squared integrated once comes out as mmPerSecSquared.
			output = Convert(output, power, log);
			return true;
		}

		/// <summary>
		/// Finds the group for a plain unit, or for a squared unit through its plain partner. Log
		/// units are not found unless Convert has stripped them first. Returns null for units
		/// outside the table.
		/// </summary>
		public static UnitGroup GetUnitGroup(InspectraUnit unit)
		{
			if (equivalentUnitsDict == null)
			{
				InitFactors();
			}

			UnitGroup ug;

			if (equivalentUnitsDict.TryGetValue(unit, out ug))
			{
				return ug;
			}

			if (equivalentUnitsDict.TryGetValue(GetPowerBelongingUnit(unit), out ug))
			{
				return ug;
			}

            // not found
            return null;
		}

		/// <summary>
		/// Lists every unit in the same group at the unit's level plus diffOrInt, across all
		/// families. It looks the unit up directly, so squared, log and unknown units give an empty
		/// list. For example, mm (level 0) with -1 gives the velocity units of all five length
		/// families.
		/// </summary>
		public static List<InspectraUnit> GetUnitWithIntOrDiffDifference(InspectraUnit unit, int diffOrInt)
		{
			List<InspectraUnit> equivalentUnits = new List<InspectraUnit>();

			UnitGroup ug;

			// Reads the table without the null check used elsewhere; it depends on the static
			// constructor having run.
			if (!equivalentUnitsDict.TryGetValue(unit, out ug))
			{
				return equivalentUnits;
			}

			var lvl = ug.GetMiniUnitGroup(unit).GetIntegrationDifferentiationLevel(unit) + diffOrInt;

			foreach (var miniUnitGroup in ug.MiniUnitGroups)
			{
				foreach (var u in miniUnitGroup.Units)
				{
					if (miniUnitGroup.GetIntegrationDifferentiationLevel(u) == lvl)
					{
						equivalentUnits.Add(u);
					}
				}
			}

			return equivalentUnits;
		}

		/// <summary>
		/// Reports whether two units convert within one group once squared and log forms are
		/// stripped. On success, nbDiffOrInt is the output's level minus the input's. For example,
		/// mmPerSec2 (-2) to inchSec (1) gives 3, and g (-2) to mPerSec (-1) gives 1.
		/// </summary>
		public static bool HasSameUnitGroup(InspectraUnit inUnit, InspectraUnit outUnit, out int nbDiffOrInt)
		{
			nbDiffOrInt = 0;

			inUnit = Convert(inUnit, false, false);
			outUnit = Convert(outUnit, false, false);

			if (equivalentUnitsDict == null)
			{
				InitFactors();
			}

			UnitGroup ugInput, ugOutput;

			ugInput = GetUnitGroup(inUnit);
			ugOutput = GetUnitGroup(outUnit);

			if (ugInput != ugOutput || ugInput == null || ugOutput == null)
			{
				return false;
			}

			MiniUnitGroup miniugInput, miniugOutput;

			miniugInput = ugInput.GetMiniUnitGroup(inUnit);
			miniugOutput = ugOutput.GetMiniUnitGroup(outUnit);

			int inLvl, outLvl;

			inLvl = miniugInput.GetIntegrationDifferentiationLevel(inUnit);
			outLvl = miniugOutput.GetIntegrationDifferentiationLevel(outUnit);

			nbDiffOrInt = outLvl - inLvl;
			return true;
		}

		/// <summary>
		/// Builds a text spectrum unit from a text sensor unit. One or two integrations append "*s"
		/// or "*s²" (s being the seconds abbreviation); differentiations append "/s" or "/s²". A
		/// factor other than 1 is shown as its reciprocal rounded to four places. Log wraps the
		/// text in log( ); squaring wraps it in parentheses with ² when anything else was applied.
		/// For example, "V", -1, squared, factor 0.5 gives "(2 V/s)²".
		/// </summary>
		public static string SensorUnitToSpectrumUnit(string sensorUnit, int numberOfDifferentiateOrIntegrate, bool squareTrue, bool logTrue, double multiplicationFactor)
        {
			if (string.IsNullOrEmpty(sensorUnit))
            {
				return "";
            }

			var stringOfUnit = sensorUnit;

			// Counts beyond ±2 fall through both branches and leave the unit text unchanged.
			if (numberOfDifferentiateOrIntegrate != 0)
			{
				var frequencyDomainUnit = Properties.Resources.SecondAbbreviation;

				if (numberOfDifferentiateOrIntegrate > 0)
				{
					if (Math.Abs(numberOfDifferentiateOrIntegrate) == 1)
						stringOfUnit = stringOfUnit + "*" + frequencyDomainUnit;
					else if (Math.Abs(numberOfDifferentiateOrIntegrate) == 2)
						stringOfUnit = stringOfUnit + "*" + frequencyDomainUnit + "²";

				}
				else
				{
					if (Math.Abs(numberOfDifferentiateOrIntegrate) == 1)
						stringOfUnit = stringOfUnit + "/" + frequencyDomainUnit;
					else if (Math.Abs(numberOfDifferentiateOrIntegrate) == 2)
						stringOfUnit = stringOfUnit + "/" + frequencyDomainUnit + "²";
				}
			}

			if (multiplicationFactor != 1.0)
			{
				// The number is turned into text with the current culture's default formatting.
				stringOfUnit = Math.Round(1 / multiplicationFactor, 4) + " " + stringOfUnit;
			}

			if (logTrue)
			{
				// log for letter with symbols
				stringOfUnit = "log(" + stringOfUnit + ")";
			}

			if (squareTrue)
			{
				// Parentheses are added only when the text already contains an operator, factor or
				// log; a bare "g" becomes "g²". The single | operators evaluate all three
				// conditions.
				if (multiplicationFactor != 1.0 | logTrue | numberOfDifferentiateOrIntegrate != 0)
				{
					return "(" + stringOfUnit + ")²";
				}
				else
				{
					return stringOfUnit + "²";
				}
			}

			return stringOfUnit;
        }


		/// <summary>
		/// Finds a unit whose conversion ratio from the input matches factor and that sits
		/// nbDiffOrInt levels away from the input. The input's squared and log state is kept.
		/// Returns false with Custom when the input has no group, and false with g when no family
		/// matches.
		/// </summary>
		public static bool GetUnitWithFactorBetweenUnitEqualTo(InspectraUnit input, double factor, int nbDiffOrInt, out InspectraUnit output)
		{
			output = InspectraUnit.g;

			bool power = IsPower(input);
			bool log = IsLog(input);

			input = Convert(input, false, false);

			var uginput = GetUnitGroup(input);

			if (uginput == null)
			{
				output = InspectraUnit.Custom;
				return false;
			}

            int MaxIterationForGoodFactor = 5;

			var miniUGinput = uginput.GetMiniUnitGroup(input);

			// Adjusts the wanted ratio by the input family's coefficient so the search can be made
			// against the group's per-family factors.
			var targetFactor = factor * uginput.GetFactor(miniUGinput);

			// The iteration limit of 5 is passed straight to UnitGroup, which decides how it is
			// used.
			var bestMiniUG = uginput.GetMiniUnitGroupWithFactor(targetFactor, MaxIterationForGoodFactor);

			bool bOk = false;

			if (bestMiniUG != null)
			{
				int target = miniUGinput.GetIntegrationDifferentiationLevel(input) + nbDiffOrInt;

				// The loop does not stop at the first match, so if several units shared the target
				// level, the last one would be chosen.
				foreach (var unit in bestMiniUG.Units)
				{
					if (bestMiniUG.GetIntegrationDifferentiationLevel(unit) == target)
					{
						output = unit;
						bOk = true;
					}
				}
			}

            if (bOk == true)
            {
				// UpdateSpectrumUnits converts the result again to the spectrum method's squared
				// and log state.
				output = Convert(output, power, log);
				return true;
			} 

			return false;
		}

		/// <summary>
		/// Builds the unit table: one group for the input-signal placeholder units, one for the
		/// mechanical length, velocity and acceleration units, and one for pa. Each unit is paired
		/// with an integration level. Dictionary.Add throws on a repeated key, so a unit may appear
		/// in only one list.
		/// </summary>
		private static void InitFactors()
		{
			equivalentUnitsDict = new Dictionary <InspectraUnit, UnitGroup>();

			// Order line
			var UnitGroupInput = new List<InspectraUnit>()
			{
				InspectraUnit.UnitOfInputSignal,
				InspectraUnit.UnitOfInputSignalPerSec,
				InspectraUnit.UnitOfInputSignalPerSec2,
				InspectraUnit.UnitOfInputSignalSec,
				InspectraUnit.UnitOfInputSignalSec2
			};

			// Levels are paired by position with the units above: UnitOfInputSignal 0, PerSec -1,
			// PerSec2 -2, Sec 1, Sec2 2. Keep both lists in the same order when adding a unit.
			var LvlOrderGraphInput = new List<int>()
			{
				0,
				-1,
				-2,
				1,
				2
			};


			var miniUGOrderInput = new MiniUnitGroup(UnitGroupInput, LvlOrderGraphInput);

			// One family with coefficient 1, so conversion within this group never changes scale.
			var UnitGroupOrderInput = new UnitGroup(new List<MiniUnitGroup>() {miniUGOrderInput},
				new List<double>() {1}, miniUGOrderInput);



			// inch line
			var UnitGroupOutputInchA2 = new List<InspectraUnit>()
			{
				InspectraUnit.mmPerSec2,
				InspectraUnit.mmPerSec,
				InspectraUnit.mm,
				InspectraUnit.mmSec,
				InspectraUnit.mmSec2
			};

			// Each mechanical family runs from -2 (per second squared) through 0 (length) to 2
			// (length times seconds squared). Integrating one step moves one position right in its
			// list.
			var LvlMMGraphOutput = new List<int>()
			{
				-2,
				-1,
				0,
				1,
				2
			};

			var miniUGOutputMMA2 = new MiniUnitGroup(UnitGroupOutputInchA2, LvlMMGraphOutput);


			var UnitGroupOutputInchA1 = new List<InspectraUnit>()
			{
				InspectraUnit.inchPerSec2,
				InspectraUnit.inPerSec,
				InspectraUnit.inch,
				InspectraUnit.inchSec,
				InspectraUnit.inchSec2
			};

			var LvlInchGraphOutput = new List<int>()
			{
				-2,
				-1,
				0,
				1,
				2
			};

			var miniUGOutputInch = new MiniUnitGroup(UnitGroupOutputInchA1, LvlInchGraphOutput);

			
			var UnitGroupOutputMilsA0 = new List<InspectraUnit>()
			{
				InspectraUnit.milsPerSec2,
				InspectraUnit.milsPerSec,
				InspectraUnit.mils,
				InspectraUnit.milsSec,
				InspectraUnit.milsSec2
			};

			var LvlMilsGraphOutput = new List<int>()
			{
				-2,
				-1,
				0,
				1,
				2
			};

			var miniUGOutputMils = new MiniUnitGroup(UnitGroupOutputMilsA0, LvlMilsGraphOutput);


			var UnitGroupOutputInchA3Pos = new List<InspectraUnit>()
			{
				InspectraUnit.g,
			};

			// g is the only unit in its family and sits at the acceleration level, so its
			// integrations reach other families only through GetUnitAfterDiffOrInt's fallback
			// scan.
			var LvlInchGraphAPos = new List<int>()
			{
				-2
			};

			var miniUGOutputInchAPos = new MiniUnitGroup(UnitGroupOutputInchA3Pos, LvlInchGraphAPos);



			var UnitGroupOutputMeterA2 = new List<InspectraUnit>()
			{
				InspectraUnit.meterPerSec2,
				InspectraUnit.mPerSec,
				InspectraUnit.m,
				InspectraUnit.meterSec,
				InspectraUnit.meterSec2
			};

			var LvlMeterGraphOutput = new List<int>()
			{
				-2,
				-1,
				0,
				1,
				2
			};

			var miniUGOutputMeter = new MiniUnitGroup(UnitGroupOutputMeterA2, LvlMeterGraphOutput);


			var UnitGroupOutputMicroA3 = new List<InspectraUnit>()
			{
				InspectraUnit.micrometerPerSec2,
				InspectraUnit.micrometerPerSec,
				InspectraUnit.micrometer,
				InspectraUnit.micrometerSec,
				InspectraUnit.micrometerSec2
			};

			var LvlMicroGraphOutput = new List<int>()
			{
				-2,
				-1,
				0,
				1,
				2
			};

			var miniUGOutputMicro = new MiniUnitGroup(UnitGroupOutputMicroA3, LvlMicroGraphOutput);

			// This order fixes the order of the coefficients below and the order in which the
			// fallback scans search the families.
			var equivalentMiniUGList = new List<MiniUnitGroup>()
			{
				// inch line
				miniUGOutputMMA2,
				miniUGOutputInch,
				miniUGOutputMils,

				// g line
				miniUGOutputInchAPos,

				// meter line
				miniUGOutputMeter,

				// micrometer line
				miniUGOutputMicro
			};

			// Coefficients are paired by position with the families above. The millimetre family,
			// which has 1.0, is also passed as the group's reference family;
			// GetUnitWithFactorBetweenUnitEqualTo relies on these values through GetFactor.
			var coefsToMiniUG = new List<double>()
			{
				// inch line
				1.0,
				1 / 25.4,
				1 / 0.0254,
				// g line
				0.00010197162129176186,
				// meter line
				0.001,
				// micrometer line
				1000.0
			};

			var UGOutput = new UnitGroup(equivalentMiniUGList, coefsToMiniUG, miniUGOutputMMA2);



			// Every unit of a group maps to the same UnitGroup object, which is what lets
			// CalculateMultiplicationFactor and HasSameUnitGroup compare groups by reference.
			foreach (var inputUnit in UnitGroupInput)
			{
				equivalentUnitsDict.Add(inputUnit, UnitGroupOrderInput);
			}

			// short a added to distinguish mms mm and m
			foreach (var unit in UnitGroupOutputInchA2)
			{
				equivalentUnitsDict.Add(unit, UGOutput);
			}

			foreach (var unit in UnitGroupOutputInchA1)
			{
				equivalentUnitsDict.Add(unit, UGOutput);
			}

			foreach (var unit in UnitGroupOutputMilsA0)
			{
				equivalentUnitsDict.Add(unit, UGOutput);
			}

			foreach (var unit in UnitGroupOutputInchA3Pos)
			{
				equivalentUnitsDict.Add(unit, UGOutput);
			}

			foreach (var unit in UnitGroupOutputMeterA2)
			{
				equivalentUnitsDict.Add(unit, UGOutput);
			}

			foreach (var unit in UnitGroupOutputMicroA3)
			{
				equivalentUnitsDict.Add(unit, UGOutput);
			}

			var UnitGroupOutputPascalA0 = new List<InspectraUnit>()
			{
				InspectraUnit.pa,
			};

			// Pressure has a single level, so no integration or differentiation is offered for pa.
			var miniUGPascalA0 = new MiniUnitGroup(UnitGroupOutputPascalA0, new List<int>() {0});

			var UGOutputPascal = new UnitGroup(new List<MiniUnitGroup>() {miniUGPascalA0}, new List<double>() {1},
				miniUGPascalA0);

			foreach (var unit in UnitGroupOutputPascalA0)
			{
				equivalentUnitsDict.Add(unit, UGOutputPascal);
			}
		}

		/// <summary>
		/// Returns GetUnit's result unchanged; on false, unit holds g rather than a sentinel value,
		/// which GetFrequencyAxisUnit then passes on.
		/// </summary>
		public static bool TryParseUnit(string unitString, bool bAllowSmallDifferences, out InspectraUnit unit)
		{
			if (GetUnit(unitString, bAllowSmallDifferences, out unit))
				return true;

			return false;
		}

		/// <summary>
		/// Accepts mechanical speeds (hz, rpm and four linear velocities) only for SpeedAnalog. Any
		/// other speed type accepts only Unitless, and GetDefaultRealSpeedUnit returns the matching
		/// default for each case.
		/// </summary>
		public static bool IsValidRealSpeedUnit(InspectraUnit unit, InspectraSpeedType speedType)
		{
			if (speedType == InspectraSpeedType.SpeedAnalog)
			{
				// mechanical speed
				return unit == InspectraUnit.hz
					|| unit == InspectraUnit.rpm
					|| unit == InspectraUnit.mmPerSec
					|| unit == InspectraUnit.mPerSec
					|| unit == InspectraUnit.milsPerSec
					|| unit == InspectraUnit.inPerSec;
			}
			else
			{
				// separate input -> no real unit
				return unit == InspectraUnit.Unitless;
			}
		}

		/// <summary>
		/// Only mm, m and inch are accepted as length-signal units; mils and micrometer are not.
		/// </summary>
		public static bool IsValidRealLengthUnit(InspectraUnit unit)
		{
			switch (unit)
			{
				case InspectraUnit.mm:
				case InspectraUnit.m:
				case InspectraUnit.inch:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Supplies the unit used when no valid speed unit could be resolved; each result passes
		/// IsValidRealSpeedUnit for the same speed type.
		/// </summary>
		public static InspectraUnit GetDefaultRealSpeedUnit(InspectraSpeedType orderType)
		{
			if (orderType == InspectraSpeedType.SpeedAnalog)
			{
				// for mechanical rotational motion
				return InspectraUnit.hz;
			}
			else
			{
				// speed from additional channel -> no real unit
				return InspectraUnit.Unitless;
			}
		}
	}
}
