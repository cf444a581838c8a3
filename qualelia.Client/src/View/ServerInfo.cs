/*
 * Connection data for one server. Only ServerType is set by the constructor; the rest default to
 * null or zero.
 */
namespace qualelia.Client.View
{
    public class ServerInfo
    {
        public ServerInfo(int serverType)
        {
            ServerType = serverType;
        }

        public int ServerType;
        public string Address = null;
        public int Port;
        public string UserName = null;
        public string Password = null;
    }
}
