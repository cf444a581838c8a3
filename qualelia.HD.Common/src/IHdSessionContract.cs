using System;
using System.Collections.Generic;
using System.ServiceModel;
using qualelia.Utilities;

namespace qualelia.HD.Common
{
	/// <summary>
	/// Base callback for every session-bound contract.
	/// </summary>
	public interface IHdSessionCallback
	{
		/// <summary>
		/// With disableAutoReconnect true, the client is asked not to reconnect on its own. An
		/// optional parameter is not a WCF concept, so remote callers always send the value.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void Disconnect(string message, bool disableAutoReconnect = false);
	}

	/// <summary>
	/// The IHdSessionContract interface defines the operation contract for starting and ending a session on the HD-Server.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdSessionCallback))]
	public interface IHdSessionContract
	{
		/// <summary>
		/// Connects to the HD-Server.
		/// </summary>
		/// <param name="version">The protocol version of the HD-Client. If the version number is not supported by the HD-Server a FaultException is thrown.</param>
		/// <param name="info">The info about the client e.g. "QUALELIA-HD Reader 3.0.0.0"</param>
		/// <returns></returns>
		[OperationContract(IsInitiating = true, IsTerminating = false)]
		[FaultContract(typeof(ArgumentException))]
		void Connect(string version, string info);

		/// <summary>
		/// Gets the hd version.
		/// The version is the same as used in the Connect method and represents the current version of the IHdSessionContract
		/// </summary>
		/// <returns></returns>
		[OperationContract(IsInitiating = true, IsTerminating = false)]
		string GetHdVersion();

		/// <summary>
		/// Gets a list of supported features.
		/// </summary>
		/// <returns>A list of enabled features. For everyone, which is not sent, it is the licence of the respective features are not enabled.</returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		List<string> GetSupportedFeatures(List<string> clientFeatures);
		/// <summary>
		/// Pings the HD-Server. Used to keep a connection alive.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void Ping();

		/// <summary>
		/// Disconnects from the HD-Server.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = true)]
		void Disconnect();

		/// <summary>
		/// Gets the system information of the HD-server PC.
		/// </summary>
		/// <returns></returns>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		SystemMetaData GetSystemInformation();

		/// <summary>
		/// Lets a client detect a server restart by comparing this id with the one it got earlier.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		Guid GetServerInstanceId();
	}
}
