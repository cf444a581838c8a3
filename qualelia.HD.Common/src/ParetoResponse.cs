/*
 * Carries one reply chunk for a Pareto request, identified by the base request id and a subset id.
 * It holds progress, error text and code, and an optional collection of ParetoReaderData entries.
 * The reply counts as final once it is flagged final or once an error text is set. Its size
 * estimate adds up the sizes of the entries it carries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class ParetoResponse : HdReaderResponse
    {
        [DataMember]
        private int subsetId;
        [DataMember]
        private bool final;
        [DataMember]
        private int progress;
        [DataMember]
        private string error;
        [DataMember]
        private int errorCode;
        [DataMember]
        private ICollection<ParetoReaderData> events;

        /// <summary>
        /// This form carries no entries, so Events is null until a response is built with the other
        /// constructor.
        /// </summary>
        public ParetoResponse(int requestId, int subsetId) : base(requestId)
        {
            error = null;
            errorCode = 0;
            events = null;
            final = false;
            this.subsetId = subsetId;
        }
        public ParetoResponse(int requestId, int subsetId, ICollection<ParetoReaderData> events) : base(requestId)
        {
            error = null;
            errorCode = 0;
            final = false;
            this.subsetId = subsetId;
            this.events = events;
        }

        public int SubsetId { get { return subsetId; } }
        public ICollection<ParetoReaderData> Events
        {
            get { return events; }
        }

        public int Progress
        {
            get { return progress; }
            set { progress = value; }
        }

        public bool Final
        {
            // A non-empty error makes the response final even when final was never set; clearing
            // the error does not reset a final flag that was set explicitly.
            get { return final || !string.IsNullOrEmpty(error); }
            set { final = value; }
        }

        public string Error
        {
            get { return error; }
            set { error = value; }
        }

        public int ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }

        public override int ByteSize
        {
            get
            {
                // Fixed 13 plus the error text, plus the ByteSize of each non-null entry; a null
                // events collection adds nothing.
                int res = 13 + ByteSizeCalulator.Calculate(error);
                if (events != null)
                {
                    foreach (ParetoReaderData data in events)
                    {
                        if (data != null)
                            res += data.ByteSize;
                    }
                }
                return res;
            }
        }
    }
}
