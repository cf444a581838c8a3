/*
 * Function description that adds a category string to PluginFunctionInfo. Clone rebuilds the
 * object through the constructor with the same values. FillInParameterInPrototype reuses
 * FunctionInfo's quote-based replacement.
 */
using System;

using qualelia.Expressions.Plugin;
using qualelia.Expressions.Data;
using qualelia.Expressions.Functions;

namespace qualelia.Expressions.Plugin
{
    [Serializable]
    public class cytaRioServerFunctionInfo : PluginFunctionInfo
    {
        public string Category;

        public cytaRioServerFunctionInfo(string name, int minArg, int maxArg, ResultTypeEnum res, string prot, string descr, string categories, FunctionFlags flags)
            : base(name, minArg, maxArg, res, prot, descr, flags)
        {
            this.Category = categories;
        }

        public cytaRioServerFunctionInfo Clone()
        {
            return new cytaRioServerFunctionInfo(Name, MinArguments, MaxArguments, ResultType, Prototype, Description, Category, Flags);
        }

        public void FillInParameterInPrototype(int parameterIndex, string newParameter)
        {
            // Replaces the quoted parameter at parameterIndex; if that parameter is not found, the
            // prototype is unchanged.
            Prototype = FunctionInfo.FillInParameterInPrototype(Prototype, parameterIndex, newParameter);
        }
    }
}
