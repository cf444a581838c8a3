/*
 * Extends OrbitCalculationProperties with a name, an unlock flag and a Guid identifier for
 * IProtectableElement, and reads and writes the whole set as XML. SaveToXml builds and returns a
 * CalculationProperties element, whereas LoadFromXml receives the parent node and looks that
 * element up by name. Cloning copies the base settings through CopyEverythingTo and copies the
 * identifier only when asked to.
 */
using qualelia.Utility;
using System;
using System.Xml;

namespace cytaRio.Shared.Inspectra
{
    [Serializable, System.Reflection.Obfuscation]
    public class InspectraOrbitCalculationProperties : OrbitCalculationProperties, IProtectableElement
    {
        /// <summary>
        /// name, bUnlocked and internalId back the IProtectableElement properties; bUnlocked is not
        /// written to XML.
        /// </summary>
        protected string name;
        protected bool bUnlocked;
        protected Guid internalId;

        public InspectraOrbitCalculationProperties() { }

        public virtual XmlElement SaveToXml(XmlDocument pDoc)
        {
            // Produces the same output as the two-argument overload called with bHash false.
            return SaveToXml(pDoc, false);
        }

        public virtual XmlElement SaveToXml(XmlDocument pDoc, bool bHash)
        {
            XmlElement calcProp = pDoc.CreateElement("CalculationProperties");

            // Each EnumOrDouble or EnumOrString value writes its own child element under the given
            // tag, and LoadFromXml reads it back by that same tag.
            var xmlSensorUnit = SensorUnit.SaveToXml(pDoc, "SensorUnit");
            calcProp.AppendChild(xmlSensorUnit);

            var xmlAngleX = AngleX.SaveToXml(pDoc, "AngleX");
            calcProp.AppendChild(xmlAngleX);

            var xmlAngleY = AngleY.SaveToXml(pDoc, "AngleY");
            calcProp.AppendChild(xmlAngleY);

            // OffsetType uses the enum helper, while ShaftHomePosition and AveragingType below are
            // stored as their integer values and cast back on load.
            calcProp.AddElementEnum("OffsetType", offsetType);

            var xmlOffsetX= OffsetX.SaveToXml(pDoc,"OffsetX");
            calcProp.AppendChild(xmlOffsetX);

            var xmlOffsetY= OffsetY.SaveToXml(pDoc,"OffsetY");
            calcProp.AppendChild(xmlOffsetY);

            var xmlClearanceDiameter = ClearanceDiameter.SaveToXml(pDoc, "ClearanceDiameter");
            calcProp.AppendChild(xmlClearanceDiameter);

            var xmlAngleKeyPhasor = AngleKeyPhasor.SaveToXml(pDoc, "AngleKeyPhasor");
            calcProp.AppendChild(xmlAngleKeyPhasor);

            var xmlDirection = Direction.SaveToXml(pDoc, "Direction");
            calcProp.AppendChild(xmlDirection);

            calcProp.AddElement("NrPulsesPerRevolution", NrPulsesPerRevolution);
            calcProp.AddElement("NrSamplesPerRevolution", NrSamplesPerRevolution);
            calcProp.AddElement("NrOrbitsPerCalculation", NrOrbitsPerCalculation);
            calcProp.AddElement("ShaftHomePosition", (int)ShaftHomePosition);
            calcProp.AddElement("AveragingType", (int)AveragingType);
            calcProp.AddElement("Name", name);
            // The Guid is stored in its string form so that LoadFromXml can parse it back with
            // Guid.TryParse.
            calcProp.AddElement("InternalId", internalId.ToString());

            return calcProp;
        }

        public virtual void LoadFromXml(XmlNode profileNode)
        {
            // profileNode is the element that contains CalculationProperties, not the element
            // SaveToXml returns. A missing element stops loading with an exception.
            XmlNode calcPropNode = profileNode["CalculationProperties"];
            if (calcPropNode == null)
                throw new AlviTroException("InvalidIoConfigFile");

            SensorUnit.LoadFromXml(calcPropNode, "SensorUnit");
            AngleX.LoadFromXml(calcPropNode, "AngleX");
            AngleY.LoadFromXml(calcPropNode, "AngleY");
            // Missing elements fall back to defaults: Manual offset, clearance diameter 1.0, 1
            // pulse and 100 samples per revolution, 10 orbits per calculation, key-phasor home
            // position and custom averaging.
            offsetType = calcPropNode.LoadElementEnum("OffsetType", OrbitOffsetType.Manual);
            OffsetX.LoadFromXml(calcPropNode, "OffsetX");
            OffsetY.LoadFromXml(calcPropNode, "OffsetY");
            ClearanceDiameter.LoadFromXml(calcPropNode, "ClearanceDiameter", 1.0);
            AngleKeyPhasor.LoadFromXml(calcPropNode, "AngleKeyPhasor");
            Direction.LoadFromXml(calcPropNode, "Direction");

            NrPulsesPerRevolution = calcPropNode.LoadElementInt("NrPulsesPerRevolution", 1);
            NrSamplesPerRevolution = calcPropNode.LoadElementInt("NrSamplesPerRevolution", 100);
            NrOrbitsPerCalculation = calcPropNode.LoadElementInt("NrOrbitsPerCalculation", 10);
            ShaftHomePosition = (OrbitShaftPosition)calcPropNode.LoadElementInt("ShaftHomePosition", (int)OrbitShaftPosition.KeyPhasorPosition);
            AveragingType = (InspectraAveragingType)calcPropNode.LoadElementInt("AveragingType", (int)InspectraAveragingType.Custom);
            Name = calcPropNode.LoadElementString("Name", string.Empty);
            // The Guid is read from calcPropNode, where SaveToXml writes it; when parsing fails a
            // fresh Guid is generated, so the id is never empty after loading.
            if(!Guid.TryParse(calcPropNode.LoadElementString("InternalId", string.Empty), out internalId))
            {
                internalId = Guid.NewGuid();
            }
        }

        /// <summary>
        /// The parameterless clone copies the identifier, so the original and the clone carry the
        /// same Guid.
        /// </summary>
        public override OrbitCalculationProperties Clone()
        {
            InspectraOrbitCalculationProperties clone = new InspectraOrbitCalculationProperties();
            CopyEverythingTo(clone);
            return clone;
        }

        /// <summary>
        /// With bCreateNewId true the identifier is not copied, and the clone keeps the internalId
        /// its constructor left.
        /// </summary>
        public OrbitCalculationProperties Clone(bool bCreateNewId)
        {
            InspectraOrbitCalculationProperties clone = new InspectraOrbitCalculationProperties();
            CopyEverythingTo(clone, !bCreateNewId);
            return clone;
        }

        public override void CopyEverythingTo(OrbitCalculationProperties ocp)
        {
            CopyEverythingTo(ocp, true);
        }

        public virtual void CopyEverythingTo(OrbitCalculationProperties ocp, bool bCopyId)
        {
            // Base settings are copied first. Name and id are copied only when the target is also
            // an InspectraOrbitCalculationProperties; any other target gets just the base values.
            base.CopyEverythingTo(ocp);
            InspectraOrbitCalculationProperties oocp = ocp as InspectraOrbitCalculationProperties;
            if (oocp != null)
            {
                oocp.Name = this.name;
                if(bCopyId)
                {
                    oocp.internalId = this.internalId;
                }
            }
        }

        // Interface IProtectableElement
        #region Interface IProtectableElement

        public string Name { get { return name; } set { name = value; } }

        /// <summary>
        /// Unlocked exists only in memory; neither SaveToXml nor CopyEverythingTo carries it.
        /// </summary>
        public bool Unlocked { get { return bUnlocked; } set { bUnlocked = value; } }
        /// <summary>
        /// Every instance reports the same protection element type.
        /// </summary>
        public ProtectionElementType ProtectionType { get { return ProtectionElementType._InspectraCalculationConfiguration_; } }

        public Guid Identifier { get { return internalId; } set { internalId = value; } }
        #endregion  
    }
}
