/*
 * Wraps a literal number or boolean as an expression item backed by a constant data buffer.
 * Booleans are stored as 1.0 or 0.0, so both forms share one numeric ConstantValue.
 */
using qualelia.Expressions.Data;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

namespace qualelia.Expressions
{
	public class ExpressionConstant : ExpressionItem
	{
		public ExpressionConstant(double constant, ExpressionManager manager)
			: base(manager)
		{
			this.ConstantValue = constant;
			this.channelData = new ConstantAnalogDataBuffer(constant);
		}

		public ExpressionConstant(bool constant, ExpressionManager manager)
			: base(manager)
		{
			this.ConstantValue = constant ? 1.0 : 0.0;
			this.channelData = new ConstantDigitalDataBuffer(constant);
		}

		public override bool Constant => true;

		public double ConstantValue { get; }

		public override bool Diagnose(TreeNodeCollection Nodes, ref List<string> idHistory)
		{
			if (Nodes != null)
			{
				string text;
				if (this.Digital)
				{
					// Any non-zero value prints as true; only exactly 0.0 prints as false.
					text = (this.ConstantValue == 0.0) ? false.ToString() : true.ToString();
				}
				else
				{
					text = this.ConstantValue.ToString();
				}

				Nodes.Add(new TreeNode(text, DiagnoseTreeImageList.Const, DiagnoseTreeImageList.Const));
			}

			return true;
		}

		public override string GetFullExpression(IFullExpressionHelper helper)
		{
			// Uses the invariant culture, unlike the display text in Diagnose, so the rebuilt
			// expression does not depend on the current culture; for example 2.5 stays "2.5" and
			// does not become "2,5".
			return this.ConstantValue.ToString(CultureInfo.InvariantCulture);
		}
	}
}
