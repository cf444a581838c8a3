/*
 * Describes a tree control for picking views by id, with single or multiple selection, check boxes
 * and filters by view type, command type and GUID path; IViewTreeRetriever and IViewCommander both
 * create one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using qualelia.Client.Data;
namespace qualelia.Client.View
{
  public interface IViewTree
  {
    Control Control { get; }

    bool ShowNone { get; set; }

    bool MultiSelect { get; set; }

    bool ShowCheckboxes { get; set; }

    string SelectedViewId { get; set; }

    string SelectedViewName { get; }

    IEnumerable<string> SelectedViewIds { get; set; }

    event EventHandler SelectionChanged;

    IEnumerable<string> CheckedViewIds { get; set; }

    event EventHandler CheckedChanged;

    string[] ViewTypeFilter { get; set; }

    bool UseCommandTypeFilter { get; set; }

    /// <summary>
    /// A ViewCommandType value is a flag set, so one filter can hold several command kinds, e.g.
    /// TimeStamp | TimeRange = 0x03.
    /// </summary>
    ViewCommandType CommandTypeFilter { get; set; }

    /// <summary>
    /// Prefix GUID.
    /// </summary>
    string GUIDPathFilter { get; set; }
  }

  public interface IViewTree2 : IViewTree
  {
    bool IndependentCheckboxes { get; set; }

    string[] ViewTypeFilterHide { get; set; }

    void SetMixedViewId(string viewId);

    IEnumerable<string> GetMixedViewIds();
  }

  public interface IViewTreeRetriever
  {
    IViewTree CreateViewTree();

    IViewTree CreateViewTree(IViewContainer c);
  }
}
