/*
 * Serializable description of one named firewall port rule, with the ports kept as a single string
 * and IsUdp choosing between UDP and TCP.
 */
using System;

namespace qualelia
{
    [Serializable]
    public class FirewallPortException
    {
        public string Name;
        public string PortList;
        public bool IsUdp;  // TCP otherwise

        public FirewallPortException(string name, string port, bool bUdp)
        {
            Name = name;
            PortList = port;
            IsUdp = bUdp;
        }
    }
}
