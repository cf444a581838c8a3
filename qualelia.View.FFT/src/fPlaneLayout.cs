/*
 * Declares a callback that returns the base extremes through out parameters for a given scale
 * type.
 */
using System.Windows.Forms;

namespace qualelia.View.FFT
{
    public delegate void RetrieveBaseExtremes(out double min, out double max, ScaleType baseScaleType);
}
