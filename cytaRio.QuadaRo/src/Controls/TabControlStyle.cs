/*
 * Gives Crownwood TabControls one shared look: Style copies the static VisualStyle, which callers
 * can change first, and sets fixed bold-page and border options.
 */
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Controls;

namespace cytaRio.QuadaRo.Controls
{
    /// <summary>
    /// Common functionality for the TabControl wrapper.
    /// </summary>
    public static class TabControlStyle
    {
        public static VisualStyle VisualStyle = VisualStyle.IDE2005;

        public static void Style(TabControl tc)
        {
            tc.Style = VisualStyle;
            tc.BoldSelectedPage = true;
            tc.IDE2005PixelBorder = false;
            tc.IDE2005HeaderBorder = true;
        }
    }
}
