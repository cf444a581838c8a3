namespace cytaRio.Shared.Inspectra
{
    using qualelia.Utility;
    using alviTro.Storage.ProtectableElements;
    using System;
    using System.Reflection;
    using System.Xml;

    /// <summary>
    /// class with calculation properties for spectrums with user defined names. derived from base class.
    /// </summary>
    [Serializable, Obfuscation(Exclude = true)]
    public class InspectraSpectrumCalculationProperties : InspectraSpectrumCalculationPropertiesBase, IProtectableElement
    {
        protected string name;

        protected bool bUnlocked;
        protected Guid internalId;

        public InspectraSpectrumCalculationProperties()
            : base(false)
        {
            name = string.Empty;
            // Each new instance gets its own Id; Clone(true) keeps the fresh one.
            internalId = Guid.NewGuid();
        }

        public InspectraSpectrumCalculationProperties(bool bUseAllBins)
            : base(bUseAllBins)
        {
            name = string.Empty;
            internalId = Guid.NewGuid();
        }

        /// <summary>
        /// save to xml
        /// </summary>
        /// <param name="pDoc">xml document</param>
        /// <param name="bHash">hashing</param>
        /// <returns>xml element</returns>
        public override XmlElement SaveToXml(XmlDocument pDoc, bool bHash)
        {
            XmlElement cpNode = base.SaveToXml(pDoc, bHash);
            XmlHelper.AddElement(cpNode, "Name", name);
            XmlHelper.AddElement(cpNode, "InternalId", internalId.ToString());
            return cpNode;
        }

        /// <summary>
        /// load from xml, node is spectrum node from profile FFT of SPM
        /// </summary>
        /// <param name="profileNode">config node for load</param>
        public override void LoadFromXml(XmlNode profileNode)
        {
            base.LoadFromXml(profileNode);

            XmlNode calcPropsNode = profileNode["CalculationProperties"];

            // The calculation node is required; a profile without it is rejected.
            if (calcPropsNode == null)
                throw new AlviTroException("InvalidIoConfigFile");

            Name = XmlHelper.LoadElementString(calcPropsNode, "Name", string.Empty);
            // A missing or malformed Id is replaced by a new one, so the object is never left
            // without an Id.
            if (!Guid.TryParse(XmlHelper.LoadElementString(calcPropsNode, "InternalId", string.Empty), out internalId))
                internalId = Guid.NewGuid();
        }

        /// <summary>
        /// clones object
        /// </summary>
        /// <returns>cloned object</returns>
        public override SpectrumCalculationProperties Clone()
        {
            InspectraSpectrumCalculationProperties scp = new InspectraSpectrumCalculationProperties();
            CopyEverythingTo(scp);
            return scp;
        }

        /// <summary>
        /// clone function
        /// </summary>
        /// <param name="bCreateNewId">whether to create new internal Guid / Id</param>
        /// <returns>cloned object</returns>
        public virtual SpectrumCalculationProperties Clone(bool bCreateNewId)
        {
            InspectraSpectrumCalculationProperties scp = new InspectraSpectrumCalculationProperties();
            // Clone(true) passes bCopyId false, so the copy keeps the fresh Guid from its
            // constructor.
            CopyEverythingTo(scp, !bCreateNewId);
            return scp;
        }


        /// <summary>
        /// copies all member of derived and base class to new object, object must be exact type of self
        /// </summary>
        /// <param name="scp">object to get members in</param>
        public override void CopyEverythingTo(SpectrumCalculationProperties scp)
        {
            // The plain copy always takes the Id, so both objects end up with the same Identifier.
            CopyEverythingTo(scp, true);
        }

        /// <summary>
        /// copies all member of derived and base class to new object, object must be exact type of self
        /// </summary>
        /// <param name="scp">object to get members in</param>
        /// <param name="bCopyId">whether to copy the Guid / Id</param>
        public virtual void CopyEverythingTo(SpectrumCalculationProperties scp, bool bCopyId)
        {
            base.CopyEverythingTo(scp);
            InspectraSpectrumCalculationProperties inspcp = scp as InspectraSpectrumCalculationProperties;
            // A target of another type receives only the base members, and neither the name nor
            // the Id.
            if (inspcp != null)
            {
                inspcp.Name = this.name;
                // Unlocked is never copied.
                if (bCopyId)
                    inspcp.internalId = this.internalId;
            }
        }


        /// <summary>
        /// property Name
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// property Unlocked (whether saving/editing in transient mode allowed)
        /// </summary>
        public bool Unlocked
        {
            get { return bUnlocked; }
            set { bUnlocked = value; }
        }

        /// <summary>
        /// property ProtectionType
        /// </summary>
        public ProtectionElementType ProtectionType
        {
            get { return ProtectionElementType._InspectraCalculationConfiguration_; }
        }

        /// <summary>
        /// Identification, internal ID
        /// </summary>
        public Guid Identifier
        {
            get { return internalId; }
            set { internalId = value; }
        }
    }
}
