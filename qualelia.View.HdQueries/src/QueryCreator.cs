/*
 * Maps a QueryType to a new empty query object, single or multi, for the two supported types. Any
 * other type yields null, so callers must handle a null result.
 */
using qualelia.HD.Common;

namespace qualelia.View.HdQueries
{
    public static class QueryCreator
    {
        public static IHdQuery CreateQuery(QueryType queryType)
        {
            switch (queryType)
            {
                case QueryType.Event:
                    return new EventQuery();
                case QueryType.TimePeriod:
                    // A time-period single query is the plain HdQuery class, not a specialised
                    // one.
                    return new HdQuery();
            }
            return null;
        }

        public static IMultiHdQuery CreateMultiQuery(QueryType queryType, string name, string group)
        {
            switch (queryType)
            {
                case QueryType.Event:
                    return new MultiEventQuery(name, group);
                case QueryType.TimePeriod:
                    // Time-period multi queries are created as TimePeriod queries.
                    return new MultiHdQuery(name, group, HdQueryType.TimePeriod);
            }
            return null;
        }
    }
}
