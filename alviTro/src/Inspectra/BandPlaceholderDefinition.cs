/*
 * Front end for band placeholders such as "rms:3" or "delta:Low": each method forwards to
 * SpecialPlaceholderDefinition with one shared band context created in the static constructor.
 * SpecialPlaceholderDefinition reads the public abbreviation fields directly, so changing one
 * changes both the syntax that is accepted and the syntax that is produced. Methods that need the
 * profile to resolve bands set it on the shared context for the call only and set it back to null
 * afterwards, so the context carries no profile from one call to the next.
 */
using qualelia.Processing;
using cytaRio.Shared;
using cytaRio.Shared.Properties;

namespace cytaRio.Shared.Inspectra
{ 
    // class responsible for the kind of hard coded expression on INSPECTRA band numbers
    public static class BandPlaceholderDefinition
    {
        public static string CenterBandAbbreviation = "center";
        public static string DeltaBandAbbreviation = "delta";
        public static string PeakBandAbbreviation = "p";
        public static string PeakFrequencyBandAbbreviation = "pf";
        public static string RMSBandAbbreviation = "rms";
        public static string PeakPhaseAbbreviation = "phase";
        public static string CrestBandAbbreviation = "crest";

        /// <summary>
        /// A single instance shared by every method of this class; its Profile and
        /// ExcludeResultPlaceholders hold per-call state.
        /// </summary>
        private static readonly SpecialContext specialContext;

        static BandPlaceholderDefinition()
        {
            // The center prefix is handed to the context, while SpecialPlaceholderDefinition reads
            // the other band prefixes from this class.
            specialContext = new SpecialBandContext(CenterBandAbbreviation);
            specialContext.ElementName = Resources.Band;
        }

        //==========================================================================================
        //
        // identifier must be known
        //
        public static ExpressionInfo ParseIdToExpressionInfo(string id, InspectraProfileBase profile,
             ref CInspectraBand band, ref SpecialPlaceholderType markerPlaceholderType, ref bool markerNameUsed)
        {
            // The ref parameters are passed on as out, so whatever the caller put in them is
            // ignored and overwritten.
            return ParseExpressionInfo(id, profile, out band, out markerPlaceholderType, out markerNameUsed);
        }

        //==========================================================================================
        //
        // Parse Identifier (doesn't need to be known)
        //
        public static ExpressionInfo ParseExpressionInfo(string id, InspectraProfileBase profile,
            out CInspectraBand band, out SpecialPlaceholderType bandPlaceholderType, out bool bandNameUsed)
        {
            specialContext.Profile = profile;
            INameAndNumber element;
            // Returns null when id has no recognised prefix or names no existing band.
            var result = SpecialPlaceholderDefinition.ParseExpressionInfo(id, profile.ProfileType, specialContext, out element, out bandPlaceholderType, out bandNameUsed);
            specialContext.Profile = null;
            // band is null when parsing found nothing or the element is not a CInspectraBand.
            band = element as CInspectraBand;
            return result;
        }

        //==========================================================================================
        //
        // Normal band numbering, no arrays
        //
        public static string GetId(ProfileBaseType profileType,
            CInspectraBand band, SpecialPlaceholderType bandPlaceholderType, bool useBandNameIfPossible)
        {
            // band must not be null, because its Number and Name are read to build the id.
            return SpecialPlaceholderDefinition.GetId(band, profileType, specialContext, bandPlaceholderType,
                useBandNameIfPossible);
        }

        //==========================================================================================
        //
        // This function overrides lots of rules so that profile can be read
        //
        public static bool IsBandPlaceholder(string placeholderName, ProfileBaseType profileType, InspectraSpectrumProfile profile, bool bExcludeResultPlaceholders)
        {
            // With bExcludeResultPlaceholders set, ids with the peak, rms, pf, phase and crest
            // prefixes are rejected. Both context fields are reset afterwards, so the exclusion
            // never carries into a later call.
            specialContext.Profile = profile;
            specialContext.ExcludeResultPlaceholders = bExcludeResultPlaceholders;
            var result = SpecialPlaceholderDefinition.IsSpecialPlaceholder(placeholderName, profileType, specialContext);
            specialContext.Profile = null;
            specialContext.ExcludeResultPlaceholders = false;
            return result;
        }

        // two special function calls for frequency engine subscription list
        public static string GetBandId(int bandNumber, string bandName, ProfileBaseType profileType, SpecialPlaceholderType phType, bool useBandNameIfPossible)
        {
            string id;
            string comment;
            // Only the id is kept; the comment produced with it is dropped.
            SpecialPlaceholderDefinition.GetPlaceholderInfo(bandNumber, bandName, profileType, specialContext, phType, useBandNameIfPossible, out id, out comment);
            return id;
        }

        public static PlaceholderDefinition CreatePlaceholderDefinition(int bandNumber, string bandName, ProfileBaseType profileType, SpecialPlaceholderType phType)
        {
            // Always prefers the band name when it is valid in a placeholder, falls back to the
            // number otherwise, and stores the matching comment on the definition.
            var pd = new PlaceholderDefinition(PlaceholderValueType.Numeric);
            string id;
            string comment;
            SpecialPlaceholderDefinition.GetPlaceholderInfo(bandNumber, bandName, profileType, specialContext, phType, true, out id, out comment);
           
            pd.PlaceholderString = id;
            pd.Comment = comment;
            return pd;
        }

        // This function is called by frequency engine editor when a refto.. is changed.
        // On renaming a band we want to possibly change the references as well, this functions helps
        public static string ReplaceBandNumberOrNameInBandPlaceholder(string bandPlaceholder,
            string bandName, ProfileBaseType profileType, int newBandNumber, bool useBandNameIfPossible)
        {
            // The prefix of bandPlaceholder chooses the placeholder type, and the rest is rebuilt
            // from bandName or newBandNumber; a placeholder with no recognised prefix is returned
            // unchanged.
            return SpecialPlaceholderDefinition.ReplaceNumberOrNameInSpecialPlaceholder(bandPlaceholder,
                bandName, newBandNumber, useBandNameIfPossible, specialContext, profileType);
        }
    }
}
