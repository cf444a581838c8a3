/*
 * Builds the band triangle layer of the shared stack. Update turns each band from GetBands into a
 * stack object at the band's center. The StackManager then calls AddPaintObject with the level it
 * picked for that band. AddPaintObject records the paint object and its pixel offset (level times
 * symbol height) for each band number and curve pair. GetHeightOffset, GetMouseRectangleTriangle
 * and GetLineBandsPoints read those records back for hit testing and line drawing, and both maps
 * are emptied on Update and on ResetPaintData, so lookups only see the latest placement.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace qualelia.View.FFT
{
    public class BandTriangleStackLayer : StackLayer
    {
        /// <summary>
        /// Tuple compares by value, so a fresh key built from the same band number and curve finds
        /// an existing dictionary entry.
        /// </summary>
        public class BandNumberAndCurve : Tuple<int, SpectrumSlaveCurve>
        {
            public BandNumberAndCurve(int bandNumber, SpectrumSlaveCurve curve) : base(bandNumber, curve)
            { }
        }

        /// <summary>
        /// Pixel offset for each band, for example level 2 with a 12 pixel symbol gives 24.
        /// </summary>
        private readonly Dictionary<BandNumberAndCurve, int> heightOffsets = new Dictionary<BandNumberAndCurve, int>();
        public Dictionary<BandNumberAndCurve, BandTrianglePaintObject> BandToPaintObjects = new Dictionary<BandNumberAndCurve, BandTrianglePaintObject>();
        private readonly IGetBands GetBands;

        public BandTriangleStackLayer(IGetBands getBands)
        {
            GetBands = getBands;
        }

        public override int GetSize()
        {
            return SpectrumSlaveChart.TrianglePixelHeight;
        }

        public override void AddPaintObject(StackObject stackObject, int heightLevel)
        {
            // Expects a BandTriangleStackObject; any other stack object yields null here.
            var bandTStackObject = stackObject as BandTriangleStackObject;
            var metadata = bandTStackObject.StackBand.SpectrumBandMetadata;
            var curve = bandTStackObject.StackBand.Curve;

            var bandTPaintObject = new BandTrianglePaintObject(heightLevel, stackObject, StackManager.PaintMetadata, metadata.Color);
            StackPaintObjects.Add(bandTPaintObject);

            var metadataIdentifier = new BandNumberAndCurve(metadata.BandNumber, curve);

            // Dictionary.Add throws if two bands in one placement share both band number and
            // curve.
            heightOffsets.Add(metadataIdentifier, heightLevel * StackManager.HeightOfOneSymbol);
            BandToPaintObjects.Add(metadataIdentifier, bandTPaintObject);
        }

        public override void Update(bool updateCompleteStack = true)
        {
            // Clear layer data
            StackObjects.Clear();
            heightOffsets.Clear();
            BandToPaintObjects.Clear();

            // Add StackObjects
            foreach (var stackband in GetBands.GetBands())
            {
                // The band's center becomes X, which the StackManager uses to sort and to test
                // overlaps.
                var stackObject = new BandTriangleStackObject(stackband.BandInformation.Result.Center, this, stackband);
                AddStackObject(stackObject);
            }

            base.Update(updateCompleteStack);
        }

        public int GetHeightOffset(int bandNumber, SpectrumSlaveCurve curve)
        {
            var bandMetadataID = new BandNumberAndCurve(bandNumber, curve);

            if (heightOffsets.TryGetValue(bandMetadataID, out int height))
                return height;

            // A band that was not placed yields 0, the same value as a band placed on level 0.
            return 0;   // error value
        }

        public Rectangle GetMouseRectangleTriangle(int bandNumber, SpectrumSlaveCurve curve, int valuePixelMin, int valuePixelMax)
        {
            var bandMetadataID = new BandNumberAndCurve(bandNumber, curve);

            if (BandToPaintObjects.TryGetValue(bandMetadataID, out BandTrianglePaintObject curTrianglePaintObject))
            {
                var bandTStackObject = curTrianglePaintObject.StackObject as BandTriangleStackObject;
                
                // With the tick axis on the other side, triangles stack downward from
                // valuePixelMax; otherwise they stack upward from valuePixelMin. Example: symbol
                // 12, level 1, center pixel 100 and valuePixelMin 200 give a 12 by 12 square at X
                // 94, Y 176.
                if (StackManager.PaintMetadata.TickaxisOnOtherSide)
                {
                    return new Rectangle(bandTStackObject.StackBand.CenterFreqPixel - StackManager.HeightOfOneSymbol / 2,
                            valuePixelMax + StackManager.HeightOfOneSymbol * curTrianglePaintObject.HeightLevel,
                            StackManager.HeightOfOneSymbol, StackManager.HeightOfOneSymbol);
                }
                return new Rectangle(bandTStackObject.StackBand.CenterFreqPixel - StackManager.HeightOfOneSymbol / 2,
                    valuePixelMin - (curTrianglePaintObject.HeightLevel + 1) * StackManager.HeightOfOneSymbol,
                    StackManager.HeightOfOneSymbol, StackManager.HeightOfOneSymbol);
            }
            // Returned when the band and curve pair has no paint object from the latest placement.
            return Rectangle.Empty;   // error value
        }

        public void GetLineBandsPoints(int bandNumber, SpectrumSlaveCurve curve, ref Point pBottom, ref Point pTop)
        {
            // Only pBottom moves, and only when the tick axis is not on the other side; pTop is
            // never changed.
            if (StackManager.PaintMetadata.TickaxisOnOtherSide)
                return;
            pBottom.Y -= GetHeightOffset(bandNumber, curve);
        }

        public override void ResetPaintData()
        {
            base.ResetPaintData();
            heightOffsets.Clear();
            BandToPaintObjects.Clear();
        }
    }
}
