using qualelia.Client;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Interface for XAxisCreator to provide getting of our axis.
    /// </summary>
    public interface IXAxisCreator
    {
        /// <summary>
        /// Provide getting of our axis
        /// </summary>
        /// <param name="graphManager">Graphmanager</param>
        /// <param name="bLength">True if length axis should be created. False if time axis should be created</param>
        XAxis CreateAxis(GraphManager graphManager, bool bLength);
    }
}
