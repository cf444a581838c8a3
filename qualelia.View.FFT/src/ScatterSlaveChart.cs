/*
 * Adds two scatter menus to the slave chart's context menu: a Marker submenu listing the marker
 * definitions and a Harmonic submenu listing the selected marker's harmonics. Picking an item
 * takes a copy of the manager's settings, changes the marker id or harmonic on it, and applies it
 * through ApplyPropertiesSettings and then PerformActions. The menus are only added when the
 * manager is a ScatterManager with ScatterSlaveGeneralSettings, at least one marker definition
 * exists, and a used marker can be resolved. Leaving the chart with the mouse refreshes the marker
 * manager's special value labels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace qualelia.View.FFT
{
    class ScatterSlaveChart : SlaveChart
    {
        public ScatterSlaveChart(SlaveGraphManager slaveManager) : base(slaveManager)
        {

        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            (slaveManager.MarkerManager as ScatterSlaveMarkerManager).UpdateSpecialValueLabels();
        }

        protected override bool SureToChangeCursor(Point mouseLocation)
        {
            // Always true, so the cursor change does not depend on the mouse position for this
            // chart.
            return true;
        }

        protected override void AddOtherToContextMenuStrip()
        {
            base.AddOtherToContextMenuStrip();
            var markerManager = slaveManager.MarkerManager;
            var mSettings = slaveManager.View.GetMarkerSettings();

            ScatterManager scatterManager = slaveManager as ScatterManager;
            if (scatterManager == null)
                return;

            var generalSettings = scatterManager.GeneralSettings;
            ScatterSlaveGeneralSettings sliceGenSettings = generalSettings as ScatterSlaveGeneralSettings;
            if (sliceGenSettings == null)
                return;

            var markerDefinitions = mSettings.AllMarkerDefinitions;
            if (markerDefinitions.Count <= 0)
                return;

            // A MarkerId of Guid.Empty selects the interactive marker and overrides any Find
            // result.
            var usedMarker = markerDefinitions.Find(m => m.Id == sliceGenSettings.MarkerId);
            if (sliceGenSettings.MarkerId == Guid.Empty)
                usedMarker = mSettings.InteractiveMarkerDefinition;

            if (usedMarker == null)
                return;

            var markers = new List<MarkerDefinition>();
            var markersLinkedInspectra = new List<MarkerDefinition>();
            var markersNonLinkedInspectra = new List<MarkerDefinition>();
            MarkerDefinition interactiveMarker = null;
            MarkerDefinition trackingMarker = null;
            MarkerDefinition trackingFundMarker = null;

            // Linked and non-linked inspectra markers go to their own groups before the reference
            // checks against the interactive and tracking definitions. A marker that is both
            // inspectra and special is listed only in its inspectra group.
            foreach (var marker in markerDefinitions)
            {
                if (marker.IsLinkedInspectraMarker())
                    markersLinkedInspectra.Add(marker);
                else if (marker.IsNonLinkedInspectraMarker())
                    markersNonLinkedInspectra.Add(marker);
                else
                {
                    if (marker == mSettings.TrackingFundamentalMarkerDefinition)
                        trackingFundMarker = marker;
                    else if (marker == mSettings.TrackingMarkerDefinition)
                        trackingMarker = marker;
                    else if (marker == mSettings.InteractiveMarkerDefinition)
                        interactiveMarker = marker;
                    else
                        markers.Add(marker);
                }
            }

            // Menu order: interactive, separator, tracking, tracking fundamental, separator, then
            // other, linked and non-linked markers. The separators are added even when the items
            // around them are absent.
            List<ToolStripItem> dropDownItems = new List<ToolStripItem>();
            if (interactiveMarker != null)
                AddMarkerItem(dropDownItems, interactiveMarker, Properties.Resources.InteractiveMarker, usedMarker);
            dropDownItems.Add(new ToolStripSeparator());
            if (trackingMarker != null)
                AddMarkerItem(dropDownItems, trackingMarker, Properties.Resources.TrackingMarker, usedMarker);
            if (trackingFundMarker != null)
                AddMarkerItem(dropDownItems, trackingFundMarker, Properties.Resources.TrackingFundamental, usedMarker);

            dropDownItems.Add(new ToolStripSeparator());
            AddMarkerItems(dropDownItems, markers, usedMarker);
            AddMarkerItems(dropDownItems, markersLinkedInspectra, usedMarker);
            AddMarkerItems(dropDownItems, markersNonLinkedInspectra, usedMarker);

            ToolStripMenuItem item1 = new ToolStripMenuItem(Properties.Resources.Marker);
            item1.DropDownItems.AddRange(dropDownItems.ToArray());
            menu.Items.Add(item1);

            // The items were copied into the submenu by ToArray, so the list can be reused for the
            // harmonic items.
            dropDownItems.Clear();

            // The harmonics come only from the marker currently in use, and the one equal to the
            // stored MarkerHarmonic is checked.
            AddMarkerHarmonicItems(dropDownItems, usedMarker, sliceGenSettings.MarkerHarmonic);

            ToolStripMenuItem item2 = new ToolStripMenuItem(Properties.Resources.Harmonic);
            item2.DropDownItems.AddRange(dropDownItems.ToArray());
            menu.Items.Add(item2);
            menu.Items.Add(new ToolStripSeparator());
        }

        private void AddMarkerHarmonicItems(List<ToolStripItem> dropDownItems, MarkerDefinition markerDefinition, int markerHarmonicUsed)
        {
            var harmonics = markerDefinition.GetHarmonics();
            foreach(int harmonic in harmonics)
            {
                var item = new ToolStripMenuItem(SliceManager.GetHarmonicDescription(harmonic), null, HarmonicItemClicked);
                item.Checked = harmonic == markerHarmonicUsed;
                // The boxed int tag is what HarmonicItemClicked unboxes to get the new harmonic.
                item.Tag = harmonic;
                dropDownItems.Add(item);
            }
        }

        private void AddMarkerItem(List<ToolStripItem> dropDownItems, MarkerDefinition md, string name, MarkerDefinition checkedMarkerDefinition)
        {
            var item = new ToolStripMenuItem(name, null, MarkerItemClicked);
            dropDownItems.Add(item);
            item.Checked = md == checkedMarkerDefinition;
            item.Tag = md;
        }

        private void AddMarkerItems(List<ToolStripItem> dropDownItems, List<MarkerDefinition> markers, MarkerDefinition checkedMarkerDefinition)
        {
            foreach (var md in markers)
            {
                var item = new ToolStripMenuItem(String.IsNullOrEmpty(md.Name) ? Properties.Resources.NamelessMarker : md.Name, null, MarkerItemClicked);
                dropDownItems.Add(item);
                item.Checked = md == checkedMarkerDefinition;
                item.Tag = md;
            }
        }

        private void HarmonicItemClicked(Object sender, EventArgs e)
        {
            // The manager and settings types are checked again because the click can happen after
            // they have changed.
            ScatterManager scatterManager = slaveManager as ScatterManager;
            if (scatterManager == null)
                return;

            var generalSettings = scatterManager.GeneralSettings;
            if (!(generalSettings is ScatterSlaveGeneralSettings))
                return;

            ToolStripMenuItem item = sender as ToolStripMenuItem;
            object at = item.Tag;
            int newValue;
            if (at is int)
                newValue = (int)at;
            else
                return;

            // The change is made on a copy from CreateSettings, so the live settings stay
            // untouched until ApplyPropertiesSettings runs.
            SlaveGraphManagerSettings newSettings = scatterManager.CreateSettings() as SlaveGraphManagerSettings;
            var sliceGenSettings = newSettings.generalSettings as ScatterSlaveGeneralSettings;

            // Choosing the already checked harmonic applies nothing.
            if (sliceGenSettings.MarkerHarmonic != newValue)
            {
                sliceGenSettings.MarkerHarmonic = newValue;
                // The same actions object goes to ApplyPropertiesSettings and then to
                // PerformActions.
                SettingsActions actions = new SettingsActions(false, false);
                scatterManager.ApplyPropertiesSettings(newSettings, actions);
                scatterManager.PerformActions(actions);
            }
        }

        private void MarkerItemClicked(Object sender, EventArgs e)
        {
            ScatterManager scatterManager = slaveManager as ScatterManager;
            if (scatterManager == null)
                return;

            var generalSettings = scatterManager.GeneralSettings;
            if (!(generalSettings is ScatterSlaveGeneralSettings))
                return;

            ToolStripMenuItem item = sender as ToolStripMenuItem;
            // A tag that is not a MarkerDefinition does nothing. Choosing the interactive marker
            // stores its real Id rather than Guid.Empty, and both values resolve to it when the
            // menu is built.
            MarkerDefinition md = item.Tag as MarkerDefinition;
            if (md != null)
            {
                SlaveGraphManagerSettings newSettings = scatterManager.CreateSettings() as SlaveGraphManagerSettings;
                var sliceGenSettings = newSettings.generalSettings as ScatterSlaveGeneralSettings;
                // Choosing the marker already in use applies nothing.
                if (sliceGenSettings.MarkerId != md.Id)
                {
                    sliceGenSettings.MarkerId = md.Id;
                    SettingsActions actions = new SettingsActions(false, false);
                    scatterManager.ApplyPropertiesSettings(newSettings, actions);
                    scatterManager.PerformActions(actions);
                }
            }
        }
    }
}
