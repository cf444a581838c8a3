using System;
using System.Security.Cryptography;
using System.Text;

namespace qualelia.Utility
{
    /// <summary>Short fingerprints of texts (profile hashes): the first hex digits of their SHA-256.</summary>
    public static class CSimpleStringHasher
    {
        public static string HashToString(string text, int length)
        {
            return CSimpleByteHasher.HashToString(Encoding.UTF8.GetBytes(text ?? string.Empty), length);
        }
    }

    /// <summary>Short fingerprints of byte data (AI model files): the first hex digits of their SHA-256.</summary>
    public static class CSimpleByteHasher
    {
        public static string HashToString(byte[] data, int length)
        {
            byte[] hash;
            using (var sha = SHA256.Create())
                hash = sha.ComputeHash(data ?? new byte[0]);
            string hex = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            return hex.Substring(0, Math.Min(Math.Max(length, 0), hex.Length));
        }
    }
}
