/*
 * Registers two views, orbit and circle, which share one view class in different modes, and builds
 * their preference pages. The host name given to the constructor sets two flags. Those flags reach
 * every created view, the settings load, and the choice of which preference pages appear. Static
 * profilers for each mode are created in the static constructor and again whenever a plugin is
 * built with a host name, and GetProfiler picks one by mode. Views and preferences need a host, so
 * the overloads without one throw.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using qualelia.Client.View;
using qualelia.Logging;
using qualelia.Utility;
using qualelia.View.Orbit.Dialogs;
using qualelia.View.Orbit.Properties;
using qualelia.View.Utility;
using All = Icons.Gui.All;
using Standard = Icons.Gui.Standard;
using cytaRio.Shared;

namespace qualelia.View.Orbit
{
	public class OrbitViewPlugin : IViewPlugin2
	{
		/// <summary>
		/// Replaces both static profilers with new ones for the orbit and circle preference paths.
		/// </summary>
		private static void InitProfilers(bool bOffline)
		{
			OrbitProfiler = AppProfiler.CreateProfiler("Preferences\\OrbitView");
			CircleProfiler = AppProfiler.CreateProfiler("Preferences\\CircleView");
		}
		static OrbitViewPlugin()
		{
			InitProfilers(false);
		}

		/// <summary>
		/// Any mode other than Orbit, Circle included, gets the circle profiler.
		/// </summary>
		internal static Utilities.Interfaces.IProfiler GetProfiler(OrbitView.ViewMode mode)
		{
			switch (mode)
			{
				case OrbitView.ViewMode.Orbit:
					return OrbitProfiler;
				default:
					return CircleProfiler;
			}
		}

		public OrbitViewPlugin()
		{
			// The order is relied on: AddToViewPreferences reads views[0] as the orbit type and
			// views[1] as the circle type.
			views = new ViewInfo[]{
				new ViewInfo(OrbitView.PluginViewTypeNormal,
					Resources.OrbitViewNormal,
					Standard.Images.Orbit(16),
					Standard.Images.Orbit(24)),
				new ViewInfo(OrbitView.PluginViewTypeCircle,
					Resources.CircleView,
					All.Images.CircleView(16),
					All.Images.CircleView(24))
			};
		}

		public OrbitViewPlugin(string hostName) : this()
		{
			// Exact, case-sensitive comparisons. Any other name leaves both flags false.
			plrHost = hostName == "PLR";
			bOfflineHost = hostName == "ANALYZER";
			// Runs after the flags are set, so the static profilers are recreated for every plugin
			// built this way.
			InitProfilers(bOfflineHost);
		}

		/// <summary>
		/// Does nothing here; the host arrives through the CreateView and GetPreferences overloads
		/// instead.
		/// </summary>
		public void SetHost(IViewHost host)
		{
		}

		public IView CreateView(string viewType)
		{
			throw new NotImplementedException("Use the CreateView overload with a host");
		}

		public IView CreateView(string viewType, IViewHost host)
		{
			// The host reaches the view through an as-cast to IViewHost3, so a host that doesn't
			// implement it arrives as null. Any type string other than the two registered ones
			// throws.
			if (viewType == OrbitView.PluginViewTypeNormal)
				return new OrbitView(plrHost, bOfflineHost, OrbitView.ViewMode.Orbit, host as IViewHost3);
			else if (viewType == OrbitView.PluginViewTypeCircle)
				return new OrbitView(plrHost, bOfflineHost, OrbitView.ViewMode.Circle, host as IViewHost3);
			else
				throw new Exception("Unknown view type!");
		}

		public ViewInfo[] GetViews()
		{
			return views;
		}

		public void GetChannels(XmlNode parentNode, List<string> channels)
		{
			// XPath names are case-sensitive, hence the three spellings of the channel id. Each
			// matching element at any depth adds its text to the caller's list, and duplicates are
			// kept.
			foreach (XmlNode n in parentNode.SelectNodes("descendant::ChannelId | descendant::channelId | descendant::ChannelID | " +
			                                             "descendant::vectorId | descendant::dynamicZeroLabelID | " +
			                                             "descendant::topCursorPositionID | descendant::botCursorPositionID | " +
			                                             "descendant::rightChannelID | descendant::leftChannelID | " +
			                                             "descendant::topChannelID | descendant::bottomChannelID | " +
			                                             "descendant::speedStepResetSignal")) 
			{
				channels.Add(n.InnerText);
			}
		}

		public IViewPreferences GetPreferences()
		{
			throw new NotImplementedException("Use the GetPreferences overload with a host");
		}

		public IViewPreferences GetPreferences(IViewHost host)
		{
			return GetOrbitViewPreferences(host);
		}

		/// <summary>
		/// One preferences tree holds an orbit branch and then a circle branch.
		/// </summary>
		public IViewPreferences GetOrbitViewPreferences(IViewHost host)
		{
			GenericViewProperties pref = new GenericViewProperties();
			pref.DefaultHelpTopic = "iPDA_OrbitView";

			AddToViewPreferences(pref, host, OrbitView.ViewMode.Orbit);
			AddToViewPreferences(pref, host, OrbitView.ViewMode.Circle);

			return pref;
		}

		private void AddToViewPreferences(GenericViewProperties pref, IViewHost host, OrbitView.ViewMode mode)
		{
			// Settings are loaded per mode, and every page of this branch shares this instance and
			// dInfo through the lambdas below.
			ManagerSettings prefSettings = ManagerSettings.LoadFromRegistry(plrHost, mode);

			ProfileBaseType profileType = mode == OrbitView.ViewMode.Orbit ? ProfileBaseType.Orbit : ProfileBaseType.Circle;
			ControlDialogInfo dInfo = ControlDialogInfo.Get(plrHost, host as IViewHost3, mode, new[]{profileType}, bOfflineHost, true);

			var icon = mode == OrbitView.ViewMode.Orbit ? Standard.Images.Orbit(16) : All.Images.CircleView(16);

			string type = mode == OrbitView.ViewMode.Orbit ? views[0].Type : views[1].Type;
			string name = mode == OrbitView.ViewMode.Orbit ? Resources.OrbitViewNormal : Resources.CircleView;
			// Each page is handed over as a factory lambda over the captured dInfo and
			// prefSettings, not as a built control. The returned node becomes the parent of this
			// mode's other pages.
			var node = pref.AddNode(name, icon, null, () => new ControlGeneral(dInfo, prefSettings), false, type);

			pref.AddNode(Resources.Visuals, All.Images.ColorScheme(16), node, () => new ControlVisuals(dInfo, prefSettings), false);

			// For a PLR host the branch has only the general and visuals pages. The axis and curve
			// pages are added only for other hosts.
			if (!plrHost)
			{
				pref.AddNode(Resources.BaseAxes, All.Images.AxisX(16), node, () => new ControlAxisBase(dInfo, prefSettings, 0), false);
				pref.AddNode(Resources.ValueAxes, All.Images.AxisY(16), node, () => new ControlAxisValue(dInfo, prefSettings, 0), false);
			
				// A curve settings object for this mode, named with the curve resource string,
				// builds the curve properties node, which is then nested under the branch.
				CurveSettings dummy = new CurveSettings(prefSettings.acSettings, mode);
				dummy.Name = Resources.Curve;
				ProfileBaseType pb = mode == OrbitView.ViewMode.Circle ? ProfileBaseType.Circle : ProfileBaseType.Orbit;
				DynamicViewPropertiesNode prop = dummy.CreatePropertiesNode(dInfo, prefSettings, pb);

				node.Nodes.Add(prop);
			}
		}


		private readonly bool plrHost;
		private readonly bool bOfflineHost;
		private readonly ViewInfo[] views;
		/// <summary>
		/// Public and static, and replaced every time InitProfilers runs.
		/// </summary>
		public static Utilities.Interfaces.IProfiler OrbitProfiler;
		public static Utilities.Interfaces.IProfiler CircleProfiler;
	}
}
