/*
 * Plain containers: ObserverData holds one spectrum's bin values with their spacing, y-range,
 * colour, zone colours and bounds, and marker ids and values; ObserverMarker pairs a marker id
 * with its text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using cytaRio.Shared.Inspectra;

namespace qualelia.View.FFT
{
    public class ObserverData
    {
        public string spectrumId;
        public InputMode inputMode;
        public double delta;
        public double[] binValues;
        public double yMin;
        public double yMax;
        public Color color;
        public List<Color> zonesColor;
        public List<double> zonesMin;
        public List<double> zonesMax;
        public List<Guid> markerIds;
        public List<double> markerValues;
    }

    public struct ObserverMarker
    {
        public Guid Id;
        public string Text;

        public ObserverMarker(Guid markerId, string text)
        {
            Id = markerId;
            Text = text;
        }
    }
}
