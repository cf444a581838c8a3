using System;

namespace qualelia.Logging
{
    /// <summary>
    /// The program's logger: the static methods write to <see cref="Logger"/> (nothing is written while
    /// it is null). An instance is the default <see cref="IXplorerLogger"/>: it writes to the same logger
    /// and reports each message to the callback where one is given.
    /// </summary>
    public class garroVik : IXplorerLogger
    {
        private static volatile Logger logger;

        public static Logger Logger
        {
            get { return logger; }
            set { logger = value; }
        }

        public static void Log(Level level, string message)
        {
            logger?.Log(level, message);
        }

        public static void Log(string message)
        {
            Log(Level.Info, message);
        }

        public static void Log(Exception ex)
        {
            Log(Level.Exception, ex?.ToString());
        }

        public static void Log(Level level, Exception ex)
        {
            Log(level, ex?.ToString());
        }

        public static void Log(string message, Exception ex)
        {
            Log(Level.Exception, message + ": " + ex);
        }

        public static void Log(Exception ex, string message)
        {
            Log(message, ex);
        }

        public static void LogFormat(Level level, string format, params object[] args)
        {
            logger?.LogFormat(level, format, args);
        }

        public static void DebugFormat(string format, params object[] args)
        {
            LogFormat(Level.Debug, format, args);
        }

        void IXplorerLogger.Log(IGarroVikCallback cb, bool overwrite, string format, params object[] args)
        {
            Write(cb, Level.Info, overwrite, format, args);
        }

        void IXplorerLogger.LogError(IGarroVikCallback cb, string format, params object[] args)
        {
            Write(cb, Level.Exception, false, format, args);
        }

        private static void Write(IGarroVikCallback cb, Level level, bool overwrite, string format, object[] args)
        {
            string message = Logger.Format(format, args);
            Log(level, message);
            cb?.Report(level, message, overwrite);
        }
    }
}
