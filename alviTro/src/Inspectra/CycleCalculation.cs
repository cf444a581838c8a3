using System;
using System.Collections.Generic;
using System.Linq;


namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Calculations for cycle expert
    /// </summary>
    public class CycleCalculation : RepetitiveCalculation
    {
        /// <summary>
        /// object to store a value of resampled data for each band
        /// </summary>
        protected class CycleBand : IComparable<CycleBand>
        {
            /// <summary>
            /// number of the band
            /// </summary>
            public int BandNumber;

            /// <summary>
            /// Center sample point of the band
            /// </summary>
            public double Center;
            /// <summary>
            /// Delta of the band
            /// </summary>
            public double Delta;

            /// <summary>
            /// Construct a <see cref="CycleBand"/>
            /// </summary>
            /// <param name="bandNr"></param>
            /// <param name="center"></param>
            /// <param name="delta"></param>
            public CycleBand(int bandNr, double center, double delta)
            {
                this.BandNumber = bandNr;
                this.Center = center;
                this.Delta = delta;
            }
        

            /// <summary>
            /// Compare this cycleband to another cycleband according to the upper value.
            /// </summary>
            /// <param name="b"></param>
            /// <returns></returns>
            public int CompareTo(CycleBand b)
            {
                // The upper limit is the last sample the band covers. For example, center 40 and
                // delta 10 give 50.
                double upperThis = this.Center + this.Delta;
                double upperOther = b.Center + b.Delta;

                return upperThis.CompareTo(upperOther);
            }
        }

        /// <summary>
        /// Helper object to store all the exisiting values by
        /// reference, for easy lookup and easy manipulation
        /// </summary>
        protected Dictionary<FunctionAndNumber, double> allValues = new Dictionary<FunctionAndNumber, double>();

        /// <summary>
        /// The minimum value in the functional output signal.
        /// </summary>
        protected double Minimum;

        /// <summary>
        /// The maximum value in the functional output signal.
        /// </summary>
        protected double Maximum;

        /// <summary>
        /// The average of all the values in the functional output signal.
        /// </summary>
        protected double Average;

        /// <summary>
        /// The root mean square of all the values in the functional output signal.
        /// </summary>
        protected double RMS;

        /// <summary>
        /// The standard deviation of the values in the functional output signal.
        /// </summary>
        protected double Std;

        /// <summary>
        /// The position of the minimum value
        /// </summary>
        protected double MinimumPosition;

        /// <summary>
        /// The position of the maximum value
        /// </summary>
        protected double MaximumPosition;

        /// <summary>
        /// The change between the first and the last signal value
        /// </summary>
        protected double Change;

        /// <summary>
        /// The MinMax range, the distance between the minimum and the maximum
        /// </summary>
        protected double MinMaxRange;

        /// <summary>
        /// Sum of the absolute deltas of all samples
        /// </summary>
        protected double AbsoluteDeltaSum;

        /// <summary>
        /// Sum of the relative deltas of all samples
        /// </summary>
        protected double RelativeDeltaSum;


        /// <summary>
        /// All the values of the center of the bands
        /// </summary>
        protected double[] BandCenterData;

        /// <summary>
        /// All the values of the delta of the bands
        /// </summary>
        protected double[] BandDeltaData;

        /// <summary>
        /// All bands, sorted on their increasing upper limit
        /// </summary>
        protected List<CycleBand> SortedBands;

        /// <summary>
        /// All the resampled values of the output signal
        /// </summary>
        protected double[] resampledSignal;

        /// <summary>
        /// The summed data and some statistics for the help signals
        /// </summary>
        protected MonitoredSignalData[] HelpSignalData;


        /// <summary>
        /// The summed data for the markers
        /// </summary>
        protected double[] MarkerData;

        
        /// <summary>
        /// Keeps track of the current progress in the bands when <see cref="LiveUpdates"/> is true.
        /// </summary>
        protected int bandProgressIndex;

        /// <summary>
        /// Caches the last calculated result, to avoid unnessesarily recalculating it.
        /// </summary>
        private InspectraCycleResult cachedResult;

        /// <summary>
        /// Last used time for live updates.
        /// </summary>
        private long previousProgressX;

        /// <summary>
        /// Last used bad progress index for live update
        /// </summary>
        private long previousBandProgressIndex;

        /// <summary>
        /// The minimum amount of time between progress updates
        /// </summary>
        private const long MinimumProgressUpdateTime = 2500000;

        /// <summary>
        /// Keeps track of the current progress in the samples of the last raw cycle.
        /// </summary>
        private int lengthProgressIndex;

        /// <summary>
        /// Construct a <see cref="CycleCalculation"/>.
        /// </summary>
        /// <param name="settings">The cyclesettings</param>
        /// <param name="values">The values and triggering of the functional signals</param>
        public CycleCalculation(CycleSettingsBase settings, RepetitiveParameterValues values)
            : base(settings, values)
        {
            // start with empty array
            resampledSignal = new double[0];

            // Every configured function of every band starts at NegativeInfinity, which
            // GetBandAndEventResults reads as "not finished yet"; a band value only counts once
            // CalculateBandValues overwrites it.
            foreach (KeyValuePair<int, List<InspectraAnalogSignalFunction>> kvp in settings.Dict)
            {
                // loop over all the signals of this band
                foreach (InspectraAnalogSignalFunction f in kvp.Value)
                {
                    // add to helper object
                    allValues[new FunctionAndNumber(f, kvp.Key)] = double.NegativeInfinity;
                }
            }
        }

        /// <summary>
        /// Returns whether this calculation supports live updates. 
        /// </summary>
        public virtual bool LiveUpdates
        {
            get { return CycleSettings.Profile.LiveUpdates; }
        }


        /// <summary>
        /// The duration in the time coordinate of the complete cycle.
        /// </summary>
        /// <remarks>
        /// It differs from <c>End - Start</c> when <see cref="NrRawCyclesPerCalculation"/> &gt; 1
        /// (and thus less time for displaying all the values)
        /// </remarks>
        public override long Duration
        {
            get 
            {
                long duration = 0;
                foreach (RawCycle cycle in rawCycles)
                {
                    duration += cycle.EndTime - cycle.StartTime;
                }
                // Total raw time is rescaled from one raw cycle to a full cycle. For example, 6
                // raw cycles of 100 with 3 sub-cycles give 600*3/6 = 300.
                return duration * CycleSettings.NumberOfSubCyclesPerCycle / NrRawCyclesPerCalculation;
            }
        }


        /// <summary>
        /// The number of sub-cycles needed for one calculation.
        /// </summary>
        /// <remarks>
        /// This value is calculated as <see cref="CycleSettingsBase.NrCyclesPerCalculation"/> * <see cref="CycleSettingsBase.NumberOfSubCyclesPerCycle"/>
        /// </remarks>
        public override int NrRawCyclesPerCalculation
        {
            get
            {
                // For example, 2 cycles per calculation with 3 sub-cycles each need 6 raw cycles.
                return CycleSettings.NrCyclesPerCalculation * CycleSettings.NumberOfSubCyclesPerCycle;
            }
        }

        /// <summary>
        /// The number of samples per cycle. If the cycle length is configured and doesn't
        /// match a whole number of samples, this number contains the number of samples rounded
        /// up.
        /// </summary>
        /// <remarks>
        /// For cycle length trigger type, this number has to be reached, and the final
        /// signal is set to the last certainly known signal value during the last sample
        /// of the cycle.
        /// 
        /// For average interval trigger, this number is only approximately reached, because
        /// a final signal value is only generated at an average transition (synchronized with
        /// the input signal).
        /// 
        /// For length trigger type, the cycle can be finished earlier when the input signal
        /// reaches the trigger point.
        /// </remarks>
        public int NumberOfSamplesPerCycle
        {
            get { return CycleSettings.NumberOfSamplesPerCycle; }
        }

        /// <summary>
        /// The settings for the cycleexpert
        /// </summary>
        public CycleSettingsBase CycleSettings
        {
            get { return this.settings as CycleSettingsBase; }
        }

        /// <summary>
        /// Marks a point in time in the time coordinate as the end-of-cycle for the current cycle.
        /// </summary>
        /// <param name="endTime">The time of the last value.</param>
        public override void FinishRawRotation(long endTime)
        {
            // The base class closes the raw cycle first, so the live completion below sees its
            // final values.
            base.FinishRawRotation(endTime);

            if (LiveUpdates)
            {
                // If in live update mode, we need to finish up the rest.
                OnRawCycleFinishedForLiveUpdates();
            }
        }


        /// <summary>
        /// Creates a new <see cref="RawCycle"/> for a fresh cycle in the data coordinate.
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="cycleCounter"></param>
        /// <param name="nrHelpSignals"></param>
        /// <param name="nrMarkerSignals"></param>
        /// <param name="nrBandsSignals"></param>
        /// <param name="ltInfo"></param>
        /// <returns></returns>
        public override RawCycle StartRawRotation(
            long startTime, 
            double cycleCounter,
            int nrHelpSignals, 
            int nrMarkerSignals,
            int nrBandsSignals,
            LengthTriggerInfo ltInfo)
        {
            RawCycle_CycleExpert newRawCycle = new RawCycle_CycleExpert(
                this,
                startTime, 
                cycleCounter,
                nrHelpSignals,
                nrMarkerSignals,
                nrBandsSignals,
                ltInfo);
            rawCycles.Add(newRawCycle);

            // fresh raw cycle, the progress index is reset
            lengthProgressIndex = 0;

            return newRawCycle;
        }


        /// <summary>
        /// Called by the <see cref="RepetitiveCalculation"/> constructor to give this
        /// calculation the chance to calculate all those values that have to be possible
        /// even if the calculation is aborted.
        /// </summary>
        protected override void CalculateValuesWhenFinished()
        {
            // The order matters: Std uses Average, and MinMax uses Minimum and Maximum.
            CalculateMinAndMax();
            CalculateAverage();
            CalculateRMS();
            CalculateMinMax();
            CalculateMinimumPosition();
            CalculateMaximumPosition();
            CalculateChange();
            CalculateStd();

            // In live mode, marker and band values are produced sample by sample in
            // OnProgressValueAddedForLiveUpdates, so they are not recalculated here.
            if (!LiveUpdates)
            {
                CalculateMarkerValues();

                CalculateCenterDeltaValues();
                CalculateBandValues();
            }

            CalculateHelpSignalValues();
        }


        protected void CalculateHelpSignalValues()
        {
            // Help signal totals are sized from the first raw cycle; each later raw cycle must
            // have at least that many entries.
            if (rawCycles.Count == 0)
                return;

            var raw0 = rawCycles[0] as RawCycle_CycleExpert;
            if (raw0 == null)
                return;

            int length = raw0.HelpSignalData.Length;
            if (length == 0)
                return;

            HelpSignalData = new MonitoredSignalData[length];
            for (int i = 0; i < length; i++)
                HelpSignalData[i] = new MonitoredSignalData();

            for (int r = 0; r < rawCycles.Count; r++)
            {
                var raw = rawCycles[r] as RawCycle_CycleExpert;
                if (raw != null)
                {
                    for (int i = 0; i < length; i++)
                    {
                        MonitoredSignalData result = HelpSignalData[i];
                        MonitoredSignalData datai = raw.HelpSignalData[i];

                        // Counts, sums and sums of squares add across raw cycles, while Min and
                        // Max combine. Averages and spreads can be derived later from these
                        // totals.
                        result.Count = result.Count + datai.Count;
                        result.Min = Math.Min(result.Min, datai.Min);
                        result.Max = Math.Max(result.Max, datai.Max);
                        result.Sum = result.Sum + datai.Sum;
                        result.SumOfSquares = result.SumOfSquares + datai.SumOfSquares;
                    }
                }
            }
        }


        /// <summary>
        /// Calculates the center and delta of the bands, according to the
        /// evaluation averaging type.
        /// </summary>
        public void CalculateCenterDeltaValues()
        {
            BandCenterData = new double[0];
            BandDeltaData = new double[0];

            if (rawCycles.Count == 0)
                return;

            // Band centres and deltas are read from the last raw cycle. The averaging branch below
            // uses the per-cycle sums with BandDataCount.
            var raw0 = rawCycles[rawCycles.Count - 1] as RawCycle_CycleExpert;
            if (raw0 == null)
                return;

            int length = raw0.BandCenterData.Length;
            // If center and delta lengths differ, both arrays stay empty, so later center/delta
            // band lookups find nothing.
            if (length != raw0.BandDeltaData.Length)
                return;

            // The arrays are sized from the profile's band count, so they stay indexable by band
            // number even when the sampled data has a different length.
            BandCenterData = new double[CycleSettings.Profile.ProfileBands.Count];
            BandDeltaData = new double[CycleSettings.Profile.ProfileBands.Count];

            if (length == BandCenterData.Length)
            {
                // based on the data, not the configuration
                if (CycleSettings.Profile.EvaluationAveragingType == InspectraEvaluationAveragingType.SampledOnceAtEnd)
                {
                    for (int i = 0; i < length; i++)
                    {
                        BandCenterData[i] = raw0.BandCenterData[i];
                        BandDeltaData[i] = raw0.BandDeltaData[i];
                    }
                }
                else
                {
                    // averaging over all cycles

                    int totalCount = 0;
                    for (int r = 0; r < rawCycles.Count; r++)
                    {
                        var raw = rawCycles[r] as RawCycle_CycleExpert;
                        if (raw != null)
                        {
                            for (int i = 0; i < length; i++)
                            {
                                BandCenterData[i] += raw.BandCenterData[i];
                                BandDeltaData[i] += raw.BandDeltaData[i];
                            }

                            totalCount += raw.BandDataCount;
                        }
                    }

                    // If no raw cycle contributed, the raw sums are kept unscaled.
                    if (totalCount == 0)
                        return;

                    // scale to total count
                    for (int i = 0; i < BandCenterData.Length; i++)
                    {
                        // Each band is divided by the total BandDataCount over all raw cycles, not
                        // by the number of cycles.
                        BandCenterData[i] /= totalCount;
                        BandDeltaData[i] /= totalCount;
                    }
                }
            }
            else
            {
                // based on the configuration

                // bands were maybe not sampled yet (at the start of the calculation), (or length == 0)

                if (CycleSettings.Profile.BandConfigurationType == IncycleBandConfigurationType.Equidistant ||
                    CycleSettings.Profile.BandConfigurationType == IncycleBandConfigurationType.LogarithmicWidths)
                {
                    for (int i = 0; i < CycleSettings.Profile.ProfileBands.Count; i++)
                    {
                        double center, delta;
                        if (CycleSettings.Profile.BandConfigurationType == IncycleBandConfigurationType.Equidistant)
                        {
                            CycleCalculationProperties.GetEquidistantCenterDelta(
                                CycleSettings.NumberOfSamplesPerCycle, 
                                CycleSettings.Profile.ProfileBands.Count, 
                                i,
                                out center,
                                out delta);
                        }
                        else
                        {
                            // Logarithm
                            CycleCalculationProperties.GetLogarithmicCenterDelta(
                                CycleSettings.NumberOfSamplesPerCycle,
                                CycleSettings.Profile.ProfileBands.Count,
                                i,
                                out center,
                                out delta);

                        }
                        BandCenterData[i] = center;
                        BandDeltaData[i] = delta;
                    }
                }
            }

            if (LiveUpdates)
            {
                this.SortedBands = new List<CycleBand>();

                // create list of bands, sorted on upper limit
                foreach (KeyValuePair<int, List<InspectraAnalogSignalFunction>> kvp in CycleSettings.Dict)
                {
                    int bandnr = kvp.Key;
                    
                    // This indexes by the band key from Dict, so every configured band number must
                    // be below ProfileBands.Count or an index error follows.
                    CycleBand b = new CycleBand(bandnr, BandCenterData[bandnr], BandDeltaData[bandnr]);
                    this.SortedBands.Add(b);
                }

                // Sorting uses CycleBand.CompareTo, which orders bands by their upper limit Center
                // + Delta; CalculateBandValuesForLiveUpdates depends on that order.
                this.SortedBands.Sort();
            }
        }


        /// <summary>
        /// Execute the calculations for the marker data.
        /// </summary>
        /// <returns></returns>
        public void CalculateMarkerValues()
        {
            if (rawCycles.Count == 0)
                return;

            var raw0 = rawCycles[rawCycles.Count - 1] as RawCycle_CycleExpert;
            var raw1 = rawCycles[0] as RawCycle_CycleExpert;

            if (raw0 == null || raw1 == null)
                return;

            int length = raw0.MarkerData.Length;
            int length1 = raw1.MarkerData.Length;

            // Marker arrays are used only when the first and last raw cycles agree in length.
            // Otherwise MarkerData keeps its previous value.
            if (length == 0 || length != length1)
                return;

            MarkerData = new double[length];

            if (CycleSettings.Profile.EvaluationAveragingType == InspectraEvaluationAveragingType.SampledOnceAtEnd)
            {
                // use last raw cycle only:
                for (int i = 0; i < length; i++)
                    MarkerData[i] = raw0.MarkerData[i];

                return; // done here
            }

            if (CycleSettings.Profile.EvaluationAveragingType == InspectraEvaluationAveragingType.SampledOnceAtStart)
            {
                // use first raw cycle only:
                for (int i = 0; i < length; i++)
                    MarkerData[i] = raw1.MarkerData[i];

                return; // done here
            }

            // otherwise: average of all raw cycles:

            int totalCount = 0;
            for (int r = 0; r < rawCycles.Count; r++)
            {
                var raw = rawCycles[r] as RawCycle_CycleExpert;
                if (raw != null)
                {
                    for (int i = 0; i < length; i++)
                        MarkerData[i] += raw.MarkerData[i];

                    // The sums are divided by the total MarkerDataCount, not by the number of raw
                    // cycles.
                    totalCount += raw.MarkerDataCount;
                }
            }

            if (totalCount == 0)
                return;

            // scale to total count
            for (int i = 0; i < MarkerData.Length; i++)
                MarkerData[i] /= totalCount;
        }




        /// <summary>
        /// Executes the calculation of the minimum and maximum in the whole cycle.
        /// </summary>
        protected void CalculateMinAndMax()
        {
            // With an empty signal, Minimum stays MaxValue and Maximum stays MinValue, so
            // MinMaxRange becomes MinValue - MaxValue.
            Maximum = double.MinValue;
            Minimum = double.MaxValue;
            for (int i = 0; i < resampledSignal.Length; i++)
            {
                Maximum = Math.Max(resampledSignal[i], Maximum);
                Minimum = Math.Min(resampledSignal[i], Minimum);
            }
        }


        /// <summary>
        /// Executes the calculation of the average in the whole cycle.
        /// </summary>
        protected void CalculateAverage()
        {
            if (resampledSignal.Length == 0)
                return;

            Average = 0;

            for (int i = 0; i < resampledSignal.Length; i++)
                Average += resampledSignal[i];
            Average /= resampledSignal.Length;
        }


        /// <summary>
        /// Executes the calculation of the root-mean-square in the whole cycle.
        /// </summary>
        protected void CalculateRMS()
        {
            if (resampledSignal.Length == 0)
                return;

            RMS = 0;
            
            for (int i = 0; i < resampledSignal.Length; i++)
                RMS += resampledSignal[i] * resampledSignal[i];
            RMS = Math.Sqrt(RMS / resampledSignal.Length);
        }


        /// <summary>
        /// Executes the calculation of the standard deviation in the whole cycle
        /// </summary>
        protected void CalculateStd()
        {
            Std = 0;

            // Like CalculateBandValue, this uses the sample standard deviation and depends on
            // Average being calculated first in CalculateValuesWhenFinished.
            if (resampledSignal.Length < 2)
                return;

            for (int i = 0; i < resampledSignal.Length; i++)
                Std += Math.Pow(resampledSignal[i] - Average, 2);
            Std = Math.Sqrt(Std / (resampledSignal.Length - 1));
        }


        /// <summary>
        /// Calculate the position of the minimum value in the signal
        /// </summary>
        protected void CalculateMinimumPosition()
        {
            if (resampledSignal.Length == 0)
                return;

            MinimumPosition = -1;
            double lastFoundMin = double.MaxValue;
            
            for (int i = 0; i < resampledSignal.Length; i++)
            {
                if (resampledSignal[i] < lastFoundMin)
                {
                    lastFoundMin = resampledSignal[i];
                    // This is a 1-based position, and a tie keeps the first occurrence. -1 cannot
                    // remain once the signal has any value below MaxValue.
                    MinimumPosition = (i + 1);
                }
            }
        }


        /// <summary>
        /// Calculate the position of the maximum value in the signal
        /// </summary>
        protected void CalculateMaximumPosition()
        {
            if (resampledSignal.Length == 0)
                return;

            MaximumPosition = -1;
            double lastFoundMax = double.MinValue;

            for (int i = 0; i < resampledSignal.Length; i++)
            {
                if (resampledSignal[i] > lastFoundMax)
                {
                    lastFoundMax = resampledSignal[i];
                    MaximumPosition = (i + 1);
                }
            }
        }


        /// <summary>
        /// Calculate the minimum max range (the distance between the minimum and the maximum)
        /// </summary>
        protected void CalculateMinMax()
        {
            // This must run after CalculateMinAndMax, which sets both ends.
            MinMaxRange = Maximum - Minimum;
        }

        /// <summary>
        /// Calculate the change between the first and the last value in the signal
        /// </summary>
        protected void CalculateChange()
        {
            if (resampledSignal.Length == 0)
                return;

            Change = resampledSignal[resampledSignal.Length - 1] - resampledSignal[0];
        }


        /// <summary>
        /// Calculates the values for all the bands
        /// </summary>
        protected virtual void CalculateBandValues()
        {
            // loops over all bands
            foreach (KeyValuePair<int, List<InspectraAnalogSignalFunction>> kvp in CycleSettings.Dict)
            {
                int bandNr = kvp.Key;

                // choose between equidistant width bands and arbitrary width bands
                CalculateBandValues(bandNr);
            }
        }


        /// <summary>
        /// Calculate the values for all the bands, but only for the bands that are already
        /// <c>live</c> in the sense that all the measured values for those bands have
        /// already passed. This is only used when <see cref="LiveUpdates"/> is <c>true</c>.
        /// </summary>
        protected void CalculateBandValuesForLiveUpdates()
        {
            if (!LiveUpdates)
                return;

            if (SortedBands.Count == 0)
                return;

            if (bandProgressIndex >= SortedBands.Count)
            {
                return;
            }

            // This is the index of the last resampled sample already written, counted over the
            // whole calculation. For example, with 2 raw cycles, 100 samples per sub-cycle and
            // lengthProgressIndex 40, it is 1*100 + 40 - 1 = 139.
            int lastAvailableSample 
                = (rawCycles.Count - 1) * CycleSettings.NumberOfSamplesPerSubCycle 
                + lengthProgressIndex - 1;

            // bandProgressIndex only moves forward, so each band is calculated once per pass. A
            // band whose window is still incomplete is picked up on a later sample or in
            // OnRawCycleFinishedForLiveUpdates.
            while (bandProgressIndex < SortedBands.Count)
            {
                CycleBand cb = SortedBands[bandProgressIndex];

                // Bands are sorted on their upper limit (Center + Delta), so the first band that
                // still reaches past the written data stops the loop; every later band reaches at
                // least as far.
                if (cb.Center + cb.Delta > lastAvailableSample)
                {
                    break;
                }

                // due do a data race, the band results may be calculated twice, but luckyly this doesn't matter...

                CalculateBandValues(cb.BandNumber);
                bandProgressIndex++;
            }
        }


        /// <summary>
        /// Calculate the values for one band
        /// </summary>
        /// <param name="bandNumber"></param>
        protected virtual void CalculateBandValues(int bandNumber)
        {
            // With no band configuration, allValues keeps every entry at NegativeInfinity.
            if (CycleSettings.Profile.BandConfigurationType == IncycleBandConfigurationType.None)
                return;

            List<InspectraAnalogSignalFunction> functions;
            if (!CycleSettings.Dict.TryGetValue(bandNumber, out functions))
                return;

            if (CycleSettings.Profile.BandConfigurationType == IncycleBandConfigurationType.Equidistant)
            {
                // loop over all signals for this band
                foreach (InspectraAnalogSignalFunction f in functions)
                {
                    // AI entries are skipped, so their allValues entries keep the NegativeInfinity
                    // marker.
                    if (f != InspectraAnalogSignalFunction.AI)
                    {
                        int firstIndex;
                        int lastIndex;
                        CycleCalculationProperties.GetIndicesForEquidistantBands(
                            bandNumber,
                            CycleSettings.MaxBandNumber + 1,
                            NumberOfSamplesPerCycle, 
                            out firstIndex,
                            out lastIndex);
                        var result = this.CalculateBandValue(firstIndex, lastIndex, f);
                        // store in helper object
                        allValues[new FunctionAndNumber(f, bandNumber)] = result;
                    }
                }
            }
            else if (CycleSettings.Profile.BandConfigurationType == IncycleBandConfigurationType.LogarithmicWidths)
            {
                // loop over all signals for this band
                foreach (InspectraAnalogSignalFunction f in functions)
                {
                    if (f != InspectraAnalogSignalFunction.AI)
                    {
                        int firstIndex;
                        int lastIndex;
                        CycleCalculationProperties.GetIndicesForLogarithmicBands(
                            bandNumber,
                            CycleSettings.MaxBandNumber + 1,
                            NumberOfSamplesPerCycle,
                            out firstIndex,
                            out lastIndex);
                        var result = this.CalculateBandValue(firstIndex, lastIndex, f);
                        // store in helper object
                        allValues[new FunctionAndNumber(f, bandNumber)] = result;
                    }
                }
            }
            else
            {
                // loop over all signals for this band
                foreach (InspectraAnalogSignalFunction f in functions)
                {
                    if (f != InspectraAnalogSignalFunction.AI)
                    {
                        // calculate value for that band and that function f
                        if (bandNumber < BandCenterData.Length && bandNumber < BandDeltaData.Length)
                        {
                            double center = BandCenterData[bandNumber];
                            double delta = BandDeltaData[bandNumber];
                            int firstIndex;
                            int lastIndex;
                            // Custom bands use the stored centre and delta with a factor of 1;
                            // bands beyond the stored arrays get no value.
                            CycleCalculationProperties.GetIndicesForCenterDeltaBands(
                                center, 
                                delta,
                                1,
                                out firstIndex,
                                out lastIndex);
                            var result = this.CalculateBandValue(firstIndex, lastIndex, f);
                            // store in helper object
                            allValues[new FunctionAndNumber(f, bandNumber)] = result;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Calculate the value for band with given first and index and using a certain function.
        /// </summary>
        /// <param name="firstIndex">The first index</param>
        /// <param name="lastIndex">The last index</param>
        /// <param name="f">The function to execute on the band.</param>
        /// <returns>The calculated value</returns>
        private double CalculateBandValue(int firstIndex, int lastIndex, InspectraAnalogSignalFunction f)
        {
            double value = 0.0;

            if (resampledSignal.Length == 0)
                return value;

            if (firstIndex > lastIndex)
                return value;

            // Indices are clamped into the signal after the order check, so a range wholly outside
            // the signal collapses onto the nearest end sample.
            if (firstIndex < 0)
                firstIndex = 0;
            else if (firstIndex > resampledSignal.Length - 1)
                firstIndex = resampledSignal.Length - 1;

            if (lastIndex < 0)
                lastIndex = 0;
            else if (lastIndex > resampledSignal.Length - 1)
                lastIndex = resampledSignal.Length - 1;

            // count is at least 1 here because firstIndex <= lastIndex still holds after clamping,
            // so the divisions below cannot divide by zero.
            int count = (lastIndex - firstIndex + 1);

            if (f == InspectraAnalogSignalFunction.CycleMinimum)
            {
                value = double.MaxValue;
                for (int i = firstIndex; i <= lastIndex; i++)
                    value = Math.Min(value, resampledSignal[i]);
            }
            else if (f == InspectraAnalogSignalFunction.CycleMaximum)
            {
                value = double.MinValue;
                for (int i = firstIndex; i <= lastIndex; i++)
                    value = Math.Max(value, resampledSignal[i]);
            }
            else if (f == InspectraAnalogSignalFunction.CycleMinimumPosition)
            {
                value = -1;
                double lastFoundMin = double.MaxValue;
                for (int i = firstIndex; i <= lastIndex; i++)
                {
                    if (resampledSignal[i] < lastFoundMin)
                    {
                        lastFoundMin = resampledSignal[i];
                        // Positions are 1-based, matching CalculateMinimumPosition. With a strict
                        // comparison, ties keep the first occurrence.
                        value = (i + 1);
                    }
                }
            }
            else if (f == InspectraAnalogSignalFunction.CycleMaximumPosition)
            {
                // The start value is 1, while the minimum branch starts at -1. For any real sample
                // the loop overwrites it.
                value = 1;
                double lastFoundMax = double.MinValue;
                for (int i = firstIndex; i <= lastIndex; i++)
                {
                    if (resampledSignal[i] > lastFoundMax)
                    {
                        lastFoundMax = resampledSignal[i];
                        value = i + 1;
                    }
                }
            }
            else if (f == InspectraAnalogSignalFunction.CycleMinMaxRange)
            {
                double min = double.MaxValue;
                double max = double.MinValue;
                for (int i = firstIndex; i <= lastIndex; i++)
                {
                    min = Math.Min(min, resampledSignal[i]);
                    max = Math.Max(max, resampledSignal[i]);
                }
                value = max - min;
            }
            else if (f == InspectraAnalogSignalFunction.CycleAverage)
            {
                for (int i = firstIndex; i <= lastIndex; i++)
                    value += resampledSignal[i];
                value /= count;
            }
            else if (f == InspectraAnalogSignalFunction.CycleStandardDeviation)
            {
                // standard deviation, only works with count > 1

                if (count > 1)
                {
                    double average = 0.0;

                    for (int i = firstIndex; i <= lastIndex; i++)
                        average += resampledSignal[i];
                    average /= (lastIndex - firstIndex + 1);

                    for (int i = firstIndex; i <= lastIndex; i++)
                        value += Math.Pow(resampledSignal[i] - average, 2);
                    value = Math.Sqrt(value / (count - 1));
                }
            }
            else if (f == InspectraAnalogSignalFunction.CycleRMS)
            {
                // root-mean-square
                for (int i = firstIndex; i <= lastIndex; i++)
                    value += Math.Pow(resampledSignal[i], 2);
                value = Math.Sqrt(value / count);
            }
            else if (f == InspectraAnalogSignalFunction.CycleChange)
            {
                // difference between the last and first value
                value = resampledSignal[lastIndex] - resampledSignal[firstIndex];
            }

            return value;
        }


        /// <summary>
        /// The last band number for the bands that were finished.
        /// </summary>
        protected int ActualLastBandNumber
        {
            get
            {
                if (LiveUpdates && bandProgressIndex > 0 && bandProgressIndex <= SortedBands.Count)
                    return SortedBands[bandProgressIndex - 1].BandNumber;
                else
                    return -1;
            }
        }


        /// <summary>
        /// Determines if this calculation has a value for a certain band and a certain function.
        /// </summary>
        /// <param name="fn">The band and the function</param>
        /// <returns><c>true</c> if this calculation has a value for that band and that function. <c>false</c> otherwise.</returns>
        /// <remarks>
        /// For live updates, the full band N is used for bandnumber 99999.
        /// </remarks>
        public override bool CanGetValue(FunctionAndNumber fn)
        {
            if (fn.Number < 0)
            {
                if ((fn.Function >= InspectraAnalogSignalFunction.CycleDuration && 
                    fn.Function <= InspectraAnalogSignalFunction.CycleCounter) 
                    || 
                    (fn.Function >= InspectraAnalogSignalFunction.CycleMinimum && 
                    fn.Function <= InspectraAnalogSignalFunction.CycleChange))
                    return true;
            }
            else
            {
                // 99999 asks for the most recently finished band in live mode. If no band is
                // finished yet, the number stays 99999 and the lookup below fails unless such a
                // band is configured.
                if (LiveUpdates && fn.Number == InspectraCycleProfile.LastBandNumber)
                {
                    int bandnr = ActualLastBandNumber;
                    if (bandnr >= 0)
                        fn.Number = bandnr;
                }

                // look in helper object to see if this function exists for this band
                if (allValues.ContainsKey(fn))
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Returns the value of a specific function in a specific band.
        /// </summary>
        /// <param name="fn">The function and band</param>
        /// <returns>The value, or <c>null</c> if there is no value for that function and that band.</returns>
        public override double? GetValue(FunctionAndNumber fn)
        {
            if (fn.Number < 0)
            {
                if (this.Finished)
                {
                    switch (fn.Function)
                    {
                        case InspectraAnalogSignalFunction.CycleMinimum:
                            return Minimum;
                        case InspectraAnalogSignalFunction.CycleMaximum:
                            return Maximum;
                        case InspectraAnalogSignalFunction.CycleAverage:
                            return Average;
                        case InspectraAnalogSignalFunction.CycleRMS:
                            return RMS;
                        case InspectraAnalogSignalFunction.CycleChange:
                            return Change;
                        case InspectraAnalogSignalFunction.CycleMinMaxRange:
                            return MinMaxRange;
                        case InspectraAnalogSignalFunction.CycleStandardDeviation:
                            return Std;
                        case InspectraAnalogSignalFunction.CycleMinimumPosition:
                            return MinimumPosition;
                        case InspectraAnalogSignalFunction.CycleMaximumPosition:
                            return MaximumPosition;

                        case InspectraAnalogSignalFunction.CycleDuration:
                            return DurationInSeconds;
                        case InspectraAnalogSignalFunction.CycleCounter:
                            return this.CycleCounter;
                    }
                }
            }
            else
            {
                // The same 99999 mapping as in CanGetValue. fn is changed only locally, so the
                // caller's key keeps 99999.
                if (LiveUpdates && fn.Number == InspectraCycleProfile.LastBandNumber)
                {
                    int bandnr = ActualLastBandNumber;
                    if (bandnr >= 0)
                        fn.Number = bandnr;
                }

                double value;
                if (allValues.TryGetValue(fn, out value))
                    return value;
            }

            return null;       
        }


        /// <summary>
        /// Returns an immutable result describing the values of the cycle so far.
        /// </summary>
        /// <returns>The <see cref="InspectraCycleResult"/> of the <see cref="CycleCalculation"/>.</returns>
        public InspectraCycleResult GetCycleResult()
        {
            return this.GetResult() as InspectraCycleResult;
        }


        /// <summary>
        /// Returns an immutable result describing the values of the cycle so far.
        /// </summary>
        /// <returns>The <see cref="InspectraCycleResult"/> of the <see cref="CycleCalculation"/>.</returns>
        public override InspectraRepetitiveResult GetResult()
        {
            // The result is built only once, so later state changes are not reflected in it.
            // Progress results go through GetProgressResult, which always builds a new one.
            if (cachedResult == null)
                cachedResult = GenerateResult();

            return cachedResult;
        }

        /// <summary>
        /// This function is for getting a "progress result", something to be shown to the user
        /// for the calculation in progress. If there is no progress, <c>null</c> is returned.
        /// </summary>
        /// <returns></returns>
        public InspectraCycleResult GetProgressResult()
        {
            // A progress result is given only when at least one new band has finished, and no
            // sooner than MinimumProgressUpdateTime time units after the last one.
            if (bandProgressIndex <= previousBandProgressIndex)
                return null; // result is already given

            long currentPos = this.EndTime;
            if (currentPos < previousProgressX + MinimumProgressUpdateTime)
                return null; // too soon for a new result

            this.previousBandProgressIndex = bandProgressIndex;
            this.previousProgressX = currentPos;
            return GenerateResult();
        }


        /// <summary>
        /// Generate a new result
        /// </summary>
        /// <returns>The new InspectraCycleResult</returns>
        private InspectraCycleResult GenerateResult()
        {
            if (this.CurrentRawCycle == null)
                return null;

            if (!LiveUpdates && !Finished)
                return null;

            // In live mode nothing is reported until at least the first resampled slot exists.
            if (LiveUpdates && this.lengthProgressIndex <= 0)
                return null;
            
            InspectraCycleResult r = this.ConstructResult();
            r.X = this.EndTime;
            r.XStart = this.StartTime;
            r.Counter = CurrentRawCycle.CycleCounter;
            r.Unit = this.settings.Unit;

            if (Invalid)
            {
                r.ResultType = RepetitiveResultType.Invalid;
                r.ResampledValues = new double[0];
                r.Duration = -1;
                // no other values to set in this case
            }
            else
            {
                if (Finished)
                {
                    r.ResultType = RepetitiveResultType.Normal;
                    r.ResampledValues = resampledSignal;
                    r.Duration = this.DurationInSeconds;

                    r.Minimum = Minimum;
                    r.Maximum = Maximum;
                    r.RMS = RMS;
                    r.Average = Average;
                    r.Std = Std;
                    r.MinimumPosition = MinimumPosition;
                    r.MaximumPosition = MaximumPosition;
                    r.Change = Change;
                    r.MinMaxRange = MinMaxRange;
                }
                else
                {
                    r.ResultType = RepetitiveResultType.Progress;
                    // Only the slots filled so far are copied: the blocks of the earlier raw
                    // cycles plus the filled slots of the current raw cycle.
                    int filled = (rawCycles.Count - 1) * CycleSettings.NumberOfSamplesPerSubCycle + lengthProgressIndex;
                    r.ResampledValues = new double[filled];
                    Array.Copy(resampledSignal, r.ResampledValues, filled);
                    // NegativeInfinity marks statistics that are not available in a progress
                    // result.
                    r.Duration = double.NegativeInfinity;
                    r.Minimum = double.NegativeInfinity;
                    r.Maximum = double.NegativeInfinity;
                    r.RMS = double.NegativeInfinity;
                    r.Average = double.NegativeInfinity;
                    r.Std = double.NegativeInfinity;
                    r.MinimumPosition = double.NegativeInfinity;
                    r.MaximumPosition = double.NegativeInfinity;
                    r.Change = double.NegativeInfinity;
                    r.MinMaxRange = double.NegativeInfinity;
                }

                AddOther(r);
            }

            return r;
        }


        protected virtual InspectraCycleResult ConstructResult()
        {
            return new InspectraCycleResult();
        }

        protected virtual bool OnlyFinishedBandsInResult
        {
            get { return true; }
        }


        /// <summary>
        /// Something for the derived class
        /// </summary>
        /// <param name="result"></param>
        protected virtual void AddOther(InspectraCycleResult result)
        {
            result.HelpSignalData = this.HelpSignalData;
            
            // Bands are taken from allValues; by default, unfinished bands (still
            // NegativeInfinity) are left out.
            var brr = GetBandAndEventResults(null, OnlyFinishedBandsInResult);

            foreach (KeyValuePair<int, BandResult> kv in brr)
            {
                result.FeatureResults.BandNumberToBandResult[kv.Key] = kv.Value;
                result.FeatureResults.BandResults.Add(kv.Value);
            }

            var mrr = GetMarkerResults(result.ResampledValues, null);

            foreach (var kv in mrr)
            {
                result.FeatureResults.MarkerNumberToMarkerResult[kv.Key] = kv.Value;
                result.FeatureResults.MarkerResults.Add(kv.Value);
            }
        }

        protected SortedDictionary<int, BandResult> GetBandAndEventResults(List<int> bandNumbers, bool bOnlyFinishedBands)
        {
            SortedDictionary<int, BandResult> brr = new SortedDictionary<int, BandResult>();

            foreach (KeyValuePair<FunctionAndNumber, double> kvp in allValues)
            {
                // NegativeInfinity is the marker set in the constructor for a band function that
                // has not been calculated yet, so a real result must never be exactly
                // NegativeInfinity.
                bool finished = kvp.Value != double.NegativeInfinity;
                if (bOnlyFinishedBands && !finished)
                    continue;

                int bandnr = kvp.Key.Number;
                if (bandNumbers != null && !bandNumbers.Contains(bandnr))
                    continue;

                BandResult br;

                // One BandResult per band number; every other function of the same band is added
                // to it.
                if (!brr.TryGetValue(bandnr, out br))
                {
                    br = CreateBandResult(bandnr, finished);

                    br.SetValue(kvp.Key.Function, kvp.Value);

                    // Event results are added once, when the band's result is first created.
                    AddEventResults(br);

                    brr.Add(bandnr, br);
                }
                else
                {
                    br.SetValue(kvp.Key.Function, kvp.Value);
                }
            }
            return brr;
        }

        protected SortedDictionary<int, MarkerResult> GetMarkerResults(double[] resampledValues, List<int> markerNumbers = null)
        {
            var mrr = new SortedDictionary<int, MarkerResult>();

            if (MarkerData == null)
                return mrr;

            var list = CycleSettings.Profile.GetUsedMarkers();

            for (int i = 0; i < Math.Min(list.Count, MarkerData.Length); i++)
            {
                var marker = list[i];
                int nr = marker.MarkerNumber;

                MarkerResult mr = CreateMarkerResult(nr);
                // MarkerData is indexed by marker number rather than by i, so marker numbers must
                // stay below MarkerData.Length.
                mr.Freq = MarkerData[nr];

                mr.Value = GetMarkerValue(MarkerData[nr], resampledValues);

                mrr[nr] = mr;
            }
            return mrr;
        }

        private static double GetMarkerValue(double x, double[] resampledValues)
        {
            if (resampledValues.Length == 0)
                return 0.0;

            // Linear interpolation at a fractional sample position, clamped to the array. For
            // example, x = 3.25 gives 0.75*y[3] + 0.25*y[4].
            int x1 = (int)Math.Floor(x);
            int x2 = (int)Math.Ceiling(x);

            x1 = Math.Max(0, Math.Min(x1, resampledValues.Length - 1));
            x2 = Math.Max(0, Math.Min(x2, resampledValues.Length - 1));
            double y1 = resampledValues[x1];
            double y2 = resampledValues[x2];

            // For an integer x, or when both ends clamp to the same index, the weights would be 0,
            // so the sample itself is returned.
            if (x1 == x2)
                return y1;

            return y1 * (x2 - x) + y2 * (x - x1);
        }

        protected virtual IncycleBandResult ConstructBandResult(int bandNumber, bool bFinishedBand)
        {
            return new IncycleBandResult(bandNumber);
        }

        private IncycleBandResult CreateBandResult(int bandNumber, bool bFinishedBand)
        {
            double center;
            double delta;
            IncycleBandResult br = ConstructBandResult(bandNumber, bFinishedBand);

            if (CycleSettings.Profile.BandConfigurationType == IncycleBandConfigurationType.Equidistant)
            {
                // For equidistant and logarithmic bands, centre and delta are recalculated from
                // MaxBandNumber + 1, while CalculateCenterDeltaValues uses ProfileBands.Count.
                CycleCalculationProperties.GetEquidistantCenterDelta(
                    CycleSettings.NumberOfSamplesPerCycle,
                    CycleSettings.MaxBandNumber + 1,
                    br.BandNumber,
                    out center,
                    out delta);

                br.SetCenter(center);
                br.SetDelta(delta);
            }
            else if (CycleSettings.Profile.BandConfigurationType == IncycleBandConfigurationType.LogarithmicWidths)
            {
                CycleCalculationProperties.GetLogarithmicCenterDelta(
                    CycleSettings.NumberOfSamplesPerCycle,
                    CycleSettings.MaxBandNumber + 1,
                    br.BandNumber,
                    out center,
                    out delta);

                br.SetCenter(center);
                br.SetDelta(delta);
            }
            else
            {
                if (this.BandCenterData != null && bandNumber < this.BandCenterData.Length &&
                    this.BandDeltaData != null && bandNumber < this.BandDeltaData.Length)
                {
                    center = BandCenterData[bandNumber];
                    delta = BandDeltaData[bandNumber];

                    br.SetCenter(center);
                    br.SetDelta(delta);
                }
            }

            return br;
        }

        private static MarkerResult CreateMarkerResult(int markerNumber)
        {
            return new MarkerResult(markerNumber);
        }

        protected virtual void AddEventResults(BandResult br)
        {
        }


        /// <summary>
        /// Calculate the resampled value using the inear averaging selection procedure.
        /// </summary>
        protected override void CalculateResampledValuesLinearAveraging()
        {
            // A new zeroed array is needed because the loop below adds into each slot.
            this.resampledSignal = new double[settings.NumberOfSamplesPerCycle];

            for (int rn = 0; rn < CycleSettings.NumberOfSubCyclesPerCycle; rn++)
            {
                // loop over the sub cycles
                int offset = rn * CycleSettings.NumberOfSamplesPerSubCycle;
                // r steps by NumberOfSubCyclesPerCycle, so this loop visits only the raw cycles
                // for sub-cycle position rn, across all cycles of the calculation.
                for (int r = rn; r < this.rawCycles.Count; r += CycleSettings.NumberOfSubCyclesPerCycle)
                {
                    var rcs = rawCycles[r] as RawCycle_CycleExpert;
                    if (rcs != null)
                    {
                        var values = rcs.RawValues;

                        if (values.Count != 0)
                        {
                            if (CycleSettings.Profile.TriggerMode != InspectraTriggerMode.LengthTrigger)
                            {
                                // assume equidistant raw values

                                double factor = values.Count / (double)CycleSettings.NumberOfSamplesPerSubCycle;

                                for (int i = 0; i < CycleSettings.NumberOfSamplesPerSubCycle; i++)
                                {
                                    double z = factor * i;
                                    int i0 = (int)Math.Floor(z);
                                    int i1 = (int)Math.Ceiling(z);
                                    // Clamping i1 keeps the last slots from indexing past the raw
                                    // data when the fractional position rounds up to values.Count.
                                    if (i1 >= values.Count)
                                        i1 = values.Count - 1;

                                    double v0 = values[i0];
                                    double v1 = values[i1];

                                    double za = z - i0;

                                    // calculate weighted average
                                    double v = v0 + (v1 - v0) * za;

                                    resampledSignal[offset + i] += v;
                                }
                            }
                            else
                            {
                                var compare = rcs.LengthProgressValues;

                                // LengthProgressValues holds each raw value's normalized position,
                                // in rising order. The raw value counts for slot 0 only if it sits
                                // exactly at t = 0.
                                if (compare[0] == 0.0) // value at t = 0
                                    resampledSignal[offset] += values[0];
                                
                                int index1 = 1;
                                
                                int nsss = CycleSettings.NumberOfSamplesPerSubCycle;
                                double deltat = 1.0 / nsss;
                                for (int j = 1; j < nsss; j++)
                                {
                                    double t = j * deltat;
                                    // index1 carries over between slots, so the scan through
                                    // compare moves only forward; this depends on compare being in
                                    // ascending order.
                                    for (int i = index1; i <= compare.Count; i++)
                                    {
                                        // When t lies beyond the last progress value, the last raw
                                        // value is used.
                                        if (i == compare.Count)
                                        {
                                            resampledSignal[offset + j] += values[values.Count - 1];
                                        }
                                        else if (t <= compare[i])
                                        {
                                            if (compare[i] == t)
                                            {
                                                resampledSignal[offset + j] += values[i];
                                            }
                                            else if (t >= compare[i - 1])
                                            {
                                                double t1 = compare[i - 1];
                                                double t2 = compare[i];
                                                double dt = t2 - t1;
                                                // u = 1 at t1 and 0 at t2. For example, with t1 =
                                                // 0.1, t2 = 0.3 and t = 0.15, u = 0.75, giving
                                                // 0.75*v[i-1] + 0.25*v[i].
                                                double u = (t2 - t) / dt;
                                                resampledSignal[offset + j] += u * values[i - 1] + (1 - u) * values[i];
                                            }

                                            index1 = i;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // take all the calculations into account
            for (int i = 0; i < resampledSignal.Length; i++)
            {
                if (!double.IsNaN(resampledSignal[i]))
                    resampledSignal[i] = resampledSignal[i] / CycleSettings.NrCyclesPerCalculation;
                else
                    resampledSignal[i] = 0.0;
            }
        }


        /// <summary>
        /// Calculate the resampled value using the minimum hold selection procedure.
        /// </summary>
        protected override void CalculateResampledValuesMinimumHold()
        {
            resampledSignal = new double[settings.NumberOfSamplesPerCycle];

            // Seeding with MaxValue lets the first contributing cycle set each slot through
            // Math.Min. A slot no cycle reaches keeps MaxValue.
            for (int i = 0; i < resampledSignal.Length; i++)
                resampledSignal[i] = double.MaxValue;

           for (int rn = 0; rn < CycleSettings.NumberOfSubCyclesPerCycle; rn++)
            {
                // loop over the sub cycles
                int offset = rn * CycleSettings.NumberOfSamplesPerSubCycle;
                for (int r = rn; r < this.rawCycles.Count; r += CycleSettings.NumberOfSubCyclesPerCycle)
                {
                    var rcs = rawCycles[r] as RawCycle_CycleExpert;
                    if (rcs != null)
                    {
                        var values = rcs.RawValues;

                        if (values.Count != 0)
                        {
                            if (CycleSettings.Profile.TriggerMode != InspectraTriggerMode.LengthTrigger)
                            {
                                // assume equidistant raw values

                                double factor = values.Count / (double)CycleSettings.NumberOfSamplesPerSubCycle;

                                for (int i = 0; i < CycleSettings.NumberOfSamplesPerSubCycle; i++)
                                {
                                    double z = factor * i;
                                    int i0 = (int)Math.Floor(z);
                                    int i1 = (int)Math.Ceiling(z);
                                    if (i1 >= values.Count)
                                        i1 = values.Count - 1;

                                    double v0 = values[i0];
                                    double v1 = values[i1];

                                    double za = z - i0;

                                    // calculate weighted average
                                    double v = v0 + (v1 - v0) * za;

                                    // minimum hold
                                    resampledSignal[offset + i] = Math.Min(resampledSignal[offset + i], v);
                                }
                            }
                            else
                            {
                                var compare = rcs.LengthProgressValues;

                                if (compare[0] == 0.0) // value at t = 0
                                    resampledSignal[offset] = Math.Min(resampledSignal[offset], values[0]);
                                else
                                    resampledSignal[offset] = Math.Min(resampledSignal[offset], 0);

                                int index1 = 1;
                                
                                int nsss = CycleSettings.NumberOfSamplesPerSubCycle;
                                double deltat = 1.0 / nsss;
                                for (int j = 1; j < nsss; j++)
                                {
                                    double t = j * deltat;
                                    for (int i = index1; i <= compare.Count; i++)
                                    {
                                        if (i == compare.Count)
                                        {
                                            resampledSignal[offset + j] = Math.Min(resampledSignal[offset + j], values[values.Count - 1]);
                                        }
                                        else if (t <= compare[i])
                                        {
                                            if (compare[i] == t)
                                            {
                                                resampledSignal[offset + j] = Math.Min(resampledSignal[offset + j], values[i]);
                                            }
                                            else if (t >= compare[i - 1])
                                            {
                                                double t1 = compare[i - 1];
                                                double t2 = compare[i];
                                                double dt = t2 - t1;
                                                double u = (t2 - t) / dt;
                                                double v = u * values[i - 1] + (1 - u) * values[i];
                                                resampledSignal[offset + j] = Math.Min(resampledSignal[offset + j], v);
                                            }
                                            else
                                            {
                                                resampledSignal[offset + j] = Math.Min(resampledSignal[offset + j], 0);
                                            }

                                            index1 = i;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Calculate the resampled value using the peak hold selection procedure.
        /// </summary>
        protected override void CalculateResampledValuesPeakHold()
        {
            resampledSignal = new double[settings.NumberOfSamplesPerCycle];

            // Seeding with MinValue lets the first contributing cycle set each slot through
            // Math.Max. A slot no cycle reaches keeps MinValue.
            for (int i = 0; i < resampledSignal.Length; i++)
                resampledSignal[i] = double.MinValue;

            for (int rn = 0; rn < CycleSettings.NumberOfSubCyclesPerCycle; rn++)
            {
                // loop over the sub cycles
                int offset = rn * CycleSettings.NumberOfSamplesPerSubCycle;
                for (int r = rn; r < this.rawCycles.Count; r += CycleSettings.NumberOfSubCyclesPerCycle)
                {
                    var rcs = rawCycles[r] as RawCycle_CycleExpert;
                    if (rcs != null)
                    {
                        var values = rcs.RawValues;

                        if (values.Count != 0)
                        {
                            if (CycleSettings.Profile.TriggerMode != InspectraTriggerMode.LengthTrigger)
                            {
                                // assume equidistant raw values

                                double factor = values.Count / (double)CycleSettings.NumberOfSamplesPerSubCycle;

                                for (int i = 0; i < CycleSettings.NumberOfSamplesPerSubCycle; i++)
                                {
                                    double z = factor * i;
                                    int i0 = (int)Math.Floor(z);
                                    int i1 = (int)Math.Ceiling(z);
                                    if (i1 >= values.Count)
                                        i1 = values.Count - 1;

                                    double v0 = values[i0];
                                    double v1 = values[i1];

                                    double za = z - i0;

                                    // calculate weighted average
                                    double v = v0 + (v1 - v0) * za;

                                    // peak hold
                                    resampledSignal[offset + i] = Math.Max(resampledSignal[offset + i], v);
                                }
                            }
                            else
                            {
                                var compare = rcs.LengthProgressValues;

                                if (compare[0] == 0.0) // value at t = 0
                                    resampledSignal[offset] = Math.Max(resampledSignal[offset], values[0]);
                                else
                                    resampledSignal[offset] = Math.Max(resampledSignal[offset], 0);

                                int index1 = 1;
                                int nsss = CycleSettings.NumberOfSamplesPerSubCycle;
                                double deltat = 1.0 / nsss;
                                for (int j = 1; j < nsss; j++)
                                {
                                    double t = j * deltat;
                                    for (int i = index1; i <= compare.Count; i++)
                                    {
                                        if (i == compare.Count)
                                        {
                                            resampledSignal[offset + j] = Math.Max(resampledSignal[offset + j], values[values.Count - 1]);
                                        }
                                        else if (t <= compare[i])
                                        {
                                            if (compare[i] == t)
                                            {
                                                resampledSignal[offset + j] = Math.Max(resampledSignal[offset + j], values[i]);
                                            }
                                            else if (t >= compare[i - 1])
                                            {
                                                double t1 = compare[i - 1];
                                                double t2 = compare[i];
                                                double dt = t2 - t1;
                                                double u = (t2 - t) / dt;
                                                double v = u * values[i - 1] + (1 - u) * values[i];
                                                resampledSignal[offset + j] = Math.Max(resampledSignal[offset + j], v);
                                            }
                                            else
                                            {
                                                resampledSignal[offset + j] = Math.Max(resampledSignal[offset + j], 0);
                                            }

                                            index1 = i;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Called whenever a new sample is added in the last raw cycle. May trigger a new result.
        /// </summary>
        public void OnProgressValueAddedForLiveUpdates()
        {
            if (!LiveUpdates)
                return;

            if (rawCycles.Count == 0)
                return;

            var raw = rawCycles[rawCycles.Count - 1] as RawCycle_CycleExpert;
            if (raw.LengthProgressValues.Count == 0)
                return;

            if (raw.RawValues.Count == 0)
                return;

            // An empty resampled array means this is the first live sample of the calculation. The
            // arrays and the band and marker layout are built once here, and SortedBands is only
            // created by CalculateCenterDeltaValues.
            if (resampledSignal.Length == 0)
            {
                // arrays are not initialized yet
                this.resampledSignal = new double[settings.NumberOfSamplesPerCycle];

                // calculate the bands for non-live updates
                CalculateMarkerValues();
                CalculateCenterDeltaValues();
            }

            // Each raw cycle fills its own block of NumberOfSamplesPerSubCycle slots, in the order
            // the raw cycles arrive.
            int offset = (rawCycles.Count - 1) * CycleSettings.NumberOfSamplesPerSubCycle;
            var values = raw.LengthProgressValues;
            var rv = raw.RawValues;

            // For the first sample, only the value at t = 0 can be placed. It is taken only when
            // the first progress value is exactly 0.0; otherwise the sample is set to 0.
            if (lengthProgressIndex == 0)
            {
                if (values[0] == 0.0) // value at t = 0
                    resampledSignal[offset] = rv[0];
                else
                    resampledSignal[offset] = 0;

                lengthProgressIndex = 1;
            }
            else
            {
                // data race may (or may not) occur here, but this doesn't matter as long as all
                // the double variables are no problem, and all the double variable reads are
                // behind the progressindex reads...
                double t2 = raw.LengthProgressValues[raw.LengthProgressValues.Count - 1];
                double v2 = raw.RawValues[raw.RawValues.Count - 1];
                double t1 = raw.LengthProgressValues[raw.LengthProgressValues.Count - 2];
                double v1 = raw.RawValues[raw.RawValues.Count - 2];

                int nsss = CycleSettings.NumberOfSamplesPerSubCycle;
                double deltat = 1.0 / nsss;

                // interpolate the values
                while (lengthProgressIndex < nsss)
                {
                    // t is the normalized position of the next resampled slot within the
                    // sub-cycle, from 0 up to but not including 1. For example, with 100 samples
                    // per sub-cycle, slot 25 is at t = 0.25.
                    double t = lengthProgressIndex * deltat;

                    // The loop stops at the first slot past the latest progress value; the
                    // remaining slots are filled when more samples arrive. Written as !(t <= t2),
                    // it also stops when t2 is NaN.
                    if (!(t <= t2))
                        break;

                    if (t2 == t)
                    {
                        resampledSignal[offset + lengthProgressIndex] = v2;
                    }
                    else if (t >= t1)
                    {
                        double dt = t2 - t1;
                        // u is the weight of the earlier point. For example, with t1 = 0.2, t2 =
                        // 0.3 and t = 0.25, u = 0.5, so the value is the mean of v1 and v2.
                        double u = (t2 - t) / dt;
                        double v = u * v1 + (1 - u) * v2;
                        resampledSignal[offset + lengthProgressIndex] = v;
                    }
                    else
                    {
                        resampledSignal[offset + lengthProgressIndex] = 0;
                    }

                    lengthProgressIndex++;
                }
            }

            CalculateBandValuesForLiveUpdates();

            // after this function ends, a result (progress or final) will be requested by the upper-level logic
        }


        /// <summary>
        /// Called whenever a new raw cycle is finished
        /// </summary>
        private void OnRawCycleFinishedForLiveUpdates()
        {
            if (!LiveUpdates)
                return;

            var raw = rawCycles[rawCycles.Count - 1] as RawCycle_CycleExpert;

            // finish up this sub cycle if not finished yet
            if (raw.RawValues.Count > 0)
            {
                double lastValue = raw.RawValues[raw.RawValues.Count - 1];
                int nsss = CycleSettings.NumberOfSamplesPerSubCycle;
                int offset = (rawCycles.Count - 1) * nsss;
                while (lengthProgressIndex < nsss)
                {
                    resampledSignal[offset + lengthProgressIndex] = lastValue;
                    lengthProgressIndex++;
                }
            }

            // when the last "sub cycle" of a calculation is finished, 
            if (!RequiresNewRawCycles())
            {
                // also make sure the last bands are written
                while (bandProgressIndex < SortedBands.Count)
                {
                    CalculateBandValues(SortedBands[bandProgressIndex].BandNumber);
                    bandProgressIndex++;
                }
            }

            // after this function ends, a result (progress or final) will be requested by the upper-level logic
        }

    }
}
