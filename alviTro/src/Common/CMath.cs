/*
 * Integer helpers for the greatest common divisor, found by taking remainders back and forth, and
 * for the least common multiple built on it.
 */
namespace cytaRio.Shared.Common
{
    public static class CMath
    {
        public static int gcd(int a, int b)
        {
            while (true)
            {
                if (a == 0)
                    return b;
                b %= a;
                if (b == 0)
                    return a;
                a %= b;
            }
        }

        public static int lcm(int a, int b)
        {
            // Dividing before multiplying keeps the intermediate value small; for 4 and 6, gcd is
            // 2, so 4 / 2 * 6 = 12.
            return a / gcd(a, b) * b;
        }
    }
}
