/*
 * Holds one client IProfiler, which the static constructor creates once from the fixed client base
 * key.
 */
using qualelia.Utilities;

namespace qualelia.HD.Common.General
{
    public static class AppProfiler
    {
        private const string clientBaseKey = @"Software\qualelia\qualeliaHD\Client";

        static AppProfiler()
        {
            ClientProfiler = new Profiler(clientBaseKey, false);
        }

        public static qualelia.Utilities.Interfaces.IProfiler ClientProfiler { get; }
    }
}
