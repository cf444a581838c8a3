/*
 * Serializable request to restart one device, named by an address string and a 32-bit PhysId.
 */
using System;

namespace qualelia
{
    [Serializable]
    public class RestartDeviceArgs
    {
        public string Address;
        public UInt32 PhysId;
        public RestartDeviceArgs(string address, UInt32 physId)
        {
            Address = address;
            PhysId = physId;
        }
    }
}
