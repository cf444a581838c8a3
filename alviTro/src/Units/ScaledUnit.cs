/*
 * Holds one unit's form in another unit system: an abbreviation, a linear scaling factor and
 * offset, and a derived display id. Each ScaledUnit points back to its owning Unit. The
 * abbreviation, factor and offset setters call that Unit's UpdateUnitIds, which recomputes the ids
 * of the unit and all of its scaled units together, so a scaled unit's id also depends on its
 * siblings. SaveToXml writes the id, but LoadFromXml skips it and leaves the owning Unit to
 * rebuild ids once every scaled unit is read.
 */
using System.Linq;

namespace cytaRio.Shared.Units
{
    public class ScaledUnit
    {
        /// <summary>
        /// LoadFromXml and the private copy constructor assign these fields directly, bypassing the
        /// setters, so no id recomputation runs against a half-built list.
        /// </summary>
        private string abbreviation;
        private double scalingFactor;
        private double scalingOffset;

        /// <summary>
        /// Leaves the unit system null; Unit.LoadFromXml builds scaled units this way and then lets
        /// LoadFromXml fill in the system by name.
        /// </summary>
        public ScaledUnit(Unit unit) : this((UnitSystem)null, unit)
        {
        }

        public ScaledUnit(UnitSystem unitSystem, Unit unit)
        {
            this.UnitSystem = unitSystem;
            this.Unit = unit;

            this.abbreviation = string.Empty;
            // Factor 1 and offset 0 are the identity scaling, which Unit.UpdateUnitIds checks when
            // deciding whether a lone scaled unit's id needs a system name.
            this.scalingFactor = 1;
            this.scalingOffset = 0;
            this.UnitId = string.Empty;
        }

        /// <summary>
        /// Copies the scaling and the id but attaches the given unit, which lets a cloned Unit own
        /// its copies. The unit system is cloned when there is one.
        /// </summary>
        private ScaledUnit(ScaledUnit other, Unit unit)
        {
            if (other == null)
            {
                return;
            }

            this.Unit = unit;
            this.UnitSystem = other.UnitSystem?.Clone();

            this.abbreviation = other.abbreviation;
            this.scalingFactor = other.scalingFactor;
            this.scalingOffset = other.scalingOffset;
            this.UnitId = other.UnitId;
        }

        public Unit Unit { get; set; }

        public UnitSystem UnitSystem { get; set; }

        public string Abbreviation
        {
            get
            {
                return this.abbreviation;
            }

            set
            {
                this.abbreviation = value;
                // Unit must be set before this setter is used, because it calls UpdateUnitIds on
                // it; the same holds for the two scaling setters.
                this.Unit.UpdateUnitIds();
            }
        }

        public string UnitId { get; private set; }

        public double ScalingFactor
        {
            get
            {
                return this.scalingFactor;
            }

            set
            {
                this.scalingFactor = value;
                this.Unit.UpdateUnitIds();
            }
        }

        public double ScalingOffset
        {
            get
            {
                return this.scalingOffset;
            }

            set
            {
                this.scalingOffset = value;
                this.Unit.UpdateUnitIds();
            }
        }

        public ScaledUnit Clone(Unit unit)
        {
            return new ScaledUnit(this, unit);
        }

        /// <summary>
        /// Check if this instance has identical property values as another instance
        /// does not compare reference to Unit
        /// </summary>
        public bool IsSame(ScaledUnit other)
        {
            if (other == null)
            {
                return false;
            }

            // Two null systems count as equal; otherwise the systems are compared by value through
            // UnitSystem.IsSame.
            if (this.UnitSystem == null ? other.UnitSystem != null : !this.UnitSystem.IsSame(other.UnitSystem))
            {
                return false;
            }

            if (this.abbreviation != other.abbreviation)
            {
                return false;
            }

            if (this.scalingFactor != other.scalingFactor)
            {
                return false;
            }

            if (this.scalingOffset != other.scalingOffset)
            {
                return false;
            }

            // UnitId contains the owner's name and depends on sibling scaled units, so scaled
            // units with equal scaling under differently named units compare as different.
            if (this.UnitId != other.UnitId)
            {
                return false;
            }

            return true;
        }

        public void SaveToXml(global::System.Xml.XmlDocument xmlDocument, global::System.Xml.XmlNode rootNode)
        {
            global::System.Xml.XmlElement self = xmlDocument.CreateElement("ScaledUnit");
            rootNode.AppendChild(self);

            // Only the system's name is stored, and it is empty when there is no system;
            // LoadFromXml resolves it against a list of systems.
            global::qualelia.Utility.XmlHelper.WriteAttribute(self, "UnitSystem", this.UnitSystem == null ? string.Empty : this.UnitSystem.Name);
            global::qualelia.Utility.XmlHelper.AddElement(self, "Abbreviation", this.abbreviation);

            global::qualelia.Utility.XmlHelper.AddElement(self, "ScalingFactor", this.scalingFactor);
            global::qualelia.Utility.XmlHelper.AddElement(self, "ScalingOffset", this.scalingOffset);

            global::qualelia.Utility.XmlHelper.AddElement(self, "UnitId", this.UnitId);
        }

        public void LoadFromXml(global::System.Xml.XmlNode xmlIn, global::System.Collections.Generic.List<UnitSystem> unitSystems)
        {
            string unitSystemName = global::qualelia.Utility.XmlHelper.LoadAttributeString(xmlIn, "UnitSystem", string.Empty);
            // Matching by name means the loaded scaled unit shares the list's instance. An unknown
            // name leaves the current system in place, and unitSystems must not be null.
            UnitSystem unitSystem = unitSystems.FirstOrDefault(us => us.Name == unitSystemName);
            if (unitSystem != null)
            {
                this.UnitSystem = unitSystem;
            }

            this.abbreviation = global::qualelia.Utility.XmlHelper.LoadElementString(xmlIn, "Abbreviation", this.abbreviation);
            this.scalingFactor = global::qualelia.Utility.XmlHelper.LoadElementDouble(xmlIn, "ScalingFactor", this.scalingFactor);
            // UnitId is not read back; Unit.LoadFromXml calls UpdateUnitIds once all scaled units
            // are loaded.
            this.scalingOffset = global::qualelia.Utility.XmlHelper.LoadElementDouble(xmlIn, "ScalingOffset", this.scalingOffset);
        }

        public void UpdateUnitId(bool addUnitSystem = false)
        {
            if (this.Unit == null)
            {
                return;
            }

            string unitName = this.Unit.Name;
            string unitSystemName = string.Empty;
            // The system name is appended only on request, and UnitSystem must then be non-null.
            // Example: unit "Meter", abbreviation "m", system "Metric" gives "m (Meter) [Metric]".
            if (addUnitSystem)
            {
                unitSystemName = this.UnitSystem.Name;
            }

            this.UnitId = Unit.CreateUnitId(unitName, this.abbreviation, unitSystemName);
        }
    }
}
