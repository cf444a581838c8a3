using System;
using System.Text;

namespace qualelia.HD.Core
{
    /// <summary>
    /// The stored form of passwords in HD configuration files: "0x" and the hex digits of the
    /// UTF-8 bytes, each mixed with a running key. Text without the "0x" form is taken as plain.
    /// </summary>
    public static class ObfuscateHelper
    {
        private const string Prefix = "0x";
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("qHD-store-credential");

        private static byte Mask(int i) => (byte)(Key[i % Key.Length] ^ (i * 31));

        public static string Obfuscate(string plain)
        {
            if (string.IsNullOrEmpty(plain))
                return plain ?? string.Empty;
            byte[] data = Encoding.UTF8.GetBytes(plain);
            var sb = new StringBuilder(Prefix, 2 + data.Length * 2);
            for (int i = 0; i < data.Length; i++)
                sb.Append((data[i] ^ Mask(i)).ToString("X2"));
            return sb.ToString();
        }

        public static string Deobfuscate(string stored)
        {
            if (!IsObfuscated(stored))
                return stored ?? string.Empty;
            int n = (stored.Length - Prefix.Length) / 2;
            byte[] data = new byte[n];
            for (int i = 0; i < n; i++)
                data[i] = (byte)(Convert.ToByte(stored.Substring(Prefix.Length + 2 * i, 2), 16) ^ Mask(i));
            return Encoding.UTF8.GetString(data);
        }

        public static bool IsObfuscated(string text)
        {
            if (text == null || text.Length < 4 || !text.StartsWith(Prefix, StringComparison.Ordinal) || (text.Length % 2) != 0)
                return false;
            for (int i = Prefix.Length; i < text.Length; i++)
                if (!Uri.IsHexDigit(text[i]))
                    return false;
            return true;
        }
    }

    /// <summary>
    /// Plain Base64 of the UTF-8 text, for values that travel but need no protection.
    /// </summary>
    public static class NonObfuscatedSecurity
    {
        public static string Base64Encode(string plain) =>
            plain == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(plain));

        public static string Base64Decode(string encoded)
        {
            if (encoded == null)
                return null;
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}
