/*
 * Maps each UnitCategory value to its display text from the project's generated resource class, so
 * the text follows the localization the resources supply.
 */
namespace cytaRio.Shared.Units
{
    public static class UnitCategoryExtensions
    {
        public static string GetLocalizableText(this UnitCategory value)
        {
            // Each listed member reads the resource string with the same suffix. A newly added
            // category needs both a case here and a resource entry, or it falls through to the
            // default.
            switch (value)
            {
                case UnitCategory.None:
                    return cytaRio.Shared.Properties.Resources.UnitCategory_None;
                case UnitCategory.General:
                    return cytaRio.Shared.Properties.Resources.UnitCategory_General;
                case UnitCategory.Length:
                    return cytaRio.Shared.Properties.Resources.UnitCategory_Length;
                case UnitCategory.Area:
                    return cytaRio.Shared.Properties.Resources.UnitCategory_Area;
                case UnitCategory.Volume:
                    return cytaRio.Shared.Properties.Resources.UnitCategory_Volume;
                case UnitCategory.Velocity:
                    return cytaRio.Shared.Properties.Resources.UnitCategory_Velocity;
                case UnitCategory.Acceleration:
                    return cytaRio.Shared.Properties.Resources.UnitCategory_Acceleration;
                case UnitCategory.Weight:
                    return cytaRio.Shared.Properties.Resources.UnitCategory_Weight;
                case UnitCategory.Force:
                    return cytaRio.Shared.Properties.Resources.UnitCategory_Force;
                case UnitCategory.Pressure:
                    return cytaRio.Shared.Properties.Resources.UnitCategory_Pressure;
                case UnitCategory.Energy:
                    return cytaRio.Shared.Properties.Resources.UnitCategory_Energy;
                case UnitCategory.Power:
                    return cytaRio.Shared.Properties.Resources.UnitCategory_Power;
                case UnitCategory.FlowRate:
                    return cytaRio.Shared.Properties.Resources.UnitCategory_FlowRate;
                case UnitCategory.Temperature:
                    return cytaRio.Shared.Properties.Resources.UnitCategory_Temperature;
                case UnitCategory.Electrical:
                    return cytaRio.Shared.Properties.Resources.UnitCategory_Electrical;
                case UnitCategory.Time:
                    return cytaRio.Shared.Properties.Resources.UnitCategory_Time;
                // Values with no case, such as a number cast to UnitCategory that names no member,
                // get an empty string rather than an exception.
                default:
                    return string.Empty;
            }
        }
    }
}
