/*
 * Declares the column kinds of a marker grid, when the grid is shown, and the callback signature
 * for a marker move.
 */
using DevExpress.XtraEditors.Repository;
using System.Windows.Forms;
using qualelia.Utility;
using qualelia.View.Utility;
using qualelia.Client;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.GraphMan.Common;

namespace qualelia.View.GraphMan
{
    enum MarkerGridColType
    {
        Visible,
        Name,
        X1, X2, DeltaX,
        Y1, Y2, DeltaY,
        T1, T2, DeltaT,
        DyDx,
        Min, Max, Average,
        Comment1, Comment2,
        StdDev,
    };

    public enum MarkerGridVisibility
    {
        Never,
        WhenPaused,
        Always,
        Manual,
        /// <summary>
        /// These aliases share values, since AlwaysOpen equals Always and WhenDataLoaded and
        /// WhenFileOpened both equal WhenPaused, so they cannot be told apart at run time.
        /// </summary>
        AlwaysOpen = Always,
        WhenDataLoaded = WhenPaused,
        WhenFileOpened = WhenPaused
    }

    public delegate void MarkerPositionChanged(Marker marker, int xPixel, long timestamp, double scalePos, bool bInteractive);
}
