namespace qualelia.Logging
{
    /// <summary>
    /// Decides which events a logger writes: Matches selects the events the filter is about,
    /// Accepts gives the decision.
    /// </summary>
    public abstract class Filter
    {
        public abstract bool Accepts(Event _event);

        protected abstract bool Matches(Event _event);
    }
}
