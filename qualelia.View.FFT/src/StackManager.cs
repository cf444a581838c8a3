/*
 * Arranges small symbols from several layers into levels so that neighbours do not overlap, and
 * paints them through one overlay window. A layer's Update rebuilds its stack objects, sorts them
 * by X and normally calls StackManager.Update. That call fetches fresh PaintMetadata, clears every
 * layer's paint data, then places each object of each layer, layer by layer, on the lowest free
 * level. Placement hands each object back to its layer through AddPaintObject, and painting walks
 * Layers in order, shifted by the front plane offset. Levels are shared across layers, so symbols
 * from different layers at close X stack on each other.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using qualelia.Utility;

namespace qualelia.View.FFT
{
    public class StackManager
    {
        /// <summary>
        /// Symbol size in pixels; every layer must report this size to be added, and it is also the
        /// step between levels.
        /// </summary>
        public int HeightOfOneSymbol;
        public PaintMetadata PaintMetadata;
        public List<StackLayer> Layers = new List<StackLayer>();
        public IGraphManager Manager;

        protected OverlayWindow overlayWindow;
        protected IPaintMetadataRetriever metadataRetriever;

        public StackManager(OverlayWindowManager overlayWindowManager, IGraphManager manager, IPaintMetadataRetriever metadataRetriever, Control control, int heightOfOneSymbol)
        {
            HeightOfOneSymbol = heightOfOneSymbol;
            Manager = manager;
            this.metadataRetriever = metadataRetriever;

            // Create OverlayWindow
            overlayWindow = overlayWindowManager.CreateOverlayWindow(Rectangle.Empty, OnPaint, (int)OverlayPriority.Medium);
            overlayWindow.Visible = true;
        }

        public void Invalidate()
        {
            overlayWindow.Invalidate();
        }

        public Rectangle Bounds
        {
            get => overlayWindow.Bounds;
            set => overlayWindow.Bounds = value;
        }

        public bool AddLayer(StackLayer stackLayer)
        {
            // A layer of any other size is rejected with false and is never placed or painted.
            if (stackLayer.GetSize() != HeightOfOneSymbol)
                return false;

            // Back reference that layers need for PaintMetadata, the symbol height and Invalidate.
            stackLayer.StackManager = this;
            Layers.Add(stackLayer);
            return true;
        }

        public void OnPaint(object sender, PaintEventArgs paintEventArgs)
        {
            OnPaint(paintEventArgs.Graphics);
        }

        public void OnPaint(Graphics gfx)
        {
            // Save transformation
            var old = gfx.Transform.Clone();

            // Consider frontplaneOffset
            Size frontplaneOffset = Manager.GetFrontPlaneOffset();
            // Translating the graphics shifts every layer's drawing by the front plane offset; the
            // saved transform is restored afterwards so later painting is unaffected.
            gfx.TranslateTransform(frontplaneOffset.Width, frontplaneOffset.Height);

            // Paint StackManager layers
            foreach (var stackLayer in Layers)
            {
                stackLayer.DoPaint(gfx);
            }

            // Restore transformation
            gfx.Transform = old;
        }

        public void Update()
        {
            // Try getting the new PaintMetadata. Returns false if no PaintMetadata is available.
            if (!ReloadStackManagerInformation())
                return;

            // The check above has just refreshed PaintMetadata, so this ratio is current.
            double zoomLevel = PaintMetadata.HScale.Ratio;

            // Catch division by zero errors
            if (Math.Abs(zoomLevel) == 0)
                return;

            // Invalidate last paint operation
            Invalidate();

            // Paint data is rebuilt from scratch; the stack objects themselves are kept and come
            // from each layer's own Update.
            foreach (var stackLayer in Layers)
                stackLayer.ResetPaintData();
            // One list per level, kept sorted by X and shared by all layers; level 0 starts empty.
            var heightLevelStackObjectsDataPairs = new List<List<StackObject>> { new List<StackObject>() };

            // Minimum X distance between two symbols on one level: the symbol height divided by
            // the scale ratio, so 12 pixels at ratio 2 gives 6.
            double scaledSymbolHeight = HeightOfOneSymbol / Math.Abs(zoomLevel);

            foreach (var stackLayer in Layers)
            {
                foreach (var stackObject in stackLayer.StackObjects)
                {
                    bool isPlaced = false;
                    int heightLevel = -1;
                    // Tries levels upward from 0 and adds a new, empty level when needed, so every
                    // object is eventually placed. Example with threshold 6: objects at X 10, 14
                    // and 30 go to levels 0, 1 and 0, because 14 lies within 6 of 10 but 30 does
                    // not.
                    while (!isPlaced)
                    {
                        heightLevel++;

                        // If there is no current element, add an empty list
                        if (heightLevel >= heightLevelStackObjectsDataPairs.Count)
                            heightLevelStackObjectsDataPairs.Add(new List<StackObject>());

                        List<StackObject> stackObjectsCurrentLevel = heightLevelStackObjectsDataPairs[heightLevel];

                        // Find insert position
                        int bsearchResult = stackObjectsCurrentLevel.BinarySearch(stackObject);

                        int insertPosition;

                        // An empty list also takes this branch, since BinarySearch then returns
                        // ~0, which equals ~Count.
                        if (bsearchResult == ~stackObjectsCurrentLevel.Count) // new element is a new upper boundary
                        {
                            // Don't check overlaps on emptyList
                            if (stackObjectsCurrentLevel.Count != 0)
                            {
                                // Check if new element overlaps with the last (highest) element
                                if (OverlapOnSameLevel(stackObject, stackObjectsCurrentLevel[stackObjectsCurrentLevel.Count - 1], scaledSymbolHeight))
                                    continue;
                            }

                            insertPosition = ~bsearchResult;
                        }
                        else if (bsearchResult < 0) // new element is within the list
                        {
                            // This is the insert position via binary search under the assumption the new element did not already exist within the list
                            insertPosition = ~bsearchResult;

                            // Check if new element overlaps with the element left to it
                            if (insertPosition > 0 && OverlapOnSameLevel(stackObject, stackObjectsCurrentLevel[insertPosition - 1], scaledSymbolHeight))
                                    continue;

                            // Check if new element overlaps with the element right to it
                            if (OverlapOnSameLevel(stackObject, stackObjectsCurrentLevel[insertPosition], scaledSymbolHeight))
                                    continue;
                        }
                        else
                        {
                            // A non-negative result means an object with the same X already sits
                            // on this level, so the next level is tried.
                            continue;
                        }
                        

                        // The element can be placed on this level!
                        // Insert StackObject
                        stackObjectsCurrentLevel.Insert(insertPosition, stackObject);
                        isPlaced = true;

                        // Add StackPaintObject
                        stackLayer.AddPaintObject(stackObject, heightLevel);
                    }
                }
            }
        }

        /// <summary>
        /// A distance of exactly scaledSymbolHeight still counts as overlap, and equal X always
        /// overlaps.
        /// </summary>
        public bool OverlapOnSameLevel(StackObject stackObject1, StackObject stackObject2, double scaledSymbolHeight)
        {
            if (stackObject1.X < stackObject2.X)
                return stackObject2.X - stackObject1.X <= scaledSymbolHeight;
            else
                return stackObject1.X - stackObject2.X <= scaledSymbolHeight;
        }

        /// <summary>
        /// Returns false when the retriever has no metadata, which makes Update stop before any
        /// paint data is cleared.
        /// </summary>
        public bool ReloadStackManagerInformation()
        {
            PaintMetadata = metadataRetriever.GetPaintMetadata();
            return PaintMetadata != null;
        }
    }

    /// <summary>
    /// Base for one kind of stacked symbol; it holds the layer's stack objects and the paint
    /// objects produced by the last placement.
    /// </summary>
    public abstract class StackLayer
    {
        /// <summary>
        /// Set by StackManager.AddLayer; Update, Invalidate and derived layers dereference it, so
        /// the layer must be added first.
        /// </summary>
        public StackManager StackManager = null;

        public List<StackObject> StackObjects = new List<StackObject>();
        public List<StackPaintObject> StackPaintObjects = new List<StackPaintObject>();

        public abstract void AddPaintObject(StackObject paintObject, int heightLevel);

        public abstract int GetSize();

        /// <summary>
        /// Sorting by X gives the StackManager its input order. With updateCompleteStack false only
        /// the sort happens, and the paint objects from the previous placement stay.
        /// </summary>
        public virtual void Update(bool updateCompleteStack = true)
        {
            StackObjects.Sort();

            if(updateCompleteStack)
                StackManager.Update();
        }

        public void DoPaint(Graphics gfx)
        {
            foreach (var paintObject in StackPaintObjects)
            {
                paintObject.OnPaint(gfx);
            }
        }

        public void AddStackObject(StackObject stackObject)
        {
            StackObjects.Add(stackObject);
        }

        public virtual void ResetPaintData()
        {
            StackPaintObjects.Clear();
        }

        public void Invalidate()
        {
            StackManager.Invalidate();
        }
    }
}
