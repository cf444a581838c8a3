/*
 * Sorts placeholder definitions by PlaceholderString, using string's culture-sensitive CompareTo;
 * x's PlaceholderString must not be null.
 */
using System.Collections.Generic;
using cytaRio.Shared.Inspectra;

namespace cytaRio.QuadaRo.Controls.Grid
{
    public class PlaceholderDefinitionByNameComparer : IComparer<PlaceholderDefinition>
    {
        public int Compare(PlaceholderDefinition x, PlaceholderDefinition y)
        {
            return x.PlaceholderString.CompareTo(y.PlaceholderString);
        }
    }
}
