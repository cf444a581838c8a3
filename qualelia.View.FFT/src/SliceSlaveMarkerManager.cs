/*
 * Manages the single interactive marker of a slice slave graph, whose position is a 1-based plane
 * number rather than a frequency. ChangeSelectedRecord and GetSelectedRecord convert between a
 * 0-based record index and that position, reversing the order when the oldest plane is in front.
 * When LinkMarkerWithMainWindow is on, applying settings pulls the selected record from the main
 * window, and moving the marker sends it back through RecordMoved. The marker range also narrows
 * to the records that are not hidden. AddMarkerValue makes one value per curve, and the slice mode
 * decides which of two curve values is plotted and which goes into the popup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Utility;
using qualelia.View.FFT.Properties;
using SliceSlaveMode = qualelia.View.FFT.SliceMode;

namespace qualelia.View.FFT
{
    public class SliceSlaveMarkerManager : SlaveMarkerManager
    {
        public SliceSlaveMarkerManager(SlaveGraphManager manager) : base(manager) {
            // fromConstructor makes the one-marker settings be assigned directly instead of
            // applied.
            EnableInteractiveMarker(settings.Enabled, true);
            // Marker positions are plane numbers, so this flag is set to true.
            onlyIntegersForMarkerPosition = true;
        }

        protected override void InitSettings()
        {
            settings = new SliceSlaveMarkerSettings();
        }

        public bool LinkMarkerWithMainWindow
        {
            get
            {
                return (settings as SliceSlaveMarkerSettings).LinkMarkerWithMainWindow;
            }
            // Changes are routed through ApplySettings so that turning the link on also syncs to
            // the main window's selected record; setting the same value does nothing.
            set
            {
                if ((settings as SliceSlaveMarkerSettings).LinkMarkerWithMainWindow == value)
                    return; //nothing to do 

                SliceSlaveMarkerSettings newSettings = CreateSettings() as SliceSlaveMarkerSettings;
                newSettings.LinkMarkerWithMainWindow = value;

                SettingsActions actions = new SettingsActions(false, false);
                ApplySettings(newSettings, actions);
                manager.PerformActions(actions);
            }
        }

        /// <summary>
        /// Once the base has applied the settings, an active link makes the slice manager pick up
        /// the main window's selected record.
        /// </summary>
        public override void ApplySettings(SlaveMarkerSettings newSettings, SettingsActions actions)
        {
            var newSliceSettings = newSettings as SliceSlaveMarkerSettings;
            
            base.ApplySettings(newSettings, actions);
            if (newSliceSettings.LinkMarkerWithMainWindow)
                (manager as SliceManager).SelectedRecordChanged();
        }

        /// <summary>
        /// Only the link flag is copied into the current settings object in place; nothing goes
        /// through the base ApplySettings. It does nothing when the flag is unchanged.
        /// </summary>
        public void ApplySliceSlaveSettings(SliceSlaveMarkerSettings newSettings, SettingsActions actions)
        {
            var oldSliceSettings = settings as SliceSlaveMarkerSettings;

            if (oldSliceSettings.LinkMarkerWithMainWindow == newSettings.LinkMarkerWithMainWindow)
                return; // nothing to do

            oldSliceSettings.LinkMarkerWithMainWindow = newSettings.LinkMarkerWithMainWindow;

            if (newSettings.LinkMarkerWithMainWindow)
                (manager as SliceManager).SelectedRecordChanged();
        }

        protected override List<Rectangle> GetAdditionalRectanglesToAvoidOverlap()
        {
            return new List<Rectangle>();
        }

        #region SliceSpecific

        /// <summary>
        /// Same single-marker reset as in scatter: any id count other than one rebuilds every
        /// parallel list with one entry. Here the Enabled state follows the enable argument.
        /// </summary>
        public void EnableInteractiveMarker(bool enable, bool fromConstructor = false)
        {
            if (settings.Ids.Count != 1)
            {
                SliceSlaveMarkerSettings newSettings = CreateSettings() as SliceSlaveMarkerSettings;
                newSettings.sidebandOffset.Clear();
                newSettings.sidebandCount.Clear();
                newSettings.harmonicAbove.Clear();
                newSettings.harmonicBelow.Clear();
                newSettings.MarkerHarmonicsModeList.Clear();
                newSettings.Colors.Clear();
                newSettings.freq.Clear();
                newSettings.Names.Clear();
                newSettings.Collapsed.Clear();
                newSettings.InspectraModuleNumbers.Clear();
                newSettings.Ids.Clear();

                newSettings.Ids.Add(System.Guid.NewGuid());
                newSettings.sidebandOffset.Add(0);
                newSettings.sidebandCount.Add(0);
                newSettings.harmonicAbove.Add(0);
                newSettings.harmonicBelow.Add(0);
                newSettings.MarkerHarmonicsModeList.Add(MarkerHarmonicsMode.Both);
                newSettings.Colors.Add(manager.ResourceSettings.markerColor);
                newSettings.Names.Add("");
                newSettings.Collapsed.Add(false);
                newSettings.InspectraModuleNumbers.Add(-1);
                newSettings.freq.Add(0);
                newSettings.FirstIsInteractive = true;

                if(!fromConstructor)
                {
                    SettingsActions actions = new SettingsActions(false, false);
                    ApplySettings(newSettings, actions);
                    manager.PerformActions(actions);
                }
                else
                {
                    settings = newSettings;
                }
            }
            if (fromConstructor)
                settings.Enabled = enable;
            else
                Enabled = enable; 
        }

        /// <summary>
        /// Turns a 0-based record into a marker position. Example: PlaneCountSetting 10 and record
        /// 3 give 7 when the oldest plane is in front, and 4 otherwise.
        /// </summary>
        public void ChangeSelectedRecord(int recordNumber)
        {
            // Has no effect unless the curve manager is the slice one.
            if (!(manager.AcManager is SliceSlaveAcManager))
                return;

            SlaveMarkerSettings newSettings = CreateSettings();
            double newValue;
            if (manager.View.Manager.LayoutManager.OldestPlaneInFront)
                newValue = manager.View.Manager.LayoutManager.PlaneCountSetting - recordNumber;
            else
                newValue = recordNumber + 1;
            // Skipping an unchanged position avoids applying and performing the same settings
            // twice.
            if(newSettings.freq.Count > 0 && newSettings.freq[0] == newValue)
                return; //no need to update twice

            // Only the position list is replaced; every other list keeps what CreateSettings
            // returned.
            newSettings.freq.Clear();
            newSettings.freq.Add(newValue);
            SettingsActions actions = new SettingsActions(false, false);
            ApplySettings(newSettings, actions);
            manager.PerformActions(actions);
        }

        /// <summary>
        /// Reverses ChangeSelectedRecord. Example: position 7 with 10 planes gives 3 when the
        /// oldest plane is in front, and 6 otherwise; with no marker it returns −1.
        /// </summary>
        public int GetSelectedRecord()
        {
            if (settings.freq.Count == 0)
                return -1;
            // The stored position is truncated to an integer before the conversion.
            int value = (int)settings.freq[0];
            if (manager.View.Manager.LayoutManager.OldestPlaneInFront)
                value = manager.View.Manager.LayoutManager.PlaneCountSetting - value;
            else
                value = value - 1;
            return value;
        }

        /// <summary>
        /// Limits the marker to planes 1..planes. With the link on, only non-hidden records are
        /// allowed. Example: 10 planes with 6 not hidden give 1..6 when the oldest plane is in
        /// front, and 5..10 otherwise.
        /// </summary>
        protected override void GetAdditionalMarkerBoundaries(out double minBoundary, out double maxBoundary)
        {
            var planes = manager.View.GetPlaneCountSetting();
            minBoundary = 1;
            maxBoundary = planes;
            var ms = settings as SliceSlaveMarkerSettings;
            if (ms == null)
                return;

            if (ms.LinkMarkerWithMainWindow)
            {
                if (manager.View.Manager.LayoutManager.OldestPlaneInFront)
                {
                    minBoundary = 1;
                    // Math.Max keeps the upper limit at least 1 when every record is hidden.
                    maxBoundary = Math.Max(1, manager.View.GetNumberOfNotHiddenRecords());
                }
                else
                {
                    minBoundary = Math.Min(planes, planes - manager.View.GetNumberOfNotHiddenRecords() + 1);
                    maxBoundary = Math.Max(1, planes);
                }
            }
        }

        #endregion

        private protected override bool FillHarmonicsAndSidemarkers(MarkerSettings ms, SlaveMarker m,
            ref List<SubMarkerInfo> belowList, ref List<SubMarkerInfo> aboveList, ref List<SubMarkerInfo> sideList, bool includeHarmonics, bool includeSidebands)
        {
            // Slice markers have no harmonics or sidebands; the lists are left unchanged.
            return true;
        }

        /// <summary>
        /// Adds the curve's other value to the popup, or the invalid text when it is NaN, formatted
        /// with the y precision.
        /// </summary>
        public override string AddAdditionalTextToValuePopup(string valuePopupText, MarkerValue markerValue, int precision)
        {
            var marker = markerValue as SliceMarkerValue;
            if (marker == null)
                return valuePopupText;
            var sliceGeneralSettings = manager.GeneralSettings as SliceSlaveGeneralSettings;
            var otherValue = marker.OtherValue;
            var otherDisplayed = double.IsNaN(otherValue) ? Resources.Invalid : otherValue.ToString("f" + precision);
            // In Spectrum mode the extra line carries the marker abbreviation; in any other mode
            // it carries the spectrum abbreviation.
            var abbreviation = (sliceGeneralSettings.SliceMode == SliceSlaveMode.Spectrum ? Resources.MarkerAbbreviation : Resources.SpectrumAbbreviation);
            return valuePopupText + "\n " + abbreviation + " = " + otherDisplayed;

        }

        public override void GetPrecisions(out int xPrecision, out int yPrecision, SlaveCurve c)
        {
            int _;
            // Only the y precision is taken from the base; the x axis shows plane numbers.
            base.GetPrecisions(out _, out yPrecision, c);
            xPrecision = 0; //always precision 0
        }

        /// <summary>
        /// Reads two values at the marker's base position. Spectrum mode plots v1 and keeps v2 for
        /// the popup; other modes do the opposite. No value is added when v1 is NaN.
        /// </summary>
        protected override void AddMarkerValue(List<MarkerValue> markerValues, SlaveMarker m, SlaveCurve slavecurve, ScaleDouble vScale, int offset, ScaleType scaleType)
        {
            double v1, v2;
            (slavecurve as SliceSlaveCurve).GetValuesAt(m.baseFreq, offset, out v1, out v2);
            var generalSettings = manager.GeneralSettings as SliceSlaveGeneralSettings;
            if (!double.IsNaN(v1))
            {
                SliceMarkerValue mv;
                if (generalSettings.SliceMode == SliceSlaveMode.Spectrum)
                    mv = new SliceMarkerValue(m.tickFreq, v1, m.pxFreq, vScale.TransformToPixel(v1), v2, m.Color, m);
                else
                    mv = new SliceMarkerValue(m.tickFreq, v2, m.pxFreq, vScale.TransformToPixel(v2), v1, m.Color, m);
                markerValues.Add(mv);
            }
        }

        #region Overrides

        /// <summary>
        /// With the link on, moving the marker sends its record to the view; a position with no
        /// marker (−1) is ignored.
        /// </summary>
        protected override void OnInteractiveMarkerMoved()
        {
            if (LinkMarkerWithMainWindow)
            {
                int rec = GetSelectedRecord();
                if (rec >= 0)
                    manager.View.RecordMoved(rec, manager);
            }
        }

        #endregion

    }
}
