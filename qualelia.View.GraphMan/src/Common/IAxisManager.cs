using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.GraphMan.Common
{
    /// <summary>
    /// Interface for drag/drop objects
    /// </summary>
    public interface IDragDropObject
    {
        /// <summary>
        /// On drop drag/drop objects 
        /// </summary>
        /// <param name="dropOver">object dropped over</param>
        /// <param name="position">position</param>
        /// <param name="dropPoint">position of drop</param>
        void OnDrop(object dropOver, int position, Point dropPoint);
    }

    /// <summary>
    /// Lets a component take mouse-wheel events forwarded by the graph control.
    /// </summary>
    public interface IMouseWheelHandler
    {
        /// <summary>
        /// e.Delta gives the direction and amount of the scroll.
        /// </summary>
        void HandleMouseWheel(MouseEventArgs e);
    }
}
