/*
 * Turns a byte array and a size into two strings and back: Base64 text of Bytes and the size in
 * decimal, which CreateInstance parses again. No compression is done here.
 */
using System;

namespace qualelia
{

    /// <summary>
    /// A compressed string that is main string + helpstring for cytaRio parameter
    /// </summary>
    [Serializable]
    public class CompressedXml
    {
        public int UncompressedSize;
        public byte[] Bytes;

        public string GetMainString()
        {
            return Convert.ToBase64String(Bytes, 0, Bytes.Length);
        }

        public string GetHelpString()
        {
            return UncompressedSize.ToString();
        }

        public static CompressedXml CreateInstance(string mainString, string helpString)
        {
            var result = new CompressedXml();
            // A help string that is not an integer returns null before the main string is decoded;
            // invalid Base64 makes FromBase64String throw FormatException instead.
            if (!int.TryParse(helpString, out int unCompressedSize))
                return null;
            
            var bytes = Convert.FromBase64String(mainString);
            result.UncompressedSize = unCompressedSize;
            result.Bytes = bytes;

            return result;
        }
    }
}
