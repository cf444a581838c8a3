/*
 * Shared static limit of FFTs per second, changeable at run time.
 */
namespace cytaRio.Shared.Inspectra
{
    public static class StaticInspectraValues
    {
        public static int MaxFFTsPerSecond = 25;
    }
}
