using System.Collections.Generic;
using System.Net;

namespace qualelia.Utilities.Interfaces.Discovery
{
    /// <summary>What a product server announces about itself.</summary>
    public class QualeliaDiscoveryResponseData
    {
        public string HostName { get; set; } = string.Empty;
        public int Port { get; set; }
        public string Version { get; set; } = string.Empty;
        /// <summary>Every announced key and value, including the ones above.</summary>
        public Dictionary<string, string> EndpointProperties { get; } = new Dictionary<string, string>();
    }

    public interface IQualeliaDiscoveryResponse
    {
        QualeliaDiscoveryResponseData QualeliaDiscoveryResponseData { get; }
        /// <summary>Address the answer came from.</summary>
        IPAddress IPAddress { get; }
        /// <summary>An announced value that is a whole number; false when missing or not a number.</summary>
        bool TryGetValue(string key, out int value);
    }

    public interface IQualeliaDiscoveryResponseHandler
    {
        /// <summary>Called for each answer, on a worker thread.</summary>
        void QualeliaDiscoveryResponse(IQualeliaDiscoveryResponse response);
        /// <summary>Called once a search has ended, on a worker thread.</summary>
        void QualeliaDiscoveryLocateDone();
    }
}
