/*
 * Holds a client user's rights as serialized integers: client flags, server flags and a list of
 * per-store rights, each covering all stores or a named list. The client integer packs single-bit
 * permissions and three three-bit numeric fields, which the timeout and display-style properties
 * read and write by masking and shifting. The HasRight overloads answer permission checks, and a
 * user named admin always passes store checks. A static Admin instance gets every client and
 * server right, and CompareTo sorts admin users first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class PdaClientUser : HdUser
    {
        #region flags
        /// <summary>
        /// Single-bit rights use powers of two up to 512 and from 8192 on; AutoCloseOnInactivity,
        /// ForceDisplayStyle and AutoDisconnectOnInactivity are each a three-bit field holding a
        /// number 0 to 7 at shifts 10, 14 and 17, so they go through the properties below rather
        /// than being tested as plain flags.
        /// </summary>
        [Flags]
        public enum ClientFlags
        {
            /// <summary>
            /// Admin combines eleven of the thirteen single-bit client rights, leaving out
            /// SaveLayoutOnServer and LoadLayoutFromServer, and sets none of the numeric fields.
            /// </summary>
            Admin    = CloseClient | SwitchBetweenLayouts | ChangeLayout | ChangeServer | ChangePassword | UseMenuAndToolbar
                       | InteractWithViews | SendManualTriggers | ResizeClient | HdAnnotation | HdAnnotationConfig,
            //this is the mask that a person can edit as administrator
            AdminEditableMask = SaveLayoutOnServer | LoadLayoutFromServer | AutoCloseOnInactivity | AutoDisconnectOnInactivity,

            /// <summary>
            /// AllNonAdmin has the same value as Admin, so it grants every Admin client bit.
            /// </summary>
            AllNonAdmin = Admin,
            None = 0,

            /// <summary>
            /// Adds the two server-layout bits to Admin; these are the client bits that
            /// CombineRights ORs together when merging users.
            /// </summary>
            CombineMask = Admin | SaveLayoutOnServer | LoadLayoutFromServer,

            CloseClient                     = 1,
            SwitchBetweenLayouts            = 2,
            ChangeLayout                    = 4,
            ChangeServer                    = 8,
            SaveLayoutOnServer              = 16,
            ChangePassword                  = 32,
            UseMenuAndToolbar               = 64,
            LoadLayoutFromServer            = 128,
            InteractWithViews               = 256,
            SendManualTriggers              = 512,
            AutoCloseOnInactivity           = 7168, //1|2|4
            ResizeClient                    = 8192,
            ForceDisplayStyle               = 114688,//16384|32768|65536
            AutoDisconnectOnInactivity      = 917504, //131072|262144|524288
            HdAnnotation                    = 1048576,
            HdAnnotationConfig              = 2097152,
        }

        /// <summary>
        /// Server rights are eight single bits from 1 to 128.
        /// </summary>
        [Flags]
        public enum ServerFlags
        {
            /// <summary>
            /// Admin is int.MaxValue, all 31 non-sign bits set, so HasRight passes for every server
            /// flag; AllNonAdmin_old clears only bit 1, UserAdministration.
            /// </summary>
            Admin = 2147483647, //all
            AllNonAdmin_old = Admin - 1, //admin without user administration
            /// <summary>
            /// AllNonAdmin and None are both 0, and HasRight with a zero flag is true for everyone
            /// because (x &amp; 0) == 0.
            /// </summary>
            AllNonAdmin = 0,
            None = 0,
            /// <summary>
            /// CombineMask 255 covers exactly the eight single-bit server rights.
            /// </summary>
            CombineMask = 255,
            
            UserAdministration          = 1,
            StoreConfiguration          = 2,
            HdApiConfiguration          = 4,
            SnmpConfiguration           = 8,
            OpcConfiguration            = 16,
            EditHdQueries               = 32,
            ServerAccessConfiguration   = 64,
            HdServerConfiguration       = 128,
            /// <summary>
            /// These two aliases equal EditHdQueries, so checking any of the three tests bit 32.
            /// </summary>
            TrendEditServerQueries      = EditHdQueries,
            SetEventQueries             = EditHdQueries,
        }

        /// <summary>
        /// Each store right entry names one of these operations; CombineMask 15 covers all four.
        /// </summary>
        [Flags]
        public enum StoreFlags { CombineMask = 15, Read = 1, Write = 2, Remove = 4, Update = 8 }
        #endregion


        #region class HdStoreRight
        /// <summary>
        /// One store operation and the stores where it is allowed; only the two ints and the list
        /// are serialized, and the properties convert to and from them.
        /// </summary>
        [DataContract]
        public class HdStoreRight
        {
            /// <summary>
            /// List (0) limits the right to AllowedStores; All (1) grants it on every store and the
            /// list is ignored.
            /// </summary>
            [Flags]
            public enum StoreRightRange { List = 0, All = 1 };

            public StoreFlags StoreRight
            {
                get { return (StoreFlags)storeFlags; }
                private set { storeFlags = (int)value; }
            }

            public StoreRightRange StoreRange
            {
                get { return (StoreRightRange)storeRange; }
                set { storeRange = (int)value; }
            }

            /// <summary>
            /// The getter returns a fresh copy, or an empty list when the field is null, so adding
            /// to the result changes nothing stored; callers must assign the list back, as
            /// CombineRights does.
            /// </summary>
            public List<string> AllowedStores
            {
                get {
                    return new List<string>(allowedStores ?? new List<string>());
                }
                set {
                        allowedStores = value;
                }
            }

            //has no meaning if StoreRange == All
            [DataMember] private List<String> allowedStores;

            /// <summary>
            /// A new right starts with range All and an empty list.
            /// </summary>
            public HdStoreRight(StoreFlags storeFlags)
            {
                StoreRight = storeFlags;
                StoreRange = HdStoreRight.StoreRightRange.All;
                allowedStores = new List<String>();//can't be null for proper serialization
            }

            //copy constructor
            public HdStoreRight(HdStoreRight original)
            {
                // With a null original the new right keeps field defaults: flags 0, range List,
                // and a null list that AllowedStores reads as empty.
                if(original == null)
                    return;
                storeFlags = original.storeFlags;
                storeRange = original.storeRange;
                // AllowedStores hands back a copy, so the clone does not share its list with the
                // original.
                allowedStores = original.AllowedStores;
            }

            /// <summary>
            /// Rights with different ranges differ; two All rights are equal whatever their lists;
            /// two List rights are equal only when the names match in the same order and case, so
            /// [A, B] and [B, A] differ.
            /// </summary>
            public bool IsSame(HdStoreRight other)
            {
                //look if both are same

                //first decide on global range flags (1 entire range, 0 list)
                if (StoreRange != other.StoreRange)
                    return false;

                //if entire range both, they are the same anyway. no check on vlaue null or not
                if (StoreRange == HdStoreRight.StoreRightRange.All)
                    return true;

                //think it is safer to public list, and then chec then SequenceEqual
                var storeList = AllowedStores;
                var otherList = other.AllowedStores;

                //look if all values differ: superstrict, but this is fine as it should get sorted from GUI until now
                return storeList.SequenceEqual(otherList);
            }

            /// <summary>
            /// Backing ints for StoreRight and StoreRange, so the data contract stores plain
            /// numbers.
            /// </summary>
            [DataMember] int storeFlags;
            [DataMember] int storeRange;
        }

        #endregion

        //note: make sure all serialization works even of old users that do not implement new users (defaults should be set)
        //the list storeFlags also have to be changed accordingly
        [DataMember]
        private int serverRights; //rights on the server, for example
        [DataMember]
        private int clientRights; //includes toolbar visibility, menu visibility enzz

        /// <summary>
        /// May be null after deserialization; StoreRights reads null as an empty list.
        /// </summary>
        [DataMember]
        private List<HdStoreRight> storeRights;

        /// <summary>
        /// ClientMask gathers the admin-editable, combinable and display-style client bits;
        /// ServerMask and StoreMask equal the server and store CombineMask values.
        /// </summary>
        public static ClientFlags ClientMask;
        public static ServerFlags ServerMask;
        public static StoreFlags StoreMask;
        /// <summary>
        /// Static field initializers run before this body, so Admin already exists here. Editing a
        /// right reached through StoreRights changes Admin itself, because the returned list holds
        /// the same HdStoreRight objects.
        /// </summary>
        static PdaClientUser()
        {
            ClientMask = ClientFlags.AdminEditableMask | ClientFlags.CombineMask | ClientFlags.ForceDisplayStyle;
            ServerMask = ServerFlags.CombineMask;
            StoreMask = StoreFlags.CombineMask;
            Admin.ClientRights    = ClientFlags.Admin;
            Admin.ServerRights    = ServerFlags.Admin;
            foreach (HdStoreRight right in Admin.StoreRights)
            {
                right.StoreRange = HdStoreRight.StoreRightRange.All;
            }
        }

        /// <summary>
        /// Its name is AdminName, which also makes IsAdmin true for it.
        /// </summary>
        public static readonly PdaClientUser Admin = new PdaClientUser(AdminName);


        public const string AdminName = "admin";
        public const string AnonymousName = "anonymous";
        
        /// <summary>
        /// A new user gets no server rights, all Admin client bits, no timeouts or forced display
        /// style, and four store rights, one per operation, each covering all stores.
        /// </summary>
        public PdaClientUser(String userName)
            : base(userName)
        {
            ServerRights    = ServerFlags.AllNonAdmin;
            ClientRights    = ClientFlags.Admin;
            StoreRights     = new List<HdStoreRight>{new HdStoreRight(StoreFlags.Read), new HdStoreRight(StoreFlags.Write), new HdStoreRight(StoreFlags.Remove), new HdStoreRight(StoreFlags.Update)};
        }

        /// <summary>
        /// Copies the raw flag ints and clones every store right, so later edits to one user's
        /// store rights do not reach the other; only the user name is passed to the base.
        /// </summary>
        public PdaClientUser(PdaClientUser user)
            : base(user.UserName)
        {
            serverRights = user.serverRights;
            clientRights = user.clientRights;

            var tmp = user.StoreRights;
            if (tmp == null)
                storeRights = null;
            else
            {
                storeRights = new List<HdStoreRight>();
                foreach (var userStoreRight in tmp)
                {
                    storeRights.Add(new HdStoreRight(userStoreRight));
                }
            }
        }

        /// <summary>
        /// Casts the stored int with no masking, so any bit pattern read from storage comes back
        /// unchanged.
        /// </summary>
        public ServerFlags ServerRights
        {
            //compatibility method for current flags
            get { return (ServerFlags) serverRights; }
            set { serverRights = (int) value; }
        }

        public ClientFlags ClientRights
        {
            get { return (ClientFlags) clientRights; }
            set { clientRights = (int) value; }
        }

        /// <summary>
        /// The getter returns a new list holding the same HdStoreRight objects: adding or removing
        /// through it changes nothing stored, but editing an element does.
        /// </summary>
        public List<HdStoreRight> StoreRights
        {
            get
            {
                if (storeRights == null)
                {
                    return new List<HdStoreRight>();
                }
                return new List<HdStoreRight>(storeRights);
            }
            set
            {
                storeRights = value;
            }
        }
        
        public override HdUserType Type => HdUserType.PdaClient;

        /// <summary>
        /// Matched by name only, ignoring case under the current culture, so a user called ADMIN
        /// counts too.
        /// </summary>
        public bool IsAdmin => AdminName.Equals(UserName, StringComparison.CurrentCultureIgnoreCase);

        public bool IsAnonymous => AnonymousName.Equals(UserName, StringComparison.CurrentCultureIgnoreCase);

        #region rights
        //** Set of functions for easy right checking; to be used by PdaClientGUI after user logs in etcetera **
        
        public bool HasRight(ClientFlags right)
        {
            // The three numeric fields count as granted when any of their bits is set, that is
            // when the stored number is not 0; any other argument needs all its bits, so
            // HasRight(ClientFlags.Admin) needs all eleven Admin bits.
            if (right == ClientFlags.AutoCloseOnInactivity)
                return ((ClientRights & right) != 0);
            if (right == ClientFlags.AutoDisconnectOnInactivity)
                return ((ClientRights & right) != 0);
            if (right == ClientFlags.ForceDisplayStyle)
                return ((ClientRights & right) != 0);
            else
                return ((ClientRights & right) == right);
        }
        
        /// <summary>
        /// Needs every bit of the argument; for ServerFlags.Admin that means all 31 bits.
        /// </summary>
        public bool HasRight(ServerFlags right)
        {
            return ((ServerRights & right) == right);
        }

        /// <summary>
        /// Admin users pass at once. Otherwise the first entry with exactly this flag decides: no
        /// entry gives false, range All gives true, else the store name must match an allowed
        /// store. A combined flag such as Read|Write equals no entry's flag.
        /// </summary>
        public bool HasRight(StoreFlags right, string storeName)
        {
            if (IsAdmin)
                return true;//note: if we change the meaning of "admin", we should change this

            //get store right
            HdStoreRight storeRight = null;
            var storeRightsList = StoreRights;

            foreach (HdStoreRight r in storeRightsList)
            {
                if (r.StoreRight == right)
                {
                    storeRight = r;
                    break;
                }
            }

            if (storeRight == null)
                return false;//store rights should always be set.

            //there was a gefuif with DIAGNOSTIC always allowed. The following maybe same as temporarey fix for it.
            if (storeRight.StoreRange == HdStoreRight.StoreRightRange.All)
                return true;

            // A name starting with <DIAGNOSTIC> is checked as the plain store name, so
            // <DIAGNOSTIC>Line1 needs Line1 in the list.
            if (!string.IsNullOrEmpty(storeName) &&storeName.StartsWith("<DIAGNOSTIC>"))
                storeName = storeName.Substring("<DIAGNOSTIC>".Length);

            foreach (var s in storeRight.AllowedStores)
            {
                // A null storeName matches nothing, since string.Equals with a null argument
                // returns false.
                if (s.Equals(storeName, StringComparison.CurrentCultureIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks the joined name, so store Plant and period Day are looked up as Plant/Day.
        /// </summary>
        public bool HasRight(StoreFlags right, string storeName, string timePeriodStoreName)
        {
            return HasRight(right, storeName + "/" + timePeriodStoreName);
        }

        /// <summary>
        /// The three bits at shift 10 hold a step 0 to 7; the getter maps steps 1 to 7 to 5, 10,
        /// 30, 60, 240, 480 and 1440, and step 0 to 0, no timeout.
        /// </summary>
        public int InactivityTimeout
        {
            get
            {
                var timeoutflag = ClientRights & PdaClientUser.ClientFlags.AutoCloseOnInactivity;
                var timeout = ((int)timeoutflag) >> 10;
                switch (timeout)
                {
                    case 1:
                        return 5;
                    case 2:
                        return 10;
                    case 3:
                        return 30;
                    case 4:
                        return 60;
                    case 5:
                        return 4 * 60;
                    case 6:
                        return 8 * 60;
                    case 7:
                        return 24 * 60;
                    default:
                        return 0;
                }
            }
            // The setter rounds up to the next step and rewrites only bits 10 to 12: 45 becomes
            // step 4, stored as 4096 and read back as 60; anything above 480 sets all three bits
            // and reads back as 1440; zero or less clears the field.
            set {
                    if (value <= 0)
                    {
                        //remove timeout bits in every case!
                        ClientRights &= ~ClientFlags.AutoCloseOnInactivity;
                    }
                    else if (value <= 5)
                    {
                        ClientRights =
                            (ClientRights & ~ClientFlags.AutoCloseOnInactivity)
                            | (ClientFlags)(1 << 10);
                    }
                    else if (value <= 10)
                    {
                        ClientRights =
                            (ClientRights & ~ClientFlags.AutoCloseOnInactivity)
                             | (ClientFlags)(2 << 10);
                    }
                    else if (value <= 30)
                    {
                        ClientRights =
                            (ClientRights & ~ClientFlags.AutoCloseOnInactivity)
                             | (ClientFlags)(3 << 10);
                    }
                    else if (value <= 60)
                    {
                        ClientRights =
                            (ClientRights & ~ClientFlags.AutoCloseOnInactivity)
                             | (ClientFlags)(4 << 10);
                    }
                    else if (value <= 4*60)
                    {
                        ClientRights = (ClientRights & ~ClientFlags.AutoCloseOnInactivity)
                                     | (ClientFlags)(5 << 10);
                    }
                        else if (value <= 8*60)
                        {
                            ClientRights = (ClientRights & ~ClientFlags.AutoCloseOnInactivity)
                                         | (ClientFlags)(6 << 10);
                        }
                    else //upper limit
                    {
                        ClientRights = (ClientRights & ~ClientFlags.AutoCloseOnInactivity)
                                        | (ClientFlags.AutoCloseOnInactivity);
                    }
            }
        }

        /// <summary>
        /// Same step table as InactivityTimeout, held in the three bits at shift 17.
        /// </summary>
        public int DisconnectInactivityTimeout
        {
            get
            {
                var timeoutflag = ClientRights & PdaClientUser.ClientFlags.AutoDisconnectOnInactivity;
                var timeout = ((int)timeoutflag) >> 17;
                switch (timeout)
                {
                    case 1:
                        return 5;
                    case 2:
                        return 10;
                    case 3:
                        return 30;
                    case 4:
                        return 60;
                    case 5:
                        return 4 * 60;
                    case 6:
                        return 8 * 60;
                    case 7:
                        return 24 * 60;
                    default:
                        return 0;
                }
            }
            // Rounds up the same way: 7 becomes step 2, stored as 2 << 17 = 262144 and read back
            // as 10; above 480 gives step 7, read as 1440; zero or less clears bits 17 to 19.
            set
            {
                    if (value <= 0)
                    {
                        //remove the timeout in any case.
                        ClientRights &= ~ClientFlags.AutoDisconnectOnInactivity;
                    }
                    else if (value <= 5)
                    {
                        ClientRights =
                            (ClientRights & ~ClientFlags.AutoDisconnectOnInactivity)
                            | (ClientFlags)(1 << 17);
                    }
                    else if (value <= 10)
                    {
                        ClientRights =
                            (ClientRights & ~ClientFlags.AutoDisconnectOnInactivity)
                             | (ClientFlags)(2 << 17);
                    }
                    else if (value <= 30)
                    {
                        ClientRights =
                            (ClientRights & ~ClientFlags.AutoDisconnectOnInactivity)
                             | (ClientFlags)(3 << 17);
                    }
                    else if (value <= 60)
                    {
                        ClientRights =
                            (ClientRights & ~ClientFlags.AutoDisconnectOnInactivity)
                             | (ClientFlags)(4 << 17);
                    }
                    else if (value <= 4 * 60)
                    {
                        ClientRights = (ClientRights & ~ClientFlags.AutoDisconnectOnInactivity)
                                     | (ClientFlags)(5 << 17);
                    }
                        else if (value <= 8 * 60)
                        {
                            ClientRights = (ClientRights & ~ClientFlags.AutoDisconnectOnInactivity)
                                         | (ClientFlags)(6 << 17);
                        }
                    else //upper limit.
                    {
                        ClientRights = (ClientRights & ~ClientFlags.AutoDisconnectOnInactivity)
                                        | (ClientFlags.AutoDisconnectOnInactivity);
                    }
            }
        }

        /// <summary>
        /// Stored as style plus one in bits 14 to 16 so that 0 means no forced style.
        /// </summary>
        public int DisplayStyle
        {
            get
            {
                var temp = ClientRights & ClientFlags.ForceDisplayStyle;
                // A cleared field gives -1; otherwise the result is 0 to 6.
                return (((int)temp) >> 14) - 1;//minus 1 because we introduced 'none'
            }
            set
            {
                // Clamps style plus one to 0..7: style 2 is stored as 3 << 14 = 49152, any
                // negative style clears the field, and styles above 6 are stored as 7 and read
                // back as 6.
                var displayStyle = Math.Min(7, Math.Max(0, value + 1));//Plus one to enable flag check (if not, there is 'none')
                ClientRights = (ClientFlags)(((int)(ClientRights & ~ClientFlags.ForceDisplayStyle)) | (displayStyle << 14));
            }
        }

        #endregion

        // the layout directory for this that. By default, it is equal to the user name
        public virtual string LayoutDirectory => UserName;


        /// <summary>
        /// When both users are PdaClientUser and exactly one is an admin, the admin sorts first;
        /// every other pair, including others that are not PdaClientUser, falls through to the base
        /// order.
        /// </summary>
        public override int CompareTo(HdUser other)
        {
            if (other is PdaClientUser pdaOther)
            {
                //Admin always first, then all alphase users
                if (IsAdmin != pdaOther.IsAdmin)
                {
                    if (!IsAdmin)
                        return 1;
                    return -1;
                }
            }
            return base.CompareTo(other);
        }

    }

}
