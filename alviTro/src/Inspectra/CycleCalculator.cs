/*
 * Turns sampled channel data into per-cycle calculations for a cycle profile. ApplyConfiguration
 * must run first. It resolves each needed signal into an iterator: the main input or the vector
 * elements, plus start, stop, reset, progress, skip-data, marker and band sources. It also records
 * validation errors and builds the expert settings. Calculate then handles one x range per call.
 * It either steps a fixed timebase across the vector signals or follows each main sample, and
 * trigger stamps open, finish or discard raw rotations in currentCalculation. Arming flags,
 * length-trigger state and the open calculation live in fields, so a cycle can span consecutive
 * calls.
 */
#region Using directives

using qualelia.Expressions.Data;
using System;
using System.Collections.Generic;

#endregion Using directives

namespace cytaRio.Shared.Inspectra
{
    public class CycleCalculator : RepetitiveCalculator
    {
        #region Protected Calculation Fields
        /// <summary>
        /// Main input iterator, used outside vector mode; CalculateTSA walks its samples and reads
        /// the cycle values from it.
        /// </summary>
        protected IChannelDataIterator itSignal = null;
        /// <summary>
        /// One iterator per vector element, in the order the searcher returned them; an entry is
        /// null when that element's signal was not found, so indices stay aligned with vector
        /// positions.
        /// </summary>
        protected List<IChannelDataIterator> itVectorSignals = null;

        /// <summary>
        /// Edge-trigger iterators; a stamp is taken where the value becomes greater than zero.
        /// </summary>
        protected IChannelDataIterator itTriggerStartSignal = null;
        protected IChannelDataIterator itTriggerStopSignal = null;
        protected IChannelDataIterator itTriggerResetSignal = null;
        /// <summary>
        /// Arming flags stay true while the matching trigger remains above zero, so only the first
        /// sample of each high phase yields a stamp. As fields they persist, so a high phase
        /// running across two Calculate calls is counted once.
        /// </summary>
        protected bool bTriggerStartArmed = false;
        protected bool bTriggerStopArmed = false;
        protected bool bTriggerResetArmed = false;

        /// <summary>
        /// Progress signal for length triggering; a cycle opens when it hits or crosses the start
        /// value and closes when it reaches the stop value.
        /// </summary>
        protected IChannelDataIterator itLengthTriggerSignal = null;
        /// <summary>
        /// Range of the cycle currently open under length triggering, or null while waiting for a
        /// new start; kept across calls.
        /// </summary>
        protected LengthTriggerInfo lengthTriggerBusyInfo = null;
        /// <summary>
        /// Progress of the previous sample, used to detect crossings of the start value. Starting
        /// at double.MaxValue, the very first sample can never count as a forward crossing.
        /// </summary>
        protected double previousLengthTriggerValue = double.MaxValue;
        /// <summary>
        /// Optional signals giving the start and stop bounds per sample; when null, the fixed
        /// values below apply.
        /// </summary>
        protected IChannelDataIterator itLengthTriggerStart = null;
        protected IChannelDataIterator itLengthTriggerStop = null;
        protected double lengthTriggerFixedStart = 0.0;
        protected double lengthTriggerFixedStop = 0.0;

        /// <summary>
        /// Samples at which this signal reads true are left out of the raw rotations.
        /// </summary>
        protected IChannelDataIterator itSkipDataSignal = null;

        /// <summary>
        /// Indexed by band number: a non-null iterator supplies the centre or delta value,
        /// otherwise the constant at the same index is used.
        /// </summary>
        protected IChannelDataIterator[] itBandCenterSignals = null;
        protected double[] bandCenterConstants = null;
        protected IChannelDataIterator[] itBandDeltaSignals = null;
        protected double[] bandDeltaConstants = null;

        /// <summary>
        /// Same signal-or-constant pairing for markers, indexed by marker number.
        /// </summary>
        protected IChannelDataIterator[] itMarkerSignals = null;
        protected double[] markerConstants = null;

        /// <summary>
        /// True between the opening of a raw rotation and its stop, finish or reset.
        /// </summary>
        bool bInCycle = false;

        /// <summary>
        /// Vector mode only: true while steps are ignored until the first trigger; set anew at the
        /// start of each CalculateVector call.
        /// </summary>
        bool bNoDataBeforeFirstTrigger = false;
        #endregion Protected Calculation Fields

        #region Ctor and Properties

        /// <summary>
        /// Starts with empty cycle parameters; no signal is resolved until ApplyConfiguration runs.
        /// </summary>
        public CycleCalculator(ISignalSearcher2 signalSearcher, IProfileGetter profileGetter) : base(signalSearcher, profileGetter)
        {
            this.signalSearcher = signalSearcher;
            this.profileGetter = profileGetter;
            parameters = new CycleParameters();
        }

        public override ProfileBaseType ProfileType 
        {
            get
            {
                return ProfileBaseType.Cycle;
            }
        }

        // Helper properties to avoid (so many) type casts
        public InputSettingsCycle InputSettingsCycle
        {
            get { return inputSettings as InputSettingsCycle; }
        }

        public InspectraCycleProfile CycleProfile
        {
            get { return profile as InspectraCycleProfile; }
        }

        public CycleExpertSettings CycleSettings
        {
            get { return repetitiveSettings as CycleExpertSettings; }
        }
        #endregion Ctor and Properties

        /// <summary>
        /// Returns null when the base validation is null or the settings are not cycle settings.
        /// Otherwise it returns the validation, with one error for each required signal that could
        /// not be found. In vector mode it also replaces profile with a copy adapted to the vector
        /// size.
        /// </summary>
        public override Validation ApplyConfiguration(InputSettings ips, ProfileDefinitions profileDefinitions, String profileName)
        {
            Validation val = base.ApplyConfiguration(ips, profileDefinitions, profileName);
            if (val == null)
                return val;

            InputSettingsCycle inCycle = ips as InputSettingsCycle;
            if (inCycle == null)
                return null;

            List<VectorSignal> iteratorSignalsVector = new List<VectorSignal>();
            // Vector mode reads one iterator per element; the other modes use the single main
            // input.
            if (CycleProfile.CycleMode == InCycleMode.Vector)
            {
                iteratorSignalsVector = signalSearcher.SearchVector(inCycle.InputVector);
            }
            else
            {
                itSignal = signalSearcher.Search(inputSettings.MainId);
            }

            // Reset and skip-data are optional in every mode; a null result is reported further
            // down only when the setting actually names a signal.
            itTriggerResetSignal = signalSearcher.Search(InputSettingsCycle.TriggerReset);
            itSkipDataSignal = signalSearcher.Search(InputSettingsCycle.SkipData);

            bool bWithLengthTrigger;
            bool bWithStartTrigger;
            bool bWithStopTrigger;

            // Length triggering replaces start and stop triggers. Each bound is either a fixed
            // number from the profile or a placeholder. The start placeholder (StartTrueStopFalse
            // true) or the stop placeholder is looked up in the settings and yields a static
            // number or a signal searched by id. A missing placeholder or mapping leaves that
            // bound at 0.0 without an error.
            if (CycleProfile.TriggerMode == InspectraTriggerMode.LengthTrigger)
            {
                bWithStopTrigger = false;
                bWithStartTrigger = false;
                bWithLengthTrigger = true;
                itLengthTriggerSignal = signalSearcher.Search(InputSettingsCycle.TriggerProgress);
                if (CycleProfile.LengthTriggerStartValue.IsDoubleValue)
                {
                    lengthTriggerFixedStart = CycleProfile.LengthTriggerStartValue.DoubleValue;
                }
                else
                {
                    PlaceholderDefinition pdStart = CycleProfile.Placeholders.Find(x =>
                    {
                        CyclePlaceholderDefinition cpd = x as CyclePlaceholderDefinition;
                        return cpd != null && cpd.StartTrueStopFalse == true;
                    });
                    if (pdStart != null)
                    {
                        StaticOrStringValue st;
                        if (inCycle.NamesToValues.TryGetValue(pdStart.PlaceholderString, out st))
                        {
                            if (st.IsStatic())
                            {
                                lengthTriggerFixedStart = st.StaticValue.NumericValue;
                            }
                            else
                            {
                                itLengthTriggerStart = signalSearcher.Search(st.IdAsString);
                            }
                        }
                    }
                }
                if (CycleProfile.LengthTriggerStopValue.IsDoubleValue)
                {
                    lengthTriggerFixedStop = CycleProfile.LengthTriggerStopValue.DoubleValue;
                }
                else
                {
                    PlaceholderDefinition pdStop = CycleProfile.Placeholders.Find(x =>
                    {
                        CyclePlaceholderDefinition cpd = x as CyclePlaceholderDefinition;
                        return cpd != null && cpd.StartTrueStopFalse == false;
                    });
                    if (pdStop != null)
                    {
                        StaticOrStringValue st;
                        if (inCycle.NamesToValues.TryGetValue(pdStop.PlaceholderString, out st))
                        {
                            if (st.IsStatic())
                            {
                                lengthTriggerFixedStop = st.StaticValue.NumericValue;
                            }
                            else
                            {
                                itLengthTriggerStop = signalSearcher.Search(st.IdAsString);
                            }
                        }
                    }
                }
            }
            else
            {
                bWithLengthTrigger = false;
                // A start trigger is needed in timestamp mode and in single-trigger mode; a stop
                // trigger only in start-and-stop mode.
                bWithStartTrigger = (CycleProfile.CycleMode == InCycleMode.Timestamp || CycleProfile.TriggerMode == InspectraTriggerMode.SingleTrigger);
                if (bWithStartTrigger)
                {
                    itTriggerStartSignal = signalSearcher.Search(InputSettingsCycle.TriggerStart);
                }
                
                bWithStopTrigger = (CycleProfile.TriggerMode == InspectraTriggerMode.StartAndStopTrigger);
                if (bWithStopTrigger)
                {
                    itTriggerStopSignal = signalSearcher.Search(InputSettingsCycle.TriggerStop);
                }
            }

            string unit;
            int xBase;
            int totalNumberOfVectorSignals;
            // Timestamp mode takes unit and x base from the main input, with -1 as x base when it
            // is missing.
            if (CycleProfile.CycleMode == InCycleMode.Timestamp)
            {
                totalNumberOfVectorSignals = 0;
                unit = itSignal != null ? signalSearcher.GetUnit(inputSettings.MainId) : "";
                xBase = itSignal != null ? itSignal.xBase : -1;
                if (itSignal == null)
                {
                    val.AddErrorMessage(String.Format(Properties.Resources.MessageInvalidSignal, Properties.Resources.Input));
                }
            }
            else
            {
                // Vector mode takes the unit from the first element and folds the x bases of all
                // found elements by least common multiple. For example, 2, 3 and 4 give 1→2→6→12,
                // so the timebase is a multiple of every element's step. Null iterators are still
                // added to keep positions aligned.
                unit = iteratorSignalsVector.Count > 0 && iteratorSignalsVector[0] != null ? iteratorSignalsVector[0].Unit : "";
                totalNumberOfVectorSignals = iteratorSignalsVector.Count;
                itVectorSignals = new List<IChannelDataIterator>();
                xBase = iteratorSignalsVector.Count > 0 ? 1 : -1;
                foreach (VectorSignal s in iteratorSignalsVector)
                {
                    if (s.Iterator != null)
                    {
                        xBase = CMath.lcm(xBase, s.Iterator.xBase);
                    }
                    itVectorSignals.Add(s.Iterator);
                }
                // Any missing element, or an empty vector, marks the whole vector input invalid.
                if (iteratorSignalsVector.Contains(null) || iteratorSignalsVector.Find(x => x.Iterator == null) != null || iteratorSignalsVector.Count == 0)
                {
                    val.AddErrorMessage(Properties.Resources.MessageVectorInvalidSignal);
                }
                // store the unadapted profile and adapt to the vector size
                profile = CycleProfile.Clone() as InspectraCycleProfile;
                // CycleProfile now returns the clone, so the size adaptation is applied to the
                // clone and not to the object held before.
                CycleProfile.AdaptProfileToVectorSize(totalNumberOfVectorSignals);
            }

            // Built after adaptation, so the settings see the vector-sized profile and the
            // combined x base as timebase.
            repetitiveSettings = new CycleExpertSettings(CycleProfile, xBase, unit, totalNumberOfVectorSignals);

            // The error names the start trigger in start-and-stop mode and the pulse trigger
            // otherwise.
            if (bWithStartTrigger && itTriggerStartSignal == null)
            {
                String trigger = CycleProfile.TriggerMode == InspectraTriggerMode.StartAndStopTrigger ? Properties.Resources.StartTrigger : Properties.Resources.PulseTrigger;
                val.AddErrorMessage(String.Format(Properties.Resources.MessageInvalidSignal, trigger));
            }            
            if (bWithStopTrigger && itTriggerStopSignal == null)
            {
                val.AddErrorMessage(String.Format(Properties.Resources.MessageInvalidSignal, Properties.Resources.StopTrigger));
            }
            if (bWithLengthTrigger && itLengthTriggerSignal == null)
            {
                val.AddErrorMessage(String.Format(Properties.Resources.MessageInvalidSignal, Properties.Resources.ProgressTrigger));
            }
            // Reset and skip-data are reported only when the settings hold an id other than the
            // unassigned value.
            if (itTriggerResetSignal == null && inputSettings != null && InputSettingsCycle.TriggerReset != cytaRio.Shared.SpecialSignalValues.UnassignedId.ToString())
            {
                val.AddErrorMessage(String.Format(Properties.Resources.MessageInvalidSignal, Properties.Resources.ResetTrigger));
            }
            if (itSkipDataSignal == null && inputSettings != null && InputSettingsCycle.SkipData != cytaRio.Shared.SpecialSignalValues.UnassignedId.ToString())
            {
                val.AddErrorMessage(String.Format(Properties.Resources.MessageInvalidSignal, Properties.Resources.SkipData));
            }

            // Slots are sized from the profile's markers and filled by MarkerNumber, so each
            // definition's number must be below the profile's marker count.
            if (profileDefinitions.MarkerDefinitions.Count > 0)
            {
                itMarkerSignals = new IChannelDataIterator[CycleProfile.ProfileMarkers.Count];
                markerConstants = new double[CycleProfile.ProfileMarkers.Count];
                foreach (MarkerDefinition md in profileDefinitions.MarkerDefinitions)
                {
                    if (md.CenterFreq.IsStatic())
                    {
                        markerConstants[md.MarkerNumber] = md.CenterFreq.StaticValue.NumericValue;
                    }
                    else
                    {
                        itMarkerSignals[md.MarkerNumber] = signalSearcher.Search(md.CenterFreq.IdAsString);
                    }
                }
            }

            // Band sources are set up only for custom band configuration; centre and delta are
            // resolved independently, so one can be a constant and the other a signal.
            if (profileDefinitions.BandDefinitions.Count > 0 && CycleProfile.BandConfigurationType == IncycleBandConfigurationType.Custom)
            {
                itBandCenterSignals = new IChannelDataIterator[CycleProfile.ProfileBands.Count];
                itBandDeltaSignals = new IChannelDataIterator[CycleProfile.ProfileBands.Count];
                bandCenterConstants = new double[CycleProfile.ProfileBands.Count];
                bandDeltaConstants = new double[CycleProfile.ProfileBands.Count];
                foreach (BandDefinition bd in profileDefinitions.BandDefinitions)
                {
                    if (bd.CenterFreq.IsStatic())
                    {
                        bandCenterConstants[bd.BandNumber] = bd.CenterFreq.StaticValue.NumericValue;
                    }
                    else
                    {
                        itBandCenterSignals[bd.BandNumber] = signalSearcher.Search(bd.CenterFreq.IdAsString);
                    }
                    if (bd.DeltaFreq.IsStatic())
                    {
                        bandDeltaConstants[bd.BandNumber] = bd.DeltaFreq.StaticValue.NumericValue;
                    }
                    else
                    {
                        itBandDeltaSignals[bd.BandNumber] = signalSearcher.Search(bd.DeltaFreq.IdAsString);
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// Dispatches on cycle mode; ApplyConfiguration must have run so the iterators and settings
        /// exist.
        /// </summary>
        public override void Calculate(long firstX, long endX)
        {
            if (CycleProfile.CycleMode == InCycleMode.Vector)
            {
                CalculateVector(firstX, endX);
            }
            else
            {
                CalculateTSA(firstX, endX);
            }
        }

        /// <summary>
        /// Collects trigger and reset stamps from firstX onward, then steps x from firstX in
        /// repetitiveSettings.Timebase increments below endX. Each step goes to the helper, which
        /// shares the stamp cursors by ref.
        /// </summary>
        private void CalculateVector(long firstX, long endX)
        {
            // if we use standard averaging (not sampling) there is some data required *before* the first trigger to fill the time window
            bNoDataBeforeFirstTrigger = CycleProfile.SamplingMethodForVectors != InCycleSamplingMethod.Average;

            // Periodic mode converts the millisecond sampling timebase into ticks; zero or
            // negative falls back to trigger edges.
            long timebaseTriggerInTicks;
            if (CycleProfile.TriggerMode == InspectraTriggerMode.Periodic)
            {
                timebaseTriggerInTicks = InputSettingsCycle.SamplingTimebaseMsForVectors * TimeSpan.TicksPerMillisecond;
                if (timebaseTriggerInTicks <= 0L)
                {
                    timebaseTriggerInTicks = 0;
                }
            }
            else
            {
                timebaseTriggerInTicks = 0;
            }
            List<long> newStartStamps = new List<long>();
            // Periodic stamps: for example, firstX 0, a 10 ms interval (100000 ticks) and endX
            // 350000 give stamps 100000, 200000 and 300000.
            if (timebaseTriggerInTicks > 0)
            {
                // the first periodic trigger is one timebase-trigger-interval after firstX
                for (long x = firstX + timebaseTriggerInTicks; x < endX; x += timebaseTriggerInTicks)
                {
                    newStartStamps.Add(x);
                }
            }
            else
            {
                // Otherwise stamps are the rising edges of the start trigger, scanned from firstX
                // to the end of its data.
                itTriggerStartSignal.GotoX(firstX);
                for (; !itTriggerStartSignal.IsEob(); itTriggerStartSignal.Next())
                {
                    if (itTriggerStartSignal.CurrentDouble > 0)
                    {
                        // with arming
                        if (!bTriggerStartArmed)
                        {
                            newStartStamps.Add(itTriggerStartSignal.CurrentX);
                            bTriggerStartArmed = true;
                        }
                    }
                    else
                    {
                        bTriggerStartArmed = false;
                    }
                }
            }
            // Reset stamps are the rising edges of the optional reset signal, collected the same
            // way.
            List<long> newTriggerResetStamps = new List<long>();
            if (itTriggerResetSignal != null)
            {
                itTriggerResetSignal.GotoX(firstX);
                for (; !itTriggerResetSignal.IsEob(); itTriggerResetSignal.Next())
                {
                    if (itTriggerResetSignal.CurrentDouble > 0)
                    {
                        // with arming
                        if (!bTriggerResetArmed)
                        {
                            newTriggerResetStamps.Add(itTriggerResetSignal.CurrentX);
                            bTriggerResetArmed = true;
                        }
                    }
                    else
                    {
                        bTriggerResetArmed = false;
                    }
                }
            }
            // Each cursor pair holds the next unconsumed stamp and its list index; Int64.MaxValue
            // and -1 mean none is left, so comparisons with x never fire.
            long nextRotationStart = newStartStamps.Count > 0 ? newStartStamps[0] : Int64.MaxValue;
            int indexStart = (newStartStamps.Count > 0) ? 0 : -1;

            long nextTriggerReset = newTriggerResetStamps.Count > 0 ? newTriggerResetStamps[0] : Int64.MaxValue;
            int indexTriggerReset = (newTriggerResetStamps.Count > 0) ? 0 : -1;

            // Each stamp is matched to the first step at or after it.
            long timebaseInTicks = repetitiveSettings.Timebase;
            for (long x = firstX; x < endX; x += timebaseInTicks)
            {
                CalculationInternalVectorHelpIteration(x, newStartStamps,
                    ref nextRotationStart, ref indexStart,
                    newTriggerResetStamps, ref nextTriggerReset, ref indexTriggerReset);
            }
        }

        /// <summary>
        /// Handles one vector step at x. First a raw rotation is opened if allowed. Then a due
        /// reset wins over a trigger. A trigger closes the current rotation before the start cursor
        /// moves on. With neither, the step's values are simply added.
        /// </summary>
        protected void CalculationInternalVectorHelpIteration(long x, List<long> newStartStamps,
            ref long nextRotationStart, ref int indexStart,
            List<long> newTriggerResetStamps, ref long nextTriggerReset, ref int indexTriggerReset)
        {
            // Skip-data true at x keeps this step's values out but does not stop reset or trigger
            // handling.
            bool bInvalidData = false;
            if (itSkipDataSignal != null)
            {
                itSkipDataSignal.GotoX(x);
                if (itSkipDataSignal.CurrentBool)
                {
                    bInvalidData = true;
                }
            }

            // In Averaging mode a new raw cycle opens at every step where none is open, so data
            // accumulates continuously before triggers. The other methods do so after the first trigger.
            if ((CycleProfile.SamplingMethodForVectors == InCycleSamplingMethod.Average || bNoDataBeforeFirstTrigger == false) &&
                (currentCalculation?.CurrentRawCycle == null || currentCalculation.CurrentRawCycle.IsFinished == true))
            {
                // The calculation is created lazily with parameter values taken at x; cycleCounter
                // numbers every raw rotation opened.
                if (currentCalculation == null)
                {
                    currentCalculation = new CycleCalculation(((repetitiveSettings as CycleExpertSettings)), parameters.CreateValues(x));
                }
                cycleCounter++;
                currentCalculation.StartRawRotation(x, cycleCounter, 0, itMarkerSignals?.Length ?? 0,
                    itBandCenterSignals?.Length ?? 0, null);
                bInCycle = true;
            }

            // Evaluated before the reset branch. That branch does not move the start cursor, so a
            // trigger that coincides with a reset is handled at the next step.
            bool bTrigger = x >= nextRotationStart;
            if (nextTriggerReset <= x)
            {
                // A reset discards the open raw rotation and drops the whole calculation,
                // including finished rotations not yet calculated.
                if (currentCalculation != null)
                {
                    if (currentCalculation.CurrentRawCycle != null)
                    {
                        currentCalculation.CurrentRawCycle.ThrowAway(x);
                    }
                    currentCalculation = null;
                    bInCycle = false;
                }
                // Consumes every reset stamp up to x, so several within one step count once.
                while (nextTriggerReset <= x)
                {
                    ++indexTriggerReset;
                    nextTriggerReset = (indexTriggerReset >= 0 && indexTriggerReset < newTriggerResetStamps.Count) ? newTriggerResetStamps[indexTriggerReset] : Int64.MaxValue;
                }
                // When the awaited first trigger falls on the same step as a reset, waiting ends
                // here.
                if (bTrigger && bNoDataBeforeFirstTrigger)
                {
                    bNoDataBeforeFirstTrigger = false;
                }
            }
            else if (x >= nextRotationStart)
            {
                // The first trigger only ends the waiting; nothing is added or finished on it, and
                // the next step opens the first raw rotation.
                if (bNoDataBeforeFirstTrigger)
                {
                    // this is the first trigger, we can now start, but must not include it in the first calculation
                    bNoDataBeforeFirstTrigger = false;
                    // nextRotationStart = nextStampStart is set in while-loop below
                }
                else
                {
                    // Makes sure a rotation is open so the trigger step's values land in it before
                    // it is finished.
                    if (currentCalculation == null)
                    {
                        currentCalculation = new CycleCalculation(((repetitiveSettings as CycleExpertSettings)), parameters.CreateValues(x));
                    }
                    if (currentCalculation.CurrentRawCycle == null || currentCalculation.CurrentRawCycle.IsFinished == true)
                    {
                        cycleCounter++;
                        currentCalculation.StartRawRotation(x, cycleCounter, 0, itMarkerSignals?.Length ?? 0,
                            itBandCenterSignals?.Length ?? 0, null);
                        bInCycle = true;
                    }

                    // The trigger step's values are added with bTrigger true, so they belong to
                    // the rotation being closed.
                    if (!bInvalidData)
                    {
                        UpdateCurrentRawRotation_Vector(x, bTrigger);
                    }

                    // A rotation holding vector data is finished. Once the calculation needs no
                    // more rotations, it is calculated, kept unless invalid, and cleared, so the
                    // next step starts afresh. A rotation without data is discarded and removed,
                    // so it does not count.
                    var rawCycle = currentCalculation.CurrentRawCycle as RawCycle_CycleExpert;
                    if (rawCycle?.HasDataInVectorMode == true)
                    {
                        // finish a calculation if the current has a valid result
                        FinishRawRotation(x);
                        if (currentCalculation.RequiresNewRawCycles())
                        {
                            // not enough data, continue
                        }
                        else
                        {
                            if (!currentCalculation.Invalid)
                            {
                                currentCalculation.Calculate(parameters);
                                calculations.Add(currentCalculation);
                            }
                            currentCalculation = null;
                            bInCycle = false;
                        }
                    }
                    else
                    {
                        rawCycle?.ThrowAway(x);
                        currentCalculation.RemoveCurrentRawRotation();
                    }
                }

                // Consumes every start stamp up to x, so several triggers within one step close
                // only one rotation.
                while (x >= nextRotationStart)
                {
                    ++indexStart;
                    nextRotationStart = (indexStart >= 0 && indexStart < newStartStamps.Count) ? newStartStamps[indexStart] : Int64.MaxValue;
                }
            }
            else
            {
                // Between triggers each step adds its vector values, unless skip-data is set at x.
                if (!bInvalidData)
                {
                    UpdateCurrentRawRotation_Vector(x, bTrigger);
                }
            }
        }

        /// <summary>
        /// Adds the vector read at x to the open raw rotation. It returns with no effect when there
        /// is no calculation, no vector iterators, no open expert raw cycle, or only an invalid
        /// one.
        /// </summary>
        protected void UpdateCurrentRawRotation_Vector(long x, bool bTrigger)
        {
            if (currentCalculation == null)
            {
                return;
            }

            // Read all vector signals (each position, i.e. dimension)
            if (itVectorSignals == null)
            {
                return;
            }          

            var rawCycle = currentCalculation.CurrentRawCycle as RawCycle_CycleExpert;
            if (rawCycle == null)
            {
                return;
            }
            if (rawCycle.Invalid)
            {
                return;
            }

            // data[i] is element i at x, in the same order as itVectorSignals.
            double[] data = new double[itVectorSignals.Count];
            for (int i = 0; i < data.Length; ++i)
            {
                itVectorSignals[i].GotoX(x);
                data[i] = itVectorSignals[i].CurrentDouble;
            }

            // add data at x position, we know that an entire vector has revolved between two different x coordinates          
            rawCycle.AddValuesInVectorMode(data, bTrigger);
            // Markers and bands are added per step only for every-sample averaging; the
            // sampled-once type adds them in FinishRawRotation.
            if (itMarkerSignals != null || itBandCenterSignals != null)
            {
                AddMarkerAndBandValues_Average(rawCycle, x);
            }
        }

        /// <summary>
        /// Timestamp evaluation over the main input's samples from firstX. It first builds start,
        /// stop and reset stamp lists, from the progress signal under length triggering or from
        /// trigger edges otherwise. It then walks every main sample, applying stop, reset and start
        /// in that order before adding the sample.
        /// </summary>
        public void CalculateTSA(long firstX, long endX)
        {
            // Rising edges of the reset signal; under length triggering they are turned into cycle
            // cuts below.
            List<long> newTriggerResetStamps = new List<long>();
            if (itTriggerResetSignal != null)
            {
                itTriggerResetSignal.GotoX(firstX);
                for (; !itTriggerResetSignal.IsEob(); itTriggerResetSignal.Next())
                {
                    if (itTriggerResetSignal.CurrentDouble > 0)
                    {
                        // with arming
                        if (!bTriggerResetArmed)
                        {
                            newTriggerResetStamps.Add(itTriggerResetSignal.CurrentX);
                            bTriggerResetArmed = true;
                        }
                    }
                    else
                    {
                        bTriggerResetArmed = false;
                    }
                }
            }

            List<TimestampWithLengthTriggerInfo> newStartStamps = new List<TimestampWithLengthTriggerInfo>();
            List<long> newStopStamps = new List<long>();
            // Length-trigger scan over every progress sample. A busy cycle closes at its stop
            // value and is cut at a reset or when progress falls back before the start. A new
            // cycle opens when the start value is hit or crossed.
            if (itLengthTriggerSignal != null)
            {
                long nextResetForCycleCut = newTriggerResetStamps.Count > 0 ? newTriggerResetStamps[0] : Int64.MaxValue;
                int indexResetForCycleCut = (newTriggerResetStamps.Count > 0) ? 0 : -1;
                List<long> cycleCuts = new List<long>();
                itLengthTriggerSignal.GotoX(firstX);
                while (!itLengthTriggerSignal.IsEob())
                {
                    double progress = itLengthTriggerSignal.CurrentDouble;

                    // Stop is checked first, so a sample that reaches stop can open the next cycle
                    // at once if it also meets the start condition.
                    if (lengthTriggerBusyInfo != null && lengthTriggerBusyInfo.HasReachedStop(progress))
                    {
                        newStopStamps.Add(itLengthTriggerSignal.CurrentX);
                        lengthTriggerBusyInfo = null;
                    }
                    // A reset cuts the busy cycle at the first progress sample at or after the
                    // reset stamp.
                    if (itLengthTriggerSignal.CurrentX >= nextResetForCycleCut)
                    {
                        while (itLengthTriggerSignal.CurrentX >= nextResetForCycleCut)
                        {
                            ++indexResetForCycleCut;
                            nextResetForCycleCut = (indexResetForCycleCut >= 0 && indexResetForCycleCut < newTriggerResetStamps.Count) ? newTriggerResetStamps[indexResetForCycleCut] : Int64.MaxValue;
                        }
                        lengthTriggerBusyInfo = null;
                        cycleCuts.Add(itLengthTriggerSignal.CurrentX);
                    }
                    if (lengthTriggerBusyInfo != null)
                    {
                        // Progress falling back before the start value abandons the cycle; the cut
                        // makes the main loop discard it instead of finishing it.
                        if (lengthTriggerBusyInfo.IsBeforeStart(progress))
                        {
                            cycleCuts.Add(itLengthTriggerSignal.CurrentX);
                            lengthTriggerBusyInfo = null;
                        }
                    }
                    else
                    {
                        // Bounds are read from their signals at this sample, or taken from the
                        // fixed values.
                        double startValue;
                        if (itLengthTriggerStart != null)
                        {
                            itLengthTriggerStart.GotoX(itLengthTriggerSignal.CurrentX);
                            startValue = itLengthTriggerStart.CurrentDouble;
                        }
                        else
                        {
                            startValue = lengthTriggerFixedStart;
                        }
                        double stopValue;
                        if (itLengthTriggerStop != null)
                        {
                            itLengthTriggerStop.GotoX(itLengthTriggerSignal.CurrentX);
                            stopValue = itLengthTriggerStop.CurrentDouble;
                        }
                        else
                        {
                            stopValue = lengthTriggerFixedStop;
                        }
                        // Equal bounds define no range and never trigger. A start needs progress
                        // exactly at the start value, or inside the range with the previous sample
                        // on the far side of start. For example, with start 10 and stop 50,
                        // previous 8 and progress 12 trigger, but previous 11 and progress 12 do
                        // not. With stop below start the crossing must go downward.
                        if (startValue != stopValue)
                        {
                            bool triggerNow = false;
                            if (progress == startValue)
                            {
                                triggerNow = true;
                            }
                            else if (startValue < stopValue && progress > startValue && progress < stopValue)
                            {
                                // did the lengthsignal pass the startValue going forward?
                                if (previousLengthTriggerValue < startValue)
                                {
                                    triggerNow = true;
                                }
                            }
                            else if (stopValue < startValue && progress < startValue && progress > stopValue)
                            {
                                // did the lengthsignal pass the startValue going backward?
                                if (previousLengthTriggerValue > startValue)
                                {
                                    triggerNow = true;
                                }
                            }
                            if (triggerNow)
                            {
                                // The same range object marks the cycle busy and travels with the
                                // stamp to StartRawRotation.
                                lengthTriggerBusyInfo = new LengthTriggerInfo(startValue, stopValue, progress);
                                TimestampWithLengthTriggerInfo t = new TimestampWithLengthTriggerInfo(itLengthTriggerSignal.CurrentX);
                                t.LengthTriggerInfo = lengthTriggerBusyInfo;
                                newStartStamps.Add(t);
                            }
                        }
                    }
                    // Advancing after the checks leaves this sample in previousLengthTriggerValue
                    // for the next one; as a field it carries into the next call.
                    itLengthTriggerSignal.Next();
                    previousLengthTriggerValue = progress;
                }
                // Cuts replace the reset list, deduplicated and sorted, so the main loop discards
                // a cycle at each cut exactly as at a reset.
                newTriggerResetStamps = new List<long>(new HashSet<long>(cycleCuts));
                newTriggerResetStamps.Sort();
            }
            else
            {
                // Edge triggering: start stamps are rising edges of the start trigger.
                itTriggerStartSignal.GotoX(firstX);
                for (; !itTriggerStartSignal.IsEob(); itTriggerStartSignal.Next())
                {
                    if (itTriggerStartSignal.CurrentDouble > 0)
                    {
                        // with arming
                        if (!bTriggerStartArmed)
                        {
                            newStartStamps.Add(new TimestampWithLengthTriggerInfo(itTriggerStartSignal.CurrentX));
                            bTriggerStartArmed = true;
                        }
                    }
                    else
                    {
                        bTriggerStartArmed = false;
                    }
                }

                // Stops come from the stop trigger's rising edges when one is configured.
                if (itTriggerStopSignal != null)
                {
                    itTriggerStopSignal.GotoX(firstX);
                    for (; !itTriggerStopSignal.IsEob(); itTriggerStopSignal.Next())
                    {
                        if (itTriggerStopSignal.CurrentDouble > 0)
                        {
                            // with arming
                            if (!bTriggerStopArmed)
                            {
                                newStopStamps.Add(itTriggerStopSignal.CurrentX);
                                bTriggerStopArmed = true;
                            }
                        }
                        else
                        {
                            bTriggerStopArmed = false;
                        }
                    }
                }
                else
                {
                    // no stoptrigger; calculate stoptrigger from starttrigger
                    foreach (TimestampWithLengthTriggerInfo t in newStartStamps)
                    {
                        // Each start also acts as a stop. Stops are handled before starts for the
                        // same sample, so the previous cycle is finished just before the next one
                        // begins.
                        newStopStamps.Add(t.X);
                    }
                }
            }

            // Cursors as in vector mode: the next stamp and its index, with Int64.MaxValue and -1
            // once exhausted.
            long nextStart = newStartStamps.Count > 0 ? newStartStamps[0].X : Int64.MaxValue;
            int indexStart = (newStartStamps.Count > 0) ? 0 : -1;

            long nextReset = newTriggerResetStamps.Count > 0 ? newTriggerResetStamps[0] : Int64.MaxValue;
            int indexReset = (newTriggerResetStamps.Count > 0) ? 0 : -1;

            long nextStop = newStopStamps.Count > 0 ? newStopStamps[0] : Int64.MaxValue;
            int indexStop = (newStopStamps.Count > 0) ? 0 : -1;

            // Each stamp takes effect at the first main sample at or after it.
            itSignal.GotoX(firstX);
            for (; !itSignal.IsEob(); itSignal.Next())
            {
                long x = itSignal.CurrentX;
                // A stop finishes the open raw rotation. When the calculation needs no more
                // rotations, it is calculated, kept if valid, and cleared.
                if (nextStop <= x)
                {
                    // this starts at the first precise X of <x> and moves forwards from there while staying <= x
                    if (bInCycle)
                    {
                        if (currentCalculation != null)
                        {
                            FinishRawRotation(x);

                            if (currentCalculation.RequiresNewRawCycles())
                            {
                                // not enough data, continue
                            }
                            else
                            {
                                if (!currentCalculation.Invalid)
                                {
                                    currentCalculation.Calculate(parameters);
                                    calculations.Add(currentCalculation);
                                }
                                currentCalculation = null;
                            }
                        }
                        bInCycle = false;
                    }
                    while (nextStop <= x)
                    {
                        ++indexStop;
                        nextStop = (indexStop >= 0 && indexStop < newStopStamps.Count) ? newStopStamps[indexStop] : Int64.MaxValue;
                    }
                }
                // A reset discards the open rotation and the calculation. bInCycle is left as is,
                // but nothing is added until a start creates a new calculation.
                if (nextReset <= x)
                {
                    if (currentCalculation != null)
                    {
                        if (currentCalculation.CurrentRawCycle != null)
                        {
                            currentCalculation.CurrentRawCycle.ThrowAway(x);
                        }
                        currentCalculation = null;
                    }
                    while (nextReset <= x)
                    {
                        ++indexReset;
                        nextReset = (indexReset >= 0 && indexReset < newTriggerResetStamps.Count) ? newTriggerResetStamps[indexReset] : Int64.MaxValue;
                    }
                }
                if (nextStart <= x)
                {
                    // A start while a cycle is still open, with no stop in between, discards that
                    // rotation together with its calculation.
                    if (bInCycle)
                    {
                        if (currentCalculation != null && currentCalculation.CurrentRawCycle != null)
                        {
                            currentCalculation.CurrentRawCycle.ThrowAway(x);
                        }
                        currentCalculation = null;
                    }
                    if (currentCalculation == null)
                    {
                        currentCalculation = new CycleCalculation(((repetitiveSettings as CycleExpertSettings)), parameters.CreateValues(x));
                    }
                    cycleCounter++;
                    // The rotation begins at the trigger stamp rather than at the sample x, and
                    // takes that stamp's length range, which is null for edge triggers.
                    currentCalculation.StartRawRotation(nextStart, cycleCounter, 0, itMarkerSignals?.Length ?? 0, itBandCenterSignals?.Length ?? 0, newStartStamps[indexStart].LengthTriggerInfo);
                    bInCycle = true;

                    // rotate nextStart 
                    // this starts at the first precise X of <x> and moves forwards from there while staying <= x
                    while (nextStart <= x)
                    {
                        ++indexStart;
                        nextStart = (indexStart >= 0 && indexStart < newStartStamps.Count) ? newStartStamps[indexStart].X : Int64.MaxValue;
                    }
                }

                if (currentCalculation != null)
                {
                    // A sample is kept only inside a cycle and only when skip-data, if present, is
                    // false at x.
                    bool bKeepSample = bInCycle;
                    if (bKeepSample && itSkipDataSignal != null)
                    {
                        itSkipDataSignal.GotoX(x);
                        bKeepSample = !itSkipDataSignal.CurrentBool;
                    }
                    if (bKeepSample)
                    {
                        var rawCycle = currentCalculation.CurrentRawCycle as RawCycle_CycleExpert;
                        if (rawCycle != null && !rawCycle.Invalid)
                        {
                            // Under length triggering the sample is stored with its x and the
                            // progress value at x; otherwise only the value is stored.
                            if (itLengthTriggerSignal != null)
                            {
                                itLengthTriggerSignal.GotoX(x);
                                rawCycle.AddValue(x, itSignal.CurrentDouble, itLengthTriggerSignal.CurrentDouble);
                            }
                            else
                            {
                                rawCycle.AddValue(itSignal.CurrentDouble);
                            }
                            if (itMarkerSignals != null || itBandCenterSignals != null)
                            {
                                AddMarkerAndBandValues_Average(rawCycle, x);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Per-sample path: adds marker and band values only for every-sample averaging.
        /// </summary>
        private void AddMarkerAndBandValues_Average(RawCycle_CycleExpert rawCycle, long x)
        {
            if (CycleProfile.EvaluationAveragingType == InspectraEvaluationAveragingType.AveragedEverySample)
            {
                AddMarkerValues(rawCycle, x);
                AddBandValues(rawCycle, x);
            }
        }

        /// <summary>
        /// End-of-rotation path: adds them only for the sampled-once type; called from
        /// FinishRawRotation.
        /// </summary>
        private void AddMarkerAndBandValues_Once(RawCycle_CycleExpert rawCycle, long x)
        {
            if (CycleProfile.EvaluationAveragingType == InspectraEvaluationAveragingType.SampledOnceAtEnd)
            {
                AddMarkerValues(rawCycle, x);
                AddBandValues(rawCycle, x);
            }
        }

        /// <summary>
        /// Builds one value per marker slot, from the signal at x or from the constant at that
        /// index. Both arrays are created together in ApplyConfiguration, so the guards return when
        /// markers were never configured.
        /// </summary>
        private void AddMarkerValues(RawCycle_CycleExpert rawCycle, long x)
        {
            if (itMarkerSignals == null)
                return;

            if (markerConstants == null)
                return;
            
            double[] vals = new double[itMarkerSignals.Length];
            for (int i = 0; i < itMarkerSignals.Length; ++i)
            {
                var it = itMarkerSignals[i];
                if (it != null)
                {
                    it.GotoX(x);
                    vals[i] = it.CurrentDouble;
                }
                else
                {
                    vals[i] = markerConstants[i];
                }
            }
            rawCycle.AddMarkerData(vals);
        }

        /// <summary>
        /// Works like AddMarkerValues for bands, giving centre and delta arrays indexed by band
        /// number. Index i is used in both iterator arrays, which were sized from the same band
        /// count.
        /// </summary>
        private void AddBandValues(RawCycle_CycleExpert rawCycle, long x)
        {
            if (itBandDeltaSignals == null || itBandCenterSignals == null)
                return;

            if (bandCenterConstants == null || bandDeltaConstants == null)
                return;

            double[] bandCenterVals = new double[itBandCenterSignals.Length];
            double[] bandDeltaVals = new double[itBandDeltaSignals.Length];
            for (int i = 0; i < itBandCenterSignals.Length; ++i)
            {
                var it = itBandCenterSignals[i];
                if (it != null)
                {
                    it.GotoX(x);
                    bandCenterVals[i] = it.CurrentDouble;
                }
                else
                {
                    bandCenterVals[i] = bandCenterConstants[i];
                }
                var it2 = itBandDeltaSignals[i];
                if (it2 != null)
                {
                    it2.GotoX(x);
                    bandDeltaVals[i] = it2.CurrentDouble;
                }
                else
                {
                    bandDeltaVals[i] = bandDeltaConstants[i];
                }
            }
            rawCycle.AddBandData(bandCenterVals, bandDeltaVals);
        }

        /// <summary>
        /// Adds end-of-rotation marker and band values before finishing, so they are part of that
        /// rotation; currentCalculation must not be null here.
        /// </summary>
        private void FinishRawRotation(long x)
        {
            var rawCycle = currentCalculation.CurrentRawCycle as RawCycle_CycleExpert;
            if (CycleProfile.EvaluationAveragingType == InspectraEvaluationAveragingType.SampledOnceAtEnd)
            {
                AddMarkerAndBandValues_Once(rawCycle, x);   
            }
            currentCalculation.FinishRawRotation(x);
        }

        /// <summary>
        /// Base results typed as cycle results.
        /// </summary>
        public List<InspectraCycleResult> GetResults()
        {
            return GetResults<InspectraCycleResult>();
        }

        #region Helper Class CMath
        /// <summary>
        /// Integer helpers used to combine the x bases of vector elements.
        /// </summary>
        private class CMath
        {
            /// <summary>
            /// Euclid's algorithm by alternating remainders. For example, gcd(4, 6) sets b = 6 % 4
            /// = 2, then a = 4 % 2 = 0, and returns 2. gcd(0, b) is b.
            /// </summary>
            public static int gcd(int a, int b)
            {
                for (; ; )
                {
                    if (a == 0)
                        return b;
                    b %= a;
                    if (b == 0)
                        return a;
                    a %= b;
                }
            }

            /// <summary>
            /// Divides before multiplying to keep the intermediate small; for example, lcm(4, 6) =
            /// (4 / 2) * 6 = 12.
            /// </summary>
            public static int lcm(int a, int b)
            {
                return (a / gcd(a, b)) * b;
            }
        }
        #endregion Helper Class CMath
    }
}
