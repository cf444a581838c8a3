using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.HD.Common.Query;
using qualelia.View.HdQueries.Properties;

namespace qualelia.View.HdQueries.Controls
{
	public partial class QueryControl
	{
		/// <summary>
		/// The sub-query of an aggregate: "field FROM signal WHERE" and its filter condition below.
		/// </summary>
		private partial class SubRow : Row
		{
			private Row child;
			private readonly Label lblField;
			private readonly Label lblFrom;
			private readonly Label lblEvent;
			private readonly Label lblWhere;

			public SubRow(QueryControl owner, Row parent, SubExpression expression)
				: base(owner, parent)
			{
				lblField = owner.Add(this, expression.Field);
				lblFrom = owner.Add(Resources.QueryTextFrom);
				lblEvent = owner.Add((QueryRow)null, expression.Event);
				lblWhere = owner.Add(Resources.QueryWhere);
				if (expression.Expression is BinaryExpression be)
					child = new BinaryRow(owner, this, be);
				else if (expression.Expression is GroupExpression ge)
					child = new GroupRow(owner, this, ge);
			}

			public SubExpression CreateQuery()
			{
				var sub = new SubExpression();
				sub.Field = (lblField.Tag as Pair<Row, FieldExpression>)?.Item2 ?? sub.Field;
				sub.Event = (lblEvent.Tag as Pair<QueryRow, SignalExpression>)?.Item2 ?? sub.Event;
				if (child is BinaryRow brow)
					sub.Expression = brow.CreateQuery();
				else if (child is GroupRow grow)
					sub.Expression = grow.CreateQuery();
				return sub;
			}

			public List<string> GetSelectedHdIds(string serverHost)
			{
				var result = new List<string>();
				var sig = (lblEvent.Tag as Pair<QueryRow, SignalExpression>)?.Item2;
				if (sig != null && !string.IsNullOrEmpty(sig.StoreName))
					result.Add(sig.GetHdId(serverHost, Owner.QueryType));
				return result;
			}

			public override void Dispose()
			{
				if (null != child)
					child.Dispose();
				Owner.Remove(lblField);
				Owner.Remove(lblFrom);
				Owner.Remove(lblEvent);
				Owner.Remove(lblWhere);
				Owner.ShowPics(this, false, false, false);
			}

			public override IList<Row> Children => null != child ? new[] { child } : base.Children;

			public override void RemoveChild(Row row)
			{
				if (null == row || child != row)
					return;
				child.Parent = null;
				child = null;
			}

			public override void ReplaceChild(Row rOld, Row rNew)
			{
				if (child != rOld)
					return;
				child = rNew;
				rNew.Parent = this;
			}

			protected override Point Location => Point.Add(lblField.Location, new Size(0, (lblField.Height - Height) / 2));

			public override int Layout(Point location)
			{
				lblField.Location = new Point(location.X, location.Y + (Height - lblField.Height) / 2);
				lblFrom.Location = new Point(lblField.Right + Space, location.Y + (Height - lblFrom.Height) / 2);
				lblEvent.Location = new Point(lblFrom.Right + Space, location.Y + (Height - lblEvent.Height) / 2);
				lblWhere.Location = new Point(lblEvent.Right + Space, location.Y + (Height - lblWhere.Height) / 2);
				lblWhere.Visible = null != child;
				return (null == child) ? location.Y + Height : child.Layout(new Point(location.X + Indent, location.Y + Height));
			}
		}
	}
}
