/*
 * Measures text with GDI+ through the given Graphics, rounding to whole pixels, or with
 * TextRenderer when no Graphics is supplied.
 */
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.View.FFT
{
    class TextUtility
    {
        public static Size MeasureText(Graphics gfx, string text, Font font)
        {
            if (gfx == null)
            {
                return TextRenderer.MeasureText(text, font);
            }
            return Size.Round(gfx.MeasureString(text, font));
        }
    }
}
