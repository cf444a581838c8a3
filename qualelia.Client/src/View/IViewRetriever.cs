/*
 * Finds all contained views of a given type, and names colour roles for views.
 */
using System.Collections.Generic;

namespace qualelia.Client.View
{
  public interface IViewRetriever
  {
    List<ContainedView> GetAllViews(string viewType);
  }

  public enum ColorPurpose
  {
    Background,
    Foreground,
    Chart,
    Grid,
    Axis,
    Custom,
    ViewBackColor = Background,
    ViewForeColor = Foreground,
    TrendChartBackColor = Chart,
    TrendChartGridColor = Grid,
    Fill = Chart,
    /// <summary>
    /// Marker is set to 6, the value right after Custom.
    /// </summary>
    Marker = 6,
  }
}
