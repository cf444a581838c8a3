using System.Globalization;
using System.Resources;

namespace qualelia.Utilities.Forms.DX.Properties
{
    /// <summary>The strings of Resources.resx.</summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("qualelia.Utilities.Forms.DX.Properties.Resources", typeof(Resources).Assembly));

        internal static CultureInfo Culture { get; set; }

        private static string Get(string name) => ResourceManager.GetString(name, Culture);

        internal static string AddServerToFavorites => Get(nameof(AddServerToFavorites));
        internal static string Default => Get(nameof(Default));
        internal static string Description => Get(nameof(Description));
        internal static string ErrorNotValidHostName => Get(nameof(ErrorNotValidHostName));
        internal static string Favorite => Get(nameof(Favorite));
        internal static string Location => Get(nameof(Location));
        internal static string OK => Get(nameof(OK));
        internal static string Recent => Get(nameof(Recent));
        internal static string RemoveAllRecentServers => Get(nameof(RemoveAllRecentServers));
        internal static string RemoveRecentServer => Get(nameof(RemoveRecentServer));
        internal static string RemoveServerToFavorites => Get(nameof(RemoveServerToFavorites));
    }
}
