/*
 * Builds rectangles that accept a negative width by moving x left and flipping the width, so x=10
 * and width=-4 give x=6 and width 4. A negative height is kept as is. Inflation is applied after
 * this normalization.
 */
using System.Drawing;

namespace qualelia.View.FFT
{
    public static class RectangleExt
    {
        public static Rectangle Create(int x, int y, int width, int height)
        {
            if (width < 0)
                return new Rectangle(x + width, y, -width, height);

            return new Rectangle(x, y, width, height);
        }

        public static Rectangle CreateWithInflate(int x, int y, int width, int height, int horizontalInflate, int verticalInflate)
        {
            Rectangle rect = Create(x, y, width, height);
            rect.Inflate(horizontalInflate, verticalInflate);
            return rect;
        }
    }
}
