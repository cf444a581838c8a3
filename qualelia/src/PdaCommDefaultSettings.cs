/*
 * Holds the default server port and the secure channel name as shared values.
 */
namespace qualelia
{
    public sealed class PdaCommDefaultSettings
    {
        public PdaCommDefaultSettings()
        { }
        /// <summary>
        /// A const is copied into each calling assembly at build time, so changing it requires
        /// rebuilding those assemblies.
        /// </summary>
        public const int ServerPort = 9170;
        public static readonly string SecureChannelName = "Sec";
    }
}
