/*
 * Gives axes a zoom history and describes each zoom change to a listener. AxisZoom keeps a stack
 * of scales whose top is the current scale; an empty stack means the base Scale is current. Zoom
 * and ZoomByValues push a modified clone. Pan and ZoomCurrentScale change the current scale in
 * place. ZoomUndo pops and ZoomClear empties the stack. When sendZoomInformation is true, each
 * change passes a ZoomInformation subclass to ZoomInformationHandler.
 */
using System.Collections.Generic;
using System.Linq;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Base type of the messages passed to ZoomInformationHandler; the subclass tells which kind of
    /// change happened.
    /// </summary>
    public class ZoomInformation
    {
        public ZoomInformation()
        {
        }
    }

    public class ZoomInformationChangeScale : ZoomInformation
    {
        public double Min;
        public double Max;
        public ZoomInformationChangeScale(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }


    public class ZoomInformationAutoScale : ZoomInformation
    {
        public ZoomInformationAutoScale()
        {
        }
    }

    public class ZoomInformationNormalZoom : ZoomInformation
    {
        public double Min;
        public double Max;
        public ZoomInformationNormalZoom(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }


    public class ZoomInformationZoomOutOnce : ZoomInformation
    {
        public ZoomInformationZoomOutOnce()
        {
        }
    }

    public class ZoomInformationZoomOutFull : ZoomInformation
    {
        public ZoomInformationZoomOutFull()
        {
        }
    }


    public abstract class AxisZoom : Axis
    {
        /// <summary>
        /// Zoom history, with the newest scale last. An empty list means the axis shows its base
        /// Scale.
        /// </summary>
        protected List<ScaleDouble> zoomStack;

        /// <summary>
        /// Optional listener. Every invoke uses ?., so a null handler just skips the notification.
        /// </summary>
        public ZoomInformationHandler ZoomInformationHandler;

        protected AxisZoom()
        {
            zoomStack = new List<ScaleDouble>(2);
        }

        /// <summary>
        /// is the axis zoomed?
        /// </summary>
        /// <returns></returns>
        public bool IsZoomed()
        {
            return zoomStack.Count > 0;
        }

        /// <summary>
        /// returns the actual zoom stack as a copy - i.e. the caller can freely edit the returned stack
        /// </summary>
        /// <returns></returns>
        public List<ScaleDouble> GetZoomStack()
        {
            // Each entry is cloned, so callers can edit the returned scales without changing the
            // axis.
            List<ScaleDouble> zoomStack = new List<ScaleDouble>();
            foreach (ScaleDouble scl in this.zoomStack)
            {
                zoomStack.Add(scl.Clone());
            }
            return zoomStack;
        }

        /// <summary>
        /// sets the zoom stack of the axis
        /// </summary>
        /// <param name="zoomStack"></param>
        public void SetZoomStack(List<ScaleDouble> zoomStack)
        {
            // The list is stored as given, without copying, so the caller's later changes to it
            // show up in this axis.
            this.zoomStack = zoomStack;
        }

        public override ScaleDouble CurrentScale
        {
            get
            {
                // The top of the stack is current; with nothing zoomed, the base Scale object
                // itself is returned.
                if (zoomStack.Count > 0)
                    return zoomStack[zoomStack.Count - 1];
                else
                    return Scale;
            }
        }

        /// <summary>
        /// pan the current scale
        /// </summary>
        /// <param name="pixFrom"></param>
        /// <param name="pixTo"></param>
        /// <returns>true if the scale changed</returns>
        public bool PanCurrentScale(int pixFrom, int pixTo, bool sendZoomInformation = true)
        {
            var currentScale = CurrentScale;

            // Pans the current scale in place, so no stack entry is added. When nothing is zoomed,
            // the object changed is the one returned by Scale.
            if (currentScale.Pan(pixFrom, pixTo))
            {
                if (sendZoomInformation)
                {
                    var zoomInformation = new ZoomInformationNormalZoom(currentScale.Min, currentScale.Max);
                    ZoomInformationHandler?.Invoke(zoomInformation);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// zoom into scale
        /// </summary>
        /// <param name="pixFrom"></param>
        /// <param name="pixTo"></param>
        public void Zoom(int pixFrom, int pixTo, bool sendZoomInformation = true)
        {
            // The clone keeps the previous scale unchanged on the stack, so ZoomUndo can go back
            // to it.
            var currentScale = CurrentScale.Clone();

            currentScale.Zoom(pixFrom, pixTo);
            zoomStack.Add(currentScale);
            if (sendZoomInformation)
            {
                var zoomInformation = new ZoomInformationNormalZoom(currentScale.Min, currentScale.Max);
                ZoomInformationHandler?.Invoke(zoomInformation);
            }
        }

        /// <summary>
        /// zoom to the current scale
        /// </summary>
        /// <param name="fctZoomCenter">zooms center between 0 and 1</param>
        /// <param name="fctZoom">positive: zoom in</param>
        /// <returns>true if the scale changed</returns>
        public bool ZoomCurrentScale(double fctZoomCenter, double fctZoom, bool sendZoomInformation = true)
        {
            var currentScale = CurrentScale;

            // Zooms in place like PanCurrentScale, and notifies only when Zoom reports a change.
            if (currentScale.Zoom(fctZoomCenter, fctZoom))
            {
                if (sendZoomInformation)
                {
                    var zoomInformation = new ZoomInformationNormalZoom(currentScale.Min, currentScale.Max);
                    ZoomInformationHandler?.Invoke(zoomInformation);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// manual zoom - mainly used by views
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public void ZoomByValues(double min, double max, bool sendZoomInformation = true)
        {
            // Same push-a-clone pattern as Zoom, but the range comes from values instead of
            // pixels.
            var currentScale = CurrentScale.Clone();

            currentScale.ZoomByValues(min, max);
            zoomStack.Add(currentScale);
            if (sendZoomInformation)
            {
                var zoomInformation = new ZoomInformationNormalZoom(currentScale.Min, currentScale.Max);
                ZoomInformationHandler?.Invoke(zoomInformation);
            }
        }

        /// <summary>
        /// zoom out once
        /// </summary>
        public void ZoomUndo(bool sendZoomInformation = true)
        {
            // On an empty stack nothing happens and no notification is sent.
            if (zoomStack.Count > 0)
            {
                zoomStack.RemoveAt(zoomStack.Count - 1);

                if (sendZoomInformation)
                {
                    var zoomInformation = new ZoomInformationZoomOutOnce();
                    ZoomInformationHandler?.Invoke(zoomInformation);
                }
            }
        }

        /// <summary>
        /// clear the complete zoom stack
        /// </summary>
        public void ZoomClear(bool sendZoomInformation = true)
        {
            // Unlike ZoomUndo, this notifies even when the stack was already empty.
            zoomStack.Clear();

            if (sendZoomInformation)
            {
                var zoomInformation = new ZoomInformationZoomOutFull();
                ZoomInformationHandler?.Invoke(zoomInformation);
            }
        }
    }
}
