/*
 * Defines what remains after placement: each paint object pairs a placed stack object with its
 * level and draws itself on request. Triangle variants also keep the PaintMetadata and color given
 * at creation and forward them, with the level, to SpectrumSlaveChart painting routines. The
 * marker variant uses the marker's two points, and the band variant uses the band's center pixel
 * and its manager's chart.
 */
using System.Drawing;

namespace qualelia.View.FFT
{
    public abstract class StackPaintObject
    {
        public StackObject StackObject;
        public int HeightLevel;

        public abstract void OnPaint(Graphics gfx);

        protected StackPaintObject(int heightLevel, StackObject stackObject)
        {
            StackObject = stackObject;
            HeightLevel = heightLevel;
        }
    }

    public abstract class TrianglePaintObject : StackPaintObject
    {
        /// <summary>
        /// The PaintMetadata object the StackManager held when this object was placed.
        /// </summary>
        protected PaintMetadata trianglePaintMetadata;
        protected Color color;

        protected TrianglePaintObject(int heightLevel, StackObject stackObject, PaintMetadata trianglePaintMetadata, Color color) : base(heightLevel, stackObject)
        {
            this.trianglePaintMetadata = trianglePaintMetadata;
            this.color = color;
        }
    }

    public class MarkerTrianglePaintObject : TrianglePaintObject
    {
        public MarkerTrianglePaintObject(int heightLevel, StackObject stackObject, PaintMetadata trianglePaintMetadata, Color color) : base(heightLevel, stackObject, trianglePaintMetadata, color)
        { }

        public MarkerTriangleStackObject MarkerTriangleStackObject => StackObject as MarkerTriangleStackObject;

        public override void OnPaint(Graphics gfx)
        {
            // Relies on the stack object's layer being a MarkerTriangleStackLayer attached to a
            // StackManager.
            var markerTriangleStackLayer = MarkerTriangleStackObject.StackLayer as MarkerTriangleStackLayer;
            SpectrumSlaveChart.PaintMarkerTriangle(gfx, markerTriangleStackLayer.StackManager.HeightOfOneSymbol, color, trianglePaintMetadata.ResourceManager,
                trianglePaintMetadata.FlipVertical, trianglePaintMetadata.VControlVertical, trianglePaintMetadata.TickaxisOnOtherSide, trianglePaintMetadata.LayoutMode != LayoutMode.landscape,
                MarkerTriangleStackObject.Marker.GetP1(), MarkerTriangleStackObject.Marker.GetP2(), HeightLevel);
        }
    }

    public class BandTrianglePaintObject : TrianglePaintObject
    {
        public BandTrianglePaintObject(int heightLevel, StackObject stackObject, PaintMetadata trianglePaintMetadata, Color color) : base(heightLevel, stackObject, trianglePaintMetadata, color)
        { }

        public BandTriangleStackObject BandTriangleStackObject => StackObject as BandTriangleStackObject;

        public override void OnPaint(Graphics gfx)
        {
            var bandTriangleStackLayer = BandTriangleStackObject.StackLayer as BandTriangleStackLayer;
            // The manager must be a SlaveGraphManager, since its Chart is passed to the painter.
            var iSlaveManager = bandTriangleStackLayer.StackManager.Manager as SlaveGraphManager;
            var bandTriangleStackObject = StackObject as BandTriangleStackObject;
            
            // The last argument is a pixel offset, level times symbol height, whereas the marker
            // painter receives the bare level.
            SpectrumSlaveChart.PaintBandTriangle(gfx,
                bandTriangleStackObject.StackBand.CenterFreqPixel, iSlaveManager.Chart, color, trianglePaintMetadata.ResourceManager,
                trianglePaintMetadata.TickaxisOnOtherSide, HeightLevel * bandTriangleStackLayer.StackManager.HeightOfOneSymbol);
        }
    }
}
