using System;
using System.Collections.Generic;
using System.IO;

using qualelia.HD.Common;

namespace qualelia.HD.Client.Interfaces
{
    /// <summary>
    /// Client-side handle to one server connection, giving access to its stores, events, queries,
    /// licenses and file transfer. It extends IDisposable, so whoever creates a reader, for example
    /// through IHdReaderFactory.CreateReader, owns it and must dispose it.
    /// </summary>
    public interface IHdReader : IDisposable
    {     

        /// <summary>
        /// If true the Data Reader will attempt to log in to the server based on the <see cref="UserLoginOptions"/>.
        /// </summary>
        bool ShowConnectionError { get; set; }

        /// <summary>
        /// Determines in which cases a login info window is displayed.
        /// See <see cref="HdUserLoginOptions"/>.
        /// </summary>
        HdUserLoginOptions UserLoginOptions { get; set; }

        /// <summary>
        /// Gets user login information, which is returned in the login info windows of the client.
        /// See <see cref="HdUserLoginInfo"/>.
        /// </summary>
        HdUserLoginInfo UserLoginInfo { get; }

        /// <summary>
        /// Event raised when a login from window should be shown.
        /// </summary>
        event Action UserLogin;

        /// <summary>
        /// Suffix that is appended to the custom name in the form #connectioninfo#.
        /// </summary>
        string ConnectionInfoSuffix { get; set; }


        /// <summary>
        /// Obsolete without the error flag, so existing uses still compile but give a warning. New
        /// code reads HdClient.ClientProcessVersion instead.
        /// </summary>
        [Obsolete("Use HdClient.ClientProcessVersion instead")]
        string ClientVersion { get; set; }

        /// <summary>
        /// Connect to the server.
        /// </summary>
        /// <param name="serverHost">Name or IP of the server host to connect.</param>
        /// <param name="serverPort">Tcp port of the server host to connect.</param>
        /// <param name="storeFilter">Connect only stores with given names.</param>
        void Connect(string serverHost, int serverPort, ICollection<string> storeFilter);

        /// <summary>
        /// Connect to the server.
        /// </summary>
        /// <param name="serverHost">Name or IP of the server host to connect.</param>
        /// <param name="serverPort">Tcp port of the server host to connect.</param>
        /// <param name="storeFilter">Connect only stores with given names.</param>
        HdConnectResult ConnectEx(string serverHost, int serverPort, ICollection<string> storeFilter);

        /// <summary>
        /// Get or set store filter.
        /// </summary>
        ICollection<string> StoreFilter { get; set; }

        /// <summary>
        /// Event raised when connection with server is lost.
        /// </summary>
        event Action ConnectionChanged;

        /// <summary>
        /// Both the argument and the result are untyped objects. Callers must pass the concrete
        /// types the implementation expects, and a mismatch shows up only at run time.
        /// </summary>
        object Authenticate(object obj);

        /// <summary>
        /// Gets if the client is connected.
        /// This function is generally faster than <see cref="HdClient.IsConnected()"/>
        /// as it does not traverse the client and if it is connected returns a cached value updated on connection changes / heartbeat,
        /// else it returns false.
        /// However it can also return false if the heartbeat request fails due to a communication error.
        /// </summary>
        /// <returns>True if connected and communication is working, otherwise false</returns>
        bool IsConnected();

        /// <summary>
        /// Get the server host that the client connected to.
        /// </summary>
        string ServerHost { get; }

        /// <summary>
        /// Get the server port that the client connected to.
        /// </summary>
        int ServerPort { get; }

        /// <summary>
        /// Get the server version.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Connect returns void, unlike ConnectEx, so a caller of Connect gets no result back. This
        /// string and IsConnected() are the other connection-status members on the reader.
        /// </summary>
        string ConnectionError { get; }

        Bitrate Throughput { get; }

        /// <summary>
        /// Disconnect from the server.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Enables auto reconnect.
        /// </summary>
        bool StartAutoReconnect();

        /// <summary>
        /// Disable/Enable autoreconnect.
        /// </summary>
        bool DisableAutoReconnect { get; set; }

        /// <summary>
        /// Takes the same ReaderFeature and returns bool just like Supports(ReaderFeature). The
        /// interface does not say how the two differ, so check the implementation before swapping
        /// one for the other.
        /// </summary>
        bool CheckReaderFeature(ReaderFeature feature);

        /// <summary>
        /// Gets the name to display as the current connection.
        /// </summary>
        string DisplayName { get; }

        Guid ServerInstanceId { get; }

        /// <summary>
        /// Gets time reference of server.
        /// </summary>
        IHdTimeSynchronizer TimeSynchronizer { get; }
        
        /// <summary>
        /// Gets the default timespan advanced at once.
        /// </summary>
        TimeSpan AdvanceSpan { get; }

        /// <summary>
        /// Event raised when store data is updated.
        /// </summary>
        event Action<IList<string>, IList<Int64>> Advance;

        /// <summary>
        /// Gets a list of all store names defined in the server.
        /// </summary>
        /// <returns>Collection of store names.</returns>
        IEnumerable<string> GetStoreNames(bool includeDiagnostic);

        /// <summary>
        /// Gets a list of all allowed store names defined in the server. If no allowed stores are found the function will return all stores
        /// </summary>
        /// <returns>Collection of store names.</returns>
        IEnumerable<string> GetAllowedStoreNames(bool includeDiagnostic, bool ignoreUserRights, params HdStoreType[] typeFilter);

        /// <summary>
        /// Gets a list of stores provided by the server.
        /// </summary>
        /// <returns>Collection of store names.</returns>
        List<HdReaderStore> Stores { get; }

        /// <summary>
        /// Gets a store and its store information by store name.
        /// </summary>
        /// <param name="storeName">Name of the store.</param>
        /// <returns>reader store, or null if store not found.</returns>
        HdReaderStore GetStore(string storeName);

        /// <summary>
        /// Gets filled read only information about a store.
        /// </summary>
        /// <param name="storeName">Name of the store.</param>
        /// <returns>Filled reader store, or null.</returns>
        HdReaderStore GetStoreInfo(string storeName);

        /// <summary>
        /// Gets the (allowed) store and its store information by store name.
        /// </summary>
        /// <param name="storeName">Name of the store.</param>
        /// <returns>(allowed) reader store, or null.</returns>
        HdReaderStore GetAllowedStore(string storeName);

        /// <summary>
        /// Returns list of all allowed stores and their filled properties.
        /// </summary>
        List<HdReaderStore> AllowedStores { get; }

        /// <summary>
        /// Gets list of allowed stores.
        /// </summary>
        /// <param name="allowedTypes">only return stores of given store types (can provide empty, or no value for all stores)</param>
        /// <returns>List of allowed reader stores.</returns>
        List<HdReaderStore> GetAllowedStoreInfos(bool includeDiagnostic, params HdStoreType[] allowedTypes);

        /// <summary>
        /// Returns event configuration of all stores.
        /// </summary>
        /// <returns>Collection of event config.</returns>
        List<EventConfig> EventConfigs { get; }

        /// <summary>
        /// Gets event configuration of store.
        /// </summary>
        /// <param name="storeName">Short name of store.</param>
        /// <returns>Event configuration if store is event store, null otherwise.</returns>
        EventConfig GetEventConfig(string storeName);

        /// <summary>
        /// Raised when store name or channel details are updated.
        /// </summary>
        event Action SignalsUpdated;

        /// <summary>
        /// Raised when the data (timeranges) for a given signal are updated.
        /// </summary>
        event Action<string> SignalDataUpdated;

        /// <summary>
        /// Raised when new signals are added to a store.
        /// </summary>
        event Action<HdReaderStore, IEnumerable<HdReaderSignal>> DynSignalsAdded;

        /// <summary>
        /// Gets the name of a signal.
        /// </summary>
        /// <param name="idSignal">signal id.</param>
        /// <param name="incServerName">include he server name in the midle of the name be aggregated with -> *store name* -> and the signal name</param>
        /// <param name="incStoreName">include the store name in the suffix</param>
        /// <returns>Full name of signal.</returns>
        string GetDisplayName(string idSignal, HdSignalNamePermissions incServerName = HdSignalNamePermissions.Allowed, HdSignalNamePermissions incStoreName = HdSignalNamePermissions.Allowed, bool incAggregate = true);

        /// <summary>
        /// Gets the name of the module of a signal.
        /// </summary>
        /// <param name="idSignal">signal id.</param>
        /// <returns>Name of module of signal, or empty string.</returns>
        string GetModuleName(string idSignal);

        #region Event

        /// <summary>
        /// Gets a signal description of an event channel. 
        /// Use this to read the data and processing parameters.
        /// </summary>
        /// <param name="HdId">HDID of event signal.</param>
        /// <returns>Descriptor for event signal.</returns>
        DynEventReaderSignal GetDynEventReaderSignal(string HdId);

        /// <summary>
        /// The path is resolved within the named store. To go deeper from a folder already
        /// obtained, use GetDynEventSubFolder.
        /// </summary>
        DynEventFolder GetDynEventFolder(string storeName, string path);

        /// <summary>
        /// storeName is passed again next to folder, so keep it the store that folder came from.
        /// </summary>
        DynEventFolder GetDynEventSubFolder(DynEventFolder folder, string storeName, string path);

        /// <summary>
        /// Gets HDID of first time segment in the request.
        /// </summary>
        /// <param name="request">segment request.</param>
        /// <returns>Segment info.</returns>
        HdSegmentInfo GetSegmentFirst(HdSegmentRequest request);

        /// <summary>
        /// Gets HDID of last time segment in the request.
        /// </summary>
        /// <param name="request">segment request.</param>
        /// <returns>Segment info.</returns>
        HdSegmentInfo GetSegmentLast(HdSegmentRequest request);

        /// <summary>
        /// Gets HDIDs of time segments in the request.
        /// </summary>
        /// <param name="request">segment request.</param>
        /// <returns>List of segment info.</returns>
        List<HdSegmentInfo> GetSegmentRange(HdSegmentRequest request);

        /// <summary>
        /// Gets ranges of data in store, in UTC time.
        /// </summary>
        /// <param name="storePath">path of store.</param>
        /// <param name="includeAttachments">include attachment data.</param>
        /// <returns>List of time ranges.</returns>
        List<TimeRangeUtc> GetStoreDataRanges(UncPath storePath, bool includeAttachments);

        /// <summary>
        /// queryType selects which query set is read. Pass the same value to SetQueries when
        /// writing changes back.
        /// </summary>
        List<MultiHdQuery> GetQueries(HdQueryType queryType);
        /// <summary>
        /// Pass the list last read with GetQueries as oldQueries, so the implementation can see
        /// what the caller based its edit on. overwrite stays false unless requested, and the
        /// implementation defines what the int result means.
        /// </summary>
        int SetQueries(HdQueryType queryType, List<MultiHdQuery> oldQueries, List<MultiHdQuery> newQueries, bool overwrite = false);


        /// <summary>
        /// Follows the Try pattern: value is only meaningful when the call returns true.
        /// </summary>
        bool TryReadLicense(int license, out byte value);
        /// <summary>
        /// A true result means the license was taken. Pair it with ReleaseLicense for the same
        /// license number.
        /// </summary>
        bool AcquireLicense(int license);
        /// <summary>
        /// Call only for a license this reader acquired with AcquireLicense.
        /// </summary>
        void ReleaseLicense(int license);

        
        /// <summary>
        /// gets channel interface.
        /// </summary>
        IHdChannelManager ChannelManager { get; }

        /// <summary>
        /// gets the interface for use with events.
        /// </summary>
        IHdEventManager EventManager { get; }

        /// <summary>
        /// gets user interface
        /// </summary>
        IHdUserManager UserManager { get; }

   
        /// <summary>
        /// create a server support file with a progress reporter
        /// </summary>
        void GenerateSupportFile(string destFile, HdSupportOptions options, IHdProgressReporter progress);

        /// <summary>
        /// Raised when a Notification is received.
        /// </summary>
        event Action<HdNotification> Notify;

        /// <summary>
        /// Raised when an acknowledge response is recieved.
        /// </summary>
        event Action<EventAckResponse> Acknowledged;

        /// <summary>
        /// Checks if the server supports a given feature.
        /// </summary>
        /// <param name="feature">Feature asked for</param>
        /// <returns>True if server supports the feature, false if not</returns>
        bool Supports(ReaderFeature feature);

        /// <summary>
        /// Checks if the server supports a number of given features. All have to be supported.
        /// </summary>
        /// <param name="features">Features asked for</param>
        /// <returns>True if server supports the features, false if not</returns>
        bool Supports(List<ReaderFeature> features);

        /// <summary>
        /// Gets the features supported by the server.
        /// </summary>
        /// <returns>List of supported features</returns>
        List<ReaderFeature> GetSupportedReaderFeatures();

        /// <summary>
        /// Gets Global Info Field Values from store or all stores if store is empty string defined
        /// </summary>
        /// <param name="storeName">name of the store</param>
        /// <param name="keys">Keys of the fields</param>
        /// <returns>a ITag object. Function only returns Stores where the client has rights to read them. If an error occurs or none of the stores is accessible, null is returned</returns>
        ICollection<GlobalInfoField> GetGlobalInfoField(string storeName, IEnumerable<string> keys);

        /// <summary>
        /// Gets all available Keys from global info field
        /// </summary>
        /// <param name="storeName">name of the store or empty if all stores</param>
        /// <returns>a list of Strings representing the keys in any of the stores</returns>
        ICollection<string> GetGlobalInfoFieldKeys(string storeName);

        /// <summary>
        /// Checks a whether a file exists on the server
        /// </summary>
        /// <param name="filePath">filePath</param>
        /// <returns>true if file is found, false otherwise</returns>
        bool FileExists(string filePath);

        /// <summary>
        /// Moves a file from client to server - if in the same location
        /// </summary>
        /// <param name="sourceFilePath">sourceFilePath - client path</param>
        /// <param name="destinationFilePath">destinationFilePath - server path</param>
        /// <returns>true if successful, false otherwise</returns>
        bool UploadFile(string sourceFilePath, string destinationFilePath);

        /// <summary>
        /// Moves a file from server to client - if in the same location
        /// </summary>
        /// <param name="sourceFilePath">sourceFilePath - client path</param>
        /// <param name="destinationFilePath">destinationFilePath - server path</param>
        /// <returns>true if successful, false otherwise</returns>
        bool DownloadFile(string sourceFilePath, string destinationFilePath);

        /// <summary>
        /// Moves a file from server to client - if in the same location
        /// </summary>
        /// <param name="sourceFilePath">sourceFilePath - client path</param>
        /// <param name="destinationFilePath">destinationFilePath - server path</param>
        /// <returns>true if successful, false otherwise</returns>
        bool DownloadFileAsZip(string sourceFilePath, string destinationFilePath);

        /// <summary>
        /// Moves a file from server to client - if in the same location
        /// </summary>
        /// <param name="sourceFilePath">sourceFilePath - client path</param>
        /// <param name="destinationFilePath">destinationFilePath - server path</param>
        /// <returns>true if successful, false otherwise</returns>
        bool DownloadFilesAsZip(string sourceFilePath, string destinationFilePath);

        /// <summary>
        /// Calculates a checksum for a file or folder.
        /// </summary>
        /// <param name="path">path</param>
        string CalculateChecksum(UncPath path);

        /// <summary>
        /// Each entry pairs a file with a long offset into it, so offsets beyond the int range
        /// still fit.
        /// </summary>
        List<(FileInfo file, long offset)> GetFilesToMigrate(string storeName);

        /// <summary>
        /// Pair every call with StoreMigrationFinished for the same storeName. isOrigin records
        /// which side of the migration this reader is on.
        /// </summary>
        string StoreMigrationStarted(string storeName, bool isOrigin);

        /// <summary>
        /// Call this even when the migration fails, passing success as false. Otherwise
        /// IsStoreMigrationActive has no finishing call to go by.
        /// </summary>
        void StoreMigrationFinished(string storeName, bool success);

        (bool active , bool isOrigin) IsStoreMigrationActive(string storeName);

    }


    /// <summary>
    /// Creates readers for a given HdUserType. The returned reader is IDisposable, and the caller
    /// owns it.
    /// </summary>
    public interface IHdReaderFactory
    {
        IHdReader CreateReader(HdUserType userType);
    }
    #endregion
    
}
