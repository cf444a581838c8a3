/*
 * Replies to a time-period request with a list of TimePeriod items for a named store and
 * time-period configuration. It also carries an order number, exposed through IOrdered, a final
 * flag and an error text. The order and data fields are public and also exposed through
 * properties, so both paths change the same state.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    [DataContract]
    public class TimePeriodRequestResponse : HdReaderResponse, IOrdered
    {
        [DataMember]
        public int order;
        [DataMember]
        public List<TimePeriod> data;
        [DataMember]
        private bool final;
        [DataMember]
        private string timePeriodName;
        [DataMember]
        private string storeName;
        [DataMember]
        private string error;

        /// <summary>
        /// Defaults give order 0, not final, and an empty error string rather than null; the
        /// configuration name is stored in the timePeriodName field.
        /// </summary>
        public TimePeriodRequestResponse(int requestId, List<TimePeriod> data, string storeName, string timePeriodConfigName, int order = 0, bool final = false, string error = "") : base(requestId)
        {
            this.order = order;
            this.data = data;
            this.final = final;
            this.storeName = storeName;
            this.timePeriodName = timePeriodConfigName;
            this.error = error;
        }

        /// <summary>
        /// A fixed 4, whatever the number of periods in data.
        /// </summary>
        public override int ByteSize => 4;

        public bool Final {
            get { return final; }
            set { final = value; }
        }

        public string StoreName
        {
            get { return storeName; }
            set { storeName = value; }
        }
        public string TimePeriodConfigName
        {
            get { return timePeriodName; }
            set { timePeriodName = value; }
        }
        public string Error { get{ return error; } }
        public int Order { get => order; set => order = value; }
        public List<TimePeriod> Data { get => data; set => data = value; }
    }


}
