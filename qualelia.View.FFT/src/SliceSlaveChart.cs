/*
 * Builds the slice chart's right-click menu and turns its clicks into changes of the slice
 * settings. AddOtherToContextMenuStrip adds marker visibility and linking toggles after the base
 * entries. When the manager is a SliceManager with slice general settings, it also adds submenus
 * to pick the slice marker, its harmonic and the slice mode. Each picked value sits in the item's
 * Tag or check state, and the click handlers edit a fresh settings object from CreateSettings,
 * applying it only when the value really changes. The show-marker toggle also recentres a linked
 * interactive marker that lies outside the visible records before showing it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using qualelia.Logging;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Chart whose additions here are the slice-specific context menu entries and the handlers that
    /// act on them.
    /// </summary>
    class SliceSlaveChart : SlaveChart
    {
        public SliceSlaveChart( SlaveGraphManager slaveManager )
            : base(slaveManager)
        { }

        #region Context menu
        /// <summary>
        /// Runs after the base entries, so these items follow them. The menu ends after the two
        /// toggles and a separator when the manager isn't a SliceManager, its general settings
        /// aren't slice settings, there are no marker definitions, or no selected definition is
        /// found.
        /// </summary>
        protected override void AddOtherToContextMenuStrip()
        {
            base.AddOtherToContextMenuStrip();

            SliceSlaveMarkerManager sliceMan = (slaveManager.MarkerManager as SliceSlaveMarkerManager);

            ToolStripMenuItem item;

            item = new ToolStripMenuItem(Properties.Resources.ShowMarker, null, new EventHandler(ShowMarkerClick));
            // Check marks mirror the current state, so the matching click handlers simply flip the
            // value.
            item.Checked = slaveManager.MarkerManager.Enabled;

            menu.Items.Add(item);

            item = new ToolStripMenuItem(Properties.Resources.LinkMarkerWithWaterfall, null, new EventHandler(LinkerMarkerWithMainWindowClick));
            item.Checked = sliceMan.LinkMarkerWithMainWindow;

            menu.Items.Add(item);
            menu.Items.Add(new ToolStripSeparator());

            MarkerSettings settings = slaveManager.View.GetMarkerSettings();

            SliceManager sliceManager = slaveManager as SliceManager;
            if (sliceManager == null)
                return;
            SlaveGeneralSettings setting = sliceManager.GeneralSettings;
            SliceSlaveGeneralSettings sliceGenSettings = setting as SliceSlaveGeneralSettings;
            if (sliceGenSettings == null)
                return;

            List<MarkerDefinition> list = settings.AllMarkerDefinitions;
            if (list.Count > 0)
            {
                // The stored MarkerId selects a definition, but an empty MarkerId overrides the
                // lookup and selects the interactive marker definition, so with no stored choice
                // the interactive marker is the one checked.
                MarkerDefinition selectedMarkerDefinition = list.Find(delegate(MarkerDefinition m) { return m.Id == sliceGenSettings.MarkerId; });
                if (sliceGenSettings.MarkerId == Guid.Empty)
                {
                    selectedMarkerDefinition = settings.InteractiveMarkerDefinition;
                }
                // When the stored id matches no definition, the slice, harmonic and mode submenus
                // are all left out.
                if (selectedMarkerDefinition == null)
                    return;
                List<MarkerDefinition> localMarkers = new List<MarkerDefinition>();
                List<MarkerDefinition> inspectraMarkers = new List<MarkerDefinition>();
                List<MarkerDefinition> nonLinkedInspectraMarkers = new List<MarkerDefinition>();
                MarkerDefinition interactiveMarkerDefinition = null;
                MarkerDefinition trackingMarkerDefinition = null;
                MarkerDefinition trackingFundamentalMarkerDefinition = null;
                // Each definition lands in exactly one bucket, tested in this order: linked and
                // non-linked inspectra markers both go to inspectraMarkers, then the interactive,
                // tracking and tracking fundamental definitions by reference, and everything else
                // to localMarkers.
                foreach (MarkerDefinition m in list)
                {
                    if (m.IsLinkedInspectraMarker())
                        inspectraMarkers.Add(m);
                    else if (m.IsNonLinkedInspectraMarker())
                        inspectraMarkers.Add(m);
                    else if (settings.InteractiveMarkerDefinition == m)
                        interactiveMarkerDefinition = m;
                    else if (settings.TrackingMarkerDefinition == m)
                        trackingMarkerDefinition = m;
                    else if (settings.TrackingFundamentalMarkerDefinition == m)
                        trackingFundamentalMarkerDefinition = m;
                    else
                        localMarkers.Add(m);
                }

                // Drop-down order is interactive, separator, tracking and tracking fundamental,
                // separator, then local and inspectra markers under their own names. The
                // separators are added even when the items around them are absent.
                List<ToolStripItem> dropDownItems = new List<ToolStripItem>();
                if (interactiveMarkerDefinition != null)
                    AddMarkerItem(dropDownItems, Properties.Resources.InteractiveMarker, interactiveMarkerDefinition, selectedMarkerDefinition);
                dropDownItems.Add(new ToolStripSeparator());
                if (trackingMarkerDefinition != null)
                    AddMarkerItem(dropDownItems, Properties.Resources.TrackingMarker, trackingMarkerDefinition, selectedMarkerDefinition);
                if (trackingFundamentalMarkerDefinition != null)
                    AddMarkerItem(dropDownItems, Properties.Resources.TrackingFundamental, trackingFundamentalMarkerDefinition, selectedMarkerDefinition);
                dropDownItems.Add(new ToolStripSeparator());
                AddMarkerItems(dropDownItems, localMarkers, selectedMarkerDefinition);
                AddMarkerItems(dropDownItems, inspectraMarkers, selectedMarkerDefinition);
                AddMarkerItems(dropDownItems, nonLinkedInspectraMarkers, selectedMarkerDefinition);


                ToolStripMenuItem slice = new ToolStripMenuItem(Properties.Resources.SliceMarker);
                slice.DropDownItems.AddRange(dropDownItems.ToArray());

                menu.Items.Add(slice);
                // Clearing only empties the scratch list; the items already added to the slice
                // drop-down stay there, so the list can be reused for the next submenu.
                dropDownItems.Clear();

                int markHarm = sliceGenSettings.MarkerHarmonic;
                // Harmonic choices come from the selected marker definition, so they depend on
                // which marker is selected, and the stored MarkerHarmonic decides which one is
                // checked.
                AddMarkerHarmonicItems(dropDownItems, selectedMarkerDefinition, markHarm);

                ToolStripMenuItem harmonic = new ToolStripMenuItem(Properties.Resources.SliceHarmonic);
                harmonic.DropDownItems.AddRange(dropDownItems.ToArray());
                menu.Items.Add(harmonic);

                ToolStripMenuItem markerSlice = new ToolStripMenuItem(Properties.Resources.SliceMode);

                dropDownItems.Clear();
                // Both mode items start unchecked and are then checked by index from SliceMode:
                // index 0 is Spectrum, index 1 is Marker.
                dropDownItems.Add(new ToolStripMenuItem(Properties.Resources.Spectrum, null, new EventHandler(ModeSpectrumClicked)));
                dropDownItems.Add(new ToolStripMenuItem(Properties.Resources.Marker, null, new EventHandler(ModeMarkerClicked)));

                ((dropDownItems[0] as ToolStripMenuItem)).Checked = sliceGenSettings.SliceMode == SliceMode.Spectrum;
                ((dropDownItems[1] as ToolStripMenuItem)).Checked = sliceGenSettings.SliceMode == SliceMode.Marker;

                markerSlice.DropDownItems.AddRange(dropDownItems.ToArray());

                menu.Items.Add(markerSlice);
                menu.Items.Add(new ToolStripSeparator());
            }
        }

        /// <summary>
        /// Creates one item per harmonic of the definition, labelled by
        /// SliceManager.GetHarmonicDescription, with the int in Tag for HarmonicItemClicked to read
        /// back. If no harmonic equals the current one, no item is checked.
        /// </summary>
        private void AddMarkerHarmonicItems(List<ToolStripItem> dropDownItems, MarkerDefinition markerDefinition, int markerHarmonicUsed)
        {
            List<int> list;
            list = markerDefinition.GetHarmonics();
            foreach (int h in list)
            {
                ToolStripMenuItem item = new ToolStripMenuItem(SliceManager.GetHarmonicDescription(h), null, new EventHandler(HarmonicItemClicked));
                item.Checked = h == markerHarmonicUsed;
                item.Tag = h;
                dropDownItems.Add(item);
            }
        }

        /// <summary>
        /// Markers without a name get the generic nameless label. The check compares by reference
        /// with the selected definition, and Tag holds the definition for MarkerItemClicked.
        /// </summary>
        private void AddMarkerItems(List<ToolStripItem> dropDownItems, List<MarkerDefinition> markers, MarkerDefinition checkedMarkerDefinition)
        {
            foreach (MarkerDefinition md in markers)
            {
                ToolStripMenuItem item = new ToolStripMenuItem((string.IsNullOrEmpty(md.Name) ? Properties.Resources.NamelessMarker : md.Name), null, new EventHandler(MarkerItemClicked));
                dropDownItems.Add(item);
                item.Checked = (md == checkedMarkerDefinition);
                item.Tag = md;
            }
        }

        /// <summary>
        /// Does the same as AddMarkerItems for a single definition, but uses a caller-supplied
        /// label instead of the marker's name.
        /// </summary>
        private void AddMarkerItem(List<ToolStripItem> dropDownItems, string name, MarkerDefinition md, MarkerDefinition checkedMarkerDefinition)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(name, null, new EventHandler(MarkerItemClicked));
            dropDownItems.Add(item);
            item.Checked = (md == checkedMarkerDefinition);
            item.Tag = md;
        }

        /// <summary>
        /// Edits a settings snapshot from CreateSettings rather than the live settings.
        /// ApplyPropertiesSettings fills the actions that PerformActions then runs. Clicking the
        /// mode that is already active does nothing.
        /// </summary>
        void ModeSpectrumClicked(object sender, EventArgs e)
        {
            SlaveGraphManagerSettings managerSetting = slaveManager.CreateSettings() as SlaveGraphManagerSettings;
            SliceSlaveGeneralSettings sliceGenSettings = managerSetting.generalSettings as SliceSlaveGeneralSettings;
            if (sliceGenSettings.SliceMode != SliceMode.Spectrum)
            {
                sliceGenSettings.SliceMode = SliceMode.Spectrum;
                SettingsActions actions = new SettingsActions(false, false);
                slaveManager.ApplyPropertiesSettings(managerSetting, actions);
                slaveManager.PerformActions(actions);
            }
        }

        /// <summary>
        /// Counterpart of ModeSpectrumClicked for SliceMode.Marker.
        /// </summary>
        void ModeMarkerClicked(object sender, EventArgs e)
        {
            SlaveGraphManagerSettings managerSetting = slaveManager.CreateSettings() as SlaveGraphManagerSettings;
            SliceSlaveGeneralSettings sliceGenSettings = managerSetting.generalSettings as SliceSlaveGeneralSettings;
            if (sliceGenSettings.SliceMode != SliceMode.Marker)
            {
                sliceGenSettings.SliceMode = SliceMode.Marker;
                SettingsActions actions = new SettingsActions(false, false);
                slaveManager.ApplyPropertiesSettings(managerSetting, actions);
                slaveManager.PerformActions(actions);
            }
        }

        void HarmonicItemClicked(object sender, EventArgs e)
        {
            SliceManager man = slaveManager as SliceManager;
            if (man == null)
                return;
            if (!(man.GeneralSettings is SliceSlaveGeneralSettings))
                return;

            int oldHarmonic;
            // The -1 is never applied, because a Tag that isn't an int returns before the settings
            // are touched.
            int newHarmonic = -1;

            object tag = (sender as ToolStripMenuItem).Tag;
            if (tag is int)
            {
                newHarmonic = (int)tag;
            }
            else
                return;

            SlaveGraphManagerSettings managerSetting = man.CreateSettings() as SlaveGraphManagerSettings;
            SliceSlaveGeneralSettings sliceGenSettings = managerSetting.generalSettings as SliceSlaveGeneralSettings;
            oldHarmonic = sliceGenSettings.MarkerHarmonic;
            // Settings are applied only when the harmonic differs, so clicking the already checked
            // harmonic does nothing.
            if (oldHarmonic != newHarmonic)
            {
                sliceGenSettings.MarkerHarmonic = newHarmonic;
                SettingsActions actions = new SettingsActions(false, false);
                man.ApplyPropertiesSettings(managerSetting, actions);
                man.PerformActions(actions);
            }
        }

        void MarkerItemClicked(object sender, EventArgs e)
        {
            SliceManager man = slaveManager as SliceManager;
            if (man == null)
                return;
            if (!(man.GeneralSettings is SliceSlaveGeneralSettings))
                return;

            MarkerDefinition md = (sender as ToolStripMenuItem).Tag as MarkerDefinition;
            if (md != null)
            {
                SlaveGraphManagerSettings managerSetting = man.CreateSettings() as SlaveGraphManagerSettings;
                SliceSlaveGeneralSettings sliceGenSettings = managerSetting.generalSettings as SliceSlaveGeneralSettings;
                // The interactive marker is checked through the empty-id fallback, so choosing it
                // while MarkerId is Guid.Empty still stores its real Id, because the empty Guid
                // differs from md.Id.
                if (sliceGenSettings.MarkerId != md.Id)
                {
                    sliceGenSettings.MarkerId = md.Id;
                    SettingsActions actions = new SettingsActions(false, false);
                    man.ApplyPropertiesSettings(managerSetting, actions);
                    man.PerformActions(actions);
                }
            }

        }

        void ShowMarkerClick(object sender, EventArgs e)
        {
            SliceSlaveMarkerManager sliceMan = (slaveManager.MarkerManager as SliceSlaveMarkerManager);
            // Only when a hidden marker that is linked to the main window is about to be shown is
            // its tick checked against the range of visible records.
            if ( !slaveManager.MarkerManager.Enabled && sliceMan.LinkMarkerWithMainWindow) //we just want to enable/actually see it again. Let's check it's not out of range
            {
                int tick = (int)sliceMan.GetInteractiveMarkerTickValue(0);
                int planeCount = slaveManager.View.GetPlaneCountSetting();
                int globalMin, globalMax;
                // With the oldest plane in front, the visible ticks run from 1 up to the number of
                // non-hidden records. Otherwise they are the last ones, ending at planeCount.
                // Example: planeCount 100 with 30 visible records gives 71 to 100.
                if( slaveManager.View.Manager.LayoutManager.OldestPlaneInFront )
                {
                    globalMin = 1;
                    globalMax = slaveManager.View.GetNumberOfNotHiddenRecords();
                }
                else
                {
                    globalMin = planeCount - slaveManager.View.GetNumberOfNotHiddenRecords()+1;
                    globalMax = planeCount;
                }
                if( tick < globalMin || tick > globalMax ) //then we need to reset it to the middle
                {
                    // An out-of-range tick moves to the midpoint, for example (71 + 100) / 2 = 85
                    // with integer division.
                    int tickToSet = (globalMin + globalMax ) / 2;
                    sliceMan.MoveInteractiveMarker(0, tickToSet, false);
                }
            }

            // The toggle comes after any repositioning, so a re-shown marker is already inside the
            // visible range when it appears. The toolbar is then refreshed to match.
            slaveManager.MarkerManager.Enabled = !slaveManager.MarkerManager.Enabled;
            slaveManager.View.UpdateToolbarDependingOnSelection();
        }
        /// <summary>
        /// Flips whether the slice marker follows the main window's marker and refreshes the
        /// toolbar; it does not move the marker.
        /// </summary>
        void LinkerMarkerWithMainWindowClick(object sender, EventArgs e)
        {
            SliceSlaveMarkerManager sliceMan = (slaveManager.MarkerManager as SliceSlaveMarkerManager);
            sliceMan.LinkMarkerWithMainWindow = !sliceMan.LinkMarkerWithMainWindow;
            slaveManager.View.UpdateToolbarDependingOnSelection();
        }

        #endregion
    } //EOF SliceSlaveChart
}
