/*
 * Carries settings snapshots between a slave manager and its properties form. The base holds
 * general and resource settings, the graph variant adds layout, marker, zone, table and other
 * parts, and the configuration-display variant adds its own part.
 */
#region Using Directives

using System.Collections.Generic;

#endregion


namespace qualelia.View.FFT
{
    public class SlaveManagerSettingsBase
    {
        public SlaveGeneralSettings generalSettings;
        public ResourceSettings resourceSettings;
    }

    public class SlaveGraphManagerSettings : SlaveManagerSettingsBase
    {
        public SlaveLayoutSettings layoutSettings;
        public SlaveMarkerSettings markerSettings;
        public ZoneManagerSettings zoneSettings;
        public SlaveAcSettings acSettings;
        public AbSettings abSettings;
        public AdditonalLegendSettings alSettings;
        public readonly List<TableSettings> tableSettingsList = new List<TableSettings>();

        /// <summary>
        /// Persists only the general settings and each table's settings; the other parts are not
        /// written here.
        /// </summary>
        public void SaveToRegistry()
        {
            generalSettings.SaveToRegistry();
            foreach (TableSettings t in tableSettingsList)
            {
                t.SaveToRegistry();
            }
        }

        public SpectrumBandTableSettings BandTableSettings
        {
            get
            {
                // Returns the first table entry of the band type, or null when the list has none.
                return tableSettingsList.Find((TableSettings x) => { return x is SpectrumBandTableSettings; }) as SpectrumBandTableSettings;
            }
        }

        public SpectrumCombinationTableSettings CombinationTableSettings
        {
            get
            {
                return tableSettingsList.Find((TableSettings x) => { return x is SpectrumCombinationTableSettings; }) as SpectrumCombinationTableSettings;
            }
        }
    }

    public class SlaveConfigDisplayManagerSettings : SlaveManagerSettingsBase
    {
        public ConfigDisplaySettings configDisplaySettings;
    }
}
