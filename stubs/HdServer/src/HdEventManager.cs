// Stand-in for the HD reader library's event manager (IHdEventManager): store subsets, live, alarm,
// query and Pareto requests, acknowledge and notes, answered from the HD server stand-in's data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.HD.Common.Query;

namespace qualelia.HdServer.Stub
{
    public class HdEventManager : IHdEventManager
    {
        private enum Kind { Live, Alarm, Query, Pareto }

        private class Request
        {
            public Kind Kind;
            public int SubsetId;
            public TimeRangeUtc Range;
            public int MaxResults;
            public bool Flag;
            public bool SortAscending;
            public MultiEventQuery Query;
        }

        private readonly HdReader reader;
        private readonly object sync = new object();
        private readonly Dictionary<int, EventStoreSubset> subsets = new Dictionary<int, EventStoreSubset>();
        private readonly Dictionary<int, Request> requests = new Dictionary<int, Request>();
        private int nextId = 1;

        public HdEventManager(HdReader reader)
        {
            this.reader = reader;
        }

        private HdServer Server => reader.Server;

        private IEnumerable<HdStoreData> EventStores => Server.Stores.Where(s => s.Store is EventReaderStore);

        public string[] GetStoreNames() => EventStores.Select(s => s.Name).ToArray();

        // The alarm lists: event stores with alarm signals stand in for the dynamic event stores that carry alarms.
        public string[] GetDynEventStoreNames() => EventStores.Where(s => s.AlarmIds.Count > 0).Select(s => s.Name).ToArray();

        /// <summary>
        /// The event signal an id names: a full HD id, or a sub id searched in all event stores.
        /// </summary>
        private EventReaderSignal Find(string id)
        {
            if (HdId.IsHdId(id))
                return Server.GetStore(HdId.GetStoreName(id))?.GetEventSignal(HdId.GetSubId(id));
            return EventStores.Select(s => s.GetEventSignal(id)).FirstOrDefault(s => s != null);
        }

        public bool SignalExists(string hdId) => Find(hdId) != null;

        public IEventReaderSignal GetReaderSignal(string eventId) => Find(eventId);

        public HdSegmentText GetSignalText(string eventId) => Find(eventId)?.Text;

        public List<MultiEventQuery> GetQueries()
        {
            lock (Server.SyncRoot)
                return Server.EventQueries.Select(q => q.Clone()).ToList();
        }

        /// <summary>
        /// Replaces the stored queries (2); without force it refuses as outdated (1) when the stored ones are no longer oldQueries.
        /// </summary>
        public int SetQueries(List<MultiEventQuery> oldQueries, List<MultiEventQuery> newQueries, bool force = false)
        {
            lock (Server.SyncRoot)
            {
                if (!force && oldQueries != null && !oldQueries.SequenceEqual(Server.EventQueries, new QueryComparer()))
                    return 1;
                Server.EventQueries.Clear();
                Server.EventQueries.AddRange(newQueries.Select(q => q.Clone()));
                return 2;
            }
        }

        private class QueryComparer : IEqualityComparer<MultiEventQuery>
        {
            public bool Equals(MultiEventQuery a, MultiEventQuery b) => a.Equals(b, true);
            public int GetHashCode(MultiEventQuery q) => (q.Name ?? "").GetHashCode();
        }

        public List<FieldExpression> GetQueryFields(string eventId)
        {
            var fields = new List<FieldExpression>(FieldExpression.EventFields);
            var signal = Find(eventId);
            if (signal != null)
            {
                fields.AddRange(signal.TextFields.Select(f => new FieldExpression(FieldType.Text, f)));
                fields.AddRange(signal.FloatFields.Select(f => new FieldExpression(FieldType.Float, f)));
            }
            return fields;
        }

        public void AddSubset(EventStoreSubset subset, Action<string, int> callback)
        {
            int id;
            lock (sync)
            {
                id = nextId++;
                subsets[id] = subset;
            }
            callback?.Invoke(subset.StoreName, id);
        }

        public void RemoveSubset(int subsetId)
        {
            lock (sync)
                subsets.Remove(subsetId);
        }

        private int Add(Request request)
        {
            lock (sync)
            {
                int id = nextId++;
                requests[id] = request;
                return id;
            }
        }

        public int AddLiveRequest(int subsetId, TimeRangeUtc range, int maxResults = 100) =>
            Add(new Request { Kind = Kind.Live, SubsetId = subsetId, Range = range, MaxResults = maxResults });

        public int AddQueryRequest(MultiEventQuery query, int maxResults = 100, bool maxResultsPerEvent = false, bool sortAscending = false) =>
            Add(new Request { Kind = Kind.Query, Query = query.Clone(), MaxResults = maxResults, Flag = maxResultsPerEvent, SortAscending = sortAscending });

        public int AddAlarmLiveRequest(int subsetId, TimeRangeUtc range, bool inclOutgoing) =>
            Add(new Request { Kind = Kind.Alarm, SubsetId = subsetId, Range = range, Flag = inclOutgoing });

        public int AddParetoRequest(int subsetId, TimeRangeUtc range, bool alarmsOnly) =>
            Add(new Request { Kind = Kind.Pareto, SubsetId = subsetId, Range = range, Flag = alarmsOnly });

        private Request Take(int requestId, out EventStoreSubset subset)
        {
            lock (sync)
            {
                requests.TryGetValue(requestId, out Request request);
                requests.Remove(requestId);
                subset = null;
                if (request != null)
                    subsets.TryGetValue(request.SubsetId, out subset);
                return request;
            }
        }

        // The events of a subset: its ids (null: the whole store) and its info field filters.
        private Func<EventReaderData, bool> InSubset(EventStoreSubset subset)
        {
            var ids = subset.EventIds == null ? null : new HashSet<string>(subset.EventIds.Select(i => HdId.IsHdId(i) ? HdId.GetSubId(i) : i));
            return e => ids == null || ids.Contains(e.Id);
        }

        public void SendParetoRequest(int requestId, Action<ParetoResponse> callback)
        {
            var request = Take(requestId, out var subset);
            if (request == null || request.Kind != Kind.Pareto)
                return;
            var response = new ParetoResponse(requestId, request.SubsetId, new List<ParetoReaderData>()) { Final = true };
            if (subset != null)
            {
                var store = Server.GetStore(subset.StoreName);
                var inSubset = InSubset(subset);
                var events = Server.GetEvents(subset.StoreName, request.Range, e => inSubset(e) && (!request.Flag || store.AlarmIds.Contains(e.Id)));
                var counts = events.GroupBy(e => e.Id).Select(g =>
                    new ParetoReaderData(Server.Host, subset.StoreName, g.Key, g.Count(), g.First().Text, g.First().Priority, g.First().Message)
                    { Signal = store.GetEventSignal(g.Key) }).ToList();
                counts.Sort();
                response = new ParetoResponse(requestId, request.SubsetId, counts) { Final = true };
            }
            callback?.Invoke(response);
        }

        public void SendRequest(int requestId, Action<EventResponse> callback)
        {
            var request = Take(requestId, out var subset);
            if (request == null)
                return;
            List<EventReaderData> events;
            switch (request.Kind)
            {
                case Kind.Query:
                    events = Server.RunQuery(request.Query, request.MaxResults, request.Flag, request.SortAscending);
                    break;
                case Kind.Live:
                case Kind.Alarm:
                    if (subset == null)
                    {
                        callback?.Invoke(new EventResponse(requestId) { Error = "Unknown subset " + request.SubsetId });
                        return;
                    }
                    var store = Server.GetStore(subset.StoreName);
                    var inSubset = InSubset(subset);
                    Func<EventReaderData, bool> filter = inSubset;
                    if (request.Kind == Kind.Alarm)
                        filter = e => inSubset(e) && store.AlarmIds.Contains(e.Id) && (request.Flag || !e.Ack);
                    events = Server.GetEvents(subset.StoreName, request.Range, filter);
                    // The newest events when there are more than asked for.
                    if (request.MaxResults > 0 && events.Count > request.MaxResults)
                        events = events.Skip(events.Count - request.MaxResults).ToList();
                    break;
                default:
                    return;
            }
            callback?.Invoke(new EventResponse(requestId, events.Select(Copy).ToList(), true));
        }

        // Answers carry copies, as they would after crossing the wire.
        private static EventReaderData Copy(EventReaderData e) =>
            new EventReaderData(e.Server, e.Store, e.Id, e.UtcTicks, e.Text, e.Priority)
            {
                Duration = e.Duration, Message = e.Message, Ack = e.Ack, AckState = e.AckState, AckUtcTicks = e.AckUtcTicks,
                AckUser = e.AckUser, AckComment = e.AckComment, Signal = e.Signal,
                UserHd = e.UserHd, UserOs = e.UserOs, UserClient = e.UserClient, TriggerIn = e.TriggerIn, TriggerOut = e.TriggerOut,
                TextValues = new Dictionary<string, string>(e.TextValues), FloatValues = new Dictionary<string, double>(e.FloatValues),
            };

        public void CancelRequest(int requestId)
        {
            lock (sync)
                requests.Remove(requestId);
        }

        public bool Acknowledge(EventAckRequest request)
        {
            if (!reader.IsConnected() || request == null || request.ItemCount == 0)
                return false;
            foreach (var response in Server.Acknowledge(request))
                reader.OnAcknowledged(response);
            return true;
        }

        public bool Annotate(EventNoteRequest request)
        {
            if (!reader.IsConnected() || !Server.Annotate(request))
                return false;
            reader.OnSignalDataUpdated(HdId.GetEventId(Server.Host, request.StoreName, "[0:1]"));
            return true;
        }

        /// <summary>
        /// A blob field's content, kept base64-encoded in the event's text field of that name.
        /// </summary>
        public bool GetBlob(EventReaderData data, string fieldBlob, string fieldBlobName, Stream writeStream)
        {
            var stored = Server.GetEvents(data.Store, new TimeRangeUtc(data.UtcTicks, data.UtcTicks), e => e.Id == data.Id).FirstOrDefault();
            if (stored == null || !stored.TextValues.TryGetValue(fieldBlob, out string content))
                return false;
            byte[] bytes = Convert.FromBase64String(content);
            writeStream.Write(bytes, 0, bytes.Length);
            return true;
        }
    }
}
