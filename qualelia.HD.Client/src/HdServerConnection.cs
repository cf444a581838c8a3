using System;
using System.Collections.Generic;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;

namespace qualelia.HD.Client
{
    /// <summary>
    /// What the client reaches on an HD server: its store configurations and its writer side.
    /// </summary>
    public interface IHdServerEndpoint
    {
        HdStoreConfig[] GetStoreConfigs();

        IHdWriterManager CreateWriterManager();
    }

    /// <summary>
    /// A connection to the HD server at host:port. The servers reachable from this process register
    /// their endpoint under their host and port (the HD server stand-in does).
    /// </summary>
    public class HdServerConnection : IDisposable
    {
        private static readonly Dictionary<string, IHdServerEndpoint> s_servers = new Dictionary<string, IHdServerEndpoint>();

        public HdServerConnection(string host, int port, bool connect)
        {
            Host = host;
            Port = port;
            if (connect)
                Endpoint = Find(host, port);
        }

        public string Host { get; }
        public int Port { get; }

        /// <summary>
        /// The server's endpoint; null while not connected.
        /// </summary>
        public IHdServerEndpoint Endpoint { get; private set; }

        private static string Key(string host, int port) => (host ?? "").ToLowerInvariant() + ":" + port;

        public static void Register(string host, int port, IHdServerEndpoint server)
        {
            lock (s_servers)
            {
                if (server == null)
                    s_servers.Remove(Key(host, port));
                else
                    s_servers[Key(host, port)] = server;
            }
        }

        public static IHdServerEndpoint Find(string host, int port)
        {
            lock (s_servers)
                return s_servers.TryGetValue(Key(host, port), out var server) ? server : null;
        }

        /// <summary>
        /// The store configurations of the server, or null when it cannot be reached.
        /// </summary>
        public HdStoreConfig[] GetStoreConfigs()
        {
            try
            {
                return Endpoint?.GetStoreConfigs();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Dispose()
        {
            Endpoint = null;
        }
    }
}
