/*
 * Encrypts and decrypts strings and writes or reads encrypted XML elements; EmailAccountSettings
 * uses it for Username and Password.
 */
using System;
using System.Xml;

namespace qualelia.Mail.Common
{
    public interface IMailEncryptor
    {
        string Encrypt(String value);
        string Decrypt(String encryptedValue);

        void AddElementUserCrypted(XmlNode parent, string key, string defaultVal);
        string LoadElementUserCrypted(XmlNode parent, string key, string defaultVal);
    }
}
