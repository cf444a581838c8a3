/*
 * Defines the items the StackManager places: a position on the X axis plus the owning layer. The
 * marker and band variants carry what their layer needs to draw them.
 */
using System;

namespace qualelia.View.FFT
{
    public class StackObject : IComparable<StackObject>
    {
        public double X;
        public StackLayer StackLayer;

        public StackObject(double x, StackLayer stackLayer)
        {
            X = x;
            StackLayer = stackLayer;
        }

        /// <summary>
        /// Orders by X only, so sorting and binary search in the StackManager treat equal X as the
        /// same slot.
        /// </summary>
        public int CompareTo(StackObject otherStackObject)
        {
            return X.CompareTo(otherStackObject.X);
        }
    }

    public class MarkerTriangleStackObject : StackObject
    {
        public IMarker Marker;

        public MarkerTriangleStackObject(double x, StackLayer stackLayer, IMarker marker) : base(x, stackLayer)
        {
            this.Marker = marker;
        }
    }

    public class BandTriangleStackObject : StackObject
    {
        public StackBand StackBand;

        public BandTriangleStackObject(double x, StackLayer stackLayer, StackBand stackBand) : base(x, stackLayer)
        {
            StackBand = stackBand;
        }
    }
}
