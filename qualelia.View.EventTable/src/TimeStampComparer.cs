/*
 * Orders event records by their UTC tick count, earliest first, and breaks ties with the record's
 * own CompareTo. When y is null, x sorts after it.
 */
using System;
using System.Collections.Generic;
using qualelia.HD.Common;

namespace qualelia.View.EventTable
{
    class TimeStampComparer : IComparer<EventReaderData>
    {
        public int Compare(EventReaderData x, EventReaderData y)
        {
            if (y == null)
            {
                return 1;
            }
            else
            {
                int retval = x.UtcTicks.CompareTo(y.UtcTicks);

                if (retval != 0)
                {
                    return retval;
                }
                else
                {
                    // Equal ticks fall through here, so two events at the same instant still get a
                    // definite order.
                    return x.CompareTo(y);
                }
            }
        }
    }
}
