/*
 * Project kinds where Tia implicitly takes 2, so All, 3, equals Step7 (1) combined with Tia.
 */
using System.Reflection;
using CrtImplementationDetails;
using vc.cppcli.attributes.i;

namespace S7_writer
{
	[Obfuscation]
	public enum S7ProjectType
	{
		All = 3,
		Step7 = 1,
		Tia
	}
}
