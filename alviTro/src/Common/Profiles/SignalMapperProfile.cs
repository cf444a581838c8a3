/*
 * A profile that holds two lists of mapping signals, analog and digital, plus two metadata
 * bitmasks. It saves them into the base profile's XML element and loads them back from it. Loading
 * rebuilds both lists from child elements named Analog and Digital. Saving writes each element
 * only when its list has entries, so an empty list is saved as an absent element and loads back
 * empty. The version compatibility number is this class's own update applied on top of the base
 * number.
 */
using System.Collections.Generic;
using System.Xml;

using qualelia.Utility;

namespace cytaRio.Shared.Common.Profiles
{
    public class SignalMapperProfile : ProfileBase
    {
        public SignalMapperProfile() : base(ProfileBaseType.SignalMapper)
        {
            // Both lists are get-only and created once here, so loading clears and refills them
            // rather than replacing them.
            Analog = new List<MappingSignal>();
            Digital = new List<MappingSignal>();
            //Default to using all profile MetaData values.
            UseProfileMetaData = MetaDataFlags.All;
            AllowedMetaDataOverrides = MetaDataFlags.All;
        }

        public List<MappingSignal> Analog { get; }

        public List<MappingSignal> Digital { get; }

        public MetaDataFlags UseProfileMetaData { get; set; }

        /// <summary>
        /// Bitmask that specifies which MetaData values in the predefined profile can be overridden with custom entries. 
        /// </summary>
        public MetaDataFlags AllowedMetaDataOverrides { get; set; }

        protected override ProfileBase CreateNewProfile()
        {
            return new SignalMapperProfile();
        }

        internal override void LoadFromXml(XmlNode profileNode, bool bCreateNewInternalId, bool bCheckVersionCompatibility)
        {
            base.LoadFromXml(profileNode, bCreateNewInternalId, bCheckVersionCompatibility);
            // Clearing first makes a load replace the current entries instead of appending to
            // them.
            Analog.Clear();
            Digital.Clear();
            XmlNode analogNode = profileNode["Analog"];
            if (analogNode != null)
            {
                // Every child node becomes one signal, whatever its name; saving writes each one
                // as a Signal element.
                foreach (XmlNode child in analogNode.ChildNodes)
                {
                    var sig = new MappingSignal();
                    sig.LoadFromXml(child);
                    Analog.Add(sig);
                }
            }

            // The analogNode variable is reused here to hold the Digital element.
            analogNode = profileNode["Digital"];
            if (analogNode != null)
            {
                foreach (XmlNode child in analogNode.ChildNodes)
                {
                    var sig = new MappingSignal();
                    sig.LoadFromXml(child);
                    Digital.Add(sig);
                }
            }

            // The masks are read after the base profile and the lists; each read passes the
            // current mask, which is All from the constructor unless it was changed.
            UseProfileMetaData = (MetaDataFlags)XmlHelper.LoadElementUInt32(profileNode, nameof(UseProfileMetaData), (uint)UseProfileMetaData);
            AllowedMetaDataOverrides = (MetaDataFlags)XmlHelper.LoadElementUInt32(profileNode, nameof(AllowedMetaDataOverrides), (uint)AllowedMetaDataOverrides);
        }

        internal override XmlElement SaveToXml(XmlDocument doc, bool bHash, bool bFull)
        {
            var profile = base.SaveToXml(doc, bHash, bFull);

            // Nothing is written for an empty list; on load, the missing element leaves the
            // cleared list empty.
            if (Analog.Count > 0)
            {
                var analog = doc.CreateElement("Analog");

                foreach (MappingSignal sig in Analog)
                {
                    var signal = doc.CreateElement("Signal");
                    sig.SaveToXml(signal);
                    analog.AppendChild(signal);
                }

                profile.AppendChild(analog);
            }

            if (Digital.Count > 0)
            {
                var digital = doc.CreateElement("Digital");

                foreach (MappingSignal sig in Digital)
                {
                    var signal = doc.CreateElement("Signal");
                    sig.SaveToXml(signal);
                    digital.AppendChild(signal);
                }

                profile.AppendChild(digital);
            }

            // Masks are stored as unsigned integers, so All is written as 4294967295.
            XmlHelper.AddElement(profile, nameof(UseProfileMetaData), (uint)UseProfileMetaData);
            XmlHelper.AddElement(profile, nameof(AllowedMetaDataOverrides), (uint)AllowedMetaDataOverrides);

            return profile;
        }

        internal override int GetPDAVersionCompatibilityNumber(bool bLoading)
        {
            return VersionCompatibility.UpdateNumber(base.GetPDAVersionCompatibilityNumber(bLoading), 8, 4, 0);
        }
    }
}
