using System.Collections.Generic;
using System.ServiceModel;

namespace qualelia.HD.Common
{
	/// <summary>
	/// Mount progress is reported asynchronously after StartMount or StartUnmount returns.
	/// </summary>
	public interface IHdMountCallback : IHdSessionCallback
	{
		/// <summary>
		/// One-way hint to re-read GetMounts.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void UpdateMounts();

		/// <summary>
		/// One-way; delivers validation output produced while mounting runs.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void MountMessage(HdValidationMessage msg);
	}

	/// <summary>
	/// The IHdMountContract interface defines the operation contract for the mounting of backups to the HD-Server.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdMountCallback))]
	public interface IHdMountContract : IHdSessionContract
	{
		/// <summary>
		/// Starts mounting of the backups.
		/// </summary>
		/// <param name="backups">The backups.</param>
		/// <returns>Whether new backups were mounted and error message.</returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		KeyValuePair<bool, string> StartMount(List<BackupInfo> backups);

		/// <summary>
		/// Starts unmounting of the backup.
		/// </summary>
		/// <param name="backup">The backup.</param>
		/// <returns>Whether backups were unmounted and error message.</returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		KeyValuePair<bool, string> StartUnmount(BackupInfo backup);

		/// <summary>
		/// Gets the mounted backups.
		/// </summary>
		/// <returns>The list of mounted backups.</returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<BackupInfo> GetMounts();
	}
	}
