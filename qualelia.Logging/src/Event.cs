using System;
using System.Threading;

namespace qualelia.Logging
{
    /// <summary>
    /// One log message as a logger writes it.
    /// </summary>
    public class Event
    {
        public Event(Level level, string message, string name)
        {
            Level = level;
            Message = message;
            Name = name;
            Time = DateTime.Now;
            ThreadId = Thread.CurrentThread.ManagedThreadId;
            ThreadName = Thread.CurrentThread.Name;
        }

        public Level Level { get; }
        public string Message { get; }
        public string Name { get; }
        public DateTime Time { get; }
        public int ThreadId { get; }
        public string ThreadName { get; }
    }
}
