/*
 * Holds the editable settings of an orbit base axis: display flags, notation, position, manual
 * range and a list of ticks. A new instance first reads stored values from the "AxisBase" registry
 * section through Profiler; the constructor then sets the manual range and name, and gives the
 * main axis a tick at zero. LoadFromXml builds on that constructor, so any XML element that is
 * absent keeps the registry or constructor value, and it replaces the tick list with the saved
 * ticks. SaveToXml writes the element names LoadFromXml reads, and SaveToRegistry writes the same
 * keys LoadFromRegistry reads.
 */
using qualelia.View.Utility;
using qualelia.View.Utility.UserStrings.UI;

namespace qualelia.View.Orbit
{
    internal class AxisBaseSettings : RegistrySettings
    {
        /// <summary>
        /// Every instance uses this one section, whatever its axis number, so all base axes share
        /// the same stored registry values.
        /// </summary>
        private const string section = "AxisBase";
        /// <summary>
        /// A short prefix preceding tick labels (example: tick 1).
        /// </summary>
        public static string LabelPrefix = "tick";

        public string name;
        public bool bShowLabel;
        public bool bShowAxis;
        public bool Flipped;
        public double ManualMin { get; set; }
        /// <summary>
        /// DEFmin and DEFmax expose the -1e6 and 1e6 constants; they are separate from the -10 to
        /// 10 range the constructor puts into ManualMin and ManualMax.
        /// </summary>
        public double DEFmin { get { return DEF_MIN; } } //min value for manual range
        public const double DEF_MIN = -1e6;

        public double DEFmax { get { return DEF_MAX; } }
        public double ManualMax { get; set; }

        public const double DEF_MAX = 1e6;

        public DoubleTickList TickList { get; set; }
        public ScalingMode ScalingMode { get; set; }
        public Position Position { get; set; }
        /// <summary>
        /// LoadFromXml loads into this existing instance rather than replacing it, so it must not
        /// be null.
        /// </summary>
        public UserString Label { get; set; } = UserString.FromString(string.Empty);

        private Notation notation;

        /// <summary>
        /// When ticks are added give names to them like; tick 1, tick 2, etc.
        /// This function is to identify these tick strings.
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultTickName(int nr)
        {
            // With the default prefix, nr 3 gives "tick 3"; changing the static LabelPrefix
            // changes the names made for every axis.
            return LabelPrefix + " " + nr;
        }

        /// <summary>
        /// Gets true if this is the main axis; false if it is a base axis.
        /// </summary>
        public bool MainAxis { get; set; }
        public bool ShowAxis { get { return bShowAxis; } }

        /// <summary>
        /// Constructs a new AxisBase by using the information stored in the registry.
        /// </summary>
        /// <returns></returns>
        public AxisBaseSettings(int number, OrbitView.ViewMode mode, bool bMainAxis) : base(mode)
        {
            // Runs first so the registry values are in place; the lines after it then overwrite
            // the manual range and name whatever the registry held.
            LoadFromRegistry(number);
            ManualMin = -10;
            ManualMax = 10;
            name = Properties.Resources.BaseSmallCapital + " " + number;
            MainAxis = bMainAxis;
            // The constructor's number argument is ignored here, so Clone passing 0 only affects
            // the name, and Clone then overwrites the name anyway.
            if (bMainAxis)
                // equal to the tick "zero" on the value certer
                TickList.ticks.Add(new DoubleTick(0, 0, ""));
        }

        public AxisBaseSettings Clone()
        {
            // ManualMin, ManualMax and ScalingMode are copied along with the other settings.
            return new AxisBaseSettings(0, Mode, MainAxis)
            {
               name = name,
               TickList = TickList.Clone(),
               bShowAxis = bShowAxis,
               bShowLabel = bShowLabel,
               notation = notation,
               Position = Position,
               Flipped = Flipped,
               Label = Label,
               MainAxis = MainAxis,
               ManualMin = ManualMin,
               ManualMax = ManualMax,
               ScalingMode = ScalingMode
            };
        }

        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// The number argument is not used in any key. Only notation, position, showName, showAxis
        /// and Flipped are read; name, manual range and ticks start from the constructor's
        /// defaults.
        /// </summary>
        public void LoadFromRegistry(int number)
        {
            // A fresh list drops any ticks held before the reload.
            TickList = new DoubleTickList();
            notation = (Notation)Profiler.ReadProfileInt(section, "notation", (int)Notation.Automatic);
            Position = (Position)Profiler.ReadProfileInt(section, "position", (int)Position.Bottom);
            bShowLabel = Profiler.ReadProfileBool(section, "showName", true);
            bShowAxis = Profiler.ReadProfileBool(section, "showAxis", true);
            Flipped = Profiler.ReadProfileBool(section, "Flipped", false);
            // ignore old saved ticks etc: maybe they were nonsense
        }
        public void SaveToRegistry()
        {
            Profiler.WriteProfileInt(section, "notation", (int)notation);
            Profiler.WriteProfileInt(section, "position", (int)Position);
            Profiler.WriteProfileBool(section, "showName", bShowLabel);
            Profiler.WriteProfileBool(section, "showAxis", bShowAxis);
            Profiler.WriteProfileBool(section, "Flipped", Flipped);
        }

        public static AxisBaseSettings LoadFromXml(System.Xml.XmlNode node, OrbitView.ViewMode mode, int number)
        {
            // The main-axis flag must be known before construction, because the constructor adds
            // the zero tick only for the main axis.
            bool bMainAxis = XmlHelper.LoadElementBool(node, "OrbitAxis", false);
            AxisBaseSettings s = new AxisBaseSettings(number, mode, bMainAxis);
            s.notation = (Notation)XmlHelper.LoadElementInt(node, "notation", (int)s.notation);
            s.Position = (Position)XmlHelper.LoadElementInt(node, "position", (int)s.Position);
            System.Xml.XmlElement labelnode = node["label"];
            // Without a label element the empty default label is kept.
            if (labelnode != null)
                s.Label.LoadFromXml(labelnode);
            s.name = XmlHelper.LoadElementString(node, "name", s.name);
            s.bShowLabel = XmlHelper.LoadElementBool(node, "showName", s.bShowLabel);
            s.bShowAxis = XmlHelper.LoadElementBool(node, "showAxis", s.bShowAxis);
            s.ManualMin = XmlHelper.LoadElementDouble(node, "manualMin", s.ManualMin);
            s.ManualMax = XmlHelper.LoadElementDouble(node, "manualMax", s.ManualMax);
            s.Flipped = XmlHelper.LoadElementBool(node, "Flipped", s.Flipped);
            node = node["TickList"];
            System.Xml.XmlNodeList nl = node.SelectNodes("child::Tick");
            // Clearing here also removes the zero tick the constructor added for a main axis, so
            // afterwards the list holds only the ticks stored in the XML.
            s.TickList.ticks.Clear();
            foreach (System.Xml.XmlNode n in nl)
            {
                double pos = XmlHelper.LoadElementDouble(n, "position", 0);
                UserString us = new UserString("", false);
                // Each tick gets its own UserString instance, which matters for
                // TicksEqualNotOverride's reference comparison.
                us.LoadFromXml(n["label"]);
                DoubleTick t = new DoubleTick(0, pos, us);
                s.TickList.ticks.Add(t);
            }
            return s;
        }
        public void SaveToXml(System.Xml.XmlWriter xmlOut)
        {
            XmlHelper.AddElement(xmlOut, "OrbitAxis", MainAxis);
            XmlHelper.AddElement(xmlOut, "notation", (int)notation);
            XmlHelper.AddElement(xmlOut, "position", (int)this.Position);
            XmlHelper.AddElement(xmlOut, "name", name);
            Label.SaveToXml(xmlOut, "label");
            XmlHelper.AddElement(xmlOut, "showName", bShowLabel);
            XmlHelper.AddElement(xmlOut, "showAxis", bShowAxis);
            XmlHelper.AddElement(xmlOut, "manualMax", ManualMax);
            XmlHelper.AddElement(xmlOut, "manualMin", ManualMin);
            XmlHelper.AddElement(xmlOut, "Flipped", Flipped);
            // Each tick is written with its label and its RelativePosition under "position", the
            // value LoadFromXml reads back as the tick's second constructor argument.
            xmlOut.WriteStartElement("TickList");
            foreach (DoubleTick t in TickList.ticks)
            {
                xmlOut.WriteStartElement("Tick");
                t.Label.SaveToXml(xmlOut, "label");
                XmlHelper.AddElement(xmlOut, "position", t.RelativePosition);
                xmlOut.WriteEndElement();
            }
            xmlOut.WriteEndElement();
        }
        /// <summary>
        /// Returns false at the first difference found, checking the ticks before the other fields;
        /// Position, Label and ScalingMode are not part of the comparison.
        /// </summary>
        public bool EqualsNotOverride(AxisBaseSettings other)
        {
            if (!TicksEqualNotOverride(other))
                return false;
            if (notation != other.notation)
                return false;
            if (name != other.name)
                return false;
            if (bShowLabel != other.bShowLabel)
                return false;
            if (bShowAxis != other.bShowAxis)
                return false;
            if (ManualMax != other.ManualMax)
                return false;
            if (ManualMin != other.ManualMin)
                return false;
            if (Flipped != other.Flipped)
                return false;
            if (MainAxis != other.MainAxis)
                return false;
            return true;
        }
        public bool TicksEqualNotOverride(AxisBaseSettings other)
        {
            // Ticks are compared by index, so the same ticks in a different order count as
            // unequal.
            if (TickList.ticks.Count != other.TickList.ticks.Count)
                return false;
            for (int i = 0; i < TickList.ticks.Count; i++)
            {
                DoubleTick dt1 = TickList.ticks[i];
                DoubleTick dt2 = other.TickList.ticks[i];
                // Labels match only when both ticks refer to the same UserString object; two
                // labels with equal text loaded separately count as different.
                if (!ReferenceEquals(dt1.Label, dt2.Label))
                    return false;
                if (dt1.RelativePosition != dt2.RelativePosition)
                    return false;
            }
            return true;
        }
    }
}
