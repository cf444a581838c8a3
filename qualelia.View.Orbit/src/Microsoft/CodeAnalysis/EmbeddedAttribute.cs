/*
 * Declares an empty, sealed, internal attribute type with no data and default usage.
 */
using System;

namespace Microsoft.CodeAnalysis;

internal sealed class EmbeddedAttribute : Attribute
{
}
