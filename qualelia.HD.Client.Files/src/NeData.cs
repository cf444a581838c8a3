/*
 * Defines fixed layouts of a 32-bit timestamp word and a value, where the word packs a validity
 * flag and a time offset that each struct unpacks through the shared NeData interface.
 */
using System;

namespace qualelia.HD.Client.Files
{
    public interface NeData
    {
        bool Valid { get; }
        UInt32 Offset { get; }
    }

    public struct NeFloat:NeData
    {
        public UInt32 timestamp;
        public float value;

        /// <summary>
        /// Bit 31 is the validity flag, and the unsigned shift leaves only that bit.
        /// </summary>
        public bool Valid => (timestamp >> 31) == 1;

        /// <summary>
        /// Shifting left and then right clears bit 31 and keeps the low 31 bits, so 0x80000005
        /// gives Valid true and Offset 5.
        /// </summary>
        public UInt32 Offset => ((timestamp << 1) >> 1);

        public float Value => value;
    }

    public struct NeDouble : NeData
    {
        public UInt32 timestamp;
        public double value;

        public bool Valid => (timestamp >> 31) == 1;

        public UInt32 Offset => ((timestamp << 1) >> 1);

        public double Value => value;
    }
    public struct NeInt16 : NeData
    {
        public UInt32 timestamp;
        public Int16 value;

        public bool Valid => (timestamp >> 31) == 1;

        public UInt32 Offset => ((timestamp << 1) >> 1);

        public Int16 Value => value;
    }

    public struct NeInt32 : NeData
    {
        public UInt32 timestamp;
        public Int32 value;

        public bool Valid => (timestamp >> 31) == 1;

        public UInt32 Offset => ((timestamp << 1) >> 1);

        public Int32 Value => value;
    }

    public struct NeBool : NeData
    {
        public UInt32 value;

        /// <summary>
        /// Bits are packed differently here: bit 31 holds the value, bit 30 the validity flag.
        /// Bit 31 is masked off after the shift, so Valid depends on bit 30 alone.
        /// </summary>
        public bool Valid => ((value >> 30) & 1) == 1;

        /// <summary>
        /// Only the low 30 bits form the offset, so 0xC0000007 gives Value true, Valid true and
        /// Offset 7.
        /// </summary>
        public UInt32 Offset => (value & (UInt32)0x3FFFFFFF);

        public bool Value => (value >> 31) == 1;
    }
}
