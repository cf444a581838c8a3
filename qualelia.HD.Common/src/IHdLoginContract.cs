/*
 * Declares login operations for a session client: check whether an admin is active, log in or
 * verify a user by type, name and password, and fetch the current user.
 */
using System.ServiceModel;

namespace qualelia.HD.Common
{
	/// <summary>
	/// The callback is the base session callback, so the server can push only Disconnect to a login
	/// client.
	/// </summary>
	[ServiceContract(SessionMode = System.ServiceModel.SessionMode.Required, CallbackContract = typeof(IHdSessionCallback))]
	public interface IHdLoginContract : IHdSessionContract
	{
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		bool IsAdminActive();

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void LoginUser(HdUserType type, string userName, string password);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		bool VerifyUser(HdUserType type, string userName, string password);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		HdUser GetCurrentUser();
	}
}
