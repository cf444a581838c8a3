/*
 * Declares a two-value sort direction: Ascending is 0, Descending 1.
 */
using System.Windows.Forms;
using qualelia.View.FFT;

namespace qualelia.View.FFT
{
    public enum SortOrder { Ascending, Descending }
}
