/*
 * Lists value types by name; with no explicit values they run from 0 for S7Bool to 16 for S5Real.
 */
using System.Reflection;
using CrtImplementationDetails;
using vc.cppcli.attributes.i;

namespace S7_writer
{
	[Obfuscation]
	public enum S7DataTypeEnum
	{
		S7Bool,
		S7Byte,
		S7Word,
		S7DWord,
		S7Int,
		S7DInt,
		S7Real,
		S7Char,
		S7Timer,
		S7Counter,
		S7Time,
		S7SInt,
		S7USInt,
		S7UInt,
		S7UDInt,
		S7LReal,
		S5Real
	}
}
