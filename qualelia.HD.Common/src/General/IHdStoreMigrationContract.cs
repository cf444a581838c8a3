/*
 * Defines the WCF service contract for store migration, which needs a session and uses
 * IHdStoreMigrationCallback as its callback channel. None of the operations here can open or close
 * that session, so a client must first call an initiating operation, which this interface does not
 * declare itself.
 */
using System.ServiceModel;

namespace qualelia.HD.Common.General
{
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdStoreMigrationCallback))]
    public interface IHdStoreMigrationContract : IHdSessionContract
    {
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        bool StoreMigrationActive();

        [OperationContract(IsInitiating = false, IsTerminating = false)]
        void MigrateStores(string serverHost, int serverPort, string encryptedUsername, string encryptedPassword, (HdStoreConfig OriginConfig, HdStoreConfig DestinationConfig)[] configs, string serializedDbConfigs, StoreMigrationOptions options);

        [OperationContract(IsInitiating = false, IsTerminating = false)]
        void AbortStoreMigration();

        /// <summary>
        /// This returns nothing, so any result has to come back through the callback, whose
        /// StoreMigrationRequestDone also takes an int id.
        /// </summary>
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        void CalculateChecksum(int id, UncPath path);

        [OperationContract(IsInitiating = false, IsTerminating = false)]
        void GetFilesToMigrate(int id, string storeName);

        [OperationContract(IsInitiating = false, IsTerminating = false)]
        void StoreMigrationStarted(int id, string storeName, bool isOrigin);

        [OperationContract(IsInitiating = false, IsTerminating = false)]
        void StoreMigrationFinished(string storeName, bool success);

        /// <summary>
        /// Gives separate answers on whether the store is being migrated as the origin and as the
        /// destination.
        /// </summary>
        [OperationContract(IsInitiating = false, IsTerminating = false)]
        (bool isOrigin, bool isDestination) IsStoreMigrationActive(string storeName);
    }
}
