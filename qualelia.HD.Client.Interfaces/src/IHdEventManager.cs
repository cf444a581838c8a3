/*
 * Declares the event-store client contract: listing event and dynamic-event stores, looking up
 * signals and text, reading and replacing saved queries, and registering subsets with a callback.
 * The live, query, alarm and Pareto request builders each return an int, while the send and cancel
 * methods take an int request id plus a response callback.
 */
using System;
using System.Collections.Generic;
using System.IO;

using qualelia.HD.Common;
using qualelia.HD.Common.Query;

namespace qualelia.HD.Client.Interfaces
{
    public interface IHdEventManager
    {
        string[] GetStoreNames();

        string[] GetDynEventStoreNames();

        bool SignalExists(string hdId);

        IEventReaderSignal GetReaderSignal(string eventId);

        HdSegmentText GetSignalText(string eventId);

        List<MultiEventQuery> GetQueries();

        /// <summary>
        /// force defaults to false when it is omitted.
        /// </summary>
        int SetQueries(List<MultiEventQuery> oldQueries, List<MultiEventQuery> newQueries, bool force = false);

        List<FieldExpression> GetQueryFields(string eventId);

        void AddSubset(EventStoreSubset subset, Action<string, int> callback);

        void RemoveSubset(int subsetId);

        /// <summary>
        /// When maxResults is omitted, the request is capped at 100 results.
        /// </summary>
        int AddLiveRequest(int subsetId, TimeRangeUtc range, int maxResults = 100);

        int AddQueryRequest(MultiEventQuery query, int maxResults = 100, bool maxResultsPerEvent = false, bool sortAscending = false);

        int AddAlarmLiveRequest(int subsetId, TimeRangeUtc range, bool inclOutgoing);

        int AddParetoRequest(int subsetId, TimeRangeUtc range, bool alarmsOnly);

        void SendParetoRequest(int requestId, Action<ParetoResponse> callback);

        void SendRequest(int requestId, Action<EventResponse> callback);

        void CancelRequest(int requestId);

        bool Acknowledge(EventAckRequest request);

        bool Annotate(EventNoteRequest request);

        bool GetBlob(EventReaderData data, string fieldBlob, string fieldBlobName, Stream writeStream);
    }
}
