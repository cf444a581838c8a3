/*
 * Declares the contract between an expression engine and its function plugins. A plugin lists its
 * functions as PluginFunctionInfo entries and builds a function object for a given name. Each
 * function object has an Initialize and a Calculate taking a position x and numeric inputs, with
 * variants that add text inputs or return text. Flags and ResultTypeEnum describe each function,
 * and the retentive interfaces expose a number or string a function can carry.
 */
using System;

namespace qualelia.Expressions.Plugin
{
    public interface IPlugin
    {
        string Name { get;  }
        PluginFunctionInfo[] GetFunctions();
        IPluginFunction CreateFunctionObject(string functionName);
        void ClearAllFunctionObjects();
        
    }

    public interface IPluginFunction
    {
        void Initialize(long xBegin, long xBase, double[] inputs);
        double Calculate(long x, double[] inputs);
    }

    /// <summary>
    /// Extends IPluginFunction, so an implementer supplies both the numeric-only and the text-input
    /// Initialize and Calculate overloads.
    /// </summary>
    public interface IPluginFunctionWithText : IPluginFunction
    {
        void Initialize(long xBegin, long xBase, double[] inputs, string[] textInputs);
        double Calculate(long x, double[] inputs, string[] textInputs);
    }

    /// <summary>
    /// This Calculate differs from the inherited one by its extra string array, which lets it
    /// return string while the base overload still returns double.
    /// </summary>
    public interface IPluginFunctionWithTextResult : IPluginFunction
    {
        void Initialize(long xBegin, long xBase, double[] inputs, string[] textInputs);
        string Calculate(long x, double[] inputs, string[] textInputs);
    }

    public interface IRetentiveStateFunction
    {
        string RetentiveState { get; set; }
    }

    public interface IRetentiveFunction
    {
        double RetentiveValue { get; set; }
    }

    /// <summary>
    /// Bit flags that combine with |, e.g. CanOptimize | IsRetentive = 5.
    /// </summary>
    [Flags] 
    public enum FunctionFlags
    {
        None = 0,
        CanOptimize = 1,
        Hidden = 2,
        IsRetentive = 4,
        OnlyEvaluateWhenInputsChanged = 8,
        /// <summary>
        /// The engine's names: a function with IsBase gives a constant result for constant inputs, so
        /// it can be folded (CanOptimize).
        /// </summary>
        IsBase = CanOptimize,
        /// <summary>
        /// An alias sharing bit 8, so it and OnlyEvaluateWhenInputsChanged are the same flag.
        /// </summary>
        CHANGE_ONLY = OnlyEvaluateWhenInputsChanged
    }

    [Serializable]
    public class PluginFunctionInfo
    {
        public string Name;
        public int MinArguments;
        public int MaxArguments;
        public ResultTypeEnum ResultType;
        public string Prototype;
        public string Description;

        public FunctionFlags Flags;

        /// <summary>
        /// Leaves Flags at None, so CanOptimize, IsRetentive and IsHidden all read false.
        /// </summary>
        public PluginFunctionInfo(string name, int minArg, int maxArg, ResultTypeEnum res, string prot, string descr)
            : this(name, minArg, maxArg, res, prot, descr, FunctionFlags.None)
        {
        }

        public PluginFunctionInfo(string name, int minArg, int maxArg, ResultTypeEnum res, string prot, string descr, FunctionFlags flags)
        {
            this.Name = name;
            this.MinArguments = minArg;
            this.MaxArguments = maxArg;
            this.ResultType = res;
            this.Prototype = prot;
            this.Description = descr;

            this.Flags = flags;
        }

        /// <summary>
        /// Tests one bit of Flags: with Flags = 5, 5 &amp; 1 = 1 gives true, while IsHidden finds 5
        /// &amp; 2 = 0 and gives false.
        /// </summary>
        public bool CanOptimize
        {
            get
            {
                return (Flags & FunctionFlags.CanOptimize) == FunctionFlags.CanOptimize;
            }
        }

        public bool IsRetentive
        {
            get
            {
                return (Flags & FunctionFlags.IsRetentive) == FunctionFlags.IsRetentive;
            }
        }

        public bool IsHidden
        {
            get
            {
                return (Flags & FunctionFlags.Hidden) == FunctionFlags.Hidden;
            }
        }
    }

    [Serializable]
    public class PluginInfo
    {
        public string Name;
        public bool UserPlugin;
        public string Version;
        public int FileSize;
        public PluginFunctionInfo[] Functions;

        /// <summary>
        /// Starts with an empty Functions array rather than null, and FileSize -1.
        /// </summary>
        public PluginInfo()
        {
            Name = null;
            UserPlugin = false;
            Version = null;
            FileSize = -1;
            Functions = new PluginFunctionInfo[0];
        }

        /// <summary>
        /// Unlike the parameterless constructor, this leaves FileSize at 0, Version null and
        /// UserPlugin false.
        /// </summary>
        public PluginInfo(string name, PluginFunctionInfo[] functions)
        {
            Name = name;
            // A null list becomes an empty array, so Functions is not null after this constructor.
            Functions = functions == null ? new PluginFunctionInfo[0] : functions;
        }
    }

    /// <summary>
    /// Values run 0 to 7 from Analog to Invariant23; Text is pinned at 10, leaving 8 and 9 unused.
    /// </summary>
    public enum ResultTypeEnum
    {
        Analog = 0,
        Digital,
        Invariant,
        Invariant2,
        Invariant3,
        Invariant12,
        Invariant13,
        Invariant23,
        Text = 10,
        /// <summary>
        /// The engine's names for the values above. InvariantN: the result has the type of argument
        /// N (1-based); InvariantNM: text if argument N or M is text, else analog unless both are
        /// digital. Logical | Retransmit | Both gives Invariant23 (If: the types of its two values).
        /// </summary>
        Any = Analog,
        /// <summary>
        /// Any, None and ANALOG share value 0 with Analog, so a stored value cannot tell them
        /// apart.
        /// </summary>
        None = Analog,
        ANALOG = Analog,
        Logical = Digital,
        DIGITAL = Digital,
        TEXT = Text,
        Retransmit = Invariant,
        Both = Invariant3,
        TEXT_ARGUMENT1 = Invariant,
        TEXT_ARGUMENT2 = Invariant2,
        TEXT_ARGUMENT3 = Invariant3,
        TEXT_ARGUMENT_NUMBERED = Invariant12,
        TEXT_ARGUMENT_NUMBERED_IF = Invariant13,
        TEXT_ARGUMENT_NUMBERED_ELIF = Invariant23
    }
}
