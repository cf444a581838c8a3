/*
 * Lets a session client pass an HdNotification to NotifyClients and read or replace the
 * NotificationSettings, while the server delivers notifications back through the Notify callback.
 */
using System.ServiceModel;

namespace qualelia.HD.Common
{
	public interface IHdNotifyCallback : IHdSessionCallback
	{
		/// <summary>
		/// One-way, so the server does not wait for the client to handle the notification.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void Notify(HdNotification notification);
	}

	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdNotifyCallback))]
	public interface IHdNotifyContract : IHdSessionContract
	{
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void NotifyClients(HdNotification notification);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void SetNotificationConfig(NotificationSettings settings);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		NotificationSettings GetNotificationConfig();
	}
}
