// Stand-in for the HD reader library's channel manager (IHdChannelManager): time channels whose
// requests are answered with iterators over the HD server stand-in's time-stamped samples (UTC ticks);
// scrolling requests are answered again on every reader Advance.
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;

namespace qualelia.HdServer.Stub
{
    public class HdChannelManager : IHdChannelManager
    {
        private readonly HdReader reader;
        private readonly Dictionary<string, HdStubChannel> channels = new Dictionary<string, HdStubChannel>();

        public HdChannelManager(HdReader reader)
        {
            this.reader = reader;
        }

        public HdNumericDataMode NumericDataMode { get; set; } = HdNumericDataMode.Auto;

        public event Action ReferencesChanged;

        internal HdSampleSignal FindSamples(string channelId)
        {
            var store = reader.Server.GetStore(HdId.GetStoreName(channelId));
            if (store == null)
                return null;
            // The sub id may name an aggregate after ';'.
            store.Samples.TryGetValue(HdId.GetSubId(channelId).Split(';')[0], out var samples);
            return samples;
        }

        public IHdChannel[] AddReferences(string[] channelIds)
        {
            var result = new List<IHdChannel>();
            lock (channels)
            {
                foreach (string id in channelIds)
                {
                    if (!channels.TryGetValue(id, out var channel))
                        channels[id] = channel = new HdStubChannel(reader, id, FindSamples(id));
                    result.Add(channel);
                }
            }
            ReferencesChanged?.Invoke();
            return result.ToArray();
        }

        public void RemoveReferences(string[] channelIds)
        {
            lock (channels)
                foreach (string id in channelIds)
                    channels.Remove(id);
            ReferencesChanged?.Invoke();
        }

        public bool Contains(IEnumerable<string> channelIds)
        {
            lock (channels)
                return channelIds.All(channels.ContainsKey);
        }

        public bool ContainsActive(IEnumerable<string> channelIds)
        {
            lock (channels)
                return channelIds.All(id => channels.TryGetValue(id, out var c) && c.Active);
        }

        public int GetDimension(string channelId) => FindSamples(channelId) != null ? 1 : 0;

        public TimeReaderSignal GetTimeSignal(string channelId) => FindSamples(channelId)?.Signal;

        public LengthReaderSignal GetLengthSignal(string chanId) => null;

        /// <summary>
        /// Answers the scrolling requests of all channels again (called on every reader Advance).
        /// </summary>
        internal void Advance(long now)
        {
            List<HdStubChannel> list;
            lock (channels)
                list = channels.Values.ToList();
            foreach (var channel in list)
                channel.Advance(now);
        }
    }

    /// <summary>
    /// A time channel over one signal's samples; an id naming no time signal gives an invalid channel.
    /// </summary>
    public class HdStubChannel : IHdTimeChannel
    {
        private class Request
        {
            public long Start, Stop;
            public bool Scroll;
            public Action<int, IHdTimeIterator> Callback;
        }

        private readonly HdReader reader;
        private readonly HdSampleSignal samples;
        private readonly Dictionary<int, Request> requests = new Dictionary<int, Request>();
        private int nextId = 1;

        public HdStubChannel(HdReader reader, string id, HdSampleSignal samples)
        {
            this.reader = reader;
            this.samples = samples;
            Id = id;
        }

        public HdChannelType Type => samples == null ? HdChannelType.Unknown
            : samples.Signal.Type.IsDigital() ? HdChannelType.TimeDigital : HdChannelType.TimeAnalog;
        public string Id { get; }
        public bool Valid => samples != null;
        public int ErrorCode => Valid ? 0 : 1;
        public bool Active => Valid;
        public float VisualMin => samples == null || samples.Y.Count == 0 ? 0 : (float)samples.Y.Min();
        public float VisualMax => samples == null || samples.Y.Count == 0 ? 1 : (float)samples.Y.Max();
        public bool BufferOverflow => false;
        public HdSignalAggregate Aggregate => HdId.GetAggregate(Id);

        public int AddRequest(long start, long stop, int pixelRange, bool scroll, Action<int, IHdTimeIterator> callback)
        {
            lock (requests)
            {
                int id = nextId++;
                requests[id] = new Request { Start = start, Stop = stop, Scroll = scroll, Callback = callback };
                return id;
            }
        }

        public int AddLevelRequest(long start, long stop, byte level, bool scroll, Action<int, IHdTimeIterator> callback) =>
            AddRequest(start, stop, 0, scroll, callback);

        public int AddOfflineRequest(long start, long stop, long timebase, TimeRequestMode mode, HdTimeAggregate aggregate,
            Action<int, IHdTimeIterator, IHdTimeIterator, IHdTimeIterator, IHdTimeIterator> callback, long maxBytes = long.MaxValue)
        {
            var iterator = Read(start, stop, reader.Server.Now);
            int id;
            lock (requests)
                id = nextId++;
            callback?.Invoke(id, iterator, iterator, iterator, iterator);
            return id;
        }

        /// <summary>
        /// Answers a request with the samples of its window recorded so far; a one-shot request is then done.
        /// </summary>
        public void ExecuteRequest(int requestId)
        {
            Request request;
            lock (requests)
            {
                if (!requests.TryGetValue(requestId, out request))
                    return;
                if (!request.Scroll)
                    requests.Remove(requestId);
            }
            request.Callback?.Invoke(requestId, Read(request.Start, request.Stop, reader.Server.Now));
        }

        /// <summary>
        /// Scrolling requests move their window to end at now and are answered again.
        /// </summary>
        internal void Advance(long now)
        {
            List<KeyValuePair<int, Request>> scrolling;
            lock (requests)
                scrolling = requests.Where(r => r.Value.Scroll).ToList();
            foreach (var pair in scrolling)
            {
                long span = pair.Value.Stop - pair.Value.Start;
                pair.Value.Stop = now;
                pair.Value.Start = now - span;
                pair.Value.Callback?.Invoke(pair.Key, Read(pair.Value.Start, pair.Value.Stop, now));
            }
        }

        private HdTimeIterator Read(long start, long stop, long now)
        {
            var x = new List<long>();
            var y = new List<double>();
            if (samples != null)
            {
                lock (reader.Server.SyncRoot)
                {
                    for (int i = 0; i < samples.X.Count; i++)
                    {
                        long t = samples.X[i];
                        if (t >= start && t <= stop && t <= now)
                        {
                            x.Add(t);
                            y.Add(samples.Y[i]);
                        }
                    }
                }
            }
            return new HdTimeIterator(Id, samples?.Signal?.Text ?? new HdSegmentText(), x.ToArray(), y.ToArray(), Type == HdChannelType.TimeDigital);
        }
    }
}
