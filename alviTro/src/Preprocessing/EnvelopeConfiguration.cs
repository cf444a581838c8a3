/*
 * Describes an envelope preprocessing step through three frequencies: the lower and upper edges of
 * the Hilbert band and a final cut frequency. The defaults are 500, 3000 and 1000.
 * MinimumHilbertFraction sets the margin that validation applies to these frequencies relative to
 * the input rate.
 */
namespace cytaRio.Shared.Preprocessing
{
    public class EnvelopeConfiguration : PreprocessConfiguration
    {
        public EnvelopeConfiguration() 
            : base(string.Empty, string.Empty)
        {
            HilbertLowFreq = DefaultHilbertLowFreq;
            HilbertUppFreq = DefaultHilbertUppFreq;
            FinalCutFreq = DefaultFinalCutFreq;

            // Only the parameterless constructor derives the name from the enum. The other
            // constructor takes the name it is given.
            name = EnumUtilityShared.GetStringByEnum(SpecificPreprocessType);
        }

        public EnvelopeConfiguration(string name, double hilbertLowFreq, double hilbertUppFreq, double finalCutFreq) 
            : base(name, string.Empty)
        {
            HilbertLowFreq = hilbertLowFreq;
            HilbertUppFreq = hilbertUppFreq;
            FinalCutFreq = finalCutFreq;
        }

        public override SpecificPreprocessType SpecificPreprocessType => SpecificPreprocessType.Envelope;

        public double HilbertLowFreq { get; set; }

        public double HilbertUppFreq { get; set; }

        public double FinalCutFreq { get; set; }

        public override PreprocessConfiguration Clone()
        {
            // Built through the full constructor so the name is kept, and the comment is copied
            // afterwards.
            return new EnvelopeConfiguration(Name, HilbertLowFreq, HilbertUppFreq, FinalCutFreq) { Comment = comment };
        }

        public bool IsSameFilter(EnvelopeConfiguration other)
        {
            if (other == null)
                return false;
            // The three frequencies are compared as exact doubles, and name and comment are
            // ignored. Two differently named steps with equal frequencies therefore count as the
            // same filter.
            if (HilbertLowFreq != other.HilbertLowFreq || HilbertUppFreq != other.HilbertUppFreq || FinalCutFreq != other.FinalCutFreq)
                return false;
            return true;
        }

        // Constants
        public static double DefaultHilbertLowFreq = 500.0;
        public static double DefaultHilbertUppFreq = 3000.0;
        public static double DefaultFinalCutFreq = 1000.0;
        /// <summary>
        /// Validation uses this fraction of the input rate as the lowest Hilbert frequency and the
        /// minimum band width. It also sets the highest Hilbert frequency at 0.5 - 0.025 = 0.475 of
        /// that rate.
        /// </summary>
        public static double MinimumHilbertFraction = 0.025;
    }
}
