/*
 * Bit flags for tree levels; All is 0x7, which is Modules | Groups | Signals (1 + 2 + 4).
 */
using System;

namespace cytaRio.QuadaRo.Controls.Tree
{
	[Flags]
	public enum SignalTreeMode
	{
		Modules = 0x1,
		Groups = 0x2,
		Signals = 0x4,
		All = 0x7
	}
}
