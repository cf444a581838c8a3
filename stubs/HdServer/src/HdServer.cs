// Stand-in for the HD server: its stores (time signals with their samples, event signals with their
// events, time periods), stored queries and users, held in memory and loaded from a plain data file
// (HdDataFile). Data stamped after the server clock is not yet "recorded": every answer stops at Now.
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.HD.Common;
using Query = qualelia.HD.Common.Query;

namespace qualelia.HdServer.Stub
{
    /// <summary>
    /// Samples of one time signal, in time order (UTC ticks).
    /// </summary>
    public class HdSampleSignal
    {
        public TimeReaderSignal Signal;
        public readonly List<long> X = new List<long>();
        public readonly List<double> Y = new List<double>();
    }

    /// <summary>
    /// One store: its reader description and its data.
    /// </summary>
    public class HdStoreData
    {
        public HdReaderStore Store;
        public readonly Dictionary<string, HdSampleSignal> Samples = new Dictionary<string, HdSampleSignal>();
        public readonly List<EventReaderData> Events = new List<EventReaderData>();
        public readonly HashSet<string> AlarmIds = new HashSet<string>();
        public readonly Dictionary<string, List<TimePeriod>> Periods = new Dictionary<string, List<TimePeriod>>();

        public string Name => Store.Id.StoreName;

        public EventReaderSignal GetEventSignal(string subId) =>
            (Store as EventReaderStore)?.Signals.FirstOrDefault(s => s.Id == subId);
    }

    public class HdServer
    {
        private readonly object sync = new object();

        public string Host { get; set; } = "localhost";
        public int Port { get; set; } = 9180;
        public string Version { get; set; } = "stand-in";
        public Guid InstanceId { get; } = Guid.NewGuid();

        /// <summary>
        /// The server clock in UTC ticks; data stamped later is not answered yet.
        /// </summary>
        public Func<long> Clock { get; set; } = () => DateTime.UtcNow.Ticks;
        public long Now => Clock();

        public List<HdStoreData> Stores { get; } = new List<HdStoreData>();
        public List<MultiEventQuery> EventQueries { get; } = new List<MultiEventQuery>();
        public List<MultiHdQuery> HdQueries { get; } = new List<MultiHdQuery>();
        public Dictionary<string, string> Passwords { get; } = new Dictionary<string, string>();
        public List<HdUser> Users { get; } = new List<HdUser>();
        public HdUser CurrentUser { get; set; }

        public object SyncRoot => sync;

        public HdStoreData GetStore(string name) => Stores.FirstOrDefault(s => s.Name == name);

        /// <summary>
        /// Events of a store in a range (both ends included), up to Now, in time order.
        /// </summary>
        public List<EventReaderData> GetEvents(string store, TimeRangeUtc range, Func<EventReaderData, bool> filter = null)
        {
            long now = Now;
            lock (sync)
            {
                var data = GetStore(store);
                if (data == null)
                    return new List<EventReaderData>();
                return data.Events.Where(e => range.Contains(e.UtcTicks) && e.UtcTicks <= now && (filter == null || filter(e)))
                    .OrderBy(e => e).ToList();
            }
        }

        /// <summary>
        /// Marks the events of the request as acknowledged; one answer per store. A request with an acknowledged
        /// event's own ack stamp changes its comment (the event table keeps the stamp for a comment edit).
        /// </summary>
        public List<EventAckResponse> Acknowledge(EventAckRequest request)
        {
            string user = !string.IsNullOrEmpty(request.UserHd) ? request.UserHd : !string.IsNullOrEmpty(request.UserClient) ? request.UserClient : request.UserOs;
            var result = new List<EventAckResponse>();
            lock (sync)
            {
                foreach (string storeName in request.StoreNames.ToList())
                {
                    var store = GetStore(storeName);
                    if (store == null)
                        continue;
                    var done = new List<EventAckItem>();
                    foreach (var item in request.GetItems(storeName))
                    {
                        foreach (var e in store.Events.Where(e => e.Id == item.EventId && e.UtcTicks == item.Stamp && (!e.Ack || e.AckUtcTicks == request.AckStamp)))
                        {
                            e.Ack = true;
                            e.AckState = EventState.Acknowledged;
                            e.AckUtcTicks = request.AckStamp;
                            e.AckUser = user;
                            e.UserHd = request.UserHd; e.UserOs = request.UserOs; e.UserClient = request.UserClient;
                            e.AckComment = request.RawComment;
                            done.Add(item);
                        }
                    }
                    if (done.Count > 0)
                        result.Add(new EventAckResponse(request.RequestId, storeName, done, request.AckStamp, user, request.RawComment) { UserHd = request.UserHd, UserOs = request.UserOs, UserClient = request.UserClient });
                }
            }
            return result;
        }

        /// <summary>
        /// Adds a note to an event store, or changes the comment of the note named by EventId and Stamp.
        /// </summary>
        public bool Annotate(EventNoteRequest request)
        {
            lock (sync)
            {
                var store = GetStore(request.StoreName);
                if (!(store?.Store is EventReaderStore eventStore))
                    return false;
                long stamp = request.Stamp.Ticks;
                if (!string.IsNullOrEmpty(request.EventId))
                {
                    var note = store.Events.FirstOrDefault(e => e.Id == request.EventId && e.UtcTicks == stamp);
                    if (note != null)
                    {
                        note.Message = request.Comment;
                        return true;
                    }
                }
                // A new note: on the event signal named, else on the store's note signal.
                string noteId = !string.IsNullOrEmpty(request.EventId) && store.GetEventSignal(request.EventId) != null ? request.EventId : "[0:1]";
                var signal = store.GetEventSignal(noteId);
                if (signal == null)
                {
                    signal = new EventReaderSignal(noteId, new HdSegmentText("Note"), "", "", new[] { "User", "File" }, new string[0], new string[0], new string[0], true, true, false);
                    eventStore.Signals.Add(signal);
                }
                var data = new EventReaderData(Host, store.Name, noteId, stamp, signal.Text, "") { Message = request.Comment, Signal = signal };
                data.TextValues["User"] = request.UserHd ?? request.UserClient;
                if (!string.IsNullOrEmpty(request.FileName))
                    data.TextValues["File"] = request.FileName;
                store.Events.Add(data);
                return true;
            }
        }

        #region queries

        /// <summary>
        /// Runs an event query: the events its signals name, in its range, matching its expression.
        /// </summary>
        public List<EventReaderData> RunQuery(MultiEventQuery query, int maxResults, bool maxResultsPerEvent, bool sortAscending)
        {
            TimeRangeUtc range = query.Range;
            var found = new List<EventReaderData>();
            foreach (EventQuery q in query.Queries)
            {
                foreach (var (storeName, ids) in Selection(q.Event, q.Events))
                {
                    var hits = GetEvents(storeName, range, e => (ids == null || ids.Contains(e.Id)) && Matches(q.Expression, f => EventField(e, f)));
                    found.AddRange(hits);
                }
            }
            found = found.Distinct().ToList();
            found.Sort();
            if (!sortAscending)
                found.Reverse();
            if (maxResults > 0)
                found = maxResultsPerEvent
                    ? found.GroupBy(e => e.Store + "|" + e.Id).SelectMany(g => g.Take(maxResults)).ToList()
                    : found.Take(maxResults).ToList();
            return found;
        }

        /// <summary>
        /// Runs a time period query: the periods of the named time period configurations that
        /// overlap its range and match its expression.
        /// </summary>
        public List<TimePeriodRequestResponse> RunTimePeriodQuery(int requestId, MultiHdQuery query, int maxResults)
        {
            TimeRangeUtc range = query.Range;
            var result = new List<TimePeriodRequestResponse>();
            foreach (HdQuery q in query.Queries)
            {
                foreach (var (storeName, ids) in Selection(q.HdSignal, q.HdSignals))
                {
                    var store = GetStore(storeName);
                    if (store == null)
                        continue;
                    foreach (var config in store.Periods.Keys.Where(k => ids == null || ids.Contains(k)).ToList())
                    {
                        var periods = GetPeriods(storeName, config, range, p => Matches(q.Expression, f => PeriodField(p, f)));
                        if (maxResults > 0)
                            periods = periods.Take(maxResults).ToList();
                        result.Add(new TimePeriodRequestResponse(requestId, periods, storeName, config));
                    }
                }
            }
            for (int i = 0; i < result.Count; i++)
            {
                result[i].Order = i;
                result[i].Final = i == result.Count - 1;
            }
            if (result.Count == 0)
                result.Add(new TimePeriodRequestResponse(requestId, new List<TimePeriod>(), "", "", 0, true));
            return result;
        }

        /// <summary>
        /// Periods of a configuration that overlap a range (an open period lasts up to Now) and have started by Now.
        /// </summary>
        public List<TimePeriod> GetPeriods(string store, string config, TimeRangeUtc range, Func<TimePeriod, bool> filter = null)
        {
            long now = Now;
            lock (sync)
            {
                var data = GetStore(store);
                if (data == null || !data.Periods.TryGetValue(config, out var periods))
                    return new List<TimePeriod>();
                return periods.Where(p =>
                    {
                        long start = p.StartTime.Ticks;
                        long stop = p.EndTime.HasValue && p.EndTime.Value.Ticks <= now ? p.EndTime.Value.Ticks : now;
                        return start <= now && start <= range.StopTicks && stop >= range.StartTicks && (filter == null || filter(p));
                    })
                    .OrderBy(p => p.StartTime).Select(p => Visible(p, now)).ToList();
            }
        }

        // A period that ends after Now is still open.
        private static TimePeriod Visible(TimePeriod p, long now)
        {
            if (!p.EndTime.HasValue || p.EndTime.Value.Ticks <= now)
                return p;
            var open = new TimePeriod();
            open.Clone(p);
            open.EndTime = null;
            return open;
        }

        /// <summary>
        /// The stores and ids a query names: one signal (empty id or "[*]": the whole store) or several per store.
        /// </summary>
        private IEnumerable<(string store, HashSet<string> ids)> Selection(Query.SignalExpression single, Query.MultiExpression multi)
        {
            if (multi != null && multi.IdsPerStore.Count > 0)
            {
                foreach (var pair in multi.IdsPerStore)
                    yield return (pair.Key, new HashSet<string>(pair.Value.Select(SubId)));
            }
            else if (single != null && !string.IsNullOrEmpty(single.StoreName))
            {
                string id = SubId(single.Id);
                yield return (single.StoreName, string.IsNullOrEmpty(id) || id == "[*]" ? null : new HashSet<string> { id });
            }
        }

        private static string SubId(string id) =>
            HdId.IsHdId(id) ? (HdId.GetType(id) == HdChannelType.TimePeriodStore ? HdId.GetTimePeriodStoreName(id) : HdId.GetSubId(id)) : id;

        private static object EventField(EventReaderData e, string field)
        {
            switch (field)
            {
                case "Mt": return e.Message;
                case "C1": return e.Text?.Comment1;
                case "C2": return e.Text?.Comment2;
                case "Prio": return e.Priority;
            }
            return e.GetFieldValue(field);
        }

        private static object PeriodField(TimePeriod p, string field)
        {
            switch (field)
            {
                case "_Name": return p.Name;
                case "_StartTrigger": return p.StartTrigger;
                case "_StopTrigger": return p.StopTrigger;
            }
            return p.InfoFields?.FirstOrDefault(f => f.Name == field).Value;
        }

        /// <summary>
        /// Evaluates a query expression (groups of field-operator-value comparisons) on one item.
        /// </summary>
        public static bool Matches(Query.GroupableExpression expression, Func<string, object> field)
        {
            switch (expression)
            {
                case null:
                    return true;
                case Query.GroupExpression group:
                    if (group.Expressions.Count == 0)
                        return true;
                    return group.Type == Query.GroupType.And
                        ? group.Expressions.All(x => Matches(x, field))
                        : group.Expressions.Any(x => Matches(x, field));
                case Query.BinaryExpression binary:
                    object right = binary.Right is Query.VariableExpression v ? v.Value
                        : binary.Right is Query.FieldExpression rf ? field(rf.FieldName) : binary.Right;
                    if (right is Query.ValueExpression value)
                        right = value.Type == Query.FieldType.Float ? (object)(double)value.Float : value.Text;
                    return Compare(field(binary.Left.FieldName), binary.Operator.Type, right);
            }
            return false;
        }

        private static bool Compare(object left, Query.OperatorType op, object right)
        {
            if (left == null)
                return op == Query.OperatorType.NotEquals || op == Query.OperatorType.NotContains
                    || op == Query.OperatorType.NotBeginsWith || op == Query.OperatorType.NotEndsWith;
            if (right is double r && TryDouble(left, out double l))
            {
                switch (op)
                {
                    case Query.OperatorType.Equals: return l == r;
                    case Query.OperatorType.NotEquals: return l != r;
                    case Query.OperatorType.Less: return l < r;
                    case Query.OperatorType.LessOrEqual: return l <= r;
                    case Query.OperatorType.Greater: return l > r;
                    case Query.OperatorType.GreaterOrEqual: return l >= r;
                }
            }
            string ls = Convert.ToString(left, System.Globalization.CultureInfo.InvariantCulture) ?? "";
            string rs = Convert.ToString(right, System.Globalization.CultureInfo.InvariantCulture) ?? "";
            int c = string.Compare(ls, rs, StringComparison.OrdinalIgnoreCase);
            switch (op)
            {
                case Query.OperatorType.Equals: return c == 0;
                case Query.OperatorType.NotEquals: return c != 0;
                case Query.OperatorType.Less: return c < 0;
                case Query.OperatorType.LessOrEqual: return c <= 0;
                case Query.OperatorType.Greater: return c > 0;
                case Query.OperatorType.GreaterOrEqual: return c >= 0;
                case Query.OperatorType.Contains: return ls.IndexOf(rs, StringComparison.OrdinalIgnoreCase) >= 0;
                case Query.OperatorType.NotContains: return ls.IndexOf(rs, StringComparison.OrdinalIgnoreCase) < 0;
                case Query.OperatorType.BeginsWith: return ls.StartsWith(rs, StringComparison.OrdinalIgnoreCase);
                case Query.OperatorType.NotBeginsWith: return !ls.StartsWith(rs, StringComparison.OrdinalIgnoreCase);
                case Query.OperatorType.EndsWith: return ls.EndsWith(rs, StringComparison.OrdinalIgnoreCase);
                case Query.OperatorType.NotEndsWith: return !ls.EndsWith(rs, StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        private static bool TryDouble(object o, out double d)
        {
            if (o is string s)
                return double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d);
            try { d = Convert.ToDouble(o, System.Globalization.CultureInfo.InvariantCulture); return true; }
            catch (Exception) { d = 0; return false; }
        }

        #endregion
    }
}
