/*
 * Persists the unit table's layout and display options in one IProfiler section: per-band width,
 * visibility and position, plus flags for test columns and grouping. Band settings are stored as a
 * multi-string list whose first entry is a format version and each later entry one band encoded as
 * name, width and index separated by ';'. LoadFromRegistry and SaveToRegistry are the entry
 * points, and a band's visibility travels in the sign of its width rather than as its own field.
 */
using cytaRio.Shared.Units;
using qualelia.Utilities.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace cytaRio.QuadaRo.Units
{
    internal class UnitTableSettings
    {
        /// <summary>
        /// Written as the first entry of the band list; on load, a list whose first entry differs
        /// is ignored entirely, so changing this value discards stored band layouts.
        /// </summary>
        const string version = "1";
        const string registrySection = "UnitSystem";

        public UnitTableSettings()
        {
            BandSettings = new List<BandSetting>();
            ShowTestColumns = false;
            UseGrouping = false;
        }

        public List<BandSetting> BandSettings { get; set; }

        public bool ShowTestColumns { get; set; }
        public bool UseGrouping { get; set; }


        /// <summary>
        /// A null profiler leaves all settings unchanged. The two flags fall back to their current
        /// values when nothing is stored, and loaded bands are appended to BandSettings without
        /// clearing it first, so loading twice duplicates entries.
        /// </summary>
        public void LoadFromRegistry(IProfiler profiler)
        {
            if (profiler == null)
                return;

            LoadBandSettings(profiler);

            ShowTestColumns = profiler.ReadProfileBool(registrySection, "ShowTestColumns", ShowTestColumns);
            UseGrouping = profiler.ReadProfileBool(registrySection, "UseGrouping", UseGrouping);
        }

        private void LoadBandSettings(IProfiler profiler)
        {
            var bandSettingsValues = profiler.ReadProfileMultiString(registrySection, "UnitTableBandSettings");

            if (bandSettingsValues is null || bandSettingsValues.Length == 0)
                return;
            // An empty list or a different version leaves BandSettings as it was.
            if (bandSettingsValues[0] != version)
                return;

            for(int i=1;i< bandSettingsValues.Length;i++)
            {
                // Entries that cannot be parsed come back null and are skipped, so one bad entry
                // does not drop the others.
                var bandSetting = BandSetting.LoadFromString(bandSettingsValues[i]);
                if (bandSetting != null)
                    BandSettings.Add(bandSetting);
            }
        }

        public void SaveToRegistry(IProfiler profiler)
        {
            if (profiler == null)
                return;

            SaveBandSettings(profiler);

            profiler.WriteProfileBool(registrySection, "ShowTestColumns", ShowTestColumns);
            profiler.WriteProfileBool(registrySection, "UseGrouping", UseGrouping);
        }

        private void SaveBandSettings(IProfiler profiler)
        {
            // The version entry is always written, even with no bands, so an empty BandSettings
            // saves as a one-element array.
            var bandSettingsValues = new List<string>();
            bandSettingsValues.Add(version);
            foreach (var bandSetting in BandSettings)
            {
                bandSettingsValues.Add(bandSetting.SaveToString());
            }
            profiler.WriteProfileMultiString(registrySection, "UnitTableBandSettings", bandSettingsValues.ToArray());
        }
    }

    public class BandSetting
    {
        /// <summary>
        /// Defaults to a hidden band of width 100 with no position, because the negative width
        /// marks it invisible.
        /// </summary>
        public BandSetting() : this(string.Empty, -100, -1) { }

        public BandSetting(string name, float relativeWidth, int visibleIndex)
        {
            Name = name;
            RelativeWidth = relativeWidth;
            VisibleIndex = visibleIndex;
        }

        public string Name { get; set; }
        public float RelativeWidth { get; set; }
        public int VisibleIndex { get; set; }

        /// <summary>
        /// Visibility is the sign of RelativeWidth: setting it flips the sign and keeps the
        /// magnitude, so -100 becomes 100 when set to true. A width of 0 counts as hidden and stays
        /// 0 when made visible, so such a band never reports Visible.
        /// </summary>
        public bool Visible
        {
            get => RelativeWidth > 0;
            set
            {
                if(value)
                {
                    if (RelativeWidth < 0)
                        RelativeWidth *= -1;
                }
                else if (RelativeWidth > 0)
                    RelativeWidth *= -1;
            }
        }

        public string SaveToString()
        {
            var sb = new StringBuilder();

            sb.Append(Name);
            sb.Append(';');
            // Invariant culture keeps the stored width independent of the user's locale and
            // matches the invariant parse in LoadFromString.
            sb.Append(RelativeWidth.ToString(CultureInfo.InvariantCulture));
            sb.Append(';');
            sb.Append(VisibleIndex);

            return sb.ToString();
        }

        static public BandSetting LoadFromString(string settings)
        {
            if (string.IsNullOrEmpty(settings))
                return null;

            // A name containing ';' splits into more than three parts and the whole entry is
            // rejected. Fields that fail to parse keep the defaults, so the entry "Main;x;2"
            // yields width -100 and index 2, a hidden band.
            var pa = settings.Split(new char[] { ';' });

            if (pa.Length != 3)
                return null;

            var bandSetting = new BandSetting();

            bandSetting.Name = pa[0];
            if (float.TryParse(pa[1], NumberStyles.Any, CultureInfo.InvariantCulture, out float relWidth))
                bandSetting.RelativeWidth = relWidth;
            if (int.TryParse(pa[2], out int visIndex))
                bandSetting.VisibleIndex = visIndex;

            return bandSetting;
        }
    }
}
