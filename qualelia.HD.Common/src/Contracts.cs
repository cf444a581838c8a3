/*
 * Declares the WCF contracts through which clients talk to an HD server. File browsing and
 * configuration can run with or without a session. Store editing, database lookup, backup, backup
 * scanning, attaching and Active Directory users need a session. Each session-bound contract names
 * a callback interface derived from IHdSessionCallback, so the server can push one-way notices to
 * the client on the same session. The file ends with two plain interfaces that describe event
 * signals and carry no contract attributes.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Drawing;
using System.IO;
using qualelia.User;
namespace qualelia.HD.Common
{
    /// <summary>
    /// Contract for generic file browsing
    /// </summary>
    //-----------------------------------------------------------------------------
    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IHdBrowseContract
    {
        /// <summary>
        /// SessionMode.Allowed means this contract also works on bindings without sessions. Each
        /// call then stands alone, so no operation here can rely on state left by an earlier call
        /// from the same client.
        /// </summary>
        [OperationContract] bool IsValidVersion(string version);
        [OperationContract] System.Collections.Generic.List<HdDriveInfo> GetDrives();
        [OperationContract] System.Collections.Generic.List<string> GetDirectories(string path);
        [OperationContract] System.Collections.Generic.List<string> GetFiles(string path);
		/// <summary>
		/// The Bitmap is serialized into the reply message, so the client receives its own copy of
		/// the image data, not a reference to a server object.
		/// </summary>
		[OperationContract] Bitmap GetImage(string path);
        [OperationContract] bool FileExists(string path);
        [OperationContract] bool DirExists(string path);
        [OperationContract] string CreateNewDirectory(string path);
        [OperationContract] bool Rename(string sourcePath, string destPath);
        [OperationContract] bool Delete(string path);
    }

    /// <summary>
    /// Contract for HD Server configuration
    /// </summary>
    //-----------------------------------------------------------------------------
    [ServiceContract(SessionMode = SessionMode.Allowed)]
    public interface IHdConfigContract
    {
        /// <summary>
        /// This check belongs to the config contract itself and is not inherited from
        /// IHdBrowseContract, so each endpoint offers its own version check.
        /// </summary>
        [OperationContract] bool IsValidVersion(string version);
        [OperationContract] string ReloadProjectFiles();
        [OperationContract] string ReloadServerConfig();
        /// <summary>
        /// The byte array travels inside a single message, so its size is limited by the binding's
        /// maximum received message size.
        /// </summary>
        [OperationContract] System.Tuple<string, byte[]> GetSupportFiles();
        [OperationContract] string[] GetUserNames(HdUserType type);
        [OperationContract] bool SetQueries(List<MultiEventQuery> oldQueries, List<MultiEventQuery> newQueries, bool force);
        [OperationContract] bool SetHdQueries(HdQueryType queryType, List<MultiHdQuery> oldQueries, List<MultiHdQuery> newQueries, bool force);
        [OperationContract] KeyValuePair<bool, string> SetAnnotations(List<EventNoteConfig> oldCfgs, List<EventNoteConfig> newCfgs);
        /// <summary>
        /// Returns a list of validation messages rather than a single flag, so several findings can
        /// be reported from one call.
        /// </summary>
        [OperationContract] List<HdValidationMessage> SetEvents(List<EventConfig> oldCfgs, List<EventConfig> newCfgs);
    }



    /// <summary>
    /// Callback methods to update client about changes
    /// </summary>
    //-----------------------------------------------------------------------------

    public interface IHdEditCallback : IHdSessionCallback
    {
        /// <summary>
        /// With IsOneWay the server's call returns once the message is sent and gets no reply or
        /// fault from the client. This is also why WCF requires the method to return void.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void EditMessage(HdValidationMessage msg);
    }

    /// <summary>
    /// Shaped like IHdEditCallback but delivering EraseMessage. No contract in this file names it
    /// as its callback.
    /// </summary>
    public interface IHdEraseCallback : IHdSessionCallback
    {
        [OperationContract(IsOneWay = true)]
        void EraseMessage(HdValidationMessage msg);
    }

    /// <summary>
    /// Contract for editing of a HD Store
    /// </summary>
    //-----------------------------------------------------------------------------
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdEditCallback))]
    public interface IHdEditContract : IHdSessionContract
    {
        /// <summary>
        /// IsInitiating = false means this call cannot open a session, so an initiating operation
        /// from IHdSessionContract must run first. IsTerminating = false keeps the session alive
        /// afterwards, so StopEditing can follow on the same channel.
        /// </summary>
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        KeyValuePair<bool, string> StartEditing(List<string> storeName);
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        KeyValuePair<bool, string> StopEditing();
    }

    /// <summary>
    /// Contract for basic DB functionalities
    /// </summary>
    //-----------------------------------------------------------------------------
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdSessionCallback))]
    public interface IHdDbContract : IHdSessionContract
    {
        /// <summary>
        /// This contract names IHdSessionCallback directly, so beyond the base session callbacks it
        /// pushes nothing to the client.
        /// </summary>
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        string[] FindDbDataSources(string dialectName);
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        string FindDbVersion(string dialectName);
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        string[] DiscoverDatabase(qualelia.SqlDialect.Commands.DiscoverDatabaseRequest req);
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        string TestDatabaseConnection(string dialectName, string connectionString);
    }

    /// <summary>
    /// Callback methods to update client
    /// </summary>
    //-----------------------------------------------------------------------------

    public interface IHdBackupCallback : IHdSessionCallback
    {
        /// <summary>
        /// All three notices are one-way, so a slow or vanished client cannot block the server's
        /// backup work while it sends them.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void UpdateBackupSchedule();
        [OperationContract(IsOneWay = true)]
        void UpdateBackups(bool active, bool history);
        [OperationContract(IsOneWay = true)]
        void BackupMessage(int taskId, HdValidationMessage msg);
    }

    /// <summary>
    /// Contract for basic backup and restore functions
    /// </summary>
    //-----------------------------------------------------------------------------
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdBackupCallback))]
    public interface IHdBackupContract : IHdSessionContract
    {
        /// <summary>
        /// Adding and starting are separate calls: StartBackup and CancelBackup refer to a task by
        /// an int id rather than by the BackupTask object.
        /// </summary>
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        int AddBackup(BackupTask task);
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        bool StartBackup(int taskId, bool notifyCompletion);
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        bool CancelBackup(int taskId);
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        List<BackupActive> GetActiveBackups();
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        List<BackupResult> GetBackupHistory(TimeRangeUtc range);
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        BackupTaskSchedule GetBackupSchedule();
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        bool SetBackupSchedule(BackupTaskSchedule schedule);
    }

    public interface IHdBackupScanCallback : IHdSessionCallback
    {
        [OperationContract(IsOneWay = true)]
        void BackupScanned(BackupInfo backup);
    }

    /// <summary>
    /// Contract for client scanning a backup on server
    /// </summary>
    //-----------------------------------------------------------------------------
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdBackupScanCallback))]
    public interface IHdBackupScanContract : IHdSessionContract
    {
        /// <summary>
        /// The call returns only a bool. Backups that are found reach the client through the
        /// one-way BackupScanned callback, so the client must keep its session and callback channel
        /// open until scanning ends or CancelScan is called.
        /// </summary>
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        bool StartScan(UncPath path, HdStoreType type, string name, TimeRangeUtc range, bool deepscan);
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        bool CancelScan();
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        long EstimateWorkingCopySpace(BackupInfo backup, UncPath storePath);
    }

    public interface IHdAttachCallback : IHdSessionCallback
    {
        [OperationContract(IsOneWay = true)]
        void UpdateAttachments();
        [OperationContract(IsOneWay = true)]
        void AttachMessage(HdValidationMessage msg);
    }
    /// <summary>
    /// Marked SessionMode.Required with IHdAttachCallback, so while attach or detach work runs the
    /// server can push AttachMessage and UpdateAttachments notices.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdAttachCallback))]
    public interface IHdAttachContract : IHdSessionContract
    {
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        KeyValuePair<bool, string> StartAttach(List<BackupInfo> backups, List<HdStoreConfig> destinations, bool createDestinations);
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        KeyValuePair<bool, string> StartDetach(BackupAttachment attachment);
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        List<BackupAttachment> GetAttachments();
    }

    /// <summary>
    /// Contract for maintaining Active Directory users and connection settings
    /// </summary>
    //-----------------------------------------------------------------------------
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdSessionCallback))]
    public interface IHdADUserContract : IHdSessionContract
    {
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        HdUser[] GetADUsers();
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        ADConnectionConfig GetADConfig();
        /// <summary>
        /// Although it returns void, this operation is not one-way, so the client waits for the
        /// reply and receives any fault the server raises.
        /// </summary>
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        void SetADConfig(ADConnectionConfig config);

        /// <summary>
        /// WCF carries the out parameter back in the reply alongside the bool, so one call gives
        /// the client both the result and the message text.
        /// </summary>
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        bool TestADConnection(ADConnectionConfig config, out string msg);

        [OperationContract(IsInitiating = false, IsTerminating = false)]
        List<string> GetADGroupsForUser(HdUser user);

        [OperationContract(IsInitiating = false, IsTerminating = false)]
        string UpdateADUserDisplayNames();

    }

    /// <summary>
    /// A plain interface with no OperationContract members, so none of its properties are exposed
    /// as service operations.
    /// </summary>
    public interface IComparableEventSignal
    {
        int FolderPos { get; }
        List<String> Folders { get; }
    }

    public interface IEventReaderSignal
    {
        HdSegmentText Text { get; }
        string Priority { get; }
        string Format { get; }
        string[] TextFields { get; }
        string[] FloatFields { get; }
        string[] FloatFormats { get; }
        string Folder { get; }
        string Path { get; }
    }
}
