/*
 * Server enums for connection encryption, allow/deny filtering and reserved license codes.
 */
using System;

namespace qualelia.Server
{
    [Flags]
    public enum ConnectionEncryption
    {
        Unencrypted = 1,
        Encrypted = 2,
        /// <summary>
        /// Both equals Unencrypted | Encrypted.
        /// </summary>
        Both = 3
    }

    public enum SACFilterType
    {
        Allow,
        Deny,
    }

    public enum ReservedLicenseType
    {
        Client = 0x91,
        QPanel = 0x94
    }
}
