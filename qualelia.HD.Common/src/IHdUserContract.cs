/*
 * Declares session operations for listing users by type, editing them, reloading them from a path,
 * and logging in or verifying a user; every call is non-initiating, so Connect must come first.
 */
using System.ServiceModel;

namespace qualelia.HD.Common
{
	[ServiceContract(SessionMode = System.ServiceModel.SessionMode.Required, CallbackContract = typeof(IHdSessionCallback))]
	public interface IHdUserContract : IHdSessionContract
	{
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		int GetUserVersion(HdUserType type);

		/// <summary>
		/// IsAdminActive, LoginUser, VerifyUser and GetCurrentUser share IHdLoginContract's
		/// signatures, so one public C# method can implement each of them for both interfaces.
		/// </summary>
		[OperationContract(IsInitiating = false, IsTerminating = false)]
		bool IsAdminActive();

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		HdUser[] GetUsers(HdUserType type);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		bool StartEditUser();

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void EditUser(HdUserEditCommand cmd);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void StopEditUser();

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void ReloadUsers(HdUserType type, string path);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		void LoginUser(HdUserType type, string userName, string password);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		bool VerifyUser(HdUserType type, string userName, string password);

		[OperationContract(IsInitiating = false, IsTerminating = false)]
		HdUser GetCurrentUser();
	}
}
