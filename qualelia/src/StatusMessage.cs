/*
 * Serializable status message identified by a message type and a numeric code, with format
 * arguments and an Overwrite flag.
 */
using System;
using System.Reflection;

namespace qualelia
{
    [Serializable]
    [Obfuscation(Exclude = true)]
    public class StatusMessage
    {
        public qualeliaMessageType Type;
        public bool Overwrite;

        public int Code;
        public object[] Arguments;

        /// <summary>
        /// Overwrite defaults to false. With no extra arguments, params passes an empty array, so
        /// Arguments is only null when null is passed explicitly.
        /// </summary>
        public StatusMessage(qualeliaMessageType type, int code, params object[] args) :
            this(type, false, code, args)
        { }

        public StatusMessage(qualeliaMessageType type, bool bOverwrite, int code, params object[] args)
        {
            Type = type;
            Overwrite = bOverwrite;
            Code = code;
            Arguments = args;
        }
    }
}
