using System.Drawing;
using Xunit;

namespace qualelia.Tests.Icons
{
    public class IconsTests
    {
        [Fact]
        public void IconByNameAndSizeIsImageOfThatSize()
        {
            Assert.Equal(new Size(24, 24), qualelia.Icons.Gui.All.Images.Waterfall(24).Size);
            Assert.Equal(new Size(16, 16), global::Icons.Gui.All.Images.TypoLabel().Size);
            Assert.Equal(new Size(32, 32), qualelia.Icons.SystemTray.Images.QualeliaDataExplorerGreenBorder1px((MiraToStandardResolutions)32).Size);
        }
    }
}
