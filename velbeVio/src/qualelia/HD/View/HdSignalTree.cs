/*
 * Wraps a signal tree created by an HD reader and exposes it as an IChannelTree2. Most members
 * forward straight to the wrapped tree, its events are re-raised with this wrapper as sender, and
 * its drag requests become WinForms drag-and-drop operations. The tree mode and write-status
 * filter are loaded from a profiler shared by every instance when the wrapper is built, and they
 * are written back whenever either changes while Persistent is true. Apply sets several filters in
 * one bracket between BeginStateChange and EndStateChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using qualelia.Client.View;
using qualelia.HD.Client.Forms;
using qualelia.HD.Client.Forms.Reader;
using qualelia.HD.Client.Interfaces;
using qualelia.HD.Common;
using qualelia.Utilities.Interfaces;
using System.Drawing;
using qualelia.Utility;
using qualelia.View.Utility;

namespace qualelia.HD.View
{
  public class HdSignalTree : IChannelTree2
  {
    #region Child Classes
    /// <summary>
    /// Plain settings holder read only by Apply; StoreNameFilter tells null (no store list) apart
    /// from empty (an empty list).
    /// </summary>
    public class Properties
    {
      public bool AllowDrag;
      public HdTreeContextOptions ContextOptions;
      public string StoreNameFilter;
      public string LocationNameFilter;
      public HdTreeTypeFilter StoreTypeFilter;
    }
    #endregion
    #region Class Member Variables
    /// <summary>
    /// Static, so every instance reads and writes the same profile keys, and a mode chosen in one
    /// tree becomes the start mode of the next one built.
    /// </summary>
    private static readonly IProfiler profiler = AppProfiler.CreateProfiler("");
    private readonly Client.Forms.HdSignalTree.IHdSignalTreeWF tree;

    /// <summary>
    /// When false, mode and write-filter changes are no longer saved to the profile; the
    /// constructor sets it to true only after all handlers are attached.
    /// </summary>
    public bool Persistent;
    #endregion
    #region Events
    public event ChannelNodeEventHandler DoubleClick;
    public event ChannelNodeEventHandler AfterSelect;
    public event EventHandler AfterSelectionChanged;
    public event EventHandler CheckChanged;
    public event Action BeforeDrag;
    public event Action AfterDrag;
    public event EventHandler WriteStatusFilterChanged;
    #endregion
    public HdSignalTree(qualelia.HD.Client.Forms.Reader.IHdReaderWF reader, bool searchable)
      : this(reader, searchable, HdTreeTypeFilter.None)
    { }
    /// <summary>
    /// Settings are applied before any handler is attached and while Persistent is still false, so
    /// loading the saved mode cannot write it straight back. They are bracketed by BeginStateChange
    /// and EndStateChange, as Apply does too.
    /// </summary>
    public HdSignalTree(qualelia.HD.Client.Forms.Reader.IHdReaderWF reader, bool searchable, HdTreeTypeFilter typeFilter, List<string> storeFilter = null)
    {
      tree = reader.CreateSignalTree(searchable, typeFilter, storeFilter);
      tree.BeginStateChange();
      ApplyMainTreeSettings(tree);

      tree.EndStateChange();

      tree.Control.Disposed += tree_Disposed;
      tree.Drag += tree_Drag;
      tree.DoubleClick += tree_DoubleClick;
      tree.CheckedChanged += tree_CheckChanged;
      tree.SignalSelected += tree_SignalSelected;
      tree.SelectionChanged += tree_SelectionChanged;
      tree.ModeChanged += OnSettingsChanged;
      tree.WriteStatusFilterChanged += OnWriteStatusFilterChanged;
      this.Persistent = true;

    }

    public static void SetModuleImages(ImageList list)
    {
      Client.Forms.HdSignalTree.HdTreeNodeImages.SetModuleImages(list);
    }

    /// <summary>
    /// Each saved value is read with the tree's current value as fallback, so a missing profile
    /// entry leaves that setting unchanged; the logical filter is reset to All rather than
    /// restored.
    /// </summary>
    public static void ApplyMainTreeSettings(IHdSignalTree tree)
    {
      tree.SetComparer(new PdaSignalComparer());
      tree.Mode = (HdTreeMode)profiler.ReadProfileInt("Client", "HdTreeMode", (int)tree.Mode);
      tree.WriteStatusFilter = (HdTreeWriteFilter)profiler.ReadProfileInt("Client", "HdTreeWriteFilter", (int)tree.WriteStatusFilter);
      tree.LogicalFilter = HdTreeLogicalFilter.All;
      tree.ExpandAll(1);
    }

    /// <summary>
    /// Both values are saved together on either change, so the profile holds them as a pair.
    /// </summary>
    private void OnSettingsChanged(object sender, EventArgs e)
    {
      if (Persistent)
      {
        profiler.WriteProfileInt("Client", "HdTreeMode", (int)tree.Mode);
        profiler.WriteProfileInt("Client", "HdTreeWriteFilter", (int)tree.WriteStatusFilter);
      }
    }

    /// <summary>
    /// Saves first, then re-raises the event with the wrapper as sender.
    /// </summary>
    private void OnWriteStatusFilterChanged(object sender, EventArgs e)
    {
      OnSettingsChanged(sender, e);
      WriteStatusFilterChanged?.Invoke(this, e);
    }

    public HdTreeMode TreeMode
    {
      get { return tree.Mode; }
      set { tree.Mode = value; }
    }

    public HdTreeWriteFilter WriteStatusFilter
    {
      get { return tree.WriteStatusFilter; }
    }
    public string WriteStatusFilterText
    {
      get { return tree.WriteStatusFilterText; }
    }

    /// <summary>
    /// DoDragDrop blocks until the drop ends, so AfterDrag runs after the operation completes and
    /// the drag image can be disposed as soon as it returns; copy is the only effect offered.
    /// </summary>
    private void tree_Drag(Bitmap bmp, List<string> ids)
    {
      if (BeforeDrag != null)
        BeforeDrag();

      ChannelDragObject drag = new ChannelDragObject(ids.ToArray());
      using (DragImage dragImage = new DragImage(bmp, Color.Transparent, new Point(-3, -3)))
      {
        drag.DragImage = dragImage;
        tree.Control.DoDragDrop(drag, DragDropEffects.Copy);
      }

      if (AfterDrag != null)
        AfterDrag();
    }

    /// <summary>
    /// Detaches this handler and the drag, click, selection and check relays, so the disposed
    /// control no longer reaches this wrapper.
    /// </summary>
    private void tree_Disposed(object sender, EventArgs e)
    {
      tree.Control.Disposed -= tree_Disposed;
      tree.Drag -= tree_Drag;
      tree.DoubleClick -= tree_DoubleClick;
      tree.SignalSelected -= tree_SignalSelected;
      tree.SelectionChanged -= tree_SelectionChanged;
      tree.CheckedChanged -= tree_CheckChanged;
    }

    private void tree_DoubleClick(string id)
    {
      if (DoubleClick != null)
        DoubleClick(this, id);
    }

    private void tree_SignalSelected(string id)
    {
      if (AfterSelect != null)
        AfterSelect(this, id);
    }

    private void tree_SelectionChanged()
    {
      if (AfterSelectionChanged != null)
        AfterSelectionChanged(this, EventArgs.Empty);
    }

    private void tree_CheckChanged()
    {
      if (CheckChanged != null)
        CheckChanged(this, EventArgs.Empty);
    }

    #region IChannelTree Members

    public Control Control
    {
      get { return tree.Control; }
    }

    /// <summary>
    /// Translates the tree's logical flags to channel-tree flags one bit at a time, with
    /// MessageLike mapped to Text; if none of the seven flags is set, the result is Other. Example:
    /// LogicalFilter Analog|Video gives Analog|Video, while an empty LogicalFilter gives Other.
    /// </summary>
    public ChannelTreeFilter Filter
    {
      get
      {
        int filter = 0;

        if ((tree.LogicalFilter & HdTreeLogicalFilter.Analog) != 0)
          filter |= (int)ChannelTreeFilter.Analog;
        if ((tree.LogicalFilter & HdTreeLogicalFilter.Digital) != 0)
          filter |= (int)ChannelTreeFilter.Digital;
        if ((tree.LogicalFilter & HdTreeLogicalFilter.MessageLike) != 0)
          filter |= (int)ChannelTreeFilter.Text;
        if ((tree.LogicalFilter & HdTreeLogicalFilter.Reference) != 0)
          filter |= (int)ChannelTreeFilter.Reference;
        if ((tree.LogicalFilter & HdTreeLogicalFilter.CommandStatus) != 0)
          filter |= (int)ChannelTreeFilter.CommandStatus;
        if ((tree.LogicalFilter & HdTreeLogicalFilter.Image) != 0)
          filter |= (int)ChannelTreeFilter.Image;
        if ((tree.LogicalFilter & HdTreeLogicalFilter.Video) != 0)
          filter |= (int)ChannelTreeFilter.Video;
        if (filter != 0)
          return (ChannelTreeFilter)filter;

        return ChannelTreeFilter.Other;
      }
      // Tests only the same seven flags, so any bit of value outside them is dropped; a value with
      // none of them sets an empty logical filter, which the getter then reads back as Other.
      set
      {
        HdTreeLogicalFilter lFilter = 0;

        if ((value & ChannelTreeFilter.Analog) != 0)
          lFilter |= HdTreeLogicalFilter.Analog;
        if ((value & ChannelTreeFilter.Digital) != 0)
          lFilter |= HdTreeLogicalFilter.Digital;
        if ((value & ChannelTreeFilter.Text) != 0)
          lFilter |= HdTreeLogicalFilter.MessageLike;
        if ((value & ChannelTreeFilter.Reference) != 0)
          lFilter |= HdTreeLogicalFilter.Reference;
        if ((value & ChannelTreeFilter.CommandStatus) != 0)
          lFilter |= HdTreeLogicalFilter.CommandStatus;
        if ((value & ChannelTreeFilter.Image) != 0)
          lFilter |= HdTreeLogicalFilter.Image;
        if ((value & ChannelTreeFilter.Video) != 0)
          lFilter |= HdTreeLogicalFilter.Video;
        tree.LogicalFilter = lFilter;
      }
    }

    public List<string> StoreNameFilters
    {
      get { return tree.StoreNameFilters; }
      set { tree.StoreNameFilters = value; }
    }

    public HdTreeTypeFilter StoreTypeFilter
    {
      get { return tree.StoreTypeFilter; }
      set { tree.StoreTypeFilter = value; }
    }


    public HashSet<string> SignalFilter
    {
      get { return tree.SignalIdFilter; }
      set { tree.SignalIdFilter = value; }
    }

    public string LocationNameFilter
    {
      get { return tree.LocationNameFilter; }
      set { tree.LocationNameFilter = value; }
    }

    public bool AllowDrag
    {
      get { return tree.AllowDrag; }
      set { tree.AllowDrag = value; }
    }

    public bool ShowCheckboxes
    {
      get { return tree.ShowCheckboxes; }
      set { tree.ShowCheckboxes = value; }
    }

    public HdTreeContextOptions ContextOptions
    {
      get { return tree.ContextOptions; }
      set { tree.ContextOptions = value; }
    }
    /// <summary>
    /// Fixed at HD; assignments are ignored.
    /// </summary>
    public DataProviderType Providers
    {
      get { return DataProviderType.HD; }
      set { }
    }

    /// <summary>
    /// Example: a null StoreNameFilter sets StoreNameFilters to null, an empty string sets an empty
    /// list, and a name sets a one-element list. The whole update runs inside one state-change
    /// bracket.
    /// </summary>
    public void Apply(Properties prop)
    {
      tree.BeginStateChange();
      AllowDrag = prop.AllowDrag;
      ContextOptions = prop.ContextOptions;
      List<string> storeNames = null;
      if (prop.StoreNameFilter != null)
      {
        storeNames = new List<string>();
        if (!string.IsNullOrEmpty(prop.StoreNameFilter))
          storeNames.Add(prop.StoreNameFilter);
      }
      StoreNameFilters = storeNames;
      StoreTypeFilter = prop.StoreTypeFilter;
      LocationNameFilter = prop.LocationNameFilter;
      tree.EndStateChange();
    }

    public bool ShowAttachments
    {
      get { return tree.ShowAttachments; }
      set { tree.ShowAttachments = value; }
    }

    public string SelectedChannel
    {
      get { return tree.SelectedSignalId; }
      set { tree.SelectedSignalId = value; }
    }

    public bool MultiSelect
    {
      get { return tree.MultiSelect; }
      set { tree.MultiSelect = value; }
    }


    public string[] GetSelectedChannels()
    {
      return tree.GetSelectedSignalIds();
    }

    public string[] GetCheckedChannels()
    {
      return tree.GetCheckedSignalIds();
    }

    public void SelectChannels(string[] channels)
    {
      tree.SelectSignalIds(channels);
    }

    public string AddSpecialNode(string text, Image image)
    {
      return tree.AddCustomNode(text, image);
    }

    public void UpdateNameMode()
    {
      tree.UpdateNameMode();
    }

    public void UpdateLocalization()
    {
      tree.UpdateLocalization();
    }
    #endregion

    #region IChannelTree2 Members
    /// <summary>
    /// Pass-throughs to the wrapped tree; callers pair them, as Apply and the constructor do.
    /// </summary>
    public void BeginStateChange()
    {
      tree.BeginStateChange();
    }

    public void EndStateChange()
    {
      tree.EndStateChange();
    }

    #endregion
  }
}
