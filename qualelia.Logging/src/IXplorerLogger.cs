namespace qualelia.Logging
{
    /// <summary>
    /// A logger that also reports each message to a callback (a progress display) where one is given.
    /// </summary>
    public interface IXplorerLogger
    {
        void Log(IGarroVikCallback cb, bool overwrite, string format, params object[] args);

        void LogError(IGarroVikCallback cb, string format, params object[] args);
    }
}
