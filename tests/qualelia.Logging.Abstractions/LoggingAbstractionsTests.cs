using System;
using System.IO;
using Microsoft.Extensions.Logging;
using qualelia.Logging;
using qualelia.Logging.Abstractions;
using Xunit;

namespace qualelia.Tests.LoggingAbstractions
{
    public class LoggingAbstractionsTests
    {
        private static string TempLog() => Path.Combine(Path.GetTempPath(), "t004_" + Guid.NewGuid().ToString("N") + ".log");

        [Fact]
        public void ProviderLoggerWritesAtOrAboveLevelsOnly()
        {
            string path = TempLog();
            string category = "cat" + Guid.NewGuid().ToString("N");
            Logger fileLogger = Logger.CreateFileLogger(path, "[{ln}] {msg}");
            fileLogger.Level = Level.Info;
            using (var provider = new GarroVikProvider(() => fileLogger))
            {
                ILogger logger = provider.CreateLogger(category);
                logger.LogInformation("info {0}", 1);
                logger.LogDebug("below the logger's level");
                new GarroVik(category, fileLogger, LogLevel.Error).LogWarning("below the minimum");
                // The same category gets the registered logger, not a new one from the factory.
                provider.CreateLogger(category).LogCritical("critical");
            }
            Assert.Equal(new[] { "[Info] info 1", "[Exception] critical" }, File.ReadAllLines(path));
            File.Delete(path);
        }

        [Fact]
        public void SetLevelAndGetLevelMapBothWays()
        {
            Logger logger = Logger.CreateFileLogger(TempLog(), null);
            logger.SetLevel(LogLevel.Critical);
            Assert.Same(Level.Exception, logger.Level);
            Assert.Equal(LogLevel.Error, logger.GetLevel());
            logger.SetLevel(LogLevel.Trace);
            Assert.Same(Level.All, logger.Level);
            Assert.Equal(LogLevel.Trace, logger.GetLevel());
            logger.SetLevel(LogLevel.Warning);
            Assert.Equal(LogLevel.Warning, logger.GetLevel());
        }

        private class ProbeFilter : FuncFilter
        {
            public ProbeFilter(Func<Event, bool> match, Func<Event, bool> accept) : base(match, accept) { }
            public bool Match(Event e) => Matches(e);
        }

        [Fact]
        public void FuncFilterAcceptsAndMatchesByItsDelegates()
        {
            var filter = new ProbeFilter(e => e.Level == Level.Debug, e => e.Message == "yes");
            Assert.True(filter.Accepts(new Event(Level.Info, "yes", null)));
            Assert.False(filter.Accepts(new Event(Level.Info, "no", null)));
            Assert.True(filter.Match(new Event(Level.Debug, "no", null)));
            Assert.False(filter.Match(new Event(Level.Info, "yes", null)));
        }
    }
}
