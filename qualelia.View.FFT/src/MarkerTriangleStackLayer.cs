/*
 * Places marker triangles in the shared stack. Update builds one stack object per collapsable
 * marker at its X, and the StackManager feeds the chosen levels back through AddPaintObject. Each
 * placed marker is indexed both by the marker and by its GUID. That second index lets
 * ChangeMarkerPoints find the paint object when the marker lookup misses, and shift the marker's
 * points by the stacked height.
 */
using System.Collections.Generic;
using System.Drawing;

namespace qualelia.View.FFT
{
    public class MarkerTriangleStackLayer : StackLayer
    {
        private readonly IGetCollapsableMarkers getCollMarkerDef;

        /// <summary>
        /// Pixel offset for each marker, level times symbol height.
        /// </summary>
        private readonly Dictionary<IMarker, int> heightOffsets = new Dictionary<IMarker, int>();
        public Dictionary<IMarker, MarkerTrianglePaintObject> MarkerToPaintObjects = new Dictionary<IMarker, MarkerTrianglePaintObject>();
        public Dictionary<System.Guid, MarkerTrianglePaintObject> MarkerGuidToPaintObjects = new Dictionary<System.Guid, MarkerTrianglePaintObject>();

        public MarkerTriangleStackLayer(IGetCollapsableMarkers getCollMarkerDef)
        {
            this.getCollMarkerDef = getCollMarkerDef;
        }

        public override int GetSize()
        {
            return SpectrumSlaveChart.TrianglePixelHeight;
        }

        public override void AddPaintObject(StackObject stackObject, int heightLevel)
        {
            var markerTStackObject = stackObject as MarkerTriangleStackObject;

            var markerTPaintObject = new MarkerTrianglePaintObject(heightLevel, stackObject, StackManager.PaintMetadata, markerTStackObject.Marker.GetColor());
            StackPaintObjects.Add(markerTPaintObject);

            // Add throws on a repeated marker or GUID within one placement.
            heightOffsets.Add(markerTStackObject.Marker, heightLevel * StackManager.HeightOfOneSymbol);
            MarkerToPaintObjects.Add(markerTStackObject.Marker, markerTPaintObject);
            MarkerGuidToPaintObjects.Add(markerTStackObject.Marker.GetGuid(), markerTPaintObject);
        }

        public override void Update(bool updateCompleteStack = true)
        {
            // Clear layer data
            StackObjects.Clear();
            heightOffsets.Clear();
            MarkerToPaintObjects.Clear();

            // Add StackObjects
            foreach (var markerValue in getCollMarkerDef.GetCollapsableMarkers())
            {
                var stackObject = new MarkerTriangleStackObject(markerValue.X, this, markerValue.Marker);
                AddStackObject(stackObject);
            }

            base.Update(updateCompleteStack);
        }

        public int GetHeightOffset(IMarker m)
        {
            if (heightOffsets.TryGetValue(m, out int height))
                return height;

            // Unknown markers give 0, which cannot be told apart from level 0.
            return 0;   // error value
        }

        /// <summary>
        /// pixelShift ends as (level + 1) times the symbol height. For example, level 2 with 12
        /// pixel symbols passes 24 to GetMarkerTriangleDirection and returns 36; it stays 0 when
        /// the marker is not found.
        /// </summary>
        public void ChangeMarkerPoints(IMarker marker, ref Point p1, ref Point p2, out int pixelShift)
        {
            pixelShift = 0;

            if (MarkerToPaintObjects.TryGetValue(marker, out MarkerTrianglePaintObject markerTPaintObject)
                || MarkerGuidToPaintObjects.TryGetValue(marker.GetGuid(), out markerTPaintObject))
            {
                var curMetadata = StackManager.PaintMetadata;
                pixelShift = markerTPaintObject.HeightLevel * StackManager.HeightOfOneSymbol;
                MarkerManager.GetMarkerTriangleDirection(ref p1, ref p2, curMetadata.FlipVertical,
                    curMetadata.VControlVertical, curMetadata.TickaxisOnOtherSide, curMetadata.LayoutMode != LayoutMode.landscape, pixelShift, out _, out _, true);
                pixelShift += StackManager.HeightOfOneSymbol;
            }
        }

        public override void ResetPaintData()
        {
            base.ResetPaintData();
            // StackManager.Update calls this on every layer before placing, so all three maps are
            // empty before AddPaintObject refills them.
            heightOffsets.Clear();
            MarkerToPaintObjects.Clear();
            MarkerGuidToPaintObjects.Clear();
        }
    }
}
