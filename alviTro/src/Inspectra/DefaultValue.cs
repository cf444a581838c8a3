/*
 * Decides whether a placeholder's declared value type admits a concrete value type, and maps
 * placeholder value types to the type a default value can hold. In the checker, the Any_ variants
 * accept every type. In the converter, each Any_ variant maps to the type named in it. Both
 * switches treat any unlisted enum value as Text.
 */
using qualelia.Utility;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// This class contains the helpers for validating placeholder value types
    /// </summary>
    public static class PlaceholderValueTypeChecker
    {
        /// <summary>
        /// Any_ settings accept every type; Text and any unlisted setting accept only Text.
        /// </summary>
        public static bool Allows(PlaceholderValueType settings, StaticValueType currentType)
        {
            switch (settings)
            {
                case PlaceholderValueType.Any_DefaultValueNumeric:
                case PlaceholderValueType.Any_DefaultValueDigital:
                case PlaceholderValueType.Any_DefaultValueText:
                    return true;
                case PlaceholderValueType.Digital:
                    return currentType == StaticValueType.Digital;
                case PlaceholderValueType.Numeric:
                    return currentType == StaticValueType.Numeric;
                case PlaceholderValueType.Text:
                default:
                    return currentType == StaticValueType.Text;
            }
        }

        /// <summary>
        /// Non-analog always means Digital, whatever bText is; analog means Text when bText is set
        /// and Numeric otherwise. Example: bAnalog true and bText false give Numeric, so a Digital
        /// setting returns false.
        /// </summary>
        public static bool Allows(PlaceholderValueType settings, bool bAnalog, bool bText)
        {
            StaticValueType svt;
            if (bAnalog)
                svt = bText ? StaticValueType.Text : StaticValueType.Numeric;
            else
                svt = StaticValueType.Digital;
            return Allows(settings, svt);
        }
    }

    public static class ValueTypeConverter
    {
        /// <summary>
        /// Any_DefaultValueText is not listed and reaches the default branch, which gives Text.
        /// </summary>
        public static StaticValueType GetStaticValueType(PlaceholderValueType t)
        {
            switch (t)
            {
                case PlaceholderValueType.Numeric:
                case PlaceholderValueType.Any_DefaultValueNumeric:
                    return StaticValueType.Numeric;
                case PlaceholderValueType.Digital:
                case PlaceholderValueType.Any_DefaultValueDigital:
                    return StaticValueType.Digital;
                default:
                    return StaticValueType.Text;
            }
        }
    }
}
