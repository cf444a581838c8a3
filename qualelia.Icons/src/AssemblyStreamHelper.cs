using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace qualelia
{
    /// <summary>How an icon of a size that is not stored is made.</summary>
    public enum MiraToScalingModes
    {
        NearestAvailableSize,
        /// <summary>The size is given at 96 dpi and scaled to the screen's dpi.</summary>
        Dpi
    }

    /// <summary>Standard icon sizes; each value is the edge length in pixels.</summary>
    public enum MiraToStandardResolutions
    {
        Px16 = 16,
        Px24 = 24,
        Px32 = 32,
        Px48 = 48
    }

    /// <summary>
    /// Hands out the icon library's images by file name and size. No image data ships with the
    /// program, so every icon is a blank (transparent) placeholder of the size asked for.
    /// </summary>
    public static class AssemblyStreamHelper
    {
        public static Image GetGuiImage(string name, int size, MiraToScalingModes scalingMode)
        {
            return GetImage(name, size, scalingMode);
        }

        public static Image GetSystemTrayImage(string name, int size, MiraToScalingModes scalingMode)
        {
            return GetImage(name, size, scalingMode);
        }

        public static Icon GetGuiIcon(string name, int size, MiraToScalingModes scalingMode)
        {
            return Icon.FromHandle(((Bitmap)GetImage(name, size, scalingMode)).GetHicon());
        }

        public static Icon GetSystemTrayIcon(string name, int size, MiraToScalingModes scalingMode)
        {
            return GetGuiIcon(name, size, scalingMode);
        }

        static Image GetImage(string name, int size, MiraToScalingModes scalingMode)
        {
            if (scalingMode == MiraToScalingModes.Dpi)
            {
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                    size = (int)Math.Round(size * g.DpiX / 96f);
            }
            return new Bitmap(size, size, PixelFormat.Format32bppArgb);
        }
    }
}

namespace qualelia.Attributes
{
    /// <summary>Names the icon file that a standard-resolution icon method loads.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class IconFileNameIdentifierAttribute : Attribute
    {
        public IconFileNameIdentifierAttribute(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }
}
