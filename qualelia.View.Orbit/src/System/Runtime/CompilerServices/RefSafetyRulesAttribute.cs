/*
 * Declares an internal attribute for modules only, allowed once and not inherited, that stores one
 * integer version passed to its constructor.
 */
using System;

namespace System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
internal sealed class RefSafetyRulesAttribute : Attribute
{
    public readonly int Version;

    public RefSafetyRulesAttribute(int version)
    {
        Version = version;
    }
}
