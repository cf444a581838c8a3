using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace qualelia.HD.Common
{
	/// <summary>
	/// The IHdLogCallback interface defines the operation contract for the callback from the HD-Server.
	/// </summary>
	public interface IHdLogCallback : IHdSessionCallback
	{
		/// <summary>
		/// Sends an update of the log entries to the client.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void UpdateLog();
	}

	/// <summary>
	/// The IHdLogContract interface defines the operation contract for the log messages on HD via the HD-Server.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdLogCallback))]
	public interface IHdLogContract : IHdSessionContract
	{
		/// <summary>
		/// Starts or stops the sending of log messages.
		/// </summary>
		/// <param name="send">if set to <c>true</c> the log messages are send continously to the client.</param>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void SendLogUpdates(bool send);

		/// <summary>
		/// Gets the log entries.
		/// </summary>
		/// <param name="start">The time offset after which the log entries are retrieved.</param>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<HdLogEntry> GetLogEntries(DateTime start);
	}
}
