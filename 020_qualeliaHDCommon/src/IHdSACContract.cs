using System.ServiceModel;

namespace qualelia.HD.Common
{
	/// <summary>
	/// No callback contract and no base session contract, so nothing here can push to the client.
	/// All operations are non-initiating, so another contract on the same service must start the
	/// session.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required)]
	public interface IHdSACContract
	{
		/// <summary>
		/// Read-only; can be called without StartEditingSAC.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		HdSACConfig GetSACConfig();

		/// <summary>
		/// A tuple return: success is false with errorMessage set when editing cannot start.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		(bool success, string errorMessage) StartEditingSAC(string client);

		/// <summary>
		/// The client identifier should match the one passed to StartEditingSAC.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		bool StopEditingSAC(string client);

		/// <summary>
		/// Passes both oldConfig and newConfig, so the server can compare against the current
		/// state. The string result is the outcome text.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		string SetSACConfig(HdSACConfig oldConfig, HdSACConfig newConfig, string editingClient);
	}
}
