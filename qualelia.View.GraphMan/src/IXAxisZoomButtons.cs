using System.Windows.Forms;
using DevExpress.XtraGrid;

using qualelia.Client;
using qualelia.Client.Data;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// Interface for XAxisZoomButtons 
    /// </summary>
    public interface IXAxisZoomButtons
    {
        /// <summary>
        /// Enter key pressed
        /// </summary>
        void EnterKeyPressed();
    }
}
