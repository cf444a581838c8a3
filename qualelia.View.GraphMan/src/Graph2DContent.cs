using System.Drawing;
using System.Windows.Forms;
using qualelia.Utility;

using qualelia.Client.Data;


namespace qualelia.View.GraphMan
{
    using TimeRange = qualelia.Client.Data.TimeRange;
    /// <summary>
    /// Chart area for a 2D graph. It paints through GraphPainter2D and draws no signal bars.
    /// </summary>
    public class Graph2DContent : GraphContent
    {
        /// <summary>
        /// The pixel count most recently added to InvalidPixels, kept so RestoreInvalidPixels can
        /// take back exactly that amount.
        /// </summary>
        protected int extraPixels;

        // Constructor(s)
        public Graph2DContent(Graph graph)
            : base(graph)
        {
        }

        // Protected methods

        protected override GraphPainter CreatePainter(PaintEventArgs e)
        {
            return new GraphPainter2D(this, e.Graphics, e.ClipRectangle);
        }

        protected override void DrawSignals(GraphPainter pPainter, Rectangle invalidRect, TimeRange invalidRange, long xRef, double scaleGain, double scaleOffset)
        {
            if (Printing)
            {
                Rectangle realClip = invalidRect;

                // While printing, the invalid rectangle can reach past the manager's bounds, so it
                // is trimmed to them. An empty result means nothing on this page is painted.
                if (realClip.Bottom > manager.Bottom - Top)
                    realClip.Height = manager.Bottom - Top - realClip.Top;

                if (realClip.Right > manager.Right - Left)
                    realClip.Width = manager.Right - Left - realClip.Left;

                if (realClip.Height <= 0 || realClip.Width <= 0)
                    return;

                pPainter.Graphics.Clip = new Region(realClip);
            }
            else
                pPainter.Graphics.Clip = new Region(invalidRect);

            pPainter.SetXScaling(scaleGain, scaleOffset, xRef);
            pPainter.Iterator.InvalidRange = invalidRange;
            ((GraphPainter2D)pPainter).UpdateRect = Rectangle.Intersect(invalidRect, rectInner);
            pPainter.Paint();
        }

        protected override void DrawSignalBars(Graphics g, bool bHorizontal, int offset)
        {
        }

        public override void UpdateSignalBars()
        {
        }




        //  extra pixels are used to calculate vector details which have to be drawn later on when a new position of the slider is known
        //                 
        //                      C                    
        //     A            ***                        B     -------  Cursor position 
        //                 *    *                         
        //     ***********       ***********             
        //             *    
        //          ***                      *****
        //         *                               **      *     
        //     ****                                  *******
        //

        // A ----- B  channel scale range
        // *      point from the user time axis(wall clock track) used to get the e.g. match, length, penetration etc.
        // C      off-screen point where user time axis is positioned, so the details for such point have to be calculated

        internal void IncreaseInvalidPixels(int extraPixels)
        {
            // Calls must pair with RestoreInvalidPixels. A second increase before a restore
            // overwrites the stored count, so the later restore leaves the first amount in
            // InvalidPixels.
            this.extraPixels = extraPixels;
            InvalidPixels += extraPixels;
        }

        internal void RestoreInvalidPixels()
        {
            InvalidPixels -= extraPixels;
            extraPixels = 0;
        }

    }
}
