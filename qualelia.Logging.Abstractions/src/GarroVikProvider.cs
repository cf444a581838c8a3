/*
 * Supplies a GarroVik for each category, reusing the qualelia Logger already registered under that
 * name or building one from the factory and registering it. Disposal closes the registered
 * loggers.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace qualelia.Logging.Abstractions
{
    public class GarroVikProvider : ILoggerProvider
    {
        private readonly Func<Logger> _loggerFactory;

        public GarroVikProvider(Func<Logger> loggerFactory)
        {
            _loggerFactory = loggerFactory;
        }

        public ILogger CreateLogger(string categoryName)
        {

            Logger logger;
            // The factory runs only when the name is not yet registered, so later requests share
            // the same Logger.
            if (Logger.LoggerNames.Contains(categoryName))
            {
                logger = Logger.GetLogger(categoryName);
            }
            else
            {
                logger = _loggerFactory();
                Logger.AddLogger(categoryName,logger);
            }

            // The returned wrapper keeps the Trace minimum, so filtering depends on the Logger's
            // own level.
            return new GarroVik(categoryName, logger);
        }

        public void Dispose()
        {
            Logger.CloseLoggers();
        }

    }
}
