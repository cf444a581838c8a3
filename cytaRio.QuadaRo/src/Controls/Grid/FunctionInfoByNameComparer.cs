/*
 * Sorts plugin function infos by Name using string's culture-sensitive CompareTo; x's Name must
 * not be null.
 */
using System.Collections.Generic;
using qualelia.Expressions.Plugin;

namespace cytaRio.QuadaRo.Controls.Grid
{
    public class FunctionInfoByNameComparer : IComparer<PluginFunctionInfo>
    {
        public int Compare(PluginFunctionInfo x, PluginFunctionInfo y)
        {
            return x.Name.CompareTo(y.Name);
        }
    }
}
