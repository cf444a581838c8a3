/*
 * Adds a persisted state string to the change-only text plugin wrapper. The constructor rejects
 * functions that implement neither retentive interface. RetentiveStateHelper converts between that
 * string and whichever interface the function implements, preferring IRetentiveStateFunction when
 * both are present. For IRetentiveFunction the value is written as invariant-culture number text.
 */
using qualelia.Expressions.Data;
using qualelia.Utility;
using System;
using System.Globalization;

namespace qualelia.Expressions.Plugin
{
    public class PluginRetentiveExpressionTextResultChangeOnlyFunction : PluginExpressionTextResultChangeOnlyFunction, IRetentiveStateFunction
    {
        public PluginRetentiveExpressionTextResultChangeOnlyFunction(PluginFunctionInfo info, IPluginFunction function)
            : base(info, function)
        {
            // At least one of the two interfaces is required, so the helper always has a path to
            // use.
            if (!(function is IRetentiveFunction) && !(function is IRetentiveStateFunction))
                throw new NotSupportedException("Function does not implement IRetentiveFunction or IRetentiveStateFunction");
        }
        public string RetentiveState
        {
            get
            {
                return RetentiveStateHelper.GetRetentiveState(function);
            }
            set
            {
                RetentiveStateHelper.SetRetentiveState(function, value);
            }
        }
    }

    internal class RetentiveStateHelper
    {
        public static string GetRetentiveState(IPluginFunction f)
        {
            IRetentiveStateFunction s = f as IRetentiveStateFunction;
            if (s != null)
                return s.RetentiveState;
            IRetentiveFunction v = f as IRetentiveFunction;
            if (v != null)
                return v.RetentiveValue.ToString(CultureInfo.InvariantCulture);
            // Empty when the function implements neither interface.
            return string.Empty;
        }
        /// <summary>
        /// With neither interface the value is ignored.
        /// </summary>
        public static void SetRetentiveState(IPluginFunction f, string value)
        {
            IRetentiveStateFunction s = f as IRetentiveStateFunction;
            if (s != null)
            {
                s.RetentiveState = value;
                return;
            }
            IRetentiveFunction v = f as IRetentiveFunction;
            if (v != null)
            {
                double val;
                // Text that does not parse as an invariant-culture float sets the value to 0; for
                // example, "1.5" gives 1.5 but "1,5" gives 0.
                if (Double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out val))
                    v.RetentiveValue = val;
                else
                    v.RetentiveValue = 0;
            }
        }
    }
}
