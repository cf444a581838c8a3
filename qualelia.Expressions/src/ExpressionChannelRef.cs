/*
 * Represents a reference to a named channel inside a compiled expression tree. The constructor
 * resolves the id through the manager once and keeps the result in the inherited channelData.
 * Dependency collection reports the raw id. Diagnosis either hands off to the channel's own
 * diagnosis or adds a single tree node. Full-expression expansion passes the resolved channel to
 * the helper.
 */
using qualelia.Expressions.Data;
using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.Expressions
{
	public class ExpressionChannelRef : ExpressionItem
	{
		public ExpressionChannelRef(string id, ExpressionManager manager)
			: base(manager)
		{
			this.Id = id;
			// May be null when the store knows no such id; Diagnose then shows the raw Id with the
			// not-found image and returns false.
			this.channelData = manager.SearchChannel(id);
		}

		public string Id { get; }

		public override void GetDependentChannels(HashSet<string> channels)
		{
			channels.Add(this.Id);
		}

		public override bool Diagnose(TreeNodeCollection Nodes, ref List<string> idHistory)
		{
			IChannelDiagnose dataDiag = this.channelData as IChannelDiagnose;
			if (dataDiag != null)
			{
				if (idHistory == null)
					idHistory = new List<string>();
				// Pushes the channel id before delegating so the nested diagnosis sees the chain
				// of channels being visited, and pops it afterwards so the list returns to its
				// previous length for sibling items.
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
						Nodes.Add(new TreeNode(this.channelData.Id, DiagnoseTreeImageList.TimeAnalogOk, DiagnoseTreeImageList.TimeAnalogOk) { Tag = this.channelData.Id });
					else
						Nodes.Add(new TreeNode(this.channelData.Id, DiagnoseTreeImageList.TimeDigitalOk, DiagnoseTreeImageList.TimeDigitalOk) { Tag = this.channelData.Id });
				}
				return true;
			}
			if (Nodes != null)
				Nodes.Add(new TreeNode(this.Id, DiagnoseTreeImageList.TimeAnalogNok, DiagnoseTreeImageList.TimeAnalogNok) { Tag = this.Id});
			return false;
		}

		public override string GetFullExpression(IFullExpressionHelper helper)
		{
			return helper.GetFullExpression(helper, this.channelData);
		}
	}
}
