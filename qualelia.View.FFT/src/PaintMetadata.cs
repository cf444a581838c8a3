
/*
 * Carries the drawing options that stacked symbols read: resources, flip and axis flags, layout
 * mode and horizontal scale.
 */
namespace qualelia.View.FFT
{
    public class PaintMetadata
    {
        public ResourceManager ResourceManager;
        public bool FlipVertical;
        public bool VControlVertical;
        public bool TickaxisOnOtherSide;
        public LayoutMode LayoutMode;
        public ScaleDouble HScale;
    }
}
