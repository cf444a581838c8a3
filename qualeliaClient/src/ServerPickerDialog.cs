using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Net.Sockets;
using System.Windows.Forms;
using qualelia.HdDiscovery.Stub;
using qualelia.Logging;
using qualelia.Logging.Abstractions;
using qualelia.Utilities;
using qualelia.Utilities.Discovery;
using qualelia.Utilities.Forms.DX.ServerSelection;
using qualelia.Utility;

namespace qualelia.ClientHost
{
    /// <summary>
    /// File > Connect: picks the HD server with the server picker (recent and favourite servers,
    /// servers found by discovery on this computer); the HD server stand-in answers the discovery.
    /// </summary>
    public static class ServerPickerDialog
    {
        private const int clientVersion = 1;

        public static bool Ask(IWin32Window owner, HdServer.Stub.HdServer server, out string host, out int port)
        {
            string pickedHost = null;
            int pickedPort = 0;
            HdDiscoveryResponder responder = null;
            try
            {
                responder = new HdDiscoveryResponder(qualeliaSoftware.HD, new Dictionary<string, string>
                {
                    { "HostName", server.Host }, { "Port", server.Port.ToString(CultureInfo.InvariantCulture) }, { "Version", server.Version }
                });
            }
            catch (SocketException)
            {
                // another program answers the discovery already
            }
            using (responder)
            using (var form = new Form { Text = "Connect to HD server", ClientSize = new Size(580, 400), StartPosition = FormStartPosition.CenterParent })
            using (var picker = new ControlServerPicker { Dock = DockStyle.Fill })
            {
                var logger = new GarroVikProvider(() => garroVik.Logger).CreateLogger("ServerSelection");
                picker.InitSettings(logger, AppProfiler.Instance, qualeliaSoftware.HD, DiscoveryMode.LocalHost, clientVersion, server.Port, PickerSubject.Server, false);
                picker.InitConnectionSettings((task, s, ip, p, user, password, store) =>
                {
                    if (task == ConnectTask.Connect)
                    {
                        pickedHost = s;
                        pickedPort = p;
                    }
                }, ConnectCaption.Connect, false, true);
                picker.HideDisconnectButton();
                picker.InitDefaultServer(server.Host, server.Port);
                picker.UpdateSelectedServer(server.Host, server.Port, null);
                form.Controls.Add(picker);
                picker.InitForm(form);
                form.ShowDialog(owner);
            }
            host = pickedHost;
            port = pickedPort;
            return !string.IsNullOrEmpty(host);
        }

        /// <summary>Puts a server the client connected to at the top of the recent list.</summary>
        public static void AddRecent(string host, int port)
        {
            ServerRegistryList.UpdateRegistry(AppProfiler.Instance, qualeliaSoftware.HD, host, new SystemMetaData(), port, true);
        }
    }
}
