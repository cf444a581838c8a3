using System;
using System.Reflection;

namespace S7_writer
{
    /// <summary>
    /// The operand and data type tables that S7Operand works on. An operand's index in
    /// OperandTypes is the number S7Operand tests (30 = T, 31 = Z, 32..37 LOGO, 38..57 S5);
    /// a data type's index in DataTypes is its S7DataTypeEnum value. Names are the internal
    /// German mnemonics (E = I, A = Q, Z = C).
    /// </summary>
    [Obfuscation(Exclude = true)]
    public static class S7
    {
        [Obfuscation(Exclude = true)]
        public class S7OperandType
        {
            public string name;

            /// <summary>-2 no address, -1 block (parent), 0 bit, else bytes.</summary>
            public int size;

            public int defaultDataType;

            public string parent;

            public S7CPUType cpuType;

            public int index;

            public S7OperandType(int index, string name, int size, int defaultDataType, S7CPUType cpuType, string parent)
            {
                this.index = index;
                this.name = name;
                this.size = size;
                this.defaultDataType = defaultDataType;
                this.cpuType = cpuType;
                this.parent = parent;
            }
        }

        [Obfuscation(Exclude = true)]
        public class S7Type
        {
            public int type;

            public int size;

            public string name;

            public double minScale;

            public double maxScale;

            public S7Type(S7DataTypeEnum type, int size, string name, double minScale, double maxScale)
            {
                this.type = (int)type;
                this.size = size;
                this.name = name;
                this.minScale = minScale;
                this.maxScale = maxScale;
            }

            /// <summary>
            /// Orders two indices into DataTypes by type name, for the lists shown to the user.
            /// </summary>
            public static int Compare(int a, int b)
            {
                return string.Compare(DataTypes[a].name, DataTypes[b].name, StringComparison.OrdinalIgnoreCase);
            }
        }

        private const S7CPUType Cpu200 = S7CPUType.S7_200;
        private const S7CPUType Cpu300 = S7CPUType.S7_300_400 | S7CPUType.S7_TIA | S7CPUType.SIMOTION;
        private const S7CPUType CpuIO = Cpu200 | Cpu300;
        private const S7CPUType CpuIO5 = CpuIO | S7CPUType.S5;
        private const S7CPUType CpuDB = CpuIO | S7CPUType.SINAMICS;
        private const S7CPUType Logo = S7CPUType.Logo;
        private const S7CPUType S5 = S7CPUType.S5;

        public static readonly S7Type[] DataTypes = new S7Type[17]
        {
            new S7Type(S7DataTypeEnum.S7Bool, 0, "Bool", 0.0, 1.0),
            new S7Type(S7DataTypeEnum.S7Byte, 1, "Byte", 0.0, 255.0),
            new S7Type(S7DataTypeEnum.S7Word, 2, "Word", 0.0, 65535.0),
            new S7Type(S7DataTypeEnum.S7DWord, 4, "DWord", 0.0, 4294967295.0),
            new S7Type(S7DataTypeEnum.S7Int, 2, "Int", -32768.0, 32767.0),
            new S7Type(S7DataTypeEnum.S7DInt, 4, "DInt", -2147483648.0, 2147483647.0),
            new S7Type(S7DataTypeEnum.S7Real, 4, "Real", -3.402823466e38, 3.402823466e38),
            new S7Type(S7DataTypeEnum.S7Char, 1, "Char", 0.0, 255.0),
            // S5TIME in seconds: at most 999 x 10 s.
            new S7Type(S7DataTypeEnum.S7Timer, 2, "Timer", 0.0, 9990.0),
            // BCD counter value.
            new S7Type(S7DataTypeEnum.S7Counter, 2, "Counter", 0.0, 999.0),
            // TIME in milliseconds.
            new S7Type(S7DataTypeEnum.S7Time, 4, "Time", -2147483648.0, 2147483647.0),
            new S7Type(S7DataTypeEnum.S7SInt, 1, "SInt", -128.0, 127.0),
            new S7Type(S7DataTypeEnum.S7USInt, 1, "USInt", 0.0, 255.0),
            new S7Type(S7DataTypeEnum.S7UInt, 2, "UInt", 0.0, 65535.0),
            new S7Type(S7DataTypeEnum.S7UDInt, 4, "UDInt", 0.0, 4294967295.0),
            // 8 bytes from a byte address (no operand is 8 bytes wide).
            new S7Type(S7DataTypeEnum.S7LReal, 8, "LReal", -1.7976931348623157e308, 1.7976931348623157e308),
            // S5 floating point (KG): 8-bit exponent, 24-bit mantissa.
            new S7Type(S7DataTypeEnum.S5Real, 4, "S5Real", -1.7014118e38, 1.7014118e38)
        };

        public static readonly S7OperandType[] OperandTypes = new S7OperandType[59]
        {
            new S7OperandType(0, "E", 0, 0, CpuIO5, null),
            new S7OperandType(1, "A", 0, 0, CpuIO5, null),
            new S7OperandType(2, "M", 0, 0, CpuIO, null),
            new S7OperandType(3, "EB", 1, 1, CpuIO5, null),
            new S7OperandType(4, "AB", 1, 1, CpuIO5, null),
            new S7OperandType(5, "MB", 1, 1, CpuIO, null),
            new S7OperandType(6, "EW", 2, 4, CpuIO5, null),
            new S7OperandType(7, "AW", 2, 4, CpuIO5, null),
            new S7OperandType(8, "MW", 2, 4, CpuIO, null),
            new S7OperandType(9, "ED", 4, 6, CpuIO5, null),
            new S7OperandType(10, "AD", 4, 6, CpuIO5, null),
            new S7OperandType(11, "MD", 4, 6, CpuIO, null),
            new S7OperandType(12, "PEB", 1, 1, Cpu300 | S5, null),
            new S7OperandType(13, "PAB", 1, 1, Cpu300 | S5, null),
            new S7OperandType(14, "PEW", 2, 4, Cpu300, null),
            new S7OperandType(15, "PAW", 2, 4, Cpu300, null),
            new S7OperandType(16, "PED", 4, 6, Cpu300, null),
            new S7OperandType(17, "PAD", 4, 6, Cpu300, null),
            new S7OperandType(18, "DB", -1, 4, CpuDB, null),
            new S7OperandType(19, "DBX", 0, 0, CpuDB, "DB"),
            new S7OperandType(20, "DBB", 1, 1, CpuDB, "DB"),
            new S7OperandType(21, "DBW", 2, 4, CpuDB, "DB"),
            new S7OperandType(22, "DBD", 4, 6, CpuDB, "DB"),
            // S7-200 variable memory (V) and sequence control relays (S). Instance DBs are
            // addressed as DB.
            new S7OperandType(23, "V", 0, 0, Cpu200, null),
            new S7OperandType(24, "VB", 1, 1, Cpu200, null),
            new S7OperandType(25, "VW", 2, 4, Cpu200, null),
            new S7OperandType(26, "VD", 4, 6, Cpu200, null),
            new S7OperandType(27, "S", 0, 0, Cpu200, null),
            // S7-200 timers and counters: 16-bit current values, numbered 0..255.
            new S7OperandType(28, "T", 2, 4, Cpu200, null),
            new S7OperandType(29, "Z", 2, 4, Cpu200, null),
            new S7OperandType(30, "T", 2, 8, Cpu300 | S5, null),
            new S7OperandType(31, "Z", 2, 9, Cpu300 | S5, null),
            // LOGO! items are counted from 1 (I1..I24, Q1..Q16, M1..M27, AI1..AI8, AQ1..AQ2, AM1..AM16).
            new S7OperandType(32, "I", 0, 0, Logo, null),
            new S7OperandType(33, "Q", 0, 0, Logo, null),
            new S7OperandType(34, "M", 0, 0, Logo, null),
            new S7OperandType(35, "AI", 2, 4, Logo, null),
            new S7OperandType(36, "AQ", 2, 4, Logo, null),
            new S7OperandType(37, "AM", 2, 4, Logo, null),
            // S5 flags (English F, FY, FW, FD) and S flags.
            new S7OperandType(38, "M", 0, 0, S5, null),
            new S7OperandType(39, "MB", 1, 1, S5, null),
            new S7OperandType(40, "MW", 2, 4, S5, null),
            new S7OperandType(41, "MD", 4, 5, S5, null),
            new S7OperandType(42, "S", 0, 0, S5, null),
            new S7OperandType(43, "SY", 1, 1, S5, null),
            new S7OperandType(44, "SW", 2, 4, S5, null),
            new S7OperandType(45, "SD", 4, 5, S5, null),
            // S5 data blocks are word addressed: D n.0..15, DL/DR left and right byte, DW, DD.
            new S7OperandType(46, "DB", -1, 4, S5, null),
            new S7OperandType(47, "D", 0, 0, S5, "DB"),
            new S7OperandType(48, "DL", 1, 1, S5, "DB"),
            new S7OperandType(49, "DR", 1, 1, S5, "DB"),
            new S7OperandType(50, "DW", 2, 4, S5, "DB"),
            new S7OperandType(51, "DD", 4, 5, S5, "DB"),
            new S7OperandType(52, "DX", -1, 4, S5, null),
            new S7OperandType(53, "D", 0, 0, S5, "DX"),
            new S7OperandType(54, "DL", 1, 1, S5, "DX"),
            new S7OperandType(55, "DR", 1, 1, S5, "DX"),
            new S7OperandType(56, "DW", 2, 4, S5, "DX"),
            new S7OperandType(57, "DD", 4, 5, S5, "DX"),
            // Optimized block access (TIA): symbolic only, no absolute address.
            new S7OperandType(58, "OPT", -2, 4, S7CPUType.S7_TIA, null)
        };
    }
}
