/*
 * Describes two view types, FFT and Cycle, builds an FFTView of either type for a host, collects
 * the channel ids a saved layout needs, and builds the preferences tree for both modes. Static
 * profilers, one set per mode, are created by the static constructor and created again when
 * OfflineHost changes; each Get*Profile method returns the FFT profiler for FFT mode and the Cycle
 * profiler for any other mode. The host's channel id parser is held through a weak reference set
 * by SetHost; CreateView calls SetHost first, and GetChannels filters zone channels only while
 * that parser is still alive.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;
using qualelia.Logging;
using qualelia.View.FFT.Dialogs;
using qualelia.View.Utility;
using Icons;

namespace qualelia.View.FFT {
	/// <summary>
	/// The actual plugin.
	/// A single ViewPlugin handles both the FFT view and the Cycle view.
	/// </summary>
	class ViewPlugin : IViewPlugin2 {

		private bool bOfflineHost = false;
		public bool OfflineHost {
			set {
				// Profilers are rebuilt only when the value really changes; assigning the same
				// value again just stores it.
				if (value != bOfflineHost) {
					InitProfilers(value);
				}
				bOfflineHost = value;
			}
			get { return bOfflineHost; }
		}

		public bool PLRHost { set; get; }

		/// <summary>
		/// Static, so every ViewPlugin instance and every view reads the same profilers, and a
		/// rebuild in InitProfilers replaces them for all of them.
		/// </summary>
		private static qualelia.Utilities.Interfaces.IProfiler FFTProfiler;
		private static qualelia.Utilities.Interfaces.IProfiler FFTSpectrumSlaveProfiler;
		private static qualelia.Utilities.Interfaces.IProfiler FFTTimeSlaveProfiler;
		private static qualelia.Utilities.Interfaces.IProfiler FFTSliceSlaveProfiler;
		private static qualelia.Utilities.Interfaces.IProfiler FFTScatterSlaveProfiler;
		private static qualelia.Utilities.Interfaces.IProfiler FFTConfigDisplaySlaveProfiler;

		private static qualelia.Utilities.Interfaces.IProfiler CycleProfiler;
		private static qualelia.Utilities.Interfaces.IProfiler CycleSpectrumSlaveProfiler;
		private static qualelia.Utilities.Interfaces.IProfiler CycleTimeSlaveProfiler;
		private static qualelia.Utilities.Interfaces.IProfiler CycleSliceSlaveProfiler;
		private static qualelia.Utilities.Interfaces.IProfiler CycleScatterSlaveProfiler;
		private static qualelia.Utilities.Interfaces.IProfiler CycleConfigDisplaySlaveProfiler;

		/// <summary>
		/// Makes sure every profiler exists before any Get*Profile call, even if no instance ever
		/// sets OfflineHost.
		/// </summary>
		static ViewPlugin() {
			InitProfilers(false);
		}

		private readonly qualelia.Client.View.ViewInfo[] views;
		private readonly WeakReference<Client.Data.IChannelIdParser> channelIdParser;

		/// <summary>
		/// Any mode other than FFT gets the Cycle profiler; the getters below follow the same rule.
		/// </summary>
		public static qualelia.Utilities.Interfaces.IProfiler GetMainProfile(FFTView.ViewMode mode) {
			if (mode == FFTView.ViewMode.FFT)
				return FFTProfiler;
			else
				return CycleProfiler;
		}

		public static qualelia.Utilities.Interfaces.IProfiler GetSpectrumSlaveProfile(FFTView.ViewMode mode) {
			if (mode == FFTView.ViewMode.FFT)
				return FFTSpectrumSlaveProfiler;
			else
				return CycleSpectrumSlaveProfiler;
		}
		public static qualelia.Utilities.Interfaces.IProfiler GetTimeSlaveProfile(FFTView.ViewMode mode) {
			if (mode == FFTView.ViewMode.FFT)
				return FFTTimeSlaveProfiler;
			else
				return CycleTimeSlaveProfiler;
		}
		public static qualelia.Utilities.Interfaces.IProfiler GetSliceSlaveProfile(FFTView.ViewMode mode) {
			if (mode == FFTView.ViewMode.FFT)
				return FFTSliceSlaveProfiler;
			else
				return CycleSliceSlaveProfiler;
		}
		public static qualelia.Utilities.Interfaces.IProfiler GetScatterSlaveProfile(FFTView.ViewMode mode) {
			if (mode == FFTView.ViewMode.FFT)
				return FFTScatterSlaveProfiler;
			else
				return CycleScatterSlaveProfiler;
		}
		public static qualelia.Utilities.Interfaces.IProfiler GetConfigDisplaySlaveProfile(FFTView.ViewMode mode) {
			if (mode == FFTView.ViewMode.FFT)
				return FFTConfigDisplaySlaveProfiler;
			else
				return CycleConfigDisplaySlaveProfiler;
		}

		/// <summary>
		/// Creates all twelve profilers at fixed preference paths; the Cycle ones sit under a
		/// separate FFT_Cycle branch, so the two modes keep separate settings.
		/// </summary>
		private static void InitProfilers(bool bOffline) {
			FFTProfiler = qualelia.Utility.AppProfiler.CreateProfiler("Preferences\\FFT");
			FFTSpectrumSlaveProfiler = qualelia.Utility.AppProfiler.CreateProfiler("Preferences\\FFT\\Slave\\Spectrum");
			FFTTimeSlaveProfiler = qualelia.Utility.AppProfiler.CreateProfiler("Preferences\\FFT\\Slave\\Time");
			FFTSliceSlaveProfiler = qualelia.Utility.AppProfiler.CreateProfiler("Preferences\\FFT\\Slave\\Slice");
			FFTScatterSlaveProfiler = qualelia.Utility.AppProfiler.CreateProfiler("Preferences\\FFT\\Slave\\Scatter");
			FFTConfigDisplaySlaveProfiler = qualelia.Utility.AppProfiler.CreateProfiler("Preferences\\FFT\\Slave\\ConfigDisplay");
			CycleProfiler = qualelia.Utility.AppProfiler.CreateProfiler("Preferences\\FFT_Cycle");
			CycleSpectrumSlaveProfiler = qualelia.Utility.AppProfiler.CreateProfiler("Preferences\\FFT_Cycle\\Slave\\MainSlave_Cycle");
			CycleTimeSlaveProfiler = qualelia.Utility.AppProfiler.CreateProfiler("Preferences\\FFT_Cycle\\Slave\\Time_Cycle");
			CycleSliceSlaveProfiler = qualelia.Utility.AppProfiler.CreateProfiler("Preferences\\FFT_Cycle\\Slave\\Slice_Cycle");
			CycleScatterSlaveProfiler = qualelia.Utility.AppProfiler.CreateProfiler("Preferences\\FFT_Cycle\\Slave\\Scatter_Cycle");
			CycleConfigDisplaySlaveProfiler = qualelia.Utility.AppProfiler.CreateProfiler("Preferences\\FFT_Cycle\\Slave\\ConfigDisplay_Cycle");
		}

		public ViewPlugin()
		{
			// Index 0 must stay the FFT view and index 1 the Cycle view, because GetPreferences
			// picks views[0] or views[1] by mode.
			views = new ViewInfo[] {
				new ViewInfo(FFTView.PluginViewTypeFFT, Properties.Resources.FFTview, Icons.Gui.Standard.Images.FFT(16), Icons.Gui.Standard.Images.FFT(24)),
				new ViewInfo(FFTView.PluginViewTypeCycle, Properties.Resources.CycleView, Icons.Gui.All.Images.CycleView(16), Icons.Gui.All.Images.CycleView(24))
			};
			// Starts with no target, so until SetHost runs, GetChannels reports zone channel ids
			// without filtering them.
			channelIdParser = new WeakReference<Client.Data.IChannelIdParser>(null);
		}

		/// <summary>
		/// "ANALYZER" turns OfflineHost on, which rebuilds the profilers, and "PLR" turns PLRHost
		/// on; any other name leaves both false.
		/// </summary>
		public ViewPlugin(string hostName) : this() {
			OfflineHost = hostName == "ANALYZER";
			PLRHost = hostName == "PLR";
		}

		public void SetHost(IViewHost host) {
			// If the host is not an IViewHost3 or offers no parser service, the target becomes
			// null; an explicit cast of a service object of another type throws.
			channelIdParser.SetTarget((Client.Data.IChannelIdParser)(host as Client.View.IViewHost3)?.GetService(typeof(Client.Data.IChannelIdParser)));
		}

		public ViewInfo[] GetViews() {
			return views;
		}

		public IView CreateView(string viewType) {
			// Views need a host, so this overload always throws.
			throw new NotImplementedException("Use the CreateView overload with a host");
		}

		public IView CreateView(string viewType, IViewHost host) {
			// Each call replaces the stored parser, so GetChannels uses the parser of the most
			// recently passed host.
			SetHost(host);
			// Both view types use the same class and differ only in the mode passed in; any other
			// type string throws.
			if (viewType == FFTView.PluginViewTypeFFT)
				return new FFTView(PLRHost, OfflineHost, FFTView.ViewMode.FFT, host as IViewHost3);
			else if (viewType == FFTView.PluginViewTypeCycle)
				return new FFTView(PLRHost, OfflineHost, FFTView.ViewMode.Cycle, host as IViewHost3);
			else
				throw new Exception("Unknown view type!");
		}

		/// <summary>
		/// This needs to give all the channels.
		/// </summary>
		/// <param name="parentNode"></param>
		/// <param name="channels"></param>
		public void GetChannels(XmlNode parentNode, List<string> channels) {
			// we get the GLOBAL layout data in here
			// the local layout will be yanked too
			// iow the parent
			XmlNodeList channelIds = parentNode.SelectNodes("descendant::ChannelId");

			// remove the channels introduced by the slave
			// and remove the ones introduced by setup
			XmlNode slaveNode = parentNode.SelectSingleNode("descendant::Slave");
			// The leading // searches from the document root rather than from parentNode, and only
			// the first match of each is used.
			XmlNode markersNode = parentNode.SelectSingleNode("//FFTView/child::Markers");
			XmlNode ZonesNode = parentNode.SelectSingleNode("//FFTView/child::Zones");
			// Holds the exact nodes to exclude; List.Contains compares XmlNode objects by
			// reference, so the same id text in another node is still reported.
			List<XmlNode> channelsToSkip = new List<XmlNode>();
			if (markersNode != null) {
				foreach (XmlNode node in markersNode.SelectNodes("child::MarkerDefinition")) {
					foreach (XmlNode id in node.SelectNodes("descendant::ChannelId")) {
						channelsToSkip.Add(id);
					}
				}
			}
			// Zone ids are skipped only when the parser says they are zone measurements; if the
			// parser is gone, every zone id is reported.
			if (ZonesNode != null && channelIdParser.TryGetTarget(out Client.Data.IChannelIdParser parser)) {
				foreach (XmlNode node in ZonesNode.SelectNodes("descendant::ChannelId")) {
					string value = node.InnerText;
					if (value != null) {
						Client.Data.ChannelType type = parser.GetChannelType(value);
						if (type == Client.Data.ChannelType.ZoneMeasurement) {
							channelsToSkip.Add(node);
						}
					}
				}
			}
			if (slaveNode != null) {
				foreach (XmlNode id in slaveNode.SelectNodes("descendant::ChannelId")) {
					channelsToSkip.Add(id);
				}
			}

			// A node is reported only if it is not in channelsToSkip; a matched node is removed so
			// later checks scan a shorter list.
			foreach (XmlNode id in channelIds) {
				if (channelsToSkip.Contains(id))
					channelsToSkip.Remove(id);
				else
					channels.Add(id.InnerText);
			}

			XmlNode layoutNode = parentNode.SelectSingleNode("descendant::Layout");
			// With sorting by signal on, the sorting signal's id is added as well, even if it is
			// already in the list.
			if (layoutNode != null && XmlHelper.LoadElementBool(layoutNode, "SortingBasedOnSignal", false)) {
				XmlNode sortingSignalId = layoutNode.SelectSingleNode("child::SortingSignalId");
				if (sortingSignalId != null) {
					channels.Add(sortingSignalId.InnerText);
				}
			}

			// Second pass over Channel elements, which carry their id in an Id attribute; a
			// missing Active attribute counts as active, and elements carrying
			// ChannelIdThatMustNotBeLoaded are left out.
			channelIds = parentNode.SelectNodes("descendant::Channel");
			foreach (XmlNode id in channelIds) {
				XmlAttribute inV2 = id.Attributes["Active"];
				if (id.Attributes["ChannelIdThatMustNotBeLoaded"] == null && (inV2 == null || inV2.Value == "1"))
					channels.Add(id.Attributes["Id"].Value);
			}
		}

		public IViewPreferences GetPreferences() {
			throw new NotImplementedException("Use the GetPreferences overload with a host");
		}

		public IViewPreferences GetPreferences(IViewHost host) {

			var allPreferences = new GenericViewProperties();
			allPreferences.DefaultHelpTopic = @"iIS_Einstellungen_FFT-Ansicht";

			// Builds one subtree per mode, FFT first and Cycle second, each under a general node
			// that switches to the matching view type.
			foreach(var mode in new[] { FFTView.ViewMode.FFT, FFTView.ViewMode.Cycle }) {

				bool modeIsFFT = mode == FFTView.ViewMode.FFT;

				// These objects are created once per mode and captured by the lambdas below, so
				// all pages of a mode share them; the pages themselves are built only when a
				// lambda is invoked.
				var dialogInfo = ControlDialogInfo.Get(PLRHost, host as IViewHost3, mode, OfflineHost, true);
				var preferencesSettings = ManagerSettings.LoadFromRegistry(this.PLRHost, mode);
				string graphName = modeIsFFT ? Properties.Resources.FFTview : Properties.Resources.CycleView;
				string viewType = modeIsFFT ? views[0].Type : views[1].Type;
				Image image = modeIsFFT ? Icons.Gui.Standard.Images.FFT(16) : Icons.Gui.All.Images.CycleView(16);
				IViewPreferencesNode generalNode = allPreferences.AddNode(graphName, image, null, () => new ControlGeneral(null, dialogInfo, preferencesSettings, true), onChildSelectedHideMe: false, switchToViewName: viewType);
				allPreferences.AddNode(Properties.Resources.Visuals, Icons.Gui.All.Images.ColorScheme(16), generalNode, () => new ControlVisuals(dialogInfo, preferencesSettings), onChildSelectedHideMe: false);
				// PLR hosts get only the general and visuals pages; axis, print and slave pages
				// are added for every other host.
				if (!PLRHost) {
					allPreferences.AddNode(Properties.Resources.BaseAxes, Icons.Gui.All.Images.AxisX(16), generalNode, () => new ControlAxesBase(dialogInfo, preferencesSettings), onChildSelectedHideMe: false);
					allPreferences.AddNode(Properties.Resources.ValueAxes, Icons.Gui.All.Images.AxisY(16), generalNode, () => new ControlAxisValue(null, dialogInfo, preferencesSettings), onChildSelectedHideMe: false);
					allPreferences.AddNode(Properties.Resources.ZAxis, Icons.Gui.All.Images.AxisZ(16), generalNode, () => new ControlAxisTime(dialogInfo, preferencesSettings), onChildSelectedHideMe: false);
					if (modeIsFFT) {
						// Slave curve settings are loaded before the spectra page is added, and
						// only in FFT mode.
						FFTSlaveCurveSettings.LoadFromRegistry();
						allPreferences.AddNode("qualeliaInSpectra", Properties.Resources.inspectra, generalNode, () => new SpectrumSpecificBandsAndEventsControl(dialogInfo, preferencesSettings,null), false,null);
					}
					// The print node is added straight to the general node's children rather than
					// through AddNode.
					generalNode.Nodes.Add(new PrintPropertiesNode(graphName, image, new PrintSettings(mode)) );
					var spectrumGeneralSettings = new GraphSlaveGeneralSettings(mode, typeof(SpectrumManager));
					var tableSettings = new SpectrumBandTableSettings(mode);
					// One spectrum page type serves both modes and only its title differs; the
					// time and config display pages below exist only in FFT mode.
					allPreferences.AddNode(modeIsFFT? Properties.Resources.SpectrumSlave : Properties.Resources.CurveSlave, null, generalNode, () => new ControlSpectrumSlave(dialogInfo, new SpectrumSlaveAcSettings(), new AdditonalLegendSettings(), spectrumGeneralSettings, tableSettings), onChildSelectedHideMe: false);
					if (modeIsFFT) {
						var timeGeneralSettings = new GraphSlaveGeneralSettings(mode, typeof(TimeManager));
						allPreferences.AddNode(Properties.Resources.TimeSlave, null, generalNode, () => new ControlTimeSlave(dialogInfo, timeGeneralSettings), onChildSelectedHideMe: false);

						var configDisplayGeneralSettings = new ConfigDisplayGeneralSettings(mode);
						var configDisplaySettings = new ConfigDisplaySettings(mode);
						allPreferences.AddNode(Properties.Resources.ConfigDisplaySlave, null, generalNode, () => new ControlConfigDisplaySlave(dialogInfo, configDisplaySettings, configDisplayGeneralSettings), onChildSelectedHideMe: false);
					}
				}
			}

			return allPreferences;
		}

	}
}
