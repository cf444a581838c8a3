/*
 * Tracks time-period requests made through a TimePeriodReader and the state around them: live and
 * query requests by id, groups of live requests, the last receive time and a request-allowed flag
 * per store and config, and a cache of info field metadata scaled to the active unit system.
 * Connect must run first; until then the Add methods return -1 and the Send methods do nothing. A
 * live request is added, which blocks its store/config key, then sent with a callback, then
 * removed, which unblocks the key and reports whether its group is now empty. The request
 * dictionaries are guarded by requestLock, and a unit system change rewrites the scaling of cached
 * metadata in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.Client.View;
using qualelia.HD.Client;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.View.TimePeriodsTable.Data;

namespace qualelia.View.TimePeriodsTable
{
    /// <summary>
    /// Owns the TimePeriodReader it creates, so Dispose disconnects and disposes it.
    /// </summary>
    internal class RequestManager : IDisposable
    {
        /// <summary>
        /// Set by Connect and read directly by GetAllInfoFieldMetaData; null until Connect runs.
        /// </summary>
        private IHdReader hdReader;
        private readonly object requestLock = new object();

        /// <summary>
        /// Null before Connect and after Dispose; each request method checks it before use.
        /// </summary>
        private TimePeriodReader tpReader;
        private readonly Dictionary<int, LiveRequestData> liveRequests;
        private readonly Dictionary<int, TimePeriodQueryRequest> queryRequests;
        /// <summary>
        /// Maps a group Guid to the ids of its live requests; the entry is deleted once its last id
        /// is removed.
        /// </summary>
        private readonly Dictionary<Guid, List<int>> requestGroups;
        /// <summary>
        /// Keyed by GetKey and holding a tick count; the stored value only ever increases through
        /// UpdateLastReceiveTime.
        /// </summary>
        private readonly Dictionary<string, long> receiveTimes;
        /// <summary>
        /// False while a live request is outstanding for the key; a missing key counts as allowed.
        /// </summary>
        private readonly Dictionary<string, bool> requestAllowedStates;
        private readonly IUnitSystemManager unitSystemManager;
        /// <summary>
        /// Keyed as "store;config;metaDataId", a different format from GetKey.
        /// </summary>
        private readonly Dictionary<string, List<InfoFieldMetaData>> infoFieldMetaDataCache;


        public RequestManager(IViewHost3 host)
        {
            // The 'as' cast leaves the field null if the service is missing or of another type,
            // and unit scaling then falls back to identity values.
            unitSystemManager = host.GetService(typeof(IUnitSystemManager)) as IUnitSystemManager;
            if (unitSystemManager != null)
            {
                unitSystemManager.UnitSystemChanging += UnitSystemManagerOnUnitSystemChanging;
            }

            infoFieldMetaDataCache = new Dictionary<string, List<InfoFieldMetaData>>();

            hdReader = null;
            liveRequests = new Dictionary<int, LiveRequestData>();
            queryRequests = new Dictionary<int, TimePeriodQueryRequest>();
            requestGroups = new Dictionary<Guid, List<int>>();
            receiveTimes = new Dictionary<string, long>();
            requestAllowedStates = new Dictionary<string, bool>();
        }

        public void Connect(IHdReader hdReader)
        {
            this.hdReader = hdReader;

            // On reconnect the old reader is disconnected and disposed, and Reset clears requests,
            // receive times, allowed flags and cached metadata from the previous connection.
            if (tpReader != null)
            {
                tpReader.Disconnect();
                tpReader.Dispose();
                tpReader = null;
                Reset();
            }
            
            tpReader = new TimePeriodReader();
            tpReader.Connect(hdReader);
        }

        private void UnitSystemManagerOnUnitSystemChanging(object sender, EventArgs e)
        {
            UpdateInfoFieldMetaDataCache();
        }

        
        /// <summary>
        /// Any Guid serves as a group id; callers pass the same id to AddLiveRequest for requests
        /// that belong together.
        /// </summary>
        public static Guid NewRequestGroupId()
        {
            return Guid.NewGuid();
        }

        private void AddToRequestGroup(Guid requestGroupId, int requestId)
        {
            if (requestGroups.TryGetValue(requestGroupId, out var group))
            {
                group.Add(requestId);
            }
            else
            {
                requestGroups.Add(requestGroupId, new List<int> { requestId });
            }
        }

        /// <summary>
        /// Returns true only when this removal empties and deletes the group. With group {5, 7},
        /// removing 5 returns false and removing 7 then returns true; an unknown group returns
        /// false.
        /// </summary>
        private bool RemoveFromRequestGroup(Guid requestGroupId, int requestId)
        {
            if (!requestGroups.TryGetValue(requestGroupId, out var group))
                return false;

            group.Remove(requestId);
            if (!group.Any())
            {
                requestGroups.Remove(requestGroupId);
                return true;
            }

            return false;
        }
        
        public int AddLiveRequest(string storeName, string timePeriodConfigName, Guid requestGroupId, int maxResults)
        {
            lock (requestLock)
            {
                var key = GetKey(storeName, timePeriodConfigName);
                // Blocks this store/config so IsRequestAllowed returns false until
                // RemoveLiveRequest runs.
                requestAllowedStates[key] = false;

                // The range starts one tick after the last recorded receive time and ends now. If
                // the last receive time is 1000, the range is 1001 to the current UTC ticks; with
                // no record it starts at DateTime.MinValue.Ticks + 1, which is 1.
                var timeRange = new TimeRangeUtc(GetLastReceiveTime(storeName, timePeriodConfigName) + 1, DateTime.UtcNow.Ticks, true);
                
                if(tpReader == null)
                    return -1;
                var requestId = tpReader.NewRequestId();
                var request = new TimePeriodRequest(requestId, storeName, timePeriodConfigName, RequestMode.Live, timeRange, maxResults);
                
                // Dictionary.Add throws ArgumentException if the id is already present.
                liveRequests.Add(requestId, new LiveRequestData(request, requestGroupId));
                AddToRequestGroup(requestGroupId, requestId);
                return request.RequestId;
            }
        }

        /// <summary>
        /// Ids that were never added or were already removed are ignored without calling back.
        /// </summary>
        public void SendLiveRequest(int requestId, Action<TimePeriodRequestResponse> callback)
        {
            lock (requestLock)
            {
                if(tpReader == null)
                    return;
                if (liveRequests.TryGetValue(requestId, out LiveRequestData requestData))
                {
                    tpReader.Request(requestData.Request, callback);
                }
            }
        }
        
        /// <summary>
        /// Remove the live request, with this request the allowed request status will be reset.
        /// </summary>
        /// <param name="requestData">Model with all the needed info to remove the request.</param>
        /// <returns>'True' if all requests from the same group are removed, 'false' if not or no such group.</returns>
        public bool RemoveLiveRequest(LiveRequestData requestData)
        {
            // A null argument leaves all state untouched.
            if (requestData == null)
                return false;

            lock (requestLock)
            {
                var key = GetKey(requestData.StoreName, requestData.TimePeriodConfigName);
                // The flag is a single bool per key, so it is set to true even if other live
                // requests for the same key are still registered.
                requestAllowedStates[key] = true;
                
                var requestId = requestData.RequestId;
                var requestGroupId = requestData.RequestGroupId;

                liveRequests.Remove(requestId);
                return RemoveFromRequestGroup(requestGroupId, requestId);
            }
        }

        /// <summary>
        /// Returns null when the id is unknown.
        /// </summary>
        public LiveRequestData GetLiveRequestData(int requestId)
        {
            LiveRequestData requestData;
            lock (requestLock)
            {
                liveRequests.TryGetValue(requestId, out requestData);
            }
            return requestData;
        }

        public bool IsRequestAllowed(string storeName, string timePeriodConfigName)
        {
            lock (requestLock)
            {
                var key = GetKey(storeName, timePeriodConfigName);
                if (requestAllowedStates.TryGetValue(key, out var allowedRequest))
                    return allowedRequest;
                return true;
            }
        }


        /// <summary>
        /// The cast throws InvalidCastException if the query is not a MultiHdQuery.
        /// </summary>
        public int AddQueryRequest(IMultiHdQuery query, int maxResults)
        {
            TimePeriodQueryRequest request;
            lock (requestLock)
            {
                if(tpReader == null)
                    return -1;
                int requestId = tpReader.NewRequestId();
                request = new TimePeriodQueryRequest(requestId, RequestMode.Query, (MultiHdQuery)query, maxResults);
                queryRequests.Add(requestId, request);
            }
            return request.RequestId;
        }

        public void SendQueryRequest(int requestId, Action<TimePeriodRequestResponse> callback)
        {
            lock (requestLock)
            {
                if(tpReader == null)
                    return;
                // Unlike SendLiveRequest, a query is also skipped when the reader is not
                // connected.
                if (!tpReader.IsConnected())
                    return;
                if (queryRequests.TryGetValue(requestId, out var request))
                {
                    tpReader.Request(request, callback);
                }
            }
        }

        public void RemoveQueryRequest(int requestId)
        {
            lock (requestLock)
            {
                queryRequests.Remove(requestId);
            }
        }


        /// <summary>
        /// Builds a new list on every call, with one entry per metadata item of each period of each
        /// time store; stores that are not a TimeReaderStore are skipped. These entries get no unit
        /// scaling and are not cached.
        /// </summary>
        public List<InfoFieldMetaData> GetAllInfoFieldMetaData()
        {
            var metaDataList = new List<InfoFieldMetaData>();
            if (hdReader == null)
                return metaDataList;
            
            var readerStores = hdReader.GetAllowedStoreInfos(false, new[] { HdStoreType.Time });
            foreach (var readerStore in readerStores)
            {
                if (readerStore is TimeReaderStore store)
                {
                    foreach (var readerPeriod in store.TimePeriods)
                    {
                        foreach (var metaDataTpr in readerPeriod.MetaDataList)
                        {
                            var metaDataTp = new TimePeriodMetaData(metaDataTpr);
                            var infoFieldMetaData = new InfoFieldMetaData(store.Id.StoreName, readerPeriod.Name, metaDataTp);
                            metaDataList.Add(infoFieldMetaData);
                        }
                    }
                }
            }

            return metaDataList;
        }
        

        public List<InfoFieldMetaData> GetInfoFieldMetaData(string storeName, string timePeriodConfigName, int metaDataId)
        {
            // For example, store "A", config "B" and id 3 give the key "A;B;3".
            var key = storeName + ";" + timePeriodConfigName + ";" + metaDataId;
            var metaDataList = new List<InfoFieldMetaData>();
            if (tpReader == null)
                return metaDataList;
            lock (requestLock)
            {
                // The cached list instance itself is returned, so callers see later in-place unit
                // updates.
                if (infoFieldMetaDataCache.TryGetValue(key, out var infoFieldMetaDataList))
                    return infoFieldMetaDataList;

                var requestedMetaDataList = tpReader.GetMetaData(storeName, timePeriodConfigName, metaDataId);
                // A null from the reader returns an empty list and caches nothing, so the next
                // call asks the reader again.
                if(requestedMetaDataList == null)
                    return metaDataList;
            
                foreach (var metaData in requestedMetaDataList)
                {
                    var infoFieldMetaData = new InfoFieldMetaData(storeName, timePeriodConfigName, metaData);
                    // Scaling is applied before caching so cached entries always carry the current
                    // unit system values.
                    UpdateUnitSystemValues(infoFieldMetaData);
                    metaDataList.Add(infoFieldMetaData);
                }
                infoFieldMetaDataCache.Add(key, metaDataList);
            }

            return metaDataList;
        }

        /// <summary>
        /// Mutates the cached objects in place, so lists already handed out by GetInfoFieldMetaData
        /// reflect the new unit system.
        /// </summary>
        private void UpdateInfoFieldMetaDataCache()
        {
            foreach (var listData in infoFieldMetaDataCache)
            {
                foreach (var metaData in listData.Value)
                {
                    UpdateUnitSystemValues(metaData);
                }
            }
        }

        private void UpdateUnitSystemValues(InfoFieldMetaData metaData)
        {
            // Falls back to identity scaling (empty unit, factor 1, offset 0) when there is no
            // manager, unit systems are disabled, or the unit is not found in the active system.
            if (unitSystemManager != null && unitSystemManager.UnitSystemEnabled
                && unitSystemManager.GetUnitInActiveUnitSystem(metaData.StoreName, metaData.UnitId, out string scaledUnit, out double unitfactor, out double unitOffset))
            {
                metaData.ScaledUnit = scaledUnit;
                metaData.UnitFactor = unitfactor;
                metaData.UnitOffset = unitOffset;
            }
            else
            {
                metaData.ScaledUnit = string.Empty;
                metaData.UnitFactor = 1;
                metaData.UnitOffset = 0;
            }
        }


        /// <summary>
        /// Called from AddLiveRequest while requestLock is held. DateTime.MinValue.Ticks is 0.
        /// </summary>
        private long GetLastReceiveTime(string storeName, string timePeriodConfigName)
        {
            var key = GetKey(storeName, timePeriodConfigName);

            if (receiveTimes.TryGetValue(key, out long lastReceiveTime))
            {
                return lastReceiveTime;
            }

            return DateTime.MinValue.Ticks;
        }
        
        /// <summary>
        /// Updates the last received time if the requestedTime exceeds the RecieveTime.
        /// </summary>
        /// <param name="storeName">The store name.</param>
        /// <param name="timePeriodConfigName">The time period config name.</param>
        /// <param name="lastRequestTime">The last time that was requested.</param>
        public void UpdateLastReceiveTime(string storeName, string timePeriodConfigName, long lastRequestTime)
        {
            lock (requestLock)
            {
                var key = GetKey(storeName, timePeriodConfigName);
                // The stored time only moves forward: with 500 stored, passing 400 keeps 500 and
                // passing 600 stores 600.
                if (!receiveTimes.TryGetValue(key, out long receiveTime) || lastRequestTime > receiveTime)
                {
                    receiveTimes[key] = lastRequestTime;
                }
            }
        }

        private static string GetKey(string storeName, string timePeriodConfigName)
        {
            // Store "A" and config "B" give the key "A\B".
            return storeName + @"\" + timePeriodConfigName;
        }


        /// <summary>
        /// Clears the per-request and cache state but leaves requestGroups and the reader in place.
        /// </summary>
        public void Reset()
        {
            lock (requestLock)
            {
                liveRequests.Clear();
                queryRequests.Clear();
                receiveTimes.Clear();
                requestAllowedStates.Clear();
                infoFieldMetaDataCache.Clear();
            }
        }

        /// <summary>
        /// After Dispose, tpReader is null, so the Add methods return -1 and the Send methods
        /// return without sending.
        /// </summary>
        public void Dispose()
        {
            lock (requestLock)
            {
                if (unitSystemManager != null)
                {
                    unitSystemManager.UnitSystemChanging -= UnitSystemManagerOnUnitSystemChanging;
                }
                if (tpReader != null)
                {
                    tpReader.Disconnect();
                    tpReader.Dispose();
                    tpReader = null;
                }
            }
        }
    }
}
