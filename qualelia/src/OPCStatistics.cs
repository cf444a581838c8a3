/*
 * Serializable holder of OPC counts for clients, groups, items, reads, writes and changes, plus an
 * update time.
 */
#region using


#endregion

namespace qualelia
{
	[System.Serializable]
	public class OPCStatistics
	{
		public int NrClients;
		public int NrGroups;
		public int NrItems;
		public int NrReads;
		public int NrWrites;
		public int NrChanges; // callbacks counted
		public int UpdateTime;
	}
}
