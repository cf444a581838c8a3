/*
 * Builds one shared ExpressionInputFilter per kind of spectrum-profile expression (bands, spectrum
 * and cycle markers, combinations, events, computations, computation snapshots), each setting
 * which placeholders, signals and strings it accepts. The static constructor fills all fields
 * once, before first use, and InspectraProfileWithMarkersAndBands.GetFilter picks among them by
 * profile type and section.
 */
namespace cytaRio.Shared.Inspectra
{
    using alviTro.Expressions;

    /// <summary>
    /// static class to store ExpressionInputFilter for FFT Profiles
    /// </summary>
    public static class ExpressionInputFilters
    {
        /// <summary>
        /// These fields are static and writable, so a change to one filter is seen by every caller
        /// that reads it.
        /// </summary>
        public static ExpressionInputFilter InputFilterBands;
        public static ExpressionInputFilter InputFilterMarkers_Spectrum;
        public static ExpressionInputFilter InputFilterMarkers_Cycle;
        public static ExpressionInputFilter InputFilterCombinations;
        public static ExpressionInputFilter InputFilterEvents;
        public static ExpressionInputFilter InputFilterComputations;
        public static ExpressionInputFilter InputFilterComputationSnapshots;

        /// <summary>
        /// Order matters here: the computation filter must be fully configured before the snapshot
        /// filter is built from it.
        /// </summary>
        static ExpressionInputFilters()
        {
            // band expressions
            InputFilterBands = new ExpressionInputFilter();
            InputFilterBands.AllPlaceholders = true;
            InputFilterBands.ResultPlaceholdersSupported = false;


            // spectrum marker expressions
            InputFilterMarkers_Spectrum = new ExpressionInputFilter();
            InputFilterMarkers_Spectrum.AllPlaceholders = true;
            InputFilterMarkers_Spectrum.ResultPlaceholdersSupported = false;


            // cycle marker expressions
            InputFilterMarkers_Cycle = new ExpressionInputFilter();
            // AllPlaceholders is not set here, so cycle markers rely on its default plus
            // center-delta and section placeholders.
            InputFilterMarkers_Cycle.CenterDeltaPlaceholdersSupported = true;
            InputFilterMarkers_Cycle.PlaceholdersSupported = true;

            // combination expressions do not support signals and techno strings
            InputFilterCombinations = new ExpressionInputFilter();
            InputFilterCombinations.AllPlaceholders = true;
            InputFilterCombinations.SignalsSupported = false;
            InputFilterCombinations.TechnoStringsSupported = false;

            // event expressions do only support section specific placeholders
            InputFilterEvents = new ExpressionInputFilter();
            // AllPlaceholders is cleared explicitly so that only the section placeholders enabled
            // next are accepted.
            InputFilterEvents.AllPlaceholders = false;
            InputFilterEvents.PlaceholdersSupported = true;

            // computation expressions
            InputFilterComputations = new ExpressionInputFilter();
            InputFilterComputations.ResultPlaceholdersSupported = true;
            InputFilterComputations.PlaceholdersSupported = true;
            InputFilterComputations.SignalsSupported = false;


            // Starts from the finished computation filter's settings, then adds the
            // snapshot-duration placeholder on top.
            InputFilterComputationSnapshots = new ExpressionInputFilter(InputFilterComputations);
            InputFilterComputationSnapshots.AddSpecialPlaceholders(new string[] { PlaceholderDefinition.SnapshotDurationPlaceholderName });
        }
    }
}
