/*
 * Bit-flag filter for the signal tree: each member sets its own bit, so filters combine with | and
 * are tested with &.
 */
using System;

namespace cytaRio.QuadaRo.Controls.Tree
{
	[Flags]
	public enum SignalTreeFilter
	{
		None = 0x0,
		Analog = 0x1,
		Digital = 0x2,
		Technostring = 0x4,
		SpecialNodes = 0x8,
		Invalid = 0x10,
		TempDisabled = 0x20,
		Vector = 0x40,
		Camera = 0x80,
		OnlyWriteable = 0x100,
		InspectraWithoutOrbit = 0x200,
		Placeholders = 0x400,
		PQU = 0x800,
		InspectraOrbit = 0x1000,
		Event = 0x2000,
		EventNumericField = 0x4000,
		EventTextField = 0x8000,
		InCycle = 0x10000,
		TimePeriods = 0x20000,
		/// <summary>
		/// Default is Analog | Digital, which is 0x3; None sets no bit, so HasFlag(None) is true
		/// for any value.
		/// </summary>
		Default = Analog | Digital
	}
}
