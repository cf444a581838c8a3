/*
 * Bundles what a settings page needs, namely the host, view mode, offline and Plr flags and the
 * preferences flag, into one object. Each public Get overload builds it through the private
 * GetInfo, reading from a Manager's view, a slave manager's shared view, or explicit values, and
 * then sets Preferences.
 */
using System.Windows.Forms;

using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.Utility;
using qualelia.Logging;
using qualelia.View.Utility;
using qualelia.View.FFT.Properties;
using qualelia.FFT;

namespace qualelia.View.FFT.Dialogs
{
    #region ControlDialogInfo class
    public class ControlDialogInfo
    {
        /// <summary>
        /// Private, so instances come only from the Get factories.
        /// </summary>
        private ControlDialogInfo() { }

        public static ControlDialogInfo Get(Manager m, bool bPreferences)
        {
            ControlDialogInfo r = GetInfo(m.View);
            r.Preferences = bPreferences;
            return r;
        }

        /// <summary>
        /// Preferences defaults to false for slave managers.
        /// </summary>
        public static ControlDialogInfo Get(SlaveManagerBase m, bool bPreferences = false)
        {
            ControlDialogInfo r = GetInfo(m.AllSlavesManager.View);
            r.Preferences = bPreferences;
            return r;
        }

        static ControlDialogInfo GetInfo(FFTView v)
        {
            return GetInfo(v.Plr, v.ViewHost3, v.Mode, v.OfflineHost);
        }

        public static ControlDialogInfo Get(FFTView view, bool bPreferences)
        {
            ControlDialogInfo r = GetInfo(view);
            r.Preferences = bPreferences;
            return r;
        }

        static ControlDialogInfo GetInfo(bool bPlr, IViewHost3 host, FFTView.ViewMode mode, bool bOffline)
        {
            ControlDialogInfo r = new ControlDialogInfo();
            r.Plr = bPlr;
            r.Host = host;
            r.ViewMode = mode;
            r.Offline = bOffline;
            return r;
        }

        public static ControlDialogInfo Get(bool bPlr, IViewHost3 host, FFTView.ViewMode mode, bool bOffline, bool bPreferences)
        {
            ControlDialogInfo r = GetInfo(bPlr, host, mode, bOffline);
            r.Preferences = bPreferences;
            return r;
        }


        public bool Offline;

        public bool Plr;

        public IViewHost3 Host;

        public FFTView.ViewMode ViewMode;

        /// <summary>
        /// ControlCurveCycle reads this to hide data selection and to decide whether saving also
        /// writes to the registry.
        /// </summary>
        public bool Preferences;
    }
    #endregion
}
