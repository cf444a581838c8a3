/*
 * Serializable arguments for sending XML text to an address and port within a timeout.
 */
using System;

namespace qualelia
{
    [Serializable]
    public class SendXmlFileArgs
    {
        public string IpAddress;
        public int PortNr;
        public string Data;
        public TimeSpan Timeout;
        public bool CatchException;
        public bool IsQualeliaNetE;

        /// <summary>
        /// CatchException is not set here and stays false, and IsQualeliaNetE is false when the
        /// caller omits it.
        /// </summary>
        public SendXmlFileArgs(string ipAddress, int portNr, string data, TimeSpan timeout, bool bIsQualeliaNetE = false)
        {
            IpAddress = ipAddress;
            PortNr = portNr;
            Data = data;
            Timeout = timeout;
            IsQualeliaNetE = bIsQualeliaNetE;
        }
    }
}
