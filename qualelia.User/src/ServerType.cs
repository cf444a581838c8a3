namespace qualelia.User
{
    /// <summary>
    /// None means no server type is set.
    /// </summary>
    public enum ServerType
    {
        None = 0,
        cytaRio = 1,
        qualeliaHD = 2,
        // Unspecified is None; Server and Client split the user providers for logging out.
        Unspecified = None,
        Server = 3,
        Client = 4
    }
}
