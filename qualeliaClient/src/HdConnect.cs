using System;
using System.Windows.Forms;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.HdServer.Stub;
using qualelia.LiveData.Stub;

namespace qualelia.ClientHost
{
    /// <summary>
    /// File > Connect: opens an HD data file (the HD server stand-in) and a live data file (the
    /// acquisition server stand-in) and hands the views their services.
    /// </summary>
    public static class HdConnect
    {
        public static void AddHostServices(MainForm form)
        {
            form.Host.AddService(typeof(IViewCommander), new ViewCommander(form.Views));
            form.Host.AddService(typeof(IMarkerSynchronization), new MarkerSynchronization());
            form.Host.AddService(typeof(IHelpService), new HelpService());
            form.Host.AddService(typeof(IUnitSystemManager), new UnitSystemManager());
            // No live channels until File > Connect; the channel id parser knows none yet.
            form.Host.DataProvider = new LiveDataProvider(new LiveChannel[0]);
            Connect(form, null, null);
        }

        public static void Connect(MainForm form, string hdDataFile, string liveDataFile, string host = null, int port = 0)
        {
            if (hdDataFile != null)
            {
                (form.Host.GetService(typeof(IHdReader)) as IHdReader)?.Dispose();
                var reader = new HdReader(HdDataFile.Load(hdDataFile));
                reader.Connect(host ?? reader.Server.Host, host == null ? reader.Server.Port : port, null);
                if (!reader.IsConnected())
                    throw new InvalidOperationException(reader.ConnectionError);
                if (host != null)
                    ServerPickerDialog.AddRecent(host, port);
                form.Host.AddService(typeof(IHdReaderWF), reader);
                form.Host.AddService(typeof(IHdReader), reader);
                form.Host.AddService(typeof(IUserInfoProvider), new HdUserInfoProvider(reader));
            }
            if (liveDataFile != null)
            {
                var live = LiveDataProvider.Load(liveDataFile);
                form.Host.DataProvider = live;
                form.Host.AddService(typeof(IDataProvider2), live);
                form.Host.AddService(typeof(IDataProvider3), live);
                form.Host.AddService(typeof(IInspectraInfoProvider), live);
                form.Host.AddService(typeof(IModuleNumberProvider), live);
            }
            // The parser knows the live channels and the HD ids.
            var parser = new LiveChannelIdParser((LiveDataProvider)form.Host.DataProvider);
            parser.OtherDisplayName = id => HdId.IsHdId(id) && form.Host.GetService(typeof(IHdReader)) is IHdReader hd
                ? hd.GetDisplayName(id, HdSignalNamePermissions.Disallowed, HdSignalNamePermissions.Disallowed) : null;
            parser.OtherChannelType = GetHdChannelType;
            form.Host.AddService(typeof(IChannelIdParser), parser);
            form.Host.AddService(typeof(IChannelPropertiesProvider), parser);
        }

        /// <summary>
        /// The channel type of an HD id, from the HD type the id carries; InvalidId for anything else.
        /// </summary>
        private static ChannelType GetHdChannelType(string id)
        {
            if (!HdId.IsHdId(id))
                return ChannelType.InvalidId;
            switch (HdId.GetType(id))
            {
                case HdChannelType.Unknown:
                case HdChannelType.TimePeriodStore:
                    return ChannelType.InvalidId;
                case HdChannelType.TimeDigital:
                case HdChannelType.LengthDigital:
                case HdChannelType.LoopDigital:
                    return ChannelType.Digital;
                case HdChannelType.TimeText:
                case HdChannelType.EventTextField:
                case HdChannelType.LoopText:
                    return ChannelType.Text;
                case HdChannelType.Event:
                case HdChannelType.HdStateEvent:
                    return ChannelType.HdEvent;
                case HdChannelType.TimeVector:
                case HdChannelType.LengthVector:
                    return ChannelType.Vector;
                case HdChannelType.TimeCamera:
                case HdChannelType.LengthCamera:
                    return ChannelType.Camera;
                default:
                    return ChannelType.Analog;
            }
        }

        public static void AskConnect(MainForm form)
        {
            string hd = Ask(form, "Open HD data file", "HD data (*.hd.xml;*.xml)|*.hd.xml;*.xml|All files|*.*");
            string live = Ask(form, "Open live data file", "Live data (*.xml)|*.xml|All files|*.*");
            try
            {
                string host = null;
                int port = 0;
                if (hd != null && !ServerPickerDialog.Ask(form, HdDataFile.Load(hd), out host, out port))
                    return;
                Connect(form, hd, live, host, port);
            }
            catch (Exception ex)
            {
                MessageBox.Show(form, ex.Message, "Connect");
            }
        }

        private static string Ask(IWin32Window owner, string title, string filter)
        {
            using (var dialog = new OpenFileDialog { Title = title, Filter = filter })
                return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.FileName : null;
        }
    }
}
