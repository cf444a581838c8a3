/*
 * Bridges Microsoft.Extensions.Logging's ILogger onto a qualelia Logger. Each Log call is gated by
 * IsEnabled, mapped to a qualelia level through GetQualeliaLevel, formatted, and forwarded with
 * the category name attached.
 */
using System;
using Microsoft.Extensions.Logging;

namespace qualelia.Logging.Abstractions
{
    public class GarroVik : ILogger
    {
        private readonly string _name;
        private readonly Logger _logger;
        private readonly LogLevel _minimumlLevel;

        public GarroVik(string name, Logger logger)
        {
            _name = name;
            _logger = logger;
            _minimumlLevel = LogLevel.Trace;
        }

        /// <summary>
        /// Chains to the two-argument constructor, then replaces its Trace default with the given
        /// minimum level.
        /// </summary>
        public GarroVik(string name, Logger logger, LogLevel minimumLevel) : this(name, logger)
        {
            _name = name;
            _logger = logger;
            _minimumlLevel = minimumLevel;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // Any exception from the level check, the formatter or the underlying logger is
            // swallowed, so logging never throws back to the caller.
            try
                {
                if (!IsEnabled(logLevel))
                    {
                        return;
                    }
                _logger.Log(logLevel.GetQualeliaLevel(), formatter(state, exception), _name);
            }
            catch 
            { }
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            //Không mô hình theo như mô hình của qualelia khi mà chỉ được log khi level tối thiểu
            if (logLevel < _minimumlLevel) return false;

            // Both gates must pass: the requested level must reach this wrapper's minimum, and the
            // underlying logger must be enabled with its own level at or below the mapped level.
            return _logger.IsLoggingEnabled
                   && _logger.Level <= logLevel.GetQualeliaLevel();
        }

        /// <summary>
        /// Scopes are not supported; callers get null instead of a disposable.
        /// </summary>
        public IDisposable BeginScope<TState>(TState state)
           => null;
    }
}
