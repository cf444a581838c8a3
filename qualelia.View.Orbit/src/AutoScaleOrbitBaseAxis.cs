/*
 * Pairs a minimum and maximum value with a ScaleDouble reference; the constructor stores all three
 * arguments unchanged in internal fields.
 */
namespace qualelia.View.Orbit
{
    internal class AutoScaleOrbitBaseAxis
    {
        internal double ValueMin;
        internal double ValueMax;
        internal ScaleDouble BaseScaleToUpdate;

        internal AutoScaleOrbitBaseAxis(double valueMin, double valueMax, ScaleDouble sc)
        {
            ValueMin = valueMin;
            ValueMax = valueMax;
            BaseScaleToUpdate = sc;
        }
    }
}
