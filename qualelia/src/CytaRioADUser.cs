using System;

namespace qualelia
{
    /// <summary>
    /// Object to store AD user info
    /// Used for serialize
    /// </summary>
    [Serializable]
    public class CytaRioADUser : cytaRioUser
    {        
        /// <summary>
        /// Domain the user is in
        /// </summary>
        string domain;

        /// <summary>
        /// name of the account without domain
        /// </summary>
        string name;

        /// <summary>
        /// sid of the account
        /// </summary>
        public string Sid;
        /// <summary>
        /// bool value indicated a ADgroup
        /// </summary>
        public bool IsGroup;

        /// <summary>
        /// displayname of domain
        /// </summary>
        public string DisplayName;
        
        /// <summary>
        /// The base constructor receives only the name; setting Domain and Name then rebuilds
        /// UserName as "domain\name".
        /// </summary>
        public CytaRioADUser(string domain, string name, string sid, bool bIsGroup)
            :base(name)
        {
            Domain = domain;
            Name = name;
            Sid = sid;
            IsGroup = bIsGroup;
        }
        
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                UpdateFullName();
            }
        }
        public string Domain
        {
            get
            {
                return domain;
            }
            set
            {
                domain = value;
                UpdateFullName();
            }
        }
        /// <summary>
        /// Called by both setters, so UserName stays in step whatever order they are set in.
        /// </summary>
        private void UpdateFullName()
        {
            UserName = Domain + @"\" + Name;
        }
        /// <summary>
        /// Among directory entries, single users sort before groups, then by full name; against
        /// other user types the base rule with admin first applies.
        /// </summary>
        public override int CompareTo(cytaRioUser other)
        {
            CytaRioADUser adUser = other as CytaRioADUser;
            if (adUser != null)
            {
                if (IsGroup != adUser.IsGroup)
                {
                    return IsGroup ? 1 : -1;
                }
                else
                {
                    return UserName.CompareTo(adUser.UserName);
                }
                
            }
            else
                return base.CompareTo(other);
        }

    }
}
