/*
 * Data for a user switch: server type, user name and whether to save the new user.
 */
namespace qualelia.Client.View
{
    public class SwitchUserArguments
    {
        public int ServerType;
        public string UserName;
        public bool SaveNewUser;
    }
}
