// Stand-in for the HD server's writer side: the client library's writer bucket reaches it through
// HdServerConnection (Listen registers the server under its host and port). A configuration names a
// time store and its signals; activating it adds the new signals to the store, and each write adds
// the decoded samples of its slices (scaled by the signal's gain and offset). Text samples are not kept.
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.HD.Client;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;

namespace qualelia.HdServer.Stub
{
    public class HdWriterEndpoint : IHdServerEndpoint
    {
        private readonly HdServer server;

        public HdWriterEndpoint(HdServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Makes the server reachable for HD client connections to its host and port.
        /// </summary>
        public static HdWriterEndpoint Listen(HdServer server)
        {
            var endpoint = new HdWriterEndpoint(server);
            HdServerConnection.Register(server.Host, server.Port, endpoint);
            return endpoint;
        }

        public HdStoreConfig[] GetStoreConfigs()
        {
            lock (server.SyncRoot)
                return server.Stores.Select(s => new HdStoreConfig(s.Name, s.Store is TimeReaderStore ? HdStoreType.Time : HdStoreType.Event)).ToArray();
        }

        public IHdWriterManager CreateWriterManager() => new HdWriterManager(server);
    }

    public class HdWriterManager : IHdWriterManager
    {
        private readonly HdServer server;
        private readonly Dictionary<IHdWriterSummary, TimeWriterConfig> configs = new Dictionary<IHdWriterSummary, TimeWriterConfig>();

        public HdWriterManager(HdServer server)
        {
            this.server = server;
        }

        public void StartConfig() { }
        public void ForceReconnect(Guid originId) { }
        public IHdWriterSummary[] EndConfig() => configs.Keys.ToArray();
        public void StartCreate() { }
        public void EndCreate() { }
        public void AbortCreate() { }
        public void Dispose() => configs.Clear();

        public IHdWriterSummary SetConfig(HdWriterConfig config, IHdWriterSummary summary, HdValidatorMulti listener)
        {
            lock (server.SyncRoot)
            {
                if (!(config is TimeWriterConfig time) || !(server.GetStore(config.StoreId.StoreName)?.Store is TimeReaderStore))
                    summary.Errors.Add(new HdValidationMessage(HdValidationType.Error, "The store " + config.StoreId.StoreName + " cannot take this configuration."));
                else
                    configs[summary] = time;
            }
            return summary;
        }

        public IHdWriter CreateWriter(IHdWriterSummary summary, bool activate, HdValidatorMulti listener)
        {
            if (!configs.TryGetValue(summary, out var config))
                return null;
            lock (server.SyncRoot)
            {
                var data = server.GetStore(config.StoreId.StoreName);
                var store = (TimeReaderStore)data.Store;
                foreach (TimeWriterSignal s in config.Signals)
                {
                    if (data.Samples.ContainsKey(s.Id))
                        continue;
                    var signal = new TimeReaderSignal(s.Id, s.TypeLogical, s.Text, true, true, false, s.TypeData.X, s.TypeData.Y);
                    store.Signals.Add(signal);
                    data.Samples[s.Id] = new HdSampleSignal { Signal = signal };
                }
                return new Writer(server, data, config);
            }
        }

        private class Writer : IHdWriter
        {
            private readonly HdServer server;
            private readonly HdStoreData data;
            private readonly TimeWriterConfig config;

            public Writer(HdServer server, HdStoreData data, TimeWriterConfig config)
            {
                this.server = server;
                this.data = data;
                this.config = config;
            }

            public event EventHandler StatusChanged;
            public HdWriterStatus Status { get; private set; } = HdWriterStatus.Running;
            public string ErrorStatusMessage { get; private set; } = "";
            public int WriteVersion => 1;
            public int BufferPct => 0;
            public Bitrate Throughput => Bitrate.Zero;
            public void Reconnect() { }
            public Dictionary<string, int> UpdateConfig(IHdWriterSummary summary, List<DynEventWriterSignal> newSignals) => new Dictionary<string, int>();

            public void Dispose()
            {
                Status = HdWriterStatus.Closed;
                StatusChanged?.Invoke(this, EventArgs.Empty);
            }

            public int Write(HdWriterData written)
            {
                if (Status != HdWriterStatus.Running)
                    throw new InvalidOperationException("The writer is " + Status);
                try
                {
                    lock (server.SyncRoot)
                        foreach (TimeWriterSlice slice in ((TimeWriterData)written).Slices)
                            Add(config.Signals[slice.IndexConfig], slice);
                }
                catch (Exception ex)
                {
                    Status = HdWriterStatus.Error;
                    ErrorStatusMessage = ex.Message;
                    StatusChanged?.Invoke(this, EventArgs.Empty);
                }
                return 0;
            }

            private void Add(TimeWriterSignal signal, TimeWriterSlice slice)
            {
                DataType type = slice.Type;
                if (type.Y.IsString())
                    return;
                var values = Values(type.Y, slice.DataY);
                var samples = data.Samples[signal.Id];
                bool scaled = signal.IsScaled();
                long x = BitConverter.ToInt64(slice.DataX, 0);
                for (int i = 0; i < values.Count; i++)
                {
                    if (i > 0)
                        x = type.X.IsEquidistant ? x + BitConverter.ToInt64(slice.DataX, 8)
                            : 8 + 8 * i <= slice.DataX.Length ? x + BitConverter.ToInt64(slice.DataX, 8 * i) : x;
                    if (samples.X.Count > 0 && x <= samples.X[samples.X.Count - 1])
                    {
                        int at = samples.X.BinarySearch(x);
                        if (at >= 0)
                        {
                            samples.Y[at] = scaled ? values[i] * signal.Gain + signal.Offset : values[i];
                            continue;
                        }
                        samples.X.Insert(~at, x);
                        samples.Y.Insert(~at, scaled ? values[i] * signal.Gain + signal.Offset : values[i]);
                        continue;
                    }
                    samples.X.Add(x);
                    samples.Y.Add(scaled ? values[i] * signal.Gain + signal.Offset : values[i]);
                }
            }

            // Plain values one after the other; run and Rle3 values as runs of a count byte and the value.
            private static List<double> Values(DataTypeY y, byte[] bytes)
            {
                int size = y.IsBool() ? 1 : y.IsInt16() ? 2 : y.IsInt32() || y.IsFloat() ? 4 : 8;
                bool runs = y.IsRun() || y.IsRle3();
                var result = new List<double>();
                for (int i = 0; i + (runs ? 1 : 0) + size <= bytes.Length; i += (runs ? 1 : 0) + size)
                {
                    int count = runs ? bytes[i] : 1, at = runs ? i + 1 : i;
                    double v = y.IsBool() ? bytes[at] != 0 ? 1 : 0 : y.IsInt16() ? BitConverter.ToInt16(bytes, at)
                        : y.IsInt32() ? BitConverter.ToInt32(bytes, at) : y.IsFloat() ? BitConverter.ToSingle(bytes, at)
                        : y.IsDouble() ? BitConverter.ToDouble(bytes, at) : BitConverter.ToInt64(bytes, at);
                    for (int k = 0; k < count; k++)
                        result.Add(v);
                }
                return result;
            }
        }
    }
}
