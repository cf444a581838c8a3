using System.Collections.Generic;
using System.ServiceModel;
using qualelia.HD.Common.General;

namespace qualelia.HD.Common
{
	/// <summary>
	/// Aggregate callback for info clients. A duplex channel allows only one callback contract, so
	/// it inherits every callback the inherited service contracts may raise.
	/// </summary>
	public interface IHdInfoCallback : IHdLogCallback, IHdSessionCallback, IHdSignalCallback, IHdTransferCallback, IHdNotifyCallback, IHdBackupCallback, IHdBackupScanCallback, IHdRestoreCallback, IHdAttachCallback, IHdMountCallback, IHdEraseCallback,
		IHdEditCallback, IHdProgressCallback, IHdStoreMigrationCallback
	{
		/// <summary>
		/// One-way notification: the client should re-query GetConnectionStatus. The server does
		/// not wait for or see client failures.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void UpdateConnectionStatus();

		/// <summary>
		/// One-way hint to re-read GetLicenseInfo or GetLicenseInfo2.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void UpdateLicense();

		/// <summary>
		/// One-way hint to re-read GetReadersInfo or GetReadersVar.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void UpdateReaders();

		/// <summary>
		/// One-way hint to re-read GetWritersInfo or GetWritersVar.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void UpdateWriters();

		/// <summary>
		/// One-way hint to re-read GetStoresInfo.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void UpdateStores();

		/// <summary>
		/// One-way; the message text is for display only and carries no reply.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void StatusMessage(string message);
	}

	/// <summary>
	/// The IHdInfoContract interface defines the operation contract for the info on HD via the HD-Server.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdInfoCallback))]
	public interface IHdInfoContract : IHdLogContract, IHdSessionContract, IHdSignalContract, IHdSegmentContract, IHdTransferContract, IHdNotifyContract, IHdBackupContract, IHdBackupScanContract, IHdRestoreContract, IHdAttachContract,
		IHdMountContract, IHdEraseContract, IHdEditContract, IHdSupportFileContract, IHdDbContract, IHdSACContract, IHdStoreMigrationContract
	{
		/// <summary>
		/// Gets the connection status of the HD-Server.
		/// </summary>
		/// <returns>The <c>HdConnectionStatus</c>.</returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		HdConnectionStatus GetConnectionStatus();

		/// <summary>
		/// Gets the license information of the HD-Server.
		/// </summary>
		/// <returns>The license information.</returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		string GetLicenseInfo();

		/// <summary>
		/// Gets the license information of the HD-Server.
		/// </summary>
		/// <returns>The license information.</returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		LicenseInformation GetLicenseInfo2();

		/// <summary>
		/// Gets the information about the readers.
		/// </summary>
		/// <returns>The <c>List</c> of <c>HdReader</c>s.</returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<HdReaderInfo> GetReadersInfo();

		/// <summary>
		/// Gets the information about the writers.
		/// </summary>
		/// <returns>The <c>List</c> of <c>HdWriter</c>s.</returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<HdWriterInfo> GetWritersInfo();

		/// <summary>
		/// Gets the information of the stores.
		/// </summary>
		/// <param name="online">A value indicating whether to include the online stores.</param>
		/// <param name="diagnostic">A value indicating whether to include the diagnostic stores.</param>
		/// <param name="mounted">A value indicating whether to include the mounted stores.</param>
		/// <returns>The <c>List</c> of <c>HdStoreInfo</c></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<HdStoreInfo> GetStoresInfo(bool online, bool diagnostic, bool mounted);

		/// <summary>
		/// table V1.1 compatible test
		/// </summary>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<HdReaderInfoVar> GetReadersVar();

		/// <summary>
		/// table V1.1 compatible test
		/// </summary>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<HdWriterInfoVar> GetWritersVar();

		/// <summary>
		/// Requires an established session, like every other non-initiating operation in this
		/// contract.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		int GetWriteSignalCount();

		/// <summary>
		/// Returns a bool result to the caller, so unlike the callbacks it is request-reply.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		bool ActivateEupGrace();
	}
}
