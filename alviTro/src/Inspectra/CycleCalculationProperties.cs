/*
 * Holds the settings for in-cycle calculations: how a cycle is defined (mode, samples per
 * sub-cycle, sub-cycles, cycles per calculation, averaging, trigger mode and length-trigger start
 * and stop values), the sensor unit, and how bands are laid out across a cycle. The abstract base
 * sets every shared field to its default, compares them member by member and copies them into
 * another instance. It also offers static helpers that map a band number to a center and
 * half-width, or to a first and last sample index, for equidistant or logarithmic layouts. The
 * derived class adds a name, an unlock flag and a Guid identifier, writes and reads an XML element
 * named CalculationProperties, and clones through CopyEverythingTo. Setting CycleMode can change
 * TriggerMode, so the order in which those two are assigned matters.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using qualelia.Utility;

namespace cytaRio.Shared.Inspectra
{
  [Serializable, Obfuscation()]
	public abstract class CycleCalculationProperties
	{
		//cycle definition

		protected InCycleMode cycleMode;
		public const InCycleMode DefaultCycleMode = InCycleMode.TimeSynchronousAveraging;

		public const int DefaultNrSamplesPerSubCycle = 100;
		public const int MaxNrSamplesPerSubCycle = 20000;
		protected int nrSamplesPerSubCycle;

		public const int DefaultNrCyclesPerCalculation = 10;
		public const int MaxNrCyclesPerCalculation = 500;
		protected int nrCyclesPerCalculation;

		public const InspectraAveragingType DefaultAveragingType = InspectraAveragingType.Linear;
		protected InspectraAveragingType averagingType;

		public const bool DefaultUseSubCycles = false;
		protected bool bUseSubCycles;
		public const int DefaultNrSubCycles = 1;
		public const int MaxNrSubSubCycles = 100;
		protected int nrSubCycles;

		public const InspectraTriggerMode DefaultTriggerMode = InspectraTriggerMode.SingleTrigger;
		protected InspectraTriggerMode triggerMode;

        /// <summary>
        /// Holds either a plain double or a ConfigureFromOutsideEnum choice. It is created in
        /// InitTriggerValues rather than inline, so that OnDeserializing can create it the same
        /// way.
        /// </summary>
        protected EnumOrDouble<ConfigureFromOutsideEnum> lengthTriggerStartValue;
        public const double DefaultLengthTriggerStartValue = 0.0;

        protected EnumOrDouble<ConfigureFromOutsideEnum> lengthTriggerStopValue;
        public const double DefaultLengthTriggerStopValue = 100.0;

		//sensor unit

		protected EnumOrString<InspectraUnit> sensorUnit;

		//band definition

		protected CycleBandFunctionList bandFunctions;

		protected int numberOfFixedBands;
		public const int DefaultNumberOfFixedBands = 5;
		public const int MaxNumberOfFixedBands = 256;
		protected IncycleBandConfigurationType bandConfigurationType;
		public const IncycleBandConfigurationType DefaultConfigurationType
			= IncycleBandConfigurationType.Equidistant;

		protected InCycleSamplingMethod samplingMethodForVectors;
		public const InCycleSamplingMethod DefaultSamplingMethodForVectors
			= InCycleSamplingMethod.SampleOnce;
		protected bool useVectorSizeForNumberOfBands;
		public const bool DefaultUseVectorSizeForNumberBands = true;
		protected InspectraEvaluationAveragingType evaluationAveragingType;
		public const InspectraEvaluationAveragingType EvaluationAveragingTypeDefault = InspectraEvaluationAveragingType.SampledOnceAtEnd;

		protected int expressionTimebase;
		public const int ExpressionTimebaseDefault = 1000000;

		
		/// <summary>
		/// Each concrete subclass creates its own type here, so a copy keeps the subclass's extra
		/// members.
		/// </summary>
		public abstract CycleCalculationProperties Clone();

		
		/// <summary>
		/// Sets every base field to its default; the literal values match the Default constants
		/// above. Reference members get fresh objects so that EqualsNotOverride, CopyEverythingTo
		/// and LoadFromXml can dereference them without null checks.
		/// </summary>
		protected CycleCalculationProperties()
		{
			cycleMode = InCycleMode.TimeSynchronousAveraging;
			nrSamplesPerSubCycle = 100;
			nrCyclesPerCalculation = CycleCalculationProperties.DefaultNrCyclesPerCalculation;
			averagingType = InspectraAveragingType.Linear;
			bUseSubCycles = false;
			nrSubCycles = 1;
			triggerMode = InspectraTriggerMode.SingleTrigger;
			numberOfFixedBands = CycleCalculationProperties.DefaultNumberOfFixedBands;
			bandConfigurationType = IncycleBandConfigurationType.Equidistant;
			samplingMethodForVectors = InCycleSamplingMethod.SampleOnce;
			useVectorSizeForNumberOfBands = true;

			sensorUnit = new EnumOrString<InspectraUnit>(InspectraUnit.UnitOfInputSignal);

			bandFunctions = new CycleBandFunctionList();

            evaluationAveragingType = InspectraEvaluationAveragingType.SampledOnceAtEnd;
			expressionTimebase = ExpressionTimebaseDefault;

			InitTriggerValues();
        }

        /// <summary>
        /// Used because after upgrade from version 5.17, lengthTriggerStartValue and lengthTriggerStopValue are uninitialized.
        /// </summary>
        void InitTriggerValues()
        {
            lengthTriggerStartValue = new EnumOrDouble<ConfigureFromOutsideEnum>();
            // Start defaults to 0.0 and stop to DefaultLengthTriggerStopValue (100.0); SaveToXml
            // leaves out values equal to these.
            lengthTriggerStartValue.DoubleValue = 0.0;

            lengthTriggerStopValue = new EnumOrDouble<ConfigureFromOutsideEnum>();
            lengthTriggerStopValue.DoubleValue = DefaultLengthTriggerStopValue;
        }

        /// <summary>
        /// Called by the .NET formatter before the deserialization. Used to init missing members.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext c)
        {
            // The formatter does not run the constructor, so these fields are still null here.
            // Values present in the stream are assigned afterwards and replace the defaults, while
            // a stream without them keeps the 0.0 and 100.0 defaults.
            if (lengthTriggerStartValue == null || lengthTriggerStopValue == null)
            {
                InitTriggerValues();
            }
        }

		/// <summary>
		/// Same as Equals(), but tests only non-overridden members.
		/// </summary>
		public virtual bool EqualsNotOverride(CycleCalculationProperties ocp)
		{
			// Nested members are compared through their own EqualsNotOverride. The derived class's
			// name, identifier and unlock flag are not compared, so two instances that differ only
			// in those count as equal.
			return ocp.cycleMode == cycleMode
				&& ocp.nrSamplesPerSubCycle == nrSamplesPerSubCycle
				&& ocp.nrCyclesPerCalculation == nrCyclesPerCalculation
				&& ocp.averagingType == averagingType
				&& ocp.bUseSubCycles == bUseSubCycles
				&& ocp.nrSubCycles == nrSubCycles
				&& ocp.triggerMode == triggerMode
                && ocp.lengthTriggerStartValue.EqualsNotOverride(lengthTriggerStartValue)
                && ocp.lengthTriggerStopValue.EqualsNotOverride(lengthTriggerStopValue)
				&& ocp.SensorUnit.EqualsNotOverride(sensorUnit)
				&& ocp.numberOfFixedBands == numberOfFixedBands
				&& ocp.bandConfigurationType == bandConfigurationType
				&& ocp.bandFunctions.EqualsNotOverride(bandFunctions)
				&& ocp.samplingMethodForVectors == samplingMethodForVectors
				&& ocp.useVectorSizeForNumberOfBands == useVectorSizeForNumberOfBands
				&& ocp.expressionTimebase == expressionTimebase
				&& ocp.evaluationAveragingType == evaluationAveragingType;
		}


		public virtual void CopyEverythingTo(CycleCalculationProperties ocp)
		{
			// Value-type fields are assigned directly.
			ocp.cycleMode = cycleMode;
			ocp.nrSamplesPerSubCycle = nrSamplesPerSubCycle;
			ocp.nrCyclesPerCalculation = nrCyclesPerCalculation;
			ocp.averagingType = averagingType;
			ocp.bUseSubCycles = bUseSubCycles;
			ocp.nrSubCycles = nrSubCycles;
			ocp.triggerMode = triggerMode;
            // Reference members receive the results of Clone() instead of this object's own
            // references, so the target does not share these fields' objects with the source.
            ocp.lengthTriggerStartValue = lengthTriggerStartValue.Clone();
            ocp.lengthTriggerStopValue = lengthTriggerStopValue.Clone();
			ocp.sensorUnit = sensorUnit.Clone();
			ocp.numberOfFixedBands = numberOfFixedBands;
			ocp.bandConfigurationType = bandConfigurationType;
			ocp.bandFunctions = bandFunctions.Clone() as CycleBandFunctionList;
			ocp.samplingMethodForVectors = samplingMethodForVectors;
			ocp.useVectorSizeForNumberOfBands = useVectorSizeForNumberOfBands;
			ocp.expressionTimebase = expressionTimebase;
			ocp.evaluationAveragingType = evaluationAveragingType;
		}

        /// <summary>
        /// Double value or starting criterion for in-cycle trigger
        /// </summary>
        public EnumOrDouble<ConfigureFromOutsideEnum> LengthTriggerStartValue
        {
            get { return lengthTriggerStartValue; }
            set { lengthTriggerStartValue = value; }
        }

        /// <summary>
        /// Double value or ending criterion for in-cycle trigger
        /// </summary>
        public EnumOrDouble<ConfigureFromOutsideEnum> LengthTriggerStopValue
        {
            get { return lengthTriggerStopValue; }
            set { lengthTriggerStopValue = value; }
        }

		/// <summary>
		/// Type of evaluation (when the samples are collected) for mean-channel only.
		/// </summary>
		public InspectraEvaluationAveragingType EvaluationAveragingType
		{
			get
			{
				return evaluationAveragingType;
			}
			set
			{
				evaluationAveragingType = value;
			}
		}

		/// <summary>
		/// Return time resolution requested for RMS and walking bands in expression channels (default: 1000000).
		/// </summary>
		public int ExpressionTimebase
		{
			get
			{
				return expressionTimebase;
			}
			set
			{
				expressionTimebase = value;
			}
		}


		public InCycleMode CycleMode
		{
			get
			{
				return cycleMode;
			}

			set
			{
				// After the mode is stored, a trigger mode it does not allow is reset to
				// SingleTrigger. Periodic is reset under TimeSynchronousAveraging,
				// StartAndStopTrigger under Vector, and LengthTrigger under any mode other than
				// TimeSynchronousAveraging. The TriggerMode setter does no such check, so a
				// TriggerMode assigned after CycleMode is kept as given.
				cycleMode = value;
				if (cycleMode == InCycleMode.TimeSynchronousAveraging && triggerMode == InspectraTriggerMode.Periodic)
				{
					triggerMode = InspectraTriggerMode.SingleTrigger;
				}
				else if (cycleMode == InCycleMode.Vector && triggerMode == InspectraTriggerMode.StartAndStopTrigger)
				{
					triggerMode = InspectraTriggerMode.SingleTrigger;
				}
                else if (cycleMode != InCycleMode.TimeSynchronousAveraging && triggerMode == InspectraTriggerMode.LengthTrigger)
                {
                    triggerMode = InspectraTriggerMode.SingleTrigger;
                }
			}
		}


		public InCycleSamplingMethod SamplingMethodForVectors
		{
			get
			{
				return samplingMethodForVectors;
			}
			set
			{
				samplingMethodForVectors = value;
			}
		}


		public bool UseVectorSizeForNumberOfBands
		{
			get
			{
				return useVectorSizeForNumberOfBands;
			}
			set
			{
				useVectorSizeForNumberOfBands = value;
			}
		}

		public int NrSamplesPerSubCycle
		{
			get
			{
				return nrSamplesPerSubCycle;
			}

			set
			{
				nrSamplesPerSubCycle = value;
			}
		}


		public int NrCyclesPerCalculation
		{
			get
			{
				return nrCyclesPerCalculation;
			}

			set
			{
				nrCyclesPerCalculation = value;
			}
		}


		public InspectraAveragingType AveragingType
		{
			get
			{
				return averagingType;
			}

			set
			{
				averagingType = value;
			}
		}


		public bool UseSubCycles
		{
			get
			{
				return bUseSubCycles;
			}

			set
			{
				bUseSubCycles = value;
			}
		}


		public int NrSubCycles
		{
			get
			{
				return nrSubCycles;
			}

			set
			{
				nrSubCycles = value;
			}
		}


		public int RealNrSubCycles
		{
			get
			{
				// Sub-cycles count only when enabled: nrSubCycles = 4 gives 4 with UseSubCycles on
				// and 1 with it off.
				return bUseSubCycles ? nrSubCycles : 1;
			}
		}


		public int RealNrSamplesPerCycle
		{
			get
			{
				// Example: 4 sub-cycles of 100 samples give 400 when sub-cycles are on. With them
				// off the result is 100, whatever nrSubCycles holds.
				return bUseSubCycles ? nrSubCycles * nrSamplesPerSubCycle : nrSamplesPerSubCycle;
			}
		}


		public InspectraTriggerMode TriggerMode
		{
			get
			{
				return triggerMode;
			}

			set
			{
				triggerMode = value;
			}
		}


		public EnumOrString<InspectraUnit> SensorUnit
		{
			get
			{
				return sensorUnit;
			}

			set
			{
				sensorUnit = value;
			}
		}


		public IncycleBandConfigurationType BandConfigurationType
		{
			get
			{
				return bandConfigurationType;
			}

			set
			{
				bandConfigurationType = value;
			}
		}


		public int FixedNumberOfBands
		{
			get
			{
				return numberOfFixedBands;
			}

			set
			{
				numberOfFixedBands = value;
			}
		}


		public CycleBandFunctionList BandFunctions
		{
			get
			{
				return bandFunctions;
			}

			set
			{
				bandFunctions = value;
			}
		}


		/// <summary>
		/// Splits 0..max into bands whose widths grow with the band number, using logarithms to
		/// base nrBands + 1. With max = 100 and 3 bands, bands 0, 1 and 2 are about 20.75, 29.25
		/// and 50 wide and together cover 0..100. Band 2 gets dx0 = 50 and dx1 = 50, so center = 75
		/// and delta = 25. bandNumber is expected in 0..nrBands-1.
		/// </summary>
		public static void GetLogarithmicCenterDelta(double max, int nrBands, int bandNumber, out double center,
							  out double delta)
		{
			double dx1 =
				(Math.Log(nrBands + 1 - bandNumber, nrBands + 1) - Math.Log(nrBands - bandNumber, nrBands + 1)) * max;
			// The lower edge is max times (1 - log(nrBands - bandNumber + 1)); for band 0 that is
			// exactly 0, so it is written directly.
			double dx0 = bandNumber == 0 ? 0 : (1 - Math.Log(nrBands - bandNumber + 1, nrBands + 1)) * max;

			center = dx0 + dx1 / 2;
			delta = dx1 / 2;
		}


		/// <summary>
		/// Equal-width bands over 0..max; delta is half the width. Example: max = 100, 5 bands,
		/// band 2 gives dx = 20, center = 50 and delta = 10.
		/// </summary>
		public static void GetEquidistantCenterDelta(double max, int nrBands, int bandNumber, out double center,
							  out double delta)
		{
			double dx = max / nrBands;
			center = (0.5 + bandNumber) * dx;
			delta = dx / 2;
		}


		/// <summary>
		/// Turns a center and half-width into index positions for a grid with step delta. The lower
		/// edge rounds up and the upper edge rounds down, so only positions inside the band are
		/// taken. If a narrow band holds no grid point, lastIndex is raised to firstIndex so the
		/// range is never empty. Example: center 10.4, half-width 10.4 and step 1 give indices
		/// 0..20.
		/// </summary>
		public static void GetIndicesForCenterDeltaBands(double bandCenter, double bandDelta, double delta,
									 out int firstIndex, out int lastIndex)
		{
			int x0 = (int)Math.Ceiling((bandCenter - bandDelta) / delta);
			int x1 = (int)Math.Floor((bandCenter + bandDelta) / delta);

			firstIndex = x0;
			lastIndex = Math.Max(firstIndex, x1);
		}


		public static void GetIndicesForLogarithmicBands(int bandNr, int nrBands, int nrSamples, out int firstIndex,
								  out int lastIndex)
		{
			// Same formula as GetLogarithmicCenterDelta, with nrSamples in place of max, and the
			// center already added into dx0. A step of 1.0 then makes the indices plain sample
			// positions.
			double dx1 = (Math.Log(nrBands + 1 - bandNr, nrBands + 1) - Math.Log(nrBands - bandNr, nrBands + 1)) * nrSamples;
			double dx0
				= (bandNr == 0 ? 0 : (1 - Math.Log(nrBands - bandNr + 1, nrBands + 1)) * nrSamples) + dx1 / 2;
			double delta = dx1 / 2;

			CycleCalculationProperties.GetIndicesForCenterDeltaBands(dx0, delta, 1.0, out firstIndex, out lastIndex);
		}


		/// <summary>
		/// Splits nrSamples into nrBands contiguous index ranges. Example with 10 samples and 3
		/// bands: band 0 gives 0..3, band 1 gives 4..6 (ceil of 3.33 to floor of 6.67), and band 2
		/// gives 7..9.
		/// </summary>
		public static void GetIndicesForEquidistantBands(int bandNr, int nrBands, int nrSamples, out int firstIndex,
								  out int lastIndex)
		{
			firstIndex = (int)Math.Ceiling(nrSamples * (double)bandNr / nrBands);
			double endSample = nrSamples * (double)(bandNr + 1) / nrBands;
			int itemp = (int)Math.Floor(endSample);
			// When the band end falls exactly on a whole sample, that sample starts the next band,
			// so it is excluded here. For band 2 above, the end is 10.0, so lastIndex is 9.
			if (endSample == itemp)
			{
				lastIndex = itemp - 1;
			}
			else
			{
				lastIndex = itemp;
			}
			// Both indices are clamped to the last sample and lastIndex is kept at or above
			// firstIndex. With 2 samples and 5 bands, band 1 computes 1..0 and becomes 1..1, so
			// with fewer samples than bands a sample can belong to several bands.
			firstIndex = Math.Min(firstIndex, nrSamples - 1);
			lastIndex = Math.Max(firstIndex, Math.Min(lastIndex, nrSamples - 1));
		}


		public static double GetDeltaForEquidistantBands(int nrBands, int nrSamples)
		{
			// Half of one equidistant band's width in samples, for example 100 samples and 5 bands
			// give 10.
			return nrSamples / ((double)nrBands * 2);
		}


		public static double GetBeginForFixedBands(int bandNr, int nrBands, int nrSamples)
		{
			// Twice the half-width is one band width, so with 100 samples and 5 bands band 2
			// begins at 40 and, by GetEndForFixedBands, ends at 60. These are fractional
			// positions, unlike the clamped indices of GetIndicesForEquidistantBands.
			return bandNr * (2 * CycleCalculationProperties.GetDeltaForEquidistantBands(nrBands, nrSamples));
		}


		public static double GetEndForFixedBands(int bandNr, int nrBands, int nrSamples)
		{
			return (bandNr + 1) * (2 * CycleCalculationProperties.GetDeltaForEquidistantBands(nrBands, nrSamples));
		}
	}

	/// <summary>
	/// Adds the name, unlock flag and identifier used through IProtectableElement, plus XML
	/// persistence of all settings.
	/// </summary>
	[Serializable, Obfuscation()]
	public class InspectraCycleCalculationProperties : CycleCalculationProperties, IProtectableElement
	{
		protected string name;
		protected bool bUnlocked;
		/// <summary>
		/// Stays at the Guid default until LoadFromXml, a copy or the Identifier setter assigns it.
		/// </summary>
		protected Guid internalId;


        public InspectraCycleCalculationProperties()
		{
		}

		public bool LiveUpdates
		{
            // True only for a TimeSynchronousAveraging cycle with LengthTrigger, and only with
            // exponential averaging or a single cycle per calculation.
            get { return (AveragingType == InspectraAveragingType.Exponential || NrCyclesPerCalculation == 1)
                            && TriggerMode == InspectraTriggerMode.LengthTrigger
                            && CycleMode == InCycleMode.TimeSynchronousAveraging; 
            }
		}


		public virtual XmlElement SaveToXml(XmlDocument pDoc)
		{
			return SaveToXml(pDoc, false);
		}


		/// <summary>
		/// Builds a detached CalculationProperties element; the caller must append it under a
		/// parent, because LoadFromXml looks for it as a child of the node it receives. The bHash
		/// argument is not read here.
		/// </summary>
		public virtual XmlElement SaveToXml(XmlDocument pDoc, bool bHash)
		{
			XmlElement pencp = pDoc.CreateElement("CalculationProperties");
			// Several settings are written only when they differ from their default. LoadFromXml
			// reads each of them with that same default, so leaving them out still loads the same
			// value.
			if (CycleMode != InCycleMode.TimeSynchronousAveraging)
			{
				XmlHelper.AddElement(pencp, "CycleMode", (int)CycleMode);
			}
			XmlHelper.AddElement(pencp, "NrSamplesPerSubCycle", NrSamplesPerSubCycle);
			XmlHelper.AddElement(pencp, "NrCyclesPerCalculation", NrCyclesPerCalculation);
			XmlHelper.AddElement(pencp, "AveragingType", (int)AveragingType);
			XmlHelper.AddElement(pencp, "UseSubCycles", bUseSubCycles);
			XmlHelper.AddElement(pencp, "NrSubCycles", nrSubCycles);
			XmlHelper.AddElement(pencp, "TriggerMode", (int)triggerMode);
			pencp.AppendChild(sensorUnit.SaveToXml(pDoc, "sensorUnit"));
			XmlHelper.AddElement(pencp, "FixedNumberOfBands", numberOfFixedBands);
			XmlHelper.AddElement(pencp, "BandConfigurationType", (int)bandConfigurationType);
			bandFunctions.SaveToXml(pencp, "ChosenFunctions");
			XmlHelper.AddElement(pencp, "Name", name);
			// Stored as the Guid's text form; LoadFromXml parses it back with Guid.TryParse.
			XmlHelper.AddElement(pencp, "InternalId", internalId.ToString());
			if (!useVectorSizeForNumberOfBands)
			{
				XmlHelper.AddElement(pencp, "UseVectorSizeForNumberOfBands", useVectorSizeForNumberOfBands);
			}
			if (samplingMethodForVectors != InCycleSamplingMethod.SampleOnce)
			{
				XmlHelper.AddElement(pencp, "SamplingMethodForVectors", (int)samplingMethodForVectors);
			}
			if (expressionTimebase != ExpressionTimebaseDefault)
			{
				XmlHelper.AddElement(pencp, "ExpressionTimebase", expressionTimebase);
			}
			if (evaluationAveragingType != InspectraEvaluationAveragingType.SampledOnceAtEnd)
			{
				XmlHelper.AddElement(pencp, "EvaluationAveragingType", (int)evaluationAveragingType);
			}

            // A trigger value is written when it holds an enum choice or a double other than its
            // default. LoadFromXml is given the same default to fall back on.
            if (!lengthTriggerStartValue.IsDoubleValue || lengthTriggerStartValue.DoubleValue != DefaultLengthTriggerStartValue)
            {
                pencp.AppendChild(lengthTriggerStartValue.SaveToXml(pDoc, "LengthTriggerStartValue"));
            }
            if (!lengthTriggerStopValue.IsDoubleValue || lengthTriggerStopValue.DoubleValue != DefaultLengthTriggerStopValue)
            {
                pencp.AppendChild(lengthTriggerStopValue.SaveToXml(pDoc, "LengthTriggerStopValue"));
            }
			return pencp;
		}





		public virtual void LoadFromXml(XmlNode profileNode)
		{
			// profileNode is the parent that holds the CalculationProperties element; without that
			// child an AlviTroException is thrown before any field changes.
			XmlNode ReportsNode = profileNode["CalculationProperties"];
			if (ReportsNode == null)
			{
				throw new AlviTroException("InvalidIoConfigFile");
			}
			// CycleMode is assigned through its property, and its setter may reset the trigger
			// mode. TriggerMode is loaded afterwards, so the saved trigger mode overrides that
			// reset.
			CycleMode = (InCycleMode)XmlHelper.LoadElementInt(ReportsNode, "CycleMode",
															  (int)InCycleMode.TimeSynchronousAveraging);
			// The fallback here is the current value, not DefaultNrSamplesPerSubCycle, so a
			// missing element leaves the setting unchanged.
			NrSamplesPerSubCycle = XmlHelper.LoadElementInt(ReportsNode, "NrSamplesPerSubCycle", NrSamplesPerSubCycle);
			NrCyclesPerCalculation = XmlHelper.LoadElementInt(ReportsNode, "NrCyclesPerCalculation",
															  CycleCalculationProperties.DefaultNrCyclesPerCalculation);
			AveragingType = (InspectraAveragingType)XmlHelper.LoadElementInt(ReportsNode, "AveragingType",
																			 (int)InspectraAveragingType.Linear);
			UseSubCycles = XmlHelper.LoadElementBool(ReportsNode, "UseSubCycles",
													 CycleCalculationProperties.DefaultUseSubCycles);
			NrSubCycles = XmlHelper.LoadElementInt(ReportsNode, "NrSubCycles",
												   CycleCalculationProperties.DefaultNrSubCycles);
			TriggerMode = (InspectraTriggerMode)XmlHelper.LoadElementInt(ReportsNode, "TriggerMode",
																		 (int)CycleCalculationProperties.
																				  DefaultTriggerMode);
			// The unit, band list and trigger values load into their existing objects, which the
			// constructor guarantees are non-null.
			sensorUnit.LoadFromXml(ReportsNode, "sensorUnit");
			numberOfFixedBands = XmlHelper.LoadElementInt(ReportsNode, "FixedNumberOfBands",
														  CycleCalculationProperties.DefaultNumberOfFixedBands);
			bandConfigurationType = (IncycleBandConfigurationType)XmlHelper.LoadElementInt(ReportsNode,
																						   "BandConfigurationType",
																						   (int)CycleCalculationProperties.
																								DefaultConfigurationType);
			bandFunctions.LoadFromXml(ReportsNode, "ChosenFunctions");
			Name = XmlHelper.LoadElementString(ReportsNode, "Name", string.Empty);

            // A missing or unparsable identifier gets a new random Guid, so loading the same file
            // twice without one yields two different identifiers.
            if (!Guid.TryParse(XmlHelper.LoadElementString(ReportsNode, "InternalId", string.Empty), out internalId))
            {
                internalId = Guid.NewGuid();
            }
			useVectorSizeForNumberOfBands = XmlHelper.LoadElementBool(ReportsNode, "UseVectorSizeForNumberOfBands",
																	  CycleCalculationProperties.
																			 DefaultUseVectorSizeForNumberBands);
			samplingMethodForVectors = (InCycleSamplingMethod)XmlHelper.LoadElementInt(ReportsNode,
																					   "SamplingMethodForVectors",
																					   (int)CycleCalculationProperties.
																							DefaultSamplingMethodForVectors);
			evaluationAveragingType = (InspectraEvaluationAveragingType)XmlHelper.LoadElementInt(ReportsNode,
																					             "EvaluationAveragingType",
																						         (int)CycleCalculationProperties.
                                                                                                      EvaluationAveragingTypeDefault);
			expressionTimebase = XmlHelper.LoadElementInt(ReportsNode, "ExpressionTimebase",
														  ExpressionTimebaseDefault);

            lengthTriggerStartValue.LoadFromXml(ReportsNode, "LengthTriggerStartValue", DefaultLengthTriggerStartValue);
            lengthTriggerStopValue.LoadFromXml(ReportsNode, "LengthTriggerStopValue", DefaultLengthTriggerStopValue);
		}
		#region Clone / CloneElement / Copy / CopyTo


		public override CycleCalculationProperties Clone()
		{
			// Clones keep the identifier, because this overload copies it through
			// CopyEverythingTo(ocp, true).
			InspectraCycleCalculationProperties nicp = new InspectraCycleCalculationProperties();
			CopyEverythingTo(nicp);
			return nicp;
		}


		public virtual CycleCalculationProperties Clone(bool bCreateNewId)
		{
			InspectraCycleCalculationProperties nicp = new InspectraCycleCalculationProperties();
			// With bCreateNewId set, the identifier is not copied and the new object keeps the
			// Guid default from its constructor.
			CopyEverythingTo(nicp, !bCreateNewId);
			return nicp;
		}


		public override void CopyEverythingTo(CycleCalculationProperties ocp)
		{
			// Overrides the base copy so that callers using the base signature also get the name
			// and identifier.
			CopyEverythingTo(ocp, true);
		}


		public virtual void CopyEverythingTo(CycleCalculationProperties ocp, bool bCopyId)
		{
			// Base settings are copied first, for any CycleCalculationProperties target.
			base.CopyEverythingTo(ocp);

			// Name and identifier are copied only into targets of this class. The unlock flag is
			// never copied, so copies keep their own.
			InspectraCycleCalculationProperties incp = ocp as InspectraCycleCalculationProperties;
			if (incp != null)
			{
				incp.Name = name;
				if (bCopyId)
				{
					incp.internalId = this.internalId;
				}
			}
		}


		#endregion Clone / CloneElement / Copy / CopyTo


		#region IProtectableElement Members


		public string Name
		{
			get
			{
				return name;
			}

			set
			{
				name = value;
			}
		}


		public bool Unlocked
		{
			get
			{
				return bUnlocked;
			}

			set
			{
				bUnlocked = value;
			}
		}


		public ProtectionElementType ProtectionType
		{
			// A fixed value; every instance reports the same protection type.
			get { return ProtectionElementType._InspectraCycleCalculationConfiguration_; }
		}


		/// <summary>
		/// Exposes internalId, the value that SaveToXml writes and that copies share unless a new
		/// identifier is requested.
		/// </summary>
		public Guid Identifier
		{
			get
			{
				return internalId;
			}

			set
			{
				internalId = value;
			}
		}


		#endregion IProtectableElement Members
	}
}
