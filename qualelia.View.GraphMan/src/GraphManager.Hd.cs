using qualelia.Client.View;

namespace qualelia.View.GraphMan
{
    public partial class GraphManager
    {
        /// <summary>The provider id of the HD trend graph's data.</summary>
        internal const int HdProviderId = -2;

        /// <summary>
        /// Pixel values that stand for the first or the last data position instead of a pixel.
        /// </summary>
        public enum PixelPos
        {
            First = int.MinValue,
            Last = int.MaxValue
        }

        /// <summary>
        /// A graph manager of HD data; graphType undefined leaves the graph type to the first
        /// channel added.
        /// </summary>
        protected GraphManager(bool bPlrMode, GraphType graphType, IViewHost3 viewHost)
            : this(bPlrMode, false, HdProviderId, viewHost)
        {
        }
    }
}
