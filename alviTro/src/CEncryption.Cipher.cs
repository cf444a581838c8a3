using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace cytaRio.Shared
{
    internal partial class CEncryption
    {
        /// <summary>Without a host cipher, Execution.Execute gets the AES cipher of CIoEncryption.</summary>
        static CEncryption()
        {
            if (Execution.Execute == null)
                Execution.Execute = CIoEncryption.Execute;
        }
    }

    /// <summary>
    /// The cipher behind CEncryption (Execution.Execute): AES-256-CBC with a key per
    /// EncryptionType and a random IV written before the cipher text. The slots of the object
    /// array are those CEncryption fills: [type, string] gives bytes, [type, bytes] gives a
    /// string, [type, stream, settings, document] writes the document to the stream and
    /// [type, stream] reads a document from the rest of the stream.
    /// </summary>
    internal static class CIoEncryption
    {
        public static void Execute(object sender, EventArgs e)
        {
            object[] parms = sender as object[];
            if (parms == null || parms.Length < 2)
                return;
            EncryptionType type = (EncryptionType)(int)parms[0];
            if (parms.Length == 4)
            {
                var plain = new MemoryStream();
                using (XmlWriter writer = XmlWriter.Create(plain, (XmlWriterSettings)parms[2]))
                    ((XmlDocument)parms[3]).Save(writer);
                byte[] data = Encrypt(type, plain.ToArray());
                ((Stream)parms[1]).Write(data, 0, data.Length);
            }
            else if (parms[1] is string s)
                parms[1] = Encrypt(type, Encoding.UTF8.GetBytes(s));
            else if (parms[1] is byte[] bytes)
                parms[1] = Encoding.UTF8.GetString(Decrypt(type, bytes));
            else if (parms[1] is Stream stream)
            {
                var rest = new MemoryStream();
                stream.CopyTo(rest);
                var doc = new XmlDocument();
                doc.Load(new MemoryStream(Decrypt(type, rest.ToArray())));
                parms[1] = doc;
            }
        }

        private static Aes Create(EncryptionType type)
        {
            Aes aes = Aes.Create();
            using (var sha = SHA256.Create())
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes("cytaRio.Shared.CEncryption." + type));
            return aes;
        }

        private static byte[] Encrypt(EncryptionType type, byte[] plain)
        {
            using (Aes aes = Create(type))
            using (ICryptoTransform t = aes.CreateEncryptor())
            {
                byte[] body = t.TransformFinalBlock(plain, 0, plain.Length);
                byte[] result = new byte[aes.IV.Length + body.Length];
                aes.IV.CopyTo(result, 0);
                body.CopyTo(result, aes.IV.Length);
                return result;
            }
        }

        private static byte[] Decrypt(EncryptionType type, byte[] data)
        {
            using (Aes aes = Create(type))
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                if (data.Length < iv.Length)
                    throw new CryptographicException("Data too short");
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform t = aes.CreateDecryptor())
                    return t.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
            }
        }
    }
}
