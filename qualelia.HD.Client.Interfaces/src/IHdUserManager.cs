using qualelia.HD.Common;

namespace qualelia.HD.Client.Interfaces
{
    /// <summary>
    /// AddUser, EditUser, EditUserPassword and RemoveUser belong between StartEditUser and
    /// StopEditUser. Call StopEditUser once the editing session ends, including after an edit that
    /// failed.
    /// </summary>
    public interface IHdUserManager
    {
        /// <summary>
        /// Gets if logged in.
        /// </summary>
        bool IsActive();

        /// <summary>
        /// Get userType (Administartor / User / Public).
        /// </summary>
        HdUserType UserType { get; }

        /// <summary>
        /// Get user policy version supported.
        /// </summary>
        int UserVersion { get; }

        /// <summary>
        /// Only a getter is exposed, so callers can read this flag but cannot change it through
        /// this interface.
        /// </summary>
        bool AllowADUsers { get; }

        /// <summary>
        /// Logs the user into the system.
        /// </summary>
        void LoginUser(HdUserLoginInfo loginInfo, bool saveLoginInfo = true);

        /// <summary>
        /// Checks user / password. Returns true if OK, else false.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="password">Password.</param>
        /// <returns>true if OK, else false.</returns>
        bool VerifyUser(string userName, string password);

        /// <summary>
        /// Get the current user and its settings.
        /// </summary>
        HdUser GetCurrentUser();

        /// <summary>
        /// Get users and their user setting as seen by current user.
        /// </summary>
        HdUser[] GetUsers();

        /// <summary>
        /// Get all users with their settings.
        /// </summary>
        HdUser[] GetAllUsers();

        /// <summary>
        /// start users session.
        /// </summary>
        bool StartEditUser();

        /// <summary>
        /// Set users setting. If user.Uid is unique, new user is uploaded.
        /// Otherwise user is updated.
        /// </summary>
        /// <param name="user">User with specified settings.</param>
        /// <param name="password">Password, used only if user has new User ID.</param>
        void AddUser(HdUser user, string password);

        /// <summary>
        /// Modify existing users name, role and unit.
        /// </summary>
        /// <param name="user">User with new name, role and unit.</param>
        void EditUser(HdUser user);
        
        /// <summary>
        /// Modifies existing users password.
        /// </summary>
        /// <param name="user">User to modifiy.</param>
        /// <param name="password">New password.</param>
        void EditUserPassword(HdUser user, string password);

        /// <summary>
        /// Remove user subsetting.
        /// </summary>
        /// <param name="user">User with user Uid to remove.</param>
        void RemoveUser(HdUser user);

        /// <summary>
        /// Stop users session.
        /// </summary>
        void StopEditUser();
    }
}
