/*
 * Carries the previous and the new source name when a QueryEdit server or local source name is
 * set.
 */
using System;

namespace qualelia.View.HdQueries
{
    public class QueryNodeSourceChangedEventArgs : EventArgs
    {
        public QueryNodeSourceChangedEventArgs(string oldValue, string newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string OldValue { get; set; }
        public string NewValue { get; set; }
    }
}
