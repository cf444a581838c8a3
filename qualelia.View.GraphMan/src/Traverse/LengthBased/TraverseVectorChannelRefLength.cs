using System.Collections.Generic;
using qualelia.Client.View;
using qualelia.View.GraphMan.Traverse.TimeBased;

namespace qualelia.View.GraphMan.Traverse.LengthBased
{
    /// <summary>
    /// A traversing vector on a PLR length axis. Its zones fill over time as those of
    /// TraverseVectorChannelRefTime; the length axis places the zone data by length. Its ids
    /// carry their own prefix, so a saved layout keeps the axis kind.
    /// </summary>
    internal class TraverseVectorChannelRefLength : TraverseVectorChannelRefTime
    {
        public new const string IdPrefix = "{traverseLength}";

        public TraverseVectorChannelRefLength(string id, IViewHost3 viewHost) : base(id, viewHost)
        {
        }

        public static new string CreateCompatibleId(string id)
        {
            return IsCompatibleId(id) ? id : IdPrefix + id;
        }

        public static new bool IsCompatibleId(string id)
        {
            return id.StartsWith(IdPrefix);
        }

        public static new string NormalizeId(string id)
        {
            return IsCompatibleId(id) ? id.Substring(IdPrefix.Length) : id;
        }

        /// <summary>
        /// Channels cached together with this one on the length axis; the zones are computed
        /// here, so there are none.
        /// </summary>
        public List<ChannelRef> GetAdditionalChannels()
        {
            return new List<ChannelRef>();
        }

        public override ChannelRef Clone()
        {
            var clone = new TraverseVectorChannelRefLength(Id, host);
            clone.ApplyConfiguration(Config.Clone());
            return clone;
        }
    }
}
