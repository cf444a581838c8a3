using System.Drawing;
using System.Windows.Forms;

namespace qualelia.HD.Client.Forms.HdSignalTree
{
    /// <summary>
    /// Images of the HD signal tree nodes. The host may hand in its module images; without them the
    /// tree shows its own plain images.
    /// </summary>
    public static class HdTreeNodeImages
    {
        public const int Store = 0;
        public const int Folder = 1;
        public const int Signal = 2;
        public const int Custom = 3;

        private static ImageList moduleImages;

        public static ImageList ModuleImages => moduleImages;

        public static void SetModuleImages(ImageList list)
        {
            moduleImages = list;
        }

        /// <summary>
        /// Creates the image list of one tree: store, folder, signal and custom node.
        /// </summary>
        internal static ImageList CreateImageList()
        {
            var list = new ImageList { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };
            list.Images.Add(Plain(Color.SteelBlue));
            list.Images.Add(Plain(Color.Goldenrod));
            list.Images.Add(Plain(Color.SeaGreen));
            list.Images.Add(Plain(Color.Gray));
            return list;
        }

        private static Bitmap Plain(Color color)
        {
            var bmp = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(bmp))
            using (var b = new SolidBrush(color))
                g.FillRectangle(b, 3, 3, 10, 10);
            return bmp;
        }
    }
}
