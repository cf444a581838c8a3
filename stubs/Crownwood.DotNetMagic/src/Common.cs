// Stand-in for Crownwood DotNetMagic's common types (Crownwood.DotNetMagic.Common), over Windows Forms.
using System.Drawing;

namespace Crownwood.DotNetMagic.Common
{
    public enum VisualStyle { Plain, IDE2005, Office2003, Office2007 }

    /// <summary>The colours of a visual style.</summary>
    public class ColorDetails
    {
        public VisualStyle Style { get; set; }

        /// <summary>The dark base colour: Office blue for the Office styles, else the dark control colour.</summary>
        public Color DarkBaseColor => Style == VisualStyle.Office2003 || Style == VisualStyle.Office2007
            ? Color.FromArgb(59, 97, 156) : SystemColors.ControlDark;
    }

    /// <summary>Four edge widths.</summary>
    public class Edges
    {
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
    }
}

// Crownwood's older Magic library: imported (unused) by qualelia.View.GraphMan.
namespace Crownwood.Magic.Common
{
    internal static class NamespaceMarker { }
}
