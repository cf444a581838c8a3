// Stand-in for the HD servers' side of the product discovery (QualeliaProductDiscoveryService): listens
// on 127.0.0.1:DiscoveryPort and answers "QUALELIA_DISCOVER <product name>" once per announced server,
// with that server's properties as UTF-8 "key=value" lines (HostName, Port, Version,
// MinimumClientVersion, MaximumClientVersion, Alias, Location, Description, ...).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using qualelia.Utilities.Discovery;

namespace qualelia.HdDiscovery.Stub
{
    public class HdDiscoveryResponder : IDisposable
    {
        private readonly UdpClient udp;
        private readonly string request;
        private readonly List<byte[]> answers;

        public HdDiscoveryResponder(qualeliaSoftware software, params IDictionary<string, string>[] servers)
        {
            request = "QUALELIA_DISCOVER " + qualeliaSoftwareNames.GetSoftwareName(software);
            answers = servers.Select(p => Encoding.UTF8.GetBytes(string.Join("\n", p.Select(kv => kv.Key + "=" + kv.Value)))).ToList();
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, QualeliaProductDiscoveryService.DiscoveryPort));
            udp.BeginReceive(OnReceive, null);
        }

        private void OnReceive(IAsyncResult ar)
        {
            try
            {
                IPEndPoint from = null;
                byte[] data = udp.EndReceive(ar, ref from);
                if (Encoding.UTF8.GetString(data) == request)
                    foreach (byte[] answer in answers)
                        udp.Send(answer, answer.Length, from);
                udp.BeginReceive(OnReceive, null);
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException)
            {
                if (udp.Client != null)
                    udp.BeginReceive(OnReceive, null);
            }
        }

        public void Dispose()
        {
            udp.Close();
        }
    }
}
