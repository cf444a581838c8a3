using System.Collections.Generic;
using System.ServiceModel;

namespace qualelia.HD.Common
{
	
	/// <summary>
	/// Restore progress is reported asynchronously after StartRestore returns.
	/// </summary>
	public interface IHdRestoreCallback : IHdSessionCallback
	{
		/// <summary>
		/// One-way hint to re-read GetRestoreTask.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void UpdateRestoreTask();

		/// <summary>
		/// One-way; delivers validation output during restore.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void RestoreMessage(HdValidationMessage msg);
	}
	
	/// <summary>
	/// The IHdRestoreContract interface defines the operation contract for the restoring of stores to the HD-Server.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdRestoreCallback))]
	public interface IHdRestoreContract : IHdSessionContract
	{
		/// <summary>
		/// Starts a restore task.
		/// </summary>
		/// <param name="task">The task.</param>
		/// <returns>Whether restore task was started and error message.</returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		KeyValuePair<bool, string> StartRestore(BackupRestoreTask task);

		/// <summary>
		/// Gets the restore task.
		/// </summary>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		BackupRestoreTask GetRestoreTask();

		/// <summary>
		/// Cancels the restore task.
		/// </summary>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		bool CancelRestore();
	}

	
}
