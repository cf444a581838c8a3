/*
 * Identifies a measurement channel in one of two shapes: by module number, number in module and an
 * optional sub channel number with digital flags, or as an expression by expression number. In
 * either shape, -1 marks every unused number. The constructors set the fields for one shape, and
 * IsConsistent spells out which field combinations each shape allows. Equals and GetHashCode use
 * the identifying fields but ignore the tag, while CompareTo gives a full ordering that also uses
 * the tag. The comparison operators are built on CompareTo, so == can disagree with Equals.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
namespace qualelia.qualeliaFilesLiteDotNet
{
    /// <summary>
    /// an m2tb channel's ID
    /// </summary>
    public partial class ChannelID : IComparable<ChannelID>
    {
        /// <summary>
        /// Marks an unused module, channel, sub channel or expression number. The SubChannelNumber
        /// and ExpressionNumber setters turn every negative value into it, but the constructors
        /// store their arguments unchanged.
        /// </summary>
        int _invalidInt = -1;
        bool m_digital;
        /// <summary>
        /// Ordering flag that CompareTo uses instead of m_digital whenever either side is a sub
        /// channel. For plain channels and expressions, IsConsistent requires it to equal
        /// m_digital.
        /// </summary>
        bool m_digitalSort;
        string m_tag;
        int m_moduleNr;
        int m_nrInModule;
        int m_subChannelNr;
        /// <summary>
        /// Decides whether m_subChannelNr and m_digitalSort take part in equality, hashing and
        /// ordering.
        /// </summary>
        bool m_isSubChannel;
        /// <summary>
        /// When set, Equals and GetHashCode look only at the expression number, and module and
        /// channel numbers stay -1.
        /// </summary>
        bool m_isExpression;
        int m_expressionNr;
        internal bool m_bSuppresTag;

        /// <summary>
        /// real analogue channel ID constructor, which takes subchannelnumber
        /// </summary>
        /// <param name="moduleNumber"></param>
        /// <param name="numberInModule"></param>
        /// <param name="subChannelNumber"></param>
        /// <param name="digital"></param>
        public ChannelID(int moduleNumber, int numberInModule, int subChannelNumber, [MarshalAs(UnmanagedType.U1)] bool digital)
        {
            m_digital = digital; m_digitalSort = false;
            m_moduleNr = moduleNumber;
            m_nrInModule = numberInModule;
            m_subChannelNr = subChannelNumber;
            m_isSubChannel = false;
            m_isExpression = false;
            m_expressionNr = _invalidInt;
            // The later assignment wins, so this overload always builds a sub channel. A negative
            // subChannelNumber is stored as given rather than turned into -1 as the property
            // setter does.
            m_isSubChannel = true;
            m_tag = "";
            AssertConsistency();
        }

        /// <summary>
        /// real mixed channel ID constructor, which takes subchannelnumber and the digitalsort property
        /// </summary>
        /// <param name="moduleNumber"></param>
        /// <param name="numberInModule"></param>
        /// <param name="digitalSort"></param>
        /// <param name="subChannelNumber"></param>
        /// <param name="digital"></param>
        public ChannelID(int moduleNumber, int numberInModule, [MarshalAs(UnmanagedType.U1)] bool digitalSort, int subChannelNumber, [MarshalAs(UnmanagedType.U1)]bool digital)
        {
            m_digital = digital; m_digitalSort = digitalSort;
            m_moduleNr = moduleNumber;
            m_nrInModule = numberInModule;
            m_subChannelNr = subChannelNumber;
            m_isSubChannel = false;
            m_isExpression = false;
            m_expressionNr = _invalidInt;
            // Unlike the first sub channel constructor, the caller chooses digitalSort. For sub
            // channels it may differ from digital, so a digital sub channel can sort among the
            // non-digital ones.
            m_isSubChannel = true;
            m_tag = "";
            AssertConsistency();
        }

        /// <summary>
        /// real mixed channel ID constructor, which takes subchannelnumber and the digitalsort property
        /// </summary>
        /// <param name="moduleNumber"></param>
        /// <param name="numberInModule"></param>
        /// <param name="digitalSort"></param>
        /// <param name="subChannelNumber"></param>
        /// <param name="digital"></param>
        /// <param name="tag"></param>
        public ChannelID(int moduleNumber, int numberInModule, [MarshalAs(UnmanagedType.U1)] bool digitalSort, int subChannelNumber, [MarshalAs(UnmanagedType.U1)]bool digital, string tag)
        {
            m_digital = digital; m_digitalSort = digitalSort;
            m_moduleNr = moduleNumber;
            m_nrInModule = numberInModule;
            m_subChannelNr = subChannelNumber;
            m_isSubChannel = false;
            m_isExpression = false;
            m_expressionNr = _invalidInt;
            m_isSubChannel = true;
            // Null and empty tags both become an empty string, so the m_tag.CompareTo call in
            // CompareTo does not meet a null for IDs built here.
            m_tag = string.IsNullOrEmpty(tag) ? "" : tag;
            AssertConsistency();
        }

        /// <summary>
        /// real analogue or digital channel ID constructor
        /// </summary>
        /// <param name="moduleNumber"></param>
        /// <param name="numberInModule"></param>
        /// <param name="digital"></param>
        public ChannelID(int moduleNumber, int numberInModule, [MarshalAs(UnmanagedType.U1)] bool digital)
        {
            m_digital = digital; m_digitalSort = false;
            m_moduleNr = moduleNumber;
            m_nrInModule = numberInModule;
            m_subChannelNr = _invalidInt;
            m_isSubChannel = false;
            m_isExpression = false;
            m_expressionNr = _invalidInt;
            m_isSubChannel = false;
            // Plain channels must have digitalSort equal to digital (see IsConsistent). CompareTo
            // reads m_digitalSort when a plain channel meets a sub channel, so a plain digital
            // channel sorts like a digital-sorted sub channel.
            m_digitalSort = m_digital;
            m_tag = "";
            AssertConsistency();
        }

        /// <summary>
        /// real analogue or digital channel ID constructor
        /// </summary>
        /// <param name="moduleNumber"></param>
        /// <param name="numberInModule"></param>
        /// <param name="digital"></param>
        /// <param name="tag"></param>
        public ChannelID(int moduleNumber, int numberInModule, [MarshalAs(UnmanagedType.U1)] bool digital, string tag)
        {
            m_digital = digital; m_digitalSort = false;
            m_moduleNr = moduleNumber;
            m_nrInModule = numberInModule;
            m_subChannelNr = _invalidInt;
            m_isSubChannel = false;
            m_isExpression = false;
            m_expressionNr = _invalidInt;
            m_isSubChannel = false;
            // Keeps the same digitalSort rule as the untagged plain-channel constructor.
            m_digitalSort = m_digital;
            m_tag = string.IsNullOrEmpty(tag) ? "" : tag;
            AssertConsistency();
        }

        /// <summary>
        /// Builds an expression ID: all channel numbers are -1, it is not digital and not a sub
        /// channel. The expression number is stored without turning negatives into -1.
        /// </summary>
        internal ChannelID(int exprNr)
        {
            int exprNr1 = exprNr;
            m_digital = false; m_digitalSort = false;
            m_moduleNr = _invalidInt;
            m_nrInModule = _invalidInt;
            m_subChannelNr = _invalidInt;
            m_isSubChannel = false;
            m_isExpression = false;
            m_expressionNr = _invalidInt;
            m_isExpression = true;
            m_expressionNr = exprNr1;
            m_tag = "";
            AssertConsistency();
        }

        /// <summary>
        /// Leaves every number at -1 with both the expression and sub channel flags clear. m_tag is
        /// not assigned here and keeps its default null.
        /// </summary>
        private ChannelID()
        {
            m_digital = false; m_digitalSort = false;
            m_moduleNr = _invalidInt;
            m_nrInModule = _invalidInt;
            m_subChannelNr = _invalidInt;
            m_isSubChannel = false;
            m_isExpression = false;
            m_expressionNr = _invalidInt;
            IsConsistent();
        }

        /// <summary>
        /// Returns true only when the flags and numbers form a valid shape. An expression has no
        /// module, channel or sub channel number, is not a sub channel and has digitalSort equal to
        /// digital. A non-expression has expression number -1, and a plain channel has sub channel
        /// number -1 and digitalSort equal to digital. Example: module 2, channel 4, digital true,
        /// digitalSort false, not a sub channel fails the last rule.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool IsConsistent()
        {
            int invalid = _invalidInt;
            if (m_isExpression)
            {
                if (m_digitalSort != m_digital)
                    return false;
                if (m_isSubChannel)
                    return false;
                if (m_moduleNr != invalid)
                    return false;
                if (m_nrInModule != invalid)
                    return false;
                if (m_subChannelNr != invalid)
                    return false;
            }
            else
            {
                if (m_expressionNr != invalid)
                    return false;

            }
            if (m_isSubChannel == false)
            {
                if (m_digitalSort != m_digital)
                    return false;
                if (m_subChannelNr != invalid)
                    return false;
            }
            return true;
        }

        private void AssertConsistency()
        {
        }

        /// <summary>
        /// Module number of the channel.
        /// </summary>
        public int ModuleNumber
        {
            get { return m_moduleNr; }
            // Changing the module number changes the hash, equality and ordering of the ID, so it
            // must not change while the ID is a key in a hashed or sorted collection; the same
            // holds for the other identifying setters.
            set { m_moduleNr = value; }
        }
        /// <summary>
        /// Number of the channel in the module.
        /// </summary>
        public int NumberInModule
        {
            get { return m_nrInModule; }
            set { m_nrInModule = value; }
        }

        /// <summary>
        /// Sub channel number of the channel when handling subchannels.
        /// </summary>
        public int SubChannelNumber
        {
            get { return m_subChannelNr; }
            set
            {
                // Any negative value becomes -1 and clears IsSubChannel, while 0 or more marks the
                // ID as a sub channel. Example: -5 stores -1 with IsSubChannel false, and 3 stores
                // 3 with IsSubChannel true. digitalSort is left as it is.
                m_subChannelNr = value < 0 ? _invalidInt : value;
                m_isSubChannel = m_subChannelNr >= 0;
            }
        }

        /// <summary>
        /// Is the channel for digital purposes.
        /// </summary>
        public bool Digital
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_digital; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_digital = value; }
        }

        /// <summary>
        /// Use the channel in digital mode. Only for subchannels
        /// </summary>
        public bool DigitalSort
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_digitalSort; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_digitalSort = value; m_isSubChannel = true; }

        }

        /// <summary>
        /// is this a channel or subchannel?
        /// </summary>
        public bool IsSubChannel
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_isSubChannel; }
            // Only the flag changes and m_subChannelNr keeps its value. After clearing the flag,
            // that number stays stored but Equals and GetHashCode ignore it.
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_isSubChannel = value; }
        }

        /// <summary>
        /// returns true if this is an Expression
        /// </summary>
        public bool IsExpression
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_isExpression; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_isExpression = value; }
        }

        /// <summary>
        /// The Expression number relates to the Expression as defined in an .ifc file
        /// </summary>
        public int ExpressionNumber
        {
            get { return m_expressionNr; }
            set
            {
                // Works like SubChannelNumber: a negative value gives -1 and clears IsExpression,
                // and 0 or more sets it. Module and channel numbers are not reset.
                m_expressionNr = value < 0 ? _invalidInt : value;
                m_isExpression = m_expressionNr >= 0;
            }
        }

        /// <summary>
        /// the channel extra info tag
        /// </summary>
        public string Tag
        {
            get { return m_tag; }
            // Null becomes an empty string, keeping m_tag non-null for CompareTo.
            set { m_tag = String.IsNullOrEmpty(value) ? "" : value; GC.KeepAlive(this); }
        }

        /// <summary>
        /// The hash mixes only the fields that Equals compares, so IDs that Equals treats as
        /// equal hash the same: the tag is left out, and expressions hash by number alone.
        /// </summary>
        public override int GetHashCode()
        {   unchecked
            {
                int hash = 0;
                if (m_digital)
                    ++hash;
                // digitalSort counts only for sub channels, matching Equals, which compares it
                // only then.
                if (m_digitalSort && m_isSubChannel)
                    hash += 2;
                if (m_isSubChannel)
                    hash += 4;
                if (m_isExpression)
                {
                    // Expressions hash by number alone, as Equals compares only that. The * binds
                    // tighter than ^, so number 3 gives (3*239)^8 = 717^8 = 709.
                    return m_expressionNr * 239 ^ 8;
                }
                // unchecked lets the products wrap on overflow instead of throwing, and the sub
                // channel number enters only for sub channels. Example: module 0, channel 0,
                // digital sub channel 0 with digitalSort gives flags 1+2+4 = 7 and hash 0^0^7^0 =
                // 7.
                int hash2 = m_moduleNr * 1230013 ^ (m_isSubChannel ? m_subChannelNr * 5011 : 0) ^ hash ^
                       m_nrInModule * 98129;
                GC.KeepAlive(this);
                return hash2;
            }
        }

        /// <summary>
        /// Parses a string to a ChannelID object
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException">s is null reference</exception>
        /// <exception cref="FormatException">s could not be parsed</exception>
        public static ChannelID Parse(string s)
        {
            ChannelID id = null;
            if (s == null)
                throw new ArgumentNullException();
            id = null;
            // TryParse fills id through the ref parameter. A false return leads to a
            // FormatException whose message includes the input.
            if (TryParse(s, ref id))
                return id;
            throw new FormatException("Could not parse id: " + s);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool Equals(ChannelID a, ChannelID b)
        {
            // Two null references count as equal, but a null a and a non-null b do not.
            if (Object.ReferenceEquals(a, null))
                return Object.ReferenceEquals(b, null);
            return a.Equals(b);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Equals(ChannelID id)
        {
            // If parameter is null, return false.
            if (Object.ReferenceEquals(id, null))
                return false;

            // The expression flags must match first. Two expressions are equal when their numbers
            // match, whatever their digital flags and tags.
            bool expr = this.m_isExpression;
            if (expr != id.m_isExpression)
                return false;
            if (expr) // if this is an expression then don't check the other parameters
            {
                return m_expressionNr == id.m_expressionNr;
            }
            bool sc = this.m_isSubChannel;
            if (sc != id.m_isSubChannel)
                return false;

            int m = this.m_moduleNr;
            if (m != id.m_moduleNr)
                return false;
            int n = this.m_nrInModule;
            if (n != id.m_nrInModule)
                return false;
            bool d = this.m_digital;
            if (d != id.m_digital)
                return false;
            // Sub channel number and digitalSort are compared only for sub channels, whose flags
            // were checked equal above. The tag is never compared.
            if (sc)
            {
                int sci = this.m_subChannelNr;
                if (sci != id.m_subChannelNr)
                    return false;
                bool b = this.m_digitalSort;
                if (b != id.m_digitalSort)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Equals, from Object Newer Class version used, and returns false immediately when in bad type
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Equals(object obj)
        {
            // If parameter is null, return false.
            if (obj == null)
                return false;
            // The as cast gives null for any other type, and Equals(ChannelID) returns false for
            // null.
            ChannelID id = obj as ChannelID;
            return Equals(id);
        }

        /// <summary>
        /// Null sorts first, and all channels sort before all expressions. Expressions order by
        /// digital flag (non-digital first), then number, then tag. Channels order by module, then
        /// digital (both plain) or digitalSort (otherwise), then number in module, plain before sub
        /// channel, digital, sub channel number and tag.
        /// </summary>
        public virtual int CompareTo(ChannelID other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                GC.KeepAlive(this);
                return 1;
            }

            int expr = this.m_isExpression ? 1 : 0;
            int ot = other.m_isExpression ? 1 : 0;
            if (expr != ot)
                return expr > 0 ? 1 : -1;
            if (expr > 0)
            {
                int dig = this.m_digital ? 1 : 0;
                int odig = other.m_digital ? 1 : 0;
                if (dig != odig)
                    return dig > 0 ? 1 : -1;
                int exptmp = m_expressionNr;
                int oexp = other.m_expressionNr;
                if (exptmp != oexp)
                    return exptmp.CompareTo(oexp);
                int ret2 = m_tag.CompareTo(other.m_tag);
                GC.KeepAlive(this);
                return ret2;
            }
            int m = this.m_moduleNr;
            int om = other.m_moduleNr;
            if (m != om)
                return m.CompareTo(om);

            int sc = this.m_isSubChannel ? 1 : 0;
            int osc = other.m_isSubChannel ? 1 : 0;
            // With two plain channels the digital flag is checked before the number in module, so
            // in module 1 the analogue channel 5 sorts before the digital channel 2. If either
            // side is a sub channel, digitalSort decides instead.
            if (sc == 0 && osc == 0)
            {
                int dig = this.m_digital ? 1 : 0;
                int odig = other.m_digital ? 1 : 0;
                if (dig != odig)
                    return dig > 0 ? 1 : -1;
            }
            else
            {
                int ds = this.m_digitalSort ? 1 : 0;
                int ods = other.m_digitalSort ? 1 : 0;
                if (ds != ods)
                    return ds > 0 ? 1 : -1;
            }

            int n = this.m_nrInModule;
            int on = other.m_nrInModule;
            if (n != on)
                return n.CompareTo(on);

            // hierarchy is module - sub - digital -

            if (sc != osc)
                return sc > 0 ? 1 : -1;
            // Reached only when both sides share the sub channel flag, so the sub channel number
            // check below compares two sub channels.
            int dg = this.m_digital ? 1 : 0;
            int odg = other.m_digital ? 1 : 0;
            if (dg != odg)
                return dg > 0 ? 1 : -1;

            if (sc > 0)
            {
                int sci = this.m_subChannelNr;
                int osci = other.m_subChannelNr;
                if (sci != osci)
                    return sci.CompareTo(osci);
            }

            // The tag is the last tie-breaker, so IDs that Equals treats as equal can still
            // compare unequal here. For example, module 1 channel 2 tagged a sorts before the same
            // channel tagged b.
            int ret = m_tag.CompareTo(other.m_tag);
            GC.KeepAlive(this);
            return ret;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator ==(ChannelID a, ChannelID b)
        {

            // Unlike Equals, == goes through CompareTo, so differing tags make it false, as do
            // differing digital flags on expressions with the same number. Two nulls are equal.
            if (Object.ReferenceEquals(a, null))
                return Object.ReferenceEquals(b, null);
            return a.CompareTo(b) == 0;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator !=(ChannelID a, ChannelID b)
        {
            if (Object.ReferenceEquals(a, null))
                return !Object.ReferenceEquals(b, null);
            return a.CompareTo(b) != 0;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator <(ChannelID a, ChannelID b)
        {
            // Null is less than any non-null ID but not less than null, in line with CompareTo
            // ranking a non-null ID above null.
            if (Object.ReferenceEquals(a, null))
                return !Object.ReferenceEquals(b, null);
            return a.CompareTo(b) < 0;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator >(ChannelID a, ChannelID b)
        {
            // Null is never greater than anything.
            if (Object.ReferenceEquals(a, null))
                return false;
            return a.CompareTo(b) > 0;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator >=(ChannelID a, ChannelID b)
        {
            // null >= null is true, while null >= non-null is false.
            if (Object.ReferenceEquals(a, null))
                return Object.ReferenceEquals(b, null);
            return a.CompareTo(b) >= 0;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator <=(ChannelID a, ChannelID b)
        {
            // null <= anything is true.
            if (Object.ReferenceEquals(a, null))
                return true;
            return a.CompareTo(b) <= 0;
        }
    }
}
