/*
 * Orders signals by ascending Id, using the Id type's own CompareTo.
 */
using System.Collections.Generic;
using qualelia;

namespace cytaRio.QuadaRo.Controls.Grid
{
    public class SignalByIdComparer : IComparer<ISignal>
    {
        public int Compare(ISignal x, ISignal y)
        {
            return x.Id.CompareTo(y.Id);
        }
    }
}
