/*
 * Serializable command that carries an integer mode, the user it applies to and a password; the
 * constructor leaves Password null.
 */
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class HdUserEditCommand
    {
        [DataMember]
        public int Mode;

        [DataMember]
        public HdUser User;
        [DataMember]
        public string Password;

        public HdUserEditCommand(int mode, HdUser user)
        {
            Mode = mode;
            User = user;
        }

    }
}
