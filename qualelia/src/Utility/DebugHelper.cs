/*
 * Formats chosen variables as name=[value]; pairs for debugging. Each variable is passed as a
 * lambda expression, so its name can be read from the expression tree. The StringBuilder overload
 * does the work, and the other two send the text to Debug.WriteLine or to a Logger.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using qualelia.Logging;

namespace qualelia.Utility
{
    public static class DebugHelper
    {

        /// <summary>
        /// Use like:
        /// <code>
        /// DebugHelper.PrintVars(() => var1, () => new { var2.field2, var3 = var3 });
        /// </code>
        /// </summary>
        /// <returns>Printing, e.g. var1=[123];field2=[abc];
        /// </returns>
        public static void PrintVars(params Expression<Func<object>>[] args)
        {
            // Debug.WriteLine is conditional on the DEBUG symbol, so without it the text is still
            // built but never written.
            StringBuilder strb = new StringBuilder();
            PrintVars(strb, args);
            Debug.WriteLine(strb.ToString());
        }

        public static void PrintVars(Logger logger, params Expression<Func<object>>[] args)
        {
            // A null logger falls back to the Debug output overload.
            if (logger is null)
            {
                PrintVars(args);
                return;
            }

            StringBuilder strb = new StringBuilder();
            PrintVars(strb, args);
            logger.Log(Level.Debug, strb.ToString());
        }

        public static void PrintVars(StringBuilder sb, params Expression<Func<object>>[] args)
        {
            foreach (var tovalue in args)
            {
                System.Linq.Expressions.MemberExpression membex = null;
                // A body that reads a field or property is a MemberExpression. A value-type member
                // returned as object is wrapped in a conversion UnaryExpression, and its operand
                // is unwrapped here. Bodies of any other shape append nothing.
                System.Linq.Expressions.MemberExpression membex2 = tovalue.Body as System.Linq.Expressions.MemberExpression;
                if (membex2 != null)
                {
                    membex = membex2;
                }
                else
                {
                    var unEx = tovalue.Body as System.Linq.Expressions.UnaryExpression;
                    if (unEx != null)
                    {
                        System.Linq.Expressions.MemberExpression unmex = unEx.Operand as System.Linq.Expressions.MemberExpression;
                        if (unmex != null)
                        {
                            membex = unmex;
                        }
                    }
                }
                if (membex != null)
                {
                    // The value comes from compiling and invoking the lambda on each call, e.g. ()
                    // => count with count equal to 5 appends count=[5];.
                    sb.Append(string.Format("{0}=[{1}];", membex.Member.Name, tovalue.Compile()()));

                }
            }
        }

    }
}
