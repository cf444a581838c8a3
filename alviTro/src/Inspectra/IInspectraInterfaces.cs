using System.Collections.Generic;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Implemented by results that carry a start position on the x axis of a graph.
    /// </summary>
    public interface IResultWithStart
    {
        long XStart { get; set; }
    }

    /// <summary>
    /// Interface for accessing teach values to show summarizations of teach results in graphs
    /// </summary>
    public interface ITeachBandresult
    {
        InspectraTeachMonitoringMode MonitoringMode { get; }

        InspectraAnalogSignalFunction MonitoredFunction { get; }

        /// <summary>
        /// Reference values learned during teach-in; settable so a stored or recalculated reference
        /// can replace them.
        /// </summary>
        TeachReferenceValues ReferenceValues { get; set; }

        /// <summary>
        /// Var with Monitored values depending on the Effective MonitoringMode.
        /// </summary>
        double MonitoredValue { get; }

        /// <summary>
        /// Min, max and average references are settable; the matching Active flags tell which of
        /// them apply to the current mode.
        /// </summary>
        double ReferenceMin { get; set; }
        double ReferenceMax { get; set; }
        double ReferenceAvg { get; set; }

        bool ReferenceMinActive { get; }
        bool ReferenceMaxActive { get; }
        bool ReferenceAvgActive { get; }

        /// <summary>
        /// Returns the result for one configured event, selected by its event number.
        /// </summary>
        EventResult GetEventResult(int eventNumber);

    }



    /// <summary>
    /// Interface for accessing related fields for teach calculation for user-facing GUI
    /// </summary>
    public interface ITeachCalculationInformation
    {
        InspectraEventMode EventMode { get; }

        InspectraTeachReferenceForLimits ReferenceForLimits { get; }       
    }
    /// <summary>
    /// Interface for accessing teach values to show summarizations of teach results in graphs
    /// </summary>
    public interface ITeachProfile
    {
        /// <summary>
        /// When true, the events of this profile are also exposed as analog signals.
        /// </summary>
        bool AnalogEventSignals { get; set; }

        InspectraEventMode EventMode { get; set; }

        InspectraAveragingType LearningAveragingType { get; set; }

        /// <summary>
        /// Percentage between 1 and 100%!
        /// </summary>
        double ExponentialLearningPercentage { get; set; }

        /// <summary>
        /// Only used when learning averages a fixed count, for example 10 values.
        /// </summary>
        int FixedNrAverages { get; set; }

        InspectraTeachMonitoringMode MonitoringMode { get; set; }

        /// <summary>
        /// Yields each mode with its display text, so a caller can build a selection list.
        /// </summary>
        IEnumerable<KeyValuePair<InspectraTeachMonitoringMode, string>> GetMonitoringModes();

        EnvelopeSource Source { get; }

        IncycleBandConfigurationType BandConfigurationType { get; set; }

        LearningInfo LearningInfo { get; }
    }
    /// <summary>
    /// Interface for accessing teach values to show.
    /// </summary>
    public interface ITeachProperties
    {
        InspectraTeachMonitoringMode MonitoringMode { get; set; }
    }
}
