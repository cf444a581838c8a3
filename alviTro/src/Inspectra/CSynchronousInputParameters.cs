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
    public class CSynchronousInputParameters
    {
        /// <summary>
        /// Each statistic has an Enabled flag of the same name that tells whether the statistic is
        /// filled in. Unlike CInputWithTimeParameters, this class also carries skewness and
        /// kurtosis.
        /// </summary>
        public double Minimum;
        public double Maximum;
        public double PeakToPeak;
        public double Crest;
        public double Rms;
        public double Average;
        public double Skewness;
        public double Kurtosis;
        public bool MinimumEnabled;
        public bool MaximumEnabled;
        public bool PeakToPeakEnabled;
        public bool CrestEnabled;
        public bool RmsEnabled;
        public bool AverageEnabled;
        public bool SkewnessEnabled;
        public bool KurtosisEnabled;
    }
}
