using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using qualelia.HD.Client;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;

namespace qualelia.HD.Core
{
    /// <summary>
    /// The outcome of configuring a writer: messages (Errors holds every message), conflicts with the
    /// stored signals and whether the configuration can be activated.
    /// </summary>
    public class HdWriterSummary : IHdWriterSummary
    {
        public HdWriterSummary(HdWriterOrigin origin, HdStoreId storeId)
        {
            Origin = origin;
            StoreId = storeId;
        }

        public HdWriterOrigin Origin { get; }
        public HdStoreId StoreId { get; }
        public IList<HdValidationMessage> Errors { get; } = new List<HdValidationMessage>();
        public List<WriterConfigError> ErrorCodes { get; } = new List<WriterConfigError>();
        public IList<HdWriterConflict> Conflicts { get; } = new List<HdWriterConflict>();
        public HdWriterTag Tag { get; set; }
        public bool Activatable { get; set; }

        public bool Supports(WriterFeature feature) => true;

        public WriterConfigResult Result
        {
            get
            {
                if (Errors.Any(m => m.Type == HdValidationType.Error))
                    return WriterConfigResult.Error;
                if (Conflicts.Count > 0)
                    return WriterConfigResult.Conflict;
                return Errors.Any(m => m.Type == HdValidationType.Warning) ? WriterConfigResult.Warning : WriterConfigResult.Successful;
            }
        }

        /// <summary>
        /// True when a conflict is about the store's info fields rather than a signal.
        /// </summary>
        public bool HasInfoConflicts() => Conflicts.Any(c => string.IsNullOrEmpty(c.SignalId));

        public void AddMessage(HdValidationMessage message) => Errors.Add(message);

        public HdWriterReport CreateReport() => new HdWriterReport(Origin, StoreId)
        {
            Activatable = Activatable && Result != WriterConfigResult.Error,
            Errors = Errors.ToArray(),
            ErrorCodes = new List<WriterConfigError>(ErrorCodes),
            Conflicts = new List<HdWriterConflict>(Conflicts),
            Tag = Tag,
        };
    }

    /// <summary>
    /// Configures and creates the writers of one client at the HD servers its configurations name.
    /// After Dispose it can be used again.
    /// </summary>
    public class WriterBucket : IHdWriterManager
    {
        private readonly Dictionary<IHdWriterSummary, HdWriterConfig> m_configs = new Dictionary<IHdWriterSummary, HdWriterConfig>();
        private readonly Dictionary<IHdWriterSummary, IHdWriterManager> m_servers = new Dictionary<IHdWriterSummary, IHdWriterManager>();
        private readonly List<StoreWriter> m_writers = new List<StoreWriter>();

        public void StartConfig()
        {
        }

        public void ForceReconnect(Guid originId)
        {
        }

        public IHdWriterSummary SetConfig(HdWriterConfig config, IHdWriterSummary summary, HdValidatorMulti listener)
        {
            if (!m_servers.TryGetValue(summary, out var server))
            {
                var endpoint = HdServerConnection.Find(config.StoreId.ServerHost, config.StoreId.ServerPort);
                if (endpoint == null)
                {
                    summary.Errors.Add(new HdValidationMessage(HdValidationType.Error, "No HD server at " + config.StoreId.ServerHost + ":" + config.StoreId.ServerPort));
                    return summary;
                }
                m_servers[summary] = server = endpoint.CreateWriterManager();
                server.StartConfig();
            }
            m_configs[summary] = config;
            summary = server.SetConfig(config, summary, listener);
            if (summary is HdWriterSummary hs)
                hs.Activatable = hs.Result != WriterConfigResult.Error;
            listener?.Invoke(summary.Errors.ToArray());
            return summary;
        }

        public IHdWriterSummary[] EndConfig()
        {
            foreach (var server in m_servers.Values.Distinct())
                server.EndConfig();
            return m_configs.Keys.ToArray();
        }

        public void StartCreate()
        {
        }

        public IHdWriter CreateWriter(IHdWriterSummary summary, bool activate, HdValidatorMulti listener)
        {
            if (!m_servers.TryGetValue(summary, out var server))
                return null;
            server.StartCreate();
            IHdWriter writer = server.CreateWriter(summary, activate, listener);
            server.EndCreate();
            if (writer == null)
                return null;
            var result = new StoreWriter(writer, m_configs[summary]);
            m_writers.Add(result);
            return result;
        }

        public void EndCreate()
        {
        }

        public void AbortCreate()
        {
        }

        public void Dispose()
        {
            foreach (var writer in m_writers)
                writer.Dispose();
            foreach (var server in m_servers.Values.Distinct())
                server.Dispose();
            m_writers.Clear();
            m_servers.Clear();
            m_configs.Clear();
        }
    }

    /// <summary>
    /// A writer into one store: hands the data on to the server's writer and measures the throughput
    /// (bytes of the last second).
    /// </summary>
    public class StoreWriter : IHdWriter
    {
        private readonly IHdWriter m_writer;
        private readonly Queue<KeyValuePair<long, int>> m_written = new Queue<KeyValuePair<long, int>>();

        public StoreWriter(IHdWriter writer, HdWriterConfig config)
        {
            m_writer = writer;
            Config = config;
        }

        public HdWriterConfig Config { get; }
        public List<HdValidationMessage> Messages { get; } = new List<HdValidationMessage>();

        public event EventHandler StatusChanged
        {
            add { m_writer.StatusChanged += value; }
            remove { m_writer.StatusChanged -= value; }
        }

        public HdWriterStatus Status => m_writer.Status;
        public string ErrorStatusMessage => m_writer.ErrorStatusMessage;
        public int WriteVersion => m_writer.WriteVersion;
        public int BufferPct => m_writer.BufferPct;

        public int Write(HdWriterData data)
        {
            lock (m_written)
                m_written.Enqueue(new KeyValuePair<long, int>(DateTime.UtcNow.Ticks, data.ByteSize));
            return m_writer.Write(data);
        }

        public Bitrate Throughput
        {
            get
            {
                long since = DateTime.UtcNow.Ticks - TimeSpan.TicksPerSecond;
                lock (m_written)
                {
                    while (m_written.Count > 0 && m_written.Peek().Key < since)
                        m_written.Dequeue();
                    return new Bitrate(m_written.Sum(w => (float)w.Value));
                }
            }
        }

        public void AddMessage(HdValidationMessage message)
        {
            lock (Messages)
                Messages.Add(message);
        }

        public void Reconnect() => m_writer.Reconnect();

        public Dictionary<string, int> UpdateConfig(IHdWriterSummary summary, List<DynEventWriterSignal> newSignals) =>
            m_writer.UpdateConfig(summary, newSignals);

        public void Dispose() => m_writer.Dispose();
    }
}
