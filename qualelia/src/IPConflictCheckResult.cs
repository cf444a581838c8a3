/*
 * Serializable IP settings and the result of checking them for conflicts. IPConflictCheckResult
 * pairs the current and proposed IPInformation with a Conflicted flag, and FOBDIPCheckResult adds
 * flags for an invalid host part or subnet mask.
 */
using System;
using System.Net;

namespace qualelia
{
    /// <summary>
    /// Being a record, two instances are equal when all three fields are equal, with the addresses
    /// compared through IPAddress.Equals.
    /// </summary>
    [Serializable]
    public record IPInformation
    {
        public IPAddress IPAddress;
        public IPAddress SubnetMask;
        public bool DHCPEnabled;
        /// <summary>
        /// Empty settings: both addresses null and DHCP off.
        /// </summary>
        public IPInformation() : this(null, null, false)
        {}
        public IPInformation(IPAddress ipAddr, IPAddress subnetMask, bool bDhcp)
        {
            IPAddress = ipAddr;
            SubnetMask = subnetMask;
            DHCPEnabled = bDhcp;
        }
    }

    [Serializable]
    public class IPConflictCheckResult
    {
        public IPInformation CurrentSettings;
        public IPInformation ProposedSettings;
        public bool Conflicted;
    }

    [Serializable]
    public class FOBDIPCheckResult : IPConflictCheckResult
    {
        public bool InvalidHostPart;
        public bool InvalidSubnetMask;
    }
}
