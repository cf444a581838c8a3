/*
 * Holds the graph view's settings sections: Y axes, color axes, time and length X axes, 2D graph
 * options, channel-bindable values and print colors. Each class takes a profile section path in
 * its constructor and sets its defaults there. LoadFromRegistry reads values from the shared
 * Util.profiler under that section, and SaveToRegistry writes them back. Derived classes call the
 * base method first, then handle their own keys in the same section. Nested objects such as
 * PrefDynamicValue and the zoom button options store themselves under sub-paths or sub-names.
 * PrefDynamicValue, PrefPlrXAxis and PrefPrint also read and write XML elements.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Collections.Generic;

using qualelia.View.GraphMan.Utility;
using qualelia.View.Utility;
using qualelia.Utilities.Interfaces;
using qualelia.Client.View;
using qualelia.HD.Common;
using qualelia.HD.Common.GraphConfig;

namespace qualelia.View.GraphMan
{
  using XmlHelper = qualelia.View.Utility.XmlHelper;
  using TimeRange = qualelia.Client.Data.TimeRange;
  using DynValueSettings = qualelia.View.Utility.DynValueSettings;
  /// <summary>
  /// Y axis settings: display mode, scale mode with manual limits, manual tick layout, unit
  /// display, flip, logarithmic scale and an optional custom color.
  /// </summary>
  [Serializable]
  public class PrefYAxis
  {
    public Common.ScientificMode DisplayMode;
    public ScaleModeEnum ScaleMode;
    public PrefDynamicValue ManualScaleMin;
    public PrefDynamicValue ManualScaleMax;
    public bool UseManualTicks;
    public double ManualTickReference;
    public double ManualTickMajorStep;
    public int ManualTickNrMinor;
    public bool ShowMinorTickGridLines;
    public bool ShowUnit;
    public bool FlipScale;
    public bool Logarithmic;
    public bool UseCustomColor;
    public Color CustomColor;

    protected string section;

    /// <summary>
    /// The manual limits start at -10200 and 10200, the scale mode starts as DynamicAutoIncrOnly,
    /// and the custom color starts as Black but is unused.
    /// </summary>
    public PrefYAxis( string section ) //constructor voor defaults
    {
      this.section = section;
      ManualScaleMin = new PrefDynamicValue( -10200 );
      ManualScaleMax = new PrefDynamicValue( 10200 );
      ScaleMode = ScaleModeEnum.DynamicAutoIncrOnly;
      CustomColor = Color.Black;
      UseCustomColor = false;
    }

    /// <summary>
    /// Copies the object through CloneHelper; because of the "as" cast the result is null if the
    /// copy is not a PrefYAxis.
    /// </summary>
    public PrefYAxis Clone()
    {
      return Utility.CloneHelper.Clone(this) as PrefYAxis;
    }

    /// <summary>
    /// Takes values from an AxisY configuration. ManualScale maps only to Manual or DynamicAuto,
    /// never to DynamicAutoIncrOnly. DisplayMode and the custom color fields keep their current
    /// values.
    /// </summary>
    public void Load(AxisY cfg)
    {
      ScaleMode = cfg.ManualScale ? ScaleModeEnum.Manual : ScaleModeEnum.DynamicAuto;
      ManualScaleMin = new PrefDynamicValue(cfg.ManualMin);
      ManualScaleMax = new PrefDynamicValue(cfg.ManualMax);
      UseManualTicks = cfg.UseLayout;
      ManualTickReference = cfg.LayoutStart;
      ManualTickMajorStep = cfg.LayoutMajorStep;
      ManualTickNrMinor = cfg.LayoutMinorNr;
      ShowMinorTickGridLines = cfg.LayoutMinorLines;
      ShowUnit = cfg.ShowUnit;
      FlipScale = cfg.Flipped;
      Logarithmic = cfg.Logarithmic;
    }

    /// <summary>
    /// Reads from fallbackSection when the own section holds no values, then restores the own
    /// section name. A later SaveToRegistry therefore writes to the own section. For example, if
    /// the own section is empty, the values come from the fallback and are then saved under the own
    /// path.
    /// </summary>
    public void LoadFromRegistry( string fallbackSection )
    {
      // A section counts as present only if it holds at least one value name.
      bool sectionExists = (Util.profiler.GetValueNames( section ).Length > 0);
      string orgSection = section;
      if (!sectionExists)
        section = fallbackSection;
      LoadFromRegistry();
      section = orgSection;
    }

    public virtual void LoadFromRegistry()
    {
      IProfiler profiler = Util.profiler;
      // DisplayMode falls back to a fixed 0, not to the current field, whereas ScaleMode falls
      // back to its current value.
      DisplayMode = (Common.ScientificMode)profiler.ReadProfileInt( section, "DisplayMode", 0 );
      // The scale mode is stored under the key "AutoScale".
      ScaleMode = (ScaleModeEnum)profiler.ReadProfileInt( section, "AutoScale", (int)ScaleMode );
      // Each limit is stored in its own sub-section below this one, e.g. section +
      // "\ManualScaleMin".
      ManualScaleMin.LoadFromRegistry( section + "\\ManualScaleMin" );
      ManualScaleMax.LoadFromRegistry( section + "\\ManualScaleMax" );
      UseManualTicks = profiler.ReadProfileBool( section, "UseManualTicks", false );
      ManualTickReference = profiler.ReadProfileDouble( section, "ManualTickReference", 0 );
      ManualTickMajorStep = profiler.ReadProfileDouble( section, "ManualTickMajorStep", 1000 );
      ManualTickNrMinor = profiler.ReadProfileInt( section, "ManualTickNrMinor", 0 );
      ShowMinorTickGridLines = profiler.ReadProfileBool( section, "ShowMinorTickGridLines", false );
      ShowUnit = profiler.ReadProfileBool( section, "ShowUnit", false );
      // These two fall back to their current values, so the constructor defaults (false and Black)
      // remain when the keys are missing.
      UseCustomColor = profiler.ReadProfileBool( section, "UseCustomColor", UseCustomColor );
      CustomColor = profiler.ReadProfileColor( section, "CustomColor", CustomColor );
    }

    public virtual void SaveToRegistry()
    {
      IProfiler profiler = Util.profiler;
      profiler.WriteProfileInt( section, "DisplayMode", (int)DisplayMode );
      profiler.WriteProfileString( section, "AutoScale", ((int)ScaleMode).ToString() );
      ManualScaleMin.SaveToRegistry(section + "\\ManualScaleMin");
      ManualScaleMax.SaveToRegistry(section + "\\ManualScaleMax");
      profiler.WriteProfileBool( section, "UseManualTicks", UseManualTicks );
      profiler.WriteProfileDouble( section, "ManualTickReference", ManualTickReference );
      profiler.WriteProfileDouble( section, "ManualTickMajorStep", ManualTickMajorStep );
      profiler.WriteProfileInt( section, "ManualTickNrMinor", ManualTickNrMinor );
      profiler.WriteProfileBool( section, "ShowMinorTickGridLines", ShowMinorTickGridLines );
      profiler.WriteProfileBool( section, "ShowUnit", ShowUnit );
      profiler.WriteProfileBool(section, "FlipScale", FlipScale);
      profiler.WriteProfileBool(section, "UseCustomColor", UseCustomColor);
      profiler.WriteProfileColor(section, "CustomColor", CustomColor);
    }
  }

  /// <summary>
  /// Y axis for 2D graphs, with a first zone value and a zone width in addition to the base
  /// settings; its default scale mode is DynamicAuto.
  /// </summary>
  [Serializable]
  public class PrefYAxis2D : PrefYAxis
  {
    public double FirstZone;
    public double ZoneWidth;

    public PrefYAxis2D( string section )
      : base(section)
    {
      FirstZone = 0;
      ZoneWidth = 1;
      ScaleMode = ScaleModeEnum.DynamicAuto;
    }

    public override void LoadFromRegistry()
    {
      base.LoadFromRegistry();
      IProfiler profiler = Util.profiler;
      FirstZone = profiler.ReadProfileDouble( section, "FirstZone", 0 );
      ZoneWidth = profiler.ReadProfileDouble( section, "ZoneWidth", 1 );
      // After loading, DynamicAutoIncrOnly is turned into DynamicAuto, so this axis never ends up
      // in that mode from stored data.
      if (ScaleMode == ScaleModeEnum.DynamicAutoIncrOnly)
        ScaleMode = ScaleModeEnum.DynamicAuto;
    }

    public override void SaveToRegistry()
    {
      base.SaveToRegistry();
      IProfiler profiler = Util.profiler;
      profiler.WriteProfileDouble( section, "FirstZone", FirstZone );
      profiler.WriteProfileDouble( section, "ZoneWidth", ZoneWidth );
    }
  }

  /// <summary>
  /// Time X axis settings: the visible range in seconds, scrolling, date display and the zoom/pan
  /// button options.
  /// </summary>
  [Serializable]
  public class PrefTimeAxis
  {
    public double Seconds;
    public bool Scrolling;
    public bool ShowDate;
    public bool TwoDigitYears;
    public TimeAxis.RangeUnit Unit;
    public AxisZoomButtonOptions xAxisZoomButtonOptions;
    protected string section;

    public PrefTimeAxis(string section)
    {
      this.section = section;
      Unit = TimeAxis.RangeUnit.Seconds;
      xAxisZoomButtonOptions = new AxisZoomButtonOptions();
    }

    /// <summary>
    /// Get the represented timespan from the time range in seconds
    /// </summary>
    public TimeSpan Range { get { return TimeSpan.FromSeconds(Seconds); } }

    public PrefTimeAxis Clone()
    {
      return (PrefTimeAxis)Utility.CloneHelper.Clone(this);
    }

    public virtual void LoadFromRegistry()
    {
      IProfiler profiler = Util.profiler;
      // These use fixed fallbacks: 40 seconds when the range is missing and true for Scrolling.
      // The two date flags fall back to their current values.
      Seconds = profiler.ReadProfileDouble(section, "TimeRange", 40);
      Scrolling = profiler.ReadProfileBool(section, "Scrolling", true);
      ShowDate = profiler.ReadProfileBool(section, "ShowDate", ShowDate);
      TwoDigitYears = profiler.ReadProfileBool(section, "TwoDigitYears", TwoDigitYears);
      // The button options are read under the name "XAxisZoomButtonOptions" inside this section.
      xAxisZoomButtonOptions.LoadFromRegistry(section, "XAxisZoomButtonOptions");
      // Unit falls back to a fixed 0 rather than to the current Unit.
      Unit = (TimeAxis.RangeUnit)profiler.ReadProfileInt( section, "Unit", 0 );
    }

    public virtual void SaveToRegistry()
    {
      IProfiler profiler = Util.profiler;
      profiler.WriteProfileDouble(section, "TimeRange", Seconds);
      profiler.WriteProfileBool(section, "Scrolling", Scrolling);
      profiler.WriteProfileBool(section, "ShowDate", ShowDate);
      profiler.WriteProfileBool(section, "TwoDigitYears", TwoDigitYears);
      xAxisZoomButtonOptions.SaveToRegistry(section, "XAxisZoomButtonOptions");
      profiler.WriteProfileInt( section, "Unit", (int)Unit );
    }
  }

  /// <summary>
  /// Time axis extended with length axis settings: span, unit, gap in pixels, scroll mode,
  /// increment and separate length button options.
  /// </summary>
  [Serializable]
  public class PrefHdAxis : PrefTimeAxis
  {
    // Length setting
    public int LengthGapPx;
    public string LengthUnit;
    public double LengthSpan;
    public PlrLengthScrollMode ScrollMode;
    public double LengthIncrement;
    public AxisZoomButtonOptions LengthButtonOptions;

    public PrefHdAxis(string section)
      : base(section)
    {
      ScrollMode = PlrLengthScrollMode.Scroll;
      LengthIncrement = 10;
      LengthButtonOptions = new AxisZoomButtonOptions();
      // The length buttons start with negative pan steps of -1000 and -10000, and the default span
      // is 500000 in unit "m".
      LengthButtonOptions.PanStep = -1000;
      LengthButtonOptions.PanLargeStep = -10000;
      LengthSpan = 500000;
      LengthUnit = "m";
      LengthGapPx = 9;
    }

    public override void LoadFromRegistry()
    {
      // The time-axis keys are loaded first. The length keys below then fall back to their current
      // values, so the constructor defaults apply to any key that is missing.
      base.LoadFromRegistry();

      // Length Setting
      LengthSpan = Util.profiler.ReadProfileDouble(section, "LengthSpan", LengthSpan);
      LengthUnit = Util.profiler.ReadProfileString(section, "LengthUnit", LengthUnit);
      LengthGapPx = Util.profiler.ReadProfileInt(section, "LengthGapPx", LengthGapPx);
      ScrollMode = (PlrLengthScrollMode)Util.profiler.ReadProfileInt(section, "ScrollMode", (int)ScrollMode);
      LengthIncrement = Util.profiler.ReadProfileDouble(section, "LengthIncrement", LengthIncrement);
      // The length button options are kept under the name "LengthButtonOptions", apart from the
      // time axis button options.
      LengthButtonOptions.LoadFromRegistry(section, "LengthButtonOptions");
    }

    public override void SaveToRegistry()
    {
      base.SaveToRegistry();

      // Length Setting
      Util.profiler.WriteProfileDouble(section, "LengthSpan", LengthSpan);
      Util.profiler.WriteProfileString(section, "LengthUnit", LengthUnit);
      Util.profiler.WriteProfileInt(section, "LengthGapPx", LengthGapPx);
      Util.profiler.WriteProfileInt(section, "ScrollMode", (int)ScrollMode);
      Util.profiler.WriteProfileDouble(section, "LengthIncrement", LengthIncrement);
      LengthButtonOptions.SaveToRegistry(section, "LengthButtonOptions");
    }
  }

  /// <summary>
  /// 2D graph option holding only whether the cross profile is shown; it defaults to false when the
  /// key is missing.
  /// </summary>
  [Serializable]
  public class PrefGraph2D
  {
    public bool ShowCrossProfile;

    protected string section;

    public PrefGraph2D(string section)
    {
      this.section = section;
    }

    public PrefGraph2D Clone()
    {
      return (PrefGraph2D)Utility.CloneHelper.Clone(this);
    }

    public void LoadFromRegistry()
    {
      IProfiler profiler = Util.profiler;
      ShowCrossProfile = profiler.ReadProfileBool(section, "ShowCrossProfile", false);
    }

    public void SaveToRegistry()
    {
      Util.profiler.WriteProfileBool(section, "ShowCrossProfile", ShowCrossProfile);
    }
  }

  /// <summary>
  /// Y axis that also carries a color list, stored as two strings plus an intermediate-colors flag.
  /// </summary>
  [Serializable]
  public class PrefColorAxis : PrefYAxis
  {
    public ColorList ColorList;

    public PrefColorAxis(string section)
      : base(section) //default constructor
    {
      ColorList = new ColorList();
    }

    /// <summary>
    /// "new" hides the base Clone without overriding it. Through a PrefYAxis reference the base
    /// method runs and returns the copy typed as PrefYAxis.
    /// </summary>
    public new PrefColorAxis Clone()
    {
      return (PrefColorAxis)Utility.CloneHelper.Clone(this);
    }

    public override void LoadFromRegistry()
    {
      base.LoadFromRegistry();
      IProfiler profiler = Util.profiler;
      // Missing keys give empty strings, which are passed on to LoadFromStrings together with 0
      // and 100.
      string colors = profiler.ReadProfileString( section, "Colors", string.Empty );
      string positions = profiler.ReadProfileString( section, "Positions", string.Empty );
      ColorList.LoadFromStrings( colors, positions, 0, 100 );
      // This is read after LoadFromStrings, so the stored flag (default true) is the final value
      // whatever that call sets.
      ColorList.UseIntermediateColors = profiler.ReadProfileBool( section, "UseIntermediateColors", true );
    }

    public override void SaveToRegistry()
    {
      base.SaveToRegistry();
      IProfiler profiler = Util.profiler;
      string colorString, positionString;
      // SaveToStrings produces the same color and position string pair that LoadFromRegistry reads
      // back.
      ColorList.SaveToStrings( out colorString, out positionString );
      profiler.WriteProfileString( section, "Colors", colorString );
      profiler.WriteProfileString( section, "Positions", positionString );
      profiler.WriteProfileBool( section, "UseIntermediateColors", ColorList.UseIntermediateColors );
    }
  }

  /// <summary>
  /// A numeric value that is either static (DefaultValue) or bound to a channel. ChannelId equals
  /// Util.InvalidId when no channel is set, and DefaultValue is always clamped to be at least
  /// MinValue.
  /// </summary>
  [Serializable]
  public class PrefDynamicValue
  {
    private double defaultValue;
    private double minValue;
    private string channelId;

    public PrefDynamicValue(double defaultVal)
    {
      // minValue must be set before DefaultValue because the setter clamps with Math.Max(minValue,
      // value). With minValue still at the field default of 0, a default of -10200 would be stored
      // as 0.
      this.minValue = Double.MinValue;
      this.ChannelId = Util.InvalidId;
      this.DefaultValue = defaultVal; //this assignment has to be after minvalue
    }

    /// <summary>
    /// Static settings yield Util.InvalidId as the channel, so UseChannel is false.
    /// </summary>
    public PrefDynamicValue(DynValueSettings settings)
    {
      this.minValue = Double.MinValue;
      this.DefaultValue = settings.DefaultValue; //this assignment has to be after minvalue
      this.ChannelId = settings.IsStatic() ? Util.InvalidId: settings.ChannelId;
    }

    public string ChannelId
    {
      get { return channelId; }
      // Null or empty ids are normalised to Util.InvalidId, so UseChannel only has to compare with
      // one value.
      set { channelId = string.IsNullOrEmpty(value) ? Util.InvalidId : value; }
    }

    public double DefaultValue
    {
      get { return defaultValue; }
      // Clamping example: with MinValue 0, assigning -5 stores 0.
      set { defaultValue = Math.Max(minValue, value); }
    }

    public virtual bool UseChannel
    {
      get { return ChannelId != Util.InvalidId; }
    }

    public double MinValue
    {
      get { return minValue; }
      // Reassigning the current value runs the clamp again: a default of -5 becomes 0 when
      // MinValue is set to 0.
      set { minValue = value; DefaultValue = DefaultValue; /* to have min respected */ }
    }

    /// <summary>
    /// The channel is copied only when it is set; otherwise the result holds just the default
    /// value.
    /// </summary>
    public DynValueSettings ToDynValueSettings()
    {
      DynValueSettings dynValueSettings = new DynValueSettings(DefaultValue);
      if(UseChannel)
        dynValueSettings.ChannelId = ChannelId;
      return dynValueSettings;
    }

    /// <summary>
    /// Assigning empty to ChannelId resets it to Util.InvalidId, so a value loaded from the
    /// registry is always static; only "Value" is stored there, and it passes through the clamp.
    /// </summary>
    public void LoadFromRegistry(string section)
    {
      IProfiler profiler = Util.profiler;
      ChannelId = string.Empty;
      DefaultValue = profiler.ReadProfileDouble(section, "Value", DefaultValue);
    }

    public void SaveToRegistry(string section)
    {
      IProfiler profiler = Util.profiler;
      profiler.WriteProfileDouble(section, "Value", DefaultValue);
    }

    /// <summary>
    /// Writes the element "name" with a Channel child whose Id attribute is always written. Its
    /// Invalid attribute is "0" only when bInUse and a channel is set, otherwise "1". The
    /// DefaultValue element follows the Channel child.
    /// </summary>
    public void SaveToXml(XmlWriter xmlOut, string name, bool bInUse)
    {
      xmlOut.WriteStartElement(name);
      xmlOut.WriteStartElement("Channel");
      xmlOut.WriteAttributeString("Id", ChannelId);
      xmlOut.WriteAttributeString("Invalid", bInUse && UseChannel ? "0" : "1");
      xmlOut.WriteEndElement();
      XmlHelper.AddElement(xmlOut, "DefaultValue", DefaultValue);
      xmlOut.WriteEndElement();
    }

    /// <summary>
    /// If the named element is missing, nothing changes. If the Channel child is present, only its
    /// Id attribute is read. A missing or empty Id becomes Util.InvalidId through the setter.
    /// </summary>
    public void LoadFromXml(XmlNode node, string name)
    {
      XmlNode n = node[name];
      if (n == null) return;
      if(n["Channel"] != null)
        ChannelId =  n["Channel"].GetAttribute("Id");

      // The current DefaultValue is the fallback, and the loaded value passes through the MinValue
      // clamp.
      DefaultValue = XmlHelper.LoadElementDouble(n, "DefaultValue", DefaultValue);
    }

    public PrefDynamicValue Clone()
    {
      return (PrefDynamicValue) Utility.CloneHelper.Clone(this);
    }
  }

  /// <summary>
  /// PLR X axis settings for both modes at once: a time range and pause channel, and a length
  /// range, length channel and length scrolling options. Mode selects which of them counts as in
  /// use when the settings are written to XML.
  /// </summary>
  [Serializable]
  public class PrefPlrXAxis
  {
    public PlrXAxisMode Mode;
    public PrefDynamicValue TimeRange;
    public bool UsePauseChannel;
    public string PauseChannelId;
    public bool Scrolling;
    public PrefDynamicValue LengthRange;
    public string LengthUnit;
    public string LengthChannelId;
    public float DiffLengthReset;
    public PlrLengthScrollMode LengthScrollMode;
    public float LengthIncrement;
    public float LengthResolution;
    public bool ShowDate;
    public bool TwoDigitYears;
    public int LengthNrSegmentsToBuffer;

    protected string section;

    /// <summary>
    /// Defaults: time mode with a range of 40, a length range of 1000 in "m", no pause or length
    /// channel, resolution 0.1 and 50 buffered segments.
    /// </summary>
    public PrefPlrXAxis(string section)
    {
      this.section = section;
      Mode = PlrXAxisMode.Time;
      TimeRange = new PrefDynamicValue(40);
      PauseChannelId = Util.InvalidId;
      UsePauseChannel = false;
      Scrolling = true;
      LengthRange = new PrefDynamicValue(1000);
      LengthUnit = "m";
      LengthChannelId = Util.InvalidId;
      DiffLengthReset = 10;
      LengthScrollMode = PlrLengthScrollMode.Scroll;
      LengthIncrement = 10;
      LengthResolution = 0.1f;
      ShowDate = false;
      TwoDigitYears = false;
      LengthNrSegmentsToBuffer = 50;
    }

    public PrefPlrXAxis Clone()
    {
      return (PrefPlrXAxis) Utility.CloneHelper.Clone(this);
    }

    public void LoadFromRegistry()
    {
      IProfiler profiler = Util.profiler;
      Mode = (PlrXAxisMode)profiler.ReadProfileInt(section, "Mode", (int)Mode);
      // The ranges use the sub-sections "\TimeRange" and "\LengthRange". The pause and length
      // channel ids are not read from or written to the registry; only the XML methods handle
      // them.
      TimeRange.LoadFromRegistry(section + "\\TimeRange");
      // Scrolling falls back to a fixed true, while the fields that follow fall back to their
      // current values.
      Scrolling = profiler.ReadProfileBool(section, "Scrolling", true);
      UsePauseChannel = profiler.ReadProfileBool(section, "UsePauseChannel", UsePauseChannel);
      LengthRange.LoadFromRegistry(section + "\\LengthRange");
      LengthUnit = profiler.ReadProfileString(section, "LengthUnit", LengthUnit);
      // The float fields are stored as doubles and cast back. For example, 0.1f is written as
      // 0.100000001490116 and reads back as exactly 0.1f.
      DiffLengthReset = (float)profiler.ReadProfileDouble(section, "DiffLengthReset", DiffLengthReset);
      LengthScrollMode = (PlrLengthScrollMode)profiler.ReadProfileInt(section, "LengthScrollMode", (int)LengthScrollMode);
      LengthIncrement = (float)profiler.ReadProfileDouble(section, "LengthIncrement", LengthIncrement);
      LengthResolution = (float) profiler.ReadProfileDouble(section, "LengthResolution", LengthResolution);
      LengthNrSegmentsToBuffer = profiler.ReadProfileInt(section, "LengthNrSegmentsToBuffer", LengthNrSegmentsToBuffer);
      ShowDate = profiler.ReadProfileBool(section, "ShowDate", ShowDate);
      TwoDigitYears = profiler.ReadProfileBool(section, "TwoDigitYears", TwoDigitYears);
    }

    public void SaveToRegistry()
    {
      IProfiler profiler = Util.profiler;
      profiler.WriteProfileInt(section, "Mode", (int)Mode);
      TimeRange.SaveToRegistry(section + "\\TimeRange");
      profiler.WriteProfileBool(section, "Scrolling", Scrolling);
      profiler.WriteProfileBool(section, "UsePauseChannel", UsePauseChannel);
      LengthRange.SaveToRegistry(section + "\\LengthRange");
      profiler.WriteProfileString(section, "LengthUnit", LengthUnit);
      profiler.WriteProfileDouble(section, "DiffLengthReset", DiffLengthReset);
      profiler.WriteProfileInt(section, "LengthScrollMode", (int)LengthScrollMode);
      profiler.WriteProfileDouble(section, "LengthIncrement", LengthIncrement);
      profiler.WriteProfileDouble(section, "LengthResolution", LengthResolution);
      profiler.WriteProfileInt(section, "LengthNrSegmentsToBuffer", LengthNrSegmentsToBuffer);
      profiler.WriteProfileBool(section, "ShowDate", ShowDate);
      profiler.WriteProfileBool(section, "TwoDigitYears", TwoDigitYears);
    }

    /// <summary>
    /// Writes a PlrXAxisConfig element. The TimeRange channel is marked in use only in Time mode;
    /// the LengthRange and LengthChannel are marked in use only in Length mode; the pause channel
    /// follows UsePauseChannel.
    /// </summary>
    public void SaveToXml(XmlWriter xmlOut)
    {
      xmlOut.WriteStartElement("PlrXAxisConfig");
      XmlHelper.AddElement(xmlOut, "Mode", (int)Mode);
      TimeRange.SaveToXml(xmlOut, "TimeRange", Mode == PlrXAxisMode.Time);
      XmlHelper.AddElement(xmlOut, "Scrolling", Scrolling);
      Util.SaveChannel(xmlOut, "PauseChannel", PauseChannelId, UsePauseChannel);
      LengthRange.SaveToXml(xmlOut, "LengthRange", Mode == PlrXAxisMode.Length);
      Util.SaveChannel(xmlOut, "LengthChannel", LengthChannelId, Mode == PlrXAxisMode.Length);
      XmlHelper.AddElement(xmlOut, "LengthUnit", LengthUnit);
      XmlHelper.AddElement(xmlOut, "DiffLengthReset", (double)DiffLengthReset);
      XmlHelper.AddElement(xmlOut, "LengthScrollMode", (int)LengthScrollMode);
      XmlHelper.AddElement(xmlOut, "LengthIncrement", (double)LengthIncrement);
      XmlHelper.AddElement(xmlOut, "LengthResolution", (double)LengthResolution);
      XmlHelper.AddElement(xmlOut, "LengthNrSegmentsToBuffer", LengthNrSegmentsToBuffer);
      XmlHelper.AddElement(xmlOut, "ShowDate", ShowDate);
      XmlHelper.AddElement(xmlOut, "TwoDigitYears", TwoDigitYears);
      xmlOut.WriteEndElement();
    }

    /// <summary>
    /// A missing PlrXAxisConfig element leaves every field unchanged. Mode is loaded first because
    /// the length channel's in-use flag below is derived from it.
    /// </summary>
    public void LoadFromXml(XmlNode node)
    {
      XmlNode n = node["PlrXAxisConfig"];
      if (n == null) return; //not set yet
      Mode = (PlrXAxisMode)XmlHelper.LoadElementInt(n, "Mode", (int)Mode);
      TimeRange.LoadFromXml(n, "TimeRange");
      Scrolling = XmlHelper.LoadElementBool(n, "Scrolling", Scrolling);
      // The pause flag goes through the local b, which starts with the current value and is
      // written back after LoadChannel.
      bool b = UsePauseChannel;
      Util.LoadChannel(n, "PauseChannel", ref PauseChannelId, ref b);
      UsePauseChannel = b;
      LengthRange.LoadFromXml(n, "LengthRange");
      // b is reset from Mode before loading the length channel, and what LoadChannel leaves in b
      // is not stored, so the length channel's in-use state stays tied to Mode.
      b = Mode == PlrXAxisMode.Length;
      Util.LoadChannel(n, "LengthChannel", ref LengthChannelId, ref b);
      LengthUnit = XmlHelper.LoadElementString(n, "LengthUnit", LengthUnit);
      DiffLengthReset = (float)XmlHelper.LoadElementDouble(n, "DiffLengthReset", DiffLengthReset);
      LengthScrollMode = (PlrLengthScrollMode)XmlHelper.LoadElementInt(n, "LengthScrollMode", (int)LengthScrollMode);
      LengthIncrement = (float)XmlHelper.LoadElementDouble(n, "LengthIncrement", LengthIncrement);
      LengthResolution = (float) XmlHelper.LoadElementDouble(n, "LengthResolution", LengthResolution);
      LengthNrSegmentsToBuffer = XmlHelper.LoadElementInt(n, "LengthNrSegmentsToBuffer", LengthNrSegmentsToBuffer);
      ShowDate = XmlHelper.LoadElementBool(n, "ShowDate", ShowDate);
      TwoDigitYears = XmlHelper.LoadElementBool(n, "TwoDigitYears", TwoDigitYears);
    }
  }

  // Used to store print configurations
  public class PrefPrint : PrintColorSettings
  {
    protected string section;

    /// <summary>
    /// The colors are loaded from the registry during construction, so the five-entry list that
    /// LoadFromXml indexes exists once the object is built.
    /// </summary>
    public PrefPrint(string section)
    {
      this.section = section;
      LoadFromRegistry();
    }

    /// <summary>
    /// Indexes 0 to 4 follow the order in which LoadFromRegistry adds the colors: background,
    /// chart, grid lines, minor grid lines, axis.
    /// </summary>
    public Color BackColor { get { return printColors[0].Color; } }
    public Color ChartColor { get { return printColors[1].Color; } }
    public Color GridLinesColor { get { return printColors[2].Color; } }
    public Color MinorGridLinesColor { get { return printColors[3].Color; } }
    public Color AxisColor { get { return printColors[4].Color; } }
    /// <summary>
    /// Print settings from this class always report transparency support.
    /// </summary>
    public override bool SupportTransparency { get { return true;} }

    public void LoadFromRegistry()
    {
      // Marks the colors as defaults and rebuilds the list from scratch, which replaces any colors
      // loaded from XML. The fallbacks are White, White, LightGray, LightGray and Black;
      // AllowTransparent falls back to its current value.
      defaults = true;
      printColors = new List<PrintColor>(5);
      IProfiler profiler = Util.profiler;
      printColors.Add(new PrintColor(Properties.Resources.Background, ColorPurpose.Background, profiler.ReadProfileColor(section, "Background", Color.White)));
      printColors.Add(new PrintColor(Properties.Resources.Chart, ColorPurpose.Fill, profiler.ReadProfileColor(section, "Chart", Color.White)));
      printColors.Add(new PrintColor(Properties.Resources.GridLines, ColorPurpose.Grid, profiler.ReadProfileColor(section, "GridLines", Color.LightGray)));
      printColors.Add(new PrintColor(Properties.Resources.MinorGridLines, ColorPurpose.Grid, profiler.ReadProfileColor(section, "MinorGridLines", Color.LightGray)));
      printColors.Add(new PrintColor(Properties.Resources.Axis, ColorPurpose.Axis, profiler.ReadProfileColor(section, "Axis", Color.Black)));
      AllowTransparent = profiler.ReadProfileBool(section, "AllowTransparent", AllowTransparent );
    }

    public void LoadFromXml(XmlNode xmlIn)
    {
      // The defaults flag is cleared before the Printing element is checked, so it ends up false
      // even when the element is missing.
      defaults = false;
      XmlNode n = xmlIn["Printing"];
      if (n == null) return; //not set yet
      // Colors are updated in place in the existing five-entry list. Missing elements fall back to
      // the built-in colors, not to the current ones.
      printColors[0].Color = XmlHelper.LoadElementColor(n, "Background", Color.White);
      printColors[1].Color = XmlHelper.LoadElementColor(n, "Chart", Color.White);
      printColors[2].Color =  XmlHelper.LoadElementColor(n, "GridLines", Color.LightGray);
      printColors[3].Color =  XmlHelper.LoadElementColor(n, "MinorGridLines", Color.LightGray);
      printColors[4].Color =  XmlHelper.LoadElementColor(n, "Axis", Color.Black);
      AllowTransparent = XmlHelper.LoadElementBool(n, "AllowTransparent",AllowTransparent);
    }

    /// <summary>
    /// Writes the five colors through the named getters under the same keys that LoadFromRegistry
    /// reads.
    /// </summary>
    public override void SaveToRegistry()
    {
      IProfiler profiler = Util.profiler;
      profiler.WriteProfileColor(section, "Background", BackColor);
      profiler.WriteProfileColor(section, "Chart", ChartColor);
      profiler.WriteProfileColor(section, "GridLines", GridLinesColor);
      profiler.WriteProfileColor(section, "MinorGridLines", MinorGridLinesColor);
      profiler.WriteProfileColor(section, "Axis", AxisColor);
      profiler.WriteProfileBool(section, "AllowTransparent", AllowTransparent );
    }

    public void SaveToXml(XmlWriter xmlOut)
    {
      // Writes the same element names that LoadFromXml reads inside Printing.
      xmlOut.WriteStartElement("Printing");
      XmlHelper.AddElement(xmlOut, "Background", BackColor);
      XmlHelper.AddElement(xmlOut, "Chart", ChartColor);
      XmlHelper.AddElement(xmlOut, "GridLines", GridLinesColor);
      XmlHelper.AddElement(xmlOut, "MinorGridLines", MinorGridLinesColor);
      XmlHelper.AddElement(xmlOut, "Axis", AxisColor);
      XmlHelper.AddElement(xmlOut, "AllowTransparent", AllowTransparent);
      xmlOut.WriteEndElement();
    }

    /// <summary>
    /// Copy constructor used by Clone. It creates new PrintColor entries, so color changes on a
    /// copy leave the original untouched, and unlike the public constructor it does not read the
    /// registry.
    /// </summary>
    protected PrefPrint(PrefPrint org)
    {
      section = org.section;
      printColors = new List<PrintColor>(org.printColors.Count);
      foreach (var printColor in org.printColors)
        printColors.Add(new PrintColor(printColor.Description, printColor.Purpose, printColor.Color));
      AllowTransparent = org.AllowTransparent;
    }
    /// <summary>
    /// Copies through the copy constructor instead of CloneHelper; this class has no Serializable
    /// attribute.
    /// </summary>
    public PrefPrint Clone()
    {
      return new PrefPrint(this);
    }
  }
}
