/*
 * Defines fixed-layout records that each pair a value with a count and mirror native structures.
 * It also holds two small serializable request and message classes, and the DataType extension
 * methods that classify, size, convert and name data types. Apart from a set of named members, a
 * DataType value encodes a family in its high bits and a parameter in its low 16 bits: sized 8-bit
 * strings from 0x00100000, sized wide strings from 0x00200000, char arrays from 0x00400000, and
 * unsigned integers of 2 to 31 bits at 0x00800000 plus the bit count. The predicates, GetSize,
 * GetStringLength and the two string conversions each decode these same ranges on their own, so
 * they stay consistent only if a change to a range is made in all of them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using qualelia.Utility;

namespace qualelia
{
    // isysdef.h: #pragma pack( push, 1 ) 
    // Note that these definitions must be identical to the definitions in isysdef.h
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BoolData
    {
        /// <summary>
        /// Bit 14 marks the value as valid and bit 15 holds it, set meaning 1. The low 14 bits hold
        /// a count from 0 to 16383.
        /// </summary>
        public UInt16 data;   /* top 2 bits are value, rest is count */
        /// <summary>
        /// The signed argument is reinterpreted bit for bit, so -1 becomes 0xFFFF: count 16383,
        /// valid, value 1.
        /// </summary>
        public BoolData(Int16 d)
        {
            data = (UInt16)d;
        }

        public int Count
        {
            get { return data & 0x3FFF; }
            // Keeps both flag bits and masks the new count to 14 bits, so 16384 is stored as 0 and
            // 16385 as 1.
            set { data = (UInt16)((data & 0xC000) | (value & 0x3FFF)); }
        }
        public float Value
        {
            // Validity is tested before the value bit, so an invalid word reads NaN whatever bit
            // 15 holds. For example, 0x4003 reads 0 with count 3, and 0xC003 reads 1 with count 3.
            get 
            {
                if ((data & 0x4000) == 0) //invalid?
                    return Single.NaN;
                if ((data & 0x8000) == 0) //0?
                    return 0.0f;
                return 1.0f; //1!
            }
            set
            {
                // NaN or either infinity clears both flag bits, which marks the word invalid while
                // the count survives.
                if (SingleEx.IsNaNOrInfinity(value))
                {
                    data &= 0x3FFF;
                    return;
                }
                // Zero clears the value bit and sets the valid bit. Any other finite value,
                // negative ones included, sets both bits, so -2.5 reads back as 1.
                if (value == 0)
                    data = (UInt16)((data & 0x7FFF) | 0x4000);
                else
                    data = (UInt16)(data | 0xC000);
            }
        }
        
        public static BoolData InvalidData
        {
            // An all-zero word has count 0 and is invalid, so Value reads NaN.
            get { return new BoolData(0); }
        }
    }

    /* UINT16(INT16) datatype; no scaling point*/
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Int16Data
    {
        /// <summary>
        /// The count byte comes first. Under Pack = 1 the struct marshals as 3 bytes with no
        /// padding.
        /// </summary>
        public byte Count;
        public Int16 Value;
        public Int16Data(byte count, Int16 val)
        {
            Count = count;
            Value = val;
        }   
   
        public static Int16Data InvalidData
        {
            // Invalid is marked by a count of 255, the byte maximum. A value of 0 is also a normal
            // reading, so callers have to test the count.
            get { return new Int16Data(255, 0); }
        }
    }

    /// <summary>
    /// Same count-then-value shape as Int16Data, but with a 4-byte float, so it marshals as 5 bytes
    /// under Pack = 1.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RealData
    {
        public byte Count;
        public Single Value;
        public RealData(byte count, Single val)
        {
            Count = count;
            Value = val;
        }   
   
        public static RealData InvalidData
        {
            // The invalid marker sets both the 255 count and NaN, so a test on either field
            // detects it.
            get { return new RealData(255, Single.NaN); }
        }
    }
    /// <summary>
    /// Same shape with an 8-byte double, so it marshals as 9 bytes under Pack = 1.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct DoubleData
    {
        public byte Count;
        public Double Value;
        public DoubleData(byte count, Double val)
        {
            Count = count;
            Value = val;
        }   
   
        public static DoubleData InvalidData
        {
            get { return new DoubleData(255, Double.NaN); }
        }
    }
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Int64Data
    {
        public byte Count;
        public Int64 Value;
        public Int64Data(byte count, Int64 val)
        {
            Count = count;
            Value = val;
        }

        public static Int64Data InvalidData
        {
            // An Int64 has no NaN, so Int64.MinValue serves as the invalid value beside the 255
            // count.
            get { return new Int64Data(255, Int64.MinValue); }
        }
    }

    /// <summary>
    /// Pairs a signal identifier with a valid flag, which the constructor leaves false.
    /// </summary>
    [Serializable]
    public class SignalRequest
    {
        public SignalId signalId;
        public bool valid;
        public SignalRequest(SignalId id)
        {
            signalId = id;
        }
    }

    /// <summary>
    /// Carries a request id, a system time, a TimeRange and an array of arrays; this class does not
    /// fix the arrays' element types or their number.
    /// </summary>
    [Serializable]
    public class IoDataMessage
    {
        public int requestId;
        public Int64 systemTime;
        public TimeRange timeRange;
        public Array[] data;
    }

    public static class DataTypeExt
    {
        /// <summary>
        /// Besides the two unsized string members, any value with a bit in 0x00700000 counts as
        /// text. That covers the sized string, sized wide string and char array ranges, while UIntX
        /// values at 0x00800000 fall outside the mask.
        /// </summary>
        public static bool IsText(this DataType type)
        {
            if (type == DataType.dtString || type == DataType.dtWString)
                return true;
            if (((int)type & 0x00700000) != 0)
                return true;
            return false;
        }

        public static bool IsDigital(this DataType type)
        {
            return type == DataType.dtBool;
        }

        /// <summary>
        /// Membership is a fixed list: the 32- and 64-bit integer types in both byte orders,
        /// dtDouble and dtDoubleBig, dtCamera, dtWGS84, and the three 64-bit double types. dtFloat,
        /// the 16-bit types, and all string and UIntX types return false.
        /// </summary>
        public static bool RequiresDouble(this DataType type)
        {
            switch (type)
            {
                case DataType.dtUInt32:
                case DataType.dtInt32:
                case DataType.dtInt32Big:
                case DataType.dtUInt32Big:
                case DataType.dtDouble:
                case DataType.dtCamera:
                case DataType.dtWGS84:
                case DataType.dtInt64:
                case DataType.dtDoubleBig:
                case DataType.dtInt64Big:
                case DataType.dtInt64Double:
                case DataType.dtUInt64Double:
                case DataType.dtUInt64DoubleBig:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsAnalog(this DataType type)
        {
            // Zero is excluded before the text test. After that, every non-text value counts as
            // analog, including undefined enum values and UIntX types.
            if (type == 0)
                return false;
            if (type.IsText())
                return false;
            return true;
        }

        public static bool IsScaledType(this DataType type)
        {
            // Returns true only for the listed integer encodings. dtUInt20, dtInt24, the floating
            // types, strings and UIntX types return false.
            switch (type)
            {
                case DataType.dtInt16:
                case DataType.dtUInt32:
                case DataType.dtByte:
                case DataType.dtUInt16:
                case DataType.dtInt32:
                case DataType.dtInt16Big:
                case DataType.dtUInt16Big:
                case DataType.dtInt32Big:
                case DataType.dtUInt32Big:
                case DataType.dtInt16Dual:
                case DataType.dtSInt8:
                case DataType.dtInt64:
                case DataType.dtInt64Big:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsUIntX(this DataType type)
        {
            int val = (int)type;
            // Accepts bit counts 2 through 31; the strict lower bound rejects 1. ConvertFromString
            // maps widths 8, 16 and 32 to native types before building a UIntX value.
            return val > 0x00800001 && val <= 0x0080001F;
        }

        public static uint GetUIntXMask(this DataType type)
        {
            // Assumes type is a UIntX; for any other value the bit count from GetUIntXNrBits has
            // no meaning.
            return GetUIntXMask(type.GetUIntXNrBits());
        }

        public static uint GetUIntXMask(int nrBits)
        {
            // A C# shift on a 32-bit value uses only the low five bits of the count, so 1u << 32
            // would give 1 and the mask would be 0. That is why 32 is handled apart. For example,
            // 12 bits gives 0xFFF.
            return nrBits == 32 ? UInt32.MaxValue : (1u << nrBits) - 1;
        }

        public static int GetUIntXNrBits(this DataType type)
        {
            // Plain subtraction with no range check; for example, 0x0080000C gives 12.
            return (int)type - 0x00800000;
        }

        public static DataType GetUIntXType(int nrBits)
        {
            // Inverse of GetUIntXNrBits; the result is not checked with IsUIntX.
            return (DataType)(0x00800000 + nrBits);
        }

        public static DataType GetUIntXNativeDataType(int nrBits)
        {
            // Picks the native container for a bit count: exactly 20 gives dtUInt20, up to 16
            // gives dtUInt16, and anything larger gives dtUInt32. So 12 maps to dtUInt16 and 24
            // maps to dtUInt32.
            return nrBits == 20 ? DataType.dtUInt20 : (nrBits <= 16 ? DataType.dtUInt16 : DataType.dtUInt32);
        }

        public static bool IsString(this DataType type)
        {
            // Unlike IsStringWithLength, this also accepts the unsized dtString member.
            return type == DataType.dtString || ((int)type >= 0x00100000 && (int)type <= 0x0010FFFF);
        }

        public static bool IsWString(this DataType type)
        {
            return type == DataType.dtWString || ((int)type >= 0x00200000 && (int)type <= 0x0020FFFF);
        }

        public static bool IsCharArray(this DataType type)
        {
            // Char arrays have no unsized member, so only the encoded range counts.
            return (int)type >= 0x00400000 && (int)type <= 0x0040FFFF;
        }

        public static bool IsStringWithLength(this DataType type)
        {
            return (int)type >= 0x00100000 && (int)type <= 0x0010FFFF;
        }

        public static bool IsWStringWithLength(this DataType type)
        {
            return (int)type >= 0x00200000 && (int)type <= 0x0020FFFF;
        }

        /// <summary>
        /// Returns the low 16 bits for the three sized ranges and -1 for everything else, UIntX
        /// types included. For example, 0x00200050 gives 80, a count of characters rather than
        /// bytes.
        /// </summary>
        public static int GetStringLength(this DataType type)
        {
            if ((int)type >= 0x00100000 && (int)type <= 0x0010FFFF)
                return (int)type - 0x00100000;
            if ((int)type >= 0x00200000 && (int)type <= 0x0020FFFF)
                return (int)type - 0x00200000;
            if ((int)type >= 0x00400000 && (int)type <= 0x0040FFFF)
                return (int)type - 0x00400000;
            return -1;
        }

        public static DataType CreateStringType(bool bUnicode, int maxLength)
        {
            // The length must fit the 16-bit field of the encoding, because a larger value would
            // spill into the family bits.
            if (maxLength > 0xFFFF)
                throw new ArgumentOutOfRangeException("maxLength");

            // A negative maxLength selects the unsized member, and zero gives a sized type of
            // length 0. For example, (false, 80) gives 0x00100050, which ConvertToString shows as
            // STRING[80].
            if (bUnicode)
            {
                if (maxLength >= 0)
                    return (DataType)(0x00200000 + maxLength);
                return DataType.dtWString;
            }
            else
            {
                if (maxLength >= 0)
                    return (DataType)(0x00100000 + maxLength);
                return DataType.dtString;
            }
        }

        /// <summary>
        /// Byte sizes indexed directly by the enum's integer value, so the order of the 38 entries
        /// must match the DataType member values below 38.
        /// </summary>
        private static readonly int[] Incr = new int[]{ 
			4, 2, 4, 4, 1, 2, 4, 4, 2, 2,
			4, 4, 4, 4, 8, 8, 2, 4, 8, 8,
			4, 3, 4, 4, 8, 2, 4, 1, 4, 4,
			2, 8, 8, 8, 8, 8, 8, 8
        };

        /// <summary>
        /// Values below 38 come from Incr. Sized strings and char arrays give their length in
        /// bytes, and wide strings give twice their length. UIntX rounds bits up to whole bytes: 12
        /// bits gives (12 + 7) / 8 = 2, and 20 bits gives 3. Any other value returns 0.
        /// </summary>
        public static int GetSize(this DataType type)
        {
            int val = (int)type;
            if (val < Incr.Length)
                return Incr[val];
            if ((int)type >= 0x00100000 && (int)type <= 0x0010FFFF)
                return val - 0x00100000;
            if ((int)type >= 0x00200000 && (int)type <= 0x0020FFFF)
                return (val - 0x00200000) * 2;
            if ((int)type >= 0x00400000 && (int)type <= 0x0040FFFF)
                return val - 0x00400000;
            if (val > 0x00800001 && val <= 0x0080001F)
                return (type.GetUIntXNrBits() + 7) / 8;
            return 0;
        }

        public static bool IsBigEndian(this DataType type)
        {
            return type == DataType.dtInt16Big ||
                   type == DataType.dtUInt16Big ||
                   type == DataType.dtInt32Big ||
                   type == DataType.dtUInt32Big ||
                   type == DataType.dtFloatBig ||
                   type == DataType.dtInt64Big ||

                   type == DataType.dtRawS5RealBig ||
                   type == DataType.dtDoubleBig;
        }

        /// <summary>
        /// Maps each of eight big-endian types to its little-endian counterpart, and
        /// ConvertToBigEndian does the reverse over the same eight pairs. Any other type comes back
        /// unchanged, so both can be applied to any value without testing IsBigEndian first.
        /// </summary>
        public static DataType ConvertToLittleEndian(this DataType type)
        {
            switch (type)
            {
                case DataType.dtInt16Big: return DataType.dtInt16;
                case DataType.dtUInt16Big: return DataType.dtUInt16;
                case DataType.dtInt32Big: return DataType.dtInt32;
                case DataType.dtInt64Big: return DataType.dtInt64;
                case DataType.dtUInt32Big: return DataType.dtUInt32;
                case DataType.dtFloatBig: return DataType.dtFloat;
                case DataType.dtDoubleBig: return DataType.dtDouble;
                case DataType.dtRawS5RealBig: return DataType.dtRawS5Real;
                default: return type;
            }
        }

        public static DataType ConvertToBigEndian(this DataType type)
        {
            switch (type)
            {
                case DataType.dtInt16: return DataType.dtInt16Big;
                case DataType.dtUInt16: return DataType.dtUInt16Big;
                case DataType.dtInt32: return DataType.dtInt32Big;
                case DataType.dtUInt32: return DataType.dtUInt32Big;
                case DataType.dtInt64: return DataType.dtInt64Big;
                case DataType.dtFloat: return DataType.dtFloatBig;
                case DataType.dtDouble: return DataType.dtDoubleBig;
                case DataType.dtRawS5Real: return DataType.dtRawS5RealBig;
                default: return type;
            }
        }

        /// <summary>
        /// Named members get the fixed labels that typeStrings maps back. The encoded ranges are
        /// formatted with their length or bit count, so 0x00400020 gives CHAR[32] and 0x0080000C
        /// gives UINT12. Anything else falls back to the enum name.
        /// </summary>
        public static string ConvertToString(this DataType type)
        {
            switch (type)
            {
                case DataType.dtBool: return "BOOL";
                case DataType.dtByte: return "BYTE";
                case DataType.dtSInt8: return "SINT";
                case DataType.dtInt16: return "INT";
                case DataType.dtInt16Dual: return "INT (dual)";
                case DataType.dtUInt16: return "WORD";
                // This label is matched by a special case in ConvertFromString rather than by a
                // typeStrings key.
                case DataType.dtUInt20: return "dtUInt20";
                case DataType.dtInt24: return "INT24";
                case DataType.dtInt32: return "DINT";
                case DataType.dtUInt32: return "DWORD";
                // dtFloat and dtMeasurex share the label FLOAT, which ConvertFromString turns into
                // dtFloat, so dtMeasurex does not survive a round trip.
                case DataType.dtFloat:
                case DataType.dtMeasurex: return "FLOAT";
                case DataType.dtDouble: return "DOUBLE";
                case DataType.dtInt64: return "LINT";

                case DataType.dtInt16Big: return "INT_B";
                case DataType.dtUInt16Big: return "WORD_B";
                case DataType.dtInt32Big: return "DINT_B";
                case DataType.dtUInt32Big: return "DWORD_B";
                case DataType.dtFloatBig: return "FLOAT_B";
                case DataType.dtFpReal: return "FP_REAL";
                case DataType.dtRawS5Real: return "S5 FLOAT";
                case DataType.dtRawS5RealBig: return "S5 FLOAT_B";
                case DataType.dtDoubleBig: return "DOUBLE_B";
                case DataType.dtInt64Big: return "LINT_B";

                case DataType.dtWGS84: return "WGS 84";
                case DataType.dtString: return "STRING";
                case DataType.dtWString: return "WSTRING";
                case DataType.dtCamera: return "CAMERA";

                case DataType.dtInt64Double: return "LINT_D";
                case DataType.dtUInt64Double: return "ULINT_D";
                case DataType.dtUInt64DoubleBig: return "ULINT_D_B";

                default:
                    if (DataTypeExt.IsStringWithLength(type))
                    {
                        int length = (int)type - 0x00100000;
                        return "STRING[" + length.ToString() + "]";
                    }
                    if (DataTypeExt.IsWStringWithLength(type))
                    {
                        int length = (int)type - 0x00200000;
                        return "WSTRING[" + length.ToString() + "]";
                    }
                    if (DataTypeExt.IsCharArray(type))
                    {
                        int length = (int)type - 0x00400000;
                        return "CHAR[" + length.ToString() + "]";
                    }
                    if (DataTypeExt.IsUIntX(type))
                    {
                        int length = DataTypeExt.GetUIntXNrBits(type);
                        return "UINT" + length;
                    }
                    break;
            }
            return type.ToString();
        }

        /// <summary>
        /// The keys are the names that ConvertToString gives, compared without case, so the two
        /// convert back and forth; UInt20, sized strings and UIntX are parsed separately.
        /// </summary>
        private static readonly Dictionary<string, DataType> typeStrings = new Dictionary<string, DataType>(StringComparer.OrdinalIgnoreCase)
            {
                {"BOOL", DataType.dtBool},
                {"BYTE",DataType.dtByte},
                {"SINT",DataType.dtSInt8},
                {"INT",DataType.dtInt16},
                {"INT (dual)",DataType.dtInt16Dual},
                {"WORD",DataType.dtUInt16},
                {"INT24",DataType.dtInt24},
                {"DINT",DataType.dtInt32},
                {"DWORD",DataType.dtUInt32},
                {"LINT",DataType.dtInt64},
                {"FLOAT",DataType.dtFloat},
                {"DOUBLE",DataType.dtDouble},
                
                {"INT_B",DataType.dtInt16Big},
                {"WORD_B",DataType.dtUInt16Big},
                {"DINT_B",DataType.dtInt32Big},
                {"DWORD_B",DataType.dtUInt32Big},
                {"FLOAT_B",DataType.dtFloatBig},
                {"FP_REAL",DataType.dtFpReal},
                {"S5 FLOAT",DataType.dtRawS5Real},
                {"S5 FLOAT_B",DataType.dtRawS5RealBig},
                {"DOUBLE_B",DataType.dtDoubleBig},
                {"LINT_B",DataType.dtInt64Big},

                {"WGS 84",DataType.dtWGS84},
                {"STRING",DataType.dtString},
                {"WSTRING",DataType.dtWString},
                {"CAMERA",DataType.dtCamera},

                {"LINT_D",DataType.dtInt64Double},
                {"ULINT_D",DataType.dtUInt64Double},
                {"ULINT_D_B",DataType.dtUInt64DoubleBig}
            };

        public static string[] GetAllTypes()
        {
            // Lists only the fixed labels; sized strings, char arrays, UIntX types and dtUInt20
            // are not offered.
            return new List<string>(typeStrings.Keys).ToArray();
        }

        public static DataType ConvertFromString(string typeStr, out bool bOk)
        {
            // bOk becomes false only when every parse fails, and dtFloat is then returned as a
            // default, so callers must check bOk rather than the value.
            bOk = true;
            DataType ret;
            // The table lookup trims the input and ignores case, but the fallback branches below
            // test typeStr exactly as given. Their prefixes must therefore be upper case and carry
            // no padding.
            if (typeStrings.TryGetValue(typeStr.Trim().ToUpper(), out ret))
                return ret;
            else
            {
                if (typeStr.EndsWith("]"))
                {
                    if (typeStr.StartsWith("STRING["))
                    {
                        uint a;
                        // For STRING[80], which has length 10, this skips the 7-character prefix
                        // and drops the closing bracket. Substring(7, 2) gives 80, which produces
                        // 0x00100050.
                        if (uint.TryParse(typeStr.Substring(7, typeStr.Length - 8), out a))
                            return (DataType)(0x00100000 + a);
                    }
                    else if (typeStr.StartsWith("WSTRING["))
                    {
                        uint a;
                        if (uint.TryParse(typeStr.Substring(8, typeStr.Length - 9), out a))
                            return (DataType)(0x00200000 + a);
                    }
                    else if (typeStr.StartsWith("CHAR["))
                    {
                        uint a;
                        if (uint.TryParse(typeStr.Substring(5, typeStr.Length - 6), out a))
                            return (DataType)(0x00400000 + a);
                    }
                }
                else if (typeStr.StartsWith("UINT"))
                {
                    uint a;
                    // UINT12 gives 0x0080000C. Widths 8, 16 and 32 return the native types that
                    // ConvertToString labels BYTE, WORD and DWORD. Widths outside 2 to 31 fail
                    // IsUIntX and fall through to Enum.TryParse.
                    if (uint.TryParse(typeStr.Substring(4, typeStr.Length - 4), out a))
                    {
                        if (a == 8)
                            return DataType.dtByte;
                        if (a == 16)
                            return DataType.dtUInt16;
                        if (a == 32)
                            return DataType.dtUInt32;
                        DataType uintX = (DataType)(0x00800000 + a);
                        if (uintX.IsUIntX())
                            return uintX;
                    }
                }
                else if (typeStr == "dtUInt20")
                    return DataType.dtUInt20;
                // The last resort accepts enum member names, which matches ConvertToString's
                // fallback. As with Enum.TryParse in general, it also accepts numeric strings,
                // even for undefined values.
                if (Enum.TryParse<DataType>(typeStr, out ret))
                    return ret;
                bOk = false;
                return DataType.dtFloat;
            }
        }
    }
}
