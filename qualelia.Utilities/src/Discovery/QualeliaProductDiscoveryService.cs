using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Extensions.Logging;
using qualelia.Utilities.Interfaces.Discovery;

namespace qualelia.Utilities.Discovery
{
    public enum qualeliaSoftware
    {
        HD,
        PDA
    }

    public static class qualeliaSoftwareNames
    {
        /// <summary>The product name, e.g. "qualeliaHD".</summary>
        public static string GetSoftwareName(qualeliaSoftware software)
        {
            return "qualelia" + software;
        }
    }

    public enum DiscoveryMode
    {
        /// <summary>Ask every server in the local network (UDP broadcast).</summary>
        Network,
        /// <summary>Ask only a server on this computer.</summary>
        LocalHost
    }

    /// <summary>
    /// Finds servers of one product: sends the UDP datagram "QUALELIA_DISCOVER &lt;product name&gt;"
    /// to DiscoveryPort and takes each answer, UTF-8 lines "key=value" (HostName, Port, Version and
    /// any others), until Timeout has passed.
    /// </summary>
    public class QualeliaProductDiscoveryService : IDisposable
    {
        public const int DiscoveryPort = 9179;

        private readonly qualeliaSoftware software;
        private readonly DiscoveryMode mode;
        private readonly ILogger logger;
        private UdpClient client;
        private Thread thread;
        private volatile bool stop;

        public QualeliaProductDiscoveryService(qualeliaSoftware software, DiscoveryMode mode, ILogger logger)
        {
            this.software = software;
            this.mode = mode;
            this.logger = logger;
        }

        /// <summary>Hops the request may travel (IP time to live).</summary>
        public int TTL { get; set; } = 1;

        /// <summary>Milliseconds one search waits for answers.</summary>
        public int Timeout { get; set; } = 3000;

        /// <summary>Starts a search in the background; with repeat, searches again until StopLocate.</summary>
        public void StartLocate(IQualeliaDiscoveryResponseHandler handler, bool repeat)
        {
            StopLocate();
            stop = false;
            client = new UdpClient(0) { EnableBroadcast = true };
            client.Client.Ttl = (short)TTL;
            UdpClient udp = client;
            thread = new Thread(() => Locate(udp, handler, repeat)) { IsBackground = true, Name = "QualeliaDiscovery" };
            thread.Start();
        }

        public void StopLocate()
        {
            stop = true;
            client?.Close();
            client = null;
        }

        public void Dispose()
        {
            StopLocate();
        }

        private void Locate(UdpClient udp, IQualeliaDiscoveryResponseHandler handler, bool repeat)
        {
            byte[] request = Encoding.UTF8.GetBytes("QUALELIA_DISCOVER " + qualeliaSoftwareNames.GetSoftwareName(software));
            IPAddress target = mode == DiscoveryMode.LocalHost ? IPAddress.Loopback : IPAddress.Broadcast;
            try
            {
                do
                {
                    udp.Send(request, request.Length, new IPEndPoint(target, DiscoveryPort));
                    DateTime end = DateTime.UtcNow.AddMilliseconds(Timeout);
                    while (!stop && DateTime.UtcNow < end)
                    {
                        udp.Client.ReceiveTimeout = Math.Max(1, (int)(end - DateTime.UtcNow).TotalMilliseconds);
                        IPEndPoint from = null;
                        byte[] answer;
                        try
                        {
                            answer = udp.Receive(ref from);
                        }
                        catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
                        {
                            break;
                        }
                        handler.QualeliaDiscoveryResponse(new Response(from.Address, Encoding.UTF8.GetString(answer)));
                    }
                }
                while (repeat && !stop);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                if (!stop)
                    logger?.LogDebug("Discovery of " + software + " failed: " + e.Message);
            }
            if (!stop)
                handler.QualeliaDiscoveryLocateDone();
        }

        private class Response : IQualeliaDiscoveryResponse
        {
            public Response(IPAddress address, string text)
            {
                IPAddress = address;
                foreach (string line in text.Split('\n'))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                        QualeliaDiscoveryResponseData.EndpointProperties[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
                var p = QualeliaDiscoveryResponseData.EndpointProperties;
                QualeliaDiscoveryResponseData.HostName = p.TryGetValue("HostName", out string host) ? host : address.ToString();
                QualeliaDiscoveryResponseData.Version = p.TryGetValue("Version", out string version) ? version : string.Empty;
                QualeliaDiscoveryResponseData.Port = TryGetValue("Port", out int port) ? port : 0;
            }

            public QualeliaDiscoveryResponseData QualeliaDiscoveryResponseData { get; } = new QualeliaDiscoveryResponseData();
            public IPAddress IPAddress { get; }

            public bool TryGetValue(string key, out int value)
            {
                value = 0;
                return QualeliaDiscoveryResponseData.EndpointProperties.TryGetValue(key, out string s) && int.TryParse(s, out value);
            }
        }
    }
}
