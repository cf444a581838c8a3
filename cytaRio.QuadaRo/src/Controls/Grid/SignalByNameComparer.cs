/*
 * Orders signals by Name with string's culture-sensitive CompareTo; x's Name must not be null.
 */
using System.Collections.Generic;
using qualelia;

namespace cytaRio.QuadaRo.Controls.Grid
{
    public class SignalByNameComparer : IComparer<ISignal>
    {
        public int Compare(ISignal x, ISignal y)
        {
            return x.Name.CompareTo(y.Name);
        }
    }
}
