/*
 * Time signal store whose only own behaviour is cloning: Clone builds a DiagnosticReaderStore, so
 * cloned slices keep this subtype when serialized through HdReaderStore.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class DiagnosticReaderStore : TimeReaderStore
    {
        public DiagnosticReaderStore(HdStoreId id, List<TimeReaderSignal> signals)
            :base(id, signals)
        {
        }

        #region clone

        /// <summary>
        /// Copies the clamped signal slice starting at start through the base clone constructor.
        /// </summary>
        protected DiagnosticReaderStore(DiagnosticReaderStore src, int start, int maxSignals)
            :base(src, start, maxSignals)
        {
        }

        public override HdReaderStore Clone(int start = 0, int maxSignals = -1)
        {
            return new DiagnosticReaderStore(this, start, maxSignals);
        }
        #endregion

    }
}
