/*
 * Declares a delegate that builds a PlaceholderInstance from a Placeholder and four integers.
 */
using System.Xml.Serialization;

namespace cytaRio.Shared.Inspectra;

public delegate PlaceholderInstance PlaceholderInstanceCreator(Placeholder placeholder, int start, int length, int width, int precision);
