/*
 * Lists CPU families as single-bit values that can be combined; Any, 127, is all seven bits:
 * 1+2+4+8+16+32+64.
 */
using System.Reflection;
using CrtImplementationDetails;
using vc.cppcli.attributes.g;

namespace S7_writer
{
	[Obfuscation]
	public enum S7CPUType
	{
		None = 0,
		S7_200 = 1,
		S7_300_400 = 2,
		Logo = 4,
		S5 = 8,
		S7_TIA = 16,
		SINAMICS = 32,
		SIMOTION = 64,
		Any = 127
	}
}
