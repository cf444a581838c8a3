using System;

namespace cytaRio.Shared.Inspectra 
{
    /// <summary>
    /// This class contains the input and time related parameters of a band.
    /// 
    /// Band calculations are ordered as follows and each phase is using parameters calculated previously
    ///     1.  Ranges from the analog trigger, speed and input values are retrieved
    /// 
    ///     2.  The speed property values are calculated using the speed signal and speed parameters
    ///         When no speed signal parameters are defined, the speed property values contain zeros
    ///
    ///     3.  Inspectra Spectrum parameters are calculated using the input signal values as input. 
    ///         Order definition properties may have a reference to the speed property of the current 
    ///         band of ultrasound spectrum band. 
    /// 
    ///     4.  Inspectra Time parameters are calculated the input signal values and order conversion
    ///         of the spectrum calculations. Additionally event, marker and combination results are
    ///         calculated in this step.
    ///         Also the statistics measurements are calculated as they are also related with the input signal.
    /// 
    ///     5.  Custom Values can be updated using the results of steps 2, 3 and 4.
    /// </summary>
    [Serializable]
    public class CInputWithTimeParameters
    {
        /// <summary>
        /// Each statistic comes with an Active flag that tells whether the statistic was calculated
        /// for this interval.
        /// </summary>
        private double speedSignalAverage;
        private double inputSignalMinimum;
        private double inputSignalMaximum;
        private double inputSignalRMS;
        private double inputSignalAverage;
        private double inputSignalCrest;
        private double inputSignalPeakToPeak;
        private bool speedSignalAverageActive;
        private bool inputSignalMinimumActive;
        private bool inputSignalMaximumActive;
        private bool inputSignalRMSActive;
        private bool inputSignalAverageActive;
        private bool inputSignalCrestActive;
        private bool inputSignalPeakToPeakActive;
        
        
        /// <summary>
        /// The caller's array is stored by reference and not copied.
        /// </summary>
        private double[] input;

        public double SpeedSignalAverage
        {
            get { return speedSignalAverage; }
            set { speedSignalAverage = value; }
        }

        /// <summary>
        /// Smallest sample in the interval
        /// </summary>
        public double InputSignalMinimum
        {
            get { return inputSignalMinimum; }
            set { inputSignalMinimum = value; }
        }


        /// <summary>
        /// Largest sample in the interval
        /// </summary>
        public double InputSignalMaximum
        {
            get { return inputSignalMaximum; }
            set { inputSignalMaximum = value; }
        }

        /// <summary>
        /// RMS of the signal
        /// </summary>
        public double InputSignalRMS
        {
            get { return inputSignalRMS; }
            set { inputSignalRMS = value; }
        }

        /// <summary>
        /// Average value of the samples
        /// </summary>
        public double InputSignalAverage
        {
            get { return inputSignalAverage; }
            set { inputSignalAverage = value; }
        }

        /// <summary>
        /// The crest value is max( |inputsignalmin|, |inputsignalmax| ) / rms
        /// </summary>
        public double InputSignalCrest
        {
            // Example: min -3, max 2, RMS 1.5 gives a crest of max(3, 2) / 1.5 = 2.
            get { return inputSignalCrest; }
            set { inputSignalCrest = value; }
        }

        /// <summary>
        /// inputsignalmax - inputsignalmin
        /// </summary>
        public double InputSignalPeakToPeak
        {
            // Example: max 2 and min -3 give a peak to peak of 5.
            get { return inputSignalPeakToPeak; }
            set { inputSignalPeakToPeak = value; }
        }

        /// <summary>
        /// The values of the sampled input signal
        /// </summary>
        public double[] Input
        {
            get { return input; }
            set { input = value; }
        }

        public bool SpeedSignalAverageActive
        {
            get { return speedSignalAverageActive; }
            set { speedSignalAverageActive = value; }
        }

        public bool InputSignalMinimumActive
        {
            get { return inputSignalMinimumActive; }
            set { inputSignalMinimumActive = value; }
        }

        public bool InputSignalMaximumActive
        {
            get { return inputSignalMaximumActive; }
            set { inputSignalMaximumActive = value; }
        }

        public bool InputSignalRMSActive
        {
            get { return inputSignalRMSActive; }
            set { inputSignalRMSActive = value; }
        }

        public bool InputSignalAverageActive
        {
            get { return inputSignalAverageActive; }
            set { inputSignalAverageActive = value; }
        }

        public bool InputSignalCrestActive
        {
            get { return inputSignalCrestActive; }
            set { inputSignalCrestActive = value; }
        }

        public bool InputSignalPeakToPeakActive
        {
            get { return inputSignalPeakToPeakActive; }
            set { inputSignalPeakToPeakActive = value; }
        }
    }
}
