/*
 * Packs a signal or subsignal address into one 64-bit value: subsignal number in bits 0-13, the
 * id's own digital flag in bit 14, the subsignal flag in bit 15, signal number in bits 16-34, the
 * parent's digital flag in bit 35 and module number in bits 36-55. Properties read and write these
 * fields in place. Parse and ToString convert to and from text such as 3.7 or 3:7.2, where a dot
 * marks digital and a colon analog. Equality, hashing and ordering use only the packed value, so
 * ids sort by module, then parent flag, then signal number, with a signal before its subsignals.
 */
using System;
using System.Diagnostics;

namespace qualelia
{
	/// <summary>
	/// Unique identification of a signal or subsignal.
	/// Implemented as "struct" instead "class" because of performance reasons.
	/// </summary>
	[Serializable]
	public struct SignalId : IComparable, IComparable<SignalId>
	{
		/// <summary>
        /// Contains the Module nr, the Signal Number, the type of the signal and that of the parent
		/// </summary>
        private ulong compactNr;

        /// <summary>
        /// For a top-level id the digital flag is written to bits 14 and 35 together, so both bits
        /// agree. A subsignal keeps the parent's state in bit 35 and its own in bit 14.
        /// </summary>
        private const ulong maskDig = 0x0000000000004000;
        private const ulong maskParDig = 0x0000000800000000;
        private const ulong maskTotalDig = 0x0000000800004000;
        private const ulong maskMod = 0x00FFFFF000000000;
        private const ulong maskSig = 0x00000007FFFF0000;
        private const ulong maskIsSub = 0x0000000000008000;
        private const ulong maskSub = 0x0000000000003FFF;

	    public SignalId(int modNr, int sigNr, bool dig)
	    {
            // A struct constructor must assign every field before the property setters may be
            // used. The setters then mask and place each part.
            compactNr = 0;
	        ModuleNr = (uint) modNr;
	        SignalNr = (uint) sigNr;
	        Digital = dig;
	    }

        public SignalId(SignalId parent, int subNr, bool dig)
        {
            // Copies the parent's module, signal and digital bits, sets the subsignal flag, and
            // keeps only the low 14 bits of subNr; for example, 16385 becomes 1.
            compactNr = (parent.compactNr & ~maskSub) | maskIsSub | ((uint)subNr & maskSub);
            if (dig)
                compactNr |= maskDig;
            else
                compactNr &= ~maskDig;
        }

        /// <summary>
        /// SignalId created from compactNr directly without transformation
        /// </summary>
        /// <param name="compactNr"></param>
        public SignalId(ulong compactNr)
        {
            this.compactNr = compactNr;
        }

		/// <summary>
		/// The CompactNr, round flattened
		/// </summary>
		public ulong CompactNr
		{
			get
			{
				return compactNr;
			}
			set
			{
                compactNr = value;
			}
		}

		/// <summary>
		/// The module number (first number of the id)
		/// </summary>
		public uint ModuleNr
		{
			get
			{
                // Shifts the masked bits back down, so module 3, stored as 3 << 36, reads as 3.
                return (uint)((compactNr & maskMod)>>36);
			}
			set
			{
                // Keeps only the low 20 bits, so 1048577 is stored as 1. The other fields are left
                // untouched.
                compactNr = (compactNr & ~maskMod) | ((ulong)(value & 0xFFFFF) << 36);
			}
		}

		/// <summary>
		/// The Signal number (second number of the id)
		/// </summary>
		public uint SignalNr
		{
			get
			{
                return (uint)((compactNr & maskSig)>>16);
			}
			set
			{
                // Keeps only the low 19 bits, so values above 524287 wrap around.
                compactNr = (compactNr & ~maskSig) | ((ulong)(value & 0x7FFFF) << 16);
			}
		}

		/// <summary>
		/// The SubSignalNumber (thrid number of the id)
		/// </summary>
		public uint SubSignalNr
		{
            get
            {
                return (uint)(compactNr & maskSub);
            }
            set
			{
                compactNr = (compactNr & ~maskSub) | ((uint)value & 0x3FFF);
			}
		}

        /// <summary>
		/// Whether Signal is Digital or Analog
		/// </summary>
        public bool Digital
        {
			get
			{
                return (compactNr & maskDig) != 0;
			}
			set
			{
                // Which bits change depends on IsSubSignal at the time of the call. Callers that
                // build a subsignal therefore set IsSubSignal first, as Parse does.
                if (IsSubSignal)
                {
                    if (value)
                        compactNr |= maskDig;
                    else
                        compactNr &= ~maskDig;                    
                }
                else if (value)
                    compactNr |= maskTotalDig;
                else
                    compactNr &= ~maskTotalDig;
            }
        }

		/// <summary>
		/// Whether the parent Signal is Digital or Analog
		/// </summary>
		public bool ParentDigital
		{
			get
			{
                return (compactNr & maskParDig) != 0;
			}
			set
			{
                // On a top-level id this writes bits 14 and 35 together, the same as the Digital
                // setter.
                if (IsSubSignal)
                {
                    if (value)
                        compactNr |= maskParDig;
                    else
                        compactNr &= ~maskParDig;                    
                }
                else if (value)
                    compactNr |= maskTotalDig;
                else
                    compactNr &= ~maskTotalDig;
            }
		}

        public bool IsSubSignal
        {
            get
            {
                return (compactNr & maskIsSub) != 0;
            }
            set
            {
                if (value)
                    compactNr |= maskIsSub;
                else
                    compactNr &= ~maskIsSub;

            }
        }

        public SignalId ParentId
        {
            get 
            {
                // Strips the subsignal flag and number, then copies bit 35 into bit 14. The result
                // equals a top-level id built by the first constructor; for example, 3.7:2 yields
                // 3.7 with both digital bits set.
                ulong mask = maskIsSub | maskSub;
                ulong x = compactNr & (~mask);
                if (ParentDigital)
                    return new SignalId(x | maskDig);
                else
                    return new SignalId(x & ~maskDig);
            }
        }

        public string IdString
        {
            get
            {
                return InternalToString();
            }
        }

        public override string ToString()
		{
			return "[" + InternalToString() + "]";
		}

        private string InternalToString()
        {
            // A subsignal prints module, parent separator, signal, its own separator and subsignal
            // number, for example 3.7:2. A top-level id prints module, separator and signal, for
            // example 3:7.
            if (IsSubSignal)
                return string.Format("{0}{1}{2}{3}{4}",
                                     ModuleNr,
                                     ParentDigital ? '.' : ':',
                                     SignalNr,
                                     Digital ? '.' : ':',
                                     SubSignalNr);
            else
                return string.Format("{0}{1}{2}",
                                     ModuleNr,
                                     Digital ? '.' : ':',
                                     SignalNr);
        }

        /// <summary>
        /// Built through the ordinary constructor as an analog top-level id.
        /// </summary>
        public static readonly SignalId Unassigned = new SignalId(65534, 259543, false);

        private enum ParseState { FirstModuleNr, NextModuleNr, FirstSignalNr, NextSignalNr, FirstSubSignalNr, NextSubSignalNr };

        /// <summary>
        /// Tries to parse a string into a signal id, return an empty signal if it fails
        /// </summary>
        /// <param name="idString"></param>
        /// <returns></returns>
        public static SignalId Parse(string idString)
        {
            bool ok;
            return Parse(idString, out ok, true);
        }

        /// <summary>
        /// Tries to parse a string into a signal id, return an empty signal if it fails.
        /// Can also parse ids without brackets.
        /// </summary>
        /// <param name="idString"></param>
        /// <returns></returns>
        public static SignalId Parse(string idString, bool bUseBrackets)
        {
            bool ok;
            return Parse(idString, out ok, bUseBrackets);
        }

        public static SignalId Parse(string idString, out bool ok)
        {
            return Parse(idString, out ok, true);
        }

        public static SignalId Parse(string idString, out bool ok, bool bUseBrackets)
        {
            // On any failure the partly filled id is returned with ok false; for example, [3:x]
            // yields module 3 and signal 0. A null string throws inside the try and yields the
            // default id, which prints 0:0.
            SignalId id = new SignalId();
            ok = false;
            try
            {
                if (idString.Length == 0)
                    return id;

                int first = 0;
                int last = idString.Length;
                if (bUseBrackets)
                {
                    // When brackets are required, both the first and the last character must be
                    // brackets, and they are then skipped. An input of [] leaves no characters, so
                    // the loop ends in the start state and the parse fails.
                    if (!(idString[0] == '[' && idString[idString.Length - 1] == ']'))
                        return id;
                    first = 1;
                    --last;
                }

                ParseState state = ParseState.FirstModuleNr;
                int val = 0;
                for (int i = first; i < last; i++)
                {
                    char c = idString[i];
                    switch (state)
                    {
                        case ParseState.FirstModuleNr:
                            if (!char.IsDigit(c))
                                return id;
                            // Each number must start with a digit. Later digits accumulate in val,
                            // which is masked only when it is stored, so an overlong number keeps
                            // only its low bits.
                            val = c - '0';
                            state = ParseState.NextModuleNr;
                            break;
                        case ParseState.NextModuleNr:
                            if (char.IsDigit(c))
                                val = val * 10 + (c - '0');
                            else if (c == ':')
                            {
                                id.ModuleNr = (uint)val;
                                // IsSubSignal is still false here, so this sets or clears both
                                // digital bits. A top-level id therefore gets the right Digital
                                // value without another call.
                                id.ParentDigital = false;
                                state = ParseState.FirstSignalNr;
                            }
                            else if (c == '.')
                            {
                                id.ModuleNr = (uint)val;
                                id.ParentDigital = true;
                                state = ParseState.FirstSignalNr;
                            }
                            else
                                return id;
                            break;
                        case ParseState.FirstSignalNr:
                            if (!char.IsDigit(c))
                                return id;
                            val = c - '0';
                            state = ParseState.NextSignalNr;
                            break;
                        case ParseState.NextSignalNr:
                            if (char.IsDigit(c))
                                val = val * 10 + (c - '0');
                            else if (c == ':')
                            {
                                id.SignalNr = (uint)val;
                                // The subsignal flag is set before Digital so that Digital changes
                                // only bit 14 and the parent flag set at the module separator
                                // survives.
                                id.IsSubSignal = true;
                                id.Digital = false;
                                state = ParseState.FirstSubSignalNr;
                            }
                            else if (c == '.')
                            {
                                id.SignalNr = (uint)val;
                                id.IsSubSignal = true;
                                id.Digital = true;
                                state = ParseState.FirstSubSignalNr;
                            }
                            else
                                return id;
                            break;
                        case ParseState.FirstSubSignalNr:
                            if (!char.IsDigit(c))
                                return id;
                            val = c - '0';
                            state = ParseState.NextSubSignalNr;
                            break;
                        case ParseState.NextSubSignalNr:
                            {
                                if (!char.IsDigit(c))
                                    return id;
                                val = val * 10 + (c - '0');
                                break;
                            }
                        default:
                            Debug.Assert(false, "invalid parse state");
                            break;
                    }
                }

                // Only input that ends inside a signal or subsignal number is complete. [3.7]
                // stores signal 7 and [3.7:2] stores subsignal 2, while [3.] and [3.7:] end in a
                // start state and fail.
                if (state == ParseState.NextSignalNr)
                    id.SignalNr = (uint)val;
                else if (state == ParseState.NextSubSignalNr)
                    id.SubSignalNr = (uint)val;
                else
                    return id;  // error, weird format
                ok = true;
            }
            catch (Exception)
            {
            }
            return id;
        }

		/// <summary>
		/// Hashing, equality and every comparison operator use only the packed value, so two ids
		/// are equal exactly when every field and flag matches.
		/// </summary>
		public override int GetHashCode()
		{
			return CompactNr.GetHashCode();
		}
		public override bool Equals(object obj)
		{
			if (obj is SignalId)
			{
				SignalId o = (SignalId) obj;
				return compactNr == o.compactNr;
			}
			return false;
		}
        public bool Equals(SignalId id)
        {
            return compactNr == id.compactNr;
        }

		public static bool operator ==(SignalId id1, SignalId id2)
		{
            return id1.compactNr == id2.compactNr;
		}

        public static bool operator !=(SignalId id1, SignalId id2)
		{
            return id1.compactNr != id2.compactNr;
		}

        public static bool operator <(SignalId id1, SignalId id2)
		{
            return id1.compactNr < id2.compactNr;
		}

        public static bool operator <=(SignalId id1, SignalId id2)
		{
            return id1.compactNr <= id2.compactNr;
		}

        public static bool operator >(SignalId id1, SignalId id2)
		{
            return id1.compactNr > id2.compactNr;
		}

        public static bool operator >=(SignalId id1, SignalId id2)
		{
            return id1.compactNr >= id2.compactNr;
		}

        #region IComparable Members

        /// <summary>
        /// Unboxes obj, so a null or a value of another type throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SignalId)obj);
        }

        #endregion

        #region IComparable<SignalId> Members

        public int CompareTo(SignalId id)
        {
            if (compactNr > id.compactNr)
                return 1;
            if (compactNr < id.compactNr)
                return -1;
            return 0;
        }

        #endregion
    }
}
