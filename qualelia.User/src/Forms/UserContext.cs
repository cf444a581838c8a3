namespace qualelia.User.Forms
{
    /// <summary>
    /// Flags; Provider equals LocalUser and ADUser together.
    /// </summary>
    [System.Flags]
    public enum UserContext
    {
        None = 0,
        LocalUser = 1,
        ADUser = 1 << 1,
        Provider = 3,
        // Unspecified is None (no tree node data); Root is a provider's root node.
        Unspecified = None,
        Root = 1 << 2
    }
}
