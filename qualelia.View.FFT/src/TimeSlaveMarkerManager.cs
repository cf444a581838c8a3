/*
 * Manages two interactive markers on a time slave graph. InitInteractiveMarkers adds default
 * entries until there are at least two, both at construction and before each ApplySettings, and
 * the additional legend is refreshed after applying. A remembered position outside the visible
 * tick range starts at the middle of that range, and any marker move refreshes the toolbar.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Utility;
using qualelia.View.FFT.Properties;

namespace qualelia.View.FFT
{
    public class TimeSlaveMarkerManager : SlaveMarkerManager
    {
        public TimeSlaveMarkerManager(SlaveGraphManager manager) : base(manager)
        {
            //init first and second interactive markers for fresh start
            settings = CreateSettings();
            // A fresh start gets both interactive markers before any settings are applied.
            InitInteractiveMarkers(settings);
        }

        public override void ApplySettings(SlaveMarkerSettings newSettings, SettingsActions actions)
        {
            // Filling in the markers before the base call means the applied settings hold at least
            // two ids.
            InitInteractiveMarkers(newSettings);
            base.ApplySettings(newSettings, actions);
            manager.AdditionalLegend.Update();
        }

        protected override List<Rectangle> GetAdditionalRectanglesToAvoidOverlap()
        {
            return (manager.Chart as TimeSlaveChart).ReallyForbiddenRectanglesExternally;
        }

        /// <summary>
        /// Adds one entry to each parallel list for each missing marker. Example: 0 ids gain two
        /// markers; 1 id gains only the second, marked by SecondIsInteractive.
        /// </summary>
        private void InitInteractiveMarkers(SlaveMarkerSettings sms)
        {
            if (sms.Ids.Count == 0)
            {
                sms.Ids.Add(System.Guid.NewGuid());
                sms.sidebandOffset.Add(0);
                sms.sidebandCount.Add(0);
                sms.harmonicAbove.Add(0);
                sms.harmonicBelow.Add(0);
                sms.MarkerHarmonicsModeList.Add(MarkerHarmonicsMode.Both);
                sms.Colors.Add(manager.ResourceSettings.markerColor);
                sms.Names.Add("");
                sms.Collapsed.Add(false);
                sms.InspectraModuleNumbers.Add(-1);
                sms.freq.Add(GetInitialMarkerPositionWhenEnable(0));
                sms.FirstIsInteractive = true;
            }
            if (sms.Ids.Count < 2)
            {
                sms.Ids.Add(System.Guid.NewGuid());
                sms.sidebandOffset.Add(0);
                sms.sidebandCount.Add(0);
                sms.harmonicAbove.Add(0);
                sms.harmonicBelow.Add(0);
                sms.MarkerHarmonicsModeList.Add(MarkerHarmonicsMode.Both);
                sms.Colors.Add(manager.ResourceSettings.markerColor);
                sms.Names.Add("");
                sms.Collapsed.Add(false);
                sms.InspectraModuleNumbers.Add(-1);
                sms.freq.Add(GetInitialMarkerPositionWhenEnable(1));
                sms.SecondIsInteractive = true;
            }
        }

        private protected override bool FillHarmonicsAndSidemarkers(MarkerSettings mainWindowMs, SlaveMarker m,
            ref List<SubMarkerInfo> belowList, ref List<SubMarkerInfo> aboveList, ref List<SubMarkerInfo> sideList, bool includeHarmonics, bool includeSidebands)
        {
            // Time markers have no harmonics or sidebands; the lists are left unchanged.
            return true;
        }

        public override double GetInitialMarkerPositionWhenEnable(int interactiveIndex)
        {
            var pos = base.GetInitialMarkerPositionWhenEnable(interactiveIndex);

            var scale = manager.AbManager.TickAxis.CurrentScale;
            // A position outside the visible tick range is moved to the middle of the range.
            // Example: range 2..4 gives 3.
            if (pos < scale.Min || pos > scale.Max)
                pos = (scale.Min + scale.Max) / 2.0;

            return pos;
        }

        #region Overrides

        protected override void OnInteractiveMarkerMoved()
        {
            //this is the way you can update the toolbars text
            manager.View.UpdateTextboxAndMultiplierInToolbar();
        }

        #endregion
    }
}
