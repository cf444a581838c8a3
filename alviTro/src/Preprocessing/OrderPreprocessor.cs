/*
 * Builds an anti-aliasing low-pass for order analysis from a spectrum profile. It returns null
 * when order analysis or its anti-aliasing is off, or when the cutoff would lie too close to the
 * sampling rate.
 */
using cytaRio.Interfaces;
using cytaRio.Shared.Inspectra;
using qualelia.Utility;
using System;
using System.Linq;

namespace cytaRio.Shared.Preprocessing
{
    public static class OrderPreprocessor
    {
        public delegate bool SpeedUnitRetriever(out InspectraUnit speedUnit);
        public static CPreprocessSettings CreateOrderPreprocessor(InspectraSpectrumProfile p, SpeedUnitRetriever r, int timebase)
        {
            if (p == null)
                return null;
            if (!p.OrderEnable)
                return null;
            if (!p.EnableOrderAntiAliasing)
                return null;
            Double maxSpeed = p.OrderMaximumSpeedAntiAliasing;
            InspectraUnit speedUnit;
            // If the retriever reports no unit, the maximum speed is used as given.
            if (r(out speedUnit))
            {
                if (speedUnit == InspectraUnit.rpm)
                    maxSpeed /= 60.0; // i.e. from rpm to 1/s
            }
            // Example: 6000 rpm becomes 100 per second, and with 64 samples per revolution the
            // cutoff is 3200 per second.
            Double orderFrequency = p.OrderSamplesPerRevolution * maxSpeed / 2.0; // Nyquist condition
            // A timebase of 50 gives 100000; 3200 is below 95000, so a fourth-order low-pass at
            // 3200 is built.
            Double samplingFrequency = 5E6 / timebase;
            if (orderFrequency >= samplingFrequency * 0.95) // order antialiasing low-pass not needed
                return null;
            FilterConfiguration filter = new FilterConfiguration(FilterSelectivity.LowPass, 4, orderFrequency);
            filter.Stop1Freq = Math.Min(filter.Stop1Freq, samplingFrequency);
            // Marked not public, so PreprocessManager.SaveToXml leaves it out.
            CPreprocessSettings preprocessSettings = new CPreprocessSettings(filter) { IsPublic = false };
            return preprocessSettings;
        }
    }
}
