/*
 * Repeatable assembly-level marker attribute whose constructor ignores its string argument and
 * keeps no state.
 */
using System;

namespace vc.cppcli.attributes.h
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	internal class CppInlineNamespaceAttribute : Attribute
	{
		public CppInlineNamespaceAttribute(string A_0)
		{
		}
	}
}
