namespace qualelia.Logging
{
    /// <summary>
    /// Receives the messages of a running task (overwrite: the message replaces the last one) and its end.
    /// </summary>
    public interface IGarroVikCallback
    {
        void Report(Level level, string message, bool overwrite);

        void Finished();
    }
}
