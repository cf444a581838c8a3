/*
 * Routes encryption and decryption of strings, byte arrays and XML documents through
 * Execution.Execute.Invoke. Each method packs the EncryptionType as an int, followed by its
 * inputs, into an object array and passes that array as the first argument. Encrypt, Decrypt and
 * DecryptXml then read their result back from slot 1, so the invoked handler must replace that
 * slot. If the slot holds another type, the as cast returns null.
 */
using System;
using System.IO;
using System.Xml;

namespace cytaRio.Shared
{
    internal partial class CEncryption
    {
        #region Methods
        internal static byte[] Encrypt(EncryptionType encryptionType, string str)
        {
            object[] parms = new object[2] { (int)encryptionType, str };
            Execution.Execute.Invoke(parms, EventArgs.Empty);
            return parms[1] as byte[];
        }

        internal static string Decrypt(EncryptionType encryptionType, byte[] bytes)
        {
            object[] parms = new object[2] { (int)encryptionType, bytes };
            Execution.Execute.Invoke(parms, EventArgs.Empty);
            return parms[1] as string;
        }

        internal static void EncryptXml(EncryptionType encryptionType, FileStream fileStream, XmlWriterSettings xmlSettings, XmlDocument pDoc)
        {
            object[] parms = new object[4] { (int)encryptionType, fileStream, xmlSettings, pDoc};
            Execution.Execute.Invoke(parms, EventArgs.Empty);
        }

        internal static XmlDocument DecryptXml(EncryptionType encryptionType, FileStream fileStream)
        {
            object[] parms = new object[2] { (int)encryptionType, fileStream };
            Execution.Execute.Invoke(parms, EventArgs.Empty);
            return parms[1] as XmlDocument;
        }

        #endregion
    }
}
