using System.ServiceModel;

namespace qualelia.HD.Common
{
	/// <summary>
	/// All operations are non-initiating; the session starts with Connect of the base session
	/// contract.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdSessionCallback))]
	public interface IHdSACContract : IHdSessionContract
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
