using System;
using System.Collections.Generic;
using System.Xml;

using qualelia.Utility;

namespace cytaRio.Shared.Inspectra
{
    /// <summary>
    /// Base class for detailed profiles for inspectra.
    /// All detailed inspectra profiles derrive from this base class.
    /// </summary>
    public abstract class InspectraProfileBase : ProfileWithPlaceholders
    {
        /// <summary>
        /// Event mode.
        /// </summary>
        protected InspectraEventMode eventMode;

        /// <summary>
        /// Gets or sets the sensor unit which will be exported to Inspectra.
        /// </summary>
        /// <value>
        /// The sensor unit.
        /// </value>
        public abstract EnumOrString<InspectraUnit> SensorUnit { get; set; }

        /// <summary>
        /// Adds event settings and special placeholder names on top of the placeholder handling of
        /// the base class.
        /// </summary>
        protected InspectraProfileBase(ProfileBaseType profileType) : base(profileType)
        {
        }

        /// <summary>
        /// Saved and loaded as the AnalogEventSignals element; defaults to false when the element
        /// is absent.
        /// </summary>
        public bool AnalogEventSignals { get; set; }

        /// <summary>
        /// Gets or sets the event mode.
        /// Action to be taken when event is detected.
        /// </summary>
        /// <value>
        /// The event mode.
        /// </value>
        public virtual InspectraEventMode EventMode
        {
            get { return eventMode; }
            set { eventMode = value; }
        }

        /// <summary>
        /// Names matched without regard to case by IsSpecialPlaceholder; they are excluded from the
        /// used placeholder strings of marker profiles.
        /// </summary>
        private static readonly List<string> specialPlaceholders = new List<string>()
        {
            PlaceholderDefinition.FMaxPlaceholderName,
            PlaceholderDefinition.FResolutionPlaceholderName
        };

        /// <summary>
        /// Determines whether the specified name is a special placeholder.
        /// </summary>
        /// <param name="name">The name.</param>
        public virtual bool IsSpecialPlaceholder(string name)
        {
            // A null name never matches, since neither listed name is null.
            return specialPlaceholders.Exists(el => String.Equals(name, el, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Saves the profile for an inspectra in XML format.
        /// </summary>
        /// <param name="doc">Document.</param>
        /// <param name="bHash">True when saved to disk = always false for the AdvancedDetailed and BasicDetailed profiles since they do not support formulas.</param>
        /// <param name="bFull">True when Pda files should also be included.</param>
        /// <returns>XmlElement containing all the information from the profile.</returns>
        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            XmlElement thisNode = base.SaveToXml(doc, bHash, bFull);
            XmlHelper.AddElement(thisNode, "AnalogEventSignals", AnalogEventSignals);
            // Stored as its integer value, so renumbering InspectraEventMode members changes the
            // meaning of saved files.
            XmlHelper.AddElement(thisNode, "EventMode", (int)EventMode);
            return thisNode;
        }

        /// <summary>
        /// Loads the profile from XML format.
        /// </summary>
        /// <param name="profileNode">Profile node in XML format.</param>
        /// <param name="bCreateNewInternalId">In true create a new internal ID for the new profile.</param>
        /// <param name="bCheckVersionCompatibility">In true check is the version of the XML document compatible with the version required for the current profile.</param>
        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);
            // Read after the base load so placeholders are already restored; missing elements
            // reset the values to false and 0 instead of keeping the old ones.
            AnalogEventSignals = XmlHelper.LoadElementBool(profileNode, "AnalogEventSignals", false);
            EventMode = (InspectraEventMode)XmlHelper.LoadElementInt(profileNode, "EventMode", 0);
        }
    }
}
