using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace qualelia.View.GraphMan
{
    /// <summary>
    /// The save half of the graph page: writes the controls back into the PrefGraphMan that
    /// LoadDatasource showed, and on request makes it the default of its mode.
    /// </summary>
    internal partial class GraphManPropertiesTab
    {
        public void SaveDatasource(bool bApplyToPreferences)
        {
            if (config == null)
                return;

            if (comboOrientation == null)
            {
                if (cbOrientation.SelectedIndex >= 0)
                {
                    config.LayoutType = (LayoutType)cbOrientation.SelectedIndex;
                    config.LayoutMode = new PrefDynamicValue((int)config.LayoutType);
                }
            }
            else
            {
                // A special node id is a LayoutType name; any other id is an orientation channel.
                string id = comboOrientation.ChannelId;
                if (Enum.TryParse(id, out LayoutType layout) && !string.IsNullOrEmpty(id))
                {
                    config.LayoutType = layout;
                    config.LayoutMode = new PrefDynamicValue((int)layout);
                }
                else
                {
                    config.LayoutMode = new PrefDynamicValue((int)config.LayoutType) { ChannelId = id };
                }
            }

            config.DrawMode = ckSmooth.Checked ? SmoothingMode.HighQuality : SmoothingMode.HighSpeed;
            config.ShowToolbar = ckShowToolbar.Checked;
            config.ShowSignalBars = ckShowSignalBars.Checked;
            config.ShowGripper = ckShowClose.Checked;
            config.ShowGridLines = ckShowGridlines.Checked;
            config.ShowYAxis = ckShowYAxes.Checked;
            config.ShowColorAxis = ckShowColorAxis.Checked;
            config.ShowDigitalOnTop = ckDigitalOnTop.Checked;
            config.AttachMarkersToXAxis = cbAnchorMarkers.SelectedIndex == 1;
            config.AnchorMarkersOnLeftRightPosition = cbAnchorMarkers.SelectedIndex == 2;
            config.ShowVisibleIcons = ckShowVisibilityIcons.Checked;
            config.AllowTextOverlap = ckTextOverlap.Checked;
            config.DisableYAxes = ckDisableYAxes.Checked;
            config.SetLastKnownTime = ckSetLastKnownTime.Checked;
            config.AlwaysShowXAxis = ckAlwaysShowX.Checked;
            config.MaxIdleTime = TimeSpan.FromSeconds((double)spMaxIdleTime.Value);
            config.UpdateTime = TimeSpan.FromMilliseconds((double)spTimerInterval.Value);

            config.BackColor = rbGraphSingle.Checked ? ChangeBlendColor() : gradEdit.Blend;
            config.BackgroundColor = clBack.SelectedColor;
            config.GridColor = clGrid.SelectedColor;
            config.MinorGridColor = clMinorGrid.SelectedColor;
            config.AxisColor = clAxis.SelectedColor;
            for (var i = 0; i < clSignals.Length && i < config.SignalColors.Length; i++)
                config.SignalColors[i] = clSignals[i].SelectedColor;

            if (edFontAxis.Value is Font axisFont)
                config.ScaledAxisFont.ActualFont = axisFont;
            if (edFontLegend.Value is Font legendFont)
                config.ScaledLegendFont.ActualFont = legendFont;
            if (edFontText.Value is Font textFont)
                config.ScaledTextFont.ActualFont = textFont;

            if (bPreferences || !bApplyToPreferences)
                return;
            config.PreferenceGraphMan = config.Clone();
        }
    }
}
