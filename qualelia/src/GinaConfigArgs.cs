/*
 * Serializable device configuration arguments, where IpAddress and ConfigFiles carry
 * IoConfiguration's SoftApplyRelevant attribute and DeviceType and FileNames do not.
 */
using System;

namespace qualelia
{
    [Serializable]
    public class GinaConfigArgs
    {
        public int DeviceType;
        [IoConfiguration.SoftApplyRelevant]
        public string IpAddress;
        public string[] FileNames;
        [IoConfiguration.SoftApplyRelevant]
        public string[] ConfigFiles;

        /// <summary>
        /// FileNames and ConfigFiles are not set here and stay null.
        /// </summary>
        public GinaConfigArgs(int devType, string ipAddress)
        {
            DeviceType = devType;
            IpAddress = ipAddress;
        }
    }
}
