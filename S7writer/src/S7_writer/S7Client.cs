#define DEBUG
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Reflection;
using System.Collections.Generic;
using System.Diagnostics;

namespace S7_writer
{
    /// <summary>
    /// Holds one controller operand, its parsed address, its bit and its data type. error stays
    /// true until a name parses fully.
    /// </summary>
    [Serializable, Obfuscation(Exclude = true)]
    public class S7Operand
    {
        protected bool error;
        protected int operandType;
        protected int dataType;
        protected int bitNr;
        protected S7CPUType cpuType;
        protected int[] address;
        protected string name;

        public S7Operand(S7Operand operand)
        {
            error = operand.error;
            operandType = operand.operandType;
            dataType = operand.dataType;
            bitNr = operand.bitNr;
            name = operand.name;
            cpuType = operand.cpuType;
            // A fresh two-element array, so the copy and the source never share address storage.
            address = new int[2] { operand.address[0], operand.address[1] };
        }

        public S7Operand(string symbolName, S7CPUType cpuType)
        {
            error = true;
            operandType = -1;
            dataType = -1;
            bitNr = -1;
            // cpuType must be set before GetInternalName and ParseName, because letter translation
            // and operand lookup both depend on it.
            this.cpuType = cpuType;
            address = new int[2];
            name = ParseName(GetInternalName(symbolName));
            // ParseName sets operandType. When no operand was found (-1), data type index 4 is
            // used.
            SetDataType((operandType >= 0) ? S7.OperandTypes[operandType].defaultDataType : 4);
        }

        public S7Operand(string symbolName, string datType)
        {
            error = true;
            operandType = -1;
            dataType = -1;
            bitNr = -1;
            // The CPU type is picked by comparing the symbol name with "OPT".
            cpuType = (symbolName != "OPT") ? S7CPUType.S7_300_400 : S7CPUType.S7_TIA;
            address = new int[2];
            name = ParseName(GetInternalName(symbolName));
            // This runs after parsing, so the size check in SetDataTypeAsString sees the parsed
            // operand type.
            SetDataTypeAsString(datType);
        }

        public S7Operand(string symbolName, int datType, S7CPUType cpuType)
        {
            error = true;
            operandType = -1;
            dataType = -1;
            bitNr = -1;
            this.cpuType = cpuType;
            address = new int[2];
            name = ParseName(GetInternalName(symbolName));
            SetDataType(datType);
        }

        public S7Operand(string symbolName, int datType)
        {
            error = true;
            operandType = -1;
            dataType = -1;
            bitNr = -1;
            cpuType = S7CPUType.S7_300_400;
            address = new int[2];
            name = ParseName(GetInternalName(symbolName));
            SetDataType(datType);
        }

        public S7Operand(string symbolName)
        {
            error = true;
            operandType = -1;
            dataType = -1;
            bitNr = -1;
            cpuType = S7CPUType.Any;
            address = new int[2];
            name = ParseName(GetInternalName(symbolName));
            SetDataType((operandType >= 0) ? S7.OperandTypes[operandType].defaultDataType : 4);
        }

        /// <summary>
        /// Returns indices into S7.DataTypes that fit this operand, sorted by S7Type.Compare. Type
        /// 16 is included only when bAllowS5Real is true, except in the branches for operand types
        /// 30 and 31.
        /// </summary>
        public int[] ListDataTypes([MarshalAs(UnmanagedType.U1)] bool bAllowS5Real)
        {
            List<int> list = new List<int>(S7.DataTypes.Length);
            if (name != null && operandType >= 0 && S7.OperandTypes[operandType].size >= 0)
            {
                switch (operandType)
                {
                    // Operand types 30 and 31 each allow just one data type, the first entry of
                    // type 8 or type 9.
                    case 30:
                        for (int i = 0; i < S7.DataTypes.Length; i++)
                        {
                            if (S7.DataTypes[i].type == 8)
                            {
                                list.Add(i);
                                break;
                            }
                        }
                        break;
                    case 31:
                        for (int i = 0; i < S7.DataTypes.Length; i++)
                        {
                            if (S7.DataTypes[i].type == 9)
                            {
                                list.Add(i);
                                break;
                            }
                        }
                        break;
                    default:
                        for (int i = 0; i < S7.DataTypes.Length; i++)
                        {
                            // Types 8 and 9 belong only to operand types 30 and 31, so every other
                            // operand type leaves them out.
                            if (S7.DataTypes[i].type != 9 && S7.DataTypes[i].type != 8)
                            {
                                if (S7.OperandTypes[operandType].size == S7.DataTypes[i].size)
                                {
                                    if (bAllowS5Real || S7.DataTypes[i].type != 16)
                                    {
                                        list.Add(i);
                                    }
                                }
                                else if (S7.DataTypes[i].type == 15 && S7.OperandTypes[operandType].size == 1)
                                {
                                    list.Add(i);
                                }
                            }
                        }
                        break;
                }
            }
            else
            {
                // With no parsed operand, or one of negative size, every data type is offered
                // apart from the type 16 filter.
                for (int i = 0; i < S7.DataTypes.Length; i++)
                {
                    if (bAllowS5Real || S7.DataTypes[i].type != 16)
                    {
                        list.Add(i);
                    }
                }
            }
            list.Sort(S7.S7Type.Compare);
            int[] result = list.ToArray();
            GC.KeepAlive(this);
            return result;
        }

        public int GetDataTypeSize()
        {
            if (name != null && operandType >= 0 && S7.OperandTypes[operandType].size >= 0)
            {
                return S7.OperandTypes[operandType].size;
            }
            return -1;
        }

        public int GetOperandType()
        {
            return operandType;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetOperandType(int value)
        {
            if (value >= 0 && value < S7.OperandTypes.Length)
            {
                operandType = value;
                return true;
            }
            return false;
        }

        public int GetBitNr()
        {
            return bitNr;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetBitNr(int value)
        {
            // The upper bound is exclusive: 0..15 for S5 operands with a parent, 0..7 otherwise.
            if (value >= 0 && value < GetMaxBitNr())
            {
                bitNr = value;
                return true;
            }
            return false;
        }

        public int GetMaxBitNr()
        {
            if (cpuType == S7CPUType.S5 && operandType >= 0 && S7.OperandTypes[operandType].parent != null)
            {
                GC.KeepAlive(this);
                return 16;
            }
            return 8;
        }

        public int GetDataType()
        {
            return dataType;
        }

        public void SetDataType(int value)
        {
            // Clamped into -1..Length-1, so an index past the end becomes the last entry and any
            // negative value becomes -1.
            dataType = Math.Min(Math.Max(-1, value), S7.DataTypes.Length - 1);
            GC.KeepAlive(this);
        }

        public void SetDataTypeAsString(string dataTypeName)
        {
            int found = -1;
            for (int i = 0; i < S7.DataTypes.Length; i++)
            {
                if (string.Compare(dataTypeName, S7.DataTypes[i].name, ignoreCase: true) == 0)
                {
                    found = i;
                    // A name that matches but does not fit the operand size gives -1. The one
                    // exception is a type 15 entry on a size-1 operand.
                    if (operandType >= 0 && S7.OperandTypes[operandType].size >= 0 && S7.OperandTypes[operandType].size != S7.DataTypes[i].size)
                    {
                        if (S7.DataTypes[i].type == 15 && S7.OperandTypes[operandType].size == 1)
                        {
                            dataType = i;
                            return;
                        }
                        found = -1;
                    }
                    break;
                }
            }
            // An unknown name also leaves dataType at -1.
            dataType = found;
        }

        public int GetAddress(int index)
        {
            // index must be 0 or 1. Anything else throws IndexOutOfRangeException.
            return address[index];
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetAddress(int index, int addr)
        {
            // The uint cast turns a negative index into a large value, so one comparison rejects
            // both ends.
            if ((uint)index <= 1u && addr >= 0)
            {
                address[index] = addr;
                return true;
            }
            return false;
        }

        public double GetMinScale()
        {
            if (dataType >= 0)
            {
                if (dataType < S7.DataTypes.Length)
                {
                    return S7.DataTypes[dataType].minScale;
                }
            }
            // An unset or out-of-range data type falls back to the scale limits of entry 6.
            return S7.DataTypes[6].minScale;
        }

        public double GetMaxScale()
        {
            if (dataType >= 0)
            {
                if (dataType < S7.DataTypes.Length)
                {
                    return S7.DataTypes[dataType].maxScale;
                }
            }
            return S7.DataTypes[6].maxScale;
        }

        public int GetError()
        {
            return (!error) ? 0 : 1;
        }

        public string GetDataTypeAsString()
        {
            if (dataType >= 0)
            {
                return S7.DataTypes[dataType].name;
            }
            return "error";
        }

        public string GetName()
        {
            return name;
        }

        public string GetLocalizedName()
        {
            if (!English)
            {
                return name;
            }
            if (cpuType == S7CPUType.Logo)
            {
                return name;
            }
            // This reverses GetInternalName. E becomes I, A becomes Q and Z becomes C.
            string text = name.Replace('E', 'I');
            text = text.Replace('A', 'Q');
            text = text.Replace('Z', 'C');
            if (cpuType == S7CPUType.S5)
            {
                // "MB" must be replaced before the single M, or it would become "FB" rather than
                // "FY".
                text = text.Replace("MB", "FY");
                text = text.Replace('M', 'F');
            }
            GC.KeepAlive(this);
            return text;
        }

        public void SetName(string newName)
        {
            name = ParseName(GetInternalName(newName));
        }

        public void UpdateName()
        {
            name = FormatOperand();
        }

        public S7CPUType GetCpuType()
        {
            return cpuType;
        }

        public void SetCpuType(S7CPUType value)
        {
            cpuType = value;
        }

        /// <summary>
        /// dataType and name are kept. FindOperand later keeps dataType when it still fits the new
        /// operand.
        /// </summary>
        public void Reset()
        {
            address[0] = -1;
            address[1] = -1;
            bitNr = -1;
            operandType = -1;
            error = true;
        }

        /// <summary>
        /// This does nothing while error is set or nrSteps is not positive. The name is reformatted
        /// after stepping.
        /// </summary>
        public void AdvanceAddress(int nrSteps)
        {
            if (error || nrSteps <= 0)
            {
                return;
            }
            S7.S7OperandType s7OperandType = S7.OperandTypes[operandType];
            if (s7OperandType.size < 0)
            {
                return;
            }
            // Worked example: a size-2 operand at address 10 advanced 3 steps ends at 16.
            for (int i = 0; i < nrSteps; i++)
            {
                if (s7OperandType.parent == null)
                {
                    // LOGO addresses count items, so each step adds exactly one.
                    if (s7OperandType.cpuType == S7CPUType.Logo)
                    {
                        address[0]++;
                        continue;
                    }
                    switch (s7OperandType.size)
                    {
                        case 0:
                            // A bit operand at 4.7 advanced once becomes 5.0.
                            bitNr++;
                            if (bitNr >= 8)
                            {
                                bitNr = 0;
                                address[0]++;
                            }
                            break;
                        default:
                            // Operand types 28 to 31 step by one address whatever their size.
                            if (operandType >= 28 && operandType <= 31)
                            {
                                address[0]++;
                            }
                            else
                            {
                                address[0] += s7OperandType.size;
                            }
                            break;
                    }
                    continue;
                }
                // For operands with a parent, the sub-address (address[1]) is stepped instead of
                // address[0].
                switch (s7OperandType.size)
                {
                    case 0:
                        {
                            int maxBitNr = GetMaxBitNr();
                            bitNr++;
                            // The bit rolls over at 16 for S5 and at 8 otherwise, matching
                            // GetMaxBitNr.
                            if (bitNr >= maxBitNr)
                            {
                                bitNr = 0;
                                address[1]++;
                            }
                            break;
                        }
                    default:
                        switch (operandType)
                        {
                            case 50:
                            case 51:
                            case 56:
                            case 57:
                                // These operand types step by half their size. A size of 4
                                // advances the sub-address by 2.
                                address[1] += s7OperandType.size / 2;
                                break;
                            default:
                                address[1] += s7OperandType.size;
                                break;
                        }
                        break;
                }
            }
            name = FormatOperand();
        }

        public void AdvanceAddress()
        {
            AdvanceAddress(1);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool AreTwoAddressesUsed()
        {
            if (operandType >= 0 && operandType < S7.OperandTypes.Length)
            {
                bool result = S7.OperandTypes[operandType].parent != null;
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return false;
        }

        protected string GetInternalName(string translatedName)
        {
            string text = translatedName.ToUpper();
            if (cpuType == S7CPUType.Logo)
            {
                return text;
            }
            text = text.Replace('I', 'E');
            text = text.Replace('Q', 'A');
            text = text.Replace('C', 'Z');
            if (cpuType == S7CPUType.S5)
            {
                // "FY" must be replaced before the single F, or it would become "MY".
                text = text.Replace("FY", "MB");
                text = text.Replace('F', 'M');
            }
            GC.KeepAlive(this);
            return text;
        }

        protected string ParseName(string name)
        {
            string text = name.ToUpper();
            try
            {
                S7OperandParser s7OperandParser = new S7OperandParser(text);
                // Reset clears the previous operand first. A failed parse therefore leaves error
                // true and operandType at -1.
                Reset();
                if (FindOperand(s7OperandParser.Segments[0], null))
                {
                    if (S7.OperandTypes[operandType].size == 0)
                    {
                        // Segment 1 holds the address and segment 2 the bit number. maxAddress is
                        // the upper limit handed to GetValue.
                        int maxAddress = 65535;
                        if (S7.OperandTypes[operandType].cpuType == S7CPUType.Logo)
                        {
                            switch (operandType)
                            {
                                case 32:
                                    maxAddress = 24;
                                    break;
                                case 33:
                                    maxAddress = 16;
                                    break;
                                case 34:
                                    maxAddress = 27;
                                    break;
                            }
                            address[0] = s7OperandParser.GetValue(1, 1, maxAddress);
                            // LOGO bit items are numbered from 1. Item 10 gives bitNr (10-1)%8 =
                            // 1.
                            bitNr = (address[0] - 1) % 8;
                        }
                        else
                        {
                            if (cpuType == S7CPUType.S7_200)
                            {
                                switch (operandType)
                                {
                                    case 0:
                                    case 1:
                                        maxAddress = 15;
                                        break;
                                    case 2:
                                        maxAddress = 31;
                                        break;
                                }
                            }
                            else if (cpuType == S7CPUType.S5)
                            {
                                switch (operandType)
                                {
                                    case 0:
                                    case 1:
                                    case 38:
                                        maxAddress = 255;
                                        break;
                                    case 42:
                                        maxAddress = 1023;
                                        break;
                                }
                            }
                            address[0] = s7OperandParser.GetValue(1, 0, maxAddress);
                            bitNr = s7OperandParser.GetValue(2, 0, 7);
                        }
                    }
                    else if (S7.OperandTypes[operandType].size == -1)
                    {
                        int minAddress = 1;
                        int maxAddress = 65535;
                        int maxSubAddress = 65535;
                        int maxBitNr = 7;
                        if (cpuType == S7CPUType.S5)
                        {
                            minAddress = 0;
                            maxAddress = 255;
                            maxSubAddress = 255;
                            maxBitNr = 15;
                        }
                        // For two-level operands, segment 1 is the parent address and segment 2
                        // the child operand name.
                        address[0] = s7OperandParser.GetValue(1, minAddress, maxAddress);
                        string parent = S7.OperandTypes[operandType].name;
                        // FindOperand replaces operandType with the child entry, so the size
                        // checks below refer to the child.
                        if (!FindOperand(s7OperandParser.Segments[2], parent))
                        {
                            GC.KeepAlive(this);
                            // If the child name is unknown, the current name is returned and error
                            // stays true.
                            return name;
                        }
                        address[1] = s7OperandParser.GetValue(3, 0, maxSubAddress);
                        if (S7.OperandTypes[operandType].size == 0)
                        {
                            bitNr = s7OperandParser.GetValue(4, 0, maxBitNr);
                        }
                    }
                    else if (S7.OperandTypes[operandType].size == -2)
                    {
                        // Size -2 operands have no address, so they are formatted by name alone.
                        address[0] = 0;
                        bitNr = 0;
                    }
                    else
                    {
                        int minAddress = 0;
                        int maxAddress = 65535;
                        if (S7.OperandTypes[operandType].cpuType == S7CPUType.Logo)
                        {
                            minAddress = 1;
                            switch (operandType)
                            {
                                case 35:
                                    maxAddress = 8;
                                    break;
                                case 36:
                                    maxAddress = 2;
                                    break;
                                case 37:
                                    maxAddress = 16;
                                    break;
                            }
                        }
                        else if (cpuType == S7CPUType.S7_200)
                        {
                            switch (operandType)
                            {
                                case 3:
                                case 4:
                                    maxAddress = 15;
                                    break;
                                case 5:
                                    maxAddress = 31;
                                    break;
                                case 6:
                                case 7:
                                    maxAddress = 14;
                                    break;
                                case 8:
                                    maxAddress = 30;
                                    break;
                                case 9:
                                case 10:
                                    maxAddress = 12;
                                    break;
                                case 11:
                                    maxAddress = 28;
                                    break;
                                case 28:
                                case 29:
                                    maxAddress = 255;
                                    break;
                            }
                        }
                        else if (cpuType == S7CPUType.S5)
                        {
                            switch (operandType)
                            {
                                case 3:
                                case 4:
                                case 6:
                                case 7:
                                case 9:
                                case 10:
                                case 12:
                                case 13:
                                case 30:
                                case 31:
                                case 39:
                                case 40:
                                case 41:
                                case 48:
                                case 49:
                                case 50:
                                case 51:
                                case 54:
                                case 55:
                                case 56:
                                case 57:
                                    maxAddress = 255;
                                    break;
                                case 43:
                                case 44:
                                case 45:
                                    maxAddress = 1023;
                                    break;
                            }
                            int size = S7.OperandTypes[operandType].size;
                            // The maximum is rounded down to a whole multiple of the operand size.
                            // 1023 with size 2 becomes 1022.
                            maxAddress = maxAddress / size * size;
                        }
                        address[0] = s7OperandParser.GetValue(1, minAddress, maxAddress);
                    }
                    // Only a fully parsed name clears error.
                    error = false;
                    string result = FormatOperand();
                    GC.KeepAlive(this);
                    return result;
                }
            }
            catch (Exception ex)
            {
                // A failed parse is only logged. The caller gets the previous name field back, not
                // the text passed in.
                Debug.WriteLine("Exception on operand : {0}", ex);
            }
            GC.KeepAlive(this);
            return this.name;
        }

        /// <summary>
        /// Output looks like "name 4.3" for bits, "name 12" otherwise, and "parent 3.child 8" for
        /// two-level operands. An empty string comes back when no operand type is set.
        /// </summary>
        protected string FormatOperand()
        {
            if (operandType < 0 || operandType >= S7.OperandTypes.Length)
            {
                return string.Empty;
            }
            string text;
            if (S7.OperandTypes[operandType].parent == null)
            {
                if (S7.OperandTypes[operandType].size == -2)
                {
                    text = S7.OperandTypes[operandType].name;
                }
                else if (S7.OperandTypes[operandType].size == 0 && S7.OperandTypes[operandType].cpuType != S7CPUType.Logo)
                {
                    text = string.Format("{0} {1}.{2}", S7.OperandTypes[operandType].name, address[0].ToString(), bitNr.ToString());
                }
                else
                {
                    text = string.Format("{0} {1}", S7.OperandTypes[operandType].name, address[0].ToString());
                }
            }
            else
            {
                object[] args = ((S7.OperandTypes[operandType].size != 0) ? new object[4]
                {
                    S7.OperandTypes[operandType].parent,
                    address[0].ToString(),
                    S7.OperandTypes[operandType].name,
                    address[1].ToString()
                } : new object[5]
                {
                    S7.OperandTypes[operandType].parent,
                    address[0].ToString(),
                    S7.OperandTypes[operandType].name,
                    address[1].ToString(),
                    bitNr.ToString()
                });
                text = string.Format((S7.OperandTypes[operandType].size == 0) ? "{0} {1}.{2} {3}.{4}" : "{0} {1}.{2} {3}", args);
            }
            GC.KeepAlive(this);
            return text;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected bool FindOperand(string str, string parent)
        {
            for (int i = 0; i < S7.OperandTypes.Length; i++)
            {
                // The CPU types are compared as bit flags, so Any matches every family. parent
                // must be equal, which means null for top-level operands.
                if ((cpuType & S7.OperandTypes[i].cpuType) != 0 && string.Compare(str, S7.OperandTypes[i].name, ignoreCase: true) == 0 && S7.OperandTypes[i].parent == parent)
                {
                    // dataType is reset to the operand default when it is unset, when its size no
                    // longer fits, for operands 30 and 31, or when it is entry 8 or 9.
                    if (dataType < 0 || (S7.OperandTypes[i].size >= 0 && (S7.DataTypes[dataType].size != S7.OperandTypes[i].size || S7.OperandTypes[i].index == 30 || S7.OperandTypes[i].index == 31 || dataType == 8 || dataType == 9)))
                    {
                        dataType = S7.OperandTypes[i].defaultDataType;
                    }
                    operandType = i;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This is static, so it switches display names for every instance at once.
        /// </summary>
        public static bool English = true;
    }
    /// <summary>
    /// Connection settings used when writing values to a controller. The constructor fills in
    /// working defaults.
    /// </summary>
    [Serializable, Obfuscation(Exclude = true)]
    public class S7ConnectionParameters
    {
        public string Address;

        public int Rack;

        public int Slot;

        public int ConnType;

        public int TimeoutInSec;

        public S7ConnectionParameters()
        {
            Address = "192.168.123.205";
            Rack = 0;
            Slot = 2;
            ConnType = 0;
            TimeoutInSec = 10;
        }
    }
}
