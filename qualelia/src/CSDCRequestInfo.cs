using System;
using System.Collections;

namespace qualelia
{
	/// <summary>
	/// This structure describes the request to qualelia_SCD 
	/// Used in serialize
	/// </summary>
	[Serializable]
	public class CSDCRequestInfo
	{
		// Request Info
		// seconds remaining for entering the data
		public int SecondsRemaining;
		// are all devices up and running (required for autodisable)
		public bool AllOk;
		// are all devices disabled -> i.e. do not have valid requests
		public bool GlobalError;
		// is the autodisable functionality on
		public bool AutoDisable;
		
		// Status window text
		// displayed in status window
		public string Status;

		// Tree nodes description
		public System.Collections.ArrayList Nodes;

		/// <summary>
		/// Starts with an empty status text and an empty node list.
		/// </summary>
		public CSDCRequestInfo()
		{
			Status = "";
			Nodes = new ArrayList (2);
		}

		/// <summary>
		/// Tree node shown for the request; Children holds further SDCNode entries.
		/// </summary>
		[Serializable]
		public class SDCNode
		{
			// text to display
			public string Text;
			// id of node image (0 - red, 1 - yellow, 2 - green signal)
			public int ImageIndex;

			// collection of childs
			public ArrayList Children;

			public SDCNode(string text, int imageIndex)
			{
				Text = text;
				ImageIndex = imageIndex;
				
				Children = new ArrayList (4);
			}
		}
	}
}
