/*
 * Abstract DataContract base for reader responses. It keeps the RequestId passed to its
 * constructor, and each KnownType subclass must report its own ByteSize.
 */
using System.Runtime.Serialization;

namespace qualelia.HD.Common
{
    #region HdReaderResponse

    [DataContract]
    [KnownType(typeof(TimeResponse))]
    [KnownType(typeof(LengthResponse))]
    [KnownType(typeof(EventResponse))]
    [KnownType(typeof(ParetoResponse))]
    [KnownType(typeof(EventAckResponse))]
    [KnownType(typeof(TimePeriodRequestResponse))]
    public abstract class HdReaderResponse
    {
        protected HdReaderResponse(int requestId)
        {
            this.RequestId = requestId;
        }

        [DataMember]
        public int RequestId;

        public abstract int ByteSize { get; }
    }

    #endregion
}
