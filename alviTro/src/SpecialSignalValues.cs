using qualelia;

namespace cytaRio.Shared
{
    /// <summary>
    /// Reserved signal ids that stand for "no signal", "always", a default value, a placeholder
    /// or a static value instead of a real channel. They lie beside SignalId.Unassigned, outside
    /// the ids of real modules.
    /// </summary>
    public static class SpecialSignalValues
    {
        public static readonly SignalId UnassignedId = SignalId.Unassigned;
        public static readonly SignalId AlwaysId = new SignalId(65534, 259544, true);
        public static readonly SignalId DefaultValueId = new SignalId(65534, 259545, false);
        public static readonly SignalId PlaceholderValueId = new SignalId(65534, 259546, false);
        public static readonly SignalId StaticValueId = new SignalId(65534, 259547, false);

        public static readonly string UnassignedIdString = UnassignedId.IdString;
        public static readonly string DefaultValueIdString = DefaultValueId.IdString;

        /// <summary>True for the id string of one of the reserved ids above.</summary>
        public static bool IsSpecialSignalId(string id)
        {
            return id == UnassignedIdString || id == AlwaysId.IdString || id == DefaultValueIdString
                || id == PlaceholderValueId.IdString || id == StaticValueId.IdString;
        }
    }
}
