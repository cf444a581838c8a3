namespace qualelia.View.TimePeriodsTable.Rules
{
    /// <summary>
    /// Provides extension methods for <see cref="AutoTriggerType"/>
    /// </summary>
    public static class AutoTriggerTypeExtensions
    {
        /// <summary>
        /// Returns a localized text for the given <see cref="AutoTriggerType"/>
        /// </summary>
        /// <param name="value">A <see cref="AutoTriggerType"/></param>
        /// <returns>A localized text representation of the given <see cref="AutoTriggerType"/></returns>
        public static string GetLocalizableText(this AutoTriggerType value)
        {
            // Values outside the four known members, such as a number cast from stored XML, yield
            // an empty string rather than throwing.
            switch(value)
            {
                case AutoTriggerType.None:
                    return Properties.Resources.AutoTriggerType_None;
                case AutoTriggerType.StartTime:
                    return Properties.Resources.AutoTriggerType_StartTime;
                case AutoTriggerType.EndTime:
                    return Properties.Resources.AutoTriggerType_EndTime;
                case AutoTriggerType.StartTimeAndEndTime:
                    return Properties.Resources.AutoTriggerType_StartTimeAndEndTime;
                default:
                    return string.Empty;
            }
        }
    }
}
