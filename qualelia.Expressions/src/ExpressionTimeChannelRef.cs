using System.Collections.Generic;
using System.Windows.Forms;

namespace qualelia.Expressions
{
	/// <summary>
	/// The time channel T; it takes no name because the store provides a single time channel.
	/// </summary>
	public class ExpressionTimeChannelRef : ExpressionItem
	{
		public ExpressionTimeChannelRef(ExpressionManager manager)
			: base(manager)
		{
			this.channelData = manager.GetTimeChannel();
		}

		public override bool Diagnose(TreeNodeCollection Nodes, ref List<string> idHistory)
		{
			// this (T) is always a channel, if it is unknown then something is wrong with the signals
			if (this.channelData != null)
			{
				if (Nodes != null)
					Nodes.Add(new TreeNode("T", DiagnoseTreeImageList.TimeAnalogOk, DiagnoseTreeImageList.TimeAnalogOk));
				return true;
			}
			if (Nodes != null)
				Nodes.Add(new TreeNode("T", DiagnoseTreeImageList.TimeAnalogNok, DiagnoseTreeImageList.TimeAnalogNok));
			return false;
		}
	}
}
