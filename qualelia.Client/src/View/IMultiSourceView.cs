using qualelia.Client.Data;

namespace qualelia.Client.View
{
  public interface IMultiSourceView : IView
  {
    /// <summary>
    /// Receives several AdvanceInfo entries at once instead of the single time reference used by
    /// IView.AdvanceTime.
    /// </summary>
    void AdvanceTime(AdvanceInfo[] infos);
  }

  /// <summary>A view that takes AdvanceInfo lists from several data sources.</summary>
  public interface IMultiSourceView2 : IMultiSourceView
  {
  }
}
