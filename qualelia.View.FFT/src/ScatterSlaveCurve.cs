/*
 * Scatter curve drawn as dots and fed with marker values. UpdateData wraps the marker values in a
 * ScatterSlaveCurveData and stores it in paintData, or in pausedPaintData while the manager is
 * paused, so a paused display keeps its last data. ApplySettings forces dot style before the base
 * class applies the settings, then puts a DotPainter into scatter mode. GetVisibleExtremes asks
 * the paint data for min and max within the current base-axis scale.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace qualelia.View.FFT
{
    public class ScatterSlaveCurve : SlaveCurve
    {
        public ScatterSlaveCurve(ScatterManager scatterManager, SlaveCurveSettings settings)
            : base(scatterManager, settings)
        {
        }

        public void UpdateData(List<MarkerValue> markerValues)
        {
            if (!slaveManager.Paused)
                paintData = new ScatterSlaveCurveData(slaveManager as ScatterManager, markerValues);
            else
                pausedPaintData = new ScatterSlaveCurveData(slaveManager as ScatterManager, markerValues);
        }

        public static ScatterSlaveCurve LoadFromXml(ScatterManager manager, XmlNode node)
        {
            var tempSettings = new SlaveCurveSettings(Guid.Empty);
            var settings = SlaveCurveSettings.LoadFromXml(tempSettings, node);
            var curve = new ScatterSlaveCurve(manager, settings);
            return curve;
        }

        public override void ApplySettings(SlaveCurveSettings newSettings, SettingsActions actions)
        {
            // The styles are written into the passed object itself before the base call, so
            // whatever curve or fill style newSettings held is overridden there too.
            newSettings.CurveStyle = CurveStyle.Dots;
            newSettings.FillStyle = FillStyle.None;
            base.ApplySettings(newSettings, actions);
            // Scatter mode is set only when the base call left a DotPainter in place; any other
            // painter is left as it is.
            var dotPainter = painter as DotPainter;
            if (dotPainter != null)
                dotPainter.IsScatterMode = true;
        }

        public override bool GetVisibleExtremes(out double min, out double max)
        {
            max = double.NegativeInfinity;
            min = double.PositiveInfinity;
            // Without paint data, min stays at +infinity and max at -infinity, and false tells the
            // caller that no range was found.
            if (paintData == null) return false;
            var abScale = slaveManager.AbManager.BaseAxis.CurrentScale;
            (paintData as ScatterSlaveCurveData).GetMinAndMax(abScale.Min, abScale.Max, out min, out max);
            return true;
        }

        /// <summary>
        /// Returns double.MaxValue for every base value and scale type; no lookup into the paint
        /// data is done.
        /// </summary>
        public override double VisibleValueAt(double baseValue, ScaleType scaleType)
        {
            return double.MaxValue;
        }
    }
}
