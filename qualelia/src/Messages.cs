/*
 * Maps between Logging.Level and qualeliaMessageType in both directions and wraps a qualeliaEvent
 * in event arguments for logged messages.
 */
using System;

namespace qualelia
{
    public static class qualeliaMessageTypeHelper
    {
        /// <summary>
        /// Anything other than Debug, Info or Warning, including Logging.Level.None, becomes Error,
        /// so Unknown, which ToLogLevel maps to None, comes back as Error.
        /// </summary>
        public static qualeliaMessageType FromLogLevel(Logging.Level level)
        {
            if (level == Logging.Level.Debug)
                return qualeliaMessageType.Debug;
            else if (level == Logging.Level.Info)
                return qualeliaMessageType.Info;
            else if (level == Logging.Level.Warning)
                return qualeliaMessageType.Warning;
            else
                return qualeliaMessageType.Error;
        }

        public static Logging.Level ToLogLevel(qualeliaMessageType level)
        {
            switch (level)
            {
                case qualeliaMessageType.Debug:
                    return Logging.Level.Debug;
                case qualeliaMessageType.Info:
                    return Logging.Level.Info;
                case qualeliaMessageType.Warning:
                    return Logging.Level.Warning;
                case qualeliaMessageType.Error:
                    // Error maps to Exception; FromLogLevel maps Exception back to Error, so that
                    // round trip holds.
                    return Logging.Level.Exception;
                // ReSharper disable once RedundantCaseLabel
                case qualeliaMessageType.Unknown:
                default:
                    return Logging.Level.None;
            }
        }
    }

    [System.Serializable]
	public class MessageLoggedEventArgs : EventArgs
	{
		public qualeliaEvent msg;

		public MessageLoggedEventArgs(string src, DateTime time, qualeliaMessageType messageType, string message)
		{
							// The values are passed on in a different order from this
							// constructor's own parameters: source, message, type, then time.
							msg = new qualeliaEvent(src, message, messageType, time);
		}

		public MessageLoggedEventArgs(qualeliaEvent ev)
		{
			msg = ev;
		}
	}
}
