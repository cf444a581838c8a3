/*
 * Carries a view mode, and in MainRegistrySettings it looks up the main profiler for that mode
 * from ViewPlugin.
 */
using cytaRio.Utility;
using qualelia.Utilities.Interfaces;

namespace qualelia.View.FFT
{
    public class RegistrySettings
    {
        #region members
        public FFTView.ViewMode Mode;
        #endregion

        #region constructor/destructor

        public RegistrySettings(FFTView.ViewMode mode)
        {
            Mode = mode;
        }
        #endregion
    }

    #region MainRegistrySettings class
    public class MainRegistrySettings : RegistrySettings
    {
        #region constructor/destructor
        public MainRegistrySettings(FFTView.ViewMode mode) : base(mode) { }
        #endregion
        #region properties
        /// <summary>
        /// Looked up on every read, so it reflects whatever ViewPlugin returns for Mode at that
        /// moment.
        /// </summary>
        public IProfiler Profiler
        {
            get
            {
                return ViewPlugin.GetMainProfile(Mode);
            }
        }
        #endregion
    }
    #endregion
}
