namespace qualelia.User
{
    /// <summary>
    /// None means no server type is set.
    /// </summary>
    public enum ServerType
    {
        None = 0,
        cytaRio = 1,
        qualeliaHD = 2
    }
}
