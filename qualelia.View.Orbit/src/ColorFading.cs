/*
 * Lightens a color by moving its HSB brightness part way toward full brightness, keeping alpha,
 * hue and saturation unchanged.
 */
using System;
using System.Drawing;
using qualelia.View.Utility;

namespace qualelia.View.Orbit
{
    public class ColorFading
    {
        public static Color Lighten(Color c, float fraction)
        {
            float curHue = c.GetHue();
            float curSaturation = c.GetSaturation();
            float curBrightness = c.GetBrightness();

            // Example: brightness 0.4 with fraction 0.5 adds 0.3, giving 0.7; fraction 1 reaches
            // full brightness.
            float fadeAmount = (1.0f - curBrightness) * fraction;

            curBrightness = Math.Min(1.0f, curBrightness + fadeAmount);

            return HsbColor.FromHsb(c.A, curHue, curSaturation, curBrightness);
        }
    }
}
