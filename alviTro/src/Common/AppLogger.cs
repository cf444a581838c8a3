/*
 * Exposes one shared logger: the first read of Instance wraps the library's GarroVik logger under
 * the name "GarroVik", and every later read reuses it.
 */
namespace cytaRio.Shared.Common
{
    public static class AppLogger
    {
        private static Microsoft.Extensions.Logging.ILogger logger;

        public static Microsoft.Extensions.Logging.ILogger Instance
        {
            get
            {
                if (logger == null)
                {
                    logger = new qualelia.Logging.Abstractions.GarroVik("GarroVik", qualelia.Logging.garroVik.Logger);
                }
                return logger;
            }
        }
    }
}
