/*
 * Formats a double array as text in invariant culture; each element is followed by a newline, and
 * every element after the first is preceded by a comma and a space.
 */
using System.Globalization;
using System.Linq;
using System.Text;

namespace cytaRio.Shared.Inspectra
{
    public static class DebugUtil
    {
        public static string ArrayToStr(double[] array)
        {
            StringBuilder b = new StringBuilder();
            for (int i = 0; i < array.Length; ++i)
            {
                if (i != 0)
                    b.Append(", ");
                b.Append(array[i].ToString(CultureInfo.InvariantCulture) + "\n");
            }
            return b.ToString();
        }
    }
}
