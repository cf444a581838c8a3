using System;
using System.Collections.Generic;
using System.Linq;
using qualelia.Logging.Loggers;

namespace qualelia.Logging
{
    /// <summary>
    /// Base of all loggers: a message at or above <see cref="Level"/> is written, one below it is not.
    /// Loggers can be registered by name (LoggerNames, GetLogger, AddLogger, CloseLoggers).
    /// </summary>
    public abstract class Logger
    {
        private static readonly Dictionary<string, Logger> loggers = new Dictionary<string, Logger>();

        public Level Level { get; set; } = Level.All;
        public bool IsLoggingEnabled { get; set; } = true;
        public bool IsOpen { get; protected set; }
        public bool IsBufferingEnabled { get; set; }
        /// <summary>Thread id and name are written where the format asks for them ({ti}, {tn}).</summary>
        public bool IsContextEnabled { get; set; }
        /// <summary>With buffering on, the longest time in milliseconds between two flushes.</summary>
        public int AutoFlushInterval { get; set; } = 1000;
        public int BufferSize { get; set; } = 1000;

        public static IEnumerable<string> LoggerNames
        {
            get { lock (loggers) return loggers.Keys.ToArray(); }
        }

        public static Logger GetLogger(string name)
        {
            lock (loggers)
                return loggers.TryGetValue(name, out Logger logger) ? logger : null;
        }

        public static void AddLogger(string name, Logger logger)
        {
            lock (loggers)
                loggers[name] = logger;
        }

        /// <summary>Closes and forgets every registered logger.</summary>
        public static void CloseLoggers()
        {
            Logger[] all;
            lock (loggers)
            {
                all = loggers.Values.ToArray();
                loggers.Clear();
            }
            foreach (Logger logger in all)
                logger.Close();
        }

        public static FileLogger CreateFileLogger(string path, string format)
        {
            return new FileLogger(path, format);
        }

        public static Logger CreateCompositeLogger(params Logger[] children)
        {
            return new CompositeLogger(children);
        }

        public virtual void Open()
        {
            IsOpen = true;
        }

        public virtual void Close()
        {
            IsOpen = false;
        }

        public virtual void RemoveChild(Logger child)
        {
        }

        public void Log(Level level, string message, string name = null)
        {
            Log(new Event(level, message, name));
        }

        public void LogFormat(Level level, string format, params object[] args)
        {
            if (IsEnabledFor(level))
                Log(level, Format(format, args));
        }

        /// <summary>
        /// The text with its arguments; a text whose placeholders don't match its arguments is given as it is,
        /// with its arguments after it, instead of throwing.
        /// </summary>
        internal static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
                return format;
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                return format + " (" + string.Join(", ", args) + ")";
            }
        }

        internal void Log(Event ev)
        {
            if (!IsEnabledFor(ev.Level))
                return;
            lock (this)
                Write(ev);
        }

        private bool IsEnabledFor(Level level)
        {
            return IsLoggingEnabled && level != Level.None && level >= Level;
        }

        /// <summary>Writes an event that passed the level check.</summary>
        protected abstract void Write(Event ev);
    }
}
