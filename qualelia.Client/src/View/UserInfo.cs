/*
 * Identifies a user by type and name, together with the groups the user belongs to, and matches it
 * against other users or sets of user and group names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace qualelia.Client.View
{
    public class UserInfo
    {
        public UserType Type;
        public string Name;
        protected List<string> memberOf;
        public bool LoadLayoutsFromServerRight;

        public UserInfo(UserType type, string name, List<string> memberOfList = null) : this(type, name, false, memberOfList)
        {}

        public UserInfo(UserType type, string name, bool loadLayoutsFromServerRight,  List<string> memberOfList = null)
        {
            Type = type;
            Name = name;
            memberOf = memberOfList;
            LoadLayoutsFromServerRight = loadLayoutsFromServerRight;
        }

        /// <summary>
        /// Needs both Type and Name equal and ignores group membership.
        /// </summary>
        public bool IsSame(UserInfo other)
        {
            return Type == other.Type && Name==other.Name;
        }

        /// <summary>
        /// Type must match. The other then matches by equal name, or when its name is one of this
        /// user's groups: a user in group "Ops" matches a UserInfo named "Ops" of the same type.
        /// </summary>
        public bool Matches(UserInfo other)
        {
            if (Type != other.Type)
                return false;
            if (Name == other.Name)
                return true;
            if (memberOf == null)
                return false;
            return memberOf.Contains(other.Name);
        }

        /// <summary>
        /// Ignores Type: true when the set holds this name or any of the group names. A null group
        /// list checks the name only.
        /// </summary>
        public bool Matches(HashSet<string> userAndGroupNames)
        {
            if (userAndGroupNames.Contains(Name))
                return true;
            if (memberOf == null)
                return false;

            return memberOf.Any(m => userAndGroupNames.Contains(m));
        }

        /// <summary>
        /// Compares only Name with the shared admin instance, so a user of any Type with that name
        /// counts.
        /// </summary>
        public bool IsAdmin => Name == admin.Name;

        public List<string> MemberOf => memberOf;

        /// <summary>
        /// GetAdmin returns this one instance on each call, so changes to its public fields are
        /// seen by every caller.
        /// </summary>
        private static readonly UserInfo admin = new UserInfo(UserType.Pda, "admin", null);

        /// <summary>
        /// to represent the none user for qualelia.Client startup
        /// </summary>
        /// <returns></returns>
        public static UserInfo GetAdmin() => admin;

        public override string ToString() => Name ?? "";
    }
}
