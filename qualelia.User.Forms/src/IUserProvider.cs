/*
 * Declares the operations a user source offers the forms layer: local users, login and logout,
 * Active Directory users and groups with their connection settings, a GUI control, file import and
 * export, and password changes. IUserProvider2 extends it with display names for directory users.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.User;

namespace qualelia.User.Forms {

    /// <summary>
    /// Provides a generic way of accessing user-providers like directories, webservices etc.
    /// </summary>
    public interface IUserProvider
    {
        string Name { get; }

        int ImageIndex { get; }

        bool StartEditing(IWin32Window parent);

        void StopEditing();

        string ConnectedServer { get; }

        bool IsConnected();

        IUser GetLoggedInUser();

        bool IsLoginAllowed(IWin32Window parent, IUser user);

        bool LoginUser(IWin32Window parent, string userName);

        void LogoutUser();

        void RemoveUser(IUser user);

        List<IUser> GetUsers();

        IUser AddUser( string userName, string password );

        /* AD specific */

        bool IsADSupported();

        List<IADUser> GetADUsers();

        /// <summary>
        /// Adds a directory account or group by domain, name and SID; isGroup tells the two apart.
        /// </summary>
        IADUser AddADUser( string domain, string name, string sid, bool isGroup );

        List<string> GetADGroupsForUser( IADUser user );

        IADConnectionConfig GetADConnectionConfig();

        void SetADConnectionConfig( IADConnectionConfig config );

        event EventHandler ADConnectionChanged;

        /// <summary>
        /// Takes the configuration to test as a parameter, apart from SetADConnectionConfig, and
        /// returns a result message through msg.
        /// </summary>
        bool TestADConnection(IADConnectionConfig config, out string msg);

        /* GUI Control */

        System.Windows.Forms.Control GetControl(string ctrlType);

        /* File Access */
        
        string FileExtension { get; }
        void LoadUsersFromFile(IWin32Window parent, string fileName);
        void SaveUsersToFile(IWin32Window parent, string fileName);


        void ChangeUserPassword(IUser user, string newPassword);

        ServerType ServerType { get; }
    }

    #region IUserProvider2

    public interface IUserProvider2 : IUserProvider
    {
        /// <summary>
        /// Overload of AddADUser that also takes a display name and returns the extended IADUser2.
        /// </summary>
        IADUser2 AddADUser( string domain, string name, string sid, bool isGroup, string displayName );

        void UpdateADUserDisplayNames();        
    }

    #endregion
}
