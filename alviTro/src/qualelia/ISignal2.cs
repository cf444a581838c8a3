namespace qualelia
{
    /// <summary>A signal whose name and activity can be changed (virtual signals).</summary>
    public interface ISignal2 : ISignal
    {
        bool Active { get; set; }

        string NameWithoutPrefix { get; set; }
    }

    /// <summary>A signal with its comments, for channel metadata.</summary>
    public interface ISignal3 : ISignal
    {
        string Comment1 { get; }

        string Comment2 { get; }
    }
}
