namespace qualelia.Utility.CommBase
{
    /// <summary>
    /// Serial port stop bits, numbered as the serial line settings store them.
    /// </summary>
    public enum StopBits
    {
        one = 0,
        onePointFive = 1,
        two = 2
    }

    /// <summary>
    /// Serial port parity, numbered as the serial line settings store them.
    /// </summary>
    public enum Parity
    {
        none = 0,
        odd = 1,
        even = 2,
        mark = 3,
        space = 4
    }
}
