/*
 * Holds the settings for an Active Directory connection as a data contract: domain, user name,
 * whether to use the connected domain or the global catalog, and a password. Only the encoded
 * password field is serialized. The Password property encodes a value on set and decodes it on get
 * through the Core helper.
 */
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class ADConnectionConfig : qualelia.User.IADConnectionConfig
    {
        [DataMember] private string encryptedPassword;

        public ADConnectionConfig()
        {
            UseConnectedDomain = true;
            UseGlobalCatalog = false;
            Domain = "";
            User = "";
            encryptedPassword = "";
        }
        
        [DataMember]
        public bool UseConnectedDomain { get; set; }

        [DataMember] 
        public bool UseGlobalCatalog { get; set; }

        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public string User { get; set; }

        public string Password
        {
            get => Core.ObfuscateHelper.Deobfuscate(encryptedPassword);
            set => encryptedPassword = Core.ObfuscateHelper.Obfuscate(value);
        }
    }
}
