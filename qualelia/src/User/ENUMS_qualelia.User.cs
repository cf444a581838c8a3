/*
 * Declares the user-manager contract: logon, user and password changes, saving and loading user
 * files, and Active Directory configuration and diagnostics.
 */
namespace qualelia.User
{
    public interface IPdaUserManager
    {
        cytaRioUser GetLoggedOnUser();
        cytaRioUser[] GetUsers();
        void LoginAsUser(string userName, string password);
        void SetUserPassword(string userName, string password);
        void ModifyUser(cytaRioUser user);
        void AddUser(cytaRioUser user, string password);
        void RemoveUser(string userName);

        bool StartEditingUsers(int versionCompatibilityNumber, out string errorMsg);
        void StopEditingUsers();

        ServerFileInfo SaveUsers(string usersFile);
        void LoadUsers(string usersFile);

        PdaADConnectionConfig GetADConfig();
        void SetADConfig(PdaADConnectionConfig config);

        CytaRioADUser[] GetADUsers();
        /// <summary>
        /// Takes a PdaUserDiagCommandType code, but args and the result are untyped objects, so the
        /// caller must cast them for each command.
        /// </summary>
        object DoUserDiagCommand(PdaUserDiagCommandType cmd, object args);
    }
}
