/*
 * Holds the axis display settings for an FFT view. Unit visibility and scale type persist through
 * the Profiler registry section, while XML round-trips the full set, including the manual limits
 * and the sync flag. Construction always reads the registry first, so LoadFromXml and the clone
 * start from those values and then override them. Manual limits are written only as extended
 * elements, but reading also accepts plain manualMin/manualMax doubles.
 */
using System.Collections.Generic;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
  public class AbSettings : MainRegistrySettings
  {
    const string section = "BaseAxes";

    public bool showUnits;
    public ScaleType scaleType;
    public bool SyncScale;
    public bool manualScale;
    public DynValueSettings manualMin;
    public DynValueSettings manualMax;
    public List<AxisBaseSettings> axisSettingsList;

    public AbSettings(FFTView.ViewMode mode)
      : base(mode)
    {
      // Only showUnits and scaleType come from the stored profile; the manual range always starts
      // at 0 to 500 and sync is off.
      LoadFromRegistry();
      SyncScale = false;
      manualScale = false;
      manualMin = new DynValueSettings(0d);
      manualMax = new DynValueSettings(500d);
      axisSettingsList = new List<AxisBaseSettings>();
    }

    private void LoadFromRegistry()
    {
      showUnits = Profiler.ReadProfileBool(section, "showUnits", false);
      scaleType = (ScaleType)Profiler.ReadProfileInt(section, "scaleType", (int)ScaleType.Normal);
    }

    public void SaveToRegistry()
    {
      Profiler.WriteProfileBool(section, "showUnits", showUnits);
      Profiler.WriteProfileInt(section, "scaleType", (int)scaleType);
    }

    public static AbSettings LoadFromXml(FFTView.ViewMode mode, XmlNode node)
    {
      AbSettings settings = new AbSettings(mode);
      // Rebinds node to its Settings child; when that child is absent, the registry-based defaults
      // are returned unchanged.
      node = node["Settings"];
      if (node != null)
      {
        settings.showUnits = XmlHelper.LoadElementBool(node, "showUnits", settings.showUnits);
        settings.scaleType = (ScaleType)XmlHelper.LoadElementInt(node, "scaleType", (int)settings.scaleType);
        settings.manualScale = XmlHelper.LoadElementBool(node, "manualScale", settings.manualScale);
        settings.SyncScale = XmlHelper.LoadElementBool(node, "syncScale", false);
        double min = XmlHelper.LoadElementDouble(node, "manualMin", double.NaN);
        double max = XmlHelper.LoadElementDouble(node, "manualMax", double.NaN);
        // Plain doubles are applied only when both are present; if either falls back to NaN, both
        // limits are read from the extended elements instead.
        if (double.IsNaN(min) || double.IsNaN(max))
        {
          // load extended settings for manual scale.
          settings.manualMin.LoadFromXml(node["manualMinExtended"]);
          settings.manualMax.LoadFromXml(node["manualMaxExtended"]);
        }
        else
        {
          settings.manualMin.SetStatic(min);
          settings.manualMax.SetStatic(max);
        }
      }
      return settings;
    }

    public void SaveToXml(XmlWriter xmlOut)
    {
      xmlOut.WriteStartElement("Settings");
      XmlHelper.AddElement(xmlOut, "showUnits", showUnits);
      XmlHelper.AddElement(xmlOut, "scaleType", (int)scaleType);
      XmlHelper.AddElement(xmlOut, "manualScale", manualScale);
      xmlOut.WriteStartElement("manualMinExtended");
      manualMin.SaveToXml(xmlOut);
      xmlOut.WriteEndElement();
      xmlOut.WriteStartElement("manualMaxExtended");
      manualMax.SaveToXml(xmlOut);
      xmlOut.WriteEndElement();
      XmlHelper.AddElement(xmlOut, "syncScale", SyncScale);
      xmlOut.WriteEndElement();
    }

    public AbSettings CloneWithoutAxesSettings()
    {
      // The constructor rereads the registry, then the initializer overwrites those fields;
      // axisSettingsList stays a fresh empty list rather than receiving this instance's entries.
      AbSettings settings = new AbSettings(Mode)
      {
        showUnits = this.showUnits,
        scaleType = this.scaleType,
        manualScale = this.manualScale,
        manualMin = this.manualMin.Clone(),
        manualMax = this.manualMax.Clone(),
        SyncScale = this.SyncScale
      };
      return settings;

    }
  }
}
