/*
 * Stores one marker's settings (frequency and sideband value settings, harmonic counts and mode,
 * units, display state and link ids), writes them to and reads them from XML, copies and compares
 * them, and computes harmonic orders. LoadFromXml starts from the constructor's defaults and
 * replaces each value found in the node, reading the element names SaveToXml writes, with the
 * sideband offset nested in its own element. Clone and EqualsNotOverride cover the same set of
 * fields. GetHarmonics and GetHarmonicValues share one overtone formula driven by Mode,
 * HarmonicBelow and HarmonicAbove.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using qualelia.View.Utility;
using System.Xml;
using qualelia.View.FFT.Properties;

namespace qualelia.View.FFT
{
    /// <summary>
    /// Instances sort by MarkerNumber through CompareTo, so unnumbered definitions (MarkerNumber
    /// -1) come before numbered ones.
    /// </summary>
    public class MarkerDefinition : IComparable<MarkerDefinition>
    {
        private double sidebandOffsetFactor;
        public const string InspectraSpeedChannelId = "inspectraSpeed";
        public DynValueSettings Freq { get; set; }
        /// <summary>
        /// Lower bound that CheckOffsetFactor applies to every write through SidebandOffsetFactor
        /// and to the loaded value. Because it is a mutable static, changing it affects later
        /// clamps in every instance.
        /// </summary>
        public static double MinimumSidebandOffsetFactor = 0.000001;
        public Guid Id;

        public Color Color { get; set; }

        public bool Active { get; set; }

        public double Factor { get; set; }

        public OrderUnit OrderUnit { get; set; }

        public int HarmonicBelow { get; set; }

        public int HarmonicAbove { get; set; }

        public int SidebandCount { get; set; }

        public DynValueSettings SidebandOffset { get; set; }

        private Guid curveGuid;


        public double SidebandOffsetFactor { get => sidebandOffsetFactor; set => sidebandOffsetFactor = CheckOffsetFactor(value); }

        /// <summary>
        /// Clamps v to at least MinimumSidebandOffsetFactor, so 0 or -3 become 0.000001 while 2.5
        /// is kept. NaN passes through unchanged because any comparison with NaN is false.
        /// </summary>
        public static double CheckOffsetFactor(double v)
        {
            if (v < MinimumSidebandOffsetFactor)
                return MinimumSidebandOffsetFactor;
            return v;
        }

        public OrderUnit SidebandUnit { get; set; }  

        public string Name { get; set; }

        public MarkerHarmonicsMode Mode { get; set; }

        public int MarkerNumber { get; set; }

        public Guid CurveGuid
        {
            get { return curveGuid; }
            set { curveGuid = value; }
        }

        public string InspectraModuleId { get; set; }

        public bool Collapsed { get; set; }

        public bool Order { get; set; }

        public bool RPM { get; set; }

        /// <summary>
        /// Freq and SidebandOffset start as NaN, the offset factor as 1, Id as a fresh random Guid,
        /// MarkerNumber as -1 and CurveGuid as empty. As a result, a new definition matches neither
        /// Inspectra link test.
        /// </summary>
        public MarkerDefinition()
        {
            Freq = new DynValueSettings(double.NaN);
            Id = Guid.NewGuid();

            OrderUnit = OrderUnit.Auto;
            SidebandUnit = OrderUnit.Auto;
            Name = "";

            SidebandOffset = new DynValueSettings(double.NaN);

            sidebandOffsetFactor = 1;

            Mode = MarkerHarmonicsMode.Both;

            Collapsed = false;

            MarkerNumber = -1;

            curveGuid = Guid.Empty;

            InspectraModuleId = string.Empty;
        }

        public static MarkerDefinition LoadFromXml(XmlNode markerDefinitionNode)
        {
            // Starts from constructor defaults, so a null node returns a default definition with a
            // new Id. Any element missing from the node falls back to the value given in its load
            // call.
            MarkerDefinition myDef = new MarkerDefinition();
            if (markerDefinitionNode != null)
            {
                var guidString = XmlHelper.LoadElementString(markerDefinitionNode, "id", "");
                // A missing or unparsable id keeps the freshly generated Guid rather than
                // Guid.Empty.
                if (!string.IsNullOrEmpty(guidString) && Guid.TryParse(guidString, out Guid parsedGuid))
                {
                    myDef.Id = parsedGuid;
                }
                // Freq reads its own elements straight from the marker node, matching SaveToXml,
                // which writes them inside the MarkerDefinition element.
                myDef.Freq.LoadFromXml(markerDefinitionNode);
                // A missing factor yields NaN, whereas the constructor leaves Factor at 0.
                myDef.Factor = XmlHelper.LoadElementDouble(markerDefinitionNode, "factor", double.NaN);

                myDef.HarmonicBelow = XmlHelper.LoadElementInt(markerDefinitionNode, "harmonicBelow", myDef.HarmonicBelow);
                myDef.HarmonicAbove = XmlHelper.LoadElementInt(markerDefinitionNode, "harmonicAbove", myDef.HarmonicAbove);
                myDef.SidebandCount = XmlHelper.LoadElementInt(markerDefinitionNode, "sidebandCount", myDef.SidebandCount);
                
                myDef.Mode = (MarkerHarmonicsMode)XmlHelper.LoadElementInt(markerDefinitionNode, "markerHarmonicsMode", (int)myDef.Mode);

                myDef.Active = XmlHelper.LoadElementBool(markerDefinitionNode, "active", false);

                myDef.Color = XmlHelper.LoadElementColor(markerDefinitionNode, "color", Color.Black);

                myDef.MarkerNumber = XmlHelper.LoadElementInt(markerDefinitionNode, "markerNumber", -1);

                myDef.Collapsed = XmlHelper.LoadElementBool(markerDefinitionNode, "collapsed", false);

                myDef.InspectraModuleId = XmlHelper.LoadElementString(markerDefinitionNode, "inspectraModuleId", string.Empty);
                if (Guid.TryParse(XmlHelper.LoadElementString(markerDefinitionNode, "curveGuid", string.Empty), out Guid loadedGuid))
                {
                    myDef.CurveGuid = loadedGuid;
                }
                else
                {
                    myDef.CurveGuid = Guid.Empty;
                }

                bool wasLoaded = false;
                // A non-negative numeric sidebandOffset element takes precedence, and the -1
                // fallback marks it absent. Otherwise the nested SidebandOffsetDynValueSetting
                // element that SaveToXml writes is read. When neither exists, the offset becomes
                // 0.0 instead of the constructor's NaN.
                double soffset = XmlHelper.LoadElementDouble(markerDefinitionNode, "sidebandOffset", -1);
                if (soffset >= 0)
                {
                    myDef.SidebandOffset = new DynValueSettings(soffset);
                    wasLoaded = true;
                }
                else {
                    var node = markerDefinitionNode.SelectSingleNode("child::SidebandOffsetDynValueSetting");
                    if (node != null)
                    {
                        wasLoaded = true;
                        myDef.SidebandOffset.LoadFromXml(node);
                    }
                }
                if (!wasLoaded) myDef.SidebandOffset = new DynValueSettings(0.0);

                // Missing unit elements fall back to the raw enum value 2, not to the
                // constructor's values.
                myDef.OrderUnit = (OrderUnit)XmlHelper.LoadElementInt(markerDefinitionNode, "orderUnit", 2);
                myDef.SidebandUnit = (OrderUnit)XmlHelper.LoadElementInt(markerDefinitionNode, "sidebandUnit", 2);
                // Sets the field through CheckOffsetFactor, so a stored 0 loads as 0.000001.
                myDef.sidebandOffsetFactor = CheckOffsetFactor(XmlHelper.LoadElementDouble(markerDefinitionNode, "sidebandOffsetFactor", 1));
                myDef.Name = XmlHelper.LoadElementString(markerDefinitionNode, "name", "");
            }
            return myDef;
        }

        public void SaveToXml(XmlWriter xmlOut)
        {
            // Element names here must match the ones LoadFromXml reads. The sideband offset is
            // always written nested, so a saved and reloaded marker takes the child-element branch
            // of the loader.
            xmlOut.WriteStartElement("MarkerDefinition");

            XmlHelper.AddElement(xmlOut, "id", Id.ToString());
            Freq.SaveToXml(xmlOut);
            XmlHelper.AddElement(xmlOut, "factor", Factor);

            XmlHelper.AddElement(xmlOut, "harmonicBelow", HarmonicBelow);
            XmlHelper.AddElement(xmlOut, "harmonicAbove", HarmonicAbove);
            XmlHelper.AddElement(xmlOut, "sidebandCount", SidebandCount);

            XmlHelper.AddElement(xmlOut, "markerHarmonicsMode", (int)Mode);

            XmlHelper.AddElement(xmlOut, "active", Active);

            XmlHelper.AddElement(xmlOut, "color", Color);

            XmlHelper.AddElement(xmlOut, "markerNumber", MarkerNumber);

            XmlHelper.AddElement(xmlOut, "collapsed", Collapsed);

            XmlHelper.AddElement(xmlOut, "curveGuid", curveGuid.ToString());

            XmlHelper.AddElement(xmlOut, "inspectraModuleId", InspectraModuleId);

            xmlOut.WriteStartElement("SidebandOffsetDynValueSetting");
            SidebandOffset.SaveToXml(xmlOut);
            xmlOut.WriteEndElement();

            XmlHelper.AddElement(xmlOut, "name", Name);

            XmlHelper.AddElement(xmlOut, "orderUnit", ((int)OrderUnit));
            XmlHelper.AddElement(xmlOut, "sidebandUnit", (int)SidebandUnit);
            XmlHelper.AddElement(xmlOut, "sidebandOffsetFactor", sidebandOffsetFactor);

            xmlOut.WriteEndElement();
        }

        public MarkerDefinition Clone()
        {
            // Copies the same fields that EqualsNotOverride compares, including Id, so the clone
            // keeps the source's Id instead of the new Guid the constructor assigned. Freq and
            // SidebandOffset are taken through their own Clone methods rather than assigned
            // directly.
            MarkerDefinition clone = new MarkerDefinition();

            clone.Freq = Freq.Clone();
            clone.Factor = Factor;
            clone.OrderUnit = OrderUnit;
            clone.Mode = Mode;

            clone.SidebandOffset = SidebandOffset.Clone();
            clone.sidebandOffsetFactor = sidebandOffsetFactor;
            clone.HarmonicBelow = HarmonicBelow;
            clone.HarmonicAbove = HarmonicAbove;
            clone.SidebandCount = SidebandCount;
            clone.SidebandUnit = SidebandUnit;
            clone.Name = Name;
        
            clone.Id = Id;

            clone.Active = Active;
            clone.Color = Color;
            clone.MarkerNumber = MarkerNumber;
            clone.Collapsed = Collapsed;
            clone.CurveGuid = CurveGuid;
            clone.InspectraModuleId = InspectraModuleId;

            return clone;
        }

        /// <summary>
        /// A marker counts as linked whenever InspectraModuleId is non-empty. The two tests exclude
        /// each other because the non-linked test needs it empty.
        /// </summary>
        public bool IsLinkedInspectraMarker()
        {
            return !string.IsNullOrEmpty(InspectraModuleId);
        }

        public bool IsNonLinkedInspectraMarker()
        {
            // Requires all three conditions: no module id, a non-empty CurveGuid and a
            // MarkerNumber of 0 or more. The defaults (-1 and Guid.Empty) therefore fail.
            return string.IsNullOrEmpty(InspectraModuleId) && CurveGuid != Guid.Empty && MarkerNumber >= 0;
        }

        public string InspectraLinkedType
        {
            get
            {
                // The linked test is checked first, and a marker matching neither test yields an
                // empty string.
                if (IsLinkedInspectraMarker()) return Resources.Linked;
                if (IsNonLinkedInspectraMarker()) return Resources.Normal;
                return string.Empty;
            }
        }

        /// <summary>
        /// Compares field by field without overriding Equals, and other must not be null. Factor
        /// uses double.Equals, so two NaN factors (the load default) count as equal.
        /// </summary>
        public bool EqualsNotOverride(MarkerDefinition other)
        {
            if (!Freq.EqualsNotOverride(other.Freq))
                return false;
            if (!Factor.Equals(other.Factor))
                return false;
            if (OrderUnit != other.OrderUnit)
                return false;
            if (SidebandUnit != other.SidebandUnit)
                return false;
            if (Mode != other.Mode)
                return false;
            if (!SidebandOffset.EqualsNotOverride(other.SidebandOffset))
                return false;
            if (SidebandOffsetFactor != other.sidebandOffsetFactor)
                return false;
            if (HarmonicBelow != other.HarmonicBelow)
                return false;
            if (HarmonicAbove != other.HarmonicAbove)
                return false;
            if (SidebandCount != other.SidebandCount)
                return false;
            if (Name != other.Name)
                return false;

            if (!Id.Equals(other.Id))
                return false;

            if (Active != other.Active)
                return false;
            if (Color != other.Color)
                return false;
            if (MarkerNumber != other.MarkerNumber)
                return false;
            if (Collapsed != other.Collapsed)
                return false;
            if (CurveGuid != other.CurveGuid)
                return false;
            if (InspectraModuleId != other.InspectraModuleId)
                return false;

            return true;
        }

        #region IComparable<MarkerDefinition> Members

        /// <summary>
        /// Orders by MarkerNumber only, and other must not be null. Two definitions with the same
        /// number compare as 0 however else they differ.
        /// </summary>
        public int CompareTo(MarkerDefinition other)
        {
            return this.MarkerNumber.CompareTo(other.MarkerNumber);
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            // Any argument that is not a MarkerDefinition, including null, returns 1, which places
            // this instance after it.
            MarkerDefinition def = obj as MarkerDefinition;
            if (def != null)
                return CompareTo(def);
            return 1;
        }

        #endregion

        /// <summary>
        /// Builds signed harmonic orders: the HarmonicBelow orders as negatives from highest down,
        /// then a 0, then the HarmonicAbove orders as positives. Each order is factor*i+1-diff,
        /// where factor is 2 when Mode's numeric value is nonzero and diff is 1 only for Even.
        /// </summary>
        public List<int> GetHarmonics()
        {
            List<int> result = new List<int>();
            int factor = 1;
            if ((int)Mode != 0)
                factor = 2;
            int diff = 0;
            if (Mode == MarkerHarmonicsMode.Even)
                diff = 1;
            // With factor 2, diff 0 and two harmonics on each side, i=2 gives 5 and i=1 gives 3,
            // so the result is -5, -3, 0, 3, 5. With diff 1 it becomes -4, -2, 0, 2, 4, and with
            // factor 1 and diff 0 it becomes -3, -2, 0, 2, 3.
            for (int i = HarmonicBelow; i >= 1; i--)
            {
                int overtone = factor * i + 1 - diff;
                result.Add(-overtone);
            }

            result.Add(0);

            for (int i = 1; i <= HarmonicAbove; i++)
            {

                int overtone = factor * i + 1 - diff;
                result.Add(overtone);
            }

            return result;

        }

        /// <summary>
        /// Turns the same overtone orders into values: orders below divide mainTickValue and orders
        /// above multiply it. Each tuple carries the positive order, so only the value tells the
        /// two sides apart. When requested, the main value itself comes first with order 1.
        /// </summary>
        public List<Tuple<double, int>> GetHarmonicValues(double mainTickValue, bool includeMainTickItself)
        {
            List<Tuple<double, int>> result = new List<Tuple<double, int>>();
            int factor = 1;
            if ((int)Mode != 0)
                factor = 2;
            int diff = 0;
            if (Mode == MarkerHarmonicsMode.Even)
                diff = 1;

            if (includeMainTickItself)
            {
                result.Add(new Tuple<double, int>(mainTickValue, 1));
            }

            // With mainTickValue 100, factor 2, diff 0, one harmonic on each side and
            // includeMainTickItself true, the result is (100,1), (33.33,3), (300,3). No zero entry
            // is added here, unlike in GetHarmonics.
            for (int i = HarmonicBelow; i >= 1; i--)
            {
                int overtone = factor * i + 1 - diff;
                var resTuple = new Tuple<double, int>(mainTickValue / overtone, overtone);
                result.Add(resTuple);
            }

            for (int i = 1; i <= HarmonicAbove; i++)
            {

                int overtone = factor * i + 1 - diff;
                var resTuple = new Tuple<double, int>(mainTickValue * overtone, overtone);
                result.Add(resTuple);
            }

            return result;

        }
    }
}
