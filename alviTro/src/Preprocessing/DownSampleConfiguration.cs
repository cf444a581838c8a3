/*
 * Describes a down-sampling preprocessing step by its target output sampling rate in hertz. The
 * default rate is 1000 Hz, and the integer reduction factor must lie between 2 and 40.
 * TargetTimebase turns the rate into a sample period in units of 1e-7 s.
 */
namespace cytaRio.Shared.Preprocessing
{
    public class DownSampleConfiguration : PreprocessConfiguration
    {
        public static double DefaultTargetSamplingFrequency = 1000.0;
        public static int DownSamplingFactorMin = 2;
        public static int DownSamplingFactorMax = 40;
        public static bool IsAllowedDownSamplingFactor(int factor)
        {
            // Both bounds are inclusive: 2 and 40 pass, 1 and 41 fail. The bounds are public
            // static fields, so changing them at runtime changes this check.
            return factor >= DownSamplingFactorMin && factor <= DownSamplingFactorMax;
        }

        protected double targetSamplingFrequency;

        public DownSampleConfiguration() : base(string.Empty, string.Empty)
        {
            targetSamplingFrequency = DefaultTargetSamplingFrequency;

            name = EnumUtilityShared.GetStringByEnum(SpecificPreprocessType);
        }

        public DownSampleConfiguration(string name, double targetSamplingFrequency) : base(name, string.Empty)
        {
            this.targetSamplingFrequency = targetSamplingFrequency;
        }

        public override SpecificPreprocessType SpecificPreprocessType => SpecificPreprocessType.DownSample;

        public double TargetSamplingFrequency
        {
            get => targetSamplingFrequency;
            set => targetSamplingFrequency = value;
        }

        /// <summary>
        /// Example: 1000 Hz gives 1e7 / 1000 = 10000. The int cast truncates, so 3000 Hz gives
        /// 3333.
        /// </summary>
        public int TargetTimebase => (int)(1e7 / targetSamplingFrequency);

        public override PreprocessConfiguration Clone()
        {
            // The parameterless constructor first sets the name derived from the enum, and the
            // initializer then overwrites it with this instance's name.
            return new DownSampleConfiguration()
            {
                Name = name,
                Comment = comment,
                TargetSamplingFrequency = targetSamplingFrequency
            };
        }
    }
}
