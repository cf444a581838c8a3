/*
 * References a text channel by id, resolved once through the manager's text-channel search, and
 * marks itself as text. Diagnosis uses the channel's own diagnosis when available; otherwise it
 * adds a single ok or not-found node.
 */
using qualelia.Expressions.Data;
using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.Expressions
{
	public class ExpressionTextChannelRef : ExpressionItem
	{
		private readonly string id;

		public ExpressionTextChannelRef(string id, ExpressionManager manager)
			: base(manager)
		{
			this.id = id;
			this.channelData = manager.SearchTextChannel(id);
		}

		public override bool IsText => true;

		public override bool Diagnose(TreeNodeCollection Nodes, ref List<string> idHistory)
		{
			IChannelDiagnose dataDiag = this.channelData as IChannelDiagnose;
			if (dataDiag != null)
			{
				if (idHistory == null)
					idHistory = new List<string>();
				// Push before and pop after delegation keep the history list the same length for
				// the caller.
				idHistory.Add(this.channelData.Id);
				bool ok = dataDiag.Diagnose(Nodes, ref idHistory);
				if (idHistory.Count > 0)
					idHistory.RemoveAt(idHistory.Count - 1);
				return ok;
			}

			if (this.channelData != null)
			{
				if (Nodes != null)
					Nodes.Add(new TreeNode(this.channelData.Id, DiagnoseTreeImageList.TechnoOk, DiagnoseTreeImageList.TechnoOk));
				return true;
			}

			if (Nodes != null)
				Nodes.Add(new TreeNode(id, DiagnoseTreeImageList.TechnoNok, DiagnoseTreeImageList.TechnoNok));
			return false;
		}
	}
}
