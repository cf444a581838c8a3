/*
 * Pairs a spectrum's magnitude values with their matching phase values.
 */
namespace cytaRio.Shared.Inspectra
{
    public class FFTResultWithPhase
    {
        public double[] FFTValues { get; set; }
        public double[] PhaseValues { get; set; }
    }
}
