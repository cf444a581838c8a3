/*
 * Holds the value-axis settings and per-item settings of an orbit view; by default it has one
 * value axis and no items.
 */
using System.Collections.Generic;

namespace qualelia.View.Orbit
{
    internal class AcSettings : RegistrySettings
    {
        public List<AxisValueSettings> AxisSettingsList;
        public List<IItemSettings> ItemSettingsList;

        public AcSettings(OrbitView.ViewMode mode)
            : base(mode)
        {
            AxisSettingsList = new List<AxisValueSettings>();
            ItemSettingsList = new List<IItemSettings>();
        }

        /// <summary>
        /// Returns one default value axis and an empty item list; nothing is read here.
        /// </summary>
        public static AcSettings LoadFromRegistry(OrbitView.ViewMode mode)
        {

            var settings = new AcSettings(mode);

            settings.AxisSettingsList.Add(new AxisValueSettings(1, true, mode));

            return settings;
        }
    }
}
