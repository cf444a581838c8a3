/*
 * Switches at run time whether a chunk may skip backlog samples.
 */
namespace qualelia.FFT.Managed
{
    public interface IDoNotSkipSamples
    {
        void ChangeDoNotSkipSamples(bool bDoNotSkipSamples);
    }
}
