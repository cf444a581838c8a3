/*
 * Stores the view mode given at construction and, each time Profiler is read, asks OrbitViewPlugin
 * for the profiler that belongs to that mode.
 */
using Microsoft.Win32;
using qualelia.Utility;
using qualelia.Client.View;
using System.Windows.Forms;
using qualelia.Utilities.Interfaces;
using qualelia.View;

namespace qualelia.View.Orbit
{
    internal abstract class RegistrySettings
    {
        public OrbitView.ViewMode Mode;
        protected RegistrySettings(OrbitView.ViewMode mode)
        {
            Mode = mode;
        }
        public IProfiler Profiler { get { return OrbitViewPlugin.GetProfiler(Mode); } }
    }
}
