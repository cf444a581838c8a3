/*
 * Carries a parse failure to callers as the expression text plus the error position; the base
 * message is always the shared general text, with an optional more specific message alongside.
 */
using System;

namespace qualelia.Expressions
{
	public class ExpressionException : Exception
	{
		public string Expression;
		public int ErrorPos;
        public string SpecificMessage = "";

		public ExpressionException(String e, int err)
			: base(RawExpressionException.GeneralMessage)
		{
			this.Expression = e;
			this.ErrorPos = err;
		}

		public ExpressionException(String e, int err, string specificMessage)
			: base(RawExpressionException.GeneralMessage)
		{
			this.Expression = e;
			this.ErrorPos = err;
            // A null or empty message leaves SpecificMessage as the empty string, so readers never
            // get null from it.
            if (!String.IsNullOrEmpty(specificMessage))
                this.SpecificMessage = specificMessage;
		}
	}
}
