using System;

namespace qualelia
{
    /// <summary>
    /// Thrown when a timer cannot be started; it carries only a message.
    /// </summary>
    public class TimerStartException : ApplicationException
    {
        public TimerStartException(string message)
            : base(message)
        {
        }
    }
}
