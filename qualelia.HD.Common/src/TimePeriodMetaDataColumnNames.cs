/*
 * Holds one column-name constant, which is copied into callers when they compile.
 */
namespace qualelia.HD.Common
{
    public static class TimePeriodMetaDataColumnNames
    {
        public const string UnitId = "_UnitId";
    }
}
