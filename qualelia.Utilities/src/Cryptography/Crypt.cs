using System.Threading;

namespace qualelia.Utilities.Cryptography
{
    public static class Crypt
    {
        /// <summary>
        /// Set (per thread) while writing settings for older readers: user names are then written
        /// in plain text instead of encrypted.
        /// </summary>
        public static readonly ThreadLocal<bool> UseBackwardsCompatible = new ThreadLocal<bool>();
    }
}
