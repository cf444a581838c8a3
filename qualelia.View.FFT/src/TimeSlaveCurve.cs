/*
 * Time curve. UpdateData wraps the given delta base and result information in a
 * TimeSlaveCurveData, stored in paintData or, while the manager is paused, in pausedPaintData.
 * LoadFromXml reads SlaveCurveSettings from an XML node and builds the curve for the given
 * manager.
 */
using System.Xml;

namespace qualelia.View.FFT
{
    public class TimeSlaveCurve : SlaveCurve
    {
        public TimeSlaveCurve(TimeManager timeManager, SlaveCurveSettings settings)
            : base(timeManager, settings)
        {
        }

        public void UpdateData(double deltaBase, ResultInformation fftInformation)
        {
            if (!slaveManager.Paused)
                paintData = new TimeSlaveCurveData(deltaBase, fftInformation);
            else
                pausedPaintData = new TimeSlaveCurveData(deltaBase, fftInformation);
        }

        public static TimeSlaveCurve LoadFromXml(TimeManager manager, XmlNode node)
        {
            var tempSettings = new SlaveCurveSettings(System.Guid.Empty);
            var settings = SlaveCurveSettings.LoadFromXml(tempSettings, node);
            var curve = new TimeSlaveCurve(manager, settings);
            return curve;
        }
    }
}
