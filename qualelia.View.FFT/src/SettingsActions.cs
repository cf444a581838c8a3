/*
 * Collects the follow-up work that applying settings calls for (relayout, clearing data,
 * recomputing paint data, repainting), which code such as Legend.ApplySettings raises flag by
 * flag.
 */
using System.Drawing;
using System.Drawing.Imaging;
using qualelia.Utility;
using qualelia.View.Utility;
using System.Windows.Forms;
using SystemColors = System.Drawing.SystemColors;
using Font = System.Drawing.Font;

namespace qualelia.View.FFT
{
    public class SettingsActions
    {
        /// <summary>
        /// initialValue sets the layout, clear-data, paint-data and invalidation flags, while
        /// layoutModeChanged, clearAllDataOffline and planecountChanged start false.
        /// </summary>
        public SettingsActions(bool initialValue = false, bool initialValueFullLayoutMainAndSlaves = false)
        {
            layout = initialValue;
            layoutModeChanged = false;
            clearAllData = initialValue;
            this.FullLayoutMainAndSlaves = initialValueFullLayoutMainAndSlaves;
            calcPaintData = initialValue;
            invalidateAxes = initialValue;
            invalidateChart = initialValue;
            invalidateMarkers = initialValue;
            clearAllDataOffline = false;
        }

        /// <summary>
        /// A single shared instance, so any flag written to it stays set for every later user.
        /// </summary>
        public static SettingsActions Dummy { get; } = new SettingsActions(false, false);

        public bool InvalidateAll
        {
            set
            {
                invalidateAxes = value;
                invalidateChart = value;
                invalidateMarkers = value;
            }
        }

        /// <summary>
        /// Write-only shortcut that sets layout, paint data and all three invalidations, but leaves
        /// clearAllData unchanged.
        /// </summary>
        public bool FullLayout
        {
            set
            {
                layout = value;
                calcPaintData = value;
                invalidateAxes = value;
                invalidateChart = value;
                invalidateMarkers = value;
            }
        }

        /// <summary>
        /// Both flags are only set here, never cleared; outside the constructor this is the only
        /// way to set FullLayoutMainAndSlaves.
        /// </summary>
        public void SetFullLayoutMainAndSlaves()
        {
            layout = true;
            this.FullLayoutMainAndSlaves = true;
        }

        public bool FullLayoutMainAndSlaves { get; private set; }

        public bool layout;
        public bool calcPaintData;
        public bool invalidateAxes;
        public bool invalidateChart;
        public bool clearAllData;
        public bool invalidateMarkers;
        public bool clearAllDataOffline;
        public bool planecountChanged;
        public bool layoutModeChanged;
    }
}
