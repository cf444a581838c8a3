/*
 * Gives placeholder handling uniform access to the numbered elements of a profile: bands, markers
 * or computations. Each concrete context reinterprets the shared Profile field as the profile
 * subtype it needs. When Profile is null or of another type, lookups return null and element lists
 * come back empty instead of throwing. GetElement selects an element by special placeholder type
 * and number, while GetElements returns a fresh list of every element of the kind the context
 * covers.
 */
using System.Collections.Generic;
using cytaRio.Shared.Inspectra;

namespace cytaRio.Shared.Inspectra
{
    abstract class SpecialContext
    {
        protected SpecialContext()
        {
        }

        public string ElementName = "";

        /// <summary>
        /// Set by the caller after construction; the constructors leave it null, which makes every
        /// lookup below return null or an empty list.
        /// </summary>
        public InspectraProfileBase Profile;

        public bool ExcludeResultPlaceholders;

        /// <summary>
        /// Returns null when the placeholder type does not apply to this kind of element.
        /// </summary>
        public abstract INameAndNumber GetElement(int number, SpecialPlaceholderType specialPlaceholderType);

        public abstract List<INameAndNumber> GetElements();
    }

    abstract class SpecialContext2 : SpecialContext
    {
        public string CenterAbbreviation;

        protected SpecialContext2(string centerAbbreviation) : base()
        {
            this.CenterAbbreviation = centerAbbreviation;
        }
    }

    class SpecialBandContext : SpecialContext2
    {
        public SpecialBandContext(string centerAbbreviation)
            : base(centerAbbreviation)
        {
        }

        /// <summary>
        /// Re-evaluated on every access, so a newly assigned Profile is picked up immediately; it
        /// yields null for profiles without bands.
        /// </summary>
        private InspectraProfileWithMarkersAndBands ProfileWithMarkersAndBands
        {
            get
            {
                return Profile as InspectraProfileWithMarkersAndBands;
            }
        }

        /// <summary>
        /// All seven band measurement types resolve to the same band by number; every other type
        /// yields null.
        /// </summary>
        public override INameAndNumber GetElement(int number, SpecialPlaceholderType specialPlaceholderType)
        {
            switch (specialPlaceholderType)
            {
                case SpecialPlaceholderType.Value:
                case SpecialPlaceholderType.Peak:
                case SpecialPlaceholderType.PeakFrequency:
                case SpecialPlaceholderType.RMS:
                case SpecialPlaceholderType.PeakPhase:
                case SpecialPlaceholderType.Crest:
                case SpecialPlaceholderType.Delta:
                    return ProfileWithMarkersAndBands?.GetBand(number);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns a new list on each call, so callers may change it without touching the profile's
        /// band collection.
        /// </summary>
        public override List<INameAndNumber> GetElements()
        {
            List<INameAndNumber> els = new List<INameAndNumber>();

            if (ProfileWithMarkersAndBands == null)
                return els;

            els.AddRange(ProfileWithMarkersAndBands.ProfileBands);

            return els;
        }
    }

    class SpecialMarkerContext : SpecialContext2
    {
        public SpecialMarkerContext(string centerAbbreviation)
            : base(centerAbbreviation)
        {
        }

        private InspectraProfileWithMarkers ProfileWithMarkers
        {
            get
            {
                return Profile as InspectraProfileWithMarkers;
            }
        }

        /// <summary>
        /// Markers serve only the plain Value type.
        /// </summary>
        public override INameAndNumber GetElement(int number, SpecialPlaceholderType specialPlaceholderType)
        {
            switch (specialPlaceholderType)
            {
                case SpecialPlaceholderType.Value:
                    return ProfileWithMarkers?.GetMarker(number);
                default:
                    return null;
            }
        }

        public override List<INameAndNumber> GetElements()
        {
            List<INameAndNumber> els = new List<INameAndNumber>();

            if (ProfileWithMarkers == null)
                return els;

            els.AddRange(ProfileWithMarkers.ProfileMarkers);

            return els;
        }
    }

    class SpecialComputationContext : SpecialContext
    {
        public SpecialComputationContext()
            : base()
        {
        }

        private InspectraComputationProfile ComputationProfile
        {
            get
            {
                return Profile as InspectraComputationProfile;
            }
        }

        /// <summary>
        /// The profile check comes first, so a wrong profile type gives null for every placeholder
        /// type.
        /// </summary>
        public override INameAndNumber GetElement(int number, SpecialPlaceholderType specialPlaceholderType)
        {
            if (ComputationProfile == null)
                return null;

            switch (specialPlaceholderType)
            {
                case SpecialPlaceholderType.AnalogSignal:
                    // Analog and digital signals are each looked up by number in their own
                    // collection.
                    return InspectraComputationProfile.GetComputation(ComputationProfile.AnalogComputations, number);
                case SpecialPlaceholderType.DigitalSignal:
                    return InspectraComputationProfile.GetComputation(ComputationProfile.DigitalComputations, number);
                default:
                    return null;
            }
        }

        public override List<INameAndNumber> GetElements()
        {
            List<INameAndNumber> els = new List<INameAndNumber>();

            if (ComputationProfile == null)
                return els;

            // Analog computations are listed before digital ones.
            els.AddRange(ComputationProfile.AnalogComputations);
            els.AddRange(ComputationProfile.DigitalComputations);

            return els;
        }
    } 
}
