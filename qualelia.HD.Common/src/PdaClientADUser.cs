/*
 * Represents a domain user or group as a PdaClientUser whose base UserName is rebuilt by
 * ADHelper.CreateADName each time the Domain or Name setter runs. Domain, name and Sid are
 * serialized and feed ADHelper.EncodeName; IsGroup and DisplayName are extra serialized data, and
 * IsGroup also drives the sort order.
 */
using System;
using System.Runtime.Serialization;
using qualelia.User;

namespace qualelia.HD.Common
{
    [DataContract]
    public class PdaClientADUser : PdaClientUser
    {
        //these two are used in GetEncodedName
        [DataMember]
        private string domain;
        [DataMember]
        private string name;
        //this one is used in GetEncodedName
        [DataMember]
        public string Sid;

        //other data
        [DataMember]
        public bool IsGroup;
        [DataMember]
        public string DisplayName;

        /// <summary>
        /// Domain is assigned before Name, so the UserName left after construction is the one built
        /// by the Name setter with both values in place.
        /// </summary>
        public PdaClientADUser(string domain, string name, string sid, bool bIsGroup)
            : base(name)
        {
            Domain = domain;
            Name = name;
            Sid = sid;
            IsGroup = bIsGroup;
        }

        public string Name
        {
            get { return name; }
            set { name = value; UpdateFullName(); }
        }

        public string Domain
        {
            get { return domain;}
            set { domain = value; UpdateFullName(); }
        }

        public override string GetEncodedName()
        {
            return ADHelper.EncodeName(Domain, Name, Sid);
        }

        private void UpdateFullName()
        {
            UserName = ADHelper.CreateADName(Domain, Name);
        }

        public override int CompareTo(HdUser other)
        {
            // Non-group users sort before groups; two of the same kind fall through to the
            // PdaClientUser order, which puts admin first.
            if (other is PdaClientADUser ad && IsGroup != ad.IsGroup)
            {
                if (!IsGroup)
                    return -1;
                return 1;
            }
            return base.CompareTo(other);
        }
    }
}
