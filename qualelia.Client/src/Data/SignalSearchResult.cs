/*
 * Read-write contract for one signal search hit: provider, key, id, name, comments, module, group,
 * free tag and image index.
 */
using System.Collections.Generic;
using System.Reflection;

namespace qualelia.Client.Data
{
    [Obfuscation]
    public interface ISignalSearchResult
    {
        int ProviderId { get; set; }

        string Key { get; set; }

        string Id { get; set; }

        string Name { get; set; }

        string Comment1 { get; set; }

        string Comment2 { get; set; }

        string Module { get; set; }

        string Group { get; set; }

        object Tag { get; set; }

        int ImageIndex { get; set; }
    }

    /// <summary>
    /// Adds a list of signal ids to a search hit.
    /// </summary>
    public interface ISignalSearchResultExtended : ISignalSearchResult
    {
        List<string> SignalIds { get; set; }
    }
}
