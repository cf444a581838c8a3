using System;
using System.Collections.Generic;
using System.Xml;
using qualelia.Client.View;
using qualelia.HD.Client.Forms.Reader;
using qualelia.Utilities.Interfaces;
using qualelia.View.TimePeriodsTable.Dialogs;
using qualelia.View.Utility;
using qualelia.View.Utility.Enums;

[assembly: ViewPluginClass(typeof(qualelia.View.TimePeriodsTable.TimePeriodsTablePlugin))]

namespace qualelia.View.TimePeriodsTable
{
    /// <summary>
    /// Plug-in entry point that offers the time periods table and builds its preference pages; the
    /// host name chosen at construction ("ICONS", "ICONSLIGHT", else a plain view host) decides
    /// which pages are shown.
    /// </summary>
    class TimePeriodsTablePlugin : IViewPlugin2
    {
        private readonly ViewInfo[] _views;
        private readonly HostType _hostType;

        public TimePeriodsTablePlugin()
        {
            _hostType = HostType.View;
            _views = new[]
            {
                new ViewInfo(TimePeriodsTable.PluginViewType, Properties.Resources.TimePeriodsTable, Icons.Gui.All.Images.TableClock(16), Icons.Gui.All.Images.TableClock(24))
            };
        }

        public TimePeriodsTablePlugin(string hostName) : this()
        {
            if (hostName == "ICONS")
                _hostType = HostType.ICONS;
            else if (hostName == "ICONSLIGHT")
                _hostType = HostType.ICONSLIGHT;
        }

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

        public IView CreateView(string viewType, IViewHost host)
        {
            var host3 = host as IViewHost3;
            if (host3 == null) throw new Exception("View host is not supported");
            if (viewType == TimePeriodsTable.PluginViewType)
                return new TimePeriodsTable(host3, _hostType);
            throw new Exception("Unknown view type");
        }

        public void GetChannels(XmlNode parentNode, List<string> channels)
        {
        }

        public IViewPreferences GetPreferences()
        {
            throw new NotImplementedException("Use the GetPreferences overload with a host");
        }

        /// <summary>
        /// The default settings of new tables, kept through the profiler.
        /// </summary>
        public IViewPreferences GetPreferences(IViewHost host)
        {
            var settings = new TimePeriodsTableSettings(_hostType);
            var hdReader = (host as IViewHost3)?.GetService(typeof(IHdReaderWF)) as IHdReaderWF;
            var props = new GenericViewProperties { DefaultHelpTopic = "iPDA_HDTimePeriodTable" };
            var generalNode = props.AddNode(Properties.Resources.TimePeriodsTable, Icons.Gui.All.Images.TableClock(16), null,
                () => new GeneralSettingsControl(settings, null, null, null, true, true), false, TimePeriodsTable.PluginViewType);
            props.AddNode(Properties.Resources.Columns, Icons.Gui.All.Images.Columns(16), generalNode, () => new ColumnsSettingsControl(settings, null, true));
            if (_hostType == HostType.ICONS || _hostType == HostType.ICONSLIGHT)
                props.AddNode(Properties.Resources.Commands, Icons.Gui.All.Images.Command(16), generalNode, () => new CommandsSettingsControl(settings, host as IViewHost3, true, ""));
            props.AddNode(Properties.Resources.Visuals, Icons.Gui.All.Images.ColorScheme(16), generalNode, () => new VisualsSettingsControl(settings, hdReader, true));
            return props;
        }

        /// <summary>
        /// Return profiler to hold the preferences
        /// </summary>
        public static IProfiler GetProfiler(HostType hostType)
        {
            return qualelia.Utility.AppProfiler.CreateProfiler(@"Preferences\TimePeriodsTable");
        }
    }
}
