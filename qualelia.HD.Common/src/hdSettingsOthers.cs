using System;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
	/// <summary>
	/// Client user types as flag-like values 0, 1, 2, 4 and 8.
	/// </summary>
	[DataContract]
	public class HdUserType : Enumeration
	{
		#region Predefined users

		public static HdUserType Unknown = new HdUserType(0);
		public static HdUserType PdaServer = new HdUserType(1);
		public static HdUserType PdaClient = new HdUserType(2);
	    public static HdUserType Analyzer = new HdUserType(4);
	    public static HdUserType Info = new HdUserType(8);

        #endregion

        private HdUserType(int index)
        {
            this.index = index;
        }

        /// <summary>
        /// Any integer converts, including values that are not predefined, and each cast makes a
        /// new instance.
        /// </summary>
        public static explicit operator HdUserType(int index)
        {
            return new HdUserType(index);
        }

        /// <summary>
        /// Gets the string representation of the enumeration.
        /// </summary>
        /// <returns>The string representation of the enumeration.</returns>
        public override string ToString()
        {
            // Info (8) and any undefined value print as "Unknown".
            switch (index)
            {
                case 1:
                    return "PdaServer";
                case 2:
                    return "PdaClient";
                case 4:
                    return "Analyzer";
                default:
                    return "Unknown";
            }
        }
    }

	/// <summary>
	/// represents an Online user
	/// </summary>
	[DataContract]
	[KnownType(typeof(PdaClientUser))]
	[KnownType(typeof(PdaClientADUser))]
	[KnownType(typeof(PdaClientADFinalUser))]
	public abstract class HdUser : System.IComparable<HdUser>
	{
		[DataMember] public string UserName;

		protected HdUser(string userName)
		{
			UserName = userName;
		}

		/// <summary>
		/// returns the Online type of this Online user
		/// </summary>
		public abstract HdUserType Type {get;}

		/// <summary>
		/// returns the encoded string representation of the name
		/// </summary>
		public virtual string GetEncodedName() { return UserName; }

        /// <summary>
        /// Sorts users by UserName with the culture-sensitive string comparison. A null other or a
        /// null UserName throws.
        /// </summary>
        public virtual int CompareTo(HdUser other)
        {
            return UserName.CompareTo(other.UserName);
        }

		public override string ToString()
		{
			return UserName;
		}
	}	
}
