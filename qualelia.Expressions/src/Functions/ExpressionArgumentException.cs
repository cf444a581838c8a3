/*
 * Raised when an expression function gets an unusable argument. It records which function and
 * which argument index failed, and builds a localized message once at construction. All three
 * values are written out and read back during serialization, so a deserialized copy reports the
 * same message.
 */
using System;
using System.Runtime.Serialization;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
    [Serializable]
    public class ExpressionArgumentException : System.ApplicationException
    {
        public FunctionType Function;
        public int ArgumentIndex;

        private readonly string message;

        public ExpressionArgumentException(FunctionType f, int argIndex, string detailMessage = null)
        {
            Function = f;
            ArgumentIndex = argIndex;
            // The message is kept in a field because the Message override returns it; a non-empty
            // detail text is appended after a single space.
            this.message = Localizer.Format("ExpressionArgumentError", argIndex, f.ToString());
            if (!string.IsNullOrEmpty(detailMessage))
                this.message += " " + detailMessage;
        }

        public override string Message
        {
            get { return message; }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These keys must match the ones read in the protected constructor; the enum is stored
            // as its int value.
            info.AddValue("MyMessage", message);
            info.AddValue("FunctionType", (int)Function);
            info.AddValue("ArgumentIndex", ArgumentIndex);
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Deserialization constructor: restores the fields from the keys written in GetObjectData.
        /// </summary>
        protected ExpressionArgumentException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            message = info.GetString("MyMessage");
            Function = (FunctionType)info.GetInt32("FunctionType");
            ArgumentIndex = info.GetInt32("ArgumentIndex");
        }
    }

}
