/*
 * Names three connection modes; with no explicit values they are numbered 0, 1 and 2.
 */
using System.Reflection;
using CrtImplementationDetails;
using vc.cppcli.attributes.h;

namespace S7_writer
{
	[Obfuscation]
	public enum S7ConnMode
	{
		TCP,
		PCCP,
		TCP_TIA
	}
}
