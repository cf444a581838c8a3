using System;
using System.Linq;
using System.ComponentModel;
using System.Reflection;
using qualelia;
using qualelia.Expressions;

namespace cytaRio.Shared
{
    /// <summary>
    /// Expression Information Class
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(CExpressionInfoConverter))]
    [Obfuscation(Exclude = true)]
    public class ExpressionInfo
    {
        /// <summary>
        /// Holds the error position
        /// </summary>
        public int Errorpos;
        /// <summary>
        /// Is true if expression type (digital/analog) is ok
        /// </summary>
        public bool TypeOk;
        /// <summary>
        /// Current signal
        /// </summary>
        [NonSerialized]
        public ISignal Signal;
        /// <summary>
        /// Holds error text if compilation was not successful
        /// </summary>
        public String CompileError;
        /// <summary>
        /// Last compile ID for signal
        /// </summary>
        public int LastCompileRun;
        /// <summary>
        /// Holds the compiled version of this expression
        /// </summary>
        [NonSerialized]
        public IExpressionItem? CompiledExpression;
        /// <summary>
        /// Holds the expression string
        /// </summary>
        protected String expression;

        /// <summary>
        /// Constructor taking all initial values
        /// </summary>
        /// <param name="signal"></param>
        /// <param name="expr"></param>
        /// <param name="errPos"></param>
        /// <param name="typeOk"></param>
        public ExpressionInfo(ISignal signal, String expr, int errPos, bool typeOk)
        {
            Signal = signal;
            Expression = expr;
            Errorpos = errPos;
            TypeOk = typeOk;
            CompileError = null;
            LastCompileRun = -1;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="signal"></param>
        /// <param name="expr"></param>
        public ExpressionInfo(ISignal signal, String expr)
        {
            Signal = signal;
            Expression = expr;
            Errorpos = -1;
            TypeOk = true;
            CompileError = null;
            LastCompileRun = -1;
        }

        /// <summary>
        /// Textual representation of object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Expression;
        }

        /// <summary>
        /// Gets or sets the expression text
        /// </summary>
        public String Expression
        {
            get
            {
                return expression;
            }
            set
            {
                UpdateExpression(value, true);
            }
        }

        /// <summary>
        /// Sets the expression text and, if allowed, updates the corresponding signal.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="bUpdatingSignalAllowed"></param>
        public void UpdateExpression(String value, bool bUpdatingSignalAllowed)
        {
            // Leading and trailing whitespace are trimmed, and null becomes empty. Surrounding
            // quotes are removed only if the text holds brackets or parentheses, for example
            // "\"[1:2]\"" becomes "[1:2]".
            String old = expression ?? string.Empty;
            expression = (value != null) ? value.Trim() : string.Empty;
            if (expression.StartsWith("\"") && expression.EndsWith("\""))
            {
                if (expression.Contains('[') || expression.Contains(']')
                     || expression.Contains('(') || expression.Contains(')'))
                {
                    expression = expression.Remove(0, 1);
                    expression = expression.Substring(0, expression.Length - 1);
                }
            }

            if (bUpdatingSignalAllowed)
            {
                // for virtual signals, the value in the signal needs to be updated
                if ((Signal is ISignal2 signal))
                {
                    if (string.Compare(signal.NameWithoutPrefix, old, true) == 0)
                        signal.NameWithoutPrefix = expression;

                    if (string.Compare(expression, old) != 0)
                        signal.Active = (expression.Length > 0);
                }
            }
        }

        /// <summary>
        /// Create copy of expression information
        /// </summary>
        /// <returns></returns>
        public ExpressionInfo Clone()
        {
            return new ExpressionInfo(Signal, Expression, Errorpos, TypeOk);
        }
    }

    public class CExpressionInfoConverter : TypeConverter
    {
        public CExpressionInfoConverter()
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Strings become an ExpressionInfo without a signal, so setting the expression updates no
        /// signal.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is String s)
                return new ExpressionInfo(null, s);

            return base.ConvertFrom(context, culture, value);
        }
    }
}
