/*
 * Merges the rights of several AD accounts into one effective user, with CombineRights called once
 * per account or group. Plain client flags and the server Admin bits are OR'ed together. The two
 * timeout fields keep the shortest value any account sets. The display style survives only while
 * every account that sets it agrees. The first account holding a layout right fixes the layout
 * directory, and group names collect in MemberOf.
 */
using System;
using System.Collections.Generic;

namespace qualelia
{
    [Serializable]
    public class CytaRioADFinalUser : CytaRioADUser
    {
        private readonly List<string> memberOf;
        string layoutDirectory;

        /// <summary>
        /// Stays true once two accounts disagree on the display style. It is not serialized, so it
        /// reads false after deserialization.
        /// </summary>
        [NonSerialized]
        private bool bDisplayStyleConflict = false;

        public CytaRioADFinalUser(string domain, string name, string sid)
            : base(domain, name, sid, false)
        {
            memberOf = new List<string>();
        }

        public void CombineRights(CytaRioADUser user)
        {
            ServerRights |= user.ServerRights & PdaServerRightsFlag.Admin;
            ClientRights |= user.ClientRights & PdaClientRightsFlag.CombineMask;
            ClientRights = (PdaClientRightsFlag)CombineMinExcludingZero((int)ClientRights,
                (int)user.ClientRights, (int)PdaClientRightsFlag.AutoCloseOnInactivity);
            ClientRights = (PdaClientRightsFlag)CombineSameNonZero((int)ClientRights,
                (int)user.ClientRights, (int)PdaClientRightsFlag.ForceDisplayStyle, ref bDisplayStyleConflict);
            ClientRights = (PdaClientRightsFlag)CombineMinExcludingZero((int)ClientRights,
                (int)user.ClientRights, (int)PdaClientRightsFlag.AutoDisconnectOnInactivity);

            if (layoutDirectory == null)
            {
                if (user.HasRight(PdaClientRightsFlag.LoadLayoutFromServer) ||
                    user.HasRight(PdaClientRightsFlag.SaveLayoutOnServer))
                {
                    layoutDirectory = user.LayoutDirectory;
                }
            }
            if (user.IsGroup)
            {
                MemberOf.Add(user.UserName);
            }
        }

        /// <summary>
        /// get minimum of right1 and right2 for field specified by mask
        /// 0 must not contribute to the minimum. combine only field inside mask
        /// </summary>
        /// <param name="right1"></param>
        /// <param name="right2"></param>
        /// <param name="mask"></param>
        /// <returns></returns>
        protected int CombineMinExcludingZero(int right1, int right2, int mask)
        {
            // The fields are compared in place without shifting, which orders them the same as
            // their codes. For example, right1 field 3 and right2 field 2 give 2. A zero in right2
            // keeps right1, and a zero in right1 takes right2's value.
            int val1 = right2 & mask;
            if (val1 == 0) return right1;

            int val2 = right1 & mask;
            if (val2 == 0) return right1 | val1;

            return (right1 & ~mask) | Math.Min(val1, val2);
        }

        protected int CombineSameNonZero(int right1, int right2, int mask, ref bool bConflict)
        {
            // After a conflict, every later call clears the field, so a third account with a
            // matching style can't bring the style back.
            if (bConflict)
                return right1 & ~mask;

            int val = right2 & mask;
            if (val == 0) return right1;

            int comb = right1 & mask;
            if (comb == 0) return right1 | val;

            if (comb == val) return right1;

            bConflict = true;
            return right1 & ~mask;
        }

        public override string LayoutDirectory
        {
            get
            {
                return layoutDirectory ?? UserName;
            }
        } 

        public List<string> MemberOf
        {
            get { return memberOf; }
        }
    }
}
