using System;

namespace cytaRio.Utility
{
    /// <summary>Marks a property that may be read from several threads at once; a marker only.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class XeParallelAccessAttribute : Attribute
    {
    }
}
