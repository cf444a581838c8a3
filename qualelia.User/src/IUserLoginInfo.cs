namespace qualelia.User
{
    /// <summary>
    /// Settings a login dialog reads and writes; the Allow flags can only be read.
    /// </summary>
    public interface IUserLoginInfo
    {
        // if this is true, the CurrentWindowsUser is always used
        bool UseCurrentWindowsUser { get; set; }

        // Username
        string UserName { get; set; }
        // Password
        string Password { get; set; }
        // Save password
        bool SavePassword 
        { get; set; }
        // Is saving password allowed ?
        bool AllowSavePassword 
        { get; }
        // Is current Windows user allowed ?
        bool AllowCurrentWindowsUser
        { get; }
	}
}
