using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;
using qualelia.Utility;
using qualelia.View.EventTable.Dialogs;
using qualelia.View.Utility.Enums;
using qualelia.View.Utility;
using qualelia.View.Utility.Channels;
using qualelia.Utilities.Interfaces;
using Icons.Gui.All;

namespace qualelia.View.EventTable
{
    /// <summary>
    /// Plug-in entry point that offers a single galnetro view and builds its preference pages; the
    /// host type chosen at construction decides which profile path and settings are used.
    /// </summary>
    class EventTablePlugin : IViewPlugin2
    {
        public EventTablePlugin()
        {
            _hostType = HostType.View;
            _views = new[]
            {
                new ViewInfo(EventTable.PluginViewType, Properties.Resources.EventTable, Images.TableFlash(Consts.Icon16), Images.TableFlash(Consts.Icon24))
            };
        }

        /// <summary>
        /// Only the exact host name "PLR" switches to the PLR host type; any other name, including
        /// null, keeps the view host type.
        /// </summary>
        public EventTablePlugin(string hostName) : this()
        {
            if (hostName == "PLR")
            {
                _hostType = HostType.PLR;
            }
        }

        private readonly ViewInfo[] _views;
        private readonly HostType _hostType;

        public void SetHost(IViewHost host)
        {

        }

        public ViewInfo[] GetViews()
        {
            return _views;
        }

        public IView CreateView(string viewType)
        {
            throw new NotImplementedException("Use the CreateView overload with a host");
        }

        /// <summary>
        /// Throws when the host does not implement IViewHost3 or the view type is not the one
        /// plug-in view type, so callers get an exception rather than null.
        /// </summary>
        public IView CreateView(string viewType, IViewHost host)
        {
            var host3 = host as IViewHost3;
            if (host3 == null) throw new Exception("View host is not supported");
            if (viewType == EventTable.PluginViewType)
                return new EventTable(host3, _hostType);
            throw new Exception("Unknown view type");
        }

        public void GetChannels(XmlNode parentNode, List<string> channels)
        {

        }

        public IViewPreferences GetPreferences()
        {
            throw new NotImplementedException("Use the GetPreferences overload with a host");
        }

        public IViewPreferences GetPreferences(IViewHost host)
        {
            // The single registered view supplies the view type passed to the general preferences
            // page.
            return EventTablePreferences.CreatePreferences(host, _hostType, _views[0].Type);
        }

        /// <summary>
        /// Return profiler to hold the preferences
        /// </summary>
        public static IProfiler GetProfiler(HostType hostType)
        {
            // PLR hosts keep their preferences under a separate profile path, so their settings
            // stay apart from the ordinary galnetro settings.
            if (hostType == HostType.PLR)
            {
                return AppProfiler.CreateProfiler(@"Preferences\PlrEventTable");
            }
           
            return AppProfiler.CreateProfiler(@"Preferences\EventTable");
        }
    }

    /// <summary>
    /// Helper with our own way of showing the preferences
    /// </summary>
    public static class EventTablePreferences
    {
        /// <summary>
        /// Used when the galnetro is embedded as a control: the caller supplies the settings and the
        /// host type is always UsedAsControl.
        /// </summary>
        public static GenericViewProperties CreatePreferences(IViewHost host, EventTableSettings settings, string viewType)
        {
            return CreatePreferences(host, HostType.UsedAsControl, settings, viewType);
        }

        internal static GenericViewProperties CreatePreferences(IViewHost host, HostType hostType, string viewType)
        {
            var settings = new EventTableSettings(hostType);
            return CreatePreferences(host, hostType, settings, viewType);
        }

        private static GenericViewProperties CreatePreferences(IViewHost host, HostType hostType, EventTableSettings settings, string viewType)
        {
            var props = new GenericViewProperties() 
            { 
                DefaultHelpTopic = "iPDA_EventTable_Pref"
            };
            
            // The general page is the root node, and the alarms, columns, visuals and commands
            // pages below hang from it.
            var generalNode = props.AddNode(Properties.Resources.EventTable, Images.TableFlash(Consts.Icon16), null, () => new ControlGeneral(settings, hostType, null, true), false, viewType);
            // Each page is built by a factory delegate, and every delegate captures the same
            // settings instance, so all pages edit one shared object.
            props.AddNode(Properties.Resources.Alarms, Images.AlarmBellFilledRed(Consts.Icon16), generalNode, () => new ControlAlarms(settings, true), false, null);
            props.AddNode(Properties.Resources.Columns, Images.Columns(Consts.Icon16), generalNode, () => new ControlColumns(settings, hostType, null, true), false, null);
            props.AddNode(Properties.Resources.Visuals, Images.ColorScheme(Consts.Icon16), generalNode, () => new ControlVisuals(null, settings, null, true), false, null);
            props.AddNode(Properties.Resources.Commands, Images.Command(Consts.Icon16), generalNode, () => new ControlCommands(null, settings, null, true, ""), false, null);
            return props;
        }
    }
}
