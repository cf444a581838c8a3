/*
 * Declares a band colour lookup delegate that reports success through ok, and an interface that
 * returns collapsable markers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace qualelia.View.FFT
{
    public delegate Color GetColorOfBand(Guid curveId, int bandNumber, out bool ok);
    
    public interface IGetCollapsableMarkers
    {
        List<StackMarkerValue> GetCollapsableMarkers();
    }
}
