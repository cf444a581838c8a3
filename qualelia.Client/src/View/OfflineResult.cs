/*
 * Abstract result that enumerates its sub-results through SubResultIterator, which foreach reads
 * on each call. OfflineResultCollection is a plain list of such results.
 */
using System.Collections;

namespace qualelia.Client.View
{
    public abstract class OfflineResult : IEnumerable
    {
        public string Id { get; set; }

        public abstract IEnumerator SubResultIterator { get; }

        public abstract int NrSubResults { get; }

        public abstract object LastSubResult { get; }

        IEnumerator IEnumerable.GetEnumerator() { return SubResultIterator; }
    }

    public class OfflineResultCollection : System.Collections.Generic.List<OfflineResult>
    {  }
}
