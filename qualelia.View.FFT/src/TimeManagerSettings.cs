/*
 * Declares an empty settings type that has no members beyond a parameterless constructor.
 */
namespace qualelia.View.FFT
{
    public class TimeManagerSettings
    {
        public TimeManagerSettings()
        {
        }
    }
}
