using System;
using System.Runtime.Serialization;

namespace qualelia
{
    /// <summary>
    /// The exception that is thrown when the user cancels an async operation that was covering more than configuring a single qualelia device.
    /// </summary>
    [Serializable]
    public class UserAbortException : System.Exception
    {
        /// <summary>
        /// The protected serialization constructor below is needed so that this exception can be
        /// rebuilt after it crosses a serialization boundary.
        /// </summary>
        public UserAbortException() : base() { }

        public UserAbortException(string msg) : base(msg) { }

        protected UserAbortException(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }
    }
}
