/*
 * Adapts two delegates into a Filter: Matches forwards the event to the match function and Accepts
 * forwards it to the accept function, both supplied at construction, so callers can build filters
 * from lambdas.
 */
using System;

namespace qualelia.Logging.Abstractions
{
    public class FuncFilter : Filter
    {
        private readonly Func<Event, bool> _match;
        private readonly Func<Event, bool> _accept;

        public FuncFilter(Func<Event, bool> match, Func<Event, bool> accept)
        {
            _match = match;
            _accept = accept;
        }

        public override bool Accepts(Event _event)
        {
            return _accept(_event);
        }

        protected override bool Matches(Event _event)
        {
            return _match(_event);
        }
    }
}
