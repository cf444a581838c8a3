using qualelia.Utilities;
using qualelia.Utilities.Interfaces;

namespace qualelia.Utility
{
    /// <summary>
    /// The client program's settings in the registry (HKEY_CURRENT_USER\Software\qualelia\qualeliaClient).
    /// </summary>
    public static class AppProfiler
    {
        private const string appBaseKey = @"Software\qualelia\qualeliaClient";

        /// <summary>Profiler of the program's base key.</summary>
        public static IProfiler Instance { get; } = CreateProfiler("");

        /// <summary>Profiler of a sub key of the program's base key ("" is the base key itself).</summary>
        public static IProfiler CreateProfiler(string subKey)
        {
            return new Profiler(string.IsNullOrEmpty(subKey) ? appBaseKey : appBaseKey + "\\" + subKey, false);
        }
    }
}
