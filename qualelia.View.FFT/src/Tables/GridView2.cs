/*
 * Subclasses the XtraGrid GridView without adding behavior; TimeTableControl's designer code
 * creates it as the grid's main view.
 */
using System.Windows.Forms;

using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Scrolling;


namespace qualelia.View.FFT.Tables
{
    public class GridView2 : DevExpress.XtraGrid.Views.Grid.GridView
    {
        public GridView2() : base() { }

    }
}
