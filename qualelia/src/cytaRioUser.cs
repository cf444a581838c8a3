/*
 * Describes a user by name with server and client rights flags. Besides plain flags, ClientRights
 * packs three numeric fields: an auto-close timeout code at bit 10, a display style at bit 14 and
 * an auto-disconnect timeout code at bit 17. Each field is read and written by a property that
 * clears the field before setting it. HasRight treats these fields differently from single flags,
 * and users sort with admins first, then by name.
 */
using System;
using System.Linq;

namespace qualelia
{
	/// <summary>
	/// Object to store Pda user info
	/// Used for serialize
	/// </summary>
	[Serializable]
	public class cytaRioUser : IComparable<cytaRioUser>
	{
		/// <summary>
		/// Username required to gain access/identify a user
		/// </summary>
        public string UserName;

		// **** private members
		private PdaServerRightsFlag ServerRigths;

        /// <summary>
        /// Covers the plain combinable flags and the three packed fields, which are the same parts
        /// that CytaRioADFinalUser.CombineRights merges.
        /// </summary>
        public static PdaClientRightsFlag ClientRightsMask =
            PdaClientRightsFlag.CombineMask | PdaClientRightsFlag.AutoCloseOnInactivity |
            PdaClientRightsFlag.ForceDisplayStyle | PdaClientRightsFlag.AutoDisconnectOnInactivity;

        /// <summary>
        /// Admin is also the only part of the server rights that CombineRights takes from another
        /// account.
        /// </summary>
        public static PdaServerRightsFlag ServerRightsMask = PdaServerRightsFlag.Admin;

        public PdaClientRightsFlag ClientRights;

        private static readonly cytaRioUser admin = new cytaRioUser("admin", PdaServerRightsFlag.Admin, PdaClientRightsFlag.Admin);

        public cytaRioUser(string userName)
        {
            UserName = userName;
        }

        public cytaRioUser(string userName, PdaServerRightsFlag serverRights, PdaClientRightsFlag clientRights)
        {
            UserName = userName;
            ServerRights = serverRights;
            ClientRights = clientRights;
        }

        /// <summary>
        /// ServerRights and HasRight both use the private ServerRigths field, so either one sees
        /// the same value.
        /// </summary>
        public PdaServerRightsFlag ServerRights { get { return ServerRigths; } set { ServerRigths = value; } }

        public static cytaRioUser Admin { get { return admin; }}

        /// <summary>
        /// Requires both the exact, case-sensitive name admin and the UserAdministration server
        /// flag. A user with another name and the same rights is not an admin.
        /// </summary>
        public bool IsAdmin
        {
            get
            {
                return UserName == "admin" && ServerRights.HasFlag(PdaServerRightsFlag.UserAdministration);
            }
        }

        public bool HasRight(PdaServerRightsFlag right)
        {
            // Every bit of right must be set, so a combined flag needs all its parts, and a right
            // of 0 always passes.
            return (ServerRigths & right) == right;
        }

        /// <summary>
        /// check if user right includes client right
        /// for masked fields like auto close, force display style etc
        /// only check if any of the bits is set
        /// </summary>
        /// <param name="right"></param>
        /// <returns></returns>
        public bool HasRight(PdaClientRightsFlag right)
        {
            // For the packed fields, any non-zero code counts: code 3 leaves some of the field's
            // mask bits clear yet still passes. Other flags need all of their bits.
            switch (right)
            {
                case PdaClientRightsFlag.AutoCloseOnInactivity:
                    return (ClientRights & right) != 0;
                case PdaClientRightsFlag.AutoDisconnectOnInactivity:
                    return (ClientRights & right) != 0;
                case PdaClientRightsFlag.ForceDisplayStyle:
                    return (ClientRights & right) != 0;
                default:
                    return (ClientRights & right) == right;
            }
        }

        public int InactivityTimeout
        {
            get
            {
                // The cast binds before the shift, so the masked field is moved down to its code.
                // Code 3 gives 30 minutes, and code 0 gives 0.
                switch ((int)(ClientRights & PdaClientRightsFlag.AutoCloseOnInactivity) >> 10)
                {
                    case  1: return 5;
                    case  2: return 10;
                    case  3: return 30;
                    case  4: return 60;
                    case  5: return 240;
                    case  6: return 480;
                    case  7: return 1440;
                    default: return 0;
                }
            }
            set
            {
                // Values round up to the next supported step: 7 becomes 10, 45 becomes 60,
                // anything above 480 becomes 1440, and zero or less clears the field. Only the
                // auto-close field is replaced; all other bits are kept.
                if (value <= 0)
                {
                    ClientRights &= ~PdaClientRightsFlag.AutoCloseOnInactivity;
                }
                else if (value <= 5)
                {
                    ClientRights = (ClientRights & ~PdaClientRightsFlag.AutoCloseOnInactivity) | 
                        PdaClientRightsFlag.AutoClose5Min;
                }
                else if (value <= 10)
                {
                    ClientRights = (ClientRights & ~PdaClientRightsFlag.AutoCloseOnInactivity) | 
                        PdaClientRightsFlag.AutoClose10Min;
                }
                else if (value <= 30)
                {
                    ClientRights = (ClientRights & ~PdaClientRightsFlag.AutoCloseOnInactivity) | 
                        PdaClientRightsFlag.AutoClose30Min;
                }
                else if (value <= 60)
                {
                    ClientRights = (ClientRights & ~PdaClientRightsFlag.AutoCloseOnInactivity) | 
                        PdaClientRightsFlag.AutoClose60Min;
                }
                else if (value <= 240)
                {
                    ClientRights = (ClientRights & ~PdaClientRightsFlag.AutoCloseOnInactivity) | 
                        PdaClientRightsFlag.AutoClose240Min;
                }
                else if (value <= 480)
                {
                    ClientRights = (ClientRights & ~PdaClientRightsFlag.AutoCloseOnInactivity) | 
                        PdaClientRightsFlag.AutoClose480Min;
                }
                else
                {
                    ClientRights = (ClientRights & ~PdaClientRightsFlag.AutoCloseOnInactivity) | 
                        PdaClientRightsFlag.AutoClose1440Min;
                }
            }
        }

        public int DisconnectInactivityTimeout
        {
            get
            {
                // Uses the same code table as InactivityTimeout, read from the field at bit 17.
                switch ((int)(ClientRights & PdaClientRightsFlag.AutoDisconnectOnInactivity) >> 17)
                {
                    case 1: return 5;
                    case 2: return 10;
                    case 3: return 30;
                    case 4: return 60;
                    case 5: return 240;
                    case 6: return 480;
                    case 7: return 1440;
                    default: return 0;
                }
            }
            set
            {
                // Rounds up through the same steps as InactivityTimeout, so 200 becomes 240. Zero
                // or less clears the field.
                if (value <= 0)
                {
                    ClientRights &= ~PdaClientRightsFlag.AutoDisconnectOnInactivity;
                }
                else if (value <= 5)
                {
                    ClientRights = (ClientRights & ~PdaClientRightsFlag.AutoDisconnectOnInactivity) |
                        PdaClientRightsFlag.AutoDisconnect5Min;
                }
                else if (value <= 10)
                {
                    ClientRights = (ClientRights & ~PdaClientRightsFlag.AutoDisconnectOnInactivity) |
                        PdaClientRightsFlag.AutoDisconnect10Min;
                }
                else if (value <= 30)
                {
                    ClientRights = (ClientRights & ~PdaClientRightsFlag.AutoDisconnectOnInactivity) |
                        PdaClientRightsFlag.AutoDisconnect30Min;
                }
                else if (value <= 60)
                {
                    ClientRights = (ClientRights & ~PdaClientRightsFlag.AutoDisconnectOnInactivity) |
                        PdaClientRightsFlag.AutoDisconnect60Min;
                }
                else if (value <= 240)
                {
                    ClientRights = (ClientRights & ~PdaClientRightsFlag.AutoDisconnectOnInactivity) |
                        PdaClientRightsFlag.AutoDisconnect240Min;
                }
                else if (value <= 480)
                {
                    ClientRights = (ClientRights & ~PdaClientRightsFlag.AutoDisconnectOnInactivity) |
                        PdaClientRightsFlag.AutoDisconnect480Min;
                }
                else
                {
                    ClientRights = (ClientRights & ~PdaClientRightsFlag.AutoDisconnectOnInactivity) |
                        PdaClientRightsFlag.AutoDisconnect1440Min;
                }
            }
        }

        public int DisplayStyle
        {
            get
            {
                // The field holds the style plus one, so 0 means no forced style and reads as -1;
                // a field value of 3 reads as style 2.
                return ((int)(ClientRights & PdaClientRightsFlag.ForceDisplayStyle) >> 14) - 1;
            }
            set
            {
                // Clamps the value plus one to the range 0 to 7. Style 2 stores 3 << 14, -1 or
                // lower stores 0, and anything from 6 up stores 7.
                int val = Math.Max(Math.Min(7, value + 1), 0);
                ClientRights = (PdaClientRightsFlag)((int)(ClientRights & ~PdaClientRightsFlag.ForceDisplayStyle) | (val << 14));
            }
        }

        /// <summary>
        /// CytaRioADFinalUser overrides this to return its stored layout directory, falling back to
        /// this name.
        /// </summary>
        public virtual string LayoutDirectory
        {
            get
            {
                return UserName;
            }
        }

        public virtual int CompareTo(cytaRioUser other)
        {
            // Admins sort before everyone else, and then names are compared with string.CompareTo,
            // which is culture-sensitive. A null other throws. CytaRioADUser replaces this rule
            // when the other user is also an AD account.
            if (IsAdmin != other.IsAdmin)
            {
                return IsAdmin ? -1 : 1;
            }
            return UserName.CompareTo(other.UserName);
        }

        public override string ToString()
        {
            return UserName;
        }

        public bool HasSameRights(cytaRioUser other)
        {
            // Compares the whole flag values, so the packed timeout and style fields must match as
            // well.
            return ClientRights == other.ClientRights &&
                ServerRights == other.ServerRights;
        }

    }
}
