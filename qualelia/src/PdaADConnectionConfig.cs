/*
 * Holds AD connection settings, defaulting to the connected domain, no global catalog and empty
 * strings.
 */
using System;
using qualelia.Utilities;


namespace qualelia
{
    /// <summary>
    /// settings for AD connection
    /// </summary>
    [Serializable]
    public class PdaADConnectionConfig
    {
        public bool UseConnectedDomain;
        public bool UseGlobalCatalog;
        public string Domain;
        public string User;
        private string encryptedPassword;

       
        public PdaADConnectionConfig()
        {
            UseConnectedDomain = true;
            UseGlobalCatalog = false;
            Domain = "";
            User = "";
            encryptedPassword = "";
        }

        /// <summary>
        /// Only the encrypted text is stored and serialized. Each set encrypts through StaticCrypt,
        /// and each get decrypts again.
        /// </summary>
        public string Password
        {
            get
            {
                return StaticCrypt.Instance().Decrypt(encryptedPassword);
            }
            set
            {
                encryptedPassword = StaticCrypt.Instance().Encrypt(value);
            }
        }

     
    }
}
