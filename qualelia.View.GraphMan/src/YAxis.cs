/*
 * Manages one value axis of a graph: it holds the channels drawn against it, gives them palette
 * colours, lays out the axis and the channels' legend lines, and maps values to pixels through a
 * gain and offset. Which scale is used depends on config.ScaleMode: Manual takes its limits from
 * dynamicMin and dynamicMax, and the other modes take the union of the channels' min/max over the
 * x axis time ranges. InitializeScale, AutoScale and UpdateDynamicScale change the scale, and
 * changes then go through OnChange, which lays out again, recomputes the scaling factors, repaints
 * and tells the manager. OnChange does nothing until OnLayout has created a layout. The class also
 * handles moving the axis by drag and drop, and saving and loading it as XML.
 */
using qualelia.Client.Data;
using static qualelia.HD.View.HdSignalTree;
using qualelia.View.Utility;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using Crownwood.Magic.Common;
using qualelia.View.GraphMan.Common;
using qualelia.Client.View;
using qualelia.Utility;
using System.Xml.XPath;
using qualelia.Logging;
using qualelia.View.GraphMan.Utility;

namespace qualelia.View.GraphMan
{
  using XmlHelper = qualelia.View.Utility.XmlHelper;
  using TimeRange = qualelia.Client.Data.TimeRange;
  public class YAxis : Axis, IDragDropObject
  {
    /// <summary>
    /// Owning graph. Manager is read through it, so it must be set before GetPreferences or any
    /// Manager access. OnRemove(bool) sets it to null.
    /// </summary>
    [NonSerialized]
    protected Graph graph;
    /// <summary>
    /// Per-axis copy of the preferences. Both the constructor and the Config setter clone, so edits
    /// here never reach the shared Preferences objects or the caller's instance.
    /// </summary>
    [NonSerialized]
    protected PrefYAxis config;

    /// <summary>
    /// Area the axis covers in the legend. LayoutLegend sets it: it starts at the legend's current
    /// bottom and its height ends up as the height that this axis's channel lines added.
    /// </summary>
    [NonSerialized]
    protected Rectangle rectLegend;
    public Rectangle RectLegend
    {
      get { return rectLegend; }
      set { rectLegend = value; }
    }

    /// <summary>
    /// Fixed scale used in Manual mode. It is null in every other mode; ApplyScaleMode clears it
    /// when it leaves Manual.
    /// </summary>
    [NonSerialized]
    protected Scale manualScale;
    /// <summary>
    /// True once a scale has been derived from real data with no channel still waiting for
    /// autoscale. The increase-only paths of InitializeScale and UpdateDynamicScale grow the range
    /// only after this is set.
    /// </summary>
    [NonSerialized]
    protected bool bScaleInitialized;
    /// <summary>
    /// Source of the lower limit in Manual mode. EnableManualScale configures it from
    /// config.ManualScaleMin, and UpdateDynamicScale refreshes it for each time reference.
    /// </summary>
    [NonSerialized]
    protected DynamicValue dynamicMin;
    [NonSerialized]
    protected DynamicValue dynamicMax;
    /// <summary>
    /// Read only in OnRemove(bool), where it stops dynamicMin/dynamicMax from being removed from
    /// the data provider. OnDrop raises it only around RemoveYAxis.
    /// </summary>
    [NonSerialized]
    private bool bKeepDynamicValues;

    /// <summary>
    /// The field: target puts NonSerialized on the auto-property's backing field. The order of this
    /// list is the order of the legend lines and of XML output.
    /// </summary>
    [field: NonSerialized]
    public List<ChannelRef> channelRefs {get; set;}

    public override AxisType AxisType
    {
      get { return AxisType.Y; }
    }

    public override GraphManager Manager
    {
      get { return graph?.manager; }
    }

    public Graph Graph
    {
      get { return graph; }
      set { graph = value; }
    }

    public override ScientificMode DisplayMode
    {
      get
      {
        return config.DisplayMode;
      }
      set
      {
        config.DisplayMode = value;
      }
    }

    public PrefYAxis Config
    {
      get { return config; }
      set { config = value.Clone(); }
    }

    /// <summary>
    /// Counts the channels in channelRefs that are not digital. Zoom, ZoomIn and GetMinMax use a
    /// count of zero to leave the scale alone.
    /// </summary>
    public virtual int NrAnalog
    {
      get
      {
        int res = 0;
        foreach (ChannelRef c in channelRefs)
          if (!c.Digital)
            res++;
        return res;
      }
    }

    public int NrDigital
    {
      get
      {
        int res = 0;
        foreach (ChannelRef c in channelRefs)
          if (c.Digital)
            res++;
        return res;
      }
    }

    /// <summary>
    /// Snapshot array of the digital channels, in channelRefs order. OnDrop iterates this copy
    /// while removing those same channels from channelRefs.
    /// </summary>
    public ChannelRef[] DigitalChannels
    {
      get
      {
        ChannelRef[] chs = new ChannelRef[NrDigital];
        int j = 0;
        foreach (ChannelRef c in channelRefs)
          if (c.Digital)
            chs[j++] = c;
        return chs;
      }
    }

    /// <summary>
    /// The graph is stored before GetPreferences is called, because the choice of preferences
    /// depends on Manager, which is reached through graph.
    /// </summary>
    public YAxis(Graph graph, Scale scale)
      : base(scale)
    {
      this.graph = graph;
      PrefYAxis pref = GetPreferences();
      config = pref.Clone();
      // The saved Logarithmic flag is overridden by the actual type of the scale passed in, so the
      // config matches the scale.
      config.Logarithmic = (scale is ScaleLogDouble);

      manualScale = null;
      bScaleInitialized = false;
      channelRefs = new List<ChannelRef>(4);

      // Only axes that do not report AxisType.Color register themselves with the graph. This class
      // always reports Y, but subclasses can override AxisType.
      if (graph != null && AxisType != AxisType.Color)
        graph.AddYAxis(this);

      dynamicMin = new DynamicValue();
      dynamicMax = new DynamicValue();
      if (config.ScaleMode == ScaleModeEnum.Manual)
        EnableManualScale();
      else
      {
        config.ManualScaleMin = new PrefDynamicValue(X);
        config.ManualScaleMax = new PrefDynamicValue(Y);
      }
    }

    /// <summary>
    /// Picks the preference set. With no manager it uses the regular Y axis preferences. The HD
    /// provider takes precedence over PLR mode, and everything else gets the regular set.
    /// </summary>
    public virtual PrefYAxis GetPreferences()
    {
      if (Manager == null)
        return Preferences.YAxis;
      else if (Manager.ProviderId == GraphManager.HdProviderId)
        return Preferences.HdYAxis;
      else if (Manager.PlrMode)
        return Preferences.PlrYAxis;
      else
        return Preferences.YAxis;
    }

    public override bool IsCreateControlAllowed()
    {
      return Manager.Config.ShowYAxis;
    }

    /// <summary>
    /// Builds the axis layout for the manager's flow direction, lays out against the zoomed scale,
    /// and sizes rectAll to the result. When the axis is hidden it returns 0, so the graph reserves
    /// no space, but the layout and control are still created.
    /// </summary>
    public override int OnLayout(Graphics g, Rectangle rectOuter, Rectangle rectInner)
    {
      bool multiY = graph.yAxises.Count > 1;

      switch (Manager.LayoutType)
      {
      case LayoutType.LeftToRight:
        // Axes in the same graph are laid out in line only when the graph has more than one.
        // RightToLeft and BottomToTop pass the inverted side switch.
        if (multiY)
          layout = new AxisLayoutInLine(this, true, graph.SwitchValueAxisAndSignalBarsPosition);
        else
          layout = new AxisLayoutNotInLine(this, true, graph.SwitchValueAxisAndSignalBarsPosition);
        bReverse = true;
        break;
      case LayoutType.RightToLeft:
        if (multiY)
          layout = new AxisLayoutInLine(this, true, !graph.SwitchValueAxisAndSignalBarsPosition);
        else
          layout = new AxisLayoutNotInLine(this, true, !graph.SwitchValueAxisAndSignalBarsPosition);
        bReverse = true;
        break;
      case LayoutType.TopToBottom:
        layout = new AxisLayoutInLine(this, false, graph.SwitchValueAxisAndSignalBarsPosition);
        bReverse = false;
        break;
      case LayoutType.BottomToTop:
        layout = new AxisLayoutInLine(this, false, !graph.SwitchValueAxisAndSignalBarsPosition);
        bReverse = false;
        break;
      }

      // FlipScale reverses whatever direction the layout type chose. For example, LeftToRight with
      // FlipScale ends with bReverse false.
      if (config.FlipScale)
        bReverse = !bReverse;

      layout.SetDrawingLimits(rectOuter, rectInner);

      int nrPixels = layout.OnLayout(g, ZoomedScale);

      // nrPixels is the axis thickness. In a horizontal layout it becomes the width and the axis
      // spans the whole inner height; otherwise it becomes the height.
      if (Manager.IsLayoutHorizontal)
        rectAll = new Rectangle(rectInner.Location, new Size(nrPixels, rectInner.Height));
      else
        rectAll = new Rectangle(rectInner.Location, new Size(rectInner.Width, nrPixels));

      CreateControl();

      // if axis is disabled, don't account for size in graph layout
      if (!Manager.Config.ShowYAxis)
        return 0;

      return nrPixels;
    }

    /// <summary>
    /// Stacks one legend line per channel downward from the bottom of globalRectLegend, which is
    /// passed by ref and grows in height and width as lines are added. Lines are limited by the
    /// graph's inner area minus the legend offsets. A channel that does not fit, or that is hidden
    /// by dynamic visibility while that option is on, gets Rectangle.Empty.
    /// </summary>
    public virtual void LayoutLegend(Graphics g, bool bShowVisibleIcons, ref Rectangle globalRectLegend)
    {
      // Despite its name, this holds the legend height before this axis's lines are added. The
      // last line uses it to compute this axis's share.
      int width = globalRectLegend.Height;
      int lineHeight = (int)(g.MeasureString("0", gdi.fontLegend).Height + 1);
      rectLegend = new Rectangle(globalRectLegend.Left, globalRectLegend.Bottom, lineHeight, 0);

      int width2 = graph.rectInner.Width - GraphLegend.OuterOffset - 2 * GraphLegend.InnerOffset;
      int height2 = graph.rectInner.Height - GraphLegend.OuterOffset - 2 * GraphLegend.InnerOffset;

      foreach (ChannelRef cr in channelRefs)
      {
        if (Manager.Config.HideInvisibleSignalsWithDynamicVisibility && !cr.IsVisible && cr.IsUsingDynamicVisibility)
          cr.rectLegend = Rectangle.Empty;
        else if (globalRectLegend.Height < height2)
        {
          String line;

          if (Manager.LegendFormat == LegendFormat.Custom || Manager.LegendFormat == LegendFormat.TextSignal)
          {
            if (Manager.LegendFormat == LegendFormat.TextSignal)
              Manager.UpdateCustomLegendTextSignalFormat(0);
            // Custom and TextSignal formats build the line through the manager's custom legend.
            // TextSignal first refreshes that format.
            line = Manager.CustomLegend.GenerateText(cr, this.Graph.manager.Realtime);
          }
          else
          {
            line = cr.LegendString;
          }

          SizeF lineSize = g.MeasureString(line, gdi.fontLegend);
          // Widens the line by its own height, reserving a square the size of the line in front of
          // the text.
          lineSize.Width += lineSize.Height;
          if (lineSize.Height == 0) //empty line
            lineSize.Height = (int)(g.MeasureString("0", gdi.fontLegend).Height + 1);

          if (!cr.Valid)
            lineSize.Width += GdiResources.iconSize.Width + 2;

          if (bShowVisibleIcons)
            lineSize.Width += GraphLegend.VisibleIconWidth + GraphLegend.VisibleIconMargin;

          // The line width is clamped to the available width, so a long label is cut rather than
          // widening the legend past the graph.
          int lineWidth = Math.Min(width2, (int)lineSize.Width);
          int lineHeight2 = (int) (lineSize.Height + 1);

          cr.rectLegend = new Rectangle(
            globalRectLegend.Left,
            globalRectLegend.Bottom,
            lineWidth,
            lineHeight2);

          globalRectLegend.Height += cr.rectLegend.Height;
          
          // account for scrollbar overlapping labels
          if (globalRectLegend.Height > height2)
          {
            cr.rectLegend.Height -= globalRectLegend.Height - height2;
            globalRectLegend.Height = height2;
          }

          globalRectLegend.Width = Math.Max(globalRectLegend.Width, cr.rectLegend.Width);
        }
        else
          cr.rectLegend = Rectangle.Empty;
      }

      rectLegend.Height = globalRectLegend.Height - width;
    }

    /// <summary>
    /// Computes scaleGain and scaleOffset for pixel = value * gain + offset, working on the
    /// linearized bounds. Example: min 0, max 100, PixelRange 200 gives currentScale 2. In the
    /// first branch this gives gain -2 and offset 200, so 100 maps to 0 and 0 maps to 200. In the
    /// second branch it gives gain 2 and offset 0.
    /// </summary>
    protected override void UpdateScalingFactors()
    {
      ScaleDouble sd = ZoomedScale as ScaleDouble;
      // Only ScaleDouble scales (including logarithmic ones) have linear bounds. Any other scale
      // leaves the previous factors unchanged.
      if (sd == null)
        return;

      double max = sd.LinearY;
      double min = sd.LinearX;
      double currentScale = (1.0 * PixelRange) / (max - min);

      // A horizontal layout without flip, or a non-horizontal layout with flip, puts the maximum
      // at pixel 0. This is an exclusive-or of the two flags.
      if ((Manager.IsLayoutHorizontal && !config.FlipScale) 
        || (!Manager.IsLayoutHorizontal && config.FlipScale))
      {
        scaleGain = -1 * currentScale;
        scaleOffset = 1.0 * max * currentScale;
      }
      else
      {
        scaleGain = 1 * currentScale;
        scaleOffset = 1.0 * min * -currentScale;
      }
    }
    /// <summary>
    /// Logarithmic values are linearized before the linear mapping, matching the linear bounds used
    /// in UpdateScalingFactors. PixelToScale applies the exact inverse.
    /// </summary>
    public override double ScaleToPixel(double val)
    {
      if (ZoomedScale as ScaleLogDouble != null)
        val = ScaleLogDouble.Linearize(val);
      return val * scaleGain + scaleOffset;
    }
    public override double PixelToScale(double val)
    {
      double res = (val - scaleOffset) / scaleGain;
      if (ZoomedScale as ScaleLogDouble != null)
        res = ScaleLogDouble.DeLinearize(res);
      return res;
    }

    public virtual void AddChannel(ChannelRef channel, int position)
    {
      AddChannels(new ChannelRef[] { channel }, position);
    }
    /// <summary>
    /// Gives every channel without a colour a palette index, then inserts the channels at position.
    /// An out-of-range or negative position appends. The scale is then recomputed and the graph's
    /// HD channels are refreshed.
    /// </summary>
    public virtual void AddChannels(IList<ChannelRef> channels, int position)
    {
      int xx = 0;
      int comp = 0;
      // Searches for the lowest palette index not used by any channel on any axis of the graph.
      // While checking index 0 it also counts all of the graph's channels into comp.
      for (int i = 0; i < gdi.penChannel.Length; i++)     //find a unique color
      {
        bool bFound = true;
        foreach (YAxis ya in this.Graph.yAxises)
        {
          if (0 == i)
            comp += ya.channelRefs.Count;

          foreach (ChannelRef otherChannel in ya.channelRefs)
          {
            if (otherChannel.ColorIndex == i)
            {
              bFound = false;
              break;
            }
          }
        }
        if (bFound)
        {
          xx = i;
          break;
        }
      }

      // When no free index was found and there are more channels than palette entries, the start
      // index cycles by the channel count. For example, with 8 pens and 10 channels it starts at
      // 2.
      if (0 == xx && comp > gdi.penChannel.Length)           //cycle colors but not assign a color that is already used, prevent exceptions
      {
        xx = comp % gdi.penChannel.Length;
      }

      foreach (ChannelRef channel in channels)
      {
        // Channels that already have a colour keep it. New ones take consecutive indices from xx,
        // wrapping at the palette length.
        if (channel.ColorIndex < 0)
        {
          channel.ColorIndex = xx;
          xx++;
          xx %= gdi.penChannel.Length;
        }
        if (position < 0 || position >= channelRefs.Count)
        {
          channelRefs.Add(channel);
        }
        else
        {
          channelRefs.Insert(position, channel);
          // Advancing position keeps the inserted batch in its original order.
          position++;
        }
        channel.yAxis = this;
      }
      InitializeScale();
      graph.UpdateHdChannels();
    }

    public virtual void RemoveChannel(ChannelRef channel)
    {
      RemoveChannel(channel, true);
    }
    /// <summary>
    /// Detaches the channel and, if it was the selected channel, moves the selection elsewhere. An
    /// axis left with no channels removes itself from its graph; otherwise it autoscales when
    /// bAutoscale is set.
    /// </summary>
    public virtual void RemoveChannel(ChannelRef channel, bool bAutoscale)
    {
      channel.yAxis = null;
      channelRefs.Remove(channel);

      HdGraphManager hd = Manager as HdGraphManager;
      if (hd != null)
        hd.OnChannelRefRemoved();

      // The new selection is chosen in this order: the first remaining channel on this axis, then
      // the first channel of another axis in this graph, then the next graph (or the previous one
      // when this is the last graph), and finally no selection.
      if (Manager != null && Manager.SelectedChannel == channel)
      {
        if (channelRefs.Count > 0)
          Manager.SetSelectedChannel(channelRefs[0], this);
        else
        {
          if (graph.yAxises.Count > 1) //select first channel in other yaxis.
          {
            foreach (YAxis y in graph.yAxises)
            {
              if (y != this)
              {
                Manager.SetSelectedChannel(y.channelRefs[0], this);
                break;
              }
            }
          }
          else
          {
            //switch to another graph if there are multiple graphs
            if (Manager.Graphs.Count > 1)
            {
              int index = Manager.Graphs.IndexOf(graph);
              if (index < 0)
                Manager.SetSelectedChannel(null, this);
              else
              {
                if (index == Manager.Graphs.Count - 1)
                  --index;
                else
                  ++index;
                Manager.SelectGraph(Manager.Graphs[index]);
              }
            }
            else
              Manager.SetSelectedChannel(null, this);
          }
        }
      }

      if (graph != null && channelRefs.Count == 0)
        graph.RemoveYAxis(this, false);
      else if (bAutoscale)
        InitializeScale();
    }

    /// <summary>
    /// Lets a host that implements IChannelIdParser4 rewrite channel ids to match the actual
    /// channel type. Each changed channel is replaced in place by a copy with the new id, and the
    /// old one is disposed. The axis is redrawn only if at least one id changed, while VisualRange
    /// mode always re-derives its scale.
    /// </summary>
    internal void OnChannelsUpdated()
    {
      qualelia.Client.Data.IChannelIdParser4 parser4 = GraphManViewPlugin.GetChannelIdParser(graph.manager.ViewHost) as qualelia.Client.Data.IChannelIdParser4;
      if (parser4 == null)  // host doesn't support setting client type
        return;

      bool updated = false;
      for (int i = 0; i < channelRefs.Count; i++)
      {
        string id = channelRefs[i].Id;
        if (parser4.UpdateIdBasedOnActualChannelType(ref id))
        {
          ChannelRef newChRef = ChannelRef.CreateCopy(id, channelRefs[i]);
          channelRefs[i].Dispose();
          channelRefs[i] = newChRef;

          updated = true;
        }
      }

      if (config.ScaleMode == ScaleModeEnum.VisualRange)
        ApplyScaleMode();

      if (updated)
        OnChange();
    }

    /// <summary>
    /// Applies a scale change: it lays out again, recomputes the pixel mapping, and repaints the
    /// graph content and the axis control. It then tells the manager whether the axis thickness
    /// changed, which is only checked in horizontal layouts, where rectAll.Width holds the last
    /// laid-out thickness.
    /// </summary>
    public override void OnChange()
    {
      if (layout == null)     // axis is in rest state, we will update it later in OnLayout
        return;

      Graphics g = Manager.CreateGraphics();
      int width = layout.OnLayout(g, ZoomedScale);
      g.Dispose();
      UpdateScalingFactors();
      graph.UpdateContent();
      control?.Invalidate();  // repaint range that uses this axis

      bool bLayoutChanged = false;
      if (Manager.IsLayoutHorizontal)
        bLayoutChanged = width != rectAll.Width;

      Manager.OnChanged(bLayoutChanged);
    }

    public override void OnRemove()
    {
      OnRemove(true);
    }

    /// <summary>
    /// The channel and dynamic-value removals happen between BeginRemoveReferences and
    /// EndRemoveReferences so the data provider handles them as one batch. After base cleanup,
    /// graph is cleared, so Manager returns null from then on.
    /// </summary>
    public virtual void OnRemove(bool bDisposeChannels)
    {
      Manager.DataProvider.BeginRemoveReferences();
      if (bDisposeChannels)
      {
        foreach (ChannelRef channel in channelRefs)
          channel.Dispose();
      }

      if (!bKeepDynamicValues)
      {
        dynamicMin.Remove(Manager.DataProvider);
        dynamicMax.Remove(Manager.DataProvider);
      }
      Manager.DataProvider.EndRemoveReferences();

      base.OnRemove();
      graph = null;
    }

    // SCALE STUFFS
    public bool AutoScaled
    {
      get { return config.ScaleMode != ScaleModeEnum.Manual; }
    }

    public Scale ManualScale
    {
      get { return manualScale ?? Zoomed; }
    }

    /// <summary>
    /// Uses one range per segment when the x axis is segmented and has segments; otherwise it uses
    /// the whole x range. Without a graph or an x axis it does nothing.
    /// </summary>
    public override void AutoScale()
    {
      if (graph?.xAxis == null)
        return;
      ISegmentedAxis sa = graph.xAxis as ISegmentedAxis;
      if (sa != null && sa.HasSegments)
        AutoScale(sa.GetRanges());
      else
        AutoScale(new List<TimeRange>() { graph.xAxis.Range });
    }
    public virtual void AutoScale(List<TimeRange> ranges)
    {
      double min;
      double max;
      GetMinMax(ranges, out min, out max);

      // min stays Double.MaxValue when no channel returned data. In that case the scale is left
      // alone. OnChange runs only when SetXY reports that the bounds actually changed.
      if (min < Double.MaxValue)
      {
        ScaleDouble sd = ZoomedScale as ScaleDouble;
        if (sd != null)
        {
          if (sd.SetXY(min, max))
            OnChange();
        }
      }
    }

    /// <summary>
    /// When attached to a manager, rebuilds the dynamic limits from the config inside a provider
    /// reference batch. Without a manager it reuses their last current values. Either way it then
    /// installs a fixed manual scale.
    /// </summary>
    public virtual void EnableManualScale()
    {
      if (Manager != null)
      {
        Manager.DataProvider.BeginRemoveReferences();
        dynamicMin.ApplyConfiguration(config.ManualScaleMin, -1, Manager.DataProvider);
        dynamicMax.ApplyConfiguration(config.ManualScaleMax, -1, Manager.DataProvider);
        Manager.DataProvider.EndRemoveReferences();
      }
      EnableManualScale(dynamicMin.CurrentValue, dynamicMax.CurrentValue);
    }
    /// <summary>
    /// Installs a linear or logarithmic fixed scale and resets the zoom stack to hold only a copy
    /// of it, so unzooming returns to the manual limits. It lays out again only if OnLayout has
    /// already created a layout.
    /// </summary>
    protected virtual void EnableManualScale(double min, double max)
    {
      manualScale = config.Logarithmic ? new ScaleLogDouble(min, max) : new ScaleDouble(min, max);
      config.ScaleMode = ScaleModeEnum.Manual;
      bScaleInitialized = true;
      scaleStack.Clear();
      scaleStack.Add(manualScale.Clone());
      if (layout != null)
      {
        Graphics g = Manager.CreateGraphics();
        layout.OnLayout(g, ZoomedScale);
        g.Dispose();
      }
    }

    public ScaleModeEnum ScaleMode
    {
      get { return config.ScaleMode; }
    }

    /// <summary>
    /// Returns the zoomed scale to the manual limits or to the channels' visual range. Other modes
    /// are left unchanged.
    /// </summary>
    public void RestoreManualOrVisualScale()
    {
      if (config.ScaleMode == ScaleModeEnum.Manual)
      {
        Zoomed = manualScale.Clone();
        OnChange();
      }
      else if (config.ScaleMode == ScaleModeEnum.VisualRange)
      {
        Zoomed = VisualScale;
        OnChange();
      }
    }

    /// <summary>
    /// Re-applies config after a settings change. For non-manual modes it first rebuilds the
    /// unzoomed scale as linear or logarithmic when the type no longer matches config.Logarithmic,
    /// keeping the current X and Y bounds.
    /// </summary>
    public void ApplyScaleMode()
    {
      if (config.ScaleMode == ScaleModeEnum.Manual)
      {
        EnableManualScale();
        return;
      }

      bool bLogScale = ZoomedScale is ScaleLogDouble;
      if (config.Logarithmic != bLogScale)
        Unzoomed = config.Logarithmic ? new ScaleLogDouble(this.X, this.Y) : new ScaleDouble(this.X, this.Y);

      manualScale = null;
      if (config.ScaleMode == ScaleModeEnum.VisualRange)
        InitializeScale();
      else
        AutoScale();
    }

    /// <summary>
    /// Called on data updates with a time reference. It returns true when the axis thickness
    /// changed after a rescale, or when the manual limits moved; otherwise it returns false. The
    /// dynamic auto modes always recompute. VisualRange recomputes when a valid channel needs
    /// autoscale or has no visual min/max, and Auto recomputes when a valid channel needs
    /// autoscale.
    /// </summary>
    public bool UpdateDynamicScale(long timeRef)
    {
      // we must first determine if one or more channels is inside or outside
      // the drawn range before we trigger a rescale

      bool bAutoRescale = config.ScaleMode == ScaleModeEnum.DynamicAuto || config.ScaleMode == ScaleModeEnum.DynamicAutoIncrOnly;

      if (config.ScaleMode == ScaleModeEnum.VisualRange)  // user has zoomed in
      {
        foreach (ChannelRef cr in channelRefs)
          if (cr.Valid)
          {
            if (cr.RequiresAutoscale || !cr.HasVisualMinMax())
              bAutoRescale = true;
          }
      }
      else if (config.ScaleMode == ScaleModeEnum.Auto)
      {
        foreach (ChannelRef cr in channelRefs)
          if (cr.RequiresAutoscale && cr.Valid)
            bAutoRescale = true;
      }

      if (bAutoRescale)
      {
        List<TimeRange> ranges;
        // Unlike AutoScale, any segmented axis supplies its ranges here, whether or not it reports
        // segments.
        ISegmentedAxis sa = graph.xAxis as ISegmentedAxis;
        if (sa != null)
          ranges = sa.GetRanges();
        else
          ranges = new List<TimeRange>() { graph.xAxis.Range };

        double min;
        double max;
        GetMinMax(ranges, out min, out max);

        if (min < Double.MaxValue)
        {
          // epsilon is the value covered by one pixel. For example, with X=0, Y=100 and PixelRange
          // 200 it is 0.5, so new limits of 0.3 and 100.2 cause no rescale.
          float epsilon = (float)(1.0 * (this.Y - this.X) / this.PixelRange);

          if (Math.Abs(this.X - min) >= epsilon || Math.Abs(this.Y - max) >= epsilon)
          {
            // In increase-only and VisualRange modes, once initialized, the new limits are merged
            // with the current range. If the data already fits inside, nothing changes and the
            // method returns false.
            if ((config.ScaleMode == ScaleModeEnum.DynamicAutoIncrOnly
              || config.ScaleMode == ScaleModeEnum.VisualRange) && bScaleInitialized)
            {
              if (min < X || max > Y)
              {
                min = Math.Min(min, X);
                max = Math.Max(max, Y);
              }
              else
                return false;
            }

            ScaleDouble sd = ZoomedScale as ScaleDouble;
            if (sd != null)
            {
              if (sd.SetXY(min, max))
              {
                Graphics g = Manager.CreateGraphics();
                int width = layout.OnLayout(g, ZoomedScale);
                g.Dispose();
                UpdateScalingFactors();
                control?.Invalidate();  // repaint range that uses this axis
                graph.UpdateContent();  // repaint lasers that use this axis

                // GetMinMax has already cleared RequiresAutoscale for every channel that returned
                // data. Any channel still flagged here had no data, so initialization waits for
                // it.
                if (bScaleInitialized)
                  return width != rectAll.Width;

                bool dissaim = false;
                foreach (ChannelRef cr in channelRefs)
                {
                  if (cr.RequiresAutoscale && cr.Valid)
                  {
                    dissaim = true;
                    break;
                  }
                }
                if (dissaim == false)
                  bScaleInitialized = true; // nobody requires autoscale
                return width != rectAll.Width;
              }
            }
          }
        }
      }
      else if (config.ScaleMode == ScaleModeEnum.Manual)
      {
        // Both limits are updated first, with no short-circuit, so each dynamic value sees every
        // time reference.
        bool bMinUpdated = dynamicMin.UpdateValue( timeRef );
        bool bMaxUpdated = dynamicMax.UpdateValue( timeRef );
        if (bMinUpdated || bMaxUpdated)
        {
          EnableManualScale(dynamicMin.CurrentValue, dynamicMax.CurrentValue);
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Returns the union of the analog channels' min/max over one range, with the scale's margin
    /// added. If the axis has only digital channels, the result is 0..1 with no margin. Each
    /// channel that returned data has its RequiresAutoscale flag cleared.
    /// </summary>
    protected virtual void GetMinMax(TimeRange range, out double min, out double max)
    {
      min = Double.MaxValue;
      max = Double.MinValue;

      if (NrAnalog == 0 && NrDigital > 0)
      {
        min = 0;
        max = 1;
        return;
      }

      foreach (ChannelRef channel in channelRefs)
        if (!channel.Digital)
        {
          double chMin;
          double chMax;
          bool bSuccess;
          channel.GetMinMax(range, false, out bSuccess, out chMin, out chMax);
          if (bSuccess)
          {
            if (chMin < min)
              min = chMin;
            if (chMax > max)
              max = chMax;

            channel.RequiresAutoscale = false;
          }
        }

      if (ZoomedScale is ScaleDouble)
        (ZoomedScale as ScaleDouble).AddMargin(ref min, ref max);
    }
    /// <summary>
    /// Unions the per-range results. An empty list leaves min at Double.MaxValue, which callers
    /// treat as no data.
    /// </summary>
    protected virtual void GetMinMax(List<TimeRange> ranges, out double min, out double max)
    {
      min = Double.MaxValue;
      max = Double.MinValue;
      foreach (TimeRange range in ranges)
      {
        double chMin;
        double chMax;
        GetMinMax(range, out chMin, out chMax);
        if (chMin < min)
          min = chMin;
        if (chMax > max)
          max = chMax;
      }
    }

    /// <summary>
    /// The range spanned by the analog channels' visual min/max. The margin comes from a clone of
    /// the zoomed scale, so the current scale is not modified; if that clone is not a ScaleDouble,
    /// no margin is added.
    /// </summary>
    public ScaleDouble VisualScale
    {
      get
      {
        double ymin = Double.MaxValue;
        double ymax = Double.MinValue;
        foreach (ChannelRef c in channelRefs)
        {
          if (!c.Digital)
          {
            double chYmin;
            double chYmax;
            c.GetVisualMinMax(out chYmin, out chYmax);
            if (chYmin < Double.MaxValue)
            {
              ymin = Math.Min(chYmin, ymin);
              ymax = Math.Max(chYmax, ymax);
            }
          }
        }
        ScaleDouble ret = ZoomedScale.Clone() as ScaleDouble;
        ret?.AddMargin(ref ymin, ref ymax);
        return new ScaleDouble(ymin, ymax);
      }
    }

    /// <summary>
    /// Derives the scale from the channels when they change. Nothing happens in Manual mode or
    /// without an x axis. When no channel has data, it falls back to -10000..10000 and leaves the
    /// axis uninitialized, so later updates can rescale freely.
    /// </summary>
    protected virtual void InitializeScale()
    {
      if (graph?.xAxis == null)
        return;
      if (ScaleMode == ScaleModeEnum.Manual)
        return; //no autoscale on manual scale mode

      bool dissaim = false;

      List<TimeRange> ranges = (graph.xAxis as ISegmentedAxis)?.GetRanges();
      //add xaxis range to list of time ranges
      if (ranges == null)
      {
        ranges = new List<TimeRange>();
        ranges.Add(graph.xAxis.Range);
      }

      // for each channel in the channelRefs, try to get the visual min max 
      // but don't use visual min max if no min max in visual range and in mode AutoRange
      // if at time of calculating scale we know there are min max, we can turn off the dissaim
      // otherwise we get flashing

      double min = double.MaxValue;
      double max = double.MinValue;
      foreach (ChannelRef channel in channelRefs)
      {
        if (!channel.Digital)
        {
          double chYmin, chYmax, chVisYMin, chVisYMax;
          channel.GetVisualMinMax(out chVisYMin, out chVisYMax);
          // In VisualRange mode a channel's visual min/max is used as soon as it exists. Otherwise
          // the channel's min/max over the x ranges is used.
          if (ScaleMode == ScaleModeEnum.VisualRange && chVisYMin < Double.MaxValue) // always use only visual range when ScaleMode is VisualRange
          {
            chYmin = chVisYMin;
            chYmax = chVisYMax;
          }
          else // always calculate the visual range from ranges
          {
            double yMin = double.MaxValue;
            double yMax = double.MinValue;
            foreach (TimeRange range in ranges)
            {
              bool found;
              double ymin2, ymax2;
              channel.GetMinMax(range, false, out found, out ymin2, out ymax2);
              if (found)
              {
                if (ymin2 < yMin)
                  yMin = ymin2;
                if (ymax2 > yMax)
                  yMax = ymax2;
              }
            }

            if (yMin < Double.MaxValue) // we found the visual range in the given ranges
            {
              chYmin = yMin;
              chYmax = yMax;
            }
            else // nothing found in the given ranges, fall back to the visual range
            {
              chYmin = chVisYMin;
              chYmax = chVisYMax;
              dissaim = true;
              channel.RequiresAutoscale = true;
            }
          }

          if (chYmin < min)
            min = chYmin;
          if (chYmax > max)
            max = chYmax;
        }
      }


      if (min < Double.MaxValue)    //only if we found min/max values
      {
        // In increase-only mode, once initialized, the current range is kept if it already covers
        // the data widened by 1% on each side. For example, data 0..100 widens to -1..101, so
        // X=-5, Y=105 is kept.
        if ((ScaleMode == ScaleModeEnum.DynamicAutoIncrOnly && bScaleInitialized))
        {
          // this constants should correspond to the ones from ScaleDouble.AddMargin(ref double min, ref double max);
          double min_ = min;
          double max_ = max;
          double diff = (max_ - min_) / 100;

          // add some margins to the visual range to prevent a flash
          // should be the same as the one in ScaleDouble.AddMargin
          if (diff < 1e17)
          {
            min_ -= diff;
            max_ += diff;
          }

          if (X <= min_ && Y >= max_)
            return; // only allow increasing range and existing range does not have to be smaller
        }
        bScaleInitialized = !dissaim;
      }
      else  // no min/max values found
      {
        bScaleInitialized = false;
        min = -10000.0;
        max = 10000.0;
      }

      ScaleDouble sd = ZoomedScale as ScaleDouble;
      sd.AddMargin(ref min, ref max);
      if (sd.SetXY(min, max))
        OnChange();
    }

    /// <summary>
    /// Mouse-wheel zoom is ignored when the manager disables Y axes or the axis has no analog
    /// channels. In both cases the current zoomed scale is returned unchanged.
    /// </summary>
    public override Scale Zoom(int mouseWheel)
    {
      if (Manager.Config.DisableYAxes)
        return ZoomedScale;
      if (NrAnalog > 0)
        return base.Zoom(mouseWheel);
      else
        return ZoomedScale;
    }
    public override void ZoomIn(double xFrom, double xTo)
    {
      if (Manager.Config.DisableYAxes)
        return;
      if (NrAnalog > 0)
      {
        // With a flipped scale the zoom fractions are mirrored. For example, 0.2..0.5 becomes
        // 0.5..0.8.
        if (config.FlipScale)
        {
          double t = xTo;
          xTo = 1 - xFrom;
          xFrom = 1 - t;
        }
        base.ZoomIn(xFrom, xTo);
      }
      else
        scaleStack.Add(ZoomedScale.Clone());
    }

    /// <summary>
    /// Moves this axis after a drag. The target is resolved to a graph from a Graph, a YAxis or a
    /// ChannelRef. Dropping on the manager panel, or on a Graph2D, creates a new YT graph at the
    /// graph index under the drop point. Dropping on another graph moves the axis there, and
    /// dropping on its own graph moves it to the end of that graph's axes.
    /// </summary>
    public void OnDrop(object dropOver, int position, Point dropPoint)
    {
      Graph over = dropOver as Graph;
      if (over == null)
      {
        YAxis yOver = dropOver as YAxis;
        if (yOver != null)
          over = yOver.Graph;
        else
        {
          ChannelRef cOver = dropOver as ChannelRef;
          if (cOver != null)
            over = cOver.yAxis.Graph;
        }
      }

      if (over is Graph2D)
        dropOver = over.manager;

      GraphManager managerOver = dropOver as GraphManager;
      if (managerOver != null) //dropped in panel
      {
        // Moving the only axis of the only graph within the same manager would just rebuild the
        // same view, so the drop is ignored.
        if (managerOver == this.Manager && this.Graph.yAxises.Count == 1 && this.Manager.Graphs.Count == 1)                //do not allow move if only one yaxis and only one graph is present
          return;

        Point loc = managerOver.PointToClient(dropPoint);
        position = managerOver.GetGraphIndexFromPoint(loc.X, loc.Y);

        bKeepDynamicValues = true;
        this.Graph.RemoveYAxis(this, false);
        bKeepDynamicValues = false;

        Graph ng = managerOver.CreateGraph(GraphType.YT, position);
        ng.AddYAxis(this);
      }
      else if (over != null) //dropped in graph
      {
        if (over == this.Graph)
        { // dropping of an y-axis around itself, ignore
          if (this.Graph.yAxises.Count == 1)
            return;

          // dropping the y-axis on the legend place, move it to the end of the axises
          // dropping of axises
          over.yAxises.Remove(this);
          over.yAxises.Add(this);

          ChannelRef[] digChannels = this.DigitalChannels;
          if (digChannels.Length > 0)
          {// move the digitals to the top axis
            YAxis top = over.yAxises[0];
            for (int i = 0; i < digChannels.Length; i++)
            {
              RemoveChannel(digChannels[i]);
              top.AddChannel(digChannels[i], -1);
            }
          }
        }
        else // dropping can be done on a different graph
        {
          bKeepDynamicValues = true;
          this.Graph.RemoveYAxis(this, false);
          bKeepDynamicValues = false;

          YAxis top = over.yAxises[0];
          ChannelRef[] digChannels = this.DigitalChannels;
          for (int i = 0; i < digChannels.Length; i++)
          {
            // Digital channels join the target graph's first axis without rescaling this axis. An
            // axis left empty is disposed instead of added, and the receiving axis autoscales if
            // it is in an automatic mode.
            RemoveChannel(digChannels[i], false);
            top.AddChannel(digChannels[i], -1);
          }
          if (channelRefs.Count < 1)
            this.OnRemove();
          else
            over.AddYAxis(this);
          if (top.AutoScaled)
            top.AutoScale();
        }
      }
    }

    /// <summary>
    /// Writes the scale mode and the manual limits (the limits are flagged active only in Manual
    /// mode), then the channels with their count, then the display and tick settings.
    /// InternalLoadFromXml reads the same element names.
    /// </summary>
    protected override void InternalSaveToXml(XmlWriter xmlOut)
    {
      // since these values changed (now specific to yaxis type (regular, plr or hd), we need to save them
      // to keep backwards compatibility with old files
      XmlHelper.AddElement(xmlOut, "ScaleMode", (int)config.ScaleMode);
      xmlOut.WriteStartElement("ManualScale");
      config.ManualScaleMin.SaveToXml(xmlOut, "MinValue", !AutoScaled);
      config.ManualScaleMax.SaveToXml(xmlOut, "MaxValue", !AutoScaled);
      xmlOut.WriteEndElement();


      xmlOut.WriteStartElement("Channels");
      xmlOut.WriteAttributeString("Count", channelRefs.Count.ToString());
      foreach (ChannelRef c in channelRefs)
        c.SaveToXml(xmlOut);
      xmlOut.WriteEndElement();


      XmlHelper.AddElement(xmlOut, "DisplayMode", (int)config.DisplayMode);
      XmlHelper.AddElement(xmlOut, "UseManualTicks", config.UseManualTicks);
      XmlHelper.AddElement(xmlOut, "ManualTickReference", config.ManualTickReference);
      XmlHelper.AddElement(xmlOut, "ManualTickMajorStep", config.ManualTickMajorStep);
      XmlHelper.AddElement(xmlOut, "ManualTickNrMinor", config.ManualTickNrMinor);
      XmlHelper.AddElement(xmlOut, "ShowMinorTickGridLines", config.ShowMinorTickGridLines);
      XmlHelper.AddElement(xmlOut, "ShowUnit", config.ShowUnit);
      XmlHelper.AddElement(xmlOut, "FlipScale", config.FlipScale);
      XmlHelper.AddElement(xmlOut, "UseCustomColor", config.UseCustomColor);
      XmlHelper.AddElement(xmlOut, "CustomColor", config.CustomColor);
    }
    /// <summary>
    /// How the scale is read depends on the file version. Above 6, ScaleMode and the dynamic manual
    /// limits are read, and manual mode is enabled when set. Up to 6, a false AutoScale element
    /// loads a fixed ScaleDouble; otherwise versions 4 to 6 read ScaleMode (default 1) and older
    /// files use Auto. Missing display settings keep their current config values.
    /// </summary>
    protected override void InternalLoadFromXml(XmlNode axisNode, int version)
    {
      bool bManualScale = ! XmlHelper.LoadElementBool(axisNode, "AutoScale", true);
      if (version > 6)
      {
        config.ScaleMode = (ScaleModeEnum)XmlHelper.LoadElementInt(axisNode, "ScaleMode", (int)Preferences.YAxis.ScaleMode);
        XmlNode msnode = axisNode["ManualScale"];
        if (msnode != null)
        {
          config.ManualScaleMin.LoadFromXml(msnode, "MinValue");
          config.ManualScaleMax.LoadFromXml(msnode, "MaxValue");

          if ( config.ScaleMode == ScaleModeEnum.Manual)
            EnableManualScale();
        }
      }
      else if (bManualScale)
      {
        manualScale = ScaleDouble.LoadFromXml(axisNode);
        config.ScaleMode = ScaleModeEnum.Manual;
      }
      else if (version > 3)
        config.ScaleMode = (ScaleModeEnum)XmlHelper.LoadElementInt(axisNode, "ScaleMode", 1);
      else
        config.ScaleMode = ScaleModeEnum.Auto;

      XmlNode node = axisNode["Channels"];
      if (node != null)
      {
        // Loaded channels are appended to any channels already present and are bound to this axis.
        // Unlike AddChannels, this does not assign colours or rescale.
        foreach (XmlNode chNode in node.ChildNodes)
        {
          ChannelRef x = ChannelRef.LoadFromXml(chNode, Manager.ViewHost, Manager.ProviderId);
          channelRefs.Add(x);
          x.yAxis = this;
        }
      }

      config.DisplayMode = (ScientificMode)XmlHelper.LoadElementInt(axisNode, "DisplayMode", (int)config.DisplayMode);
      config.UseManualTicks = XmlHelper.LoadElementBool(axisNode, "UseManualTicks", config.UseManualTicks);
      config.ManualTickReference = XmlHelper.LoadElementDouble(axisNode, "ManualTickReference", config.ManualTickReference);
      config.ManualTickMajorStep = XmlHelper.LoadElementDouble(axisNode, "ManualTickMajorStep", config.ManualTickMajorStep);
      config.ManualTickNrMinor = XmlHelper.LoadElementInt(axisNode, "ManualTickNrMinor", config.ManualTickNrMinor);
      config.ShowMinorTickGridLines = XmlHelper.LoadElementBool(axisNode, "ShowMinorTickGridLines", config.ShowMinorTickGridLines);
      config.ShowUnit = XmlHelper.LoadElementBool(axisNode, "ShowUnit", config.ShowUnit);
      config.FlipScale = XmlHelper.LoadElementBool(axisNode, "FlipScale", config.FlipScale);
      config.UseCustomColor = XmlHelper.LoadElementBool(axisNode, "UseCustomColor", config.UseCustomColor);
      config.CustomColor = XmlHelper.LoadElementColor(axisNode, "CustomColor", config.CustomColor);
    }

    public PrefDynamicValue DynamicMinConfig
    {
      get { return config.ManualScaleMin; }
      set { config.ManualScaleMin = value; }
    }

    public PrefDynamicValue DynamicMaxConfig
    {
      get { return config.ManualScaleMax; }
      set { config.ManualScaleMax = value; }
    }

    /// <summary>
    /// Besides the channels' own ids, this also reports the channels that drive the dynamic manual
    /// limits, when those limits are bound to one.
    /// </summary>
    public override void GetAllChannels(List<string> channels)
    {
      foreach (ChannelRef channel in channelRefs)
        channel.GetAllChannels(channels);
      string id = dynamicMin.GetChannelId();
      if (id != null)
        channels.Add(id);
      id = dynamicMax.GetChannelId();
      if (id != null)
        channels.Add(id);
    }

    public qualelia.Client.Data.IChannelInfo2 DynamicMinChannel
    {
      get { return dynamicMin.channel; }
    }

    public qualelia.Client.Data.IChannelInfo2 DynamicMaxChannel
    {
      get { return dynamicMax.channel; }
    }

    public override Func<IViewPropertiesNode> CreatePropertiesNode(IViewHost3 host, bool isPlr, qualelia.HD.View.HdSignalTree.Properties hdProp)
    {
      return () => { return new YAxisPropertiesTab(host, hdProp); };
    }

    /// <summary>
    /// Returns the unit of the first channel, in list order, that has a non-empty unit. It returns
    /// null when ShowUnit is off or no channel has a unit.
    /// </summary>
    public override string GetUnit()
    {
      if (!config.ShowUnit)
        return null;

      foreach (ChannelRef ch in channelRefs)
      {
        if (!String.IsNullOrEmpty(ch.Unit))
          return ch.Unit;
      }
      return null;
    }
  }
}
