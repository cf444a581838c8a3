/*
 * Holds the persisted settings of a base axis and moves them between the registry section
 * AxisBase, XML and the axis objects. The constructor seeds notation and position from the
 * registry, assigns a fresh Guid and sets default dynamic values. Callers then overwrite fields
 * with object initializers or through LoadFromXml. LoadFromXml uses the seeded values as fallbacks
 * and merges values from older label settings when those are passed. SaveToXml writes the elements
 * that LoadFromXml reads.
 */
using System;
using System.Xml;
using qualelia.View.Utility;

namespace qualelia.View.FFT
{
    public class AxisBaseSettings : MainRegistrySettings
    {
        private const string section = "AxisBase";

        public const double DEF_MIN = 0.0;
        public const double DEF_MAX = 500.0;

        private Guid id;

        #region Properteis
        public AxisBaseType AxisType { get;  set; }
        public bool Visible { get; set; }
        public Notation Notation { get; set; }
        public Position Position { get; set; }
        /// <summary>
        /// The constructor does not set this, so it starts false, and LoadFromXml uses that as its
        /// fallback.
        /// </summary>
        public bool TickGenerator { get; set; }
        public string ValueUnit { get;  set; }
        public string DisplayedUnit { get; set; }
        public Guid Id
        {
            get => id;
            set => id = value;
        }
        #endregion

        #region dyn settings
        public DynValueSettings DynSettings { get; set; }
        public DynValueSettings DynOffsetSettings { get; set; }
        #endregion

        public AxisBaseSettings(FFTView.ViewMode mode, AxisBaseType t)
            : base(mode)
        {
            // Runs before the other assignments so the registry values become the defaults that
            // LoadFromXml and callers fall back to.
            LoadFromRegistry();

            ValueUnit = string.Empty;
            DisplayedUnit = string.Empty;
            Visible = true;

            // Each new instance gets a new Guid; code that keeps an identity assigns Id
            // afterwards, as CreateSettings and LoadFromXml do.
            id = Guid.NewGuid();
            AxisType = t;

            DynSettings = new DynValueSettings(1.0);
            DynOffsetSettings = new DynValueSettings(0);
        }

        /// <summary>
        /// Maps an integer id to a Guid with fixed remaining fields, so the same oldId gives the
        /// same Guid on every call.
        /// </summary>
        public static Guid GetGuid(int oldId)
        {
            return new Guid(oldId, 2, 3, 0, 1, 2, 3, 4, 5, 6, 7);
        }

        public void LoadFromRegistry()
        {
            // Only notation and position are kept in the registry; missing keys fall back to
            // Notation.TWO and Position.Top.
            Notation = (Notation)Profiler.ReadProfileInt(section, "notation", (int)Notation.TWO);
            Position = (Position)Profiler.ReadProfileInt(section, "position", (int)Position.Top);
        }

        public void SaveToRegistry()
        {
            Profiler.WriteProfileInt(section, "notation", (int)Notation);
            Profiler.WriteProfileInt(section, "position", (int)Position);
        }

        public static AxisBaseSettings LoadFromXml(FFTView.ViewMode mode, bool bMainAxis, XmlNode node, OldLabelSettings oldLabelSettings)
        {
            // When the element is absent, the type defaults to Main or Secondary according to
            // bMainAxis.
            var axisType = (AxisBaseType)XmlHelper.LoadElementInt(node, "axisType", bMainAxis ? (int)AxisBaseType.Main : (int)AxisBaseType.Secondary);

            var retVal = new AxisBaseSettings(mode, axisType);
            retVal.Notation = (Notation)XmlHelper.LoadElementInt(node, "notation", (int)retVal.Notation);
            retVal.Position = (Position)XmlHelper.LoadElementInt(node, "position", (int)retVal.Position);
            retVal.TickGenerator = XmlHelper.LoadElementBool(node, "tickGenerator", retVal.TickGenerator);
            retVal.ValueUnit = XmlHelper.LoadElementString(node, "unit", string.Empty);
            retVal.Visible = XmlHelper.LoadElementBool(node, "visible", true);
            retVal.DynSettings.LoadFromXml(node);

            // Old label data fills ValueUnit only when the node gave none, but it replaces
            // DynSettings outright.
            if (oldLabelSettings != null)
            {
                if (string.IsNullOrEmpty(retVal.ValueUnit))
                    retVal.ValueUnit = oldLabelSettings.Text;
                retVal.DynSettings = oldLabelSettings.DynSettings;
            }

            retVal.DynOffsetSettings.LoadFromXml((XmlNode)node["DynOffsetSetting"]);

            // Guid.Parse throws on a malformed string, which aborts the load; an empty result
            // keeps the Guid created by the constructor.
            var guidStr = XmlHelper.LoadElementString(node, "id");
            if (!string.IsNullOrEmpty(guidStr))
            {
                retVal.Id = Guid.Parse(guidStr);
            }

            // Runs after the parsed id, so an old label's Id wins over the id element.
            if (oldLabelSettings != null)
                retVal.Id = oldLabelSettings.Id;

            // Backwards compatibility: for older versions we did not save displayed unit, so we only load the displayed unit if this node exists.
            retVal.DisplayedUnit = XmlHelper.LoadElementString(node, "displayedUnit", retVal.ValueUnit);

            return retVal;
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            xmlOut.WriteStartElement(section);
            XmlHelper.AddElement(xmlOut, "notation", (int)Notation);
            XmlHelper.AddElement(xmlOut, "position", (int)Position);
            XmlHelper.AddElement(xmlOut, "tickGenerator", TickGenerator);
            XmlHelper.AddElement(xmlOut, "unit", ValueUnit);
            XmlHelper.AddElement(xmlOut, "displayedUnit", DisplayedUnit);
            XmlHelper.AddElement(xmlOut, "visible", Visible);

            DynSettings.SaveToXml(xmlOut);

            XmlHelper.AddElement(xmlOut, "id", id.ToString());
            // Offset settings are wrapped in their own child element, which matches the
            // node["DynOffsetSetting"] lookup in LoadFromXml; DynSettings are written straight
            // into the axis element.
            xmlOut.WriteStartElement("DynOffsetSetting");
            DynOffsetSettings.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();

            XmlHelper.AddElement(xmlOut, "axisType", (int)AxisType);

            xmlOut.WriteEndElement();
        }
    }
}
