// Stand-in for the HD reader library (IHdReaderWF / IHdReader) connected to the HD server stand-in in
// the client's process: it lists the server's stores and signals, hands out its event, channel and user
// managers, and raises Advance with the server clock about every AdvanceSpan while connected.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using qualelia.HD.Client.Forms.HdSignalTree;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;

namespace qualelia.HdServer.Stub
{
    public class HdReader : IHdReaderWF, IServiceProvider
    {
        private static readonly ReaderFeature[] Features =
        {
            ReaderFeature.Time, ReaderFeature.Event, ReaderFeature.EventAck, ReaderFeature.EventNote, ReaderFeature.EventQuery,
            ReaderFeature.FieldsEventQuery, ReaderFeature.ComputedValue, ReaderFeature.UserManagement, ReaderFeature.TimePeriod,
            ReaderFeature.HdQueryUM, ReaderFeature.StoreInfo, ReaderFeature.DynEvent,
        };

        private readonly HdEventManager eventManager;
        private readonly HdChannelManager channelManager;
        private readonly HdUserManager userManager;
        private Timer advanceTimer;
        private bool connected;

        public HdReader(HdServer server)
        {
            Server = server;
            eventManager = new HdEventManager(this);
            channelManager = new HdChannelManager(this);
            userManager = new HdUserManager(this);
        }

        public HdServer Server { get; }

        #region connection

        public bool ShowConnectionError { get; set; }
        public HdUserLoginOptions UserLoginOptions { get; set; } = HdUserLoginOptions.Never;
        public HdUserLoginInfo UserLoginInfo { get; } = new HdUserLoginInfo();
        public event Action UserLogin;
        public string ConnectionInfoSuffix { get; set; } = "";
        public string ClientVersion { get; set; } = "";
        public ICollection<string> StoreFilter { get; set; }
        public event Action ConnectionChanged;
        public string ServerHost => connected ? Server.Host : "";
        public int ServerPort => connected ? Server.Port : 0;
        public string Version => Server.Version;
        public string ConnectionError { get; private set; } = "";
        public Bitrate Throughput => default(Bitrate);
        public bool DisableAutoReconnect { get; set; }
        public string DisplayName => Server.Host + ConnectionInfoSuffix;
        public Guid ServerInstanceId => Server.InstanceId;
        public IHdTimeSynchronizer TimeSynchronizer { get; } = new HdTimeSynchronizer();
        public TimeSpan AdvanceSpan { get; set; } = TimeSpan.FromSeconds(1);

        public void Connect(string serverHost, int serverPort, ICollection<string> storeFilter) =>
            ConnectEx(serverHost, serverPort, storeFilter);

        /// <summary>
        /// Connects when host and port are the stand-in server's (an empty host or port 0 takes them as they are).
        /// </summary>
        public HdConnectResult ConnectEx(string serverHost, int serverPort, ICollection<string> storeFilter)
        {
            if ((!string.IsNullOrEmpty(serverHost) && !string.Equals(serverHost, Server.Host, StringComparison.OrdinalIgnoreCase))
                || (serverPort != 0 && serverPort != Server.Port))
            {
                ConnectionError = "No HD server at " + serverHost + ":" + serverPort;
                return HdConnectResult.ConnectionFailure;
            }
            StoreFilter = storeFilter;
            ConnectionError = "";
            connected = true;
            advanceTimer?.Dispose();
            advanceTimer = new Timer(_ => RaiseAdvance(), null, AdvanceSpan, AdvanceSpan);
            ConnectionChanged?.Invoke();
            return HdConnectResult.Connected;
        }

        public object Authenticate(object obj) => obj;

        public bool IsConnected() => connected;

        public void Disconnect()
        {
            if (!connected)
                return;
            connected = false;
            advanceTimer?.Dispose();
            advanceTimer = null;
            ConnectionChanged?.Invoke();
        }

        public bool StartAutoReconnect() => false;

        public void Dispose() => Disconnect();

        #endregion

        #region features

        public bool CheckReaderFeature(ReaderFeature feature) => Supports(feature);
        public bool Supports(ReaderFeature feature) => feature != null && Features.Any(f => f.Tag == feature.Tag);
        public bool Supports(List<ReaderFeature> features) => features.All(Supports);
        public List<ReaderFeature> GetSupportedReaderFeatures() => Features.ToList();

        #endregion

        #region advance and events

        public event Action<IList<string>, IList<long>> Advance;
        public event Action SignalsUpdated;
        public event Action<string> SignalDataUpdated;
        public event Action<HdReaderStore, IEnumerable<HdReaderSignal>> DynSignalsAdded;
        public event Action<HdNotification> Notify;
        public event Action<EventAckResponse> Acknowledged;

        /// <summary>
        /// Tells the readers that every store holds data up to the server clock, and answers the scrolling channel requests.
        /// </summary>
        public void RaiseAdvance()
        {
            if (!connected)
                return;
            long now = Server.Now;
            var names = VisibleStores().Select(s => s.Name).ToList();
            Advance?.Invoke(names, names.Select(n => now).ToList());
            channelManager.Advance(now);
        }

        internal void OnAcknowledged(EventAckResponse response) => Acknowledged?.Invoke(response);

        internal void OnSignalDataUpdated(string id) => SignalDataUpdated?.Invoke(id);

        #endregion

        #region stores and signals

        private IEnumerable<HdStoreData> VisibleStores() =>
            connected ? Server.Stores.Where(s => StoreFilter == null || StoreFilter.Count == 0 || StoreFilter.Contains(s.Name)) : Enumerable.Empty<HdStoreData>();

        private static bool OfType(HdReaderStore store, HdStoreType[] types) =>
            types == null || types.Length == 0 || types.Any(t => t.Equals(store.Type) || t.ToString() == store.Type.ToString());

        public IEnumerable<string> GetStoreNames(bool includeDiagnostic) => VisibleStores().Select(s => s.Name).ToList();

        public IEnumerable<string> GetAllowedStoreNames(bool includeDiagnostic, bool ignoreUserRights, params HdStoreType[] typeFilter) =>
            VisibleStores().Where(s => OfType(s.Store, typeFilter)).Select(s => s.Name).ToList();

        public List<HdReaderStore> Stores => VisibleStores().Select(s => s.Store).ToList();
        public HdReaderStore GetStore(string storeName) => VisibleStores().FirstOrDefault(s => s.Name == storeName)?.Store;
        public HdReaderStore GetStoreInfo(string storeName) => GetStore(storeName);
        public HdReaderStore GetAllowedStore(string storeName) => GetStore(storeName);
        public List<HdReaderStore> AllowedStores => Stores;

        public List<HdReaderStore> GetAllowedStoreInfos(bool includeDiagnostic, params HdStoreType[] allowedTypes) =>
            VisibleStores().Where(s => OfType(s.Store, allowedTypes)).Select(s => s.Store).ToList();

        public List<EventConfig> EventConfigs => VisibleStores().Where(s => s.Store is EventReaderStore).Select(s => GetEventConfig(s.Name)).ToList();

        public EventConfig GetEventConfig(string storeName) =>
            GetStore(storeName) is EventReaderStore ? new EventConfig(storeName) : null;

        private HdReaderSignal FindSignal(string idSignal)
        {
            var store = GetStore(HdId.GetStoreName(idSignal));
            // The sub id may name an aggregate after ';'.
            string sub = HdId.GetSubId(idSignal);
            return store?.GetSignals().FirstOrDefault(s => s.Id == sub || s.Id == sub.Split(';')[0]);
        }

        /// <summary>
        /// "server -> store -> name" as far as the permissions allow (Forced or Allowed include the part).
        /// </summary>
        public string GetDisplayName(string idSignal, HdSignalNamePermissions incServerName = HdSignalNamePermissions.Allowed,
            HdSignalNamePermissions incStoreName = HdSignalNamePermissions.Allowed, bool incAggregate = true)
        {
            var signal = FindSignal(idSignal);
            string name = signal?.Text?.Name;
            if (string.IsNullOrEmpty(name))
                name = HdId.IsHdId(idSignal) ? HdId.GetSubId(idSignal) : idSignal;
            if (incAggregate && HdId.GetAggregate(idSignal) != HdSignalAggregate.Average)
                name += " (" + HdId.GetAggregate(idSignal) + ")";
            if (incStoreName != HdSignalNamePermissions.Disallowed && HdId.IsHdId(idSignal))
                name = HdId.GetStoreName(idSignal) + " -> " + name;
            if (incServerName != HdSignalNamePermissions.Disallowed && HdId.IsHdId(idSignal))
                name = HdId.GetServerHost(idSignal) + " -> " + name;
            return name;
        }

        public string GetModuleName(string idSignal) => FindSignal(idSignal)?.GetInfoStrings("MOD")?.FirstOrDefault() ?? "";

        public DynEventReaderSignal GetDynEventReaderSignal(string HdId) => null;
        public DynEventFolder GetDynEventFolder(string storeName, string path) => null;
        public DynEventFolder GetDynEventSubFolder(DynEventFolder folder, string storeName, string path) => null;

        public HdSegmentInfo GetSegmentFirst(HdSegmentRequest request) => Segment(request);
        public HdSegmentInfo GetSegmentLast(HdSegmentRequest request) => Segment(request);

        /// <summary>
        /// The stand-in keeps a store in one segment: its oldest to newest stamp up to now (of the named
        /// signal, if any), in the client's local time as the reader library hands it out; null without data.
        /// </summary>
        private HdSegmentInfo Segment(HdSegmentRequest request)
        {
            var store = VisibleStores().FirstOrDefault(s => s.Name == request.StoreName);
            string sub = request.SignalId?.Split(';')[0];
            long now = Server.Now;
            var stamps = store == null ? new List<long>() : store.Samples.Where(s => sub == null || s.Key == sub).SelectMany(s => s.Value.X)
                .Concat(store.Events.Where(e => sub == null || e.Id == sub).Select(e => e.UtcTicks)).Where(t => t <= now).ToList();
            return stamps.Count == 0 ? null : new HdSegmentInfo(0, new DateTime(TimeSynchronizer.ServerToLocal(stamps.Min()), DateTimeKind.Local),
                new DateTime(TimeSynchronizer.ServerToLocal(stamps.Max()), DateTimeKind.Local));
        }
        public List<HdSegmentInfo> GetSegmentRange(HdSegmentRequest request) => new List<HdSegmentInfo>();

        /// <summary>
        /// One range per store: from its oldest to its newest recorded stamp (up to now).
        /// </summary>
        public List<TimeRangeUtc> GetStoreDataRanges(UncPath storePath, bool includeAttachments)
        {
            var result = new List<TimeRangeUtc>();
            long now = Server.Now;
            foreach (var store in VisibleStores())
            {
                var stamps = store.Samples.Values.SelectMany(s => s.X).Concat(store.Events.Select(e => e.UtcTicks)).Where(t => t <= now).ToList();
                if (stamps.Count > 0)
                    result.Add(new TimeRangeUtc(stamps.Min(), stamps.Max()));
            }
            return result;
        }

        #endregion

        #region queries, licences, info fields

        public List<MultiHdQuery> GetQueries(HdQueryType queryType)
        {
            lock (Server.SyncRoot)
                return Server.HdQueries.Where(q => q.QueryType == queryType).Select(q => q.Clone()).ToList();
        }

        /// <summary>
        /// Replaces the stored queries of a type (2); without overwrite it refuses as outdated (1) when they are no longer oldQueries.
        /// </summary>
        public int SetQueries(HdQueryType queryType, List<MultiHdQuery> oldQueries, List<MultiHdQuery> newQueries, bool overwrite = false)
        {
            lock (Server.SyncRoot)
            {
                var stored = Server.HdQueries.Where(q => q.QueryType == queryType).ToList();
                if (!overwrite && oldQueries != null && (stored.Count != oldQueries.Count || stored.Where((q, i) => !q.Equals(oldQueries[i])).Any()))
                    return 1;
                Server.HdQueries.RemoveAll(q => q.QueryType == queryType);
                Server.HdQueries.AddRange(newQueries.Select(q => q.Clone()));
                return 2;
            }
        }

        // No licences are handed out by the stand-in.
        public bool TryReadLicense(int license, out byte value)
        {
            value = 0;
            return false;
        }

        public bool AcquireLicense(int license) => false;
        public void ReleaseLicense(int license) { }

        public ICollection<GlobalInfoField> GetGlobalInfoField(string storeName, IEnumerable<string> keys) => new List<GlobalInfoField>();
        public ICollection<string> GetGlobalInfoFieldKeys(string storeName) => new List<string>();

        #endregion

        /// <summary>
        /// The server's time period service for a reader library (it has no IHdReader member):
        /// a Func&lt;IHdTimePeriodCallback, IHdTimePeriodContract&gt; that opens one with the caller's callback.
        /// </summary>
        public object GetService(Type serviceType) =>
            serviceType == typeof(Func<IHdTimePeriodCallback, IHdTimePeriodContract>)
                ? new Func<IHdTimePeriodCallback, IHdTimePeriodContract>(callback => new HdTimePeriodService(Server, callback))
                : null;

        public IHdChannelManager ChannelManager => channelManager;
        public IHdEventManager EventManager => eventManager;
        public IHdUserManager UserManager => userManager;

        public IHdSignalTreeWF CreateSignalTree(bool searchable, HdTreeTypeFilter typeFilter, List<string> storeFilter = null, bool followReader = true) =>
            new HdSignalTreeControl(this, searchable, typeFilter, storeFilter, followReader);

        #region files (the server's files are the local ones: the stand-in runs in the client's process)

        public void GenerateSupportFile(string destFile, HdSupportOptions options, IHdProgressReporter progress) =>
            File.WriteAllText(destFile, "HD server stand-in " + Server.Host + ":" + Server.Port + ", " + Server.Stores.Count + " stores");

        public bool FileExists(string filePath) => File.Exists(filePath);

        public bool UploadFile(string sourceFilePath, string destinationFilePath) => Copy(sourceFilePath, destinationFilePath);

        public bool DownloadFile(string sourceFilePath, string destinationFilePath) => Copy(sourceFilePath, destinationFilePath);

        public bool DownloadFileAsZip(string sourceFilePath, string destinationFilePath) => false;

        public bool DownloadFilesAsZip(string sourceFilePath, string destinationFilePath) => false;

        private static bool Copy(string from, string to)
        {
            if (!File.Exists(from))
                return false;
            File.Copy(from, to, true);
            return true;
        }

        public string CalculateChecksum(UncPath path) => "";

        public List<(FileInfo file, long offset)> GetFilesToMigrate(string storeName) => new List<(FileInfo file, long offset)>();
        public string StoreMigrationStarted(string storeName, bool isOrigin) => "";
        public void StoreMigrationFinished(string storeName, bool success) { }
        public (bool active, bool isOrigin) IsStoreMigrationActive(string storeName) => (false, false);

        #endregion
    }

    /// <summary>
    /// The stand-in server's clock is UTC; the client's is local time.
    /// </summary>
    public class HdTimeSynchronizer : IHdTimeSynchronizer
    {
        public long LocalToServer(long localTime) => new DateTime(localTime, DateTimeKind.Local).ToUniversalTime().Ticks;

        public long ServerToLocal(long timestamp) => new DateTime(timestamp, DateTimeKind.Utc).ToLocalTime().Ticks;
    }
}
