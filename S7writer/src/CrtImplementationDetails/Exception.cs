using System;

namespace CrtImplementationDetails
{
    /// <summary>
    /// Wraps a message and an optional inner exception. The serialization constructor keeps the
    /// type serializable.
    /// </summary>
    [Serializable]
    internal class Exception : System.Exception
    {
        public Exception(string message, System.Exception innerException) : base(message, innerException)
        {
        }

        protected Exception(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {

        }
        public Exception(string message)
            : base(message)
        {
        }
    }
}
