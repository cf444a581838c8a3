using System;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    /// <summary>
    /// How the X values of a signal are stored: equidistant or not, over time or over length.
    /// </summary>
    [DataContract]
    public class DataTypeX : Enumeration
    {
        private DataTypeX(int index)
        {
            this.index = index;
        }

        public static explicit operator DataTypeX(int index)
        {
            return new DataTypeX(index);
        }

        public bool IsTime() => index == 0 || index == 1;
        public bool IsLength() => index == 2 || index == 3;
        public bool IsEquidistant => index == 0 || index == 2;

        public override string ToString()
        {
            switch (index)
            {
                case 0: return "EquiTime";
                case 1: return "NequiTime";
                case 2: return "EquiLength";
                case 3: return "NequiLength";
                default: return "?";
            }
        }

        public static DataTypeX EquiTime = new DataTypeX(0);
        public static DataTypeX NequiTime = new DataTypeX(1);
        public static DataTypeX EquiLength = new DataTypeX(2);
        public static DataTypeX NequiLength = new DataTypeX(3);
    }

    /// <summary>
    /// How the Y values of a signal are stored: plain values, runs (value + count) or Rle3
    /// compressed runs; the value type is the index modulo 10.
    /// </summary>
    [DataContract]
    public class DataTypeY : Enumeration
    {
        private static readonly string[] names = { "Bool", "Int16", "Int32", "Int64", "Float", "Double", "String" };

        private DataTypeY(int index)
        {
            this.index = index;
        }

        public static explicit operator DataTypeY(int index)
        {
            return new DataTypeY(index);
        }

        private int Value => index % 10;

        public bool IsBool() => Value == 0;
        public bool IsInt() => Value >= 1 && Value <= 3;
        public bool IsInt16() => Value == 1;
        public bool IsInt32() => Value == 2;
        public bool IsFloat() => Value == 4;
        public bool IsDouble() => Value == 5;
        public bool IsString() => Value == 6;
        public bool IsNumeric() => IsInt() || IsFloat() || IsDouble();
        public bool IsRun() => index >= 10 && index < 20;
        public bool IsRle3() => index >= 20;

        public override string ToString()
        {
            if (Value >= names.Length)
                return "?";
            return (IsRun() ? "Run" : IsRle3() ? "Rle3" : "") + names[Value];
        }

        public static DataTypeY Bool = new DataTypeY(0);
        public static DataTypeY Int16 = new DataTypeY(1);
        public static DataTypeY Int32 = new DataTypeY(2);
        public static DataTypeY Int64 = new DataTypeY(3);
        public static DataTypeY Float = new DataTypeY(4);
        public static DataTypeY Double = new DataTypeY(5);
        public static DataTypeY String = new DataTypeY(6);
        public static DataTypeY RunBool = new DataTypeY(10);
        public static DataTypeY RunInt16 = new DataTypeY(11);
        public static DataTypeY RunInt32 = new DataTypeY(12);
        public static DataTypeY RunInt64 = new DataTypeY(13);
        public static DataTypeY RunFloat = new DataTypeY(14);
        public static DataTypeY RunDouble = new DataTypeY(15);
        public static DataTypeY Rle3Bool = new DataTypeY(20);
        public static DataTypeY Rle3Int16 = new DataTypeY(21);
        public static DataTypeY Rle3Int32 = new DataTypeY(22);
        public static DataTypeY Rle3Int64 = new DataTypeY(23);
        public static DataTypeY Rle3Float = new DataTypeY(24);
        public static DataTypeY Rle3Double = new DataTypeY(25);
    }

    /// <summary>
    /// The storage type of an HD signal: its X and Y types. On the wire it is one short, X in the
    /// high byte and Y in the low byte.
    /// </summary>
    [DataContract]
    public class DataType : IEquatable<DataType>
    {
        [DataMember]
        public DataTypeX X;
        [DataMember]
        public DataTypeY Y;

        public DataType(DataTypeX x, DataTypeY y)
        {
            X = x;
            Y = y;
        }

        public short ToShort() => (short)(((int)X << 8) | (int)Y);

        public static DataType FromShort(short value) => new DataType((DataTypeX)((value >> 8) & 0xFF), (DataTypeY)(value & 0xFF));

        /// <summary>
        /// True when values of this type can be shown as the logical type: time types need a time
        /// X, length types a length X; digital and bit-decoded ones need bool or integer values,
        /// text needs strings, analog any number, camera integers.
        /// </summary>
        public bool CanRepresent(LogicalType type)
        {
            if (type == null || X == null || Y == null)
                return false;
            if (type == LogicalType.Event || type == LogicalType.DynEvent || type == LogicalType.TimePeriod)
                return true;
            bool time = type == LogicalType.TimeAnalog || type == LogicalType.TimeDigital || type == LogicalType.TimeText
                || type == LogicalType.TimeBitDec || type == LogicalType.TimeCamera;
            if (time ? !X.IsTime() : !X.IsLength())
                return false;
            if (type == LogicalType.TimeText || type == LogicalType.LengthText)
                return Y.IsString();
            if (type == LogicalType.TimeCamera || type == LogicalType.LengthCamera)
                return Y.IsInt();
            if (type.IsDigital())
                return Y.IsBool() || Y.IsInt();
            return Y.IsNumeric() || Y.IsBool();
        }

        public bool Equals(DataType other) => !(other is null) && X == other.X && Y == other.Y;
        public override bool Equals(object obj) => Equals(obj as DataType);
        public override int GetHashCode() => ToShort();
        public override string ToString() => X + "/" + Y;
    }
}
