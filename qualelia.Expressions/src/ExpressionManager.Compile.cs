using System;
using qualelia.Utility;

namespace qualelia.Expressions
{
	public partial class ExpressionManager
	{
		/// <summary>
		/// Parses the whole text into a tree and folds its constant parts. On a fault the result is
		/// null and expressionException tells what and at which character offset; a fault found
		/// while building a function or folding (an argument of the wrong type) is put at offset 0.
		/// </summary>
		private unsafe IExpressionItem InternalCompile(string expression, out ExpressionException expressionException)
		{
			expressionException = null;
			if (expression == null)
				expression = string.Empty;
			fixed (char* start = expression)
			{
				char* p = start;
				try
				{
					Expression e = new Expression(ref p, this, out RawExpressionException raw);
					if (raw == null)
					{
						while (*p == ' ' || *p == '\t') p++;
						// The parse stops at the first character that is neither operand nor
						// operator, e.g. a ')' without '('; anything left over is a fault.
						if (*p != 0)
							raw = new RawExpressionException(p, Localizer.Format("ErrUnexpectedCharacter", *p));
					}
					if (raw != null)
					{
						expressionException = new ExpressionException(expression, (int)(raw.Expression - start), raw.SpecificMessage);
						return null;
					}
					return e.Optimize();
				}
				catch (Exception ex)
				{
					expressionException = new ExpressionException(expression, 0, ex.Message);
					return null;
				}
			}
		}
	}
}
