/*
 * Holds the settings for each base axis of an orbit view in order, with a registry default of a
 * single axis and an order-sensitive comparison that ApplySettings uses to skip needless rebuilds.
 */
using System.Collections.Generic;

namespace qualelia.View.Orbit
{
    internal class AbSettings : RegistrySettings
    {
        public List<AxisBaseSettings> AxisSettingsList;

        public AbSettings(OrbitView.ViewMode mode)
            : base(mode)
        {
            AxisSettingsList = new List<AxisBaseSettings>();
        }

        /// <summary>
        /// Reads nothing here; it only returns settings for one default axis.
        /// </summary>
        public static AbSettings LoadFromRegistry(OrbitView.ViewMode mode)
        {
            var settings = new AbSettings(mode);

            settings.AxisSettingsList.Add(new AxisBaseSettings(1, mode, true));

            return settings;
        }

        /// <summary>
        /// Both lists must have the same length, and their entries are compared pairwise by index,
        /// so the same axes in a different order count as different.
        /// </summary>
        public bool EqualsNotOverride(AbSettings other)
        {
            if (AxisSettingsList.Count != other.AxisSettingsList.Count)
                return false;

            for (int i = 0; i < AxisSettingsList.Count; i++)
                if (AxisSettingsList[i].EqualsNotOverride(other.AxisSettingsList[i]) == false)
                    return false;
            return true;
        }
    }
}
