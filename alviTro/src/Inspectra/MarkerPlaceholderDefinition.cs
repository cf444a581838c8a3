/*
 * Front end for marker placeholders, built around the center form such as "marker:2", forwarding
 * to SpecialPlaceholderDefinition with one shared marker context. Methods that look markers up set
 * the profile on that context for the call and remove it afterwards, so results depend on the
 * profile passed in and not on earlier calls.
 */
using qualelia.Processing;
using cytaRio.Shared.Properties;

namespace cytaRio.Shared.Inspectra
{
    // class responsible for the kind of hard coded expression on marker numbers
    public static class MarkerPlaceholderDefinition
    {
        public static string CenterMarkerAbbreviation = "marker";

        private static readonly SpecialContext specialContext;

        static MarkerPlaceholderDefinition()
        {
            // The center prefix is handed to the marker context here, once, when the class is
            // first used.
            specialContext = new SpecialMarkerContext(CenterMarkerAbbreviation);
            specialContext.ElementName = Resources.Marker;
        }

        //==========================================================================================
        //
        // identifier must be known
        //
        public static ExpressionInfo ParseIdToExpressionInfo(string id, InspectraProfileBase profile,
             ref CInspectraMarker marker, ref SpecialPlaceholderType markerPlaceholderType, ref bool markerNameUsed)
        {
            // The ref parameters are forwarded as out, so their incoming values are ignored and
            // overwritten.
            return ParseExpressionInfo(id, profile, out marker, out markerPlaceholderType, out markerNameUsed);
        }

        //==========================================================================================
        //
        // Parse Identifier (doesn't need to be known)
        //
        public static ExpressionInfo ParseExpressionInfo(string id, InspectraProfileBase profile,
            out CInspectraMarker marker, out SpecialPlaceholderType markerPlaceholderType, out bool markerNameUsed)
        {
            specialContext.Profile = profile;
            INameAndNumber element;
            // The id is matched against the prefixes this context allows; a number is looked up
            // directly, and a name is matched against the context's markers without regard to
            // case.
            var result = SpecialPlaceholderDefinition.ParseExpressionInfo(id, profile.ProfileType, specialContext,
                out element, out markerPlaceholderType, out markerNameUsed);
            specialContext.Profile = null;
            // marker is null when nothing matched or the element is not a CInspectraMarker.
            marker = element as CInspectraMarker;
            return result;
        }

        //==========================================================================================
        //
        // Normal marker numbering, no arrays
        //
        public static string GetId(ProfileBaseType profileType,
            CInspectraMarker marker, SpecialPlaceholderType markerPlaceholderType, bool useMarkerNameIfPossible)
        {
            // marker must not be null; its Number and Name are read to build the id.
            return SpecialPlaceholderDefinition.GetId(marker, profileType, specialContext, markerPlaceholderType,
                useMarkerNameIfPossible);
        }

        //==========================================================================================
        //
        // This function overrides lots of rules so that profile can be read
        //
        public static bool IsMarkerPlaceholder(string placeholderName, ProfileBaseType profileType, InspectraSpectrumProfile profile)
        {
            // Accepts any well-formed number and, with profile null, any valid name; with a
            // profile set, a name must match a marker exactly, including case.
            specialContext.Profile = profile;
            var result = SpecialPlaceholderDefinition.IsSpecialPlaceholder(placeholderName, profileType, specialContext);
            specialContext.Profile = null;
            return result;
        }

        // 2 special function calls for Frequency engine subscription list

        public static string GetCenterMarkerId(int markerNumber, string markerName, ProfileBaseType profileType, bool useMarkerNameIfPossible)
        {
            // Always asks for the Center type, and in that case GetPlaceholderInfo reads the
            // center prefix from the context.
            string id;
            string comment;
            SpecialPlaceholderDefinition.GetPlaceholderInfo(markerNumber, markerName, profileType, specialContext,
                SpecialPlaceholderType.Center, useMarkerNameIfPossible, out id, out comment);
            return id;
        }

        public static PlaceholderDefinition CreatePlaceholderDefinition(int markerNumber, string markerName, ProfileBaseType profileType, SpecialPlaceholderType phType)
        {
            var pd = new PlaceholderDefinition(PlaceholderValueType.Numeric);
            string id;
            string comment;
            // Passes true so that a valid marker name is preferred over the number in both the
            // stored id and the comment.
            SpecialPlaceholderDefinition.GetPlaceholderInfo(markerNumber, markerName, profileType, specialContext, phType, true, out id, out comment);
            pd.PlaceholderString = id;
            pd.Comment = comment;
            return pd;
        }

        // This function is called by frequency engine editor when a refto.. is changed.
        // On renaming a marker we want to possibly change the references as well, this functions helps
        public static string ReplaceMarkerNumberOrNameInMarkerPlaceholder(string markerPlaceholder, string markerName,
            ProfileBaseType profileType, int markerNumber, bool useMarkerNameIfPossible)
        {
            // A placeholder whose prefix matches this context is rebuilt from markerName or
            // markerNumber; one with no matching prefix comes back unchanged.
            return SpecialPlaceholderDefinition.ReplaceNumberOrNameInSpecialPlaceholder(markerPlaceholder, markerName,
                markerNumber, useMarkerNameIfPossible, specialContext, profileType);
        }
    }
}
