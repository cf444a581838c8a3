// Stand-in for the HD server's time period service (IHdTimePeriodContract) in the client's process:
// live and query requests for time periods are answered through the caller's IHdTimePeriodCallback
// from the HD server stand-in's data; periods can be written, updated and removed.
// A reader library gets one from HdReader: (reader as IServiceProvider).GetService(
// typeof(Func<IHdTimePeriodCallback, IHdTimePeriodContract>)), called with its callback.
using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.HD.Common;
using qualelia.Utilities;

namespace qualelia.HdServer.Stub
{
    public class HdTimePeriodService : IHdTimePeriodContract
    {
        private readonly HdServer server;
        private readonly IHdTimePeriodCallback callback;
        private readonly Dictionary<string, SignalIdCollection> subsets = new Dictionary<string, SignalIdCollection>();
        private TimePeriodWriterConfig pendingConfig, activeConfig;

        public HdTimePeriodService(HdServer server, IHdTimePeriodCallback callback)
        {
            this.server = server;
            this.callback = callback;
        }

        #region session and login

        public void Connect(string version, string info) { }
        public string GetHdVersion() => server.Version;
        public List<string> GetSupportedFeatures(List<string> clientFeatures) => new List<string> { ReaderFeature.TimePeriod.Tag, ReaderFeature.TimePeriodSignalSubset.Tag };
        public void Ping() { }
        public void Disconnect() { }
        public SystemMetaData GetSystemInformation() => new SystemMetaData { Alias = server.Host };
        public Guid GetServerInstanceId() => server.InstanceId;
        public bool IsAdminActive() => false;

        public void LoginUser(HdUserType type, string userName, string password)
        {
            if (!VerifyUser(type, userName, password))
                throw new UnauthorizedAccessException("Unknown user or wrong password: " + userName);
            lock (server.SyncRoot)
                server.CurrentUser = server.Users.First(u => u.UserName == userName);
        }

        public bool VerifyUser(HdUserType type, string userName, string password)
        {
            lock (server.SyncRoot)
                return userName != null && server.Passwords.TryGetValue(userName, out string stored) && stored == (password ?? "");
        }

        public HdUser GetCurrentUser() => server.CurrentUser;

        #endregion

        /// <summary>
        /// Answers a live request (periods of one configuration in a range) or a query request through the callback.
        /// </summary>
        public void Request(HdReaderRequest request)
        {
            switch (request)
            {
                case TimePeriodRequest live:
                    var periods = server.GetPeriods(live.StoreName, live.TimePeriodConfigName, live.Range);
                    // The newest periods when there are more than asked for.
                    if (live.MaxResults > 0 && periods.Count > live.MaxResults)
                        periods = periods.Skip(periods.Count - live.MaxResults).ToList();
                    callback?.Response(new TimePeriodRequestResponse(live.RequestId, periods, live.StoreName, live.TimePeriodConfigName, 0, true));
                    break;
                case TimePeriodQueryRequest query:
                    foreach (var response in server.RunTimePeriodQuery(query.RequestId, query.Query, query.MaxResults))
                    {
                        if (query.SortOrder == HdSortOrder.Descending)
                            response.Data.Reverse();
                        callback?.Response(response);
                    }
                    break;
            }
        }

        public List<string> GetTimePeriodConfigNames(string storeName)
        {
            lock (server.SyncRoot)
                return server.GetStore(storeName)?.Periods.Keys.ToList() ?? new List<string>();
        }

        public bool SetSignalsSubset(string storeName, string timePeriodName, SignalIdCollection signalIds)
        {
            subsets[storeName + "|" + timePeriodName] = signalIds;
            return true;
        }

        public SignalIdCollection GetSignalsSubset(string storeName, string timePeriodConfigName) =>
            subsets.TryGetValue(storeName + "|" + timePeriodConfigName, out var ids) ? ids : new SignalIdCollection();

        #region writing

        public bool SetConfigAsync(TimePeriodWriterConfig timePeriodConfig)
        {
            pendingConfig = timePeriodConfig;
            return server.GetStore(timePeriodConfig?.StoreId?.StoreName) != null;
        }

        /// <summary>
        /// Makes the configuration set last the one Write adds to (a new configuration starts without periods).
        /// </summary>
        public bool ActivateConfigAsync()
        {
            if (pendingConfig == null)
                return false;
            activeConfig = pendingConfig;
            lock (server.SyncRoot)
            {
                var store = server.GetStore(activeConfig.StoreId.StoreName);
                if (store == null)
                    return false;
                if (!store.Periods.ContainsKey(activeConfig.Config.Name))
                    store.Periods[activeConfig.Config.Name] = new List<TimePeriod>();
            }
            return true;
        }

        private List<TimePeriod> Periods(string store, string config)
        {
            var data = server.GetStore(store);
            return data != null && data.Periods.TryGetValue(config ?? "", out var list) ? list : null;
        }

        public TimePeriodResponse Write(TimePeriodWriterData timePeriod)
        {
            lock (server.SyncRoot)
            {
                var list = activeConfig == null ? null : Periods(activeConfig.StoreId.StoreName, activeConfig.Config.Name);
                if (list == null)
                    return new TimePeriodResponse(false, true, "No time period configuration is active");
                var period = new TimePeriod(timePeriod) { Id = list.Count == 0 ? 1 : list.Max(p => p.Id) + 1 };
                list.Add(period);
                return new TimePeriodResponse(period, true);
            }
        }

        /// <summary>
        /// Changes the period with the id of the given one: all its fields, or with fieldsToUpdate only the info fields named.
        /// </summary>
        public TimePeriodResponse UpdateTimePeriod(string storeName, string timePeriodConfigName, TimePeriod timePeriod, string[] fieldsToUpdate = null)
        {
            lock (server.SyncRoot)
            {
                var stored = Periods(storeName, timePeriodConfigName)?.FirstOrDefault(p => p.Id == timePeriod.Id);
                if (stored == null)
                    return new TimePeriodResponse(false, false, "Unknown time period " + timePeriod.Id);
                if (fieldsToUpdate == null)
                    stored.Clone(timePeriod);
                else
                {
                    var infos = stored.InfoFields.Where(f => !fieldsToUpdate.Contains(f.Name)).ToList();
                    infos.AddRange(timePeriod.InfoFields.Where(f => fieldsToUpdate.Contains(f.Name)));
                    stored.InfoFields = infos;
                }
                return new TimePeriodResponse(stored, true);
            }
        }

        public void AsyncRemoveTimePeriods(string storeName, string timePeriodConfigName, List<long> ids)
        {
            lock (server.SyncRoot)
                Periods(storeName, timePeriodConfigName)?.RemoveAll(p => ids.Contains(p.Id));
            callback?.RemoveOperationFinished();
        }

        public void AsyncRemoveTimePeriodsRange(string storeName, string timePeriodConfigName, TimeRangeUtc range, bool removeOpen, bool startInRange, bool endInRange)
        {
            lock (server.SyncRoot)
                Periods(storeName, timePeriodConfigName)?.RemoveAll(p =>
                    (p.EndTime.HasValue || removeOpen)
                    && (!startInRange || range.Contains(p.StartTime.Ticks))
                    && (!endInRange || (p.EndTime.HasValue && range.Contains(p.EndTime.Value.Ticks))));
            callback?.RemoveOperationFinished();
        }

        public void AsyncRemoveTimePeriodInfoFields(string storeName, string timePeriodConfigName, ICollection<string> dbColumnNames)
        {
            lock (server.SyncRoot)
                foreach (var p in Periods(storeName, timePeriodConfigName) ?? new List<TimePeriod>())
                    p.InfoFields = p.InfoFields.Where(f => !dbColumnNames.Contains(f.Name)).ToList();
            callback?.RemoveOperationFinished();
        }

        #endregion

        #region reading

        public TimePeriodResponse GetMatchingTimePeriods(string storeName, string timePeriodConfigName, TimeRangeUtc range, List<TimePeriodInfoField> infoFields) =>
            new TimePeriodResponse(server.GetPeriods(storeName, timePeriodConfigName, range, p => infoFields == null
                || infoFields.All(f => p.InfoFields.Any(i => i.Name == f.Name && Equals(i.Value?.ToString(), f.Value?.ToString())))), true);

        public TimePeriodResponse GetOpenTimePeriods(string storeName, string timePeriodConfigName) =>
            new TimePeriodResponse(server.GetPeriods(storeName, timePeriodConfigName, TimeRangeUtc.Infinite).Where(p => !p.EndTime.HasValue).ToList(), true);

        public TimePeriod GetTimePeriod(string storeName, string timePeriodStoreName, long timePeriodId) =>
            server.GetPeriods(storeName, timePeriodStoreName, TimeRangeUtc.Infinite).FirstOrDefault(p => p.Id == timePeriodId);

        public List<TimePeriodMetaData> GetMetaData(string storeName, string timePeriodConfigName, int metaId) =>
            GetCurrentMetaData(storeName, timePeriodConfigName);

        public List<TimePeriodMetaData> GetCurrentMetaData(string storeName, string timePeriodConfigName) =>
            (server.GetStore(storeName)?.Store as TimeReaderStore)?.TimePeriods.FirstOrDefault(p => p.Name == timePeriodConfigName)?.MetaDataList
            ?? new List<TimePeriodMetaData>();

        #endregion
    }
}
