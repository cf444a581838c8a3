/*
 * Bundles the context a property dialog page needs: host, view mode, profile types, the Plr and
 * offline flags, and whether edits count as preferences. The constructor is private, so instances
 * come only from the static Get overloads. These either read the values from an OrbitView,
 * directly or through a Manager's View, or take them as arguments, and then set Preferences.
 */
using qualelia.Client.View;
using cytaRio.Shared;

namespace qualelia.View.Orbit.Dialogs
{
	class ControlDialogInfo
	{
		public bool Offline;
		public bool Plr;

		public IViewHost3 Host;
		public OrbitView.ViewMode ViewMode;
		/// <summary>
		/// Starts as an empty array, but GetInfo assigns whatever array it is given, so a null
		/// argument replaces it with null.
		/// </summary>
		public ProfileBaseType[] ProfileTypes = new ProfileBaseType[0];

		public bool Preferences;

		private ControlDialogInfo() { }

		public static ControlDialogInfo Get(Manager m, bool bPreferences)
		{
			var result = GetInfo(m.View);
			result.Preferences = bPreferences;
			return result;
		}

		public static ControlDialogInfo Get(OrbitView view, bool bPreferences)
		{
			var result = GetInfo(view);
			result.Preferences = bPreferences;
			return result;
		}

		public static ControlDialogInfo Get(bool bPlr, IViewHost3 host, OrbitView.ViewMode mode,
			ProfileBaseType[] profileTypes, bool bOffline, bool bPreferences)
	    {
			var result = GetInfo(bPlr, host, mode, profileTypes, bOffline);
			result.Preferences = bPreferences;
			return result;
		}

		private static ControlDialogInfo GetInfo(OrbitView v)
		{
			return GetInfo(v.PlrHost, v.Host, v.Mode, v.Manager.AcManager.ProfileTypes, v.OfflineHost);
		}

		private static ControlDialogInfo GetInfo(bool bPlr, IViewHost3 host, OrbitView.ViewMode mode,
			ProfileBaseType[] profileTypes, bool bOffline)
		{
			return new ControlDialogInfo { Plr = bPlr, Host = host, ViewMode = mode, Offline = bOffline, ProfileTypes = profileTypes };
		}
	}
}
