/*
 * Stores the display options of graph-type slaves (grid, legend, table and graph visibility, graph
 * factor) and extends them with a marker reference for slice and scatter slaves. Every load, save
 * and clone call runs the base implementation first and then adds its own fields, so each subclass
 * layer sits on top of the one below. The constructor reads the registry straight away, so a new
 * instance starts from stored preferences, and Clone then overwrites those values with the
 * source's through CloneHelp. Registry saving is split: SaveToRegistry writes display options and
 * SaveVisiblityToRegistry writes visibility.
 */
#region Using Directives

using System;
using System.Xml;
using qualelia.View.Utility;

#endregion


namespace qualelia.View.FFT
{
    public class GraphSlaveGeneralSettings : SlaveGeneralSettings
    {
        public bool showGrid;
        public bool showLegend;
        public bool TableVisible;
        public bool GraphVisible;

        /// <summary>
        /// Starts at 0.6 in the constructor; it has no registry entry and only changes through XML
        /// loading or cloning.
        /// </summary>
        public double GraphFactor;

        public GraphSlaveGeneralSettings(FFTView.ViewMode mode, Type managerType)
            : base(mode, managerType)
        {
            GraphFactor = 0.6;
            LoadFromRegistry();
        }

        /// <summary>
        /// The slave counts as visible while either part is shown; it is hidden only when both are
        /// false.
        /// </summary>
        public override bool Visible => TableVisible || GraphVisible;

        public override void LoadFromRegistry()
        {
            base.LoadFromRegistry();

            var profiler = GetProfiler();

            showLegend = profiler.ReadProfileBool(section, "showLegend", true);
            showGrid = profiler.ReadProfileBool(section, "showGrid", true);
            GraphVisible = profiler.ReadProfileBool(section, "graphVisible", true);
            // With these defaults a new slave shows a graph but no table, so Visible is true
            // unless the registry says otherwise.
            TableVisible = profiler.ReadProfileBool(section, "tableVisible", false);
        }

        public override void SaveToRegistry()
        {
            base.SaveToRegistry();

            var profiler = GetProfiler();

            // Visibility flags are left to SaveVisiblityToRegistry, so callers can persist display
            // options without changing which parts are shown.
            profiler.WriteProfileBool(section, "showLegend", showLegend);
            profiler.WriteProfileBool(section, "showGrid", showGrid);
        }

        public override void SaveVisiblityToRegistry()
        {
            base.SaveVisiblityToRegistry();

            var profiler = GetProfiler();
            profiler.WriteProfileBool(section, "graphVisible", GraphVisible);
            profiler.WriteProfileBool(section, "tableVisible", TableVisible);
        }

        public override void LoadFromXml(XmlNode node)
        {
            base.LoadFromXml(node);
            // XML values sit under a child element named by section; when that child is absent,
            // every field keeps its current value.
            node = node[section];
            if (node != null)
            {
                showLegend = XmlHelper.LoadElementBool(node, "showLegend");
                showGrid = XmlHelper.LoadElementBool(node, "showGrid");
                TableVisible = XmlHelper.LoadElementBool(node, "TableVisible");
                GraphVisible = XmlHelper.LoadElementBool(node, "GraphVisible");
                GraphFactor = XmlHelper.LoadElementDouble(node, "graphFactor");
            }
        }

        protected override void SaveToXmlHelp(XmlWriter xmlOut)
        {
            base.SaveToXmlHelp(xmlOut);
            XmlHelper.AddElement(xmlOut, "showLegend", showLegend);
            XmlHelper.AddElement(xmlOut, "showGrid", showGrid);
            // Element names must match those read in LoadFromXml, including the differing case of
            // "graphFactor" and "GraphVisible".
            XmlHelper.AddElement(xmlOut, "graphFactor", GraphFactor);
            XmlHelper.AddElement(xmlOut, "GraphVisible", GraphVisible);
            XmlHelper.AddElement(xmlOut, "TableVisible", TableVisible);
        }

        public override SlaveGeneralSettings Clone()
        {
            // The constructor reloads registry values into the clone, and CloneHelp then replaces
            // them, so the clone mirrors this object rather than the registry.
            var clone = new GraphSlaveGeneralSettings(Mode, managerType);
            CloneHelp(clone);
            return clone;
        }

        public override void CloneHelp(SlaveGeneralSettings s)
        {
            base.CloneHelp(s);
            // A target of another type gets only the base fields copied.
            var s1 = s as GraphSlaveGeneralSettings;

            if (s1 == null)
            {
                return;
            }

            s1.showLegend = showLegend;
            s1.showGrid = showGrid;
            s1.GraphFactor = GraphFactor;
            s1.GraphVisible = GraphVisible;
            s1.TableVisible = TableVisible;
        }
    }


    /// <summary>
    /// Adds the marker id, harmonic index and slice mode, which are saved in a "SliceMarker"
    /// element after the graph fields.
    /// </summary>
    public class SliceSlaveGeneralSettings : GraphSlaveGeneralSettings
    {
        public Guid MarkerId;
        public int MarkerHarmonic;
        public SliceMode SliceMode;

        public SliceSlaveGeneralSettings(FFTView.ViewMode mode, Type managerType)
            : base(mode, managerType)
        {
            MarkerHarmonic = 0;
            MarkerId = Guid.Empty;
            SliceMode = SliceMode.Spectrum;
        }

        protected override void SaveToXmlHelp(XmlWriter xmlOut)
        {
            base.SaveToXmlHelp(xmlOut);

            xmlOut.WriteStartElement("SliceMarker");

            XmlHelper.AddElement(xmlOut, "markerId", MarkerId.ToString());
            XmlHelper.AddElement(xmlOut, "markerHarmonic", MarkerHarmonic);
            // The mode is stored as its integer value and cast back on load.
            XmlHelper.AddElement(xmlOut, "sliceMode", (int)SliceMode);

            xmlOut.WriteEndElement();
        }

        public override void LoadFromXml(XmlNode node)
        {
            base.LoadFromXml(node);

            // The null-conditional access keeps a missing section child from throwing, so the
            // fallback below can run.
            XmlNode sliceMarkerNode = node[section]?["SliceMarker"];

            //If values are not found under Slice node, search for this on higher sublevel
            if (sliceMarkerNode == null)
            {
                // Accepts layouts where SliceMarker sits directly under the given node instead of
                // under the section child.
                sliceMarkerNode = node["SliceMarker"];
            }
            MarkerHarmonic = XmlHelper.LoadElementInt(sliceMarkerNode, "markerHarmonic", 0);
            SliceMode = (SliceMode)XmlHelper.LoadElementInt(sliceMarkerNode, "sliceMode", 0);

            // An id that does not parse falls back to Guid.Empty, the same value the constructor
            // sets.
            if (Guid.TryParse(XmlHelper.LoadElementString(sliceMarkerNode, "markerId", Guid.Empty.ToString()), out Guid id))
            {
                MarkerId = id;
            }
            else
            {
                MarkerId = Guid.Empty;
            }

        }


        public override SlaveGeneralSettings Clone()
        {
            var clone = new SliceSlaveGeneralSettings(Mode, managerType);
            CloneHelp(clone);
            return clone;
        }


        public override void CloneHelp(SlaveGeneralSettings s)
        {
            // Expects s to be a SliceSlaveGeneralSettings, since the lines below use the cast
            // result without a null check.
            base.CloneHelp(s);
            (s as SliceSlaveGeneralSettings).MarkerId = MarkerId;
            (s as SliceSlaveGeneralSettings).MarkerHarmonic = MarkerHarmonic;
            (s as SliceSlaveGeneralSettings).SliceMode = SliceMode;
        }
    }

    /// <summary>
    /// Like the slice settings but without a slice mode; its marker values live in a
    /// "ScatterMarker" element.
    /// </summary>
    public class ScatterSlaveGeneralSettings : GraphSlaveGeneralSettings
    {
        public Guid MarkerId;
        public int MarkerHarmonic;

        public ScatterSlaveGeneralSettings(FFTView.ViewMode mode, Type managerType)
            : base(mode, managerType)
        {
            MarkerHarmonic = 0;
            MarkerId = Guid.Empty;
        }


        public override void LoadFromXml(XmlNode node)
        {
            base.LoadFromXml(node);


            // Same lookup as for slice settings: the section child first, then the given node.
            XmlNode scatterMarkerNode = node[section]?["ScatterMarker"];

            //If values are not found under Scatter node, search for this on higher sublevel
            if (scatterMarkerNode == null)
            {
                scatterMarkerNode = node["ScatterMarker"];
            }
            MarkerHarmonic = XmlHelper.LoadElementInt(scatterMarkerNode, "markerHarmonic", 0);

            if (Guid.TryParse(XmlHelper.LoadElementString(scatterMarkerNode, "markerId", Guid.Empty.ToString()), out Guid id))
            {
                MarkerId = id;
            }
            else
            {
                MarkerId = Guid.Empty;
            }
        }

        protected override void SaveToXmlHelp(XmlWriter xmlOut)
        {
            base.SaveToXmlHelp(xmlOut);

            xmlOut.WriteStartElement("ScatterMarker");

            XmlHelper.AddElement(xmlOut, "markerId", MarkerId.ToString());
            XmlHelper.AddElement(xmlOut, "markerHarmonic", MarkerHarmonic);

            xmlOut.WriteEndElement();
        }


        public override SlaveGeneralSettings Clone()
        {
            var clone = new ScatterSlaveGeneralSettings(Mode, managerType);
            CloneHelp(clone);
            return clone;
        }


        public override void CloneHelp(SlaveGeneralSettings s)
        {
            // Expects s to be a ScatterSlaveGeneralSettings, since the cast results below are used
            // without a null check.
            base.CloneHelp(s);
            (s as ScatterSlaveGeneralSettings).MarkerId = MarkerId;
            (s as ScatterSlaveGeneralSettings).MarkerHarmonic = MarkerHarmonic;
        }
    }
}
