namespace cytaRio.Shared.Inspectra
{
    using qualelia.Utility;
    using alviTro.Storage.ProtectableElements;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Xml;

    /// <summary>
    /// CInspectraBandWithPosition class. Class for a band used by a calculation profile. Sideband=Position
    /// </summary>
    [Serializable]
    public class CInspectraBandWithPosition : CInspectraBand, IBandWithPosition
    {
        protected BandPosition position;

        /// <summary>
        /// Standard Constructor
        /// </summary>
        public CInspectraBandWithPosition()
        {
        }

        /// <summary>
        /// Constructor with band position and band number parameters
        /// </summary>
        /// <param name="position">band position enum</param>
        /// <param name="bandNumber">number of band</param>
        public CInspectraBandWithPosition(BandPosition position, int bandNumber, InspectraEventMode eventMode)
            : base(string.Empty, bandNumber, eventMode)
        {
            // The band number is also passed to the base constructor.
            this.position = position;
            this.bandNumber = bandNumber;
        }

        /// <summary>
        /// Band position property
        /// </summary>
        public virtual BandPosition Position
        {
            get { return position; }
        }

        /// <summary>
        /// adds a CInspectraBand with a delta to the list withOUT the underlying function
        /// </summary>
        /// <param name="profile">the profile to add the band to</param>
        /// <param name="position">band position to add</param>
        /// <param name="delta">delta to add</param>
        /// <returns>returns the new band generated and added to the list</returns>
        public static CInspectraBandWithPosition AddBandWithDelta(InspectraSpectrumProfile profile, BandPosition position, double delta)
        {
            var bandList = profile.ProfileBands;
            var newBand = new CInspectraBandWithPosition(position, bandList.Count, profile.EventMode);
            profile.ProfileBands.Add(newBand);
            // Written with the invariant culture so the decimal separator is always a point.
            newBand.DeltaExpressionInfo.Expression = delta.ToString(CultureInfo.InvariantCulture);
            return newBand;
        }

        /// <summary>
        /// adds a CInspectraBand with a delta to the list withOUT the underlying function
        /// </summary>
        /// <param name="profile">the profile to add the band to</param>
        /// <param name="position">band position to add</param>
        /// <param name="deltaExprString">delta to add</param>
        /// <returns>returns the new band generated and added to the list</returns>
        public static CInspectraBandWithPosition AddBandWithDelta(InspectraSpectrumProfile profile, BandPosition position, string deltaExprString)
        {
            return AddBandWithDelta(profile, position, deltaExprString, string.Empty);
        }

        /// <summary>
        /// adds a CInspectraBand with a delta to the list withOUT the underlying function
        /// </summary>
        /// <param name="profile">the profile to add the band to</param>
        /// <param name="position">band position to add</param>
        /// <param name="bandName">name to add</param>
        /// <param name="deltaExprString">delta to add</param>
        /// <returns>returns the new band generated and added to the list</returns>
        public static CInspectraBandWithPosition AddBandWithDelta(InspectraSpectrumProfile profile, BandPosition position, string deltaExprString, string bandName)
        {
            var bandList = profile.ProfileBands;
            // Next free number, with no cap check.
            var newBand = new CInspectraBandWithPosition(position, bandList.Count, profile.EventMode);
            profile.ProfileBands.Add(newBand);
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
        /// gets the first spm band with the given band position.
        /// Primarily used for step profiles (MaxMin)
        /// </summary>
        /// <param name="profile">the profile to search in</param>
        /// <param name="position">the band position to search for</param>
        /// <returns>band with position</returns>
        public static CInspectraBandWithPosition GetFirstBandWithPosition(InspectraSpectrumProfile profile, BandPosition position)
        {
            foreach (CInspectraBand b in profile.ProfileBands)
            {
                var bwf = b as CInspectraBandWithPosition;
                if (bwf != null && bwf.Position == position)
                {
                    return bwf;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the function for a position of the sideband peak classification of an sideband band. 
        /// </summary>
        /// <param name="position">the position</param>
        /// <returns>a sideband peak function or min if position not known</returns>
        public static InspectraAnalogSignalFunction GetSidebandPeakFunction(BandPosition position)
        {
            switch (position)
            {
                case BandPosition.Center:
                    return InspectraAnalogSignalFunction.SidebandCenterPeak;
                case BandPosition.Left:
                    return InspectraAnalogSignalFunction.SidebandLeftPeak;
                case BandPosition.Right:
                    return InspectraAnalogSignalFunction.SidebandRightPeak;
                default:
                    // Positions not listed give Minimum, not a sideband function.
                    return InspectraAnalogSignalFunction.Minimum;
            }
        }

        /// <summary>
        /// Gets the function for a position of the sideband RMS classification of an sideband band. 
        /// </summary>
        /// <param name="position">the position</param>
        /// <returns>a sideband RMS function or min if position not known</returns>
        public static InspectraAnalogSignalFunction GetSidebandRMSFunction(BandPosition position)
        {
            switch (position)
            {
                case BandPosition.Center:
                    return InspectraAnalogSignalFunction.SidebandCenterRMS;
                case BandPosition.Left:
                    return InspectraAnalogSignalFunction.SidebandLeftRMS;
                case BandPosition.Right:
                    return InspectraAnalogSignalFunction.SidebandRightRMS;
                default:
                    return InspectraAnalogSignalFunction.Minimum;
            }
        }

        /// <summary>
        /// Gets whether passed function is one with position
        /// </summary>
        /// <param name="function">the function to test </param>
        /// <returns>true when passed function is one with positions, else false</returns>
        [SuppressMessage("Style", "IDE0046:In ternary Ausdruck konvertieren", Justification = "Better readable")]
        public static bool IsBandWithPosition(InspectraAnalogSignalFunction function)
        {
            // Depends on the enum's integer values: 17 to 22 inclusive count as functions with
            // positions.
            int nFunction = (int)function;
            int nFirstFunctionWithPositions = 17;
            int nLastFunctionWithPositions = 22;

            if (nFunction >= nFirstFunctionWithPositions && nFunction <= nLastFunctionWithPositions)
                return true;
            return false;
        }

        /// <summary>
        /// gets string of position not localized
        /// </summary>
        /// <param name="position">position</param>
        /// <returns>position string</returns>
        public static string GetBandPositionNameNotLocalized(BandPosition position)
        {
            switch (position)
            {
                case BandPosition.Center:
                    return "Center";
                case BandPosition.Left:
                    return "Left";
                case BandPosition.Right:
                    return "Right";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// SaveToXML override, calls also base implementation
        /// </summary>
        /// <param name="pDoc"></param>
        /// <returns></returns>
        public override XmlElement SaveToXml(XmlDocument pDoc)
        {
            XmlElement bandsNode = base.SaveToXml(pDoc);
            // Stored as its integer value; a missing element loads as 2.
            XmlHelper.AddElement(bandsNode, @"Position", (int)this.position);
            return bandsNode;
        }

        /// <summary>
        /// LoadFromXml override, calls also base implementation
        /// </summary>
        /// <param name="bandsNode"></param>
        public override void LoadFromXml(XmlNode bandsNode)
        {
            base.LoadFromXml(bandsNode);
            this.position = (BandPosition)XmlHelper.LoadElementInt(bandsNode, @"Position", 2);
        }

        // creates clone of band
        public override CInspectraBand Clone()
        {
            // Cloning goes through XML, so only serialized state is copied.
            var cloneBand = new CInspectraBandWithPosition();
            var doc = new XmlDocument();
            var node = this.SaveToXml(doc);
            cloneBand.LoadFromXml(node);
            return cloneBand;
        }
    }
}
