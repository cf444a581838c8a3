/*
 * Translates between Microsoft.Extensions.Logging's LogLevel and the qualelia Level. SetLevel and
 * GetQualeliaLevel map outward to Level, while GetLevel maps back by casting the logger level's
 * Priority to a private enum. The two directions are not exact inverses.
 */
using System;
using Microsoft.Extensions.Logging;

namespace qualelia.Logging.Abstractions
{
    public static class GarroVikAbstractionExtensions
    {
        /// <summary>
        /// Thiết lập cấp độ giúp ghi log chính xác hơn
        /// </summary>
        public static void SetLevel(this Logger logger, LogLevel logLevel)
        {
            // A null logger is silently ignored rather than throwing.
            if (logger == null)return;
            logger.Level = logLevel.GetQualeliaLevel();
        }

        internal static Level GetQualeliaLevel(this LogLevel logLevel)
        {
            switch (logLevel)
            {
                // Error and Critical both collapse to Level.Exception, and unknown values fall
                // back to Level.Info.
                case LogLevel.Trace:
                    return Level.All;
                case LogLevel.Debug:
                    return Level.Debug;
                case LogLevel.Information:
                    return Level.Info;
                case LogLevel.Warning:
                    return Level.Warning;
                case LogLevel.Error:
                case LogLevel.Critical:
                    return Level.Exception;
                case LogLevel.None:
                    return Level.None;
                default:
                    return Level.Info;
            }
        }

        /// <summary>
        /// Get log level from current logger in java logger should not use
        /// but in some condition  can use this function
        /// </summary>
        public static LogLevel GetLevel(this Logger logger)
        {
            // For example, setting Critical through SetLevel stores Level.Exception, which reads
            // back here as Error.
            var logLevelPriority = (GarroVikPriority)logger.Level.Priority;
            switch (logLevelPriority)
            {
                case GarroVikPriority.All:
                    return LogLevel.Trace;
                // Verbose and Config have no LogLevel counterpart, so they fold into Debug and
                // Information.
                case GarroVikPriority.Verbose:
                case GarroVikPriority.Debug:
                    return LogLevel.Debug;
                case GarroVikPriority.Info:
                case GarroVikPriority.Config:
                    return LogLevel.Information;
                case GarroVikPriority.Warning:
                    return LogLevel.Warning;
                case GarroVikPriority.Exception:
                    return LogLevel.Error;
                case GarroVikPriority.None:
                    return LogLevel.None;
                // Any Priority that equals none of the enum values reads back as Information.
                default:
                    return LogLevel.Information;
            }
        }
        /// <summary>
        /// GetLevel recognises a Priority only when it equals one of these values exactly. All and
        /// None sit at the int extremes, bounding every other priority.
        /// </summary>
        private enum GarroVikPriority
        {
            All = Int32.MinValue,
            Debug = 1,
            Verbose = 8,

            //Configuration info would go here if used, by convention priority 64
            Config = 0x00000040,

            Info = 0x00000200,
            Warning = 0x00000400,
            Exception = 0x00008000,

            None = 0x7fffffff
        }
    }
}
