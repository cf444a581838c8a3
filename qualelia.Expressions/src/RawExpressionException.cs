/*
 * Parse failure raised while scanning expression text through a raw character pointer, recording
 * where scanning stopped. Its static GeneralMessage is also used as the message of
 * ExpressionException. The factory methods build localized specific messages for disallowed
 * functions and wrong argument counts.
 */
using System;
using qualelia.Expressions.Functions;
using qualelia.Expressions.Plugin;
using qualelia.Utility;

namespace qualelia.Expressions
{
	internal unsafe class RawExpressionException : Exception
	{
		/// <summary>
		/// Points into the text being parsed at the failure point and is valid only as long as that
		/// buffer is.
		/// </summary>
		public char* Expression;
        public string SpecificMessage = string.Empty;
		public static string GeneralMessage = "Expression parse error";

		public RawExpressionException(char* p)
			: base(GeneralMessage)
		{
			this.Expression = p;
		}

		public RawExpressionException(char* p, string specificMessage)
			: base(specificMessage)
		{
			this.Expression = p;
			this.SpecificMessage = specificMessage;
		}

		public static RawExpressionException CreateFunctionException(char* p, IExpressionFunction f)
		{
			return new RawExpressionException(p, Localizer.Format("FunctionNotAllowedError", f.Name));
		}

		public static RawExpressionException CreateMissingParameterException(char* p, PluginFunctionInfo info, int nrParameters)
		{
			// Fixed-count functions get the message without the optional wording; both forms pass
			// the name, the minimum count and the number of parameters supplied.
			if (info.MinArguments == info.MaxArguments)
			{
				return new RawExpressionException(p, Localizer.Format("ErrMissingParameters", info.Name, info.MinArguments, nrParameters));
			}
			else
			{
				return new RawExpressionException(p, Localizer.Format("ErrMissingParametersOptional", info.Name, info.MinArguments, nrParameters));
			}
		}
	}
}
