/*
 * Turns a continuous stream of samples for one input into averaged FFT or cepstrum spectra, and
 * derives band, marker, combination and limit-event results from each averaged spectrum.
 * AddDoubleAndCalculateIfNecessary pushes samples into a ring buffer and, at each sample position
 * that matches an entry's SyncStamp, CalculateIfNeeded runs the pipeline on the latest window.
 * That pipeline is trend/DC removal, transform, line limiting, phase, unit conversion, averaging,
 * then the per-feature results. Most of that state is read and written under the calculationsBusy
 * lock, which the resets and the BandDefinitions setter also take. UpdateCalculationProperties
 * picks the native FFT or cepstrum wrapper; MyDispose releases them.
 */
using cytaRio.Shared.Inspectra;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using qualelia.FFT.ThreadSafeNative;
using System.Linq;

namespace cytaRio.Shared.Inspectra
{
	public class GenericSpectrumCalculator : IAvailableResults
    {
        #region Attributes
        /// <summary>
        /// Supplies window length, line count, window, averaging and order mode. It is replaced
        /// only through UpdateCalculationProperties, which also reconfigures the transform wrappers
        /// and work arrays to match.
        /// </summary>
        protected SpecificCalculationProperties calculationProperties;
        private CalculationsEnabledProperties calculationsEnabledProperties;
        /// <summary>
        /// Guards the sample buffer, input history, FFT buffer and results. When both locks are
        /// needed, ResetInputAndOutput takes this one first and outputChanging second.
        /// </summary>
        private readonly object calculationsBusy;
        private readonly object outputChanging;
        private List<InspectraBandResult> bandResults;
        private List<MarkerResult> markerResults;
        private List<CombinationResult> combinationResults;
        /// <summary>
        /// Circular history of per-window inputs, sized Math.Max(1, NumberOfAveragesToUse).
        /// nextInputDataIndex is the slot written next, and inputDataIsFull becomes true after the
        /// first wrap-around.
        /// </summary>
        private readonly CInputWithTimeParameters[] inputData;
        private bool inputDataIsFull;
        private int nextInputDataIndex;
        /// <summary>
        /// Holds the most recent raw samples, with a capacity of NumberOfSamples. It is created
        /// lazily when data first arrives and dropped by HardReset, so it picks up a changed window
        /// length.
        /// </summary>
        private RingBuffer<double> samplesBuffer;
        /// <summary>
        /// Holds the last NumberOfAveragesToUse converted spectra. CalculateAveragedResult averages
        /// over it, and CalculateIfNeeded emits a result only once it reports full.
        /// </summary>
        private readonly RingBuffer<FFTResultWithPhase> fftResultsBuffer;
        private List<BandDefinition> bandDefinitions;
        private readonly List<MarkerDefinition> markerDefinitions;
        private readonly List<CombinationDefinition> combinationDefinitions;
        private readonly ICombinationCalculator combinationCalculator;
        /// <summary>
        /// Stamped onto each emitted result as Counter and incremented only when a result is
        /// actually emitted. Both reset paths set it back to 0.
        /// </summary>
        private int normalFFTCounter;
        /// <summary>
        /// NaN until the first calculation with a speed id, then the value read from the ids. It is
        /// in RPM or Hz as speedValueIsRPM says; SpeedValueInHz normalises it.
        /// </summary>
        private double speedValue;
        private readonly bool speedValueIsRPM;
        private TimeParameterProperties timeParameterProperties;
        /// <summary>
        /// Sample interval in units of 1e-7 s; the frequency properties divide it by 1e7 to get
        /// seconds.
        /// </summary>
        private readonly int inputTimebase;
        private FFTResultWithPhase averagedFftResult;
        private readonly string inputId;
        private readonly string speedExpressionId;
        /// <summary>
        /// A value of zero or more integrates that many times; a negative value differentiates by
        /// its magnitude (see ConvertFFTResult).
        /// </summary>
        private int numberOfTimesToIntegrateOrDifferentiate;
        /// <summary>
        /// When set, AddDoubleAndCalculateIfNecessary stops after the first emitted result and sets
        /// dataForOneFFTArrived. Further data is then ignored until HardReset clears that flag.
        /// </summary>
        private bool doOnlineOneFFT;
        private bool dataForOneFFTArrived;
        /// <summary>
        /// After UpdateCalculationProperties at most one of these two wrappers is non-null: the
        /// cepstrum wrapper when IsCep is set, the FFT wrapper otherwise. FFTOnly uses whichever
        /// the FFT wrapper check selects.
        /// </summary>
        private ComplexManagedFFTWrapper fftWrapper;
        private ComplexManagedCepstrumWrapper cepstrumWrapper;
        // Normal FFT:
        private double[] iin;
        /// <summary>
        /// Work arrays of NumberOfSamples/2 elements that the native wrappers write into. fftArray
        /// is handed out as FFTValues, but LimitToNumberOfLines copies it into a new array before
        /// anything is stored, so reusing these arrays does not alter earlier results.
        /// </summary>
        private double[] rin;
        private double[] iout;
        private double[] rout;
        private double[] fftArray;
        #endregion
        
        #region Construction and destruction
        /// <summary>
        /// inputTimebase must be assigned before UpdateCalculationProperties, because its cepstrum
        /// branch computes a frequency step from it. Calculation properties must also be set before
        /// the buffers below are sized from them.
        /// </summary>
        public GenericSpectrumCalculator(GenericSpectrumCalculatorProperties properties, ICombinationCalculator combinationCalculator)
        {
            try
            {
                inputTimebase = properties.InputInformation.InputTimebase;
                inputId = properties.InputInformation.InputId;
                speedExpressionId = properties.InputInformation.SpeedExpressionId;
                speedValueIsRPM = properties.InputInformation.SpeedExpressionIdIsRPM;
                UpdateTimeParameterProperties(properties.TimeParameterProperties);
                UpdateCalculationProperties(properties.CalculationProperties);
                UpdateCalculationEnabledProperties(properties.CalculationsEnabledProperties, true);
                calculationsBusy = new object();
                outputChanging = new object();

                // At least one slot is kept, so AddToInput works even when the number of averages
                // is 0.
                inputData = new CInputWithTimeParameters[Math.Max(1, properties.CalculationProperties.NumberOfAveragesToUse)];
                samplesBuffer = null;
                fftResultsBuffer = new RingBuffer<FFTResultWithPhase>(properties.CalculationProperties.NumberOfAveragesToUse);
                bandDefinitions = properties.BandDefinitions;
                markerDefinitions = properties.MarkerDefinitions;
                combinationDefinitions = properties.CombinationDefinitions;
                this.combinationCalculator = combinationCalculator;

                InitBandResults();
                InitMarkerResults();
                InitCombinationResults();
                InitSpeedResult();
            }
            catch (Exception e)
            {
                qualelia.Logging.garroVik.DebugFormat("Exception in constructor of ReusableSpectrumBandAndEventsCalculator , message = " + e);
                throw e;
            }
        }

        /// <summary>
        /// Releases whichever native wrapper currently exists.
        /// </summary>
        public void MyDispose(bool disposing)
        {
            if (fftWrapper != null)
                fftWrapper.Free();
            if (cepstrumWrapper != null)
                cepstrumWrapper.Free();
        }


        #region Init()
        /// <summary>
        /// Builds one result per band definition in the same order, because later loops pair
        /// bandResults[i] with bandDefinitions[i]. Teach bands get InspectraTeachBandResult so
        /// RetrieveReferenceValues can fill their references. Event results are added in
        /// event-definition order, which CalculateDigitalResults relies on when it pairs them by
        /// index.
        /// </summary>
        private void InitBandResults()
        {
            bandResults = new List<InspectraBandResult>();
            foreach (BandDefinition bd in bandDefinitions)
            {
                InspectraBandResult bandResult;
                if (bd.IsTeach)
                {
                    bandResult = new InspectraTeachBandResult(bd.BandNumber);
                }
                else
                {
                    bandResult = new InspectraBandResult(bd.BandNumber);
                }
                foreach (EventDefinition ed in bd.Events)
                {
                    EventResult er = new EventResult(ed.EventNumber, true);
                    bandResult.AddEventResult(er);
                }

                // These Active flags gate the public GetBand* getters, which return 0 for any
                // function the band does not compute.
                if (bd.HasFunction(InspectraAnalogSignalFunction.Peak))
                    bandResult.PeakActive = true;
                if (bd.HasFunction(InspectraAnalogSignalFunction.PeakFrequency))
                    bandResult.PeakFreqActive = true;
                if (bd.HasFunction(InspectraAnalogSignalFunction.RMSFreq))
                    bandResult.RMSActive = true;
                if (bd.HasFunction(InspectraAnalogSignalFunction.CrestFreq))
                    bandResult.CrestActive = true;
                if (bd.HasFunction(InspectraAnalogSignalFunction.PeakPhaseFreq))
                    bandResult.PeakPhaseActive = true;

                bandResults.Add(bandResult);
            }
        }

        /// <summary>
        /// One marker result per definition, paired by index in RetrieveMarkerFrequencies and
        /// CalculateMarkersResults.
        /// </summary>
        private void InitMarkerResults()
        {
            markerResults = new List<MarkerResult>();
            foreach (MarkerDefinition md in markerDefinitions)
            {
                MarkerResult mr = new MarkerResult(md.MarkerNumber);
                markerResults.Add(mr);
            }
        }

        /// <summary>
        /// One combination result per definition, with event results in definition order.
        /// CalculateCombinationResults and RetrieveEventsLimitDeadBandTime pair them by index.
        /// </summary>
        private void InitCombinationResults()
        {
            combinationResults = new List<CombinationResult>();
            foreach (CombinationDefinition cd in combinationDefinitions)
            {
                CombinationResult cr = new CombinationResult(cd.CombinationNumber);
                foreach (EventDefinition ed in cd.Events)
                {
                    EventResult er = new EventResult(ed.EventNumber, true);
                    cr.AddEventResult(er);
                }
                combinationResults.Add(cr);
            }
        }

        private void InitSpeedResult()
        {
            speedValue = double.NaN;
        }
        #endregion
        
        #endregion

        #region Public stuff
        /// <summary>
        /// Returns the raw speed in its configured unit. It is NaN before any speed has been read,
        /// and 0 after a calculation whose ids lacked the speed id.
        /// </summary>
        public double GetSpeed()
        {
            return speedValue;
        }

        protected virtual double OrderResolution
        {
            get
            {
                return calculationProperties.SpectrumCalculationProperties.OrderCalculationProperties.OrderResolution;
            }
        }

        /// <summary>
        /// In frequency mode the step is sample rate divided by window length. For example,
        /// inputTimebase 10000 gives dt = 0.001 s, and with 1024 samples the step is 1000/1024 ≈
        /// 0.977 Hz, or ≈ 58.6 when shown in CPM. In order mode the step is 1/(OrderResolution ×
        /// NumberOfSamples); OrderResolution 0.25 with 1024 samples gives 1/256 ≈ 0.0039 orders per
        /// line.
        /// </summary>
        public double FrequencyStep
        {
            get
            {
                double frequencyStep;
                if (!OrderEnable)         // Frequency  = 1/(dt*numberOfSamples), CPM calculation in SpectrumBuffer
                {
                    double dt = inputTimebase / 1e7;  // in seconds
                    frequencyStep = 1.0 / dt / SamplesPerCalculation; 
                    if (calculationProperties.SpectrumCalculationProperties.FrequencyUnitInCPM)
                        frequencyStep *= 60.0;
                }
                else                        // Frequency is orders -> order = 1/(resolution*N)
                {
                    double quarters = SamplesPerCalculation;
                    frequencyStep = 1.0 / (OrderResolution * quarters);
                }

                return frequencyStep;
            }
        }

        /// <summary>
        /// Divides by 60 for an RPM speed: 3000 RPM gives 50 Hz. NaN passes through unchanged.
        /// </summary>
        public double SpeedValueInHz
        {
            get
            {
                if (speedValueIsRPM)
                {
                    return speedValue / 60.0;
                }
                return speedValue;
            }
        }

        /// <summary>
        /// Unlike FrequencyStep, this is always in Hz, never CPM. In order mode the order step is
        /// scaled by the speed: 50 Hz, resolution 0.25 and 1024 samples give 50/256 ≈ 0.195 Hz.
        /// ConvertFFTResult and the cepstrum setup use it as the physical line spacing.
        /// </summary>
        public double FrequencyStepForIntegrationAndDifferentiation
        {
            get
            {
                double frequencyStep;
                if (!OrderEnable)
                {
                    double dt = inputTimebase / 1e7;  // in seconds
                    frequencyStep = 1.0 / dt / SamplesPerCalculation;
                }
                else                        // Frequency is orders -> order = 1/(resolution*N)
                {
                    frequencyStep = SpeedValueInHz / (OrderResolution * SamplesPerCalculation);
                }

                return frequencyStep;
            }
        }

        /// <summary>
        /// In frequency mode this is the frequency of the last line: 400 lines at 0.977 Hz gives
        /// 399 × 0.977 ≈ 389.7 Hz. In order mode it is a fixed constant divided by OrderResolution
        /// and does not depend on the line count.
        /// </summary>
        public double MaxFrequency
        {
            get
            {
                if (!OrderEnable)
                {
                    return (calculationProperties.NumberOfLines - 1) * FrequencyStep;
                }
                else
                {
                    return 0.390625 / OrderResolution;
                }
            }
        }
        
        public bool StallCalculations { get; set; }

        public bool DoOnlyOneFFT
        {
            get { return doOnlineOneFFT; }
            set { doOnlineOneFFT = value; }
        }


        /// <summary>
        /// The setter rebuilds bandResults under the lock, so index pairing with the new
        /// definitions holds and earlier band values and event states are discarded. The getter
        /// does not lock.
        /// </summary>
        public List<BandDefinition> BandDefinitions
        {
            get { return bandDefinitions; }
            set
            {
                lock (calculationsBusy)
                {
                    bandDefinitions = value;
                    InitBandResults();
                }
            }
        }

        /// <summary>
        /// Set at the end of every calculation to whether an averaged spectrum exists, and cleared
        /// by ResetInputAndOutput.
        /// </summary>
        public bool ResultAvailable { get; private set; }

        /// <summary>
        /// The lock covers only fetching the reference. Callers receive the internal circular array
        /// itself, in slot order; GetCurrentInputData builds the oldest-first copy instead.
        /// </summary>
        public CInputWithTimeParameters[] LastInput
        {
            get
            {
                lock (calculationsBusy)
                {
                    return inputData;
                }
            }
        }



        /// <summary>
        /// Null until enough spectra have been averaged, and after a reset.
        /// </summary>
        public FFTResultWithPhase LastFFTResult
        {
            get
            {
                lock(calculationsBusy)
                {
                    return averagedFftResult;
                }
            }
        }

        public InspectraSpectrumType SpectrumType
        {
            get { return calculationProperties.SpectrumType; }
        }

        public InspectraSpectrumMethod SpectrumMethod
        {
            get { return calculationProperties.SpectrumMethod; }
        }

        public InspectraAveragingType AveragingType
        {
            get { return calculationProperties.AveragingType; }
        }

        public int SamplesPerCalculation
        {
            get { return calculationProperties.NumberOfSamples; }
        }

        public int NumberOfOverlappingSamples
        {
            get { return calculationProperties.NumberOfSamples - SamplesBetweenNewCalculation; }
        }

        /// <summary>
        /// The stride between windows for a given overlap. For example, 1024 samples at 75 % gives
        /// 1024 − floor(768) = 256, and NumberOfOverlappingSamples is then 768. The calculations
        /// themselves are triggered by sync stamps in AddDoubleAndCalculateIfNecessary, not by this
        /// stride.
        /// </summary>
        public int SamplesBetweenNewCalculation
        {
            get
            {
                double percentage = calculationProperties.OverlapPercentage;
                return SamplesPerCalculation - (int) Math.Floor(SamplesPerCalculation*(percentage/100));
            }
        }

        public int NumberOfAverages
        {
            get
            {
                return calculationProperties.NumberOfAveragesToUse;
            }
        }

        public int NumberOfLines
        {
            get { return calculationProperties.NumberOfLines; }
        }

        public bool OrderEnable
        {
            get { return calculationProperties.OrderEnable; }
        }

        /// <summary>
        /// Decided at spectrum level rather than per band. It controls whether FFTOnly exposes
        /// real/imaginary parts and whether CalculateAveragedResult averages phases.
        /// </summary>
        private bool PhaseNeeded
        {
            get
            {
                return calculationProperties.SpectrumCalculationProperties.BandFunctions.ChosenFunctions.Contains(InspectraAnalogSignalFunction.PeakPhaseFreq);
            }
        }
        #endregion

        #region Private static helpers

        #region CalculateXX
        /// <summary>
        /// Returns a copy ordered oldest first. When not yet full it copies the first
        /// nextInputDataIndex slots. When full it starts at nextInputDataIndex: length 4 with next
        /// index 1 yields slots 1, 2, 3, 0. Any exception is logged and null is returned.
        /// </summary>
        private CInputWithTimeParameters[] GetCurrentInputData()
        {
            try
            {
                int inputDataLength = inputDataIsFull ? inputData.Length : nextInputDataIndex;
                CInputWithTimeParameters[] result = new CInputWithTimeParameters[inputDataLength];
                if (!inputDataIsFull)
                {
                    Array.Copy(inputData, result, inputDataLength);
                }
                else
                {
                    for (int i = 0; i < inputData.Length; ++i)
                    {
                        result[i] = inputData[(nextInputDataIndex + i) % inputData.Length];
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                qualelia.Logging.garroVik.DebugFormat("InspectraCalculator: Something went wrong when retrieving current input data: " + e.Message + "   StackTrace = " + e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Overwrites the oldest slot and advances the write index. For example, with 3 slots the
        /// third add wraps the index to 0 and marks the history full, after which each add replaces
        /// the oldest entry.
        /// </summary>
        private void AddToInput(CInputWithTimeParameters inputWithPar)
        {
            try
            {
                inputData[nextInputDataIndex] = inputWithPar;
                nextInputDataIndex++;
                if (nextInputDataIndex == inputData.Length)
                {
                    nextInputDataIndex = 0;
                    inputDataIsFull = true;
                }
            }
            catch (Exception e)
            {
                qualelia.Logging.garroVik.DebugFormat("ReusableSpectrumBandAndEventsCalculator: Something went wrong in AddToInput: " + e.Message + "   StackTrace = " + e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Computes only the time-domain statistics that are enabled. Each enabled flag is copied
        /// onto the result so consumers can tell computed values from defaults.
        /// </summary>
        private CInputWithTimeParameters GetCurrentInputWithTimeParameters(double[] input)
        {
            CInputWithTimeParameters result = new CInputWithTimeParameters();
            result.Input = input;
            if (timeParameterProperties.InputSignalAverageActive)
            {
                result.InputSignalAverageActive = true;
                result.InputSignalAverage = EasyCalculations.GetAverage(input);
            }
            if (timeParameterProperties.InputSignalMaximumActive)
            {
                result.InputSignalMaximumActive = true;
                result.InputSignalMaximum = EasyCalculations.GetMaximum(input);
            }
            if (timeParameterProperties.InputSignalMinimumActive)
            {
                result.InputSignalMinimumActive = true;
                result.InputSignalMinimum = EasyCalculations.GetMinimum(input);
            }
            if (timeParameterProperties.InputSignalRMSActive)
            {
                result.InputSignalRMSActive = true;
                result.InputSignalRMS = EasyCalculations.GetRMS(input);
            }
            if (timeParameterProperties.InputSignalCrestActive)
            {
                result.InputSignalCrestActive = true;
                result.InputSignalCrest = EasyCalculations.GetCrest(input);
            }
            if (timeParameterProperties.InputSignalPeakToPeakActive)
            {
                result.InputSignalPeakToPeakActive = true;
                
                // Get the maximum and minimum values first, as they are needed to calculate the peak-to-peak
                double maximum = timeParameterProperties.InputSignalMaximumActive ? 
                    result.InputSignalMaximum : EasyCalculations.GetMaximum(input);
                double minimum = timeParameterProperties.InputSignalMinimumActive ? 
                    result.InputSignalMinimum : EasyCalculations.GetMinimum(input);

                result.InputSignalPeakToPeak = maximum - minimum;
            }
            return result;
        }
        #endregion

        #region Reset
        /// <summary>
        /// Locks calculationsBusy and then outputChanging; ResetInputData takes calculationsBusy
        /// again, which Monitor allows on the same thread. It clears the averaged spectrum, input
        /// history, FFT buffer, band and combination values and their limit-event state. The sample
        /// buffer is emptied but kept at its length.
        /// </summary>
        public void ResetInputAndOutput()
        {
            lock (calculationsBusy)
            {
                lock (outputChanging)
                {
                    averagedFftResult = null;
                    ResetInputData();

                    if (fftResultsBuffer != null)
                        fftResultsBuffer.Reset();

                    foreach (InspectraBandResult br in bandResults)
                    {
                        br.ResetResultValues();
                        br.ResetDigitalLimitAlgorithm();
                    }

                    foreach (CombinationResult cr in combinationResults)
                    {
                        cr.ResetResultValues();
                        cr.ResetDigitalLimitAlgorithm();
                    }
                    ResultAvailable = false;

                    normalFFTCounter = 0;
                }
            }
        }
        
        /// <summary>
        /// Empties the input history and the sample buffer without dropping the buffer, so its
        /// length stays as it is.
        /// </summary>
        private void ResetInputData()
        {
            lock (calculationsBusy)
            {
                for (int i = 0; i < inputData.Length; ++i)
                {
                    inputData[i] = null;
                }
                inputDataIsFull = false;
                nextInputDataIndex = 0;
                if (samplesBuffer != null)
                    samplesBuffer.Reset();
            }
        }
        
        /// <summary>
        /// On top of ResetInputAndOutput, drops the sample buffer so the next data block recreates
        /// it with the current NumberOfSamples.
        /// </summary>
        public void HardReset()
        {
            lock (calculationsBusy)
            {
                ResetInputAndOutput();
                normalFFTCounter = 0;
                samplesBuffer = null; // wait until first data arrives again to make it - may have other length
            }

            // Re-arms one-FFT mode so the next block can produce another single result.
            if (doOnlineOneFFT)     // doOnlineOneFFT is per definition bufferCalculation
                dataForOneFFTArrived = false;
        }
        #endregion

        #region Update
        private void UpdateCalculationEnabledProperties(CalculationsEnabledProperties calculationsEnabledProperties, bool construction = false)
        {
            this.calculationsEnabledProperties = calculationsEnabledProperties;
        }
        private void UpdateTimeParameterProperties(TimeParameterProperties timeParameterProperties)
        {
            this.timeParameterProperties = timeParameterProperties;
        }
        
        /// <summary>
        /// Maps the window enum to the wrappers' integer codes 0–6; a value not listed stays 0, the
        /// rectangle code. It then chooses the cepstrum or FFT wrapper, reconfiguring an existing
        /// one through ChangeSettings or creating a new one, and frees the other.
        /// numberOfLinesInSpectrum holds NumberOfSamples and is passed as the transform length.
        /// </summary>
        private void UpdateCalculationProperties(SpecificCalculationProperties calculationProperties)
        {
            this.calculationProperties = calculationProperties;
            int numberOfLinesInSpectrum = calculationProperties.NumberOfSamples;
            InspectraWindow windowType = calculationProperties.WindowType;
            bool normalized = calculationProperties.Normalized;
            int windowTypeAsInt = 0;
            switch (windowType)
            {
                case InspectraWindow.Rectangle: windowTypeAsInt = 0; break;
                case InspectraWindow.Bartlett:  windowTypeAsInt = 1; break;
                case InspectraWindow.Blackman:  windowTypeAsInt = 2; break;
                case InspectraWindow.Hamming:   windowTypeAsInt = 3; break;
                case InspectraWindow.Hanning:   windowTypeAsInt = 4; break;
                case InspectraWindow.BlackmanHarris:   windowTypeAsInt = 5; break;
                case InspectraWindow.Flattop:   windowTypeAsInt = 6; break;
            }
            
            if (calculationProperties.SpectrumCalculationProperties.IsCep)
            {
                // The cepstrum wrapper's hanning argument is true only for the PowerCepstrum
                // method.
                bool hanning = calculationProperties.SpectrumMethod == InspectraSpectrumMethod.PowerCepstrum;
                double faktor = calculationProperties.MultiplicationFactor;
                // The integration count is taken from the new properties; the field itself is
                // updated at the end of this method.
                double frequencyStep = FrequencyStepForIntegrationAndDifferentiation;
                int intdifffac = calculationProperties.SpectrumCalculationProperties.GetNumberOfTimesToIntegrateOrDifferentiate();
                
                if (cepstrumWrapper != null)
                {
                    cepstrumWrapper.ChangeSettings(hanning, numberOfLinesInSpectrum, windowTypeAsInt, intdifffac, frequencyStep, faktor);
                }
                else
                {
                    cepstrumWrapper = new ComplexManagedCepstrumWrapper(hanning, numberOfLinesInSpectrum, windowTypeAsInt, intdifffac, frequencyStep, faktor);
                }

                if (fftWrapper != null)
                {
                    fftWrapper.Free();
                    fftWrapper = null;
                }
            }
            else
            {
                if (fftWrapper != null)
                {
                    fftWrapper.ChangeSettings(normalized ? 1 : 0, windowTypeAsInt, 1, 0, numberOfLinesInSpectrum);
                }
                else
                {
                    fftWrapper = new ComplexManagedFFTWrapper(normalized ? 1 : 0, windowTypeAsInt, 1, 0, numberOfLinesInSpectrum);
                }

                if (cepstrumWrapper != null)
                {
                    cepstrumWrapper.Free();
                    cepstrumWrapper = null;
                }
            }
            // Below the memory threshold the work arrays are reallocated at the new size now.
            // Above it they are allocated per FFT and released afterwards.
            if (!GetSaveMemory())
                InitNormalArrays(true);
            numberOfTimesToIntegrateOrDifferentiate = calculationProperties.SpectrumCalculationProperties.GetNumberOfTimesToIntegrateOrDifferentiate();
        }
        #endregion

        #region Memory arrays
        private void DestroyNormalArrays()
        {
            rin = null;
            iin = null;
            rout = null;
            iout = null;
            fftArray = null;
        }

        /// <summary>
        /// Sizes each array at NumberOfSamples/2: 1024 samples gives 512 elements. With bReset
        /// every array is replaced; otherwise only arrays that are null are allocated, which is how
        /// FFTOnly restores arrays freed in save-memory mode.
        /// </summary>
        private void InitNormalArrays(bool bReset)
        {
            int nofElements = calculationProperties.NumberOfSamples / 2;
            if ((bReset) || (rin == null))
                rin = new double[nofElements];
            if ((bReset) || (iin == null))
                iin = new double[nofElements];
            if ((bReset) || (rout == null))
                rout = new double[nofElements];
            if ((bReset) || (iout == null))
                iout = new double[nofElements];
            if ((bReset) || (fftArray == null))
                fftArray = new double[nofElements];
        }
        #endregion

        #region Test memory usage
        /// <summary>
        /// Integer division makes the threshold exactly 20000 samples: 19999/2 = 9999 is below it,
        /// 20000/2 = 10000 reaches it.
        /// </summary>
        private bool GetSaveMemory()
        {
            return (calculationProperties.NumberOfSamples / 2 >= 10000);
        }
        #endregion

        #endregion

        #region AddIfNecessary
        /// <summary>
        /// Uses the full array length, so data must be non-null for this overload; the other
        /// overload tolerates null data.
        /// </summary>
        public List<InspectraSpectrumResult> AddDoubleAndCalculateIfNecessary(
            double[] data, long X, int deltaX, List<RetrievedIdsAndValues> idValues)
        {
            return AddDoubleAndCalculateIfNecessary(data, data.Length, X, deltaX, idValues);
        }

        /// <summary>
        /// X is the position of the first sample and deltaX the step per sample. Each idValues
        /// entry triggers one calculation when the running position equals its SyncStamp. Entries
        /// are consumed strictly in list order, so if an entry's stamp matches no position in this
        /// block, the entries after it are not reached either.
        /// </summary>
        public List<InspectraSpectrumResult> AddDoubleAndCalculateIfNecessary(
            double[] data, int dataLength, long X, int deltaX, List<RetrievedIdsAndValues> idValues)
        {
            List<InspectraSpectrumResult> inspectraSpectrumResults = new List<InspectraSpectrumResult>();
            // X, deltaX and 0 together with a single entry signal an interruption, and everything
            // is reset. If a spectrum existed before and values are not held, one bring-down
            // result is emitted and the block is skipped. Otherwise processing continues with the
            // block's data.
            if ((X == 0) && (deltaX == 0) && (idValues.Count == 1))
            {
                bool bPreviousCalcWasOK = (averagedFftResult != null);
                ResetInputAndOutput();
                if ((bPreviousCalcWasOK) && (!calculationsEnabledProperties.HoldValuesWhenDisabled))
                {
                    // A bump in the data has happened
                    // Bring the band results to a "clean" state again
                    long x = idValues[0].RealX;
                    long xStart = idValues[0].RealXStart;

                    // FillNormalInspectraCalculationResult sees the just-cleared average, so it
                    // nulls the arrays and resets both flags; the flags must therefore be set
                    // after it. If CreateResult returns another type, the cast gives null and an
                    // empty list is returned.
                    InspectraNormalSpectrumResult bumpResult = CreateResult() as InspectraNormalSpectrumResult;
                    if (bumpResult != null)
                    {
                        FillNormalInspectraCalculationResult(bumpResult, x, xStart);
                        bumpResult.IsABringDownResult = true;
                        bumpResult.CalculationsDisabled = true;
                        inspectraSpectrumResults.Add(bumpResult);
                    }
                    return inspectraSpectrumResults;
                }
            }

            // Created outside the lock, with the window length in effect when data first arrives.
            if (samplesBuffer == null)
            {
                samplesBuffer = new RingBuffer<double>(calculationProperties.NumberOfSamples);
            }

            if (doOnlineOneFFT && dataForOneFFTArrived)     // Do not add new data if one result is sufficient and already retrieved
                return inspectraSpectrumResults;
            
            lock (calculationsBusy)
            {
                int iIdIndex = 0;
                RetrievedIdsAndValues currentIdValue = idValues.Count > iIdIndex ? idValues[iIdIndex] : null;
                long curDataTrailX = X;

                for (int curDataTrailIndex = 0; curDataTrailIndex < dataLength; curDataTrailIndex++)
                {
                    // Null data feeds dataLength zeros. NaN and infinite samples are stored as 0
                    // so one bad value cannot turn the whole spectrum non-finite.
                    if (data == null)
                    {
                        samplesBuffer.Add(0);
                    }
                    else
                    {
                        double dval = data[curDataTrailIndex];
                        samplesBuffer.Add(DoubleEx.IsNaNOrInfinity(dval) ? 0 : dval);
                    }

                    if (currentIdValue != null)
                    {
                        // The comparison is exact equality on positions, so SyncStamp values must
                        // fall on the X + k·deltaX grid.
                        if (curDataTrailX == currentIdValue.SyncStamp)
                        {
                            // We reached an X value at which there are new values for ids!
                            InspectraSpectrumResult curResult = CalculateIfNeeded(currentIdValue);
                            if (curResult != null)
                            {
                                curResult.HelpSignalData = currentIdValue.HelpSignalData;
                                inspectraSpectrumResults.Add(curResult);
                                // Samples after this point in the block are not buffered, since no
                                // further result is wanted.
                                if (doOnlineOneFFT)                
                                {
                                    dataForOneFFTArrived = true;
                                    break;                              
                                }
                            }
                            // The entry advances whether or not a result was produced, for example
                            // while the averages are still filling.
                            iIdIndex++;
                            currentIdValue = idValues.Count > iIdIndex ? idValues[iIdIndex] : null;
                        }
                    }
                    curDataTrailX += deltaX;
                }
            }
            return inspectraSpectrumResults;
        }
        #endregion

        #region Calculate
        /// <summary>
        /// Always runs the full pipeline; it returns a result only once the FFT buffer reports
        /// full, and null before that. The speed is read before the transform because
        /// ConvertFFTResult's order-mode step and cut-off depend on it. Band bounds and limits are
        /// refreshed from the same entry before the band results use them.
        /// </summary>
        private InspectraSpectrumResult CalculateIfNeeded(RetrievedIdsAndValues idValues)
        {
            double[] input = new double[SamplesPerCalculation];
            for (int i = 0; i < SamplesPerCalculation; i++)
            {
                input[i] = samplesBuffer.Get(i);
            }

            CInputWithTimeParameters currentInputWithTimeParameters = GetCurrentInputWithTimeParameters(input);
            AddToInput(currentInputWithTimeParameters);

            RetrieveSpeedValue(idValues);
            double normalizationDivider;

            // The half-length transform is cut or zero-padded to NumberOfLines, and phases in
            // degrees are computed from the same truncated arrays.
            FFTResultWithPhase currentResult = CalculateResultWithPhase(LimitToNumberOfLines(CalculateFFT(input, PhaseNeeded, out normalizationDivider), calculationProperties.NumberOfLines));
            // Cepstrum output skips integration, weighting, squaring and the order cut-off.
            if (!(calculationProperties.SpectrumCalculationProperties.IsCep))
            {
                ConvertFFTResult(currentResult);    
            }
            fftResultsBuffer.Add(currentResult);
            
            FFTResultWithPhase localAveragedResult = CalculateAveragedResult();
            // While the averages are incomplete, localAveragedResult is null. With
            // HoldValuesWhenDisabled the previous average is kept; otherwise it is cleared.
            if (localAveragedResult != null || !calculationsEnabledProperties.HoldValuesWhenDisabled)
            {
                averagedFftResult = localAveragedResult;
            }
            
            RetrieveBandBounds(idValues);
            RetrieveMarkerFrequencies(idValues);
            RetrieveEventsLimitDeadBandTime(idValues);
            RetrieveReferenceValues(idValues);
            
            // The object was already stored in the input history by AddToInput, so setting the
            // speed here also updates that history entry.
            if (timeParameterProperties.SpeedSignalActive)
            {
                currentInputWithTimeParameters.SpeedSignalAverageActive = true;
                currentInputWithTimeParameters.SpeedSignalAverage = speedValue;
            }
            
            // Feature results are recomputed only when an average exists; otherwise they keep
            // their previous values.
            if (averagedFftResult != null)
            {
                bool bSquareNeeded_BandFFTResultIsPower = (InspectraSpectrumMethod.Power == calculationProperties.SpectrumMethod);
                CalculateBandsResults(idValues.RealX, normalizationDivider, bSquareNeeded_BandFFTResultIsPower);
                CalculateMarkersResults();
                CalculateCombinationResults(idValues);
            }

            InspectraSpectrumResult result = null;
            if (fftResultsBuffer.IsFull())
            {
                result = CreateResult();
                result.Counter = normalFFTCounter;
                FillNormalInspectraCalculationResult(result as InspectraNormalSpectrumResult, idValues.RealX, idValues.RealXStart);
                normalFFTCounter++;
            }
            // Reflects whether an average exists now, independent of whether a result object was
            // emitted.
            ResultAvailable = averagedFftResult != null;
            return result;
        }
        
        /// <summary>
        /// Virtual so derived calculators can emit another result type. The base fill logic handles
        /// only InspectraNormalSpectrumResult, via an as-cast.
        /// </summary>
        protected virtual InspectraSpectrumResult CreateResult()
        {
            return new InspectraNormalSpectrumResult(calculationProperties.NumberOfAveragesToUse);
        }
        #endregion

        #region FillDataStuff
        /// <summary>
        /// Clones every band, marker and combination result, so an emitted result is unaffected by
        /// later calculations, and also registers each clone under its number. With no average,
        /// only the flags and position are meaningful and the feature data is nulled.
        /// </summary>
        private void FillNormalInspectraCalculationResult(InspectraNormalSpectrumResult res, long xEnd, long xStart)
        {
            if (res == null)
                return;
            res.IsABringDownResult = false;
            res.CalculationsDisabled = false;
            res.X = xEnd;
            res.XStart = xStart;
            res.Signal = inputId;

            if (averagedFftResult == null)
            {
                res.NoResultAndNotHoldingValues = !calculationsEnabledProperties.HoldValuesWhenDisabled;
                res.FeatureResults.BandResults = null;
                res.FeatureResults.MarkerResults = null;
                res.FeatureResults.CombinationResults = null;
                res.ResultArray = null;
                res.InputData = null;
                res.SpeedValue = double.NaN;
                return;
            }

            res.NoResultAndNotHoldingValues = false;
            // Careful, copying all data to res
            List<BandResult> newBandResults = new List<BandResult>();
            foreach (InspectraBandResult br in bandResults)
            {
                BandResult bandRes = br.Clone();
                newBandResults.Add(bandRes);
                res.FeatureResults.BandNumberToBandResult.Add(br.BandNumber, bandRes);
            }
            List<MarkerResult> newMarkerResults = new List<MarkerResult>();
            foreach (MarkerResult mr in markerResults)
            {
                MarkerResult newMr = mr.Clone();
                newMarkerResults.Add(newMr);
                res.FeatureResults.MarkerNumberToMarkerResult.Add(mr.MarkerNumber, newMr);
            }
            List<CombinationResult> newCombinationResults = new List<CombinationResult>();
            foreach (CombinationResult cr in combinationResults)
            {
                CombinationResult newCr = cr.Clone();
                newCombinationResults.Add(newCr);
                res.FeatureResults.CombinationNumberToCombinationResult.Add(cr.CombinationNumber, newCr);
            }

            res.FeatureResults.MarkerResults = newMarkerResults;
            res.FeatureResults.BandResults = newBandResults;
            res.FeatureResults.CombinationResults = newCombinationResults;
            
            // The averaged array is assigned by reference; only the input history is copied,
            // through GetCurrentInputData.
            res.ResultArray = averagedFftResult.FFTValues;
            res.InputData = GetCurrentInputData();
            res.SpeedValue = speedValue;
        }
        #endregion

        #region CalculateFFT

        /// <summary>
        /// Works on a copy of the window, then hands it to the detrend and transform steps.
        /// </summary>
        private ComplexFFTResult CalculateFFT(double[] input, bool bPhaseNeeded, out double normalizationDivider)
        {
            bool bRemoveLinTrend = calculationProperties.RemoveLinearTrend;
            bool bSuppressDC = calculationProperties.SuppressDC;
            int pts = input.Length;
            double[] inputDbl = new double[pts];
            Array.Copy(input, inputDbl, pts);

            return MagnitudeFFT(calculationProperties.WindowType, bRemoveLinTrend, bSuppressDC, inputDbl, bPhaseNeeded, out normalizationDivider);
        }

        private ComplexFFTResult MagnitudeFFT(InspectraWindow window, bool removeLinTrend, bool suppressDC,
                                              double[] realInputArray, bool bPhaseNeeded, out double normalizationDivider)
        {
            float[] floatInputArray = RemoveDCOrTrend(realInputArray, removeLinTrend, suppressDC);
            return FFTOnly(floatInputArray, bPhaseNeeded, out normalizationDivider);
        }

        /// <summary>
        /// normalizationDivider stays −1 unless the FFT wrapper sets it; the cepstrum path never
        /// does. On an exception the result still refers to whatever the arrays hold. In
        /// save-memory mode the fields are nulled afterwards, but the returned result keeps its own
        /// references to the arrays.
        /// </summary>
        private ComplexFFTResult FFTOnly(float[] input, bool bPhaseNeeded, out double normalizationDivider)
        {
            normalizationDivider = -1.0d;
            InitNormalArrays(false);
            ComplexFFTResult result = new ComplexFFTResult();
            result.FFTValues = fftArray;
            if (bPhaseNeeded)
            {
                // Use rout and iout as real/imaginary parts for possible phase calculation
                result.RealFFTValues = rout;
                result.ImagFFTValues = iout;
            }

            try
            {
                if (fftWrapper != null)
                {
                    fftWrapper.CalculateFFT(input, rin, iin, rout, iout, fftArray, ref normalizationDivider);
                }
                else
                {
                    cepstrumWrapper.CalculateCepstrum(input, rin, iin, rout, iout, fftArray);
                }
            }
            catch (Exception e)
            {
                qualelia.Logging.garroVik.Log(e, "Exception in call to FFTOnly");
            }
            finally
            {
                if (GetSaveMemory())
                    DestroyNormalArrays();
            }
            return result;
        }

        /// <summary>
        /// Fits a least-squares line over the centred abscissa v = i − N/2 + 0.5: slope = Σv·c /
        /// Σv², and average is the line's value at index 0. Example: c = 1, 2, 3, 4 gives v = −1.5,
        /// −0.5, 0.5, 1.5, Σv² = 5, Σv·c = 5, slope 1, average 2.5 − 1.5 = 1, so every residual is
        /// 0. DC suppression then subtracts the mean of either the residuals or the raw samples.
        /// </summary>
        private static float[] RemoveDCOrTrend(double[] c, bool removeLinTrend, bool suppressDC)
        {
            int counter;
            int inputPoints;
            double xmean;
            double slope_den;
            double slope_num;
            double average;

            inputPoints = c.Length;
            float[] floatInputArray = new float[c.Length];

            // With neither option set, the samples are only narrowed to float for the native
            // wrapper.
            if (!removeLinTrend && !suppressDC)
            {
                for (counter = 0; counter < inputPoints; counter++)
                {
                    floatInputArray[counter] = (float) c[counter];
                }
                return floatInputArray;
            }
            xmean = 0.0;
            slope_den = 0.0;
            slope_num = 0.0;
            if (removeLinTrend)
            {
                for (counter = 0; counter < inputPoints; counter++)
                {
                    xmean = xmean + c[counter];
                }
                for (counter = 0; counter < inputPoints; counter++)
                {
                    double v = counter - inputPoints / 2 + 0.5;
                    slope_den = slope_den + v * v;
                    slope_num = slope_num + v * c[counter];
                }
                slope_num = slope_num / slope_den;
                average = xmean / inputPoints - slope_num * (inputPoints - 1) / 2;
                for (counter = 0; counter < inputPoints; counter++)
                {
                    floatInputArray[counter] = (float) (c[counter] - (average + slope_num * counter));
                }
            }
            if (suppressDC)
            {
                double mean = 0;
                if (removeLinTrend)
                {
                    for (counter = 0; counter < inputPoints; counter++)
                    {
                        mean += floatInputArray[counter];
                    }
                }
                else
                {
                    for (counter = 0; counter < inputPoints; counter++)
                    {
                        mean += c[counter];
                    }
                }
                double realMean = mean / inputPoints;
                if (removeLinTrend)
                {
                    for (counter = 0; counter < inputPoints; counter++)
                    {
                        floatInputArray[counter] = (float) (floatInputArray[counter] - realMean);
                    }
                }
                else
                {
                    for (counter = 0; counter < inputPoints; counter++)
                    {
                        floatInputArray[counter] = (float) (c[counter] - realMean);
                    }
                }
            }
            return floatInputArray;
        }

        /// <summary>
        /// Cuts or pads the magnitude and any real/imaginary arrays to the same length, so phase
        /// and magnitude lines stay aligned.
        /// </summary>
        private static ComplexFFTResult LimitToNumberOfLines(ComplexFFTResult input, int numberOfLines)
        {
            ComplexFFTResult newResult = new ComplexFFTResult();

            newResult.FFTValues = LimitToNumberOfLines(input.FFTValues, numberOfLines);
            if (input.ImagFFTValues != null)
                newResult.ImagFFTValues = LimitToNumberOfLines(input.ImagFFTValues, numberOfLines);
            if (input.RealFFTValues != null)
                newResult.RealFFTValues = LimitToNumberOfLines(input.RealFFTValues, numberOfLines);

            return newResult;
        }

        private static double[] LimitToNumberOfLines(double[] input, int numberOfLines)
        {
            double[] newResult = new double[numberOfLines];
            for (int i = 0; i < input.Length && i < numberOfLines; i++)
            {
                newResult[i] = input[i];
            }
            return newResult;
        }

        /// <summary>
        /// Phase is Atan2 in degrees, in the range −180 to 180. It is computed only when both part
        /// arrays exist, that is when PhaseNeeded was true.
        /// </summary>
        private static FFTResultWithPhase CalculateResultWithPhase(ComplexFFTResult r)
        {
            FFTResultWithPhase result = new FFTResultWithPhase();
            result.FFTValues = r.FFTValues;
            if (r.ImagFFTValues != null && r.RealFFTValues != null)
            {
                int lim = Math.Min(r.ImagFFTValues.Length, r.RealFFTValues.Length);
                result.PhaseValues = new double[lim];
                for (int i = 0; i < lim; i++)
                {
                    result.PhaseValues[i] = Math.Atan2(r.ImagFFTValues[i], r.RealFFTValues[i])*(180/Math.PI);
                }
            }
            return result;
        }
        #endregion

        #region ConvertFFTResult()
        /// <summary>
        /// Applies the steps in a fixed order: integrate or differentiate (a count of 0 takes the
        /// integrate branch), spectrum weighting in frequency mode only, squaring for the Power
        /// method, then in order mode clearing the lines beyond the Nyquist limit.
        /// </summary>
        private void ConvertFFTResult(FFTResultWithPhase input)
        {
            if (input == null)
                throw new Exception("Input to convert is null");
            double frequencyStep = FrequencyStepForIntegrationAndDifferentiation;
            double multiplicationFactor = calculationProperties.MultiplicationFactor;
            if (numberOfTimesToIntegrateOrDifferentiate >= 0)
            {
                EasyCalculations.IntegrateInSpectrum(input, frequencyStep, numberOfTimesToIntegrateOrDifferentiate,
                                                     multiplicationFactor);
            }
            else
            {
                EasyCalculations.DifferentiateInSpectrum(input, frequencyStep, -numberOfTimesToIntegrateOrDifferentiate,
                                                         multiplicationFactor);
            }
            if (!OrderEnable)
            {
                EasyCalculations.ApplySpectrumWeights(input.FFTValues, frequencyStep,
                                                      calculationProperties.SpectrumCalculationProperties.
                                                          SpectrumWeighting);
            }
            if (calculationProperties.SpectrumMethod == InspectraSpectrumMethod.Power)
            {
                EasyCalculations.Square(input.FFTValues);
            }

            if (OrderEnable && SpeedValueInHz > 0) // No activity if speed = 0
            {
                double tvalue = inputTimebase/1e7;
                int firstLine = (int) Math.Ceiling((1/tvalue)/(2*SpeedValueInHz)/FrequencyStep);
                if (firstLine < input.FFTValues.Length)
                    Array.Clear(input.FFTValues, firstLine, input.FFTValues.Length - firstLine);
                if ((input.PhaseValues != null) && (firstLine < input.PhaseValues.Length))
                    Array.Clear(input.PhaseValues, firstLine, input.PhaseValues.Length - firstLine);
            }
        }
        #endregion

        #region CalculateAveragedResult()
        /// <summary>
        /// Returns null while nothing is buffered or while any of the averaged slots is still
        /// empty. With 0 or 1 averages it returns the buffer's first entry unchanged. Magnitudes
        /// are averaged with the configured type; phases are averaged only when PhaseNeeded.
        /// </summary>
        private FFTResultWithPhase CalculateAveragedResult()
        {
            FFTResultWithPhase r = fftResultsBuffer.Get(0);
            if (r == null)
                return null;
            FFTResultWithPhase averaged;
            InspectraAveragingType type = calculationProperties.AveragingType;
            int averages = calculationProperties.NumberOfAveragesToUse;
            if (averages == 0 || averages == 1)
            {
                averaged = r;
            }
            else
            {
                bool isFull = fftResultsBuffer.IsFull();	// If having real averages set, in the beginning you will not do an average. After that the round robin buffer keeps track of # of averages and only creates averaged values if that # of averages has been built
                if (isFull)
                {
                    for (int i = 0; i < averages; ++i)
                    {
                        if (fftResultsBuffer.Get(i) == null)
                        {
                            isFull = false;
                            break;
                        }
                    }
                }
                if (isFull)
                {
                    double[][] allFFTValues = new double[averages][];
                    for (int i = 0; i < averages; ++i)
                    {
                        allFFTValues[i] = fftResultsBuffer.Get(i)?.FFTValues;
                    }
                    averaged = new FFTResultWithPhase();
                    averaged.FFTValues = EasyCalculations.GetAverage(allFFTValues, type);

                    if (PhaseNeeded)
                    {
                        double[][] allPhaseValues = new double[averages][];
                        for (int i = 0; i < averages; ++i)
                        {
                            allPhaseValues[i] = fftResultsBuffer.Get(i)?.PhaseValues;
                        }
                        // Phase averages cannot be "peak" or "minimum type
                        if (type == InspectraAveragingType.Minimum || type == InspectraAveragingType.Peak)
                        {
                            averaged.PhaseValues = EasyCalculations.GetAverage(allPhaseValues,
                                                                               InspectraAveragingType.Linear);
                        }
                        else
                        {
                            averaged.PhaseValues = EasyCalculations.GetAverage(allPhaseValues, type);
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
            return averaged;
        }
        #endregion

        #region CalculateBands
        /// <summary>
        /// Processes each band with its definition by index. The peak is computed when any function
        /// needs it, including RMS under DominantRMS, which derives RMS from the peak.
        /// integrDiffFactor is doubled for the Power method, so 1 becomes 2. A GetPeak failure is
        /// logged and yields NaN for peak, frequency and phase. Digital events are evaluated last,
        /// from the new analog values.
        /// </summary>
        private void CalculateBandsResults(long realX, double normalizationDivider, bool fftIsSquared)
        {
            for (int number = 0; number < bandResults.Count; ++number)
            {
                // Band results and definitions are paired by index; the BandDefinitions setter
                // rebuilds bandResults to keep this pairing.
                BandDefinition bandDef = bandDefinitions[number];
                InspectraBandResult bandRes = bandResults[number];

                double peak = 0;
                bool bSquareNeeded = InspectraSpectrumMethod.Power == calculationProperties.SpectrumMethod;
                int integrDiffFactor = bandDef.IntegrDiffFactor * (bSquareNeeded ? 2 : 1);
                if (   bandDef.HasFunction(InspectraAnalogSignalFunction.Peak) 
                    || bandDef.HasFunction(InspectraAnalogSignalFunction.PeakFrequency)
                    || bandDef.HasFunction(InspectraAnalogSignalFunction.PeakPhaseFreq) 
                    || bandDef.HasFunction(InspectraAnalogSignalFunction.CrestFreq)
                    || (bandDef.HasFunction(InspectraAnalogSignalFunction.RMSFreq) && calculationProperties.RMSMethod == InspectraRMSMethod.DominantRMS)
                   )
                {
                    double peakFreq, peakPhase;
                    try
                    {
                        EasyCalculations.GetPeak(averagedFftResult.FFTValues, averagedFftResult.PhaseValues, bandRes.Lower, bandRes.Upper, FrequencyStep, integrDiffFactor, out peak, out peakFreq, out peakPhase);
                    }
                    catch (Exception e)
                    {
                        qualelia.Logging.garroVik.DebugFormat($"Unexpected error getting peak information (parameters: values length: {averagedFftResult.FFTValues.Length} | " +
                                                        $"phases length {averagedFftResult.PhaseValues?.Length} | band {bandRes.Lower} - {bandRes.Upper} | frequency step {FrequencyStep} | " +
                                                        $"integration factor {integrDiffFactor}): {e.Message}");
                        peak = double.NaN;
                        peakFreq = double.NaN;
                        peakPhase = double.NaN;
                    }

                    if (bandDef.HasFunction(InspectraAnalogSignalFunction.Peak))
                        bandRes.Peak = peak;
                    if (bandDef.HasFunction(InspectraAnalogSignalFunction.PeakFrequency))
                        bandRes.PeakFreq = peakFreq;
                    if (bandDef.HasFunction(InspectraAnalogSignalFunction.PeakPhaseFreq))
                        bandRes.PeakPhase = peakPhase;
                }
                
                double squaredRMS = 0;
                
                // Whether FFT of band result (averagedFftResult.FFTValues) is power, not to be confused with InspectraSpectrumMethod.Power or InspectraSpectrumMethod.PowerCepstrum
                bool bFFTValuesArePower = InspectraSpectrumMethod.Power == calculationProperties.SpectrumMethod;
                if (bandDef.HasFunction(InspectraAnalogSignalFunction.RMSFreq))
                {
                    squaredRMS = CalculateRMS(averagedFftResult.FFTValues, calculationProperties.RMSMethod, bandRes,
                        bFFTValuesArePower, normalizationDivider, peak, integrDiffFactor);
                    bandRes.RMS = squaredRMS;
                }

                // Crest reuses the RMS computed above only when that RMS used the Mathematical
                // method; otherwise a Mathematical RMS is computed just for the crest.
                if (bandDef.HasFunction(InspectraAnalogSignalFunction.CrestFreq))
                {
                    double RMS;
                    if (bandDef.HasFunction(InspectraAnalogSignalFunction.RMSFreq) && calculationProperties.RMSMethod == InspectraRMSMethod.Mathematical)
                        RMS = squaredRMS;
                    else
                        RMS = CalculateRMS(averagedFftResult.FFTValues, InspectraRMSMethod.Mathematical, bandRes, bFFTValuesArePower, normalizationDivider, peak, integrDiffFactor);
                    bandRes.Crest = EasyCalculations.GetCrest(peak, RMS);
                }

                CalculateDigitalResults(realX, bandRes, bandDef);

            }
        }

        /// <summary>
        /// Each marker value is read from the averaged spectrum at the marker frequency set by
        /// RetrieveMarkerFrequencies, using FrequencyStep to locate the line.
        /// </summary>
        private void CalculateMarkersResults()
        {
            for (int number = 0; number < markerResults.Count; ++number)
            {
                MarkerResult markerRes = markerResults[number];

                markerRes.Value = EasyCalculations.GetRobustYValue(averagedFftResult.FFTValues, markerRes.Freq, FrequencyStep);
            }
        }

        /// <summary>
        /// The external calculator runs first and may call this instance's getters. Limit events
        /// are then evaluated on each combination's value, paired with combinationDefinitions by
        /// index.
        /// </summary>
        private void CalculateCombinationResults(RetrievedIdsAndValues idValues)
        {
            if (combinationCalculator != null)
                combinationCalculator.CalculateCombinationResults(combinationResults, this, idValues);
            for (int number = 0; number < combinationResults.Count; ++number)
            {
                CalculateDigitalResults(idValues.RealX, combinationResults[number], combinationDefinitions[number]);
            }
        }

        /// <summary>
        /// Mathematical and TrueRMS integrate over the band. Any other method, DominantRMS
        /// included, derives the value from the peak alone, using the normalization divider the FFT
        /// reported.
        /// </summary>
        private double CalculateRMS(double[] averagedFftResult, InspectraRMSMethod rmsMethod, InspectraBandResult bandRes, bool averagedFftResultIsPower, double normalizationDivider, double peak, int integrDiffFactor)
        {
            double squaredRms;
            switch (rmsMethod)
            {
                case InspectraRMSMethod.Mathematical:
                    EasyCalculations.GetRMS(averagedFftResult, bandRes.Lower, bandRes.Upper, FrequencyStep, integrDiffFactor, out squaredRms);
                    break;
                case InspectraRMSMethod.TrueRMS:
                    EasyCalculations.GetRMSVibrationOverall(averagedFftResult, bandRes.Lower, bandRes.Upper, FrequencyStep, averagedFftResultIsPower, calculationProperties.Normalized, normalizationDivider, calculationProperties.WindowType, integrDiffFactor, out squaredRms);
                    break;
                default:
                    EasyCalculations.GetRMSDominantPeak(peak, averagedFftResultIsPower, normalizationDivider, out squaredRms);
                    break;
            }
            return squaredRms;
        }

        /// <summary>
        /// Events are paired with bandDef.Events by index. Only Peak and RMS are monitored. For any
        /// other choice the value stays double.MinValue, which never exceeds a high limit and
        /// always counts as below a low limit.
        /// </summary>
        private static void CalculateDigitalResults(long realX, InspectraBandResult bandResult, BandDefinition bandDef)
        {
            for (int number = 0; number < bandResult.EventResults.Count; ++number)
            {
                EventResult eventRes = bandResult.EventResults[number];

                EventDefinition eventDef = bandDef.Events[number];
                bool oldDigitalValue = eventRes.Value;
                long oldAboveLimitX = eventRes.AboveLimitX;
                double analogValue = double.MinValue;
                if (eventDef.ToMonitor == InspectraToMonitor.Peak)
                {
                    analogValue = bandResult.Peak;
                }
                else if (eventDef.ToMonitor == InspectraToMonitor.RMS)
                    analogValue = bandResult.RMS;
                // Time is converted before the comparison with X values, fraction included (1.7
                // becomes 17000).
                long time = (long)(eventRes.Time * 10000);
                CalculateDigitalValue(realX, analogValue, oldDigitalValue, oldAboveLimitX, time, eventRes.DeadBand, eventRes.Limit, eventDef.EventType == BandEventType.LOW, out var newDigVal, out var newAboveLimitX);
                eventRes.Value = newDigVal;
                eventRes.AboveLimitX = newAboveLimitX;
            }
        }

        /// <summary>
        /// Same event evaluation as for bands, but every event monitors the combination's single
        /// value.
        /// </summary>
        private static void CalculateDigitalResults(long realX, CombinationResult cr, CombinationDefinition cd)
        {
            for (int number = 0; number < cr.EventResults.Count; ++number)
            {
                EventResult eventRes = cr.EventResults[number];

                EventDefinition eventDef = cd.Events[number];
                bool oldDigitalValue = eventRes.Value;
                long oldAboveLimitX = eventRes.AboveLimitX;
                double analogValue = cr.Value;
                long time = (long)(eventRes.Time * 10000);
                CalculateDigitalValue(realX, analogValue, oldDigitalValue, oldAboveLimitX, time, eventRes.DeadBand, eventRes.Limit, eventDef.EventType == BandEventType.LOW, out var newDigVal, out var newAboveLimitX);
                eventRes.Value = newDigVal;
                eventRes.AboveLimitX = newAboveLimitX;
            }
        }

        /// <summary>
        /// A three-state machine. Idle (AboveLimitX −1) moves to pending when the limit is crossed.
        /// Pending becomes active once time has elapsed since the crossing, and active releases
        /// only past the dead band. Example, high limit 10, time 5000, dead band 2: a value of 12
        /// at X 1000 gives pending; 11 at X 4000 stays false; 11 at X 6000 turns true; true then
        /// holds while the value exceeds 8. For a low limit the hold condition becomes value &lt;
        /// limit + deadBand. NaN fails every comparison and resets the state.
        /// </summary>
        private static void CalculateDigitalValue(long currentX, double analogValue, bool oldDigitalValue, long oldAboveLimitX, long time, double deadBand, double limit, bool bLowerLimit, out bool newDigitalValue,
            out long newAboveLimitX)
        {
            int sign = bLowerLimit ? -1 : 1; // Lower limit => -x > -y <=> x < y
            if (oldAboveLimitX >= 0 && oldDigitalValue == false)
            {
                if (sign * analogValue > sign * limit) // Change the sign rather than the inequality
                {
                    newAboveLimitX = oldAboveLimitX;
                    if (oldAboveLimitX + time <= currentX)
                    {
                        newDigitalValue = true;
                    }
                    else
                    {
                        newDigitalValue = false;
                    }
                }
                else
                {
                    newAboveLimitX = -1;
                    newDigitalValue = false;
                }
            }
            else if (oldAboveLimitX >= 0 && oldDigitalValue)
            {
                if (sign * analogValue > sign * (limit - sign * deadBand))
                {
                    newAboveLimitX = oldAboveLimitX;
                    newDigitalValue = true;
                }
                else
                {
                    newAboveLimitX = -1;
                    newDigitalValue = false;
                }
            }
            else
            {
                if (sign * analogValue > sign * limit)
                {
                    newAboveLimitX = currentX;
                    // With no delay, the event fires on the same calculation that first crosses
                    // the limit.
                    newDigitalValue = (time == 0);
                }
                else
                {
                    newAboveLimitX = -1;
                    newDigitalValue = false;
                }
            }
        }
        #endregion

        #region RetrieveIdValues
        /// <summary>
        /// Dynamic centres and widths are read from the entry by id, which must be present: unlike
        /// the teach references there is no TryGetValue fallback. Negative values are clamped to 0
        /// before being stored.
        /// </summary>
        private void RetrieveBandBounds(RetrievedIdsAndValues idValues)
        {
            for (int i = 0; i < bandDefinitions.Count; ++i)
            {
                double center;
                if (!bandDefinitions[i].CenterFreq.IsStatic())
                {
                    center = idValues.IdsToValues[bandDefinitions[i].CenterFreq.IdAsString];
                }
                else
                {
                    center = bandDefinitions[i].CenterFreq.StaticValue.NumericValue;
                }
                double delta;
                if (!bandDefinitions[i].DeltaFreq.IsStatic())
                {
                    delta = idValues.IdsToValues[bandDefinitions[i].DeltaFreq.IdAsString];
                }
                else
                {
                    delta = bandDefinitions[i].DeltaFreq.StaticValue.NumericValue;
                }

                bandResults[i].SetCenter(Math.Max(center, 0));
                bandResults[i].SetDelta(Math.Max(delta, 0));
            }
        }
        
        /// <summary>
        /// Static or per-entry marker frequencies are stored as they are, without clamping.
        /// </summary>
        private void RetrieveMarkerFrequencies(RetrievedIdsAndValues idValues)
        {
            for (int i = 0; i < markerDefinitions.Count; ++i)
            {
                double center;
                if (!markerDefinitions[i].CenterFreq.IsStatic())
                {
                    center = idValues.IdsToValues[markerDefinitions[i].CenterFreq.IdAsString];
                }
                else
                {
                    center = markerDefinitions[i].CenterFreq.StaticValue.NumericValue;
                }

                markerResults[i].Freq = center;
            }
        }

        /// <summary>
        /// Reference values are optional. A missing id keeps the previous reference, and bands that
        /// are not teach bands are skipped.
        /// </summary>
        private void RetrieveReferenceValues(RetrievedIdsAndValues idValues)
        {
            for (int i = 0; i < bandDefinitions.Count; ++i)
            {
                BandDefinition bd = bandDefinitions[i];
                ITeachBandresult teachBandResult = bandResults[i] as ITeachBandresult;
                if (teachBandResult != null)
                {
                    double value;
                    string id = InspectraSpectrumTeachProfile.GetTeachReferencePlaceholder_Avg(bd.BandNumber);
                    if (idValues.IdsToValues.TryGetValue(id, out value))
                    {
                        teachBandResult.ReferenceAvg = value;
                    }
                    id = InspectraSpectrumTeachProfile.GetTeachReferencePlaceholder_Lower(bd.BandNumber);
                    if (idValues.IdsToValues.TryGetValue(id, out value))
                    {
                        teachBandResult.ReferenceMin = value;
                    }
                    id = InspectraSpectrumTeachProfile.GetTeachReferencePlaceholder_Upper(bd.BandNumber);
                    if (idValues.IdsToValues.TryGetValue(id, out value))
                    {
                        teachBandResult.ReferenceMax = value;
                    }
                }
            }
        }
        /// <summary>
        /// Event results are found by event number here, unlike the index pairing used in
        /// CalculateDigitalResults. Limit, delay and dead band are refreshed on every calculation,
        /// so dynamic ids can change them between windows.
        /// </summary>
        private void RetrieveEventsLimitDeadBandTime(RetrievedIdsAndValues idValues)
        {
            for (int i = 0; i < bandDefinitions.Count; ++i)
            {
                BandDefinition bd = bandDefinitions[i];
                BandResult br = bandResults[i];
                for (int j = 0; j < bd.Events.Count; ++j)
                {
                    EventDefinition ed = bd.Events[j];
                    EventResult er = br.GetEventResult(ed.EventNumber);
                    double limit;
                    double time;
                    double deadBand;
                    GetLimitTimeDeadBand(ed, idValues, out limit, out time, out deadBand);
                    er.Time = time;
                    er.Limit = limit;
                    er.DeadBand = deadBand;
                }
            }

            for (int i = 0; i < combinationDefinitions.Count; ++i)
            {
                CombinationDefinition cd = combinationDefinitions[i];
                CombinationResult cr = combinationResults[i];
                for (int j = 0; j < cd.Events.Count; ++j)
                {
                    EventDefinition ed = cd.Events[j];
                    EventResult er = cr.GetEventResult(ed.EventNumber);
                    double limit;
                    double time;
                    double deadBand;
                    GetLimitTimeDeadBand(ed, idValues, out limit, out time, out deadBand);
                    er.Time = time;
                    er.Limit = limit;
                    er.DeadBand = deadBand;
                }
            }

        }

        /// <summary>
        /// Each of the three values is either static or read by id from the entry; a dynamic id
        /// must be present in IdsToValues.
        /// </summary>
        private static void GetLimitTimeDeadBand(EventDefinition ed, RetrievedIdsAndValues idValues, out double limit, out double time, out double deadBand)
        {
            if (!ed.Limit.IsStatic())
            {
                limit = idValues.IdsToValues[ed.Limit.IdAsString];
            }
            else
            {
                limit = ed.Limit.StaticValue.NumericValue;
            }
            if (!ed.Time.IsStatic())
            {
                time = (idValues.IdsToValues[ed.Time.IdAsString]);
            }
            else
            {
                time = ed.Time.StaticValue.NumericValue;
            }
            if (!ed.DeadBand.IsStatic())
            {
                deadBand = idValues.IdsToValues[ed.DeadBand.IdAsString];
            }
            else
            {
                deadBand = ed.DeadBand.StaticValue.NumericValue;
            }
        }

        /// <summary>
        /// Without a speed id the value is left as it is, NaN after construction. When the id is
        /// configured but absent, speed becomes 0, which also disables the order-mode cut-off in
        /// ConvertFFTResult.
        /// </summary>
        private void RetrieveSpeedValue(RetrievedIdsAndValues idValues)
        {
            if (string.IsNullOrEmpty(speedExpressionId))
                return;

            if (!idValues.IdsToValues.TryGetValue(speedExpressionId, out speedValue))
                speedValue = 0.0f;                       // Zero when value missing (same as analyser display)
        }
        #endregion

        #region Get config/result values from idValues
        /// <summary>
        /// Returns 0 for null ids or an unknown band number, and otherwise the first band with that
        /// number. The value comes from the ids or the static definition, not from the clamped band
        /// result.
        /// </summary>
        public double GetBandCenter(RetrievedIdsAndValues idValues, int bandNr)
        {
            if (idValues == null)
                return 0;
            var bandDef = bandDefinitions.Find(x => x.BandNumber == bandNr);
            if (bandDef == null)
                return 0;
            double center;
            if (!bandDef.CenterFreq.IsStatic())
            {
                center = idValues.IdsToValues[bandDef.CenterFreq.IdAsString];
            }
            else
            {
                center = bandDef.CenterFreq.StaticValue.NumericValue;
            }
            return center;
        }
        
        /// <summary>
        /// Same lookup as GetBandCenter, but for the band width definition.
        /// </summary>
        public double GetBandDelta(RetrievedIdsAndValues idValues, int bandNr)
        {
            if (idValues == null)
                return 0;
            var bandDef = bandDefinitions.Find(x => x.BandNumber == bandNr);
            if (bandDef == null)
                return 0;
            double center;
            if (!bandDef.DeltaFreq.IsStatic())
            {
                center = idValues.IdsToValues[bandDef.DeltaFreq.IdAsString];
            }
            else
            {
                center = bandDef.DeltaFreq.StaticValue.NumericValue;
            }
            return center;
        }

        /// <summary>
        /// idValues is only checked for null. The value is the band result from the most recent
        /// calculation, or 0 when the band does not compute a peak.
        /// </summary>
        public double GetBandPeak(RetrievedIdsAndValues idValues, int bandNr)
        {
            if (idValues == null)
                return 0;
            var band = bandResults.Find(x => x.BandNumber == bandNr);
            if (band == null)
                return 0;
            if (!band.PeakActive)
                return 0;
            return band.Peak;
        }

        public double GetBandRMS(RetrievedIdsAndValues idValues, int bandNr)
        {
            if (idValues == null)
                return 0;
            var band = bandResults.Find(x => x.BandNumber == bandNr);
            if (band == null)
                return 0;
            if (!band.RMSActive)
                return 0;
            return band.RMS;
        }

        public double GetBandPeakFrequency(RetrievedIdsAndValues idValues, int bandNr)
        {
            if (idValues == null)
                return 0;
            var band = bandResults.Find(x => x.BandNumber == bandNr);
            if (band == null)
                return 0;
            if (!band.PeakFreqActive)
                return 0;
            return band.PeakFreq;
        }

        public double GetBandPeakPhase(RetrievedIdsAndValues idValues, int bandNr)
        {
            if (idValues == null)
                return 0;
            var band = bandResults.Find(x => x.BandNumber == bandNr);
            if (band == null)
                return 0;
            if (!band.PeakPhaseActive)
                return 0;
            return band.PeakPhase;
        }

        public double GetBandCrest(RetrievedIdsAndValues idValues, int bandNr)
        {
            if (idValues == null)
                return 0;
            var band = bandResults.Find(x => x.BandNumber == bandNr);
            if (band == null)
                return 0;
            if (!band.CrestActive)
                return 0;
            return band.Crest;
        }

        /// <summary>
        /// Returns 0 for null ids or an unknown marker, and otherwise the configured frequency
        /// rather than the measured marker value.
        /// </summary>
        public double GetMarkerCenter(RetrievedIdsAndValues idValues, int markerNr)
        {
            if (idValues == null)
                return 0;
            var m = markerDefinitions.Find(x => x.MarkerNumber == markerNr);
            if (m == null)
                return 0;
            double center;
            if (!m.CenterFreq.IsStatic())
            {
                center = idValues.IdsToValues[m.CenterFreq.IdAsString];
            }
            else
            {
                center = m.CenterFreq.StaticValue.NumericValue;
            }
            return center;
        }

        #region Special exports to files
        /// <summary>
        /// Returns the raw configured value, not converted to Hz, and 0 when no speed id is
        /// configured.
        /// </summary>
        public double GetSpeedValue(RetrievedIdsAndValues idValues)
        {
            if (!string.IsNullOrEmpty(speedExpressionId))
            {
                return idValues.IdsToValues[speedExpressionId];
            }
            return 0;
        }

        #region Calculations special exports
        /// <summary>
        /// With CalculationsEnabled set to ALWAYS there is no enabling signal, and 0 is returned.
        /// Otherwise the value of the enabling id is read from the entry.
        /// </summary>
        public double GetCalculationsSpecialIntegral(RetrievedIdsAndValues idValues)
        {
            if (calculationsEnabledProperties.CalculationsEnabled == CalculationsEnabled.ALWAYS)
            {
                return 0;
            }
            return idValues.IdsToValues[calculationsEnabledProperties.Id];
        }

        /// <summary>
        /// Anything at or above 0.5 counts as true: 0.49 gives false, 0.5 gives true.
        /// </summary>
        public static bool ConvertToBool(double d)
        {
            return d >= 0.5; // Same as in analyzer
        }
        #endregion
        #endregion

        #endregion
    }
}
