using System;
using System.Drawing;

namespace qualelia.View.FFT
{
    public class ColorFading
    {
        /// <summary>
        /// Lightens the given color by the specified fraction
        /// </summary>
        /// <param name="c">The color to lighten</param>
        /// <param name="fraction">Float fraction of how light to make the color.
        /// The color is lightened towards White.
        /// </param>
        /// <returns>Lightened Color</returns>
        public static Color Lighten(Color c, float fraction)
        {
            float hueUsed = c.GetHue();
            float saturationUsed = c.GetSaturation();
            float brightnessUsed = c.GetBrightness();
            // Moves brightness a fraction of the way to 1; for example brightness 0.4 with
            // fraction 0.5 gives 0.4 + 0.3 = 0.7. Hue and saturation stay unchanged.
            float dif = (1 - brightnessUsed) * fraction;
            // Caps brightness at 1 when fraction exceeds 1.
            brightnessUsed = Math.Min(1, brightnessUsed + dif);
            return Color.FromArgb(c.A, Utility.HsbColor.FromHsb(hueUsed, saturationUsed, brightnessUsed));
        }
    }
}
