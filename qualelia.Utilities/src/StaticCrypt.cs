using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace qualelia.Utilities
{
    /// <summary>
    /// Reversible encryption of stored passwords and text constants with one key built into the
    /// program: AES-256-CBC, result Base64 of IV + cipher text. Null and "" stay "", and text that
    /// cannot be decrypted gives "".
    /// </summary>
    public sealed class StaticCrypt
    {
        private static readonly StaticCrypt instance = new StaticCrypt();
        private readonly byte[] key;

        private StaticCrypt()
        {
            byte[] salt = Encoding.UTF8.GetBytes("qualelia.Utilities.StaticCrypt");
            using (var derive = new Rfc2898DeriveBytes("qualelia stored settings", salt, 10000))
                key = derive.GetBytes(32);
        }

        public static StaticCrypt Instance()
        {
            return instance;
        }

        public string Encrypt(string text)
        {
            return Encrypt(text, true);
        }

        /// <summary>
        /// With randomIv false the same text always gives the same result (the IV is derived from
        /// the text), so equal constants stay comparable; both forms decrypt alike.
        /// </summary>
        public string Encrypt(string text, bool randomIv)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            byte[] plain = Encoding.UTF8.GetBytes(text);
            byte[] iv;
            if (randomIv)
            {
                iv = new byte[16];
                using (var rng = RandomNumberGenerator.Create())
                    rng.GetBytes(iv);
            }
            else
            {
                using (var hmac = new HMACSHA256(key))
                    iv = hmac.ComputeHash(plain).Take(16).ToArray();
            }
            using (Aes aes = Aes.Create())
            using (ICryptoTransform enc = aes.CreateEncryptor(key, iv))
            {
                byte[] cipher = enc.TransformFinalBlock(plain, 0, plain.Length);
                return Convert.ToBase64String(iv.Concat(cipher).ToArray());
            }
        }

        public string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            try
            {
                byte[] data = Convert.FromBase64String(text);
                if (data.Length < 32 || data.Length % 16 != 0)
                    return string.Empty;
                using (Aes aes = Aes.Create())
                using (ICryptoTransform dec = aes.CreateDecryptor(key, data.Take(16).ToArray()))
                    return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 16, data.Length - 16));
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                return string.Empty;
            }
        }
    }
}
