namespace cytaRio.Shared.Inspectra
{
    using qualelia.Utility;
    using alviTro.Storage.ProtectableElements;
    using System.Reflection;
    using System.Xml;

    /// <summary>
    /// CInspectraBandWithFunction class
    /// </summary>
    [System.Serializable, Obfuscation(Exclude = true)]
    public class CInspectraBandWithFunction : CInspectraBand, IBandWithFunction
    {
        protected InspectraAnalogSignalFunction function;

        /// <summary>
        /// Standard Constructor
        /// </summary>
        public CInspectraBandWithFunction()
        { }

        /// <summary>
        /// Constructor with default function and bandnumber
        /// </summary>
        /// <param name="function"></param>
        /// <param name="bandNumber"></param>
        public CInspectraBandWithFunction(InspectraAnalogSignalFunction function, int bandNumber, InspectraEventMode eventMode)
            : base(string.Empty, bandNumber, eventMode)
        {
            // The band number is also passed to the base constructor.
            this.function = function;
            this.bandNumber = bandNumber;
        }

        /// <summary>
        /// Function property
        /// </summary>
        public virtual InspectraAnalogSignalFunction Function
        {
            get { return function; }
        }

        /// <summary>
        /// adds a CInspectraBand with a delta to the list withOUT the underlying function
        /// </summary>
        /// <param name="profile">the profile to add the band to</param>
        /// <param name="function">band to add</param>
        /// <param name="delta">delta to add</param>
        /// <returns>returns the new band generated and added to the list</returns>
        public static CInspectraBandWithFunction AddBandWithDelta(InspectraSpectrumProfile profile, InspectraAnalogSignalFunction function, double delta)
        {
            var bandList = profile.ProfileBands;
            // The new band gets the next free number (the current count) and the profile's event
            // mode.
            var newBand = new CInspectraBandWithFunction(function, bandList.Count, profile.EventMode);
            // No cap check: these helpers add past CurrentMaximumNumberOfBands.
            profile.ProfileBands.Add(newBand);
            // Written with the invariant culture so the expression always uses a point as decimal
            // separator.
            newBand.DeltaExpressionInfo.Expression = delta.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return newBand;
        }

        /// <summary>
        /// adds a CInspectraBand with a delta to the list withOUT the underlying function
        /// </summary>
        /// <param name="profile">the profile to add the band to</param>
        /// <param name="function">band to add</param>
        /// <param name="deltaExprString">delta to add</param>
        /// <returns>returns the new band generated and added to the list</returns>
        public static CInspectraBandWithFunction AddBandWithDelta(InspectraSpectrumProfile profile, InspectraAnalogSignalFunction function, string deltaExprString)
        {
            return AddBandWithDelta(profile, function, deltaExprString, string.Empty);
        }

        /// <summary>
        /// adds a CInspectraBand with a delta to the list withOUT the underlying function
        /// </summary>
        /// <param name="profile">the profile to add the band to</param>
        /// <param name="function">band to add</param>
        /// <param name="bandName">name to add</param>
        /// <param name="deltaExprString">delta to add</param>
        /// <returns>returns the new band generated and added to the list</returns>
        public static CInspectraBandWithFunction AddBandWithDelta(InspectraSpectrumProfile profile, InspectraAnalogSignalFunction function, string deltaExprString, string bandName)
        {
            var bandList = profile.ProfileBands;
            var newBand = new CInspectraBandWithFunction(function, bandList.Count, profile.EventMode);
            profile.ProfileBands.Add(newBand);
            // A null name is stored as an empty string.
            if (!string.IsNullOrEmpty(bandName))
            {
                newBand.BandName = bandName;
            }
            else
            {
                newBand.BandName = string.Empty;
            }
            newBand.DeltaExpressionInfo.Expression = deltaExprString;
            return newBand;
        }

        /// <summary>
        /// gets the first fft band with the given function.
        /// Primarily used for step profiles (MaxMin)
        /// </summary>
        /// <param name="profile">the profile to search in</param>
        /// <param name="function">the function to search for</param>
        /// <returns></returns>
        public static CInspectraBandWithFunction GetFirstBandWithFunction(InspectraSpectrumProfile profile, InspectraAnalogSignalFunction function)
        {
            // Returns the first match in list order, or null.
            foreach (CInspectraBand b in profile.ProfileBands)
            {
                var bwf = b as CInspectraBandWithFunction;
                if (bwf != null && bwf.Function == function)
                {
                    return bwf;
                }
            }
            return null;
        }

        /// <summary>
        /// SaveToXML override, calls also base implementation
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        public override XmlElement SaveToXml(XmlDocument pDoc)
        {
            XmlElement bandsNode = base.SaveToXml(pDoc);
            // Stored as its integer value; LoadFromXml treats a missing element as 0.
            XmlHelper.AddElement(bandsNode, @"Function", (int)this.function);
            return bandsNode;
        }

        /// <summary>
        /// LoadFromXml override, calls also base implementation
        /// </summary>
        /// <param name="bandsNode"></param>
        public override void LoadFromXml(XmlNode bandsNode)
        {
            base.LoadFromXml(bandsNode);
            this.function = (InspectraAnalogSignalFunction)XmlHelper.LoadElementInt(bandsNode, @"Function", 0);
        }

        // creates clone of band
        public override CInspectraBand Clone()
        {
            // Cloning goes through XML, so only what SaveToXml writes is copied.
            var cloneBand = new CInspectraBandWithFunction();
            var doc = new XmlDocument();
            var node = this.SaveToXml(doc);
            cloneBand.LoadFromXml(node);
            return cloneBand;
        }
    }
}
