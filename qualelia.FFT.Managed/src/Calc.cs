/*
 * Small integer helpers for power-of-two sizing of transform buffers.
 */
namespace qualelia.FFT.Managed
{
    class Calc
    {
        public static bool IsPowerOfTwo(uint x)
        {
            if (x < 2) return false;
            if ((x & (x - 1)) != 0) return false;     // thanks to 'Henry S. Warren, Jr.'s "Hacker's Delight"'
            return true;
        }

        public static int GetClosestPowerOfTwo(int nr)
        {
            int pwr = 2;
            while (nr > pwr) pwr <<= 1;

            int delta = pwr - nr;
            // Ties round up: 768 is 256 away from both 512 and 1024 and yields 1024.
            if ((nr - (pwr >> 1)) < delta) pwr >>= 1;

            return pwr;
        }
    }
}
