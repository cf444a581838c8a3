using System;

namespace cytaRio.Shared.Inspectra;

// not allowed to rename values because it goes into the query parameters of the analyzer
[Serializable]
public enum ToMonitorForView
{
    /// <summary>
    /// Member names are sent as query parameters, so renaming breaks the analyzer lookup even if
    /// the number stays the same.
    /// </summary>
    Peak,
    RMS
}
