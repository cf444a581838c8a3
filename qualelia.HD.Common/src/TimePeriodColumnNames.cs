/*
 * Defines the column names used in time-period tables, each beginning with an underscore, and maps
 * a column name to a localized display label from the project's resources. Start ticks and start
 * time share one label, as do end ticks and end time.
 */
using System.Globalization;

namespace qualelia.HD.Common
{
    public static class TimePeriodColumnNames
    {
        public const string Id = "_Id";
        public const string StartTime = "_StartTime";
        public const string EndTime = "_EndTime";
        public const string StartTicks = "_StartTicks";
        public const string EndTicks = "_EndTicks";
        public const string StartTrigger = "_StartTrigger";
        public const string StopTrigger = "_StopTrigger";
        public const string Comment = "_Comment";
        public const string MetaId = "_MetaIdVersion";
        public const string Name = "_Name";
        public const string AutoClosed = "_AutoClosed";
        public const string DataMissing = "_DataMissing";


        public static string GetDisplayName(string columnName, string locale = "")
        {
            // Defaults to the resource class's culture. An empty locale, or one that CultureInfo
            // cannot find, leaves that default in place, because the not-found exception is
            // swallowed.
            var culture = Properties.Resources.Culture;
            try
            {
                if (!string.IsNullOrEmpty(locale))
                {
                    culture = CultureInfo.GetCultureInfo(locale);
                }
            }
            catch (CultureNotFoundException)
            {}

            // Matching is exact and case-sensitive against the constants, so any other name,
            // including one without the leading underscore, returns an empty string. For example,
            // "_EndTicks" and "_EndTime" both return the EndTime resource.
            switch (columnName)
            {
                case Id:
                    return Properties.Resources.ResourceManager.GetString("Id", culture);
                case StartTicks:
                case StartTime:
                    return Properties.Resources.ResourceManager.GetString("StartTime", culture);
                case EndTicks:
                case EndTime:
                    return Properties.Resources.ResourceManager.GetString("EndTime", culture);
                case StartTrigger:
                    return Properties.Resources.ResourceManager.GetString("StartTrigger", culture);
                case StopTrigger:
                    return Properties.Resources.ResourceManager.GetString("StopTrigger", culture);
                case Comment:
                    return Properties.Resources.ResourceManager.GetString("Comment", culture);
                case MetaId:
                    return Properties.Resources.ResourceManager.GetString("MetaId", culture);
                case Name:
                    return Properties.Resources.ResourceManager.GetString("Name", culture);
                case AutoClosed:
                    return Properties.Resources.ResourceManager.GetString("AutoClosed", culture);
                case DataMissing:
                    return Properties.Resources.ResourceManager.GetString("DataMissing", culture);
                default:
                    return "";
            }
        }
    }
}
