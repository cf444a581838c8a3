/*
 * Computes spectrum results offline for one time window of one input signal. ApplyConfiguration
 * must run first: it loads the spectrum profile, looks up the enable, main and speed iterators,
 * and validates the preprocessing chain and timebases. Calculate preprocesses the main signal into
 * a buffered iterator. It then builds either order-resampled samples through
 * ReusableOrderCalculator or plain samples with evenly spaced block timestamps, attaches speed and
 * variable values per block, and passes everything to GenericSpectrumCalculator. GetResults
 * returns a copy of the last result list. OrderSpeedIterator and OrderVibrationIterator adapt the
 * speed and vibration iterators to the order calculator, with delay compensation.
 */
using cytaRio.Shared.Preprocessing;
using qualelia.Expressions.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using cytaRio.Shared.Properties;
using qualelia;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Reusable spectrum calculator. This class isn't time-critical and deals with generic inputs,
    /// and is thus intended for offline calculation. Online time-critical calculation happens elsewhere.
    /// </summary>
    public class SpectrumCalculator
    {
        protected ISignalSearcher signalSearcher;
        protected IProfileGetter profileGetter;
        protected PreprocessManager preprocessManager;
        protected InspectraSpectrumProfile spectrumProfile;
        protected InputSettingsSpectrum inputSettings;
        /// <summary>
        /// These definition lists are taken from the profile definitions given to
        /// ApplyConfiguration, and the same list objects are handed to each
        /// GenericSpectrumCalculator.
        /// </summary>
        protected List<BandDefinition> bandDefinitions;
        protected List<CombinationDefinition> combinationDefinitions;
        protected List<MarkerDefinition> markerDefinitions;

        /// <summary>
        /// Set in ApplyConfiguration and null when the search finds nothing. Calculate returns at
        /// once if itMain is null.
        /// </summary>
        protected IChannelDataIterator itEnable, itMain, itAdvance;
        protected string speedExpressionId;
        /// <summary>
        /// When true, SpeedSignalUnit reports rpm whatever unit the profile configures.
        /// </summary>
        protected bool bSpeedExpressionIdIsRPM;

        // when order analysis is turned on
        private OrderSpeedIterator orderSpeedIterator;
        /// <summary>
        /// A new instance is created in each Calculate call that has order analysis enabled.
        /// </summary>
        private OrderVibrationIterator orderVibrationIterator;

        protected bool bCalculationsEnabled;
        protected bool bHoldingLastResult;

        /// <summary>
        /// Starts empty and is replaced by each Calculate call that reaches the final step.
        /// </summary>
        private List<InspectraSpectrumResult> results = new List<InspectraSpectrumResult>();

        public SpectrumCalculator(ISignalSearcher signalSearcher, IProfileGetter profileGetter, PreprocessManager preprocessManager)
        {
            this.signalSearcher = signalSearcher;
            this.profileGetter = profileGetter;
            this.preprocessManager = preprocessManager;
        }

        /// <summary>
        /// Settings and iterators are stored before validation, so these fields stay set even when
        /// the returned Validation reports errors. The method returns with Valid false right away
        /// only when the profile or the settings are missing.
        /// </summary>
        public Validation ApplyConfiguration(InputSettingsSpectrum ips, ProfileDefinitions profileDefinitions, string profileName)
        {
            Validation v = new Validation();
            inputSettings = ips;

            // The as-cast gives null for a profile that is not a spectrum profile, and that case
            // is handled like a missing profile.
            spectrumProfile = profileGetter.GetProfile(profileName, ProfileBaseType.Spectrum) as InspectraSpectrumProfile;
            if (spectrumProfile == null || inputSettings == null)
            {
                v.Valid = false;
                return v;
            }

            itEnable = signalSearcher.Search(inputSettings.EnableCalculations);
            itMain = signalSearcher.Search(inputSettings.MainId);
            itAdvance = signalSearcher.Search(inputSettings.Speed);
            speedExpressionId = profileDefinitions.SpeedExpressionId;
            bSpeedExpressionIdIsRPM = profileDefinitions.SpeedExpressionIdIsRPM;

            bCalculationsEnabled = false;
            bHoldingLastResult = false;

            bandDefinitions = profileDefinitions.BandDefinitions;
            markerDefinitions = profileDefinitions.MarkerDefinitions;
            combinationDefinitions = profileDefinitions.CombinationDefinitions;

            // tropt holds the expected timebase after each preprocessing step, starting from the
            // main input's timebase. It stays 0 when the main input is missing, which skips the
            // order timebase checks below.
            int tropt = 0;
            if (itMain == null)
                v.AddErrorMessage(String.Format(Resources.MessageInvalidSignal, Resources.Input));
            else
            {
                tropt = itMain.xBase;
                // Each step is validated against the timebase left by the previous one. A step
                // with a positive TargetTimebase sets the timebase for the steps after it.
                for (int i = 0; i < (int)inputSettings.NumberOfPreprocessingSteps; i++)
                {
                    FilledInspectraPreprocessing p = new FilledInspectraPreprocessing(preprocessManager, inputSettings.Preprocessors[i], true);

                    p.Validate(v, tropt, i);
                    if (p.TargetTimebase > 0)
                        tropt = p.TargetTimebase;
                }

                if (preprocessManager.GetPreprocessor(inputSettings.AntialiasingPreprocessor) != null)
                {
                    FilledInspectraPreprocessing antiAliasing = new FilledInspectraPreprocessing(preprocessManager,
                        inputSettings.AntialiasingPreprocessor, true);
                    // Anti-aliasing is validated as the step after the last configured
                    // preprocessing step.
                    antiAliasing.Validate(v, tropt, (int)inputSettings.NumberOfPreprocessingSteps);
                }
            }            

            if (itAdvance == null)
            {
                // A missing speed signal is an error only if one was assigned or the speed
                // expression uses speed.
                if (inputSettings.Speed != SpecialSignalValues.UnassignedId.ToString() || profileDefinitions.SpeedUsedInExpression)
                    v.AddErrorMessage(String.Format(Resources.MessageInvalidSignal, Resources.Speed));
            }

            // The always-enabled setting needs no signal.
            if (itEnable == null && inputSettings.EnableCalculations != SpecialSignalValues.AlwaysId.ToString())
                v.AddErrorMessage(String.Format(Resources.MessageInvalidSignal, Resources.EnableCalculations));

            if (itAdvance == null && spectrumProfile.OrderEnable)
            {
                v.AddErrorMessage(Resources.MessageSpeedSignalNotCorrectlyConfigured);
            }
            else if (itAdvance != null && tropt != 0 && spectrumProfile.OrderEnable)
            {
                // Speed must not be sampled more finely than the preprocessed input. For example,
                // a speed xBase of 1000 with tropt 10000 fails.
                if (itAdvance.xBase < tropt)
                    v.AddErrorMessage(Resources.MessageInvalidSpeedTimebase);
                // Milliseconds become ticks at 10000 per millisecond, and the result must be a
                // whole multiple of the timebase. For example, 5 ms gives 50000 ticks, which is
                // valid for tropt 10000 but not for 30000.
                if (spectrumProfile.CalculationProperties.OrderCalculationProperties.InputDelayMs * 10000 % tropt != 0)
                    v.AddErrorMessage(Resources.MessageInvalidInputDelay);
                // The averaging window must span a whole number of speed samples. For example, 100
                // ms is 1000000 ticks, which works with a speed xBase of 10000.
                if (spectrumProfile.CalculationProperties.SpeedAvgWindow * 10000 % itAdvance.xBase != 0)
                    v.AddErrorMessage(Resources.MessageInvalidSpeedAvgWindow);
            }

            return v;
        }

        /// <summary>
        /// Speed type and unit are read from the profile on each access.
        /// </summary>
        private InspectraSpeedType SpeedType => spectrumProfile.CalculationProperties.SpeedType;
        private InspectraUnit SpeedSignalUnit => bSpeedExpressionIdIsRPM ? InspectraUnit.rpm : spectrumProfile.CalculationProperties.SpeedSignalUnit;

        /// <summary>
        /// Returns without changing results when there is no main input, or when order analysis is
        /// on and there is no speed signal. It also returns when the window holds less than one
        /// input sample.
        /// </summary>
        public void Calculate(long startX, long endX, ICombinationCalculator combinationCalc)
        {
            if (itMain == null)
                return;

            // 1. Preprocessing
            long preprocessingDelay = 0;
            // preprocessingDelay receives the total filter delay, or stays 0 when no preprocessing
            // step is resolved.
            IChannelDataIterator itPreprocessed = DoPreprocessing(itMain, startX, endX, ref preprocessingDelay);

            // 2. Order analysis
            GenericSpectrumCalculatorProperties props = new GenericSpectrumCalculatorProperties();
            props.CalculationProperties = new SpecificCalculationProperties(spectrumProfile.CalculationProperties);
            props.CalculationsEnabledProperties = new CalculationsEnabledProperties();
            // Enable gating is not applied here, so calculations run over the whole requested
            // window.
            props.CalculationsEnabledProperties.CalculationsEnabled = CalculationsEnabled.ALWAYS;
            props.InputInformation = new InputInformation();
            props.InputInformation.InputId = "";
            // The preprocessed timebase may differ from itMain's after downsampling.
            props.InputInformation.InputTimebase = itPreprocessed.xBase;
            props.InputInformation.SpeedExpressionId = speedExpressionId ?? "";
            props.InputInformation.SpeedExpressionIdIsRPM = bSpeedExpressionIdIsRPM;
            props.InputInformation.OrderId = itAdvance != null ? inputSettings.Speed : "";
            props.TimeParameterProperties = new TimeParameterProperties(true, itAdvance != null);
            props.BandDefinitions = bandDefinitions;
            props.MarkerDefinitions = markerDefinitions;
            props.CombinationDefinitions = combinationDefinitions;
            int numberOfOverlappingSampling = props.CalculationProperties.NumberOfOverlappingSampling;
            int nrSamples = props.CalculationProperties.NumberOfSamples;
            GenericSpectrumCalculator calr = new GenericSpectrumCalculator(props, combinationCalc);

            List<SynchrTimestamp> synchrTimestamps;
            long startTime = 0;
            int tropt;
            double[] arOut;

            if (spectrumProfile.OrderEnable)
            {
                if (itAdvance == null)
                    return;
                // The input delay in ticks, at 10000 per millisecond.
                int inputDelay = spectrumProfile.CalculationProperties.OrderCalculationProperties.InputDelayMs * 10000;

                // 3. Order analysis
                long vibrationIteratorDelay = System.Math.Max(0, inputDelay - preprocessingDelay);
                // Only the difference between the two delays is compensated. If the input delay is
                // larger, vibration reads are taken earlier by the difference; otherwise the speed
                // signal is delayed by whole speed samples. For example, an inputDelay of 50000
                // and a preprocessingDelay of 20000 give a vibration offset of 30000 and a speed
                // delay of 0.
                orderVibrationIterator = new OrderVibrationIterator(itPreprocessed, vibrationIteratorDelay);

                // Integer division drops any remainder shorter than one speed sample. For example,
                // a difference of 25000 at a speed xBase of 10000 gives 2 samples.
                int speedDelaySamples = (int)(System.Math.Max(0, preprocessingDelay - inputDelay) / itAdvance.xBase);
                // For example, a SpeedAvgWindow of 100 ms gives 1000000 ticks, which is 100
                // samples at xBase 10000.
                int speedWindowSamples = (int)(spectrumProfile.CalculationProperties.SpeedAvgWindow * 10000L / itAdvance.xBase);
                orderSpeedIterator = new OrderSpeedIterator(itAdvance, speedDelaySamples, speedWindowSamples, startX, endX);

                ReusableOrderCalculator avg = new ReusableOrderCalculator(spectrumProfile.OrderCalculationProperties,
                    SpeedType, SpeedSignalUnit, orderSpeedIterator, nrSamples, numberOfOverlappingSampling);
                avg.RegisterOrderStart("", startX, endX);
                
                // The resampled output has no time grid, so the timebase passed on is 1, and
                // startTime comes back by reference.
                arOut = avg.ApplyOrderCalculations(startX, endX, orderVibrationIterator, ref startTime);
                tropt = 1;

                // 4. Spectrum calculator
                synchrTimestamps = avg.GetRequiredEndXValues(startX);
            }
            else
            {
                // Counts whole input samples in the window, so a partial last sample is dropped.
                int nr = (int)((endX - startX) / itPreprocessed.xBase);
                if (nr <= 0)
                    return;
                itPreprocessed.GotoX(startX);

                arOut = new double[nr];
                // Stops at end of buffer, leaving the rest of the array at zero.
                for (int i = 0; i < nr; i++)
                {
                    if (itPreprocessed.IsEob())
                        break;
                    arOut[i] = itPreprocessed.CurrentDouble;
                    itPreprocessed.Next();
                }

                startTime = startX;
                tropt = itPreprocessed.xBase;
                synchrTimestamps = new List<SynchrTimestamp>();
                // The block step is the non-overlapping part of a block. For example, 1024 samples
                // with 512 overlapping at tropt 10000 gives 5120000 ticks.
                long trgstp = (long)(nrSamples - numberOfOverlappingSampling) * tropt;
                // lst is the time of a block's last sample and lt the time of its first. With
                // startX 0 and the numbers above, the first pair is 10230000 and 0.
                long lst = startTime + (long)nrSamples * tropt - tropt;
                long lt = startTime;
                // Only blocks whose last sample lies before endX get a timestamp.
                while (lst < endX)
                {
                    SynchrTimestamp synchTimestamp = new SynchrTimestamp(lst, lt);
                    synchrTimestamps.Add(synchTimestamp);
                    lst += trgstp;
                    lt += trgstp;
                }
            }

            // Creates one set of variable values for each block timestamp.
            List<RetrievedIdsAndValues> idValues = synchrTimestamps.ConvertAll(x => new RetrievedIdsAndValues(x));

            // 5. Enable calculation? -> combination calculations & shaft order. Skipped here.

            // 6. RMS-Analysis/FFT
            bool bAverage = props.CalculationProperties.EvaluationAveragingType == InspectraEvaluationAveragingType.Average;
            FillIds(idValues, bAverage);
            // Replaces the stored results with this call's output.
            results = calr.AddDoubleAndCalculateIfNecessary(arOut, startTime, tropt, idValues);
        }

        /// <summary>
        /// For each block, adds the speed value and the value of every non-static variable used by
        /// band, marker and combination definitions, keyed by signal id. Those variables are
        /// written through the indexer, so an id shared by several definitions is written again
        /// with the same sample.
        /// </summary>
        private void FillIds(List<RetrievedIdsAndValues> idValues, bool bAverage)
        {
            // retrieve relevant variable values
            foreach (RetrievedIdsAndValues v in idValues)
            {
                if (itAdvance != null)
                {
                    v.IdsToValues.Add(inputSettings.Speed, GetValue(v, itAdvance, bAverage));
                }
                if (!String.IsNullOrEmpty(speedExpressionId))
                {
                    v.IdsToValues.Add(speedExpressionId, this.GetValue(v, speedExpressionId, bAverage));
                }

                // Band properties
                foreach (BandDefinition bd in bandDefinitions)
                {
                    if (!bd.CenterFreq.IsStatic())
                        v.IdsToValues[bd.CenterFreq.IdAsString] = this.GetValue(v, bd.CenterFreq.IdAsString, bAverage);
                    if (!bd.DeltaFreq.IsStatic())
                        v.IdsToValues[bd.DeltaFreq.IdAsString] = this.GetValue(v, bd.DeltaFreq.IdAsString, bAverage);
                    foreach (EventDefinition ed in bd.Events)
                    {
                        if (!ed.Limit.IsStatic())
                            v.IdsToValues[ed.Limit.IdAsString] = this.GetValue(v, ed.Limit.IdAsString, bAverage);
                        if (!ed.DeadBand.IsStatic())
                            v.IdsToValues[ed.DeadBand.IdAsString] = this.GetValue(v, ed.DeadBand.IdAsString, bAverage);
                        if (!ed.Time.IsStatic())
                            v.IdsToValues[ed.Time.IdAsString] = this.GetValue(v, ed.Time.IdAsString, bAverage);
                    }
                }
                // Marker properties
                foreach (MarkerDefinition md in markerDefinitions)
                {
                    if (!md.CenterFreq.IsStatic())
                        v.IdsToValues[md.CenterFreq.IdAsString] = this.GetValue(v, md.CenterFreq.IdAsString, bAverage);
                }

                // Limits for combinations
                foreach (CombinationDefinition cd in combinationDefinitions)
                {
                    foreach (EventDefinition ed in cd.Events)
                    {
                        if (!ed.Limit.IsStatic())
                            v.IdsToValues[ed.Limit.IdAsString] = this.GetValue(v, ed.Limit.IdAsString, bAverage);
                        if (!ed.DeadBand.IsStatic())
                            v.IdsToValues[ed.DeadBand.IdAsString] = this.GetValue(v, ed.DeadBand.IdAsString, bAverage);
                        if (!ed.Time.IsStatic())
                            v.IdsToValues[ed.Time.IdAsString] = this.GetValue(v, ed.Time.IdAsString, bAverage);
                    }

                }
            }
        }

        /// <summary>
        /// Without averaging, samples at the block end RealX. With averaging, sums 10 evenly spaced
        /// samples from xStart and always divides by 10. For example, RealXStart 0, RealX 10230000
        /// and xBase 10000 give xStart 9999 and a step of 1022000. If the span from xStart to RealX
        /// is under 10 ticks, 0 is returned.
        /// </summary>
        private static double GetValue(RetrievedIdsAndValues v, IChannelDataIterator it, bool bAverage)
        {
            if (it == null)
                return 0;
            if (bAverage)
            {
                long xStart = v.RealXStart + it.xBase - 1;
                double avg = 0;
                long xDelta = (v.RealX - xStart) / 10;
                if (xDelta > 0)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        it.GotoX(xStart + xDelta * i);
                        avg += it.CurrentDouble;
                    }
                }
                return avg / 10;
            }
            it.GotoX(v.RealX);
            return it.CurrentDouble;
        }

        /// <summary>
        /// Searches for the signal on every call, so the search is repeated for each id in each
        /// block. An empty id, or an id the searcher does not find, gives 0.
        /// </summary>
        private double GetValue(RetrievedIdsAndValues v, string id, bool bAverage)
        {
            if (!string.IsNullOrEmpty(id))
            {
                var it = signalSearcher.Search(id);
                return GetValue(v, it, bAverage);
            }

            return 0;
        }

        public List<InspectraSpectrumResult> GetResults()
        {
            // Returns a new list, so callers cannot change the stored one; the result objects
            // themselves are shared.
            return new List<InspectraSpectrumResult>(results);
        }

        /// <summary>
        /// Chains the configured filter, downsampling and envelope steps into one preprocessor,
        /// runs it over startX to endX and returns an iterator over the buffered output. With no
        /// resolvable steps, the input iterator is returned as is and preprocessingDelay is left
        /// unchanged.
        /// </summary>
        private IChannelDataIterator DoPreprocessing(IChannelDataIterator it, long startX, long endX, ref long preprocessingDelay)
        {
            List<CPreprocessSettings> preprocessingSteps = new List<CPreprocessSettings>();
            for (int i = 0; i < (int)inputSettings.NumberOfPreprocessingSteps; i++)
            {
                CPreprocessSettings s = preprocessManager.GetPreprocessor(inputSettings.Preprocessors[i]);
                if (s != null)
                    preprocessingSteps.Add(s);
            }

            // Anti-aliasing, when it is resolved, is always added as the last step.
            CPreprocessSettings antiAliasing = preprocessManager.GetPreprocessor(inputSettings.AntialiasingPreprocessor);
            if (antiAliasing != null)
                preprocessingSteps.Add(antiAliasing);

            if (preprocessingSteps.Count == 0)
                return it;

            int preprocessingPeriod = 0;
            // The preprocessor reads its period through this local function, so the later
            // assignments to preprocessingPeriod change the period it sees.
            long preprocessPeriod()
            {
                return preprocessingPeriod;
            }
            InspectraPreprocessor inspectraPreprocessor = new InspectraPreprocessor(preprocessPeriod);
            // Holds the timebase each step works on. Downsampling updates it for the steps after
            // it and for the output buffer.
            int localTimebase = it.xBase;
            for (int i = 0; i < preprocessingSteps.Count; i++)
            {
                CPreprocessSettings s = preprocessingSteps[i];
                if (s.PreprocessType == PreprocessType.Filter)
                {
                    InspectraConfiguredFilter configuredFilter = new InspectraConfiguredFilter(s.FilterConfiguration);
                    InspectraFilterStep step = new InspectraFilterStep(inspectraPreprocessor, configuredFilter);
                }
                else if (s.PreprocessType == PreprocessType.DownSample)
                {
                    InspectraDownSampling.AddFilterStepsForDownsampling(inspectraPreprocessor, s.DownSampleConfiguration, localTimebase);
                    if (s.DownSampleConfiguration.TargetTimebase > 0)
                        localTimebase = s.DownSampleConfiguration.TargetTimebase;
                }
                else if (s.PreprocessType == PreprocessType.Envelope)
                {
                    InspectraEnveloping.AddFilterStepsForEnveloping(inspectraPreprocessor, s.EnvelopeConfiguration, localTimebase, 1);
                }
            }

            inspectraPreprocessor.ApplyRawData(it);
            // The total delay is read after all steps are added and the raw data is attached.
            preprocessingDelay = inspectraPreprocessor.GetTotalDelay();

            // The output length rounds up. For example, a 25000-tick window at timebase 10000
            // gives 3 samples.
            int arrayLength = (int)((endX - startX) / localTimebase);
            if (((endX - startX) % localTimebase) != 0)
                arrayLength++;
            double[] o = new double[arrayLength];
            
            // Create custom data buffer to create an iterator
            CustomAnalogDataBuffer preproccesedData = new CustomAnalogDataBuffer(localTimebase, o, startX);

            // The period is the largest multiple of the output timebase that does not exceed
            // 600000000 ticks. For example, timebase 70000 gives 8571 × 70000 = 599970000.
            preprocessingPeriod = (600000000 / localTimebase) * localTimebase;
            // The number of whole periods processed as bursts. The remainder is processed one
            // sample at a time below.
            long nrBurstAvPrepro = (int)((endX - startX) / preprocessingPeriod);
            if (nrBurstAvPrepro > 0)
                inspectraPreprocessor.Advance(o, new TimeRange(startX, startX + nrBurstAvPrepro * preprocessingPeriod));

            // last  burst for pre-desing in function
            int iNewbufPrepro = (int)(nrBurstAvPrepro * preprocessingPeriod / localTimebase);
            // The position where the per-sample tail starts, matching iNewbufPrepro in the buffer.
            long lActBurstAdr = startX + nrBurstAvPrepro * preprocessingPeriod;

            // set the pre-processing period to the output time base
            preprocessingPeriod = localTimebase;

            // single processings in pre-processing function  
            double[] value = new double[1];
            // With the period now one output sample, each Advance gives one value. For example, a
            // 650000000-tick window at timebase 10000 runs one burst, then 5000 single steps.
            while (lActBurstAdr < endX)
            {
                // single processings for pre-desing in function 
                inspectraPreprocessor.Advance(value, new TimeRange(lActBurstAdr, lActBurstAdr + localTimebase));
                o[iNewbufPrepro++] = value[0];
                lActBurstAdr += localTimebase;
            }

            // The buffer starts at startX, so the iterator's positions line up with the requested
            // window.
            return preproccesedData.CreateIterator(new TimeRange(startX, endX));
        }

        /// <summary>
        /// Wraps an existing array as analog data so the preprocessed output can be read through a
        /// normal iterator.
        /// </summary>
        private class CustomAnalogDataBuffer : AnalogDataBuffer
        {
            public CustomAnalogDataBuffer(int tb, double[] buffer, long startX) : base("", tb)
            {
                this.buffer = buffer;
                // The whole array counts as filled from the start, placed at startX.
                this.actLength = buffer.Length;
                this.xOffset = startX;
                this.nextIndex = 0;
            }
        }
    }

    /// <summary>
    /// derived class of ProcessedRawData used for the generation of order and delay compensated or averaged values.<br/>
    /// Used in the order calculation of spectrum analysis module and targetconnector.
    /// </summary>
    class OrderSpeedIterator : ProcessedRawData, IOrderSpeedIterator
    {
        /// <summary>
        /// Fixes the snapshot range to the requested window.
        /// </summary>
        private class RangeProvider : cytaRio.Shared.Preprocessing.IRangeProvider
        {
            public RangeProvider(long startX, long endX)
            {
                SnapshotRange = new TimeRange(startX, endX);
            }

            public TimeRange SnapshotRange { get; }
        }

        /// <summary>
        /// The only constructor of OrderSpeedIterator.
        /// </summary>
        /// <param name="sourceIterator">the source iterator</param>
        /// <param name="delayNrSamples">the time base compensation delay</param>
        /// <param name="avgWindowSamples">the averaging window width</param>
        /// <param name="startX"></param>
        /// <param name="endX"></param>
        public OrderSpeedIterator(IChannelDataIterator sourceIterator, int delayNrSamples, int avgWindowSamples, long startX, long endX)
            : base(new SignalId(0, 0, sourceIterator.NativeDataType == qualelia.Expressions.DataType.Bit), sourceIterator, delayNrSamples, 
                avgWindowSamples, new RangeProvider(startX, endX))
        {
        }

        // IOrderSpeedIterator Members
        public double GetAnalogOrderValue(long x)
        {
            GotoX(x);
            return CurrentDouble;
        }

        // IOrderSpeedIterator Members
        public bool GetDigitalOrderValue(long x)
        {
            GotoX(x);
            return CurrentBool;
        }

        // IOrderSpeedIterator Members
        public double NextAnalogValue()
        {
            Next();
            return CurrentDouble;
        }

        // IOrderSpeedIterator Members
        public bool NextDigitalValue()
        {
            Next();
            return CurrentBool;
        }

        // IOrderSpeedIterator Members
        public int Timebase => xBase;

        // IOrderSpeedIterator Members
        public long RangeBegin
        {
            get
            {
                // Moves the source to 0 and returns where it lands, which is the first available
                // sample. This repositions the source iterator.
                sourceRawData.GotoX(0);
                return sourceRawData.CurrentX;
            }
        }

        // IOrderSpeedIterator Members
        public long RangeEnd
        {
            get
            {
                // Goes to Int64.MaxValue to find the last position.
                sourceRawData.GotoX(Int64.MaxValue);
                return sourceRawData.CurrentX;
            }
        }
    }

    /// <summary>
    /// Reads the preprocessed vibration signal for the order calculator, shifting each requested
    /// position back by a fixed offset.
    /// </summary>
    class OrderVibrationIterator : IOrderVibrationIterator
    {
        readonly IChannelDataIterator itMain;
        readonly long xOffset;

        public OrderVibrationIterator(IChannelDataIterator itMain, long xOffset)
            : this(itMain)
        {
            // The offset stays 0 when the object is built through the internal constructor.
            this.xOffset = xOffset;
        }

        internal OrderVibrationIterator(IChannelDataIterator itMain)
        {
            this.itMain = itMain;
        }

        #region IOrderVibrationIterator Members

        public int Timebase => itMain.xBase;

        public long RangeBegin
        {
            get
            {
                // Repositions the shared itMain, so it should not be read while a scan is in
                // progress.
                itMain.GotoX(0);
                return itMain.CurrentX;
            }
        }

        public long RangeEnd
        {
            get
            {
                itMain.GotoX(Int64.MaxValue);
                return itMain.CurrentX;
            }
        }

        public double Next()
        {
            itMain.Next();
            return itMain.CurrentDouble;
        }

        public double GetValue(long x)
        {
            // Substract offset only from gotoX but not from actual result times (performance)
            if (xOffset > 0)
                x -= xOffset;
            // Steps forward with NextX when the target is ahead and seeks with GotoX otherwise.
            // For example, with an offset of 30000, a request for 100000 reads the sample at
            // 70000.
            if (x > itMain.CurrentX)
                itMain.NextX(x);
            else
                itMain.GotoX(x);
            return itMain.CurrentDouble;
        }

        #endregion
    }
}
