using System.Globalization;

namespace qualelia.Utilities
{
    public static class TextFormatting
    {
        /// <summary>The lowest byteCount bytes of value as binary digits, e.g. (5, 1) gives "00000101".</summary>
        public static string FormatBinary(uint value, int byteCount)
        {
            int bits = System.Math.Max(1, System.Math.Min(4, byteCount)) * 8;
            var chars = new char[bits];
            for (int i = 0; i < bits; i++)
                chars[bits - 1 - i] = ((value >> i) & 1) != 0 ? '1' : '0';
            return new string(chars);
        }

        /// <summary>A byte count in B, KB, MB, GB or TB (steps of 1024) with the given decimals, e.g. (1536, 1) gives "1.5 KB".</summary>
        public static string FormatBytes(ulong bytes, int decimals)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double value = bytes;
            int unit = 0;
            while (value >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            if (unit == 0)
                return bytes.ToString(CultureInfo.CurrentCulture) + " B";
            return value.ToString("F" + decimals, CultureInfo.CurrentCulture) + " " + units[unit];
        }
    }
}
