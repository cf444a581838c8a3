/*
 * Keeps one shared whitelist of the function and operator names that an expression compiler may
 * accept when it compiles combination and computation expressions. The static constructor builds
 * the single `Instance` and fills its list once, before the class is first used. `IsAllowed` then
 * answers each query by scanning that list. Callers elsewhere assign `Instance` to a compiler's
 * `FilterFunctions` just before compiling and reset it to null afterwards.
 */
using System.Collections.Generic;
using qualelia.Expressions;

namespace cytaRio.Shared.Inspectra
{
    public class CCombinationFunctions : IFilterFunctions
    {
        /// <summary>
        /// The names that `IsAllowed` accepts. The list is filled only by the static constructor,
        /// and its order has no effect on any result.
        /// </summary>
        protected List<string> AllowedFunctionNames;

        /// <summary>
        /// The one shared instance that compilers receive as their function filter. It is ready as
        /// soon as the type is first touched.
        /// </summary>
        public static CCombinationFunctions Instance;
        /// <summary>
        /// Runs once per application domain, before `Instance` is first read, so the list is
        /// already complete when any compiler consults it.
        /// </summary>
        static CCombinationFunctions()
        {
            Instance = new CCombinationFunctions();
            Instance.AllowedFunctionNames = new List<string>();
            Instance.AllowedFunctionNames.Add("Min");
            Instance.AllowedFunctionNames.Add("Max");
            Instance.AllowedFunctionNames.Add("+");
            Instance.AllowedFunctionNames.Add("-");
            Instance.AllowedFunctionNames.Add("/");
            Instance.AllowedFunctionNames.Add("*");
            Instance.AllowedFunctionNames.Add(">=");
            Instance.AllowedFunctionNames.Add("<=");
            Instance.AllowedFunctionNames.Add("<>");
            Instance.AllowedFunctionNames.Add("<");
            Instance.AllowedFunctionNames.Add(">");
            Instance.AllowedFunctionNames.Add("=");
            Instance.AllowedFunctionNames.Add("AND");
            Instance.AllowedFunctionNames.Add("OR");
            Instance.AllowedFunctionNames.Add("NOT");
            Instance.AllowedFunctionNames.Add("Min2");
            Instance.AllowedFunctionNames.Add("Max2");
            Instance.AllowedFunctionNames.Add("Min");
            Instance.AllowedFunctionNames.Add("Max");
            Instance.AllowedFunctionNames.Add("Pow");
            Instance.AllowedFunctionNames.Add("Abs");
            Instance.AllowedFunctionNames.Add("Sqrt");
            Instance.AllowedFunctionNames.Add("True");
            Instance.AllowedFunctionNames.Add("False");
            Instance.AllowedFunctionNames.Add("If");
            Instance.AllowedFunctionNames.Add("MaxInTime");
            Instance.AllowedFunctionNames.Add("MMax");
            Instance.AllowedFunctionNames.Add("MinInTime");
            Instance.AllowedFunctionNames.Add("MMin");
            Instance.AllowedFunctionNames.Add("AvgInTime");
            Instance.AllowedFunctionNames.Add("StdDevInTime");
            Instance.AllowedFunctionNames.Add("MAvg");
            Instance.AllowedFunctionNames.Add("Avg");
            Instance.AllowedFunctionNames.Add("Round");
            Instance.AllowedFunctionNames.Add("Ceiling");
            Instance.AllowedFunctionNames.Add("Floor");
            Instance.AllowedFunctionNames.Add("Sign");
            Instance.AllowedFunctionNames.Add("Pi");
        }

        /// <summary>
        /// Does a linear, exact and case-sensitive match: "Min" is accepted but "min" and "MIN" are
        /// not. A null name returns false, because no entry in the list is null.
        /// </summary>
        public virtual bool IsAllowed(string functionName)
        {
            foreach (string allowedFunction in AllowedFunctionNames)
            {
                if (allowedFunction == functionName)
                    return true;
            }
            return false;
        }
    }


}
