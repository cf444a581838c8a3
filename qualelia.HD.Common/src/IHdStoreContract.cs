using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using qualelia.HD.Common.General;
using qualelia.SqlDialect;
using qualelia.SqlDialect.Commands;

namespace qualelia.HD.Common
{

	/// <summary>
	/// Not derived from IHdSessionCallback, because IHdStoreContract has no session lifecycle.
	/// </summary>
	public interface IHdStoreCallback
	{
		/// <summary>
		/// One-way; validation results arrive asynchronously.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void Validate(HdValidationMessage[] messages);

		/// <summary>
		/// Signals completion of SetStoreConfigs, whose work continues after the call returns.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void SetStoreConfigsDone();

		/// <summary>
		/// Signals completion of RemoveStoreSignals, which returns before the removal is done.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void RemoveStoreSignalsDone();
	}

	/// <summary>
	/// The IHdStoreContract interface defines the operation contract for the communication of the HD-Writer with the HD-Server.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Allowed, CallbackContract = typeof(IHdStoreCallback))]
	public interface IHdStoreContract
	{
		/// <summary>
		/// Gets the version.
		/// </summary>
		/// <returns>The version number</returns>
		[OperationContract()]
		int GetVersion();

		/// <summary>
		/// Sets the user credentials.
		/// </summary>
		/// <param name="type">The user type.</param>
		/// <param name="userName">Name of the user.</param>
		/// <param name="password">The password.</param>
		[OperationContract()]
		void SetUserCredentials(HdUserType type, string userName, string password);

		/// <summary>
		/// Same parameters as SetUserCredentials. Both stay so that both wire operations remain
		/// available.
		/// </summary>
		[OperationContract()]
		void SetUserCredentialsV2(HdUserType type, string userName, string password);

		/// <summary>
		/// Get store types for stores.
		/// </summary>
		/// <returns>The store types.</returns>
		[OperationContract()]
		HdStoreType[] GetStoreTypes();

		/// <summary>
		/// Gets the stores configurations.
		/// </summary>
		/// <returns>List of store configurations.</returns>
		[OperationContract()]
		HdStoreConfig[] GetStoreConfigs();

		/// <summary>
		/// Gets the database configurations.
		/// </summary>
		/// <returns>The database configurations.</returns>
		[OperationContract]
		string GetDbConfigs();


		/// <summary>
		/// Get store infos using the Configuration API V1.0
		/// </summary>
		/// <param name="online">Whether to show the online stores.</param>
		/// <param name="diagnostic">Whether to show the diagnostic stores.</param>
		/// <param name="mounted">Whether to show the mounted stores.</param>
		/// <returns>The store infos</returns>
		/// <remarks>Mainly implemented for calling from <see cref="IHdInfoContract.GetStoresInfo(bool,bool,bool)"/>, should behave like calling <see cref="IHdStoreContract.GetStoreInfos(bool,bool,bool)"/></remarks>
		[OperationContract]
		List<HdStoreInfo> GetStoreInfos(bool online, bool diagnostic, bool mounted);

		/// <summary>
		/// Sets the stores configurations.
		/// </summary>
		/// <param name="oldConfigs">The old configurations.</param>
		/// <param name="newConfigs">The new configurations.</param>
		/// <param name="deleteData">if set to <c>true</c> the data of the store shall be deleted. </param>
		/// <param name="xmlSqlConfigCollection">sql config collection</param>
		[OperationContract]
		Task SetStoreConfigs(HdStoreConfig[] oldConfigs, HdStoreConfig[] newConfigs, bool deleteData, string xmlSqlConfigCollection = "");

		/// <summary>
		/// Alters store configurations and maybe renames time period stores..
		/// </summary>
		/// <param name="oldConfigs">The old configurations.</param>
		/// <param name="newConfigs">The new configurations.</param>
		/// <param name="deleteData">if set to <c>true</c> the data of the store shall be deleted. </param>
		/// <param name="xmlSqlConfigCollection">sql config collection</param>
		[OperationContract]
		Task SetStoreConfigsWithRenameTimePeriods(HdStoreConfig[] oldConfigs, HdStoreConfig[] newConfigs, bool deleteData, List<TimePeriodConfig> renameTimePeriods, string xmlSqlConfigCollection = "");

		/// <summary>
		/// Tests the path.
		/// </summary>
		/// <param name="storage">The <c>StorageConfig</c>.</param>
		/// <param name="msgError">The error text.</param>
		/// <returns></returns>
		[OperationContract]
		bool TestStoragePath(StorageConfig storage, out string msgError, bool createPath = true);

		/// <summary>
		/// Tests the db config.
		/// </summary>
		/// <param name="dbType">DbType to be tested.</param>
		/// <param name="dbConfigXml">The serialized config.</param>
		/// <param name="msgError">The error message.</param>
		/// <returns></returns>
		[OperationContract]
		bool TestDbConfig(SqlDbType dbType, string dbConfigXml, out string msgError);



		/// <summary>
		/// Tests the db config.
		/// </summary>
		/// <param name="dbType">DbType to be tested.</param>
		/// <param name="dbConfigXml">The serialized config.</param>
		/// <returns></returns>
		[OperationContract]
		Task<(bool success, string output)> TestDbConfigurationAsync(SqlDbType dbType, string dbConfigXml);

		/// <summary>
		/// Gets the disk space of the top-level directory of a storage using the Configuration API
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="diskTotal"></param>
		/// <param name="diskFree"></param>
		/// <param name="calcDirTotal"></param>
		/// <param name="dirTotal"></param>
		[OperationContract(Name = "GetDiskSpace2")]
		void GetDiskSpace(UncPath path, out long diskTotal, out long diskFree, bool calcDirTotal, out long dirTotal);

		/// <summary>
		/// Estimates the disk space.
		/// </summary>
		/// <param name="task">The backup task.</param>
		/// <returns>The estimated size in bytes.</returns>
		[OperationContract]
		long EstimateDiskSpace(BackupTask task);

		/// <summary>
		/// Removes signals from a store.
		/// </summary>
		/// <param name="storeName">Name of the store.</param>
		/// <param name="signalIds">The signals.</param>
		/// <param name="removeFromSegs">If the signals should be removed from existing segments. Improves performance if false.</param>
		[OperationContract]
		void RemoveStoreSignals(string storeName, string[] signalIds, bool removeFromSegs);

		/// <summary>
		/// Keys are ints and values are location strings.
		/// </summary>
		[OperationContract]
		Dictionary<int, string> GetStoreLocations(string storeName);

		/// <summary>
		/// Takes the same arguments as SetStoreConfigs without deleteData, so it can check a change
		/// before applying it.
		/// </summary>
		[OperationContract]
		Task<bool> CheckStoreConfigs(HdStoreConfig[] oldConfigs, HdStoreConfig[] newConfigs, string xmlSqlConfigCollection);

		/// <summary>
		/// Checks if the store config is valid for the selected storage.
		/// </summary>
		/// <param name="config">The store config.</param>
		/// <param name="msgError">The error message.</param>
		/// <returns>True if valid, false otherwise.</returns>
		[OperationContract]
		bool TestStoreConfig(HdStoreConfig config, out string msgError);

		/// <summary>
		/// Get free and total space, used via configuration API
		/// </summary>
		/// <param name="cfg"></param>
		/// <param name="diskTotal"></param>
		/// <param name="diskFree"></param>
		[OperationContract]
		void GetDiskSpace(HdStoreConfig cfg, out long diskTotal, out long diskFree);

		/// <summary>
		/// Get free, total and directory space, used via configuration API
		/// </summary>
		/// <param name="cfg"></param>
		/// <param name="dirTotal"></param>
		/// <param name="diskTotal"></param>
		/// <param name="diskFree"></param>
		[OperationContract]
		void GetDiskSpaceEx(HdStoreConfig cfg, out long dirTotal, out long diskTotal, out long diskFree);

		/// <summary>
		/// Produces a schema difference as a string. ApplyTimeperiodSchemaDiff expects that string
		/// as schemaDiffJson.
		/// </summary>
		[OperationContract]
		Task<string> GetTimeperiodSchemaDiff(string storeName, TimePeriodConfig tpConfig, DiscoverDatabaseRequest dbRequest);

		/// <summary>
		/// Takes the same store, config and database request that produced the diff.
		/// </summary>
		[OperationContract]
		string ApplyTimeperiodSchemaDiff(string storeName, TimePeriodConfig tpConfig, string schemaDiffJson, DiscoverDatabaseRequest dbRequest);

		/// <summary>
		/// Lists available databases for a connection
		/// </summary>
		/// <param name="request">the request describing the connection, that should be used to check for database names</param>
		/// <returns>an array of available databases</returns>
		/// <exception cref="System.Exception"> if there are issues with the connection or the database</exception>
		[OperationContract]
		string[] GetDatabaseNames(DiscoverDatabaseRequest request);

	}
}
