/*
 * Defines the subset, cancel, acknowledge, note and time-period request messages, all DataContract
 * types deriving from EventRequest or HdReaderRequest. EventStoreSubset selects events in one
 * store by ids and info-field filters, and compares by content regardless of order.
 * EventAckRequest groups acknowledged items by store name as events are added one at a time.
 * EventNoteRequest keeps its timestamp as UTC ticks behind a DateTime property. The time-period
 * requests store enum settings as int members and expose them through typed properties.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    #region Subsets

    [DataContract]
    public class EventStoreSubset : IEquatable<EventStoreSubset>
    {
        [DataMember]
        public string StoreName;

        [DataMember]
        public List<string> EventIds;

        [DataMember]
        public List<InfoFieldFilter> Filters;

        /// <summary>
        /// The id and filter sequences are copied into new lists. Null inputs stay null, which
        /// Equals treats as distinct from an empty list.
        /// </summary>
        public EventStoreSubset(string storeName, IEnumerable<string> eventIds, IEnumerable<InfoFieldFilter> filters)
        {
            StoreName = storeName;
            EventIds = eventIds != null ? new List<string>(eventIds) : null;
            Filters = filters != null ? new List<InfoFieldFilter>(filters) : null;
        }

        /// <summary>
        /// Store names must match exactly. The id lists must be both null, or both non-null with
        /// equal counts and every id of the other present here. The filters follow the same null
        /// rules and are then compared by membership.
        /// </summary>
        public bool Equals(EventStoreSubset other)
        {
            if (other == null ||
                StoreName != other.StoreName)
                return false;

            if (EventIds != null || other.EventIds != null)
            {
                //not both null
                if (EventIds == null || other.EventIds == null)
                    return false;

                if (EventIds.Count != other.EventIds.Count)
                    return false;

                // Membership is checked through a set, so order is ignored, and so is the number
                // of times an id repeats. ["a","a","b"] and ["a","b","b"] have equal counts and
                // compare equal.
                HashSet<string> set = new HashSet<string>(EventIds);
                foreach (string s in other.EventIds)
                {
                    if (!set.Contains(s))
                        return false;
                }
            }

            if (Filters == null && other.Filters == null)
                return true;//filters & othersfilters are null -> same

            if (Filters == null || other.Filters == null)
                return false; //filters or othersfilters are null but not both -> different

            if (Filters.Count != other.Filters.Count)
                return false;

            // List.Contains relies on InfoFieldFilter's own equality to match filters.
            foreach (InfoFieldFilter f in other.Filters)
            {
                if (!Filters.Contains(f))
                    return false;
            }

            return true;
        }
    }

    [DataContract]
    public class EventAddSubsetRequest : EventRequest
    {
        [DataMember]
        public EventStoreSubset Subset;

        public EventAddSubsetRequest(int requestId, EventStoreSubset subset)
            : base(requestId)
        {
            Subset = subset;
        }
    }

    [DataContract]
    public class EventRemoveSubsetRequest : EventRequest
    {
        [DataMember]
        public int SubsetId;

        public EventRemoveSubsetRequest(int requestId, int subsetId) 
            : base(requestId)
        {
            this.SubsetId = subsetId;
        }
    }

    [DataContract]
    public class EventCancelRequest : EventRequest
    {
        [DataMember]
        public int CancelId;

        public EventCancelRequest(int requestId, int cancelId)
            : base(requestId)
        {
            this.CancelId = cancelId;
        }
    }
    #endregion

    #region Acknowledge

    /// <summary>
    /// One acknowledged event: its id and its UtcTicks, as filled in by EventAckRequest.Add.
    /// </summary>
    [DataContract]
    public struct EventAckItem
    {
        [DataMember]
        public long Stamp;

        [DataMember]
        public string EventId;

        public EventAckItem(string eventId, long stamp)
        {
            this.Stamp = stamp;
            this.EventId = eventId;
        }
    }

    [DataContract]
    public class EventAckRequest : EventRequest
    {
        [DataMember]
        public long AckStamp;

        [DataMember]
        public string RawComment; // comment as selected in UI. This is used to write the audit trail to HD

        /// <summary>
        /// The Name values fix the wire names, so renaming these C# fields does not change the
        /// serialized form.
        /// </summary>
        [DataMember(Name = "HdUserName")]
        public string UserHd;

        [DataMember(Name = "OsUserName")]
        public string UserOs;

        [DataMember(Name = "ClientUserName")]
        public string UserClient;

        [DataMember]
        private Dictionary<string, List<EventAckItem>> dict;

        /// <summary>
        /// Acknowledgements are not tied to a request id. The acknowledgement time is taken from
        /// the clock when the request is created.
        /// </summary>
        public EventAckRequest() : base(-1)
        {
            this.AckStamp = DateTime.UtcNow.Ticks;
            this.dict = new Dictionary<string,List<EventAckItem>>();
        }

        /// <summary>
        /// Only stores that received at least one Add appear here.
        /// </summary>
        public IEnumerable<string> StoreNames
        {
            get { return dict.Keys; }
        }

        public int ItemCount
        {
            get
            {
                int count = 0;
                foreach(List<EventAckItem> list in dict.Values)
                {
                    count += list.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// The first item for a store creates that store's list, and later items append to it. The
        /// same event added twice is kept twice. data.Store must not be null, because Dictionary
        /// rejects null keys.
        /// </summary>
        public void Add(EventReaderData data)
        {
            List<EventAckItem> list;
            dict.TryGetValue(data.Store, out list);
            if (null == list)
            {
                list = new List<EventAckItem>();
                dict.Add(data.Store, list);
            }

            list.Add(new EventAckItem(data.Id, data.UtcTicks));
        }

        /// <summary>
        /// Returns null, not an empty list, for a store that was never added. Otherwise it returns
        /// the live list held by this request.
        /// </summary>
        public List<EventAckItem> GetItems(string storeName)
        {
            List<EventAckItem> list;
            dict.TryGetValue(storeName, out list);
            return list;
        }
    }

    [DataContract]
    public class EventNoteRequest : EventRequest
    {
        [DataMember]
        public string StoreName;

        [DataMember]
        public string EventId;      // if empty: new note, create one

        [DataMember]
        private long stampUtc;      // new notes: Utc store time, edit notes: note id

        [DataMember]
        public string Comment;

        [DataMember]
        public string File; // file content

        [DataMember]
        public string FileName; // original file name

        [DataMember]
        public string UserHd;

        [DataMember]
        public string UserOs;

        [DataMember]
        public string UserClient;

        /// <summary>
        /// Until Stamp is set, a note is stamped with the current UTC time.
        /// </summary>
        public EventNoteRequest()
            : base(-1)
        {
            stampUtc = DateTime.UtcNow.Ticks;
        }

        /// <summary>
        /// The getter always yields a DateTimeKind.Utc value. The setter converts first: Local and
        /// Unspecified values are treated as local time, while Utc values keep their ticks.
        /// </summary>
        public DateTime Stamp
        {
            get { return new DateTime(stampUtc, DateTimeKind.Utc); }
            set { stampUtc = value.ToUniversalTime().Ticks; }
        }
    }

    #endregion

    #region Time Period

    [DataContract]
    public class TimePeriodRequest : HdReaderRequest
    {
        [DataMember]
        public string StoreName;

        [DataMember]
        public string TimePeriodConfigName;

        [DataMember]
        public TimeRangeUtc Range;

        [DataMember]
        public int MaxResults;

        [DataMember]
        public int Mode;

        /// <summary>
        /// The mode is stored as an int for the wire; RequestMode casts it back.
        /// </summary>
        public TimePeriodRequest(int requestId, string storeName, string timePeriodConfigName, RequestMode mode,
            TimeRangeUtc range, int maxResults)
            : base(requestId)
        {
            this.Range = range;
            this.StoreName = storeName;
            this.TimePeriodConfigName = timePeriodConfigName;
            this.MaxResults = maxResults;
            this.Mode = (int)mode;
        }

        public RequestMode RequestMode
        {
            get { return (RequestMode)Mode; }
        }
    }

    [DataContract]
    public class TimePeriodQueryRequest : HdReaderRequest
    {
        [DataMember]
        public MultiHdQuery Query;

        [DataMember]
        public int MaxResults;

        [DataMember]
        public int Mode;

        /// <summary>
        /// These members are private but still serialized through DataMember. The sort order
        /// travels as an int and is exposed through the typed SortOrder property.
        /// </summary>
        [DataMember]
        int sortOrder;

        [DataMember]
        List<string> infoFieldsFilter;

        [DataMember]
        bool excludeAttached;   // to select only not attached signals when true

        /// <summary>
        /// Defaults: no info-field filter, HdSortOrder.None, and attached signals included.
        /// </summary>
        public TimePeriodQueryRequest(int requestId, RequestMode mode, MultiHdQuery query, int maxResults)
            : this(requestId, mode, query, maxResults, null, HdSortOrder.None)
        {
        }

        public TimePeriodQueryRequest(int requestId, RequestMode mode, MultiHdQuery query, int maxResults, List<string> infoFieldsFilter, HdSortOrder sortOrder) 
            : this(requestId, mode, query, maxResults, infoFieldsFilter, sortOrder, false)
        {
        }

        public TimePeriodQueryRequest(int requestId, RequestMode mode, MultiHdQuery query, int maxResults, List<string> infoFieldsFilter, HdSortOrder sortOrder, bool excludeAttached)
            : base(requestId)
        {
            this.MaxResults = maxResults;
            this.Mode = (int)mode;
            this.Query = query;
            this.SortOrder = sortOrder;
            this.InfoFieldsFilter = infoFieldsFilter;
            this.excludeAttached = excludeAttached;
        }

        public RequestMode RequestMode
        {
            get { return (RequestMode)Mode; }
        }

        public HdSortOrder SortOrder
        {
            // The cast is unchecked in both directions.
            get { return (HdSortOrder)sortOrder; }
            set { sortOrder = (int)value; }
        }

        public List<string> InfoFieldsFilter
        {
            get { return infoFieldsFilter; }
            set { infoFieldsFilter = value; }
        }

        public bool ExcludeAttached
        {
            get { return excludeAttached; }
        }
    }
    #endregion
}
