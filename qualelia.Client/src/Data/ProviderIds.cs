/*
 * Integer provider ids: negative values stand for special providers, and NrProviders counts the
 * two non-negative ids, 0 and 1.
 */
namespace qualelia.Client.Data
{
    public static class ProviderIds
    {
        public const int Offline = -3;
        public const int HDDirect = -2;
        public const int Invalid = -1;
        public const int PDALive = 0;
        public const int HDLive = 1;
        public const int NrProviders = 2;
    }
}
