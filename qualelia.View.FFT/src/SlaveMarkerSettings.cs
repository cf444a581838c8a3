/*
 * Holds inspect-marker settings: global display flags plus parallel per-marker lists (Ids, freq,
 * harmonicBelow, harmonicAbove, sidebandCount, sidebandOffset, MarkerHarmonicsModeList, Colors,
 * Names, Collapsed, InspectraModuleNumbers), where index i in every list describes the same
 * marker. An instance is filled from XML by LoadFromXmlHelp, from a MarkerSettings plus
 * caller-supplied lists by RetrieveSpectrumSlaveMarkerSettingsHelp, or copied by Clone. SaveToXml
 * writes everything inside a "Markers" element, which is the child the loader looks for, so the
 * two must stay in step. Subclasses override SaveToXmlHelp and Clone and hide LoadFromXml with
 * "new" so each returns its own type.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System;
using qualelia.View.Utility;

namespace qualelia.View.FFT {
  /// <summary>
  /// settings for inspect markers
  /// this settings can also be used to direct another FreqMarkerEditor.
  /// </summary>
  public class SlaveMarkerSettings {

    /// <summary>
    /// denotes if the inspect markers are painted in the framework
    /// </summary>
    public bool Enabled; // = false;

    #region markerstack
    /// <summary>
    /// Filled in RetrieveSpectrumSlaveMarkerSettingsHelp from MarkerSettings.EnableCollapsedMarkers
    /// and EnableFactoredLabelingForHarmonics; the second one's source name differs.
    /// </summary>
    public bool EnableCollapsedMarkers; // = false;
    public bool EnableFactoredLabeling; // = false;
    #endregion


    /// <summary>
    /// if the inspect markers should show the sideband numbers in their labels.
    /// </summary>
    public bool ShowSidebandLabels; // = false

    /// <summary>
    /// if the inspect markers should show the harmonic numbers (E.g., 1*freq) in their labels.
    /// </summary>
    public bool ShowHarmonicLabels;

    /// <summary>
    /// if the interactive marker should show its text and label
    /// </summary>
    public bool ShowMarkerLabel;

    /// <summary>
    /// if the value comes first in the marker label
    /// </summary>
    public bool ShowXValueInMarkerLabel; // = true;

    /// <summary>
    /// if the factor comes first in -each- marker label
    /// </summary>
    public bool ShowFactorInMarkerLabel;


    /// <summary>
    /// Each of these flags is saved under an XML element of exactly the same name and copied
    /// one-to-one from the MarkerSettings field of the same name, so renaming one means touching
    /// the save, load, clone and retrieve code.
    /// </summary>
    public bool ShowHarmonicLabelsInteractive;
    public bool ShowHarmonicsInteractive;
    public bool ShowSidebandsInteractive; // = false;
    public bool ShowMarkerLabelInteractive;

    public bool ShowHarmonicLabelsTracking;
    public bool ShowHarmonicsTracking; // = false;
    public bool ShowHarmonicLabelsFundamentalTracking;
    public bool ShowHarmonicsFundamentalTracking;
    public bool ShowMarkerLabelTracking;


    /// <summary>
    /// Dash styles are saved as their integer enum values, so the XML holds numbers rather than
    /// names.
    /// </summary>
    public bool BoldFundamental;
    public bool BoldHarmonics;
    public bool BoldSidebands;
    public DashStyle DashStyleFundamental;
    public DashStyle DashStyleHarmonics;
    public DashStyle DashStyleSidebands;

    #region per marker
    /// <summary>
    /// list of ids of all markers
    /// </summary>
    public List<Guid> Ids;

    /// <summary>
    /// freq position of the inspect marker
    /// </summary>
    public List<double> freq;

    /// <summary>
    /// the frequency of the secondary tuning mark relative to its corresponding inspect marker
    /// </summary>
    public List<double> sidebandOffset;

    /// <summary>
    /// the "offset" of the inspect marker, i.e., how many harmonics to paint above and below the fundamental inspect marker
    /// </summary>
    public List<int> harmonicBelow, harmonicAbove;

    /// <summary>
    /// the number of sidebands of each marker
    /// </summary>
    public List<int> sidebandCount;
    /// <summary>
    /// One mode per marker, persisted as an int and cast back on load.
    /// </summary>
    public List<MarkerHarmonicsMode> MarkerHarmonicsModeList;

    /// <summary>
    /// if the first fundamental marker is movable
    /// </summary>
    public bool FirstIsInteractive; // = false;

    /// <summary>
    /// if the seconds fundamental marker is movable
    /// </summary>
    public bool SecondIsInteractive; // = false;

    /// <summary>
    /// colors of the inspect markers
    /// </summary>
    public List<Color> Colors;
    /// <summary>
    /// Parallel to Ids like the lists above; a marker loaded from XML without a module number gets
    /// -1 here.
    /// </summary>
    public List<string> Names;
    public List<bool> Collapsed;
    public List<int> InspectraModuleNumbers; // useful only for the phase diagram
    #endregion

    /// <summary>
    /// Creates every list empty so no list is ever null on a fresh instance; bool fields not set
    /// below stay false.
    /// </summary>
    public SlaveMarkerSettings() {
      freq = new List<double>();
      sidebandOffset = new List<double>();
      harmonicBelow = new List<int>();
      harmonicAbove = new List<int>();
      sidebandCount = new List<int>();
      Ids = new List<Guid>();
      MarkerHarmonicsModeList = new List<MarkerHarmonicsMode>();
      Colors = new List<Color>();
      Names = new List<string>();
      Collapsed = new List<bool>();
      InspectraModuleNumbers = new List<int>();

      // defaults
      DashStyleFundamental = DashStyle.Solid;
      // These defaults only survive on instances that are never loaded from XML, because
      // LoadFromXmlHelp falls back to its own integers (0, 1, 0) for missing dash-style elements.
      DashStyleHarmonics = DashStyle.Dash;
      DashStyleSidebands = DashStyle.Dot;
      // The loader passes the current value as its fallback for this flag, so this true default
      // survives a missing element.
      ShowXValueInMarkerLabel = true;
    }

    #region XML
    /// <summary>
    /// Takes the instance to fill so subclasses can load into their own type. node must be the
    /// parent of a "Markers" element. Fields whose fallback is the existing value of s keep their
    /// constructor (or earlier) value when their element is absent; the others reset to false or a
    /// fixed integer.
    /// </summary>
    public static void LoadFromXmlHelp(SlaveMarkerSettings s, XmlNode node) {
      // top markers node
      node = node["Markers"]; 

      // When there is no "Markers" child, node is null from here on; the per-marker loop below is
      // skipped by its null check.
      s.Enabled = XmlHelper.LoadElementBool(node, "enabled", s.Enabled);
      s.FirstIsInteractive = XmlHelper.LoadElementBool(node, "firstMovable", false);
      s.SecondIsInteractive = XmlHelper.LoadElementBool(node, "secondMovable", false);
      s.EnableCollapsedMarkers = XmlHelper.LoadElementBool(node, "enableCollapsedMarkers", false);
      s.EnableFactoredLabeling = XmlHelper.LoadElementBool(node, "enableFactoredLabeling", false);
      s.ShowSidebandLabels = XmlHelper.LoadElementBool(node, "ShowSidebandLabels", false);
      s.ShowHarmonicLabelsInteractive = XmlHelper.LoadElementBool(node, "ShowHarmonicLabelsInteractive", s.ShowHarmonicLabelsInteractive);
      s.ShowHarmonicsInteractive = XmlHelper.LoadElementBool(node, "ShowHarmonicsInteractive", s.ShowHarmonicsInteractive);
      s.ShowSidebandsInteractive = XmlHelper.LoadElementBool(node, "ShowSidebandsInteractive", s.ShowSidebandsInteractive);
      s.ShowMarkerLabelInteractive = XmlHelper.LoadElementBool(node, "ShowMarkerLabelInteractive", s.ShowMarkerLabelInteractive);
      s.ShowHarmonicLabelsTracking = XmlHelper.LoadElementBool(node, "ShowHarmonicLabelsTracking", s.ShowHarmonicLabelsTracking);
      s.ShowHarmonicsTracking = XmlHelper.LoadElementBool(node, "ShowHarmonicsTracking", s.ShowHarmonicsTracking);
      s.ShowHarmonicLabelsFundamentalTracking = XmlHelper.LoadElementBool(node, "ShowHarmonicLabelsFundamentalTracking", s.ShowHarmonicLabelsFundamentalTracking);
      s.ShowHarmonicsFundamentalTracking = XmlHelper.LoadElementBool(node, "ShowHarmonicsFundamentalTracking", s.ShowHarmonicsFundamentalTracking);
      s.ShowMarkerLabelTracking = XmlHelper.LoadElementBool(node, "ShowMarkerLabelTracking", s.ShowMarkerLabelTracking);
      s.ShowMarkerLabel = XmlHelper.LoadElementBool(node, "ShowMarkerLabel", s.ShowMarkerLabel);
      s.ShowHarmonicLabels = XmlHelper.LoadElementBool(node, "showBaseLabels", s.ShowHarmonicLabels);
      s.ShowXValueInMarkerLabel = XmlHelper.LoadElementBool(node, "ShowXValueInMarkerLabel", s.ShowXValueInMarkerLabel);
      s.ShowFactorInMarkerLabel = XmlHelper.LoadElementBool(node, "ShowFactorInMarkerLabel", s.ShowFactorInMarkerLabel);
      s.BoldFundamental = XmlHelper.LoadElementBool(node, "BoldFundamental", false);
      s.BoldHarmonics = XmlHelper.LoadElementBool(node, "BoldHarmonics", false);
      s.BoldSidebands = XmlHelper.LoadElementBool(node, "BoldSidebands", false);
      // DashStyle.Solid is 0 and DashStyle.Dash is 1, so a missing element yields Solid, Dash and
      // Solid respectively.
      s.DashStyleFundamental = (DashStyle)XmlHelper.LoadElementInt(node, "DashStyleFundamental", 0);
      s.DashStyleHarmonics = (DashStyle)XmlHelper.LoadElementInt(node, "DashStyleHarmonics", 1);
      s.DashStyleSidebands = (DashStyle)XmlHelper.LoadElementInt(node, "DashStyleSidebands", 0);

      // Reloading into an existing instance replaces, rather than appends to, the markers held in
      // these lists.
      s.freq.Clear();
      s.harmonicAbove.Clear();
      s.harmonicBelow.Clear();
      s.sidebandCount.Clear();
      s.sidebandOffset.Clear();
      s.MarkerHarmonicsModeList.Clear();
      s.Names.Clear();
      s.Ids.Clear();
      s.Collapsed.Clear();
      s.InspectraModuleNumbers.Clear();

      if (node != null) {
        // Only direct children named "SomeMarker" are read, matching the element name
        // SaveToXmlHelp writes per marker.
        XmlNodeList nodeList = node.SelectNodes("child::SomeMarker");
        foreach (XmlNode n in nodeList) {
          Guid tempGuid;
          // A marker whose id element is missing or not a parseable Guid is skipped as a whole, so
          // no list gets an entry for it; for example three SomeMarker nodes with one bad id give
          // lists of length two.
          if( Guid.TryParse(XmlHelper.LoadElementString(n, "id", string.Empty), out tempGuid) ) {
            s.Ids.Add(tempGuid);
            // Missing per-marker elements fall back to 0 for numbers, black for color, an empty
            // name, not collapsed, and module number -1.
            s.freq.Add(XmlHelper.LoadElementDouble(n, "freq", 0));
            s.harmonicBelow.Add(XmlHelper.LoadElementInt(n, "harmonicBelow", 0));
            s.harmonicAbove.Add(XmlHelper.LoadElementInt(n, "harmonicAbove", 0));
            s.sidebandCount.Add(XmlHelper.LoadElementInt(n, "sidebandCount", 0));
            s.Colors.Add(XmlHelper.LoadElementColor(n, "color", Color.Black));
            s.sidebandOffset.Add(XmlHelper.LoadElementDouble(n, "sidebandOffset", 0));
            s.MarkerHarmonicsModeList.Add((MarkerHarmonicsMode)XmlHelper.LoadElementInt(n, "markerHarmonicsMode", 0));
            s.Names.Add(XmlHelper.LoadElementString(n, "name", string.Empty));
            s.Collapsed.Add(XmlHelper.LoadElementBool(n, "collapsed", false));
            s.InspectraModuleNumbers.Add(XmlHelper.LoadElementInt(n, "inspectraModuleNumber", -1));
          }
        }
      }

    }

    /// <summary>
    /// Fresh instance, so constructor defaults apply wherever the loader's fallback is the current
    /// value.
    /// </summary>
    public static SlaveMarkerSettings LoadFromXml(XmlNode node) {
      SlaveMarkerSettings s = new SlaveMarkerSettings();
      LoadFromXmlHelp(s, node);
      return s;
    }

    /// <summary>
    /// Adds inspect marker information to the XML writer that is given
    /// </summary>
    /// <param name="xmlOut">XML writer to store settings in</param>
    public void SaveToXml(XmlWriter xmlOut) {
      // This wrapper name must match the node["Markers"] lookup in LoadFromXmlHelp, or a saved
      // file reloads with no markers.
      xmlOut.WriteStartElement("Markers");
      SaveToXmlHelp(xmlOut);
      xmlOut.WriteEndElement();
    }

    /// <summary>
    /// Virtual so a subclass can append its own elements; since SaveToXml calls it between the
    /// start and end of "Markers", those elements land inside the same wrapper. Writes the global
    /// flags first, then one "SomeMarker" element per entry.
    /// </summary>
    public virtual void SaveToXmlHelp(XmlWriter xmlOut) {
      // save all general stuff at the start
      XmlHelper.AddElement(xmlOut, "enabled", Enabled);
      XmlHelper.AddElement(xmlOut, "firstMovable", FirstIsInteractive);
      XmlHelper.AddElement(xmlOut, "secondMovable", SecondIsInteractive);
      XmlHelper.AddElement(xmlOut, "enableCollapsedMarkers", EnableCollapsedMarkers);
      XmlHelper.AddElement(xmlOut, "enableFactoredLabeling", EnableFactoredLabeling);
      XmlHelper.AddElement(xmlOut, "ShowSidebandLabels", ShowSidebandLabels);
      XmlHelper.AddElement(xmlOut, "ShowHarmonicLabelsInteractive", ShowHarmonicLabelsInteractive);
      XmlHelper.AddElement(xmlOut, "ShowHarmonicsInteractive", ShowHarmonicsInteractive);
      XmlHelper.AddElement(xmlOut, "ShowSidebandsInteractive", ShowSidebandsInteractive);
      XmlHelper.AddElement(xmlOut, "ShowMarkerLabelInteractive", ShowMarkerLabelInteractive);
      XmlHelper.AddElement(xmlOut, "ShowHarmonicLabelsTracking", ShowHarmonicLabelsTracking);
      XmlHelper.AddElement(xmlOut, "ShowHarmonicsTracking", ShowHarmonicsTracking);
      XmlHelper.AddElement(xmlOut, "ShowHarmonicLabelsFundamentalTracking", ShowHarmonicLabelsFundamentalTracking);
      XmlHelper.AddElement(xmlOut, "ShowHarmonicsFundamentalTracking", ShowHarmonicsFundamentalTracking);
      XmlHelper.AddElement(xmlOut, "ShowMarkerLabelTracking", ShowMarkerLabelTracking);
      XmlHelper.AddElement(xmlOut, "showBaseLabels", ShowHarmonicLabels);
      XmlHelper.AddElement(xmlOut, "ShowMarkerLabel", ShowMarkerLabel);
      XmlHelper.AddElement(xmlOut, "ShowXValueInMarkerLabel", ShowXValueInMarkerLabel);
      XmlHelper.AddElement(xmlOut, "ShowFactorInMarkerLabel", ShowFactorInMarkerLabel);
      XmlHelper.AddElement(xmlOut, "BoldFundamental", BoldFundamental);
      XmlHelper.AddElement(xmlOut, "BoldHarmonics", BoldHarmonics);
      XmlHelper.AddElement(xmlOut, "BoldSidebands", BoldSidebands);
      XmlHelper.AddElement(xmlOut, "DashStyleFundamental", (int)DashStyleFundamental);
      XmlHelper.AddElement(xmlOut, "DashStyleHarmonics", (int)DashStyleHarmonics);
      XmlHelper.AddElement(xmlOut, "DashStyleSidebands", (int)DashStyleSidebands);

      // save all markers
      for (int i = 0; i < freq.Count; i++) {
        // The loop bound is freq.Count and every other list is read at the same index, so each
        // must hold at least as many entries as freq.
        xmlOut.WriteStartElement("SomeMarker");
        
        // save generic stuff
        XmlHelper.AddElement(xmlOut, "freq", freq[i]);
        XmlHelper.AddElement(xmlOut, "harmonicBelow", harmonicBelow[i]);
        XmlHelper.AddElement(xmlOut, "harmonicAbove", harmonicAbove[i]);
        XmlHelper.AddElement(xmlOut, "sidebandCount", sidebandCount[i]);
        XmlHelper.AddElement(xmlOut, "sidebandOffset", sidebandOffset[i]);
        XmlHelper.AddElement(xmlOut, "markerHarmonicsMode", (int)MarkerHarmonicsModeList[i]);
        // Written in the Guid string form that Guid.TryParse accepts when loading.
        XmlHelper.AddElement(xmlOut, "id", Ids[i].ToString());
        XmlHelper.AddElement(xmlOut, "color", Colors[i]);
        XmlHelper.AddElement(xmlOut, "name", Names[i]);
        XmlHelper.AddElement(xmlOut, "collapsed", Collapsed[i]);
        XmlHelper.AddElement(xmlOut, "inspectraModuleNumber", InspectraModuleNumbers[i]);
        
        xmlOut.WriteEndElement();
      }
    }
    #endregion

    /// <summary>
    /// Protected and target-taking so each Clone override can pass its own derived instance. Scalar
    /// flags are assigned directly, and each list is rebuilt as a new List, so adding or removing
    /// markers on the copy leaves the original's lists untouched.
    /// </summary>
    protected void CloneHelp(SlaveMarkerSettings s) {
      s.Enabled = Enabled;
      s.FirstIsInteractive = FirstIsInteractive;
      s.SecondIsInteractive = SecondIsInteractive;
      s.EnableCollapsedMarkers = EnableCollapsedMarkers;
      s.EnableFactoredLabeling = EnableFactoredLabeling;
      s.ShowSidebandLabels = ShowSidebandLabels;

      // copy markers
      s.Ids = new List<Guid>(Ids);
      s.freq = new List<double>(freq);
      s.harmonicBelow = new List<int>(harmonicBelow);
      s.harmonicAbove = new List<int>(harmonicAbove);
      s.sidebandCount = new List<int>(sidebandCount);
      s.sidebandOffset = new List<double>(sidebandOffset);
      s.MarkerHarmonicsModeList = new List<MarkerHarmonicsMode>(MarkerHarmonicsModeList);
      s.Colors = new List<Color>(Colors);
      s.Names = new List<string>(Names);
      s.Collapsed = new List<bool>(Collapsed);
      s.InspectraModuleNumbers = new List<int>(InspectraModuleNumbers);

      s.ShowHarmonicLabelsInteractive = ShowHarmonicLabelsInteractive;
      s.ShowHarmonicsInteractive = ShowHarmonicsInteractive;
      s.ShowSidebandsInteractive = ShowSidebandsInteractive;
      s.ShowMarkerLabelInteractive = ShowMarkerLabelInteractive;
      s.ShowHarmonicLabelsTracking = ShowHarmonicLabelsTracking;
      s.ShowHarmonicsTracking = ShowHarmonicsTracking;
      s.ShowHarmonicLabelsFundamentalTracking = ShowHarmonicLabelsFundamentalTracking;
      s.ShowHarmonicsFundamentalTracking = ShowHarmonicsFundamentalTracking;
      s.ShowMarkerLabelTracking = ShowMarkerLabelTracking;
      s.ShowMarkerLabel = ShowMarkerLabel;
      s.ShowHarmonicLabels = ShowHarmonicLabels;
      s.ShowXValueInMarkerLabel = ShowXValueInMarkerLabel;
      s.ShowFactorInMarkerLabel = ShowFactorInMarkerLabel;
      s.BoldFundamental = BoldFundamental;
      s.BoldHarmonics = BoldHarmonics;
      s.BoldSidebands = BoldSidebands;
      s.DashStyleFundamental = DashStyleFundamental;
      s.DashStyleHarmonics = DashStyleHarmonics;
      s.DashStyleSidebands = DashStyleSidebands;
    }

    /// <summary>
    /// Subclasses override this to construct their own type before calling CloneHelp.
    /// </summary>
    public virtual SlaveMarkerSettings Clone() {
      SlaveMarkerSettings s = new SlaveMarkerSettings();
      CloneHelp(s);
      return s;
    }

    /// <summary>
    /// Retrieve inspect marker settings from a mainmarker editor
    /// </summary>
    /// <param name="ms">abstract settings</param>
    protected static void RetrieveSpectrumSlaveMarkerSettingsHelp(SlaveMarkerSettings s, MarkerSettings ms,
      List<Guid> ids, List<double> tickFreqs, List<double> sidebandOffsets, List<Color> colors, List<string> names, List<bool> collapsed, List<int> moduleNumbers) {
      // Builds the settings from the marker editor's MarkerSettings plus caller lists indexed
      // alongside ids. Enabled just reflects whether any ids were given; with an empty ids list
      // all marker lists end empty and FirstIsInteractive is false.
      s.Enabled = ids.Count > 0;

      s.EnableCollapsedMarkers = ms.EnableCollapsedMarkers;
      s.EnableFactoredLabeling = ms.EnableFactoredLabelingForHarmonics;

      s.ShowSidebandLabels = ms.ShowSidebandLabels;
      s.ShowHarmonicLabelsInteractive = ms.ShowHarmonicLabelsInteractive;
      s.ShowHarmonicsInteractive = ms.ShowHarmonicsInteractive;
      s.ShowSidebandsInteractive = ms.ShowSidebandsInteractive;
      s.ShowMarkerLabelInteractive = ms.ShowMarkerLabelInteractive;
      s.ShowHarmonicLabelsTracking = ms.ShowHarmonicLabelsTracking;
      s.ShowHarmonicsTracking = ms.ShowHarmonicsTracking;
      s.ShowHarmonicLabelsFundamentalTracking = ms.ShowHarmonicLabelsFundamentalTracking;
      s.ShowHarmonicsFundamentalTracking = ms.ShowHarmonicsFundamentalTracking;
      s.ShowMarkerLabelTracking = ms.ShowMarkerLabelTracking;
      s.ShowMarkerLabel = ms.ShowMarkerLabel;
      s.ShowHarmonicLabels = ms.ShowHarmonicLabels;
      s.ShowXValueInMarkerLabel = ms.ShowXValueInMarkerLabel;
      s.ShowFactorInMarkerLabel = ms.ShowFactorInMarkerLabel;
      s.BoldFundamental = ms.BoldFundamental;
      s.BoldHarmonics = ms.BoldHarmonics;
      s.BoldSidebands = ms.BoldSidebands;
      s.DashStyleFundamental = ms.DashStyleFundamental;
      s.DashStyleHarmonics = ms.DashStyleHarmonics;
      s.DashStyleSidebands = ms.DashStyleSidebands;


      // Unlike the XML loader, this also clears Colors, so every list restarts empty.
      s.freq.Clear();
      s.Ids.Clear();
      s.harmonicBelow.Clear();
      s.harmonicAbove.Clear();
      s.sidebandCount.Clear();
      s.sidebandOffset.Clear();
      s.MarkerHarmonicsModeList.Clear();
      s.Colors.Clear();
      s.Names.Clear();
      s.Collapsed.Clear();
      s.InspectraModuleNumbers.Clear();
      
      // ids drives the count; tickFreqs, sidebandOffsets, colors, names, collapsed and
      // moduleNumbers are read at the same index and must be at least this long.
      int numberOfMarkers = ids.Count;

      for (int i = 0; i < numberOfMarkers; i++) {
        Guid id = ids[i];
        // Harmonic range, sideband count and mode come from the stored definition, while
        // frequency, offset, color, name, collapsed state and module number come from the caller
        // lists for the same index.
        MarkerDefinition markerDef = ms.GetMarkerDefinitionWithId(id);

        s.Ids.Add(markerDef.Id);
        s.freq.Add(tickFreqs[i]);
        s.harmonicBelow.Add(markerDef.HarmonicBelow);
        s.harmonicAbove.Add(markerDef.HarmonicAbove);
        s.sidebandCount.Add(markerDef.SidebandCount);
        s.MarkerHarmonicsModeList.Add(markerDef.Mode);
        s.sidebandOffset.Add(sidebandOffsets[i]);
        s.Colors.Add(colors[i]);
        s.Names.Add(names[i]);
        s.Collapsed.Add(collapsed[i]);
        s.InspectraModuleNumbers.Add(moduleNumbers[i]);
      }

      // True only when the first listed marker is the interactive one; the Count check avoids
      // indexing an empty list. SecondIsInteractive is not set here.
      s.FirstIsInteractive = s.Ids.Count > 0 && ms.InteractiveMarkerDefinition.Id == s.Ids[0];
    }

    /// <summary>
    /// Fresh-instance wrapper around the helper, which subclasses can reuse on their own types.
    /// </summary>
    public static SlaveMarkerSettings RetrieveSpectrumSlaveMarkerSettings(MarkerSettings ms, List<Guid> ids, List<double> tickFreqs, List<double> sidebandOffsets, List<Color> colors, List<string> names, List<bool> collapsed, List<int> moduleNumbers) {
      SlaveMarkerSettings s = new SlaveMarkerSettings();
      RetrieveSpectrumSlaveMarkerSettingsHelp(s, ms, ids, tickFreqs, sidebandOffsets, colors, names, collapsed, moduleNumbers);
      return s;
    }

    /// <summary>
    /// Change the position of an existing inspect marker
    /// </summary>
    /// <param name="markerId">Marker to be edited</param>
    /// <param name="tickValue">New tick value</param>
    public void ChangeTickValue(Guid markerId, double tickValue) {
      // Scans all entries and updates every index whose id matches; an unknown id changes nothing.
      for (int i = 0; i < Ids.Count; i++) {
        if (Ids[i] == markerId) {
          freq[i] = tickValue;
        }
      }
    }


    /// <summary>
    /// Change the sideband offset value
    /// </summary>
    /// <param name="markerId">Marker to be edited</param>
    /// <param name="sidebandOffsetValue">The new value</param>
    public void ChangeSidebandOffsetValue(Guid markerId, double sidebandOffsetValue) {
      // Same lookup as ChangeTickValue: every matching index is updated, an unknown id is ignored.
      for (int i = 0; i < Ids.Count; i++) {
        if (Ids[i] == markerId) {
          sidebandOffset[i] = sidebandOffsetValue;
        }
      }
    }

    public void RemoveMarkerWithId(Guid markerId) {
      // IndexOf returns the first match only, so with duplicate ids one call removes one marker.
      int iter = Ids.IndexOf(markerId);

      if (iter < 0) {// this marker is not here
        return;
      }

      // Removing the same index from every list keeps the lists aligned, so index i still names
      // one marker afterwards.
      Ids.RemoveAt(iter);
      freq.RemoveAt(iter);
      harmonicBelow.RemoveAt(iter);
      harmonicAbove.RemoveAt(iter);
      sidebandCount.RemoveAt(iter);
      MarkerHarmonicsModeList.RemoveAt(iter);
      sidebandOffset.RemoveAt(iter);
      Colors.RemoveAt(iter);
      Names.RemoveAt(iter);
      // These two lists are checked against their length first, so a shorter Collapsed or module
      // list does not make RemoveAt throw ArgumentOutOfRangeException.
      if (iter < Collapsed.Count)
        Collapsed.RemoveAt(iter);
      if (iter < InspectraModuleNumbers.Count)
        InspectraModuleNumbers.RemoveAt(iter);
    }
  }

  #region Slice marker settings
  /// <summary>
  /// settings for inspect markers
  /// this settings can also be used to direct another FreqMarkerEditor.
  /// </summary>
  public class SliceSlaveMarkerSettings : SlaveMarkerSettings {
    /// <summary>
    /// True by default, both from the constructor and when the element is missing on load.
    /// </summary>
    public bool LinkMarkerWithMainWindow;

    public SliceSlaveMarkerSettings() {
      LinkMarkerWithMainWindow = true;
    }

    /// <summary>
    /// Written after all base elements, including the SomeMarker entries, still inside the
    /// "Markers" wrapper.
    /// </summary>
    public override void SaveToXmlHelp(XmlWriter xmlOut) {
      base.SaveToXmlHelp(xmlOut);
      XmlHelper.AddElement(xmlOut, "LinkMarkerWithMainWindow", LinkMarkerWithMainWindow);
    }

    /// <summary>
    /// CloneHelp copies the shared fields; the subclass flag must be copied here.
    /// </summary>
    public override SlaveMarkerSettings Clone() {
      SliceSlaveMarkerSettings s = new SliceSlaveMarkerSettings();
      CloneHelp(s);
      s.LinkMarkerWithMainWindow = LinkMarkerWithMainWindow;
      return s;
    }

    /// <summary>
    /// Hides the base static method with "new"; a call made through SlaveMarkerSettings.LoadFromXml
    /// still builds the base type and skips this flag.
    /// </summary>
    public static new SliceSlaveMarkerSettings LoadFromXml(XmlNode node) {
      SliceSlaveMarkerSettings s = new SliceSlaveMarkerSettings();
      SlaveMarkerSettings.LoadFromXmlHelp(s, node);
      // Read from the "Markers" child, where SaveToXmlHelp writes it.
      s.LinkMarkerWithMainWindow = XmlHelper.LoadElementBool(node["Markers"], "LinkMarkerWithMainWindow", true);
      return s;
    }
  }
  #endregion


  #region Scatter marker settings
  /// <summary>
  /// Adds no fields; it exists so Clone and LoadFromXml produce a ScatterSlaveMarkerSettings.
  /// Enabled = false matches the field's default value.
  /// </summary>
  public class ScatterSlaveMarkerSettings : SlaveMarkerSettings {
    public ScatterSlaveMarkerSettings() {
      Enabled = false;
    }

    public override SlaveMarkerSettings Clone() {
      ScatterSlaveMarkerSettings s = new ScatterSlaveMarkerSettings();
      CloneHelp(s);
      return s;
    }

    /// <summary>
    /// Also hides the base loader; the result carries the derived type while the loading itself is
    /// the shared helper.
    /// </summary>
    public new static ScatterSlaveMarkerSettings LoadFromXml(XmlNode node) {
      ScatterSlaveMarkerSettings s = new ScatterSlaveMarkerSettings();
      SlaveMarkerSettings.LoadFromXmlHelp(s, node);
      return s;
    }
  }
  #endregion
}
