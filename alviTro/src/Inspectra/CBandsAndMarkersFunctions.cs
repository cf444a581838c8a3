/*
 * Keeps one shared list of the function and operator names that band and marker expressions may
 * use, and answers whether a given name is in that list. CInspectraBand.Compile assigns Instance
 * to the compiler's FilterFunctions before compiling a band's expressions and sets it back to null
 * afterwards, so the list only applies during that call. The static constructor fills the list
 * before Instance is first read.
 */
using System.Collections.Generic;
using qualelia.Expressions;
using cytaRio.Shared.Inspectra;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Function list for filtering functions that use signals inside bands.
    /// </summary>
    public class CBandsAndMarkersFunctions : qualelia.Expressions.IFilterFunctions
    {
        /// <summary>
        /// Creates a function filter singleton.
        /// </summary>
        static CBandsAndMarkersFunctions()
        {
            // Runs once, before the first access to Instance. Because the list is protected, code
            // outside this class hierarchy cannot add names to it.
            Instance = new CBandsAndMarkersFunctions();
            Instance.AllowedFunctionNames = new List<string>();

            // Names are stored exactly as written and compared with ordinal, case-sensitive string
            // equality. For example, "AND" is allowed but "And" is not.
            Instance.AllowedFunctionNames.Add("<");
            Instance.AllowedFunctionNames.Add("<=");
            Instance.AllowedFunctionNames.Add("<>");
            Instance.AllowedFunctionNames.Add("=");
            Instance.AllowedFunctionNames.Add(">");
            Instance.AllowedFunctionNames.Add(">=");
            Instance.AllowedFunctionNames.Add("AND");
            Instance.AllowedFunctionNames.Add("False");
            Instance.AllowedFunctionNames.Add("If");
            Instance.AllowedFunctionNames.Add("Not");
            Instance.AllowedFunctionNames.Add("OR");
            Instance.AllowedFunctionNames.Add("Switch");
            Instance.AllowedFunctionNames.Add("True");
            Instance.AllowedFunctionNames.Add("XOR");
            Instance.AllowedFunctionNames.Add("-");
            Instance.AllowedFunctionNames.Add("*");
            Instance.AllowedFunctionNames.Add("/");
            Instance.AllowedFunctionNames.Add("+");
            Instance.AllowedFunctionNames.Add("Abs");
            Instance.AllowedFunctionNames.Add("Ceiling");
            Instance.AllowedFunctionNames.Add("Eff");
            Instance.AllowedFunctionNames.Add("Exp");
            Instance.AllowedFunctionNames.Add("Floor");
            Instance.AllowedFunctionNames.Add("Log");
            Instance.AllowedFunctionNames.Add("Log10");
            Instance.AllowedFunctionNames.Add("Mod");
            Instance.AllowedFunctionNames.Add("Pow");
            Instance.AllowedFunctionNames.Add("Round");
            Instance.AllowedFunctionNames.Add("Sqrt");
            Instance.AllowedFunctionNames.Add("Truncate");
            Instance.AllowedFunctionNames.Add("Acos");
            Instance.AllowedFunctionNames.Add("Asin");
            Instance.AllowedFunctionNames.Add("Atan");
            Instance.AllowedFunctionNames.Add("Cos");
            Instance.AllowedFunctionNames.Add("Pi");
            Instance.AllowedFunctionNames.Add("Sin");
            Instance.AllowedFunctionNames.Add("Tan");
            Instance.AllowedFunctionNames.Add("AvgInTime");
            Instance.AllowedFunctionNames.Add("Max2");
            Instance.AllowedFunctionNames.Add("MaxInTime");
            Instance.AllowedFunctionNames.Add("Min2");
            Instance.AllowedFunctionNames.Add("MinInTime");
            Instance.AllowedFunctionNames.Add("StdDevInTime");
            Instance.AllowedFunctionNames.Add("TriggerChangeRate");
            Instance.AllowedFunctionNames.Add("TriggerConstant");
            Instance.AllowedFunctionNames.Add("TriggerEdge");
            Instance.AllowedFunctionNames.Add("TriggerLevel");
            Instance.AllowedFunctionNames.Add("Delay");
            Instance.AllowedFunctionNames.Add("GetFloatBit");
            Instance.AllowedFunctionNames.Add("GetIntBit");
            Instance.AllowedFunctionNames.Add("LimitAlarm");
            Instance.AllowedFunctionNames.Add("Sign");
            Instance.AllowedFunctionNames.Add("VarDelay");
            Instance.AllowedFunctionNames.Add("WindowAlarm");
        }

        /// <summary>
        /// The singleton instance.
        /// </summary>
        public static CBandsAndMarkersFunctions Instance;

        /// <summary>
        /// Scans the list in order and returns true at the first exact match. A null name matches
        /// nothing and returns false.
        /// </summary>
        public virtual bool IsAllowed(string functionName)
        {
            foreach (string function in AllowedFunctionNames)
            {
                if (function == functionName)
                    return true;
            }
            // Reached when no entry matched, including every name whose letter case differs from
            // the list.
            return false;
        }

        /// <summary>
        /// the list of allowed function
        /// </summary>
        protected List<string> AllowedFunctionNames;
    }
}
