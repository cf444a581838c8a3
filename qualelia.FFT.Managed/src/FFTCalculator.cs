/*
 * Runs a background FFT pipeline. Callers push signal slices through an input converter into a
 * ConversionStore. A dedicated thread pulls each completed block, transforms it through the native
 * wrapper, scales or integrates the spectrum, averages it and hands an FFTResult to the client.
 * CalcSettings carries every option and is cloned on entry. Settings changes pause the thread
 * through a handshake over three AutoResetEvents and a flag, so components are swapped only while
 * the thread is parked. A ring of per-block time statistics runs alongside the spectrum average,
 * sized to the same averaging count.
 */
using System;
using System.Threading;
using System.Linq;
using qualelia.FFT.ThreadSafeNative;
using FFTValueMode = qualelia.FFT.ThreadSafeNative.FFTValueMode;
using FFTWindow = qualelia.FFT.ThreadSafeNative.FFTWindow;
using FFTComponent = qualelia.FFT.ThreadSafeNative.FFTComponent;

namespace qualelia.FFT.Managed
{
    /// <summary>
    /// Plain holder for all calculation options; only Overlap and AveragingCount validate on
    /// assignment.
    /// </summary>
    public class CalcSettings
    {
        private FFTComponent component;
        private FFTValueMode mode;
        private FFTWindow window;
        private FFTOrderType orderType;
        private int integrationNumber;
        private double factor;
        private bool surpressDc;
        private double overlap;
        private FFTInputMode inputMode;
        private int tbData;
        private int tbAdvance;
        private int resData;
        private double resLength;
        private double startLength;
        private int averagingCount;
        private AveragingType averagingType;
        private bool doNotSkipSamples;

        public CalcSettings()
        {
            surpressDc = false;
            mode = FFTValueMode.Absolute;
            window = FFTWindow.Rectangular;
            component = FFTComponent.Amplitude;
            orderType = FFTOrderType.Analog;
            overlap = 0.0;
            inputMode = FFTInputMode.Time;
            tbData = tbAdvance = 10000;
            resData = 1024;
            resLength = 1.0;
            startLength = 0.0;
            averagingCount = 1;
            averagingType = AveragingType.Linear;
            doNotSkipSamples = false;

            factor = 1.0;
            integrationNumber = 0;
        }

        /// <summary>
        /// Copies field by field. A new field must be added here and in Equals, or clones and
        /// comparisons will miss it.
        /// </summary>
        public CalcSettings Clone()
        {
            var n = new CalcSettings
                        {
                            component = this.component,
                            surpressDc = this.surpressDc,
                            mode = this.mode,
                            window = this.window,
                            overlap = this.overlap,
                            inputMode = this.inputMode,
                            tbData = this.tbData,
                            tbAdvance = this.tbAdvance,
                            orderType = this.orderType,
                            resData = this.resData,
                            resLength = this.resLength,
                            startLength = this.startLength,
                            averagingCount = this.averagingCount,
                            averagingType = this.averagingType,
                            doNotSkipSamples = this.doNotSkipSamples,
                            factor = this.factor,
                            integrationNumber = this.integrationNumber
                        };
            return n;
        }

        public FFTInputMode InputMode { get { return inputMode; } set { inputMode = value; } }
        public int TbData { get { return tbData; } set { tbData = value; } }
        public int TbAdvance { get { return tbAdvance; } set { tbAdvance = value; } }
        public int ResData { get { return resData; } set { resData = value; } }
        public double ResLength { get { return resLength; } set { resLength = value; } }
        public double StartLength { get { return startLength; } set { startLength = value; } }
        public FFTOrderType OrderType { get { return orderType; } set { orderType = value; } }
        public FFTComponent Component { get { return component; } set { component = value; } }
        public bool SurpressDc { get { return surpressDc; } set { surpressDc = value; } }
        public FFTValueMode ValueMode { get { return mode; } set { mode = value; } }
        public FFTWindow Window { get { return window; } set { window = value; } }
        public double Overlap
        {
            get { return overlap; }
            set
            {
                // Overlap is held to 0..0.95, so 1.2 becomes 0.95 and -0.1 becomes 0.
                if (value < 0) overlap = 0;
                else if (value > 0.95) overlap = 0.95;
                else overlap = value;
            }
        }
        public AveragingType AveragingType { get { return averagingType; } set { averagingType = value; } }
        /// <summary>
        /// Clamped to 1..AverageCalculator.MaxCount, so 0 becomes 1.
        /// </summary>
        public int AveragingCount { get { return averagingCount; } set { averagingCount = Math.Max(1, Math.Min(AverageCalculator.MaxCount, value)); } }
        public bool DoNotSkipSamples { get { return doNotSkipSamples; } set { doNotSkipSamples = value; } }
        public int IntegrationNumber { get { return integrationNumber; } set { integrationNumber = value; } }
        public double Factor { get { return factor; } set { factor = value; } }

        /// <summary>
        /// Value equality over every field, with doubles compared exactly.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as CalcSettings;
            if (other == null) return false;
            return other.component == this.component &&
                other.mode == this.mode &&
                other.window == this.window &&
                other.surpressDc == this.surpressDc &&
                other.overlap == this.overlap &&
                other.inputMode == this.inputMode &&
                other.tbData == this.tbData &&
                other.tbAdvance == this.tbAdvance &&
                other.orderType == this.orderType &&
                other.resData == this.resData &&
                other.resLength == this.resLength &&
                other.startLength == this.startLength &&
                other.averagingCount == this.averagingCount &&
                other.averagingType == this.averagingType &&
                other.doNotSkipSamples == this.doNotSkipSamples &&
                other.integrationNumber == this.integrationNumber &&
                other.factor == this.factor;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class FFTCalculator : IDisposable
    {
        /// <summary>
        /// Private clone that only ApplySettings replaces.
        /// </summary>
        private CalcSettings settings;
        private ConversionStore conversionStore;
        private InputConverter inputConverter;
        private AverageCalculator averageCalculator;
        private FFTResult result;
        /// <summary>
        /// Guards result between the calc thread that writes it and PullResult callers.
        /// </summary>
        private object resultLock;
        private Thread calcThread;
        /// <summary>
        /// areNewInput wakes the calc thread on input or on a settings change. areStartPauze tells
        /// the settings caller that the thread has parked, and areStopPauze releases the thread
        /// afterwards.
        /// </summary>
        private AutoResetEvent areNewInput, areStopPauze, areStartPauze;
        private ICalcClient calcClient;
        private int nrFFTsCalculated, nrFFTsRetrieved;
        /// <summary>
        /// Ring of per-block time statistics indexed like the spectrum ring: nextInputHistoryIndex
        /// is the next slot and inputHistoryIsFull marks that the ring has wrapped.
        /// </summary>
        private TimeInformation[] inputHistory;
        private int nextInputHistoryIndex;
        private bool inputHistoryIsFull;
        private bool bOffline;

        /// <summary>
        /// Scratch arrays of ResData/2 handed to the native transform for every block; UpdateAll
        /// reallocates them.
        /// </summary>
        private double[] rin, rout, iin, iout;
        private ComplexManagedFFTWrapper fftWrapper;
        private bool applyingSettings = false;
        private bool continueThread = true;
        /// <summary>
        /// True on the first loop pass and after each settings pause, so the client's
        /// WaitingForInput callback is skipped once. ReadyForInput also reads it.
        /// </summary>
        private bool waitingForInputDisabled = true;

        /// <summary>
        /// Creates an FFTCalculator.
        /// </summary>
        /// <param name="calcClient">The client's interface.</param>
        /// <param name="settings">The settings.</param> 
        /// <param name="bOffline">Indication that it's an off-line project.</param>
        public FFTCalculator(ICalcClient calcClient, CalcSettings settings, bool bOffline)
        {
            // Throws NullReferenceException for a missing client, a missing ResultAvailable
            // delegate or missing settings.
            if (calcClient == null || calcClient.ResultAvailable == null || settings == null)
                throw new NullReferenceException();
            this.calcClient = calcClient;
            this.settings = settings.Clone();
            this.bOffline = bOffline;
            // Builds the store, converter, buffers and averager from the caller's object, which
            // holds the same values as the stored clone.
            UpdateAll(settings);

            resultLock = new object();
            areNewInput = new AutoResetEvent(false);
            areStartPauze = new AutoResetEvent(false);
            areStopPauze = new AutoResetEvent(false);

            // The native wrapper receives enum values as plain ints and SurpressDc as 1 or 0.
            fftWrapper = new ComplexManagedFFTWrapper((int)settings.ValueMode, (int)settings.Window, (int)settings.Component, settings.SurpressDc == true ? 1 : 0, settings.ResData);

            calcThread = new Thread(this.CalcThreadProc);
            calcThread.Priority = ThreadPriority.Normal;
            calcThread.Name = "FFT calculator";
            calcThread.Start();
            // The history ring gets one slot per averaged spectrum.
            if (settings.AveragingCount > 0)
            {
                inputHistory = new TimeInformation[settings.AveragingCount];
                nextInputHistoryIndex = 0;
            }
            else
            {
                inputHistory = null;
                nextInputHistoryIndex = -1;
            }

            inputHistoryIsFull = false;
        }

        public CalcSettings SettingsClone { get { return settings.Clone(); } }
        /// <summary>
        /// Picks the converter by input mode. Speed and length modes also take TbAdvance and
        /// ResLength; any other mode gets the time converter.
        /// </summary>
        private void UpdateInputConverter(CalcSettings settings)
        {
            switch (settings.InputMode)
            {
                case FFTInputMode.Speed:
                    inputConverter = new STTConverter(conversionStore, settings.TbData, settings.TbAdvance, settings.ResLength, settings.DoNotSkipSamples);
                    break;
                case FFTInputMode.Length:
                    inputConverter = new LTTConverter(conversionStore, settings.TbData, settings.TbAdvance, settings.ResLength, settings.DoNotSkipSamples);
                    break;
                default:
                    inputConverter = new TTTConverter(conversionStore, settings.TbData, settings.DoNotSkipSamples);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds everything sized by ResData. The store rounds ResData to the nearest power of
        /// two, the scratch buffers and the averager take half of it, and any pending result is
        /// dropped.
        /// </summary>
        private void UpdateAll(CalcSettings settings)
        {
            conversionStore = new ConversionStore(settings.ResData, (float)settings.Overlap);
            UpdateInputConverter(settings);
            int halfSize = settings.ResData / 2;
            rin = new double[halfSize];
            rout = new double[halfSize];
            iin = new double[halfSize];
            iout = new double[halfSize];
            averageCalculator = new AverageCalculator(halfSize, settings.AveragingCount, settings.AveragingType);
            result = null;
        }

        /// <summary>
        /// Runs while StartChangeSettings has the calc thread parked, so swapping the store,
        /// converter and averager cannot race a block in flight. The caller blocks until the thread
        /// reaches its wait.
        /// </summary>
        public void ApplySettings(CalcSettings newSettings, bool clearBuffers)
        {
            StartChangeSettings();
            if (fftWrapper != null)
                fftWrapper.ChangeSettings((int)newSettings.ValueMode, (int)newSettings.Window, (int)newSettings.Component, newSettings.SurpressDc == true ? 1 : 0, newSettings.ResData);

            // A new block size rebuilds every component; the new components start empty, so no
            // clear is needed.
            if (settings.ResData != newSettings.ResData)
            {
                //all done
                UpdateAll(newSettings);
                clearBuffers = false;
            }
            else
            {
                if (settings.Overlap != newSettings.Overlap)
                    conversionStore.Overlap = (float)newSettings.Overlap;
                // The converter is rebuilt and its buffered samples dropped when the mode or
                // TbData changes. A change in ResLength or TbAdvance does the same only in a
                // non-time mode, since only those converters take them.
                if (settings.InputMode != newSettings.InputMode ||
                    settings.TbData != newSettings.TbData ||
                    ((settings.InputMode != FFTInputMode.Time) && (settings.ResLength != newSettings.ResLength ||
                    settings.TbAdvance != newSettings.TbAdvance)))
                {
                    UpdateInputConverter(newSettings);
                    clearBuffers = true;
                }
                // When the block size is unchanged, the averager is kept and resizes its ring in
                // place.
                averageCalculator.Update(newSettings.AveragingCount, newSettings.AveragingType);
            }
            // The history ring is resized in both paths, since UpdateAll does not touch it.
            UpdateInputHistorySettings(newSettings.AveragingCount);
            if (inputConverter is LTTConverter) (inputConverter as LTTConverter).StartLength = (float)newSettings.StartLength;
            inputConverter.ChangeDoNotSkipSamples(newSettings.DoNotSkipSamples);
            // Assigning Overlap to itself runs the setter's clamp on the caller's object, so the
            // overlap applied here lies in 0..0.95.
            conversionStore.Overlap = (float)(newSettings.Overlap = newSettings.Overlap);
            if (clearBuffers)
            {
                result = null;
                inputConverter.Clear();
                conversionStore.Clear();
                averageCalculator.Clear();
            }
            // The clone is taken after the clamp above, so the stored settings hold the clamped
            // overlap.
            settings = newSettings.Clone();
            StopChangeSettings();
        }

        /// <summary>
        /// Normalized output ignores Factor. Power output uses Factor squared, since power scales
        /// with the square of amplitude, so Factor 2 gives 4. Otherwise Factor is used as is. A
        /// positive IntegrationNumber integrates that many times, a negative one differentiates |n|
        /// times, and zero only scales.
        /// </summary>
        private void PerformIntOrDiffAndFactor(double[] fftData)
        {
            double freqStep = GetFreqStep();
            int integrationNumber = settings.IntegrationNumber;
            double factor;
            if (settings.ValueMode == FFTValueMode.Normalized)
            {
                factor = 1.0;
            }
            else if (settings.Component == FFTComponent.Power)
            {
                factor = settings.Factor * settings.Factor;
            }
            else
            {
                factor = settings.Factor;
            }

            if (integrationNumber > 0)
            {
                EasyCalculations.IntegrateInSpectrum(fftData, freqStep, integrationNumber, factor);
            }
            else if (integrationNumber < 0)
            {
                EasyCalculations.DifferentiateInSpectrum(fftData, freqStep, Math.Abs(integrationNumber), factor);
            }
            else
            {
                if (factor != 1.0)
                {
                    for (int i = 0; i < fftData.Length; i++)
                    {
                        fftData[i] = fftData[i] * factor;
                    }
                }
            }
        }

        /// <summary>
        /// Example: TbData 10000 and ResData 1024 give 1e7/10240000 ≈ 0.977 per bin.
        /// </summary>
        private double GetFreqStep()
        {
            return (1e7 / (settings.TbData * settings.ResData));
        }

        /// <summary>
        /// add data to the FFT calculator
        /// </summary>
        /// <param name="dataSlice">the data to add</param>
        /// <returns>indication how full the internal buffer is (0 = empty, >=1 = full)</returns>
        public float AddTimeData(SignalSlice dataSlice)
        {
            // Slices for another input mode are ignored. The store's fill factor is returned
            // either way, from 0 when empty to 1 or more when full.
            if ((settings.InputMode == FFTInputMode.Time) && (inputConverter != null))
            {
                inputConverter.Add(dataSlice);
                areNewInput.Set();
            }
            return conversionStore.FillFactor;
        }

        /// <summary>
        /// Same gating as AddTimeData, here for the speed converter with its second slice.
        /// </summary>
        public float AddSpeedData(SignalSlice dataSlice, SignalSlice speedSlice)
        {
            if ((settings.InputMode == FFTInputMode.Speed) && (inputConverter != null))
            {
                inputConverter.Add(dataSlice, speedSlice);
                areNewInput.Set();
            }
            return conversionStore.FillFactor;
        }

        public float AddLengthData(SignalSlice dataSlice, SignalSlice lengthSlice)
        {
            if ((settings.InputMode == FFTInputMode.Length) && (inputConverter != null))
            {
                inputConverter.Add(dataSlice, lengthSlice);
                areNewInput.Set();
            }
            return conversionStore.FillFactor;
        }

        /// <summary>
        /// Reapplies the current settings with clearing, which goes through the same pause
        /// handshake.
        /// </summary>
        public void ClearBuffers()
        {
            ApplySettings(settings.Clone(), true);
        }

        /// <summary>
        /// Setting areNewInput wakes the thread even without input. The thread sees
        /// applyingSettings, sets areStartPauze and parks on areStopPauze; only then does this
        /// method return.
        /// </summary>
        private void StartChangeSettings()
        {
            applyingSettings = true;
            areNewInput.Set(); //let calc thread raise no-input event
            areStartPauze.WaitOne();
        }

        private void StopChangeSettings()
        {
            applyingSettings = false;
            // Reset drops the wake set by StartChangeSettings, or by input added meanwhile, so the
            // thread waits for the next Add call.
            areNewInput.Reset(); //let next call to AddInput raise input event
            areStopPauze.Set();
        }

        /// <summary>
        /// False while a settings change is in progress, and until the calc thread has re-entered
        /// its loop after starting or after a pause.
        /// </summary>
        public bool ReadyForInput { get { return (!this.waitingForInputDisabled && !applyingSettings); } }

        private void CalcThreadProc()
        {
            waitingForInputDisabled = true; //force to do first run

            while (continueThread)
            {
                // Tells the client the thread is idle, except on the first pass and right after a
                // settings pause.
                if (!waitingForInputDisabled) calcClient.WaitingForInput(null, EventArgs.Empty);
                else waitingForInputDisabled = false;
                areNewInput.WaitOne();

                // Settings handshake: release the waiting ApplySettings, then stay parked until
                // StopChangeSettings.
                if (applyingSettings) // we are changing settings!
                {
                    areStartPauze.Set();
                    waitingForInputDisabled = true;
                    areStopPauze.WaitOne();
                    continue;
                }
                inputConverter.PrepareInput();
                // Drains every block the converter can produce from the buffered input. PullOutput
                // returns null when none is ready, which ends the drain.
                while (continueThread)
                {
                    inputConverter.CreateNextOutput();

                    // use store to pull the data to a calc thread (returns NULL if input isn't ready yet)
                    ConversionData data = conversionStore.PullOutput();
                    if (data == null) break;

                    // create the output buffer and run the c++ calc
                    double[] fftData = new double[settings.ResData / 2];
                    fftWrapper.CalculateFFT(data.Buffer, data.BeginIndex, rin, iin, rout, iout, fftData);

                    // peform converions if needed
                    PerformIntOrDiffAndFactor(fftData);
                    // average the spectrum
                    averageCalculator.Add(fftData);

                    // add time to the time buffer
                    UpdateInputHistory(data.Buffer, data.BeginIndex);

                    // Snapshot of the history, oldest first, taken outside the lock.
                    var retrievalOfTimesHistory = GetInputHistory();

                    // don't let the client copy data
                    lock (resultLock)
                    {
                        int resSkipped = data.ResSkipped;
                        // The spectrum is a copy of the running average, and the first and last
                        // stamps of the block bound its time span.
                        result = new FFTResult(averageCalculator.AverageClone, retrievalOfTimesHistory, data.LostCount, data.ClearCount, resSkipped, data.BeginIndex, data.StampsOfBuffer[0],
                            data.StampsOfBuffer[data.StampsOfBuffer.Length-1]);
                    }
                    // Runs on the calc thread and takes result out straight away.
                    FireResultAvailable();
                }
            }
        }

        /// <summary>
        /// Copies ResData samples from the block's offset into the history slot and computes min,
        /// max, average, RMS and crest. The slot advances and wraps at AveragingCount, like the
        /// averager's ring.
        /// </summary>
        private void UpdateInputHistory(float[] buffer, int beginIndexInBuffer)
        {
            TimeInformation info = new TimeInformation();
            double[] inputForFFT = new double[settings.ResData];
            for (int i = 0; i < settings.ResData; i++) inputForFFT[i] = buffer[i + beginIndexInBuffer];
            inputHistory[nextInputHistoryIndex] = info;
            info.inputForFFT = inputForFFT;
            nextInputHistoryIndex++;
            if (nextInputHistoryIndex == settings.AveragingCount)
            {
                nextInputHistoryIndex = 0;
                inputHistoryIsFull = true;
            }
            info.CalculateTimeParameters();
        }

        /// <summary>
        /// Returns the history oldest first, or null when it is empty. The array is new but holds
        /// the same TimeInformation objects. Example: with 3 slots, full and next index 1, the
        /// order is slots 1, 2, 0.
        /// </summary>
        public TimeInformation[] GetInputHistory()
        {
            int nrOfValues = inputHistoryIsFull ? settings.AveragingCount : nextInputHistoryIndex;
            if (nrOfValues <= 0) return null;
            TimeInformation[] toRet = new TimeInformation[nrOfValues];
            for (int i = 0; i < nrOfValues; i++)
            {
                int beginindex = inputHistoryIsFull ? nextInputHistoryIndex : 0;
                toRet[i] = inputHistory[(beginindex + i) % inputHistory.Length];
            }
            return toRet;
        }

        /// <summary>
        /// Resizes the history ring the way AverageCalculator.Update resizes its ring, keeping
        /// oldest-first order.
        /// </summary>
        private void UpdateInputHistorySettings(int averagingCount)
        {
            if (averagingCount <= 0)
            {
                inputHistory = null;
                nextInputHistoryIndex = -1;
                inputHistoryIsFull = false;
                return;
            }
            if (inputHistory.Length != averagingCount)
            {
                TimeInformation[] oldArray = inputHistory;
                inputHistory = new TimeInformation[averagingCount];

                if (oldArray.Length < averagingCount) //if now an array is being maked bigger
                {
                    if (inputHistoryIsFull)
                    {
                        // Growing a wrapped ring unwraps it oldest first and continues filling at
                        // the old length.
                        for (int i = 0; i < oldArray.Length; i++)
                        {
                            inputHistory[i] = oldArray[(nextInputHistoryIndex + i) % oldArray.Length];
                        }
                        nextInputHistoryIndex = oldArray.Length;
                    }
                    else
                    {
                        for (int i = 0; i < oldArray.Length; i++)
                        {
                            inputHistory[i] = oldArray[i];
                        }
                    }
                    inputHistoryIsFull = false;

                }
                else
                {
                    if (inputHistoryIsFull)
                    {
                        for (int i = 0; i < inputHistory.Length; i++)
                        {
                            // Shrinking a wrapped ring keeps the newest entries. With 4 slots,
                            // next index 1 and a new count of 2, (1-2+i+4)%4 picks slots 3 and 0;
                            // adding oldArray.Length keeps the index non-negative.
                            inputHistory[i] = oldArray[(nextInputHistoryIndex - averagingCount + i + oldArray.Length) % oldArray.Length];
                        }
                        nextInputHistoryIndex = 0;
                        inputHistoryIsFull = true;
                    }
                    else
                    {
                        // Not yet wrapped: if fewer entries than the new count exist, the first
                        // slots are copied and filling continues at the same index.
                        if (nextInputHistoryIndex < averagingCount)
                        {
                            for (int i = 0; i < inputHistory.Length; i++)
                            {
                                inputHistory[i] = oldArray[i];
                            }
                            inputHistoryIsFull = false;
                        }
                        else
                        {
                            // Otherwise the newest averagingCount entries, ending just before
                            // nextInputHistoryIndex, fill the new ring, which then counts as
                            // wrapped.
                            for (int i = 0; i < inputHistory.Length; i++)
                            {
                                inputHistory[i] = oldArray[nextInputHistoryIndex - averagingCount + i];
                            }
                            inputHistoryIsFull = true;
                            nextInputHistoryIndex = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts the block, takes result out under the lock and passes it to ResultAvailable. It
        /// goes through the client's Invoker with BeginInvoke when one is set, otherwise it is
        /// called directly on the calc thread.
        /// </summary>
        private void FireResultAvailable()
        {
            this.nrFFTsCalculated++;
            var res = PullResult();
            object[] indata = { res };
            if (calcClient.Invoker != null)
                calcClient.Invoker.BeginInvoke(calcClient.ResultAvailable, indata);
            else
                calcClient.ResultAvailable(res);
        }

        /// <summary>
        /// Hands out each result at most once: the field is cleared under the lock, and
        /// nrFFTsRetrieved counts only non-null takes.
        /// </summary>
        public FFTResult PullResult()
        {
            FFTResult toPass = null;
            lock (resultLock)
            {
                toPass = result;
                result = null;
                if (toPass != null)
                    this.nrFFTsRetrieved++;
            }
            return toPass;
        }

        /// <summary>
        /// Clearing applyingSettings and continueThread before setting every event lets the thread
        /// leave whichever wait it is in and fall out of both loops. Join then blocks until the
        /// thread has ended.
        /// </summary>
        public void Dispose()
        {
            applyingSettings = false;
            continueThread = false;
            areStartPauze.Set();
            areStopPauze.Set();
            areNewInput.Set();
            calcThread.Join();
        }

        /// <summary>
        /// Both counters are settable, so a client can reset them.
        /// </summary>
        public int NrFFTsCalculated { get { return nrFFTsCalculated; } set { nrFFTsCalculated = value; } }
        public int NrFFTsRetrieved { get { return nrFFTsRetrieved; } set { nrFFTsRetrieved = value; } }
    }
}
