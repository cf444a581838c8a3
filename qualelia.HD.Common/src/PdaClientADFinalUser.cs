using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    /// <summary>
    /// Effective rights of one directory user, built by folding the user's own entry and each group
    /// entry into it through CombineRights.
    /// </summary>
    [DataContract]
    public class PdaClientADFinalUser : PdaClientADUser
    {
        [DataMember] 
        private string layoutDirectory;

        [DataMember] 
        private List<string> memberOf;

        [NonSerialized]
        private bool bDisplayStyleConflict;

        /// <summary>
        /// Starts from the weakest rights so that merging can only widen them: no client flags and
        /// an empty allowed-store list for every store right.
        /// </summary>
        public PdaClientADFinalUser(string domain, string name, string sid) : base(domain, name, sid, false)
        {
            memberOf = new List<string>();

            ServerRights = ServerFlags.AllNonAdmin;
            ClientRights = ClientFlags.None;
            // StoreRights returns a new list holding the same HdStoreRight objects, so setting
            // fields on them changes this user's rights.
            foreach (HdStoreRight right in StoreRights)
            {
                right.StoreRange = HdStoreRight.StoreRightRange.List;
                right.AllowedStores = new List<string>();
            }
        }

        /// <summary>
        /// Flag rights are OR-ed within CombineMask. The timeouts keep the shortest nonzero value.
        /// The display style is kept only while all sources agree.
        /// </summary>
        public void CombineRights(PdaClientADUser user)
        {
            ServerRights |= (user.ServerRights & ServerFlags.CombineMask);
            ClientRights |= (user.ClientRights & ClientFlags.CombineMask);

            //combine autoclose etc with Min
            ClientRights = (ClientFlags)CombineMinExcludingZero((int)ClientRights, (int)user.ClientRights, (int)ClientFlags.AutoCloseOnInactivity);

            //combine maxnrs: user admin flags should be kept for display style to have coherent display
            ClientRights = (ClientFlags) CombineSameNonZero((int) ClientRights, (int) user.ClientRights, (int) ClientFlags.ForceDisplayStyle, ref bDisplayStyleConflict);

            // This must run after the CombineMask OR. That OR does not touch the timeout bits, so
            // they come only from these min-merges.
            ClientRights = (ClientFlags)CombineMinExcludingZero((int)ClientRights, (int)user.ClientRights, (int)ClientFlags.AutoDisconnectOnInactivity);

            //combine store rights
            foreach (HdStoreRight right in StoreRights)
            {
                // This is the same object, so changes made through it change this user's store
                // right.
                HdStoreRight otherRight = right;
                HdStoreRight newRight = user.StoreRights.Find(
                    x => x.StoreRight.Equals(right.StoreRight));

                //only checks combine until something found that gives all access
                if (newRight != null && otherRight.StoreRange != HdStoreRight.StoreRightRange.All)
                {
                    // Once any source grants All, the list no longer matters and later sources are
                    // skipped by the check above.
                    if (newRight.StoreRange == HdStoreRight.StoreRightRange.All)
                    {
                        otherRight.StoreRange = HdStoreRight.StoreRightRange.All;
                        otherRight.AllowedStores = null;
                    }
                    else
                    {
                        // AllowedStores returns a copy, so the merged list has to be assigned
                        // back. Duplicates are skipped. For example, [A] merged with [A,B] gives
                        // [A,B].
                        var newStores = otherRight.AllowedStores;
                        foreach (string value in newRight.AllowedStores)
                        {
                            if (!newStores.Contains(value))
                                newStores.Add(value);
                        }
                        otherRight.AllowedStores = newStores;
                    }
                }
            }

            //get layout directory from first user with rights
            if (layoutDirectory == null)
            {
                // The first source that has either layout right fixes the directory. Later sources
                // never replace it.
                if (user.HasRight(ClientFlags.LoadLayoutFromServer) ||
                    user.HasRight(ClientFlags.SaveLayoutOnServer))
                {
                    layoutDirectory = user.LayoutDirectory;
                }
            }

            //add to memberof if group
            if (user.IsGroup)
            {
                // MemberOf is shared and is not copied, so each group is recorded once per
                // CombineRights call. Merging the same group twice lists it twice.
                MemberOf.Add(user.UserName);
            }
        }

        //combine if nonzero, use min if both nonzero
        protected int CombineMinExcludingZero(int right1, int right2, int mask)
        {
            // Fields are compared as masked raw values, so a larger code means a longer timeout.
            // For example, codes 3 and 1 keep 1, and 0 and 2 give 2.
            int user2Right = (right2 & mask);
            if (user2Right == 0)
                return right1; // OK, so the other user doesn't care about this right

            int user1Right = (right1 & mask);
            if (user1Right == 0)
                return right1 | user2Right; // OK, so the first group doesn't care, but the other does, so give them it

            // both groups care; now use min
            return ((right1 & (~mask)) | Math.Min(user1Right, user2Right));
        }

        //combine if same, give 0 if not same and both users already different value
        protected int CombineSameNonZero(int right1, int right2, int mask, ref bool bConflict)
        {
            // After the first conflict the field stays cleared for every later merge, even if
            // later sources agree.
            if (bConflict)
                return right1 & ~mask;

            int user2Right = (right2 & mask);
            if (user2Right == 0)
                return right1; // OK, so the other user doesn't care about this right

            int user1Right = (right1 & mask);
            if (user1Right == 0)
                return right1 | user2Right; // OK, so the first group doesn't care, but the other does, so give them it

            if (user1Right == user2Right)
                return right1;

            //conflict found, different non-zero value
            bConflict = true;
            // For example, styles coded 2 and 3 clear the field to 0, which DisplayStyle reads as
            // -1.
            return right1 & ~mask;
        }

        /// <summary>
        /// Falls back to the user name when no merged source had layout rights.
        /// </summary>
        public override string LayoutDirectory => layoutDirectory ?? UserName;

        public List<string> MemberOf => memberOf;
    }
}
