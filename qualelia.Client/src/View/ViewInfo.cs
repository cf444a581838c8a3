/*
 * Immutable description of one view type: its type string, display name, and small and large
 * images, all fixed by the constructor.
 */
using System.Drawing;

namespace qualelia.Client.View
{
    public class ViewInfo
    {
        public ViewInfo(string type, string displayName, Image small, Image large)
        {
            Type = type;
            DisplayName = displayName;
            SmallImage = small;
            LargeImage = large;
        }

        public string Type { get; }

        public string DisplayName { get; }

        public Image SmallImage { get; }

        public Image LargeImage { get; }
    }
}
