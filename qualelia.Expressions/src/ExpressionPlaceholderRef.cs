/*
 * References a named placeholder in an expression, resolved once through the manager's placeholder
 * search. It reports itself both as a dependency, wrapped in braces, and as a placeholder name.
 * Names containing a colon are diagnosed like channel references: the resolved data's own
 * diagnosis is used when available, otherwise an ok or not-found node is added. Full-expression
 * expansion is left to the helper, keyed by name.
 */
using qualelia.Expressions.Data;
using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.Expressions
{
	public class ExpressionPlaceholderRef : ExpressionItem
	{
		public ExpressionPlaceholderRef(string name, ExpressionManager manager)
			: base(manager)
		{
			this.Name = name;
			this.channelData = manager.SearchPlaceholder(name);
		}

		public string Name { get; }

		public override void GetDependentChannels(HashSet<string> channels)
		{
			// Braces keep placeholder dependencies apart from channel ids in the same set; for
			// example, the name X is recorded as {X}.
			channels.Add("{" + this.Name + "}");
		}

		public override void GetPlaceholders(HashSet<string> placeholders)
		{
			placeholders.Add(this.Name);
		}

		public override bool Diagnose(TreeNodeCollection Nodes, ref List<string> idHistory)
		{
			// If this is a reference like "Signal:Something" (technically this is no placeholder, but the code works)
			// then check if it can be found. Different imageindex is used.
			if (this.Name.Contains(":"))
			{
				IChannelDiagnose dataDiag = this.channelData as IChannelDiagnose;
				if (dataDiag != null)
				{
					if (idHistory == null)
						idHistory = new List<string>();
					// The id history is pushed before and popped after delegation, as for channel
					// references, so the nested diagnosis sees the current chain.
					idHistory.Add(this.channelData.Id);
					bool ok = dataDiag.Diagnose(Nodes, ref idHistory);
					if (idHistory.Count > 0)
						idHistory.RemoveAt(idHistory.Count - 1);
					return ok;
				}
				if (this.channelData != null)
				{
					if (Nodes != null)
					{
						if (!this.Digital)
							Nodes.Add(
									new TreeNode(this.channelData.Id, DiagnoseTreeImageList.TimeAnalogOk, DiagnoseTreeImageList.TimeAnalogOk));
						else
							Nodes.Add(
									new TreeNode(this.channelData.Id, DiagnoseTreeImageList.TimeDigitalOk, DiagnoseTreeImageList.TimeDigitalOk));
					}
					return true;
				}
			}
			// This is a real 'placeholder'
			else
			{
				if (this.channelData != null)
				{
					if (Nodes != null)
						Nodes.Add(
								new TreeNode(this.channelData.Id, DiagnoseTreeImageList.PlaceholderOk, DiagnoseTreeImageList.PlaceholderOk));
					return true;
				}
			}
			// Reached whenever the lookup failed, including a colon-style name that resolved to
			// nothing; the node shows the name as written.
			if (Nodes != null)
				Nodes.Add(
						new TreeNode(this.Name, DiagnoseTreeImageList.PlaceholderNok, DiagnoseTreeImageList.PlaceholderNok));
			return false;
		}

		public override string GetFullExpression(IFullExpressionHelper helper)
		{
			return helper.GetFullExpressionByPlaceholder(helper, this.Name);
		}
	}
}
