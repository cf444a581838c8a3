using System.ServiceModel;

namespace qualelia.HD.Common
{
	/// <summary>
	/// The IHdSupportFileContract interface defines the operation contract for the signaling to the HD-Server.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IHdProgressCallback))]
	public interface IHdSupportFileContract : IHdSessionContract
	{
		/// <summary>
		/// Returns nothing directly. Output comes through IHdProgressCallback, with Completed
		/// signalling the end.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void GenerateSupportFile(HdSupportOptions options);
	}
}
