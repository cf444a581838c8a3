// Files that write `using Icons;`, `using Icons.Gui;` or `using Icons.Gui.All;` (Standard, Strips) above
// their namespace look the icon library up from the global namespace; these classes give them the
// same icons as qualelia.Icons.
using System.Drawing;
using System.Drawing.Imaging;

namespace Icons.Gui.All
{
    public class Images : qualelia.Icons.Gui.All.Images { }
    public class Ico : qualelia.Icons.Gui.All.Ico { }
}

namespace Icons.Gui.Standard
{
    public class Images : qualelia.Icons.Gui.Standard.Images { }
    public class Ico : qualelia.Icons.Gui.Standard.Ico { }
}

namespace Icons.Gui.Strips
{
    /// <summary>
    /// The module icons of the signal trees as one strip of 16 x 16 icons side by side (ImageList.AddStrip
    /// cuts it; the trees use indexes up to 182). A blank placeholder like every icon.
    /// </summary>
    public static class CytaRioModuleImages
    {
        public static Image Image => new Bitmap(16 * 256, 16, PixelFormat.Format32bppArgb);
    }
}
